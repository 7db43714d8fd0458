namespace Calrefen.Scan
{
    /// <summary>
    /// Provides access to device buzzer and LED.
    /// </summary>
    public class Feedback
    {
        private Device device;
        private Buzzer buzzer;
        private Led led;
        /// <summary>
        /// Buzzer and Led are created once here and share this device's handle for all later calls.
        /// </summary>
        internal Feedback(Device parent)
        {
            device = parent;
            buzzer = new Buzzer(parent);
            led = new Led(parent);
        }
        /// <summary>
        /// Buzzer access.
        /// </summary>
        public Buzzer Buzzer
        {
            get { return buzzer; }
        }
        /// <summary>
        /// LED access.
        /// </summary>
        public Led Led
        {
            get { return led; }
        }
        /// <summary>
        /// Resets buzzer and LED.
        /// </summary>
        public void Reset()
        {
            // The LED is reset before the buzzer, each through its own native call.
            led.Reset();
            buzzer.Reset();
        }
        /// <summary>
        /// Performs buzzer and LED attributes immediately.
        /// </summary>
        /// <remarks>May take some microseconds up to seconds.</remarks>
        public void Perform()
        {
            // One native call drives both outputs, instead of calling Led.Perform and
            // Buzzer.Perform in turn.
            ScanApiNative.DeviceFeedbackPerform(device.handle, 0x03);
        }
    }
}
