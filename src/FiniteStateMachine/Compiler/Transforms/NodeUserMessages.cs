/*
 * Wraps descriptors from FiniteStateMachineCommonErrorMessage in ready-made DfirMessages. Each is
 * built once as a static field and shared by every node it is attached to. All are Error severity;
 * the first six use the compiler message category and the last seven the DFIR category. Of these,
 * StateActionError is the one that ActionFormatVerifyingVisitor attaches.
 */
using NationalInstruments.Compiler.SemanticAnalysis;
using NationalInstruments.Dfir;
using NationalInstruments.SourceModel;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Compiler.Transforms
{
    /// <summary>
    /// A cache of commonly used <see cref="DfirMessage"/>s for state machine components.
    /// </summary>
    internal class NodeUserMessages
    {
        /// <summary>
        /// The error for diagrams and states which do not have an initial state.
        /// </summary>
        public static readonly DfirMessage DiagramMissingInitialStateNode = new(MessageSeverity.Error, SemanticAnalysisMessageCategories.CompilerCategoryName, FiniteStateMachineCommonErrorMessage.NoInitialState);

        /// <summary>
        /// Set once for each malformed action, so a state with two bad actions receives this same
        /// instance twice through DfirMessageHelper.SetDfirMessage.
        /// </summary>
        public static readonly DfirMessage StateActionError = new(MessageSeverity.Error, SemanticAnalysisMessageCategories.CompilerCategoryName, FiniteStateMachineCommonErrorMessage.StateActionError);

        public static readonly DfirMessage SmeeCompileFailed = new(MessageSeverity.Error, SemanticAnalysisMessageCategories.CompilerCategoryName, FiniteStateMachineCommonErrorMessage.SafetyCompileFailed);

        /// <summary>
        /// Wraps FileError, not the FileWriteError descriptor that code -289 maps to, so its text
        /// comes from the "FileError" key.
        /// </summary>
        public static readonly DfirMessage SmeeCompileFileWriteFailed = new(MessageSeverity.Error, SemanticAnalysisMessageCategories.CompilerCategoryName, FiniteStateMachineCommonErrorMessage.FileError);

        /// <summary>
        /// Shares the OutOfMemory descriptor with code -286 of the compiler code mapping.
        /// </summary>
        public static readonly DfirMessage SmeeCompileOutOfMemory = new(MessageSeverity.Error, SemanticAnalysisMessageCategories.CompilerCategoryName, FiniteStateMachineCommonErrorMessage.OutOfMemory);

        public static readonly DfirMessage SmeeInternalErrorWhenCompiling = new(MessageSeverity.Error, SemanticAnalysisMessageCategories.CompilerCategoryName, FiniteStateMachineCommonErrorMessage.InternalErrorWhenCompiling);

        /// <summary>
        /// From here the category switches to DfirCategoryName, while the severity stays Error.
        /// </summary>
        public static readonly DfirMessage InvalidDestinationStateError = new(MessageSeverity.Error, SemanticAnalysisMessageCategories.DfirCategoryName, FiniteStateMachineCommonErrorMessage.InvalidDestinationStateError);

        public static readonly DfirMessage TransitionCycleError = new(MessageSeverity.Error, SemanticAnalysisMessageCategories.DfirCategoryName, FiniteStateMachineCommonErrorMessage.TransitionCycleError);

        public static readonly DfirMessage DuplicateSourceStateError = new(MessageSeverity.Error, SemanticAnalysisMessageCategories.DfirCategoryName, FiniteStateMachineCommonErrorMessage.DuplicateSourceStateError);

        public static readonly DfirMessage NoSourceStateError = new(MessageSeverity.Error, SemanticAnalysisMessageCategories.DfirCategoryName, FiniteStateMachineCommonErrorMessage.NoSourceStateError);

        public static readonly DfirMessage InsideTunnelError = new(MessageSeverity.Error, SemanticAnalysisMessageCategories.DfirCategoryName, FiniteStateMachineCommonErrorMessage.InsideTunnelError);

        public static readonly DfirMessage MisplacedConditionError = new(MessageSeverity.Error, SemanticAnalysisMessageCategories.DfirCategoryName, FiniteStateMachineCommonErrorMessage.MisplacedConditionError);

        /// <summary>
        /// Wraps the descriptor field named InvalidTransition, whose key lacks the Error suffix
        /// this field carries.
        /// </summary>
        public static readonly DfirMessage InvalidTransitionError = new(MessageSeverity.Error, SemanticAnalysisMessageCategories.DfirCategoryName, FiniteStateMachineCommonErrorMessage.InvalidTransition);
    }
}
