using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Serialization;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip.Archive
{
    /// <summary>
    /// Zip archive containing global preferences.
    /// </summary>
    public class cZipArchiveGlobalPreferences : aZipArchive<cZipArchiveGlobalPreferences>
    {

        //HINT: DO NOT CHANGE THE FORMAT!
        private const string FILE_NAME_FORMAT_BEFORE_CRC = "globalsettings_";

        //HINT: DO NOT CHANGE THE VALUE!
        private const string FILE_NAME_FORMAT_AFTER_CRC = ".mylife";

        /// <summary>
        /// Create an instance of the archive object wrapping existing archive data.
        /// </summary>
        /// <param name="ptDirectory">Directory where the archive should live.</param>
        public cZipArchiveGlobalPreferences( string ptDirectory )
            : base( ptDirectory, FILE_NAME_FORMAT_BEFORE_CRC, FILE_NAME_FORMAT_AFTER_CRC, true )
        {
            // Global preferences are not per patient, so this archive takes no patient id.
            ZipEntryGlobalPreferences = new cZipEntryGlobalPreferences( this );
        }

        /// <summary>
        /// The zip entry, providing the global preferences dto.
        /// </summary>
        public aZipEntry<cGlobalPreferencesDTO, cZipArchiveGlobalPreferences> ZipEntryGlobalPreferences { get; private set; }

    }
}
