/*
 * Adapts the document engine held in mN48_Document to the types of this namespace. Each public
 * method copies its arguments into the engine's own structs, calls the matching engine method and,
 * where a result comes back, copies it into this namespace's structs member by member. Enum values
 * cross between the two sides by integer cast, so both sides must keep the same numbering.
 * ProcessDocument is the main path: it builds the request, runs the engine, then fills the
 * caller's SDocumentInfo with country, nationality, fields and images. The engine is created once
 * in the constructor and shared by all later calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;


namespace SolreRel.SDK.NETStandard2_0.Document

{
    /**
    * @brief Template of .NET Standard Assemblies of SolreRelSDK.
    */
    public class NS20_CDocument
    {
        /**
        * @brief Installs the necessary elements for documents detection.
        */
        public SDK.Document.CDocument mN48_Document;

        /**
        * @brief Class's constructor
        * @param pDevices Devices instance used by the document engine.
        */
        public NS20_CDocument(SDK.NETStandard2_0.Devices.NS20_CDevices pDevices)
        {
            // Only the wrapped devices object inside pDevices reaches the engine; a null pDevices
            // throws NullReferenceException here.
            mN48_Document = new SDK.Document.CDocument(pDevices.mN48_Devices);
        }

        /**
      *@brief Gets the official name and abbreviation used for a fiel calssification.
      *@param nFieldID Field ID
      *@returns Structure with the filed Official name and abbreviation.
      */
        public SDK.Document.FieldName GetFieldName(EFieldID nFieldID)
        {
            // The cast goes by number, not by name, so each EFieldID value must mean the same
            // field on both sides.
            return mN48_Document.GetFieldName((SDK.Document.EFieldID)nFieldID);
        }

        /**
          * @brief This function is used to analyze an image containing a Document and will store the detection results in the provided structures.
          * @param sProcessDocumentInfo Structure describing the image to be analyzed and its requested OCR format.
          * @param sDocumentInfo Structure returned containing the analysis results.
          * @param nAngle Angle of the image after processing is complete. retuns an angle in milliradial from -3142 to 3142.
          * @return If the operation succeeded, the return value is 0.
          */
        public int ProcessDocument(ref SProcessDocumentInfo sProcessDocumentInfo, ref SDocumentInfo sDocumentInfo, ref int nAngle)
        {
            int nReturn = -1;
            // Fallback image extension, kept when FrontImage is null or empty.
            String sExtension = "jpg";
            SDK.Document.SProcessDocumentInfo NS48_SprocessDocumentInfo = new SDK.Document.SProcessDocumentInfo();

            SDK.Document.SDocumentInfo NS48_sDocumentInfo = new SDK.Document.SDocumentInfo();

            // Paths and base64 strings are both forwarded for each image.
            NS48_SprocessDocumentInfo.BackImage = sProcessDocumentInfo.BackImage;
            NS48_SprocessDocumentInfo.BackImage_base64String = sProcessDocumentInfo.BackImage_base64String;
            NS48_SprocessDocumentInfo.barcodeEnable = sProcessDocumentInfo.barcodeEnable;
            NS48_SprocessDocumentInfo.eColorSex_ExtractFormat = sProcessDocumentInfo.eColorSex_ExtractFormat;
            NS48_SprocessDocumentInfo.FrontImage = sProcessDocumentInfo.FrontImage;
            NS48_SprocessDocumentInfo.FrontImage_base64String = sProcessDocumentInfo.FrontImage_base64String;
            NS48_SprocessDocumentInfo.FrontIRImage = sProcessDocumentInfo.FrontIRImage;
            NS48_SprocessDocumentInfo.FrontIRImage_base64String = sProcessDocumentInfo.FrontIRImage_base64String;
            NS48_SprocessDocumentInfo.FrontUVImage = sProcessDocumentInfo.FrontUVImage;
            NS48_SprocessDocumentInfo.FrontUVImage_base64String = sProcessDocumentInfo.FrontUVImage_base64String;
            NS48_SprocessDocumentInfo.OCRMode = sProcessDocumentInfo.OCRMode;
            // The nested date and measure formats are rebuilt as new engine structs and filled one
            // member at a time.
            NS48_SprocessDocumentInfo.sOCR_DateField_ExtractFormat = new SDK.OCR.SOCR_DateField_ExtractFormat();
            NS48_SprocessDocumentInfo.sOCR_DateField_ExtractFormat.DateFormat = sProcessDocumentInfo.sOCR_DateField_ExtractFormat.DateFormat;
            NS48_SprocessDocumentInfo.sOCR_DateField_ExtractFormat.ExtractMode = sProcessDocumentInfo.sOCR_DateField_ExtractFormat.ExtractMode;
            NS48_SprocessDocumentInfo.sOCR_MeasureField_ExtractFormat = new SDK.OCR.SOCR_MeasureField_ExtractFormat();
            NS48_SprocessDocumentInfo.sOCR_MeasureField_ExtractFormat.ExtractMode = sProcessDocumentInfo.sOCR_MeasureField_ExtractFormat.ExtractMode;
            NS48_SprocessDocumentInfo.sOCR_MeasureField_ExtractFormat.MeasureFormat = sProcessDocumentInfo.sOCR_MeasureField_ExtractFormat.MeasureFormat;

            // The engine fills the local result struct and writes nAngle straight into the
            // caller's variable; its return code is kept, and the copying below runs whatever that
            // code is.
            nReturn = mN48_Document.ProcessDocument(ref NS48_SprocessDocumentInfo, ref NS48_sDocumentInfo, ref nAngle);

            // The extension comes from the front image path, e.g. "scans/id.png" gives Extension
            // ".png", and removing dots leaves "png".
            if (sProcessDocumentInfo.FrontImage != null && sProcessDocumentInfo.FrontImage != "")
            {
                FileInfo info = new FileInfo(sProcessDocumentInfo.FrontImage);
                sExtension = info.Extension.Replace(".", "");
            }

            // Every output image is requested with the same sExtension, so all images take the
            // front image's extension.
            sDocumentInfo.BackImage = NS48_sDocumentInfo.GetImageAsByteArray(SDK.OCR.EOCRDocumentImageType.Back, sExtension);
            sDocumentInfo.DocumentClassification = NS48_sDocumentInfo.DocumentClassification;
            // DocumentCountry is replaced by a new struct before its members are copied, and the
            // region is cast by number into EDocumentRegion.
            sDocumentInfo.DocumentCountry = new SCountryInfo();
            sDocumentInfo.DocumentCountry.Code = NS48_sDocumentInfo.DocumentCountry.Code;
            sDocumentInfo.DocumentCountry.ISOCode2 = NS48_sDocumentInfo.DocumentCountry.ISOCode2;
            sDocumentInfo.DocumentCountry.ISOCode3 = NS48_sDocumentInfo.DocumentCountry.ISOCode3;
            sDocumentInfo.DocumentCountry.Name = NS48_sDocumentInfo.DocumentCountry.Name;
            sDocumentInfo.DocumentCountry.Region = (EDocumentRegion)NS48_sDocumentInfo.DocumentCountry.Region;

            // DocumentNationality is a struct field, so its members are assigned in place on the
            // caller's value.
            sDocumentInfo.DocumentNationality.Code = NS48_sDocumentInfo.DocumentNationality.Code;
            sDocumentInfo.DocumentNationality.ISOCode2 = NS48_sDocumentInfo.DocumentNationality.ISOCode2;
            sDocumentInfo.DocumentNationality.ISOCode3 = NS48_sDocumentInfo.DocumentNationality.ISOCode3;
            sDocumentInfo.DocumentNationality.Name = NS48_sDocumentInfo.DocumentNationality.Name;
            sDocumentInfo.DocumentNationality.Region = (EDocumentRegion)NS48_sDocumentInfo.DocumentNationality.Region;

            sDocumentInfo.DocumentRegion = (EDocumentRegion)NS48_sDocumentInfo.DocumentRegion;
            // Cast by number: -1 is Unknown, 0 Front, 1 Back.
            sDocumentInfo.DocumentSide = (EDocumentSide)NS48_sDocumentInfo.DocumentSide;
            sDocumentInfo.DocumentState = NS48_sDocumentInfo.DocumentState;
            sDocumentInfo.DocumentType = NS48_sDocumentInfo.DocumentType;
            sDocumentInfo.FaceImage = NS48_sDocumentInfo.GetImageAsByteArray(SDK.OCR.EOCRDocumentImageType.FaceImage, sExtension);

            // When the engine returns no fields, the caller's Fields is left as it was passed in.
            if (NS48_sDocumentInfo.Fields != null)
            {
                // A new list on each call, so fields from an earlier call are not kept; entries
                // keep the engine's order.
                sDocumentInfo.Fields = new List<OCR.SOCRField>();
                OCR.SOCRField field;
                foreach (SDK.OCR.SOCRField engineField in NS48_sDocumentInfo.Fields)
                {
                    // Each engine field becomes a new struct with its area, sources, label, score,
                    // side and text copied.
                    field = new OCR.SOCRField();
                    field.Aoi = engineField.Aoi;
                    field.FieldBinarySource = engineField.FieldBinarySource;
                    field.FieldSource = engineField.FieldSource;
                    field.Label = engineField.Label;
                    field.Score = engineField.Score;
                    field.Side = engineField.Side;
                    field.Text = engineField.Text;
                    sDocumentInfo.Fields.Add(field);

                }
            }


            // IssuingState is a direct string copy; the images below use the same extension rule
            // as above.
            sDocumentInfo.IssuingState = NS48_sDocumentInfo.IssuingState;
            sDocumentInfo.FingerprintImage = NS48_sDocumentInfo.GetImageAsByteArray(SDK.OCR.EOCRDocumentImageType.FingerprintImage, sExtension);
            sDocumentInfo.FrontImage = NS48_sDocumentInfo.GetImageAsByteArray(SDK.OCR.EOCRDocumentImageType.Front, sExtension);
            sDocumentInfo.FrontIRImage = NS48_sDocumentInfo.GetImageAsByteArray(SDK.OCR.EOCRDocumentImageType.FrontIR, sExtension);
            sDocumentInfo.FrontUVImage = NS48_sDocumentInfo.GetImageAsByteArray(SDK.OCR.EOCRDocumentImageType.FrontUV, sExtension);
            sDocumentInfo.GhostFaceImage = NS48_sDocumentInfo.GetImageAsByteArray(SDK.OCR.EOCRDocumentImageType.GhostImage, sExtension);
            sDocumentInfo.SignatureImage = NS48_sDocumentInfo.GetImageAsByteArray(SDK.OCR.EOCRDocumentImageType.SignatureImage, sExtension);


            // The engine's code is returned unchanged, 0 on success; sDocumentInfo is filled even
            // when it is not 0.
            return nReturn;
        }

        /**
         * @brief Rotates the provided image.
         * @param imagePath Path to the image.
         * @param angle Angle in degree
        */
        public void RotateImage(string imagePath, float angle)
        {
            // Forwarded to the engine unchanged; no result comes back to the caller.
            mN48_Document.RotateImage(imagePath, angle);
        }

        /**
            * @brief Sets the parameters to Erase.    
            * @param psEraseFields Structure with de configuration.
            */
        public void SetFieldsIDToErase(ref SEraseFields psEraseFields)
        {
            // The caller's settings are copied into a new engine struct field by field.
            SolreRel.SDK.Document.SEraseFields NS48_SEraseFields = new SDK.Document.SEraseFields();
            NS48_SEraseFields.EnableEraseFields = psEraseFields.EnableEraseFields;
            NS48_SEraseFields.EraseFieldsColor = psEraseFields.EraseFieldsColor;
            NS48_SEraseFields.FieldsIDToEraseList = psEraseFields.FieldsIDToEraseList;

            // Changes the engine makes to the local struct through ref are not copied back into
            // psEraseFields.
            mN48_Document.SetFieldsIDToErase(ref NS48_SEraseFields);
        }
    }
}
