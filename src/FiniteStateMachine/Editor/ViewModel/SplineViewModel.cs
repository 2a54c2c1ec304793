/*
 * View model for a SplineNode on the diagram. It adds nothing to NodeViewModel except an empty
 * CreateCommandContent override, so the node contributes no command content of its own.
 */
using NationalInstruments.Core;
using NationalInstruments.Design;
using NationalInstruments.FunctionalSafetyPlugin.Moc.SourceModel;
using NationalInstruments.SourceModel;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor.ViewModel
{
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public class SplineViewModel : NodeViewModel
    {
        public SplineViewModel(SplineNode viewElement) : base(viewElement)
        {
        }

        public override void CreateCommandContent(ICommandPresentationContext context)
        {
        }
    }
}
