/*
 * Describes the SMEE subtype to the component system. Its display name comes from localized
 * resources, and exactly one instance may be top level. It can never be exported, and for every
 * binding keyword it may be top level and always included.
 */
using NationalInstruments.CompactRio.FunctionalSafety.Resources;
using NationalInstruments.Core;
using NationalInstruments.Dfir.Component;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Compiler
{
    /// <summary>
    /// Semantic properties for the state machine component.
    /// </summary>
    public sealed class SmeeComponentSubtypeSemanticProperties : ComponentSubtypeSemanticPropertiesBase
    {
        public override string ComponentSubtypeDisplayName => LocalizedStrings.SmeeComponentSubtype_FunctionalSafety;
        public override ComponentCardinality TopLevelCardinality => ComponentCardinality.One;
        /// <summary>
        /// The None export cardinality agrees with CanBeExported returning false for every keyword.
        /// </summary>
        public override ComponentCardinality ExportCardinality => ComponentCardinality.None;

        /// <inheritdoc />
        public override bool CanBeExported(BindingKeyword modelDefinitionType) => false;
        /// <inheritdoc />
        public override bool CanBeTopLevel(BindingKeyword modelDefinitionType) => true;
        /// <inheritdoc />
        public override bool CanBeAlwaysIncluded(BindingKeyword modelDefinitionType) => true;
    }
}
