using System.ComponentModel.Composition;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel;
using NationalInstruments.SourceModel.Envoys;
using NationalInstruments.Shell;
using NationalInstruments.CompactRio.FunctionalSafety.Common;
using static NationalInstruments.CompactRio.FunctionalSafety.Resources.LocalizedStrings;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor
{
   /// <summary>
   /// Class containing the DocumentType of the Finite State Machine Document
   /// </summary>
   [ExportDocumentAndFileType(typeof(FiniteStateMachineDocumentType), nameof(FiniteStateMachineDefinition),
       DefaultFileName: "Untitled",
       Namespace: FunctionalSafetyNamespaceSchema.ParsableNamespaceName,
       FileExtension: FileExtension,
       FileDescription: FileDescription,
       Weight: 0.5,
       SmallIconName: @"Resources\NationalInstruments.FunctionalSafetyEditor.FSP.ico",
       CanCreateNew: true,
       DefaultEditor: null,
       OpenActionFormat: "openDocument {0}",
       LargeIconName: "Resources/Editor/NewFSP_16x16.png",
       XLargeIconName: "Resources/Editor/NewFSP_32x32.png",
       XXLargeIconName: "Resources/Editor/NewFSP_16x16.png")]
   [PartMetadata("ExportIdentifier", FiniteStateMachineDocumentType.ExportIdentifierKey)]
   public class FiniteStateMachineDocumentType : SourceFileDocumentType
   {
      /// <summary>
      /// Public property containing the Document Name
      /// </summary>
      public static readonly string DocumentName = FiniteStateMachineDocumentType_DocumentName;
      /// <summary>
      /// Public property containing the default file name
      /// </summary>
      public static readonly string DefaultFileName = FiniteStateMachineDocumentType_DefaultFileName;
      /// <summary>
      /// Public property containing the default type display name
      /// </summary>
      public static readonly string DefaultTypeDisplayName = FiniteStateMachineDocumentType_DisplayName;
      /// <summary>
      /// Public property containing the FSM File extension
      /// </summary>
      public const string FileExtension = ".fsp";
      /// <summary>
      /// Public property containing the FSM File description
      /// </summary>
      public const string FileDescription = "Functional Safety Program";
      /// <summary>
      /// Public property containing the ExportIdentifier
      /// </summary>
      public const string ExportIdentifierKey = "{CB082E15-740F-4133-9FEB-6B65F23ECA3D}";
      /// <summary>
      /// Public property containing the DocumentType Name
      /// </summary>
      public string Name => DocumentName;

      /// <summary>
      /// Overrides a method that will create a document with the given envoy.
      /// </summary>
      /// <param name="envoy">Envoy containing the SourceModel that will initialize the FiniteStateMachineDocument created.</param>
      /// <returns></returns>
      public override Document CreateDocument(Envoy envoy) => Host.CreateInstance<FiniteStateMachineDocument>();
   }
}
