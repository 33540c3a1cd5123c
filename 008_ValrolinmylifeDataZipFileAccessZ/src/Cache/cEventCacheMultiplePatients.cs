/*
 * Keeps one process-wide cPatientToEventCache in static fields, shared by every instance of this
 * manager, and hands out per-patient caches from it. The shared cache is created lazily by the
 * first GetInstance call. After that, the directory and handlers passed on later calls are
 * ignored. DisposeInstance clears the shared cache and resets creation, so the next request builds
 * a fresh one.
 */
using System;
using Valrolin.mylife.Data.EventHandler;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip.Cache
{
    internal class cEventCacheMultiplePatients : iEventCacheInstanceManager
    {
        /// <summary>
        /// Both dispose methods do nothing when no shared cache exists yet.
        /// </summary>
        void iEventCacheInstanceManager.DisposePatient(Guid poPatientId)
        {
            cPatientToEventCache loCurrentCache;
            if (TryGetCurrentInstance(out loCurrentCache))
            {
                loCurrentCache.DisposePatient(poPatientId);
            }
        }

        void iEventCacheInstanceManager.DisposePatients()
        {
            cPatientToEventCache loCurrentCache;
            if (TryGetCurrentInstance(out loCurrentCache))
            {
                loCurrentCache.DisposePatients();
            }
        }
        /// <summary>
        /// The instance is detached and creation reset under the lock, but it is disposed outside
        /// the lock.
        /// </summary>
        void iEventCacheInstanceManager.DisposeInstance()
        {
            cPatientToEventCache loCurrentCache;
            lock (soSingletonLock)
            {
                loCurrentCache = soInstance;
                soInstance = null;
                GetInstance = GetInstanceInit;
            }
            if (loCurrentCache != null)
            {
                loCurrentCache.Dispose();
            }
        }

        cCacheEvent iEventCacheInstanceManager.GetInstance(string ptDirectory, Guid poPatient, cEventAsyncEvents poEventHandlers)
        {
            var loPatientToEventCache = GetInstance(ptDirectory, poEventHandlers);
            var loCache = loPatientToEventCache.Get(poPatient);
            return loCache;
        }

        /// <summary>
        /// Callers may still call this; the cache is created on demand by GetInstance instead.
        /// </summary>
        void iEventCacheInstanceManager.SetInstance(string ptDirectory, Guid poPatient, cEventAsyncEvents poEventHandlers)
        {
            // does nothing anymore. Get does the job
        }

        private static cPatientToEventCache soInstance = null;
        private static object soSingletonLock = new object();


        private delegate cPatientToEventCache GetMemoryCacheDelegate(string ptDirectory, cEventAsyncEvents poEventHandlers);
        /// <summary>
        /// Starts at GetInstanceInit, which locks and creates. After creation it points to
        /// GetInstanceAfterInit, which reads the static field without taking the lock.
        /// </summary>
        private static GetMemoryCacheDelegate GetInstance = GetInstanceInit;

        private static bool TryGetCurrentInstance(out cPatientToEventCache poCache)
        {
            lock (soSingletonLock)
            {
                poCache = soInstance;
                return poCache != null;
            }
        }

        private static cPatientToEventCache GetInstanceInit(string ptDirectory, cEventAsyncEvents poEventHandlers)
        {
            lock (soSingletonLock)
            {
                if (soInstance == null)
                {
                    soInstance = new cPatientToEventCache(ptDirectory, poEventHandlers);
                    GetInstance = GetInstanceAfterInit;
                    return soInstance;
                }
                // Reached when another thread created the instance first. GetInstance then already
                // points to GetInstanceAfterInit, which returns that instance.
                return GetInstance(ptDirectory, poEventHandlers);
            }
        }

        private static cPatientToEventCache GetInstanceAfterInit(string ptDirectory, cEventAsyncEvents poEventHandlers)
        {
            // DisposeInstance may have cleared the instance after the delegate was read.
            return soInstance ?? GetInstanceInit(ptDirectory, poEventHandlers);
        }
    }
}
