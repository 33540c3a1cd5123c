using System;
using System.Collections.Generic;
using System.Linq;
using Valrolin.mylife.Core.AppLanguage;

namespace Valrolin.mylife.Data.TypeConverters.EventValuesCodec
{
    /// <summary>
    /// Class to encode and decode a gv_s_indication event.
    /// </summary>  
    public static class cLocalizedMessageCodec
    {
        #region enums

        /// <summary>
        /// Indication and alarm resource keys to encode as JSON.
        /// </summary>
        public enum eResourceKey
        {
            /// <summary>
            /// Decoding parses these member names from stored text, so renaming a member breaks
            /// stored events; the names are also used as translation resource keys.
            /// </summary>
            IndicationBasalProfileXChanged,
            IndicationBasalProfileChanged,
            IndicationBolusStepChanged,
            IndicationBatteryRemoved,
            AlarmBatteryRemoved,
            AlarmBatteryEmpty,
            AlarmReusableError,
            AlarmNoCartridge,
            AlarmCartridgeEmpty,
            AlarmOcclusion,
            AlarmAutoStop,
            AlarmLipoDischarged,
            AlarmBatteryRejected,
            BolusAmountCapChanged,
            BasalRateCapChanged,
            EventTotalDailyInsulinInformation,
            /// <summary>
            /// Values follow declaration order; inserting a member shifts the numbers after it,
            /// though only the names are stored.
            /// </summary>
            NotSpecified,
            POWERUP, CommaSeparatedValuesKey, SETTING_CHANGED, SYSTEM_RESET, ALARM_WITH_CODE,
            LOW_CARTRIDGE_ALARM, LOW_BATTERY_ALARM, INSULIN_LIMIT_ALARM,
            EventStatusInfoBatteryVoltage, EventStatusInfoBatteryThresholds, EventStatusInfoForce,
            EventStatusInfoLiPoVoltage, EventStatusInfoOpenCircuitVoltage
        }

        #endregion

        #region constants

        private static readonly string RESOURCE_KEY;
        private static readonly string PARAMETER_PREFIX;

        #endregion

        #region constructors

        static cLocalizedMessageCodec()
        {
            RESOURCE_KEY = "KEY";
            PARAMETER_PREFIX = "P";
        }

        #endregion

        #region methods

        /// <summary>
        /// Encodes the event value in JSON format.
        /// </summary>
        /// <param name="peResourceKey">A resource key.</param>
        /// <param name="paFormatParameters">An array of format string parameters.</param>
        /// <returns>The specified value encoded in JSON format.</returns>
        public static string Encode(eResourceKey peResourceKey, params object[] paFormatParameters)
        {
            Dictionary<string, object> oDictionary = new Dictionary<string, object>();
            // The key is stored by name, not by number.
            oDictionary[RESOURCE_KEY] = peResourceKey.ToString();
            for (int iIndex = 0; iIndex < paFormatParameters.Length; iIndex++)
            {
                // Parameters are stored as P0, P1, ... in order; each must be a primitive that the
                // JSON writer accepts.
                oDictionary[PARAMETER_PREFIX + iIndex.ToString()] = paFormatParameters[iIndex];
            }

            return cEventCodec.GetAsJson(oDictionary);
        }

        /// <summary>
        /// Tries to decode an event value in format JSON.
        /// </summary>
        /// <param name="peResourceKey">A resource key.</param>
        /// <param name="paFormatParameters">An array of format string parameters.</param>
        /// <param name="ptValue">The value which should be decoded</param>
        /// <returns><c>true</c> if the specified string is in correct JSON format. Otherwise <c>false</c>.</returns>
        public static bool TryDecode(string ptValue, out eResourceKey peResourceKey,
                                                     out object[] paFormatParameters)
        {
            var oFormatParameters = new List<object>();
            // The key is removed once read, so that leftover entries can be detected afterwards.
            if (cEventCodec.TryGetJsonEntries(ptValue, out Dictionary<string, object> oEntries) &&
                oEntries.TryGetValue(RESOURCE_KEY, out var tValue) &&
                Enum.TryParse(tValue.ToString(), out peResourceKey) &&
                oEntries.Remove(RESOURCE_KEY))
            {
                // Collects P0, P1, ... until the first gap; with P0 and P2 present, only P0 is
                // taken and P2 is left over.
                for (int iIndex = 0;; iIndex++)
                {
                    string tKey = PARAMETER_PREFIX + iIndex.ToString();
                    if (oEntries.TryGetValue(tKey, out tValue) &&
                        oEntries.Remove(tKey))
                    {
                        oFormatParameters.Add(tValue);
                    }
                    else
                    {
                        break;
                    }
                }

                paFormatParameters = oFormatParameters.ToArray();
                // Any leftover entry, such as an unknown key or a parameter after a gap, makes the
                // result false even though the key and parameters are filled.
                return !oEntries.Any();
            }
            else
            {
                // -1 matches no member, marking that no key was read.
                peResourceKey = (eResourceKey)(-1);
                paFormatParameters = oFormatParameters.ToArray();
                return false;
            }
        }

        /// <summary>
        /// Tries to get the localized indication text.
        /// </summary>
        /// <param name="ptJson">The indication code.</param>
        /// <param name="ptLocalizedInformation">The indication text.</param>
        /// <returns><c>true</c> if the specified string is in correct JSON format. Otherwise <c>false</c>.</returns>
        public static bool TryDecodeLocalizedMessage(string ptJson, out string ptLocalizedInformation)
        {
            // A false result, for example from leftover entries, leads to the raw-JSON fallback.
            if (TryDecode(ptJson, out var oResourceKey, out var oFormatParameters))
            {
                string tFormatString = MylifeTranslationDesigner.GetString(oResourceKey.ToString());
                // A null format string means the resource is missing; the raw JSON is shown
                // instead.
                if (tFormatString != null)
                {
                    // string.Format throws FormatException if the text references more parameters
                    // than were stored.
                    ptLocalizedInformation = string.Format(tFormatString, oFormatParameters);
                    return true;
                }
            }

            // On failure the caller gets the raw JSON as the text, never null unless the input was
            // null.
            ptLocalizedInformation = ptJson;
            return false;
        }

        #endregion
    }
}
