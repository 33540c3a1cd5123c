using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using NodaTime;
using Valrolin.mylife.Core.Logging;

namespace Valrolin.mylife.Data.TypeConverters.EventValuesCodec
{
    /// <summary>
    /// Encodes and decodes a local time changed event to and from JSON.
    /// </summary>
    public static class cTimeChangedEventCodec
    {
        #region constants

        /// <summary>
        /// These key names appear in stored JSON; renaming them breaks existing time-changed
        /// events.
        /// </summary>
        private static readonly string HOUR = "Hour";
        private static readonly string MINUTE = "Minute";
        private static readonly string SECOND = "Second";

        #endregion

        #region methods

        /// <summary>
        /// Encodes the event value in JSON format.
        /// </summary>
        /// <param name="poLocalTime">A local time.</param>
        /// <returns>The specified value encoded in JSON format.</returns>
        public static string Encode(LocalTime poLocalTime)
        {
            // Sub-second precision is dropped; only hours, minutes and seconds are stored.
            return cEventCodec.GetAsJson(new Dictionary<string, object>
            {
                { HOUR, poLocalTime.Hour },
                { MINUTE, poLocalTime.Minute },
                { SECOND, poLocalTime.Second }
            });
        }

        /// <summary>
        /// Tries to decode an event value in format JSON.
        /// </summary>
        /// <param name="ptValue">The value which should be decoded</param>
        /// <param name="poLocalTime">A local time.</param>
        /// <returns><c>true</c> if the specified string is in correct JSON format. Otherwise <c>false</c>.</returns>
        public static bool TryDecode(string ptValue, out LocalTime poLocalTime)
        {
            if (cEventCodec.TryGetJsonEntries(ptValue, out Dictionary<string, object> oEntries))
            {
                if (cEventCodec.TryGetInteger(oEntries, HOUR, out int iHour) &&
                    cEventCodec.TryGetInteger(oEntries, MINUTE, out int iMinute) &&
                    cEventCodec.TryGetInteger(oEntries, SECOND, out int iSecond))
                {
                    // Values outside the valid ranges, such as an hour of 25, make the NodaTime
                    // constructor throw; this is not caught here.
                    poLocalTime = new LocalTime(iHour, iMinute, iSecond);
                    return true;
                }
            }

            // The default LocalTime is midnight, so on false the output looks like 00:00:00.
            poLocalTime = default(LocalTime);
            return false;
        }

        #endregion
    }
}
