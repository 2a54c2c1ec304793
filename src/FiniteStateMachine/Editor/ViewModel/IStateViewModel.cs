/*
 * Pairs one IState with editable name and signal-value text, and raises property change
 * notifications so bound views can refresh.
 */
using System.ComponentModel;
using NationalInstruments.Core;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor.ViewModel
{
    internal interface IStateViewModel : IViewModel, IQueryService, INotifyPropertyChanged
    {
        /// <summary>
        /// Source-model state; IState also declares its own Name and SignalValues.
        /// </summary>
        IState StateModel { get; }
        string StateName { get; set; }
        string SignalValues { get; set; }
        SyntaxLanguage Language { get; }
    }
}
