using NationalInstruments.SourceModel;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor
{
    /// <summary>
    /// Functional safety plugin documentation class
    /// </summary>
    internal class FsPluginDocumentation : IDocumentation
    {
        /// <summary>
        /// Name, Description and InstanceName all return this one value.
        /// </summary>
        private readonly string _documentationName = string.Empty;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="documentationName">Name of the documentation</param>
        public FsPluginDocumentation(string documentationName)
        {
            // The given name is stored as is; a null argument replaces the empty default.
            _documentationName = documentationName;
        }

        /// <summary>
        /// Get documentation name
        /// </summary>
        public string Name
        {
            get
            {
                return _documentationName;
            }
        }

        /// <summary>
        /// Get documentation description
        /// </summary>
        public string Description
        {
            get
            {
                return _documentationName;
            }
        }

        /// <summary>
        /// Get instance name
        /// </summary>
        public string InstanceName
        {
            get
            {
                return _documentationName;
            }
        }
    }
}
