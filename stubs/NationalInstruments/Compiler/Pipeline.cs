// Stand-in for the host framework (NationalInstruments.Compiler): compiler service, MOC plug-in, transforms, reflection, target compiler.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Threading.Tasks;
using NationalInstruments.Composition;
using NationalInstruments.Dfir;
using NationalInstruments.ExecutionFramework;
using NationalInstruments.Linking;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Envoys;

namespace NationalInstruments.Compiler
{
    /// <summary>A source model that can be compiled.</summary>
    public interface ICompilableModel
    {
    }

    /// <summary>A source model that DFIR messages can be reflected onto.</summary>
    public interface IReflectableModel : ICompilableModel
    {
    }

    public interface IDfirTransformBase
    {
    }

    public interface IAsyncDfirTransform : IDfirTransformBase
    {
        Task ExecuteAsync(DfirRoot dfirRoot, CompileCancellationToken cancellationToken);
    }

    public interface IScheduledActivityManager
    {
    }

    public class ScheduledActivityManager : IScheduledActivityManager
    {
    }

    public interface IAnyMocCompiler
    {
    }

    /// <summary>Gives the texts of the message descriptors of one resource dictionary (exported with "ResourceDictionary" metadata).</summary>
    public interface IProvideCompilerErrorText
    {
        ResourceManager Descriptions { get; }

        ResourceManager AttributeTitles { get; }

        Func<string, object, string> AttributeValuesTranslator { get; }
    }

    public interface IProvideErrorTextSingleton
    {
    }

    /// <summary>A DFIR message as it landed on a source model element.</summary>
    public class SemanticMessage
    {
        public SemanticMessage(DfirMessage message, Element element)
        {
            Message = message;
            Element = element;
        }

        public DfirMessage Message { get; }

        public Element Element { get; }
    }

    /// <summary>Maps the messages of a DFIR graph back onto the source model elements named by their source model ids.</summary>
    public abstract class MocReflector
    {
        private readonly List<SemanticMessage> _messages = new List<SemanticMessage>();
        private Dictionary<ExtendedQualifiedName, Element> _elements;

        protected MocReflector(
            IReflectableModel source,
            ReflectionCancellationToken reflectionCancellationToken,
            IScheduledActivityManager scheduledActivityManager,
            IProvideErrorTextSingleton additionalErrorTexts,
            Envoy buildSpecSource,
            SpecAndQName specAndQName)
        {
            Source = source;
            SpecAndQName = specAndQName;
        }

        protected MocReflector(MocReflector reflectorToCopy)
        {
            Source = reflectorToCopy.Source;
            SpecAndQName = reflectorToCopy.SpecAndQName;
        }

        public IReflectableModel Source { get; }

        public SpecAndQName SpecAndQName { get; }

        public IReadOnlyList<SemanticMessage> ReflectedMessages => _messages;

        protected abstract MocReflector CopyMocReflector();

        /// <summary>
        /// Puts each message of the graph (nodes, wires, diagrams, terminals, the root) on the source element of its
        /// element's id, or of the nearest enclosing node that has one; each message lands once.
        /// </summary>
        public void ReflectMessages(DfirRoot dfirRoot)
        {
            foreach (var node in dfirRoot.GetAllNodesIncludingSelf().ToList())
            {
                foreach (var element in new DfirElement[] { node }.Concat(node.Terminals))
                {
                    foreach (var message in element.DfirMessages)
                    {
                        var target = FindElement(element) ?? FindElementOfNode(node) ?? Source as Element;
                        if (!_messages.Any(m => m.Message == message && m.Element == target))
                        {
                            _messages.Add(new SemanticMessage(message, target));
                        }
                    }
                }
            }
        }

        private Element FindElementOfNode(Dfir.Node node)
        {
            for (var current = node; current != null; current = current.ParentNode)
            {
                var element = FindElement(current);
                if (element != null)
                {
                    return element;
                }
            }

            return null;
        }

        private Element FindElement(DfirElement dfirElement)
        {
            if (!dfirElement.HasAnySourceModelId)
            {
                return null;
            }

            if (_elements == null)
            {
                _elements = new Dictionary<ExtendedQualifiedName, Element>();
                if (Source is Element root)
                {
                    foreach (var element in new[] { root }.Concat(root.GetDescendantsBreadthFirst()))
                    {
                        _elements.TryAdd(ExtendedQualifiedNameHelper.CreateContentExtendedQualifiedName(element.ElementServices.ReferencingEnvoy, element.Identifier), element);
                        _elements.TryAdd(element.CreateExtendedQualifiedName(), element);
                    }
                }
            }

            _elements.TryGetValue(dfirElement.SourceModelId, out var found);
            return found;
        }
    }

    /// <summary>Reflects the graph's messages onto the source model through the root's reflector.</summary>
    public class ReflectErrorsTransform : IAsyncDfirTransform
    {
        public static void AddErrorReflection(List<IDfirTransformBase> transforms) => transforms.Add(new ReflectErrorsTransform());

        public Task ExecuteAsync(DfirRoot dfirRoot, CompileCancellationToken cancellationToken)
        {
            dfirRoot.Reflector?.ReflectMessages(dfirRoot);
            return Task.CompletedTask;
        }
    }

    /// <summary>A source DFIR graph and the transforms to run on it, in order.</summary>
    public abstract class MocTransformManager
    {
        protected MocTransformManager(SpecAndQName specAndQName, DfirRoot sourceDfir, IEnumerable<IDfirTransformBase> transforms)
        {
            SpecAndQName = specAndQName;
            SourceDfir = sourceDfir;
            Transforms = transforms.ToList();
        }

        public SpecAndQName SpecAndQName { get; }

        public DfirRoot SourceDfir { get; }

        public IReadOnlyList<IDfirTransformBase> Transforms { get; }

        public async Task ExecuteTransformsAsync(CompileCancellationToken cancellationToken)
        {
            foreach (var transform in Transforms.OfType<IAsyncDfirTransform>())
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    CompileCanceledException.ThrowIt();
                }

                await transform.ExecuteAsync(SourceDfir, cancellationToken);
            }
        }
    }

    /// <summary>Runs the first-pass transforms, then the resource transforms.</summary>
    public class StandardMocTransformManager : MocTransformManager
    {
        public StandardMocTransformManager(
            SpecAndQName specAndQName,
            DfirRoot sourceDfir,
            List<IDfirTransformBase> firstPassTransforms,
            List<IDfirTransformBase> resourceTransforms,
            IScheduledActivityManager scheduledActivityManager)
            : base(specAndQName, sourceDfir, firstPassTransforms.Concat(resourceTransforms))
        {
        }
    }

    /// <summary>What a MOC plug-in needs to build the source DFIR of a document.</summary>
    public class DfirCreationArguments
    {
        public ICompilableModel SourceModel { get; set; }

        public SpecAndQName SpecAndQName { get; set; }

        public CompileCancellationToken CompileCancellationToken { get; set; }

        public ReflectionCancellationToken ReflectionCancellationToken { get; set; }

        public Envoy BuildSpecSource { get; set; }

        /// <summary>Called once the root exists, with the reflector for it.</summary>
        public Action<DfirRoot, MocReflector, MocPlugin> PrebuildTransform { get; set; }
    }

    /// <summary>Turns a document into DFIR and names the transforms to run on it.</summary>
    public abstract class MocPlugin
    {
        protected MocPlugin(ICompositionHost host, CompilerService compilerService)
        {
            Host = host;
            CompilerService = compilerService;
        }

        public ICompositionHost Host { get; }

        public CompilerService CompilerService { get; }

        public IProvideErrorTextSingleton AdditionalErrorTexts => null;

        public abstract MocTransformManager GenerateMocTransformManagerAndSourceDfir(DfirCreationArguments creationArguments);

        public abstract MocTransformManager GenerateMocTransformManager(SpecAndQName specAndQName, DfirRoot sourceDfir, CompileCancellationToken cancellationToken);

        public abstract DfirRootRuntimeType GetRuntimeType(IReadOnlySymbolTable symbolTable);
    }

    /// <summary>
    /// The compiler of a document's envoy: builds the DFIR through its MOC plug-in, runs the transforms, then the
    /// build spec's target compiler, and keeps the messages reflected onto the document.
    /// </summary>
    public abstract class CompilerService : EnvoyService
    {
        private MocReflector _reflector;

        protected abstract MocPlugin MocPlugin { get; }

        public CompileState LastCompileState { get; private set; }

        public void AsynchronousCompile(BuildSpec buildSpec, object options, CompileCancellationToken cancellationToken, ProgressToken progressToken) =>
            progressToken.Track(CompileAsync(buildSpec, cancellationToken, progressToken));

        private async Task CompileAsync(BuildSpec buildSpec, CompileCancellationToken cancellationToken, ProgressToken progressToken)
        {
            _reflector = null;
            LastCompileState = CompileState.Failed;
            var specAndQName = new SpecAndQName(buildSpec, AssociatedEnvoy.CreateExtendedQualifiedName());
            var arguments = new DfirCreationArguments
            {
                SourceModel = AssociatedEnvoy.ReferenceDefinition as ICompilableModel,
                SpecAndQName = specAndQName,
                CompileCancellationToken = cancellationToken,
                ReflectionCancellationToken = new ReflectionCancellationToken(),
                BuildSpecSource = AssociatedEnvoy,
                PrebuildTransform = (root, reflector, plugin) =>
                {
                    root.Reflector = reflector;
                    _reflector = reflector;
                }
            };
            var transformManager = MocPlugin.GenerateMocTransformManagerAndSourceDfir(arguments);
            await transformManager.ExecuteTransformsAsync(cancellationToken);
            var dfirRoot = transformManager.SourceDfir;
            if (dfirRoot.GetAllNodesIncludingSelf().Any(n => n.HasAnyErrors() || n.Terminals.Any(t => t.HasAnyErrors())))
            {
                dfirRoot.Reflector?.ReflectMessages(dfirRoot);
                return;
            }

            var result = await buildSpec.TargetCompiler.BackEndCompileAsync(specAndQName, dfirRoot, cancellationToken, progressToken, new CompileThreadState());
            LastCompileState = result.Item1.CompileState;
        }

        public IEnumerable<SemanticMessage> GatherSemanticMessagesInHierarchy(Func<SemanticMessage, bool> predicate) =>
            (_reflector?.ReflectedMessages ?? Enumerable.Empty<SemanticMessage>()).Where(predicate).ToList();

        public IEnumerable<SemanticMessage> GatherSemanticErrorsInHierarchy() =>
            GatherSemanticMessagesInHierarchy(m => m.Message.Severity == MessageSeverity.Error);
    }

    /// <summary>The back end of a target: compiles a transformed DFIR graph.</summary>
    public abstract class TargetCompiler
    {
        protected TargetCompiler(IAnyMocCompiler mocCompiler, ScheduledActivityManager scheduledActivityManager, IPersistentCache cache, QualifiedName targetQualifiedName)
        {
            TargetQualifiedName = targetQualifiedName;
        }

        public QualifiedName TargetQualifiedName { get; }

        public abstract string TargetKind { get; }

        public abstract bool SupportsErrorTerminalsOnPropertyNode { get; }

        public abstract bool SupportsDebugging { get; }

        public abstract int MaximumInferredFixedSizeArraySize { get; }

        public abstract bool IsDefaultBuildSpecEager(DfirRootRuntimeType runtimeType);

        public abstract BuildSpec CreateDefaultBuildSpec(ExtendedQualifiedName topLevelSourceModelName, IReadOnlySymbolTable symbolTable);

        public abstract IEnumerable<string> GetReservedPropertyNames();

        public abstract Task TargetCheckNodeAsync(Dfir.Node targetDfirNode);

        public abstract bool IsRecursionSupported();

        /// <summary>Drops what was built for the spec (the stand-in keeps no build cache).</summary>
        public void ScorchBuildSpec(SpecAndQName specAndQName)
        {
        }

        /// <summary>Compiles the graph, then reflects the messages the back end put on it onto the source model.</summary>
        public async Task<Tuple<CompileCacheEntry, CompileSignature>> BackEndCompileAsync(SpecAndQName specAndQName, DfirRoot targetDfir, CompileCancellationToken cancellationToken, ProgressToken progressToken, CompileThreadState compileThreadState)
        {
            var result = await BackEndCompileAsyncCore(specAndQName, targetDfir, cancellationToken, progressToken, compileThreadState);
            targetDfir.Reflector?.ReflectMessages(targetDfir);
            return result;
        }

        protected abstract CompileSignature PredictCompileSignatureCore(DfirRoot targetDfir, CompileSignature previousSignature);

        protected abstract Task<Tuple<CompileCacheEntry, CompileSignature>> BackEndCompileAsyncCore(SpecAndQName specAndQName, DfirRoot targetDfir, CompileCancellationToken cancellationToken, ProgressToken progressToken, CompileThreadState compileThreadState);
    }

    public abstract class TargetDeployer
    {
    }

    public interface ITargetCompilerServices
    {
        TargetCompiler Compiler { get; }
    }

    /// <summary>The compile services of a target envoy.</summary>
    public abstract class TargetServices : EnvoyService, ITargetCompilerServices
    {
        public abstract TargetCompiler Compiler { get; }

        public abstract TargetDeployer DeployTarget { get; }

        public abstract IExecutionTarget ExecutionTarget { get; }

        protected QualifiedName GetTargetQualifiedName() => new QualifiedName(AssociatedEnvoy?.Name ?? string.Empty);
    }
}

namespace NationalInstruments.ExecutionFramework
{
    public interface IExecutionTarget
    {
    }
}
