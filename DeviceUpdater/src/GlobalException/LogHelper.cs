using System;

namespace DeviceUpdater.GlobalException
{
    /// <summary>
    /// State shared by the log lines of the whole program.
    /// </summary>
    public static class LogHelper
    {
        /// <summary>
        /// Start of the running firmware update; durations in the log count from here.
        /// </summary>
        public static DateTime UpdateStart { get; set; }
    }
}
