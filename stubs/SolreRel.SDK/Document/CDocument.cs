// Stand-in for the inner SolreRel SDK's document engine: reads a document's images (OCR, MRZ, barcode), rotates images, erases fields.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SolreRel.SDK.Devices;
using SolreRel.SDK.OCR;

namespace SolreRel.SDK.Document
{
    public class CDocument
    {
        readonly CDevices mDevices;
        SEraseFields mErase;

        /// <summary>The formats of the last ProcessDocument (authentication reads its dates with them).</summary>
        internal OcrSettings Settings = new OcrSettings();

        public CDocument(CDevices pDevices)
        {
            mDevices = pDevices;
        }

        public FieldName GetFieldName(EFieldID nFieldID)
        {
            if (!Enum.IsDefined(typeof(EFieldID), nFieldID)) return new FieldName { FieldID = EFieldID.Unknown, Name = "Unknown", OCRName = "" };
            string id = nFieldID.ToString();
            // "DateOfBirth" is named "Date Of Birth".
            string name = string.Concat(id.Select((c, i) => i > 0 && char.IsUpper(c) ? " " + c : c.ToString()));
            return new FieldName { FieldID = nFieldID, Name = char.ToUpperInvariant(name[0]) + name.Substring(1), OCRName = id };
        }

        /// <summary>0 on success; -1 with no front or back image; -2 when an image cannot be read.</summary>
        public int ProcessDocument(ref SProcessDocumentInfo sProcessDocumentInfo, ref SDocumentInfo sDocumentInfo, ref int nAngle)
        {
            var p = sProcessDocumentInfo;
            Settings = new OcrSettings { Date = p.sOCR_DateField_ExtractFormat, Measure = p.sOCR_MeasureField_ExtractFormat, ColorSex = p.eColorSex_ExtractFormat };
            Found f;
            var images = new byte[8][];
            try
            {
                images[(int)EOCRDocumentImageType.Front] = Image(p.FrontImage, p.FrontImage_base64String);
                images[(int)EOCRDocumentImageType.Back] = Image(p.BackImage, p.BackImage_base64String);
                images[(int)EOCRDocumentImageType.FrontIR] = Image(p.FrontIRImage, p.FrontIRImage_base64String);
                images[(int)EOCRDocumentImageType.FrontUV] = Image(p.FrontUVImage, p.FrontUVImage_base64String);
                if (images[0] == null && images[3] == null) return -1;
                f = Engine.Run(images, p.barcodeEnable == EBarcodeProcessMode.On, p.OCRMode, Settings);
                nAngle = Skew(images[0] ?? images[3]);
            }
            catch (Exception e) when (e is IOException || e is FormatException || e is UnauthorizedAccessException)
            {
                return -2;
            }
            if (mErase.EnableEraseFields && mErase.FieldsIDToEraseList != null)
                Erase(images, f.Fields.Where(x => x.Aoi.Width > 0 && mErase.FieldsIDToEraseList.Any(id => ((EFieldID)id).ToString() == x.Label)).ToList());

            var info = new SDocumentInfo
            {
                DocumentType = f.CardType,
                DocumentClassification = f.Classification,
                IssuingState = f.Issuer,
                DocumentState = f.State,
                DocumentCountry = Countries.Find(f.Issuer),
                DocumentNationality = Countries.Nationality(f.Nationality),
                DocumentSide = f.Side == EDocSide.FRONT ? EDocumentSide.Front : f.Side == EDocSide.BACK ? EDocumentSide.Back : EDocumentSide.Unknown,
                Fields = f.Fields.Count > 0 ? f.Fields : null,
            };
            info.DocumentRegion = info.DocumentCountry.Region;
            for (int i = 0; i < images.Length; i++) info.SetImage(ref images[i], (EOCRDocumentImageType)i);
            sDocumentInfo = info;
            return 0;
        }

        static byte[] Image(string path, string base64) => !string.IsNullOrEmpty(path) ? Engine.FromFile(path) : Engine.FromBase64(base64);

        /// <summary>The image's skew in milliradians.</summary>
        static int Skew(byte[] image)
        {
            IntPtr pix = Lept.Read(image), bin = Lept.pixConvertTo1(pix, 128);
            float deg = 0;
            if (bin != IntPtr.Zero && Lept.pixFindSkew(bin, out deg, out _) != 0) deg = 0;
            Lept.pixDestroy(ref bin);
            Lept.pixDestroy(ref pix);
            return (int)Math.Round(deg * Math.PI / 180 * 1000);
        }

        /// <summary>Fills the fields' areas on their side's image with the erase colour (the image becomes a PNG).</summary>
        void Erase(byte[][] images, List<SOCRField> fields)
        {
            foreach (var side in fields.GroupBy(x => x.Side == EDocSide.BACK ? (int)EOCRDocumentImageType.Back : (int)EOCRDocumentImageType.Front))
            {
                if (images[side.Key] == null) continue;
                IntPtr pix = Lept.Read(images[side.Key]), rgb = Lept.pixConvertTo32(pix);
                foreach (var x in side) Lept.Fill(rgb, x.Aoi, mErase.EraseFieldsColor);
                images[side.Key] = Lept.Encode(rgb, "png");
                Lept.pixDestroy(ref rgb);
                Lept.pixDestroy(ref pix);
            }
        }

        /// <summary>Rotates the image file in place, clockwise by the angle in degrees, keeping its format.</summary>
        public void RotateImage(string imagePath, float angle)
        {
            IntPtr pix = Lept.Read(imagePath), rot;
            float a = ((angle % 360) + 360) % 360;
            if (a % 90 == 0) rot = Lept.pixRotateOrth(pix, (int)(a / 90));
            else
            {
                Lept.Size(pix, out int w, out int h);
                rot = Lept.pixRotate(pix, (float)(a * Math.PI / 180), 1, 1, w, h);
            }
            int rc = Lept.pixWrite(imagePath, rot, Lept.Format(Path.GetExtension(imagePath).TrimStart('.')));
            Lept.pixDestroy(ref rot);
            Lept.pixDestroy(ref pix);
            if (rc != 0) throw new IOException("Cannot write " + imagePath);
        }

        public void SetFieldsIDToErase(ref SEraseFields psEraseFields)
        {
            mErase = psEraseFields;
        }
    }
}
