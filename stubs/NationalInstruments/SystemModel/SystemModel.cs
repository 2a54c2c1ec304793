// Stand-in for the host framework (NationalInstruments.SystemModel, .Persistence, .Envoys): kinds, catalog and process services.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Xml.Linq;
using NationalInstruments.Core;
using NationalInstruments.SourceModel;
using NationalInstruments.SystemModel.Persistence;

namespace NationalInstruments.SourceModel
{
    /// <summary>A kind of target (hardware) in the system model.</summary>
    public abstract class TargetKind
    {
    }
}

namespace NationalInstruments.SystemModel.Persistence
{
    /// <summary>The XML name of a system model kind.</summary>
    public sealed class KindName : IEquatable<KindName>
    {
        private KindName(string localName, string namespaceName)
        {
            LocalName = localName;
            NamespaceName = namespaceName;
        }

        public string LocalName { get; }

        public string NamespaceName { get; }

        public static KindName Get(string localName, string namespaceName) => new KindName(localName, namespaceName);

        public bool Equals(KindName other) => other != null && other.LocalName == LocalName && other.NamespaceName == NamespaceName;

        public override bool Equals(object obj) => Equals(obj as KindName);

        public override int GetHashCode() => HashCode.Combine(LocalName, NamespaceName);

        public override string ToString() => XName.Get(LocalName, NamespaceName).ToString();
    }
}

namespace NationalInstruments.SystemModel
{
    /// <summary>A kind of software (a process) in the system model.</summary>
    public abstract class SoftwareKind
    {
    }

    /// <summary>Exports a kind (software or target) under its own type.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExportKindAttribute : ExportAttribute
    {
        public ExportKindAttribute(Type kindType) : base(kindType)
        {
            KindType = kindType;
        }

        public Type KindType { get; }
    }

    /// <summary>The symbols a process carries.</summary>
    public static class Symbols
    {
        public const string DocumentType = "DocumentType";
    }

    /// <summary>What a software kind's catalog entry creates: its document type, kind and default file name.</summary>
    public sealed class SoftwareMetadataBuilder
    {
        public SoftwareMetadataBuilder(BindingKeyword documentType, KindName kind, string defaultFileName, bool isTopLevel)
        {
            DocumentType = documentType;
            Kind = kind;
            DefaultFileName = defaultFileName;
            IsTopLevel = isTopLevel;
        }

        public BindingKeyword DocumentType { get; }

        public KindName Kind { get; }

        public string DefaultFileName { get; }

        public bool IsTopLevel { get; }
    }

    /// <summary>A process of the system model, with the symbol values set on it.</summary>
    public sealed class SoftwareProcess
    {
        public SoftwareProcess(string name, Type kindType)
        {
            Name = name;
            KindType = kindType;
        }

        public string Name { get; }

        public Type KindType { get; }

        public IDictionary<string, object> Values { get; } = new Dictionary<string, object>();
    }

    /// <summary>An entry of the system designer's catalog.</summary>
    public sealed class CatalogItem
    {
        public CatalogItem(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public SoftwareProcess RootProcess { get; internal set; }
    }

    public interface IRegisterCallbacksAndMetadataHelper
    {
        void AddMetadata(string name, SoftwareMetadataBuilder metadata);

        void RegisterBuildItemCallback(string name, Action<ICatalogBuilderHelper> callback);
    }

    public interface ICatalogBuilderHelper
    {
        CatalogItem CreateCatalogItem(string name);

        SoftwareProcess CreateRootProcess<TKind>(CatalogItem item, string name);

        void SetValue(SoftwareProcess process, string symbol, object value);
    }

    /// <summary>Registers a plug-in's catalog metadata and item builders for an XML namespace.</summary>
    public interface ICatalogBuilder
    {
        XNamespace XmlNamespace { get; }

        void RegisterCallbacksAndMetadata(IRegisterCallbacksAndMetadataHelper helper);
    }

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CatalogBuilderAttribute : ExportAttribute
    {
        public CatalogBuilderAttribute(string namespaceName) : base(typeof(ICatalogBuilder))
        {
            NamespaceName = namespaceName;
        }

        public string NamespaceName { get; }
    }

    /// <summary>The host's side of catalog building: collects metadata and callbacks, then builds the items.</summary>
    public sealed class CatalogBuilderHelper : IRegisterCallbacksAndMetadataHelper, ICatalogBuilderHelper
    {
        private readonly List<Tuple<string, Action<ICatalogBuilderHelper>>> _callbacks = new List<Tuple<string, Action<ICatalogBuilderHelper>>>();

        public IDictionary<string, SoftwareMetadataBuilder> Metadata { get; } = new Dictionary<string, SoftwareMetadataBuilder>();

        public IList<CatalogItem> Items { get; } = new List<CatalogItem>();

        public void AddMetadata(string name, SoftwareMetadataBuilder metadata) => Metadata[name] = metadata;

        public void RegisterBuildItemCallback(string name, Action<ICatalogBuilderHelper> callback) => _callbacks.Add(Tuple.Create(name, callback));

        /// <summary>Runs every registered item builder.</summary>
        public void BuildItems() => _callbacks.ForEach(c => c.Item2(this));

        public CatalogItem CreateCatalogItem(string name)
        {
            var item = new CatalogItem(name);
            Items.Add(item);
            return item;
        }

        public SoftwareProcess CreateRootProcess<TKind>(CatalogItem item, string name) => item.RootProcess = new SoftwareProcess(name, typeof(TKind));

        public void SetValue(SoftwareProcess process, string symbol, object value) => process.Values[symbol] = value;
    }

    public interface IProcessFactoryService
    {
        IEnumerable<SoftwareKind> SoftwareKinds { get; }
    }

    /// <summary>Filters the software a target's process factory offers.</summary>
    public class TargetFactorySoftwareFilter
    {
    }

    /// <summary>Offers the software kinds that may be created under a target.</summary>
    public class ProcessFactoryService : IProcessFactoryService
    {
        public ProcessFactoryService(TargetFactorySoftwareFilter filter, IEnumerable<SoftwareKind> softwareKinds)
        {
            Filter = filter;
            SoftwareKinds = softwareKinds.ToList();
        }

        public TargetFactorySoftwareFilter Filter { get; }

        public IEnumerable<SoftwareKind> SoftwareKinds { get; }
    }

    /// <summary>The host's side of process service building: kinds by type and the services registered on each.</summary>
    public sealed class ProcessServiceRegistry : IProcessServiceBuilderHelper
    {
        private readonly Dictionary<Type, object> _kinds = new Dictionary<Type, object>();

        /// <summary>Services by (service type, kind type).</summary>
        public IDictionary<Tuple<Type, Type>, object> Services { get; } = new Dictionary<Tuple<Type, Type>, object>();

        /// <summary>Envoy binding services by (software kind, target kind).</summary>
        public IDictionary<Tuple<Type, Type>, object> EnvoyBindingServices { get; } = new Dictionary<Tuple<Type, Type>, object>();

        /// <summary>Where the host takes the kind of a type from (its exported kind); unset, a new instance.</summary>
        public Func<Type, object> KindSource { get; set; }

        public void RegisterService<TService, TKind>(TService service) => Services[Tuple.Create(typeof(TService), typeof(TKind))] = service;

        public TKind GetKind<TKind>()
        {
            if (!_kinds.TryGetValue(typeof(TKind), out var kind))
            {
                _kinds[typeof(TKind)] = kind = KindSource?.Invoke(typeof(TKind)) ?? Activator.CreateInstance(typeof(TKind), nonPublic: true);
            }

            return (TKind)kind;
        }

        public void RegisterEnvoyBindingKeywordService<TSoftwareKind, TTargetKind>(object service) =>
            EnvoyBindingServices[Tuple.Create(typeof(TSoftwareKind), typeof(TTargetKind))] = service;

        public T GetService<T, TKind>() => Services.TryGetValue(Tuple.Create(typeof(T), typeof(TKind)), out var s) ? (T)s : default(T);
    }
}

namespace NationalInstruments.SystemModel.Envoys
{
    /// <summary>The binding keywords software of a kind gets when it sits under a target of a kind.</summary>
    public class EnvoyBindingKeywordService
    {
        public EnvoyBindingKeywordService(IEnumerable<BindingKeyword> keywords)
        {
            Keywords = keywords.ToList();
        }

        public IReadOnlyList<BindingKeyword> Keywords { get; }
    }
}
