using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using NationalInstruments;
using NationalInstruments.Core;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations.Faults;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations.Warnings;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;
using NationalInstruments.DynamicProperties;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model
{
	/// <summary> 
	/// Base class for an I/O channel.
	/// </summary> 
	public abstract class IOChannel : FunctionalSafetyConfigurable
	{
        /// <summary>
        /// Property name of <see cref="ActiveConfiguration"/> property.
        /// </summary>
		public static readonly string ActiveConfigurationProperty =
            LocalizationHelpers.NotLocalized("ActiveConfiguration");

        /// <summary>
        /// Property symbol used to store Configuration information.
        /// </summary>
        public static readonly PropertySymbol ConfigurationPropertySymbol =
            ExposeStaticProperty<IOChannel>(ActiveConfigurationProperty,
                obj => obj.ActiveConfiguration,
                (obj, value) => obj.ActiveConfiguration = (ChannelConfiguration)value, 
                PropertySerializers.NonObservingIdentifierReferenceSerializer, null, PropertySymbolAttributes.NotPersisted);

        /// <summary>
        /// The default is resolved from the property symbol, which passes null, so this starts null
        /// and the ActiveConfiguration getter falls back to DefaultConfiguration on first read.
        /// </summary>
        private ChannelConfiguration _activeConfiguration = (ChannelConfiguration)ConfigurationPropertySymbol.GetDefaultValue(typeof(ChannelConfiguration));

        /// <summary>
        /// Property name of <see cref="HardwareName"/> property.
        /// </summary>
        public static readonly string HardwareNameProperty = LocalizationHelpers.NotLocalized("HardwareName");

        /// <summary>
        /// Property symbol used to store Hardware Name information.
        /// </summary>
        public static readonly PropertySymbol HardwareNamePropertySymbol =
            ExposeStaticProperty<IOChannel>(HardwareNameProperty,
                obj => obj.HardwareName,
                (obj, value) => { }, PropertySerializers.StringSerializer, string.Empty, PropertySymbolAttributes.NotPersisted);

        /// <summary>
        /// Property name of <see cref="ChannelNumber"/> property.
        /// </summary>
        public static readonly string ChannelNumberProperty = LocalizationHelpers.NotLocalized("ChannelNumber");
        
        /// <summary>
        /// Property symbol used to store Channel Number information.
        /// </summary>
        public static readonly PropertySymbol ChannelNumberPropertySymbol =
            ExposeStaticProperty<IOChannel>(ChannelNumberProperty,
                obj => obj.ChannelNumber,
                (obj, value) => obj.ChannelNumber = (int)value, PropertySerializers.IntegerSerializer, -1);

        /// <summary>
        /// Property name of <see cref="_reservedBy"/> property.
        /// </summary>
        public static readonly string ReservedByProperty = LocalizationHelpers.NotLocalized("ReservedBy");
        
        /// <summary>
        /// Property symbol used to store ReservedBy information.
        /// </summary>
        public static readonly PropertySymbol ReservedByPropertySymbol =
            ExposeStaticProperty<IOChannel>(ReservedByProperty,
                obj => obj.ReservedBy,
                (obj, value) => obj.ReservedBy = (IOChannel)value, PropertySerializers.NonObservingIdentifierReferenceSerializer);

        /// <summary>
        /// Property name of <see cref="_discrepancyTime"/> property.
        /// </summary>
        public static readonly string DiscrepancyTimeProperty = LocalizationHelpers.NotLocalized("discrepancy_time");

        /// <summary>
        /// Property symbol used to store discrepancy time information.
        /// </summary>
        public static readonly PropertySymbol DiscrepancyTimePropertySymbol =
            ExposeStaticProperty<IOChannel>(DiscrepancyTimeProperty,
                obj => obj.DiscrepancyTime,
                (obj, value) => obj.DiscrepancyTime = (int)value, PropertySerializers.IntegerSerializer, 60000);

        /// <summary>
        /// Starts at the symbol's default of 60000, so a channel that never sets a discrepancy time
        /// reports 60000.
        /// </summary>
        private int _discrepancyTime = (int)DiscrepancyTimePropertySymbol.GetDefaultValue(typeof(int));
        /// <summary>
        /// No default is passed for ReservedBy, so a new channel starts unreserved.
        /// </summary>
        private IOChannel _reservedBy = (IOChannel)ReservedByPropertySymbol.GetDefaultValue(typeof(IOChannel));

        /// <summary>
        /// Constructor for the IOChannel class.
        /// </summary>
        protected IOChannel() : base()
        {
        }


        /// <summary>
        /// Constructor for the IOChannel class.
        /// </summary>
        protected IOChannel(string hardwareName, string channelName, ChannelType channelType, int channelNumber)
            : base(channelName, channelType)
        {
            // The hardware name argument is not stored; HardwareName is always derived from
            // ChannelType and ChannelNumber.
            this.ChannelNumber = channelNumber;
        }

        /// <summary>
        /// Initializes the IOChannel.
        /// </summary>
        /// <param name="info">The IElementCreateInfo for the IOChannel.</param>
        protected override void Init(IElementCreateInfo info)
        {
            base.Init(info);

            // While parsing, the components are not all present yet, so adding configurations is
            // deferred until parse completes; otherwise AddPossibleConfig could add a default of a
            // type that a parsed configuration would later replace.
            if (info.ForParse)
            {
                info.FixupRegistrar.RegisterParseCompleteFixup(this,
                    (e, s) =>
                    {
                        this.UpdateConfigurations();
                    });
            }
            else
            {
                this.UpdateConfigurations();
            }
        }

        /// <summary>
        /// Gets the default name.
        /// </summary>
        /// <value>The default name.</value>
        protected override string DefaultName
        {
            // An unnamed channel takes its hardware name, such as "DI3" for digital input channel
            // 3.
            get { return this.HardwareName; }
        }

        /// <summary>
        /// Gets the component descendants of this <see cref="NationalInstruments.SourceModel.Element"/> that will be generated to
        /// source when saving this node.
        /// </summary>
        /// <param name="options">The <see cref="NationalInstruments.SourceModel.Persistence.ElementGenerationOptions"/>
        /// used to guide the selection of which components are included for generation.</param>
        /// <returns>
        /// All of the component descendants to generate for this element.
        /// </returns>
        public override IEnumerable<Element> ComponentsForGenerate(ElementGenerationOptions options)
        {
            // Only the active configuration is generated; the other possible configurations are
            // rebuilt by UpdateConfigurations on load.
            return base.ComponentsForGenerate(options).Where(c => (!(c is ChannelConfiguration) || c.Equals(ActiveConfiguration)));
        }

        /// <summary>
        /// Adds the parsed component.
        /// </summary>
        /// <param name="component">The component.</param>
        protected override void AddParsedComponent(Element component)
        {
            if (component is ChannelConfiguration)
            {
                // Any configuration of the same type already present is replaced, so a channel
                // holds at most one configuration per type and the parsed one becomes active.
                var defaultConfig = Components.FirstOrDefault(c => c.GetType() == component.GetType());
                RemoveComponent(defaultConfig);
                this.ActiveConfiguration = (ChannelConfiguration)component;
            }

            base.AddParsedComponent(component);
        }

        /// <summary>
        /// The Available Configurations to this channel.
        /// </summary>
        /// <value>The available configurations.</value>
        protected virtual IEnumerable<ChannelConfiguration> AvailableConfigurations
        {
            // Derived channels override this to offer more than the unused configuration; every
            // channel at least offers UnusedConfiguration.
            get { return new List<ChannelConfiguration>() { new UnusedConfiguration() }; }
        }

        /// <summary>
        /// Sets the configuration.
        /// </summary>
        /// <param name="config">The configuration.</param>
        public void SetConfiguration(ChannelConfiguration config)
        {
            // The old configuration must be unapplied before the switch and the new one applied
            // after, so their side effects never overlap.
            Log.Assert(1340360658u, config.IsPossible(), "Only currently possible configurations can be set on a channel");

            ActiveConfiguration.UnapplyConfiguration();
            ActiveConfiguration = config;
            ActiveConfiguration.ApplyConfiguration();            
        }

        /// <summary>
        /// The Possible Configurations to this channel.
        /// </summary>
        /// <value>The possible configurations.</value>
        public IEnumerable<ChannelConfiguration> PossibleConfigurations
        {
            get { return Components.OfType<ChannelConfiguration>().Where(config => config.IsPossible()); }
        }

        /// <summary>
        /// Adds the possible config.
        /// </summary>
        /// <param name="configuration">The potential channel configuration.</param>
        public void AddPossibleConfig(ChannelConfiguration configuration)
        {
            // Adding is skipped when a component of the same type exists, which keeps
            // UpdateConfigurations repeatable without duplicates.
            if (Components.All(c => c.GetType() != configuration.GetType()))
            {
                AddComponent(configuration);
            }
        }
        /// <summary>
        /// Updates the configurations.
        /// </summary>
        public void UpdateConfigurations()
        {
            AvailableConfigurations.ForEach(AddPossibleConfig);
        }

        /// <summary>
        /// The Default Configuration for a channel.
        /// </summary>
        /// <value>The default configuration.</value>
        public virtual ChannelConfiguration DefaultConfiguration
        {
            // Falls back to a fresh instance that is not added as a component, so callers always
            // get a non-null configuration.
            get { return Components.OfType<UnusedConfiguration>().FirstOrDefault() ?? new UnusedConfiguration(); }
        }

        /// <summary>
        /// Gets the active configuration.
        /// </summary>
        /// <value>The active configuration.</value>
        public ChannelConfiguration ActiveConfiguration
        {
            get
            {
                if (_activeConfiguration == null)
                {
                    _activeConfiguration = DefaultConfiguration;
                }
                return _activeConfiguration;
            }
            private set
            {
                // Reading ActiveConfiguration here may first set the backing field to the default,
                // so the comparison never runs against null.
                if (!ActiveConfiguration.Equals(value))
                {
                    var oldValue = _activeConfiguration;
                    _activeConfiguration = value;
                    // Enlisting with the old value lets an undo restore the previous configuration
                    // through the callback.
                    TransactionRecruiter.EnlistPropertyItem(this, ActiveConfigurationProperty, oldValue,
                        value, (f, _) => _activeConfiguration = f, TransactionHints.Semantic);
                }
            }
        }

        /// <summary>
        /// Hardware name of the channel.
        /// </summary>
        public virtual string HardwareName
        {
            get
            {
                var partOfHardwareName = string.Empty;
                // Channel types outside these three get no prefix, so the name is just the number,
                // e.g. "5".
                switch (ChannelType)
                {
                    case ChannelType.Analog:
                        partOfHardwareName = "AI";
                        break;
                    case ChannelType.DigitalInput:
                        partOfHardwareName = "DI";
                        break;
                    case ChannelType.DigitalOutput:
                        partOfHardwareName = "DO";
                        break;
                }
                // Invariant culture keeps the number formatting independent of the user's locale;
                // an unset number gives e.g. "AI-1".
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}{1}", partOfHardwareName, ChannelNumber);
            }
        }

        /// <summary>
        /// Channel number of this channel.
        /// </summary>
        public int ChannelNumber { get; private set; }

        /// <summary>
        /// Gets or sets the channel that has reserved this instance.
        /// </summary>
        /// <value>
        /// 	The reserving channel, or <c>null</c> if this instance is not reserved.
        /// </value>
        public IOChannel ReservedBy
        {
            get { return _reservedBy; }
            set
            {
                // Reference comparison avoids enlisting a transaction when the same channel is
                // assigned again.
                if (!ReferenceEquals(_reservedBy, value))
                {
                    var oldValue = _reservedBy;
                    _reservedBy = value;
                    TransactionRecruiter.EnlistPropertyItem(this, ReservedByProperty, oldValue, value, (f, _) => _reservedBy = f, TransactionHints.Semantic);
                }
            }
        }

        /// <summary>
        /// The discrepancy time for the hardware.
        /// </summary>
        public int DiscrepancyTime
        {
            get { return _discrepancyTime; }
            set
            {
                if (!DiscrepancyTime.Equals(value))
                {
                    var oldValue = _discrepancyTime;
                    _discrepancyTime = value;
                    // Enlisted as a non-persisted change, unlike ReservedBy and
                    // ActiveConfiguration, which enlist property items.
                    TransactionRecruiter.EnlistNonPersistedElementChange(this, DiscrepancyTimeProperty, oldValue, value, (f, _) => _discrepancyTime = f, TransactionHints.Semantic);
                }
            }
        }
        
        /// <summary>
        /// Gets the channel faults.
        /// </summary>
        /// <value>The channel faults.</value>
        public IEnumerable<ChannelFault> ChannelFaults
        {
            get { return ActiveConfiguration.Faults; }
        }

        /// <summary>
        /// Gets the channel warnings.
        /// </summary>
        /// <value>The channel warnings.</value>
        public IEnumerable<ChannelWarning> ChannelWarnings
        {
            get { return ActiveConfiguration.Warnings; }
        }

        /// <summary>
        /// Gets the channel faults and warnings.
        /// </summary>
        /// <value>The channel faults and warnings.</value>
        public IEnumerable<FunctionalSafetyConfigurable> ChannelFaultsAndWarnings
        {
            get { return ChannelFaults.Concat<FunctionalSafetyConfigurable>(ChannelWarnings); }
        }

        /// <summary>
        /// Reserves a channel for another channel.
        /// </summary>
        /// <param name="channel">The io channel that is reserving this channel.</param>
        public void Reserve(IOChannel channel)
        {
            Log.Assert(92099803u, ReservableBy(channel),
                string.Format(System.Globalization.CultureInfo.InvariantCulture, "This channel ({0}) cannot be reserved by the passed in channel ({1})",
                Name, channel.Name));

            // The previous configuration is unapplied but not removed; it stays as a component,
            // and only the ReservedConfiguration is added.
            ActiveConfiguration.UnapplyConfiguration();
            ReservedBy = channel;
            var config = new ReservedConfiguration(channel);
            // The reserved configuration must be a component before it is made active, so
            // Unreserve can later remove it.
            AddComponent(config);
            ActiveConfiguration = config;
        }

        /// <summary>
        /// Unreserves the channel.
        /// </summary>
        public void Unreserve()
        {
            Log.Assert(4084665603u, ActiveConfiguration as ReservedConfiguration != null, "IOChannel must be reserved before it can be unreserved");
            
            // The reserved configuration is removed before the default is restored, so reserving
            // again starts from a fresh ReservedConfiguration.
            RemoveComponent(ActiveConfiguration);
            ActiveConfiguration = DefaultConfiguration;
            ReservedBy = null;
        }

        /// <summary>
        /// determines if the current channel is reservable by the passed in signal.
        /// </summary>
        /// <param name="channel">The signal we are testing to see if can reserve this channel.</param>
        /// <returns>if this channel can be reserve by the passed in channel.</returns>
        public bool ReservableBy(FunctionalSafetyConfigurable channel)
        {
            // A channel may be reserved again by its current holder, or by anyone while it is
            // unused; any other configuration blocks reservation.
            return (ReservedBy == channel) || (ActiveConfiguration.GetType() == typeof(UnusedConfiguration));
        }

        ///<summary>
        /// Accept a visitor for this element.
        ///</summary>
        public override void AcceptVisitor(IElementVisitor visitor)
        {
            // Non-channel visitors fall through to the base visit only; channel visitors choose
            // whether the base visit runs before or after VisitIOChannel.
            var vis = visitor as IChannelVisitor;

            // If we got a channel visitor
            if (vis != null)
            {
                // if we haven't called base visitAcceptor for this element yet, and our visitor has set this flag, then call it
                if (vis.BaseCalling == ElementVisitorBaseCalling.Before)
                {
                    base.AcceptVisitor(visitor);
                }

                // Visit the channel
                vis.VisitIOChannel(this);

                // if we haven't called base visitAcceptor for this element yet, and our visitor has set this flag, then call it
                if (vis.BaseCalling == ElementVisitorBaseCalling.After)
                {
                    base.AcceptVisitor(visitor);
                }
            }
            else
            {
                base.AcceptVisitor(visitor);
            }
        }
    }
}
