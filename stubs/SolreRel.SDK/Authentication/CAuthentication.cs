// Stand-in for the inner SolreRel SDK's document authentication: nine consistency and date checks over both sides, barcode and stripe fields.
using System;
using System.Collections.Generic;
using System.Linq;
using SolreRel.SDK.Barcode;
using SolreRel.SDK.Devices;
using SolreRel.SDK.Document;
using SolreRel.SDK.MagneticLib;
using SolreRel.SDK.OCR;

namespace SolreRel.SDK.Authentication
{
    public enum EAuthRes { Pass = 0, Fail = -1, Attention = -2, Unknown = -3 }

    public struct SAuthenticationResults
    {
        public string Title;
        public string Parameters;
        public EAuthRes Value;
    }

    public class CAuthentication
    {
        readonly CDevices mDevices;
        readonly CDocument mDocument;

        public CAuthentication(CDevices pDevices, CDocument pDocument)
        {
            mDevices = pDevices;
            mDocument = pDocument;
        }

        /// <summary>One value of one source: its text, and its date when it is a valid one.</summary>
        class Item
        {
            public string Source, Text;
            public DateTime? Date;
            /// <summary>A stripe's YYMM expiry gives the month only.</summary>
            public bool MonthOnly;
        }

        /// <summary>True when no check fails and at least one passes.</summary>
        public bool AuthenticateDocument(ref SDocumentInfo psDocumentInfo, ref SDocumentInfo psDocumentInfoBack, ref List<SBarcodeField> psRawFields, ref List<SMagneticField> sMagneticFields, ref List<SAuthenticationResults> psAuthenticationResults)
        {
            var front = psDocumentInfo;
            var back = psDocumentInfoBack;
            var bc = psRawFields ?? new List<SBarcodeField>();
            var mag = sMagneticFields ?? new List<SMagneticField>();
            string dateFormat = mDocument.Settings.Date.ExtractMode == EDataExtractFormat.Parsed ? mDocument.Settings.DateFormat : null;
            string bcFormat = bc.Any(x => x.Title == "Country" && x.Value == "CAN") ? "yyyyMMdd" : "MMddyyyy";

            List<Item> Values(string label, string bcTitle, string magTitle, bool date, bool birth)
            {
                var items = new List<Item>();
                foreach (var side in new[] { ("Front", front.Fields), ("Back", back.Fields) })
                    foreach (var x in (side.Item2 ?? new List<SOCRField>()).Where(x => x.Label == label && !string.IsNullOrEmpty(x.Text)))
                        items.Add(new Item { Source = side.Item1, Text = x.Text, Date = date && x.Score > 0 && Dates.TryAny(x.Text, dateFormat, birth, out DateTime d) ? d : (DateTime?)null });
                foreach (var x in bc.Where(x => x.Title == bcTitle && !string.IsNullOrEmpty(x.Value)))
                    items.Add(new Item { Source = "Barcode", Text = x.Value, Date = date && (Dates.TryExact(x.Value, bcFormat, birth, out DateTime d) || Dates.TryAny(x.Value, null, birth, out d)) ? d : (DateTime?)null });
                foreach (var x in mag.Where(x => x.Title == magTitle && !string.IsNullOrEmpty(x.Value)))
                    items.Add(new Item { Source = "Stripe", Text = x.Value, Date = date ? StripeDate(x.Value, mag) : null, MonthOnly = x.Value.Length == 4 });
                return items;
            }

            var expiry = Values("DateOfExpiry", "Expiration Date", "Expiration Date", true, false);
            var issue = Values("DateOfIssue", "Issue Date", null, true, false);
            var birthDates = Values("DateOfBirth", "Date of Birth", "Birth Date", true, true);
            var today = DateTime.Today;
            var results = new List<SAuthenticationResults>();

            string fc = front.DocumentCountry.ISOCode3 ?? front.DocumentCountry.Code, bkc = back.DocumentCountry.ISOCode3 ?? back.DocumentCountry.Code;
            results.Add(Result("Both Sides Country Match", fc + " / " + bkc,
                string.IsNullOrEmpty(fc) || string.IsNullOrEmpty(bkc) ? EAuthRes.Unknown : fc == bkc ? EAuthRes.Pass : EAuthRes.Fail));
            results.Add(DateCheck("Expire Date", expiry, d => d >= today));
            results.Add(DateCheck("Issue Date", issue, d => d <= today));
            results.Add(DateCheck("Date Of Birth", birthDates, d => d < today));
            results.Add(Agree("License/ID", Values("DocumentNumber", "ID Number", "DL/ID Number", false, false), true));
            results.Add(Agree("Sure Name", Values("Surname", "Last Name", "Last Name", false, false), false));
            results.Add(Classification(front.DocumentClassification, back.DocumentClassification));
            results.Add(Order("Expire Date After Date Of Issue", issue, expiry));
            results.Add(Order("Date Of Birth Precedes Date Of Issue", birthDates, issue));

            psAuthenticationResults = results;
            return results.All(r => r.Value != EAuthRes.Fail) && results.Any(r => r.Value == EAuthRes.Pass);
        }

        static SAuthenticationResults Result(string title, string parameters, EAuthRes value) =>
            new SAuthenticationResults { Title = title, Parameters = parameters, Value = value };

        static string Describe(IEnumerable<Item> items) =>
            string.Join("; ", items.Select(i => i.Source + ": " + (i.Date.HasValue ? i.Date.Value.ToString("yyyy-MM-dd") : i.Text)));

        /// <summary>Every source's date valid, all the same day, and within the rule.</summary>
        static SAuthenticationResults DateCheck(string title, List<Item> items, Func<DateTime, bool> rule)
        {
            if (items.Count == 0) return Result(title, "", EAuthRes.Unknown);
            bool ok = items.All(i => i.Date.HasValue && rule(i.Date.Value)) && items.All(i => items.All(j => Same(i, j)));
            return Result(title, Describe(items), ok ? EAuthRes.Pass : EAuthRes.Fail);
        }

        static bool Same(Item a, Item b) => a.MonthOnly || b.MonthOnly
            ? a.Date.Value.Year == b.Date.Value.Year && a.Date.Value.Month == b.Date.Value.Month || a.Date == DateTime.MaxValue.Date || b.Date == DateTime.MaxValue.Date
            : a.Date == b.Date;

        /// <summary>Values of the sources agree; one source alone needs attention. A stripe's track 2
        /// holds digits only, so with a stripe the numbers' digits are compared.</summary>
        static SAuthenticationResults Agree(string title, List<Item> items, bool number)
        {
            bool digits = number && items.Any(i => i.Source == "Stripe");
            var norm = items.Select(i => new string(i.Text.ToUpperInvariant().Where(c => digits ? char.IsDigit(c) : char.IsLetterOrDigit(c)).ToArray())).Distinct().ToList();
            var value = items.Count == 0 ? EAuthRes.Unknown : norm.Count > 1 ? EAuthRes.Fail : items.Count == 1 ? EAuthRes.Attention : EAuthRes.Pass;
            return Result(title, Describe(items), value);
        }

        /// <summary>Each side's classification is a known one: an ICAO document code (passport, ID
        /// card, visa) or an AAMVA subfile type (the two sides may use either).</summary>
        static SAuthenticationResults Classification(string front, string back)
        {
            var codes = new[] { front, back }.Where(c => !string.IsNullOrEmpty(c)).ToList();
            if (codes.Count == 0) return Result("Document Classification", "", EAuthRes.Unknown);
            bool known = codes.All(c => "PIACV".IndexOf(c[0]) >= 0 || c == "DL");
            return Result("Document Classification", string.Join(" / ", codes), known ? EAuthRes.Pass : EAuthRes.Attention);
        }

        /// <summary>The earlier items' dates come before the later ones'.</summary>
        static SAuthenticationResults Order(string title, List<Item> earlier, List<Item> later)
        {
            var a = earlier.Where(i => i.Date.HasValue).ToList();
            var b = later.Where(i => i.Date.HasValue).ToList();
            if (a.Count == 0 || b.Count == 0) return Result(title, "", EAuthRes.Unknown);
            bool ok = a.Max(i => i.Date.Value) < b.Min(i => i.Date.Value);
            return Result(title, Describe(a) + " < " + Describe(b), ok ? EAuthRes.Pass : EAuthRes.Fail);
        }

        /// <summary>A stripe's YYMM expiry (77 never expires, 88 end of the birth month, 99 the birthday) or CCYYMMDD birth date.</summary>
        static DateTime? StripeDate(string text, List<SMagneticField> mag)
        {
            if (text.Length == 8) return Dates.TryExact(text, "yyyyMMdd", true, out DateTime b) ? b : (DateTime?)null;
            if (text.Length != 4 || !int.TryParse(text, out int v)) return null;
            int year = 2000 + v / 100, month = v % 100;
            if (month == 77) return DateTime.MaxValue.Date;
            if (month >= 1 && month <= 12) return new DateTime(year, month, DateTime.DaysInMonth(year, month));
            string birth = mag.Where(x => x.Title == "Birth Date").Select(x => x.Value).FirstOrDefault();
            if (birth == null || !Dates.TryExact(birth, "yyyyMMdd", true, out DateTime dob)) return null;
            if (month == 88) return new DateTime(year, dob.Month, DateTime.DaysInMonth(year, dob.Month));
            if (month == 99) return new DateTime(year, dob.Month, Math.Min(dob.Day, DateTime.DaysInMonth(year, dob.Month)));
            return null;
        }
    }
}
