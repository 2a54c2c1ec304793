using System;
using System.Collections.Generic;
using System.Linq;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.FunctionalSafetySyntaxLanguages;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model;
using NationalInstruments.SourceModel;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.AutoCompletion
{
    /// <summary>
    /// This class extends the FunctionalSafetyCompletionProviderBase class to perform completion session for the FS plugin
    /// </summary>
    internal class StateAutoCompletionProvider : FunctionalSafetyCompletionProviderBase, IEditorDocumentTextChangeEventSink
    {
        /// <summary>
        /// List of LED names
        /// </summary>
        private List<string> _ledNames;

        /// <summary>
        /// List of output names
        /// </summary>
        private List<string> _outputNames;

        /// <summary>
        /// List of possible assignments for assigning values for variables
        /// </summary>
        private List<string> _variableAssignments;

        /// <summary>
        /// List of possible assignments for assigning values for outputs
        /// </summary>
        private List<string> _outputAssignments;

        /// <summary>
        /// List of possible assignments for assigning values for LED's
        /// </summary>
        private List<string> _ledAssignments;

        //this is an empty list to indicate there are no possible items to autocomplete
        private List<string> _noItemsList = new List<string>();

        /// <summary>
        /// The current element that is using the auto completer
        /// </summary>
        private Element ElementInternal { get; }

        /// <summary>
        /// A constructor for the StateAutoCompletionProvider class.
        /// </summary>
        /// <param name="element">
        /// The element given to the plugin to interact with. This is the Functional Safety element.
        /// </param>
        public StateAutoCompletionProvider(Element element)
        {
            // The element is kept so the name lists can be rebuilt from the current configuration
            // on each text change.
            ElementInternal = element;
            // The assignment lists come from enum names and are built once here; the channel name
            // lists are rebuilt per edit.
            GenerateTheAutoCompleteOutputListPossibilities();
        }

        /// <summary>
        /// This method is triggered when the text within the text box changes
        /// </summary>
        /// <param name="editor">The editor containing this sink.</param>
        /// <param name="e">
        /// A <see cref="EditorSnapshotChangedEventArgs"/> containing event data.
        /// </param>
        public void NotifyDocumentTextChanged(SyntaxEditor editor, EditorSnapshotChangedEventArgs e)
        {

            // Changes not made through the active view, such as programmatic edits, are ignored so
            // they never open a popup.
            if (e.TextChange.Source != editor.ActiveView)
            {
                return;
            }

            string stringCurrentLine = editor.ActiveView.GetReader().SnapshotLine.Text;
            // Names are refreshed before matching so channels renamed or reconfigured since the
            // last edit are recognised.
            GetListOfNamesToAutoComplete(ElementInternal);

            if (stringCurrentLine.Contains('='))
            {
                // After removing '=' and whitespace, a line "Out1 = H" becomes "Out1H"; dropping its
                // last character, the one just typed, gives "Out1".
                string signalName = stringCurrentLine.Replace("=", string.Empty);
                signalName = StringUtilities.RemoveAllWhiteSpace(signalName);
                if (signalName.Length > 0)
                {
                    signalName = signalName.Substring(0, signalName.Length - 1);
                }
                // LED names are checked first, so a name in both lists gets the LED assignments.
                if (_ledNames.Contains(signalName))
                {
                    // After SetAutoCompletionItems, the stored list is the shared assignment list
                    // itself, so any later additions would change it.
                    SetAutoCompletionItems(_ledAssignments);
                }
                else if (VariableNames.Contains(signalName))
                {
                    SetAutoCompletionItems(_variableAssignments);
                }
                else if (_outputNames.Contains(signalName))
                {
                    SetAutoCompletionItems(_outputAssignments);
                }
                else
                {
                    // An unknown left-hand side gets the empty list, so RequestSession finds no
                    // items and opens nothing.
                    SetAutoCompletionItems(_noItemsList);
                }
            }
            // A line without '=' keeps the channel and variable names from the rebuild above as
            // candidates.
            if (e.IsTypedWordStart)
            {
                RequestSession(editor.ActiveView, false);
            }
            else
            {
                // Any edit that does not start a word marks the session as closed.
                SetCompletionSessionOpened(false);
            }
        }

        /// <summary>
        /// This method is triggered when the text within the text box is about to change
        /// </summary>
        /// <param name="editor">The editor containing this sink.</param>
        /// <param name="e">
        /// A <see cref="EditorSnapshotChangingEventArgs"/> containing event data.
        /// </param>
        public void NotifyDocumentTextChanging(SyntaxEditor editor, EditorSnapshotChangingEventArgs e)
        {
        }

        /// <summary>
        /// A method that builds a list of names that are case insensitive in the autocomplete.
        /// </summary>
        /// <param name="element">
        /// The element given to the plugin to interact with. This is the Functional Safety element.
        /// </param>
        internal override void GetListOfNamesToAutoComplete(Element element)
        {
            base.GetListOfNamesToAutoComplete(element);

            var digitalOutputs = FunctionalSafetyConfigurationModel.DigitalOutputChannels;
            _ledNames = new List<string>();
            _outputNames = new List<string>();
            foreach (DigitalOutputChannel digitalOutputChannel in digitalOutputs)
            {
                // A user LED output is listed only as an LED, never also as an ordinary output.
                if (digitalOutputChannel.ActiveConfiguration is UserLEDConfiguration)
                {
                    AddToAutoCompletionItems(digitalOutputChannel.Name);
                    _ledNames.Add(digitalOutputChannel.Name);
                }
                else if (!(digitalOutputChannel.ActiveConfiguration is UnusedConfiguration) & !(digitalOutputChannel.ActiveConfiguration is ReservedConfiguration))
                {
                    AddToAutoCompletionItems(digitalOutputChannel.Name);
                    _outputNames.Add(digitalOutputChannel.Name);
                }
            }
        }

        /// <summary>
        /// Generates all the possible assignment and states that may be used in the auto complete pop up
        /// </summary>
        private void GenerateTheAutoCompleteOutputListPossibilities()
        {
            _variableAssignments = new List<string>();
            _outputAssignments = new List<string>();
            _ledAssignments = new List<string>();
            
            foreach (string valueName in Enum.GetNames(typeof(VariableChannel.VariableDefaultValue)))
            {
                _variableAssignments.Add(valueName);
            }
            foreach (string valueName in Enum.GetNames(typeof(DigitalOutputChannel.DigitalOutputDefaultValue)))
            {
                _outputAssignments.Add(valueName);
            }
            foreach (string valueName in Enum.GetNames(typeof(DigitalOutputChannel.DigitalOutputDefaultValue)))
            {
                // LEDs are offered every output default value except Passthrough.
                if (!DigitalOutputChannel.DigitalOutputDefaultValue.Passthrough.ToString().Equals(valueName))
                {
                    _ledAssignments.Add(valueName);
                }
            }
        }
    }
}
