using System.Diagnostics.CodeAnalysis;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel;
using NationalInstruments.Core;
using NationalInstruments.DataTypes;
using NationalInstruments.SourceModel;

namespace NationalInstruments.FunctionalSafetyPlugin.Moc.SourceModel
{
    /// <summary>
    /// A fixed terminal.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class SplineNodeTerminal : NodeTerminal
    {
        #region Constructors

        /// <summary>
        /// Initializes an instance of <see cref="SplineNodeTerminal"/>.
        /// </summary>
        /// <param name="direction">The direction of the terminal.</param>
        /// <param name="dataType">The type of data this terminal is to encapsulate.</param>
        /// <param name="identifier">The unique identifer of the terminal within the node.</param>
        /// <param name="hotspot">The hotspot of the terminal.</param>
        public SplineNodeTerminal(Direction direction, NIType dataType, string identifier, SMPoint hotspot)
            : base(direction, dataType, identifier, hotspot)
        {

        }

        #endregion

        #region Properties

        /// <summary>
        /// Wiring behaviors for this terminal.
        /// </summary>
        public override IWiringBehavior WiringBehavior
        {
            // The wiring behavior is the TransitionBehavior of the enclosing
            // FiniteStateMachineDefinition. It is null when the terminal has no such ancestor, for
            // example before the node is placed in a state machine.
            get { return GetFirstAncestorOfType<Definition>() is FiniteStateMachineDefinition ? ((FiniteStateMachineDefinition)GetFirstAncestorOfType<Definition>()).TransitionBehavior : null; }
        }

        #endregion Properties
    }
}
