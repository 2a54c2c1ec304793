/*
 * Builds the fixed set of columns for the system configuration table and groups them into one
 * ordered column list per kind of row, each paired with a ColumnDescriptorCollection. Every
 * descriptor comes from GetColumnDescriptor, which caches one descriptor per column in a shared
 * dictionary. A column that appears in several lists, such as NameColumn, which is in all five, is
 * therefore described by the same descriptor object everywhere. All of this is built by static
 * field initializers, which C# runs in textual order: first the cache, then the columns, then each
 * list followed by its descriptor collection, and finally the combined list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Columns;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations.Faults;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations.Warnings;
using NationalInstruments.Controls.Tables.Model;
using NationalInstruments.Core;
using NationalInstruments.CompactRio.FunctionalSafety.Common;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model
{
    using Resources = NationalInstruments.CompactRio.FunctionalSafety.Resources.LocalizedStrings;
    /// <summary>
    /// Every member is static and built during type initialization, so an exception thrown while
    /// creating a column or descriptor surfaces as a TypeInitializationException on the first use
    /// of the class.
    /// </summary>
    internal static class ColumnManager
    {
        /// <summary>
        /// The column descriptors are used by the columns collection to determine which column is represented and how it is shown
        /// in the table. Every column must have a corresponding description. The descriptor has various properties that can be changed. The
        /// primary purpose of the descriptor is to describe the column, but it can also be used to control formatting or other aspects of
        /// the column in the table.
        /// </summary>
        private static readonly Dictionary<DataColumn, ColumnDescriptor> _columnMap = new Dictionary<DataColumn, ColumnDescriptor>();

        #region DataColumns
        /// <summary>
        /// These initializers run after _columnMap exists, because it is declared above them.
        /// HardwareNameColumn is the only column created read-only; every CreateColumn call below
        /// it uses the three-argument overload, which passes false.
        /// </summary>
        internal static DataColumn HardwareNameColumn = CreateColumn(Resources.ColumnManager_Hardware_Name, "Hardware_Name", typeof(string), true);
        internal static DataColumn NameColumn = CreateColumn(Resources.ColumnManager_Name, "Name", typeof(string));
        internal static DataColumn ChannelTypeColumn = CreateColumn(Resources.ColumnManager_ChannelModel_ChannelType, "Channel_Type", typeof(ChannelType));
        internal static DataColumn DigitalOutputDefaultValueColumn = CreateColumn(Resources.ColumnManager_DefaultValue, "Digital_Output_Default_Value", typeof(string)); 
        /// <summary>
        /// VariableFaultValueColumn, like OwningStateMachineColumn on the next line, is in none of
        /// the ordered lists and not in AllConfigurationColumns, so none of the collections below
        /// holds a descriptor for it.
        /// </summary>
        internal static DataColumn VariableFaultValueColumn = CreateColumn(Resources.ColumnManager_FaultValue, "Fault_Value", typeof(bool));
        internal static DataColumn OwningStateMachineColumn = CreateColumn(Resources.ColumnManager_ChannelModel, "ChannelModel", typeof(string));
        /// <summary>
        /// RsiNameColumn is constructed by its own DataColumn subclass instead of CreateColumn, so
        /// its name, type and read-only setting are set there.
        /// </summary>
        internal static DataColumn RsiNameColumn = new RsiNameDataColumn();
        internal static DataColumn VariableDefaultValueColumn = CreateColumn(Resources.ColumnManager_DefaultValue, "Variable_Default_Value", typeof(string));
        internal static DataColumn IOConfigColumn = CreateColumn(Resources.ColumnManager_Configuration, "Configuration", typeof(ChannelConfiguration));
        internal static DataColumn TrueValueColumn = CreateColumn(Resources.ColumnManager_TrueValue, "True_Value", typeof(string)); 
        internal static DataColumn DebounceFilterColumn = CreateColumn(Resources.ColumnManager_DebounceFilterMicroseconds, "Debounce_Filter", typeof(int));
        internal static DataColumn DigitalDiscrepancyTimeColumn = CreateColumn(Resources.ColumnManager_DiscrepancyTime, "Digital_Discrapency_Time", typeof(int));
        internal static DataColumn TestPulsePeriodColumn = CreateColumn(Resources.ColumnManager_TestPulsePeriod, "Test_Pulse_Period", typeof(int));
        internal static DataColumn TestPulseWidthColumn = CreateColumn(Resources.ColumnManager_TestPulseWidth, "Test_Pulse_Width", typeof(int));
        internal static DataColumn ReadbackDelayColumn = CreateColumn(Resources.ColumnManager_ReadbackDelay, "Readback_Delay", typeof(int));
        internal static DataColumn ComplementaryColumn = CreateColumn(Resources.ColumnManager_Complementary, "Complementary", typeof(bool));
        internal static DataColumn LoadColumn = CreateColumn(Resources.ColumnManager_Load, "Load", typeof(string));
        internal static DataColumn FlashPeriodColumn = CreateColumn(Resources.ColumnManager_FlashPeriod, "Flash_Period", typeof(int));
        internal static DataColumn LowLowThresholdColumn = CreateColumn(Resources.ColumnManager_LowLowThreshold, "LowLowThreshold", typeof(double));
        internal static DataColumn LowThresholdColumn = CreateColumn(Resources.ColumnManager_LowThreshold, "LowLowThreshold_2", typeof(double));
        internal static DataColumn HighThresholdColumn = CreateColumn(Resources.ColumnManager_HighThreshold, "HighThreshold_3", typeof(double));
        internal static DataColumn HighHighThresholdColumn = CreateColumn(Resources.ColumnManager_HighHighThreshold, "HighThreshold_4", typeof(double));
        internal static DataColumn DiscrepancyCurrentColumn = CreateColumn(Resources.ColumnManager_DiscrepancyCurrent, "Discrepancy_Current", typeof(double));
        internal static DataColumn AnalogDiscrepancyTimeColumn = CreateColumn(Resources.ColumnManager_DiscrepancyTime, "Analog_Discrapency_Time", typeof(int));
        internal static DataColumn Hysteresis = CreateColumn(Resources.ColumnManager_Hysteresis, "Hysteresis", typeof(double));
        internal static DataColumn FailSafeColumn = CreateColumn(Resources.ColumnManager_Failsafe, "Fault_Failsafe", typeof(bool));
        internal static DataColumn OvercurrentRecoveryTypeColumn = CreateColumn(Resources.ColumnManager_OverCurrentRecoveryType, "Overcurrent_Recovery_Type", typeof(string));
        internal static DataColumn OvercurrentRecoveryTimeColumn = CreateColumn(Resources.ColumnManager_OverCurrentRecoveryTime, "Overcurrent_Recovery_Time", typeof(int));

        #endregion

        #region ColumnDescriptorCollections

        /// <summary>
        /// The order of this list is the order in which its descriptors are passed to the matching
        /// collection. Each list must stay declared above its descriptor collection: an initializer
        /// that reads a later static field sees null, and Select on null throws.
        /// </summary>
        internal static IEnumerable<DataColumn> OrderedDigitalInputConfigurationColumns = new List<DataColumn>
                {
                    HardwareNameColumn,
                    NameColumn,
                    IOConfigColumn,
                    TrueValueColumn,
                    DebounceFilterColumn,
                    LoadColumn,
                    TestPulseWidthColumn,
                    TestPulsePeriodColumn,
                    DigitalDiscrepancyTimeColumn,
                    ComplementaryColumn
                };
        /// <summary>
        /// ToArray runs the Select at once, so the ten descriptors are created or fetched from the
        /// cache during type initialization, not on first enumeration.
        /// </summary>
        internal static ColumnDescriptorCollection OrderedDigitalInputConfigurationColumnDescriptors =
            new ColumnDescriptorCollection(OrderedDigitalInputConfigurationColumns.Select(GetColumnDescriptor).ToArray());

        /// <summary>
        /// This list shares seven columns with the digital input list: HardwareName, Name,
        /// IOConfig, Load, DebounceFilter, TestPulseWidth and TestPulsePeriod. Those reuse cached
        /// descriptors; only DigitalOutputDefaultValue, FlashPeriod and ReadbackDelay get new ones.
        /// </summary>
        internal static IEnumerable<DataColumn> OrderedDigitalOutputConfigurationColumns = new List<DataColumn>
                {
                    HardwareNameColumn,
                    NameColumn,
                    IOConfigColumn,
                    DigitalOutputDefaultValueColumn,
                    FlashPeriodColumn,
                    LoadColumn,
                    DebounceFilterColumn,
                    ReadbackDelayColumn,
                    TestPulseWidthColumn,
                    TestPulsePeriodColumn
                };
        internal static ColumnDescriptorCollection OrderedDigitalOutputConfigurationColumnDescriptors =
            new ColumnDescriptorCollection(OrderedDigitalOutputConfigurationColumns.Select(GetColumnDescriptor).ToArray());

        /// <summary>
        /// Shares only HardwareName, Name and IOConfig with the digital lists; the four thresholds,
        /// hysteresis and discrepancy current are doubles, the discrepancy time an int.
        /// </summary>
        internal static IEnumerable<DataColumn> OrderedAnalogIOConfigurationColumns = new List<DataColumn>
                {
                    HardwareNameColumn,
                    NameColumn,
                    IOConfigColumn,
                    LowLowThresholdColumn,
                    LowThresholdColumn,
                    HighThresholdColumn,
                    HighHighThresholdColumn,
                    Hysteresis,
                    AnalogDiscrepancyTimeColumn,
                    DiscrepancyCurrentColumn
                };
        internal static ColumnDescriptorCollection OrderedAnalogIOConfigurationColumnDescriptors =
            new ColumnDescriptorCollection(OrderedAnalogIOConfigurationColumns.Select(GetColumnDescriptor).ToArray());

        /// <summary>
        /// Starts with RsiNameColumn instead of HardwareNameColumn and has no configuration column.
        /// </summary>
        internal static IEnumerable<DataColumn> OrderedVariableConfigurationColumns = new List<DataColumn>
                {
                    RsiNameColumn,
                    NameColumn,
                    VariableDefaultValueColumn
                };
        internal static ColumnDescriptorCollection OrderedVariableConfigurationColumnDescriptors =
            new ColumnDescriptorCollection(OrderedVariableConfigurationColumns.Select(GetColumnDescriptor).ToArray());

        /// <summary>
        /// The only list with neither a hardware name nor an RsiName column; rows are identified by
        /// NameColumn alone.
        /// </summary>
        internal static IEnumerable<DataColumn> OrderedFaultConfigurationColumns = new List<DataColumn>
                {
                    NameColumn,
                    FailSafeColumn,
                    OvercurrentRecoveryTypeColumn,
                    OvercurrentRecoveryTimeColumn
                };
        internal static ColumnDescriptorCollection OrderedFaultConfigurationColumnDescriptors =
            new ColumnDescriptorCollection(OrderedFaultConfigurationColumns.Select(GetColumnDescriptor).ToArray());

        /// <summary>
        /// Union drops repeated columns and keeps first-seen order. Tally: 10 digital input, 3 new
        /// digital output, 7 new analog, 2 new variable, 3 new fault, plus ChannelTypeColumn,
        /// giving 26 of the 28 declared columns. The field holds a deferred query that is re-run on
        /// each enumeration.
        /// </summary>
        internal static IEnumerable<DataColumn> AllConfigurationColumns =
            OrderedDigitalInputConfigurationColumns
                .Union(OrderedDigitalOutputConfigurationColumns)
                .Union(OrderedAnalogIOConfigurationColumns)
                .Union(OrderedVariableConfigurationColumns)
                .Union(OrderedFaultConfigurationColumns)
                .Union(new List<DataColumn>
                       {
                           ChannelTypeColumn
                       });

        /// <summary>
        /// ToArray evaluates the union once. All but ChannelTypeColumn's descriptor were already
        /// cached by the collections above; that one is created here.
        /// </summary>
        internal static ColumnDescriptorCollection AllConfigurationColumnDescriptors =
            new ColumnDescriptorCollection(AllConfigurationColumns.Select(GetColumnDescriptor).ToArray());
        #endregion
        
        #region Helper functions
        /// <summary>
        /// Shorthand for a writable column.
        /// </summary>
        private static DataColumn CreateColumn(string visibleName, string columnName, Type type)
        {
            return CreateColumn(visibleName, columnName, type, false);
        }

        private static DataColumn CreateColumn(string visibleName, string columnName, Type type, bool isReadOnly)
        {
            // The internal column name is an XName in the FunctionalSafety parsable namespace; for
            // example, "Name" becomes that namespace plus the local name "Name". visibleName
            // carries the localized header text.
            return new DataColumn(XName.Get(columnName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName), visibleName, type, isReadOnly);
        }
        #endregion

        private static string GetLocalizedString(string key)
        {
            return LocalizationHelpers.GetLocalizedString(typeof(Resources), key);
        }

        /// <summary>
        /// The same column always yields the same descriptor instance, so every collection built
        /// from this method holds identical descriptor objects for shared columns.
        /// </summary>
        internal static ColumnDescriptor GetColumnDescriptor(DataColumn dataColumn)
        {
            ColumnDescriptor colDescriptor;
            // A null column makes TryGetValue throw ArgumentNullException.
            if (!_columnMap.TryGetValue(dataColumn, out colDescriptor))
            {
                colDescriptor = new ColumnDescriptor(dataColumn);
                // Reached only when no entry exists, so Add stores the first and only descriptor
                // for this column.
                _columnMap.Add(dataColumn, colDescriptor);
            }

            return colDescriptor;
        }
    }
}
