using NationalInstruments.Core;
using NationalInstruments.Design;
using NationalInstruments.SourceModel;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor.ViewModel
{
    /// <summary>
    /// State Machine Tunnel View Model
    /// </summary>
    public class StateMachineTunnelViewModel : BorderNodeViewModel
    {
        /// <summary>
        /// Constructor for the State Machine Tunnel ViewModel
        /// </summary>
        public StateMachineTunnelViewModel(BorderNode element) : base(element)
        {
        }

        /// <summary>
        /// Gets the Mask Brush to be used for the View Model
        /// </summary>
        protected override PlatformBrush MaskBrush => PlatformBrushes.NIGrayBrush;
    }
}
