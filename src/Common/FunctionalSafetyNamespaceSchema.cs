using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Reflection;
using NationalInstruments.CompactRio.FunctionalSafety.Resources;
using NationalInstruments.DynamicProperties;
using NationalInstruments.SourceModel.Persistence;

namespace NationalInstruments.CompactRio.FunctionalSafety.Common
{
    /// <summary>
    /// The version given in the attribute must stay equal to CurrentVersion.
    /// </summary>
    [ParsableNamespaceSchema("http://www.ni.com/CompactRio/FunctionalSafety/Common", "6.0.0f0")]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public sealed class FunctionalSafetyNamespaceSchema : NamespaceSchema
    {
        /// <summary>
        /// The XML namespace.
        /// </summary>
        public const string ParsableNamespaceName = "http://www.ni.com/CompactRio/FunctionalSafety/Common";

        /// <summary>
        /// The current version.
        /// </summary>
        public const string CurrentVersion = "6.0.0f0";

        /// <summary>
        /// The mutations that upgrade files saved before their versions.
        /// </summary>
        private readonly IXmlMutation[] _mutations = { new OverCurrentFaultMutation(), new WireCommentToTransitionConditionMutation() };

        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionalSafetyNamespaceSchema"/> class.
        /// </summary>
        public FunctionalSafetyNamespaceSchema() : base(Assembly.GetExecutingAssembly())
        {
            // Version comes from the assembly, not from CurrentVersion.
            Version = Assembly.GetExecutingAssembly().GetName().Version;
        }

        /// <summary>
        /// Gets the feature set name associated with this Finite State Machine.
        /// </summary>
        public override string FeatureSetName
        {
            get { return LocalizedStrings.FunctionalSafetyFeatureSetName; }
        }

        /// <summary>
        /// The namespace implmented by this <see cref="T:NationalInstruments.SourceModel.Persistence.NamespaceSchema" />
        /// </summary>
        public override string NamespaceName
        {
            get { return FunctionalSafetyNamespaceSchema.ParsableNamespaceName; }
        }

        /// <summary>
        /// Gets the mutations to upgrade from a down level version of the XML namespace.
        /// </summary>
        public override IEnumerable<IXmlMutation> Mutations
        {
            get { return _mutations; }
        }
    }
}
