/*
 * Configures the shared DDevApiDevice base for ID-1 scanners with device path patterns, USB ids
 * and capability flags, and routes RFID mode switching and license handling through the underlying
 * _device. License reads run synchronously and return null on any error. License writes run on a
 * BackgroundWorker: SetLicense starts it and returns at once, AsyncSetLicense raises an
 * indeterminate progress event, stores the license and raises LicenseSetFinished with the outcome,
 * and the completion handler detaches and disposes the finished worker.
 */
using Calrefen.DDA;
using DeviceUpdater.GlobalException;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;

using log4net;

using DeviceUpdater.Utils;

namespace DeviceUpdater.Model.Device
{
  /// <summary>
  /// Device-specific implementation for ID-1 scanners
  /// </summary>
  internal class Id1Device : DDevApiDevice
  {
    private static readonly ILog _log = LogManager.GetLogger(typeof(Id1Device));

    /// <summary>
    /// Both events are raised only from AsyncSetLicense, which runs on the worker's thread-pool
    /// thread, so UI subscribers must marshal back to their own thread.
    /// </summary>
    public override event EventHandler<UpdateFinishedEventArgs> LicenseSetFinished;
    public override event EventHandler<UpdateProgressChangedEventArgs> LicenseSetProgressChanged;

    /// <summary>
    /// Creates a new Id1Device instance
    /// </summary>
    public Id1Device() : base("ID1\\*", "ID1\\")
    {
      _deviceType = CalrefenDeviceTypes.Id1Scanner;
      _deviceTypeNames = new[] { "ID-1 GO" };

      // These are the USB vendor and product ids for this device type, written in hexadecimal.
      _vid = 0x1ABE;
      _pid = 0x0400;

      // Capability flags read through the base class; display, font and clock operations are
      // switched off for this device.
      _supportsConfigGet = true;
      _supportsConfigSet = true;
      _supportsFirmware = true;
      _supportsBootloader = true;
      _supportsEeprom = true;
      _supportsDisplay = false;
      _supportsFont = false;
      _supportsClock = false;
      _supportsScrMaintenance = true;
      _hasSerialNumber = true;

      _supportsReboot = true;

      _supportsLicense = true;

      // Configuration files use the "ini" extension and are not validated before use.
      _configFileExtension = "ini";
      _canValidateConfigurationFile = false;
    }

        public override void SwitchScrMode(bool maintenance)
        {
            if (_log.IsDebugEnabled) { _log.Debug(LogUtils.GetEnterLog(MethodBase.GetCurrentMethod())); }
            if (_log.IsDebugEnabled) { _log.Debug(LogUtils.GetParamLog("maintenance", maintenance)); }

            // true selects the Maintenance RFID operating mode and false selects Driver mode; no
            // other mode can be chosen here.
            if (maintenance)
            {
                _device.RfidOperatingMode = DDARfidOperatingMode.Maintenance;
            }
            else
            {
                _device.RfidOperatingMode = DDARfidOperatingMode.Driver;
            }

            if (_log.IsDebugEnabled) { _log.Debug(LogUtils.GetLeaveLog(MethodBase.GetCurrentMethod())); }
        }

    #region Licenses
    public override Guid[] GetLicenseGuids()
    {
      if (_log.IsDebugEnabled) { _log.Debug(LogUtils.GetEnterLog(MethodBase.GetCurrentMethod())); }

      // The GUIDs are the keys of _device.Licenses, returned in that collection's enumeration
      // order.
      List<Guid> guids = new List<Guid>();
      foreach (var lic in _device.Licenses)
      {
        guids.Add(lic.Key);
      }

      Guid[] result = guids.ToArray();

      if (_log.IsDebugEnabled) { _log.Debug(LogUtils.GetLeaveLog(MethodBase.GetCurrentMethod(), result)); }
      return result;
    }

    public override string ShowLicense(Guid guid)
    {
      if (_log.IsDebugEnabled) { _log.Debug(LogUtils.GetEnterLog(MethodBase.GetCurrentMethod())); }
      if (_log.IsDebugEnabled) { _log.Debug(LogUtils.GetParamLog("guid", guid)); }

      string result = null;

      // Any exception is logged and swallowed, so callers get null when the license could not be
      // retrieved.
      try
      {
        result = _device.RetrieveBulkLicense(guid);
      }
      catch(Exception ex)
      {
        _log.Error(ex);
      }

      if (_log.IsDebugEnabled) { _log.Debug(LogUtils.GetLeaveLog(MethodBase.GetCurrentMethod(), result)); }

      return result;
    }

    public override bool SetLicense(string license)
    {
      if (_log.IsDebugEnabled) { _log.Debug(LogUtils.GetEnterLog(MethodBase.GetCurrentMethod())); }
      if (_log.IsDebugEnabled) { _log.Debug(LogUtils.GetParamLog("license", license)); }

      bool result = false;

      // Each call creates a new worker and stores it in _asyncWorker, replacing the reference to
      // any earlier worker that may still be running.
      try
      {
        _asyncWorker = new BackgroundWorker();
        _asyncWorker.DoWork += new DoWorkEventHandler(AsyncSetLicense);
        _asyncWorker.RunWorkerCompleted +=
          new RunWorkerCompletedEventHandler(AsyncWorker_RunWorkerCompleted);
        _asyncWorker.RunWorkerAsync(license);
        // true only means the worker was started; whether the license was actually stored is
        // reported later through LicenseSetFinished.
        result = true;
      }
      catch(Exception ex)
      {
        _log.Error(ex);
      }

      if (_log.IsDebugEnabled) { _log.Debug(LogUtils.GetLeaveLog(MethodBase.GetCurrentMethod(), result)); }

      return result;
    }

    private void AsyncSetLicense(object sender, DoWorkEventArgs e)
    {
      if(_log.IsDebugEnabled ){_log.Debug(LogUtils.GetEnterLog(MethodBase.GetCurrentMethod()));}
      if(_log.IsDebugEnabled ){_log.Debug(LogUtils.GetParamLog("sender", sender));}
      if(_log.IsDebugEnabled ){_log.Debug(LogUtils.GetParamLog("e", e));}
      
      try
      {
        // e.Argument is the license string passed to RunWorkerAsync in SetLicense.
        var license = e.Argument.ToString();

        if (LicenseSetProgressChanged != null) // indicate indeterminate progress
        {
          LicenseSetProgressChanged(this, new UpdateProgressChangedEventArgs(-1));
        }

        bool success = false;

        // Any failure while storing is swallowed without logging, so it reaches subscribers only
        // as success false.
        try
        {
          _device.StoreSignedLicense(license);
          success = true;
        }
        catch
        {
        }

        if (LicenseSetFinished != null)
        {
          // A null check is needed because raising an event that has no subscribers would throw.
          LicenseSetFinished(this, new UpdateFinishedEventArgs(success));
        }
      }
      catch (Exception ex)
      {
        _log.Error(ex);
      }
    }

    /// <summary>
    /// Detaches both handlers and disposes the finished worker (the sender, as _asyncWorker may
    /// already be a newer one) so it no longer references this device. Removing a new delegate
    /// works because delegates compare equal by target and method.
    /// </summary>
    private void AsyncWorker_RunWorkerCompleted(object sender,
      RunWorkerCompletedEventArgs e)
    {
      var worker = (BackgroundWorker)sender;
      worker.DoWork -= new DoWorkEventHandler(AsyncSetLicense);
      worker.RunWorkerCompleted -=
        new RunWorkerCompletedEventHandler(AsyncWorker_RunWorkerCompleted);
      worker.Dispose();
    }
    #endregion
  }
}
