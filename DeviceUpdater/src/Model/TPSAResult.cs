namespace DeviceUpdater.Model
{
    /// <summary>
    /// Result codes of PageScanApi.dll; 0 is success, any other code a failure.
    /// </summary>
    public enum TPSAResult : int
    {
        Ok = 0,
        Fail = 1
    }
}
