using NationalInstruments.Core;
using NationalInstruments.SourceModel;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model.Configurations
{
    /// <summary>
    /// A class used for avoid the reparenting of a configuration to a different channel type.
    /// </summary>
    public abstract class ChannelConfigurationBase<T> : ChannelConfiguration
        where T : IOChannel
    {
        /// <inheritdoc/>
        public override void ReparentUnder(Element newOwner)
        {
          // The base reparent runs first, so Parent already refers to the new owner when the type
          // check runs.
          base.ReparentUnder(newOwner);
          // The owner must be T or derive from it; a mismatch is logged through an assert rather
          // than by throwing.
          Log.Assert(385054879, Parent.GetType().IsSubclassOf(typeof(T)) || Parent.GetType() == typeof(T), "This configuration does not support the type that it is being instantiated with");
        }

        /// <summary>
        /// The parent IOChannel.
        /// </summary>
        public T Parent
        {
            // This is a direct cast, so an owner that is not a T throws InvalidCastException.
            get { return (T)Owner; }
        }
    }
}
