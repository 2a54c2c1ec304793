using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations.Faults;
using NationalInstruments.Core;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.FaultsAndWarnings
{
    /// <summary>
    /// A fault whose fail-safe flag lives on the channel's active configuration. Any configuration
    /// kind is accepted.
    /// </summary>
    public class DiscrepancyFault : ChannelFault
    {
        /// <summary>
        /// Get or set if this fault is fail safe.
        /// </summary>
        public override bool FailSafe
        {
            // Both accessors dereference Channel.ActiveConfiguration directly. A channel without
            // an active configuration will throw here.
            get { return Channel.ActiveConfiguration.DiscrepancyFailSafe; }
            set { Channel.ActiveConfiguration.DiscrepancyFailSafe = value;}
        }

        protected override string FaultName { get { return LocalizationHelpers.NotLocalized("DiscrepancyFault"); } }

        /// <summary>
        /// Get the fault type for the given fault CLASS
        /// </summary>
        protected override FaultOrWarningType FaultType { get { return FaultOrWarningType.Discrepancy; } }
    }
}
