using System;

namespace DeviceUpdater.Model.Device
{
    /// <summary>
    /// Progress of an update in percent; -1 means the progress is unknown.
    /// </summary>
    public class UpdateProgressChangedEventArgs : EventArgs
    {
        public int ProgressValue { get; private set; }

        public UpdateProgressChangedEventArgs(int progressValue)
        {
            ProgressValue = progressValue;
        }
    }
}
