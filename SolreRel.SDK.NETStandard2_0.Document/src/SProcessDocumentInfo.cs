using System;

namespace SolreRel.SDK.NETStandard2_0.Document

{
    /**
     * @brief Document::ProcessDocument's struct of the SolreRelSDK.
     */
    public struct SProcessDocumentInfo
    {
        /**
         * @brief Path to the front image to be processed.
         */
        public String FrontImage;
        /**
         * @brief Path to the Front IR image to be processed.
         */
        public String FrontIRImage;
        /**
         * @brief Path to the Front UV image to be processed.
         */
        public String FrontUVImage;
        /**
         * @brief Path to the Back image to be processed.
         */
        public String BackImage;
        /// <summary>
        /// These base64 fields travel to the engine together with the path fields above; the shown
        /// code does not choose between a path and its base64 string for the same image.
        /// </summary>
        public String FrontImage_base64String;
        public String FrontIRImage_base64String;
        public String FrontUVImage_base64String;
        public String BackImage_base64String;

        /**
          * @brief barcode Image to be process.
          */
        public OCR.EBarcodeProcessMode barcodeEnable;
        /**
         * @brief Value describing the OCR to be performed on the image.
         */
        public OCR.EOCRProcessMode OCRMode;

        /**
         * @brief Struct for the format to extract a OCR field containing a date.
         */
        public OCR.SOCR_DateField_ExtractFormat sOCR_DateField_ExtractFormat;
        /**
         * @brief Struct for the format to extract a OCR field containing a measure.
         */
        public OCR.SOCR_MeasureField_ExtractFormat sOCR_MeasureField_ExtractFormat;
         /**
          * @brief Format to extract the color and sex fields.
          */
        public OCR.EDataExtractFormat eColorSex_ExtractFormat;

        /**
         * @brief Resets the structure value.
         */
        public void ResetStruct()
        {
            // Empty strings rather than null, so a reset struct passed to ProcessDocument skips
            // the FrontImage extension lookup and the output images fall back to "jpg".
            FrontImage = "";
            FrontIRImage = "";
            FrontUVImage = "";
            BackImage = "";
            FrontImage_base64String = "";
            FrontIRImage_base64String = "";
            FrontUVImage_base64String = "";
            BackImage_base64String = "";
            // Defaults after reset are barcode On, OCR Auto, and Parsed extraction for dates,
            // measures, colour and sex, with metric measures.
            barcodeEnable = OCR.EBarcodeProcessMode.On;
            OCRMode = OCR.EOCRProcessMode.Auto;
            // The nested structs are rebuilt here so that a reset clears any earlier date or
            // measure settings too.
            sOCR_DateField_ExtractFormat = new OCR.SOCR_DateField_ExtractFormat();
            sOCR_DateField_ExtractFormat.ExtractMode = OCR.EDataExtractFormat.Parsed;
            sOCR_DateField_ExtractFormat.DateFormat = "";
            sOCR_MeasureField_ExtractFormat = new OCR.SOCR_MeasureField_ExtractFormat();
            sOCR_MeasureField_ExtractFormat.ExtractMode = OCR.EDataExtractFormat.Parsed;
            sOCR_MeasureField_ExtractFormat.MeasureFormat = OCR.EMeasureFormat.Metric;
            eColorSex_ExtractFormat = OCR.EDataExtractFormat.Parsed;
        }

    }
}
