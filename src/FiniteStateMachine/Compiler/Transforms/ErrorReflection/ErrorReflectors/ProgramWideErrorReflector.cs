/*
 * Reflector for errors located at the program root or at program_info. The message goes on the
 * DfirRoot of the program info node.
 */
using NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler.Dfir;
using NationalInstruments.Dfir;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Compiler.Transforms.ErrorReflection.ErrorReflectors
{
    internal class ProgramWideErrorReflector : FunctionalSafetyErrorReflector
    {
        public ProgramWideErrorReflector(SmeeErrorJson jsonError) : base(jsonError)
        {
        }

        public static bool IsProgramWideError(SmeeErrorJson jsonError)
        {
            // Only these two exact strings match. Because this test runs first in the transform,
            // /program_info is claimed here before the diagram pattern, which would also accept
            // it.
            return jsonError.Location.Equals(@"/") || jsonError.Location.Equals(@"/program_info");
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
