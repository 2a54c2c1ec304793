using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.FaultsAndWarnings;
using NationalInstruments.CompactRio.FunctionalSafety.Resources;
using NationalInstruments.Core;
using NationalInstruments.DynamicProperties;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;
using NationalInstruments.CompactRio.FunctionalSafety.Common;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations
{
    /// <summary>
    /// A basic single channel Digital Input configuration. This does no error correction.
    /// </summary>
    public class BasicDigitalInputConfiguration : DigitalChannelConfiguration
    {
        /// <summary>
        /// Must match the XmlParserFactoryMethod name or saved elements of this type will not be
        /// parsed back.
        /// </summary>
        private const string ElementName = "BasicDigitalInputConfiguration";

        ///<inheritdoc/>
        public override XName XmlElementName { get { return XName.Get(ElementName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName); } }

        /// <summary>
        /// Static builder function for 
        /// <see cref="BasicDigitalInputConfiguration"/>.
        /// </summary>
        [XmlParserFactoryMethod(ElementName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName)]
        public static BasicDigitalInputConfiguration Create(IElementCreateInfo elementCreateInfo)
        {
            var configuration = elementCreateInfo.Host.CreateInstance<BasicDigitalInputConfiguration>();
            configuration.Init(elementCreateInfo);
            return configuration;
        }

        /// <summary>
        /// User-visible name. Should be based on <see cref="object.ToString"/>.
        /// </summary>
        public override string Name { get { return LocalizedStrings.BasicDigitalInputConfiguration_BasicInput; } }

        /// <summary>
        /// JSON-visible name, used in the NCFG file and appended to the end of the CFP file.
        /// </summary>
        public override string JsonName { get { return "basic"; } }

        /// <summary>
        /// Weight of the channel.
        /// </summary>
        public override int Weight { get { return 1; } }

        /// <summary>
        /// Required parameters for the channel to be valid.
        /// </summary>
        /// <returns>The required parameters to display for the current channel.</returns>
        public override IEnumerable<PropertySymbol> RequiredParameters(IOChannel channel)
        {
            // Parameters are listed only for the channel that owns this configuration; any other
            // channel asking gets an empty sequence.
            if (ReferenceEquals(channel, Owner))
            {
                return new List<PropertySymbol>
                {
                    // Reset Trip True Value parameter
                    FunctionalSafetyConfigurable.TrueValuePropertySymbol,
                    // DebounceFilter parameter
                    DigitalChannel.DebounceFilterPropertySymbol,
                };
            }
            return Enumerable.Empty<PropertySymbol>();
        }
    }

    /// <summary>
    /// Digital configuration type
    /// </summary>
    public class BasicDigitalOutputConfiguration : DigitalChannelConfiguration
    {
        /// <summary>
        /// Fault checks are attached at construction so every instance, whether new or parsed,
        /// carries the same set.
        /// </summary>
        public BasicDigitalOutputConfiguration()
        {
            AddComponent(new ReadbackFault());
            AddComponent(new DigitalOvercurrentFault());
            AddComponent(new OpenCircuitFault());
        }
        private const string ElementName = "BasicDigitalOutputConfiguration";

        ///<inheritdoc/>
        public override XName XmlElementName { get { return XName.Get(ElementName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName); } }

        /// <summary>
        /// Weight of the channel.
        /// </summary>
        public override int Weight { get { return 1; } }

        /// <summary>
        /// Required parameters for the channel to be valid.
        /// </summary>
        /// <returns>The required parameters to display for the current channel.</returns>
        public override IEnumerable<PropertySymbol> RequiredParameters(IOChannel channel)
        {
            // Only the owning channel must supply default value, load and flash period; other
            // channels get nothing.
            if (ReferenceEquals(channel, Owner))
            {
                return new List<PropertySymbol>
                {
                    // DefaultValue parameter
                    DigitalOutputChannel.DefaultValuePropertySymbol,

                    // Load parameter
                    DigitalChannel.LoadPropertySymbol,

                    // FlashPeriod parameter
                    DigitalOutputChannel.FlashPeriodPropertySymbol,
                };
            }
            return Enumerable.Empty<PropertySymbol>();
        }

        /// <summary>
        /// Static builder function for 
        /// <see cref="BasicDigitalOutputConfiguration"/>.
        /// </summary>
        [XmlParserFactoryMethod(ElementName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName)]
        public static BasicDigitalOutputConfiguration Create(IElementCreateInfo elementCreateInfo)
        {
            var configuration = elementCreateInfo.Host.CreateInstance<BasicDigitalOutputConfiguration>();
            configuration.Init(elementCreateInfo);
            return configuration;
        }

        /// <summary>
        /// User-visible name. Should be based on <see cref="object.ToString"/>.
        /// </summary>
        public override string Name { get { return LocalizedStrings.BasicDigitalOutputConfiguration_BasicOutput; } }

        /// <summary>
        /// JSON-visible name, used in the NCFG file and appended to the end of the CFP file.
        /// </summary>
        public override string JsonName { get { return "basic"; } }
    }

    /// <summary>
    /// Digital Configuration where two inputs drive the same reading
    /// </summary>
    public class DualInputTestPulseConfiguration : DigitalChannelConfiguration
    {
        /// <summary>
        /// Discrepancy, overcurrent and test pulse checks are attached to every instance of this
        /// setup.
        /// </summary>
        public DualInputTestPulseConfiguration()
        {
            AddComponent(new DiscrepancyFault());
            AddComponent(new DigitalOvercurrentFault());
            AddComponent(new TestPulseFault());
        }
        private const string ElementName = "DualInputTestPulseConfiguration";

        ///<inheritdoc/>
        public override XName XmlElementName { get { return XName.Get(ElementName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName); } }

        /// <summary>
        /// Static builder function for 
        /// <see cref="DualInputTestPulseConfiguration"/>.
        /// </summary>
        [XmlParserFactoryMethod(ElementName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName)]
        public static DualInputTestPulseConfiguration Create(IElementCreateInfo elementCreateInfo)
        {
            var configuration = elementCreateInfo.Host.CreateInstance<DualInputTestPulseConfiguration>();
            configuration.Init(elementCreateInfo);
            return configuration;
        }

        /// <summary>
        /// User-visible name. Should be based on <see cref="object.ToString"/>.
        /// </summary>
        public override string Name { get { return LocalizedStrings.DualInputTestPulseConfiguration_DualInputWithTestPulse; } }

        /// <summary>
        /// JSON-visible name, used in the NCFG file and appended to the end of the CFP file.
        /// </summary>
        public override string JsonName { get { return "dual_and_test_pulse"; } }

        /// <summary>
        /// Weight of the channel.
        /// </summary>
        public override int Weight { get { return 4; } }

        /// <summary>
        /// Required parameters for the channel to be valid.
        /// </summary>
        /// <returns>The required parameters to display for the current channel.</returns>
        public override IEnumerable<PropertySymbol> RequiredParameters(IOChannel channel)
        {
            // Appends to the base parameters for the owning channel only; a non-owner gets an
            // empty sequence without the base call.
            return ReferenceEquals(channel, Owner) ? base.RequiredParameters(channel).Concat(new List<PropertySymbol>()
                {
                    // TestPulsePeriod parameter
                    DigitalChannel.TestPulsePeriodPropertySymbol,
                    // TestPulseWidth parameter
                    DigitalChannel.TestPulseWidthPropertySymbol,
                    // Reset Trip True Value parameter
                    FunctionalSafetyConfigurable.TrueValuePropertySymbol,
                    // DebounceFilter parameter
                    DigitalChannel.DebounceFilterPropertySymbol,
                    // Complementary parameter
                    DigitalInputChannel.ComplementaryPropertySymbol,
                    // DiscrepancyTime parameter
                    IOChannel.DiscrepancyTimePropertySymbol,
                    // Load parameter
                    DigitalChannel.LoadPropertySymbol,
                }) : Enumerable.Empty<PropertySymbol>();
        }

        /// <summary>
        /// Whether or not this configuration is possible given the current state of its owner
        /// </summary>
        /// <returns>False is this IO Channel is not able to be used as a Dual Input with Test Pulse</returns>
        public override bool IsPossible()
        {
            // This setup uses four channels: the owner, its matching IO, the adjacent input
            // (guard) and the guard's matching IO.
            var partner = Parent.Model.GetMatchingIO((DigitalInputChannel) Parent);
            var guard = Parent.Model.GetAdjacentInput((DigitalInputChannel) Parent);
            var guardPartner = Parent.Model.GetMatchingIO((DigitalInputChannel) guard);
            // All three other channels must be reservable by the owner, otherwise the setup is not
            // offered.
            return guard.ReservableBy(Parent) && guardPartner.ReservableBy(Parent) && partner.ReservableBy(Parent);
        }

        /// <summary>
        /// Reserve needed channels
        /// </summary>
        public override void ApplyConfiguration()
        {
            // Reserves the same three channels IsPossible checked, so IsPossible should be true
            // before this is called.
            var partner = Parent.Model.GetMatchingIO((DigitalInputChannel) Parent);
            partner.Reserve(Parent);
            var guard = Parent.Model.GetAdjacentInput((DigitalInputChannel) Parent);
            guard.Reserve(Parent);
            // The guard's partner is found from the guard, so the guard must be looked up first.
            var guardPartner = Parent.Model.GetMatchingIO((DigitalInputChannel) guard);
            guardPartner.Reserve(Parent);
        }

        /// <summary>
        /// Unreserve needed channels
        /// </summary>
        public override void UnapplyConfiguration()
        {
            // Releases the same three channels, found the same way as in ApplyConfiguration.
            var partner = Parent.Model.GetMatchingIO((DigitalInputChannel) Parent);
            partner.Unreserve();
            var guard = Parent.Model.GetAdjacentInput((DigitalInputChannel) Parent);
            guard.Unreserve();
            var guardPartner = Parent.Model.GetMatchingIO((DigitalInputChannel) guard);
            guardPartner.Unreserve();
        }
    }

    /// <summary>
    /// Basic Dual Input configuration
    /// </summary>
    internal class DualInputConfiguration : DigitalChannelConfiguration
    {
        /// <summary>
        /// Only a discrepancy check is attached; this setup has no test pulse or overcurrent fault.
        /// </summary>
        public DualInputConfiguration()
        {
            AddComponent(new DiscrepancyFault());
        }
        private const string ElementName = "DualInputConfiguration";

        ///<inheritdoc/>
        public override XName XmlElementName { get { return XName.Get(ElementName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName); } }

        /// <summary>
        /// Static builder function for 
        /// <see cref="DualInputConfiguration"/>.
        /// </summary>
        [XmlParserFactoryMethod(ElementName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName)]
        public static DualInputConfiguration Create(IElementCreateInfo elementCreateInfo)
        {
            var configuration = elementCreateInfo.Host.CreateInstance<DualInputConfiguration>();
            configuration.Init(elementCreateInfo);
            return configuration;
        }

        /// <summary>
        /// User-visible name. Should be based on <see cref="object.ToString"/>.
        /// </summary>
        public override string Name { get { return LocalizedStrings.DualInputConfiguration_DualInput; } }

        /// <summary>
        /// JSON-visible name, used in the NCFG file and appended to the end of the CFP file.
        /// </summary>
        public override string JsonName { get { return "dual"; } }

        /// <summary>
        /// Weight of the channel.
        /// </summary>
        public override int Weight { get { return 3; } }

        /// <summary>
        /// Required parameters for the channel to be valid.
        /// </summary>
        /// <returns>The required parameters to display for the current channel.</returns>
        public override IEnumerable<PropertySymbol> RequiredParameters(IOChannel channel)
        {
            // Only the owning channel is asked for discrepancy time, true value, debounce and
            // complementary settings.
            if (ReferenceEquals(channel, Owner))
            {
                return new List<PropertySymbol>
                {
                    // DiscrepancyTime parameter
                    IOChannel.DiscrepancyTimePropertySymbol,
                    // Reset Trip True Value parameter
                    FunctionalSafetyConfigurable.TrueValuePropertySymbol,
                    // DebounceFilter parameter
                    DigitalChannel.DebounceFilterPropertySymbol,
                    // Complementary parameter
                    DigitalInputChannel.ComplementaryPropertySymbol,
                };
            }
            return Enumerable.Empty<PropertySymbol>();
        }

        /// <summary>
        /// Whether or not this configuration is possible given the current state of its owner
        /// </summary>
        /// <returns>False is this IO Channel is not able to be used as a Dual Input</returns>
        public override bool IsPossible()
        {
            // Asserts an exact type match, so a subclass of DigitalInputChannel also fails this
            // check.
            Log.Assert(3915756845, Owner.GetType() == typeof(DigitalInputChannel), "Dual Input only works with DigitalInputChannels");
            // Needs just one other channel: the adjacent input must be reservable by the owner.
            return Parent.Model.GetAdjacentInput((DigitalInputChannel) Parent).ReservableBy(Parent);
        }

        /// <summary>
        /// Reserve needed channels
        /// </summary>
        public override void ApplyConfiguration()
        {
            Log.Assert(1515401333, Owner.GetType() == typeof(DigitalInputChannel), "Dual Input only works with DigitalInputChannels");
            // Claims the adjacent input for the owner, the same channel IsPossible checked.
            Parent.Model.GetAdjacentInput((DigitalInputChannel) Parent).Reserve(Parent);
        }

        /// <summary>
        /// Unreserve needed channels
        /// </summary>
        public override void UnapplyConfiguration()
        {
            // Releases the adjacent input taken in ApplyConfiguration.
            Parent.Model.GetAdjacentInput((DigitalInputChannel) Parent).Unreserve();
        }
    }

    /// <summary>
    /// Configuration where two redundant outputs drive the same output
    /// </summary>
    public class DualOutputConfiguration : DigitalChannelConfiguration
    {
        /// <summary>
        /// Attaches readback, overcurrent and open circuit checks, the same set as the basic output
        /// setup.
        /// </summary>
        public DualOutputConfiguration()
        {
            AddComponent(new ReadbackFault());
            AddComponent(new DigitalOvercurrentFault());
            AddComponent(new OpenCircuitFault());
        }
        public override string Name { get { return LocalizedStrings.DualOutputConfiguration_Name; } }
        /// <summary>
        /// Shares the JSON name "dual" with the dual input setup; only the element name tells them
        /// apart.
        /// </summary>
        public override string JsonName { get { return "dual"; } }
        private const string ElementName = "DualOutputConfiguration";

        /// <summary>
        /// Static builder function for 
        /// <see cref="DualOutputConfiguration"/>.
        /// </summary>
        [XmlParserFactoryMethod(ElementName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName)]
        public static DualOutputConfiguration Create(IElementCreateInfo elementCreateInfo)
        {
            var configuration = elementCreateInfo.Host.CreateInstance<DualOutputConfiguration>();
            configuration.Init(elementCreateInfo);
            return configuration;
        }

        ///<inheritdoc/>
        public override XName XmlElementName { get { return XName.Get(ElementName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName); } }

        /// <summary>
        /// Weight of the channel.
        /// </summary>
        public override int Weight { get { return 5; } }

        /// <summary>
        /// Required parameters for the channel to be valid.
        /// </summary>
        /// <returns>The required parameters to display for the current channel.</returns>
        public override IEnumerable<PropertySymbol> RequiredParameters(IOChannel channel)
        {
            // Base parameters are extended with output settings for the owning channel only.
            return ReferenceEquals(channel, Owner) ? base.RequiredParameters(channel).Concat(new List<PropertySymbol>
                {
                    // DefaultValue parameter
                    DigitalOutputChannel.DefaultValuePropertySymbol,
                    // Load parameter
                    DigitalChannel.LoadPropertySymbol,
                    // FlashPeriod parameter
                    DigitalOutputChannel.FlashPeriodPropertySymbol,
                }) : Enumerable.Empty<PropertySymbol>();
        }

        /// <summary>
        /// Whether or not this configuration is possible given the current state of its owner
        /// </summary>
        /// <returns>False is this IO Channel is not able to be used as a Dual Output</returns>
        public override bool IsPossible()
        {
            Log.Assert(3915756845, Owner.GetType() == typeof(DigitalOutputChannel), "Dual Output only works with DigitalOutputChannels");
            // The adjacent output must be reservable by the owner for this setup to be offered.
            return Parent.Model.GetAdjacentOutput((DigitalOutputChannel) Parent).ReservableBy(Parent);
        }

        /// <summary>
        /// Reserve needed channels
        /// </summary>
        public override void ApplyConfiguration()
        {
            // Claims the adjacent output for the owner.
            Parent.Model.GetAdjacentOutput((DigitalOutputChannel) Parent).Reserve(Parent);
        }

        /// <summary>
        /// Unreserve needed channels
        /// </summary>
        public override void UnapplyConfiguration()
        {
            // Releases the adjacent output taken in ApplyConfiguration.
            Parent.Model.GetAdjacentOutput((DigitalOutputChannel) Parent).Unreserve();
        }
    }

    /// <summary>
    /// Configuration where two redundant outputs drive the same output with test pulses
    /// </summary>
    public class DualOutputTestPulseInternalConfiguration : DigitalChannelConfiguration
    {
        /// <summary>
        /// Attaches overcurrent, open circuit and test pulse checks; no readback check is added
        /// here.
        /// </summary>
        public DualOutputTestPulseInternalConfiguration()
        {
            AddComponent(new DigitalOvercurrentFault());
            AddComponent(new OpenCircuitFault());
            AddComponent(new TestPulseFault());
        }
        public override string Name { get { return LocalizedStrings.DualOutputTestPulseInternalConfiguration_Name; } }
        public override string JsonName { get { return "dual_and_test_pulse_internal"; } }
        private const string ElementName = "DualOutputTestPulseInternalConfiguration";

        /// <summary>
        /// Static builder function for 
        /// <see cref="DualOutputTestPulseInternalConfiguration"/>.
        /// </summary>
        [XmlParserFactoryMethod(ElementName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName)]
        public static DualOutputTestPulseInternalConfiguration Create(IElementCreateInfo elementCreateInfo)
        {
            var configuration = elementCreateInfo.Host.CreateInstance<DualOutputTestPulseInternalConfiguration>();
            configuration.Init(elementCreateInfo);
            return configuration;
        }

        ///<inheritdoc/>
        public override XName XmlElementName { get { return XName.Get(ElementName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName); } }

        /// <summary>
        /// Weight of the channel.
        /// </summary>
        public override int Weight { get { return 6; } }

        /// <summary>
        /// Required parameters for the channel to be valid.
        /// </summary>
        /// <returns>The required parameters to display for the current channel.</returns>
        public override IEnumerable<PropertySymbol> RequiredParameters(IOChannel channel)
        {
            // Adds test pulse period and width to the output parameters, for the owning channel
            // only.
            return ReferenceEquals(channel, Owner) ? base.RequiredParameters(channel).Concat(new List<PropertySymbol>
                {
                    // TestPulsePeriod parameter
                    DigitalChannel.TestPulsePeriodPropertySymbol,
                    // TestPulseWidth parameter
                    DigitalChannel.TestPulseWidthPropertySymbol,
                    // DefaultValue parameter
                    DigitalOutputChannel.DefaultValuePropertySymbol,
                    // Load parameter
                    DigitalChannel.LoadPropertySymbol,
                    // FlashPeriod parameter
                    DigitalOutputChannel.FlashPeriodPropertySymbol,
                }) : Enumerable.Empty<PropertySymbol>();
        }
        /// <summary>
        /// Whether or not this configuration is possible given the current state of its owner
        /// </summary>
        /// <returns>False is this IO Channel is not able to be used as a Dual Output with Test Pulse Internal</returns>
        public override bool IsPossible()
        {
            // Needs the adjacent output to be reservable by the owner, as with the plain dual
            // output setup.
            return Parent.Model.GetAdjacentOutput((DigitalOutputChannel) Parent).ReservableBy(Parent);
        }

        /// <summary>
        /// Reserve needed channels
        /// </summary>
        public override void ApplyConfiguration()
        {
            // Reserves the adjacent output for the owner.
            Parent.Model.GetAdjacentOutput((DigitalOutputChannel) Parent).Reserve(Parent);
        }

        /// <summary>
        /// Unreserve needed channels
        /// </summary>
        public override void UnapplyConfiguration()
        {
            // Frees the adjacent output reserved by ApplyConfiguration.
            Parent.Model.GetAdjacentOutput((DigitalOutputChannel) Parent).Unreserve();
        }
    }
}
