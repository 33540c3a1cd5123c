/*
 * Stores and reads a patient's events and event types. Events are kept in per-patient, per-month
 * zip archives under one root directory, and most calls work on in-memory caches instead of the
 * files. Each write follows the same steps: clone the input, make the target month or profile
 * loaded, then mutate the cached list under the cache's DirtySyncLock and mark it dirty so a later
 * Flush or Save persists it. Reads walk the cached months, load each one, and hand back clones of
 * the stored events. Deleting an event only sets its Deleted flag, and most reads filter those
 * events out.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NodaTime;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Data.DataSource;
using Valrolin.mylife.Data.DataSource.Entities;
using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.EventHandler;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Archive;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Cache;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Lock;
using CacheProfile = Valrolin.mylife.Data.ZipFileAccess.Zip.Cache.cCacheProfile;

namespace Valrolin.mylife.Data.ZipFileAccess.DataSource
{
	public class cEventDataSource : IEventDataSource
	{
		/// <summary>
		/// Root directory that is passed to every cache, patient lock and archive this class opens.
		/// </summary>
		private readonly string mtDirectory;
		private readonly cEventAsyncEvents moEventAsyncEventHandlers;
		private readonly cProfileAsyncEvents moProfileAsyncEventHandlers;
		/// <summary>
		/// Supplies the per-patient event cache, so SetPatient and GetCacheEvent both go through
		/// this manager.
		/// </summary>
		private readonly iEventCacheInstanceManager moEventCacheInstanceManager;

		public cEventDataSource(string ptDirectory, cEventAsyncEvents poEventAsyncEventHandlers, cProfileAsyncEvents poProfileAsyncEventHandlers, iEventCacheInstanceManager poEventCacheInstanceManager)
		{
			mtDirectory = ptDirectory;
			moEventAsyncEventHandlers = poEventAsyncEventHandlers;
			moProfileAsyncEventHandlers = poProfileAsyncEventHandlers;
			moEventCacheInstanceManager = poEventCacheInstanceManager;
		}

		public void SetPatient(System.Guid poPatient)
		{
			moEventCacheInstanceManager.SetInstance(mtDirectory, poPatient, moEventAsyncEventHandlers);
		}

		/// <summary>
		/// Profile caches come from the static cCacheProfile.GetInstance rather than from the
		/// injected manager that event caches use.
		/// </summary>
		public cCacheProfile GetCacheProfile(System.Guid poPatientId) =>
			cCacheProfile.GetInstance(mtDirectory, poPatientId, moProfileAsyncEventHandlers);

		public cCacheEvent GetCacheEvent(System.Guid poPatientId) =>
			moEventCacheInstanceManager.GetInstance(mtDirectory, poPatientId, moEventAsyncEventHandlers);

		public void Flush(System.Guid poPatientId)
		{
			// Flush
			var loCache = GetCacheEvent(poPatientId);
			loCache.Flush();
		}

		/// <summary>
		/// Stores a clone, so later changes the caller makes to poEvent do not reach the cache, and
		/// it returns the caller's object, not the stored copy.
		/// </summary>
		public cEventDTO AddEvent(cEventDTO poEvent)
		{
			// Get the cache		
			var loCacheEvent = GetCacheEvent(poEvent.PatientId);

			// Clone the event
			var loClonedEvent = poEvent.Clone<cEventDTO>();

			// Create a Month object from the event date/time.
			var loTemporaryMonth = new cMonth(loClonedEvent.EventDateTime);

			// Ensure the month is loaded.
			loCacheEvent.EnsureLoaded(loTemporaryMonth);

			// Add to dirty list with thread-safety
			lock (loCacheEvent.DirtySyncLock)
			{
				// Look up the month
				if (!loCacheEvent.EventLists.TryGetValue(loTemporaryMonth, out var loEventList))
				{
					// The month has no list in the cache yet, so it is added to both EventLists
					// and Months to keep the two collections in step.
					loEventList = new List<cEventDTO>();
					loCacheEvent.EventLists.Add(loTemporaryMonth, loEventList);
					loCacheEvent.Months.Add(loTemporaryMonth);
				}

				loEventList.Add(loClonedEvent);
				// The month is marked dirty so the new event is written out on the next flush or
				// save of this cache.
				loCacheEvent.Months.SetDirty(loTemporaryMonth);
			}

			return (poEvent);
		}

		/// <summary>
		/// Groups cloned events first by PatientId and then by month. For example, two events for
		/// patient A in one month and one in the next give {A: {month1: [e1, e2], month2: [e3]}},
		/// with events kept in input order.
		/// </summary>
		private Dictionary<System.Guid, Dictionary<cMonth, List<cEventDTO>>> ClassifyByPatientAndMonth(IEnumerable<cEventDTO> poEventList)
		{
			var loEventsPerPatientAndMonth = new Dictionary<System.Guid, Dictionary<cMonth, List<cEventDTO>>>();

			foreach (var loEvent in poEventList)
			{
				// Clone the event
				var loClonedEvent = loEvent.Clone<cEventDTO>();

				// Ensure that we have an instance for the patient
				Dictionary<cMonth, List<cEventDTO>> loPatientEventLists;

				if (!loEventsPerPatientAndMonth.TryGetValue(loClonedEvent.PatientId, out loPatientEventLists))
				{
					loPatientEventLists = new Dictionary<cMonth, List<cEventDTO>>();
					loEventsPerPatientAndMonth[loClonedEvent.PatientId] = loPatientEventLists;
				}

				// Ensure that we have an instance for the month
				var loTargetedMonth = new cMonth(loClonedEvent.EventDateTime);

				List<cEventDTO> loPatientEventsPerMonth;

				if (!loPatientEventLists.TryGetValue(loTargetedMonth, out loPatientEventsPerMonth))
				{
					loPatientEventsPerMonth = new List<cEventDTO>();
					loPatientEventLists[loTargetedMonth] = loPatientEventsPerMonth;
				}

				// Store the event here
				loPatientEventsPerMonth.Add(loClonedEvent);
			}

			return loEventsPerPatientAndMonth;
		}

		/// <summary>
		/// Uses one cache lookup per patient and one lock per month, appending each month's group
		/// with AddRange instead of adding events one at a time.
		/// </summary>
		public IEnumerable<cEventDTO> AddEvents(IEnumerable<cEventDTO> poEventList)
		{
			var loEventsPerPatientAndMonth = this.ClassifyByPatientAndMonth(poEventList);

			// Add the events in RAM for later flush
			foreach (var loPatientId in loEventsPerPatientAndMonth.Keys)
			{
				var loCache = GetCacheEvent(loPatientId);

				foreach (var loEventsForMonth in loEventsPerPatientAndMonth[loPatientId])
				{
					var loTargetedMonth = loEventsForMonth.Key;

					// Must load first.
					loCache.EnsureLoaded(loTargetedMonth);

					lock (loCache.DirtySyncLock)
					{
						if (!loCache.EventLists.TryGetValue(loTargetedMonth, out var loEventList))
						{
							loEventList = new List<cEventDTO>();

							loCache.EventLists.Add(loTargetedMonth, loEventList);
							loCache.Months.Add(loTargetedMonth);
						}

						loEventList.AddRange(loEventsForMonth.Value);
						loCache.Months.SetDirty(loTargetedMonth);
					}
				}
			}

			return poEventList;
		}

		/// <summary>
		/// Replaces the whole content of one month, either in the cache or, when pbUseCache is
		/// false, directly in that month's archive.
		/// </summary>
		public IEnumerable<cEventDTO> PutEvents(System.Guid poPatientId, cMonth poMonth, IEnumerable<cEventDTO> poEventList, bool pbUseCache = true)
		{
			if (pbUseCache)
			{
				var loCache = GetCacheEvent(poPatientId);
				loCache.EnsureLoaded(poMonth);

				lock (loCache.DirtySyncLock)
				{
					// Assigning the list drops any events that were in the month but are missing
					// from poEventList, including soft-deleted ones, rather than flagging them
					// Deleted.
					loCache.EventLists[poMonth] = poEventList.Select(loEvent => loEvent.Clone<cEventDTO>()).ToList();
					loCache.Months.SetDirty(poMonth);
				}
			}
			else
			{
				// The direct path holds the patient lock while the archive is open and writes the
				// caller's events as given, not clones.
				using (new cPatientLock(mtDirectory, poPatientId, true))
				{
					using (var loArchive = new cZipArchiveEvent(mtDirectory, poPatientId, poMonth))
					{
						loArchive.ZipEntryEvent.PutList(poEventList);
					}
				}
			}

			return poEventList;
		}

		/// <summary>
		/// Moves an event from the month of poOriginalEventDateTime to the month of its current
		/// EventDateTime. Both months are loaded before the lock is taken.
		/// </summary>
		public cEventDTO UpdateEvent(cEventDTO poEvent, Instant poOriginalEventDateTime)
		{
			var loCache = GetCacheEvent(poEvent.PatientId);

			// Clone the event
			var loClonedEvent = poEvent.Clone<cEventDTO>();

			var loModifiedMonth = new cMonth(loClonedEvent.EventDateTime);

			var loInitialMonth = new cMonth(poOriginalEventDateTime);

			// Ensure both months loaded
			loCache.EnsureLoaded(loModifiedMonth);
			loCache.EnsureLoaded(loInitialMonth);

			var lbResult = false;

			// lock the the dirty list access
			lock (loCache.DirtySyncLock)
			{
				// Remove the previous event
				if (loCache.EventLists.TryGetValue(loInitialMonth, out var loEventList))
				{
					// Only non-deleted entries with the same EventId are removed, so soft-deleted
					// copies stay in the list. The clone is added to the new month only when at
					// least one entry was removed.
					if (loEventList.RemoveAll(loEventInner => loEventInner.EventId == poEvent.EventId && loEventInner.Deleted == false) > 0)
					{
						if (!loCache.EventLists.TryGetValue(loModifiedMonth, out var loNewEventList))
						{
							loNewEventList = new List<cEventDTO>();
							loCache.EventLists.Add(loModifiedMonth, loNewEventList);
							loCache.Months.Add(loModifiedMonth);
						}

						loNewEventList.Add(loClonedEvent);
						loCache.Months.SetDirty(loModifiedMonth);
						lbResult = true;
					}
				}
			}

			// Throw in case the event was not found
			if (lbResult == false)
				throw new System.ArgumentException(string.Format(MylifeTranslationDesigner.GetString("Error_EventNotFound"), poEvent.EventId), nameof(poEvent));

			return (poEvent);
		}

		/// <summary>
		/// The original date is the event's own EventDateTime, so UpdateEvent uses the same month
		/// as source and target. It swaps the live entry for a copy flagged Deleted, and it throws
		/// if no live entry exists.
		/// </summary>
		public void DeleteEvent(cEventDTO poEvent)
		{
			var loClonedEvent = poEvent.Clone<cEventDTO>();
			loClonedEvent.Deleted = true;
			// EventDateTime is read as Unix ticks here, the same unit that GetEventsInDateRange
			// compares against.
			UpdateEvent(loClonedEvent, Instant.FromUnixTimeTicks(loClonedEvent.EventDateTime)); //updates the event but with Deleted flag to true
		}

		/// <summary>
		/// Results come newest month first, but within a month they keep the cached list order and
		/// are not sorted by time.
		/// </summary>
		public cEventDTO[] GetEvents(System.Guid poPatientId)
		{
			var loCache = GetCacheEvent(poPatientId);

			var loUnsortedEventList = new List<cEventDTO>();

			foreach (var loMonth in loCache.GetMonthsDescending())
			{
				loCache.EnsureLoaded(loMonth);

				lock (loCache.DirtySyncLock)
				{
					if (loCache.EventLists.TryGetValue(loMonth, out var loMonthEvents))
					{
						foreach (var loEvent in loMonthEvents)
						{
							if (!loEvent.Deleted)
							{
								loUnsortedEventList.Add(loEvent.Clone<cEventDTO>());
							}
						}
					}
				}
			}

			// convert to array and return
			return (loUnsortedEventList.ToArray());
		}

		/// <summary>
		/// Because months are walked newest first, the first month that has any non-deleted event
		/// holds the latest one. Only that month is sorted, by EventDateTime descending. Returns
		/// null when no month has a live event.
		/// </summary>
		public cEventDTO GetLastEvent(System.Guid poPatientId)
		{
			var loCache = this.GetCacheEvent(poPatientId);

			//starting latest month first
			foreach (var moMonth in loCache.GetMonthsDescending())
			{
				loCache.EnsureLoaded(moMonth);

				lock (loCache.DirtySyncLock)
				{
					if (loCache.EventLists.TryGetValue(moMonth, out var loUnsortedEventList))
					{
						var loResult = from loEvent in loUnsortedEventList
									   where loEvent.Deleted == false
									   orderby loEvent.EventDateTime descending
									   select loEvent;
						if (loResult.Count() > 0)
						{
							return loResult.First().Clone<cEventDTO>();
						}
					}
				}
			}

			return null;

		}

		/// <summary>
		/// Returns a clone of the first match, taking months newest first and list order within
		/// each month. Deleted events are not skipped, and the filter runs on the cached objects
		/// while DirtySyncLock is held.
		/// </summary>
		public cEventDTO GetFirstEvent(System.Guid poPatientId, System.Predicate<cEventDTO> poFilter)
		{
			var loCache = GetCacheEvent(poPatientId);

			//start with latest month first
			foreach (var moMonth in loCache.GetMonthsDescending())
			{
				loCache.EnsureLoaded(moMonth);

				lock (loCache.DirtySyncLock)
				{
					if (loCache.EventLists.TryGetValue(moMonth, out var loUnsortedEventList))
					{
						foreach (var loEvent in loUnsortedEventList)
						{
							if (poFilter(loEvent))
							{
								return loEvent.Clone<cEventDTO>();
							}
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Flags every non-deleted event with the given EventId as Deleted in all of the patient's
		/// months and returns how many were flagged.
		/// </summary>
		private int RemoveEventGlobally(cEventDTO poEvent)
		{
			var loCache = GetCacheEvent(poEvent.PatientId);
			var loEventId = poEvent.EventId;

			var loMonths = loCache.GetMonthsDescending();

			var lNumberOfRemovedEvents = 0;

			foreach (var loMonth in loMonths)
			{
				loCache.EnsureLoaded(loMonth);

				lock (loCache.DirtySyncLock)
				{
					if (loCache.EventLists.TryGetValue(loMonth, out var loUnsortedEventList))
					{
						foreach (var loUnsortedEvent in loUnsortedEventList.Where(loEvent => loEvent.EventId == loEventId && loEvent.Deleted == false))
						{
							loUnsortedEvent.Deleted = true;
							lNumberOfRemovedEvents++;
						}
					}
				}
			}
			return lNumberOfRemovedEvents; //number of removed events
		}

		/// <summary>
		/// The time window is half-open: events at exactly Interval.End are excluded. All months
		/// from the start month through the end month, inclusive, are scanned. For example, a
		/// window ending at the first instant of month M+2 still loads M+2, but none of its events
		/// pass the filter.
		/// </summary>
		public IEnumerable<cEventDTO> GetEventsInDateRange(System.Guid poPatientId, Interval poDateInterval, System.Predicate<cEventDTO> poWhereCondition)
		{
			var loCache = GetCacheEvent(poPatientId);

			var loStartMonth = new cMonth(poDateInterval.Start);
			var loEndMonth = new cMonth(poDateInterval.End);
			var llStart = poDateInterval.Start.ToUnixTimeTicks();
			var llEnd = poDateInterval.End.ToUnixTimeTicks();
			var loFilterWhereCondition = new System.Predicate<cEventDTO>(loE => llStart <= loE.EventDateTime &&
																			   loE.EventDateTime < llEnd &&
																			   poWhereCondition(loE));

			return GetEventsInDateRange(poPatientId, loStartMonth, loEndMonth, loFilterWhereCondition, false);
		}

		/// <summary>
		/// Months are walked from poStartMonth through poEndMonth inclusive using Next(), so a
		/// start after the end returns an empty list. Deleted events are filtered out unless
		/// pbAlsoDeletedEvents is true.
		/// </summary>
		public IEnumerable<cEventDTO> GetEventsInDateRange(System.Guid poPatientId, cMonth poStartMonth, cMonth poEndMonth, System.Predicate<cEventDTO> poWhereCondition, bool pbAlsoDeletedEvents = false)
		{
			var loCache = GetCacheEvent(poPatientId);

			var loWhereCondition = poWhereCondition;
			if (!pbAlsoDeletedEvents)
			{
				loWhereCondition = loEvent => poWhereCondition(loEvent) && loEvent.Deleted == false;
			}

			var loResult = new List<cEventDTO>();

			for (var loMonth = poStartMonth; loMonth <= poEndMonth; loMonth = loMonth.Next())
			{
				loCache.EnsureLoaded(loMonth);

				lock (loCache.DirtySyncLock)
				{
					if (loCache.EventLists.TryGetValue(loMonth, out var loUnsortedMonthEvents))
					{
						var loFilteredEvents = from loE in loUnsortedMonthEvents
											   where loWhereCondition(loE)
											   select loE.Clone<cEventDTO>();
						loResult.AddRange(loFilteredEvents);
					}
				}
			}

			return loResult;
		}

		/// <summary>
		/// With pbUseCache true, it first saves the month so pending cached changes reach the file.
		/// Under the patient lock it then reads the file into an in-memory archive and converts it
		/// to ptVersion. It returns the bytes only when the archive holds at least one event;
		/// otherwise it returns false with a null array.
		/// </summary>
		public bool TryGetEventZipFileContent(System.Guid poPatientId, cMonth poMonth, out byte[] paContent, string ptVersion, bool pbUseCache = true)
		{
			if (pbUseCache)
			{
				// Ensure all events are written to the files now.
				var loCacheEvent = GetCacheEvent(poPatientId);
				loCacheEvent.Save(poMonth);
			}

			cPatientLock loPatientLock = new cPatientLock(mtDirectory, poPatientId, true);
			try
			{
				if (cZipArchiveEvent.TryGetFile(mtDirectory, poPatientId, poMonth, out var loMonthFile))
				{
					// The archive is built from a byte copy of the file, so ConvertToVersion
					// changes only the returned content and leaves the file on disk unchanged.
					using (var loArchive = new cZipArchiveEvent(File.ReadAllBytes(loMonthFile.FullName)))
					{
						if (loArchive.ZipEntryEvent != null)
						{
							loArchive.ZipEntryEvent.ConvertToVersion(ptVersion);

							// Check for empty archive.
							if (loArchive.ZipEntryEvent.TryGetList(out var loEventList) && loEventList.Any())
							{
								paContent = loArchive.ToByteArray();
								return true;
							}
						}
					}
				}
			}
			finally
			{
				loPatientLock?.Dispose();
			}

			paContent = null;
			return false;
		}

		public int RESERVED_EVENTIDS_FOR_MANUFACTURER => 100;

		/// <summary>
		/// Only user-defined types are accepted, and a null argument is rejected the same way. The
		/// Id is not checked against existing entries, so a repeated Id adds a second entry.
		/// </summary>
		public cEventTypeDTO AddEventType(System.Guid poPatientId, cEventTypeDTO poEventType)
		{
			if (poEventType == null || !poEventType.IsUserDefined)
			{
				throw new System.InvalidOperationException(MylifeTranslationDesigner.GetString("Error_EventTypeNotUserDefined"));
			}

			// Get the cache		
			var loProfileCache = GetCacheProfile(poPatientId);

			// Ensure Loaded
			loProfileCache.EnsureLoaded();

			// Clone profile
			lock (loProfileCache.DirtySyncLock)
			{
				// If the profile has no event types yet, the list is created on first add.
				if (loProfileCache.EventTypes == null)
					loProfileCache.EventTypes = new List<cEventTypeDTO>();

				loProfileCache.EventTypes.Add(poEventType.Clone<cEventTypeDTO>());
				loProfileCache.SetDirty(CacheProfile.eCachedZipEntry.EventTypes);
			}

			return (poEventType);
		}

		/// <summary>
		/// Every stored type with the same Id is replaced by a single clone. It throws
		/// ArgumentException when no entry matched or the list is null.
		/// </summary>
		public cEventTypeDTO UpdateEventType(System.Guid poPatientId, cEventTypeDTO poUpdatedEventType)
		{
			if (poUpdatedEventType == null || !poUpdatedEventType.IsUserDefined)
			{
				throw new System.InvalidOperationException(MylifeTranslationDesigner.GetString("Error_EventTypeNotUserDefined"));
			}

			// Get the cache		
			var loProfileCache = GetCacheProfile(poPatientId);

			// Load Profile = EventTypes.
			loProfileCache.EnsureLoaded();

			lock (loProfileCache.DirtySyncLock) // Ensure that composite delete and add is atomic
			{
				// Replace the old event type		
				var loEventTypes = loProfileCache.EventTypes;
				if (loEventTypes == null ||
					loEventTypes.RemoveAll(loEventType => loEventType.Id == poUpdatedEventType.Id) == 0)
					throw new System.ArgumentException(string.Format(MylifeTranslationDesigner.GetString("Error_EventTypeNotFound"), poUpdatedEventType.Id), nameof(poUpdatedEventType));

				// Clone profile
				loEventTypes.Add(poUpdatedEventType.Clone<cEventTypeDTO>());
				loProfileCache.SetDirty(CacheProfile.eCachedZipEntry.EventTypes);
			}

			return (poUpdatedEventType);
		}

		/// <summary>
		/// Flags running events as Deleted in the current month, the previous month, and every
		/// month that has an archive newer than poLastImportTime. Events that poIsDoublet reports
		/// as doublets are left as they are.
		/// </summary>
		public void DeleteRunningEvents(System.Guid poPatientId, Instant poLastImportTime, System.Func<cEventDTO, bool> poIsDoublet)
		{
			// Uses the local clock, while the import time is converted to UTC for the archive
			// listing.
			var lDateTimeNow = System.DateTime.Now;
			var loAllPossibleNeedValidationsMonths = new cMonth[]
			{
				new cMonth(lDateTimeNow),
				new cMonth(lDateTimeNow.AddMonths(-1)),
			};

			var loMonthsNewerThanLastImportMonth = cZipArchiveEvent.ListMonthsNewerThan(mtDirectory, poPatientId, poLastImportTime.ToDateTimeUtc());
			// Union removes duplicate months, so a month in both sets is processed only once.
			var loMonths = loMonthsNewerThanLastImportMonth.Union(loAllPossibleNeedValidationsMonths);


			var loEventCache = GetCacheEvent(poPatientId);

			foreach (var loMonth in loMonths)
			{
				loEventCache.EnsureLoaded(loMonth);

				lock (loEventCache.DirtySyncLock)
				{

					if (loEventCache.EventLists.TryGetValue(loMonth, out var loEventList))
					{
						var lbHasMarkedEvents = false;
						foreach (var loEvent in loEventList)
						{
							if (loEvent.Deleted == false &&
								loEvent.IsRunning &&
								!poIsDoublet(loEvent))
							{
								// Consider as deleted, which will not transfer the object to the backend
								loEvent.Deleted = true;
								lbHasMarkedEvents = true;
							}
						}

						// The month is marked dirty only if at least one event changed, so months
						// with nothing to change are not rewritten.
						if (lbHasMarkedEvents)
						{
							loEventCache.Months.SetDirty(loMonth);
						}
					}
				}
			}
		}

		/// <summary>
		/// Refuses with ArgumentException while any non-deleted event still uses the type.
		/// GetEvents skips deleted events, so those do not block removal.
		/// </summary>
		public void DeleteEventType(System.Guid poPatientId, int piEventTypeId)
		{
			foreach (var loEvent in GetEvents(poPatientId))
			{
				if (loEvent.EventTypeId == piEventTypeId)
					throw new System.ArgumentException(string.Format(MylifeTranslationDesigner.GetString("Error_EventTypeStillInUse"), piEventTypeId), nameof(piEventTypeId));
			}

			// Get the cache		
			var loProfileCache = GetCacheProfile(poPatientId);
			// load profile.
			loProfileCache.EnsureLoaded();

			lock (loProfileCache.DirtySyncLock)
			{
				// Remove the event type		
				var loEventTypes = loProfileCache.EventTypes;
				// A missing list and an unknown Id both give the same not-found ArgumentException.
				if (loEventTypes == null ||
					loEventTypes.RemoveAll(loEventType => loEventType.Id == piEventTypeId) == 0)
					throw new System.ArgumentException(string.Format(MylifeTranslationDesigner.GetString("Error_EventTypeNotFound"), piEventTypeId), nameof(piEventTypeId));
				loProfileCache.SetDirty(CacheProfile.eCachedZipEntry.EventTypes);
			}
		}

		/// <summary>
		/// Returns an empty array when the profile has no event types, and clones otherwise, so
		/// callers cannot change the cached list.
		/// </summary>
		public cEventTypeDTO[] GetPatientEventTypes(System.Guid poPatientId)
		{
			var loProfileCache = GetCacheProfile(poPatientId);
			// load here.
			loProfileCache.EnsureLoaded();

			lock (loProfileCache.DirtySyncLock)
			{
				// Convert to array
				if (loProfileCache.EventTypes == null)
				{
					return new cEventTypeDTO[0];
				}

				return loProfileCache.EventTypes
									 .Select(loEventType => loEventType.Clone<cEventTypeDTO>())
									 .ToArray();
			}
		}

		/// <summary>
		/// The cache path replaces the whole list with clones, and a null poEventTypes gives an
		/// empty list. The direct path writes poEventTypes itself into the patient's archive,
		/// bypassing the cache.
		/// </summary>
		public void PutEventTypes(System.Guid poPatientId, IEnumerable<cEventTypeDTO> poEventTypes, bool pbUseCache = true)
		{
			var loEventTypes = new List<cEventTypeDTO>();
			if (poEventTypes != null)
				loEventTypes.AddRange(poEventTypes.Select(loE => loE.Clone<cEventTypeDTO>()));

			if (pbUseCache)
			{
				var loCacheProfile = GetCacheProfile(poPatientId);
				loCacheProfile.EnsureLoaded();

				lock (loCacheProfile.DirtySyncLock)
				{
					loCacheProfile.EventTypes = loEventTypes;
					loCacheProfile.SetDirty(CacheProfile.eCachedZipEntry.EventTypes);
				}
			}
			else
			{
				cPatientDataSource.AccessZipFileDirectly(mtDirectory, poPatientId, loArchive =>
				{
					loArchive.ZipEntryEventTypes.PutList(poEventTypes);
				});
			}
		}
	}
}
