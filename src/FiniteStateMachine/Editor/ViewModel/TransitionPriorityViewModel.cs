using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel;
using NationalInstruments.Core;
using NationalInstruments.Design;
using NationalInstruments.SourceModel;
using System.Windows.Controls;
using System.Windows.Data;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor.ViewModel
{
    /// <summary>
    /// Defines the ViewModel for TransitionPriority.
    /// </summary>
    public class TransitionPriorityViewModel : WireCommentViewModel, IHelpContent
    {
        /// <summary>
        /// Cached view model of the transition this priority is attached to; refreshed when the
        /// attachment changes.
        /// </summary>
        private TransitionViewModel _transitionViewModel;
        private WireCommentControl _transitionTextControl;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="TransitionPriorityViewModel"/> class.
        /// </summary>
        /// <param name="priority">The TransitionPriorityModel.</param>
        public TransitionPriorityViewModel(TransitionPriority priority)
            : base(priority)
        {
        }

        /// <summary>
        /// Gets the transition priority model.
        /// </summary>
        /// <value>The transition priority model.</value>
        public TransitionPriority TransitionPriority => Element as TransitionPriority;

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
                // The priority label is built once: a one-way bound, disabled, read-only text box,
                // so the priority can be shown but never edited here.
                if (_transitionTextControl == null)
                {
                    _transitionTextControl = new WireCommentControl();
                    // Binds to this view model's Priority property; ModelPropertyChanged raises
                    // the matching notification when the model priority changes.
                    var binding = new Binding(nameof(TransitionPriority.Priority)) { Mode = BindingMode.OneWay };
                    _transitionTextControl.TextBox.SetBinding(TextBox.TextProperty, binding);
                    _transitionTextControl.SetBinding(WireCommentControl.CommentBorderBrushProperty, new Binding("BorderBrush"));
                    _transitionTextControl.SetCurrentValue(WireCommentControl.CommentBorderBrushProperty, PlatformBrushes.NIGrayBrush);
                    // A gray neutral background sets the read-only priority apart from the white
                    // editable condition.
                    _transitionTextControl.CommentBackgroundBrush = PlatformBrushes.NIGrayNeutral68;
                    _transitionTextControl.TextBox.IsEnabled = false;
                    _transitionTextControl.TextBox.IsReadOnly = true;
                }

                return _transitionTextControl;
            }
        }

        /// <summary>
        /// Deletes this instance.
        /// </summary>
        /// <returns><c>true</c> if this instance is deleteable; otherwise, <c>false</c>.</returns>
        public override bool CanDelete => false;

        /// <summary>
        /// Determines whether this instance can be copied.
        /// </summary>
        /// <returns><c>true</c> if this instance can be copied; otherwise, <c>false</c>.</returns>
        public override bool CanCopy => false;

        /// <summary>
        /// Moveables this instance.
        /// </summary>
        /// <returns><c>true</c> if this instance is moveable; otherwise, <c>false</c>.</returns>
        public override bool Moveable => false;

        /// <summary>
        /// Called when [view loaded].
        /// </summary>
        protected override void OnViewLoaded()
        {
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
            // Forwarding the model's priority-change name assumes it equals the Priority property
            // bound above; if the names differ, the label stops updating.
            if (propertyName.Equals(TransitionPriority.PriorityPropertyName))
            {
                NotifyPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Gets the priority.
        /// </summary>
        public int Priority => TransitionPriority.Priority;
        
        /// <summary>
        /// Gets the transition view model.
        /// </summary>
        /// <value>The transition view model.</value>
        internal TransitionViewModel TransitionViewModel
        {
            get
            {
                // Unlike the condition view model, no property-changed listener is registered
                // here; the result is only looked up again when the attachment changes.
                if (_transitionViewModel == null || _transitionViewModel.Model != Model.AttachedTo)
                {
                    _transitionViewModel = EditControl.TryGetViewModelForModel(Model.AttachedTo as Element) as TransitionViewModel;
                }

                return _transitionViewModel;
            }
        }

        /// <summary>
        /// Called when [create context menu].
        /// </summary>
        /// <param name="args">The <see cref="CreateContextMenuRoutedEventArgs"/> instance containing the event data.</param>
        protected override void OnCreateContextMenu(CreateContextMenuRoutedEventArgs args)
        {
        }

        #region IHelpContent Members

        public string HelpTitle => Resources.LocalizedStrings.TransitionHelpTitle;

        public string HelpSummary => Resources.LocalizedStrings.TransitionHelpSummary;

        public string HelpURL => LocalizationHelpers.NotLocalized("nihelp://namespace=*installed*&version=*installed*&module=safety-manual&topic=transition");

        #endregion IHelpContent Members
    }
}
