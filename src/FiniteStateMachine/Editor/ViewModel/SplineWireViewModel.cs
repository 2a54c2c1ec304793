/*
 * View model for a spline wire that keeps one WireEndpointViewModel per WireTerminal, so the view
 * can bind one item per endpoint. The constructor fills the collection from the wire's terminals,
 * and ComponentAdded and ComponentRemoved keep it in step as terminals come and go. When Joints
 * changes, each endpoint is told that JointX and JointY changed and Offset is raised, so bound
 * positions refresh. The view comes from a data template keyed by the element's type name, and
 * soft selection draws a blue plug adorner centred on each endpoint.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using NationalInstruments.Core;
using NationalInstruments.Design;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor.View.SplineWiring;
using NationalInstruments.MocCommon.Design;
using NationalInstruments.SourceModel;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor.ViewModel
{
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public class SplineWireViewModel : MocCommonWireViewModel
    {
        private readonly ObservableCollection<WireEndpointViewModel> _endpoints = new ObservableCollection<WireEndpointViewModel>();

        public SplineWireViewModel(Wire element) : base(element)
        {
            element.WireTerminals.ForEach(terminal =>
                {
                    _endpoints.Add(new WireEndpointViewModel(terminal));
                });
        }

        protected override NationalInstruments.Core.PlatformVisual CreateVisualControl(NationalInstruments.Core.PlatformVisual parent)
        {
            // The resource key is the element's full type name; with no matching template the wire
            // gets NullVisual and shows no control.
            DataTemplate t = TryFindResource(Element.GetType().ToString()) as DataTemplate;
            if (t != null)
            {
                return (PlatformVisual)t.LoadContent();
            }
            return PlatformVisual.NullVisual;
        }

        public ObservableCollection<WireEndpointViewModel> Endpoints
        {
            get { return _endpoints; }
        }

        public override IEnumerable<Adorner> GetSoftSelectAdorners()
        {
            // This relies on View being a SplineWireControl and on every item container already
            // being generated with a first visual child.
            ItemsControl endpointItems = ((SplineWireControl)View).Endpoints;
            Collection<Adorner> adorners = new Collection<Adorner>();

            for (int i = 0; i < endpointItems.Items.Count; i++)
            {
                FrameworkElement container = (FrameworkElement)endpointItems.ItemContainerGenerator.ContainerFromIndex(i);
                // The adorner sits on the container's first visual child, and the plug visual
                // takes that child's DataContext.
                container = VisualTreeHelper.GetChild(container, 0) as FrameworkElement;

                SplinePlugVisual plugVisual = new SplinePlugVisual()
                {
                    DataContext = container.DataContext,
                    FillColor = new SolidColorBrush(Colors.Blue),
                };

                ControlAdorner adorner = new ControlAdorner(container, plugVisual, Placement.Center);
                adorners.Add(adorner);
            }

            return adorners;
        }

        protected override void NotifyPropertyChanged(string name)
        {
            base.NotifyPropertyChanged(name);

            if (name == "Joints")
            {
                foreach(WireEndpointViewModel vm in _endpoints)
                {
                    vm.NotifyPropertyChanged("JointX");
                    vm.NotifyPropertyChanged("JointY");
                }
                // Offset is raised through this same override, and since its name is not Joints,
                // the recursion stops after one level.
                NotifyPropertyChanged("Offset");
            }
        }
        
        public override void ComponentAdded(Element owner, Element newComponent, int insertedAtIndex, TransactionItem transactionItem)
        {
            base.ComponentAdded(owner, newComponent, insertedAtIndex, transactionItem);

            if (newComponent is WireTerminal)
            {
                _endpoints.Add(new WireEndpointViewModel((WireTerminal)newComponent));
            }
        }

        public override void ComponentRemoved(Element owner, Element oldComponent, TransactionItem transactionItem)
        {
            base.ComponentRemoved(owner, oldComponent, transactionItem);
            if (oldComponent is WireTerminal)
            {
                // Endpoints are matched to the removed terminal by reference.
                _endpoints.RemoveWhere(vm => vm.Terminal == oldComponent);
            }
        }

        protected override NineGridData GetTerminalGlyph(WireTerminal terminal)
        {
            // A terminal connected to an input terminal gets the arrowhead image from the
            // TransitionViewModel resources. Unconnected terminals and all others fall back to the
            // base glyph.
            if (terminal.ConnectedWireableTerminal != null && terminal.ConnectedWireableTerminal.Direction == Direction.Input)
            {
                ViewModelImageData data = new ViewModelImageData(this);
                ResourceUri imageUri = new ResourceUri(typeof(TransitionViewModel), @"Resources/ArrowHead");
                if (imageUri != ResourceUri.Empty)
                {
                    ZoomFidelity.LoadDataImage(data, imageUri);
                    return data;
                }
            }
            return base.GetTerminalGlyph(terminal);
        }
    }
}
