namespace Calrefen.Scan
{
    /// <summary>
    /// Provides access to device red/green/blue LED.
    /// </summary>
    /// <remarks>For device states, <see cref="LedUsage.Application"/> is required.</remarks>
    public class Led
    {
        /// <summary>
        /// Every property reads or writes the native device directly, and nothing is cached here.
        /// </summary>
        private Device device;
        internal Led(Device parent)
        {
            device = parent;
        }

        /// <summary>
        /// Resets the LED.
        /// </summary>
        public void Reset()
        {
            ScanApiNative.DeviceLedReset(device.handle);
        }

        /// <summary>
        /// Color of device LED.
        /// </summary>
        public Color Color
        {
            // Color is cast to and from int, so its numeric values must match the native
            // numbering.
            get { return (Color)(ScanApiNative.DeviceLedGetColor(device.handle)); }
            set { ScanApiNative.DeviceLedSetColor(device.handle, (int)value); }
        }
        /// <summary>
        /// Synchronous action duration in ms. Maximum is 1200.
        /// </summary>
        public int Duration
        {
            get { return ScanApiNative.DeviceLedGetDuration(device.handle); }
            // The 1200 ms maximum is not enforced here. Larger values are passed on unchanged.
            set { ScanApiNative.DeviceLedSetDuration(device.handle, value); }
        }
        /// <summary>
        /// Impulse high time in ms.
        /// <remarks>Has no effect if <see cref="LedOnDuringTest"/> is set.</remarks>
        /// </summary>
        public int HighTime
        {
            get { return ScanApiNative.DeviceLedGetHighTime(device.handle); }
            set { ScanApiNative.DeviceLedSetHighTime(device.handle, value); }
        }
        /// <summary>
        /// Impulse low time in ms.
        /// </summary>
        /// <remarks>Has no effect if <see cref="LedOnDuringTest"/> is set.</remarks>
        public int LowTime
        {
            get { return ScanApiNative.DeviceLedGetLowTime(device.handle); }
            set { ScanApiNative.DeviceLedSetLowTime(device.handle, value); }
        }
        /// <summary>
        /// Exclusion of device LED from usage.
        /// </summary>
        public LedUsage Usage
        {
            get { return (LedUsage)(ScanApiNative.DeviceLedGetUsage(device.handle)); }
            // LedUsage is cast to uint, so its numbering must match the native side.
            set { ScanApiNative.DeviceLedSetUsage(device.handle, (uint)value); }
        }
        /// <summary>
        /// Performs LED attributes immediately.
        /// </summary>
        /// <remarks>May take some microseconds up to seconds.</remarks>
        public void Perform()
        {
            // This applies only the LED settings, while Feedback.Perform drives both outputs in
            // one call.
            ScanApiNative.DeviceLedPerform(device.handle);
        }
    }
}
