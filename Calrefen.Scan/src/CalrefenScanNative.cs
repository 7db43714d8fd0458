/*
 * Imports the device-level Dev_* functions of the native CalrefenScan library. They cover RFID
 * mode, device generation, raw flash and its file index, EEPROM values, sensor, colour and
 * geometry calibration, image clipping and MRZ OCR, image logging, and the proximity and DSM log
 * callbacks. Most take the native device handle first. The offline geometry, clipping, MRZ OCR and
 * image-log functions take none and work on buffers the caller passes. Bulk data uses
 * size-then-copy pairs. No calling convention or bool marshalling is set, so the platform default
 * convention and the four-byte BOOL apply.
 */
using System;
using System.Runtime.InteropServices;

namespace Calrefen.Scan
{
    /// <summary>
    /// P/Invoke declarations of the native Dev_* functions that DevDevice, ExTools and
    /// FlashFileIndex call. Status results are the bool that ApiException.AssertTrue takes.
    /// </summary>
    internal static class CalrefenScanNative
    {
        /// <summary>
        /// The runtime probes platform-specific names for this base name, such as CalrefenScan.dll
        /// on Windows or libCalrefenScan.so on Linux. ScanApiNative binds the same base name.
        /// </summary>
        private const string Lib = "CalrefenScan";

        /// <summary>
        /// Enum parameters and out values cross as their underlying integer type, so these enums
        /// must keep the numbering the native side uses.
        /// </summary>
        [DllImport(Lib)] internal static extern bool Dev_GetRfidOperationMode(IntPtr device, out RfidOperationMode mode);
        [DllImport(Lib)] internal static extern bool Dev_SetRfidOperationMode(IntPtr device, RfidOperationMode mode);
        [DllImport(Lib)] internal static extern bool Dev_GetDeviceGeneration(IntPtr device, out DeviceGeneration gen);
        [DllImport(Lib)] internal static extern bool Dev_SnapshotSetLightPositions(IntPtr device, int light, uint positions);

        /// <summary>
        /// Raw flash is accessed by offset and size through unmanaged memory, and the buffer must
        /// hold size bytes. progress is passed as a raw pointer.
        /// </summary>
        [DllImport(Lib)] internal static extern bool Dev_GetFlash(IntPtr device, IntPtr buffer, int offset, int size, IntPtr progress);
        [DllImport(Lib)] internal static extern bool Dev_SetFlash(IntPtr device, IntPtr buffer, int offset, int size, IntPtr progress);

        [DllImport(Lib, CharSet = CharSet.Ansi)] internal static extern bool Dev_FlashFileIndexCreateFile(IntPtr device, string name, int size);
        /// <summary>
        /// Dev_FlashFileIndexRewind takes only the device, so the listing position is kept per
        /// device on the native side. Each Dev_FlashFileIndexGetNext returns an entry as a raw
        /// pointer, which the caller reads itself.
        /// </summary>
        [DllImport(Lib)] internal static extern bool Dev_FlashFileIndexRewind(IntPtr device);
        [DllImport(Lib)] internal static extern IntPtr Dev_FlashFileIndexGetNext(IntPtr device);
        [DllImport(Lib, CharSet = CharSet.Ansi)] internal static extern bool Dev_FlashFileIndexFileExists(IntPtr device, string name);
        [DllImport(Lib, CharSet = CharSet.Ansi)] internal static extern bool Dev_FlashFileIndexGetFileSize(IntPtr device, string name, out int size);
        /// <summary>
        /// File data moves through managed arrays that are pinned for the call. The array must hold
        /// at least size bytes.
        /// </summary>
        [DllImport(Lib, CharSet = CharSet.Ansi)] internal static extern bool Dev_FlashFileIndexGetData(IntPtr device, string name, [Out] byte[] buffer, int offset, int size);
        [DllImport(Lib, CharSet = CharSet.Ansi)] internal static extern bool Dev_FlashFileIndexSetData(IntPtr device, string name, byte[] buffer, int offset, int size);
        [DllImport(Lib, CharSet = CharSet.Ansi)] internal static extern bool Dev_FlashFileIndexDeleteFile(IntPtr device, string name);
        [DllImport(Lib)] internal static extern bool Dev_FlashFileIndexFormat(IntPtr device);

        /// <summary>
        /// EEPROM entries are keyed by a 16-bit id. Dev_EepromGetValueSize returns the length
        /// directly as an int, and Dev_EepromGetValue then copies that many bytes into caller
        /// memory of that size.
        /// </summary>
        [DllImport(Lib)] internal static extern bool Dev_EepromSetValue(IntPtr device, UInt16 key, IntPtr buffer, UInt32 size);
        [DllImport(Lib)] internal static extern int Dev_EepromGetValueSize(IntPtr device, UInt16 key);
        [DllImport(Lib)] internal static extern bool Dev_EepromGetValue(IntPtr device, UInt16 key, IntPtr buffer, UInt32 size);
        [DllImport(Lib)] internal static extern bool Dev_EepromRemoveValue(IntPtr device, UInt16 key);

        /// <summary>
        /// Each calibration call takes CalibrationFlag options. Three of them also accept a
        /// progress pointer; Dev_CalibrateFormat does not.
        /// </summary>
        [DllImport(Lib)] internal static extern bool Dev_CalibrateSensor(IntPtr device, CalibrationFlag flags, IntPtr progress);
        [DllImport(Lib)] internal static extern bool Dev_CalibrateColor(IntPtr device, CalibrationFlag flags, IntPtr progress);
        [DllImport(Lib)] internal static extern bool Dev_CalibrateGeometry(IntPtr device, CalibrationFlag flags, IntPtr progress);
        [DllImport(Lib)] internal static extern bool Dev_CalibrateFormat(IntPtr device, CalibrationFlag flags);

        [DllImport(Lib)] internal static extern bool Dev_SensorMemoryToFlash(IntPtr device);
        [DllImport(Lib)] internal static extern bool Dev_SensorFlashToMemory(IntPtr device);
        [DllImport(Lib)] internal static extern bool Dev_SensorGetDataSize(IntPtr device, out int size);
        [DllImport(Lib)] internal static extern bool Dev_SensorGetData(IntPtr device, IntPtr buffer, int size);
        [DllImport(Lib)] internal static extern bool Dev_SensorSetData(IntPtr device, IntPtr buffer, int size);
        /// <summary>
        /// For each resolution and light index, seven 16-bit values are read or written together:
        /// four colour gains, the shutter width split into high and low words, and the shutter
        /// delay.
        /// </summary>
        [DllImport(Lib)] internal static extern bool Dev_SensorGetValues(IntPtr device, int resolution, int light,
            out UInt16 redGain, out UInt16 green1Gain, out UInt16 green2Gain, out UInt16 blueGain,
            out UInt16 shutterWidthHi, out UInt16 shutterWidthLo, out UInt16 shutterDelay);
        [DllImport(Lib)] internal static extern bool Dev_SensorSetValues(IntPtr device, int resolution, int light,
            UInt16 redGain, UInt16 green1Gain, UInt16 green2Gain, UInt16 blueGain,
            UInt16 shutterWidthHi, UInt16 shutterWidthLo, UInt16 shutterDelay);

        /// <summary>
        /// Colour tables are addressed by resolution, light, colour and config indices, and the
        /// *All variants take none of these. newCalibFormat is a bool passed with the four-byte
        /// default.
        /// </summary>
        [DllImport(Lib)] internal static extern bool Dev_ColorMemoryToFlash(IntPtr device, int res, int light, int color, int config, bool newCalibFormat);
        [DllImport(Lib)] internal static extern bool Dev_ColorMemoryToFlashAll(IntPtr device, bool newCalibFormat);
        [DllImport(Lib)] internal static extern bool Dev_ColorFlashToMemoryAll(IntPtr device, bool newCalibFormat);
        [DllImport(Lib)] internal static extern bool Dev_ColorFlashToMemory(IntPtr device, int res, int light, int color, int config, bool newCalibFormat);
        /// <summary>
        /// Dev_ColorFlashToJpegPrepare reports the JPEG length for Dev_ColorFlashToJpegGet.
        /// Dev_ColorMemoryToRgb24Prepare reports width, height and byte size for
        /// Dev_ColorMemoryToRgb24Get. For 24-bit RGB, the size is at least width × height × 3; for
        /// example, 100 × 50 pixels gives 15000 bytes.
        /// </summary>
        [DllImport(Lib)] internal static extern bool Dev_ColorFlashToJpegPrepare(IntPtr device, out UInt32 jpegLength, int res, int light, int color, int config, bool newCalibFormat);
        [DllImport(Lib)] internal static extern bool Dev_ColorFlashToJpegGet(IntPtr device, IntPtr buffer, UInt32 size);
        [DllImport(Lib)] internal static extern bool Dev_ColorMemoryToRgb24Prepare(IntPtr device, out int width, out int height, out int size, int res, int light, int color, int config);
        [DllImport(Lib)] internal static extern bool Dev_ColorMemoryToRgb24Get(IntPtr device, IntPtr buffer, int size);
        [DllImport(Lib)] internal static extern bool Dev_ColorRgb24ToMemory(IntPtr device, IntPtr rgb, int width, int height, int res, int light, int color, int config);
        [DllImport(Lib)] internal static extern bool Dev_ColorClearInMemory(IntPtr device, int res, int light, int color, int config);

        /// <summary>
        /// Geometry calibration can be read as bytes, with Prepare then Get, or as a GeoCalibData
        /// struct. The struct is copied from native memory and must match its packed, sequential
        /// layout.
        /// </summary>
        [DllImport(Lib)] internal static extern bool Dev_GeometryPrepareCalibration(IntPtr device, out UInt32 size);
        [DllImport(Lib)] internal static extern bool Dev_GeometryGetCalibration(IntPtr device, IntPtr buffer, UInt32 size);
        [DllImport(Lib)] internal static extern bool Dev_GeometryGetCalibrationStruct(IntPtr device, out GeoCalibData data);
        [DllImport(Lib)] internal static extern bool Dev_GeometryFlashToMemory(IntPtr device, bool newCalibFormat);
        [DllImport(Lib)] internal static extern bool Dev_GeometryMemoryToFlash(IntPtr device, bool newCalibFormat);
        [DllImport(Lib, CharSet = CharSet.Ansi)] internal static extern bool Dev_GeometrySetCalibration(IntPtr device, string geoVerbose);
        /// <summary>
        /// Offline calibration needs no device handle. It works either from a BGR image with its
        /// stride (bytes per row, which may exceed width × 3) or from text. Both calls report a
        /// size, and Dev_GeometryCalibrateOfflineGet then fills a buffer of that size.
        /// </summary>
        [DllImport(Lib)] internal static extern bool Dev_GeometryCalibrateOfflinePrepare(IntPtr bgr, int width, int height, int stride, out UInt32 size, DeviceGeneration gen);
        [DllImport(Lib, CharSet = CharSet.Ansi)] internal static extern bool Dev_GeometryCalibrateOfflineFromText(string values, out UInt32 size);
        [DllImport(Lib)] internal static extern bool Dev_GeometryCalibrateOfflineGet(IntPtr buffer, UInt32 size);

        [DllImport(Lib)] internal static extern bool Dev_SharpenStartStream(IntPtr device);
        [DllImport(Lib)] internal static extern bool Dev_SharpenStopStream(IntPtr device);

        /// <summary>
        /// Clipping takes three calls on an RGB image in caller memory. First find the document,
        /// then perform the clip to learn the output width, height and byte size, then copy the
        /// result with Dev_GetClipDocument into a buffer of that size.
        /// </summary>
        [DllImport(Lib)] internal static extern bool Dev_FindClipDocument(IntPtr rgb, int width, int height, int ppmx, int ppmy, int res, bool isInverted, double extraMargin, bool useFallback);
        [DllImport(Lib)] internal static extern bool Dev_PerformClipDocument(IntPtr rgb, int width, int height, out int outWidth, out int outHeight, out int outSize);
        [DllImport(Lib)] internal static extern bool Dev_GetClipDocument(IntPtr buffer, int size);
        /// <summary>
        /// text is a caller-allocated buffer of textSize bytes that the native side writes into.
        /// Here isInverted is a uint, whereas Dev_FindClipDocument takes a bool.
        /// </summary>
        [DllImport(Lib)] internal static extern bool Dev_OcrOnMrz(IntPtr rgb, int width, int height, int ppmx, int ppmy, int subsampling, uint isInverted, IntPtr text, uint textSize, out int angle);

        [DllImport(Lib)] internal static extern bool Dev_ImageLogEnable(IntPtr path);
        [DllImport(Lib)] internal static extern bool Dev_ImageLogDisable();

        /// <summary>
        /// The handler delegates become native function pointers. The marshaller does not keep them
        /// alive, so the caller must hold a reference for as long as they stay registered.
        /// </summary>
        [DllImport(Lib)] internal static extern bool Dev_SetProximityHandler(IntPtr device, DevDevice.OnProximity handler);
        [DllImport(Lib)] internal static extern bool Dev_SetProximity(IntPtr device, int active, int threshold, int interval);
        [DllImport(Lib)] internal static extern bool Dev_SetDsmLogHandler(IntPtr device, DevDevice.OnDsmLog handler);
    }
}
