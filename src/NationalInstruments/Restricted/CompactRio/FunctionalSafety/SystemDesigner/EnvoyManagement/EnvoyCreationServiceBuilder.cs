/*
 * Registers a binding keyword service for the functional safety system model. The service links
 * the state machine software kind to the functional safety target kind through the single keyword
 * FunctionalSafetyModuleTarget. The part is shared, so one instance serves the model.
 */
using System.ComponentModel.Composition;
using NationalInstruments.SourceModel;
using NationalInstruments.CompactRio.FunctionalSafety.SystemDesigner.SystemModel;
using NationalInstruments.Core;
using NationalInstruments.SystemModel.Envoys;

namespace NationalInstruments.Restricted.CompactRio.FunctionalSafety.SystemDesigner.EnvoyManagement
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [ProcessServiceBuilder("http://www.ni.com/CompactRio/FunctionalSafety/SystemDesigner/SystemModel")]
    internal class EnvoyCreationServiceBuilder : IProcessServiceBuilder
    {
        public void Build(IProcessServiceBuilderHelper helper)
        {
            helper.RegisterEnvoyBindingKeywordService<FunctionalSafetyStateMachineSoftwareKind, FunctionalSafetyTargetKind>(
                new EnvoyBindingKeywordService(
                    new[] { (BindingKeyword)"FunctionalSafetyModuleTarget" }));
        }
    }
}
