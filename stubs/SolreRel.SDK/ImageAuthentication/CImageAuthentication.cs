// Stand-in for the inner SolreRel SDK's image authentication: ultraviolet found from the UV image's bright share (no vendor UV templates).
using System;
using System.Collections.Generic;
using System.Linq;
using SolreRel.SDK.Devices;
using SolreRel.SDK.OCR;

namespace SolreRel.SDK.ImageAuthentication
{
    public enum EDocumentImageSide { Front = 0, Back = 1 }

    public enum EUltravioletDetectionKind { WholeDocument = 0, SpecificAreas = 1, NotPerformed = 2 }

    public struct SUltravioletStampRectangle
    {
        public Double Left, Top, Width, Height;
    }

    public struct SUltravioletStampDetectionResult
    {
        public bool IsUltravioletFound, IsSuccessful;
        public Single Confidence;
        public SUltravioletStampRectangle Location;
        public Byte[] StampImageBytes;
    }

    public struct SUltravioletDocumentDetectionResult
    {
        public bool IsUltravioletFound, IsSuccessful;
        public Single Confidence;
        public EUltravioletDetectionKind TestKind;
        public List<SUltravioletStampDetectionResult> StampDetectionResults;
    }

    public class CImageAuthentication
    {
        /// <summary>A pixel this bright under UV light glows.</summary>
        const int Bright = 160;
        /// <summary>The glowing share from which ultraviolet features count as found.</summary>
        const float FoundShare = 0.005f;

        readonly CDevices mDevices;

        public CImageAuthentication(CDevices pDevices)
        {
            mDevices = pDevices;
        }

        /// <summary>Without a UV image the test is not performed. Stamps need the vendor's templates,
        /// so the list of stamps stays empty.</summary>
        public SUltravioletDocumentDetectionResult DetectUltraviolet(string TemplateName, EDocumentImageSide eDocumentSide, ref Byte[] UVImage, string strTemplatePath)
        {
            var r = new SUltravioletDocumentDetectionResult { TestKind = EUltravioletDetectionKind.NotPerformed, StampDetectionResults = new List<SUltravioletStampDetectionResult>() };
            if (UVImage == null || UVImage.Length == 0) return r;
            IntPtr pix;
            try { pix = Lept.Read(UVImage); }
            catch (System.IO.InvalidDataException) { return r; }
            byte[] lum = Lept.Gray(pix, out _, out _);
            Lept.pixDestroy(ref pix);
            float share = lum.Count(v => v >= Bright) / (float)lum.Length;
            r.TestKind = EUltravioletDetectionKind.WholeDocument;
            r.IsSuccessful = true;
            r.Confidence = share;
            r.IsUltravioletFound = share >= FoundShare;
            return r;
        }
    }
}
