/*
 * A WPF adorner that places a small button at the top-right corner of a state-machine diagram
 * element. Clicking it runs the signals collapse toggle command with the diagram attached as a
 * service. The button's image switches between minus and plus on each click. The image follows the
 * click count alone; it is never read back from the command or the diagram. Hosting and layout
 * match DiagramSignalsAdorner: one ContentPresenter child, sized to its content and aligned to the
 * adorned element's right edge.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Controls;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel;
using NationalInstruments.Core;
using NationalInstruments.Design;
using NationalInstruments.Shell;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor.View
{
    class ExpandCollapseAdorner : Adorner
    {
        readonly VisualCollection _visuals;
        readonly ContentPresenter _contentPresenter;
        /// <summary>
        /// Each adorner instance creates its two images once and reuses them. OnButtonClick tells
        /// the state apart by reference comparison against these instances.
        /// </summary>
        readonly Image _collapseImage = new Image{
            Source = ResourceHelpers.LoadBitmapImage(typeof(ExpandCollapseAdorner), "Resources/Diagram/Minus_10px.png"),
            Stretch = Stretch.Uniform
        };

        readonly Image _expandImage = new Image
        {
            Source = ResourceHelpers.LoadBitmapImage(typeof(ExpandCollapseAdorner), "Resources/Diagram/Plus_10px.png"),
            Stretch = Stretch.Uniform
        };

        public ExpandCollapseAdorner(FrameworkElement adornedElement, IStateMachineDiagram stateMachine)
            : base(adornedElement)
        {
            // The button comes from a factory. The next lines require its CommandParameter to be a
            // BaseCommandParameter, otherwise the cast throws.
            var button = new FixedSizeButtonFactory().Create(new CreateVisualContext()).Visual as Button;
            button.Command = SafetyStateMachineCommands.ToggleSignalsCollapseCommand;
            // Clicking both executes the command and fires OnButtonClick, which swaps the image.
            // The diagram is attached to the command parameter so the command can reach it.
            button.Click += OnButtonClick;
            ((BaseCommandParameter)button.CommandParameter).AttachService(stateMachine);
            button.FontSize = 1; //Hide standard text

            // The button starts out showing the minus (collapse) image.
            button.Content = _collapseImage;

            // Caps the button at 10 units to fit the 10px images. MinHeight 0 lets it shrink below
            // the factory's minimum.
            button.MaxHeight = 10;
            button.MinHeight = 0;
            button.MaxWidth = 10;
            button.BorderThickness = new Thickness(1);
            button.Padding = new Thickness(0);
            _contentPresenter = new ContentPresenter { Content = button };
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
            // Same right-edge alignment as DiagramSignalsAdorner. Example: an adorned width 150
            // and button width 10 puts the button at x = 140.
            double adornerLeftPosition = AdornedElement.RenderSize.Width - finalSize.Width;
            var rect = new Rect(adornerLeftPosition, 0,
                finalSize.Width, finalSize.Height);
            _contentPresenter.Arrange(rect);
            return _contentPresenter.RenderSize;
        }

        void OnButtonClick(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button == null) return;

            // Example: a button showing _collapseImage switches to _expandImage, and the next
            // click switches it back.
            button.Content = button.Content == _collapseImage ? _expandImage : _collapseImage;
        }
    }
}
