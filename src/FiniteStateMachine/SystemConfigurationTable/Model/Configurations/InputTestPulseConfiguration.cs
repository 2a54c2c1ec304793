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
    /// Describes an input test pulse configuration
    /// </summary>
    public class InputTestPulseConfiguration : DigitalChannelConfiguration
    {
        /// <summary>
        /// The parser factory matches saved XML on this element name and namespace, so both must
        /// stay unchanged for existing files to load.
        /// </summary>
        private const string ElementName = "InputTestPulseConfiguration";
        private const string XmlNamespace = FunctionalSafetyNamespaceSchema.ParsableNamespaceName;

        /// <summary>
        /// Initializes a new instance of the <see cref="InputTestPulseConfiguration"/> class.
        /// </summary>
        public InputTestPulseConfiguration()
        {
            // add the digital overcurrent fault
            AddComponent(new DigitalOvercurrentFault());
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
        /// Creates an instance of <see cref="InputTestPulseConfiguration" />.
        /// </summary>
        /// <param name="elementCreateInfo">Contains creation parameters for <see cref="InputTestPulseConfiguration" />.</param>
        /// <returns>The newly created instance of <see cref="InputTestPulseConfiguration" />.</returns>
        [XmlParserFactoryMethod(ElementName, XmlNamespace)]
        public static InputTestPulseConfiguration Create(IElementCreateInfo elementCreateInfo)
        {
            InputTestPulseConfiguration configuration = elementCreateInfo.Host.CreateInstance<InputTestPulseConfiguration>();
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
                return LocalizedStrings.TestPulseConfiguration_TestPulse;
            }
        }

        /// <summary>
        /// Gets the JSON Name of the configuration
        /// </summary>
        public override string JsonName
        {
            // This identifier is written to the generated JSON. It is shared by no other
            // configuration, because the output variants add an "_internal" or
            // "_external" suffix.
            get { return "test_pulse"; }
        }

        /// <summary>
        /// Gets the weight of this configuration.
        /// </summary>
        public override int Weight
        {
            get
            {
                // This weight equals the external readback weight and sits below both output test
                // pulse configurations.
                return 2;
            }
        }

        /// <summary>
        /// Returns the required parameters for the given IO channel
        /// </summary>
        /// <param name="channel">The IO channel</param>
        /// <returns>The parameters for the channel if it is the configured input</returns>
        public override IEnumerable<PropertySymbol> RequiredParameters(IOChannel channel)
        {
            // The owning input gets the test pulse width and period, debounce, true value and
            // load. Default value and flash period are left out because they appear only in the
            // output configurations' lists.
            if (channel == Owner)
            {
                return new List<PropertySymbol>
                {
                    DigitalChannel.TestPulseWidthPropertySymbol,
                    DigitalChannel.TestPulsePeriodPropertySymbol,
                    DigitalChannel.DebounceFilterPropertySymbol,
                    FunctionalSafetyConfigurable.TrueValuePropertySymbol,
                    DigitalChannel.LoadPropertySymbol,
                };
            }

            // A channel reached through a reservation contributes no parameters of its own.
            return Enumerable.Empty<PropertySymbol>();
        }

        /// <summary>
        /// Determines if the configuration is possible for the channel
        /// </summary>
        /// <returns>True if the matching IO can be reserved</returns>
        public override bool IsPossible()
        {
            // Parent is passed as it is, without the digital output cast used by the output
            // configurations. The configuration is offered only when the matching IO can be
            // reserved by this channel.
            return Parent.Model.GetMatchingIO(Parent).ReservableBy(Parent);
        }

        /// <summary>
        /// Called when the configuration is applied.
        /// </summary>
        public override void ApplyConfiguration()
        {
            // This reserves the channel that IsPossible checked, and UnapplyConfiguration releases
            // that same one.
            Parent.Model.GetMatchingIO(Parent).Reserve(Parent);
        }

        /// <summary>
        /// Called when the configuration is unapplied.
        /// </summary>
        public override void UnapplyConfiguration()
        {
            // This frees the matching IO so another channel can configure or reserve it.
            Parent.Model.GetMatchingIO(Parent).Unreserve();
        }
    }
}
