/*
 * Shared base for digital input and output rows, mapping the common digital properties (test pulse
 * timing, true value, debounce filter and load) onto their table columns. The inherited IO row
 * converts the true value and load cells between stored values and localized text.
 */
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations.Faults;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations.Warnings;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model
{
    public class DigitalConfigurationRowContent : IOConfigurationRowContent<DigitalChannel>
    {
        public DigitalConfigurationRowContent(DigitalChannel channelModel) : base(channelModel)
        {
            MapPropertyKey(DigitalChannel.TestPulseWidthPropertySymbol, ColumnManager.TestPulseWidthColumn);
            MapPropertyKey(DigitalChannel.TestPulsePeriodPropertySymbol, ColumnManager.TestPulsePeriodColumn);
            // The true value key is declared on FunctionalSafetyConfigurable rather than on
            // DigitalChannel.
            MapPropertyKey(FunctionalSafetyConfigurable.TrueValuePropertySymbol, ColumnManager.TrueValueColumn);
            MapPropertyKey(DigitalChannel.DebounceFilterPropertySymbol, ColumnManager.DebounceFilterColumn);
            MapPropertyKey(DigitalChannel.LoadPropertySymbol, ColumnManager.LoadColumn);
        }
    }
}
