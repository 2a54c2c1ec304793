/*
 * Adapts an analog IO channel to a configuration table row by pairing each analog property key
 * with its table column. The inherited IO row logic then shows and enables a column only when the
 * active configuration requires the mapped property.
 */
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations;
using NationalInstruments.CompactRio.FunctionalSafety.Resources;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model
{
    public sealed class AnalogIOConfigurationRowContent : IOConfigurationRowContent<AnalogChannel>
    {
        public AnalogIOConfigurationRowContent(AnalogChannel channelModel) : base(channelModel)
        {
            MapPropertyKey(AnalogChannel.LowLowThresholdPropertySymbol, ColumnManager.LowLowThresholdColumn);
            MapPropertyKey(AnalogChannel.LowThresholdPropertySymbol, ColumnManager.LowThresholdColumn);
            MapPropertyKey(AnalogChannel.HighThresholdPropertySymbol, ColumnManager.HighThresholdColumn);
            MapPropertyKey(AnalogChannel.HighHighThresholdPropertySymbol, ColumnManager.HighHighThresholdColumn);
            MapPropertyKey(AnalogChannel.DiscrepancyCurrentPropertySymbol, ColumnManager.DiscrepancyCurrentColumn);
            // The shared discrepancy-time key goes to the analog column here, while digital input
            // rows map the same key to the digital discrepancy-time column.
            MapPropertyKey(IOChannel.DiscrepancyTimePropertySymbol, ColumnManager.AnalogDiscrepancyTimeColumn);
            MapPropertyKey(AnalogChannel.HysteresisPropertySymbol, ColumnManager.Hysteresis);
        }
    }
}
