// Stand-in for the host framework (NationalInstruments.Controls.Tables.ViewModel): table, group and row view models
// and the table's tool bar. Compile-only: no UI runs here, so bodies are the simplest that compile.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NationalInstruments.Controls.Tables.Model;
using NationalInstruments.Core;
using NationalInstruments.Shell;

namespace NationalInstruments.Controls.Tables.ViewModel
{
    /// <summary>The view model of a table.</summary>
    public class TableViewModel : ViewModelBase
    {
    }

    /// <summary>The view model of a table of rows of type T: its groups and row view models.</summary>
    public class TableViewModel<T> : TableViewModel
        where T : class
    {
        public TableViewModel(DataSource<T> dataSource)
        {
            DataSource = dataSource;
        }

        public DataSource<T> DataSource { get; }

        public IEnumerable<TableGroupViewModel> AllGroups => Enumerable.Empty<TableGroupViewModel>();

        /// <summary>Makes the view model of a row (the default: a plain row view model).</summary>
        protected Func<TableViewModel<T>, T, TableRowViewModel<T>> RowViewModelGenerator { get; set; }

        public void GroupBy(SortDescription groupBy) => DataSource.GroupBy(groupBy);

        public object GetRowViewModel(int rowIndex) => null;

        protected virtual TableGroupViewModel CreateGroupViewModel(GroupDescription groupDescription, int index) => new TableGroupViewModel(groupDescription);
    }

    public class ContentTableViewModel : TableViewModel<IRowContent>
    {
        public ContentTableViewModel(DataSource<IRowContent> contentDataSource) : base(contentDataSource)
        {
        }

        public DataSource<IRowContent> ContentDataSource => DataSource;
    }

    /// <summary>The view model of a group of rows: its visible columns and selection.</summary>
    public class TableGroupViewModel
    {
        public TableGroupViewModel(GroupDescription groupDescription)
        {
            GroupDescription = groupDescription;
        }

        public GroupDescription GroupDescription { get; }

        public ColumnDescriptorCollection VisibleColumns { get; } = new ColumnDescriptorCollection();

        public IEnumerable<DataRowRange> SelectedRowRanges => Enumerable.Empty<DataRowRange>();

        public int GetGroupOffset() => 0;
    }

    public class TableRowViewModel<T>
        where T : class
    {
        public TableRowViewModel(T rowContent)
        {
            RowContent = rowContent;
        }

        public T RowContent { get; }
    }

    public class ContentTableRowViewModel : TableRowViewModel<IRowContent>
    {
        public ContentTableRowViewModel(IRowContent content, DataSource<IRowContent> dataSource, TableViewModel tableViewModel) : base(content)
        {
        }
    }

    /// <summary>The parameter a table tool bar's commands get: the table's view model.</summary>
    public class SctCommandParameter : BaseCommandParameter
    {
        public TableViewModel TableViewModel { get; set; }
    }

    /// <summary>The tool bar of a configuration table.</summary>
    public class SctToolBarViewModel
    {
        public SctToolBarViewModel(TableViewModel tableViewModel)
        {
        }

        public IList Items { get; } = new ObservableCollection<object>();

        public void Initialize(ShellToolBar toolBar) => UpdateCommands();

        protected virtual void UpdateCommands()
        {
        }

        protected object CreateSpacer() => new Separator();

        protected object CreateTextShellButton(ICommandEx command) => new Button { Command = command };
    }
}
