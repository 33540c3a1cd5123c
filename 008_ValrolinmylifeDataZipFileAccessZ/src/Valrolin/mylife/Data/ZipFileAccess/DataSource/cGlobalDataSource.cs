using System;
using System.Linq;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Data.DataSource;
using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.EventHandler;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Cache;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Lock;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Archive;

namespace Valrolin.mylife.Data.ZipFileAccess.DataSource
{
    /// <summary>
    /// Global preferences data source. With the cache enabled, reads and writes go to the shared
    /// cCacheGlobalSettings under its DirtySyncLock; otherwise each call opens the preferences
    /// archive directly under a cGlobalLock.
    /// </summary>
    public class cGlobalDataSource : IGlobalDataSource
    {
        #region Members

        /// <summary>
        /// The directory in which the global preferences for mylife are stored.
        /// </summary>
        private string mtDirectory;

        /// <summary>
        /// When false, every call bypasses the shared cache and reads or writes the archive itself,
        /// so changes made in the cache are not seen by that path.
        /// </summary>
        private bool mbUseCache;

        /// <summary>
        /// Exception handler which is registered to the AppDomain to catch asynchronous exceptions
        /// that are unhandled.
        /// </summary>
        private cAsyncExceptionHandler moAsyncExceptionHandler;

        #endregion Members

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="cGlobalDataSource"/> class.
        /// </summary>
        /// <param name="ptDirectory">
        /// The directory in which the global preferences for mylife are stored.
        /// </param>
        /// <param name="poAsyncExceptionHandler">
        /// Exception handler which is registered to the AppDomain to catch asynchronous exceptions
        /// that are unhandled.
        /// </param>
        /// <param name="pbUseCache">
        /// Defines whether the <see cref="cCacheGlobalSettings"/> should be used to centrally access the data.
        /// </param>
        public cGlobalDataSource( string ptDirectory, cAsyncExceptionHandler poAsyncExceptionHandler, bool pbUseCache = true )
        {
            this.mtDirectory = ptDirectory;
            this.moAsyncExceptionHandler = poAsyncExceptionHandler;
            this.mbUseCache = pbUseCache;
        }

        /// <summary>
        /// Gets a <see cref="cCacheGlobalSettings"/>-Object which is responsible to access and
        /// hold cached instances of the global settings data.
        /// </summary>
        /// <returns>
        /// An instance of <see cref="cCacheGlobalSettings"/> for the <see cref="mtDirectory"/>
        /// </returns>
        public cCacheGlobalSettings GetCache()
        {
            // Returns the shared instance for this directory and handler on every call rather than
            // caching it in a field.
            return cCacheGlobalSettings.GetInstance( this.mtDirectory, this.moAsyncExceptionHandler );
        }

        /// <summary>
        /// Attempts to read the global user preferences from the file storage.
        /// </summary>
        /// <param name="poPreferences">
        /// If there are global user preferences in the file storage, this parameter has the value of those preferences.
        /// Otherwise, the parameter has the value of null.
        /// This parameter is always passed as not initialized.
        /// </param>
        /// <returns>
        /// true if the global preferences could be successfully read from the file storage ; Otherwise, false.
        /// </returns>
        public bool TryGetGlobalPreferences( out cGlobalPreferencesDTO poPreferences )
        {
            // Cache path: the result comes from the in-memory list, and the archive is not touched
            // beyond the initial EnsureLoaded.
            if ( this.mbUseCache )
            {
                var loCacheManager = GetCache();
                loCacheManager.EnsureLoaded();

                // Holding DirtySyncLock keeps another thread from clearing or replacing the list
                // while it is enumerated.
                lock ( loCacheManager.DirtySyncLock )
                {
                    if ( loCacheManager.GlobalPreferences != null )
                    {
                        var lePreferences = from Settings in loCacheManager.GlobalPreferences
                                            select Settings;
                        using ( var leEnum = lePreferences.GetEnumerator() )
                        {
                            // An empty list is treated like a null one and the method falls
                            // through to return false.
                            if ( leEnum.MoveNext() )
                            {
                                var loPrefs = leEnum.Current;
                                // A second element means the store holds more than one preferences
                                // record; this is reported as an error rather than silently
                                // picking the first.
                                if ( leEnum.MoveNext() )
                                {
                                    throw new InvalidOperationException(
                                        string.Format( MylifeTranslationDesigner.GetString( "Error_NoUniqueUserPreferences" ) ) );
                                }
                                poPreferences = loPrefs;
                                return true;
                            }
                        }
                    }
                }
                poPreferences = null;
                return false;
            }   
            


            // The lock is taken before the archive is opened and, because usings dispose in
            // reverse, released only after the archive has been disposed.
            using ( new cGlobalLock( mtDirectory ) )
            using ( var loArchive = new cZipArchiveGlobalPreferences( mtDirectory ) )
            {
                // Unlike the cache path, no uniqueness check is made here; the result depends
                // entirely on TryGetObject.
                return loArchive.ZipEntryGlobalPreferences.TryGetObject( out poPreferences );
            }
        }

        /// <summary>
        /// Saves/writes the the <paramref name="poPreferences"/> as the one and
        /// only global user preferences to the file storage.
        /// </summary>
        /// <param name="poPreferences">
        /// The one and only global user preferences to write to the file storage.
        /// </param>
        /// <returns>
        /// The written <paramref name="poPreferences"/>.
        /// </returns>
        /// <exception cref="InvalidOperationException">
        /// <paramref name="poPreferences"/> is null.
        /// </exception>
        public cGlobalPreferencesDTO SaveGlobalPreferences( cGlobalPreferencesDTO poPreferences )
        {
            // A null argument raises InvalidOperationException rather than ArgumentNullException,
            // with the "Error_UserDoesNotMatch" text.
            if ( poPreferences == null )
            {
                throw new InvalidOperationException(
                    string.Format( MylifeTranslationDesigner.GetString( "Error_UserDoesNotMatch" ) ) );
            }

            if ( this.mbUseCache )
            {
                var loCacheManager = GetCache();
                loCacheManager.EnsureLoaded();

                // The list is replaced in place while locked so that a concurrent
                // TryGetGlobalPreferences never sees it half-filled.
                lock ( loCacheManager.DirtySyncLock )
                {
                    var loPrefs = loCacheManager.GlobalPreferences;
                    if ( loPrefs == null)
                    {
                        loPrefs = new System.Collections.Generic.List<cGlobalPreferencesDTO>();
                        loCacheManager.GlobalPreferences = loPrefs;
                    }
                    else
                    {
                        // Clearing before adding keeps the invariant of exactly one entry, even if
                        // the cache held duplicates.
                        loPrefs.Clear();
                    }
                    loPrefs.Add( poPreferences );
                    // Only marks the entry as changed; writing to disk is left to the cache.
                    loCacheManager.SetDirty( cCacheGlobalSettings.eCachedZipEntry.GlobalSettings );
                }
            }
            else
            {
                using ( new cGlobalLock( mtDirectory ) )
                using ( var loArchive = new cZipArchiveGlobalPreferences( mtDirectory ) )
                {
                    // A user can only have one global profile. To avoid problems if a user has
                    // accidentally more, clear are existing and the add the new one.
                    if ( loArchive.ZipEntryGlobalPreferences.TryGetList( out var loStoredPreferences ) )
                    {
                        loStoredPreferences.Clear();
                    }
                    else
                    {
                        loStoredPreferences = new System.Collections.Generic.List<cGlobalPreferencesDTO>();
                    }

                    loStoredPreferences.Add( poPreferences );

                    // The whole list, now holding one element, overwrites the stored entry.
                    loArchive.ZipEntryGlobalPreferences.PutList( loStoredPreferences );
                }
            }

            // The same instance that was passed in is returned, and on the cache path it is also
            // stored by reference.
            return poPreferences;
        }

        /// <summary>
        /// Gets the one and only global user preferences
        /// that is already stored in the file storage.
        /// </summary>
        /// <returns>
        /// The one and only global user preferences.
        /// </returns>
        /// <exception cref="InvalidOperationException">No user preferences in file storage.</exception>
        public cGlobalPreferencesDTO GetGlobalPreferences()
        {
            // Any exception from TryGetGlobalPreferences, such as the duplicate-preferences error,
            // passes through unchanged.
            if ( TryGetGlobalPreferences( out var loGlobalPreferences ) )
            {
                return loGlobalPreferences;
            }
            throw new InvalidOperationException(
                string.Format( MylifeTranslationDesigner.GetString( "Error_NoUserPreferences" ) ) );

        }

        #endregion Construction
    }
}
