using System.Runtime.InteropServices;

namespace Calrefen.Scan
{
    /// <summary>
    /// Geometry calibration of a device as the native side holds it: the lens distortion model.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct GeoCalibData
    {
        public DistortionParameters Distortion;
    }
}
