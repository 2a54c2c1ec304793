namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel
{
    /// <summary>
    /// Interface for retrieving the help metadata for some IEditableDiagram
    /// </summary>
    internal interface IHelpContent
    {
        /// <summary>
        /// Title, summary and link shown as help for the diagram.
        /// </summary>
        string HelpTitle{ get; }
        string HelpSummary{ get; }
        string HelpURL{ get; }
    }
}
