/*
 * Registers a process factory service for the functional safety target kind in the same system
 * model namespace. The factory applies a target software filter and accepts only the state machine
 * software kind, which it resolves from the helper at build time.
 */
using System.ComponentModel.Composition;

using NationalInstruments.CompactRio.FunctionalSafety.SystemDesigner.SystemModel;
using NationalInstruments.SourceModel;
using NationalInstruments.SystemModel;

namespace NationalInstruments.Restricted.CompactRio.FunctionalSafety.SystemDesigner.SystemDiagram.DocumentModel
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [ProcessServiceBuilder("http://www.ni.com/CompactRio/FunctionalSafety/SystemDesigner/SystemModel")]
    internal class ProcessServiceBuilder : IProcessServiceBuilder
    {
        /// <inheritdoc/>
        public void Build(IProcessServiceBuilderHelper helper)
        {
            helper.RegisterService<IProcessFactoryService, FunctionalSafetyTargetKind>(
            new ProcessFactoryService(new TargetFactorySoftwareFilter(), new[] { helper.GetKind<FunctionalSafetyStateMachineSoftwareKind>() }));
        }
    }
}
