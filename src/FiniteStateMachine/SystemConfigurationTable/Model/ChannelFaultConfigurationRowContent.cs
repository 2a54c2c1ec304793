/*
 * Presents one fault of a channel as a table row, with the fault name as a read-only cell and the
 * fail-safe or overcurrent recovery cells editable depending on the fault kind. IsEditable decides
 * which columns accept input. GetValue blanks any column not backed by the fault's required
 * parameters and turns the recovery enum into localized text. SetValue checks IsEditable first and
 * turns that text back into the enum before delegating to the base row.
 */
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations.Faults;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.FaultsAndWarnings;
using NationalInstruments.CompactRio.FunctionalSafety.Resources;
using NationalInstruments.Controls.Tables.Model;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model
{
    public sealed class ChannelFaultConfigurationRowContent : BaseChannelRowContent<ChannelFault>
    {
        public ChannelFaultConfigurationRowContent(ChannelFault fault) : base(fault)
        {
            MapPropertyKey(ChannelFault.FaultNamePropertySymbol, ColumnManager.NameColumn);
            MapPropertyKey(ChannelFault.FailsafePropertySymbol, ColumnManager.FailSafeColumn);
            MapPropertyKey(ChannelFault.OvercurrentRecoveryTypePropertySymbol, ColumnManager.OvercurrentRecoveryTypeColumn);
            MapPropertyKey(ChannelFault.OvercurrentRecoveryTimePropertySymbol, ColumnManager.OvercurrentRecoveryTimeColumn);
        }

        /// <summary>
        /// The channel that owns this fault, read from the fault model.
        /// </summary>
        public IOChannel OwningChannel => ChannelModel.Channel;

        /// <summary>
        /// Taking both checks together: for a DigitalOvercurrentFault the fail-safe cell is locked
        /// and the recovery type and time cells are editable. For any other fault the fail-safe
        /// cell is editable and both recovery cells are locked. The name cell is locked for every
        /// fault, and all other columns are left to the base row.
        /// </summary>
        public override bool IsEditable(IDataColumn column)
        {
            if (column.Equals(ColumnManager.NameColumn)
                || (ChannelModel is DigitalOvercurrentFault && column.Equals(ColumnManager.FailSafeColumn))
                || !(ChannelModel is DigitalOvercurrentFault) && (column.Equals(ColumnManager.OvercurrentRecoveryTypeColumn) || column.Equals(ColumnManager.OvercurrentRecoveryTimeColumn)))
            {
                return false;
            }

            // Only cases not rejected above reach here, so the recovery time clause can only be
            // true for an overcurrent fault even though it does not test the fault type.
            if (column.Equals(ColumnManager.FailSafeColumn)
                || ChannelModel is DigitalOvercurrentFault && column.Equals(ColumnManager.OvercurrentRecoveryTypeColumn) || column.Equals(ColumnManager.OvercurrentRecoveryTimeColumn))
            {
                return true;
            }

            return base.IsEditable(column);
        }

        public override IEnumerable<string> AvailableValues(IDataColumn column)
        {
            // These three entries are the same strings that GetValue produces and SetValue accepts
            // for this column.
            if (column == ColumnManager.OvercurrentRecoveryTypeColumn)
            {
                return new List<string>
                {
                    LocalizedStrings.FaultRecoveryConfiguration_FailSafe,
                    LocalizedStrings.FaultRecoveryConfiguration_AutoRecover,
                    LocalizedStrings.FaultRecoveryConfiguration_NoRecover
                };
            }

            return base.AvailableValues(column);
        }

        public override object GetValue(IDataColumn column)
        {
            if (column == ColumnManager.NameColumn || column == ColumnManager.HardwareNameColumn || column == ColumnManager.ChannelTypeColumn)
            {
                return base.GetValue(column);
            }

            // The required parameters come from the fault itself rather than from an active
            // configuration, and a column counts only if one of those properties maps to it.
            var columnHasModelProperty = ChannelModel.RequiredParameters.Select(property =>
            {
                PropertyKeyToColumnMap.TryGetValue(property, out var col);
                return col;
            })

                .Where(e => e != null)
                .Contains(column);

            if (columnHasModelProperty)
            {
                if (column == ColumnManager.OvercurrentRecoveryTypeColumn)
                {
                    // A stored value that is not one of these recovery types becomes null, hits
                    // the default case and is returned raw by the base GetValue below.
                    switch (base.GetValue(column) as ChannelFault.DigitalOvercurrentRecoveryType?)
                    {
                        case ChannelFault.DigitalOvercurrentRecoveryType.FailSafe:
                            return LocalizedStrings.FaultRecoveryConfiguration_FailSafe;
                        case ChannelFault.DigitalOvercurrentRecoveryType.AutoRecover:
                            return LocalizedStrings.FaultRecoveryConfiguration_AutoRecover;
                        case ChannelFault.DigitalOvercurrentRecoveryType.NoRecover:
                            return LocalizedStrings.FaultRecoveryConfiguration_NoRecover;
                        default:
                            break;
                    }
                }
                return base.GetValue(column);
            }
            // Columns with no required property behind them show an empty cell.
            return null;
        }

        public override bool SetValue(IDataColumn column, object newValue)
        {
            // Rejecting non-editable columns here also keeps the name column from being written.
            if (!IsEditable(column))
            {
                return false;
            }

            if (column == ColumnManager.OvercurrentRecoveryTypeColumn)
            {
                // A value that matches no recovery option text is passed to the base SetValue as it is.
                var target = newValue as string;
                if (LocalizedStrings.FaultRecoveryConfiguration_FailSafe.Equals(target))
                {
                    return base.SetValue(column, ChannelFault.DigitalOvercurrentRecoveryType.FailSafe);
                }
                else if (LocalizedStrings.FaultRecoveryConfiguration_AutoRecover.Equals(target))
                {
                    return base.SetValue(column, ChannelFault.DigitalOvercurrentRecoveryType.AutoRecover);
                }
                else if (LocalizedStrings.FaultRecoveryConfiguration_NoRecover.Equals(target))
                {
                    return base.SetValue(column, ChannelFault.DigitalOvercurrentRecoveryType.NoRecover);
                }
            }
            return base.SetValue(column, newValue);
        }
    }
}
