using System;

namespace Calrefen.Scan
{
    /// <summary>
    /// Access to a device's EEPROM, bound to the device handle it was created with.
    /// </summary>
    public class Eeprom
    {
        private IntPtr handle;
        internal Eeprom(IntPtr deviceHandle)
        {
            handle = deviceHandle;
        }
    }
}
