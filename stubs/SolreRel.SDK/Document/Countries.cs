// Stand-in helper of the inner SolreRel SDK: ISO 3166 countries (table countries.txt) and North American jurisdictions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SolreRel.SDK.Document
{
    internal static class Countries
    {
        static List<string[]> sRows;

        static List<string[]> Rows()
        {
            if (sRows != null) return sRows;
            using (var s = typeof(Countries).Assembly.GetManifestResourceStream("SolreRel.SDK.countries.txt"))
            using (var r = new StreamReader(s))
                sRows = r.ReadToEnd().Split('\n').Where(l => l.Length > 0 && l[0] != '#').Select(l => l.TrimEnd('\r').Split(new[] { ' ' }, 5)).ToList();
            return sRows;
        }

        /// <summary>The country of an ISO alpha-3 or alpha-2 code (MRZ "D" is Germany); Code keeps the code as read.</summary>
        public static SCountryInfo Find(string code)
        {
            var info = new SCountryInfo { Code = code, Region = EDocumentRegion.Unknown };
            if (string.IsNullOrEmpty(code)) return info;
            string c = code == "D" ? "DEU" : code.ToUpperInvariant();
            var row = Rows().FirstOrDefault(x => x[1] == c || x[0] == c);
            if (row == null) return info;
            info.ISOCode2 = row[0] == "--" ? null : row[0];
            info.ISOCode3 = row[1];
            info.Name = row[4];
            info.Region = Enum.TryParse(row[3], out EDocumentRegion region) ? region : EDocumentRegion.Unknown;
            return info;
        }

        public static SNationalityInfo Nationality(string code)
        {
            var c = Find(code);
            return new SNationalityInfo { Code = c.Code, ISOCode2 = c.ISOCode2, ISOCode3 = c.ISOCode3, Name = c.Name, Region = c.Region };
        }

        const string Canadian = "AB Alberta|BC British Columbia|MB Manitoba|NB New Brunswick|NL Newfoundland and Labrador|NS Nova Scotia|NT Northwest Territories|NU Nunavut|ON Ontario|PE Prince Edward Island|QC Quebec|SK Saskatchewan|YT Yukon";
        const string American = "AL Alabama|AK Alaska|AZ Arizona|AR Arkansas|CA California|CO Colorado|CT Connecticut|DE Delaware|DC District of Columbia|FL Florida|GA Georgia|HI Hawaii|ID Idaho|IL Illinois|IN Indiana|IA Iowa|KS Kansas|KY Kentucky|LA Louisiana|ME Maine|MD Maryland|MA Massachusetts|MI Michigan|MN Minnesota|MS Mississippi|MO Missouri|MT Montana|NE Nebraska|NV Nevada|NH New Hampshire|NJ New Jersey|NM New Mexico|NY New York|NC North Carolina|ND North Dakota|OH Ohio|OK Oklahoma|OR Oregon|PA Pennsylvania|RI Rhode Island|SC South Carolina|SD South Dakota|TN Tennessee|TX Texas|UT Utah|VT Vermont|VA Virginia|WA Washington|WV West Virginia|WI Wisconsin|WY Wyoming|AS American Samoa|GU Guam|MP Northern Mariana Islands|PR Puerto Rico|VI Virgin Islands";

        static string Lookup(string table, string code) =>
            code == null ? null : table.Split('|').Where(x => x.StartsWith(code.ToUpperInvariant() + " ", StringComparison.Ordinal)).Select(x => x.Substring(3)).FirstOrDefault();

        public static bool IsCanadian(string state) => Lookup(Canadian, state) != null;

        /// <summary>A US state's or Canadian province's name; null when unknown.</summary>
        public static string JurisdictionName(string state) => Lookup(American, state) ?? Lookup(Canadian, state);
    }
}
