/*
 * Wraps the handful of winscard.dll PC/SC calls needed to find a reader by its USB ids, connect to
 * the card in it over T=1 and send it one APDU at a time. Each public method passes the native
 * return code through Check, so a caller only ever sees a result or an exception. The expected
 * order is EstablishContext, GetReaderName or Connect, any number of SendApdu calls, then
 * Disconnect and ReleaseContext. GetReaderName is the exception: it opens and releases its own
 * context.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace DeviceUpdater.Model.Device
{
    /// <summary>
    /// The PC/SC calls RfidReader uses (winscard). Every failing call throws with the PC/SC code.
    /// </summary>
    public static class WinSCard
    {
        /// <summary>
        /// The values of the winscard.h constants of the same names. The protocol value is a bit
        /// mask, so 2 allows only T=1, and a card that cannot speak T=1 makes SCardConnect fail.
        /// </summary>
        private const uint SCARD_SCOPE_USER = 0;
        private const uint SCARD_SHARE_SHARED = 2;
        private const uint SCARD_PROTOCOL_T1 = 2;
        private const uint SCARD_LEAVE_CARD = 0;

        /// <summary>
        /// Sequential layout keeps the two fields in native order. This is the protocol header
        /// SCardTransmit reads before the send buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct SCARD_IO_REQUEST
        {
            public uint dwProtocol;
            public uint cbPciLength;
        }

        [DllImport("winscard.dll")]
        private static extern int SCardEstablishContext(uint dwScope, IntPtr pvReserved1, IntPtr pvReserved2, out IntPtr phContext);

        [DllImport("winscard.dll")]
        private static extern int SCardReleaseContext(IntPtr hContext);

        /// <summary>
        /// With CharSet.Ansi the runtime binds the A entry point. The reader list comes back as
        /// single-byte names, each ended by a NUL, with one more NUL after the last.
        /// </summary>
        [DllImport("winscard.dll", CharSet = CharSet.Ansi)]
        private static extern int SCardListReaders(IntPtr hContext, string mszGroups, byte[] mszReaders, ref int pcchReaders);

        [DllImport("winscard.dll", CharSet = CharSet.Ansi)]
        private static extern int SCardConnect(IntPtr hContext, string szReader, uint dwShareMode, uint dwPreferredProtocols, out IntPtr phCard, out uint pdwActiveProtocol);

        [DllImport("winscard.dll")]
        private static extern int SCardDisconnect(IntPtr hCard, uint dwDisposition);

        [DllImport("winscard.dll")]
        private static extern int SCardTransmit(IntPtr hCard, ref SCARD_IO_REQUEST pioSendPci, byte[] pbSendBuffer, int cbSendLength, IntPtr pioRecvPci, byte[] pbRecvBuffer, ref int pcbRecvLength);

        /// <summary>
        /// Any nonzero code counts as a failure. PC/SC codes are negative as an int; for example,
        /// -2146435026 prints as 8010002E with X8, the hex form the codes are listed in.
        /// </summary>
        private static void Check(int result, string call)
        {
            if (result != 0)
            {
                throw new Exception(call + " failed with PC/SC error 0x" + result.ToString("X8"));
            }
        }

        public static IntPtr EstablishContext()
        {
            Check(SCardEstablishContext(SCARD_SCOPE_USER, IntPtr.Zero, IntPtr.Zero, out IntPtr context), "SCardEstablishContext");
            return context;
        }

        public static void ReleaseContext(IntPtr context)
        {
            Check(SCardReleaseContext(context), "SCardReleaseContext");
        }

        /// <summary>
        /// The first reader whose name holds the device's VID and PID as four hex digits each, or
        /// "" when there is none.
        /// </summary>
        public static string GetReaderName(int vid, int pid)
        {
            IntPtr context = EstablishContext();
            try
            {
                int size = 0;
                // The first call passes no buffer only to learn the needed length in characters.
                // When no reader is attached at all, winscard reports an error here, so the method
                // throws instead of returning "".
                Check(SCardListReaders(context, null, null, ref size), "SCardListReaders");
                var buffer = new byte[size];
                Check(SCardListReaders(context, null, buffer, ref size), "SCardListReaders");
                // Names are upper-cased before matching, so vid 0x1234 and pid 0x00ab give "1234"
                // and "00AB" and still match a name written in lower case. The empty strings left
                // by the trailing NULs never contain four digits, so they never match.
                return Encoding.ASCII.GetString(buffer, 0, size).Split('\0')
                    .FirstOrDefault(n => n.ToUpper().Contains(vid.ToString("X4")) && n.ToUpper().Contains(pid.ToString("X4"))) ?? "";
            }
            finally
            {
                // Runs even when a Check above throws, so the lookup never leaves its context
                // open.
                ReleaseContext(context);
            }
        }

        public static IntPtr Connect(IntPtr context, string readerName)
        {
            // Shared mode lets other programs keep using the reader. The active protocol is
            // dropped because only T=1 could have been chosen.
            Check(SCardConnect(context, readerName, SCARD_SHARE_SHARED, SCARD_PROTOCOL_T1, out IntPtr card, out uint protocol), "SCardConnect");
            return card;
        }

        public static void Disconnect(IntPtr card)
        {
            // LEAVE_CARD ends the connection without resetting or powering down the card.
            Check(SCardDisconnect(card, SCARD_LEAVE_CARD), "SCardDisconnect");
        }

        /// <summary>
        /// Sends the APDU over T=1; the card's answer is not used.
        /// </summary>
        public static void SendApdu(IntPtr card, byte[] apdu)
        {
            var pci = new SCARD_IO_REQUEST { dwProtocol = SCARD_PROTOCOL_T1, cbPciLength = (uint)Marshal.SizeOf(typeof(SCARD_IO_REQUEST)) };
            // 258 bytes fit the largest short APDU response: 256 data bytes plus the two status
            // bytes. answerLength goes in as the buffer size and comes back as the received
            // length.
            var answer = new byte[258];
            int answerLength = answer.Length;
            Check(SCardTransmit(card, ref pci, apdu, apdu.Length, IntPtr.Zero, answer, ref answerLength), "SCardTransmit");
        }
    }
}
