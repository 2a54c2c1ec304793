namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel
{
    /// <summary>
    ///  Enumeration specifying status of Safety Compile
    /// </summary>
    public enum SafetyCompileStatus
    {
        /// <summary>
        /// Indicates that the safety compile has not begun yet.
        /// </summary>
        CompileNotStarted = 0,

        /// <summary>
        /// Indicates that the target compile is still in progress.
        /// </summary>
        CompileInProgress = 1,

        /// <summary>
        /// Indicates that the compile has failed.
        /// </summary>
        CompileFailed = 2,

        /// <summary>
        /// Indicates that the compile has succeeded.
        /// </summary>
        CompileSucceeded = 3,

        /// <summary>
        /// Indicates that the compile succeeded with warnings.
        /// </summary>
        CompileSucceededWithWarnings = 4

    }
}
