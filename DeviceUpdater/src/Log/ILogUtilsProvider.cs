using System.Text;

namespace DeviceUpdater.Log
{
    /// <summary>
    /// Writes values of one registered type into a log line (see LogUtils.RegisterProvider).
    /// </summary>
    public interface ILogUtilsProvider
    {
        void GetString(StringBuilder sb, object value);
    }
}
