/*
 * Runs the state-machine semantic checks as an asynchronous DFIR transform. Its one check is
 * ActionFormatVerifyingVisitor, which marks states whose action entries are not two non-blank
 * sides around one '='.
 */
using NationalInstruments.Compiler;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Compiler.Transforms;
using NationalInstruments.Dfir;
using System;
using System.Threading.Tasks;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Compiler.Transforms.SemanticAnalysis
{
    internal class SemanticAnalysisTransform : IAsyncDfirTransform
    {
        /// <include file='..\..\SemanticAnalysis\Doc.xml' path='Class/Member[@name="ISemanticAnalysis_ExecuteAsync"]/*'/>
        public async Task ExecuteAsync(DfirRoot dfirRoot,
            CompileCancellationToken cancellationToken)
        {
            var formatVerifyingVisitor = new ActionFormatVerifyingVisitor();
            // Awaiting the visit keeps ExecuteAsync from completing before the visitor's pass over
            // the root has completed.
            await dfirRoot.AcceptVisitorAsync(formatVerifyingVisitor);
        }
    }
}
