using System.Threading.Tasks;
using NationalInstruments.Dfir;

namespace NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler.Dfir
{
    /// <summary>
    /// Represents a DFIR node visitor for computing additional information for FS DFIR state machine nodes.
    /// </summary>
    internal interface IStateMachineNodeVisitor : INodeVisitor
    {
        #region Methods 

        /// <summary>
        /// Visit a StateMachineFrame node.
        /// </summary>
        /// <param name="frame">StateMachineFrame node.</param>
        /// <returns>Async task</returns>
        Task VisitStateMachineFrameAsync(StateMachineFrame frame);

        /// <summary>
        /// Visit a StateDfirNode node.
        /// </summary>
        /// <param name="stateNode">StateDfirNode node.</param>
        /// <returns>Async task</returns>
        Task VisitStateNodeAsync(StateDfirNode stateNode);

        /// <summary>
        /// Visit a ParallelStateMachineNode node.
        /// </summary>
        /// <param name="parallelStateNode">ParallelStateMachineNode node.</param>
        /// <returns>Async task</returns>
        Task VisitParallelStateMachineNodeAsync(ParallelStateMachineNode parallelStateNode);

        /// <summary>
        /// Visit a CompoundStateNode node.
        /// </summary>
        /// <param name="compoundStateNode">CompoundStateNode node.</param>
        /// <returns>Async task</returns>
        Task VisitCompoundStateNodeAsync(CompoundStateNode compoundStateNode);

        /// <summary>
        /// Visit a ProgramInfoNode node.
        /// </summary>
        /// <param name="programInfoNode">ProgramInfoNode node.</param>
        /// <returns>Async task</returns>
        Task VisitProgramInfoNodeAsync(ProgramInfoNode programInfoNode);

        #endregion
    }
}
