namespace NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler.Dfir
{
    /// <summary>
    /// Represents a sub state within a parallel state or a compound state.
    /// </summary>
    internal interface ISubStateNode : IStateNode
    {
        #region Properties 

        /// <summary>
        /// Gets whether the state node is the initial state within a parallel state or a compound state.
        /// </summary>
        bool IsInitial { get; }

        #endregion
    }
}
