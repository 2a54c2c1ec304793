using System.Linq;
using NationalInstruments.SourceModel;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel.Rules
{
  /// <summary>
  /// This rule is used to update the bounds of priorities when transitions move
  /// </summary>
  public class TransitionBatchRule : BatchRule
  {
    /// <summary>
    /// This rule will only run in the ViewModel's Fed so far.
    /// </summary>
    public override ModelBatchRuleExecuteLevels InitializeForTransaction(IRuleInitializeContext context)
    {
      if (context.IsRootElementUnsetOrMatches<FiniteStateMachineRootDiagram>())
        return ModelBatchRuleExecuteLevels.Application;

      return ModelBatchRuleExecuteLevels.None;
    }

    /// <summary>
    /// Makes sure that the bounds for all proceeding priorities are updated.
    /// </summary>
    protected override void OnBeginExecuteTransactionItems(IRuleExecuteContext context)
    {
      if (context.ShouldRunIntermediateRules)
      {
        var boundsChanges = context.MergeItems<BoundsChangeMerger<Transition>>();
        foreach (BoundsChange<Transition> bc in boundsChanges)
        {
          Transition transition = bc.TargetElement;
          Element diagram = transition.GetFirstAncestorOfType<Diagram>();
          // Priorities are children of the diagram, not of the transition, so they must be found
          // through the diagram's components when the wire moves.
          var priorities = diagram?.Components.OfType<TransitionPriority>().Where(p => ReferenceEquals(p.AttachedTo, transition));
          priorities?.ForEach(p => p.UpdateBounds());
        }
      }

      // Prevent the rest of the default implementation from executing
      ProcessTransactionItems = false;
    }
  }
}
