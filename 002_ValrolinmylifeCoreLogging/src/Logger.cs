/*
 * Configures the Enterprise Library log writer once per process. It points an environment variable
 * at the chosen log directory only while the writer is built. It then switches the inherited Write
 * delegate so entries go to that writer as well as to EntryWritten subscribers.
 */
using System;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using System.IO;


namespace Valrolin.mylife.Core.Logging {
  public class Logger : aLogger {
    private static object soSyncLock = new object ();


    #region Constants

    private const string ENVIRONMENT_VARIABLE_MYLIFE_LOG_DIR = "MYLIFE_LOG_DIR";

    #endregion


    #region Static Fields

    private static string stLogDir = null;

    #endregion


    #region Public Methods

    public static void Initialize (string ptLogDir) {
      lock (soSyncLock) {
        // Only the first successful call acts; any later call, even with another directory,
        // returns without doing anything.
        if (stLogDir == null) {
          if (!Directory.Exists (ptLogDir)) {
            // Thrown before anything changes, so a bad path leaves the logger untouched.
            throw new ArgumentException ("directory " + ptLogDir + " does not exist", "ptLogDir");
          }

          string lOldLogDir = Environment.GetEnvironmentVariable (ENVIRONMENT_VARIABLE_MYLIFE_LOG_DIR);

          try {
            Environment.SetEnvironmentVariable (ENVIRONMENT_VARIABLE_MYLIFE_LOG_DIR, ptLogDir);

            Microsoft.Practices.EnterpriseLibrary.Logging.Logger.SetLogWriter (
            new LogWriterFactory (
              ConfigurationSourceFactory.Create ()
              ).Create (), true
            );

            // Set only after the writer is built, so a throw leaves the logger uninitialized and a
            // later call can retry; the finally still restores the variable.
            stLogDir = ptLogDir;
            Write = WriteEntry;
          } finally {
            Environment.SetEnvironmentVariable (ENVIRONMENT_VARIABLE_MYLIFE_LOG_DIR, lOldLogDir);
          }
        }
      }
    }

    #endregion
  }
}
