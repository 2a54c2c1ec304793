using System.ComponentModel.Composition;
using NationalInstruments.Core;
using NationalInstruments.SourceModel;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel;
using NationalInstruments.CompactRio.FunctionalSafety.Resources;
using NationalInstruments.SystemModel;

namespace NationalInstruments.CompactRio.FunctionalSafety.SystemDesigner.SystemModel
{
    /// <summary>
    /// Provides catalog items to the system model.
    /// </summary>
    [CatalogBuilder(SystemModelNamespaceSchema.XmlNamespaceName)]
    public class CatalogBuilder : ICatalogBuilder
    {
        /// <summary>
        /// Gets the xml namespace of the item this catalog builder builds.
        /// </summary>
        public System.Xml.Linq.XNamespace XmlNamespace
        {
            get { return SystemModelNamespaceSchema.XmlNamespace; }
        }

        /// <summary>
        /// Called when the system model is being built and it is time to get metadata and construct catalog items.
        /// </summary>
        /// <param name="helper">The helper used to register callbacks.</param>
        public void RegisterCallbacksAndMetadata(IRegisterCallbacksAndMetadataHelper helper)
        { 
            // The software kind, the document type and the default file name are registered
            // together so catalog items open Machine.fsp as a state machine definition.
            var commonFunctionalSafetySoftwareMetadata = new SoftwareMetadataBuilder(FiniteStateMachineDefinition.TypeIdentifier,
                                                                                FunctionalSafetyStateMachineSoftwareKind.Name, 
                                                                                SystemModelConstants.DefaultFileName,
                                                                                true);
            // The local name is the key that links the metadata to the build callback, so both
            // calls must use the same string.
            var nameString = FunctionalSafetyStateMachineSoftwareKind.Name.LocalName;

            helper.AddMetadata(nameString, commonFunctionalSafetySoftwareMetadata);
            // The callback runs later, when the catalog items are constructed, not during this
            // registration.
            helper.RegisterBuildItemCallback(nameString, BuildFunctionalSafetyUserProgramCatalogItem);
        }

        private void BuildFunctionalSafetyUserProgramCatalogItem(ICatalogBuilderHelper helper) 
        {
            var itemName = FunctionalSafetyStateMachineSoftwareKind.Name.LocalName;
            var catalogItem = helper.CreateCatalogItem(itemName);
            // The root process is named after the catalog item, and its document type is set to
            // the same definition type used in the metadata.
            var rootProcess = helper.CreateRootProcess<FunctionalSafetyStateMachineSoftwareKind>(catalogItem, catalogItem.Name);
            helper.SetValue(rootProcess, NationalInstruments.SystemModel.Symbols.DocumentType, FiniteStateMachineDefinition.TypeIdentifier);
        }
    }

    /// <summary>
    /// Constant values for the project creation system model.
    /// </summary>
    public static class SystemModelConstants
    {
        /// <summary>
        /// The name of the Functional Safety Finite State Machine Process.
        /// </summary>
        public static readonly string FiniteStateMachineProcessName = LocalizationHelpers.NotLocalized("Process.FunctionalSafetyFiniteStateMachine");

        /// <summary>
        /// The name of the Functional Safety Target Process.
        /// </summary>
        public static readonly string TargetProcessName = LocalizationHelpers.NotLocalized("Process.FunctionalSafetyTarget");

        /// <summary>
        /// The default filename where the FunctionalSafety user program exists on the local file system.
        /// </summary>
        /// <remarks>
        /// This is the address of the main fsp file
        /// </remarks>
        public static readonly string DefaultFileName = LocalizationHelpers.TodoLocalize("Machine.fsp");
    }

    /// <summary>
    /// The Catalog Constants for the catalog builder items.
    /// </summary>
    public static class CatalogConstants
    {
        /// <summary>
        /// The catalog builder canonical name of the platform.
        /// </summary>
        public const string FunctionalSafetyPlatform = @"FunctionalSafetyPlatform";

        /// <summary>
        /// A string building the Functional Safety FSM process name catalog user-assigned name.
        /// </summary>
        public static readonly System.Xml.Linq.XName FiniteStateMachineCatalogName = System.Xml.Linq.XName.Get(SystemModelConstants.FiniteStateMachineProcessName, SystemModelNamespaceSchema.XmlNamespace.NamespaceName);

        /// <summary>
        /// A string building the Functional Safety object name xelement.
        /// </summary>
        public static readonly System.Xml.Linq.XName FunctionalSafetyPlatformXName = System.Xml.Linq.XName.Get(FunctionalSafetyPlatform, SystemModelNamespaceSchema.XmlNamespace.NamespaceName);
    }
}
