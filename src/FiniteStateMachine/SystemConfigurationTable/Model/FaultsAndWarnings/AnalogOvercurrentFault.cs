/*
 * Gives the analog overcurrent fault a fail-safe flag that is not stored on the fault. It reads
 * and writes OverCurrentFailSafe on the channel's active AnalogChannelConfiguration, so the value
 * follows whichever configuration is active.
 */
using NationalInstruments.Core;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations.Faults;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.FaultsAndWarnings
{
    /// <summary>
    /// Represents an configurable over current fault.
    /// </summary>
    public class AnalogOvercurrentFault : ChannelFault
    {
        /// <inheritdoc />
        public override bool FailSafe
        {
            // If the active configuration is null or not analog, the cast gives null and the flag
            // reads as false.
            get => (Channel.ActiveConfiguration as Model.Configurations.AnalogChannelConfiguration)?.OverCurrentFailSafe ?? false;
            set
            {
                // With no analog configuration active, the write is dropped. Otherwise the
                // configuration's setter records it as a transaction change, but only if the value
                // differs.
                var chanConfig = Channel.ActiveConfiguration as Model.Configurations.AnalogChannelConfiguration;
                if (chanConfig != null)
                {
                    chanConfig.OverCurrentFailSafe = value;
                }
            }
        }

        /// <inheritdoc />
        protected override string FaultName => LocalizationHelpers.NotLocalized("OvercurrentFault");

        /// <inheritdoc />
        protected override FaultOrWarningType FaultType => FaultOrWarningType.AnalogOvercurrent;
    }
}
