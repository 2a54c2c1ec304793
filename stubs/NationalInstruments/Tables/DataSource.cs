// Stand-in for the host framework (NationalInstruments.Controls.Tables.Model): table data sources.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace NationalInstruments.Controls.Tables.Model
{
    /// <summary>Grouping (or sorting) by a column, in one direction.</summary>
    public class SortDescription
    {
        public SortDescription(ColumnDescriptor column, ListSortDirection direction)
        {
            Column = column;
            Direction = direction;
        }

        public ColumnDescriptor Column { get; }

        public ListSortDirection Direction { get; }
    }

    /// <summary>One group of shown rows: those whose grouping value is Value, at RowRange.</summary>
    public class GroupDescription
    {
        public GroupDescription(string name, object value, DataRowRange rowRange)
        {
            Name = name;
            Value = value;
            RowRange = rowRange;
        }

        public string Name { get; }

        public object Value { get; }

        public DataRowRange RowRange { get; }

        /// <summary>Which columns the group's rows show.</summary>
        public Predicate<IDataColumn> ColumnFilter { get; set; } = column => true;
    }

    /// <summary>
    /// The rows of a table in the order they were added (UnderlyingRows) and as shown (Rows):
    /// grouped by the grouping column's value, one GroupDescription for each run of equal values.
    /// </summary>
    public abstract class DataSource<T> where T : class
    {
        private readonly List<T> _underlyingRows = new List<T>();
        private List<T> _rows = new List<T>();
        private List<GroupDescription> _groups = new List<GroupDescription>();
        private SortDescription _groupBy;

        public ColumnDescriptorCollection AllColumns { get; } = new ColumnDescriptorCollection();

        public IReadOnlyList<T> UnderlyingRows => _underlyingRows;

        public IReadOnlyList<T> Rows => _rows;

        public IReadOnlyList<GroupDescription> GroupDescriptions => _groups;

        /// <summary>Raised when rows, groups or a cell value changed.</summary>
        public event EventHandler DataChanged;

        public abstract object GetValue(T row, IDataColumn column);

        public void Add(T row)
        {
            _underlyingRows.Add(row);
            Refresh();
        }

        public void AddItems(IEnumerable<T> rows)
        {
            _underlyingRows.AddRange(rows);
            Refresh();
        }

        public void RemoveWhere(Predicate<T> match)
        {
            if (_underlyingRows.RemoveAll(match) > 0)
            {
                Refresh();
            }
        }

        /// <summary>Drops grouping: rows are shown in the order they were added.</summary>
        public void ClearFilters()
        {
            _groupBy = null;
            Refresh();
        }

        public void GroupBy(SortDescription groupBy)
        {
            _groupBy = groupBy;
            Refresh();
        }

        public virtual GroupDescription CreateGroupDescription(string name, object value, DataRowRange rowRange)
        {
            return new GroupDescription(name, value, rowRange);
        }

        /// <summary>A cell of a row changed; a change of the grouping column regroups the rows.</summary>
        public void NotifyRowColumnValueChanged(T row, int rowIndex, IDataColumn column, object oldValue, object newValue)
        {
            if (_groupBy != null && _groupBy.Column.Column == column)
            {
                Refresh();
            }
            else
            {
                DataChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void Refresh()
        {
            _groups = new List<GroupDescription>();
            if (_groupBy == null)
            {
                _rows = _underlyingRows.ToList();
            }
            else
            {
                var column = _groupBy.Column.Column;
                var comparer = column.Comparer;
                var keyed = _underlyingRows.Select(row => (Row: row, Key: GetValue(row, column)));
                keyed = _groupBy.Direction == ListSortDirection.Ascending
                    ? keyed.OrderBy(r => r.Key, comparer)
                    : keyed.OrderByDescending(r => r.Key, comparer);
                var sorted = keyed.ToList();
                _rows = sorted.Select(r => r.Row).ToList();
                for (int start = 0, end; start < sorted.Count; start = end)
                {
                    for (end = start + 1; end < sorted.Count && comparer.Compare(sorted[start].Key, sorted[end].Key) == 0; end++)
                    {
                    }
                    var key = sorted[start].Key;
                    _groups.Add(CreateGroupDescription(key?.ToString() ?? string.Empty, key, new DataRowRange(start, end - start)));
                }
            }
            DataChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>A data source of row contents: cells are read and written through each row.</summary>
    public class ContentDataSource : DataSource<IRowContent>
    {
        public override object GetValue(IRowContent row, IDataColumn column) => row.GetValue(column);

        /// <summary>Writes the value into the editable cells of the column in the shown rows given; returns the rows changed.</summary>
        public virtual IEnumerable<int> SetValue(IEnumerable<DataRowRange> rowRanges, IDataColumn column, object value)
        {
            var changed = new List<int>();
            var targets = rowRanges.SelectMany(range => range.Indices).Distinct().Select(i => (Index: i, Row: Rows[i])).ToList();
            foreach (var (index, row) in targets)
            {
                var oldValue = row.GetValue(column);
                if (row.IsEditable(column) && row.SetValue(column, value))
                {
                    changed.Add(index);
                    NotifyRowColumnValueChanged(row, index, column, oldValue, row.GetValue(column));
                }
            }
            return changed;
        }
    }
}
