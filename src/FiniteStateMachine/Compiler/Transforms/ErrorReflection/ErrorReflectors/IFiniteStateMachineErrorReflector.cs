namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Compiler.Transforms.ErrorReflection.ErrorReflectors
{
    /// <summary>
    ///  Interface for a node error reflector, which can be used to create fault and warning messages that 
    ///  appear in the diagram and other compiler error views (e.g., Message View and Errors and Warnings), using 
    ///  the errors that occur in the target compile process.
    /// </summary>
    public interface IFiniteStateMachineErrorReflector
    {
        /// <summary>
        /// Reflect error associated with a dfir node
        /// </summary>
        /// <param name="target"></param>
        void ReflectError(NationalInstruments.Dfir.Node target);

        /// <summary>
        /// Flag indicating whether an error was reflected for an element.
        /// The behavior can differ depending on whether multiple errors need to be 
        /// processed for the same element.
        /// </summary>
        bool ErrorReflected { get; }
    }
}
