/*
 * Owns a native data object from Dll.DLIC_NewData that native license calls fill with output, and
 * exposes its contents as raw bytes or as text.
 */
using DeviceUpdater.GlobalException;
using System;

namespace DeviceUpdater.License
{
  public class Data : PropertyObject, IDisposable
  {
    private bool _disposedValue = false;

    #region IDisposable

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
      if (!_disposedValue)
      {
        // The handle is zeroed after deletion, and _disposedValue is set, so a later Dispose or
        // the finalizer never deletes the native object a second time.
        if (_handle != IntPtr.Zero)
        {
          Dll.DLIC_DeleteObject(_handle);
          _handle = IntPtr.Zero;
        }

        _disposedValue = true;
      }
    }
    ~Data() { Dispose(false); }
    #endregion

    public byte[] Buffer
    {
      get { return GetPropertyBuffer(PropertyKey.DATA_BUFFER); }
      set { SetPropertyBuffer(PropertyKey.DATA_BUFFER, value); }
    }

    public string Text
    {
      get { return GetPropertyString(PropertyKey.DATA_STRING); }
      set { SetPropertyString(PropertyKey.DATA_STRING, value); }
    }

    public Data() : base(Dll.DLIC_NewData()) { }
  }
}
