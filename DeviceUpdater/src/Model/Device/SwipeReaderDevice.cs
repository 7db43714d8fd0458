/*
 * Drives a swipe reader through a SwipeReader object that ConnectDevice opens and that stays in
 * _reader until Disconnect. Configuration and firmware writes start their own named threads
 * instead of using the base StartUpdate. The configuration thread reports its result itself. The
 * firmware thread leaves the finished event to the update handler and reports only a thrown
 * exception as a failure.
 */
using Calrefen.SwipeReaderDevAPI;
using System;
using System.Text;
using System.Threading;
using log4net;

using DeviceUpdater.GlobalException;

namespace DeviceUpdater.Model.Device
{
  /// <summary>
  /// Device-specific implementation for swipe readers, driven through Calrefen.SwipeReaderDevAPI.
  /// The firmware is a text file written line by line; SwipeReaderUpdateInfoHandler reports the end.
  /// </summary>
  internal class SwipeReaderDevice : CalrefenDevice
  {
    private static readonly ILog _log = LogManager.GetLogger(typeof(SwipeReaderDevice));

    private SwipeReader _reader;

    /// <summary>
    /// Licences are unsupported, so these events are never raised.
    /// </summary>
    public override event EventHandler<UpdateFinishedEventArgs> LicenseSetFinished;
    public override event EventHandler<UpdateProgressChangedEventArgs> LicenseSetProgressChanged;

    public SwipeReaderDevice()
    {
      _deviceType = CalrefenDeviceTypes.SwipeReaderDevice;
      _deviceTypeNames = new[] { "Swipe Reader" };

      _supportsConfigGet = true;
      _supportsConfigSet = true;
      _supportsFirmware = true;

      _firmwareFileExtension = "hex";
      _configFileExtension = "txt";
    }

    protected override bool ConnectDevice()
    {
      var reader = new SwipeReader();
      // Open returns 0 on success; any other value counts as no reader, and the object that failed
      // to open is not kept.
      if (reader.Open() != 0)
      {
        return false;
      }
      _reader = reader;
      _vid = _reader.GetVid();
      _pid = _reader.GetPid();
      // The firmware version strings are stored as the reader returns them, and FirmwareMajor pads
      // them to eight characters.
      _firmwareMajorHex = _reader.GetFirmwareMajor();
      _firmwareMinorHex = _reader.GetFirmwareMinor();
      return true;
    }

    public override void GetDeviceInfo()
    {
      _firmwareCompileDateTime = _reader.GetCompileDate();
      _serialNo = _reader.GetSerialNumber();
    }

    public override void Disconnect()
    {
      if (_reader != null)
      {
        _reader.Close();
        _reader = null;
      }
      base.Disconnect();
    }

    public override byte[] GetConfig()
    {
      return _reader.GetConfiguration();
    }

    public override bool SetConfig(byte[] config)
    {
      new Thread(() =>
      {
        NotifyConfigUpdateProgressChanged(new UpdateProgressChangedEventArgs(-1));
        // A SetConfiguration result of 0 is reported as success, and any other value as failure.
        NotifyConfigUpdateFinished(new UpdateFinishedEventArgs(_reader.SetConfiguration(config) == 0));
      }) { Name = "ConfigUpdateThread" }.Start();
      return true;
    }

    /// <summary>
    /// The handler raises FirmwareUpdateFinished when the reader reports the last line.
    /// </summary>
    public override bool SetFirmware(byte[] firmware)
    {
      var handler = new SwipeReaderUpdateInfoHandler();
      handler.FirmwareUpdateFinished += (s, e) => NotifyFirmwareUpdateFinished(e);
      // Set before the thread starts, so durations logged during the update count from this call.
      LogHelper.UpdateStart = DateTime.Now;
      new Thread(() =>
      {
        try
        {
          // The firmware file is decoded as ASCII text, and the handler's FirmwareUpdateFinished
          // is forwarded to this device's event.
          _reader.UpdateFirmware(Encoding.ASCII.GetString(firmware), handler);
        }
        catch (Exception ex)
        {
          _log.Error(ex);
          NotifyFirmwareUpdateFinished(new UpdateFinishedEventArgs(false));
        }
      }) { Name = "FirmwareUpdateThread" }.Start();
      return true;
    }
  }
}
