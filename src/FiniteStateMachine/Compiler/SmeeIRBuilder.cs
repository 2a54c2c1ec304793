/*
 * Supplies SMEE-specific steps to the shared ComponentIRBuilder. Each DFIR root is wrapped in a
 * new SmeeRoot, and that root's runtime type is then stamped with
 * DfirRootRuntimeTypes.SmeeComponentType.
 */
using NationalInstruments.MocCommon.Components.Compiler;
using NationalInstruments.CompactRio.FunctionalSafety.Common;
using NationalInstruments.Dfir;
using NationalInstruments.Dfir.Component;
using NationalInstruments.Linking;
using System.Xml.Linq;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Compiler
{
    internal class SmeeIRBuilder : ComponentIRBuilder
    {
        protected override ComponentRoot CreateComponentRoot(DfirRoot dfirRoot, XName targetedPlatform) => SmeeRoot.Create(dfirRoot, targetedPlatform);

        protected override void UpdateComponentRoot(ComponentRoot componentRoot) => componentRoot.DfirRoot.RuntimeType = DfirRootRuntimeTypes.SmeeComponentType;

        public override DfirRootRuntimeType RuntimeType => SmeeComponentMocPluginPlugin.SmeeRuntimeType;
    }
}
