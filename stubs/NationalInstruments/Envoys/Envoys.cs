// Stand-in for the host framework (NationalInstruments.SourceModel.Envoys): envoys, envoy services and their factories.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using NationalInstruments.Composition;
using NationalInstruments.Core;

namespace NationalInstruments.SourceModel.Envoys
{
    /// <summary>A project item: the host's handle on a document (its model definition type) or a target (its keywords).</summary>
    public class Envoy
    {
        public Envoy(CompositionHost host, BindingKeyword modelDefinitionType, params string[] keywords)
        {
            Host = host;
            ModelDefinitionType = modelDefinitionType;
            Keywords = keywords ?? new string[0];
        }

        public CompositionHost Host { get; }

        public BindingKeyword ModelDefinitionType { get; }

        public IReadOnlyList<string> Keywords { get; }

        public string Name { get; set; }

        /// <summary>The document the envoy stands for, once created or loaded.</summary>
        public NationalInstruments.SourceModel.Definition ReferenceDefinition { get; set; }

        /// <summary>The project the item is in (the stand-in has no project model).</summary>
        public object Project { get; set; }

        /// <summary>The services of <typeparamref name="T"/> from the factories bound to this envoy, attached to it.</summary>
        public IEnumerable<T> QueryService<T>() =>
            Host.EnvoyServiceFactories(typeof(T)).Where(f => f.BindsTo(this)).Select(f => f.CreateServiceFor(this)).OfType<T>().ToList();
    }

    /// <summary>A service attached to an envoy.</summary>
    public abstract class EnvoyService
    {
        [Import(AllowDefault = true)]
        public ICompositionHost Host { get; set; }

        public Envoy AssociatedEnvoy { get; private set; }

        internal void Attach(Envoy envoy)
        {
            AssociatedEnvoy = envoy;
            OnAttached(envoy);
        }

        protected virtual void OnAttached(Envoy associatedEnvoy)
        {
        }
    }

    /// <summary>Creates an envoy service; exported with <see cref="ExportEnvoyServiceFactoryAttribute"/>, bound by the binding attributes.</summary>
    public abstract class EnvoyServiceFactory
    {
        public ICompositionHost Host { get; private set; }

        internal void SetHost(ICompositionHost host) => Host ??= host;

        protected abstract EnvoyService CreateService();

        public Type ServiceType => GetType().GetCustomAttribute<ExportEnvoyServiceFactoryAttribute>()?.ServiceType;

        public IEnumerable<Type> ProvidedInterfaces => GetType().GetCustomAttributes<ProvidedInterfaceAttribute>().Select(a => a.InterfaceType);

        public bool Serves(Type serviceType) => serviceType == ServiceType || ProvidedInterfaces.Contains(serviceType);

        /// <summary>Bound when the factory names the envoy's definition type or one of its keywords; unbound factories bind to all.</summary>
        public bool BindsTo(Envoy envoy)
        {
            var types = GetType().GetCustomAttributes<BindsToModelDefinitionTypeAttribute>().ToList();
            var keywords = GetType().GetCustomAttributes<BindsToKeywordAttribute>().ToList();
            if (types.Count == 0 && keywords.Count == 0)
            {
                return true;
            }

            return types.Any(t => envoy.ModelDefinitionType != null && t.Name == envoy.ModelDefinitionType.Name && t.Namespace == envoy.ModelDefinitionType.Namespace)
                || keywords.Any(k => envoy.Keywords.Contains(k.Keyword));
        }

        public EnvoyService CreateServiceFor(Envoy envoy)
        {
            var service = CreateService();
            if (service != null)
            {
                service.Host ??= Host;
                if (envoy != null)
                {
                    service.Attach(envoy);
                }
            }

            return service;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ExportEnvoyServiceFactoryAttribute : ExportAttribute
    {
        public ExportEnvoyServiceFactoryAttribute(Type serviceType) : base(typeof(EnvoyServiceFactory))
        {
            ServiceType = serviceType;
        }

        public Type ServiceType { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class BindsToModelDefinitionTypeAttribute : Attribute
    {
        public BindsToModelDefinitionTypeAttribute(string name, string namespaceName)
        {
            Name = name;
            Namespace = namespaceName;
        }

        public string Name { get; }

        public string Namespace { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class BindsToKeywordAttribute : Attribute
    {
        public BindsToKeywordAttribute(string keyword)
        {
            Keyword = keyword;
        }

        public string Keyword { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ProvidedInterfaceAttribute : Attribute
    {
        public ProvidedInterfaceAttribute(Type interfaceType)
        {
            InterfaceType = interfaceType;
        }

        public Type InterfaceType { get; }
    }

    /// <summary>The service is created when the envoy is bound, not on first query.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ImmediateBindAttribute : Attribute
    {
    }

    /// <summary>The service binds also when its envoy is targeted.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BindOnTargetedAttribute : Attribute
    {
    }

    /// <summary>Names the target model a target service factory serves.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class TargetModelAttribute : Attribute
    {
        public TargetModelAttribute(string name, Type definitionType, Type serviceType)
        {
            Name = name;
            DefinitionType = definitionType;
            ServiceType = serviceType;
        }

        public string Name { get; }

        public Type DefinitionType { get; }

        public Type ServiceType { get; }
    }

    /// <summary>Answers whether items of a model definition type may be created in a scope (a target).</summary>
    public interface ICreateItemsInScopeRules
    {
        bool CanCreateItemInScope(BindingKeyword itemModelDefinitionType, Envoy scope);
    }

    /// <summary>Information about the target an envoy stands for.</summary>
    public interface ITargetInfoService
    {
        Envoy TargetEnvoy { get; }
    }

    public class StandardTargetInfoService : EnvoyService, ITargetInfoService
    {
        public Envoy TargetEnvoy => AssociatedEnvoy;
    }

    /// <summary>A scope in which qualified names resolve.</summary>
    public interface IQualifiedScope
    {
        IEnumerable<Envoy> ResolveUnderDefaultBuildSpec(NationalInstruments.Linking.QualifiedName name);
    }

    /// <summary>A service that can lock its document.</summary>
    public interface ILockDocument
    {
    }

    public static class PersistentCacheHelpers
    {
        /// <summary>The compile cache of a project (the stand-in keeps none).</summary>
        public static NationalInstruments.Linking.IPersistentCache GetPersistentCache(object project) => null;
    }

    /// <summary>Runs a document's function (the stand-in has no runtime).</summary>
    public interface IExecutionService
    {
    }

    /// <summary>A function that can be debugged.</summary>
    public interface IDebuggableFunction
    {
    }

    /// <summary>Cache of function signatures.</summary>
    public class FunctionDefinitionSignatureCache
    {
    }

    /// <summary>The base execution service of function documents.</summary>
    public abstract class FunctionExecutionService : EnvoyService, IExecutionService, ILockDocument
    {
        protected abstract void AssureDocumentListeningToDebugEvents(IDebuggableFunction debuggable);

        protected abstract IEnumerable<Envoy> ResolveUnderDefaultBuildSpec(IQualifiedScope scopeContainingBuildSpec, NationalInstruments.Linking.QualifiedName name);

        protected abstract FunctionDefinitionSignatureCache GetFunctionDefinitionSignatureCache(Envoy envoy);
    }
}
