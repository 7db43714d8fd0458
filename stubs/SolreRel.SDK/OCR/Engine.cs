// Stand-in helper of the inner SolreRel SDK: reads a document's images (Tesseract text, MRZ, PDF417 barcode) into OCR fields.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SolreRel.SDK.OCR
{
    internal class OcrSettings
    {
        public SOCR_DateField_ExtractFormat Date = new SOCR_DateField_ExtractFormat { ExtractMode = EDataExtractFormat.Parsed, DateFormat = "" };
        public SOCR_MeasureField_ExtractFormat Measure = new SOCR_MeasureField_ExtractFormat { ExtractMode = EDataExtractFormat.Parsed, MeasureFormat = EMeasureFormat.Metric };
        public EDataExtractFormat ColorSex = EDataExtractFormat.Parsed;
        public int TimeoutMs;
        public string DateFormat => string.IsNullOrEmpty(Date.DateFormat) ? "yyyy-MM-dd" : Date.DateFormat;
    }

    /// <summary>Everything one reading of a document found.</summary>
    internal class Found
    {
        public List<SOCRField> Fields = new List<SOCRField>();
        public string RawOCR, Classification, CardType, Issuer, Nationality, State;
        public EDocSide Side = EDocSide.UNKNOWN;
        public byte[][] Images;
    }

    internal static class Engine
    {
        /// <summary>Images indexed by EOCRDocumentImageType; the front and back are read.</summary>
        public static Found Run(byte[][] images, bool barcode, EOCRProcessMode mode, OcrSettings s)
        {
            var f = new Found { Images = images };
            var raw = new StringBuilder();
            MrzResult mrz = null;
            Barcode.Aamva dl = null;
            foreach (int idx in new[] { (int)EOCRDocumentImageType.Front, (int)EOCRDocumentImageType.Back })
            {
                if (images[idx] == null) continue;
                var side = idx == 0 ? EDocSide.FRONT : EDocSide.BACK;
                IntPtr pix = Lept.Read(images[idx]);
                try
                {
                    List<TextLine> lines = mode == EOCRProcessMode.MRZOnly ? null : Tess.Read(pix, null, s.TimeoutMs);
                    if (lines != null) foreach (var l in lines) raw.AppendLine(l.Text);
                    if (mode == EOCRProcessMode.CreditCardOnly) { Card(lines, side, f); continue; }
                    if (mrz == null)
                    {
                        var m = lines == null ? null : Mrz.Find(lines);
                        // OCR of the MRZ font depends on its size: the MRZ alphabet alone, at three scales, until every check holds.
                        foreach (float scale in new[] { 1f, 0.5f, 2f })
                        {
                            if (m != null && m.Fields.All(x => x.Valid)) break;
                            var m2 = Mrz.Find(Scaled(pix, scale, s.TimeoutMs));
                            if (m2 != null && (m == null || m2.Fields.Count(x => x.Valid) > m.Fields.Count(x => x.Valid))) m = m2;
                        }
                        if (m != null)
                        {
                            mrz = m;
                            if (lines == null) raw.AppendLine(string.Join("\n", m.Lines));
                            f.Side = side;
                            foreach (var x in m.Fields)
                                f.Fields.Add(new SOCRField { Label = x.Label, Text = Format(x.Label, x.Raw, "yyMMdd", s), Score = x.Valid ? m.Confidence : 0f, Aoi = x.Aoi, FieldSource = EFieldSource.MRZ, FieldBinarySource = EFieldBinarySource.MRZ, Side = side });
                        }
                    }
                    if (barcode && dl == null)
                    {
                        string text = Barcode.CBarcode.Decode(pix, out _);
                        dl = text == null ? null : Barcode.Aamva.Parse(text);
                        if (dl != null)
                        {
                            if (f.Side == EDocSide.UNKNOWN) f.Side = side;
                            foreach (var e in dl.Elements)
                                if (Barcode.Aamva.Labels.TryGetValue(e.Key, out string label))
                                    f.Fields.Add(new SOCRField { Label = label, Text = Format(label, e.Key == "DAW" ? e.Value + " lb" : e.Key == "DAX" ? e.Value + " kg" : e.Value, dl.DateFormat, s), Score = 1f, FieldSource = EFieldSource.VIS, FieldBinarySource = EFieldBinarySource.BARCODE, Side = side });
                        }
                    }
                }
                finally { Lept.pixDestroy(ref pix); }
            }
            f.RawOCR = raw.ToString();
            if (mrz != null)
            {
                f.Classification = mrz.DocumentCode;
                f.Issuer = mrz.Issuer;
                f.Nationality = mrz.Nationality;
                char c = mrz.DocumentCode.Length > 0 ? mrz.DocumentCode[0] : ' ';
                f.CardType = c == 'P' ? "Passport" : c == 'V' ? "Visa" : "ID Card";
            }
            else if (dl != null)
            {
                f.Classification = dl.SubfileType;
                f.Issuer = dl.Get("DCG") ?? (Document.Countries.IsCanadian(dl.Get("DAJ")) ? "CAN" : "USA");
                f.State = dl.Get("DAJ");
                f.CardType = dl.SubfileType == "DL" ? "Driver License" : "ID Card";
            }
            else if (f.Fields.Count > 0) f.CardType = "Credit Card";
            return f;
        }

        /// <summary>The lines of the image read at a scale with the MRZ alphabet, their boxes in the image's pixels.</summary>
        static List<TextLine> Scaled(IntPtr pix, float scale, int timeoutMs)
        {
            IntPtr sp = scale == 1f ? Lept.pixClone(pix) : Lept.pixScale(pix, scale, scale);
            try
            {
                return Tess.Read(sp, Mrz.Chars, timeoutMs).Select(l => new TextLine { Text = l.Text, Confidence = l.Confidence, Box = new Rectangle((int)(l.Box.X / scale), (int)(l.Box.Y / scale), (int)(l.Box.Width / scale), (int)(l.Box.Height / scale)) }).ToList();
            }
            finally { Lept.pixDestroy(ref sp); }
        }

        /// <summary>A bank card: the 13 to 19 digit number that passes the Luhn check, and MM/YY.</summary>
        static void Card(List<TextLine> lines, EDocSide side, Found f)
        {
            foreach (var l in lines)
            {
                string d = new string(l.Text.Where(char.IsDigit).ToArray());
                if (d.Length >= 13 && d.Length <= 19 && l.Text.All(c => char.IsDigit(c) || c == ' ') && Luhn(d))
                    f.Fields.Add(new SOCRField { Label = "BankCardNumber", Text = d, Score = l.Confidence / 100f, Aoi = l.Box, FieldSource = EFieldSource.VIS, Side = side });
                var m = System.Text.RegularExpressions.Regex.Match(l.Text, @"\b(0[1-9]|1[0-2])/(\d\d)\b");
                if (m.Success)
                    f.Fields.Add(new SOCRField { Label = "BankCardValidThru", Text = m.Value, Score = l.Confidence / 100f, Aoi = l.Box, FieldSource = EFieldSource.VIS, Side = side });
            }
        }

        internal static bool Luhn(string d)
        {
            int sum = 0;
            for (int i = 0; i < d.Length; i++)
            {
                int v = d[d.Length - 1 - i] - '0';
                if (i % 2 == 1) { v *= 2; if (v > 9) v -= 9; }
                sum += v;
            }
            return sum % 10 == 0;
        }

        static readonly Dictionary<string, string> Colours = new Dictionary<string, string>
        {
            { "BLK", "Black" }, { "BLU", "Blue" }, { "BRO", "Brown" }, { "GRY", "Gray" }, { "GRN", "Green" }, { "HAZ", "Hazel" },
            { "MAR", "Maroon" }, { "PNK", "Pink" }, { "DIC", "Dichromatic" }, { "UNK", "Unknown" }, { "BAL", "Bald" },
            { "BLN", "Blond" }, { "RED", "Red" }, { "SDY", "Sandy" }, { "WHI", "White" },
        };

        /// <summary>A field's text in the set date, measure and colour/sex formats.</summary>
        internal static string Format(string label, string raw, string dateFormat, OcrSettings s)
        {
            bool colorSex = s.ColorSex == EDataExtractFormat.Parsed, measure = s.Measure.ExtractMode == EDataExtractFormat.Parsed;
            switch (label)
            {
                case "DateOfBirth": case "DateOfExpiry": case "DateOfIssue":
                    return s.Date.ExtractMode == EDataExtractFormat.Parsed && Dates.TryExact(raw, dateFormat, label == "DateOfBirth", out DateTime d)
                        ? d.ToString(s.DateFormat, CultureInfo.InvariantCulture) : raw;
                case "Sex":
                    if (!colorSex) return raw;
                    return raw == "M" || raw == "1" ? "Male" : raw == "F" || raw == "2" ? "Female" : "Unspecified";
                case "EyesColor": case "HairColor":
                    return colorSex && Colours.TryGetValue(raw.ToUpperInvariant(), out string name) ? name : raw;
                case "Height":
                    if (!measure || !Measures.Centimetres(raw, out double cm)) return raw;
                    if (s.Measure.MeasureFormat == EMeasureFormat.Metric) return Math.Round(cm) + " cm";
                    int inches = (int)Math.Round(cm / 2.54);
                    return inches / 12 + "'" + inches % 12 + "\"";
                case "Weight":
                    if (!measure || !Measures.Kilograms(raw, out double kg)) return raw;
                    return s.Measure.MeasureFormat == EMeasureFormat.Metric ? Math.Round(kg) + " kg" : Math.Round(kg / 0.45359237) + " lb";
                default:
                    return raw;
            }
        }

        /// <summary>Re-encodes image bytes in the format of an extension; null stays null.</summary>
        public static byte[] Encode(byte[] image, string extension)
        {
            if (image == null) return null;
            IntPtr pix = Lept.Read(image);
            try { return Lept.Encode(pix, extension); }
            finally { Lept.pixDestroy(ref pix); }
        }

        /// <summary>Bytes of an image given as base64 (optionally a data URI); null or empty gives null.</summary>
        public static byte[] FromBase64(string b64)
        {
            if (string.IsNullOrEmpty(b64)) return null;
            int comma = b64.StartsWith("data:", StringComparison.Ordinal) ? b64.IndexOf(',') : -1;
            return Convert.FromBase64String(b64.Substring(comma + 1));
        }

        public static byte[] FromFile(string path) => string.IsNullOrEmpty(path) ? null : System.IO.File.ReadAllBytes(path);
    }

    internal static class Dates
    {
        /// <summary>Reads a date in one format; two-digit years are of this century, a birth year not in the future.</summary>
        public static bool TryExact(string text, string format, bool birth, out DateTime d)
        {
            if (!DateTime.TryParseExact((text ?? "").Trim(), format, CultureInfo.InvariantCulture, DateTimeStyles.None, out d)) return false;
            if (format.Contains("yyyy")) return true;
            int yy = d.Year % 100, now = DateTime.Today.Year;
            d = d.AddYears(now - now % 100 + yy - d.Year);
            if (birth && d > DateTime.Today) d = d.AddYears(-100);
            return true;
        }

        /// <summary>Reads a date in the set format or in the formats documents write.</summary>
        public static bool TryAny(string text, string preferred, bool birth, out DateTime d)
        {
            foreach (var fmt in new[] { preferred, "yyyy-MM-dd", "yyMMdd", "MMddyyyy", "yyyyMMdd", "MM/dd/yyyy" })
                if (!string.IsNullOrEmpty(fmt) && TryExact(text, fmt, birth, out d) && d.Year > 1850) return true;
            d = default(DateTime);
            return false;
        }
    }

    internal static class Measures
    {
        /// <summary>"070 IN", "178 CM", "5'10\"" or plain inches.</summary>
        public static bool Centimetres(string raw, out double cm)
        {
            var m = System.Text.RegularExpressions.Regex.Match(raw.ToUpperInvariant(), @"^\s*(\d+)\s*('\s*(\d+)""?|CM|IN)?\s*$");
            cm = 0;
            if (!m.Success) return false;
            double v = double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
            cm = m.Groups[2].Value == "CM" ? v : m.Groups[3].Success ? (v * 12 + double.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture)) * 2.54 : v * 2.54;
            return true;
        }

        /// <summary>"154 lb" or "70 kg".</summary>
        public static bool Kilograms(string raw, out double kg)
        {
            var m = System.Text.RegularExpressions.Regex.Match(raw.ToUpperInvariant(), @"^\s*(\d+)\s*(LB|KG)\s*$");
            kg = 0;
            if (!m.Success) return false;
            double v = double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
            kg = m.Groups[2].Value == "KG" ? v : v * 0.45359237;
            return true;
        }
    }
}
