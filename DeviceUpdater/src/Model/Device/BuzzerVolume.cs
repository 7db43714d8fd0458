namespace DeviceUpdater.Model.Device
{
    /// <summary>
    /// Buzzer volume of a device. None means the volume could not be read.
    /// </summary>
    public enum BuzzerVolume
    {
        None,
        Off,
        Low,
        Medium,
        Loud
    }
}
