/*
 * Holds a lookup from each Diagram to the StateNodeJson built for it. MapDiagram registers a
 * diagram once, and GetStateMachineJson returns the mapped object later, so a diagram must be
 * mapped before it is looked up.
 */
using NationalInstruments.Dfir;
using NationalInstruments.Core;
using System.Collections.Generic;

namespace NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler.JSON
{
    internal class JsonBuilderMap
    {
        private readonly Dictionary<Diagram, StateNodeJson> _diagramToStateMachineMap;

        public JsonBuilderMap()
        {
            _diagramToStateMachineMap = new Dictionary<Diagram, StateNodeJson>();
        }

        public StateNodeJson GetStateMachineJson(Diagram diagram)
        {
            // A null diagram fails the assertion; a diagram that was never mapped makes the
            // dictionary indexer throw KeyNotFoundException.
            Log.Assert(1888890, diagram != null, "JsonBuilderMap assertion failure");
            return _diagramToStateMachineMap[diagram];
        }

        public void MapDiagram(Diagram diagram, StateNodeJson jsonObj)
        {
            // Dictionary.Add throws ArgumentException if the diagram is already mapped, so each
            // diagram can be mapped only once.
            _diagramToStateMachineMap.Add(diagram, jsonObj);
        }
    }
}
