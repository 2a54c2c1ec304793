/*
 * Regular expressions that classify compiler error locations, plus helpers that turn a location
 * into a state machine name and the path within that machine.
 */
using System.Linq;
using System.Text.RegularExpressions;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Compiler.Transforms.ErrorReflection.ErrorReflectors
{
    internal static class ErrorReflectionLocationHelpers
    {
        public static readonly string SimpleStateRegexString = @"^(/[\w_ ]+){2,}$";
        public static readonly string ComplexStateRegexString = @"^/state_machines(/\d+:[\w_ ]+){2,}$";
        public static readonly string DigitalOutputRegexString = @"^/digital_outputs/[0-7]:DO[0-7]$";
        public static readonly string AnalogInputRegexString = @"^/analog_inputs/[0-3]:AI[0-3]$";
        public static readonly string DiagramRegexString = @"^/[\w_ ]+$";

        /// <summary>
        /// Only paths in the complex form are rewritten: /state_machines/0:Main/2:Idle loses its
        /// prefix and each numeric index, giving /Main/Idle. Any other input, including null, is
        /// returned unchanged.
        /// </summary>
        public static string ReduceComplexLocation(string complexPath)
        {
            if (string.IsNullOrEmpty(complexPath) ||
                !Regex.IsMatch(complexPath, ComplexStateRegexString))
            {
                return complexPath;
            }
            var path = Regex.Replace(complexPath, @"/state_machines", string.Empty);
            path = Regex.Replace(path, @"\d+:", string.Empty);

            return path;
        }

        internal static void ParseStatePath(string fullStatePath, out string stateMachineName, out string statePath)
        {
            if (string.IsNullOrEmpty(fullStatePath))
            {
                stateMachineName = string.Empty;
                statePath = string.Empty;
                return;
            }

            // Element 1 is the first segment after the leading slash. Input with no slash yields
            // no element, so both outputs end up empty.
            stateMachineName = fullStatePath.Split('/').ElementAtOrDefault(1);
            if (string.IsNullOrEmpty(stateMachineName))
            {
                stateMachineName = string.Empty;
                statePath = string.Empty;
                return;
            }

            // Drops the leading slash and the machine name but keeps the slash before the state.
            // For example, /Main/Idle with the name Main gives /Idle, and a bare /Main gives an
            // empty path.
            statePath = fullStatePath.Substring(stateMachineName.Length + 1, fullStatePath.Length - stateMachineName.Length - 1);
        }
    }
}
