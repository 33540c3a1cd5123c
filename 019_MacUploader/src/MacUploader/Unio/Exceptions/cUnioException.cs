using System;

namespace MacUploader.Unio.Exceptions
{
    /// <summary>
    /// A failed step of the Unio meter read-out with the driver's error code.
    /// </summary>
    public class cUnioException : Exception
    {
        public enum ErrorSubject
        {
            PREPARE_UNIO,
            QUERY_MODEL_NAME,
            QUERY_FIRM_WARE_VERSION,
            QUERY_METER_ID,
            ENABLE_READ_METER_STATUS,
            READ_METER_DATETIME,
            READ_RECORD_COUNT,
            READ_RECORDS
        }

        public cUnioException(ErrorSubject peSubject, int piErrorCode) : base(peSubject + " (" + piErrorCode + ")")
        {
            ErrorCode = piErrorCode;
        }

        public int ErrorCode { get; private set; }
    }
}
