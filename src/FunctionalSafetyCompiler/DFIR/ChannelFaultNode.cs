/*
 * A DFIR node that holds one channel's fault or warning settings: the channel, the fault type,
 * whether the fault forces fail-safe, whether it recovers on its own, and a recovery time kept as
 * text. Each constructor fixes these settings once, since every property is get-only. The copy
 * constructor carries them into clones of the graph, and channel-node visitors read them through
 * AcceptVisitorAsync.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Threading.Tasks;
using static NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations.Faults.ChannelFault;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.FaultsAndWarnings;
using NationalInstruments.Dfir;

namespace NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler.Dfir
{
    internal class ChannelFaultNode : Node
    {
        public ChannelFaultNode(
            Node parentNode,
            IEnumerable<CodeDependency> codeDependencies,
            IEnumerable<SignatureDependency> signatureDependencies,
            IEnumerable<RunnableExistenceDependency> runnableExistenceDependencies,
            IEnumerable<ExistenceDependency> existenceDependencies)
                : base(parentNode, codeDependencies, signatureDependencies, runnableExistenceDependencies, existenceDependencies)
        {
        }

        public ChannelFaultNode(Node parentNode, string channel, FaultOrWarningType type, DigitalOvercurrentRecoveryType recoveryOption, int recoverTime) : base(parentNode)
        {
            Channel = channel;
            FaultOrWarningType = type;
            // The two enum values are compared by their names. Fail-safe recovery sets Failsafe
            // and clears RecoverOption, so this constructor never sets both flags.
            if (recoveryOption.ToString() ==  DigitalOvercurrentRecoveryType.FailSafe.ToString())
            {
                Failsafe = true;
                RecoverOption = false;
            }
            else
            {
                Failsafe = false;
                // RecoverOption is true only for auto-recover, so any option other than fail-safe
                // or auto-recover leaves both flags false.
                RecoverOption = recoveryOption.ToString() == DigitalOvercurrentRecoveryType.AutoRecover.ToString();
            }
            // The time is stored as invariant-culture text, so the string does not change with the
            // current culture. For example, 2500 becomes "2500".
            RecoverTime = recoverTime.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// For faults without a timed recovery: RecoverTime is empty and RecoverOption keeps its
        /// default of false.
        /// </summary>
        public ChannelFaultNode(Node parentNode, string channel, FaultOrWarningType type, bool failsafe) : base(parentNode)
        {
            Channel = channel;
            FaultOrWarningType = type;
            Failsafe = failsafe;
            RecoverTime = string.Empty;
        }

        /// <summary>
        /// Only the channel and type are set, so Failsafe and RecoverOption stay false and
        /// RecoverTime is empty.
        /// </summary>
        public ChannelFaultNode(Node parentNode, string channel, FaultOrWarningType type) : base(parentNode)
        {
            Channel = channel;
            FaultOrWarningType = type;
            RecoverTime = string.Empty;
        }

        public ChannelFaultNode(Node newParentNode, Node nodeToCopy, NodeCopyInfo copyInfo) : base(newParentNode, nodeToCopy, copyInfo)
        {
            // If the source is not a ChannelFaultNode, the clone gets defaults: an empty channel,
            // the Invalid type, both flags false and a null RecoverTime, which unlike Channel has
            // no empty-string fallback.
            var channelFaultNode = nodeToCopy as ChannelFaultNode;
            Channel = channelFaultNode?.Channel ?? string.Empty;
            FaultOrWarningType = channelFaultNode?.FaultOrWarningType ?? FaultOrWarningType.Invalid;
            Failsafe = channelFaultNode?.Failsafe ?? false;
            RecoverTime = channelFaultNode?.RecoverTime;
            RecoverOption = channelFaultNode?.RecoverOption ?? false;
        }

        /// <summary>
        /// Cloning goes through the copy constructor, so every setting carries over to the node
        /// under its new parent.
        /// </summary>
        protected override Node CopyNodeInto(Node newParentNode, NodeCopyInfo copyInfo)
        {
            return new ChannelFaultNode(newParentNode, this, copyInfo);
        }

        public string Channel { get; }

        public FaultOrWarningType FaultOrWarningType { get; }

        public bool Failsafe { get; }

        public string RecoverTime { get; }

        public bool RecoverOption { get; }

        public override async Task AcceptVisitorAsync(INodeVisitor visitor)
        {
            // Only visitors that implement the channel-node visitor interface see this node; for
            // any other visitor the task completes with nothing done.
            if (visitor is IChannelNodeVisitor channelNodeVisitor)
            {
                await channelNodeVisitor.VisitChannelFaultNodeAsync(this);
            }
        }

        [ExcludeFromCodeCoverage]
        public override bool IsYielding => throw new System.NotImplementedException();

        [ExcludeFromCodeCoverage]
        public override bool CausesRuntimeSideEffects => throw new System.NotImplementedException();

        [ExcludeFromCodeCoverage]
        public override bool CausesDfirRootInvariantSideEffects => throw new System.NotImplementedException();

        [ExcludeFromCodeCoverage]
        public override bool ReliesOnRuntimeState => throw new System.NotImplementedException();

        [ExcludeFromCodeCoverage]
        public override bool ReliesOnDfirRootInvariantState => throw new System.NotImplementedException();
    }
}
