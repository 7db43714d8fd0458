using System;
using System.Collections.Generic;

namespace SolreRel.SDK.NETStandard2_0.ImageAuthentication
{
    /// <summary>
    ///  Test results of the ultraviolet of the document
    /// </summary>
    public struct SUltravioletDocumentDetectionResult
    {
        /// <summary>
        /// Gets if ultraviolet is found in document
        /// </summary>
        public bool IsUltravioletFound;

        /// <summary>
        /// Gets if the test is successful
        /// </summary>
        public bool IsSuccessful;

        /// <summary>
        /// Gets the confidence value
        /// </summary>
        public Single Confidence;

        /// <summary>
        /// Gets the test kind
        /// </summary>
        public EUltravioletDetectionKind TestKind;

        /// <summary>
        /// Gets the result of stamps
        /// </summary>
        public System.Collections.Generic.List<SUltravioletStampDetectionResult> StampDetectionResults;
    }
}
