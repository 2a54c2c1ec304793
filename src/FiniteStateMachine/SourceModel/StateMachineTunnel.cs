using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;
using NationalInstruments.CompactRio.FunctionalSafety.Common;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel
{
    /// <summary>
    /// This is a special type of tunnel used on the State Machines
    /// </summary>
    internal class StateMachineTunnel : SimpleTunnel
    {
        private const string ElementName = "StateMachineTunnel";

        /// <summary>
        /// The terminal identifier for the inner terminal.
        /// </summary>
        private const string InnerName = "i";

        /// <summary>
        /// The terminal identifier for the outer terminal.
        /// </summary>
        private const string OuterName = "o";

        /// <summary>
        /// Initializes a new instance of the <see cref="StateMachineTunnel"/> class.
        /// The paramaterless constructor for a model could be used by the LINQ
        /// reflection utilities to instantiate the model, and is required in order
        /// to support the deserialization of this model from persisted data.
        /// <para/>
        /// Note that all required components and Element properties are initialized
        /// within this constructor, so that they are always non-null and persisted
        /// Element properties will not be overriden with incorrect default values
        /// when deserialized.
        /// </summary>
        public StateMachineTunnel()
        {
            ((Terminal)this.PrimaryOuterTerminal).TerminalIdentifier = OuterName;
            ((Terminal)this.PrimaryInnerTerminals.First()).TerminalIdentifier = InnerName;
        }

        /// <summary>
        /// Creates a state machine tunnel.
        /// </summary>
        /// <param name="elementCreateInfo">Creation information (such as from
        /// parsing <see cref="IElementCreateInfo.Element"/>).</param>
        /// <returns>The tunnel.</returns>
        [XmlParserFactoryMethod(ElementName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName)]
        public static StateMachineTunnel Create(
            IElementCreateInfo elementCreateInfo)
        {
            var result = new StateMachineTunnel();
            result.Init(elementCreateInfo);

            return result;
        }

        /// <inheritdoc/>
        public override XName XmlElementName => XName.Get(ElementName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName);

        /// <inheritdoc/>
        protected override void AddParsedComponent(Element component)
        {
            if (component is BorderNodeTerminal nodeTerminal)
            {
                nodeTerminal.Primary = true;
                // Contains is a substring test, so any identifier that contains "i" is treated as
                // inner before the outer check runs.
                if (nodeTerminal.TerminalIdentifier.Contains(InnerName))
                {
                    nodeTerminal.Role = BorderNodeTerminalRole.Output;
                }
                else if (nodeTerminal.TerminalIdentifier.Contains(OuterName))
                {
                    nodeTerminal.Role = BorderNodeTerminalRole.Input;
                }

                // Remove the previous terminals when a file is parsed.
                RemoveComponent(this.Components.OfType<BorderNodeTerminal>().FirstOrDefault(t => t.Role == nodeTerminal.Role));
            }

            base.AddParsedComponent(component);
        }

        /// <inheritdoc/>
        public override IEnumerable<Element> ComponentsForGenerate(ElementGenerationOptions options)
        {
            // All components are generated, with no filtering of those the base would exclude.
            return this.Components;
        }

        /// <inheritdoc/>
        public override bool TerminalIdentifiersMatchAliasParent => false;
    }
}
