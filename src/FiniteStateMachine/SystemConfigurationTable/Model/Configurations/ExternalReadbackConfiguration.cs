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
    /// Describes a external readback configuration
    /// </summary>
    public class ExternalReadbackConfiguration : DigitalChannelConfiguration
    {
        /// <summary>
        /// The parser factory matches saved XML on this element name and namespace, so both must
        /// stay unchanged for existing files to load.
        /// </summary>
        private const string ElementName = "ExternalReadbackConfiguration";
        private const string XmlNamespace = FunctionalSafetyNamespaceSchema.ParsableNamespaceName;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalReadbackConfiguration"/> class.
        /// </summary>
        public ExternalReadbackConfiguration() 
        {
            // add the readback fault
            AddComponent(new ReadbackFault());
            // add the open circuit fault
            AddComponent(new OpenCircuitFault());
            // add the digital overcurrent fault
            AddComponent(new DigitalOvercurrentFault());
        }

        /// <summary>
        /// Returns the XML name element.
        /// </summary>
        public override XName XmlElementName
        {
            get { return XName.Get(ElementName, XmlNamespace); }
        }

        /// <summary>
        /// Creates an instance of <see cref="ExternalReadbackConfiguration" />.
        /// </summary>
        /// <param name="elementCreateInfo">Contains creation parameters for <see cref="ExternalReadbackConfiguration" />.</param>
        /// <returns>The newly created instance of <see cref="ExternalReadbackConfiguration" />.</returns>
        [XmlParserFactoryMethod(ElementName, XmlNamespace)]
        public static ExternalReadbackConfiguration Create(IElementCreateInfo elementCreateInfo)
        {
            ExternalReadbackConfiguration configuration = elementCreateInfo.Host.CreateInstance<ExternalReadbackConfiguration>();
            configuration.Init(elementCreateInfo);
            return configuration;
        }

        /// <summary>
        /// Gets the name of the configuration.
        /// </summary>
        /// <value>The name.</value>
        public override string Name
        {
            get
            {
                return LocalizedStrings.ExternalReadbackConfiguration_ExternalReadback;
            }
        }

        /// <summary>
        /// Gets the JSON Name of the configuration
        /// </summary>
        public override string JsonName
        {
            // This identifier is written to the generated JSON for this configuration.
            get { return "external_readback"; }
        }

        /// <summary>
        /// Gets the weight of this configuration.
        /// </summary>
        /// <returns>Returns the weight of this configuration.</returns>
        public override int Weight
        {
            get
            {
                // This weight equals the input test pulse weight and sits below the output test
                // pulse configurations.
                return 2;
            }
        }

        /// <summary>
        /// Returns the required parameters for the given IO channel
        /// </summary>
        /// <param name="channel">The IO channel</param>
        /// <returns>The parameters for the channel if it is the external readback hardware output</returns>
        public override IEnumerable<PropertySymbol> RequiredParameters(IOChannel channel)
        {
            // if this is the output portion of the configuration return that parameters
            if (channel == Owner)
            {
                // The owner output gets the readback delay together with default value, load,
                // flash and debounce. Unlike the dual output configuration, the base class
                // parameters are not merged in.
                return new List<PropertySymbol>
                {
                    DigitalOutputChannel.ReadbackDelayPropertySymbol,
                    DigitalOutputChannel.DefaultValuePropertySymbol,
                    DigitalChannel.LoadPropertySymbol,
                    DigitalOutputChannel.FlashPeriodPropertySymbol,
                    DigitalChannel.DebounceFilterPropertySymbol,
                };
            }

            // Any other channel gets a fresh empty list, including one that this output has
            // reserved.
            return new List<PropertySymbol>();
        }

        /// <summary>
        /// Determines if the configuration is posible for a given IO channel
        /// </summary>
        /// <returns>True if configuartion is posible</returns>
        public override bool IsPossible()
        {
            // Both the matching input and the corresponding input must be reservable by this
            // output for the configuration to be offered.
            IOChannel matchingInput = Parent.Model.GetMatchingIO((DigitalOutputChannel)Parent);
            IOChannel correspondingInput = Parent.Model.CorrespondingInput((DigitalOutputChannel)Parent);

            return matchingInput.ReservableBy(Parent) && correspondingInput.ReservableBy(Parent);
        }

        /// <summary>
        /// Called when the configuration is applied.  Performs any tasks that must be done when a configuration is applied
        /// </summary>
        public override void ApplyConfiguration()
        {
            // Only the corresponding input is reserved here. UnapplyConfiguration releases that
            // same channel, so the two methods must stay in step.
            Parent.Model.CorrespondingInput((DigitalOutputChannel)Parent).Reserve(Parent);
        }

        /// <summary>
        /// Called when the configuration is unapplied.
        /// </summary>
        public override void UnapplyConfiguration()
        {
            Parent.Model.CorrespondingInput((DigitalOutputChannel)Parent).Unreserve();
        }
    }
}
