using System.Diagnostics.CodeAnalysis;
using NationalInstruments.SourceModel;

namespace NationalInstruments.FunctionalSafetyPlugin.Moc.SourceModel
{
    /// <summary>
    /// A wire drawn as curves through its joints, between spline nodes.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class SplineWire : Wire
    {
    }
}
