/*
 * A WPF adorner that shows an editor over the adorned element. The editor can be a plain TextBox
 * or a syntax editor control, and it is hosted in a ContentPresenter that is the adorner's only
 * visual child. Measuring uses the editor's desired size, and arranging pins the editor to the
 * top-right corner of the adorned element.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Controls;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor.View
{
    class DiagramSignalsAdorner : Adorner
    {
        /// <summary>
        /// Owns the presenter as the adorner's visual child. VisualChildrenCount and GetVisualChild
        /// both read from this collection.
        /// </summary>
        readonly VisualCollection _visuals;
        readonly ContentPresenter _contentPresenter;

        public DiagramSignalsAdorner(FrameworkElement adornedElement, TextBox editor) 
            : base(adornedElement)
        {
            _contentPresenter = new ContentPresenter { Content = editor };
            _visuals = new VisualCollection(this) { _contentPresenter };
        }

        /// <summary>
        /// Same setup as the TextBox constructor, but for a syntax editor.
        /// </summary>
        public DiagramSignalsAdorner(FrameworkElement adornedElement, ActiproSoftware.Windows.Controls.SyntaxEditor.SyntaxEditor editor) : base(adornedElement)
        {
            _contentPresenter = new ContentPresenter { Content = editor };
            _visuals = new VisualCollection(this) { _contentPresenter };
        }

        protected override int VisualChildrenCount
        {
            get { return _visuals.Count; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _visuals[index];
        }

        protected override Size MeasureOverride(Size constraint)
        {
            _contentPresenter.Measure(constraint);
            return _contentPresenter.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Aligns the right edges. Example: an adorned width of 200 and a final width of 80
            // gives x = 120. A wider editor gets a negative x and extends past the left edge.
            double adornerLeftPosition = AdornedElement.RenderSize.Width - finalSize.Width;
            var rect = new Rect(adornerLeftPosition, 0,
                finalSize.Width, finalSize.Height);
            _contentPresenter.Arrange(rect);
            return _contentPresenter.RenderSize;
        }
    }
}
