using System;
using NationalInstruments.Core;
using NationalInstruments.Shell;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor.View.AutoComplete
{
    /// <summary>
    /// Allows the auto complete styles to be exposed.
    /// </summary>
    [ExportProvidePresentationResources("StudioWindow")]
    public sealed class FunctionalSafetyAutoCompletePresentationRegistration : PresentationResourceProvider
    {
        /// <summary>
        /// These styles are exported for "StudioWindow" rather than for the editor identifier. This
        /// fixed identifier is passed to the base provider together with the styles path.
        /// </summary>
        private static readonly Guid _resourceId = new Guid("{F91D8083-962B-481D-8DB8-8C82B238F524}");

        /// <summary>
        /// Creates an instance of the Functional Safety Presentation Registration class.
        /// </summary>
        public FunctionalSafetyAutoCompletePresentationRegistration() : base(null, _resourceId, @"FiniteStateMachine/Editor/View/AutoComplete/AutoCompleteStyles.xaml")
        {
        }
    }
}
