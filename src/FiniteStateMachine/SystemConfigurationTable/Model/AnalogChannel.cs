using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using NationalInstruments.Compiler;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations;
using NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler.Dfir;
using NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler.JSON;
using NationalInstruments.Controls.Tables.Model;
using NationalInstruments.Core;
using NationalInstruments.DynamicProperties;
using NationalInstruments.Dfir;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;
using NationalInstruments.CompactRio.FunctionalSafety.Common;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model
{
    /// <summary>
    /// Class that defines the model for System Configuration Table analog IO channel.
    /// </summary>
    public class AnalogChannel : IOChannel
    {
        #region Static Constructor

        /// <summary>
        /// The element name is the XML tag for saved analog channels and must match the parser
        /// factory attribute below, so renaming it stops older projects from loading.
        /// </summary>
        private const string ElementName = "AnalogInputChannel";

        /// <inheritdoc/>
        public override XName XmlElementName { get { return XName.Get(ElementName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName); } }

        /// <summary>
        /// This is a creation method that can be found by the xml file parser after it gets
        /// a custom element that has a name that matches the name inside the NamedXmlParserFactoryMethod
        /// attribute.  This create method only gets called if the framework is loading the object
        /// </summary>
        /// <param name="elementCreateInfo">Information used in create methods for getting namespaces and more with the parsing content</param>
        /// <returns>A new instance of an Analog Channel</returns>
        [XmlParserFactoryMethod( ElementName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName )]
        public static AnalogChannel Create( IElementCreateInfo elementCreateInfo )
        {
            // The instance comes from the host so it is wired into the framework before Init reads
            // the parsed element.
            var element = elementCreateInfo.Host.CreateInstance<AnalogChannel>();
            element.Init( elementCreateInfo );
            return element;
        }
        #endregion
        #region Constants
        /// <summary>
        /// {1} picks the second format argument, the channel number, so the hardware name ignores
        /// the module alias; for alias "Mod1" and channel 3 it gives "AI3".
        /// </summary>
        private static readonly string HardwareNameFormatString = LocalizationHelpers.NotLocalized( "AI{1}" );
        /// <summary>
        /// {0} here is the channel number, so channel 3 is named "AI3" as well.
        /// </summary>
        private static readonly string ChannelNameformatString = LocalizationHelpers.NotLocalized( "AI{0}" );

        /// <summary>
        /// Static define for the string used for the Low Low Threshold.
        /// </summary>
        public static readonly string LowLowThresholdProperty = LocalizationHelpers.NotLocalized( "LowLowThreshold" );

        /// <summary>
        /// Defines the Low Low Threshold Property
        /// </summary>
        public static readonly PropertySymbol LowLowThresholdPropertySymbol = ExposeStaticProperty( LowLowThresholdProperty,
            ( AnalogChannel obj ) => obj.LowLowThreshold,
            ( AnalogChannel obj, object value ) => obj.LowLowThreshold = ( double )value,
            PropertySerializers.DoubleSerializer,
            3.0d );

        /// <summary>
        /// Static define for the string used for the Low Threshold.
        /// </summary>
        public static readonly string LowThresholdProperty = LocalizationHelpers.NotLocalized( "LowThreshold" );

        /// <summary>
        /// Defines the Low Threshold Property
        /// </summary>
        public static readonly PropertySymbol LowThresholdPropertySymbol = ExposeStaticProperty( LowThresholdProperty,
            ( AnalogChannel obj ) => obj.LowThreshold,
            ( AnalogChannel obj, object value ) => obj.LowThreshold = ( double )value,
            PropertySerializers.DoubleSerializer,
            4.0d );

        /// <summary>
        /// Static define for the string used for the High Threshold.
        /// </summary>
        public static readonly string HighThresholdProperty = LocalizationHelpers.NotLocalized( "HighThreshold" );

        /// <summary>
        /// Defines the High Threshold Property
        /// </summary>
        public static readonly PropertySymbol HighThresholdPropertySymbol = ExposeStaticProperty( HighThresholdProperty,
            ( AnalogChannel obj ) => obj.HighThreshold,
            ( AnalogChannel obj, object value ) => obj.HighThreshold = ( double )value,
            PropertySerializers.DoubleSerializer,
            20.0d );

        /// <summary>
        /// Static define for the string used for the High High Threshold.
        /// </summary>
        public static readonly string HighHighThresholdProperty = LocalizationHelpers.NotLocalized( "HighHighThreshold" );

        /// <summary>
        /// Defines the High High Threshold Property
        /// </summary>
        public static readonly PropertySymbol HighHighThresholdPropertySymbol = ExposeStaticProperty( HighHighThresholdProperty,
            ( AnalogChannel obj ) => obj.HighHighThreshold,
            ( AnalogChannel obj, object value ) => obj.HighHighThreshold = ( double )value,
            PropertySerializers.DoubleSerializer,
            21.0d );

        /// <summary>
        /// Static define for the string used for the Discrepancy Current.
        /// </summary>
        public static readonly string DiscrepancyCurrentProperty = LocalizationHelpers.NotLocalized( "discrepancyCurrent" );

        /// <summary>
        /// Defines the Discrepancy Current Property
        /// </summary>
        public static readonly PropertySymbol DiscrepancyCurrentPropertySymbol = ExposeStaticProperty( DiscrepancyCurrentProperty,
            ( AnalogChannel obj ) => obj.DiscrepancyCurrent,
            ( AnalogChannel obj, object value ) => obj.DiscrepancyCurrent = ( double )value,
            PropertySerializers.DoubleSerializer,
            1.0d );

        /// <summary>
        /// Static define for the string used for the Hysteresis.
        /// </summary>
        public static readonly string HysteresisProperty = LocalizationHelpers.NotLocalized( "hysteresis" );

        /// <summary>
        /// Defines the Hysteresis Property
        /// </summary>
        public static readonly PropertySymbol HysteresisPropertySymbol = ExposeStaticProperty( HysteresisProperty,
            ( AnalogChannel obj ) => obj.Hysteresis,
            ( AnalogChannel obj, object value ) => obj.Hysteresis = ( double )value,
            PropertySerializers.DoubleSerializer,
            0.1d );

        /// <summary>
        /// Static define for the string used for the Channel Count.
        /// </summary>
        public static readonly string ChannelCountProperty = LocalizationHelpers.NotLocalized( "channelCount" );

        /// <summary>
        /// Defines the Channel Count Property
        /// </summary>
        public static readonly PropertySymbol ChannelCountPropertySymbol = ExposeStaticProperty( ChannelCountProperty,
            ( AnalogChannel obj ) => obj.ChannelCount,
            ( AnalogChannel obj, object value ) => obj.ChannelCount = ( int )value,
            PropertySerializers.IntegerSerializer,
            1 );

        /// <summary>
        /// Static define for the string used for the Channel Threshold.
        /// </summary>
        public static readonly string ChannelThresholdProperty = LocalizationHelpers.NotLocalized( "channelThreshold" );

        /// <summary>
        /// Defines the Channel Threshold Property
        /// </summary>
        public static readonly PropertySymbol ChannelThresholdPropertySymbol = ExposeStaticProperty( ChannelThresholdProperty,
            ( AnalogChannel obj ) => obj.ChannelThreshold,
            ( AnalogChannel obj, object value ) => obj.ChannelThreshold = ( int )value,
            PropertySerializers.IntegerSerializer,
            1 );

        #endregion
        #region Private Members
        /// <summary>
        /// Field defaults are read from the property symbols, so a new channel and a loaded one
        /// without a saved value start from the same number, such as 3.0 for the low low threshold.
        /// </summary>
        private double _lowLowThreshold = ( double )LowLowThresholdPropertySymbol.GetDefaultValue( typeof( double ) );
        private double _lowThreshold = ( double )LowThresholdPropertySymbol.GetDefaultValue( typeof( double ) );
        private double _highThreshold = ( double )HighThresholdPropertySymbol.GetDefaultValue( typeof( double ) );
        private double _highHighThreshold = ( double )HighHighThresholdPropertySymbol.GetDefaultValue( typeof( double ) );
        private double _discrepancyCurrent = (double)DiscrepancyCurrentPropertySymbol.GetDefaultValue( typeof( double ) );
        private double _hysteresis = ( double )HysteresisPropertySymbol.GetDefaultValue( typeof( double ) );
        private int _channelCount = ( int )ChannelCountPropertySymbol.GetDefaultValue( typeof( int ) );
        private int _channelThreshold = ( int )ChannelThresholdPropertySymbol.GetDefaultValue( typeof( int ) );
        #endregion

        /// <summary>
        /// Constructor which initializes the analog input channel with the provided information
        /// </summary>
        /// <param name="moduleAlias">The alias name given by the user</param>
        /// <param name="channelNumber">The analog input channel number</param>
        /// <param name="direction">The direction of the channel</param>
        public AnalogChannel( string moduleAlias, int channelNumber, Direction direction ) : 
            base(GetAnalogChannelName(moduleAlias, channelNumber, direction), 
                string.Format( CultureInfo.CurrentCulture, ChannelNameformatString, channelNumber ), 
                ChannelType.Analog, 
                channelNumber )
        {
            // Both constructors share this setup so loaded and newly created channels get the same
            // discrepancy time.
            InternalInit();
        }

        /// <summary>
        /// Parameterless constructor used by the Create factory when a project is loaded.
        /// </summary>
        public AnalogChannel()
        {
            InternalInit();
        }

        private void InternalInit()
        {
            // Analog inputs override the inherited discrepancy time with 100000 when they are
            // constructed.
            DiscrepancyTime = 100000;
        }

        /// <summary>
        /// The direction argument is accepted but plays no part in the name.
        /// </summary>
        private static string GetAnalogChannelName( string moduleAlias, int channelNumber, Direction direction ) =>
            string.Format( CultureInfo.InvariantCulture, HardwareNameFormatString, moduleAlias, channelNumber );

        /// <inheritdoc /> base class IOChannel
        protected override IEnumerable<ChannelConfiguration> AvailableConfigurations
        {
            get
            {

                // Unused and single input are offered on every channel; the order here is the
                // order the choices are listed in.
                yield return new UnusedConfiguration();
                yield return new SingleAnalogInputConfiguration();

                // Dual input is offered only on even channels, so a pair such as 0 and 1 or 2 and
                // 3 starts on the even channel.
                if( ( ChannelNumber % 2 ) == 0 )
                {
                    yield return new DualAnalogInputConfiguration();
                }

                // Triple input is offered only on channel 0.
                if( ChannelNumber == 0 )
                {
                    yield return new TripleAnalogInputConfiguration();
                }
            }
        }

        private IRowContent _content;

        /// <inheritdoc />
        public override IRowContent RowContent
        {
            // Made on first read and kept, so the data source finds the channel's row by it.
            get { return _content ?? ( _content = new AnalogIOConfigurationRowContent( this ) ); }
        }

        /// <inheritdoc />
        public override Dfir.Node CreateDfirNode( Dfir.Diagram dfirDiagram )
        {
            // The node is named after the channel and carries its number; its settings travel in
            // the JSON configuration set below.
            var node = new AnalogInputNode( dfirDiagram, Name, ChannelNumber );

            // Only the parameters the active configuration requires are exported, each as its
            // symbol name and the value's ToString text.
            var propertyTuples = ActiveConfiguration.RequiredParameters( this )
                .Select( symbol => new Tuple<string, string>( symbol.Name, this.GetPropertyValue( symbol ).ToString() ) );

            var propertyDictionary = new Dictionary<string, string>();
            foreach( var item in propertyTuples )
            {
                // Indexer assignment lets a repeated symbol name overwrite the earlier entry
                // instead of throwing.
                propertyDictionary[ item.Item1 ] = item.Item2;
            }

            // ReservedBy is read only when the channel has an owner; unowned channels get no
            // reservation entry.
            IOChannel reservedBy = HasOwner ? ReservedBy : null;
            if( reservedBy != null )
            {
                // A channel held by another channel records the holder's name under the
                // reserved-by key, so the JSON shows which channel claimed it.
                propertyDictionary[ ReservedByPropertySymbol.Name ] = reservedBy.Name;
            }

            node.Configuration = new ConfigurationJson( ActiveConfiguration.JsonName, propertyDictionary );

            return node;
        }

        #region Properties

        /// <summary>
        /// The Low Low Threshold value in the UI.
        /// </summary>
        public double LowLowThreshold
        {
            get
            {
                return _lowLowThreshold;
            }

            set
            {
                // Setting an equal value does nothing, so no empty undo step is recorded.
                if( LowLowThreshold.Equals( value ) == false )
                {
                    var oldValue = _lowLowThreshold;
                    _lowLowThreshold = value;

                    // enlist willing transaction
                    TransactionRecruiter.EnlistNonPersistedElementChange(this, LowLowThresholdProperty, oldValue, value, (double f, TransactionItemCallbackReason _) => _lowLowThreshold = f, TransactionHints.Semantic);
                }
            }
        }

        /// <summary>
        /// The Low Threshold value in the UI.
        /// </summary>
        public double LowThreshold
        {
            get
            {
                return _lowThreshold;
            }

            set
            {
                if( LowThreshold.Equals( value ) == false )
                {
                    var oldValue = _lowThreshold;
                    _lowThreshold = value;

                    // enlist willing transaction
                    TransactionRecruiter.EnlistNonPersistedElementChange(this, LowThresholdProperty, oldValue, value, (double f, TransactionItemCallbackReason _) => _lowThreshold = f, TransactionHints.Semantic);
                }
            }
        }

        /// <summary>
        /// The High Threshold value in the UI.
        /// </summary>
        public double HighThreshold
        {
            get
            {
                return _highThreshold;
            }

            set
            {
                if( HighThreshold.Equals( value ) == false )
                {
                    var oldValue = _highThreshold;
                    _highThreshold = value;

                    // enlist willing transaction
                    TransactionRecruiter.EnlistNonPersistedElementChange(this, HighThresholdProperty, oldValue, value, (double f, TransactionItemCallbackReason _) => _highThreshold = f, TransactionHints.Semantic);
                }
            }
        }

        /// <summary>
        /// The High High Threshold value in the UI.
        /// </summary>
        public double HighHighThreshold
        {
            get
            {
                return _highHighThreshold;
            }

            set
            {
                if( HighHighThreshold.Equals( value ) == false )
                {
                    var oldValue = _highHighThreshold;
                    _highHighThreshold = value;

                    // enlist willing transaction
                    TransactionRecruiter.EnlistNonPersistedElementChange(this, HighHighThresholdProperty, oldValue, value, (double f, TransactionItemCallbackReason _) => _highHighThreshold = f, TransactionHints.Semantic);
                }
            }
        }

        /// <summary>
        /// The Discrepancy Current value in the UI.
        /// </summary>
        public double DiscrepancyCurrent
        {
            get
            {
                return _discrepancyCurrent;
            }

            set
            {
                if( DiscrepancyCurrent.Equals( value ) == false )
                {
                    var oldValue = _discrepancyCurrent;
                    _discrepancyCurrent = value;

                    // enlist willing transaction
                    TransactionRecruiter.EnlistNonPersistedElementChange(this, DiscrepancyCurrentProperty, oldValue, value, (double f, TransactionItemCallbackReason _) => _discrepancyCurrent = f, TransactionHints.Semantic);
                }
            }
        }

        /// <summary>
        /// The Hysteresis value in the UI.
        /// </summary>
        public double Hysteresis
        {
            get
            {
                return _hysteresis;
            }

            set
            {
                if( Hysteresis.Equals( value ) == false )
                {
                    var oldValue = _hysteresis;
                    _hysteresis = value;

                    // enlist willing transaction
                    TransactionRecruiter.EnlistNonPersistedElementChange(this, HysteresisProperty, oldValue, value, (double f, TransactionItemCallbackReason _) => _hysteresis = f, TransactionHints.Semantic);
                }
            }
        }

        /// <summary>
        /// The Channel Count value in the UI.
        /// </summary>
        public int ChannelCount
        {
            get
            {
                return _channelCount;
            }

            set
            {
                // Integer properties follow the same pattern: no transaction for an unchanged
                // value and direct field restore on undo.
                if( ChannelCount.Equals( value ) == false )
                {
                    var oldValue = _channelCount;
                    _channelCount = value;

                    // enlist willing transaction
                    TransactionRecruiter.EnlistNonPersistedElementChange(this, ChannelCountProperty, oldValue, value, (int f, TransactionItemCallbackReason _) => _channelCount = f, TransactionHints.Semantic);
                }
            }
        }

        /// <summary>
        /// The Channel Threshold value in the UI.
        /// </summary>
        public int ChannelThreshold
        {
            get
            {
                return _channelThreshold;
            }

            set
            {
                if( ChannelThreshold.Equals( value ) == false )
                {
                    var oldValue = _channelThreshold;
                    _channelThreshold = value;

                    // enlist willing transaction
                    TransactionRecruiter.EnlistNonPersistedElementChange(this, ChannelThresholdProperty, oldValue, value, (int f, TransactionItemCallbackReason _) => _channelThreshold = f, TransactionHints.Semantic);
                }
            }
        }
        #endregion
    }
}
