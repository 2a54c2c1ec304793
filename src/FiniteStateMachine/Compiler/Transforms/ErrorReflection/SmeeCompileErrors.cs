/*
 * Root of the error JSON: its "Error" array fills Errors, one SmeeErrorJson per element.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Compiler.Transforms.ErrorReflection
{
    [DataContract]
    internal class SmeeCompileErrors
    {
        [DataMember(Name = "Error")]
        public List<SmeeErrorJson> Errors { get; set; }
    }
}
