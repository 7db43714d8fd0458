namespace SolreRel.SDK.NETStandard2_0.ImageAuthentication
{
    /// <summary>
    /// Enumerations which is used to set the kind of the ultraviolet detection
    /// </summary>
    public enum EUltravioletDetectionKind
    {
        /// <summary>
        /// Ultraviolet detection is on the whole document
        /// </summary>
        WholeDocument = 0,

        /// <summary>
        /// Ultraviolet detecion is on the specific area of document
        /// </summary>
        SpecificAreas = 1,

        /// <summary>
        /// Ultraviolet detection is not performed
        /// </summary>
        NotPerformed = 2
    }
}
