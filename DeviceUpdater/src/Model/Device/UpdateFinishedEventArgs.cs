using System;

namespace DeviceUpdater.Model.Device
{
    /// <summary>
    /// Result of an update. StatusText is empty unless the sender has a text of its own to show.
    /// </summary>
    public class UpdateFinishedEventArgs : EventArgs
    {
        public bool Successful { get; private set; }

        public string StatusText { get; private set; }

        public UpdateFinishedEventArgs(bool successful, string statusText = "")
        {
            Successful = successful;
            StatusText = statusText;
        }
    }
}
