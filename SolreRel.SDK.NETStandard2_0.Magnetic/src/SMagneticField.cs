/*
 * One decoded stripe field, held as a title and its text value.
 */
namespace SolreRel.SDK.NETStandard2_0.Magnetic
{
    public struct SMagneticField
    {
        public string Title;
        public string Value;
    }
}
