/*
 * Runs the full compile of a SmeeTestDocument through the host and checks the files the native
 * compiler leaves beside P.json, together with the returned messages. The cases cover success, a
 * missing initial state and an output that cannot be written, and a last test checks that every
 * error descriptor gets its text from the resources.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using FunctionalSafety.Host;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Compiler.Transforms;
using NationalInstruments.CompactRio.FunctionalSafety.Resources;
using NationalInstruments.Compiler;
using NationalInstruments.SourceModel;
using Xunit;

namespace FunctionalSafety.Tests
{
    public class NativeCompileTests
    {
        [Fact]
        public async Task CompileRunsTheNativeCompilerBesideTheJson()
        {
            var doc = new SmeeTestDocument();
            var outcome = await doc.CompileAsync();

            // A clean compile has no messages. P.bin holds the same bytes as P.json, and the
            // report counts 4 states (A, B, C and D) and 1 transition.
            Assert.True(outcome.Succeeded);
            Assert.Empty(outcome.Messages);
            var json = File.ReadAllBytes(Path.Combine(doc.Directory, "P.json"));
            Assert.Equal(json, File.ReadAllBytes(Path.Combine(doc.Directory, "P.bin")));
            Assert.Contains("States: 4\nTransitions: 1\n", File.ReadAllText(Path.Combine(doc.Directory, "P_report.log")));
            // The error file is still written, but it holds no ErrorNumber entry.
            Assert.DoesNotContain("ErrorNumber", File.ReadAllText(Path.Combine(doc.Directory, "P_errors.json")));
        }

        [Fact]
        public async Task DocumentWithoutInitialStateFailsWithTheErrorOnItsStateMachine()
        {
            var doc = new SmeeTestDocument();
            // With no initial state, the compiler writes code -274, which comes back as one
            // NoInitialState error on the machine.
            doc.Machine.RemoveInitialState();
            var outcome = await doc.CompileAsync();

            Assert.False(outcome.Succeeded);
            var message = Assert.Single(outcome.Messages);
            Assert.Equal(FiniteStateMachineCommonErrorMessage.NoInitialState, message.Message.Descriptor);
            Assert.Equal(MessageSeverity.Error, message.Message.Severity);
            Assert.Same(doc.Machine, message.Element);
            Assert.Contains(new KeyValuePair<string, string>("State Machine Name", "State Machine 1"), message.Message.Attributes);
            Assert.Equal(CompilerErrorDescription.NoInitialState, doc.Host.MessageText(message.Message.Descriptor));
            Assert.Contains("-274", File.ReadAllText(Path.Combine(doc.Directory, "P_errors.json")));
        }

        [Fact]
        public async Task AnOutputTheNativeCompilerCannotWriteFailsWithFileError()
        {
            var doc = new SmeeTestDocument();
            // A directory named like the report file keeps the compiler from writing it, which
            // comes back as a FileError on the definition.
            Directory.CreateDirectory(Path.Combine(doc.Directory, "P_report.log"));
            var outcome = await doc.CompileAsync();

            Assert.False(outcome.Succeeded);
            var message = Assert.Single(outcome.Messages);
            Assert.Equal(FiniteStateMachineCommonErrorMessage.FileError, message.Message.Descriptor);
            Assert.Same(doc.Definition, message.Element);
            Assert.Equal(CompilerErrorDescription.FileError, doc.Host.MessageText(message.Message.Descriptor));
        }

        [Fact]
        public void EveryDescriptorHasItsTextFromTheExportedProvider()
        {
            var host = new PluginHost();
            // Reflection collects every public static MessageDescriptor field, and the descriptor
            // for unknown code -1 is added. For each one, the host's text must equal the resource
            // string under its MessageKey.
            var descriptors = typeof(FiniteStateMachineCommonErrorMessage).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => f.FieldType == typeof(MessageDescriptor)).Select(f => (MessageDescriptor)f.GetValue(null))
                .Append(FiniteStateMachineCommonErrorMessage.CompilerErrorCodeToMessageDescriptorMapping(-1)).ToList();

            Assert.All(descriptors, d => Assert.Equal(CompilerErrorDescription.ResourceManager.GetString(d.MessageKey), host.MessageText(d)));
        }
    }
}
