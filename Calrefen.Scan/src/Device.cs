using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Calrefen.Scan
{
    /// <summary>
    /// Primary object. Connects to a device, controls all device functions and receives device events.
    /// </summary>
    public class Device : IDisposable
    {
        /// <summary>
        /// These are backing delegates for the .NET events. Every add and remove recomputes the
        /// native event filter.
        /// </summary>
        private StateEventHandler _raiseStateEvent;
        private DocumentEventHandler _raiseDocumentEvent;
        private MrzEventHandler _raiseMrzEvent;
        private SnapshotCompletedEventHandler _raiseSnapshotCompletedEvent;
        private SnapshotEventHandler _raiseSnapshotEvent;
        private ProgressEventHandler _raiseProgressEvent;

        /// <summary>
        /// Provides native handle for <see cref="Calrefen.Scan.Device"/>.
        /// </summary>
        public IntPtr Handle
        {
            get
            {
                return handle;
            }
        }
        /// <summary>
        /// Feedback parameter setter.
        /// </summary>
        public Feedback Feedback
        {
            get { return feedback; }
        }
        /// <summary>
        /// Snapshot settings and action.
        /// </summary>
        public Snapshot Snapshot
        {
            get { return snapshot; }
        }

        /// <summary>
        /// Occurs when device communication state changed.
        /// </summary>
        /// <remarks>Event delegates are executed on a separate worker thread.</remarks>
        public event StateEventHandler RaiseStateEvent
        {
            add
            {
                _raiseStateEvent += value;
                // The filter is refreshed after each change so the native side only sends events
                // that have a listener.
                updateEventFilter();
            }
            remove
            {
                _raiseStateEvent -= value;
                updateEventFilter();
            }
        }
        internal virtual void OnStateChangedEvent(StateEventArgs args)
        {
            // Copying to a local first means a handler removed on another thread between the check
            // and the call cannot cause a null invocation.
            StateEventHandler handler = _raiseStateEvent;
            if (handler != null) handler(this, args);
        }

        /// <summary>
        /// Occurs when device communication state changed.
        /// </summary>
        /// <remarks>Event delegates are executed on the main thread.</remarks>
        [Obsolete("Deprecated in favor of .NET event RaiseStateEvent")]
        public StateChangedHandler OnStateChanged
        {
            get { return onStateChanged; }
            // Setting the legacy delegate replaces any earlier one. Even setting it to null
            // refreshes the filter.
            set { onStateChanged = value; updateEventFilter();  }
        }

        /// <summary>
        /// Occurs when document is placed or removed.
        /// </summary>
        /// <remarks>Event delegates are executed on a separate worker thread.</remarks>
        public event DocumentEventHandler RaiseDocumentEvent
        {
            add
            {
                _raiseDocumentEvent += value;
                updateEventFilter();
            }
            remove
            {
                _raiseDocumentEvent -= value;
                updateEventFilter();
            }
        }

        internal virtual void OnDocumentChanged(DocumentEventArgs args)
        {
            DocumentEventHandler handler = _raiseDocumentEvent;
            if (handler != null) handler(this, args);
        }

        /// <summary>
        /// Occurs when document is placed or removed.
        /// </summary>
        /// <remarks>Event delegates are executed on a separate worker thread.</remarks>
        [Obsolete("Deprecated in favor of .NET event RaiseDocumentEvent")]
        public DocumentHandler OnDocument
        {
            get { return onDocument; }
            set { onDocument = value; updateEventFilter(); }
        }

        /// <summary>
        /// Occurs when MRZ text of placed document was recieved.
        /// </summary>
        /// <remarks>Event delegates are executed on a separate worker thread.</remarks>
        public event MrzEventHandler RaiseMrzEvent
        {
            add
            {
                _raiseMrzEvent += value;
                updateEventFilter();
            }
            remove
            {
                _raiseMrzEvent -= value;
                updateEventFilter();
            }
        }

        internal virtual void OnMrzReceived(MrzEventArgs args)
        {
            MrzEventHandler handler = _raiseMrzEvent;
            if (handler != null) handler(this, args);
        }

        /// <summary>
        /// Occurs when MRZ text of placed document was recieved.
        /// </summary>
        /// <remarks>Event delegates are executed on the main thread.</remarks>
        [Obsolete("Deprecated in favor of .NET event RaiseMrzEvent")]
        public MrzHandler OnMrz
        {
            get { return onMrz; }
            set { onMrz = value; updateEventFilter(); }
        }
        /// <summary>
        /// Same as <c>OnMrz</c> but this callback will well get the result string instead of MrzEventArgs.
        /// </summary>
        /// <remarks>Event delegates are executed on a separate worker thread.</remarks>
        public MrzHandler OnMrzRaw
        {
            // This writes the same field as OnMrz and refreshes the event filter.
            set { onMrz = value; updateEventFilter(); }
        }

        /// <summary>
        /// Occurs after snapshot original completed preparation.
        /// </summary>
        /// <remarks>Event delegates are executed on a separate worker thread.</remarks>
        public event SnapshotCompletedEventHandler RaiseSnapshotCompletedEvent
        {
            add
            {
                _raiseSnapshotCompletedEvent += value;
                updateEventFilter();
            }
            remove
            {
                _raiseSnapshotCompletedEvent -= value;
                updateEventFilter();
            }
        }

        internal virtual void OnSnapshotCompletedReceived(SnapshotCompletedEventArgs args)
        {
            SnapshotCompletedEventHandler handler = _raiseSnapshotCompletedEvent;
            if (handler != null) handler(this, args);
        }

        /// <summary>
        /// Occurs when snapshot finished.
        /// </summary>
        /// <remarks>Event delegates are executed on a separate worker thread.</remarks>
        public event SnapshotEventHandler RaiseSnapshotEvent
        {
            add
            {
                _raiseSnapshotEvent += value;
                updateEventFilter();
            }
            remove
            {
                _raiseSnapshotEvent -= value;
                updateEventFilter();
            }
        }

        internal virtual void OnSnapshotReceived(SnapshotEventArgs args)
        {
            SnapshotEventHandler handler = _raiseSnapshotEvent;
            if (handler != null) handler(this, args);
        }

        /// <summary>
        /// Occurs when snapshot finished.
        /// </summary>
        /// <remarks>Event delegates are executed on the main thread.</remarks>
        [Obsolete("Deprecated in favor of .NET event RaiseSnapshotEvent")]
        public SnaphotHandler OnSnapshot
        {
            get { return onSnapshot; }
            set { onSnapshot = value; updateEventFilter(); }
        }

        /// <summary>
        /// Occurs while some long-term operations are running.
        /// </summary>
        /// <remarks>Event delegates are executed on a separate worker thread.</remarks>
        public event ProgressEventHandler RaiseProgressEvent
        {
            add
            {
                _raiseProgressEvent += value;
                updateEventFilter();
            }
            remove
            {
                _raiseProgressEvent -= value;
                updateEventFilter();
            }
        }

        /// <summary>
        /// License utitility.
        /// </summary>
        public License License { get; internal set; }

        internal virtual void OnProgressUpdated(ProgressEventArgs args)
        {
            ProgressEventHandler handler = _raiseProgressEvent;
            if (handler != null) handler(this, args);
        }

        /// <summary>
        /// Occurs while some long-term operations are running.
        /// </summary>
        /// <remarks>Event delegates are executed on the main thread.</remarks>
        [Obsolete("Deprecated in favor of .NET event ProgressUpdated")]
        public ProgressHandler OnProgress
        {
            get { return onProgress; }
            set { onProgress = value; updateEventFilter(); }
        }

        private StateChangedHandler onStateChanged = null;
        private DocumentHandler onDocument = null;
        private MrzHandler onMrz = null;
        private SnaphotHandler onSnapshot = null;
        private ProgressHandler onProgress = null;
        private Feedback feedback = null;
        private Snapshot snapshot = null;
        /// <summary>
        /// Both MRZ flags start as true, so a first RaiseMrzEvent subscriber enables both MRZ bits.
        /// </summary>
        private bool mrzOnTriggerEventsEnabled = true;
        private bool mrzOnRequestEventsEnabled = true;

        /// <summary>
        /// This is zero until NewDevice succeeds, and all wrapper classes read it at call time.
        /// </summary>
        internal IntPtr handle = IntPtr.Zero;

        /// <summary>
        /// Provides whether MRZ auto-trigger event will observed or not.
        /// 
        /// This field is deprecated. Please do not use it any longer. For enabling
        /// MRZ auto trigger events, the device session id must be set.
        /// </summary>
        public bool MrzAutoTriggerEnabled
        {
            get { return mrzOnTriggerEventsEnabled; }
            // Both branches refresh the filter, so assigning the current value also resends the
            // mask.
            set {
                  if (mrzOnTriggerEventsEnabled != value) {
                        mrzOnTriggerEventsEnabled = value;
                        updateEventFilter();
                  } else {
                        mrzOnTriggerEventsEnabled = value;
                        updateEventFilter();
                  }
            }
        }

        /// <summary>
        /// Provides whether MRZ events on request  will observed or not.
        /// </summary>
        public bool MrzOnRequestEventsEnabled
        {
            get { return mrzOnRequestEventsEnabled; }
            set {
                  if (mrzOnRequestEventsEnabled != value) {
                        mrzOnRequestEventsEnabled = value;
                        updateEventFilter();
                  } else {
                        mrzOnRequestEventsEnabled = value;
                        updateEventFilter();
                  }
            }
        }

        /// <summary>
        /// This builds one bit mask from all current listeners. A legacy delegate and its .NET
        /// event share a bit, so either keeps that event on. Legacy OnMrz uses 0x04, while
        /// RaiseMrzEvent uses 0x40 and 0x80, each gated by its MRZ flag.
        /// </summary>
        private void updateEventFilter()
        {
            uint filter = 0;
            if (OnStateChanged != null) filter |= 0x01;
            if (_raiseStateEvent != null) filter |= 0x01;
            if (OnDocument != null) filter |= 0x02;
            if (_raiseDocumentEvent != null) filter |= 0x02;
            if (OnMrz != null) filter |= 0x04;
            if (_raiseMrzEvent != null && mrzOnTriggerEventsEnabled) filter |= 0x40;
            if (_raiseMrzEvent != null && mrzOnRequestEventsEnabled) filter |= 0x80;
            if (OnSnapshot != null) filter |= 0x08;
            if (_raiseSnapshotEvent != null) filter |= 0x08;
            if (OnProgress != null) filter |= 0x10;
            if (_raiseProgressEvent != null) filter |= 0x10;
            if (_raiseSnapshotCompletedEvent != null) filter |= 0x20;
            // The whole mask is sent each time, so bits for removed listeners are cleared.
            ScanApiNative.DeviceSetEventFilter(handle, filter);
        }

        /// <summary>
        /// Creates a new <see cref="Calrefen.Scan.Device"/> instance. <c>identifier</c> should be previously obtained
        /// by calling <see cref="Calrefen.Scan.Runtime.FindDevices"/>.
        /// </summary>
        /// <example>This sample connects to the first valid device.
        /// <code>
        /// IEnumerator i = D2000.Runtime.FindDevices().GetEnumerator();
        /// if (i.MoveNext())
        /// {
        ///     scandev = new D2000.Device((string)i.Current);
        /// }
        /// else
        /// {
        ///     // create device as "X-COM"
        ///     scandev = new D2000.Device(null);
        /// }
        /// </code>
        /// </example>
        /// <remarks>If no device as specified can be found, property <see cref="Calrefen.Scan.State"/> will return
        /// <c>Unplugged</c>.</remarks>
        /// <param name="identifier">Device reference string.</param>
        /// <exception cref="Calrefen.Scan.ApiException">Method failed due to an error. See <c>Description</c>.</exception>
        public Device(string identifier)
        {
            IntPtr identifierPtr = IntPtr.Zero;
            try
            {
                IntPtr newHandle = IntPtr.Zero;
                // A null identifier passes a zero pointer to NewDevice instead of a string.
                if (identifier != null)
                    identifierPtr = Marshal.StringToHGlobalAnsi(identifier);
                // The native call gets an ANSI copy of the identifier, which the finally block
                // frees whether or not creation succeeds.
                newHandle = ScanApiNative.NewDevice(identifierPtr);
                ApiException.AssertNotZero(newHandle);
                // AssertNotZero throws first when creation fails, so a zero handle is never
                // registered or stored.
                Runtime.devices[newHandle] = this;
                handle = newHandle;
            }
            finally
            {
                if (identifierPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(identifierPtr);
                }
            }
            // These helpers are only created after a successful NewDevice, because a failure
            // throws before reaching them.
            feedback = new Feedback(this);
            snapshot = new Snapshot(this);
            License = new License(this);
        }

        /// <summary>
        /// Asynchronously opens the connection.
        /// </summary>
        /// <exception cref="Calrefen.Scan.ApiException">Method failed due to an error. See <c>Description</c>.</exception>
        public void Open()
        {
            // This returns without waiting. Watch State or the state event for the connection
            // result.
            ScanApiNative.DeviceOpen(handle);
        }

        /// <summary>
        /// Closes the device.
        /// </summary>
        /// <exception cref="Calrefen.Scan.ApiException">Method failed due to an error. See <c>Description</c>.</exception>
        public void Close()
        {
            ScanApiNative.DeviceClose(handle);
        }

        /// <value><c>true</c> if device has been plugged in, <c>false</c> otherwise.</value>
        public bool Plugged
        {
            // Any non-zero native value means the device is plugged in.
            get { return ScanApiNative.DeviceIsPlugged(handle) != 0; }
        }

        /// <summary>
        /// This sets the session id in your devices. This is necessary for enabling
        /// MRZ events as well as debugging purposes.
        /// </summary>
        /// <param name="session_id">Session ID given by CALREFEN since version 2.9.</param>
        public void SetSessionId(string session_id)
        {
            ScanApiNative.DeviceSetSessionId(handle, session_id);
        }

        /// <value>Active key-value pair collection of device properties.</value>
        public Dictionary Properties
        {
            get
            {
                // Each read fetches a new native dictionary and wraps it. A zero pointer throws
                // ApiException.
                IntPtr dic = ScanApiNative.DeviceGetProperties(handle);
                ApiException.AssertNotZero(dic);
                return new Dictionary(dic);
            }
        }
        /// <value><c>CommState</c> of current device connection.</value>
        public CommState State
        {
            // The native value is cast to CommState without a range check.
            get { return (CommState)ScanApiNative.DeviceGetState(handle); }
        }

        /// <summary>
        /// Returns human readable non-volatile memory size of the device.
        /// </summary>
        /// <returns>Non-volatile memory size of the device.</returns>
        public int PersistentGetSize()
        {
            return ScanApiNative.DevicePersistentGetSize(handle);
        }

        /// <summary>
        /// Reads identified settings of non-volatile device memory.
        /// <param name="offset">Position of non-volatile device memory.</param>
        /// <param name="size">Size of setting to read from memory.</param>
        /// <exception cref="Calrefen.Scan.ApiException">Method failed due to an error. See <c>Description</c>.</exception>
        /// </summary>
        public byte[] PersistentGetData(int offset, int size)
        {
            // The buffer has the requested size. A negative size throws OverflowException before
            // the native call.
            byte[] data = new byte[size];
            ApiException.AssertTrue(ScanApiNative.DevicePersistentGetData(handle, data, offset, size));
            return data;
        }

        /// <summary>
        /// Writes identified settings to non-volatile device memory.
        /// <param name="offset">Position in non-volatile device memory.</param>
        /// <param name="size">Amount of bytes to write to memory.</param>
        /// <param name="data">Data block to store (the block is copied to device context).</param>
        /// <exception cref="Calrefen.Scan.ApiException">Method failed due to an error. See <c>Description</c>.</exception>
        /// </summary>
        public void PersistentSetData(byte[] data, int offset, int size)
        {
            // size is passed as given, independently of data.Length.
            ApiException.AssertTrue(ScanApiNative.DevicePersistentSetData(handle, data, offset, size));
        }

        /// <summary>
        /// Updates the device firmware.
        /// <param name="data">Data block.</param>
        /// <exception cref="Calrefen.Scan.ApiException">Method failed due to an error. See <c>Description</c>.</exception>
        /// </summary>
        public void UpdateFirmware(byte[] data)
        {
            // The array is pinned so the native side has a fixed address during the update. The
            // pin is released even if the update fails.
            GCHandle pinnedData = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                IntPtr pUpdateData = pinnedData.AddrOfPinnedObject();
                ApiException.AssertTrue(ScanApiNative.DeviceUpdateFirmware(handle, pUpdateData, data.Length, IntPtr.Zero));
            }
            finally
            {
                pinnedData.Free();
            }
        }
        /// <summary>
        /// Aborts all currently running long term operations.
        /// <exception cref="Calrefen.Scan.ApiException">Method failed due to an error. See <c>Description</c>.</exception>
        /// </summary>
        public void AbortLongTermOperation()
        {
            // A zero native result throws ApiException with the native message and code.
            ApiException.AssertTrue(ScanApiNative.DeviceAbortLongTermOperation(handle));
        }

        /// <summary>
        /// Reboots the device.
        /// <exception cref="Calrefen.Scan.ApiException">Method failed due to an error. See <c>Description</c>.</exception>
        /// </summary>
        public void Reboot()
        {
            ApiException.AssertTrue(ScanApiNative.DeviceReboot(handle));
        }

        /// <summary>
        /// Forces the device to deliver the MRZ result when it is ready.
        /// <exception cref="Calrefen.Scan.ApiException">Method failed due to an error. See <c>Description</c>.</exception>
        /// </summary>
        public void RequestMrz()
        {
            ApiException.AssertTrue(ScanApiNative.DeviceRequestMrz(handle));
        }

        /// <summary>
        /// <para>Close and release all resources associated with this device instance, do not use this
        /// object after calling this method. See .NET Design Guidelines for more information.</para>
        /// <para>This method will not be called in COM context.</para>
        /// </summary>
        public void Dispose()
        {
            // A second call finds the handle unregistered and returns. The first only closes if
            // the device is not already closed, then clears the legacy delegates before stopping
            // the native events.
            if (!Runtime.devices.ContainsKey(handle))
                return;
            if (State != CommState.Closed)
                Close();
            onDocument = null;
            onMrz = null;
            onProgress = null;
            onSnapshot = null;
            onStateChanged = null;
            // A zero filter is sent directly, because updateEventFilter would still count the .NET
            // handlers that are removed below.
            ScanApiNative.DeviceSetEventFilter(handle, 0);
            if (_raiseDocumentEvent != null)
            {
                // GetInvocationList returns a copy, so removing handlers while looping over it
                // works.
                foreach (var d in _raiseDocumentEvent.GetInvocationList())
                {
                    _raiseDocumentEvent -= (DocumentEventHandler)d;
                }
            }
            if (_raiseProgressEvent != null)
            {
                foreach (var d in _raiseProgressEvent.GetInvocationList())
                {
                    _raiseProgressEvent -= (ProgressEventHandler)d;
                }
            }
            if (_raiseStateEvent != null)
            {
                foreach (var d in _raiseStateEvent.GetInvocationList())
                {
                    _raiseStateEvent -= (StateEventHandler)d;
                }
            }
            if (_raiseMrzEvent != null)
            {
                foreach (var d in _raiseMrzEvent.GetInvocationList())
                {
                    _raiseMrzEvent -= (MrzEventHandler)d;
                }
            }
            if (_raiseSnapshotEvent != null)
            {
                foreach (var d in _raiseSnapshotEvent.GetInvocationList())
                {
                    _raiseSnapshotEvent -= (SnapshotEventHandler)d;
                }
            }
            // The native object is freed last, after every call that uses the handle. The handle
            // is unregistered first, and the finalizer is suppressed so it is not freed again.
            Runtime.devices.Remove(handle);
            ScanApiNative.ObjectFree(handle);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// <para>Close and release all resources associated with this device instance. Called when reference
        /// no more used. See .NET Design Guidelines for more information.</para>
        /// <para>This method will be called in COM context.</para>
        /// </summary>
        ~Device()
        {
            // This runs on the finalizer thread. It only closes if the device is not already
            // closed.
            if (State != CommState.Closed)
                Close();
            onDocument = null;
            onMrz = null;
            onProgress = null;
            onSnapshot = null;
            onStateChanged = null;
            // Here the filter is recomputed from the .NET handlers that remain, not forced to
            // zero.
            updateEventFilter();
            // The handle is unregistered before the native object behind it is freed.
            Runtime.devices.Remove(handle);
            ScanApiNative.ObjectFree(handle);
        }
    }
}
