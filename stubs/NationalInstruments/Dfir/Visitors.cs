// Stand-in for the host framework (NationalInstruments.Dfir): node visitors and wiring walks.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace NationalInstruments.Dfir
{
    /// <summary>What a node calls back when it accepts a visitor.</summary>
    public interface INodeVisitor
    {
        Task VisitNodeAsync(Node node);

        Task VisitDiagramAsync(Diagram diagram);

        Task VisitFrameAsync(Frame frame);

        Task VisitDfirRootAsync(DfirRoot dfirRoot);
    }

    /// <summary>
    /// Base visitor: every visit ends in <see cref="VisitNode"/>. A root visit walks the block diagram, a diagram
    /// visit walks its nodes (wires included); a frame visit does not walk the frame's diagram.
    /// </summary>
    public abstract class NodeVisitor : INodeVisitor
    {
        Task INodeVisitor.VisitNodeAsync(Node node) => VisitNodeAsync(node);

        Task INodeVisitor.VisitDiagramAsync(Diagram diagram) => VisitDiagramAsync(diagram);

        Task INodeVisitor.VisitFrameAsync(Frame frame) => VisitFrameAsync(frame);

        Task INodeVisitor.VisitDfirRootAsync(DfirRoot dfirRoot) => VisitDfirRootAsync(dfirRoot);

        protected virtual async Task VisitDfirRootAsync(DfirRoot dfirRoot)
        {
            await dfirRoot.BlockDiagram.AcceptVisitorAsync(this);
            await VisitNodeAsync(dfirRoot);
        }

        protected virtual async Task VisitDiagramAsync(Diagram diagram)
        {
            foreach (var node in diagram.Nodes.ToList())
            {
                await node.AcceptVisitorAsync(this);
            }

            await VisitNodeAsync(diagram);
        }

        protected virtual Task VisitFrameAsync(Frame frame) => VisitNodeAsync(frame);

        protected virtual Task VisitNodeAsync(Node node)
        {
            VisitNode(node);
            return Task.CompletedTask;
        }

        protected virtual void VisitNode(Node node)
        {
        }
    }

    public static class WiringHelpers
    {
        /// <summary>The node output terminal whose data reaches <paramref name="terminal"/>, back through wires and border nodes.</summary>
        public static Terminal GetUltimateSourceTerminal(Terminal terminal)
        {
            var current = terminal;
            var seen = new HashSet<Terminal>();
            while (current != null && seen.Add(current))
            {
                if (current.ParentNode is Wire wire)
                {
                    current = wire.SourceTerminal?.ConnectedTerminal;
                    continue;
                }

                if (current.Direction == Direction.Input)
                {
                    current = current.ConnectedTerminal;
                    continue;
                }

                var across = (current.ParentNode as BorderNode)?.GetOtherSideTerminals(current).FirstOrDefault(t => t.Direction == Direction.Input);
                if (across == null)
                {
                    return current;
                }

                current = across;
            }

            return null;
        }

        /// <summary>The node input terminals the data from <paramref name="terminal"/> reaches through wires and border nodes.</summary>
        public static IEnumerable<Terminal> GetUltimateSinkTerminalsThroughAllBorderNodes(Terminal terminal) =>
            Terminal.GetSinkTerminalsThroughAllTunnels(terminal);
    }
}
