/*
 * Holds at most one cCacheEvent, for one directory and one patient, in a static field guarded by
 * one lock. SetInstance must run first: it keeps a matching, undisposed instance or replaces it
 * with a new one. GetInstance then returns that stored instance and throws
 * cCacheNotInitializedException when the directory or patient differs or the instance is disposed.
 * The dispose methods clear the field and dispose what it held.
 */
using System;
using Valrolin.mylife.Data.EventHandler;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Exception;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip.Cache
{
    internal class cEventCacheSinglePatient : iEventCacheInstanceManager
    {
        private static cCacheEvent soCurrentInstance;
        private static object soCurrentInstanceLock = new object();

        void iEventCacheInstanceManager.DisposePatient(Guid poPatientId)
        {
            // Disposes only when the stored instance belongs to this patient; otherwise nothing
            // changes.
            DisposeInstance(x => x.PatientId == poPatientId);
        }

        void iEventCacheInstanceManager.DisposePatients()
        {
            DisposeInstance();
        }

        void iEventCacheInstanceManager.DisposeInstance()
        {
            DisposeInstance();
        }

        cCacheEvent iEventCacheInstanceManager.GetInstance(string ptDirectory, Guid poPatient, cEventAsyncEvents poEventHandlers)
        {
            return GetInstance(ptDirectory, poPatient, poEventHandlers);
        }

        void iEventCacheInstanceManager.SetInstance(string ptDirectory, Guid poPatient, cEventAsyncEvents poEventHandlers)
        {
            SetInstance(ptDirectory, poPatient, poEventHandlers);
        }

        private static void SetInstance(string ptDirectory, Guid poPatient, cEventAsyncEvents poEventHandlers)
        {
            lock (soCurrentInstanceLock)
            {
                // The nested GetInstance takes the same lock again, which a Monitor lock allows on
                // the same thread. Its result is stored here, because GetInstance itself does not
                // store a new instance.
                soCurrentInstance = GetInstance(ptDirectory, poPatient, poEventHandlers, false);
            }
        }

        private static cCacheEvent GetInstance(string ptDirectory, Guid poPatient, cEventAsyncEvents poEventHandlers)
        {
            return GetInstance(ptDirectory, poPatient, poEventHandlers, true);
        }

        private static cCacheEvent GetInstance(string ptDirectory, Guid poPatient, cEventAsyncEvents poEventHandlers, bool pbMustMatch)
        {
            lock (soCurrentInstanceLock)
            {
                var loCurrentInstace = soCurrentInstance;
                // Any mismatch counts as not initialized: no instance, a disposed one, another
                // directory, or another patient.
                if (loCurrentInstace == null || loCurrentInstace.IsDisposed || loCurrentInstace.Directory != ptDirectory || loCurrentInstace.PatientId != poPatient)
                {
                    if (pbMustMatch)
                    {
                        throw new cCacheNotInitializedException();
                    }

                    // With pbMustMatch false, the old instance is cleared and disposed before its
                    // replacement is built.
                    if (loCurrentInstace != null)
                    {
                        soCurrentInstance = null;
                        loCurrentInstace.Dispose();
                    }

                    return new cCacheEvent(ptDirectory, poPatient, poEventHandlers);
                }

                return loCurrentInstace;
            }
        }

        private static void DisposeInstance()
        {
            DisposeInstance(loInstance => true);
        }

        /// <summary>
        /// The condition is checked under the lock, so the instance tested is the same one that is
        /// cleared and disposed.
        /// </summary>
        private static void DisposeInstance(Predicate<cCacheEvent> poCondition)
        {
            lock (soCurrentInstanceLock)
            {
                var loCurrentInstace = soCurrentInstance;
                if (loCurrentInstace != null && poCondition(loCurrentInstace))
                {
                    soCurrentInstance = null;
                    loCurrentInstace.Dispose();
                }
            }
        }
    }
}
