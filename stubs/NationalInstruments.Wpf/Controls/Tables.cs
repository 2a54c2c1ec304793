// Stand-in for the host framework (NationalInstruments.Controls.Tables.View): the configuration table control, its
// data grid behavior and cell templates. Compile-only: no UI runs here, so bodies are the simplest that compile.
using System.Windows;
using System.Windows.Controls;
using NationalInstruments.Controls.Tables.Model;

namespace NationalInstruments.Controls.Tables.View
{
    /// <summary>The table control of the system configuration table editor; it shows the table view model set as its data context.</summary>
    public class ScalableConfigurationTable : Control
    {
        /// <summary>How the table's cells are shown and edited.</summary>
        public SctDataGridBehavior DataGridBehavior { get; set; }
    }

    /// <summary>Gives the templates of a table's header and cells by column.</summary>
    public interface ITableCellTemplateProvider
    {
        DataTemplate GetHeaderTemplate(IDataColumn column);

        DataTemplate GetCellTemplate(IDataColumn column);
    }

    /// <summary>The generic templates: numeric, read-only text, boolean and text cells.</summary>
    public class DefaultCellTemplateProvider : ResourceDictionary, ITableCellTemplateProvider
    {
        public const string StringTemplateKey = "StringTemplate";
        public const string StringReadOnlyTemplateKey = "StringReadOnlyTemplate";
        public const string BooleanTemplateKey = "BooleanTemplate";

        public DataTemplate GetHeaderTemplate(IDataColumn column) => null;

        public DataTemplate GetCellTemplate(IDataColumn column) => null;

        public DataTemplate GetNumericDataTemplate(IDataColumn column) => null;
    }

    /// <summary>The cell templates and in-place editing rules of a configuration table.</summary>
    public class SctDataGridBehavior
    {
        public virtual ITableCellTemplateProvider CellTemplateProvider => new DefaultCellTemplateProvider();

        protected virtual bool ColumnIsInlineEditable(IDataColumn column) => column != null && !column.IsReadOnly && (column.Type == typeof(string) || column.Type == typeof(bool));
    }
}
