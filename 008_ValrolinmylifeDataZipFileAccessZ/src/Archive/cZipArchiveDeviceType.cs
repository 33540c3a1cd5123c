/*
 * Ties an archive type to a directory, the name parts "devices_" and ".mylife" and a true flag,
 * all given to the base constructor. Its one entry, a cZipEntryDeviceTypes bound to this archive,
 * is typed for cDeviceTypeDTO.
 */
using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Serialization;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip.Archive
{
    public class cZipArchiveDeviceType : aZipArchive<cZipArchiveDeviceType>
    {
        #region Constants

        private const string FILE_NAME_FORMAT_BEFORE_CRC = "devices_";
        private const string FILE_NAME_FORMAT_AFTER_CRC = ".mylife";

        #endregion

        public cZipArchiveDeviceType(string ptDirectory)
            : base(ptDirectory, FILE_NAME_FORMAT_BEFORE_CRC, FILE_NAME_FORMAT_AFTER_CRC, true)
        {
            this.ZipEntryDeviceTypes = new cZipEntryDeviceTypes(this);
        }

        public aZipEntry<cDeviceTypeDTO, cZipArchiveDeviceType> ZipEntryDeviceTypes { get; private set; }
    }
}
