/*
 * Describes the state machine root diagram editor to the shell. It supplies the localized editor
 * name, the palette key, the 32 and 16 pixel icons, the clipboard format and the keywords used to
 * find the editor's presentation resources.
 */
using System.Collections.Generic;
using NationalInstruments.Core;
using NationalInstruments.Shell;
using NationalInstruments.SourceModel;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor.View
{
    internal class FiniteStateMachineRootDiagramControlInfo : DocumentEditControlInfo<StateMachineRootDiagramControl>
    {
        public FiniteStateMachineRootDiagramControlInfo(string uniqueId, FiniteStateMachineDocument document, RootDiagram diagram) :
            base(uniqueId, document, diagram, Resources.LocalizedStrings.StateMachineEditorName, "SsmPalette", "Resources/Editor/NewFSP_32x32.png",
                "Resources/Editor/NewFSP_16x16.png")
        {
            // Takes the clipboard format from the state machine definition type, so this editor's
            // copy and paste use that format.
            ClipboardDataFormat = SourceModel.FiniteStateMachineDefinition.ClipboardDataFormat;
        }

        public override IEnumerable<BindingKeyword> BindingKeywords
        {
            get
            {
                // The first keyword matches the key under which this editor's control templates
                // are exported, and the second keeps the generic document edit control resources.
                yield return StateMachineRootDiagramControl.StateMachineRootDiagramControlIdentifier;
                yield return "NationalInstruments.Shell.DocumentEditControl";
            }
        }
    }
}
