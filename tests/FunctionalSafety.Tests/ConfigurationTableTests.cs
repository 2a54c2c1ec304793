/*
 * Exercises the functional-safety system configuration table end to end through a shared plugin
 * host, which creates each document for a chosen safety module. The helpers find channels by name,
 * choose configurations through a channel's row, and read the table grouped by channel type, so
 * each test drives the model either directly or through the data source and then checks both
 * sides. The tests cover reservations of partner channels, fault rows and the settings each
 * configuration shows, variable numbering and renaming, undo, module switches, and a save and load
 * round trip compared property by property and cell by cell.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using FunctionalSafety.Host;
using NationalInstruments.CompactRio.FunctionalSafety.Common;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations.Faults;
using NationalInstruments.Controls.Tables;
using NationalInstruments.Controls.Tables.Model;
using NationalInstruments.DynamicProperties;
using NationalInstruments.SourceModel;
using Xunit;

namespace FunctionalSafety.Tests
{
    /// <summary>The system configuration table: channels, configurations, settings, faults, variables and its data source.</summary>
    public class ConfigurationTableTests
    {
        /// <summary>
        /// One host serves every test in the class, and each test makes its own fresh document from
        /// it with NewDocument, so tests share no model state.
        /// </summary>
        private static readonly PluginHost Host = new PluginHost();

        /// <summary>
        /// Sets the module right after creation because the channel set and the offered
        /// configurations depend on it; without an argument every test works on an NI9351 document.
        /// </summary>
        private static FiniteStateMachineDefinition NewDocument(SafetyModuleType module = SafetyModuleType.NI9351)
        {
            var definition = (FiniteStateMachineDefinition)Host.CreateDocument();
            definition.SetModuleType(module);
            return definition;
        }

        /// <summary>The data source as the table's view model shows it: grouped by channel type.</summary>
        private static ConfigurationDataSource Table(FiniteStateMachineDefinition definition)
        {
            // The data source belongs to the document, so each call regroups the same object
            // rather than making a new one.
            var table = definition.ConfigurationDataSource;
            // Grouping by the channel type column is what fills GroupDescriptions; Group, Cells
            // and the group tests find no groups without this call.
            table.GroupBy(new SortDescription(ColumnManager.GetColumnDescriptor(ColumnManager.ChannelTypeColumn), ListSortDirection.Ascending));
            return table;
        }

        /// <summary>
        /// Single throws unless exactly one I/O channel has that name, so a rename such as DI3 to
        /// Start must be looked up under the new name.
        /// </summary>
        private static IOChannel Channel(FiniteStateMachineDefinition definition, string name) =>
            definition.Configuration.Channels.OfType<IOChannel>().Single(c => c.Name == name);

        /// <summary>
        /// Goes through the row's configuration cell, the same path the table uses, so it returns
        /// the row's accept or refuse result; a configuration that isn't offered throws instead, as
        /// AConfigurationIsOfferedOnlyWhileItsPartnersAreFree checks.
        /// </summary>
        private static bool Choose(IOChannel channel, string configuration) =>
            channel.RowContent.SetValue(ColumnManager.IOConfigColumn, configuration);

        /// <summary>
        /// Builds a one-row range at the element's current position in the table; the position is
        /// looked up again on each call because adding variables or fault rows shifts row indices.
        /// </summary>
        private static DataRowRange[] RowOf(ConfigurationDataSource table, FunctionalSafetyConfigurable element) =>
            new[] { new DataRowRange(table.Rows.ToList().IndexOf(element.RowContent), 1) };

        /// <summary>
        /// Joins the offered configuration names with semicolons so the whole ordered list compares
        /// as one string, for example "Unused;Single (1oo1)" for AI3.
        /// </summary>
        private static string Offered(FiniteStateMachineDefinition definition, string channel) =>
            string.Join(";", Channel(definition, channel).RowContent.AvailableValues(ColumnManager.IOConfigColumn));

        /// <summary>
        /// Splitting an empty string yields an empty array, which is how the case tables express
        /// "no partners", "no faults" or "no settings".
        /// </summary>
        private static string[] Words(string text) => text.Split(' ', StringSplitOptions.RemoveEmptyEntries);

        private static IEnumerable<string> Group(ConfigurationDataSource table, ChannelType type)
        {
            // A group that has no rows is not in GroupDescriptions at all, so the lookup falls
            // back to an empty name list instead of failing.
            var group = table.GroupDescriptions.SingleOrDefault(g => Equals(g.Value, type));
            // ToList takes the names at once, so later table changes do not alter a list already
            // returned to a test.
            return group == null ? Enumerable.Empty<string>()
                : group.RowRange.Indices.Select(i => (string)table.Rows[i].GetValue(ColumnManager.NameColumn)).ToList();
        }

        /// <summary>
        /// Fault rows are named after their channel with a dot and the fault, e.g.
        /// "DO0.ReadbackFault", and Single throws if the configuration has no such fault.
        /// </summary>
        private static IRowContent FaultRow(IOChannel channel, string fault) =>
            channel.ChannelFaultsAndWarnings.Select(f => f.RowContent).Single(r => (string)r.GetValue(ColumnManager.NameColumn) == channel.Name + "." + fault);

        /// <summary>
        /// Undo reverts the last recorded transaction; only changes made through the table or the
        /// transaction manager are expected to be undoable here.
        /// </summary>
        private static void Undo(Element element) => ((TransactionManager)element.TransactionManager).Undo();

        [Fact]
        public void AModuleGetsTheChannelsItsCapabilitiesList()
        {
            // Checks every module type, so the expected channel names are derived from each
            // module's capability counts rather than written out.
            foreach (SafetyModuleType type in Enum.GetValues(typeof(SafetyModuleType)))
            {
                var module = ModuleCapabilities.Modules[type];
                var model = new FunctionalSafetyConfigurationModel(type, "Mod1");

                // Digital inputs are expected to be numbered from zero up to the module's count
                // with no gaps.
                Assert.Equal(Enumerable.Range(0, module.NumberOfDI).Select(i => "DI" + i), model.DigitalInputChannels.Select(c => c.Name));
                // The user LED comes after the real outputs in the digital output list, so a
                // module with four outputs yields DO0 to DO3 and then UserLED0.
                Assert.Equal(Enumerable.Range(0, module.NumberOfDO).Select(i => "DO" + i).Append("UserLED0"), model.DigitalOutputChannels.Select(c => c.Name));
                Assert.Equal(Enumerable.Range(0, module.NumberOfAI).Select(i => "AI" + i), model.AnalogChannels.Select(c => c.Name));
                Assert.Empty(model.VariableChannels);
                // New channels start Unused, except the user LED, which only ever has its own User
                // LED configuration.
                Assert.All(model.Channels.OfType<IOChannel>(), c => Assert.Equal(c is UserLEDChannel ? "User LED" : "Unused", c.ActiveConfiguration.ToString()));
            }
            // Pins the NI9351 analog count that later tests rely on when they name AI0 to AI3.
            Assert.Equal(4, new FunctionalSafetyConfigurationModel(SafetyModuleType.NI9351, "Mod1").AnalogChannels.Count());
        }

        [Fact]
        public void ChoosingAConfigurationReservesItsPartner()
        {
            var definition = NewDocument();
            var di0 = Channel(definition, "DI0");
            var di1 = Channel(definition, "DI1");

            // Dual Input on DI0 takes DI1 as its partner.
            Assert.True(Choose(di0, "Dual Input"));

            Assert.IsType<ReservedConfiguration>(di1.ActiveConfiguration);
            Assert.Same(di0, di1.ReservedBy);
            // The reserved cell shows the owner's name as text, and it is read-only so the partner
            // can't be reconfigured while reserved.
            Assert.Equal("Reserved by DI0", di1.RowContent.GetValue(ColumnManager.IOConfigColumn).ToString());
            Assert.False(di1.RowContent.IsEditable(ColumnManager.IOConfigColumn));
        }

        [Fact]
        public void ChannelsOfferTheirConfigurationsByWeightDualOnEvenChannelsTripleOnChannelZero()
        {
            var definition = NewDocument();

            // DI2 is even, so it offers the dual configurations, while DI3 just below does not;
            // the list order is the order in which the table shows them.
            Assert.Equal("Unused;Basic Input;Test Pulse;Dual Input;Dual Input with Test Pulse", Offered(definition, "DI2"));
            Assert.Equal("Unused;Basic Input;Test Pulse", Offered(definition, "DI3"));
            Assert.Equal("Unused;Basic Output;External Readback;Internal Test Pulse;External Test Pulse;Dual Output;Dual Output with Internal Test Pulse;Dual Output with External Test Pulse", Offered(definition, "DO2"));
            Assert.Equal("Unused;Basic Output;External Readback;Internal Test Pulse;External Test Pulse", Offered(definition, "DO3"));
            // Only AI0 offers Triple (2oo3), since it needs AI1 and AI2 as well; AI2 still offers
            // Dual, and AI3, the last channel, offers Single only.
            Assert.Equal("Unused;Single (1oo1);Dual (1oo2);Triple (2oo3)", Offered(definition, "AI0"));
            Assert.Equal("Unused;Single (1oo1);Dual (1oo2)", Offered(definition, "AI2"));
            Assert.Equal("Unused;Single (1oo1)", Offered(definition, "AI3"));
            Assert.Equal("User LED", Offered(definition, "UserLED0"));
            // The user LED offers one configuration and its configuration cell is not editable.
            Assert.False(Channel(definition, "UserLED0").RowContent.IsEditable(ColumnManager.IOConfigColumn));
        }

        [Fact]
        public void AConfigurationIsOfferedOnlyWhileItsPartnersAreFree()
        {
            var definition = NewDocument();
            // Using DO0 takes it away from every DI0 configuration that needs it as a partner,
            // namely Test Pulse and Dual Input with Test Pulse.
            Choose(Channel(definition, "DO0"), "Basic Output");
            // Using DI3 takes it away from DI2's dual configurations.
            Choose(Channel(definition, "DI3"), "Basic Input");

            Assert.Equal("Unused;Basic Input;Dual Input", Offered(definition, "DI0"));
            Assert.Equal("Unused;Basic Input;Test Pulse", Offered(definition, "DI2"));
            // Choosing a configuration that is no longer offered throws rather than returning
            // false, and the channel keeps its old configuration.
            Assert.Throws<InvalidOperationException>(() => Choose(Channel(definition, "DI0"), "Test Pulse"));
            Assert.IsType<UnusedConfiguration>(Channel(definition, "DI0").ActiveConfiguration);
        }

        [Fact]
        public void EachConfigurationReservesItsPartnersAndBringsItsFaultsUntilReleased()
        {
            // Each case gives the owner, the configuration, its partners in channel order and its
            // faults in the order the channel lists them; both strings split on spaces.
            var cases = new (string Channel, string Configuration, string Partners, string Faults)[]
            {
                ("DI0", "Basic Input", "", ""),
                ("DI0", "Test Pulse", "DO0", "OvercurrentFault TestPulseFault"),
                ("DI0", "Dual Input", "DI1", "DiscrepancyFault"),
                ("DI0", "Dual Input with Test Pulse", "DI1 DO0 DO1", "DiscrepancyFault OvercurrentFault TestPulseFault"),
                ("DO0", "Basic Output", "", "ReadbackFault OvercurrentFault OpenCircuitFault"),
                ("DO0", "External Readback", "DI0", "ReadbackFault OpenCircuitFault OvercurrentFault"),
                ("DO0", "Internal Test Pulse", "", "OvercurrentFault OpenCircuitFault TestPulseFault"),
                ("DO0", "External Test Pulse", "DI0", "OvercurrentFault OpenCircuitFault TestPulseFault"),
                ("DO0", "Dual Output", "DO1", "ReadbackFault OvercurrentFault OpenCircuitFault"),
                ("DO0", "Dual Output with Internal Test Pulse", "DO1", "OvercurrentFault OpenCircuitFault TestPulseFault"),
                ("DO0", "Dual Output with External Test Pulse", "DI0 DI1 DO1", "OvercurrentFault OpenCircuitFault TestPulseFault"),
                ("AI0", "Single (1oo1)", "", "OvercurrentFault"),
                ("AI0", "Dual (1oo2)", "AI1", "OvercurrentFault DiscrepancyFault"),
                ("AI0", "Triple (2oo3)", "AI1 AI2", "OvercurrentFault DiscrepancyFault DiscrepancyWarning"),
            };
            // Each case uses a fresh document so reservations from one case can't block the next.
            foreach (var c in cases)
            {
                var definition = NewDocument();
                // The user LED is left out because it is never Unused and could not pass the
                // release checks below.
                var channels = definition.Configuration.Channels.OfType<IOChannel>().Where(ch => !(ch is UserLEDChannel)).ToList();
                var owner = Channel(definition, c.Channel);

                Assert.True(Choose(owner, c.Configuration));
                var reserved = channels.Where(ch => ch.ReservedBy == owner).ToList();
                // Partners are compared in list order, so "DI1 DO0 DO1" also checks that inputs
                // come before outputs.
                Assert.Equal(Words(c.Partners), reserved.Select(ch => ch.Name));
                Assert.All(reserved, ch => Assert.IsType<ReservedConfiguration>(ch.ActiveConfiguration));
                // Fault names get the owner's prefix, for example DI0 with Test Pulse gives
                // DI0.OvercurrentFault then DI0.TestPulseFault.
                Assert.Equal(Words(c.Faults).Select(f => c.Channel + "." + f), owner.ChannelFaultsAndWarnings.Select(f => f.RowContent.GetValue(ColumnManager.NameColumn)));

                // Going back to Unused must free every partner and drop every fault row, so all
                // channels end Unused with no reservation.
                Assert.True(Choose(owner, "Unused"));
                Assert.All(channels, ch => Assert.IsType<UnusedConfiguration>(ch.ActiveConfiguration));
                Assert.All(channels, ch => Assert.Null(ch.ReservedBy));
                // The Unused configuration still points back to its channel through Parent.
                Assert.Same(owner, ((UnusedConfiguration)owner.ActiveConfiguration).Parent);
                Assert.Empty(owner.ChannelFaultsAndWarnings);
            }
        }

        [Fact]
        public void SwitchingConfigurationReleasesOnlyThePartnersTheNewOneDoesNotNeed()
        {
            var definition = NewDocument();
            var di0 = Channel(definition, "DI0");
            // Dual Input with Test Pulse holds DI1, DO0 and DO1.
            Choose(di0, "Dual Input with Test Pulse");

            // The new configuration needs DI1 only, so DI1 stays reserved by DI0 while DO0 and DO1
            // are freed.
            Assert.True(Choose(di0, "Dual Input"));

            Assert.Same(di0, Channel(definition, "DI1").ReservedBy);
            Assert.IsType<UnusedConfiguration>(Channel(definition, "DO0").ActiveConfiguration);
            Assert.IsType<UnusedConfiguration>(Channel(definition, "DO1").ActiveConfiguration);
        }

        [Fact]
        public void ASettingIsShownAndEditableOnlyWhenTheConfigurationRequiresIt()
        {
            // The four threshold columns and hysteresis are common to both analog cases; Dual adds
            // the discrepancy pair.
            const string analog = "LowLowThreshold LowLowThreshold_2 HighThreshold_3 HighThreshold_4 Hysteresis";
            // Each case lists the setting columns whose cells should both hold a value and be
            // editable; names are compared as a set, so their order here does not matter.
            var cases = new (string Channel, string Configuration, string Settings)[]
            {
                ("DI0", "Unused", ""),
                ("DI0", "Basic Input", "True_Value Debounce_Filter"),
                ("DI0", "Test Pulse", "True_Value Debounce_Filter Load Test_Pulse_Width Test_Pulse_Period"),
                ("DI0", "Dual Input", "True_Value Debounce_Filter Digital_Discrapency_Time Complementary"),
                ("DI0", "Dual Input with Test Pulse", "True_Value Debounce_Filter Load Test_Pulse_Width Test_Pulse_Period Digital_Discrapency_Time Complementary"),
                ("DO0", "Basic Output", "Digital_Output_Default_Value Flash_Period Load"),
                ("DO0", "External Readback", "Digital_Output_Default_Value Flash_Period Load Debounce_Filter Readback_Delay"),
                ("DO0", "Internal Test Pulse", "Digital_Output_Default_Value Flash_Period Load Test_Pulse_Width Test_Pulse_Period"),
                ("DO0", "External Test Pulse", "Digital_Output_Default_Value Flash_Period Load Debounce_Filter Test_Pulse_Width Test_Pulse_Period"),
                ("DO0", "Dual Output", "Digital_Output_Default_Value Flash_Period Load"),
                ("DO0", "Dual Output with Internal Test Pulse", "Digital_Output_Default_Value Flash_Period Load Test_Pulse_Width Test_Pulse_Period"),
                ("DO0", "Dual Output with External Test Pulse", "Digital_Output_Default_Value Flash_Period Load Debounce_Filter Test_Pulse_Width Test_Pulse_Period"),
                ("UserLED0", "User LED", "Digital_Output_Default_Value Flash_Period"),
                ("DO1", "Reserved by DO0", ""),
                ("AI0", "Single (1oo1)", analog),
                ("AI0", "Dual (1oo2)", analog + " Analog_Discrapency_Time Discrepancy_Current"),
            };
            // These four columns are on every channel row, so only the remaining configuration
            // columns count as settings.
            var fixedColumns = new[] { ColumnManager.HardwareNameColumn, ColumnManager.NameColumn, ColumnManager.IOConfigColumn, ColumnManager.ChannelTypeColumn };
            var settings = ColumnManager.AllConfigurationColumns.Except(fixedColumns).ToList();
            foreach (var c in cases)
            {
                var definition = NewDocument();
                var row = Channel(definition, c.Channel).RowContent;
                // The user LED already has its only configuration and can't be chosen, so it is
                // skipped.
                if (c.Channel != "UserLED0")
                {
                    // DO1 can only show as reserved, so its case sets DO0 to Dual Output, which
                    // reserves DO1; the reserved row is then expected to show no settings.
                    Choose(Channel(definition, c.Channel == "DO1" ? "DO0" : c.Channel), c.Channel == "DO1" ? "Dual Output" : c.Configuration);
                }

                // Reads back the cell text, which for DO1 is "Reserved by DO0".
                Assert.Equal(c.Configuration, row.GetValue(ColumnManager.IOConfigColumn).ToString());
                var expected = Words(c.Settings).OrderBy(n => n, StringComparer.Ordinal);
                // A setting counts as shown when its cell returns non-null; cells a configuration
                // does not use return null.
                Assert.Equal(expected, settings.Where(col => row.GetValue(col) != null).Select(col => col.Name.LocalName).OrderBy(n => n, StringComparer.Ordinal));
                // The editable columns must equal the shown ones, so a visible cell is always
                // editable and a hidden one never is.
                Assert.Equal(expected, settings.Where(row.IsEditable).Select(col => col.Name.LocalName).OrderBy(n => n, StringComparer.Ordinal));
            }
        }

        [Fact]
        public void SettingsAreWrittenAndReadAsTheirTableText()
        {
            var definition = NewDocument();
            var di0 = (DigitalInputChannel)Channel(definition, "DI0");
            // Dual Input with Test Pulse shows all of the digital input settings, so every column
            // below accepts a value.
            Choose(di0, "Dual Input with Test Pulse");
            var input = di0.RowContent;

            // The true-value cell offers text, and "Active Low" is stored as a false TrueValue.
            Assert.Equal(new[] { "Active Low", "Active High" }, input.AvailableValues(ColumnManager.TrueValueColumn));
            Assert.True(input.SetValue(ColumnManager.TrueValueColumn, "Active Low"));
            Assert.False(di0.TrueValue);
            Assert.Equal("Active Low", input.GetValue(ColumnManager.TrueValueColumn));
            Assert.Equal(new[] { "Very Light", "Light", "Medium", "Heavy" }, input.AvailableValues(ColumnManager.LoadColumn));
            Assert.True(input.SetValue(ColumnManager.LoadColumn, "Very Light"));
            Assert.Equal(DigitalChannel.LoadOptions.VeryLight, di0.Load);
            Assert.True(input.SetValue(ColumnManager.LoadColumn, "Heavy"));
            Assert.Equal("Heavy", input.GetValue(ColumnManager.LoadColumn));
            // The cell also takes the enum value itself, not only its display text.
            Assert.True(input.SetValue(ColumnManager.LoadColumn, DigitalChannel.LoadOptions.Light));
            Assert.Equal(DigitalChannel.LoadOptions.Light, di0.Load);
            // The text "True" is parsed into the boolean Complementary property.
            Assert.True(input.SetValue(ColumnManager.ComplementaryColumn, "True"));
            Assert.True(di0.Complementary);
            // Pairs each numeric column with the property it writes, so one loop checks that every
            // column reaches the right property.
            var numbers = new (DataColumn Column, Func<int> Read)[]
            {
                (ColumnManager.DebounceFilterColumn, () => di0.DebounceFilter),
                (ColumnManager.TestPulseWidthColumn, () => di0.TestPulseWidth),
                (ColumnManager.TestPulsePeriodColumn, () => di0.TestPulsePeriod),
                (ColumnManager.DigitalDiscrepancyTimeColumn, () => di0.DiscrepancyTime),
            };
            foreach (var (column, read) in numbers)
            {
                // Adding the column name's length to 4242 gives columns whose names differ in
                // length different values, so a column writing the wrong property would fail the
                // read-back.
                Assert.True(input.SetValue(column, 4242 + column.Name.LocalName.Length));
                Assert.Equal(4242 + column.Name.LocalName.Length, read());
            }

            var do2 = (DigitalOutputChannel)Channel(definition, "DO2");
            Choose(do2, "External Readback");
            // Only outputs offer Passthrough; the user LED list further down has False, True and
            // Flash.
            Assert.Equal(new[] { "False", "True", "Passthrough", "Flash" }, do2.RowContent.AvailableValues(ColumnManager.DigitalOutputDefaultValueColumn));
            Assert.True(do2.RowContent.SetValue(ColumnManager.DigitalOutputDefaultValueColumn, "Passthrough"));
            Assert.Equal(DigitalOutputChannel.DigitalOutputDefaultValue.Passthrough, do2.DefaultValue);
            Assert.Equal("Passthrough", do2.RowContent.GetValue(ColumnManager.DigitalOutputDefaultValueColumn));
            // As with Load, the default value cell takes the enum directly as well as its text.
            Assert.True(do2.RowContent.SetValue(ColumnManager.DigitalOutputDefaultValueColumn, DigitalOutputChannel.DigitalOutputDefaultValue.Flash));
            Assert.Equal(DigitalOutputChannel.DigitalOutputDefaultValue.Flash, do2.DefaultValue);
            Assert.True(do2.RowContent.SetValue(ColumnManager.ReadbackDelayColumn, 250));
            Assert.Equal(250, do2.ReadbackDelay);
            Assert.True(do2.RowContent.SetValue(ColumnManager.FlashPeriodColumn, 750));
            Assert.Equal(750, do2.FlashPeriod);
            Assert.Equal(new[] { "False", "True", "Flash" }, Channel(definition, "UserLED0").RowContent.AvailableValues(ColumnManager.DigitalOutputDefaultValueColumn));

            var ai0 = (AnalogChannel)Channel(definition, "AI0");
            Choose(ai0, "Dual (1oo2)");
            // Analog values are kept to three decimals: 3.14159 is read back as 3.142.
            Assert.True(ai0.RowContent.SetValue(ColumnManager.LowLowThresholdColumn, 3.14159));
            Assert.Equal(3.142, ai0.LowLowThreshold);
            // Hysteresis follows the same rounding, so 0.0004 becomes 0.0.
            Assert.True(ai0.RowContent.SetValue(ColumnManager.Hysteresis, 0.0004));
            Assert.Equal(0.0, ai0.Hysteresis);
            Assert.True(ai0.RowContent.SetValue(ColumnManager.AnalogDiscrepancyTimeColumn, 5000));
            Assert.Equal(5000, ai0.DiscrepancyTime);
        }

        [Fact]
        public void ACellTheConfigurationDoesNotShowRefusesAValue()
        {
            var definition = NewDocument();
            var di0 = (DigitalInputChannel)Channel(definition, "DI0");
            Choose(di0, "Basic Input");

            // Basic Input does not show Load, so the write is refused and Load keeps Medium, the
            // value the channel starts with.
            Assert.False(di0.RowContent.SetValue(ColumnManager.LoadColumn, "Heavy"));
            Assert.Equal(DigitalChannel.LoadOptions.Medium, di0.Load);
        }

        [Fact]
        public void FaultRowsSetTheFailSafeAndOvercurrentRecoveryOfTheirConfiguration()
        {
            var definition = NewDocument();
            var do0 = Channel(definition, "DO0");
            // Basic Output brings ReadbackFault, OvercurrentFault and OpenCircuitFault.
            Choose(do0, "Basic Output");
            var configuration = (DigitalChannelConfiguration)do0.ActiveConfiguration;
            var readback = FaultRow(do0, "ReadbackFault");
            var overcurrent = FaultRow(do0, "OvercurrentFault");

            // The readback fault's fail-safe flag is stored on the active configuration, not on
            // the fault.
            Assert.True(readback.SetValue(ColumnManager.FailSafeColumn, true));
            Assert.True(configuration.ReadbackFailSafe);
            // On a fault row the name and the recovery type cell of another fault kind are
            // read-only.
            Assert.False(readback.IsEditable(ColumnManager.NameColumn));
            Assert.False(readback.IsEditable(ColumnManager.OvercurrentRecoveryTypeColumn));

            // The overcurrent fault has no fail-safe cell; its fail-safe choice is one of the
            // recovery types instead.
            Assert.False(overcurrent.IsEditable(ColumnManager.FailSafeColumn));
            Assert.Null(overcurrent.GetValue(ColumnManager.FailSafeColumn));
            Assert.Equal(new[] { "Fail Safe", "Auto Recover", "No Recover" }, overcurrent.AvailableValues(ColumnManager.OvercurrentRecoveryTypeColumn));
            // A new configuration starts at No Recover, and the recovery time is blank until a
            // recovery type that uses it is chosen.
            Assert.Equal("No Recover", overcurrent.GetValue(ColumnManager.OvercurrentRecoveryTypeColumn));
            Assert.Null(overcurrent.GetValue(ColumnManager.OvercurrentRecoveryTimeColumn));
            Assert.True(overcurrent.SetValue(ColumnManager.OvercurrentRecoveryTypeColumn, "Auto Recover"));
            // With Auto Recover chosen, the time cell accepts a value, which lands on the
            // configuration and reads back as 10.
            Assert.True(overcurrent.SetValue(ColumnManager.OvercurrentRecoveryTimeColumn, 10));
            Assert.Equal(ChannelFault.DigitalOvercurrentRecoveryType.AutoRecover, configuration.OverCurrentRecover);
            Assert.Equal(10, configuration.OverCurrentRecoverTime);
            Assert.Equal(10, overcurrent.GetValue(ColumnManager.OvercurrentRecoveryTimeColumn));
            Assert.True(overcurrent.SetValue(ColumnManager.OvercurrentRecoveryTypeColumn, ChannelFault.DigitalOvercurrentRecoveryType.NoRecover));
            Assert.Equal(ChannelFault.DigitalOvercurrentRecoveryType.NoRecover, configuration.OverCurrentRecover);
            // Choosing Fail Safe as the recovery type sets the overcurrent fault's own FailSafe
            // flag, found through the channel's fault list.
            Assert.True(overcurrent.SetValue(ColumnManager.OvercurrentRecoveryTypeColumn, "Fail Safe"));
            Assert.True(do0.ChannelFaults.Single(f => f.RowContent == overcurrent).FailSafe);
        }

        [Fact]
        public void FailSafeFlagsOfOtherFaultsLiveOnTheirConfigurationAndAWarningShowsOnlyItsNameAndKeepsIt()
        {
            var definition = NewDocument();
            var di0 = Channel(definition, "DI0");
            Choose(di0, "Dual Input with Test Pulse");
            var digital = (DigitalChannelConfiguration)di0.ActiveConfiguration;
            // Test pulse and discrepancy fail-safe flags are also kept on the digital
            // configuration.
            Assert.True(FaultRow(di0, "TestPulseFault").SetValue(ColumnManager.FailSafeColumn, true));
            Assert.True(FaultRow(di0, "DiscrepancyFault").SetValue(ColumnManager.FailSafeColumn, true));
            Assert.True(digital.TestPulseFailSafe);
            Assert.True(digital.DiscrepancyFailSafe);

            var ai0 = Channel(definition, "AI0");
            Choose(ai0, "Triple (2oo3)");
            var analog = (AnalogChannelConfiguration)ai0.ActiveConfiguration;
            // For an analog configuration, overcurrent has a plain fail-safe cell, unlike the
            // digital one.
            Assert.True(FaultRow(ai0, "OvercurrentFault").SetValue(ColumnManager.FailSafeColumn, true));
            Assert.True(analog.OverCurrentFailSafe);
            // Setting the overcurrent flag leaves the discrepancy flag untouched.
            Assert.False(analog.DiscrepancyFailSafe);
            var warning = FaultRow(ai0, "DiscrepancyWarning");
            // The warning row groups with the faults even though it is a warning.
            Assert.Equal(ChannelType.FaultOrWarning, warning.GetValue(ColumnManager.ChannelTypeColumn));
            // Every fault column after the first, the name, is blank on a warning row.
            Assert.All(ColumnManager.OrderedFaultConfigurationColumns.Skip(1), col => Assert.Null(warning.GetValue(col)));
            var table = Table(definition);
            // An empty result means the table refused the rename, so the warning keeps its
            // generated name.
            Assert.Empty(table.SetValue(RowOf(table, ai0.ChannelFaultsAndWarnings.Single(w => w.RowContent == warning)), ColumnManager.NameColumn, "LevelWarn"));
        }

        [Fact]
        public void VariablesAreAddedAndRemovedThroughTheTable()
        {
            var definition = NewDocument();
            var table = Table(definition);
            table.AddVariable();
            table.AddVariable();
            table.AddVariable();
            // Variables added through the table are numbered from zero in the order they were
            // added.
            Assert.Equal(new[] { "Var0", "Var1", "Var2" }, Group(table, ChannelType.Variable));

            var var1 = definition.Configuration.VariableChannels.Single(v => v.Name == "Var1");
            // Only the variable row is removed; the DI0 row passed with it is ignored and DI0
            // stays in its group.
            table.RemoveVariables(new[] { var1.RowContent, Channel(definition, "DI0").RowContent });

            Assert.Equal(new[] { "Var0", "Var2" }, Group(table, ChannelType.Variable));
            Assert.Contains("DI0", Group(table, ChannelType.DigitalInput));
        }

        [Fact]
        public void AVariableTakesTheLowestFreeNumberUpToTheModulesNumberOfVariables()
        {
            var definition = NewDocument();
            var model = definition.Configuration;
            var table = Table(definition);
            model.AddVariable();
            model.AddVariable();
            // Removing variable 0 leaves number 0 free while variable 1 remains.
            model.RemoveVariables(model.VariableChannels.Where(v => v.VariableNumber == 0));

            // The new variable takes 0, the lowest free number, but goes at the end of the list,
            // hence the order 1 then 0.
            table.AddVariable();
            Assert.Equal(new[] { 1, 0 }, model.VariableChannels.Select(v => v.VariableNumber));
            // Thirty more adds exceed the NI9351 variable limit, so the extra ones must be turned
            // away.
            for (int i = 0; i < 30; i++)
            {
                table.AddVariable();
            }

            Assert.Equal(ModuleCapabilities.Modules[SafetyModuleType.NI9351].NumberOfVariables, model.VariableChannels.Count());
            // At the limit AddVariable returns false instead of adding.
            Assert.False(model.AddVariable());
            // The variable added last is expected to carry RsiName Var23.
            Assert.Equal("Var23", model.VariableChannels.Last().RsiName);
        }

        [Fact]
        public void RenamingASignalChecksTheNameThenRenamesItInTheStateMachines()
        {
            var definition = NewDocument();
            var table = Table(definition);
            table.AddVariable();
            var variable = definition.Configuration.VariableChannels.Single();
            var state = State.Create(ElementCreateInfo.ForNew);
            definition.RootDiagram.AddComponent(state);
            // A state referring to the variable by name lets the test see a rename reach the state
            // machine.
            state.SignalValues = "Var0 = True";

            // The name is trimmed before it is stored, while RsiName keeps the generated Var0; a
            // non-empty result means the rename went through.
            Assert.NotEmpty(table.SetValue(RowOf(table, variable), ColumnManager.NameColumn, "  Motor "));
            Assert.Equal("Motor", variable.Name);
            Assert.Equal("Var0", variable.RsiName);
            // The rename rewrites the variable's name inside the state's signal values.
            Assert.Equal("Motor = True", state.SignalValues);

            // Refused names start with a digit, contain a space, are blank, or already belong to
            // another channel.
            foreach (var refused in new[] { "9Motor", "Motor On", " ", "DI3", "UserLED0" })
            {
                Assert.Empty(table.SetValue(RowOf(table, variable), ColumnManager.NameColumn, refused));
                Assert.Equal("Motor", variable.Name);
                // A refused rename changes neither the variable nor the state text.
                Assert.Equal("Motor = True", state.SignalValues);
            }
        }

        [Fact]
        public void AVariablesDefaultValueIsChosenAsText()
        {
            var definition = NewDocument();
            definition.Configuration.AddVariable();
            var variable = definition.Configuration.VariableChannels.Single();
            var row = variable.RowContent;

            // The default value is chosen from text, like the other enum cells, and the enum value
            // is accepted as well.
            Assert.Equal(new[] { "False", "True" }, row.AvailableValues(ColumnManager.VariableDefaultValueColumn));
            Assert.True(row.SetValue(ColumnManager.VariableDefaultValueColumn, "True"));
            Assert.Equal(VariableChannel.VariableDefaultValue.True, variable.DefaultValue);
            Assert.Equal("True", row.GetValue(ColumnManager.VariableDefaultValueColumn));
            Assert.True(row.SetValue(ColumnManager.VariableDefaultValueColumn, VariableChannel.VariableDefaultValue.False));
            Assert.Equal(VariableChannel.VariableDefaultValue.False, variable.DefaultValue);
            // RsiName is generated and can't be edited.
            Assert.False(row.IsEditable(ColumnManager.RsiNameColumn));
        }

        [Fact]
        public void TheTableGroupsRowsByChannelTypeWithEachGroupsColumns()
        {
            var definition = NewDocument();
            var table = Table(definition);
            table.AddVariable();
            // Test Pulse on DI0 adds two fault rows, which fill the Faults group.
            table.SetValue(RowOf(table, Channel(definition, "DI0")), ColumnManager.IOConfigColumn, "Test Pulse");

            // Groups come in a fixed order, and groups with no rows would be missing from this
            // list.
            Assert.Equal(new[] { "Digital Inputs", "Digital Outputs", "Analog Inputs", "Variables", "Faults" }, table.GroupDescriptions.Select(g => g.Name));
            Assert.Equal(new[] { "DI0", "DI1", "DI2", "DI3" }, Group(table, ChannelType.DigitalInput));
            Assert.Equal(new[] { "DO0", "DO1", "DO2", "DO3", "UserLED0" }, Group(table, ChannelType.DigitalOutput));
            Assert.Equal(new[] { "AI0", "AI1", "AI2", "AI3" }, Group(table, ChannelType.Analog));
            Assert.Equal(new[] { "Var0" }, Group(table, ChannelType.Variable));
            // Fault rows follow the order in which the channel lists its faults.
            Assert.Equal(new[] { "DI0.OvercurrentFault", "DI0.TestPulseFault" }, Group(table, ChannelType.FaultOrWarning));

            // The table's columns are exactly ColumnManager's configuration columns, in the same
            // order.
            Assert.Equal(ColumnManager.AllConfigurationColumns.Cast<IDataColumn>(), table.AllColumns.Select(d => d.Column));
            // One entry per group, in group order, giving the names that group's column filter
            // lets through.
            var columns = new[]
            {
                "Hardware_Name Name Configuration True_Value Debounce_Filter Load Test_Pulse_Width Test_Pulse_Period Digital_Discrapency_Time Complementary",
                "Hardware_Name Name Configuration Digital_Output_Default_Value Flash_Period Load Debounce_Filter Readback_Delay Test_Pulse_Width Test_Pulse_Period",
                "Hardware_Name Name Configuration LowLowThreshold LowLowThreshold_2 HighThreshold_3 HighThreshold_4 Hysteresis Analog_Discrapency_Time Discrepancy_Current",
                "Rsi_Name Name Variable_Default_Value",
                "Name Fault_Failsafe Overcurrent_Recovery_Type Overcurrent_Recovery_Time",
            };
            // Zip stops at the shorter list, so the group count is pinned by the names check
            // above.
            foreach (var (group, expected) in table.GroupDescriptions.Zip(columns))
            {
                var shown = table.AllColumns.Select(d => d.Column).Where(c => group.ColumnFilter(c)).Select(c => c.Name.LocalName);
                Assert.Equal(Words(expected).OrderBy(n => n, StringComparer.Ordinal), shown.OrderBy(n => n, StringComparer.Ordinal));
            }
        }

        [Fact]
        public void AConfigurationChangeSwapsTheFaultRowsAndUndoSwapsThemBack()
        {
            var definition = NewDocument();
            var table = Table(definition);
            var di0 = Channel(definition, "DI0");
            var dualWithTestPulse = new[] { "DI0.DiscrepancyFault", "DI0.OvercurrentFault", "DI0.TestPulseFault" };
            // The change goes through the table so it is recorded and can be undone.
            table.SetValue(RowOf(table, di0), ColumnManager.IOConfigColumn, "Dual Input with Test Pulse");
            Assert.Equal(dualWithTestPulse, Group(table, ChannelType.FaultOrWarning));

            // Basic Input has no faults, so the Faults group disappears.
            table.SetValue(RowOf(table, di0), ColumnManager.IOConfigColumn, "Basic Input");
            Assert.Empty(Group(table, ChannelType.FaultOrWarning));

            // One undo brings back the whole earlier state: the configuration, the DO1 reservation
            // and the three fault rows.
            Undo(definition);
            Assert.Equal("Dual Input with Test Pulse", di0.ActiveConfiguration.ToString());
            Assert.Same(di0, Channel(definition, "DO1").ReservedBy);
            Assert.Equal(dualWithTestPulse, Group(table, ChannelType.FaultOrWarning));

            // The next undo reverts the first change, leaving DI0 Unused with DO1 free and no
            // fault rows.
            Undo(definition);
            Assert.IsType<UnusedConfiguration>(di0.ActiveConfiguration);
            Assert.Null(Channel(definition, "DO1").ReservedBy);
            Assert.Empty(Group(table, ChannelType.FaultOrWarning));
        }

        [Fact]
        public void RowsFollowVariablesAddedAndRemovedAndTheirUndo()
        {
            var definition = NewDocument();
            var table = Table(definition);
            table.AddVariable();
            table.AddVariable();
            // Removes Var0, leaving Var1.
            table.RemoveVariables(new[] { definition.Configuration.VariableChannels.First().RowContent });
            Assert.Equal(new[] { "Var1" }, Group(table, ChannelType.Variable));

            // Undo restores Var0 at the end of the list, after Var1, rather than at its old place.
            Undo(definition);
            Assert.Equal(new[] { "Var1", "Var0" }, Group(table, ChannelType.Variable));
            // The next undo reverts adding Var1, leaving only Var0.
            Undo(definition);
            Assert.Equal(new[] { "Var0" }, Group(table, ChannelType.Variable));
        }

        [Fact]
        public void AModuleSwitchShowsTheOtherConfigurationsRowsWithItsFaultsAndWarnings()
        {
            var definition = NewDocument();
            var table = Table(definition);
            // Triple (2oo3) on AI0 brings an overcurrent fault, a discrepancy fault and a
            // discrepancy warning.
            table.SetValue(RowOf(table, Channel(definition, "AI0")), ColumnManager.IOConfigColumn, "Triple (2oo3)");

            // NI9350 has eight digital inputs and no analog inputs, so the analog group and its
            // fault rows vanish.
            definition.SetModuleType(SafetyModuleType.NI9350);
            Assert.Equal(8, Group(table, ChannelType.DigitalInput).Count());
            Assert.Empty(Group(table, ChannelType.Analog));
            Assert.Empty(Group(table, ChannelType.FaultOrWarning));

            // Switching back restores the NI9351 configuration as it was left, so AI0's triple
            // setup and its three fault rows are still there.
            definition.SetModuleType(SafetyModuleType.NI9351);
            Assert.Equal(new[] { "AI0", "AI1", "AI2", "AI3" }, Group(table, ChannelType.Analog));
            Assert.Equal(new[] { "AI0.OvercurrentFault", "AI0.DiscrepancyFault", "AI0.DiscrepancyWarning" }, Group(table, ChannelType.FaultOrWarning));
        }

        /// <summary>Every persisted property of the model, its channels and their active configurations, references by name.</summary>
        private static string Snapshot(FunctionalSafetyConfigurationModel model)
        {
            // The model, every channel, and for each I/O channel also its active configuration, in
            // channel order.
            var elements = new Element[] { model }.Concat(model.Channels.SelectMany(c => c is IOChannel io ? new Element[] { c, io.ActiveConfiguration } : new Element[] { c }));
            // Properties that hold another channel or configuration are written as its name, so
            // two separate object graphs from the same data produce the same text; other values
            // use invariant culture so decimals compare the same on any locale.
            return string.Join("\n", elements.Select(e => e.GetType().Name + ": " + string.Join(" ", PropertySymbol.GetSymbols(e.GetType()).Where(s => s.IsPersisted)
                .Select(s => s.Name + "=" + (e.GetPropertyValue(s) is FunctionalSafetyConfigurable c ? c.Name : Convert.ToString(e.GetPropertyValue(s), CultureInfo.InvariantCulture))))));
        }

        /// <summary>Every cell the table shows: each group's rows in the group's columns.</summary>
        private static string Cells(FiniteStateMachineDefinition definition)
        {
            // Regroups the definition's table so its groups exist before reading cells.
            var table = Table(definition);
            // One line per row, each cell separated by a bar, only for the columns the row's group
            // shows; null cells become empty text.
            return string.Join("\n", table.GroupDescriptions.SelectMany(g => g.RowRange.Indices.Select(i => string.Join("|",
                table.AllColumns.Select(d => d.Column).Where(c => g.ColumnFilter(c)).Select(c => table.Rows[i].GetValue(c))))));
        }

        [Fact]
        public void SaveAndLoadBringBackEveryChannelConfigurationAndReservation()
        {
            // The NI9350 configuration gets a choice before the switch, so the saved document
            // holds a configuration for both modules.
            var definition = NewDocument(SafetyModuleType.NI9350);
            Choose(Channel(definition, "DI0"), "Test Pulse");
            definition.SetModuleType(SafetyModuleType.NI9351);
            var di0 = (DigitalInputChannel)Channel(definition, "DI0");
            // DI0's dual test-pulse setup reserves DI1, DO0 and DO1, which must come back after
            // loading.
            Choose(di0, "Dual Input with Test Pulse");
            di0.TrueValue = false;
            di0.Complementary = true;
            di0.TestPulseWidth = 77;
            di0.TestPulsePeriod = 88;
            di0.DebounceFilter = 99;
            di0.Load = DigitalChannel.LoadOptions.Heavy;
            di0.DiscrepancyTime = 111;
            ((DigitalChannelConfiguration)di0.ActiveConfiguration).TestPulseFailSafe = true;
            ((DigitalChannelConfiguration)di0.ActiveConfiguration).DiscrepancyFailSafe = true;
            var do2 = (DigitalOutputChannel)Channel(definition, "DO2");
            Choose(do2, "External Readback");
            do2.DefaultValue = DigitalOutputChannel.DigitalOutputDefaultValue.Flash;
            do2.FlashPeriod = 222;
            do2.ReadbackDelay = 333;
            do2.Load = DigitalChannel.LoadOptions.Light;
            ((DigitalChannelConfiguration)do2.ActiveConfiguration).ReadbackFailSafe = true;
            ((DigitalChannelConfiguration)do2.ActiveConfiguration).OverCurrentRecover = ChannelFault.DigitalOvercurrentRecoveryType.AutoRecover;
            ((DigitalChannelConfiguration)do2.ActiveConfiguration).OverCurrentRecoverTime = 9;
            ((DigitalOutputChannel)Channel(definition, "DO3")).ReadbackDelay = 777;
            // DI3 is renamed, so after loading it is found as Start.
            Channel(definition, "DI3").Name = "Start";
            var ai0 = (AnalogChannel)Channel(definition, "AI0");
            Choose(ai0, "Triple (2oo3)");
            ai0.LowLowThreshold = 1.5;
            ai0.LowThreshold = 2.5;
            ai0.HighThreshold = 18.5;
            ai0.HighHighThreshold = 19.5;
            ai0.Hysteresis = 0.25;
            ai0.DiscrepancyCurrent = 0.5;
            ai0.DiscrepancyTime = 5000;
            ((AnalogChannelConfiguration)ai0.ActiveConfiguration).OverCurrentFailSafe = true;
            // Two variables, the second renamed Motor with a True default, so variable names and
            // defaults are checked too.
            definition.Configuration.AddVariable();
            definition.Configuration.AddVariable();
            definition.Configuration.VariableChannels.Last().Name = "Motor";
            definition.Configuration.VariableChannels.Last().DefaultValue = VariableChannel.VariableDefaultValue.True;
            // Saves into a fresh temporary directory so no earlier file can be read back by
            // mistake.
            var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "Configured.fsp");

            // Save and load go through the same host that created the document.
            Host.Save(definition, path);
            var loaded = (FiniteStateMachineDefinition)Host.Load(path);

            Assert.Equal(SafetyModuleType.NI9351, loaded.Configuration.ModuleType);
            // Every persisted property must survive, including values on channels whose
            // configuration is Unused, such as DO3's readback delay.
            Assert.Equal(Snapshot(definition.Configuration), Snapshot(loaded.Configuration));
            // The table built from the loaded document must show the same cells in the same
            // groups.
            Assert.Equal(Cells(definition), Cells(loaded));
            var loadedDi0 = Channel(loaded, "DI0");
            // Reservations must point at the loaded DI0 object, not only carry its name.
            Assert.Same(loadedDi0, Channel(loaded, "DO1").ReservedBy);
            Assert.Equal(Offered(definition, "DI0"), Offered(loaded, "DI0"));
            // Releasing DI0 after loading frees all three partners, so loaded reservations behave
            // like ones made in the session.
            Assert.True(Choose(loadedDi0, "Unused"));
            Assert.All(new[] { "DI1", "DO0", "DO1" }, name => Assert.IsType<UnusedConfiguration>(Channel(loaded, name).ActiveConfiguration));
        }
    }
}
