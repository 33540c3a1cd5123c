/*
 * Turns one imported meter record into an event value that the rest of the import can store,
 * choosing the conversion by the record's data type. Blood glucose, carbs, basal and bolus values
 * are parsed from the record's text, while exercise and basal profile records pass their raw text
 * through. Bolus parsing relies on the shared prepared data, which holds nutrition times,
 * cancelled boluses, calculated boluses and extended-bolus durations. Those lookups are keyed by
 * the record's local time with seconds dropped, the same time the constructor uses for
 * EventDateTime, so prepared entries must be keyed at minute precision to match.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Valrolin.mylife.Client.DeviceImport.Models;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.Constants;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Core.Logging;
using Valrolin.mylife.Data.TypeConverters;
using Valrolin.mylife.Data.TypeConverters.EventValuesCodec;
using Valrolin.mylife.WebService.Data;

namespace Valrolin.mylife.Client.DeviceImport.OtherDevices
{
    internal class cOtherDeviceImportEntry : cDeviceImportEntry
    {
        readonly cDeviceImportMeterData moImportData;
        private cDateTimeService moDateTimeService;
        private cOtherDevicePrepareData moPreparedData;

        /// <summary>
        /// Loaded once per type and shared by all instances; the first maps old marker codes to new
        /// ones, the second decides which markers count as known.
        /// </summary>
        private static Dictionary<string, string> mhMarkersMaping = cCommonContants.GetMarkersOldNewMaping();
        private static Dictionary<string, string> mhMarkers = cCommonContants.GetMarkersCollection();

        public cOtherDeviceImportEntry(cDeviceImportMeterData poImportData, cDateTimeService poDateTimeService, iFormatting poFormatting, cGenericTypeCollection<cEventType> poEventTypes, cOtherDevicePrepareData poPreparedData)
            : base(poDateTimeService, poFormatting, poEventTypes)
        {
            moDateTimeService = poDateTimeService;
            // Seconds are dropped before converting to an instant, so records within the same
            // minute get equal event times.
            EventDateTime = moDateTimeService.ConvertToInstant(moDateTimeService.ToLocalDateTimeNoSeconds(poImportData.Timestamp));
            moImportData = poImportData;
            moPreparedData = poPreparedData;
        }

        public cDeviceImportMeterData DeviceImportMeterData => moImportData;

        #region implemented abstract members of cDeviceImportEntry

        public override uint IndexOnDevice => 0;

        public override bool IsRunning => false;

        /// <summary>
        /// The getter always returns true and the setter discards any value assigned to it.
        /// </summary>
        public override bool NotForIOB
        {
            get
            {
                return true;
            }
            set
            {
            }
        }

        /// <summary>
        /// Picks the event type id and value for the record's DataType; any data type not listed
        /// here throws ArgumentOutOfRangeException.
        /// </summary>
        public override sDeviceImportDataValue GetEntryDataValue()
        {
            switch ((cDeviceImportMeterData.eSDDataType)moImportData.DataType)
            {
                case cDeviceImportMeterData.eSDDataType.BloodGlucoseinMGDL:
                    string ptNewMarkers = string.Empty;
                    string ptInformationsFromDevice = string.Empty;
                    bool blnHasMarker = false; 
                    // Defaults to 1 and becomes 2 only when the before-meal flag parsed below is
                    // greater than zero.
                    int piBGMeasurementContextId = 1;

                    sBloodGlucose  bg;

                    if (moImportData.IsMylifeData)
                    {
                        var arrValues = moImportData.Value.Split(';'); // Test: 75;0;2,3;1
                        // Only a four-field value is split into its parts; tracing the sample, 75
                        // is read as mg/dL with value type 0, markers "2,3" are sorted into known
                        // and device markers, and flag 1 sets the context to 2. Any other field
                        // count falls back to reading the whole string as one mg/dL number.
                        if (arrValues.Length == 4)
                        {
                            int eSDType = 0;
                            // A field that does not parse leaves 0, so the value type falls back
                            // to whichever eBGValueType member has the value 0.
                            int.TryParse(arrValues[1].ToString(), out eSDType);

                            bg = sBloodGlucose.FromMgDl(cDecimalConverter.ToDecimal(arrValues[0].ToString()), (eBGValueType)eSDType);
                            CheckAndMapingMarkersToNew(arrValues[2], out ptNewMarkers, out ptInformationsFromDevice);

                            var isBeforeMeal = 0;
                            int.TryParse(arrValues[3], out isBeforeMeal);
                            blnHasMarker = isBeforeMeal > 0;
                        }
                        else
                            bg = sBloodGlucose.FromMgDl(cDecimalConverter.ToDecimal(moImportData.Value));
                    }
                    else
                    {
                        bg = sBloodGlucose.FromMgDl(cDecimalConverter.ToDecimal(moImportData.Value));
                    }

                    if (blnHasMarker)
                    {
                        piBGMeasurementContextId = 2;
                    }

                    return sDeviceImportDataValue.FromNonEncoded(piBGMeasurementContextId, bg, ptInformationsFromDevice, ptNewMarkers, blnHasMarker);

                case cDeviceImportMeterData.eSDDataType.CarbsInGrams:
                    int piCarb;
                    // A value that is not a whole number, such as "12.5", fails TryParse and
                    // imports as 0 grams.
                    int.TryParse(moImportData.Value, out piCarb);
                    var haCarb = sNutrition.FromCarb(piCarb);

                   return sDeviceImportDataValue.FromValue(8, haCarb);
             
                case cDeviceImportMeterData.eSDDataType.BasalInsulin:
                    decimal basalInsulinValue1;
                    decimal? basalInsulinValue2;
                    
                    var basalInsulinValue = 0.0m;
                    // For "1.2+0.8*" the star is stripped and the parts are summed to 2.0; if
                    // extraction fails, the basal amount stays 0.
                    if (ExtractEncodedBolusOrBasalValues(moImportData.Value, out basalInsulinValue1, out basalInsulinValue2))
                    { 
                        basalInsulinValue = basalInsulinValue1 + (basalInsulinValue2.HasValue ? basalInsulinValue2.Value : 0);
                    }
                    // The summed basal goes in as the second argument; the first is always 0.
                    var ptEncodedBasalInsulinValues = cTotalDailyInsulinEventCodec.Encode(0.0M, basalInsulinValue);
                    return sDeviceImportDataValue.FromEncodedInformation(3, ptEncodedBasalInsulinValues, null);

                case cDeviceImportMeterData.eSDDataType.BolusInsulin:
                    int typeBolus;
                    // ImportBolus picks the event type id through its out parameter and returns -1
                    // with a null encoding when the text matches no known form.
                    var encode = ImportBolus(moImportData, out typeBolus);
                    return sDeviceImportDataValue.FromEncodedInformation(typeBolus, encode, null);

                case cDeviceImportMeterData.eSDDataType.Exercises:
                    return sDeviceImportDataValue.FromDeviceInformation(9, moImportData.Value);
         
                case cDeviceImportMeterData.eSDDataType.BasalprofileInsulinPump:
                    return sDeviceImportDataValue.FromDeviceInformation(18, moImportData.Value);

                case cDeviceImportMeterData.eSDDataType.BloodPressure:
                case cDeviceImportMeterData.eSDDataType.Remark:
                    // These types produce no value: id -1 and null.
                    return sDeviceImportDataValue.FromValue(-1, null);
                    
                case cDeviceImportMeterData.eSDDataType.EventMarker:
                case cDeviceImportMeterData.eSDDataType.BodyWeight:
                case cDeviceImportMeterData.eSDDataType.FileAttachments:
                  return sDeviceImportDataValue.FromValue(-1, null);

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Splits a comma-separated marker list, skips empty tokens, and renames each old code to
        /// its new one. Each resulting code goes to ptKnownMarkers if the known-marker set holds
        /// it, otherwise to ptInformationsFromDevice. Both outputs are comma-joined and keep input
        /// order and duplicates; an empty input gives two empty strings.
        /// </summary>
        private void CheckAndMapingMarkersToNew(string ptMarkers, out string ptKnownMarkers, out string ptInformationsFromDevice)
        {
            var arr = ptMarkers.Split(',');

            ptKnownMarkers = "";
            ptInformationsFromDevice = "";

            for (int x = 0; x < arr.Length; x++)
            {
                if (arr[x].IsNullOrEmpty()) continue;

                if (mhMarkersMaping.TryGetValue(arr[x], out string ptMarkerNew))
                {
                    arr[x] = ptMarkerNew;
                }

                if (mhMarkers.TryGetValue(arr[x], out string knownMarker))
                {
                    if (ptKnownMarkers.Length > 0)
                        ptKnownMarkers += ",";

                    ptKnownMarkers += arr[x];
                }
                else
                {
                    if (ptInformationsFromDevice.Length > 0)
                        ptInformationsFromDevice += ",";

                    ptInformationsFromDevice += arr[x];
                }
            }
        }

        private string ImportBolus(cDeviceImportMeterData poImportData, out int piManufacturerEventTypeId)
        {
            var bolusValue = poImportData.Value;
            // Commas become dots so that "2,5" and "2.5" both match the patterns and parse with
            // the dot-based format below.
            bolusValue = bolusValue.Replace(",", ".");

            // Same seconds-free local time as EventDateTime, used as the key for every
            // prepared-data lookup in this method.
            var timestamp = moDateTimeService.ToLocalDateTimeNoSeconds(poImportData.Timestamp);

            const string cNumber = @"[+\-]?\d+(?:\.\d+)?";

            // The three patterns are anchored at both ends and tried in order: a plain number, a
            // number followed by ">", then two numbers joined by "+". Because of the anchors, a
            // given string can match only one of them.
            const string cRegexBolus = "^(?<bolus>" + cNumber + ")$";
            const string cRegexBolusExtended = "^(?<bolus>" + cNumber + ")>$";
            const string cRegexBolusRom = "^(?<corrBolus>" + cNumber + ")\\+(?<mealBolus>" + cNumber + ")$";

            var oNFIDecimal = new NumberFormatInfo { NumberDecimalSeparator = "." };

            var oRegexBolus = new Regex(cRegexBolus);
            var oBolusMatch = oRegexBolus.Match(bolusValue);
            if (oBolusMatch.Success)
            {
                piManufacturerEventTypeId = cManufacturerEventTypes.MealBolusId;
                decimal bolusAmount = decimal.Parse(oBolusMatch.Groups["bolus"].Value, oNFIDecimal);
                // The bolus counts as a meal bolus when a nutrition entry shares its minute,
                // otherwise as a correction; getCalculatedValues below may still replace this
                // type.
                var type = moPreparedData.NutritionTimestamps.Contains(timestamp) ? eBolusType.Meal : eBolusType.Correction;
                var isCancelled = moPreparedData.CancelledBoluses.Contains(timestamp);
                decimal amount = 0.0m;
                var withcalculatedBolus = false;
                // The embedded calculator fields are never filled here and are always encoded as
                // zero, with the IOB mode Unknown.
                decimal embMaxBolus = 0.0m, embCarb = 0.0m, embCarbRatio = 0.0m, embBloodGLucose = 0.0m, embTargetGlucose = 0.0m, embInsulinSensitivity = 0.0m, embSuggBolus = 0.0m, embCorrBolus = 0.0m, embMealBolus = 0.0m, embPBR = 0.0m;
                var embIOBMode = eIOBHandlingMode.Unknown;
                withcalculatedBolus = getCalculatedValues(ref timestamp, ref type, out amount);

                return cEventValuesEncoder.EncodeBolusEventValues(bolusAmount, withcalculatedBolus, amount, isCancelled, type,
                    embMaxBolus, embCarb, embCarbRatio, embBloodGLucose, embTargetGlucose, embInsulinSensitivity, embSuggBolus,
                    embCorrBolus, embMealBolus, embPBR, 0.0m, embIOBMode);
            }

            var oRegexBolusExtended = new Regex(cRegexBolusExtended);
            var oBolusExtendedMatch = oRegexBolusExtended.Match(bolusValue);
            // Matches values such as "3.5>", which become an extended bolus whose duration comes
            // from the prepared duration remarks.
            if (oBolusExtendedMatch.Success)
            {
                piManufacturerEventTypeId = cManufacturerEventTypes.BolusExtended;
                decimal bolusAmount = decimal.Parse(oBolusExtendedMatch.Groups["bolus"].Value, oNFIDecimal);
                var embType = eBolusType.Correction;
                decimal embAmount = 0.0m;
                decimal embMaxBolus = 0.0m, embCarb = 0.0m, embCarbRatio = 0.0m, embBloodGLucose = 0.0m, embTargetGlucose = 0.0m, embInsulinSensitivity = 0.0m, embSuggBolus = 0.0m, embCorrBolus = 0.0m, embMealBolus = 0.0m, embPBR = 0.0m;
                var embIOBMode = eIOBHandlingMode.Unknown;
                bool embWithCalc;
                embWithCalc = getCalculatedValues(ref timestamp, ref embType, out embAmount);

                int embDuration;
                // A missing duration is only logged; encoding still goes ahead with whatever the
                // failed lookup left in embDuration.
                if (!moPreparedData.DurationRemarks.TryGetValue(timestamp, out embDuration))
                {
                    var errorMessage = "No duration found for extended bolus while import: Timetamp = " + poImportData.Timestamp.ToString() + " / DataType = " + poImportData.DataType.ToString() + " / Value = " + poImportData.Value;
                    aLogger.LogError(this, errorMessage);
                }

                // Extended boluses are always encoded as not cancelled; no lookup is done for
                // them.
                bool embCancelled = false;
                return cEventValuesEncoder.EncodeBolusExtendedEventValues(bolusAmount, embDuration, embWithCalc, embAmount, embCancelled, embType,
                    embMaxBolus, embCarb, embCarbRatio, embBloodGLucose, embTargetGlucose, embInsulinSensitivity, embSuggBolus,
                    embCorrBolus, embMealBolus, embPBR, 0.0m, embIOBMode);
            }

            var oRegexBolusROMS = new Regex(cRegexBolusRom);
            var oBolusROMSMatch = oRegexBolusROMS.Match(bolusValue);
            if (oBolusROMSMatch.Success)
            {
                piManufacturerEventTypeId = cManufacturerEventTypes.MealBolusId;

                // corrections_amount + meal_amount
                decimal bolusAmount = decimal.Parse(oBolusROMSMatch.Groups["corrBolus"].Value, oNFIDecimal) + decimal.Parse(oBolusROMSMatch.Groups["mealBolus"].Value, oNFIDecimal);
                // Starts as MealWithCorrection, but a matching calculated bolus replaces this
                // type.
                var type = eBolusType.MealWithCorrection;
                decimal calculatedBolus = 0.0m, embMaxBolus = 0.0m, embCarb = 0.0m, embCarbRatio = 0.0m, embBloodGLucose = 0.0m, embTargetGlucose = 0.0m, embInsulinSensitivity = 0.0m, embSuggBolus = 0.0m, embCorrBolus = 0.0m, embMealBolus = 0.0m, embPBR = 0.0m;
                var embIOBMode = eIOBHandlingMode.Unknown;

                var isCancelled = moPreparedData.CancelledBoluses.Contains(timestamp);
                bool embWithCalc;
                embWithCalc = getCalculatedValues(ref timestamp, ref type, out calculatedBolus);

                return cEventValuesEncoder.EncodeBolusEventValues(bolusAmount, embWithCalc, calculatedBolus, isCancelled, type,
                    embMaxBolus, embCarb, embCarbRatio, embBloodGLucose, embTargetGlucose, embInsulinSensitivity, embSuggBolus,
                    embCorrBolus, embMealBolus, embPBR, 0.0m, embIOBMode);
            }

            // The text matched none of the three forms, so no encoding is produced.
            aLogger.LogError(this, "bolus type could not be determined: " + bolusValue);
            piManufacturerEventTypeId = -1;
            return null;
        }

        /// <summary>
        /// Looks up a calculated bolus at the given time. When one exists, it replaces the caller's
        /// bolus type and returns its calculated amount with true. Otherwise the type is left
        /// unchanged and it returns 0 with false. The timestamp is only read.
        /// </summary>
        private bool getCalculatedValues(ref NodaTime.LocalDateTime loTimestamp, ref eBolusType leBolusType, out decimal ldCalculatedAmountOfBolus)
        {
            cOmnipodMylifeDataReader.cCalculatedBolus loCalcBolusAmout;
            bool lbExists = moPreparedData.CalculatedBoluses.TryGetValue(loTimestamp, out loCalcBolusAmout);
            if (lbExists)
            {
                leBolusType = loCalcBolusAmout.BolusType;
                ldCalculatedAmountOfBolus = loCalcBolusAmout.CalculatedBolus;
                return lbExists;
            }
            else
            {
                ldCalculatedAmountOfBolus = 0.0m;
                return lbExists;
            }
        }

        private bool ExtractEncodedBolusOrBasalValues(string ptValue, out decimal pdValue1, out decimal? pdValue2)
        {         
            pdValue1 = 0;
            pdValue2 = null;

            //possible value formats: 0.00, 0.00+0.00, 0.00*, 0.00+0.00* (A non communicated bolus amount has a * attached at the end => remove it!)
            ptValue = ptValue.Replace("*", "");

            if (ptValue.Contains("+"))
            {
                string[] ptValues = ptValue.Split('+');
                // More than one "+", as in "1+2+3", gives up and returns false with the first
                // value left at 0.
                if (ptValues.Length != 2)
                {
                    return false;
                }
                pdValue1 = cDecimalConverter.ToCulturelessNumber(ptValues[0]);
                decimal value2 = cDecimalConverter.ToCulturelessNumber(ptValues[1]);      

                pdValue2 = value2;              
            }
            else
            {
                pdValue1 = cDecimalConverter.ToCulturelessNumber(ptValue);
            }

            return true;
        }
        #endregion
    }
}
