using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Windows.Controls;
using NationalInstruments.Core;
using NationalInstruments.Core.IO;
using NationalInstruments.Shell;
using NationalInstruments.CompactRio.FunctionalSafety.Resources;

namespace NationalInstruments.FunctionalSafetyEditor
{
    /// <summary>
    /// This class allows adding the user preferences for a given product. This 
    /// particular example adds the "About" info which is already present as an option,
    /// but NOT added by default.
    /// </summary>
    [PartMetadata(PropertyNames.ExportIdentifier, ExportIdentifierKey)]
    [Shell.ExportUserPreferences(Weight = 1.0)]
    public class FunctionalSafetyAboutPageProvider : UserPreferencesProvider
    {
        /// <summary>
        /// This key ties the export to the PartMetadata identifier above; changing it breaks that
        /// match.
        /// </summary>
        public const string ExportIdentifierKey = "{55EFBAC0-E9C2-469A-AA4A-6C991B9EE45C}";

        public override string PreferencesPageName
        {
            get { return PlatformFramework.Resources.LocalizedStrings.AboutOptionsControlPage_PreferencesPageName; }
        }

        /// <summary>
        /// Creates the control instance that will be shown on the about options
        /// </summary>
        /// <returns>User control to be shown on options page</returns>
        public override IUserPreferencesPage CreatePage()
        {
            var page = new AboutOptionsControlPage()
            {
                FeatureSet = Host.GetSharedExportedValue<IApplicationFeatureSet>()
            };

            // The compiler library is looked for beside this assembly, so its version can only be
            // shown when both are installed in the same folder.
            var ramlCompilerPath = LongPath.Combine(LongPath.GetDirectoryName(Assembly.GetExecutingAssembly().Location), @"SMEECompiler.dll");

            string customText = string.Empty;

            // When the file is absent the page shows a missing-compiler message instead of
            // throwing on the version lookup.
            if (LongPathFile.Exists(ramlCompilerPath))
            {
                customText = string.Format(CultureInfo.CurrentCulture, LocalizedStrings.AboutBox_CompilerVersion, FileVersionInfo.GetVersionInfo(ramlCompilerPath).FileVersion);
            }
            else
            {
                customText = LocalizedStrings.AboutBox_CompilerMissing;
            }

            page.AboutOptionsControl.CustomText = customText;

            page.AboutOptionsControl.Copyright = LocalizedStrings.AboutBox_CopyrightString;

            return page;
        }
    }
}
