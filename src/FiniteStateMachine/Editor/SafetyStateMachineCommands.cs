/*
 * Defines the shell commands that the editor's menus and property panels bind to for a finite
 * state machine document, and the handlers behind them. Most commands pair an execute delegate
 * with a can-execute delegate. The can-execute side decides visibility and enablement, and it also
 * copies the current model value into the command parameter (choice, text, value or check state),
 * so the control shows the document's state on every requery. The execute side reads the parameter
 * back and writes to the document, often inside a semantic transaction. Every handler first
 * resolves the document from DocumentEditSite.ActiveDocument, and per-diagram settings then
 * resolve the root diagram for the current editor's EditorInfo.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NationalInstruments.CompactRio.FunctionalSafety.Common;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel;
using NationalInstruments.CompactRio.FunctionalSafety.Resources;
using NationalInstruments.Composition;
using NationalInstruments.Controls;
using NationalInstruments.Controls.Shell;
using NationalInstruments.Core;
using NationalInstruments.Design;
using NationalInstruments.ExecutionFramework;
using NationalInstruments.Shell;
using NationalInstruments.SourceModel;
using NationalInstruments.Svcr.SourceModel;
using NationalInstruments.Windows;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor
{
    /// <summary>
    /// Shell commands for editing a safety state machine document.
    /// </summary>
    public static class SafetyStateMachineCommands
    {
        #region Shell Commands

        /// <summary>
        /// Shell command used to select the safety module of a Safety Module Edit.
        /// </summary>
        public static readonly ICommandEx SelectSafetyModuleCommand = new ShellRelayCommand(
            (parameter, host, siteInformation) => ExecuteSelectModuleCommand(parameter, host, siteInformation),
            (parameter, host, siteInformation) => CanExecuteSelectModuleCommand(parameter, host, siteInformation))
        {
            UniqueId = "NI.SafetyStateMachineCommands:SelectModuleCommand",
            LabelTitle = LocalizedStrings.SafetyModule,
            UIType = (NIStringId)UIElementTypes.ComboBox
        };

        /// <summary>
        /// Shell command used to set the name of a state machine.
        /// </summary>
        public static readonly ICommandEx SafetyStateMachineNameCommand = new ShellRelayCommand(
            (parameter, host, siteInformation) => ExecuteStateMachineNameCommand(parameter, host, siteInformation),
            (parameter, host, siteInformation) => CanExecuteStateMachineNameCommand(parameter, host, siteInformation))
        {
            UniqueId = "NI.SafetyStateMachineCommands:StateMachineName",
            LabelTitle = LocalizedStrings.StateMachineName,
            UIType = (NIStringId)UIElementTypes.TextBox,
        };

        /// <summary>
        /// Shell command used to set the GUID of a state machine.
        /// </summary>
        public static readonly ICommandEx SafetyStateMachineGUIDCommand = new ShellRelayCommand(
            (parameter, host, siteInformation) => ExecuteStateMachineGUIDCommand(parameter, host, siteInformation),
            (parameter, host, siteInformation) => CanExecuteStateMachineGUIDCommand(parameter, host, siteInformation))
        {
            UniqueId = "NI.SafetyStateMachineCommands:StateMachineGUID",
            LabelTitle = LocalizedStrings.GUIDCommand_Name,
            UIType = (NIStringId)UIElementTypes.TextBox,
        };

        /// <summary>
        /// Shell command used to set the build number of a state machine.
        /// </summary>
        public static readonly ICommandEx SafetyStateMachineBuildNumberCommand = new ShellRelayCommand(
            (parameter, host, siteInformation) => ExecuteStateMachineBuildNumberCommand(parameter, host, siteInformation),
            (parameter, host, siteInformation) => CanExecuteStateMachineBuildNumberCommand(parameter, host, siteInformation))
        {
            UniqueId = "NI.SafetyStateMachineCommands:StateMachineBuildNumber",
            LabelTitle = LocalizedStrings.BuildNumber_Name,
            UIType = (NIStringId)UIElementTypes.TextBox,
        };
        
        /// <summary>
        /// Shell command used to set the fault latch time of a state machine.
        /// </summary>
        public static readonly ICommandEx SafetyStateMachineFaultLatchTimeCommand = new ShellRelayCommand(
            (parameter, host, siteInformation) => ExecuteStateMachineFaultLatchTimeCommand(parameter, host, siteInformation),
            (parameter, host, siteInformation) => CanExecuteStateMachineFaultLatchTimeCommand(parameter, host, siteInformation))
        {
            UniqueId = "NI.SafetyStateMachineCommands:StateMachineFaultLatchTime",
            LabelTitle = LocalizedStrings.FaultLatchTime_Name
        };

        /// <summary>
        /// Shell command used to set the Default Signal Values of the SVCR State Diagram.
        /// </summary>
        public static readonly ICommandEx SafetyStateMachineSignalValuesDefaultsCommand = new ShellRelayCommand(
         (parameter, host, siteInformation) => { },
         (parameter, host, siteInformation) => CanExecuteSignalValuesDefaultsCommand(parameter, host, siteInformation))
        {
            // The execute delegate for this command is an empty lambda. Only the can-execute
            // handler does work: it fills the text box with the root diagram's SignalValues and
            // decides visibility.
            UniqueId = "NI.SafetyStateMachineCommands:DefaultSignalValues",
            LabelTitle = LocalizedStrings.DefaultSignalValues,
            UIType = (NIStringId)UIElementTypes.TextBox
        };

        /// <summary>
        /// Shell command used to Collapse/Enclose signal feedback and default signal values.
        /// </summary>
        public static readonly ICommandEx CollapseSignalsCommand = new ShellSelectionRelayCommand(
            ExecuteToggleSignalsCollapsed,
            CanCollapseSignals)
        {
            UniqueId = "NI.StateMachineCommands:CollapseSignals",
            LabelTitle = LocalizedStrings.CollapseSignals
        };

        /// <summary>
        /// Shell command used to Expand signal feedback and default signal values area.
        /// </summary>
        public static readonly ICommandEx ExpandSignalsCommand = new ShellSelectionRelayCommand(
            ExecuteToggleSignalsCollapsed,
            CanExpandSignals)
        {
            UniqueId = "NI.StateMachineCommands:ExpandSignals",
            LabelTitle = LocalizedStrings.ExpandSignals
        };

        /// <summary>
        /// Command used to toggle whether the signals of a state machine diagram are collapsed.
        /// </summary>
        public static readonly System.Windows.Input.ICommand ToggleSignalsCollapseCommand =
            new RelayCommand(SimpleExecuteToggleCollapsed);

        /// <summary>
        /// Shell command identifying the Auto Start subgroup of the state machine.
        /// </summary>
        public static readonly ICommandEx SafetyStateMachineAutoStartSubgroupCommand = new ShellRelayCommand()
        {
            UniqueId = "NI.SafetyStateMachineCommands:AutoStartSubgroupCommand"
        };

        /// <summary>
        /// Shell command used to toggle the "checked" state of the State Machine Auto Start Check box.
        /// </summary>
        public static readonly ICommandEx SafetyStateMachineAutoStartCommand = new ShellRelayCommand(
            (parameter, host, siteInformation) => ExecuteStateMachineAutoStartCommand(parameter, host, siteInformation),
            (parameter, host, siteInformation) => CanExecuteStateAutoStartCommand(parameter, host, siteInformation))
        {
            UniqueId = "NI.SafetyStateMachineCommands:AutoStartCommand",
            UIType = (NIStringId)UIElementTypes.CheckBox,
            LabelTitle = string.Empty // Hide the default command label in the Command Label Layout
        };

        /// <summary>
        /// Shell command used to display a text-based label for the State Machine Auto Start Check box.
        /// "Auto Start".
        /// </summary>
        public static readonly ICommandEx SafetyStateMachineAutoStartLabelCommand = new ShellRelayCommand()
        {
            UniqueId = "NI.SafetyStateMachineCommands:AutoStartCommandLabel",
            LabelTitle = LocalizedStrings.AutoStart
        };

        /// <summary>
        /// Specifies the layout to use for a state machine check box. The layout does not include the check box in a wrapping container to avoid selection border in palette.
        /// </summary>
        public static readonly NColumnLayoutFactory SafetyStateMachineAutoStartCheckboxLayoutFactory = new NColumnLayoutFactory
        {
            ColumnDefinitions = new List<ColumnDefinition>
            {
                new ColumnDefinition
                {
                    // The two star widths split the row 1 : 1.5, so the label column gets 40% of
                    // the width and the check box column gets 60%. For example, 250 units of width
                    // give 100 to the label and 150 to the check box.
                    Width = new GridLength(1, GridUnitType.Star)
                },
                new ColumnDefinition
                {
                    Width = new GridLength(1.5, GridUnitType.Star)
                }
            },
            ColumnSpacing = 0,
            LabelVerticalAlignment = VerticalAlignment.Center,
            MarginForChildren = new SMThickness(0f, 0f, -80f, 0f)
        };

        #endregion Shell Commands

        #region Private FSM MenuCommand Methods

        // SafetyStateMachineDocument Menu Commands

        private static bool CanExecuteSelectModuleCommand(ICommandParameter parameter, ICompositionHost compositionHost, DocumentEditSite documentEditSite)
        {
            // The parameter and the active document are both obtained by safe casts, so a
            // parameter of another type or a non-state-machine document yields null here rather
            // than throwing.
            ChoiceCommandParameter choiceCommandParameter = parameter as ChoiceCommandParameter;
            FiniteStateMachineDocument configDocument = documentEditSite.ActiveDocument as FiniteStateMachineDocument;
            // When either cast fails, the command is hidden and disabled, so this combo box only
            // appears for choice parameters on a finite state machine document.
            if (choiceCommandParameter == null || configDocument == null)
            {
                /* Per the platform API, CanExecute methods called by other menus or toolbar or CanExecute methods
                 * called by my menu always pass back my parameter.
                 * If the command is called by something else disable and hide it, we don't want this.
                 */
                parameter.Visible = false;
                return false;
            }
            else if (choiceCommandParameter.Chosen != null &&
                     configDocument.FiniteStateMachineDefinition.Configuration.ModuleType != (SafetyModuleType)choiceCommandParameter.Chosen)
            {
                choiceCommandParameter.Chosen = configDocument.FiniteStateMachineDefinition.Configuration.ModuleType;
            }

            var definition = configDocument.FiniteStateMachineDefinition;
            // The choice list is built only once per parameter, on the first query, with one entry
            // per ModuleCapabilities.Modules item. Each entry has a null image and the module's
            // display name.
            if (choiceCommandParameter.Choices == null)
            {
                choiceCommandParameter.Choices = ModuleCapabilities.Modules.Select(kvp => new ChoiceCommandParameterChoice(kvp.Value.ModuleType, PlatformImage.NullImage, ModuleCapabilities.GetModuleName(kvp.Value.ModuleType))).ToList();

                // The initial selection is taken from the document right after the list is
                // populated, so the combo box opens showing the current module.
                choiceCommandParameter.Chosen = definition.Configuration.ModuleType;
            }

            // Reaching this point means both casts succeeded, so the combo box is shown and
            // enabled.
            parameter.Visible = true;
            return true;
        }

        private static void ExecuteSelectModuleCommand(ICommandParameter parameter, ICompositionHost compositionHost, DocumentEditSite documentEditSite)
        {
            // Same safe casts as the can-execute handler; if either fails, the selection is
            // ignored silently.
            ChoiceCommandParameter choiceCommandParameter = parameter as ChoiceCommandParameter;
            FiniteStateMachineDocument configDocument = documentEditSite.ActiveDocument as FiniteStateMachineDocument;
            if (choiceCommandParameter == null || configDocument == null)
            {
                return;
            }

            var definition = configDocument.FiniteStateMachineDefinition;
            // A null Chosen means nothing was picked, so the method does nothing, including no
            // requery.
            if (choiceCommandParameter.Chosen != null)
            {
                // Defaults to Yes, so the change goes ahead without a prompt when the new module
                // can hold at least as many diagrams as are in use.
                MessageBoxResult result = MessageBoxResult.Yes;
                // Prompts only when the new module allows fewer diagrams than are currently in
                // use. For example, with 4 diagrams in use and a module allowing 2, the user is
                // asked and the default button is No. With 2 in use and a module allowing 4, there
                // is no prompt.
                if (ModuleCapabilities.Modules[(SafetyModuleType)choiceCommandParameter.Chosen].NumberOfStateMachineDiagrams < definition.RootDiagramsInUse.Count())
                {
                    result = NIMessageBox.Show(LocalizedStrings.ChangeModuleType_DeleteExtraDiagramsPrompt, LocalizedStrings.ChangeModuleType_DeleteExtraDiagramsTitle, NIMessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.No);
                }

                if (result == MessageBoxResult.Yes)
                {
                    // The module change and any diagram removals share one semantic transaction,
                    // so they succeed and undo together as a single step.
                    using (IActiveTransaction transaction = definition.TransactionManager.BeginTransaction("Changing Module Type",
                                                                                                           TransactionPurpose.Semantic))
                    {
                        // The module type is set before diagrams are removed, inside the same
                        // transaction.
                        definition.SetModuleType((SafetyModuleType)choiceCommandParameter.Chosen);

                        // The diagrams in use beyond the number the new module allows are removed,
                        // the same ones the prompt above counted.
                        foreach (var editorInfo in configDocument.ActiveEditorInfos
                                     .Skip(ModuleCapabilities.Modules[(SafetyModuleType)choiceCommandParameter.Chosen].NumberOfStateMachineDiagrams).ToList())
                        {
                            // ToList in the loop header takes a snapshot first, so the loop does
                            // not enumerate ActiveEditorInfos lazily while removing diagrams from
                            // the document. With a limit of 2, editors at positions 3 and beyond
                            // are removed.
                            configDocument.RemoveDiagram(editorInfo);
                        }

                        // Commit is called only when BeginTransaction returned a transaction
                        // object.
                        if (transaction != null)
                        {
                            transaction.Commit();
                        }
                    }
                }
                else
                {
                    // When the user declines, a requery makes the can-execute handler run again,
                    // and its mismatch branch resets Chosen to the document's unchanged module
                    // type.
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        // State Machine Diagram Editor Menu Commands

        private static bool CanExecuteStateMachineNameCommand(ICommandParameter parameter, ICompositionHost compositionHost, DocumentEditSite documentEditSite)
        {
            // Safe casts as elsewhere; a non-text parameter or another document type hides the
            // name field.
            TextCommandParameter textCommandParameter = parameter as TextCommandParameter;
            FiniteStateMachineDocument configDocument = documentEditSite.ActiveDocument as FiniteStateMachineDocument;
            if (textCommandParameter == null || configDocument == null)
            {
                /* Per the platform API, CanExecute methods called by other menus or toolbar or CanExecute methods
                 * called by my menu always pass back my parameter.
                 * If the command is called by something else disable and hide it, we don't want this.
                 */
                parameter.Visible = false;
                return false;
            }

            parameter.Visible = true;
            // The root diagram is looked up for the editor hosting the command, so each diagram
            // editor shows and edits its own name.
            FiniteStateMachineRootDiagram stateMachineRootDiagram = configDocument.GetStateMachineRootDiagram(documentEditSite.EditControl.EditorInfo);
            if (stateMachineRootDiagram == null)
            {
                // With no root diagram for this editor, the field is hidden as well as disabled.
                parameter.Visible = false;
                return false;
            }

            parameter.Visible = true;
            // Copies the model's name into the text box on every query, so the field keeps
            // matching the model.
            textCommandParameter.Text = stateMachineRootDiagram.Name;

            return true;
        }

        private static void ExecuteStateMachineNameCommand(ICommandParameter parameter, ICompositionHost compositionHost, DocumentEditSite documentEditSite)
        {
            TextCommandParameter textCommandParameter = parameter as TextCommandParameter;
            FiniteStateMachineDocument configDocument = documentEditSite.ActiveDocument as FiniteStateMachineDocument;
            if (textCommandParameter == null || configDocument == null)
            {
                return;
            }

            // The write is delegated to the document, keyed by this editor's EditorInfo. No
            // transaction is opened here, unlike the fault latch and auto start handlers.
            configDocument.SetStateMachineName(documentEditSite.EditControl.EditorInfo, textCommandParameter.Text);
        }

        private static bool CanExecuteSignalValuesDefaultsCommand
            (ICommandParameter parameter, ICompositionHost compositionHost, DocumentEditSite documentEditSite)
        {
            // Same parameter and document checks as the name command.
            TextCommandParameter textCommandParameter = parameter as TextCommandParameter;
            FiniteStateMachineDocument configDocument = documentEditSite.ActiveDocument as FiniteStateMachineDocument;
            if (textCommandParameter == null || configDocument == null)
            {
                parameter.Visible = false;
                return false;
            }
            // The field is made visible before the diagram lookup.
            parameter.Visible = true;
            var rootDiagram = configDocument.GetStateMachineRootDiagram(documentEditSite.EditControl.EditorInfo);
            if (rootDiagram == null)
            {
                // Unlike the name, GUID, build number and fault latch commands, a missing root
                // diagram returns false without resetting Visible. The field stays shown but
                // disabled.
                return false;
            }
            // Copies the diagram's SignalValues text into the box; the command's empty execute
            // never writes it back.
            textCommandParameter.Text = rootDiagram.SignalValues;
            return true;
        }

        private static bool CanExecuteStateMachineGUIDCommand(ICommandParameter parameter, ICompositionHost compositionHost, DocumentEditSite documentEditSite)
        {
            // Safe casts as elsewhere; failure hides the GUID field.
            TextCommandParameter textCommandParameter = parameter as TextCommandParameter;
            FiniteStateMachineDocument configDocument = documentEditSite.ActiveDocument as FiniteStateMachineDocument;
            if (textCommandParameter == null || configDocument == null)
            {
                /* Per the platform API, CanExecute methods called by other menus or toolbar or CanExecute methods
                 * called by my menu always pass back my parameter.
                 * If the command is called by something else disable and hide it, we don't want this.
                 */
                parameter.Visible = false;
                return false;
            }

            parameter.Visible = true;

            // The root diagram lookup only gates visibility. The GUID itself comes from the
            // document definition, so every diagram editor of the document shows the same value.
            FiniteStateMachineRootDiagram stateMachineRootDiagram = configDocument.GetStateMachineRootDiagram(documentEditSite.EditControl.EditorInfo);
            if (stateMachineRootDiagram == null)
            {
                parameter.Visible = false;
                return false;
            }

            parameter.Visible = true;

            // Definition is cast again to FiniteStateMachineDefinition to reach DocumentGUID.
            FiniteStateMachineDefinition configDefinition = configDocument.Definition as FiniteStateMachineDefinition;

            // The "B" format writes the 32 hex digits in hyphen-separated groups wrapped in
            // braces. The invariant culture keeps the output independent of the user's locale.
            textCommandParameter.Text = configDefinition.DocumentGUID.ToString("B", CultureInfo.InvariantCulture);

            return true;
        }

        private static void ExecuteStateMachineGUIDCommand(ICommandParameter parameter, ICompositionHost compositionHost, DocumentEditSite documentEditSite)
        {
            // Same casts as the can-execute handler; failure leaves the text alone.
            TextCommandParameter textCommandParameter = parameter as TextCommandParameter;
            FiniteStateMachineDocument configDocument = documentEditSite.ActiveDocument as FiniteStateMachineDocument;
            if (textCommandParameter == null || configDocument == null)
            {
                return;
            }

            FiniteStateMachineDefinition configDefinition = configDocument.Definition as FiniteStateMachineDefinition;
            // Execute does not change the GUID. It writes the stored value back into the text in
            // the default format, which has hyphens but no braces, and the next can-execute query
            // reformats it with braces.
            textCommandParameter.Text = configDefinition.DocumentGUID.ToString();
        }

        private static bool CanExecuteStateMachineBuildNumberCommand(ICommandParameter parameter, ICompositionHost compositionHost, DocumentEditSite documentEditSite)
        {
            // Safe casts as elsewhere; failure hides the build number field.
            TextCommandParameter textCommandParameter = parameter as TextCommandParameter;
            FiniteStateMachineDocument configDocument = documentEditSite.ActiveDocument as FiniteStateMachineDocument;
            if (textCommandParameter == null || configDocument == null)
            {
                /* Per the platform API, CanExecute methods called by other menus or toolbar or CanExecute methods
                 * called by my menu always pass back my parameter.
                 * If the command is called by something else disable and hide it, we don't want this.
                 */
                parameter.Visible = false;
                return false;
            }

            parameter.Visible = true;
            
            // As with the GUID, the root diagram only gates visibility; the build number belongs
            // to the definition.
            FiniteStateMachineRootDiagram stateMachineRootDiagram = configDocument.GetStateMachineRootDiagram(documentEditSite.EditControl.EditorInfo);
            if (stateMachineRootDiagram == null)
            {
                parameter.Visible = false;
                return false;
            }

            parameter.Visible = true;

            FiniteStateMachineDefinition configDefinition = configDocument.Definition as FiniteStateMachineDefinition;

            // The invariant culture formats the number without locale-specific characters.
            textCommandParameter.Text = configDefinition.BuildNumber.ToString(CultureInfo.InvariantCulture);

            return true;
        }

        private static void ExecuteStateMachineBuildNumberCommand(ICommandParameter parameter, ICompositionHost compositionHost, DocumentEditSite documentEditSite)
        {
            // Same casts as the can-execute handler; failure returns without touching the text.
            TextCommandParameter textCommandParameter = parameter as TextCommandParameter;
            FiniteStateMachineDocument configDocument = documentEditSite.ActiveDocument as FiniteStateMachineDocument;
            if (textCommandParameter == null || configDocument == null)
            {
                return;
            }

            FiniteStateMachineDefinition configDefinition = configDocument.Definition as FiniteStateMachineDefinition;
            // The stored build number overwrites whatever was typed, so this command never changes
            // the model's build number.
            textCommandParameter.Text = configDefinition.BuildNumber.ToString(CultureInfo.InvariantCulture);
        }

        private static bool CanExecuteStateMachineFaultLatchTimeCommand(ICommandParameter parameter, ICompositionHost compositionHost, DocumentEditSite documentEditSite)
        {
            // The parameter is a ValueCommandParameter here, unlike the text-based commands above.
            // A failed cast hides the field.
            ValueCommandParameter updateFaultLatchTimeCommandParameter = parameter as ValueCommandParameter;
            FiniteStateMachineDocument configDocument = documentEditSite.ActiveDocument as FiniteStateMachineDocument;
            if (updateFaultLatchTimeCommandParameter == null || configDocument == null)
            {
                parameter.Visible = false;
                return false;
            }

            parameter.Visible = true;

            // The root diagram lookup only gates visibility; the latch time belongs to the
            // definition.
            FiniteStateMachineRootDiagram diagram = configDocument.GetStateMachineRootDiagram(documentEditSite.EditControl.EditorInfo);

            if (diagram == null)
            {
                parameter.Visible = false;
                return false;
            }

            parameter.Visible = true;

            FiniteStateMachineDefinition configDefinition = configDocument.Definition as FiniteStateMachineDefinition;
            // The long FaultLatchTime is boxed into Value, and Execute later unboxes it as long.
            updateFaultLatchTimeCommandParameter.Value = configDefinition.FaultLatchTime;

            return true;
        }

        private static void ExecuteStateMachineFaultLatchTimeCommand(ICommandParameter parameter, ICompositionHost compositionHost, DocumentEditSite documentEditSite)
        {
            // Same casts as the can-execute handler; failure leaves the model alone.
            ValueCommandParameter updateFaultLatchTimeCommandParameter = parameter as ValueCommandParameter;
            FiniteStateMachineDocument configDocument = documentEditSite.ActiveDocument as FiniteStateMachineDocument;
            if (updateFaultLatchTimeCommandParameter == null || configDocument == null)
            {
                return;
            }

            FiniteStateMachineDefinition configDefinition = configDocument.Definition as FiniteStateMachineDefinition;
            
            // The transaction is opened only when the value actually differs, so confirming an
            // unchanged value adds no undo entry. The (long) unboxing requires Value to hold a
            // long.
            if (configDefinition.FaultLatchTime != (long)updateFaultLatchTimeCommandParameter.Value)
            {
                using (IActiveTransaction transaction = configDefinition.TransactionManager.BeginTransaction("Update Fault Latch Time", TransactionPurpose.Semantic))
                {
                    // The old value is captured before assignment, because the enlisted item needs
                    // both values.
                    long oldFaultLatchTime = configDefinition.FaultLatchTime;
                    configDefinition.FaultLatchTime = (long)updateFaultLatchTimeCommandParameter.Value;
                    // Enlists the property change with the old and new values and a setter that
                    // assigns a given value back. For example, a change from 100 to 250 records
                    // 100 and 250, and the setter can reapply either one.
                    configDefinition.TransactionRecruiter.EnlistPropertyItem(configDefinition, FiniteStateMachineDefinition.FaultLatchTimeProperty,
                        oldFaultLatchTime, configDefinition.FaultLatchTime,
                        (f, _) => { configDefinition.FaultLatchTime = f; }, TransactionHints.Semantic);

                    // Commits only when BeginTransaction returned a transaction.
                    transaction?.Commit();
                }
            }
        }

        // SafetyStateMachineDiagram Commands
        private static bool CanCollapseSignals(ICommandParameter parameter, IEnumerable<IViewModel> selection, ICompositionHost compositionHost, DocumentEditSite documentEditSite)
        {
            // Only the document is checked here; the parameter is used only for its Visible flag.
            FiniteStateMachineDocument document = documentEditSite.ActiveDocument as FiniteStateMachineDocument;
            if (document == null)
            {
                parameter.Visible = false;
                return false;
            }

            // A selected element that is a state machine diagram takes precedence. Otherwise the
            // current editor's root diagram is used.
            IStateMachineDiagram diagram = FindOwnerElement<IStateMachineDiagram>(selection) ?? document.GetStateMachineRootDiagram(documentEditSite.EditControl.EditorInfo);
            if (diagram == null)
            {
                parameter.Visible = false;
                return false;
            }

            // Collapse is offered only while the signals are expanded. CanExpandSignals tests the
            // opposite, so for a given diagram exactly one of the two commands is visible and
            // enabled.
            bool result = !diagram.SignalsCollapsed;
            parameter.Visible = result;
            return result;
        }

        private static bool CanExpandSignals(ICommandParameter parameter, IEnumerable<IViewModel> selection, ICompositionHost compositionHost, DocumentEditSite documentEditSite)
        {
            FiniteStateMachineDocument document = documentEditSite.ActiveDocument as FiniteStateMachineDocument;
            if (document == null)
            {
                parameter.Visible = false;
                return false;
            }

            // Same diagram resolution as CanCollapseSignals, so both commands look at the same
            // diagram.
            IStateMachineDiagram diagram = FindOwnerElement<IStateMachineDiagram>(selection) ?? document.GetStateMachineRootDiagram(documentEditSite.EditControl.EditorInfo);
            if (diagram == null)
            {
                parameter.Visible = false;
                return false;
            }

            // Expand is offered only while the signals are collapsed.
            bool result = diagram.SignalsCollapsed;
            parameter.Visible = result;
            return result;
        }

        private static void ExecuteToggleSignalsCollapsed(ICommandParameter parameter, IEnumerable<IViewModel> selection, ICompositionHost compositionHost, DocumentEditSite documentEditSite)
        {
            // Both CollapseSignalsCommand and ExpandSignalsCommand run this one toggle; their
            // can-execute handlers ensure the toggle goes in the direction shown.
            FiniteStateMachineDocument document = documentEditSite.ActiveDocument as FiniteStateMachineDocument;

            if (document == null)
            {
                return;
            }

            // A diagram passed directly as the parameter wins over the selection, and the
            // selection wins over the editor's root diagram. If all three are null, nothing
            // changes.
            IStateMachineDiagram diagram = parameter as IStateMachineDiagram ??
                FindOwnerElement<IStateMachineDiagram>(selection) ??
                document.GetStateMachineRootDiagram(documentEditSite.EditControl.EditorInfo);

            if (diagram != null)
            {
                // Flips the flag directly; this path opens no transaction of its own.
                diagram.SignalsCollapsed = !diagram.SignalsCollapsed;
            }
        }

        private static void SimpleExecuteToggleCollapsed(object parameter)
        {
            // Takes the first IStateMachineDiagram service that the parameter exposes; when there
            // is none, the toggle does nothing.
            var diagram = parameter.QueryService<IStateMachineDiagram>().FirstOrDefault();
            if (diagram != null)
            {
                // Unlike ExecuteToggleSignalsCollapsed, this path wraps the flip in its own
                // semantic transaction.
                using (var transaction = diagram.TransactionManager.BeginTransaction("Toggle SignalsCollapsed", TransactionPurpose.Semantic))
                {
                    diagram.SignalsCollapsed = !diagram.SignalsCollapsed;
                    transaction?.Commit();
                }
            }
        }

        // SafetyStateMachinePropertyCommands Commands
        private static bool CanExecuteStateAutoStartCommand(ICommandParameter parameter, ICompositionHost host, DocumentEditSite site)
        {
            // Only the document is checked before use. The cast parameter is dereferenced below
            // without a null check of its own.
            CheckableCommandParameter checkableCommandParameter = parameter as CheckableCommandParameter;
            FiniteStateMachineDocument configDocument = site.ActiveDocument as FiniteStateMachineDocument;
            if (configDocument == null)
            {
                parameter.Visible = false;
                return false;
            }
            // Any finite state machine document shows the check box; no root diagram lookup is
            // involved, because AutoStart belongs to the definition.
            parameter.Visible = true;
            FiniteStateMachineDefinition stateMachineDefinition = configDocument.FiniteStateMachineDefinition;
            // Mirrors the definition's AutoStart flag into the check box on every query.
            checkableCommandParameter.IsChecked = stateMachineDefinition.AutoStart;
            return true;
        }

        private static void ExecuteStateMachineAutoStartCommand(ICommandParameter parameter, ICompositionHost host, DocumentEditSite site)
        {
            CheckableCommandParameter checkableCommandParameter = parameter as CheckableCommandParameter;
            FiniteStateMachineDocument configDocument = site.ActiveDocument as FiniteStateMachineDocument;
            if (configDocument == null)
            {
                return;
            }
            // The transaction manager comes from Definition, while the value is written to
            // FiniteStateMachineDefinition on the same document.
            using (IActiveTransaction transaction = configDocument.Definition.TransactionManager.BeginTransaction("Update Auto Start", TransactionPurpose.Semantic))
            {
                FiniteStateMachineDefinition stateMachineDefinition = configDocument.FiniteStateMachineDefinition;
                var checkedState = checkableCommandParameter.IsChecked;
                // A null check state is treated as unchecked, so AutoStart is set to false;
                // otherwise the check box's true or false is stored as is.
                bool isChecked = checkedState.HasValue ? checkedState.GetValueOrDefault() : false;
                stateMachineDefinition.AutoStart = isChecked;

                // Commits only when BeginTransaction returned a transaction.
                transaction?.Commit();
            }
        }

        #endregion Private FSM MenuCommand Methods

        /// <summary>
        /// Returns the model element behind the first selected element view model that is a T, or
        /// null when the selection has no such element. For example, a selection of [state view
        /// model, diagram view model] yields the diagram element when T is IStateMachineDiagram.
        /// </summary>
        private static T FindOwnerElement<T>(IEnumerable<IViewModel> selection) where T : class
        {
            // OfType skips view models that are not element view models. The final "as T" converts
            // the match; FirstOrDefault returns null when nothing matches or the selection is
            // empty.
            return selection.OfType<IElementViewModel>().Select(viewModel => viewModel.Element).FirstOrDefault(element => element is T) as T;
        }
    }
}
