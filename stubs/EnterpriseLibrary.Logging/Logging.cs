// Stand-in for Enterprise Library Logging (Microsoft.Practices.EnterpriseLibrary.Logging), which is
// not served: only the members that 002 calls. The log writer appends each entry as one text
// record to a file in the folder named by the MYLIFE_LOG_DIR variable when the writer is created.
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;

namespace Microsoft.Practices.EnterpriseLibrary.Common.Configuration
{
    public interface IConfigurationSource
    {
        string LogDirectory { get; }
    }

    public static class ConfigurationSourceFactory
    {
        private const string LOG_DIR_VARIABLE = "MYLIFE_LOG_DIR";

        /// <summary>
        /// Reads the log folder from the MYLIFE_LOG_DIR environment variable, unlike Enterprise
        /// Library, whose factory builds its configuration source from the application's
        /// configuration file.
        /// </summary>
        public static IConfigurationSource Create()
        {
            return new cEnvironmentConfigurationSource(Environment.GetEnvironmentVariable(LOG_DIR_VARIABLE));
        }

        private class cEnvironmentConfigurationSource : IConfigurationSource
        {
            public cEnvironmentConfigurationSource(string ptLogDirectory)
            {
                LogDirectory = ptLogDirectory;
            }

            public string LogDirectory { get; private set; }
        }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
    public class LogEntry
    {
        public DateTime TimeStamp { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public string MachineName { get; set; }
        public TraceEventType Severity { get; set; }

        public override string ToString()
        {
            return string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2} ({3}): {4}", TimeStamp, Severity, Title, MachineName, Message);
        }
    }

    public class LogWriter
    {
        public const string LOG_FILE_NAME = "mylife.log";
        private readonly object moSyncLock = new object();
        private readonly string msLogFile;

        internal LogWriter(string ptLogDirectory)
        {
            msLogFile = Path.Combine(ptLogDirectory, LOG_FILE_NAME);
        }

        /// <summary>
        /// Appends every entry to the one file, with no categories, filters or trace listeners,
        /// unlike Enterprise Library, which routes each entry through the listeners its
        /// configuration sets up.
        /// </summary>
        public void Write(LogEntry poEntry)
        {
            lock (moSyncLock)
            {
                File.AppendAllText(msLogFile, poEntry + Environment.NewLine);
            }
        }
    }

    public class LogWriterFactory
    {
        private readonly IConfigurationSource moConfigurationSource;

        public LogWriterFactory(IConfigurationSource poConfigurationSource)
        {
            moConfigurationSource = poConfigurationSource;
        }

        public LogWriter Create()
        {
            if (string.IsNullOrEmpty(moConfigurationSource.LogDirectory))
            {
                throw new InvalidOperationException("No log directory is configured.");
            }
            return new LogWriter(moConfigurationSource.LogDirectory);
        }
    }

    public static class Logger
    {
        private static LogWriter soWriter;

        public static void SetLogWriter(LogWriter poLogWriter, bool pbThrowIfSet)
        {
            if (soWriter != null && pbThrowIfSet)
            {
                throw new InvalidOperationException("The log writer is already set.");
            }
            soWriter = poLogWriter;
        }

        public static void Write(LogEntry poEntry)
        {
            if (soWriter == null)
            {
                throw new InvalidOperationException("The log writer is not set.");
            }
            soWriter.Write(poEntry);
        }
    }
}
