/*
 * Defines the fixed label text for each field a decoded barcode can report, covering names, dates,
 * address parts, physical descriptors, vehicle class and code descriptions, and status indicators.
 * Keeping them as named constants lets other code refer to a label by name instead of repeating
 * the literal text.
 */
using System;


namespace SolreRel.SDK.NETStandard2_0.Barcode
{
    /// <summary>
    /// The class holds only const members and no state. C# copies const values into each assembly
    /// that reads them at compile time, so a changed string here reaches callers only after they
    /// are rebuilt.
    /// </summary>
    public class BarcodeConstants
    {
        // BCFieldName constants, which correspond to the barcode field names.
        public const string BCFieldName_Class = "Vehicle Class";
        /// <summary>
        /// "Restriction Codes" and "Endorsement Codes" are separate labels from "Standard
        /// Restriction Code", "Standard Endorsement Code" and the "... Description" entries further
        /// down. A lookup by text must use the exact variant it wants.
        /// </summary>
        public const string BCFieldName_Restriction_Codes = "Restriction Codes";
        public const string BCFieldName_Endorsement_Codes = "Endorsement Codes";
        public const string BCFieldName_Expiration_Date = "Expiration Date";
        public const string BCFieldName_Last_Name = "Last Name";
        public const string BCFieldName_First_Name = "First Name";
        public const string BCFieldName_Middle_Name = "Middle Name";
        public const string BCFieldName_Issue_Date = "Issue Date";
        public const string BCFieldName_Date_of_Birth = "Date of Birth";
        public const string BCFieldName_Sex = "Sex";
        public const string BCFieldName_Eye_Color = "Eye Color";
        public const string BCFieldName_Height = "Height";
        /// <summary>
        /// The address labels put an en dash between the words, not a hyphen. An ordinal comparison
        /// against text typed with "-" will not match, so keep this character when copying or
        /// comparing these values.
        /// </summary>
        public const string BCFieldName_Address_Street = "Address – Street";
        public const string BCFieldName_Address_City = "Address – City";
        public const string BCFieldName_Jurisdiction_Code = "Jurisdiction Code";
        public const string BCFieldName_Zip_Code = "Zip Code";
        public const string BCFieldName_ID_Number = "ID Number";
        public const string BCFieldName_Audit_Number = "Audit Number";
        public const string BCFieldName_Country = "Country";
        /// <summary>
        /// The truncation labels are separate from the plain name labels above, so reading a name
        /// and reading its truncation status are two different lookups.
        /// </summary>
        public const string BCFieldName_Last_Name_Truncation = "Last Name Truncation";
        public const string BCFieldName_First_Name_Truncation = "First Name Truncation";
        public const string BCFieldName_Middle_Name_Truncation = "Middle Name Truncation";
        public const string BCFieldName_Address_Street2 = "Address – Street 2";
        public const string BCFieldName_Hair_Color = "Hair Color";
        public const string BCFieldName_Place_Of_Birth = "Place Of Birth";
        public const string BCFieldName_Audit_Information = "Audit Information";
        public const string BCFieldName_Inventory_Control_Number = "Inventory Control Number";
        public const string BCFieldName_AKA_Last_Name = "AKA Last Name";
        public const string BCFieldName_AKA_First_Name = "AKA First Name";
        public const string BCFieldName_AKA_Suffix_Name = "AKA Suffix Name";
        public const string BCFieldName_Name_Suffix = "Name Suffix";
        /// <summary>
        /// "Weight", "Weight (pounds)" and "Weight (kilograms)" are three distinct labels. Code
        /// that searches for "Weight" by exact match will not find the two unit-specific ones.
        /// </summary>
        public const string BCFieldName_Weight = "Weight";
        public const string BCFieldName_Race = "Race";
        public const string BCFieldName_Vehicle_Classification = "Vehicle Classification";
        public const string BCFieldName_Standard_Endorsement_Code = "Standard Endorsement Code";
        public const string BCFieldName_Standard_Restriction_Code = "Standard Restriction Code";
        public const string BCFieldName_Vehicle_Classification_Description = "Vehicle Classification Description";
        public const string BCFieldName_Endorsement_Code_Description = "Endorsement Code Description";
        public const string BCFieldName_Restriction_Code_Description = "Restriction Code Description";
        public const string BCFieldName_Compliance_Type = "Compliance Type";
        public const string BCFieldName_Card_Revision_Date = "Card Revision Date";
        public const string BCFieldName_HAZMAT_Endorsement_Expiration_Date = "HAZMAT Endorsement Expiration Date";
        public const string BCFieldName_Limited_Duration_Document_Indicator = "Limited Duration Document Indicator";
        public const string BCFieldName_Weight_pounds = "Weight (pounds)";
        public const string BCFieldName_Weight_kilograms = "Weight (kilograms)";
        /// <summary>
        /// The three "Under N Until" labels differ only in the age number. Any mapping keyed on
        /// them must keep all three apart.
        /// </summary>
        public const string BCFieldName_Under_18_Until = "Under 18 Until";
        public const string BCFieldName_Under_19_Until = "Under 19 Until";
        public const string BCFieldName_Under_21_Until = "Under 21 Until";
        public const string BCFieldName_Organ_Donor_Indicator = "Organ Donor Indicator";
        public const string BCFieldName_Veteran_Indicator = "Veteran Indicator";
    }
}
