using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using NationalInstruments.Core;
using NationalInstruments.DynamicProperties;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.FaultsAndWarnings;
using NationalInstruments.CompactRio.FunctionalSafety.Resources;
using NationalInstruments.CompactRio.FunctionalSafety.Common;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations
{
    /// <summary>
    /// Base class for all analog channel configurations.
    /// </summary>
    public abstract class AnalogChannelConfiguration : ChannelConfigurationBase<AnalogChannel>
    {
        /// <summary>
        /// Name of the Xml element
        /// </summary>
        private const string ElementName = "AnalogChannelConfiguration";

        /// <summary>
        /// The channel count
        /// </summary>
        private readonly int _channelCount;

        /// <summary>
        /// The channel threshold
        /// </summary>
        private readonly int _threshold;

        /// <summary>
        /// The configuration names accordint to the channel count and threshold
        /// </summary>
        private static Dictionary<Tuple<int, int>, string> _configurationNames;

        /// <summary>
        /// Backing field for fail safe on over current
        /// </summary>
        private bool _overCurrentFailSafe = (bool) OverCurrentFailSafePropertySymbol.GetDefaultValue(typeof(bool));

        /// <summary>
        /// Used internally when saving state of sub-element types. This is also used publicly via the XmlElementNameAttribute instance.
        /// </summary>
        /// <overloads>Used internally when saving state of sub-element types. This is also used publicly via the <see cref="XmlElementNameAttribute"/> instance.</overloads>
        public override XName XmlElementName => XName.Get(ElementName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName);

        /// <summary>
        /// Initializes a new instance of the <see cref="AnalogChannelConfiguration"/> class.
        /// </summary>
        protected AnalogChannelConfiguration(int channelCount, int threshold)
        {
            // The count and threshold are kept so that reservation and the parameter list can use
            // them after construction.
            _channelCount = channelCount;
            _threshold = threshold;

            var key = new Tuple<int, int>(channelCount, threshold);
            // The pair must be one that PopulateDictionary produced, with count from 1 to 4 and
            // threshold from 1 to count; any other pair throws KeyNotFoundException. For example,
            // (3, 2) gives the triple name formatted with 2.
            Name = ConfigurationNames[key];

            // Every analog configuration has an overcurrent fault, whatever its channel count.
            AddComponent(new AnalogOvercurrentFault());

            // Discrepancy between channels is only meaningful when there are at least two channels
            // to compare.
            if (channelCount > 1)
            {
                AddComponent(new DiscrepancyFault());
            }

            // The warning is added only with more than two channels and a threshold above 1.
            // Triple (3, 2) gets it; dual (2, 1) does not.
            if (channelCount > 2 && threshold > 1)
            {
                AddComponent(new DiscrepancyWarning());
            }
        }

        /// <inheritdoc />
        public override IEnumerable<PropertySymbol> RequiredParameters(IOChannel channel)
        {
            if (channel == Owner)
            {
                var requiredParameters = new List<PropertySymbol>
                {
                    AnalogChannel.LowLowThresholdPropertySymbol,
                    AnalogChannel.LowThresholdPropertySymbol,
                    AnalogChannel.HighThresholdPropertySymbol,
                    AnalogChannel.HighHighThresholdPropertySymbol,
                    AnalogChannel.HysteresisPropertySymbol,
                    AnalogChannel.ChannelCountPropertySymbol,
                    AnalogChannel.ChannelThresholdPropertySymbol,
                };

                // Discrepancy time and current are needed only when there are redundant channels,
                // which matches the DiscrepancyFault added in the constructor.
                if (_channelCount > 1)
                {
                    requiredParameters.Add(IOChannel.DiscrepancyTimePropertySymbol);
                    requiredParameters.Add(AnalogChannel.DiscrepancyCurrentPropertySymbol);
                }

                return requiredParameters;
            }

            return Enumerable.Empty<PropertySymbol>();
        }

        /// <inheritdoc />
        public override string Name { get; }

        /// <inheritdoc />
        public override bool IsPossible()
        {
            // The owning channel counts as one, so channelCount - 1 extra inputs are checked; for
            // triple that is 2. The configuration is possible only if every one of them can be
            // reserved by the owner. With a count of 1 nothing is checked, and All over an empty
            // set gives true.
            return Parent.Model.CorrespondingAnalogInputs(Parent, _channelCount - 1).All(channel => channel.ReservableBy(Parent));
        }

        /// <inheritdoc />
        public override void ApplyConfiguration()
        {
            // The extra inputs are reserved before the count and threshold are stored on the
            // owner; they are the same set that IsPossible checked.
            Parent.Model.CorrespondingAnalogInputs(Parent, _channelCount - 1)
                .ForEach(channel => channel.Reserve(Parent));
            Parent.ChannelCount = _channelCount;
            Parent.ChannelThreshold = _threshold;
        }

        /// <inheritdoc />
        public override void UnapplyConfiguration()
        {
            // The inputs are looked up again rather than stored, so this relies on the lookup
            // returning the same channels that were reserved. Count and threshold on the owner are
            // left unchanged.
            Parent.Model.CorrespondingAnalogInputs(Parent, _channelCount - 1).ForEach(channel => channel.Unreserve());
        }

        /// <summary>
        /// Gets the configuration names.
        /// </summary>
        private static Dictionary<Tuple<int, int>, string> ConfigurationNames
        {
            // The names are built once, on first use. The localized strings are formatted with the
            // culture current at that moment and are not rebuilt later.
            get => _configurationNames ?? (_configurationNames = PopulateDictionary());
        }

        /// <summary>
        /// Populates the dictionary.
        /// </summary>
        private static Dictionary<Tuple<int, int>, string> PopulateDictionary()
        {
            var dictionary = new Dictionary<Tuple<int, int>, string>();

            // Only counts from 1 to 4 are registered, so a subclass whose count falls outside this
            // range fails in the base constructor.
            for (int count = 1; count <= 4; ++count)
            {
                var formatString = string.Empty;

                switch (count)
                {
                    case 1:
                        formatString = LocalizedStrings.AnalogChannelConfiguration_Single;
                        break;
                    case 2:
                        formatString = LocalizedStrings.AnalogChannelConfiguration_Dual;
                        break;
                    case 3:
                        formatString = LocalizedStrings.AnalogChannelConfiguration_Triple;
                        break;
                    case 4:
                        formatString = LocalizedStrings.AnalogChannelConfiguration_Quadruple;
                        break;
                }

                // The threshold runs from 1 to count, which gives 1 + 2 + 3 + 4 = 10 entries. A
                // threshold above the count has no name.
                for (int threshold = 1; threshold <= count; ++threshold)
                {
                    var key = new Tuple<int, int>(count, threshold);
                    // The threshold value fills the first placeholder of the localized format
                    // string.
                    var name = string.Format(CultureInfo.CurrentCulture, formatString, threshold);
                    dictionary.Add(key, name);
                }
            }

            return dictionary;
        }

        /// <summary>
        /// Property symbol for OverCurrentFailSafePropertySymbol
        /// </summary>
        public static readonly PropertySymbol OverCurrentFailSafePropertySymbol =
            ExposeStaticProperty<AnalogChannelConfiguration>(OverCurrentFailSafeProperty,
                obj => obj.OverCurrentFailSafe, (obj, value) => obj.OverCurrentFailSafe = (bool) value, PropertySerializers.BooleanSerializer, default(bool));

        /// <summary>
        /// Gets or sets the OverCurrentFailSafe property using the backing field "_overCurrentFailSafe".
        /// </summary>
        public bool OverCurrentFailSafe
        {
            get => _overCurrentFailSafe;
            set
            {
                // Setting the same value does nothing, so no transaction entry is recorded.
                if (!OverCurrentFailSafe.Equals(value))
                {
                    var oldValue = _overCurrentFailSafe;
                    _overCurrentFailSafe = value;
                    // The change is recorded as non-persisted, with an undo delegate that writes
                    // the backing field directly and skips this setter.
                    TransactionRecruiter.EnlistNonPersistedElementChange(
                        this,
                        OverCurrentFailSafeProperty,
                        oldValue,
                        value,
                        (v, _) => _overCurrentFailSafe = v,
                        TransactionHints.Semantic);
                }
            }
        }
    }

    /// <summary>
    /// Configuration for one channel
    /// </summary>
    public class SingleAnalogInputConfiguration : AnalogChannelConfiguration
    {
        /// <summary>
        /// Name of the Xml element
        /// </summary>
        private const string ElementName = "SingleAnalogInputConfiguration";

        /// <summary>
        /// Used internally when saving state of sub-element types. This is also used publicly via the XmlElementNameAttribute instance.
        /// </summary>
        /// <overloads>Used internally when saving state of sub-element types. This is also used publicly via the <see cref="XmlElementNameAttribute"/> instance.</overloads>
        public override XName XmlElementName => XName.Get(ElementName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName);

        /// <inheritdoc />
        public override string JsonName => "single1oo1";

        /// <summary>
        /// This method is referenced using an attribute from the Get XmlParserInfo method.
        /// </summary>
        /// <param name="elementCreateInfo">The element create info.</param>
        /// <returns>The SingleAnalogInputConfiguration.</returns>
        [XmlParserFactoryMethod(ElementName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName)]
        public static SingleAnalogInputConfiguration Create(IElementCreateInfo elementCreateInfo)
        {
            var singleAinConfiguration = elementCreateInfo.Host.CreateInstance<SingleAnalogInputConfiguration>();
            singleAinConfiguration.Init(elementCreateInfo);
            return singleAinConfiguration;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SingleAnalogInputConfiguration"/> class.
        /// </summary>
        public SingleAnalogInputConfiguration()
            : base(1, 1)
        {
        }

        /// <inheritdoc/>
        public override int Weight => 1;
    }

    /// <summary>
    /// Configuration for two channels
    /// </summary>
    public class DualAnalogInputConfiguration : AnalogChannelConfiguration
    {
        /// <summary>
        /// Name of the Xml element
        /// </summary>
        private const string ElementName = "DualAnalogInputConfiguration";

        /// <summary>
        /// Used internally when saving state of sub-element types. This is also used publicly via the XmlElementNameAttribute instance.
        /// </summary>
        /// <overloads>Used internally when saving state of sub-element types. This is also used publicly via the <see cref="XmlElementNameAttribute"/> instance.</overloads>
        public override XName XmlElementName => XName.Get(ElementName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName);

        /// <inheritdoc />
        public override string JsonName => "dual1oo2";

        /// <summary>
        /// This method is referenced using an attribute from the Get XmlParserInfo method.
        /// </summary>
        /// <param name="elementCreateInfo">The element create info.</param>
        /// <returns>The DualAnalogInputConfiguration.</returns>
        [XmlParserFactoryMethod(ElementName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName)]
        public static DualAnalogInputConfiguration Create(IElementCreateInfo elementCreateInfo)
        {
            var dualAinConfiguration = elementCreateInfo.Host.CreateInstance<DualAnalogInputConfiguration>();
            dualAinConfiguration.Init(elementCreateInfo);
            return dualAinConfiguration;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DualAnalogInputConfiguration"/> class.
        /// </summary>
        public DualAnalogInputConfiguration()
            : base(2, 1)
        {
        }

        /// <inheritdoc/>
        public override int Weight => 2;
    }

    /// <summary>
    /// Configuration for three channels
    /// </summary>
    public class TripleAnalogInputConfiguration : AnalogChannelConfiguration
    {
        /// <summary>
        /// Name of the Xml element
        /// </summary>
        private const string ElementName = "TripleAnalogInputConfiguration";

        /// <summary>
        /// Used internally when saving state of sub-element types. This is also used publicly via the XmlElementNameAttribute instance.
        /// </summary>
        /// <overloads>Used internally when saving state of sub-element types. This is also used publicly via the <see cref="XmlElementNameAttribute"/> instance.</overloads>
        public override XName XmlElementName => XName.Get(ElementName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName);

        /// <inheritdoc />
        public override string JsonName => "triple2oo3";

        /// <summary>
        /// This method is referenced using an attribute from the Get XmlParserInfo method.
        /// </summary>
        /// <param name="elementCreateInfo">The element create info.</param>
        /// <returns>The TripleAnalogInputConfiguration.</returns>
        [XmlParserFactoryMethod(ElementName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName)]
        public static TripleAnalogInputConfiguration Create(IElementCreateInfo elementCreateInfo)
        {
            var tripleAinConfiguration = elementCreateInfo.Host.CreateInstance<TripleAnalogInputConfiguration>();
            tripleAinConfiguration.Init(elementCreateInfo);
            return tripleAinConfiguration;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TripleAnalogInputConfiguration"/> class.
        /// </summary>
        public TripleAnalogInputConfiguration()
            : base(3, 2)
        {
        }

        /// <inheritdoc/>
        public override int Weight => 3;
    }
}
