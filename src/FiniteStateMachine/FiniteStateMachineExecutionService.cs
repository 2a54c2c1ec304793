/*
 * Registers a factory that supplies an execution service for finite state machine definition
 * models, and defines that service as a FunctionExecutionService with three hooks overridden. The
 * factory only builds the service through its Host. The service then skips debug-event listening,
 * leaves name lookups to the scope that holds the build spec, and supplies no function signature
 * cache.
 */
using System.Collections.Generic;
using NationalInstruments.Compiler;
using NationalInstruments.ComponentEditor.SourceModel;
using NationalInstruments.Core;
using NationalInstruments.CompactRio.FunctionalSafety.Common;
using NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler;
using NationalInstruments.ExecutionFramework;
using NationalInstruments.Linking;
using NationalInstruments.MocCommon.SourceModel;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Envoys;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine
{
    /// <summary>
    /// Factory for creating the FiniteStateMachineExecutionService.
    /// </summary>
    [ExportEnvoyServiceFactory(typeof(IExecutionService))]
    [ProvidedInterface(typeof(ILockDocument))]
    [BindsToModelDefinitionType("FiniteStateMachineDefinition", "http://www.ni.com/CompactRio/FunctionalSafety/Common")]
    [ImmediateBind]
    public class FiniteStateMachineExecutionServiceFactory : EnvoyServiceFactory
    {
        #region EnvoyServiceFactory Members

        protected override EnvoyService CreateService()
        {
            // A new service instance is made through the Host each time CreateService runs.
            return Host.CreateInstance<FiniteStateMachineExecutionService>();
        }

        #endregion  
    }

    /// <summary>
    /// Service responsible for building FiniteStateMachines.
    /// </summary>
    public class FiniteStateMachineExecutionService : FunctionExecutionService
    {
        protected override void AssureDocumentListeningToDebugEvents(IDebuggableFunction debuggable)
        {
            // Left empty, so no document is hooked up to debug events for these definitions.
            return;
        }

        protected override IEnumerable<Envoy> ResolveUnderDefaultBuildSpec(IQualifiedScope scopeContainingBuildSpec, QualifiedName name)
        {
            // Resolution is left entirely to the scope, under its default build spec, and the
            // envoys it returns are passed on unfiltered.
            return scopeContainingBuildSpec.ResolveUnderDefaultBuildSpec(name);
        }

        protected override FunctionDefinitionSignatureCache GetFunctionDefinitionSignatureCache(Envoy envoy)
        {
            // Every envoy gets null here, so the base class is given no signature cache for state
            // machine definitions.
            return null;
        }
    }
}
