/*
 * Defines the guard text of a transition as a wire comment whose text is edited through its own
 * syntax language. The XML parser builds it through Create, which calls Init. When parsing, Init
 * registers a post-parse fixup that copies the attached wire's visibility onto the condition, so a
 * parsed guard shows or hides with its wire.
 */
using System.Xml.Linq;
using ActiproSoftware.Text.Implementation;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.FunctionalSafetySyntaxLanguages;
using NationalInstruments.DynamicProperties;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Editing;
using NationalInstruments.SourceModel.Persistence;
using NationalInstruments.Search;
using NationalInstruments.CompactRio.FunctionalSafety.Common;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel
{
    /// <summary>
    /// Represents a transition guard.
    /// </summary>
    [ExposePropertySymbolServiceFactories(typeof(TransitionCondition), typeof(SearchableSymbolService))]
    public sealed class TransitionCondition : WireComment
    {
        private const string ElementName = "TransitionCondition";

        private TransitionCondition()
        {
            // The language is created once and given this condition, and the get-only Language
            // property exposes it for the condition's whole lifetime.
            this.Language = new FunctionalSafetySyntaxLanguage(this);
        }

        /// <summary>
        /// Gets the language used in this comment.
        /// </summary>
        public SyntaxLanguage Language { get; }

        /// <summary>
        /// Creates a transition guard.
        /// </summary>
        /// <param name="elementCreateInfo">Creation information (such as from
        /// parsing <see cref="IElementCreateInfo.Element"/>).</param>
        /// <returns>The transition guard.</returns>
        [XmlParserFactoryMethod(ElementName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName)]
        public static TransitionCondition Create(IElementCreateInfo elementCreateInfo)
        {
            TransitionCondition condition = new TransitionCondition();
            condition.Init(elementCreateInfo);
            return condition;
        }

        /// <inheritdoc />
        public override XName XmlElementName => XName.Get(ElementName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName);

        /// <inheritdoc />
        protected override TransactionHints TextTransactionHint => TransactionHints.Semantic;

        /// <inheritdoc />
        protected override void Init(IElementCreateInfo info)
        {
            base.Init(info);

            // Only parsed conditions get the fixup; conditions created any other way keep their
            // visibility as it is.
            if (info.ForParse)
            {
                // Declares that the wire comment fixup runs after IdReferenceFixup, so references
                // resolved by that fixup, such as AttachedTo, are in place when FixupWireComment
                // reads them.
                info.FixupRegistrar.AddPostParseFixupOrder("IdReferenceFixup", WireCommentPostParseFixupName);
                info.FixupRegistrar.RegisterPostParseFixup(this, FixupWireComment, WireCommentPostParseFixupName);
            }
        }

        /// <summary>
        /// Matches the visibility of the condition to the wire it is attached to.
        /// </summary>
        private static void FixupWireComment(Element element, IElementServices services)
        {
            var condition = (TransitionCondition)element;
            // If the condition is not attached, or is attached to something other than a wire, its
            // parsed visibility stays unchanged.
            var wire = condition.AttachedTo as Wire;
            if (wire != null)
            {
                condition.Visible = wire.Visible;
            }
        }
    }
}
