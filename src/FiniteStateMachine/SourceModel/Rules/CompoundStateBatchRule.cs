using System.Linq;
using NationalInstruments.Core;
using NationalInstruments.SourceModel;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel.Rules
{
  /// <summary>
  /// This rule is used to handle Compound State content changes
  /// </summary>
  public class CompoundStateBatchRule : BatchRule
  {
    /// <summary>
    /// This rule will only run in the ViewModel's Fed so far.
    /// </summary>
    public override ModelBatchRuleExecuteLevels InitializeForTransaction(IRuleInitializeContext context)
    {
      // The rule runs at application level only for state machine root diagrams or when no root is
      // set.
      if (context.IsRootElementUnsetOrMatches<FiniteStateMachineRootDiagram>())
        return ModelBatchRuleExecuteLevels.Application;

      return ModelBatchRuleExecuteLevels.None;
    }

    /// <summary>
    /// This is the same behavior as the default Resize / border node relationship,
    /// except when the border node is change as part of the compound state.
    /// </summary>
    protected override void OnBeginExecuteTransactionItems(IRuleExecuteContext context)
    {
      if (context.ShouldRunIntermediateRules)
      {
        // Border nodes are handled first so their placement is settled before the compound state
        // and state resizes are applied.
        HandleBorderNodeBoundsChanges(context.MergeItems<BoundsChangeMerger<BorderNode>>());

        BoundsChangeMerger<CompoundState> boundsChanges = context.MergeItems<BoundsChangeMerger<CompoundState>>();
        HandleCompoundStateBoundsChanges(boundsChanges);

        BoundsChangeMerger<State> statesChanges = context.MergeItems<BoundsChangeMerger<State>>();
        HandleStateBoundsChanges(statesChanges);
      }

      // Prevent the rest of the default implementation from executing
      ProcessTransactionItems = false;
    }

    /// <summary>
    /// Called when a border node's bounds has changed
    /// </summary>
    private void HandleBorderNodeBoundsChanges(BoundsChangeMerger<BorderNode> boundsChanges)
    {
      foreach (BoundsChange<BorderNode> bc in boundsChanges)
      {
        BorderNode borderNode = bc.TargetElement;
        if (borderNode.Structure is CompoundState)
          ViewElementOverlapHelper.PreventBorderNodeOverlap(borderNode.Structure);
      }
      
      CoreBatchRule.HandleBorderNodeChanges<CompoundState>(boundsChanges);
    }

    /// <summary>
    /// Called when the bounds of a compound state has changed
    /// </summary>
    private void HandleCompoundStateBoundsChanges(BoundsChangeMerger<CompoundState> boundsChanges)
    {
      foreach (BoundsChange<CompoundState> changes in boundsChanges)
      {
        SMRect oldBounds = changes.OldBounds;
        SMRect newBounds = changes.NewBounds;
        if (changes.IsResize)
        {
          CompoundState compoundState = changes.TargetElement;
          // Resizing from the left or top edge moves the origin; border nodes are moved back by
          // that delta so they keep their absolute position on the docked axis. For example, a
          // left edge moving from 100 to 80 gives deltaX -20, and nodes shift by +20.
          float deltaX = newBounds.Left - oldBounds.Left;
          float deltaY = newBounds.Top - oldBounds.Top;
          foreach (BorderNode borderNode in compoundState.BorderNodes)
          {
            if (BorderNode.GetBorderNodeDockingAxis(borderNode.Docking) == BorderNodeDockingAxis.Vertical)
              borderNode.Left -= deltaX;
            else
              borderNode.Top -= deltaY;
          }

          // After the shift, nodes may overlap or leave the border, so overlap is resolved first
          // and docking is restored afterwards.
          ViewElementOverlapHelper.PreventBorderNodeOverlap(compoundState);

          compoundState.BorderNodes.ForEach(e => e.EnsureDocking());
        }
      }
    }

    /// <summary>
    /// Called when a state's bounds has changed
    /// </summary>
    private void HandleStateBoundsChanges(BoundsChangeMerger<State> statesChanges)
    {
      foreach (BoundsChange<State> bc in statesChanges)
      {
        if (bc.IsResize)
        {
          State state = bc.TargetElement;
          // Only resizes are handled; a plain move of a state needs no layout change here.
          state.Resize();
        }
      }
    }
  }
}
