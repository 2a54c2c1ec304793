using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using NationalInstruments.Controls.Tables.Model;
using NationalInstruments.Controls.Tables.ViewModel;
using NationalInstruments.CompactRio.FunctionalSafety.Common;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model;
using SortDescription = NationalInstruments.Controls.Tables.Model.SortDescription;
using GroupDescription = NationalInstruments.Controls.Tables.Model.GroupDescription;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.ViewModel
{
    /// <summary>
    /// I/O configuration table view model
    /// </summary>
    internal class ConfigurationTableViewModel : ContentTableViewModel
    {
        /// <summary>
        /// Constructs table view model
        /// </summary>
        /// <param name="contentDataSource">The table content data source.</param>
        public ConfigurationTableViewModel(DataSource<IRowContent> contentDataSource)
            : base(contentDataSource)
        {
            // Groups rows by channel type in ascending order. Each group then gets its own column
            // set from CreateGroupViewModel.
            GroupBy(new SortDescription(ColumnManager.GetColumnDescriptor(ColumnManager.ChannelTypeColumn), ListSortDirection.Ascending));
            RowViewModelGenerator = GenerateRowViewModel;
        }

        /// <summary>
        /// Generates a custom row view model for this control
        /// </summary>
        /// <param name="tableViewModel">table view model</param>
        /// <param name="content">row content</param>
        /// <returns></returns>
        [ExcludeFromCodeCoverage]
        static TableRowViewModel<IRowContent> GenerateRowViewModel(TableViewModel<IRowContent> tableViewModel, IRowContent content)
        {
            var viewModel = (ConfigurationTableViewModel)tableViewModel;
            return new ChannelTableRowViewModel(content, viewModel.ContentDataSource, viewModel);
        }

        /// <summary>
        /// Creates a group view model for the given configuration group info.
        /// Additionaly,
        /// 1. creates group title view model for the corresponding group title
        /// 2. prepares the column descriptor collection for the corresponding group based on the group type
        /// </summary>
        /// <param name="groupDescription">group description</param>
        /// <param name="index">group description element index</param>
        protected override TableGroupViewModel CreateGroupViewModel(GroupDescription groupDescription, int index)
        {
            // The base creates the group first; SortColumns then replaces its visible columns, so
            // the channel-specific set wins over any default.
            var groupViewModel = base.CreateGroupViewModel(groupDescription, index);
            SortColumns(groupDescription, groupViewModel);
            return groupViewModel;
        }

        /// <summary>
        /// Prepares the column descriptor collection for the corresponding group based on the group type
        /// </summary>
        /// <param name="groupDescription">channel type group description</param>
        /// <param name="vm">group view model</param>
        internal void SortColumns(GroupDescription groupDescription, TableGroupViewModel vm)
        {
            // Only groups keyed by a ChannelType value are reordered. Groups with a null key or
            // another key type keep the base columns.
            if (groupDescription.Value != null && groupDescription.Value.GetType() == typeof(ChannelType))
            {
                var channelType = (ChannelType)groupDescription.Value;
                SortColumns(channelType, vm.VisibleColumns);
            }
        }

        /// <summary>
        /// Prepares the column descriptor collection for the corresponding group based on the group type
        /// </summary>
        /// <param name="channelType">channel type</param>
        /// <param name="visibleColumns">corresponding column descriptor collection</param>
        internal void SortColumns(ChannelType channelType, ColumnDescriptorCollection visibleColumns)
        {
            // Each case clears the collection before adding so columns are not duplicated when a
            // group is rebuilt. Unknown channel types are left untouched.
            switch (channelType)
            {
                case ChannelType.Analog:
                    visibleColumns.Clear();
                    visibleColumns.AddItems(ColumnManager.OrderedAnalogIOConfigurationColumnDescriptors.ToList());
                    break;
                case ChannelType.DigitalInput:
                    visibleColumns.Clear();
                    visibleColumns.AddItems(ColumnManager.OrderedDigitalInputConfigurationColumnDescriptors.ToList());
                    break;
                case ChannelType.DigitalOutput:
                    visibleColumns.Clear();
                    visibleColumns.AddItems(ColumnManager.OrderedDigitalOutputConfigurationColumnDescriptors.ToList());
                    break;
                case ChannelType.Variable:
                    visibleColumns.Clear();
                    visibleColumns.AddItems(ColumnManager.OrderedVariableConfigurationColumnDescriptors.ToList());
                    break;
                case ChannelType.FaultOrWarning:
                    visibleColumns.Clear();
                    visibleColumns.AddItems(ColumnManager.OrderedFaultConfigurationColumnDescriptors.ToList());
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Add variable
        /// </summary>
        public void AddVariable()
        {
            ((ConfigurationDataSource)DataSource).AddVariable();
        }

        /// <summary>
        /// Remove selected variable
        /// </summary>
        public void RemoveVariable()
        {
            // First throws if no variable group exists. The group is found by its display name,
            // which must match the name produced by MapChannelTypeEnumToChannelTypeName.
            var variablesGroup = AllGroups.First(f => f.GroupDescription.Name == FunctionalSafetyConfigurationModel.MapChannelTypeEnumToChannelTypeName(ChannelType.Variable));
            // Selection indices are relative to the group, so the group offset is added to get the
            // table row. For example, an offset of 10 with index 2 gives row 12.
            var removedVariables = variablesGroup.SelectedRowRanges.SelectMany(r => r.Indices.Select(i => ((TableRowViewModel<IRowContent>)GetRowViewModel(variablesGroup.GetGroupOffset() + i)).RowContent));
            ((ConfigurationDataSource)DataSource).RemoveVariables(removedVariables);
        }

        /// <summary>
        /// Whether variables can be removed
        /// </summary>
        public bool CanRemoveVariable()
        {
            // FirstOrDefault is used here because the variable group may not exist yet. In that
            // case nothing can be removed.
            var tableGroupViewModel = AllGroups.FirstOrDefault(f => f.GroupDescription.Name == FunctionalSafetyConfigurationModel.MapChannelTypeEnumToChannelTypeName(ChannelType.Variable));
            if(tableGroupViewModel != null)
            {
                // Sums the index counts across all selected ranges. For example, ranges of 2 and 3
                // rows give 5.
                var selectedRowsCount = tableGroupViewModel.SelectedRowRanges.Select(r => r.Indices.Count()).Sum();
                return selectedRowsCount > 0;
            }

            return false;
        }
    }

}
