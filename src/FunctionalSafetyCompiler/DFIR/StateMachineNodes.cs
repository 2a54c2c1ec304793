/*
 * Defines the DFIR node types of a hierarchical state machine: a parallel root frame, compound
 * state frames that nest further states, and leaf state nodes. Leaf states hold actions, void
 * terminals and a table of outgoing transitions. Each state finds its place by walking up to the
 * nearest state ancestor, so its path is its ancestors' names joined by "/" beneath the root, and
 * the root's name serves as the diagram name. Transition data is stored and looked up by the
 * target state's path. Each type dispatches itself only to state machine visitors.
 */
using NationalInstruments.Core;
using NationalInstruments.DataTypes;
using NationalInstruments.Dfir;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;

namespace NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler.Dfir
{
    #region CompoundState

    internal class CompoundStateNode: StateMachineFrame, ISubStateNode
    {
        private const string ElementName = "CompoundState";

        // Constructor used by loader
        internal CompoundStateNode(Diagram parentDiagram, string signalValues, string name, bool isInitial)
            : base(parentDiagram, signalValues)
        {
            // signalValues went to the base as the action text, and the base splits it into
            // ActionList, so a compound state's actions come from that string.
            Name = name;
            IsInitial = isInitial;
        }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="newParentDiagram">The new parent diagram.</param>
        /// <param name="nodeToCopy">The node to copy.</param>
        /// <param name="copyInfo">The copy info.</param>
        protected CompoundStateNode(Diagram newParentDiagram, CompoundStateNode nodeToCopy, NodeCopyInfo copyInfo)
            : base(newParentDiagram, nodeToCopy, copyInfo)
        {
            Name = nodeToCopy.Name;
            IsInitial = nodeToCopy.IsInitial;
        }

        /// <summary>
        /// Copy the node.
        /// </summary>
        /// <param name="newParentNode">The new parent node.</param>
        /// <param name="copyInfo">The copy info.</param>
        /// <returns>Returns the new node.</returns>
        protected override Node CopyNodeInto(Node newParentNode, NodeCopyInfo copyInfo)
        {
            // The copy constructor chain sets the name, the initial flag and the action list,
            // which is the same list object as the source's. The rest of the clone comes from the
            // three Frame helpers that follow.
            CompoundStateNode clone = new CompoundStateNode((Diagram)newParentNode, this, copyInfo);
            clone.CloneDiagrams(this, copyInfo);
            clone.CloneBorderNodes(this, copyInfo);
            clone.CopyContents(this, copyInfo);

            return clone;
        }

        public override async Task AcceptVisitorAsync(INodeVisitor visitor)
        {
            // Other visitors get nothing from this node, and because nothing further is called,
            // they see nothing inside it either.
            IStateMachineNodeVisitor stateMachineVisitor = visitor as IStateMachineNodeVisitor;

            if (stateMachineVisitor != null)
            {
                await stateMachineVisitor.VisitCompoundStateNodeAsync(this);
            }
        }

        /// <summary>
        /// Gets the name of this state.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; private set; }

        /// <summary>
        /// Flags that this node is the initial state of the containing diagram.
        /// </summary>
        public bool IsInitial { get; private set; }

        public IEnumerable<CompoundStateTerminalNode> CompoundStateTerminalNodes
        {
            // Border nodes are filtered by type each time this is read. The sequence is lazy, so
            // it reflects the border nodes present when it is enumerated.
            get { return BorderNodes.OfType<CompoundStateTerminalNode>(); }
        }

        /// <summary>
        /// Builds the path by recursion. The nearest state ancestor is the direct parent, or, when
        /// that is not a state (such as the diagram inside a frame), the parent's parent. A
        /// parallel root returns an empty path, so compound "Active" under it gets "/Active" and a
        /// state "Run" inside that gets "/Active/Run". With no state ancestor at either level the
        /// path is empty.
        /// </summary>
        public string GetStatePath()
        {
            string statePath = string.Empty;
            IStateNode parentState = ParentNode as IStateNode;
            if (parentState == null)
            {
                parentState = ParentNode.ParentNode as IStateNode;
            }

            if (parentState != null)
            {
                statePath = parentState.GetStatePath();
                statePath = statePath + "/" + Name;
            }

            return statePath;
        }

        /// <summary>
        /// Asks the same ancestor as GetStatePath, ending at the parallel root, which returns its
        /// Name. A null name, or no state ancestor, gives an empty string here.
        /// </summary>
        public string GetRootDiagramName()
        {
            IStateNode parentState = ParentNode as IStateNode;
            if (parentState == null)
            {
                parentState = ParentNode.ParentNode as IStateNode;
            }

            string rootDiagramName = parentState != null ? parentState.GetRootDiagramName() : null;
            if (rootDiagramName == null)
            {
                rootDiagramName = string.Empty;
            }

            return rootDiagramName;
        }
    }

    #endregion CompoundState

    #region StateNode

    // The StateNode is a dfir node containing all the terminals that are used by the exec nodes.
    // This Node is not intended for GUI use.
    internal class StateDfirNode: Node, ISubStateNode, ITransitionable
    {
        /// <summary>
        /// Keyed by the target state's path, so each target holds one TransitionInfo.
        /// </summary>
        private readonly Dictionary<string, TransitionInfo> _transitionConditionMap;

        /// <summary>
        /// Each entry of terminalDirections adds one unnamed Void terminal in that direction.
        /// actionList is copied into a new list.
        /// </summary>
        internal StateDfirNode(Node parentNode, string name, bool isInitial, IEnumerable<string> actionList, IEnumerable<Direction> terminalDirections)
            : base(parentNode)
        {
            Name = name;
            IsInitial = isInitial;
            ActionList = new List<string>(actionList);
            _transitionConditionMap = new Dictionary<string, TransitionInfo>();

            terminalDirections.ForEach(direction => CreateTerminal(direction, PFTypes.Void));
        }

        /// <summary>
        /// actions must not be null, since Split is called on it. Entries are split on '\n' and
        /// empty ones dropped, with no trimming, so "a\n\nb" gives ["a", "b"] while "a\r\nb" gives
        /// ["a\r", "b"]. The delegated constructor makes no terminals; ten named Void terminals are
        /// added here instead, five outputs o1 to o5 and then five inputs i1 to i5.
        /// </summary>
        public StateDfirNode(Node parentNode, string name, bool isInitial, string actions):
            this(parentNode, name, isInitial, actions.Split('\n').Where(action => !string.IsNullOrEmpty(action)), Enumerable.Empty<Direction>())
        {
            CreateTerminal(Direction.Output, PFTypes.Void, "o1");
            CreateTerminal(Direction.Output, PFTypes.Void, "o2");
            CreateTerminal(Direction.Output, PFTypes.Void, "o3");
            CreateTerminal(Direction.Output, PFTypes.Void, "o4");
            CreateTerminal(Direction.Output, PFTypes.Void, "o5");
            CreateTerminal(Direction.Input, PFTypes.Void, "i1");
            CreateTerminal(Direction.Input, PFTypes.Void, "i2");
            CreateTerminal(Direction.Input, PFTypes.Void, "i3");
            CreateTerminal(Direction.Input, PFTypes.Void, "i4");
            CreateTerminal(Direction.Input, PFTypes.Void, "i5");
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="newParentNode">The new parent node.</param>
        /// <param name="nodeToCopy">The node to copy.</param>
        /// <param name="copyInfo">The copy information.</param>
        public StateDfirNode(Node newParentNode, StateDfirNode nodeToCopy, NodeCopyInfo copyInfo) : base(newParentNode, nodeToCopy, copyInfo)
        {
            IsInitial = nodeToCopy.IsInitial;
            Name = nodeToCopy.Name;
            // The clone shares the source's ActionList object, so edits to one list show in both.
            // The transition map below is a new dictionary holding the same TransitionInfo
            // entries.
            ActionList = nodeToCopy.ActionList;
            _transitionConditionMap = nodeToCopy._transitionConditionMap.ToDictionary(entry => entry.Key, entry => entry.Value);
        }

        public string GetTransitionCondition(Terminal terminal)
        {
            // A terminal with no transition found yields an empty string rather than null.
            TransitionInfo info = GetTransitionInfo(terminal);
            if (info == null)
            {
                return string.Empty;
            }

            return info.Condition;
        }

        public TransitionInfo GetTransitionInfo(Terminal terminal)
        {
            // Follows the terminal to the wire it connects to and takes that wire's first sink. It
            // then looks up the state that owns the sink's connected terminal. If the owner is not
            // a Wire, or the far end is not a StateDfirNode, the lookup gets null and returns
            // null.
            Wire wire = terminal.ConnectedTerminal.ParentNode as Wire;
            var sinkStateTerminal = wire?.SinkTerminals.First();
            var sinkState = sinkStateTerminal?.ConnectedTerminal.ParentNode as StateDfirNode;
            return GetTransitionInfo(sinkState);
        }
        #region Copy methods 

        [ExcludeFromCodeCoverage]
        public override bool CausesRuntimeSideEffects
        {
            get { throw new NotImplementedException(); }
        }

        [ExcludeFromCodeCoverage]
        public override bool CausesDfirRootInvariantSideEffects
        {
            get { throw new NotImplementedException(); }
        }

        [ExcludeFromCodeCoverage]
        public override bool IsYielding
        {
            get { throw new NotImplementedException(); }
        }

        [ExcludeFromCodeCoverage]
        public override bool ReliesOnRuntimeState
        {
            get { throw new NotImplementedException(); }
        }

        [ExcludeFromCodeCoverage]
        public override bool ReliesOnDfirRootInvariantState
        {
            get { throw new NotImplementedException(); }
        }

        protected override Node CopyNodeInto(Node newParentNode, NodeCopyInfo copyInfo)
        {
            // The new parent is passed with an as-cast, so a parent that is not a Diagram arrives
            // as null here rather than throwing.
            return new StateDfirNode(newParentNode as Diagram, this, copyInfo);
        }

        #endregion

        public bool IsInitial { get; }

        #region Export 

        public void AddTransitionInfo(ITransitionable nextState, TransitionInfo info)
        {
            // Only the first info for a given target path is kept. A later call for the same path,
            // say a second transition into "/Active/Run", is ignored without error.
            if (!_transitionConditionMap.ContainsKey(nextState.GetStatePath()))
            {
                _transitionConditionMap.Add(nextState.GetStatePath(), info);
            }
        }

        public TransitionInfo GetTransitionInfo(ITransitionable nextState)
        {
            if (nextState != null)
            {
                // TryGetValue leaves info null when the path has no entry, so an unknown target
                // and a null target both return null.
                _transitionConditionMap.TryGetValue(nextState.GetStatePath(), out TransitionInfo info);
                return info;
            }

            return null;
        }

        public IStateNode AssociatedState => this;

        /// <summary>
        /// Uses the same ancestor rule and path format as CompoundStateNode.GetStatePath. A state
        /// "Idle" placed directly in a parallel root gets "/Idle".
        /// </summary>
        public string GetStatePath()
        {
            string statePath = string.Empty;

            IStateNode parentState = ParentNode as IStateNode;
            if (parentState == null)
            {
                parentState = ParentNode.ParentNode as IStateNode;
            }

            if (parentState != null)
            {
                statePath = parentState.GetStatePath();
                statePath = statePath + "/" + Name;
            }

            return statePath;
        }

        public string GetRootDiagramName()
        {
            IStateNode parentState = ParentNode as IStateNode;
            if (parentState == null)
            {
                parentState = ParentNode.ParentNode as IStateNode;
            }

            // Unlike the compound version, a null from the ancestor is passed through rather than
            // turned into an empty string.
            return parentState != null ? parentState.GetRootDiagramName() : string.Empty;
        }

        public List<string> ActionList { get; }

        public string Name { get; }

        public override async Task AcceptVisitorAsync(INodeVisitor visitor)
        {
            IStateMachineNodeVisitor stateMachineVisitor = visitor as IStateMachineNodeVisitor;

            if (stateMachineVisitor != null)
            {
                await stateMachineVisitor.VisitStateNodeAsync(this);
            }
        }
        #endregion
    }

    #endregion

    #region ParallelStateMachineNode


    /// <summary>
    /// Root of the state hierarchy. Its empty path starts every state path beneath it, and its Name
    /// is what GetRootDiagramName returns for those states. It is an IStateNode but not an
    /// ISubStateNode, so it has no initial flag.
    /// </summary>
    internal class ParallelStateMachineNode: StateMachineFrame, IStateNode
    {
        // Constructor used by loader
        public ParallelStateMachineNode(Diagram parentDiagram, string signalValues, string name)
            : base(parentDiagram, signalValues)
        {
            Name = name;
        }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="newParentDiagram">The new parent diagram.</param>
        /// <param name="nodeToCopy">The node to copy.</param>
        /// <param name="copyInfo">The copy info.</param>
        public ParallelStateMachineNode(Diagram newParentDiagram, ParallelStateMachineNode nodeToCopy, NodeCopyInfo copyInfo)
            : base(newParentDiagram, nodeToCopy, copyInfo)
        {
            Name = nodeToCopy.Name;
        }

        /// <summary>
        /// Copy the node.
        /// </summary>
        /// <param name="newParentNode">The new parent node.</param>
        /// <param name="copyInfo">The copy info.</param>
        /// <returns>Returns the new node.</returns>
        protected override Node CopyNodeInto(Node newParentNode, NodeCopyInfo copyInfo)
        {
            // Same copy sequence as CompoundStateNode, except that the copy constructor sets only
            // the name on top of the base frame data.
            ParallelStateMachineNode clone = new ParallelStateMachineNode((Diagram)newParentNode, this, copyInfo);
            clone.CloneDiagrams(this, copyInfo);
            clone.CloneBorderNodes(this, copyInfo);
            clone.CopyContents(this, copyInfo);
            return clone;
        }

        public override async Task AcceptVisitorAsync(INodeVisitor visitor)
        {
            IStateMachineNodeVisitor stateMachineVisitor = visitor as IStateMachineNodeVisitor;

            if (stateMachineVisitor != null)
            {
                await stateMachineVisitor.VisitParallelStateMachineNodeAsync(this);
            }
        }

        /// <summary>
        /// Settable after construction. Descendants read it on each GetRootDiagramName call, so a
        /// change shows up for them at once.
        /// </summary>
        public string Name { get; set; }

        public string GetStatePath()
        {
            // Empty, so that child paths begin with "/" followed by the child's name.
            return string.Empty;
        }

        public string GetRootDiagramName()
        {
            return Name;
        }
    }
    #endregion ParallelStateMachineNode
}
