/*
 * Collects the side data used to adjust a device download. From the download records it gathers
 * duration remarks, nutrition timestamps and cancelled boluses. From the mylife text section it
 * reads blood glucose values and, depending on device type id, also calculated boluses, markers,
 * temporary basal rates and event markers. Everything is built once in the constructor and exposed
 * through properties with private setters. ModifyByMylifeData then uses the mylife blood glucose
 * list to replace the blood glucose records of a download array.
 */
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;
using NodaTime;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Valrolin.mylife.Client.DeviceImport.OtherDevices
{
    public class cOtherDevicePrepareData
    {
        private const string REGEX_DURATION_REMARKS = "^(?<refHour>\\d\\d)\\:(?<refMinute>\\d\\d)\\:.*\\((?<duration>\\d+)\\)$";
        private const string REGEX_TERMINATED_BOLUS = "^(?<refHour>\\d\\d)\\:(?<refMinute>\\d\\d)\\: Terminate Bolus, Volume Remaining: (?<volumeRemaining>\\d+|\\d+,\\d+)$";

        private cDateTimeService moDateTimeService;

        public Dictionary<LocalDateTime, int> DurationRemarks { get; private set; }
        public HashSet<LocalDateTime> NutritionTimestamps { get; private set; }
        public HashSet<LocalDateTime> CancelledBoluses { get; private set; }

        public Dictionary<LocalDateTime, cOmnipodMylifeDataReader.cCalculatedBolus> CalculatedBoluses { get; private set; }
        public Dictionary<LocalDateTime, string> Markers { get; private set; }
        public List<cOmnipodMylifeDataReader.cTempBasalRateOmnipod> TempBasalList { get; private set; }
        public List<cOmnipodMylifeDataReader.cBloodGlucoseOmnipod> MylifeBloodGlucoseList { get; private set; }
        public List<cOmnipodMylifeDataReader.cEventMarkerOmnipod > MylifeEventMarkerList { get; private set; }
        public int DeviceTypeGUID { get; private set; }


        /// <summary>
        /// For type ids 442, 282, 396 and 395, cUnioMyLifeDataReader reads the mylife section and
        /// yields only blood glucose values. In that case calculated boluses, markers, temp basal
        /// rates and event markers are empty collections. Every other id uses
        /// cOmnipodMylifeDataReader for all of these lists. Both paths scan the download data
        /// before reading the mylife text.
        /// </summary>
        public cOtherDevicePrepareData(cDeviceImportMeterData[] paDownloadData, string ptMylifeData, cDateTimeService poDateTimeService, int piDeviceTypeGuid, Core.AppLanguage.Language.cLocale poLocale)
        {
            if (piDeviceTypeGuid == 442 || piDeviceTypeGuid == 282 || piDeviceTypeGuid == 396  || piDeviceTypeGuid == 395)
            {
                moDateTimeService = poDateTimeService;
                this.DeviceTypeGUID = piDeviceTypeGuid;
                Dictionary<LocalDateTime, int> loDurationRemarks = new Dictionary<LocalDateTime, int>();
                HashSet<LocalDateTime> loNutritionTimestamps = new HashSet<LocalDateTime>();
                HashSet<LocalDateTime> loCancelledBoluses = new HashSet<LocalDateTime>();
                FillFromDownloadData(paDownloadData, loDurationRemarks, loNutritionTimestamps, loCancelledBoluses);
                cUnioMyLifeDataReader loUnioMyLifeDataReader = new cUnioMyLifeDataReader(ptMylifeData, piDeviceTypeGuid);

                CalculatedBoluses = new Dictionary<LocalDateTime, cOmnipodMylifeDataReader.cCalculatedBolus>();
                Markers = new Dictionary<LocalDateTime, string>();
                TempBasalList = new List<cOmnipodMylifeDataReader.cTempBasalRateOmnipod>();
                MylifeBloodGlucoseList = loUnioMyLifeDataReader.GetOmnipodBGList();
                MylifeEventMarkerList = new List<cOmnipodMylifeDataReader.cEventMarkerOmnipod>();
                DurationRemarks = loDurationRemarks;
                NutritionTimestamps = loNutritionTimestamps;
                CancelledBoluses = loCancelledBoluses;
            }
            else
            {
                this.moDateTimeService = poDateTimeService;
                this.DeviceTypeGUID = piDeviceTypeGuid;
                Dictionary<LocalDateTime, int> loDurationRemarks = new Dictionary<LocalDateTime, int>();
                HashSet<LocalDateTime> loNutritionTimestamps = new HashSet<LocalDateTime>();
                HashSet<LocalDateTime> loCancelledBoluses = new HashSet<LocalDateTime>();
                FillFromDownloadData(paDownloadData, loDurationRemarks, loNutritionTimestamps, loCancelledBoluses);

                cOmnipodMylifeDataReader loOmnipodMylifeDataReader = new cOmnipodMylifeDataReader(ptMylifeData);
                CalculatedBoluses = ToDictionary(loOmnipodMylifeDataReader.CalculatedBolusList);
                Markers = ToDictionary(loOmnipodMylifeDataReader.MarkerList);
                TempBasalList = loOmnipodMylifeDataReader.TempBasalList;
                MylifeBloodGlucoseList = loOmnipodMylifeDataReader.BloodGlucoseList;
                MylifeEventMarkerList = loOmnipodMylifeDataReader.EventMarkers;
                DurationRemarks = loDurationRemarks;
                NutritionTimestamps = loNutritionTimestamps;
                CancelledBoluses = loCancelledBoluses;
            }
        }

        /// <summary>
        /// Walks the records in order, keeping one flag as state. A type 7 record whose text
        /// matches the duration pattern stores its trailing number under the record's own day
        /// combined with the hour and minute taken from the text. For example, text "14:30: ...
        /// (120)" maps 14:30 of that day to 120, and a later match for the same minute overwrites
        /// it. Type 3 records add their timestamp, converted without seconds by the date service,
        /// to the nutrition set.
        /// </summary>
        private void FillFromDownloadData(cDeviceImportMeterData[] paDownloadData, Dictionary<LocalDateTime, int> poDurationRemarks, HashSet<LocalDateTime> poNutritionTimestamps,
            HashSet<LocalDateTime> poCancelledBoluses)
        {
            Regex loRegexDurationRemark = new Regex(REGEX_DURATION_REMARKS);
            Regex loRegexTerminatedBolus = new Regex(REGEX_TERMINATED_BOLUS);
            bool lbWaitForCancelBolus = false;

            foreach (cDeviceImportMeterData loData in paDownloadData)
            {
                if (loData.DataType == 7)
                {
                    Match loMatch;
                    if ((loMatch = loRegexDurationRemark.Match(loData.Value)).Success)
                    {
                        int liRefHour = int.Parse(loMatch.Groups["refHour"].Value);
                        int liRefMinute = int.Parse(loMatch.Groups["refMinute"].Value);
                        int liDuration = int.Parse(loMatch.Groups["duration"].Value);
                        DateTime loReferenceTimestamp = loData.Timestamp;
                        LocalDateTime loLocalDateTime = new LocalDateTime(loReferenceTimestamp.Year, loReferenceTimestamp.Month, loReferenceTimestamp.Day, liRefHour, liRefMinute);
                        poDurationRemarks[loLocalDateTime] = liDuration;
                    }
                    else if ((loMatch = loRegexTerminatedBolus.Match(loData.Value)).Success)
                    {
                        // A terminate-bolus remark sets the flag and skips the reset at the end of
                        // the loop, so the flag lasts for exactly the next record.
                        lbWaitForCancelBolus = true;
                        continue;
                    }
                }
                else if (loData.DataType == 3)
                {
                    poNutritionTimestamps.Add(moDateTimeService.ToLocalDateTimeNoSeconds(loData.Timestamp));
                }
                else if (lbWaitForCancelBolus && loData.DataType == 4)
                {
                    poCancelledBoluses.Add(moDateTimeService.ToLocalDateTimeNoSeconds(loData.Timestamp));
                }
                // Every record that reaches this point clears the flag. This includes a type 3
                // record, a duration remark, and a type 7 record that matches neither pattern.
                lbWaitForCancelBolus = false;
            }
        }

        /// <summary>
        /// Returns the input array itself when there are no mylife blood glucose values. Otherwise
        /// it works on a copy: every type 1 record is dropped, and each mylife value is appended
        /// after the remaining records, which keep their original order. Values that convert to
        /// null are skipped, so the result can hold fewer blood glucose records than the mylife
        /// list.
        /// </summary>
        public cDeviceImportMeterData[] ModifyByMylifeData(cDeviceImportMeterData[] paDownloadData)
        {
            if (MylifeBloodGlucoseList.Count.Equals(0))
            {
                return paDownloadData;
            }

            List<cDeviceImportMeterData> loMeterDataList = new List<cDeviceImportMeterData>(paDownloadData);
            int liDataTypeBloodGlucose = 1;

            // ToList takes a snapshot so the removals below do not change the sequence being
            // enumerated.
            List<cDeviceImportMeterData> loBGDataList = loMeterDataList.Where(x => x.DataType.Equals(liDataTypeBloodGlucose)).ToList();
            foreach (cDeviceImportMeterData loBGData in loBGDataList)
            {
                loMeterDataList.Remove(loBGData);
            }
            foreach (cOmnipodMylifeDataReader.cBloodGlucoseOmnipod loMylifeBG in MylifeBloodGlucoseList)
            {
                cDeviceImportMeterData loMylifeBG_ImportData = loMylifeBG.AsImportMeterData();
                if (loMylifeBG_ImportData != null)
                {
                    loMeterDataList.Add(loMylifeBG_ImportData);
                }
            }

            return loMeterDataList.ToArray();
        }

        /// <summary>
        /// A later bolus with the same EventDateTime replaces the earlier one.
        /// </summary>
        private Dictionary<LocalDateTime, cOmnipodMylifeDataReader.cCalculatedBolus> ToDictionary(List<cOmnipodMylifeDataReader.cCalculatedBolus> poCalculatedBoluses)
        {
            Dictionary<LocalDateTime, cOmnipodMylifeDataReader.cCalculatedBolus> loResult = new Dictionary<LocalDateTime, cOmnipodMylifeDataReader.cCalculatedBolus>();
            foreach (cOmnipodMylifeDataReader.cCalculatedBolus loCalculatedBolus in poCalculatedBoluses)
            {
                loResult[loCalculatedBolus.EventDateTime] = loCalculatedBolus;
            }
            return loResult;
        }

        /// <summary>
        /// Texts that share a timestamp are joined in list order. For example, "A" then "B" gives
        /// "A / B".
        /// </summary>
        private Dictionary<LocalDateTime, string> ToDictionary(List<cOmnipodMylifeDataReader.cMarkerText> poMarkers)
        {
            Dictionary<LocalDateTime, string> loResult = new Dictionary<LocalDateTime, string>();
            foreach (cOmnipodMylifeDataReader.cMarkerText loMarker in poMarkers)
            {
                string ltText;
                if (loResult.TryGetValue(loMarker.EventDateTime, out ltText))
                {
                    loResult[loMarker.EventDateTime] = ltText + " / " + loMarker.Text;
                }
                else
                {
                    loResult[loMarker.EventDateTime] = loMarker.Text;
                }
            }
            return loResult;
        }
    }
}
