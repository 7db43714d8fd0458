/*
 * Exception for PageScanApi failures that keeps a TPSAResult code in _result. That code defaults
 * to Fail and is set only by the (TPSAResult, message) constructor. The Assert overloads throw
 * when a result is not success, and fill a missing message from the native last-error text.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Text;

namespace DeviceUpdater.Model
{
    public class PsaException : Exception, ISerializable
    {
        public TPSAResult _result = TPSAResult.Fail;

        #region import
        [DllImport(@"PageScanApi.dll", CharSet = CharSet.Ansi)]
        internal static extern void GetLastPSAError(ref TPSAResult OutError, [MarshalAs(UnmanagedType.LPStr)] StringBuilder OutMessage, int MaxMessageLength);
        #endregion

        #region constructor
        public PsaException()
        {
        }
        public PsaException(string message) : base(message)
        {
        }
        /// <summary>
        /// A null message falls back to the enum value's name, e.g. a result of Fail gives the
        /// message "Fail".
        /// </summary>
        public PsaException(TPSAResult result, string message = null) : base(message ?? result.ToString())
        {
            _result = result;
        }

        public PsaException(string message, PsaException inner) : base(message, inner)
        {
        }

        protected PsaException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
        #endregion

        /// <summary>
        /// Any nonzero int counts as failure and is cast to TPSAResult. A message given by the
        /// caller skips the native lookup.
        /// </summary>
        public static void Assert(int result, string message = null)
        {
            if (result != 0)
            {
                if (message == null)
                {
                    TPSAResult err = TPSAResult.Fail;
                    // The native call fills err, but only the message is kept; the thrown code is
                    // the caller's result.
                    message = GetLastPSAError(ref err);
                }
                throw new PsaException((TPSAResult)result, message);
            }
        }

        public static void Assert(TPSAResult result, string message = null)
        {
            if (result != TPSAResult.Ok)
            {
                if (message == null)
                {
                    TPSAResult err = TPSAResult.Fail;
                    message = GetLastPSAError(ref err);
                }
                throw new PsaException(result, message);
            }
        }

        /// <summary>
        /// The buffer capacity and the length passed to the native call are both 512 characters.
        /// </summary>
        internal static string GetLastPSAError(ref TPSAResult result)
        {
            StringBuilder outMessage = new StringBuilder(512);
            GetLastPSAError(ref result, outMessage, 512);
            return outMessage.ToString();
        }
    }
}
