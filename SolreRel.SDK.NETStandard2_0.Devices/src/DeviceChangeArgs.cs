/*
 * Event data reporting a device handle and whether that device came online or went offline, both
 * fixed once constructed.
 */
using SolreRel.SDK.Devices;
using System;

namespace SolreRel.SDK.NETStandard2_0.Devices
{
    public class DeviceChangeArgs : EventArgs

    {
        public nint Handle
        {
            get;
            private set;
        }

        public bool IsOnline
        {
            get;
            private set;
        }

        /// <summary>
        /// A mode of true sets IsOnline, and false marks the device offline.
        /// </summary>
        public DeviceChangeArgs(nint handle, bool mode)
        {
            Handle = handle;
            IsOnline = mode;
        }
    }
}
