// Stand-in for the host IDE: composes the plug-in with MEF and does the host's part for a document
// (create, save, load, compile as RunCommands.ExecuteCompileHandler does).
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel;
using NationalInstruments.Compiler;
using NationalInstruments.Composition;
using NationalInstruments.Linking;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Envoys;
using NationalInstruments.SourceModel.Persistence;

namespace FunctionalSafety.Host
{
    /// <summary>The host's side of the plug-in: its composition, its documents and their compiles.</summary>
    public sealed partial class PluginHost
    {
        /// <summary>The keyword the module target's envoy carries.</summary>
        public const string TargetKeyword = "FunctionalSafetyModuleTarget";

        public PluginHost()
        {
            PluginAssembly = Assembly.Load("NationalInstruments.CompactRio.FunctionalSafety");
            Container = new CompositionContainer(new AggregateCatalog(
                new AssemblyCatalog(PluginAssembly),
                new AssemblyCatalog(typeof(CompositionHost).Assembly)));
            Host = new CompositionHost(Container);
            Target = new Envoy(Host, null, TargetKeyword) { Name = "Safety Module" };
        }

        public Assembly PluginAssembly { get; }

        public CompositionContainer Container { get; }

        public CompositionHost Host { get; }

        /// <summary>The envoy of the safety module target that documents are compiled for.</summary>
        public Envoy Target { get; }

        public IEnumerable<NamespaceSchema> Schemas => Container.GetExportedValues<NamespaceSchema>();

        /// <summary>Creates a new document through the plug-in's exported definition factory.</summary>
        public Definition CreateDocument()
        {
            var factory = DefinitionFactories.Find(new[] { PluginAssembly }).Values.Single();
            return (Definition)factory.Invoke(null, new object[] { new ElementCreateInfo { Host = Host } });
        }

        public void Save(Definition definition, string path)
        {
            XmlPersistence.SaveFile(definition, path, Schemas);
            definition.TransactionManager?.MarkClean();
        }

        public Definition Load(string path)
        {
            return (Definition)XmlPersistence.LoadFile(path, Host, Schemas, PluginAssembly);
        }

        /// <summary>Gives the document an envoy named after its file, as the host does when it opens one.</summary>
        public Envoy Open(Definition definition, string storagePath)
        {
            var envoy = new Envoy(Host, definition.ModelDefinitionType) { Name = Path.GetFileName(storagePath), ReferenceDefinition = definition };
            definition.ReferencingEnvoy = envoy;
            return envoy;
        }

        /// <summary>
        /// Compiles an opened document into <paramref name="outputDirectory"/> with the base name of its
        /// file, with the build symbols RunCommands sets (or the given ones).
        /// </summary>
        public async Task<CompileOutcome> CompileAsync(FiniteStateMachineDefinition definition, string outputDirectory, string baseName, SymbolTable symbols = null)
        {
            definition.CompileStarted();
            var targetCompiler = Target.QueryService<ITargetCompilerServices>().First().Compiler;
            var compilerService = definition.ReferencingEnvoy.QueryService<CompilerService>().First();
            definition.CompileOutputLocation = outputDirectory;
            definition.CompileOutputBaseName = baseName;

            symbols = symbols ?? new SymbolTable(new List<Symbol>
            {
                new Symbol("SkipSemanticAnalysisSymbol", false.ToString(CultureInfo.InvariantCulture)),
                new Symbol("RunSmeeCompiler", true.ToString(CultureInfo.InvariantCulture)),
                new Symbol("GenerateCompilerJson", true.ToString(CultureInfo.InvariantCulture)),
            });
            var buildSpec = targetCompiler.CreateDefaultBuildSpec(definition.ReferencingEnvoy.CreateExtendedQualifiedName(), symbols);
            targetCompiler.ScorchBuildSpec(new SpecAndQName(buildSpec, compilerService.AssociatedEnvoy.CreateExtendedQualifiedName()));

            var progressToken = new ProgressToken();
            var token = new CompileCancellationToken();
            compilerService.AsynchronousCompile(buildSpec, null, token, progressToken);
            await progressToken.WaitAsync(token);

            var messages = compilerService.GatherSemanticMessagesInHierarchy(m => true).ToList();
            bool succeeded = !compilerService.GatherSemanticErrorsInHierarchy().Any();
            definition.CompileFinished(succeeded, messages.Any(m => m.Message.Severity == MessageSeverity.Warning));
            if (succeeded)
            {
                definition.ClearBuildIncrementFlag();
            }

            return new CompileOutcome(succeeded, messages);
        }

        /// <summary>
        /// The text of a message's descriptor, from the error text provider exported for its resource dictionary, its
        /// placeholders ({0}, {1}, ...) filled from the message's attribute values in the order they were added.
        /// </summary>
        public string MessageText(MessageDescriptor descriptor, IEnumerable<KeyValuePair<string, string>> attributes = null)
        {
            var provider = Container.GetExports<IProvideCompilerErrorText, IDictionary<string, object>>()
                .FirstOrDefault(e => e.Metadata.TryGetValue("ResourceDictionary", out var name) && (string)name == descriptor.ResourceDictionaryName);
            var text = provider?.Value.Descriptions.GetString(descriptor.MessageKey, CultureInfo.CurrentUICulture) ?? descriptor.MessageKey;
            return Regex.Replace(text, @"\{(\d+)\}", m => attributes?.ElementAtOrDefault(int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture)).Value ?? m.Value);
        }
    }

    /// <summary>How a compile ended and the messages it left on the document.</summary>
    public sealed class CompileOutcome
    {
        public CompileOutcome(bool succeeded, IReadOnlyList<SemanticMessage> messages)
        {
            Succeeded = succeeded;
            Messages = messages;
        }

        public bool Succeeded { get; }

        public IReadOnlyList<SemanticMessage> Messages { get; }
    }
}
