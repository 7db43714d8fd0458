namespace Calrefen.FullPage
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Text;

    /// <summary>
    /// Provides methodes of the Calrefen.PageScanner_ng.Net.dll
    /// </summary>
    public class Api
    {
        #region members

        private static LogHandler useHandler = null;
        private static TOnDebug _logProxyDelegate = null;

        private static TOnDevicePlug _proxyDelegate_OnDevicePlugged = null;
        private static TOnDocumentInsert _proxyDelegate_OnDocumentPresent = null;
        private static TOnDocumentRemove _proxyDelegate_OnDocumentRemove = null;
        private static TOnOcrPresent _proxyDelegate_OnOcr = null;
        private static TOnMsrPresent _proxyDelegate_OnMsr = null;
        private static TOnBarcodePresent _proxyDelegate_OnBarcode = null;
        private static TOnTouchDisplay _proxyDelegate_OnTouchDisplay = null;

        private static short _jpegQuality = 80;
        private static short _pngCompression = 5;

        #endregion

        #region logging
        private static void _logProxy(int Timestamp, string Thread, string Domain, int Level, string Function, string Message)
        {
            // Level values outside the LogLevel enum keep the "?????" marker instead of failing.
            string snippet = "?????";
            switch ((LogLevel)Level)
            {
                case LogLevel.Off:
                    snippet = "OFF  ";
                    break;
                case LogLevel.Fatal:
                    snippet = "FATAL";
                    break;
                case LogLevel.Error:
                    snippet = "ERROR";
                    break;
                case LogLevel.Warn:
                    snippet = "WARN ";
                    break;
                case LogLevel.Info:
                    snippet = "INFO ";
                    break;
                case LogLevel.Debug:
                    snippet = "DEBUG";
                    break;
                case LogLevel.Trace:
                    snippet = "TRACE";
                    break;
            }

            // Placeholder {2} (Domain) is skipped on purpose by the format string, so the domain
            // never reaches the output; the level snippets are padded to five characters to keep
            // columns aligned.
            string output = string.Format("{0} [{1}] {3} {4} : {5}", Timestamp, Thread, Domain, snippet, Function, Message);
            if (useHandler != null)
            {
                useHandler(output);
            }
        }

        /// <summary>
        /// Enable or disable logging for diagnostics
        /// </summary>
        /// <param name="handler">function pointer to the log-handler. Use null to disable logging.</param>
        /// <param name="maxLevel">maximum log-level to print.</param>
        public static void SetLogging(LogHandler handler, LogLevel maxLevel)
        {
            // Native logging is detached first and the old delegate dropped, so a switch of
            // handler never leaves the native side pointing at a released delegate. The level 16
            // passed here applies only while no callback is set.
            Dll.SetupDebug(null, (int)LogLevel.Off);
            _logProxyDelegate = null;

            useHandler = handler;

            if (handler != null)
            {
                // The native side keeps only a raw function pointer, so the delegate is held in a
                // static field; a delegate held only as a local could be garbage collected while
                // the native code still calls it.
                _logProxyDelegate = new TOnDebug(_logProxy);
                Dll.SetupDebug(_logProxyDelegate, (int)maxLevel);
            }
        }
        #endregion

        #region error detection

        internal static string getLastPSAError(ref Result result)
        {
            int buffersize = 512;
            var buffer = new byte[buffersize];
            // The first byte is zeroed so a native call that writes nothing still yields an empty
            // string.
            buffer[0] = 0;
            GCHandle pinned = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            IntPtr ptr = pinned.AddrOfPinnedObject();

            // The buffer stays pinned only for the native call; after Free the GC may move it, so
            // it is read only through the managed array.
            Dll.GetLastPSAError(ref result, ptr, buffersize);

            pinned.Free();

            return Tools.CstrToString(buffer);
        }

        #endregion

        #region events

        #region OnDevicePlugged

        private static event EventHandler<PlugEventArgs> _private_OnDevicePlugged;

        private static void _proxy_OnDevicePlugged(bool plugged)
        {
            var handler = _private_OnDevicePlugged;
            if (handler != null) handler(null, new PlugEventArgs((plugged ? PlugState.Plugged : PlugState.Unplugged)));
        }

        /// <summary>
        /// Occurs when the device is plugged in or out.
        /// </summary>
        public static event EventHandler<PlugEventArgs> OnDevicePlugged
        {
            add
            {
                // The proxy delegate is created once and kept for the process lifetime, so the
                // pointer handed to native code stays valid across later add/remove cycles.
                if (_proxyDelegate_OnDevicePlugged == null) _proxyDelegate_OnDevicePlugged = new TOnDevicePlug(_proxy_OnDevicePlugged);
                // The native callback is registered only on the transition from no subscribers to
                // one; more subscribers just join the managed event.
                if (_private_OnDevicePlugged == null)
                    Dll.SetupOnDevicePlugCallback(_proxyDelegate_OnDevicePlugged);

                _private_OnDevicePlugged += value;
            }
            remove
            {
                _private_OnDevicePlugged -= value;
                // After the last subscriber leaves, the native callback is cleared so native code
                // stops calling into a proxy with nobody listening.
                if (_private_OnDevicePlugged == null)
                {
                    Dll.SetupOnDevicePlugCallback(null);
                }
            }
        }

        #endregion

        #region OnDocumentPresent

        private static event EventHandler<EventArgs> _private_OnDocumentPresent;

        /// <summary>
        /// The native argument is ignored; subscribers get only the fact that a document is
        /// present.
        /// </summary>
        private static void _proxy_OnDocument(ref int waitForDocMode)
        {
            var handler = _private_OnDocumentPresent;
            if (handler != null) handler(null, new EventArgs());
        }

        /// <summary>
        /// Occurs when a document is placed on the scanner
        /// and the onboard sensors detect a document being present.
        /// </summary>
        public static event EventHandler<EventArgs> OnDocumentPresent
        {
            add
            {
                if (_proxyDelegate_OnDocumentPresent == null) _proxyDelegate_OnDocumentPresent = new TOnDocumentInsert(_proxy_OnDocument);
                if (_private_OnDocumentPresent == null)
                {
                    Dll.SetupOnDocumentCallback(_proxyDelegate_OnDocumentPresent);
                }

                _private_OnDocumentPresent += value;
            }
            remove
            {
                _private_OnDocumentPresent -= value;
                if (_private_OnDocumentPresent == null)
                {
                    Dll.SetupOnDocumentCallback(null);
                }
            }
        }

        #endregion

        #region OnDocumentRemove

        private static event EventHandler<EventArgs> _private_OnDocumentRemove;

        private static void _proxy_OnDocumentRemove()
        {
            var handler = _private_OnDocumentRemove;
            if (handler != null) handler(null, new EventArgs());
        }

        /// <summary>
        /// Occurs when a document is removed from the scanner.
        /// </summary>
        public static event EventHandler<EventArgs> OnDocumentRemove
        {
            add
            {
                if (_proxyDelegate_OnDocumentRemove == null) _proxyDelegate_OnDocumentRemove = new TOnDocumentRemove(_proxy_OnDocumentRemove);
                if (_private_OnDocumentRemove == null)
                {
                    Dll.SetupOnDocumentRemoveCallback(_proxyDelegate_OnDocumentRemove);
                }

                _private_OnDocumentRemove += value;
            }
            remove
            {
                _private_OnDocumentRemove -= value;
                if (_private_OnDocumentRemove == null)
                {
                    Dll.SetupOnDocumentRemoveCallback(null);
                }
            }
        }

        #endregion

        #region OnOcr

        private static event EventHandler<OcrEventArgs> _private_OnOcr;

        private static void _proxy_OnOcr()
        {
            EventHandler<OcrEventArgs> handler = _private_OnOcr;
            if (handler != null)
            {
                string data = null;
                // A failed OCR read still raises the event, with null data, so subscribers learn
                // that a read finished even when the text could not be fetched.
                try
                {
                    data = GetOcrDevice();
                }
                catch (PsaException)
                {
                }
                // Data is null both when recognition failed and when the read threw.
                handler(null, new OcrEventArgs(data));
            }
        }

        /// <summary>
        /// Occurs when the OCR module finishes a line-by-line read process.
        /// </summary>
        public static event EventHandler<OcrEventArgs> OnOcr
        {
            add
            {
                if (_proxyDelegate_OnOcr == null) _proxyDelegate_OnOcr = new TOnOcrPresent(_proxy_OnOcr);
                if (_private_OnOcr == null)
                    Dll.SetupOnOcrCallback(_proxyDelegate_OnOcr);

                _private_OnOcr += value;
            }
            remove
            {
                _private_OnOcr -= value;
                if (_private_OnOcr == null)
                {
                    Dll.SetupOnOcrCallback(null);
                }
            }
        }

        #endregion

        #region OnMsr

        private static event EventHandler<MsrEventArgs> _private_OnMsr;

        private static void _proxy_OnMsr()
        {
            EventHandler<MsrEventArgs> handler = _private_OnMsr;
            if (handler != null)
            {
                byte[] data = null;
                try
                {
                    // As with OCR, a failed MSR fetch is swallowed and reported as null data.
                    data = GetMsr();
                }
                catch (PsaException)
                {
                }
                handler(null, new MsrEventArgs(data));
            }
        }

        /// <summary>
        /// Occurs when the MSR module finishes a card read process
        /// </summary>
        public static event EventHandler<MsrEventArgs> OnMsr
        {
            add
            {
                if (_proxyDelegate_OnMsr == null) _proxyDelegate_OnMsr = new TOnMsrPresent(_proxy_OnMsr);
                if (_private_OnMsr == null)
                    Dll.SetupOnMsrCallback(_proxyDelegate_OnMsr);

                _private_OnMsr += value;
            }
            remove
            {
                _private_OnMsr -= value;
                if (_private_OnMsr == null)
                {
                    Dll.SetupOnMsrCallback(null);
                }
            }
        }

        #endregion

        #region OnBarcode

        private static event EventHandler<BarcodeEventArgs> _private_OnBarcode;

        private static void _proxy_OnBarcode()
        {
            EventHandler<BarcodeEventArgs> handler = _private_OnBarcode;
            if (handler != null)
            {
                byte[] data = null;
                try
                {
                    // The barcode queue is drained in one callback, one event per barcode, until
                    // GetBarcode returns null because the queue is empty.
                    while ((data = GetBarcode()) != null)
                    {
                        handler(null, new BarcodeEventArgs(data));
                    }
                }
                catch (PsaException)
                {
                }
            }
        }

        /// <summary>
        /// Occurs when the barcode reader module finishes a barcode read process
        /// </summary>
        public static event EventHandler<BarcodeEventArgs> OnBarcode
        {
            add
            {
                if (_proxyDelegate_OnBarcode == null) _proxyDelegate_OnBarcode = new TOnBarcodePresent(_proxy_OnBarcode);
                if (_private_OnBarcode == null)
                    Dll.SetupOnBarcodeCallback(_proxyDelegate_OnBarcode);

                _private_OnBarcode += value;
            }
            remove
            {
                _private_OnBarcode -= value;
                if (_private_OnBarcode == null)
                {
                    Dll.SetupOnBarcodeCallback(null);
                }
            }
        }

        #endregion

        #region OnTouchDisplay

        private static event EventHandler<TouchEventArgs> _private_DisplayTouchDown;
        private static event EventHandler<TouchEventArgs> _private_DisplayTouchUp;

        /// <summary>
        /// Down and up share one native callback; the touch type decides which managed event fires,
        /// and coordinates are relative, not pixels.
        /// </summary>
        private static void _proxy_OnTouchDisplay(TouchType TouchDown, float RelativeX, float RelativeY)
        {
            var handlerDown = _private_DisplayTouchDown;
            var handlerUp = _private_DisplayTouchUp;

            if (TouchDown == TouchType.Down && handlerDown != null)
            {
                handlerDown(null, new TouchEventArgs(new Pair<double>(RelativeX, RelativeY)));
            }
            if (TouchDown == TouchType.Up && handlerUp != null)
            {
                handlerUp(null, new TouchEventArgs(new Pair<double>(RelativeX, RelativeY)));
            }
        }

        /// <summary>
        /// Occurs when the display is touched.
        /// </summary>
        public static event EventHandler<TouchEventArgs> OnTouchDown
        {
            add
            {
                if (_proxyDelegate_OnTouchDisplay == null) _proxyDelegate_OnTouchDisplay = new TOnTouchDisplay(_proxy_OnTouchDisplay);
                // Both touch events share one native registration, so it is set up only when
                // neither event has subscribers yet.
                if (_private_DisplayTouchUp == null && _private_DisplayTouchDown == null)
                    Dll.SetupOnTouchDisplayCallback(_proxyDelegate_OnTouchDisplay);

                _private_DisplayTouchDown += value;
            }
            remove
            {
                _private_DisplayTouchDown -= value;
                // The native callback is removed only when both down and up have no subscribers,
                // since one registration serves both.
                if (_private_DisplayTouchUp == null && _private_DisplayTouchDown == null)
                {
                    Dll.SetupOnTouchDisplayCallback(null);
                }
            }
        }

        public static event EventHandler<TouchEventArgs> OnTouchUp
        {
            add
            {
                if (_proxyDelegate_OnTouchDisplay == null) _proxyDelegate_OnTouchDisplay = new TOnTouchDisplay(_proxy_OnTouchDisplay);
                if (_private_DisplayTouchUp == null && _private_DisplayTouchDown == null)
                    Dll.SetupOnTouchDisplayCallback(_proxyDelegate_OnTouchDisplay);

                _private_DisplayTouchUp += value;
            }
            remove
            {
                _private_DisplayTouchUp -= value;
                if (_private_DisplayTouchUp == null && _private_DisplayTouchDown == null)
                {
                    Dll.SetupOnTouchDisplayCallback(null);
                }
            }
        }

        #endregion

        #endregion events

        #region main

        /// <summary>
        /// Returns some details about the chosen scan resolution.
        /// </summary>
        /// <param name="resolution">Scan Resolution</param>
        /// <returns>Resolution details</returns>
        public static ResolutionInfo GetResolutionInfo(ScanResolution resolution)
        {
            var info = new ResolutionInfo();
            // Fields of the returned struct are filled directly through out parameters; on failure
            // the exception is thrown before the struct is returned.
            PsaException.Assert(Dll.GetResolutionInfo(resolution, out info.ImageWidth, out info.ImageHeight, out info.PixelPerMeterX, out info.PixelPerMeterY));
            return info;
        }

        /// <summary>
        /// Returns version information about the Api.dll.
        /// </summary>
        /// <returns>API information</returns>
        public static ApiInfo GetApiInfo()
        {
            TPSAAPIInfo tinfo = new TPSAAPIInfo();
            PsaException.Assert(Dll.GetAPIInfo(ref tinfo));

            string DllVersion = Marshal.PtrToStringAnsi(Dll.GetDllVersion());

            ApiInfo info = new ApiInfo();
            info.DllCompileDate = Tools.CstrToString(tinfo.CompileDate);
            info.DllCompileTime = Tools.CstrToString(tinfo.CompileTime);
            info.ApiVersion = tinfo.Version;
            info.ApiNumber = tinfo.Number;
            info.DllVersion = DllVersion;

            return info;
        }


        /// <summary>
        /// Returns information about the connected device.
        /// </summary>
        /// <returns>Device information</returns>
        public static DeviceInfo GetDeviceInfo()
        {
            TPSADeviceInfo tinfo = new TPSADeviceInfo();
            PsaException.Assert(Dll.GetSystemInfo(ref tinfo));

            DeviceInfoFlags deviceFlags = DeviceInfoFlags.None;
            PsaException.Assert(Dll.GetSystemInfoFlags(out deviceFlags));

            int vid, pid;
            PsaException.Assert(Dll.GetSystemVidPid(out vid, out pid));

            DeviceInfo info = new DeviceInfo();
            // Vendor and product IDs arrive as int and are narrowed to short; values above 32767
            // come out negative.
            info.Vid = (short)vid;
            info.Pid = (short)pid;
            info.CompileDate = Tools.CstrToString(tinfo.CompileDate);
            info.CompileTime = Tools.CstrToString(tinfo.CompileTime);
            info.Features = deviceFlags;
            info.Version = tinfo.Version;
            info.Number = tinfo.Number;

            return info;
        }

        /// <summary>
        /// Estimates the remaining battery charge level.
        /// </summary>
        /// <returns>Charge level in percent</returns>
        public static int GetBatteryChargeLevel()
        {
            int percent = 0;
            PsaException.Assert(Dll.GetBatteryChargeLevel(out percent));
            return percent;
        }

        /// <summary>
        /// Retrieves the real time clock from the device using UTC time without timezone transformations.
        /// </summary>
        /// <returns>Current time on device</returns>
        public static DateTime GetRealTimeClock()
        {
            int year = 0;
            int month = 0;
            int day = 0;
            int hour = 0;
            int minute = 0;
            int second = 0;

            PsaException.Assert(Dll.GetRealTimeClock(out year, out month, out day, out hour, out minute, out second));
            // Values are taken as read from the device; out-of-range parts such as month 0 make
            // the DateTime constructor throw.
            return new DateTime(year, month, day, hour, minute, second, new GregorianCalendar());
        }

        /// <summary>
        /// Sets the internal UTC time. Date-time without timezone transformations.
        /// </summary>
        /// <param name="dateTime">Date-time to set</param>
        public static void SetRealTimeClock(DateTime dateTime)
        {
            // Only whole seconds are sent; milliseconds and the Kind of the DateTime are dropped,
            // so the caller must pass UTC.
            PsaException.Assert(Dll.SetRealTimeClock(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, dateTime.Second));
        }

        /// <summary>
        /// Checks if device has string property.
        /// </summary>
        /// <param name="key">Property key</param>
        /// <returns>true/false device has property</returns>
        public static bool HasPropertyString(PropertyKey key)
        {
            return Dll.HasPropertyString(key);
        }

        /// <summary>
        /// Returns a property with the key given as string.
        /// </summary>
        public static string GetPropertyString(PropertyKey key)
        {
            int bufferSize = 0;
            PsaException.Assert(Dll.GetPropertyStringSize(key, out bufferSize));
            // A zero or negative size means an empty property, returned as "" without a second
            // native call.
            if (bufferSize <= 0)
                return "";

            var buffer = new byte[bufferSize];
            GCHandle pinned = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try
            {
                // The buffer is freed in finally so a failed read cannot leave the array pinned.
                PsaException.Assert(Dll.GetPropertyString(key, pinned.AddrOfPinnedObject(), bufferSize));
            }
            finally
            {
                pinned.Free();
            }
            return Tools.CstrToString(buffer);
        }

        /// <summary>
        /// Checks if device has int property.
        /// </summary>
        /// <param name="key">Property key</param>
        /// <returns>true/false device has property</returns>
        public static bool HasPropertyInt(PropertyKey key)
        {
            return Dll.HasPropertyInt(key);
        }

        /// <summary>
        /// Returns a property with the key given as int.
        /// </summary>
        public static int GetPropertyInt(PropertyKey key)
        {
            int buffer = 0;
            PsaException.Assert(Dll.GetPropertyInt(key, out buffer));
            return buffer;
        }

        /// <summary>
        /// Checks if device has uint property.
        /// </summary>
        /// <param name="key">Property key</param>
        /// <returns>true/false device has property</returns>
        public static bool HasPropertyUInt(PropertyKey key)
        {
            return Dll.HasPropertyUInt(key);
        }

        /// <summary>
        /// Returns a property with the key given as uint.
        /// </summary>
        public static uint GetPropertyUInt(PropertyKey key)
        {
            uint buffer = 0;
            PsaException.Assert(Dll.GetPropertyUInt(key, out buffer));
            return buffer;
        }

        /// <summary>
        /// Checks if device has double property.
        /// </summary>
        /// <param name="key">Property key</param>
        /// <returns>true/false device has property</returns>
        public static bool HasPropertyDouble(PropertyKey key)
        {
            return Dll.HasPropertyDouble(key);
        }

        /// <summary>
        /// Returns a property with the key given as double.
        /// </summary>
        public static double GetPropertyDouble(PropertyKey key)
        {
            double buffer = 0;
            PsaException.Assert(Dll.GetPropertyDouble(key, out buffer));
            return buffer;
        }

        /// <summary>
        /// Returns a property as string or the given default if not found
        /// </summary>
        /// <param name="key">Property key</param>
        /// <param name="onDefault">Default value if the property is missing</param>
        public static string GetProperty(PropertyKey key, string onDefault = null)
        {
            // The Has check comes before the read so a missing property returns the default
            // instead of throwing.
            if (HasPropertyString(key))
                return GetPropertyString(key);
            return onDefault;
        }

        /// <summary>
        /// Returns a property as int or the given default if not found
        /// </summary>
        /// <param name="key">Property key</param>
        /// <param name="onDefault">Default value if the property is missing</param>
        public static int GetProperty(PropertyKey key, int onDefault)
        {
            if (HasPropertyInt(key))
                return GetPropertyInt(key);
            return onDefault;
        }

        /// <summary>
        /// Returns a property as uint or the given default if not found
        /// </summary>
        /// <param name="key">Property key</param>
        /// <param name="onDefault">Default value if the property is missing</param>
        public static uint GetProperty(PropertyKey key, uint onDefault)
        {
            if (HasPropertyUInt(key))
                return GetPropertyUInt(key);
            return onDefault;
        }

        /// <summary>
        /// Returns a property as double or the given default if not found
        /// </summary>
        /// <param name="key">Property key</param>
        /// <param name="onDefault">Default value if the property is missing</param>
        public static double GetProperty(PropertyKey key, double onDefault)
        {
            if (HasPropertyDouble(key))
                return GetPropertyDouble(key);
            return onDefault;
        }

        /// <summary>
        /// Connects the device if not already connected.
        /// </summary>
        public static void ConnectToDevice()
        {
            PsaException.Assert(Dll.ConnectToDevice());
        }

        /// <summary>
        /// Disconnects the device if not already disconnected.
        /// </summary>
        public static void DisconnectFromDevice()
        {
            PsaException.Assert(Dll.DisconnectFromDevice());
        }

        /// <summary>
        /// Resets the device to factory preferences. Deletes all persistent settings.
        /// </summary>
        public static void ResetDevice()
        {
            PsaException.Assert(Dll.ResetDevice());
        }

        /// <summary>
        /// Returns true, whether a device is connected and ready to use.
        /// </summary>
        public static bool IsDeviceConnected()
        {
            return Dll.IsDeviceConnected();
        }

        /// <summary>
        /// Gets or sets auto-reset state. If an API call fails because the device is NOT_CONNECTED 
        /// it is tried to create a new connection. On success the API call is executed once again.
        /// </summary>
        public static bool AutoResetEnabled
        {
            get
            {
                bool enabled = true;
                PsaException.Assert(Dll.GetAutoReset(out enabled)); 
            
                return enabled;
            }
            set
            {
                PsaException.Assert(Dll.SetAutoReset(value));
            }
        }

        /// <summary>
        /// Returns true, whether the device is plugged in or was connected to the computer at least once since the PC was started.
        /// Verifies by checking vid/pid match and/or by trying to resolve serial port automatically.
        /// </summary>
        /// <returns>true if device is plugged - else false</returns>
        public static bool IsDevicePlugged()
        {
            return Dll.IsDevicePlugged();
        }

        /// <summary>
        /// Updates the firmware of the device.
        /// </summary>
        /// <param name="data">Ihex-File of the Firmware in bytearray.</param>
        public static void UpdateFirmware(byte[] data)
        {
            // Counts ':' bytes (58), one per Intel HEX record, so the native side knows the number
            // of lines.
            int lineCount = data.Count(f => f == 58);

            GCHandle pinned = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                IntPtr ptr = pinned.AddrOfPinnedObject();
                // The whole byte count is passed; the array must stay pinned until the native
                // update returns.
                PsaException.Assert(Dll.UpdateFirmware(ptr, (UIntPtr)data.Count(), lineCount, false));
            }
            finally
            {
                pinned.Free();
            }
        }

        /// <summary>
        /// Performs a scanner internal update, e.g. the scan software or the camera filter configuration.
        /// </summary>
        /// <param name="updType">Kind of update</param>
        /// <param name="buffer">Configuration or Firmware data</param>
        public static void UpdateDevice(DeviceUpdateType updType, byte[] buffer)
        {
            // A null buffer throws NullReferenceException on buffer.Length before any native call.
            PsaException.Assert(Dll.UpdateDevice(updType, buffer, buffer.Length));
        }

        /// <summary>
        /// Retrieves the current scan software configuration from the device.
        /// </summary>
        /// <returns>Pentaconfiguration</returns>
        public static byte[] GetPentaConfig()
        {
            int length = 0;
            // The first call asks the device for the configuration length; the second copies it
            // into a buffer of that size.
            PsaException.Assert(Dll.RequestPentaConfig(ref length));

            // A zero length is reported as failure instead of returning an empty array.
            if (length == 0)
                throw new PsaException(Result.Fail, "Zero length configuration.");

            byte[] data = new byte[length];
            GCHandle pinned = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                IntPtr ptr = pinned.AddrOfPinnedObject();
                PsaException.Assert(Dll.GetPentaConfig(ptr));
            }
            finally
            {
                pinned.Free();
            }
            return data;
        }

        /// <summary>
        /// Sends a new ID-Scan⁰ configuration to the device.
        /// </summary>
        /// <param name="data">Pentaconfiguration</param>
        public static void SetPentaConfig(byte[] data)
        {
            GCHandle pinned = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                IntPtr ptr = pinned.AddrOfPinnedObject();
                PsaException.Assert(Dll.SetPentaConfig(ptr, data.Count()));
            }
            finally
            {
                pinned.Free();
            }
        }

        /// <summary>
        /// Gets the current scan settings
        /// </summary>
        /// <returns>Scan settings</returns>
        public static ScanSettings GetScanSettings()
        {
            TPSAScanSettingsEx tsettings = new TPSAScanSettingsEx();
            PsaException.Assert(Dll.GetScanSettingsEx(out tsettings));

            ScanSettings settings = new ScanSettings();
            settings.Infrared = tsettings.ScanIRLight;
            settings.Visible = tsettings.ScanVisibleLight;
            settings.Ultraviolet = tsettings.ScanUvOnlyLight;
            settings.UltravioletVisible = tsettings.ScanUV3Light;
            settings.Resolution = tsettings.Resolution;
            settings.Flags = tsettings.ScanFlags;
            return settings;
        }

        /// <summary>
        /// Starts a scan process with the settings that have been adjusted with SetScanSettings()
        /// (when the scanner is enabled and a document is present). 
        /// </summary>
        public static void Scan()
        {
            PsaException.Assert(Dll.Scan());
        }

        /// <summary>
        /// When scanning in continuous mode, it turns the device back to IDLE. 
        /// </summary>
        public static void ResetScan()
        {
            PsaException.Assert(Dll.ResetScan());
        }

        /// <summary>
        /// Indicates whether a document is currently placed on the scanner.
        /// </summary>
        /// <returns>true/false presence</returns>
        public static bool IsDocumentPresent()
        {
            bool presence = false;
            PsaException.Assert(Dll.IsDocumentPresent(out presence));
            return presence;
        }

        /// <summary>
        /// Adjust scan settings.
        /// </summary>
        /// <param name="settings">Scan settings</param>
        public static void SetScanSettings(ScanSettings settings)
        {
            TPSAScanSettingsEx tsettings = new TPSAScanSettingsEx()
            {
                ScanIRLight = settings.Infrared,
                ScanVisibleLight = settings.Visible,
                ScanUvOnlyLight = settings.Ultraviolet,
                ScanUV3Light = settings.UltravioletVisible,
                Resolution = settings.Resolution,
                ScanFlags = settings.Flags
            };
            PsaException.Assert(Dll.SetScanSettingsEx(tsettings));
        }

        /// <summary>
        /// Alters the illumination setting for the next scan.
        /// </summary>
        /// <param name="light">The Light to adjust.</param>
        /// <param name="factor">The exposure factor.</param>
        public static void SetExposureFactor(LightSource light, double factor)
        {
            PsaException.Assert(Dll.SetExposureFactor(light, factor));
        }

        /// <summary>
        /// Sets a session ID that is included into each log. You can use it e.g. to track each scan session.
        /// </summary>
        /// <param name="SessionId">A C string.</param>
        public static void SetSessionId(string SessionId)
        {
            PsaException.Assert(Dll.SetSessionId(SessionId));
        }

        /// <summary>
        /// Estimates the document motion for the given light.
        /// </summary>
        public static double EstimateDocumentMotion(LightSource light)
        {
            // -1 is only the starting value; after a successful call the native result replaces
            // it.
            double motion = -1.0;
            PsaException.Assert(Dll.EstimateDocumentMotion(light, out motion));
            return motion;
        }

        /// <summary>
        /// Returns the UV dullness test result.
        /// </summary>
        public static bool CheckUvDullness()
        {
            bool result = false;
            PsaException.Assert(Dll.CheckUvDullness(out result));
            return result;
        }

        /// <summary>
        /// Checks a scanned UV image whether it most likely contains B900 ink.
        /// </summary>
        public static bool CheckB900Ink()
        {
            bool contains = false;

            PsaException.Assert(Dll.CheckB900Ink(out contains));

            return contains;
        }

        #endregion

        #region imagination

        /// <summary>
        /// Gets or sets the jpeg compression level (1-100, def: 80). 
        /// </summary>
        public static short JpegQuality
        {
            get { return _jpegQuality; }
            set
            {
                // Not range-checked here; the value goes straight to the native JPEG encoder on
                // the next JPEG request.
                _jpegQuality = value;
            }
        }

        /// <summary>
        /// Gets or sets the PNG compression level (default 5).
        /// </summary>
        public static short PngCompressionLevel
        {
            get { return _pngCompression; }
            set
            {
                // Not range-checked here; it is passed as-is to the native PNG encoder.
                _pngCompression = value;
            }
        }

        /// <summary>
        /// Returns the shape of the clipped document.
        /// </summary>
        public static DocumentShape GetClippedDocumentShape()
        {
            DocumentShape shape = DocumentShape.Unknown;
            PsaException.Assert(Dll.GetClippedDocumentShape(out shape));
            return shape;
        }

        /// <summary>
        /// Returns the size of the clipped document in millimeters.
        /// </summary>
        public static Pair<double> GetClippedDocumentSizeMillimeters()
        {
            double width = 0.0D, height = 0.0D;
            PsaException.Assert(Dll.GetClippedDocumentSizeMillimeters(out width, out height));
            return new Pair<double>(width, height);
        }

        /// <summary>
        /// Returns encoded image in defined filetype.
        /// </summary>
        /// <param name="light">Required scan.</param>
        /// <param name="optimize">How should the image be optimized prior to encoding. See p3s_apidef.h for details.</param>
        /// <param name="fileType">The file type to encode.</param>
        /// <param name="clipping">Clip defines the selected clipping for the image.</param>
        /// <param name="width">Width of the returned image.</param>
        /// <param name="height">Height of the returned image.</param>
        /// <returns>Encoded image</returns>
        public static byte[] GetImageBytes(LightSource light, ImageOptimize optimize, ImageFileType fileType, ImageClipping clipping, out int width, out int height)
        {
            // Every format is two steps: Prepare encodes and reports the size, then Get copies
            // into a buffer of that size. Between the two steps no other image request may run.
            int size = 0;

            // Width and height are only filled by the Raw and Ppm paths; encoded formats leave
            // them 0.
            width = height = 0;

            switch (fileType)
            {
                case ImageFileType.Raw:
                    {
                        UIntPtr rawsize_;
                        switch (clipping)
                        {
                            case ImageClipping.Mrz:
                                PsaException.Assert(Dll.PrepareRawClippedMrzImage(light, optimize, out width, out height, out size, out rawsize_));
                                break;
                            case ImageClipping.Document:
                                PsaException.Assert(Dll.PrepareRawClippedDocumentImage(light, optimize, out width, out height, out size, out rawsize_));
                                break;
                            case ImageClipping.Face:
                                PsaException.Assert(Dll.PrepareRawFacialImage(light, optimize, out width, out height, out size, out rawsize_));
                                break;
                            case ImageClipping.None:
                            default:
                                PsaException.Assert(Dll.PrepareRawImage(light, optimize, out width, out height, out size, out rawsize_));
                                break;
                        }
                        // The byte count comes from the UIntPtr output; the int out parameter
                        // written by Prepare is overwritten here.
                        size = (int)rawsize_;

                        byte[] result = new byte[size];
                        GCHandle pinned = GCHandle.Alloc(result, GCHandleType.Pinned);
                        try
                        {
                            IntPtr ptr = pinned.AddrOfPinnedObject();
                            PsaException.Assert(Dll.GetRawImage(ptr, (UIntPtr)size));
                        }
                        finally
                        {
                            pinned.Free();
                        }
                        return result;
                    }
                case ImageFileType.Ppm:
                    {
                        UIntPtr rawsize_;
                        switch (clipping)
                        {
                            case ImageClipping.Mrz:
                                PsaException.Assert(Dll.PrepareRawClippedMrzImage(light, optimize, out width, out height, out size, out rawsize_));
                                break;
                            case ImageClipping.Document:
                                PsaException.Assert(Dll.PrepareRawClippedDocumentImage(light, optimize, out width, out height, out size, out rawsize_));
                                break;
                            case ImageClipping.Face:
                                PsaException.Assert(Dll.PrepareRawFacialImage(light, optimize, out width, out height, out size, out rawsize_));
                                break;
                            case ImageClipping.None:
                            default:
                                PsaException.Assert(Dll.PrepareRawImage(light, optimize, out width, out height, out size, out rawsize_));
                                break;
                        }
                        size = (int)rawsize_;

                        byte[] data = new byte[size];
                        GCHandle pinned = GCHandle.Alloc(data, GCHandleType.Pinned);
                        try
                        {
                            IntPtr ptr = pinned.AddrOfPinnedObject();
                            PsaException.Assert(Dll.GetRawImage(ptr, (UIntPtr)size));
                        }
                        finally
                        {
                            pinned.Free();
                        }

                        // A binary PPM header, "P6", width, height and a max value of 255, is
                        // prepended. For 100×50 it is "P6\n100 50\n255\n", 14 bytes, followed by
                        // the pixel data, which must be 3 bytes per pixel RGB to match.
                        byte[] header = System.Text.Encoding.ASCII.GetBytes(string.Format("P6\n{0} {1}\n255\n", width, height));
                        byte[] ppm = new byte[header.Length + data.Length];
                        System.Buffer.BlockCopy(header, 0, ppm, 0, header.Length);
                        System.Buffer.BlockCopy(data, 0, ppm, header.Length, data.Length);
                        return ppm;
                    }
                case ImageFileType.Bmp:
                    {
                        UIntPtr bmpsize_;
                        switch (clipping)
                        {
                            case ImageClipping.Mrz:
                                PsaException.Assert(Dll.PrepareBmpClippedMrzImage(light, optimize, out bmpsize_));
                                break;
                            case ImageClipping.Document:
                                PsaException.Assert(Dll.PrepareBmpClippedDocumentImage(light, optimize, out bmpsize_));
                                break;
                            case ImageClipping.Face:
                                PsaException.Assert(Dll.PrepareBmpFacialImage(light, optimize, out bmpsize_));
                                break;
                            case ImageClipping.None:
                            default:
                                PsaException.Assert(Dll.PrepareBmpImage(light, optimize, out bmpsize_));
                                break;
                        }
                        size = (int)bmpsize_;

                        byte[] result = new byte[size];
                        GCHandle pinned = GCHandle.Alloc(result, GCHandleType.Pinned);
                        try
                        {
                            IntPtr ptr = pinned.AddrOfPinnedObject();
                            PsaException.Assert(Dll.GetBmpImage(ptr, (UIntPtr)size));
                        }
                        finally
                        {
                            pinned.Free();
                        }
                        return result;
                    }
                case ImageFileType.Png:
                    {
                        UIntPtr pngsize_;
                        switch (clipping)
                        {
                            case ImageClipping.Mrz:
                                PsaException.Assert(Dll.PreparePngClippedMrzImage(light, optimize, _pngCompression, out pngsize_));
                                break;
                            case ImageClipping.Document:
                                PsaException.Assert(Dll.PreparePngClippedDocumentImage(light, optimize, _pngCompression, out pngsize_));
                                break;
                            case ImageClipping.Face:
                                PsaException.Assert(Dll.PreparePngFacialImage(light, optimize, _pngCompression, out pngsize_));
                                break;
                            case ImageClipping.None:
                            default:
                                PsaException.Assert(Dll.PreparePngImage(light, optimize, _pngCompression, out pngsize_));
                                break;
                        }
                        size = (int)pngsize_;

                        byte[] result = new byte[size];
                        GCHandle pinned = GCHandle.Alloc(result, GCHandleType.Pinned);
                        try
                        {
                            IntPtr ptr = pinned.AddrOfPinnedObject();
                            PsaException.Assert(Dll.GetPngImage(ptr, (UIntPtr)size));
                        }
                        finally
                        {
                            pinned.Free();
                        }
                        return result;
                    }
                case ImageFileType.Jpeg:
                    {
                        UIntPtr jpegsize_ = UIntPtr.Zero;
                        switch (clipping)
                        {
                            case ImageClipping.Mrz:
                                PsaException.Assert(Dll.PrepareJpegClippedMrzImage(light, optimize, _jpegQuality, out jpegsize_));
                                break;
                            case ImageClipping.Document:
                                PsaException.Assert(Dll.PrepareJpegClippedDocumentImage(light, optimize, _jpegQuality, out jpegsize_));
                                break;
                            case ImageClipping.Face:
                                PsaException.Assert(Dll.PrepareJpegFacialImage(light, optimize, _jpegQuality, out jpegsize_));
                                break;
                            case ImageClipping.None:
                            default:
                                PsaException.Assert(Dll.PrepareJpegImage(light, optimize, _jpegQuality, out jpegsize_));
                                break;
                        }
                        size = (int)jpegsize_;

                        byte[] result = new byte[size];
                        GCHandle pinned = GCHandle.Alloc(result, GCHandleType.Pinned);
                        try
                        {
                            IntPtr ptr = pinned.AddrOfPinnedObject();
                            PsaException.Assert(Dll.GetJpegImage(ptr, (UIntPtr)size));
                        }
                        finally
                        {
                            pinned.Free();
                        }
                        return result;
                    }
            }
            // Reached only for file types with no case, which return null instead of throwing.
            return null;
        }

        /// <summary>
        /// Prepares and returns a Document Image.
        /// </summary>
        /// <param name="light">Required Scan</param>
        /// <param name="clipping">ROI for requested image</param>
        /// <param name="optimize">Type of optimization to use for better readability.</param>
        /// <returns>Returns a bitmap containing the required image (e.g. MRZ).</returns>
        public static Bitmap GetImage(LightSource light, ImageClipping clipping = ImageClipping.None, ImageOptimize optimize = ImageOptimize.Best)
        {
            int width = 0, height = 0;
            // Raw pixels are fetched so System.Drawing can build the Bitmap without decoding a
            // file format.
            byte[] raw = GetImageBytes(light, optimize, ImageFileType.Raw, clipping, out width, out height);

            Bitmap result = Tools.RawToBitmap(raw, width, height);

            int pmx, pmy;
            PsaException.Assert(Dll.GetCurrentPixelDensity(out pmx, out pmy));
            // Pixels per meter times 0.0254 gives dots per inch for System.Drawing, e.g. 11811
            // px/m becomes about 300 dpi. Density comes from a second call, so it reflects the
            // last prepared image only if no other scan ran in between.
            result.SetResolution(pmx * 0.0254f, pmy * 0.0254f);

            return result;
        }

        /// <summary>
        /// Gets the Pixel/Meter used for the last images.
        /// </summary>
        public static Pair<int> GetCurrentPixelPerMeter()
        {
            Pair<int> result;
            PsaException.Assert(Dll.GetCurrentPixelDensity(out result.X, out result.Y));
            return result;
        }

        #endregion

        #region read ocr strings

        /// <summary>
        /// Gets the current training text.
        /// </summary>
        /// <returns>OCR training string or null if not recognized.</returns>
        public static string GetOcrPc()
        {
            RecognitionResult error = RecognitionResult.NoErr;
            UIntPtr len;
            PsaException.Assert(Dll.ReadOcrPc(out error, out len));

            // Anything other than a good recognition, or an empty result, yields null instead of
            // an exception.
            if (error != RecognitionResult.GoodRecognition || len == UIntPtr.Zero)
                return null;

            byte[] data = new byte[(int)len];
            GCHandle pinned = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                PsaException.Assert(Dll.GetOcrOutputPc(pinned.AddrOfPinnedObject(), len));
            }
            finally
            {
                pinned.Free();
            }
            return Tools.CstrToString(data);
        }

        /// <summary>
        /// Gets the current training barcode.
        /// </summary>
        /// <returns>training barcode or null if not recognized.</returns>
        public static byte[] GetBarcodePc()
        {
            bool success = false;
            UIntPtr len;
            PsaException.Assert(Dll.ReadBarcodePc(out success, out len));

            if (!success || len == UIntPtr.Zero)
            {
                return null;
            }

            byte[] data = new byte[(int)len];
            // Passed as a managed array without explicit pinning; the marshaller handles it for
            // the call.
            PsaException.Assert(Dll.GetBarcodeOutputPc(data, len));

            return data;
        }

        /// <summary>
        /// Gets the current Ocr string.
        /// </summary>
        /// <returns>OCR string or null if not recognized.</returns>
        public static string GetOcrDevice()
        {
            RecognitionResult error = RecognitionResult.NoErr;
            UIntPtr len;
            PsaException.Assert(Dll.ReadOcrDevice(out error, out len));

            if (error != RecognitionResult.GoodRecognition || len == UIntPtr.Zero)
                return null;

            byte[] data = new byte[(int)len];
            GCHandle pinned = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                PsaException.Assert(Dll.GetOcrOutputDevice(pinned.AddrOfPinnedObject(), len));
            }
            finally
            {
                pinned.Free();
            }
            return Tools.CstrToString(data);
        }

        /// <summary>
        /// Fetches the MSR decoded data, i.e. decoded track data.
        /// </summary>
        /// <returns>MSR data</returns>
        public static byte[] GetMsr()
        {
            bool success = false;
            int tracks = 0;
            UIntPtr byteCount;
            PsaException.Assert(Dll.ReadMsr(out success, out tracks, out byteCount));

            // Zero tracks means no card data and gives null; the success flag is not checked.
            if (tracks == 0)
                return null;

            byte[] data = new byte[(int)byteCount];
            GCHandle pinned = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                PsaException.Assert(Dll.GetMsrOutput(pinned.AddrOfPinnedObject(), byteCount));
            }
            finally
            {
                pinned.Free();
            }
            return data;
        }

        /// <summary>
        /// Gets the Barcode of the scanned document.
        /// </summary>
        /// <returns>Barcode data</returns>
        public static byte[] GetBarcode()
        {
            bool success = false;
            int barcodes = 0;
            UIntPtr byteCount;
            PsaException.Assert(Dll.ReadBarcode(out success, out barcodes, out byteCount));

            // Null here also ends the drain loop in the barcode event proxy.
            if (barcodes == 0)
                return null;

            byte[] data = new byte[(int)byteCount];
            GCHandle pinned = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                PsaException.Assert(Dll.GetBarcodeOutput(pinned.AddrOfPinnedObject(), byteCount));
            }
            finally
            {
                pinned.Free();
            }

            return data;
        }

        /// <summary>
        /// Sets the barcode queue size. The default size is 10.
        /// </summary>
        /// <param name="size">Queue size</param>
        public static void SetBarcodeQueueSize(int size)
        {
            PsaException.Assert(Dll.SetBarcodeQueueSize(size));
        }
        #endregion

        #region statusLED, buzzer, display

        /// <summary>
        /// Sets a status led in the device.
        /// </summary>
        /// <param name="active">Is external led.</param>
        /// <param name="settings">LED settings</param>
        public static void SetStatusLed(bool active, LedSettings settings)
        {
            TPSAStatusLEDSettings tsettings;
            tsettings.Color = settings.Color;
            // Negative durations wrap to large unsigned values on the cast.
            tsettings.Duration = (UInt32)settings.Duration;
            tsettings.HighTime = (UInt32)settings.HighTime;
            tsettings.LowTime = (UInt32)settings.LowTime;
            tsettings.Usage = settings.Usage;
            tsettings.Enabled = settings.Enabled;

            PsaException.Assert(Dll.SetStatusLEDSettings(active, tsettings));
        }

        /// <summary>
        /// Gets the status led settings.
        /// </summary>
        /// <param name="active">Get from external led (false = onboard LED)</param>
        public static LedSettings GetStatusLed(bool active)
        {
            LedSettings settings;
            TPSAStatusLEDSettings tsettings;
            PsaException.Assert(Dll.GetStatusLEDSettings(active, out tsettings));

            settings.Enabled = tsettings.Enabled;
            settings.Color = tsettings.Color;
            settings.Duration = (int)tsettings.Duration;
            settings.HighTime = (int)tsettings.HighTime;
            settings.LowTime = (int)tsettings.LowTime;
            settings.Usage = tsettings.Usage;

            return settings;
        }

        /// <summary>
        /// Assigns the status led settings (false = onboard LED)
        /// </summary>
        /// <param name="active">External/Internal</param>
        public static void UseStatusLed(bool active)
        {
            PsaException.Assert(Dll.UseStatusLED(active));
        }

        /// <summary>
        /// Sets the color of the external status led.
        /// </summary>
        /// <param name="color">Color</param>
        public static void SetExtStatusLed(LedColor color)
        {
            PsaException.Assert(Dll.SetExtStatusLED(color));
        }

        /// <summary>
        /// Sets the buzzer settings
        /// </summary>
        /// <param name="settings">Buzzer settings</param>
        public static void SetBuzzer(BuzzerSettings settings)
        {
            TPSABuzzerSettings2 tsettings;
            tsettings.Volume = settings.Volume;
            tsettings.Duration = settings.Duration;
            tsettings.HighTime = settings.HighTime;
            tsettings.LowTime = settings.LowTime;

            PsaException.Assert(Dll.SetBuzzerSettings2(tsettings));
        }

        /// <summary>
        /// Gets the buzzer settings
        /// </summary>
        public static BuzzerSettings GetBuzzer()
        {
            BuzzerSettings settings;
            TPSABuzzerSettings2 tsettings;
            PsaException.Assert(Dll.GetBuzzerSettings2(out tsettings));

            settings.Volume = tsettings.Volume;
            settings.Duration = tsettings.Duration;
            settings.HighTime = tsettings.HighTime;
            settings.LowTime = tsettings.LowTime;

            return settings;
        }

        /// <summary>
        /// Uses buzzer.
        /// </summary>
        public static void UseBuzzer()
        {
            PsaException.Assert(Dll.UseBuzzer());
        }

        /// <summary>
        /// Clears an embedded display image sequence
        /// </summary>
        /// <param name="page">Name of the image sequence, must be within range 0 ... INT_MAX</param>
        /// <param name="position">Position within the sequence. Clears all images of a sequence as well. Supports upto 2³¹ images (0 … 2³¹)</param>
        public static void ClearDisplay(int page, int position)
        {
            // Negative arguments wrap to large unsigned values, so only 0 through int.MaxValue map
            // as documented.
            PsaException.Assert(Dll.ClearDisplayImage((uint)page, (uint)position));
        }

        /// <summary>
        /// Stores an embedded display image sequence from bitmap.
        /// </summary>
        /// <param name="page">Name of the image sequence, must be within range 0 ... INT_MAX</param>
        /// <param name="position">Position within the sequence. Supports upto 2³¹ images (0 … 2³¹)</param>
        /// <param name="image">Image</param>
        public static void StoreDisplay(int page, int position, Image image)
        {
            // A copy as Bitmap is made so any Image subclass can be converted; its width and
            // height match the source. The copy is disposed once its pixels are read.
            byte[] data;
            using (Bitmap copy = new Bitmap(image)) data = Tools.BitmapToRaw(copy);
            PsaException.Assert(Dll.StoreDisplayImage((uint)page, (uint)position, data, (uint)image.Width, (uint)image.Height));
        }

        /// <summary>
        /// Stores an embedded display image sequence from jpeg bmp png data.
        /// </summary>
        /// <param name="page">Name of the image sequence, must be within range 0 ... INT_MAX</param>
        /// <param name="position">Position within the sequence. Supports upto 2³¹ images (0 … 2³¹)</param>
        /// <param name="rawData">Raw or JPEG (PNG, BMP) data</param>
        public static void StoreDisplay(int page, int position, byte[] rawData, int width, int height)
        {
            PsaException.Assert(Dll.StoreDisplayImage((uint)page, (uint)position, rawData, (uint)width, (uint)height));
        }

        /// <summary>
        /// Shows a short text on the device’s display
        /// </summary>
        /// <param name="message">Text message to display</param>
        public static void ShowDisplay(string message)
        {
            PsaException.Assert(Dll.SetDisplayText(message));
        }

        /// <summary>
        /// Shows an embedded image from the display on the device
        /// </summary>
        /// <param name="page">Page index of the image</param>
        /// <param name="position">Position of the image</param>
        public static void ShowDisplay(int page, int position)
        {
            PsaException.Assert(Dll.ShowDisplayImage((uint)page, (uint)position));
        }

        /// <summary>
        /// Sends a bitmap immediatelly to the device and displays the image (in height, scale to fit 10:4!).
        /// </summary>
        /// <param name="image">Image</param>
        public static void ShowDisplay(Image image)
        {
            byte[] data;
            using (Bitmap copy = new Bitmap(image)) data = Tools.BitmapToRaw(copy);
            PsaException.Assert(Dll.ShowDisplayImageNoStore(data, (uint)image.Width, (uint)image.Height));
        }

        /// <summary>
        /// Fetches the display dimensions in pixels.
        /// </summary>
        /// <returns>Width × Height</returns>
        public static Pair<int> GetDisplayDimensions()
        {
            Pair<int> result;
            UInt32 w = 0, h = 0;
            PsaException.Assert(Dll.GetDisplayDimensions(out w, out h));
            result.X = (int)w;
            result.Y = (int)h;
            return result;
        }

        /// <summary>
        /// Shows a short text on the device’s display
        /// </summary>
        /// <param name="page">Page index of the image</param>
        /// <param name="position">Position of the image</param>
        /// <param name="message">Text message to display</param>
        public static void ShowDisplay(int page, int position, string message)
        {
            PsaException.Assert(Dll.ShowDisplayImageAndText((uint)page, (uint)position, message));
        }

        /// <summary>
        /// Sends a raw image immediatelly to the device and displays the image (in height, scale to fit 10:4!).
        /// </summary>
        /// <param name="rawData">Raw or jpeg data</param>
        /// <param name="width">Image width</param>
        /// <param name="height">Image height</param>
        public static void ShowDisplay(byte[] rawData, int width, int height)
        {
            PsaException.Assert(Dll.ShowDisplayImageNoStore(rawData, (uint)width, (uint)height));
        }

        /// <summary>
        /// Sends a bitmap immediatelly to the device and displays the image (in height, scale to fit 10:4!).
        /// </summary>
        /// <param name="image">Image</param>
        public static void ShowDisplay(Image image, string message)
        {
            byte[] data;
            using (Bitmap copy = new Bitmap(image)) data = Tools.BitmapToRaw(copy);
            PsaException.Assert(Dll.ShowDisplayImageNoStoreAndText(data, (uint)image.Width, (uint)image.Height, message));
        }

        /// <summary>
        /// Sends a raw image immediatelly to the device and displays the image (in height, scale to fit 10:4!).
        /// </summary>
        /// <param name="rawData">Raw or jpeg data</param>
        /// <param name="width">Image width</param>
        /// <param name="height">Image height</param>
        public static void ShowDisplay(byte[] rawData, int width, int height, string message)
        {
            PsaException.Assert(Dll.ShowDisplayImageNoStoreAndText(rawData, (uint)width, (uint)height, message));
        }
        #endregion

        #region ambient light detection

        /// <summary>
        /// Performs an ambient light analysis with specified light/res.
        /// </summary>
        public static void AmbientLightAnalyze(ScanResolution resolution, LightSource light)
        {
            PsaException.Assert(Dll.AmbientLightAnalyze(resolution, light));
        }

        /// <summary>
        /// Estimates the amount of artifacts by gaps in ambient light analysis.
        /// </summary>
        /// <returns>Percentage of steep transitions in lights: 0 = 0%, 1 = 0.1%, ..., 1000 = 100%.</returns>
        public static double AmbientLightEstimateArtifacts()
        {
            double transitions = 0;
            PsaException.Assert(Dll.AmbientLightEstimateArtifacts(out transitions));
            return transitions;
        }
        #endregion

        #region document snapping

        /// <summary>
        /// Sets the exposure factor for the document snapping.
        /// </summary>
        public static void ThumbnailSetExposureFactor(double factor)
        {
            PsaException.Assert(Dll.ThumbnailSetExposureFactor(factor));
        }

        /// <summary>
        /// Scans an image with no edge enhancement or interpolation (speedup approach) given 
        /// device has document snapping and sets maximum exposure factors for the moment.
        /// </summary>
        /// <returns>Image in 8-Bit grayscale</returns>
        public static Bitmap ThumbnailRequest()
        {
            int w, h;
            UIntPtr datasize;

            PsaException.Assert(Dll.ThumbnailRequest(out w, out h, out datasize));

            byte[] data = new byte[(int)datasize];
            // The buffer length comes from the request call, so the image must be fetched before
            // another thumbnail request.
            PsaException.Assert(Dll.ThumbnailGetImage(data, datasize));

            Bitmap result = Tools.Raw8BitToBitmap(data, w, h);

            int cw, ch;
            int pmx, pmy;
            PsaException.Assert(Dll.ThumbnailGetResolutionInfo(out cw, out ch, out pmx, out pmy));

            // Same meter-to-inch conversion written as px/m × 25.4 / 1000; 11811 px/m gives about
            // 300 dpi. The thumbnail has its own density, separate from the full scan.
            result.SetResolution(pmx * 25.4f / 1000, pmy * 25.4f / 1000);
            return result;
        }

        /// <summary>
        /// Returns info about the thumbnail image resolution
        /// </summary>
        public static void ThumbnailGetResolutionInfo(out int ImageWidth, out int ImageHeight,
         out int PixelPerMeterX, out int PixelPerMeterY)
        {
            PsaException.Assert(Dll.ThumbnailGetResolutionInfo(out ImageWidth, out ImageHeight, out PixelPerMeterX, out PixelPerMeterY));
        }

        /// <summary>
        /// Estimates the amount of artifacts by gaps in ambient light analysis of the document snapping image.
        /// </summary>
        /// <returns>Percentage of steep transitions in lights: 0 = 0%, 1 = 0.1%, ..., 1000 = 100%.</returns>
        public static double ThumbnailAmbientEstimateArtifacts()
        {
            double transitions = 0;
            PsaException.Assert(Dll.ThumbnailAmbientEstimateArtifacts(out transitions));
            return transitions;
        }
        #endregion

        #region UV Dullness Test

        public class UvDullnessTest
        {
            public static bool IsEnabled(UvDullTestType test)
            {
                bool value = false;
                PsaException.Assert(Dll.UvDullnessTestGetEnabled(test, out value));
                return value;
            }

            public static void SetEnabled(UvDullTestType test, bool enabled)
            {
                PsaException.Assert(Dll.UvDullnessTestSetEnabled(test, enabled));
            }

            public static bool DocumentTestEnabled
            {
                get { return IsEnabled(UvDullTestType.Document); }
                set { SetEnabled(UvDullTestType.Document, value); }
            }

            public static bool MrzTestEnabled
            {
                get { return IsEnabled(UvDullTestType.Mrz); }
                set { SetEnabled(UvDullTestType.Mrz, value); }
            }

            public static bool FaceTestEnabled
            {
                get { return IsEnabled(UvDullTestType.Face); }
                set { SetEnabled(UvDullTestType.Face, value); }
            }

            public static void Perform()
            {
                PsaException.Assert(Dll.UvDullnessTestPerform());
            }

            public static UvDullTestResult GetResult(UvDullTestType test)
            {
                UvDullTestResult result = UvDullTestResult.NotAvailable;
                PsaException.Assert(Dll.UvDullnessTestGetResult(test, out result));
                return result;
            }

            public static UvDullTestResult OverallResult
            {
                get
                {
                    UvDullTestResult result = UvDullTestResult.NotAvailable;
                    PsaException.Assert(Dll.UvDullnessTestGetOverallResult(out result));
                    return result;
                }
            }

            public static UvDullTestResult DocumentTestResult
            {
                get { return GetResult(UvDullTestType.Document); }
            }

            public static UvDullTestResult MrzTestResult
            {
                get { return GetResult(UvDullTestType.Mrz); }
            }

            public static UvDullTestResult FaceTestResult
            {
                get { return GetResult(UvDullTestType.Face); }
            }
        }
        #endregion

        #region License Management

        /// <summary>
        /// Class to manage licenses.
        /// Managed Licenses overrule unlicensed features to provide licensed features.
        /// </summary>
        public static class License
        {
            /// <summary>
        /// Stores the given license in the registry, file or memory.
        /// </summary>
        /// <param name="license">License</param>
        public static void Store(string license)
        {
                PsaException.Assert(Dll.LicenseStore(license));
        }

            /// <summary>
            /// Retrieves a license from the registry, file or memory.
            /// </summary>
            /// <param name="guid">Guid of the license</param>
            /// <returns>License</returns>
            public static string Retrieve(Guid guid)
        {
                int size = 0;
                PsaException.Assert(Dll.LicenseRetrieveSize(guid.ToString(), out size));
                // The native size sets the StringBuilder capacity, and the same value is passed as
                // the limit for the copy.
                var builder = new StringBuilder(size);
                PsaException.Assert(Dll.LicenseRetrieve(guid.ToString(), builder, size));
                return builder.ToString();
        }

            /// <summary>
            /// Removes a license from the registry, file or memory.
            /// </summary>
            /// <param name="guid">Guid of the license.</param>
            public static void Remove(Guid guid)
        {
                PsaException.Assert(Dll.LicenseRemove(guid.ToString()));
        }

            /// <summary>
            /// Checks whether a license with the given guid exists in the registry, file or memory.
            /// </summary>
            /// <param name="guid">Guid of the license.</param>
            /// <returns>true if the license exists</returns>
            public static bool Exists(Guid guid)
        {
                bool exists = false;
                PsaException.Assert(Dll.LicenseExists(guid.ToString(), out exists));
                return exists;
        }

            /// <summary>
            /// Returns all active licenses as guids.
            /// </summary>
        public static Guid[] Guids
        {
            get
            {
                    int count = 0;
                    PsaException.Assert(Dll.LicenseGetCount(out count));
                    var guids = new Guid[count];
                    // Each GUID is fetched by index in two steps: size, then text. The loop
                    // assumes the count does not change while it runs.
                    for (int index = 0; index != count; ++index)
                    {
                        int size = 0;
                        PsaException.Assert(Dll.LicenseGetGuidSize(index, out size));
                        var builder = new StringBuilder(size);
                        PsaException.Assert(Dll.LicenseGetGuid(index, builder, size));
                        // The Guid constructor throws FormatException if the native text is not a
                        // valid GUID.
                        guids[index] = new Guid(builder.ToString());
                }
                    return guids;
            }
        }
        }
        #endregion
    }
}
