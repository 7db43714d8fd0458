/*
 * Builds test inputs on the spot: passport MRZ lines with computed check digits, a PNG page
 * showing them, a PDF417 image of a text, dark images with a chosen glowing share, and a blank
 * page. Td3 composes its second line through Cd, and Page renders whatever lines it is given. Each
 * image file gets a new name in the temp folder and its path is returned; Uv returns PNG bytes
 * instead. Devices first points STUB_DEVICES at a fresh copy of the sample devices, then creates
 * the device object.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using SolreRel.SDK.NETStandard2_0.Devices;
using ZXing;
using ZXing.Common;

namespace Tests.SolreRelProcessing
{
    /// <summary>Test documents made on the spot: an MRZ page, a PDF417 with an AAMVA payload, UV images.</summary>
    static class Data
    {
        /// <summary>A Canadian (Ontario) licence: dates are CCYYMMDD.</summary>
        public const string Aamva = "@\n\x1e\rANSI 636012080001DL00290190DLDAQX1234567\nDCSSMITH\nDACANNA\nDBB19740812\nDBA20990415\nDBD20220415\nDBC2\nDAU070 IN\nDAYBRO\nDAJON\nDCGCAN\r";

        public static NS20_CDevices Devices()
        {
            Tests.Common.StubDevices.Fresh();
            return new NS20_CDevices(IntPtr.Zero);
        }

        static string Temp(string ext) => Path.Combine(Path.GetTempPath(), "solrerel-" + Guid.NewGuid().ToString("N") + "." + ext);

        /// <summary>
        /// Weights 7, 3, 1 repeat; digits count as themselves, letters as A=10 onward, anything
        /// else ('&lt;') as 0, and the digit is the sum mod 10. For example, "12" gives 1·7 + 2·3 =
        /// 13, so the digit is '3'.
        /// </summary>
        static char Cd(string s)
        {
            int[] w = { 7, 3, 1 };
            int t = 0;
            for (int i = 0; i < s.Length; i++) t += (char.IsDigit(s[i]) ? s[i] - '0' : char.IsLetter(s[i]) ? s[i] - 'A' + 10 : 0) * w[i % 3];
            return (char)('0' + t % 10);
        }

        /// <summary>The two TD3 lines of a passport; badDob spoils the birth date's check digit.</summary>
        public static string[] Td3(string names, string number, string dob, string expiry, bool badDob = false)
        {
            string num = number.PadRight(9, '<'), opt = new string('<', 14);
            // A spoiled birth-date digit is the correct one plus one, mod 10, so '7' becomes '8'
            // and '9' becomes '0'.
            string l2 = num + Cd(num) + "CAN" + dob + (badDob ? (char)('0' + (Cd(dob) - '0' + 1) % 10) : Cd(dob)) + "F" + expiry + Cd(expiry) + opt + Cd(opt);
            // The composite digit covers the number and its digit (0–9), the birth date and its
            // digit (13–19), and expiry through the optional digit (21–42). It skips the
            // nationality and sex. These offsets hold only for a number of at most nine characters
            // and six-character dates.
            l2 += Cd(l2.Substring(0, 10) + l2.Substring(13, 7) + l2.Substring(21, 22));
            return new[] { ("P<CAN" + names).PadRight(44, '<'), l2 };
        }

        /// <summary>A PNG page with a title and the MRZ lines in a monospaced font.</summary>
        public static string Page(params string[] mrz)
        {
            string path = Temp("png");
            using (var b = new Bitmap(720, 260))
            using (var g = Graphics.FromImage(b))
            using (var title = new Font("DejaVu Sans", 20))
            using (var mono = new Font("DejaVu Sans Mono", 14))
            {
                g.Clear(Color.White);
                g.DrawString("PASSPORT  CANADA", title, Brushes.Black, 20, 20);
                for (int i = 0; i < mrz.Length; i++) g.DrawString(mrz[i], mono, Brushes.Black, 20, 150 + i * 32);
                b.Save(path, ImageFormat.Png);
            }
            return path;
        }

        /// <summary>A PNG holding a PDF417 of the text.</summary>
        public static string Pdf417(string text)
        {
            string path = Temp("png");
            var writer = new BarcodeWriter { Format = BarcodeFormat.PDF_417, Options = new EncodingOptions { Width = 700, Height = 240, Margin = 20 } };
            using (var b = writer.Write(text)) b.Save(path, ImageFormat.Png);
            return path;
        }

        /// <summary>A dark PNG whose given share of pixels glows.</summary>
        public static byte[] Uv(double share)
        {
            using (var b = new Bitmap(100, 100))
            using (var g = Graphics.FromImage(b))
            using (var ms = new MemoryStream())
            {
                g.Clear(Color.FromArgb(20, 10, 40));
                // The white band spans the top (int)(100·share) rows, so a share of 0.25 lights 25
                // of the 100 rows.
                g.FillRectangle(Brushes.White, 0, 0, 100, (int)(100 * share));
                b.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }

        public static string Blank()
        {
            string path = Temp("png");
            using (var b = new Bitmap(300, 200))
            {
                using (var g = Graphics.FromImage(b)) g.Clear(Color.White);
                b.Save(path, ImageFormat.Png);
            }
            return path;
        }
    }
}
