/*
 * Serialises the measured and calculated values of bolus, extended bolus, combined bolus, basal
 * rate, basal and temporary basal profile events into flat JSON objects whose values are all
 * strings, and parses them back into typed outputs. Every encoder fills a Dictionary keyed by the
 * constants below and hands it to GetAsJson. Every decoder runs GetJsonEntries to rebuild such a
 * dictionary, then reads keys one by one and keeps a default when a key is absent. Extended and
 * combined bolus events reuse the shared bolus key set and add a duration and an immediate amount
 * on top, and their decoders layer the same helpers in the same order. Decimals pass through
 * cDecimalConverter in both directions, so encoding and decoding must keep using it together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Newtonsoft.Json;

using Valrolin.mylife.Client.Entities.Constants;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Logging;

namespace Valrolin.mylife.Data.TypeConverters
{
    public static class cEventValuesEncoder
    {
        /// <summary>
        /// These key texts are stored inside the JSON and looked up by exact, case-sensitive text
        /// when decoding. Changing one leaves values already stored under the old text unread, and
        /// they decode as zero, false or Unknown.
        /// </summary>
        private static readonly string SUGGESTED_MEAL_BOLUS = "SuggestedMealBolus";
        private static readonly string SUGGESTED_CORRECTION_BOLUS = "SuggestedCorrectionBolus";
        private static readonly string CALCULATED_CARBS = "CalcCarbs";
        private static readonly string CALCULATED_IC_RATIO = "CalcICRatio";
        private static readonly string CALCULATED_BG = "CalcBG";
        private static readonly string CALCULATED_TARGET_BG = "CalcTargetBG";
        private static readonly string CALCULATED_CORRECTION_FACTOR = "CalcCorrectionFactor";
        private static readonly string INSULIN_DURATION = "CalcDurationInsulinActivity";
        private static readonly string IOB = "IOB";
        private static readonly string IOB_HANDLING_MODE = "IOBHandlingMode";
        private static readonly string BG_CORRECTION_IN_UNITS = "BGCorrectionInU";
        private static readonly string IOB_ADJUSTMENT_IN_UNITS = "IOBAdjustmentInU";

        private static readonly string AMOUNT_OF_BOLUS = "AmountOfBolus";
        private static readonly string AMOUNT_OF_BOLUS_IMMEDIATE = "AmountOfBolusImmediate";
        private static readonly string BOLUS_IS_CALCULATED = "BolusIsCalculated";
        private static readonly string BOLUS_TYPE = "BolusType";
        private static readonly string DURATION_IN_MINUTES = "DurationInMinutes";
        private static readonly string CANCELLED = "Cancelled";
        private static readonly string CALCULATED_AMOUNT_OF_BOLUS = "CalculatedAmountOfBolus";

        private static readonly string BASAL_RATE = "BasalRate";
        private static readonly string IS_TEMP_BASAL_RATE = "IsTempBasalRate";

        /// <summary>
        /// These keys differ from the BasalRate pair above. DecodeBasalRateEventValues reads only
        /// BasalRate and IsTempBasalRate.
        /// </summary>
        private static readonly string BASAL = "Basal";
        private static readonly string IS_TEMP_BASAL = "IsTempBasal";

        private static readonly string PERCENTAGE = "Percentage";
        private static readonly string MINUTES = "Minutes";
        private static readonly string VALUEINUPERH = "ValueInUperH";

        /// <summary>
        /// Declared const rather than static readonly because GetIOBHandlingMode uses them as
        /// switch case labels, which need compile-time constants.
        /// </summary>
        private const string SUBTRACT_FROM_MEAL_AND_CORRECTION = "SubtractIobFromMealAndCorrection";
        private const string SUBTRACT_FROM_CORRECTION = "SubtractIobFromCorrectionOnly";

        /// <summary>
        /// Produces a plain bolus object holding only the seventeen shared keys written by
        /// EncodeBolusValues. pdCalculatedValue is stored under CalculatedAmountOfBolus.
        /// </summary>
        public static string EncodeBolusEventValues(decimal pdAmountOfBolus,
            bool pbBolusIsCalculated, decimal pdCalculatedValue, bool pbCancelled,
            eBolusType peBolusType,
            decimal pdSuggestedMealBolus, decimal pdSuggestedCorrectionBolus, decimal pdCalcCarbs, decimal pdCalcICRatio,
            decimal pdCalcBG, decimal pdCalcTargetBG, decimal pdCalcCorrectionFactor, decimal pdCalcDurationInsulinActivity,
            decimal pdIOB, decimal pdIobAdjustmentInU, decimal pdBGCorrectionInU, eIOBHandlingMode peIOBHandlingMode)
        {
            var confVal = new Dictionary<string, string>();
            EncodeBolusValues(confVal, pdAmountOfBolus, pbBolusIsCalculated, pdCalculatedValue, pbCancelled, peBolusType, pdSuggestedMealBolus, pdSuggestedCorrectionBolus, pdCalcCarbs, pdCalcICRatio,
                pdCalcBG, pdCalcTargetBG, pdCalcCorrectionFactor, pdCalcDurationInsulinActivity, pdIOB, pdIobAdjustmentInU, pdBGCorrectionInU, peIOBHandlingMode);

            return GetAsJson(confVal);
        }

        /// <summary>
        /// Writes the same shared keys as a plain bolus plus DurationInMinutes, eighteen entries in
        /// all. DecodeBolusExtendedEventValues reads them back.
        /// </summary>
        public static string EncodeBolusExtendedEventValues(decimal pdAmountOfBolus,
            int piDurationInMinutes,
            bool pbBolusIsCalculated, decimal pdCalculatedAmountOfBolus, bool pbIsCancelled,
            eBolusType peBolusType,
            decimal pdSuggestedMealBolus, decimal pdSuggestedCorrectionBolus, decimal pdCalcCarbs, decimal pdCalcICRatio, decimal pdCalcBG, decimal pdCalcTargetBG, decimal pdCalcCorrectionFactor,
            decimal pdCalcDurationInsulinActivity, decimal pdIOB, decimal pdIobAdjustmentInU, decimal pdBGCorrectionInU, eIOBHandlingMode peIOBHandlingMode)
        {
            var confVal = new Dictionary<string, string>();
            EncodeBolusValues(confVal, pdAmountOfBolus, pbBolusIsCalculated, pdCalculatedAmountOfBolus, pbIsCancelled, peBolusType, pdSuggestedMealBolus, pdSuggestedCorrectionBolus, pdCalcCarbs, pdCalcICRatio,
                pdCalcBG, pdCalcTargetBG, pdCalcCorrectionFactor, pdCalcDurationInsulinActivity, pdIOB, pdIobAdjustmentInU, pdBGCorrectionInU, peIOBHandlingMode);
            EncodeBolusExtendedValues(confVal, piDurationInMinutes);

            return GetAsJson(confVal);
        }

        /// <summary>
        /// Writes the shared keys, then the duration, then AmountOfBolusImmediate, nineteen entries
        /// in all. Each key is added once, so Dictionary.Add does not collide here. Adding any of
        /// these keys a second time would throw ArgumentException.
        /// </summary>
        public static string EncodeBolusCombinedEventValues(decimal pdAmountOfBolus,
            decimal pdAmountOfBolusImmediate,
            int piDurationInMinutes,
            bool pbBolusIsCalculated, decimal pdCalculatedAmountofBolus, bool pbIsCancelled,
            eBolusType peBolusType,
            decimal pdSuggestedMealBolus, decimal pdSuggestedCorrectionBolus, decimal pdCalcCarbs, decimal pdCalcICRatio, decimal pdCalcBG, decimal pdCalcTargetBG, decimal pdCalcCorrectionFactor,
            decimal pdCalcDurationInsulinActivity, decimal pdIOB, decimal pdIobAdjustmentInU, decimal pdBGCorrectionInU, eIOBHandlingMode peIOBHandlingMode)
        {
            var confVal = new Dictionary<string, string>();
            EncodeBolusValues(confVal, pdAmountOfBolus, pbBolusIsCalculated, pdCalculatedAmountofBolus, pbIsCancelled, peBolusType, pdSuggestedMealBolus, pdSuggestedCorrectionBolus, pdCalcCarbs, pdCalcICRatio,
                pdCalcBG, pdCalcTargetBG, pdCalcCorrectionFactor, pdCalcDurationInsulinActivity, pdIOB, pdIobAdjustmentInU, pdBGCorrectionInU, peIOBHandlingMode);
            EncodeBolusExtendedValues(confVal, piDurationInMinutes);
            confVal.Add(AMOUNT_OF_BOLUS_IMMEDIATE, cDecimalConverter.ToString(pdAmountOfBolusImmediate));

            return GetAsJson(confVal);
        }

        /// <summary>
        /// ptValue goes straight to GetJsonEntries with no blank check and no exception handling. A
        /// null string raises ArgumentNullException from StringReader, and malformed JSON raises
        /// the Json.NET reader's exception to the caller.
        /// </summary>
        public static void DecodeBolusEventValues(string ptValue,
            out decimal pdAmountOfBolus, out bool pbIsCalculated, out decimal pdCalculatedAmountOfBolus, out bool pbIsCancelled, out eBolusType peBolusType,
            out decimal pdSuggestedMealBolus, out decimal pdSuggestedCorrectionBolus,
            out decimal pdCalcCarbs, out decimal pdCalcICRatio, out decimal pdCalcBG, out decimal pdCalcTargetBG, out decimal pdCalcCorrectionFactor, out decimal pdCalcDurationInsulinActivity,
            out decimal pdIOB, out decimal pdIOBAdjustment, out decimal pdBGCorrectionInU, out eIOBHandlingMode peIOBHandlingmode)
        {
            GetBolusValues(GetJsonEntries(ptValue), out pdAmountOfBolus, out pbIsCalculated, out pdCalculatedAmountOfBolus, out pbIsCancelled, out peBolusType,
                out pdSuggestedMealBolus, out pdSuggestedCorrectionBolus, out pdCalcCarbs, out pdCalcICRatio,
                out pdCalcBG, out pdCalcTargetBG, out pdCalcCorrectionFactor, out pdCalcDurationInsulinActivity,
                out pdIOB, out pdIOBAdjustment, out pdBGCorrectionInU, out peIOBHandlingmode);
        }

        /// <summary>
        /// JSON written by the plain bolus encoder also decodes here, with a duration of 0 because
        /// its key is absent.
        /// </summary>
        public static void DecodeBolusExtendedEventValues(string ptValue, out decimal pdAmountOfBolus, out int piDurationInMinutes,
            out bool pbIsCalculated, out decimal pdCalculatedAmountOfBolus, out bool pbCancelled, out eBolusType peBolusType,
            out decimal pdSuggestedMealBolus, out decimal pdSuggestedCorrectionBolus,
            out decimal pdCalcCarbs, out decimal pdCalcICRatio, out decimal pdCalcBG, out decimal pdCalcTargetBG, out decimal pdCalcCorrectionFactor, out decimal pdCalcDurationInsulinActivity,
            out decimal pdIOB, out decimal pdIobAdjustmentInU, out decimal pdBGCorrectionInU, out eIOBHandlingMode peIOBHandlingMode)
        {
            // Parsed once and shared by both readers so the text is not read twice.
            var confVal = GetJsonEntries(ptValue);

            GetBolusValues(confVal, out pdAmountOfBolus, out pbIsCalculated, out pdCalculatedAmountOfBolus, out pbCancelled, out peBolusType,
                out pdSuggestedMealBolus, out pdSuggestedCorrectionBolus, out pdCalcCarbs, out pdCalcICRatio,
                out pdCalcBG, out pdCalcTargetBG, out pdCalcCorrectionFactor, out pdCalcDurationInsulinActivity,
                out pdIOB, out pdIobAdjustmentInU, out pdBGCorrectionInU, out peIOBHandlingMode);
            GetBolusExtendedValues(confVal, out piDurationInMinutes);
        }

        public static void DecodeBolusCombinedEventValues(string ptValue,
            out decimal pdAmountOfBolus, out decimal pdAmountOfBolusImmediate,
            out int piDurationInMinutes,
            out bool pbIsCalculated, out decimal pdCalculatedAmountOfBolus, out bool pbCancelled, out eBolusType peBolusType,
            out decimal pdSuggestedMealBolus, out decimal pdSuggestedCorrectionBolus,
            out decimal pdCalcCarbs, out decimal pdCalcICRatio, out decimal pdCalcBG, out decimal pdCalcTargetBG, out decimal pdCalcCorrectionFactor, out decimal pdCalcDurationInsulinActivity,
            out decimal pdIOB, out decimal pdIobAdjustmentInU, out decimal pdBGCorrectionInU, out eIOBHandlingMode peIOBHandlingMode)
        {
            // Assigned first so the out value is defined when the key is absent. It stays 0 for
            // JSON written by the plain or extended encoders.
            pdAmountOfBolusImmediate = 0;
            var confVal = GetJsonEntries(ptValue);

            GetBolusValues(confVal, out pdAmountOfBolus, out pbIsCalculated, out pdCalculatedAmountOfBolus, out pbCancelled, out peBolusType,
                out pdSuggestedMealBolus, out pdSuggestedCorrectionBolus, out pdCalcCarbs, out pdCalcICRatio,
                out pdCalcBG, out pdCalcTargetBG, out pdCalcCorrectionFactor, out pdCalcDurationInsulinActivity,
                out pdIOB, out pdIobAdjustmentInU, out pdBGCorrectionInU, out peIOBHandlingMode);
            GetBolusExtendedValues(confVal, out piDurationInMinutes);
            if (confVal.ContainsKey(AMOUNT_OF_BOLUS_IMMEDIATE))
            {
                pdAmountOfBolusImmediate = cDecimalConverter.ToDecimal(confVal[AMOUNT_OF_BOLUS_IMMEDIATE]);
            }
        }

        /// <summary>
        /// The temporary flag is stored as bool.ToString text, "True" or "False".
        /// </summary>
        public static string EncodeBasalRateEventValues(decimal pdBasalRate, bool pbIsTemporary)
        {
            var confVal = new Dictionary<string, string>
            {
                {BASAL_RATE, cDecimalConverter.ToString(pdBasalRate)}
            };
            confVal.Add(IS_TEMP_BASAL_RATE, pbIsTemporary.ToString());

            return GetAsJson(confVal);
        }

        public static string EncodeBasalEventValues(decimal pdBasal, bool pbIsTemporary)
        {
            var confVal = new Dictionary<string, string>
            {
                {BASAL, cDecimalConverter.ToString(pdBasal)}
            };
            confVal.Add(IS_TEMP_BASAL, pbIsTemporary.ToString());

            return GetAsJson(confVal);
        }

        /// <summary>
        /// Returns true only when the rate key is present and the flag key is present and parses as
        /// a boolean. Outputs start at 0 and false. The rate stays set even if the flag then fails,
        /// and any exception is logged and turned into false instead of propagating.
        /// </summary>
        public static bool DecodeBasalRateEventValues(string ptValue, out decimal pdBasalRate, out bool pbIsTemporary)
        {
            pdBasalRate = 0;
            pbIsTemporary = false;

            try
            {
                // Null, empty or whitespace text skips parsing and falls through to false.
                if (!string.IsNullOrWhiteSpace(ptValue))
                {
                    var confVal = GetJsonEntries(ptValue);
                    if (confVal.TryGetValue(BASAL_RATE, out var lType))
                    {
                        pdBasalRate = cDecimalConverter.ToDecimal(lType);
                        // bool.TryParse ignores case, so the stored "True"/"False" text reads
                        // back, and on a parse failure it sets pbIsTemporary to false.
                        return confVal.TryGetValue(IS_TEMP_BASAL_RATE, out lType) && bool.TryParse(lType, out pbIsTemporary);
                    }
                }
            }
            catch (Exception loEx)
            {
                aLogger.LogException(typeof(cEventValuesEncoder), loEx, "");
            }

            // Reached when the input is blank, the rate key is missing, or an exception was
            // caught.
            return false;
        }

        /// <summary>
        /// All three values go in as decimal text; the minutes are a decimal here, unlike the
        /// integer bolus duration.
        /// </summary>
        public static string EncodeBasalBasalProfileTempEventValues(decimal pdPercent, decimal pdMinutes, decimal pdValueInUh)
        {
            var confVal = new Dictionary<string, string>
            {
                {PERCENTAGE, cDecimalConverter.ToString(pdPercent)},
                {MINUTES, cDecimalConverter.ToString(pdMinutes)},
                {VALUEINUPERH, cDecimalConverter.ToString(pdValueInUh)}
            };

            return GetAsJson(confVal);
        }

        /// <summary>
        /// Keys are read in the order Percentage, Minutes, ValueInUperH. The first missing key
        /// returns false, leaving values read before it set and later ones at 0. Null, empty or
        /// whitespace input skips the whole block and returns true with all three at 0, whereas the
        /// basal-rate decoder returns false for such input.
        /// </summary>
        public static bool DecodeBasalBasalProfileTempEventValues(string ptValue, out decimal pdPercent, out decimal pdMinutes, out decimal pdValueInUh)
        {
            pdPercent = 0;
            pdMinutes = 0;
            pdValueInUh = 0;

            try
            {
                if (!string.IsNullOrWhiteSpace(ptValue))
                {
                    var confVal = GetJsonEntries(ptValue);

                    if (confVal.TryGetValue(PERCENTAGE, out var lType))
                    {
                        pdPercent = cDecimalConverter.ToDecimal(lType);
                    }
                    else
                    {
                        return false;
                    }

                    if (confVal.TryGetValue(MINUTES, out lType))
                    {
                        pdMinutes = cDecimalConverter.ToDecimal(lType);
                    }
                    else
                    {
                        return false;
                    }

                    if (confVal.TryGetValue(VALUEINUPERH, out lType))
                    {
                        pdValueInUh = cDecimalConverter.ToDecimal(lType);
                    }
                    else
                    {
                        return false;
                    }

                }
            }
            catch (Exception loEx)
            {
                // Parsing or conversion errors are logged against this type and reported as false.
                aLogger.LogException(typeof(cEventValuesEncoder), loEx, "");
                return false;
            }

            return true;
        }


        /// <summary>
        /// The duration is written with int.ToString and read back by Convert.ToInt32, and both use
        /// the current culture.
        /// </summary>
        private static void EncodeBolusExtendedValues(Dictionary<string, string> lhValues, int piDurationInMinutes)
        {
            lhValues.Add(DURATION_IN_MINUTES, piDurationInMinutes.ToString());
        }

        /// <summary>
        /// Adds the seventeen shared bolus keys to the caller's dictionary, which must not already
        /// hold any of them because Dictionary.Add throws on a duplicate. Booleans go in as
        /// bool.ToString text, the bolus type as text from GetBolusTypeAsText, and the IOB mode
        /// through GetIOBHandlingModeAsText. Decoding looks keys up by name, so the order of these
        /// calls does not matter to it.
        /// </summary>
        private static void EncodeBolusValues(Dictionary<string, string> lhValues, decimal pdAmountOfBolus,
            bool pbBolusIsCalculated, decimal pdCalculatedAmountOfBolus,
            bool pbCancelled,
            eBolusType peBolusType,
            decimal pdSuggestedMealBolus, decimal pdSuggestedCorrectionBolus,
            decimal pdCalcCarbs, decimal pdCalcICRatio, decimal pdCalcBG, decimal pdCalcTargetBG, decimal pdCalcCorrectionFactor,
            decimal pdCalcDurationInsulinActivity, decimal pdIOB,
            decimal pdIobAdjustmentInU, decimal pdBGCorrectionInU,
            eIOBHandlingMode peIobHandlingMode)
        {
            lhValues.Add(IOB, cDecimalConverter.ToString(pdIOB));
            lhValues.Add(INSULIN_DURATION, cDecimalConverter.ToString(pdCalcDurationInsulinActivity));
            lhValues.Add(CALCULATED_CORRECTION_FACTOR, cDecimalConverter.ToString(pdCalcCorrectionFactor));
            lhValues.Add(CALCULATED_TARGET_BG, cDecimalConverter.ToString(pdCalcTargetBG));
            lhValues.Add(CALCULATED_BG, cDecimalConverter.ToString(pdCalcBG));
            lhValues.Add(CALCULATED_IC_RATIO, cDecimalConverter.ToString(pdCalcICRatio));
            lhValues.Add(SUGGESTED_CORRECTION_BOLUS, cDecimalConverter.ToString(pdSuggestedCorrectionBolus));
            lhValues.Add(SUGGESTED_MEAL_BOLUS, cDecimalConverter.ToString(pdSuggestedMealBolus));
            lhValues.Add(CALCULATED_CARBS, cDecimalConverter.ToString(pdCalcCarbs));
            lhValues.Add(AMOUNT_OF_BOLUS, cDecimalConverter.ToString(pdAmountOfBolus));
            lhValues.Add(BOLUS_IS_CALCULATED, pbBolusIsCalculated.ToString());
            lhValues.Add(CALCULATED_AMOUNT_OF_BOLUS, cDecimalConverter.ToString(pdCalculatedAmountOfBolus));
            // A value outside the five named bolus types makes GetBolusTypeAsText throw
            // ArgumentOutOfRangeException, so encoding fails before any JSON is produced.
            lhValues.Add(BOLUS_TYPE, GetBolusTypeAsText(peBolusType));
            lhValues.Add(CANCELLED, pbCancelled.ToString());
            lhValues.Add(IOB_ADJUSTMENT_IN_UNITS, cDecimalConverter.ToString(pdIobAdjustmentInU));
            lhValues.Add(BG_CORRECTION_IN_UNITS, cDecimalConverter.ToString(pdBGCorrectionInU));
            lhValues.Add(IOB_HANDLING_MODE, GetIOBHandlingModeAsText(peIobHandlingMode));
        }

        /// <summary>
        /// Writes one indented JSON object with each entry as a string-valued property; for
        /// example, the entry Cancelled→"False" becomes "Cancelled": "False". Because every value
        /// is written as a JSON string, GetJsonEntries only needs to keep string tokens.
        /// </summary>
        private static string GetAsJson(Dictionary<string, string> phValues)
        {
            var sb = new StringBuilder();
            // sb is read only after the writer is disposed; disposing the StringWriter leaves the
            // StringBuilder's contents intact.
            using (JsonWriter jsonWriter = new JsonTextWriter(new StringWriter(sb)))
            {
                jsonWriter.Formatting = Formatting.Indented;
                jsonWriter.WriteStartObject();

                foreach (var loItem in phValues)
                {
                    jsonWriter.WritePropertyName(loItem.Key);
                    jsonWriter.WriteValue(loItem.Value);
                }

                jsonWriter.WriteEndObject();
            }

            return sb.ToString();
        }

        /// <summary>
        /// A missing DurationInMinutes gives 0, and a present but non-numeric value throws
        /// FormatException from Convert.ToInt32.
        /// </summary>
        private static void GetBolusExtendedValues(Dictionary<string, string> lhEntries, out int piDurationInMinutes)
        {
            piDurationInMinutes = 0;
            if (lhEntries.ContainsKey(DURATION_IN_MINUTES))
            {
                piDurationInMinutes = Convert.ToInt32(lhEntries[DURATION_IN_MINUTES]);
            }
        }

        /// <summary>
        /// Compares the stored text with each member's text from GetBolusTypeAsText, so both
        /// directions share one set of strings. Text that matches none, including different
        /// capitalisation, gives Unknown.
        /// </summary>
        private static eBolusType GetBolusType(string ltEnumValue)
        {
            if (GetBolusTypeAsText(eBolusType.Correction) == ltEnumValue)
            {
                return eBolusType.Correction;
            }

            if (GetBolusTypeAsText(eBolusType.MealWithCorrection) == ltEnumValue)
            {
                return eBolusType.MealWithCorrection;
            }

            if (GetBolusTypeAsText(eBolusType.Meal) == ltEnumValue)
            {
                return eBolusType.Meal;
            }

            if (GetBolusTypeAsText(eBolusType.Normal) == ltEnumValue)
            {
                return eBolusType.Normal;
            }

            if (GetBolusTypeAsText(eBolusType.Unknown) == ltEnumValue)
            {
                return eBolusType.Unknown;
            }

            return eBolusType.Unknown;
        }

        /// <summary>
        /// These strings are what gets persisted. Renaming an enum member leaves stored data
        /// readable, but editing a string here does not. Any other value, such as an int cast to
        /// eBolusType, throws.
        /// </summary>
        private static string GetBolusTypeAsText(eBolusType peValue)
        {
            switch (peValue)
            {
                case eBolusType.Unknown:
                    {
                        return "Unknown";
                    }
                case eBolusType.Meal:
                    {
                        return "Meal";
                    }
                case eBolusType.Correction:
                    {
                        return "Correction";
                    }
                case eBolusType.MealWithCorrection:
                    {
                        return "MealWithCorrection";
                    }
                case eBolusType.Normal:
                    {
                        return "Normal";
                    }
                default:
                    {
                        throw new ArgumentOutOfRangeException("peValue", peValue, null);
                    }
            }
        }


        /// <summary>
        /// Unknown and SubtractFromCorrectionAndMeal both store the same text, so Unknown
        /// reads back as SubtractFromCorrectionAndMeal.
        /// </summary>
        private static string GetIOBHandlingModeAsText(eIOBHandlingMode peValue)
        {
            switch (peValue)
            {
                case eIOBHandlingMode.Unknown:
                case eIOBHandlingMode.SubtractFromCorrectionAndMeal:
                    {
                        return SUBTRACT_FROM_MEAL_AND_CORRECTION;
                    }

                case eIOBHandlingMode.SubtractFromCorrectionOnly:
                    {
                        return SUBTRACT_FROM_CORRECTION;
                    }

                // Any value outside the named members is also stored with the meal-and-correction
                // text.
                default:
                    {
                        return SUBTRACT_FROM_MEAL_AND_CORRECTION;
                    }
            }
        }

        /// <summary>
        /// Empty text, null and the meal-and-correction text all decode to
        /// SubtractFromCorrectionAndMeal. Only an unrecognised string gives Unknown.
        /// </summary>
        private static eIOBHandlingMode GetIOBHandlingMode(string ptSerializedValue)
        {
            switch (ptSerializedValue)
            {
                case SUBTRACT_FROM_CORRECTION:
                    {
                        return eIOBHandlingMode.SubtractFromCorrectionOnly;
                    }

                case "":
                case SUBTRACT_FROM_MEAL_AND_CORRECTION:
                case null:
                    {
                        return eIOBHandlingMode.SubtractFromCorrectionAndMeal;
                    }

                default:
                    {
                        return eIOBHandlingMode.Unknown;
                    }
            }
        }

        /// <summary>
        /// Sets every out value to 0, false or Unknown first, then overwrites each one whose key is
        /// present. JSON written before a key existed therefore still decodes, with the default for
        /// that key. A present key holding text that is not a valid decimal or boolean throws from
        /// the converter, and the exception reaches the caller.
        /// </summary>
        private static void GetBolusValues(Dictionary<string, string> lhEntries, out decimal pdAmountOfBolus,
            out bool pbIsCalculated, out decimal pdCalculatedAmountOfBolus, out bool pbCancelled, out eBolusType peBolusType,
            out decimal pdSuggestedMealBolus, out decimal pdSuggestedCorrectionBolus, out decimal pdCalcCarbs, out decimal pdCalcICRatio,
            out decimal pdCalcBG, out decimal pdCalcTargetBG, out decimal pdCalcCorrectionFactor, out decimal pdCalcDurationInsulinActivity,
            out decimal pdIOB, out decimal pdIobAdjustmentInU, out decimal pdBGCorrectionInU, out eIOBHandlingMode peIOBHandlingMode)
        {
            pdSuggestedCorrectionBolus = 0;
            pdSuggestedMealBolus = 0;
            pdCalcCarbs = 0;
            pdAmountOfBolus = 0;
            pbIsCalculated = false;
            pdCalculatedAmountOfBolus = 0;
            pbCancelled = false;
            peBolusType = eBolusType.Unknown;
            pdCalcICRatio = 0;
            pdCalcBG = 0;
            pdCalcTargetBG = 0;
            pdCalcCorrectionFactor = 0;
            pdCalcDurationInsulinActivity = 0;
            pdIOB = 0;
            pdIobAdjustmentInU = 0;
            pdBGCorrectionInU = 0;

            // A missing key leaves Unknown here, whereas the same key holding empty text decodes
            // as SubtractFromCorrectionAndMeal.
            peIOBHandlingMode = eIOBHandlingMode.Unknown;
            if (lhEntries.ContainsKey(IOB_HANDLING_MODE))
            {
                peIOBHandlingMode = GetIOBHandlingMode(lhEntries[IOB_HANDLING_MODE]);
            }

            if (lhEntries.ContainsKey(BG_CORRECTION_IN_UNITS))
            {
                pdBGCorrectionInU = cDecimalConverter.ToDecimal(lhEntries[BG_CORRECTION_IN_UNITS]);
            }

            if (lhEntries.ContainsKey(IOB_ADJUSTMENT_IN_UNITS))
            {
                pdIobAdjustmentInU = cDecimalConverter.ToDecimal(lhEntries[IOB_ADJUSTMENT_IN_UNITS]);
            }

            if (lhEntries.ContainsKey(AMOUNT_OF_BOLUS))
            {
                pdAmountOfBolus = cDecimalConverter.ToDecimal(lhEntries[AMOUNT_OF_BOLUS]);
            }

            if (lhEntries.ContainsKey(BOLUS_IS_CALCULATED))
            {
                // Convert.ToBoolean accepts "True" or "False" in any case and throws
                // FormatException on other text.
                pbIsCalculated = Convert.ToBoolean(lhEntries[BOLUS_IS_CALCULATED]);
            }

            if (lhEntries.ContainsKey(BOLUS_TYPE))
            {
                peBolusType = GetBolusType(lhEntries[BOLUS_TYPE]);
            }

            if (lhEntries.ContainsKey(CALCULATED_AMOUNT_OF_BOLUS))
            {
                pdCalculatedAmountOfBolus = cDecimalConverter.ToDecimal(lhEntries[CALCULATED_AMOUNT_OF_BOLUS]);
            }

            if (lhEntries.ContainsKey(CANCELLED))
            {
                pbCancelled = Convert.ToBoolean(lhEntries[CANCELLED]);
            }

            if (lhEntries.ContainsKey(CALCULATED_CARBS))
            {
                pdCalcCarbs = cDecimalConverter.ToDecimal(lhEntries[CALCULATED_CARBS]);
            }

            if (lhEntries.ContainsKey(SUGGESTED_CORRECTION_BOLUS))
            {
                pdSuggestedCorrectionBolus = cDecimalConverter.ToDecimal(lhEntries[SUGGESTED_CORRECTION_BOLUS]);
            }

            if (lhEntries.ContainsKey(SUGGESTED_MEAL_BOLUS))
            {
                pdSuggestedMealBolus = cDecimalConverter.ToDecimal(lhEntries[SUGGESTED_MEAL_BOLUS]);
            }

            if (lhEntries.ContainsKey(CALCULATED_IC_RATIO))
            {
                pdCalcICRatio = cDecimalConverter.ToDecimal(lhEntries[CALCULATED_IC_RATIO]);
            }

            if (lhEntries.ContainsKey(CALCULATED_BG))
            {
                pdCalcBG = cDecimalConverter.ToDecimal(lhEntries[CALCULATED_BG]);
            }

            if (lhEntries.ContainsKey(CALCULATED_TARGET_BG))
            {
                pdCalcTargetBG = cDecimalConverter.ToDecimal(lhEntries[CALCULATED_TARGET_BG]);
            }

            if (lhEntries.ContainsKey(CALCULATED_CORRECTION_FACTOR))
            {
                pdCalcCorrectionFactor = cDecimalConverter.ToDecimal(lhEntries[CALCULATED_CORRECTION_FACTOR]);
            }

            if (lhEntries.ContainsKey(INSULIN_DURATION))
            {
                pdCalcDurationInsulinActivity = cDecimalConverter.ToDecimal(lhEntries[INSULIN_DURATION]);
            }

            if (lhEntries.ContainsKey(IOB))
            {
                pdIOB = cDecimalConverter.ToDecimal(lhEntries[IOB]);
            }
        }

        /// <summary>
        /// Reads every token and keeps each property whose next token is a string, keyed by the
        /// property name; numbers, booleans, nulls and containers are not stored. Nested objects
        /// are not skipped as a unit, so their string properties are flattened into the same
        /// dictionary. A property name seen twice at any depth makes Dictionary.Add throw
        /// ArgumentException. Empty or whitespace text yields an empty dictionary.
        /// </summary>
        private static Dictionary<string, string> GetJsonEntries(string ptValue)
        {
            var lhValues = new Dictionary<string, string>();
            using (JsonReader jsonReader = new JsonTextReader(new StringReader(ptValue)))
            {
                while (jsonReader.Read())
                {
                    if (jsonReader.TokenType != JsonToken.PropertyName || jsonReader.Value == null)
                    {
                        continue;
                    }

                    string ltPropertyName = (string)jsonReader.Value;
                    // This Read consumes the value token. A non-string value is dropped, and
                    // reading goes on from the token after it.
                    if (jsonReader.Read() && jsonReader.TokenType == JsonToken.String)
                    {
                        lhValues.Add(ltPropertyName, (string)jsonReader.Value);
                    }
                }
            }

            return lhValues;
        }
    }
}
