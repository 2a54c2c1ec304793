/*
 * Implements the table row behavior shared by every IO channel: offering choice lists, converting
 * between stored enum or bool values and localized cell text, and deciding which cells are shown
 * and editable. GetValue and IsEditable both consult the required parameters of the channel's
 * active configuration. Changing the configuration through the IO configuration column therefore
 * changes which cells display values and accept input. SetValue checks IsEditable first, then
 * converts choice text back to model values before passing them to the base row. The configuration
 * cell alone bypasses the base row and calls SetConfiguration on the channel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations.Faults;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations.Warnings;
using NationalInstruments.CompactRio.FunctionalSafety.Resources;
using NationalInstruments.Controls.Tables.Model;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model
{
    public class IOConfigurationRowContent<T> : BaseChannelRowContent<T> where T : IOChannel
    {
        /// <summary>
        /// Hardware name and IO configuration are mapped for every IO row, and GetValue returns
        /// both without checking the required parameters.
        /// </summary>
        public IOConfigurationRowContent(T channelModel) : base(channelModel)
        {
            MapPropertyKey(IOChannel.HardwareNamePropertySymbol, ColumnManager.HardwareNameColumn);
            MapPropertyKey(IOChannel.ConfigurationPropertySymbol, ColumnManager.IOConfigColumn);
        }

        /// <summary>
        /// Returns fixed localized choices for the choice columns; all other columns defer to the
        /// base row.
        /// </summary>
        public override IEnumerable<string> AvailableValues(IDataColumn column)
        {
            if (column == ColumnManager.IOConfigColumn)
            {
                // Configurations are listed in ascending Weight order and shown by their ToString
                // text, which is also the text SetValue matches. For weights 3, 1 and 2, the
                // weight-1 configuration is listed first.
                return ChannelModel.PossibleConfigurations.OrderBy(c => c.Weight).Select(configuration => configuration.ToString());
            }
            else if (column == ColumnManager.TrueValueColumn)
            {
                return new List<string>
                {
                    LocalizedStrings.ActiveLow,
                    LocalizedStrings.ActiveHigh
                };
            }
            else if (column == ColumnManager.LoadColumn)
            {
                return new List<string>
                {
                    LocalizedStrings.Loading_VeryLight,
                    LocalizedStrings.Loading_Light,
                    LocalizedStrings.Loading_Medium,
                    LocalizedStrings.Loading_Heavy
                };
            }
            else if (column == ColumnManager.DigitalOutputDefaultValueColumn && ChannelModel is UserLEDChannel)
            {
                return new List<string>
                {
                    LocalizedStrings.DefaultValue_False,
                    LocalizedStrings.DefaultValue_True,
                    LocalizedStrings.DefaultValue_Flash
                };
            }
            else if (column == ColumnManager.DigitalOutputDefaultValueColumn)
            {
                return new List<string>
                {
                    LocalizedStrings.DefaultValue_False,
                    LocalizedStrings.DefaultValue_True,
                    LocalizedStrings.DefaultValue_Passthrough,
                    LocalizedStrings.DefaultValue_Flash
                };
            }

            return base.AvailableValues(column);
        }

        /// <summary>
        /// Each branch that converts text returns the base row's result, so a false from the base
        /// row still reaches the caller.
        /// </summary>
        public override bool SetValue(IDataColumn column, object newValue)
        {
            if (!IsEditable(column))
            {
                return false;
            }

            if (column == ColumnManager.IOConfigColumn)
            {
                // The cell text is matched against each configuration's ToString text. A value
                // that matches none makes First throw InvalidOperationException, and a non-string
                // value fails the cast.
                var target = ChannelModel.PossibleConfigurations.First(config => config.ToString().Equals((string)newValue));
                ChannelModel.SetConfiguration(target);
                return true;
            }
            else if (column == ColumnManager.TrueValueColumn)
            {
                // Only the exact ActiveHigh text stores true; any other text, including ActiveLow,
                // stores false.
                var target = (newValue as string).Equals(LocalizedStrings.ActiveHigh);
                return base.SetValue(column, target);
            }
            else if (column == ColumnManager.LoadColumn)
            {
                // A value that matches none of the load strings falls through to the generic
                // SetValue below as it is.
                var newLoadValue = newValue as string;
                // Each localized load text maps to one LoadOptions value, mirroring the list built
                // in AvailableValues.
                if (LocalizedStrings.Loading_Heavy.Equals(newLoadValue))
                {
                    return base.SetValue(column, DigitalChannel.LoadOptions.Heavy);
                }
                else if (LocalizedStrings.Loading_Medium.Equals(newLoadValue))
                {
                    return base.SetValue(column, DigitalChannel.LoadOptions.Medium);
                }
                else if (LocalizedStrings.Loading_Light.Equals(newLoadValue))
                {
                    return base.SetValue(column, DigitalChannel.LoadOptions.Light);
                }
                else if (LocalizedStrings.Loading_VeryLight.Equals(newLoadValue))
                {
                    return base.SetValue(column, DigitalChannel.LoadOptions.VeryLight);
                }
            }
            else if (column == ColumnManager.DigitalOutputDefaultValueColumn)
            {
                // As with load, a value that matches no default-value string is passed through
                // unchanged.
                var newDefaultValue = newValue as string;
                if (LocalizedStrings.DefaultValue_False.Equals(newDefaultValue))
                {
                    return base.SetValue(column, DigitalOutputChannel.DigitalOutputDefaultValue.False);
                }
                else if (LocalizedStrings.DefaultValue_True.Equals(newDefaultValue))
                {
                    return base.SetValue(column, DigitalOutputChannel.DigitalOutputDefaultValue.True);
                }
                else if (LocalizedStrings.DefaultValue_Passthrough.Equals(newDefaultValue))
                {
                    return base.SetValue(column, DigitalOutputChannel.DigitalOutputDefaultValue.Passthrough);
                }
                else if (LocalizedStrings.DefaultValue_Flash.Equals(newDefaultValue))
                {
                    return base.SetValue(column, DigitalOutputChannel.DigitalOutputDefaultValue.Flash);
                }
            }
            else if (column == ColumnManager.ComplementaryColumn && newValue is string)
            {
                // Converting string to bool
                return base.SetValue(column, bool.Parse((string)newValue));
            }

            return base.SetValue(column, newValue);
        }

        public override object GetValue(IDataColumn column)
        {
            // These identity and configuration columns are returned as stored, even when the
            // active configuration does not require their properties.
            if (column == ColumnManager.NameColumn || column == ColumnManager.HardwareNameColumn || column == ColumnManager.ChannelTypeColumn || column == ColumnManager.IOConfigColumn)
            {
                return base.GetValue(column);
            }

            var columnHasModelProperty = ChannelModel.ActiveConfiguration.RequiredParameters(ChannelModel)
                // convert the channel property keys to a UI column
                .Select(property =>
                {
                    PropertyKeyToColumnMap.TryGetValue(property, out var col);
                    return col;
                })
                // filter out null values.  Not all model properties need to have a corresponding column
                .Where(e => e != null)
                // If the target column is included in the list of columns mapped to a used model property, then the column is enabled
                .Contains(column);

            // Reached only for columns whose mapped property the active configuration requires;
            // all others fall to the null return below.
            if (columnHasModelProperty)
            {
                if (column == ColumnManager.TrueValueColumn)
                {
                    // A stored value that is null or not a bool counts as false, so such a cell
                    // reads as ActiveLow.
                    return (base.GetValue(column) as bool?) ?? false ? LocalizedStrings.ActiveHigh : LocalizedStrings.ActiveLow;
                }
                else if (column == ColumnManager.LoadColumn)
                {
                    if (base.GetValue(column) is DigitalChannel.LoadOptions loadValue)
                    {
                        switch (loadValue)
                        {
                            case DigitalChannel.LoadOptions.Medium:
                                return LocalizedStrings.Loading_Medium;
                            case DigitalChannel.LoadOptions.Light:
                                return LocalizedStrings.Loading_Light;
                            case DigitalChannel.LoadOptions.Heavy:
                                return LocalizedStrings.Loading_Heavy;
                            default:
                                break;
                        }
                    }

                    // VeryLight has no case above, and its text is also shown when the stored
                    // value is not a LoadOptions or is an unlisted option.
                    return LocalizedStrings.Loading_VeryLight;
                }
                else if (column == ColumnManager.DigitalOutputDefaultValueColumn)
                {
                    // A stored value that matches no case falls out of this branch and is returned
                    // raw by the base GetValue below.
                    if (base.GetValue(column) is DigitalOutputChannel.DigitalOutputDefaultValue defaultValue)
                    {
                        switch (defaultValue)
                        {
                            case DigitalOutputChannel.DigitalOutputDefaultValue.False:
                                return LocalizedStrings.DefaultValue_False;
                            case DigitalOutputChannel.DigitalOutputDefaultValue.True:
                                return LocalizedStrings.DefaultValue_True;
                            case DigitalOutputChannel.DigitalOutputDefaultValue.Passthrough:
                                return LocalizedStrings.DefaultValue_Passthrough;
                            case DigitalOutputChannel.DigitalOutputDefaultValue.Flash:
                                return LocalizedStrings.DefaultValue_Flash;
                            default:
                                break;
                        }
                    }
                }

                return base.GetValue(column);
            }

            // Variables will reach this spot
            return null;
        }

        public override bool IsEditable(IDataColumn column)
        {
            // For example, three possible configurations with ReservedBy null give an editable
            // cell, while a single configuration, or any reserving owner, locks it.
            if (column == ColumnManager.IOConfigColumn)
            {
                // If the IO channel is not reserved, and we have more than 1 possible configuration, enable the IO Configuration column 
                return (ChannelModel.ReservedBy == null) && (ChannelModel.PossibleConfigurations.Count() > 1);
            }
            else
            {
                // Variables are enabled by this else if block
                ColumnToPropertyKeyMap.TryGetValue(column, out var channelProperty);
                if (null != channelProperty)
                {
                    if (ChannelModel.ActiveConfiguration.RequiredParameters(ChannelModel).Contains(channelProperty))
                    {
                        // A required property alone is not enough: the column must also be numeric
                        // or one of the listed choice and flag columns, otherwise the base row
                        // decides.
                        if (column.IsNumericType() || (column == ColumnManager.TrueValueColumn) || (column == ColumnManager.ComplementaryColumn)
                            || (column == ColumnManager.LoadColumn) || (column == ColumnManager.DigitalOutputDefaultValueColumn) || (column == ColumnManager.VariableDefaultValueColumn))
                        {
                            return true;
                        }
                    }
                }

                // The base row decides for every column the rules above did not enable.
                return base.IsEditable(column);
            }
        }
    }
}
