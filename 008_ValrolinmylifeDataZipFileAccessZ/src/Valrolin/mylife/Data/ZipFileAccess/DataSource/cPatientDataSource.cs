using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Logging;
using Valrolin.mylife.Data.DataSource;
using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.EventHandler;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Archive;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Cache;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Exception;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Lock;

namespace Valrolin.mylife.Data.ZipFileAccess.DataSource
{
    /// <summary>
    /// Patient data source. Each patient has a folder named by its Guid under mtDirectory. Access
    /// goes either through the per-patient cCacheProfile or straight to the profile archive under a
    /// cPatientLock.
    /// </summary>
    public class cPatientDataSource : IPatientDataSource
    {
        #region Members

        /// <summary>
        /// The directory of in which the patient data are stored.
        /// </summary>
        private string mtDirectory;

        /// <summary>
        /// Set of async event handlers that get registered when a patient
        /// is loaded by using this data source.
        /// </summary>
        private cProfileAsyncEvents moAsyncEventHandlers;

        /// <summary>
        /// Holds per-patient event caches that must be discarded when a patient is deleted.
        /// </summary>
        private iEventCacheInstanceManager moEventCacheInstanceManager;

        #endregion Members

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="cPatientDataSource"/> class.
        /// </summary>
        /// <param name="ptDirectory">
        /// The directory of in which the patient data are stored.
        /// </param>
        /// <param name="poAsyncEventHandlers">
        /// Set of async event handlers that get registered when a patient
        /// is loaded by using this data source.
        /// </param>
        public cPatientDataSource( string ptDirectory, cProfileAsyncEvents poAsyncEventHandlers, iEventCacheInstanceManager poEventCacheInstanceManager )
        {
            this.mtDirectory = ptDirectory;
            this.moAsyncEventHandlers = poAsyncEventHandlers;
            this.moEventCacheInstanceManager = poEventCacheInstanceManager;
        }

        /// <summary>
        /// Gets a <see cref="cCacheProfile"/>-Object which is responsible to access and
        /// hold cached instances of data related to a patient identified by the <paramref name="poPatientId"/>.
        /// </summary>
        /// <param name="poPatientId">
        /// The id of the patient whose related data instances will be managed by the resulting <see cref="cCacheProfile"/> object.
        /// </param>
        /// <returns>
        /// An instance of <see cref="cCacheProfile"/> for the <see cref="mtDirectory"/>
        /// and <paramref name="poPatientId"/>.
        /// </returns>
        public cCacheProfile GetCacheProfile( Guid poPatientId )
        {
            return cCacheProfile.GetInstance( this.mtDirectory, poPatientId, this.moAsyncEventHandlers );
        }

        /// <summary>
        /// Bypasses the cache for accessing the file storage directly.
        /// Creates a <see cref="cZipArchiveProfile"/> and a <see cref="cPatientLock"/> object.
        /// Then runs the action <paramref name="poAction"/> on the ZIP archive.
        /// Disposes the ZIP archive. After the ZIP archive was disposed, the lock will be released.
        /// </summary>
        /// <param name="poPatientId">
        /// The id of the patient whose data will be accessed.
        /// </param>
        /// <param name="poAction">
        /// An action that gets the <see cref="cZipArchiveProfile"/> as a parameter.
        /// It is executed while the ZIP archive is open.
        /// Use this to modify the data.
        /// </param>
        private void AccessZipFileDirectly( Guid poPatientId, Action<cZipArchiveProfile> poAction )
        {
            AccessZipFileDirectly( this.mtDirectory, poPatientId, poAction );
        }

        /// <summary>
        /// Directly access the patient data ZIP file without the help of the
        /// file system cache or anything.
        /// This method should be avoided and only used whenever really necessary!
        /// This can ensure that the most recent data are accessible which were written by a
        /// remote device or the web server.
        /// </summary>
        /// <param name="ptDirectory">
        /// The directory of in which the patient data are stored.
        /// </param>
        /// <param name="poPatientId">
        /// The id of the patient whose data will be accessed.
        /// </param>
        /// <param name="poAction">
        /// An action that gets the <see cref="cZipArchiveProfile"/> as a parameter.
        /// It is executed while the ZIP archive is open.
        /// Use this to manipulate the data.
        /// </param>
        internal static void AccessZipFileDirectly( string ptDirectory, Guid poPatientId, Action<cZipArchiveProfile> poAction )
        {
            // Even callers that write through this path, such as UpdatePatient and
            // UpdateBoluscalcSettings, take the lock with pbProcessSync set to true.
            using ( new cPatientLock( ptDirectory, poPatientId, pbProcessSync: true ) )
            using ( var loArchive = new cZipArchiveProfile( ptDirectory, poPatientId ) )
            {
                poAction.Invoke( loArchive );
            }
        }

        /// <summary>
        /// Flushes instance and file system related cached data of the patient identified by the <paramref name="poPatientId"/>,
        /// if cache was loaded before.
        /// </summary>
        /// <param name="poPatientId">
        /// The id of the patient whose cached data are to be flushed, if cached.
        /// </param>
        public void Flush( Guid poPatientId )
        {
            // Does nothing when no cache has been loaded for this patient.
            cCacheProfile.FlushIfCacheLoaded( this.mtDirectory, poPatientId );
        }

        /// <summary>
        /// Attempts to create a new patient directory
        /// identified by the id <paramref name="poPatientId"/>
        /// in thedirectory returned by <see cref="mtDirectory"/>
        /// </summary>
        /// <param name="poPatientId">
        /// The id with which the patient directory will be named.
        /// </param>
        /// <param name="poDirectory">
        /// The patient directory.
        /// </param>
        /// <returns>
        /// True if the patient directory has been newly created or exists but is empty,
        /// false if a non-empty directory for <paramref name="poPatientId"/> is already existing
        /// </returns>
        public bool TryCreatePatientDirectory( Guid poPatientId, out DirectoryInfo poDirectory )
        {
            var ltProfilePath = System.IO.Path.Combine( this.mtDirectory, poPatientId.ToString() );
            poDirectory = new DirectoryInfo( ltProfilePath );

            // The existence check and the creation run under the same patient lock, so two callers
            // cannot both create the folder between the check and the create.
            using ( new cPatientLock( this.mtDirectory, poPatientId ) )
            {
                if ( poDirectory.Exists )
                {
                    // An existing but empty folder counts as usable, so a folder left behind
                    // without content can be reused.
                    return !poDirectory.EnumerateFileSystemInfos().Any();
                }
                else
                {
                    poDirectory.Create();
                }
                return true;
            }
        }

        /// <summary>
        /// Add the <paramref name="poPatient"/> profile to the file storage.
        /// </summary>
        /// <param name="poPatient">
        /// The <see cref="cPatientDTO"/> to create/add in the file storage.
        /// </param>
        /// <param name="pbUseCache">
        /// Flag which specifies whether to use the <see cref="cCacheProfile"/>.
        /// </param>
        /// <returns>
        /// The created <paramref name="poPatient"/>.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// The file storage already contains a patient
        /// with the same Id as: <paramref name="poPatient"/>.Id.
        /// Do not try to add the same patient twice.
        /// </exception>
        public cPatientDTO AddPatient( cPatientDTO poPatient, bool pbUseCache = true )
        {
            DirectoryInfo loPatientDir;
            // The folder is created first; the patient record is then written by UpdatePatient
            // with the same cache choice.
            var lbCreated = TryCreatePatientDirectory( poPatient.Id, out loPatientDir );
            if( !lbCreated )
            {
                throw new ArgumentException( string.Format(
                    MylifeTranslationDesigner.GetString( "Error_PatientAlreadyExists" ), poPatient.Id ), nameof( poPatient ) );
            }

            return UpdatePatient( poPatient, pbUseCache );
        }

        /// <summary>
        /// Deletes the patient profile identified by the id <paramref name="poPatientId"/>
        /// from the file storage.
        /// </summary>
        /// <param name="poPatientId">
        /// The id of the patient profile to delete.
        /// </param>
        public void DeletePatientById( Guid poPatientId, bool pbUseCache = true )
        {
            // Cached instances are disposed before the files are removed, so the cache is not left
            // holding data for a deleted patient.
            if ( pbUseCache )
            {
                cCacheProfile.DisposeInstanceForPatient( poPatientId );

                // Dispose the event cache instance belonging to the deleted patient instance.  
                this.moEventCacheInstanceManager.DisposePatient( poPatientId );
            }

            // Lock patient profile directory or file.
            using ( new cPatientLock( this.mtDirectory, poPatientId ) )
            {
                var ltProfilePath = System.IO.Path.Combine( this.mtDirectory, poPatientId.ToString() );
                // Removes the whole patient folder recursively; a missing folder makes
                // Directory.Delete throw.
                Directory.Delete( ltProfilePath, recursive: true );
            }
        }

        /// <summary>
        /// Gets the patient profile for the <paramref name="poPatientId"/> from the file storage.
        /// </summary> 
        /// <param name="poPatientId">
        /// The id of the patient profile to read.
        /// </param>
        /// <param name="pbUseCache">
        /// Flag which specifies whether to use the cache.
        /// </param>
        /// <returns>
        /// The read patient profile with the id <paramref name="poPatientId"/>.
        /// </returns>
        public cPatientDTO GetPatientById( Guid poPatientId, bool pbUseCache = true )
        {
            if ( pbUseCache )
            {
                var loCacheManager = GetCacheProfile( poPatientId );
                loCacheManager.EnsureLoaded();
                lock ( loCacheManager.DirtySyncLock )
                {
                    // Returns the cached object itself rather than a copy, so callers share the
                    // instance held by the cache.
                    return loCacheManager.Patient;
                }  
            }
            else
            {
                cPatientDTO loResult = null;
                AccessZipFileDirectly( poPatientId, ( loArchive ) =>
                 {
                     // If there is no patient entry, loResult stays null and null is returned.
                     if ( loArchive.ZipEntryPatient.TryGetObject( out loResult ) )
                     {
                         System.Collections.Generic.List<cDeviceDTO> loDevices;
                         // The result of TryGetList is ignored; loDevices is passed to
                         // GetActiveDevices whether or not it was read.
                         loArchive.ZipEntryDevices.TryGetList( out loDevices );
                         loResult.Devices = cCacheProfile.GetActiveDevices( loDevices ).ToArray();
                     }
                 } );
                return loResult;
            }
          
        }

        /// <summary>
        /// Gets the patient profile for the <paramref name="poPatientId"/> from the file storage.
        /// If an exception occurred while reading the file, null is returned.
        /// </summary>
        /// <param name="poPatientId">
        /// The id of the patient profile to read.
        /// </param>
        /// <returns>
        /// The read patient profile with the id <paramref name="poPatientId"/>
        /// Null, if the patient could not be read.
        /// </returns>
        private cPatientDTO GetPatientByIdOrNull( Guid poPatientId )
        {
            try
            {
                // Always uses the cache path, because pbUseCache keeps its default of true.
                return GetPatientById( poPatientId);
            }
            catch( IOException loException )
            {
                aLogger.LogException( this, loException );
                return null;
            }
            catch ( cZipFileMissingDirectoryException loException )
            {
                aLogger.LogException( this, loException );
                return null;
            }
        }

        /// <summary>
        /// Gets all patient profiles in the file storage.
        /// </summary>
        /// <returns>
        /// All patient profiles which exist in the file storage.
        /// </returns>
        public cPatientDTO[] GetPatients()
        {
            return GetPatients( loPatient => true ).ToArray();
        }

        /// <summary>
        /// Gets the patient profiles in the file storage which match the <paramref name="poFilter"/>.
        /// </summary>
        /// <param name="poFilter">
        /// The filter that checks if a patient is considered to be read.
        /// </param>
        /// <returns>
        /// The patient profiles matching the <paramref name="poFilter"/>.
        /// </returns>
        public IEnumerable<cPatientDTO> GetPatients( Predicate<cPatientDTO> poFilter )
        {
            // Evaluation is deferred, so each patient is loaded while the caller enumerates the
            // result. A missing patient directory yields no patients.
            return ( from loPatientId
                         in GetGuidsFromDirectoryNames( this.mtDirectory )
                     let loPatient = this.GetPatientByIdOrNull( loPatientId )
                     where loPatient != null
                     where poFilter( loPatient )
                     select loPatient );
        }

        /// <summary>
        /// Gets the patient profiles by a list of the patient Ids.
        /// </summary>
        /// <param name="poPatientIds">
        /// Enumeration of the Ids.
        /// </param>
        /// <returns>
        /// List of patient profiles.
        /// </returns>
        public IEnumerable<cPatientDTO> GetPatients( IEnumerable<Guid> poPatientIds )
        {
            // Ids without a folder are skipped before any load is attempted, so they never reach
            // the cache.
            return (from loPatientId in poPatientIds
                    where Directory.Exists( Path.Combine( this.mtDirectory, loPatientId.ToString() ) )
                    let loPatient = this.GetPatientByIdOrNull( loPatientId )
                    where loPatient != null
                    select loPatient);
        }


        /// <summary>
        /// Gets the patient Ids based on the stored patient profiles in the file storage.
        /// </summary>
        /// <returns>
        /// All patient Ids which exist based on the named directories in the file storage.
        /// </returns>
        /// <remarks>
        /// Do not use GetPatients() for this because this includes to
        /// access every file with its patient data and causes a lot of IO.
        /// This method is a night-optimization,
        /// because the patient Ids are generated by a GUID
        /// and the AIM-Directory-Backup is related to them.
        /// </remarks>
        public IEnumerable<Guid> GetPatientIds()
        {
            return GetGuidsFromDirectoryNames( this.mtDirectory );
        }

        /// <summary>
        /// Gets the Guids from the directory-names of the patient directory.
        /// </summary>
        /// <remarks>
        /// This is faster than buzzing through the patient profiles
        /// and reading them. This results out the assumption
        /// that all directory-names are the patientIds as GUIDs.
        /// </remarks>
        public static IEnumerable<Guid> GetGuidsFromDirectoryNames( string ptDirectory )
        {
            Func<DirectoryInfo, Tuple<bool, Guid>> loTryToGetGuid = ( ltDirectory ) =>
            {
                // Folders whose names do not parse as a Guid are skipped. TryParse also accepts
                // forms other than the one Guid.ToString produces.
                return new Tuple<bool, Guid>( Guid.TryParse( ltDirectory.Name, out Guid loGuid ), loGuid );
            };

            // EnumerateDirectories throws here for a missing or inaccessible directory, but
            // because the query is deferred, errors raised during later enumeration are not
            // caught.
            try
            {
                return ( from ltDirectory
                            in new DirectoryInfo( ptDirectory ).EnumerateDirectories()
                         let loPatientId = loTryToGetGuid( ltDirectory )
                         where loPatientId.Item1
                         select loPatientId.Item2 );
            }
            catch ( Exception loException )
            {
                aLogger.LogException( null, new Exception( $"public static IEnumerable<Guid> GetGuidsFromDirectoryNames( { ptDirectory } ) { loException.ToString() }\n\n Returns no ids") ); 

                // Callers receive an empty sequence in this case.
                return Enumerable.Empty<Guid>();
            }
        }

        /// <summary>
        /// Writes the patient record. The cache path stores a clone, while the direct path writes
        /// the passed object straight to the archive.
        /// </summary>
        public cPatientDTO UpdatePatient( cPatientDTO poPatient, bool pbUseCache = true )
        {

            if ( pbUseCache )
            {
                var loCacheManager = GetCacheProfile( poPatient.Id );
                loCacheManager.EnsureLoaded();

                lock ( loCacheManager.DirtySyncLock )
                {
                    // Cloning separates the cached state from the caller's object, so later
                    // changes by the caller do not alter the cache.
                    loCacheManager.Patient = poPatient.Clone<cPatientDTO>();
                    loCacheManager.SetDirty( cCacheProfile.eCachedZipEntry.Patient );
                }
            }
            else
            {
                AccessZipFileDirectly( poPatient.Id, ( loArchive ) =>
                {
                    loArchive.ZipEntryPatient.PutObject( poPatient );
                } );
            }

            return poPatient;
        }

        #region Boluscalc Settings


        /// <summary>
        /// Gets or creates a new <see cref="cBoluscalcSettingsDTO"/> for the specified <paramref name="poPatientId"/>.
        /// </summary>
        /// <param name="poPatientId">The id of a patient for which the boluscalc settings should be created or retrieved for.</param>
        /// <returns>The boluscalc settings of the patient.</returns>
        public cBoluscalcSettingsDTO GetBoluscalcSettings( Guid poPatientId )
        {
            // Always goes through the cache; there is no direct-file variant.
            var loCacheManager = GetCacheProfile( poPatientId );
            loCacheManager.EnsureLoaded();

            lock ( loCacheManager.DirtySyncLock )
            {
                return loCacheManager.BoluscalcSettings;
            }
        }

        /// <summary>
        /// Updates (inserts if nessecary) the <see cref="cBoluscalcSettingsDTO"/> for the specified <paramref name="poPatientId"/>.
        /// </summary>
        /// <param name="poPatientId">The patient id.</param>
        /// <param name="poBoluscalcSettings">The object of type <see cref="cBoluscalcSettingsDTO"/> carrying the new data to update.</param>
        /// <param name="pbUseCache">Tell whether the cache should be used or not.</param>
        public cBoluscalcSettingsDTO UpdateBoluscalcSettings( Guid poPatientId, cBoluscalcSettingsDTO poBoluscalcSettings, bool pbUseCache = true )
        {
            // A null argument yields null with no write on either path.
            if (poBoluscalcSettings is null)
            {
                return null;
            }

            if ( pbUseCache )
            {
                var loCacheManager = GetCacheProfile( poPatientId );
                loCacheManager.EnsureLoaded();

                lock ( loCacheManager.DirtySyncLock )
                {
                    // Unlike UpdatePatient, the caller's object is cached without cloning, and its
                    // PatientId is overwritten in place.
                    loCacheManager.BoluscalcSettings = poBoluscalcSettings;
                    loCacheManager.BoluscalcSettings.PatientId = poPatientId;
                    loCacheManager.SetDirty( cCacheProfile.eCachedZipEntry.BoluscalcSettings );
                }
            }
            else
            {
                AccessZipFileDirectly( poPatientId, ( loArchive ) =>
                {
                    // On the direct path PatientId is not set before writing.
                    loArchive.ZipEntryBolusCalcSettings.PutObject( poBoluscalcSettings );
                } );
            }

            return poBoluscalcSettings;
        }

        #endregion

        /// <summary>
        /// Writes the <paramref name="poProfile"/>
        /// to the patient identified by <see cref="cPatientProfileDTO.PatientId"/>
        /// </summary>
        /// <param name="poProfile">
        /// The <see cref="cPatientProfileDTO"/> to write.
        /// </param>
        /// <returns>
        /// The written <paramref name="poProfile"/>
        /// </returns>
        public cPatientProfileDTO UpdateProfile( cPatientProfileDTO poProfile )
        {
            var loCacheManager = GetCacheProfile( poProfile.PatientId );
            loCacheManager.EnsureLoaded();
            lock ( loCacheManager.DirtySyncLock )
            {
                // Assumes the cached Patient is not null; a missing patient entry would throw
                // NullReferenceException here.
                loCacheManager.Patient.PatientProfile = poProfile.Clone<cPatientProfileDTO>();
                loCacheManager.SetDirty( cCacheProfile.eCachedZipEntry.Patient );
            }

            return poProfile;
        }

        /// <summary>
        /// Writes the <paramref name="poTherapy"/>
        /// to the patient identified by <see cref="cPatientTherapyDTO.PatientId"/>
        /// </summary>
        /// <param name="poTherapy">
        /// The therapy to write.
        /// </param>
        /// <returns>
        /// The written <paramref name="poTherapy"/>
        /// </returns>
        public cPatientTherapyDTO UpdateTherapy( cPatientTherapyDTO poTherapy )
        {
            var loCacheManager = GetCacheProfile( poTherapy.PatientId );
            loCacheManager.EnsureLoaded();
            lock ( loCacheManager.DirtySyncLock )
            {
                // Same assumption as UpdateProfile: the cached Patient must exist.
                loCacheManager.Patient.PatientTherapy = poTherapy.Clone<cPatientTherapyDTO>();
                loCacheManager.SetDirty( cCacheProfile.eCachedZipEntry.Patient );
            }

            // Done
            return poTherapy;
        }

        /// <summary>
        /// Attempts to read the profile ZIP file of the patient directory
        /// identified by <paramref name="poPatientId"/>
        /// and returns its content with the entries converted to <paramref name="ptVersion"/>.
        /// </summary>
        /// <param name="poPatientId">
        /// The id of the patient were the files are read from.
        /// </param>
        /// <param name="paContent">
        /// The converted content of the patient's profile ZIP file.
        /// Returns null if no patient profile file has been found.
        /// </param>
        /// <param name="ptVersion">
        /// The data version the entries are converted to.
        /// </param>
        /// <param name="pbUseCache">
        /// Not used.
        /// </param>
        /// <returns>
        /// True if the patient profile file existed, otherwise false.
        /// </returns>
        public bool TryGetPatientZipFileContent( Guid poPatientId, out byte[] paContent,string ptVersion, bool pbUseCache = true )
        {
            // Flush all cached value before preparing the content.
            cCacheProfile.FlushIfCacheLoaded( this.mtDirectory, poPatientId );

            // Flushing first makes the file on disk hold the latest cached changes; the read lock
            // then keeps writers out while it is copied.
            using ( new cPatientLock( this.mtDirectory, poPatientId, pbProcessSync: true ) )
            {
                if ( cZipArchiveProfile.TryGetFile( this.mtDirectory, poPatientId, out FileInfo zipInfo ))
                {
                  

                    // The file bytes are read into memory, and conversion works on that in-memory
                    // copy, so the stored archive on disk is not modified.
                    paContent = System.IO.File.ReadAllBytes( zipInfo.FullName );
                    using ( var zipArch = new cZipArchiveProfile(paContent) )
                    {
                        if ( zipArch.ZipEntryPatient != null )
                            zipArch.ZipEntryPatient.ConvertToVersion( ptVersion );

                        if ( zipArch.ZipEntryDevices != null )
                            zipArch.ZipEntryDevices.ConvertToVersion( ptVersion );

                        if ( zipArch.ZipEntryEventTypes != null )
                            zipArch.ZipEntryEventTypes.ConvertToVersion( ptVersion );

                        // Only the bolus calculator entry is skipped when it is already at the
                        // requested version; the other entries are always converted.
                        if (zipArch.ZipEntryBolusCalcSettings != null && !zipArch.ZipEntryBolusCalcSettings.Version.Equals(ptVersion))
                            zipArch.ZipEntryBolusCalcSettings.ConvertToVersion(ptVersion);

                        // The output parameter is replaced with the re-serialised archive that
                        // holds the converted entries.
                        paContent = zipArch.ToByteArray();
                        return true;
                    }
                }
                else
                {
                    paContent = null;
                    return false;
                }
            }
        }

        #endregion Construction
    }
}
