using System;

namespace SolreRel.SDK.NETStandard2_0.ImageAuthentication
{
    /// <summary>
    /// Detection results of the ultraviolet stamp
    /// </summary>
    public struct SUltravioletStampDetectionResult
    {
        /// <summary>
        /// Gets if the ultraviolet stamp is found in document
        /// </summary>
        public bool IsUltravioletFound;

        /// <summary>
        /// Gets if the the test is successful
        /// </summary>
        public bool IsSuccessful;

        /// <summary>
        /// Gets the confidence value
        /// </summary>
        public Single Confidence;

        /// <summary>
        /// Gets the location of the uv stamp
        /// </summary>
        public SUltravioletStampRectangle Location;

        /// <summary>
        /// Gets the stamp image byte array
        /// </summary>
        public Byte[] StampImageBytes;
    }
}
