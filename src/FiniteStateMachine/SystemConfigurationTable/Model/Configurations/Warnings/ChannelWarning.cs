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

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations.Warnings
{
    /// <summary>
    /// Base class for channel warnings 
    /// </summary>
    public abstract class ChannelWarning : FunctionalSafetyConfigurable
    {
        /// <summary>
        /// This is created lazily by RowContent and then reused, so one row object serves this
        /// warning.
        /// </summary>
        private IRowContent _content;

        /// <summary>
        /// Gets the warning name.
        /// </summary>
        protected abstract string WarningName { get; }

        /// <summary>
        /// The fault or warning type of the Channel warning
        /// </summary>
        protected abstract FaultOrWarningType FaultOrWarningType { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelWarning"/> class.
        /// </summary>
        protected ChannelWarning() : base(string.Empty, ChannelType.FaultOrWarning)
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
            // Warnings are always left out of LabVIEW generation, but they are still written to
            // XML.
            return true;
        }

        /// <returns>The general faultOrWarningType of this warning object</returns>
        public FaultOrWarningType GetFaultOrWarningType
        {
            get { return FaultOrWarningType; }
        }

        /// <summary>
        /// Gets the channel of this warning
        /// </summary>
        public IOChannel Channel
        {
            get
            {
                // The nearest IOChannel ancestor is used, and the search stops at the model root.
                // This is null if the warning is not under a channel, and then CreateDfirNode and
                // FullWarningName would fail.
                return GetAncestors(StopAtAncestor.ModelRoot).OfType<IOChannel>().FirstOrDefault();
            }
        }

        /// <summary>
        /// Returns the row content for this configuration
        /// </summary>
        public override IRowContent RowContent
        {
            get
            {
                // The row content is built on first access only, and later calls return the same
                // instance.
                if (_content == null)
                {
                    _content = new ChannelWarningConfigurationRowContent(this);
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
            // Warnings pass no recovery settings. Only ChannelFault adds recovery values to the
            // node.
            return new ChannelFaultNode(dfirDiagram, Channel.Name, FaultOrWarningType);
        }

        /// <summary>
        /// Name of the warning and channel
        /// </summary>
        public string FullWarningName
        {
            // For example, channel "DO0" with warning "Readback" gives "DO0.Readback".
            get { return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", Channel.Name, WarningName); }
        }

        /// <summary>
        /// Name of the PropertySymbol and XML element for <see cref="FullWarningName" />.
        /// </summary>
        public static readonly string WarningNameProperty = LocalizationHelpers.NotLocalized("WarningName");

        /// <summary>
        /// <see cref="PropertySymbol" /> representing <see cref="FullWarningName" />.
        /// </summary>
        public static readonly PropertySymbol WarningNamePropertySymbol = ExposeStaticProperty<ChannelWarning>(
            WarningNameProperty,
            obj => obj.FullWarningName,
            (obj, value) => { },
            PropertySerializers.StringSerializer,
            string.Empty,
            PropertySymbolAttributes.ReadOnly);
    }
}
