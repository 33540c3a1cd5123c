namespace Valrolin.mylife.Data.DataSource
{
    /// <summary>
    /// Dialog handling the selection of a patient for client data
    /// </summary>
    public abstract class aChoosePatientProfileDialog
    {
        /// <summary>
        /// Dialog wrapper in order to make reasons explicence
        /// </summary>
        public enum OKCancelResult
        {
            /// <summary>
            /// CANCEL is 0, so an uninitialized or default result reads as a cancel.
            /// </summary>
            CANCEL = 0,
            OK = 1
        }
        /// <summary>
        /// Dialog wrapper in order to make reasons explicence
        /// </summary>
        public enum ClientServerCancelResult
        {
            /// <summary>
            /// CANCEL is 0 here as well, so a default value never selects the client or server
            /// side.
            /// </summary>
            CANCEL = 0,
            CLIENT = 1,
            SERVER = 2
        }

        /// <summary>
        /// Display OK/Cancel radio boxes for preference sharing data decision
        /// of client and server
        /// </summary>
        public abstract OKCancelResult ShowOKCancelMessage();

        /// <summary>
        /// Display CLIENT/Server/Cancel radio boxes for preference sharing data decision
        /// of client and server
        /// </summary>
        public abstract ClientServerCancelResult ShowClientServerCancelMessage();

        /// <summary>
        /// Show a dialog if the server can't authenticate this client profile
        /// </summary>
        public abstract void ShowAuthErrorMessage();
    }
}
