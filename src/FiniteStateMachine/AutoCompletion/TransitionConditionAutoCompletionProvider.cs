using System;
using System.Globalization;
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
    internal class TransitionConditionAutoCompletionProvider : FunctionalSafetyCompletionProviderBase, IEditorDocumentTextChangeEventSink
    {
        /// <summary>
        /// The current element that is using the auto completer
        /// </summary>
        private Element ElementInternal { get; }

        /// <summary>
        /// A constructor for the TransitionConditionAutoCompletionProvider class.
        /// </summary>
        /// <param name="thisElement">
        /// The element given to the plugin to interact with. This is the Functional Safety element.
        /// </param>
        public TransitionConditionAutoCompletionProvider(Element thisElement)
        {
            ElementInternal = thisElement;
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
            if (e.TextChange.Source != editor.ActiveView)
            {
                return;
            }
            // The text up to the caret is read, across lines, so line breaks are turned into spaces
            // so the backward scan treats them as word gaps.
            string textBeforeCaret = editor.ActiveView.GetReader().Snapshot.Text.Substring(0, editor.Caret.Offset);
            textBeforeCaret = textBeforeCaret.Replace('\r', ' ').Replace('\n', ' ');
            int lengthOfString = textBeforeCaret.Length;
            string partialWordTyped = string.Empty;
            bool isPartialWordOperator = false;
            // The scan walks back from the end to find the word before the one being typed and
            // decide whether it is an operator or is missing.
            for (int i = lengthOfString - 1; i >= -1; i--)
            {
                //this is the case for determining if there is only one character typed in.
                if (i == -1)
                {
                    // A one-character document is the first typed character, so completion is
                    // allowed.
                    if (lengthOfString == 1)
                    {
                        isPartialWordOperator = true;
                    }
                    else
                    {
                        isPartialWordOperator = false;
                        // At the start of the text, a completion is allowed when the preceding
                        // word is a word operator or no earlier word exists.
                        if (FunctionalSafetySyntaxLanguage.WordOperators.Contains(partialWordTyped.ToLower(CultureInfo.CurrentCulture)) || partialWordTyped.Length == 0)
                        {
                            isPartialWordOperator = true;
                        }
                    }
                    break;
                }
                else if (textBeforeCaret[i] == ' ')
                {
                    //this is the case for determining if a character was typed before
                    if (partialWordTyped.Length > 0)
                    {
                        if (FunctionalSafetySyntaxLanguage.WordOperators.Contains(partialWordTyped.ToLower(CultureInfo.CurrentCulture)))
                        {
                            isPartialWordOperator = true;
                        }
                        else
                        {
                            isPartialWordOperator = false;
                        }
                        break;
                    }
                    //this is the case for determining if the character was not typed before, consider only characters that could be word operators
                    else if (partialWordTyped.Length == 0)
                        continue;
                }
                else
                {
                    if (partialWordTyped.Length == 0)
                    {
                        // A character operator right before the word being typed, such as one
                        // reached first while scanning back, allows completion immediately.
                        if (FunctionalSafetySyntaxLanguage.CharacterOperators.Contains(textBeforeCaret[i].ToString(CultureInfo.CurrentCulture)))
                        {
                            isPartialWordOperator = true;
                            break;
                        }
                    }
                    // The last character is the one just typed and is left out of the collected
                    // earlier word.
                    if (i < lengthOfString - 1)
                    {
                        partialWordTyped = textBeforeCaret[i] + partialWordTyped;
                    }
                }
            }
            // Names are rebuilt on every edit and the session flag cleared before any new request.
            GetListOfNamesToAutoComplete(ElementInternal);
            SetCompletionSessionOpened(false);
            if (e.IsTypedWordStart)
            {
                // Completion opens only at a word start that follows an operator or the start of
                // the text, so names are not proposed directly after another name.
                if (isPartialWordOperator)
                {
                    RequestSession(editor.ActiveView, false);
                }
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

            var digitalInputs = FunctionalSafetyConfigurationModel.DigitalInputChannels;
            var digitalOutputs = FunctionalSafetyConfigurationModel.DigitalOutputChannels;

            // Analog channels are offered only for the NI9351 module type.
            if (FunctionalSafetyConfigurationModel.ModuleType == Common.SafetyModuleType.NI9351)
            {
                var analogChannels = FunctionalSafetyConfigurationModel.AnalogChannels;
                foreach (AnalogChannel analogInputChannel in analogChannels)
                {
                    // Analog channels are filtered by comparing the configuration's text and name
                    // with localized strings, unlike the type tests used for digital channels.
                    if (analogInputChannel.ActiveConfiguration.ToString() != Resources.LocalizedStrings.UnusedConfiguration_Unused & analogInputChannel.ActiveConfiguration.Name != Resources.LocalizedStrings.ReservedConfiguration_Reserved)
                    {
                        foreach (string analogInputChannelOperator in FunctionalSafetySyntaxLanguage.AnalogInputChannelOperators)
                        {
                            // Each used analog channel is offered once per analog operator, as the
                            // channel name with that operator appended.
                            AddToAutoCompletionItems(analogInputChannel.Name + analogInputChannelOperator);
                        }
                        AddFaultsToAutoCompletionItems(analogInputChannel);
                        AddWarningsToAutoCompletionItems(analogInputChannel);
                    }
                }
            }

            foreach (DigitalInputChannel digitalInputChannel in digitalInputs)
            {
                if(!(digitalInputChannel.ActiveConfiguration is UnusedConfiguration) & !(digitalInputChannel.ActiveConfiguration is ReservedConfiguration))
                {
                    AddToAutoCompletionItems(digitalInputChannel.Name);
                    AddFaultsToAutoCompletionItems(digitalInputChannel);
                    AddWarningsToAutoCompletionItems(digitalInputChannel);
                }
                
            }
            // Digital outputs contribute only their faults and warnings, not their own names, to
            // conditions.
            foreach (DigitalOutputChannel digitalOutputChannel in digitalOutputs)
            {
                if(!(digitalOutputChannel.ActiveConfiguration is UnusedConfiguration) & !(digitalOutputChannel.ActiveConfiguration is ReservedConfiguration))
                {
                    AddFaultsToAutoCompletionItems(digitalOutputChannel);
                    AddWarningsToAutoCompletionItems(digitalOutputChannel);
                }
            }
        }

        /// <summary>
        /// A method that adds any channel faults to the autocompletion list of possible matches
        /// </summary>
        /// <param name="channel">
        /// The IO channel to check for possible channel faults.
        /// </param>
        private void AddFaultsToAutoCompletionItems(IOChannel channel)
        {
            var faults = channel.ActiveConfiguration.Faults;
            // A configuration with no faults list adds nothing.
            if (faults != null)
            {
                foreach (var fault in faults)
                {
                    // Fail-safe faults are left out of the completions.
                    if (!fault.FailSafe)
                    {
                        AddToAutoCompletionItems(fault.FullFaultName);
                    }
                }
            }
        }

        /// <summary>
        /// A method that adds any channel warnings to the autocompletion list of possible matches
        /// </summary>
        /// <param name="channel">
        /// The IO channel to check for possible channel warnings.
        /// </param>
        private void AddWarningsToAutoCompletionItems(IOChannel channel)
        {
            var warnings = channel.ActiveConfiguration.Warnings;
            if (warnings != null)
            {
                foreach (var warning in warnings)
                {
                    AddToAutoCompletionItems(warning.FullWarningName);
                }
            }
        }
    }
}
