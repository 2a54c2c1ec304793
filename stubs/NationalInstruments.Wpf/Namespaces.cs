// Stand-in for the host framework and the text-editor library: namespaces the editor imports but takes no type
// from. Each holds one internal type only so that the namespace exists.
namespace NationalInstruments.Svcr.SourceModel
{
    internal static class NamespaceMarker
    {
    }
}

namespace NationalInstruments.Windows
{
    internal static class NamespaceMarker
    {
    }
}

namespace ActiproSoftware.Text.Parsing
{
    internal static class NamespaceMarker
    {
    }
}
