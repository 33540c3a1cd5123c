/*
 * Reads the mylife text section line by line into blood glucose entries and adjusts each entry's
 * marker text according to the device type id. A line must have the form day.month.year
 * hour:minute;BG;value;marker. Any other line, including a blank one, is logged as an error and
 * skipped. GetOmnipodBGList converts the result into the Omnipod blood glucose items used
 * elsewhere, and each entry can also render itself as a type 1 import record.
 */
using NodaTime;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Valrolin.mylife.Client.DeviceImport.OtherDevices;
using Valrolin.mylife.Core.Logging;

namespace Valrolin.mylife.Client.DeviceImport.OtherDevices
{
    public class cUnioMyLifeDataReader
    {
        public const string REGEX_GROUP_KEY_BG = "blood_glucose";

        public const string REGEX_GROUP_YEAR = "year";
        public const string REGEX_GROUP_MONTH = "month";
        public const string REGEX_GROUP_DAY = "day";
        public const string REGEX_GROUP_HOUR = "hour";
        public const string REGEX_GROUP_MINUTE = "minute";

        public const string REGEX_GROUP_SECOND = "second";

        public const string REGEX_DATE_US = "(?<month>\\d{1,2})\\/(?<day>\\d{1,2})\\/(?<year>\\d{4})";
        public const string REGEX_TIME = "(?<hour>\\d\\d)\\:(?<minute>\\d\\d)";
        public const string REGEX_FULL_TIME = "(?<hour>\\d\\d)\\:(?<minute>\\d\\d):(?<second>\\d\\d)";
        public const string REGEX_DATETIME = "(?<day>\\d\\d)\\.(?<month>\\d\\d).(?<year>\\d\\d\\d\\d) (?<hour>\\d\\d)\\:(?<minute>\\d\\d);";

        public const string REGEX_DECIMAL = "[+-]?\\d+(?:\\.\\d+)?";

        /// <summary>
        /// The named groups appear in this order: day, month, year, hour, minute, blood_glucose,
        /// marker. Since there are no unnamed groups, marker is group number 7, which
        /// AssignProperties reads by index. The value allows digits only, so it is never negative
        /// or fractional.
        /// </summary>
        public const string REGEX_BLOOD_GLUCOSE = "^(?<day>\\d\\d)\\.(?<month>\\d\\d).(?<year>\\d\\d\\d\\d) (?<hour>\\d\\d)\\:(?<minute>\\d\\d);BG;(?<blood_glucose>\\d+);(?<marker>.*)$";


        /// <summary>
        /// Leaves BloodGlucoseList null, so the list must be assigned before GetOmnipodBGList is
        /// called.
        /// </summary>
        public cUnioMyLifeDataReader()
        {
        }

        public List<cBloodGlucoseUnio> BloodGlucoseList { get; set; }

        /// <summary>
        /// Copies time, value and marker. Every item is marked as not manual, with value type 0.
        /// </summary>
        public List<cOmnipodMylifeDataReader.cBloodGlucoseOmnipod> GetOmnipodBGList()
        {
            List<cOmnipodMylifeDataReader.cBloodGlucoseOmnipod> loBGList = new List<cOmnipodMylifeDataReader.cBloodGlucoseOmnipod>();
            foreach (cBloodGlucoseUnio loOldBGItem in this.BloodGlucoseList)
            {
                cOmnipodMylifeDataReader.cBloodGlucoseOmnipod loNewBGItem = new cOmnipodMylifeDataReader.cBloodGlucoseOmnipod();
                loNewBGItem.EventDateTime = loOldBGItem.EventDateTime;
                loNewBGItem.IsManual = false;
                loNewBGItem.ValueType = 0;
                loNewBGItem.Value = loOldBGItem.Value;
                loNewBGItem.Marker = loOldBGItem.Marker;
                loBGList.Add(loNewBGItem);
            }
            return loBGList;
        }

        /// <summary>
        /// The device type id defaults to 0, which matches none of the marker rules, so markers are
        /// kept as read. An impossible date such as 31.02 makes the LocalDateTime constructor
        /// throw, which ends the whole read.
        /// </summary>
        public cUnioMyLifeDataReader(string ptMylifeData, int piSIDiaryDriverDeviceTypeId = 0)
        {
            Regex loRegex = new Regex(REGEX_BLOOD_GLUCOSE);
            List<cBloodGlucoseUnio> loBloodGlucoseList = new List<cBloodGlucoseUnio>();
            StringReader loStringReader = new StringReader(ptMylifeData);
            string ltLine = loStringReader.ReadLine();
            while (ltLine != null)
            {
                Match loMatch;
                if ((loMatch = loRegex.Match(ltLine)).Success)
                {
                    loBloodGlucoseList.Add(new cBloodGlucoseUnio(loMatch.Groups));
                    // Adjusts the entry that was just added, in place.
                    UnioMyLifeMarkerCheck(loBloodGlucoseList[loBloodGlucoseList.Count() - 1], piSIDiaryDriverDeviceTypeId);
                }
                else
                {
                    aLogger.LogError(this, "Error while import: invalid line in [mylifeData] section: " + ltLine);
                }
                ltLine = loStringReader.ReadLine();
            }
            this.BloodGlucoseList = loBloodGlucoseList;
        }

        /// <summary>
        /// For ids 395 and 396, a marker starting with P1 or P2 has every occurrence of that prefix
        /// swapped for the other, so "P1" becomes "P2". The length check keeps Substring(0, 2) from
        /// throwing on one-character markers. For id 442, a marker longer than two characters has
        /// each "FBG" replaced by "MM".
        /// </summary>
        public void UnioMyLifeMarkerCheck(cBloodGlucoseUnio ptBloodGlucoseUnio , int piSIDiaryDriverDeviceTypeId)
        {
            if ((piSIDiaryDriverDeviceTypeId == 395) || (piSIDiaryDriverDeviceTypeId == 396))
            {
                if (ptBloodGlucoseUnio.Marker.Length > 1)
                {
                    if (ptBloodGlucoseUnio.Marker.Substring(0, 2) == "P1")
                    {
                        ptBloodGlucoseUnio.Marker = ptBloodGlucoseUnio.Marker.Replace("P1", "P2");
                    }
                    else if (ptBloodGlucoseUnio.Marker.Substring(0, 2) == "P2")
                    {
                        ptBloodGlucoseUnio.Marker = ptBloodGlucoseUnio.Marker.Replace("P2", "P1");
                    }
                }
            }

            if ((piSIDiaryDriverDeviceTypeId == 442) && (ptBloodGlucoseUnio.Marker.Length > 2))
            {
                if (ptBloodGlucoseUnio.Marker.IndexOf("FBG") > -1)
                    ptBloodGlucoseUnio.Marker = ptBloodGlucoseUnio.Marker.Replace("FBG", "MM");
            }
        }

        public class cMylifeEntry
        {
            /// <summary>
            /// Fixes the decimal separator to a point, whatever the current culture is.
            /// </summary>
            protected static NumberFormatInfo moNumberFormatInfo = new NumberFormatInfo() { NumberDecimalSeparator = "." };

            protected static decimal ToDecimal(GroupCollection poGroupCollection, string ptGroup)
            {
                return decimal.Parse(poGroupCollection[ptGroup].Value, moNumberFormatInfo);
            }

            /// <summary>
            /// Builds the time to the minute only, so seconds are always zero.
            /// </summary>
            protected static LocalDateTime ToLocalDateTime(GroupCollection poGroupCollection)
            {
                return new LocalDateTime(int.Parse(poGroupCollection[REGEX_GROUP_YEAR].Value), int.Parse(poGroupCollection[REGEX_GROUP_MONTH].Value),
                    int.Parse(poGroupCollection[REGEX_GROUP_DAY].Value), int.Parse(poGroupCollection[REGEX_GROUP_HOUR].Value),
                    int.Parse(poGroupCollection[REGEX_GROUP_MINUTE].Value));
            }
        }


        public class cBloodGlucoseUnio : cMylifeEntry
        {
            public cBloodGlucoseUnio(GroupCollection poGroupCollection)
            {
                EventDateTime = ToLocalDateTime(poGroupCollection);
                AssignProperties(poGroupCollection);
            }

            private void AssignProperties(GroupCollection poGroupCollection)
            {
                // Parsed with the current culture. The group holds digits only, so the decimal
                // separator plays no part.
                Value = decimal.Parse(poGroupCollection[REGEX_GROUP_KEY_BG].ToString());
                ValueType = 0;
                Marker = poGroupCollection[7].ToString();
            }

            public LocalDateTime EventDateTime { get; private set; }
            public decimal Value { get; set; }
            public int ValueType { get; set; }
            public string Marker { get; set; }

            /// <summary>
            /// A value of -9999 yields null. Because the line pattern allows only digits, that
            /// value can only come from assignment. Otherwise the record is type 1, with the local
            /// time as an unspecified DateTime and the text value;valueType;marker;1. For example,
            /// 120 with marker P1 gives "120;0;P1;1".
            /// </summary>
            public cDeviceImportMeterData AsImportMeterData()
            {
                if (this.Value.Equals(-9999m))
                {
                    return null;
                }
                else
                {
                    cDeviceImportMeterData loResult = new cDeviceImportMeterData();
                    loResult.DataType = 1;
                    loResult.Timestamp = this.EventDateTime.ToDateTimeUnspecified();
                    loResult.Value = this.Value.ToString() + ";" + this.ValueType.ToString() + ";" + this.Marker + ";1";
                    loResult.IsMylifeData = true;
                    return loResult;
                }
            }
        }
    }
}
