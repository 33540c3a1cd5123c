using System;
using System.IO;
using System.Text;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.Logging;

namespace Valrolin.mylife.Client.DesktopUI.Code
{
    /// <summary>
    /// Keeps a list file of temporary files that could not be removed immediately and retries
    /// deleting them later, such as at the next start. The lock serialises appends and rewrites
    /// within this instance only.
    /// </summary>
    public class cTempFileDeletion
    {
        private const string TEMPORARY_FILES_DELETION_LIST_FILENAME = "PendingTempFilesForDeletion.txt";

        private readonly iApplicationService moApplicationService;
        private readonly object moLockOnReadAndWrite = new object();

        public cTempFileDeletion(iApplicationService applicationService)
        {
            moApplicationService = applicationService;
        }

        /// <summary>
        /// Appends an entry to the temp file deletion list.
        /// </summary>
        /// <param name="ptFileName">Name of the file.</param>
        public void AddFileNameToBeDeleted(string ptFileName)
        {
            lock (moLockOnReadAndWrite)
            {
                // UTF-8 encoding keeps non-ASCII characters in a path, so such a file is
                // found again.
                File.AppendAllLines(TempFileDeletionListFileName, new[] { ptFileName }, new UTF8Encoding(false));
            }
        }

        /// <summary>
        /// All entries in the deletion list are attempted to be deleted.
        /// Entries, which cannot be deleted, are inserted in the deletion list again.
        /// </summary>
        public void DeleteTemporaryFiles()
        {
            lock (moLockOnReadAndWrite)
            {
                if (!File.Exists(TempFileDeletionListFileName))
                {
                    return;
                }

                var loAllLines = File.ReadAllLines(TempFileDeletionListFileName, new UTF8Encoding(false));

                var loNewLine = new StringBuilder();
                foreach (var loLine in loAllLines)
                {
                    try
                    {
                        // Entries whose file is already gone are dropped from the list.
                        if (!File.Exists(loLine))
                        {
                            continue;
                        }
                        File.Delete(loLine);
                    }
                    catch (Exception e)
                    {
                        aLogger.LogException(this, e);
                        loNewLine.AppendLine(loLine);
                    }
                }

                // The list is rewritten with only the entries that failed again, so an empty file
                // remains when all deletions succeed.
                File.WriteAllText(TempFileDeletionListFileName, loNewLine.ToString(), new UTF8Encoding(false));
            }
        }

        private string TempFileDeletionListFileName => Path.Combine(moApplicationService.GetCurrentUserApplicationDataPath(), TEMPORARY_FILES_DELETION_LIST_FILENAME);

    }
}
