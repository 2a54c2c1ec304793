/*
 * Hosts the configuration table editor. Initialize builds a document view model from the root
 * definition's configuration data source and binds the table to it. It then installs the custom
 * grid behavior and builds the toolbar over the same table view model.
 */
using System.Windows;
using System.Windows.Controls;

using NationalInstruments.Shell;
using NationalInstruments.Controls.Tables;
using NationalInstruments.Controls.Tables.View;
using NationalInstruments.Controls.Tables.ViewModel;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.ViewModel;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.View
{
    public partial class FiniteStateMachineSctEditControl : DocumentEditControl
    {
        public const string FiniteStateMachineEditControlUniqueId = "NI.CompactRio.FiniteStateMachine.FiniteStateMachineSctEditor";

        public FiniteStateMachineConfigurationSctDocumentViewModel DocumentViewModel { get; private set; }

        public FiniteStateMachineSctEditControl()
        {
            InitializeComponent();
        }

        protected override void Initialize()
        {
            base.Initialize();
            // The root element must be a FiniteStateMachineDefinition; any other type makes this
            // cast throw.
            FiniteStateMachineDefinition finiteStateMachineDefinition = (FiniteStateMachineDefinition)this.EditorInfo.RootElement;
            DocumentViewModel = new FiniteStateMachineConfigurationSctDocumentViewModel(finiteStateMachineDefinition.ConfigurationDataSource);
            ConfigurationTable.DataContext = DocumentViewModel.ConfigurationTableViewModel;
            // This behavior supplies the custom cell templates and turns on inline editing of
            // Int32 and double columns.
            ConfigurationTable.DataGridBehavior = new IOConfigurationDataGridBehavior();

            // The toolbar gets the same table view model the table is bound to, so its commands
            // act on what is shown.
            ToolBarViewModel toolbar = new ToolBarViewModel(DocumentViewModel.ConfigurationTableViewModel);
            toolbar.Initialize(_sctToolBar);
        }
    }
}
