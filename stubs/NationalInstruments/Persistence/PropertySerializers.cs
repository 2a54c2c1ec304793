// Stand-in for the host framework (NationalInstruments.SourceModel.Persistence): property value serializers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace NationalInstruments.SourceModel.Persistence
{
    /// <summary>Turns a property value into the text of its XML attribute and back.</summary>
    public class PropertySerializer
    {
        private readonly Func<object, string> _write;
        private readonly Func<string, object> _read;

        public PropertySerializer(Func<object, string> write, Func<string, object> read)
        {
            _write = write;
            _read = read;
        }

        public virtual string Serialize(object value) => value == null ? null : _write(value);

        public virtual object Deserialize(string text) => _read(text);
    }

    /// <summary>A property whose value is another element (or a list of elements) of the same document, written as ids.</summary>
    public sealed class ElementReferenceSerializer : PropertySerializer
    {
        public ElementReferenceSerializer(bool multiple)
            : base(null, null)
        {
            Multiple = multiple;
        }

        public bool Multiple { get; }
    }

    public static class PropertySerializers
    {
        private static readonly CultureInfo _inv = CultureInfo.InvariantCulture;

        public static readonly PropertySerializer StringSerializer = new PropertySerializer(v => (string)v, s => s);

        public static readonly PropertySerializer BooleanSerializer = new PropertySerializer(v => (bool)v ? "true" : "false", s => bool.Parse(s));

        /// <summary>Integers and enums (as their integer value); reads back an int.</summary>
        public static readonly PropertySerializer IntegerSerializer = new PropertySerializer(v => Convert.ToInt64(v, _inv).ToString(_inv), s => int.Parse(s, _inv));

        /// <summary>An enumeration value written as its integer; reads back an int.</summary>
        public static readonly PropertySerializer IntegerEnumerableSerializer = IntegerSerializer;

        public static readonly PropertySerializer LongSerializer = new PropertySerializer(v => Convert.ToInt64(v, _inv).ToString(_inv), s => long.Parse(s, _inv));

        public static readonly PropertySerializer DoubleSerializer = new PropertySerializer(v => Convert.ToDouble(v, _inv).ToString("R", _inv), s => double.Parse(s, _inv));

        public static readonly PropertySerializer GuidSerializer = new PropertySerializer(v => ((Guid)v).ToString("D"), s => Guid.Parse(s));

        public static readonly PropertySerializer IdReferenceSerializer = new ElementReferenceSerializer(false);

        public static readonly PropertySerializer NonObservingIdentifierReferenceSerializer = IdReferenceSerializer;

        public static readonly PropertySerializer NodeTerminalsConnectedFixedReferenceSerializer = new ElementReferenceSerializer(true);
    }
}
