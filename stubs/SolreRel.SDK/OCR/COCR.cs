// Stand-in for the inner SolreRel SDK's OCR engine: Tesseract text, MRZ and barcode fields of a document's images.
using SolreRel.SDK.Devices;

namespace SolreRel.SDK.OCR
{
    public class COCR
    {
        readonly CDevices mDevices;
        readonly OcrSettings mSettings = new OcrSettings();

        public COCR(CDevices pDevices)
        {
            mDevices = pDevices;
        }

        public COCRResults ProcessImage(string strFrontImage, string strBackImage, string frontIRImage, string frontUVImage, EBarcodeProcessMode barcodeEnable, EOCRProcessMode ocrMode)
        {
            var images = new byte[8][];
            images[(int)EOCRDocumentImageType.Front] = Engine.FromFile(strFrontImage);
            images[(int)EOCRDocumentImageType.Back] = Engine.FromFile(strBackImage);
            images[(int)EOCRDocumentImageType.FrontIR] = Engine.FromFile(frontIRImage);
            images[(int)EOCRDocumentImageType.FrontUV] = Engine.FromFile(frontUVImage);
            return Results(Engine.Run(images, barcodeEnable == EBarcodeProcessMode.On, ocrMode, mSettings));
        }

        public COCRResults ProcessImageBuffer(string strFrontImageBase64, string strBackImageBase64, string frontIRImageBase64, string frontUVImageBase64, EBarcodeProcessMode barcodeEnable, EOCRProcessMode ocrMode)
        {
            var images = new byte[8][];
            images[(int)EOCRDocumentImageType.Front] = Engine.FromBase64(strFrontImageBase64);
            images[(int)EOCRDocumentImageType.Back] = Engine.FromBase64(strBackImageBase64);
            images[(int)EOCRDocumentImageType.FrontIR] = Engine.FromBase64(frontIRImageBase64);
            images[(int)EOCRDocumentImageType.FrontUV] = Engine.FromBase64(frontUVImageBase64);
            return Results(Engine.Run(images, barcodeEnable == EBarcodeProcessMode.On, ocrMode, mSettings));
        }

        static COCRResults Results(Found f)
        {
            var country = Document.Countries.Find(f.Issuer);
            return new COCRResults
            {
                mFields = f.Fields.Count > 0 ? f.Fields : null,
                RawOCR = f.RawOCR,
                CardType = f.CardType,
                Country = country.Name,
                DocumentClassification = f.Classification,
                IssuingState = f.State ?? f.Issuer,
                Images = f.Images,
            };
        }

        public void SetColorSexFormat(EDataExtractFormat eDataExtractFormat) => mSettings.ColorSex = eDataExtractFormat;

        public void SetDateFormat(SOCR_DateField_ExtractFormat format) => mSettings.Date = format;

        public void SetMeasureSystem(SOCR_MeasureField_ExtractFormat format) => mSettings.Measure = format;

        /// <summary>Milliseconds each recognition may take; 0 for no limit.</summary>
        public void SetProcessImageTimeout(int nVal) => mSettings.TimeoutMs = nVal;
    }
}
