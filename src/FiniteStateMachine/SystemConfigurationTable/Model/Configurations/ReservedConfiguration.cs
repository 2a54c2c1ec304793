using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

using NationalInstruments.CompactRio.FunctionalSafety.Resources;
using NationalInstruments.Core;
using NationalInstruments.DynamicProperties;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;
using NationalInstruments.CompactRio.FunctionalSafety.Common;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations
{
    /// <summary>
    /// Configures an IO channel so that it is reserved by another channel.
    /// </summary>
    public class ReservedConfiguration : ChannelConfigurationBase<IOChannel>
    {
        /// <summary>
        /// Name of the property symbol and XML element for <see cref="ReservationOwner"/>.
        /// </summary>
        public static readonly string ReservationOwnerProperty = LocalizationHelpers.NotLocalized("ReservationOwner");

        /// <summary>
        /// <see cref="PropertySymbol"/> representing <see cref="ReservationOwner"/> property on
        /// <see cref="ReservedConfiguration"/>.
        /// </summary>
        public static readonly PropertySymbol ReservationOwnerPropertySymbol = ExposeStaticProperty<ReservedConfiguration>(
                    ReservationOwnerProperty,
                    obj => obj.ReservationOwner,
                    (obj, value) => obj.ReservationOwner = (IOChannel)value,
                    PropertySerializers.NonObservingIdentifierReferenceSerializer,
                    null);

        /// <summary>
        /// The parser factory matches saved XML on this element name and namespace, so both must
        /// stay unchanged for existing files to load.
        /// </summary>
        private const string ElementName = "ReservedConfiguration";
        private const string XmlNamespace = FunctionalSafetyNamespaceSchema.ParsableNamespaceName;

        /// <summary>
        /// Returns the XML name element.
        /// </summary>
        public override XName XmlElementName
        {
            get { return XName.Get(ElementName, XmlNamespace); }
        }

        /// <summary>
        /// Creates an instance of <see cref="ReservedConfiguration" />.
        /// </summary>
        /// <param name="elementCreateInfo">Contains creation parameters for <see cref="ReservedConfiguration" />.</param>
        /// <returns>The newly created instance of <see cref="ReservedConfiguration" />.</returns>
        [XmlParserFactoryMethod(ElementName, XmlNamespace)]
        public static ReservedConfiguration Create(IElementCreateInfo elementCreateInfo)
        {
            ReservedConfiguration configuration = elementCreateInfo.Host.CreateInstance<ReservedConfiguration>();
            configuration.Init(elementCreateInfo);
            return configuration;
        }

        /// <summary>
        /// The name of the configuration
        /// </summary>
        public override string Name
        {
            get
            {
                return LocalizedStrings.ReservedConfiguration_Reserved;
            }
        }

        /// <summary>
        /// Gets the JSON Name of the configuration
        /// </summary>
        public override string JsonName
        {
            get { return "reserved"; }
        }

        /// <summary>
        /// Gets the weight of this configuration.
        /// </summary>
        /// <returns>The weight of this configuration.</returns>
        public override int Weight
        {
            get
            {
                // Weight 0 is the lowest among these configurations. A reserved channel adds
                // nothing of its own.
                return 0;
            }
        }

        /// <summary>
        /// A string representing the reserved configuration.
        /// </summary>
        /// <returns>The name of the reservation owner</returns>
        public override string ToString()
        {
            // This needs ReservationOwner to be set. The parameterless constructor leaves it null
            // until the ReservationOwner property is loaded from XML.
            return string.Format(CultureInfo.InvariantCulture, LocalizedStrings.ReservedBy, ReservationOwner.Name);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReservedConfiguration"/> class.
        /// </summary>
        public ReservedConfiguration()
        {
        }

        /// <summary>
        /// Ininitializes a new instance of the <see cref="ReservedConfiguration"/> class with the given reservation owner.
        /// </summary>
        /// <param name="reservationOwner">The owner of this reservation</param>
        public ReservedConfiguration(IOChannel reservationOwner)
        {
            // The owner is stored as an identifier reference when saved, so the owning channel
            // must exist in the same model when the file is loaded.
            ReservationOwner = reservationOwner;
        }

        /// <summary>
        /// The Owner of this IO channel's reservation.
        /// </summary>
        private IOChannel ReservationOwner { get; set; }

        /// <summary>
        /// Returns the required parameters for the given IO channel
        /// </summary>
        /// <param name="channel">The IO channel</param>
        /// <returns>The required properties of the reservation owner</returns>
        public override IEnumerable<PropertySymbol> RequiredParameters(IOChannel channel)
        {
            // This delegates to the owner's active configuration with the reserved channel as the
            // argument. The configurations return parameters only for their own owner, so a
            // reserved channel normally gets an empty set.
            return ReservationOwner.ActiveConfiguration.RequiredParameters(channel);
        }
    }
}
