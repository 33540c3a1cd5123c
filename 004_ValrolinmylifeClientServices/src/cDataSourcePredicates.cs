/*
 * Builds reusable predicates that select event and patient records for data-source queries. The
 * event predicates capture their arguments and hand the actual matching to the cEventDTOExtensions
 * methods. They differ in whether the patient's time-of-day settings apply and whether event type
 * ids are restricted.
 */
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Data.Entities;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Valrolin.mylife.Client.Services
{
   public static class cDataSourcePredicates
   {
      public static Predicate<cEventDTO> GetEventsQuery(cPatientProfile poPatientProfile, cFilterSettings poFilterSettings, cDateTimeService poDateTimeService)
      {
         return (loEvent) => loEvent.MatchesFilter(poPatientProfile, poFilterSettings, poDateTimeService);
      }

      public static Predicate<cEventDTO> GetEventsWithGivenEventTypeIDsQuery(cPatientProfile poPatientProfile, cFilterSettings poFilterSettings,
         cDateTimeService poDateTimeService, int[] paRequestedEventTypes)
      {
         // Copied into a HashSet so each event check is a constant-time lookup; later changes to
         // the array have no effect. A report's event type is replaced by the stored ids it stands for.
         var loEventIdHashSet = new HashSet<int>(paRequestedEventTypes.SelectMany(cManufacturerEventTypes.GetStoredEventTypes));

         // The same set is captured by the closure and shared by every call of the returned
         // predicate.
         return loEvent => loEvent.MatchesFilterAndEventIDs(poPatientProfile, poFilterSettings, loEventIdHashSet, poDateTimeService);
      }

      public static Predicate<cEventDTO> GetEventsInAllDayWithGivenEventTypeIDsQuery(int[] paRequestedEventTypeIDs,
         cFilterSettings poFilterSettings, cDateTimeService poDateTimeService)
      {
         // Unlike GetEventsWithGivenEventTypeIDsQuery, the ids are used as given, with no
         // cManufacturerEventTypes expansion. No patient profile is needed because the time-of-day
         // check is skipped.
         var loEventIdHashSet = new HashSet<int>(paRequestedEventTypeIDs);

         return loEvent => loEvent.MatchesFilterExceptDayTimeAndEventIDs(poFilterSettings, loEventIdHashSet, poDateTimeService);
      }

      public static Predicate<cEventDTO> GetTrackedEventsQuery(cPatientProfile poPatientProfile, cFilterSettings poFilterSettings,
         cGenericTypeCollection<cEventType> poPatientEventTypes, cDateTimeService poDateTimeService)
      {
         int liNumberOfTrackedEventIDs = poPatientProfile.ListOfTrackedEventTypeIDs.Count;
         int liNumberOfUserEventTypes = poPatientEventTypes.TypeDefinitions.Count;

         if (EventTypeNeedsToBeFiltered(liNumberOfTrackedEventIDs, liNumberOfUserEventTypes) )
         {
            // Takes a snapshot of the profile's tracked type ids when the predicate is built.
            // Events are then restricted to those ids on top of the usual filter.
            var laFilteredEventIDs = poPatientProfile.ListOfTrackedEventTypeIDs.ToArray();
            return GetEventsWithGivenEventTypeIDsQuery(poPatientProfile, poFilterSettings, poDateTimeService, laFilteredEventIDs);
         }
         else
         {
            return GetEventsQuery(poPatientProfile, poFilterSettings, poDateTimeService);
         }
      }

      private static bool EventTypeNeedsToBeFiltered(int piCountOfTrackedEventTypes, int piCountOfUserEventTypes)
      {
         return true;
      }

      public static Predicate<cPatientDTO> FilterPatientsIdsQuery(List<Guid> poPatientIdList)
      {
         // List.Contains scans the list once per patient. The list is not copied, so later changes
         // to it change the result.
         return loPatient => poPatientIdList.Contains(loPatient.Id);
      }
   }
}
