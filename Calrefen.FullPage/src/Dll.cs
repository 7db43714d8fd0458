/*
 * Declares the native entry points of PageScanApi.dll that the FullPage wrapper calls, grouped by
 * area: logging and event callbacks, device information and properties, connection and firmware,
 * scanning and document checks, image export, OCR, barcode and MSR reading, LED, buzzer and
 * display output, and licences. Almost every import returns a Result status code. When a call
 * fails, GetLastPSAError fills a caller-supplied buffer with the message. Variable-length data
 * uses two steps: a Prepare*, Read*, Request* or *Size call reports how many bytes are ready, then
 * a Get* call copies them into a buffer the caller allocated with that size. The class holds no
 * state of its own.
 */
namespace Calrefen.FullPage
{
    using System;
    using System.Runtime.InteropServices;
    using System.Text;

    /// <summary>
    /// P/Invoke declarations of PageScanApi.dll. Strings are ANSI, sizes UIntPtr; a delegate handed
    /// to a Setup*Callback is kept alive by the caller (see the proxy fields of Api).
    /// </summary>
    internal static class Dll
    {
        /// <summary>
        /// The library is resolved through the normal DLL search order at the first call of any
        /// import. If it is missing, the failure surfaces then as DllNotFoundException, not when
        /// the type loads.
        /// </summary>
        private const string Lib = "PageScanApi.dll";
        /// <summary>
        /// StdCall matters on 32-bit Windows, where a mismatched convention corrupts the stack on
        /// return. On x64 there is a single convention, so the setting has no effect there.
        /// </summary>
        private const CallingConvention Conv = CallingConvention.StdCall;
        /// <summary>
        /// Only the imports that take string or StringBuilder parameters use this. Their text is
        /// converted to and from the system ANSI code page. Every other import passes no text, or
        /// passes it through raw IntPtr buffers that the caller encodes or decodes itself.
        /// </summary>
        private const CharSet Ansi = CharSet.Ansi;

        #region logging, errors, callbacks

        /// <summary>
        /// The delegate is turned into a native function pointer for the duration of the call only.
        /// The marshaller does not root the managed object, so a collected delegate leaves the
        /// library calling freed code. maxLevel is passed as a plain int.
        /// </summary>
        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern void SetupDebug(TOnDebug callback, int maxLevel);

        /// <summary>
        /// error is passed by reference, so the native side can write the last Result into the
        /// caller's variable. message must point to unmanaged memory of maxMessageLength bytes, for
        /// example from Marshal.AllocHGlobal, which the caller then decodes and frees.
        /// </summary>
        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern void GetLastPSAError(ref Result error, IntPtr message, int maxMessageLength);

        /// <summary>
        /// Each Setup*Callback import below has the same lifetime rule as SetupDebug: only a
        /// function pointer crosses to the native side, and the managed delegate must stay
        /// referenced while it may be called.
        /// </summary>
        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern void SetupOnDevicePlugCallback(TOnDevicePlug callback);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern void SetupOnDocumentCallback(TOnDocumentInsert callback);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern void SetupOnDocumentRemoveCallback(TOnDocumentRemove callback);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern void SetupOnOcrCallback(TOnOcrPresent callback);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern void SetupOnMsrCallback(TOnMsrPresent callback);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern void SetupOnBarcodeCallback(TOnBarcodePresent callback);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern void SetupOnTouchDisplayCallback(TOnTouchDisplay callback);

        #endregion

        #region information, properties

        /// <summary>
        /// Sizes come back in pixels and densities in pixels per metre. To convert to dots per
        /// inch, multiply by 0.0254. For example, 11811 px/m × 0.0254 ≈ 300 dpi, and a 2480 px
        /// width at that density is about 0.21 m.
        /// </summary>
        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result GetResolutionInfo(ScanResolution resolution, out int imageWidth, out int imageHeight, out int pixelPerMeterX, out int pixelPerMeterY);

        /// <summary>
        /// The struct is passed by reference, so the native side writes into the caller's instance,
        /// and any field set beforehand is visible to it. Its managed layout must match the native
        /// one.
        /// </summary>
        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result GetAPIInfo(ref TPSAAPIInfo info);

        /// <summary>
        /// The return is declared as IntPtr rather than string. With a string return, the
        /// marshaller would try to free the native memory itself. Here the caller reads the text
        /// with Marshal.PtrToStringAnsi.
        /// </summary>
        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern IntPtr GetDllVersion();

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result GetSystemInfo(ref TPSADeviceInfo info);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result GetSystemInfoFlags(out DeviceInfoFlags flags);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result GetSystemVidPid(out int vid, out int pid);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result GetBatteryChargeLevel(out int percent);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result GetRealTimeClock(out int year, out int month, out int day, out int hour, out int minute, out int second);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result SetRealTimeClock(int year, int month, int day, int hour, int minute, int second);

        [DllImport(Lib, CallingConvention = Conv)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool HasPropertyString(PropertyKey key);

        /// <summary>
        /// String properties are read in two steps. The size reported here is what to allocate and
        /// pass as bufferSize to GetPropertyString, which writes into that unmanaged buffer.
        /// </summary>
        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result GetPropertyStringSize(PropertyKey key, out int size);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result GetPropertyString(PropertyKey key, IntPtr buffer, int bufferSize);

        [DllImport(Lib, CallingConvention = Conv)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool HasPropertyInt(PropertyKey key);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result GetPropertyInt(PropertyKey key, out int value);

        [DllImport(Lib, CallingConvention = Conv)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool HasPropertyUInt(PropertyKey key);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result GetPropertyUInt(PropertyKey key, out uint value);

        [DllImport(Lib, CallingConvention = Conv)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool HasPropertyDouble(PropertyKey key);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result GetPropertyDouble(PropertyKey key, out double value);

        #endregion

        #region connection, update, configuration

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result ConnectToDevice();

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result DisconnectFromDevice();

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result ResetDevice();

        [DllImport(Lib, CallingConvention = Conv)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool IsDeviceConnected();

        /// <summary>
        /// The native side writes a single byte, and the marshaller maps any non-zero byte to true.
        /// </summary>
        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result GetAutoReset([MarshalAs(UnmanagedType.I1)] out bool enabled);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result SetAutoReset([MarshalAs(UnmanagedType.I1)] bool enabled);

        [DllImport(Lib, CallingConvention = Conv)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool IsDevicePlugged();

        /// <summary>
        /// The firmware image is handed over as an unmanaged pointer plus a size_t length. UIntPtr
        /// keeps that length the correct width in both 32- and 64-bit processes. The memory must
        /// stay valid until the call returns.
        /// </summary>
        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result UpdateFirmware(IntPtr data, UIntPtr size, int lineCount, [MarshalAs(UnmanagedType.I1)] bool flag);

        /// <summary>
        /// The byte array is pinned for the call and passed as a bare pointer. length must not
        /// exceed buffer.Length, because the native side sees only the pointer.
        /// </summary>
        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result UpdateDevice(DeviceUpdateType type, byte[] buffer, int length);

        /// <summary>
        /// The config is read in two steps: length receives the byte count, then GetPentaConfig
        /// writes to data. GetPentaConfig takes no size argument, so the buffer must be at least
        /// the length reported here.
        /// </summary>
        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result RequestPentaConfig(ref int length);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result GetPentaConfig(IntPtr data);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result SetPentaConfig(IntPtr data, int length);

        #endregion

        #region scan, checks

        /// <summary>
        /// Settings are changed by read-modify-write. The struct comes back by value through out,
        /// and SetScanSettingsEx receives a copy. Edits to a local instance therefore have no
        /// effect until that instance is passed back.
        /// </summary>
        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result GetScanSettingsEx(out TPSAScanSettingsEx settings);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result SetScanSettingsEx(TPSAScanSettingsEx settings);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result Scan();

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result ResetScan();

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result IsDocumentPresent([MarshalAs(UnmanagedType.I1)] out bool presence);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result SetExposureFactor(LightSource light, double factor);

        /// <summary>
        /// The managed string is converted to a temporary null-terminated ANSI copy that exists
        /// only for the duration of the call.
        /// </summary>
        [DllImport(Lib, CallingConvention = Conv, CharSet = Ansi)]
        internal static extern Result SetSessionId(string sessionId);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result EstimateDocumentMotion(LightSource light, out double motion);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result CheckUvDullness([MarshalAs(UnmanagedType.I1)] out bool result);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result CheckB900Ink([MarshalAs(UnmanagedType.I1)] out bool contains);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result AmbientLightAnalyze(ScanResolution resolution, LightSource light);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result AmbientLightEstimateArtifacts(out double transitions);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result ThumbnailSetExposureFactor(double factor);

        /// <summary>
        /// ThumbnailRequest reports width, height and a byte size. ThumbnailGetImage then copies
        /// that many bytes into the array, so the array must be at least size long. [Out] marks the
        /// array as filled by the callee.
        /// </summary>
        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result ThumbnailRequest(out int width, out int height, out UIntPtr size);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result ThumbnailGetImage([Out] byte[] data, UIntPtr size);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result ThumbnailGetResolutionInfo(out int imageWidth, out int imageHeight, out int pixelPerMeterX, out int pixelPerMeterY);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result ThumbnailAmbientEstimateArtifacts(out double transitions);

        /// <summary>
        /// The UvDullnessTest* imports split into three kinds: per-test enable switches, one
        /// argument-less perform call, and result getters per test or overall. The bool directions
        /// use the one-byte I1 form.
        /// </summary>
        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result UvDullnessTestGetEnabled(UvDullTestType test, [MarshalAs(UnmanagedType.I1)] out bool enabled);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result UvDullnessTestSetEnabled(UvDullTestType test, [MarshalAs(UnmanagedType.I1)] bool enabled);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result UvDullnessTestPerform();

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result UvDullnessTestGetResult(UvDullTestType test, out UvDullTestResult result);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result UvDullnessTestGetOverallResult(out UvDullTestResult result);

        #endregion

        #region images

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result GetClippedDocumentShape(out DocumentShape shape);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result GetClippedDocumentSizeMillimeters(out double width, out double height);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result GetCurrentPixelDensity(out int pixelPerMeterX, out int pixelPerMeterY);

        /// <summary>
        /// Raw images come in two steps. A Prepare* call takes the light source and optimisation
        /// and reports width, height, an int size and a size_t rawSize. GetRawImage then copies
        /// into unmanaged memory of the reported size. The four Prepare* imports have identical
        /// signatures and differ by name in the region they prepare: whole image, clipped document,
        /// facial area or clipped MRZ.
        /// </summary>
        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result PrepareRawImage(LightSource light, ImageOptimize optimize, out int width, out int height, out int size, out UIntPtr rawSize);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result PrepareRawClippedDocumentImage(LightSource light, ImageOptimize optimize, out int width, out int height, out int size, out UIntPtr rawSize);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result PrepareRawFacialImage(LightSource light, ImageOptimize optimize, out int width, out int height, out int size, out UIntPtr rawSize);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result PrepareRawClippedMrzImage(LightSource light, ImageOptimize optimize, out int width, out int height, out int size, out UIntPtr rawSize);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result GetRawImage(IntPtr data, UIntPtr size);

        /// <summary>
        /// BMP, PNG and JPEG export use the same prepare-then-get pattern, with each Get*Image
        /// pairing with its own Prepare* family. PNG adds a compression argument and JPEG a quality
        /// argument, both passed as a 16-bit short.
        /// </summary>
        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result PrepareBmpImage(LightSource light, ImageOptimize optimize, out UIntPtr size);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result PrepareBmpClippedDocumentImage(LightSource light, ImageOptimize optimize, out UIntPtr size);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result PrepareBmpFacialImage(LightSource light, ImageOptimize optimize, out UIntPtr size);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result PrepareBmpClippedMrzImage(LightSource light, ImageOptimize optimize, out UIntPtr size);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result GetBmpImage(IntPtr data, UIntPtr size);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result PreparePngImage(LightSource light, ImageOptimize optimize, short compression, out UIntPtr size);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result PreparePngClippedDocumentImage(LightSource light, ImageOptimize optimize, short compression, out UIntPtr size);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result PreparePngFacialImage(LightSource light, ImageOptimize optimize, short compression, out UIntPtr size);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result PreparePngClippedMrzImage(LightSource light, ImageOptimize optimize, short compression, out UIntPtr size);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result GetPngImage(IntPtr data, UIntPtr size);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result PrepareJpegImage(LightSource light, ImageOptimize optimize, short quality, out UIntPtr size);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result PrepareJpegClippedDocumentImage(LightSource light, ImageOptimize optimize, short quality, out UIntPtr size);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result PrepareJpegFacialImage(LightSource light, ImageOptimize optimize, short quality, out UIntPtr size);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result PrepareJpegClippedMrzImage(LightSource light, ImageOptimize optimize, short quality, out UIntPtr size);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result GetJpegImage(IntPtr data, UIntPtr size);

        #endregion

        #region ocr, barcode, msr

        /// <summary>
        /// The Pc and Device OCR imports form two separate pairs. Each Read* reports a
        /// RecognitionResult and an output length, and the matching Get*Output copies that many
        /// bytes into caller memory.
        /// </summary>
        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result ReadOcrPc(out RecognitionResult error, out UIntPtr length);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result GetOcrOutputPc(IntPtr data, UIntPtr length);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result ReadOcrDevice(out RecognitionResult error, out UIntPtr length);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result GetOcrOutputDevice(IntPtr data, UIntPtr length);

        /// <summary>
        /// The PC barcode pair copies into a managed array marked [Out].
        /// ReadBarcode/GetBarcodeOutput and the MSR pair use unmanaged memory instead, and also
        /// report how many barcodes or tracks the bytes hold.
        /// </summary>
        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result ReadBarcodePc([MarshalAs(UnmanagedType.I1)] out bool success, out UIntPtr length);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result GetBarcodeOutputPc([Out] byte[] data, UIntPtr length);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result ReadBarcode([MarshalAs(UnmanagedType.I1)] out bool success, out int barcodes, out UIntPtr byteCount);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result GetBarcodeOutput(IntPtr data, UIntPtr byteCount);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result SetBarcodeQueueSize(int size);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result ReadMsr([MarshalAs(UnmanagedType.I1)] out bool success, out int tracks, out UIntPtr byteCount);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result GetMsrOutput(IntPtr data, UIntPtr byteCount);

        #endregion

        #region status LED, buzzer, display

        /// <summary>
        /// external selects which LED's settings are read or written. The settings struct goes in
        /// by value and comes back through out, so its managed layout must match the native one.
        /// </summary>
        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result SetStatusLEDSettings([MarshalAs(UnmanagedType.I1)] bool external, TPSAStatusLEDSettings settings);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result GetStatusLEDSettings([MarshalAs(UnmanagedType.I1)] bool external, out TPSAStatusLEDSettings settings);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result UseStatusLED([MarshalAs(UnmanagedType.I1)] bool external);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result SetExtStatusLED(LedColor color);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result SetBuzzerSettings2(TPSABuzzerSettings2 settings);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result GetBuzzerSettings2(out TPSABuzzerSettings2 settings);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result UseBuzzer();

        /// <summary>
        /// Display images are addressed by page and position. The NoStore variants take pixel data
        /// directly instead. Only width and height travel with the raw byte array, so the array
        /// must hold as many bytes as the native side reads for that size. GetDisplayDimensions
        /// gives the size of the screen.
        /// </summary>
        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result ClearDisplayImage(uint page, uint position);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result StoreDisplayImage(uint page, uint position, byte[] data, uint width, uint height);

        [DllImport(Lib, CallingConvention = Conv, CharSet = Ansi)]
        internal static extern Result SetDisplayText(string message);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result ShowDisplayImage(uint page, uint position);

        [DllImport(Lib, CallingConvention = Conv, CharSet = Ansi)]
        internal static extern Result ShowDisplayImageAndText(uint page, uint position, string message);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result ShowDisplayImageNoStore(byte[] data, uint width, uint height);

        [DllImport(Lib, CallingConvention = Conv, CharSet = Ansi)]
        internal static extern Result ShowDisplayImageNoStoreAndText(byte[] data, uint width, uint height, string message);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result GetDisplayDimensions(out uint width, out uint height);

        #endregion

        #region licences

        /// <summary>
        /// Licence text crosses as ANSI. A licence is retrieved in two steps: LicenseRetrieveSize,
        /// then LicenseRetrieve into a StringBuilder whose capacity is at least size. The
        /// marshaller allocates the native buffer from the builder's capacity and copies back up to
        /// the first null.
        /// </summary>
        [DllImport(Lib, CallingConvention = Conv, CharSet = Ansi)]
        internal static extern Result LicenseStore(string license);

        [DllImport(Lib, CallingConvention = Conv, CharSet = Ansi)]
        internal static extern Result LicenseRetrieveSize(string guid, out int size);

        [DllImport(Lib, CallingConvention = Conv, CharSet = Ansi)]
        internal static extern Result LicenseRetrieve(string guid, StringBuilder license, int size);

        [DllImport(Lib, CallingConvention = Conv, CharSet = Ansi)]
        internal static extern Result LicenseRemove(string guid);

        [DllImport(Lib, CallingConvention = Conv, CharSet = Ansi)]
        internal static extern Result LicenseExists(string guid, [MarshalAs(UnmanagedType.I1)] out bool exists);

        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result LicenseGetCount(out int count);

        /// <summary>
        /// Licences are enumerated by index up to the count from LicenseGetCount. Each index's
        /// identifier is read in the same two steps: its size, then LicenseGetGuid into a
        /// StringBuilder of that capacity.
        /// </summary>
        [DllImport(Lib, CallingConvention = Conv)]
        internal static extern Result LicenseGetGuidSize(int index, out int size);

        [DllImport(Lib, CallingConvention = Conv, CharSet = Ansi)]
        internal static extern Result LicenseGetGuid(int index, StringBuilder guid, int size);

        #endregion
    }
}
