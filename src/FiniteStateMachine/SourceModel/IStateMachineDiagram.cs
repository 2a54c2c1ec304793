using NationalInstruments.SourceModel;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel
{
    /// <summary>
    /// IStateMachineDiagram abstraction provides access to the state machine diagram functions.
    /// </summary>
    internal interface IStateMachineDiagram
    {
        /// <summary>
        /// Tells whether the given state is the diagram's initial state.
        /// </summary>
        bool HasInitialState(IState state);

        /// <summary>
        /// Clears the initial state, leaving the diagram without one.
        /// </summary>
        void RemoveInitialState();

        /// <summary>
        /// Diagram edits go through this manager so they can be grouped and undone.
        /// </summary>
        ITransactionManager TransactionManager { get; }

        bool SignalsCollapsed { get; set; }
    }
}
