/*
 * Hosts a syntax editor inside the wire comment template so transition condition text gets
 * language-aware editing. The editor is built lazily on the first read of Editor, configured for
 * compact inline use, and given the language passed to the constructor. OnApplyTemplate places it
 * in the template's border. When keyboard focus leaves the editor, the bound text is pushed to its
 * view model inside a transaction, so typed edits are committed and not lost.
 */
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor.ViewModel;
using NationalInstruments.Design;
using NationalInstruments.SourceModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace NationalInstruments.FunctionalSafetyPlugin.Moc.View
{
    /// <summary>
    /// WireCommentControl visual Customization
    /// </summary>
    internal class TransitionConditionTextControl : WireCommentControl
    {
        #region members and consttructor

        /// <summary>
        /// Backing field for Editor, created on first access and reused afterwards.
        /// </summary>
        SyntaxEditor _syntaxEditor;
        /// <summary>
        /// Language assigned to the editor document when the editor is first created.
        /// </summary>
        SyntaxLanguage _language;
        /// <summary>
        /// Set while the focus handler runs, so focus changes raised by committing do not re-enter
        /// it.
        /// </summary>
        private bool _preventRecursionKeyboardFocus;

        /// <summary>
        /// Initializes a new instance of the <see cref="TransitionConditionTextControl"/> class.
        /// </summary>
        public TransitionConditionTextControl(SyntaxLanguage language)
        {
            // Points style lookup at this type, so its own template is applied instead of the base
            // control's.
            DefaultStyleKey = typeof(TransitionConditionTextControl);
            _language = language;
        }

        #endregion
        /// <inheritdoc />
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The template must supply a Border named PART_WireCommentBorder; without it the
            // editor never enters the visual tree.
            var border = GetTemplateChild("PART_WireCommentBorder") as Border;

            if (border != null)
            {
                border.Child = Editor;
            }
        }

        /// <summary>
        /// Gets the SyntaxEditor of TransitionConditionTextControl.
        /// </summary>
        /// <value>
        /// The WireCommentControl editor.
        /// </value>
        public SyntaxEditor Editor
        {
            get
            {
                // Only the first read builds and wires the editor; later reads return the same
                // instance.
                if (_syntaxEditor == null)
                {
                    _syntaxEditor = new SyntaxEditor
                    {
                        // Customizations
                        VerticalScrollBarVisibility = ScrollBarVisibility.Disabled,
                        HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
                        HorizontalAlignment = HorizontalAlignment.Stretch,
                        FontSize = 11,
                        CanSplitHorizontally = false,
                        IsSelectionMarginVisible = false,
                        IsOutliningMarginVisible = false,
                        AreLineModificationMarksVisible = false,
                        IsTextDataBindingEnabled = true,
                        IsViewLineMeasureEnabled = true,
                        MinWidth = 25,
                        IsMouseWheelZoomEnabled = false,
                        SelectionBorderActiveBrush = new SolidColorBrush(Colors.Transparent)
                    };

                    //Issue solved: Focus stealing from changes lost when the text box is committed. 
                    _syntaxEditor.IsKeyboardFocusWithinChanged += (sender, e) =>
                    {
                        if (_preventRecursionKeyboardFocus)
                        {
                            return;
                        }
                        _preventRecursionKeyboardFocus = true;
                        // Only the change from focus within to focus outside triggers a commit;
                        // gaining focus does nothing.
                        if ((bool)e.OldValue && !(bool)e.NewValue)
                        {
                            BindingExpression bindingExpression = ((SyntaxEditor)sender).GetBindingExpression(SyntaxEditor.TextProperty);
                            var viewModel = bindingExpression.ResolvedSource as TransitionConditionViewModel;
                            // A non-interactive transaction is used when the transition view model
                            // already owns the interactive transaction; otherwise the commit is a
                            // UI commit.
                            TransactionPurpose currentTransactionPurpose = ReferenceEquals(viewModel.TransactionManager.InteractiveTransactionOwner, viewModel.TransitionViewModel) ? TransactionPurpose.NonInteractive : TransactionPurpose.UiCommit;

                            // Read-only elements are skipped, so no transaction is opened for
                            // them.
                            if (viewModel?.Element.State == ElementState.Writable)
                            {
                                using (IActiveTransaction transaction = viewModel.TransactionManager.BeginTransaction("Committing transition condition text", currentTransactionPurpose))
                                {
                                    // Pushing the text inside the transaction makes the source
                                    // update part of the committed change.
                                    bindingExpression?.UpdateSource();
                                    transaction?.Commit();
                                }
                            }
                        }
                        // Cleared afterwards so the next focus change is handled again.
                        _preventRecursionKeyboardFocus = false;
                    };

                    // Reading Editor here re-enters this getter, but _syntaxEditor is already set,
                    // so it returns the new instance without rebuilding it.
                    var editorDocument = Editor.Document as EditorDocument;
                    if (editorDocument != null)
                    {
                        editorDocument.Language = _language;
                    }
                }

                return _syntaxEditor;
            }
        }

        /// <summary>
        /// Gets the editor document.
        /// </summary>
        /// <value>
        /// The editor document.
        /// </value>
        public EditorDocument EditorDocument => _syntaxEditor.Document as EditorDocument;

    }
}
