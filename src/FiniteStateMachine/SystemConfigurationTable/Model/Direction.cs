namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model
{
    /// <summary>
    /// Enumeration of Directions.
    /// </summary>
    public enum Direction
    {
        /// <summary>
        /// Input.
        /// </summary>
        Input,

        /// <summary>
        /// Output.
        /// </summary>
        Output,

        /// <summary>
        /// Bidirectional.
        /// </summary>
        Bidirectional
    }
}
