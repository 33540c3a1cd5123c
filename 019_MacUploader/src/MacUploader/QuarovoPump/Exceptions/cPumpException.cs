using System;

namespace MacUploader.QuarovoPump.Exceptions
{
    /// <summary>
    /// A failed step of the pump read-out; the message is the step's name, which callers search
    /// and show.
    /// </summary>
    public class cPumpException : Exception
    {
        public enum ErrorSubject
        {
            OPEN_PORT,
            CONNECT,
            PREPARE_SERVICES,
            UNKNOW_VERSION,
            GET_MASTER_SW_VERSION,
            ENCRYPT_CONNECTION,
            ENCRYPTED_CONNECTION_STATUS,
            ENCRYPT_DIALOG,
            DELETE_BONDING,
            GET_SYSTEM_TIME,
            GET_LAST_SETTINGS,
            GET_ALARM_ENTRY_COUNT,
            SET_ALARM_ENTRY_INDEX,
            GET_ALARM_ENTRY_VALUE,
            GET_EVENT_ENTRY_COUNT,
            SET_EVENT_ENTRY_INDEX,
            GET_SYSTEM_ENTRY_COUNT,
            SET_SYSTEM_ENTRY_INDEX,
            GET_SYSTEM_ENTRY_VALUE
        }

        /// <summary>
        /// Values the dongle reports in its disconnect event.
        /// </summary>
        public static class ResultDescription
        {
            /// <summary>
            /// The pump ended the connection because it is bonded to another host; the same value
            /// ends the encryption wait with ENCRYPT_DIALOG.
            /// </summary>
            public const int DATA_ENCRYPTED = 0x0213;
        }

        public cPumpException(ErrorSubject peSubject) : base(peSubject.ToString())
        {
        }
    }
}
