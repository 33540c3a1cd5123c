using AppKit;
using Foundation;
using System;
using System.IO;

namespace MacUploader
{
	public class Util
	{
        /// <summary>
        /// While this is false, WriteToFile returns at once and no file is touched.
        /// </summary>
        private static readonly Boolean WRITE_LOG = false;
        /// <summary>
        /// The log file sits on the current user's Desktop.
        /// </summary>
        private static readonly String PATH_LOGFILE = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "Log.txt");
        public static void WriteToFile(String ptLogLine)
        {
            if (!WRITE_LOG) return;
            DateTime ldNow = DateTime.Now;
            // Each entry is prefixed with the local time in the current culture's format.
            String t = ldNow+ "  " + ptLogLine + Environment.NewLine;
            if (!File.Exists(PATH_LOGFILE))
            {
                // Create a file to write to.
                using (StreamWriter sw = File.CreateText(PATH_LOGFILE))
                {
                    sw.Write(t);
                }
            }else{
            // This text is always added, making the file longer over time
            // if it is not deleted.
            using (StreamWriter sw = File.AppendText(PATH_LOGFILE))
                {
                    sw.Write(t);
                }
                }
        }
    }
}
