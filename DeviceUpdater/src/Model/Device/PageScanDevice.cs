/*
 * Drives the page scanner through the static Calrefen.FullPage Api, which keeps the connection
 * itself, so this class holds no handle and uses _connected to decide whether to disconnect.
 * ConnectDevice reads the ids and firmware version. GetDeviceInfo then reads the text information
 * and sets clock, buzzer and display support from the reported feature flags. Configuration,
 * firmware, bootloader and licence writes go through a local StartUpdate that reports
 * indeterminate progress first and leaves the finished event to the base worker. Display, buzzer
 * and clock calls run directly on the caller's thread.
 */
using System;
using System.Drawing;
using Calrefen.FullPage;
using log4net;

namespace DeviceUpdater.Model.Device
{
    /// <summary>
    /// The page scanner, driven through Calrefen.FullPage.Api. Clock, buzzer and display follow
    /// the features the device reports.
    /// </summary>
    internal class PageScanDevice : CalrefenDevice
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(PageScanDevice));

        public override event EventHandler<UpdateFinishedEventArgs> LicenseSetFinished;
        public override event EventHandler<UpdateProgressChangedEventArgs> LicenseSetProgressChanged;

        public PageScanDevice()
        {
            _deviceType = CalrefenDeviceTypes.PageScanDevice;
            // The constructor fixes these capabilities; clock, buzzer and display support are
            // decided later in GetDeviceInfo.
            _deviceTypeNames = new[] { "Page Scanner" };

            _supportsConfigGet = true;
            _supportsConfigSet = true;
            _supportsFirmware = true;
            _supportsBootloader = true;
            _supportsEeprom = true;
            _hasSerialNumber = true;
            _supportsLicense = true;

            _firmwareFileExtension = "hex";
            _configFileExtension = "cfg";
        }

        protected override bool ConnectDevice()
        {
            // Checking first lets a missing scanner return false instead of reaching
            // ConnectToDevice.
            if (!Api.IsDevicePlugged())
            {
                return false;
            }
            Api.ConnectToDevice();
            var info = Api.GetDeviceInfo();
            // The ushort cast keeps both ids in the range 0..65535.
            _vid = (ushort)info.Vid;
            _pid = (ushort)info.Pid;
            // Formatted with "X8" as for the other devices, so a version of 0 reads "00000000".
            _firmwareMajorHex = Api.GetProperty(PropertyKey.DeviceFirmwareVersionMajor, 0u).ToString("X8");
            _firmwareMinorHex = Api.GetProperty(PropertyKey.DeviceFirmwareVersionMinor, 0u).ToString("X8");
            return true;
        }

        public override void GetDeviceInfo()
        {
            var info = Api.GetDeviceInfo();
            // The compile date and time arrive as separate values and are joined with one space.
            _firmwareCompileDateTime = info.CompileDate + " " + info.CompileTime;
            _serialNo = Api.GetProperty(PropertyKey.DeviceSerialNumber, "");
            _prodId = Api.GetProperty(PropertyKey.DeviceProductionId, "");
            // HasFlag is true only when every bit of the given flag is set in Features.
            _supportsClock = info.Features.HasFlag(DeviceInfoFlags.RealTimeClock);
            _supportsBuzzer = info.Features.HasFlag(DeviceInfoFlags.ExternalBuzzer);
            _supportsDisplay = info.Features.HasFlag(DeviceInfoFlags.GraphicalDisplay);
        }

        public override void Disconnect()
        {
            // The Api is told to disconnect only when a connection was made, because there is no
            // handle to check.
            if (_connected)
            {
                Api.DisconnectFromDevice();
            }
            base.Disconnect();
        }

        #region updates
        /// <summary>
        /// The API reports no progress, so progress is indeterminate (-1) until the finished event.
        /// </summary>
        private bool StartUpdate(Action update, Action<UpdateProgressChangedEventArgs> progress, Action<UpdateFinishedEventArgs> finished)
        {
            // This call resolves to the base StartUpdate. Both the -1 progress event and the
            // update run on its worker thread, and an exception from either is logged and reported
            // as a failure.
            return StartUpdate(() =>
            {
                progress(new UpdateProgressChangedEventArgs(-1));
                update();
            }, finished);
        }

        public override byte[] GetConfig()
        {
            return Api.GetPentaConfig();
        }

        public override bool SetConfig(byte[] config)
        {
            return StartUpdate(() => Api.SetPentaConfig(config), NotifyConfigUpdateProgressChanged, NotifyConfigUpdateFinished);
        }

        /// <summary>The firmware is an Intel HEX file.</summary>
        public override bool SetFirmware(byte[] firmware)
        {
            return StartUpdate(() => Api.UpdateFirmware(firmware), NotifyFirmwareUpdateProgressChanged, NotifyFirmwareUpdateFinished);
        }

        public override bool SetBootloader(byte[] bootloader)
        {
            return StartUpdate(() => Api.UpdateDevice(DeviceUpdateType.Bootloader, bootloader), NotifyBootloaderUpdateProgressChanged, NotifyBootloaderUpdateFinished);
        }
        #endregion

        #region licences
        public override bool SetLicense(string license)
        {
            // The base class has no Notify method for licence events, so these lambdas raise this
            // class's events directly.
            return StartUpdate(() => Api.License.Store(license), e =>
            {
                if (LicenseSetProgressChanged != null)
                {
                    LicenseSetProgressChanged(this, e);
                }
            }, e =>
            {
                if (LicenseSetFinished != null)
                {
                    LicenseSetFinished(this, e);
                }
            });
        }

        public override Guid[] GetLicenseGuids()
        {
            return Api.License.Guids;
        }

        /// <summary>Null when the licence cannot be read, as for the other devices.</summary>
        public override string ShowLicense(Guid guid)
        {
            try
            {
                return Api.License.Retrieve(guid);
            }
            catch (Exception e)
            {
                // Callers must treat null as a licence that cannot be read.
                _log.Error(e);
                return null;
            }
        }
        #endregion

        #region display
        public override bool StoreDisplayImage(string fileName, int bitmapIndex, int subIndex)
        {
            try
            {
                // Disposing the Image releases the file, which Image.FromFile keeps open for as
                // long as the image exists.
                using (var image = Image.FromFile(fileName))
                {
                    Api.StoreDisplay(bitmapIndex, subIndex, image);
                }
                return true;
            }
            catch (Exception e)
            {
                _log.Error(e);
                return false;
            }
        }

        /// <summary>An empty slot cannot be shown; that is logged, not thrown.</summary>
        public override void UseDisplayImage(int bitmapIndex, int subIndex)
        {
            try
            {
                // Only PsaException is caught; any other exception reaches the caller.
                Api.ShowDisplay(bitmapIndex, subIndex);
            }
            catch (Calrefen.FullPage.PsaException e)
            {
                _log.Error(e);
            }
        }

        public override void ClearDisplayImage(int bitmapIndex, int subIndex)
        {
            Api.ClearDisplay(bitmapIndex, subIndex);
        }
        #endregion

        #region buzzer and clock
        /// <summary>
        /// The device's volume byte in steps: 0 Off, up to 33 Low, up to 66 Medium, above Loud.
        /// </summary>
        public override BuzzerVolume GetBuzzerVolume()
        {
            // For example, 0 gives Off, 33 gives Low, 50 gives Medium and 67 gives Loud; this
            // method never returns None.
            byte volume = Api.GetBuzzer().Volume;
            return volume == 0 ? BuzzerVolume.Off : volume <= 33 ? BuzzerVolume.Low : volume <= 66 ? BuzzerVolume.Medium : BuzzerVolume.Loud;
        }

        public override void SetBuzzerVolume(BuzzerVolume volume)
        {
            // Reading the current settings first keeps the buzzer's other settings and changes
            // only Volume.
            var settings = Api.GetBuzzer();
            // (int)volume - 1 maps Off..Loud (1..4) to indexes 0..3, so Medium (3) stores 66. None
            // (0) gives index -1, and the array access throws IndexOutOfRangeException.
            settings.Volume = new byte[] { 0, 33, 66, 100 }[(int)volume - 1];
            Api.SetBuzzer(settings);
        }

        // The device clock keeps UTC; the window shows and sets the PC's local time.
        public override DateTime GetDeviceClock()
        {
            // ToLocalTime treats a value whose Kind is Unspecified as UTC.
            return Api.GetRealTimeClock().ToLocalTime();
        }

        public void SetDeviceClock(DateTime dateTime)
        {
            // Not an override, because the base class has no clock setter. ToUniversalTime treats
            // a value whose Kind is Unspecified as local time and leaves a Utc value unchanged.
            Api.SetRealTimeClock(dateTime.ToUniversalTime());
        }
        #endregion
    }
}
