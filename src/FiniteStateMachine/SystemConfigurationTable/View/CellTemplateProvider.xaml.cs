/*
 * Chooses the WPF DataTemplate for each header and cell of the configuration table. Header
 * templates always come from a DefaultCellTemplateProvider. Cell templates come from this class's
 * own XAML resource dictionary for a fixed set of ColumnManager columns. Any other column falls
 * back to the default provider's numeric, read-only, Boolean or string template.
 */
using System;
using System.Windows;

using NationalInstruments.Controls.Tables.Model;
using NationalInstruments.Controls.Tables.View;

using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.View
{
	public partial class CellTemplateProviderDictionary : ITableCellTemplateProvider
    {
        public CellTemplateProviderDictionary()
        {
            // Loads the XAML resources that the string-key lookups in GetCellTemplate read through
            // this dictionary's indexer.
            InitializeComponent();
        }

        //key pairs for the resource dictionary
        public static readonly string DebounceFilterControlTemplateKey = "DebounceFilterControl";
        public static readonly string TestPulsePeriodControlTemplateKey = "TestPulsePeriodControl";
        public static readonly string TestPulseWidthControlTemplateKey = "TestPulseWidthControl";
        public static readonly string ReadbackDelayControlTemplateKey = "ReadbackDelay";
        public static readonly string FlashPeriodControlTemplateKey = "FlashPeriodControl";
        public static readonly string DigitalDiscrepancyControlTemplateKey = "DigitalDiscrepancyControl";
        public static readonly string AnalogDiscrepancyControlTemplateKey = "AnalogDiscrepancyControl";
        public static readonly string AnalogInputControlTemplateKey = "AnalogInputControl";
        public static readonly string AutoRecoveryTimeControlTemplateKey = "AutoRecoveryTimeControl";

        /// <summary>
        /// Supplies the header templates and the fallback cell templates, read from its own
        /// resource dictionary through its indexer.
        /// </summary>
        private readonly DefaultCellTemplateProvider _defaultCellTemplateProvider = new DefaultCellTemplateProvider();

        public DataTemplate GetHeaderTemplate(IDataColumn column)
        {
            return _defaultCellTemplateProvider.GetHeaderTemplate(column);
        }

        /// <summary>
        /// The order of the checks sets the result. Specific columns are checked first, then the
        /// analog input group, then numeric, read-only, Boolean and string in that order. So a
        /// read-only numeric column gets the numeric template, and a read-only Boolean column gets
        /// the read-only string template.
        /// </summary>
        public DataTemplate GetCellTemplate(IDataColumn column)
        {
            // Columns are compared by reference through the interface, so only the exact column
            // instances held by ColumnManager match.
            if (column == ColumnManager.DebounceFilterColumn)
            {
                return (DataTemplate)this[DebounceFilterControlTemplateKey];
            }
            else if (column == ColumnManager.TestPulsePeriodColumn)
            {
                return (DataTemplate)this[TestPulsePeriodControlTemplateKey];
            }
            else if (column == ColumnManager.TestPulseWidthColumn)
            {
                return (DataTemplate)this[TestPulseWidthControlTemplateKey];
            }
            else if (column == ColumnManager.ReadbackDelayColumn)
            {
                return (DataTemplate)this[DebounceFilterControlTemplateKey]; // Use the same template as Debounce filter setting
            }
            else if (column == ColumnManager.FlashPeriodColumn)
            {
                return (DataTemplate)this[FlashPeriodControlTemplateKey];
            }
            else if (column == ColumnManager.DigitalDiscrepancyTimeColumn)
            {
                return (DataTemplate)this[DigitalDiscrepancyControlTemplateKey];
            }
            else if (column == ColumnManager.AnalogDiscrepancyTimeColumn)
            {
                return (DataTemplate)this[AnalogDiscrepancyControlTemplateKey];
            }
            else if (column == ColumnManager.OvercurrentRecoveryTimeColumn)
            {
                return (DataTemplate)this[AutoRecoveryTimeControlTemplateKey];
            }
            else if (IsAnalogInputSetting(column))
            {
                return (DataTemplate)this[AnalogInputControlTemplateKey];
            }

            // Any numeric column not matched above gets the default numeric template, whether or
            // not it is read-only.
            if (column.IsNumericType())
            {
                return _defaultCellTemplateProvider.GetNumericDataTemplate(column);
            }
            if (column.IsReadOnly)
            {
                return (DataTemplate)_defaultCellTemplateProvider[DefaultCellTemplateProvider.StringReadOnlyTemplateKey];
            }
            if (column.Type == typeof(Boolean))
            {
                return (DataTemplate)_defaultCellTemplateProvider[DefaultCellTemplateProvider.BooleanTemplateKey];
            }
            return (DataTemplate)_defaultCellTemplateProvider[DefaultCellTemplateProvider.StringTemplateKey];
        }

        /// <summary>
        /// True for six analog input columns, which all share the single analog input template.
        /// </summary>
        private bool IsAnalogInputSetting(IDataColumn column)
        {
            return column == ColumnManager.LowLowThresholdColumn ||
                    column == ColumnManager.LowThresholdColumn ||
                    column == ColumnManager.HighThresholdColumn ||
                    column == ColumnManager.HighHighThresholdColumn ||
                    column == ColumnManager.DiscrepancyCurrentColumn ||
                    column == ColumnManager.Hysteresis;
        }
    }
}
