using System;
using NationalInstruments.SourceModel;
using NationalInstruments.CompactRio.FunctionalSafety.Common;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor.View;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel;
using NationalInstruments.Design;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor.ViewModel
{
    /// <summary>
    /// ViewModel for DiagramLabel for Compound State.
    /// </summary>
    public class CompoundStateLabelViewModel : DiagramLabelViewModel
    {
        /// <summary>
        /// Constructor for the Compound State Label ViewModel
        /// </summary>
        /// <param name="viewElement">The view element</param>
        public CompoundStateLabelViewModel(DiagramLabel viewElement) : base(viewElement)
        {
        }

        /// <summary>
        /// Text of the Label
        /// </summary>
        public override string Text
        {
            get { return ((DiagramText)Model).Text; }
            set
            {
                // Setting null throws here. Comparing the trimmed text means "  A " over "A"
                // counts as no change and opens no transaction.
                string strippedText = value.Trim();
                if (Text != strippedText)
                {
                    int isUserName = 0;
                    // Validation sees the text with all spaces removed, but inner spaces are kept
                    // in the stored text: "Run Mode" is checked as "RunMode" and stored as "Run
                    // Mode".
                    int returnCode = NativeMethods.IsValidUserNameUTF16(strippedText.Replace(" ", string.Empty), ref isUserName);
                    // The text is accepted only when the flag is 1 and the return code is 0.
                    // Otherwise it is dropped silently, with no transaction and the model left
                    // unchanged.
                    if (isUserName == 1 && returnCode == 0)
                    {
                        // Uses the compound state's transaction manager, so the label must be
                        // attached to a CompoundState; any other owner throws here.
                        using (var transaction = CompoundState.TransactionManager.BeginTransaction("Set the Label Text"))
                        {
                            ((DiagramText)Model).Text = strippedText;
                            transaction.Commit();
                        }
                    }
                }
                
            }
        }

        /// <summary>
        /// Handler that is called whenever a property changes on the model element
        /// </summary>
        /// <param name="modelElement">Model Element</param>
        /// <param name="propertyName">Property Name</param>
        /// <param name="transactionItem">Transaction Item</param>
        public override void ModelPropertyChanged(Element modelElement, string propertyName, TransactionItem transactionItem)
        {
            base.ModelPropertyChanged(modelElement, propertyName, transactionItem);
            if (propertyName == "Text")
            {
                // Only Text changes are marked semantic; other properties keep the hints set by
                // the base handler.
                transactionItem.Hints |= TransactionHints.Semantic;
            }
        }

        /// <summary>
        /// Determines whether or not the diagram label is deletable. A compound state label cannot be deleted.
        /// </summary>
        public override bool CanDelete => false;

        /// <summary>
        /// Gets a reference to the compound state.
        /// </summary>
        public CompoundState CompoundState => ((DiagramDecoration)Model).AttachedTo as CompoundState;

                
    }
}
