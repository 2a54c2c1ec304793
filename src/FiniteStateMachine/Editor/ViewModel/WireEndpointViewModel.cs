/*
 * Bindable wrapper around one WireTerminal that exposes the X and Y of its joint, reading 0 when
 * the terminal has no joint. It keeps no copy of the position, so reads give the joint's current
 * values. It raises PropertyChanged only when NotifyPropertyChanged is called, as
 * SplineWireViewModel does when the wire's Joints change.
 */
using System.ComponentModel;
using NationalInstruments.SourceModel;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor.ViewModel
{
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public class WireEndpointViewModel : INotifyPropertyChanged
    {
        private WireTerminal _terminal;

        public WireEndpointViewModel(WireTerminal terminal)
        {
            _terminal = terminal;
        }

        public WireTerminal Terminal
        {
            get { return _terminal; }
        }

        public WireJoint Joint
        {
            get { return Terminal.Joint; }
        }

        public double JointX
        {
            get { return Joint?.X ?? 0; }
        }

        public double JointY
        {
            get { return Joint?.Y ?? 0; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        internal void NotifyPropertyChanged(string changedProperty)
        {
            OnPropertyChanged(changedProperty);
        }

        protected virtual void OnPropertyChanged(string changedProperty)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(changedProperty));
            }
        }
    }
}
