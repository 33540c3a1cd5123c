using System;
using System.Collections.Generic;
using NodaTime;
using Valrolin.mylife.Data.DataSource.Entities;
using Valrolin.mylife.Data.Entities;

namespace Valrolin.mylife.Data.DataSource
{
    /// <summary>
    /// Storage contract for diary events and the per-patient custom event types.
    /// </summary>
    public interface IEventDataSource
    {
        /// <summary>
        /// Exposed as a property, so each data source decides how many event IDs are set aside for
        /// the manufacturer.
        /// </summary>
        int RESERVED_EVENTIDS_FOR_MANUFACTURER { get; }

        /// <summary>
        /// Add a new cEventDTO to a dataprovider
        /// </summary>
        cEventDTO AddEvent(cEventDTO poEvent);

        IEnumerable<cEventDTO> AddEvents(IEnumerable<cEventDTO> poEventList);

        /// <summary>
        /// Updates the cEventDTO in the dataprovider
        /// </summary>
        /// <param name="poEvent">Event to update</param>
        /// <param name="poOriginalDateTime">Orginal DateTime before update operation</param>
        /// <returns></returns>
        cEventDTO UpdateEvent(cEventDTO poEvent, Instant poOriginalDateTime);

        void DeleteEvent(cEventDTO poEvent);

        /// <summary>
        /// Returns a List of the cEventDTO which are stored in the dataprovider. 
        /// </summary>
        cEventDTO[] GetEvents(Guid poPatientId);

        cEventDTO GetFirstEvent(Guid poPatientId, Predicate<cEventDTO> poFilter);

        /// <summary>
        /// Events for the patient after poLastImportTime are candidates for deletion. poIsDoublet
        /// decides which of them count as duplicates.
        /// </summary>
        void DeleteRunningEvents(Guid poPatientId, Instant poLastImportTime, Func<cEventDTO, bool> poIsDoublet);

        cEventDTO GetLastEvent(Guid poPatientId);

        /// <summary>
        /// Put events of a dedicated Month withouth a diverge.
        /// </summary>
        /// <param name="poPatientId"></param>
        /// <param name="poMonth"></param>
        /// <param name="poEventList"></param>
        /// <param name="pbUseCache"></param>
        IEnumerable<cEventDTO> PutEvents(Guid poPatientId, cMonth poMonth, IEnumerable<cEventDTO> poEventList, bool pbUseCache = true);

        /// <summary>
        /// Get all events within the dateInterval. Even if  a cDeviceUploadDTO is outside of this interval (Its OverwrittenEvents 
        /// or EventIDs might be inside the dateInterval) 
        /// </summary>
        /// <param name="poPatientId"></param>
        /// <param name="poDateInterval">Includes start and end date</param>
        /// <param name="poWhereCondition">Additional condition to be fulfilled</param>
        /// <returns></returns>
        IEnumerable<cEventDTO> GetEventsInDateRange(Guid poPatientId, Interval poDateInterval, Predicate<cEventDTO> poWhereCondition);

        /// <summary>
        /// Month-based overload. pbAlsoDeletedEvents defaults to false, so deleted events are left
        /// out unless asked for.
        /// </summary>
        IEnumerable<cEventDTO> GetEventsInDateRange(Guid poPatientId, cMonth poStartMonth, cMonth poEndMonth, Predicate<cEventDTO> poWhereCondition, bool pbAlsoDeletedEvents = false);

        /// <summary>
        /// Sets the patient that the data source works on.
        /// </summary>
        void SetPatient(Guid poPatient);

        /// <summary>
        /// Delete all stored data for one patient. This is used before and after exporting a patient file, to ensure the patient
        /// can not be identified in memory anymore. This also removes the  temporary eventTypes restored with unused devices.
        /// </summary>
        /// <param name="poPatientId"></param>
        void Flush(Guid poPatientId);

        /// <summary>
        /// Add a new patient event type only used for reagent or upload id events
        /// </summary>
        /// <param name="poPatientId"></param>
        /// <param name="poEventType"></param>
        cEventTypeDTO AddEventType(Guid poPatientId, cEventTypeDTO poEventType);
        /// <summary>
        /// Takes the full updated event type for the patient.
        /// </summary>
        cEventTypeDTO UpdateEventType(Guid poPatientId, cEventTypeDTO poUpdatedEventType);
        /// <summary>
        /// Deletes an event type by its ID within the patient's event types.
        /// </summary>
        void DeleteEventType(Guid poPatientId, int piEventTypeId);

        /// <summary>
        /// Get all custom eventtypes of a patient (patient specific and device depen
        /// </summary>
        /// <param name="poPatientId"></param>
        /// <returns></returns>
        cEventTypeDTO[] GetPatientEventTypes(Guid poPatientId);
        /// <summary>
        /// Stores the patient's event types. The cache is used by default.
        /// </summary>
        void PutEventTypes(Guid poPatientId, IEnumerable<cEventTypeDTO> poEventTypes, bool pbUseCache = true);
        /// <summary>
        /// Follows the try pattern: on false, paContent holds no usable archive for that month and
        /// version.
        /// </summary>
        bool TryGetEventZipFileContent(Guid poPatientId, cMonth poMonth, out byte[] paContent, string ptVersion, bool pbUseCache = true);
    }
}
