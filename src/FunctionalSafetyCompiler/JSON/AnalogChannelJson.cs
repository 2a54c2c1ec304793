using System.Runtime.Serialization;

namespace NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler.JSON
{
    /// <summary>
    /// Serialized with DataContract member ordering; Order 21 to 26 places these after the base
    /// channel fields. LowLow and Hysteresis always emit, so a zero still appears in the JSON,
    /// while the other thresholds are dropped when zero.
    /// </summary>
    [DataContract]
    internal class AnalogChannelJson : IOChannelJson
    {
        /// <summary>
        /// Gets or sets the low low threshold to transition to the safety shutdown state.
        /// </summary>
        [DataMember(Name = "threshold_lowlow", EmitDefaultValue = true, Order = 21)]
        public int LowLowThreshold { get; set; }

        /// <summary>
        /// Gets or sets the low threshold to transition to warning state.
        /// </summary>
        [DataMember(Name = "threshold_low", EmitDefaultValue = false, Order = 22)]
        public int LowThreshold { get; set; }

        /// <summary>
        /// Gets or sets the high threshold to transition to warning state.
        /// </summary>
        [DataMember(Name = "threshold_high", EmitDefaultValue = false, Order = 23)]
        public int HighThreshold { get; set; }

        /// <summary>
        /// Gets or sets the high high threshold to transition to the safety shutdown state.
        /// </summary>
        [DataMember(Name = "threshold_highhigh", EmitDefaultValue = false, Order = 24)]
        public int HighHighThreshold { get; set; }

        /// <summary>
        /// Gets or sets the discrepancy current.
        /// </summary>
        [DataMember(Name = "discrepancy_current", EmitDefaultValue = false, Order = 25)]
        public int DiscrepancyCurrent { get; set; }

        /// <summary>
        /// Gets or sets the hysteresis which is added to margins to stop threshold oscillation.
        /// Margins that oscillate near the thresholds go in and out of fault.
        /// The purpose of hysteresis is to decrease threshold fluctuations.
        /// </summary>
        [DataMember(Name = "hysteresis", EmitDefaultValue = true, Order = 26)]
        public int Hysteresis { get; set; }
    }
}
