// Stand-in for the host framework (NationalInstruments.SourceModel): element tree, ownership, properties and change notification.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using NationalInstruments.Composition;
using NationalInstruments.Core;
using NationalInstruments.DynamicProperties;

namespace NationalInstruments.SourceModel
{
    public enum ElementState
    {
        Normal,
        Deleted,
        Writable
    }

    public enum StopAtAncestor
    {
        None,
        Diagram,
        ModelRoot
    }

    /// <summary>Receives the changes of the elements it observes.</summary>
    public interface IModelObserver
    {
        void ModelPropertyChanged(Element modelElement, string propertyName, TransactionItem transactionItem);

        void ComponentAdded(Element owner, Element newComponent, int insertedAtIndex, TransactionItem transactionItem);

        void ComponentRemoved(Element owner, Element oldComponent, TransactionItem transactionItem);
    }

    public interface IDocumentation
    {
    }

    public interface IDataItemOwner
    {
    }

    public interface IMergeTarget
    {
    }

    public class MergeScriptResolver
    {
        public string GetUniqueName(string name, IDataItemOwner owner, IEnumerable<string> existingNames)
        {
            var names = new HashSet<string>(existingNames);
            if (!names.Contains(name))
            {
                return name;
            }

            var i = 1;
            while (names.Contains(name + i))
            {
                i++;
            }

            return name + i;
        }
    }

    public struct ElementIdentifier : IEquatable<ElementIdentifier>
    {
        public ElementIdentifier(int value)
        {
            Value = value;
        }

        public int Value { get; }

        public bool IsDefault() => Value == 0;

        public bool Equals(ElementIdentifier other) => Value == other.Value;

        public override bool Equals(object obj) => obj is ElementIdentifier i && Equals(i);

        public override int GetHashCode() => Value;

        public override string ToString() => Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>The components of an element: inserting sets the component's owner.</summary>
    public class OwnerComponentCollection : Collection<Element>
    {
        public OwnerComponentCollection(Element owner)
        {
            Owner = owner;
        }

        public Element Owner { get; }

        protected override void InsertItem(int index, Element item)
        {
            if (item == null || Contains(item))
            {
                return;
            }

            // A move is one owner change: the element leaves its old owner's list here and is told of
            // both owners when inserted.
            if (item.Owner?.Components is OwnerComponentCollection oldCollection)
            {
                oldCollection.Items.Remove(item);
            }

            base.InsertItem(index, item);
            Owner.ComponentWasInserted(item, index);
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            Owner.ComponentWasRemoved(item);
        }

        protected override void SetItem(int index, Element item)
        {
            RemoveItem(index);
            InsertItem(index, item);
        }

        protected override void ClearItems()
        {
            while (Count > 0)
            {
                RemoveItem(Count - 1);
            }
        }
    }

    /// <summary>Base of every model element: owner and components, properties, transactions and visits.</summary>
    public abstract class Element : INotifyPropertyChanged
    {
        private OwnerComponentCollection _defaultComponents;
        private List<IModelObserver> _observers;
        private ICompositionHost _host;
        private TransactionManager _ownTransactionManager;
        private bool _attached;
        private static int _lastIdentifier;

        /// <summary>True while the persistence parses a document: no transaction runs then, so parsed components are added untransacted.</summary>
        [ThreadStatic]
        internal static bool Parsing;

        public event PropertyChangedEventHandler PropertyChanged;

        public Element Owner { get; private set; }

        public ElementState State { get; private set; } = ElementState.Normal;

        /// <summary>The components of this element; overrides return an OwnerComponentCollection of their own.</summary>
        public virtual IEnumerable<Element> Components => _defaultComponents ?? (_defaultComponents = new OwnerComponentCollection(this));

        public virtual XName XmlElementName => XName.Get(GetType().Name, "http://www.ni.com/PlatformFramework");

        public ElementIdentifier Identifier { get; set; }

        public virtual bool UsesUniqueIdentifier => true;

        public void UpdateUniqueIdentifier() => Identifier = new ElementIdentifier(System.Threading.Interlocked.Increment(ref _lastIdentifier));

        public Definition Definition => GetFirstSelfAndAncestorOfType<Definition>();

        public ICompositionHost Host
        {
            get
            {
                var definition = Definition;
                return (definition != null && definition != this ? definition.Host : null) ?? _host ?? Owner?.Host;
            }
            protected set => _host = value;
        }

        public IElementServices ElementServices => new ElementServices(this);

        public ITransactionManager TransactionManager
        {
            get
            {
                var root = this;
                while (root.Owner != null)
                {
                    root = root.Owner;
                }

                return root._ownTransactionManager ?? (root._ownTransactionManager = new TransactionManager(root));
            }
        }

        public IDocumentation Documentation => CreateDocumentation();

        protected virtual IDocumentation CreateDocumentation() => null;

        protected virtual void Init(IElementCreateInfo info)
        {
            if (info?.Host != null)
            {
                _host = info.Host;
            }
        }

        public static PropertySymbol ExposeStaticProperty<T>(string name, Func<T, object> getter, Action<T, object> setter, object serializer, object defaultValue = null, PropertySymbolAttributes attributes = PropertySymbolAttributes.None)
            where T : Element
        {
            return new PropertySymbol(typeof(T), name, e => getter((T)e), (e, v) => setter((T)e, v), serializer, defaultValue, attributes);
        }

        public object GetPropertyValue(PropertySymbol symbol) => symbol.GetValue(this);

        public void SetPropertyValue(PropertySymbol symbol, object value) => symbol.SetValue(this, value);

        #region Components
        public bool HasOwner => Owner != null;

        /// <summary>Moves this element under a new owner.</summary>
        public virtual void ReparentUnder(Element newOwner)
        {
            Owner?.RemoveComponent(this);
            newOwner?.AddComponent(this);
        }

        protected virtual TransactionHints GetTransactionHintsForOwnerChange(Element oldOwner) => TransactionHints.Semantic | TransactionHints.Visual;

        public void AddComponent(Element component) => InsertComponent(Components.Count(), component);

        public void InsertComponent(int index, Element component)
        {
            if (component == null)
            {
                return;
            }

            if (Components is IList<Element> list)
            {
                list.Insert(Math.Min(index, list.Count), component);
            }
            else
            {
                throw new InvalidOperationException(GetType().Name + " has a fixed set of components.");
            }
        }

        public void RemoveComponent(Element component)
        {
            if (component != null && Components is IList<Element> list)
            {
                list.Remove(component);
            }
        }

        /// <summary>Entry point for the parser: adds a parsed component the way the element wants it.</summary>
        public void AddComponentFromParse(Element component) => AddParsedComponent(component);

        protected virtual void AddParsedComponent(Element component) => AddComponent(component);

        public virtual IEnumerable<Element> ComponentsForGenerate(ElementGenerationOptions options) => Components;

        public virtual bool DoNotGenerateThisElement(ElementGenerationOptions options) => false;

        internal void ComponentWasInserted(Element component, int index)
        {
            var oldOwner = component.Owner;
            component.Owner = this;
            if (component.State == ElementState.Deleted)
            {
                component.State = ElementState.Normal;
            }

            component.Attach();
            var item = new OwnerComponentTransactionItem(component, oldOwner, this);
            TransactionRecruiter.Enlist(item);
            if (!Parsing)
            {
                component.OnPropertyTransacted(item);
            }
            component.OnOwnerChangedFromNewTransaction(oldOwner);
            component.OnEveryOwnerChangedNonTransacting(oldOwner);
            OnComponentInserted(component);
            oldOwner?.OnComponentRemoved(component);
            oldOwner?.NotifyObservers(o => o.ComponentRemoved(oldOwner, component, item));
            NotifyObservers(o => o.ComponentAdded(this, component, index, item));
        }

        internal void ComponentWasRemoved(Element component)
        {
            component.Owner = null;
            var item = new OwnerComponentTransactionItem(component, this, null);
            TransactionRecruiter.Enlist(item);
            component.OnPropertyTransacted(item);
            component.OnOwnerChangedFromNewTransaction(this);
            component.OnEveryOwnerChangedNonTransacting(this);
            OnComponentRemoved(component);
            NotifyObservers(o => o.ComponentRemoved(this, component, item));
        }

        private void Attach()
        {
            if (!_attached)
            {
                _attached = true;
                OnFirstAttach();
            }
        }

        protected virtual void OnFirstAttach()
        {
            if (UsesUniqueIdentifier && Identifier.IsDefault())
            {
                UpdateUniqueIdentifier();
            }
        }

        protected virtual void OnComponentInserted(Element component)
        {
        }

        protected virtual void OnComponentRemoved(Element component)
        {
        }

        protected virtual void OnOwnerChangedFromNewTransaction(Element oldOwner)
        {
        }

        protected virtual void OnEveryOwnerChangedNonTransacting(Element oldOwner)
        {
        }

        /// <summary>Called for each transaction item enlisted for this element, as it is enlisted.</summary>
        protected virtual void OnPropertyTransacted(TransactionItem item)
        {
        }

        internal void PropertyWasTransacted(TransactionItem item) => OnPropertyTransacted(item);

        protected virtual void OnDeleting()
        {
        }

        public virtual void Delete()
        {
            if (State == ElementState.Deleted)
            {
                return;
            }

            OnDeleting();
            Owner?.RemoveComponent(this);
            State = ElementState.Deleted;
        }
        #endregion

        #region Tree queries
        public IEnumerable<Element> GetSelfAndAncestors()
        {
            for (var e = this; e != null; e = e.Owner)
            {
                yield return e;
            }
        }

        /// <summary>The ancestors, nearest first; ModelRoot stops below the root (the definition).</summary>
        public IEnumerable<Element> GetAncestors(StopAtAncestor stopAt = StopAtAncestor.None)
        {
            for (var e = Owner; e != null; e = e.Owner)
            {
                if (stopAt == StopAtAncestor.ModelRoot && e.Owner == null)
                {
                    yield break;
                }

                yield return e;
                if (stopAt == StopAtAncestor.Diagram && e is Diagram)
                {
                    yield break;
                }
            }
        }

        public T GetFirstAncestorOfType<T>(StopAtAncestor stopAt = StopAtAncestor.None)
            where T : class
        {
            for (var e = Owner; e != null; e = e.Owner)
            {
                if (e is T found)
                {
                    return found;
                }

                if (stopAt == StopAtAncestor.Diagram && e is Diagram)
                {
                    return null;
                }
            }

            return null;
        }

        public T GetFirstSelfAndAncestorOfType<T>()
            where T : class
        {
            return this as T ?? GetFirstAncestorOfType<T>();
        }

        public IEnumerable<Element> GetDescendantsBreadthFirst(Func<Element, bool> filter = null)
        {
            var queue = new Queue<Element>(Components);
            while (queue.Count > 0)
            {
                var element = queue.Dequeue();
                if (filter == null || filter(element))
                {
                    yield return element;
                }

                foreach (var child in element.Components)
                {
                    queue.Enqueue(child);
                }
            }
        }

        public IDataItemOwner GetDataItemOwner() => GetFirstSelfAndAncestorOfType<IDataItemOwner>() ?? Definition as IDataItemOwner;
        #endregion

        #region Change notification
        public void AddObserver(IModelObserver observer)
        {
            (_observers ?? (_observers = new List<IModelObserver>())).Add(observer);
        }

        public void RemoveObserver(IModelObserver observer) => _observers?.Remove(observer);

        private void NotifyObservers(Action<IModelObserver> action)
        {
            if (_observers != null)
            {
                foreach (var observer in _observers.ToList())
                {
                    action(observer);
                }
            }
        }

        internal void RaisePropertyChanged(string propertyName, TransactionItem item)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            NotifyObservers(o => o.ModelPropertyChanged(this, propertyName, item));
        }
        #endregion

        public virtual void AcceptVisitor(IElementVisitor visitor) => visitor.VisitElement(this);

        public virtual void ProcessItem(MergeScriptResolver resolver, IMergeTarget target, Element startingMergeLocation)
        {
        }

        public override string ToString() => GetType().Name;
    }

    internal sealed class ElementServices : IElementServices
    {
        private readonly Element _element;

        public ElementServices(Element element)
        {
            _element = element;
        }

        public Definition Definition => _element.Definition;

        public ICompositionHost Host => _element.Host;

        public NationalInstruments.SourceModel.Envoys.Envoy ReferencingEnvoy => Definition?.ReferencingEnvoy;
    }

    public interface IElementServices
    {
        Definition Definition { get; }

        ICompositionHost Host { get; }

        NationalInstruments.SourceModel.Envoys.Envoy ReferencingEnvoy { get; }
    }

    public class ElementGenerationOptions
    {
    }

    public interface IElementCreateInfo
    {
        bool ForParse { get; }

        ICompositionHost Host { get; }

        FixupRegistrar FixupRegistrar { get; }
    }

    public class ElementCreateInfo : IElementCreateInfo
    {
        /// <summary>The host new elements get when none is given; the composition host sets it.</summary>
        public static ICompositionHost DefaultHost { get; set; }

        public static ElementCreateInfo ForNew => new ElementCreateInfo { Host = DefaultHost ?? NationalInstruments.Composition.CompositionHost.Default };

        public bool ForParse { get; set; }

        public ICompositionHost Host { get; set; }

        public FixupRegistrar FixupRegistrar { get; set; } = new FixupRegistrar();
    }

    public delegate void ElementFixup(Element element, IElementServices services);

    /// <summary>Collects the fixups elements register while parsing and runs them once the tree is read.</summary>
    public class FixupRegistrar
    {
        private readonly List<Tuple<Element, ElementFixup, string>> _postParse = new List<Tuple<Element, ElementFixup, string>>();
        private readonly List<Tuple<Element, ElementFixup>> _parseComplete = new List<Tuple<Element, ElementFixup>>();
        private readonly List<string> _order = new List<string>();

        public void RegisterParseCompleteFixup(Element element, ElementFixup fixup) => _parseComplete.Add(Tuple.Create(element, fixup));

        public void RegisterPostParseFixup(Element element, ElementFixup fixup, string name) => _postParse.Add(Tuple.Create(element, fixup, name));

        public void AddPostParseFixupOrder(string before, string after)
        {
            foreach (var name in new[] { before, after })
            {
                if (!_order.Contains(name))
                {
                    _order.Add(name);
                }
            }
        }

        /// <summary>Runs the post-parse fixups (in their registered order), then the parse-complete ones.</summary>
        public void RunFixups(Func<Element, IElementServices> services = null)
        {
            services = services ?? (e => e.ElementServices);
            foreach (var fixup in _postParse.OrderBy(f => _order.IndexOf(f.Item3)).ToList())
            {
                fixup.Item2(fixup.Item1, services(fixup.Item1));
            }

            foreach (var fixup in _parseComplete.ToList())
            {
                fixup.Item2(fixup.Item1, services(fixup.Item1));
            }

            _postParse.Clear();
            _parseComplete.Clear();
        }
    }

    public static class ResourceBasedDocumentation
    {
        public static IDocumentation Retrieve(ICompositionHost host, object element, string title = null) => null;
    }
}
