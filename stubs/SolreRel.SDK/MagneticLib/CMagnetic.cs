// Stand-in for the inner SolreRel SDK's magnetic-stripe parser: AAMVA driver-licence tracks 1, 2 and 3.
using System.Collections.Generic;
using SolreRel.SDK.Devices;

namespace SolreRel.SDK.MagneticLib
{
    public struct SMagneticField
    {
        public string Title;
        public string Value;
    }

    public class CMagnetic
    {
        readonly CDevices mDevices;

        public CMagnetic(CDevices pDevices)
        {
            mDevices = pDevices;
        }

        /// <summary>The fields of the AAMVA tracks; null when no track holds AAMVA data.</summary>
        public List<SMagneticField> ParseMagStripe(SMagneticStripeData pMagneticStripeData)
        {
            var f = new List<SMagneticField>();
            string t1 = Body(pMagneticStripeData.Track1), t2 = Body(pMagneticStripeData.Track2), t3 = Body(pMagneticStripeData.Track3);
            // Track 1: %SSCITY^LAST$FIRST$MIDDLE^ADDRESS1$ADDRESS2^?
            if (t1 != null && t1.Length > 2 && t1.Contains("^"))
            {
                string state = t1.Substring(0, 2);
                string[] p = t1.Substring(2).Split('^');
                Add(f, "State", state);
                Add(f, "State Full Name", Document.Countries.JurisdictionName(state));
                Add(f, "Country", Document.Countries.IsCanadian(state) ? "CAN" : "USA");
                Add(f, "City", p[0]);
                if (p.Length > 1)
                {
                    string[] n = p[1].Split('$');
                    Add(f, "Last Name", n[0]);
                    Add(f, "First Name", n.Length > 1 ? n[1] : null);
                    Add(f, "Middle Name", n.Length > 2 ? n[2] : null);
                }
                if (p.Length > 2)
                {
                    string[] a = p[2].Split('$');
                    Add(f, "Address Line 1", a[0]);
                    Add(f, "Address Line 2", a.Length > 1 ? a[1] : null);
                }
            }
            // Track 2: ;IIN(6) DL/ID number = YYMM expiry CCYYMMDD birth overflow?
            int eq = t2 == null ? -1 : t2.IndexOf('=');
            if (eq > 6)
            {
                Add(f, "DL/ID Number", t2.Substring(6, eq - 6));
                string rest = t2.Substring(eq + 1);
                if (rest.Length >= 4) Add(f, "Expiration Date", rest.Substring(0, 4));
                if (rest.Length >= 12) Add(f, "Birth Date", rest.Substring(4, 8));
                if (rest.Length > 12) Add(f, "DLID Overflow", rest.Substring(12));
            }
            // Track 3: versions, postal code(11), class(2), restrictions(10), endorsements(4), sex(1), height(3), weight(3), hair(3), eyes(3).
            if (t3 != null && t3.Length >= 2)
            {
                int[] widths = { 1, 1, 11, 2, 10, 4, 1, 3, 3, 3, 3 };
                string[] titles = { "Cds Version", "Jurisdiction Version", "Postal Code", "License Class", "Restrictions", "Endorsements", "Sex", "Height", "Weight", "Hair Color", "Eye Color" };
                for (int i = 0, pos = 0; i < widths.Length && pos < t3.Length; pos += widths[i++])
                {
                    string v = t3.Substring(pos, System.Math.Min(widths[i], t3.Length - pos));
                    Add(f, titles[i], i == 6 ? (v == "1" ? "M" : v == "2" ? "F" : v) : v);
                }
            }
            return f.Count > 0 ? f : null;
        }

        /// <summary>A track's data between its start sentinel (% ; #) and end sentinel (?); null when empty.</summary>
        static string Body(string track)
        {
            if (string.IsNullOrEmpty(track)) return null;
            string t = track.Trim();
            if (t.Length > 0 && "%;#".IndexOf(t[0]) >= 0) t = t.Substring(1);
            int end = t.IndexOf('?');
            if (end >= 0) t = t.Substring(0, end);
            return t.Length > 0 ? t : null;
        }

        static void Add(List<SMagneticField> f, string title, string value)
        {
            if (!string.IsNullOrWhiteSpace(value)) f.Add(new SMagneticField { Title = title, Value = value.Trim() });
        }
    }
}
