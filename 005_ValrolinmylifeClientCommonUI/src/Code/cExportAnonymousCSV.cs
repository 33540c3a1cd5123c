/*
 * Builds an anonymised export for one patient and writes it as two UTF-8 files in an Export folder
 * under the patient preferences path. The first is a semicolon-separated logbook of the last two
 * years of non-deleted events. The second is a settings text for the pump and OmniPod uploads from
 * the same window. CreateCSVFiles is the entry point: it works out the two-year window, queries
 * events and uploads newest first, and passes them to CreateLogBookCSV and CreateSettingsTxt,
 * which return whole file contents as strings. Each logbook event goes through a cEventPresenter
 * and a cExportLogbookPivotModel, and some device status events gain an English information text
 * decoded from the device message.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using GalaSoft.MvvmLight.Ioc;
using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Core.Logging;
using NodaTime;
using EventValuesCodec = Valrolin.mylife.Data.TypeConverters.EventValuesCodec;

namespace Valrolin.mylife.Client.CommonUI.Code
{
    public class cExportAnonymousCSV
    {

        /// <summary>
        /// Folder name appended to the patient preferences path, so both output files land side by
        /// side in it.
        /// </summary>
        private const string SUBDIR = "Export";
        /// <summary>
        /// The timestamp is precise to the minute. A second export with the same prefix in the same
        /// minute overwrites the earlier file, because WriteFile opens it with FileMode.Create.
        /// </summary>
        private const string LOGBOOK_FILENAME_FORMAT = "{0}_Logbook_{1:yyMMddHHmm}.csv";
        private const string SETTINGS_FILENAME_FORMAT = "{0}_Settings_{1:yyMMddHHmm}.csv";

        /// <summary>
        /// All six services are set once by the constructor, which does no null checks. A missing
        /// one only fails inside CreateCSVFiles, where the exception is logged and shown.
        /// </summary>
        private iMessageService moMessageService;
        private cDateTimeService moDateTimeService;
        private iEventService moEventService;
        private IExecutionContext moExecutionContext;
        private iFormatting moFormatting;
        private iDeviceService moDeviceService;

        public cExportAnonymousCSV(iMessageService poMessageService, 
            cDateTimeService poDateTimeService, iEventService poEventService, IExecutionContext poExecutionContext, 
            iFormatting poFormatting, iDeviceService poDeviceService)
        {
            moMessageService = poMessageService;
            moDateTimeService = poDateTimeService;
            moEventService = poEventService;
            moExecutionContext = poExecutionContext;
            moFormatting = poFormatting;
            moDeviceService = poDeviceService;
        }

        #region private methods

        /// <summary>
        /// Formats with the invariant culture, so decimals use a dot whatever the user's locale and
        /// never clash with the semicolon separator. Called with only an empty format, it writes an
        /// empty line; the settings writers use this as a section break. Literal braces in a format
        /// are read as placeholders.
        /// </summary>
        private static StringBuilder AppendLine(StringBuilder poSB, string ptFormat = "", params object[] paParams)
        {
            return poSB.AppendLine(string.Format(CultureInfo.InvariantCulture, ptFormat, paParams));
        }

        /// <summary>
        /// Renders tri-state settings flags: null becomes "-", true becomes "On", false becomes
        /// "Off".
        /// </summary>
        private static string ToOnOff(bool? pbBool)
        {
            if (pbBool == null)
            {
                return "-";
            }
            else if (pbBool.Value == true)
            {
                return "On";
            }
            else
            {
                return "Off";
            }
        }

        /// <summary>
        /// Reduces a glucose value to its mg/dL number so the mg/dL-labelled formats can apply.
        /// Null passes through, and string.Format prints it as an empty cell.
        /// </summary>
        private static decimal? ToNullableDecimal(sBloodGlucose? poBloodGlucose)
        {
            if (poBloodGlucose == null)
            {
                return null;
            }
            else
            {
                return poBloodGlucose.Value.AsMgDl;
            }
        }

        /// <summary>
        /// Creates the folder on first use and replaces any existing file of the same name.
        /// Encoding.UTF8.GetBytes emits no byte order mark, so the file starts directly with the
        /// version header.
        /// </summary>
        private static void WriteFile(string ptDir, string ptFilename, string ptContent)
        {
            if (!Directory.Exists(ptDir))
            {
                Directory.CreateDirectory(ptDir);
            }

            using (FileStream loStream = new FileStream(Path.Combine(ptDir, ptFilename), FileMode.Create))
            {
                var byteArray = Encoding.UTF8.GetBytes(ptContent);
                loStream.Write(byteArray, 0, byteArray.Length);
            }
        }

        /// <summary>
        /// Every logbook field is quoted, and inner quotes are doubled.
        /// A null input throws here, so fields must come from the pivot model, which never
        /// holds null.
        /// </summary>
        private static string GetEscapedString(string ptString)
        {
            // Example: ab"c becomes "ab""c" once it is wrapped.
            var ptEsacpedString = ptString.Replace("\"", "\"\"");
            //wrapp the text with quotation marks
            var ptFormattedString = "\"" + ptEsacpedString + "\"";
            //remove all newlines, they are even within the doubleqoutes disrupting the csv
            return ptFormattedString.Replace(Environment.NewLine, "");
        }
        #endregion

        /// <summary>
        /// Returns the whole logbook text: a version line, a quoted column header, then one row per
        /// event in the order given (CreateCSVFiles passes them newest first). An empty sequence
        /// yields only the two header lines.
        /// </summary>
        public string CreateLogBookCSV(Guid poPatientId, IEnumerable<cEvent> poEvents2Years, string ptVersion)
        {

            // Values follow the user's preferred glucose and nutrition units; the preferences are
            // read once, before the loop.
            var peBloodGlucoseUnit = moExecutionContext.GetUserPreferences().PreferredBloodGlucoseUnit;
            eNutritionUnit peNutritionUnit = moExecutionContext.GetUserPreferences().PreferredNutritionUnit;

            // Event types are fetched once and shared by every presenter built in the loop.
            var paEventTypes = moEventService.GetPatientEventTypes(poPatientId);

            StringBuilder loSB = new StringBuilder();
            loSB.AppendLine("mylife Software V" + ptVersion);
            loSB.AppendLine("\"Day\";\"Date\";\"Time\";\"Event\";\"Value\";\"Unit\";\"Information\";\"Note\"");

            //events in the logbook
            foreach (var loEvent in poEvents2Years)
            {
                // The presenter formats the event. The pivot model then turns every empty field
                // into a single space, which GetEscapedString relies on.
                var loPivoteEntry = new cExportLogbookPivotModel(new cEventPresenter(loEvent, moFormatting, moDateTimeService, paEventTypes, peBloodGlucoseUnit, peNutritionUnit));
                // A non-null template below means device information gets appended, with
                // lcParameter supplying its arguments.
                string lcInformationFromDevice = null;
                object[] lcParameter = null;
                if (loEvent.EventTypeId == (int)eEventType.BatteryStatus)
                {
                    // TryDecode fills both the resource key and its parameter array. An unlisted
                    // key reaches default and adds nothing. Example: the voltage key with
                    // parameter 3012 gives "Battery voltage loaded: 3012 mV".
                    if (EventValuesCodec.cLocalizedMessageCodec.TryDecode(loEvent.InformationFromDevice, out var peResourceKey, out lcParameter))
                    {
                        switch (peResourceKey)
                        {
                            case EventValuesCodec.cLocalizedMessageCodec.eResourceKey.EventStatusInfoBatteryVoltage:
                                lcInformationFromDevice = "Battery voltage loaded: {0:0} mV";
                                break;
                            case EventValuesCodec.cLocalizedMessageCodec.eResourceKey.EventStatusInfoBatteryThresholds:
                                lcInformationFromDevice = "{0:0} / {1:0} / {2:0}";
                                break;
                            case EventValuesCodec.cLocalizedMessageCodec.eResourceKey.EventStatusInfoForce:
                                lcInformationFromDevice = "Force: {0:0} mN";
                                break;
                            case EventValuesCodec.cLocalizedMessageCodec.eResourceKey.EventStatusInfoLiPoVoltage:
                                lcInformationFromDevice = "LiPo voltage: {0:0} mV";
                                break;
                            case EventValuesCodec.cLocalizedMessageCodec.eResourceKey.EventStatusInfoOpenCircuitVoltage:
                                lcInformationFromDevice = "Battery open circuit voltage: {0:0} mV";
                                break;
                            default:
                                lcInformationFromDevice = null;
                                break;
                        }
                    }
                }
                else if (loEvent.EventTypeId == (int)eEventType.PrimingFinished)
                {
                    // The type check guards the cast. An event with this type id but a different
                    // class adds no text.
                    if (loEvent is cEventPrimingFinished)
                    {
                        lcInformationFromDevice = "Motion status: {0:0}";
                        lcParameter = new Object[] { ((cEventPrimingFinished)loEvent).MotionStatus };
                    }
                }
                else if (loEvent.EventTypeId == (int)eEventType.DeviceInformation)
                {
                    // Needs both the class check and a successful decode. The decoded key is not
                    // inspected, so any decodable message gets the force and motion template,
                    // which reads two parameters.
                    if (loEvent is cEventLocalizedInformation && EventValuesCodec.cLocalizedMessageCodec.TryDecode(loEvent.InformationFromDevice, out var peResourceKeyDeviceInformation, out lcParameter))
                    {
                        lcInformationFromDevice = "Force: {0:0} mN / Motion status: {1:0}";
                    }
                }
                string ptInformation = loPivoteEntry.Information;
                if (lcInformationFromDevice != null)
                {
                    // The pivot model's placeholder space counts as blank, so it is dropped rather
                    // than followed by a separator. Example: "Primed" plus motion status 2 gives
                    // "Primed, Motion status: 2", while " " gives "Motion status: 2".
                    if (string.IsNullOrWhiteSpace(ptInformation))
                    {
                        ptInformation = "";
                    }
                    else
                    { 
                        ptInformation += ", "; 
                    }
                    // No culture is passed here, unlike the settings helper; the templates use
                    // only whole-number formats.
                    ptInformation += string.Format(lcInformationFromDevice, lcParameter);
                    ptInformation = ptInformation.Trim();
                }

                // Eight quoted fields joined by semicolons, matching the header. EventIcon is not
                // exported.
                string ptLine =
                    GetEscapedString(loPivoteEntry.Day) + ";" +
                    GetEscapedString(loPivoteEntry.Date) + ";" +
                    GetEscapedString(loPivoteEntry.Time) + ";" +
                    GetEscapedString(loPivoteEntry.Event) + ";" +
                    GetEscapedString(loPivoteEntry.Value) + ";" +
                    GetEscapedString(loPivoteEntry.Unit) + ";" +
                    GetEscapedString(ptInformation) + ";" +
                    GetEscapedString(loPivoteEntry.UserComment);


                loSB.AppendLine(ptLine);

            }

            return loSB.ToString();
        }

        /// <summary>
        /// Writes one QuarovoPump upload: identity lines, a version-specific counter, general
        /// settings, then each basal profile with its daily total and timed entries.
        /// </summary>
        private string CreateSettingsYpsopump(cDeviceUpload poDeviceUpload, bool pbShowSerialNumber)
        {
            StringBuilder loSB = new StringBuilder();
            cYpsopumpSettings loQuarovoSettings = poDeviceUpload.YpsopumpSettings;

            // Hiding the serial keeps the export anonymous, and the placeholder keeps the cell
            // present.
            string lcSerialNumber = pbShowSerialNumber ? poDeviceUpload.DeviceSerialNumber : " n/a ";
            AppendLine(loSB, "QuarovoPump:;{0}", lcSerialNumber);
            AppendLine(loSB, "Data transferred on:;{0:dd.MM.yy / HH:mm}", moDateTimeService.GetAsLocalDateTime(poDeviceUpload.UploadDateTime));

            // Only the 15 and 11 settings classes produce a counter line; other settings objects
            // skip it.
            var loQuarovo15 = loQuarovoSettings as cQuarovoPumpSettings15;
            //sequene number
            if (loQuarovo15 != null)
            {
                AppendLine(loSB, "last event sequence number:;{0}", loQuarovo15.LastEventSequenceNumber);
            }
            else
            {
                var loQuarovoPump11 = loQuarovoSettings as cQuarovoPumpSettings11;
                if (loQuarovoPump11 != null)
                {
                    AppendLine(loSB, "last event counter number:;{0}", loQuarovoPump11.LastEventCounterNumber);
                }
            }


            AppendLine(loSB, "");
            AppendLine(loSB, "Settings");
            AppendLine(loSB, "Remaining device lifetime [days]; {0}", loQuarovoSettings.RemainingLifetime);
            AppendLine(loSB, "Bolus increment step [U]; {0}", loQuarovoSettings.BolusIncStep);
            AppendLine(loSB, "Active basal profile; {0}", poDeviceUpload.ActiveBasalProgramName);

            foreach (var loBasalProgram in poDeviceUpload.BasalPrograms)
            {
                AppendLine(loSB, "");
                AppendLine(loSB, "Basal rate profile {0}", loBasalProgram.BasalProgramName);
                // The format has three sections: positive, negative and zero. Example: 12.5 prints
                // "12.50 U", 0.125 prints "0.125 U", and zero or a negative total prints "-".
                AppendLine(loSB, "Daily basal: {0:0.00## U;-;-}", loBasalProgram.CalculateDailyBasal(false));
                AppendLine(loSB, "Time; U/h");
                foreach (var loBasalEntry in loBasalProgram.BasalProgramEntries)
                {
                    AppendLine(loSB, "{0:HH:mm}; {1:0.00##;-;-}", loBasalEntry.Time, loBasalEntry.UnitsPerHour);
                }
            }

            return loSB.ToString();
        }



        /// <summary>
        /// Writes one OmniPod upload in fixed sections separated by empty lines: basal, bolus,
        /// target and correction, correction factor, I:C ratio, alerts and meter settings.
        /// </summary>
        private string CreateSettingsOmnipod(cDeviceUpload poDeviceUpload, bool pbShowSerialNumber)
        {
            StringBuilder loSB = new StringBuilder();
            cOmnipodSettings loOmSettings = poDeviceUpload.OmnipodSettings;

            string lcSerialNumber = pbShowSerialNumber ? poDeviceUpload.DeviceSerialNumber : " n/a ";
            AppendLine(loSB, "mylife OmniPod:; {0}", lcSerialNumber);
            AppendLine(loSB, "Data transferred on:; {0:dd.MM.yy / HH:mm}", moDateTimeService.GetAsLocalDateTime(poDeviceUpload.UploadDateTime));

            AppendLine(loSB, "");
            AppendLine(loSB, "Basal settings");
            AppendLine(loSB, "Maximum basalrate; {0:0.00## U/h;0.00## U/h;-}", loOmSettings.MaximumBasalRate);
            // A missing type prints an empty cell instead of failing. The translation is requested
            // for the invariant culture, like the rest of the numbers.
            AppendLine(loSB, "Temporary basal rate function; {0}", loOmSettings.TempBasalType?.GetTranslation(System.Globalization.CultureInfo.InvariantCulture) ?? "");
            AppendLine(loSB, "Active basal profile; {0}", poDeviceUpload.ActiveBasalProgramName);

            foreach (var loBasalProgram in poDeviceUpload.BasalPrograms)
            {
                AppendLine(loSB, "");
                AppendLine(loSB, "Basal rate profile {0}", loBasalProgram.BasalProgramName);
                // This format has only two sections, unlike the pump writer: zero falls into the
                // first and prints "0.00 U", and only negatives print "-".
                AppendLine(loSB, "Daily basal: {0:0.00## U;-}", loBasalProgram.CalculateDailyBasal(false));
                AppendLine(loSB, "Time; U/h");
                foreach (var lobBasalEntry in loBasalProgram.BasalProgramEntries)
                {
                    AppendLine(loSB, "{0:HH:mm};{1:0.00##;-}", lobBasalEntry.Time, lobBasalEntry.UnitsPerHour);
                }
            }

            AppendLine(loSB, "");
            AppendLine(loSB, "Bolus settings");
            AppendLine(loSB, "Bolus increment; {0:0.00## U;0.00## U;-}", loOmSettings.BolusIncStep);
            AppendLine(loSB, "Maximum bolus; {0:0.00## U;0.00## U;-}", loOmSettings.MaximumBolus);
            AppendLine(loSB, "Extended Bolus; {0}", loOmSettings.ExtendedBolusType?.GetTranslation(System.Globalization.CultureInfo.InvariantCulture) ?? "");
            AppendLine(loSB, "Suggested bolus calculator settings; {0}", ToOnOff(loOmSettings.BolusCalculator));
            // A null minimum prints an empty cell, zero prints "-", and 90 prints "90 mg/dL".
            AppendLine(loSB, "Min. BG for calculation; {0:# mg/dL;# mg/dL;-}", ToNullableDecimal(loOmSettings.MinBGForCalculation));
            AppendLine(loSB, "Reverse correction; {0}", ToOnOff(loOmSettings.ReverseCorrection));
            AppendLine(loSB, "Duration of insulin action; {0:0.0## h;0.0## h;-}", loOmSettings.DurationOfInsulinAction);

            AppendLine(loSB, "");
            AppendLine(loSB, "Target and correction above mg/dL");
            AppendLine(loSB, "Time; Target:; Corr.above");
            foreach (var lobEntry in loOmSettings.TargetAndCorrectionAboveEntries)
            {
                // Targets are written in mg/dL whatever the user's preferred unit, matching the
                // section title.
                AppendLine(loSB, "{0:HH:mm};{1};{2}", lobEntry.Time, lobEntry.Target.AsMgDl, lobEntry.CorrectionAbove.AsMgDl);
            }

            AppendLine(loSB, "");
            AppendLine(loSB , "Correction factor mg/dL");
            AppendLine(loSB, "Time; Ratio");
            foreach (var lobEntry in loOmSettings.CorrectionFactorEntries)
            {
                AppendLine(loSB, "{0:HH:mm};{1}", lobEntry.Time, lobEntry.Ratio.AsMgDl);
            }

            AppendLine(loSB, "");
            AppendLine(loSB, "I:C ratio [g carb]");
            AppendLine(loSB, "Time; Ratio");
            foreach (var lobEntry in loOmSettings.ICRatioEntries)
            {
                // Carb grams with one to three decimals: 12.5 prints 12.5 and 10 prints 10.0.
                AppendLine(loSB, "{0:HH:mm};{1:0.0##}", lobEntry.Time, lobEntry.Nutrition.AsCarb);
            }

            AppendLine(loSB, "");
            AppendLine(loSB, "Alerts/Reminders");
            AppendLine(loSB, "BG reminders; {0}", ToOnOff(loOmSettings.BGReminders));
            AppendLine(loSB, "Expiration; {0:# h;# h;-}", loOmSettings.ExpireAlert);
            AppendLine(loSB, "Low Reservoir; {0:0.00## U;0.00## U;-}", loOmSettings.LowReservoir);
            // The negative section is a single space, so a negative value gives a blank-looking
            // cell, while zero prints "-".
            AppendLine(loSB, "Auto-off; {0:0.00## h; ;-}", loOmSettings.AutoOff);
            AppendLine(loSB, "Bolus reminders; {0}", ToOnOff(loOmSettings.BolusReminders));
            AppendLine(loSB, "Program reminders; {0}", ToOnOff(loOmSettings.ProgramReminders));
            AppendLine(loSB, "Confidence reminders; {0}", ToOnOff(loOmSettings.ConfidenceReminders));

            AppendLine(loSB, "");
            AppendLine(loSB, "BG meter settings");
            AppendLine(loSB, "BG Sound; {0}", ToOnOff(loOmSettings.BGSound));
            AppendLine(loSB, "Lower limit for BG goal; {0:# mg/dL;# mg/dL;-}", ToNullableDecimal(loOmSettings.BGGoalLow));
            AppendLine(loSB, "Upper limit for BG goal; {0:# mg/dL;# mg/dL;-}", ToNullableDecimal(loOmSettings.BGGoalUp));

            return loSB.ToString();
        }

        /// <summary>
        /// Only QuarovoPump and OmniPod uploads produce output. Other device types are skipped without
        /// a trace, so the file may hold only the version header.
        /// </summary>
        private string CreateSettingsTxt(Guid poPatientId, IEnumerable<cDeviceUpload> poUplaods2YearSorted, bool pbShowSerialNumber, string ptVersion)
        {
            StringBuilder loSB = new StringBuilder();
            loSB.AppendLine("mylife Software V" + ptVersion);
            loSB.AppendLine();
            //settings 
            foreach (var loDeviceUpload in poUplaods2YearSorted)
            {
                switch (loDeviceUpload.DeviceTypeId)
                {
                    case (int)eDeviceType.Pump:
                        // Each device block already ends with a newline and AppendLine adds
                        // another, so blocks are separated by an empty line.
                        loSB.AppendLine(CreateSettingsYpsopump(loDeviceUpload, pbShowSerialNumber));
                        break;
                    case (int)eDeviceType.OmniPod:
                        loSB.AppendLine(CreateSettingsOmnipod(loDeviceUpload, pbShowSerialNumber));
                        break;
                }
            }

            return loSB.ToString();
        }

        /// <summary>
        /// Builds both exports for the patient and writes them. Any exception is logged and shown
        /// instead of propagating, so the caller cannot tell whether files were written. The
        /// logbook may already be on disk when the settings step fails.
        /// </summary>
        public void CreateCSVFiles(Guid poPatientID, string ptFilePrefix, bool pbShowSerialNumber, string ptVersion)
        {
            try
            {
                // One timestamp feeds both names, so the logbook and settings files of a run pair
                // up.
                var loNow = DateTime.Now;
                string lcLogbookFilename = string.Format(LOGBOOK_FILENAME_FORMAT, ptFilePrefix, loNow);
                string lcSettingsFilename = string.Format(SETTINGS_FILENAME_FORMAT, ptFilePrefix, loNow);
                var loInstant = moDateTimeService.Now;
                var loLocalDateTime = moDateTimeService.GetAsLocalDateTime(loInstant);
                // The window starts two years before the current local time. Events are bounded by
                // local dates, and uploads by the exact instant converted back from that local
                // time.
                var loLocalDateTime2YearsAgo = loLocalDateTime.PlusYears(-2);
                var loInstant2YearsAgo = moDateTimeService.ConvertToInstant(loLocalDateTime2YearsAgo);

                // Deleted events are excluded, and both sequences are ordered newest first. The
                // ordering is deferred until the writers enumerate them.
                var loEvents2Years = moEventService.GetEventsMatching(poPatientID, loLocalDateTime2YearsAgo.Date, loLocalDateTime.Date, loEvent => !loEvent.Deleted).OrderByDescending(loEvent => loEvent.EventDateTime);
                var loUploads2YearSorted = moDeviceService.GetDeviceUploads(poPatientID, loDeviceUpload => loDeviceUpload.UploadDateTime > loInstant2YearsAgo).OrderByDescending(loUpload => loUpload.UploadDateTime);
                var lcCSVFilename = Path.Combine(moExecutionContext.GetUserPreferences().PatientPreferencesPath, SUBDIR);
                WriteFile(lcCSVFilename, lcLogbookFilename, CreateLogBookCSV(poPatientID, loEvents2Years, ptVersion));

                //settings
                var lcSettingsTxt = CreateSettingsTxt(poPatientID, loUploads2YearSorted, pbShowSerialNumber, ptVersion);
                if (lcSettingsTxt != null)
                {
                    WriteFile(lcCSVFilename, lcSettingsFilename, lcSettingsTxt);
                }
            }
            catch (Exception ex)
            {
                aLogger.LogException(this, ex);
                moMessageService.DisplayException(ex, true);
            }
        }
    }
}
