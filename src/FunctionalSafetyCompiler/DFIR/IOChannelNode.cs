/*
 * An abstract channel node that adds a fixed channel number to the named channel base and carries
 * that number into copies.
 */
using NationalInstruments.Dfir;

namespace NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler.Dfir
{
    /// <summary>
    /// Represents IO channel node.
    /// </summary>
    internal abstract class IOChannelNode : ChannelNode
    {
        protected IOChannelNode(Node parentNode, string name, int channelNumber) : base(parentNode, name)
        {
            ChannelNumber = channelNumber;
        }

        protected IOChannelNode(Node newParentNode, Node nodeToCopy, NodeCopyInfo copyInfo) :
            base(newParentNode, nodeToCopy, copyInfo)
        {
            // This is a direct cast, so copying from a node that is not an IOChannelNode throws
            // InvalidCastException.
            var node = (IOChannelNode)nodeToCopy;
            ChannelNumber = node.ChannelNumber;
        }

        public int ChannelNumber { get; }
   }
}
