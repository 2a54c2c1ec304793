/*
 * Forward mutation that runs over each listed configuration element in the common
 * functional-safety namespace and replaces its OverCurrentFailSafe attribute with an
 * OverCurrentRecover attribute set to "0". The outer loop walks the configuration names and the
 * inner loop walks every matching descendant. The attribute swap is the only change made, and the
 * return value reports whether any element was touched.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using NationalInstruments.SourceModel.Mutation;

namespace NationalInstruments.CompactRio.FunctionalSafety.Common
{
    /// <summary>
    /// On 4.9.2, added a new attribute called OverCurrentRecover.
    /// Mutation needed to add the new attribute to output OC type modules.
    /// </summary>
    public class OverCurrentFaultMutation : ForwardMutation
    {
        private static readonly string _version = "4.9.2f0";
        private static readonly DateTime _date = new DateTime(2017, 12, 8);
        /// <summary>
        /// Local names of the elements to search. An element whose name is not in this list keeps
        /// its old attribute unchanged.
        /// </summary>
        private static readonly List<string> _configurationsThatHaveOverCurrentRecover = new List<string>() { 
            "InputTestPulseConfiguration",
            "DualInputTestPulseConfiguration",
            "BasicDigitalOutputConfiguration",
            "ExternalReadbackConfiguration",
            "InternalOutputTestPulseConfiguration",
            "ExternalOutputTestPulseConfiguration",
            "DualOutputConfiguration",
            "DualOutputTestPulseInternalConfiguration",
            "DualOutputTestPulseExternalConfiguration" };

        /// <summary>
        /// Initializes a new instance of the <see cref="OverCurrentFaultMutation"/> class.
        /// </summary>
        public OverCurrentFaultMutation() : base(version: _version, date: _date) { }

        /// <inheritdoc />
        public override bool MutateForward(ref XElement rootElement,
            out IDictionary<string, Version> addedNamespaces)
        {
            addedNamespaces = null;
            bool mutated = false;

            foreach (string moduleConfigName in _configurationsThatHaveOverCurrentRecover)
            {
                foreach (XElement moduleConfig in rootElement.Descendants(XName.Get(moduleConfigName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName)))
                {
                    // The old attribute's value is discarded, so every converted element gets "0"
                    // no matter what it held before.
                    if (CheckAndRemoveAttribute(moduleConfig, "OverCurrentFailSafe"))
                    {
                        XAttribute overCurrentAttribute = new XAttribute("OverCurrentRecover", "0");
                        moduleConfig.Add(overCurrentAttribute);
                        mutated = true;
                    }
                }
            }      

            return mutated;
        }

        /// <summary>
        /// Looks up an attribute that has no namespace, removes it if it is present, and returns
        /// whether it was there. Detection and removal therefore happen in one step.
        /// </summary>
        private static bool CheckAndRemoveAttribute(XElement element, string attributeName)
        {
            XAttribute attribute = element.Attribute(XName.Get(attributeName));
            if (attribute == null)
            {
                return false;
            }

            attribute.Remove();
            return true;
        }
    }
}
