// Stand-in for the host framework (NationalInstruments.MocCommon.SourceModel, .VI.SourceModel, .DataTypes): function definitions, the VI wiring behaviour, data types.
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Envoys;

namespace NationalInstruments.MocCommon.SourceModel
{
    public interface IDiagramParameter
    {
    }

    /// <summary>A definition with a root diagram.</summary>
    public abstract class FunctionDefinition : Definition
    {
        protected FunctionDefinition(RootDiagram rootDiagram, bool unused)
        {
            AddComponent(rootDiagram ?? CreateNewRootDiagram());
        }

        public virtual IEnumerable<IDiagramParameter> Parameters => Enumerable.Empty<IDiagramParameter>();

        public override void AcceptVisitor(IElementVisitor visitor)
        {
            if (visitor is IFunctionDefinitionVisitor functionVisitor)
            {
                functionVisitor.VisitFunctionDefinition(this);
            }
            else
            {
                base.AcceptVisitor(visitor);
            }
        }
    }
}

namespace NationalInstruments.VI.SourceModel
{
    /// <summary>The plain wiring behaviour: makes manhattan wires and leaves tunnels as they are.</summary>
    public class VirtualInstrumentWiringBehavior : EnvoyService, IWiringBehavior
    {
        public virtual bool SupportsSegmentBranching => false;

        public virtual bool AllowsInterDiagramWiring => false;

        public virtual Wire CreateWire() => new ManhattanWire();

        public virtual void ConfigureTunnels(IEnumerable<BorderNode> tunnels)
        {
        }
    }
}

namespace NationalInstruments.DataTypes
{
    public sealed class NIType
    {
        private NIType(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public static NIType Unset { get; } = new NIType("Unset");

        internal static NIType VoidType { get; } = new NIType("Void");

        internal static NIType Int64Type { get; } = new NIType("Int64");

        public bool IsUnset() => ReferenceEquals(this, Unset);

        public override string ToString() => Name;
    }

    public static class PFTypes
    {
        public static NIType Void => NIType.VoidType;

        public static NIType Int64 => NIType.Int64Type;
    }

    public static class Factory
    {
        public static NIType Void => NIType.VoidType;
    }
}
