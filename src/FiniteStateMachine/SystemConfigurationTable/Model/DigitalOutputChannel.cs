/*
 * Models one digital output channel of a module in the system configuration table, following the
 * same pattern as the digital input channel. Names come from the channel number. Three
 * transactional properties, readback delay, flash period and default output value, are exposed as
 * dynamic property symbols. The configuration list widens on even channels and a table row is
 * cached. CreateDfirNode packs the active configuration's required values, plus the name of any
 * reserving element, into a DigitalOutputNode.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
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
using NationalInstruments.CompactRio.FunctionalSafety.Common;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model
{
	/// <summary>
	/// A Digital Output channel
	/// </summary>
	public class DigitalOutputChannel : DigitalChannel
	{
		#region xml

		private const string ElementName = "DigitalOutputChannel";

		/// <summary>
		/// The XML element name to be serialized.
		/// </summary>
		public override XName XmlElementName { get { return XName.Get(ElementName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName); } }

		/// <summary>
		/// Creates a new DigitalOutputChannel instance. Invoked by the deserializer.
		/// </summary>
		/// <param name="elementCreateInfo">Specifies the paramters to create the new element</param>
		[XmlParserFactoryMethod(ElementName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName)]
		public static DigitalOutputChannel Create(IElementCreateInfo elementCreateInfo)
		{
			// Deserializer entry point: the host creates the instance, and Init applies the parsed
			// element information before the channel is returned.
			var returnValue = elementCreateInfo.Host.CreateInstance<DigitalOutputChannel>();
			returnValue.Init(elementCreateInfo);
			return returnValue;
		}

		#endregion

		/// <summary>
		/// Default constructor
		/// </summary>
		public DigitalOutputChannel()
			: base(String.Format(CultureInfo.InvariantCulture, _hardwareNameFormatString, "AliasNotSet", 0), String.Format(CultureInfo.InvariantCulture, _channelNameformatString, 0), ChannelType.DigitalOutput, 0)
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public DigitalOutputChannel(string moduleAlias, int channelNumber)
			: base(String.Format(CultureInfo.InvariantCulture, _hardwareNameFormatString, moduleAlias, channelNumber), String.Format(CultureInfo.InvariantCulture, _channelNameformatString, channelNumber), ChannelType.DigitalOutput, channelNumber)
		{
		}

		/// <summary>
		/// The hardware format receives (moduleAlias, channelNumber) and {1} selects the channel
		/// number. Alias Mod1 with channel 4 gives hardware name DO4 and channel name DO4.
		/// </summary>
		private static readonly string _hardwareNameFormatString = "DO{1}".NotLocalized();
		private static readonly string _channelNameformatString = "DO{0}".NotLocalized();

		#region IO Channel Properties

		public static readonly string ReadbackDelayProperty = "readback_delay".NotLocalized();
		/// <summary>
		/// Registers ReadbackDelay as a dynamic property with an integer serializer and a default
		/// of 1000, so generic code such as GetPropertyValue in CreateDfirNode can reach it through
		/// the symbol.
		/// </summary>
		public static readonly PropertySymbol ReadbackDelayPropertySymbol = ExposeStaticProperty<DigitalOutputChannel>(ReadbackDelayProperty,
			obj => obj.ReadbackDelay,
			(obj, value) => obj.ReadbackDelay = (int)value,
			PropertySerializers.IntegerSerializer,
			1000);

		/// <summary>
		/// Seeds the field from the symbol's default, 1000, so the field and the symbol start out
		/// agreeing.
		/// </summary>
		private int _readbackDelay = (int)ReadbackDelayPropertySymbol.GetDefaultValue(typeof(int));

		/// <summary>
		/// Gets or sets the readback delay.
		/// </summary>
		public int ReadbackDelay
		{
			get { return _readbackDelay; }
			set
			{
				// Assigning the current value does nothing, so no empty transaction entry is
				// recorded.
				if (!ReadbackDelay.Equals(value))
				{
					var oldValue = _readbackDelay;
					_readbackDelay = value;
					// The undo/redo callback writes the field directly, bypassing the setter, so
					// restoring a value does not enlist another change.
					TransactionRecruiter.EnlistNonPersistedElementChange<int>(this, ReadbackDelayProperty, oldValue, value,
						(newValue, reason) => { _readbackDelay = newValue; },
						TransactionHints.Semantic);
				}
			}
		}
		
		public static readonly string FlashPeriodProperty = "FlashPeriod".NotLocalized();
		/// <summary>
		/// Registers FlashPeriod with an integer serializer and a default of 500; the field below
		/// is seeded from this same default.
		/// </summary>
		public static readonly PropertySymbol FlashPeriodPropertySymbol = ExposeStaticProperty<DigitalOutputChannel>(FlashPeriodProperty,
			obj => obj.FlashPeriod,
			(obj, value) => obj.FlashPeriod = (int)value,
			PropertySerializers.IntegerSerializer,
			500);

		private int _flashPeriod = (int)FlashPeriodPropertySymbol.GetDefaultValue(typeof(int));

		/// <summary>
		/// Gets or sets the flash period.
		/// </summary>
		public int FlashPeriod
		{
			get { return _flashPeriod; }
			set
			{
				if (!FlashPeriod.Equals(value))
				{
					var oldValue = _flashPeriod;
					_flashPeriod = value;
					// Same pattern as ReadbackDelay: the callback writes the field directly, so
					// undo and redo do not re-enter the setter.
					TransactionRecruiter.EnlistNonPersistedElementChange<int>(this, FlashPeriodProperty, oldValue, value,
						(newValue, reason) => { _flashPeriod = newValue; },
						TransactionHints.Semantic);
				}
			}
		}

		public static readonly string DefaultValueProperty = "DefaultValue".NotLocalized();
		/// <summary>
		/// The enum is persisted with the integer serializer, so stored values are its numeric
		/// values; default(DigitalOutputDefaultValue) is False, which is 0.
		/// </summary>
		public static readonly PropertySymbol DefaultValuePropertySymbol = ExposeStaticProperty<DigitalOutputChannel>(DefaultValueProperty,
			obj => obj.DefaultValue,
			(obj, value) => obj.DefaultValue = (DigitalOutputDefaultValue)value,
			PropertySerializers.IntegerSerializer,
			default(DigitalOutputDefaultValue));

		/// <summary>
		/// The explicit numbers fix the integer stored for each member, so renumbering would change
		/// how previously stored integers are read back.
		/// </summary>
		public enum DigitalOutputDefaultValue
		{
			False= 0,
			True = 1,
			Passthrough = 2,
			Flash = 3
		};

		private DigitalOutputDefaultValue _defaultValue = (DigitalOutputDefaultValue)DefaultValuePropertySymbol.GetDefaultValue(typeof(DigitalOutputDefaultValue));

		/// <summary>
		/// Gets or sets the default value of the output.
		/// </summary>
		public DigitalOutputDefaultValue DefaultValue
		{
			get { return _defaultValue; }
			set
			{
				if (!DefaultValue.Equals(value))
				{
					var oldValue = _defaultValue;
					_defaultValue = value;
					// Unlike the two integer properties, this change is enlisted as a property
					// item instead of a non-persisted element change. The callback again writes
					// the field directly for undo and redo.
					TransactionRecruiter.EnlistPropertyItem<DigitalOutputDefaultValue>(this, DefaultValueProperty, oldValue, value,
						(newValue, reason) => { _defaultValue = newValue; },
						TransactionHints.Semantic);
					// If the channel sits under a state machine definition, a SignalValues change
					// is raised on that definition's root diagram so listeners refresh. A channel
					// with no such ancestor skips the notification.
					var definition = GetFirstAncestorOfType<FiniteStateMachineDefinition>();
					if (definition != null)
					{
						TransactionRecruiter.EnlistPropertyChanged(definition.RootDiagram, "SignalValues");
					}
				}
			}
		}

		#endregion

		#region Configurations

		/// <summary>
		/// All available configurations.
		/// </summary>
		protected override IEnumerable<ChannelConfiguration> AvailableConfigurations
		{
			get
			{
				yield return new UnusedConfiguration();
				yield return new BasicDigitalOutputConfiguration();
				yield return new ExternalReadbackConfiguration();
				yield return new OutputTestPulseInternalConfiguration();
				yield return new OutputTestPulseExternalConfiguration();
				// Dual configurations are offered only on even channel numbers: channel 0 yields
				// eight choices, channel 1 only the first five.
				if (ChannelNumber % 2 == 0)
				{
					yield return new DualOutputConfiguration();
					yield return new DualOutputTestPulseInternalConfiguration();
					yield return new DualOutputTestPulseExternalConfiguration();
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
					_content = new DigitalOutputConfigurationRowContent(this);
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
			DigitalOutputNode dfirNode = new DigitalOutputNode(dfirDiagram, this.Name, this.ChannelNumber);

			// Each required symbol becomes a (name, value text) pair via ToString. An integer
			// gives decimal text such as "1000", while DefaultValue gives the member name, so
			// Flash is saved as "Flash", not "3".
			var valuesToSave = ActiveConfiguration.RequiredParameters(this).Select
				(symbol => new Tuple<string, string>(symbol.Name, this.GetPropertyValue(symbol).ToString()));
			Dictionary<string, string> dictionary = new Dictionary<string, string>();

			foreach (var value in valuesToSave)
			{
				// The indexer is used instead of Add, so a repeated symbol name keeps its last
				// value instead of throwing.
				dictionary[value.Item1] = value.Item2;
			}
						
			// ReservedBy is consulted only when the channel has an owner; a non-null reserving
			// element's name overrides any required parameter stored under the ReservedBy symbol's
			// name.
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
