/*
 * Abstract base for digital channel configurations that holds five settings shared by every
 * digital configuration: three boolean fail-safe flags (test pulse, readback, open circuit) and
 * two legacy overcurrent recovery settings. Each setting has a static PropertySymbol from
 * ExposeStaticProperty, which supplies the name, a getter, a casting setter, a serializer and a
 * default value. Each instance backing field starts from that symbol's default. Every setter
 * follows one pattern: ignore writes of an equal value, store the new value, then enlist the
 * change with TransactionRecruiter, passing the old and new values and a callback that writes the
 * field.
 */
using static NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations.Faults.ChannelFault;
using NationalInstruments.Core;
using NationalInstruments.DynamicProperties;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;
using PropertySerializers = NationalInstruments.SourceModel.Persistence.PropertySerializers;
using System;
using System.Linq.Expressions;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations
{
    /// <summary>
    /// Base configuration for Digital Channel configurations.
    /// </summary>
    public abstract class DigitalChannelConfiguration : ChannelConfigurationBase<DigitalChannel>
    {
        /// <summary>
        /// PropertySymbol to be used in persistence files,  UI, etc. TestPulseFailSafe.
        /// </summary>
        public static readonly PropertySymbol TestPulseFailSafePropertySymbol = ExposeStaticProperty<DigitalChannelConfiguration>(
            ChannelConfiguration.TestPulseFailSafeProperty,
            p => p.TestPulseFailSafe,
            (p, f) => p.TestPulseFailSafe = (bool)f,
            PropertySerializers.BooleanSerializer,
            false);

        /// <summary>
        ///  Property for TestPulseFailSafe.
        /// </summary>
        public bool TestPulseFailSafe
        {
            get { return _testPulseFailSafe; }
            set
            {
                // When the incoming value equals the current one, nothing is stored or enlisted,
                // so repeated writes of the same value add no transaction entries.
                if (!TestPulseFailSafe.Equals(value))
                {
                    bool oldValue = _testPulseFailSafe;
                    // The field is updated before the change is enlisted, so the new value is
                    // already in place when TransactionRecruiter records the change.
                    _testPulseFailSafe = value;
                    TransactionRecruiter.EnlistNonPersistedElementChange(this, ChannelConfiguration.TestPulseFailSafeProperty, oldValue, value,
                    (f, _) =>
                    {
                        // The callback assigns the field directly instead of going through the
                        // setter, so applying it skips the equality check and does not enlist
                        // another change.
                        _testPulseFailSafe = f;
                    }, TransactionHints.Semantic);
                }
            }
        }

        /// <summary>
        /// Starts from the default registered on the symbol, which is false, so a new configuration
        /// begins with test pulse fail-safe off.
        /// </summary>
        private bool _testPulseFailSafe = (bool)TestPulseFailSafePropertySymbol.GetDefaultValue(typeof(bool));

        /// <summary>
        /// PropertySymbol to be used in persistence files,  UI, etc. ReadbackFailSafe.
        /// </summary>
        public static readonly PropertySymbol ReadbackFailSafePropertySymbol = ExposeStaticProperty<DigitalChannelConfiguration>(
            ChannelConfiguration.ReadbackFailSafeProperty,
            p => p.ReadbackFailSafe,
            (p, f) => p.ReadbackFailSafe = (bool)f,
            PropertySerializers.BooleanSerializer,
            false);

        /// <summary>
        ///  Property for ReadbackFailSafe.
        /// </summary>
        public bool ReadbackFailSafe
        {
            get { return _readbackFailSafe; }
            set
            {
                // Same guard as TestPulseFailSafe: an equal value leaves the field alone and
                // enlists nothing.
                if (!ReadbackFailSafe.Equals(value))
                {
                    bool oldValue = _readbackFailSafe;
                    _readbackFailSafe = value;
                    // Enlisted under the shared ChannelConfiguration.ReadbackFailSafeProperty
                    // name, the same name the symbol was exposed with.
                    TransactionRecruiter.EnlistNonPersistedElementChange(this, ChannelConfiguration.ReadbackFailSafeProperty, oldValue, value,
                    (f, _) =>
                    {
                        _readbackFailSafe = f;
                    }, TransactionHints.Semantic);
                }
            }
        }

        /// <summary>
        /// Defaults to false, taken from ReadbackFailSafePropertySymbol.
        /// </summary>
        private bool _readbackFailSafe = (bool)ReadbackFailSafePropertySymbol.GetDefaultValue(typeof(bool));

        /// <summary>
        /// PropertySymbol to be used in persistence files,  UI, etc. OpenCircuitFailSafe.
        /// </summary>
        public static readonly PropertySymbol OpenCircuitFailSafePropertySymbol = ExposeStaticProperty<DigitalChannelConfiguration>(
            ChannelConfiguration.OpenCircuitFailSafeProperty,
            p => p.OpenCircuitFailSafe,
            (p, f) => p.OpenCircuitFailSafe = (bool)f,
            PropertySerializers.BooleanSerializer,
            false);

        /// <summary>
        ///  Property for OpenCircuitFailSafe.
        /// </summary>
        public bool OpenCircuitFailSafe
        {
            get { return _openCircuitFailSafe; }
            set
            {
                if (!OpenCircuitFailSafe.Equals(value))
                {
                    bool oldValue = _openCircuitFailSafe;
                    _openCircuitFailSafe = value;
                    // The old value was saved before the assignment, so the enlisted change
                    // carries both states, for example false to true when the flag is first turned
                    // on.
                    TransactionRecruiter.EnlistNonPersistedElementChange(this, ChannelConfiguration.OpenCircuitFailSafeProperty, oldValue, value,
                    (f, _) =>
                    {
                        _openCircuitFailSafe = f;
                    }, TransactionHints.Semantic);
                }
            }
        }

        /// <summary>
        /// Defaults to false, taken from OpenCircuitFailSafePropertySymbol.
        /// </summary>
        private bool _openCircuitFailSafe = (bool)OpenCircuitFailSafePropertySymbol.GetDefaultValue(typeof(bool));
        /// <summary>
        /// Legacy property
        /// </summary>
        public static readonly string OverCurrentRecoverProperty = "OverCurrentRecover".NotLocalized();
        /// <summary>
        /// Legacy Parameter
        /// </summary>
        public static readonly PropertySymbol OverCurrentRecoverPropertySymbol =
            ExposeStaticProperty<DigitalChannelConfiguration>(OverCurrentRecoverProperty,
                                              p => p.OverCurrentRecover, (p, f) => p.OverCurrentRecover = (DigitalOvercurrentRecoveryType)f,
                                              PropertySerializers.IntegerSerializer, DigitalOvercurrentRecoveryType.NoRecover);
        /// <summary>
        /// Legacy overcurrent reset parameter.
        /// </summary>
        public DigitalOvercurrentRecoveryType OverCurrentRecover
        {
            get
            {
                return _overCurrentRecover;
            }

            set
            {
                // Enum values are compared with Equals, so assigning the current recovery type
                // again enlists nothing.
                if (!OverCurrentRecover.Equals(value))
                {
                    var oldValue = _overCurrentRecover;
                    _overCurrentRecover = value;
                    // Unlike the fail-safe flags, this change is enlisted under the name string
                    // declared in this class rather than one from ChannelConfiguration.
                    TransactionRecruiter.EnlistNonPersistedElementChange(this, DigitalChannelConfiguration.OverCurrentRecoverProperty, oldValue, value,
                    (f, _) => { _overCurrentRecover = f;}, 
                        TransactionHints.Semantic);
                }
            }
        }

        /// <summary>
        /// The symbol registers NoRecover as the default and persists the enum with
        /// IntegerSerializer, so the setting is stored as its integer value and cast back to the
        /// enum by the symbol's setter.
        /// </summary>
        private  DigitalOvercurrentRecoveryType _overCurrentRecover = (DigitalOvercurrentRecoveryType)OverCurrentRecoverPropertySymbol.GetDefaultValue(typeof(DigitalOvercurrentRecoveryType));

        /// <summary>
        /// Legacy property
        /// </summary>
        public static readonly string OverCurrentRecoverTimeProperty = "OverCurrentRecoverTime".NotLocalized();
        /// <summary>
        /// Legacy Parameter
        /// </summary>
        public static readonly PropertySymbol OverCurrentRecoverTimePropertySymbol =
            ExposeStaticProperty<DigitalChannelConfiguration>(OverCurrentRecoverTimeProperty,
                                              p => p.OverCurrentRecoverTime, (p, f) => p.OverCurrentRecoverTime = (int)f,
                                              PropertySerializers.IntegerSerializer, 3);

        /// <summary>
        /// Legacy overcurrent reset parameter.
        /// </summary>
        public int OverCurrentRecoverTime
        {
            get
            {
                return _overCurrentRecoverTime;
            }

            set
            {
                // Writing the current time again, for example 3 when it is already 3, stores and
                // enlists nothing.
                if (!OverCurrentRecoverTime.Equals(value))
                {
                    var oldValue = _overCurrentRecoverTime;
                    _overCurrentRecoverTime = value;
                    // The callback writes _overCurrentRecoverTime directly, like the other
                    // settings, so it adds no further transaction entry.
                    TransactionRecruiter.EnlistNonPersistedElementChange(this, OverCurrentRecoverTimeProperty, oldValue, value, 
                        (f, _) => {_overCurrentRecoverTime = f; }, TransactionHints.Semantic);
                }
            }
        }

        /// <summary>
        /// Defaults to 3, the value passed to ExposeStaticProperty for
        /// OverCurrentRecoverTimePropertySymbol, and is persisted with IntegerSerializer.
        /// </summary>
        private int _overCurrentRecoverTime = (int)OverCurrentRecoverTimePropertySymbol.GetDefaultValue(typeof(int));
    }
}
