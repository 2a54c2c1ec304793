/*
 * Adds the input-only columns to a digital row: discrepancy time, mapped to the digital rather
 * than the analog column, and the complementary flag, whose text the inherited SetValue parses
 * into a bool.
 */
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model
{
    public sealed class DigitalInputConfigurationRowContent : DigitalConfigurationRowContent
    {
        public DigitalInputConfigurationRowContent(DigitalInputChannel channelModel) : base(channelModel)
        {
            MapPropertyKey(IOChannel.DiscrepancyTimePropertySymbol, ColumnManager.DigitalDiscrepancyTimeColumn);
            MapPropertyKey(DigitalInputChannel.ComplementaryPropertySymbol, ColumnManager.ComplementaryColumn);
        }
    }
}
