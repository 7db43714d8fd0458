/*
 * Finds the smart card reader that belongs to a device and sends APDUs to it through WinSCard. The
 * factory asks WinSCard for a reader name matching the device VID and PID, and builds an
 * RfidReader only when a name is found. The reader sets up a context in its constructor; Connect
 * must then open a reader handle before SendApdu can use it. Disconnect closes only the reader
 * handle, while Dispose releases both the reader handle and the context.
 */
using log4net;
using System;

using System.Reflection;

using DeviceUpdater.Controller;
using DeviceUpdater.Utils;

namespace DeviceUpdater.Model.Device
{
  public static class RfidReaderFactory
  {
    /// <summary>
    /// Creates a <see cref="RfidReader"/> instance if possible.
    /// </summary>
    /// <param name="calrefenDeviceVid">VID of the calrefen device.</param>
    /// <param name="calrefenDevicePid">PID of the calrefen device.</param>
    /// <returns>The <see cref="RfidReader"/> instance if the RFID reader has been created, else <c>null</c>.</returns>
    public static RfidReader CreateRfidReader(Int32 calrefenDeviceVid, Int32 calrefenDevicePid)
    {
      String rfidReaderName = "";

      rfidReaderName = WinSCard.GetReaderName(calrefenDeviceVid, calrefenDevicePid);

      // A null or empty name means no matching reader, and the factory returns null instead of a
      // reader.
      if (!String.IsNullOrEmpty(rfidReaderName))
      {
        var rfidReader = new RfidReader();

        rfidReader.ReaderName = rfidReaderName;

        return rfidReader;
      }

      return null;
    }
  }

  public class RfidReader : IDisposable
  {
    private static readonly ILog log = LogManager.GetLogger(typeof(RfidReader));

    private String readerName = "";

    public String ReaderName
    {
      get
      {
        return readerName;
      }
      set
      {
        readerName = value;
      }
    }

    /// <summary>
    /// Stays zero if establishing the context failed in the constructor, because that failure is
    /// only logged.
    /// </summary>
    private System.IntPtr contextHandle = System.IntPtr.Zero;

    private System.IntPtr readerHandle = System.IntPtr.Zero;

    public RfidReader()
    {
      if (log.IsDebugEnabled) { log.Debug(LogUtils.GetEnterLog(MethodBase.GetCurrentMethod())); }

      try
      {
        contextHandle = WinSCard.EstablishContext();
      }
      catch (System.Exception ex)
      {
        log.Error(ex);
      }

      if (log.IsDebugEnabled) { log.Debug(LogUtils.GetLeaveLog(MethodBase.GetCurrentMethod())); }
    }

    public void Connect()
    {
      if (log.IsDebugEnabled) { log.Debug(LogUtils.GetEnterLog(MethodBase.GetCurrentMethod())); }

      // The reader handle comes from the context, so Connect depends on the constructor having set
      // up a valid context.
      readerHandle = WinSCard.Connect(contextHandle, readerName);

      if (log.IsDebugEnabled) { log.Debug(LogUtils.GetLeaveLog(MethodBase.GetCurrentMethod())); }
    }

    public void Disconnect()
    {
      if (log.IsDebugEnabled) { log.Debug(LogUtils.GetEnterLog(MethodBase.GetCurrentMethod())); }

      WinSCard.Disconnect(readerHandle);

      // Zeroing the handle makes IsConnected report false and keeps Dispose from disconnecting a
      // second time.
      readerHandle = System.IntPtr.Zero;

      if (log.IsDebugEnabled) { log.Debug(LogUtils.GetLeaveLog(MethodBase.GetCurrentMethod())); }
    }

    public Boolean IsConnected()
    {
      if (log.IsDebugEnabled) { log.Debug(LogUtils.GetEnterLog(MethodBase.GetCurrentMethod())); }

      // This checks only that a handle is held locally; the reader is not queried.
      Boolean isConnected = (readerHandle != System.IntPtr.Zero);

      if (log.IsDebugEnabled) { log.Debug(LogUtils.GetLeaveLog(MethodBase.GetCurrentMethod(), isConnected)); }

      return isConnected;
    }

    public void SendApdu(byte[] apdu)
    {
      if (log.IsDebugEnabled) { log.Debug(LogUtils.GetEnterLog(MethodBase.GetCurrentMethod())); }

      WinSCard.SendApdu(readerHandle, apdu);

      if (log.IsDebugEnabled) { log.Debug(LogUtils.GetLeaveLog(MethodBase.GetCurrentMethod())); }
    }

    #region IDisposable Members

    public void Dispose()
    {
      if (log.IsDebugEnabled) { log.Debug(LogUtils.GetEnterLog(MethodBase.GetCurrentMethod())); }

      // The reader handle is released before the context it was opened from, and each handle is
      // zeroed so repeated Dispose calls do nothing further.
      if (readerHandle != System.IntPtr.Zero)
      {
        WinSCard.Disconnect(readerHandle);
        readerHandle = System.IntPtr.Zero;
      }

      if (contextHandle != System.IntPtr.Zero)
      { 
        WinSCard.ReleaseContext(contextHandle);
        contextHandle = System.IntPtr.Zero;
      }
    }

    #endregion
  }
}
