using System.Windows;
using System.Windows.Controls;
namespace NationalInstruments.FunctionalSafetyPlugin.Moc.View
{
    /// <summary>
    /// The type is empty and is not used.
    /// </summary>
    internal class SsmActionControl { }
}
