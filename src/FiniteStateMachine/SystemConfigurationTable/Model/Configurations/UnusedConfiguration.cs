using System.Xml.Linq;
using NationalInstruments.CompactRio.FunctionalSafety.Resources;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;
using NationalInstruments.CompactRio.FunctionalSafety.Common;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations
{
    /// <summary>
    /// Delegate configuration for no channel configuration.
    /// </summary>
    public class UnusedConfiguration : ChannelConfigurationBase<IOChannel>
    {
        /// <summary>
        /// The element name is both the XML element written and the key the factory method below is
        /// registered under, so the two must stay identical or saved files stop loading.
        /// </summary>
        private const string ElementName = "UnusedConfiguration";

        ///<inheritdoc/>
        public override XName XmlElementName { get { return XName.Get(ElementName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName); } }

        /// <summary>
        /// Static builder function for 
        /// <see cref="UnusedConfiguration"/>.
        /// </summary>
        [XmlParserFactoryMethod(ElementName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName)]
        public static UnusedConfiguration Create(IElementCreateInfo elementCreateInfo)
        {
            // Instances are created through the host rather than with new, then initialised from
            // the parsed element.
            var configuration = elementCreateInfo.Host.CreateInstance<UnusedConfiguration>();
            configuration.Init(elementCreateInfo);
            return configuration;
        }

        /// <summary>
        /// User-visible name. Should be based on <see cref="object.ToString"/>.
        /// </summary>
        public override string Name { get { return LocalizedStrings.UnusedConfiguration_Unused; } }

        /// <summary>
        /// JSON-visible name, used in the NCFG file and appended to the end of the CFP file.
        /// </summary>
        public override string JsonName { get { return "unused"; } }

        /// <summary>
        /// Weight of the channel.
        /// </summary>
        public override int Weight { get { return 0; } }

    }
}
