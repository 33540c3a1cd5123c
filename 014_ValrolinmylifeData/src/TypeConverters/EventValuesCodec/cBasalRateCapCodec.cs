using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using Valrolin.mylife.Core.Logging;

namespace Valrolin.mylife.Data.TypeConverters.EventValuesCodec
{
    /// <summary>
    /// Class to encode and decode a gv_s_basal_rate_cap event.
    /// </summary>  
    public class cBasalRateCapCodec
    {
        #region constants

        /// <summary>
        /// These key names appear in stored JSON, so renaming them stops existing events from
        /// decoding.
        /// </summary>
        private const string NEW_BASAL_RATE_CAP = "NewBasalRateCap";
        private const string OLD_BASAL_RATE_CAP = "OldBasalRateCap";

        #endregion

        #region methods

        /// <summary>
        /// Encodes the event value in JSON format.
        /// </summary>
        /// <param name="pdNewBasalRateCap">The new basal rate cap in U/h.</param>
        /// <param name="pdOldBasalRateCap">The old basal rate cap in U/h.</param>
        /// <returns>The specified value encoded in JSON format.</returns>
        public static string Encode(decimal pdNewBasalRateCap, decimal pdOldBasalRateCap)
        {
            // The new cap is written before the old one, but decoding looks entries up by key, so
            // order does not matter.
            return cEventCodec.GetAsJson(new Dictionary<string, object>
            {
                { NEW_BASAL_RATE_CAP, pdNewBasalRateCap },
                { OLD_BASAL_RATE_CAP, pdOldBasalRateCap }
            });
        }

        /// <summary>
        /// Tries to decode an event value in format JSON.
        /// </summary>
        /// <param name="ptValue">The value which should be decoded</param>
        /// <param name="pdNewBasalRateCap">The new basal rate cap in U/h.</param>
        /// <param name="pdOldBasalRateCap">The old basal rate cap in U/h.</param>
        /// <returns><c>true</c> if the specified string is in correct JSON format. Otherwise <c>false</c>.</returns>
        public static bool TryDecode(string ptValue, out decimal pdNewBasalRateCap,
                                     out decimal pdOldBasalRateCap)
        {
            // Whitespace, malformed JSON or a missing key all lead to the fallback below.
            if (cEventCodec.TryGetJsonEntries(ptValue, out Dictionary<string, object> oEntries))
            {
                // Short-circuit &&: if the new cap is missing, the old cap is never read.
                if (cEventCodec.TryGetDecimal(oEntries, NEW_BASAL_RATE_CAP, out pdNewBasalRateCap) &&
                    cEventCodec.TryGetDecimal(oEntries, OLD_BASAL_RATE_CAP, out pdOldBasalRateCap))
                {
                    return true;
                }
            }

            // Both outputs are reset to zero, so a half-filled result is never returned with
            // false.
            pdNewBasalRateCap = default(decimal);
            pdOldBasalRateCap = default(decimal);
            return false;
        }

        #endregion
    }
}
