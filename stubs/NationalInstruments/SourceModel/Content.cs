// Stand-in for the host framework (NationalInstruments.SourceModel): diagram content, nodes, structures, diagrams and definitions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using NationalInstruments.Core;
using NationalInstruments.DataTypes;
using NationalInstruments.DynamicProperties;
using NationalInstruments.SourceModel.Envoys;

namespace NationalInstruments.SourceModel
{
    public interface IViewElement
    {
        SMRect Bounds { get; set; }

        bool Visible { get; set; }
    }

    /// <summary>An element placed on a diagram: bounds and visibility.</summary>
    public abstract class Content : Element, IViewElement
    {
        private SMRect _bounds;
        private bool _visible = true;

        public SMRect Bounds
        {
            get => _bounds;
            set
            {
                if (_bounds != value)
                {
                    var old = _bounds;
                    _bounds = value;
                    var item = new BoundsTransactionItem(this, old, value);
                    TransactionRecruiter.Enlist(item);
                    PropertyWasTransacted(item);
                    RaisePropertyChanged(nameof(Bounds), item);
                }
            }
        }

        public float Left
        {
            get => _bounds.Left;
            set => Bounds = new SMRect(value, _bounds.Top, _bounds.Width, _bounds.Height);
        }

        public float Top
        {
            get => _bounds.Top;
            set => Bounds = new SMRect(_bounds.Left, value, _bounds.Width, _bounds.Height);
        }

        public float Width
        {
            get => _bounds.Width;
            set => Bounds = new SMRect(_bounds.Left, _bounds.Top, value, _bounds.Height);
        }

        public float Height
        {
            get => _bounds.Height;
            set => Bounds = new SMRect(_bounds.Left, _bounds.Top, _bounds.Width, value);
        }

        public bool Visible
        {
            get => _visible;
            set
            {
                if (_visible != value)
                {
                    var old = _visible;
                    _visible = value;
                    TransactionRecruiter.EnlistPropertyItem(this, nameof(Visible), old, value, (v, _) => _visible = v, TransactionHints.Visual);
                }
            }
        }

        /// <summary>The diagram this content sits on.</summary>
        public Diagram Diagram => GetFirstAncestorOfType<Diagram>();

        public override void AcceptVisitor(IElementVisitor visitor) => visitor.VisitContent(this);
    }

    public class Label : Content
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
                    _text = value;
                    TransactionRecruiter.EnlistPropertyItem(this, nameof(Text), old, value, (v, _) => _text = v, TransactionHints.Semantic);
                }
            }
        }
    }

    /// <summary>Content with terminals.</summary>
    public abstract class Connectable : Content
    {
        public IEnumerable<Terminal> Terminals => Components.OfType<Terminal>();

        public IEnumerable<Terminal> InputTerminals => Terminals.Where(t => t.Direction == Direction.Input);

        public IEnumerable<Terminal> OutputTerminals => Terminals.Where(t => t.Direction == Direction.Output);
    }

    public abstract class Wireable : Connectable
    {
    }

    public class Node : Wireable
    {
        public virtual SMSize MinimumSize => new SMSize(0, 0);

        public IEnumerable<WireJoint> EffectedJoints => Terminals.Where(t => t.ConnectedTerminal is WireTerminal).Select(t => ((WireTerminal)t.ConnectedTerminal).Joint).Where(j => j != null);

        public NodeTerminal AddTerminal(string identifier)
        {
            var terminal = new NodeTerminal(Direction.Input, NIType.Unset, identifier, new SMPoint(0, 0));
            AddComponent(terminal);
            return terminal;
        }

        public Terminal AddTerminal(Terminal terminal)
        {
            AddComponent(terminal);
            return terminal;
        }

        public virtual IDocumentation CreateDocumentationForTerminal(Terminal terminal) => null;

        public static PropertySymbol ExposeFixedNodeTerminalsProperty<T>(object serializer)
            where T : Node
        {
            return ExposeStaticProperty<T>("NodeTerminals", n => n.Terminals.ToList(), (n, v) => { }, serializer, null, PropertySymbolAttributes.None);
        }

        public override void AcceptVisitor(IElementVisitor visitor) => visitor.VisitNode(this);
    }

    [Flags]
    public enum EnsureViewHints
    {
        None = 0,
        Required = 1,
        BorderNodes = 2,
        TunnelAndWiresOnly = 4,
        InitializeAlignmentToNull = 8
    }

    public class StructureIntersection
    {
    }

    public abstract class Structure : Node
    {
        public IEnumerable<BorderNode> BorderNodes => Components.OfType<BorderNode>();

        public IEnumerable<NestedDiagram> NestedDiagrams => Components.OfType<NestedDiagram>();

        public virtual SMThickness OuterBorderThickness => new SMThickness(0);

        public StructureIntersection GetIntersection(DiagramPoint start, DiagramPoint end, IWiringBehavior behavior) => new StructureIntersection();

        /// <summary>The border node made when a wire crosses this structure's border.</summary>
        public abstract BorderNode MakeDefaultBorderNode(Diagram startDiagram, Diagram endDiagram, Wire wire, StructureIntersection intersection);

        public void EnsureView(EnsureViewHints hints)
        {
        }

        public override void AcceptVisitor(IElementVisitor visitor) => visitor.VisitStructure(this);
    }

    /// <summary>A structure with one nested diagram and a label.</summary>
    public abstract class SimpleStructure : Structure
    {
        protected SimpleStructure()
        {
            Width = 300;
            Height = 200;
            AddComponent(new NestedDiagram());
        }

        public NestedDiagram NestedDiagram => NestedDiagrams.FirstOrDefault();

        public Label Label => Components.OfType<Label>().FirstOrDefault();

        public void CreateLabel()
        {
            if (Label == null)
            {
                AddComponent(new Label());
            }
        }

        protected override void AddParsedComponent(Element component)
        {
            if (component is NestedDiagram nested)
            {
                RemoveComponent(NestedDiagram);
            }
            else if (component is Label)
            {
                RemoveComponent(Label);
            }

            base.AddParsedComponent(component);
        }

        public T MakeSimpleTunnel<T>()
            where T : SimpleTunnel, new()
        {
            var tunnel = new T();
            AddComponent(tunnel);
            return tunnel;
        }

        public override void AcceptVisitor(IElementVisitor visitor) => visitor.VisitSimpleStructure(this);
    }

    public enum BorderNodeDocking
    {
        Left,
        Top,
        Right,
        Bottom
    }

    public enum BorderNodeDockingAxis
    {
        Horizontal,
        Vertical
    }

    /// <summary>A node on a structure's border with terminals outside and inside.</summary>
    public abstract class BorderNode : Node
    {
        public Structure Structure => Owner as Structure;

        public BorderNodeDocking Docking { get; set; } = BorderNodeDocking.Left;

        public IEnumerable<BorderNodeTerminal> BorderNodeTerminals => Terminals.OfType<BorderNodeTerminal>();

        public BorderNodeTerminal PrimaryOuterTerminal => BorderNodeTerminals.FirstOrDefault(t => t.Primary && t.Role == BorderNodeTerminalRole.Input);

        public IEnumerable<BorderNodeTerminal> PrimaryInnerTerminals => BorderNodeTerminals.Where(t => t.Primary && t.Role == BorderNodeTerminalRole.Output);

        public IEnumerable<BorderNodeTerminal> InnerTerminals => BorderNodeTerminals.Where(t => t.Role == BorderNodeTerminalRole.Output);

        public virtual bool TerminalIdentifiersMatchAliasParent => true;

        public IEnumerable<BorderNodeTerminal> GetOppositePrimaryTerminals(BorderNodeTerminal terminal)
        {
            return BorderNodeTerminals.Where(t => t.Primary && t != terminal && t.Role != terminal.Role);
        }

        public static BorderNodeDockingAxis GetBorderNodeDockingAxis(BorderNodeDocking docking)
        {
            return docking == BorderNodeDocking.Left || docking == BorderNodeDocking.Right ? BorderNodeDockingAxis.Vertical : BorderNodeDockingAxis.Horizontal;
        }

        /// <summary>Puts the border node back on its docking side of the structure.</summary>
        public void EnsureDocking()
        {
            var structure = Structure;
            if (structure == null)
            {
                return;
            }

            switch (Docking)
            {
                case BorderNodeDocking.Left:
                    Left = structure.Left - (Width / 2);
                    break;
                case BorderNodeDocking.Right:
                    Left = structure.Left + structure.Width - (Width / 2);
                    break;
                case BorderNodeDocking.Top:
                    Top = structure.Top - (Height / 2);
                    break;
                case BorderNodeDocking.Bottom:
                    Top = structure.Top + structure.Height - (Height / 2);
                    break;
            }
        }

        public override void AcceptVisitor(IElementVisitor visitor) => visitor.VisitBorderNode(this);
    }

    public abstract class Tunnel : BorderNode
    {
        public override void AcceptVisitor(IElementVisitor visitor) => visitor.VisitTunnel(this);
    }

    /// <summary>A tunnel with one outer and one inner primary terminal.</summary>
    public class SimpleTunnel : Tunnel
    {
        public SimpleTunnel()
        {
            Width = 10;
            Height = 10;
            AddComponent(new BorderNodeTerminal(BorderNodeTerminalRole.Input, "outer"));
            AddComponent(new BorderNodeTerminal(BorderNodeTerminalRole.Output, "inner"));
        }

        public BorderNodeTerminal InnerTerminal => PrimaryInnerTerminals.FirstOrDefault();

        public override void AcceptVisitor(IElementVisitor visitor) => visitor.VisitSimpleTunnel(this);
    }

    public static class ViewElementOverlapHelper
    {
        public static void PreventBorderNodeOverlap(Structure structure)
        {
        }
    }

    /// <summary>A diagram: holds nodes, wires and other content.</summary>
    public class Diagram : Content
    {
        public IEnumerable<Node> Nodes => Components.OfType<Node>();

        public IEnumerable<Wire> Wires => Components.OfType<Wire>();

        public IEnumerable<IViewElement> Children => Components.OfType<IViewElement>();

        public void AddContent(Content content) => AddComponent(content);

        public void RemoveContent(Content content) => RemoveComponent(content);

        public void AddChild(IViewElement child) => AddComponent(child as Element);

        public void RemoveChild(IViewElement child) => RemoveComponent(child as Element);

        public override void AcceptVisitor(IElementVisitor visitor) => visitor.VisitDiagram(this);
    }

    public class RootDiagram : Diagram
    {
    }

    public class NestedDiagram : Diagram
    {
        public Structure Structure => Owner as Structure;
    }

    /// <summary>The root of a document's model.</summary>
    public abstract class Definition : Content, IDataItemOwner, NationalInstruments.Compiler.IReflectableModel, NationalInstruments.TargetModel.IStandardDefinition
    {
        private IWiringBehavior _wiringBehavior;

        public RootDiagram RootDiagram
        {
            get => Components.OfType<RootDiagram>().FirstOrDefault();
            set
            {
                var old = RootDiagram;
                if (old != value)
                {
                    var index = old == null ? 0 : Components.ToList().IndexOf(old);
                    RemoveComponent(old);
                    InsertComponent(index, value);
                }
            }
        }

        public virtual BindingKeyword ModelDefinitionType => new BindingKeyword(GetType().Name, XmlElementName.NamespaceName);

        public Envoy ReferencingEnvoy { get; set; }

        protected virtual Lazy<IWiringBehavior> DefaultWiringBehavior { get; } = new Lazy<IWiringBehavior>(() => new NationalInstruments.VI.SourceModel.VirtualInstrumentWiringBehavior());

        /// <summary>The wiring behaviour the definition's terminals use.</summary>
        public IWiringBehavior WiringBehavior
        {
            get => _wiringBehavior ?? DefaultWiringBehavior.Value;
            set => _wiringBehavior = value;
        }

        protected virtual RootDiagram CreateNewRootDiagram() => new RootDiagram();

        protected virtual void CreateBatchRules(ICollection<ModelBatchRule> rules)
        {
        }

        /// <summary>The definition's own rules, then those of the batch rule factories exported for its type.</summary>
        public IList<ModelBatchRule> GetBatchRules()
        {
            var rules = new List<ModelBatchRule>();
            CreateBatchRules(rules);
            foreach (var type in GetType().Assembly.GetTypes())
            {
                var exports = type.GetCustomAttributes<ExportBatchRuleFactoryAttribute>();
                if (exports.Any(a => a.DefinitionType.IsAssignableFrom(GetType())) && typeof(IBatchRuleFactory).IsAssignableFrom(type) && !type.IsAbstract)
                {
                    rules.Add(((IBatchRuleFactory)Activator.CreateInstance(type)).CreateRule());
                }
            }

            return rules;
        }

        public override void AcceptVisitor(IElementVisitor visitor) => visitor.VisitDefinition(this);
    }
}
