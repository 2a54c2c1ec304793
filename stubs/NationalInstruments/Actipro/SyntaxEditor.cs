// Stand-in for the host framework (ActiproSoftware.Windows.Controls.SyntaxEditor): non-UI text editor.
using System;
using System.Collections.Generic;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor
{
    /// <summary>A text editor: a document, one view with its caret, and the open completion session.</summary>
    public partial class SyntaxEditor
    {
        public SyntaxEditor()
        {
            Document = new EditorDocument();
            Caret = new Caret(this);
            ActiveView = new EditorView(this);
        }

        public EditorDocument Document { get; }

        public IEditorView ActiveView { get; }

        public Caret Caret { get; }

        /// <summary>Gets the open completion session, or null.</summary>
        public CompletionSession CompletionSession { get; internal set; }

        /// <summary>Gets or sets the whole text; setting it is a programmatic change and puts the caret at the end.</summary>
        public string Text
        {
            get { return Document.Text; }
            set { Apply(new TextChange(null, 0, Document.Text.Length, value), null); }
        }

        /// <summary>Applies a change: the language's sinks hear of it before and after, the caret follows it.</summary>
        internal void Apply(TextChange change, string typedText)
        {
            string text = Document.Text;
            bool isTypedWordStart = typedText != null && typedText.Length == 1 && IsWordCharacter(typedText[0])
                && (change.Offset == 0 || !IsWordCharacter(text[change.Offset - 1]));
            IEnumerable<IEditorDocumentTextChangeEventSink> sinks = Document.Language == null
                ? Array.Empty<IEditorDocumentTextChangeEventSink>()
                : Document.Language.GetServices<IEditorDocumentTextChangeEventSink>();
            foreach (IEditorDocumentTextChangeEventSink sink in sinks)
            {
                sink.NotifyDocumentTextChanging(this, new EditorSnapshotChangingEventArgs(change));
            }
            Document.Text = text.Substring(0, change.Offset) + change.InsertedText + text.Substring(change.Offset + change.DeletedLength);
            Caret.Offset = change.Offset + change.InsertedText.Length;
            CompletionSession?.OnTextChanged(change, typedText);
            foreach (IEditorDocumentTextChangeEventSink sink in sinks)
            {
                sink.NotifyDocumentTextChanged(this, new EditorSnapshotChangedEventArgs(change, typedText, isTypedWordStart));
            }
        }

        internal static bool IsWordCharacter(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_';
        }
    }

    /// <summary>The document an editor shows: its text and language.</summary>
    public partial class EditorDocument
    {
        public SyntaxLanguage Language { get; set; }

        public string Text { get; internal set; } = string.Empty;
    }

    /// <summary>The caret of an editor, an offset into its text.</summary>
    public sealed class Caret
    {
        private readonly SyntaxEditor _editor;
        private int _offset;

        internal Caret(SyntaxEditor editor)
        {
            _editor = editor;
        }

        public int Offset
        {
            get { return _offset; }
            set { _offset = Math.Clamp(value, 0, _editor.Text.Length); }
        }
    }

    /// <summary>A view of an editor's document.</summary>
    public interface IEditorView
    {
        SyntaxEditor SyntaxEditor { get; }

        EditorViewScroller Scroller { get; }

        /// <summary>Gets a reader of the current text, positioned at the caret.</summary>
        TextSnapshotReader GetReader();

        /// <summary>Types the text at the caret one character at a time, as a user does.</summary>
        void TypeText(string text);
    }

    public sealed class EditorViewScroller
    {
        public void ScrollToCaret()
        {
        }
    }

    internal sealed class EditorView : IEditorView
    {
        public EditorView(SyntaxEditor editor)
        {
            SyntaxEditor = editor;
        }

        public SyntaxEditor SyntaxEditor { get; }

        public EditorViewScroller Scroller { get; } = new EditorViewScroller();

        public TextSnapshotReader GetReader()
        {
            return new TextSnapshotReader(new TextSnapshot(SyntaxEditor.Text), SyntaxEditor.Caret.Offset);
        }

        public void TypeText(string text)
        {
            foreach (char c in text)
            {
                string typed = c.ToString();
                SyntaxEditor.Apply(new TextChange(this, SyntaxEditor.Caret.Offset, 0, typed), typed);
            }
        }
    }

    public class EditorSnapshotChangingEventArgs : EventArgs
    {
        public EditorSnapshotChangingEventArgs(TextChange textChange)
        {
            TextChange = textChange;
        }

        public TextChange TextChange { get; }
    }

    public class EditorSnapshotChangedEventArgs : EventArgs
    {
        public EditorSnapshotChangedEventArgs(TextChange textChange, string typedText, bool isTypedWordStart)
        {
            TextChange = textChange;
            TypedText = typedText;
            IsTypedWordStart = isTypedWordStart;
        }

        public TextChange TextChange { get; }

        /// <summary>Gets the character typed, or null when the change was not typing.</summary>
        public string TypedText { get; }

        /// <summary>Gets whether the change typed a word character after a non-word character or the start.</summary>
        public bool IsTypedWordStart { get; }
    }

    /// <summary>A language service told of every change of a document that uses the language.</summary>
    public interface IEditorDocumentTextChangeEventSink
    {
        void NotifyDocumentTextChanging(SyntaxEditor editor, EditorSnapshotChangingEventArgs e);

        void NotifyDocumentTextChanged(SyntaxEditor editor, EditorSnapshotChangedEventArgs e);
    }
}
