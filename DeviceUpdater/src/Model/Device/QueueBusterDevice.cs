/*
 * Configures the shared DDevApiDevice base for QUEUE Buster devices with device path patterns, USB
 * vendor and product ids, and capability flags that turn display and font support on and licensing
 * off.
 */
using System;
using Calrefen.DDA;

using DeviceUpdater.GlobalException;
using DeviceUpdater.Utils;

namespace DeviceUpdater.Model.Device
{
  /// <summary>
  /// Device-specific implementation for QUEUE Buster devices
  /// </summary>
  internal class QueueBusterDevice : DDevApiDevice
  {
    /// <summary>
    /// Only this class can raise these events, and nothing in it does, consistent with licensing
    /// being switched off.
    /// </summary>
    public override event EventHandler<UpdateFinishedEventArgs> LicenseSetFinished;
    public override event EventHandler<UpdateProgressChangedEventArgs> LicenseSetProgressChanged;

    /// <summary>
    /// Creates a new QueueBusterDevice instance
    /// </summary>
    public QueueBusterDevice() : base("BGR\\*", "BGR\\")
    {
      _deviceType = CalrefenDeviceTypes.QueueBusterDevice;
      _deviceTypeNames = new[] { "QUEUE Buster" };

      _vid = 0x1ABE;
      _pid = 0x0202;

      _supportsDisplay = true;
      _supportsFont = true;
      _supportsLicense = false;
    }
  }
}
