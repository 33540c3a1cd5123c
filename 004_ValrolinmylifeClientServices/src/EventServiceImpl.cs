/*
 * Stores, updates and deletes patient events and event types through an event data source taken
 * from iDataSources, using factories to convert between client objects and DTOs in both
 * directions. Read methods combine stored events with continuous glucose readings from a CGM cache
 * when a patient is in CGM mode. Cache failures are logged, and the stored events are still
 * returned. cDalPatientSelector keeps the data source's selected patient in step with
 * patient-change notifications and SetPatient calls. Bulk adds can drop duplicates, matched on
 * type, value and timestamp, both within the batch and against stored events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NodaTime;
using Valrolin.mylife.Apps.Services.RestCloud.Model;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Services.EntityFactories;
using Valrolin.mylife.Core.Logging;
using Valrolin.mylife.Data.DataSource;
using Valrolin.mylife.Data.Entities;

namespace Valrolin.mylife.Client.Services
{
    public class cEventService : iEventService
    {
        private readonly cDateTimeService moDateTimeService;
        private readonly IEventDataSource moEventDataSource;
        private readonly cEventFactory moEventFactory;
        private readonly cEventTypeFactory moEventTypeFactory;
        private readonly cManufacturerEventTypes moManufacturerEventTypes;
        private readonly cDalPatientSelector moPatientSelector;
        private readonly iCurrentPatientChangeNotifier moCurrentPatientChangeNotifier;
        private readonly ICgmDataCache moCgmDataCache;
        private readonly IPatientService moPatientService;

        /// <summary>
        /// Subscribes to patient-change notifications here, so the notifier holds a reference to
        /// this service from construction on.
        /// </summary>
        public cEventService(iDataSources poDataSources, cEventFactory poEventFactory, cDateTimeService poDateTimeService, cEventTypeFactory poEventTypeFactory, cManufacturerEventTypes poManufacturerEventTypes, iCurrentPatientChangeNotifier poCurrentPatientChangeNotifier, cDalPatientSelector poDalPatientSelector, ICgmDataCache poCgmDataCache, IPatientService poPatientService)
        {
            moEventDataSource = poDataSources.GetEventDataSource();
            // Manufacturer event type ids must fit inside the id range the data source reserves
            // for them. The manufacturer list must be non-empty, because Max on an empty sequence
            // throws.
            if(moEventDataSource.RESERVED_EVENTIDS_FOR_MANUFACTURER < poManufacturerEventTypes
                                                                        .GetManufacturerEventTypes().Select(item => item.Id).Max())
            {
                throw new Exception("RESERVED_EVENTIDS_FOR_MANUFACTURER constraint is violated.");
            }

            moEventFactory = poEventFactory;
            moEventTypeFactory = poEventTypeFactory;
            moManufacturerEventTypes = poManufacturerEventTypes;
            moDateTimeService = poDateTimeService;
            moPatientSelector = poDalPatientSelector;

            moCurrentPatientChangeNotifier = poCurrentPatientChangeNotifier;
            moCurrentPatientChangeNotifier.SelectedPatientChangedEvent += SelectedPatientChangedEventHandler;

            moCgmDataCache = poCgmDataCache;
            moPatientService = poPatientService;
        }

        public cEvent AddEvent(cEvent poEvent)
        {
            // The result is rebuilt from the DTO the data source returns, so it shows what was
            // actually stored rather than the caller's object.
            cEventDTO loDTO = moEventDataSource.AddEvent(moEventFactory.ToDataTransport(poEvent, true));
            cEvent loReturnEvent = moEventFactory.FromDataTransport(loDTO);
            return loReturnEvent;
        }

        public void SetPatient(Guid poPatient)
        {
            // The data source is set directly and then through the selector. The selector calls
            // SetPatient again only when its cached id differs.
            moEventDataSource.SetPatient(poPatient);
            moPatientSelector.SelectPatient(poPatient);
        }

        /// <summary>
        /// Returns the UTC date of the patient's latest event, minus piDaysRange days. A negative
        /// range, including the default, subtracts 13 days, so a last event on day D gives D−13,
        /// and a range of 6 gives D−6. Returns null when the patient has no events.
        /// </summary>
        public LocalDate? GetLatestEventsRangeDay(Guid poPatientId, int piDaysRange = -1)
        {
            cEventDTO loEventDTO = moEventDataSource.GetLastEvent(poPatientId);
            if (loEventDTO == null)
            {
                return null;
            }
            
            // EventDateTime holds Unix-epoch ticks, 100 ns each.
            var loEventInstant = NodaTime.Instant.FromUnixTimeTicks(loEventDTO.EventDateTime);
            LocalDate? loLocalEventDate = loEventInstant.InUtc().LocalDateTime.Date;

            if (piDaysRange >= 0)
            {
                loLocalEventDate = loLocalEventDate.Value.PlusDays(-piDaysRange);
            }
            else
            {
                loLocalEventDate = loLocalEventDate?.PlusDays(-13);
            }

            return loLocalEventDate;
        }

        /// <summary>
        /// Events count as doublets when type id, value and timestamp are exactly equal. Patient id
        /// is not compared.
        /// </summary>
        private bool IsEventDoublet(cEventDTO poEvent1, cEventDTO poEvent2)
        {
            return poEvent1.EventTypeId == poEvent2.EventTypeId &&
                   poEvent1.Value == poEvent2.Value &&
                   poEvent1.EventDateTime == poEvent2.EventDateTime;
        }

        private bool IsEventDoublet(cEventDTO poEvent)
        {
            var loInstant = Instant.FromUnixTimeTicks(poEvent.EventDateTime);
            // The half-open interval [t, t+1 tick) selects only stored events at exactly this
            // tick. The predicate then compares type and value as well.
            var loInterval = new Interval(loInstant, loInstant.PlusTicks(1));

            Predicate<cEventDTO> loEventQuery = loEvent => IsEventDoublet(loEvent, poEvent);
            // Makes one data-source query per DTO checked.
            return moEventDataSource.GetEventsInDateRange(poEvent.PatientId, loInterval, loEventQuery).Any();
        }

        // means remove if a bigger array contains the same event two
        // times - Linq does not offer such a function, so implemented
        // here
        private IEnumerable<cEventDTO> RemoveDoublets(IEnumerable<cEventDTO> poEvents)
        {
            // Quadratic in the number of events. An event is dropped whenever a doublet of it is
            // still waiting in the queue, so the last copy of each group survives and order is
            // kept otherwise. For example, A, B, A' (A' a doublet of A) gives B, A', with a
            // warning for A.
            var loEventQueue = new Queue<cEventDTO>(poEvents);
            var loNewDynamicArray = new List<cEventDTO>();

            while (loEventQueue.Any())
            {
                cEventDTO loEvent = loEventQueue.Dequeue();
                if (loEventQueue.All(loEventInQueue => !IsEventDoublet(loEventInQueue, loEvent)))
                {
                    loNewDynamicArray.Add(loEvent);
                }
                else
                {
                    string lsMessage = "Removed event doublet - " + Environment.NewLine +
                        "DateTime: " + moDateTimeService.GetAsLocalDateTime(Instant.FromUnixTimeTicks(loEvent.EventDateTime)).ToString() + " " + Environment.NewLine +
                        "Event Type: " + loEvent.EventTypeId.ToString();

                    aLogger.LogWarning(this,lsMessage);
                }
            }

            return loNewDynamicArray;
        }

        public void AddEvents(IEnumerable<cEvent> poEvents, bool pbCheckEventDoublets)
        {
            // The DTOs are produced lazily. Nothing is converted until the sequence is enumerated.
            IEnumerable<cEventDTO> loDTOs = poEvents.Select(loEvent => moEventFactory.ToDataTransport(loEvent, true));

            if(pbCheckEventDoublets)
            {
                // RemoveDoublets materializes the batch into a list first. The stored-doublet
                // filter stays lazy and runs while the data source enumerates the sequence.
                loDTOs = RemoveDoublets(loDTOs).Where(loEventDTO => !IsEventDoublet(loEventDTO));
            }

            moEventDataSource.AddEvents(loDTOs);
        }

        public cEventType AddEventType(Guid poPatientId, cEventType poEventType)
        {
            cEventTypeDTO loDTO = moEventDataSource.AddEventType(poPatientId, moEventTypeFactory.ToDataTransport(poEventType));
            cEventType loReturnType = moEventTypeFactory.FromDataTransport(poPatientId, loDTO);
            return loReturnType;
        }

        public void DeleteEvent(cEvent poEvent)
        {
            moEventDataSource.DeleteEvent(moEventFactory.ToDataTransport( poEvent , true ));
        }

        public void DeleteRunningEvents(Guid poPatientId, Instant poLastImportTime, IEnumerable<cEvent> poImportedRunningEvents)
        {
            // The factory is called with false here, unlike the add, update and delete paths,
            // which pass true.
            IEnumerable<cEventDTO> loImportedRunningEvents = poImportedRunningEvents.Select(loEvent => moEventFactory.ToDataTransport(loEvent, false));
            // Marks a stored event for deletion when it equals any imported running event by type,
            // value and timestamp. The data source applies this test together with the patient id
            // and last import time.
            Func<cEventDTO, bool> loIsEventDoublet = loEvent1 => loImportedRunningEvents.Any(loEvent2 => IsEventDoublet(loEvent1, loEvent2));
            moEventDataSource.DeleteRunningEvents(poPatientId, poLastImportTime, loIsEventDoublet);
        }

        public cEvent[] GetEvents(Guid poPatientId)
        {
            var loAllEvents = Array.ConvertAll(moEventDataSource.GetEvents(poPatientId), item => moEventFactory.FromDataTransport(item)).ToList();

            try
            {
                // CGM readings are looked up by the patient's OnlineId. Any failure here,
                // including the patient lookup, is logged, and only the stored events are
                // returned.
                loAllEvents.AddRange(moCgmDataCache.GetAllCgmEntries(moPatientService.GetPatientById(poPatientId).OnlineId).Select(loReading => new cEventCgm(loReading)));
            }
            catch (Exception e) { aLogger.LogException(this, e); }
            return loAllEvents.ToArray();
        }

        public cEvent[] FindEventsBy(string ptSearchTerm, Guid poPatientId)
        {
            // The search covers CGM readings as well, because it runs on the merged result of
            // GetEvents.
            return GetEvents(poPatientId).Where(item => item.CanBeMatchedBy(ptSearchTerm)).ToArray();
        }

        public cEvent[] GetEventsMatching(Guid poPatientId, LocalDate pdtInclusiveLower, LocalDate pdtInclusiveUpper, Predicate<cEventDTO> poQuery)
        {
            // Stored events come from the full-day range [start of lower day, start of the day
            // after upper) and are filtered by poQuery.
            var loEvents = GetBGMEvents(poPatientId, pdtInclusiveLower, pdtInclusiveUpper, poQuery).ToList();

            if (moPatientService.GetPatientById(poPatientId).IsCGMModeActive())
            {
                // In CGM mode, stored cEventBg events are replaced by cached CGM readings for the
                // same days.
                loEvents = loEvents.Where(loEvent => !(loEvent is cEventBg)).ToList();
                loEvents.AddRange(GetCGMEventsFromCache(pdtInclusiveLower, pdtInclusiveUpper, poPatientId).ToList());
            }
            return loEvents.ToArray();
        }

        public cEvent[] GetEventsForLogbookMatching(Guid poPatientId, LocalDate pdtInclusiveLower, LocalDate pdtInclusiveUpper, Predicate<cEventDTO> poQuery)
        {
            var loEvents = GetBGMEvents(poPatientId, pdtInclusiveLower, pdtInclusiveUpper, poQuery).ToList();
            if (moPatientService.GetPatientById(poPatientId).IsCGMModeActive())
            {
                // The logbook variant drops stored events by type id 1 rather than by class, then
                // appends the cached CGM readings.
                loEvents = loEvents.Where(loEvent => loEvent.EventTypeId != 1).ToList();
                loEvents.AddRange(GetCGMEventsFromCache(pdtInclusiveLower, pdtInclusiveUpper, poPatientId).ToList());
            }
            return loEvents.ToArray();
        }

        /// <summary>
        /// Uses the caller's mode flag instead of looking up the patient, and returns a single
        /// source with no merging. In CGM mode, poQuery is not applied.
        /// </summary>
        public cEvent[] GetEventsMatching(Guid poPatientId, LocalDate pdtInclusiveLower, LocalDate pdtInclusiveUpper, Predicate<cEventDTO> poQuery, bool isCGMModeActive)
        {
            if (!isCGMModeActive)
            {
               return GetBGMEvents(poPatientId, pdtInclusiveLower, pdtInclusiveUpper, poQuery);
            }

            return GetCGMEventsFromCache(pdtInclusiveLower, pdtInclusiveUpper, poPatientId);
        }

        private cEvent[] GetCGMEventsFromCache(LocalDate pdtInclusiveLower, LocalDate pdtInclusiveUpper, Guid poPatientId)
        {
            var loEvents = new List<cEvent>();
            var loCGMLoggedFromTo = new List<cEventCgm>();
            try
            {
                // The cache range runs from midnight of the lower day to 23:59:59 of the upper
                // day, built as DateTime values from the date parts alone.
                loCGMLoggedFromTo = moCgmDataCache.GetCgmEntries(new DateTime(pdtInclusiveLower.Year, pdtInclusiveLower.Month, pdtInclusiveLower.Day), new DateTime(pdtInclusiveUpper.Year, pdtInclusiveUpper.Month, pdtInclusiveUpper.Day, 23, 59, 59), moPatientService.GetPatientById(poPatientId).OnlineId).Select(loReading => new cEventCgm(loReading)).ToList();
            }
            catch (ArgumentOutOfRangeException ex)
            {
                aLogger.LogException(this, ex, "CGM events get parameters were out of bounds");
            }
            catch (Exception e)
            {
                aLogger.LogException(this, e);
            }
            // On any exception the list stays empty, so the method returns an empty array rather
            // than throwing.
            loEvents.AddRange(loCGMLoggedFromTo);
            return loEvents.ToArray();
        }

        private cEvent[] GetBGMEvents(Guid poPatientId, LocalDate pdtInclusiveLower, LocalDate pdtInclusiveUpper, Predicate<cEventDTO> poQuery)
        {
            Instant loInstantLower = moDateTimeService.AtStartOfTheDay(pdtInclusiveLower);
            // Using the start of the following day as the exclusive upper bound includes the whole
            // upper day. For lower = upper = D, the interval is [start of D, start of D+1).
            Instant loInstantUpper = moDateTimeService.AtStartOfTheDay(pdtInclusiveUpper.PlusDays(1));

            var loDateRange = new Interval(loInstantLower, loInstantUpper);
            return Array.ConvertAll(moEventDataSource.GetEventsInDateRange(poPatientId, loDateRange, poQuery).ToArray(),
                    loEventDto => moEventFactory.FromDataTransport(loEventDto));
        }

        public void DeleteEventType(Guid poPatientId, int piEventTypeId)
        {
            moEventDataSource.DeleteEventType(poPatientId, piEventTypeId);
        }

        public cGenericTypeCollection<cEventType> GetPatientEventTypes(Guid poPatientId)
        {
            var loEventTypes = Array.ConvertAll(moEventDataSource.GetPatientEventTypes(poPatientId), item => moEventTypeFactory.FromDataTransport(poPatientId, item)).ToList();
            // Patient-defined types come first, followed by every manufacturer type.
            loEventTypes.AddRange(moManufacturerEventTypes.GetManufacturerEventTypes());
            return new cGenericTypeCollection<cEventType>(loEventTypes);
        }

        public cGenericTypeCollection<cEventType> GetPatientEditableEventTypes(Guid poPatientId)
        {
            var loEventTypes = Array.ConvertAll(moEventDataSource.GetPatientEventTypes(poPatientId), item => moEventTypeFactory.FromDataTransport(poPatientId, item)).ToList();
            // Same as GetPatientEventTypes, but only manufacturer types marked editable are added.
            loEventTypes.AddRange(moManufacturerEventTypes.GetEditableManufacturerEventTypes());
            return new cGenericTypeCollection<cEventType>(loEventTypes);
        }

        public cEvent UpdateEvent(cEvent poEvent, Instant poOriginalEventDateTime)
        {
            // The data source receives both the converted event and the event's previous instant.
            cEventDTO loDTO = moEventDataSource.UpdateEvent(moEventFactory.ToDataTransport(poEvent, true), poOriginalEventDateTime);
            cEvent loReturnEvent = moEventFactory.FromDataTransport(loDTO);
            return loReturnEvent;
        }

        public cEventType UpdateEventType(Guid poPatientId, cEventType poEventType)
        {
            cEventTypeDTO loDTO = moEventDataSource.UpdateEventType(poPatientId, moEventTypeFactory.ToDataTransport(poEventType));
            cEventType loReturnType = moEventTypeFactory.FromDataTransport(poPatientId, loDTO);
            return loReturnType;
        }


        /// <summary>
        /// Forwards the new current patient's id to the selector, which skips it if it is
        /// unchanged.
        /// </summary>
        private void SelectedPatientChangedEventHandler(object sender, cPatientChangedEventArgs e)
        {
            var patient = e.CurrentPatient;
            moPatientSelector.SelectPatient(patient.Id);
        }
    }

    /// <summary>
    /// Encapsulates the dependencies to the datasource. (Selected patient)
    /// </summary>
    public class cDalPatientSelector
    {
        private readonly IEventDataSource moEventDataSource;
        private readonly object moLockSelector = new object();
        /// <summary>
        /// Guid.Empty means no patient has been selected through this object yet.
        /// </summary>
        private Guid moCurrentPatientId = Guid.Empty;

        public cDalPatientSelector(iDataSources poDataSources)
        {
            moEventDataSource = poDataSources.GetEventDataSource();
        }

        public void SelectPatient(Guid poPatientId)
        {
            // The lock makes the compare and the update atomic, so concurrent selections cannot
            // interleave between the check and the assignment.
            lock (moLockSelector)
            {
                // Repeated or empty ids are ignored, so an existing selection can never be cleared
                // through this method.
                if (moCurrentPatientId == poPatientId || poPatientId == Guid.Empty)
                {
                    return;
                }

                // The id is recorded only after SetPatient returns. If SetPatient throws, the next
                // call with the same id tries again.
                moEventDataSource.SetPatient(poPatientId);
                moCurrentPatientId = poPatientId;
            }
        }
    }
}
