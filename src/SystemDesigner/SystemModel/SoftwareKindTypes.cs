using System.ComponentModel.Composition;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;
using NationalInstruments.SystemModel;
using NationalInstruments.SystemModel.Persistence;

namespace NationalInstruments.CompactRio.FunctionalSafety.SystemDesigner.SystemModel
{
    /// <summary>
    /// The target kind
    /// </summary>
    [ExportKind(typeof(FunctionalSafetyTargetKind))]
    public class FunctionalSafetyTargetKind : TargetKind
    {
        /// <summary>
        /// The name of the kind.
        /// </summary>
        public static readonly KindName Name = KindName.Get(SystemModelConstants.TargetProcessName, SystemModelNamespaceSchema.XmlNamespaceName);
    }

    /// <summary>
    /// The functional safety FSM software kind 
    /// </summary>
    [ExportKind(typeof(FunctionalSafetyStateMachineSoftwareKind))]
    public class FunctionalSafetyStateMachineSoftwareKind : SoftwareKind
    {
        /// <summary>
        /// The full name of this kind.
        /// </summary>
        public static readonly KindName Name = KindName.Get(SystemModelConstants.FiniteStateMachineProcessName, SystemModelNamespaceSchema.XmlNamespaceName);
    }
}
