using System;

namespace DeviceUpdater.Model.Device
{
    /// <summary>
    /// Status is true when a device has been connected and false when it has been disconnected.
    /// </summary>
    public class DeviceConnectionEventArgs : EventArgs
    {
        public bool Status { get; private set; }

        public DeviceConnectionEventArgs(bool status)
        {
            Status = status;
        }
    }
}
