/*
 * An abstract DFIR node base for named channels. It holds the alias name given at creation and a
 * JSON configuration that can be assigned after construction. Its copy constructor passes both on
 * to the clone.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reflection.Emit;
using System.Runtime.Serialization;
using NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler.JSON;
using NationalInstruments.Core;
using NationalInstruments.Dfir;

namespace NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler.Dfir
{
    [DataContract]
    internal abstract class ChannelNode : Node
    {
        protected ChannelNode(Node parentNode, string name) : base(parentNode)
        {
            AliasName = name;
        }
        protected ChannelNode(Node newParentNode, Node nodeToCopy, NodeCopyInfo copyInfo) : base(newParentNode, nodeToCopy, copyInfo)
        {
            // This is a direct cast, so copying from a node that is not a ChannelNode throws
            // InvalidCastException before any property is set.
            var node = (ChannelNode)nodeToCopy;
            AliasName = node.AliasName;
            Configuration = node.Configuration;
        }

        public string AliasName { get; }

        /// <summary>
        /// Unlike AliasName, this can be set after construction; the constructor that takes a name
        /// does not set it.
        /// </summary>
        public ConfigurationJson Configuration { get; set; }

        [ExcludeFromCodeCoverage]
        public override bool IsYielding => throw new System.NotImplementedException();

        [ExcludeFromCodeCoverage]
        public override bool CausesRuntimeSideEffects => throw new System.NotImplementedException();

        [ExcludeFromCodeCoverage]
        public override bool CausesDfirRootInvariantSideEffects => throw new System.NotImplementedException();

        [ExcludeFromCodeCoverage]
        public override bool ReliesOnRuntimeState => throw new System.NotImplementedException();

        public override bool ReliesOnDfirRootInvariantState => throw new System.NotImplementedException();
    }
}
