namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.FaultsAndWarnings
{
    /// <summary>
    /// Enumeration of Fault Or Warning Types.
    /// </summary>
    public enum FaultOrWarningType
    {
        /// <summary>
        /// An open circuit fault.
        /// </summary>
        OpenCircuit,

        /// <summary>
        /// A digital overcurrent fault reported
        /// or detected by a module channel.
        /// </summary>
        DigitalOvercurrent,

        /// <summary>
        /// An analog overcurrent fault reported by a module
        /// channel.
        /// </summary>
        AnalogOvercurrent,

        /// <summary>
        /// A discrepancy fault. Reported when the readback
        /// value, for example, does not match the expected
        /// value.
        /// </summary>
        Discrepancy,

        /// <summary>
        /// A readback validation fault.
        /// </summary>
        Readback,

        /// <summary>
        /// A test pulse warning.
        /// </summary>
        TestPulse,

        /// <summary>
        /// A discrepancy warning.
        /// </summary>
        DiscrepancyWarning,

        /// <summary>
        /// An invalid fault. This fault is triggered if a fault condition is defined that is not valid for
        /// the channels in the configuration. For example, when an open circuit fault is expected on
        /// a sinking output channel.
        /// </summary>
        Invalid
    }
}
