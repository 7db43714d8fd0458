/*
 * Holds fixed, space-separated display titles for fields read from a magnetic stripe, covering
 * name, address, document number, dates, license class and codes, and physical description.
 */
namespace SolreRel.SDK.NETStandard2_0.Magnetic
{
    /// <summary>
    /// Each member is a const, so its string is copied into any assembly that uses it when that
    /// assembly compiles, and a changed value reaches callers only after they are rebuilt.
    /// </summary>
    public class MagneticConstants
    {

        public const string MagFieldName_State = "State";
        public const string MagFieldName_City = "City";
        public const string MagFieldName_Last_Name = "Last Name";
        public const string MagFieldName_First_Name = "First Name";
        public const string MagFieldName_Middle_Name = "Middle Name";
        public const string MagFieldName_Address_Line_1 = "Address Line 1";
        public const string MagFieldName_Address_Line_2 = "Address Line 2";
        public const string MagFieldName_Country = "Country";
        public const string MagFieldName_State_Full_Name = "State Full Name";
        public const string MagFieldName_DL_ID_Number = "DL/ID Number";
        public const string MagFieldName_ExpirationDate = "Expiration Date";
        public const string MagFieldName_Birth_Date = "Birth Date";
        public const string MagFieldName_DLID_Overflow = "DLID Overflow";
        public const string MagFieldName_Cds_Version = "Cds Version";
        public const string MagFieldName_Jurisdiction_Version = "Jurisdiction Version";
        public const string MagFieldName_PostalCode = "Postal Code";
        public const string MagFieldName_License_Class = "License Class";
        public const string MagFieldName_Restrictions = "Restrictions";
        public const string MagFieldName_Endorsements = "Endorsements";
        public const string MagFieldName_Sex = "Sex";
        public const string MagFieldName_Height = "Height";
        public const string MagFieldName_Weight = "Weight";
        public const string MagFieldName_Hair_Color = "Hair Color";
        public const string MagFieldName_Eye_Color = "Eye Color";
        /// <summary>
        /// This is the only value here written in lowercase.
        /// </summary>
        public const string MagFieldName_did = "did";
    }
}
