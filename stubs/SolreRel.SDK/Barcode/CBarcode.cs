// Stand-in for the inner SolreRel SDK's barcode reader: ZXing.Net decodes the image, AAMVA payloads give the fields.
using System;
using System.Collections.Generic;
using System.IO;
using SolreRel.SDK.Devices;
using SolreRel.SDK.OCR;
using ZXing;
using ZXing.Common;

namespace SolreRel.SDK.Barcode
{
    /// <summary>ZXing's BarcodeFormat bits.</summary>
    public enum EBarcodeType
    {
        AZTEC = 0x0001, CODABAR = 0x0002, CODE_39 = 0x0004, CODE_93 = 0x0008, CODE_128 = 0x0010, DATA_MATRIX = 0x0020,
        EAN_8 = 0x0040, EAN_13 = 0x0080, ITF = 0x0100, MAXICODE = 0x0200, PDF_417 = 0x0400, QR_CODE = 0x0800,
        RSS_14 = 0x1000, RSS_EXPANDED = 0x2000, UPC_A = 0x4000, UPC_E = 0x8000, All_1D = 0xF1DE,
        UPC_EAN_EXTENSION = 0x10000, MSI = 0x20000, PLESSEY = 0x40000, IMB = 0x80000, PHARMA_CODE = 0x100000
    }

    public struct SBarcodeField
    {
        public string Title;
        public string Value;
        public EBarcodeType BarcodeType;
    }

    public class CBarcode
    {
        readonly CDevices mDevices;

        public CBarcode(CDevices pDevices)
        {
            mDevices = pDevices;
        }

        /// <summary>The barcode's text, or null when the image holds none.</summary>
        internal static string Decode(IntPtr pix, out EBarcodeType type)
        {
            byte[] lum = Lept.Gray(pix, out int w, out int h);
            var reader = new BarcodeReaderGeneric { AutoRotate = true, Options = new DecodingOptions { TryHarder = true } };
            var result = reader.Decode(new RGBLuminanceSource(lum, w, h, RGBLuminanceSource.BitmapFormat.Gray8));
            type = result == null ? 0 : (EBarcodeType)(int)result.BarcodeFormat;
            return result?.Text;
        }

        /// <summary>Bytes that are not an image hold no barcode.</summary>
        static string Decode(byte[] image, out EBarcodeType type)
        {
            IntPtr pix;
            try { pix = Lept.Read(image); }
            catch (InvalidDataException) { type = 0; return null; }
            try { return Decode(pix, out type); }
            finally { Lept.pixDestroy(ref pix); }
        }

        /// <summary>The number of fields (of an AAMVA payload) put in the list; -1 when no barcode is found.</summary>
        public int GetBarcodeFields(string strImageFileName, ref List<SBarcodeField> lstBarcodeField) => Fields(Decode(Lept.ReadFile(strImageFileName), out EBarcodeType t), t, ref lstBarcodeField);

        public int GetBarcodeFields(ref byte[] ImageByteArray, ref List<SBarcodeField> lstBarcodeField) => Fields(Decode(ImageByteArray, out EBarcodeType t), t, ref lstBarcodeField);

        static int Fields(string text, EBarcodeType type, ref List<SBarcodeField> list)
        {
            if (text == null) return -1;
            list = new List<SBarcodeField>();
            var dl = Aamva.Parse(text);
            if (dl == null) return 0;
            foreach (var e in dl.Elements)
                if (Aamva.Titles.TryGetValue(e.Key, out string title)) list.Add(new SBarcodeField { Title = title, Value = e.Value, BarcodeType = type });
            return list.Count;
        }

        /// <summary>0 with the decoded text; -1 when no barcode is found.</summary>
        public int GetBarcodeRawData(string strImageFileName, ref string strBarcodeData) => Raw(Decode(Lept.ReadFile(strImageFileName), out _), ref strBarcodeData);

        public int GetBarcodeRawData(ref byte[] ImageByteArray, ref string strBarcodeData) => Raw(Decode(ImageByteArray, out _), ref strBarcodeData);

        static int Raw(string text, ref string data)
        {
            if (text == null) return -1;
            data = text;
            return 0;
        }
    }
}
