// Stand-in for the host framework (NationalInstruments.ComponentEditor, .ComponentEditor.SourceModel, .TargetModel, .ProjectExplorer): component subtypes, target definitions, project item info.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using NationalInstruments.Compiler;
using NationalInstruments.ComponentEditor.SourceModel;
using NationalInstruments.Core;
using NationalInstruments.Dfir.Component;
using NationalInstruments.Shell;
using NationalInstruments.SourceModel.Envoys;

namespace NationalInstruments.ComponentEditor.SourceModel
{
    /// <summary>The properties a component subtype adds to a component configuration.</summary>
    public interface IProvideComponentProperties
    {
        bool IsPersisted { get; }
    }
}

namespace NationalInstruments.ComponentEditor
{
    public enum ComponentType
    {
        FunctionalProcessor,
        Library
    }

    /// <summary>A component of a project being configured for build.</summary>
    public class ComponentConfiguration
    {
    }

    /// <summary>Identifies a build output.</summary>
    public sealed class BuildId
    {
        public BuildId(string name, string version)
        {
            Name = name;
            Version = version;
        }

        public string Name { get; }

        public string Version { get; }
    }

    /// <summary>Exports a buildable component subtype under its identifier.</summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExportComponentSubtypeAttribute : ExportAttribute
    {
        public ExportComponentSubtypeAttribute(string identifier, ComponentType componentType) : base(typeof(BuildableComponentSubtype))
        {
            Identifier = identifier;
            ComponentType = componentType;
        }

        public string Identifier { get; }

        public ComponentType ComponentType { get; }
    }

    /// <summary>A kind of component the component editor builds.</summary>
    public abstract class BuildableComponentSubtype
    {
        public abstract string XmlName { get; }

        public abstract ComponentType ComponentType { get; }

        public abstract IEnumerable<BindingKeyword> SupportedFileTypes { get; }

        public abstract IDocumentType CustomPropertiesDocument { get; }

        public abstract bool SupportsUserDefinedCompilerSymbols { get; }

        public abstract IComponentSubtypeSemanticProperties ComponentSubtypeSemanticProperties { get; }

        public abstract void AddRightRailContent(ICommandPresentationContext context, ComponentConfiguration componentConfiguration);

        public abstract IProvideComponentProperties CreateComponentSubtypeProperties();

        public abstract void Init(ComponentConfiguration componentConfiguration);

        public abstract void Cleanup(ComponentConfiguration componentConfiguration);

        public abstract string GetOutputTopLevelFilePath(ComponentConfiguration componentConfiguration);

        public abstract BuildId CreateBuildId(ComponentConfiguration componentConfiguration);

        protected abstract void AddComponentSubtypeSpecificComponentSymbols(SymbolTable symbolTable, Envoy componentDefinitionEnvoy);
    }
}

namespace NationalInstruments.TargetModel
{
    /// <summary>A target definition exported for the target model (every <c>Definition</c> is one).</summary>
    public interface IStandardDefinition
    {
    }

    public static class VersionConstants
    {
        public const string ModuleTargetPartNamespace = "http://www.ni.com/TargetModel/ModuleTarget";
    }
}

namespace NationalInstruments.ProjectExplorer
{
    /// <summary>How a project item shows in the project.</summary>
    public interface IProjectItemInfo
    {
        string DisplayName { get; }
    }

    public interface IProjectItemProvideContextMenuItems
    {
    }

    /// <summary>The project item info of a source file: shown by its envoy's name.</summary>
    public class ProjectItemInfoSourceFileReferenceDefaultService : EnvoyService, IProjectItemInfo, IProjectItemProvideContextMenuItems
    {
        public string DisplayName => AssociatedEnvoy?.Name ?? AssociatedEnvoy?.ModelDefinitionType?.Name;
    }
}
