/*
 * Reads a JSON compile-error file into a SmeeCompileErrors object, using one lazily built
 * DataContractJsonSerializer that knows the error and parameter contract types.
 */
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Compiler.Transforms;
using System.Collections.Generic;
using NationalInstruments.Core.IO;
using System.Runtime.Serialization.Json;
using System.IO;
using System;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Compiler.Transforms.ErrorReflection
{
    internal static class ErrorJsonBuilder
    {
        private static DataContractJsonSerializer _serializer;
        private static DataContractJsonSerializer Serializer
        {
            get
            {
                // The serializer is built on first use and cached for every later read; the
                // creation is not locked.
                if (_serializer == null)
                {
                    _serializer = new DataContractJsonSerializer(typeof(SmeeCompileErrors),
                        new List<Type>()
                        {
                            typeof(SmeeErrorJson),
                            typeof(SmeeErrorParameterJson)
                        });
                }
                return _serializer;
            }
        }

        public static SmeeCompileErrors CreateErrorJson(string filePath)
        {
            using FileStream file = LongPathFile.Open(filePath, FileMode.Open);
            // The as cast gives null rather than throwing when the deserialized root is not a
            // SmeeCompileErrors; malformed JSON makes ReadObject throw instead.
            SmeeCompileErrors errors = Serializer.ReadObject(file) as SmeeCompileErrors;
            // Closing here and again when the using block disposes the stream is harmless, because
            // disposing an already closed FileStream does nothing.
            file.Close();
            return errors;
        }
    }
}
