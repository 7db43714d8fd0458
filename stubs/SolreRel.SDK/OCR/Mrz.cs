// Stand-in helper of the inner SolreRel SDK: finds and parses machine readable zones (ICAO 9303 TD1, TD2, TD3) with their check digits.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace SolreRel.SDK.OCR
{
    /// <summary>A field read from the MRZ: label (an EFieldID name), text as written, place, and whether its check holds.</summary>
    internal struct MrzField
    {
        public string Label, Raw;
        public Rectangle Aoi;
        public bool Valid;
    }

    internal class MrzResult
    {
        public string Type, DocumentCode, Issuer, Nationality;
        public string[] Lines;
        public List<MrzField> Fields = new List<MrzField>();
        public float Confidence;
    }

    internal static class Mrz
    {
        public const string Chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789<";

        /// <summary>ICAO 9303 check digit: weights 7, 3, 1; digits count as themselves, A-Z as 10-35, the filler as 0.</summary>
        public static int CheckDigit(string s)
        {
            int[] w = { 7, 3, 1 };
            int sum = 0;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                int v = char.IsDigit(c) ? c - '0' : c >= 'A' && c <= 'Z' ? c - 'A' + 10 : 0;
                sum += v * w[i % 3];
            }
            return sum % 10;
        }

        static bool Check(string data, char digit) => char.IsDigit(digit) && CheckDigit(data) == digit - '0';

        /// <summary>Finds the last block of two or three MRZ-like lines and parses it; null when none.</summary>
        public static MrzResult Find(List<TextLine> lines)
        {
            var cand = new List<TextLine>();
            var best = new List<TextLine>();
            foreach (var l in lines)
            {
                string t = l.Text.Replace(" ", "").ToUpperInvariant();
                if (t.Length >= 26 && t.Contains("<") && t.All(c => Chars.IndexOf(c) >= 0)) cand.Add(new TextLine { Text = t, Box = l.Box, Confidence = l.Confidence });
                else { if (cand.Count >= 2) best = cand; cand = new List<TextLine>(); }
            }
            if (cand.Count >= 2) best = cand;
            if (best.Count < 2) return null;
            if (best.Count > 3) best = best.Skip(best.Count - 3).ToList();
            int len;
            if (best.Count == 3) len = 30;
            else
            {
                best = best.Skip(best.Count - 2).ToList();
                len = Math.Abs(best[1].Text.Length - 44) < Math.Abs(best[1].Text.Length - 36) ? 44 : 36;
            }
            string[] fixedLines = best.Select(l => Fit(l.Text, len)).ToArray();
            var r = Parse(fixedLines);
            if (r == null) return null;
            r.Confidence = best.Average(l => l.Confidence) / 100f;
            // Each field's place: its share of the line's box (the MRZ font is monospaced).
            for (int i = 0; i < r.Fields.Count; i++)
            {
                var f = r.Fields[i];
                var box = best[f.Aoi.Y].Box;
                f.Aoi = new Rectangle(box.X + box.Width * f.Aoi.X / len, box.Y, Math.Max(1, box.Width * f.Aoi.Width / len), box.Height);
                r.Fields[i] = f;
            }
            return r;
        }

        /// <summary>Brings a recognised line to the format's length: runs of fillers are where OCR miscounts.</summary>
        static string Fit(string t, int len)
        {
            while (t.Length > len && t.EndsWith("<<")) t = t.Remove(t.Length - 1);
            if (t.Length > len) t = t.Substring(0, len);
            return t.Length < len ? t.Insert(LastFillerRun(t), new string('<', len - t.Length)) : t;
        }

        static int LastFillerRun(string t)
        {
            int i = t.Length;
            // Pads the longest filler run (names and optional data end in fillers).
            int bestStart = t.Length, bestLen = 0;
            for (int s = 0; s < t.Length; s++)
            {
                if (t[s] != '<') continue;
                int e = s;
                while (e < t.Length && t[e] == '<') e++;
                if (e - s >= bestLen) { bestLen = e - s; bestStart = e; }
                s = e;
            }
            return bestLen > 1 ? bestStart : i;
        }

        /// <summary>Parses MRZ lines of exact length (3x30 TD1, 2x36 TD2, 2x44 TD3).</summary>
        public static MrzResult Parse(string[] l)
        {
            l = Normalize(l);
            var r = new MrzResult { Lines = l };
            string names;
            int nameLine, nameStart;
            if (l.Length == 3 && l.All(x => x.Length == 30))
            {
                r.Type = "TD1";
                string num = l[0].Substring(5, 9), dob = Digits(l[1].Substring(0, 6)), exp = Digits(l[1].Substring(8, 6));
                bool comp = Check(l[0].Substring(5, 25) + l[1].Substring(0, 7) + l[1].Substring(8, 7) + l[1].Substring(18, 11), l[1][29]);
                Common(r, l[0], comp);
                Add(r, "DocumentNumber", num, 0, 5, 9, Check(num, l[0][14]));
                Add(r, "DateOfBirth", dob, 1, 0, 6, Check(dob, Digit(l[1][6])));
                Add(r, "Sex", l[1].Substring(7, 1), 1, 7, 1, comp);
                Add(r, "DateOfExpiry", exp, 1, 8, 6, Check(exp, Digit(l[1][14])));
                r.Nationality = l[1].Substring(15, 3).Trim('<');
                Add(r, "NationalityCode", r.Nationality, 1, 15, 3, comp);
                Add(r, "PersonalNumber", l[0].Substring(15, 15), 0, 15, 15, comp);
                names = l[2]; nameLine = 2; nameStart = 0;
            }
            else if (l.Length == 2 && (l[0].Length == 36 && l[1].Length == 36 || l[0].Length == 44 && l[1].Length == 44))
            {
                int n = l[0].Length;
                r.Type = n == 44 ? "TD3" : "TD2";
                string b = l[1], num = b.Substring(0, 9), dob = Digits(b.Substring(13, 6)), exp = Digits(b.Substring(21, 6));
                bool comp = Check(b.Substring(0, 10) + b.Substring(13, 7) + b.Substring(21, n - 22), b[n - 1]);
                Common(r, l[0], comp);
                Add(r, "DocumentNumber", num, 1, 0, 9, Check(num, b[9]));
                r.Nationality = b.Substring(10, 3).Trim('<');
                Add(r, "NationalityCode", r.Nationality, 1, 10, 3, comp);
                Add(r, "DateOfBirth", dob, 1, 13, 6, Check(dob, Digit(b[19])));
                Add(r, "Sex", b.Substring(20, 1), 1, 20, 1, comp);
                Add(r, "DateOfExpiry", exp, 1, 21, 6, Check(exp, Digit(b[27])));
                string opt = b.Substring(28, n == 44 ? 14 : 7);
                // An unused personal number may have a filler as its check digit.
                Add(r, "PersonalNumber", opt, 1, 28, opt.Length, n == 44 ? Check(opt, b[42]) || b[42] == '<' && opt.Trim('<').Length == 0 : comp);
                names = l[0].Substring(5); nameLine = 0; nameStart = 5;
            }
            else return null;
            bool nameOk = r.Fields[0].Valid;
            int sep = names.IndexOf("<<", StringComparison.Ordinal);
            string sur = sep < 0 ? names : names.Substring(0, sep), given = sep < 0 ? "" : names.Substring(sep + 2);
            Add(r, "Surname", sur, nameLine, nameStart, sur.Length, nameOk);
            Add(r, "GivenName", given.TrimEnd('<'), nameLine, nameStart + sur.Length + 2, given.TrimEnd('<').Length, nameOk);
            Add(r, "MrzType", r.Type, 0, 0, l[0].Length, nameOk);
            Add(r, "MrzStrings", string.Join("\n", l), 0, 0, l[0].Length, r.Fields.All(f => f.Valid));
            return r;
        }

        static void Common(MrzResult r, string first, bool comp)
        {
            r.DocumentCode = first.Substring(0, 2).Trim('<');
            r.Issuer = first.Substring(2, 3).Trim('<');
            Add(r, "DocumentClassCode", r.DocumentCode, 0, 0, 2, comp);
            Add(r, "IssuingStateCode", r.Issuer, 0, 2, 3, comp);
        }

        static void Add(MrzResult r, string label, string raw, int line, int start, int len, bool valid)
        {
            // The line index rides in Aoi.Y until Find turns it into pixels.
            r.Fields.Add(new MrzField { Label = label, Raw = label == "MrzStrings" ? raw : raw.Replace('<', ' ').Trim(), Aoi = new Rectangle(start, line, len, 1), Valid = valid });
        }

        /// <summary>In digit-only places, the letters OCR takes for digits.</summary>
        static string Digits(string s) => new string(s.Select(Digit).ToArray());

        static char Digit(char c)
        {
            int i = "OQDIZSBG".IndexOf(c);
            return i < 0 ? c : "00012589"[i];
        }

        static char Letter(char c)
        {
            int i = "01258".IndexOf(c);
            return i < 0 ? c : "OIZSB"[i];
        }

        /// <summary>Puts letters in the letter-only places (codes, nationality, names) and digits in the
        /// check digits of the format given by the lines' count and length.</summary>
        static string[] Normalize(string[] l)
        {
            var c = l.Select(x => x.ToCharArray()).ToArray();
            void L(int line, int from, int to) { for (int i = from; i < to && i < c[line].Length; i++) c[line][i] = Letter(c[line][i]); }
            void D(int line, params int[] at) { foreach (int i in at) if (i < c[line].Length) c[line][i] = Digit(c[line][i]); }
            if (l.Length == 3)
            {
                L(0, 0, 5); D(0, 14); D(1, 6, 14, 29); L(1, 15, 18); L(2, 0, 30);
            }
            else if (l.Length == 2)
            {
                int n = l[0].Length;
                L(0, 0, n); D(1, 9, 19, 27, n - 1); L(1, 10, 13);
                if (n == 44) D(1, 42);
            }
            return c.Select(x => new string(x)).ToArray();
        }
    }
}
