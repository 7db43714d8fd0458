/*
 * Adapts the DDA-based device base class to one scanner model. The constructor fixes its identity
 * and capability flags. After the base calls run, ConnectDevice and GetDeviceInfo adjust the
 * stream and barcode firmware update flags from the firmware major and minor fields. License reads
 * pass straight to _device. Storing a license runs on a BackgroundWorker and reports through
 * LicenseSetProgressChanged and LicenseSetFinished. Barcode firmware runs on its own thread and
 * reports through the base Notify methods. All of these events fire on background threads, so UI
 * subscribers must marshal to their own thread.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Threading;
using Calrefen.DDA;
using DeviceUpdater.Controller;
using DeviceUpdater.Utils;
using log4net;
using log4net.Core;

namespace DeviceUpdater.Model.Device
{
    /// <summary>
    /// Device class for PENTA 4X
    /// </summary>
    internal class Penta4XDevice : DDevApiDevice
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(Penta4XDevice));
        /// <summary>
        /// Raised from AsyncSetLicense on the worker's thread, not on the caller's thread.
        /// </summary>
        public override event EventHandler<UpdateFinishedEventArgs> LicenseSetFinished;
        public override event EventHandler<UpdateProgressChangedEventArgs> LicenseSetProgressChanged;

        /// <summary>
        /// Standard Constructor
        /// </summary>
        public Penta4XDevice()
            : base("PENTA\\*", "PENTA\\")
        {
            // Capability flags set here are only defaults; ConnectDevice and GetDeviceInfo can
            // change the firmware update flags later.
            _deviceType = CalrefenDeviceTypes.Penta4XDevice;
            _deviceTypeNames = new[]
            {
                "PENTA Scanner 4X"
            };
            _vid = 0x1AC2;
            _pid = 0x0205;
            _supportsConfigGet = false;
            _supportsConfigSet = false;
            _supportsFirmware = false;
            _supportsBootloader = true;
            _supportsEeprom = true;
            _supportsDisplay = false;
            _supportsFont = false;
            _supportsClock = false;
            _supportsScrMaintenance = true;
            _hasSerialNumber = true;
            _supportsReboot = true;
            _supportsLicense = true;
            _firmwareFileExtension = "fw";
            _configFileExtension = "xml";
            _canValidateConfigurationFile = false;
        }

        /// <summary>
        /// Connect the device and store settings
        /// </summary>
        /// <returns>True if the device is connected</returns>
        protected override bool ConnectDevice()
        {
            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
            }
            var connected = base.ConnectDevice();
            // The minor version is stored as hex text, so "2F" parses to 47 and "2E" to 46. The
            // parse runs before the connection result is checked.
            var minor = Convert.ToInt32(_firmwareMinorHex, 16);
            // Only the major value "11110101" is gated on the minor version. For example, major
            // "11110101" with minor "2E" (46) skips the assignment, while minor "2F" (47) or any
            // other major sets the flag.
            if (connected)
            {
                //Untere PENTAs KDG unterstützen Stream, obere Fw 47 und höher
                if (_firmwareMajorHex != "11110101" || minor >= 47)
                {
                    // The flag is only ever set to true here, never cleared, so a true value from
                    // an earlier connection stays.
                    _supportsFirmwareStreamUpdate = true;
                }
            }
            return connected;
        }
        
        /// <summary>
        /// Get Device Informations
        /// </summary>
        public override void GetDeviceInfo()
        {
            base.GetDeviceInfo();
            // Same hex parse as in ConnectDevice, e.g. "35" becomes 53.
            var minor = Convert.ToInt32(_firmwareMinorHex, 16);
            if (_supportsBarcodeFirmwareUpdate)
            {
                // Keeps the barcode update flag only for major "11110101" with minor at least 53.
                // For example, minor "34" (52) or any other major clears it. This can only clear a
                // flag the base set, never set one.
                if (_firmwareMajorHex != "11110101" || minor < 53)
                {
                    _supportsBarcodeFirmwareUpdate = false;
                }
            }
        }

        /// <summary>
        /// Gets all guids for the installed licenses in the scanner.
        /// </summary>
        /// <returns>String array of all guids for the installed licenses.</returns>
        public override Guid[] GetLicenseGuids()
        {
            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
            }
            // Collects the keys of _device.Licenses into a fresh array; a device with no licenses
            // yields an empty array, not null.
            var licenses = new System.Collections.Generic.List<Guid>();
            foreach (var license in _device.Licenses)
            {
                licenses.Add(license.Key);
            }
            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod(), licenses.ToArray()));
            }
            return licenses.ToArray();
        }

        /// <summary>
        /// Show all informations of a licese which is identified by the ID (Guid).
        /// </summary>
        /// <param name="guid">ID (Guid) of the license</param>
        /// <returns></returns>
        public override string ShowLicense(Guid guid)
        {
            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
                _log.Debug(LogUtils.GetParamLog("guid", guid));
            }

            // Stays null if retrieval throws. Callers get null rather than an exception, and
            // LicenseWindow's Replace call then throws inside its own catch.
            string licenseInfo = null;
            try
            {
                licenseInfo = _device.RetrieveBulkLicense(guid);
            }
            catch (Exception e)
            {
                _log.Error(e);
            }
            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod(), licenseInfo));
            }
            return licenseInfo;
        }

        /// <summary>
        /// Sets a license.
        /// </summary>
        /// <param name="license">String array of the license to set.</param>
        /// <returns>True on success, false on error.</returns>
        public override bool SetLicense(string license)
        {
            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
                _log.Debug(LogUtils.GetParamLog("license", license));
            }
            // True only means the worker was started; whether the license was stored arrives later
            // through LicenseSetFinished.
            bool retVal = false;
            try
            {
                // Each call creates a new worker and overwrites _asyncWorker. The completed
                // handler therefore unhooks the worker it receives as sender, not the field.
                _asyncWorker = new BackgroundWorker();
                _asyncWorker.DoWork += AsyncSetLicense;
                _asyncWorker.RunWorkerCompleted += AsyncWorker_RunWorkerCompleted;
                // The license string travels as the worker argument and is read back from
                // e.Argument in AsyncSetLicense.
                _asyncWorker.RunWorkerAsync(license);
                retVal = true;
            }
            catch (Exception e)
            {
                _log.Error(e);
            }
            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod(), retVal));
            }
            return retVal;
        }

        /// <summary>
        /// Performe PENTA-IDENTprint barcode scanner firmware update
        /// </summary>
        /// <param name="barcodeFirmwareData">Firmware raw data</param>
        public override void SetBarcodeFirmware(byte[] barcodeFirmwareData)
        {
            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
                _log.Debug(LogUtils.GetParamLog("barcodeFirmwareData", barcodeFirmwareData));
            }
            // Runs on a dedicated thread so the call returns at once; the outcome is reported only
            // through NotifyFirmwareUpdateFinished.
            var fwUpdateThread = new Thread(() =>
            {
                try
                {
                    // Reports 0 before any data is sent. OnFirmwareProgress then receives progress
                    // from UpdateDeviceData.
                    NotifyFirmwareUpdateProgressChanged(new UpdateProgressChangedEventArgs(0));
                    _device.UpdateDeviceData(new DDADeviceData
                    {
                        FirmwareBcr = barcodeFirmwareData,
                        Flags = DDADeviceDataFlag.DDA_DEVICEDATA_FLAG_FIX_SPECIAL_BCR_FIRMWARE,
                        Reboot = _rebootAfterFirmwareUpdate
                    }, OnFirmwareProgress);
                    // Reached only if UpdateDeviceData returns without throwing; any exception is
                    // logged and reported as false instead.
                    NotifyFirmwareUpdateFinished(new UpdateFinishedEventArgs(true));

                }
                catch (Exception e)
                {
                    _log.Error(e);
                    NotifyFirmwareUpdateFinished(new UpdateFinishedEventArgs(false));
                }
            })
            {
                Name = "FirmwareUpdateThread"
            };

            fwUpdateThread.Start();
            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Switch the mode of SCR from default to maintenance.
        /// </summary>
        /// <param name="maintenance"></param>
        public override void SwitchScrMode(bool maintenance)
        {
            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
                _log.Debug(LogUtils.GetParamLog("maintenance", maintenance));
            }
            if (maintenance)
            {
                // Maintenance and default are the only two modes this method writes, chosen by the
                // flag.
                _device.RfidOperatingMode = DDARfidOperatingMode.DDA_RFID_OP_MODE_MAINTENANCE;
            }
            else
            {
                _device.RfidOperatingMode = DDARfidOperatingMode.DDA_RFID_OP_MODE_DEFAULT;
            }
            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Set the license inside a thread to prevent the application from freezing.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Call parameters</param>
        private void AsyncSetLicense(object sender, DoWorkEventArgs e)
        {
            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
                _log.Debug(LogUtils.GetParamLog("sender", sender));
                _log.Debug(LogUtils.GetParamLog("e", e));
            }
            try
            {
                // A null argument makes ToString throw here; the outer catch logs it and neither
                // event is raised.
                var license = e.Argument.ToString();
                if (LicenseSetProgressChanged != null)
                {
                    // This is the only progress event for a license: it carries -1 and is raised
                    // once, before storing starts.
                    LicenseSetProgressChanged(this, new UpdateProgressChangedEventArgs(-1));
                }
                var retVal = false;
                try
                {
                    // Any exception from storing is swallowed without logging; retVal stays false,
                    // so LicenseSetFinished reports failure.
                    _device.StoreSignedLicense(license);
                    retVal = true;
                }
                catch
                {
                }
                if (LicenseSetFinished != null)
                {
                    LicenseSetFinished(this, new UpdateFinishedEventArgs(retVal));
                }
            }
            catch (Exception ex)
            {
                // Catches failures from reading the argument or from event subscribers, which run
                // on this worker thread.
                _log.Error(ex);
            }
        }

        /// <summary>
        /// Occurs when an asynchrone license storing operation has finished.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AsyncWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Unhooking before Dispose keeps this instance's handlers from staying attached to the
            // finished worker. That is the sender: _asyncWorker may already be a newer one.
            var worker = (BackgroundWorker)sender;
            worker.DoWork -= AsyncSetLicense;
            worker.RunWorkerCompleted -= AsyncWorker_RunWorkerCompleted;
            worker.Dispose();
        }
    }
}
