/*
 * Gives each recognisable document field a fixed integer, running from CountryCode = 0 to
 * AGE_22_IN = 40 with no gaps.
 */
using System;

namespace SolreRel.SDK.NETStandard2_0.Document
{
    /*!
    * @brief Document field Enumeration.
    */
    public enum EFieldName
    {
        /// <summary>
        /// The explicit values pin each member's number, so reordering members keeps every number,
        /// and a new member must take an unused value.
        /// </summary>
        CountryCode = 0,
        License_Number = 1,
        ID_Number = 2,
        Full_Name = 3,
        First_Name = 4,
        Middle_Name = 5,
        Last_Name = 6,
        Last_Name2 = 7,
        Suffix_Name = 8,
        Date_Of_Birth = 9,
        Issue_Date = 10,
        Expire_Date = 11,
        Address = 12,
        City = 13,
        State = 14,
        Zip = 15,
        Sex = 16,
        Place_Of_Birth = 17,
        Place_Of_Birth2 = 18,
        Restrictions = 19,
        Blood_Type = 20,
        Place_Of_Voting = 21,
        Nationality = 22,
        Status = 23,
        Status1 = 24,
        Status2 = 25,
        Type = 26,
        Card_Type = 27,
        Document_Number = 28,
        Hair = 29,
        Eyes = 30,
        Height = 31,
        Weight = 32,
        Class = 33,
        Endorsement = 34,
        Limitations = 35,
        Issuing_Authority = 36,
        Category = 37,
        Donor = 38,
        AGE_21_IN = 39,
        AGE_22_IN = 40,
    }
}
