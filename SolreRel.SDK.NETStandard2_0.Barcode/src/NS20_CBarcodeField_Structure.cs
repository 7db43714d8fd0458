/*
 * Declares the field record and barcode-type values that NS20_CBarcode exchanges with callers. The
 * enum is cast by number to the inner type, so its values must match that type.
 */
namespace SolreRel.SDK.NETStandard2_0.Barcode
{
    /// <summary>
    /// Each single type is a distinct power of two, so types can be combined with bitwise OR.
    /// All_1D is a preset combined value, not one type.
    /// </summary>
    public enum EBarcodeType
    {
        AZTEC = 0x0001,
        CODABAR = 0x0002,
        CODE_39 = 0x0004,
        CODE_93 = 0x0008,
        CODE_128 = 0x0010,
        DATA_MATRIX = 0x0020,
        EAN_8 = 0x0040,
        EAN_13 = 0x0080,
        ITF = 0x0100,
        MAXICODE = 0x0200,
        PDF_417 = 0x0400,
        QR_CODE = 0x0800,
        RSS_14 = 0x1000,
        RSS_EXPANDED = 0x2000,
        UPC_A = 0x4000,
        UPC_E = 0x8000,
        All_1D = 0xF1DE,
        UPC_EAN_EXTENSION = 0x10000,
        MSI = 0x20000,
        PLESSEY = 0x40000,
        IMB = 0x80000,
        PHARMA_CODE = 0x100000
    }


    /// <summary>
    /// This is a value type, so each copy is independent. Title and Value stay null until assigned.
    /// </summary>
    public struct SBarcodeField
    {
        public string Title;
        public string Value;
        public EBarcodeType BarcodeType;
    }
}
