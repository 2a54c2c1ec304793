/*
 * Reflector for errors located at a state. The message is placed on the state node whose state
 * path and root diagram name both equal the parsed location. Errors that carry an Expression
 * parameter are left to the transition reflector.
 */
using System.Linq;
using System.Text.RegularExpressions;
using NationalInstruments.CompactRio.FunctionalSafety.Resources;
using NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler.Dfir;
using NationalInstruments.Dfir;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Compiler.Transforms.ErrorReflection.ErrorReflectors
{
    internal class StateNodeErrorReflector : FunctionalSafetyErrorReflector
    {
        private static readonly string ExpressionString = "Expression:";
        private string _stateName;

        public StateNodeErrorReflector(SmeeErrorJson jsonError): base(jsonError)
        {
            // The last segment names the state: for /Main/Idle/Sub, the error location is
            // /Idle/Sub and the state name is Sub.
            _stateName = _errorLocation.Split('/').LastOrDefault();
        }

        public static bool IsStateNodeError(SmeeErrorJson jsonError)
        {
            string path = jsonError.Location;

            if (Regex.IsMatch(path, ErrorReflectionLocationHelpers.ComplexStateRegexString))
            {
                path = ErrorReflectionLocationHelpers.ReduceComplexLocation(path);
            }

            // Needs at least two segments, so /Main/Idle qualifies and /Main does not. A null
            // parameter list counts as having no Expression parameter.
            return Regex.IsMatch(path, ErrorReflectionLocationHelpers.SimpleStateRegexString) && 
                !(jsonError.Parameters?.Any(p => p.ParameterText.Contains(ExpressionString)) ?? false);
        }

        public override void ReflectError(Node target)
        {
            if (!(target is IStateNode stateNode))
            {
                return;
            }

            // The comparisons are ordinal, so any difference in case prevents a match.
            if (stateNode.GetStatePath().Equals(_errorLocation, System.StringComparison.Ordinal) 
                && stateNode.GetRootDiagramName().Equals(_stateMachineName, System.StringComparison.Ordinal))
            {
                _message.AddAttribute(LocalizedStrings.StateName_ErrorLabel, _stateName);
                _message.AddAttribute(LocalizedStrings.StateMachineName, _stateMachineName);
                target.SetDfirMessage(_message);
                ErrorReflected = true;
            }
        }

        protected override string ProcessErrorLocation(string locationIn)
        {
            return ErrorReflectionLocationHelpers.ReduceComplexLocation(locationIn);
        }
    }
}
