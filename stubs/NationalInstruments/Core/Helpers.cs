// Stand-in for the host framework (NationalInstruments.Core): small helpers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace NationalInstruments.Core
{
    /// <summary>A model definition type or service keyword: a name in an XML namespace.</summary>
    public sealed class BindingKeyword : IEquatable<BindingKeyword>
    {
        public BindingKeyword(string name, string namespaceName)
        {
            Name = name;
            Namespace = namespaceName;
        }

        public string Name { get; }

        public string Namespace { get; }

        public bool Equals(BindingKeyword other) => other != null && other.Name == Name && other.Namespace == Namespace;

        public override bool Equals(object obj) => Equals(obj as BindingKeyword);

        public override int GetHashCode() => HashCode.Combine(Name, Namespace);

        public override string ToString() => "{" + Namespace + "}" + Name;

        public static implicit operator BindingKeyword(string name) => new BindingKeyword(name, string.Empty);
    }

    public static class Verifier
    {
        public static void VerifyValueIsNotNull(object value, string name)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
        }
    }

    public static class LocalizationHelpers
    {
        public static string NotLocalized(this string value) => value;

        public static string TodoLocalize(this string value) => value;

        public static string GetLocalizedString(this string format, params object[] args) => string.Format(CultureInfo.CurrentCulture, format, args);

        /// <summary>Looks a key up through the resource manager of a strongly typed resource class.</summary>
        public static string GetLocalizedString(Type resourceType, string key)
        {
            var manager = (System.Resources.ResourceManager)resourceType.GetProperty("ResourceManager", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).GetValue(null);
            return manager.GetString(key, CultureInfo.CurrentUICulture);
        }
    }

    public static class EnumerableHelper
    {
        public static void ForEach<T>(IEnumerable<T> items, Action<T> action)
        {
            if (items != null)
            {
                EnumerableExtensions.ForEach(items, action);
            }
        }
    }

    public static class AsyncHelpers
    {
        public static Task CompletedTask => Task.CompletedTask;
    }

    /// <summary>Makes unique names by appending or incrementing a number suffix.</summary>
    public static class UniqueNameHelpers
    {
        public static string CreateUniqueName(string name) => name ?? string.Empty;

        public static string CreateUniqueNameForSortedCollection(List<string> sortedNames, string suggestion, out int insertIndex)
        {
            var candidate = suggestion;
            var stem = suggestion.TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9');
            int.TryParse(suggestion.Substring(stem.Length), NumberStyles.Integer, CultureInfo.InvariantCulture, out var number);
            while (sortedNames.BinarySearch(candidate) >= 0)
            {
                number++;
                candidate = stem + number.ToString(CultureInfo.InvariantCulture);
            }

            var index = sortedNames.BinarySearch(candidate);
            insertIndex = index < 0 ? ~index : index;
            return candidate;
        }
    }
}

namespace NationalInstruments
{
    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
            {
                action(item);
            }
        }

        public static bool HasExactly<T>(this IEnumerable<T> items, int count)
        {
            var n = 0;
            foreach (var unused in items)
            {
                if (++n > count)
                {
                    return false;
                }
            }

            return n == count;
        }
    }
}

namespace NationalInstruments
{
    public static class ListHelper
    {
        public static int RemoveWhere<T>(List<T> list, Predicate<T> match) => list.RemoveAll(match);

        public static int IndexOf<T>(IList<T> list, T item) => list.IndexOf(item);
    }

    public static class ExceptionHelper
    {
        /// <summary>False for the exceptions a process must not swallow.</summary>
        public static bool ShouldExceptionBeCaught(Exception exception) =>
            !(exception is OutOfMemoryException || exception is StackOverflowException || exception is System.Threading.ThreadAbortException || exception is AccessViolationException);
    }
}
