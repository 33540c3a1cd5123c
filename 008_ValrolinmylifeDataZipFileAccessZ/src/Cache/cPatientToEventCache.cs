/*
 * Caches one cCacheEvent per patient in a MemoryCache keyed by the patient id string, each entry
 * with a sliding expiry. A lock object for each patient, kept in a dictionary, orders Get against
 * RemovedCallback. Get finds a live entry or waits for a pending eviction, then builds and stores
 * a new entry. RemovedCallback disposes the removed entry, drops the patient's lock and wakes one
 * waiter. Dispose marks the cache, disposes all entries, then the MemoryCache.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Caching;
using System.Threading;
using Valrolin.mylife.Data.EventHandler;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip.Cache
{
    public class cPatientToEventCache : IDisposable
    {
        /// <summary>
        /// Sliding expiry: an entry is removed after ten minutes without access, and each access
        /// restarts the ten minutes.
        /// </summary>
        public readonly static TimeSpan DWELL_TIME = TimeSpan.FromMinutes(10);
        public const String CACHE_NAME = "PatientToEventCache";
        protected MemoryCache moCache = null;
        /// <summary>
        /// Holds one lock object per patient, added by GetLock and removed by RemovedCallback;
        /// moPatientLocksLock guards the dictionary itself.
        /// </summary>
        private Dictionary<Guid, object> moPatientLocks = null;
        private object moPatientLocksLock = new object();
        private bool mbDisposed;
        private readonly object moDisposeLock = new object();
        private readonly string mtDirectory = null;

        private readonly cEventAsyncEvents moEventHandlers;

        public cPatientToEventCache(string ptDirectory, cEventAsyncEvents poEventHandlers)
        {
            this.mtDirectory = ptDirectory;
            this.moEventHandlers = poEventHandlers;
            this.moCache = new MemoryCache(CACHE_NAME);
            this.moPatientLocks = new Dictionary<Guid, object>();
        }

        public string Directory
        {
            get
            {
                return this.mtDirectory;
            }
        }

        /// <summary>
        /// pbIsNew is true when no lock existed for the patient. Get uses it to tell a first
        /// request from one that may race an eviction.
        /// </summary>
        private object GetLock(Guid poPatientId, out bool pbIsNew)
        {
            lock (moPatientLocksLock)
            {
                object loLock;
                pbIsNew = !moPatientLocks.TryGetValue(poPatientId, out loLock);
                if (pbIsNew)
                {
                    loLock = new object();
                    moPatientLocks[poPatientId] = loLock;
                }
                return loLock;
            }
        }

        /// <summary>
        /// Each stored entry gets a fresh policy, so each has its own sliding expiry and the same
        /// removal callback.
        /// </summary>
        protected virtual CacheItemPolicy CreatePolicy()
        {
            return new CacheItemPolicy
            {
                Priority = CacheItemPriority.Default,
                SlidingExpiration = DWELL_TIME,
                RemovedCallback = RemovedCallback,
            };
        }

        public cCacheEvent Get(Guid poPatientId)
        {
            var lcPatientId = poPatientId.ToString();
            bool lbNew;
            var lcLock = GetLock(poPatientId, out lbNew);
            lock (lcLock)
            {
                // A disposed entry, for example after DisposePatient, is not returned. Control
                // falls through and the entry is replaced below.
                if (this.moCache.Contains(lcPatientId))
                {
                    var loCache = this.moCache[lcPatientId] as cCacheEvent;
                    if (loCache != null && !loCache.IsDisposed)
                    {
                        return loCache;
                    }
                }
                // An existing lock with no entry means an eviction may still be running; wait
                // for RemovedCallback to pulse, up to 60 seconds.
                if (!lbNew && !this.moCache.Contains(lcPatientId))
                {
                    // Example: a patient's entry expires and its callback is still running. Get
                    // finds the lock but no entry, waits here, and RemovedCallback pulses after
                    // removing the lock. If 60 seconds pass without a pulse, Wait returns false
                    // and Get throws.
                    if (!Monitor.Wait(lcLock, 60000))
                    {
                        throw new InvalidOperationException("Error while waiting for RemoveCallback");
                    }
                }

                // recheck needed because of Monitor.Wait
                lock (moDisposeLock)
                {
                    // After disposal no entry is created, and control reaches the exception below.
                    if (!mbDisposed)
                    {
                        var loNewCache = new cCacheEvent(mtDirectory, poPatientId, moEventHandlers);
                        // The new cache's monitor is held while it is stored.
                        lock (loNewCache)
                        {
                            // Set replaces any disposed entry still stored under this key. The
                            // replaced entry then goes through RemovedCallback.
                            moCache.Set(lcPatientId, loNewCache, CreatePolicy());
                        }
                        return loNewCache;
                    }
                }
                throw new InvalidOperationException("cache already disposed");
            }
        }

        /// <summary>
        /// Disposes the patient's entry but leaves it in the cache. The next Get sees it disposed
        /// and replaces it.
        /// </summary>
        public void DisposePatient(Guid poPatientId)
        {
            var lcPatientId = poPatientId.ToString();
            bool lbNew;
            var lcLock = GetLock(poPatientId, out lbNew);

            lock (lcLock)
            {
                if (this.moCache.Contains(lcPatientId))
                {
                    var loCache = this.moCache[lcPatientId] as cCacheEvent;
                    if (loCache != null && !loCache.IsDisposed)
                    {
                        loCache.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Runs without the per-patient locks and leaves every entry in the cache, only disposed.
        /// </summary>
        public void DisposePatients()
        {
            foreach (var loItem in moCache)
            {
                var loCache = loItem.Value as cCacheEvent;
                if (loCache != null)
                {
                    loCache.Dispose();
                }
            }
        }

        /// <summary>
        /// Runs whenever an entry leaves the cache, for example through expiry, replacement by Set,
        /// or disposal of the MemoryCache.
        /// </summary>
        protected virtual void RemovedCallback(CacheEntryRemovedArguments poArguments)
        {
            var loCacheEvent = poArguments.CacheItem.Value as cCacheEvent;
            var loPatientId = loCacheEvent.PatientId;
            object loLock;
            lock (moPatientLocksLock)
            {
                // The lock is gone when an earlier entry of this patient was replaced by Set.
                if (!moPatientLocks.TryGetValue(loPatientId, out loLock))
                {
                    loCacheEvent.Dispose();
                    return;
                }
            }
            // Disposal and removal of the lock happen under the patient's lock, so a Get waiting
            // on it resumes only after both are done.
            lock (loLock)
            {
                loCacheEvent.Dispose();
                lock (moPatientLocksLock)
                {
                    moPatientLocks.Remove(loPatientId);
                }
                Monitor.Pulse(loLock);
            }
        }

        /// <summary>
        /// Only the first call disposes the entries and the MemoryCache. Later calls see the flag
        /// already set and skip this, and Get throws once the flag is set.
        /// </summary>
        public void Dispose()
        {
            bool lbWasDisposed = mbDisposed;
            lock (moDisposeLock)
            {
                mbDisposed = true;
            }
            if (!lbWasDisposed)
            {
                this.DisposePatients();
                this.moCache.Dispose();
            }
        }
    }
}
