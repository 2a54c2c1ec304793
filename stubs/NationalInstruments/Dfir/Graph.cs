// Stand-in for the host framework (NationalInstruments.Dfir): the DFIR graph (nodes, terminals, wires, diagrams, structures, tunnels).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NationalInstruments.DataTypes;
using NationalInstruments.Linking;
using NationalInstruments.SourceModel;

namespace NationalInstruments.Dfir
{
    public enum Direction
    {
        Unknown,
        Input,
        Output,
        Bidirectional
    }

    public enum TunnelMode
    {
        LastValue
    }

    public class NodeCopyInfo
    {
    }

    public class CodeDependency
    {
    }

    public class SignatureDependency
    {
    }

    public class RunnableExistenceDependency
    {
    }

    public class ExistenceDependency
    {
    }

    /// <summary>Anything of the graph that can carry a source model id and messages.</summary>
    public abstract class DfirElement
    {
        private readonly List<DfirMessage> _messages = new List<DfirMessage>();

        /// <summary>The name of the source model element this element was made from.</summary>
        public ExtendedQualifiedName SourceModelId { get; private set; }

        public bool HasAnySourceModelId => SourceModelId != null && SourceModelId != ExtendedQualifiedName.Empty;

        public void SetSourceModelId(ExtendedQualifiedName id) => SourceModelId = id;

        public IReadOnlyList<DfirMessage> DfirMessages => _messages;

        internal void AddMessage(DfirMessage message)
        {
            if (!_messages.Contains(message))
            {
                _messages.Add(message);
            }
        }
    }

    /// <summary>A connection point of a node; connected to at most one other terminal (a wire's).</summary>
    public class Terminal : DfirElement
    {
        internal Terminal(Node parentNode, Direction direction, NIType dataType, string name)
        {
            ParentNode = parentNode;
            Direction = direction;
            DataType = dataType;
            Name = name;
        }

        public Node ParentNode { get; }

        public Direction Direction { get; }

        public NIType DataType { get; }

        public string Name { get; }

        public Terminal ConnectedTerminal { get; private set; }

        public bool IsConnected => ConnectedTerminal != null;

        internal static void Connect(Terminal a, Terminal b)
        {
            a.ConnectedTerminal = b;
            b.ConnectedTerminal = a;
        }

        /// <summary>
        /// The node input terminals the data from <paramref name="terminal"/> reaches: through its wire, and on
        /// through every border node (tunnel) it passes. A border node with nothing on its other side is an end.
        /// </summary>
        public static IEnumerable<Terminal> GetSinkTerminalsThroughAllTunnels(Terminal terminal)
        {
            var result = new List<Terminal>();
            CollectSinks(terminal, result, new HashSet<Terminal>());
            return result;
        }

        private static void CollectSinks(Terminal terminal, List<Terminal> result, HashSet<Terminal> seen)
        {
            if (terminal == null || !seen.Add(terminal))
            {
                return;
            }

            var wire = terminal.ParentNode as Wire ?? terminal.ConnectedTerminal?.ParentNode as Wire;
            if (wire == null)
            {
                return;
            }

            foreach (var sink in wire.SinkTerminals.Select(s => s.ConnectedTerminal).Where(s => s != null))
            {
                var otherSide = (sink.ParentNode as BorderNode)?.GetOtherSideTerminals(sink).Where(t => t.Direction == Direction.Output).ToList();
                if (otherSide == null || otherSide.Count == 0)
                {
                    result.Add(sink);
                    continue;
                }

                foreach (var next in otherSide)
                {
                    CollectSinks(next, result, seen);
                }
            }
        }
    }

    /// <summary>A node of the graph. A node made on a diagram is added to that diagram's nodes.</summary>
    public abstract class Node : DfirElement
    {
        private readonly List<Terminal> _terminals = new List<Terminal>();

        protected Node(Node parentNode)
        {
            ParentNode = parentNode;
            (parentNode as Diagram)?.AddNode(this);
        }

        protected Node(Node newParentNode, Node nodeToCopy, NodeCopyInfo copyInfo)
            : this(newParentNode)
        {
            foreach (var terminal in nodeToCopy._terminals)
            {
                CreateTerminal(terminal.Direction, terminal.DataType, terminal.Name);
            }
        }

        protected Node(
            Node parentNode,
            IEnumerable<CodeDependency> codeDependencies,
            IEnumerable<SignatureDependency> signatureDependencies,
            IEnumerable<RunnableExistenceDependency> runnableExistenceDependencies,
            IEnumerable<ExistenceDependency> existenceDependencies)
            : this(parentNode)
        {
        }

        public Node ParentNode { get; }

        public Diagram ParentDiagram => ParentNode as Diagram;

        public DfirRoot DfirRoot => this as NationalInstruments.Dfir.DfirRoot ?? ParentNode?.DfirRoot;

        public IList<Terminal> Terminals => _terminals.AsReadOnly();

        public IEnumerable<Terminal> InputTerminals => _terminals.Where(t => t.Direction == Direction.Input);

        public IEnumerable<Terminal> OutputTerminals => _terminals.Where(t => t.Direction == Direction.Output);

        public virtual bool IsYielding => false;

        public virtual bool CausesRuntimeSideEffects => false;

        public virtual bool CausesDfirRootInvariantSideEffects => false;

        public virtual bool ReliesOnRuntimeState => false;

        public virtual bool ReliesOnDfirRootInvariantState => false;

        public Terminal CreateTerminal(Direction direction, NIType dataType, string name = null)
        {
            var terminal = new Terminal(this, direction, dataType, name);
            _terminals.Add(terminal);
            return terminal;
        }

        /// <summary>The nodes directly inside this one (a diagram's nodes, a structure's border nodes and diagrams).</summary>
        protected virtual IEnumerable<Node> ChildNodes => Enumerable.Empty<Node>();

        public IEnumerable<Node> GetAllNodesIncludingSelf()
        {
            yield return this;
            foreach (var node in ChildNodes.SelectMany(n => n.GetAllNodesIncludingSelf()))
            {
                yield return node;
            }
        }

        /// <summary>Calls the visitor method of the nearest type; every visit ends in <see cref="NodeVisitor"/>.VisitNode.</summary>
        public virtual Task AcceptVisitorAsync(INodeVisitor visitor) => visitor.VisitNodeAsync(this);

        protected virtual Node CopyNodeInto(Node newParentNode, NodeCopyInfo copyInfo) => throw new NotSupportedException();
    }

    /// <summary>A node not placed on a diagram (roots of component builds).</summary>
    public abstract class NonDiagramNode : Node
    {
        protected NonDiagramNode(Node parentNode)
            : base(parentNode)
        {
        }

        public abstract NonDiagramNode Copy(NodeCopyInfo copyInfo);
    }

    /// <summary>A diagram: its nodes include the wires.</summary>
    public class Diagram : Node
    {
        private readonly List<Node> _nodes = new List<Node>();

        internal Diagram(Node owner)
            : base(owner)
        {
        }

        public IList<Node> Nodes => _nodes.AsReadOnly();

        internal void AddNode(Node node) => _nodes.Add(node);

        protected override IEnumerable<Node> ChildNodes => _nodes;

        public override Task AcceptVisitorAsync(INodeVisitor visitor) => visitor.VisitDiagramAsync(this);
    }

    /// <summary>A wire: one terminal for each terminal it connects, input terminals on the source side.</summary>
    public class Wire : Node
    {
        private Wire(Diagram diagram)
            : base(diagram)
        {
        }

        /// <summary>
        /// Makes a wire on <paramref name="diagram"/> connected to <paramref name="terminals"/>, in their order; a
        /// null entry gives an unconnected sink terminal.
        /// </summary>
        public static Wire Create(Diagram diagram, IEnumerable<Terminal> terminals)
        {
            var wire = new Wire(diagram);
            foreach (var terminal in terminals)
            {
                var direction = terminal != null && terminal.Direction == Direction.Output ? Direction.Input : Direction.Output;
                var wireTerminal = wire.CreateTerminal(direction, terminal?.DataType ?? PFTypes.Void);
                if (terminal != null)
                {
                    Terminal.Connect(wireTerminal, terminal);
                }
            }

            return wire;
        }

        public Terminal SourceTerminal => InputTerminals.FirstOrDefault();

        public IEnumerable<Terminal> SinkTerminals => OutputTerminals;
    }

    /// <summary>A node with diagrams inside and border nodes on its border.</summary>
    public abstract class Structure : Node
    {
        private readonly List<Diagram> _diagrams = new List<Diagram>();
        private readonly List<BorderNode> _borderNodes = new List<BorderNode>();

        protected Structure(Node parentNode)
            : base(parentNode)
        {
        }

        protected Structure(Node newParentNode, Structure nodeToCopy, NodeCopyInfo copyInfo)
            : base(newParentNode)
        {
        }

        public IList<Diagram> Diagrams => _diagrams.AsReadOnly();

        public IEnumerable<BorderNode> BorderNodes => _borderNodes;

        protected override IEnumerable<Node> ChildNodes => _borderNodes.Cast<Node>().Concat(_diagrams);

        protected Diagram CreateDiagram()
        {
            var diagram = new Diagram(this);
            _diagrams.Add(diagram);
            return diagram;
        }

        internal void AddBorderNode(BorderNode borderNode) => _borderNodes.Add(borderNode);

        /// <summary>Makes a tunnel: one outer terminal of <paramref name="direction"/>, one inner terminal per diagram.</summary>
        public Tunnel CreateTunnel(Direction direction, TunnelMode mode, NIType outerDataType, NIType innerDataType)
        {
            var tunnel = new Tunnel(this, mode);
            tunnel.CreateBorderTerminals(direction, 1, 1, outerDataType, innerDataType);
            return tunnel;
        }

        protected void CloneDiagrams(Structure source, NodeCopyInfo copyInfo)
        {
            foreach (var unused in source._diagrams.Skip(_diagrams.Count))
            {
                CreateDiagram();
            }
        }

        protected void CloneBorderNodes(Structure source, NodeCopyInfo copyInfo)
        {
        }

        protected void CopyContents(Structure source, NodeCopyInfo copyInfo)
        {
        }
    }

    /// <summary>A structure with one diagram.</summary>
    public class Frame : Structure
    {
        protected Frame(Diagram parentDiagram)
            : base(parentDiagram)
        {
            CreateDiagram();
        }

        protected Frame(Diagram newParentDiagram, Frame nodeToCopy, NodeCopyInfo copyInfo)
            : base(newParentDiagram, nodeToCopy, copyInfo)
        {
        }

        public Diagram Diagram => Diagrams.FirstOrDefault();

        public override Task AcceptVisitorAsync(INodeVisitor visitor) => visitor.VisitFrameAsync(this);
    }

    /// <summary>A node on a structure's border: outer terminals outside, inner terminals on each diagram.</summary>
    public abstract class BorderNode : Node
    {
        private readonly List<Terminal> _outer = new List<Terminal>();
        private readonly List<List<Terminal>> _inner = new List<List<Terminal>>();

        protected BorderNode(Structure parentStructure)
            : base(parentStructure)
        {
            parentStructure?.AddBorderNode(this);
        }

        protected BorderNode(Node newParentNode, Node nodeToCopy, NodeCopyInfo copyInfo)
            : base(newParentNode)
        {
            (newParentNode as Structure)?.AddBorderNode(this);
        }

        public Structure ParentStructure => ParentNode as Structure;

        /// <summary>The direction of the outer terminals.</summary>
        public Direction Direction { get; private set; }

        public IEnumerable<Terminal> OuterTerminals => _outer;

        public IEnumerable<Terminal> InnerTerminals => _inner.SelectMany(t => t);

        public Terminal GetOuterTerminal(int index) => _outer[index];

        public Terminal GetInnerTerminal(int diagramIndex, int index) => _inner[diagramIndex][index];

        /// <summary>Outer terminals of <paramref name="direction"/>; inner ones (opposite direction) on each diagram.</summary>
        protected void CreateStandardTerminals(Direction direction, int outerCount, int innerCountPerDiagram, NIType dataType) =>
            CreateBorderTerminals(direction, outerCount, innerCountPerDiagram, dataType, dataType);

        internal void CreateBorderTerminals(Direction direction, int outerCount, int innerCountPerDiagram, NIType outerType, NIType innerType)
        {
            Direction = direction;
            var innerDirection = direction == Direction.Input ? Direction.Output : direction == Direction.Output ? Direction.Input : direction;
            for (int i = 0; i < outerCount; i++)
            {
                _outer.Add(CreateTerminal(direction, outerType));
            }

            int diagramCount = ParentStructure?.Diagrams.Count ?? 0;
            for (int d = 0; d < diagramCount && innerCountPerDiagram > 0; d++)
            {
                var list = new List<Terminal>();
                for (int i = 0; i < innerCountPerDiagram; i++)
                {
                    list.Add(CreateTerminal(innerDirection, innerType));
                }

                _inner.Add(list);
            }
        }

        /// <summary>The terminals across the border from <paramref name="terminal"/> (inner for outer, outer for inner).</summary>
        public IEnumerable<Terminal> GetOtherSideTerminals(Terminal terminal) =>
            _outer.Contains(terminal) ? InnerTerminals : _inner.Any(l => l.Contains(terminal)) ? _outer : Enumerable.Empty<Terminal>();
    }

    public class Tunnel : BorderNode
    {
        internal Tunnel(Structure parentStructure, TunnelMode mode)
            : base(parentStructure)
        {
            Mode = mode;
        }

        public TunnelMode Mode { get; }
    }

    /// <summary>The kind of program a DFIR root stands for.</summary>
    public sealed class DfirRootRuntimeType : IEquatable<DfirRootRuntimeType>
    {
        public DfirRootRuntimeType(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public bool Equals(DfirRootRuntimeType other) => other is not null && other.Name == Name;

        public override bool Equals(object obj) => Equals(obj as DfirRootRuntimeType);

        public override int GetHashCode() => Name.GetHashCode();

        public static bool operator ==(DfirRootRuntimeType a, DfirRootRuntimeType b) => a is null ? b is null : a.Equals(b);

        public static bool operator !=(DfirRootRuntimeType a, DfirRootRuntimeType b) => !(a == b);

        public override string ToString() => Name;
    }

    /// <summary>The root of a DFIR graph: its block diagram holds the program.</summary>
    public class DfirRoot : Node
    {
        private static long _lastRevision;
        private readonly long _revision = System.Threading.Interlocked.Increment(ref _lastRevision);

        private DfirRoot()
            : base(null)
        {
            BlockDiagram = new Diagram(this);
        }

        public static DfirRoot Create() => new DfirRoot();

        public Diagram BlockDiagram { get; }

        public ExtendedQualifiedName Name { get; set; }

        public DfirRootRuntimeType RuntimeType { get; set; }

        /// <summary>The reflector that maps this graph's messages back onto the source model.</summary>
        public NationalInstruments.Compiler.MocReflector Reflector { get; internal set; }

        public long GetSemanticRevisionId() => _revision;

        protected override IEnumerable<Node> ChildNodes => new Node[] { BlockDiagram };

        public override Task AcceptVisitorAsync(INodeVisitor visitor) => visitor.VisitDfirRootAsync(this);
    }
}
