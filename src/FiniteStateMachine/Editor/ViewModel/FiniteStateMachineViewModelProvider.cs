/*
 * Maps each source-model element type on the state machine root diagram control to a factory that
 * builds its view model. The export attributes let composition find this class as a view-model
 * provider for that control, and the NonShared policy gives each import its own instance. The
 * constructor registers every pairing up front through AddSupportedModel, so the base class can
 * pick the factory by an element's type.
 */
using System.ComponentModel.Design;
using NationalInstruments.Shell;
using NationalInstruments.Design;
using System.ComponentModel.Composition;
using NationalInstruments.MocCommon.Design;
using NationalInstruments.MocCommon.SourceModel;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor.View;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor.ViewModel
{
    /// <summary>
    /// This provides the view models for the <see cref="StateMachineRootDiagramControl"/>.
    /// </summary>
    [Export(typeof(IProvideViewModels))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportProvideViewModelsAttribute(typeof(StateMachineRootDiagramControl))]
    public class FiniteStateMachineViewModelProvider : ViewModelProvider
    {
        /// <summary>
        /// Initializes a new instance of the FiniteStateMachineViewModelProvider class.
        /// </summary>
        public FiniteStateMachineViewModelProvider()
        {
            AddSupportedModel<Comment>(e => new CommentViewModel(e));
            AddSupportedModel<Transition>(e => new TransitionViewModel(e));

            AddSupportedModel<FunctionalSafetyPlugin.Moc.SourceModel.SplineWire>(e => new ViewModel.SplineWireViewModel(e));
            AddSupportedModel<TransitionPriority>(e => new TransitionPriorityViewModel(e));
            AddSupportedModel<TransitionCondition>(e => new TransitionConditionViewModel(e));
            AddSupportedModel<CompoundState>(e => new FunctionalSafetyPlugin.Moc.ViewModel.CompoundStateViewModel(e));
            AddSupportedModel<FunctionalSafetyPlugin.Moc.SourceModel.SplineNode>(e => new ViewModel.SplineViewModel(e));
            AddSupportedModel<State>(e => new StateViewModel(e));
            // Diagram labels are the one type whose view model depends on the element. A label
            // attached to a CompoundState gets a CompoundStateLabelViewModel, and any other label
            // gets a DiagramLabelViewModel. The cast gives both branches of the conditional a
            // common type.
            AddSupportedModel<NationalInstruments.SourceModel.DiagramLabel>(
                e => (e.AttachedTo is CompoundState) ?
                     new CompoundStateLabelViewModel(e) :
                     (IElementViewModel)new DiagramLabelViewModel(e));
            AddSupportedModel<FiniteStateMachineRootDiagram>(e => new StateMachineRootDiagramViewModel(e));
            AddSupportedModel<StateMachineTunnel>(e => new StateMachineTunnelViewModel(e));
        }
    }
}
