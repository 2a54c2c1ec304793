using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using FunctionalSafety.Host;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model;
using NationalInstruments.SourceModel;

namespace FunctionalSafety.Tests
{
    /// <summary>A new document's first state machine, with the states, compound states and transitions a test draws on it.</summary>
    internal sealed class StateMachineSketch
    {
        public StateMachineSketch()
        {
            Host = new PluginHost();
            Definition = (FiniteStateMachineDefinition)Host.CreateDocument();
            Root = Definition.RootDiagrams.First();
        }

        public PluginHost Host { get; }

        public FiniteStateMachineDefinition Definition { get; }

        public FiniteStateMachineRootDiagram Root { get; }

        public static State AddState(Diagram diagram, string name, float left = 0, float top = 0)
        {
            var state = State.Create(ElementCreateInfo.ForNew);
            diagram.AddContent(state);
            state.Name = name;
            state.Bounds = new NationalInstruments.Core.SMRect(left, top, state.Width, state.Height);
            return state;
        }

        public static CompoundState AddCompoundState(Diagram diagram, string name)
        {
            var compoundState = CompoundState.Create(ElementCreateInfo.ForNew);
            diagram.AddContent(compoundState);
            compoundState.Name = name;
            return compoundState;
        }

        /// <summary>A tunnel on the compound state's border, as the editor's "add tunnel" command makes it.</summary>
        public static BorderNode AddTunnel(CompoundState compoundState) =>
            compoundState.MakeDefaultBorderNode((Diagram)compoundState.Owner, compoundState.NestedDiagram, null, null);

        public static Terminal T(Node node, string identifier) => node.Terminals.First(t => t.TerminalIdentifier == identifier);

        /// <summary>Draws a transition from a state's output (o1..o6) to another's input (i1..i6).</summary>
        public static Transition Wire(Terminal from, Terminal to) => (Transition)WiringHelpers.Connect(from, to);

        public static Transition Wire(State from, State to, int n = 1) => Wire(T(from, "o" + n), T(to, "i" + n));

        /// <summary>A transition placed on the diagram by the definition's wiring behaviour and joined to the given ends by hand.</summary>
        public static Transition WireByHand(FiniteStateMachineDefinition definition, Diagram diagram, params Terminal[] ends)
        {
            var transition = (Transition)definition.TransitionBehavior.CreateWire();
            diagram.AddContent(transition);
            foreach (var end in ends)
            {
                transition.ConnectTerminal(end);
            }

            return transition;
        }

        /// <summary>Chooses a channel's configuration by its class name.</summary>
        public static void Use(IOChannel channel, string configuration) =>
            channel.SetConfiguration(channel.PossibleConfigurations.Single(c => c.GetType().Name == configuration));

        public static TransitionCondition Condition(Transition transition, string text)
        {
            var condition = transition.CreateComment<TransitionCondition>(transition.Segments.FirstOrDefault(), default);
            condition.Text = text;
            return condition;
        }

        public static TransitionPriority[] Labels(Diagram diagram, Transition transition) =>
            diagram.Components.OfType<TransitionPriority>().Where(p => p.AttachedTo == transition).ToArray();

        public static string Names(IState state) => string.Join(",", state.DestinationStates.Select(s => s.Name));

        /// <summary>Compiles the document as the host does and returns the program JSON's first state machine.</summary>
        public (CompileOutcome Outcome, JsonElement? Machine) Compile()
        {
            var directory = Path.Combine(Path.GetTempPath(), "fs-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            Host.Open(Definition, Path.Combine(directory, "sm.fsp"));
            var outcome = Host.CompileAsync(Definition, directory, "sm").GetAwaiter().GetResult();
            var json = Path.Combine(directory, "sm.json");
            return (outcome, File.Exists(json) ? JsonDocument.Parse(File.ReadAllText(json)).RootElement.GetProperty("state_machines")[0] : (JsonElement?)null);
        }

        /// <summary>The transitions of the state at a path of names in the program JSON, as "next_state expression" in order.</summary>
        public static string[] JsonTransitions(JsonElement machine, params string[] path)
        {
            var state = machine;
            foreach (var name in path)
            {
                state = state.GetProperty("substates").EnumerateArray().First(s => s.GetProperty("name").GetString() == name);
            }

            return state.GetProperty("transitions").EnumerateArray()
                .Select(t => (t.GetProperty("next_state").GetString() + " " + t.GetProperty("expression").GetString()).Trim()).ToArray();
        }
    }
}
