using System.Collections.Generic;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model;
using NationalInstruments.SourceModel;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.AutoCompletion
{
    /// <summary>
    /// This class extends the CompletionProvider base class to perform completion session for the FS plugin
    /// </summary>
    internal class FunctionalSafetyCompletionProviderBase : CompletionProviderBase
    {
        /// <summary>
        /// The list of auto complete items
        /// </summary>
        private List<string> _autoCompletionItems;

        /// <summary>
        /// A flag to determine if the completion session is on
        /// </summary>
        private bool _completionSessionOpened;

        /// <summary>
        /// A list of the diagram variables names
        /// </summary>
        private List<string> _variableNames;

        /// <summary>
        /// The model containing all the information about the configure window for this instance of target device
        /// </summary>
        private FunctionalSafetyConfigurationModel _functionalSafetyConfigurationModel;

        /// <summary>
        /// A read only list of strings containing all the possible completions
        /// </summary>
        public IReadOnlyCollection<string> AutoCompletionItems { get { return _autoCompletionItems; } }

        /// <summary>
        /// Gets a value indicating whether a completion session is open
        /// </summary>
        public bool CompletionSessionOpened { get { return _completionSessionOpened; } }

        /// <summary>
        /// A read only list of the variables in the diagram
        /// </summary>
        public IReadOnlyCollection<string> VariableNames { get { return _variableNames; } }

        /// <summary>
        /// Gets the configuration model of the target device.
        /// </summary>
        public FunctionalSafetyConfigurationModel FunctionalSafetyConfigurationModel
        {
            get { return _functionalSafetyConfigurationModel; }
        }

        /// <summary>
        /// Requests a completion session on the active editor.
        /// </summary>
        /// <param name="view">The <see cref="IEditorView"/> to request the session for.</param>
        /// <param name="canCommitWithoutPopup">A value indicating if the active session item can be committed with no popup.</param>
        /// <returns>
        /// <see langword="true"/> if a session was successfully requested; otherwise, <see langword="false"/>.
        /// </returns>
        public override bool RequestSession(IEditorView view, bool canCommitWithoutPopup)
        {
            // The field is read once into a local so the whole session is filled from one list
            // even if another call replaces the field meanwhile.
            List<string> autoCompletionItems = _autoCompletionItems;
            CompletionSession session = new CompletionSession
            {
                CanCommitWithoutPopup = canCommitWithoutPopup,
                CanFilterUnmatchedItems = true,
            };

            // Specify one (or more) characters to allow, closing out an existing match
            session.AllowedCharacters.Add('.');

            // Fill the session with the commands
            if (autoCompletionItems != null)
            {
                // A null list happens only before the first call that builds the items; the
                // session then stays empty and is not opened.
                FillSessionWithAutoCompletionItems(session, autoCompletionItems);
            }

            // An empty session is never opened, so the open flag stays as it was and false is
            // returned.
            if (session.Items.Count > 0)
            {
                // make sure the caret is visible to resolve issues where the caret
                // may not be completely visible when this session opens
                view.Scroller.ScrollToCaret();

                // Items are sorted here, after filling, so the popup order does not depend on
                // channel or enum order.
                session.SortItems();
                session.Open(view);
                // The flag is set only after a successful open; closing is recorded by the callers
                // through SetCompletionSessionOpened.
                _completionSessionOpened = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Fill the session with the available operators for autocompletion
        /// </summary>
        /// <param name="session">Session to fill with the available autcompletion items</param>
        /// <param name="autoCompletionItems">List of auto completion names</param>
        private void FillSessionWithAutoCompletionItems(ICompletionSession session, List<string> autoCompletionItems)
        {
            // Duplicate names are added as separate items; nothing removes repeats.
            foreach (string item in autoCompletionItems)
            {
                CompletionItem completionItem = new CompletionItem
                {
                    Text = item,
                    AutoCompletePreText = item,
                    ImageSourceProvider = null
                };
                session.Items.Add(completionItem);
            }
        }

        /// <summary>
        /// A function that sets the configuration settings for the target device.
        /// </summary>
        /// <param name="element">
        /// The element given to the plugin to interact with. This is the Functional Safety element.
        /// </param>
        private void GetConfiguration(Element element)
        {
            // The cast assumes the definition is a FiniteStateMachineDefinition; any other
            // definition makes the 'as' yield null and the property access throw.
            FunctionalSafetyConfigurationModel configuration = (element.ElementServices.Definition as SourceModel.FiniteStateMachineDefinition).Configuration;
            NationalInstruments.CompactRio.FunctionalSafety.Common.SafetyModuleType moduleType = configuration.ModuleType;
            // The stored model is replaced only when none is held or the module type differs, so a
            // new configuration object of the same module type keeps the older instance.
            if (_functionalSafetyConfigurationModel == null || _functionalSafetyConfigurationModel.ModuleType != moduleType)
            {
                _functionalSafetyConfigurationModel = configuration;
            }
        }

        /// <summary>
        /// A method that builds a list of names that are case insensitive in the autocomplete.
        /// </summary>
        /// <param name="element">
        /// The element given to the plugin to interact with. This is the Functional Safety element.
        /// </param>
        internal virtual void GetListOfNamesToAutoComplete(Element element)
        {
            GetConfiguration(element);
            // Both lists are rebuilt from scratch on every call, so items added by a previous call
            // through AddToAutoCompletionItems are dropped.
            _autoCompletionItems = new List<string>();
            _variableNames = new List<string>();
            foreach (VariableChannel variableChannel in _functionalSafetyConfigurationModel.VariableChannels)
            {
                _autoCompletionItems.Add(variableChannel.Name);
                _variableNames.Add(variableChannel.Name);
            }
        }

        /// <summary>
        /// A method that adds an item to the list of completions.
        /// </summary>
        /// <param name="itemName">
        /// The string that will be added on to the list on possible completions.
        /// </param>
        internal void AddToAutoCompletionItems(string itemName)
        {
            // This requires GetListOfNamesToAutoComplete to have run first, or the list is still
            // null.
            _autoCompletionItems.Add(itemName);
        }

        /// <summary>
        /// A method that sets the list of completions to a given list.
        /// </summary>
        /// <param name="itemsList">
        /// The list of strings to be use as the possible completions.
        /// </param>
        internal void SetAutoCompletionItems(List<string> itemsList)
        {
            // The given list is stored, not copied, so later additions through
            // AddToAutoCompletionItems change the caller's list too.
            _autoCompletionItems = itemsList;
        }

        /// <summary>
        /// A method that sets the completions session flag.
        /// </summary>
        /// <param name="isOpened">
        /// if true, the completions session is open;
        /// if false, the completion session is closed.
        /// </param>
        internal void SetCompletionSessionOpened(bool isOpened)
        {
            _completionSessionOpened = isOpened;
        }
    }
}
