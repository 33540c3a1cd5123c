using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Core.Logging;
using Valrolin.mylife.Data.DataSource.Entities;
using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Exception;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Lock;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Serialization;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip.Archive
{
    /// <summary>
    /// Zip archive containing a set of events.
    /// </summary>
    public class cZipArchiveEvent : aZipArchive<cZipArchiveEvent>
    {

        /// <summary>
        /// Group 1 is the year and group 2 the month, e.g.
        /// "&lt;guid&gt;_2021_02_&lt;crc&gt;.mylife" gives 2021 and 2; the first underscore ends
        /// the patient id, which a GUID string never contains.
        /// </summary>
        private static readonly Regex REGEX_FOR_TIMESTAMP = new Regex( @"^[^_]+_(\d+)_(\d+)_.*\.mylife$" );

        //HINT: DO NOT CHANGE THE FORMAT!
        private const String FILE_NAME_FORMAT_BEFORE_CRC = @"{0}_{1:D4}_{2:D2}_";

        //HINT: DO NOT CHANGE THE VALUE!
        private const String FILE_NAME_FORMAT_AFTER_CRC = @".mylife";

        // extract file id only from complete filename, consisting of the file id, and year and month
        private const string REGEX_FOR_FILE_ID_1 = @"^(?<fileId>";
        /// <summary>
        /// The fileId group takes the patient id, year and month with the trailing underscore, e.g.
        /// "&lt;guid&gt;_2021_02_", so it equals GetFilenameBeforeCRC for that month.
        /// </summary>
        private const string REGEX_FOR_FILE_ID_2 = @"_(?<year>\d{4})_(?<month>\d{2})_).*\.mylife$";

        /// <summary>
        /// The event file id, i.e. without month, year, crc and suffix, is the patient id!
        /// </summary>
        private const string REGEX_FILE_ID_ONLY_1 = @"^";
        /// <summary>
        /// Matches only a bare prefix with nothing after the month underscore; a prefix with any
        /// extra suffix fails and is skipped by ListMonthsNoSuffix.
        /// </summary>
        private const string REGEX_FILE_ID_ONLY_2 = @"_(?<year>\d{4})_(?<month>\d{2})_$";

        /// <summary>
        /// Creates a new event archive.
        /// </summary>
        /// <param name="ptDirectory">Set the target directory to store the archive.</param>
        /// <param name="poPatient">Id of the patient the events are created for.</param>
        /// <param name="poMonth">Set the month and year to which the event archive belongs.</param>
        public cZipArchiveEvent( string ptDirectory, Guid poPatient, cMonth poMonth )
            : this( ptDirectory, poPatient, poMonth.Year, poMonth.Month )
        { }

        /// <summary>
        /// Creates a new event archive.
        /// </summary>
        /// <param name="ptDirectory">Set the target directory to store the archive.</param>
        /// <param name="poPatient">Id of the patient the events are created for.</param>
        /// <param name="piYear">Year to which the event archive belongs.</param>
        /// <param name="piMonth">Month to which the event archive belongs.</param>
        public cZipArchiveEvent( String ptDirectory, Guid poPatient, int piYear, int piMonth )
            : base( ptDirectory, poPatient.ToString(), GetFilenameBeforeCRC( poPatient, piYear, piMonth ), FILE_NAME_FORMAT_AFTER_CRC, false )
        {
            // A new archive takes its patient id from the caller, not from entry data.
            ZipEntryEvent = new cZipEntryEvent( this, poPatient );
        }

        /// <summary>
        /// Creates an instance of the archive object wrapping existing archive data.
        /// </summary>
        /// <param name="paData">The archive data.</param>
        public cZipArchiveEvent( Byte[] paData )
            : base( paData )
        {
            // The patient id is read from the "EVT" entry name, not from the file name the
            // variable name suggests.
            Guid loPatientIdFromFileName;
            try
            {
                loPatientIdFromFileName = aZipEntry<cEventDTO, cZipArchiveEvent>.ExtractPatientId( "EVT", Archive );
            }
            catch ( cZipFileLoadNoZipEntryException )
            {
                // An archive without an event entry still loads, with an empty patient id.
                loPatientIdFromFileName = Guid.Empty;
            }
            ZipEntryEvent = new cZipEntryEvent( this, loPatientIdFromFileName );
            // Only the first event read back is compared; an empty archive passes this check.
            if ( ZipEntryEvent.TryGetObject( out cEventDTO loEvent ) && loEvent.PatientId != loPatientIdFromFileName )
            {
                throw new InvalidOperationException( @"patient id " + loPatientIdFromFileName +
                                                     " extracted from the zip entry name does not match id in the first event " + loEvent.PatientId );
            }
        }

        /// <summary>
        /// Creates an instance of the archive object wrapping existing archive data.
        /// </summary>
        /// <param name="paData">The archive data.</param>
        public cZipArchiveEvent( Byte[] paData, cZipArchiveEvent poLocalArchive )
            : this( paData )
        {
            // Runs after the this(paData) constructor, so ZipEntryEvent is already set and the
            // version check can read it.
            CheckEntriesVersion(poLocalArchive);
        }


        /// <summary>
        /// Tries to find an event archive file.
        /// </summary>
        /// <param name="ptDirectory">The directory where to look for the file.</param>
        /// <param name="poPatientId">The patient id the archive is looked up for.</param>
        /// <param name="poMonth">The year and month the archive is looked up for.</param>
        /// <param name="poFile">In case of success: the file info. Undefined if false is returned!</param>
        /// <returns>If true a single file was found and returned, if false no file or more than one file were found.</returns>
        public static Boolean TryGetFile( String ptDirectory, Guid poPatientId, cMonth poMonth, out FileInfo poFile )
        {
            // The CRC is discarded; callers of this overload only need the file.
            String ltCRC;
            return TryGetFile( ptDirectory, poPatientId, poMonth, out poFile, out ltCRC );
        }

        /// <summary>
        /// Tries to find an event archive file.
        /// </summary>
        /// <param name="ptDirectory">The directory where to look for the file.</param>
        /// <param name="moPatientId">The patient id the archive is looked up for.</param>
        /// <param name="poMonth">The year and month the archive is looked up for.</param>
        /// <param name="poFile">In case of success: the file info. Undefined if false is returned!</param>
        /// <param name="ptCRC">In case of success: the crc of the file content. Undefined if false is returned!</param>
        /// <returns>If true a single file was found and returned, if false no file or more than one file were found.</returns>
        public static Boolean TryGetFile( String ptDirectory, Guid moPatientId, cMonth poMonth, out FileInfo poFile, out String ptCRC )
        {
            // Event files live in a subdirectory named after the patient id.
            String ltSubDirectory = Path.Combine( ptDirectory, moPatientId.ToString() );
            String ltPath = GetFilenameBeforeCRC( moPatientId, poMonth.Year, poMonth.Month );
            String ltSuffix = GetFilenameAfterCRC();
            return TryGetFile( ltSubDirectory, ltPath, ltSuffix, out poFile, out ptCRC );
        }

        /// <summary>
        /// Gets the clear text part of the filename before the content CRC.
        /// </summary>
        /// <returns></returns>
        public static String GetFilenameBeforeCRC( Guid poPatientId, int piYear, int piMonth )
        {
            // Year is padded to four digits and month to two, e.g. 2021 and 2 give
            // "<guid>_2021_02_"; the regexes above depend on this padding.
            return String.Format( FILE_NAME_FORMAT_BEFORE_CRC, poPatientId, piYear, piMonth );
        }

        /// <summary>
        /// Gets the clear text part of the filename after the content CRC.
        /// </summary>
        /// <returns></returns>
        public static String GetFilenameAfterCRC()
        {
            return FILE_NAME_FORMAT_AFTER_CRC;
        }

        /// <summary>
        /// Gets the file name filter used for file lookup.
        /// </summary>
        /// <returns></returns>
        public static String GetFileFilter( Guid poPatientId )
        {
            // Year and month become "*" wildcards, e.g. "<guid>_*_*_*.mylife", which matches every
            // month and CRC of the patient.
            return String.Format( FILE_NAME_FORMAT_BEFORE_CRC, poPatientId, "*", "*" ) + "*" + FILE_NAME_FORMAT_AFTER_CRC;
        }

        /// <summary>
        /// The zip entry, providing the events.
        /// </summary>
        public aZipEntry<cEventDTO, cZipArchiveEvent> ZipEntryEvent { get; private set; }

        /// <summary>
        /// Generates the name of the file to which the archive will be saved.
        /// </summary>
        /// <returns></returns>
        internal String GenerateFileName( Guid poPatientId, cMonth poMonth )
        {
            return GenerateFileName( GetFilenameBeforeCRC( poPatientId, poMonth.Year, poMonth.Month ), GetFilenameAfterCRC() );
        }


        /// <summary>
        /// List months containing an event archive for the given patient in the given directory.
        /// </summary>
        /// <param name="ptDirectory">The directory to search.</param>
        /// <param name="poPatient">The patient id.</param>
        /// <returns>A sorted list containing all months. Empty if there are no event archives for the patient.</returns>
        public static IEnumerable<cMonth> ListMonths( String ptDirectory, Guid poPatient )
        {
            // A filter that always returns true lists every month with an archive.
            return ListMonths( ptDirectory, poPatient, poFilter => true );
        }

        /// <summary>
        /// List months containing an event archive for the given patient in the given directory.
        /// </summary>
        /// <param name="ptDirectory">The directory to search.</param>
        /// <param name="poPatientId">The patient id.</param>
        /// <param name="pdtUTC">Starttime to scan months from</param>
        /// <returns></returns>
        public static IEnumerable<cMonth> ListMonthsNewerThan( String ptDirectory, Guid poPatientId, DateTime pdtUTC )
        {
            // Strictly later than pdtUTC; a file written exactly at pdtUTC is left out.
            return ListMonths( ptDirectory, poPatientId, poFilter => poFilter.LastWriteTimeUtc > pdtUTC );
        }

        /// <summary>
        ///  List months containing an event archive for the given patient and fulfilling a file filter in the given directory.
        /// </summary>
        /// <param name="ptDirectory">The directory to search.</param>
        /// <param name="poPatientId">The patient id.</param>
        /// <param name="poFileFilter">A predicate for filtering the files based on last write.</param>
        /// <returns></returns>
        public static IEnumerable<cMonth> ListMonths( String ptDirectory, Guid poPatientId, Predicate<FileInfo> poFileFilter )
        {
            // Sorted newest month first; the set also collapses duplicate months, e.g. two files
            // for the same month.
            SortedSet<cMonth> loMonths = new SortedSet<cMonth>( new cDescendedComparer<cMonth>() );

            DirectoryInfo loSubDirectory = new DirectoryInfo( Path.Combine( ptDirectory, poPatientId.ToString() ) );
            // A missing patient directory gives an empty result without taking the lock.
            if ( loSubDirectory.Exists )
            {
                // The lock is held while the directory is enumerated.
                using ( new cPatientLock( ptDirectory, poPatientId, true ) )
                {
                    foreach ( FileInfo loFileName in loSubDirectory.EnumerateFiles() )
                    {
                        if ( poFileFilter( loFileName ) )
                        {
                            Match loMatch = REGEX_FOR_TIMESTAMP.Match( loFileName.Name );
                            // Files whose names do not fit the year/month pattern are skipped
                            // silently.
                            if ( loMatch.Success )
                            {
                                int liYear = int.Parse( loMatch.Groups[ 1 ].Value );
                                int liMonth = int.Parse( loMatch.Groups[ 2 ].Value );
                                loMonths.Add( new cMonth( liYear, liMonth ) );
                            }
                        }
                    }
                }
            }

            return loMonths;
        }

        /// <summary>
        /// Return a list of months for a given array of file prefixes, just using the year and month, 
        /// hence only valid for file prefixes which don't have any other suffix added for the month.
        /// 
        /// The expected format is <patient id>_<year>_<month>, for future compatibilities with new prefix
        /// formats, a filter has to be applied on the file prefixes array.
        /// </summary>
        /// <param name="poPatientId"></param>
        /// <param name="paFilePrefixes"></param>
        /// <returns></returns>
        public static IEnumerable<cMonth> ListMonthsNoSuffix( Guid poPatientId, string[] paFilePrefixes )
        {
            // Newest month first, with duplicates removed as in ListMonths.
            SortedSet<cMonth> loMonths = new SortedSet<cMonth>( new cDescendedComparer<cMonth>() );

            Regex loRegex = GetRegexFileIdOnly(poPatientId);

            foreach ( var loNextFilePrefix in paFilePrefixes )
            {
                Match loMatch = loRegex.Match(loNextFilePrefix);
                if ( loMatch.Success )
                {
                    // The regex allows only four and two digits, so int.Parse cannot overflow
                    // here.
                    int liYear = int.Parse( loMatch.Groups["year"].Value );
                    int liMonth = int.Parse( loMatch.Groups["month"].Value );
                    loMonths.Add( new cMonth( liYear, liMonth ) );
                }
            }

            return loMonths;
        }

        public static Regex GetRegexFileIdOnly( Guid poPatientId )
        {
            // The GUID's default "D" string has only hex digits and hyphens, so it needs no regex
            // escaping.
            return new Regex( REGEX_FILE_ID_ONLY_1 + poPatientId + REGEX_FILE_ID_ONLY_2 );
        }

        public static Regex GetRegexForFileId( Guid poPatientId )
        {
            return new Regex( REGEX_FOR_FILE_ID_1 + poPatientId + REGEX_FOR_FILE_ID_2 );
        }

        /// <summary>
        /// See below. This method extracts the file id only from the given file and the corresponding pre-generated regex.
        /// </summary>
        /// <param name="ptCompleteFileName"></param>
        /// <param name="poRegex"></param>
        /// <param name="ptFileId">In case of success: the file id. Undefined if false is returned!</param>
        /// <param name="piYear">Year month string, e.g. 2021_02</param>
        /// <param name="piMonth">Year month string, e.g. 2021_02</param>
        /// <returns>If true a file id was found; if false no file id was found.</returns>
        public static Boolean TryGetFileId( string ptCompleteFileName, Regex poRegex, out string ptFileId, out int piYear, out int piMonth )
        {
            // Year and month come back as 0 on failure, so callers must check the result first.
            Match loMatch = poRegex.Match( ptCompleteFileName );
            if ( loMatch.Success )
            {
                ptFileId = loMatch.Groups["fileId"].Value;
                piYear = int.Parse( loMatch.Groups["year"].Value );
                piMonth = int.Parse( loMatch.Groups["month"].Value );
                return true;
            }
            else
            {
                ptFileId = null;
                piYear = 0;
                piMonth = 0;
                return false;
            }
        }

        internal static void DeleteFile( string ptDirectory, Guid poPatientId, cMonth poMonth )
        {
            String ltCRC;
            FileInfo loFile;
            String ltPath = GetFilenameBeforeCRC( poPatientId, poMonth.Year, poMonth.Month );
            // Only deletes when exactly one matching file is found; with none or several nothing
            // happens.
            if( TryGetFile( Path.Combine( ptDirectory, poPatientId.ToString() ), ltPath, GetFilenameAfterCRC(), out loFile, out ltCRC ) )
            {
                loFile.Delete();
            }
        }


        /// <summary>
        /// Checks if the entries of the client archive are outdated.
        /// </summary>
        /// <param name="poServerArchive">server event archive</param>
        protected override void CheckEntriesVersion(cZipArchiveEvent poServerArchive)
        {
            // The local archive passed in from the constructor is used here as the server archive.
            var poServerEventEntry = poServerArchive.ZipEntryEvent;
            // Version strings look like "1_7"; a missing version throws rather than guessing a
            // format.
            string dataVersion = ZipEntryEvent.ExtractCurrentVersion();
            if (string.IsNullOrEmpty(dataVersion))
            {
                throw new System.Exception("Entry version not found");
            }
            // Data already at "1_7" is left untouched.
            if (dataVersion != "1_7")
            {
                List<cEventDTO> clientEventsSent = null;
                List<cEventDTO> serverArchiveEvents = null;
                if (ZipEntryEvent != null) ZipEntryEvent.TryGetList(out clientEventsSent);
                if (poServerEventEntry != null) poServerEventEntry.TryGetList(out serverArchiveEvents);

                // Without client events there is nothing to rewrite and the entry stays as it is.
                if (clientEventsSent == null) return;
                List<cEventDTO> newList = null;
                if (serverArchiveEvents != null)
                {
                    // extract same events to get data server data
                    newList = new List<cEventDTO>();
                    foreach (var clientEvent in clientEventsSent)
                    {
                        // SingleOrDefault throws if the server holds two live events with the same
                        // id; deleted events on either side never match.
                        var serverArchiveEvent = serverArchiveEvents.SingleOrDefault(
                            poEvent => poEvent.EventId == clientEvent.EventId && !poEvent.Deleted && !clientEvent.Deleted);
                        if (serverArchiveEvent != null)
                        {
                            // For data older than "1_5" these four fields are filled from the
                            // server copy of the event.
                            if (cArchiveEntryHelper.DataVersionIsLowerThan(dataVersion, "1_5"))
                            {
                                clientEvent.IndexOnDevice = serverArchiveEvent.IndexOnDevice;
                                clientEvent.DeviceId = serverArchiveEvent.DeviceId;
                                clientEvent.IsRunning = serverArchiveEvent.IsRunning;
                                clientEvent.NotForIOB = serverArchiveEvent.NotForIOB;
                            }
                        }
                        // Every client event is kept, matched or not; only the fields are updated.
                        newList.Add(clientEvent);
                    }
                }
                else
                {
                    // Without server events the client list is written back unchanged.
                    newList = clientEventsSent;
                }
                ZipEntryEvent.PutList(newList);
            }
        }
  }
}
