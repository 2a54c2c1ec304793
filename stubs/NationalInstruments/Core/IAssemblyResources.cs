// Stand-in for the host framework (NationalInstruments.Core): how a plug-in hands the host its resources.
using System.Resources;

namespace NationalInstruments.Core
{
    /// <summary>Exported by a plug-in assembly to give the host its resource manager.</summary>
    public interface IAssemblyResources
    {
        /// <summary>Returns the assembly's resource manager.</summary>
        ResourceManager GetResources();
    }
}
