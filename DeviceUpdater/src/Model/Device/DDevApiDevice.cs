/*
 * Adapts a Calrefen.DDA DDADevice to the CalrefenDevice model. ConnectDevice finds and opens the
 * device and keeps it in _device, which GetDeviceInfo, the update methods and the display and
 * buzzer methods all use. These methods therefore need a successful Connect first, and _device is
 * null again after Disconnect. Every Set* update packs its data into one DDADeviceData and hands
 * it to UpdateDeviceData on the base class's worker thread, and the library's progress callback is
 * forwarded to the matching progress event.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using Calrefen.DDA;
using DeviceUpdater.Utils;
using log4net;

namespace DeviceUpdater.Model.Device
{
    /// <summary>
    /// Base of the devices driven through Calrefen.DDA. The subclass names its device path
    /// pattern and prefix and sets its capability flags; serial number, production id, buzzer,
    /// RFID reader and barcode reader come from what the device reports.
    /// </summary>
    internal abstract class DDevApiDevice : CalrefenDevice
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(DDevApiDevice));

        /// <summary>
        /// Enumerate filters device paths by the pattern; the first path that starts with the
        /// prefix, compared without regard to case, is the one opened.
        /// </summary>
        private readonly string _devicePathPattern;
        private readonly string _devicePathPrefix;

        protected DDADevice _device;
        protected BackgroundWorker _asyncWorker;

        /// <summary>
        /// Capabilities every DDA device has unless the subclass says otherwise.
        /// </summary>
        protected DDevApiDevice(string devicePathPattern, string devicePathPrefix)
        {
            _devicePathPattern = devicePathPattern;
            _devicePathPrefix = devicePathPrefix;

            // The subclass constructor runs after this one, so it can change any of these flags.
            _supportsConfigGet = true;
            _supportsConfigSet = true;
            _supportsFirmware = true;
            _supportsEeprom = true;
            _supportsReboot = true;
            _canValidateConfigurationFile = true;
        }

        /// <summary>
        /// Opens the first plugged device whose path matches and reads its firmware version.
        /// </summary>
        /// <returns>False when no such device is plugged.</returns>
        protected override bool ConnectDevice()
        {
            // The IsDebugEnabled check keeps the enter and leave messages from being built when
            // debug logging is off.
            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetEnterLog(MethodBase.GetCurrentMethod()));
            }
            // Only the first match is opened; when several devices of this kind are plugged in,
            // the order Enumerate returns decides which one.
            var path = DDADevice.Enumerate(_devicePathPattern)
                .FirstOrDefault(p => p.StartsWith(_devicePathPrefix, StringComparison.OrdinalIgnoreCase));
            var connected = false;
            if (path != null)
            {
                _device = new DDADevice(path);
                _vid = _device.VendorId;
                _pid = _device.ProductId;
                // "X8" gives eight uppercase hex digits; for example, 258 becomes "00000102", so
                // FirmwareMajor has nothing to pad.
                _firmwareMajorHex = _device.FirmwareVersionMajor.ToString("X8");
                _firmwareMinorHex = _device.FirmwareVersionMinor.ToString("X8");
                connected = true;
            }
            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetLeaveLog(MethodBase.GetCurrentMethod(), connected));
            }
            return connected;
        }

        public override void Disconnect()
        {
            if (_device != null)
            {
                // Close releases the device before base.Disconnect clears the flag, and setting
                // _device to null makes a second Disconnect skip this step.
                _device.Close();
                _device = null;
            }
            base.Disconnect();
        }

        public override void GetDeviceInfo()
        {
            // Reads through _device, so this must follow a successful ConnectDevice.
            _firmwareCompileDateTime = _device.FirmwareCompileDate;
            _serialNo = _device.SerialNumber;
            _prodId = _device.ProductionId;
            _barcodeFirmwareVersion = _device.BarcodeFirmwareVersion;
            // Barcode firmware updates are offered only when the device reports a non-empty
            // barcode firmware version.
            _supportsBarcodeFirmwareUpdate = _barcodeFirmwareVersion != "";
            _supportsBuzzer = _device.HasBuzzer;
            _hasRfidReader = _device.HasRfidReader;
        }

        #region updates
        protected void OnFirmwareProgress(int progress)
        {
            NotifyFirmwareUpdateProgressChanged(new UpdateProgressChangedEventArgs(progress));
        }

        public override byte[] GetConfig()
        {
            return _device.GetConfiguration();
        }

        public override bool SetConfig(byte[] config)
        {
            // The configuration is the only member of DDADeviceData that is filled in, and the
            // library's progress values are passed on unchanged.
            return StartUpdate(() => _device.UpdateDeviceData(new DDADeviceData { Configuration = config },
                p => NotifyConfigUpdateProgressChanged(new UpdateProgressChangedEventArgs(p))), NotifyConfigUpdateFinished);
        }

        public override bool SetFirmware(byte[] firmware)
        {
            // Reboot follows _rebootAfterFirmwareUpdate, which is true unless a subclass clears
            // it.
            return StartUpdate(() => _device.UpdateDeviceData(new DDADeviceData { Firmware = firmware, Reboot = _rebootAfterFirmwareUpdate },
                OnFirmwareProgress), NotifyFirmwareUpdateFinished);
        }

        public override bool SetFirmwareStream(Stream firmware)
        {
            return StartUpdate(() => _device.UpdateDeviceData(new DDADeviceData { FirmwareStream = firmware, Reboot = _rebootAfterFirmwareUpdate },
                OnFirmwareProgress), NotifyFirmwareUpdateFinished);
        }

        public override bool SetBootloader(byte[] bootloader)
        {
            // Bootloader writes always ask for a reboot.
            return StartUpdate(() => _device.UpdateDeviceData(new DDADeviceData { Bootloader = bootloader, Reboot = true },
                p => NotifyBootloaderUpdateProgressChanged(new UpdateProgressChangedEventArgs(p))), NotifyBootloaderUpdateFinished);
        }

        public override bool SetRfidConfig(XDocument rfidConfig)
        {
            // XDocument.ToString() writes the XML without its declaration, and the text is sent as
            // UTF-8 bytes.
            return StartUpdate(() => _device.UpdateDeviceData(new DDADeviceData { RfidConfiguration = Encoding.UTF8.GetBytes(rfidConfig.ToString()) },
                p => NotifyRfidConfigUpdateProgressChanged(new UpdateProgressChangedEventArgs(p))), NotifyRfidConfigUpdateFinished);
        }
        #endregion

        #region display
        public override bool SetFont(string fileName)
        {
            try
            {
                // Any exception, whether from a missing or unreadable file or from the device, is
                // logged and turned into false.
                _device.StoreFont(File.ReadAllBytes(fileName));
                return true;
            }
            catch (Exception e)
            {
                _log.Error(e);
                return false;
            }
        }

        public override bool StoreDisplayImage(string fileName, int bitmapIndex, int subIndex)
        {
            try
            {
                _device.StoreDisplayImage(File.ReadAllBytes(fileName), bitmapIndex, subIndex);
                return true;
            }
            catch (Exception e)
            {
                _log.Error(e);
                return false;
            }
        }

        public override void UseDisplayImage(int bitmapIndex, int subIndex)
        {
            // Unlike the store methods, these two pass exceptions from the library on to the
            // caller.
            _device.UseDisplayImage(bitmapIndex, subIndex);
        }

        public override void ClearDisplayImage(int bitmapIndex, int subIndex)
        {
            _device.ClearDisplayImage(bitmapIndex, subIndex);
        }
        #endregion

        public override BuzzerVolume GetBuzzerVolume()
        {
            // Converts by name: the DDA volume's name must also be a BuzzerVolume name, or
            // Enum.Parse throws ArgumentException.
            return (BuzzerVolume)Enum.Parse(typeof(BuzzerVolume), _device.BuzzerVolume.ToString());
        }

        public override void SetBuzzerVolume(BuzzerVolume volume)
        {
            // The same by-name conversion in the other direction; a BuzzerVolume with no
            // DDABuzzerVolume of the same name throws ArgumentException.
            _device.BuzzerVolume = (DDABuzzerVolume)Enum.Parse(typeof(DDABuzzerVolume), volume.ToString());
        }

        public override void Reboot()
        {
            _device.Reboot();
        }
    }
}
