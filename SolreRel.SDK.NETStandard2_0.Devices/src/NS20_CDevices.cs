/*
 * Wraps one CDevices instance so that callers use only this namespace's enums and structs. Each
 * public method forwards to the matching CDevices call, casting enums by their underlying value
 * and copying struct fields across in one or both directions. The constructor builds the inner
 * object from a window handle and subscribes one private handler to each inner event. Each handler
 * raises the paired NS20_ event with the original EventArgs. Apart from the two public fields, no
 * state is kept here, so any rules about call order or device state are left to CDevices.
 */
using SolreRel.SDK.Activation;
using SolreRel.SDK.Devices;
using System;

namespace SolreRel.SDK.NETStandard2_0.Devices
{
    /// <summary>
    /// Thin adapter over CDevices that re-exposes its methods, copies structs between the two
    /// namespaces, and re-raises every device event with this wrapper as sender.
    /// </summary>
    public class NS20_CDevices
    {
        /// <summary>
        /// Kept public so callers can reach members this adapter does not wrap.
        /// </summary>
        public CDevices mN48_Devices;
        public CActivation mN48_Activation;

        /// <summary>
        /// Each NS20_ event below pairs with the inner CDevices event of the same name without the
        /// prefix. It stays null until a caller subscribes, and until then the private relay's
        /// ?.Invoke raises nothing.
        /// </summary>
        public event EventHandler NS20_IDSnap950DXAcquireCompleted;

        public event EventHandler NS20_IDSnap950DXDeviceChange;

        public event EventHandler NS20_TwainAcquireCompleted;

        public event EventHandler NS20_CalrefenIconDeviceThreadExceptions;

        public event EventHandler NS20_CalrefenIconHandleDocument;

        public event EventHandler NS20_CalrefenIconHandleMrz;

        public event EventHandler NS20_CalrefenIconHandleSnapshot;

        public event EventHandler NS20_CalrefenIconHandleSnapshotCompleted;

        public event EventHandler NS20_CalrefenIconHandleStateChanged;

        public event EventHandler NS20_CalrefenPentaOnDocPresented;

        public event EventHandler NS20_CalrefenPentaOnDocRemoved;

        public event EventHandler NS20_CalrefenPentaOnEventBarcode;

        public event EventHandler NS20_CalrefenPentaOnEventMagStripe;

        public event EventHandler NS20_CalrefenPentaOnEventOcr;

        public event EventHandler NS20_CalrefenPentaOnEventTouchDown;

        public event EventHandler NS20_CalrefenPentaOnEventTouchUp;

        public event EventHandler NS20_CalrefenPentaUpdatePlugState;

        public event EventHandler NS20_ESeekM500_OnNewEvent;

        public event EventHandler NS20_CalrefenPenta4xBarcodeEvent;

        public event EventHandler NS20_CalrefenPenta4xConnectionChanged;

        public event EventHandler NS20_CalrefenPenta4xDocumentStatusChanged;

        public event EventHandler NS20_CalrefenPenta4xImageAvailableEvent;

        public event EventHandler NS20_CalrefenPenta4xImageRequestDoneEvent;

        public event EventHandler NS20_CalrefenPenta4xMsrEvent;

        public event EventHandler NS20_CalrefenPenta4xOcrEvent;

        /// <summary>
        /// Every inner event is subscribed here, and the subscriptions are never removed, so the
        /// inner CDevices keeps this wrapper reachable for as long as it lives itself.
        /// </summary>
        public NS20_CDevices(IntPtr hwnd)
        {
            // The window handle is handed straight to CDevices; this class keeps no copy of it.
            mN48_Devices = new CDevices(hwnd);
            // An inner event raised before a caller has attached to the matching NS20_ event is
            // relayed to nobody and is lost, because nothing here queues or replays events.
            mN48_Devices.IDSnap950DXAcquireCompleted += IDSnap950DXAcquireCompleted;
            mN48_Devices.IDSnap950DXDeviceChange += IDSnap950DXDeviceChange;
            mN48_Devices.TwainAcquireCompleted += TwainAcquireCompleted;
            mN48_Devices.CalrefenIconDeviceThreadExceptions += CalrefenIconDeviceThreadExceptions;
            mN48_Devices.CalrefenIconHandleDocument += CalrefenIconHandleDocument;
            mN48_Devices.CalrefenIconHandleMrz += CalrefenIconHandleMrz;
            mN48_Devices.CalrefenIconHandleSnapshot += CalrefenIconHandleSnapshot;
            mN48_Devices.CalrefenIconHandleSnapshotCompleted += CalrefenIconHandleSnapshotCompleted;
            mN48_Devices.CalrefenIconHandleStateChanged += CalrefenIconHandleStateChanged;
            mN48_Devices.CalrefenPentaOnDocPresented += CalrefenPentaOnDocPresented;
            mN48_Devices.CalrefenPentaOnDocRemoved += CalrefenPentaOnDocRemoved;
            mN48_Devices.CalrefenPentaOnEventBarcode += CalrefenPentaOnEventBarcode;
            mN48_Devices.CalrefenPentaOnEventMagStripe += CalrefenPentaOnEventMagStripe;
            mN48_Devices.CalrefenPentaOnEventOcr += CalrefenPentaOnEventOcr;
            mN48_Devices.CalrefenPentaOnEventTouchDown += CalrefenPentaOnEventTouchDown;
            mN48_Devices.CalrefenPentaOnEventTouchUp += CalrefenPentaOnEventTouchUp;
            mN48_Devices.CalrefenPentaUpdatePlugState += CalrefenPentaUpdatePlugState;
            // The handler name differs from the event name here; keep them paired when renaming.
            mN48_Devices.ESeekM500_OnNewEvent += ESeekM500OnNewEvent;
            // Each inner event gets exactly one private handler. Adding an inner event means
            // adding its += here, its public event and its relay method, or it is never surfaced.
            mN48_Devices.CalrefenPenta4xBarcodeEvent += CalrefenPenta4xBarcodeEvent;
            mN48_Devices.CalrefenPenta4xConnectionChanged += CalrefenPenta4xConnectionChanged;
            mN48_Devices.CalrefenPenta4xDocumentStatusChanged += CalrefenPenta4xDocumentStatusChanged;
            mN48_Devices.CalrefenPenta4xImageAvailableEvent += CalrefenPenta4xImageAvailableEvent;
            mN48_Devices.CalrefenPenta4xImageRequestDoneEvent += CalrefenPenta4xImageRequestDoneEvent;
            mN48_Devices.CalrefenPenta4xMsrEvent += CalrefenPenta4xMsrEvent;
            mN48_Devices.CalrefenPenta4xOcrEvent += CalrefenPenta4xOcrEvent;
        }

        public int Calibrate()
        {
            // Returns the integer status from CDevices untouched. This wrapper neither checks nor
            // maps it.
            return mN48_Devices.Calibrate();
        }

        /// <summary>
        /// Returns the status code from CDevices unchanged; Constants.DeviceConnectionFail marks a
        /// failed connect.
        /// </summary>
        public int ConnectDevice(EScanDevice eScanDevice)
        {
            // The enum is cast by its underlying integer, so an undefined value, or one that has
            // no counterpart in the SDK enum, reaches CDevices unchecked.
            return mN48_Devices.ConnectDevice((SDK.Devices.EScanDevice)eScanDevice);
        }

        public void DisconnectDevice()
        {
            mN48_Devices.DisconnectDevice();
        }

        public string GetDeviceName()
        {
            // A null from CDevices comes back as null. The wrapper does not substitute, trim or
            // cache the string.
            return mN48_Devices.GetDeviceName();
        }

        public string GetFirmwareVersion()
        {
            return mN48_Devices.GetFirmwareVersion();
        }

        public bool GetIsAcuFaceAllowed()
        {
            // Each GetIs query below is a direct forward. Nothing is cached, so every call asks
            // CDevices again, and two calls can disagree if the license or device state changes
            // between them.
            return mN48_Devices.GetIsAcuFaceAllowed();
        }

        public bool GetIsAuthenticationAllowed()
        {
            return mN48_Devices.GetIsAuthenticationAllowed();
        }

        public bool GetIsBarcodeAllowed()
        {
            return mN48_Devices.GetIsBarcodeAllowed();
        }

        public bool GetIsDataExportAllowed()
        {
            return mN48_Devices.GetIsDataExportAllowed();
        }

        public bool GetIsDeviceConnected()
        {
            // Connection state is read live from CDevices each time. This wrapper keeps no flag of
            // its own, so it cannot drift from the inner object.
            return mN48_Devices.GetIsDeviceConnected();
        }

        public bool GetIsDeviceUsageAllowed()
        {
            return mN48_Devices.GetIsDeviceUsageAllowed();
        }

        public bool GetIsIDSnapDevicesOnly()
        {
            return mN48_Devices.GetIsIDSnapDevicesOnly();
        }

        public bool GetIsImageAuthenticationAllowed()
        {
            return mN48_Devices.GetIsImageAuthenticationAllowed();
        }

        public bool GetIsLicenseActive()
        {
            return mN48_Devices.GetIsLicenseActive();
        }

        public bool GetIsMagneticAllowed()
        {
            return mN48_Devices.GetIsMagneticAllowed();
        }

        public bool GetIsMRZOnlyAllowed()
        {
            return mN48_Devices.GetIsMRZOnlyAllowed();
        }

        public bool GetIsOCRAllowed()
        {
            return mN48_Devices.GetIsOCRAllowed();
        }

        public bool GetIsProcessFileAllowed()
        {
            return mN48_Devices.GetIsProcessFileAllowed();
        }

        public bool GetIsRunOnServerAllowed()
        {
            return mN48_Devices.GetIsRunOnServerAllowed();
        }

        public bool GetIsTwainAllowed()
        {
            return mN48_Devices.GetIsTwainAllowed();
        }

        public bool GetIsWebCamAPIAllowed()
        {
            return mN48_Devices.GetIsWebCamAPIAllowed();
        }

        public bool GetIsValridexDeviceAdapterAllowed()
        {
            return mN48_Devices.GetIsValridexDeviceAdapterAllowed();
        }

        public string GetSerialNumber()
        {
            return mN48_Devices.GetSerialNumber();
        }

        public int IDSnap2000_SetLed(EIDSnap2000LedLight nLed)
        {
            // Casts the LED value by number in the same way as ConnectDevice, and returns the
            // CDevices status code unchanged.
            return mN48_Devices.IDSnap2000_SetLed((SDK.Devices.EIDSnap2000LedLight)nLed);
        }

        public int IDSnap2000_SetSensorLight(EIDSnap2000CameraSensorLight nCameraSensorLight)
        {
            return mN48_Devices.IDSnap2000_SetSensorLight((SDK.Devices.EIDSnap2000CameraSensorLight)nCameraSensorLight);
        }

        public void IDSnap2000_SetUseDeviceCrop(bool bVal)
        {
            // Returns nothing, so the caller gets no status from this call. An exception thrown by
            // CDevices propagates to the caller unchanged.
            mN48_Devices.IDSnap2000_SetUseDeviceCrop(bVal);
        }

        /// <summary>
        /// The firmware path is passed as a char array, not a string, and goes through unchanged.
        /// </summary>
        public EIDSnap850DX_RetVal IDSnap850DX_FWUpgrade(char[] fwPath)
        {
            // The SDK result is cast by value into this namespace's EIDSnap850DX_RetVal. A code
            // with no matching member still comes through, as an unnamed enum value rather than an
            // error.
            return (EIDSnap850DX_RetVal)mN48_Devices.IDSnap850DX_FWUpgrade(fwPath);
        }

        public EIDSnap850DX_RetVal IDSnap850DX_SetCardScanStatus(EIDSnap850DX_MOVE_CARD_AFTER_SCAN iType)
        {
            // The argument and the result are both cast by value, each in its own direction, so
            // both enum pairs must keep matching numbering.
            return (EIDSnap850DX_RetVal)mN48_Devices.IDSnap850DX_SetCardScanStatus((SDK.Devices.EIDSnap850DX_MOVE_CARD_AFTER_SCAN)iType);
        }

        /// <summary>
        /// Copies the SDK struct field by field into this namespace's type, so a field added to
        /// either struct must be added here too.
        /// </summary>
        public SMagneticStripeData IDSnap950DX_GetMagneticStripeData()
        {
            SMagneticStripeData result = new SMagneticStripeData();
            SDK.Devices.SMagneticStripeData sm = new SDK.Devices.SMagneticStripeData();
            // The fresh instance built on the line before is replaced by this result.
            sm = mN48_Devices.IDSnap950DX_GetMagneticStripeData();

            // RAW_Data and the three tracks are the whole transfer, the same list that
            // GetMagneticStripeData uses. The two methods should be changed together or they will
            // return different data.
            result.RAW_Data = sm.RAW_Data;
            result.Track1 = sm.Track1;
            result.Track2 = sm.Track2;
            result.Track3 = sm.Track3;

            return result;
        }

        public int IDSnap950DX_UpdateFirmware(string strFWPath)
        {
            // Takes the firmware path as a string, unlike the char array of IDSnap850DX_FWUpgrade,
            // and returns the CDevices int status without mapping it to an enum.
            return mN48_Devices.IDSnap950DX_UpdateFirmware(strFWPath);
        }

        /// <summary>
        /// The status is written back through the ref parameter, separately from the returned code.
        /// </summary>
        public int IsCardReady(ref int status)
        {
            // Because status is ref rather than out, the caller must assign it before the call,
            // and CDevices may overwrite it. Check both it and the returned code.
            return mN48_Devices.IsCardReady(ref status);
        }

        public int PlaySound(int delay)
        {
            // delay is not validated here, so a zero or negative value reaches CDevices as is.
            return mN48_Devices.PlaySound(delay);
        }

        public int RebootDevice()
        {
            return mN48_Devices.RebootDevice();
        }

        /// <summary>
        /// Saves the IR, white and UV images to the given file names; bKeepNonCropImages also keeps
        /// the uncropped images.
        /// </summary>
        public int ScanCard(string irFileName, string whFileName, string uvFileName, bool bKeepNonCropImages)
        {
            // Null or empty file names are not checked here. CDevices alone decides what they
            // mean.
            return mN48_Devices.ScanCard(irFileName, whFileName, uvFileName, bKeepNonCropImages);
        }

        /// <summary>
        /// The request is copied into the SDK struct before the call and the results are copied
        /// back after it, because the two namespaces use separate struct types. Any field missed
        /// here is silently lost.
        /// </summary>
        public int ScanCardEx(ref SScanRequest sScanRequest, ref SScanResults sScanResults)
        {
            // Both SDK values start fresh, so nothing that the caller already held in sScanResults
            // reaches CDevices; only the request fields copied below do.
            SDK.Devices.SScanRequest request = new SDK.Devices.SScanRequest();
            SDK.Devices.SScanResults results = new SDK.Devices.SScanResults();

            request.BackIR = sScanRequest.BackIR;
            request.BackUV = sScanRequest.BackUV;
            request.BackVisible = sScanRequest.BackVisible;
            request.FrontIR = sScanRequest.FrontIR;
            request.FrontUV = sScanRequest.FrontUV;
            request.FrontVisible = sScanRequest.FrontVisible;
            request.ImageFormat = sScanRequest.ImageFormat;
            request.KeepNonCropImages = sScanRequest.KeepNonCropImages;
            // reserved is the one request field that needs a cast between the two EReservedValue
            // types. The other eight fields are assigned without a cast.
            request.reserved = (SDK.Devices.EReservedValue)sScanRequest.reserved;

            // This status is returned as is; results.ReturnValue is copied separately and may
            // differ from it.
            int status = mN48_Devices.ScanCardEx(ref request, ref results);

            // Only these eight fields are written back, so any other field of the caller's
            // sScanResults keeps its value from before the call. sScanRequest is never written
            // back, so a change that CDevices makes to request is not seen by the caller.
            sScanResults.BackImage = results.BackImage;
            sScanResults.BackIRImage = results.BackIRImage;
            sScanResults.BackUVImage = results.BackUVImage;
            sScanResults.FrontImage = results.FrontImage;
            sScanResults.FrontIRImage = results.FrontIRImage;
            sScanResults.FrontUVImage = results.FrontUVImage;
            sScanResults.reserved = (EReservedValue)results.reserved;
            sScanResults.ReturnValue = results.ReturnValue;
            return status;
        }

        /// <summary>
        /// Returns a copy of the results last held by CDevices, using the same field list as
        /// ScanCardEx.
        /// </summary>
        public SScanResults GetScanResults()
        {
            // Unlike ScanCardEx, this starts from a new instance, so any field outside the eight
            // copied below holds its default rather than a value left over from the caller.
            SScanResults result = new SScanResults();
            SDK.Devices.SScanResults sr = new SDK.Devices.SScanResults();

            sr = mN48_Devices.GetScanResults();

            result.BackImage = sr.BackImage;
            result.BackIRImage = sr.BackIRImage;
            result.BackUVImage = sr.BackUVImage;
            result.FrontImage = sr.FrontImage;
            result.FrontIRImage = sr.FrontIRImage;
            result.FrontUVImage = sr.FrontUVImage;
            // reserved is cast by value into this namespace's enum, the same direction as in
            // ScanCardEx's results copy.
            result.reserved = (EReservedValue)sr.reserved;
            result.ReturnValue = sr.ReturnValue;

            return result;
        }

        /// <summary>
        /// Same copy as IDSnap950DX_GetMagneticStripeData, but reads through the general CDevices
        /// call.
        /// </summary>
        public SMagneticStripeData GetMagneticStripeData()
        {
            SMagneticStripeData result = new SMagneticStripeData();
            SDK.Devices.SMagneticStripeData sm = new SDK.Devices.SMagneticStripeData();

            sm = mN48_Devices.GetMagneticStripeData();

            // These four assignments mirror IDSnap950DX_GetMagneticStripeData exactly. The methods
            // differ only in which CDevices call supplies the data.
            result.RAW_Data = sm.RAW_Data;
            result.Track1 = sm.Track1;
            result.Track2 = sm.Track2;
            result.Track3 = sm.Track3;

            return result;
        }

        public void SetDuplexScanSide(EDX_SCAN_SIDE scanSide)
        {
            // The side is only cast and forwarded. This wrapper holds no copy, so the current
            // setting cannot be read back through it.
            mN48_Devices.SetDuplexScanSide((SDK.Devices.EDX_SCAN_SIDE)scanSide);
        }

        public void SetImageDPI(EImageDPI imageDPI)
        {
            // The DPI and image type setters follow the same pattern: a value cast into the SDK
            // enum, forwarded, and not recorded here.
            mN48_Devices.SetImageDPI((SDK.Devices.EImageDPI)imageDPI);
        }

        public void SetImageType(EImageType imageType)
        {
            mN48_Devices.SetImageType((SDK.Devices.EImageType)imageType);
        }

        public void SetTwainScanShowUI(bool bVal)
        {
            mN48_Devices.SetTwainScanShowUI(bVal);
        }

        public void SetUseCrop(bool bUseCrop)
        {
            mN48_Devices.SetUseCrop(bUseCrop);
        }

        public void SetUseLog(bool bUseLog)
        {
            // The flag is held only by CDevices. Whether WriteToLog below writes anything while
            // logging is off is decided there.
            mN48_Devices.SetUseLog(bUseLog);
        }

        public bool Twain_IsSupportDuplex()
        {
            // Both TWAIN capability queries are answered by CDevices on each call. This wrapper
            // adds no precondition, such as a connected device, before asking.
            return mN48_Devices.Twain_IsSupportDuplex();
        }

        public bool Twain_IsSupportLightSources()
        {
            return mN48_Devices.Twain_IsSupportLightSources();
        }

        /// <summary>
        /// The public name differs from the inner Twain_SetPreferredScanner.
        /// </summary>
        public void SetTwainPreferredScanner(string strVal)
        {
            // strVal is forwarded unchanged, null included.
            mN48_Devices.Twain_SetPreferredScanner(strVal);
        }

        public void WriteToLog(string strText, ELogType ELogType)
        {
            // The text passes through unchanged, and the log type is cast by value into the SDK
            // enum.
            mN48_Devices.WriteToLog(strText, (SDK.Devices.ELogType)ELogType);
        }

        // pass through events

        private void IDSnap950DXAcquireCompleted(object sender, EventArgs e)
        {
            // The same EventArgs instance is forwarded while sender is replaced by this wrapper,
            // so subscribers cannot reach CDevices through sender, only through mN48_Devices.
            NS20_IDSnap950DXAcquireCompleted?.Invoke(this, e);
        }

        private void IDSnap950DXDeviceChange(object sender, EventArgs e)
        {
            // Invoke is synchronous, so subscribers run on whatever thread raised the inner event.
            // An exception thrown by a subscriber propagates back out through this relay into that
            // raise.
            NS20_IDSnap950DXDeviceChange?.Invoke(this, e);
        }

        private void TwainAcquireCompleted(object sender, EventArgs e)
        {
            NS20_TwainAcquireCompleted?.Invoke(this, e);
        }

        private void CalrefenIconDeviceThreadExceptions(object sender, EventArgs e)
        {
            // The EventArgs is relayed as is. If CDevices passes a derived type carrying exception
            // details, subscribers must cast e themselves to read them.
            NS20_CalrefenIconDeviceThreadExceptions?.Invoke(this, e);
        }

        private void CalrefenIconHandleDocument(object sender, EventArgs e)
        {
            NS20_CalrefenIconHandleDocument?.Invoke(this, e);
        }

        private void CalrefenIconHandleMrz(object sender, EventArgs e)
        {
            NS20_CalrefenIconHandleMrz?.Invoke(this, e);
        }

        private void CalrefenIconHandleSnapshot(object sender, EventArgs e)
        {
            NS20_CalrefenIconHandleSnapshot?.Invoke(this, e);
        }

        private void CalrefenIconHandleSnapshotCompleted(object sender, EventArgs e)
        {
            NS20_CalrefenIconHandleSnapshotCompleted?.Invoke(this, e);
        }

        private void CalrefenIconHandleStateChanged(object sender, EventArgs e)
        {
            NS20_CalrefenIconHandleStateChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Copies the feedback settings field by field into the SDK struct before running the
        /// buzzer and LED.
        /// </summary>
        public void CalrefenIcon_RunDeviceFeedback(SCalrefenIconFeedback fb)
        {
            // Starts from a new SDK struct, so an SDK field not listed below keeps its default
            // when the feedback runs.
            SDK.Devices.SCalrefenIconFeedback sCalrefenIconFeedback = new SDK.Devices.SCalrefenIconFeedback();
            sCalrefenIconFeedback.BuzzerDuration = fb.BuzzerDuration;
            sCalrefenIconFeedback.BuzzerFrequency = fb.BuzzerFrequency;
            sCalrefenIconFeedback.BuzzerHighTime = fb.BuzzerHighTime;
            sCalrefenIconFeedback.BuzzerLowTime = fb.BuzzerLowTime;
            // The two enum fields are cast by value. The four buzzer fields and LedDuration are
            // assigned directly.
            sCalrefenIconFeedback.LedColor = (SDK.Devices.ECalrefenIconLedColor)fb.LedColor;
            sCalrefenIconFeedback.LedDuration = fb.LedDuration;
            sCalrefenIconFeedback.LedUsage = (SDK.Devices.ECalrefenIconLedUsage)fb.LedUsage;

            // fb is only read, so the caller's settings are left as they were. No status is
            // returned to show whether the buzzer or LED ran.
            mN48_Devices.CalrefenIcon_RunDeviceFeedback(sCalrefenIconFeedback);
        }

        private void CalrefenPentaOnDocPresented(object sender, EventArgs e)
        {
            NS20_CalrefenPentaOnDocPresented?.Invoke(this, e);
        }

        private void CalrefenPentaOnDocRemoved(object sender, EventArgs e)
        {
            NS20_CalrefenPentaOnDocRemoved?.Invoke(this, e);
        }

        private void CalrefenPentaOnEventBarcode(object sender, EventArgs e)
        {
            // Barcode, magnetic stripe and OCR data reach subscribers only through e. This wrapper
            // neither reads nor adds to it.
            NS20_CalrefenPentaOnEventBarcode?.Invoke(this, e);
        }

        private void CalrefenPentaOnEventMagStripe(object sender, EventArgs e)
        {
            NS20_CalrefenPentaOnEventMagStripe?.Invoke(this, e);
        }

        private void CalrefenPentaOnEventOcr(object sender, EventArgs e)
        {
            NS20_CalrefenPentaOnEventOcr?.Invoke(this, e);
        }

        private void CalrefenPentaOnEventTouchDown(object sender, EventArgs e)
        {
            NS20_CalrefenPentaOnEventTouchDown?.Invoke(this, e);
        }

        private void CalrefenPentaOnEventTouchUp(object sender, EventArgs e)
        {
            // Touch down and touch up are separate relays. Nothing here pairs them or ensures that
            // one follows the other.
            NS20_CalrefenPentaOnEventTouchUp?.Invoke(this, e);
        }

        private void CalrefenPentaUpdatePlugState(object sender, EventArgs e)
        {
            NS20_CalrefenPentaUpdatePlugState?.Invoke(this, e);
        }

        /// <summary>
        /// Only these four fields are copied; anything else in the SDK struct keeps its default.
        /// </summary>
        public void CalrefenPenta_SetAndRunDeviceBuzzer(SCalrefenPentaBuzzerSettings pSettings)
        {
            SDK.Devices.SCalrefenPentaBuzzerSettings sdkSettings = new SDK.Devices.SCalrefenPentaBuzzerSettings();
            sdkSettings.Duration = pSettings.Duration;
            sdkSettings.HighTime = pSettings.HighTime;
            sdkSettings.LowTime = pSettings.LowTime;
            sdkSettings.Volume = pSettings.Volume;

            // Returns nothing, so the caller cannot tell from this call whether the buzzer ran.
            mN48_Devices.CalrefenPenta_SetAndRunDeviceBuzzer(sdkSettings);
        }

        public SCalrefenPentaBuzzerSettings CalrefenPenta_GetDeviceBuzzerSettings()
        {
            SCalrefenPentaBuzzerSettings result = new SCalrefenPentaBuzzerSettings();
            SDK.Devices.SCalrefenPentaBuzzerSettings sdkSettings = new SDK.Devices.SCalrefenPentaBuzzerSettings();

            sdkSettings = mN48_Devices.CalrefenPenta_GetDeviceBuzzerSettings();

            // Copies back the same four fields that CalrefenPenta_SetAndRunDeviceBuzzer sends, so
            // a set followed by a get round-trips only those four.
            result.Duration = sdkSettings.Duration;
            result.HighTime = sdkSettings.HighTime;
            result.LowTime = sdkSettings.LowTime;
            result.Volume = sdkSettings.Volume;

            return result;
        }

        /// <summary>
        /// The active flag is passed on separately from the settings struct.
        /// </summary>
        public void CalrefenPenta_SetAndRunDeviceLed(bool active, SCalrefenPentaLedSettings settings)
        {
            SDK.Devices.SCalrefenPentaLedSettings sdkSettings = new SDK.Devices.SCalrefenPentaLedSettings();
            // Color and Usage need enum casts. Duration, Enabled, HighTime and LowTime are
            // assigned directly.
            sdkSettings.Color = (SDK.Devices.ECalrefenPentaLedColor)settings.Color;
            sdkSettings.Duration = settings.Duration;
            sdkSettings.Enabled = settings.Enabled;
            sdkSettings.HighTime = settings.HighTime;
            sdkSettings.LowTime = settings.LowTime;
            sdkSettings.Usage = (SDK.Devices.ECalrefenPentaLedUsage)settings.Usage;

            mN48_Devices.CalrefenPenta_SetAndRunDeviceLed(active, sdkSettings);
        }

        /// <summary>
        /// The active flag chooses which LED settings set is read back.
        /// </summary>
        public SCalrefenPentaLedSettings CalrefenPenta_GetDeviceLedSettings(bool active)
        {
            SCalrefenPentaLedSettings result = new SCalrefenPentaLedSettings();
            SDK.Devices.SCalrefenPentaLedSettings sdkSettings = new SDK.Devices.SCalrefenPentaLedSettings();

            sdkSettings = mN48_Devices.CalrefenPenta_GetDeviceLedSettings(active);

            // Mirrors the copy in CalrefenPenta_SetAndRunDeviceLed field for field but casts the
            // other way, so the two lists should stay in step.
            result.Color = (ECalrefenPentaLedColor)sdkSettings.Color;
            result.Duration = sdkSettings.Duration;
            result.Enabled = sdkSettings.Enabled;
            result.HighTime = sdkSettings.HighTime;
            result.LowTime = sdkSettings.LowTime;
            result.Usage = (ECalrefenPentaLedUsage)sdkSettings.Usage;

            return result;
        }

        public void CalrefenPenta_SetAndRunDeviceExternalLed(ECalrefenPentaLedColor lColor)
        {
            // A direct cast, so this enum's member order and byte values must stay identical to
            // the SDK enum's.
            mN48_Devices.CalrefenPenta_SetAndRunDeviceExternalLed((SDK.Devices.ECalrefenPentaLedColor)lColor);
        }

        private void ESeekM500OnNewEvent(object sender, EventArgs e)
        {
            NS20_ESeekM500_OnNewEvent?.Invoke(this, e);
        }

        public void ESeekM500_SetAutoScan(bool bAutoScan)
        {
            // bAutoScan is forwarded and not recorded, so this wrapper cannot report the current
            // auto-scan state.
            mN48_Devices.ESeekM500_SetAutoScan(bAutoScan);
        }

        private void CalrefenPenta4xBarcodeEvent(object sender, EventArgs e)
        {
            NS20_CalrefenPenta4xBarcodeEvent?.Invoke(this, e);
        }

        private void CalrefenPenta4xConnectionChanged(object sender, EventArgs e)
        {
            // Firing this relay does not update anything in the wrapper. GetIsDeviceConnected
            // still asks CDevices directly.
            NS20_CalrefenPenta4xConnectionChanged?.Invoke(this, e);
        }

        private void CalrefenPenta4xDocumentStatusChanged(object sender, EventArgs e)
        {
            NS20_CalrefenPenta4xDocumentStatusChanged?.Invoke(this, e);
        }

        private void CalrefenPenta4xImageAvailableEvent(object sender, EventArgs e)
        {
            // ImageAvailable and ImageRequestDone are independent relays, and nothing here ensures
            // that one arrives before the other.
            NS20_CalrefenPenta4xImageAvailableEvent?.Invoke(this, e);
        }

        private void CalrefenPenta4xImageRequestDoneEvent(object sender, EventArgs e)
        {
            NS20_CalrefenPenta4xImageRequestDoneEvent?.Invoke(this, e);
        }

        private void CalrefenPenta4xMsrEvent(object sender, EventArgs e)
        {
            NS20_CalrefenPenta4xMsrEvent?.Invoke(this, e);
        }

        private void CalrefenPenta4xOcrEvent(object sender, EventArgs e)
        {
            // Last relay in the class. Like the others, it has no subscribers until a caller
            // attaches to NS20_CalrefenPenta4xOcrEvent.
            NS20_CalrefenPenta4xOcrEvent?.Invoke(this, e);
        }

        // End pass through events
    }
}
