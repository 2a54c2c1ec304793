using NationalInstruments.Controls.Tables.Model;
using NationalInstruments.Controls.Tables.View;
using System;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.View
{
    /// <summary>
    /// I/O configuration tab datagrid behavior. This datagrid behavior does not disturb the edit enable for any columns.
    ///  In addition to the inplace string edit and boolean edit, this datagrid also supports numeric editing.
    /// </summary>
    class IOConfigurationDataGridBehavior : SctDataGridBehavior
    {
        /// <summary>
        /// Each behavior instance owns its own template dictionary, which loads its XAML once on
        /// construction.
        /// </summary>
        private readonly ITableCellTemplateProvider _cellTemplateProvider = new CellTemplateProviderDictionary();

        public override ITableCellTemplateProvider CellTemplateProvider
        {
            get { return _cellTemplateProvider; }
        }

        /// <summary>
        /// Widens the base rule: a column the base does not allow in place becomes editable when
        /// its type is Int32 or double. Columns the base already allows are left as they are.
        /// </summary>
        protected override bool ColumnIsInlineEditable(IDataColumn column)
        {
            var isInplaceEdit = base.ColumnIsInlineEditable(column);

            // A null column skips the type check and keeps the base result.
            if (!isInplaceEdit && column != null)
            {
                isInplaceEdit = column.Type.Equals(typeof(Int32)) || column.Type.Equals(typeof(double));
            }

            return isInplaceEdit;
        }
    }
}
