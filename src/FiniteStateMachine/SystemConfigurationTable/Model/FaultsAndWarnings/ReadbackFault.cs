/*
 * Exposes the readback fault's fail-safe flag from the channel's active
 * DigitalChannelConfiguration. The fault keeps no copy, so switching the active configuration
 * changes what it reports.
 */
using NationalInstruments.Core;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations.Faults;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.FaultsAndWarnings
{
    /// <summary>
    /// A state feedback fault with a configurable fail-safe setting.
    /// </summary>
    public class ReadbackFault : ChannelFault
    {
        /// <inheritdoc />
        public override bool FailSafe
        {
            // Reads false when no digital configuration is active.
            get => (Channel.ActiveConfiguration as Model.Configurations.DigitalChannelConfiguration)?.ReadbackFailSafe ?? false;
            set
            {
                // Writes reach only a digital configuration. With any other active configuration,
                // or none, the value is discarded without error.
                var chanConfig = Channel.ActiveConfiguration as Model.Configurations.DigitalChannelConfiguration;
                if (chanConfig != null)
                {
                    chanConfig.ReadbackFailSafe = value;
                }
            }
        }

        /// <inheritdoc />
        protected override string FaultName => LocalizationHelpers.NotLocalized("ReadbackFault");

        /// <inheritdoc />
        protected override FaultOrWarningType FaultType => FaultOrWarningType.Readback;
    }
}
