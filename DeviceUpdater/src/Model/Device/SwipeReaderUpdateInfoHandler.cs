/*
 * Receives firmware update callbacks from the swipe reader library and logs the current line,
 * total lines, status and seconds elapsed since LogHelper.UpdateStart. When the finished flag is
 * nonzero it resets that start time and raises FirmwareUpdateFinished, reporting any nonzero
 * success value as true. The finished flag is passed back unchanged as the return value.
 */
using Calrefen.SwipeReaderDevAPI;
using System;
using log4net;

using DeviceUpdater.Utils;
using DeviceUpdater.GlobalException;

namespace DeviceUpdater.Model.Device
{
  public class SwipeReaderUpdateInfoHandler : UpdateInfoHandler
  {
    private static readonly ILog _log = LogManager.GetLogger(typeof(SwipeReaderUpdateInfoHandler));

    public event EventHandler<UpdateFinishedEventArgs> FirmwareUpdateFinished;
    public event EventHandler<UpdateProgressChangedEventArgs> FirmwareUpdateProgressChanged;

    public override int OnEvent(int nCurrentLine, int nLines, int finishedIn, int success, SWIGTYPE_p_void optional)
    {
      // only debugging
      _log.Info("UpdateInfo line: " + nCurrentLine + "/" + nLines +
        "; finished: " + Convert.ToBoolean(finishedIn) + " success: " +
        Convert.ToBoolean(success) + " duration: " +
        DateTime.Now.Subtract(LogHelper.UpdateStart).TotalSeconds + "s");

      // end of update
      if (Convert.ToBoolean(finishedIn))
      {
        // new DateTime() is DateTime.MinValue, which clears the start time shared through
        // LogHelper until the next update sets it.
        LogHelper.UpdateStart = new DateTime();

        if (FirmwareUpdateFinished != null)
        {
          FirmwareUpdateFinished(this, new UpdateFinishedEventArgs(Convert.ToBoolean(success)));
        }
      }

      // The incoming finished flag is passed back to the library unchanged.
      return finishedIn;
    }
  }
}
