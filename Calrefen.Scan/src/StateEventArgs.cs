using System;

namespace Calrefen.Scan
{
    /// <summary>
    /// Event delegate for <see cref="OnStateChangedHandler"/>.
    /// </summary>
    public class StateEventArgs : EventArgs
    {
        /// <summary>
        /// Current device communication state.
        /// </summary>
        public readonly CommState State;
        /// <summary>
        /// Only the library creates these args, and State cannot change after construction.
        /// </summary>
        internal StateEventArgs(CommState state)
        {
            State = state;
        }
    }
}
