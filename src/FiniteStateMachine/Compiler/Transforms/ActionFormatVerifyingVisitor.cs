/*
 * Flags state nodes whose action list holds an entry that is not a single assignment.
 */
using NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler.Dfir;
using NationalInstruments.Dfir;
using System.Linq;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Compiler.Transforms
{
    internal class ActionFormatVerifyingVisitor : StateMachineNodeVisitor
    {
        protected override void VisitNode(Node node)
        {
            base.VisitNode(node);

            if (node is IStateNode state)
            {
                foreach (var action in state.ActionList)
                {
                    string[] parts = action.Split('=');
                    // An action passes only if splitting on '=' gives exactly two non-blank parts:
                    // "a=1" passes, while "a" (one part), "a=b=c" (three) and " =1" (blank left
                    // side) each set StateActionError on the state.
                    if (parts.Length != 2 || parts.Any(string.IsNullOrWhiteSpace))
                    {
                        DfirMessageHelper.SetDfirMessage(node, NodeUserMessages.StateActionError);
                    }
                }
            }
        }
    }
}
