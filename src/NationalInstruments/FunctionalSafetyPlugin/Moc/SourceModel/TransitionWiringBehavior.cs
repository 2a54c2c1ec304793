/*
 * Supplies the wiring behavior for state-machine transitions. It creates Transition wires and
 * derives route hints from point offsets or terminal sides. A route preview to a point or terminal
 * holds at most the end point itself, so a transition runs straight from the joint. Several
 * shaping, simplification and clean-up members return empty lists, return their input unchanged or
 * do nothing. The boolean and grid properties report fixed values. Point and terminal previews
 * both go through PreviewRouteWireBase, which checks the joint and compares positions in the
 * joint's wire diagram.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel;
using NationalInstruments.Core;
using NationalInstruments.SourceModel;

namespace NationalInstruments.FunctionalSafetyPlugin.Moc.SourceModel
{
    /// <summary>
    /// A wiring behavior derived from IWiringBehavior that allows drawing transitions with 45 degree angles
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal class TransitionWiringBehavior : IWiringBehavior
    {
        /// <summary>
        /// Initializes a new instance of the TransitionWiringBehavior class.
        /// </summary>
        public TransitionWiringBehavior()
        {
        }
        /// <inheritdoc />
        public virtual bool AutoRoutingEnabled
        {
            // Auto-routing is always reported as off; the setter discards any assigned value, so
            // callers cannot turn it on.
            get
            {
                return false;
            }
            set { }
        }

        /// <inheritdoc />
        public virtual SMSize SnapToGridSize
        {
            // A new 5 by 5 SMSize is built on every read, and the setter drops assignments, so the
            // grid size cannot be changed.
            get { return new SMSize(5, 5); }
            set { }
        }

        /// <inheritdoc />
        public virtual bool SnapToGridLine
        {
            // Snapping to grid lines is reported as off regardless of assignment.
            get { return false; }
            set { }
        }

        /// <inheritdoc />
        public virtual bool SupportsTacking
        {
            get
            {
                // Tacking is reported as supported; the setter ignores values.
                return true;
            }
            set { }
        }

        /// <inheritdoc />
        public virtual bool AllowsMultipleTunnelsForWire
        {
            get
            {
                // Only one tunnel per wire is allowed; the private setter is empty, so the value
                // stays false.
                return false;
            }
            private set { }
        }

        /// <inheritdoc />
        public virtual bool AllowsInterDiagramWiring
        {
            get
            {
                // Transitions may connect across diagrams, which is why point-based code here
                // transforms points into a single diagram before taking offsets.
                return true;
            }
        }

        /// <inheritdoc />
        public virtual IEnumerable<WiringTransaction> AdditionalWiringTransactionTagsForBehavior
        {
            get
            {
                // No extra wiring transaction tags are contributed.
                return Enumerable.Empty<WiringTransaction>();
            }
        }

        /// <inheritdoc />
        public virtual bool SupportsSegmentBranching
        {
            get
            {
                // Branching from a segment is reported as supported.
                return true;
            }
            private set { }
        }

        /// <inheritdoc />
        public virtual Wire CreateWire()
        {
            // Every wire this behavior creates is a new Transition, matching the type that
            // ShapeWire requires.
            return Transition.Create(ElementCreateInfo.ForNew);
        }

        /// <inheritdoc />
        public StructureIntersection GetStructureIntersection(Structure structure, DiagramPoint start, DiagramPoint end)
        {
            // A null structure is rejected before any owner check.
            if (structure == null)
                throw new ArgumentNullException("structure");

            // The structure must sit directly on a Diagram, since its intersection is computed in
            // diagram coordinates.
            if (structure.Owner == null || !(structure.Owner is Diagram))
                throw new ArgumentException(@"The parent of a strcuture needs to be a diagram");

            // Passes this behavior so the structure computes the intersection under these wiring
            // rules.
            return structure.GetIntersection(start, end, this);
        }

        /// <inheritdoc />
        public WireRouteHint GetWireRouteHintFromPoints(DiagramPoint startPoint, DiagramPoint endPoint)
        {
            // The end point is moved into the start point's diagram so both offsets compare
            // coordinates in the same space.
            endPoint = endPoint.TransformTo(startPoint.Diagram);
            var dx = endPoint.Point.X - startPoint.Point.X;
            var dy = endPoint.Point.Y - startPoint.Point.Y;
            // GetPointDirections reads a positive dy as up while diagram Y grows downward, so only
            // the vertical offset is negated. Example: end 30 right and 10 below gives dx 30, dy 10,
            // passed as 30, -10.
            return new WireRouteHint(GetPointDirections(dx, -dy));
        }

        /// <inheritdoc />
        public WireRouteHint GetWireRouteHintFromTerminal(WireableTerminal terminal)
        {
            // The hint comes only from the terminal's side, through GetTerminalWireDirections.
            return new WireRouteHint(GetTerminalWireDirections(terminal));
        }

        /// <inheritdoc />
        public WireRouteHint GetWireRouteHintFromJoint(WireJoint joint)
        {
            // Joints impose no direction on the route.
            return WireRouteHint.AnyDirection;
        }

        /// <inheritdoc />
        public WireRouteHint GetWireRouteHintFromSegment(WireSegment segment)
        {
            // Segments impose no direction on the route.
            return WireRouteHint.AnyDirection;
        }

        /// <inheritdoc />
        public IList<DiagramPoint> PreviewRouteWireToPoint(WireJoint joint, WireRouteHint userHint,
            WireRouteDirections endDirections,
            DiagramPoint point, bool isBranchingOperation, bool retainPreviousRoute)
        {
            // This overload forwards to the one below with forceLayout set to false.
            return this.PreviewRouteWireToPoint(joint, userHint, endDirections, point, isBranchingOperation, retainPreviousRoute, false);
        }

        /// <inheritdoc />
        public IList<DiagramPoint> PreviewRouteWireToPoint(WireJoint joint, WireRouteHint userHint,
            WireRouteDirections endDirections,
            DiagramPoint point, bool isBranchingOperation, bool retainPreviousRoute, bool forceLayout)
        {
            // Routing to a bare point passes no ending segment and no terminal.
            return PreviewRouteWireBase(joint, userHint.Directions, point, endDirections, null, null, isBranchingOperation, retainPreviousRoute, forceLayout);
        }

        /// <inheritdoc />
        public IList<DiagramPoint> PreviewRouteWireToTerminal(WireJoint joint, WireRouteHint userHint, WireableTerminal terminal, bool isBranchingOperation, bool retainPreviousRoute)
        {
            // The terminal's hotspot is the end point. It is put into the terminal's diagram here
            // and later into the joint's wire diagram.
            var endPoint = terminal.HotspotDiagramPoint;
            return PreviewRouteWireBase(joint, userHint.Directions, endPoint.TransformTo(terminal.Diagram),
                                        GetTerminalWireDirections(terminal), null, terminal, isBranchingOperation, retainPreviousRoute, false);
        }

        /// <inheritdoc />
        public IList<DiagramPoint> PreviewRouteWireToJoint(WireJoint joint, WireRouteHint userHint,
            WireJoint existingJoint,
            bool isBranchingOperation, bool retainPreviousRoute)
        {
            // Previewing to an existing joint yields an empty route.
            return new List<DiagramPoint>();
        }

        /// <inheritdoc />
        public IList<DiagramPoint> PreviewRouteWireToSegment(WireJoint joint, WireRouteHint userHint,
            WireSegment segment, DiagramPoint point, bool isBranchingOperation, bool retainPreviousRoute)
        {
            // Previewing to a segment yields an empty route.
            return new List<DiagramPoint>();
        }

        /// <inheritdoc />
        public WireRouteHint GetInitialUserHint(DiagramPoint startPoint,
            DiagramPoint endPoint, WireRouteHint previousHint)
        {
            // The initial hint is StartRight for any start, end or previous hint.
            return new WireRouteHint(WireRouteDirections.StartRight);
        }

        /// <inheritdoc />
        public WireRouteHint ToggleUserRouteHint(WireRouteHint currentUserHint)
        {
            // Toggling returns the same StartRight hint whatever the current hint is, so repeated
            // toggles never alternate.
            return new WireRouteHint(WireRouteDirections.StartRight);
        }

        /// <inheritdoc />
        public IList<DiagramPoint> PreviewRouteWire(Wire wire,
            DiagramPoint startDiagramPoint, DiagramPoint endDiagramPoint, WireRouteDirections startDirections, WireRouteDirections endDirections,
            Terminal startTerminal, Terminal endTerminal, WireRoutingPurpose purpose,
            WireRouteDirections userHint, WireSegment endingWireSegment, bool isBranchingOperation)
        {
            // This general preview returns an empty route.
            return new List<DiagramPoint>();
        }

        /// <inheritdoc />
        public List<SimplifyJointChange> ShapeWire(Wire wire, IEnumerable<IWireShapingElement> changedShapingElements, bool removeCycles)
        {
            // Only Transition wires can be shaped; any other wire throws before the node checks.
            if (!(wire is Transition))
                throw new ArgumentException(@"Wire has to be a transition");

            foreach (var node in changedShapingElements.OfType<Node>())
            {
                // Each changed Node must have all its affected joints in the wire's own diagram.
                // One joint in another diagram throws InvalidOperationException.
                if (node.EffectedJoints.Any(joint => wire.Diagram != joint.DiagramPoint.Diagram))
                {
                    throw new InvalidOperationException(@"Joint needs to have the same parent as the wire");
                }
            }
            // Once validation passes, no joint changes are reported.
            return new List<SimplifyJointChange>();
        }

        /// <inheritdoc />
        public List<SimplifyShapingJointChange> ShapeOfflineWire(ShapingWire shapingWire, bool removeCycles)
        {
            // Offline shaping produces no changes.
            return new List<SimplifyShapingJointChange>();
        }

        /// <inheritdoc />
        public bool UseOfflineShaping
        {
            get
            {
                // Offline shaping is reported as off; the private setter is empty.
                return false;
            }
            private set { }
        }

        /// <inheritdoc />
        public List<SimplifyJointChange> SimplifyWire(Wire wire, HashSet<WireJoint> jointsToPreserve,
            WireOverlapHandling overlapHandling, WireDanglingEndHandling danglingEndHandling)
        {
            // Simplification reports no joint changes.
            return new List<SimplifyJointChange>();
        }

        /// <inheritdoc />
        public IEnumerable<WireJoint> SimplifyJoint(WireJoint joint, HashSet<WireJoint> jointsToPreserve, List<WireJoint> addedJoints, WireOverlapHandling overlapProcessing,
            WireConnectivity originalConnectivity, WireDanglingEndHandling danglingEndClipping, List<SimplifyJointChange> changes)
        {
            // No joints are returned from joint simplification.
            return new List<WireJoint>();
        }

        /// <inheritdoc />
        public void RemoveCycles(IWireAlgorithmInfo wire, WireDanglingEndHandling danglingEndHandling)
        {
        }

        /// <inheritdoc />
        public void RemoveCyclesForNewJoints(Wire wire, Stack<WireJoint> newJoints, WireDanglingEndHandling danglingEndHandling)
        {
        }

        /// <inheritdoc />
        public void CleanUpWire(Wire wire)
        {
        }

        /// <inheritdoc />
        public void CleanUpBranch(WireTerminal terminal, Wire wire)
        {
        }

        /// <inheritdoc />
        public void CleanUpBranch(WireSegment segment, Wire wire)
        {
        }

        /// <inheritdoc />
        public void BeginWiring()
        {
        }

        /// <inheritdoc />
        public void ConfigureTunnels(IEnumerable<BorderNode> tunnels)
        {
        }

        /// <inheritdoc />
        public DiagramPoint GetAdjustedTunnelPosition(WireJoint startJoint, Structure structure, DiagramPoint originalPoint)
        {
            // The tunnel position is returned unchanged.
            return originalPoint;
        }

        /// <inheritdoc />
        public IWiringEnd GetModifiedWireEndTarget(WireJoint startJoint, Diagram endDiagram, ref DiagramPoint endPoint, IWiringEnd originalWireEndTarget)
        {
            // The wire end target is returned unchanged, and endPoint is left as passed.
            return originalWireEndTarget;
        }

        /// <inheritdoc />
        public void ConfigureWires(IEnumerable<Wire> wires)
        {
        }

        /// <inheritdoc />
        public void ReparentJointsAndGetJointsToConnect(IEnumerable<WireJoint> jointsInNewParent, Wire existingWire, Diagram diagramToReparentTo, IWireShapingContext shapingContext,
            out WireJoint commonJointInOldWire, out WireJoint commonJointInNewWire)
        {
            // Both out joints are null, meaning no common joint is reported in either wire.
            commonJointInOldWire = null;
            commonJointInNewWire = null;
        }

        /// <inheritdoc />
        public IWireShapingContext CreateWireShapingContext()
        {
            // A new ManhattanWireShapingContext is created on each call.
            return new ManhattanWireShapingContext();
        }

        /// <inheritdoc />
        public bool CleanUpDanglingBranches(Wire wire, float cleanupDistance)
        {
            // Returns true without inspecting the wire or the distance.
            return true;
        }

        /// <inheritdoc />
        public bool DeleteUnnecessaryTunnelsWhenReparenting
        {
            get
            {
                // Tunnels left unneeded after reparenting are to be deleted.
                return true;
            }
        }

        #region Static Helper Methods

        /// <summary>
        /// Gets the appropriate wire directions to reach the specified point from the joint.
        /// </summary>
        public static WireRouteDirections GetPointDirections(float dx, float dy)
        {
            // Checks dx first, so a zero dx is handled here even when dy is also zero.
            if (WireJoint.JointEqual(dx, 0))
            {
                // A positive dy means up. When both offsets are zero, dy > 0 is false, so
                // StartDown is returned.
                return dy > 0 ? WireRouteDirections.StartUp : WireRouteDirections.StartDown;
            }
            else if (WireJoint.JointEqual(dy, 0))
            {
                // A zero dy gives a purely horizontal direction: for example, dx 20 gives
                // StartRight and dx -20 gives StartLeft.
                return dx > 0 ? WireRouteDirections.StartRight : WireRouteDirections.StartLeft;
            }
            else
            {
                // A diagonal offset combines one horizontal and one vertical flag. From
                // GetWireRouteHintFromPoints, an end 30 right and 10 below arrives as dx 30, dy
                // -10 and yields StartRight | StartDown.
                return (dx > 0 ? WireRouteDirections.StartRight : WireRouteDirections.StartLeft)
                            | (dy > 0 ? WireRouteDirections.StartUp : WireRouteDirections.StartDown);
            }
        }

        /// <summary>
        /// Gets the correct <see cref="WireRouteDirections"/> to end a wire at the specified terminal
        /// </summary>
        /// <param name="terminal">The terminal at which the wire will terminate</param>
        /// <returns>The wire directions to reach the terminal</returns>
        public static WireRouteDirections GetTerminalWireDirections(WireableTerminal terminal)
        {
            // A null terminal fails verification before its side is read.
            Verifier.VerifyValueIsNotNull(terminal, @"terminal");

            // The direction points into the terminal from outside. A terminal on the left side is
            // reached by a wire heading right, and a top terminal by one heading down.
            switch (terminal.Side)
            {
                case TerminalSide.Left:
                    return WireRouteDirections.StartRight;
                case TerminalSide.Right:
                    return WireRouteDirections.StartLeft;
                case TerminalSide.Top:
                    return WireRouteDirections.StartDown;
                case TerminalSide.Bottom:
                    return WireRouteDirections.StartUp;
                default:
                    // Any side other than the four listed gives None, so the hint carries no
                    // direction.
                    return WireRouteDirections.None;
            }
        }
        #endregion

        /// <summary>
        /// Shared path for the point and terminal previews. Only the joint and end point decide the
        /// result.
        /// </summary>
        private IList<DiagramPoint> PreviewRouteWireBase(WireJoint joint, WireRouteDirections userDirections,
            DiagramPoint endPoint, WireRouteDirections endDirections,
            WireSegment endingWireSegment, Terminal endTerminal, bool isBranchingOperation, bool retainPreviousRoute, bool forceLayout)
        {
            // The joint must belong to a wire.
            if (joint == null)
                throw new ArgumentNullException("joint");
            if (joint.Wire == null)
                throw new ArgumentException(@"Joint must be a child of a wire", "joint");
            // The joint's wire must be owned by a Diagram, whose coordinates serve as the common
            // frame.
            if (joint.Wire.Owner == null || !(joint.Wire.Owner is Diagram))
                throw new ArgumentException(@"Joint's wire must be a child of a diagram", "joint");
            // New end point's location compared to the joint location
            var diagramPoint = endPoint.TransformTo(joint.Wire.Diagram).Point;
            // Offsets are measured from the joint to the end point, both in the wire's diagram.
            var dx = diagramPoint.X - joint.X;
            var dy = diagramPoint.Y - joint.Y;

            var connectionPoints = new List<DiagramPoint>();
            // An end that coincides with the joint gives an empty route. For example, with the
            // joint at (10, 20), an end at (10, 20) adds nothing, while an end at (40, 20) adds
            // the single point (40, 20).
            if (!(WireJoint.JointEqual((float)dx, 0) && WireJoint.JointEqual((float)dy, 0)))
            {
                // The added point is rebuilt in the joint's wire diagram rather than in the
                // caller's diagram.
                connectionPoints.Add(new DiagramPoint(joint.Wire.Diagram,new SMPoint(diagramPoint.X, diagramPoint.Y)));
            }

            // The list holds zero or one point and never any intermediate bend.
            return connectionPoints;
        }
    }
}
