/*
 * Draws the number that ranks one transition among the transitions leaving a state, as a wire
 * comment that is attached to a transition and is never generated. It keeps its source state,
 * reads the destination from the attached transition, takes its number from the source state in
 * UpdatePriority and places itself beside the source end of the wire in UpdateBounds. An owner
 * change refreshes the state's transitions and then the priority. Deleting the badge enlists an
 * undoable item that either restores the priority on undo or removes the destination from the
 * source state.
 */
using System.Linq;
using NationalInstruments.Core;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;
using NationalInstruments.CompactRio.FunctionalSafety.Resources;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel
{
    /// <summary>
    /// The transition priority element to show the order between transitions.
    /// </summary>
    public class TransitionPriority : WireComment
    {
        /// <summary>
        /// The priority property name.
        /// </summary>
        public static readonly string PriorityPropertyName = nameof(Priority);

        /// <summary>
        /// Backing field for AttachedTo; changes to it are enlisted with the transaction recruiter
        /// so they can be undone.
        /// </summary>
        private IViewElement _attachedTo;

        /// <inheritdoc />
        public TransitionPriority(IState state)
        {
            this.SourceState = state;
            // Starts at 1 until UpdatePriority reads a positive value from the source state.
            this.Priority = 1;
        }

        /// <inheritdoc />
        public override bool DoNotGenerateThisElement(
            ElementGenerationOptions options)
        {
            // The badge is only for display, so it is left out of generation whatever the options
            // are.
            return true;
        }

        /// <summary>
        /// Gets or sets the priority.
        /// </summary>
        public int Priority { get; set; }

        /// <summary>
        /// Gets the state where the transition begins.
        /// </summary>
        public IState SourceState { get; }

        /// <summary>
        /// Gets the wire segment where the priority belongs, considering it can have more than one segment.
        /// For example if the transition is a reflexive one and the priority needs to show if the priority
        /// is higher for a different state. 
        /// </summary>
        public WireSegment SourceSegment
        {
            get
            {
                // Takes the first segment that has a joint whose terminal connects into the source
                // state. The result is null when the badge is not attached to a transition or no
                // segment matches.
                return (AttachedTo as Transition)?.Segments.FirstOrDefault(s => s.Joints.Any(j => j.Terminal?.ConnectedTerminal.GetFirstAncestorOfType<IState>() == SourceState));
            }
        }

        /// <summary>
        /// Gets the state the transition ends.
        /// </summary>
        public IState DestinationState
        {
            get
            {
                return (AttachedTo as Transition)?.DestinationState;
            }
        }

        /// <inheritdoc />
        public override IViewElement AttachedTo
        {
            get
            {
                return _attachedTo;
            }

            set
            {
                if (_attachedTo != value)
                {
                    // The callback sets only the field, so undo and redo restore the old or new
                    // attachment without enlisting another item.
                    TransactionRecruiter.EnlistPropertyItem(this, nameof(AttachedTo), _attachedTo, value, (IViewElement t, TransactionItemCallbackReason _) => { _attachedTo = t; }, TransactionHints.Visual);
                    _attachedTo = value;
                }
            }
        }

        internal void UpdateBounds()
        {
            var size = Bounds.Size();

            var transition = AttachedTo as Transition;
            // Hides the badge when it is detached, when the transition is not in the Normal state,
            // or when the source state is not among the local source states. A null
            // LocalSourceStates makes the third test false, so in that case the badge is not
            // hidden.
            if (transition == null || transition.State != ElementState.Normal || !transition.LocalSourceStates?.Contains(SourceState) == true)
            {
                this.Visible = false;
                return;
            }

            this.Visible = true;
            SMPoint position;
            // For a wire with several segments, WiringHelpers places the badge along the source
            // segment. If that call fails, the badge stays visible but keeps its old point and
            // bounds.
            if (transition.Segments.Count != 1)
            {
                if (!WiringHelpers.GetPositionInSegment(SourceSegment, true, this.Point, true, size, out position))
                {
                    return;
                }
            }
            else
            {
                // With one segment, the badge is anchored to the hotspot of the wire terminal that
                // connects to the source state.
                var wireTerminal = SourceSegment.Joints.Select(j => j.Terminal).FirstOrDefault(t => t?.ConnectedTerminal?.GetFirstAncestorOfType<IState>() == SourceState);
                if (wireTerminal == null)
                {
                    return;
                }

                var hotspot = wireTerminal.Hotspot;
                switch (SourceSegment.Orientation)
                {
                    case SpatialOrientation.Horizontal:
                        // The offset is half the badge height plus 5. A badge 20 high gets +15
                        // when the source terminal is the bottom joint and -15 otherwise.
                        var vOffset = this.Height / 2f + 5;
                        if (SourceSegment.BottomJoint.Terminal != wireTerminal)
                        {
                            vOffset = vOffset * -1;
                        }

                        position = new SMPoint(hotspot.X, hotspot.Y + vOffset);
                        break;
                    case SpatialOrientation.Vertical:
                        // The same rule applies sideways: +Width/2+5 when the source terminal is
                        // the left joint, and the negated value otherwise.
                        var hOffset = this.Width / 2f + 5;
                        if (SourceSegment.LeftJoint.Terminal != wireTerminal)
                        {
                            hOffset = hOffset * -1;
                        }

                        position = new SMPoint(hotspot.X + hOffset, hotspot.Y);
                        break;
                    default:
                        // For any other orientation the point and bounds are left unchanged.
                        return;
                }
            }

            this.Point = position;
            // Centers the bounds on the new point, using the size captured before the move; a
            // 20x20 badge at (100,50) gets a rectangle starting at (90,40).
            this.Bounds = new SMRect(this.Point.OffsetBy(-size.Width * 0.5f, -size.Height * 0.5f), size);
        }

        /// <summary>
        /// Updates the priority from the source state.
        /// </summary>
        public void UpdatePriority()
        {
            var transition = this.AttachedTo as Transition;
            if (transition != null)
            {
                var destinationState = transition.DestinationState;
                var priority = SourceState.GetTransitionPriority(destinationState);
                // A priority of zero or less from the source state is ignored, so the previous
                // number stays.
                if (priority > 0)
                {
                    Priority = priority;
                    // Reports the new value through the transaction recruiter so that the change
                    // is recorded and observers of Priority are notified.
                    TransactionRecruiter.EnlistPropertyChanged(this, PriorityPropertyName);
                }
            }
        }

        /// <inheritdoc />  
        protected override void OnDeleting()
        {
            // Old and new values are both the current priority, so one callback can restore the
            // priority on undo and drop the destination on redo.
            TransactionRecruiter.EnlistPropertyItem(
                this,
                PriorityPropertyName,
                this.Priority,
                this.Priority,
                (value, reason) =>
                {
                    // Any reason other than Undo takes the removal branch, not only redo.
                    if (reason == TransactionItemCallbackReason.Undo)
                    {
                        SourceState.SetTransitionPriority(this.DestinationState, value);
                        SourceState.UpdateTransitions();
                    }
                    else
                    {
                        SourceState.RemoveDestination(this.DestinationState);
                    }
                },
                TransactionHints.Semantic | TransactionHints.Visual);
        }

        /// <inheritdoc />
        protected override void OnFirstAttach()
        {
            // Create the unique identifier if it has not been parsed
            if (this.UsesUniqueIdentifier)
            {
                if (this.Identifier.IsDefault())
                {
                    this.UpdateUniqueIdentifier();
                }
            }
        }

        /// <inheritdoc/>
        protected override void OnPropertyTransacted(TransactionItem item)
        {
            // Text edits and owner component changes end here and never reach the base handling;
            // every other property goes through the base.
            if (item.PropertyName == "Text" || item is OwnerComponentTransactionItem)
            {
                return;
            }

            base.OnPropertyTransacted(item);
        }

        /// <inheritdoc/>
        protected override void OnEveryOwnerChangedNonTransacting(Element oldOwner)
        {
            base.OnEveryOwnerChangedNonTransacting(oldOwner);
            // The state's transitions are refreshed before UpdatePriority, so the priority is read
            // after the refresh.
            this.SourceState.UpdateTransitions();
            this.UpdatePriority();
        }

        /// <inheritdoc />
        protected override IDocumentation CreateDocumentation()
        {
            // The documentation comes from the localized transition priority resource string.
            return ResourceBasedDocumentation.Retrieve(
                Host,
                this,
                LocalizedStrings.TransitionPriority);
        }
    }
}
