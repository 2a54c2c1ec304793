using NationalInstruments.SourceModel.Mutation;
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using NationalInstruments.DynamicProperties;

namespace NationalInstruments.CompactRio.FunctionalSafety.Common
{
    /// <summary>
    /// On 4.9.2, added TransitionCondition element with an attribute for condition string.
    /// Mutation needed for wires that had comment previously. 
    /// </summary>
    public class WireCommentToTransitionConditionMutation : ForwardMutation
    {
        /// <summary>
        /// Applies to files older than 4.9.2f0.
        /// </summary>
        private static readonly string _version = "4.9.2f0";
        private static readonly DateTime _date = new DateTime(2017, 12, 13);
        private static readonly string _transitionConditionNamespace = "http://www.ni.com/CompactRio/FunctionalSafety/Common";
        private static readonly string _wireCommentNamespace = "http://www.ni.com/PlatformFramework";
        /// <summary>
        /// Renames child WireComment elements to TransitionCondition in the common namespace; the
        /// last version argument bounds the range the rename covers.
        /// </summary>
        private readonly ElementRenameMutation _renameWireCommentMutation =
                new ElementRenameMutation(XName.Get("WireComment", _wireCommentNamespace),
                    XName.Get("TransitionCondition", _transitionConditionNamespace),
                    VersionExtensions.Parse(_version),
                    _date,
                    MutationAttributes.ChildOnly,
                    VersionExtensions.Parse("6.0.0d0"));

        /// <summary>
        /// Initializes a new instance of the <see cref="WireCommentToTransitionConditionMutation"/> class.
        /// </summary>
        public WireCommentToTransitionConditionMutation() : base(version: _version, date: _date) { }

        /// <inheritdoc />
        public override bool MutateForward(ref XElement rootElement,
            out IDictionary<string, Version> addedNamespaces)
        {
            addedNamespaces = null;
            bool mutated = false;

            // Should only be one diagram in the program info. This is a sanity check before we do the rename below.
            if (rootElement.Descendants(XName.Get("FiniteStateMachineDefinition", 
                    FunctionalSafetyNamespaceSchema.ParsableNamespaceName)).HasExactly(1))
            {
                // addedNamespaces stays null when the check fails.
                mutated = _renameWireCommentMutation.MutateForward(ref rootElement, out addedNamespaces);
            }

            return mutated;
        }
    }
}
