using System;
using System.Collections.Generic;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations.Faults;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations.Warnings;
using NationalInstruments.DynamicProperties;
using System.Linq;
using NationalInstruments.Core;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations
{
    /// <summary>
    /// The base class for all IO channel configurations.
    /// </summary>
    public abstract class ChannelConfiguration : Content
    {
        /// <summary>
        /// A string denoting the name of the property OpenCircuitFailSafe
        /// </summary>
        public static readonly string OpenCircuitFailSafeProperty = LocalizationHelpers.NotLocalized("OpenCircuitFailSafe");

        /// <summary>
        /// A string denoting the name of the property ReadbackFailSafe
        /// </summary>
        public static readonly string ReadbackFailSafeProperty = LocalizationHelpers.NotLocalized("ReadbackFailSafe");
        
        /// <summary>
        /// A string denoting the name of the property TestPulseFailSafe
        /// </summary>
        public static readonly string TestPulseFailSafeProperty = LocalizationHelpers.NotLocalized("TestPulseFailSafe");

        /// <summary>
        /// A string denoting the name of the property OverCurrentFailSafe
        /// </summary>
        public static readonly string OverCurrentFailSafeProperty = LocalizationHelpers.NotLocalized("OverCurrentFailSafe");

        /// <summary>
        /// A string denoting the name of the property DiscrepancyFailSafe
        /// </summary>
        public static readonly string DiscrepancyFailSafeProperty = LocalizationHelpers.NotLocalized("DiscrepancyFailSafe");

        /// <summary>
        /// A property symbol denoting the DiscrepancyFailSafe property
        /// </summary>
        public static readonly PropertySymbol DiscrepancyFailSafePropertySymbol =
            ExposeStaticProperty<ChannelConfiguration>(DiscrepancyFailSafeProperty, obj => obj.DiscrepancyFailSafe, (obj, value) => obj.DiscrepancyFailSafe = (bool)value, PropertySerializers.BooleanSerializer, default(bool));

        // This member is initialized automatically (as needed) in Components property getter below.
        private OwnerComponentCollection _components;

        // Backing field for DiscrepancyFailSafe
        private bool _discrepancyFailSafe = (bool)DiscrepancyFailSafePropertySymbol.GetDefaultValue(typeof(bool));

        #region Abstract Members

        /// <summary>
        /// Get the name to be displayed.
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// Gets the name used to configure the configuration via json
        /// </summary>
        public abstract string JsonName { get; }

        /// <summary>
        /// Gets the weight of the configration used for proof configurations
        /// </summary>
        public abstract int Weight { get; }
        #endregion

        /// <inheritdoc/>
        public override string ToString()
        {
            // The display name doubles as the text shown for this object in lists.
            return Name;
        }

        /// <summary>
        /// Gets the required parameters to be configured.
        /// </summary>
        public virtual IEnumerable<PropertySymbol> RequiredParameters(IOChannel channel)
        {
            // A fresh empty list is returned each time, and subclasses may add to or copy it.
            return new List<PropertySymbol>();
        }

        /// <summary>
        /// Fault components of this configuration.
        /// </summary>
        public IEnumerable<ChannelFault> Faults => Components.OfType<ChannelFault>();

        /// <summary>
        /// Warning components of this configuration.
        /// </summary>
        public IEnumerable<ChannelWarning> Warnings => Components.OfType<ChannelWarning>();

        /// <summary>
        /// Checks the configuration possibility. A configuration could be not possible
        /// because addtional IO channels are required but might be reserved and thus not be configurable
        /// in that situation or similar.
        /// </summary>
        /// <returns>True if the configuration is possible, false otherwise.</returns>
        public virtual bool IsPossible()
        {
            // By default no extra channels are needed, so the configuration is always possible.
            return true;
        }

        /// <summary>
        /// Applys the configuration.
        /// </summary>
        public virtual void ApplyConfiguration()
        {
        }

        /// <summary>
        /// Unapplies the configuration.
        /// </summary>
        public virtual void UnapplyConfiguration()
        {
        }

        #region Element Implementation

        /// <summary>
        /// Channel Lifecycle components
        /// </summary>
        public override IEnumerable<Element> Components
        {
            // The collection is created lazily, so constructors that call AddComponent work before
            // any other use.
            get { return _components ?? (_components = new OwnerComponentCollection(this)); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the discrepancy configuration has a fail-safetype of it's own.
        /// </summary>
        public bool DiscrepancyFailSafe
        {
            get { return _discrepancyFailSafe; }
            set
            {
                // Setting the same value does nothing, so no transaction entry is recorded.
                if (!DiscrepancyFailSafe.Equals(value))
                {
                    var oldValue = _discrepancyFailSafe;
                    _discrepancyFailSafe = value;
                    // The undo delegate writes the field directly, which keeps undo from starting
                    // another enlistment.
                    TransactionRecruiter.EnlistNonPersistedElementChange(this, ChannelConfiguration.DiscrepancyFailSafeProperty, oldValue, value, (v, _) => _discrepancyFailSafe = v, TransactionHints.Semantic);
                }
            }
        }
        #endregion
    }
}
