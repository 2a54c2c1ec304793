/*
 * Turns a state machine block diagram into an object graph that DataContract attributes map onto
 * JSON names. `JsonBuilder` visits the diagram. Each parallel or compound state node becomes a
 * container, and `JsonBuilderMap` ties its diagram to it so that states found later in that
 * diagram are added to it. Channel nodes become channel entries. A fault node is attached to the
 * channel with the same alias, or queued until that channel is visited. After the visit,
 * `SerializeAsync` gives every empty variable slot a placeholder name and orders the channel lists
 * by channel number.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using NationalInstruments.CompactRio.FunctionalSafety.Common;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.FaultsAndWarnings;
using NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler.Dfir;
using NationalInstruments.CompactRio.FunctionalSafety.Resources;
using NationalInstruments.Dfir;

namespace NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler.JSON
{
	/// <summary>
	/// Visitor that fills `JsonObject`. Results build up in that object and in the queued faults,
	/// so each instance serves one diagram.
	/// </summary>
	internal class JsonBuilder : StateMachineNodeVisitor
	{
		/// <summary>
		/// Maps each diagram to the `StateNodeJson` whose `SubStates` receive the states found in
		/// that diagram. An entry is added just before the owning node's frame is visited, so the
		/// child visits can find it.
		/// </summary>
		private JsonBuilderMap _jsonBuilderMap;
		/// <summary>
		/// Fault nodes seen before their channel. They are removed when a channel with a matching
		/// alias is visited. A fault whose channel never appears stays here and never reaches the
		/// output.
		/// </summary>
		private List<ChannelFaultNode> _unhandledFaults;

		public SmeeCompilerJson JsonObject { get; }

		/// <summary>
		/// Creating `SmeeCompilerJson` also sizes its `Variables` array to the module's variable
		/// count, with every slot null.
		/// </summary>
		public JsonBuilder(SafetyModuleType ModuleType)
		{
			JsonObject = new SmeeCompilerJson(ModuleType);
			_jsonBuilderMap = new JsonBuilderMap();
			_unhandledFaults = new List<ChannelFaultNode>();
		}

		/// <summary>
		/// Walks the whole diagram first, so all real variables and channels are in place before
		/// the gaps are filled and the lists sorted.
		/// </summary>
		public async Task SerializeAsync(DfirRoot root)
		{
			await VisitDiagramAsync(root.BlockDiagram).ConfigureAwait(true);

			int numberOfVariablesForTarget = ModuleCapabilities.Modules[JsonObject.ModuleType].NumberOfVariables;
			// `addMore` carries over between slots. It keeps a placeholder number from matching an
			// existing name of the form "Var" plus a number. Example: slot 0 is empty and slot 1
			// already holds "Var0", so `addMore` becomes 1 and slot 0 gets number 1. A later empty
			// slot 2 then gets number 3.
			for (int index = 0, addMore = 0; index < numberOfVariablesForTarget; index++)
			{
				if (JsonObject.Variables[index] == null)
				{
					var varChannel = new VariableChannelJson();
					while (JsonObject.Variables.Any(v => (v != null && v.Name.Equals("Var" + (index + addMore)))))
					{
						addMore++;
					}
					varChannel.Name = string.Format(CultureInfo.InvariantCulture, LocalizedStrings.FunctionalSafetyConfigurationModel_VarNumbered, (index + addMore));
					varChannel.Configuration = "unused";
					JsonObject.Variables[index] = varChannel;
				}
				// Channels are added in visit order. Sorting ascending by `ChannelNumber` fixes
				// the order they appear in the output.
				JsonObject.DigitalInputs.Sort((IOChannelJson i1, IOChannelJson i2) => i1.ChannelNumber.CompareTo(i2.ChannelNumber));
				JsonObject.DigitalOutputs.Sort((IOChannelJson o1, IOChannelJson o2) => o1.ChannelNumber.CompareTo(o2.ChannelNumber));
				JsonObject.AnalogInputs.Sort((AnalogChannelJson a1, AnalogChannelJson a2) => a1.ChannelNumber.CompareTo(a2.ChannelNumber));
			}
		}

		/// <summary>
		/// Nodes without a dedicated visit method add nothing to the output.
		/// </summary>
		protected override void VisitNode(Node node)
		{
		}

		/// <summary>
		/// Adds the state to the container mapped for its parent diagram. That diagram must already
		/// be mapped by its enclosing parallel or compound node. The base `VisitNodeAsync` call
		/// then continues into the node.
		/// </summary>
		public override async Task VisitStateNodeAsync(StateDfirNode stateNode)
		{
			var rootStateMachine = _jsonBuilderMap.GetStateMachineJson(stateNode.ParentDiagram);
			StateNodeJson newJsonNode = new StateNodeJson(stateNode);
			rootStateMachine.SubStates.Add(newJsonNode);
			await VisitNodeAsync(stateNode).ConfigureAwait(true);
		}

		/// <summary>
		/// Each parallel state machine becomes a top-level entry in `StateMachines`. Its diagram is
		/// mapped before the frame is visited, so the states inside it are added to it.
		/// </summary>
		public override async Task VisitParallelStateMachineNodeAsync(ParallelStateMachineNode parallelStateNode)
		{
			var pStateMachine = new StateNodeJson(parallelStateNode);
			JsonObject.StateMachines.Add(pStateMachine);
			_jsonBuilderMap.MapDiagram(parallelStateNode.Diagram, pStateMachine);
			await VisitStateMachineFrameAsync(parallelStateNode).ConfigureAwait(true);
		}

		/// <summary>
		/// A compound state is both a child of its parent's container and the container for its own
		/// diagram. This is how nested states become nested `SubStates`.
		/// </summary>
		public override async Task VisitCompoundStateNodeAsync(CompoundStateNode compoundStateNode)
		{
			var rootStateMachine = _jsonBuilderMap.GetStateMachineJson(compoundStateNode.ParentDiagram);
			StateNodeJson newJsonNode = new StateNodeJson(compoundStateNode);
			rootStateMachine.SubStates.Add(newJsonNode);

			_jsonBuilderMap.MapDiagram(compoundStateNode.Diagram, newJsonNode);
			await VisitStateMachineFrameAsync(compoundStateNode).ConfigureAwait(true);
		}

		/// <summary>
		/// Copies the channel's identity and parameters. It then takes any faults queued for this
		/// alias that were visited before the channel. `Task.WhenAll` with no tasks returns an
		/// already completed task.
		/// </summary>
		public override Task VisitDigitalInputNodeAsync(DigitalInputNode node)
		{
			var channelInfo = new IOChannelJson();
			channelInfo.ChannelNumber = node.ChannelNumber;
			channelInfo.AliasName = node.AliasName;
			channelInfo.ConfigType = node.Configuration.Name;
			PopulateChannel(channelInfo, node.Configuration.Parameters);
			AddFaultsToChannel(channelInfo);
			JsonObject.DigitalInputs.Add(channelInfo);
			return Task.WhenAll();
		}

		public override Task VisitDigitalOutputNodeAsync(DigitalOutputNode node)
		{
			var channelInfo = new IOChannelJson();
			channelInfo.ChannelNumber = node.ChannelNumber;
			channelInfo.AliasName = node.AliasName;
			channelInfo.ConfigType = node.Configuration.Name;
			PopulateChannel(channelInfo, node.Configuration.Parameters);
			AddFaultsToChannel(channelInfo);
			JsonObject.DigitalOutputs.Add(channelInfo);
			return Task.WhenAll();
		}

		/// <summary>
		/// The user LED is not a channel. Its settings go into `ProgramInfo`. If a parameter is
		/// absent, the default set by `ProgramInfoJson` stays, such as "500ms" for the flash
		/// period.
		/// </summary>
		public override Task VisitUserLEDNodeAsync(UserLEDNode node)
		{
			if (node.Configuration.Parameters != null && node.Configuration.Parameters.Count > 0)
			{
				string ledFlashPeriod = string.Empty;
				if (node.Configuration.Parameters.TryGetValue(DigitalOutputChannel.FlashPeriodProperty, out ledFlashPeriod))
				{
					// The flash period gets a millisecond suffix, for example "250" becomes
					// "250ms".
					JsonObject.ProgramInfo.LedFlashPeriod = ledFlashPeriod + "ms";
				}
				string ledDefaultValue = string.Empty;
				if (node.Configuration.Parameters.TryGetValue(DigitalOutputChannel.DefaultValueProperty, out ledDefaultValue))
				{
					JsonObject.ProgramInfo.LedDefaultValue = ledDefaultValue;
				}
			}
			return Task.WhenAll();
		}

		public override Task VisitAnalogInputNodeAsync(AnalogInputNode node)
		{
			var channelInfo = new AnalogChannelJson();
			channelInfo.ChannelNumber = node.ChannelNumber;
			channelInfo.AliasName = node.AliasName;
			channelInfo.ConfigType = node.Configuration.Name;
			PopulateAnalogChannel(channelInfo, node.Configuration.Parameters);
			AddFaultsToChannel(channelInfo);
			JsonObject.AnalogInputs.Add(channelInfo);
			return Task.WhenAll();
		}

		/// <summary>
		/// A variable takes the slot given by its `Number`, which must be below the module's
		/// variable count or the array index throws. If that slot is already taken, it goes into
		/// the first null slot instead.
		/// </summary>
		public override Task VisitVariableNodeAsync(VariableNode node)
		{
			var varChannel = new VariableChannelJson();
			varChannel.Name = node.Name;
			varChannel.Configuration = "internal";
			if (JsonObject.Variables[node.Number] == null)
			{
				JsonObject.Variables[node.Number] = varChannel;
			}
			else
			{
				var indexOfUnusedNode = ListHelper.IndexOf(JsonObject.Variables, null);
				JsonObject.Variables[indexOfUnusedNode] = varChannel;
			}

			return Task.WhenAll();
		}

		/// <summary>
		/// Looks through analog inputs, then digital inputs, then digital outputs, and takes the
		/// first exact alias match. If the channel has not been visited yet, the fault is queued
		/// and applied when that channel arrives.
		/// </summary>
		public override Task VisitChannelFaultNodeAsync(ChannelFaultNode node)
		{
			IOChannelJson channelToAttach = JsonObject.Channels.FirstOrDefault(c => c.AliasName == node.Channel);
			if (channelToAttach != null)
			{
				AddFaultsToChannel(channelToAttach, node);
			}
			else
			{
				_unhandledFaults.Add(node);
			}

			return Task.WhenAll();
		}

		/// <summary>
		/// Overwrites the constructor defaults in `ProgramInfoJson`. The GUID uses the "B" format,
		/// which wraps the hex digits in braces. The latch time gets a microsecond suffix.
		/// </summary>
		public override Task VisitProgramInfoNodeAsync(ProgramInfoNode programInfoNode)
		{
			JsonObject.ProgramInfo.AutoStart = programInfoNode.AutoStart.ToString(CultureInfo.InvariantCulture);
			JsonObject.ProgramInfo.BuildNumber = programInfoNode.BuildNumber;
			JsonObject.ProgramInfo.ProgramGuid = programInfoNode.DocumentGUID.ToString("B", CultureInfo.InvariantCulture);
			JsonObject.ProgramInfo.FaultLatchTime = programInfoNode.FaultLatchTime.ToString(CultureInfo.InvariantCulture) + "us";
			return Task.WhenAll();
		}

		/// <summary>
		/// Each parameter is optional. A missing key leaves its property null, and
		/// `EmitDefaultValue = false` then drops it from the output. Timing values are passed
		/// through as text with a unit suffix, for example a discrepancy time "500" becomes
		/// "500us".
		/// </summary>
		private void PopulateChannel(IOChannelJson channel, Dictionary<string, string> parameters)
		{
			if (parameters != null && parameters.Count > 0)
			{
				string parameterValue;
				if (parameters.TryGetValue(IOChannel.DiscrepancyTimePropertySymbol.Name, out parameterValue))
				{
					channel.DiscrepancyTime = parameterValue + "us";
				}
				if (parameters.TryGetValue(IOChannel.ReservedByPropertySymbol.Name, out parameterValue))
				{
					channel.Owner = parameterValue;
				}
				if (parameters.TryGetValue(DigitalChannel.TestPulseWidthPropertySymbol.Name, out parameterValue))
				{
					channel.TestPulseWidth = parameterValue + "us";
				}
				if (parameters.TryGetValue(DigitalChannel.TestPulsePeriodPropertySymbol.Name, out parameterValue))
				{
					channel.TestPulsePeriod = parameterValue + "us";
				}
				if (parameters.TryGetValue(DigitalOutputChannel.ReadbackDelayPropertySymbol.Name, out parameterValue))
				{
					channel.ReadbackDelay = parameterValue + "us";
				}
				if (parameters.TryGetValue(FunctionalSafetyConfigurable.TrueValuePropertySymbol.Name, out parameterValue))
				{
					// `Boolean.Parse` accepts only "True" or "False", ignoring case and
					// surrounding whitespace. Any other text throws `FormatException`. Example:
					// "True" becomes "High".
					channel.TrueState = Boolean.Parse(parameterValue) ? "High" : "Low";
				}
				if (parameters.TryGetValue(DigitalChannel.DebounceFilterPropertySymbol.Name, out parameterValue))
				{
					channel.FilterTime = parameterValue + "us";
				}
				if (parameters.TryGetValue(DigitalInputChannel.ComplementaryPropertySymbol.Name, out parameterValue))
				{
					channel.Complementary = parameterValue;
				}
				if (parameters.TryGetValue(DigitalChannel.LoadPropertySymbol.Name, out parameterValue))
				{
					// `Enum.Parse` accepts a member name or a numeric string and throws
					// `ArgumentException` for anything else. The output is the member's integer
					// value plus "us", for example a member with value 3 gives "3us".
					var loadEnumValue = (DigitalChannel.LoadOptions)Enum.Parse(typeof(DigitalChannel.LoadOptions), parameterValue);
					channel.Load = (int)loadEnumValue + "us";
				}
				if (parameters.TryGetValue(DigitalOutputChannel.FlashPeriodPropertySymbol.Name, out parameterValue))
				{
					// Unlike the other timing fields, the flash period is written in milliseconds.
					channel.FlashPeriod = parameterValue + "ms";
				}
			}
		}

		/// <summary>
		/// Applies the shared channel fields first. It then writes the analog thresholds as
		/// integers scaled by one million.
		/// </summary>
		private void PopulateAnalogChannel(AnalogChannelJson channel, Dictionary<string, string> parameters)
		{
			PopulateChannel(channel, parameters);
			if (parameters != null && parameters.Count > 0)
			{
				string parameterValue;
				if (parameters.TryGetValue(AnalogChannel.LowLowThresholdPropertySymbol.Name, out parameterValue))
				{
					channel.LowLowThreshold = ConvertMilliDoubleStringToNanoInt(parameterValue);
				}
				if (parameters.TryGetValue(AnalogChannel.LowThresholdPropertySymbol.Name, out parameterValue))
				{
					channel.LowThreshold = ConvertMilliDoubleStringToNanoInt(parameterValue);
				}
				if (parameters.TryGetValue(AnalogChannel.HighThresholdPropertySymbol.Name, out parameterValue))
				{
					channel.HighThreshold = ConvertMilliDoubleStringToNanoInt(parameterValue);
				}
				if (parameters.TryGetValue(AnalogChannel.HighHighThresholdPropertySymbol.Name, out parameterValue))
				{
					channel.HighHighThreshold = ConvertMilliDoubleStringToNanoInt(parameterValue);
				}
				if (parameters.TryGetValue(AnalogChannel.HysteresisPropertySymbol.Name, out parameterValue))
				{
					channel.Hysteresis = ConvertMilliDoubleStringToNanoInt(parameterValue);
				}
				if (parameters.TryGetValue(AnalogChannel.DiscrepancyCurrentPropertySymbol.Name, out parameterValue))
				{
					channel.DiscrepancyCurrent = ConvertMilliDoubleStringToNanoInt(parameterValue);
				}
			}
		}

		/// <summary>
		/// Works in two modes. With `faultNode`, only that fault is applied. Without it, every
		/// queued fault for the channel's alias is applied. When two faults have the same type, the
		/// later one overwrites the earlier one's fields.
		/// </summary>
		private void AddFaultsToChannel(IOChannelJson channel, ChannelFaultNode faultNode = null)
		{
			IEnumerable<ChannelFaultNode> applicableFaults;

			if (faultNode != null)
			{
				applicableFaults = new List<ChannelFaultNode> { faultNode };
			}
			else
			{
				// `ToList` takes a snapshot. The loop below removes items from `_unhandledFaults`,
				// and removing while enumerating the live query would throw
				// `InvalidOperationException`.
				applicableFaults = _unhandledFaults.Where(f => f.Channel == channel.AliasName).ToList();
			}

			foreach (ChannelFaultNode f in applicableFaults)
			{
				switch (f.FaultOrWarningType)
				{
					case FaultOrWarningType.Discrepancy:
						channel.DiscrepancyFailsafe = f.Failsafe.ToString(CultureInfo.InvariantCulture);
						break;
					case FaultOrWarningType.OpenCircuit:
						channel.OpenCircuitFailsafe = f.Failsafe.ToString(CultureInfo.InvariantCulture);
						break;
					// Only the digital overcurrent fault also carries a recovery time, written in
					// seconds, and a recovery option.
					case FaultOrWarningType.DigitalOvercurrent:
						channel.OverCurrentFailsafe = f.Failsafe.ToString(CultureInfo.InvariantCulture);
						channel.OverCurrentRecoveryTime = f.RecoverTime.ToString(CultureInfo.InvariantCulture) + "s";
						channel.OvercurrentRecoveryOption = f.RecoverOption.ToString(CultureInfo.InvariantCulture);
						break;
					case FaultOrWarningType.AnalogOvercurrent:
						channel.OverCurrentFailsafe = f.Failsafe.ToString(CultureInfo.InvariantCulture);
						break;
					case FaultOrWarningType.Readback:
						channel.ReadbackFailSafe = f.Failsafe.ToString(CultureInfo.InvariantCulture);
						break;
					case FaultOrWarningType.TestPulse:
						channel.TestPulseFailSafe = f.Failsafe.ToString(CultureInfo.InvariantCulture);
						break;
					// Other fault types set no field but are still removed from the queue below.
					default:
						break;
				}
				// For a fault applied directly from `VisitChannelFaultNodeAsync`, the fault was
				// never queued, so `Remove` simply returns false.
				_unhandledFaults.Remove(f);
			}
		}

		/// <summary>
		/// Parses with the current culture, so the decimal separator follows the machine's locale.
		/// The product is then cast to int, which truncates toward zero. Example: "1.5" becomes
		/// 1500000. Inputs beyond about 2147.48 exceed the int range.
		/// </summary>
		private int ConvertMilliDoubleStringToNanoInt(string milliString)
		{
			var valueInMilliUnits = Double.Parse(milliString, CultureInfo.CurrentCulture);
			return (int)(valueInMilliUnits * 1000000);
		}
	}

	/// <summary>
	/// Root of the output. `Order` on each member sets the position of the fields in the JSON.
	/// </summary>
	[DataContract]
	internal class SmeeCompilerJson
	{
		private SafetyModuleType _moduleType;

		/// <summary>
		/// `Version` and `SlotNumber` start as fixed constants. Assigning `ModuleType` also
		/// allocates `Variables`.
		/// </summary>
		public SmeeCompilerJson(SafetyModuleType moduleType)
		{
			Version = 2;
			SlotNumber = 1;
			ModuleType = moduleType;
			ProgramInfo = new ProgramInfoJson();
			DigitalInputs = new List<IOChannelJson>();
			DigitalOutputs = new List<IOChannelJson>();
			AnalogInputs = new List<AnalogChannelJson>();
			StateMachines = new List<StateNodeJson>();
		}

		[DataMember(Order = 1, Name = "version")]
		public int Version
		{
			get;
			set;
		}

		[DataMember(Order = 2, Name = "slot_number")]
		public int SlotNumber
		{
			get;
			set;
		}

		/// <summary>
		/// Serialized as the module number string. Setting it goes through the `ModuleType` setter,
		/// which replaces `Variables` with a fresh empty array.
		/// </summary>
		[DataMember(Name = "module_type", Order = 3)]
		public string ModuleTypeString
		{
			get
			{
				return ModuleCapabilities.GetModuleNumberAsString(ModuleType);
			}

			set
			{
				ModuleType = ModuleCapabilities.GetModuleTypeFromModuleNumberString(value);
			}
		}

		/// <summary>
		/// Not serialized itself. Every assignment rebuilds `Variables` as an array of nulls sized
		/// for the module. The null slots are what `VisitVariableNodeAsync` and `SerializeAsync`
		/// fill.
		/// </summary>
		public SafetyModuleType ModuleType
		{
			get
			{
				return _moduleType;
			}

			private set
			{
				_moduleType = value;
				Variables = new VariableChannelJson[ModuleCapabilities.Modules[ModuleType].NumberOfVariables];
			}
		}

		[DataMember(Order = 4, Name = "program_info")]
		public ProgramInfoJson ProgramInfo
		{
			get;
			set;
		}

		[DataMember(Order = 5, Name = "digital_inputs")]
		public List<IOChannelJson> DigitalInputs
		{
			get;
			set;
		}

		[DataMember(Order = 6, Name = "digital_outputs")]
		public List<IOChannelJson> DigitalOutputs
		{
			get;
			set;
		}

		[DataMember(Order = 7, Name = "analog_inputs")]
		public List<AnalogChannelJson> AnalogInputs
		{
			get;
			set;
		}

		/// <summary>
		/// A fixed-length array. A null slot means no variable has been placed there yet.
		/// </summary>
		[DataMember(Order = 8, Name = "variables")]
		public VariableChannelJson[] Variables
		{
			get;
			set;
		}

		[DataMember(Order = 9, Name = "state_machines")]
		public List<StateNodeJson> StateMachines
		{
			get;
			set;
		}

		/// <summary>
		/// Not serialized. The concatenation is lazy and re-evaluated on each enumeration, so it
		/// includes channels added after it was read. Order is analog inputs, then digital inputs,
		/// then digital outputs.
		/// </summary>
		public IEnumerable<IOChannelJson> Channels
		{
			get
			{
				return AnalogInputs.Concat(DigitalInputs).Concat(DigitalOutputs);
			}
		}
	}

	[DataContract]
	internal class ProgramInfoJson
	{
		/// <summary>
		/// Defaults remain in effect when no program info node or user LED node is visited. Boolean
		/// flags are stored as their invariant text, "True" or "False".
		/// </summary>
		public ProgramInfoJson()
		{
			BuildNumber = 0;
			ProgramGuid = Guid.Empty.ToString("B", CultureInfo.InvariantCulture);
			LedFlashPeriod = "500ms";
			AutoStart = true.ToString(CultureInfo.InvariantCulture);
			AutoShutdown = false.ToString(CultureInfo.InvariantCulture);
			TempWarning = false.ToString(CultureInfo.InvariantCulture);
			FaultLatchTime = "61us";
		}

		[DataMember(Name = "build_number", Order = 1)]
		public int BuildNumber { get; set; }

		[DataMember(Name = "guid", Order = 2)]
		public string ProgramGuid { get; set; }

		[DataMember(Name = "auto_start", Order = 3)]
		public string AutoStart { get; set; }

		[DataMember(Name = "led_flash_period", Order = 4)]
		public string LedFlashPeriod { get; set; }

		[DataMember(Name = "led_default_value", Order = 5)]
		public string LedDefaultValue { get; set; }

		[DataMember(Name = "auto_shutdown", Order = 6)]
		public string AutoShutdown { get; set; }

		/// <summary>
		/// With `EmitDefaultValue = false`, this field is left out while it is null, and nothing in
		/// the builder sets it.
		/// </summary>
		[DataMember(Name = "auto_shutdown_timeout", Order = 7, EmitDefaultValue = false)]
		public string AutoShutdownTimeout { get; set; }

		[DataMember(Name = "temp_warning", Order = 8)]
		public string TempWarning { get; set; }

		/// <summary>
		/// Left out of the output while it holds 0, which it does unless set elsewhere.
		/// </summary>
		[DataMember(Name = "temp_warning_threshold", Order = 9, EmitDefaultValue = false)]
		public int TempWarningThreshold { get; set; }

		[DataMember(Name = "fault_latch_time", Order = 10)]
		public string FaultLatchTime { get; set; }
	}

	[DataContract]
	internal class VariableChannelJson
	{
		[DataMember(Name = "alias_name", Order = 1)]
		public string Name { get; set; }

		[DataMember(Name = "config_type", Order = 2)]
		public string Configuration { get; set; }
	}

	/// <summary>
	/// A name plus an optional parameter dictionary.
	/// </summary>
	[DataContract]
	internal class ConfigurationJson
	{
		public ConfigurationJson()
		{
		}

		/// <summary>
		/// An empty dictionary leaves `Parameters` null so that `EmitDefaultValue` omits the field.
		/// A null `parameters` argument throws on `Count`.
		/// </summary>
		public ConfigurationJson(string name, Dictionary<string, string> parameters)
		{
			Name = name;
			if (parameters.Count > 0)
			{
				Parameters = parameters;
			}
		}

		[DataMember(Name = "name", Order = 1)]
		public string Name { get; set; }

		[DataMember(Name = "parameters", EmitDefaultValue = false, Order = 2)]
		public Dictionary<string, string> Parameters { get; set; }
	}

	/// <summary>
	/// Channel entry shared by digital inputs and outputs and extended by analog inputs.
	/// `ChannelNumber` and `Configuration` have no `DataMember`, so they are not emitted. The
	/// builder uses `ChannelNumber` only for sorting.
	/// </summary>
	[DataContract]
	internal class IOChannelJson
	{
		public int ChannelNumber { get; set; }

		[DataMember(Name = "alias_name", Order = 1)]
		public string AliasName { get; set; }

		public ConfigurationJson Configuration { get; set; }

		[DataMember(Name = "config_type", Order = 2)]
		public string ConfigType { get; set; }

		[DataMember(Name = "discrepancy_time", EmitDefaultValue = false, Order = 3)]
		public string DiscrepancyTime { get; set; }

		[DataMember(Name = "owner", EmitDefaultValue = false, Order = 4)]
		public string Owner { get; set; }

		[DataMember(Name = "test_pulse_width", EmitDefaultValue = false, Order = 5)]
		public string TestPulseWidth { get; set; }

		[DataMember(Name = "test_pulse_period", EmitDefaultValue = false, Order = 6)]
		public string TestPulsePeriod { get; set; }

		[DataMember(Name = "true_value", EmitDefaultValue = false, Order = 7)]
		public string TrueState { get; set; }

		[DataMember(Name = "complementary", EmitDefaultValue = false, Order = 8)]
		public string Complementary { get; set; }

		[DataMember(Name = "readback_delay", EmitDefaultValue = false, Order = 9)]
		public string ReadbackDelay { get; set; }

		[DataMember(Name = "output_line_loading", EmitDefaultValue = false, Order = 10)]
		public string Load { get; set; }

		[DataMember(Name = "debounce_filter_time", EmitDefaultValue = false, Order = 11)]
		public string FilterTime { get; set; }

		[DataMember(Name = "flash_period", EmitDefaultValue = false, Order = 12)]
		public string FlashPeriod { get; set; }

		/// <summary>
		/// The fail-safe fields are set only by `AddFaultsToChannel` and stay omitted for fault
		/// types that were never reported.
		/// </summary>
		[DataMember(Name = "fail_safe_on_discrepancy", EmitDefaultValue = false, Order = 13)]
		public string DiscrepancyFailsafe { get; set; }

		[DataMember(Name = "fail_safe_on_over_current", EmitDefaultValue = false, Order = 14)]
		public string OverCurrentFailsafe { get; set; }

		[DataMember(Name = "fail_safe_on_open_circuit", EmitDefaultValue = false, Order = 15)]
		public string OpenCircuitFailsafe { get; set; }

		[DataMember(Name = "fail_safe_on_readback", EmitDefaultValue = false, Order = 16)]
		public string ReadbackFailSafe { get; set; }

		[DataMember(Name = "fail_safe_on_test_pulse", EmitDefaultValue = false, Order = 17)]
		public string TestPulseFailSafe { get; set; }


		[DataMember(Name = "auto_recover_on_over_current", EmitDefaultValue = false, Order = 19)]
		public string OvercurrentRecoveryOption { get; set; }

		[DataMember(Name = "over_current_auto_recover_time", EmitDefaultValue = false, Order = 20)]
		public string OverCurrentRecoveryTime { get; set; }
	}
}
