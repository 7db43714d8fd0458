using System;

namespace Calrefen.Scan
{
    /// <summary>
    /// Event delegate for <see cref="SnapshotCompletedHandler"/>.
    /// </summary>
    public class SnapshotCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// This carries no data, because the event itself signals that the snapshot is complete.
        /// </summary>
        public SnapshotCompletedEventArgs()
        {
        }
    }
}
