using Valrolin.mylife.Core.Logging;
using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.EventHandler;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Archive;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Exception;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Lock;
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip.Cache
{
    /// <summary>
    /// Cache implementation for profile content. 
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
    public class cCacheProfile : cCache, IDisposable
    {
        /// <summary>
        /// Callers that change Patient, Devices, EventTypes or BoluscalcSettings should hold this
        /// lock, because Save and EnsureLoaded read and replace those same properties under it.
        /// </summary>
        public object DirtySyncLock { get { return moDirtySyncLock; } }

        public cPatientDTO Patient { get; set; }
        public List<cDeviceDTO> Devices { get; set; }
        public List<cEventTypeDTO> EventTypes { get; set; }
        public cBoluscalcSettingsDTO BoluscalcSettings { get; set; }

        /// <summary>
        /// Only devices with no RemoveDate count as active; a null Devices list yields an empty
        /// sequence rather than throwing.
        /// </summary>
        public IEnumerable<cDeviceDTO> GetActiveDevices() { return GetActiveDevices(Devices); }
        
        public static IEnumerable<cDeviceDTO> GetActiveDevices(IEnumerable<cDeviceDTO> poDevices) => (poDevices ?? new List<cDeviceDTO>()).Where((loDevice) => loDevice.RemoveDate == null);

        /// <summary>
        /// Each member names one zip entry tracked by DirtyValueContainer; the constructor
        /// registers every value of this enum, so a new member is picked up there but also needs
        /// its own branch in Save, EnsureLoaded and Reload.
        /// </summary>
        public enum eCachedZipEntry
        {
            Patient,
            Devices,
            EventTypes,
            BoluscalcSettings
        }

        public cDirtyValueContainer<eCachedZipEntry> DirtyValueContainer { get; private set; }

        #region creation / initialisation / singleton

        private static object soCurrentInstanceLock = new object();
        private static cCacheProfile soCurrentInstance;

        private object moDisposeLock = new object();
        private object moDirtySyncLock = new object();

        /// <summary>
        /// Private so that GetInstance is the only way in, which keeps at most one cached profile
        /// per process. Throws if the patient's subdirectory under ptDirectory does not exist.
        /// </summary>
        private cCacheProfile(string ptDirectory, Guid poPatientId, cProfileAsyncEvents poEventHandlers)
        {
            var ltPathToProfileContainer = Path.Combine(ptDirectory, poPatientId.ToString());
            var loFile = new DirectoryInfo(ltPathToProfileContainer);
            if (!loFile.Exists)
            {
                throw new cZipFileMissingDirectoryException(loFile);
            }

            this.mtDirectory = ptDirectory;
            this.mbDisposed = false;
            this.moPatientId = poPatientId;
            this.EventTypes = null;

            moAsyncEventHandlers = poEventHandlers;

            var loEnumValues = Enum.GetValues(typeof(eCachedZipEntry)).Cast<eCachedZipEntry>();
            DirtyValueContainer = new cDirtyValueContainer<eCachedZipEntry>(loEnumValues);
            
            // Every transition to DIRTY queues a background save, so one Save can find several
            // entries dirty and later queued saves exit early on the quick check. The dispose lock
            // keeps a save from being queued after Dispose has started waiting for tasks.
            DirtyValueContainer.DirtyStateChanged += (posender, poEventArgs) =>
            {
                lock (moDisposeLock)
                {
                    if (poEventArgs.NewState == cDirtyValueContainer<eCachedZipEntry>.eDirtyState.DIRTY)
                    {
                        if (mbDisposed == true)
                        {
                            aLogger.LogWarning(this, "Try to save data in a disposed cache! patient: " + moPatientId.ToString() + " key: " + poEventArgs.Key.ToString());
                            return; // will be handled by the synchronization service
                        }
                        AddWriteTask(SaveAsync());
                    }
                }
            };

            // The first load runs in the background; callers that need data straight away can call
            // EnsureLoaded, which does nothing once no entry is left in INIT.
            AddReadTask(LoadAllAsync());
            
            /// this event is used to actually check if there are filechanges in the directory - not as a base firing event
            
            moRegexFileSystemWatcher = cZipArchiveProfile.GetRegexForFileId(poPatientId);

            // The filter restricts events to this patient's archive files, and the regex then
            // extracts the file id used to ask the patient lock who wrote last.
            moFileSystemWatcher = new FileSystemWatcher(ltPathToProfileContainer);
            moFileSystemWatcher.Changed += new FileSystemEventHandler(DirectoryContentChanged);
            moFileSystemWatcher.Deleted += new FileSystemEventHandler(DirectoryContentChanged);
            moFileSystemWatcher.Renamed += new RenamedEventHandler(DirectoryContentChanged);
            moFileSystemWatcher.Created += new FileSystemEventHandler(DirectoryContentChanged);
            moFileSystemWatcher.Filter = cZipArchiveProfile.GetFileFilter(poPatientId);
            moFileSystemWatcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Background work has no caller to throw to, so failures are logged and handed on, but
        /// only if the registered handlers also implement cAsyncExceptionHandler.
        /// </summary>
        protected virtual void OnAsynchronousExceptionOccured(System.Exception poException)
        {
            aLogger.LogException(this, poException);

            // call the event handler
            var loAsyncExceptionHandler = moAsyncEventHandlers as cAsyncExceptionHandler;
            if (loAsyncExceptionHandler != null)
            {
                loAsyncExceptionHandler.OnExceptionOccured(poException);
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

        /// <summary>
        /// For Devices, the active subset is copied into Patient.Devices before the entry is marked
        /// dirty, so the patient record saved next stays in step with the device list. Only Devices
        /// gets this treatment; other entries are just marked dirty.
        /// </summary>
        public void SetDirty(eCachedZipEntry peZipEntry)
        {
            if (peZipEntry == eCachedZipEntry.Devices)
            {
                if (Patient != null)
                {
                    Patient.Devices = GetActiveDevices().ToArray();
                }
                else
                {
                    aLogger.LogWarning(this, "devices changed but patient does not exist yet in cache");
                }
            }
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
            /// quick check first, because these locks are very expensive on mobile devices at 100%
            lock (DirtySyncLock)
            {
                if (DirtyValueContainer.IsAny(cDirtyValueContainer<eCachedZipEntry>.eDirtyState.DIRTY) == false)
                {
                    return;
                }
            }

            // The cross-process patient lock is taken before the in-process lock, the same order
            // as in EnsureLoaded and Reload, so the two never wait on each other in reverse.
            using (var loLockProfile = new cPatientLock(mtDirectory, moPatientId, true))
            using (var loProfileArchive = new cZipArchiveProfile(mtDirectory, moPatientId))
            {
                // The dirty state is checked again here because another save may have written the
                // entries between the quick check and taking the patient lock.
                lock (DirtySyncLock)
                {
                    if (DirtyValueContainer.IsState(eCachedZipEntry.Patient, cDirtyValueContainer<eCachedZipEntry>.eDirtyState.DIRTY))
                    {
                        loProfileArchive.ZipEntryPatient.PutObject(Patient); // Note: this is a non blocking write
                        // Recording our client id against the archive file lets
                        // DirectoryContentChanged recognise the watcher event from this write as
                        // our own and skip the reload.
                        loLockProfile.SetClient(loProfileArchive.FileNameBeforeCRC, cConstants.CLIENT_GUID);
                        DirtyValueContainer.SetClean(eCachedZipEntry.Patient);
                    }

                    if (DirtyValueContainer.IsState(eCachedZipEntry.Devices, cDirtyValueContainer<eCachedZipEntry>.eDirtyState.DIRTY))
                    {
                        loProfileArchive.ZipEntryDevices.PutList(Devices); //  Note: this is a non blocking write
                        loLockProfile.SetClient(loProfileArchive.FileNameBeforeCRC, cConstants.CLIENT_GUID);
                        DirtyValueContainer.SetClean(eCachedZipEntry.Devices);
                    }

                    if (DirtyValueContainer.IsState(eCachedZipEntry.EventTypes, cDirtyValueContainer<eCachedZipEntry>.eDirtyState.DIRTY))
                    {
                        loProfileArchive.ZipEntryEventTypes.PutList(EventTypes); // Note: this is a non blocking write
                        loLockProfile.SetClient(loProfileArchive.FileNameBeforeCRC, cConstants.CLIENT_GUID);
                        DirtyValueContainer.SetClean(eCachedZipEntry.EventTypes);
                    }

                    if (DirtyValueContainer.IsState(eCachedZipEntry.BoluscalcSettings, cDirtyValueContainer<eCachedZipEntry>.eDirtyState.DIRTY))
                    {
                        loProfileArchive.ZipEntryBolusCalcSettings.PutObject(BoluscalcSettings); // Note: this is a non blocking write
                        loLockProfile.SetClient(loProfileArchive.FileNameBeforeCRC, cConstants.CLIENT_GUID);
                        DirtyValueContainer.SetClean(eCachedZipEntry.BoluscalcSettings);
                    }
                }
            }
        }

        #endregion

        #region invalidation / out of band behaviour

        /// <summary>
        /// Details:
        /// - Detects modifications in the profile for someone else and notifies a full refresh is required
        /// - We use a guid here to cover this use-case:
        ///   We changed a profile - but the notification comes in after we released the lock, therefore we don't detect it as change by ourself
        ///   to solve this we compare with or own client id, i.e. if the profile has been changed by our client guid we know we changed it ourself
        ///   and the change was already applied in memory and we don't have to reload the cache.
        /// 
        /// Remarks:
        /// - We need notifications for files not existing, in this case the file is no more there and the reloading behavior will be triggered.
        /// </summary>
        private void DirectoryContentChanged(object poSender, FileSystemEventArgs poArgs)
        {
            try
            {
                if (cZipArchiveProfile.TryGetFileId(poArgs.Name, moRegexFileSystemWatcher, out var ltFileId))
                {
                    bool lbFileChangedExternally;
                    using (var loLock = new cPatientLock(mtDirectory, moPatientId, true))
                    {
                        // IsSync compares the last recorded writer of this file with our client
                        // id; any other writer, or none, counts as an external change.
                        lbFileChangedExternally = loLock.IsSync(ltFileId, cConstants.CLIENT_GUID) == false;
                        // lbFileChangedExternally is true if the last change has not been made by us,
                    }

                    if (lbFileChangedExternally) // there was no write access in between, so we know that the data was changed by someone else
                    {
                        // trigger the refresh of profile data for the patient
                        Reload();
                        
                        if (moAsyncEventHandlers != null)
                        {
                            moAsyncEventHandlers.OnReloadRequired(moPatientId);
                        }
                    }
                }
            }
            catch (System.Exception loException)
            {
                OnAsynchronousExceptionOccured(loException);
            }
        }

        #endregion

        #region lazy loading behaviour

        /// <summary>
        /// Entries are read only while they are in INIT, so entries that are CLEAN or DIRTY in
        /// memory are never overwritten by what is on disk.
        /// </summary>
        public void EnsureLoaded()
        {
            if (DirtyValueContainer.IsAny(cDirtyValueContainer<eCachedZipEntry>.eDirtyState.INIT) == false) // If nothing is in init state
            {
                return; // don't do anything
            }

            // A disposed cache no longer loads, so a read task that was queued just before
            // disposal does nothing.
            lock (moDisposeLock)
            {
                if (mbDisposed == true)
                {
                    return;
                }
            }

            // acquire the profile lock first to coordinate the underlying source files will not be changed by other processes while we read them
            // i.e. the zip files like patient, devices etc. might contain broken data due to the progressiveness of the read action when someone else performs a write operation.
            using (var loLockProfile = new cPatientLock(mtDirectory, moPatientId, true))
            using (var loProfileArchive = new cZipArchiveProfile(mtDirectory, moPatientId))
            {
                lock (DirtySyncLock)
                {
                    // implicit/atomic getter here
                    if (DirtyValueContainer.IsState(eCachedZipEntry.Patient, cDirtyValueContainer<eCachedZipEntry>.eDirtyState.INIT))
                    {
                        // The return value is ignored, so a missing or unreadable patient entry
                        // leaves Patient null; the other entries fall back to empty defaults
                        // instead.
                        loProfileArchive.ZipEntryPatient.TryGetObject(out cPatientDTO loPatientDTO);
                        Patient = loPatientDTO;
                        DirtyValueContainer.SetClean(eCachedZipEntry.Patient);
                    }

                    if (DirtyValueContainer.IsState(eCachedZipEntry.Devices, cDirtyValueContainer<eCachedZipEntry>.eDirtyState.INIT))
                    {
                        // Devices is never left null after loading, since SetDirty and
                        // GetActiveDevices rely on a list.
                        if (loProfileArchive.ZipEntryDevices.TryGetList(out var loDevicesDTO) && loDevicesDTO != null)    // implicit/atomic operation
                        {
                            Devices = loDevicesDTO;
                        }
                        else
                        {
                            Devices = new List<cDeviceDTO>();
                        }

                        // Patient is loaded first, so its device array can be rebuilt here from
                        // the freshly read list.
                        if (Patient != null)
                        {
                            Patient.Devices = GetActiveDevices().ToArray();
                        }

                        DirtyValueContainer.SetClean(eCachedZipEntry.Devices);
                    }

                    if (Devices != null && Devices.Count > 0)
                    {
                        if (Patient == null || Patient.Devices == null)
                        {
                            aLogger.LogWarning(this, "There are devices, but not assigned to the patient");
                        }
                    }

                    if (DirtyValueContainer.IsState(eCachedZipEntry.EventTypes, cDirtyValueContainer<eCachedZipEntry>.eDirtyState.INIT))
                    {
                        if (loProfileArchive.ZipEntryEventTypes.TryGetList(out var loEventList))
                        {
                            EventTypes = loEventList;
                        }
                        else
                        {
                            EventTypes = new List<cEventTypeDTO>();
                        }
                        DirtyValueContainer.SetClean(eCachedZipEntry.EventTypes);
                    }

                    // assign boluscalcsetting from profile - if there any 
                    if (DirtyValueContainer.IsState(eCachedZipEntry.BoluscalcSettings, cDirtyValueContainer<eCachedZipEntry>.eDirtyState.INIT))
                    {
                        if (loProfileArchive.ZipEntryBolusCalcSettings.TryGetObject(out cBoluscalcSettingsDTO loBoluscalcsetting))
                        {
                            BoluscalcSettings = loBoluscalcsetting;
                        }
                        else
                        {
                            BoluscalcSettings = new cBoluscalcSettingsDTO();
                        }
                        aLogger.LogDebug(this, "cCacheProfile.cs EnsureLoaded() boluscalcsettings:"+BoluscalcSettings.UseSuggestedBolus);
                        DirtyValueContainer.SetClean(eCachedZipEntry.BoluscalcSettings);
                    }
                }

                /// workaround until Device Deregistration on the disk cache is working.
                loLockProfile.AddClient(loProfileArchive.FileNameBeforeCRC, cConstants.CLIENT_GUID);
            }
        }

        #endregion

        /// <summary>
        /// Everything is dropped back to INIT under the dirty lock so that no save can write
        /// half-cleared data; the next EnsureLoaded, queued here, reads everything from disk again.
        /// BoluscalcSettings keeps its old value until the reload replaces it.
        /// </summary>
        internal void Reload()
        {
            lock (DirtySyncLock)
            {
                Patient = null;
                Devices = null;
                EventTypes = null;

                DirtyValueContainer.Set(eCachedZipEntry.Patient, cDirtyValueContainer<eCachedZipEntry>.eDirtyState.INIT);
                DirtyValueContainer.Set(eCachedZipEntry.Devices, cDirtyValueContainer<eCachedZipEntry>.eDirtyState.INIT);
                DirtyValueContainer.Set(eCachedZipEntry.BoluscalcSettings, cDirtyValueContainer<eCachedZipEntry>.eDirtyState.INIT);
                DirtyValueContainer.Set(eCachedZipEntry.EventTypes, cDirtyValueContainer<eCachedZipEntry>.eDirtyState.INIT);
            }
            AddReadTask(LoadAllAsync());
        }

        #region IDisposable Members
        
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

            // The watcher is stopped first so that no file event can call Reload and queue a new
            // load while the pending tasks are being drained.
            moFileSystemWatcher.Dispose();
            
            /// We need to flush all tasks before we destroy the cache.
            WaitForAllTasks();
            
            // Our client id is removed from the patient lock only after all pending writes have
            // finished.
            using (var loLockProfile = new cPatientLock(mtDirectory, moPatientId, true))
            {
                var loFileSystemWatcherPatient = cZipArchiveProfile.GetRegexFileIdOnly(moPatientId);
                loLockProfile.RemoveClient(cConstants.CLIENT_GUID, loFileSystemWatcherPatient);
            }

            moAsyncEventHandlers = null;

            GC.SuppressFinalize(this);
        }

        #endregion

        #region singleton access etc.

        /// <summary>
        /// Check and get cases on the cache singleton instance.
        /// </summary>
        private static bool CacheInstanceMatches(cCacheProfile poCacheInstance, string ptDirectory, Guid poPatientId)
        {
            return poCacheInstance != null
                && poCacheInstance.mtDirectory == ptDirectory
                && poCacheInstance.moPatientId == poPatientId;
        }

        /// <summary>
        /// Flushes only when the current singleton is for this directory and patient; returns
        /// whether it was.
        /// </summary>
        public static bool FlushIfCacheLoaded(string ptDirectory, Guid poPatientId)
        {
            lock (soCurrentInstanceLock)
            {
                cCacheProfile loCacheProfile = soCurrentInstance;
                bool lbIsCached = CacheInstanceMatches(loCacheProfile, ptDirectory, poPatientId);
                if (lbIsCached)
                {
                    loCacheProfile.Flush();
                }
                return lbIsCached;
            }
        }

        /// <summary>
        /// A request for a different directory or patient disposes the old instance, which waits
        /// for its pending saves, before the new one is created. Later handlers passed for the same
        /// patient are ignored.
        /// </summary>
        public static cCacheProfile GetInstance(string ptDirectory, Guid poPatientId, cProfileAsyncEvents poEventHandlers)
        {
            lock (soCurrentInstanceLock)
            {
                cCacheProfile loCurrentInstance = soCurrentInstance;
                if (CacheInstanceMatches(loCurrentInstance, ptDirectory, poPatientId) == false)
                {
                    if (loCurrentInstance != null)
                    {
                        // The singleton is cleared before Dispose so that no caller can be handed
                        // an instance that is being torn down.
                        soCurrentInstance = null;
                        loCurrentInstance.Dispose();
                    }

                    loCurrentInstance = new cCacheProfile(ptDirectory, poPatientId, poEventHandlers);
                    soCurrentInstance = loCurrentInstance;
                }

                return loCurrentInstance;
            }
        }

        public static void DisposeInstance()
        {
            DisposeInstance((loInstance) => { return true; });
        }

        internal static void DisposeInstanceForPatient(Guid poPatientId)
        {
            // Matches on the loaded patient's Id, so the instance is kept while Patient is still
            // null, before it loads or after a reload.
            DisposeInstance((loInstance) => loInstance.Patient?.Id == poPatientId);
        }

        internal static void DisposeInstance(Predicate<cCacheProfile> poCondition)
        {
            lock (soCurrentInstanceLock)
            {
                cCacheProfile loCurrentInstance = soCurrentInstance;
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
        private Guid moPatientId;

        private FileSystemWatcher moFileSystemWatcher;
        private Regex moRegexFileSystemWatcher;
        private cProfileAsyncEvents moAsyncEventHandlers;

        #endregion
    }
}
