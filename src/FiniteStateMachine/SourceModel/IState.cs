using System.Collections.Generic;
using System.Linq;
using NationalInstruments.SourceModel;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel
{
    /// <summary>
    /// IState defines the abstraction for accessing, updating properties associated with a state, a sub-state
    /// of a ParallelState. IState also provides the abstraction for accessing the transitions
    /// associated with states.
    /// </summary>
    public interface IState
    {
        /// <summary>
        /// Whether this state is the one entered first; whether more than one state may be initial
        /// is left to the implementation.
        /// </summary>
        bool IsInitial { get; set; }

        /// <summary>
        /// Name associated with the state
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// The owner element of the state.
        /// </summary>
        Element Owner { get; }

        /// <summary>
        /// The outgoing transitions of this state, the source of DestinationStates and the
        /// transition priorities.
        /// </summary>
        IEnumerable<Transition> Transitions { get; }

        /// <summary>
        /// Signal values as free text; the editor view model exposes the same value for editing.
        /// </summary>
        string SignalValues { get; set; }

        /// <summary>
        /// The destination states from all the outgoing transitions
        /// </summary>
        IEnumerable<IState> DestinationStates { get; }

        /// <summary>
        ///  Updates transitions after a diagram change so that the transitions are valid.
        /// </summary>
        void UpdateTransitions();

        /// <summary>
        /// Remove transitions associated with the destination state.
        /// </summary>
        void RemoveDestination(IState destinationState);

        /// <summary>
        /// Get the transition priority associated with the destination state transition.
        /// </summary>
        /// <param name="destinationState"></param>
        /// <returns></returns>
        int GetTransitionPriority(IState destinationState);

        /// <summary>
        /// Set the transition priority for the destination state transition.
        /// </summary>
        /// <param name="destinationState"></param>
        /// <param name="priority"></param>
        void SetTransitionPriority(IState destinationState, int priority);
    }
}
