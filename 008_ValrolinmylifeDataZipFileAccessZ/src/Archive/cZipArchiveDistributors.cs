/*
 * Ties an archive type to a directory, the name parts "distributors_" and ".mylife" and a true
 * flag, all given to the base constructor. Its one entry, a cZipEntryDistributor typed for
 * cValrolinDistributorDTO, is set in the constructor and cannot be replaced from outside.
 */
using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Serialization;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip.Archive
{
    public class cZipArchiveDistributors : aZipArchive<cZipArchiveDistributors>
    {
        #region Constants

        private const string FILE_NAME_FORMAT_BEFORE_CRC = "distributors_";
        private const string FILE_NAME_FORMAT_AFTER_CRC = ".mylife";

        #endregion

        public cZipArchiveDistributors(string ptDirectory) : base(ptDirectory, FILE_NAME_FORMAT_BEFORE_CRC, FILE_NAME_FORMAT_AFTER_CRC, true)
        {
            this.ZipEntryDistributors = new cZipEntryDistributor(this);
        }

        public aZipEntry<cValrolinDistributorDTO, cZipArchiveDistributors> ZipEntryDistributors { get; private set; }
    }
}
