/*
 * Reflector for compiler errors located at an analog input channel. The message goes on the
 * DfirRoot of the program info node, not on a node tied to the channel.
 */
using System.Text.RegularExpressions;
using NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler.Dfir;
using NationalInstruments.Dfir;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Compiler.Transforms.ErrorReflection.ErrorReflectors
{
    internal class AnalogInputErrorReflector : FunctionalSafetyErrorReflector
    {
        public AnalogInputErrorReflector(SmeeErrorJson jsonError) : base(jsonError)
        {
        }

        /// <summary>
        /// Matches only channels 0 to 3 in the form /analog_inputs/2:AI2. The index digit and the
        /// name digit are not checked against each other.
        /// </summary>
        public static bool IsAnalogInputError(SmeeErrorJson jsonError)
        {
            string path = jsonError.Location;
            return Regex.IsMatch(path, ErrorReflectionLocationHelpers.AnalogInputRegexString);
        }

        public override void ReflectError(Node target)
        {
            if (!(target is ProgramInfoNode programInfoNode))
            {
                return;
            }

            programInfoNode.DfirRoot.SetDfirMessage(_message);
            ErrorReflected = true;
        }
    }
}
