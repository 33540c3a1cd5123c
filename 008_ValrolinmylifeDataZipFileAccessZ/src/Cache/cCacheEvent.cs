/*
 * Keeps one patient's events in memory, grouped by month, and keeps them in step with the
 * per-month zip archives in the patient's folder. The constructor checks that the folder exists,
 * tracks every listed month in a dirty-state container and queues a background read of all months.
 * A month turning DIRTY queues a background save of only that month. Loading and saving take a
 * patient lock, then check the month's state again under DirtySyncLock after the slow archive
 * work, and record this client against the archive file. A watcher on the folder reloads a month
 * when a matching file changes and the patient lock does not report this client as in sync for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Valrolin.mylife.Core.Logging;
using Valrolin.mylife.Data.DataSource.Entities;
using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.EventHandler;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Archive;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Exception;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Lock;
using System.IO;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip.Cache
{
	public class cCacheEvent : cCache, IDisposable
	{
		public static readonly iEventCacheInstanceManager EventCacheSinglePatient = new cEventCacheSinglePatient();
		public delegate void ReloadedHandler(Object poSender, cMonth poMonthReloaded);
		public static readonly iEventCacheInstanceManager EventCacheMultiplePatients = new cEventCacheMultiplePatients();

		private Guid moPatientId;
		private String mtDirectory;
		private Boolean mbDisposed;

		/// <summary>
		/// Guards mbDisposed. Dispose sets the flag under this lock and the DIRTY handler reads it
		/// under this lock, so a save is queued only while the cache is not marked disposed.
		/// </summary>
		private Object moDisposeLock = new object();

		private System.IO.FileSystemWatcher moFileSystemWatcher;
		private System.Text.RegularExpressions.Regex moRegexFileSystemWatcher;

		/// <summary>
		/// Guards EventLists and every state change of Months, so a month's list and its state are
		/// seen together.
		/// </summary>
		private Object moDirtySyncLock = new Object();

		private cEventAsyncEvents moAsyncEventHandlers;

        public Guid PatientId
		{
			get { return moPatientId; }
		}

		public String Directory
		{
			get { return mtDirectory; }
		}

		public Boolean IsDisposed
		{
			get { return mbDisposed; }
		}

		public Object DirtySyncLock
		{
			get { return moDirtySyncLock; }
		}

		/// <summary>
		/// thread-safe under the condition, that every every write access to Months is:
		/// executed with lock on DirtySyncLock and a check for DIRTY state
		/// the set of keys is not changing during the life-span of a cache instance
		/// </summary>
		public Dictionary<cMonth, List<cEventDTO>> EventLists
		{
			get;
			private set;
		}

		/// <summary>
		/// thread-safe under the condition, that every every write access to Months is:
		/// executed with lock on DirtySyncLock and a check for DIRTY state
		/// </summary>
		public cDirtyValueContainer<cMonth> Months
		{
			get;
			private set;
		}

		/// <summary>
		/// Raised by Reload right after the month's list was dropped and a new load queued, before
		/// that load has finished.
		/// </summary>
		public event ReloadedHandler Reloaded;

		/// <summary>
		/// The folder check throws before any field is set, so no watcher or task is started for a
		/// missing patient folder.
		/// </summary>
		private cCacheEvent(String ptDirectory, Guid poPatientId, IEnumerable<cMonth> poMonths, cEventAsyncEvents poEventHandlers)
		{
			String ltFileName = Path.Combine(ptDirectory, poPatientId.ToString());
			DirectoryInfo loDirectoryInfo = new DirectoryInfo(ltFileName);
			if (!loDirectoryInfo.Exists)
			{
				throw new cZipFileMissingDirectoryException(loDirectoryInfo);
			}

			mtDirectory = ptDirectory;
			mbDisposed = false;

			moPatientId = poPatientId;
			EventLists = new Dictionary<cMonth, List<cEventDTO>>();
			Months = new cDirtyValueContainer<cMonth>(poMonths);
			moAsyncEventHandlers = poEventHandlers;

			Months.DirtyStateChanged += delegate (Object poSender, cDirtyValueContainer<cMonth>.DirtyStateEventArgs<cMonth> poEventArgs)
			{
				lock (moDisposeLock)
				{
					if (poEventArgs.NewState == cDirtyValueContainer<cMonth>.eDirtyState.DIRTY)
					{
						if (mbDisposed)
						{
							aLogger.LogWarning(this, "Try to save data in a disposed cache! patient: " + moPatientId.ToString() + " key: " + poEventArgs.Key?.ToString());
						}
						else
						{
							cMonth loMonth = poEventArgs.Key;
							AddWriteTask(SaveAsync(loMonth));
						}
					}
				}
			};

			// Callers who need a month at once can call EnsureLoaded themselves. If they and this
			// background read both load a month, the INIT re-check in EnsureLoaded keeps only the
			// first list.
			AddReadTask(LoadAllAsync(poMonths));

			// The regex is used later to take the year and month out of changed file names.
			moRegexFileSystemWatcher = cZipArchiveEvent.GetRegexForFileId(poPatientId);
			moFileSystemWatcher = new System.IO.FileSystemWatcher(ltFileName);
			moFileSystemWatcher.Changed += new System.IO.FileSystemEventHandler(DirectoryContentChanged);
			moFileSystemWatcher.Deleted += new System.IO.FileSystemEventHandler(DirectoryContentChanged);
			moFileSystemWatcher.Renamed += new System.IO.RenamedEventHandler(DirectoryContentChanged);
			moFileSystemWatcher.Created += new System.IO.FileSystemEventHandler(DirectoryContentChanged);
			moFileSystemWatcher.Filter = cZipArchiveEvent.GetFileFilter(poPatientId);
			// Raising is switched on last, so the handlers and the filter are in place before any
			// event arrives.
			moFileSystemWatcher.EnableRaisingEvents = true;
		}

		/// <summary>
		/// Reads the month list from the archives already in the directory.
		/// </summary>
		internal cCacheEvent(String ptDirectory, Guid poPatient, cEventAsyncEvents poEventHandlers)
			: this(ptDirectory, poPatient, cZipArchiveEvent.ListMonths(ptDirectory, poPatient), poEventHandlers)
		{
			// do nothing
		}

		/// <summary>
		/// this methode returns thread-safe, but noe deep copy.
		/// the contain might change after this methode returned.
		/// </summary>
		public IEnumerable<cMonth> GetMonthsDescending()
		{
			// The query is deferred and runs only at ToList inside the lock. The result is a
			// snapshot list of the month keys at that moment.
			IEnumerable<cMonth> loQuery =
				from loMonth in Months
				orderby loMonth descending
				select loMonth;

			lock (DirtySyncLock)
			{
				return loQuery.ToList();
			}
		}

		/// <summary>
		/// This methode is called when:
		/// - the write process has an issue (e.g. unauthorized access)
		/// - a checksum issue during read
		/// </summary>
		protected virtual void OnAsynchronousExceptionOccured(System.Exception poException)
		{
			aLogger.LogException(this, poException);
			// The handlers can be null after Dispose; in that case the exception is only logged.
			moAsyncEventHandlers?.OnExceptionOccured(poException);
		}

		/// <summary>
		/// Months are loaded one after another. A failing month is reported and the loop goes on.
		/// The disposed check before each month stops the remaining loads.
		/// </summary>
		private Task LoadAllAsync(IEnumerable<cMonth> poMonths)
		{
			return Task.Run(delegate
			{
				foreach (cMonth loMonth in poMonths)
				{
					try
					{
						if (mbDisposed)
						{
							return; // process canceled
						}

						EnsureLoaded(loMonth);
					}
					catch (System.Exception loException)
					{
						OnAsynchronousExceptionOccured(loException);
					}
				}
			});
		}

		private Task SaveAsync(cMonth poMonth)
		{
			return Task.Run(delegate
			{
				try
				{
					Save(poMonth);
				}
				catch (System.Exception loException)
				{
					OnAsynchronousExceptionOccured(loException);
				}
			});
		}

		/// <summary>
		/// The first state check is cheap and avoids taking the patient lock. After the lock and
		/// the archive are open, the state is checked again, because another save may have cleaned
		/// the month in the meantime. The list is written while DirtySyncLock is held, so no writer
		/// can change it during serialization.
		/// </summary>
		public void Save(cMonth poMonth)
		{
			lock(DirtySyncLock)
			{
				if (!Months.IsState(poMonth, cDirtyValueContainer<cMonth>.eDirtyState.DIRTY))
				{
					return; // nothing todo
				}
			}

			using (cPatientLock loPatientLock = new cPatientLock(mtDirectory, moPatientId, true))
			{
				using (cZipArchiveEvent loArchiveEvent = new cZipArchiveEvent(mtDirectory, moPatientId, poMonth))
				{
					lock (DirtySyncLock)
					{
						if (Months.IsState(poMonth, cDirtyValueContainer<cMonth>.eDirtyState.DIRTY))
						{
							loArchiveEvent.ZipEntryEvent.PutList(EventLists[poMonth]);

							// Marks this client as in sync for the written file, so the watcher
							// event caused by this write does not reload the month.
							loPatientLock.SetClient(loArchiveEvent.FileNameBeforeCRC, cConstants.CLIENT_GUID);

							Months.SetClean(poMonth);
						}
					}
				}
			}
		}

		/// <summary>
		/// Runs on the watcher's thread. Names the regex does not match are ignored. The patient
		/// lock is held only to read the sync state and is released before Reload, so the queued
		/// load can take it.
		/// </summary>
		private void DirectoryContentChanged(Object poSender, FileSystemEventArgs poArgs)
		{
			try
			{
				if (cZipArchiveEvent.TryGetFileId(poArgs.Name, moRegexFileSystemWatcher, out String ltFileNameBeforeCRC, out Int32 lnYear, out Int32 lnMonth))
				{
					Boolean lbReload;
					using (cPatientLock loPatientLock = new cPatientLock(mtDirectory, moPatientId, true))
					{
						lbReload = !loPatientLock.IsSync(ltFileNameBeforeCRC, cConstants.CLIENT_GUID);
					}

					if (lbReload)
					{
						Reload(new cMonth(lnYear, lnMonth));

						moAsyncEventHandlers?.OnReloadRequired(moPatientId, lnYear, lnMonth);
					}
				}
			}
			catch (System.Exception loException)
			{
				OnAsynchronousExceptionOccured(loException);
			}
		}

		/// <summary>
		/// Only months in INIT are read. A missing entry gives an empty list. If a single event
		/// checksum or the archive CRC fails, the method throws and the month stays INIT with
		/// nothing added.
		/// </summary>
		public void EnsureLoaded(cMonth poMonth)
		{
			lock(DirtySyncLock)
			{
				if (!Months.IsState(poMonth, cDirtyValueContainer<cMonth>.eDirtyState.INIT))
				{
					return; // nothing todo
				}
			}

			using (cPatientLock loPatientLock = new cPatientLock(mtDirectory, moPatientId, true))
			{
				using (cZipArchiveEvent loArchiveEvent = new cZipArchiveEvent(mtDirectory, moPatientId, poMonth))
				{
					if (!loArchiveEvent.ZipEntryEvent.TryGetList(out List<cEventDTO> loList))
					{
						// error
						loList = new List<cEventDTO>();
					}

					// checksum check of Events
					foreach (cEventDTO loEvent in loList)
					{
						if (!loEvent.IsChecksumValid())
						{
							throw new cEventChecksumException(loArchiveEvent.FileInfo, loEvent);
						}
					}

					// checksum check of whole archive:
					// this check should normaly only raise an exception if
					// manipulated manualy, because of the checksum check
					// of the Events above - but who knows
					Zip.Entities.cCRC32ChecksumResult loChecksumCheckResult = loArchiveEvent.CheckCRC();
					if (!loChecksumCheckResult.IsValid)
					{
						throw new cZipFileChecksumException(loArchiveEvent.FileInfo, loChecksumCheckResult);
					}

					lock (DirtySyncLock)
					{
						// Re-checked because a concurrent load may already have added this month.
						// Without the check, Dictionary.Add would throw on the duplicate key.
						if (Months.IsState(poMonth, cDirtyValueContainer<cMonth>.eDirtyState.INIT))
						{
							EventLists.Add(poMonth, loList);
							Months.SetClean(poMonth);
						}
					}

					loPatientLock.AddClient(loArchiveEvent.FileNameBeforeCRC, cConstants.CLIENT_GUID);
				}
			}
		}

		/// <summary>
		/// The list is removed and the state is set to INIT together under the lock, so no reader
		/// sees a stale list next to an INIT state. EnsureLoaded then accepts the new read.
		/// </summary>
		public void Reload(cMonth poMonth)
		{
			lock (DirtySyncLock)
			{
				EventLists.Remove(poMonth);
				Months.Set(poMonth, cDirtyValueContainer<cMonth>.eDirtyState.INIT);
			}
			AddReadTask(LoadAllAsync(new cMonth[] { poMonth }));

			Reloaded?.Invoke(this, poMonth);
		}

		/// <summary>
		/// A second call returns at once. The watcher is disposed first so no new reloads start.
		/// Queued tasks are awaited before this client's entries for the patient's files are
		/// removed from the patient lock.
		/// </summary>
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

			moFileSystemWatcher.Dispose();
			WaitForAllTasks();

			using (cPatientLock loPatientLock = new cPatientLock(mtDirectory, moPatientId, true))
			{
				System.Text.RegularExpressions.Regex loRegexFileIdOnly = cZipArchiveEvent.GetRegexFileIdOnly(moPatientId);

				loPatientLock.RemoveClient(cConstants.CLIENT_GUID, loRegexFileIdOnly);
			}
			moAsyncEventHandlers = null;

			// Avoid Finalize to release unmanaged objects - because everything was already released here
			GC.SuppressFinalize(this);
		}
	}
}
