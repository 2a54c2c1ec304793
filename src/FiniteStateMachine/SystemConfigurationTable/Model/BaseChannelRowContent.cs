using System.Collections.Generic;
using NationalInstruments.Controls.Tables.Model;
using NationalInstruments.DynamicProperties;
using NationalInstruments.SourceModel;
using Math = System.Math;
using NationalInstruments.CompactRio.FunctionalSafety.Resources;
using NationalInstruments.CompactRio.FunctionalSafety.Common;
using System;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model
{
    /// <summary>
    ///     The model object used by the DataTable for displaying information on the SCT.
    /// </summary>
    public class BaseChannelRowContent<T> : RowContent where T : FunctionalSafetyConfigurable
    {
        /// <summary>
        ///     Constructor for the BaseChannelRowContent.
        /// </summary>
        /// <param name="channelModel"></param>
        public BaseChannelRowContent(T channelModel)
        {
            ChannelModel = channelModel;

            PropertyKeyToColumnMap = new Dictionary<PropertySymbol, IDataColumn>();
            ColumnToPropertyKeyMap = new Dictionary<IDataColumn, PropertySymbol>();
            // Every row maps at least the name and channel type; derived rows add their own
            // columns with MapPropertyKey.
            MapPropertyKey(FunctionalSafetyConfigurable.NamePropertySymbol, ColumnManager.NameColumn);
            MapPropertyKey(FunctionalSafetyConfigurable.ChannelTypePropertySymbol, ColumnManager.ChannelTypeColumn);
        }

        /// <summary>
        /// The property type to column type map.
        /// </summary>
        protected Dictionary<PropertySymbol, IDataColumn> PropertyKeyToColumnMap { get; private set; }

        /// <summary>
        /// The column to property type map.
        /// </summary>
        protected Dictionary<IDataColumn, PropertySymbol> ColumnToPropertyKeyMap { get; private set; }

        /// <summary>
        ///     Maps a property key to a column and also keeps track of the reverse mapping as well.
        /// </summary>
        /// <param name="propertyKey"> The property key we are mapping. </param>
        /// <param name="column"> The column we are mapping to. </param>
        protected void MapPropertyKey(PropertySymbol propertyKey, DataColumn column)
        {
            // Both maps are written together so a column and its property always resolve to each
            // other; mapping a key again overwrites both entries.
            PropertyKeyToColumnMap[propertyKey] = column;
            ColumnToPropertyKeyMap[column] = propertyKey;
        }

        /// <summary>
        ///     A convenience property to access the channel model as type T.
        /// </summary>
        protected T ChannelModel { get; }

        /// <summary>
        ///     Gets the value for the specific row/column combination.
        /// </summary>
        /// <param name="column"></param>
        public override object GetValue(IDataColumn column)
        {
            // for some reason the capitalization for the Default Value of a variable channel is capitalized so need to change just for display
            if (column == ColumnManager.VariableDefaultValueColumn)
            {
                // The enum value is shown as localized text; any other value falls through to the
                // raw property value.
                VariableChannel.VariableDefaultValue? defaultValue = ChannelModel.GetPropertyValue(ColumnToPropertyKeyMap[column]) as VariableChannel.VariableDefaultValue?;
                if (defaultValue != null)
                {
                    switch (defaultValue)
                    {
                        case VariableChannel.VariableDefaultValue.False:
                            return LocalizedStrings.DefaultValue_False;
                        case VariableChannel.VariableDefaultValue.True:
                            return LocalizedStrings.DefaultValue_True;
                    }
                }
            }

            // Throws if the column was never mapped with MapPropertyKey.
            return ChannelModel.GetPropertyValue(ColumnToPropertyKeyMap[column]);
        }

        public override IEnumerable<string> AvailableValues(IDataColumn column)
        {
            if (column == ColumnManager.VariableDefaultValueColumn)
            {
                // Offers exactly the two localized strings that SetValue maps back to enum values.
                return new List<string>() { LocalizedStrings.DefaultValue_False, LocalizedStrings.DefaultValue_True };
            }

            return base.AvailableValues(column);
        }

        /// <summary>
        ///     Sets the value for the specific row/column combination.
        /// </summary>
        /// <param name="column">Column to set the new model value to.</param>
        /// <param name="newValue">New value of the model value.</param>
        public override bool SetValue(IDataColumn column, object newValue)
        {
            object valueToSet = newValue;
            // The old value is read before any change so the diagram can be renamed from it
            // afterwards.
            var oldValue = ChannelModel.GetPropertyValue(ColumnToPropertyKeyMap[column]);

            // For Name column we need to manually check illegal characters and duplicate names
            if (column == ColumnManager.NameColumn)
            {
                string newName = newValue as string;
                // Assumes a string value; a null name would throw here. Surrounding whitespace is
                // dropped before validation and storage.
                newName = newName.Trim();

                // Check that the new name is a valid user name.
                int status = 0;
                int validNameResult = 0;
                // Status zero means validation could not run, and a nonzero result means the name
                // is invalid; either rejects the edit.
                validNameResult = NativeMethods.IsValidUserNameUTF16(newName, ref status);

                // If the name could not be validated or is invalid, reject it.
                if (status == 0 || validNameResult != 0)
                {
                    return false;
                }

                // check for duplicate names
                var searchRoot = ChannelModel.GetFirstAncestorOfType<FunctionalSafetyConfigurationModel>();
                // Without a configuration model ancestor, duplicate checking is skipped and the
                // name is accepted.
                if (searchRoot != null && searchRoot.CheckForDuplicateSignalName(newName)) return false;
                valueToSet = newName;
            }

            // for some reason the capitalization for the Default Value is inconsistent so check for that
            if (column == ColumnManager.VariableDefaultValueColumn)
            {
                var newStringValue = newValue as string;
                // A value matching neither localized string is passed on unchanged to the property.
                if (LocalizedStrings.DefaultValue_False.Equals(newStringValue))
                {
                    valueToSet = VariableChannel.VariableDefaultValue.False;
                }

                if (LocalizedStrings.DefaultValue_True.Equals(newStringValue))
                {
                    valueToSet = VariableChannel.VariableDefaultValue.True;
                }
            }

            if (column.Type == typeof(double))
            {
                if (newValue != null)
                {
                    // Doubles are rounded to three decimals, so 1.23456 is stored as 1.235.
                    valueToSet = Math.Round((double)newValue, 3);
                }
            }

            ChannelModel.SetPropertyValue(ColumnToPropertyKeyMap[column], valueToSet);
            // The diagram rename runs only after the model change succeeds, keeping signal
            // references in step with the new name.
            if (column == ColumnManager.NameColumn)
            {
                var fsm = ChannelModel.GetFirstAncestorOfType<FiniteStateMachineDefinition>();
                fsm?.UpdateDiagramWithNewSignalName(oldValue.ToString(), valueToSet.ToString());
            }

            return true;
        }

        /// <summary>
        ///     Calculates whether a particular row/column cell is editable.
        /// </summary>
        /// <param name="column"></param>
        public override bool IsEditable(IDataColumn column)
        {
            // User LED channel names are never editable; all other channels allow name edits.
            if ((column == ColumnManager.NameColumn) && !(ChannelModel is UserLEDChannel))
            {
                return true;
            }

            // Variable channels hide the default value column from editing here, even though
            // SetValue handles it.
            if ((column == ColumnManager.VariableDefaultValueColumn) && ChannelModel is VariableChannel)
            {
                return false;
            }

            return base.IsEditable(column);
        }
    }
}
