using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using Valrolin.mylife.Core.Logging;

namespace Valrolin.mylife.Data.TypeConverters.EventValuesCodec
{
    /// <summary>
    /// Encodes and decodes bolus amount cap to and from JSON.
    /// </summary>
    public class cBolusAmountCapCodec
    {
        #region constants

        /// <summary>
        /// These key names appear in stored JSON; renaming them breaks decoding of existing events.
        /// </summary>
        private const string NEW_BOLUS_AMOUNT_CAP = "NewBolusAmountCap";
        private const string OLD_BOLUS_AMOUNT_CAP = "OldBolusAmountCap";

        #endregion

        #region methods

        /// <summary>
        /// Encodes the event value in JSON format.
        /// </summary>
        /// <param name="pdNewBolusAmountCap">The new bolus amount cap in U.</param>
        /// <param name="pdOldBolusAmountCap">The old bolus amount cap in U.</param>
        /// <returns>The specified value encoded in JSON format.</returns>
        public static string Encode(decimal pdNewBolusAmountCap, decimal pdOldBolusAmountCap)
        {
            // Both caps are written as decimals in units; the invariant culture keeps the decimal
            // point independent of locale.
            return cEventCodec.GetAsJson(new Dictionary<string, object>
            {
                { NEW_BOLUS_AMOUNT_CAP, pdNewBolusAmountCap },
                { OLD_BOLUS_AMOUNT_CAP, pdOldBolusAmountCap }
            });
        }

        /// <summary>
        /// Tries to decode an event value in format JSON.
        /// </summary>
        /// <param name="ptValue">The value which should be decoded</param>
        /// <param name="piNewBolusAmountCap">The new bolus amount cap in U.</param>
        /// <param name="piOldBolusAmountCap">The old bolus amount cap in U.</param>
        /// <returns><c>true</c> if the specified string is in correct JSON format. Otherwise <c>false</c>.</returns>
        public static bool TryDecode(string ptValue, out decimal piNewBolusAmountCap,
                                     out decimal piOldBolusAmountCap)
        {
            // Null, whitespace or malformed JSON skips straight to resetting the outputs.
            if (cEventCodec.TryGetJsonEntries(ptValue, out Dictionary<string, object> oEntries))
            {
                // Both keys are required; short-circuit && skips the second lookup if the first
                // fails.
                if (cEventCodec.TryGetDecimal(oEntries, NEW_BOLUS_AMOUNT_CAP, out piNewBolusAmountCap) &&
                    cEventCodec.TryGetDecimal(oEntries, OLD_BOLUS_AMOUNT_CAP, out piOldBolusAmountCap))
                {
                    return true;
                }
            }

            // A partial read is discarded so that false always comes with zero values.
            piNewBolusAmountCap = default(decimal);
            piOldBolusAmountCap = default(decimal);
            return false;
        }

        #endregion
    }
}
