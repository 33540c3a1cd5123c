/*
 * A server-side error tagged with an ErrorSubject, whose message is built from that subject's
 * name.
 */
using System;


namespace MacUploader
{
    public class cServerException : Exception
    {
        public enum ErrorSubject
        {
            SERVER_CONNECTION,
            GET_PATIENT_LIST
        }

        public cServerException(ErrorSubject peErrorSubject) : base(GetMessage(peErrorSubject)) { this.ErrorSub = peErrorSubject; }

        public ErrorSubject ErrorSub { get; private set; }

        private static String GetMessage(ErrorSubject peErrorSubject)
        {
            // For example, SERVER_CONNECTION gives "Error SERVER_CONNECTION".
            return String.Format("Error {0}", peErrorSubject);
        }
    }
}
