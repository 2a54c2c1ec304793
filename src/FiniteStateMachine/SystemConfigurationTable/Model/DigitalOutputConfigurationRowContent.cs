/*
 * Adds the output-only readback delay, flash period and default value columns to a digital row.
 * The inherited IO row supplies the default value choices and converts that cell's text to the
 * output default value enum.
 */
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model
{
    public sealed class DigitalOutputConfigurationRowContent : DigitalConfigurationRowContent
    {
        public DigitalOutputConfigurationRowContent(DigitalChannel channelModel) : base(channelModel)
        {
            MapPropertyKey(DigitalOutputChannel.ReadbackDelayPropertySymbol, ColumnManager.ReadbackDelayColumn);
            MapPropertyKey(DigitalOutputChannel.FlashPeriodPropertySymbol, ColumnManager.FlashPeriodColumn);
            MapPropertyKey(DigitalOutputChannel.DefaultValuePropertySymbol, ColumnManager.DigitalOutputDefaultValueColumn);
        }
    }
}
