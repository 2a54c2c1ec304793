using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.FaultsAndWarnings;
using NationalInstruments.CompactRio.FunctionalSafety.Resources;
using NationalInstruments.DynamicProperties;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;
using NationalInstruments.CompactRio.FunctionalSafety.Common;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations
{
    /// <summary>
    /// Describes a dual output external test pulse configuration
    /// </summary>
    public class DualOutputTestPulseExternalConfiguration : DigitalChannelConfiguration
    {
        /// <summary>
        /// The element name and namespace pair is what the XML parser factory attribute matches
        /// when a saved table is loaded. Changing either one stops this configuration being read
        /// back from existing files.
        /// </summary>
        private const string ElementName = "DualOutputTestPulseExternalConfiguration";
        private const string XmlNamespace = FunctionalSafetyNamespaceSchema.ParsableNamespaceName;

        /// <summary>
        /// Initializes a new instance of the <see cref="DualOutputTestPulseExternalConfiguration"/> class.
        /// </summary>
        public DualOutputTestPulseExternalConfiguration()
        {
            // add the digital overcurrent fault
            AddComponent(new DigitalOvercurrentFault());
            // add the open circuit fault
            AddComponent(new OpenCircuitFault());
            // add the test pulse fault
            AddComponent(new TestPulseFault());
        }

        /// <summary>
        /// Gets the name of the configuration.
        /// </summary>
        /// <value>The name.</value>
        public override string Name
        {
            get
            {
                return LocalizedStrings.DualOutputTestPulseExternalConfiguration_Name;
            }
        }

        /// <summary>
        /// Gets the JSON Name of the configuration
        /// </summary>
        public override string JsonName
        {
            // This identifier is written to the generated JSON. It has to stay distinct from the
            // other configurations' JSON names, such as "test_pulse_external".
            get { return "dual_and_test_pulse_external"; }
        }

        /// <summary>
        /// Creates an instance of <see cref="DualOutputTestPulseExternalConfiguration" />.
        /// </summary>
        /// <param name="elementCreateInfo">Contains creation parameters for <see cref="DualOutputTestPulseExternalConfiguration" />.</param>
        /// <returns>The newly created instance of <see cref="DualOutputTestPulseExternalConfiguration" />.</returns>
        [XmlParserFactoryMethod(ElementName, XmlNamespace)]
        public static DualOutputTestPulseExternalConfiguration Create(IElementCreateInfo elementCreateInfo)
        {
            DualOutputTestPulseExternalConfiguration configuration = elementCreateInfo.Host.CreateInstance<DualOutputTestPulseExternalConfiguration>();
            configuration.Init(elementCreateInfo);
            return configuration;
        }

        /// <summary>
        /// Returns the XML name element.
        /// </summary>
        public override XName XmlElementName
        {
            get { return XName.Get(ElementName, XmlNamespace); }
        }

        /// <summary>
        /// Gets the weight of this configuration.
        /// </summary>
        /// <returns>Returns the weight of this configuration.</returns>
        public override int Weight
        {
            get
            {
                // This is the highest weight among these configurations, which range from 0 for a
                // reserved channel up to 7 here. This configuration ties up four channels: the
                // owner, its matching input, the adjacent output and that output's matching input.
                return 7;
            }
        }

        /// <summary>
        /// Returns the required parameters for the given IO channel
        /// </summary>
        /// <param name="channel">The IO channel</param>
        /// <returns>The parameters for the channel if it is the dual output test pulse hardware output</returns>
        public override IEnumerable<PropertySymbol> RequiredParameters(IOChannel channel)
        {
            var parameters = base.RequiredParameters(channel);

            // Only the owning output gets the base parameters plus test pulse, default value,
            // load, flash and debounce. Every other channel asking through a reservation gets an
            // empty sequence, including the inputs and the adjacent output.
            if (channel == Owner)
            {
                return new List<PropertySymbol>(parameters)
                {
                    DigitalChannel.TestPulsePeriodPropertySymbol,
                    DigitalChannel.TestPulseWidthPropertySymbol,
                    DigitalOutputChannel.DefaultValuePropertySymbol,
                    DigitalChannel.LoadPropertySymbol,
                    DigitalOutputChannel.FlashPeriodPropertySymbol,
                    DigitalChannel.DebounceFilterPropertySymbol,
                };
            }

            return Enumerable.Empty<PropertySymbol>();
        }

        /// <summary>
        /// Determines if the configuration is posible for a given IO channel
        /// </summary>
        /// <returns>True if configuartion is posible</returns>
        public override bool IsPossible()
        {
            // Three channels must be free for this configuration: this output's matching input,
            // the adjacent output B, and B's matching input. The casts require Parent and the
            // adjacent output to be digital output channels.
            IOChannel matchingInput = Parent.Model.GetMatchingIO((DigitalOutputChannel)Parent);
            IOChannel adjacentOutput = Parent.Model.GetAdjacentOutput((DigitalOutputChannel) Parent);
            IOChannel testPulseMatchingInput = Parent.Model.GetMatchingIO((DigitalOutputChannel) adjacentOutput);

            // All three checks must pass. A single one of these channels that this output cannot
            // reserve makes the whole configuration unavailable.
            return adjacentOutput.ReservableBy(Parent) && testPulseMatchingInput.ReservableBy(Parent) && matchingInput.ReservableBy(Parent);
        }

        /// <summary>
        /// Called when the configuration is applied.  Performs any tasks that must be done when a configuration is applied
        /// </summary>
        public override void ApplyConfiguration()
        {
            // Reservation covers the same three channels that IsPossible checks. B must be looked
            // up before its own matching input can be found.
            Parent.Model.GetMatchingIO((DigitalOutputChannel) Parent).Reserve(Parent);
            // Reserve B hardware output
            IOChannel adjacentOutput = Parent.Model.GetAdjacentOutput((DigitalOutputChannel)Parent);
            adjacentOutput.Reserve(Parent);
            // Get the hardware matching input of B and reserve it 
            Parent.Model.GetMatchingIO((DigitalOutputChannel) adjacentOutput).Reserve(Parent);
        }

        /// <summary>
        /// Called when the configuration is unapplied.
        /// </summary>
        public override void UnapplyConfiguration()
        {
            // This releases the same three channels that ApplyConfiguration reserved, so they can
            // be offered to other configurations again.
            Parent.Model.GetMatchingIO((DigitalOutputChannel)Parent).Unreserve();

            IOChannel adjacentOutput = Parent.Model.GetAdjacentOutput((DigitalOutputChannel)Parent);
            adjacentOutput.Unreserve();
            Parent.Model.GetMatchingIO((DigitalOutputChannel)adjacentOutput).Unreserve();
        }
    }
}
