using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace Calrefen.Scan
{
	/// <summary>
	/// <para>Global static methods used to influence the state of the runtime library.</para>
	/// <para>This includes functions for controlling logging.</para>
	/// </summary>
	/// <category>utilities</category>
	public class Runtime
	{
		/// <summary>
		/// <para><c>static LogEventHandler RaiseLogEvent;</c></para>
		/// <para>Logging event for .Net language convention.</para>
		/// <para>Callbacks registered will receive <see cref="LogEventArgs" />.</para>
		/// </summary>
		public static event LogEventHandler RaiseLogEvent
		{
			add
			{
				// Locking on the same proxy as SetLogHandler keeps the subscriber list and the
				// native registration consistent.
				lock (logProxy)
				{
					logProxy.RaiseLogEvent += value;
					logProxy.UpdateRegistration();
				}
			}
			remove
			{
				lock (logProxy)
				{
					logProxy.RaiseLogEvent -= value;
					logProxy.UpdateRegistration();
				}
			}
		}

		/// <summary>
		/// <para>Log callback handler delegate invocation function. Add or remove a handler to activate it.</para>
		/// <para>The callback function will be called any and every time a log message is produced that exceeds the current LogMaxLevel value.</para>
		/// </summary>
		[Obsolete("Deprecated in favor of .NET event LogMessageReceived", false)]
		public static LogHandler OnLog
		{
			set
			{
				logProxy.SetLogHandler(value);
			}
		}

		/// <summary>
		/// <para>Log level to set for handling messages. Using a callback or event will receive log messages coming in with a log level less than or equal to this value.</para>
		/// </summary>
		public static LogLevel MaxLogLevel
		{
			set
			{
				ScanApiNative.SetLogMaxLevel((uint)value);
			}
		}

		/// <summary>
		/// <para><c>static string ProgressMessage;</c></para>
		/// <para>string property, if any, that was provided on <see cref="ProgressEventHandler" />.</para>
		/// <para>This is tracked accross library calls.</para>
		/// </summary>
		public static string ProgressMessage
		{
			get
			{
				return lastProgressMessage;
			}
		}

		/// <summary>
		/// <para><c>static Dictionary Properties;</c></para>
		/// <para>Report properties about the library to the caller.</para>
		/// <para>See <see cref="Dictionary" />.</para>
		/// </summary>
		/// <exception cref="ApiException">Native runtime threw an error.</exception>
		public static Dictionary Properties
		{
			get
			{
				IntPtr hDict = ScanApiNative.GetProperties();
				ApiException.AssertNotZero(hDict);
				return new Dictionary(hDict);
			}
		}

		/// <summary>
		/// Check for and handle the next pending event, if any. Allow this to wait up to a specified number of milliseconds for events that occur during the call.
		/// </summary>
		/// <param name="timeoutMs">The amount of time to block and wait for an event (in milliseconds), if none is already available.</param>
		/// <returns>
		/// <see langword="true" /> If there are still events in the queue after processing this one.
		/// <see langword="false" /> If no more events are pending.
		/// </returns>
		public static bool HandleNextEvent(int timeoutMs)
		{
			// get an event and local device if there is one
			IntPtr hDev = IntPtr.Zero;
			IntPtr hEvent = IntPtr.Zero;
			// A zero type means no event arrived within the timeout, so the caller can stop
			// pumping.
			uint type = ScanApiNative.WaitForEvent(timeoutMs, out hDev, out hEvent);

			// nothing to do
			if (type == 0)
				return false;

			// handle the event
			switch (type)
			{
				// handle state update events
			case 1:

				// get the state from the event
				uint state = ScanApiNative.EventArgsGetDeviceState(hEvent);

				// update device instance on state change events
				devices[hDev].OnStateChangedEvent(new StateEventArgs((CommState)state));

				// invoke any user delegates
				if (devices[hDev].OnStateChanged != null)
				{
					devices[hDev].OnStateChanged((CommState)state);
				}
				break;

				// handle document events
			case 2:

				// get isDocument from events
				uint present = ScanApiNative.EventArgsGetDocumentPresent(hEvent);

				// update device DocumentDelegate
				devices[hDev].OnDocumentChanged(new DocumentEventArgs(present != 0));

				// invoke any user delegate
				if (devices[hDev].OnDocument != null)
				{
					devices[hDev].OnDocument((present) != 0);
				}
				break;

				// handle MRZ events
			case 4:

				// A fixed 512-byte buffer is used, so MRZ text longer than that is cut off by the
				// native side.
				IntPtr pMrz = IntPtr.Zero;

				try
				{
					// allocate some memory
					pMrz = Marshal.AllocHGlobal(512);

					// get contents from events
					ScanApiNative.EventArgsGetMrz(hEvent, pMrz, 512);

					// translate string to .NET
					if (pMrz != IntPtr.Zero)
					{
						string mrz = Marshal.PtrToStringAnsi(pMrz);

						// update device delegate 
						devices[hDev].OnMrzReceived(new MrzEventArgs(mrz));

						// invoke any user delegate
						if (devices[hDev].OnMrz != null)
							devices[hDev].OnMrz(mrz);
					}
					else
					{
						// update device delegate 
						devices[hDev].OnMrzReceived(new MrzEventArgs(""));

						// invoke any user delegate
						if (devices[hDev].OnMrz != null)
							devices[hDev].OnMrz("");
					}
				}
				finally
				{
					if (pMrz != IntPtr.Zero)
					{
						// free no longer used memory
						Marshal.FreeHGlobal(pMrz);
					}

					pMrz = IntPtr.Zero;
				}
				break;

				// handle event types that represent a snapshot completed
			case 32:

				// Only the .NET event is raised here; this event type has no delegate.
				devices[hDev].OnSnapshotCompletedReceived(new SnapshotCompletedEventArgs());
				break;

				// handle image events
			case 8:

				// convert into snapshot event args and pass to the device instance via the delegate
				uint scanFormat = ScanApiNative.EventArgsGetScanFormat(hEvent);
				// Image events in any other scan format are consumed without notifying the device.
				if (scanFormat == 2
				    || scanFormat == 1
				    || scanFormat == 4)
				{
					SnapshotEventArgs snapshot = new SnapshotEventArgs(hEvent);
					devices[hDev].OnSnapshotReceived(snapshot);

					// invoke any user delegate
					if (devices[hDev].OnSnapshot != null)
					{
						devices[hDev].OnSnapshot(snapshot.Light, snapshot.Bitmap);
					}
				}
				break;

				// handle progess events
			case 16:

				int pages, total;
				uint result_code;
				// The page count, total and result come straight from the native event; the
				// message is fetched separately below.
				ScanApiNative.EventArgsGetProgress(hEvent, out pages, out total, out result_code);

				IntPtr pProgressMessage = IntPtr.Zero;
				try
				{
					// allocate some memory
					pProgressMessage = Marshal.AllocHGlobal(512);

					// get contents from events
					ScanApiNative.EventArgsGetProgressMessage(hEvent, pProgressMessage, 512);

					// translate string to managed memory
					if (pProgressMessage != IntPtr.Zero)
					{
						// The message is stored statically so ProgressMessage reports the latest
						// value across calls and devices.
						lastProgressMessage = Marshal.PtrToStringAnsi(pProgressMessage);
					}
					else
					{
						lastProgressMessage = null;
					}
				}
				finally
				{
					if (pProgressMessage != IntPtr.Zero)
					{
						// free no longer used memory
						Marshal.FreeHGlobal(pProgressMessage);
					}

					pProgressMessage = IntPtr.Zero;
				}

				// update event chain with new progress event details, if any
				devices[hDev].OnProgressUpdated(new ProgressEventArgs(pages, total, (Result)result_code));

				// invoke any user delegate
				if (devices[hDev].OnProgress != null)
					devices[hDev].OnProgress(pages, total, (Result)result_code);
				break;

			default:
				break; // no-op
			}

			// Reaching this point means type is non-zero, so this always returns true, even for
			// unknown event types.
			return (type != 0);
		}

		// Dictionary of device instances
		internal static Dictionary<IntPtr, Device> devices = new Dictionary<IntPtr, Device>();

		/// <summary>
		/// A single proxy is shared by all callers, so handler registration is global to the
		/// process.
		/// </summary>
		static LogProxy logProxy = new LogProxy();
		static string lastProgressMessage = null;
	}
}
