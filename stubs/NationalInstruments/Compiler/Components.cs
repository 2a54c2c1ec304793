// Stand-in for the host framework (NationalInstruments.Dfir.Component, .MocCommon.Components.Compiler): component roots and component MOC plug-ins.
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Xml.Linq;
using NationalInstruments.Compiler;
using NationalInstruments.Core;
using NationalInstruments.Dfir;
using NationalInstruments.Dfir.Component;
using NationalInstruments.SourceModel.Envoys;

namespace NationalInstruments.Dfir.Component
{
    /// <summary>The root node of a component build: holds the component's DFIR root and its platform.</summary>
    public abstract class ComponentRoot : NonDiagramNode
    {
        protected ComponentRoot(DfirRoot dfirRoot, XName targetedPlatform)
            : base(dfirRoot)
        {
            TargetedPlatform = targetedPlatform;
        }

        protected ComponentRoot(ComponentRoot componentRootToCopy, NodeCopyInfo copyInfo)
            : this(componentRootToCopy.DfirRoot, componentRootToCopy.TargetedPlatform)
        {
        }

        public XName TargetedPlatform { get; }
    }

    public enum ComponentCardinality
    {
        None,
        One
    }

    public interface IComponentSubtypeSemanticProperties
    {
        string ComponentSubtypeDisplayName { get; }

        ComponentCardinality TopLevelCardinality { get; }

        ComponentCardinality ExportCardinality { get; }

        bool CanBeExported(BindingKeyword modelDefinitionType);

        bool CanBeTopLevel(BindingKeyword modelDefinitionType);

        bool CanBeAlwaysIncluded(BindingKeyword modelDefinitionType);
    }

    public abstract class ComponentSubtypeSemanticPropertiesBase : IComponentSubtypeSemanticProperties
    {
        public abstract string ComponentSubtypeDisplayName { get; }

        public abstract ComponentCardinality TopLevelCardinality { get; }

        public abstract ComponentCardinality ExportCardinality { get; }

        public abstract bool CanBeExported(BindingKeyword modelDefinitionType);

        public abstract bool CanBeTopLevel(BindingKeyword modelDefinitionType);

        public abstract bool CanBeAlwaysIncluded(BindingKeyword modelDefinitionType);
    }
}

namespace NationalInstruments.MocCommon.Components.Compiler
{
    /// <summary>Builds the DFIR of a component.</summary>
    public interface IComponentIRBuilder
    {
        DfirRootRuntimeType RuntimeType { get; }

        ComponentRoot BuildComponentRoot(XName targetedPlatform);
    }

    public abstract class ComponentIRBuilder : IComponentIRBuilder
    {
        public abstract DfirRootRuntimeType RuntimeType { get; }

        /// <summary>Makes a DFIR root of <see cref="RuntimeType"/>, wraps it in the component root and lets the builder update it.</summary>
        public ComponentRoot BuildComponentRoot(XName targetedPlatform)
        {
            var dfirRoot = DfirRoot.Create();
            dfirRoot.RuntimeType = RuntimeType;
            var componentRoot = CreateComponentRoot(dfirRoot, targetedPlatform);
            UpdateComponentRoot(componentRoot);
            return componentRoot;
        }

        protected abstract ComponentRoot CreateComponentRoot(DfirRoot dfirRoot, XName targetedPlatform);

        protected abstract void UpdateComponentRoot(ComponentRoot componentRoot);
    }

    /// <summary>A component subtype's part of the component compiler; exported as <see cref="IComponentMocPluginPlugin"/>.</summary>
    public interface IComponentMocPluginPlugin
    {
        string ComponentSubtypeIdentifier { get; }

        DfirRootRuntimeType RuntimeType { get; }

        MocReflector CreateMocReflector(ICompilableModel source, ReflectionCancellationToken reflectionCancellationToken, Envoy buildSpecSource, SpecAndQName specAndQName);

        IComponentIRBuilder CreateIRBuilder();

        IEnumerable<IDfirTransformBase> GetSemanticTransforms(BuildSpec buildSpec);
    }

    public abstract class ComponentMocPluginPluginBase : IComponentMocPluginPlugin
    {
        [Import(AllowDefault = true)]
        public IScheduledActivityManager ScheduledActivityManager { get; set; }

        public IProvideErrorTextSingleton AdditionalErrorTexts => null;

        public abstract string ComponentSubtypeIdentifier { get; }

        public abstract DfirRootRuntimeType RuntimeType { get; }

        public abstract MocReflector CreateMocReflector(ICompilableModel source, ReflectionCancellationToken reflectionCancellationToken, Envoy buildSpecSource, SpecAndQName specAndQName);

        public abstract IComponentIRBuilder CreateIRBuilder();

        public abstract IEnumerable<IDfirTransformBase> GetSemanticTransforms(BuildSpec buildSpec);
    }
}
