using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Lock;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Serialization;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip.Archive
{
    /// <summary>
    /// Zip archive containing patient profile.
    /// </summary>
    public class cZipArchiveProfile : aZipArchive<cZipArchiveProfile>
    {

        //HINT: DO NOT CHANGE THE FORMAT!
        private const string FILE_NAME_FORMAT_BEFORE_CRC = "profile_{0}_";

        //HINT: DO NOT CHANGE THE VALUE!
        private const string FILE_NAME_FORMAT_AFTER_CRC = ".mylife";

        // extract file id only from complete filename, consisting of the file id and a suffix
        private const string REGEX_FOR_FILE_ID_1 = @"^(?<fileId>profile_";
        /// <summary>
        /// The fileId group spans "profile_&lt;guid&gt;_", the same text GetFilenameBeforeCRC
        /// returns.
        /// </summary>
        private const string REGEX_FOR_FILE_ID_2 = @"_).*\.mylife$";

        /// <summary>
        /// The profile file id, i.e. without the prefix and the suffix (after the crc), 
        /// is the patient id!
        /// </summary>
        private const string REGEX_FILE_ID_ONLY_1 = @"^profile_";
        /// <summary>
        /// Matches the bare prefix "profile_&lt;guid&gt;_" only, with nothing after it.
        /// </summary>
        private const string REGEX_FILE_ID_ONLY_2 = @"_$";

        /// <summary>
        /// Create a new archive to hold the given patient profile.
        /// </summary>
        /// <param name="ptDirectory">Directory where the archive should live.</param>
        /// <param name="poPatient">Patient the profile belongs to.</param>
        public cZipArchiveProfile( string ptDirectory, Guid poPatient )
            : base( ptDirectory, poPatient.ToString(), GetFilenameBeforeCRC( poPatient ), FILE_NAME_FORMAT_AFTER_CRC, true )
        {
            // A new profile archive holds four entries, all tied to the same patient id.
            ZipEntryPatient = new cZipEntryPatient( this, poPatient );
            ZipEntryDevices = new cZipEntryDeviceMapping( this, poPatient );
            ZipEntryEventTypes = new cZipEntryEventType( this, poPatient );
            ZipEntryBolusCalcSettings = new cZipEntryBolusCalcSettings( this, poPatient );
        }

        /// <summary>
        /// Create an instance of the archive object wrapping existing archive data.
        /// </summary>
        /// <param name="paData">The archive data.</param>
        public cZipArchiveProfile( Byte[] paData )
            : base( paData )
        {
            // The patient id comes from the "patient" entry name; unlike the event archive, a
            // missing entry is not caught here.
            var loPatientIdFromFileName = aZipEntry<cPatientDTO, cZipArchiveProfile>.ExtractPatientId( "patient", Archive );
            ZipEntryPatient = new cZipEntryPatient( this, loPatientIdFromFileName );
            ZipEntryDevices = new cZipEntryDeviceMapping( this, loPatientIdFromFileName );
            ZipEntryEventTypes = new cZipEntryEventType( this, loPatientIdFromFileName );
            ZipEntryBolusCalcSettings = new cZipEntryBolusCalcSettings( this, loPatientIdFromFileName );

            // The profile is rejected if the stored patient's id differs from the id in the entry
            // name.
            if ( ZipEntryPatient.GetObject().Id != loPatientIdFromFileName )
            {
                throw new InvalidOperationException( @"patient id " + loPatientIdFromFileName +
                                                     " extracted from the zip entry name  does not match id in the profile " +
                                                     ZipEntryPatient.GetObject().Id );
            }
        }

        /// <summary>
        /// Create an instance of the archive object wrapping existing archive data.
        /// </summary>
        /// <param name="paData">The archive data.</param>
        public cZipArchiveProfile( Byte[] paData, cZipArchiveProfile poLocalProfile )
            : this( paData )
        {
            // Runs after the this(paData) constructor, so all four entries already exist.
            CheckEntriesVersion(poLocalProfile);
        }

        /// <summary>
        /// Tries to find a profile archive file.
        /// </summary>
        /// <param name="ptDirectory">The directory where to look for the file.</param>
        /// <param name="poPatientId">The patient id the archive is looked up for.</param>
        /// <param name="poFile">In case of success: the file info. Undefined if false is returned!</param>
        /// <returns>If true a single file was found and returned, if false no file or more than one file were found.</returns>
        public static Boolean TryGetFile( String ptDirectory, Guid poPatientId, out FileInfo poFile )
        {
            String ltCRC;
            return TryGetFile( ptDirectory, poPatientId, out poFile, out ltCRC );
        }

        /// <summary>
        /// Tries to find a profile archive file.
        /// </summary>
        /// <param name="ptDirectory">The directory where to look for the file.</param>
        /// <param name="poPatientId">The patient id the archive is looked up for.</param>
        /// <param name="poFile">In case of success: the file info. Undefined if false is returned!</param>
        /// <param name="ptCRC">In case of success: the crc of the file content. Undefined if false is returned!</param>
        /// <returns>If true a single file was found and returned, if false no file or more than one file were found.</returns>
        public static Boolean TryGetFile( String ptDirectory, Guid poPatientId, out FileInfo poFile, out String ptCRC )
        {
            // Profile files live in a subdirectory named after the patient id.
            String ltSubDirectory = Path.Combine( ptDirectory, poPatientId.ToString() );
            String ltPath = GetFilenameBeforeCRC( poPatientId );
            String ltSuffix = GetFilenameAfterCRC();
            return TryGetFile( ltSubDirectory, ltPath, ltSuffix, out poFile, out ptCRC );
        }

        /// <summary>
        /// Gets the clear text part of the filename before the content CRC.
        /// </summary>
        /// <returns></returns>
        public static String GetFilenameBeforeCRC( Guid poPatientId )
        {
            return String.Format( FILE_NAME_FORMAT_BEFORE_CRC, poPatientId );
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
        /// The zip entry, providing the patient profile.
        /// </summary>
        public aZipEntry<cPatientDTO, cZipArchiveProfile> ZipEntryPatient { get; private set; }

        /// <summary>
        /// The zip entry, providing the devices of the patient profile.
        /// </summary>
        public aZipEntry<cDeviceDTO, cZipArchiveProfile> ZipEntryDevices { get; private set; }

        /// <summary>
        /// The zip entry, providing the event types of the patient profile.
        /// </summary>
        public aZipEntry<cEventTypeDTO, cZipArchiveProfile> ZipEntryEventTypes { get; private set; }

        /// <summary>
        /// The zip entry, providing the bolus calculator settings of the patient profile.
        /// </summary>
        public aZipEntry<cBoluscalcSettingsDTO, cZipArchiveProfile> ZipEntryBolusCalcSettings { get; private set; }


        /// <summary>
        /// Read the given patient profile archive file.
        /// </summary>
        /// <param name="paPatientFile">The profile archive file.</param>
        /// <param name="poPatient">The patient in the profile.</param>
        /// <param name="poDevices">The devices in the profile.</param>
        /// <param name="poEventTypes">The event types in the profile.</param>
        /// <param name="poBoluscalcSettings">The bolus calculator settings in the profile.</param>
        public static void ReadPatientFile(Byte[] paPatientFile, //
                                            out cPatientDTO poPatient, //
                                            out List<cDeviceDTO> poDevices, //
                                            out List<cEventTypeDTO> poEventTypes,//
                                            out cBoluscalcSettingsDTO poBoluscalcSettings)

        {
            // The archive is disposed after reading; the DTOs returned are used after disposal.
            using ( cZipArchiveProfile loArchiveProfile = new cZipArchiveProfile( paPatientFile ) )
            {
                loArchiveProfile.ZipEntryPatient.TryGetObject( out poPatient );
                loArchiveProfile.ZipEntryDevices.TryGetList( out poDevices );
                loArchiveProfile.ZipEntryEventTypes.TryGetList( out poEventTypes );
                loArchiveProfile.ZipEntryBolusCalcSettings.TryGetObject( out poBoluscalcSettings );
            }
        }

        /// <summary>
        /// Read the given patient profile archive file.
        /// </summary>
        /// <param name="paPatientFile">The profile archive file.</param>
        /// <param name="poPatient">The patient in the profile.</param>
        /// <param name="poDevices">The devices in the profile.</param>
        /// <param name="poEventTypes">The event types in the profile.</param>
        /// <param name="poBoluscalcSettings">FW1.5: The system bolus calculator settings.</param>
        public static void ReadPatientFile(Byte[] paPatientFile, //
                                            out cPatientDTO poPatient, //
                                            out List<cDeviceDTO> poDevices, //
                                            out List<cEventTypeDTO> poEventTypes, //
                                            out cBoluscalcSettingsDTO poBoluscalcSettings,
                                            cZipArchiveProfile poProfileArchive)

        {
            // This overload also runs the version update against poProfileArchive before reading.
            using (cZipArchiveProfile loArchiveProfile = new cZipArchiveProfile(paPatientFile, poProfileArchive))
            {
                loArchiveProfile.ZipEntryPatient.TryGetObject(out poPatient);
                loArchiveProfile.ZipEntryDevices.TryGetList(out poDevices);
                loArchiveProfile.ZipEntryEventTypes.TryGetList(out poEventTypes);
                loArchiveProfile.ZipEntryBolusCalcSettings.TryGetObject(out poBoluscalcSettings);
            }
        }

        /// <summary>
        /// Enforce the given patient id to all patient devices.
        /// </summary>
        /// <param name="poDevices">The devices of the patient profile.</param>
        /// <param name="poPatientId">The patient id.</param>
        public static void UpdatePatientId( Guid poPatientId, cPatientDTO poPatient, List<cDeviceDTO> poDevices )
        {
            // The devices list may be null, but poPatient must not be.
            if(poDevices != null)
                poDevices.ForEach( loDevice => loDevice.PatientId = poPatientId );
            poPatient.Id = poPatientId;
            if(poPatient.PatientProfile != null)
                poPatient.PatientProfile.PatientId = poPatientId;
            if(poPatient.PatientTherapy != null)
                poPatient.PatientTherapy.PatientId = poPatientId;
        }

        /// <summary>
        /// Drops devices removed after they were added and sets poPatient.Devices to the rest; a
        /// null list leaves Devices unchanged.
        /// </summary>
        public static void UpdatePatientDevices( cPatientDTO poPatient, List<cDeviceDTO> poDevices )
        {
            if ( poDevices != null )
            {
                poDevices.RemoveAll( loDevice =>
                {
                    // A device with no remove date, or one on or before its add date, is kept.
                    if ( loDevice.RemoveDate.HasValue && (loDevice.RemoveDate > loDevice.AddDate) )
                        return true;
                    return false;
                } );
                poPatient.Devices = poDevices.ToArray();
            }
        }

        /// <summary>
        /// Read the given patient profile archive file.
        /// </summary>
        /// <param name="paPatientFile">The profile archive file.</param>
        /// <param name="poPatient">The patient in the profile.</param>
        /// <param name="poDevices">The devices in the profile.</param>
        /// <param name="poEventTypes">The event types in the profile.</param>
        /// <param name="poPatientId">The patient id to apply.</param>
        /// <param name="poBoluscalcSettings">FW1.5: The bolus calculator settings.</param>
        public static void ReadPatientFileUpdatePatientId( Byte[] paPatientFile, //
                                                            Guid poPatientId, //
                                                            out cPatientDTO poPatient, //
                                                            out List<cDeviceDTO> poDevices, //
                                                            out List<cEventTypeDTO> poEventTypes, //
                                                            out cBoluscalcSettingsDTO poBoluscalcSettings)

        {
            // The order matters: ids are set on all devices before the removed ones are filtered
            // out and attached to the patient.
            ReadPatientFile( paPatientFile, out poPatient, out poDevices, out poEventTypes, out poBoluscalcSettings);
            UpdatePatientId( poPatientId, poPatient, poDevices );
            UpdatePatientDevices( poPatient, poDevices );
        }
        /// <summary>
        /// Gets the regex matching the file id of the profile archive of the given patient.
        /// </summary>
        /// <param name="poPatientId">The patient id.</param>
        /// <returns></returns>
        internal static Regex GetRegexFileIdOnly( Guid poPatientId )
        {
            return new Regex( REGEX_FILE_ID_ONLY_1 + poPatientId + REGEX_FILE_ID_ONLY_2 );
        }

        internal String GenerateFileName( Guid poPatientId )
        {
            return GenerateFileName( GetFilenameBeforeCRC( poPatientId ), GetFilenameAfterCRC() );
        }

        public static Regex GetRegexForFileId( Guid poPatientId )
        {
            return new Regex( REGEX_FOR_FILE_ID_1 + poPatientId + REGEX_FOR_FILE_ID_2 );
        }

        public static String GetFileFilter( Guid poPatientId )
        {
            // E.g. "profile_<guid>_*.mylife", matching the profile file whatever its CRC.
            return String.Format( FILE_NAME_FORMAT_BEFORE_CRC, poPatientId ) + "*" + FILE_NAME_FORMAT_AFTER_CRC;
        }

        /// <summary>
        /// Check whether the given complete file name fits the regex. If yes the file id part is extracted.
        /// </summary>
        /// <param name="ptCompleteFileName"></param>
        /// <param name="poRegex"></param>
        /// <param name="ptFileId">In case of success: the file id. Undefined if false is returned!</param>
        /// <returns>If true a file id was found; if false no file id was found.</returns>
        public static Boolean TryGetFileId( string ptCompleteFileName, Regex poRegex, out string ptFileId )
        {
            Match loMatch = poRegex.Match( ptCompleteFileName );
            if ( loMatch.Success )
            {
                ptFileId = loMatch.Groups["fileId"].Value;
                return true;
            }
            else
            {
                ptFileId = null;
                return false;
            }
        }


        public static Boolean IsNewerThan( String ptDirectory, Guid poPatientId, DateTime pdtUTC )
        {
            DirectoryInfo loSubDirectory = new DirectoryInfo( Path.Combine( ptDirectory, poPatientId.ToString() ) );
            if ( loSubDirectory.Exists )
            {
                // The wildcard stands for the CRC part of the name.
                String ltFilter = GetFilenameBeforeCRC( poPatientId ) + "*" + FILE_NAME_FORMAT_AFTER_CRC;
                using ( new cPatientLock( ptDirectory, poPatientId, true ) )
                {
                    using ( var loEnumerator = loSubDirectory.EnumerateFiles( ltFilter ).GetEnumerator() )
                    {
                        // No matching file returns false below.
                        if ( loEnumerator.MoveNext() )
                        {
                            var loFile = loEnumerator.Current;
                            // A second match means the profile is ambiguous, so it throws instead
                            // of picking one.
                            if ( loEnumerator.MoveNext() )
                            {
                                throw new InvalidOperationException( "ambiguous profile files found" );
                            }

                            // Strictly later; equal times count as not newer.
                            return loFile.LastWriteTimeUtc > pdtUTC;
                        }
                    }
                }
            }

            return false;
        }


        public static void DeleteFile( string ptDirectory, Guid poPatientId )
        {
            String ltCRC;
            FileInfo loFile;
            String ltPath = GetFilenameBeforeCRC( poPatientId );
            // Deletes only when a single profile file is found.
            if( TryGetFile( Path.Combine( ptDirectory, poPatientId.ToString() ), ltPath, GetFilenameAfterCRC(), out loFile, out ltCRC ) )
            {
                loFile.Delete();
            }
        }

        protected override void CheckEntriesVersion(cZipArchiveProfile poLocalArchive)
        {
            // The version is taken from the patient entry and applies to the other entries as
            // well.
            string dataVersion = ZipEntryPatient.ExtractCurrentVersion();
            if (string.IsNullOrEmpty(dataVersion))
            {
                throw new System.Exception("Entry version not found");
            }

            if (dataVersion != "1_7")
            {
                // Both reads use the same entry, so the object written back is the one just read
                // from this archive.
                ZipEntryPatient.TryGetObject(out cPatientDTO poSentPatient);
                ZipEntryPatient.TryGetObject(out cPatientDTO poLocalPatient);
                     
                ZipEntryPatient.PutObject(poSentPatient);

                List<cDeviceDTO> newDevices = null;
                List<cDeviceDTO> clientDevices = null;
                if (ZipEntryDevices != null) ZipEntryDevices.TryGetList(out clientDevices);
                if(poLocalArchive.ZipEntryDevices != null) poLocalArchive.ZipEntryDevices.TryGetList(out newDevices);
                if (clientDevices != null)
                {
                    List<cDeviceDTO> updatedClientDevices = null;
                    if (newDevices != null)
                    {
                        // extract same device to get server data
                        updatedClientDevices = new List<cDeviceDTO>();
                        foreach (var clientDevice in clientDevices)
                        {
                            var newDeviceIfExisting = newDevices.SingleOrDefault(
                                x => x.DeviceId == clientDevice.DeviceId && x.RemoveDate == null);
                            if (newDeviceIfExisting != null)
                            {
                                // Data older than "1_5" takes Active and Version from the local
                                // device; older than "1_6" also takes the service versions.
                                if (cArchiveEntryHelper.DataVersionIsLowerThan(dataVersion, "1_5"))
                                {
                                    clientDevice.Active = newDeviceIfExisting.Active;
                                    clientDevice.Version = newDeviceIfExisting.Version;
                                }
                                if (cArchiveEntryHelper.DataVersionIsLowerThan(dataVersion, "1_6"))
                                {
                                    clientDevice.PumpBaseServiceVersion = newDeviceIfExisting.PumpBaseServiceVersion;
                                    clientDevice.SettingsServiceVersion = newDeviceIfExisting.SettingsServiceVersion;
                                    clientDevice.HistoryServiceVersion = newDeviceIfExisting.HistoryServiceVersion;
                                }
                            }
                            updatedClientDevices.Add(clientDevice);
                        }
                    }
                    else
                    {
                        updatedClientDevices = clientDevices;
                    }
                    ZipEntryDevices.PutList(updatedClientDevices);
                }

                // IOBHandlingMode is copied only if both sides hold bolus settings and the data is
                // older than "1_7".
                if(ZipEntryBolusCalcSettings.TryGetObject(out var clientBolusCalc) && clientBolusCalc != null)
                    if (poLocalArchive.ZipEntryBolusCalcSettings.TryGetObject(out var serverBolusCalc) && serverBolusCalc != null)
                        if (cArchiveEntryHelper.DataVersionIsLowerThan(dataVersion, "1_7"))
                        {
                            clientBolusCalc.IOBHandlingMode = serverBolusCalc.IOBHandlingMode;
                            ZipEntryBolusCalcSettings.PutObject(clientBolusCalc);
                        }
            }
        }
    }
}
