/*
 * Wraps the library's document authentication for callers that use the NETStandard2_0 types.
 * NS20_CAuthentication is built from device and document wrappers and hands their inner objects to
 * one library authentication object. AuthenticateDocument copies the caller's front and back
 * document info, barcode fields and magnetic fields into fresh library-typed objects, calls the
 * library once, and converts the library's result list back into SAuthenticationResults. Nothing
 * but that library object is kept between calls, since every call builds its own copies.
 * AuthenticationConstants holds the literal check titles those results carry.
 */
using System.Collections.Generic;

namespace SolreRel.SDK.NETStandard2_0.Authentication
{
    /// <summary>
    /// Titles of the authentication checks, matched as literal strings against result titles, so
    /// changing the text breaks any comparison made with them.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCop.CSharp.NamingRules", "SA1300:ElementMustBeginWithUpperCaseLetter", Justification = "Reviewed.")]
    public class AuthenticationConstants
    {
        public const string Authenticatio_BothSidesCountryMatch = "Both Sides Country Match";

        public const string Authenticatio_ExpireDate = "Expire Date";

        public const string Authenticatio_IssueDate = "Issue Date";

        public const string Authenticatio_BirthDate = "Date Of Birth";

        public const string Authenticatio_License = "License/ID";

        public const string Authenticatio_SureName = "Sure Name";

        public const string Authenticatio_Document_Classification = "Document Classification";

        public const string Authenticatio_ExpireDate_After_Date_Of_Issue = "Expire Date After Date Of Issue";

        public const string Authenticatio_DOB_Precedes_Date_Of_Issue = "Date Of Birth Precedes Date Of Issue";
    }

    /// <summary>
    /// Each instance holds one library authentication object, bound at construction to the given
    /// devices and document, and every call is forwarded to it.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1650:Element documentation must be correct", Justification = "<Pending>")]
    public class NS20_CAuthentication
    {
        /// <summary>
        /// The library object that all calls go to; it is public in the same way as the inner
        /// instances the constructor reads from its two arguments.
        /// </summary>
        public SolreRel.SDK.Authentication.CAuthentication mN48_Authentication;

        /// <summary>
        /// Both arguments must already hold their library objects, since the constructor passes
        /// their inner instances straight to the library.
        /// </summary>
        public NS20_CAuthentication(NETStandard2_0.Devices.NS20_CDevices pDevices, NETStandard2_0.Document.NS20_CDocument pDocument)
        {
            // A null pDevices or pDocument throws NullReferenceException here, before the library
            // is reached, because their fields are read first.
            mN48_Authentication = new SDK.Authentication.CAuthentication(pDevices.mN48_Devices, pDocument.mN48_Document);
        }

        /// <summary>
        /// Returns the library's verdict. The caller's OCR fields, barcodes and magnetic fields are
        /// copied into new objects, so changes the library makes to its copies never reach them. Of
        /// the five ref arguments, only psAuthenticationResults is assigned anew by this method.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1650:Element documentation must be correct", Justification = "<Pending>")]
        public bool AuthenticateDocument(ref NETStandard2_0.Document.SDocumentInfo psDocumentInfo, ref NETStandard2_0.Document.SDocumentInfo psDocumentInfoBack, ref List<NETStandard2_0.Barcode.SBarcodeField> psRawFields, ref List<NETStandard2_0.Magnetic.SMagneticField> sMagneticFields, ref List<SAuthenticationResults> psAuthenticationResults)
        {
            bool authenticated = false;

            // The library takes its own SDK types, so each side is converted member by member into
            // these new objects rather than passed through.
            SDK.Document.SDocumentInfo lsDocumentInfo = new SDK.Document.SDocumentInfo();
            SDK.Document.SDocumentInfo lsDocumentInfoBack = new SDK.Document.SDocumentInfo();

            List<SDK.Barcode.SBarcodeField> lsRawFields = new List<SDK.Barcode.SBarcodeField>();
            List<SDK.MagneticLib.SMagneticField> lsMagneticFields = new List<SDK.MagneticLib.SMagneticField>();
            List<SDK.Authentication.SAuthenticationResults> lsAuthenticationResults = new List<SDK.Authentication.SAuthenticationResults>();

            // The front side copy takes every image slot, including back, so the library receives
            // whatever images this side holds in each slot.
            lsDocumentInfo.SetImage(ref psDocumentInfo.BackImage, SDK.OCR.EOCRDocumentImageType.BACK);
            lsDocumentInfo.DocumentClassification = psDocumentInfo.DocumentClassification;
            
            // The front country is rebuilt field by field. Region is a numeric enum cast, so the
            // library's EDocumentRegion must use the same values as the caller's region type: a
            // caller region stored as 2 becomes the library region numbered 2.
            SDK.Document.SCountryInfo lsCountryInfo = new SDK.Document.SCountryInfo();
            
            // The nationality is left as a new empty value for the front side; only the country
            // fields are copied across.
            SDK.Document.SNationalityInfo lsNationalityInfo = new SDK.Document.SNationalityInfo();
            lsCountryInfo.Code = psDocumentInfo.DocumentCountry.Code;
            lsCountryInfo.ISOCode2 = psDocumentInfo.DocumentCountry.ISOCode2;
            lsCountryInfo.ISOCode3 = psDocumentInfo.DocumentCountry.ISOCode3;
            lsCountryInfo.Name = psDocumentInfo.DocumentCountry.Name;
            lsCountryInfo.Region = (SDK.Document.EDocumentRegion)psDocumentInfo.DocumentCountry.Region;
            lsDocumentInfo.DocumentCountry = lsCountryInfo;
            lsDocumentInfo.DocumentNationality = lsNationalityInfo;

            // DocumentSide is also converted by numeric cast, under the same rule of matching
            // values.
            lsDocumentInfo.DocumentSide = (SDK.Document.EDocumentSide)psDocumentInfo.DocumentSide;
            lsDocumentInfo.DocumentState = psDocumentInfo.DocumentState;
            lsDocumentInfo.DocumentType = psDocumentInfo.DocumentType;
            // Each side fills eight image slots, BACK, FACE, FINGERPRINT, FRONT, FRONT_IR,
            // FRONT_UV, GHOST_FACE and SIGNATURE, with one SetImage call each that passes the
            // caller's image field by ref.
            lsDocumentInfo.SetImage(ref psDocumentInfo.FaceImage, SDK.OCR.EOCRDocumentImageType.FACE);

            // A null field list leaves the library's field list unset rather than empty; an empty
            // list gives an empty copied list.
            if (psDocumentInfo.Fields != null)
            {
                // Each OCR field becomes a new SOCRField with its seven members copied, and the
                // order is kept. A side with three fields gives the library three copies in the
                // same order, and edits the library makes to them do not touch the caller's
                // fields.
                lsDocumentInfo.Fields = new List<SDK.OCR.SOCRField>();
                foreach (var loField in psDocumentInfo.Fields)
                {
                    SDK.OCR.SOCRField loFieldC = new SDK.OCR.SOCRField();
                    loFieldC.Aoi = loField.Aoi;
                    loFieldC.FieldBinarySource = loField.FieldBinarySource;
                    loFieldC.FieldSource = loField.FieldSource;
                    loFieldC.Label = loField.Label;
                    loFieldC.Score = loField.Score;
                    loFieldC.Side = loField.Side;
                    loFieldC.Text = loField.Text;
                    lsDocumentInfo.Fields.Add(loFieldC);
                }
            }

            lsDocumentInfo.SetImage(ref psDocumentInfo.FingerprintImage, SDK.OCR.EOCRDocumentImageType.FINGERPRINT);
            lsDocumentInfo.SetImage(ref psDocumentInfo.FrontImage, SDK.OCR.EOCRDocumentImageType.FRONT);
            lsDocumentInfo.SetImage(ref psDocumentInfo.FrontIRImage, SDK.OCR.EOCRDocumentImageType.FRONT_IR);
            lsDocumentInfo.SetImage(ref psDocumentInfo.FrontUVImage, SDK.OCR.EOCRDocumentImageType.FRONT_UV);
            lsDocumentInfo.SetImage(ref psDocumentInfo.GhostFaceImage, SDK.OCR.EOCRDocumentImageType.GHOST_FACE);
            lsDocumentInfo.IssuingState = psDocumentInfo.IssuingState;
            lsDocumentInfo.SetImage(ref psDocumentInfo.SignatureImage, SDK.OCR.EOCRDocumentImageType.SIGNATURE);
            
            // The back side goes through the same conversion as the front, with the same eight
            // image slots and the same null rule for its field list.
            lsDocumentInfoBack.SetImage(ref psDocumentInfoBack.BackImage, SDK.OCR.EOCRDocumentImageType.BACK);
            lsDocumentInfoBack.DocumentClassification = psDocumentInfoBack.DocumentClassification;
            lsDocumentInfoBack.DocumentCountry = new SDK.Document.SCountryInfo() { Code = psDocumentInfoBack.DocumentCountry.Code, ISOCode2 = psDocumentInfoBack.DocumentCountry.ISOCode2, ISOCode3 = psDocumentInfoBack.DocumentCountry.ISOCode3, Name = psDocumentInfoBack.DocumentCountry.Name, Region = (SDK.Document.EDocumentRegion)psDocumentInfoBack.DocumentCountry.Region };
            // Unlike the front, the back's nationality is copied from the caller, and its Region
            // is cast numerically like the country's.
            lsDocumentInfoBack.DocumentNationality = new SDK.Document.SNationalityInfo() { Code = psDocumentInfoBack.DocumentNationality.Code, ISOCode2 = psDocumentInfoBack.DocumentNationality.ISOCode2, ISOCode3 = psDocumentInfoBack.DocumentNationality.ISOCode3, Name = psDocumentInfoBack.DocumentNationality.Name, Region = (SDK.Document.EDocumentRegion)psDocumentInfoBack.DocumentNationality.Region };
            lsDocumentInfoBack.DocumentSide = (SDK.Document.EDocumentSide)psDocumentInfoBack.DocumentSide;
            lsDocumentInfoBack.DocumentState = psDocumentInfoBack.DocumentState;
            lsDocumentInfoBack.DocumentType = psDocumentInfoBack.DocumentType;
            lsDocumentInfoBack.SetImage(ref psDocumentInfoBack.FaceImage, SDK.OCR.EOCRDocumentImageType.FACE);

            if (psDocumentInfoBack.Fields != null)
            {
                lsDocumentInfoBack.Fields = new List<SDK.OCR.SOCRField>();
                foreach (var loField in psDocumentInfoBack.Fields)
                {
                    SDK.OCR.SOCRField loFieldC = new SDK.OCR.SOCRField();
                    loFieldC.Aoi = loField.Aoi;
                    loFieldC.FieldBinarySource = loField.FieldBinarySource;
                    loFieldC.FieldSource = loField.FieldSource;
                    loFieldC.Label = loField.Label;
                    loFieldC.Score = loField.Score;
                    loFieldC.Side = loField.Side;
                    loFieldC.Text = loField.Text;
                    lsDocumentInfoBack.Fields.Add(loFieldC);
                }
            }

            lsDocumentInfoBack.SetImage(ref psDocumentInfoBack.FingerprintImage, SDK.OCR.EOCRDocumentImageType.FINGERPRINT);
            lsDocumentInfoBack.SetImage(ref psDocumentInfoBack.FrontImage, SDK.OCR.EOCRDocumentImageType.FRONT);
            lsDocumentInfoBack.SetImage(ref psDocumentInfoBack.FrontIRImage, SDK.OCR.EOCRDocumentImageType.FRONT_IR);
            lsDocumentInfoBack.SetImage(ref psDocumentInfoBack.FrontUVImage, SDK.OCR.EOCRDocumentImageType.FRONT_UV);
            lsDocumentInfoBack.SetImage(ref psDocumentInfoBack.GhostFaceImage, SDK.OCR.EOCRDocumentImageType.GHOST_FACE);
            lsDocumentInfoBack.IssuingState = psDocumentInfoBack.IssuingState;
            lsDocumentInfoBack.SetImage(ref psDocumentInfoBack.SignatureImage, SDK.OCR.EOCRDocumentImageType.SIGNATURE);
            
            // A null barcode list still passes an empty list to the library, because the list was
            // created before this check.
            if (psRawFields != null)
            {
                // Each barcode is copied with its title and value, and its type is converted by
                // numeric cast into EBarcodeType. Two caller barcodes give a two-element list in
                // the same order.
                lsRawFields = new List<SDK.Barcode.SBarcodeField>();
                foreach (var loField in psRawFields)
                {
                    SDK.Barcode.SBarcodeField loFieldC = new SDK.Barcode.SBarcodeField();
                    loFieldC.BarcodeType = (SDK.Barcode.EBarcodeType)loField.BarcodeType;
                    loFieldC.Title = loField.Title;
                    loFieldC.Value = loField.Value;
                    lsRawFields.Add(loFieldC);
                }
            }
            
            // A null magnetic list likewise reaches the library as an empty list.
            if (sMagneticFields != null)
            {
                // Only Title and Value are carried over for each magnetic field.
                lsMagneticFields = new List<SDK.MagneticLib.SMagneticField>();
                foreach (var loField in sMagneticFields)
                {
                    SDK.MagneticLib.SMagneticField loFieldC = new SDK.MagneticLib.SMagneticField();
                    loFieldC.Title = loField.Title;
                    loFieldC.Value = loField.Value;
                    lsMagneticFields.Add(loFieldC);
                }
            }

            // The library may replace any of the ref arguments; only the results list is read back
            // afterwards.
            authenticated = mN48_Authentication.AuthenticateDocument(ref lsDocumentInfo, ref lsDocumentInfoBack, ref lsRawFields, ref lsMagneticFields, ref lsAuthenticationResults);

            // When the library returns a null results list, the caller's list is left as it was
            // passed in; otherwise it is replaced with a new list.
            if (lsAuthenticationResults != null)
            {
                // Because the ref variable is reassigned, any other reference the caller holds to
                // the list it passed in keeps the old contents. The caller has to read the new
                // list from its own variable.
                psAuthenticationResults = new List<SAuthenticationResults>();
                foreach (var innerResult in lsAuthenticationResults)
                {
                    // One result is produced per library result, in the same order, so three
                    // library results give three SAuthenticationResults.
                    SAuthenticationResults result = new SAuthenticationResults();
                    result.Parameters = innerResult.Parameters;
                    result.Title = innerResult.Title;
                    // Numeric cast between enums, so the library's values must match EAuthRes
                    // numerically: 0 pass, -1 fail, -2 attention, -3 unknown.
                    result.Value = (EAuthRes)innerResult.Value;
                    psAuthenticationResults.Add(result);
                }
            }

            // The results list is converted whatever the verdict, so a false return can still come
            // with per-check results.
            return authenticated;
        }
    }
}
