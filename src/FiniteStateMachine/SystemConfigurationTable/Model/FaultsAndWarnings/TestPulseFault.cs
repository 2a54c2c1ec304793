/*
 * Defines the test-pulse fault for a channel. Its fail-safe flag lives on the channel's active
 * configuration, but only when that configuration is a DigitalChannelConfiguration.
 */
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations.Faults;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations.Warnings;
using NationalInstruments.Core;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.FaultsAndWarnings
{
    public class TestPulseFault : ChannelFault
    {
        /// <summary>
        /// Get or set if this fault is fail safe.
        /// </summary>
        public override bool FailSafe
        {
            // For any other configuration type the cast yields null, and the getter reports false.
            get { return (Channel.ActiveConfiguration as DigitalChannelConfiguration)?.TestPulseFailSafe ?? false; }
            set
            {
                // On a non-digital configuration the value is dropped without error, so setting
                // true and then reading gives false.
                var config = Channel.ActiveConfiguration as DigitalChannelConfiguration;
                if (config != null)
                {
                    config.TestPulseFailSafe = value;
                }
            }
        }

        protected override string FaultName { get { return LocalizationHelpers.NotLocalized("TestPulseFault"); } }

        /// <summary>
        /// Get the fault type for the given fault CLASS
        /// </summary>
        protected override FaultOrWarningType FaultType { get { return FaultOrWarningType.TestPulse; } }
    }
}
