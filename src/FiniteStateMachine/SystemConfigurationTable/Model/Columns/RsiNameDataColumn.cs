using System.Xml.Linq;
using NationalInstruments.CompactRio.FunctionalSafety.Resources;
using NationalInstruments.Controls;
using NationalInstruments.Controls.Tables.Model;
using NationalInstruments.Controls.Tables.Model.Columns;
using NationalInstruments.Core;
using NationalInstruments.SourceModel.Persistence;
using NationalInstruments.CompactRio.FunctionalSafety.Common;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Columns
{
    /// <summary>
    /// This column contains the name assigned to each row in the tool
    /// </summary>
    internal class RsiNameDataColumn : DataColumn
    {
        /// <summary>
        /// The column holds string values, and its XML name in the shared namespace must stay
        /// stable so saved tables load. Rows are sorted with RsiNameComparer, not the default
        /// string order.
        /// </summary>
        internal RsiNameDataColumn()
            : base(
                XName.Get("Rsi_Name", FunctionalSafetyNamespaceSchema.ParsableNamespaceName),
                LocalizedStrings.ColumnManager_Hardware_Name,
                typeof(string),
                true)
        {
            // sort the column by name
            Comparer = new RsiNameComparer();
        }
    }
}
