// Stand-in for the inner SolreRel SDK's device enums and structs (numbered as the adapter's copies).
namespace SolreRel.SDK.Devices
{
    public enum ELogType { LOG_INFO = 0, LOG_ERROR = 1 }

    public enum EReservedValue { ENull = -100, EReady = 0 }

    public enum EScanDevice
    {
        None = -1, AutoDetect = 0, IDSnap850DX = 1, IDSnap950DX = 2, IDSnap2000 = 3, Thales = 4,
        CalrefenIcon = 5, CalrefenPenta = 6, ESeekM500 = 7, Twain = 50
    }

    public enum EImageType { IMAGE_TYPE_BMP = 0, IMAGE_TYPE_JPG = 1, IMAGE_TYPE_PNG = 2 }

    public enum EImageDPI { IMAGE_300_DPI = 300, IMAGE_600_DPI = 600 }

    public enum EDX_SCAN_SIDE { DX_SCAN_SIDE_FRONT = 0x01, DX_SCAN_SIDE_BACK = 0x02, DX_SCAN_SIDE_DUP = 0x03 }

    public enum EIDSnap850DX_MOVE_CARD_AFTER_SCAN { MoveToBack = 0, MoveToFront = 1, MoveToMiddle = 2 }

    public enum EIDSnap850DX_RetVal
    {
        IDSnap850DX_RetErr_READPIC = -41, IDSnap850DX_RetErr_NODEVICE = -37, IDSnap850DX_Ret_OK = 0
    }

    public enum EIDSnap2000CameraSensorLight { SENSOR_LIGHT_OFF = 0, SENSOR_LIGHT_IR = 1, SENSOR_LIGHT_WH = 2, SENSOR_LIGHT_UV = 3 }

    public enum EIDSnap2000LedLight { LED_LIGHT_ALL_OFF = 0, LED_LIGHT_GREEN_ON = 1, LED_LIGHT_RED_ON = 2, LED_LIGHT_ALL_ON = 3 }

    public enum ECalrefenIconLedColor { Black, Red, Green, Yellow, Blue, Purple, Turquoise, White }

    public enum ECalrefenIconLedUsage { Permanent = 0, Pulsed = 1 }

    public enum ECalrefenPentaLedColor : byte { Black, Red, Green, Yellow, Blue, Purple, Turquoise, White }

    public enum ECalrefenPentaLedUsage : byte { Permanent = 0x02, Flashing = 0x03 }

    public struct SScanRequest
    {
        public bool FrontVisible, FrontIR, FrontUV, BackVisible, BackIR, BackUV;
        public string ImageFormat;
        public bool KeepNonCropImages;
        public EReservedValue reserved;
    }

    public struct SScanResults
    {
        public int ReturnValue;
        public byte[] FrontImage, FrontIRImage, FrontUVImage, BackImage, BackIRImage, BackUVImage;
        public EReservedValue reserved;
    }

    public struct SMagneticStripeData
    {
        public string RAW_Data, Track1, Track2, Track3;
    }

    public struct SCalrefenIconFeedback
    {
        public int BuzzerHighTime, BuzzerLowTime, BuzzerDuration, BuzzerFrequency;
        public ECalrefenIconLedUsage LedUsage;
        public ECalrefenIconLedColor LedColor;
        public int LedDuration;
    }

    public struct SCalrefenPentaLedSettings
    {
        public bool Enabled;
        public ECalrefenPentaLedColor Color;
        public ECalrefenPentaLedUsage Usage;
        public int Duration, HighTime, LowTime;
    }

    public struct SCalrefenPentaBuzzerSettings
    {
        public byte Volume;
        public int Duration, HighTime, LowTime;
    }
}
