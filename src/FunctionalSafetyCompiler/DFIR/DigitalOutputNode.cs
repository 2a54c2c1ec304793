/*
 * A digital output channel node that adds only copying and visitor routing to its base. A copy is
 * built through the copy constructor, so the alias name, configuration and channel number carry
 * over from the base classes.
 */
using NationalInstruments.Core;
using NationalInstruments.Dfir;
using System.Threading.Tasks;

namespace NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler.Dfir
{
    /// <summary>
    /// Represents DO channel node.
    /// </summary>
    internal class DigitalOutputNode : IOChannelNode
    {
        public DigitalOutputNode(Node parentNode, string name, int channelNumber) : base(parentNode, name, channelNumber)
        {

        }
        public DigitalOutputNode(Node newParentNode, Node nodeToCopy, NodeCopyInfo copyInfo) :
            base(newParentNode, nodeToCopy, copyInfo)
        {
        }

        protected override Node CopyNodeInto(Node newParentNode, NodeCopyInfo copyInfo)
        {
            return new DigitalOutputNode(newParentNode, this, copyInfo);
        }

        public override async Task AcceptVisitorAsync(INodeVisitor visitor)
        {
            // A visitor without the channel-node visitor interface skips this node, and the task
            // completes with nothing done.
            if (visitor is IChannelNodeVisitor channelNodeVisitor)
            {
                await channelNodeVisitor.VisitDigitalOutputNodeAsync(this);
            }
        }
    }
}
