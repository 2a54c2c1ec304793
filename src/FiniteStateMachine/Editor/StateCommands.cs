/*
 * Backs the state-machine editor's commands for states and compound states, each a static
 * ShellSelectionRelayCommand that pairs an execute handler with an optional can-execute handler.
 * The can-execute handlers find the selected source-model element, toggle the parameter's Visible
 * flag, and for the Properties window text boxes copy the current model value into the parameter's
 * Text. The matching execute handlers write the edited text back through the selected state's view
 * model. Choosing a new initial state and removing a compound state change the model inside a
 * transaction that is then committed.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using NationalInstruments.Compiler;
using NationalInstruments.CompactRio.FunctionalSafety.Resources;
using NationalInstruments.Composition;
using NationalInstruments.ContextualHelp;
using NationalInstruments.Controls.Shell;
using NationalInstruments.Core;
using NationalInstruments.Design;
using NationalInstruments.Shell;
using NationalInstruments.SourceModel;
using NationalInstruments.FunctionalSafetyPlugin.Moc.ViewModel;
using SourceModel = NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor
{
    /// <summary>
    /// Class that exposes the ICommands to be used in the toolbox library
    /// </summary>
    public static class StateCommands
    {
        #region Commands

        #region ChangeToInitialCommand

        /// <summary>
        /// ICommand to handle changing a state to the initial state
        /// </summary>
        public static readonly ICommandEx ChangeToInitialCommand =
           new ShellSelectionRelayCommand(ExecuteChangeToInitialHandler)
           {
               SmallImageSource = ResourceHelpers.LoadBitmapImage(typeof(StateCommands), "Resources/Editor/ChangeToInitial.png"),
               LargeImageSource = ResourceHelpers.LoadBitmapImage(typeof(StateCommands), "Resources/Editor/ChangeToInitial.png"),
               UniqueId = "NI.StateCommands:ChangeToInitialCommand",
               LabelTitle = LocalizedStrings.MakeStateInitial
           };
        #endregion

        /// <summary>
        /// ICommand to expose the state name to the Properties window.
        /// </summary>
        public static readonly ShellSelectionRelayCommand StateNameCommand =
            new ShellSelectionRelayCommand(ExecuteStateNameCommand, CanExecuteStateNameCommand)
            {
                UIType = "textBox",
                UniqueId = "NI.CommandContent.StateName",
                LabelTitle = LocalizedStrings.StateName_Label
            };

        /// <summary>
        /// ICommand to expose the signal values to the Properties window.
        /// </summary>
        public static readonly ShellSelectionRelayCommand SignalValuesCommand =
            new ShellSelectionRelayCommand(ExecuteSignalValuesCommand, CanExecuteSignalValuesCommand)
            {
                UniqueId = "NI.CommandContent.SignalValues",
                LabelTitle = LocalizedStrings.SignalValues
            };

        /// <summary>
        /// This command will set the currently selected state as the initial state.
        /// </summary>
        public static readonly ShellSelectionRelayCommand SetInitialStateButton =
            new ShellSelectionRelayCommand(ExecuteChangeToInitialHandler, CanExecuteChangeToInitial)
            {
                UIType = "button",
                UniqueId = "NI.CommandContent.ChangeToInitial",
                LabelTitle = LocalizedStrings.MakeStateInitial
            };

        /// <summary>
        /// ICommand to add a tunnel to a compound state
        /// </summary>
        public static readonly ShellSelectionRelayCommand AddCompoundStateTunnelCommand =
            new ShellSelectionRelayCommand(ExecuteAddCompoundStateTunnelHandler)
            {
                UniqueId = "NI.CommandContent.AddCompoundStateTunnel",
                LabelTitle = LocalizedStrings.AddTerminal
            };

        /// <summary>
        /// ICommand to remove a compound state
        /// </summary>
        public static readonly ShellSelectionRelayCommand RemoveCompoundStateCommand =
            new ShellSelectionRelayCommand(ExecuteRemoveCompoundStateHandler)
            {
                UniqueId = "NI.CommandContent.RemoveCompoundState",
                LabelTitle = LocalizedStrings.RemoveCompoundState
            };

        /// <summary>
        /// ICommand for help hyperlink
        /// </summary>
        public static readonly ShellSelectionRelayCommand StaticHelpCommand =
            new ShellSelectionRelayCommand(ExecuteHelpHyperlinkCommandHandler)
            {
                UniqueId = "NI.CommandContent.StaticHelpCommand",
                LabelTitle = LocalizedStrings.HelpHyperlinkTitle
            };

        #endregion Commands

        #region ExecuteCommandHandlers

        /// <summary>
        /// Shared by ChangeToInitialCommand and SetInitialStateButton. Only SetInitialStateButton
        /// has a can-execute check, so this handler repeats its own lookup and quietly does nothing
        /// when no state is found.
        /// </summary>
        internal static void ExecuteChangeToInitialHandler(ICommandParameter parameter, IEnumerable<IViewModel> selection, ICompositionHost host, DocumentEditSite site)
        {
            // First looks for state view models selected directly.
            var selectionStates = selection.OfType<ViewModel.IStateViewModel>();

            // When no state view model is selected directly, the search falls back to compound
            // states reached through their view elements.
            if (!selectionStates.Any())
            {
                // Maps each ViewElementParentViewModel to its parent view model and keeps only
                // compound states. The result is reassigned to the same IStateViewModel sequence,
                // so a CompoundStateViewModel must be usable as an IStateViewModel.
                selectionStates = from viewModel in selection.OfType<ViewElementParentViewModel>().Select(e => e.ParentViewModel)
                                  let compoundState = viewModel as CompoundStateViewModel
                                  where compoundState != null
                                  select compoundState;
            }

            // Only the first match is used, and the null-conditional yields null for an empty
            // selection.
            SourceModel.IState selectedState = selectionStates.FirstOrDefault()?.StateModel;

            // If this really is a state in a state machine diagram (ex. could also be a CompoundState)
            NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel.IStateMachineDiagram stateMachineDiagram = (selectedState as Element)?.GetFirstAncestorOfType<SourceModel.IStateMachineDiagram>();

            // A null diagram covers three cases: nothing found, a state that is not an Element, or
            // a state with no IStateMachineDiagram ancestor. In every one of them the model is
            // left untouched.
            if (stateMachineDiagram == null)
            {
                return;
            }

            // Both changes happen on the diagram's own transaction manager and are committed
            // together as one named transaction.
            using (IActiveTransaction transaction = stateMachineDiagram.TransactionManager.BeginTransaction("Choose a new initial state"))
            {
                // The existing initial state is cleared before the new one is set, so the diagram
                // keeps a single initial state. If the selected state was already initial, it is
                // cleared here and set again on the next line.
                stateMachineDiagram.RemoveInitialState();
                selectedState.IsInitial = true;

                transaction.Commit();
            }
        }

        /// <summary>
        /// Handler called when the User clicks on Help Hyperlink button.
        /// </summary>
        internal static void ExecuteHelpHyperlinkCommandHandler(ICommandParameter parameter, IEnumerable<IViewModel> selection, ICompositionHost host, DocumentEditSite site)
        {
            // The help link opens only when some selected view model implements IHelpContent. The
            // link itself comes from the command parameter, not from the selected item.
            var selectedItem = selection.OfType<SourceModel.IHelpContent>().FirstOrDefault();
            var helpLink = parameter.Parameter as string;
            if (selectedItem != null)
                HelpCommonHelpers.InvokeNIHelpLink(host, helpLink);
        }

        #endregion ExecuteCommandHandlers

        #region CanExecuteOperations

        /// <summary>
        /// With no state in the selection the button is hidden. With a state selected it is shown,
        /// but disabled when that state is already the initial one.
        /// </summary>
        private static bool CanExecuteChangeToInitial(ICommandParameter parameter, IEnumerable<IViewModel> selection, ICompositionHost host, DocumentEditSite site)
        {
            var selectedState = FindOwnerElement<NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel.IState>(selection);

            if (selectedState == null)
            {
                parameter.Visible = false;
                return false;
            }

            parameter.Visible = true;
            return !selectedState.IsInitial;
        }

        /// <summary>
        /// Runs before the Properties window text box is shown. Copying the state's Name into the
        /// parameter here makes the box display the current name.
        /// </summary>
        private static bool CanExecuteStateNameCommand(ICommandParameter parameter, IEnumerable<IViewModel> selection, ICompositionHost host, DocumentEditSite site)
        {
            var selectedState = FindOwnerElement<NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel.IState>(selection);
            // The parameter must be a TextCommandParameter, since Text is what carries the name
            // both ways.
            var stateNameParameter = parameter as TextCommandParameter;
            if (selectedState == null || stateNameParameter == null)
            {
                parameter.Visible = false;
                return false;
            }
            stateNameParameter.Text = selectedState.Name;
            parameter.Visible = true;
            return true;
        }

        /// <summary>
        /// The edit goes through the view model's StateName setter rather than the model directly.
        /// The can-execute check matched the selection by element, so a selected IState with no
        /// IStateViewModel in the selection leaves the edit unapplied.
        /// </summary>
        private static void ExecuteStateNameCommand(ICommandParameter parameter, IEnumerable<IViewModel> selection, ICompositionHost host, DocumentEditSite site)
        {
            var stateNameParameter = parameter as TextCommandParameter;
            var stateViewModel = FindStateViewModel(selection) as ViewModel.IStateViewModel;

            if (stateNameParameter == null || stateViewModel == null)
            {
                return;
            }
            stateViewModel.StateName = stateNameParameter.Text;
        }

        /// <summary>
        /// Same pattern as the state-name check, but it fills the text box with the state's
        /// SignalValues string.
        /// </summary>
        private static bool CanExecuteSignalValuesCommand(ICommandParameter parameter, IEnumerable<IViewModel> selection, ICompositionHost host, DocumentEditSite site)
        {
            var selectedState = FindOwnerElement<NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel.IState>(selection);
            var stateSignalParameter = parameter as TextCommandParameter;
            if (selectedState == null || stateSignalParameter == null)
            {
                parameter.Visible = false;
                return false;
            }
            stateSignalParameter.Text = selectedState.SignalValues;
            parameter.Visible = true;
            return true;
        }

        /// <summary>
        /// Writes the edited signal text through the first selected state view model. Nothing
        /// happens when the parameter is not text or no state view model is selected.
        /// </summary>
        private static void ExecuteSignalValuesCommand(ICommandParameter parameter, IEnumerable<IViewModel> selection, ICompositionHost host, DocumentEditSite site)
        {
            var stateSignalParameter = parameter as TextCommandParameter;
            var stateViewModel = FindStateViewModel(selection) as ViewModel.IStateViewModel;

            if (stateSignalParameter == null || stateViewModel == null)
            {
                return;
            }
            stateViewModel.SignalValues = stateSignalParameter.Text;
        }

        /// <summary>
        /// Acts only on the first selected compound state view model. There is no can-execute
        /// handler, so an unrelated selection simply returns.
        /// </summary>
        private static void ExecuteRemoveCompoundStateHandler(ICommandParameter parameter, IEnumerable<IViewModel> selection, ICompositionHost host, DocumentEditSite site)
        {
            var compoundStateVm = selection.OfType<CompoundStateViewModel>().FirstOrDefault();

            if (compoundStateVm == null)
            {
                return;
            }

            var compoundStateModel = compoundStateVm.CompoundState;
            // The transaction comes from the compound state's Owner, and the removal is done by
            // the compound state's own TransferToParentDiagram inside it.
            using (var transaction = compoundStateModel.Owner.TransactionManager.BeginTransaction("Removing Compound State"))
            {
                compoundStateModel.TransferToParentDiagram();
                transaction.Commit();
            }
        }

        /// <summary>
        /// Needs both a selected compound state and a PopupMenuItem as the associated visual, so
        /// the handler only acts when invoked from a popup menu item.
        /// </summary>
        private static void ExecuteAddCompoundStateTunnelHandler(ICommandParameter parameter, IEnumerable<IViewModel> selection, ICompositionHost host, DocumentEditSite site)
        {
            // Context menu info may be absent, in which case it is null here and the mouse
            // position is used below.
            var menuInfo = parameter.QueryService<ContextMenuInfo>().FirstOrDefault();
            var cs = selection.OfType<CompoundStateViewModel>().FirstOrDefault();
            var menuItem = parameter.AssociatedVisual as Controls.PopupMenuItem;
            if (cs == null || menuItem == null)
            {
                return;
            }
            // Prefers the position where the context menu was opened. Otherwise it takes the
            // current mouse position relative to the active editor.
            var menuPosition = (menuInfo != null) ? menuInfo.ClickPosition : UIPosition.GetMousePositionRelativeTo(site.ActiveDocumentEditor);
            // The position is converted into the compound state's view coordinates before the
            // tunnel is placed.
            cs.AddTunnelAtPoint(menuPosition.GetPosition(cs.View));
        }

        #endregion //CanExecuteOperations

        #region Helpers

        /// <summary>
        /// Finds the owner element in the current selection.
        /// </summary>
        /// <typeparam name="T"> Specific type to look for </typeparam>
        /// <param name="selection"> Current selection to look into </param>
        /// <returns> The element in the selection of the specific type specified. Returns null if not found. </returns>
        private static T FindOwnerElement<T>(IEnumerable<IViewModel> selection)
            where T : class
        {
            // Only view models implementing IElementViewModel are considered. Their Elements are
            // scanned in selection order and the first one of type T is returned, so with two
            // states selected the earlier one wins.
            return selection.OfType<IElementViewModel>()
                .Select(viewModel => viewModel.Element)
                .FirstOrDefault(element => element is T) as T;
        }

        /// <summary>
        /// Finds the ViewModel for the state in the current selection.
        /// </summary>
        /// <param name="selection">current selection</param>
        /// <returns> The ViewModel of the state. Null of not found. </returns>
        private static IViewModel FindStateViewModel(IEnumerable<IViewModel> selection)
        {
            // Returns the match typed as IViewModel, so both callers cast it back to
            // IStateViewModel.
            return selection.OfType<ViewModel.IStateViewModel>().FirstOrDefault();
        }

        #endregion Helpers
    }
}
