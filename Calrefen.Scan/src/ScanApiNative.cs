/*
 * Imports the object-based C API of the native CalrefenScan library, where devices and other
 * objects are opaque IntPtr handles. Properties come back as dictionaries, read either through
 * size-then-copy calls or through iterators. Device events are pulled with WaitForEvent, and its
 * args handle is queried with the EventArgsGet* functions. Setters and actions return a uint
 * status, while buzzer and LED getters return their value directly as int. Failure details come
 * from GetLastResultValue and GetLastResultMessage.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Calrefen.Scan
{
    /// <summary>
    /// P/Invoke declarations of the native scan library (libCalrefenScan.so beside the assembly).
    /// Status results are non-zero on success; the last-error functions tell why a call failed.
    /// </summary>
    internal static class ScanApiNative
    {
        /// <summary>
        /// This is the same base name as CalrefenScanNative, so both classes bind to one loaded
        /// library.
        /// </summary>
        const string Lib = "CalrefenScan";

        /// <summary>
        /// With Cdecl, the delegate's function pointer uses the C calling convention. message
        /// arrives as a raw pointer that the handler decodes itself.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void LogHandler(uint level, IntPtr message);

        // Runtime, log and errors
        [DllImport(Lib)] internal static extern IntPtr GetProperties();
        /// <summary>
        /// level is the uint form of LogLevel, where lower values are more severe. For example, a
        /// maximum of Warn (3) covers Fatal (1), Error (2) and Warn (3).
        /// </summary>
        [DllImport(Lib)] internal static extern void SetLogMaxLevel(uint level);
        /// <summary>
        /// Only a function pointer reaches the native side. The caller must keep the delegate
        /// referenced while it is installed.
        /// </summary>
        [DllImport(Lib)] internal static extern void SetLogHandler(LogHandler handler);
        [DllImport(Lib)] internal static extern uint GetLastResultValue();
        /// <summary>
        /// The message is copied into a caller buffer of size bytes.
        /// </summary>
        [DllImport(Lib)] internal static extern uint GetLastResultMessage(IntPtr buffer, int size);
        [DllImport(Lib)] internal static extern void ObjectFree(IntPtr obj);
        /// <summary>
        /// The call waits up to timeoutMs for the next event. device and args receive handles, and
        /// the EventArgsGet* functions below read from args.
        /// </summary>
        [DllImport(Lib)] internal static extern uint WaitForEvent(int timeoutMs, out IntPtr device, out IntPtr args);

        // Dictionaries and their iterators
        [DllImport(Lib)] internal static extern int DictionaryGetSize(IntPtr dict, IntPtr key);
        /// <summary>
        /// A value is read in two steps: DictionaryGetSize gives its byte length for the key, then
        /// DictionaryGet copies it into a buffer of that size. Keys and values pass as raw
        /// pointers, so the caller encodes and frees them.
        /// </summary>
        [DllImport(Lib)] internal static extern uint DictionaryGet(IntPtr dict, IntPtr key, IntPtr value, int size);
        [DllImport(Lib)] internal static extern uint DictionarySet(IntPtr dict, IntPtr key, IntPtr value);
        [DllImport(Lib)] internal static extern IntPtr DictionaryNewIterator(IntPtr dict);
        /// <summary>
        /// The iterator is taken by ref, so the native side can replace the handle in the caller's
        /// variable as it advances. Read the key and value only while IteratorIsGood returns
        /// non-zero.
        /// </summary>
        [DllImport(Lib)] internal static extern void IteratorIncrement(ref IntPtr it);
        [DllImport(Lib)] internal static extern uint IteratorIsGood(IntPtr it);
        [DllImport(Lib)] internal static extern uint IteratorGetKey(IntPtr it, IntPtr buffer, int size);
        [DllImport(Lib)] internal static extern int IteratorGetValueSize(IntPtr it);
        [DllImport(Lib)] internal static extern uint IteratorGetValue(IntPtr it, IntPtr buffer, int size);

        // Device
        [DllImport(Lib)] internal static extern IntPtr NewDevice(IntPtr identifier);
        /// <summary>
        /// DeviceOpen and DeviceClose act on a handle from NewDevice. NewDevice's identifier is a
        /// raw pointer to text that the caller marshals.
        /// </summary>
        [DllImport(Lib)] internal static extern uint DeviceOpen(IntPtr dev);
        [DllImport(Lib)] internal static extern uint DeviceClose(IntPtr dev);
        [DllImport(Lib)] internal static extern uint DeviceIsPlugged(IntPtr dev);
        [DllImport(Lib)] internal static extern uint DeviceGetState(IntPtr dev);
        [DllImport(Lib)] internal static extern uint DeviceSetEventFilter(IntPtr dev, uint filter);
        /// <summary>
        /// No CharSet is given, so the string uses the default marshalling. That is a temporary
        /// ANSI copy on .NET Framework and UTF-8 on .NET Core under Unix.
        /// </summary>
        [DllImport(Lib)] internal static extern uint DeviceSetSessionId(IntPtr dev, string sessionId);
        [DllImport(Lib)] internal static extern IntPtr DeviceGetProperties(IntPtr dev);
        /// <summary>
        /// DevicePersistentGetSize returns the total byte count as an int. The Get and Set calls
        /// move size bytes at offset through a managed array pinned for the call.
        /// </summary>
        [DllImport(Lib)] internal static extern int DevicePersistentGetSize(IntPtr dev);
        [DllImport(Lib)] internal static extern uint DevicePersistentGetData(IntPtr dev, byte[] data, int offset, int size);
        [DllImport(Lib)] internal static extern uint DevicePersistentSetData(IntPtr dev, byte[] data, int offset, int size);
        /// <summary>
        /// size is an int here, so an image larger than int.MaxValue bytes cannot be passed.
        /// </summary>
        [DllImport(Lib)] internal static extern uint DeviceUpdateFirmware(IntPtr dev, IntPtr data, int size, IntPtr reserved);
        [DllImport(Lib)] internal static extern uint DeviceAbortLongTermOperation(IntPtr dev);
        [DllImport(Lib)] internal static extern uint DeviceReboot(IntPtr dev);
        [DllImport(Lib)] internal static extern uint DeviceRequestMrz(IntPtr dev);

        // Licences
        [DllImport(Lib)] internal static extern uint DeviceLicenseStore(IntPtr dev, string license);
        /// <summary>
        /// The size comes back as the int return value rather than through an out parameter.
        /// DeviceLicenseRetrieve then fills a StringBuilder whose capacity must be at least that
        /// size.
        /// </summary>
        [DllImport(Lib)] internal static extern int DeviceLicenseRetrieveSize(IntPtr dev, string guid);
        [DllImport(Lib)] internal static extern uint DeviceLicenseRetrieve(IntPtr dev, string guid, StringBuilder license, int size);
        /// <summary>
        /// With no MarshalAs, the returned bool uses the four-byte BOOL default.
        /// </summary>
        [DllImport(Lib)] internal static extern bool DeviceLicenseExists(IntPtr dev, string guid);
        [DllImport(Lib)] internal static extern uint DeviceLicenseRemove(IntPtr dev, string guid);
        /// <summary>
        /// To list licences, loop over indexes up to DeviceLicenseGetCount and read each identifier
        /// with DeviceLicenseGetGuidSize and then DeviceLicenseGetGuid.
        /// </summary>
        [DllImport(Lib)] internal static extern int DeviceLicenseGetCount(IntPtr dev);
        [DllImport(Lib)] internal static extern int DeviceLicenseGetGuidSize(IntPtr dev, int index);
        [DllImport(Lib)] internal static extern uint DeviceLicenseGetGuid(IntPtr dev, int index, StringBuilder guid, int size);

        // Snapshot
        [DllImport(Lib)] internal static extern uint DeviceSnapshotSetScale(IntPtr dev, uint scale);
        /// <summary>
        /// Format and light are passed as plain uint values, so any managed enum used for them must
        /// be cast.
        /// </summary>
        [DllImport(Lib)] internal static extern uint DeviceSnapshotSetFormat(IntPtr dev, uint format);
        [DllImport(Lib)] internal static extern uint DeviceSnapshotSetJpegQuality(IntPtr dev, int quality);
        [DllImport(Lib)] internal static extern uint DeviceSnapshotSetLight(IntPtr dev, uint light, uint enabled);
        /// <summary>
        /// The light flags come back as the uint return value itself, not as a status.
        /// </summary>
        [DllImport(Lib)] internal static extern uint DeviceSnapshotGetLightFlags(IntPtr dev, uint light);
        [DllImport(Lib)] internal static extern uint DeviceSnapshotSetLightFlags(IntPtr dev, uint light, uint flags);
        /// <summary>
        /// The factor is returned directly as a double, so this getter has no status to check.
        /// </summary>
        [DllImport(Lib)] internal static extern double DeviceSnapshotGetLightShutterWidthFactor(IntPtr dev, uint light);
        [DllImport(Lib)] internal static extern uint DeviceSnapshotSetLightShutterWidthFactor(IntPtr dev, uint light, double factor);
        [DllImport(Lib)] internal static extern uint DeviceSnapshotRequest(IntPtr dev);
        [DllImport(Lib)] internal static extern uint DeviceSnapshotReset(IntPtr dev);

        // Feedback: buzzer and LED
        [DllImport(Lib)] internal static extern uint DeviceFeedbackPerform(IntPtr dev, uint what);
        /// <summary>
        /// Buzzer and LED follow the same shape. Each has Reset and Perform calls, int getters that
        /// return the current value, and setters that return a uint status.
        /// </summary>
        [DllImport(Lib)] internal static extern uint DeviceBuzzerReset(IntPtr dev);
        [DllImport(Lib)] internal static extern uint DeviceBuzzerPerform(IntPtr dev);
        [DllImport(Lib)] internal static extern int DeviceBuzzerGetVolume(IntPtr dev);
        [DllImport(Lib)] internal static extern uint DeviceBuzzerSetVolume(IntPtr dev, int value);
        [DllImport(Lib)] internal static extern int DeviceBuzzerGetFrequency(IntPtr dev);
        [DllImport(Lib)] internal static extern uint DeviceBuzzerSetFrequency(IntPtr dev, int value);
        [DllImport(Lib)] internal static extern int DeviceBuzzerGetDuration(IntPtr dev);
        [DllImport(Lib)] internal static extern uint DeviceBuzzerSetDuration(IntPtr dev, int value);
        [DllImport(Lib)] internal static extern int DeviceBuzzerGetHighTime(IntPtr dev);
        [DllImport(Lib)] internal static extern uint DeviceBuzzerSetHighTime(IntPtr dev, int value);
        [DllImport(Lib)] internal static extern int DeviceBuzzerGetLowTime(IntPtr dev);
        [DllImport(Lib)] internal static extern uint DeviceBuzzerSetLowTime(IntPtr dev, int value);
        [DllImport(Lib)] internal static extern int DeviceBuzzerGetDutyCycle(IntPtr dev);
        [DllImport(Lib)] internal static extern uint DeviceBuzzerSetDutyCycle(IntPtr dev, int value);
        [DllImport(Lib)] internal static extern uint DeviceLedReset(IntPtr dev);
        [DllImport(Lib)] internal static extern uint DeviceLedPerform(IntPtr dev);
        [DllImport(Lib)] internal static extern int DeviceLedGetColor(IntPtr dev);
        [DllImport(Lib)] internal static extern uint DeviceLedSetColor(IntPtr dev, int value);
        [DllImport(Lib)] internal static extern int DeviceLedGetDuration(IntPtr dev);
        [DllImport(Lib)] internal static extern uint DeviceLedSetDuration(IntPtr dev, int value);
        [DllImport(Lib)] internal static extern int DeviceLedGetHighTime(IntPtr dev);
        [DllImport(Lib)] internal static extern uint DeviceLedSetHighTime(IntPtr dev, int value);
        [DllImport(Lib)] internal static extern int DeviceLedGetLowTime(IntPtr dev);
        [DllImport(Lib)] internal static extern uint DeviceLedSetLowTime(IntPtr dev, int value);
        /// <summary>
        /// LED usage is read and written as a uint, unlike the int colour and timing values.
        /// </summary>
        [DllImport(Lib)] internal static extern uint DeviceLedGetUsage(IntPtr dev);
        [DllImport(Lib)] internal static extern uint DeviceLedSetUsage(IntPtr dev, uint value);

        // Event arguments
        [DllImport(Lib)] internal static extern uint EventArgsGetDeviceState(IntPtr args);
        /// <summary>
        /// Every EventArgsGet* import reads from the args handle that WaitForEvent returned.
        /// </summary>
        [DllImport(Lib)] internal static extern uint EventArgsGetDocumentPresent(IntPtr args);
        [DllImport(Lib)] internal static extern uint EventArgsGetMrz(IntPtr args, IntPtr buffer, int size);
        /// <summary>
        /// pages and total receive the progress counts, and result receives a uint code.
        /// </summary>
        [DllImport(Lib)] internal static extern uint EventArgsGetProgress(IntPtr args, out int pages, out int total, out uint result);
        [DllImport(Lib)] internal static extern uint EventArgsGetProgressMessage(IntPtr args, IntPtr buffer, int size);
        [DllImport(Lib)] internal static extern uint EventArgsGetScanFormat(IntPtr args);
        [DllImport(Lib)] internal static extern uint EventArgsGetScanLight(IntPtr args);
        [DllImport(Lib)] internal static extern uint EventArgsGetScanResult(IntPtr args);
        [DllImport(Lib)] internal static extern double EventArgsGetScanMotion(IntPtr args);
        [DllImport(Lib)] internal static extern uint EventArgsGetScanResolution(IntPtr args, out int horizontal, out int vertical);
        /// <summary>
        /// Scan data is read in two steps: EventArgsGetScanDataSize, then EventArgsGetScanData into
        /// a buffer of that size. The clipped variants follow the same pattern for each clipping
        /// value.
        /// </summary>
        [DllImport(Lib)] internal static extern int EventArgsGetScanDataSize(IntPtr args);
        [DllImport(Lib)] internal static extern uint EventArgsGetScanData(IntPtr args, IntPtr buffer, int size);
        [DllImport(Lib)] internal static extern uint EventArgsGetScanDocumentIsClipped(IntPtr args);
        [DllImport(Lib)] internal static extern int EventArgsGetClippedScanDataSize(IntPtr args, uint clipping);
        [DllImport(Lib)] internal static extern uint EventArgsGetClippedScanData(IntPtr args, uint clipping, IntPtr buffer, int size);
        [DllImport(Lib)] internal static extern uint EventArgsGetClippedScanDimensions(IntPtr args, uint clipping, out int x, out int y);
        [DllImport(Lib)] internal static extern uint EventArgsGetClippedScanMillimeters(IntPtr args, uint clipping, out double x, out double y);
        /// <summary>
        /// This call takes the Clipping enum and returns a DocumentShape enum directly, while the
        /// neighbouring clipped calls take clipping as a uint. Enums cross as their underlying
        /// integer.
        /// </summary>
        [DllImport(Lib)] internal static extern DocumentShape EventArgsGetClippedScanShape(IntPtr args, Clipping clipping);
        [DllImport(Lib)] internal static extern uint EventArgsGetMrzRegionCoordinates(IntPtr args, out int x, out int y, out int width, out int height);
        [DllImport(Lib)] internal static extern UvReaction EventArgsGetScanUvReaction(IntPtr args);
        [DllImport(Lib)] internal static extern UvReaction EventArgsGetScanUvReactionForTest(IntPtr args, UvReactionTestType test);
        [DllImport(Lib)] internal static extern bool EventArgsGetScanHasInfraredInk(IntPtr args);
        /// <summary>
        /// Barcodes are indexed up to EventArgsGetBarcodesCount. Each one is read in two steps: its
        /// size, then a copy into a managed array of at least that length.
        /// </summary>
        [DllImport(Lib)] internal static extern int EventArgsGetBarcodesCount(IntPtr args);
        [DllImport(Lib)] internal static extern int EventArgsGetBarcodeSize(IntPtr args, int index);
        [DllImport(Lib)] internal static extern uint EventArgsGetBarcode(IntPtr args, int index, byte[] data, int size);
    }
}
