/*
 * Exception pairing a message with an integer error code that is read-only after construction.
 */
using System;

namespace SolreRel.SDK.NETStandard2_0.Devices
{
    public class SolrerelException : Exception
    {
        public int ErrorCode { get; }

        public SolrerelException(string message, int errorCode) : base(message)
        {
            ErrorCode = errorCode;
        }
    }
}
