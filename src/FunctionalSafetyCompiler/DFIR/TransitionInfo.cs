/*
 * Holds one transition's condition text and priority, both fixed at construction; StateDfirNode
 * stores these per target state path.
 */
namespace NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler.Dfir
{
    internal class TransitionInfo
    {
        internal TransitionInfo(string condition, int priority)
        {
            Condition = condition;
            Priority = priority;
        }

        public string Condition { get; }

        public int Priority { get; }
    }
}
