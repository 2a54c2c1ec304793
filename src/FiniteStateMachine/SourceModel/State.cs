/*
 * Models one state of a finite-state-machine diagram: a name, an initial flag and entry signal
 * text, all kept as transacted properties, plus twelve fixed terminals whose hotspots scale with
 * the node's size. It also keeps an ordered list of destination states, and a destination's
 * position in that list is its 1-based transition priority. When the file is parsed, Create and
 * Init register a parse-complete fixup, AddParsedComponent sets the saved priority records aside,
 * and StateTransitionFixup replays them through SetTransitionPriority. When the file is saved,
 * ComponentsForGenerate writes the current order back as records ahead of the normal components.
 * CreateDfirNode hands the name, flag, cleaned action lines and terminal directions to the
 * compiler.
 */
using ActiproSoftware.Text.Implementation;
using NationalInstruments.Compiler;
using NationalInstruments.CompactRio.FunctionalSafety.Common;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.FunctionalSafetySyntaxLanguages;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.ModelTranslation;
using NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler.Dfir;
using NationalInstruments.Core;
using UPersistence = NationalInstruments.SourceModel.Persistence;
using NationalInstruments.DynamicProperties;
using NationalInstruments.MocCommon.SourceModel;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel
{
    /// <summary>
    /// Describes the state model element.
    /// </summary>
    public class State : Node, IState
    {
        private const string ElementName = "State";
        /// <summary>
        /// Backing fields start from the defaults given to the property symbols declared below
        /// (false and string.Empty), so a new state matches what those symbols report.
        /// </summary>
        private bool _isInitial = (bool)IsInitialPropertySymbol.GetDefaultValue(typeof(bool));
        private string _name = (string)NamePropertySymbol.GetDefaultValue(typeof(string));
        private string _actions = (string)StateActionsPropertySymbol.GetDefaultValue(typeof(string));

        /// <inheritdoc/>
        public override XName XmlElementName
        {
            // Uses the same local name and namespace as the XmlParserFactoryMethod attribute on
            // Create, so saved State elements are parsed back through that factory.
            get { return XName.Get(ElementName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName); }
        }

        /// <summary>
        /// Creates a State instance fromm serialized XML.
        /// </summary>
        /// <param name="elementCreateInfo">The elementCreateInfo provides appropriate information to create an instance of this class.</param>
        /// <returns>A new instance of this class.</returns>
        [XmlParserFactoryMethod("State", FunctionalSafetyNamespaceSchema.ParsableNamespaceName)]
        public static State Create(IElementCreateInfo elementCreateInfo)
        {
            // The constructor is protected, so parsing goes through this factory, which builds the
            // fixed terminals before Init runs.
            var state = new State();
            state.Init(elementCreateInfo);
            return state;
        }

        /// <inheritdoc/>
        protected override void Init(IElementCreateInfo info)
        {
            base.Init(info);
            // The fixup is registered only while parsing, because priorities can be rebuilt only
            // after the whole file is loaded and the transitions are wired to their destination
            // states.
            if (info.ForParse)
            {
                info.FixupRegistrar.RegisterParseCompleteFixup(this, StateTransitionFixup);
            }
        }

        /// <summary>
        /// Gets or sets if the state is initial.
        /// </summary>
        public bool IsInitial
        {
            get { return _isInitial; }
            set
            {
                var originalIsInitial = IsInitial;
                var isInitial = value;
                // A transaction item is enlisted only on a real change; the lambda writes the
                // backing field directly, so reapplying a transacted value bypasses this setter's
                // checks.
                if (originalIsInitial != isInitial)
                {
                    _isInitial = value;
                    TransactionRecruiter.EnlistPropertyItem(this, nameof(IsInitial), originalIsInitial, _isInitial, (b, _) => _isInitial = b,
                        TransactionHints.Visual | TransactionHints.Semantic);
                }
            }
        }

        /// <summary>
        /// Gets or sets the state name.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                var originalName = Name;
                // Surrounding whitespace is trimmed before the comparison, so assigning "Idle " to
                // a state named "Idle" does nothing; a null value would throw on Trim.
                var name = value.Trim();
                if (originalName != name)
                {
                    int validName = 0;
                    // Spaces are stripped only for validation, so "Wait Here" is checked as
                    // "WaitHere" but stored with its space; an invalid name is ignored silently
                    // and the old name is kept.
                    int returnCode = NativeMethods.IsValidUserNameUTF16(name.Replace(" ", string.Empty), ref validName);
                    // Ensure the name is a valid UTF-16 LabVIEW name else this property remains unchanged.
                    if (validName == 1 && returnCode == 0)
                    {
                        _name = name;
                        TransactionRecruiter.EnlistPropertyItem(this, nameof(Name), originalName, _name, (b, _) => _name = b,
                            TransactionHints.Visual | TransactionHints.Semantic);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the actions triggered when entering the state.
        /// </summary>
        public string SignalValues
        {
            get { return _actions; }
            set
            {
                var originalEntryActions = SignalValues;
                // Only leading whitespace is removed; trailing text and inner newlines are kept,
                // because CreateDfirNode splits the actions on '\n'.
                var entryActions = value.TrimStart();
                if (originalEntryActions != entryActions)
                {
                    _actions = entryActions;
                    TransactionRecruiter.EnlistPropertyItem(this, nameof(SignalValues), originalEntryActions, _actions, (b, _) => _actions = b,
                        TransactionHints.Visual | TransactionHints.Semantic);
                    // The enclosing root diagram gets a SignalValues change as well, since the
                    // signal text of its states has changed.
                    var stateDiagram = GetFirstAncestorOfType<FiniteStateMachineRootDiagram>();
                    TransactionRecruiter.EnlistPropertyChanged(stateDiagram, "SignalValues");
                }
            }
        }

        /// <inheritdoc/>
        public void SetTransitionPriority(IState destinationState, int priority)
        {
            // A null destination is ignored and the order stays as it was.
            if (destinationState is null)
            {
                return;
            }

            // The destination is removed first, so reinserting it never leaves a duplicate entry.
            if (_orderedDestinations.Any(d => d == destinationState))
            {
                _orderedDestinations.Remove(destinationState);
            }

            // Priority is 1-based and past-the-end values append. For [A,B,C], setting B to 3
            // removes B, leaving a count of 2, and 3>2 gives index 2, so the result is [A,C,B].
            // Setting C to 1 gives index 0. Callers must pass at least 1, because 0 would give
            // index -1, which List.Insert rejects.
            var normalizedPriority = priority > _orderedDestinations.Count ? _orderedDestinations.Count : priority - 1;
            _orderedDestinations.Insert(normalizedPriority, destinationState);
            // The TransitionPriority elements on the same diagram that point at this state re-read
            // their numbers after the reorder.
            Priorities?.ForEach(p => p.UpdatePriority());
        }

        /// <inheritdoc/>
        public int GetTransitionPriority(IState destinationState)
        {
            // Returns the 1-based position. A null or unknown destination yields FindIndex's -1
            // (or the starting -1), which becomes 0, meaning no priority.
            var priority = -1;
            if (destinationState != null)
            {
                priority = _orderedDestinations.FindIndex(d => d == destinationState);
            }

            return ++priority;
        }

        /// <inheritdoc/>
        public void RemoveDestination(IState destinationState)
        {
            // Removing an absent state is a no-op, and the priority elements are not refreshed
            // here.
            _orderedDestinations.Remove(destinationState);
        }

        /// <inheritdoc/>
        public IEnumerable<Transition> Transitions
        {
            // The transitions are the owners of whatever is connected to this state's output
            // terminals; unconnected outputs are skipped.
            get => OutputTerminals.Where(t => t.Connected).Select(t => t.ConnectedTerminal.Owner).OfType<Transition>();
        }

        /// <inheritdoc/>
        public IEnumerable<IState> DestinationStates
        {
            // Exposes the live list, in priority order: index 0 is priority 1.
            get => _orderedDestinations;
        }

        private IEnumerable<TransitionPriority> Priorities
        {
            get
            {
                // Returns null when the state is not inside a diagram, which is why callers use ?.
                // before ForEach.
                var diagram = GetFirstAncestorOfType<Diagram>();
                if (diagram is null)
                {
                    return null;
                }

                return diagram.Components.OfType<TransitionPriority>().Where(p => p.SourceState == this);
            }
        }

        /// <summary>
        /// Synchronizes the ordered destination states with the currently connected transitions.
        /// </summary>
        public void UpdateTransitions()
        {
            // Destinations that are still connected keep their relative order; vanished ones are
            // dropped and newly connected ones are appended. With [A,B,C] and connected C,D,A, the
            // result is [A,C,D]. Except yields distinct states, so two transitions to the same
            // state add it once.
            var currentDestinations = Transitions.Select(t => t.DestinationState).Where(s => s != null).ToList();
            var statesToRemove = _orderedDestinations.Except(currentDestinations);
            var statesToAdd = currentDestinations.Except(_orderedDestinations);
            _orderedDestinations.RemoveAll(s => statesToRemove.Contains(s));
            _orderedDestinations.AddRange(statesToAdd);
            Priorities?.ForEach(p => p.UpdatePriority());
        }

        /// <summary>
        /// Repositions every terminal that has a position function, using the current Width and
        /// Height truncated to int. At 150×100, o1 sits at (30,100), i5 at (0,33) and o5 at (0,66).
        /// </summary>
        internal void Resize()
        {
            foreach (var terminal in Terminals.ToList())
            {
                if (_terminalSmPoints.Keys.Contains(terminal.TerminalIdentifier))
                {
                    terminal.Hotspot = (SMPoint)_terminalSmPoints[terminal.TerminalIdentifier].DynamicInvoke((int)Width, (int)Height);
                }
            }
        }

        /// <inheritdoc/>
        public override SMSize MinimumSize => new SMSize(_minimumWidth, _minimumHeight);

        /// <summary>
        /// Called just before this element is committed to the ToolTransaction.  This ensures that the backing fields are
        /// in the correct state as though the transacted values had actually changed.
        /// </summary>
        /// <param name="item">The TransactionItem that represents the changed property.</param>
        protected override void OnPropertyTransacted(TransactionItem item)
        {
            base.OnPropertyTransacted(item);
            // Base handling runs first, so the backing field already holds the transacted value
            // when the shared state helper inspects the item.
            StateExtensions.ProcessUpdatingInitialState<State>(this, item);
        }

        /// <summary>
        /// This method is called by an instance of this class immediately after the owner
        /// has been changed.
        /// </summary>
        /// <param name="oldOwner">The old owner.</param>
        protected override void OnOwnerChangedFromNewTransaction(Element oldOwner)
        {
            base.OnOwnerChangedFromNewTransaction(oldOwner);

            // A state that leaves a diagram changes that diagram's set of signals, so the old root
            // diagram is notified too; the lookup includes oldOwner itself.
            if (oldOwner != null)
            {
                var diagram = oldOwner.GetFirstSelfAndAncestorOfType<FiniteStateMachineRootDiagram>();
                TransactionRecruiter.EnlistPropertyChanged(diagram, "SignalValues");
            }
        }

        /// <inheritdoc/>
        public override IEnumerable<Element> Components => _components ?? (_components = new OwnerComponentCollection(this));

        /// <summary>
        /// When overridden on a derived class, adds the specified component to this component group as though it was specified during parsing.
        /// </summary>
        protected override void AddParsedComponent(Element component)
        {
            // A terminal read from the file replaces the one the constructor created with the same
            // identifier, so identifiers stay unique and the saved terminal data wins.
            var parsedTerminal = component as Terminal;
            if (parsedTerminal != null)
            {
                var existingTerminal = Components.OfType<Terminal>().FirstOrDefault(t => t.TerminalIdentifier == parsedTerminal.TerminalIdentifier);
                if (existingTerminal is not null)
                {
                    RemoveComponent(existingTerminal);
                }
            }

            // Priority records are held until the parse-complete fixup and never become
            // components.
            var transitionPersistenceInformation = component as TransitionPersistenceInformation;
            if (transitionPersistenceInformation != null)
            {
                _transitionsForLoad.Add(transitionPersistenceInformation);
            }
            else
            {
                base.AddParsedComponent(component);
            }
        }

        /// <summary>
        /// Gets an enumerable of components that should be persisted based on the given ElementGenerationOptions.
        /// </summary>
        public override IEnumerable<Element> ComponentsForGenerate(ElementGenerationOptions options)
        {
            // Priorities are renumbered consecutively from 1 in list order, and destinations
            // without a matching output terminal are skipped without leaving a gap.
            var transitionPriority = 1;
            foreach (var destinationState in _orderedDestinations)
            {
                // Finds the output terminal wired to the inputs of the first transition that leads
                // to this destination; only that first transition's terminal is recorded.
                var sourceTerminal = OutputTerminals.FirstOrDefault(output =>
                    Transitions?.FirstOrDefault(t => t?.DestinationState?.Equals(destinationState) == true)?
                        .InputTerminals.Select(i => i?.ConnectedTerminal).Contains(output) == true);
                if (sourceTerminal is not null)
                {
                    yield return new TransitionPersistenceInformation { Priority = transitionPriority++, SourceTerminalName = sourceTerminal.TerminalIdentifier ?? string.Empty };
                }
            }

            // The regular components follow the records, so the records are written first.
            foreach (var component in Components)
            {
                yield return component;
            }
        }

        /// <inheritdoc/>
        public override void AcceptVisitor(IElementVisitor visitor)
        {
            // The visitor's BaseCalling value decides whether base traversal happens before or
            // after VisitSimpleState; only IStateMachineVisitor instances receive that call.
            if (visitor.BaseCalling == ElementVisitorBaseCalling.Before)
                base.AcceptVisitor(visitor);

            (visitor as IStateMachineVisitor)?.VisitSimpleState(this);

            if (visitor.BaseCalling == ElementVisitorBaseCalling.After)
                base.AcceptVisitor(visitor);
        }

        /// <summary>
        /// Returns the first output terminal.
        /// </summary>
        public Terminal Out1 => Terminals.FirstOrDefault(x => x.TerminalIdentifier == "o1");

        /// <summary>
        /// Returns the first input terminal.
        /// </summary>
        public Terminal In1 => Terminals.FirstOrDefault(x => x.TerminalIdentifier == "i1");

        internal StateDfirNode CreateDfirNode(NationalInstruments.Dfir.Diagram diagram)
        {
            // Splits the action text into lines, removes tabs, CR and LF, and drops empty results.
            // "a=1\r\n\tb=2\n\n" becomes ["a=1","b=2"]. A line of spaces is kept, because only
            // empty strings are filtered out.
            IEnumerable<string> actions = SignalValues.Split('\n').Select(s => Regex.Replace(s, @"\t|\n|\r", string.Empty)).Where(action => !string.IsNullOrEmpty(action));
            // Terminal directions are passed in the order of Terminals, matching the o1–o6, i1–i6
            // order of creation.
            return new StateDfirNode(diagram, Name, IsInitial, actions, Terminals.Select(t => DfirBuilder.TranslateDirection(t.Direction)));
        }

        /// <summary>
        /// Processes the specified item.
        /// </summary>
        public override void ProcessItem(MergeScriptResolver resolver, IMergeTarget target, Element startingMergeLocation)
        {
            // On a merge, the name is made unique against every IState name under the target's
            // root diagram. If the target is not an Element, or has no root diagram or data item
            // owner, the name is left as it is.
            Element targetElement = target as Element;
            RootDiagram rootDiagram = targetElement?.GetSelfAndAncestors().OfType<RootDiagram>().FirstOrDefault();
            IDataItemOwner dataItemOwner = targetElement?.GetDataItemOwner();

            if (rootDiagram is not null && dataItemOwner is not null)
            {
                Name = resolver.GetUniqueName(Name, dataItemOwner, rootDiagram.GetDescendantsBreadthFirst().OfType<IState>().Select(s => s.Name));
            }
        }

        /// <summary>
        /// Created lazily on first access to Components.
        /// </summary>
        private OwnerComponentCollection _components;

        /// <summary>
        /// The property symbol for IsInitial.
        /// </summary>
        public static readonly PropertySymbol IsInitialPropertySymbol = ExposeStaticProperty<State>(
            nameof(IsInitial),
            obj => obj.IsInitial,
            (obj, value) => obj.IsInitial = (bool)value,
            UPersistence.PropertySerializers.BooleanSerializer,
            false);

        /// <summary>
        /// The property symbol for Name.
        /// </summary>
        public static readonly PropertySymbol NamePropertySymbol = ExposeStaticProperty<State>(
            nameof(Name),
            obj => obj.Name,
            (obj, value) => obj.Name = (string)value,
            UPersistence.PropertySerializers.StringSerializer,
            string.Empty);

        /// <summary>
        /// The property symbol for Actions.
        /// </summary>
        public static readonly PropertySymbol StateActionsPropertySymbol = ExposeStaticProperty<State>(
            nameof(SignalValues),
            obj => obj.SignalValues,
            (obj, value) => obj.SignalValues = (string)value,
            UPersistence.PropertySerializers.StringSerializer,
            string.Empty);

        /// <summary>
        /// Set to the constructor's 150×100 default, so MinimumSize keeps the node from shrinking
        /// below its initial size.
        /// </summary>
        private readonly int _minimumWidth;
        private readonly int _minimumHeight;

        private readonly List<IState> _orderedDestinations;
        /// <summary>
        /// Filled only while parsing, then sorted and consumed by StateTransitionFixup.
        /// </summary>
        private readonly List<TransitionPersistenceInformation> _transitionsForLoad;

        /// <summary>
        /// Four terminals share the top and bottom edges, so the width is divided into 5 parts; the
        /// sides are divided into 3, with inputs at 1/3 of the height and outputs at 2/3.
        /// </summary>
        private static readonly int _numberOfTopAndBottomTerminalsPlus1 = 5;
        private static readonly int _numberOfSideTerminalsPlus1 = 3;
        /// <summary>
        /// Outputs o1–o4 lie on the bottom edge and inputs i1–i4 on the top edge; o5/i5 are on the
        /// left side (x=0) and o6/i6 on the right side (x=width).
        /// </summary>
        private static readonly Dictionary<string, Delegate> _terminalSmPoints = new()
        {
            {"o1", new Func<int, int, SMPoint>((newWidth, newHeight) => new SMPoint(newWidth / _numberOfTopAndBottomTerminalsPlus1, newHeight))},
            {"o2", new Func<int, int, SMPoint>((newWidth, newHeight) => new SMPoint((newWidth * 2) / _numberOfTopAndBottomTerminalsPlus1, newHeight))},
            {"o3", new Func<int, int, SMPoint>((newWidth, newHeight) => new SMPoint((newWidth * 3) / _numberOfTopAndBottomTerminalsPlus1, newHeight))},
            {"o4", new Func<int, int, SMPoint>((newWidth, newHeight) => new SMPoint((newWidth * 4) / _numberOfTopAndBottomTerminalsPlus1, newHeight))},
            {"o5", new Func<int, int, SMPoint>((newWidth, newHeight) => new SMPoint(0, (newHeight / _numberOfSideTerminalsPlus1) * 2))},
            {"o6", new Func<int, int, SMPoint>((newWidth, newHeight) => new SMPoint(newWidth, (newHeight / _numberOfSideTerminalsPlus1) * 2))},
            {"i1", new Func<int, int, SMPoint>((newWidth, newHeight) => new SMPoint(newWidth / _numberOfTopAndBottomTerminalsPlus1, 0))},
            {"i2", new Func<int, int, SMPoint>((newWidth, newHeight) => new SMPoint((newWidth * 2) / _numberOfTopAndBottomTerminalsPlus1, 0))},
            {"i3", new Func<int, int, SMPoint>((newWidth, newHeight) => new SMPoint((newWidth * 3) / _numberOfTopAndBottomTerminalsPlus1, 0))},
            {"i4", new Func<int, int, SMPoint>((newWidth, newHeight) => new SMPoint((newWidth * 4) / _numberOfTopAndBottomTerminalsPlus1, 0))},
            {"i5", new Func<int, int, SMPoint>((newWidth, newHeight) => new SMPoint(0, newHeight / _numberOfSideTerminalsPlus1))},
            {"i6", new Func<int, int, SMPoint>((newWidth, newHeight) => new SMPoint(newWidth, newHeight / _numberOfSideTerminalsPlus1))}
        };

        /// <summary>
        /// Initializes a new instance of the <see cref="State"/>.
        /// </summary>
        protected State()
        {
            _orderedDestinations = new List<IState>();
            _transitionsForLoad = new List<TransitionPersistenceInformation>();
            Width = 150;
            _minimumWidth = (int)Width;
            Height = 100;
            _minimumHeight = (int)Height;
            // Twelve terminals are created: outputs o1–o6, then inputs i1–i6.
            AddTerminal("o1");
            AddTerminal("o2");
            AddTerminal("o3");
            AddTerminal("o4");
            AddTerminal("o5");
            AddTerminal("o6");
            AddTerminal("i1");
            AddTerminal("i2");
            AddTerminal("i3");
            AddTerminal("i4");
            AddTerminal("i5");
            AddTerminal("i6");

            var terminalCount = Terminals.ToList().Count;

            for (var i = 0; i < terminalCount; i++)
            {
                var terminal = Terminals.ToList().ElementAt(i);
                terminal.DataType = Transition.TransitionType;
                // Direction comes from the identifier's first letter, so new identifiers must
                // start with 'o' or 'i' for this to hold.
                terminal.Direction = terminal.TerminalIdentifier[0] == 'o' ? Direction.Output : Direction.Input;
            }

            // Places the hotspots for the 150×100 default before any parsed size is applied.
            Resize();
            Language = new FunctionalSafetySyntaxLanguage(this);
        }

        /// <summary>
        /// Gets the ActiproSoftware text editor syntax language.
        /// </summary>
        public SyntaxLanguage Language { get; }
        /// <summary>
        /// Each connected transition is first passed to AddPriority with this state, then the
        /// records are replayed in saved order. If o1 was saved with priority 1 and o3 with
        /// priority 2, o1's destination goes to priority 1 and o3's to priority 2. The counter
        /// advances only when a destination resolves, so unresolved records leave no gaps.
        /// </summary>
        void StateTransitionFixup(Element element, IElementServices services)
        {
            EnumerableHelper.ForEach(Transitions, t => t.AddPriority(this));
            _transitionsForLoad.Sort((t1, t2) => t1.Priority.CompareTo(t2.Priority));
            var i = 1;
            _transitionsForLoad.ForEach(t =>
            {
                var sTerminal = OutputTerminals.FirstOrDefault(term => t.SourceTerminalName == term.TerminalIdentifier);
                var dState = (sTerminal?.ConnectedTerminal?.Owner as Transition)?.DestinationState;
                if (dState is not null)
                {
                    SetTransitionPriority(dState, i++);
                }
            });
        }
        /// <summary>
        /// Implements IState.Owner explicitly by returning the element's own Owner.
        /// </summary>
        NationalInstruments.SourceModel.Element IState.Owner => Owner;
    }
}
