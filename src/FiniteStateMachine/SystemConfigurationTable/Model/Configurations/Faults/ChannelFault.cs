using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.FaultsAndWarnings;
using NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler;
using NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler.Dfir;
using NationalInstruments.Controls.Tables.Model;
using NationalInstruments.Core;
using NationalInstruments.DynamicProperties;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations.Faults
{
    /// <summary>
    /// Base class for channel faults 
    /// </summary>
    public abstract class ChannelFault : FunctionalSafetyConfigurable
    {
        /// <summary>
        /// Digital overcurrent fault recovery type
        /// </summary>
        public enum DigitalOvercurrentRecoveryType
        {
            /// <summary>
            /// Report the fault to the operator, and the channel go to its fail-safe state.
            /// </summary>
            FailSafe = 0,

            /// <summary>
            /// Automatically retry the output after the recovery timeout.  If the fault persists, report the fault after the failure retry counts are reached.
            /// </summary>
            AutoRecover = 1,

            /// <summary>
            /// Do not recover from the fault.
            /// </summary>
            NoRecover = 2,
        }

        /// <summary>
        /// This is created lazily by RowContent and then reused for this fault.
        /// </summary>
        private IRowContent _content;
        /// <summary>
        /// The initial values are read from the property symbols, so the field defaults always
        /// match the symbol defaults: NoRecover and a recovery time of 3.
        /// </summary>
        private DigitalOvercurrentRecoveryType _overcurrentRecoveryType = (DigitalOvercurrentRecoveryType)OvercurrentRecoveryTypePropertySymbol.GetDefaultValue(typeof(DigitalOvercurrentRecoveryType));
        private int _overcurrentRecoveryTime = (int)OvercurrentRecoveryTimePropertySymbol.GetDefaultValue(typeof(int));

        /// <summary>
        /// Gets the fault name.
        /// </summary>
        protected abstract string FaultName { get; }

        /// <summary>
        /// The fault or warning type of the Channel Fault
        /// </summary>
        protected abstract FaultOrWarningType FaultType { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelFault"/> class.
        /// </summary>
        protected ChannelFault() : base(string.Empty, ChannelType.FaultOrWarning)
        {
        }

        /// <summary>
        /// Determines if this element will generate a LabVIEW element during a transaction purge
        /// </summary>
        /// <remarks>This only applies to LabVIEW generation and has no effect on XML generation. Conversely, the object is always
        /// generated in XML (as always)</remarks>
        /// <param name="options">Describes options governing the behavior of <see cref="Purge(StopPurgeAtMember)" /></param>
        /// <returns>True to omit this object on a LabVIEW generation purge</returns>
        public override bool DoNotGenerateThisElement(ElementGenerationOptions options)
        {
            return true;
        }

        /// <returns>The general faultOrWarningType of this fault object</returns>
        public FaultOrWarningType GetFaultType
        {
            get { return FaultType; }
        }

        /// <summary>
        /// Gets the channel of this fault
        /// </summary>
        public IOChannel Channel
        {
            get
            {
                return GetAncestors(StopAtAncestor.ModelRoot).OfType<IOChannel>().FirstOrDefault();
            }
        }

        /// <summary>
        /// Gets all required parameters
        /// </summary>
        public virtual IEnumerable<PropertySymbol> RequiredParameters
        {
            get
            {
                // The base fault exposes only FailSafe. Derived faults may override this list to
                // add more parameters.
                return new List<PropertySymbol>
                   {
                       FailsafePropertySymbol,
                   };
            }
        }

        /// <summary>
        /// Returns the row content for this configuration
        /// </summary>
        public override IRowContent RowContent
        {
            get
            {
                if (_content == null)
                {
                    // The row content is built on first access only, and later calls return the
                    // same instance.
                    _content = new ChannelFaultConfigurationRowContent(this);
                }
                
                return _content;
            }
        }

        /// <summary>
        /// Creates a <see cref="ChannelFaultNode" /> object for generating code inside a callback.
        /// </summary>
        /// <param name="dfirDiagram">The <see cref="Dfir.Diagram" /> that will contain the node being requested.</param>
        /// <returns>
        /// The <see cref="ChannelFaultNode" /> for generating code inside a callback.
        /// </returns>
        public override Dfir.Node CreateDfirNode(Dfir.Diagram dfirDiagram)
        {
            // Only digital overcurrent faults pass the recovery type and time to the node. Every
            // other fault passes only the FailSafe flag, and its overcurrent settings are ignored.
            if (FaultType == FaultsAndWarnings.FaultOrWarningType.DigitalOvercurrent)
            {
                // create the fault HW node with auto recover values
                return new ChannelFaultNode(dfirDiagram, Channel.Name, FaultType, OvercurrentRecoveryType, OvercurrentRecoveryTime);
            }
            // fail safe is the only recovery type for all other channel faults
            return new ChannelFaultNode(dfirDiagram, Channel.Name, FaultType, FailSafe);
        }

        /// <summary>
        /// Name of the fault and channel
        /// </summary>
        public string FullFaultName
        {
            // For example, channel "DO0" with fault "OpenCircuit" gives "DO0.OpenCircuit". The
            // channel must be an ancestor, or this call fails.
            get { return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", Channel.Name, FaultName); }
        }

        /// <summary>
        /// Name of the PropertySymbol and XML element for <see cref="FullFaultName" />.
        /// </summary>
        public static readonly string FaultNameProperty = LocalizationHelpers.NotLocalized("FaultName");

        /// <summary>
        /// <see cref="PropertySymbol" /> representing <see cref="FullFaultName" />.
        /// </summary>
        public static readonly PropertySymbol FaultNamePropertySymbol = ExposeStaticProperty<ChannelFault>(
            FaultNameProperty,
            obj => obj.FullFaultName,
            (obj, value) => { },
            PropertySerializers.StringSerializer,
            string.Empty,
            PropertySymbolAttributes.ReadOnly);

        /// <summary>
        /// Name of the PropertySymbol used by LabVIEW code generator XML to represent <see cref="FailSafe"/>
        /// Behaviors for Faults can be disabled by setting this property to false.
        /// </summary>
        public static readonly string FailSafeProperty = LocalizationHelpers.NotLocalized("FailSafe");

        /// <summary>
        /// <see cref="PropertySymbol"/> representing the property <see cref="FailSafe"/>.
        /// </summary>
        public static readonly PropertySymbol FailsafePropertySymbol = ExposeStaticProperty<ChannelFault>(
            FailSafeProperty,
            obj => obj.FailSafe,
            (obj, value) => obj.FailSafe = (bool)value,
            PropertySerializers.BooleanSerializer,
            false);

        /// <summary>
        /// Gets or sets the FailSafe recovery behavior for digital channel faults
        /// </summary>
        public virtual bool FailSafe { get; set; }

        /// <summary>
        /// Name of the PropertySymbol used by LabVIEW code generator XML to represent <see cref="OvercurrentRecoveryType"/>.
        /// </summary>
        public static readonly string OvercurrentRecoveryTypeProperty = LocalizationHelpers.NotLocalized("OvercurrentRecoveryValue");

        /// <summary>
        /// <see cref="PropertySymbol"/> representing the property <see cref="OvercurrentRecoveryType"/>.
        /// </summary>
        public static readonly PropertySymbol OvercurrentRecoveryTypePropertySymbol = ExposeStaticProperty<ChannelFault>(
            OvercurrentRecoveryTypeProperty,
            obj => obj.OvercurrentRecoveryType,
            (obj, value) => obj.OvercurrentRecoveryType = (DigitalOvercurrentRecoveryType)value,
            PropertySerializers.IntegerEnumerableSerializer,
            DigitalOvercurrentRecoveryType.NoRecover);

        /// <summary>
        /// Gets or sets the OvercurrentRecoveryType recovery behavior for overcurrent faults
        /// </summary>
        public virtual DigitalOvercurrentRecoveryType OvercurrentRecoveryType 
        {
            // Changes are enlisted with the transaction system as non persisted element changes,
            // so undo and redo restore the backing field directly.
            get { return _overcurrentRecoveryType; }
            set
            {
                // Setting the same value does nothing, which keeps no-op edits out of the undo
                // history.
                if (!OvercurrentRecoveryType.Equals(value))
                {
                    var oldValue = _overcurrentRecoveryType;
                    _overcurrentRecoveryType = value;
                    // The undo callback writes the field directly, not through the property, so
                    // undoing does not enlist another change.
                    TransactionRecruiter.EnlistNonPersistedElementChange(
                        this,
                        OvercurrentRecoveryTypeProperty,
                        oldValue,
                        value,
                        (f, _) => _overcurrentRecoveryType = f,
                        TransactionHints.Semantic);
                }
            }
        }

        /// <summary>
        /// Name of the PropertySymbol used by LabVIEW code generator XML to represent <see cref="OvercurrentRecoveryTime"/>.
        /// </summary>
        public static readonly string OvercurrentRecoveryTimeProperty = LocalizationHelpers.NotLocalized("OvercurrentRecoveryTimeValue");

        /// <summary>
        /// <see cref="PropertySymbol"/> representing the property <see cref="OvercurrentRecoveryTime"/>.
        /// </summary>
        public static readonly PropertySymbol OvercurrentRecoveryTimePropertySymbol = ExposeStaticProperty<ChannelFault>(
            OvercurrentRecoveryTimeProperty,
            obj => obj.OvercurrentRecoveryTime,
            (obj, value) => obj.OvercurrentRecoveryTime = (int)value,
            PropertySerializers.IntegerSerializer,
            3);

        /// <summary>
        /// Gets or sets the recovery time for overcurrent faults
        /// </summary>
        public virtual int OvercurrentRecoveryTime 
        {
            // Like the recovery type, changes here go through the transaction system so they can
            // be undone and redone.
            get { return _overcurrentRecoveryTime; }
            set
            {
                // Setting the same value does nothing, which keeps no-op edits out of the undo
                // history.
                if (!OvercurrentRecoveryTime.Equals(value))
                {
                    var oldValue = _overcurrentRecoveryTime;
                    _overcurrentRecoveryTime = value;
                    // The undo callback writes the field directly, not through the property, so
                    // undoing does not enlist another change.
                    TransactionRecruiter.EnlistNonPersistedElementChange(
                        this,
                        OvercurrentRecoveryTimeProperty,
                        oldValue,
                        value,
                        (f, _) => _overcurrentRecoveryTime = f,
                        TransactionHints.Semantic);
                }
            }
        }
    }
}
