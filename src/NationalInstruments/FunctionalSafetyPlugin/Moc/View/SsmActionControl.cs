using System.Windows;
using System.Windows.Controls;
namespace NationalInstruments.FunctionalSafetyPlugin.Moc.View
{
    /// <summary>
    /// The type is empty and is not used by the code shown.
    /// </summary>
    internal class SsmActionControl { }
}
