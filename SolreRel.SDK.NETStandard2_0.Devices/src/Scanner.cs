/*
 * Declares the shared enums and plain data structs for scanning: device and state codes, a request
 * with six side-and-light flags, results with a return value and six image byte arrays, buzzer and
 * LED settings, and magnetic stripe strings. All the structs are mutable value types with public
 * fields, so assigning one or passing it to a method copies it, and later field changes on one
 * copy do not reach the other.
 */
using System;
using SolreRel.SDK.Activation;
using SolreRel.SDK.Devices;

namespace SolreRel.SDK.NETStandard2_0.Devices {
    #region == Enums / Structs ==
    public enum ELogType {
        LOG_INFO = 0,
        LOG_ERROR = 1,
    }
    /// <summary>
    /// A default struct field of this type is EReady (0), not ENull, because ENull is -100.
    /// </summary>
    public enum EReservedValue {
        ENull = -100,
        EReady = 0,
    }
    /// <summary>
    /// The default value of this enum is SS_READY, since it is the member set to 0.
    /// </summary>
    public enum EScanState {
        SS_READY = 0,
        SS_START = 1,
        SS_SCANED = 2,
        SS_CANCEL = 3,
        SS_TIMEOUT = 4,
        SS_ERROR = 5,
        SS_SCANEDEX = 6,
        SS_FINISH = 7,
        SS_EMPTY = 8,
        SS_EJECT = 9
    }
    /// <summary>
    /// The default value is AutoDetect (0), not None (-1); Twain is set to 50, apart from the run
    /// from 1 to 7.
    /// </summary>
    public enum EScanDevice {
        None = -1,
        AutoDetect = 0,
        IDSnap850DX = 1,
        IDSnap950DX = 2,
        IDSnap2000 = 3,
        Thales = 4,
        CalrefenIcon = 5,
        CalrefenPenta = 6,
        ESeekM500 = 7,
        Twain = 50
    }
    public struct SCalrefenIconFeedback {
        public int BuzzerHighTime;
        public int BuzzerLowTime;
        public int BuzzerDuration;
        public int BuzzerFrequency;
        public ECalrefenIconLedUsage LedUsage;
        public ECalrefenIconLedColor LedColor;
        public int LedDuration;
    }
    public struct SCalrefenPentaLedSettings {
        public bool Enabled;
        public ECalrefenPentaLedColor Color;
        public ECalrefenPentaLedUsage Usage;
        public int Duration;
        public int HighTime;
        public int LowTime;
    }
    public struct SCalrefenPentaBuzzerSettings {
        /// <summary>
        /// Volume is a byte, so it holds only 0 to 255.
        /// </summary>
        public byte Volume;
        public int Duration;
        public int HighTime;
        public int LowTime;
    }
    /// <summary>
    /// Until they are set, the flags are false, ImageFormat is null and reserved is EReady.
    /// </summary>
    public struct SScanRequest {
        public Boolean FrontVisible;
        public Boolean FrontIR;
        public Boolean FrontUV;
        public Boolean BackVisible;
        public Boolean BackIR;
        public Boolean BackUV;
        public String ImageFormat;
        public Boolean KeepNonCropImages;
        public EReservedValue reserved;
    }
    /// <summary>
    /// In a default instance every image array is null and ReturnValue is 0.
    /// </summary>
    public struct SScanResults {
        public int ReturnValue;
        public byte[] FrontImage;
        public byte[] FrontIRImage;
        public byte[] FrontUVImage;
        public byte[] BackImage;
        public byte[] BackIRImage;
        public byte[] BackUVImage;
        public EReservedValue reserved;
    }
    public struct SMagneticStripeData {
        public String RAW_Data;
        public String Track1;
        public String Track2;
        public String Track3;
    }
    #endregion
}
