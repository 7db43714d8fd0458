namespace Calrefen.Scan
{
    /// <summary>
    /// Provides access to device buzzer.
    /// </summary>
    public class Buzzer
    {
        /// <summary>
        /// Each property goes straight to the native device, so values are read and written live
        /// rather than cached in this object.
        /// </summary>
        private Device device;
        internal Buzzer(Device parent)
        {
            device = parent;
        }
        /// <summary>
        /// Resets the buzzer.
        /// </summary>
        /// <remarks>Resets buzzer configuration to application defaults.</remarks>
        public void Reset()
        {
            ScanApiNative.DeviceBuzzerReset(device.handle);
        }

        /// <summary>
        /// Buzzer volume.
        /// </summary>
        public int Volume
        {
            // The volume value is passed through unchanged, and no range is checked here.
            get { return ScanApiNative.DeviceBuzzerGetVolume(device.handle); }
            set { ScanApiNative.DeviceBuzzerSetVolume(device.handle, value); }
        }
        /// <summary>
        /// Buzz frequency in Hz.
        /// </summary>
        public int Frequency
        {
            get { return ScanApiNative.DeviceBuzzerGetFrequency(device.handle); }
            set { ScanApiNative.DeviceBuzzerSetFrequency(device.handle, value); }
        }
        /// <summary>
        /// Synchronous action duration in ms. Maximum is 1200.
        /// </summary>
        public int Duration
        {
            get { return ScanApiNative.DeviceBuzzerGetDuration(device.handle); }
            // The 1200 ms maximum is not enforced here. Larger values reach the native side
            // unchanged.
            set { ScanApiNative.DeviceBuzzerSetDuration(device.handle, value); }
        }
        /// <summary>
        /// Impulse high time in ms.
        /// </summary>
        public int HighTime
        {
            get { return ScanApiNative.DeviceBuzzerGetHighTime(device.handle); }
            set { ScanApiNative.DeviceBuzzerSetHighTime(device.handle, value); }
        }
        /// <summary>
        /// Impulse low time in ms.
        /// </summary>
        public int LowTime
        {
            get { return ScanApiNative.DeviceBuzzerGetLowTime(device.handle); }
            set { ScanApiNative.DeviceBuzzerSetLowTime(device.handle, value); }
        }
        /// <summary>
        /// Duty cycle in percent.
        /// </summary>
        /// <remarks>Internal high time interval increased/decreased by minimum 1ms.</remarks>
        public int DutyCycle
        {
            get { return ScanApiNative.DeviceBuzzerGetDutyCycle(device.handle); }
            // Because a change moves the internal high time in whole milliseconds, HighTime may
            // read back a different value afterwards.
            set { ScanApiNative.DeviceBuzzerSetDutyCycle(device.handle, value); }
        }
        /// <summary>
        /// Performs buzzer attributes immediately
        /// </summary>
        /// <remarks>May take some microseconds up to seconds.</remarks>
        public void Perform()
        {
            // Set the timing properties first, because this call applies what is currently
            // configured.
            ScanApiNative.DeviceBuzzerPerform(device.handle);
        }
    }
}
