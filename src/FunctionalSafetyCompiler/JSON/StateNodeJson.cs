using NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler.Dfir;
using NationalInstruments.Core;
using NationalInstruments.Dfir;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler.JSON
{
    [DataContract]
    internal class StateNodeJson
    {
        public StateNodeJson()
        {
        }

        /// <summary>
        /// Builds a leaf state from a DFIR state node: each connected output becomes a transition
        /// to the first transitionable sink, and entry actions come from the node's action list.
        /// </summary>
        public StateNodeJson(StateDfirNode node)
        {
            Name = node.Name;
            SubStates = new List<StateNodeJson>();
            Transitions = new List<TransitionJson>();
            Actions = new List<ActionJson>();

            node.OutputTerminals
                .Where(terminal => terminal.IsConnected)
                .ForEach(terminal =>
                {
                    var sinks = Terminal.GetSinkTerminalsThroughAllTunnels(terminal);
                    if (sinks.Any())
                    {
                        // Only the first transitionable sink is used; further sinks on the same
                        // terminal are ignored.
                        var nextState = sinks.Select(s => s.ParentNode).OfType<ITransitionable>().First();
                        var conditionInfo = node.GetTransitionInfo(nextState);
                        // A target with no recorded transition info produces no transition entry.
                        if (conditionInfo != null)
                        {
                            var transition = new TransitionJson(nextState.GetStatePath(), conditionInfo.Condition, conditionInfo.Priority);
                            Transitions.Add(transition);
                        }
                    }
                    else
                    {
                        // A connected terminal with no sinks after following tunnels only asserts;
                        // no transition is written for it.
                        Log.Assert(1215840485u, false, "Transition onto a diagram is not yet supported in json compiler");

                        Log.Assert(3602342018u, false, "Recursive sub-diagrams are not yet supported in json compiler");
                    }
                });

            // Sort the transitions based on their priority order.
            Transitions.Sort((t1, t2) => t1.Priority.CompareTo(t2.Priority));

            // Add variable actions if any
            Initialize(node);
        }

        /// <summary>
        /// Builds a state from a frame. InitialState is written only when the diagram holds
        /// sub-state nodes, so a frame with none omits "initial_state" from the JSON.
        /// </summary>
        public StateNodeJson(StateMachineFrame frame)
        {
            Name = ((IStateNode)frame).Name;
            InitialState = frame.Diagram.Nodes.OfType<ISubStateNode>().Any() ? frame.InitialState?.Name : null;
            Actions = new List<ActionJson>();
            SubStates = new List<StateNodeJson>();
            Transitions = new List<TransitionJson>();

            // Actions that failed to parse carry empty Signal and Value and are skipped here.
            foreach(var action in frame.ActionList.Select(action => new ActionJson(action)).Where(actionJson => !string.IsNullOrEmpty(actionJson.Signal) && !string.IsNullOrEmpty(actionJson.Value)))
            {
                Actions.Add(action);
            }
        }

        /// <summary>
        /// A compound state gets its transitions from output-direction border terminals rather than
        /// from its own output terminals; these are sorted by priority, as in the leaf constructor.
        /// </summary>
        public StateNodeJson(CompoundStateNode node)
            : this(node as StateMachineFrame)
        {
            foreach (CompoundStateTerminalNode terminalNode in node.CompoundStateTerminalNodes.ToList().Where(t => t.Direction == Direction.Output))
            {
                var sinks = Terminal.GetSinkTerminalsThroughAllTunnels(terminalNode.OutputTerminals.First());
                if (sinks.Any())
                {
                    var nextState = sinks.Select(s => s.ParentNode).OfType<ITransitionable>().First();
                    var conditionInfo = terminalNode.GetTransitionInfo(nextState);
                    if (conditionInfo != null)
                    {
                        var transition = new TransitionJson(nextState.GetStatePath(), conditionInfo.Condition, conditionInfo.Priority);
                        Transitions.Add(transition);
                    }
                }
            }

            Transitions.Sort((t1, t2) => t1.Priority.CompareTo(t2.Priority));
        }

        /// <summary>
        /// Keeps only actions whose text parsed into a non-empty signal and value.
        /// </summary>
        private void Initialize(ISubStateNode node)
        {
            foreach (ActionJson action in node.ActionList.Select(action => new ActionJson(action)))
            {
                if (!string.IsNullOrEmpty(action.Signal) && !string.IsNullOrEmpty(action.Value))
                {
                    Actions.Add(action);
                }
            }
        }

        /// <summary>
        ///     Gets or sets the name of the state
        /// </summary>
        [DataMember(Name = "name", Order = 1)]
        public string Name { get; set; }

        /// <summary>
        ///     Gets or sets the initial substate to enter if this state is a compound state with more than one substate
        /// </summary>
        [DataMember(Name = "initial_state", Order = 2, EmitDefaultValue = false)]
        public string InitialState { get; set; }

        /// <summary>
        ///     Gets or sets the list of actions that will be executed when the state is entered.
        /// </summary>
        [DataMember(Name = "actions", Order = 3)]
        public List<ActionJson> Actions { get; set; }

        /// <summary>
        ///     Gets or sets the list of sub-states expressed as StateNodeJson
        ///     If this state has no sub-states the list should be empty
        /// </summary>
        [DataMember(Name = "substates", Order = 4)]
        public List<StateNodeJson> SubStates { get; set; }

        /// <summary>
        ///     Gets or sets the list of transitions from this state.
        ///     If there are no transitions from this state the list should be empty
        /// </summary>
        [DataMember(Name = "transitions", Order = 5)]
        public List<TransitionJson> Transitions { get; set; }
    }

    /// <summary>
    /// Priority is not a data member, so it orders transitions in memory but never reaches the
    /// JSON; the list order carries it.
    /// </summary>
    [DataContract]
    internal class TransitionJson
    {
        public TransitionJson()
        {
        }

        public TransitionJson(string nextState, string expression, int priority)
        {
            this.Expression = expression;
            this.NextState = nextState;
            this.Priority = priority;
        }

        /// <summary>
        /// Gets or sets the Expression.
        /// </summary>
        [DataMember(Name = "expression")]
        public string Expression { get; set; }

        /// <summary>
        /// Gets or sets the name of the next state.
        /// </summary>
        [DataMember(Name = "next_state")]
        public string NextState { get; set; }

        /// <summary>
        /// Gets or sets the priority of this transition relative to transitions from the same state..
        /// </summary>
        internal int Priority { get; set; }
    }

    [DataContract]
    internal class ActionJson
    {
        /// <summary>
        /// Parses "signal=value". Any text without exactly one '=' or with a blank side, such as
        /// "a=b=c" or "a=", yields empty Signal and Value so callers can filter it out.
        /// </summary>
        public ActionJson(string action)
        {
            var actionArray = action.Split('=');
            if (actionArray.Length != 2 || actionArray.Any(string.IsNullOrWhiteSpace))
            {
                Signal = string.Empty;
                Value = string.Empty;
                return;
            }

            Signal = actionArray[0].Trim();
            Value = actionArray[1].Trim();
        }

        /// <summary>
        /// Gets or sets the Signal name.
        /// </summary>
        [DataMember(Name = "signal", Order = 1)]
        public string Signal { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        [DataMember(Name = "value", Order = 2)]
        public string Value { get; set; }
    }
}
