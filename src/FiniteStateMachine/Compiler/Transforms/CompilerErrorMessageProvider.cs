/*
 * Exported through MEF as the compiler error-text provider for the
 * "FunctionalSafetyEditorCompileErrors" dictionary, the same name
 * FiniteStateMachineCommonErrorMessage puts in its descriptors. It serves descriptions from the
 * CompilerErrorDescription resources and offers no attribute titles or value translator.
 */
using System.Resources;
using NationalInstruments.Compiler;
using NationalInstruments.CompactRio.FunctionalSafety.Resources;
using System;
using System.ComponentModel.Composition;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Compiler.Transforms
{
    [Export(typeof(IProvideCompilerErrorText))]
    [ExportMetadata("ResourceDictionary", "FunctionalSafetyEditorCompileErrors")]
    internal class CompilerErrorMessageProvider : IProvideCompilerErrorText
    {
        private ResourceManager _description;
        public ResourceManager Descriptions
        {
            get
            {
                // The manager is created on first read and reused afterwards; nothing synchronizes
                // that first read, so concurrent first reads may each build one.
                if (_description == null)
                {
                    _description = new ResourceManager(typeof(CompilerErrorDescription));
                }
                return _description;
            }
        }

        public ResourceManager AttributeTitles => null;

        public Func<string, object, string> AttributeValuesTranslator => null;
    }
}
