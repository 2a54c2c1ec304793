/*
 * Registers a factory for targets that carry the FunctionalSafetyModuleTarget keyword; its
 * CreateService returns a new AllowSupportForItemsInScopeService as the items-in-scope rules.
 */
using NationalInstruments.CompactRio.FunctionalSafety.Common;
using NationalInstruments.CompactRio.FunctionalSafety.Common.SourceModel;
using NationalInstruments.Core;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Envoys;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine
{
    [ExportEnvoyServiceFactory(typeof(ICreateItemsInScopeRules))]
    [BindsToKeyword("FunctionalSafetyModuleTarget")]
    public class FiniteStateMachineInitializeServiceFactory : EnvoyServiceFactory
    {
        #region EnvoyServiceFactory Members

        protected override EnvoyService CreateService()
        {
            // No state is shared between calls, because each call returns its own instance.
            return new AllowSupportForItemsInScopeService();
        }

        #endregion
    }
}
