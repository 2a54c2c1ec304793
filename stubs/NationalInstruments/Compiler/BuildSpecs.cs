// Stand-in for the host framework (NationalInstruments.Compiler): build specs, symbols, tokens and compile results.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NationalInstruments.Dfir;
using NationalInstruments.Linking;

namespace NationalInstruments.Compiler
{
    /// <summary>A named build setting; the value is text ("True", "False", ...).</summary>
    public class Symbol
    {
        public Symbol(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public string Value { get; }
    }

    public interface IReadOnlySymbolTable
    {
        bool TryGetSymbol(string name, out Symbol symbol);
    }

    public class SymbolTable : IReadOnlySymbolTable
    {
        private readonly List<Symbol> _symbols;

        public SymbolTable(IEnumerable<Symbol> symbols)
        {
            _symbols = symbols?.ToList() ?? new List<Symbol>();
        }

        /// <summary>Finds the last symbol of that name (a later definition wins).</summary>
        public bool TryGetSymbol(string name, out Symbol symbol)
        {
            symbol = _symbols.LastOrDefault(s => s.Name == name);
            return symbol != null;
        }
    }

    /// <summary>What to build, with which symbols, by which target compiler.</summary>
    public class BuildSpec
    {
        public BuildSpec(ExtendedQualifiedName topLevelSourceModelName, string kind, IReadOnlySymbolTable compilerSymbols, TargetCompiler targetCompiler, ExtendedQualifiedName name)
        {
            TopLevelSourceModelName = topLevelSourceModelName;
            Kind = kind;
            CompilerSymbols = compilerSymbols ?? new SymbolTable(null);
            TargetCompiler = targetCompiler;
            Name = name;
        }

        public ExtendedQualifiedName TopLevelSourceModelName { get; }

        public string Kind { get; }

        public IReadOnlySymbolTable CompilerSymbols { get; }

        public TargetCompiler TargetCompiler { get; }

        public ExtendedQualifiedName Name { get; }
    }

    public class SpecAndQName
    {
        public SpecAndQName(BuildSpec buildSpec, ExtendedQualifiedName qualifiedName)
        {
            BuildSpec = buildSpec;
            QualifiedName = qualifiedName;
        }

        public BuildSpec BuildSpec { get; }

        public ExtendedQualifiedName QualifiedName { get; }
    }

    public class CompileCancellationToken
    {
        public bool IsCancellationRequested { get; private set; }

        public void Cancel() => IsCancellationRequested = true;
    }

    public class ReflectionCancellationToken
    {
    }

    public class CompileCanceledException : OperationCanceledException
    {
        public static void ThrowIt() => throw new CompileCanceledException();
    }

    /// <summary>Follows a running compile; <see cref="WaitAsync"/> ends when it does.</summary>
    public class ProgressToken
    {
        private readonly TaskCompletionSource<bool> _done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        internal async void Track(Task work)
        {
            try
            {
                await work;
                _done.TrySetResult(true);
            }
            catch (Exception ex)
            {
                _done.TrySetException(ex);
            }
        }

        public Task WaitAsync(CompileCancellationToken cancellationToken) => _done.Task;
    }

    public class CompileThreadState
    {
    }

    public enum CompileState
    {
        Succeeded,
        Failed
    }

    public enum Reentrancy
    {
        NonPreemptivelyReentrant
    }

    public enum ThreadAffinity
    {
        Static
    }

    public enum ExecutionPriority
    {
        Normal
    }

    public class CompileSignatureParameter
    {
    }

    public class SignatureDependencyEntry
    {
    }

    public class RunnableExistenceDependencyEntry
    {
    }

    public class BuiltPackageToken
    {
    }

    public class CompileSignature
    {
        public CompileSignature(
            ExtendedQualifiedName name,
            IEnumerable<CompileSignatureParameter> parameters,
            Reentrancy reentrancy,
            bool isTopLevel,
            bool isPublic,
            ThreadAffinity threadAffinity,
            bool hasUnboundedExecutionTime,
            bool isYielding,
            ExecutionPriority priority,
            System.Runtime.InteropServices.CallingConvention callingConvention)
        {
            Name = name;
        }

        public ExtendedQualifiedName Name { get; }
    }

    /// <summary>The result of a back-end compile.</summary>
    public class CompileCacheEntry
    {
        public CompileCacheEntry(
            CompileState compileState,
            IEnumerable<CodeDependency> codeDependencies,
            IEnumerable<SignatureDependencyEntry> signatureDependencies,
            IEnumerable<RunnableExistenceDependencyEntry> runnableExistenceDependencies,
            IEnumerable<ExistenceDependency> existenceDependencies,
            BuiltPackageToken builtPackageToken,
            long semanticRevisionId)
        {
            CompileState = compileState;
            SemanticRevisionId = semanticRevisionId;
        }

        public CompileState CompileState { get; }

        public long SemanticRevisionId { get; }
    }
}

namespace NationalInstruments.Compiler.SemanticAnalysis
{
    public static class SemanticAnalysisMessageCategories
    {
        public const string CompilerCategoryName = "NationalInstruments.Compiler.SemanticAnalysis.SemanticAnalysisMessageCategories.Compiler";

        public const string DfirCategoryName = "NationalInstruments.Compiler.SemanticAnalysis.SemanticAnalysisMessageCategories.Dfir";
    }
}
