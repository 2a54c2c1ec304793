// Stand-in for the host framework (NationalInstruments.SourceModel.Persistence): parser factories, namespace schemas, mutations.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using NationalInstruments.SourceModel.Mutation;

namespace NationalInstruments.SourceModel.Persistence
{
    /// <summary>Marks a static factory <c>(IElementCreateInfo) -> Element</c> that parses the XML element of this name.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class XmlParserFactoryMethodAttribute : Attribute
    {
        public XmlParserFactoryMethodAttribute(string elementName, string namespaceName)
        {
            ElementName = elementName;
            NamespaceName = namespaceName;
        }

        public string ElementName { get; }

        public string NamespaceName { get; }

        public XName XmlName => XName.Get(ElementName, NamespaceName);
    }

    /// <summary>Marks the static factory <c>(IElementCreateInfo) -> Definition</c> the host calls to create a new document of this type.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class ExportDefinitionFactoryAttribute : Attribute
    {
        public ExportDefinitionFactoryAttribute(string elementName, string namespaceName)
        {
            ElementName = elementName;
            NamespaceName = namespaceName;
        }

        public string ElementName { get; }

        public string NamespaceName { get; }
    }

    public static class DefinitionFactories
    {
        /// <summary>The definition factories of the given assemblies, by the XML name of the definition type.</summary>
        public static IDictionary<XName, MethodInfo> Find(IEnumerable<Assembly> assemblies) =>
            assemblies.SelectMany(a => a.GetTypes()).SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .SelectMany(m => m.GetCustomAttributes<ExportDefinitionFactoryAttribute>().Select(a => Tuple.Create(XName.Get(a.ElementName, a.NamespaceName), m)))
                .GroupBy(t => t.Item1).ToDictionary(g => g.Key, g => g.First().Item2);
    }

    /// <summary>Exports a <see cref="NamespaceSchema"/> for an XML namespace at a version.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ParsableNamespaceSchemaAttribute : ExportAttribute
    {
        public ParsableNamespaceSchemaAttribute(string namespaceName, string version) : base(typeof(NamespaceSchema))
        {
            NamespaceName = namespaceName;
            Version = version;
        }

        public string NamespaceName { get; }

        public string Version { get; }
    }

    /// <summary>An upgrade step of an XML namespace: files saved before <see cref="Version"/> get it on load.</summary>
    public interface IXmlMutation
    {
        Version Version { get; }

        DateTime Date { get; }

        bool MutateForward(ref XElement rootElement, out IDictionary<string, Version> addedNamespaces);
    }

    /// <summary>An XML namespace the persistence reads and writes: its version and its mutations.</summary>
    public abstract class NamespaceSchema
    {
        protected NamespaceSchema(Assembly assembly)
        {
            Assembly = assembly;
            var attribute = GetType().GetCustomAttribute<ParsableNamespaceSchemaAttribute>();
            Version = attribute == null ? new Version(0, 0) : VersionExtensions.Parse(attribute.Version);
        }

        public Assembly Assembly { get; }

        /// <summary>The version files are saved with.</summary>
        public Version Version { get; protected set; }

        public abstract string NamespaceName { get; }

        public virtual string FeatureSetName => NamespaceName;

        public virtual IEnumerable<IXmlMutation> Mutations => Enumerable.Empty<IXmlMutation>();
    }
}
