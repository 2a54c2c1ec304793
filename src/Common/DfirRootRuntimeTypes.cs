using NationalInstruments.Dfir;

namespace NationalInstruments.CompactRio.FunctionalSafety.Common
{
    /// <summary>
    /// Runtime type tags used to tell the two kinds of DfirRoot apart.
    /// </summary>
    internal class DfirRootRuntimeTypes
    {
        /// <summary>
        /// SMEE Runtime Type
        /// </summary>
        public static readonly DfirRootRuntimeType SmeeComponentType = new DfirRootRuntimeType("SmeeComponentType");

        /// <summary>
        /// Finite State Machine Runtime Type
        /// </summary>
        public static readonly DfirRootRuntimeType FiniteStateMachineType = new DfirRootRuntimeType("FiniteStateMachineType");
    }
}
