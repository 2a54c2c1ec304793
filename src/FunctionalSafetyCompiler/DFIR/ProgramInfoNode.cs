/*
 * Carries program-wide settings through the DFIR graph as a node: safety module type, auto-start
 * flag, document GUID, build number, fault latch time, and compile output folder and base name. It
 * only stores these values. The main constructor sets them all, and the copy path duplicates them,
 * so a copied graph keeps the same settings. Only visitors that implement IStateMachineNodeVisitor
 * reach it, through VisitProgramInfoNodeAsync.
 */
using NationalInstruments.Dfir;
using NationalInstruments.CompactRio.FunctionalSafety.Common;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler.Dfir
{
    internal class ProgramInfoNode: Node
    {
        public ProgramInfoNode(Node parentNode, SafetyModuleType moduleType, bool autoStart, Guid programGUID, int buildNumber, long faultLatchTime, string compileOutputLocation, string compileOutputBaseName)
            : base(parentNode)
        {
            AutoStart = autoStart;
            ModuleType = moduleType;
            DocumentGUID = programGUID;
            BuildNumber = buildNumber;
            FaultLatchTime = faultLatchTime;
            CompileOutputBaseName = compileOutputBaseName;
            CompileOutputLocation = compileOutputLocation;
        }

        /// <summary>
        /// Copies each of the seven settings from nodeToCopy after the base copy constructor has
        /// run.
        /// </summary>
        public ProgramInfoNode(Node newParentNode, ProgramInfoNode nodeToCopy, NodeCopyInfo copyInfo) : base(newParentNode, nodeToCopy, copyInfo)
        {
            AutoStart = nodeToCopy.AutoStart;
            DocumentGUID = nodeToCopy.DocumentGUID;
            BuildNumber = nodeToCopy.BuildNumber;
            ModuleType = nodeToCopy.ModuleType;
            FaultLatchTime = nodeToCopy.FaultLatchTime;
            CompileOutputBaseName = nodeToCopy.CompileOutputBaseName;
            CompileOutputLocation = nodeToCopy.CompileOutputLocation;
        }

        protected override Node CopyNodeInto(Node newParentNode, NodeCopyInfo copyInfo)
        {
            // The new parent is cast to Diagram, so copying under a parent that is not a Diagram
            // throws InvalidCastException.
            return new ProgramInfoNode((Diagram)newParentNode, this, copyInfo);
        }

        [ExcludeFromCodeCoverage]
        public override bool CausesDfirRootInvariantSideEffects
        {
            get { throw new NotImplementedException(); }
        }

        [ExcludeFromCodeCoverage]
        public override bool CausesRuntimeSideEffects
        {
            get { throw new NotImplementedException(); }
        }

        [ExcludeFromCodeCoverage]
        public override bool IsYielding
        {
            get { throw new NotImplementedException(); }
        }

        [ExcludeFromCodeCoverage]
        public override bool ReliesOnDfirRootInvariantState
        {
            get { throw new NotImplementedException(); }
        }

        [ExcludeFromCodeCoverage]
        public override bool ReliesOnRuntimeState
        {
            get { throw new NotImplementedException(); }
        }

        public override async Task AcceptVisitorAsync(INodeVisitor visitor)
        {
            // There is no fallback to the generic node path, so for any other visitor this method
            // completes without visiting anything.
            IStateMachineNodeVisitor stateMachineVisitor = visitor as IStateMachineNodeVisitor;

            if (stateMachineVisitor != null)
            {
                await stateMachineVisitor.VisitProgramInfoNodeAsync(this);
            }
        }

        public bool AutoStart { get; set; }

        public SafetyModuleType ModuleType { get; set; }

        public Guid DocumentGUID { get; set; }

        public int BuildNumber { get; set; }

        /// <summary>
        /// Stored as given, with no unit conversion and no range check.
        /// </summary>
        public long FaultLatchTime { get; set; }

        /// <summary>
        /// The constructor takes the location argument before the base name. Both are strings, so
        /// swapped arguments at a call site would still compile; keep that order.
        /// </summary>
        public string CompileOutputLocation { get; set; }
        public string CompileOutputBaseName { get; set; }
    }
}
