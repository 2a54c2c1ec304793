using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor.View;
using NationalInstruments.Composition;
using NationalInstruments.Controls.Shell;
using NationalInstruments.Core;
using NationalInstruments.Design;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Envoys;
using NationalInstruments.Shell;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor.ViewModel
{
    /// <summary>
    /// View model for the FSM transition wire.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal class TransitionViewModel : WireViewModel, IHelpContent
    {
        private WiringToolViewModel _wiringToolViewModel;
        private static readonly ResourceUri _upArrow = new ResourceUri(typeof(TransitionViewModel), "Resources/Diagram/ArrowHeadUp");
        private static readonly ResourceUri _downArrow = new ResourceUri(typeof(TransitionViewModel), "Resources/Diagram/ArrowHeadDown");
        private static readonly ResourceUri _leftArrow = new ResourceUri(typeof(TransitionViewModel), "Resources/Diagram/ArrowHeadLeft");
        private static readonly ResourceUri _rightArrow = new ResourceUri(typeof(TransitionViewModel), "Resources/Diagram/ArrowHeadRight");

        #region Contstructor

        /// <summary>
        /// View model for a transition
        /// </summary>
        /// <param name="element"></param>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling",
                         Justification = "Not something we intend to change")]
        public TransitionViewModel(Transition element)
            : base(element)
        {
            // Selection changes of segments are routed through the weak event manager so the view
            // model does not keep itself alive through the collection.
            CollectionChangedEventManager.AddListener(SelectedSegments, this);

            // A transition created without an owner gets no model observer, so it only hears about
            // changes to itself.
            Element owner = element.Owner;
            if (owner == null)
            {
                return;
            }
            ModelNotificationManagerExtensions.AddObserver(owner, this);

        }

        #endregion Contstructor

        /// <summary>
        /// Gets the Transition model object represented by this view model object.
        /// </summary>
        public Transition Transition => Model as Transition;

        /// <summary>
        /// Looked up once and cached, because terminal glyphs are requested on every render.
        /// </summary>
        private WiringToolViewModel WiringToolViewModel
        {
            get
            {
                if (_wiringToolViewModel == null)
                {
                    _wiringToolViewModel = EditControl.FindTool<WiringToolViewModel>();
                }

                return _wiringToolViewModel;
            }
        }


        #region IHelpContent Members
        /// <summary>
        /// Gets the FSM Transition help title
        /// </summary>
        public string HelpTitle => Resources.LocalizedStrings.TransitionHelpTitle;

        /// <summary>
        /// Gets the FSM Transition help summary
        /// </summary>
        public string HelpSummary => Resources.LocalizedStrings.TransitionHelpSummary;

        /// <summary>
        /// Gets the FSM Transition help url
        /// </summary>
        public string HelpURL => "nihelp://namespace=*installed*&version=*installed*&module=safety-manual&topic=transition".NotLocalized();
        #endregion

        #region WireViewModel Overrides

        /// <summary>
        /// Disallows the selection of segments.
        /// </summary>
        public override bool CanSelectSegments => false;

        /// <summary>
        /// Returns true if the Wire is broken and false if it is not.
        /// </summary>
        public override bool IsBroken => false;

        /// <summary>
        /// Gets whether or not this element can be moved.
        /// </summary>
        public override bool Moveable => true;

        /// <summary>
        /// Gets whether or not this element can be selected.
        /// </summary>
        /// <param name="source"></param>
        /// <returns>Whether or not this element can be selected</returns>
        public override bool IsSelectable(PlatformVisual source)
        {
            return true;
        }

        /// <summary>
        /// Gets the transition's nine grid data
        /// </summary>
        public override IEnumerable<NineGridData> IconData => Enumerable.Empty<NineGridData>();

        /// <summary>
        /// Gets called whenever a segment is added or removed to SelectedSegments.
        /// </summary>
        /// <param name="sender">Always the selected element.</param>
        /// <param name="e">Arguments of the collection change operation.</param>
        public void HandleSelectedSegmentsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged("Selection");
        }

        /// <summary>
        /// Creates the <see cref="PlatformVisual"/> designer for the view model.
        /// </summary>
        /// <param name="parent">The parent of the designer.</param>
        /// <returns>The newly created <see cref="PlatformVisual"/> designer.</returns>
        protected override PlatformVisual CreateVisualControl(PlatformVisual parent)
        {
            return new TransitionControl();
        }

        /// <summary>
        /// Deletes the selected element.
        /// </summary>
        public override void Delete(IDeleteContext context)
        {
            // Only the selected segments are deleted; with no selection, Delete does nothing even
            // though the transition itself is selected.
            if (SelectedSegments.Any())
            {
                Wire.DeleteSegments(SelectedSegments.ToList(), Wire.GetWiringBehavior());
            }
        }

        /// <summary>
        /// Method will be called from composite wire notification manager to notify any rerenders or bookkeeping updates required
        /// </summary>
        /// <param name="property">Brought over from split implementation</param>
        internal void NotifyPropertyChangedForCompositeWires(string property)
        {
        }

        /// <summary>
        /// Takes a WireTerminal and finds the appropriate nine grid data to represent it.
        /// </summary>
        /// <param name="terminal">The terminal to search for nine grid data for.</param>
        /// <returns>The nine grid data for the terminal.</returns>
        protected override NineGridData GetTerminalGlyph(WireTerminal terminal)
        {
            // A terminal keeps the base glyph, with no arrow, when its wireable terminal is not
            // inout and is not the end of the wire being previewed by the wiring tool; a null
            // wireable terminal counts as not inout.
            var keepBaseGlyph = terminal.ConnectedWireableTerminal?.Direction != Direction.InOut
                                && WiringToolViewModel.PreviewWiringEnd != terminal.ConnectedTerminal;

            Tunnel connectedTunnel = terminal.ConnectedWireableTerminal?.Owner as Tunnel;
            if (connectedTunnel != null)
            {
                // Connections to the inner side of a tunnel are never treated as the target end,
                // so they keep the base glyph.
                keepBaseGlyph |= connectedTunnel.InnerTerminals.Contains(terminal.ConnectedWireableTerminal);

                // First throws if the tunnel has no primary inner terminal, so every tunnel
                // reached here must own at least one.
                BorderNodeTerminal innerTerminal = connectedTunnel.PrimaryInnerTerminals.First();

                // A tunnel whose inner input is wired, and not being previewed, already gets its
                // glyph from the base class.
                keepBaseGlyph |= innerTerminal.Connected
                              && innerTerminal.Direction == Direction.Input
                              && WiringToolViewModel.PreviewWiringEnd != innerTerminal;
            }

            // Only a plain target end gets an arrow head pointing into the state it reaches.
            if (!keepBaseGlyph)
            {
                ManhattanWireJoint manhattanWireJoint = terminal.Joint as ManhattanWireJoint;
                if (manhattanWireJoint != null)
                {
                    ManhattanWireJointSiblingCollection manhattanAdjacentJoints = manhattanWireJoint.ManhattanAdjacentJoints;
                    ViewModelImageData viewModelImageData = new ViewModelImageData(this);
                    ResourceUri resourceUri = ResourceUri.Empty;
                    // The arrow points away from the adjacent joint, so a segment arriving from
                    // above draws a down arrow; top wins over left, right and bottom when several
                    // are set.
                    if (manhattanAdjacentJoints.TopJoint != null)
                    {
                        resourceUri = _downArrow;
                    }
                    else if (manhattanAdjacentJoints.LeftJoint != null)
                    {
                        resourceUri = _rightArrow;
                    }
                    else if (manhattanAdjacentJoints.RightJoint != null)
                    {
                        resourceUri = _leftArrow;
                    }
                    else if (manhattanAdjacentJoints.BottomJoint != null)
                    {
                        resourceUri = _upArrow;
                    }

                    // With no adjacent joint there is no direction to show, so the base glyph is
                    // used instead.
                    if (resourceUri != ResourceUri.Empty)
                    {
                        ZoomFidelity.LoadDataImage(viewModelImageData, resourceUri);

                        return viewModelImageData;
                    }
                }
            }

            // Reached for every case not handled above, including non-Manhattan joints.
            return base.GetTerminalGlyph(terminal);
        }

        /// <summary>
        /// Handles the model change notifications triggered due to a component insertion on the model.
        /// </summary>
        /// <param name="owner">Parent of the element that was added</param>
        /// <param name="newComponent">Added component</param>
        /// <param name="insertedAtIndex">Index where the component was added</param>
        /// <param name="transactionItem">Transaction item containing the change set information for this 
        /// change</param>
        public override void ComponentAdded(Element owner,
                                            Element newComponent,
                                            int insertedAtIndex,
                                            TransactionItem transactionItem)
        {
            base.ComponentAdded(owner, newComponent, insertedAtIndex, transactionItem);

            // Adding a transition, or something inside it, can change how the other transitions on
            // the diagram are drawn, so all of them are re-rendered.
            if (newComponent == Transition || owner == Transition)
            { // Make sure we invalidate other transitions when we add a new one.
                HandleInvalidatingDiagramTransitions(Transition.ContainingDiagram);
            }
        }

        /// <summary>
        /// Handles the model change notifications triggered due to a component removal on the model.
        /// </summary>
        /// <param name="owner">Parent of the element that was removed</param>
        /// <param name="oldComponent">Removed component</param>
        /// <param name="transactionItem">Transaction item containing the change set information for this 
        /// change</param>
        public override void ComponentRemoved(Element owner,
                                              Element oldComponent,
                                              TransactionItem transactionItem)
        {
            base.ComponentRemoved(owner, oldComponent, transactionItem);

            // && binds tighter than ||, so a removal from inside the transition counts only while
            // the transition still has an owner.
            if (oldComponent == Transition || Transition.Owner != null && owner == Transition)
            {
                // Make sure we invalidate other transitions when we remove one.
                // If the transition no longer has an owner, the diagram is
                // reached through the owner chain of the removed component.
                HandleInvalidatingDiagramTransitions(Transition.Owner != null
                    ? Transition.ContainingDiagram
                    : owner?.Owner?.Owner as Diagram);
            }
        }

        /// <summary>
        /// Descendant view models that wish to define custom rendering
        /// may override this property to culminate their own rendering data
        /// into a <see cref="WireRenderInfoEnumerable"/>.
        /// Single data sources can use the <see cref="WireRenderInfoEnumerable.FromBrush(PlatformBrush, double)"/> static constructor.
        /// </summary>
        public override WireRenderInfoEnumerable WireRenderInfo => WireRenderInfoEnumerable.FromBrush(Brushes.Black, 2.0);
        #endregion

        #region Utility Methods

        /// <summary>
        /// Re-renders every live transition on the diagram; a null diagram is ignored.
        /// </summary>
        private void HandleInvalidatingDiagramTransitions(Diagram containingDiagram)
        {
            if (containingDiagram == null)
            {
                return;
            }
            containingDiagram.Components
                             .OfType<Transition>()
                             .ForEach(t =>
                             {
                                 // Transitions being detached are skipped because their view
                                 // models are going away.
                                 if (t.IsDetachedOrDetaching())
                                {
                                    // Transition has already been removed from the model. ViewModel in process of going away.
                                    return;
                                }
                                 EditControl.FindViewModelForModelElement(t,
                                                                           new FindViewModelOptions(),
                                                                           viewModel =>
                                                                           {
                                                                               (viewModel as TransitionViewModel)?.InvalidateRender();
                                                                           });
                             });
        }
        #endregion Utility Methods

        #region Commands

        /// <summary>
        /// Callback for creating a transition condition on a FSM transition.
        /// </summary>
        /// <param name="parameter">Extra customized parameter.</param>
        /// <param name="selection">The current selection.</param>
        /// <param name="host">Composition host of the current document.</param>
        /// <param name="site">Edit site of this command's document.</param>
        public static void HandleCreateTransitionCondition(ICommandParameter parameter,
                                                           IEnumerable<IViewModel> selection,
                                                           ICompositionHost host,
                                                           DocumentEditSite site)
        {
            // Only the first selected transition is used; any further selected transitions are
            // ignored.
            TransitionViewModel transitionViewModel = selection.FirstOrDefault(selected => selected is TransitionViewModel)
                                                          as TransitionViewModel;

            if (transitionViewModel != null)
            {
                // Stays invalid when there is no context menu, for example a ribbon invocation,
                // leaving placement to CreateComment.
                SMPoint commentPosition = SMPoint.InvalidSMPoint;

                transitionViewModel.TransactionManager.BeginInteractiveTransaction("Inserting transition condition",
                                                                                   transitionViewModel);

                WireSegment nearestSegment = null;

                // Context menu uses this parameter to provide mouse position for the context menu.
                ContextMenuInfo contextMenuInfo = parameter.QueryService<ContextMenuInfo>().FirstOrDefault();

                if (contextMenuInfo != null)
                {
                    SMPoint viewMousePos = contextMenuInfo.ClickPosition.GetPosition(transitionViewModel.View);
                    // The click position is relative to the view, so the wire bounds offset turns
                    // it into diagram coordinates; a click at (5, 3) on a wire at (100, 40) gives
                    // (105, 43).
                    commentPosition = new SMPoint(viewMousePos.X + transitionViewModel.Wire.Bounds.X,
                                                  viewMousePos.Y + transitionViewModel.Wire.Bounds.Y);

                    nearestSegment = transitionViewModel.GetNearestWireSegment(contextMenuInfo.ClickPosition,
                                                                               transitionViewModel.View);
                }


                TransitionCondition transitionCondition;
                // Creation runs in a non-user transaction nested in the interactive one, so the
                // text typed next joins the same undo step.
                using (IActiveTransaction transaction =
                           transitionViewModel.TransactionManager.BeginTransaction("Creating and placing new transition condition", TransactionPurpose.NonUser))
                {
                    transitionCondition = transitionViewModel.Transition.CreateComment<TransitionCondition>(nearestSegment, commentPosition);

                    transaction.Commit();
                }

                // Open the text editor of the new condition so that the user can start typing.
                (transitionViewModel.EditControl.TryGetViewModelForModel(transitionCondition) as TransitionConditionViewModel)?
                    .BeginTextEditSyntaxEditor();

                // Selection is cleared so the text editor of the new condition keeps focus.
                transitionViewModel.ClearSelection(false);
            }
        }


        private static bool CanCreateTransitionCondition(ICommandParameter parameter,
                                                         IEnumerable<IViewModel> selection,
                                                         ICompositionHost host,
                                                         DocumentEditSite site)
        {
            Transition trans = selection.OfType<TransitionViewModel>().FirstOrDefault()?.Model as Transition;

            // A condition is created only where the transition supports one and has none yet.
            return trans != null && trans.Comment == null && trans.SupportsCondition;
        }

        /// <summary>
        /// Callback to determine whether the transition condition of a FSM transition can be set.
        /// </summary>
        /// <param name="selection">The current selection.</param>
        /// <param name="parameter">Extra customized parameter.</param>
        /// <param name="host">Composition host of the current document.</param>
        /// <param name="site">Edit site of this command's document.</param>
        private static bool CanSetTransitionCondition(ICommandParameter parameter,
                                                      IEnumerable<IViewModel> selection,
                                                      ICompositionHost host,
                                                      DocumentEditSite site)
        {
            TransitionViewModel transitionViewModel = GetTransitionViewModel(selection);

            if (transitionViewModel?.Transition.SupportsCondition == true)
            {
                Transition trans = transitionViewModel.Transition;

                // The text box shows the current condition, or an empty string when there is none.
                TextCommandParameter.SetText(parameter, trans?.Comment?.Text ?? string.Empty);

                return true;
            }

            // The text is cleared when the command is not available so stale text from an earlier
            // selection is not shown.
            TextCommandParameter.SetText(parameter, string.Empty);

            return false;
        }

        /// <summary>
        /// Callback for setting transition condition wire comment on a FSM transition.
        /// </summary>
        /// <param name="selection">The current selection.</param>
        /// <param name="parameter">Extra customized parameter.</param>
        /// <param name="host">Composition host of the current document.</param>
        /// <param name="site">Edit site of this command's document.</param>
        private static void SetTransitionCondition(ICommandParameter parameter,
                                                   IEnumerable<IViewModel> selection,
                                                   ICompositionHost host,
                                                   DocumentEditSite site)
        {

            TransitionViewModel transitionViewModel = GetTransitionViewModel(selection);

            if (transitionViewModel != null)
            {
                WireComment transitionConditionComment = transitionViewModel.Transition.ValidComment;
                string commandText = TextCommandParameter.GetText(parameter);

                // Equivalent to: no comment yet, or its text differs; an unchanged text opens no
                // transaction.
                if (transitionConditionComment != null &&
                        !transitionConditionComment.Text.Equals(commandText) ||
                    transitionConditionComment == null)
                {
                    CreateOrUpdateTransitionCondition(transitionConditionComment as TransitionCondition,
                                                      commandText, selection);
                }
            }
        }

        private static void CreateOrUpdateTransitionCondition(TransitionCondition transitionCondition,
                                                              string newCommentText,
                                                              IEnumerable<IViewModel> selection)
        {
            // The selection resolved here is the one that passed CanSetTransitionCondition, so the
            // result is expected to be non-null.
            TransitionViewModel transitionVM = GetTransitionViewModel(selection);
            Transition wire = transitionVM.Transition;
            ITransactionManager transactionManager = wire.TransactionManager;
            if (transitionCondition != null)
            {
                using (transactionManager.BeginAtomicAction())
                using (IActiveTransaction transaction = transactionManager.BeginTransaction("Update the WireComment", TransactionPurpose.User))
                {
                    transitionCondition.Text = newCommentText;
                    transaction.Commit();
                }
            }
            else
            {
                // The condition is placed on the first segment that has a joint touching the
                // destination state.
                WireSegment manhattanWireSegment = wire.Segments.FirstOrDefault(s =>
                    {
                        return s.Joints.Any(j =>
                            {
                                return j?.Terminal?.ConnectedTerminal?.GetFirstAncestorOfType<IState>() == wire.DestinationState;
                            });
                    });
                if (manhattanWireSegment != null)
                {
                    // Placed at the middle of the segment: a horizontal segment from left 10 to
                    // right 50 at top 20 gives (30, 20).
                    SMPoint commentLocation = manhattanWireSegment.Orientation == SpatialOrientation.Horizontal
                        ? new SMPoint((manhattanWireSegment.Left + manhattanWireSegment.Right) / 2.0f, manhattanWireSegment.Top)
                        : new SMPoint(manhattanWireSegment.Left, (manhattanWireSegment.Top + manhattanWireSegment.Bottom) / 2.0f);
                    // The transition resolved from the selection gets the condition, whether the
                    // transition, its condition or its priority is selected.
                    if (transitionVM != null)
                    {
                        using (transactionManager.BeginAtomicAction())
                        using (IActiveTransaction transaction = transactionManager.BeginTransaction("Update the WireComment", TransactionPurpose.User))
                        {
                            transitionVM.Transition.CreateComment<TransitionCondition>(manhattanWireSegment, commentLocation).Text = newCommentText;
                            transaction.Commit();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves a transition from a selected transition, condition or priority, in that order;
        /// returns null if none is selected.
        /// </summary>
        private static TransitionViewModel GetTransitionViewModel(IEnumerable<IViewModel> selection)
        {
            TransitionViewModel transitionViewModel = selection.OfType<TransitionViewModel>().FirstOrDefault();

            if (transitionViewModel == null)
            {
                transitionViewModel = selection.OfType<TransitionConditionViewModel>().FirstOrDefault()?.TransitionViewModel;
                if (transitionViewModel == null)
                {
                    transitionViewModel = selection.OfType<TransitionPriorityViewModel>().FirstOrDefault()?.TransitionViewModel;
                }
            }

            return transitionViewModel;
        }

        /// <summary>
        /// Provides the "Create Condition" command. It shows the text edit control so that the user can immediately
        /// start typing the condition (at the selected location on the selected transition).
        /// </summary>
        public static readonly ICommandEx CreateTransitionConditionCommand;
        /// <summary>
        /// Provides the "Transition Condition" command. This shows the wire comment edit control so that the user can
        /// create or view the transition condition.
        /// </summary>
        public static readonly ICommandEx TransitionConditionCommand;

        static TransitionViewModel()
        {
            CreateTransitionConditionCommand = new ShellSelectionRelayCommand(
                HandleCreateTransitionCondition,
                CanCreateTransitionCondition)
            {
                UniqueId = "NI.WiringCommands:CreateTransitionCondition",
                LabelTitle = Resources.LocalizedStrings.CreateWireCommentCommand_Name,
                LargeImageSource = ShellCommands.LoadResource("SourceModel/Design/Resources/WireComments_CreateComment_16x16.png"),
                SmallImageSource = ShellCommands.LoadResource("SourceModel/Design/Resources/WireComments_CreateComment_16x16.png"),
                Weight = 0.01,
            };

            // The text box command edits the condition of whichever transition the selection
            // resolves to.
            TransitionConditionCommand = new ShellSelectionRelayCommand(
                SetTransitionCondition,
                CanSetTransitionCondition)
            {
                UIType = "textBox",
                UniqueId = "NI.ShellCommands:WireCommentEditor",
                LabelTitle = Resources.LocalizedStrings.TransitionConditionCommand_Name,
            };

        }
        #endregion
    }
}
