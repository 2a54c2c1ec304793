// Stand-in for the host framework (NationalInstruments.Core, .Core.IO, NationalInstruments): logging, paths and string helpers.
using System;
using System.IO;

namespace NationalInstruments.Core
{
    public static class Log
    {
        public static void Assert(uint id, bool condition, string message)
        {
            if (!condition)
            {
                System.Diagnostics.Debug.WriteLine("Assertion " + id + ": " + message);
            }
        }

        public static void AssertIsNotNull(uint id, object value, string message) => Assert(id, value != null, message);
    }
}

namespace NationalInstruments.Core.IO
{
    public static class LongPath
    {
        public static string Combine(params string[] parts) => Path.Combine(parts);
    }

    public static class LongPathFile
    {
        public static FileStream Open(string path, FileMode mode) => File.Open(path, mode);

        /// <summary>Writes the file; a read-only file is refused as on Windows, whoever runs the program.</summary>
        public static void WriteAllText(string path, string contents)
        {
            if (File.Exists(path) && File.GetAttributes(path).HasFlag(FileAttributes.ReadOnly))
            {
                throw new UnauthorizedAccessException("Access to the path '" + path + "' is denied.");
            }

            File.WriteAllText(path, contents);
        }
    }
}

namespace NationalInstruments
{
    public static class StringUtilities
    {
        /// <summary>Appends the extension of a pattern such as "*.json" unless the path already ends with it.</summary>
        public static string AddPathExtensionIfNeeded(string path, string extensionPattern)
        {
            var extension = extensionPattern.TrimStart('*');
            return path.EndsWith(extension, StringComparison.OrdinalIgnoreCase) ? path : path + extension;
        }

        public static string RemoveAllWhiteSpace(string text)
        {
            var chars = new System.Text.StringBuilder();
            foreach (var c in text ?? string.Empty)
            {
                if (!char.IsWhiteSpace(c))
                {
                    chars.Append(c);
                }
            }

            return chars.ToString();
        }
    }
}
