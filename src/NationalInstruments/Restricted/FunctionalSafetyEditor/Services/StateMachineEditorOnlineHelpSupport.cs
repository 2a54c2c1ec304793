/*
 * Supplies online help details for the state machine editor. The locator names the safety manual
 * module and editor topic. The version is reported as latest, under a fixed namespace.
 */
using NationalInstruments.ContextualHelp;
using NationalInstruments.Core;

namespace NationalInstruments.Restricted.FunctionalSafetyEditor.Services
{
    [ExportOnlineHelpSupport(0.5)]
    public class StateMachineEditorOnlineHelpSupport : IOnlineHelpSupport
    {
        public string OnlineHelpLocatorUrl()
        {
            return LocalizationHelpers.NotLocalized("nihelp://namespace=*installed*&version=*installed*&module=safety-manual&topic=safety-editor");
        }

        public string OnlineHelpVersion => "latest";

        public string OnlineHelpNamespace => "c-series-functional-safety-module";
    }
}
