/*
 * Models the user LED as a digital output channel with a fixed name and hardware name of
 * "UserLED0" and a single allowed configuration type, UserLEDConfiguration. It supplies the XML
 * factory used when parsing its element. It also builds a UserLEDNode for the DFIR graph,
 * attaching the active configuration's required parameters as a JSON string map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Compiler;
using NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler;
using NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler.Dfir;
using NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler.JSON;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations;
using NationalInstruments.Controls.Tables.Model;
using NationalInstruments.Dfir;
using NationalInstruments.DynamicProperties;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;
using System.Xml.Linq;
using NationalInstruments.Core;
using NationalInstruments.CompactRio.FunctionalSafety.Common;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model
{
    public class UserLEDChannel : DigitalOutputChannel
    {
        private const string ElementName = "UserLED0Channel";
        public override XName XmlElementName
        {
            get { return XName.Get(ElementName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName); }
        }

        /// <summary>
        /// Channel type is forced to DigitalOutput whatever the base constructor set.
        /// </summary>
        public UserLEDChannel(string moduleAlias, int channelNumber) : base (moduleAlias, channelNumber)
        {
            Name = LocalizationHelpers.NotLocalized("UserLED0");
            ChannelType = ChannelType.DigitalOutput;
        }

        /// <summary>
        /// Used by the XML factory, which fills state through Init afterwards.
        /// </summary>
        public UserLEDChannel()
        {
        }

        protected override IEnumerable<ChannelConfiguration> AvailableConfigurations
        {
            get
            {
                // Yields exactly one fresh configuration on each enumeration.
                yield return new UserLEDConfiguration();
            }
        }

        public override ChannelConfiguration DefaultConfiguration
        {
            get
            {
                // Prefers a UserLEDConfiguration already among Components; if there is none, a new
                // detached instance is returned on every call.
                return Components.OfType<UserLEDConfiguration>().FirstOrDefault() ?? new UserLEDConfiguration();
            }
        }
        
        public override string HardwareName
        {
            get { return LocalizationHelpers.NotLocalized("UserLED0"); }
        }

        [XmlParserFactoryMethod(ElementName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName)]
        public new static UserLEDChannel Create(IElementCreateInfo elementCreateInfo)
        {
            // The host creates the instance, then Init applies the parsed element data.
            var obj = elementCreateInfo.Host.CreateInstance<UserLEDChannel>();
            obj.Init(elementCreateInfo);
            return obj;
        }

        /// <summary>
        /// Creates the dfir node, which is based on the UserLED0 DFIR node
        /// </summary>
        /// <param name="dfirDiagram">The diagram that owns this node.</param>
        /// <returns>The dfir node to represent this channel</returns>
        public override Dfir.Node CreateDfirNode(Dfir.Diagram dfirDiagram)
        {
            var dfirNode = new UserLEDNode(dfirDiagram, Name, ChannelNumber);
            // Deferred query: each required parameter symbol becomes a pair of its name and the
            // string form of this channel's current value for it.
            var jsonParameters = ActiveConfiguration.RequiredParameters(this).Select(symbol => new Tuple<string, string>(symbol.Name, this.GetPropertyValue(symbol).ToString()));
            var JSONData = new Dictionary<string, string>();

            foreach (var prop in jsonParameters)
            {
                // The indexer, unlike Add, lets a repeated name keep its last value instead of
                // throwing.
                JSONData[prop.Item1] = prop.Item2;
            }

            // ReservedBy is read only when the channel has an owner. If set, its name is stored
            // under the ReservedBy symbol's name, replacing any parameter already stored under
            // that key.
            var reservedBy = this.HasOwner ? this.ReservedBy : null;
            if (reservedBy != null)
            {
                JSONData[IOChannel.ReservedByPropertySymbol.Name] = reservedBy.Name;
            }

            // The JSON is labeled with the active configuration's JsonName.
            dfirNode.Configuration = new ConfigurationJson(this.ActiveConfiguration.JsonName, JSONData);
            return dfirNode;
        }
    }
}
