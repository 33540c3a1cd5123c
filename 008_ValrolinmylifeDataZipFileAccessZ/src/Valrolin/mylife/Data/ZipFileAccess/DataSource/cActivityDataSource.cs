/*
 * Keeps activity records as one list in an activity zip archive under the configured directory,
 * and reads that list back. Each call takes a cGlobalLock for the directory and opens the archive
 * inside it, so the read, append and write-back of the list all happen while that lock is held.
 */
using System.Collections.Generic;
using System.Linq;
using Valrolin.mylife.Data.DataSource;
using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Archive;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Lock;

namespace Valrolin.mylife.Data.ZipFileAccess.DataSource
{
    public class cActivityDataSource : IActivityDataSource
    {       
        private string mtDirectory;
        public cActivityDataSource(string ptDirectory)
        {
            mtDirectory = ptDirectory;
        }

        public cActivityDTO AddActivity(cActivityDTO poActivity)
        {
            using (new cGlobalLock(mtDirectory))
            {
                using (var loArchive = new cZipArchiveActivity(mtDirectory))
                {
                    // A missing entry starts as an empty list, so the first call writes a
                    // one-element list.
                    if (!loArchive.ZipEntryActivity.TryGetList(out var loEntry))
                        loEntry = new List<cActivityDTO>();

                    loEntry.Add(poActivity);

                    loArchive.ZipEntryActivity.PutList(loEntry);
                }
            }
            return poActivity;
        }

        public cActivityDTO[] GetActivities()
        {
            using (new cGlobalLock(mtDirectory))
            {
                using (var loArchive = new cZipArchiveActivity(mtDirectory))
                {
                    if (loArchive.ZipEntryActivity.TryGetList(out var loEntry))
                    {
                        return loEntry.ToArray();
                    }
                }
            }
            // Only reached when the entry is absent, so callers get an empty array rather than
            // null.
            return new cActivityDTO[] { };
        }
    }
}
