using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Dfir;

namespace NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler.Dfir
{
    /// <summary>
    /// Base class for the state machine frame.
    /// </summary>
    internal class StateMachineFrame : Frame
    {
        /// <summary>
        /// Constructor used for loader.
        /// </summary>
        protected StateMachineFrame(Diagram parentDiagram, string actions)
            : base(parentDiagram)
        {
            // Null or empty input gives an empty list. Otherwise the input is split on '\n', empty
            // and blank entries are removed, and each remaining entry is trimmed.
            if (string.IsNullOrEmpty(actions))
            {
                ActionList = new List<string>();
            }
            else
            {
                List<string> actionList = actions.Split('\n').ToList();
                ListHelper.RemoveWhere(actionList, string.IsNullOrWhiteSpace);
                ActionList = new List<string>();
                foreach (string s in actionList)
                {
                    ActionList.Add(s.Trim());
                }
            }
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="newParentDiagram">The new parent diagram.</param>
        /// <param name="nodeToCopy">The node to copy.</param>
        /// <param name="copyInfo">The copy information.</param>
        protected StateMachineFrame(Diagram newParentDiagram, Frame nodeToCopy, NodeCopyInfo copyInfo)
            : base(newParentDiagram, nodeToCopy, copyInfo)
        {
            var stateMachineFrame = nodeToCopy as StateMachineFrame;
            // This shares the source's list instance rather than copying it. A source that is not
            // a StateMachineFrame gets an empty list.
            ActionList = stateMachineFrame?.ActionList ?? new List<string>();
        }

        /// <summary>
        /// Returns the first child marked initial in diagram order, or null if no child is marked.
        /// A second initial child is not reported.
        /// </summary>
        public ISubStateNode InitialState => Diagram.Nodes.OfType<ISubStateNode>().FirstOrDefault(node => node.IsInitial);

        public List<string> ActionList { get; protected set;  }
    }
}
