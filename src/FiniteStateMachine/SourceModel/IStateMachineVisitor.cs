/*
 * Extends the function-definition visitor with one callback per state-machine element kind:
 * definition, root diagram, compound state, simple state and transition.
 */
using NationalInstruments.SourceModel;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel
{
    /// <summary>
    /// Interface for state machine visitor methods
    /// </summary>
    public interface IStateMachineVisitor : IFunctionDefinitionVisitor
    {
        void VisitFiniteStateMachine(FiniteStateMachineDefinition finiteStateMachineDefinition);
        void VisitRootStateMachine(FiniteStateMachineRootDiagram finiteStateMachineRootStateMachine);
        void VisitCompoundState(CompoundState compoundState);
        /// <summary>
        /// Takes the concrete State class rather than the IState abstraction.
        /// </summary>
        void VisitSimpleState(State state);
        void VisitTransition(Transition transition);
    }
}
