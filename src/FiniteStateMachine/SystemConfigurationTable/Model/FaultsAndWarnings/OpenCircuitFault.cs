/*
 * Exposes the open-circuit fault's fail-safe flag by forwarding it to the channel's active
 * DigitalChannelConfiguration. The setting therefore belongs to that configuration and not to the
 * fault.
 */
using NationalInstruments.Core;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations.Faults;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.FaultsAndWarnings
{
    /// <summary>
    /// An open circuit fault with a configurable fail-safe setting.
    /// </summary>
    public class OpenCircuitFault : ChannelFault
    {
        /// <inheritdoc />
        public override bool FailSafe
        {
            // Reads false when the active configuration is absent or not digital.
            get => (Channel.ActiveConfiguration as Model.Configurations.DigitalChannelConfiguration)?.OpenCircuitFailSafe ?? false;
            set
            {
                // An absent or non-digital configuration makes the write a no-op, so the value is
                // lost rather than kept on the fault.
                var chanConfig = Channel.ActiveConfiguration as Model.Configurations.DigitalChannelConfiguration;
                if (chanConfig != null)
                {
                    chanConfig.OpenCircuitFailSafe = value;
                }
            }
        }

        /// <inheritdoc />
        protected override string FaultName => LocalizationHelpers.NotLocalized("OpenCircuitFault");

        /// <inheritdoc />
        protected override FaultOrWarningType FaultType => FaultOrWarningType.OpenCircuit;
    }
}
