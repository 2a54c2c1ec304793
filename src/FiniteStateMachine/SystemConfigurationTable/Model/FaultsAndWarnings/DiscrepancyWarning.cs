/*
 * Defines the discrepancy warning for a channel by supplying ChannelWarning with a fixed,
 * non-localized base name and the DiscrepancyWarning type value.
 */
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations.Warnings;
using NationalInstruments.Core;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.FaultsAndWarnings
{
    public class DiscrepancyWarning : ChannelWarning
    {
        /// <summary>
        /// Get the base name for this type of validation.  
        /// </summary>
        protected override string WarningName { get { return LocalizationHelpers.NotLocalized("DiscrepancyWarning"); } }

        /// <summary>
        /// Ties this class to the DiscrepancyWarning type value.
        /// </summary>
        protected override FaultOrWarningType FaultOrWarningType { get { return FaultOrWarningType.DiscrepancyWarning; } }
    }
}
