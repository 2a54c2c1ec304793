// Stand-in for the host framework (NationalInstruments.SourceModel.Mutation): forward mutations and versions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using NationalInstruments.SourceModel.Persistence;

namespace NationalInstruments.SourceModel.Mutation
{
    [Flags]
    public enum MutationAttributes
    {
        None = 0,

        /// <summary>Only descendants of the root element are changed, never the root itself.</summary>
        ChildOnly = 1
    }

    public static class VersionExtensions
    {
        private static readonly Regex _productVersion = new Regex(@"^(\d+)\.(\d+)\.(\d+)(?:([dabf])(\d+))?$");

        /// <summary>Parses "6.0.0f0" (major.minor.fix, stage d/a/b/f and build) or a plain "1.2.3.4".</summary>
        public static Version Parse(string text)
        {
            var match = _productVersion.Match(text ?? string.Empty);
            if (!match.Success)
            {
                return Version.Parse(text);
            }

            int Part(int i) => int.Parse(match.Groups[i].Value, CultureInfo.InvariantCulture);
            var stage = match.Groups[4].Success ? "dabf".IndexOf(match.Groups[4].Value[0]) : 3;
            var build = match.Groups[5].Success ? Part(5) : 0;
            return new Version(Part(1), Part(2), Part(3), (stage * 10000) + build);
        }
    }

    /// <summary>A mutation that upgrades older files on load.</summary>
    public abstract class ForwardMutation : IXmlMutation
    {
        protected ForwardMutation(string version, DateTime date)
            : this(VersionExtensions.Parse(version), date)
        {
        }

        protected ForwardMutation(Version version, DateTime date)
        {
            Version = version;
            Date = date;
        }

        public Version Version { get; }

        public DateTime Date { get; }

        public abstract bool MutateForward(ref XElement rootElement, out IDictionary<string, Version> addedNamespaces);
    }

    /// <summary>Renames every element of one XML name to another.</summary>
    public class ElementRenameMutation : ForwardMutation
    {
        public ElementRenameMutation(XName oldName, XName newName, Version version, DateTime date, MutationAttributes attributes, Version newNamespaceVersion)
            : base(version, date)
        {
            OldName = oldName;
            NewName = newName;
            Attributes = attributes;
            NewNamespaceVersion = newNamespaceVersion;
        }

        public XName OldName { get; }

        public XName NewName { get; }

        public MutationAttributes Attributes { get; }

        /// <summary>The version of the new name's namespace the renamed elements conform to.</summary>
        public Version NewNamespaceVersion { get; }

        public override bool MutateForward(ref XElement rootElement, out IDictionary<string, Version> addedNamespaces)
        {
            addedNamespaces = null;
            var targets = ((Attributes & MutationAttributes.ChildOnly) != 0 ? rootElement.Descendants(OldName) : rootElement.DescendantsAndSelf(OldName)).ToList();
            foreach (var element in targets)
            {
                element.Name = NewName;
            }

            if (targets.Count > 0 && OldName.Namespace != NewName.Namespace)
            {
                addedNamespaces = new Dictionary<string, Version> { { NewName.NamespaceName, NewNamespaceVersion } };
            }

            return targets.Count > 0;
        }
    }
}
