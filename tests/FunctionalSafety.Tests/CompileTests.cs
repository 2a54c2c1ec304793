/*
 * Compiles state machine documents through the plug-in host into a program JSON and checks what
 * gets written, which messages land on which elements, the compile status and the build number.
 * Each test instance makes a unique temp directory, creates a document and opens it at Doc.fsp
 * there; Dispose deletes the directory recursively. The helpers build states, compound states,
 * tunnels and transitions through StateMachineSketch. Wire either connects two terminals or places
 * a one-ended transition by hand, then attaches a condition comment. Tunnels are settled with
 * ConfigureTunnels once both their sides are wired, before compiling.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FunctionalSafety.Host;
using NationalInstruments.CompactRio.FunctionalSafety.Common;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Compiler.Transforms;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model;
using NationalInstruments.Compiler;
using NationalInstruments.Core;
using NationalInstruments.SourceModel;
using Newtonsoft.Json.Linq;
using Xunit;
using Direction = NationalInstruments.SourceModel.Direction;

namespace FunctionalSafety.Tests
{
    /// <summary>Compiling a document to the program JSON, as the host's compile verb joins the plug-in.</summary>
    public sealed class CompileTests : IDisposable
    {
        /// <summary>
        /// One host per test instance creates, opens, saves and compiles the document and resolves
        /// message texts.
        /// </summary>
        private readonly PluginHost _host = new PluginHost();
        /// <summary>
        /// The GUID in the name keeps repeated or parallel runs from sharing a directory.
        /// </summary>
        private readonly string _directory = Path.Combine(Path.GetTempPath(), "fs-compile-" + Guid.NewGuid().ToString("N"));
        private FiniteStateMachineDefinition _definition;

        public CompileTests()
        {
            Directory.CreateDirectory(_directory);
            _definition = (FiniteStateMachineDefinition)_host.CreateDocument();
            // The document is opened at Doc.fsp in the test directory, and the compiles below
            // write Doc.json next to it under the name Doc.
            _host.Open(_definition, Path.Combine(_directory, "Doc.fsp"));
        }

        /// <summary>
        /// Recursive, so Doc.json, saved files and the out folder written by the compile verb test
        /// are removed as well.
        /// </summary>
        public void Dispose() => Directory.Delete(_directory, true);

        [Fact]
        public async Task CompileWritesTheProgramJson()
        {
            _definition.SetModuleType(SafetyModuleType.NI9351);
            var configuration = _definition.Configuration;
            StateMachineSketch.Use(configuration.DigitalInputChannels.First(), "BasicDigitalInputConfiguration");
            StateMachineSketch.Use(configuration.AnalogChannels.First(), "SingleAnalogInputConfiguration");
            configuration.AddVariable();
            var diagram = _definition.RootDiagrams.First();
            // Idle is added first, and the JSON check below expects it as the machine's initial
            // state.
            var idle = AddState(diagram, "Idle", "DO0 = False");
            var active = StateMachineSketch.AddCompoundState(diagram, "Active");
            var fault = AddState(diagram, "Fault", string.Empty);
            var heating = AddState(active.NestedDiagram, "Heating", "DO0 = True\nVar0 = 1");
            var enter = StateMachineSketch.AddTunnel(active);
            // The outer segment into the entering tunnel has no condition, and the inner segment
            // to Heating carries DI0.
            Wire(diagram, Out(idle, 1), enter.PrimaryOuterTerminal, null);
            Wire(active.NestedDiagram, enter.PrimaryInnerTerminals.First(), In(heating, 1), "DI0");
            // Configured after both sides are wired; the JSON then lists Idle's transition as DI0
            // -> /Active/Heating, with the condition taken from the inner segment.
            ConfigureTunnels(enter);
            Wire(diagram, Out(idle, 2), In(fault, 1), "AI0 > 5");
            var stop = StateMachineSketch.AddTunnel(active);
            // Leaving tunnels carry their condition on the outer segment; stop and trip are
            // configured together once both are wired.
            Wire(diagram, stop.PrimaryOuterTerminal, In(idle, 2), "!DI0");
            var trip = StateMachineSketch.AddTunnel(active);
            Wire(diagram, trip.PrimaryOuterTerminal, In(fault, 2), "AI0 > 9");
            ConfigureTunnels(stop, trip);
            // Runs after the tunnels are settled and before priorities are set on Active's
            // transitions.
            active.UpdateTransitions();
            // Priority 1 puts the transitions to Fault first: the JSON lists AI0 > 5 before DI0
            // for Idle and AI0 > 9 before !DI0 for Active.
            idle.SetTransitionPriority(fault, 1);
            active.SetTransitionPriority(fault, 1);
            // Marking the second root diagram in use adds State Machine 2 to the JSON.
            _definition.RootDiagrams.ElementAt(1).InUse = true;

            var outcome = await _host.CompileAsync(_definition, _directory, "Doc");

            // The joined message keys become the failure text, showing which checks failed.
            Assert.True(outcome.Succeeded, string.Join("; ", outcome.Messages.Select(m => m.Message.Descriptor.MessageKey)));
            var program = JObject.Parse(File.ReadAllText(Path.Combine(_directory, "Doc.json")));
            Assert.Equal("9351", (string)program["module_type"]);
            Assert.Equal(_definition.DocumentGUID.ToString("B"), (string)program["program_info"]["guid"]);
            Assert.Equal("61us", (string)program["program_info"]["fault_latch_time"]);
            Assert.Equal("basic", (string)program["digital_inputs"][0]["config_type"]);
            Assert.Equal("single1oo1", (string)program["analog_inputs"][0]["config_type"]);
            // The variables array holds 24 entries and its second alias is Var1, although this
            // test adds only one variable.
            Assert.Equal(24, ((JArray)program["variables"]).Count);
            Assert.Equal("Var1", (string)program["variables"][1]["alias_name"]);
            Assert.Equal(new[] { "State Machine 1", "State Machine 2" }, program["state_machines"].Select(m => (string)m["name"]));
            var machine = program["state_machines"][0];
            Assert.Equal("Idle", (string)machine["initial_state"]);
            // Transitions formats each one as expression -> next_state, with next states given as
            // full paths from the machine root.
            Assert.Equal(new[] { "AI0 > 5 -> /Fault", "DI0 -> /Active/Heating" }, Transitions(machine["substates"][0]));
            var compound = machine["substates"][1];
            Assert.Equal("Heating", (string)compound["initial_state"]);
            // The state's SignalValues lines become separate actions, each split into signal and
            // value.
            Assert.Equal(new[] { "DO0=True", "Var0=1" }, compound["substates"][0]["actions"].Select(a => (string)a["signal"] + "=" + (string)a["value"]));
            Assert.Equal(new[] { "AI0 > 9 -> /Fault", "!DI0 -> /Idle" }, Transitions(compound));
        }

        [Fact]
        public async Task WithoutTheJsonSymbolNothingIsWritten()
        {
            AddState(_definition.RootDiagrams.First(), "Idle", string.Empty);
            // Two tables: an empty one, and one with GenerateCompilerJson False alongside
            // RunSmeeCompiler True.
            foreach (var symbols in new[] { new Symbol[0], new[] { new Symbol("GenerateCompilerJson", "False"), new Symbol("RunSmeeCompiler", "True") } })
            {
                var outcome = await _host.CompileAsync(_definition, _directory, "Doc", new SymbolTable(symbols));

                Assert.True(outcome.Succeeded);
                // Unlike the three-argument CompileAsync, which writes Doc.json in the other
                // tests, both tables succeed and leave the directory with no files at all.
                Assert.Empty(Directory.GetFiles(_directory));
            }
        }

        [Fact]
        public async Task TransitionChecksPutTheirMessageOnTheTransition()
        {
            var diagram = _definition.RootDiagrams.First();
            var a = AddState(diagram, "A", string.Empty);
            var b = AddState(diagram, "B", string.Empty);
            // Two transitions from A to B through different terminal pairs count as duplicates,
            // and each gets the duplicate-source error.
            var twice1 = Wire(diagram, Out(a, 1), In(b, 1), null);
            var twice2 = Wire(diagram, Out(a, 2), In(b, 2), null);
            // Only a source end, so it draws the invalid-destination error; the next one has only
            // a destination and draws the no-source error.
            var dangling = Wire(diagram, Out(a, 3), null, null);
            var sourceless = Wire(diagram, null, In(b, 3), null);

            var c = StateMachineSketch.AddCompoundState(diagram, "C");
            var inner = AddState(c.NestedDiagram, "Inner", string.Empty);
            var blind = StateMachineSketch.AddTunnel(c);
            // Inside C, a transition from Inner into a tunnel whose outer side is never wired
            // draws the inside-tunnel error.
            var intoBlind = WireByHand(c.NestedDiagram, Out(inner, 1), blind.PrimaryInnerTerminals.First());
            ConfigureTunnels(blind);
            var enter = StateMachineSketch.AddTunnel(c);
            // A condition on the outer segment of an entering transition is misplaced; entering
            // conditions belong on the inner segment, as in the first test.
            var commented = Wire(diagram, Out(b, 1), enter.PrimaryOuterTerminal, "misplaced");
            Wire(c.NestedDiagram, enter.PrimaryInnerTerminals.First(), In(inner, 1), null);
            ConfigureTunnels(enter);

            var d = StateMachineSketch.AddCompoundState(diagram, "D");
            var loopIn = StateMachineSketch.AddTunnel(d);
            var loopOut = StateMachineSketch.AddTunnel(d);
            // Directions are set by hand so loopOut leaves D and loopIn enters it; the outer and
            // inner wires then join them into a ring with no state, which draws the cycle error.
            loopIn.PrimaryOuterTerminal.Direction = Direction.Output;
            loopIn.PrimaryInnerTerminals.First().Direction = Direction.Input;
            loopOut.PrimaryOuterTerminal.Direction = Direction.Input;
            loopOut.PrimaryInnerTerminals.First().Direction = Direction.Output;
            var loop = WireByHand(diagram, loopOut.PrimaryOuterTerminal, loopIn.PrimaryOuterTerminal);
            WireByHand(d.NestedDiagram, loopIn.PrimaryInnerTerminals.First(), loopOut.PrimaryInnerTerminals.First());

            var outcome = await _host.CompileAsync(_definition, _directory, "Doc");

            Assert.False(outcome.Succeeded);
            // A failed compile also records CompileFailed on the document itself.
            Assert.Equal(SafetyCompileStatus.CompileFailed, _definition.CompileStatus);
            var expected = new (Transition, NationalInstruments.Dfir.DfirMessage)[]
            {
                (twice1, NodeUserMessages.DuplicateSourceStateError),
                (twice2, NodeUserMessages.DuplicateSourceStateError),
                (dangling, NodeUserMessages.InvalidDestinationStateError),
                (sourceless, NodeUserMessages.NoSourceStateError),
                (intoBlind, NodeUserMessages.InsideTunnelError),
                (commented, NodeUserMessages.MisplacedConditionError),
                (loop, NodeUserMessages.TransitionCycleError),
            };
            foreach (var (transition, message) in expected)
            {
                // Messages are matched by element, so each check must attach its message to the
                // transition rather than the document; Contains allows other messages on the same
                // transition.
                var landed = outcome.Messages.Where(m => m.Element == transition).Select(m => m.Message.Descriptor).ToList();
                Assert.Contains(message.Descriptor, landed);
                // The host resolves each descriptor to a text that differs from its bare key.
                Assert.NotEqual(message.Descriptor.MessageKey, _host.MessageText(message.Descriptor));
            }
        }

        [Fact]
        public async Task StateActionsAreCheckedUnlessTheBuildSpecSkipsIt()
        {
            // The second action line, DO1, has no value, and that is what the action check
            // rejects.
            var state = AddState(_definition.RootDiagrams.First(), "Idle", "DO0 = True\nDO1");

            var checkedOutcome = await _host.CompileAsync(_definition, _directory, "Doc");
            // SkipSemanticAnalysisSymbol skips the action check; GenerateCompilerJson True is
            // passed too, since an explicit table without it writes nothing.
            var skippedOutcome = await _host.CompileAsync(_definition, _directory, "Doc", new SymbolTable(new[] { new Symbol("SkipSemanticAnalysisSymbol", "True"), new Symbol("GenerateCompilerJson", "True") }));

            Assert.False(checkedOutcome.Succeeded);
            // Exactly one message, attached to the state and carrying the state-action descriptor.
            var message = Assert.Single(checkedOutcome.Messages);
            Assert.Same(state, message.Element);
            Assert.Equal(NodeUserMessages.StateActionError.Descriptor, message.Message.Descriptor);
            Assert.True(skippedOutcome.Succeeded);
            Assert.Empty(skippedOutcome.Messages);
        }

        [Fact]
        public async Task BuildNumberGrowsOncePerSetOfEdits()
        {
            var state = AddState(_definition.RootDiagrams.First(), "Idle", string.Empty);
            // CompileNotStarted until the document is compiled for the first time.
            Assert.Equal(SafetyCompileStatus.CompileNotStarted, _definition.CompileStatus);
            await _host.CompileAsync(_definition, _directory, "Doc");
            // The first compile of the unedited document leaves the build number at 0.
            Assert.Equal(0, _definition.BuildNumber);

            Edit(() => state.SignalValues = "DO0");
            // A failed compile after an edit does not raise the build number.
            Assert.False((await _host.CompileAsync(_definition, _directory, "Doc")).Succeeded);
            Assert.Equal(SafetyCompileStatus.CompileFailed, _definition.CompileStatus);
            Edit(() => state.SignalValues = "DO0 = True");
            Assert.True((await _host.CompileAsync(_definition, _directory, "Doc")).Succeeded);

            Assert.Equal(SafetyCompileStatus.CompileSucceeded, _definition.CompileStatus);
            // The fixing edit and a successful compile raise it to 1, and the JSON's
            // program_info.build_number carries the same value.
            Assert.Equal(1, _definition.BuildNumber);
            Assert.Equal(1, (int)JObject.Parse(File.ReadAllText(Path.Combine(_directory, "Doc.json")))["program_info"]["build_number"]);
            _host.Save(_definition, Path.Combine(_directory, "Doc.fsp"));
            await _host.CompileAsync(_definition, _directory, "Doc");
            // Saving and compiling again with no edit in between keeps it at 1.
            Assert.Equal(1, _definition.BuildNumber);
        }

        [Fact]
        public async Task ReadOnlyOutputFileFailsTheCompile()
        {
            AddState(_definition.RootDiagrams.First(), "Idle", string.Empty);
            var json = Path.Combine(_directory, "Doc.json");
            File.WriteAllText(json, "{}");
            // A read-only Doc.json is left unchanged, and the compile fails with a single
            // OutputFileReadOnly message on the document.
            File.SetAttributes(json, FileAttributes.ReadOnly);

            var outcome = await _host.CompileAsync(_definition, _directory, "Doc");

            Assert.False(outcome.Succeeded);
            Assert.Equal("{}", File.ReadAllText(json));
            var message = Assert.Single(outcome.Messages);
            Assert.Equal(FiniteStateMachineCommonErrorMessage.OutputFileReadOnly, message.Message.Descriptor);
            Assert.Same(_definition, message.Element);
        }

        [Fact]
        public async Task CompileVerbWritesTheJsonAndRefusesAMissingFile()
        {
            AddState(_definition.RootDiagrams.First(), "Idle", "DO0 = True");
            var path = Path.Combine(_directory, "Verb.fsp");
            _host.Save(_definition, path);
            var output = Path.Combine(_directory, "out");

            // Program.Main runs the compile verb on a saved file; it returns 0 and writes
            // Verb.json, named after the input, into an out folder that was not created
            // beforehand.
            Assert.Equal(0, await Program.Main(new[] { "compile", path, output }));
            Assert.Contains("\"name\": \"Idle\"", File.ReadAllText(Path.Combine(output, "Verb.json")));
            // A missing input file makes the verb return 1.
            Assert.Equal(1, await Program.Main(new[] { "compile", Path.Combine(_directory, "Missing.fsp"), output }));
        }

        private static IEnumerable<string> Transitions(JToken state) =>
            state["transitions"].Select(t => (string)t["expression"] + " -> " + (string)t["next_state"]);

        private static State AddState(Diagram diagram, string name, string actions)
        {
            var state = StateMachineSketch.AddState(diagram, name);
            state.SignalValues = actions;
            return state;
        }

        /// <summary>
        /// States' terminals are looked up by name: o1, o2 and so on for outgoing ends and i1, i2
        /// and so on for incoming ends.
        /// </summary>
        private static Terminal Out(Node state, int number) => StateMachineSketch.T(state, "o" + number);

        private static Terminal In(Node state, int number) => StateMachineSketch.T(state, "i" + number);

        private void ConfigureTunnels(params BorderNode[] tunnels) => _definition.TransitionBehavior.ConfigureTunnels(tunnels);

        /// <summary>A transition drawn between two terminals as the editor's wiring tool does, or, with an end missing, placed on the diagram and joined to the end it has.</summary>
        private Transition Wire(Diagram diagram, Terminal from, Terminal to, string condition)
        {
            Transition transition;
            if (from != null && to != null)
            {
                // Connect joins the terminals the way the wiring tool does, and its result is cast
                // to Transition.
                transition = (Transition)WiringHelpers.Connect(from, to);
            }
            else
            {
                transition = WireByHand(diagram, from ?? to);
            }

            if (condition != null)
            {
                // The condition is a TransitionCondition comment attached to the first segment, or
                // to no segment when the transition has none.
                transition.CreateComment<TransitionCondition>(transition.Segments.FirstOrDefault(), new SMPoint(0, 0)).Text = condition;
            }

            return transition;
        }

        private Transition WireByHand(Diagram diagram, params Terminal[] ends) => StateMachineSketch.WireByHand(_definition, diagram, ends);

        /// <summary>
        /// Wraps a change in a committed transaction, as the editor applies edits; the build number
        /// test makes its changes between compiles this way.
        /// </summary>
        private void Edit(Action change)
        {
            using (var transaction = _definition.TransactionManager.BeginTransaction("edit"))
            {
                change();
                transaction.Commit();
            }
        }
    }
}
