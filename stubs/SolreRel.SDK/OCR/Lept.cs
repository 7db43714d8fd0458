// Stand-in helper of the inner SolreRel SDK: image files through Debian's leptonica (liblept.so.5), called by P/Invoke.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace SolreRel.SDK.OCR
{
    /// <summary>Reads, converts, crops, rotates, fills and encodes images with leptonica.</summary>
    internal static class Lept
    {
        const string L = "liblept.so.5";
        [DllImport(L)] public static extern IntPtr pixRead(string file);
        [DllImport(L)] static extern IntPtr pixReadMem(byte[] data, UIntPtr size);
        [DllImport(L)] static extern int pixWriteMem(out IntPtr data, out UIntPtr size, IntPtr pix, int format);
        [DllImport(L)] public static extern int pixWrite(string file, IntPtr pix, int format);
        [DllImport(L)] public static extern void pixDestroy(ref IntPtr pix);
        [DllImport(L)] public static extern IntPtr pixConvertTo8(IntPtr pix, int cmap);
        [DllImport(L)] public static extern IntPtr pixConvertTo32(IntPtr pix);
        [DllImport(L)] public static extern IntPtr pixClone(IntPtr pix);
        [DllImport(L)] public static extern IntPtr pixScale(IntPtr pix, float sx, float sy);
        [DllImport(L)] public static extern IntPtr pixScaleBySampling(IntPtr pix, float sx, float sy);
        [DllImport(L)] static extern IntPtr pixClipRectangle(IntPtr pix, IntPtr box, IntPtr boxc);
        [DllImport(L)] public static extern int pixSetSpp(IntPtr pix, int spp);
        [DllImport(L)] public static extern IntPtr pixConvertTo1(IntPtr pix, int threshold);
        [DllImport(L)] public static extern int pixFindSkew(IntPtr pix1, out float angle, out float conf);
        [DllImport(L)] public static extern IntPtr pixRotate(IntPtr pix, float angle, int type, int incolor, int w, int h);
        [DllImport(L)] public static extern IntPtr pixRotateOrth(IntPtr pix, int quads);
        [DllImport(L)] static extern int pixGetDimensions(IntPtr pix, out int w, out int h, out int d);
        [DllImport(L)] static extern int pixGetWpl(IntPtr pix);
        [DllImport(L)] static extern IntPtr pixGetData(IntPtr pix);
        [DllImport(L)] static extern int pixSetInRectArbitrary(IntPtr pix, IntPtr box, uint val);
        [DllImport(L)] static extern IntPtr boxCreate(int x, int y, int w, int h);
        [DllImport(L)] static extern void boxDestroy(ref IntPtr box);
        [DllImport(L)] static extern void lept_free(IntPtr p);

        /// <summary>Leptonica's file format for an extension such as "png" or "JPG".</summary>
        public static int Format(string ext)
        {
            switch ((ext ?? "").ToLowerInvariant())
            {
                case "bmp": return 1;
                case "jpg": case "jpeg": return 2;
                case "png": return 3;
                case "tif": case "tiff": return 4;
                case "gif": return 13;
                default: throw new ArgumentException("Unsupported image format: " + ext);
            }
        }

        public static IntPtr Read(string file)
        {
            IntPtr pix = File.Exists(file) ? pixRead(file) : IntPtr.Zero;
            if (pix == IntPtr.Zero) throw new IOException("Cannot read image " + file);
            return pix;
        }

        public static byte[] ReadFile(string file) => File.Exists(file) ? File.ReadAllBytes(file) : throw new FileNotFoundException("No image " + file, file);

        public static IntPtr Read(byte[] data)
        {
            IntPtr pix = data == null || data.Length == 0 ? IntPtr.Zero : pixReadMem(data, (UIntPtr)data.Length);
            if (pix == IntPtr.Zero) throw new InvalidDataException("Cannot decode image bytes");
            return pix;
        }

        public static byte[] Encode(IntPtr pix, string ext)
        {
            if (pixWriteMem(out IntPtr data, out UIntPtr size, pix, Format(ext)) != 0) throw new IOException("Cannot encode image as " + ext);
            var bytes = new byte[(int)size];
            Marshal.Copy(data, bytes, 0, bytes.Length);
            lept_free(data);
            return bytes;
        }

        public static void Size(IntPtr pix, out int w, out int h) => pixGetDimensions(pix, out w, out h, out _);

        /// <summary>The image's grey levels, one byte a pixel, row after row.</summary>
        public static byte[] Gray(IntPtr pix, out int w, out int h)
        {
            IntPtr g = pixConvertTo8(pix, 0);
            pixGetDimensions(g, out w, out h, out _);
            int wpl = pixGetWpl(g);
            var row = new byte[wpl * 4];
            var lum = new byte[w * h];
            IntPtr data = pixGetData(g);
            for (int y = 0; y < h; y++)
            {
                Marshal.Copy(data + y * wpl * 4, row, 0, row.Length);
                // Leptonica keeps the bytes of each 32-bit word in big-endian order.
                for (int x = 0; x < w; x++) lum[y * w + x] = row[x ^ 3];
            }
            pixDestroy(ref g);
            return lum;
        }

        /// <summary>A copy of a 32-bit image cut to the box of pixels that differ from the glass (the corner pixel).</summary>
        public static IntPtr Crop(IntPtr pix32)
        {
            pixGetDimensions(pix32, out int w, out int h, out _);
            int wpl = pixGetWpl(pix32), x0 = w, y0 = h, x1 = -1, y1 = -1;
            var data = new int[wpl * h];
            Marshal.Copy(pixGetData(pix32), data, 0, data.Length);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    for (int k = 8; k < 32; k += 8)
                        if (Math.Abs((data[y * wpl + x] >> k & 255) - (data[0] >> k & 255)) > 40)
                        {
                            x0 = Math.Min(x0, x); x1 = Math.Max(x1, x); y0 = Math.Min(y0, y); y1 = Math.Max(y1, y);
                        }
            if (x1 < 0) return pixClone(pix32);
            IntPtr box = boxCreate(x0, y0, x1 - x0 + 1, y1 - y0 + 1), cut = pixClipRectangle(pix32, box, IntPtr.Zero);
            boxDestroy(ref box);
            return cut;
        }

        /// <summary>Fills a rectangle of a 32-bit image with an RGB colour.</summary>
        public static void Fill(IntPtr pix32, System.Drawing.Rectangle r, System.Drawing.Color c)
        {
            IntPtr box = boxCreate(r.X, r.Y, r.Width, r.Height);
            pixSetInRectArbitrary(pix32, box, (uint)c.R << 24 | (uint)c.G << 16 | (uint)c.B << 8 | c.A);
            boxDestroy(ref box);
        }
    }
}
