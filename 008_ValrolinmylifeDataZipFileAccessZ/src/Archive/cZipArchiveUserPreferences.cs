using System;
using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Serialization;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip.Archive
{
    /// <summary>
    /// Zip archive containing user preferences.
    /// </summary>
    public class cZipArchiveUserPreferences : aZipArchive<cZipArchiveUserPreferences>
    {

        //HINT: DO NOT CHANGE THE FORMAT!
        private const String FILE_NAME_FORMAT_BEFORE_CRC = "settings_";

        //HINT: DO NOT CHANGE THE VALUE!
        private const String FILE_NAME_FORMAT_AFTER_CRC = ".mylife";

        /// <summary>
        /// Create an instance of the archive object wrapping existing archive data.
        /// </summary>
        /// <param name="ptDirectory">Directory where the archive should live.</param>
        public cZipArchiveUserPreferences( String ptDirectory )
            : base( ptDirectory, FILE_NAME_FORMAT_BEFORE_CRC, FILE_NAME_FORMAT_AFTER_CRC, true )
        {
            // User preferences are not per patient, so this archive takes no patient id.
            ZipEntryUserPreferences = new cZipEntryUserPreferences( this );
        }

        /// <summary>
        /// The zip entry, providing the user preferences dto.
        /// </summary>
        public aZipEntry<cUserPreferencesDTO, cZipArchiveUserPreferences> ZipEntryUserPreferences { get; private set; }

    }
}
