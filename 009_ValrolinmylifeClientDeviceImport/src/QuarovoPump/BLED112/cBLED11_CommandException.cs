using System;

using Valrolin.mylife.Core.Logging;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Data.Handles;

namespace Valrolin.mylife.Client.DeviceImport.QuarovoPump.BLED112
{
    #region Exceptions

    /// <summary>
    /// Exception raised when a command (i.e. a sequence of the low-level API
    /// commands) fails.
    /// </summary>
    public class cBLED112CommandException : cLoggableException
    {
        // constructors
        //
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="cBLED112CommandException"/> class.
        /// </summary>
        /// <param name="peErrorSubject">The error subject.</param>
        protected cBLED112CommandException(eBLED112ErrorSubject peErrorSubject, int? piErrorCode, string ptMsg, string ptLogMsg)
            : base(ptMsg, ptLogMsg)
        {
            // init properties
            this.ErrorSubject = peErrorSubject;
            this.ErrorCode = piErrorCode;
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="cBLED112CommandException"/> class.
        /// </summary>
        /// <param name="peErrorSubject">The error subject.</param>
        public cBLED112CommandException(eBLED112ErrorSubject peErrorSubject)
            : this(peErrorSubject, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="cBLED112CommandException"/> class.
        /// </summary>
        /// <param name="peErrorSubject">The error subject.</param>
        /// <param name="piErrorCode">
        /// The extended error information (if any).
        /// </param>
        public cBLED112CommandException(eBLED112ErrorSubject peErrorSubject, int? piErrorCode)
            : this(peErrorSubject, piErrorCode,
            GetMessage(peErrorSubject),
            GetLogMessage(peErrorSubject, piErrorCode))
        {
        }

        // methods
        //
        /// <summary>
        /// Gets the message displayed to the user when this exception is raised.
        /// </summary>
        /// <param name="peErrorSubject">The error subject.</param>
        /// <returns>Message to display when this exception is raised.</returns>
        protected static string GetMessage(eBLED112ErrorSubject peErrorSubject)
        {
            // The enum name of the error subject is inserted into the translated message template.
            return string.Format(MylifeTranslation.Error_ReadingOutPump, peErrorSubject);
        }

        private static string GetLogMessage(eBLED112ErrorSubject peErrorSubject, int? piErrorCode)
        {
            return "error subject: " + peErrorSubject
                + Environment.NewLine + "error code: " + (piErrorCode == null ? "not specified" : piErrorCode.ToString());
        }

        // properties
        //
        /// <summary>
        /// Gets the error subject.
        /// </summary>
        public eBLED112ErrorSubject ErrorSubject { get; private set; }

        /// <summary>
        /// Gets the extended error information (if any).
        /// </summary>
        public int? ErrorCode { get; private set; }
    }

    internal class cBLED112DeleteBondingRequiredException : Exception
    {
        /// <summary>
        /// Reuses the inner exception's user-facing message, so the wrapper displays the same text
        /// as the command failure it wraps.
        /// </summary>
        public cBLED112DeleteBondingRequiredException(cBLED112CommandException poInnerException) : base(poInnerException.Message, poInnerException)
        {
        }
    }

    #endregion

    public class cBLED112StatusCodes
    {
        #region scan responses
        public const int BLED112_CONNECTED = 1; //Response from connection_status_event for connection established
        /// <summary>
        /// Unlike the hex codes below, these two scan-response values are signed constants, 1 and
        /// -1, used for connection-state events.
        /// </summary>
        public const int BLED112_DISCONNECTED = -1;  //Response from connection_status_event for connection lost
        #endregion

        /// <summary>
        /// COMMAND_OK and DATA_OK both equal 0; they are separate names for command results and
        /// attribute read results.
        /// </summary>
        public const int COMMAND_OK = 0x00;
        public const int DATA_OK = 0;                     //Attribute read request successful
        public const int UNENCRYPTED_CONNECTION_OK = 0x05; // Encryption status code - security mode 1 level 1 no authentication
        public const int ENCRYPTED_CONNECTION_OK = 0x03;		// Encryption status code - security mode 1 level 2 authentication
        /// <summary>
        /// 0x205 is 517 in decimal, the value given in the existing comment.
        /// </summary>
        public const int CONNECTION_LOST = 0x205;			// 517 Connection closed
    }

    /// <summary>
    /// Exception raised when a BLED112 operation times out.
    /// </summary>
    public class cBLED112WaitException : cBLED112CommandException
    {
        /// <summary>
        /// The error code comes from the wait handle's last value and may be null if no callback
        /// value is available.
        /// </summary>
        public cBLED112WaitException(eBLED112ErrorSubject peBLED112ErrorSubject, cCallbackWaitHandle<int> poWaitHandle) : this( peBLED112ErrorSubject, cCallbackWaitHandle<int>.GetLastValueNullable<int>(poWaitHandle))
        {
        }

        public cBLED112WaitException(eBLED112ErrorSubject peBLED112ErrorSubject, int? piErrorCode) : base(peBLED112ErrorSubject, piErrorCode)
        {
        }
    }
}
