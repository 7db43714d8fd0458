/*
 * Event data for a scan-state change on one device handle, turning the raw integer state code into
 * an EScanState value. Only the constructor sets the handle and state, so both are fixed once the
 * event is created.
 */
using SolreRel.SDK.Devices;
using System;

namespace SolreRel.SDK.NETStandard2_0.Devices
{
    public class StateChangeArgs : EventArgs

    {
        public EScanState State
        {
            get;
            private set;
        }

        public nint Handle
        {
            get;
            private set;
        }

        public StateChangeArgs(nint handle, int st)
        {
            Handle = handle;

            // Codes 5 through 14 map one-to-one, in order, onto ten states: for example, st = 7
            // gives SS_SCANED and st = 14 gives SS_START.
            switch (st)
            {
                case 5:
                    State = EScanState.SS_READY;
                    break;

                case 6:
                    State = EScanState.SS_TIMEOUT;
                    break;

                case 7:
                    State = EScanState.SS_SCANED;
                    break;

                case 8:
                    State = EScanState.SS_CANCEL;
                    break;

                case 9:
                    State = EScanState.SS_ERROR;
                    break;

                case 10:
                    State = EScanState.SS_SCANEDEX;
                    break;

                case 11:
                    State = EScanState.SS_FINISH;
                    break;

                case 12:
                    State = EScanState.SS_EMPTY;
                    break;

                case 13:
                    State = EScanState.SS_EJECT;
                    break;

                case 14:
                    State = EScanState.SS_START;
                    break;

                // Any code outside 5–14, such as 0 or 15, throws no error and leaves State at
                // default(EScanState), the enum's zero value.
                default:
                    break;
            }
        }
    }
}
