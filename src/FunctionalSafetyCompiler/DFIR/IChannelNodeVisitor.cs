using System.Threading.Tasks;
using NationalInstruments.Dfir;

namespace NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler.Dfir
{
    /// <summary>
    /// Represents a DFIR node visitor for computing additional information for FS DFIR channel nodes.
    /// </summary>
    internal interface IChannelNodeVisitor : INodeVisitor
    {
        #region Methods 

        /// <summary>
        /// Visit a DigitalInputNode node.
        /// </summary>
        /// <param name="node">DigitalInputNode node.</param>
        /// <returns>Async task</returns>
        Task VisitDigitalInputNodeAsync(DigitalInputNode node);

        /// <summary>
        /// Visit a DigitalOutputNode node.
        /// </summary>
        /// <param name="node">DigitalOutputNode node.</param>
        /// <returns>Async task</returns>
        Task VisitDigitalOutputNodeAsync(DigitalOutputNode node);

        /// <summary>
        /// Visit a UserLEDNode node.
        /// </summary>
        /// <param name="node">UserLEDNode node.</param>
        /// <returns>Async task</returns>
        Task VisitUserLEDNodeAsync(UserLEDNode node);

        /// <summary>
        /// Visit a AnalogInputNode node.
        /// </summary>
        /// <param name="node">AnalogInputNode node.</param>
        /// <returns>Async task</returns>
        Task VisitAnalogInputNodeAsync(AnalogInputNode node);

        /// <summary>
        /// Visit a VariableNode node.
        /// </summary>
        /// <param name="node">VariableNode node.</param>
        /// <returns>Async task</returns>
        Task VisitVariableNodeAsync(VariableNode node);

        /// <summary>
        /// Visit a ChannelFaultNode node.
        /// </summary>
        /// <param name="node">ChannelFaultNode node.</param>
        /// <returns>Async task</returns>
        Task VisitChannelFaultNodeAsync(ChannelFaultNode node);
        #endregion
    }
}
