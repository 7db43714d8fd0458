namespace DeviceUpdater.Utils
{
    /// <summary>
    /// 동기화에 사용되는 객체 모음
    /// </summary>
    public static class Sync
    {
        /// <summary>
        /// Shared lock object. Only code that locks on it is serialized.
        /// </summary>
        public static object ScanAndConnectFinishMutex = new object();
    }
}
