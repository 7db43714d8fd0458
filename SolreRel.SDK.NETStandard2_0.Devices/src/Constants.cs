/*
 * Holds the fixed name strings for each document and card reader model, plus two negative integer
 * result codes for a failed connection and an unsupported feature.
 */
namespace SolreRel.SDK.NETStandard2_0.Devices
{
    public class Constants
    {
        public const string DeviceName_IDSnap2000 = "IDSnap2000";
        public const string DeviceName_IDSnap850DX = "IDSnap850DX";
        public const string DeviceName_IDSnap950DX = "IDSnap950DX";
        public const string DeviceName_Thales_RTE8000 = "RTE8000";
        public const string DeviceName_Thales_KIOSK_READER = "KIOSK READER";
        public const string DeviceName_Thales_AT9000 = "AT9000";
        public const string DeviceName_Thales_KR2400 = "KR2400";
        public const string DeviceName_Thales_QS1000 = "QS1000";
        /// <summary>
        /// Names are exact strings, some with spaces. "AT9000" is a prefix of "AT9000 Mk2" and
        /// "AT9000 Mk2 HR", so only a full comparison tells these three apart.
        /// </summary>
        public const string DeviceName_Thales_AT9000_Mk2 = "AT9000 Mk2";
        public const string DeviceName_Thales_AT9000_Mk2_HR = "AT9000 Mk2 HR";
        public const string DeviceName_Thales_KR9000 = "KR9000";
        public const string DeviceName_Thales_AT10K = "AT10K";
        public const string DeviceName_Thales_AT10Ki = "AT10Ki";
        public const string DeviceName_Thales_AT10K_550 = "AT10K 550";
        public const string DeviceName_Thales_CR5400 = "CR5400";
        public const string DeviceName_Thales_QS2000 = "QS2000";
        public const string DeviceName_Calrefen_Icon = "CALREFEN Icon scanner";
        public const string DeviceName_Calrefen_Penta = "CALREFEN Penta scanner";
        public const string DeviceName_ESeek_M500 = "ESeek M500";

        /// <summary>
        /// Both codes are below zero, so neither can collide with a zero or positive result value.
        /// </summary>
        public const int DeviceConnectionFail = -1;
        public const int DeviceFeatureNotSupported = -2;
    }
}
