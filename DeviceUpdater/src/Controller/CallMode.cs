namespace DeviceUpdater.Controller
{
    /// <summary>
    /// How the program was started: the window (no arguments), /dup PACKAGE.dup or /dump FILE.
    /// </summary>
    public enum CallMode
    {
        Gui,
        Dup,
        Dump
    }

    /// <summary>
    /// Exit code of the Dup mode.
    /// </summary>
    public enum DupExitCode
    {
        Success = 0,
        NoDevice = 1,
        PackageUnreadable = 2,
        WrongDevice = 3,
        StepFailed = 4
    }

    /// <summary>
    /// Exit code of the Dump mode.
    /// </summary>
    public enum DumpExitCode
    {
        Success = 0,
        NoDevice = 1,
        FileNotWritten = 2
    }
}
