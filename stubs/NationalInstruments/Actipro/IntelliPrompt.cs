// Stand-in for the host framework (ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation): completion.
using System;
using System.Collections.Generic;
using System.Linq;
using ActiproSoftware.Text;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation
{
    /// <summary>A language service that opens completion sessions.</summary>
    public abstract class CompletionProviderBase
    {
        public abstract bool RequestSession(IEditorView view, bool canCommitWithoutPopup);
    }

    public class CompletionItem
    {
        public string Text { get; set; }

        /// <summary>Gets or sets the text a commit puts in the document (Text when null).</summary>
        public string AutoCompletePreText { get; set; }

        public object ImageSourceProvider { get; set; }
    }

    public interface ICompletionSession
    {
        IList<CompletionItem> Items { get; }
    }

    /// <summary>
    /// A completion list open on a view. Its range runs from the start of the word at the caret when it
    /// opened (or of the open session it replaced) to the caret, and grows while word or allowed
    /// characters are typed at its end; any other change closes it. A commit replaces the range with
    /// the selected item.
    /// </summary>
    public class CompletionSession : ICompletionSession
    {
        private readonly List<CompletionItem> _items = new List<CompletionItem>();

        public bool CanCommitWithoutPopup { get; set; }

        public bool CanFilterUnmatchedItems { get; set; }

        /// <summary>Gets the non-word characters that may be typed without closing the session.</summary>
        public ICollection<char> AllowedCharacters { get; } = new HashSet<char>();

        public IList<CompletionItem> Items => _items;

        public IEditorView View { get; private set; }

        public bool IsOpen { get; private set; }

        public int StartOffset { get; private set; }

        public int EndOffset { get; private set; }

        /// <summary>Gets the text typed in the range.</summary>
        public string TypedText => View.SyntaxEditor.Text.Substring(StartOffset, EndOffset - StartOffset);

        /// <summary>Gets the items that start with the typed text (all when unfiltered), in list order.</summary>
        public IEnumerable<CompletionItem> MatchingItems => _items.Where(i => !CanFilterUnmatchedItems || i.Text.StartsWith(TypedText, StringComparison.OrdinalIgnoreCase));

        /// <summary>Gets or sets the item a commit puts in; opening and typing select the first item that starts with the typed text.</summary>
        public CompletionItem Selection { get; set; }

        public void SortItems()
        {
            _items.Sort((a, b) => string.Compare(a.Text, b.Text, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Opens the session on the view, closing the one open there; a session open up to the caret hands on its range start.</summary>
        public void Open(IEditorView view)
        {
            SyntaxEditor editor = view.SyntaxEditor;
            string text = editor.Text;
            int start = editor.Caret.Offset;
            while (start > 0 && SyntaxEditor.IsWordCharacter(text[start - 1]))
            {
                start--;
            }
            CompletionSession open = editor.CompletionSession;
            if (open != null)
            {
                open.Close();
                start = open.EndOffset == editor.Caret.Offset ? open.StartOffset : start;
            }
            View = view;
            StartOffset = start;
            EndOffset = editor.Caret.Offset;
            IsOpen = true;
            editor.CompletionSession = this;
            SelectMatch();
            if (CanCommitWithoutPopup && _items.Count(StartsWithTypedText) == 1)
            {
                Commit();
            }
        }

        /// <summary>Closes the session and replaces its range with the selected item; with no selection it only closes.</summary>
        public void Commit()
        {
            CompletionItem item = Selection;
            Close();
            if (item != null)
            {
                View.SyntaxEditor.Apply(new TextChange(View, StartOffset, EndOffset - StartOffset, item.AutoCompletePreText ?? item.Text), null);
            }
        }

        public void Close()
        {
            if (IsOpen)
            {
                IsOpen = false;
                View.SyntaxEditor.CompletionSession = null;
            }
        }

        internal void OnTextChanged(TextChange change, string typedText)
        {
            if (typedText != null && typedText.Length == 1 && change.Offset == EndOffset
                && (SyntaxEditor.IsWordCharacter(typedText[0]) || AllowedCharacters.Contains(typedText[0])))
            {
                EndOffset++;
                SelectMatch();
            }
            else
            {
                Close();
            }
        }

        private bool StartsWithTypedText(CompletionItem item)
        {
            return item.Text.StartsWith(TypedText, StringComparison.OrdinalIgnoreCase);
        }

        private void SelectMatch()
        {
            Selection = _items.FirstOrDefault(StartsWithTypedText);
        }
    }
}
