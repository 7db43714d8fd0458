namespace SolreRel.SDK.NETStandard2_0.ImageAuthentication
{
    /// <summary>
    /// Enumerations which is used to set the sides of the document image
    /// </summary>
    public enum EDocumentImageSide
    {
        /// <summary>
        /// Document file side is front.
        /// </summary>
        Front = 0,

        /// <summary>
        /// Document file side is back.
        /// </summary>
        Back = 1,
    }
}
