using NationalInstruments.Core;
using NationalInstruments.SourceModel.Envoys;

namespace NationalInstruments.CompactRio.FunctionalSafety.Common.SourceModel
{
    /// <summary>
    /// The items-in-scope rules of a functional safety module target: the plug-in's own items, those
    /// whose model definition type is in its XML namespace, may be created there.
    /// </summary>
    public class AllowSupportForItemsInScopeService : EnvoyService, ICreateItemsInScopeRules
    {
        /// <inheritdoc />
        public bool CanCreateItemInScope(BindingKeyword itemModelDefinitionType, Envoy scope)
        {
            return itemModelDefinitionType != null && itemModelDefinitionType.Namespace == FunctionalSafetyNamespaceSchema.ParsableNamespaceName;
        }
    }
}
