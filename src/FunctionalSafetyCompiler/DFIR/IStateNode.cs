using System.Collections.Generic;

namespace NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler.Dfir
{
    /// <summary>
    /// Represents a state node within a state machine.
    /// </summary>
    internal interface IStateNode : IStatePathBuilder
    {
        #region Properties

        /// <summary>
        /// Gets the list of actions in the state node.
        /// </summary>
        List<string> ActionList { get;  }

        /// <summary>
        /// State node name.
        /// </summary>
        string Name { get; }

        #endregion
    }
}
