// Stand-in for the host framework (NationalInstruments.SourceModel): terminals and their connections.
using System.Linq;
using NationalInstruments.Core;
using NationalInstruments.DataTypes;

namespace NationalInstruments.SourceModel
{
    public enum Direction
    {
        Unknown,
        Input,
        Output,
        InOut,
        Bidirectional
    }

    public enum TerminalSide
    {
        None,
        Left,
        Top,
        Right,
        Bottom
    }

    public enum BorderNodeTerminalRole
    {
        Input,
        Output
    }

    /// <summary>A connection point of a node or a wire; connected terminals point at each other.</summary>
    public abstract class Terminal : Element
    {
        private Direction _direction;
        private string _identifier;
        private SMPoint _hotspot;

        protected Terminal(Direction direction, NIType dataType, string identifier, SMPoint hotspot)
        {
            _direction = direction;
            DataType = dataType ?? NIType.Unset;
            _identifier = identifier;
            _hotspot = hotspot;
        }

        public virtual Direction Direction
        {
            get => _direction;
            set
            {
                if (_direction != value)
                {
                    var old = _direction;
                    _direction = value;
                    TransactionRecruiter.EnlistPropertyItem(this, nameof(Direction), old, value, (d, _) => _direction = d, TransactionHints.Semantic);
                }
            }
        }

        public NIType DataType { get; set; }

        public string TerminalIdentifier
        {
            get => _identifier;
            set => _identifier = value;
        }

        /// <summary>The hotspot, relative to the owner's top left corner.</summary>
        public SMPoint Hotspot
        {
            get => _hotspot;
            set
            {
                if (_hotspot != value)
                {
                    var old = _hotspot;
                    _hotspot = value;
                    TransactionRecruiter.EnlistPropertyItem(this, nameof(Hotspot), old, value, (h, _) => _hotspot = h, TransactionHints.Visual);
                }
            }
        }

        public Terminal ConnectedTerminal { get; set; }

        public bool Connected => ConnectedTerminal != null;

        public Wire ConnectedWire => ConnectedTerminal?.Owner as Wire;

        /// <summary>The diagram on which wires reach this terminal.</summary>
        public virtual Diagram Diagram => Owner is Wire wire ? wire.Diagram : (Owner as Content)?.Diagram;

        public DiagramPoint HotspotDiagramPoint
        {
            get
            {
                var owner = Owner as Content;
                return new DiagramPoint(Diagram, new SMPoint((owner?.Left ?? 0) + Hotspot.X, (owner?.Top ?? 0) + Hotspot.Y));
            }
        }

        public TerminalSide Side
        {
            get
            {
                var owner = Owner as Content;
                if (owner == null)
                {
                    return TerminalSide.None;
                }

                if (Hotspot.X <= 0)
                {
                    return TerminalSide.Left;
                }

                if (Hotspot.X >= owner.Width)
                {
                    return TerminalSide.Right;
                }

                return Hotspot.Y <= 0 ? TerminalSide.Top : TerminalSide.Bottom;
            }
        }

        /// <summary>Joins this terminal and another; an earlier connection of either is dropped.</summary>
        public void ConnectTo(Terminal other)
        {
            Disconnect();
            other?.Disconnect();
            ConnectedTerminal = other;
            if (other != null)
            {
                other.ConnectedTerminal = this;
            }

            TransactionRecruiter.EnlistPropertyChanged(this, nameof(ConnectedTerminal));
        }

        public void Disconnect()
        {
            var other = ConnectedTerminal;
            if (other != null)
            {
                ConnectedTerminal = null;
                other.ConnectedTerminal = null;
                TransactionRecruiter.EnlistPropertyChanged(this, nameof(ConnectedTerminal));
            }
        }

        public override void AcceptVisitor(IElementVisitor visitor) => visitor.VisitTerminal(this);
    }

    public abstract class WireableTerminal : Terminal
    {
        protected WireableTerminal(Direction direction, NIType dataType, string identifier, SMPoint hotspot)
            : base(direction, dataType, identifier, hotspot)
        {
        }
    }

    public class NodeTerminal : WireableTerminal
    {
        public NodeTerminal(Direction direction, NIType dataType, string identifier, SMPoint hotspot)
            : base(direction, dataType, identifier, hotspot)
        {
        }

        /// <summary>The wiring behaviour of the terminal's definition.</summary>
        public virtual IWiringBehavior WiringBehavior => Definition?.WiringBehavior;
    }

    public class BorderNodeTerminal : NodeTerminal
    {
        public BorderNodeTerminal(BorderNodeTerminalRole role, string identifier)
            : base(Direction.InOut, NIType.Unset, identifier, new SMPoint(0, 0))
        {
            Role = role;
            Primary = true;
        }

        public bool Primary { get; set; }

        /// <summary>Input: the outer terminal; Output: the inner terminal.</summary>
        public BorderNodeTerminalRole Role { get; set; }

        public bool IsInner => Role == BorderNodeTerminalRole.Output;

        /// <summary>The outer terminal is on the structure's diagram, the inner one on its nested diagram.</summary>
        public override Diagram Diagram
        {
            get
            {
                var borderNode = Owner as BorderNode;
                if (IsInner && borderNode?.Structure is SimpleStructure simple)
                {
                    return simple.NestedDiagram;
                }

                return borderNode?.Diagram;
            }
        }
    }

    /// <summary>An end of a wire. Its direction mirrors the node terminal it is joined to (a wire's input end takes
    /// data from a node's output); at a border node it is the border terminal's own direction.</summary>
    public class WireTerminal : Terminal
    {
        public WireTerminal()
            : base(Direction.Unknown, NIType.Unset, null, new SMPoint(0, 0))
        {
        }

        public override Direction Direction
        {
            get
            {
                var connected = ConnectedTerminal;
                if (connected == null)
                {
                    return base.Direction;
                }

                if (connected is BorderNodeTerminal)
                {
                    return connected.Direction;
                }

                switch (connected.Direction)
                {
                    case Direction.Input:
                        return Direction.Output;
                    case Direction.Output:
                        return Direction.Input;
                    default:
                        return connected.Direction;
                }
            }

            set => base.Direction = value;
        }

        public WireJoint Joint => (Owner as Wire)?.Joints.FirstOrDefault(j => j.Terminal == this);
    }
}
