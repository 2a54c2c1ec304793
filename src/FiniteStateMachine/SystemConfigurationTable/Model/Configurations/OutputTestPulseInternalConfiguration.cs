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
    /// Describes an internal output test pulse configuration
    /// </summary>
    public class OutputTestPulseInternalConfiguration : DigitalChannelConfiguration
    {
        /// <summary>
        /// The XML element name differs from the class name, so saved files depend on this string
        /// and not on the type name. This class overrides neither IsPossible, ApplyConfiguration
        /// nor UnapplyConfiguration.
        /// </summary>
        private const string ElementName = "InternalOutputTestPulseConfiguration";
        private const string XmlNamespace = FunctionalSafetyNamespaceSchema.ParsableNamespaceName;

        /// <summary>
        /// Initializes a new instance of the <see cref="OutputTestPulseInternalConfiguration"/> class.
        /// </summary>
        public OutputTestPulseInternalConfiguration()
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
        /// Creates an instance of <see cref="OutputTestPulseInternalConfiguration" />.
        /// </summary>
        /// <param name="elementCreateInfo">Contains creation parameters for <see cref="OutputTestPulseInternalConfiguration" />.</param>
        /// <returns>The newly created instance of <see cref="OutputTestPulseInternalConfiguration" />.</returns>
        [XmlParserFactoryMethod(ElementName, XmlNamespace)]
        public static OutputTestPulseInternalConfiguration Create(IElementCreateInfo elementCreateInfo)
        {
            OutputTestPulseInternalConfiguration configuration = elementCreateInfo.Host.CreateInstance<OutputTestPulseInternalConfiguration>();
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
                return LocalizedStrings.TestPulseConfiguration_InternalOutputTestPulse;
            }
        }

        /// <summary>
        /// Gets the JSON Name of the configuration
        /// </summary>
        public override string JsonName
        {
            // This identifier is written to the generated JSON and must stay distinct from
            // "test_pulse_external".
            get { return "test_pulse_internal"; }
        }

        /// <summary>
        /// Gets the weight of this configuration.
        /// </summary>
        public override int Weight
        {
            get
            {
                // This weight sits one below the external output test pulse, which also reserves
                // the matching input.
                return 3;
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
                // The list matches the external variant except that it has no debounce filter
                // parameter.
                return new List<PropertySymbol>
                {
                    DigitalChannel.TestPulseWidthPropertySymbol,
                    DigitalChannel.TestPulsePeriodPropertySymbol,
                    DigitalOutputChannel.DefaultValuePropertySymbol,
                    DigitalChannel.LoadPropertySymbol,
                    DigitalOutputChannel.FlashPeriodPropertySymbol,
                };
            }

            // Channels other than the owner get a fresh empty list.
            return new List<PropertySymbol>();
        }
    }
}
