// Stand-in for the host IDE: how the host finds the plug-in's other registrations (envoy services, palette, system
// designer, component build, help, resources) and calls them.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading.Tasks;
using System.Xml.Linq;
using NationalInstruments.Compiler;
using NationalInstruments.ComponentEditor;
using NationalInstruments.ComponentEditor.SourceModel;
using NationalInstruments.Composition;
using NationalInstruments.ContextualHelp;
using NationalInstruments.Core;
using NationalInstruments.Dfir;
using NationalInstruments.Dfir.Component;
using NationalInstruments.Linking;
using NationalInstruments.MocCommon.Components.Compiler;
using NationalInstruments.ProjectExplorer;
using NationalInstruments.Shell;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Envoys;
using NationalInstruments.SourceModel.Persistence;
using NationalInstruments.SystemModel;
using NationalInstruments.TargetModel;

namespace FunctionalSafety.Host
{
    public sealed partial class PluginHost
    {
        /// <summary>Whether an item of <paramref name="itemType"/> may be created under the target: asked of the target's items-in-scope rules.</summary>
        public bool CanCreateInTarget(BindingKeyword itemType) =>
            Target.QueryService<ICreateItemsInScopeRules>().Any(rules => rules.CanCreateItemInScope(itemType, Target));

        /// <summary>How the project shows an opened document: the name its project item info gives.</summary>
        public string ProjectItemName(Envoy envoy) => envoy.QueryService<IProjectItemInfo>().First().DisplayName;

        /// <summary>The palette of an identifier: the display name its palette type gives, and the entries its loader reads.</summary>
        public (string DisplayName, IReadOnlyList<string> Entries) Palette(string paletteIdentifier)
        {
            var type = Container.GetExports<PaletteType, IDictionary<string, object>>().Single(e => (string)e.Metadata["PaletteIdentifier"] == paletteIdentifier).Metadata;
            var resources = (ResourceManager)((Type)type["ResourceType"]).GetProperty("ResourceManager", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);
            var loader = Container.GetExports<ResourcePaletteLoader, IDictionary<string, object>>().Single(e => (string)e.Metadata["PaletteIdentifier"] == paletteIdentifier).Value;
            return (resources.GetString((string)type["DisplayNameKey"]), loader.LoadEntryNames().ToList());
        }

        /// <summary>The system designer catalog of a system model namespace: its builders' metadata, then the items they build.</summary>
        public CatalogBuilderHelper BuildCatalog(string namespaceName)
        {
            var helper = new CatalogBuilderHelper();
            foreach (var builder in Container.GetExports<ICatalogBuilder, IDictionary<string, object>>().Where(e => (string)e.Metadata["NamespaceName"] == namespaceName))
            {
                builder.Value.RegisterCallbacksAndMetadata(helper);
            }

            helper.BuildItems();
            return helper;
        }

        /// <summary>The process services of a system model namespace, on kinds taken from their <see cref="ExportKindAttribute"/> exports.</summary>
        public ProcessServiceRegistry BuildProcessServices(string namespaceName)
        {
            var registry = new ProcessServiceRegistry { KindSource = kind => Container.GetExportedValue<object>(AttributedModelServices.GetContractName(kind)) };
            foreach (var builder in Container.GetExports<IProcessServiceBuilder, IDictionary<string, object>>().Where(e => (string)e.Metadata["NamespaceName"] == namespaceName))
            {
                builder.Value.Build(registry);
            }

            return registry;
        }

        /// <summary>The target's definition (the standard definition exported under the target keyword) and the platform it names.</summary>
        public XName TargetPlatform()
        {
            var definition = Container.GetExports<IStandardDefinition, IDictionary<string, object>>().Single(e => (string)e.Metadata["Definition"] == TargetKeyword).Value;
            return XName.Get(TargetKeyword, definition.GetType().GetCustomAttribute<PartNamespaceAttribute>().PartNamespace);
        }

        /// <summary>The component subtype exported under an identifier.</summary>
        public BuildableComponentSubtype ComponentSubtype(string identifier) =>
            Container.GetExports<BuildableComponentSubtype, IDictionary<string, object>>().Single(e => (string)e.Metadata["Identifier"] == identifier).Value;

        /// <summary>A subtype's component properties as a component file keeps them: created, saved, parsed back.</summary>
        public IProvideComponentProperties ReopenComponentProperties(BuildableComponentSubtype subtype)
        {
            var properties = (Element)subtype.CreateComponentSubtypeProperties();
            return (IProvideComponentProperties)XmlPersistence.Load(XmlPersistence.Save(properties, Schemas), Host, Schemas, PluginAssembly);
        }

        /// <summary>
        /// Builds an opened document as a component of a subtype, as the component editor does: the subtype must take
        /// the document's type; the component MOC plug-in of the subtype builds the component root for the target's
        /// platform and the reflector, its semantic transforms run, the target compiler compiles the root's DFIR and
        /// the reflector puts the messages on the document.
        /// </summary>
        public async Task<ComponentBuild> BuildComponentAsync(Definition definition, string subtypeIdentifier)
        {
            var subtype = ComponentSubtype(subtypeIdentifier);
            if (!subtype.SupportedFileTypes.Contains(definition.ModelDefinitionType))
            {
                throw new InvalidOperationException(subtypeIdentifier + " components do not take " + definition.ModelDefinitionType);
            }

            var plugin = Container.GetExportedValues<IComponentMocPluginPlugin>().Single(p => p.ComponentSubtypeIdentifier == subtype.XmlName);
            var targetCompiler = Target.QueryService<ITargetCompilerServices>().First().Compiler;
            var name = definition.ReferencingEnvoy.CreateExtendedQualifiedName();
            var buildSpec = targetCompiler.CreateDefaultBuildSpec(name, new SymbolTable(new List<Symbol>()));
            var specAndQName = new SpecAndQName(buildSpec, name);
            var builder = plugin.CreateIRBuilder();
            var root = builder.BuildComponentRoot(TargetPlatform());
            var reflector = plugin.CreateMocReflector(definition, new ReflectionCancellationToken(), definition.ReferencingEnvoy, specAndQName);
            var token = new CompileCancellationToken();
            foreach (var transform in plugin.GetSemanticTransforms(buildSpec).OfType<IAsyncDfirTransform>())
            {
                await transform.ExecuteAsync(root.DfirRoot, token);
            }

            var result = await targetCompiler.BackEndCompileAsync(specAndQName, root.DfirRoot, token, new ProgressToken(), new CompileThreadState());
            reflector.ReflectMessages(root.DfirRoot);
            return new ComponentBuild(plugin, builder, root, reflector, result.Item1.CompileState);
        }

        /// <summary>The help locator of the online help support exported with the highest priority.</summary>
        public string OnlineHelpLocator() =>
            Container.GetExports<IOnlineHelpSupport, IDictionary<string, object>>().OrderByDescending(e => (double)e.Metadata["Priority"]).First().Value.OnlineHelpLocatorUrl();

        /// <summary>The resource manager an assembly hands the host through its <see cref="IAssemblyResources"/> export.</summary>
        public ResourceManager AssemblyResources(string assemblyName) =>
            Container.GetExports<IAssemblyResources, IDictionary<string, object>>().Single(e => (string)e.Metadata["AssemblyName"] == assemblyName).Value.GetResources();
    }

    /// <summary>What a component build made: the plug-in and builder it used, the component root, the reflector and the back end's result.</summary>
    public sealed class ComponentBuild
    {
        public ComponentBuild(IComponentMocPluginPlugin plugin, IComponentIRBuilder builder, ComponentRoot root, MocReflector reflector, CompileState state)
        {
            Plugin = plugin;
            Builder = builder;
            Root = root;
            Reflector = reflector;
            State = state;
        }

        public IComponentMocPluginPlugin Plugin { get; }

        public IComponentIRBuilder Builder { get; }

        public ComponentRoot Root { get; }

        public MocReflector Reflector { get; }

        public CompileState State { get; }
    }
}
