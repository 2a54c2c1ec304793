/*
 * Reflector for compiler errors that point at a whole state machine diagram. The message is placed
 * on the diagram of the parallel state machine node whose name matches the parsed machine name.
 */
using System.Text.RegularExpressions;
using NationalInstruments.CompactRio.FunctionalSafety.Resources;
using NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler.Dfir;
using NationalInstruments.Dfir;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Compiler.Transforms.ErrorReflection.ErrorReflectors
{
    internal class DiagramNodeErrorReflector : FunctionalSafetyErrorReflector
    {
        public DiagramNodeErrorReflector(SmeeErrorJson jsonError): base(jsonError)
        {
        }

        /// <summary>
        /// Only a single segment such as /Main matches. Any further slash makes the test fail,
        /// which leaves state paths to the later reflectors.
        /// </summary>
        public static bool IsDiagramNodeError(SmeeErrorJson jsonError)
        {
            string path = jsonError.Location;

            return Regex.IsMatch(path, ErrorReflectionLocationHelpers.DiagramRegexString);
        }

        public override void ReflectError(Node target)
        {
            if (!(target is ParallelStateMachineNode stateMachineNode))
            {
                return;
            }

            // Nodes with other names are skipped, and ErrorReflected stays false until a match is
            // found.
            if (stateMachineNode.Name == _stateMachineName)
            {
                _message.AddAttribute(LocalizedStrings.StateMachineName, _stateMachineName);
                stateMachineNode.Diagram.SetDfirMessage(_message);
                ErrorReflected = true;
            }
        }
    }
}
