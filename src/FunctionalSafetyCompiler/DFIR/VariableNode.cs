/*
 * Represents a named, numbered variable as a DFIR node that reports no side effects and no
 * reliance on runtime or root state. It dispatches itself only to channel node visitors, through
 * VisitVariableNodeAsync.
 */
using NationalInstruments.Dfir;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler.Dfir
{
    public class VariableNode : Node
    {
        public string Name { get; }
        public int Number { get; }

        /// <summary>
        /// This constructor sets neither Name nor Number, so they stay null and 0.
        /// </summary>
        public VariableNode(Node parentNode, IEnumerable<CodeDependency> codeDependencies, IEnumerable<SignatureDependency> signatureDependencies, IEnumerable<RunnableExistenceDependency> runnableExistenceDependencies, IEnumerable<ExistenceDependency> existenceDependencies) :
            base(parentNode, codeDependencies, signatureDependencies, runnableExistenceDependencies, existenceDependencies)
        {
        }
        public VariableNode(Node parentNode, string name, int number) :
            base(parentNode)
        {
            Name = name;
            Number = number;
        }

        public VariableNode(Node newParentNode, Node nodeToCopy, NodeCopyInfo copyInfo) :
            base(newParentNode, nodeToCopy, copyInfo)
        {
            // When nodeToCopy is not a VariableNode, the base copy still runs, but Name and Number
            // keep their defaults of null and 0.
            var node = nodeToCopy as VariableNode;
            if (node != null)
            {
                Name = node.Name;
                Number = node.Number;
            }
        }

        protected override Node CopyNodeInto(Node newParentNode, NodeCopyInfo copyInfo)
        {
            return new VariableNode(newParentNode, this, copyInfo);
        }
        public override async Task AcceptVisitorAsync(INodeVisitor visitor)
        {
            // Visitors that lack IChannelNodeVisitor skip this node entirely.
            // StateMachineNodeVisitor implements it, so its walk reaches here.
            IChannelNodeVisitor channelNodeVisitor = visitor as IChannelNodeVisitor;

            if (channelNodeVisitor != null)
            {
                await channelNodeVisitor.VisitVariableNodeAsync(this);
            }
        }

        #region INode Implementation
        /// <summary>
        /// All five effect flags are false: the node reports no side effects, no yielding and no
        /// reliance on runtime or root state.
        /// </summary>
        public override bool IsYielding
        {
            get
            {
                return false;
            }
        }

        public override bool CausesRuntimeSideEffects
        {
            get
            {
                return false;
            }
        }

        public override bool CausesDfirRootInvariantSideEffects
        {
            get
            {
                return false;
            }
        }

        public override bool ReliesOnRuntimeState
        {
            get { return false; }
        }

        public override bool ReliesOnDfirRootInvariantState
        {
            get { return false; }
        }
        #endregion
    }
}
