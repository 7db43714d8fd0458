/*
 * Declares enums for scan mode, scan resolution, shutter side and shutter setting; the resolution
 * members carry their dots-per-inch number as their value, so a cast to int yields 150, 300 or
 * 600.
 */
using SolreRel.SDK.Activation;
using SolreRel.SDK.Devices;
namespace SolreRel.SDK.NETStandard2_0.Devices
{
    #region == Enums / Structs ==
    public enum EIDSnap850DX_SCAN_MODE
    {
        IDSnap850DX_SCAN_MODE_COLOR = 0,
        IDSnap850DX_SCAN_MODE_GRAY_R = 1,
        IDSnap850DX_SCAN_MODE_GRAY_G = 2,
        IDSnap850DX_SCAN_MODE_GRAY_B = 3,
        IDSnap850DX_SCAN_MODE_GRAY_IR = 4
    }

    public enum EIDSnap850DX_SCAN_DPI
    {
        IDSnap850DX_SCAN_DPI_150 = 150,
        IDSnap850DX_SCAN_DPI_300 = 300,
        IDSnap850DX_SCAN_DPI_600 = 600
    }

    public enum EIDSnap850DX_SHUTTER_TYPE
    {
        IDSnap850DX_SHUTTER_FRONT = 0,
        IDSnap850DX_SHUTTER_BACK = 1
    }

    /// <summary>
    /// Enabling is 0 and disabling is 1, so a default or zero value of this enum means enabled.
    /// </summary>
    public enum EIDSnap850DX_SHUTTER_CAP
    {
        IDSnap850DX_SHUTTER_ENABLE = 0,
        IDSnap850DX_SHUTTER_DISABLE = 1
    }
    #endregion
}
