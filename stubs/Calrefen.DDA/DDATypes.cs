// Stand-in for the outside library Calrefen.DDA: the types its callers use (see README).
using System;
using System.IO;

namespace Calrefen.DDA
{
    /// <summary>Both spellings name the same two modes.</summary>
    public enum DDARfidOperatingMode
    {
        Driver = 0,
        DDA_RFID_OP_MODE_DEFAULT = 0,
        Maintenance = 1,
        DDA_RFID_OP_MODE_MAINTENANCE = 1
    }

    [Flags]
    public enum DDADeviceDataFlag
    {
        DDA_DEVICEDATA_FLAG_FIX_SPECIAL_BCR_FIRMWARE = 1
    }

    public enum DDABuzzerVolume
    {
        Off,
        Low,
        Medium,
        Loud
    }

    /// <summary>What one UpdateDeviceData call writes; parts left null are not written.</summary>
    public class DDADeviceData
    {
        public byte[] Firmware { get; set; }
        public Stream FirmwareStream { get; set; }
        public byte[] Bootloader { get; set; }
        public byte[] FirmwareBcr { get; set; }
        public byte[] Configuration { get; set; }
        /// <summary>Configuration of the device's RFID reader (XML text).</summary>
        public byte[] RfidConfiguration { get; set; }
        public DDADeviceDataFlag Flags { get; set; }
        public bool Reboot { get; set; }
    }

    /// <summary>Progress of UpdateDeviceData in percent.</summary>
    public delegate void DDAProgressCallback(int progress);

    public class DDAException : Exception
    {
        public DDAException(string message) : base(message)
        {
        }
    }
}
