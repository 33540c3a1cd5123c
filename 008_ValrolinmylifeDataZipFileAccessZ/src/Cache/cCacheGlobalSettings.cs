using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Valrolin.mylife.Core.Logging;
using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.EventHandler;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Archive;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Lock;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip.Cache
{
	/// <summary>
	/// Process-wide cache of the global preferences archive; only one instance, for one directory,
	/// exists at a time through GetInstance.
	/// </summary>
	public class cCacheGlobalSettings : cCache, IDisposable
	{
		private static object soCurrentInstanceLock = new Object();
		private static cCacheGlobalSettings soCurrentInstance;

        public enum eCachedZipEntry
        {
            GlobalSettings
        }


        private String mtDirectory;
		private Boolean mbDisposed;

		private Object moDisposeLock = new object();

		private Object moDirtySyncLock = new Object();

		private cAsyncExceptionHandler moAsyncEventHandlers;

		public Object DirtySyncLock
		{
			get { return moDirtySyncLock; }
		}

		/// <summary>
		/// thread-safe under the condition, that every every write access to List is:
		/// executed with lock on DirtySyncLock and a check for DIRTY state
		/// </summary>
		public List<cGlobalPreferencesDTO> GlobalPreferences
		{
			get;
			set;
		}


		/// <summary>
		/// thread-safe under the condition, that every every write access to DirtyValueContainer is:
		/// executed with lock on DirtySyncLock and a check for DIRTY state
		/// the set of keys is not changing during the life-span of a cache instance
		/// </summary>
		public cDirtyValueContainer<eCachedZipEntry> DirtyValueContainer
		{
			get;
			private set;
		}

		private cCacheGlobalSettings(String ptDirectory, cAsyncExceptionHandler poEventHandlers)
		{
			mtDirectory = ptDirectory;
			mbDisposed = false;

			GlobalPreferences = null;

			moAsyncEventHandlers = poEventHandlers;

            // Every enum value becomes one tracked key, so the key set is fixed for the life of
            // the instance.
            IEnumerable<eCachedZipEntry> loZipEntries = from eCachedZipEntry loZipEntry in Enum.GetValues(typeof(eCachedZipEntry)) select loZipEntry;
			DirtyValueContainer = new cDirtyValueContainer<eCachedZipEntry>(loZipEntries);

			// Marking a key DIRTY queues a save of the whole archive; after Dispose the change is
			// only logged and not written.
			DirtyValueContainer.DirtyStateChanged += delegate (Object poSender, cDirtyValueContainer<eCachedZipEntry>.DirtyStateEventArgs<eCachedZipEntry> poEventArgs)
			{
				lock (moDisposeLock)
				{
					if (poEventArgs.NewState == cDirtyValueContainer<eCachedZipEntry>.eDirtyState.DIRTY)
					{
						if (mbDisposed)
						{
							aLogger.LogWarning(this, "Try to save data in a disposed cache! key: " + poEventArgs.Key.ToString());
						}
						else
						{
							AddWriteTask(SaveAsync());
						}
					}
				}
			};

			AddReadTask(LoadAllAsync());
		}


		/// <summary>
		/// This methode is called when:
		/// - the write process has an issue (e.g. unauthorized access)
		/// - a checksum issue during read
		/// </summary>
		protected virtual void OnAsynchronousExceptionOccured(System.Exception poException)
		{
			aLogger.LogException(this, poException);
			moAsyncEventHandlers?.OnExceptionOccured(poException);
		}

		public Task LoadAllAsync()
		{
			return Task.Run(delegate
			{
				try
				{
						EnsureLoaded();
				}
				catch (System.Exception loException)
				{
					OnAsynchronousExceptionOccured(loException);
				}
			});
		}

        public void SetDirty(eCachedZipEntry peZipEntry) 
		{
			// Callers change GlobalPreferences and then call this, which starts the asynchronous
			// save.
			DirtyValueContainer.SetDirty(peZipEntry);
		}

		public Task SaveAsync()
		{
			return Task.Run(delegate
			{
				try
				{
					Save();
				}
				catch (System.Exception loException)
				{
					OnAsynchronousExceptionOccured(loException);
				}
			});
		}


		public void Save()
		{
			lock (DirtySyncLock)
			{
				// A cheap check under the memory lock avoids taking the global file lock when
				// nothing is dirty.
				if (!DirtyValueContainer.IsAny(cDirtyValueContainer<eCachedZipEntry>.eDirtyState.DIRTY))
				{
					return; // nothing todo
				}
			}

			using (cGlobalLock loGlobalLock = new cGlobalLock(mtDirectory))
			{
				using (cZipArchiveGlobalPreferences loArchiveGlobalPreferences = new cZipArchiveGlobalPreferences(mtDirectory))
				{
					// lock the complete objects to avoid the situation
					// that the application modifies any values inside the object
					// while read/serialize process running
					lock (DirtySyncLock)
					{
						if (DirtyValueContainer.IsState(eCachedZipEntry.GlobalSettings, cDirtyValueContainer<eCachedZipEntry>.eDirtyState.DIRTY))
						{
							loArchiveGlobalPreferences.ZipEntryGlobalPreferences.PutList(GlobalPreferences);
							DirtyValueContainer.SetClean(eCachedZipEntry.GlobalSettings);
						}
					}
				}
			}
		}


		public void EnsureLoaded()
		{
			// Checked without DirtySyncLock; the INIT state is checked again below under the lock.
			if (!DirtyValueContainer.IsAny(cDirtyValueContainer<eCachedZipEntry>.eDirtyState.INIT))
			{
				return; // nothing todo
			}

			lock (moDisposeLock)
			{
				if (mbDisposed)
				{
					return; // process canceled
				}
			}

			using (cGlobalLock loGlobalLock = new cGlobalLock(mtDirectory))
			{
				using (cZipArchiveGlobalPreferences loArchiveGlobalPreferences = new cZipArchiveGlobalPreferences(mtDirectory))
				{
					lock (DirtySyncLock)
					{
						if (DirtyValueContainer.IsState(eCachedZipEntry.GlobalSettings, cDirtyValueContainer<eCachedZipEntry>.eDirtyState.INIT))
						{
							// When the archive has no entry yet, an empty list is used so that
							// GlobalPreferences is never null once the entry is marked CLEAN.
							if (!loArchiveGlobalPreferences.ZipEntryGlobalPreferences.TryGetList(out List<cGlobalPreferencesDTO> loList) || (loList == null))
							{
								loList = new List<cGlobalPreferencesDTO>();
							}
							GlobalPreferences = loList;
							DirtyValueContainer.SetClean(eCachedZipEntry.GlobalSettings);
						}
					}
				}
			}
		}

		public void Dispose()
		{
			lock (moDisposeLock)
			{
				if (mbDisposed)
				{
					return;
				}
				mbDisposed = true;
			}
			// Pending loads and saves finish before the handlers are dropped, so their errors can
			// still be reported.
			WaitForAllTasks();
			moAsyncEventHandlers = null;

			// Avoid Finalize to release unmanaged objects - because everything was disposed here
			GC.SuppressFinalize(this);
		}


		public static cCacheGlobalSettings GetInstance(String ptDirectory, cAsyncExceptionHandler poEventHandlers)
		{
			lock (soCurrentInstanceLock)
			{
				cCacheGlobalSettings loInstance = soCurrentInstance;
				// A call with a different directory, or after the current instance was disposed,
				// replaces it; the handlers of a matching live instance stay as they are.
				if ((loInstance == null) || (loInstance.mtDirectory != ptDirectory) || loInstance.mbDisposed)
				{
					// even if previous cache was disposed: dispose it again
					if (loInstance != null)
					{
						// The static field is cleared before Dispose, so the instance being
						// disposed is not handed out again.
						soCurrentInstance = null;
						loInstance.Dispose();
					}
					loInstance = new cCacheGlobalSettings(ptDirectory, poEventHandlers);
					soCurrentInstance = loInstance;
				}
				return loInstance;
			}
		}


		public static void DisposeInstance()
		{
			DisposeInstance(delegate (cCacheGlobalSettings loInstance)
			{
				return true;
			});
		}


		/// <summary>
		/// Disposes the current instance only if the condition accepts it; the check and the
		/// dispose both run under the instance lock.
		/// </summary>
		internal static void DisposeInstance(Predicate<cCacheGlobalSettings> poCondition)
		{
			lock (soCurrentInstanceLock)
			{
				cCacheGlobalSettings loInstance = soCurrentInstance;
				if ((loInstance != null) && (poCondition(loInstance)))
				{
					soCurrentInstance = null;
					loInstance.Dispose();
				}
			}
		}
	}
}
