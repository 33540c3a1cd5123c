/*
 * Static logging front end shared by Logger and any other subclass. Each LogDebug, LogInfo,
 * LogWarning and LogError overload turns a caller object or generic argument into a Type and
 * formats the message when parameters are given. Every chain ends in one overload that builds a
 * LogEntry with the matching severity and hands it to the shared Write delegate. Exceptions and
 * traces are first flattened, inner-exception chain included, into a single message. Write only
 * raises EntryWritten until Logger.Initialize swaps in WriteEntry, which also sends entries to the
 * Enterprise Library logger.
 */
using System;
using System.Diagnostics;

using Microsoft.Practices.EnterpriseLibrary.Logging;


namespace Valrolin.mylife.Core.Logging {
 public abstract class aLogger {

    #region Event

    public delegate void EntryWrittenHandler (EntryWrittenEventArgs poEntry);
    /// <summary>
    /// Raised for every entry that reaches Write, even before any log writer is set up; handlers
    /// run synchronously on the calling thread.
    /// </summary>
    public static event EntryWrittenHandler EntryWritten;

    #endregion


    #region Protected Methods

    /// <summary>
    /// Writes to the Enterprise Library logger first, so if that write throws, subscribers are not
    /// notified.
    /// </summary>
    protected static void WriteEntry (LogEntry poEntry) {
      Microsoft.Practices.EnterpriseLibrary.Logging.Logger.Write (poEntry);
      OnEntryWritten (poEntry);
    }

    #endregion


    #region Protected Event Methods  

    protected static void OnEntryWritten (LogEntry poEntry) {
      // The event field is null while nobody is subscribed, so invoking it unchecked would throw.
      if (EntryWritten != null) {
        EntryWritten (new EntryWrittenEventArgs (poEntry));
      }
      return;
    }

    #endregion


    #region Private Methods

    /// <summary>
    /// Title is the type's full name, e.g. typeof(string) gives "System.String". A null type gets a
    /// fixed placeholder title instead of failing. TimeStamp uses local time.
    /// </summary>
    private static LogEntry CreateLogEntry (Type poTitle, string ptMessage, TraceEventType peSeverity) {
      if (poTitle != null) {
        return new LogEntry () {
          TimeStamp = DateTime.Now,
          Title = poTitle.FullName,
          Message = ptMessage,
          MachineName = Environment.MachineName,
          Severity = peSeverity
        };
      } else {
        return new LogEntry () {
          TimeStamp = DateTime.Now,
          Title = "Type is not given, null.",
          Message = ptMessage,
          MachineName = Environment.MachineName,
          Severity = peSeverity
        };
      }
    }

    #endregion




    /// <summary>
    /// Caller overloads log under the runtime type, so a derived-class instance shows the derived
    /// name; a null caller throws from GetType.
    /// </summary>
    public static void LogDebug (object poCaller, string ptMessage) {
      LogDebug (poCaller.GetType (), ptMessage);
    }

    public static void LogDebug (object poCaller, string ptMessage, params object[] paMsgParams) {
      LogDebug (poCaller.GetType (), ptMessage, paMsgParams);
    }

    /// <summary>
    /// string.Format runs before the entry is built, so a placeholder without an argument, e.g.
    /// "{1}" with one parameter, throws FormatException and nothing is logged.
    /// </summary>
    public static void LogDebug (System.Type poType, string ptMessage, params object[] paMsgParams) {
      LogDebug (poType, string.Format (ptMessage, paMsgParams));
    }

    /// <summary>
    /// Every LogDebug overload ends here with Verbose severity.
    /// </summary>
    public static void LogDebug (System.Type poType, string ptMessage) {
      Write (CreateLogEntry (poType, ptMessage, TraceEventType.Verbose));
    }

    public static void LogDebug<T> (string ptMessage, params object[] paMsgParams) {
      LogDebug (typeof (T), string.Format (ptMessage, paMsgParams));
    }




    public static void LogInfo (object poCaller, string ptMessage) {
      LogInfo (poCaller.GetType (), ptMessage);
    }

    public static void LogInfo (object poCaller, string ptMessage, params object[] paMsgParams) {
      LogInfo (poCaller.GetType (), ptMessage, paMsgParams);
    }

    public static void LogInfo (System.Type poType, string ptMessage, params object[] paMsgParams) {
      LogInfo (poType, string.Format (ptMessage, paMsgParams));
    }

    /// <summary>
    /// Every LogInfo overload ends here with Information severity.
    /// </summary>
    public static void LogInfo (System.Type poType, string ptMessage) {
      Write (CreateLogEntry (poType, ptMessage, TraceEventType.Information));
    }

    public static void LogInfo<T> (string ptMessage, params object[] paMsgParams) {
      LogInfo (typeof (T), string.Format (ptMessage, paMsgParams));
    }




    public static void LogWarning (object poCaller, string ptMessage) {
      LogWarning (poCaller.GetType (), ptMessage);
    }

    public static void LogWarning (object poCaller, string ptMessage, params object[] paMsgParams) {
      LogWarning (poCaller.GetType (), ptMessage, paMsgParams);
    }

    public static void LogWarning (System.Type poType, string ptMessage, params object[] paMsgParams) {
      LogWarning (poType, string.Format (ptMessage, paMsgParams));
    }

    /// <summary>
    /// Every LogWarning overload ends here with Warning severity.
    /// </summary>
    public static void LogWarning (System.Type poType, string ptMessage) {
      Write (CreateLogEntry (poType, ptMessage, TraceEventType.Warning));
    }

    public static void LogWarning<T> (string ptMessage, params object[] paMsgParams) {
      LogWarning (typeof (T), string.Format (ptMessage, paMsgParams));
    }




    public static void LogError (object poCaller, string ptMessage) {
      LogError (poCaller.GetType (), ptMessage);
    }

    public static void LogError (object poCaller, string ptMessage, params object[] paMsgParams) {
      LogError (poCaller.GetType (), ptMessage, paMsgParams);
    }

    public static void LogError (System.Type poType, string ptMessage, params object[] paMsgParams) {
      LogError (poType, string.Format (ptMessage, paMsgParams));
    }

    /// <summary>
    /// Every LogError overload ends here with Error severity.
    /// </summary>
    public static void LogError (System.Type poType, string ptMessage) {
      Write (CreateLogEntry (poType, ptMessage, TraceEventType.Error));
    }

    public static void LogError<T> (string ptMessage, params object[] paMsgParams) {
      LogError (typeof (T), string.Format (ptMessage, paMsgParams));
    }




    public static void LogException (object poCaller, Exception poException) {
      LogException (poCaller.GetType (), poException, "");
    }

    public static void LogException<T> (Exception poException, string ptMessagePrefix = "") {
      LogException (typeof (T), poException, ptMessagePrefix);
    }

    /// <summary>
    /// Public exception logging goes out as Critical; only LogExceptionAsWarning picks another
    /// severity.
    /// </summary>
    public static void LogException (System.Type poType, Exception poException, string ptMessagePrefix = "") {
      LogException (poType, poException, TraceEventType.Critical, ptMessagePrefix);
    }


    /// <summary>
    /// A two-argument call binds to the overload above, because C# prefers a candidate that needs
    /// no default arguments.
    /// </summary>
    public static void LogException (object poCaller, Exception poException, string ptMessagePrefix = "") {
      LogException (poCaller.GetType (), poException, ptMessagePrefix);
    }




    public static void LogExceptionAsWarning (object poCaller, Exception poException) {
      LogException (poCaller.GetType (), poException, TraceEventType.Warning, "");
    }




    /// <summary>
    /// Unlike the other caller overloads, a null caller is accepted here and gets the placeholder
    /// title.
    /// </summary>
    public static void Trace (object poCaller, Exception poException) {
      if (poCaller != null) {
        LogTracer (poCaller.GetType (), poException, TraceEventType.Information, "");
      } else {
        LogTracer (null, poException, TraceEventType.Information, "");
      }
    }

    /// <summary>
    /// The wrapping exception is never thrown, so its StackTrace is null and the message becomes
    /// the text plus one newline.
    /// </summary>
    public static void Trace (string ptContent) {
      LogTracer (null, new Exception (ptContent), TraceEventType.Information, "");
    }




    /// <summary>
    /// Walks the InnerException chain outermost first. Each link adds "[FullTypeName] Message",
    /// then the LogMessage of a cLoggableException, then the stack trace. A blank line and "Inner
    /// Exception: " come before each inner link. E.g. an exception wrapping one inner exception
    /// yields two such blocks in one entry.
    /// </summary>
    private static void LogException (Type poType, Exception poException, TraceEventType poTraceEventType, string ptMessagePrefix = "") {
      Exception loException = poException;
      string lMessage = "";

      string lNewLine = Environment.NewLine;

      // A null exception skips the loop, and an entry with an empty message is still written.
      while (loException != null) {
        lMessage += ("[" + loException.GetType ().FullName + "] " + loException.Message) + lNewLine;
        if (loException is cLoggableException) {
          lMessage += ((cLoggableException)loException).LogMessage + lNewLine;
        }
        lMessage += loException.StackTrace;

        loException = loException.InnerException;
        if (loException != null) {
          lMessage = lMessage + lNewLine + lNewLine + "Inner Exception: ";
        }
      }

      Write (CreateLogEntry (poType, lMessage, poTraceEventType));
    }

    /// <summary>
    /// Builds the message with the same chain walk as LogException, but without the type-name
    /// prefix on each message.
    /// </summary>
    private static void LogTracer (Type poType, Exception poException, TraceEventType poTraceEventType, string ptMessagePrefix = "") {
      Exception loException = poException;
      string lMessage = "";

      string lNewLine = Environment.NewLine;

      while (loException != null) {
        lMessage += (loException.Message) + lNewLine;
        if (loException is cLoggableException) {
          lMessage += ((cLoggableException)loException).LogMessage + lNewLine;
        }
        lMessage += loException.StackTrace;

        loException = loException.InnerException;
        if (loException != null) {
          lMessage = lMessage + lNewLine + lNewLine + "Inner Exception: ";
        }
      }

      Write (CreateLogEntry (poType, lMessage, poTraceEventType));
    }




    #region Public Event Classes

    /// <summary>
    /// Wraps the entry passed to Write for EntryWritten handlers.
    /// </summary>
    public class EntryWrittenEventArgs {
      private LogEntry moLogEntry;

      public LogEntry LogEntry {
        get {
          return moLogEntry;
        }
      }

      public EntryWrittenEventArgs (LogEntry poLogEntry) {
        moLogEntry = poLogEntry;
      }
    }

    #endregion


    #region Protected Methods and Members

    protected delegate void WriteEntryDelegate (LogEntry poEntry);

    /// <summary>
    /// Default until Logger.Initialize succeeds: entries reach EntryWritten subscribers only, and
    /// Enterprise Library writes nothing.
    /// </summary>
    protected static WriteEntryDelegate Write = (poEntry) => {
      OnEntryWritten (poEntry); return;
    };

    protected aLogger () {
    }

    #endregion
  }
}
