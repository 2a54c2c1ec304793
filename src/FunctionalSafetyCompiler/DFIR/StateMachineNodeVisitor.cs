/*
 * Provides a base visitor that walks a state machine DFIR tree depth first, in the order nodes
 * appear in each diagram, and awaits each node before starting the next. Frames are entered
 * through their inner diagram. Every node reaches the visitor through its own AcceptVisitorAsync,
 * which calls back into one of the typed Visit methods here. Subclasses override those typed
 * methods. By default, frames are routed back into the walk, leaf nodes go to the base
 * VisitNodeAsync, and VisitNode itself does nothing.
 */
using System.Threading.Tasks;
using NationalInstruments.Dfir;
namespace NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler.Dfir
{
    /// <summary>
    /// Base visitor for State Machine frame.
    /// </summary>
    internal abstract class StateMachineNodeVisitor: NodeVisitor, IStateMachineNodeVisitor, IChannelNodeVisitor
    {
        protected override async Task VisitDfirRootAsync(DfirRoot dfirRoot)
        {
            // Only the block diagram is walked from the root.
            await dfirRoot.BlockDiagram.AcceptVisitorAsync(this);
        }

        protected override async Task VisitDiagramAsync(Diagram diagram)
        {
            foreach (var node in diagram.Nodes)
            {
                await node.AcceptVisitorAsync(this);
            }
        }

        protected override async Task VisitFrameAsync(Frame frame)
        {
            // The inner diagram is visited before the base frame handling. Every node inside a
            // frame, including nested compound states, is therefore seen before
            // base.VisitFrameAsync runs.
            await VisitDiagramAsync(frame.Diagram);
            await base.VisitFrameAsync(frame);
        }

        protected override void VisitNode(Node node)
        {
            return;
        }

        public virtual async Task VisitStateMachineFrameAsync(StateMachineFrame frame)
        {
            // Parallel and compound states both end up here, and this is what makes the walk
            // recurse into nested states.
            await VisitFrameAsync(frame);
        }

        public virtual async Task VisitStateNodeAsync(StateDfirNode stateNode)
        {
            await VisitNodeAsync(stateNode);
        }

        public virtual async Task VisitParallelStateMachineNodeAsync(ParallelStateMachineNode parallelStateNode)
        {
            await VisitStateMachineFrameAsync(parallelStateNode);
        }

        public virtual async Task VisitCompoundStateNodeAsync(CompoundStateNode compoundStateNode)
        {
            await VisitStateMachineFrameAsync(compoundStateNode);
        }

        public virtual async Task VisitProgramInfoNodeAsync(ProgramInfoNode programInfoNode)
        {
            await VisitNodeAsync(programInfoNode);
        }

        public virtual async Task VisitDigitalInputNodeAsync(DigitalInputNode node)
        {
            await VisitNodeAsync(node);
        }

        public virtual async Task VisitDigitalOutputNodeAsync(DigitalOutputNode node)
        {
            await VisitNodeAsync(node);
        }

        public virtual async Task VisitUserLEDNodeAsync(UserLEDNode node)
        {
            await VisitNodeAsync(node);
        }

        public virtual async Task VisitAnalogInputNodeAsync(AnalogInputNode node)
        {
            await VisitNodeAsync(node);
        }

        public virtual async Task VisitVariableNodeAsync(VariableNode node)
        {
            await VisitNodeAsync(node);
        }

        public virtual async Task VisitChannelFaultNodeAsync(ChannelFaultNode node)
        {
            await VisitNodeAsync(node);
        }
    }
}
