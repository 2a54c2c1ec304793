using NationalInstruments.SourceModel;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model
{
    /// <summary>
    /// Interface defining rules for visiting a FunctionalSafetyConfigurationModel.
    /// </summary>
    internal interface IChannelVisitor : IElementVisitor
    {
        /// <summary>
        /// Visit channel
        /// </summary>
        /// <param name="channel">FunctionalSafetyConfigurable.</param>
        void VisitChannel(FunctionalSafetyConfigurable channel);

        /// <summary>
        /// Visit IO channel
        /// </summary>
        /// <param name="channel">IOChannel.</param>
        void VisitIOChannel(IOChannel channel);

        /// <summary>
        /// Visit configuration model
        /// </summary>
        /// <param name="functionalSafetyConfigurationModel">FunctionalSafetyConfigurationModel.</param>
        void VisitConfigurationModel(FunctionalSafetyConfigurationModel functionalSafetyConfigurationModel);
    }
}
