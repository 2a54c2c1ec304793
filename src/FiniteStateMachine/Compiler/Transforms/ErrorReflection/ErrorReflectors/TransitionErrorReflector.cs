/*
 * Reflector for errors in a transition condition. It looks for the wire whose transitionable end
 * nodes form a transition in the named state machine and whose condition text equals the error's
 * Expression parameter.
 */
using System.Linq;
using System.Text.RegularExpressions;
using NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler.Dfir;
using NationalInstruments.Dfir;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Compiler.Transforms.ErrorReflection.ErrorReflectors
{
    internal class TransitionErrorReflector : FunctionalSafetyErrorReflector
    {
        private static readonly string ExpressionParameterName = "Expression:";

        public TransitionErrorReflector(SmeeErrorJson jsonError): base(jsonError)
        {
        }

        public static bool IsTransitionError(SmeeErrorJson jsonError)
        {
            string path = jsonError.Location;

            if (Regex.IsMatch(path, ErrorReflectionLocationHelpers.ComplexStateRegexString))
            {
                path = ErrorReflectionLocationHelpers.ReduceComplexLocation(path);
            }

            // Uses the same state-shaped location as a state error, plus a parameter labelled with
            // Expression:, and that parameter is the only thing separating the two kinds.
            return Regex.IsMatch(path, ErrorReflectionLocationHelpers.SimpleStateRegexString)
                && jsonError.Parameters.Any(p => p.ParameterText.Contains(ExpressionParameterName));
        }

        public override void ReflectError(Node target)
        {
            if (!(target is Wire wire))
            {
                return;
            }

            // The first parameter labelled with Expression: supplies the condition text that is
            // compared below.
            SmeeErrorParameterJson errorParameterJson = _errorMessage.Parameters.Where(p => p.ParameterText.Contains(ExpressionParameterName)).FirstOrDefault();

            // Follows the wire back to its ultimate source, and forward through border nodes to
            // the first ultimate sink, then asks the source for its transition to that sink. A
            // source that is not transitionable leaves the info null.
            var sourceNode = WiringHelpers.GetUltimateSourceTerminal(wire.SourceTerminal)?.ParentNode as ITransitionable;
            var startingTransitionInfo = sourceNode?.GetTransitionInfo(WiringHelpers.GetUltimateSinkTerminalsThroughAllBorderNodes(wire.SourceTerminal)
                    .FirstOrDefault()?.ParentNode as ITransitionable);

            // All three checks must hold: transition info was found, the root diagram name
            // matches, and the condition text matches exactly.
            if (startingTransitionInfo != null &&
                sourceNode.GetRootDiagramName().Equals(_stateMachineName, System.StringComparison.Ordinal) &&
                errorParameterJson.Text.Equals(startingTransitionInfo.Condition, System.StringComparison.Ordinal))
            {
                wire.SetDfirMessage(_message);
                ErrorReflected = true;
            }
        }
    }
}
