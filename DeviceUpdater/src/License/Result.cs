namespace DeviceUpdater.License
{
    /// <summary>
    /// Status code of every licensing library call; anything but SUCCESS is a failure whose text
    /// DLIC_GetLastErrorMessage gives.
    /// </summary>
    public enum Result
    {
        SUCCESS = 0,
        INVALID_HANDLE = 1,
        INVALID_ARGUMENT = 2,
        UNKNOWN_PROPERTY = 3,
        BUFFER_TOO_SMALL = 4
    }

    /// <summary>
    /// Level of a message handed to Dll.LogHandler.
    /// </summary>
    public enum LogLevel
    {
        Error = 0,
        Warning = 1,
        Info = 2,
        Debug = 3
    }
}
