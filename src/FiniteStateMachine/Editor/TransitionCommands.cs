using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor.ViewModel;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel;
using NationalInstruments.CompactRio.FunctionalSafety.Resources;
using NationalInstruments.Composition;
using NationalInstruments.Controls.Shell;
using NationalInstruments.Core;
using NationalInstruments.Shell;
using NationalInstruments.SourceModel;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor
{
    /// <summary>
    /// Shell commands for the transitions of a state machine diagram.
    /// </summary>
    public static class TransitionCommands
    {
        /// <summary>
        /// Configuration pane choice of the selected transition's priority among the transitions
        /// leaving its source state: 1 to the number of that state's destinations.
        /// </summary>
        public static readonly ShellSelectionRelayCommand PriorityCommand =
            new ShellSelectionRelayCommand(ExecutePriorityCommand, CanExecutePriorityCommand)
            {
                UIType = "comboBox",
                UniqueId = "NI.TransitionCommands:Priority",
                LabelTitle = LocalizedStrings.TransitionPriority
            };

        private static bool CanExecutePriorityCommand(ICommandParameter parameter, IEnumerable<IViewModel> selection, ICompositionHost host, DocumentEditSite site)
        {
            var choiceParameter = parameter as ChoiceCommandParameter;
            FindPrioritizedTransition(selection, out IState sourceState, out IState destinationState);
            if (choiceParameter == null || sourceState == null || destinationState == null)
            {
                parameter.Visible = false;
                return false;
            }

            parameter.Visible = true;
            // Rebuilt on every query, so the choices follow the state's current transitions and
            // the chosen value follows undo.
            choiceParameter.Choices = Enumerable.Range(1, sourceState.DestinationStates.Count())
                .Select(priority => new ChoiceCommandParameterChoice(priority, PlatformImage.NullImage, priority.ToString(CultureInfo.CurrentCulture)))
                .ToList();
            choiceParameter.Chosen = sourceState.GetTransitionPriority(destinationState);
            return true;
        }

        private static void ExecutePriorityCommand(ICommandParameter parameter, IEnumerable<IViewModel> selection, ICompositionHost host, DocumentEditSite site)
        {
            FindPrioritizedTransition(selection, out IState sourceState, out IState destinationState);
            if (!((parameter as ChoiceCommandParameter)?.Chosen is int priority) || sourceState == null || destinationState == null
                || priority == sourceState.GetTransitionPriority(destinationState))
            {
                return;
            }

            var stateElement = (Element)sourceState;
            using (IActiveTransaction transaction = stateElement.TransactionManager.BeginTransaction("Set Transition Priority", TransactionPurpose.User))
            {
                int oldPriority = sourceState.GetTransitionPriority(destinationState);
                sourceState.SetTransitionPriority(destinationState, priority);
                // Enlisting the old and new priority lets undo and redo set the order back and forth.
                stateElement.TransactionRecruiter.EnlistPropertyItem(stateElement, TransitionPriority.PriorityPropertyName, oldPriority, priority,
                    (p, _) => sourceState.SetTransitionPriority(destinationState, p), TransactionHints.Semantic);
                transaction?.Commit();
            }
        }

        /// <summary>
        /// The source and destination of the selected transition (or of the transition of a
        /// selected condition or priority); a selected priority names its own source state, a
        /// transition its first source on the same diagram.
        /// </summary>
        private static void FindPrioritizedTransition(IEnumerable<IViewModel> selection, out IState sourceState, out IState destinationState)
        {
            TransitionPriority priority = selection.OfType<TransitionPriorityViewModel>().FirstOrDefault()?.TransitionPriority;
            Transition transition = selection.OfType<TransitionViewModel>().FirstOrDefault()?.Transition
                ?? selection.OfType<TransitionConditionViewModel>().FirstOrDefault()?.TransitionViewModel?.Transition
                ?? priority?.AttachedTo as Transition;
            sourceState = priority?.SourceState ?? transition?.LocalSourceStates?.FirstOrDefault();
            destinationState = transition?.DestinationState;
        }
    }
}
