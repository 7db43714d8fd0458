// Stand-in for the inner SolreRel SDK's OCR enums and structs (numbered as the adapters' copies and casts need).
using System.Collections.Generic;
using System.Drawing;

namespace SolreRel.SDK.OCR
{
    public enum EBarcodeProcessMode { Off = 0, On = 1 }

    /// <summary>Auto reads the whole text and the MRZ.</summary>
    public enum EOCRProcessMode { Auto = 0, MRZOnly = 1, CreditCardOnly = 2 }

    public enum EDataExtractFormat { Original = 0, Parsed = 1 }

    public enum EMeasureFormat { Metric = 0, Imperial = 1 }

    public enum EFieldSource { VIS = 0, MRZ = 1, RF = 2 }

    public enum EFieldBinarySource { OCR = 0, BARCODE = 1, MRZ = 2 }

    public enum EDocSide { FRONT = 0, BACK = 1, UNKNOWN = 2 }

    /// <summary>The adapters name the same images three ways.</summary>
    public enum EOCRDocumentImageType
    {
        Front_Image = 0, Front = 0, FRONT = 0,
        Front_IR_Image = 1, FrontIR = 1, FRONT_IR = 1,
        Front_UV_Image = 2, FrontUV = 2, FRONT_UV = 2,
        Back_Image = 3, Back = 3, BACK = 3,
        Face_Image = 4, FaceImage = 4, FACE = 4,
        Ghot_Image = 5, GhostImage = 5, GHOST_FACE = 5,
        Signature_Image = 6, SignatureImage = 6, SIGNATURE = 6,
        Fingerprint_Image = 7, FingerprintImage = 7, FINGERPRINT = 7,
    }

    public struct SOCR_DateField_ExtractFormat
    {
        public EDataExtractFormat ExtractMode;
        public string DateFormat;
    }

    public struct SOCR_MeasureField_ExtractFormat
    {
        public EDataExtractFormat ExtractMode;
        public EMeasureFormat MeasureFormat;
    }

    /// <summary>Label is an EFieldID name; Score 0 means its check digit failed.</summary>
    public struct SOCRField
    {
        public string Label;
        public string Text;
        public float Score;
        public Rectangle Aoi;
        public EFieldSource FieldSource;
        public EFieldBinarySource FieldBinarySource;
        public EDocSide Side;
    }

    /// <summary>What COCR.ProcessImage found.</summary>
    public class COCRResults
    {
        public List<SOCRField> mFields;
        public string RawOCR, Country, CardType, DocumentClassification, IssuingState;
        internal byte[][] Images = new byte[8][];

        /// <summary>The image of that kind encoded in the format of the extension; null when there is none.</summary>
        public byte[] GetImageAsByteArray(EOCRDocumentImageType type, string extension) => Engine.Encode(Images[(int)type], extension);
    }
}
