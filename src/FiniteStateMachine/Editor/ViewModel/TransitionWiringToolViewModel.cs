/*
 * Keeps the direction of state-machine transition terminals correct while a transition is being
 * wired: the start terminal is made an output, and an end terminal that is not yet connected is
 * made an input. When wiring finishes, a single existing condition comment is moved onto the final
 * segment of the transition. CreateInitialWiringTransaction must run before EndWiring, because it
 * records the start in _lastStart for the later lookup.
 */
using NationalInstruments.Core;
using NationalInstruments.Design;
using NationalInstruments.SourceModel;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor.ViewModel
{
    /// <summary>
    /// View model for the FSM transition wiring tool.
    /// </summary>
    internal class TransitionWiringToolViewModel : WiringToolViewModel
    {
        /// <summary>
        /// Read by GetCurrentWiringTransition when BeginTerminal is null, which is the case when
        /// wiring starts from a wire segment rather than from a terminal.
        /// </summary>
        private IWiringStart _lastStart;

        /// <inheritdoc />
        protected override void CreateInitialWiringTransaction(PlatformVisual presentationElement, IWiringStart start, ref DiagramPoint point, ref DiagramPoint mousePoint)
        {
            // Only a terminal start is flipped; a segment start is passed to the base unchanged.
            if (start is WireableTerminal beginTerminal && beginTerminal.Direction != Direction.Output)
            {
                // The flip is committed in its own transaction before the base wiring transaction
                // begins.
                using (var transaction = beginTerminal.TransactionManager.BeginTransaction("Reversing terminal direction", TransactionPurpose.Geometric))
                {
                    beginTerminal.Direction = Direction.Output;
                    transaction.Commit();
                }
            }

            _lastStart = start;
            base.CreateInitialWiringTransaction(presentationElement, start, ref point, ref mousePoint);
        }

        /// <inheritdoc />
        protected override IWiringEnd ChangeWiringTargetsIfNecessary(IWiringEnd wiringEnd, DiagramPoint currentPoint)
        {
            // A connected terminal keeps its direction, so the end of an existing wire is never
            // reversed.
            if (wiringEnd is WireableTerminal terminal && terminal.Direction != Direction.Input && !terminal.Connected)
            {
                terminal.Direction = Direction.Input;
            }

            return base.ChangeWiringTargetsIfNecessary(wiringEnd, currentPoint);
        }

        /// <inheritdoc />
        public override WireJoint PreviewEndOnTerminal(WireRouteHint userHint, WireableTerminal terminal, DiagramPoint currentPoint, List<Mapping<WireJoint>> jointMappings)
        {
            if (!terminal.Connected)
            {
                terminal.Direction = Direction.Input;
            }
            
            return base.PreviewEndOnTerminal(userHint, terminal, currentPoint, jointMappings);
        }

        /// <inheritdoc />
        public override void EndWiring(IWiringEnd wiringEnd, DiagramPoint position)
        {
            // Releasing on the empty diagram cancels the wiring and skips the condition move.
            if (wiringEnd is Diagram)
            {
                CancelWiring();
                return;
            }

            var wire = GetCurrentWiringTransition();
            Transition target = null;
            if (!(wire is null))
            {
                // When the wiring ends on another transition's segment, that transition's tree is
                // added here, so commented transitions on both sides count as candidates.
                var transitions = wire.GetTransitionTree().ToList();
                if (wiringEnd is WireSegment wireSegment)
                {
                    var targetTransition = wireSegment.Wire as Transition;
                    List<Transition> targetTransitions;

                    if (targetTransition is null)
                    {
                        targetTransitions = null;
                    }
                    else
                    {
                        targetTransitions = targetTransition.GetTransitionTree().ToList();
                    }

                    if (targetTransitions != null)
                    {
                        target = targetTransitions.First().FinalSegment();
                        transitions.AddRange(targetTransitions);
                    }
                }
                else
                {
                    target = wire.FinalSegment();
                }

                // For example, a tree with a commented transition A and an uncommented target B
                // gives candidates [A], and A's condition moves to B. With two commented
                // transitions, or when B already has a condition, nothing moves.
                var candidates = transitions.Where(t => !(t.Comment is null) && t != target).ToList();
                if (target != null && target.Comment == null && candidates.Count == 1)
                {
                    RollbackLastPreview();
                    var sourceComment = candidates.First().Comment;
                    // The atomic action groups the detach and the reattach into a single undoable
                    // step.
                    using (TransactionManager.BeginAtomicAction())
                    using (var transaction = TransactionManager.BeginTransaction("Moving transition condition to the correct transition", TransactionPurpose.Geometric))
                    {
                        if (sourceComment.AttachedTo is Wire attachedWire)
                        {
                            // Clearing the old wire's reference stops the condition from being
                            // attached to two wires at once.
                            attachedWire.Comment = null;
                        }
                        sourceComment.AttachedTo = target;
                        sourceComment.HandleWireParentChange();
                        transaction.Commit();
                    }
                }
            }

            base.EndWiring(wiringEnd, position);
        }

        /// <summary>
        /// Returns null when neither source yields a Transition; EndWiring then skips the move and
        /// goes straight to the base.
        /// </summary>
        private Transition GetCurrentWiringTransition()
        {
            if (BeginTerminal != null)
            {
                return BeginTerminal.ConnectedWire as Transition;
            }

            return (_lastStart as WireSegment)?.Wire as Transition;
        }
    }
}
