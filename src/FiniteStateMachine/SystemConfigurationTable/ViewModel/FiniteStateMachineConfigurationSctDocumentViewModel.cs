using System.ComponentModel;
using System.Windows;

using NationalInstruments.Controls.Tables.ViewModel;
using NationalInstruments.Core;
using NationalInstruments.CompactRio.FunctionalSafety.Common;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.ViewModel
{
    /// <summary>
    /// View model for the functional safety configuration
    /// </summary>
    public class FiniteStateMachineConfigurationSctDocumentViewModel : ViewModelBase
    {
        /// <summary>
        /// Constructs a view model.
        /// </summary>
        /// <param name="configurationDataSource">The I/O configuration data source.</param>
        public FiniteStateMachineConfigurationSctDocumentViewModel(ConfigurationDataSource configurationDataSource)
        {
            // The table view model wraps the data source passed in, and its rows come from that
            // source.
            ConfigurationTableViewModel = new ConfigurationTableViewModel(configurationDataSource);
            // A weak listener subscription, so the table view model does not hold this document
            // view model alive. It listens only for SelectedRowCount changes.
            PropertyChangedEventManager.AddListener(ConfigurationTableViewModel, this, "SelectedRowCount");
        }

        /// <summary>
        /// The I/O configuration table view model.
        /// </summary>
        public TableViewModel ConfigurationTableViewModel { get; private set; }
    }
}
