/*
 * Exports a factory, bound to the "FunctionalSafetyModuleTarget" keyword, that creates the target
 * services for that target. The services build their compiler lazily once attached to an envoy,
 * and report no deployer and no execution target. OnAttached must run before Compiler is read.
 */
using System;
using NationalInstruments.Compiler;
using NationalInstruments.SourceModel.Envoys;
using NationalInstruments.Core;
using NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler;
using NationalInstruments.ExecutionFramework;

namespace NationalInstruments.CompactRio.FunctionalSafety.Compiler
{
    /// <summary>
    /// Represents an Exported target compiler service for the Finite State Machine target plus software.
    /// </summary>
    [ExportEnvoyServiceFactory(typeof(NationalInstruments.Compiler.ITargetCompilerServices))]
    [BindsToKeyword("FunctionalSafetyModuleTarget")]
    [TargetModel("FunctionalSafetyModuleTarget", typeof(FunctionalSafetyTargetDefinition), typeof(ITargetCompilerServices))]
    public class FunctionalSafetyTargetCompilerServicesFactory : EnvoyServiceFactory
    {
        /// <inheritdoc />
        protected override EnvoyService CreateService()
        {
            // Each call returns a new services instance, so no compiler is shared between services
            // objects.
            return new FunctionalSafetyTargetCompilerServices();
        }
    }

    /// <summary>
    /// Represents the target services for the Functional Safety target.
    /// </summary>
    internal class FunctionalSafetyTargetCompilerServices : TargetServices
    {
        /// <inheritdoc cref="TargetServices.Compiler" />
        public override TargetCompiler Compiler { get { return _compiler.Value; } }

        /// <inheritdoc cref="TargetServices.DeployTarget" />
        public override TargetDeployer DeployTarget { get { return null; } }

        /// <inheritdoc cref="NationalInstruments.Compiler.TargetServices.OnAttached(NationalInstruments.SourceModel.Envoys.Envoy)" />
        protected override void OnAttached(Envoy associatedEnvoy)
        {
            base.OnAttached(associatedEnvoy);
            // Host, the project's persistent cache and the qualified name are read only when
            // Compiler is first accessed, not here. The default Lazy mode builds the compiler at
            // most once. Attaching again replaces the Lazy and drops any compiler already built.
            _compiler = new Lazy<FunctionalSafetyTargetCompiler>(() => new FunctionalSafetyTargetCompiler(Host, PersistentCacheHelpers.GetPersistentCache(AssociatedEnvoy.Project), GetTargetQualifiedName()));
        }

        /// <summary>
        /// Stays null until OnAttached runs, so reading Compiler before then throws a
        /// NullReferenceException.
        /// </summary>
        private Lazy<FunctionalSafetyTargetCompiler> _compiler;

        /// <inheritdoc cref="NationalInstruments.Compiler.TargetServices.ExecutionTarget" />
        public override IExecutionTarget ExecutionTarget
        {
            // Returning null means this target offers nothing to execute on, as with DeployTarget.
            get { return null; }
        }
    }
}
