using System;
using System.Collections.Generic;
using SolreRel.SDK.NETStandard2_0.Devices;

namespace SolreRel.SDK.NETStandard2_0.ImageAuthentication
{
    /// <summary>
    /// Used to apply tests to images for checking if they are original
    /// </summary>
    public class NS20_CImageAuthentication
    {
        #region Declarations

        public SolreRel.SDK.ImageAuthentication.CImageAuthentication mN48_ImageAuthentication;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates class that will be used to execute tests to images
        /// </summary>
        /// <param name="pDevices">Object that has instances of scanner devices which is used to reach images while executing tests</param>
        public NS20_CImageAuthentication(SolreRel.SDK.NETStandard2_0.Devices.NS20_CDevices pDevices)
        {
            // The inner devices object is passed straight through, so pDevices must already hold
            // its inner instance.
            mN48_ImageAuthentication = new SolreRel.SDK.ImageAuthentication.CImageAuthentication(pDevices.mN48_Devices);
        }

        #endregion

        #region Test Operations

        /// <summary>
        /// Applies ultraviolet test to the scanned image
        /// </summary>
        /// <param name="TemplateName">Template name which is used to scan</param>
        /// <param name="eDocumentSide">Document side which is used to search ultraviolet</param>
        /// <param name="FrontUVImage">Gets the ultraviolet image as byte array</param>
        /// <returns>Returns the results for ultraviolet test</returns>
        public SUltravioletDocumentDetectionResult DetectUltraviolet(string TemplateName, EDocumentImageSide eDocumentSide, ref Byte[] FrontUVImage)
        {
            SUltravioletDocumentDetectionResult result = new SUltravioletDocumentDetectionResult();

            // This instance is overwritten by the call result below, so only its type matters
            // here.
            SolreRel.SDK.ImageAuthentication.SUltravioletDocumentDetectionResult innerResult = new SolreRel.SDK.ImageAuthentication.SUltravioletDocumentDetectionResult();

            // The inner call is made with an empty string as its last argument, and FrontUVImage
            // is passed by ref, so the caller's array may be replaced by the one the inner call
            // sets.
            innerResult = this.mN48_ImageAuthentication.DetectUltraviolet(TemplateName, (SolreRel.SDK.ImageAuthentication.EDocumentImageSide)eDocumentSide, ref FrontUVImage, "");

            result.IsSuccessful = innerResult.IsSuccessful;
            result.Confidence = innerResult.Confidence;
            result.IsUltravioletFound = innerResult.IsUltravioletFound;
            result.TestKind = (EUltravioletDetectionKind)innerResult.TestKind;

            // A null stamp list from the inner result stays null here rather than becoming an
            // empty list, so callers must check for null; an empty inner list gives an empty list.
            if (innerResult.StampDetectionResults != null)
            {
                result.StampDetectionResults = new List<SUltravioletStampDetectionResult>();
                SUltravioletStampDetectionResult stamp;
                foreach (SolreRel.SDK.ImageAuthentication.SUltravioletStampDetectionResult innerStamp in innerResult.StampDetectionResults)
                {
                    stamp = new SUltravioletStampDetectionResult();
                    stamp.Confidence = innerStamp.Confidence;
                    stamp.IsSuccessful = innerStamp.IsSuccessful;
                    stamp.IsUltravioletFound = innerStamp.IsUltravioletFound;
                    // Each rectangle field is copied one by one because the wrapper and inner
                    // rectangle are distinct struct types.
                    stamp.Location = new SUltravioletStampRectangle();
                    stamp.Location.Left = innerStamp.Location.Left;
                    stamp.Location.Top = innerStamp.Location.Top;
                    stamp.Location.Width = innerStamp.Location.Width;
                    stamp.Location.Height = innerStamp.Location.Height;
                    // The stamp image array is assigned, not copied, so this result and the inner
                    // result refer to the same bytes.
                    stamp.StampImageBytes = innerStamp.StampImageBytes;
                    result.StampDetectionResults.Add(stamp);
                }
            }
            return result;
        }
        #endregion
    }
}
