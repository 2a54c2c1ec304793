/*
 * Structure view subtype that adds no members or behavior of its own.
 */
using NationalInstruments.Design;

namespace NationalInstruments.FunctionalSafetyPlugin.Moc.View
{
    internal class CompoundStateControl : StructureView
    {
    }
}
