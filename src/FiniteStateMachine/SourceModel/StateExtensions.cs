using System.Collections.Generic;
using System.Linq;
using NationalInstruments.SourceModel;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel
{
    /// <summary>
    /// Extensions for the state
    /// </summary>
    public static class StateExtensions
    {
        /// <summary>
        /// Update the state IsInitial state changes.
        /// </summary>
        /// <param name="state">the <see cref="IState"/></param>
        /// <param name="item">The transaction item of the owner change.</param>
        /// <typeparam name="T">the element of the change</typeparam>
        public static void ProcessUpdatingInitialState<T>(this IState state, TransactionItem item)
            where T : Element
        {
            // Only owner changes to a Diagram are handled; other transaction items are ignored.
            var change = item.AsOwnerChange<T, Diagram>();
            if (change.IsValid)
            {
                if (change.NewOwner != null)
                {
                    var diagram = change.NewOwner.GetSelfAndAncestors().OfType<IStateMachineDiagram>().FirstOrDefault();
                    if (diagram == null)
                    {
                        return;
                    }

                    // A state becomes initial only when the diagram does not already have an
                    // initial state, so at most one is set by this path.
                    state.IsInitial = !diagram.HasInitialState(state);
                }
            }
        }

        /// <summary>
        /// Extracts the signal written for a state based on the signal values text.
        /// </summary>
        /// <param name="state">The <see cref="IState"/></param>
        /// <returns>IEnumerable of String for each signal</returns>
        public static IEnumerable<string> SignalsWritten(this IState state)
        {
            // Each non-empty line is expected in the form "name=value"; only the trimmed name is
            // returned.
            return state.SignalValues.Trim().Split('\n').Select(s =>
            {
                var values = s.Trim().Split('=');
                // Lines that do not split into exactly two parts, such as "a=b=c" or "a", or that
                // have a blank name, are dropped.
                return values.Length != 2 || string.IsNullOrWhiteSpace(values.FirstOrDefault()) ? null : values.First().Trim();
            }).Where(n => !string.IsNullOrEmpty(n));
        }
    }
}
