/*
 * Supplies a StandardTargetInfoService as the target information service for targets that carry
 * the FunctionalSafetyModuleTarget keyword.
 */
using NationalInstruments.Core;
using NationalInstruments.SourceModel.Envoys;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine
{
    /// <summary>
    /// Factory for creating instances of the FiniteStateMachineTargetInfoService.
    /// </summary>
    [ExportEnvoyServiceFactory(typeof(ITargetInfoService))]
    [BindsToKeyword("FunctionalSafetyModuleTarget")]
    public class FiniteStateMachineTargetInfoServiceFactory : EnvoyServiceFactory
    {
        #region EnvoyServiceFactory Members

        protected override EnvoyService CreateService()
        {
            // A fresh standard service is returned per call, with nothing configured for the state
            // machine.
            return new StandardTargetInfoService();
        }

        #endregion
    }
}
