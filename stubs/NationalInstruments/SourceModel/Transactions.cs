// Stand-in for the host framework (NationalInstruments.SourceModel): transactions, transaction items and batch rules.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using NationalInstruments.Core;

namespace NationalInstruments.SourceModel
{
    [Flags]
    public enum TransactionHints
    {
        None = 0,
        Semantic = 1,
        Visual = 2
    }

    public enum TransactionItemCallbackReason
    {
        Undo,
        Redo
    }

    public enum TransactionState
    {
        Executed,
        Undone
    }

    public enum TransactionPurpose
    {
        User,
        NonUser,
        Geometric,
        Semantic,
        NoUndo,
        NonInteractive,
        UiCommit
    }

    /// <summary>One recorded change of an element.</summary>
    public class TransactionItem
    {
        public TransactionItem(Element element, string propertyName, TransactionHints hints)
        {
            TargetElement = element;
            PropertyName = propertyName;
            Hints = hints;
        }

        public Element TargetElement { get; }

        public string PropertyName { get; }

        public TransactionHints Hints { get; set; }

        public TransactionState State { get; internal set; } = TransactionState.Executed;

        public PropertyChange<TValue> AsPropertyChange<T, TValue>(string propertyName)
            where T : Element
        {
            var valid = TargetElement is T && PropertyName == propertyName && this is PropertyTransactionItem<TValue>;
            var item = this as PropertyTransactionItem<TValue>;
            return valid ? new PropertyChange<TValue>(true, item.OldValue, item.NewValue) : default;
        }

        public OwnerChange<T, TOwner> AsOwnerChange<T, TOwner>()
            where T : Element
            where TOwner : Element
        {
            var item = this as OwnerComponentTransactionItem;
            var valid = item != null && item.TargetElement is T && (item.NewOwner is TOwner || (item.NewOwner == null && item.OldOwner is TOwner));
            return valid ? new OwnerChange<T, TOwner>(true, (T)item.TargetElement, item.OldOwner as TOwner, item.NewOwner as TOwner) : default;
        }

        /// <summary>Reverts the change as an undo does: the item is then in the Undone state.</summary>
        internal virtual void UndoItem()
        {
            State = TransactionState.Undone;
        }
    }

    public struct PropertyChange<TValue>
    {
        public PropertyChange(bool isValid, TValue oldValue, TValue newValue)
        {
            IsValid = isValid;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public bool IsValid { get; }

        public TValue OldValue { get; }

        public TValue NewValue { get; }
    }

    public struct OwnerChange<T, TOwner>
    {
        public OwnerChange(bool isValid, T element, TOwner oldOwner, TOwner newOwner)
        {
            IsValid = isValid;
            Element = element;
            OldOwner = oldOwner;
            NewOwner = newOwner;
        }

        public bool IsValid { get; }

        public T Element { get; }

        public TOwner OldOwner { get; }

        public TOwner NewOwner { get; }
    }

    public class PropertyTransactionItem<T> : TransactionItem
    {
        private readonly Action<T, TransactionItemCallbackReason> _setter;

        public PropertyTransactionItem(Element element, string propertyName, T oldValue, T newValue, Action<T, TransactionItemCallbackReason> setter, TransactionHints hints)
            : base(element, propertyName, hints)
        {
            OldValue = oldValue;
            NewValue = newValue;
            _setter = setter;
        }

        public T OldValue { get; }

        public T NewValue { get; }

        public void Undo() => _setter?.Invoke(OldValue, TransactionItemCallbackReason.Undo);

        public void Redo() => _setter?.Invoke(NewValue, TransactionItemCallbackReason.Redo);

        /// <summary>Restores the old value and tells the element's observers, with this item.</summary>
        internal override void UndoItem()
        {
            base.UndoItem();
            Undo();
            TargetElement.RaisePropertyChanged(PropertyName, this);
        }
    }

    public class OwnerComponentTransactionItem : TransactionItem
    {
        public OwnerComponentTransactionItem(Element component, Element oldOwner, Element newOwner)
            : base(component, "Owner", TransactionHints.Semantic | TransactionHints.Visual)
        {
            OldOwner = oldOwner;
            NewOwner = newOwner;
        }

        public Element OldOwner { get; }

        public Element NewOwner { get; }

        /// <summary>Moves the component back to its old owner.</summary>
        internal override void UndoItem()
        {
            base.UndoItem();
            NewOwner?.RemoveComponent(TargetElement);
            OldOwner?.AddComponent(TargetElement);
        }
    }

    public class BoundsTransactionItem : TransactionItem
    {
        public BoundsTransactionItem(Element element, SMRect oldBounds, SMRect newBounds)
            : base(element, "Bounds", TransactionHints.Visual)
        {
            OldBounds = oldBounds;
            NewBounds = newBounds;
        }

        public SMRect OldBounds { get; }

        public SMRect NewBounds { get; }
    }

    /// <summary>Records changes in the open transaction of the element's tree and tells the element and its observers.</summary>
    public static class TransactionRecruiter
    {
        public static void EnlistPropertyItem<T>(Element element, string propertyName, T oldValue, T newValue, Action<T, TransactionItemCallbackReason> setter, TransactionHints hints)
        {
            if (element == null)
            {
                return;
            }

            var item = new PropertyTransactionItem<T>(element, propertyName, oldValue, newValue, setter, hints);
            Enlist(item);
            element.PropertyWasTransacted(item);
            element.RaisePropertyChanged(propertyName, item);
        }

        public static void EnlistNonPersistedElementChange<T>(Element element, string propertyName, T oldValue, T newValue, Action<T, TransactionItemCallbackReason> setter, TransactionHints hints)
        {
            EnlistPropertyItem(element, propertyName, oldValue, newValue, setter, hints);
        }

        public static void EnlistPropertyChanged(Element element, string propertyName)
        {
            element?.RaisePropertyChanged(propertyName, null);
        }

        internal static void Enlist(TransactionItem item)
        {
            // A removed component has no owner any more: its removal belongs to the old owner's tree.
            var element = item.TargetElement.Owner ?? (item as OwnerComponentTransactionItem)?.OldOwner ?? item.TargetElement;
            (element.TransactionManager as TransactionManager)?.Record(item);
        }
    }

    public interface IActiveTransaction : IDisposable
    {
        void Commit();

        /// <summary>Ends the transaction without committing (no undo: changes made stay).</summary>
        void Cancel();
    }

    public interface ITransactionManager
    {
        bool IsDirty { get; }

        IActiveTransaction BeginTransaction(string name, TransactionPurpose purpose = TransactionPurpose.User);

        IDisposable BeginAtomicAction();

        /// <summary>Marks the tree as saved: IsDirty is false until the next committed change.</summary>
        void MarkClean();
    }

    /// <summary>The transaction manager of an element tree (one per root element).</summary>
    public sealed class TransactionManager : ITransactionManager
    {
        private readonly Element _root;
        private Transaction _current;
        private readonly Stack<Transaction> _committed = new Stack<Transaction>();

        public TransactionManager(Element root)
        {
            _root = root;
        }

        public bool IsDirty { get; private set; }

        public IActiveTransaction BeginTransaction(string name, TransactionPurpose purpose = TransactionPurpose.User)
        {
            if (_current != null)
            {
                return new NestedTransaction();
            }

            return _current = new Transaction(this, name);
        }

        public IDisposable BeginAtomicAction() => new NestedTransaction();

        public void MarkClean() => IsDirty = false;

        /// <summary>Undoes the last committed transaction, its items in reverse order.</summary>
        public void Undo()
        {
            if (_current == null && _committed.Count > 0)
            {
                foreach (var item in Enumerable.Reverse(_committed.Pop().Items))
                {
                    item.UndoItem();
                }
            }
        }

        internal void Record(TransactionItem item) => _current?.Items.Add(item);

        internal void Commit(Transaction transaction)
        {
            if (transaction != _current)
            {
                return;
            }

            try
            {
                var rules = (_root as Definition)?.GetBatchRules() ?? Enumerable.Empty<ModelBatchRule>();
                foreach (var rule in rules)
                {
                    var context = new RuleContext(transaction, _root);
                    if (rule.InitializeForTransaction(context) != ModelBatchRuleExecuteLevels.None)
                    {
                        rule.ExecuteTransactionItems(context);
                    }
                }

                if (transaction.Items.Count > 0)
                {
                    IsDirty = true;
                    _committed.Push(transaction);
                }
            }
            finally
            {
                _current = null;
            }
        }

        internal void End(Transaction transaction)
        {
            if (transaction == _current)
            {
                _current = null;
            }
        }

        internal sealed class Transaction : IActiveTransaction
        {
            private readonly TransactionManager _manager;

            public Transaction(TransactionManager manager, string name)
            {
                _manager = manager;
                Name = name;
            }

            public string Name { get; }

            public List<TransactionItem> Items { get; } = new List<TransactionItem>();

            public void Commit() => _manager.Commit(this);

            public void Cancel() => _manager.End(this);

            public void Dispose() => _manager.End(this);
        }

        private sealed class NestedTransaction : IActiveTransaction
        {
            public void Commit()
            {
            }

            public void Cancel()
            {
            }

            public void Dispose()
            {
            }
        }

        private sealed class RuleContext : IRuleInitializeContext, IRuleExecuteContext
        {
            private readonly Transaction _transaction;
            private readonly Element _root;

            public RuleContext(Transaction transaction, Element root)
            {
                _transaction = transaction;
                _root = root;
            }

            public bool ShouldRunIntermediateRules => true;

            public IEnumerable<TransactionItem> TransactionItems => _transaction.Items.ToList();

            public bool IsRootElementUnsetOrMatches<T>()
            {
                return _root == null || _root is T || _transaction.Items.Any(i => i.TargetElement?.GetFirstSelfAndAncestorOfType<Element>() is T || i.TargetElement?.GetSelfAndAncestors().OfType<T>().Any() == true);
            }

            public TMerger MergeItems<TMerger>()
                where TMerger : ITransactionItemMerger, new()
            {
                var merger = new TMerger();
                foreach (var item in TransactionItems)
                {
                    merger.Merge(item);
                }

                return merger;
            }
        }
    }

    public enum ModelBatchRuleExecuteLevels
    {
        None,
        Intermediate,
        Application
    }

    public interface IRuleInitializeContext
    {
        bool IsRootElementUnsetOrMatches<T>();
    }

    public interface IRuleExecuteContext
    {
        bool ShouldRunIntermediateRules { get; }

        IEnumerable<TransactionItem> TransactionItems { get; }

        TMerger MergeItems<TMerger>()
            where TMerger : ITransactionItemMerger, new();
    }

    public interface ITransactionItemMerger
    {
        void Merge(TransactionItem item);
    }

    /// <summary>A rule run when a transaction of its definition commits.</summary>
    public abstract class ModelBatchRule
    {
        public abstract ModelBatchRuleExecuteLevels InitializeForTransaction(IRuleInitializeContext context);

        public abstract void ExecuteTransactionItems(IRuleExecuteContext context);
    }

    public abstract class BatchRule : ModelBatchRule
    {
        protected bool ProcessTransactionItems { get; set; } = true;

        public override void ExecuteTransactionItems(IRuleExecuteContext context)
        {
            ProcessTransactionItems = true;
            OnBeginExecuteTransactionItems(context);
        }

        protected virtual void OnBeginExecuteTransactionItems(IRuleExecuteContext context)
        {
        }
    }

    /// <summary>The framework's own rules; their work (layout, routing) has no job here.</summary>
    public class CoreBatchRule : BatchRule
    {
        public override ModelBatchRuleExecuteLevels InitializeForTransaction(IRuleInitializeContext context) => ModelBatchRuleExecuteLevels.None;

        public static void HandleBorderNodeChanges<T>(BoundsChangeMerger<BorderNode> boundsChanges)
            where T : Structure
        {
            foreach (var change in boundsChanges)
            {
                if (change.TargetElement.Structure is T)
                {
                    change.TargetElement.EnsureDocking();
                }
            }
        }
    }

    public class WiringBatchRule : CoreBatchRule
    {
    }

    public class VerticalGrowNodeBoundsRule : CoreBatchRule
    {
    }

    public class ContentBatchRule : CoreBatchRule
    {
    }

    public class WireCommentBatchRule : CoreBatchRule
    {
    }

    public interface IBatchRuleFactory
    {
        ModelBatchRule CreateRule();
    }

    public abstract class BatchRuleFactory<T> : IBatchRuleFactory
        where T : ModelBatchRule, new()
    {
        public ModelBatchRule CreateRule() => new T();
    }

    /// <summary>Exports a batch rule factory for the definitions of the given type.</summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ExportBatchRuleFactoryAttribute : ExportAttribute
    {
        public ExportBatchRuleFactoryAttribute(Type definitionType)
            : base(typeof(IBatchRuleFactory))
        {
            DefinitionType = definitionType;
        }

        public Type DefinitionType { get; }
    }

    public class BoundsChange<T>
        where T : Element
    {
        public BoundsChange(T element, SMRect oldBounds, SMRect newBounds)
        {
            TargetElement = element;
            OldBounds = oldBounds;
            NewBounds = newBounds;
        }

        public T TargetElement { get; }

        public SMRect OldBounds { get; }

        public SMRect NewBounds { get; internal set; }

        public bool IsResize => OldBounds.Width != NewBounds.Width || OldBounds.Height != NewBounds.Height;
    }

    /// <summary>The bounds changes of a transaction for elements of type T, one per element (first old, last new bounds).</summary>
    public class BoundsChangeMerger<T> : ITransactionItemMerger, IEnumerable<BoundsChange<T>>
        where T : Element
    {
        private readonly List<BoundsChange<T>> _changes = new List<BoundsChange<T>>();

        public void Merge(TransactionItem item)
        {
            if (item is BoundsTransactionItem bounds && bounds.TargetElement is T element)
            {
                var existing = _changes.FirstOrDefault(c => c.TargetElement == element);
                if (existing != null)
                {
                    existing.NewBounds = bounds.NewBounds;
                }
                else
                {
                    _changes.Add(new BoundsChange<T>(element, bounds.OldBounds, bounds.NewBounds));
                }
            }
        }

        public IEnumerator<BoundsChange<T>> GetEnumerator() => _changes.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
