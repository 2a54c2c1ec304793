/*
 * Declares an empty Definition subclass that is exported as an IStandardDefinition. Its export
 * metadata uses the key "Definition", whose value is the model name constant declared in the
 * class.
 */
using System.ComponentModel.Composition;
using NationalInstruments.Composition;
using NationalInstruments.ComponentEditor;
using NationalInstruments.Core;
using NationalInstruments.SourceModel;
using NationalInstruments.TargetModel;
namespace NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler
{
    [PartNamespace(VersionConstants.ModuleTargetPartNamespace)]
    [Export(typeof(IStandardDefinition))]
    [ExportMetadata("Definition", FunctionalSafetyTargetModelName)]
    public class FunctionalSafetyTargetDefinition : Definition
    {
        /// <summary>
        /// Used both as the export metadata value and as a public name for other code.
        /// </summary>
        public const string FunctionalSafetyTargetModelName = "FunctionalSafetyModuleTarget";
    }
}
