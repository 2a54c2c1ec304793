/*
 * A border terminal on a compound state that records, for each target state, the transition
 * information used to leave this state. Entries are keyed by the target's state path.
 * AddTransitionInfo keeps the first entry for a path, and GetTransitionInfo returns the default
 * when a path is missing. StateNodeJson follows output-direction terminals of this kind to the
 * next state and looks up their info here. The terminal's own path and root diagram name come from
 * a parent compound state, and are empty for any other parent.
 */
using NationalInstruments.Core;
using NationalInstruments.Dfir;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler.Dfir
{
    internal class CompoundStateTerminalNode : BorderNode, ITransitionable, IStatePathBuilder
    {
        private readonly Dictionary<string, TransitionInfo> _transitionConditionMap;

        public static CompoundStateTerminalNode Create(Structure parentStructure, Direction direction)
        {
            return new CompoundStateTerminalNode(parentStructure, direction);
        }

        protected CompoundStateTerminalNode(Structure parentStructure, Direction direction) :
        base(parentStructure)
        {
            _transitionConditionMap = new Dictionary<string, TransitionInfo>();
            // A single void-typed standard terminal faces the given direction; StateNodeJson reads
            // the first output terminal to find where the transition leads.
            CreateStandardTerminals(direction, 1, 0, DataTypes.PFTypes.Void);
        }

        private CompoundStateTerminalNode(Structure newParentStructure,
            CompoundStateTerminalNode nodeToCopy,
            NodeCopyInfo copyInfo) : base(newParentStructure, nodeToCopy, copyInfo)
        {
            // A new dictionary is built, so transitions added to the copy do not appear in the
            // source's map.
            _transitionConditionMap = nodeToCopy._transitionConditionMap.ToDictionary(entry => entry.Key, entry => entry.Value);
        }

        protected override Node CopyNodeInto(Node newParentNode, NodeCopyInfo copyInfo)
        {
            return new CompoundStateTerminalNode((Structure) newParentNode, this, copyInfo);
        }

        /// <summary>
        /// Adds transition condition from state to nextState.
        /// </summary>
        public void AddTransitionInfo(ITransitionable nextState, TransitionInfo info)
        {
            // A second transition to the same target path is ignored, so the info recorded first
            // stays in place.
            if (!_transitionConditionMap.ContainsKey(nextState.GetStatePath()))
            {
                _transitionConditionMap.Add(nextState.GetStatePath(), info);
            }
        }

        /// <summary>
        /// Queries Condition from state to nextState
        /// </summary>
        public TransitionInfo GetTransitionInfo(ITransitionable nextState)
        {
            // When the path is absent, TryGetValue leaves value at its default, and StateNodeJson
            // then skips that transition.
            _transitionConditionMap.TryGetValue(nextState.GetStatePath(), out TransitionInfo value);
            return value;
        }

        /// <summary>
        /// This returns the State Node associated with this terminal node.
        /// </summary>
        public IStateNode AssociatedState => ParentNode as IStateNode;

        /// <summary>
        /// Builds the full state path at this level.
        /// </summary>
        public string GetStatePath()
        {
            var statePath = string.Empty;
            // Only a CompoundStateNode parent supplies a path; any other parent, including a null
            // one, yields an empty string.
            if (ParentNode is CompoundStateNode compoundStateNode)
            {
                statePath = compoundStateNode.GetStatePath();
            }

            return statePath;
        }

        /// <summary>
        /// Builds the root path at this level.
        /// </summary>
        public string GetRootDiagramName()
        {
            if (ParentNode is CompoundStateNode compoundStateNode)
            {
                return compoundStateNode.GetRootDiagramName();
            }

            return string.Empty;
        }

        public override bool IsYielding => false;
        public override bool ReliesOnDfirRootInvariantState => false;
        public override bool CausesRuntimeSideEffects => true;
        public override bool ReliesOnRuntimeState => true;
        public override bool CausesDfirRootInvariantSideEffects => false;
    }
}
