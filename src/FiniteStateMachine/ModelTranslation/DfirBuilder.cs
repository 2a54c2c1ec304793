/*
 * Translates a finite state machine source model and its safety configuration into a DFIR graph by
 * walking the model as a visitor. VisitFiniteStateMachine creates the DfirRoot, visits the
 * configuration channels and then every in-use root diagram. Diagrams recurse into nodes and then
 * wires, and states create DFIR nodes whose elements and terminals are recorded in _map.
 * Transitions are only collected during the walk. ConnectWires turns them into DFIR wires once
 * every node exists, validates them, resolves each wire's destination state and attaches
 * transition info to the source states. Lookups through _map only succeed for elements that an
 * earlier step has already mapped, so the visiting order matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics.CodeAnalysis;
using NationalInstruments.Compiler;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Compiler.Transforms;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations.Faults;
using NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler.Dfir;
using NationalInstruments.Core;
using NationalInstruments.DataTypes;
using NationalInstruments.Dfir;
using NationalInstruments.Linking;
using NationalInstruments.MocCommon.SourceModel;
using NationalInstruments.SourceModel;
using Dfr = NationalInstruments.Dfir;
using Src = NationalInstruments.SourceModel;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.ModelTranslation
{
    /// <summary>
    /// Translates a source model to DFIR
    /// </summary>
    internal class DfirBuilder : IStateMachineVisitor, IChannelVisitor
    {
        /// <summary>
        /// Caller-supplied hook that gets the builder and the new root. OnDfirRootCreation runs it
        /// once and then clears it.
        /// </summary>
        private Action<DfirBuilder, DfirRoot> _onDfirRootCreation;
        /// <summary>
        /// Polled only in VisitDiagram, so cancellation is noticed at each diagram boundary.
        /// </summary>
        private readonly CompileCancellationToken _cancellationToken;         // The token for cancelling long operations.
        /// <summary>
        /// Two-way association between source model elements or terminals and their DFIR
        /// counterparts. It is used to find parent diagrams while building, to find wire sources in
        /// ConnectWires, and to map DFIR wires and nodes back to model elements.
        /// </summary>
        private DfirBuilderMap _map;
        /// <summary>
        /// Transitions gathered during the walk and wired later in ConnectWires. The set means a
        /// transition visited more than once becomes a single DFIR wire.
        /// </summary>
        readonly HashSet<Transition> _sourceModelWires = new HashSet<Transition>();
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="cancellationToken">cancellationToken</param>
        /// <param name="onDfirRootCreation">onDfirRootCreation</param>
        public DfirBuilder(CompileCancellationToken cancellationToken, Action<DfirBuilder, DfirRoot> onDfirRootCreation)
        {
            BaseCalling = ElementVisitorBaseCalling.After;
            _cancellationToken = cancellationToken;
            _onDfirRootCreation = onDfirRootCreation;

            // Each builder has its own map, so one instance holds the state of the translation it
            // performs.
            _map = new DfirBuilderMap();
        }

        #region IElementVisitor Implementation
        /// <summary>
        /// The element visitor members in this region are empty, so those element kinds produce no
        /// DFIR here.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public void VisitElement(Element element)
        {

        }

        [ExcludeFromCodeCoverage]
        public void VisitMergeScript(MergeScript mergeScript)
        {

        }

        [ExcludeFromCodeCoverage]
        public void VisitConfigurableNode(ConfigurableNode configurableNode)
        {

        }

        [ExcludeFromCodeCoverage]
        public void VisitNode(Dfr.Node node)
        {
        }

        [ExcludeFromCodeCoverage]
        public void VisitSourceFile(SourceFileBase sourceFile)
        {

        }

        [ExcludeFromCodeCoverage]
        public void VisitWire(global::NationalInstruments.Dfir.Wire wire)
        {

        }

        [ExcludeFromCodeCoverage]
        public void VisitManhattanWire(ManhattanWire manhattanWire)
        {
        }

        [ExcludeFromCodeCoverage]
        public void VisitStructure(Dfr.Structure structure)
        {
        }

        [ExcludeFromCodeCoverage]
        public void VisitDiagram(Dfr.Diagram diagram)
        {

        }

        [ExcludeFromCodeCoverage]
        public void VisitBorderNode(Dfr.BorderNode borderNode)
        {

        }

        [ExcludeFromCodeCoverage]
        public void VisitContent(Content content)
        {

        }

        [ExcludeFromCodeCoverage]
        public void VisitDefinition(Definition definition)
        {

        }

        [ExcludeFromCodeCoverage]
        public void VisitPropertyNode(PropertyNode propertyNode)
        {

        }

        [ExcludeFromCodeCoverage]
        public void VisitRootDiagram(RootDiagram rootDiagram)
        {

        }

        [ExcludeFromCodeCoverage]
        public void VisitTargetScope(ITargetScope scope)
        {

        }

        [ExcludeFromCodeCoverage]
        public void VisitWireJoint(WireJoint wireJoint)
        {

        }

        [ExcludeFromCodeCoverage]
        public void VisitManhattanWireJoint(ManhattanWireJoint manhattanWireJoint)
        {

        }

        [ExcludeFromCodeCoverage]
        public void VisitWireSegment(WireSegment wireSegment)
        {

        }

        [ExcludeFromCodeCoverage]
        public void VisitTerminal(Dfr.Terminal terminal)
        {

        }

        [ExcludeFromCodeCoverage]
        public void VisitWireable(Wireable wireable)
        {

        }

        [ExcludeFromCodeCoverage]
        public void VisitConnectable(Connectable connectable)
        {

        }

        [ExcludeFromCodeCoverage]
        public void VisitWireableTerminal(WireableTerminal wireableTerminal)
        {

        }

        [ExcludeFromCodeCoverage]
        public void VisitWireTerminal(WireTerminal wireTerminal)
        {

        }

        [ExcludeFromCodeCoverage]
        public void VisitBorderNodeTerminal(BorderNodeTerminal borderNodeTerminal)
        {

        }

        [ExcludeFromCodeCoverage]
        public void VisitTunnel(Dfr.Tunnel tunnel)
        {

        }

        [ExcludeFromCodeCoverage]
        public void VisitSimpleTunnel(SimpleTunnel simpleTunnel)
        {
        }

        [ExcludeFromCodeCoverage]
        public void VisitNodeTerminal(NodeTerminal nodeTerminal)
        {

        }

        [ExcludeFromCodeCoverage]
        public void VisitConfigurableTerminal(ConfigurableTerminal configurableTerminal)
        {

        }

        [ExcludeFromCodeCoverage]
        public void VisitIcon(Icon icon)
        {

        }

        [ExcludeFromCodeCoverage]
        public void VisitDiagramDecoration(DiagramDecoration decoration)
        {

        }

        [ExcludeFromCodeCoverage]
        public void VisitDataAccessor(DataAccessor dataAccessor)
        {
        }

        [ExcludeFromCodeCoverage]
        public void VisitDataItem(DataItem dataItem)
        {
        }

        [ExcludeFromCodeCoverage]
        public void VisitLiteral(ILiteralModel literal)
        {

        }


        [ExcludeFromCodeCoverage]
        public void VisitMethodCall(MocCommonMethodCall callStatic)
        {

        }

        [ExcludeFromCodeCoverage]
        public void VisitFunctionDefinition(FunctionDefinition functionDefinition)
        {

        }

        [ExcludeFromCodeCoverage]
        public void VisitBorderNode(Src.BorderNode borderNode)
        {
        }

        [ExcludeFromCodeCoverage]
        public void VisitNode(Src.Node node)
        {

        }

        [ExcludeFromCodeCoverage]
        public void VisitStructure(Src.Structure structure)
        {

        }

        [ExcludeFromCodeCoverage]
        public void VisitTerminal(Src.Terminal terminal)
        {
        }

        [ExcludeFromCodeCoverage]
        public void VisitTunnel(Src.Tunnel tunnel)
        {
        }

        [ExcludeFromCodeCoverage]
        public void VisitNestedDiagram(NestedDiagram nestedDiagram)
        {
        }
        #endregion

        #region IStateMachineVisitor Implementation

        public ElementVisitorBaseCalling BaseCalling { get; }

        public DfirRoot DfirRoot { get; private set; }
        
        /// <inheritdoc />
        /// <description> Creates the DfirRoot.</description>
        public void VisitFiniteStateMachine(FiniteStateMachineDefinition finiteStateMachineDefinition)
        {
            // Created first because channel, root state machine and compound state translation all
            // place nodes on DfirRoot.BlockDiagram.
            DfirRoot = DfirRoot.Create();
            DfirRoot.Name = finiteStateMachineDefinition.ReferencingEnvoy.CreateExtendedQualifiedName();
            // The hook runs before any node is built, so properties it sets on the root are in
            // place for the rest of the translation.
            OnDfirRootCreation();
            finiteStateMachineDefinition.CreateDfirNode(DfirRoot.BlockDiagram);
            SetSourceModelId(finiteStateMachineDefinition, DfirRoot);

            // Channel nodes are created on the top-level block diagram before any state diagram is
            // visited.
            finiteStateMachineDefinition.Configuration.AcceptVisitor(this);

            foreach (var rootDiagram in finiteStateMachineDefinition.RootDiagrams)
            {
                // Null or unused root diagrams are skipped entirely, so their transitions never
                // reach ConnectWires.
                if (rootDiagram != null && rootDiagram.InUse)
                {
                    rootDiagram.AcceptVisitor(this);
                }
            }

            // Wiring is deferred until every state and terminal has been mapped, because wire
            // sources are looked up through _map.
            ConnectWires();
        }

        /// <summary>
        /// Works in two passes. The first pass creates one DFIR wire per transition, maps it and
        /// runs the validation checks, each of which attaches an error message to the wire. Only
        /// error-free wires get their terminals mapped and become candidates for the second pass.
        /// The second pass finds each wire's destination state and records a TransitionInfo for
        /// every source and destination pair. A repeated pair flags both wires.
        /// </summary>
        protected void ConnectWires()
        {
            // Holds the error-free wires whose sources sit on real nodes. They are processed only
            // after every wire has been created.
            var dfirWiresToCheckForCycles = new List<global::NationalInstruments.Dfir.Wire>();
            foreach (var transition in _sourceModelWires)
            {
                var sourceList = new List<Dfr.Terminal>();
                var noConnectionSourceList = new List<Src.Terminal>();
                var diagram = GetParentDiagram(transition);

                foreach (var terminal in transition.Terminals)
                {
                    // Only terminals connected to something become wire sources. The DFIR terminal
                    // is found through the connected state-side terminal, which must already be
                    // mapped.
                    if (terminal.ConnectedTerminal != null)
                    {
                        sourceList.Add(_map.GetDfirTerminal(terminal.ConnectedTerminal));
                    }
                    else
                    {
                        noConnectionSourceList.Add(terminal);
                    }
                }

                // The source list may be empty. That case is reported by the NoSourceStateError
                // check below rather than here.
                var transitionDfirWire = Dfr.Wire.Create(diagram, sourceList);
                MapNode(transition, transitionDfirWire);
                List<Dfr.Terminal> sourceTerminals = null;
                // Any InvalidOperationException raised while inspecting the transition replaces
                // the specific checks with a general InvalidTransitionError on the wire.
                try
                {

                    sourceTerminals = transitionDfirWire.InputTerminals.ToList();

                    // For each wire input, this takes the node on the far side and, when it is
                    // transitionable, its associated state. Inputs without such a state are
                    // dropped.
                    var sourceStates = sourceTerminals.Select(s => (s?.ConnectedTerminal.ParentNode as ITransitionable)?.AssociatedState).Where(s => s != null);
                    var alreadySeen = new HashSet<IStateNode>();
                    foreach (var source in sourceStates)
                    {
                        // HashSet.Add returns false on a repeat. For example, if two branches both
                        // start at state A, A is seen twice and the error is set once before the
                        // loop stops.
                        if (!alreadySeen.Add(source))
                        {
                            transitionDfirWire.SetDfirMessage(NodeUserMessages.DuplicateSourceStateError);
                            break;
                        }
                    }

                    // A transition must end in exactly one output terminal and have a final
                    // segment. Otherwise it has no single destination state.
                    if (!transition.OutputTerminals.HasExactly(1) || transition.FinalSegment() == null)
                    {
                        transitionDfirWire.SetDfirMessage(NodeUserMessages.InvalidDestinationStateError);
                    }
                    if (transition.HasCycle())
                    {
                        transitionDfirWire.SetDfirMessage(NodeUserMessages.TransitionCycleError);
                    }
                    if (!sourceTerminals.Any())
                    {
                        transitionDfirWire.SetDfirMessage(NodeUserMessages.NoSourceStateError);
                    }
                    // Flags a transition whose final segment feeds the inner side of a state
                    // machine tunnel when that tunnel's outer terminal is unconnected or is an
                    // input. The comparison with true is needed because a missing final segment
                    // yields null rather than false.
                    if (transition.FinalSegment()?.OutputTerminals.Any(t =>
                    {
                        var tunnel = t.ConnectedTerminal as Src.BorderNodeTerminal;
                        var stateMachineTunnel = tunnel?.Owner as StateMachineTunnel;
                        if (tunnel == null || stateMachineTunnel == null)
                        {
                            return false;
                        }
                        return tunnel == stateMachineTunnel.InnerTerminal && (!stateMachineTunnel.PrimaryOuterTerminal.Connected || stateMachineTunnel.PrimaryOuterTerminal.Direction == Src.Direction.Input);
                    }) == true)
                    {
                        transitionDfirWire.SetDfirMessage(NodeUserMessages.InsideTunnelError);
                    }
                    // A non-null Comment is only accepted on the final segment. On any earlier
                    // segment it is reported as a misplaced condition.
                    if (transition.Comment != null && transition != transition.FinalSegment())
                    {
                        transitionDfirWire.SetDfirMessage(NodeUserMessages.MisplacedConditionError);
                    }
                }
                catch (InvalidOperationException)
                {
                    transitionDfirWire.SetDfirMessage(NodeUserMessages.InvalidTransitionError);
                }

                // Wires carrying any error get no terminal mapping and no transition info.
                if (!transitionDfirWire.HasAnyErrors())
                {
                    if (sourceTerminals.Any(s => s.ConnectedTerminal?.ParentNode != null))
                    {
                        dfirWiresToCheckForCycles.Add(transitionDfirWire);
                    }
                    // The counter pairs the nth connected model terminal with the nth DFIR wire
                    // terminal. This requires the wire's terminals to follow the order of
                    // sourceList, which was built with the same ConnectedTerminal filter.
                    var i = 0;
                    foreach (var terminal in transition.Terminals.Where(t => t.ConnectedTerminal != null))
                    {
                        MapTerminal(terminal, transitionDfirWire.Terminals[i]);
                        i++;
                    }
                }
            }
            // Keyed by source state and destination state, with the first wire that claimed the
            // pair as the value. It detects two transitions that join the same two states.
            var sourceDestinationMap = new Dictionary<Tuple<IStateNode, IStateNode>, Dfr.Wire>();

            //Checking for cycles has to happen after all the wires have been added otherwise you will run into a race condition 
            foreach (var transitionDfirWire in dfirWiresToCheckForCycles)
            {
                // Recovers the transition mapped to this wire by MapNode in the first pass.
                var transition = _map.GetModelElement(transitionDfirWire) as Transition;
                var sourceTerminals = transitionDfirWire.InputTerminals;
                var transitionables = sourceTerminals
                    .Select(n => n.ConnectedTerminal.ParentNode as ITransitionable)
                    .Where(t => t != null).ToList();
                if (transitionables.Any() && transition != null)
                {
                    // Sinks are searched from the first source terminal only, following through
                    // all tunnels. The parent nodes of the sinks are the candidate destinations.
                    Func<Task<IEnumerable<Dfr.Node>>> getSinkTerminalsTask = async () => NationalInstruments.Dfir.Terminal
                        .GetSinkTerminalsThroughAllTunnels(sourceTerminals.First())
                        .Select(t => t.ParentNode)
                        .ToList();

                    var taskCancellationTokenSource = new CancellationTokenSource();
                    var task = Task.Run(getSinkTerminalsTask, taskCancellationTokenSource.Token);

                    // The wait ends when the sink search finishes or 500 ms pass, whichever comes
                    // first.
                    Task.WhenAny(new[] { task, Task.Delay(500, taskCancellationTokenSource.Token) }).Wait(taskCancellationTokenSource.Token);

                    // An unfinished search is treated as a timeout. The wire gets
                    // InvalidTransitionError and no transition info.
                    if (!task.IsCompleted)
                    {
                        //This means that the task timed out
                        transitionDfirWire.SetDfirMessage(NodeUserMessages.InvalidTransitionError);
                        taskCancellationTokenSource.Cancel();
                    }
                    else
                    {
                        var list = task.Result?.ToList();
                        if (list != null && list.Any())
                        {
                            // The first transitionable node among the sinks is taken as the
                            // destination. Its model state is needed to compute each source's
                            // priority toward it.
                            var nextNode = list.OfType<ITransitionable>().First();
                            var nextNodeSource = _map.GetModelElement((Dfr.Node)nextNode.AssociatedState) as IState;
                            // Each source state gets at most one TransitionInfo per destination.
                            // For example, if wire W1 goes from A to B and a later wire W2 also
                            // goes from A to B, W1 is recorded and W2 finds W1, so both are marked
                            // with DuplicateSourceStateError.
                            transitionables.ForEach(n =>
                            {
                                var source = _map.GetModelElement((Dfr.Node)n.AssociatedState) as IState;
                                var sourceDestinationKey =
                                    new Tuple<IStateNode, IStateNode>(n.AssociatedState, nextNode.AssociatedState);
                                Dfr.Wire found;
                                if (!sourceDestinationMap.TryGetValue(sourceDestinationKey, out found))
                                {
                                    // The priority comes from the source model state's own
                                    // ordering of its transition toward the destination.
                                    n.AddTransitionInfo(nextNode,
                                        CreateTransitionInfo(transition, source.GetTransitionPriority(nextNodeSource)));
                                    sourceDestinationMap.Add(sourceDestinationKey, transitionDfirWire);
                                }
                                else
                                {
                                    transitionDfirWire.SetDfirMessage(NodeUserMessages.DuplicateSourceStateError);
                                    found.SetDfirMessage(NodeUserMessages.DuplicateSourceStateError);
                                }
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Flattens the transition's Condition text to one line before it is stored with its
        /// priority.
        /// </summary>
        private TransitionInfo CreateTransitionInfo(Transition sourceModelTransition, int priority)
        {
            // Removes every tab.
            var cleanedText = Regex.Replace(sourceModelTransition.Condition, @"\t", string.Empty);
            // Replaces each line break with one space. Because CRLF is matched before a lone CR or
            // LF, "x > 1\r\n\tand y" becomes "x > 1 and y" with a single space.
            var cleanedNewLines = Regex.Replace(cleanedText, @"\r\n|\r|\n", " ");
            return new TransitionInfo(cleanedNewLines, priority);
        }

        /// <inheritdoc />
        /// <description> Creates the parallel state machine node.</description>
        public void VisitRootStateMachine(FiniteStateMachineRootDiagram finiteStateMachineRootStateMachine)
            {
            // The root state machine node sits on the top-level block diagram. Its inner diagram
            // is mapped to the root diagram so that states on that diagram find their parent
            // through GetParentDiagram.
            var parallelStateMachine = finiteStateMachineRootStateMachine.CreateDfirNode(DfirRoot.BlockDiagram);
            MapNode(finiteStateMachineRootStateMachine, parallelStateMachine.Diagram);
            }
            #endregion

            #region FSM translation methods
        /// <inheritdoc />
        public void VisitDiagram(global::NationalInstruments.SourceModel.Diagram diagram)
        {
            // Poll for cancellation.
            if (_cancellationToken.IsCancellationRequested)
            {
                // Stops compilation by throwing. Because nested diagrams also pass through here,
                // deep models are polled repeatedly.
                CompileCanceledException.ThrowIt();
            }

            // Recurse nodes
            foreach (var node in diagram.Nodes)
            {
                // Nodes are visited before wires. Wires visited here are transitions, which are
                // only collected.
                node.AcceptVisitor(this);
            }

            // Recurse wires
            foreach (var wire in diagram.Wires)
            {
                wire.AcceptVisitor(this);
            }
        }
        /// <summary>
        /// Recursively processes the structure.
        /// </summary>
        /// <param name="simpleStructure">Structure to be processed.</param>
        public void VisitSimpleStructure(SimpleStructure simpleStructure)
        {
            // The structure's DFIR node must already be mapped and must be a Frame, or this cast
            // throws. The frame's diagram is mapped as the nested diagram so its contents are
            // created inside it.
            var parentDiagram = ((Dfr.Frame)_map.GetDfirNode(simpleStructure)).Diagram;
            MapNode(simpleStructure.NestedDiagram, parentDiagram);
            simpleStructure.NestedDiagram.AcceptVisitor(this);
        }
        /// <summary>
        /// Recursively processes the state.
        /// </summary>
        /// <param name="compoundState">State to be processed.</param>
        public void VisitCompoundState(CompoundState compoundState)
        {
            // The parent diagram must be mapped before the compound state can be placed on it.
            var parentDiagram = GetParentDiagram(compoundState);
            var dfirNode = compoundState.CreateDfirNode(parentDiagram);
            // The new node already carries terminal nodes for its border. Separate input and
            // output enumerators hand them out in order to unconnected border nodes.
            var terminalNodes = dfirNode.CompoundStateTerminalNodes.ToList();
            var compoundStateTerminalInputNodeEnumerator = terminalNodes.Where(t => t.Direction == Dfr.Direction.Input).GetEnumerator();
            var compoundStateTerminalOutputNodesEnumerator = terminalNodes.Where(t => t.Direction == Dfr.Direction.Output).GetEnumerator();
            // Both enumerators are advanced to their first element so that Current is valid on
            // first use.
            compoundStateTerminalInputNodeEnumerator.MoveNext();
            compoundStateTerminalOutputNodesEnumerator.MoveNext();
            MapNode(compoundState, dfirNode);
            foreach (var borderNode in compoundState.BorderNodes)
            {
                // Only the first primary inner terminal decides how a border node is translated.
                if (borderNode.PrimaryInnerTerminals.First().Connected)
                {
                    // A connected inner side gets a LastValue tunnel with translated types. Its
                    // outer terminal is mapped to outer index 0 and its inner terminal to inner
                    // index 0,0.
                    var dfirTunnel = dfirNode.CreateTunnel(
                        TranslateDirection(borderNode.PrimaryInnerTerminals.First().Direction),
                        TunnelMode.LastValue,
                        TranslateDataType(borderNode.PrimaryOuterTerminal.DataType),
                        TranslateDataType(borderNode.PrimaryInnerTerminals.First().DataType));

                    MapNode(borderNode, dfirTunnel);
                    MapTerminal(borderNode.PrimaryOuterTerminal, dfirTunnel.GetOuterTerminal(0));
                    MapTerminal(borderNode.PrimaryInnerTerminals.First(), dfirTunnel.GetInnerTerminal(0, 0));
                }
                else
                {
                    // An unconnected border node consumes the next prebuilt terminal node of its
                    // direction. For example, border nodes [unconnected input, connected input,
                    // unconnected output] use the first input node, a new tunnel, and the first
                    // output node. A bidirectional border node maps nothing.
                    switch (borderNode.PrimaryInnerTerminals.First().Direction)
                    {
                        case Src.Direction.Input:
                            MapTerminal(borderNode.PrimaryOuterTerminal, compoundStateTerminalInputNodeEnumerator.Current.InputTerminals.First());
                            compoundStateTerminalInputNodeEnumerator.MoveNext();
                            break;
                        case Src.Direction.Output:
                            MapTerminal(borderNode.PrimaryOuterTerminal, compoundStateTerminalOutputNodesEnumerator.Current.OutputTerminals.First());
                            compoundStateTerminalOutputNodesEnumerator.MoveNext();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Maps source model directions one to one. Any other value becomes Unknown.
        /// </summary>
        public static Dfr.Direction TranslateDirection(Src.Direction direction)
        {
            switch (direction)
            {
                case Src.Direction.Input:
                    return Dfr.Direction.Input;
                case Src.Direction.Output:
                    return Dfr.Direction.Output;
                case Src.Direction.Bidirectional:
                    return Dfr.Direction.Bidirectional;
                default:
                    return Dfr.Direction.Unknown;
            }
        }

        /// <summary>
        /// Unset types become Void. Every other type passes through unchanged.
        /// </summary>
        internal static NIType TranslateDataType(NIType dataType)
        {
            return dataType.IsUnset() ? PFTypes.Void : dataType;
        }

        /// <summary>
        /// Recursively processes the state
        /// </summary>
        /// <param name="state">State to be processed</param>
        public void VisitSimpleState(global::NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel.State state)
        {
            // The state node is placed on its parent's DFIR diagram, and its terminals are then
            // paired by index.
            var dfirNode = state.CreateDfirNode(GetParentDiagram(state));
            MapNode(state, dfirNode);
            StandardMapTerminalsAndTypes(state, dfirNode);
        }

        /// <summary>
        /// Gets the parent diagram
        /// </summary>
        /// <param name="state">State on the diagram</param>
        /// <returns>Diagram associated with the state</returns>
        private Dfr.Diagram GetParentDiagram(Connectable state)
        {
            // Requires the element's diagram to be mapped already as a DFIR diagram, otherwise the
            // cast fails.
            return (Dfr.Diagram)_map.GetDfirNode(state.Diagram);
        }

        /// <summary>
        /// Recursively processes the transition
        /// </summary>
        /// <param name="transition"></param>
        public void VisitTransition(Transition transition)
        {
            // Only records the transition. Its DFIR wire is built in ConnectWires after the whole
            // model has been visited.
            _sourceModelWires.Add(transition);
        }

        /// <summary>
        /// Plain source model wires produce nothing here.
        /// </summary>
        public void VisitWire(Src.Wire wire)
        {
        }

        #endregion

        #region Visitor Method Helper Functions
        /// <summary>
        /// Associate a source model element with a Dfir element.
        /// </summary>
        /// <param name="content">Source model content.</param>
        /// <param name="node">Dfir node.</param>
        protected void MapNode(Content content, Dfr.Node node)
        {
            // The source model id is set only when the node has none yet, so an id already on the
            // node is kept.
            _map.MapNode(content, node);
            if (!node.HasAnySourceModelId)
            {
                SetSourceModelId(content, node);
            }
        }

        /// <summary>
        ///   Attaches the element's SourceModelId to the corresponding dfirElement
        /// </summary>
        protected void SetSourceModelId(Content sourceModelContent, DfirElement dfirElement)
        {
            // The id combines the element's referencing envoy with its identifier.
            dfirElement.SetSourceModelId(ExtendedQualifiedNameHelper.CreateContentExtendedQualifiedName(sourceModelContent.ElementServices.ReferencingEnvoy, sourceModelContent.Identifier));
        }

        /// <summary>
        ///   Associate a source model element with a Dfir element along with the SourceModelID
        /// </summary>
        protected void MapTerminal(Src.Terminal modelTerminal, Dfr.Terminal dfirTerminal)
        {
            _map.MapTerminal(modelTerminal, dfirTerminal);
            // An empty qualified name is not written to the terminal.
            var id = modelTerminal.CreateExtendedQualifiedName();
            if (id != ExtendedQualifiedName.Empty)
            {
                dfirTerminal.SetSourceModelId(id);
            }
        }

        /// <summary>
        ///   Maps input and output Terminals for standard Nodes (no special connection rules).
        /// </summary>
        /// <param name="modelNode">An input or output node from SourceModel.</param>
        /// <param name="dfirNode">An output or output node from Dfir.</param>
        protected void StandardMapTerminalsAndTypes(Src.Connectable modelNode, Dfr.Node dfirNode)
        {
            // Inputs
            int i = 0;
            // Pairs terminals by position, so the model node needs at least as many inputs and
            // outputs as the DFIR node has.
            foreach (Dfr.Terminal dfirTerminal in dfirNode.InputTerminals)
            {
                MapTerminal(modelNode.InputTerminals.ElementAt(i), dfirTerminal);
                i++;
            }

            // Outputs
            i = 0;
            foreach (Dfr.Terminal dfirTerminal in dfirNode.OutputTerminals)
            {
                MapTerminal(modelNode.OutputTerminals.ElementAt(i), dfirTerminal);
                i++;
            }
        }

        public void AfterTraversalCompletes()
        {
        }

        /// <summary>
        /// Runs the action to set any properties on the DFIR root.
        /// </summary>
        protected void OnDfirRootCreation()
        {
            // Runs at most once per builder, because the hook is cleared after its first call.
            if (_onDfirRootCreation != null)
            {
                _onDfirRootCreation(this, DfirRoot);
                _onDfirRootCreation = null;
            }
        }
        #endregion

        #region Configuration Visitor

        public void VisitConfigurationModel(FunctionalSafetyConfigurationModel functionalSafetyConfigurationModel)
        {
            // Each channel dispatches to VisitIOChannel or VisitChannel through its own
            // AcceptVisitor.
            foreach (var channel in functionalSafetyConfigurationModel.Channels)
            {
                channel.AcceptVisitor(this);
            }

        }
        /// <inheritdoc />
        public void VisitIOChannel(IOChannel channel)
        {
            // The channel's faults are visited one by one.
            channel.ChannelFaults.ForEach(f => f.AcceptVisitor(this));
        }
        /// <inheritdoc />
        public void VisitChannel(FunctionalSafetyConfigurable channel)
        {
            // Channel nodes are placed on the top-level block diagram, so DfirRoot must already
            // exist. VisitFiniteStateMachine ensures this by creating it before visiting the
            // configuration.
            var dfirNode = channel.CreateDfirNode(DfirRoot.BlockDiagram);
            MapNode(channel, dfirNode);
        }
        #endregion
    }
}
