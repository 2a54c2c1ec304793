using NationalInstruments.SourceModel;
using NationalInstruments.MocCommon.SourceModel;
using NationalInstruments.Dfir;
using NationalInstruments.Dfir.Component;
using System.Xml.Linq;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Compiler
{
    /// <summary>
    /// Both constructors are private, so new roots come only from Create and copies only from Copy.
    /// </summary>
    internal sealed class SmeeRoot : ComponentRoot
    {
        private SmeeRoot(DfirRoot dfirRoot, XName targetedPlatform)
           : base(dfirRoot, targetedPlatform)
        {
        }

        /// <summary>
        /// This is the copy constructor used by Copy. The base class copies the wrapped root's
        /// state according to copyInfo.
        /// </summary>
        private SmeeRoot(ComponentRoot componentRootToCopy, NodeCopyInfo copyInfo)
            :
            base(componentRootToCopy, copyInfo)
        {
        }

        /// <summary>
        /// Factory method to create a new instance of a SmeeRoot.
        /// </summary>
        /// <param name="dfirRoot"> DFIR root to wrap</param>
        /// <param name="targetedPlatform">Target platform.</param>
        /// <returns> Newly constructed SmeeRoot</returns>
        public static SmeeRoot Create(DfirRoot dfirRoot, XName targetedPlatform)
        {
            return new SmeeRoot(dfirRoot, targetedPlatform);
        }

        /// <summary>
        /// This override returns a SmeeRoot rather than a plain ComponentRoot, so copying a root
        /// does not lose its type.
        /// </summary>
        public override NonDiagramNode Copy(NodeCopyInfo copyInfo)
        {
            return new SmeeRoot(this, copyInfo);
        }
    }
}
