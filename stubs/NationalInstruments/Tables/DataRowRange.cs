// Stand-in for the host framework (NationalInstruments.Controls.Tables): a range of table rows.
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.Controls.Tables
{
    /// <summary>A run of consecutive row indices: StartIndex, StartIndex + 1, ... (Count rows).</summary>
    public sealed class DataRowRange
    {
        public DataRowRange(int startIndex, int count)
        {
            StartIndex = startIndex;
            Count = count;
        }

        public int StartIndex { get; }

        public int Count { get; }

        public IEnumerable<int> Indices => Enumerable.Range(StartIndex, Count);
    }
}
