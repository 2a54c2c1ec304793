/*
 * Feeds a configuration table from a finite-state-machine definition, with one row per
 * configuration channel plus one row per fault and warning of each IO channel. The constructor
 * subscribes to the definition, its configuration, each channel and each IO channel's faults, then
 * loads channel rows, fault rows and warning rows in that order. After that, the IModelObserver
 * callbacks keep the rows and subscriptions in step as channels, whole configurations or active
 * configurations change. Grouping by channel type attaches a column filter to each group, and
 * value edits and variable additions or removals run inside transactions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NationalInstruments.SourceModel;
using NationalInstruments.Controls.Tables;
using NationalInstruments.Controls.Tables.Model;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations.Warnings;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations.Faults;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model
{
    /// <summary>
    /// Serves both as the table's row source and as an observer registered on the model elements
    /// whose rows it shows, so model changes arrive through the IModelObserver methods below.
    /// </summary>
    public sealed class ConfigurationDataSource : ContentDataSource, IModelObserver
    {
        /// <summary>
        /// Definition whose Configuration supplies every row; it also provides the transaction
        /// manager that SetValue uses.
        /// </summary>
        FiniteStateMachineDefinition _model;

        public ConfigurationDataSource(FiniteStateMachineDefinition model)
        {
            this._model = model;

            this._model.AddObserver(this);
            this._model.Configuration.AddObserver(this);
            // Each channel is observed so that its property changes, including a swap of its
            // active configuration, can update the rows.
            this._model.Configuration.Channels.ForEach((channel) => { channel.AddObserver(this); });
            // Only IO channels carry faults; OfType skips variable and other channels.
            this._model.Configuration.Channels.OfType<IOChannel>()
                .ForEach((channel) => { channel.ChannelFaults.ForEach((f) => {  f.AddObserver(this); }); });
            InitializeColumns();

            if (this._model.Configuration != null)
            {
                // the data source needs to be cleared out first 
                // for the update methods to work, but the filters
                // aren't really necessary since the model has 
                // already been updated
                ClearFilters();

                // Rows are appended by kind: all channel rows first, then all fault rows, then all
                // warning rows, so at load time a channel's faults are not next to it. For
                // example, IO channels A and B with one fault each give rows A, B, A-fault,
                // B-fault.
                var channels = _model.Configuration.Channels.Select(chan => chan.RowContent);
                base.AddItems(channels);

                var faults = _model.Configuration.Channels.OfType<IOChannel>()
                    .SelectMany(chan => chan.ChannelFaults.Select(f => f.RowContent));
                base.AddItems(faults);

                var warns = _model.Configuration.Channels.OfType<IOChannel>()
                    .SelectMany(chan => chan.ChannelWarnings.Select(f => f.RowContent));
                base.AddItems(warns);
            }
        }

        void InitializeColumns()
        {
            // ToList copies the descriptor sequence before it is handed to AllColumns.
            AllColumns.AddItems(ColumnManager.AllConfigurationColumnDescriptors.ToList());
        }

        /// <summary>
        /// Wrapping base.SetValue in one transaction turns an edit across several rows into a
        /// single committed change; the returned indices are the ones base reported.
        /// </summary>
        public override IEnumerable<int> SetValue(IEnumerable<DataRowRange> rowRanges, IDataColumn column, object value)
        {
            IEnumerable<int> changedRows;
            using (var setTransaction = _model.TransactionManager.BeginTransaction("Update Value"))
            {
                changedRows = base.SetValue(rowRanges, column, value);
                setTransaction.Commit();
            }
            return changedRows;
        }

        public override NationalInstruments.Controls.Tables.Model.GroupDescription CreateGroupDescription(string name, object value, DataRowRange rowRange)
        {
            GroupDescription result;
            // The comparison is by exact type, so only a boxed ChannelType takes this branch; any
            // other group key keeps the caller's name.
            if (value != null && value.GetType() == typeof(ChannelType))
            {
                var valueAsChannelType = (ChannelType)value;
                // The group header shows the mapped type name instead of the raw enum name, and
                // the filter limits which columns the group displays.
                var channelTypeName = FunctionalSafetyConfigurationModel.MapChannelTypeEnumToChannelTypeName(valueAsChannelType);
                result = base.CreateGroupDescription(channelTypeName, value, rowRange);
                result.ColumnFilter = ChannelTypeColumnFilter(valueAsChannelType);
            }
            else
            {
                result = base.CreateGroupDescription(name, value, rowRange);
            }
            return result;
        }

        /// <summary>
        /// Builds the predicate that decides which columns a channel-type group shows; each case
        /// tests membership in that type's ordered column list, so an Analog group shows only
        /// analog IO columns.
        /// </summary>
        private Predicate<IDataColumn> ChannelTypeColumnFilter(ChannelType channelType)
        {
            switch (channelType)
            {
                case ChannelType.Analog:
                    return (c) => ColumnManager.OrderedAnalogIOConfigurationColumns.Contains(c);

                case ChannelType.DigitalInput:
                    return (c) => ColumnManager.OrderedDigitalInputConfigurationColumns.Contains(c);

                case ChannelType.DigitalOutput:
                    return (c) => ColumnManager.OrderedDigitalOutputConfigurationColumns.Contains(c);

                case ChannelType.Variable:
                    return (c) => ColumnManager.OrderedVariableConfigurationColumns.Contains(c);

                case ChannelType.FaultOrWarning:
                    return (c) => ColumnManager.OrderedFaultConfigurationColumns.Contains(c);

                default:
                    // A type with no case gets a filter that rejects every column, so such a group
                    // shows none.
                    return (c) => false;
            }
        }


        #region IModelObserver 


        /// <summary>
        /// Handles property changes on configurables and on the configuration model; any other
        /// element is ignored.
        /// </summary>
        public void ModelPropertyChanged(Element modelElement, string propertyName, TransactionItem transactionItem)
        {
            if (modelElement is FunctionalSafetyConfigurable)
            {
                var modelElementAsConfigurable = (FunctionalSafetyConfigurable)modelElement;

                if(modelElement is IOChannel)
                {
                    // Only a change of the active configuration swaps fault and warning rows;
                    // other IO-channel properties go straight to the notifications.
                    if (propertyName.Equals(IOChannel.ActiveConfigurationProperty))
                    {
                        // When the transaction item is not a valid change of this property, no
                        // rows are removed, but the current configuration's rows are still added
                        // below.
                        if (transactionItem.AsPropertyChange<IOChannel, ChannelConfiguration>(IOChannel.ActiveConfigurationProperty).IsValid)
                        {
                            // The rows removed are those of the configuration the channel leaves:
                            // OldValue when the change is executed, NewValue when it is undone.
                            var previousConfiguration = transactionItem.State == TransactionState.Executed ?
                                transactionItem.AsPropertyChange<IOChannel, ChannelConfiguration>(IOChannel.ActiveConfigurationProperty).OldValue :
                                transactionItem.AsPropertyChange<IOChannel, ChannelConfiguration>(IOChannel.ActiveConfigurationProperty).NewValue;


                            // Row contents are compared against the configuration being left, so
                            // rows of other channels stay.
                            RemoveWhere(content => previousConfiguration.Faults.Select(f => f.RowContent).Contains(content));
                            RemoveWhere(content => previousConfiguration.Warnings.Select(f => f.RowContent).Contains(content));
                            // Only faults were subscribed, so only faults are unsubscribed.
                            previousConfiguration.Faults.ForEach((f) => { f.RemoveObserver(this); });
                        }
                        var channelModelElement = modelElement as IOChannel;
                        channelModelElement.ChannelFaultsAndWarnings.ForEach((f) =>
                            {
                                // The Contains check keeps a row from being added twice, for
                                // example when nothing was removed above because the item was not
                                // valid.
                                if(!UnderlyingRows.Contains(f.RowContent))
                                    Add(f.RowContent);
                            });
                        channelModelElement.ChannelFaults.ForEach((f) => { f.AddObserver(this); });
                    }

                    // For IO channels the type column is first reported as FaultOrWarning for each
                    // group, then, in the loop below, as the channel's own type, so each group
                    // gets two notifications.
                    foreach(var groupDescription in GroupDescriptions)
                    {
                        NotifyRowColumnValueChanged(modelElementAsConfigurable.RowContent, groupDescription.RowRange.StartIndex,
                            ColumnManager.ChannelTypeColumn, null, ChannelType.FaultOrWarning);
                    }
                }

                // Runs for every property change of a configurable, not only the
                // active-configuration one. With three groups, a variable change sends three
                // notifications and an IO-channel change sends six, each using the group's start
                // index as the row position.
                foreach (var groupDescription in GroupDescriptions)
                {
                    NotifyRowColumnValueChanged(modelElementAsConfigurable.RowContent, groupDescription.RowRange.StartIndex,
                        ColumnManager.ChannelTypeColumn, null, modelElementAsConfigurable.ChannelType);
                }
                    
            }

            else if(modelElement is FunctionalSafetyConfigurationModel)
            {
                ((FunctionalSafetyConfigurationModel)modelElement).Channels.ForEach((channel) => { channel.AddObserver(this); });
            }
        }

        /// <summary>
        /// Mirrors the constructor for one added element: subscribe, then add rows.
        /// </summary>
        public void ComponentAdded(Element owner, Element newComponent, int insertedAtIndex, TransactionItem transactionItem)
        {
            if (newComponent is FunctionalSafetyConfigurable)
            {
                if(newComponent is IOChannel)
                {
                    var channelModelElement = newComponent as IOChannel;
                    channelModelElement.ChannelFaults.ForEach((f) => { f.AddObserver(this); });
                    // When a single IO channel is added, its fault and warning rows go in before
                    // the channel's own row.
                    channelModelElement.ChannelFaultsAndWarnings.ForEach((f) => { Add(f.RowContent); });
                }

                newComponent.AddObserver(this);

                // The row is appended; insertedAtIndex plays no part in its position.
                Add(((FunctionalSafetyConfigurable)newComponent).RowContent);
            }

            else if (newComponent is FunctionalSafetyConfigurationModel)
            {
                // A configuration added as a whole is loaded channel by channel, here with each
                // channel's row before its fault and warning rows, unlike the single-channel path
                // above.
                FunctionalSafetyConfigurationModel model = (FunctionalSafetyConfigurationModel)newComponent;

                model.AddObserver(this);

                foreach (FunctionalSafetyConfigurable channel in model.Channels)
                {
                    Add(channel.RowContent);
                    channel.AddObserver(this);
                    if(channel is IOChannel)
                    {
                        var ioChannel = (IOChannel)channel;
                        ioChannel.ChannelFaults.ForEach((f) => { f.AddObserver(this); });
                        ioChannel.ChannelFaultsAndWarnings.ForEach((f) => { Add(f.RowContent); });
                    }
                }
            }
        }

        /// <summary>
        /// Removes rows in the reverse order of ComponentAdded: first the fault and warning rows,
        /// then the element's own row.
        /// </summary>
        public void ComponentRemoved(Element owner, Element oldComponent, TransactionItem transactionItem)
        {
            if (oldComponent is FunctionalSafetyConfigurable)
            {
                if(oldComponent is IOChannel)
                {
                    // Rows are matched by Equals against the removed channel's ChannelFaults and
                    // ChannelWarnings.
                    RemoveWhere(content => ((IOChannel)oldComponent).ChannelFaults.Any(f => f.RowContent.Equals(content)));
                    RemoveWhere(content => ((IOChannel)oldComponent).ChannelWarnings.Any(f => f.RowContent.Equals(content)));
                    ((IOChannel)oldComponent).ChannelFaults.ForEach((f) => { f.RemoveObserver(this); });
                }
                RemoveWhere(content => ((FunctionalSafetyConfigurable)oldComponent).RowContent.Equals(content));
                // Unsubscribed as ComponentAdded subscribed it, so a removed channel reports nothing.
                oldComponent.RemoveObserver(this);
            }
            else if (oldComponent is FunctionalSafetyConfigurationModel)
            {
                FunctionalSafetyConfigurationModel model = (FunctionalSafetyConfigurationModel)oldComponent;

                // The predicate accepts every row, so removing the configuration empties the
                // table, including rows not tied to its channels.
                RemoveWhere(delegate(IRowContent c) { 
                    return true;
                });

                // Channels and the model are unsubscribed; the channels' faults are not touched
                // here.
                model.Channels.ForEach((channel) => { channel.RemoveObserver(this); });
                model.RemoveObserver(this);
            }
        }

        /// <summary>
        /// Returns true for any detached element.
        /// </summary>
        public bool ModelDetached(Element modelElement)
        {
            return true;
        }
        #endregion IModelObserver

        #region Public Methods

        /// <summary>
        /// Runs on the configuration's own transaction manager, not the definition's one that
        /// SetValue uses. The transaction is committed only when Configuration.AddVariable reports
        /// success and is cancelled otherwise; this method adds no row itself.
        /// </summary>
        public void AddVariable()
        {
            using (var transaction = _model.Configuration.TransactionManager.BeginTransaction("Add Variable"))
            {
                var res = _model.Configuration.AddVariable();
                if(res)
                    transaction.Commit();
                else
                    transaction.Cancel();
            }
        }

        public void RemoveVariables(IEnumerable<IRowContent> variableContents)
        {
            // The input is copied once so the Contains checks below do not re-enumerate the
            // caller's sequence.
            List<IRowContent> contents = variableContents.ToList();
            using (var transaction = _model.Configuration.TransactionManager.BeginTransaction("Remove Variables"))
            {
                // Variables are picked from the configuration's components by row content, so
                // contents that belong to no variable, such as fault rows, are ignored; an empty
                // input removes nothing but still commits.
                var variablesToRemove = _model.Configuration.Components.OfType<VariableChannel>().Where(v => contents.Contains(v.RowContent));
                _model.Configuration.RemoveVariables(variablesToRemove);
                transaction.Commit();
            }
        }
        
        #endregion Public Methods
    }
}
