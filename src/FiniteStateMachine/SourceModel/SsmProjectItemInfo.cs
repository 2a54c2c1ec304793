/*
 * Binds a project item info service to finite-state-machine definitions in the functional-safety
 * namespace; the factory creates it through the host, and it takes all behavior from its base
 * class.
 */
using NationalInstruments.CompactRio.FunctionalSafety.Common;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel;
using NationalInstruments.Core;
using NationalInstruments.MocCommon.SourceModel;
using NationalInstruments.ProjectExplorer;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Envoys;
using NationalInstruments.SourceModel.Persistence;


namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel
{
  /// <summary>
  /// Exports this factory as the IProjectItemInfo provider for envoys of that definition type.
  /// </summary>
  [ExportEnvoyServiceFactory(typeof(IProjectItemInfo))]
  [ProvidedInterface(typeof(IProjectItemProvideContextMenuItems))]
  [BindsToModelDefinitionType(FiniteStateMachineDefinition.ElementName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName)]
  public class FiniteStateMachineProjectItemInfoServiceFactory : EnvoyServiceFactory
  {
    protected override EnvoyService CreateService()
    {
      // Each call asks the host for a new service instance; this factory adds no fields.
      return Host.CreateInstance<FiniteStateMachineProjectItemInfoService>();
    }
  }

  /// <summary>
  /// The same binding as the factory keeps service and factory matched to one definition type.
  /// </summary>
  [ProvidedInterface(typeof(IProjectItemProvideContextMenuItems))]
  [BindsToModelDefinitionType(FiniteStateMachineDefinition.ElementName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName)]
  public class FiniteStateMachineProjectItemInfoService : ProjectItemInfoSourceFileReferenceDefaultService
  {
  }
}
