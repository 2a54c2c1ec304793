/*
 * A user LED node treated as an I/O channel: it adds only copying and visitor routing to its base.
 * Copies pass through the copy constructor, so the alias name, configuration and channel number
 * carry over.
 */
using NationalInstruments.Dfir;
using System.Threading.Tasks;

namespace NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler.Dfir
{
    /// <summary>
    /// A <see cref="IOChannelNode"/> to represent a User LED node.
    /// </summary>
    internal class UserLEDNode : IOChannelNode
    {
        public UserLEDNode(Node parentNode, string name, int channelNumber)
            : base(parentNode, name, channelNumber)
        {
        }

        public UserLEDNode(Node newParentNode, Node nodeToCopy, NodeCopyInfo copyInfo)
            : base(newParentNode, nodeToCopy, copyInfo)
        {
        }

        protected override Node CopyNodeInto(Node newParentNode, NodeCopyInfo copyInfo)
        {
            return new UserLEDNode(newParentNode, this, copyInfo);
        }

        public override async Task AcceptVisitorAsync(INodeVisitor visitor)
        {
            // A visitor that does not implement the channel-node visitor interface skips this
            // node, and the returned task completes without work.
            if (visitor is IChannelNodeVisitor channelNodeVisitor)
            {
                await channelNodeVisitor.VisitUserLEDNodeAsync(this);
            }
        }
    }
}
