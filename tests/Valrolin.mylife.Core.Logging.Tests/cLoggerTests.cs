/*
 * Checks that once Logger.Initialize points logging at a new temporary folder,
 * aLogger.LogException writes the calling type, the exception's bracketed type name with its
 * message, and its log detail to the file there, and passes the detail to EntryWritten
 * subscribers.
 */
using System;
using System.IO;
using Xunit;

namespace Valrolin.mylife.Core.Logging.Tests
{
    public class cLoggerTests
    {
        [Fact]
        public void LoggedEntryLandsInTheLogFileOfTheInitializedFolder()
        {
            // A fresh folder per run means the only file in it comes from this test, so
            // GetFiles(...)[0] finds the log.
            string lsLogDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(lsLogDir);
            string lsWritten = null;
            // Subscribed before logging so the entry raised by this call is captured.
            aLogger.EntryWritten += (poArgs) => lsWritten = poArgs.LogEntry.Message;

            Logger.Initialize(lsLogDir);
            aLogger.LogException(typeof(cLoggerTests), new cLoggableException("shown", "detail for the log"), "prefix");

            string lsLog = File.ReadAllText(Directory.GetFiles(lsLogDir)[0]);
            Assert.Contains(typeof(cLoggerTests).FullName, lsLog);
            Assert.Contains("[Valrolin.mylife.Core.Logging.cLoggableException] shown", lsLog);
            Assert.Contains("detail for the log", lsLog);
            Assert.Contains("detail for the log", lsWritten);
        }
    }
}
