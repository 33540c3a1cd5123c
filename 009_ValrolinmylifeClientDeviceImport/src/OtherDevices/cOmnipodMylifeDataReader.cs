/*
 * Parses a text block of mylife records, one per line, into typed lists of blood-glucose readings,
 * temporary basal rates, calculated boluses, free-text markers and pump event markers. Each line
 * starts with a dd.MM.yyyy HH:mm timestamp and a tag. The constructor tests each line against
 * anchored regular expressions in a fixed order and hands the named capture groups of the first
 * match to the constructor of a nested entry class. Lines that match no pattern are logged and
 * skipped. The nested classes share cMylifeEntry's culture-independent number parsing and
 * timestamp building. The blood-glucose and event-marker classes can turn themselves into
 * cDeviceImportMeterData records whose Value packs several fields separated by semicolons.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Logging;
using NodaTime;
using System.IO;
using Valrolin.mylife.Client.DeviceImport.Helper;
using System.Globalization;

namespace Valrolin.mylife.Client.DeviceImport.OtherDevices
{
    /// <summary>
    /// All parsing happens in the constructor, so a reader is complete as soon as it exists and has
    /// no method to read more input.
    /// </summary>
    public class cOmnipodMylifeDataReader
    {
        /// <summary>
        /// Named capture group keys; each must equal a group name written inside the patterns
        /// below, because the entry classes look values up by these strings.
        /// </summary>
        public const string REGEX_GROUP_KEY_BG = "blood_glucose";
        public const string REGEX_GROUP_KEY_ALARM = "event_alarm";
        public const string REGEX_GROUP_KEY_CHANGED_DATE = "changed_date";
        public const string REGEX_GROUP_KEY_CHANGED_TIME = "changed_time";
        public const string REGEX_GROUP_YEAR = "year";
        public const string REGEX_GROUP_MONTH = "month";
        public const string REGEX_GROUP_DAY = "day";
        public const string REGEX_GROUP_HOUR = "hour";
        public const string REGEX_GROUP_MINUTE = "minute";
        public const string REGEX_GROUP_SECOND = "second";
        /// <summary>
        /// Month/day/year with one- or two-digit month and day; callers wrap it in ^ and $ so the
        /// whole field must match. It is used for the dates embedded in date-change and alarm
        /// lines.
        /// </summary>
        public const string REGEX_DATE_US = @"(?<month>\d{1,2})\/(?<day>\d{1,2})\/(?<year>\d{4})";
        public const string REGEX_TIME = @"(?<hour>\d\d)\:(?<minute>\d\d)";
        /// <summary>
        /// Like REGEX_TIME but with seconds; it is only used for alarm times, and the seconds are
        /// matched but never read.
        /// </summary>
        public const string REGEX_FULL_TIME = @"(?<hour>\d\d)\:(?<minute>\d\d):(?<second>\d\d)";
        public const string REGEX_DATETIME = @"(?<day>\d\d)\.(?<month>\d\d).(?<year>\d\d\d\d) (?<hour>\d\d)\:(?<minute>\d\d);";
        public const string REGEX_DECIMAL = @"[+-]?\d+(?:\.\d+)?";
        /// <summary>
        /// Every line pattern begins with the timestamp groups that ToLocalDateTime consumes,
        /// followed by a tag. For BG lines the whole remainder after 'BG;' goes into one group and
        /// is split into key/value pairs later.
        /// </summary>
        public const string REGEX_BLOOD_GLUCOSE = @"^(?<day>\d\d)\.(?<month>\d\d).(?<year>\d\d\d\d) (?<hour>\d\d)\:(?<minute>\d\d);BG;(?<blood_glucose>.*)$";
        /// <summary>
        /// Example: a line ending ';TEMPBASAL;80%(01:30)' captures percentage 80 and a duration of
        /// 1 hour and 30 minutes; the % sign is optional.
        /// </summary>
        private const string REGEX_TEMP_BASAL = @"^(?<day>\d\d)\.(?<month>\d\d).(?<year>\d\d\d\d) (?<hour>\d\d)\:(?<minute>\d\d);TEMPBASAL;(?<percentage>[+-]?\d+(?:\.\d+)?)%?\((?<duration_hour>\d\d):(?<duration_minute>\d\d)\)$";
        private const string REGEX_MARKER = @"^(?<day>\d\d)\.(?<month>\d\d).(?<year>\d\d\d\d) (?<hour>\d\d)\:(?<minute>\d\d);MARKER;(?<text>.*)$";
        /// <summary>
        /// Four fields separated by '|': the first two must be decimals and the last two may be
        /// empty. The greedy meal group takes everything up to the last '|', so any extra pipes end
        /// up inside the meal text.
        /// </summary>
        private const string REGEX_CALCULATED_BOLUS = @"^(?<day>\d\d)\.(?<month>\d\d).(?<year>\d\d\d\d) (?<hour>\d\d)\:(?<minute>\d\d);BOLUSCALC;(?<realBolus>[+-]?\d+(?:\.\d+)?)\|(?<calculatedBolus>[+-]?\d+(?:\.\d+)?)\|(?<calculatedMealBolus>.*)\|(?<calculatedCorrectionBolus>.*)$";
        /// <summary>
        /// Plain event lines carry nothing after the tag. The $ anchor rejects trailing text, so
        /// such a line falls through to the remaining patterns and, if none of them match, it is
        /// logged.
        /// </summary>
        private const string REGEX_EVENT_MARKER_ACTIVATE = @"^(?<day>\d\d)\.(?<month>\d\d).(?<year>\d\d\d\d) (?<hour>\d\d)\:(?<minute>\d\d);ACTIVATE$";
        private const string REGEX_EVENT_MARKER_DEACTIVATE = @"^(?<day>\d\d)\.(?<month>\d\d).(?<year>\d\d\d\d) (?<hour>\d\d)\:(?<minute>\d\d);DEACTIVATE$";
        private const string REGEX_EVENT_MARKER_RESUME = @"^(?<day>\d\d)\.(?<month>\d\d).(?<year>\d\d\d\d) (?<hour>\d\d)\:(?<minute>\d\d);RESUME$";
        private const string REGEX_EVENT_MARKER_SUSPEND = @"^(?<day>\d\d)\.(?<month>\d\d).(?<year>\d\d\d\d) (?<hour>\d\d)\:(?<minute>\d\d);SUSPEND$";
        /// <summary>
        /// Both the ALARM and PUMPALARM tags feed the same group; cIndicationOmnipod parses the
        /// text after them as key/value pairs.
        /// </summary>
        private const string REGEX_EVENT_MARKER_ALARM = @"^(?<day>\d\d)\.(?<month>\d\d).(?<year>\d\d\d\d) (?<hour>\d\d)\:(?<minute>\d\d);(ALARM;|PUMPALARM;)(?<event_alarm>.*)$";
        private const string REGEX_DATE_CHANGE = @"^(?<day>\d\d)\.(?<month>\d\d).(?<year>\d\d\d\d) (?<hour>\d\d)\:(?<minute>\d\d);DATE CHNG;(?<changed_date>.*)$";
        private const string REGEX_TIME_CHANGE = @"^(?<day>\d\d)\.(?<month>\d\d).(?<year>\d\d\d\d) (?<hour>\d\d)\:(?<minute>\d\d);TIME ADJ;(?<changed_time>.*)$";
        /// <summary>
        /// Substituted as the numeric value when a BG reading is the literal LOW or HIGH.
        /// </summary>
        public const decimal BG_LOW_OMNIPOD = 20;
        public const decimal BG_HIGH_OMNIPOD = 500;
        

        /// <summary>
        /// Filled in file order. The lists are assigned only at the end of construction, so if an
        /// entry constructor throws, none of them is assigned.
        /// </summary>
        public List<cBloodGlucoseOmnipod> BloodGlucoseList { get; set; }

        public List<cTempBasalRateOmnipod> TempBasalList { get; set; }

        public List<cMarkerText> MarkerList { get; set; }

        public List<cCalculatedBolus> CalculatedBolusList { get; set; }

        public List<cEventMarkerOmnipod> EventMarkers { get; set; }

        /// <summary>
        /// ptMylifeData holds one record per line, split by StringReader.ReadLine; a null argument
        /// makes the StringReader constructor throw.
        /// </summary>
        public cOmnipodMylifeDataReader(string ptMylifeData)
        {
            // Group expressions
            var bgRegex = new Regex(REGEX_BLOOD_GLUCOSE);
            var tmpBasalRegex = new Regex(REGEX_TEMP_BASAL);
            var markerRegex = new Regex(REGEX_MARKER);
            var calculatedBolusRegex = new Regex(REGEX_CALCULATED_BOLUS);
            var eventMarkerActivateRegex = new Regex(REGEX_EVENT_MARKER_ACTIVATE);
            var eventMarkerDeactivateRegex = new Regex(REGEX_EVENT_MARKER_DEACTIVATE);
            var eventMarkerResumeRegex = new Regex(REGEX_EVENT_MARKER_RESUME);
            var EventMarkerSuspendRegex = new Regex(REGEX_EVENT_MARKER_SUSPEND);
            var eventMarkerAlarmRegex = new Regex(REGEX_EVENT_MARKER_ALARM);
            var eventMarkerDateChangeRegex = new Regex(REGEX_DATE_CHANGE);
            var eventMarkerTimeChangeRegex = new Regex(REGEX_TIME_CHANGE);

            // Results collect in locals and are published to the properties only after the whole
            // input has been read.
            var bolusList = new List<cBloodGlucoseOmnipod>();
            var tmpBasalList = new List<cTempBasalRateOmnipod>();
            var markerList = new List<cMarkerText>();
            var listCalculatedBolus = new List<cCalculatedBolus>();
            var eventMarkers = new List<cEventMarkerOmnipod>();

            StringReader reader = new StringReader(ptMylifeData);
            string line = reader.ReadLine();

            while (line != null)
            {
                Match lineMatch;

                // Only the first pattern that succeeds is used, so a line lands in at most one
                // list. All patterns are anchored and told apart by their tag, so the order
                // decides only when two patterns could match the same line.
                if ((lineMatch = bgRegex.Match(line)).Success)
                {
                    bolusList.Add(new cBloodGlucoseOmnipod(lineMatch.Groups));
                }
                else if ((lineMatch = tmpBasalRegex.Match(line)).Success)
                {
                    tmpBasalList.Add(new cTempBasalRateOmnipod(lineMatch.Groups));
                }
                else if ((lineMatch = calculatedBolusRegex.Match(line)).Success)
                {
                    listCalculatedBolus.Add(new cCalculatedBolus(lineMatch.Groups));
                }
                else if ((lineMatch = eventMarkerActivateRegex.Match(line)).Success)
                {
                    // Plain pump events have no payload, so the marker type is passed in and Value
                    // stays empty.
                    eventMarkers.Add(new cEventMarkerOmnipod(lineMatch.Groups, (int)cEventMarkerOmnipod.eOmnipodMarkerType.ACTIVATE));
                }
                else if ((lineMatch = eventMarkerDeactivateRegex.Match(line)).Success)
                {
                    eventMarkers.Add(new cEventMarkerOmnipod(lineMatch.Groups, (int)cEventMarkerOmnipod.eOmnipodMarkerType.DEACTIVATE));
                }
                else if ((lineMatch = eventMarkerResumeRegex.Match(line)).Success)
                {
                    eventMarkers.Add(new cEventMarkerOmnipod(lineMatch.Groups, (int)cEventMarkerOmnipod.eOmnipodMarkerType.RESUME));
                }
                else if ((lineMatch = EventMarkerSuspendRegex.Match(line)).Success)
                {
                    eventMarkers.Add(new cEventMarkerOmnipod(lineMatch.Groups, (int)cEventMarkerOmnipod.eOmnipodMarkerType.SUSPEND));
                }
                else if ((lineMatch = eventMarkerAlarmRegex.Match(line)).Success)
                {
                    // Alarm lines start as INDICATION and may become ALARM inside
                    // cIndicationOmnipod, depending on their description.
                    eventMarkers.Add(new cIndicationOmnipod(lineMatch.Groups));
                }
                else if ((lineMatch = eventMarkerDateChangeRegex.Match(line)).Success)
                {
                    eventMarkers.Add(new cChangedDateOmnipod(lineMatch.Groups));
                }
                else if ((lineMatch = eventMarkerTimeChangeRegex.Match(line)).Success)
                {
                    eventMarkers.Add(new cChangedTimeOmnipod(lineMatch.Groups));
                }
                else if ((lineMatch = markerRegex.Match(line)).Success)
                {
                    // Free-text markers are tried last.
                    markerList.Add(new cMarkerText(lineMatch.Groups));
                }
                else
                {
                    // An unmatched line, including an empty one, is only logged. Reading continues
                    // with the next line, so one bad record does not stop the import.
                    aLogger.LogError(this, "Error while import: invalid line in [mylifeData] section: " + line);
                }
                line = reader.ReadLine();
            }

            TempBasalList = tmpBasalList;
            MarkerList = markerList;
            CalculatedBolusList = listCalculatedBolus;
            BloodGlucoseList = bolusList;
            EventMarkers = eventMarkers;
        }

        /// <summary>
        /// Base for the entry classes; it adds shared parsing helpers and no instance state.
        /// </summary>
        public class cMylifeEntry
        {
            /// <summary>
            /// A fixed '.' decimal separator makes the parsing independent of the current culture.
            /// </summary>
            protected static NumberFormatInfo moNumberFormatInfo = new NumberFormatInfo { NumberDecimalSeparator = "." };

            /// <summary>
            /// Uses the default NumberStyles.Number of decimal.Parse. Callers pass only groups
            /// whose pattern allows an optional sign, digits and one decimal point, so the parse
            /// succeeds on them.
            /// </summary>
            protected static decimal ToDecimal(GroupCollection poGroupCollection, string ptGroup)
            {
                return decimal.Parse(poGroupCollection[ptGroup].Value, moNumberFormatInfo);
            }

            /// <summary>
            /// Builds the timestamp from the year, month, day, hour and minute groups, with seconds
            /// at zero. The patterns accept any two digits, so a month of 13 or an hour of 25 makes
            /// NodaTime throw, and that exception leaves the reader constructor.
            /// </summary>
            protected static LocalDateTime ToLocalDateTime(GroupCollection poGroupCollection)
            {
                return new LocalDateTime(Int32.Parse(poGroupCollection[REGEX_GROUP_YEAR].Value),
                   Int32.Parse(poGroupCollection[REGEX_GROUP_MONTH].Value),
                   Int32.Parse(poGroupCollection[REGEX_GROUP_DAY].Value),
                   Int32.Parse(poGroupCollection[REGEX_GROUP_HOUR].Value),
                   Int32.Parse(poGroupCollection[REGEX_GROUP_MINUTE].Value));
            }
        }

        /// <summary>
        /// One BG line. The text after 'BG;' is a list of key;value pairs such as Reading, BG
        /// Flags, Tag1 and Tag2.
        /// </summary>
        public class cBloodGlucoseOmnipod : cMylifeEntry
        {
            public const string IMPORT_KEY_READING = "Reading";
            public const string IMPORT_KEY_BG_FLAGS = "BG Flags";
            public const string IMPORT_KEY_TAG1 = "Tag1";
            public const string IMPORT_KEY_TAG2 = "Tag2";
            public const string IMPORT_BG_VALUE_LOW = "LOW";
            public const string IMPORT_BG_VALUE_HIGH = "HIGH";
            public const string IMPORT_BG_FLAG_MANUAL = "Manual";

            public LocalDateTime EventDateTime { get; set; }
            /// <summary>
            /// Holds the parsed reading, the LOW/HIGH substitute, or -9999 when the reading could
            /// not be read.
            /// </summary>
            public decimal Value { get; set; }
            //0 for normal values, 1 for values < 20, 2 for values > 500
            public int ValueType { get; set; }
            /// <summary>
            /// Tag1 and Tag2 joined by a space, or whichever one is present; null when neither is
            /// present.
            /// </summary>
            public string Marker { get; set; }
            /// <summary>
            /// True only when the BG Flags value is exactly 'Manual', with matching case.
            /// </summary>
            public bool IsManual { get; set; }

            public cBloodGlucoseOmnipod(GroupCollection poGroupCollection)
            {
                EventDateTime = ToLocalDateTime(poGroupCollection);
                string lsBalancedLine = poGroupCollection[REGEX_GROUP_KEY_BG].ToString();

                ParseBgLine(lsBalancedLine);
            }

            /// <summary>
            /// Leaves every property at its default.
            /// </summary>
            public cBloodGlucoseOmnipod() {}

            /// <summary>
            /// Example: 'Reading;120;BG Flags;Manual' splits into four parts, giving Reading=120
            /// and BG Flags=Manual. An odd part count means the pairs are broken, so no attribute
            /// is kept and all properties keep their defaults.
            /// </summary>
            private void ParseBgLine(string ptLine)
            {
                Dictionary<string, string> loAttributes = new Dictionary<string, string>();
                string lsTempKey = string.Empty;

                string[] lsConfigLines = ptLine.Split(';');

                // all information items have to be a key-value-pair
                if ((lsConfigLines.Length % 2).Equals(0))
                {
                    // The index is one-based: an odd i reads a key from part i-1, and the next
                    // even i reads the value that follows it.
                    for (int i = 1; i < (lsConfigLines.Length + 1); i++)
                    {
                        string lsValue = lsConfigLines[i - 1];
                        if ((i % 2).Equals(0))
                        {
                            // key value pair
                            if (lsTempKey.Length != 0)
                            {
                                // Duplicate keys keep their first value, and a pair with an empty
                                // key is dropped.
                                if (!loAttributes.ContainsKey(lsTempKey))
                                {
                                    loAttributes.Add(lsTempKey, lsValue);
                                }
                                lsTempKey = string.Empty;
                            }
                        }
                        else
                        {
                            lsTempKey = lsValue;
                        }
                    }
                }

                AssignProperties(loAttributes);
            }

            /// <summary>
            /// Keys are matched exactly, including case, and unknown keys are ignored.
            /// </summary>
            private void AssignProperties(Dictionary<string, string> poAttributes)
            {
                if (poAttributes.ContainsKey(IMPORT_KEY_READING) == true)
                {
                    decimal lfValue = 0;
                    string lsValue = poAttributes[IMPORT_KEY_READING].ToString();
                    // Numbers parse with '.' as the decimal point. The words LOW and HIGH are
                    // checked, without regard to case, only when that parse fails.
                    if (decimal.TryParse(lsValue, NumberStyles.Number, moNumberFormatInfo, out lfValue) == false)
                    {
                        // check for special values "LOW"/"HIGH"
                        if (lsValue.ToUpper().Equals(IMPORT_BG_VALUE_LOW))
                        {
                            lfValue = BG_LOW_OMNIPOD;
                            ValueType = (int)eBGValueType.Low;
                        }
                        else if (lsValue.ToUpper().Equals(IMPORT_BG_VALUE_HIGH))
                        {
                            lfValue = BG_HIGH_OMNIPOD;
                            ValueType = (int)eBGValueType.High;
                        }
                        else
                        {
                            // Any other text yields the -9999 sentinel, which AsImportMeterData
                            // treats as no value; ValueType is left unchanged.
                            lfValue = -9999;
                        }
                    }
                    else
                    {
                        ValueType = (int)eBGValueType.GlucoseConcentrationInMGDL;
                    }

                    Value = lfValue;
                }
                if (poAttributes.ContainsKey(IMPORT_KEY_BG_FLAGS) == true)
                {
                    string lsValue = poAttributes[IMPORT_KEY_BG_FLAGS].ToString();
                    if (lsValue.Length > 0 && lsValue.Equals(IMPORT_BG_FLAG_MANUAL))
                    {
                        IsManual = true;
                    }
                }
                // Example: Tag1 'A' and Tag2 'B' give the marker 'A B'.
                if (poAttributes.ContainsKey(IMPORT_KEY_TAG1) == true && poAttributes.ContainsKey(IMPORT_KEY_TAG2) == true)
                {
                    string lsMarker = poAttributes[IMPORT_KEY_TAG1].ToString() + " " + poAttributes[IMPORT_KEY_TAG2].ToString();
                    Marker = lsMarker;
                }
                else if (poAttributes.ContainsKey(IMPORT_KEY_TAG1) == true)
                {
                    string lsMarker = poAttributes[IMPORT_KEY_TAG1].ToString();
                    Marker = lsMarker;
                }
                else if (poAttributes.ContainsKey(IMPORT_KEY_TAG2) == true)
                {
                    string lsMarker = poAttributes[IMPORT_KEY_TAG2].ToString();
                    Marker = lsMarker;
                }
            }

            /// <summary>
            /// Returns null for the -9999 sentinel, so callers must check the result. Otherwise
            /// Value packs four fields: the number, ValueType as an int, the marker (empty when
            /// null), and 1 or 0 for manual. For example, a manual 120 with no tags gives 120, the
            /// type number, an empty marker and 1.
            /// </summary>
            public cDeviceImportMeterData AsImportMeterData()
            {
                if (this.Value.Equals(-9999))
                {
                    // no value to import
                    return null;
                }

                cDeviceImportMeterData loResult = new cDeviceImportMeterData();
                loResult.DataType = (int)cDeviceImportMeterData.eSDDataType.BloodGlucoseinMGDL;
                // A LocalDateTime has no zone, so the resulting DateTime has Kind Unspecified.
                loResult.Timestamp = this.EventDateTime.ToDateTimeUnspecified();
                loResult.Value = this.Value.ToString() + ";" + this.ValueType.ToString() + ";" + this.Marker + ';' + (this.IsManual ? "1" : "0");
                loResult.IsMylifeData = true;

                return loResult;
            }
        }

        /// <summary>
        /// Temporary basal rate, with its duration converted to minutes.
        /// </summary>
        public class cTempBasalRateOmnipod : cMylifeEntry
        {
            public LocalDateTime EventDateTime { get; private set; }

            public int DurationInMinutes { get; private set; }

            public decimal Percentage { get; private set; }

            public cTempBasalRateOmnipod(GroupCollection poGroupCollection)
            {
                EventDateTime = ToLocalDateTime(poGroupCollection);
                // Example: a duration of 01:30 gives 1 * 60 + 30 = 90 minutes.
                DurationInMinutes = Int32.Parse(poGroupCollection["duration_hour"].Value) * 60 + Int32.Parse(poGroupCollection["duration_minute"].Value);
                Percentage = ToDecimal(poGroupCollection, "percentage");
            }
        }

        /// <summary>
        /// Base for pump events. The subclasses change Value, MarkerType or EventDateTime in their
        /// own constructors after this one has run.
        /// </summary>
        public class cEventMarkerOmnipod : cMylifeEntry
        {
            public LocalDateTime EventDateTime { get; protected set; }

            public int MarkerType { get; protected set; }

            public string Value { get; protected set; }

            public cEventMarkerOmnipod(GroupCollection poGroupCollection, int piEventMarkerType)
            {
                this.EventDateTime = ToLocalDateTime(poGroupCollection);
                this.MarkerType = piEventMarkerType;
                // Value starts empty, so plain events serialize as the type number and a trailing
                // semicolon, for example '10;' for ACTIVATE.
                Value = string.Empty;
            }

            /// <summary>
            /// The subclasses here do not override this method; they only change the fields it
            /// reads.
            /// </summary>
            public virtual cDeviceImportMeterData AsImportMeterData()
            {
                return new cDeviceImportMeterData()
                {
                    DataType = (int)cDeviceImportMeterData.eSDDataType.EventMarker,
                    IsMylifeData = true,
                    Timestamp = this.EventDateTime.ToDateTimeUnspecified(),
                    Value = this.MarkerType.ToString() + ";" + this.Value
                };
            }

            /// <summary>
            /// These numbers are cast to int and written into the exported Value, so changing one
            /// changes the serialized data. SUSPEND is 12 and RESUME is 13, despite the order in
            /// which they are listed.
            /// </summary>
            public enum eOmnipodMarkerType
            {
                UNKNOWN = 0,
                ACTIVATE = 10,
                DEACTIVATE = 11,
                RESUME = 13,
                SUSPEND = 12,
                ALARM = 14,
                CHANGED_DATE = 15,
                CHANGED_TIME = 16,
                INDICATION = 17,
            }
        }

        /// <summary>
        /// Alarm or indication event; its payload is key;value text parsed by cCsvFormatHelper.
        /// </summary>
        public class cIndicationOmnipod : cEventMarkerOmnipod
        {
            public const string IMPORT_KEY_ALARM_DATE = "Alarm Date";
            public const string IMPORT_KEY_ALARM_TIME = "Alarm Time";
            public const string IMPORT_KEY_DESCRIPTION = "Description";
            public const string ALARM_TYPE_MARKER = "AlrmHAZ_";
            /*
             * If this alarm appears in the export file, the correct time of the pump is in the same message,
             * so the event date (which was taken from the header) is set to that exact time.
             */
            public const string ALARM_EXCEPTION_HAZ_RAM = "AlrmHAZ_RAM";

            /// <summary>
            /// The base constructor first sets the header timestamp and the INDICATION type; the
            /// steps below may overwrite both.
            /// </summary>
            public cIndicationOmnipod(GroupCollection poGroupCollection) : base(poGroupCollection, (int)eOmnipodMarkerType.INDICATION) 
            {
                Dictionary<string, string> poAttributes = cCsvFormatHelper.ParseKeyValueLine(poGroupCollection[REGEX_GROUP_KEY_ALARM].Value, new char[]{';'});
                // A null result keeps the empty Value and the INDICATION type from the base
                // constructor.
                if (poAttributes == null)
                {
                    return;
                }

                if (poAttributes.ContainsKey(IMPORT_KEY_DESCRIPTION) == true)
                {
                    Value = poAttributes[IMPORT_KEY_DESCRIPTION].ToString();
                }
                // Descriptions with the AlrmHAZ_ prefix become ALARM; all others stay INDICATION.
                if (Value.StartsWith(ALARM_TYPE_MARKER) == true)
                {
                    MarkerType = (int)eOmnipodMarkerType.ALARM;

                    if (Value.Equals(ALARM_EXCEPTION_HAZ_RAM) == true)
                    {
                        Match dateMatch = null;
                        Match timeMatch = null;

                        // The date and time are matched only when their keys exist; otherwise the
                        // matches stay null, which is why the check below tests for null.
                        if (poAttributes.ContainsKey(IMPORT_KEY_ALARM_DATE) == true)
                        {
                            Regex dateRegex = new Regex("^" + REGEX_DATE_US + "$");
                            dateMatch = dateRegex.Match(poAttributes[IMPORT_KEY_ALARM_DATE]);
                        }
                        if (poAttributes.ContainsKey(IMPORT_KEY_ALARM_TIME) == true)
                        {
                            Regex timeRegex = new Regex("^" + REGEX_FULL_TIME + "$");
                            timeMatch = timeRegex.Match(poAttributes[IMPORT_KEY_ALARM_TIME]);
                        }

                        // Both must be present and fully match, otherwise the header timestamp
                        // stays. A match holding an impossible value, such as month 13, makes
                        // NodaTime throw.
                        if (dateMatch != null && timeMatch != null && dateMatch.Success == true && timeMatch.Success == true)
                        {
                            this.EventDateTime = new LocalDateTime(
                                Int32.Parse(dateMatch.Groups[REGEX_GROUP_YEAR].Value),
                                Int32.Parse(dateMatch.Groups[REGEX_GROUP_MONTH].Value),
                                Int32.Parse(dateMatch.Groups[REGEX_GROUP_DAY].Value),
                                Int32.Parse(timeMatch.Groups[REGEX_GROUP_HOUR].Value),
                                Int32.Parse(timeMatch.Groups[REGEX_GROUP_MINUTE].Value));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Date-change event. The new date arrives in month/day/year order and is stored as
        /// day.month.year.
        /// </summary>
        public class cChangedDateOmnipod : cEventMarkerOmnipod
        {
            public cChangedDateOmnipod(GroupCollection poGroupCollection) : base(poGroupCollection, (int)eOmnipodMarkerType.CHANGED_DATE)
            {
                string lsDate = poGroupCollection[REGEX_GROUP_KEY_CHANGED_DATE].Value;
                var regex = new Regex("^" + REGEX_DATE_US + "$");
                var lrMatch = regex.Match(lsDate);
                if (lrMatch.Success == true)
                {
                    string lsDay = lrMatch.Groups[REGEX_GROUP_DAY].ToString();
                    string lsMonth = lrMatch.Groups[REGEX_GROUP_MONTH].ToString();
                    string lsYear = lrMatch.Groups[REGEX_GROUP_YEAR].ToString();
                    // Padding example: month 3 and day 7 give '07.03.' followed by the four-digit
                    // year. If the text does not fully match, Value stays empty.
                    if (lsDay.Length.Equals(1))
                    {
                        lsDay = "0" + lsDay;
                    }
                    if (lsMonth.Length.Equals(1))
                    {
                        lsMonth = "0" + lsMonth;
                    }

                    Value = lsDay + "." + lsMonth + "."+ lsYear;
                }
            }
        }

        /// <summary>
        /// Time-adjust event. Value becomes HH:mm only when the text is exactly two-digit hours and
        /// minutes, so a time with seconds leaves it empty.
        /// </summary>
        public class cChangedTimeOmnipod : cEventMarkerOmnipod
        {
            public cChangedTimeOmnipod(GroupCollection poGroupCollection) : base(poGroupCollection, (int)eOmnipodMarkerType.CHANGED_TIME)
            {
                string lsTime = poGroupCollection[REGEX_GROUP_KEY_CHANGED_TIME].Value;
                var regex = new Regex("^" + REGEX_TIME + "$");
                var lrMatch = regex.Match(lsTime);
                if (lrMatch.Success == true)
                {
                    // The match guarantees both groups, so the result is the matched text
                    // rejoined, for example '08:15'.
                    this.Value = lrMatch.Groups[REGEX_GROUP_HOUR]?.ToString() + ":" + lrMatch.Groups[REGEX_GROUP_MINUTE]?.ToString();
                }
            }
        }

        /// <summary>
        /// Free-text marker. Text is everything after 'MARKER;' and may be empty or contain
        /// semicolons.
        /// </summary>
        public class cMarkerText : cMylifeEntry
        {
            public LocalDateTime EventDateTime { get; private set; }

            public string Text { get; private set; }

            public cMarkerText(GroupCollection poGroupCollection)
            {
                EventDateTime = ToLocalDateTime(poGroupCollection);
                Text = poGroupCollection["text"].Value;
            }
        }

        /// <summary>
        /// Bolus calculation record: the delivered and calculated amounts as decimals, and the meal
        /// and correction parts as raw text.
        /// </summary>
        public class cCalculatedBolus : cMylifeEntry
        {
            public LocalDateTime EventDateTime { get; private set; }
            public decimal RealBolus { get; private set; }
            public decimal CalculatedBolus { get; private set; }
            public string CalculatedMealBolus { get; private set; }
            public string CalculatedCorrectionBolus { get; private set; }
            public eBolusType BolusType { get; private set; }

            public cCalculatedBolus(GroupCollection poGroupCollection)
            {
                this.EventDateTime = ToLocalDateTime(poGroupCollection);
                RealBolus = ToDecimal(poGroupCollection, "realBolus");
                CalculatedBolus = ToDecimal(poGroupCollection, "calculatedBolus");
                CalculatedMealBolus = poGroupCollection["calculatedMealBolus"].Value;
                CalculatedCorrectionBolus = poGroupCollection["calculatedCorrectionBolus"].Value;
                determineBolusType();
            }

            /// <summary>
            /// Classifies the bolus by which raw parts are non-empty: both gives
            /// MealWithCorrection, only meal gives Meal, only correction gives Correction, and
            /// neither gives Unknown. The text is not parsed, so a part of '0' still counts as
            /// present.
            /// </summary>
            private void determineBolusType()
            {
                bool lbMealBolus = (CalculatedMealBolus != null && CalculatedMealBolus.Length > 0);
                bool lbCorrectionBolus = (CalculatedCorrectionBolus != null && CalculatedCorrectionBolus.Length > 0);

                if (lbMealBolus == true && lbCorrectionBolus == true)
                {
                    BolusType = eBolusType.MealWithCorrection;
                }
                else if (lbMealBolus == true)
                {
                    BolusType = eBolusType.Meal;
                }
                else if (lbCorrectionBolus == true)
                {
                    BolusType = eBolusType.Correction;
                }
                else
                {
                    BolusType = eBolusType.Unknown;
                }
            }
        }
    }
}
