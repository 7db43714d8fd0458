namespace DeviceUpdater.Model.Device
{
    /// <summary>
    /// The kinds of device the program drives, one per device class.
    /// </summary>
    public enum CalrefenDeviceTypes
    {
        Id1Scanner,
        Penta4XDevice,
        QueueBusterDevice,
        SwipeReaderDevice,
        PageScanDevice
    }
}
