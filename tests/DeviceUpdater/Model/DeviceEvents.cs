using System;
using System.Collections.Generic;
using System.Threading;
using DeviceUpdater.Model.Device;

namespace Tests.DeviceUpdater.Model
{
    /// <summary>Collects the progress values and the finished event of one background update.</summary>
    internal class DeviceEvents
    {
        private readonly ManualResetEventSlim _done = new ManualResetEventSlim();
        public readonly List<int> Progress = new List<int>();
        public UpdateFinishedEventArgs Finished;

        public void OnProgress(object sender, UpdateProgressChangedEventArgs e) { lock (Progress) Progress.Add(e.ProgressValue); }
        public void OnFinished(object sender, UpdateFinishedEventArgs e) { Finished = e; _done.Set(); }

        /// <summary>Waits for the finished event and returns whether the update succeeded.</summary>
        public bool Wait()
        {
            if (!_done.Wait(TimeSpan.FromSeconds(20))) throw new TimeoutException("no finished event");
            return Finished.Successful;
        }
    }
}
