// Stand-in for the host framework (NationalInstruments.SourceModel.Persistence): XML save and load of an element tree.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using NationalInstruments.Composition;
using NationalInstruments.Core;
using NationalInstruments.DynamicProperties;

namespace NationalInstruments.SourceModel.Persistence
{
    /// <summary>
    /// Writes a document's element tree to XML and reads it back. An element is written under its <c>XmlElementName</c>
    /// with an <c>Id</c>, its persisted property symbols as attributes, and its generated components as child elements;
    /// framework state (bounds, terminals and wire ends, wire comments) is written by the persistence itself. Loading
    /// applies the namespace schemas' mutations newer than the saved versions, creates each element through the
    /// <see cref="XmlParserFactoryMethodAttribute"/> factory of its XML name (framework types by their type name), sets
    /// its properties, adds its parsed components, then resolves references and wire ends and runs the fixups.
    /// </summary>
    public static class XmlPersistence
    {
        public static readonly XNamespace FrameworkNamespace = "http://www.ni.com/PlatformFramework";
        private static readonly XName _sourceFile = FrameworkNamespace + "SourceFile";
        private static readonly XName _featureSet = FrameworkNamespace + "SourceModelFeatureSet";
        private static readonly XName _parsableNamespace = FrameworkNamespace + "ParsableNamespace";
        private static readonly XName _terminal = FrameworkNamespace + "Terminal";
        private static readonly CultureInfo _inv = CultureInfo.InvariantCulture;

        #region Save

        public static void SaveFile(Element root, string path, IEnumerable<NamespaceSchema> schemas) => Save(root, schemas).Save(path);

        public static XDocument Save(Element root, IEnumerable<NamespaceSchema> schemas, ElementGenerationOptions options = null)
        {
            options = options ?? new ElementGenerationOptions();
            var tree = Collect(root, options);
            var ids = new Dictionary<Element, int>();
            Number(tree, ids);
            var body = Write(tree, ids);
            var used = new HashSet<string>(body.DescendantsAndSelf().Select(e => e.Name.NamespaceName));
            var features = new XElement(_featureSet, (schemas ?? Enumerable.Empty<NamespaceSchema>())
                .Where(s => used.Contains(s.NamespaceName))
                .GroupBy(s => s.NamespaceName)
                .Select(g => new XElement(_parsableNamespace, new XAttribute("Name", g.Key), new XAttribute("Version", g.First().Version.ToString()))));
            return new XDocument(new XElement(_sourceFile, features, body));
        }

        private sealed class Generated
        {
            public Element Element;
            public List<Generated> Children = new List<Generated>();
        }

        private static Generated Collect(Element element, ElementGenerationOptions options)
        {
            var node = new Generated { Element = element };
            foreach (var component in element.ComponentsForGenerate(options) ?? Enumerable.Empty<Element>())
            {
                if (component == null || component is Terminal || component.DoNotGenerateThisElement(options) || IsWireShape(element, component))
                {
                    continue;
                }

                node.Children.Add(Collect(component, options));
            }

            return node;
        }

        private static bool IsWireShape(Element owner, Element component) => owner is Wire && (component is WireJoint || component is WireSegment);

        private static void Number(Generated node, Dictionary<Element, int> ids)
        {
            ids[node.Element] = ids.Count + 1;
            node.Children.ForEach(c => Number(c, ids));
        }

        private static XElement Write(Generated node, Dictionary<Element, int> ids)
        {
            var element = node.Element;
            var xml = new XElement(element.XmlElementName, new XAttribute("Id", ids[element]));
            if (element is Content content)
            {
                xml.SetAttributeValue("Bounds", FormatRect(content.Bounds));
            }

            if (element is WireComment comment)
            {
                xml.SetAttributeValue("Text", comment.Text);
                xml.SetAttributeValue("Point", FormatPoint(comment.Point));
                if (comment.AttachedTo is Element attached && ids.TryGetValue(attached, out var attachedId))
                {
                    xml.SetAttributeValue("AttachedTo", attachedId);
                }
            }

            if (element is Label label)
            {
                xml.SetAttributeValue("Text", label.Text);
            }

            if (element is BorderNode borderNode)
            {
                xml.SetAttributeValue("Docking", borderNode.Docking);
            }

            foreach (var symbol in PropertySymbol.GetSymbols(element.GetType()).Where(s => s.IsPersisted))
            {
                var text = SerializeValue(symbol, symbol.GetValue(element), ids);
                if (text != null)
                {
                    xml.SetAttributeValue(symbol.Name, text);
                }
            }

            var terminals = element.Components.OfType<Terminal>().ToList();
            for (var i = 0; i < terminals.Count; i++)
            {
                xml.Add(WriteTerminal(terminals[i], i, element is Wire, ids));
            }

            xml.Add(node.Children.Select(c => Write(c, ids)));
            return xml;
        }

        private static string SerializeValue(PropertySymbol symbol, object value, Dictionary<Element, int> ids)
        {
            if (symbol.Serializer is ElementReferenceSerializer)
            {
                var referenced = value is Element single ? new[] { single } : (value as System.Collections.IEnumerable)?.OfType<Element>().ToArray();
                var known = referenced?.Where(ids.ContainsKey).Select(e => ids[e].ToString(_inv)).ToList();
                return known == null || known.Count == 0 ? null : string.Join(" ", known);
            }

            return (symbol.Serializer as PropertySerializer)?.Serialize(value);
        }

        private static XElement WriteTerminal(Terminal terminal, int index, bool wireEnd, Dictionary<Element, int> ids)
        {
            var xml = new XElement(_terminal, new XAttribute("Index", index), new XAttribute("Direction", terminal.Direction), new XAttribute("Hotspot", FormatPoint(terminal.Hotspot)));
            if (terminal.TerminalIdentifier != null)
            {
                xml.SetAttributeValue("Identifier", terminal.TerminalIdentifier);
            }

            var connected = terminal.ConnectedTerminal;
            if (wireEnd && connected?.Owner != null && ids.TryGetValue(connected.Owner, out var ownerId))
            {
                xml.SetAttributeValue("ConnectedTo", ownerId.ToString(_inv) + ":" + connected.Owner.Components.OfType<Terminal>().ToList().IndexOf(connected).ToString(_inv));
            }

            return xml;
        }

        #endregion

        #region Load

        public static Element LoadFile(string path, ICompositionHost host, IEnumerable<NamespaceSchema> schemas, params Assembly[] factoryAssemblies)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("The document does not exist: " + path, path);
            }

            return Load(XDocument.Load(path), host, schemas, factoryAssemblies);
        }

        /// <summary>Reads a document written by <see cref="Save"/> (or a bare element tree), upgrading it first.</summary>
        public static Element Load(XDocument document, ICompositionHost host, IEnumerable<NamespaceSchema> schemas, params Assembly[] factoryAssemblies)
        {
            var root = new XElement(document.Root);
            if (root.Name != _sourceFile)
            {
                root = new XElement(_sourceFile, root);
            }

            ApplyMutations(ref root, ReadVersions(root), schemas);
            var body = root.Elements().FirstOrDefault(e => e.Name != _featureSet) ?? throw new InvalidDataException("The document holds no element.");
            var context = new ParseContext(host ?? CompositionHost.Default, FindParserFactories(factoryAssemblies));
            Element result;
            Element.Parsing = true;
            try
            {
                result = context.Parse(body) ?? throw new InvalidDataException("No parser factory for the XML element " + body.Name + ".");
            }
            finally
            {
                Element.Parsing = false;
            }
            context.Complete(result);
            return result;
        }

        /// <summary>The namespace versions a document was saved with.</summary>
        public static IDictionary<string, Version> ReadVersions(XElement sourceFile)
        {
            var versions = new Dictionary<string, Version>();
            foreach (var entry in sourceFile.Element(_featureSet)?.Elements(_parsableNamespace) ?? Enumerable.Empty<XElement>())
            {
                versions[(string)entry.Attribute("Name")] = Mutation.VersionExtensions.Parse((string)entry.Attribute("Version"));
            }

            return versions;
        }

        /// <summary>Applies, oldest first, every mutation of each schema newer than the version its namespace was saved with (none saved: all).</summary>
        public static bool ApplyMutations(ref XElement root, IDictionary<string, Version> savedVersions, IEnumerable<NamespaceSchema> schemas)
        {
            var mutated = false;
            foreach (var schema in (schemas ?? Enumerable.Empty<NamespaceSchema>()).GroupBy(s => s.NamespaceName).Select(g => g.First()))
            {
                var saved = savedVersions != null && savedVersions.TryGetValue(schema.NamespaceName, out var v) ? v : new Version(0, 0);
                foreach (var mutation in (schema.Mutations ?? Enumerable.Empty<IXmlMutation>()).Where(m => m != null && m.Version > saved).OrderBy(m => m.Version))
                {
                    mutated |= mutation.MutateForward(ref root, out _);
                }
            }

            return mutated;
        }

        /// <summary>The parser factories of the given assemblies and of the stand-in, by XML name.</summary>
        public static IDictionary<XName, MethodInfo> FindParserFactories(IEnumerable<Assembly> assemblies)
        {
            var factories = new Dictionary<XName, MethodInfo>();
            foreach (var assembly in (assemblies ?? Enumerable.Empty<Assembly>()).Append(typeof(Element).Assembly).Where(a => a != null).Distinct())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }

                foreach (var method in types.SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)))
                {
                    foreach (var attribute in method.GetCustomAttributes<XmlParserFactoryMethodAttribute>())
                    {
                        factories[attribute.XmlName] = method;
                    }
                }
            }

            return factories;
        }

        private sealed class ParseContext
        {
            private readonly ICompositionHost _host;
            private readonly IDictionary<XName, MethodInfo> _factories;
            private readonly FixupRegistrar _registrar = new FixupRegistrar();
            private readonly Dictionary<string, Element> _byId = new Dictionary<string, Element>();
            private readonly List<Action> _references = new List<Action>();
            private readonly List<Tuple<Wire, string>> _wireEnds = new List<Tuple<Wire, string>>();

            public ParseContext(ICompositionHost host, IDictionary<XName, MethodInfo> factories)
            {
                _host = host;
                _factories = factories;
            }

            public Element Parse(XElement xml)
            {
                var element = Create(xml.Name);
                if (element == null)
                {
                    return null;
                }

                var id = (string)xml.Attribute("Id");
                if (id != null)
                {
                    _byId[id] = element;
                }

                ReadFrameworkState(xml, element);
                foreach (var symbol in PropertySymbol.GetSymbols(element.GetType()).Where(s => s.IsPersisted))
                {
                    var text = (string)xml.Attribute(symbol.Name);
                    if (text == null)
                    {
                        continue;
                    }

                    if (symbol.Serializer is ElementReferenceSerializer reference)
                    {
                        var target = element;
                        _references.Add(() => SetReference(target, symbol, reference, text));
                    }
                    else if (symbol.Serializer is PropertySerializer serializer)
                    {
                        symbol.SetValue(element, serializer.Deserialize(text));
                    }
                }

                foreach (var child in xml.Elements())
                {
                    if (child.Name == _terminal)
                    {
                        ReadTerminal(child, element);
                        continue;
                    }

                    var component = Parse(child);
                    if (component != null)
                    {
                        element.AddComponentFromParse(component);
                    }
                }

                return element;
            }

            /// <summary>Resolves references and wire ends (the id-reference fixup), then runs the elements' fixups.</summary>
            public void Complete(Element root)
            {
                _references.ForEach(r => r());
                foreach (var end in _wireEnds)
                {
                    var terminal = FindTerminal(end.Item2);
                    if (terminal != null)
                    {
                        end.Item1.ConnectTerminal(terminal);
                    }
                }

                _registrar.RunFixups();
            }

            private Element Create(XName name)
            {
                if (_factories.TryGetValue(name, out var factory))
                {
                    var info = new ElementCreateInfo { ForParse = true, Host = _host, FixupRegistrar = _registrar };
                    return (Element)factory.Invoke(null, new object[] { info });
                }

                if (name.Namespace != FrameworkNamespace)
                {
                    return null;
                }

                var type = typeof(Element).Assembly.GetTypes().FirstOrDefault(t => t.Name == name.LocalName && typeof(Element).IsAssignableFrom(t) && !t.IsAbstract
                    && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null);
                return type == null ? null : (Element)Activator.CreateInstance(type, nonPublic: true);
            }

            private void ReadFrameworkState(XElement xml, Element element)
            {
                var bounds = (string)xml.Attribute("Bounds");
                if (bounds != null && element is Content content)
                {
                    var p = ParseNumbers(bounds);
                    content.Bounds = new SMRect(p[0], p[1], p[2], p[3]);
                }

                if (element is WireComment comment)
                {
                    comment.Text = (string)xml.Attribute("Text") ?? string.Empty;
                    var point = (string)xml.Attribute("Point");
                    if (point != null)
                    {
                        var p = ParseNumbers(point);
                        comment.Point = new SMPoint(p[0], p[1]);
                    }

                    var attached = (string)xml.Attribute("AttachedTo");
                    if (attached != null)
                    {
                        _references.Add(() => comment.AttachedTo = _byId.TryGetValue(attached, out var target) ? target as IViewElement : null);
                    }
                }

                if (element is Label label && xml.Attribute("Text") != null)
                {
                    label.Text = (string)xml.Attribute("Text");
                }

                if (element is BorderNode borderNode && Enum.TryParse<BorderNodeDocking>((string)xml.Attribute("Docking"), out var docking))
                {
                    borderNode.Docking = docking;
                }
            }

            /// <summary>A node's terminal updates the terminal its constructor made at that position (or adds one); a wire end is joined later.</summary>
            private void ReadTerminal(XElement xml, Element owner)
            {
                if (owner is Wire wire)
                {
                    var connectedTo = (string)xml.Attribute("ConnectedTo");
                    if (connectedTo != null)
                    {
                        _wireEnds.Add(Tuple.Create(wire, connectedTo));
                    }

                    return;
                }

                var index = (int)xml.Attribute("Index");
                var direction = Enum.TryParse<Direction>((string)xml.Attribute("Direction"), out var d) ? d : Direction.Input;
                var hotspot = ParseNumbers((string)xml.Attribute("Hotspot") ?? "0,0");
                var identifier = (string)xml.Attribute("Identifier");
                var terminal = owner.Components.OfType<Terminal>().ElementAtOrDefault(index);
                if (terminal == null)
                {
                    if (owner is not Node node)
                    {
                        return;
                    }

                    terminal = node.AddTerminal(identifier);
                }

                terminal.TerminalIdentifier = identifier;
                terminal.Direction = direction;
                terminal.Hotspot = new SMPoint(hotspot[0], hotspot[1]);
            }

            private Terminal FindTerminal(string reference)
            {
                var parts = reference.Split(':');
                return parts.Length == 2 && _byId.TryGetValue(parts[0], out var owner)
                    ? owner.Components.OfType<Terminal>().ElementAtOrDefault(int.Parse(parts[1], _inv))
                    : null;
            }

            private void SetReference(Element element, PropertySymbol symbol, ElementReferenceSerializer serializer, string text)
            {
                var targets = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(id => _byId.TryGetValue(id, out var e) ? e : null).Where(e => e != null).ToList();
                symbol.SetValue(element, serializer.Multiple ? targets : (object)targets.FirstOrDefault());
            }
        }

        #endregion

        private static string FormatRect(SMRect r) => string.Join(",", new[] { r.Left, r.Top, r.Width, r.Height }.Select(v => v.ToString("R", _inv)));

        private static string FormatPoint(SMPoint p) => p.X.ToString("R", _inv) + "," + p.Y.ToString("R", _inv);

        private static double[] ParseNumbers(string text) => text.Split(',').Select(s => double.Parse(s, _inv)).ToArray();
    }
}
