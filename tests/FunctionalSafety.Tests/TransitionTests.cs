/*
 * Tests transitions on state machine diagrams. Each test starts from a fresh StateMachineSketch,
 * adds states and compound states with its helpers, and wires output terminals to input terminals.
 * It then asserts on the model, on the priority labels, on the outcome of a compile, or on a
 * document after save and load. Edits that must act as one step are done inside a transaction from
 * the definition's TransactionManager. Changes that only happen on commit, such as moved hotspots
 * or moved labels, are checked after Commit.
 */
using System.IO;
using System.Linq;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Compiler.Transforms;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model;
using NationalInstruments.Core;
using NationalInstruments.FunctionalSafetyPlugin.Moc.SourceModel;
using NationalInstruments.SourceModel;
using Xunit;
using static FunctionalSafety.Tests.StateMachineSketch;

namespace FunctionalSafety.Tests
{
    public class TransitionTests
    {
        [Fact]
        public void WiringAStateToAnotherMakesATransitionWithAPriorityLabel()
        {
            var sketch = new StateMachineSketch();
            var a = AddState(sketch.Root, "A");
            var b = AddState(sketch.Root, "B");

            // With the default n of 1, this wires A's o1 to B's i1.
            var transition = Wire(a, b);

            Assert.Same(b, transition.DestinationState);
            Assert.Equal(new IState[] { a }, transition.SourceStates);
            // A transition between two states on the same diagram is not routed, so it is its own
            // final segment.
            Assert.Same(transition, transition.FinalSegment());
            Assert.False(transition.HasCycle());
            Assert.Equal("B", Names(a));
            // A priority label is created automatically, with priority 1 for A's only destination.
            Assert.Equal(1, Assert.Single(Labels(sketch.Root, transition)).Priority);
        }

        [Fact]
        public void DeletingATransitionDropsItsLabelAndItsDestinationFromTheSource()
        {
            var sketch = new StateMachineSketch();
            var a = AddState(sketch.Root, "A");
            var b = AddState(sketch.Root, "B");
            var c = AddState(sketch.Root, "C");
            var toB = Wire(a, b);
            // This transition uses the second terminal pair, o2 to i2.
            var toC = Wire(a, c, 2);
            // Puts C ahead of B, so the deletion must also renumber B back to 1.
            a.SetTransitionPriority(c, 1);

            toC.DeleteWire();

            Assert.Equal("B", Names(a));
            // Priority 0 means A no longer has a transition to C.
            Assert.Equal(0, a.GetTransitionPriority(c));
            Assert.Equal(1, Assert.Single(sketch.Root.Components.OfType<TransitionPriority>()).Priority);
            Assert.Empty(Labels(sketch.Root, toC));
            Assert.Same(toB, Assert.Single(a.Transitions));
        }

        [Fact]
        public void UndoingTheDeletionOfAPriorityLabelRestoresItsPriority()
        {
            var sketch = new StateMachineSketch();
            var a = AddState(sketch.Root, "A");
            var b = AddState(sketch.Root, "B");
            var c = AddState(sketch.Root, "C");
            Wire(a, b);
            var toC = Wire(a, c, 2);
            a.SetTransitionPriority(c, 1);
            // The deletion runs inside a committed transaction so that Undo has one unit to
            // revert.
            using (var transaction = sketch.Definition.TransactionManager.BeginTransaction("Delete"))
            {
                Labels(sketch.Root, toC).Single().Delete();
                transaction.Commit();
            }

            ((TransactionManager)sketch.Definition.TransactionManager).Undo();

            // "C,B" shows that undo brought back both the transition to C and its priority of 1
            // ahead of B.
            Assert.Equal("C,B", Names(a));
            Assert.Equal(1, a.GetTransitionPriority(c));
        }

        [Fact]
        public void ConditionOfARoutedTransitionIsTheOneOnItsFinalSegment()
        {
            var sketch = new StateMachineSketch();
            var a = AddState(sketch.Root, "A");
            var cs = AddCompoundState(sketch.Root, "CS");
            var b = AddState(cs.NestedDiagram, "B");
            // B is on the compound state's nested diagram, so the wire is routed through CS. One
            // segment lies on the root diagram and the final segment lies on the nested diagram.
            // The next line finds the root segment as the root diagram's only Transition.
            var inner = Wire(a, b);
            var outer = sketch.Root.Wires.OfType<Transition>().Single();

            Condition(inner, "DI0 AND DI1");

            Assert.True(inner.SupportsCondition);
            Assert.False(outer.SupportsCondition);
            // The outer segment cannot hold a condition itself. It reports the text of the final
            // segment's condition, and that segment's comment is its valid comment.
            Assert.Equal("DI0 AND DI1", outer.Condition);
            Assert.Same(inner.Comment, outer.ValidComment);
        }

        [Fact]
        public void ConditionOnASegmentThatIsNotFinalIsReportedByTheCompile()
        {
            var sketch = new StateMachineSketch();
            var a = AddState(sketch.Root, "A");
            var cs = AddCompoundState(sketch.Root, "CS");
            var b = AddState(cs.NestedDiagram, "B");
            Wire(a, b);
            var outer = sketch.Root.Wires.OfType<Transition>().Single();
            // Here the condition is put on the outer segment, which is not the final one.
            Condition(outer, "DI0");

            var (outcome, _) = sketch.Compile();

            Assert.False(outcome.Succeeded);
            // The compile fails with MisplacedConditionError, and the message points at the outer
            // segment.
            Assert.Contains(outcome.Messages, m => m.Message == NodeUserMessages.MisplacedConditionError && m.Element == outer);
        }

        [Fact]
        public void PrioritiesOrderTheDestinationsOfASource()
        {
            var sketch = new StateMachineSketch();
            var a = AddState(sketch.Root, "A");
            var b = AddState(sketch.Root, "B");
            var c = AddState(sketch.Root, "C");
            var d = AddState(sketch.Root, "D");
            Wire(a, b);
            Wire(a, c, 2);
            var toD = Wire(a, d, 3);
            // Before any change, destinations are ordered by the order they were wired: B, C, D.
            Assert.Equal("B,C,D", Names(a));

            // Moving D to priority 1 shifts B and C down to 2 and 3.
            a.SetTransitionPriority(d, 1);
            Assert.Equal("D,B,C", Names(a));
            Assert.Equal(1, Labels(sketch.Root, toD).Single().Priority);
            Assert.Equal(new[] { 1, 2, 3 }, new[] { d, b, c }.Select(a.GetTransitionPriority));

            // A priority above the number of destinations puts D last. With three destinations, 9
            // becomes 3, as the label shows.
            a.SetTransitionPriority(d, 9);
            Assert.Equal("B,C,D", Names(a));
            Assert.Equal(3, Labels(sketch.Root, toD).Single().Priority);
            // A state with no transition to itself, and a null state, both get priority 0.
            Assert.Equal(0, a.GetTransitionPriority(a));
            Assert.Equal(0, a.GetTransitionPriority(null));
        }

        [Fact]
        public void ARouteHintBetweenTwoPointsLeavesTowardTheEnd()
        {
            var root = new StateMachineSketch().Root;

            // The end point (30,10) lies to the right of and below (0,0), so the hint starts the
            // wire rightward and downward.
            var hint = new TransitionWiringBehavior().GetWireRouteHintFromPoints(new DiagramPoint(root, new SMPoint(0, 0)), new DiagramPoint(root, new SMPoint(30, 10)));

            Assert.Equal(WireRouteDirections.StartRight | WireRouteDirections.StartDown, hint.Directions);
        }

        [Fact]
        public void ATransitionKeepsOneLabelPerSourceAndNoneWithoutDestination()
        {
            var sketch = new StateMachineSketch();
            var a = AddState(sketch.Root, "A");
            var b = AddState(sketch.Root, "B");
            var transition = Wire(a, b);

            transition.AddPriority(a);
            // Adding a priority for the same source a second time does not create a second label.
            transition.AddPriority(a);
            Assert.Single(Labels(sketch.Root, transition));

            transition.OutputTerminals.Single().Disconnect();
            // Once the output is disconnected the transition has no destination, so
            // CleanPriorities removes its label.
            transition.CleanPriorities();
            Assert.Empty(Labels(sketch.Root, transition));
        }

        [Fact]
        public void PrioritiesOfStatesAndCompoundStatesSurviveSaveAndLoad()
        {
            var sketch = new StateMachineSketch();
            var a = AddState(sketch.Root, "A");
            var b = AddState(sketch.Root, "B");
            var c = AddState(sketch.Root, "C");
            var cs = AddCompoundState(sketch.Root, "CS");
            AddState(cs.NestedDiagram, "Inner");
            Wire(a, b);
            Wire(a, c, 2);
            // Each tunnel on CS's border gives an outer terminal. Wiring them to i3 of B and C
            // makes CS a source with destinations B and C.
            Wire(AddTunnel(cs).PrimaryOuterTerminal, T(b, "i3"));
            Wire(AddTunnel(cs).PrimaryOuterTerminal, T(c, "i3"));
            a.SetTransitionPriority(c, 1);
            cs.SetTransitionPriority(c, 1);
            var path = Path.Combine(Path.GetTempPath(), "fs-tests-" + System.Guid.NewGuid().ToString("N") + ".fsp");

            sketch.Host.Save(sketch.Definition, path);
            var loaded = (FiniteStateMachineDefinition)sketch.Host.Load(path);

            // ToDictionary needs unique names, which is why every state in the sketch is named
            // differently.
            var states = loaded.GetDescendantsBreadthFirst().OfType<IState>().ToDictionary(s => s.Name);
            Assert.Equal("C,B", Names(states["A"]));
            Assert.Equal("C,B", Names(states["CS"]));
            var labels = loaded.RootDiagrams.First().Components.OfType<TransitionPriority>().ToList();
            // After loading, both sources still put C first: CS to C is 1 and A to B is 2.
            Assert.Equal(1, labels.Single(l => l.SourceState == states["CS"] && l.DestinationState == states["C"]).Priority);
            Assert.Equal(2, labels.Single(l => l.SourceState == states["A"] && l.DestinationState == states["B"]).Priority);
        }

        [Fact]
        public void CommittingAResizeMovesTheStatesTerminalHotspots()
        {
            var sketch = new StateMachineSketch();
            var a = AddState(sketch.Root, "A");

            using (var transaction = sketch.Definition.TransactionManager.BeginTransaction("Resize"))
            {
                a.Width = 250;
                a.Height = 150;
                transaction.Commit();
            }

            // After commit, o2's hotspot sits at y 150, the new height, which is on the bottom
            // edge. i6 sits at x 250, the new width, which is on the right edge.
            Assert.Equal(new SMPoint(100, 150), T(a, "o2").Hotspot);
            Assert.Equal(new SMPoint(250, 50), T(a, "i6").Hotspot);
        }

        [Fact]
        public void CommittingAMoveOfATransitionMovesItsPriorityLabel()
        {
            var sketch = new StateMachineSketch();
            var a = AddState(sketch.Root, "A");
            // B is placed 300 below A, so the transition runs downward and its label sits at
            // (35,100).
            var b = AddState(sketch.Root, "B", 0, 300);
            var transition = Wire(a, b);
            var label = Labels(sketch.Root, transition).Single();
            Assert.Equal(new SMPoint(35, 100), label.Point);

            using (var transaction = sketch.Definition.TransactionManager.BeginTransaction("Move"))
            {
                // The drag is done by hand: each joint and its terminal's hotspot move 50 to the
                // right, and so does the transition.
                foreach (var joint in transition.Joints)
                {
                    joint.X += 50;
                    joint.Terminal.Hotspot = new SMPoint(joint.X, joint.Y);
                }

                transition.Left += 50;
                transaction.Commit();
            }

            // On commit the label follows the same 50-unit shift, so its x goes from 35 to 85.
            Assert.Equal(new SMPoint(85, 100), label.Point);
        }

        [Fact]
        public void RenamingASignalInTheTableRewritesWholeWordUsesOnTheDiagram()
        {
            var sketch = new StateMachineSketch();
            var a = AddState(sketch.Root, "A");
            var cs = AddCompoundState(sketch.Root, "CS");
            var b = AddState(cs.NestedDiagram, "B");
            // DO11 starts with DO1, so the rename must change only whole-word matches.
            a.SignalValues = "DO1=True\nDO11=False";
            cs.SignalValues = "DO1=False";
            var condition = Condition(Wire(a, b), "DI0 AND NOT DO1 AND DO11");
            var output = sketch.Definition.Configuration.Channels.Single(c => c.Name == "DO1");

            // Renaming DO1 to Lamp in the table returns true. It rewrites DO1 in the state's and
            // the compound state's signal values and in the condition text, and leaves DO11
            // unchanged.
            Assert.True(output.RowContent.SetValue(ColumnManager.NameColumn, "Lamp"));

            Assert.Equal("Lamp=True\nDO11=False", a.SignalValues);
            Assert.Equal("Lamp=False", cs.SignalValues);
            Assert.Equal("DI0 AND NOT Lamp AND DO11", condition.Text);
        }
    }
}
