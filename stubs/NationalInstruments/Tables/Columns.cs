// Stand-in for the host framework (NationalInstruments.Controls.Tables.Model): table columns.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Linq;
using NationalInstruments.Controls.Tables.Model.Columns;

namespace NationalInstruments.Controls.Tables.Model
{
    /// <summary>A table column: its key, header text, value type, and how its values sort.</summary>
    public interface IDataColumn
    {
        XName Name { get; }

        string DisplayName { get; }

        Type Type { get; }

        bool IsReadOnly { get; }

        IComparer<object> Comparer { get; }
    }

    /// <summary>A column identified by reference; rows map it to their values.</summary>
    public class DataColumn : IDataColumn
    {
        private IComparer<object> _comparer;

        public DataColumn(XName name, string displayName, Type type, bool isReadOnly)
        {
            Name = name;
            DisplayName = displayName;
            Type = type;
            IsReadOnly = isReadOnly;
        }

        public XName Name { get; }

        public string DisplayName { get; }

        public Type Type { get; }

        public bool IsReadOnly { get; }

        /// <summary>Orders the column's values when rows are sorted or grouped by it.</summary>
        public IComparer<object> Comparer
        {
            get { return _comparer ?? DefaultColumnComparer.Instance; }
            set { _comparer = value; }
        }
    }

    public static class DataColumnExtensions
    {
        /// <summary>True when the column holds integral or floating point numbers.</summary>
        public static bool IsNumericType(this IDataColumn column)
        {
            var type = Nullable.GetUnderlyingType(column.Type) ?? column.Type;
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return !type.IsEnum;
                default:
                    return false;
            }
        }
    }

    /// <summary>Describes how a column is shown in the table.</summary>
    public class ColumnDescriptor
    {
        public ColumnDescriptor(IDataColumn column)
        {
            Column = column;
        }

        public IDataColumn Column { get; }
    }

    /// <summary>An ordered set of column descriptors (the columns a table or group shows).</summary>
    public class ColumnDescriptorCollection : Collection<ColumnDescriptor>
    {
        public ColumnDescriptorCollection(params ColumnDescriptor[] descriptors)
        {
            AddItems(descriptors);
        }

        public void AddItems(IEnumerable<ColumnDescriptor> descriptors)
        {
            foreach (var descriptor in descriptors)
            {
                Add(descriptor);
            }
        }
    }
}

namespace NationalInstruments.Controls.Tables.Model.Columns
{
    /// <summary>Order of column values when the column names no comparer: nulls first, then comparable values, else text.</summary>
    public sealed class DefaultColumnComparer : IComparer<object>
    {
        public static readonly DefaultColumnComparer Instance = new DefaultColumnComparer();

        public int Compare(object x, object y)
        {
            if (x == null || y == null)
            {
                return (x == null ? 0 : 1) - (y == null ? 0 : 1);
            }
            if (x.GetType() == y.GetType() && x is IComparable comparable)
            {
                return comparable.CompareTo(y);
            }
            return string.Compare(x.ToString(), y.ToString(), StringComparison.CurrentCulture);
        }
    }
}
