// Stand-in for the host framework (NationalInstruments.SourceModel): model types an element visitor names but this plug-in never holds.
namespace NationalInstruments.SourceModel
{
    public class PropertyNode { }

    public interface ITargetScope { }

    public class ManhattanWireJoint : WireJoint { }

    public class ConfigurableTerminal { }

    public class ConfigurableNode { }

    public class Icon { }

    public class DataAccessor { }

    public class DataItem { }

    public interface ILiteralModel { }

    public class MergeScript { }

    public class SourceFileBase { }
}

namespace NationalInstruments.MocCommon.SourceModel
{
    public class MocCommonMethodCall { }
}
