/*
 * Compile transform that reads the SMEE compiler's error file, builds one reflector for each
 * recognized error, and visits the DFIR graph so each reflector can attach its message to the
 * matching node. If an error has an unrecognized location, or a reflector finds no node, a
 * fallback message naming the error file is set on the root. ExecuteAsync stores the root before
 * building reflectors because the fallback path in CreateReflector writes to it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Compiler.Transforms.ErrorReflection.ErrorReflectors;
using NationalInstruments.Compiler;
using NationalInstruments.Dfir;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Compiler.Transforms.ErrorReflection
{
    internal class SmeeCompilerErrorReflectionTransform : IAsyncDfirTransform
    {
        private readonly SmeeCompileErrors _errorJson;
        private readonly string _jsonErrorFilePath;
        private DfirRoot transformDfirRoot;
        private readonly DfirMessage backupDfirMessage;

        public SmeeCompilerErrorReflectionTransform(string errorFilePath)
        {
            _errorJson = ErrorJsonBuilder.CreateErrorJson(errorFilePath);
            _jsonErrorFilePath = errorFilePath;
            // The fallback message carries the error file path as an attribute, pointing to the
            // raw compiler output.
            backupDfirMessage = new DfirMessage(NodeUserMessages.SmeeCompileFailed);
            backupDfirMessage.AddAttribute("Error output", _jsonErrorFilePath);
        }

        public async Task ExecuteAsync(DfirRoot dfirRoot, CompileCancellationToken cancellationToken)
        {
            transformDfirRoot = dfirRoot;
            var reflector = CreateErrorReflector();
            await dfirRoot.AcceptVisitorAsync(reflector);
            // Checking IsMessageSet keeps the fallback from being added a second time when
            // CreateReflector has already set it for an unrecognized error.
            if (!reflector.AllReflectorsActuallyReflected() && !transformDfirRoot.IsMessageSet(backupDfirMessage))
            {
                transformDfirRoot.SetDfirMessage(backupDfirMessage);
            }
        }

        private ErrorReflectionVisitor CreateErrorReflector()
        {
            var reflectors = new List<IFiniteStateMachineErrorReflector>();
            // A report without the error list reads as one without errors.
            foreach (SmeeErrorJson error in _errorJson?.Errors ?? new List<SmeeErrorJson>())
            {
                var reflector = CreateReflector(error);
                if (reflector != null)
                {
                    reflectors.Add(reflector);
                }
            }

            return new ErrorReflectionVisitor(reflectors);
        }

        /// <summary>
        /// The first matching test wins, so the order matters. State and transition errors share
        /// one location pattern and differ only by the Expression parameter.
        /// </summary>
        private IFiniteStateMachineErrorReflector CreateReflector(SmeeErrorJson error)
        {
            if(ProgramWideErrorReflector.IsProgramWideError(error))
            {
                return new ProgramWideErrorReflector(error);
            }

            if (DiagramNodeErrorReflector.IsDiagramNodeError(error))
            {
                return new DiagramNodeErrorReflector(error);
            }

            if (StateNodeErrorReflector.IsStateNodeError(error))
            {
                return new StateNodeErrorReflector(error);
            }

            if (TransitionErrorReflector.IsTransitionError(error))
            {
                return new TransitionErrorReflector(error);
            }

            if (DigitalOutputErrorReflector.IsDigitalOutputError(error))
            {
                return new DigitalOutputErrorReflector(error);
            }

            if (AnalogInputErrorReflector.IsAnalogInputError(error))
            {
                return new AnalogInputErrorReflector(error);
            }

            // An unrecognized location gets no reflector, so it cannot make
            // AllReflectorsActuallyReflected false; the fallback message is set here instead.
            if (!transformDfirRoot.IsMessageSet(backupDfirMessage))
            {
                transformDfirRoot.SetDfirMessage(backupDfirMessage);
            }

            return null;
        }
    }
}
