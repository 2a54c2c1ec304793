using System.ComponentModel.Composition;
using NationalInstruments.Compiler;
using NationalInstruments.Composition;
using NationalInstruments.Core;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.ModelTranslation;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Envoys;
using System;
using System.Collections.Generic;
using NationalInstruments.Dfir;
using NationalInstruments.ExecutionFramework;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Compiler;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Compiler
{
    /// <summary>
    /// MOC reflector for the FSM Machine.
    /// </summary>
    class FunctionalSafetyMocReflector : MocReflector
    {
        public FunctionalSafetyMocReflector(
            IReflectableModel source,
            ReflectionCancellationToken reflectionCancellationToken,
            IScheduledActivityManager scheduledActivityManager,
            IProvideErrorTextSingleton additionalErrorTexts,
            Envoy buildSpecSource,
            SpecAndQName specAndQName)
            : base(source, reflectionCancellationToken, scheduledActivityManager,
                   additionalErrorTexts, buildSpecSource, specAndQName) { }

        /// <summary>
        /// Copy constructor used by CopyMocReflector.
        /// </summary>
        public FunctionalSafetyMocReflector(MocReflector reflectorToCopy) : base(reflectorToCopy) { }

        /// <summary>
        /// Creates a deep-copy of the current MocReflector
        /// </summary>
        protected override MocReflector CopyMocReflector()
        {
            // Returns the derived type so copies made during reflection keep this reflector type.
            return new FunctionalSafetyMocReflector(this);
        }
    }

    /// <summary>
    /// This is the compiler service for a simple FSM Machine.  This exists on a per document basis.
    /// </summary>
    [NationalInstruments.SourceModel.Envoys.ExportEnvoyServiceFactory(typeof(NationalInstruments.Compiler.CompilerService))]
    [BindsToModelDefinitionType("FiniteStateMachineDefinition", "http://www.ni.com/CompactRio/FunctionalSafety/Common")]
    // BindOnTargeted is necessary here in order for the compiler definition to be created for the machine.
    // Since the FunctionalSafety Machine doesn't run within LabVIEW context the default setting of
    // BindOnTargeted must be overridden. See CQ5C279EC008101_UpdatingTargetSupportState for more info.
    [BindOnTargeted]
    public class FiniteStateMachineCompilerServiceFactory : EnvoyServiceFactory
    {
        /// <summary>
        /// Creates a FiniteStateMachineCompilerService 
        /// </summary>
        protected override EnvoyService CreateService()
        {
            return this.Host.CreateInstance<FiniteStateMachineCompilerService>();
        }
    }

    /// <summary>
    /// Compiler service for the FSM Machine
    /// </summary>
    public class FiniteStateMachineCompilerService
        : NationalInstruments.Compiler.CompilerService, IPartImportsSatisfiedNotification
    {
        private FiniteStateMachineMocPlugin _finiteStateMachineMocPlugin;

        /// <summary>
        /// <see cref="IPartImportsSatisfiedNotification.OnImportsSatisfied"/>
        /// </summary>
        public void OnImportsSatisfied()
        {
            // The plugin is built here, once imports are satisfied, because it needs the composed
            // Host.
            _finiteStateMachineMocPlugin = new FiniteStateMachineMocPlugin(Host, this);
        }

        /// <summary>
        /// <see cref="CompilerService.MocPlugin"/>
        /// </summary>
        protected override MocPlugin MocPlugin
        {
            // Null until OnImportsSatisfied has run.
            get { return _finiteStateMachineMocPlugin; }
        }
    }

    /// <summary>
    /// This is the MOC Plugin for the Fail-Safety Machine.
    /// </summary>
    internal class FiniteStateMachineMocPlugin : MocPlugin
    {
        private readonly IScheduledActivityManager _scheduledActivityManager;
        private ICompositionHost _host;

        internal static readonly string SkipSemanticAnalysisBuildSymbol
            = "SkipSemanticAnalysisSymbol".NotLocalized();

        /// <summary>
        /// Creates an instance of FiniteStateMachineMocPlugin.
        /// </summary>
        /// <param name="host">CompositionHost</param>
        /// <param name="compilerService">CompilerService</param>
        public FiniteStateMachineMocPlugin(ICompositionHost host, CompilerService compilerService)
                : base(host, compilerService)
        {
            _host = host;
            // The shared activity manager is taken once and passed to every reflector and
            // transform manager this plugin creates.
            _scheduledActivityManager = _host.GetSharedExportedValue<IScheduledActivityManager>();
        }


        /// <summary>
        /// Generate a MocTransformManager (which contains all of the DfirTransforms) and the SourceDfir for the specified sourcemodel.
        /// </summary>
        /// <param name="creationArguments">Contains the arguments used to generate the MocTransformManager and DFIR.</param>
        public override MocTransformManager GenerateMocTransformManagerAndSourceDfir(DfirCreationArguments creationArguments)
        {
            // The source model must be a FiniteStateMachineDefinition, otherwise the cast throws
            // InvalidCastException.
            var fsmDefinition = (FiniteStateMachineDefinition)creationArguments.SourceModel;

            // Runs when the builder finishes visiting, so the prebuild transform sees the complete
            // graph with a reflector for the same source model.
            Action<DfirBuilder, DfirRoot> visitFinalize = (dfirBuilder, root) =>
            {
                FunctionalSafetyMocReflector reflector = new FunctionalSafetyMocReflector(
                    (IReflectableModel)creationArguments.SourceModel,
                    creationArguments.ReflectionCancellationToken,
                    _scheduledActivityManager,
                    AdditionalErrorTexts,
                    creationArguments.BuildSpecSource,
                    creationArguments.SpecAndQName);
                creationArguments.PrebuildTransform(root, reflector, this);
            };

            DfirBuilder dfirBuilder =
                new DfirBuilder(creationArguments.CompileCancellationToken, visitFinalize);
            dfirBuilder.VisitFiniteStateMachine(fsmDefinition);

            DfirRoot dfirRoot = dfirBuilder.DfirRoot;
            // The runtime type is set before the transform manager is created so later transforms
            // see the machine type.
            dfirRoot.RuntimeType = Common.DfirRootRuntimeTypes.FiniteStateMachineType;

            return GenerateMocTransformManagerCore(creationArguments.SpecAndQName, dfirRoot, dfirBuilder, doReflection: true);
        }

        /// <summary>
        /// Generate a MocTransformManager for the specified specAndQName and sourceDfir.
        /// </summary>
        public override MocTransformManager GenerateMocTransformManager(SpecAndQName specAndQName, DfirRoot sourceDfir, CompileCancellationToken cancellationToken)
        {
            // Transform managers are only created together with their source graph through
            // GenerateMocTransformManagerAndSourceDfir.
            throw new NotSupportedException();
        }
        /// <summary>
        /// Gets the FunctionalSafetyMachines's DFIR root runtime type.
        /// </summary>
        public override DfirRootRuntimeType GetRuntimeType(IReadOnlySymbolTable symbolTable)
        {
            // This name gets added in front of Class_Init/Run_Init/Run_Method (see CQ5C279EC008101_UpdatingTargetSupportState).
            return new DfirRootRuntimeType("FunctionalSafetySMEEImage");
        }

        /// <summary>
        /// builderForOverloading and doReflection are accepted but not used here; error reflection
        /// is always added.
        /// </summary>
        private MocTransformManager GenerateMocTransformManagerCore(
            SpecAndQName specAndQName,
            DfirRoot sourceDfir,
            DfirBuilder builderForOverloading = null,
            bool doReflection = true)
        {
            var firstPassTransforms = new List<IDfirTransformBase>();
            // No resource transforms are added, so that list stays empty.
            var resourceTransforms = new List<IDfirTransformBase>();

            // Semantic analysis runs first unless the build spec skips it, then error reflection
            // maps compile errors back onto the source model.
            if (!specAndQName.BuildSpec.CompilerSymbols.TryGetSymbol(SkipSemanticAnalysisBuildSymbol, out Symbol skipSemanticAnalysis) || !bool.Parse(skipSemanticAnalysis.Value))
            {
                firstPassTransforms.Add(new Transforms.SemanticAnalysis.SemanticAnalysisTransform());
            }
            ReflectErrorsTransform.AddErrorReflection(firstPassTransforms);

            return new StandardMocTransformManager(
                specAndQName,
                sourceDfir,
                firstPassTransforms,
                resourceTransforms,
                _scheduledActivityManager);
        }
    }
}
