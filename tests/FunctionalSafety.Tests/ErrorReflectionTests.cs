/*
 * Checks how errors from the native compiler's JSON report are mapped back onto source-model
 * elements. SmeeTestDocument builds a small document open in its own temp folder. WriteErrorFile
 * writes a report in the compiler's form. ReflectAsync builds the document's DFIR, runs
 * SmeeCompilerErrorReflectionTransform over the report and returns what the reflector attaches to
 * elements. The tests assert which element each code and location lands on, plus severity,
 * attributes, message text, and the single fallback message when no location matches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FunctionalSafety.Host;
using NationalInstruments.CompactRio.FunctionalSafety.Common;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Compiler;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Compiler.Transforms;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Compiler.Transforms.ErrorReflection;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel;
using NationalInstruments.Compiler;
using NationalInstruments.Linking;
using NationalInstruments.SourceModel;
using Xunit;

namespace FunctionalSafety.Tests
{
    /// <summary>
    /// A document opened in a fresh temp directory: machine 1 with states A (initial) and B, a transition
    /// A -> B with condition "go", and a compound state C holding D.
    /// </summary>
    internal sealed class SmeeTestDocument
    {
        public SmeeTestDocument(SafetyModuleType moduleType = SafetyModuleType.NI9351)
        {
            // A separate folder per document keeps P.fsp and the compile outputs of different
            // tests apart.
            Directory = Path.Combine(Path.GetTempPath(), "fs-smee-" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(Directory);
            Definition = (FiniteStateMachineDefinition)Host.CreateDocument();
            Definition.SetModuleType(moduleType);
            // The document is opened as P.fsp inside the folder; CompileAsync later writes outputs
            // with base name "P" into the same folder.
            Host.Open(Definition, Path.Combine(Directory, "P.fsp"));
            Machine = Definition.RootDiagramsInUse.First();
            A = StateMachineSketch.AddState(Machine, "A");
            B = StateMachineSketch.AddState(Machine, "B");
            // C is created on its own and added to the machine before it is named. D lives in C's
            // nested diagram, so errors reach D only through a nested location.
            C = CompoundState.Create(ElementCreateInfo.ForNew);
            Machine.AddContent(C);
            C.Name = "C";
            D = StateMachineSketch.AddState(C.NestedDiagram, "D");
            // The wiring behavior creates the wire, which is added to the machine and then
            // connected from A's first output terminal to B's first input terminal, making it A ->
            // B.
            Transition = Definition.WiringBehavior.CreateWire();
            Machine.AddContent(Transition);
            Transition.ConnectTerminal(A.OutputTerminals.First());
            Transition.ConnectTerminal(B.InputTerminals.First());
            // The condition is attached to the first segment. An error located at A whose
            // expression is "go" lands on this wire.
            Transition.CreateComment<TransitionCondition>(Transition.Segments.First(), default).Text = "go";
        }

        public PluginHost Host { get; } = new PluginHost();

        public string Directory { get; }

        public FiniteStateMachineDefinition Definition { get; }

        public FiniteStateMachineRootDiagram Machine { get; }

        public State A { get; }

        public State B { get; }

        public CompoundState C { get; }

        public State D { get; }

        public Wire Transition { get; }

        /// <summary>
        /// Compiles through the host into Directory with base name "P".
        /// </summary>
        public Task<CompileOutcome> CompileAsync() => Host.CompileAsync(Definition, Directory, "P");

        /// <summary>
        /// Builds the document's DFIR as its compiler service does (the MOC plug-in and its transforms), runs
        /// SmeeCompilerErrorReflectionTransform on it with <paramref name="errorFile"/>, and reflects the messages
        /// onto the source model.
        /// </summary>
        public async Task<IReadOnlyList<SemanticMessage>> ReflectAsync(string errorFile)
        {
            // Takes the first compiler service offered through the document's envoy.
            var compilerService = Definition.ReferencingEnvoy.QueryService<CompilerService>().First();
            // One token is shared by the generated transforms and the reflection transform.
            var token = new CompileCancellationToken();
            // Captured from the PrebuildTransform callback while the DFIR is generated, and used
            // after the transforms to move DFIR messages onto the source model.
            MocReflector reflector = null;
            var name = Definition.ReferencingEnvoy.CreateExtendedQualifiedName();
            // A default build spec for the target's compiler, with an empty symbol table.
            var buildSpec = Host.Target.QueryService<ITargetCompilerServices>().First().Compiler.CreateDefaultBuildSpec(name, new SymbolTable(new Symbol[0]));
            var manager = new FiniteStateMachineMocPlugin(Host.Host, compilerService).GenerateMocTransformManagerAndSourceDfir(new DfirCreationArguments
            {
                SourceModel = Definition,
                SpecAndQName = new SpecAndQName(buildSpec, name),
                CompileCancellationToken = token,
                ReflectionCancellationToken = new ReflectionCancellationToken(),
                BuildSpecSource = Definition.ReferencingEnvoy,
                PrebuildTransform = (root, r, plugin) => reflector = r,
            });
            // The generated transforms run first, then the error file is read into the transformed
            // DFIR, then the reflector copies messages onto source elements. Messages added by the
            // error transform reach ReflectedMessages only in this order.
            await manager.ExecuteTransformsAsync(token);
            await new SmeeCompilerErrorReflectionTransform(errorFile).ExecuteAsync(manager.SourceDfir, token);
            reflector.ReflectMessages(manager.SourceDfir);
            return reflector.ReflectedMessages;
        }

        /// <summary>Writes an error file of the native compiler's form; each error is (number, location, expression or null).</summary>
        public string WriteErrorFile(params (int Number, string Location, string Expression)[] errors)
        {
            // The file name is fixed, so a second call in the same document overwrites the first.
            var path = Path.Combine(Directory, "test_errors.json");
            // Built by concatenation without escaping, so locations and expressions must hold no
            // quotes or backslashes. Each error gets ErrorText "t" and a Parameters array that is
            // empty when Expression is null, or otherwise holds one "Expression:" parameter. For
            // example (-277, "/State Machine 1/A", null) gives an entry with ErrorNumber -277 and
            // Parameters [].
            File.WriteAllText(path, "{\"Error\":[" + string.Join(",", errors.Select(e =>
                "{\"ErrorNumber\":" + e.Number + ",\"ErrorText\":\"t\",\"Location\":\"" + e.Location + "\",\"Parameters\":[" +
                (e.Expression == null ? string.Empty : "{\"ParameterNumber\":1,\"ParameterText\":\"Expression:\",\"Text\":\"" + e.Expression + "\"}") + "]}")) + "]}");
            return path;
        }

    }

    public class ErrorReflectionTests
    {
        /// <summary>
        /// Fails unless exactly one message has the descriptor, then returns it.
        /// </summary>
        private static SemanticMessage Single(IEnumerable<SemanticMessage> messages, MessageDescriptor descriptor) =>
            Assert.Single(messages, m => m.Message.Descriptor.Equals(descriptor));

        /// <summary>
        /// Copies the attributes into a dictionary for lookup by key; ToDictionary throws on a
        /// duplicate key.
        /// </summary>
        private static Dictionary<string, string> Attributes(SemanticMessage message) =>
            message.Message.Attributes.ToDictionary(a => a.Key, a => a.Value);

        [Fact]
        public async Task EachErrorLandsOnWhatItsLocationNames()
        {
            var doc = new SmeeTestDocument();
            // Nine errors, one per kind of location: root, program info, a machine, a state by
            // name, a compound state, a nested state by indexed path, a transition found by its
            // expression, and two channel paths.
            var messages = await doc.ReflectAsync(doc.WriteErrorFile(
                (-287, "/", null),
                (-288, "/program_info", null),
                (-274, "/State Machine 1", null),
                (-277, "/State Machine 1/A", null),
                (-273, "/State Machine 1/C", null),
                (-272, "/state_machines/0:State Machine 1/2:C/0:D", null),
                (-279, "/State Machine 1/A", "go"),
                (-257, "/digital_outputs/1:DO1", null),
                (-275, "/analog_inputs/2:AI2", null)));

            // Root, program-info and channel locations all land on the definition itself.
            Assert.Same(doc.Definition, Single(messages, FiniteStateMachineCommonErrorMessage.InternalError).Element);
            var fileRead = Single(messages, FiniteStateMachineCommonErrorMessage.FileReadError);
            Assert.Same(doc.Definition, fileRead.Element);
            // The file-read text keeps its {0} and {1} placeholders, since the error carries no
            // parameters to fill them.
            Assert.Equal("Error reading file '{0}': {1}.", doc.Host.MessageText(fileRead.Message.Descriptor, fileRead.Message.Attributes));
            Assert.Same(doc.Definition, Single(messages, FiniteStateMachineCommonErrorMessage.InvalidOutputDrive).Element);
            Assert.Same(doc.Definition, Single(messages, FiniteStateMachineCommonErrorMessage.NoWritableSignal).Element);

            var machine = Single(messages, FiniteStateMachineCommonErrorMessage.NoInitialState);
            Assert.Same(doc.Machine, machine.Element);
            Assert.Equal("State Machine 1", Attributes(machine)["State Machine Name"]);

            var state = Single(messages, FiniteStateMachineCommonErrorMessage.StateNameReused);
            Assert.Same(doc.A, state.Element);
            Assert.Equal("A", Attributes(state)["State Name"]);
            Assert.Equal("State Machine 1", Attributes(state)["State Machine Name"]);
            // Here the "State Name" attribute fills the placeholder.
            Assert.Equal("State 'A' is declared more than once.", doc.Host.MessageText(state.Message.Descriptor, state.Message.Attributes));
            Assert.Same(doc.C, Single(messages, FiniteStateMachineCommonErrorMessage.TimersExhausted).Element);
            Assert.Same(doc.D, Single(messages, FiniteStateMachineCommonErrorMessage.SignalNameUsedMultipleTimes).Element);

            var transition = Single(messages, FiniteStateMachineCommonErrorMessage.UnmatchedParen);
            Assert.Same(doc.Transition, transition.Element);
            // The expression parameter is carried as an attribute keyed by its ParameterText,
            // "Expression:".
            Assert.Equal("go", Attributes(transition)["Expression:"]);

            Assert.All(messages, m => Assert.Equal(MessageSeverity.Error, m.Message.Severity));
            // Exactly nine messages, so each error yields one message and none is dropped or
            // doubled.
            Assert.Equal(9, messages.Count);
        }

        [Fact]
        public async Task SeverityFollowsTheSignAndUnknownCodesGiveUnknownError()
        {
            var doc = new SmeeTestDocument();
            // The positive code must come out as a warning and the negative one as an error. -999
            // has no descriptor of its own.
            var messages = await doc.ReflectAsync(doc.WriteErrorFile((268435457, "/State Machine 1/B", null), (-999, "/State Machine 1/B", null)));

            var warning = Single(messages, FiniteStateMachineCommonErrorMessage.UnreachableState);
            Assert.Equal(MessageSeverity.Warning, warning.Message.Severity);
            Assert.Same(doc.B, warning.Element);
            // For a code it does not know, the mapping returns a descriptor with key
            // "UnknownError".
            var unknown = Single(messages, FiniteStateMachineCommonErrorMessage.CompilerErrorCodeToMessageDescriptorMapping(-999));
            Assert.Equal("UnknownError", unknown.Message.Descriptor.MessageKey);
            Assert.Equal(MessageSeverity.Error, unknown.Message.Severity);
        }

        [Fact]
        public async Task AnErrorWithoutParametersAndAReportWithoutAnErrorListAreRead()
        {
            var doc = new SmeeTestDocument();
            var noParameters = Path.Combine(doc.Directory, "no_parameters.json");
            // Written by hand because WriteErrorFile always emits a Parameters array. An error
            // with no Parameters key is still reflected.
            File.WriteAllText(noParameters, "{\"Error\":[{\"ErrorNumber\":-277,\"ErrorText\":\"t\",\"Location\":\"/State Machine 1/A\"}]}");
            Assert.Same(doc.A, Single(await doc.ReflectAsync(noParameters), FiniteStateMachineCommonErrorMessage.StateNameReused).Element);

            var noErrorList = Path.Combine(doc.Directory, "no_error_list.json");
            // A report without an Error list yields no messages rather than a failure.
            File.WriteAllText(noErrorList, "{}");
            Assert.Empty(await doc.ReflectAsync(noErrorList));
        }

        [Theory]
        [InlineData("no location")] // no location pattern matches
        [InlineData("/State Machine 1/Z")] // a state location that names no state
        public async Task AnErrorNothingMatchesGivesCompileFailedNamingTheErrorFile(string location)
        {
            var doc = new SmeeTestDocument();
            // Whether the location has no matching pattern or names a missing state, the error
            // collapses to one SafetyCompileFailed on the definition, whose "Error output"
            // attribute is the error file's path.
            var errorFile = doc.WriteErrorFile((-280, location, null));
            var messages = await doc.ReflectAsync(errorFile);

            var failed = Assert.Single(messages);
            Assert.Equal(FiniteStateMachineCommonErrorMessage.SafetyCompileFailed, failed.Message.Descriptor);
            Assert.Same(doc.Definition, failed.Element);
            Assert.Equal(errorFile, Attributes(failed)["Error output"]);
        }
    }
}
