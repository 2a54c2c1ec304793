namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model
{
    /// <summary>
    /// Enumeration of channel types.
    /// </summary>
    public enum ChannelType
    {
        /// <summary>
        /// DI channel.
        /// </summary>
        DigitalInput,

        /// <summary>
        /// DO channel.
        /// </summary>
        DigitalOutput,

        /// <summary>
        /// AI channel.
        /// </summary>
        Analog,

        /// <summary>
        /// Variable.
        /// </summary>
        Variable,

        /// <summary>
        /// Fault or warning.
        /// </summary>
        FaultOrWarning,

        /// <summary>
        /// Invalid.
        /// </summary>
        None
    }
}
