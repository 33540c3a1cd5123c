using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using Valrolin.mylife.Core.Logging;

namespace Valrolin.mylife.Data.TypeConverters.EventValuesCodec
{
    /// <summary>
    /// Class to encode and decode priming process event to and from JSON.
    /// </summary>  
    public static class cPrimingEventCodec
    {
        #region constants

        /// <summary>
        /// The JSON key names differ from the constant names; the stored keys are the strings.
        /// </summary>
        private static readonly string AMOUNT = "PrimingAmount";
        private static readonly string STATUS = "MotionStatus";

        #endregion

        #region methods

        /// <summary>
        /// Encodes the event value in JSON format.
        /// </summary>
        /// <param name="pdPrimingAmount">The priming process amount in U.</param>
        /// <param name="piMotionStatus">The motion status code.</param>
        /// <returns>The specified value encoded in JSON format.</returns>
        public static string Encode(decimal pdPrimingAmount, int piMotionStatus)
        {
            // The amount is written as a decimal and the status as an integer.
            return cEventCodec.GetAsJson(new Dictionary<string, object>
            {
                { AMOUNT, pdPrimingAmount },
                { STATUS, piMotionStatus }
            });
        }

        /// <summary>
        /// Tries to decode an event value in format JSON.
        /// </summary>
        /// <param name="ptValue">The value which should be decoded</param>
        /// <param name="pdPrimingAmount">The priming process amount in U.</param>
        /// <param name="piMotionStatus">The motion status code.</param>
        /// <returns><c>true</c> if the specified string is in correct JSON format. Otherwise <c>false</c>.</returns>
        public static bool TryDecode(string ptValue, out decimal pdPrimingAmount, out int piMotionStatus)
        {
            if (cEventCodec.TryGetJsonEntries(ptValue, out Dictionary<string, object> oEntries))
            {
                // The single & runs both lookups, so the amount is still filled when only the
                // status fails.
                return cEventCodec.TryGetDecimal(oEntries, AMOUNT, out pdPrimingAmount) &
                       cEventCodec.TryGetInteger(oEntries, STATUS, out piMotionStatus);
            }

            // Reached only when the JSON itself is unreadable.
            pdPrimingAmount = default(decimal);
            piMotionStatus = 0;
            return false;
        }

        #endregion
    }
}
