using System.Collections.Generic;
using System.IO;
using System.Linq;
using NationalInstruments.Compiler;
using NationalInstruments.CompactRio.FunctionalSafety.Common;
using NationalInstruments.CompactRio.FunctionalSafety.Common.SourceModel;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Compiler;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Envoys;
using NationalInstruments.SourceModel.Persistence;
using NationalInstruments.VI.SourceModel;
using Direction = NationalInstruments.SourceModel.Direction;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel
{
    /// <summary>
    /// Registered as the wiring behavior for models of the FiniteStateMachineDefinition type in
    /// this namespace, so state machine diagrams get transition wiring in place of ordinary data
    /// wiring.
    /// </summary>
    [ExportEnvoyServiceFactory(typeof(IWiringBehavior))]
    [BindsToModelDefinitionType("FiniteStateMachineDefinition", FunctionalSafetyNamespaceSchema.ParsableNamespaceName)]
    public class FiniteStateMachineTransitionBehaviorFactory : EnvoyServiceFactory
    {
        protected override EnvoyService CreateService()
        {
            return Host.CreateInstance<FiniteStateMachineTransitionBehavior>();
        }
    }

    /// <summary>
    /// The specialized wiring strategy for wires in the state machine.
    /// The state machine contains only one wire type.
    /// </summary>
    public class FiniteStateMachineTransitionBehavior : VirtualInstrumentWiringBehavior
    {
        #region IWiringBehavior implementation

        /// <summary>
        /// Creates a new wire.
        /// </summary>
        /// <remarks>Can be called during RootDiagram construction before any children are available.</remarks>
        /// <returns>A new wire.</returns>
        public override Wire CreateWire()
        {
            // Every wire on a state machine diagram is a transition, which is why no other wire
            // type is ever returned.
            return Transition.Create(ElementCreateInfo.ForNew);
        }

        /// <summary>
        /// Settles tunnel directions by backward propagation: all terminals start as InOut, and
        /// each pass resolves the ones whose opposite primary terminal is known or whose wire can
        /// only be an input.
        /// </summary>
        public override void ConfigureTunnels(IEnumerable<BorderNode> tunnels)
        {
            Queue<BorderNode> borderNodesToBackwardTraverse = new Queue<BorderNode>(tunnels);
            // Resetting every terminal to InOut first means directions left over from an earlier
            // layout never survive into this pass.
            borderNodesToBackwardTraverse.ForEach(tunnel =>
                tunnel.Terminals.ForEach(terminal => terminal.Direction = Direction.InOut));

            // The nodes requeued in a row with no terminal resolved; once every queued node is one
            // of them, a whole round changed nothing and the rest stay InOut.
            int unchangedRequeues = 0;
            while (borderNodesToBackwardTraverse.Count > unchangedRequeues)
            {
                BorderNode borderNodeBeingTraversed = borderNodesToBackwardTraverse.Dequeue();
                int unresolvedTerminals = borderNodeBeingTraversed.Terminals.Count(t => t.Direction == Direction.InOut);

                // Only unresolved terminals are examined; terminals already set to Input or Output
                // are left alone.
                borderNodeBeingTraversed.BorderNodeTerminals.Where(t => t.Direction == Direction.InOut).ForEach(borderTerminal =>
                {
                    BorderNodeTerminal borderNodeTerminal = borderNodeBeingTraversed.GetOppositePrimaryTerminals(borderTerminal).FirstOrDefault();
                    if (borderNodeTerminal != null && borderNodeTerminal.Direction == Direction.InOut)
                    {
                        // Check if there is just a wire adjacent to the border node. In which case we need
                        // to treat the wire as an input. This is to prevent 2 wires from back propogating towards
                        // each other.
                        Wire wire = borderTerminal.ConnectedWire;
                        // A missing wire, a wire that already has output terminals, or a wire with
                        // a single terminal counts as feeding the border node. Two unresolved
                        // wires therefore cannot both propagate backward toward each other.
                        if (wire == null || wire.OutputTerminals.Any() || wire.Terminals.HasExactly(1))
                        {
                            borderTerminal.Direction = Direction.Input;
                            borderNodeBeingTraversed.GetOppositePrimaryTerminals(borderTerminal).
                                ForEach(borderTerm => borderTerm.Direction = Direction.Output);
                        }
                    }
                    else if (borderNodeTerminal != null && borderNodeTerminal.Direction != Direction.InOut)
                    {
                        // On back propgation if any terminal is not unknown then all it's connected wires will be the opposite direction.
                        borderTerminal.Direction = borderNodeTerminal.Direction == Direction.Output
                            ? Direction.Input
                            : Direction.Output;
                    }
                });

                if (borderNodeBeingTraversed.Terminals.Count(t => t.Direction == Direction.InOut) < unresolvedTerminals)
                    unchangedRequeues = 0;
                else if (borderNodeBeingTraversed.Terminals.Any(t => t.Connected && t.Direction == Direction.InOut))
                    unchangedRequeues++;

                // A node goes back on the queue while any connected terminal is still InOut, so it
                // is retried after its neighbours resolve. Unconnected InOut terminals do not keep
                // a node queued.
                if (borderNodeBeingTraversed.Terminals.Any(t => t.Connected && t.Direction == Direction.InOut))
                    borderNodesToBackwardTraverse.Enqueue(borderNodeBeingTraversed);
            }
        }

        /// <summary>
        /// Transitions may branch and may cross diagram boundaries, unlike the single-wire
        /// restriction on wire type.
        /// </summary>
        public override bool SupportsSegmentBranching => true;
        public override bool AllowsInterDiagramWiring => true;
        #endregion
    }
}
