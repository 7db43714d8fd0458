/*
 * Declares the image file formats and resolutions as enums; each resolution member's value equals
 * its dots-per-inch number.
 */
using SolreRel.SDK.Activation;
using SolreRel.SDK.Devices;
namespace SolreRel.SDK.NETStandard2_0.Devices
{
    #region == Enums / Structs ==

    public enum EImageType
    {
        IMAGE_TYPE_BMP = 0,
        IMAGE_TYPE_JPG = 1,
        IMAGE_TYPE_PNG = 2
    }

    public enum EImageDPI
    {
        IMAGE_300_DPI = 300,
        IMAGE_600_DPI = 600
    }
    #endregion
}
