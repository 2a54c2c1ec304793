// Stand-in for the host framework (NationalInstruments.DynamicProperties): property symbols.
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.SourceModel;

namespace NationalInstruments.DynamicProperties
{
    [Flags]
    public enum PropertySymbolAttributes
    {
        None = 0,
        ReadOnly = 1,
        NotPersisted = 2,
        Derived = 4,
        Hidden = 8
    }

    /// <summary>A named property of an element type: getter, setter, serializer and default value.</summary>
    public sealed class PropertySymbol
    {
        private static readonly Dictionary<Type, List<PropertySymbol>> _byType = new Dictionary<Type, List<PropertySymbol>>();
        private readonly Func<Element, object> _getter;
        private readonly Action<Element, object> _setter;

        public PropertySymbol(Type ownerType, string name, Func<Element, object> getter, Action<Element, object> setter, object serializer, object defaultValue, PropertySymbolAttributes attributes)
        {
            OwnerType = ownerType;
            Name = name;
            _getter = getter;
            _setter = setter;
            Serializer = serializer;
            DefaultValue = defaultValue;
            Attributes = attributes;
            lock (_byType)
            {
                if (!_byType.TryGetValue(ownerType, out var list))
                {
                    _byType[ownerType] = list = new List<PropertySymbol>();
                }

                list.Add(this);
            }
        }

        public string Name { get; }

        public Type OwnerType { get; }

        public object Serializer { get; }

        public object DefaultValue { get; }

        public PropertySymbolAttributes Attributes { get; }

        public bool IsPersisted => (Attributes & (PropertySymbolAttributes.NotPersisted | PropertySymbolAttributes.Derived)) == 0;

        public object GetDefaultValue(Type valueType) => DefaultValue;

        public object GetValue(Element element) => _getter(element);

        public void SetValue(Element element, object value)
        {
            if ((Attributes & PropertySymbolAttributes.ReadOnly) == 0)
            {
                _setter(element, value);
            }
        }

        /// <summary>The symbols exposed by a type and its base types, base types first.</summary>
        public static IEnumerable<PropertySymbol> GetSymbols(Type type)
        {
            var chain = new List<Type>();
            for (var t = type; t != null; t = t.BaseType)
            {
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                chain.Insert(0, t);
            }

            lock (_byType)
            {
                return chain.SelectMany(t => _byType.TryGetValue(t, out var list) ? list : Enumerable.Empty<PropertySymbol>()).ToList();
            }
        }

        public override string ToString() => Name;
    }
}
