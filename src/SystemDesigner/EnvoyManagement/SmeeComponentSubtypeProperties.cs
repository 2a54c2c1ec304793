/*
 * Defines the persisted content element for SMEE subtype properties. It carries no data of its own
 * and reports IsPersisted as true. It is built through Create, either by SmeeComponentSubtype for
 * new elements or by the XML parser through the factory attribute.
 */
using NationalInstruments.CompactRio.FunctionalSafety.Common;
using NationalInstruments.Core;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;
using NationalInstruments.ComponentEditor.SourceModel;

namespace NationalInstruments.CompactRio.FunctionalSafety.SystemDesigner.EnvoyManagement
{
    internal class SmeeComponentSubtypeProperties : Content, IProvideComponentProperties
    {
        /// <summary>
        /// One constant names both XmlElementName and the parser factory attribute, which keeps the
        /// written and parsed element names the same.
        /// </summary>
        private const string XmlElementNameString = @"SmeeComponentSubtypeProperties";
        public override System.Xml.Linq.XName XmlElementName => System.Xml.Linq.XName.Get(XmlElementNameString, FunctionalSafetyNamespaceSchema.ParsableNamespaceName);

        public bool IsPersisted
        {
            get { return true; }
        }
        /// <summary>
        /// Creates a new instance of SmeeComponentSubtypeProperties from a createInfo
        /// </summary>
        /// <param name="createInfo">Instructions for properly initializing the element</param>
        /// <returns>The element initialized according to createInfo</returns>
        [XmlParserFactoryMethod(XmlElementNameString, "http://www.ni.com/CompactRio/FunctionalSafety/Common")]
        public static SmeeComponentSubtypeProperties Create(IElementCreateInfo createInfo)
        {
            var result = new SmeeComponentSubtypeProperties();
            // Init applies createInfo after construction; the element is returned only once it is
            // initialized.
            result.Init(createInfo);
            return result;
        }
    }
}
