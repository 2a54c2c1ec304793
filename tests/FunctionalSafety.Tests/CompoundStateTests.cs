/*
 * Checks how compound states and their tunnels shape transitions, both in the source model and in
 * the compiled JSON. Each test builds a fresh StateMachineSketch, adds states and compound states
 * to its root or to a nested diagram, and wires them either directly or through tunnels. A wire
 * that crosses a compound state's border is split at a tunnel, and the tunnel's terminal
 * directions show whether the transition enters or leaves. The tests cover how split transitions
 * resolve their source, destination and condition, the naming and initial-state rules, removing a
 * compound state into its parent diagram, border docking after a resize, and tunnels that loop
 * into each other.
 */
using System.Linq;
using System.Threading.Tasks;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel;
using NationalInstruments.SourceModel;
using Xunit;
using static FunctionalSafety.Tests.StateMachineSketch;

namespace FunctionalSafety.Tests
{
    public class CompoundStateTests
    {
        [Fact]
        public void TransitionsThroughTunnelsCompileToWhereTheModelSaysTheyGo()
        {
            var sketch = new StateMachineSketch();
            var a = AddState(sketch.Root, "A");
            var cs = AddCompoundState(sketch.Root, "CS");
            var d = AddState(sketch.Root, "D");
            var e = AddState(sketch.Root, "E");
            var b = AddState(cs.NestedDiagram, "B");
            var c = AddState(cs.NestedDiagram, "C");
            // A crosses into CS, so the returned transition is the segment starting at a tunnel
            // and ending at B; the outer segment from A is a separate transition found below.
            var entering = Wire(a, b);
            // The returned transition starts at a tunnel, and the segment that ends in it starts
            // at C inside CS.
            var leaving = Wire(c, d);
            Wire(b, c);
            var ownTunnel = AddTunnel(cs);
            // A tunnel with nothing wired inside makes CS itself the source of this transition to
            // E.
            var own = Wire(ownTunnel.PrimaryOuterTerminal, T(e, "i1"));
            Wire(AddTunnel(cs).PrimaryOuterTerminal, T(d, "i2"));
            var intoTunnel = AddTunnel(cs);
            // A tunnel with nothing wired inside makes CS the destination of this transition from
            // E.
            var into = Wire(T(e, "o1"), intoTunnel.PrimaryOuterTerminal);
            Wire(a, e, 2);
            Condition(entering, "DI0");
            Condition(leaving, "DI1");
            Condition(own, "DI2");
            // Priority 1 puts E before B for A and D before E for CS, as both Names and the JSON
            // order show.
            a.SetTransitionPriority(e, 1);
            cs.SetTransitionPriority(d, 1);

            var enteringTunnel = (BorderNode)entering.InputTerminals.Single().ConnectedTerminal.Owner;
            var leavingTunnel = (BorderNode)leaving.InputTerminals.Single().ConnectedTerminal.Owner;
            // An entering tunnel reads Output outside and Input inside, and a leaving tunnel reads
            // the reverse; tunnels used on one side only set their outer direction the same way.
            Assert.Equal((Direction.Output, Direction.Input), (enteringTunnel.PrimaryOuterTerminal.Direction, enteringTunnel.PrimaryInnerTerminals.Single().Direction));
            Assert.Equal((Direction.Input, Direction.Output), (leavingTunnel.PrimaryOuterTerminal.Direction, leavingTunnel.PrimaryInnerTerminals.Single().Direction));
            Assert.Equal(Direction.Input, ownTunnel.PrimaryOuterTerminal.Direction);
            Assert.Equal(Direction.Output, intoTunnel.PrimaryOuterTerminal.Direction);
            var outerEntering = sketch.Root.Wires.OfType<Transition>().Single(t => t.FinalSegment() == entering);
            // The outer segment resolves through the tunnel to the whole transition: source A,
            // destination B, and the condition DI0 taken from the inner segment.
            Assert.Equal((b, a, "DI0"), ((State)outerEntering.DestinationState, (State)outerEntering.SourceStates.Single(), outerEntering.Condition));
            var innerLeaving = cs.NestedDiagram.Wires.OfType<Transition>().Single(t => t != leaving && t.FinalSegment() == leaving);
            Assert.Equal((d, c, "DI1"), ((State)innerLeaving.DestinationState, (State)innerLeaving.SourceStates.Single(), innerLeaving.Condition));
            Assert.Equal(new IState[] { cs }, own.SourceStates);
            Assert.Same(cs, into.DestinationState);
            // CS has two transitions of its own, to E and D through the tunnels with nothing
            // inside; C's exit to D is counted on C.
            Assert.Equal(2, cs.Transitions.Count());
            Assert.Equal("E,B", Names(a));
            Assert.Equal("D,E", Names(cs));
            Assert.Equal("D", Names(c));

            var (outcome, machine) = sketch.Compile();

            Assert.True(outcome.Succeeded, string.Join("; ", outcome.Messages.Select(m => m.Message.Descriptor.MessageKey)));
            // JSON next states are full paths: A reaches B as /CS/B, C's exit is listed under CS
            // and C, and E enters CS as /CS.
            Assert.Equal(new[] { "/E", "/CS/B DI0" }, JsonTransitions(machine.Value, "A"));
            Assert.Equal(new[] { "/D", "/E DI2" }, JsonTransitions(machine.Value, "CS"));
            Assert.Equal(new[] { "/D DI1" }, JsonTransitions(machine.Value, "CS", "C"));
            Assert.Equal(new[] { "/CS" }, JsonTransitions(machine.Value, "E"));
        }

        [Fact]
        public void CompoundStateNameIsItsLabelAndItsFirstStateIsInitial()
        {
            var sketch = new StateMachineSketch();
            var cs = AddCompoundState(sketch.Root, "Mode");
            var a = AddState(sketch.Root, "A");
            var b = AddState(cs.NestedDiagram, "B");
            var c = AddState(cs.NestedDiagram, "C");

            // A name starting with a digit is rejected and Mode stays; below, surrounding spaces
            // are trimmed from the accepted name.
            cs.Name = "9Mode";

            Assert.Equal("Mode", cs.Label.Text);
            Assert.Equal("Mode", cs.Name);
            cs.Name = " Cycle Mode ";
            Assert.Equal("Cycle Mode", cs.Name);
            // The first state added to each diagram is initial: CS on the root and B in the nested
            // diagram.
            Assert.Equal((true, false), (cs.IsInitial, a.IsInitial));
            Assert.Equal((true, false), (b.IsInitial, c.IsInitial));
            // HasInitialState answers true here even though it is given C, which is not the
            // initial state.
            Assert.True(cs.HasInitialState(c));
        }

        [Fact]
        public void RemovingACompoundStateKeepsItsContentOnTheParentDiagram()
        {
            var sketch = new StateMachineSketch();
            var cs = AddCompoundState(sketch.Root, "CS");
            var a = AddState(sketch.Root, "A");
            var b = AddState(cs.NestedDiagram, "B");
            var c = AddState(cs.NestedDiagram, "C");
            var inner = AddCompoundState(cs.NestedDiagram, "Inner");
            var transition = Wire(b, c);
            var condition = Condition(transition, "DI0");
            // The initial state moves from B to C before removal, so C must arrive on the root as
            // its initial state while A and B stay non-initial.
            cs.RemoveInitialState();
            c.IsInitial = true;

            // The removal runs inside a committed transaction, as the editor applies it.
            using (var transaction = cs.Owner.TransactionManager.BeginTransaction("Removing Compound State"))
            {
                cs.TransferToParentDiagram();
                transaction.Commit();
            }

            // CS leaves the document, and B, C, Inner, the transition and its condition all move
            // to the root.
            Assert.Null(cs.Owner);
            Assert.All(new Element[] { b, c, inner, transition, condition }, x => Assert.Same(sketch.Root, x.Owner));
            Assert.Equal((true, false, false), (c.IsInitial, a.IsInitial, b.IsInitial));
            Assert.Same(c, transition.DestinationState);
            Assert.Equal("DI0", transition.Condition);
            // The transition keeps its destination and condition, and its priority label moves to
            // the root with priority 1, leaving none in the nested diagram.
            Assert.Equal(1, Labels(sketch.Root, transition).Single().Priority);
            Assert.Empty(cs.NestedDiagram.Components.OfType<TransitionPriority>());
        }

        [Fact]
        public void RemovingACompoundStateJoinsTheTransitionsThroughItsTunnelsAndDropsItsOwn()
        {
            var sketch = new StateMachineSketch();
            var standby = AddState(sketch.Root, "Standby");
            var armed = AddState(sketch.Root, "Armed");
            var tripped = AddState(sketch.Root, "Tripped");
            var cycling = AddCompoundState(sketch.Root, "Cycling");
            var stroke = AddState(cycling.NestedDiagram, "Stroke");
            var returnStroke = AddState(cycling.NestedDiagram, "ReturnStroke");
            // A plain comment in the nested diagram checks that content other than states moves
            // too.
            var comment = new NationalInstruments.MocCommon.SourceModel.Comment();
            cycling.NestedDiagram.AddContent(comment);
            Condition(Wire(standby, armed), "DI1");
            Condition(Wire(armed, tripped, 2), "DI3");
            Condition(Wire(armed, stroke), "DI2");
            armed.SetTransitionPriority(stroke, 1);
            Condition(Wire(stroke, returnStroke), "DI4");
            Condition(Wire(returnStroke, standby, 2), "DI5");
            Condition(Wire(AddTunnel(cycling).PrimaryOuterTerminal, T(tripped, "i1")), "DI6");
            Condition(Wire(AddTunnel(cycling).PrimaryOuterTerminal, T(armed, "i3")), "DI7");
            // Compiling once before removal shows that the machine was valid, so the later compile
            // tests only the removal's effect.
            Assert.True(sketch.Compile().Outcome.Succeeded);

            using (var transaction = sketch.Definition.TransactionManager.BeginTransaction("Removing Compound State"))
            {
                cycling.TransferToParentDiagram();
                transaction.Commit();
            }

            Assert.Same(sketch.Root, comment.Owner);
            // ConnectedTerminal?.Owner.Owner is the diagram holding the far end; a dangling end
            // yields null and fails the check.
            Assert.All(sketch.Root.Wires.SelectMany(w => w.Terminals), end => Assert.Same(sketch.Root, end.ConnectedTerminal?.Owner.Owner));
            Assert.Equal(5, sketch.Root.Components.OfType<TransitionPriority>().Count(p => p.Visible));
            // Five visible priority labels remain and none belongs to Cycling, whose own
            // transitions under DI6 and DI7 are dropped.
            Assert.DoesNotContain(sketch.Root.Components.OfType<TransitionPriority>(), p => p.SourceState == cycling);
            Assert.Equal("Stroke,Tripped", Names(armed));
            var (outcome, machine) = sketch.Compile();
            Assert.True(outcome.Succeeded, string.Join("; ", outcome.Messages.Select(m => m.Message.Descriptor.MessageKey)));
            // Armed's transition into Stroke, which ran through a tunnel, becomes a direct
            // transition that keeps DI2 and its priority.
            Assert.Equal(new[] { "/Stroke DI2", "/Tripped DI3" }, JsonTransitions(machine.Value, "Armed"));
            Assert.Equal(new[] { "/Standby DI5" }, JsonTransitions(machine.Value, "ReturnStroke"));
            Assert.Equal(new[] { "/ReturnStroke DI4" }, JsonTransitions(machine.Value, "Stroke"));
        }

        [Fact]
        public void CommittingAResizeKeepsTheBorderNodesDocked()
        {
            var sketch = new StateMachineSketch();
            var cs = AddCompoundState(sketch.Root, "CS");
            var right = AddTunnel(cs);
            right.Docking = BorderNodeDocking.Right;
            right.EnsureDocking();
            // The left tunnel keeps the docking that EnsureDocking gives it by default, which the
            // assertion below shows is the left edge.
            var left = AddTunnel(cs);
            left.EnsureDocking();

            using (var transaction = sketch.Definition.TransactionManager.BeginTransaction("Resize"))
            {
                // Left edge at x -50 with width 450, so the right edge is at 400.
                cs.Bounds = new NationalInstruments.Core.SMRect(-50, 0, 450, 200);
                transaction.Commit();
            }

            // After the commit the docked nodes are centred on their edges: right.Left is 400 -
            // Width/2 and left.Left is -50 - Width/2.
            Assert.Equal(400 - (right.Width / 2), right.Left);
            Assert.Equal(-50 - (left.Width / 2), left.Left);
        }

        [Fact]
        public void SegmentsLoopingThroughTunnelsHaveACycleAndNoDestination()
        {
            var sketch = new StateMachineSketch();
            var cs = AddCompoundState(sketch.Root, "CS");
            var first = AddTunnel(cs);
            var second = AddTunnel(cs);
            // Tunnels wired only to each other never settle their directions, so they are set as a leaving and an
            // entering tunnel and the segments are joined by hand.
            (first.PrimaryOuterTerminal.Direction, first.PrimaryInnerTerminals.Single().Direction) = (Direction.Input, Direction.Output);
            (second.PrimaryOuterTerminal.Direction, second.PrimaryInnerTerminals.Single().Direction) = (Direction.Output, Direction.Input);
            // The outer wire runs from first's outer side to second's, and the inner wire from
            // second back to first, forming a ring with no state in it.
            var outside = WireByHand(sketch.Definition, sketch.Root, first.PrimaryOuterTerminal, second.PrimaryOuterTerminal);
            WireByHand(sketch.Definition, cs.NestedDiagram, second.PrimaryInnerTerminals.Single(), first.PrimaryInnerTerminals.Single());

            // With no state in the ring, the transition has a cycle, no final segment or
            // destination, an empty transition tree, an empty condition string and no valid
            // comment.
            Assert.True(outside.HasCycle());
            Assert.Null(outside.FinalSegment());
            Assert.Null(outside.DestinationState);
            Assert.Empty(outside.GetTransitionTree());
            Assert.Equal(string.Empty, outside.Condition);
            Assert.Null(outside.ValidComment);

            // Settling them leaves them unresolved and ends.
            Assert.True(Task.Run(() => sketch.Definition.TransitionBehavior.ConfigureTunnels(new[] { first, second })).Wait(5000));
            // Wait(5000) on the line above turns a settle that never returns into a failed test
            // rather than a hung run.
            Assert.Equal(Direction.InOut, first.PrimaryOuterTerminal.Direction);
        }
    }
}
