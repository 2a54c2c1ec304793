/*
 * Holds the persisted priority and source terminal name of a transition in an element that the XML
 * parser can create. Each value is exposed through a static property symbol that ties its name to
 * getter and setter lambdas, an integer or string serializer and a default. The default is 1 for
 * the priority and an empty string for the terminal name, and the instance properties start from
 * these same defaults.
 */
using System.Xml.Linq;
using NationalInstruments.DynamicProperties;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;
using NationalInstruments.CompactRio.FunctionalSafety.Common;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel
{
    internal class TransitionPersistenceInformation : Element
    {
        private const string ElementName = "TransitionInformation";

        /// <summary>
        /// The Transition Priority ExposedPropertyName
        /// </summary>
        public const string TransitionPriorityPropertyName = "TransitionPriority";


        /// <summary>
        /// The Source Terminal ExposedPropertyName
        /// </summary>
        public const string SourceTerminalPropertyName = "SourceTerminal";


        /// <summary>
        /// The Transition Priority PropertySymbol
        /// </summary>
        public static readonly PropertySymbol TransitionPriorityPropertySymbol = Element.ExposeStaticProperty<TransitionPersistenceInformation>(
                    TransitionPriorityPropertyName,
                    obj => obj.Priority,
                    (obj, value) => obj.Priority = (int)value,
                    PropertySerializers.IntegerSerializer,
                    1);

        /// <summary>
        /// The Source Terminal PropertySymbol
        /// </summary>
        public static readonly PropertySymbol SourceTerminalPropertySymbol = Element.ExposeStaticProperty<TransitionPersistenceInformation>(
                    SourceTerminalPropertyName,
                    obj => obj.SourceTerminalName,
                    (obj, value) => obj.SourceTerminalName = (string)value,
                    PropertySerializers.StringSerializer,
                    string.Empty);

        /// <summary>
        /// The default is read from the symbol rather than written as a literal, so the property
        /// and the symbol agree; here it gives 1. The symbol's setter unboxes with (int)value, so a
        /// value set through it must be a boxed int, or the cast throws InvalidCastException.
        /// </summary>
        internal int Priority { get; set; } = (int)TransitionPriorityPropertySymbol.GetDefaultValue(typeof(int));

        internal string SourceTerminalName { get; set; } = (string)SourceTerminalPropertySymbol.GetDefaultValue(typeof(string));

        /// <summary>
        /// Leaves both properties at their symbol defaults; Create uses this constructor and then
        /// hands the creation info to Init.
        /// </summary>
        public TransitionPersistenceInformation() { }

        /// <inheritdoc/>
        public override XName XmlElementName
        {
            // Pairs the element name with the functional safety namespace, matching the name in
            // the XmlParserFactoryMethod attribute on Create, so this element and its factory
            // share one XML name.
            get { return XName.Get(ElementName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName); }
        }

        /// <summary>
        /// Creates a Transition Persistence Information.
        /// </summary>
        /// <param name="elementCreateInfo">Creation information (such as from
        /// parsing <see cref="IElementCreateInfo.Element"/>).</param>
        /// <returns>The transition information.</returns>
        [XmlParserFactoryMethod(ElementName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName)]
        public static TransitionPersistenceInformation Create(
            IElementCreateInfo elementCreateInfo)
        {
            // Init receives the creation info after the property initializers have set the
            // defaults, so any values it applies overwrite them.
            TransitionPersistenceInformation result = new TransitionPersistenceInformation();
            result.Init(elementCreateInfo);

            return result;
        }
    }
}
