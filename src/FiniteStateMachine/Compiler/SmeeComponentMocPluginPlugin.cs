/*
 * Registers the SMEE component subtype with MEF as an IComponentMocPluginPlugin and supplies the
 * component framework with its SMEE-specific parts. These are a FunctionalSafetyMocReflector for
 * reflecting the source model, a fresh SmeeIRBuilder for building IR, no semantic transforms, and
 * SmeeRuntimeType as the runtime type. The subtype identifier and the runtime type name are both
 * the string "SMEE".
 */
using NationalInstruments.Compiler;
using NationalInstruments.Core;
using NationalInstruments.Dfir;
using NationalInstruments.Linking;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Envoys;
using NationalInstruments.MocCommon.Components.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Compiler
{
    /// <summary>
    /// The shared creation policy gives one plugin instance per composition container, so every
    /// importer sees the same object.
    /// </summary>
    [Export(typeof(IComponentMocPluginPlugin))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class SmeeComponentMocPluginPlugin : ComponentMocPluginPluginBase
    {
        internal static readonly string SkipSemanticAnalysisBuildSymbol = "SkipSemanticAnalysisSymbol".NotLocalized();
        /// <summary>
        /// A single static instance, and SmeeIRBuilder.RuntimeType returns this same object, so the
        /// plugin and its IR builder report an identical runtime type.
        /// </summary>
        public static readonly DfirRootRuntimeType SmeeRuntimeType = new DfirRootRuntimeType("SMEE");

        public override string ComponentSubtypeIdentifier => "SMEE".NotLocalized();

        public override MocReflector CreateMocReflector(ICompilableModel source,
                                                        ReflectionCancellationToken reflectionCancellationToken,
                                                        Envoy buildSpecSource,
                                                        SpecAndQName specAndQName)
        {
            // The cast throws InvalidCastException when source does not implement
            // IReflectableModel. ScheduledActivityManager and AdditionalErrorTexts are inherited
            // members passed through unchanged.
            return new FunctionalSafetyMocReflector((IReflectableModel)source, reflectionCancellationToken, ScheduledActivityManager, AdditionalErrorTexts, buildSpecSource, specAndQName);  
        }

        public override IComponentIRBuilder CreateIRBuilder()
        {
            return new SmeeIRBuilder();
        }

        public override IEnumerable<IDfirTransformBase> GetSemanticTransforms(BuildSpec buildSpec)
        {
            // Returns an empty sequence for every build spec, so the framework gets no semantic
            // transforms from this plugin.
            return Enumerable.Empty<IDfirTransformBase>();
        }

        /// <inheritdoc />
        public override DfirRootRuntimeType RuntimeType => SmeeRuntimeType;
    }
}
