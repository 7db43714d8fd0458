using System;
using System.Runtime.InteropServices;

namespace Calrefen.Scan
{
	//
	// Log Message Proxy
	//

	// event handler based on .NET conventions
	class LogProxy
	{
		public LogEventHandler RaiseLogEvent;
		internal virtual void OnLogMessageReceived(LogEventArgs args)
		{
			if (RaiseLogEvent != null)
				RaiseLogEvent(this, args);
		}

		LogHandler currentHandler = null;
		LogHandler newHandler = null;
		ScanApiNative.LogHandler logHandlerProxy = null;

		public LogProxy()
		{
			logHandlerProxy = LogHandlerProxy;
		}

		/// <summary>
		/// Kept alive as a field in the constructor so the delegate handed to native code is not
		/// collected while it is registered.
		/// </summary>
		void LogHandlerProxy(uint logLevel, IntPtr messagePtr)
		{
			string msg = Marshal.PtrToStringAnsi(messagePtr);

			// check the state of the handler and propagate updates
			if (currentHandler != newHandler)
				currentHandler = newHandler;

			// callback to the user
			if (currentHandler != null)
			{
				currentHandler((LogLevel)logLevel, msg);
			}

			// fire event
			OnLogMessageReceived(new LogEventArgs((LogLevel)logLevel, msg));
		}

		public void UpdateRegistration()
		{
			// unregister old handler
			if (newHandler == null
			    && RaiseLogEvent == null)
			{
				ScanApiNative.SetLogHandler(null);
			}
			// register new handler
			else
			{
				ScanApiNative.SetLogHandler(logHandlerProxy);
			}
		}

		public void SetLogHandler(LogHandler handler)
		{
			lock (this)
			{
				newHandler = handler;
				UpdateRegistration();
			}
		}
	}
}
