using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using NationalInstruments.Compiler;
using NationalInstruments.Composition;
using NationalInstruments.Core;
using NationalInstruments.Shell;
using NationalInstruments.SourceModel;

using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Compiler;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor.View;

using NationalInstruments.Core.IO;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor
{
   public static class RunCommands
  {
   public static readonly ICommandEx CompileCommand = new NationalInstruments.Controls.Shell.ShellRelayCommand(ExecuteCompileHandler)
   {
    UniqueId = "NI.RunCommands:CompileCommand",
    LabelTitle = NationalInstruments.CompactRio.FunctionalSafety.Resources.LocalizedStrings.CompileCommand_Name,
   };

   public static readonly ICommandEx CompileStatusCommand = new NationalInstruments.Controls.Shell.ShellRelayCommand(null, UpdateCompileStatus)
   {
    UniqueId = "NI.RunCommands:CompileStatusCommand",
    LabelTitle = NationalInstruments.CompactRio.FunctionalSafety.Resources.LocalizedStrings.CompileCommand_Name,
    UIType = "textBox"
   };

  private static readonly string _tempJsonFileName = LocalizationHelpers.NotLocalized("NIFunctionalSafety.json");

/// <summary>
  /// Callback of Safety Compile command to compile the active document
  /// </summary>
  private static async void ExecuteCompileHandler(ICommandParameter parameter, ICompositionHost compositionHost,
      DocumentEditSite documentEditSite)
  {
   FiniteStateMachineDocument document = documentEditSite.ActiveDocument as FiniteStateMachineDocument;
   if (document == null)
   {
    return;
   }

   // Commit any in-progress diagram edit first so the compile sees the current model, not the
   // state before the pending edit.
   FiniteStateMachineDiagramCommands.FinishEditingCommand.Execute(null);

   // Use document storage path to decide the path to save compiled JSON document
   string docStoragePath = document.StoragePath;
   string standaloneFilePath;
   // A document with no file on disk (never saved) writes to a fixed name in the temp folder, so
   // each unsaved compile overwrites the previous one.
   if (!LongPathFile.Exists(docStoragePath))
   {
    // The new document is unsaved, use temp directory for compiled JSON file
    standaloneFilePath = LongPath.GetTempPath();
    standaloneFilePath = LongPath.Combine(standaloneFilePath, _tempJsonFileName);
   }
   else
   {
    // Else generate json file to the same folder, with the same base name
    standaloneFilePath = LongPath.ChangeExtension(docStoragePath, ".json");
   }

   FiniteStateMachineDefinition definition = document.Definition as FiniteStateMachineDefinition;
   // This check runs after the output path is built but before CompileStarted, so an early return
   // leaves the compile status untouched.
   if (definition == null)
   {
    return;
   }

   // Marks the definition as in progress; every path past this point reaches CompileFinished
   // unless an exception is thrown.
   definition.CompileStarted();

   TargetCompiler targetCompiler = definition.GetOwningTrueTargetScope().QueryService<ITargetCompilerServices>().First().Compiler;
   CompilerService compilerService = definition.ReferencingEnvoy.GetCompilerService();
   var compilerInputJsonLocation = LongPath.GetDirectoryName(standaloneFilePath);
   var compilerInputJsonName = LongPath.GetFileNameWithoutExtension(standaloneFilePath);

   // Set the compile output location and base name
   definition.CompileOutputLocation = compilerInputJsonLocation;
   definition.CompileOutputBaseName = compilerInputJsonName;

   // Create and scorch the build spec
   Symbol skipSemanticAnalysisSymbol = new Symbol(SmeeComponentMocPluginPlugin.SkipSemanticAnalysisBuildSymbol, false.ToString(CultureInfo.InvariantCulture)); 
   // The skip symbol is set false and the run symbol true so the build spec both runs the semantic
   // compiler and emits the compiler JSON; the compile result below depends on those errors being
   // produced.
   Symbol runSmeeCompilerSymbol = new Symbol("RunSmeeCompiler", true.ToString(CultureInfo.InvariantCulture));
   Symbol generateCompilerJsonSymbol = new Symbol("GenerateCompilerJson", true.ToString(CultureInfo.InvariantCulture));
   SymbolTable configSymbols = new SymbolTable(new List<Symbol> { skipSemanticAnalysisSymbol, runSmeeCompilerSymbol, generateCompilerJsonSymbol });
   var buildSpec = targetCompiler.CreateDefaultBuildSpec(definition.ReferencingEnvoy.CreateExtendedQualifiedName(), configSymbols);

   SpecAndQName buildSpecAndQName = new SpecAndQName(buildSpec, compilerService.AssociatedEnvoy.CreateExtendedQualifiedName());
   // Scorching discards cached build state so this compile is a full rebuild rather than an
   // incremental one.
   targetCompiler.ScorchBuildSpec(buildSpecAndQName);

   ProgressToken progressToken = new ProgressToken();
   var token = new CompileCancellationToken();
   // The options argument is null and the cancellation token is never cancelled here, so the wait
   // only ends when progress completes.
   compilerService.AsynchronousCompile(buildSpec, null, token, progressToken);
   // Async void handler: an exception after this await is not observed by the caller and leaves
   // the status at in progress.
   await progressToken.WaitAsync(token);

   // Success means no semantic errors anywhere in the hierarchy; warnings alone still count as
   // success and only select the with-warnings status.
   bool compileSucceeded = !compilerService.GatherSemanticErrorsInHierarchy().Any();
   bool hasWarnings = compilerService.GatherSemanticMessagesInHierarchy(m =>
       m.Message.Severity == MessageSeverity.Warning).Any();
   definition.CompileFinished(compileSucceeded, hasWarnings);

   if (compileSucceeded)
   {
    // The build increment flag is cleared only on success, so a failed compile keeps it set.
    definition.ClearBuildIncrementFlag();
   }

   // Command state must be refreshed since the compile ran asynchronously
   CommandExtensions.InvalidateRequerySuggested();
  }

  /// <summary>
  /// Update the safety compile status.
  /// </summary>
  /// <param name="parameter">The text command parameter to set status to</param>
  /// <param name="host">composition host</param>
  /// <param name="site">document edit site to get the active document</param>
  /// <returns>true if the status text was set, otherwise false</returns>
  private static bool UpdateCompileStatus(ICommandParameter parameter, ICompositionHost host, DocumentEditSite site)
  {
   TextCommandParameter textParameter = parameter as TextCommandParameter;
   FiniteStateMachineDocument fsmDoc = site.ActiveDocument as FiniteStateMachineDocument;
   SafetyCompileStatus? safetyCompileStatus = fsmDoc?.FiniteStateMachineDefinition.CompileStatus;

   // Returning false disables the status box when the active document is not a state machine or
   // the status is unknown.
   if (textParameter == null || fsmDoc == null || !safetyCompileStatus.HasValue)
   {
    return false;
   }

   textParameter.Text = GetCompileStatusString(safetyCompileStatus.Value);

   return true;
  }

  /// <summary>
  /// Return the appropriate compile status string based on the input safety compile status returned
  /// from the finite state machine definition.
  /// </summary>
  /// <param name="status">compile status of the document source model.</param>
  /// <returns>status to set as the UI for the command</returns>
  private static string GetCompileStatusString(SafetyCompileStatus status)
  {
   switch (status)
   {
    case SafetyCompileStatus.CompileNotStarted:
     // An empty string leaves the status box blank before the first compile.
     return string.Empty;
    case SafetyCompileStatus.CompileInProgress:
     return NationalInstruments.CompactRio.FunctionalSafety.Resources.LocalizedStrings.CompileStatus_InProgress;
    case SafetyCompileStatus.CompileFailed:
     return NationalInstruments.CompactRio.FunctionalSafety.Resources.LocalizedStrings.CompileStatus_Failed;
    case SafetyCompileStatus.CompileSucceeded:
     return NationalInstruments.CompactRio.FunctionalSafety.Resources.LocalizedStrings.CompileStatus_Succeeded;
    case SafetyCompileStatus.CompileSucceededWithWarnings:
     return NationalInstruments.CompactRio.FunctionalSafety.Resources.LocalizedStrings.CompileStatus_SucceededWithWarnings;
    default:
      return string.Empty;
   }
  }
}
}
