/*
 * Models one connected device as a set of capability flags, read-only information and update
 * operations that subclasses fill in. Connect calls the subclass's ConnectDevice and, only when
 * that succeeds, GetDeviceInfo, so the information fields are filled in that order and keep their
 * defaults otherwise. Subclasses run long writes through StartUpdate, which moves the work to a
 * new thread and turns its outcome into a finished callback, so progress and finished events reach
 * handlers on that thread rather than the caller's. Operations a subclass does not override throw
 * NotSupportedException, and the Supports and Has flags let callers check before calling.
 */
using System;
using System.IO;
using System.Threading;
using System.Xml.Linq;
using log4net;

namespace DeviceUpdater.Model.Device
{
    /// <summary>
    /// Common base of every device the program drives. The flags tell which capabilities the
    /// device has; a member of a capability the device lacks throws NotSupportedException. Updates
    /// run in the background: their Set* method returns whether the update was started, and the
    /// outcome arrives through the update's Finished event, raised on a worker thread.
    /// </summary>
    public abstract class CalrefenDevice
    {
        /// <summary>
        /// One logger for this class; it records the exceptions thrown by updates run through
        /// StartUpdate.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(typeof(CalrefenDevice));

        #region fields
        protected bool _connected;
        protected CalrefenDeviceTypes _deviceType;
        /// <summary>
        /// Empty until a subclass names its kind, so code reading it must handle zero entries.
        /// </summary>
        protected string[] _deviceTypeNames = new string[0];
        protected int _vid;
        protected int _pid;

        /// <summary>
        /// Hex text as the device reports it. It stays "0" until ConnectDevice reads a version, and
        /// FirmwareMajor pads that to "00000000".
        /// </summary>
        protected string _firmwareMajorHex = "0";
        protected string _firmwareMinorHex = "0";
        protected string _firmwareCompileDateTime = "";
        protected string _serialNo = "";
        protected string _prodId = "";
        protected string _barcodeFirmwareVersion = "";

        /// <summary>
        /// Default file extensions that subclasses replace; for example, the page scanner uses
        /// "hex" for firmware and "cfg" for configuration.
        /// </summary>
        protected string _firmwareFileExtension = "bin";
        protected string _configFileExtension = "xml";
        protected string _licenseFileExtension = "lic";
        protected string _barcodeFirmwareFileExtension = "bin";

        /// <summary>
        /// Every capability flag is false by default. Each subclass sets its own flags in its
        /// constructor, and GetDeviceInfo may set more from what the device reports.
        /// </summary>
        protected bool _supportsConfigGet;
        protected bool _supportsConfigSet;
        protected bool _supportsFirmware;
        protected bool _supportsFirmwareStreamUpdate;
        protected bool _supportsBootloader;
        protected bool _supportsBarcodeFirmwareUpdate;
        protected bool _supportsEeprom;
        protected bool _supportsDisplay;
        protected bool _supportsFont;
        protected bool _supportsClock;
        protected bool _supportsScrMaintenance;
        protected bool _supportsReboot;
        protected bool _supportsLicense;
        protected bool _supportsBuzzer;
        protected bool _hasSerialNumber;
        protected bool _hasRfidReader;
        protected bool _canValidateConfigurationFile;
        /// <summary>
        /// DDevApiDevice firmware updates read this as their Reboot request, while its bootloader
        /// updates ask for a reboot regardless.
        /// </summary>
        protected bool _rebootAfterFirmwareUpdate = true;
        #endregion

        #region events
        /// <summary>
        /// Each update kind has a progress event and a finished event; the finished event's
        /// Successful value is the only report of how a started Set* call ended.
        /// </summary>
        public event EventHandler<UpdateFinishedEventArgs> ConfigUpdateFinished;
        public event EventHandler<UpdateProgressChangedEventArgs> ConfigUpdateProgressChanged;
        public event EventHandler<UpdateFinishedEventArgs> FirmwareUpdateFinished;
        public event EventHandler<UpdateProgressChangedEventArgs> FirmwareUpdateProgressChanged;
        public event EventHandler<UpdateFinishedEventArgs> BootloaderUpdateFinished;
        public event EventHandler<UpdateProgressChangedEventArgs> BootloaderUpdateProgressChanged;
        public event EventHandler<UpdateFinishedEventArgs> RfidConfigUpdateFinished;
        public event EventHandler<UpdateProgressChangedEventArgs> RfidConfigUpdateProgressChanged;
        /// <summary>
        /// The licence events are abstract, so each subclass declares them and raises them itself;
        /// the base class has no Notify method for them.
        /// </summary>
        public abstract event EventHandler<UpdateFinishedEventArgs> LicenseSetFinished;
        public abstract event EventHandler<UpdateProgressChangedEventArgs> LicenseSetProgressChanged;

        /// <summary>
        /// Each Notify method raises its event on the calling thread, which for updates is the
        /// worker thread. When no handler is attached, the event arguments are dropped.
        /// </summary>
        protected void NotifyConfigUpdateFinished(UpdateFinishedEventArgs e)
        {
            if (ConfigUpdateFinished != null)
            {
                ConfigUpdateFinished(this, e);
            }
        }

        protected void NotifyConfigUpdateProgressChanged(UpdateProgressChangedEventArgs e)
        {
            if (ConfigUpdateProgressChanged != null)
            {
                ConfigUpdateProgressChanged(this, e);
            }
        }

        protected void NotifyFirmwareUpdateFinished(UpdateFinishedEventArgs e)
        {
            if (FirmwareUpdateFinished != null)
            {
                FirmwareUpdateFinished(this, e);
            }
        }

        protected void NotifyFirmwareUpdateProgressChanged(UpdateProgressChangedEventArgs e)
        {
            if (FirmwareUpdateProgressChanged != null)
            {
                FirmwareUpdateProgressChanged(this, e);
            }
        }

        protected void NotifyBootloaderUpdateFinished(UpdateFinishedEventArgs e)
        {
            if (BootloaderUpdateFinished != null)
            {
                BootloaderUpdateFinished(this, e);
            }
        }

        protected void NotifyBootloaderUpdateProgressChanged(UpdateProgressChangedEventArgs e)
        {
            if (BootloaderUpdateProgressChanged != null)
            {
                BootloaderUpdateProgressChanged(this, e);
            }
        }

        protected void NotifyRfidConfigUpdateFinished(UpdateFinishedEventArgs e)
        {
            if (RfidConfigUpdateFinished != null)
            {
                RfidConfigUpdateFinished(this, e);
            }
        }

        protected void NotifyRfidConfigUpdateProgressChanged(UpdateProgressChangedEventArgs e)
        {
            if (RfidConfigUpdateProgressChanged != null)
            {
                RfidConfigUpdateProgressChanged(this, e);
            }
        }
        #endregion

        #region information
        /// <summary>
        /// Only Connect and Disconnect set this value, so it reflects the last attempt rather than
        /// a live check of the device.
        /// </summary>
        public bool Connected { get { return _connected; } }
        public CalrefenDeviceTypes DeviceType { get { return _deviceType; } }
        public int Vid { get { return _vid; } }
        public int Pid { get { return _pid; } }

        /// <summary>
        /// The firmware version as the device reports it, in eight hex digits.
        /// </summary>
        public string FirmwareMajorHex { get { return _firmwareMajorHex; } }
        /// <summary>
        /// Unpadded hex minor version; FirmwareMinor gives the eight-digit form.
        /// </summary>
        public string FirmwareMinorHex { get { return _firmwareMinorHex; } }

        /// <summary>
        /// The firmware version in eight hex digits; "00000000" for both means no firmware.
        /// </summary>
        public string FirmwareMajor { get { return _firmwareMajorHex.PadLeft(8, '0'); } }
        /// <summary>
        /// PadLeft only lengthens: "1A" becomes "0000001A", while a string of eight or more
        /// characters comes back unchanged.
        /// </summary>
        public string FirmwareMinor { get { return _firmwareMinorHex.PadLeft(8, '0'); } }

        public string FirmwareCompileDateTime { get { return _firmwareCompileDateTime; } }
        public string SerialNo { get { return _serialNo; } }
        public string ProdId { get { return _prodId; } }
        public string BarcodeFirmwareVersion { get { return _barcodeFirmwareVersion; } }

        public string FirmwareFileExtension { get { return _firmwareFileExtension; } }
        public string ConfigurationFileExtension { get { return _configFileExtension; } }
        public string LicenseFileExtension { get { return _licenseFileExtension; } }
        public string BarcodeFirmwareFileExtension { get { return _barcodeFirmwareFileExtension; } }

        /// <summary>
        /// These getters only expose the flags and nothing here checks them; calling an operation
        /// the subclass has not overridden throws NotSupportedException.
        /// </summary>
        public bool SupportsConfigGet { get { return _supportsConfigGet; } }
        public bool SupportsConfigSet { get { return _supportsConfigSet; } }
        public bool SupportsFirmware { get { return _supportsFirmware; } }
        public bool SupportsFirmwareStreamUpdate { get { return _supportsFirmwareStreamUpdate; } }
        public bool SupportsBootloader { get { return _supportsBootloader; } }
        public bool SupportsBarcodeFirmwareUpdate { get { return _supportsBarcodeFirmwareUpdate; } }
        public bool SupportsEeprom { get { return _supportsEeprom; } }
        public bool SupportsDisplay { get { return _supportsDisplay; } }
        public bool SupportsFont { get { return _supportsFont; } }
        public bool SupportsClock { get { return _supportsClock; } }
        public bool SupportsScrMaintenance { get { return _supportsScrMaintenance; } }
        public bool SupportsReboot { get { return _supportsReboot; } }
        public bool SupportsLicense { get { return _supportsLicense; } }
        public bool SupportsBuzzer { get { return _supportsBuzzer; } }
        public bool HasSerialNumber { get { return _hasSerialNumber; } }
        public bool HasRfidReader { get { return _hasRfidReader; } }
        public bool CanValidateConfigurationFile { get { return _canValidateConfigurationFile; } }
        #endregion

        #region connection
        /// <summary>
        /// Connects the device and, when that succeeds, reads its information (GetDeviceInfo).
        /// False means no device of this kind is plugged.
        /// </summary>
        public bool Connect()
        {
            // _connected is overwritten on every call, so a failed reconnect clears an earlier
            // true.
            _connected = ConnectDevice();
            if (_connected)
            {
                // GetDeviceInfo runs only after a successful ConnectDevice, because subclasses
                // read through the handle or connection that ConnectDevice opened.
                GetDeviceInfo();
            }
            return _connected;
        }

        /// <summary>
        /// An override must open the device and set _vid, _pid and the firmware hex fields, and
        /// return false when no device is found.
        /// </summary>
        protected abstract bool ConnectDevice();

        /// <summary>
        /// Only clears the flag; the subclasses close their handle first and then call this.
        /// </summary>
        public virtual void Disconnect()
        {
            _connected = false;
        }

        /// <summary>
        /// Reads serial number, production id, compile date and the capabilities that depend on
        /// what the device reports.
        /// </summary>
        public virtual void GetDeviceInfo()
        {
        }
        #endregion

        #region actions
        /// <summary>
        /// Runs the update on a foreground thread; every run ends with one finished event.
        /// </summary>
        protected bool StartUpdate(Action update, Action<UpdateFinishedEventArgs> finished)
        {
            // A thread made with new Thread is a foreground thread, so the process does not end
            // while an update is still writing to the device.
            new Thread(() =>
            {
                try
                {
                    // A normal return reports Successful true; any exception from update is logged
                    // and reported as false. The finished callback therefore runs on this worker
                    // thread.
                    update();
                    finished(new UpdateFinishedEventArgs(true));
                }
                catch (Exception e)
                {
                    _log.Error(e);
                    finished(new UpdateFinishedEventArgs(false));
                }
            }) { Name = "UpdateThread" }.Start();
            // Returns true as soon as the thread starts: true means the update started, not that
            // it succeeded, and the outcome arrives later through finished.
            return true;
        }

        /// <summary>
        /// Every base operation throws NotSupportedException; a subclass overrides the ones its
        /// device can perform.
        /// </summary>
        public virtual byte[] GetConfig() { throw new NotSupportedException(); }
        public virtual bool SetConfig(byte[] config) { throw new NotSupportedException(); }
        public virtual bool SetFirmware(byte[] firmware) { throw new NotSupportedException(); }
        /// <summary>
        /// Takes the firmware from a stream instead of a byte array; DDevApiDevice passes the
        /// stream to the library unchanged.
        /// </summary>
        public virtual bool SetFirmwareStream(Stream firmware) { throw new NotSupportedException(); }
        public virtual bool SetBootloader(byte[] bootloader) { throw new NotSupportedException(); }
        public virtual void SetBarcodeFirmware(byte[] barcodeFirmwareData) { throw new NotSupportedException(); }
        /// <summary>Writes the RFID reader's configuration (needs HasRfidReader).</summary>
        public virtual bool SetRfidConfig(XDocument rfidConfig) { throw new NotSupportedException(); }

        public virtual bool SetLicense(string license) { throw new NotSupportedException(); }
        public virtual Guid[] GetLicenseGuids() { throw new NotSupportedException(); }
        public virtual string ShowLicense(Guid guid) { throw new NotSupportedException(); }

        /// <summary>Stores a font (.pgm file) on the device; true when it was stored.</summary>
        public virtual bool SetFont(string fileName) { throw new NotSupportedException(); }
        /// <summary>Stores a bitmap file in slot subIndex (0..31) of bitmap bitmapIndex (0..3); true when it was stored.</summary>
        public virtual bool StoreDisplayImage(string fileName, int bitmapIndex, int subIndex) { throw new NotSupportedException(); }
        /// <summary>
        /// bitmapIndex and subIndex address the same slots as StoreDisplayImage.
        /// </summary>
        public virtual void UseDisplayImage(int bitmapIndex, int subIndex) { throw new NotSupportedException(); }
        public virtual void ClearDisplayImage(int bitmapIndex, int subIndex) { throw new NotSupportedException(); }

        /// <summary>
        /// Subclasses convert between their library's volume value and BuzzerVolume in both
        /// directions.
        /// </summary>
        public virtual BuzzerVolume GetBuzzerVolume() { throw new NotSupportedException(); }
        public virtual void SetBuzzerVolume(BuzzerVolume volume) { throw new NotSupportedException(); }
        public virtual DateTime GetDeviceClock() { throw new NotSupportedException(); }
        public virtual void Reboot() { throw new NotSupportedException(); }
        public virtual void SwitchScrMode(bool maintenance) { throw new NotSupportedException(); }
        #endregion
    }
}
