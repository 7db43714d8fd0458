// Stand-in for the inner SolreRel SDK's document enums and structs (numbered as the adapter's copies and casts need).
using System;
using System.Collections.Generic;
using SolreRel.SDK.OCR;

namespace SolreRel.SDK.Document
{
    public enum EDocumentRegion { Unknown = -1, USA, Canada, South_America, Europe, Australia, Asia, Africa, GGeneral_Documents, Oceania }

    public enum EDocumentSide { Unknown = -1, Front, Back }

    /// <summary>Field ids; OCR field labels are these names.</summary>
    public enum EFieldID
    {
        Unknown = 0, FullAddress, Address, City, Zip, State, Age, AltCode, ApplicationNumber, Audit, Authority,
        AuthorityCode, AuthorizationNumber, BankCardNumber, BankCardValidThru, BenefitsNumber, BinaryCode, Caliber,
        CardAccessNumber, Category, CommercialVehicleCodes, CompanyName, Conditions, Configuration, ControlNumber,
        CustodyInfo, Cvv, DateOfBirth, DateOfCreation, DateOfExpiry, DateOfIssue, DateOfRegistration, Department,
        DiscretionaryData, DlClass, DlEndorsed, DlRestrictionCode, DniNumber, DocumentClassCode, DocumentClassName,
        DocumentNumber, DocumentDiscriminator, Donor, DurationOfStay, EqvCode, EyesColor, Faculty, FamilyName,
        FatherDateOfBirth, FatherGivenName, FathersName, FatherSurname, FederalElections, Fee, FormOfEducation,
        GivenName, GrandfatherName, HairColor, HealthNumber, Height, Identifier, IdentityCardNumber,
        IdentityCardNumberCheckDigit, InventoryNumber, IssuerIdentificationNumber, IssueTimestamp, IssuingStateCode,
        IssuingStateName, Make, MaritalStatus, MiddleName, Model, MotherDateOfBirth, MotherGivenName, MothersName,
        MotherSurname, MrzCode, MrzStrings, MrzType, FullName, NamePrefix, NameSuffix, Nationality, NationalityCode,
        Observations, OcrNumber, Organization, parentsGivenNames, PassportNumber, PayGrade, PermitDateOfExpiry,
        PermitDateOfIssue, PermitDlClass, PermitEndorsed, PermitIdentifier, PermitRestrictionCode, PersonalNumber,
        PersonalSummary, Phone, PlaceOfBirth, PlaceOfIssue, PlaceOfRegistration, PreviousType, Profession,
        ProfessionalIdNumber, PseudoCode, RaceEthnicity, Rank, ReferenceNumber, RevisionDate, Relationship,
        RetirementNumber, SbhIntegrityOptions, SbhSecurityOptions, SecondSurname, Section, Sex, SocialSecurityNumber,
        SpecialNotes, Sponsor, SponsorService, SponsorStatus, StampNumber, Surname, SurnameAndGivenNames, Tax,
        TaxNumber, Title, UniqueCustomerIdentifier, Url, Uscis, ValidityPeriod, VehicleCategory, VisaClass, VisaId,
        VisaNumber, VisaSubclass, VisaType, VisaValidFrom, VisaValidUntil, Voter, VoterKey, VoucherNumber, Weight,
    }

    public struct FieldName
    {
        public EFieldID FieldID;
        public String Name;
        public String OCRName;
    }

    public struct SCountryInfo
    {
        public String Name, ISOCode2, ISOCode3, Code;
        public EDocumentRegion Region;
    }

    public struct SNationalityInfo
    {
        public String Name, ISOCode2, ISOCode3, Code;
        public EDocumentRegion Region;
    }

    public struct SEraseFields
    {
        public List<int> FieldsIDToEraseList;
        public Boolean EnableEraseFields;
        public System.Drawing.Color EraseFieldsColor;
    }

    /// <summary>For each image, a path or else a base64 string.</summary>
    public struct SProcessDocumentInfo
    {
        public String FrontImage, FrontIRImage, FrontUVImage, BackImage;
        public String FrontImage_base64String, FrontIRImage_base64String, FrontUVImage_base64String, BackImage_base64String;
        public EBarcodeProcessMode barcodeEnable;
        public EOCRProcessMode OCRMode;
        public SOCR_DateField_ExtractFormat sOCR_DateField_ExtractFormat;
        public SOCR_MeasureField_ExtractFormat sOCR_MeasureField_ExtractFormat;
        public EDataExtractFormat eColorSex_ExtractFormat;
    }

    public struct SDocumentInfo
    {
        public String DocumentType, DocumentState, DocumentClassification, IssuingState;
        public EDocumentRegion DocumentRegion;
        public SCountryInfo DocumentCountry;
        public SNationalityInfo DocumentNationality;
        public List<SOCRField> Fields;
        public EDocumentSide DocumentSide;
        byte[][] mImages;

        /// <summary>The image of that kind encoded in the format of the extension; null when there is none.</summary>
        public byte[] GetImageAsByteArray(EOCRDocumentImageType type, String extension) => mImages == null ? null : Engine.Encode(mImages[(int)type], extension);

        public void SetImage(ref byte[] image, EOCRDocumentImageType type)
        {
            if (mImages == null) mImages = new byte[8][];
            mImages[(int)type] = image;
        }
    }
}
