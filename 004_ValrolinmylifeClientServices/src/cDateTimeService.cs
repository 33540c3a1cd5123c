/*
 * Converts between NodaTime instants, local times in the execution context's time zone and BCL
 * DateTime values, and reads the current time from the injected IClock. The local conversions read
 * moExecutionContext.ExecutionContextDateTimeZone on each call. Methods differ in precision: some
 * keep milliseconds, some cut to seconds and some to minutes, so a round trip through two of them
 * can lose detail.
 */
using System;
using NodaTime;

namespace Valrolin.mylife.Client.Services
{
   public class cDateTimeService
   {
      private readonly IExecutionContext moExecutionContext;
      private readonly IClock moClock;

      public cDateTimeService(IExecutionContext poExecutionContext, IClock poClock)
      {
         moExecutionContext = poExecutionContext;
         moClock = poClock;
      }

      public IClock Clock
      {
         get
         {
            return moClock;
         }
      }

      public Instant Now
      {
         get
         {
            return moClock.GetCurrentInstant();
         }
      }

      public Instant NowWithMillisTrimmed
      {
         get
         {
            // Converts to local time, drops everything below the second, then maps back through
            // the lenient zone mapping.
            return TrimMillisAndConvertToInstant(GetAsLocalDateTime(Now));
         }
      }

      public LocalDateTime NowWithTrimmedMillisAsLocalDateTime
      {
         get
         {
            return GetAsLocalDateTime(NowWithMillisTrimmed);
         }
      }

      public LocalDateTime GetAsLocalDateTime(Instant poValue)
      {
         return poValue.InZone(moExecutionContext.ExecutionContextDateTimeZone).LocalDateTime;
      }

      public DateTime GetAsDateTime(Instant poValue)
      {
         return poValue.InZone(moExecutionContext.ExecutionContextDateTimeZone).ToDateTimeUnspecified();
      }

      public Instant TrimMillisAndConvertToInstant(LocalDateTime poValue)
      {
         return ConvertToInstant(poValue.Year, poValue.Month, poValue.Day, poValue.Hour, poValue.Minute, poValue.Second, 0);
      }

      public Instant ConvertToInstant(LocalDateTime poValue)
      {
         // AtLeniently maps local times that fall in a daylight-saving gap or overlap to an
         // instant instead of throwing.
         return moExecutionContext.ExecutionContextDateTimeZone.AtLeniently(poValue).ToInstant();
      }

      public Instant ConvertToInstant(int piYear, int piMonth, int piDay, int piHour, int piMinute, int piSecond = 0, int piMS = 0)
      {
         LocalDateTime loResult = new LocalDateTime(piYear, piMonth, piDay, piHour, piMinute, piSecond, piMS);
         return ConvertToInstant(loResult);
      }

      public Instant AtStartOfTheDay(LocalDate pValue)
      {
         return moExecutionContext.ExecutionContextDateTimeZone.AtStartOfDay(pValue).ToInstant();
      }

      public long TickOfDayInCurrentTimeZoneFor(long pValue)
      {
         var loDateTimeZone = moExecutionContext.ExecutionContextDateTimeZone;
         
         // pValue counts 100 ns ticks since the Unix epoch, and the result counts ticks since
         // local midnight. Example: in a zone one hour ahead of UTC, 23:30 UTC is 00:30 local,
         // giving 18,000,000,000.
         return Instant.FromUnixTimeTicks(pValue).InZone(loDateTimeZone).TickOfDay;
      }

      public int DayOfWeekInCurrentTimeZoneFor(long pValue)
      {
         var loDateTimeZone = moExecutionContext.ExecutionContextDateTimeZone;

         // NodaTime numbers the days Monday 1 to Sunday 7, unlike System.DayOfWeek, where Sunday
         // is 0.
         return (int)Instant.FromUnixTimeTicks(pValue).InZone(loDateTimeZone).DayOfWeek;
      }


      public virtual DateTime GetLocalDateTimeNow()
      {
         return NowWithTrimmedMillisAsLocalDateTime.ToDateTimeUnspecified();
      }

      public DateTime InstantToDateTime(Instant poDateTimeInstant)
      {
         Instant loInstant = poDateTimeInstant;
         LocalDateTime ldtLocalDateTime = GetAsLocalDateTime(loInstant);
         // Seconds and milliseconds are dropped, so 10:15:59.900 local becomes 10:15:00.
         DateTime ldtReturnDateTime = new DateTime(ldtLocalDateTime.Year, ldtLocalDateTime.Month, ldtLocalDateTime.Day, ldtLocalDateTime.Hour, ldtLocalDateTime.Minute, 0);
         return ldtReturnDateTime;
      }

      public DateTime InstantToDateTimeWithMillis(Instant poDateTimeInstant)
      {
         LocalDateTime ldtLocalDateTime = GetAsLocalDateTime(poDateTimeInstant);
         return new DateTime(ldtLocalDateTime.Year, ldtLocalDateTime.Month, ldtLocalDateTime.Day, ldtLocalDateTime.Hour, ldtLocalDateTime.Minute, ldtLocalDateTime.Second, ldtLocalDateTime.Millisecond);
      }

      public Instant DateTimeToInstant(DateTime poDateTime)
      {
         // Seconds are dropped before the zone mapping, so the instant falls at the start of the
         // minute.
         return ConvertToInstant(ToLocalDateTimeNoSeconds(poDateTime));
      }

      public LocalDateTime ToLocalDateTimeNoSeconds(DateTime poDateTime)
      {
         return new LocalDateTime(poDateTime.Year, poDateTime.Month, poDateTime.Day, poDateTime.Hour, poDateTime.Minute);
      }

      public DateTime LocalDateTimeToDateTime(LocalDateTime pdtLocalDateTime)
      {
         // Keeps seconds but drops milliseconds.
         return new DateTime(pdtLocalDateTime.Year, pdtLocalDateTime .Month, pdtLocalDateTime.Day, pdtLocalDateTime.Hour, pdtLocalDateTime.Minute, pdtLocalDateTime.Second);
      }

      public DateTime LocalDateToDateTime(LocalDate pdtLocalDate)
      {
         return new DateTime(pdtLocalDate .Year, pdtLocalDate .Month, pdtLocalDate.Day);
      }

      public LocalDate DateTimeToLocalDate(DateTime value)
      {
         // The DateTime's Kind is ignored, and its fields are read as a local date.
         LocalDateTime ldLocalTime = new LocalDateTime( value.Year, value.Month, value.Day,value.Hour,value.Minute,value.Second);
         return ldLocalTime.Date;
      }

      public bool IsInDateTime(DayTimesHelper poDayTime, TimeSpan poTime)
      {
         LocalTime loBegin = poDayTime.loBegin;
         LocalTime loEnd = poDayTime.loEnd;

         TimeSpan loTimeStart = new TimeSpan(loBegin.Hour, loBegin.Minute, loBegin.Second);
         TimeSpan loTimeEnd = new TimeSpan(loEnd.Hour, loEnd.Minute, loEnd.Second);

         // Both ends are inclusive. Example with 22:00 to 06:00: 23:00 and 05:00 match, but 12:00
         // does not. When begin equals end, only that exact time matches.
         if (loTimeStart <= loTimeEnd)
         {
            // start and stop times are in the same day
            if (loTimeStart <= poTime && loTimeEnd >= poTime)
               return true;
         }
         else
         {
            // start and stop times cross midnight
            if (poTime >= loTimeStart || poTime <= loTimeEnd)
               return true;
         }

         // not within the day times
         return false;
      }

      /// <summary>
      /// Pairs a begin and an end time of day for IsInDateTime. The default value has both at
      /// midnight.
      /// </summary>
      public struct DayTimesHelper
      {
         public DayTimesHelper(LocalTime poBegin, LocalTime poEnd)
         {
            loBegin = poBegin;
            loEnd = poEnd;
         }

         public LocalTime loBegin { get; }
         public LocalTime loEnd { get; }
      }
   }
}
