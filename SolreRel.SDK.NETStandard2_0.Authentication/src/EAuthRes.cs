namespace SolreRel.SDK.NETStandard2_0.Authentication
{
    /// <summary>
    /// Defines the possible options for authentication results.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCop.CSharp.NamingRules", "SA1300:ElementMustBeginWithUpperCaseLetter", Justification = "Reviewed.")]
    public enum EAuthRes
    {
        /// <summary>
        /// Indicates a successful authentication check.
        /// </summary>
        Pass = 0,
        
        /// <summary>
        /// Indicates a failed authentication check.
        /// </summary>
        Fail = -1,

        /// <summary>
        /// Indicates an check that requires attention.
        /// </summary>
        Attention = -2,

        /// <summary>
        /// Indicates a check with unknow result.
        /// </summary>
        Unknown = -3,
    }
}
