// Stand-in for the host framework (NationalInstruments.SourceModel, .SourceModel.Editing, .Search): messages, process service builders, property symbol services.
using System;
using System.ComponentModel.Composition;

namespace NationalInstruments.SourceModel
{
    public enum MessageSeverity
    {
        Error,
        Warning,
        Information
    }

    /// <summary>Names a message text: a resource dictionary and a key in it.</summary>
    public sealed class MessageDescriptor : IEquatable<MessageDescriptor>
    {
        public MessageDescriptor(string resourceDictionaryName, string messageKey)
        {
            ResourceDictionaryName = resourceDictionaryName;
            MessageKey = messageKey;
        }

        public string ResourceDictionaryName { get; }

        public string MessageKey { get; }

        public bool Equals(MessageDescriptor other) => other != null && other.ResourceDictionaryName == ResourceDictionaryName && other.MessageKey == MessageKey;

        public override bool Equals(object obj) => Equals(obj as MessageDescriptor);

        public override int GetHashCode() => HashCode.Combine(ResourceDictionaryName, MessageKey);

        public override string ToString() => ResourceDictionaryName + ":" + MessageKey;
    }

    public interface IProcessServiceBuilderHelper
    {
        void RegisterService<TService, TKind>(TService service);

        TKind GetKind<TKind>();

        void RegisterEnvoyBindingKeywordService<TSoftwareKind, TTargetKind>(object service);
    }

    /// <summary>Adds a plug-in's services to the processes of a system model namespace.</summary>
    public interface IProcessServiceBuilder
    {
        void Build(IProcessServiceBuilderHelper helper);
    }

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ProcessServiceBuilderAttribute : ExportAttribute
    {
        public ProcessServiceBuilderAttribute(string namespaceName)
            : base(typeof(IProcessServiceBuilder))
        {
            NamespaceName = namespaceName;
        }

        public string NamespaceName { get; }
    }
}

namespace NationalInstruments.SourceModel.Editing
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ExposePropertySymbolServiceFactoriesAttribute : Attribute
    {
        public ExposePropertySymbolServiceFactoriesAttribute(Type elementType, params Type[] serviceTypes)
        {
            ElementType = elementType;
            ServiceTypes = serviceTypes;
        }

        public Type ElementType { get; }

        public Type[] ServiceTypes { get; }
    }
}

namespace NationalInstruments.Search
{
    public class SearchableSymbolService
    {
    }
}
