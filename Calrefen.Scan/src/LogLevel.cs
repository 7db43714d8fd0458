namespace Calrefen.Scan
{
	/// <summary>
	/// Level of a log message, cast to and from the native uint level. Lower values are more severe.
	/// </summary>
	public enum LogLevel
	{
		Off,
		Fatal,
		Error,
		Warn,
		Info,
		Debug,
		Trace
	};
}
