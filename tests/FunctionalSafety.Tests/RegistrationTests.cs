/*
 * Checks that a PluginHost finds the plug-in's registrations and that each one works when called.
 * The tests cover the services bound to document and target envoys, which items the target allows,
 * the palette and the catalog entry. They also cover the process kinds, the Smee component subtype
 * and a full Smee component build. Each test builds its own host, so no state is shared between
 * tests. OpenDocument is used by tests that need a document already opened at a project path.
 */
using System.Linq;
using System.Threading.Tasks;
using FunctionalSafety.Host;
using NationalInstruments.CompactRio.FunctionalSafety.Common;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Compiler;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel;
using NationalInstruments.CompactRio.FunctionalSafety.SystemDesigner.EnvoyManagement;
using NationalInstruments.CompactRio.FunctionalSafety.SystemDesigner.SystemModel;
using NationalInstruments.Compiler;
using NationalInstruments.Core;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Envoys;
using NationalInstruments.SystemModel;
using NationalInstruments.SystemModel.Envoys;
using Xunit;

namespace FunctionalSafety.Tests
{
    /// <summary>The plug-in's registrations as the host stand-in finds and calls them.</summary>
    public class RegistrationTests
    {
        /// <summary>
        /// Creates a host and a new document, then opens the document at a fixed project path. The
        /// returned envoy's project item is therefore named "Machine.fsp", which the test below
        /// checks.
        /// </summary>
        private static (PluginHost Host, FiniteStateMachineDefinition Definition, Envoy Envoy) OpenDocument()
        {
            var host = new PluginHost();
            var definition = (FiniteStateMachineDefinition)host.CreateDocument();
            return (host, definition, host.Open(definition, "/projects/Machine.fsp"));
        }

        [Fact]
        public void DocumentAndTargetEnvoysGetTheServicesBoundToThem()
        {
            var (host, _, envoy) = OpenDocument();

            // The document envoy's only wiring behaviour must create Transition wires. These are
            // the elements drawn between states.
            Assert.IsType<Transition>(envoy.QueryService<IWiringBehavior>().Single().CreateWire());
            Assert.Equal("Machine.fsp", host.ProjectItemName(envoy));
            // One object serves both roles: the execution service is the state machine's own, and
            // that same instance also implements ILockDocument.
            Assert.IsAssignableFrom<ILockDocument>(Assert.IsType<FiniteStateMachineExecutionService>(envoy.QueryService<IExecutionService>().Single()));
            // The target's info service points back to the same target envoy instance, not to a
            // copy.
            Assert.Same(host.Target, host.Target.QueryService<ITargetInfoService>().Single().TargetEnvoy);
        }

        [Fact]
        public void TargetLetsOnlyThePluginsItemsBeCreatedInIt()
        {
            var host = new PluginHost();

            Assert.True(host.CanCreateInTarget(FiniteStateMachineDefinition.TypeIdentifier));
            // This keyword has the document's element name but a different namespace and is
            // refused. The check therefore compares the whole keyword, not just the name. Null is
            // refused as well.
            Assert.False(host.CanCreateInTarget(new BindingKeyword(FiniteStateMachineDefinition.ElementName, "http://www.ni.com/VI")));
            Assert.False(host.CanCreateInTarget(null));
        }

        [Fact]
        public void PaletteNamedByItsTypeListsWhatTheDiagramPlaces()
        {
            var (displayName, entries) = new PluginHost().Palette(FiniteStateMachineDefinition.PaletteIdentifier);

            Assert.False(string.IsNullOrEmpty(displayName));
            // Assert.Equal on sequences compares in order, so the palette must list these three
            // entries in exactly this order.
            Assert.Equal(new[] { "State", "CompoundState", "Comment" }, entries);
        }

        [Fact]
        public void CatalogItemCreatesAStateMachineDocument()
        {
            var host = new PluginHost();
            // The catalog is built for the namespace of the only SystemModelNamespaceSchema among
            // the host's schemas. Single throws if there is none or more than one.
            var catalog = host.BuildCatalog(host.Schemas.OfType<SystemModelNamespaceSchema>().Single().NamespaceName);

            var metadata = catalog.Metadata.Single().Value;
            Assert.Equal(FiniteStateMachineDefinition.TypeIdentifier, metadata.DocumentType);
            Assert.Equal(FunctionalSafetyStateMachineSoftwareKind.Name, metadata.Kind);
            Assert.Equal("Machine.fsp", metadata.DefaultFileName);
            var root = catalog.Items.Single().RootProcess;
            Assert.Equal(typeof(FunctionalSafetyStateMachineSoftwareKind), root.KindType);
            // The root process stores the document type among its values, which ties the catalog
            // item to the state machine document.
            Assert.Equal(FiniteStateMachineDefinition.TypeIdentifier, root.Values[Symbols.DocumentType]);
        }

        [Fact]
        public void TargetKindOffersTheStateMachineSoftwareUnderTheTargetKeyword()
        {
            var host = new PluginHost();
            var services = host.BuildProcessServices(SystemModelNamespaceSchema.XmlNamespaceName);

            // The target kind's process factory offers exactly one software kind, and it must be
            // the state machine kind.
            var kind = Assert.IsType<FunctionalSafetyStateMachineSoftwareKind>(services.GetService<IProcessFactoryService, FunctionalSafetyTargetKind>().SoftwareKinds.Single());
            // The offered kind is the very instance exported by the container, not a new one.
            Assert.Same(host.Container.GetExportedValue<FunctionalSafetyStateMachineSoftwareKind>(), kind);
            // Envoy bindings are looked up by the pair (software kind, target kind) and stored as
            // keyword services.
            var binding = (EnvoyBindingKeywordService)services.EnvoyBindingServices[System.Tuple.Create(typeof(FunctionalSafetyStateMachineSoftwareKind), typeof(FunctionalSafetyTargetKind))];
            Assert.Equal(PluginHost.TargetKeyword, binding.Keywords.Single().Name);
        }

        [Fact]
        public void SmeeComponentTakesStateMachinesAndItsPropertiesAreParsedBack()
        {
            var host = new PluginHost();
            var subtype = host.ComponentSubtype(SmeeComponentSubtype.Identifier);

            Assert.Contains(FiniteStateMachineDefinition.TypeIdentifier, subtype.SupportedFileTypes);
            // Properties parsed back from the subtype come out as the Smee-specific properties
            // type.
            Assert.IsType<SmeeComponentSubtypeProperties>(host.ReopenComponentProperties(subtype));
        }

        [Fact]
        public async Task SmeeComponentBuildGivesASmeeRootTheTargetCompilerPassesOver()
        {
            var (host, definition, _) = OpenDocument();

            var build = await host.BuildComponentAsync(definition, SmeeComponentSubtype.Identifier);

            Assert.IsType<SmeeComponentMocPluginPlugin>(build.Plugin);
            Assert.IsType<SmeeIRBuilder>(build.Builder);
            Assert.IsType<SmeeRoot>(build.Root);
            // The built root targets the same platform the host reports for its target.
            Assert.Equal(host.TargetPlatform(), build.Root.TargetedPlatform);
            Assert.Equal(DfirRootRuntimeTypes.SmeeComponentType, build.Root.DfirRoot.RuntimeType);
            Assert.IsType<FunctionalSafetyMocReflector>(build.Reflector);
            // A new, empty document compiles without failure and without any reflected messages.
            Assert.Equal(CompileState.Succeeded, build.State);
            Assert.Empty(build.Reflector.ReflectedMessages);
        }
    }
}
