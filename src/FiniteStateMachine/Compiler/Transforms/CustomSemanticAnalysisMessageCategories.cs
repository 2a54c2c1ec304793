namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Compiler.Transforms
{   
    /// <summary>
	/// The Semantic Analysis Messages category to which all messages belong in the Functional Safety project.
	/// </summary>
    public static class CustomSemanticAnalysisMessageCategories
    {
        #region public Constants

        /// <summary>
        /// The category name which all messages belong to.
        /// </summary>
        public const string CategoryName = "NationalInstruments.Compiler.SemanticAnalysis.SemanticAnalysisMessageCategories.Connection";

        /// <summary>
        /// The category Name for errors produced under a Target Compile.
        /// </summary>
        public const string TargetCompileCategoryName = "NationalInstruments.Compiler.SemanticAnalysis.SemanticAnalysisMessageCategories.Compiler";

        /// <summary>
        /// The category name assigned to errors that occur within a dfir node context.
        /// </summary>
        public const string DfirCompileCategoryName = "NationalInstruments.Compiler.SemanticAnalysis.SemanticAnalysisMessageCategories.Dfir";

        /// <summary>
        /// The category name for errors produced by the Functional Safety compiler.
        /// </summary>
        public const string FunctionalSafetyCompilerErrorCategoryName = "NationalInstruments.Compilter.SemanticAnalysis.SemanticAnalysisMessageCategories.FunctionalSafetyCompiler";

        #endregion
    }
}
