/*
 * Wraps the SolreRel OCR engine behind types of its own, so callers of this assembly never touch
 * SolreRel.SDK.OCR types directly. CNS20_OCR holds one engine instance, built from a device
 * wrapper. Each processing call hands the inputs to that engine, then copies its result member by
 * member into the local SOCRProcessResults and SOCRField structs, casting each enum by its
 * underlying number. Result images are requested as byte arrays in one format string, derived from
 * the front input's file extension or base64 content. The Set methods forward extraction settings
 * to the same engine instance that processing uses.
 */
using SolreRel.SDK.OCR;
using SolreRel.SDK.NETStandard2_0.Devices;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SolreRel.SDK.NETStandard2_0.OCR
{
    public class CNS20_OCR
    {
        /// <summary>
        /// The engine instance used by every method here. It is created once in the constructor,
        /// and since it is public, callers can also reach it directly.
        /// </summary>
        public COCR mN48_COCR;

        /// <summary>
        /// Builds the engine from the device wrapper's inner device object; a null pDevices throws
        /// NullReferenceException here, before any engine exists.
        /// </summary>
        public CNS20_OCR(NS20_CDevices pDevices)
        {
            mN48_COCR = new COCR(pDevices.mN48_Devices);
        }

        #region Net Standard 2.0 Methods

        /// <summary>
        /// Process image files and extract OCR information
        /// </summary>
        /// <param name="strFrontImage">Front image file path</param>
        /// <param name="strBackImage">Back image file path (optional)</param>
        /// <param name="frontIRImage">Front IR image file path (optional)</param>
        /// <param name="frontUVImage">Front UV image file path (optional)</param>
        /// <param name="barcodeEnable">Enable barcode processing</param>
        /// <param name="ocrMode">OCR processing mode</param>
        /// <returns>OCR processing results</returns>
        public SOCRProcessResults ProcessImage(string strFrontImage, string strBackImage, string frontIRImage = null,
            string frontUVImage = null, EBarcodeProcessMode barcodeEnable = EBarcodeProcessMode.EOff,
            EOCRProcessMode ocrMode = EOCRProcessMode.FullOCR)
        {
            // Default format string, used only when no front path is given; a non-empty path
            // replaces it below.
            string fileExtension = "jpg";
            SOCRProcessResults ocrResults = new SOCRProcessResults();
            // The enum arguments are cast by number, not matched by name, so MRZOnly reaches the
            // engine as 1, and each local value must mean the same as the SDK value with that
            // number.
            var solreRelResults = mN48_COCR.ProcessImage(strFrontImage, strBackImage, frontIRImage, frontUVImage, (SolreRel.SDK.OCR.EBarcodeProcessMode)barcodeEnable, (SolreRel.SDK.OCR.EOCRProcessMode)ocrMode);

            // These four strings, and RawOCR at the end, are copied unchanged; images and fields
            // need conversion below.
            ocrResults.CardType = solreRelResults.CardType;
            ocrResults.Country = solreRelResults.Country;
            ocrResults.DocumentClassification = solreRelResults.DocumentClassification;
            ocrResults.IssuingState = solreRelResults.IssuingState;

            // A null or empty front path keeps "jpg". Otherwise FileInfo gives the extension with
            // its dot, which is stripped and keeps its case, so "C:\scan\id.PNG" gives "PNG".
            if (strFrontImage != null && strFrontImage != "")
            {
                FileInfo frontFile = new FileInfo(strFrontImage);
                fileExtension = frontFile.Extension.Replace(".", "");
            }

            // Every image type is requested with this one format string from the front input, not
            // from that image's own input file.
            ocrResults.mBackImage = solreRelResults.GetImageAsByteArray(EOCRDocumentImageType.Back_Image, fileExtension);
            ocrResults.mFaceImage = solreRelResults.GetImageAsByteArray(EOCRDocumentImageType.Face_Image, fileExtension);

            // When the engine has no field list, mFields stays null rather than becoming empty, so
            // callers must check for null; an empty engine list gives an empty list here.
            if (solreRelResults.mFields != null)
            {
                ocrResults.mFields = new List<SOCRField>();
                SOCRField resultField;
                // One SOCRField is built per engine field, in the engine collection's enumeration
                // order, with its three enums cast by number.
                foreach (SolreRel.SDK.OCR.SOCRField field in solreRelResults.mFields)
                {
                    resultField = new SOCRField();
                    resultField.Aoi = field.Aoi;
                    resultField.FieldBinarySource = (EFieldBinarySource)field.FieldBinarySource;
                    resultField.FieldSource = (EFieldSource)field.FieldSource;
                    resultField.Label = field.Label;
                    resultField.Score = field.Score;
                    resultField.Side = (EDocSide)field.Side;
                    resultField.Text = field.Text;
                    ocrResults.mFields.Add(resultField);
                }
            }

            ocrResults.mFingerprintImage = solreRelResults.GetImageAsByteArray(EOCRDocumentImageType.Fingerprint_Image, fileExtension);
            ocrResults.mFrontImage = solreRelResults.GetImageAsByteArray(EOCRDocumentImageType.Front_Image, fileExtension);
            ocrResults.mFrontIRImage = solreRelResults.GetImageAsByteArray(EOCRDocumentImageType.Front_IR_Image, fileExtension);
            ocrResults.mFrontUVImage = solreRelResults.GetImageAsByteArray(EOCRDocumentImageType.Front_UV_Image, fileExtension);
            ocrResults.mGhotImage = solreRelResults.GetImageAsByteArray(EOCRDocumentImageType.Ghot_Image, fileExtension);
            ocrResults.mSignatureImage = solreRelResults.GetImageAsByteArray(EOCRDocumentImageType.Signature_Image, fileExtension);
            // The struct is returned by value, but its list and byte arrays are references, so
            // copies of the result share them.
            ocrResults.RawOCR = solreRelResults.RawOCR;
            return ocrResults;
        }

        /// <summary>
        /// Process image buffers (base64 encoded) and extract OCR information
        /// </summary>
        /// <param name="strFrontImageBase64">Front image as base64 string</param>
        /// <param name="strBackImageBase64">Back image as base64 string</param>
        /// <param name="frontIRImageBase64">Front IR image as base64 string (optional)</param>
        /// <param name="frontUVImageBase64">Front UV image as base64 string (optional)</param>
        /// <param name="barcodeEnable">Enable barcode processing</param>
        /// <param name="ocrMode">OCR processing mode</param>
        /// <returns>OCR processing results</returns>
        public SOCRProcessResults ProcessImageBuffer(string strFrontImageBase64, string strBackImageBase64,
            string frontIRImageBase64 = null, string frontUVImageBase64 = null,
            EBarcodeProcessMode barcodeEnable = EBarcodeProcessMode.EOff,
            EOCRProcessMode ocrMode = EOCRProcessMode.FullOCR)
        {
            SOCRProcessResults ocrResults = new SOCRProcessResults();
            // Unlike the file path overload, this one derives the format from the front buffer's
            // content or data URI. With no front buffer it keeps the same "jpg" default.
            var solreRelResults = mN48_COCR.ProcessImageBuffer(strFrontImageBase64, strBackImageBase64, frontIRImageBase64, frontUVImageBase64, (SolreRel.SDK.OCR.EBarcodeProcessMode)barcodeEnable, (SolreRel.SDK.OCR.EOCRProcessMode)ocrMode);

            // The format is worked out only after the engine call. A front string that is neither
            // a data URI nor valid base64 therefore throws FormatException from
            // GetImageExtensionFromBase64 after processing has already run, and no result is
            // returned.
            ocrResults.CardType = solreRelResults.CardType;
            ocrResults.Country = solreRelResults.Country;
            ocrResults.DocumentClassification = solreRelResults.DocumentClassification;
            ocrResults.IssuingState = solreRelResults.IssuingState;

            // Try to determine file extension from base64 data
            string fileExtension = string.IsNullOrEmpty(strFrontImageBase64) ? "jpg" : GetImageExtensionFromBase64(strFrontImageBase64);

            // The format here is a lower-case name from the signature checks, or a data URI
            // subtype exactly as written; when nothing matches, "unknown" is passed on as the
            // format.
            ocrResults.mBackImage = solreRelResults.GetImageAsByteArray(EOCRDocumentImageType.Back_Image, fileExtension);
            ocrResults.mFaceImage = solreRelResults.GetImageAsByteArray(EOCRDocumentImageType.Face_Image, fileExtension);

            // This copy is the same as the one in the file path overload, so any change to the
            // mapping has to be made in both methods.
            if (solreRelResults.mFields != null)
            {
                ocrResults.mFields = new List<SOCRField>();
                SOCRField resultField;
                foreach (SolreRel.SDK.OCR.SOCRField field in solreRelResults.mFields)
                {
                    resultField = new SOCRField();
                    resultField.Aoi = field.Aoi;
                    resultField.FieldBinarySource = (EFieldBinarySource)field.FieldBinarySource;
                    resultField.FieldSource = (EFieldSource)field.FieldSource;
                    resultField.Label = field.Label;
                    resultField.Score = field.Score;
                    resultField.Side = (EDocSide)field.Side;
                    resultField.Text = field.Text;
                    ocrResults.mFields.Add(resultField);
                }
            }

            ocrResults.mFingerprintImage = solreRelResults.GetImageAsByteArray(EOCRDocumentImageType.Fingerprint_Image, fileExtension);
            ocrResults.mFrontImage = solreRelResults.GetImageAsByteArray(EOCRDocumentImageType.Front_Image, fileExtension);
            ocrResults.mFrontIRImage = solreRelResults.GetImageAsByteArray(EOCRDocumentImageType.Front_IR_Image, fileExtension);
            ocrResults.mFrontUVImage = solreRelResults.GetImageAsByteArray(EOCRDocumentImageType.Front_UV_Image, fileExtension);
            ocrResults.mGhotImage = solreRelResults.GetImageAsByteArray(EOCRDocumentImageType.Ghot_Image, fileExtension);
            ocrResults.mSignatureImage = solreRelResults.GetImageAsByteArray(EOCRDocumentImageType.Signature_Image, fileExtension);
            ocrResults.RawOCR = solreRelResults.RawOCR;
            return ocrResults;
        }

        /// <summary>
        /// Try to determine image extension from base64 string
        /// </summary>
        /// <param name="base64String">Base64 encoded image</param>
        /// <returns>Most likely file extension</returns>
        private string GetImageExtensionFromBase64(string base64String)
        {

            // Try to detect based on data URI scheme first (if present)
            if (base64String.StartsWith("data:image/"))
            {
                // For a data URI the format is the text between the 11-character prefix and the
                // first semicolon: "data:image/png;base64,AAA" becomes "png;base64,AAA", the
                // semicolon is at 3, and the result is "png". A "data:image/jpeg;..." URI gives
                // "jpeg", not "jpg". Without a semicolon, nothing is returned here and the method
                // ends with "unknown", without decoding anything.
                string formatPart = base64String.Substring(11); // Skip "data:image/"
                int semicolonIndex = formatPart.IndexOf(';');
                if (semicolonIndex != -1)
                    return formatPart.Substring(0, semicolonIndex);
            }
            else
            {
                // Common file signatures to detect image format from raw bytes
                byte[] imageBytes = Convert.FromBase64String(base64String);

                // The whole string is decoded just above, so invalid base64 throws FormatException
                // out of this method. Take(n) on a shorter array yields fewer bytes, so
                // SequenceEqual returns false rather than throwing; a one-byte image matches
                // nothing. The checks run in this order and the first match wins.
                if (imageBytes.Take(2).SequenceEqual(new byte[] { 0xFF, 0xD8 })) // JPEG
                    return "jpg";
                if (imageBytes.Take(8).SequenceEqual(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A })) // PNG
                    return "png";
                if (imageBytes.Take(6).SequenceEqual(new byte[] { 0x47, 0x49, 0x46, 0x38, 0x37, 0x61 }) ||
                    imageBytes.Take(6).SequenceEqual(new byte[] { 0x47, 0x49, 0x46, 0x38, 0x39, 0x61 })) // GIF
                    return "gif";
                if (imageBytes.Take(2).SequenceEqual(new byte[] { 0x42, 0x4D })) // BMP
                    return "bmp";
                // Both listed byte orders give the same "tiff"; input that matches no check falls
                // through to "unknown".
                if (imageBytes.Take(4).SequenceEqual(new byte[] { 0x49, 0x49, 0x2A, 0x00 }) ||
                    imageBytes.Take(4).SequenceEqual(new byte[] { 0x4D, 0x4D, 0x00, 0x2A })) // TIFF
                    return "tiff";
            }

            // Default to "unknown" if we can't determine the format
            return "unknown";
        }
        #endregion
        /// <summary>
        /// Casts the local enum to the SDK enum by number and forwards it; this wrapper keeps no
        /// copy of the setting.
        /// </summary>
        public void SetColorSexFormat(EDataExtractFormat eDataExtractFormat)
        {
            mN48_COCR.SetColorSexFormat((SolreRel.SDK.OCR.EDataExtractFormat)eDataExtractFormat);
        }
        /// <summary>
        /// Builds a fresh SDK struct from the local one. DateFormat is passed as the same string,
        /// with no check here, and ExtractMode is cast by number.
        /// </summary>
        public void SetDateFormat(SOCR_DateField_ExtractFormat sOCR_DateField_ExtractFormat)
        {
            SolreRel.SDK.OCR.SOCR_DateField_ExtractFormat tempSOCR_DateField_ExtractFormat = new SolreRel.SDK.OCR.SOCR_DateField_ExtractFormat();
            tempSOCR_DateField_ExtractFormat.DateFormat = sOCR_DateField_ExtractFormat.DateFormat;
            tempSOCR_DateField_ExtractFormat.ExtractMode = (SolreRel.SDK.OCR.EDataExtractFormat)sOCR_DateField_ExtractFormat.ExtractMode;

            mN48_COCR.SetDateFormat(tempSOCR_DateField_ExtractFormat);
        }
        /// <summary>
        /// Same copy pattern as SetDateFormat, with both enums cast by number, so Metric reaches
        /// the engine as 0 and Imperial as 1.
        /// </summary>
        public void SetMeasureSystem(SOCR_MeasureField_ExtractFormat sOCR_MeasureField_ExtractFormat)
        {
            SolreRel.SDK.OCR.SOCR_MeasureField_ExtractFormat tempSOCR_MeasureField_ExtractFormat = new SolreRel.SDK.OCR.SOCR_MeasureField_ExtractFormat();
            tempSOCR_MeasureField_ExtractFormat.ExtractMode = (SolreRel.SDK.OCR.EDataExtractFormat)sOCR_MeasureField_ExtractFormat.ExtractMode;
            tempSOCR_MeasureField_ExtractFormat.MeasureFormat = (SolreRel.SDK.OCR.EMeasureFormat)sOCR_MeasureField_ExtractFormat.MeasureFormat;

            mN48_COCR.SetMeasureSystem(tempSOCR_MeasureField_ExtractFormat);
        }
        /// <summary>
        /// This wrapper applies no range check, so zero or negative values reach the engine exactly
        /// as given.
        /// </summary>
        public void SetProcessImageTimeout(int nVal)
        {
            mN48_COCR.SetProcessImageTimeout(nVal);
        }
    }
    /// <summary>
    /// Being a struct, assigning it copies each member, but the list and arrays inside stay shared
    /// between copies; a default value has every reference member null.
    /// </summary>
    public struct SOCRProcessResults
    {
        public List<SOCRField> mFields;
        public string RawOCR;
        public string Country;
        public string CardType;
        public byte[] mFrontImage;
        public byte[] mFrontIRImage;
        public byte[] mFrontUVImage;
        public byte[] mBackImage;
        public byte[] mFaceImage;
        public byte[] mGhotImage;
        public byte[] mSignatureImage;
        public byte[] mFingerprintImage;
        public string DocumentClassification;
        public string IssuingState;
    }
    /// <summary>
    /// Score is copied from the engine without rescaling, and Aoi, a System.Drawing.Rectangle, is
    /// copied by value.
    /// </summary>
    public struct SOCRField
    {
        public string Label;
        public string Text;
        public float Score;
        public System.Drawing.Rectangle Aoi;
        public EFieldSource FieldSource;
        public EFieldBinarySource FieldBinarySource;
        public EDocSide Side;
    }
    /// <summary>
    /// This and the enums below map to SDK enums only through numeric casts, so their numbers must
    /// stay aligned. Casting a number the target enum does not define still compiles and runs
    /// without error.
    /// </summary>
    public enum EBarcodeProcessMode
    {
        EOff = 0,
        EOn = 1
    }
    public enum EOCRProcessMode
    {
        /// <summary>
        /// OCR processing mode: FullOCR
        /// </summary>
        FullOCR = 0,
        /// <summary>
        /// OCR processing mode: MRZOnly
        /// </summary>
        MRZOnly = 1,
        /// <summary>
        /// OCR processing mode: CreditCardOnly
        /// </summary>
        CreditCardOnly = 2
    }
    public enum EMeasureFormat
    {
        Metric = 0,
        Imperial = 1
    }
    public enum EDataExtractFormat
    {
        Original = 0,
        Converted = 1
    }
    public enum EFieldSource
    {
        VIS = 0,
        MRZ = 1,
        RF = 2
    }
    public enum EFieldBinarySource
    {
        OCR = 0,
        BARCODE = 1,
        MRZ = 2
    }
    public enum EDocSide
    {
        FRONT = 0,
        BACK = 1,
        UNKNOWN = 2
    }
    /// <summary>
    /// Input to SetMeasureSystem; both members are cast by number when copied into the SDK struct.
    /// </summary>
    public struct SOCR_MeasureField_ExtractFormat
    {
        public EDataExtractFormat ExtractMode;
        public EMeasureFormat MeasureFormat;
    }
    /// <summary>
    /// Input to SetDateFormat; ExtractMode is cast by number, and DateFormat is forwarded as given.
    /// </summary>
    public struct SOCR_DateField_ExtractFormat
    {
        public EDataExtractFormat ExtractMode;
        public string DateFormat;
    }
}
