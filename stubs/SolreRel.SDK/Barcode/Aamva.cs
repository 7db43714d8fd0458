// Stand-in helper of the inner SolreRel SDK: parses an AAMVA driver-licence / ID card barcode payload.
using System.Collections.Generic;
using System.Linq;

namespace SolreRel.SDK.Barcode
{
    internal class Aamva
    {
        public string SubfileType;
        public int Version;
        /// <summary>Data elements by their three-letter id, in the payload's order.</summary>
        public List<KeyValuePair<string, string>> Elements = new List<KeyValuePair<string, string>>();

        public string Get(string id) => Elements.Where(e => e.Key == id).Select(e => e.Value).FirstOrDefault();

        /// <summary>Canada and version 1 write CCYYMMDD, the United States MMDDCCYY.</summary>
        public string DateFormat => Version == 1 || Get("DCG") == "CAN" ? "yyyyMMdd" : "MMddyyyy";

        /// <summary>Null when the text is not an AAMVA payload.</summary>
        public static Aamva Parse(string text)
        {
            int ansi = text.IndexOf("ANSI ");
            if (ansi < 0) ansi = text.IndexOf("AAMVA");
            if (!text.StartsWith("@") || ansi < 0 || text.Length < ansi + 19) return null;
            var a = new Aamva();
            int.TryParse(text.Substring(ansi + 11, 2), out a.Version);
            // Header: "ANSI ", IIN(6), version(2), jurisdiction version(2, not in version 1), entries(2),
            // then per subfile its type(2), offset(4) and length(4).
            int at = a.Version == 1 ? ansi + 13 : ansi + 15;
            int.TryParse(text.Substring(at, 2), out int entries);
            a.SubfileType = text.Substring(at + 2, 2);
            int data = at + 2 + 10 * System.Math.Max(entries, 1);
            if (data > text.Length) return null;
            foreach (string part in text.Substring(data).Split('\n', '\r'))
            {
                string p = part.Trim();
                // The first element of a subfile follows its two-letter type.
                if (p.Length > 5 && (p.StartsWith("DL") || p.StartsWith("ID")) && p[2] == 'D' && p.Substring(2, 3).All(char.IsUpper)) p = p.Substring(2);
                if (p.Length >= 3 && p[0] == 'D' && p.Substring(0, 3).All(char.IsUpper)) a.Elements.Add(new KeyValuePair<string, string>(p.Substring(0, 3), p.Substring(3).Trim()));
            }
            // Version 1 writes the whole name in DAA: LAST,FIRST,MIDDLE.
            string full = a.Get("DAA");
            if (full != null && a.Get("DCS") == null)
            {
                string[] n = full.Split(',', '$');
                string[] ids = { "DCS", "DAC", "DAD" };
                for (int i = 0; i < n.Length && i < 3; i++) a.Elements.Add(new KeyValuePair<string, string>(ids[i], n[i].Trim()));
            }
            return a.Elements.Count > 0 ? a : null;
        }

        /// <summary>Barcode field titles of the data elements.</summary>
        public static readonly Dictionary<string, string> Titles = new Dictionary<string, string>
        {
            { "DCA", "Vehicle Class" }, { "DCB", "Restriction Codes" }, { "DCD", "Endorsement Codes" }, { "DBA", "Expiration Date" },
            { "DCS", "Last Name" }, { "DAC", "First Name" }, { "DAD", "Middle Name" }, { "DBD", "Issue Date" }, { "DBB", "Date of Birth" },
            { "DBC", "Sex" }, { "DAY", "Eye Color" }, { "DAU", "Height" }, { "DAG", "Address – Street" }, { "DAI", "Address – City" },
            { "DAJ", "Jurisdiction Code" }, { "DAK", "Zip Code" }, { "DAQ", "ID Number" }, { "DCF", "Audit Number" }, { "DCG", "Country" },
            { "DDE", "Last Name Truncation" }, { "DDF", "First Name Truncation" }, { "DDG", "Middle Name Truncation" },
            { "DAH", "Address – Street 2" }, { "DAZ", "Hair Color" }, { "DCI", "Place Of Birth" }, { "DCJ", "Audit Information" },
            { "DCK", "Inventory Control Number" }, { "DBN", "AKA Last Name" }, { "DBG", "AKA First Name" }, { "DBS", "AKA Suffix Name" },
            { "DCU", "Name Suffix" }, { "DCE", "Weight" }, { "DCL", "Race" }, { "DCM", "Vehicle Classification" },
            { "DCN", "Standard Endorsement Code" }, { "DCO", "Standard Restriction Code" }, { "DCP", "Vehicle Classification Description" },
            { "DCQ", "Endorsement Code Description" }, { "DCR", "Restriction Code Description" }, { "DDA", "Compliance Type" },
            { "DDB", "Card Revision Date" }, { "DDC", "HAZMAT Endorsement Expiration Date" }, { "DDD", "Limited Duration Document Indicator" },
            { "DAW", "Weight (pounds)" }, { "DAX", "Weight (kilograms)" }, { "DDH", "Under 18 Until" }, { "DDI", "Under 19 Until" },
            { "DDJ", "Under 21 Until" }, { "DDK", "Organ Donor Indicator" }, { "DDL", "Veteran Indicator" },
        };

        /// <summary>OCR field labels (EFieldID names) of the data elements.</summary>
        public static readonly Dictionary<string, string> Labels = new Dictionary<string, string>
        {
            { "DCS", "Surname" }, { "DAC", "GivenName" }, { "DAD", "MiddleName" }, { "DBB", "DateOfBirth" }, { "DBA", "DateOfExpiry" },
            { "DBD", "DateOfIssue" }, { "DBC", "Sex" }, { "DAY", "EyesColor" }, { "DAZ", "HairColor" }, { "DAU", "Height" },
            { "DAW", "Weight" }, { "DAX", "Weight" }, { "DAG", "Address" }, { "DAI", "City" }, { "DAJ", "State" }, { "DAK", "Zip" },
            { "DAQ", "DocumentNumber" }, { "DCF", "DocumentDiscriminator" }, { "DCA", "DlClass" }, { "DCB", "DlRestrictionCode" },
            { "DCD", "DlEndorsed" }, { "DCG", "IssuingStateCode" }, { "DCU", "NameSuffix" }, { "DCI", "PlaceOfBirth" },
            { "DCK", "InventoryNumber" },
        };
    }
}
