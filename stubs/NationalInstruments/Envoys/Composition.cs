// Stand-in for the host framework (NationalInstruments.Composition): the composition host over MEF.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Envoys;

namespace NationalInstruments.Composition
{
    /// <summary>Creates parts with their imports satisfied and hands out shared exports and envoy services.</summary>
    public interface ICompositionHost
    {
        T CreateInstance<T>();

        T GetSharedExportedValue<T>();

        IEnumerable<T> QueryService<T>();
    }

    /// <summary>The host over a MEF container (none: plain construction, no exports).</summary>
    public class CompositionHost : ICompositionHost
    {
        private static CompositionHost _default;

        /// <summary>A host over a container becomes the default host unless one over a container is already.</summary>
        public CompositionHost(CompositionContainer container)
        {
            Container = container;
            if (container != null)
            {
                container.ComposeExportedValue<ICompositionHost>(this);
                if (_default?.Container == null)
                {
                    Default = this;
                }
            }
        }

        /// <summary>The host that <c>ElementCreateInfo.ForNew</c> hands to factories.</summary>
        public static CompositionHost Default
        {
            get => _default ?? (Default = new CompositionHost(null));
            set
            {
                _default = value ?? new CompositionHost(null);
                ElementCreateInfo.DefaultHost = _default;
            }
        }

        public CompositionContainer Container { get; }

        public T CreateInstance<T>()
        {
            var instance = (T)Activator.CreateInstance(typeof(T), nonPublic: true);
            if (Container != null && instance != null)
            {
                Container.SatisfyImportsOnce(AttributedModelServices.CreatePart(instance));
            }

            (instance as EnvoyServiceFactory)?.SetHost(this);
            return instance;
        }

        public T GetSharedExportedValue<T>() => Container == null ? default(T) : Container.GetExportedValueOrDefault<T>();

        public IEnumerable<T> GetExportedValues<T>() => Container == null ? Enumerable.Empty<T>() : Container.GetExportedValues<T>();

        /// <summary>Every envoy service factory exported for <typeparamref name="T"/>, whatever it binds to.</summary>
        public IEnumerable<T> QueryService<T>() => EnvoyServiceFactories(typeof(T)).Select(f => f.CreateServiceFor(null)).OfType<T>();

        /// <summary>The exported envoy service factories that serve <paramref name="serviceType"/> (exported or provided interface).</summary>
        public IEnumerable<EnvoyServiceFactory> EnvoyServiceFactories(Type serviceType)
        {
            foreach (var factory in GetExportedValues<EnvoyServiceFactory>())
            {
                factory.SetHost(this);
                if (factory.Serves(serviceType))
                {
                    yield return factory;
                }
            }
        }
    }

    /// <summary>Names the part namespace a standard definition belongs to.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PartNamespaceAttribute : Attribute
    {
        public PartNamespaceAttribute(string partNamespace)
        {
            PartNamespace = partNamespace;
        }

        public string PartNamespace { get; }
    }
}
