/*
 * Compiles a functional-safety target's DFIR into output files. For a root of the
 * finite-state-machine runtime type, DoDfirCompileAsync finds the ProgramInfoNode, derives JSON,
 * error, binary and report paths from its output location and base name, and reads two boolean
 * build symbols from the build spec. When GenerateCompilerJson is true it serializes the diagram
 * to indented JSON and writes it. When RunSmeeCompiler is also true it passes those paths to the
 * native CompileFromFile, maps the returned status to a compile state and, for some statuses,
 * reflects the error file back onto the DFIR. Each outcome becomes a CompileCacheEntry with empty
 * dependency lists, which BackEndCompileAsyncCore pairs with a fixed signature.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using NationalInstruments.Compiler;
using NationalInstruments.Core;
using NationalInstruments.Core.IO;
using NationalInstruments.Dfir;
using NationalInstruments.CompactRio.FunctionalSafety.Common;
using NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler.Dfir;
using NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler.JSON;
using NationalInstruments.Compiler.SemanticAnalysis;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Compiler.Transforms.ErrorReflection;
using NationalInstruments;
using NationalInstruments.ExecutionFramework;
using NationalInstruments.Linking;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Compiler.Transforms;
using Newtonsoft.Json;
using NationalInstruments.Composition;
using NationalInstruments.SourceModel;
namespace NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler
{
    internal class FunctionalSafetyTargetCompiler : TargetCompiler
    {
        /// <summary>
        /// Created lazily by DefaultSymbols and left empty.
        /// </summary>
        private static SortedList<string, string> _defaultSymbols;
        /// <summary>
        /// Name of the build-spec symbol that enables the native compile step; its value must parse
        /// with bool.Parse or the compile throws.
        /// </summary>
        internal const string RunSmeeCompilerBuildSymbol = "RunSmeeCompiler";
        /// <summary>
        /// Name of the build-spec symbol that enables writing the JSON file; the native compile
        /// step depends on it, because it reads that file.
        /// </summary>
        internal const string GenerateCompilerJsonBuildSymbol = "GenerateCompilerJson";

        public const string Kind = "NationalInstruments.Target.FunctionalSafety";

        /// <summary>
        /// Category string passed with SetDfirMessage when the write or the native call fails.
        /// </summary>
        private const string CompilerMessageCategory = "NationalInstruments.Compiler.SemanticAnalysis.SemanticAnalysisMessageCategories.Compiler";

        public FunctionalSafetyTargetCompiler(ICompositionHost host, IPersistentCache cache, QualifiedName targetQualifiedName)
            : base(host.GetSharedExportedValue<IAnyMocCompiler>(), host.GetSharedExportedValue<ScheduledActivityManager>(), cache, targetQualifiedName)
        {
            // Intentionally empty.
        }

        private static SortedList<string, string> DefaultSymbols
        {
            get
            {
                if (_defaultSymbols == null)
                {
                    _defaultSymbols = new SortedList<string, string>();
                }

                return _defaultSymbols;
            }
        }

        public override bool IsDefaultBuildSpecEager(DfirRootRuntimeType runtimeType)
        {
            return true;
        }

        public override BuildSpec CreateDefaultBuildSpec(ExtendedQualifiedName topLevelSourceModelName, IReadOnlySymbolTable symbolTable)
        {
            // The top-level source model name is used both as the spec's name and as its source,
            // with "ObjFile" as the second argument.
            return new BuildSpec(topLevelSourceModelName, "ObjFile", symbolTable, this, topLevelSourceModelName);
        }

        protected override CompileSignature PredictCompileSignatureCore(DfirRoot targetDfir, CompileSignature previousSignature)
        {
            // No signature is predicted; the signature is produced only by
            // BackEndCompileAsyncCore.
            return null;
        }

        protected override async Task<Tuple<CompileCacheEntry, CompileSignature>> BackEndCompileAsyncCore(SpecAndQName specAndQName, DfirRoot targetDfir, CompileCancellationToken cancellationToken, ProgressToken progressToken, CompileThreadState compileThreadState)
        {
            // The signature is built from the root's name alone, with no parameters and fixed
            // reentrancy, threading, priority and calling-convention settings, so it is the same
            // for every diagram.
            CompileSignature topSignature = new CompileSignature(targetDfir.Name, new List<CompileSignatureParameter>(), Reentrancy.NonPreemptivelyReentrant, true, true, ThreadAffinity.Static, false, true, ExecutionPriority.Normal, System.Runtime.InteropServices.CallingConvention.StdCall);
            return new Tuple<CompileCacheEntry, CompileSignature>(await DoDfirCompileAsync(specAndQName, targetDfir, cancellationToken, progressToken), topSignature);
        }

        private async Task<CompileCacheEntry> DoDfirCompileAsync(SpecAndQName specAndQName, DfirRoot targetDfir, CompileCancellationToken cancellationToken, ProgressToken progressToken)
        {
            // These dependency lists and the package token are never filled, so every returned
            // cache entry carries empty dependencies.
            List<CodeDependency> codeDependencies = new List<CodeDependency>();
            List<SignatureDependencyEntry> signatureDependencies = new List<SignatureDependencyEntry>();
            List<RunnableExistenceDependencyEntry> runnableExistenceDependencies = new List<RunnableExistenceDependencyEntry>();
            List<ExistenceDependency> existenceDependencies = new List<ExistenceDependency>();
            BuiltPackageToken builtPackageToken = new BuiltPackageToken();
            CompileState compState = CompileState.Succeeded;

            // Any other runtime type skips all work and reaches the final return with Succeeded.
            if (targetDfir.RuntimeType == DfirRootRuntimeTypes.FiniteStateMachineType)
            {
                // Only the first ProgramInfoNode found is used; without one there is nothing to
                // name the outputs, so the compile succeeds with no files written.
                ProgramInfoNode programDesc = targetDfir.GetAllNodesIncludingSelf().OfType<ProgramInfoNode>().FirstOrDefault();
                if (programDesc == null)
                {
                    return new CompileCacheEntry(CompileState.Succeeded, codeDependencies, signatureDependencies, runnableExistenceDependencies, existenceDependencies, builtPackageToken, targetDfir.GetSemanticRevisionId());
                }
                string jsonFilePath = StringUtilities.AddPathExtensionIfNeeded(LongPath.Combine(programDesc.CompileOutputLocation, programDesc.CompileOutputBaseName), "*.json");
                string errorFileName = StringUtilities.AddPathExtensionIfNeeded(LongPath.Combine(programDesc.CompileOutputLocation, programDesc.CompileOutputBaseName + "_errors"), "*.json");
                string binaryFileName = StringUtilities.AddPathExtensionIfNeeded(LongPath.Combine(programDesc.CompileOutputLocation, programDesc.CompileOutputBaseName), "*.bin");
                string buildReportFileName = StringUtilities.AddPathExtensionIfNeeded(LongPath.Combine(programDesc.CompileOutputLocation, programDesc.CompileOutputBaseName + "_report"), "*.log");

                // A missing RunSmeeCompiler symbol leaves this false, so the native step is
                // opt-in.
                bool runSmeeCompile = false;
                Symbol runSmeeCompilerBuildSymbol;
                specAndQName.BuildSpec.CompilerSymbols.TryGetSymbol(RunSmeeCompilerBuildSymbol, out runSmeeCompilerBuildSymbol);
                runSmeeCompile = (runSmeeCompilerBuildSymbol != null && bool.Parse(runSmeeCompilerBuildSymbol.Value));

                Symbol generateCompilerJsonFileBuildSymbol;
                specAndQName.BuildSpec.CompilerSymbols.TryGetSymbol(GenerateCompilerJsonBuildSymbol, out generateCompilerJsonFileBuildSymbol);
                // The JSON step is skipped with success when the symbol is missing or false, or
                // when the combined path is empty; the native step cannot run without it.
                if ((generateCompilerJsonFileBuildSymbol == null || !bool.Parse(generateCompilerJsonFileBuildSymbol.Value)) || String.IsNullOrEmpty(jsonFilePath))
                {
                    return new CompileCacheEntry(CompileState.Succeeded, codeDependencies, signatureDependencies, runnableExistenceDependencies, existenceDependencies, builtPackageToken, targetDfir.GetSemanticRevisionId());
                }
                // The builder is created for the program's module type and filled by
                // SerializeAsync; only then is its JsonObject ready to be turned into text.
                JsonBuilder jsonBuilder = new JsonBuilder(programDesc.ModuleType);
                await jsonBuilder.SerializeAsync(targetDfir);
                string jsonData = JsonConvert.SerializeObject(jsonBuilder.JsonObject, Formatting.Indented);
                // Only UnauthorizedAccessException is turned into a read-only-output error and a
                // Failed entry; any other exception from the write propagates to the caller.
                try
                {
                    LongPathFile.WriteAllText(jsonFilePath, jsonData);
                }
                catch (UnauthorizedAccessException)
                {
                    targetDfir.SetDfirMessage(MessageSeverity.Error, CompilerMessageCategory, FiniteStateMachineCommonErrorMessage.OutputFileReadOnly, null);
                    return new CompileCacheEntry(CompileState.Failed, codeDependencies, signatureDependencies, runnableExistenceDependencies, existenceDependencies, builtPackageToken, targetDfir.GetSemanticRevisionId());
                }
                // With JSON generation on but the native step off, the compile ends here with
                // success after writing only the JSON file.
                if (!runSmeeCompile)
                {
                    return new CompileCacheEntry(CompileState.Succeeded, codeDependencies, signatureDependencies, runnableExistenceDependencies, existenceDependencies, builtPackageToken, targetDfir.GetSemanticRevisionId());
                }
                // All three output paths are needed by the native call, so an empty one stops the
                // compile with an internal-error message.
                if (String.IsNullOrEmpty(errorFileName) || String.IsNullOrEmpty(binaryFileName) || String.IsNullOrEmpty(buildReportFileName))
                {
                    targetDfir.SetDfirMessage(NodeUserMessages.SmeeInternalErrorWhenCompiling);
                    return new CompileCacheEntry(CompileState.Failed, codeDependencies, signatureDependencies, runnableExistenceDependencies, existenceDependencies, builtPackageToken, targetDfir.GetSemanticRevisionId());
                }
                int status = 0;
                try
                {
                    // The native call reads the JSON written above and receives the binary, report
                    // and error paths.
                    status = NativeMethods.CompileFromFile(jsonFilePath, binaryFileName, buildReportFileName, errorFileName);
                }
                catch (Exception ex) when (ExceptionHelper.ShouldExceptionBeCaught(ex))
                {
                    targetDfir.SetDfirMessage(MessageSeverity.Error, CompilerMessageCategory, FiniteStateMachineCommonErrorMessage.InternalErrorWhenCompiling, "Error Description", ex.Message);
                    return new CompileCacheEntry(CompileState.Failed, codeDependencies, signatureDependencies, runnableExistenceDependencies, existenceDependencies, builtPackageToken, targetDfir.GetSemanticRevisionId());
                }
                // Set when the error file should be reflected onto the DFIR after the switch.
                bool compilationError = false;
                //Error codes returned by SMEE compiler
                switch (status)
                {
                    case 0:
                        break;
                    // -286 and -289 each set a specific user message and fail without reading the
                    // error file.
                    case -286:
                        targetDfir.SetDfirMessage(NodeUserMessages.SmeeCompileOutOfMemory);
                        compState = CompileState.Failed;
                        break;
                    case -289:
                        targetDfir.SetDfirMessage(NodeUserMessages.SmeeCompileFileWriteFailed);
                        compState = CompileState.Failed;
                        break;
                    // -303 both fails the compile and reflects the error file.
                    case -303:
                        compState = CompileState.Failed;
                        compilationError = true;
                        break;
                    // This status reflects the error file but leaves compState as Succeeded.
                    case 268435458:
                        compilationError = true;
                        break;
                    // Any other status, including unlisted negative values, leaves the compile
                    // succeeded with no message.
                    default:
                        break;
                }

                if (compilationError)
                {
                    // The transform is given the same error file path the native call received and
                    // runs over targetDfir.
                    SmeeCompilerErrorReflectionTransform smeeCompilerErrorReflection = new SmeeCompilerErrorReflectionTransform(errorFileName);
                    await smeeCompilerErrorReflection.ExecuteAsync(targetDfir, cancellationToken);
                }
            }
            // Non-FSM roots and FSM compiles that reach the end of the native step both return
            // here with the state chosen above.
            return new CompileCacheEntry(compState, codeDependencies, signatureDependencies, runnableExistenceDependencies, existenceDependencies, builtPackageToken, targetDfir.GetSemanticRevisionId());
        }

        public override IEnumerable<string> GetReservedPropertyNames()
        {
            // The target reserves no property names.
            return new List<string>();
        }

        public override Task TargetCheckNodeAsync(NationalInstruments.Dfir.Node targetDfirNode)
        {
            // No per-node checks are done for this target; the task is already complete.
            return AsyncHelpers.CompletedTask;
        }

        public override bool IsRecursionSupported()
        {
            // Recursion is not supported on this target.
            return false;
        }

        public override string TargetKind
        {
            get
            {
                return Kind;
            }
        }

        public override bool SupportsErrorTerminalsOnPropertyNode
        {
            get
            {
                return false;
            }
        }

        public override bool SupportsDebugging
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Zero is returned as the largest inferred fixed-size array size.
        /// </summary>
        public override int MaximumInferredFixedSizeArraySize => 0;
    }
}
