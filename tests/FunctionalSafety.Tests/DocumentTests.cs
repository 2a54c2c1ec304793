/*
 * Exercises the state-machine document model through a PluginHost. Each test makes a fresh
 * FiniteStateMachineDefinition with NewDocument, then edits its diagrams, states and safety-module
 * configuration and checks what the model keeps, trims or refuses. Round-trip tests save and load
 * through files placed in a private temp folder by TempFile. OldDocument and LoadText hand-build
 * files that declare an older namespace version, so the load-time upgrades of old attributes and
 * elements can be checked. The last test drives Program.Main with the 'new' verb and checks its
 * exit codes. xUnit builds a new class instance for each test, so the _host field is never shared
 * between tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using FunctionalSafety.Host;
using NationalInstruments.CompactRio.FunctionalSafety.Common;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations;
using NationalInstruments.CompactRio.FunctionalSafety.Resources;
using NationalInstruments.Core;
using NationalInstruments.SourceModel;
using Xunit;
using static NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations.Faults.ChannelFault;

namespace FunctionalSafety.Tests
{
    /// <summary>Documents: create, module switch, state machine diagrams, states, save and load, old files.</summary>
    public class DocumentTests
    {
        /// <summary>
        /// Written by OldDocument both into the ParsableNamespace declaration and as the default
        /// namespace of the definition element.
        /// </summary>
        private const string Ns = FunctionalSafetyNamespaceSchema.ParsableNamespaceName;
        /// <summary>
        /// CreateDocument, Save and Load in every helper go through this one host.
        /// </summary>
        private readonly PluginHost _host = new PluginHost();

        /// <summary>
        /// The tests rely on CreateDocument returning a FiniteStateMachineDefinition; otherwise the
        /// cast throws InvalidCastException.
        /// </summary>
        private FiniteStateMachineDefinition NewDocument() => (FiniteStateMachineDefinition)_host.CreateDocument();

        /// <summary>
        /// Name and signal values are set before AddChild, so their setters trim and validate while
        /// the state is still detached. Whether the state becomes initial is settled when the
        /// diagram receives it. signalValues defaults to empty.
        /// </summary>
        private static State AddState(Diagram diagram, string name, string signalValues = "")
        {
            var state = State.Create(ElementCreateInfo.ForNew);
            state.Name = name;
            state.SignalValues = signalValues;
            diagram.AddChild(state);
            return state;
        }

        /// <summary>
        /// Each call creates a new folder named with a Guid in "N" format (32 hex digits, no
        /// dashes), so tests never collide on file names.
        /// </summary>
        private static string TempFile(string name)
        {
            var directory = Path.Combine(Path.GetTempPath(), "fsp-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            return Path.Combine(directory, name);
        }

        [Fact]
        public void NewDocumentHasTheNI9350ConfigurationAndDiagramOneInUse()
        {
            // This second document exists only so the two DocumentGUIDs can be compared; separate
            // creations must give distinct GUIDs.
            var other = NewDocument();
            var document = NewDocument();

            Assert.Equal(SafetyModuleType.NI9350, document.Configuration.ModuleType);
            Assert.Single(document.Components.OfType<FunctionalSafetyConfigurationModel>());
            // Enumerable.Range(1, 8) yields 1 to 8, so the names run from the localized default
            // plus " 1" up to plus " 8", and only the first diagram is in use.
            Assert.Equal(Enumerable.Range(1, 8).Select(i => LocalizedStrings.StateMachineDefaultName + " " + i), document.RootDiagrams.Select(d => d.Name));
            Assert.Equal(new[] { true, false, false, false, false, false, false, false }, document.RootDiagrams.Select(d => d.InUse));
            Assert.NotEqual(Guid.Empty, document.DocumentGUID);
            Assert.NotEqual(other.DocumentGUID, document.DocumentGUID);
            // Asserted defaults for a new document: build 0, auto-start on, fault latch time 61.
            Assert.Equal(0, document.BuildNumber);
            Assert.True(document.AutoStart);
            Assert.Equal(61, document.FaultLatchTime);
        }

        [Fact]
        public void SwitchingModulesKeepsAConfigurationForEachModuleType()
        {
            var document = NewDocument();
            // The reference is kept so the test can later check object identity, not just equal
            // content.
            var ni9350 = document.Configuration;
            ni9350.DigitalOutputChannels.First().Name = "Pump";

            // After the switch there is still exactly one FunctionalSafetyConfigurationModel among
            // Components, so the active configuration is swapped rather than a second one added.
            // NI9351 allows 4 state machines.
            document.SetModuleType(SafetyModuleType.NI9351);
            Assert.Equal(SafetyModuleType.NI9351, document.Configuration.ModuleType);
            Assert.Equal(4, document.MaxStateMachines);
            Assert.Single(document.Components.OfType<FunctionalSafetyConfigurationModel>());

            // Switching back returns the very same object with 'Pump' intact, so the configuration
            // of each module type is kept rather than rebuilt.
            document.SetModuleType(SafetyModuleType.NI9350);
            Assert.Same(ni9350, document.Configuration);
            Assert.Equal("Pump", document.Configuration.DigitalOutputChannels.First().Name);
        }

        [Fact]
        public void DiagramNameIsTrimmedAndRefusedWhenInvalidOrHeldByADiagramInUse()
        {
            var diagrams = NewDocument().RootDiagrams.ToList();

            // Outer blanks are trimmed: "  Main loop " is stored as "Main loop".
            diagrams[0].Name = "  Main loop ";
            Assert.Equal("Main loop", diagrams[0].Name);
            // A leading digit, a hyphen or blanks only are refused. The setter leaves the old name
            // in place instead of throwing.
            foreach (var invalid in new[] { "2nd loop", "a-b", "   " })
            {
                diagrams[0].Name = invalid;
                Assert.Equal("Main loop", diagrams[0].Name);
            }

            // Diagram 2 may not take a name held by diagram 1, which is in use, so it keeps its
            // default. Diagram 1 may take diagram 3's default name because diagram 3 is not in
            // use.
            diagrams[1].Name = "Main loop";
            Assert.Equal(LocalizedStrings.StateMachineDefaultName + " 2", diagrams[1].Name);
            diagrams[0].Name = LocalizedStrings.StateMachineDefaultName + " 3";
            Assert.Equal(LocalizedStrings.StateMachineDefaultName + " 3", diagrams[0].Name);
        }

        [Fact]
        public void DiagramSignalValuesListWrittenOutputsByChannelNumberThenVariablesByName()
        {
            var document = NewDocument();
            var configuration = document.Configuration;
            // Two variables are added and renamed so that creation order (Zeta first) differs from
            // name order.
            configuration.AddVariable();
            configuration.AddVariable();
            configuration.VariableChannels.First().Name = "Zeta";
            configuration.VariableChannels.Last().Name = "Alpha";
            // Only DO3's default changes. The diagram summary below shows each signal's default
            // value, not the values the states write.
            configuration.DigitalOutputChannels.Single(c => c.ChannelNumber == 3).DefaultValue = DigitalOutputChannel.DigitalOutputDefaultValue.True;
            var diagram = document.RootDiagramsInUse.Single();

            // Names match without regard to case or spacing ("alpha=1", "do1 = 1"), and unknown
            // names and lines without an assignment are dropped. Trace: A writes Zeta and DO3, and
            // B writes Alpha, DO1 and DO3. The union lists DO1 and DO3 by channel number, then
            // Alpha and Zeta by name, each in its canonical spelling with its default.
            AddState(diagram, "A", "Zeta = 1\nDO3 = 1\nunknown = 1");
            AddState(diagram, "B", "alpha=1\ndo1 = 1\nDO3=0\nnot a signal");

            Assert.Equal("DO1 = False\nDO3 = True\nAlpha = False\nZeta = False", diagram.SignalValues);
        }

        [Fact]
        public void StateOnADiagramHasItsTerminalsAndIsInitialOnlyWhenTheDiagramHasNone()
        {
            var diagrams = NewDocument().RootDiagrams.ToList();
            var idle = AddState(diagrams[0], "Idle");
            var run = AddState(diagrams[0], "Run");

            // Each state gets six output terminals, o1 to o6, and six input terminals, i1 to i6.
            Assert.Equal(new[] { "o1", "o2", "o3", "o4", "o5", "o6" }, idle.OutputTerminals.Select(t => t.TerminalIdentifier));
            Assert.Equal(new[] { "i1", "i2", "i3", "i4", "i5", "i6" }, idle.InputTerminals.Select(t => t.TerminalIdentifier));
            // Hotspots are fixed per terminal: o2 sits at (60, 100) and i5 at (0, 33).
            Assert.Equal(new SMPoint(60, 100), idle.Terminals.Single(t => t.TerminalIdentifier == "o2").Hotspot);
            Assert.Equal(new SMPoint(0, 33), idle.Terminals.Single(t => t.TerminalIdentifier == "i5").Hotspot);

            // Only the first state added to a diagram with no initial state becomes initial.
            Assert.True(idle.IsInitial);
            Assert.False(run.IsInitial);
            // HasInitialState(x) reports whether the diagram has an initial state other than x. It
            // is true when asked about Run, because Idle is initial, and false when asked about
            // Idle itself.
            Assert.True(diagrams[0].HasInitialState(run));
            Assert.False(diagrams[0].HasInitialState(idle));

            // Diagram 2 has no states, so Run becomes its initial state on arrival.
            run.ReparentUnder(diagrams[1]);
            Assert.True(run.IsInitial);

            // After RemoveInitialState, HasInitialState(null) is false, so passing null excludes
            // nothing and shows there is no initial state left.
            diagrams[0].RemoveInitialState();
            Assert.False(idle.IsInitial);
            Assert.False(diagrams[0].HasInitialState(null));
        }

        [Fact]
        public void StateNameIsTrimmedAndCheckedAndSignalValuesLoseLeadingBlanks()
        {
            var diagram = NewDocument().RootDiagramsInUse.Single();
            // "  Wait 2 " is trimmed, and a digit is allowed after the first character.
            var state = AddState(diagram, "  Wait 2 ");
            Assert.Equal("Wait 2", state.Name);
            // A leading digit, '+' or a blank-only name is ignored, as with diagram names.
            foreach (var invalid in new[] { "9lives", "a+b", " " })
            {
                state.Name = invalid;
                Assert.Equal("Wait 2", state.Name);
            }

            var changed = new List<string>();
            // The handler listens on the diagram, not the state: changing a state's signal values
            // must raise the diagram's SignalValuesProperty change.
            diagram.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            // The leading newline and blanks go, but the trailing newline stays: "\n  DO0 = 1\n"
            // becomes "DO0 = 1\n".
            state.SignalValues = "\n  DO0 = 1\n";
            Assert.Equal("DO0 = 1\n", state.SignalValues);
            Assert.Contains(FiniteStateMachineRootDiagram.SignalValuesProperty, changed);
        }

        [Fact]
        public void SavedDocumentLoadsWithItsDiagramsStatesPropertiesAndConfiguration()
        {
            var document = NewDocument();
            // Every document property is moved off its default (auto-start false, latch time 120,
            // build 1, module NI9351), so the round trip cannot pass by falling back to defaults.
            document.AutoStart = false;
            document.FaultLatchTime = 120;
            document.IncrementBuildNumber();
            document.SetModuleType(SafetyModuleType.NI9351);
            document.Configuration.DigitalOutputChannels.First().Name = "Pump";
            var diagrams = document.RootDiagrams.ToList();
            diagrams[0].Name = "Main";
            diagrams[0].SignalsCollapsed = true;
            // Diagram 3 is put in use so that the states of a second diagram are saved as well.
            diagrams[2].InUse = true;
            var idle = AddState(diagrams[0], "Idle", "Pump = 1");
            var run = AddState(diagrams[0], "Run");
            run.Bounds = new SMRect(200, 50, 180, 120);
            // The initial flag moves from Idle, the first state added, to Run, so the check covers
            // the stored flag rather than the first-state rule.
            idle.IsInitial = false;
            run.IsInitial = true;
            AddState(diagrams[2], "Other");
            var path = TempFile("Saved.fsp");

            _host.Save(document, path);
            var loaded = (FiniteStateMachineDefinition)_host.Load(path);

            // Diagram tuples, then the states flattened across diagrams, are compared in order, so
            // diagram order and child order must both survive.
            Assert.Equal(document.RootDiagrams.Select(d => (d.Name, d.InUse, d.SignalsCollapsed)), loaded.RootDiagrams.Select(d => (d.Name, d.InUse, d.SignalsCollapsed)));
            Assert.Equal(
                document.RootDiagrams.SelectMany(d => d.Children.OfType<State>()).Select(s => (s.Name, s.IsInitial, s.SignalValues, s.Bounds)),
                loaded.RootDiagrams.SelectMany(d => d.Children.OfType<State>()).Select(s => (s.Name, s.IsInitial, s.SignalValues, s.Bounds)));
            // The GUID must survive the save. 120L makes the tuple element a long to match
            // FaultLatchTime.
            Assert.Equal((document.DocumentGUID, 1, false, 120L), (loaded.DocumentGUID, loaded.BuildNumber, loaded.AutoStart, loaded.FaultLatchTime));
            Assert.Single(loaded.Components.OfType<FunctionalSafetyConfigurationModel>());
            Assert.Equal(SafetyModuleType.NI9351, loaded.Configuration.ModuleType);
            Assert.Equal("Pump", loaded.Configuration.DigitalOutputChannels.First().Name);

            // The loaded document must still be able to switch to a module type other than the one
            // it was saved with.
            loaded.SetModuleType(SafetyModuleType.NI9350);
            Assert.Equal(SafetyModuleType.NI9350, loaded.Configuration.ModuleType);
        }

        /// <summary>
        /// Declares the given version in ParsableNamespace, so the loader treats the content as
        /// written by that version. The content is placed unescaped inside a
        /// FiniteStateMachineDefinition element, so it must be a valid XML fragment.
        /// </summary>
        private string OldDocument(string version, string content) =>
            "<SourceFile xmlns='http://www.ni.com/PlatformFramework'><SourceModelFeatureSet>" +
            "<ParsableNamespace Name='" + Ns + "' Version='" + version + "' /></SourceModelFeatureSet>" +
            "<FiniteStateMachineDefinition Id='1' xmlns='" + Ns + "'>" + content + "</FiniteStateMachineDefinition></SourceFile>";

        /// <summary>
        /// Writes the text to a fresh temp file and loads it through the same host.
        /// </summary>
        private FiniteStateMachineDefinition LoadText(string text)
        {
            var path = TempFile("Old.fsp");
            File.WriteAllText(path, text);
            return (FiniteStateMachineDefinition)_host.Load(path);
        }

        [Fact]
        public void OldOverCurrentFailSafeBecomesOverCurrentRecoverOnLoad()
        {
            // One digital output whose basic configuration carries the old OverCurrentFailSafe
            // attribute.
            const string configuration =
                "<FunctionalSafetyConfigurationModel moduleType='0'><DigitalOutputChannel Name='DO0' ChannelType='1' ChannelNumber='0'>" +
                "<BasicDigitalOutputConfiguration OverCurrentFailSafe='true' /></DigitalOutputChannel></FunctionalSafetyConfigurationModel>";
            // Loads the same XML under a chosen version and returns that output's
            // OverCurrentRecover.
            DigitalOvercurrentRecoveryType Recover(string version) =>
                ((DigitalChannelConfiguration)LoadText(OldDocument(version, configuration)).Configuration.DigitalOutputChannels.Single().ActiveConfiguration).OverCurrentRecover;

            // Under the old version the attribute is upgraded to FailSafe. Under the current
            // version it is not translated, so the value stays NoRecover.
            Assert.Equal(DigitalOvercurrentRecoveryType.FailSafe, Recover("4.9.1f0"));
            Assert.Equal(DigitalOvercurrentRecoveryType.NoRecover, Recover(FunctionalSafetyNamespaceSchema.CurrentVersion));
        }

        [Fact]
        public void OldWireCommentBecomesATransitionConditionOnLoad()
        {
            // An old-version transition holding a WireComment in the framework namespace.
            var loaded = LoadText(OldDocument("4.9.1f0",
                "<FiniteStateMachineRootDiagram Name='Main' InUse='true'><Transition Id='5'>" +
                "<WireComment Text='DI0 == 1' AttachedTo='5' xmlns='http://www.ni.com/PlatformFramework' /></Transition></FiniteStateMachineRootDiagram>"));

            // On load the comment becomes the only TransitionCondition, keeps its text, and is the
            // same object as the transition's Comment.
            var condition = loaded.GetDescendantsBreadthFirst().OfType<TransitionCondition>().Single();
            Assert.Equal("DI0 == 1", condition.Text);
            Assert.Same(condition, loaded.GetDescendantsBreadthFirst().OfType<Transition>().Single().Comment);
        }

        [Fact]
        public async Task NewVerbWritesADocumentThatLoadsAgainAndRefusesBadArguments()
        {
            var path = TempFile("Demo.fsp");
            // Exit code 0, and the written file loads with the module given as "9351".
            Assert.Equal(0, await Program.Main(new[] { "new", path, "9351" }));
            Assert.Equal(SafetyModuleType.NI9351, ((FiniteStateMachineDefinition)_host.Load(path)).Configuration.ModuleType);

            var refused = TempFile("Refused.fsp");
            // An unknown module number, or no path at all, returns 2 and writes no file.
            Assert.Equal(2, await Program.Main(new[] { "new", refused, "9352" }));
            Assert.Equal(2, await Program.Main(new[] { "new" }));
            Assert.False(File.Exists(refused));

            var noFolder = Path.Combine(Path.GetDirectoryName(refused), "nodir");
            // A path inside a missing folder returns 1, and the folder is not created.
            Assert.Equal(1, await Program.Main(new[] { "new", Path.Combine(noFolder, "X.fsp") }));
            Assert.False(Directory.Exists(noFolder));
        }
    }
}
