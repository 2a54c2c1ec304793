/*
 * Draws transitions as wires whose inner and outer stroke thickness stay at the transition
 * defaults and which show no type tooltip. On a root diagram, wire status and invalidation updates
 * also raise IsBroken and Selection change notices through the transition view model.
 */
using NationalInstruments.Design;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor.ViewModel;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel;
using NationalInstruments.SourceModel;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor.View
{
    internal class TransitionControl : WireControl
    {
        public TransitionControl()
        {
            InnerWireStrokeThickness = Transition.DefaultInnerWireThickness;
            OuterWireStrokeThickness = Transition.DefaultOuterWireThickness;
        }

        /// <summary>
        /// Ignores the given state, so the thickness is the same whatever presentation state is
        /// passed.
        /// </summary>
        protected override void UpdateStrokeThickness(WirePathPresentationState state)
        {
            InnerWireStrokeThickness = Transition.DefaultInnerWireThickness;
            OuterWireStrokeThickness = Transition.DefaultOuterWireThickness;
        }

        protected override void UpdateWireStatus()
        {
            base.UpdateWireStatus();
            // The notice is raised only for wires on a root diagram, and the view model is
            // expected to be a TransitionViewModel.
            if (Wire.Diagram is RootDiagram)
            {
                (ViewModel as TransitionViewModel).NotifyPropertyChangedForCompositeWires("IsBroken");
            }
        }

        protected override void InvalidateWire()
        {
            base.InvalidateWire();
            if (Wire.Diagram is RootDiagram)
            {
                (ViewModel as TransitionViewModel).NotifyPropertyChangedForCompositeWires("Selection");
            }
        }
        /// <summary>
        /// Hides the data type tooltip for transitions.
        /// </summary>
        protected override bool DisplayTypeToolTip => false; 
    }
}
