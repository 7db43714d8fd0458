/*
 * Declares log callbacks, in event-args style and in a deprecated level-plus-message form.
 */
using System;

namespace Calrefen.Scan
{
	public delegate void LogEventHandler(object sender, LogEventArgs args);
	[System.Obsolete("Deprecated in favor of .NET event handler LogEventHandler", false)]
	public delegate void LogHandler(LogLevel logLevel, string message);
}
