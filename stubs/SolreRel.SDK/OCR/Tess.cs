// Stand-in helper of the inner SolreRel SDK: text recognition through Debian's Tesseract (libtesseract.so.5 C API, tesseract-ocr-eng), called by P/Invoke.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

namespace SolreRel.SDK.OCR
{
    /// <summary>One recognised line of text with its place on the image.</summary>
    internal struct TextLine
    {
        public string Text;
        public Rectangle Box;
        public float Confidence;
    }

    internal static class Tess
    {
        const string T = "libtesseract.so.5";
        [DllImport(T)] static extern IntPtr TessBaseAPICreate();
        [DllImport(T)] static extern void TessBaseAPIDelete(IntPtr api);
        [DllImport(T)] static extern int TessBaseAPIInit3(IntPtr api, string datapath, string language);
        [DllImport(T)] static extern int TessBaseAPISetVariable(IntPtr api, string name, string value);
        [DllImport(T)] static extern void TessBaseAPISetImage2(IntPtr api, IntPtr pix);
        [DllImport(T)] static extern void TessBaseAPISetSourceResolution(IntPtr api, int ppi);
        [DllImport(T)] static extern int TessBaseAPIRecognize(IntPtr api, IntPtr monitor);
        [DllImport(T)] static extern IntPtr TessBaseAPIGetIterator(IntPtr api);
        [DllImport(T)] static extern void TessResultIteratorDelete(IntPtr it);
        [DllImport(T)] static extern IntPtr TessResultIteratorGetPageIteratorConst(IntPtr it);
        [DllImport(T)] static extern int TessResultIteratorNext(IntPtr it, int level);
        [DllImport(T)] static extern IntPtr TessResultIteratorGetUTF8Text(IntPtr it, int level);
        [DllImport(T)] static extern float TessResultIteratorConfidence(IntPtr it, int level);
        [DllImport(T)] static extern int TessPageIteratorBoundingBox(IntPtr it, int level, out int l, out int t, out int r, out int b);
        [DllImport(T)] static extern void TessDeleteText(IntPtr text);
        [DllImport(T)] static extern IntPtr TessMonitorCreate();
        [DllImport(T)] static extern void TessMonitorDelete(IntPtr monitor);
        [DllImport(T)] static extern void TessMonitorSetDeadlineMSecs(IntPtr monitor, int ms);

        const int RIL_TEXTLINE = 2;

        /// <summary>Recognises the lines of an image; a whitelist limits the characters; a time-out
        /// of 0 or less means none. Throws TimeoutException when the deadline passes.</summary>
        public static List<TextLine> Read(IntPtr pix, string whitelist, int timeoutMs)
        {
            var lines = new List<TextLine>();
            IntPtr api = TessBaseAPICreate(), monitor = IntPtr.Zero;
            try
            {
                if (TessBaseAPIInit3(api, null, "eng") != 0) throw new InvalidOperationException("Tesseract could not load the English data (tesseract-ocr-eng)");
                if (whitelist != null) TessBaseAPISetVariable(api, "tessedit_char_whitelist", whitelist);
                TessBaseAPISetImage2(api, pix);
                TessBaseAPISetSourceResolution(api, 300);
                if (timeoutMs > 0)
                {
                    monitor = TessMonitorCreate();
                    TessMonitorSetDeadlineMSecs(monitor, timeoutMs);
                }
                if (TessBaseAPIRecognize(api, monitor) != 0) throw new TimeoutException("OCR did not finish within " + timeoutMs + " ms");
                IntPtr it = TessBaseAPIGetIterator(api);
                if (it == IntPtr.Zero) return lines;
                do
                {
                    IntPtr p = TessResultIteratorGetUTF8Text(it, RIL_TEXTLINE);
                    if (p == IntPtr.Zero) continue;
                    string text = Utf8(p).Trim();
                    TessDeleteText(p);
                    TessPageIteratorBoundingBox(TessResultIteratorGetPageIteratorConst(it), RIL_TEXTLINE, out int l, out int t, out int r, out int b);
                    if (text.Length > 0)
                        lines.Add(new TextLine { Text = text, Box = Rectangle.FromLTRB(l, t, r, b), Confidence = TessResultIteratorConfidence(it, RIL_TEXTLINE) });
                }
                while (TessResultIteratorNext(it, RIL_TEXTLINE) != 0);
                TessResultIteratorDelete(it);
                return lines;
            }
            finally
            {
                if (monitor != IntPtr.Zero) TessMonitorDelete(monitor);
                TessBaseAPIDelete(api);
            }
        }

        static string Utf8(IntPtr p)
        {
            int n = 0;
            while (Marshal.ReadByte(p, n) != 0) n++;
            var b = new byte[n];
            Marshal.Copy(p, b, 0, n);
            return System.Text.Encoding.UTF8.GetString(b);
        }
    }
}
