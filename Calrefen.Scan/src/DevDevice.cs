/*
 * Wraps the native scanner library's device-level calibration, storage, sensor, clipping, OCR and
 * proximity calls, plus the enums and packed struct those calls take. Most DevDevice methods pass
 * the base class's Handle to a CalrefenScanNative function and hand its boolean result to
 * AssertTrue, which the using alias binds to ApiException. Variable-size reads follow one pattern:
 * a prepare or size call reports the length, a managed array of that length is pinned with
 * GCHandle, a second call fills it, and the pin is released in finally. ExTools converts between
 * Bitmap and tightly packed RGB24 byte arrays for the image calls. FlashFileIndex and Eeprom hang
 * off a DevDevice and work through its handle, and Tools decodes NUL-terminated ASCII output.
 */
using System;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Exception = Calrefen.Scan.ApiException;

namespace Calrefen.Scan
{
    /// <summary>
    /// Bit flags passed to the Calibrate* methods; resolution, light, card colour, flash and
    /// light-side bits combine with OR. Ultraviolet and Sensor share 0x20, so a value carrying that
    /// bit matches both names. The Auto* values are precomputed sums: AutoSensor is 0x13F (Flash,
    /// Sensor, Visible, Infrared and all three resolutions), AutoColorWhite 0x717F, AutoColorBlack
    /// 0x71BF (the same with 0x80 instead of 0x40), and AutoGeometry 0x108 (Flash plus Infrared).
    /// </summary>
    [Flags]
    public enum CalibrationFlag : uint {
        /// <summary>
        /// Default value - do not use
        /// </summary>
        None    = 0x0,

        // ===========================
        // Visible representation
        // ===========================

        //! Full resolution		
        Full    = 0x0001,
        //! Half resolution
        Half 	= 0x0002,	
        //! 1/4 resolution
        Quarter	= 0x0004,	

        // ===========================
        // Lights
        // ===========================
        //! Infrared
        Infrared = 0x0008,	
        //! Visible Light
        Visible = 0x0010,	
        //! Ultraviolet light - deprecated
        Ultraviolet = 0x0020,		
        //! Wavelength agnostic sensor calibration
        Sensor = 0x0020,
        
        //! White calibration card
        ColorWhite = 0x0040,
        //! Black calibration card
        ColorBlack = 0x0080,

        //! use camera flash
        Flash       = 0x100,
        //! no light
        NoLight     = 0x200,
        //! Save calibration in new format 
        NewCalibFormat = 0x400,

        //! Both lights
        Both    = 0x1000,
        //! Left light
        Left    = 0x2000,
        //! Right light
        Right   = 0x4000,

        //! Auto-calibrate sensor
        AutoSensor              = 0x100 + 0x20 + 0x10 + 0x08 + 0x04 + 0x02 + 0x01,

        //! Auto-calibrate color white
        AutoColorWhite          = 0x4000 + 0x2000 + 0x1000 + 0x100 + 0x40 + 0x20 + 0x10 + 0x08 + 0x04 + 0x02 + 0x01,

        //! Auto-calibrate color black
        AutoColorBlack          = 0x4000 + 0x2000 + 0x1000 + 0x100 + 0x80 + 0x20 + 0x10 + 0x08 + 0x04 + 0x02 + 0x01,

        //! Auto-calibrate geometry
        AutoGeometry            = 0x100 + 0x08,

    };

    public enum SnapshotMode : int {
        Default           = 0,
        GlareReduction    = 1
    }

    public enum DeviceGeneration : int {
        Unknown = 0,
        Icon1   = 1,
        Icon2   = 2,
        Icon2_1 = 3
    }

    /// <summary>
    /// Flags, so positions combine; TopLeft | BottomRight is 0x9, and SetLightPosition passes that
    /// value on as a uint.
    /// </summary>
    [Flags]
    public enum LightPositions : int {
        None             = 0,
        TopLeft          = 0x1,
        TopRight         = 0x2,
        BottomLeft       = 0x4,
        BottomRight      = 0x8
    }

    /// <summary>
    /// Cast to int and passed as the colour selector of the Color* calibration methods.
    /// </summary>
    public enum CalibColor : int
    {
        //! Calibrate white
        White = 0,
        //! Calibrate black
        Black = 1
    }

    /// <summary>
    /// Cast to int alongside CalibColor to pick which light set a colour calibration entry belongs
    /// to.
    /// </summary>
    public enum LightConfig : int
    {
        //! Calibrate with both lights enabled
        Both = 0,
        //! Calibrate with only left light enabled 
        Left = 1,
        //! Calibrate with only right light enabled
        Right = 2
    }

    /// <summary>
    /// Read and written as a whole through the RfidOperationMode property; the enum itself is
    /// marshalled, not cast.
    /// </summary>
    public enum RfidOperationMode : int
    {
        PowerOff = 0,
        PowerOn = 1,
        MaintenanceEnter = 2,
        MaintenanceLeave = 3,
        Reset = 4
    }

    /// <summary>
    /// Pack = 1 and sequential layout fix the field order and remove padding, so the five doubles
    /// occupy exactly 40 bytes in declaration order when marshalled to native code.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DistortionParameters
    {
        public double CenterX;
        public double CenterY;
        public double Coeff_x2;
        public double Coeff_x4;
        public double Coeff_x6;
    }

    /// <summary>
    /// Cast to uint in ExGetClippedBitmap; the numeric values 0 to 3 are what the native call
    /// receives.
    /// </summary>
    public enum ExClipping : int {
        None = 0,
        Document = 1,
        Face = 2,
        Raw = 3
    }

    /// <summary>
    /// A wrapper containing undocumented and experimental device functionality a device.
    /// </summary>
    public class DevDevice : Device {
        // ======================================
        // Accessors
        // ======================================
        private Eeprom _eeprom;
        /// <summary>
        /// Created in the constructor and replaceable through the FlashIndex setter, including with
        /// null.
        /// </summary>
        private FlashFileIndex _flashIndex;
        /// <summary>
        /// Native booleans passed as uint; OcrOnMrz maps isInverted onto these.
        /// </summary>
        private const uint BoolTrue = 0x1;
        private const uint BoolFalse = 0x0;
        /// <summary>
        /// Distinct single bits (1, 2, 4, 8), so open options can be OR-ed together.
        /// </summary>
        public const uint OpenWithoutCalibration = 0x1;
        public const uint OpenWithoutSensorInit = 0x2;
        public const uint OpenSkipCalibrationCacheCreation = 0x4;
        public const uint OpenSkipCalibrationCacheUse = 0x8;
        /// <summary>
        /// Key values of the UInt16 type taken by EepromSet, EepromGet and EepromRemove.
        /// </summary>
        public const UInt16 EpromKeyProductionId = 0;
        public const UInt16 EpromKeySerialNumber = 1;
        public const UInt16 EpromKeyPcbRevision = 2;
        /// <summary>
        /// Access a device's EEPROM for proximity calibration related values
        /// </summary>
        public Eeprom Eeprom {
            // Built on first read from the Handle current at that moment; later reads return the
            // same instance.
            get {
                // lazily instantiate
                if (_eeprom == null) {
                    _eeprom = new Eeprom(Handle);
                }
                return _eeprom;
            }
        }
        /// <summary>
        /// Access to the FRAM based file storage on the device
        /// </summary>
        public FlashFileIndex FlashIndex {
            get {
                return _flashIndex;
            }
            set {
                _flashIndex = value;
            }
        }

        /// <summary>
        /// Each setter overwrites its field, so only the most recently registered delegate of each
        /// kind stays referenced by this object.
        /// </summary>
        private OnProximity currentHandler = null;
        private OnDsmLog currentDsmHandler = null;

        // ======================================
        // Constructors
        // ======================================
        /// <summary>
        /// Initializes a new instance of the <see cref="DevDevice"/> class.
        /// </summary>
        /// <param name="identifier">An unique identifier of the device</param>
        public DevDevice(string identifier)
            : base(identifier)
        {
            // The index keeps this device and reads its Handle on each call rather than copying it
            // here.
            _flashIndex = new FlashFileIndex(this);
        }

        // ======================================
        // Convenience methods
        // ======================================
        /// <summary>
        /// Clip Bitmap based on last snapshot information on the document, face or raw image
        /// </summary>
        /// <param name="args">Last set of snapshot arguments</param>
        /// <param name="clipping">Clipping mode: Document, Face or Raw</param>
        /// <returns>Bitmap</returns>
        public Bitmap ExGetClippedBitmap(SnapshotEventArgs args, ExClipping clipping) 
        {
            // Uses the handle stored in the snapshot arguments, not this device's Handle, so the
            // clip refers to that snapshot's image.
            return NativeTools.GetClippedScan(args.Handle, (uint)clipping);
        }

        // ======================================
        // Properties
        // ======================================
        public RfidOperationMode RfidOperationMode {
            get {
                RfidOperationMode mode;
                // The mode comes back through the out parameter and is returned only if the native
                // call reports success.
                Exception.AssertTrue(
                    CalrefenScanNative.Dev_GetRfidOperationMode(Handle, out mode)
                );
                return mode;
            }
            set {
                Exception.AssertTrue(
                    CalrefenScanNative.Dev_SetRfidOperationMode(Handle, value)
                );
            }
        }

        public DeviceGeneration GetDeviceGeneration()
        {
            DeviceGeneration gen;
            Exception.AssertTrue(CalrefenScanNative.Dev_GetDeviceGeneration(Handle, out gen));
            return gen;
        }


        // ======================================
        // Methods
        // ======================================
        public byte[] GetFlash(int offset, int size) {
            // A negative size makes the array allocation throw OverflowException before any native
            // call; size 0 still calls the native read with an empty buffer.
            byte[] res = new byte[size];
            // Pinning keeps the array from moving while native code writes into it through the raw
            // pointer; the pin is released even when the assertion throws.
            GCHandle resBytesHandle = GCHandle.Alloc(res, GCHandleType.Pinned);
            IntPtr resPtr = resBytesHandle.AddrOfPinnedObject();
            try {
                Exception.AssertTrue(CalrefenScanNative.Dev_GetFlash(Handle, resPtr, offset, size, IntPtr.Zero));
            } finally {
                resBytesHandle.Free();
            }
            return res;
        }

        /// <summary>
        /// size is passed exactly as given and is independent of buf.Length, so the native side
        /// reads that many bytes starting from the pinned buffer.
        /// </summary>
        public void SetFlash(byte[] buf, int offset, int size)
        {
            GCHandle bufHandle = GCHandle.Alloc(buf, GCHandleType.Pinned);
            IntPtr bufPtr = bufHandle.AddrOfPinnedObject();
            try {
                Exception.AssertTrue(CalrefenScanNative.Dev_SetFlash(Handle, bufPtr, offset, size, IntPtr.Zero));
            } finally {
                bufHandle.Free();
            }
        }

        public void SensorMemoryToFlash() {
            Exception.AssertTrue(CalrefenScanNative.Dev_SensorMemoryToFlash(Handle));
        }

        public void SensorFlashToMemory()
        {
            Exception.AssertTrue(CalrefenScanNative.Dev_SensorFlashToMemory(Handle));
        }

        /// <summary>
        /// Two-step read: the size call sets the buffer length, then the data call fills it. A size
        /// of 0 yields an empty string.
        /// </summary>
        public String SensorGetData()
        {
            int size = 0;
            Exception.AssertTrue(CalrefenScanNative.Dev_SensorGetDataSize(Handle, out size));
            byte[] data = new byte[size];

            GCHandle resBytesHandle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try {
                IntPtr resPtr = resBytesHandle.AddrOfPinnedObject();
                Exception.AssertTrue(CalrefenScanNative.Dev_SensorGetData(Handle, resPtr, size));
            } finally {
                resBytesHandle.Free();
            }

            // ASCII decoding turns any byte above 127 into '?', and a NUL byte stays in the string
            // rather than ending it.
            return System.Text.Encoding.ASCII.GetString(data);
        }

        public void SensorSetData(String data)
        {
            // Non-ASCII characters become '?' before sending, and a null string throws
            // ArgumentNullException here; the byte count sent carries no terminator.
            byte[] dataArray = System.Text.Encoding.ASCII.GetBytes(data);
            GCHandle targetHandle = GCHandle.Alloc(dataArray, GCHandleType.Pinned);
            try {
                IntPtr targetPtr = targetHandle.AddrOfPinnedObject();
                Exception.AssertTrue(CalrefenScanNative.Dev_SensorSetData(Handle, targetPtr, dataArray.Length));
            } finally {
                targetHandle.Free();
            }
        }

        public void SensorGetValues(Resolution resolution, Light light,
                                    out UInt16 redGain,
                                    out UInt16 green1Gain,
                                    out UInt16 green2Gain,
                                    out UInt16 blueGain,
                                    out UInt16 shutterWidthHi,
                                    out UInt16 shutterWidthLo,
                                    out UInt16 shutterDelay)
        {
            // Resolution and Light are cast to int; the seven gain and shutter values come back
            // through out parameters and are only meaningful if the assertion passes.
            Exception.AssertTrue(CalrefenScanNative.Dev_SensorGetValues(Handle,
                (int)resolution, (int)light,
                out redGain,
                out green1Gain,
                out green2Gain,
                out blueGain,
                out shutterWidthHi,
                out shutterWidthLo,
                out shutterDelay));
        }

        public void SensorSetValues(Resolution resolution, Light light,
                                    UInt16 redGain,
                                    UInt16 green1Gain,
                                    UInt16 green2Gain,
                                    UInt16 blueGain,
                                    UInt16 shutterWidthHi,
                                    UInt16 shutterWidthLo,
                                    UInt16 shutterDelay)
        {
            // Mirror of SensorGetValues: the same resolution and light selection with the seven
            // values passed in.
            Exception.AssertTrue(CalrefenScanNative.Dev_SensorSetValues(Handle,
                (int)resolution, (int)light,
                redGain,
                green1Gain,
                green2Gain,
                blueGain,
                shutterWidthHi,
                shutterWidthLo,
                shutterDelay));
        }



        /// <summary>
        /// Single-entry form selected by resolution, light, colour and light configuration; the
        /// parameterless overload below covers every entry in one native call.
        /// </summary>
        public void ColorMemoryToFlash(Resolution res, Light light, CalibColor color, LightConfig config, bool newCalibFormat)
        {
            Exception.AssertTrue(CalrefenScanNative.Dev_ColorMemoryToFlash(Handle, (int)res, (int)light, (int)color, (int)config, newCalibFormat));
        }

        public void ColorMemoryToFlash(bool newCalibFormat)
        {
            Exception.AssertTrue(CalrefenScanNative.Dev_ColorMemoryToFlashAll(Handle, newCalibFormat));
        }

        /// <summary>
        /// All-entry counterpart of the selective ColorFlashToMemory overload below; newCalibFormat
        /// is forwarded unchanged.
        /// </summary>
        public void ColorFlashToMemory(bool newCalibFormat)
        {
            Exception.AssertTrue(CalrefenScanNative.Dev_ColorFlashToMemoryAll(Handle, newCalibFormat));
        }

        public void ColorFlashToMemory(Resolution res, Light light, CalibColor color, LightConfig config, bool newCalibFormat)
        {
            Exception.AssertTrue(CalrefenScanNative.Dev_ColorFlashToMemory(Handle, (int)res, (int)light, (int)color, (int)config, newCalibFormat));
        }

        /// <summary>
        /// The prepare call must run first: it reports jpegLength for the chosen entry and sets up
        /// the data that the following get call copies into the pinned array.
        /// </summary>
        public byte[] ColorFlashToJpeg(Resolution res, Light light, CalibColor color, LightConfig config, bool newCalibFormat)
        {
            UInt32 jpegLength = 0;

            Exception.AssertTrue(CalrefenScanNative.Dev_ColorFlashToJpegPrepare(Handle, out jpegLength, (int)res, (int)light, (int)color, (int)config, newCalibFormat));
            byte[] jpeg = new byte[jpegLength];

            GCHandle resBytesHandle = GCHandle.Alloc(jpeg, GCHandleType.Pinned);
            IntPtr resPtr = resBytesHandle.AddrOfPinnedObject();
            try {
                Exception.AssertTrue(CalrefenScanNative.Dev_ColorFlashToJpegGet(Handle, resPtr, jpegLength));
            } finally {
                resBytesHandle.Free();
            }

            return jpeg;
        }

        /// <summary>
        /// Prepare reports width, height and byte size; Rgb24ToBitmap then reads (y * width + x) *
        /// 3 offsets, so size has to cover width * height * 3 bytes. For 4 x 2 that is 24.
        /// </summary>
        public Bitmap ColorMemoryToBitmap(Resolution res, Light light, CalibColor color, LightConfig config)
        {
            int width = 0;
            int height = 0;
            int size = 0;

            Exception.AssertTrue(CalrefenScanNative.Dev_ColorMemoryToRgb24Prepare(Handle, out width, out height, out size, (int)res, (int)light, (int)color, (int)config));
            byte[] rgbData = new byte[size];

            GCHandle resBytesHandle = GCHandle.Alloc(rgbData, GCHandleType.Pinned);
            IntPtr resPtr = resBytesHandle.AddrOfPinnedObject();
            try
            {
                Exception.AssertTrue(CalrefenScanNative.Dev_ColorMemoryToRgb24Get(Handle, resPtr, size));
            }
            finally {
                resBytesHandle.Free();
            }

            return ExTools.Rgb24ToBitmap(rgbData, width, height);
        }

        /// <summary>
        /// Convert a Bitmap to a calibration array memory world
        /// </summary>
        public void ColorBitmapToMemory(Bitmap image, Resolution res, Light light, CalibColor color, LightConfig config)
        {
            byte[] inputArray = ExTools.BitmapToRgb24(image);
            GCHandle inputHandle = GCHandle.Alloc(inputArray, GCHandleType.Pinned);
            IntPtr inputPtr = inputHandle.AddrOfPinnedObject();
            try
            {
                Exception.AssertTrue(CalrefenScanNative.Dev_ColorRgb24ToMemory(Handle, inputPtr, image.Width, image.Height, (int)res, (int)light, (int)color, (int)config));
            }
            finally
            {
                inputHandle.Free();
            }
        }

        /// <summary>
        /// Returns false instead of throwing when the native detection fails; the catch clause,
        /// through the using alias, matches ApiException only, so other exception types still
        /// propagate.
        /// </summary>
        public bool FindDocumentClipping(Bitmap image, Resolution res, bool isInverted, double extraMargin, bool useFallback) {
            byte[] inputArray = ExTools.BitmapToRgb24(image);
            GCHandle inputHandle = GCHandle.Alloc(inputArray, GCHandleType.Pinned);
            IntPtr inputPtr = inputHandle.AddrOfPinnedObject();
            bool successfulDetect = false;
            try            
            {
                // Converts dots per inch to pixels per metre (39.3700787 inches per metre); 300
                // dpi gives 11811.02, truncated to 11811 by the int cast.
                int ppmx = (int)(image.HorizontalResolution * 39.3700787);
                int ppmy = (int)(image.VerticalResolution * 39.3700787);
                Exception.AssertTrue(
                    CalrefenScanNative.Dev_FindClipDocument(inputPtr, image.Width, image.Height, ppmx, ppmy, (int)res, isInverted, extraMargin, useFallback)
                );
                successfulDetect = true;
            }
            catch (Exception) {
                successfulDetect = false;
            }
            finally
            {
                inputHandle.Free();
            }
            return successfulDetect;
        }
        
        /// <summary>
        /// Two native calls in order: the first clips the input and reports width, height and size,
        /// the second copies the result. A reported size of 0 returns null without the second call.
        /// </summary>
        public Bitmap ClipDocument(Bitmap image, bool findClipping) {
            Bitmap newImage = null;

            byte[] inputArray = ExTools.BitmapToRgb24(image);
            GCHandle inputHandle = GCHandle.Alloc(inputArray, GCHandleType.Pinned);
            IntPtr inputPtr = inputHandle.AddrOfPinnedObject();
            // A default GCHandle has IsAllocated false, so the finally block frees the result pin
            // only when the non-empty branch created it.
            GCHandle resultBytesHandle = new GCHandle();
            try
            {
                int width = 0;
                int height = 0;
                int resultSize = 0;
                Exception.AssertTrue(CalrefenScanNative.Dev_PerformClipDocument(inputPtr, image.Width, image.Height, out width, out height, out resultSize));

                if (resultSize != 0)
                {
                    byte[] resultArray = new byte[resultSize];
                    resultBytesHandle = GCHandle.Alloc(resultArray, GCHandleType.Pinned);
                    IntPtr resultPtr = resultBytesHandle.AddrOfPinnedObject();

                    Exception.AssertTrue(CalrefenScanNative.Dev_GetClipDocument(resultPtr, resultSize));
                    newImage = ExTools.Rgb24ToBitmap(resultArray, width, height);
                }
                else
                {
                    newImage = null;
                }
            }
            finally
            {
                inputHandle.Free();
                if (resultBytesHandle.IsAllocated) resultBytesHandle.Free();
            }
            return newImage;
        }

        /// <summary>
        /// Runs MRZ text recognition on the RGB24 copy of the image, writing into a fixed 512-byte
        /// buffer and reporting the detected angle through the out parameter.
        /// </summary>
        public string OcrOnMrz(Bitmap image, int subsampling, bool isInverted, out int angle, int ppmx, int ppmy)
        {
            // process input image
            byte[] inputArray = ExTools.BitmapToRgb24(image);
            GCHandle inputHandle = GCHandle.Alloc(inputArray, GCHandleType.Pinned);

            // prepare output data
            byte[] textOut = new byte[512];
            GCHandle textHandle = GCHandle.Alloc(textOut, GCHandleType.Pinned);

            // get native pointer
            IntPtr inputPtr = inputHandle.AddrOfPinnedObject();
            try
            {
                // The capacity passed is the buffer length, 512, so the native side is told how
                // much room it has; isInverted travels as BoolTrue or BoolFalse.
                Exception.AssertTrue(CalrefenScanNative.Dev_OcrOnMrz(
                    inputPtr,
                    image.Width,
                    image.Height,
                    ppmx,
                    ppmy,
                    subsampling,
                    isInverted ? BoolTrue : BoolFalse,
                    textHandle.AddrOfPinnedObject(),
                    (uint)textOut.Count(),
                    out angle
                ));
            }
            finally {
                inputHandle.Free();
                textHandle.Free();
            }
            // Only the bytes before the first NUL are decoded; without any NUL all 512 bytes are
            // decoded.
            return Tools.AsciiCStrToString(textOut);
        }

        public void ColorClearInMemory(Resolution res, Light light, CalibColor color, LightConfig config)
        {
            Exception.AssertTrue(CalrefenScanNative.Dev_ColorClearInMemory(Handle, (int)res, (int)light, (int)color, (int)config));
        }

        /// <summary>
        /// Static and device-independent: computes geometry calibration from an image and returns
        /// the native side's text result.
        /// </summary>
        public static string GeometryCalibrateOffline(Bitmap calibrationCard, DeviceGeneration gen) {
            string geoVerbose = null;
            BitmapData data = null;
            try
            {
                // LockBits with Format24bppRgb hands native code 24-bit pixels whatever the source
                // format, and the stride is passed so padded rows are read correctly.
                data = calibrationCard.LockBits(
                    new Rectangle(0, 0, calibrationCard.Width, calibrationCard.Height),
                       ImageLockMode.ReadOnly,
                       PixelFormat.Format24bppRgb);
                UInt32 size = 0;
                Exception.AssertTrue(CalrefenScanNative.Dev_GeometryCalibrateOfflinePrepare(data.Scan0, data.Width, data.Height, data.Stride, out size, gen));

                byte[] rawData = new byte[size];
                GCHandle resHandle = GCHandle.Alloc(rawData, GCHandleType.Pinned);
                try
                {
                    IntPtr resPtr = resHandle.AddrOfPinnedObject();
                    Exception.AssertTrue(CalrefenScanNative.Dev_GeometryCalibrateOfflineGet(resPtr, size));
                    // PtrToStringAnsi stops at the first NUL in the pinned buffer, so any bytes
                    // after it are ignored.
                    geoVerbose = Marshal.PtrToStringAnsi(resPtr);
                }
                finally {
                    resHandle.Free();
                }
            }
            finally
            {
                // data is null only if LockBits itself failed, so UnlockBits runs exactly when the
                // lock succeeded.
                if (data != null)
                {
                    calibrationCard.UnlockBits(data);
                }
            }
            return geoVerbose;
        }

        /// <summary>
        /// Same two-step result retrieval as GeometryCalibrateOffline, but the input is text; both
        /// share Dev_GeometryCalibrateOfflineGet for the second step.
        /// </summary>
        public static string GeometryCalibrateOfflineText(string values) {
            string geoVerbose = null;
            try
            {
                UInt32 size = 0;
                Exception.AssertTrue(CalrefenScanNative.Dev_GeometryCalibrateOfflineFromText(values, out size));

                byte[] rawData = new byte[size];
                GCHandle resHandle = GCHandle.Alloc(rawData, GCHandleType.Pinned);
                try
                {
                    IntPtr resPtr = resHandle.AddrOfPinnedObject();
                    Exception.AssertTrue(CalrefenScanNative.Dev_GeometryCalibrateOfflineGet(resPtr, size));
                    geoVerbose = Marshal.PtrToStringAnsi(resPtr);
                }
                finally
                {
                    resHandle.Free();
                }
            }
            finally
            {
            }
            return geoVerbose;
        }

        /// <summary>
        /// The prepare call sets the size; the array length is then passed back as the capacity,
        /// and the ANSI string is read up to its first NUL.
        /// </summary>
        public string GeometryGetCalibration()
        {
            string verbose = null;
            UInt32 size = 0;

            Exception.AssertTrue(CalrefenScanNative.Dev_GeometryPrepareCalibration(Handle, out size));
            byte[] data = new byte[size];

            GCHandle dataHandle = GCHandle.Alloc(data, GCHandleType.Pinned);

            try
            {
                IntPtr resPtr = dataHandle.AddrOfPinnedObject();

                Exception.AssertTrue(CalrefenScanNative.Dev_GeometryGetCalibration(Handle, resPtr, (UInt32)data.Length));
                verbose = Marshal.PtrToStringAnsi(resPtr);
            }
            finally
            {
                dataHandle.Free();
            }
            return verbose;
        }

        /// <summary>
        /// The whole calibration arrives as one marshalled GeoCalibData value through the out
        /// parameter, with no intermediate buffer.
        /// </summary>
        public GeoCalibData GeometryGetCalibrationStruct()
        {
            GeoCalibData data;
            Exception.AssertTrue(CalrefenScanNative.Dev_GeometryGetCalibrationStruct(Handle, out data));
            return data;
        }

        public void GeometryFlashToMemory(bool newCalibFormat)
        {
            Exception.AssertTrue(CalrefenScanNative.Dev_GeometryFlashToMemory(Handle, newCalibFormat));
        }

        public void GeometryMemoryToFlash(bool newCalibFormat)
        {
            Exception.AssertTrue(CalrefenScanNative.Dev_GeometryMemoryToFlash(Handle, newCalibFormat));
        }

        public void GeometrySetCalibration(String geoVerbose)
        {
            Exception.AssertTrue(CalrefenScanNative.Dev_GeometrySetCalibration(Handle, geoVerbose));
        }

        /// <summary>
        /// Default AutoSensor is 0x13F; the third native argument is always IntPtr.Zero here.
        /// </summary>
        public void CalibrateSensor(CalibrationFlag flags = CalibrationFlag.AutoSensor)
        {
            Exception.AssertTrue(CalrefenScanNative.Dev_CalibrateSensor(Handle, flags, IntPtr.Zero));
        }

        /// <summary>
        /// Default AutoColorWhite is 0x717F; pass AutoColorBlack (0x71BF) for the black card.
        /// </summary>
        public void CalibrateColor(CalibrationFlag flags = CalibrationFlag.AutoColorWhite)
        {
            Exception.AssertTrue(CalrefenScanNative.Dev_CalibrateColor(Handle, flags, IntPtr.Zero));
        }

        /// <summary>
        /// Default AutoGeometry is 0x108, Flash plus Infrared.
        /// </summary>
        public void CalibrateGeometry(CalibrationFlag flags = CalibrationFlag.AutoGeometry)
        {
            Exception.AssertTrue(CalrefenScanNative.Dev_CalibrateGeometry(Handle, flags, IntPtr.Zero));
        }

        /// <summary>
        /// Has no default, so callers must choose the flags; unlike the other Calibrate methods no
        /// third argument is passed.
        /// </summary>
        public void CalibrateFormat(CalibrationFlag flags)
        {
            Exception.AssertTrue(CalrefenScanNative.Dev_CalibrateFormat(Handle, flags));
        }
        
        public static void ImageLogDisable()
        {
            Exception.AssertTrue(CalrefenScanNative.Dev_ImageLogDisable());
        }

        /// <summary>
        /// StringToHGlobalAnsi makes an unmanaged ANSI copy of the path; it is freed in finally, so
        /// the pointer is valid only for the duration of the call.
        /// </summary>
        public static void ImageLogEnable(String path)
        {
            IntPtr pth = Marshal.StringToHGlobalAnsi(path);
            try {
                Exception.AssertTrue(CalrefenScanNative.Dev_ImageLogEnable(pth));
            }
            finally
            {
                Marshal.FreeHGlobal(pth);
            }
        }

        /// <summary>
        /// Start and stop form a pair around the sharpness stream on this device.
        /// </summary>
        public void CalibrateSharpnessStart()
        {
            Exception.AssertTrue(CalrefenScanNative.Dev_SharpenStartStream(Handle));
        }
        
        public void CalibrateSharpnessStop()
        {
            Exception.AssertTrue(CalrefenScanNative.Dev_SharpenStopStream(Handle));
        }

        /// <summary>
        /// The value length is taken from buffer.Length; a null buffer throws from GCHandle.Alloc
        /// before any native call.
        /// </summary>
        public void EepromSet(UInt16 key, byte[] buffer)
        {
            GCHandle bufferHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try
            {
                IntPtr bufferPtr = bufferHandle.AddrOfPinnedObject();
                Exception.AssertTrue(CalrefenScanNative.Dev_EepromSetValue(Handle, key, bufferPtr, (UInt32)buffer.Length));
            }
            finally {
                bufferHandle.Free();
            }
        }
        
        public byte[] EepromGet(UInt16 key)
        {
            // The size is used directly without an assertion; a negative value makes the
            // allocation throw OverflowException, and 0 gives an empty array that is still passed
            // to the get call.
            int len = CalrefenScanNative.Dev_EepromGetValueSize(Handle, key);
            byte[] buffer = new byte[len];

            GCHandle resHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try
            {
                IntPtr resPtr = resHandle.AddrOfPinnedObject();  
                Exception.AssertTrue(CalrefenScanNative.Dev_EepromGetValue(Handle, key, resPtr, (UInt32)buffer.Length));
            }
            finally {
                resHandle.Free();
            }
            return buffer;
        }
        
        public void EepromRemove(UInt16 key)
        {
            Exception.AssertTrue(CalrefenScanNative.Dev_EepromRemoveValue(Handle, key));
        }

        public void SetLightPosition(Light light, LightPositions positions)
        {
            // Light is cast to int and the position flags to uint.
            Exception.AssertTrue(CalrefenScanNative.Dev_SnapshotSetLightPositions(Handle, (int)light, (uint)positions));
        }

        public void SetProximityHandler(OnProximity handler) {
            currentHandler = handler;
            // The field is assigned before registration so the delegate passed to native code is
            // the one this object keeps referenced.
            Exception.AssertTrue(CalrefenScanNative.Dev_SetProximityHandler(Handle, currentHandler));
        }
        
        public void SetProximity(bool active, int threshold, int interval) {
            // The bool travels as 1 or 0; threshold and interval are passed unchanged.
            Exception.AssertTrue(CalrefenScanNative.Dev_SetProximity(Handle, active ? 1 : 0, threshold, interval));
        }
        
        public void SetDsmLogHandler(OnDsmLog handler)
        {
            // Kept in a field, like currentHandler, so the GC cannot collect it while native code holds it.
            currentDsmHandler = handler;
            Exception.AssertTrue(CalrefenScanNative.Dev_SetDsmLogHandler(Handle, currentDsmHandler));
        }
        

        /// <summary>
        /// Delegate to wrap "Detection of Document Sync Mark" log messages
        /// </summary>
        /// <param name="message">Logging information</param>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void OnDsmLog([In, MarshalAs(UnmanagedType.LPStr)] String message);

        /// <summary>
        /// Delegate to wrap proximity and luxmeter measurements
        /// </summary>
        /// <param name="threshold">Current threshold value</param>
        /// <param name="interval">Current proximity sampling interval</param>
        /// <param name="proximity">Proximity sample measurement</param>
        /// <param name="lux">Lux sample measurement</param>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void OnProximity(int threshold, int interval, int proximity, int lux);
    }


    /// <summary>
    /// Bitmap and byte-array conversions shared by DevDevice's image methods.
    /// </summary>
    public class ExTools
    {
        /// <summary>
        /// Input is row-major R, G, B triplets with no row padding. The output Format32bppRgb lays
        /// each pixel out in memory as B, G, R and an unused byte, so R lands at offset 2 and B at
        /// offset 0. For width 4, pixel (1, 0) reads bytes 3 to 5. An array shorter than width *
        /// height * 3 throws IndexOutOfRangeException partway through.
        /// </summary>
        public static unsafe Bitmap Rgb24ToBitmap(byte[] bmpData, int width, int height)
        {
            Bitmap bmp = new Bitmap(width, height, PixelFormat.Format32bppRgb);
            BitmapData newBdata = bmp.LockBits(new Rectangle(0, 0, (width), height), ImageLockMode.ReadWrite, bmp.PixelFormat);

            for (int y = 0; y < height; y++)
            {
                // Rows start at Stride intervals from Scan0, not at width * 4, so any padding the
                // bitmap uses is respected.
                byte* p = (byte*)newBdata.Scan0 + y * newBdata.Stride;
                for (int x = 0; x < width; x++)
                {
                    int index = (y * width + x) * 3;
                    p[x * 4 + 0] = bmpData[index + 2];
                    p[x * 4 + 1] = bmpData[index + 1];
                    p[x * 4 + 2] = bmpData[index + 0];
                }
            }
            bmp.UnlockBits(newBdata);
            return bmp;
        }

        /// <summary>
        /// LockBits with Format24bppRgb converts the image to B, G, R bytes with rows padded to
        /// Stride; this copies each row out and reorders it into tightly packed R, G, B. For width
        /// 3, each row is 9 bytes of pixels within a 12-byte stride, and the 3 padding bytes are
        /// dropped.
        /// </summary>
        public static byte[] BitmapToRgb24(Bitmap image) {
            if (image == null) throw new ArgumentNullException("image");

            byte[] rgbData = new byte[image.Width * image.Height * 3];

            BitmapData data = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            try
            {
                byte[] pixelData = new byte[data.Stride];
                for (int i = 0; i < data.Height; i++)
                {
                    // Copies one full stride row, padding included, into the reusable pixelData
                    // buffer before reordering.
                    Marshal.Copy(new IntPtr(data.Scan0.ToInt64() + (i * data.Stride)), pixelData, 0, data.Stride);
                    for (int j = 0; j < data.Width; j++)
                    {
                        rgbData[((i * image.Width) + j) * 3] = pixelData[(j * 3) + 2];
                        rgbData[(((i * image.Width) + j) * 3) + 1] = pixelData[(j * 3) + 1];
                        rgbData[(((i * image.Width) + j) * 3) + 2] = pixelData[j * 3];
                    }
                }
            }
            finally
            {
                image.UnlockBits(data);
            }
            return rgbData;
        }
    }

    /// <summary>
    /// Native file index in the device's FRAM storage, addressed through the owning device's Handle
    /// at each call. Rewind and GetNext iterate file names.
    /// </summary>
    public class FlashFileIndex
    {
        private DevDevice _device;

        public FlashFileIndex(DevDevice device) {
            _device = device;
        }

        public void CreateFile(string p, int dataSize) {
            Exception.AssertTrue(CalrefenScanNative.Dev_FlashFileIndexCreateFile(_device.Handle, p, dataSize));
        }
        
        public void Rewind() {
            Exception.AssertTrue(CalrefenScanNative.Dev_FlashFileIndexRewind(_device.Handle));
        }

        public string GetNext() {
            // PtrToStringAnsi returns null for a zero pointer, so a zero result from the native
            // call comes back as null.
            IntPtr pValue = CalrefenScanNative.Dev_FlashFileIndexGetNext(_device.Handle);
            return Marshal.PtrToStringAnsi(pValue);
        }
        
        public bool FileExists(string filename) {
            // Returns the native answer directly with no assertion, so a failed call is
            // indistinguishable from a missing file.
            return CalrefenScanNative.Dev_FlashFileIndexFileExists(_device.Handle, filename);
        }

        /// <summary>
        /// The size is asked for first, and the managed array is then passed directly for the
        /// native call to fill from offset 0.
        /// </summary>
        public byte[] GetFileData(string p) {
            int sizeOut = 0;
            Exception.AssertTrue(CalrefenScanNative.Dev_FlashFileIndexGetFileSize(_device.Handle, p, out sizeOut));
            byte[] buffer = new byte[sizeOut];
            Exception.AssertTrue(CalrefenScanNative.Dev_FlashFileIndexGetData(_device.Handle, p, buffer, 0, sizeOut));
            return buffer;
        }
        
        public void DeleteFile(string p) {
            Exception.AssertTrue(CalrefenScanNative.Dev_FlashFileIndexDeleteFile(_device.Handle, p));
        }
        
        public void SetFile(string p, byte[] fileData)
        {
            // Creates the entry sized to fileData.Length before writing, so the write that follows
            // covers exactly the declared size.
            Exception.AssertTrue(CalrefenScanNative.Dev_FlashFileIndexCreateFile(_device.Handle, p, fileData.Length));
            Exception.AssertTrue(CalrefenScanNative.Dev_FlashFileIndexSetData(_device.Handle, p, fileData, 0, fileData.Length));
        }
        
        public void Format() {
            Exception.AssertTrue(CalrefenScanNative.Dev_FlashFileIndexFormat(_device.Handle));
        }
    }

    /// <summary>
    /// Decodes fixed-size native text buffers.
    /// </summary>
    class Tools
    {
        /// <summary>
        /// The text ends at the first zero byte: { 65, 66, 0, 67 } gives "AB". Without a zero the
        /// whole array is decoded, and an empty array gives an empty string.
        /// </summary>
        public static string AsciiCStrToString(byte[] data) {
            Encoding encoding = Encoding.ASCII;
            int length = Array.FindIndex(data, 0, (x) => (x == 0));
            if (length >= 0)
                return encoding.GetString(data, 0, length);
            else
                return encoding.GetString(data);
        }
    }
}
