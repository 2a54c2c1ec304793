using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using NationalInstruments.Core;
using NationalInstruments.Shell;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor.AutoComplete
{
    /// <summary>
    /// Creates the configuration pane visual of a text command as a text editor on a language, so
    /// the text is highlighted and completed as that language's owner (a state or a transition)
    /// defines.
    /// </summary>
    public class WrappedSyntaxEditorFactory : VisualFactory
    {
        private readonly SyntaxLanguage _language;

        /// <summary>
        /// Creates a factory of editors on the given language.
        /// </summary>
        public WrappedSyntaxEditorFactory(SyntaxLanguage language)
        {
            _language = language;
        }

        /// <summary>
        /// Whether the editor takes several lines.
        /// </summary>
        public bool IsMultiline { get; set; }

        /// <inheritdoc/>
        public override CreateVisualResult Create(CreateVisualContext context)
        {
            var parameter = new TextCommandParameter();
            var editor = new SyntaxEditor { Height = Height, IsMultiLine = IsMultiline };
            editor.Document.Language = _language;

            // The command's query fills the parameter with the model's text; leaving the editor
            // hands the edited text back to the command, which writes it to the model.
            context.Command.CanExecute(parameter);
            editor.Text = parameter.Text ?? string.Empty;
            editor.LostKeyboardFocus += (sender, e) =>
            {
                if (context.Command.CanExecute(parameter))
                {
                    parameter.Text = editor.Text;
                    context.Command.Execute(parameter);
                }
            };
            return new CreateVisualResult(editor, parameter);
        }
    }
}
