/*
 * Models one digital input channel of a module in the system configuration table. It builds its
 * display names from the channel number and exposes a transactional Complementary flag. It lists
 * the configurations a user may pick and supplies a cached table row. CreateDfirNode turns the
 * active configuration's required property values, plus the name of any reserving element, into a
 * DigitalInputNode carrying a ConfigurationJson.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json;
using NationalInstruments.Controls.Tables.Model;
using NationalInstruments.Core;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations;
using NationalInstruments.Dfir;
using NationalInstruments.DynamicProperties;
using NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler.Dfir;
using NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler.JSON;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;
using System.Reflection;
using NationalInstruments.CompactRio.FunctionalSafety.Common;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model
{
	/// <summary>
	/// A Digital Input channel
	/// </summary>
	public class DigitalInputChannel : DigitalChannel
	{
		#region xml

		private const string ElementName = "DigitalInputChannel";

		/// <summary>
		/// The XML element name to be serialized.
		/// Override this in any subclass with the desired element name.
		/// </summary>
		public override XName XmlElementName { get { return XName.Get(ElementName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName); } }

		/// <summary>
		/// Creates a new DigitalInputChannel instance. Invoked by the deserializer.
		/// </summary>
		/// <param name="elementCreateInfo">Specifies the paramters to create the new element</param>
		[XmlParserFactoryMethod(ElementName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName)]
		public static DigitalInputChannel Create(IElementCreateInfo elementCreateInfo)
		{
			// Deserializer entry point: the host creates the instance, and Init applies the parsed
			// element information before the channel is returned.
			var returnValue = elementCreateInfo.Host.CreateInstance<DigitalInputChannel>();
			returnValue.Init(elementCreateInfo);
			return returnValue;
		}

		#endregion

		#region IO Channel Properties

		public static readonly string ComplementaryProperty = "ComplementaryProperty".NotLocalized();
		/// <summary>
		/// Registers Complementary as a dynamic property, so generic code such as GetPropertyValue
		/// in CreateDfirNode can read and write it through the symbol; it defaults to false and is
		/// stored with the Boolean serializer.
		/// </summary>
		public static readonly PropertySymbol ComplementaryPropertySymbol = ExposeStaticProperty<DigitalInputChannel>(ComplementaryProperty,
			obj => obj.Complementary,
			(obj, value) => obj.Complementary = (bool)value,
			PropertySerializers.BooleanSerializer,
			default(bool));

		/// <summary>
		/// Seeds the field from the symbol's registered default, false, so the field and the symbol
		/// start out agreeing.
		/// </summary>
		private bool _complementary = (bool)ComplementaryPropertySymbol.GetDefaultValue(typeof(bool));

		/// <summary>
		/// Gets or sets whether the channel is complementary.
		/// </summary>
		public bool Complementary
		{
			get { return _complementary; }
			set
			{
				// Assigning the current value does nothing, so no empty transaction entry is
				// recorded.
				if (!Complementary.Equals(value))
				{
					var oldValue = _complementary;
					_complementary = value;
					// The callback writes the field directly rather than going through this
					// setter, so undo or redo restores the value without enlisting a new change.
					TransactionRecruiter.EnlistNonPersistedElementChange<bool>(this, ComplementaryProperty, oldValue, value,
						(newValue, reason) => { _complementary = newValue; },
						TransactionHints.Semantic);
				}
			}
		}

		#endregion

		/// <summary>
		/// Default Constructor
		/// </summary>
		/// <param name="moduleAlias">String with the Module Alias</param>
		/// <param name="channelNumber">Int with the channel number</param>
		public DigitalInputChannel(string moduleAlias, int channelNumber)
			: base(String.Format(CultureInfo.InvariantCulture, _hardwareNameFormatString, moduleAlias, channelNumber), String.Format(CultureInfo.InvariantCulture, _channelNameformatString, channelNumber), ChannelType.DigitalInput, channelNumber)
		{
		}

		/// <summary>
		/// Needed for for support RowContent readOnlyBinding
		/// </summary>
		public DigitalInputChannel()
			: base(String.Format(CultureInfo.InvariantCulture, _hardwareNameFormatString, "AliasNotSet", 0), String.Format(CultureInfo.InvariantCulture, _channelNameformatString, 0), ChannelType.DigitalInput, 0)
		{

		}

		/// <summary>
		/// The hardware format receives (moduleAlias, channelNumber) and {1} selects the channel
		/// number; the channel format receives only channelNumber. Alias Mod1 with channel 3 gives
		/// hardware name DI3 and channel name DI3.
		/// </summary>
		private static readonly string _hardwareNameFormatString = "DI{1}".NotLocalized();
		private static readonly string _channelNameformatString = "DI{0}".NotLocalized();

		#region Configurations

		/// <summary>
		/// All available configurations.
		/// </summary>
		protected override IEnumerable<ChannelConfiguration> AvailableConfigurations
		{
			get
			{
				yield return new UnusedConfiguration();
				yield return new BasicDigitalInputConfiguration();
				yield return new InputTestPulseConfiguration();
				// Dual configurations are offered only on even channel numbers: channel 2 yields
				// five choices, channel 3 only the first three. Each enumeration creates fresh
				// configuration instances.
				if (ChannelNumber % 2 == 0)
				{
					yield return new DualInputConfiguration();
					yield return new DualInputTestPulseConfiguration();
				}
			}
		}
		#endregion Configurations


		#region Row

		private IRowContent _content;

		/// <summary>
		/// Gets the row content for the channel.
		/// </summary>
		public override IRowContent RowContent
		{
			get
			{
				// Built on first access and cached, so every caller shares the one row content
				// bound to this channel.
				if (_content == null)
				{
					_content = new DigitalInputConfigurationRowContent(this);
				}
				return _content;
			}
		}

		#endregion Row
				
		#region Dfir

		/// <summary>
		/// Create dfir node
		/// </summary>
		/// <param name="dfirDiagram"></param>
		/// <returns></returns>
		public override Dfir.Node CreateDfirNode(Dfir.Diagram dfirDiagram)
		{
			DigitalInputNode dfirNode = new DigitalInputNode(dfirDiagram, this.Name, this.ChannelNumber);

			// Each symbol the active configuration requires becomes a (symbol name, value text)
			// pair; the value goes through ToString, so Complementary set to true is saved as
			// "True".
			var valuesToSave = ActiveConfiguration.RequiredParameters(this).Select
				(symbol => new Tuple<string, string>(symbol.Name, this.GetPropertyValue(symbol).ToString()));
			Dictionary<string, string> dictionary = new Dictionary<string, string>();

			foreach (var value in valuesToSave)
			{
				// The indexer is used instead of Add, so a repeated symbol name keeps its last
				// value instead of throwing.
				dictionary[value.Item1] = value.Item2;
			}

			// ReservedBy is read only when the channel has an owner; the reserving element's name
			// is stored under the ReservedBy symbol's name and overrides any required parameter
			// with that key.
			var reservedBy = this.HasOwner ? ReservedBy : null;
			if (reservedBy != null) dictionary[IOChannel.ReservedByPropertySymbol.Name] = reservedBy.Name;

			// The node's configuration pairs the active configuration's JsonName with the
			// collected name/value pairs.
			dfirNode.Configuration = new ConfigurationJson(ActiveConfiguration.JsonName, dictionary);

			return dfirNode;
		}


		#endregion
	}
}
