using NationalInstruments.SourceModel;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel.Rules
{
  /// <summary>
  /// Creates a <see cref="BatchRule"/> that is run to update the Priorities when transitions move
  /// </summary>
  [ExportBatchRuleFactory(typeof(FiniteStateMachineDefinition))]
  public sealed class TransitionBatchRuleFactory : BatchRuleFactory<TransitionBatchRule>
  {
  }
}
