// Stand-in for the host framework (NationalInstruments.Dfir): messages on DFIR elements.
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.SourceModel;

namespace NationalInstruments.Dfir
{
    /// <summary>A message on a DFIR element: severity, category, descriptor (text key) and named attributes.</summary>
    public class DfirMessage
    {
        private readonly List<KeyValuePair<string, string>> _attributes = new List<KeyValuePair<string, string>>();

        public DfirMessage(MessageSeverity severity, string category, MessageDescriptor descriptor)
        {
            Severity = severity;
            Category = category;
            Descriptor = descriptor;
        }

        public DfirMessage(DfirMessage messageToCopy)
            : this(messageToCopy.Severity, messageToCopy.Category, messageToCopy.Descriptor)
        {
            _attributes.AddRange(messageToCopy._attributes);
        }

        public MessageSeverity Severity { get; }

        public string Category { get; }

        public MessageDescriptor Descriptor { get; }

        public IReadOnlyList<KeyValuePair<string, string>> Attributes => _attributes;

        public void AddAttribute(string name, string value) => _attributes.Add(new KeyValuePair<string, string>(name, value));

        public override string ToString() =>
            Severity + " " + Descriptor + string.Concat(_attributes.Select(a => " [" + a.Key + ": " + a.Value + "]"));
    }

    public static class DfirMessageHelper
    {
        /// <summary>Puts <paramref name="message"/> on the element (once).</summary>
        public static void SetDfirMessage(this DfirElement element, DfirMessage message) => element.AddMessage(message);

        /// <summary>Puts a new message on the element; <paramref name="attributeNamesAndValues"/> alternate name, value.</summary>
        public static void SetDfirMessage(this DfirElement element, MessageSeverity severity, string category, MessageDescriptor descriptor, params string[] attributeNamesAndValues)
        {
            var message = new DfirMessage(severity, category, descriptor);
            for (int i = 0; attributeNamesAndValues != null && i + 1 < attributeNamesAndValues.Length; i += 2)
            {
                message.AddAttribute(attributeNamesAndValues[i], attributeNamesAndValues[i + 1]);
            }

            element.AddMessage(message);
        }

        public static bool IsMessageSet(this DfirElement element, DfirMessage message) => element.DfirMessages.Contains(message);

        public static bool HasAnyErrors(this DfirElement element) => element.DfirMessages.Any(m => m.Severity == MessageSeverity.Error);
    }
}
