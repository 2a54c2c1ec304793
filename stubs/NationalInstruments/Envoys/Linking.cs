// Stand-in for the host framework (NationalInstruments.Linking): qualified names and the compile cache handle.
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Envoys;

namespace NationalInstruments.Linking
{
    /// <summary>A project-relative name made of parts.</summary>
    public sealed class QualifiedName : IEquatable<QualifiedName>
    {
        public static readonly QualifiedName Empty = new QualifiedName();

        public QualifiedName(params string[] parts)
        {
            Parts = parts ?? new string[0];
        }

        public string[] Parts { get; }

        public bool Equals(QualifiedName other) => other is not null && Parts.SequenceEqual(other.Parts);

        public override bool Equals(object obj) => Equals(obj as QualifiedName);

        public override int GetHashCode() => ToString().GetHashCode();

        public override string ToString() => string.Join("\\", Parts);
    }

    /// <summary>A qualified name extended with the path of an element inside its document.</summary>
    public sealed class ExtendedQualifiedName : IEquatable<ExtendedQualifiedName>
    {
        public static readonly ExtendedQualifiedName Empty = new ExtendedQualifiedName(string.Empty);

        public ExtendedQualifiedName(string name)
        {
            Name = name ?? string.Empty;
        }

        public string Name { get; }

        public bool Equals(ExtendedQualifiedName other) => other is not null && other.Name == Name;

        public override bool Equals(object obj) => Equals(obj as ExtendedQualifiedName);

        public override int GetHashCode() => Name.GetHashCode();

        public static bool operator ==(ExtendedQualifiedName a, ExtendedQualifiedName b) => a is null ? b is null : a.Equals(b);

        public static bool operator !=(ExtendedQualifiedName a, ExtendedQualifiedName b) => !(a == b);

        public override string ToString() => Name;
    }

    public static class ExtendedQualifiedNameHelper
    {
        /// <summary>The name of a project item (its envoy name, else its definition type name).</summary>
        public static ExtendedQualifiedName CreateExtendedQualifiedName(this Envoy envoy) =>
            envoy == null ? ExtendedQualifiedName.Empty : new ExtendedQualifiedName(envoy.Name ?? envoy.ModelDefinitionType?.Name);

        /// <summary>The name of an element: unique per element object for the life of the process.</summary>
        public static ExtendedQualifiedName CreateExtendedQualifiedName(this Element element) =>
            element == null ? ExtendedQualifiedName.Empty : new ExtendedQualifiedName(element.GetType().Name + "#" + RuntimeHelpers.GetHashCode(element));

        public static ExtendedQualifiedName CreateContentExtendedQualifiedName(Envoy envoy, object contentIdentifier) =>
            new ExtendedQualifiedName(envoy.CreateExtendedQualifiedName().Name + "/" + contentIdentifier);
    }

    /// <summary>The compile cache of a project.</summary>
    public interface IPersistentCache
    {
    }
}
