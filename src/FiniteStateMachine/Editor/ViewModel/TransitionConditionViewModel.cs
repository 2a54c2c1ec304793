using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using ActiproSoftware.Text.Parsing;
using NationalInstruments.Core;
using NationalInstruments.Composition;
using NationalInstruments.Controls.Shell;
using NationalInstruments.SourceModel;
using NationalInstruments.Design;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using NationalInstruments.Shell;
using ActiproSoftware.Text.Implementation;
using NationalInstruments.FunctionalSafetyPlugin.Moc.View;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel;
using NationalInstruments.CompactRio.FunctionalSafety.Resources;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor.ViewModel
{
    /// <summary>
    /// View model for a transition condition shown as a syntax-highlighted comment on a transition
    /// wire; it cannot be detached from its transition and implements IHelpContent for the help
    /// pane.
    /// </summary>
    internal class TransitionConditionViewModel : WireCommentViewModel, IHelpContent
    {
        private TransitionConditionTextControl _transitionTextControl;
        private TransitionViewModel _transitionViewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="TransitionConditionViewModel"/> class.
        /// </summary>
        /// <param name="condition">The condition.</param>
        public TransitionConditionViewModel(TransitionCondition condition) : base(condition)
        {
        }

        /// <summary>
        /// Gets the transition view model.
        /// </summary>
        /// <value>The transition view model.</value>
        internal TransitionViewModel TransitionViewModel
        {
            get
            {
                // The cached transition view model is refreshed whenever the condition has been
                // attached to a different element, so a stale transition is never returned.
                if (_transitionViewModel == null || _transitionViewModel.Model != Model.AttachedTo)
                {
                    if (_transitionViewModel != null)
                    {
                        // The property-changed listener on the old transition is removed before
                        // replacing it, so the old transition no longer notifies this instance.
                        PropertyChangedEventManager.RemoveListener(_transitionViewModel, this, string.Empty);
                    }

                    // This is null when the condition is not attached to an Element or when no
                    // TransitionViewModel exists for it yet; the getter then tries again on the
                    // next call.
                    _transitionViewModel = EditControl.TryGetViewModelForModel(Model.AttachedTo as Element) as TransitionViewModel;
                    if (_transitionViewModel != null)
                    {
                        PropertyChangedEventManager.AddListener(_transitionViewModel, this, string.Empty);
                    }
                }

                return _transitionViewModel;
            }
        }

        /// <summary>
        /// Gets the transition condition.
        /// </summary>
        /// <value>The transition condition.</value>
        public TransitionCondition TransitionCondition => Element as TransitionCondition;

        /// <summary>
        /// Gets the language.
        /// </summary>
        /// <value>The language.</value>
        public SyntaxLanguage Language => TransitionCondition.Language;

        /// <summary>
        /// Detaches this instance.
        /// </summary>
        /// <returns><c>true</c> if this instance is moveable; otherwise, <c>false</c>.</returns>
        public override bool CanDetach => false;

        /// <summary>
        /// Gets the content.
        /// </summary>
        /// <value>The content.</value>
        public override object Content
        {
            get
            {
                // The text control is built lazily once and reused; OnViewLoaded and UpdateTarget
                // dereference it, so Content must be read before either runs.
                if (_transitionTextControl == null)
                {
                    // Construct SyntaxEditor
                    _transitionTextControl = new TransitionConditionTextControl(Language);
                    // Border brush follows this view model's BorderBrush, which OnViewLoaded sets
                    // from the transition's data type; the gray brush is only the initial value.
                    BindingOperations.SetBinding(_transitionTextControl, WireCommentControl.CommentBorderBrushProperty, new Binding("BorderBrush"));
                    _transitionTextControl.SetCurrentValue(WireCommentControl.CommentBorderBrushProperty, PlatformBrushes.NIGrayBrush);
                    _transitionTextControl.Editor.IsEnabled = true;
                    // Every change of keyboard focus inside the editor resets the caret to offset
                    // 0.
                    _transitionTextControl.IsKeyboardFocusWithinChanged += ActiproBugFixHandler;
                    // A condition that starts collapsed is created disabled and read-only,
                    // matching the state ModelPropertyChanged applies when Collapsed later turns
                    // true.
                    if (Collapsed)
                    {
                        _transitionTextControl.Editor.IsEnabled = false;
                        _transitionTextControl.Editor.Document.IsReadOnly = true;
                    }
                }

                return _transitionTextControl;
            }
        }

        /// <summary>
        /// Called when [view loaded].
        /// </summary>
        protected override void OnViewLoaded()
        {
            // The two-way text binding updates the model only on lost focus, so a full condition
            // is written as one edit rather than one per keystroke.
            var binding = (Binding)ElementLocalizationHelpers.CreateLocalizedDisplayBinding(this, "Text", WireComment.TextPropertySymbol, PlatformBindingMode.TwoWay);
            binding.UpdateSourceTrigger = UpdateSourceTrigger.LostFocus;
            _transitionTextControl.Editor.SetBinding(SyntaxEditor.TextProperty, binding);
            _transitionTextControl.CommentBackgroundBrush = Brushes.White;
            var t = ((DiagramDecoration)Model).AttachedTo as Transition;
            if (t != null)
            {
                // Border colour reflects the transition's data type; left unchanged when the model
                // is not attached to a Transition.
                BorderBrush = Host.GetSharedExportedValue<StockDiagramUIResources>().TypeToBrush(this, t.DataType);
            }
        }

        /// <summary>
        /// Models the property changed.
        /// </summary>
        /// <param name="modelElement">The model element.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="transactionItem">The transaction item.</param>
        public override void ModelPropertyChanged(Element modelElement, string propertyName, TransactionItem transactionItem)
        {
            base.ModelPropertyChanged(modelElement, propertyName, transactionItem);
            if (propertyName == "Text")
            {
                // Any Text change is marked as a semantic edit in the transaction.
                transactionItem.Hints = transactionItem.Hints | TransactionHints.Semantic;
            }

            // Only changes to this condition's own model drive the editor state; changes to other
            // elements are left to the base class.
            if (modelElement == Model)
            {
                if (_transitionTextControl != null)
                {
                    if ("Collapsed" == propertyName)
                    {
                        if (Model.Collapsed)
                        {
                            // While collapsed the editor is read-only and disabled, and the full
                            // text is shown as a tooltip instead.
                            _transitionTextControl.ToolTip = _transitionTextControl.Editor.Text;
                            _transitionTextControl.Editor.Document.IsReadOnly = true;
                            _transitionTextControl.Editor.IsEnabled = false;
                        }
                        else
                        {
                            _transitionTextControl.ToolTip = null;
                            _transitionTextControl.Editor.Document.IsReadOnly = false;
                            _transitionTextControl.Editor.IsEnabled = true;
                        }

                        // Pulls the model text into the editor again after the collapsed state
                        // changes.
                        UpdateTarget();
                    }

                    // While collapsed the text cannot be edited here, so a model text change is
                    // pushed to the tooltip and to listeners of Text directly.
                    if ("Text" == propertyName && Model.Collapsed)
                    {
                        _transitionTextControl.ToolTip = Model.Text;
                        NotifyPropertyChanged(nameof(Text));
                    }
                }
            }
        }

        /// <summary>
        /// Allow the element to add CommandPresenters to the context
        /// that are used in the configuration panel header for this element.
        /// </summary>
        /// <param name="context">The context.</param>
        public override void AddConfigurationPanelHeaderContent(ICommandPresentationContext context)
        {
            ConfigurationHeaderHelpers.AddConfigurationHeaderContent(
                context,
                IconCommand,
                null,
                TransitionConditionHeaderNameCommand);
        }

        /// <summary>
        /// When the parameter is a TextCommandParameter and every selected item is a transition
        /// condition, the header shows the condition name; any other case falls back to the generic
        /// type-name check.
        /// </summary>
        private static bool CanExecuteTransitionConditionHeaderNameCommand(
            ICommandParameter parameter,
            IEnumerable<IViewModel> selection,
            ICompositionHost host,
            DocumentEditSite site)
        {
            var param = parameter as TextCommandParameter;

            if (param is null)
            {
                return ElementViewModel.CanExecuteTypeNameFromFilteredSelection(parameter, selection, host, site);
            }

            if (selection.All(s => s is TransitionConditionViewModel))
            {
                param.Text = LocalizedStrings.TransitionConditionCommand_Name;
                return true;
            }

            return ElementViewModel.CanExecuteTypeNameFromFilteredSelection(parameter, selection, host, site);
        }

        /// <summary>
        /// Does nothing when the editor has no text binding yet, i.e. before OnViewLoaded.
        /// </summary>
        private void UpdateTarget() => _transitionTextControl.Editor.GetBindingExpression(SyntaxEditor.TextProperty)?.UpdateTarget();

        /// <summary>
        /// Occurs when [placed].
        /// </summary>
        /// <param name="args">The <see cref="PlacementReleaseEventArgs"/> instance containing the event data.</param>
        public override void Placed(PlacementReleaseEventArgs args)
        {
            base.Placed(args);
            // A newly placed, not pasted, condition enters text editing at once; pasted conditions
            // keep their copied text without taking focus.
            if (args.Status == PlacementStatus.Completed && (!args.IsPaste))
            {
                BeginTextEditSyntaxEditor();
            }
        }

        /// <summary>
        /// Keyboards the focused within changed handler.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        public void KeyboardFocusedWithinChangedHandler(object sender, DependencyPropertyChangedEventArgs e)
        {
            // ensure the parent wait transition closes its transaction.
            if(TransactionManager.InteractiveTransactionOwner == TransitionViewModel)
            {
                // A pending interactive transaction owned by the parent transition is ended first,
                // so the text update below is not folded into it.
                TransactionManager.EndInteractiveTransaction(TransitionViewModel, false);
            }

            // The update trigger for the sender is lost focus, need to force the binding source update.
            using(var transaction = TransactionManager.BeginTransactionIfNecessary("Edit text", TransactionPurpose.Semantic))
            {
                (sender as TransitionConditionTextControl)?.Editor?.GetBindingExpression(SyntaxEditor.TextProperty)?.UpdateSource();
                // transaction is null when BeginTransactionIfNecessary starts none, so Commit is
                // only called when one was started here.
                transaction?.Commit();
            }
            // remove the handler again.
            _transitionTextControl.IsKeyboardFocusWithinChanged -= KeyboardFocusedWithinChangedHandler;
        }

        /// <summary>
        /// Activos the bug fix handler.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        public void ActiproBugFixHandler(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is TransitionConditionTextControl transitionConditionTextControl)
            {
                // Focus changes always reset the caret to the start of the text.
                transitionConditionTextControl.Editor.Caret.Offset = 0;
            }
        }

        /// <summary>
        /// Begins the text edit syntax editor.
        /// </summary>
        public void BeginTextEditSyntaxEditor()
        {
            // Editing is started through BeginFocusEdit; the focus-change handler is attached only
            // once the editor has actually received focus, and removes itself after the first
            // focus change.
            BeginFocusEdit(
                () => View,
                () =>
                {
                    // Enter immediate editing mode
                    if (Content is TransitionConditionTextControl textControl)
                    {
                        if (textControl.Editor != null)
                        {
                            _transitionTextControl.Editor.Focus();
                            _transitionTextControl.IsKeyboardFocusWithinChanged += KeyboardFocusedWithinChangedHandler;
                        }
                    }
                });
        }

        /// <summary>
        /// Called when [create context menu].
        /// </summary>
        /// <param name="args">The <see cref="CreateContextMenuRoutedEventArgs"/> instance containing the event data.</param>
        protected override void OnCreateContextMenu(CreateContextMenuRoutedEventArgs args)
        {
        }

        #region IHelpContent Members

        public string HelpTitle => LocalizedStrings.TransitionHelpTitle;

        public string HelpSummary => LocalizedStrings.TransitionHelpSummary;

        public string HelpURL => LocalizationHelpers.NotLocalized("nihelp://namespace=*installed*&version=*installed*&module=safety-manual&topic=transition");

        #endregion IHelpContent Members

        /// <summary>
        /// Command to set the configuration panel header name.
        /// </summary>
        public static readonly ICommandEx TransitionConditionHeaderNameCommand = new ShellSelectionRelayCommand(null, CanExecuteTransitionConditionHeaderNameCommand)
        {
            UniqueId = $"NI.{nameof(TransitionConditionViewModel)}:ConfigurationHeaderName",
            LabelTitle = TypeNameCommand.LabelTitle,
        };
    }
}
