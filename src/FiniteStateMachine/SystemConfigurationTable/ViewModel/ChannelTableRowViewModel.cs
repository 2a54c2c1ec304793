using NationalInstruments.Controls.Tables.Model;
using NationalInstruments.Controls.Tables.ViewModel;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.ViewModel
{
    /// <summary>
    /// I/O Configuration table row view model. Child rows of parent channels.
    /// </summary>
    internal class ChannelTableRowViewModel : ContentTableRowViewModel
    {
        /// <summary>
        /// Constructs a variable channel table row view model.
        /// </summary>
        /// <param name="content">row content for the row.</param>
        /// <param name="dataSource">The data source to which this belongs.</param>
        /// <param name="tableViewModel"> I/O Configuration table view model.</param>
        public ChannelTableRowViewModel(IRowContent content, DataSource<IRowContent> dataSource, ConfigurationTableViewModel tableViewModel)
            : base(content, dataSource, tableViewModel)
        { }
    }
}
