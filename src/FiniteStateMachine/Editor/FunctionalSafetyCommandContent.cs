using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NationalInstruments.Core;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel;
using NationalInstruments.Design;
using NationalInstruments.Shell;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor.ViewModel;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor.AutoComplete;
using NationalInstruments.Controls.Shell;
using NationalInstruments.Controls;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor
{
    /// <summary>
    /// Provides the configuration pane command content for the elements of the state machine diagram,
    /// including a help group for the selected states and transitions.
    /// </summary>
    [ExportPushCommandContent]
    [BindsToKeyword("NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor.View.StateMachineRootDiagramControl")]
    public class FunctionalSafetyCommandContent : PushCommandContent
    {
        /// <summary>
        /// Create the command content for a selection.
        /// </summary>
        /// <param name="context">The context object providing the selection.</param>
        /// <inheritdoc/>
        public override void CreateCommandContentForSelection(ICommandPresentationContext context)
        {
            // The base content is created first so the groups removed below exist.
            base.CreateCommandContentForSelection(context);

            // Remove the visual style and documentation groups from the configuration pane.
            using (context.AddConfigurationPaneContent())
            {
                context.Remove(ConfigurationPaneCommands.VisualStyleGroupCommand);
                context.Remove(ConfigurationPaneCommands.DocumentationGroupCommand);
            }

            // HelpComparer merges all states, all compound states and all transition parts, so a
            // mixed selection gets at most one help group per kind.
            foreach (IHelpContent helpTarget in context.Selection.Where(vm => vm is IHelpContent).Distinct(new HelpComparer()))
            {
                // If we found multiple help targets that have the same documentation note, then we don't really need
                // to update it in command content multiple times.
                AddFunctionalSafetyHelpGroup(context, helpTarget);
            }
        }

        /// <summary>
        /// Class to compare two help content entities, and check if they will go to the same page in the help for the help docs.
        /// </summary>
        private class HelpComparer : IEqualityComparer<IViewModel>
        {
            /// <summary>
            /// These three view model kinds count as one transition for help purposes; matching is
            /// on exact type, so subclasses are not included.
            /// </summary>
            private static readonly List<Type> TransitionTypesList = new List<Type>()
            {
                typeof(TransitionViewModel),
                typeof(TransitionPriorityViewModel),
                typeof(TransitionConditionViewModel)
            };

            /// <summary>
            /// Evaluates if the given viewModels point to the same help documentation.
            /// </summary>
            /// <param name="x">First viewmodel to evaluate, cannot be null.</param>
            /// <param name="y">Second viewmodel to evaluate, cannot be null.</param>
            /// <returns>True if the given viewModels point to the same help documentation.</returns>
            public bool Equals(IViewModel x, IViewModel y)
            {
                if (x is StateViewModel && y is StateViewModel)
                {
                    return true;
                }

                if (x is FunctionalSafetyPlugin.Moc.ViewModel.CompoundStateViewModel && y is FunctionalSafetyPlugin.Moc.ViewModel.CompoundStateViewModel)
                {
                    return true;
                }

                // Exact runtime types are compared, so a subclass of a transition view model falls
                // through to reference equality.
                if (TransitionTypesList.Contains(x.GetType()) && TransitionTypesList.Contains(y.GetType()))
                {
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Returns a hash code for the given obj.
            /// </summary>
            /// <param name="obj">The obj.</param>
            /// <returns>The hash code.</returns>
            public int GetHashCode(IViewModel obj)
            {
                // Fixed hash codes keep each kind in one bucket, matching Equals; any other object
                // uses its own hash code.
                if (obj is StateViewModel)
                {
                    return 1;
                }

                if (obj is FunctionalSafetyPlugin.Moc.ViewModel.CompoundStateViewModel)
                {
                    return 2;
                }

                if (TransitionTypesList.Contains(obj.GetType()))
                {
                    return 3;
                }

                return obj.GetHashCode();
            }
        }

        /// <summary>
        /// Create the command content for a element.
        /// </summary>
        /// <param name="context">The context object providing the selection.</param>
        /// <inheritdoc/>
        public override void CreateCommandContentForElement(ICommandPresentationContext context)
        {
            var model = context.Selection.OfType<IStateViewModel>().FirstOrDefault();
            if (model != null)
            {
                using (context.AddConfigurationPaneContent())
                using (context.AddGroup(ConfigurationPaneCommands.DefaultGroupCommand))
                {
                    context.Add(StateCommands.StateNameCommand);
                    context.Add(StateCommands.SetInitialStateButton);
                    // The signal values editor uses the state's language, so its completion
                    // follows that state's configuration.
                    context.Add(StateCommands.SignalValuesCommand, new WrappedSyntaxEditorFactory(model.Language) { Height = 200, IsMultiline = true, LabelOrientation = Orientation.Vertical });
                    context.Remove(ConfigurationPaneCommands.TerminalsGroupCommand);
                    context.Remove(ConfigurationPaneCommands.VisualStyleGroupCommand);
                }
            }

            var transition = context.Selection.OfType<TransitionViewModel>().FirstOrDefault();
            var transitionCondition = context.Selection.OfType<TransitionConditionViewModel>().FirstOrDefault();
            var transitionPriority = context.Selection.OfType<TransitionPriorityViewModel>().FirstOrDefault();
            if (transition != null || transitionCondition != null || transitionPriority != null)
            {
                // A selected condition or priority label is resolved to its transition, because
                // the editor below needs transition.Transition.Language.
                if (transitionCondition != null)
                {
                    transition = transitionCondition.TransitionViewModel;
                }
                else if (transitionPriority != null)
                {
                    transition = transitionPriority.TransitionViewModel;
                }
                using (context.AddConfigurationPaneContent())
                {
                    using (context.AddGroup(ConfigurationPaneCommands.DefaultGroupCommand))
                    {
                        context.Remove(WireViewModel.CommentHeaderCommand);
                        context.Add(TransitionCommands.PriorityCommand, new ChoiceComboBoxFactory() { Width = 60 });
                        // transition is non-null here, since when it was null at least one of the
                        // condition or priority view models was present and supplied it.
                        context.Add(TransitionViewModel.TransitionConditionCommand, new WrappedSyntaxEditorFactory(transition.Transition.Language) { Height=50, IsMultiline = true, LabelOrientation = Orientation.Vertical });
                        context.Remove(WireViewModel.DataTypeViewerCommand);
                    }
                    // The data type viewer is removed both inside and outside the default group so
                    // it does not appear in either place.
                    context.Remove(WireViewModel.DataTypeViewerCommand);
                }
            }

            var helpTarget = context.Selection.OfType<IHelpContent>().FirstOrDefault();
            // A null help target adds no help group.
            this.AddFunctionalSafetyHelpGroup(context, helpTarget);
        }
        
        /// <summary>
        /// It is used to define the additional help item fields.
        /// </summary>
        /// <param name="context">The context object.</param>
        /// <param name="helpTarget">Defines the helpTarget.</param>
        private void AddFunctionalSafetyHelpGroup(ICommandPresentationContext context, IHelpContent helpTarget)
        {
            if (helpTarget != null)
            {
                using (context.AddConfigurationPaneContent())
                {
                    // 9165389: PUSH: Creating groups with the generic help command are model context dependent
                    ICommandEx helpGroup = ConfigurationPaneCommands.CreateGenericGroupCommand();
                    // The group title comes from the help target, so each help kind shows its own
                    // heading.
                    helpGroup.LabelTitle = helpTarget.HelpTitle;

                    using (context.AddGroup(helpGroup))
                    {
                        context.Add(StateCommands.StaticHelpCommand, new StaticTextFactory { Text = helpTarget.HelpSummary, CreateLabel = false, TextWrapping = TextWrapping.Wrap, TextTrimming = TextTrimming.None });
                        ShellCommandInstance command = new ShellSelectionRelayCommand(StateCommands.ExecuteHelpHyperlinkCommandHandler).SetParameter(helpTarget.HelpURL);
                        // A fixed UniqueId identifies the hyperlink command each time the pane is
                        // rebuilt.
                        command.UniqueId = "NI.CommandContent.HelpHyperlinkCommand";
                        command.LabelTitle = Resources.LocalizedStrings.HelpHyperlinkTitle;
                        context.Add(command, new HyperlinkButtonFactory());

                        // Remove the generic help command
                        context.Remove(ConfigurationPaneCommands.DocumentationGroupCommand);
                    }
                }
            }
        }
    }
}
