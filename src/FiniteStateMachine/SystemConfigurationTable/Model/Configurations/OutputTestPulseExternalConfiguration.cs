using System.Collections.Generic;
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
    /// Describes an external output test pulse configuration
    /// </summary>
    public class OutputTestPulseExternalConfiguration : DigitalChannelConfiguration
    {
        /// <summary>
        /// The XML element name differs from the class name, so saved files depend on this string
        /// and not on the type name.
        /// </summary>
        private const string ElementName = "ExternalOutputTestPulseConfiguration";
        private const string XmlNamespace = FunctionalSafetyNamespaceSchema.ParsableNamespaceName;

        /// <summary>
        /// Initializes a new instance of the <see cref="OutputTestPulseExternalConfiguration"/> class.
        /// </summary>
        public OutputTestPulseExternalConfiguration()
        {
            // add the digital overcurrent fault
            AddComponent(new DigitalOvercurrentFault());
            // add the open circuit fault
            AddComponent(new OpenCircuitFault());
            // add the test pulse fault
            AddComponent(new TestPulseFault());
        }

        /// <summary>
        /// Returns the XML name element.
        /// </summary>
        public override XName XmlElementName
        {
            get { return XName.Get(ElementName, XmlNamespace); }
        }

        /// <summary>
        /// Creates an instance of <see cref="OutputTestPulseExternalConfiguration" />.
        /// </summary>
        /// <param name="elementCreateInfo">Contains creation parameters for <see cref="OutputTestPulseExternalConfiguration" />.</param>
        /// <returns>The newly created instance of <see cref="OutputTestPulseExternalConfiguration" />.</returns>
        [XmlParserFactoryMethod(ElementName, XmlNamespace)]
        public static OutputTestPulseExternalConfiguration Create(IElementCreateInfo elementCreateInfo)
        {
            OutputTestPulseExternalConfiguration configuration = elementCreateInfo.Host.CreateInstance<OutputTestPulseExternalConfiguration>();
            configuration.Init(elementCreateInfo);
            return configuration;
        }

        /// <summary>
        /// Gets the name of the configuration.
        /// </summary>
        public override string Name
        {
            get
            {
                return LocalizedStrings.TestPulseConfiguration_ExternalOutputTestPulse;
            }
        }

        /// <summary>
        /// Gets the JSON Name of the configuration
        /// </summary>
        public override string JsonName
        {
            // This identifier is written to the generated JSON and must stay distinct from
            // "test_pulse_internal".
            get { return "test_pulse_external"; }
        }

        /// <summary>
        /// Gets the weight of this configuration.
        /// </summary>
        public override int Weight
        {
            get
            {
                // This weight is one above the internal variant, which reserves no matching input.
                return 4;
            }
        }

        /// <summary>
        /// Returns the required parameters for the given IO channel
        /// </summary>
        /// <param name="channel">The IO channel</param>
        /// <returns>The parameters for the channel if it is the configured output</returns>
        public override IEnumerable<PropertySymbol> RequiredParameters(IOChannel channel)
        {
            if (channel == Owner)
            {
                // The owner output gets the same parameters as the internal variant, plus the
                // debounce filter.
                return new List<PropertySymbol>
                {
                    DigitalChannel.TestPulseWidthPropertySymbol,
                    DigitalChannel.TestPulsePeriodPropertySymbol,
                    DigitalOutputChannel.DefaultValuePropertySymbol,
                    DigitalChannel.LoadPropertySymbol,
                    DigitalOutputChannel.FlashPeriodPropertySymbol,
                    DigitalChannel.DebounceFilterPropertySymbol,
                };
            }

            // Channels other than the owner get a fresh empty list.
            return new List<PropertySymbol>();
        }

        /// <summary>
        /// Determines if the configuration is possible for the channel
        /// </summary>
        /// <returns>True if the matching IO can be reserved</returns>
        public override bool IsPossible()
        {
            // The cast requires Parent to be a digital output channel. The configuration is
            // offered only when that output's matching input can be reserved by it.
            return Parent.Model.GetMatchingIO((DigitalOutputChannel)Parent).ReservableBy(Parent);
        }

        /// <summary>
        /// Called when the configuration is applied.
        /// </summary>
        public override void ApplyConfiguration()
        {
            // This reserves the same channel that IsPossible checked, the output's matching input.
            Parent.Model.GetMatchingIO((DigitalOutputChannel)Parent).Reserve(Parent);
        }

        /// <summary>
        /// Called when the configuration is unapplied.
        /// </summary>
        public override void UnapplyConfiguration()
        {
            // This releases the matching input so it can be offered to other configurations again.
            Parent.Model.GetMatchingIO((DigitalOutputChannel)Parent).Unreserve();
        }
    }
}
