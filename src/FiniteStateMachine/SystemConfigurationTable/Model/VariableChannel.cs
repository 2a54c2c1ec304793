/*
 * Models one numbered variable channel in the configuration table. The variable number and a
 * boolean default value are transaction-tracked properties, exposed as property symbols so they
 * can be serialized. The channel's name and RsiName are both derived from the variable number. It
 * lazily supplies its table row content and builds a VariableNode for the DFIR graph.
 */
using System;
using System.ComponentModel;
using System.Xml.Linq;
using NationalInstruments.Controls.Tables.Model;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations;
using NationalInstruments.DynamicProperties;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;
using System.Globalization;
using NationalInstruments.Core;
using NationalInstruments.Dfir;
using NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler.Dfir;
using NationalInstruments.CompactRio.FunctionalSafety.Common;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model
{
    using Resources = NationalInstruments.CompactRio.FunctionalSafety.Resources.LocalizedStrings;
    /// <summary>
    /// Instances come either from the XML factory through the parameterless constructor, or from
    /// the numbered constructor.
    /// </summary>
    public class VariableChannel : FunctionalSafetyConfigurable
    {
        private const string ElementName = "VariableChannel";
        public override XName XmlElementName
        {
            get { return XName.Get(ElementName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName); }
        }

        /// <summary>
        /// Determines how transactions involving interleaved commits and rollbacks are handled.
        /// </summary>
        /// <param name="newOwner">The element that should be the owner of this element after the transaction is committed or rolled back.</param>
        /// <returns><see cref="TransactionHints"/> value this element should use for future operations.</returns>
        protected override TransactionHints GetTransactionHintsForOwnerChange(Element newOwner)
        {
            // Every owner change is recorded as both semantic and visual, whatever the new owner.
            return TransactionHints.Semantic | TransactionHints.Visual;
        }

        [XmlParserFactoryMethod(ElementName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName)]
        public new static VariableChannel Create(IElementCreateInfo elementCreateInfo)
        {
            // The host creates the instance and Init then applies the parsed element data,
            // including the serialized properties.
            var obj = elementCreateInfo.Host.CreateInstance<VariableChannel>();
            obj.Init(elementCreateInfo);
            return obj;
        }

        public VariableChannel()
        {
        }

        /// <summary>
        /// Passes ChannelType.Variable to the base along with the name; the number is then set
        /// through the tracked setter.
        /// </summary>
        public VariableChannel(int variableNumber, string name)
            : base(name, ChannelType.Variable)
        {
            VariableNumber = variableNumber;
        }

        protected override string DefaultName
        {
            get
            {
                // The default name follows the variable number, because RsiName is computed from
                // it.
                return RsiName;
            }
        }

        private IRowContent _rowContent;
        public override IRowContent RowContent
        {
            get
            {
                // Created on first access and reused for the life of this channel.
                if (_rowContent == null)
                {
                    _rowContent = new VariableConfigurationRowContent(this);
                }

                return _rowContent;
            }
        }

        public override Dfir.Node CreateDfirNode(Dfir.Diagram dfirDiagram)
        {
            // Unlike the IO channels, the node carries only the name and variable number, with no
            // configuration JSON.
            return new VariableNode(dfirDiagram, Name, VariableNumber);
        }

        /// <summary>
        /// This is the UI element of the variable channels which represents the 
        /// variable default value as User Detailed Defined Default value.  
        /// </summary>
        public VariableDefaultValue DefaultValue
        {
            get { return _defaultValue; }
            set
            {
                // Assigning the current value is a no-op, so nothing is enlisted in the
                // transaction.
                if (!DefaultValue.Equals(value))
                {
                    var oldValue = _defaultValue;
                    _defaultValue = value;
                    // The callback writes the backing field directly. A value restored by the
                    // transaction therefore does not pass through this setter and is not enlisted
                    // again.
                    TransactionRecruiter.EnlistPropertyItem(this,
                        DefaultValueProperty, oldValue, value,
                        (f, _) => _defaultValue = f,
                        TransactionHints.Semantic);
                }
            }
        }

        public static readonly string DefaultValueProperty = LocalizationHelpers.NotLocalized("DefaultValue");
        /// <summary>
        /// The enum is stored through the integer serializer, so False persists as 0 and True as 1.
        /// The setter casts the stored object back to the enum, and the declared default is False.
        /// </summary>
        public static readonly PropertySymbol DefaultValuePropertySymbol = ExposeStaticProperty<VariableChannel>(
            DefaultValueProperty,
            obj => obj.DefaultValue,
            (obj, value) => obj.DefaultValue = (VariableChannel.VariableDefaultValue)value,
            PropertySerializers.IntegerSerializer,
            VariableChannel.VariableDefaultValue.False);

        public enum VariableDefaultValue
        {
            False = 0,
            True = 1,
        }
        /// <summary>
        /// Instance fields initialize after all static fields, so the symbol is ready when this
        /// reads its default.
        /// </summary>
        private VariableDefaultValue _defaultValue = (VariableDefaultValue)DefaultValuePropertySymbol.GetDefaultValue(typeof(VariableDefaultValue));

        public int VariableNumber
        {
            get { return _variableNumber; }
            set
            {
                // Same pattern as DefaultValue: unchanged values are skipped, and undo or redo
                // writes the field directly.
                if (!VariableNumber.Equals(value))
                {
                    var oldValue = _variableNumber;
                    _variableNumber = value;
                    TransactionRecruiter.EnlistPropertyItem(this,
                        VariableNumberProperty, oldValue, value,
                        (f, _) => _variableNumber = f,
                        TransactionHints.Semantic);
                }
            }
        }

        public static readonly string VariableNumberProperty = LocalizationHelpers.NotLocalized("VariableNumber");
        /// <summary>
        /// Serialized as an integer with a default of 0, which _variableNumber also starts from.
        /// </summary>
        public static readonly PropertySymbol VariableNumberPropertySymbol = ExposeStaticProperty<VariableChannel>(
            VariableNumberProperty,
            obj => obj.VariableNumber,
            (obj, value) => obj.VariableNumber = (int)value,
            PropertySerializers.IntegerSerializer,
            0);

        private int _variableNumber = (int)VariableNumberPropertySymbol.GetDefaultValue(typeof(int));

        public string RsiName
        {
            // The format string is applied with the invariant culture, so the number is written
            // the same way under every UI culture.
            get { return String.Format(CultureInfo.InvariantCulture, Resources.FunctionalSafetyConfigurationModel_VarNumbered, VariableNumber); }
        }

        public static readonly string RsiNameProperty = LocalizationHelpers.NotLocalized("RsiName");

        /// <summary>
        /// RsiName is exposed for reading only: the setter ignores its value, and the symbol is
        /// marked Hidden.
        /// </summary>
        public static readonly PropertySymbol RsiNamePropertySymbol = ExposeStaticProperty<VariableChannel>(
            RsiNameProperty,
            obj => obj.RsiName,
            (obj, value) => { },
            PropertySerializers.StringSerializer,
            string.Empty,
            PropertySymbolAttributes.Hidden);
    }
}
