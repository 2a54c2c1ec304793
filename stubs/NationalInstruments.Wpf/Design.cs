// Stand-in for the host framework (NationalInstruments.Design, .MocCommon.Design, .VI.Design): the diagram
// designer, element view models, diagram controls and tools. Compile-only: no UI runs here, so bodies are the
// simplest that compile.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using NationalInstruments.Composition;
using NationalInstruments.Core;
using NationalInstruments.DataTypes;
using NationalInstruments.MocCommon.SourceModel;
using NationalInstruments.Shell;
using NationalInstruments.SourceModel;

namespace NationalInstruments.Core
{
    /// <summary>What a view model draws.</summary>
    public class RenderData
    {
    }

    /// <summary>An image drawn stretched by nine-grid slicing.</summary>
    public class NineGridData : RenderData
    {
        public Thickness Slicing { get; set; }

        public HorizontalAlignment HorizontalAlignment { get; set; }

        public VerticalAlignment VerticalAlignment { get; set; }

        public Stretch Stretch { get; set; }
    }

    public class ViewModelImageData : NineGridData
    {
        public ViewModelImageData(IViewModel viewModel)
        {
        }

        public ResourceUri ImageUri { get; set; }
    }

    /// <summary>The context menu being built for a visual.</summary>
    public class CreateContextMenuRoutedEventArgs : RoutedEventArgs, ICommandPresentationContext
    {
        public NationalInstruments.Design.ElementViewModel ViewModelSource { get; set; }

        public UIPosition Position { get; set; }

        public IEnumerable<IViewModel> Selection => Enumerable.Empty<IViewModel>();

        public void Add(ICommandEx command)
        {
        }

        public void Add(ShellCommandInstance command)
        {
        }
    }

    public static class ZoomFidelity
    {
        public static void LoadDataImage(ViewModelImageData data, ResourceUri imageUri) => data.ImageUri = imageUri;
    }

    /// <summary>A command used as the parameterless ICommand of a WPF visual.</summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;

        public RelayCommand(Action<object> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _execute(parameter);
    }
}

namespace NationalInstruments.SourceModel
{
    /// <summary>Something that owns an interactive (multi-step) transaction.</summary>
    public interface IInteractiveTransactionOwner
    {
        ITransactionManager TransactionManager { get; }

        void CompleteTransaction(bool cancel);

        TransactionTransferPolicy NewTransactionStarting(IInteractiveTransactionOwner newTransaction);
    }

    public enum TransactionTransferPolicy
    {
        Commit
    }

    public sealed class Mapping<T>
    {
    }

    public static class ModelNotificationManagerExtensions
    {
        public static void AddObserver(Element element, IModelObserver observer) => element.AddObserver(observer);
    }
}

namespace NationalInstruments.Design
{
    /// <summary>A view model of a model element.</summary>
    public interface IElementViewModel : IViewModel
    {
        Element Element { get; }
    }

    public interface IViewElementViewModel : IElementViewModel
    {
    }

    /// <summary>Where a diagram element can be a wire's start.</summary>
    public interface IWiringStart
    {
    }

    public interface IDeleteContext
    {
    }

    public interface IDesignerToolViewModel
    {
    }

    public interface IProvideViewModels
    {
    }

    public enum WirePathPresentationState
    {
        Normal
    }

    public enum PlacementStatus
    {
        Completed
    }

    public enum Placement
    {
        Center
    }

    public enum PlatformBindingMode
    {
        TwoWay
    }

    public class PlacementReleaseEventArgs : EventArgs
    {
        public PlacementStatus Status { get; set; }

        public bool IsPaste { get; set; }
    }

    public class FindViewModelOptions
    {
    }

    /// <summary>The designer of an edit control: the visuals and view models of its elements, its tools.</summary>
    public class DesignerViewModel
    {
        public Definition Definition { get; set; }

        /// <summary>
        /// In this stub, TryGetVisualForModel and TryGetViewModelForModel return null for every
        /// element. The framework's designer returns the visual or view model it shows for the
        /// element, so callers built here always take their "not found" branch.
        /// </summary>
        public PlatformVisual TryGetVisualForModel(Element element) => null;

        public IViewModel TryGetViewModelForModel(Element element) => null;

        public T FindTool<T>() where T : class => null;

        /// <summary>
        /// The found callback is never invoked here, so code that continues inside the callback
        /// does nothing under this stub.
        /// </summary>
        public void FindViewModelForModelElement(Element element, FindViewModelOptions options, Action<IViewModel> found)
        {
        }
    }

    /// <summary>The designer surface of an edit control (XAML element).</summary>
    public class DesignerEditControl : ContentControl
    {
        public DesignerViewModel ViewModel { get; } = new DesignerViewModel();

        /// <summary>
        /// GetDesigner returns null for any visual in this stub. Code that walks from a visual to
        /// its designer must therefore tolerate null to run here.
        /// </summary>
        public static DesignerViewModel GetDesigner(DependencyObject visual) => null;
    }

    public static class DesignerSurfaceProperties
    {
        public static void SetCanSnapToGrid(DependencyObject target, bool value)
        {
        }

        public static void SetCanSnapToObjects(DependencyObject target, bool value)
        {
        }

        public static void SetSnapToGrid(DependencyObject target, bool value)
        {
        }

        public static void SetSnapToObjects(DependencyObject target, bool value)
        {
        }

        public static void SetShowGridlines(DependencyObject target, bool value)
        {
        }

        public static void SetSnapToGridSize(DependencyObject target, Size value)
        {
        }

        public static void SetGridlineSpacing(DependencyObject target, Size value)
        {
        }

        public static void SetShowControlAdorners(DependencyObject target, bool value)
        {
        }

        public static DiagramPoint GetAsModelPosition(UIPosition position, PlatformVisual modelVisual) => default(DiagramPoint);
    }

    public class DiagramCanvas : Canvas
    {
        public static bool DrawJunctionDots { get; set; }
    }

    public class RootDiagramCanvas : DiagramCanvas
    {
    }

    /// <summary>The visual of a diagram element.</summary>
    public class DiagramControl : Control
    {
        public virtual void BindToElement(IViewElementViewModel viewModel)
        {
        }
    }

    public class StructureView : DiagramControl
    {
    }

    /// <summary>The visual of a wire.</summary>
    public class WireControl : Control
    {
        public Wire Wire { get; set; }

        public IViewModel ViewModel { get; set; }

        public double InnerWireStrokeThickness { get; set; }

        public double OuterWireStrokeThickness { get; set; }

        protected virtual bool DisplayTypeToolTip => true;

        protected virtual void UpdateStrokeThickness(WirePathPresentationState state)
        {
        }

        protected virtual void UpdateWireStatus()
        {
        }

        protected virtual void InvalidateWire()
        {
        }
    }

    /// <summary>The visual of a wire comment: a bordered text box.</summary>
    public class WireCommentControl : Control
    {
        /// <summary>
        /// The dependency property is registered, but CommentBorderBrush below is a plain
        /// auto-property that never calls GetValue or SetValue. In WPF, a value set through the
        /// dependency property (by a style, a binding or SetValue) is therefore not seen through
        /// the CLR property, and the reverse holds too.
        /// </summary>
        public static readonly DependencyProperty CommentBorderBrushProperty =
            DependencyProperty.Register(nameof(CommentBorderBrush), typeof(Brush), typeof(WireCommentControl));

        public TextBox TextBox { get; } = new TextBox();

        public Brush CommentBorderBrush { get; set; }

        public Brush CommentBackgroundBrush { get; set; }
    }

    /// <summary>Pushes a text binding to its source when keyboard focus leaves the element.</summary>
    public sealed class UpdateTextBindingWhenKeyboardFocusChangesBehavior
    {
        public UpdateTextBindingWhenKeyboardFocusChangesBehavior(TextBox textBox)
        {
        }

        public UpdateTextBindingWhenKeyboardFocusChangesBehavior(FrameworkElement element, DependencyProperty textProperty)
        {
        }
    }

    /// <summary>An adorner hosting a visual at a placement on the adorned element.</summary>
    public class ControlAdorner : Adorner
    {
        public ControlAdorner(UIElement adornedElement, FrameworkElement child, Placement placement)
            : base(adornedElement)
        {
        }
    }

    public class StockDiagramUIResources
    {
        public PlatformBrush TypeToBrush(IViewModel viewModel, NIType type) => Brushes.Black;
    }

    public static class ElementLocalizationHelpers
    {
        public static System.Windows.Data.BindingBase CreateLocalizedDisplayBinding(object source, string path, NationalInstruments.DynamicProperties.PropertySymbol symbol, PlatformBindingMode mode) =>
            new System.Windows.Data.Binding(path) { Source = source };
    }

    public static class ConfigurationHeaderHelpers
    {
        public static void AddConfigurationHeaderContent(ICommandPresentationContext context, ICommandEx iconCommand, ICommandEx subtitleCommand, ICommandEx nameCommand)
        {
        }
    }

    /// <summary>A view model of a model element: its view, its model notifications, its command content.</summary>
    public class ElementViewModel : IViewElementViewModel, IQueryService, INotifyPropertyChanged, IModelObserver, IWeakEventListener
    {
        public static readonly ICommandEx TypeNameCommand = new Controls.Shell.ShellRelayCommand();

        public ElementViewModel(Element element)
        {
            Element = element;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Element Element { get; }

        public Element Model => Element;

        public PlatformVisual View { get; private set; }

        public DesignerViewModel EditControl { get; set; }

        public ICompositionHost Host { get; set; }

        public ITransactionManager TransactionManager => Element.TransactionManager;

        public ICommandEx IconCommand { get; } = new Controls.Shell.ShellRelayCommand();

        public virtual bool Resizable => false;

        public virtual bool CanDelete => true;

        public virtual bool CanCopy => true;

        public virtual bool Moveable => true;

        public virtual IEnumerable<RenderData> RenderData => Enumerable.Empty<RenderData>();

        protected virtual IEnumerable<CommandBinding> CommandBindings => Enumerable.Empty<CommandBinding>();

        public static bool CanExecuteTypeNameFromFilteredSelection(ICommandParameter parameter, IEnumerable<IViewModel> selection, ICompositionHost host, DocumentEditSite site) => false;

        public IEnumerable<T> QueryService<T>() => this is T item ? new[] { item } : Enumerable.Empty<T>();

        public virtual bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e) => true;

        /// <summary>
        /// Unless a subclass overrides CreateVisualControl, the view created here is
        /// PlatformVisual.NullVisual. BindToView only stores the visual; it attaches no handlers
        /// and raises no load events, so OnViewLoaded and OnViewUnloaded are never called by this
        /// stub.
        /// </summary>
        public virtual PlatformVisual CreateView(PlatformVisual parent) => CreateVisualControl(parent);

        protected virtual PlatformVisual CreateVisualControl(PlatformVisual parent) => PlatformVisual.NullVisual;

        public virtual void BindToView(PlatformVisual view) => View = view;

        protected virtual void OnViewLoaded()
        {
        }

        protected virtual void OnViewUnloaded()
        {
        }

        protected virtual void OnCreateContextMenu(CreateContextMenuRoutedEventArgs args)
        {
        }

        public virtual void CreateCommandContent(ICommandPresentationContext context)
        {
        }

        public virtual void AddConfigurationPanelHeaderContent(ICommandPresentationContext context)
        {
        }

        public virtual void Placed(PlacementReleaseEventArgs args)
        {
        }

        public virtual void Delete(IDeleteContext context)
        {
        }

        public virtual bool IsSelectable(PlatformVisual source) => true;

        /// <summary>
        /// Empty in this stub: nothing is redrawn, and RenderData is not read again.
        /// </summary>
        public void InvalidateRender()
        {
        }

        public void ClearSelection(bool includeThis)
        {
        }

        public object TryFindResource(object key) => (View?.Visual)?.TryFindResource(key);

        protected void BeginFocusEdit(Func<PlatformVisual> view, Action beginEdit)
        {
        }

        protected virtual void NotifyPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        public virtual void ModelPropertyChanged(Element modelElement, string propertyName, TransactionItem transactionItem)
        {
        }

        public virtual void ComponentAdded(Element owner, Element newComponent, int insertedAtIndex, TransactionItem transactionItem)
        {
        }

        public virtual void ComponentRemoved(Element owner, Element oldComponent, TransactionItem transactionItem)
        {
        }
    }

    /// <summary>The view model of an element shown inside another element's view (such as a structure's diagram).</summary>
    public class ViewElementParentViewModel : IViewModel
    {
        public IViewModel ParentViewModel { get; set; }
    }

    public class NodeViewModel : ElementViewModel
    {
        public NodeViewModel(Node node) : base(node)
        {
        }

        public new Node Model => (Node)Element;
    }

    public class BorderNodeViewModel : ElementViewModel
    {
        public BorderNodeViewModel(BorderNode borderNode) : base(borderNode)
        {
        }

        protected virtual PlatformBrush MaskBrush => null;
    }

    public class RootDiagramViewModel : ElementViewModel
    {
        public RootDiagramViewModel(RootDiagram diagram) : base(diagram)
        {
        }
    }

    /// <summary>The view model of a wire: segments, terminal glyphs, rendering.</summary>
    public class WireViewModel : ElementViewModel, IInteractiveTransactionOwner
    {
        public static readonly ICommandEx CleanupWireCommand = new Controls.Shell.ShellRelayCommand();
        public static readonly ICommandEx CommentHeaderCommand = new Controls.Shell.ShellRelayCommand();
        public static readonly ICommandEx DataTypeViewerCommand = new Controls.Shell.ShellRelayCommand();

        public WireViewModel(Wire wire) : base(wire)
        {
        }

        public Wire Wire => (Wire)Element;

        public IEnumerable<WireJoint> Joints => Wire.Joints;

        public ObservableCollection<WireSegment> SelectedSegments { get; } = new ObservableCollection<WireSegment>();

        public virtual bool CanSelectSegments => true;

        public virtual bool IsBroken => false;

        public virtual IEnumerable<NineGridData> IconData => Enumerable.Empty<NineGridData>();

        public virtual WireRenderInfoEnumerable WireRenderInfo => null;

        protected virtual NineGridData GetTerminalGlyph(WireTerminal terminal) => null;

        /// <summary>
        /// Both hit tests return null whatever the position. Wiring and segment-selection code
        /// built against them sees no segment and no wiring start near any point.
        /// </summary>
        public WireSegment GetNearestWireSegment(UIPosition position, PlatformVisual relativeTo) => null;

        public IWiringStart GetNearestWiringStart(UIPosition position, PlatformVisual relativeTo, bool includeTerminals) => null;

        public virtual void CompleteTransaction(bool cancel)
        {
        }

        public virtual TransactionTransferPolicy NewTransactionStarting(IInteractiveTransactionOwner newTransaction) => TransactionTransferPolicy.Commit;
    }

    public sealed class WireRenderInfoEnumerable
    {
        /// <summary>
        /// Brush and thickness are ignored. The returned object carries no render information, so
        /// two calls with different brushes give equal-looking, empty results.
        /// </summary>
        public static WireRenderInfoEnumerable FromBrush(PlatformBrush brush, double thickness) => new WireRenderInfoEnumerable();
    }

    /// <summary>The view model of a wire comment: its content visual and border.</summary>
    public class WireCommentViewModel : ElementViewModel
    {
        public WireCommentViewModel(WireComment comment) : base(comment)
        {
        }

        public new WireComment Model => (WireComment)Element;

        public virtual bool CanDetach => true;

        public virtual object Content => null;

        public PlatformBrush BorderBrush { get; set; }

        public bool Collapsed => Model.Collapsed;

        public string Text => Model.Text;
    }

    public class CommentViewModel : ElementViewModel
    {
        public CommentViewModel(Comment comment) : base(comment)
        {
        }

        public static bool PlaceTextAsComment(string text, UIPosition position, bool editText, string paletteEntry, string paletteName,
            DocumentEditControl editControl, ITransactionManager transactionManager, IInteractiveTransactionOwner owner) => false;
    }

    public class DiagramLabelViewModel : ElementViewModel
    {
        public DiagramLabelViewModel(DiagramLabel label) : base(label)
        {
        }

        public virtual string Text
        {
            get => ((DiagramText)Model).Text;
            set => ((DiagramText)Model).Text = value;
        }
    }

    /// <summary>Makes the view models of the model elements of an edit control.</summary>
    public class ViewModelProvider : IProvideViewModels
    {
        protected void AddSupportedModel<T>(Func<T, IElementViewModel> create)
            where T : Element
        {
        }
    }

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExportProvideViewModelsAttribute : Attribute
    {
        public ExportProvideViewModelsAttribute(Type editControlType)
        {
        }
    }

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExportViewModelCommandsAttribute : Attribute
    {
        public ExportViewModelCommandsAttribute(string modelDefinitionType)
        {
        }
    }

    /// <summary>A tool of the designer: what a mouse gesture on the diagram does.</summary>
    public class DesignerToolViewModel : IDesignerToolViewModel
    {
    }

    public class AutoToolViewModel : DesignerToolViewModel
    {
        public AutoToolViewModel(Collection<IDesignerToolViewModel> tools)
        {
        }
    }

    public class PlacementViewModel : DesignerToolViewModel
    {
    }

    public class SelectionToolViewModel : DesignerToolViewModel
    {
    }

    public class TextToolViewModel : DesignerToolViewModel
    {
        /// <summary>
        /// Always null in this stub, so callers that commit a text edit through the tool never
        /// reach CommitEdit.
        /// </summary>
        public static TextToolViewModel GetTextTool(IViewModel viewModel) => null;

        public void CommitEdit()
        {
        }
    }

    /// <summary>The tool that draws wires between terminals.</summary>
    public class WiringToolViewModel : DesignerToolViewModel
    {
        public object PreviewWiringEnd { get; set; }

        public WireableTerminal BeginTerminal { get; set; }

        public ITransactionManager TransactionManager { get; set; }

        protected virtual void CreateInitialWiringTransaction(PlatformVisual presentationElement, IWiringStart start, ref DiagramPoint point, ref DiagramPoint mousePoint)
        {
        }

        protected virtual IWiringEnd ChangeWiringTargetsIfNecessary(IWiringEnd wiringEnd, DiagramPoint currentPoint) => wiringEnd;

        public virtual WireJoint PreviewEndOnTerminal(WireRouteHint userHint, WireableTerminal terminal, DiagramPoint currentPoint, List<Mapping<WireJoint>> jointMappings) => null;

        public virtual void EndWiring(IWiringEnd wiringEnd, DiagramPoint position)
        {
        }

        public void CancelWiring()
        {
        }

        public void RollbackLastPreview()
        {
        }
    }
}

namespace NationalInstruments.MocCommon.Design
{
    public class MocCommonWireViewModel : NationalInstruments.Design.WireViewModel
    {
        public MocCommonWireViewModel(Wire wire) : base(wire)
        {
        }

        public virtual IEnumerable<Adorner> GetSoftSelectAdorners() => Enumerable.Empty<Adorner>();
    }
}

namespace NationalInstruments.VI.Design
{
    /// <summary>The view model of a structure (a node holding a diagram).</summary>
    public class StructureEditor : NationalInstruments.Design.ElementViewModel
    {
        public StructureEditor(Structure structure) : base(structure)
        {
        }

        public NestedDiagramViewModel NestedDiagram { get; } = new NestedDiagramViewModel();

        protected virtual ResourceUri ForegroundUri => ResourceUri.Empty;

        public virtual NineGridData ForegroundImageData => new NineGridData();
    }

    public class NestedDiagramViewModel
    {
        public IEnumerable<IViewModel> ChildViewModels => Enumerable.Empty<IViewModel>();
    }
}
