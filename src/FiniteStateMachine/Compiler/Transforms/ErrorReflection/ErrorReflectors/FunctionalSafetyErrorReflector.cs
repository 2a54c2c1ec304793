/*
 * Base for reflectors built from one compiler error record. The constructor reduces and splits the
 * location, picks the severity from the error number, builds the message and copies the error's
 * parameters onto it. Subclasses decide in ReflectError which node receives the message, and set
 * ErrorReflected once they have placed it.
 */
using NationalInstruments.Dfir;
using NationalInstruments.SourceModel;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Compiler.Transforms.ErrorReflection.ErrorReflectors
{
    internal abstract class FunctionalSafetyErrorReflector : IFiniteStateMachineErrorReflector
    {
        protected readonly string _stateMachineName;
        protected readonly string _errorLocation;
        protected readonly SmeeErrorJson _errorMessage;
        protected readonly DfirMessage _message;

        protected FunctionalSafetyErrorReflector(SmeeErrorJson jsonError)
        {
            // The location is reduced before it is split, so a complex path yields the same
            // machine name and state path as its simple form.
            ErrorReflectionLocationHelpers.ParseStatePath(ErrorReflectionLocationHelpers.ReduceComplexLocation(jsonError.Location), out _stateMachineName, out var location);
            _errorLocation = location;

            _errorMessage = jsonError;
            // A negative error number produces an error; zero or a positive number produces a
            // warning.
            _message = new DfirMessage(jsonError.Number < 0 ? MessageSeverity.Error : MessageSeverity.Warning, "NationalInstruments.Compilter.SemanticAnalysis.SemanticAnalysisMessageCategories.FunctionalSafetyCompiler", FiniteStateMachineCommonErrorMessage.CompilerErrorCodeToMessageDescriptorMapping(jsonError.Number));
            ProcessJsonErrorParameters();
            ErrorReflected = false;
        }

        public bool ErrorReflected { get; protected set; }

        public abstract void ReflectError(NationalInstruments.Dfir.Node target);

        protected virtual string ProcessErrorLocation(string locationIn)
        {
            return locationIn;
        }

        protected void ProcessJsonErrorParameters()
        {
            if (_errorMessage.Parameters != null)
            {
                foreach (SmeeErrorParameterJson parameter in _errorMessage.Parameters)
                {
                    // A parameter with null or empty text adds no attribute.
                    if (!string.IsNullOrEmpty(parameter.Text))
                    {
                        _message.AddAttribute(parameter.ParameterText, parameter.Text);
                    }
                }
            }
        }
    }
}
