/*
 * Builds the configuration table toolbar: a spacer, the add and remove variable buttons, a spacer,
 * and a help button. The three commands are static, so every toolbar instance shares them. Their
 * handlers reach the table through the SctCommandParameter they are given. Adding a variable is
 * allowed only while the active document's variable count is below its module's limit. Removing
 * one is allowed only while rows in the Variable group are selected.
 */
using System;
using System.Linq;
using System.Diagnostics.CodeAnalysis;

using NationalInstruments.ContextualHelp;
using NationalInstruments.Shell;
using NationalInstruments.Composition;
using NationalInstruments.Controls.Shell;
using NationalInstruments.Core;
using NationalInstruments.Controls.Tables.ViewModel;
using NationalInstruments.CompactRio.FunctionalSafety.Common;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model;
using NationalInstruments.CompactRio.FunctionalSafety.Resources;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.ViewModel
{
    /// <summary>
    /// The tool bar view model of Functional safety SCT
    /// </summary>
    internal class ToolBarViewModel : SctToolBarViewModel
    {
        //Adds a variable to the configuration
        public static readonly ICommandEx AddVariableCommand = new ShellRelayCommand(HandleAddVariable, CanAddVariable)
        {
            UniqueId = "FunctionalSafety.AddVariable",
            LabelTitle = LocalizedStrings.AddVariableCommand_Name,
            UIType = "button",
        };

        //Removes a variable from the configuration
        public static readonly ICommandEx RemoveVariableCommand = new ShellRelayCommand(HandleRemoveVariable, CanRemoveVariable)
        {
            UniqueId = "FunctionalSafety.RemoveVariable",
            LabelTitle = LocalizedStrings.RemoveVariableCommand_Name,
            UIType = "button",
        };

        // Invokes the link to our help page.
        public static readonly ICommandEx HelpCommand = new ShellRelayCommand(HandleHelp)
        {
            UniqueId = "FunctionalSafety.Help",
            LabelTitle = LocalizedStrings.HelpHyperlinkTitle,
            UIType = "button",
        };

        /// <summary>
        /// Tool Bar View Model Constructor
        /// </summary>
        /// <param name="tableViewModel">I/O Configuration table view model</param>
        public ToolBarViewModel(TableViewModel tableViewModel) : base(tableViewModel)
        {
            // The `as` cast gives null for any other table view model type, and UpdateCommands
            // then adds no buttons.
            _tableViewModel = tableViewModel as ConfigurationTableViewModel;
        }

        /// <summary>
        /// Null when the table is not a ConfigurationTableViewModel; UpdateCommands checks this to
        /// decide whether to build the toolbar.
        /// </summary>
        private ConfigurationTableViewModel _tableViewModel;

        /// <summary>
        /// Update commands on tool bar
        /// </summary>
        protected override void UpdateCommands()
        {
            if (_tableViewModel == null)
            {
                return;
            }
            // The spacers split the toolbar into variable editing and help.
            Items.Add(CreateSpacer());
            Items.Add(CreateTextShellButton(AddVariableCommand));
            Items.Add(CreateTextShellButton(RemoveVariableCommand));
            Items.Add(CreateSpacer());
            Items.Add(CreateTextShellButton(HelpCommand));
        }

        #region 'Add' Menu Command

        /// <summary>
        /// A parameter that is not an SctCommandParameter is ignored. The cast to
        /// ConfigurationTableViewModel throws if the table is of another type.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private static void HandleAddVariable(ICommandParameter parameter,
            ICompositionHost host, DocumentEditSite site)
        {
            var sctParameter = parameter as SctCommandParameter;
            if (sctParameter != null)
            {
                ((ConfigurationTableViewModel)sctParameter.TableViewModel).AddVariable();
            }
        }

        /// <summary>
        /// Availability comes from the active document, not from the parameter. For example, if the
        /// module allows 4 variables and the configuration already has 4 VariableChannel entries, 4
        /// &lt; 4 is false and the button is disabled.
        /// </summary>
        private static bool CanAddVariable(ICommandParameter parameter, ICompositionHost host, DocumentEditSite site)
        {
            // When the active document is not a finite state machine document, adding is disabled.
            var document = site.ActiveDocument as FiniteStateMachineDocument;
            if (document == null)
            {
                return false;
            }

            var configuration = document.FiniteStateMachineDefinition.Configuration;
            var existingVariableCount = configuration.Channels.OfType<VariableChannel>().Count();
            // The limit is looked up by the configuration's module type in the ModuleCapabilities
            // table.
            var maximumVariables = ModuleCapabilities.Modules[configuration.ModuleType].NumberOfVariables;
            return existingVariableCount < maximumVariables;
        }

        #endregion       

        #region 'Remove' Variable Menu Command

        /// <summary>
        /// Removes the rows selected in the Variable group. It does nothing when the parameter is
        /// not an SctCommandParameter.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private static void HandleRemoveVariable(ICommandParameter parameter,
            ICompositionHost host, DocumentEditSite site)
        {
            var sctParameter = parameter as SctCommandParameter;
            if (sctParameter != null)
            {
                ((ConfigurationTableViewModel)sctParameter.TableViewModel).RemoveVariable();
            }
        }

        private static bool CanRemoveVariable(ICommandParameter parameter, ICompositionHost host, DocumentEditSite site)
        {
            var sctParameter = parameter as SctCommandParameter;
            // The null-conditional operator keeps a missing parameter from throwing here; the
            // check below then returns false.
            var configurationTableViewModel = sctParameter?.TableViewModel as ConfigurationTableViewModel;

            if (sctParameter == null || configurationTableViewModel == null)
            {
                return false;
            }

            // True only when one or more rows are selected in the Variable group, and false when
            // that group does not exist.
            return configurationTableViewModel.CanRemoveVariable();
        }

        #endregion
        #region 'Help' Command

        /// <summary>
        /// Hyperlink handler: Jumps to help topic for this document.
        /// </summary>
        [ExcludeFromCodeCoverage]
        static void HandleHelp(ICommandParameter parameter, ICompositionHost host, DocumentEditSite site)
        {
            // Opens the I/O configuration help topic through the shared help helper, passing the
            // composition host.
            HelpCommonHelpers.InvokeNIHelpLink(host, "nihelp://namespace=*installed*&version=*installed*&module=safety-manual&topic=io-configuration".NotLocalized());
        }
        #endregion
    }
}
