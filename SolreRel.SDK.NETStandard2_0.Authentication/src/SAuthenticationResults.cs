/*
 * Holds one authentication check's outcome as a plain value type: a title, a parameter string and
 * an EAuthRes value, with no behavior of its own.
 */
using System.Diagnostics.CodeAnalysis;

namespace SolreRel.SDK.NETStandard2_0.Authentication
{
    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1300:ElementMustBeginWithUpperCaseLetter", Justification = "Reviewed."), SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1129:DoNotUseDefaultValueTypeConstructor", Justification = "Reviewed.")]
    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1313:ParameterNamesMustBeginWithLowerCaseLetter", Justification = "Reviewed.")]
    public struct SAuthenticationResults
    {
        public string Title;

        public string Parameters;

        /// <summary>
        /// A default-initialized struct reads as Pass, because Pass is the enum's zero value.
        /// </summary>
        public EAuthRes Value;
    }
}
