using System;

namespace Calrefen.Scan
{
    /// <summary>
    /// Event delegate for <see cref="OnLogHandler"/>.
    /// </summary>
    public class LogEventArgs : EventArgs
    {
        /// <summary>
        /// Current log level.
        /// </summary>
        public readonly LogLevel LogLevel;
        /// <summary>
        /// Current log message.
        /// </summary>
        public readonly string Message;
        /// <summary>
        /// Only the library creates these args, and the level and message are fixed once created.
        /// </summary>
        internal LogEventArgs(LogLevel logLevel, string message)
        {
            LogLevel = logLevel;
            Message = message;
        }
    }
}
