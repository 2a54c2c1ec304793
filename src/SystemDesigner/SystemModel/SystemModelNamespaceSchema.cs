using System.ComponentModel.Composition;
using System.Reflection;
using System.Xml.Linq;
using NationalInstruments.CompactRio.FunctionalSafety.Resources;
using NationalInstruments.SourceModel.Persistence;

namespace NationalInstruments.CompactRio.FunctionalSafety.SystemDesigner.SystemModel
{
    /// <summary>
    /// This class defines the namespace schema the system model elements are persisted in.
    /// </summary>
    [ParsableNamespaceSchema(SystemModelNamespaceSchema.XmlNamespaceName, SystemModelNamespaceSchema.CurrentVersion)]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class SystemModelNamespaceSchema : NamespaceSchema
    {
        /// <summary>
        /// The name of the XML namespace.
        /// </summary>
        public const string XmlNamespaceName = @"http://www.ni.com/CompactRio/FunctionalSafety/SystemDesigner/SystemModel";

        /// <summary>
        /// The current version of the namespace.
        /// </summary>
        public const string CurrentVersion = @"4.8.0f0";

        /// <summary>
        /// The name of the XML namespace layer name.
        /// </summary>
        public const string NamespaceSchemaLayerName = @"http://www.ni.com/SystemDesigner/RfComms";

        /// <summary>
        /// The XML namespace value.
        /// </summary>
        public static readonly XNamespace XmlNamespace = XNamespace.Get(XmlNamespaceName);

        /// <summary>
        /// Initializes a new instance of the SystemModelNamespaceSchema class.
        /// </summary>
        public SystemModelNamespaceSchema()
            : base(Assembly.GetExecutingAssembly())
        {
        }

        /// <inheritdoc />
        public override string NamespaceName
        {
            // NamespaceName returns the same constant passed to the ParsableNamespaceSchema
            // attribute, so the two stay in step.
            get { return XmlNamespaceName; }
        }

        /// <inheritdoc />
        public override string FeatureSetName
        {
            get { return LocalizedStrings.SystemModelNamespaceSchema_UserVisibleFeatureSetName; }
        }

        /// <inheritdoc />
        public string LayerName
        {
            // The layer name is a separate constant from the namespace that elements are persisted
            // in.
            get { return NamespaceSchemaLayerName; }
        }
    }
}
