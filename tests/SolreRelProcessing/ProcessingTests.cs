/*
 * Tests drive the SDK's OCR, document, magnetic stripe, barcode, authentication and ultraviolet
 * classes against images and text built by the Data helpers, and check the exact values that come
 * back. A shared set of MRZ lines and stripe tracks feeds several tests, so one person's data
 * (SMITH, X1234567, born 740812) runs through every reader and the authentication can compare
 * them. Process wraps document processing and fails the test on any non-zero return code. Info
 * builds document results by hand, so the authentication tests can set each field without running
 * OCR.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using SolreRel.SDK.NETStandard2_0.Authentication;
using SolreRel.SDK.NETStandard2_0.Barcode;
using SolreRel.SDK.NETStandard2_0.Devices;
using SolreRel.SDK.NETStandard2_0.Document;
using SolreRel.SDK.NETStandard2_0.ImageAuthentication;
using SolreRel.SDK.NETStandard2_0.Magnetic;
using SolreRel.SDK.NETStandard2_0.OCR;
using Xunit;
using InnerField = SolreRel.SDK.OCR.SOCRField;

namespace Tests.SolreRelProcessing
{
    public class ProcessingTests
    {
        /// <summary>
        /// TD3 MRZ lines shared by the OCR, document and authentication tests. The birth date
        /// 740812 comes back as 12.08.1974, 1974-08-12 or 19740812, depending on the reader and the
        /// date format set.
        /// </summary>
        static readonly string[] Passport = Data.Td3("SMITH<<ANNA", "X1234567", "740812", "990415");

        /// <summary>
        /// Track 3 is built from padded pieces so that each value keeps a fixed column. From these
        /// tracks the test expects the licence number 1234567, the expiry 9904 and the birth date
        /// 19740812, all read from the part of track 2 after '='.
        /// </summary>
        static readonly SMagneticStripeData Stripe = new SMagneticStripeData
        {
            Track1 = "%ONOTTAWA^SMITH$ANNA^1 MAIN ST^?",
            Track2 = ";6360121234567=990419740812?",
            Track3 = "%!!" + "K1A0B1".PadRight(11) + "G ".PadRight(12) + "    " + "2" + "170" + "154" + "BRO" + "BRO" + "?",
        };

        /// <summary>
        /// Single throws unless exactly one field has both this label and this source, so a missing
        /// or doubled field also fails the test.
        /// </summary>
        static string Text(SOCRProcessResults r, string label, EFieldBinarySource source) =>
            r.mFields.Single(f => f.Label == label && f.FieldBinarySource == source).Text;

        /// <summary>
        /// Leaving one side null processes only the other side. The angle that ProcessDocument
        /// writes back is not used.
        /// </summary>
        static SDocumentInfo Process(NS20_CDocument doc, string front, string back)
        {
            var p = new SProcessDocumentInfo();
            // The reset comes before the image paths are set, so the values set after it stay in
            // place.
            p.ResetStruct();
            p.FrontImage = front;
            p.BackImage = back;
            var info = new SDocumentInfo();
            int angle = 0;
            Assert.Equal(0, doc.ProcessDocument(ref p, ref info, ref angle));
            return info;
        }

        [Fact]
        public void OcrReadsMrzAndBarcodeInTheSetFormats()
        {
            var dev = Data.Devices();
            var ocr = new CNS20_OCR(dev);
            // These three settings are why this instance returns 12.08.1974, 5'10" and F. The
            // default instance below returns 1974-08-12 and Female for the same page.
            ocr.SetDateFormat(new SOCR_DateField_ExtractFormat { ExtractMode = EDataExtractFormat.Converted, DateFormat = "dd.MM.yyyy" });
            ocr.SetMeasureSystem(new SOCR_MeasureField_ExtractFormat { ExtractMode = EDataExtractFormat.Converted, MeasureFormat = EMeasureFormat.Imperial });
            ocr.SetColorSexFormat(EDataExtractFormat.Original);
            string page = Data.Page(Passport);
            // The barcode image goes in as the back image; the asserts below expect a back image
            // in the results but no face image.
            var r = ocr.ProcessImage(page, Data.Pdf417(Data.Aamva), barcodeEnable: EBarcodeProcessMode.EOn);
            Assert.Equal(("Passport", "Canada", "CAN", "P"), (r.CardType, r.Country, r.IssuingState, r.DocumentClassification));
            Assert.Equal("SMITH", Text(r, "Surname", EFieldBinarySource.MRZ));
            Assert.Equal("X1234567", Text(r, "DocumentNumber", EFieldBinarySource.MRZ));
            Assert.Equal("12.08.1974", Text(r, "DateOfBirth", EFieldBinarySource.MRZ));
            Assert.Equal("F", Text(r, "Sex", EFieldBinarySource.MRZ));
            Assert.Equal("5'10\"", Text(r, "Height", EFieldBinarySource.BARCODE));
            Assert.Equal("BRO", Text(r, "EyesColor", EFieldBinarySource.BARCODE));
            Assert.Contains("PASSPORT", r.RawOCR);
            Assert.NotNull(r.mBackImage);
            Assert.Null(r.mFaceImage);

            // A new instance with no formats set reads the page from base64. Its front image is
            // checked to begin with 0x89, the first byte of a PNG file.
            var b = new CNS20_OCR(dev).ProcessImageBuffer(Convert.ToBase64String(File.ReadAllBytes(page)), null);
            Assert.Equal("1974-08-12", Text(b, "DateOfBirth", EFieldBinarySource.MRZ));
            Assert.Equal("Female", Text(b, "Sex", EFieldBinarySource.MRZ));
            Assert.Equal(0x89, b.mFrontImage[0]);
            // A back image alone is read as well.
            var back = new CNS20_OCR(dev).ProcessImageBuffer(null, Convert.ToBase64String(File.ReadAllBytes(page)));
            Assert.Equal("X1234567", Text(back, "DocumentNumber", EFieldBinarySource.MRZ));
        }

        [Fact]
        public void OcrPastItsTimeOutThrows()
        {
            var ocr = new CNS20_OCR(Data.Devices());
            // The timeout is set to 1 so that processing a full page runs past it.
            ocr.SetProcessImageTimeout(1);
            Assert.Throws<TimeoutException>(() => ocr.ProcessImage(Data.Page(Passport), null));
        }

        [Fact]
        public void DocumentGivesCountryAndFieldsErasesAndRotates()
        {
            var doc = new NS20_CDocument(Data.Devices());
            // The document number field is to be painted red in the returned front image.
            var erase = new SEraseFields { EnableEraseFields = true, EraseFieldsColor = Color.Red, FieldsIDToEraseList = new List<int> { (int)EFieldID.DocumentNumber } };
            doc.SetFieldsIDToErase(ref erase);
            var info = Process(doc, Data.Page(Passport), null);
            Assert.Equal(("CA", "CAN", EDocumentRegion.Canada), (info.DocumentCountry.ISOCode2, info.DocumentCountry.ISOCode3, info.DocumentCountry.Region));
            Assert.Equal(("Canada", EDocumentSide.Front, "P"), (info.DocumentNationality.Name, info.DocumentSide, info.DocumentClassification));
            var number = info.Fields.Single(f => f.Label == "DocumentNumber");
            // The pixel at the centre of the field's area is sampled; for example X 100 and Width
            // 80 give column 140.
            using (var image = new Bitmap(new MemoryStream(info.FrontImage)))
                Assert.Equal(Color.Red.ToArgb(), image.GetPixel(number.Aoi.X + number.Aoi.Width / 2, number.Aoi.Y + number.Aoi.Height / 2).ToArgb());
            Assert.Equal("Date Of Birth", doc.GetFieldName(EFieldID.DateOfBirth).Name);

            string blank = Data.Blank();
            // RotateImage writes its result back to the same path, since the file is read again
            // afterwards to check the size.
            doc.RotateImage(blank, 90);
            using (var rotated = new Bitmap(new MemoryStream(File.ReadAllBytes(blank))))
                Assert.Equal(new Size(200, 300), rotated.Size);
        }

        [Fact]
        public void StripeTracksGiveFieldsAndNoTracksNone()
        {
            var mag = new NS20_CMagnetic(Data.Devices());
            // ToDictionary throws if two fields share a title, so this also checks that titles are
            // unique.
            var f = mag.ParseMagStripe(Stripe).ToDictionary(x => x.Title, x => x.Value);
            Assert.Equal("Ontario", f[MagneticConstants.MagFieldName_State_Full_Name]);
            Assert.Equal("SMITH", f[MagneticConstants.MagFieldName_Last_Name]);
            Assert.Equal("1234567", f[MagneticConstants.MagFieldName_DL_ID_Number]);
            Assert.Equal("9904", f[MagneticConstants.MagFieldName_ExpirationDate]);
            Assert.Equal("19740812", f[MagneticConstants.MagFieldName_Birth_Date]);
            Assert.Equal("F", f[MagneticConstants.MagFieldName_Sex]);
            Assert.Equal("BRO", f[MagneticConstants.MagFieldName_Eye_Color]);
            // An empty track 1 and a track 2 with no data between its sentinels give an empty
            // result.
            Assert.Empty(mag.ParseMagStripe(new SMagneticStripeData { Track1 = "", Track2 = "%?" }));
        }

        [Fact]
        public void BarcodeGivesFieldsFromFileAndRawDataFromBytes()
        {
            var bc = new NS20_CBarcode(Data.Devices());
            string file = Data.Pdf417(Data.Aamva);
            var list = new List<SBarcodeField>();
            // The return value is the field count, so anything above zero means the PDF417 was
            // found and parsed.
            Assert.True(bc.GetBarcodeFields(file, ref list) > 0);
            Assert.Contains(list, f => f.Title == BarcodeConstants.BCFieldName_Last_Name && f.Value == "SMITH" && f.BarcodeType == EBarcodeType.PDF_417);
            Assert.Contains(list, f => f.Title == BarcodeConstants.BCFieldName_ID_Number && f.Value == "X1234567");
            byte[] bytes = File.ReadAllBytes(file);
            string raw = null;
            // The byte overload returns 0 and hands back the encoded text unchanged.
            Assert.Equal(0, bc.GetBarcodeRawData(ref bytes, ref raw));
            Assert.Equal(Data.Aamva, raw);
        }

        [Fact]
        public void ImageWithoutBarcodeGivesMinusOneAndLeavesTheList()
        {
            var bc = new NS20_CBarcode(Data.Devices());
            var list = new List<SBarcodeField>();
            var before = list;
            string raw = null;
            // On failure both overloads return -1. The list reference is left as it was and raw
            // stays null.
            Assert.Equal(-1, bc.GetBarcodeFields(Data.Blank(), ref list));
            Assert.Same(before, list);
            Assert.Equal(-1, bc.GetBarcodeRawData(Data.Blank(), ref raw));
            Assert.Null(raw);
        }

        [Fact]
        public void ConsistentDocumentPassesAllNineChecks()
        {
            var dev = Data.Devices();
            var doc = new NS20_CDocument(dev);
            string back = Data.Pdf417(Data.Aamva);
            // The same document object processes the front and the back in separate calls, one
            // side each.
            var front = Process(doc, Data.Page(Passport), null);
            var backInfo = Process(doc, null, back);
            var bcFields = new List<SBarcodeField>();
            new NS20_CBarcode(dev).GetBarcodeFields(back, ref bcFields);
            var magFields = new NS20_CMagnetic(dev).ParseMagStripe(Stripe);
            var results = new List<SAuthenticationResults>();
            // The barcode and stripe fields come from the same person as the MRZ, so all nine
            // checks are expected to pass. The message on failure shows each check's title and
            // parameters.
            Assert.True(new NS20_CAuthentication(dev, doc).AuthenticateDocument(ref front, ref backInfo, ref bcFields, ref magFields, ref results));
            Assert.Equal(9, results.Count);
            Assert.All(results, r => Assert.True(r.Value == EAuthRes.Pass, r.Title + ": " + r.Parameters));
        }

        /// <summary>
        /// Only the ISO3 country and the fields are set. Each field gets Score 1, so none counts as
        /// a failed check digit.
        /// </summary>
        static SDocumentInfo Info(string country, params (string Label, string Text)[] fields) => new SDocumentInfo
        {
            DocumentCountry = new SCountryInfo { ISOCode3 = country },
            Fields = fields.Select(f => new InnerField { Label = f.Label, Text = f.Text, Score = 1 }).ToList(),
        };

        [Fact]
        public void ExpiredOrDisagreeingSidesFail()
        {
            var dev = Data.Devices();
            // The front has an expiry in 2012, and the back disagrees on country and surname. The
            // document number matches, so only that check passes.
            var front = Info("CAN", ("Surname", "SMITH"), ("DocumentNumber", "X1234567"), ("DateOfExpiry", "2012-04-15"), ("DateOfBirth", "1974-08-12"));
            var back = Info("USA", ("Surname", "JONES"), ("DocumentNumber", "X1234567"));
            // Null barcode and stripe lists are passed on purpose, to show the checks still run
            // without them.
            List<SBarcodeField> bc = null;
            List<SMagneticField> mag = null;
            var results = new List<SAuthenticationResults>();
            Assert.False(new NS20_CAuthentication(dev, new NS20_CDocument(dev)).AuthenticateDocument(ref front, ref back, ref bc, ref mag, ref results));
            var v = results.ToDictionary(r => r.Title, r => r.Value);
            Assert.Equal(EAuthRes.Fail, v[AuthenticationConstants.Authenticatio_BothSidesCountryMatch]);
            Assert.Equal(EAuthRes.Fail, v[AuthenticationConstants.Authenticatio_ExpireDate]);
            Assert.Equal(EAuthRes.Fail, v[AuthenticationConstants.Authenticatio_SureName]);
            Assert.Equal(EAuthRes.Pass, v[AuthenticationConstants.Authenticatio_License]);
            // Neither side has an issue date or a classification, so those checks give Unknown
            // rather than Fail.
            Assert.Equal(EAuthRes.Unknown, v[AuthenticationConstants.Authenticatio_IssueDate]);
            Assert.Equal(EAuthRes.Unknown, v[AuthenticationConstants.Authenticatio_Document_Classification]);
        }

        [Fact]
        public void MrzCheckDigitFailureMarksTheFieldAndFailsItsDate()
        {
            var dev = Data.Devices();
            var doc = new NS20_CDocument(dev);
            // badDob breaks the birth date's check digit, and only that field's score drops to
            // zero.
            var front = Process(doc, Data.Page(Data.Td3("SMITH<<ANNA", "X1234567", "740812", "990415", badDob: true)), null);
            Assert.Equal(0, front.Fields.Single(f => f.Label == "DateOfBirth").Score);
            Assert.True(front.Fields.Single(f => f.Label == "DocumentNumber").Score > 0);
            // An empty back side leaves the front's own values to decide the birth date and expiry
            // checks.
            var back = new SDocumentInfo();
            List<SBarcodeField> bc = null;
            List<SMagneticField> mag = null;
            var results = new List<SAuthenticationResults>();
            new NS20_CAuthentication(dev, doc).AuthenticateDocument(ref front, ref back, ref bc, ref mag, ref results);
            Assert.Equal(EAuthRes.Fail, results.Single(r => r.Title == AuthenticationConstants.Authenticatio_BirthDate).Value);
            Assert.Equal(EAuthRes.Pass, results.Single(r => r.Title == AuthenticationConstants.Authenticatio_ExpireDate).Value);
        }

        [Fact]
        public void UltravioletIsFoundFromTheBrightShare()
        {
            var ia = new NS20_CImageAuthentication(Data.Devices());
            // Uv(0.1) gives an image with a bright share of 0.1, which should come back as a
            // confidence near 0.1. Uv(0) has no bright part, and a null buffer means no image at
            // all.
            byte[] lit = Data.Uv(0.1), dark = Data.Uv(0), none = null;
            var r = ia.DetectUltraviolet("", EDocumentImageSide.Front, ref lit);
            Assert.True(r.IsSuccessful && r.IsUltravioletFound);
            Assert.InRange(r.Confidence, 0.09f, 0.11f);
            Assert.Equal(EUltravioletDetectionKind.WholeDocument, r.TestKind);
            Assert.False(ia.DetectUltraviolet("", EDocumentImageSide.Front, ref dark).IsUltravioletFound);
            // With no bytes the detection is not performed, even though the path passed is empty
            // too.
            Assert.Equal(EUltravioletDetectionKind.NotPerformed, ia.DetectUltraviolet("", EDocumentImageSide.Front, ref none).TestKind);
        }
    }
}
