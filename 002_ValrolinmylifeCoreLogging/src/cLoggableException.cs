/*
 * Exception with a second text, LogMessage, which the logger prints under this exception's normal
 * message in every logged chain containing it.
 */
using System;


namespace Valrolin.mylife.Core.Logging {
  public class cLoggableException : Exception {
    public string LogMessage { get; private set; }


    #region Constructors


    public cLoggableException (string ptMessage, string ptLogMessage)
      : base (ptMessage)
    {
      LogMessage = ptLogMessage;
    }


    public cLoggableException (string ptMessage, string ptLogMessage, Exception poInnerException)
      : base (ptMessage, poInnerException)
    {
      LogMessage = ptLogMessage;
    }


    #endregion
  }
}
