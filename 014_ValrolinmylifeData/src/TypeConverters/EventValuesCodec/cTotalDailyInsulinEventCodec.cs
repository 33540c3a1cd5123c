using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using Valrolin.mylife.Core.Logging;

namespace Valrolin.mylife.Data.TypeConverters.EventValuesCodec
{
    /// <summary>
    /// Encodes and decodes total daily insulin event to and from JSON.
    /// </summary>
    public static class cTotalDailyInsulinEventCodec
    {
        #region constants

        /// <summary>
        /// These key names appear in stored JSON; changing them breaks decoding of stored events.
        /// </summary>
        private static readonly string BOLUS = "Bolus";
        private static readonly string BASAL = "Basal";
        private static readonly string TOTAL_ONLY = "IsOnlyTotal";
        private static readonly string TOTAL = "Total";

        #endregion

        #region methods

        /// <summary>
        /// Encodes the event value in JSON format.
        /// </summary>
        /// <param name="pdBolus">The total bolus amount.</param>
        /// <param name="pdBasal">The total basal amount.</param>
        /// <returns>The specified value encoded in JSON format.</returns>
        public static string Encode(decimal pdBolus, decimal pdBasal)
        {
            // The total is derived from the parts, for example 12.5 bolus plus 20.25 basal gives
            // 32.75, and the total-only flag is false.
            return Encode(pdBolus, pdBasal, pdBolus + pdBasal, false);
        }

        /// <summary>
        /// Encodes the event value in JSON format.
        /// </summary>
        /// <param name="pdTotal">The total insulin amount.</param>
        /// <returns>The specified value encoded in JSON format.</returns>
        public static string Encode(decimal pdTotal)
        {
            // When only a total is known, bolus and basal are written as zero and the flag is set,
            // so readers must check the flag before trusting the parts.
            return Encode(decimal.Zero, decimal.Zero, pdTotal, true);
        }

        /// <summary>
        /// Encodes the event value in JSON format.
        /// </summary>
        /// <param name="pdBolus">The total bolus amount.</param>
        /// <param name="pdBasal">The total basal amount.</param>
        /// <param name="pdTotal">The total insulin amount.</param>
        /// <param name="pbTotalOnly">Indicates whether only the total has been transferred.</param>
        /// <returns>The specified value encoded in JSON format.</returns>
        public static string Encode(decimal pdBolus, decimal pdBasal, decimal pdTotal, bool pbTotalOnly)
        {
            return cEventCodec.GetAsJson(new Dictionary<string, object>
            {
                { BOLUS, pdBolus },
                { BASAL, pdBasal },
                { TOTAL, pdTotal },
                { TOTAL_ONLY, pbTotalOnly }
            });
        }

        /// <summary>
        /// Tries to decode an event value in format JSON.
        /// </summary>
        /// <param name="ptValue">The value which should be decoded</param>
        /// <param name="pdBolus">The total bolus amount.</param>
        /// <param name="pdBasal">The total basal amount.</param>
        /// <param name="pdTotal">The total insulin amount.</param>
        /// <param name="pbIsTotalOnly">Indicates whether only the total has been transferred.</param>
        /// <returns><c>true</c> if the specified string is in correct JSON format. Otherwise <c>false</c>.</returns>
        public static bool TryDecode(string ptValue, out decimal pdBolus, out decimal pdBasal,
                                     out decimal pdTotal, out bool pbIsTotalOnly)
        {
            if (cEventCodec.TryGetJsonEntries(ptValue, out Dictionary<string, object> oEntries))
            {
                // The non-short-circuit & runs every lookup, so each out value is filled where
                // possible even when the result is false.
                return cEventCodec.TryGetDecimal(oEntries, BOLUS, out pdBolus) &
                       cEventCodec.TryGetDecimal(oEntries, BASAL, out pdBasal) &
                       cEventCodec.TryGetDecimal(oEntries, TOTAL, out pdTotal) &
                       cEventCodec.TryGetBoolean(oEntries, TOTAL_ONLY, out pbIsTotalOnly);
            }

            // Only reached when the JSON itself could not be read.
            pdBolus = default(decimal);
            pdBasal = default(decimal);
            pdTotal = default(decimal);
            pbIsTotalOnly = false;
            return false;
        }

        #endregion
    }
}
