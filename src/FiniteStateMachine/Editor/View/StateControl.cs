/*
 * Displays one state on the diagram. When its template is applied, it attaches focus-driven
 * binding updates to the label text box and to the syntax editor, and gives the editor's document
 * the language held by the bound state view model. BindToElement stores the view model, and
 * OnApplyTemplate reads that language, so binding has to happen before the template is applied.
 */
using System.Windows.Controls;
using NationalInstruments.Design;
using NationalInstruments.SourceModel;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor.ViewModel;
using ActiproSoftware.Text.Implementation;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor.View
{
    /// <summary>
    /// StateControl class is used as the Styling Style Target for the StateViewModel
    /// </summary>
    public class StateControl : DiagramControl
    {
        /// <summary>
        /// Set only through BindToElement, and stays null if the bound view model is not a
        /// StateViewModel.
        /// </summary>
        private StateViewModel _stateViewModel;
        /// <summary>
        /// Both behaviors are kept in fields, so this control keeps them referenced after
        /// OnApplyTemplate returns.
        /// </summary>
        private UpdateTextBindingWhenKeyboardFocusChangesBehavior _updateTextBindingOnLabel;
        private UpdateTextBindingWhenKeyboardFocusChangesBehavior _updateTextBindingOnEditorBox;

        /// <summary>
        /// StateControlConstructor
        /// </summary>
        public StateControl()
        {
            // Makes the control use the style keyed on StateControl instead of the one inherited
            // from DiagramControl.
            DefaultStyleKey = typeof(StateControl);
        }

        /// <summary>
        /// On Apply Template
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            TextBox labelBox = GetTemplateChild("PART_LabelBox") as System.Windows.Controls.TextBox;
            _updateTextBindingOnLabel = new UpdateTextBindingWhenKeyboardFocusChangesBehavior(labelBox);
            SyntaxEditor editorBox = GetTemplateChild("PART_EditorBox") as SyntaxEditor;
            EditorDocument syntaxEditorDocument = editorBox.Document as EditorDocument;
            // The language is assigned only when the editor holds an EditorDocument; any other
            // document type keeps its own language.
            if (syntaxEditorDocument != null)
            {
                syntaxEditorDocument.Language = _stateViewModel.Language;
            }
            // Targets SyntaxEditor.TextProperty, so edited code is pushed to its binding when
            // keyboard focus changes, as the label text is.
            _updateTextBindingOnEditorBox = new UpdateTextBindingWhenKeyboardFocusChangesBehavior(editorBox, SyntaxEditor.TextProperty);
        }

        /// <summary>
        /// Binds the given state view model instance
        /// </summary>
        /// <param name="viewModel">State View Model</param>
        public override void BindToElement(IViewElementViewModel viewModel)
        {
            base.BindToElement(viewModel);
            StateViewModel stateViewModel = viewModel as StateViewModel;
            if (stateViewModel != null)
            {
                ViewModel = stateViewModel;
            }
        }
       
        /// <summary>
        /// Gets the State View Model instance
        /// </summary>
        public StateViewModel ViewModel
        {
            get { return _stateViewModel; }
            private set { _stateViewModel = value; }
        }
    }
}
