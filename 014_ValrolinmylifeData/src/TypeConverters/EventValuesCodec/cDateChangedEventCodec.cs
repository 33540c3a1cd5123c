using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using NodaTime;
using Valrolin.mylife.Core.Logging;

namespace Valrolin.mylife.Data.TypeConverters.EventValuesCodec
{
    /// <summary>
    /// Encodes and decodes a date changed event to and from JSON.
    /// </summary>
    public static class cDateChangedEventCodec
    {
        #region constants

        /// <summary>
        /// These key names appear in stored JSON; changing them breaks existing date-changed
        /// events.
        /// </summary>
        private static readonly string YEAR = "Year";
        private static readonly string MONTH = "Month";
        private static readonly string DAY = "Day";

        #endregion

        #region methods

        /// <summary>
        /// Encodes the event value in JSON format.
        /// </summary>
        /// <param name="poLocalDate">A local date.</param>
        /// <returns>The specified value encoded in JSON format.</returns>
        public static string Encode(LocalDate poLocalDate)
        {
            // Writes the calendar fields only, so the calendar system of the date is not stored.
            return cEventCodec.GetAsJson(new Dictionary<string, object>
            {
                { YEAR, poLocalDate.Year },
                { MONTH, poLocalDate.Month },
                { DAY, poLocalDate.Day }
            });
        }

        /// <summary>
        /// Tries to decode an event value in format JSON.
        /// </summary>
        /// <param name="ptValue">The value which should be decoded</param>
        /// <param name="poLocalDate">A local date.</param>
        /// <returns><c>true</c> if the specified string is in correct JSON format. Otherwise <c>false</c>.</returns>
        public static bool TryDecode(string ptValue, out LocalDate poLocalDate)
        {
            if (cEventCodec.TryGetJsonEntries(ptValue, out Dictionary<string, object> oEntries))
            {
                if (cEventCodec.TryGetInteger(oEntries, YEAR, out int iYear) &&
                    cEventCodec.TryGetInteger(oEntries, MONTH, out int iMonth) &&
                    cEventCodec.TryGetInteger(oEntries, DAY, out int iDay))
                {
                    // An invalid date, such as February 30th, makes the constructor throw; this is
                    // not caught here.
                    poLocalDate = new LocalDate(iYear, iMonth, iDay);
                    return true;
                }
            }

            // The default LocalDate is returned when false, so check the return value and do not
            // test the date.
            poLocalDate = default(LocalDate);
            return false;
        }

        #endregion
    }
}
