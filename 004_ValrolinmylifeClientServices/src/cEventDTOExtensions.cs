/*
 * Extension methods on cEventDTO that decide whether an event passes the user's filter settings.
 * The public methods combine two glucose-source switches keyed on event type id, a time-of-day
 * window from the patient profile and, optionally, membership in a set of requested type ids. That
 * membership test runs first, so rejected events skip the other checks.
 */
using System.Collections.Generic;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.Extensions;
using Valrolin.mylife.Data.Entities;

namespace Valrolin.mylife.Client.Services
{
   internal static class cEventDTOExtensions
   {
      public static bool MatchesFilter(this cEventDTO poEventDto, cPatientProfile poPatientProfile,
         cFilterSettings poFilterSettings, cDateTimeService poDateTimeService)
      {
         return poEventDto.MatchesFilterExceptDayTime(poFilterSettings, poDateTimeService) &&
           poEventDto.MatchesDayTimeFilter(poPatientProfile, poFilterSettings, poDateTimeService);
      }

      public static bool MatchesFilterExceptDayTime(this cEventDTO poEventDto, cFilterSettings poFilterSettings,
         cDateTimeService poDateTimeService)
      {
         return poEventDto.MatchesDeviceBloodGlucoseFilter(poFilterSettings) &&
           poEventDto.MatchesManualBloodGlucoseFilter(poFilterSettings);
      }

      public static bool MatchesFilterExceptDayTimeAndEventIDs(this cEventDTO poEventDto, cFilterSettings poFilterSettings,
         HashSet<int> poRequestedEventTypes, cDateTimeService poDateTimeService)
      {
         return poRequestedEventTypes.Contains(poEventDto.EventTypeId) &&
           poEventDto.MatchesFilterExceptDayTime(poFilterSettings, poDateTimeService);
      }

      public static bool MatchesFilterAndEventIDs(this cEventDTO poEventDto, cPatientProfile poPatientProfile,
         cFilterSettings poFilterSettings, HashSet<int> poRequestedEventTypes, cDateTimeService poDateTimeService)
      {
         return poRequestedEventTypes.Contains(poEventDto.EventTypeId) &&
           poEventDto.MatchesFilter(poPatientProfile, poFilterSettings, poDateTimeService);
      }

      private static bool MatchesDeviceBloodGlucoseFilter(this cEventDTO poEventDto, cFilterSettings poFilterSettings)
      {
         // Only events with type id 1 are affected, and every other type passes this check. Type 1
         // passes only while ShowDeviceGlucoseEntries is set.
         return poEventDto.EventTypeId != 1 || poFilterSettings.ShowDeviceGlucoseEntries;
      }

      private static bool MatchesManualBloodGlucoseFilter(this cEventDTO poEventDto, cFilterSettings poFilterSettings)
      {
         // The same rule applies to type id 2 and ShowManualGlucoseEntries.
         return poEventDto.EventTypeId != 2 || poFilterSettings.ShowManualGlucoseEntries;
      }

      private static bool MatchesDayTimeFilter(this cEventDTO poEventDto, cPatientProfile poPatientProfile, cFilterSettings poFilterSettings,
         cDateTimeService poDateTimeService)
      {
         // With AllDay set, the time-zone conversion is skipped. Otherwise EventDateTime is read
         // as Unix ticks and reduced to its local tick of day before the profile check.
         return poFilterSettings.AllDay || poFilterSettings.TickOfDayFitsProfileSettings(poDateTimeService
            .TickOfDayInCurrentTimeZoneFor(poEventDto.EventDateTime), poPatientProfile);
      }
   }
}
