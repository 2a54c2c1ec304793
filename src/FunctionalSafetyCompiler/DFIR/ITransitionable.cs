namespace NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler.Dfir
{
    /// <summary>
    ///  Interface used to support DFIR timing and color info for transitions.
    /// </summary>
    internal interface ITransitionable : IStatePathBuilder
    {
        #region Methods

        /// <summary>
        /// Associates a TransitionInfo with a particular node.
        /// </summary>
        void AddTransitionInfo(ITransitionable nextState, TransitionInfo info);

        /// <summary>
        /// Retrieves the TransitionInfo associated with a particular node.
        /// </summary>
        TransitionInfo GetTransitionInfo(ITransitionable nextState);

        /// <summary>
        /// The state with which this state is being associated.
        /// </summary>
        IStateNode AssociatedState { get; }

        #endregion
    }
}
