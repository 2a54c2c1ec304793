/*
 * Walks the state machine nodes and offers each node to every error reflector in turn. Afterwards,
 * the caller can ask whether every reflector found its target.
 */
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Compiler.Transforms.ErrorReflection.ErrorReflectors;
using NationalInstruments.Dfir;
using NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler.Dfir;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Compiler.Transforms.ErrorReflection
{
    internal class ErrorReflectionVisitor : StateMachineNodeVisitor
    {
        private readonly List<IFiniteStateMachineErrorReflector> _reflectors;

        public ErrorReflectionVisitor(IEnumerable<IFiniteStateMachineErrorReflector> reflectors)
        {
            // The sequence is copied into a list so that it is enumerated only once, even though
            // it is walked again for every node.
            _reflectors = reflectors.ToList();
        }

        protected override void VisitNode(Node node)
        {
            base.VisitNode(node);
            foreach (IFiniteStateMachineErrorReflector reflector in _reflectors)
            {
                reflector.ReflectError(node);
            }
        }

        /// <summary>
        /// Also returns true when there are no reflectors, because All over an empty list is true.
        /// </summary>
        public bool AllReflectorsActuallyReflected()
        {
            return _reflectors.All(n => n.ErrorReflected);
        }
    }
}
