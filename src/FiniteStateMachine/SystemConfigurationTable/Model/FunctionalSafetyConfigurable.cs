/*
 * Base for table items that carry a name, a channel type and a boolean flag, each exposed as a
 * static property symbol whose default also seeds the backing field. Every setter returns early on
 * an unchanged value; otherwise it stores the new value and enlists the change with the
 * transaction recruiter, passing a callback that writes a given value back to the field. Name and
 * ChannelType use EnlistPropertyItem, while TrueValue uses the non-persisted variant. Subclasses
 * supply the row content and build the Dfir node, and AcceptVisitor hands channel visitors to
 * VisitChannel before or after the base visit.
 */
using System.Collections.Generic;
using NationalInstruments.Compiler;
using NationalInstruments.Controls.Tables.Model;
using NationalInstruments.Core;
using NationalInstruments.DynamicProperties;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;
using NationalInstruments.Dfir;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model
{
    public abstract class FunctionalSafetyConfigurable : Content
    {
        /// <summary>
        /// Created by Components on first read and reused on later reads, so callers always see the
        /// same collection.
        /// </summary>
        private OwnerComponentCollection _components;

        public static readonly string TrueValueProperty = LocalizationHelpers.NotLocalized(nameof(TrueValueProperty));
        public static readonly PropertySymbol TrueValuePropertySymbol = ExposeStaticProperty(TrueValueProperty,
            ( FunctionalSafetyConfigurable obj ) => obj.TrueValue,
            ( FunctionalSafetyConfigurable obj, object value ) => obj.TrueValue = ( bool )value,
            PropertySerializers.BooleanSerializer,
            true );

        public static readonly string NameProperty = LocalizationHelpers.NotLocalized(nameof(Name));
        public static readonly PropertySymbol NamePropertySymbol = ExposeStaticProperty(NameProperty,
            ( FunctionalSafetyConfigurable obj ) => obj.Name,
            ( FunctionalSafetyConfigurable obj, object value ) => obj.Name = ( string )value,
            PropertySerializers.StringSerializer,
            string.Empty );

        public static readonly string ChannelTypeProperty = LocalizationHelpers.NotLocalized(nameof(ChannelType));
        public static readonly PropertySymbol ChannelTypePropertySymbol = ExposeStaticProperty(ChannelTypeProperty,
            ( FunctionalSafetyConfigurable obj ) => obj.ChannelType,
            ( FunctionalSafetyConfigurable obj, object value ) => obj.ChannelType = ( ChannelType )value,
            PropertySerializers.IntegerSerializer,
            ChannelType.None);


        /// <summary>
        /// Seeded from the symbol defaults above: true, string.Empty and ChannelType.None, so _name
        /// starts non-null.
        /// </summary>
        private bool _trueValue = ( bool )TrueValuePropertySymbol.GetDefaultValue( typeof( bool ) );
        private string _name = ( string )NamePropertySymbol.GetDefaultValue( typeof( string ) );
        private ChannelType _channelType = ( ChannelType )ChannelTypePropertySymbol.GetDefaultValue( typeof( ChannelType ) );

        protected FunctionalSafetyConfigurable()
        {
        }

        protected FunctionalSafetyConfigurable( string name, ChannelType channelType )
        {
            // Goes through the setter, so a null or empty name is replaced by DefaultName and the
            // change is enlisted as a transaction item.
            Name = name;
            // Enlists a change only when channelType differs from the ChannelType.None default.
            this.ChannelType = channelType;
        }

        public abstract IRowContent RowContent { get; }

        /// <inheritdoc />
        public override IEnumerable<Element> Components
        {
            get { return _components ?? ( _components = new OwnerComponentCollection( this ) ); }
        }

        public abstract Dfir.Node CreateDfirNode( Dfir.Diagram dfirDiagram );

        /// <summary>
        /// Fallback used by the Name setter for null or empty input; it is empty unless a subclass
        /// overrides it.
        /// </summary>
        protected virtual string DefaultName => string.Empty;

        #region properties

        /// <summary>
        /// The TrueValue value in the UI.
        /// </summary>
        public bool TrueValue
        {
            get
            {
                return _trueValue;
            }

            set
            {
                if( TrueValue.Equals( value ) == false )
                {
                    var oldValue = _trueValue;
                    _trueValue = value;

                    // enlist willing transaction
                    TransactionRecruiter.EnlistNonPersistedElementChange(this, TrueValueProperty, oldValue, value, (bool f, TransactionItemCallbackReason _) => _trueValue = f, TransactionHints.Semantic);
                }
            }
        }

        /// <summary>
        /// The Name value in the UI.
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                // Example: with the default DefaultName, setting null stores string.Empty. This
                // keeps _name non-null, which the Equals call below relies on.
                if( string.IsNullOrEmpty( value ) )
                {
                    value = DefaultName;
                }

                // string.Equals here is ordinal and case-sensitive, so only an exact match skips
                // the transaction entry.
                if( Name.Equals( value ) == false )
                {
                    var oldValue = _name;
                    _name = value;

                    // enlist willing transaction
                    TransactionRecruiter.EnlistPropertyItem(this, NameProperty, oldValue, value, (string f, TransactionItemCallbackReason _) => _name = f, TransactionHints.Semantic);
                }
            }
        }

        /// <summary>
        /// The ChannelType value in the UI.
        /// </summary>
        public ChannelType ChannelType
        {
            get
            {
                return _channelType;
            }

            set
            {
                if( this.ChannelType.Equals( value ) == false )
                {
                    var oldValue = _channelType;
                    _channelType = value;

                    // enlist willing transaction
                    TransactionRecruiter.EnlistPropertyItem(this, ChannelTypeProperty, oldValue, value, (ChannelType f, TransactionItemCallbackReason _) => _channelType = f, TransactionHints.Semantic);
                }
            }
        }
        #endregion

        /// <summary>
        /// The model that contains this channel
        /// </summary>
        public FunctionalSafetyConfigurationModel Model => ( FunctionalSafetyConfigurationModel )Owner;

        /// <inheritdoc />
        public override void AcceptVisitor( IElementVisitor visitor )
        {
            // Only IChannelVisitor implementations reach VisitChannel. For them, BaseCalling
            // decides whether the base visit runs first, runs last, or, for any other value, does
            // not run at all.
            var channelVisitor = visitor as IChannelVisitor;
            if( channelVisitor != null )
            {
                if( channelVisitor.BaseCalling == ElementVisitorBaseCalling.Before )
                {
                    base.AcceptVisitor( visitor );
                }

                channelVisitor.VisitChannel( this );

                if( channelVisitor.BaseCalling == ElementVisitorBaseCalling.After )
                {
                    base.AcceptVisitor( visitor );
                }
            }
            else
            {
                // Visitors that are not channel visitors get only the base handling.
                base.AcceptVisitor( visitor );
            }
        }
    }
}
