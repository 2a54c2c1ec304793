using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using NationalInstruments.CompactRio.FunctionalSafety.Resources;
using NationalInstruments.DynamicProperties;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;
using NationalInstruments.CompactRio.FunctionalSafety.Common;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations
{
    /// <summary>
    /// A configuration that applies user LED modifications
    /// </summary>
    public class UserLEDConfiguration : ChannelConfigurationBase<DigitalOutputChannel>
    {
        /// <summary>
        /// Name of the Xml element
        /// </summary>
        private const string ElementName = "UserLEDConfiguration";

        /// <summary>
        /// Used internally when saving state of sub-element types. This is also used publicly via the XmlElementNameAttribute instance.
        /// </summary>
        /// <overloads>Used internally when saving state of sub-element types. This is also used publicly via the <see cref="XmlElementNameAttribute"/> instance.</overloads>
        public override XName XmlElementName => XName.Get(ElementName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName);

        /// <summary>
        /// This method is referenced using an attribute from the Get XmlParserInfo method.
        /// </summary>
        /// <param name="elementCreateInfo">The element create info.</param>
        /// <returns>The UserLEDConfiguration.</returns>
        [XmlParserFactoryMethod(ElementName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName)]
        public static UserLEDConfiguration Create(IElementCreateInfo elementCreateInfo)
        {
            // The instance is created through the host and then initialized from the parsed
            // element, so that it is bound to the host before any state is loaded.
            var userLEDConfiguration = elementCreateInfo.Host.CreateInstance<UserLEDConfiguration>();
            userLEDConfiguration.Init(elementCreateInfo);
            return userLEDConfiguration;
        }

        /// <inheritdoc />
        public override IEnumerable<PropertySymbol> RequiredParameters(IOChannel channel)
        {
            var requiredParameters = base.RequiredParameters(channel);
            // The LED settings apply only to the channel that owns this configuration. Every other
            // channel gets no parameters, not even the base ones.
            if (channel == Owner)
            {
                // The list is copied so the base sequence is not modified; the flash period and
                // the default value are added after the base entries.
                return new List<PropertySymbol>(requiredParameters)
                {
                    DigitalOutputChannel.FlashPeriodPropertySymbol,
                    DigitalOutputChannel.DefaultValuePropertySymbol
                };
            }

            return Enumerable.Empty<PropertySymbol>();
        }

        /// <inheritdoc />
        public override string Name => LocalizedStrings.LEDConfiguration;

        /// <inheritdoc />
        public override string JsonName => "UserLED";

        /// <inheritdoc/>
        public override int Weight => 0; // No proof configuration for user LED
    }
}
