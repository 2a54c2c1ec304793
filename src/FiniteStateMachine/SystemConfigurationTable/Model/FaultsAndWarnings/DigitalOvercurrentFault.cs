/*
 * Ties a digital overcurrent fault to the channel's active DigitalChannelConfiguration. Recovery
 * type and recovery time are read from and written to that configuration, and the fail-safe flag
 * is derived from the recovery type instead of being set directly. The parameters the fault asks
 * for depend on the current recovery type.
 */
using NationalInstruments.Core;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations.Faults;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.FaultsAndWarnings
{
    /// <summary>
    /// Represents a digital over current fault.
    /// </summary>
    public class DigitalOvercurrentFault : ChannelFault
    {
        /// <inheritdoc/>
        protected override string FaultName => LocalizationHelpers.NotLocalized("OvercurrentFault");

        /// <inheritdoc/>
        protected override FaultOrWarningType FaultType => FaultOrWarningType.DigitalOvercurrent;

        /// <inheritdoc />
        public override System.Collections.Generic.IEnumerable<DynamicProperties.PropertySymbol> RequiredParameters
        {
            get
            {
                // Recovery time is requested only for auto-recover. For example, NoRecover or
                // FailSafe yield a one-item list holding just the type symbol.
                if (OvercurrentRecoveryType == DigitalOvercurrentRecoveryType.AutoRecover)
                {
                    return new System.Collections.Generic.List<DynamicProperties.PropertySymbol>
                    {
                        OvercurrentRecoveryTypePropertySymbol,
                        OvercurrentRecoveryTimePropertySymbol
                    };
                }

                return new System.Collections.Generic.List<DynamicProperties.PropertySymbol>
                {
                    OvercurrentRecoveryTypePropertySymbol
                };
            }
        }

        /// <summary>Creates a new instance of the <see cref="DigitalOvercurrentFault" /> class.</summary>
        public DigitalOvercurrentFault()
        {
        }

        /// <inheritdoc />
        public override ChannelFault.DigitalOvercurrentRecoveryType OvercurrentRecoveryType
        {
            // Without an active digital configuration the type reads as NoRecover, so
            // RequiredParameters then returns only the type symbol.
            get => (Channel.ActiveConfiguration as Model.Configurations.DigitalChannelConfiguration)?.OverCurrentRecover ??
                   ChannelFault.DigitalOvercurrentRecoveryType.NoRecover;
            set
            {
                // The set is ignored when the active configuration is absent or not digital.
                var channelConfiguration = Channel.ActiveConfiguration as Model.Configurations.DigitalChannelConfiguration;
                if (channelConfiguration != null)
                {
                    channelConfiguration.OverCurrentRecover = value;
                }
            }
        }

        /// <inheritdoc />
        public override int OvercurrentRecoveryTime
        {
            // Falls back to 3 when no digital configuration is active, and the setter below
            // discards writes in that case.
            get => (Channel.ActiveConfiguration as Model.Configurations.DigitalChannelConfiguration)?.OverCurrentRecoverTime ?? 3;
            set
            {
                var channelConfiguration = Channel.ActiveConfiguration as Model.Configurations.DigitalChannelConfiguration;
                if (channelConfiguration != null)
                {
                    channelConfiguration.OverCurrentRecoverTime = value;
                }
            }
        }

        /// <inheritdoc />
        public override bool FailSafe
        {
            // No setter is overridden here. Fail-safe is true only when the recovery type equals
            // FailSafe, and a missing digital configuration compares null with FailSafe, which
            // gives false.
            get
            {
                return (Channel.ActiveConfiguration as Model.Configurations.DigitalChannelConfiguration)?.OverCurrentRecover ==
                       ChannelFault.DigitalOvercurrentRecoveryType.FailSafe;
            }
        }
    }
}
