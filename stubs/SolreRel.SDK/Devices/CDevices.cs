// Stand-in for the inner SolreRel SDK's CDevices: a scanner read from $STUB_DEVICES/solrerel/ (devices.txt, document/).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SolreRel.SDK.Activation;
using SolreRel.SDK.OCR;

namespace SolreRel.SDK.Devices
{
    /// <summary>
    /// devices.txt holds one plugged-in device a line, "kind|name|firmware|serial|options" (options:
    /// "duplex", "lights" for a Twain scanner); document/ holds the document on the glass: front.png,
    /// front_ir.png, front_uv.png, back*.png (300 DPI) and tracks.txt (one stripe track a line).
    /// What the program sends is kept in Sent for the run. The licence flags come from activation,
    /// which the licence-server stand-in always refuses.
    /// </summary>
    public class CDevices
    {
        private const int Success = 0, DeviceConnectionFail = -1, DeviceFeatureNotSupported = -2, NoDocument = -3;

        public event EventHandler IDSnap950DXAcquireCompleted, IDSnap950DXDeviceChange, TwainAcquireCompleted,
            CalrefenIconDeviceThreadExceptions, CalrefenIconHandleDocument, CalrefenIconHandleMrz, CalrefenIconHandleSnapshot,
            CalrefenIconHandleSnapshotCompleted, CalrefenIconHandleStateChanged, CalrefenPentaOnDocPresented,
            CalrefenPentaOnDocRemoved, CalrefenPentaOnEventBarcode, CalrefenPentaOnEventMagStripe, CalrefenPentaOnEventOcr,
            CalrefenPentaOnEventTouchDown, CalrefenPentaOnEventTouchUp, CalrefenPentaUpdatePlugState, ESeekM500_OnNewEvent,
            CalrefenPenta4xBarcodeEvent, CalrefenPenta4xConnectionChanged, CalrefenPenta4xDocumentStatusChanged,
            CalrefenPenta4xImageAvailableEvent, CalrefenPenta4xImageRequestDoneEvent, CalrefenPenta4xMsrEvent, CalrefenPenta4xOcrEvent;

        internal readonly Dictionary<string, object> Sent = new Dictionary<string, object>();
        private readonly CActivation mActivation = new CActivation(false);
        private string[] mDevice;
        private EScanDevice mKind = EScanDevice.None;
        private EImageDPI mDpi = EImageDPI.IMAGE_300_DPI;
        private EImageType mType = EImageType.IMAGE_TYPE_PNG;
        private EDX_SCAN_SIDE mSide = EDX_SCAN_SIDE.DX_SCAN_SIDE_FRONT;
        private bool mUseCrop = true, mUseLog;
        private SScanResults mResults;

        public CDevices(IntPtr hwnd) { }

        private static string Folder
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("STUB_DEVICES");
                return string.IsNullOrEmpty(root) ? null : Path.Combine(root, "solrerel");
            }
        }

        private static string DocumentFolder => Folder == null ? null : Path.Combine(Folder, "document");

        private static bool HasDocument => DocumentFolder != null && Directory.Exists(DocumentFolder);

        /// <summary>The plugged-in devices, each split into kind, name, firmware, serial and options.</summary>
        private static List<string[]> Plugged()
        {
            string file = Folder == null ? null : Path.Combine(Folder, "devices.txt");
            if (file == null || !File.Exists(file)) return new List<string[]>();
            return File.ReadAllLines(file).Where(l => l.Trim().Length > 0 && !l.StartsWith("#"))
                .Select(l => (l + "||||").Split('|').Select(s => s.Trim()).ToArray())
                .Where(d => Enum.TryParse(d[0], out EScanDevice k) && k > EScanDevice.AutoDetect).ToList();
        }

        public int ConnectDevice(EScanDevice eScanDevice)
        {
            if (mDevice != null) DisconnectDevice();
            mDevice = Plugged().FirstOrDefault(d => eScanDevice == EScanDevice.AutoDetect || d[0] == eScanDevice.ToString());
            if (mDevice == null) return DeviceConnectionFail;
            mKind = (EScanDevice)Enum.Parse(typeof(EScanDevice), mDevice[0]);
            RaisePlugEvents();
            return Success;
        }

        public void DisconnectDevice()
        {
            if (mDevice == null) return;
            RaisePlugEvents();
            mDevice = null;
            mKind = EScanDevice.None;
        }

        /// <summary>Connected, and still plugged in.</summary>
        public bool GetIsDeviceConnected() => mDevice != null && Plugged().Any(d => d[0] == mDevice[0]);

        public string GetDeviceName() => mDevice?[1];

        public string GetFirmwareVersion() => mDevice?[2];

        public string GetSerialNumber() => mDevice?[3];

        public int Calibrate() => Record("Calibrate", true);

        public int PlaySound(int delay) => Record("PlaySound", delay);

        public int RebootDevice() => Record("RebootDevice", true);

        /// <summary>status is 1 when a document lies on the glass, else 0.</summary>
        public int IsCardReady(ref int status)
        {
            status = mDevice != null && HasDocument ? 1 : 0;
            return mDevice == null ? DeviceConnectionFail : Success;
        }

        public bool GetIsLicenseActive() => mActivation.IsValid();
        public bool GetIsAcuFaceAllowed() => mActivation.IsValid();
        public bool GetIsAuthenticationAllowed() => mActivation.IsValid();
        public bool GetIsBarcodeAllowed() => mActivation.IsValid();
        public bool GetIsDataExportAllowed() => mActivation.IsValid();
        public bool GetIsDeviceUsageAllowed() => mActivation.IsValid();
        public bool GetIsIDSnapDevicesOnly() => mActivation.IsValid();
        public bool GetIsImageAuthenticationAllowed() => mActivation.IsValid();
        public bool GetIsMagneticAllowed() => mActivation.IsValid();
        public bool GetIsMRZOnlyAllowed() => mActivation.IsValid();
        public bool GetIsOCRAllowed() => mActivation.IsValid();
        public bool GetIsProcessFileAllowed() => mActivation.IsValid();
        public bool GetIsRunOnServerAllowed() => mActivation.IsValid();
        public bool GetIsTwainAllowed() => mActivation.IsValid();
        public bool GetIsWebCamAPIAllowed() => mActivation.IsValid();
        public bool GetIsValridexDeviceAdapterAllowed() => mActivation.IsValid();

        public void SetImageDPI(EImageDPI imageDPI) { mDpi = imageDPI; }

        public void SetImageType(EImageType imageType) { mType = imageType; }

        public void SetDuplexScanSide(EDX_SCAN_SIDE scanSide) { mSide = scanSide; }

        public void SetUseCrop(bool bUseCrop) { mUseCrop = bUseCrop; }

        /// <summary>
        /// Writes the IR, white and UV images of the side(s) set by SetDuplexScanSide (an empty name
        /// skips that light); in duplex the back goes to NAME_back.EXT, and bKeepNonCropImages also
        /// writes the uncropped images to NAME_noncrop.EXT.
        /// </summary>
        public int ScanCard(string irFileName, string whFileName, string uvFileName, bool bKeepNonCropImages)
        {
            int status = mDevice == null ? DeviceConnectionFail : HasDocument ? Success : NoDocument;
            mResults = new SScanResults { ReturnValue = status };
            if (status != Success) return status;
            string fmt = mType.ToString().Substring(11).ToLowerInvariant();
            var names = new[] { whFileName, irFileName, uvFileName };
            foreach (string side in new[] { "front", "back" })
            {
                if (((int)mSide & (side == "front" ? 1 : 2)) == 0) continue;
                for (int l = 0; l < 3; l++)
                {
                    if (string.IsNullOrEmpty(names[l])) continue;
                    string name = mSide == EDX_SCAN_SIDE.DX_SCAN_SIDE_DUP && side == "back" ? Suffix(names[l], "_back") : names[l];
                    byte[] img = Image(side, l, fmt, mUseCrop);
                    if (img == null) continue;
                    File.WriteAllBytes(name, img);
                    if (bKeepNonCropImages) File.WriteAllBytes(Suffix(name, "_noncrop"), Image(side, l, fmt, false));
                    Keep(ref mResults, side, l, img);
                }
            }
            RaiseScanEvents();
            return status;
        }

        /// <summary>
        /// Returns the requested sides and lights in the request's format ("bmp", "png", "jpg"; empty:
        /// the image type set), uncropped when KeepNonCropImages is set.
        /// </summary>
        public int ScanCardEx(ref SScanRequest sScanRequest, ref SScanResults sScanResults)
        {
            int status = mDevice == null ? DeviceConnectionFail : HasDocument ? Success : NoDocument;
            mResults = new SScanResults { ReturnValue = status, reserved = sScanRequest.reserved };
            if (status == Success)
            {
                string fmt = string.IsNullOrEmpty(sScanRequest.ImageFormat) ? mType.ToString().Substring(11) : sScanRequest.ImageFormat;
                fmt = fmt.TrimStart('.').ToLowerInvariant();
                bool crop = mUseCrop && !sScanRequest.KeepNonCropImages;
                var want = new[] { sScanRequest.FrontVisible, sScanRequest.FrontIR, sScanRequest.FrontUV,
                    sScanRequest.BackVisible, sScanRequest.BackIR, sScanRequest.BackUV };
                for (int i = 0; i < 6; i++)
                    if (want[i]) Keep(ref mResults, i < 3 ? "front" : "back", i % 3, Image(i < 3 ? "front" : "back", i % 3, fmt, crop));
                RaiseScanEvents();
            }
            sScanResults = mResults;
            return status;
        }

        public SScanResults GetScanResults() => mResults;

        /// <summary>The document's stripe: tracks.txt, one track a line; RAW_Data is the tracks run together.</summary>
        public SMagneticStripeData GetMagneticStripeData()
        {
            var data = new SMagneticStripeData();
            string file = DocumentFolder == null ? null : Path.Combine(DocumentFolder, "tracks.txt");
            if (mDevice == null || !File.Exists(file)) return data;
            var t = File.ReadAllLines(file).Concat(new[] { "", "", "" }).ToArray();
            data.Track1 = t[0]; data.Track2 = t[1]; data.Track3 = t[2];
            data.RAW_Data = t[0] + t[1] + t[2];
            if (mKind == EScanDevice.CalrefenPenta) Raise(CalrefenPentaOnEventMagStripe, CalrefenPenta4xMsrEvent);
            return data;
        }

        public SMagneticStripeData IDSnap950DX_GetMagneticStripeData() =>
            mKind == EScanDevice.IDSnap950DX ? GetMagneticStripeData() : new SMagneticStripeData();

        public int IDSnap950DX_UpdateFirmware(string strFWPath) =>
            mKind != EScanDevice.IDSnap950DX ? DeviceFeatureNotSupported : File.Exists(strFWPath) ? Record("IDSnap950DX_UpdateFirmware", strFWPath) : DeviceConnectionFail;

        public EIDSnap850DX_RetVal IDSnap850DX_FWUpgrade(char[] fwPath)
        {
            if (mKind != EScanDevice.IDSnap850DX) return EIDSnap850DX_RetVal.IDSnap850DX_RetErr_NODEVICE;
            if (!File.Exists(new string(fwPath))) return EIDSnap850DX_RetVal.IDSnap850DX_RetErr_READPIC;
            Sent["IDSnap850DX_FWUpgrade"] = new string(fwPath);
            return EIDSnap850DX_RetVal.IDSnap850DX_Ret_OK;
        }

        public EIDSnap850DX_RetVal IDSnap850DX_SetCardScanStatus(EIDSnap850DX_MOVE_CARD_AFTER_SCAN iType) =>
            Record("IDSnap850DX_SetCardScanStatus", iType, EScanDevice.IDSnap850DX) == Success
                ? EIDSnap850DX_RetVal.IDSnap850DX_Ret_OK : EIDSnap850DX_RetVal.IDSnap850DX_RetErr_NODEVICE;

        public int IDSnap2000_SetLed(EIDSnap2000LedLight nLed) => Record("IDSnap2000_SetLed", nLed, EScanDevice.IDSnap2000);

        public int IDSnap2000_SetSensorLight(EIDSnap2000CameraSensorLight nCameraSensorLight) =>
            Record("IDSnap2000_SetSensorLight", nCameraSensorLight, EScanDevice.IDSnap2000);

        public void IDSnap2000_SetUseDeviceCrop(bool bVal) { Record("IDSnap2000_SetUseDeviceCrop", bVal, EScanDevice.IDSnap2000); }

        public void CalrefenIcon_RunDeviceFeedback(SCalrefenIconFeedback fb) { Record("CalrefenIcon_RunDeviceFeedback", fb, EScanDevice.CalrefenIcon); }

        public void CalrefenPenta_SetAndRunDeviceBuzzer(SCalrefenPentaBuzzerSettings settings) { Record("CalrefenPenta_Buzzer", settings, EScanDevice.CalrefenPenta); }

        public SCalrefenPentaBuzzerSettings CalrefenPenta_GetDeviceBuzzerSettings() => Read<SCalrefenPentaBuzzerSettings>("CalrefenPenta_Buzzer");

        /// <summary>The active and the idle LED settings are kept apart.</summary>
        public void CalrefenPenta_SetAndRunDeviceLed(bool active, SCalrefenPentaLedSettings settings) { Record("CalrefenPenta_Led" + active, settings, EScanDevice.CalrefenPenta); }

        public SCalrefenPentaLedSettings CalrefenPenta_GetDeviceLedSettings(bool active) => Read<SCalrefenPentaLedSettings>("CalrefenPenta_Led" + active);

        public void CalrefenPenta_SetAndRunDeviceExternalLed(ECalrefenPentaLedColor lColor) { Record("CalrefenPenta_ExternalLed", lColor, EScanDevice.CalrefenPenta); }

        public void ESeekM500_SetAutoScan(bool bAutoScan) { Record("ESeekM500_SetAutoScan", bAutoScan, EScanDevice.ESeekM500); }

        public void SetTwainScanShowUI(bool bVal) { Sent["SetTwainScanShowUI"] = bVal; }

        public void Twain_SetPreferredScanner(string strVal) { Sent["Twain_SetPreferredScanner"] = strVal; }

        public bool Twain_IsSupportDuplex() => mKind == EScanDevice.Twain && mDevice[4].Contains("duplex");

        public bool Twain_IsSupportLightSources() => mKind == EScanDevice.Twain && mDevice[4].Contains("lights");

        public void SetUseLog(bool bUseLog) { mUseLog = bUseLog; }

        /// <summary>While the log is on, appends a line to SolreRel.SDK.log in the temporary folder.</summary>
        public void WriteToLog(string strText, ELogType ELogType)
        {
            if (mUseLog)
                File.AppendAllText(Path.Combine(Path.GetTempPath(), "SolreRel.SDK.log"),
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + ELogType + " " + strText + Environment.NewLine);
        }

        /// <summary>Keeps a setting sent to the connected device (of the given kind, when one is named).</summary>
        private int Record(string what, object value, EScanDevice kind = EScanDevice.AutoDetect)
        {
            if (mDevice == null) return kind == EScanDevice.AutoDetect ? DeviceConnectionFail : DeviceFeatureNotSupported;
            if (kind != EScanDevice.AutoDetect && kind != mKind) return DeviceFeatureNotSupported;
            Sent[what] = value;
            return Success;
        }

        private T Read<T>(string what) where T : struct => Sent.TryGetValue(what, out object v) ? (T)v : default(T);

        /// <summary>One image of the document (light 0 white, 1 IR, 2 UV), cropped and scaled, in the format asked (JPEG stays PNG).</summary>
        private byte[] Image(string side, int light, string fmt, bool crop)
        {
            string file = Path.Combine(DocumentFolder, side + new[] { "", "_ir", "_uv" }[light] + ".png");
            if (!File.Exists(file)) return null;
            IntPtr pix = Lept.Read(file), img = Lept.pixConvertTo32(pix);
            Lept.pixDestroy(ref pix);
            if (crop)
            {
                pix = Lept.Crop(img);
                Lept.pixDestroy(ref img);
                img = pix;
            }
            int factor = (int)mDpi / 300;
            if (factor > 1)
            {
                pix = Lept.pixScaleBySampling(img, factor, factor);
                Lept.pixDestroy(ref img);
                img = pix;
            }
            Lept.pixSetSpp(img, 3);
            try { return Lept.Encode(img, fmt == "bmp" ? "bmp" : "png"); }
            finally { Lept.pixDestroy(ref img); }
        }

        private static void Keep(ref SScanResults r, string side, int light, byte[] img)
        {
            switch (side + light)
            {
                case "front0": r.FrontImage = img; break;
                case "front1": r.FrontIRImage = img; break;
                case "front2": r.FrontUVImage = img; break;
                case "back0": r.BackImage = img; break;
                case "back1": r.BackIRImage = img; break;
                default: r.BackUVImage = img; break;
            }
        }

        private static string Suffix(string path, string s) =>
            Path.Combine(Path.GetDirectoryName(Path.GetFullPath(path)), Path.GetFileNameWithoutExtension(path) + s + Path.GetExtension(path));

        private void RaisePlugEvents()
        {
            if (mKind == EScanDevice.IDSnap950DX) Raise(IDSnap950DXDeviceChange);
            else if (mKind == EScanDevice.CalrefenIcon) Raise(CalrefenIconHandleStateChanged);
            else if (mKind == EScanDevice.CalrefenPenta) Raise(CalrefenPentaUpdatePlugState, CalrefenPenta4xConnectionChanged);
            else if (mKind == EScanDevice.ESeekM500) Raise(ESeekM500_OnNewEvent);
        }

        private void RaiseScanEvents()
        {
            if (mKind == EScanDevice.IDSnap950DX) Raise(IDSnap950DXAcquireCompleted);
            else if (mKind == EScanDevice.Twain) Raise(TwainAcquireCompleted);
            else if (mKind == EScanDevice.CalrefenIcon) Raise(CalrefenIconHandleDocument, CalrefenIconHandleSnapshot, CalrefenIconHandleSnapshotCompleted);
            else if (mKind == EScanDevice.CalrefenPenta)
                Raise(CalrefenPentaOnDocPresented, CalrefenPenta4xDocumentStatusChanged, CalrefenPenta4xImageAvailableEvent, CalrefenPenta4xImageRequestDoneEvent);
            else if (mKind == EScanDevice.ESeekM500) Raise(ESeekM500_OnNewEvent);
        }

        private void Raise(params EventHandler[] handlers)
        {
            foreach (var h in handlers) h?.Invoke(this, EventArgs.Empty);
        }
    }
}
