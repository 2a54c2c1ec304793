/*
 * Defines the document-shell commands for the state machine editor. One set switches the split
 * edit control between table (first pane full), diagram (second pane full) and side-by-side
 * vertical layouts. The other set moves between, adds and removes the document's state machine
 * diagrams. Each command pairs an execute handler with a can-execute handler that looks up the
 * FiniteStateMachineDocument from the edit site. The can-execute handlers also update the
 * parameter's icon, visibility or combo box choices. Moving to another diagram always goes through
 * SwitchToDiagram, which keeps the current split layout across the editor change. Adding and
 * removing a diagram each run in a definition transaction that is committed after the switch.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using NationalInstruments.Core;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel;
using NationalInstruments.CompactRio.FunctionalSafety.Resources;
using NationalInstruments.Composition;
using NationalInstruments.Controls;
using NationalInstruments.Controls.Shell;
using NationalInstruments.Design;
using NationalInstruments.Shell;
using NationalInstruments.SourceModel;
using MessageBoxImage = System.Windows.MessageBoxImage;
using MessageBoxResult = System.Windows.MessageBoxResult;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor.View
{
	[ExportViewModelCommands(FiniteStateMachineDefinition.DefinitionType)]
	internal static class FiniteStateMachineDiagramCommands
	{
        #region Document Shell Sharable Commands

        /// <summary>
        /// Gets the command that toggles between diagram, table and split view 
        /// </summary>
        internal static readonly ICommandEx SwitchDocumentViewCommand = new ShellRelayCommand(null, CanSwitchDocumentView)
        {
            UniqueId = "NI.FiniteStateMachineDocumentCommands:SwitchDocumentViewCommand",
            LabelTitle = LocalizedStrings.SwitchDocumentView
        };

        /// <summary>
        /// Gets the command that switches to the diagram view
        /// </summary>
        public static readonly ICommandEx SwitchToDiagramViewCommand = new ShellRelayCommand(OnSwitchToDiagramView, CanSwitchToDiagramView)
        {
            UniqueId = "NI.FiniteStateMachineDocumentCommands:SwitchToDiagramViewCommand",
            LabelTitle = LocalizedStrings.SwitchToDiagramView,
            SmallImageSource = ResourceHelpers.LoadBitmapImage(typeof(FiniteStateMachineDiagramCommands), "FiniteStateMachine/Editor/View/Images/DiagramView_16x16.png")
        };

        /// <summary>
        /// Gets the command that switches to the table view
        /// </summary>
        public static readonly ICommandEx SwitchToTableViewCommand = new ShellRelayCommand(OnSwitchToTableView, CanSwitchToTableView)
        {
            UniqueId = "NI.FiniteStateMachineDocumentCommands:SwitchToTableViewCommand",
            LabelTitle = LocalizedStrings.SwitchToTableView,
            SmallImageSource = ResourceHelpers.LoadBitmapImage(typeof(FiniteStateMachineDiagramCommands), "FiniteStateMachine/Editor/View/Images/TableView_16x16.png")
        };

        /// <summary>
        /// Gets the command that switches to entering split view mode
        /// </summary>
        public static readonly ICommandEx SwitchToSplitViewCommand = new ShellRelayCommand(OnSwitchToSplitView, CanSwitchToSplitView)
        {
            UniqueId = "NI.FiniteStateMachineDocumentCommands:SwitchToSplitViewCommand",
            LabelTitle = LocalizedStrings.SwitchToSplitView,
            SmallImageSource = ResourceHelpers.LoadBitmapImage(typeof(FiniteStateMachineDiagramCommands), "FiniteStateMachine/Editor/View/Images/SplitView_16x16.png")
        };

        /// <summary>
        /// Gets the command that changes to the previous state machine view
        /// </summary>
        public static readonly ICommandEx DecrementStateMachineViewCommand = new ShellRelayCommand(OnDecrementStateMachineView, CanSwitchStateMachineView)
        {
            UniqueId = "NI.FiniteStateMachineDocumentCommands:PreviousStateMachineCommand",
            LabelTitle = LocalizedStrings.DecrementStateMachineViewCommand_Name,
            SmallImageSource = ResourceHelpers.LoadBitmapImage(typeof(FiniteStateMachineDiagramCommands), @"Resources/Editor/icon-left.png"),
            LargeImageSource = ResourceHelpers.LoadBitmapImage(typeof(FiniteStateMachineDiagramCommands), @"Resources/Editor/icon-left.png")
        };

        /// <summary>
        /// Gets the command that changes to the next state machine view
        /// </summary>
        public static readonly ICommandEx IncrementStateMachineViewCommand = new ShellRelayCommand(OnIncrementStateMachineView, CanSwitchStateMachineView)
        {
            UniqueId = "NI.FiniteStateMachineDocumentCommands:NextStateMachineCommand",
            LabelTitle = LocalizedStrings.IncrementStateMachineViewCommand_Name,
            SmallImageSource = ResourceHelpers.LoadBitmapImage(typeof(FiniteStateMachineDiagramCommands), @"Resources/Editor/icon-right.png"),
            LargeImageSource = ResourceHelpers.LoadBitmapImage(typeof(FiniteStateMachineDiagramCommands), @"Resources/Editor/icon-right.png")
        };

        /// <summary>
        /// Switches between the state machine diagrams
        /// </summary>
        public static readonly ICommandEx SwitchStateDiagramViewCommand = new ShellRelayCommand(ExecuteSwitchStateMachineView, CanExecuteSwitchStateMachineView)
        {
            UIType = "comboBox",
            UniqueId = "NI.FiniteStateMachineDocumentCommands:SwitchStateMachineDiagram",
            LabelTitle = LocalizedStrings.SwitchStateDiagramViewCommand_Name
        };

        /// <summary>
        /// Removes a state machine
        /// </summary>
        public static readonly ICommandEx RemoveStateMachineViewCommand = new ShellRelayCommand(ExecuteRemoveStateMachineView, CanSwitchStateMachineView)
        {
            UniqueId = "NI.FiniteStateMachineDocumentCommands:RemoveStateMachineCommand",
            LabelTitle = LocalizedStrings.RemoveStateMachineViewCommand_Name,
            SmallImageSource = ResourceHelpers.LoadBitmapImage(typeof(FiniteStateMachineDiagramCommands), @"Resources/Editor/Delete_16x16.png"),
            LargeImageSource = ResourceHelpers.LoadBitmapImage(typeof(FiniteStateMachineDiagramCommands), @"Resources/Editor/Delete_16x16.png")
        };

        /// <summary>
        /// Commits a text edit 
        /// </summary>
        public static readonly ICommandEx FinishEditingCommand = new ShellSelectionRelayCommand(ExecuteFinishEditing);
        #endregion

        /// <summary>
        /// Sentinel entry appended to the state machine combo box while the diagram count is below
        /// MaxStateMachines. ExecuteSwitchStateMachineView recognizes it by equality and creates a
        /// new diagram instead of switching. It is stripped and re-added on each query, so it stays
        /// last and appears once.
        /// </summary>
        internal static ChoiceCommandParameterChoice AddNewDiagramChoice = new ChoiceCommandParameterChoice(LocalizedStrings.AddNewDiagramCommand_Name,
                                                                                                            PlatformImage.NullImage,
                                                                                                            LocalizedStrings.AddNewDiagramCommand_Name);

        #region Document Shell Sharable Commands Implementation
        /// <summary>
        /// Returns null when the site has no edit control or its document is another type, so each
        /// handler that uses it must check for null before touching the document.
        /// </summary>
        private static FiniteStateMachineDocument GetFiniteStateMachineDocument(DocumentEditSite site)
        {
            return site.EditControl?.Document as FiniteStateMachineDocument;
        }

        /// <summary>
        /// Determines whether document view can be switched
        /// </summary>
        private static bool CanSwitchDocumentView(ICommandParameter parameter, ICompositionHost host, DocumentEditSite site)
        {
            // The command is never disabled, even without a document. This query only refreshes
            // the icon so that it shows the mode currently active.
            var document = GetFiniteStateMachineDocument(site);
            if (document != null)
            {
                // Split is tested first, then table, and diagram is the fallback, so a document
                // reporting no other mode shows the diagram icon.
                if (document.IsSplitViewActive())
                    parameter.SmallImageSource = SwitchToSplitViewCommand.SmallImageSource;
                else if (document.IsTableViewActive())
                    parameter.SmallImageSource = SwitchToTableViewCommand.SmallImageSource;
                else
                    parameter.SmallImageSource = SwitchToDiagramViewCommand.SmallImageSource;
            }

            return true;
        }

        /// <summary>
        /// Determines whether can switch to diagram view
        /// </summary>
        private static bool CanSwitchToDiagramView(ICommandParameter parameter, ICompositionHost host, DocumentEditSite site)
        {
            // Disabled when there is no state machine document or the diagram view is already
            // showing.
            var document = GetFiniteStateMachineDocument(site);
            if (document == null)
                return false;

            return !document.IsDiagramViewActive();
        }

        /// <summary>
        /// Executes switch to diagram view command
        /// </summary>
        private static void OnSwitchToDiagramView(ICommandParameter parameter, ICompositionHost host, DocumentEditSite site)
        {
            // Set up the split diagram for entering diagram view
            (site.EditControl as SplitEditControl)?.SetSecondFullView();
        }

        /// <summary>
        /// Determines whether the view can be switched
        /// </summary>
        private static bool CanExecuteSwitchStateMachineView(ICommandParameter parameter, ICompositionHost host, DocumentEditSite site)
        {
            // Gather up the document, parameter & site
            var document = GetFiniteStateMachineDocument(site);
            // Requires a ChoiceCommandParameter and at least two active editors. Otherwise the
            // combo box stays visible but disabled.
            var viewCommandParameter = parameter as ChoiceCommandParameter;
            if (document == null || site.ActiveEditors == null || !site.ActiveEditors.HasMoreThan(1) || viewCommandParameter == null)
            {
                parameter.Visible = true;
                return false;
            }

            parameter.Visible = true;

            // Retrieve the saved options for data binding
            var choices = viewCommandParameter.Choices?.ToList();
            // Removes the sentinel so the count below reflects real diagrams only and the sentinel
            // can be appended again at the end.
            choices?.Remove(AddNewDiagramChoice);
            // The list is rebuilt from the document's active editor infos when there is no earlier
            // list or the document flags its editors as changed. Otherwise the previous choices
            // are reused.
            if (choices == null || document.EditorsUpdated)
            {
                choices = document.ActiveEditorInfos.Select(editControl => new ChoiceCommandParameterChoice(
                                                                              editControl,
                                                                              PlatformImage.NullImage,
                                                                              document.GetStateMachineName(editControl))).ToList();
                // Clears the old selection because it may refer to an editor that is no longer in
                // the rebuilt list.
                viewCommandParameter.Chosen = null;
                // Called only after a rebuild, to tell the document the displayed list now matches
                // its editors.
                document.DisplayUpdated();
            }

            // Example: with MaxStateMachines of 4, three diagrams give four entries including the
            // add entry, while four diagrams give no add entry.
            if (choices.Count < document.FiniteStateMachineDefinition.MaxStateMachines && !choices.Contains(AddNewDiagramChoice))
                choices.Add(AddNewDiagramChoice);

            viewCommandParameter.Choices = choices;
            // The selection always follows the editor currently shown in the site.
            viewCommandParameter.Chosen = site.EditControl.EditorInfo;

            // Did not find a diagram to switch to
            if (!viewCommandParameter.Choices.Contains(viewCommandParameter.SelectedChoice))
            {
                // Falls back to the first active diagram when the current editor is not among the
                // choices, such as after that diagram left the list. The switch is queued on the
                // dispatcher at background priority rather than run during this can-execute query.
                var newEditor = document.ActiveEditorInfos.First();
                site.EditControl.Dispatcher.BeginInvoke(AsyncTaskPriority.Background, PlatformDispatcher.AsyncOperationAlwaysValid, () => SwitchToDiagram(newEditor, site), "CanExecuteSwitchStateMachineView");
            }

            return true;
        }

        /// <summary>
        /// Switches between diagram views
        /// </summary>
        private static void ExecuteSwitchStateMachineView(ICommandParameter parameter, ICompositionHost host, DocumentEditSite site)
        {
            // Gather up the document, parameter & site
            var document = GetFiniteStateMachineDocument(site);
            // Same guard as the can-execute handler, plus a check that the site has an edit
            // control.
            var viewCommandParameter = parameter as ChoiceCommandParameter;
            var editControl = site.EditControl;
            if (document == null || !site.ActiveEditors.HasMoreThan(1) || viewCommandParameter == null || editControl == null)
                return;

            // A chosen editor info means an existing diagram was picked. A null Chosen with the
            // sentinel selected means the user asked for a new diagram.
            var newInfo = viewCommandParameter.Chosen as IDocumentEditControlInfo;
            if (newInfo != null)
                SwitchToDiagram(newInfo, site);
            else if (viewCommandParameter.SelectedChoice != null && viewCommandParameter.SelectedChoice.Equals(AddNewDiagramChoice))
            {
                // Adding the diagram and switching to it share one transaction. If AddDiagram
                // returns null, nothing switches but the transaction is still committed.
                using (var transaction = document.Definition.TransactionManager.BeginTransaction("Update State Machine in use"))
                {
                    var info = document.AddDiagram();
                    if (info != null)
                        SwitchToDiagram(info, site);
                    transaction?.Commit();
                }
            }
        }

        /// <summary>
        /// Determines whether can switch to the different option
        /// </summary>
        private static bool CanSwitchStateMachineView(ICommandParameter parameter, ICompositionHost host, DocumentEditSite site)
        {
            // Shared by increment, decrement and remove. The buttons are hidden when there is no
            // state machine document.
            var document = GetFiniteStateMachineDocument(site);
            if (document == null)
            {
                parameter.Visible = false;
                return false;
            }
            parameter.Visible = true;

            // Enabled only with two or more active diagrams, so remove can never be run on the
            // last remaining diagram.
            return document.ActiveEditorInfos.Count() > 1;
        }

        /// <summary>
        /// Executes cycling through options
        /// </summary>
        private static void OnIncrementStateMachineView(ICommandParameter parameter, ICompositionHost host, DocumentEditSite site)
        {
            // Gather up the document, parameter & site
            var document = GetFiniteStateMachineDocument(site);
            if (document == null)
                return;

            // The current editor is located in a snapshot list of active infos to find the next
            // position.
            var editControlInfo = site.EditControl.EditorInfo;
            var activeInfos = document.ActiveEditorInfos.ToList();
            var currentIndex = activeInfos.FindIndex(e => e.Equals(editControlInfo));
            // Wraps around the list. With three diagrams, index 2 becomes (2+1)%3 = 0. If the
            // current editor is not found, FindIndex gives -1, which becomes 0, the first diagram.
            currentIndex = (currentIndex + 1) % activeInfos.Count;
            SwitchToDiagram(activeInfos.ElementAt(currentIndex), site);
        }

        /// <summary>
        /// Executes cycling through options
        /// </summary>
        private static void OnDecrementStateMachineView(ICommandParameter parameter, ICompositionHost host, DocumentEditSite site)
        {
            // Gather up the document, parameter & site
            var document = GetFiniteStateMachineDocument(site);
            if (document == null)
                return;

            var editControlInfo = site.EditControl.EditorInfo;
            var activeInfos = document.ActiveEditorInfos.ToList();
            var currentIndex = activeInfos.FindIndex(e => e.Equals(editControlInfo));
            // Count is added so the modulo never sees a negative number. With three diagrams,
            // index 0 becomes (3+0-1)%3 = 2, the last one. A not-found index of -1 gives (3-1-1)%3
            // = 1.
            currentIndex = (activeInfos.Count + currentIndex - 1) % activeInfos.Count;
            SwitchToDiagram(activeInfos.ElementAt(currentIndex), site);
        }

        /// <summary>
        /// Determines whether can switch to table view
        /// </summary>
        private static bool CanSwitchToTableView(ICommandParameter parameter, ICompositionHost host, DocumentEditSite site)
        {
            // Disabled when there is no state machine document or the table view is already
            // showing.
            var document = GetFiniteStateMachineDocument(site);
            if (document == null)
                return false;

            return !document.IsTableViewActive();
        }

        /// <summary>
        /// Executes switch to table view command
        /// </summary>
        private static void OnSwitchToTableView(ICommandParameter parameter, ICompositionHost host, DocumentEditSite site)
        {
            // Set up the split document diagram for table view
            (site.EditControl as SplitEditControl)?.SetFirstFullView();
        }

        /// <summary>
        /// Determines whether can switch to split view
        /// </summary>
        private static bool CanSwitchToSplitView(ICommandParameter parameter, ICompositionHost host, DocumentEditSite site)
        {
            // Disabled when there is no state machine document or the split view is already
            // showing.
            var document = GetFiniteStateMachineDocument(site);
            if (document == null)
                return false;

            return !document.IsSplitViewActive();
        }

        /// <summary>
        /// Executes switch to split view command
        /// </summary>
        private static void OnSwitchToSplitView(ICommandParameter parameter, ICompositionHost host, DocumentEditSite site)
        {
            (site.EditControl as SplitEditControl)?.SetVerticalView();
        }

        /// <summary>
        /// Executes delete state machine view command
        /// </summary>
        private static void ExecuteRemoveStateMachineView(ICommandParameter parameter, ICompositionHost host, DocumentEditSite site)
        {
            // Deletion happens only after the user confirms. The dialog defaults to No, so any
            // answer other than Yes leaves the document unchanged.
            var document = GetFiniteStateMachineDocument(site);
            if (document != null)
            {
                var messageBoxButton = NIMessageBoxButton.YesNo;
                var messageBoxImage = MessageBoxImage.Exclamation;

                if (global::NationalInstruments.Core.NIMessageBox.Show(LocalizedStrings.DeleteStateMachine_Message,
                                                                       LocalizedStrings.DeleteStateMachine_Title,
                                                                       messageBoxButton,
                                                                       messageBoxImage,
                                                                       MessageBoxResult.No) == MessageBoxResult.Yes)
                {
                    // Removing the diagram and switching away from it run in one transaction, so
                    // both are committed together.
                    using (var transaction = document.Definition.TransactionManager.BeginTransaction("Removing Diagram from document display"))
                    {
                        // Remove diagram
                        var editControlToRemove = site.EditControl.EditorInfo;
                        // The removed diagram's info is captured before removal. The site then
                        // switches to the first active info that is not equal to it, which exists
                        // because the command is enabled only with more than one diagram.
                        document.RemoveDiagram(editControlToRemove);

                        // Changing between diagrams
                        SwitchToDiagram(document.ActiveEditorInfos.First(editInfo => !editControlToRemove.Equals(editInfo)), site);
                        transaction?.Commit();
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Executes an action on <see cref="TextToolViewModel"/> commit
        /// </summary>
        private static void ExecuteFinishEditing(ICommandParameter parameter, IEnumerable<IViewModel> selection, ICompositionHost host, DocumentEditSite site)
        {
            // Get the first selected view model item
            var viewModel = selection.FirstOrDefault();
            // No-op when nothing is selected. Only the first selected view model is considered.
            if (viewModel == null)
                return;

            // Items without a text tool are ignored. Otherwise the pending text is committed and
            // keyboard focus returns to the edit control so that later shortcuts reach the editor.
            var textTool = TextToolViewModel.GetTextTool(viewModel);
            if (textTool != null)
            {
                textTool.CommitEdit();
                KeyboardHelpers.Focus(site.EditControl);
            }
        }

        /// <summary>
        /// Shows the given diagram while keeping the user's current layout. Full layouts land on
        /// the diagram pane, and a vertical split is rebuilt on the new editor after the switch.
        /// </summary>
        private static void SwitchToDiagram(IDocumentEditControlInfo newInfo, DocumentEditSite site)
        {
            // Set up the split document for entering diagram view
            var splitEdit = site.EditControl as SplitEditControl;
            // Prepares a split editor info before it is opened. From either full layout, or with
            // no split control present, its second editor (the diagram) is made active. From the
            // vertical layout, it is told not to start in a full view.
            if (newInfo is SplitEditControlInfo split)
            {
                if (splitEdit != null)
                {
                    switch (splitEdit.SplitViewState)
                    {
                        case SplitEditControlViewState.SecondFull:
                        case SplitEditControlViewState.FirstFull:
                            split.MakeSecondEditorActive();
                            break;
                        case SplitEditControlViewState.Vertical:
                            split.StartInFull = false;
                            break;
                    }
                }
                else
                    split.MakeSecondEditorActive();
            }

            // The prior layout is recorded, then the current control is forced to the second-full
            // view before the site replaces the editor.
            var priorState = splitEdit?.SplitViewState;
            splitEdit?.SetSecondFullView();
            site.SwitchToEditor(newInfo);

            // The control is read from the site again after the switch, so the vertical layout is
            // restored on the new split control. This is queued at background priority rather than
            // run immediately.
            if (priorState == SplitEditControlViewState.Vertical && site.EditControl is SplitEditControl newSplitControl)
            {
                newSplitControl.Dispatcher.BeginInvoke(AsyncTaskPriority.Background, PlatformDispatcher.AsyncOperationAlwaysValid, () =>
                                                                                                                                   newSplitControl.SetVerticalView(),
                                                       nameof(SwitchToDiagram));
            }
        }
	}
}
