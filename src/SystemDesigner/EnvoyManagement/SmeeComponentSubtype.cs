/*
 * Registers the shared SMEE component subtype under the FunctionalProcessor component type. It
 * answers fixed values: one semantic-properties object, a file-type list holding only the finite
 * state machine definition, and XmlName equal to Identifier. It creates new
 * SmeeComponentSubtypeProperties on request. The lifecycle hooks Init, Cleanup, right-rail content
 * and symbol addition do nothing. The build output path and build id are empty.
 */
using NationalInstruments.Core;
using NationalInstruments.ComponentEditor;
using NationalInstruments.ComponentEditor.SourceModel;
using NationalInstruments.Compiler;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Compiler;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Envoys;
using System.ComponentModel.Composition;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using NationalInstruments.Dfir.Component;
using NationalInstruments.Shell;


namespace NationalInstruments.CompactRio.FunctionalSafety.SystemDesigner.EnvoyManagement
{
    /// <summary>
    /// Implements the ComponentSubtype
    /// </summary>
    [ExportComponentSubtype(SmeeComponentSubtype.Identifier, ComponentType.FunctionalProcessor)]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class SmeeComponentSubtype : BuildableComponentSubtype
    {
        /// <summary>
        /// The component type determines where this component will appear on the 
        /// screen
        /// </summary>
        public const string Identifier = @"SMEE";

        /// <summary>
        /// A single static instance is returned by every read of
        /// ComponentSubtypeSemanticProperties.
        /// </summary>
        private static readonly IComponentSubtypeSemanticProperties _semanticProperties = new SmeeComponentSubtypeSemanticProperties();
        /// <summary>
        /// The only supported file type is the finite state machine definition. The same list
        /// object is returned by each read of SupportedFileTypes.
        /// </summary>
        private static readonly List<BindingKeyword> _supportedFileTypes = new List<BindingKeyword>() {FiniteStateMachineDefinition.TypeIdentifier};

        /// <summary>
        /// Adds RightRail Content to the context
        /// </summary>
        /// <param name="context">Provides access to the command presentation</param>
        public override void AddRightRailContent(ICommandPresentationContext context, ComponentConfiguration componentConfiguration)
        {
        }

        /// <summary>
        /// Create Component Subtype Properties
        /// </summary>
        public override IProvideComponentProperties CreateComponentSubtypeProperties()
        {
            // Each call returns a new properties element initialized as new content through the
            // element's Create factory.
            return SmeeComponentSubtypeProperties.Create(ElementCreateInfo.ForNew);
        }
        /// <summary>
        /// Initializes the deployment
        /// </summary>
        public override void Init(ComponentConfiguration componentConfiguration)
        {
        }

        /// <summary>
        /// Cleanup.
        /// </summary>
        public override void Cleanup(ComponentConfiguration componentConfiguration)
        {
        }

        /// <summary>
        /// Get the path to the output for the provided ComponentConfiguration
        /// </summary>
        public override string GetOutputTopLevelFilePath(ComponentConfiguration componentConfiguration)
        {
            // Returns an empty string rather than null, so no output file path is reported.
            return string.Empty;
        }

        /// <summary>
        /// Gets the build id
        /// </summary>
        public override BuildId CreateBuildId(ComponentConfiguration componentConfiguration)
        {
            // Both parts of the build id are empty strings.
            return new BuildId(string.Empty, string.Empty);
        }

        /// <inheritdoc />
        public override IComponentSubtypeSemanticProperties ComponentSubtypeSemanticProperties
        { 
            // Returns the shared static instance.
            get { return _semanticProperties; }
        }

        /// <inheritdoc />
        public override string XmlName
        {
            // Reuses the "SMEE" identifier from the export attribute as the persisted name.
            get { return Identifier; }
        }

        /// <inheritdoc />
        public override IEnumerable<BindingKeyword> SupportedFileTypes
        {
            // Returns the shared static list.
            get { return _supportedFileTypes; }
        }

        /// <inheritdoc />
        public override IDocumentType CustomPropertiesDocument
        {
            // No custom properties document is offered; null is returned.
            get { return null; }
        }

        /// <inheritdoc />
        public override bool SupportsUserDefinedCompilerSymbols
        {
            // User-defined compiler symbols are not supported.
            get { return false; }
        }

        /// <inheritdoc />
        public override ComponentType ComponentType
        {
            get
            {
                // Matches the component type given in the export attribute.
                return ComponentType.FunctionalProcessor;
            }
        }

        /// <inheritdoc />
        protected override void AddComponentSubtypeSpecificComponentSymbols(SymbolTable symbolTable, Envoy componentDefinitionEnvoy)
        {
        }
    }
}
