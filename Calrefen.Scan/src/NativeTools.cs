/*
 * Turns scan images held in native scan event arguments into GDI+ bitmaps that carry the scan
 * resolution. GetScan reads the full-pane image and GetClippedScan reads one clipping. Both ask
 * the native side for a byte size, copy that many bytes into a pinned managed array, decode them,
 * and copy the result into a new Bitmap. UpdateResolutionInfo then sets the bitmap's DPI. A
 * reported size of zero makes either method return null.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;

namespace Calrefen.Scan
{
    /// <summary>
    /// A provider class for helper methods.
    /// </summary>
    public class NativeTools
    {
        /// <summary>
        /// Does nothing for a null bitmap, so callers can pass a decode result straight through.
        /// </summary>
        internal static void UpdateResolutionInfo(IntPtr args, Bitmap bitmap)
        {
            if (bitmap == null)
                return;

            int resolution_horz = 0;
            int resolution_vert = 0;
            ScanApiNative.EventArgsGetScanResolution(args, out resolution_horz, out resolution_vert);
            // The resolution is applied only when both axes are nonzero; otherwise the bitmap
            // keeps the DPI it decoded with. Dividing by inches per meter turns a per-meter value
            // into DPI, for example 11811 / 39.3700787 ≈ 300.
            if (resolution_horz != 0 && resolution_vert != 0)
                bitmap.SetResolution((float)(resolution_horz / 39.3700787), (float)(resolution_vert / 39.3700787));
        }

        /// <summary>
        /// Get the scan image in <paramref name="args"/>.
        /// </summary>
        /// <param name="args">Pointer to scan event args.</param>
        /// <returns>Always the scan image of the full pane, regardless of clipping option.</returns>
        internal static Bitmap GetScan(IntPtr args)
        {
            int scan_result_size = ScanApiNative.EventArgsGetScanDataSize(args);
            if (scan_result_size == 0)
                return null;
            byte[] scan_result = new byte[scan_result_size];
            // Pinning keeps the array at a fixed address while native code writes into it, and the
            // finally block unpins it even if the copy throws.
            GCHandle pinned_scan_result = GCHandle.Alloc(scan_result, GCHandleType.Pinned);
            try
            {
                IntPtr scan_result_ptr = pinned_scan_result.AddrOfPinnedObject();
                ScanApiNative.EventArgsGetScanData(args, scan_result_ptr, scan_result_size);
            }
            finally
            {
                pinned_scan_result.Free();
            }

            bool documentIsClipped = ScanApiNative.EventArgsGetScanDocumentIsClipped(args) != 0;
            Bitmap final_result = null;

            using (Stream strm = new MemoryStream(scan_result))
            {
                using (Image img = Image.FromStream(strm))
                {
                    // Copying into a new Bitmap frees the result from the stream, which GDI+ needs
                    // open for an image from FromStream, so it stays valid after both usings
                    // close.
                    final_result = new Bitmap(img);
                }
                UpdateResolutionInfo(args, final_result);
            }
            return final_result;
        }

        /// <summary>
        /// Get the clipped scan image in <paramref name="args"/>.
        /// </summary>
        /// <param name="args">Pointer to scan event args.</param>
        /// <returns>The scan image of the defined clipping</returns>
        public static Bitmap GetClippedScan(IntPtr args, uint clipping)
        {
            // The size is requested for the given clipping value, so zero means that clipping has
            // no image.
            int scan_result_size = ScanApiNative.EventArgsGetClippedScanDataSize(args, clipping);
            if (scan_result_size == 0)
                return null;
            byte[] scan_result = new byte[scan_result_size];
            GCHandle pinned_scan_result = GCHandle.Alloc(scan_result, GCHandleType.Pinned);
            try
            {
                IntPtr scan_result_ptr = pinned_scan_result.AddrOfPinnedObject();
                ScanApiNative.EventArgsGetClippedScanData(args, clipping, scan_result_ptr, scan_result_size);
            }
            finally
            {
                pinned_scan_result.Free();
            }

            bool documentIsClipped = ScanApiNative.EventArgsGetScanDocumentIsClipped(args) != 0;
            Bitmap final_result = null;

            using (Stream strm = new MemoryStream(scan_result))
            {
                using (Image img = Image.FromStream(strm))
                {
                    final_result = new Bitmap(img);
                }
                UpdateResolutionInfo(args, final_result);
            }
            return final_result;
        }
    }
}
