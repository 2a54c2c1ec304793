using System;
using NationalInstruments.Core;
using NationalInstruments.Shell;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor.View
{
    /// <summary>
    /// This <see cref="PresentationResourceProvider"/> enables you to create an implicit style for a given type. Use this class to customize the appearance, 
    /// behavior or iteraction of your view.
    /// </summary>
    [ExportProvidePresentationResources(StateMachineRootDiagramControl.StateMachineRootDiagramControlIdentifier)]
    public class FiniteStateMachineTemplatesProvider : PresentationResourceProvider
    {
        /// <summary>
        /// Identifies the name of the ResourceProvider being created. 
        /// </summary>
        private static readonly string ResourceName = LocalizationHelpers.NotLocalized("FiniteStateMachine/Editor/View/ControlTemplates.xaml");

        /// <summary>
        /// This fixed identifier is passed with ResourceName to the base provider. The export key
        /// limits these templates to editors that carry the control identifier keyword.
        /// </summary>
        private static readonly Guid _guid = new Guid("{29F80FB2-046C-4E35-82B9-C679C99E09E4}");

        /// <summary>
        /// Creates a FiniteStateMachineTemplatesProvider.
        /// </summary>
        public FiniteStateMachineTemplatesProvider() : base(ResourceName, _guid)
        {
        }
    }
}
