using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel;
using NationalInstruments.Core;
using NationalInstruments.DynamicProperties;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Linq;
namespace NationalInstruments.FunctionalSafetyPlugin.Moc.SourceModel
{
    /// <summary>
    /// A node with a single input and a single output transition terminal.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class SplineNode : Node
    {
        #region Attributes

        private const string ElementName = "SplineNode";
        private NodeTerminal _input;
        private NodeTerminal _output;

        #endregion

        #region Properties

        /// <inheritdoc/>
        public override XName XmlElementName
        {
            // This name and namespace must match the XmlParserFactoryMethod attribute below, or
            // saved SplineNodes would not be read back.
            get { return XName.Get(ElementName, "http://www.ni.com/CompactRio/FunctionalSafety/Common"); }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Returns a new instance of <see cref="SplineNode"/>.
        /// </summary>
        /// <param name="elementCreateInfo">Create information from which the element will be generated.
        /// This cannot be <see langword="null"/>.</param>
        /// <returns>The new spline node element.</returns>
        [XmlParserFactoryMethod("SplineNode", "http://www.ni.com/CompactRio/FunctionalSafety/Common")]
        public static Element CreateSplineNode(IElementCreateInfo elementCreateInfo)
        {
            // The create info is not used. The constructor supplies the full fixed pair of
            // terminals.
            return new SplineNode();
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor for SplineNode.
        /// </summary>
        public SplineNode()
        {
            // The node is a 30 by 30 box. The hotspots are placed on it: input at the left edge (x
            // 0), output at the right edge (x 30), both at y 10.
            Width = 30;
            Height = 30;
            // Both terminals carry the transition type, so only transitions connect to this node.
            _input = new SplineNodeTerminal(Direction.Input,
                Transition.TransitionType, "Input", new SMPoint(0, 10));
            _output = new SplineNodeTerminal(Direction.Output,
                Transition.TransitionType, "Output", new SMPoint(30, 10));
        }
        #endregion

        #region Computed Properties

        /// <summary>
        /// An enumeration over the Components of this element. These should all be Elements.
        /// </summary>
        /// <value></value>
        public override IEnumerable<Element> Components
        {
            get
            {
                // The components are always exactly these two terminals, input first.
                yield return _input;
                yield return _output;
            }
        }

        /// <summary>
        /// Gets the input terminal of this node.
        /// </summary>
        public NodeTerminal InputTerminal
        {
            get
            {
                return _input;
            }
        }

        /// <summary>
        /// Gets the output terminal of this node.
        /// </summary>
        public NodeTerminal OutputTerminal
        {
            get
            {
                return _output;
            }
        }
        #endregion
        #region Documentation Helpers Implementation

        /// <inheritdoc />
        public override IDocumentation CreateDocumentationForTerminal(Terminal terminal)
        {
            // Terminal help is looked up through this node's host for the given terminal.
            return ResourceBasedDocumentation.Retrieve(this.Host, terminal);
        }
        #endregion

        /// <summary>
        /// Exposes the Node Terminals property.
        /// </summary>
        public static readonly PropertySymbol NodeTerminalsPropertySymbol = ExposeFixedNodeTerminalsProperty<SplineNode>(PropertySerializers.NodeTerminalsConnectedFixedReferenceSerializer);

    }
}
