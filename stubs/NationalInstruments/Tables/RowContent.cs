// Stand-in for the host framework (NationalInstruments.Controls.Tables.Model): row contents.
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.Controls.Tables.Model
{
    /// <summary>One table row: its cell values per column, their editability and the choices a cell offers.</summary>
    public interface IRowContent
    {
        object GetValue(IDataColumn column);

        /// <summary>Writes a cell; false when the row refuses the value.</summary>
        bool SetValue(IDataColumn column, object newValue);

        bool IsEditable(IDataColumn column);

        /// <summary>The texts a cell offers to choose from; empty when it is free input.</summary>
        IEnumerable<string> AvailableValues(IDataColumn column);
    }

    /// <summary>Base row: no values, nothing editable, no choices; derived rows map columns to their model.</summary>
    public abstract class RowContent : IRowContent
    {
        public virtual object GetValue(IDataColumn column) => null;

        public virtual bool SetValue(IDataColumn column, object newValue) => false;

        public virtual bool IsEditable(IDataColumn column) => false;

        public virtual IEnumerable<string> AvailableValues(IDataColumn column) => Enumerable.Empty<string>();
    }
}
