using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ActiproSoftware.Text.Implementation;
using NationalInstruments.Controls;
using NationalInstruments.Core;
using NationalInstruments.DataTypes;
using NationalInstruments.DynamicProperties;
using NationalInstruments.MocCommon.SourceModel;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.FunctionalSafetySyntaxLanguages;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.ModelTranslation;
using NationalInstruments.CompactRio.FunctionalSafety.Common;
using SMPoint = NationalInstruments.Core.SMPoint;
using NationalInstruments.CompactRio.FunctionalSafety.Resources;
using CompilerDfir = NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler.Dfir;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel
{
    /// <summary>
    /// A Functional Safety Compound State
    /// </summary>
    public class CompoundState : SimpleStructure, IStateMachineDiagram, IState
    {
        /// <summary>
        /// CompoundState PropertySymbol for <see cref="SignalsCollapsed"/>.
        /// </summary>
        public static readonly PropertySymbol SignalsCollapsedPropertySymbol =
            ExposeStaticProperty<CompoundState>(nameof(SignalsCollapsed),
                obj => obj.SignalsCollapsed,
                (obj, value) => obj.SignalsCollapsed = (bool)value,
                PropertySerializers.BooleanSerializer,
                false);

        /// <summary>
        /// CompoundState PropertySymbol for <see cref="IsInitial"/>.
        /// </summary>
        public static readonly PropertySymbol IsInitialPropertySymbol =
            ExposeStaticProperty<CompoundState>(nameof(IsInitial),
                obj => obj.IsInitial,
                (obj, value) => obj.IsInitial = (bool)value,
                PropertySerializers.BooleanSerializer,
                false);

        /// <summary>
        /// CompoundState PropertySymbol for <see cref="SignalValues"/>.
        /// </summary>
        public static readonly PropertySymbol SignalValuesPropertySymbol =
            ExposeStaticProperty<CompoundState>(nameof(SignalValues),
                obj => obj.SignalValues,
                (obj, value) => obj.SignalValues = (string)value,
                PropertySerializers.StringSerializer,
                string.Empty);

        /// <summary>
        /// CompoundState PropertySymbol for <see cref="Name"/>.
        /// </summary>
        public static readonly PropertySymbol NamePropertySymbol =
            ExposeStaticProperty<CompoundState>(nameof(Name),
                obj => obj.Name,
                (obj, value) => obj.Name = (string)value,
                PropertySerializers.StringSerializer,
                LocalizedStrings.StateMachineDefaultName);

        private const string ElementName = "CompoundState";

        private const string XmlNamespace = FunctionalSafetyNamespaceSchema.ParsableNamespaceName;

        private readonly List<IState> _orderedDestinations;
        private readonly List<TransitionPersistenceInformation> _transitionsForLoad;

        private bool _collapsed = (bool)SignalsCollapsedPropertySymbol.GetDefaultValue(typeof(bool));
        private bool _isInitial = (bool)IsInitialPropertySymbol.GetDefaultValue(typeof(bool));
        private string _actions = (string)SignalValuesPropertySymbol.GetDefaultValue(typeof(string));
        private string _name = (string)NamePropertySymbol.GetDefaultValue(typeof(string));

        /// <summary>
        /// Constructor.
        /// </summary>
        protected CompoundState()
        {
            //Initialize terminal.
            this.AddTerminal(new NodeTerminal(
                Direction.Output,
                NIType.Unset,
                "o",
                new SMPoint(this.Left + (this.Width / 2.0f), this.Top + this.Height)));

            _orderedDestinations = new List<IState>();
            _transitionsForLoad = new List<TransitionPersistenceInformation>();

            Language = new FunctionalSafetySyntaxLanguage(this);
        }

        /// <summary>
        /// Lanaguage for actions.
        /// </summary>
        public SyntaxLanguage Language { get; }

        /// <summary>
        /// Value of compound state border thickness.
        /// </summary>
        public override SMThickness OuterBorderThickness => new SMThickness(6);

        /// <summary>
        /// Value of compound state XML element name.
        /// </summary>
        public override XName XmlElementName => XName.Get(ElementName, XmlNamespace);

        /// <summary>
        /// Push a parsed component.
        /// </summary>
        /// <param name="component">Component to add to compound state.</param>
        protected override void AddParsedComponent(Element component)
        {
            // Saved priority records are held back here rather than added as children; they are
            // consumed by ParseCompleteFixup and never become model components.
            if (component is TransitionPersistenceInformation transitionInfo)
            {
                _transitionsForLoad.Add(transitionInfo);
                return;
            }

            base.AddParsedComponent(component);
        }

        /// <summary>
        /// Gets all components that should get persisted to disk.
        /// </summary>
        /// <param name="options">Options for persisting out these components.</param>
        /// <returns>Elements.</returns>
        public override IEnumerable<Element> ComponentsForGenerate(ElementGenerationOptions options)
        {
            // Priorities are written 1-based in the order of _orderedDestinations, and a
            // destination with no matching border-node input is skipped without using up a
            // number, so the saved priorities stay contiguous.
            var index = 1;

            foreach (var state in _orderedDestinations)
            {
                var sourceTerminal = BorderNodes?.SelectMany(b => b.InputTerminals).FirstOrDefault(borderInput =>
                {
                    // This searches for the first transition going to this destination, so if two
                    // transitions share a destination only one terminal is matched for both.
                    var transition = Transitions?.FirstOrDefault(y => y?.DestinationState?.Equals(state) is true);
                    return transition != null && transition.InputTerminals.Select(input => input?.ConnectedTerminal).Contains(borderInput);
                });

                // A destination whose transition is no longer reachable from a border-node input
                // produces no record and is dropped from the saved order.
                if (sourceTerminal != null)
                {
                    yield return new TransitionPersistenceInformation
                    {
                        Priority = index++,
                        SourceTerminalName = sourceTerminal.TerminalIdentifier ?? string.Empty
                    };
                }
            }

            // Priority records are yielded before the base components so they are written ahead of
            // the normal child elements.
            foreach (var element in base.ComponentsForGenerate(options))
            {
                yield return element;
            }
        }

        /// <summary>
        /// This function is called when a component is inserted.
        /// </summary>
        /// <param name="component">Element being inserted.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly", Justification = "Writes information to the model.")]
        protected override void OnComponentInserted(Element component)
        {
            base.OnComponentInserted(component);

            if (component is BorderNode node)
            {
                // Names of every other border node's terminals are collected and sorted so that
                // CreateUniqueNameForSortedCollection can search them and return an insertion
                // index that keeps the list sorted.
                var allTerminalNames =
                    BorderNodes.Where(b => b != node)
                                .SelectMany(b => b.Terminals)
                                .Select(t => t.TerminalIdentifier)
                                .Select(UniqueNameHelpers.CreateUniqueName)
                                .ToList();

                allTerminalNames.Sort();

                foreach (var terminal in node.Terminals)
                {
                    var newTerminalNameSuggestion = UniqueNameHelpers.CreateUniqueName(terminal.TerminalIdentifier);
                    // Each new name is inserted into the sorted list before the next terminal is
                    // named, so two terminals on the same inserted node cannot receive the same
                    // name.
                    var newTerminalName = UniqueNameHelpers.CreateUniqueNameForSortedCollection(allTerminalNames, newTerminalNameSuggestion, out var insertIndex);
                    allTerminalNames.Insert(insertIndex, newTerminalName);
                    terminal.TerminalIdentifier = newTerminalName.ToString();
                }
            }
        }

        /// <summary>
        /// This function creates CompoundState. It is also a factory element.
        /// </summary>
        /// <param name="info">Info structure with the create information.</param>
        /// <returns>CompoundState.</returns>
        [XmlParserFactoryMethod(ElementName, XmlNamespace)]
        public static CompoundState Create(IElementCreateInfo info)
        {
            var compoundState = new CompoundState();

            compoundState.Init(info);

            return compoundState;
        }

        /// <summary>
        /// Init function called before ParseCompleteFixup.
        /// </summary>
        /// <param name="info">Info used to initialize.</param>
        protected override void Init(IElementCreateInfo info)
        {
            base.Init(info);

            // A newly created or parsed state always starts as non-initial; when parsing, the
            // persisted property value is applied after this point.
            _isInitial = false;

            if (info.ForParse)
            {
                info.FixupRegistrar.RegisterParseCompleteFixup(this, ParseCompleteFixup);
            }
        }

        /// <summary>
        /// Runs once the whole element tree has been parsed, because the saved source terminal
        /// names can only be resolved after border nodes and their connected transitions exist.
        /// </summary>
        private void ParseCompleteFixup(Element element, IElementServices services)
        {
            CreateLabel();
            Label.Text = _name;

            this.EnsureView(EnsureViewHints.Required | EnsureViewHints.BorderNodes);

            // Each transition adds its priority element here, after views and border nodes exist,
            // so that the priority display can find its source state.
            Transitions.ForEach(t => t.AddPriority(this));

            // The saved priorities are applied in ascending order, so each destination is inserted
            // at the position it had when saved; applying them out of order would shift earlier
            // insertions.
            _transitionsForLoad.Sort((t1, t2) => t1.Priority.CompareTo(t2.Priority));

            // The index is renumbered from 1 rather than taken from the saved value, so entries
            // whose terminal or transition no longer resolves leave no gaps. For example, saved
            // priorities 1, 2, 4 become 1, 2, 3.
            var index = 1;
            _transitionsForLoad.ForEach(t =>
            {
                if (BorderNodes.SelectMany(b => b.InputTerminals)
                        .FirstOrDefault(term => t.SourceTerminalName == term.TerminalIdentifier)
                        ?.ConnectedTerminal?.Owner is Transition transition)
                {
                    var destinationState = transition.DestinationState;
                    if (destinationState != null)
                    {
                        SetTransitionPriority(destinationState, index++);
                    }
                }
            });
        }

        /// <summary>
        /// All transitions inside this compound state.
        /// </summary>
        /// <remarks>
        /// Transitions are implicit in the model. This searches the model and returns them.
        /// </remarks>
        public IEnumerable<Transition> Transitions =>
            BorderNodes.Where(b =>
                    b.InnerTerminals
                    .All(t => !t.Connected)
                    && b.PrimaryOuterTerminal.Connected
                    && b.PrimaryOuterTerminal.Direction == Direction.Input)
                .Select(b => ((Terminal)b.PrimaryOuterTerminal).ConnectedTerminal.GetFirstAncestorOfType<Transition>())
                .Where(t => t != null);

        /// <summary>
        /// Returns null when this state has no Diagram ancestor, which is why callers use the
        /// null-conditional ForEach.
        /// </summary>
        private IEnumerable<TransitionPriority> Priorities => GetFirstAncestorOfType<Diagram>()?.Components.OfType<TransitionPriority>().Where(p => p.SourceState == this);

        /// <summary>
        /// Destination states of all sub transitions.
        /// </summary>
        public IEnumerable<IState> DestinationStates => _orderedDestinations;

        /// <summary>
        /// Update the ordered list of destinations and the priorities of the transitions.
        /// </summary>
        public void UpdateTransitions()
        {
            var destinations = Transitions.Select(t => t.DestinationState).ToList();

            // The Except results are lazy, and statesToRemove is used inside RemoveAll while
            // _orderedDestinations is being changed. It still works because statesToRemove only
            // holds states missing from destinations, and RemoveAll commits its changes only after
            // checking every item.
            var statesToRemove = _orderedDestinations.Except(destinations);
            // statesToAdd is enumerated by AddRange before the list changes further. Except also
            // drops duplicates, so two transitions to one state add a single entry, and new
            // destinations go at the end, meaning lowest priority.
            var statesToAdd = destinations.Except(_orderedDestinations);

            _orderedDestinations.RemoveAll(s => statesToRemove.Contains(s));
            // Existing destinations keep their relative order, so user-assigned priorities survive
            // when transitions are added or removed.
            _orderedDestinations.AddRange(statesToAdd);

            Priorities?.ForEach(p => p.UpdatePriority());
        }

        /// <summary>
        /// Gets the transition priority.
        /// </summary>
        /// <param name="destinationState">Transition's destination state whose priority is to be retrieved.</param>
        /// <returns>Transition priority, 0 if the transition doesn't exist.</returns>
        public int GetTransitionPriority(IState destinationState)
        {
            // A null or unknown destination gives FindIndex -1 (or stays -1), which becomes the
            // documented result of 0; known destinations return a 1-based position.
            var index = -1;

            if (destinationState != null)
            {
                index = _orderedDestinations.FindIndex(d => d == destinationState);
            }

            return index + 1;
        }

        /// <summary>
        /// Sets the transition priority.
        /// </summary>
        /// <param name="destinationState">Transition's destination state whose priority is to be set.</param>
        /// <param name="priority">New priority.</param>
        public void SetTransitionPriority(IState destinationState, int priority)
        {
            if (destinationState == null)
            {
                return;
            }

            // Let's make sure we don't add the same exact state on top of an existing state by removing it first
            if (_orderedDestinations.Any(d => d == destinationState))
            {
                // The destination is removed first so the list never holds it twice and the count
                // below reflects the other destinations.
                _orderedDestinations.Remove(destinationState);
            }

            // Priority is 1-based. A priority above the count appends at the end; for example,
            // priority 5 with 3 others gives index 3. Priority 0 or below gives a negative index,
            // which makes Insert throw.
            var index = priority > _orderedDestinations.Count ? _orderedDestinations.Count : priority - 1;
            _orderedDestinations.Insert(index, destinationState);

            // Priority display elements are refreshed after every reorder because each shown
            // number is derived from this list.
            Priorities?.ForEach(p => p.UpdatePriority());
        }

        /// <summary>
        /// Removes the destination state with based on the transition's destination state.
        /// </summary>
        /// <param name="destinationState">Destination state to be removed.</param>
        public void RemoveDestination(IState destinationState)
        {
            _orderedDestinations.Remove(destinationState);
        }

        /// <summary>
        /// Should signals be shown collapsed
        /// </summary>
        public bool SignalsCollapsed
        {
            get => _collapsed;

            set
            {
                var oldSignalsCollapsed = SignalsCollapsed;
                var newSignalsCollapsed = value;

                if (oldSignalsCollapsed != newSignalsCollapsed)
                {
                    _collapsed = value;
                    TransactionRecruiter.EnlistPropertyItem(
                        this,
                        nameof(SignalsCollapsed),
                        oldSignalsCollapsed,
                        _collapsed,
                        (b, _) =>
                        {
                            _collapsed = b;
                        },
                        TransactionHints.Visual | TransactionHints.Semantic);
                }
            }
        }

        /// <summary>
        /// Is state the initial state
        /// </summary>
        public bool IsInitial
        {
            get => _isInitial;

            set
            {
                var oldIsInitial = IsInitial;
                var newIsInitial = value;

                if (oldIsInitial != newIsInitial)
                {
                    _isInitial = value;
                    TransactionRecruiter.EnlistPropertyItem(
                        this,
                        nameof(IsInitial),
                        oldIsInitial,
                        _isInitial,
                        (b, _) =>
                        {
                            _isInitial = b;
                        },
                        TransactionHints.Visual | TransactionHints.Semantic);
                }
            }
        }

        /// <summary>
        /// Actions
        /// </summary>
        public string SignalValues
        {
            get => _actions;

            set
            {
                var oldSignals = SignalValues;
                // Only leading whitespace is removed, since TrimStart with an empty array trims
                // whitespace. Trailing whitespace and line breaks inside the action text are kept.
                // A null value throws here.
                var newSignals = value.TrimStart(Array.Empty<char>());

                if (oldSignals != newSignals)
                {
                    _actions = newSignals;
                    TransactionRecruiter.EnlistPropertyItem(
                        this,
                        nameof(SignalValues),
                        oldSignals,
                        _actions,
                        (b, _) =>
                        {
                            _actions = b;
                        },
                        TransactionHints.Visual | TransactionHints.Semantic);

                    // The root diagram is notified because signal values from every state feed
                    // state-machine-wide data.
                    var root = GetFirstAncestorOfType<FiniteStateMachineRootDiagram>();
                    TransactionRecruiter.EnlistPropertyChanged(root, nameof(SignalValues));
                }
            }
        }

        /// <summary>
        /// Name
        /// </summary>
        public string Name
        {
            // The label text is the visible name when a label exists; _name is only the fallback
            // before a label is created.
            get => Label?.Text ?? _name;

            set
            {
                var oldName = Name;
                // Comparison, validation, the label and _name all use the trimmed name.
                var newName = value.Trim();

                if (oldName != newName)
                {
                    var validName = 0;
                    // Spaces are stripped before validation so that names with spaces are not
                    // rejected. The name is accepted only when the buffer reports 1 and the
                    // returned value is 0.
                    var returnCode = NativeMethods.IsValidUserNameUTF16(newName.Replace(" ", string.Empty),
                        ref validName);

                    if (validName == 1 && returnCode == 0)
                    {
                        // A label is created only once the state has an owner, so setting the name
                        // before insertion only updates _name.
                        if (Label == null && Owner != null)
                        {
                            CreateLabel();
                        }

                        if (Label != null)
                        {
                            Label.Text = newName;
                        }

                        _name = newName;
                    }
                    else
                    {
                        // An invalid name is not stored; the label is reset to the last accepted
                        // name so the editor never shows a rejected name.
                        if (Label == null && Owner != null)
                        {
                            CreateLabel();
                        }

                        if (Label != null && Label.Text != _name)
                        {
                            Label.Text = _name;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fulfills IState for owner.
        /// </summary>
        Element IState.Owner => Owner;

        /// <summary>
        /// Creates the <see cref="StateMachineTunnel"/>; overridden here
        /// so this element knows how to create tunnels that can model
        /// tunnel behavior.
        /// </summary>
        /// <param name="startDiagram">The starting diagram of the wire.</param>
        /// <param name="endDiagram">The ending diagram of the wire.</param>
        /// <param name="wire">The wire we are modeling as a tunnel.</param>
        /// <param name="intersection">The structure intersection information.</param>
        /// <returns>A new instance of <see cref="StateMachineTunnel"/>.</returns>
        public override BorderNode MakeDefaultBorderNode(Diagram startDiagram, Diagram endDiagram, Wire wire, StructureIntersection intersection)
        {
            return MakeSimpleTunnel<StateMachineTunnel>();
        }

        /// <summary>
        /// Determine visitor function for element.
        /// </summary>
        /// <param name="visitor">Visitor to visit.</param>
        public override void AcceptVisitor(IElementVisitor visitor)
        {
            if (visitor is IStateMachineVisitor finiteStateMachineVisitor)
            {
                // BaseCalling decides whether children are visited before or after this state; a
                // value that is neither skips the base visit entirely for state-machine visitors.
                if (finiteStateMachineVisitor.BaseCalling == ElementVisitorBaseCalling.Before)
                {
                    base.AcceptVisitor(visitor);
                }

                finiteStateMachineVisitor.VisitCompoundState(this);

                if (finiteStateMachineVisitor.BaseCalling == ElementVisitorBaseCalling.After)
                {
                    base.AcceptVisitor(visitor);
                }
            }
            else
            {
                base.AcceptVisitor(visitor);
            }
        }

        /// <summary>
        /// Property has changed.  Called for persisted and non-persisted
        /// properties.  Element subclasses should override this for behavior
        /// they want to trigger indepedent of whether or not the user or some
        /// other client manipulates the property.
        /// </summary>
        /// <param name="item">The transaction item on this Element that has changed.</param>
        protected override void OnPropertyTransacted(TransactionItem item)
        {
            base.OnPropertyTransacted(item);
            // Runs after every transacted property, so changes to IsInitial can be reconciled with
            // the other states.
            this.ProcessUpdatingInitialState<CompoundState>(item);
        }

        /// <summary>
        /// Called by <see cref="IElement.OnOwnerChanged"/> anytime the owner of
        /// this <see cref="IElement"/> changes and a transaction was run to cause this.
        /// </summary>
        /// <param name="oldOwner">The old owner of the element before the transaction.</param>
        protected override void OnOwnerChangedFromNewTransaction(Element oldOwner)
        {
            base.OnOwnerChangedFromNewTransaction(oldOwner);
            if (oldOwner != null)
            {
                // The old state machine is notified because removing this state changes the signal
                // values it gathers.
                var finiteStateMachine = oldOwner.GetFirstSelfAndAncestorOfType<FiniteStateMachineRootDiagram>();
                TransactionRecruiter.EnlistPropertyChanged(finiteStateMachine, nameof(SignalValues));
            }
        }

        internal CompilerDfir.CompoundStateNode CreateDfirNode(NationalInstruments.Dfir.Diagram diagram)
        {
            var compoundStateNode = new CompilerDfir.CompoundStateNode(
                diagram,
                SignalValues,
                Name,
                IsInitial);

            // Attach any unconnected terminals
            foreach (var borderNode in BorderNodes)
            {
                // Only the first inner terminal of each border node is checked. Unconnected ones
                // become compound-state terminal nodes for the compiler, taking the direction of
                // that inner terminal.
                if (!borderNode.PrimaryInnerTerminals.First().Connected)
                {
                    CompilerDfir.CompoundStateTerminalNode.Create(compoundStateNode, DfirBuilder.TranslateDirection(borderNode.PrimaryInnerTerminals.First().Direction));
                }
            }

            return compoundStateNode;
        }

        /// <summary>
        /// Determines if there exists an initial state other than the given state.
        /// </summary>
        /// <param name="state">State to compare with.</param>
        /// <returns>If there exists another initial state.</returns>
        public bool HasInitialState(IState state)
        {
            // Only direct children of the nested diagram are considered, not states nested deeper.
            return NestedDiagram.Children.OfType<IState>()
                .Any(s => s.IsInitial && !s.Equals(state));
        }

        /// <summary>
        /// Remove the initial state property from other states.
        /// Normally used when performing a swap on states that have the initial state property.
        /// </summary>
        public void RemoveInitialState()
        {
            // This clears every direct child state, including one the caller may want to keep as
            // initial.
            NestedDiagram.Children.OfType<IState>().ForEach(state => state.IsInitial = false);
        }

        /// <summary>
        /// Removes this compound state and keeps its content: everything on its diagram but the priority labels (which
        /// the transitions make anew) moves to the diagram that owns it, its initial state first so that it takes over
        /// when this compound state was the initial one. A transition through a tunnel keeps the segment leaving the
        /// tunnel, which holds its condition, now starting where the segment entering the tunnel started; the
        /// transitions of this compound state itself go with it.
        /// </summary>
        public void TransferToParentDiagram()
        {
            var parentDiagram = (Diagram)Owner;
            foreach (var tunnel in BorderNodes.ToList())
            {
                var ends = tunnel.Terminals.Select(t => t.ConnectedTerminal).Where(end => end != null).ToList();
                var entering = ends.FirstOrDefault(end => end.Direction == Direction.Output)?.Owner as Wire;
                var leaving = ends.FirstOrDefault(end => end.Direction == Direction.Input);
                if (entering != null && leaving != null)
                {
                    var source = entering.InputTerminals.FirstOrDefault()?.ConnectedTerminal;
                    leaving.ConnectTo(source);
                    entering.DeleteWire();
                    ((Transition)leaving.Owner).AddPriority(source?.GetFirstAncestorOfType<IState>());
                }
                else
                {
                    ends.ForEach(end => ((Wire)end.Owner).DeleteWire());
                }
            }

            Delete();
            NestedDiagram.Components.OfType<Content>()
                .Where(c => !(c is TransitionPriority))
                .OrderBy(c => !(c is IState state && state.IsInitial))
                .ToList()
                .ForEach(parentDiagram.AddContent);
        }

        /// <summary>
        /// Called when this element is merged (full vi or alignment)
        /// </summary>
        /// <param name="resolver">Resolver.</param>
        /// <param name="target">Merge target.</param>
        /// <param name="startingMergeLocation">The element where we begin processing in the element tree; used to look for related items</param>
        public override void ProcessItem(MergeScriptResolver resolver, IMergeTarget target, Element startingMergeLocation)
        {
            var el = target as Element;
            // The merge target is used only to find the root diagram and data-item owner; this
            // state's name is made unique against every state under that root.
            var root = el?.GetSelfAndAncestors().OfType<RootDiagram>().FirstOrDefault();
            var owner = el?.GetDataItemOwner();

            if (root != null && owner != null)
            {
                Name = resolver.GetUniqueName(Name,
                    owner,
                    root.GetDescendantsBreadthFirst().OfType<IState>().Select(s => s.Name));
            }
        }
    }
}
