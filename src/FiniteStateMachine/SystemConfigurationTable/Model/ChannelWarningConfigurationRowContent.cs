/*
 * Presents one warning of a channel as a table row that shows only its name, hardware name and
 * channel type, with every other column left empty.
 */
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations.Faults;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations.Warnings;
using NationalInstruments.Controls.Tables.Model;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model
{
    public sealed class ChannelWarningConfigurationRowContent : BaseChannelRowContent<ChannelWarning>
    {
        public ChannelWarningConfigurationRowContent(ChannelWarning warning) : base(warning)
        {
            MapPropertyKey(ChannelWarning.WarningNamePropertySymbol, ColumnManager.NameColumn);
        }

        /// <summary>
        /// The channel that owns this warning, read from the warning model.
        /// </summary>
        public IOChannel OwningChannel => ChannelModel.Channel;

        /// <summary>
        /// The warning name is never editable, as a fault's is not.
        /// </summary>
        public override bool IsEditable(IDataColumn column) => !column.Equals(ColumnManager.NameColumn) && base.IsEditable(column);

        /// <summary>
        /// Unlike fault rows, no property-to-column check is made: the three identity columns come
        /// from the base row, and any other column returns null whatever the warning holds.
        /// </summary>
        public override object GetValue(IDataColumn column)
        {
            if (column == ColumnManager.NameColumn || column == ColumnManager.HardwareNameColumn || column == ColumnManager.ChannelTypeColumn)
            {
                return base.GetValue(column);
            }
            return null;
        }
    }
}
