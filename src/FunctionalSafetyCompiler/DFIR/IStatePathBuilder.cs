namespace NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler.Dfir
{
    /// <summary>
    /// Interface used for generating unique state from the parent path.
    /// </summary>
    internal interface IStatePathBuilder
    {
        #region Methods

        /// <summary>
        /// Gets the state path for the current state within the state machine.
        /// </summary>
        /// <returns>State path.</returns>
        string GetStatePath();

        /// <summary>
        /// Gets the root diagram of the state within the state machine.
        /// </summary>
        /// <returns>Root diagram path for state machine state nodes.</returns>
        string GetRootDiagramName();

        #endregion
    }
}
