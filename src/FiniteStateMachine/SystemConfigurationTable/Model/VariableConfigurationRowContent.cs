/*
 * Presents a variable channel as a table row, with its default value and RSI name columns mapped
 * to the variable's properties. Reading values is left entirely to the base row.
 */
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations;
using NationalInstruments.Controls.Tables.Model;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model
{
    public sealed class VariableConfigurationRowContent : BaseChannelRowContent<VariableChannel>
    {
        public VariableConfigurationRowContent(VariableChannel channelModel) : base(channelModel)
        {
            MapPropertyKey(VariableChannel.DefaultValuePropertySymbol, ColumnManager.VariableDefaultValueColumn);
            MapPropertyKey(VariableChannel.RsiNamePropertySymbol, ColumnManager.RsiNameColumn);
        }

        public override bool IsEditable(IDataColumn column)
        {
            // The default value cell is editable for every variable, bypassing the base row's
            // rules, while the RSI name cell follows the base row.
            if (column.Equals(ColumnManager.VariableDefaultValueColumn))
            {
                return true;
            }

            return base.IsEditable(column);
        }
    }
}
