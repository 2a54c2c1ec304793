using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using NationalInstruments.Design;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor.View.SplineWiring
{
    [ExcludeFromCodeCoverage]
    internal class SplineWireControl : WireControl
    {
        private ItemsControl _endpoints;

        /// <summary>
        /// Initializes a new instance of the SplineWireControl class
        /// </summary>
        public SplineWireControl()
        {
            // Uses the plain WireControl style. A PART_endpoints of another type makes the cast
            // below throw, and a missing one leaves Endpoints null.
            DefaultStyleKey = typeof(WireControl);
        }

        /// <summary>
        /// Called when the template of the control has changed.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _endpoints = (ItemsControl)GetTemplateChild("PART_endpoints");
        }

        internal ItemsControl Endpoints => _endpoints;
    }
}
