// Stand-in for the host framework (NationalInstruments.SourceModel, .MocCommon.SourceModel): diagram decorations,
// the contents attached to other elements (wire comments, labels) and free comments.
namespace NationalInstruments.SourceModel
{
    /// <summary>A diagram content that can be attached to another element.</summary>
    public class DiagramDecoration : Content
    {
        public virtual IViewElement AttachedTo { get; set; }
    }

    /// <summary>A decoration showing a text.</summary>
    public class DiagramText : DiagramDecoration
    {
        private string _text = string.Empty;

        public string Text
        {
            get => _text;
            set
            {
                if (_text != value)
                {
                    var old = _text;
                    _text = value ?? string.Empty;
                    TransactionRecruiter.EnlistPropertyItem(this, nameof(Text), old, _text, (t, _) => _text = t, TransactionHints.Visual);
                }
            }
        }
    }

    /// <summary>The label of an element, such as a structure's name.</summary>
    public class DiagramLabel : DiagramText
    {
    }
}

namespace NationalInstruments.MocCommon.SourceModel
{
    /// <summary>A free comment on a diagram.</summary>
    public class Comment : NationalInstruments.SourceModel.DiagramText
    {
    }
}
