/*
 * Data contracts for one error entry and its parameters. Several JSON names differ from the C#
 * names, such as ErrorNumber for Number and ErrorText for Text.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Compiler.Transforms.ErrorReflection
{
    [DataContract]
    internal class SmeeErrorJson
    {
        [DataMember(Name = "ErrorNumber")]
        public int Number { get; set; }

        /// <summary>
        /// This member is a public field rather than a property; DataMember serializes both. When
        /// it is absent from the JSON it stays null, just as a missing ErrorNumber leaves Number at
        /// 0.
        /// </summary>
        [DataMember(Name = "Parameters")]
        public List<SmeeErrorParameterJson> Parameters;

        [DataMember(Name = "ErrorText")]
        public string Text { get; set; }

        [DataMember(Name = "Location")]
        public string Location { get; set; }
    }

    [DataContract]
    internal class SmeeErrorParameterJson
    {
        [DataMember(Name = "ParameterNumber")]
        public int ParameterNumber { get; set; }

        [DataMember(Name = "ParameterText")]
        public string ParameterText { get; set; }

        [DataMember(Name = "Text")]
        public string Text { get; set; }
    }
}
