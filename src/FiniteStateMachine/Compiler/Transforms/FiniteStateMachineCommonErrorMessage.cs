/*
 * Turns numeric compiler result codes into message descriptors and holds the shared descriptors
 * that state-machine checks report. Every descriptor pairs the FunctionalSafetyEditorCompileErrors
 * dictionary with a key. CompilerErrorCodeToMessageDescriptorMapping switches over a band of
 * negative error codes and a small band of positive warning codes and returns the matching static
 * field; any other value gets a descriptor keyed "UnknownError". The last twelve fields are never
 * returned by the mapping, and eleven of them back messages in NodeUserMessages. C# runs the
 * static field initializers before any field is first read, so the switch never returns null even
 * though the fields are declared below it.
 */
using NationalInstruments.SourceModel;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Compiler.Transforms
{
    public static class FiniteStateMachineCommonErrorMessage
    {
        /// <summary>
        /// Being a const, it is available to the static field initializers regardless of
        /// declaration order; its value equals the ResourceDictionary metadata on
        /// CompilerErrorMessageProvider's export.
        /// </summary>
        public const string ResourceDictionaryName = "FunctionalSafetyEditorCompileErrors";

        /// <summary>
        /// The one place a key is bound to the dictionary; each call makes a new descriptor, so
        /// only the static fields give repeated lookups the same instance.
        /// </summary>
        private static MessageDescriptor CreateMessageDescriptor(string messageKey)
        {
            return new MessageDescriptor(ResourceDictionaryName, messageKey);
        }

        /// <summary>
        /// The codes fall in two disjoint bands, errors from -257 down to -326 and warnings from
        /// 268435456 to 268435458. Any other value reaches default, including 0, -258 through -271,
        /// -327 and 268435459. For example, -301 returns the TooManyStates field, while -260
        /// returns a fresh descriptor keyed "UnknownError".
        /// </summary>
        public static MessageDescriptor CompilerErrorCodeToMessageDescriptorMapping(int errorCode)
        {
            switch (errorCode)
            {
                // -257 stands alone: the next case is -272, so codes -258 through -271 have no
                // case and fall to default.
                case -257:
                    {
                        // Every named case returns a static readonly field, so the same code
                        // always yields the same instance and callers may compare descriptors by
                        // reference.
                        return InvalidOutputDrive;
                    }

                // From -272 down to -326 each code has its own case, each one less than the last,
                // in the same order as the descriptor fields below.
                case -272:
                    {
                        return SignalNameUsedMultipleTimes;
                    }

                case -273:
                    {
                        return TimersExhausted;
                    }

                // Returns the same instance that NodeUserMessages.DiagramMissingInitialStateNode
                // wraps, so a compiler-reported -274 and that diagram message share one
                // descriptor.
                case -274:
                    {
                        return NoInitialState;
                    }

                case -275:
                    {
                        return NoWritableSignal;
                    }

                // InvalidTransitionDestination is a different key from
                // InvalidDestinationStateError and InvalidTransition below, neither of which any
                // code maps to.
                case -276:
                    {
                        return InvalidTransitionDestination;
                    }

                case -277:
                    {
                        return StateNameReused;
                    }

                case -278:
                    {
                        return TextAtEndOfExpression;
                    }

                case -279:
                    {
                        return UnmatchedParen;
                    }

                case -280:
                    {
                        return NeedAtomicExpression;
                    }

                case -281:
                    {
                        return UnexpectedCharacter;
                    }

                case -282:
                    {
                        return DurationExpected;
                    }

                case -283:
                    {
                        return BadTimeUnit;
                    }

                case -284:
                    {
                        return FileNotFound;
                    }

                case -285:
                    {
                        return CannotCreateFile;
                    }

                // -286 returns the OutOfMemory descriptor that
                // NodeUserMessages.SmeeCompileOutOfMemory also wraps.
                case -286:
                    {
                        return OutOfMemory;
                    }

                // -287 returns the "InternalError" key; InternalErrorWhenCompiling is a separate
                // key that no code maps to.
                case -287:
                    {
                        return InternalError;
                    }

                case -288:
                    {
                        return FileReadError;
                    }

                // -289 gives FileWriteError, whereas NodeUserMessages.SmeeCompileFileWriteFailed
                // wraps FileError, so the two routes use different message keys.
                case -289:
                    {
                        return FileWriteError;
                    }

                case -290:
                    {
                        return InvalidParameter;
                    }

                case -291:
                    {
                        return InvalidUTF8String;
                    }

                case -292:
                    {
                        return InvalidSignalName;
                    }

                case -293:
                    {
                        return InputsMissing;
                    }

                case -294:
                    {
                        return InvalidSlotNumber;
                    }

                case -295:
                    {
                        return InvalidArraySize;
                    }

                case -296:
                    {
                        return InvalidConfigType;
                    }

                case -297:
                    {
                        return InvalidModuleType;
                    }

                case -298:
                    {
                        return InvalidTrueFalse;
                    }

                case -299:
                    {
                        return TooManyStateMachines;
                    }

                case -300:
                    {
                        return InvalidDioConfiguration;
                    }

                case -301:
                    {
                        return TooManyStates;
                    }

                case -302:
                    {
                        return OutputContention;
                    }

                // -303 returns SeeFile for the error band; the warning band has its own
                // SeeFileForWarnings at 268435458, so no key serves both bands.
                case -303:
                    {
                        return SeeFile;
                    }

                case -304:
                    {
                        return ProgramTooBig;
                    }

                case -305:
                    {
                        return IdentifierExpected;
                    }

                case -306:
                    {
                        return InvalidTimebase;
                    }

                case -307:
                    {
                        return UsingUnusedInput;
                    }

                // This case only looks up a descriptor; ErrorJsonBuilder reads error files on its
                // own and never consults this switch.
                case -308:
                    {
                        return MissingRequiredObjectInJSONObject;
                    }

                case -309:
                    {
                        return InvalidLEDFlashPeriod;
                    }

                case -310:
                    {
                        return InvalidDoFlashPeriod;
                    }

                case -311:
                    {
                        return InvalidLoad;
                    }

                case -312:
                    {
                        return InvalidGuidFormat;
                    }

                case -313:
                    {
                        return InvalidAnalogChannelCount;
                    }

                case -314:
                    {
                        return InvalidAnalogChannelThreshold;
                    }

                case -315:
                    {
                        return TimerIsInexact;
                    }

                case -316:
                    {
                        return NoDefaultSignalValue;
                    }

                case -317:
                    {
                        return UnusedOutput;
                    }

                // -318 is a compiler-reported code, separate from StateActionError, which
                // ActionFormatVerifyingVisitor sets without any code passing through this switch.
                case -318:
                    {
                        return OutputInActionsTwice;
                    }

                case -319:
                    {
                        return TimerTooShort;
                    }

                case -320:
                    {
                        return UnusedTimerConfigured;
                    }

                case -321:
                    {
                        return DurationsMustBeInteger;
                    }

                case -322:
                    {
                        return InvalidAIThresholdSet;
                    }

                case -323:
                    {
                        return InvalidAnalogConfiguration;
                    }

                case -324:
                    {
                        return InvalidFaultLatchTime;
                    }

                case -325:
                    {
                        return LEDCantBePassthrough;
                    }

                // -326 is the lowest error code handled; -327 and every lower value go to default.
                case -326:
                    {
                        return TimerTooLong;
                    }


                // Warnings begin at 268435456


                case 268435456:
                    {
                        return InternalWarning;
                    }

                case 268435457:
                    {
                        return UnreachableState;
                    }

                case 268435458:
                    {
                        // 268435458 is the highest warning code handled; 268435459 and above reach
                        // default.
                        return SeeFileForWarnings;
                    }


                // End warnings

                default:
                    {
                        // A new descriptor is built on every call rather than returned from a
                        // shared field, and its key is the same for every unmatched code.
                        return CreateMessageDescriptor("UnknownError");
                    }
            }
        }
        
        /// <summary>
        /// The fields from here through TimerTooLong back the error cases in code order, with -257
        /// first and -326 last; each key string equals its field name.
        /// </summary>
        public static readonly MessageDescriptor InvalidOutputDrive = CreateMessageDescriptor("InvalidOutputDrive");

        public static readonly MessageDescriptor SignalNameUsedMultipleTimes = CreateMessageDescriptor("SignalNameUsedMultipleTimes");

        public static readonly MessageDescriptor TimersExhausted = CreateMessageDescriptor("TimersExhausted");

        public static readonly MessageDescriptor NoInitialState = CreateMessageDescriptor("NoInitialState");

        public static readonly MessageDescriptor NoWritableSignal = CreateMessageDescriptor("NoWritableSignal");

        public static readonly MessageDescriptor InvalidTransitionDestination = CreateMessageDescriptor("InvalidTransitionDestination");

        public static readonly MessageDescriptor StateNameReused = CreateMessageDescriptor("StateNameReused");

        public static readonly MessageDescriptor TextAtEndOfExpression = CreateMessageDescriptor("TextAtEndOfExpression");

        public static readonly MessageDescriptor UnmatchedParen = CreateMessageDescriptor("UnmatchedParen");

        public static readonly MessageDescriptor NeedAtomicExpression = CreateMessageDescriptor("NeedAtomicExpression");

        public static readonly MessageDescriptor UnexpectedCharacter = CreateMessageDescriptor("UnexpectedCharacter");

        public static readonly MessageDescriptor DurationExpected = CreateMessageDescriptor("DurationExpected");

        public static readonly MessageDescriptor BadTimeUnit = CreateMessageDescriptor("BadTimeUnit");

        public static readonly MessageDescriptor FileNotFound = CreateMessageDescriptor("FileNotFound");

        public static readonly MessageDescriptor CannotCreateFile = CreateMessageDescriptor("CannotCreateFile");

        public static readonly MessageDescriptor OutOfMemory = CreateMessageDescriptor("OutOfMemory");

        public static readonly MessageDescriptor InternalError = CreateMessageDescriptor("InternalError");

        public static readonly MessageDescriptor FileReadError = CreateMessageDescriptor("FileReadError");

        public static readonly MessageDescriptor FileWriteError = CreateMessageDescriptor("FileWriteError");

        public static readonly MessageDescriptor InvalidParameter = CreateMessageDescriptor("InvalidParameter");

        public static readonly MessageDescriptor InvalidUTF8String = CreateMessageDescriptor("InvalidUTF8String");

        public static readonly MessageDescriptor InvalidSignalName = CreateMessageDescriptor("InvalidSignalName");

        public static readonly MessageDescriptor InputsMissing = CreateMessageDescriptor("InputsMissing");

        public static readonly MessageDescriptor InvalidSlotNumber = CreateMessageDescriptor("InvalidSlotNumber");

        public static readonly MessageDescriptor InvalidArraySize = CreateMessageDescriptor("InvalidArraySize");

        public static readonly MessageDescriptor InvalidConfigType = CreateMessageDescriptor("InvalidConfigType");

        public static readonly MessageDescriptor InvalidModuleType = CreateMessageDescriptor("InvalidModuleType");

        public static readonly MessageDescriptor InvalidTrueFalse = CreateMessageDescriptor("InvalidTrueFalse");

        public static readonly MessageDescriptor TooManyStateMachines = CreateMessageDescriptor("TooManyStateMachines");

        public static readonly MessageDescriptor InvalidDioConfiguration = CreateMessageDescriptor("InvalidDioConfiguration");

        public static readonly MessageDescriptor TooManyStates = CreateMessageDescriptor("TooManyStates");

        public static readonly MessageDescriptor OutputContention = CreateMessageDescriptor("OutputContention");

        public static readonly MessageDescriptor SeeFile = CreateMessageDescriptor("SeeFile");

        public static readonly MessageDescriptor ProgramTooBig = CreateMessageDescriptor("ProgramTooBig");

        public static readonly MessageDescriptor IdentifierExpected = CreateMessageDescriptor("IdentifierExpected");

        public static readonly MessageDescriptor InvalidTimebase = CreateMessageDescriptor("InvalidTimebase");

        public static readonly MessageDescriptor UsingUnusedInput = CreateMessageDescriptor("UsingUnusedInput");

        public static readonly MessageDescriptor MissingRequiredObjectInJSONObject = CreateMessageDescriptor("MissingRequiredObjectInJSONObject");

        public static readonly MessageDescriptor InvalidLEDFlashPeriod = CreateMessageDescriptor("InvalidLEDFlashPeriod");

        public static readonly MessageDescriptor InvalidDoFlashPeriod = CreateMessageDescriptor("InvalidDoFlashPeriod");

        public static readonly MessageDescriptor InvalidLoad = CreateMessageDescriptor("InvalidLoad");

        public static readonly MessageDescriptor InvalidGuidFormat = CreateMessageDescriptor("InvalidGuidFormat");

        public static readonly MessageDescriptor InvalidAnalogChannelCount = CreateMessageDescriptor("InvalidAnalogChannelCount");

        public static readonly MessageDescriptor InvalidAnalogChannelThreshold = CreateMessageDescriptor("InvalidAnalogChannelThreshold");

        public static readonly MessageDescriptor TimerIsInexact = CreateMessageDescriptor("TimerIsInexact");

        public static readonly MessageDescriptor NoDefaultSignalValue = CreateMessageDescriptor("NoDefaultSignalValue");

        public static readonly MessageDescriptor UnusedOutput = CreateMessageDescriptor("UnusedOutput");

        public static readonly MessageDescriptor OutputInActionsTwice = CreateMessageDescriptor("OutputInActionsTwice");

        public static readonly MessageDescriptor TimerTooShort = CreateMessageDescriptor("TimerTooShort");

        public static readonly MessageDescriptor UnusedTimerConfigured = CreateMessageDescriptor("UnusedTimerConfigured");

        public static readonly MessageDescriptor DurationsMustBeInteger = CreateMessageDescriptor("DurationsMustBeInteger");

        public static readonly MessageDescriptor InvalidAIThresholdSet = CreateMessageDescriptor("InvalidAIThresholdSet");

        public static readonly MessageDescriptor InvalidAnalogConfiguration = CreateMessageDescriptor("InvalidAnalogConfiguration");

        public static readonly MessageDescriptor InvalidFaultLatchTime = CreateMessageDescriptor("InvalidFaultLatchTime");

        public static readonly MessageDescriptor LEDCantBePassthrough = CreateMessageDescriptor("LEDCantBePassthrough");

        public static readonly MessageDescriptor TimerTooLong = CreateMessageDescriptor("TimerTooLong");

        /// <summary>
        /// These three back the warning codes 268435456, 268435457 and 268435458, in that order.
        /// </summary>
        public static readonly MessageDescriptor InternalWarning = CreateMessageDescriptor("InternalWarning");

        public static readonly MessageDescriptor UnreachableState = CreateMessageDescriptor("UnreachableState");

        public static readonly MessageDescriptor SeeFileForWarnings = CreateMessageDescriptor("SeeFileForWarnings");

        /// <summary>
        /// No code maps to this or to any later field. The key "FunctionalSafetyCompileFailed" is
        /// the only one in the class that differs from its field name, so renaming the field leaves
        /// the looked-up resource unchanged.
        /// </summary>
        public static readonly MessageDescriptor SafetyCompileFailed = CreateMessageDescriptor("FunctionalSafetyCompileFailed");

        public static readonly MessageDescriptor FileError = CreateMessageDescriptor("FileError");

        public static readonly MessageDescriptor InternalErrorWhenCompiling = CreateMessageDescriptor("InternalErrorWhenCompiling");

        /// <summary>
        /// Has neither a code in the mapping nor a wrapper in NodeUserMessages; it exists only as a
        /// descriptor.
        /// </summary>
        public static readonly MessageDescriptor OutputFileReadOnly = CreateMessageDescriptor("OutputFileReadOnly");

        /// <summary>
        /// Backs NodeUserMessages.StateActionError, which ActionFormatVerifyingVisitor attaches to
        /// states with malformed actions.
        /// </summary>
        public static readonly MessageDescriptor StateActionError = CreateMessageDescriptor("StateActionError");

        /// <summary>
        /// Each field from here on backs a NodeUserMessages entry filed under the DFIR category
        /// rather than the compiler category.
        /// </summary>
        public static readonly MessageDescriptor InvalidDestinationStateError = CreateMessageDescriptor("InvalidDestinationStateError");

        public static readonly MessageDescriptor TransitionCycleError = CreateMessageDescriptor("TransitionCycleError");

        public static readonly MessageDescriptor DuplicateSourceStateError = CreateMessageDescriptor("DuplicateSourceStateError");

        public static readonly MessageDescriptor NoSourceStateError = CreateMessageDescriptor("NoSourceStateError");

        public static readonly MessageDescriptor InsideTunnelError = CreateMessageDescriptor("InsideTunnelError");

        public static readonly MessageDescriptor MisplacedConditionError = CreateMessageDescriptor("MisplacedConditionError");

        /// <summary>
        /// Unlike its NodeUserMessages wrapper InvalidTransitionError, the field and its key
        /// "InvalidTransition" have no Error suffix.
        /// </summary>
        public static readonly MessageDescriptor InvalidTransition = CreateMessageDescriptor("InvalidTransition");
    }
}
