using System.Collections.Generic;
using NationalInstruments.Core;
using NationalInstruments.SourceModel;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.ModelTranslation
{
    // Stores association between model elements and DFir nodes or terminals.
    internal class DfirBuilderMap
    {
        // Maps given source model elements into generated DFIR nodes.  Not all source model elements have
        // corresponding DFIR nodes; be sure to call this routine only for source model elements that are
        // expected to have DFIR nodes associated with them.
        public Dfir.Node GetDfirNode(Element element)
        {
            Log.Assert(2745764132, element != null, "DfirVIModelMap assertion failure");
            // The indexer throws KeyNotFoundException for an element that was never mapped; there
            // is no null fallback here, unlike GetDfirTerminal.
            return _modelToDfirNodeMap[element];
        }

        // Maps given DFIR node into source model element.  All DFIR nodes have a corresponding source model
        // element, so be sure to call this routine only when you have a valid DFIR node and want to find the
        // corresponding source model element.
        public Element GetModelElement(Dfir.Node node)
        {
            Log.Assert(2611315036, node != null, "DfirVIModelMap assertion failure");
            // Throws if the node was not registered through MapNode, so every DFIR node must be
            // mapped when it is created.
            return _dfirToModelNodeMap[node];
        }

        // Maps given source model terminal into DFIR terminal.  Null is returned if the source model terminal
        // has not been mapped.
        public Dfir.Terminal GetDfirTerminal(Terminal terminal)
        {
            Log.Assert(3091114802, terminal != null, "DfirVIModelMap assertion failure: tried to map null source model terminal.");
            // An unmapped terminal is an expected case and returns null; only a mapped entry
            // holding null is treated as a builder error.
            if (_modelToDfirTerminalMap.TryGetValue(terminal, out var mappedTerminal))
            {
                Log.AssertIsNotNull(360826265, mappedTerminal, "Can't find mapped DFIR terminal matching source model terminal.  DFIR builder should ensure this is always valid.");
                return mappedTerminal;
            }

            return null;
        }

        // Associates a DFir node with a source model element
        public void MapNode(Element element, Dfir.Node node)
        {
            Log.Assert(1911960781, element != null, "DfirVIModelMap assertion failure");
            Log.Assert(706020908, node != null, "DfirVIModelMap assertion failure");

            // Dictionary.Add throws on a duplicate key, so mapping the same element or node twice
            // fails rather than overwriting.
            _modelToDfirNodeMap.Add(element, node);
            // Both directions are written together so the forward and reverse maps stay in
            // one-to-one agreement.
            _dfirToModelNodeMap.Add(node, element);
        }

        // Associates a DFir terminal with a source model terminal
        public void MapTerminal(Terminal modelTerminal, Dfir.Terminal dfirTerminal)
        {
            Log.Assert(3049419731, modelTerminal != null, "DfirVIModelMap assertion failure");
            Log.Assert(2961195420, dfirTerminal != null, "DfirVIModelMap assertion failure");

            // As with nodes, a terminal can be mapped only once, and the reverse map is filled in
            // step.
            _modelToDfirTerminalMap.Add(modelTerminal, dfirTerminal);
            _dfirToModelTerminalMap.Add(dfirTerminal, modelTerminal);
        }

        private readonly Dictionary<Element, Dfir.Node> _modelToDfirNodeMap;
        private readonly Dictionary<Dfir.Node, Element> _dfirToModelNodeMap;
        private readonly Dictionary<Terminal, Dfir.Terminal> _modelToDfirTerminalMap;
        private readonly Dictionary<Dfir.Terminal, Terminal> _dfirToModelTerminalMap;

        /// <summary>
        /// Initializes a new instance of the <see cref="DfirBuilderMap"/> class.
        /// </summary>
        public DfirBuilderMap()
        {
            _modelToDfirNodeMap = new Dictionary<Element, Dfir.Node>();
            _dfirToModelNodeMap = new Dictionary<Dfir.Node, Element>();
            _modelToDfirTerminalMap = new Dictionary<Terminal, Dfir.Terminal>();
            _dfirToModelTerminalMap = new Dictionary<Dfir.Terminal, Terminal>();
        }
    }
}
