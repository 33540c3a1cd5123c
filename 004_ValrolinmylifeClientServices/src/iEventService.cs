using System;
using System.Collections.Generic;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Data.Entities;
using NodaTime;

namespace Valrolin.mylife.Client.Services
{
    /// <summary>
    /// Logbook events and per-patient event types.
    /// </summary>
    public interface iEventService
    {
        cEvent[] GetEvents(Guid poPatientId);

        cEvent AddEvent(cEvent poEvent);

        /// <summary>
        /// pbCheckEventDoublets asks for duplicate events to be checked while adding.
        /// </summary>
        void AddEvents(IEnumerable<cEvent> poList, bool pbCheckEventDoublets);

        /// <summary>
        /// piDaysRange defaults to -1.
        /// </summary>
        LocalDate? GetLatestEventsRangeDay(Guid poPatientId, int piDaysRange = -1);
        /// <summary>
        /// The original time is passed in, since the event's own time may have changed.
        /// </summary>
        cEvent UpdateEvent(cEvent poEvent, Instant poOriginalEventDateTime);

        cEvent[] FindEventsBy(string ptSearchTerm, Guid poPatientId);

        void DeleteEvent(cEvent poEvent);

        /// <summary>
        /// Deletes running events of the patient based on the last import time and the events just
        /// imported.
        /// </summary>
        void DeleteRunningEvents(Guid poPatientId,
            Instant poLastImportTime,
            IEnumerable<cEvent> poImportedRunningEvents);

        void SetPatient(Guid poPatient);

        /// <summary>
        /// Both date bounds are inclusive; poQuery filters the transport form of each event.
        /// </summary>
        cEvent[] GetEventsMatching(Guid poPatientId, LocalDate pdtInclusiveLower, LocalDate pdtInclusiveUpper, Predicate<cEventDTO> poQuery);

        /// <summary>
        /// pbIsCgmMode selects CGM mode for the query.
        /// </summary>
        cEvent[] GetEventsMatching(Guid poPatientId, NodaTime.LocalDate pdtInclusiveLower, NodaTime.LocalDate pdtInclusiveUpper, Predicate<cEventDTO> poQuery, bool pbIsCgmMode);
        /// <summary>
        /// Add new default eventtype to a patient if not already present.
        /// </summary>
        /// <param name="poPatientId">PatientID</param>
        /// <param name="poEventType">EventType to add if not present</param>
        /// <returns>Entteties version of the newely created event type</returns>
        cEventType AddEventType(Guid poPatientId, cEventType poEventType);

        /// <summary>
        /// Updates the name or the color of the given event type.
        /// </summary>
        cEventType UpdateEventType(Guid poPatientId, cEventType poEventType);

        /// <summary>
        /// Deletes the given eventtype.
        /// </summary>
        void DeleteEventType(Guid poPatientId, int piEventTypeId);

        /// <summary>
        /// Gets all the patient its event types
        /// </summary>
        cGenericTypeCollection<cEventType> GetPatientEventTypes(Guid poPatientId);

        /// <summary>
        /// Gets all the patient its editable event tpyes
        /// </summary>
        cGenericTypeCollection<cEventType> GetPatientEditableEventTypes(Guid poPatientID);
    }
}
