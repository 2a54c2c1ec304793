/*
 * Reflector for compiler errors located at a digital output channel. The message goes on the
 * DfirRoot of the program info node.
 */
using System.Text.RegularExpressions;
using NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler.Dfir;
using NationalInstruments.Dfir;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Compiler.Transforms.ErrorReflection.ErrorReflectors
{
    internal class DigitalOutputErrorReflector : FunctionalSafetyErrorReflector
    {
        public DigitalOutputErrorReflector(SmeeErrorJson jsonError) : base(jsonError)
        {
        }

        /// <summary>
        /// Accepts only /digital_outputs/N:DON with N from 0 to 7, for example
        /// /digital_outputs/3:DO3.
        /// </summary>
        public static bool IsDigitalOutputError(SmeeErrorJson jsonError)
        {
            string path = jsonError.Location;
            return Regex.IsMatch(path, ErrorReflectionLocationHelpers.DigitalOutputRegexString);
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
