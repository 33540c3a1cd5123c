using Valrolin.mylife.Core.Logging;
using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.EventHandler;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Archive;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Lock;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip.Cache
{
    /// <summary>
    /// Cache implementation for user settings content. 
    /// Thread safe implementation:
    ///  - all accessor/setter for data objects are atomic operations, i.e. metadata like last modified data must be set explicitly
    ///  - accessor can be called on a object with side effects (lazy init or lazy write back support)
    ///  - Objects in the cache are initialized lazily
    ///  - Objects in the cache are flushed to disk asynchronously, i.e. the flush operation access is synchronized against the setter of the object
    ///  - Internal state of the object are guarded by exclusive locks. There should be only one instance of this cache 
    ///    per directory per user. If there are more than one (different process) the synchronization aspect is not always guaranteed.
    ///    However the implementation protects the integrity of the internal state by using a re-entrant way of gaining and releasing "read" and "write" locks.
    ///    Through this mechanism "SideEffects", like "lazy write" and "lazy init" can't run on the same time than "set" operations are in place.
    ///  - The eventing "invalidation" of the cache ensures that the cache is reloaded if so. All state changes are protected against "real" write access. Due to the (SideEffectless) getters the synchronisation is not performed all the time.
    /// </summary>
    public class cCacheUserSettings : cCache, IDisposable
    {
        public object DirtySyncLock { get { return moDirtySyncLock; } }

        public List<cUserPreferencesDTO> UserPreferences { get; set; }

        public enum eCachedZipEntry
        {
            UserSettings
        }

        public cDirtyValueContainer<eCachedZipEntry> DirtyValueContainer { get; private set; }

        #region creation / initialisation / singleton

        private static object soCurrentInstanceLock = new object();
        private static cCacheUserSettings soCurrentInstance;

        private object moDisposeLock = new object();
        private object moDirtySyncLock = new object();

        /// <summary>
        /// Private so that GetInstance is the only way in. There is one user-preferences archive
        /// per directory, so no patient id is involved.
        /// </summary>
        private cCacheUserSettings(string ptDirectory, cAsyncExceptionHandler poEventHandlers)
        {
            this.mtDirectory = ptDirectory;
            this.mbDisposed = false;

            this.UserPreferences = null;

            moAsyncEventHandlers = poEventHandlers;

            var loEnumValues = Enum.GetValues(typeof(eCachedZipEntry)).Cast<eCachedZipEntry>();
            DirtyValueContainer = new cDirtyValueContainer<eCachedZipEntry>(loEnumValues);

            // Each transition to DIRTY queues a background save. The dispose lock keeps a save
            // from being queued once Dispose has started draining tasks.
            DirtyValueContainer.DirtyStateChanged += (poSender, poEventArgs) =>
            {
                lock (moDisposeLock)
                {
                    if (poEventArgs.NewState == cDirtyValueContainer<eCachedZipEntry>.eDirtyState.DIRTY)
                    {
                        if (mbDisposed == true)
                        {
                            aLogger.LogWarning(this, "Try to save data in a disposed cache! key: " + poEventArgs.Key.ToString());
                            return; // will be handled by the synchronization service
                        }
                        AddWriteTask(SaveAsync());
                    }
                }
            };

            // The first load runs in the background; EnsureLoaded returns at once when the entry
            // is no longer in INIT.
            AddReadTask(LoadAllAsync());
        }

        /// <summary>
        /// Exceptions from background tasks are logged and passed to the handler given at creation,
        /// if one was given.
        /// </summary>
        protected virtual void OnAsynchronousExceptionOccured(System.Exception poException)
        {
            aLogger.LogException(this, poException);

            // call the event handler
            if (moAsyncEventHandlers != null)
            {
                moAsyncEventHandlers.OnExceptionOccured(poException);
            }
        }

        public Task LoadAllAsync() => Task.Run(() =>
        {
            try
            {
                EnsureLoaded();
            }
            catch (System.Exception ex)
            {
                OnAsynchronousExceptionOccured(ex);
            }
        });

        public void SetDirty(eCachedZipEntry peZipEntry)
        {
            DirtyValueContainer.SetDirty(peZipEntry);
        }

        public Task SaveAsync() => Task.Run(() =>
        {
            try
            {
                Save();
            }
            catch (System.Exception ex)
            {
                OnAsynchronousExceptionOccured(ex);
            }
        });

        /// <summary>
        /// Store DIRTY objects to disk
        /// </summary>
        public void Save()
        {
            ///quick check first, because these locks are very expensive on mobile devices at 100%
            lock (DirtySyncLock)
            {
                if (DirtyValueContainer.IsAny(cDirtyValueContainer<eCachedZipEntry>.eDirtyState.DIRTY) == false)
                {
                    return;
                }
            }

            // acquire the profile lock first to coordinate the underlying source files will not be changed by other processes while we read them
            // i.e. the zip files like patient, devices etc. might contain broken data due to the progressiveness of the read action when someone else performs a write operation.
            using (var loLockProfile = new cGlobalLock(mtDirectory))
            using (var loProfileArchive = new cZipArchiveUserPreferences(mtDirectory))
            {
                // The dirty state is checked again because another save may have written the entry
                // while this one waited for the global lock.
                lock (DirtySyncLock)
                {
                    if (DirtyValueContainer.IsState(eCachedZipEntry.UserSettings, cDirtyValueContainer<eCachedZipEntry>.eDirtyState.DIRTY))
                    {
                        loProfileArchive.ZipEntryUserPreferences.PutList(UserPreferences); // in cCacheProfile this is a non blocking write
                        DirtyValueContainer.SetClean(eCachedZipEntry.UserSettings);
                    }
                }
            }
        }

        #endregion

        #region lazy loading behaviour


        /// <summary>
        /// Reads the archive only while the entry is in INIT, so a DIRTY in-memory list is never
        /// replaced by disk contents.
        /// </summary>
        public void EnsureLoaded()
        {
            if (DirtyValueContainer.IsAny(cDirtyValueContainer<eCachedZipEntry>.eDirtyState.INIT) == false)
            {
                return;
            }

            lock (moDisposeLock)
            {
                if (mbDisposed == true)
                {
                    return;
                }
            }

            // acquire the profile lock first to coordinate the underlying source files will not be changed by other processes while we read them
            // i.e. the zip files like patient, devices etc. might contain broken data due to the progressiveness of the read action when someone else performs a write operation.
            using (var loLockProfile = new cGlobalLock(mtDirectory))
            using (var loProfileArchive = new cZipArchiveUserPreferences(mtDirectory))
            {
                lock (DirtySyncLock)
                {
                    if (DirtyValueContainer.IsState(eCachedZipEntry.UserSettings, cDirtyValueContainer<eCachedZipEntry>.eDirtyState.INIT))
                    {
                        // The return value is ignored, so UserPreferences can be null after
                        // loading when the entry is missing; readers must handle null.
                        loProfileArchive.ZipEntryUserPreferences.TryGetList(out var loUserPreferencesDTO);
                        UserPreferences = loUserPreferencesDTO;
                        DirtyValueContainer.SetClean(eCachedZipEntry.UserSettings);
                    }
                }
            }
        }

        #endregion


        #region IDisposable Members

        /// <summary>
        /// The flag is set under the dispose lock, so no new save can be queued after this point;
        /// WaitForAllTasks then lets the queued ones finish.
        /// </summary>
        public void Dispose()
        {
            lock (moDisposeLock)
            {
                if (mbDisposed == true)
                {
                    return;
                }

                mbDisposed = true;
            }

            /// We need to flush all tasks before we destroy the cache.
            WaitForAllTasks();

            moAsyncEventHandlers = null;

            GC.SuppressFinalize(this);
        }

        #endregion

        #region singleton access etc.
        
        /// <summary>
        /// Instances are keyed by directory only. A different directory disposes the current
        /// instance, which waits for its pending saves, before a new one is created. Handlers
        /// passed for the same directory are ignored.
        /// </summary>
        public static cCacheUserSettings GetInstance(string ptDirectory, cAsyncExceptionHandler poEventHandlers)
        {
            lock (soCurrentInstanceLock)
            {
                cCacheUserSettings loCurrentInstance = soCurrentInstance;
                if (loCurrentInstance == null || loCurrentInstance.mtDirectory != ptDirectory)
                {
                    if (loCurrentInstance != null)
                    {
                        // The singleton is cleared before Dispose so that no caller can be handed
                        // an instance that is being torn down.
                        soCurrentInstance = null;
                        loCurrentInstance.Dispose();
                    }

                    loCurrentInstance = new cCacheUserSettings(ptDirectory, poEventHandlers);
                    soCurrentInstance = loCurrentInstance;
                }

                return loCurrentInstance;
            }
        }

        public static void DisposeInstance()
        {
            DisposeInstance((loInstance) => { return true; });
        }

        internal static void DisposeInstance(Predicate<cCacheUserSettings> poCondition)
        {
            lock (soCurrentInstanceLock)
            {
                cCacheUserSettings loCurrentInstance = soCurrentInstance;
                if (loCurrentInstance != null && poCondition(loCurrentInstance))
                {
                    soCurrentInstance = null;

                    loCurrentInstance.Dispose();
                }
            }
        }

        #endregion

        #region private member variables

        private string mtDirectory;
        private bool mbDisposed;

        private cAsyncExceptionHandler moAsyncEventHandlers;

        #endregion
    }
}
