/*
 * Ties an archive type to a directory, the name parts "activities_" and ".mylife" and a true flag,
 * all given to the base constructor. It then creates one entry bound to this archive, typed for
 * cActivityDTO and exposed as a read-only property.
 */
using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Serialization;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip.Archive
{
    public class cZipArchiveActivity : aZipArchive<cZipArchiveActivity>
    {
        #region Constants

        private const string FILE_NAME_FORMAT_BEFORE_CRC = "activities_";
        private const string FILE_NAME_FORMAT_AFTER_CRC = ".mylife";

        #endregion

        public cZipArchiveActivity(string ptDirectory)
            : base(ptDirectory, FILE_NAME_FORMAT_BEFORE_CRC, FILE_NAME_FORMAT_AFTER_CRC, true)
        {
            this.ZipEntryActivity = new cZipEntryActivities(this);
        }

        public aZipEntry<cActivityDTO, cZipArchiveActivity> ZipEntryActivity { get; private set; }
    }

}
