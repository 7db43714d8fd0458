/*
 * Event data carrying a raw integer event code that callers may also overwrite.
 */
using System;

namespace SolreRel.SDK.NETStandard2_0.Devices
{
    public class ESeekM500EventArgs : EventArgs
    {
        public int iEvent { get; set; }

        public ESeekM500EventArgs(int piEvent)
        {
            iEvent = piEvent;
        }
    }
}
