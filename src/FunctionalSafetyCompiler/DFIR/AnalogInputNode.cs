/*
 * An analog input channel node that adds only copying and visitor routing to its base. A copy is
 * built through the copy constructor, so the base classes carry over the alias name, configuration
 * and channel number.
 */
using NationalInstruments.Dfir;
using System.Threading.Tasks;

namespace NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler.Dfir
{
    /// <summary>
    /// Represents AI channel node.
    /// </summary>
    internal class AnalogInputNode : IOChannelNode
    {
        public AnalogInputNode(Node parentNode, string name, int channelNumber) : base(parentNode, name, channelNumber)
        {
        }

        public AnalogInputNode(Node newParentNode, Node nodeToCopy, NodeCopyInfo copyInfo) :
            base(newParentNode, nodeToCopy, copyInfo)
        {
        }

        protected override Node CopyNodeInto(Node newParentNode, NodeCopyInfo copyInfo)
        {
            return new AnalogInputNode(newParentNode, this, copyInfo);
        }

        public override async Task AcceptVisitorAsync(INodeVisitor visitor)
        {
            // A visitor that does not implement the channel-node visitor interface skips this
            // node, and the returned task completes without any work.
            if (visitor is IChannelNodeVisitor channelNodeVisitor)
            {
                await channelNodeVisitor.VisitAnalogInputNodeAsync(this);
            }
        }
    }
}
