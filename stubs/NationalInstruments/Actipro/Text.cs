// Stand-in for the host framework (ActiproSoftware.Text): text snapshots, readers and text changes.
using System;

namespace ActiproSoftware.Text
{
    /// <summary>An unchanging copy of a document's text.</summary>
    public sealed class TextSnapshot
    {
        public TextSnapshot(string text)
        {
            Text = text ?? string.Empty;
        }

        public string Text { get; }
    }

    /// <summary>One line of a snapshot, without its line terminator.</summary>
    public sealed class TextSnapshotLine
    {
        public TextSnapshotLine(string text)
        {
            Text = text;
        }

        public string Text { get; }
    }

    /// <summary>Reads a snapshot at an offset (a view's reader starts at the caret).</summary>
    public sealed class TextSnapshotReader
    {
        public TextSnapshotReader(TextSnapshot snapshot, int offset)
        {
            Snapshot = snapshot;
            Offset = Math.Clamp(offset, 0, snapshot.Text.Length);
        }

        public TextSnapshot Snapshot { get; }

        public int Offset { get; }

        /// <summary>Gets the line that holds <see cref="Offset"/>.</summary>
        public TextSnapshotLine SnapshotLine
        {
            get
            {
                string text = Snapshot.Text;
                int start = Offset == 0 ? 0 : text.LastIndexOf('\n', Offset - 1) + 1;
                int end = text.IndexOf('\n', Offset);
                string line = text.Substring(start, (end < 0 ? text.Length : end) - start);
                return new TextSnapshotLine(line.TrimEnd('\r'));
            }
        }
    }

    /// <summary>One edit of a document: the text at Offset of DeletedLength is replaced by InsertedText.</summary>
    public sealed class TextChange
    {
        public TextChange(object source, int offset, int deletedLength, string insertedText)
        {
            Source = source;
            Offset = offset;
            DeletedLength = deletedLength;
            InsertedText = insertedText ?? string.Empty;
        }

        /// <summary>Gets the view the change was made through, or null for a programmatic change.</summary>
        public object Source { get; }

        public int Offset { get; }

        public int DeletedLength { get; }

        public string InsertedText { get; }
    }
}
