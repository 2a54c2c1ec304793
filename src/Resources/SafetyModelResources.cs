using System.Resources;
using System.ComponentModel.Composition;
using NationalInstruments.Core;

namespace NationalInstruments.CompactRio.FunctionalSafety.Resources {
	/// <summary>A class that provides the application with the resource manager instance.</summary>
	[Export(typeof(IAssemblyResources))]
	[ExportMetadata("AssemblyName", "NationalInstruments.CompactRio.FunctionalSafety")]
	[ExportMetadata("ProvidedResourcesPrefix", "")]
	public class SafetyModelResources : IAssemblyResources {
		/// <summary>
		/// One static instance for the assembly, so every GetResources call returns the same
		/// manager. The base name must match the embedded resource name, or lookups throw
		/// MissingManifestResourceException.
		/// </summary>
		private static readonly ResourceManager _contextHelpResourceManager = new ResourceManager(
			"NationalInstruments.CompactRio.FunctionalSafety.Resources.Resources",
			typeof(SafetyModelResources).Assembly);

		/// <summary>Returns the resource manager instance.</summary>
		/// <returns>The ResourceManager.</returns>
		public ResourceManager GetResources() {
			return _contextHelpResourceManager;
		}
	}
}
