using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;
using NationalInstruments.Core;
using NationalInstruments.DynamicProperties;
using NationalInstruments.Dfir;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model
{
    /// <summary>
    /// Class that defines the common model for a digital IO channel.
    /// </summary>
    public abstract class DigitalChannel : IOChannel
    {
        #region Enums
        /// <Summary>
        /// The Enum for the Load Option
        /// </Summary>
        public enum LoadOptions
        {
            /// <Summary>
            /// The Option for a very light load.
            /// </Summary>
            VeryLight = 40,

            /// <Summary>
            /// The Option for a light load.
            /// </Summary>
            Light = 1000,

            /// <Summary>
            /// The Option for a medium load.
            /// </Summary>
            Medium = 10000,

            /// <Summary>
            /// The Option for a heavy load.
            /// </Summary>
            Heavy = 100000
        }
        #endregion

        /// <summary>
        /// Static define for the string used as the Test Pulse Width.
        /// </summary>
        public static readonly string TestPulseWidthProperty = LocalizationHelpers.NotLocalized("test_pulse_width");

        /// <summary>
        /// Defines the Test Pulse Width Property
        /// </summary>
        public static readonly PropertySymbol TestPulseWidthPropertySymbol = ExposeStaticProperty( TestPulseWidthProperty,
            ( DigitalChannel obj ) => obj.TestPulseWidth,
            ( DigitalChannel obj, object value ) => obj.TestPulseWidth = ( int )value,
            PropertySerializers.IntegerSerializer,
            15000 );

        /// <summary>
        /// Static define for the string used as the Test Pulse Period.
        /// </summary>
        public static readonly string TestPulsePeriodProperty = LocalizationHelpers.NotLocalized("test_pulse_period");

        /// <summary>
        /// Defines the Test Pulse Period Property
        /// </summary>
        public static readonly PropertySymbol TestPulsePeriodPropertySymbol = ExposeStaticProperty( TestPulsePeriodProperty,
            ( DigitalChannel obj ) => obj.TestPulsePeriod,
            ( DigitalChannel obj, object value ) => obj.TestPulsePeriod = ( int )value,
            PropertySerializers.IntegerSerializer,
            600000 );

        /// <summary>
        /// Static define for the string used as the Debounce Filter.
        /// </summary>
        public static readonly string DebounceFilterProperty = LocalizationHelpers.NotLocalized( "debounce_filter_property" );

        /// <summary>
        /// Defines the Debounce Filter Property
        /// </summary>
        public static readonly PropertySymbol DebounceFilterPropertySymbol = ExposeStaticProperty( DebounceFilterProperty,
            ( DigitalChannel obj ) => obj.DebounceFilter,
            ( DigitalChannel obj, object value ) => obj.DebounceFilter = ( int )value,
            PropertySerializers.IntegerSerializer,
            20000 );

        /// <summary>
        /// Defines the Load Property
        /// </summary>
        public static readonly string LoadProperty = LocalizationHelpers.NotLocalized( "loading" );

        /// <summary>
        /// Defines the Load Property
        /// </summary>
        public static readonly PropertySymbol LoadPropertySymbol = ExposeStaticProperty( LoadProperty,
            ( DigitalChannel obj ) => obj.Load,
            ( DigitalChannel obj, object value ) => obj.Load = ( LoadOptions )value,
            PropertySerializers.IntegerSerializer,
            LoadOptions.Medium );

        /// <summary>
        /// Defaults come from the property symbols: 15000 width, 600000 period, 20000 debounce and
        /// Medium load.
        /// </summary>
        private int _testPulseWidth = ( int ) TestPulseWidthPropertySymbol.GetDefaultValue( typeof( int ) );
        private int _testPulsePeriod = ( int ) TestPulsePeriodPropertySymbol.GetDefaultValue( typeof( int ) );
        private int _debounceFilter = ( int ) DebounceFilterPropertySymbol.GetDefaultValue( typeof( int ) );

        /// <summary>
        /// The load default is stored as LoadOptions but serialized as an integer, so any integer
        /// read back is cast even when it matches no named option.
        /// </summary>
        private LoadOptions _load = ( LoadOptions ) LoadPropertySymbol.GetDefaultValue( typeof( LoadOptions ) );

        protected DigitalChannel()
        {
        }
        protected DigitalChannel( string hardwareName, string channelName, ChannelType channelType, int channelNumber ) :
            base( hardwareName, channelName, channelType, channelNumber )
        {
        }

        #region Properties

        /// <summary>
        /// The Test Pulse Width value in the UI.
        /// </summary>
        public int TestPulseWidth
        {
            get
            {
                return _testPulseWidth;
            }

            set
            {
                // Setting an equal value does nothing, so no empty undo step is recorded.
                if( TestPulseWidth.Equals( value ) == false )
                {
                    var oldValue = _testPulseWidth;
                    _testPulseWidth = value;

                    // enlist willing transaction
                    TransactionRecruiter.EnlistNonPersistedElementChange(this, TestPulseWidthProperty, oldValue, value, (int f, TransactionItemCallbackReason _) => _testPulseWidth = f, TransactionHints.Semantic);
                }
            }
        }

        /// <summary>
        /// The Test Pulse Period value in the UI.
        /// </summary>
        public int TestPulsePeriod
        {
            get
            {
                return _testPulsePeriod;
            }

            set
            {
                if( TestPulsePeriod.Equals( value ) == false )
                {
                    var oldValue = _testPulsePeriod;
                    _testPulsePeriod = value;

                    // enlist willing transaction
                    TransactionRecruiter.EnlistNonPersistedElementChange(this, TestPulsePeriodProperty, oldValue, value, (int f, TransactionItemCallbackReason _) => _testPulsePeriod = f, TransactionHints.Semantic);
                }
            }
        }

        /// <summary>
        /// The Debounce Filter value in the UI.
        /// </summary>
        public int DebounceFilter
        {
            get
            {
                return _debounceFilter;
            }

            set
            {
                if( DebounceFilter.Equals( value ) == false )
                {
                    var oldValue = _debounceFilter;
                    _debounceFilter = value;

                    // enlist willing transaction
                    TransactionRecruiter.EnlistNonPersistedElementChange(this, DebounceFilterProperty, oldValue, value, (int f, TransactionItemCallbackReason _) => _debounceFilter = f, TransactionHints.Semantic);
                }
            }
        }

        /// <summary>
        /// The Load value in the UI.
        /// </summary>
        public LoadOptions Load
        {
            get
            {
                return _load;
            }

            set
            {
                // Enum Equals compares the underlying values, so only a real change of load
                // enlists a transaction.
                if( Load.Equals( value ) == false )
                {
                    var oldValue = _load;
                    _load = value;

                    // enlist willing transaction
                    TransactionRecruiter.EnlistNonPersistedElementChange(this, LoadProperty, oldValue, value, (LoadOptions f, TransactionItemCallbackReason _) => _load = f, TransactionHints.Semantic);
                }
            }
        }
        #endregion
    }
}
