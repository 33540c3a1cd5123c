/*
 * Converts between BCL DateTime and NodaTime values: the LocalDate pair keeps only the calendar
 * date, and the Instant path reads the wall-clock time in the machine's zone.
 */
using System;
using NodaTime;

namespace Valrolin.mylife.Data.TypeConverters
{
    public class cDateTypeConverter : ITypeConverter
    {
        public DateTime? ToDate(LocalDate? pDate)
        {
            if (pDate == null)
            {
                return null;
            }

            // A LocalDate carries no time of day, so the result is midnight with
            // DateTimeKind.Unspecified.
            return new DateTime(pDate.Value.Year, pDate.Value.Month, pDate.Value.Day);
        }

        public LocalDate? ToLocalDateType(DateTime? pDate)
        {
            if (pDate == null)
            {
                return null;
            }

            // Hours, minutes and seconds of the input are dropped.
            return new LocalDate(pDate.Value.Year, pDate.Value.Month, pDate.Value.Day);
        }

        public static Instant? ToInstantDateType(DateTime? poDate)
        {
            if (poDate == null)
            {
                return null;
            }

            // The BCL provider follows the operating system's local zone, so the same DateTime can
            // give different instants on machines set to different zones.
            var zone = DateTimeZoneProviders.Bcl.GetSystemDefault();
            // LocalDateTime.FromDateTime ignores DateTime.Kind, so even a UTC-kind value is read
            // as local wall-clock time.
            var localDateTime = LocalDateTime.FromDateTime(poDate.Value);
            // InZoneStrictly throws when the local time falls in a daylight-saving gap or overlap.
            var zonedDateTime = localDateTime.InZoneStrictly(zone);
            return zonedDateTime.ToInstant();
        }
    }
}
