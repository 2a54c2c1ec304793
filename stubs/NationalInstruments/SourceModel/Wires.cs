// Stand-in for the host framework (NationalInstruments.SourceModel): wires, joints, segments, wire comments and wiring.
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Core;

namespace NationalInstruments.SourceModel
{
    public struct DiagramPoint
    {
        public DiagramPoint(Diagram diagram, SMPoint point)
        {
            Diagram = diagram;
            Point = point;
        }

        public Diagram Diagram { get; }

        public SMPoint Point { get; }

        public DiagramPoint TransformTo(Diagram diagram) => new DiagramPoint(diagram, Point);
    }

    [Flags]
    public enum WireRouteDirections
    {
        None = 0,
        StartRight = 1,
        StartLeft = 2,
        StartUp = 4,
        StartDown = 8
    }

    public struct WireRouteHint
    {
        public WireRouteHint(WireRouteDirections directions)
        {
            Directions = directions;
        }

        public WireRouteDirections Directions { get; }

        public static WireRouteHint AnyDirection => new WireRouteHint(WireRouteDirections.StartRight | WireRouteDirections.StartLeft | WireRouteDirections.StartUp | WireRouteDirections.StartDown);
    }

    public enum WireRoutingPurpose
    {
        Default
    }

    public enum WireOverlapHandling
    {
        Default
    }

    public enum WireDanglingEndHandling
    {
        Default
    }

    public enum WireConnectivity
    {
        Default
    }

    public enum WiringTransaction
    {
        Default
    }

    public interface IWireShapingElement
    {
    }

    public interface IWireAlgorithmInfo
    {
    }

    public interface IWiringEnd
    {
    }

    public interface IWireShapingContext
    {
    }

    public class ManhattanWireShapingContext : IWireShapingContext
    {
    }

    public class ShapingWire
    {
    }

    public class SimplifyJointChange
    {
    }

    public class SimplifyShapingJointChange
    {
    }

    /// <summary>How a document's wires are made and how tunnel directions are settled.</summary>
    public interface IWiringBehavior
    {
        bool SupportsSegmentBranching { get; }

        bool AllowsInterDiagramWiring { get; }

        Wire CreateWire();

        void ConfigureTunnels(IEnumerable<BorderNode> tunnels);
    }

    /// <summary>A bend or end point of a wire; an end joint holds the wire terminal.</summary>
    public class WireJoint : Element
    {
        public float X { get; set; }

        public float Y { get; set; }

        public WireTerminal Terminal { get; set; }

        public Wire Wire => Owner as Wire;

        public DiagramPoint DiagramPoint => new DiagramPoint(Wire?.Diagram, new SMPoint(X, Y));

        public static bool JointEqual(float a, float b) => Math.Abs(a - b) < 0.001f;
    }

    /// <summary>A straight piece of a wire between two joints.</summary>
    public class WireSegment : Element
    {
        public WireSegment(WireJoint start, WireJoint end)
        {
            StartJoint = start;
            EndJoint = end;
        }

        public WireJoint StartJoint { get; }

        public WireJoint EndJoint { get; }

        public IEnumerable<WireJoint> Joints => new[] { StartJoint, EndJoint };

        public Wire Wire => Owner as Wire;

        public SpatialOrientation Orientation
        {
            get
            {
                if (WireJoint.JointEqual(StartJoint.Y, EndJoint.Y))
                {
                    return SpatialOrientation.Horizontal;
                }

                return WireJoint.JointEqual(StartJoint.X, EndJoint.X) ? SpatialOrientation.Vertical : SpatialOrientation.None;
            }
        }

        public WireJoint BottomJoint => StartJoint.Y >= EndJoint.Y ? StartJoint : EndJoint;

        public WireJoint LeftJoint => StartJoint.X <= EndJoint.X ? StartJoint : EndJoint;
    }

    /// <summary>A wire: its ends (wire terminals) join node terminals; joints and segments give its shape.</summary>
    public class Wire : Connectable
    {
        public const double DefaultInnerWireThickness = 1.0;
        public const double DefaultOuterWireThickness = 3.0;

        public IList<WireJoint> Joints => Components.OfType<WireJoint>().ToList();

        public IList<WireSegment> Segments => Components.OfType<WireSegment>().ToList();

        /// <summary>The comment attached to this wire (the one CreateComment made or a parsed one attached to it).</summary>
        public WireComment Comment { get; set; }

        /// <summary>Adds a wire end joined to the given terminal, with an end joint at its hotspot and a segment from the previous end
        /// (the wire's bounds are set when it is placed, or read from the file).</summary>
        public WireTerminal ConnectTerminal(Terminal terminal)
        {
            var end = new WireTerminal();
            AddComponent(end);
            var point = terminal?.HotspotDiagramPoint.Point ?? new SMPoint(0, 0);
            end.Hotspot = point;
            var previous = Joints.LastOrDefault(j => j.Terminal != null);
            var joint = new WireJoint { X = point.X, Y = point.Y, Terminal = end };
            AddComponent(joint);
            if (previous != null)
            {
                AddComponent(new WireSegment(previous, joint));
            }

            terminal?.ConnectTo(end);
            return end;
        }

        internal void UpdateBounds()
        {
            var joints = Joints;
            if (joints.Count > 0)
            {
                var left = joints.Min(j => j.X);
                var top = joints.Min(j => j.Y);
                Bounds = new SMRect(left, top, joints.Max(j => j.X) - left, joints.Max(j => j.Y) - top);
            }
        }

        /// <summary>Makes a comment of type T attached to this wire, on the wire's diagram.</summary>
        public T CreateComment<T>(WireSegment segment, SMPoint position)
            where T : WireComment
        {
            var create = typeof(T).GetMethod("Create", new[] { typeof(IElementCreateInfo) });
            var comment = create != null ? (T)create.Invoke(null, new object[] { ElementCreateInfo.ForNew }) : (T)Activator.CreateInstance(typeof(T), true);
            comment.Point = position;
            Diagram?.AddContent(comment);
            comment.AttachedTo = this;
            return comment;
        }

        /// <summary>Removes the wire: its ends are disconnected and its comment goes with it.</summary>
        public virtual void DeleteWire()
        {
            foreach (var terminal in Terminals.ToList())
            {
                terminal.Disconnect();
            }

            Comment?.Delete();
            Delete();
        }

        public override void AcceptVisitor(IElementVisitor visitor) => visitor.VisitWire(this);
    }

    public class ManhattanWire : Wire
    {
    }

    /// <summary>A text attached to a wire.</summary>
    public class WireComment : DiagramDecoration
    {
        public const string WireCommentPostParseFixupName = "WireCommentPostParseFixup";
        private string _text = string.Empty;
        private IViewElement _attachedTo;

        public string Text
        {
            get => _text;
            set
            {
                if (_text != value)
                {
                    var old = _text;
                    _text = value ?? string.Empty;
                    TransactionRecruiter.EnlistPropertyItem(this, nameof(Text), old, _text, (t, _) => _text = t, TextTransactionHint);
                }
            }
        }

        protected virtual TransactionHints TextTransactionHint => TransactionHints.Visual;

        public SMPoint Point { get; set; }

        public override IViewElement AttachedTo
        {
            get => _attachedTo;
            set
            {
                if (_attachedTo != value)
                {
                    if (_attachedTo is Wire oldWire && oldWire.Comment == this)
                    {
                        oldWire.Comment = null;
                    }

                    var old = _attachedTo;
                    _attachedTo = value;
                    if (value is Wire wire)
                    {
                        wire.Comment = this;
                    }

                    TransactionRecruiter.EnlistPropertyItem(this, nameof(AttachedTo), old, value, (a, _) => _attachedTo = a, TransactionHints.Visual);
                }
            }
        }

        protected override void OnDeleting()
        {
            if (_attachedTo is Wire wire && wire.Comment == this)
            {
                wire.Comment = null;
            }
        }
    }

    public static class WiringHelpers
    {
        /// <summary>The middle of the segment, for placing a label on it.</summary>
        public static bool GetPositionInSegment(WireSegment segment, bool fromStart, SMPoint point, bool keepInside, SMSize size, out SMPoint position)
        {
            if (segment == null)
            {
                position = point;
                return false;
            }

            position = new SMPoint((segment.StartJoint.X + segment.EndJoint.X) / 2, (segment.StartJoint.Y + segment.EndJoint.Y) / 2);
            return true;
        }

        /// <summary>
        /// Wires a source terminal to a destination terminal with the definition's wiring behaviour. Terminals on
        /// different diagrams are joined through tunnels made by each crossed structure (MakeDefaultBorderNode), one
        /// wire per diagram; the behaviour then settles the tunnels made and those wired at either end (ConfigureTunnels).
        /// Returns the last wire.
        /// </summary>
        public static Wire Connect(Terminal source, Terminal destination, IWiringBehavior behavior = null)
        {
            behavior = behavior ?? (source as NodeTerminal)?.WiringBehavior ?? source.Definition?.WiringBehavior ?? destination.Definition?.WiringBehavior;
            var up = DiagramChain(source.Diagram);
            var down = DiagramChain(destination.Diagram);
            var common = up.FirstOrDefault(d => down.Contains(d));
            var tunnels = new List<BorderNode>();
            var placed = new List<Tuple<Wire, Diagram>>();
            var current = source;
            Wire wire = null;
            foreach (var diagram in up.TakeWhile(d => d != common))
            {
                var structure = ((NestedDiagram)diagram).Structure;
                var tunnel = structure.MakeDefaultBorderNode(diagram, structure.Diagram, null, new StructureIntersection());
                tunnels.Add(tunnel);
                var inner = tunnel.PrimaryInnerTerminals.First();
                wire = WireOnDiagram(behavior, diagram, current, inner, placed);
                current = tunnel.PrimaryOuterTerminal;
            }

            foreach (var diagram in down.TakeWhile(d => d != common).Reverse())
            {
                var structure = ((NestedDiagram)diagram).Structure;
                var tunnel = structure.MakeDefaultBorderNode(structure.Diagram, diagram, null, new StructureIntersection());
                tunnels.Add(tunnel);
                wire = WireOnDiagram(behavior, structure.Diagram, current, tunnel.PrimaryOuterTerminal, placed);
                current = tunnel.PrimaryInnerTerminals.First();
            }

            wire = WireOnDiagram(behavior, destination.Diagram, current, destination, placed);
            tunnels.AddRange(new[] { source.Owner, destination.Owner }.OfType<BorderNode>());
            if (tunnels.Count > 0)
            {
                behavior.ConfigureTunnels(tunnels);
            }

            placed.ForEach(p => { p.Item2.AddContent(p.Item1); p.Item1.UpdateBounds(); });

            return wire;
        }

        private static Wire WireOnDiagram(IWiringBehavior behavior, Diagram diagram, Terminal from, Terminal to, List<Tuple<Wire, Diagram>> placed)
        {
            var wire = behavior.CreateWire();
            wire.ConnectTerminal(from);
            wire.ConnectTerminal(to);
            placed.Add(Tuple.Create(wire, diagram));
            return wire;
        }

        private static List<Diagram> DiagramChain(Diagram diagram)
        {
            var chain = new List<Diagram>();
            for (var d = diagram; d != null; d = (d as NestedDiagram)?.Structure?.Diagram)
            {
                chain.Add(d);
            }

            return chain;
        }
    }
}
