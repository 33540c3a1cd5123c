/*
 * Turns a device upload and the bolus calculator settings into the two table models for the pump
 * settings part of the report. GetBasalRateTable reads the active program name, the device data
 * and the two named basal programs, and it reads the bolus and basal caps only for certain
 * settings service versions. GetBolusSettingsTable formats each scalar setting as display text,
 * shows a placeholder for unset values, and converts the target, correction factor and carb ratio
 * lists into detail values. The two methods share no state and can be called in any order, and
 * each returns null when its input is missing.
 */
using System;
using System.Globalization;
using System.Linq;
using Valrolin.mylife.Client.DeviceImport.QuarovoPump;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.BoluscalcSettings;
using Valrolin.mylife.Client.Entities.Constants;
using Valrolin.mylife.Client.PDFReport.Model.PumpSettings;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tools;

namespace Valrolin.mylife.Client.PDFReport
{
    public class cPumpSettingsGatherer : IPumpSettingsGatherer
    {
        /// <summary>
        /// Shown in place of a value that is zero, null or not recognized.
        /// </summary>
        private const string UI_EMPTY_PLACEHOLDER = "---";

        /// <summary>
        /// Returns null for a null upload; otherwise the returned table always has non-null program
        /// entry lists for both programs, though either may be empty.
        /// </summary>
        public iBasalRateTable GetBasalRateTable(cDeviceUpload poLastImport, cDateTimeService poDatetimeService)
        {
            if (poLastImport == null)
            {
                return null;
            }

            var lccolLppBasalPrograms = poLastImport?.BasalPrograms;

            // Programs are matched by their exact name constant, and if several programs share a
            // name only the first one is used.
            var loBasalProgramA = lccolLppBasalPrograms?.FirstOrDefault(poProg => poProg.BasalProgramName == cQuarovoPumpImportEntry.BASAL_PROGRAM_A);
            var loBasalProgramB = lccolLppBasalPrograms?.FirstOrDefault(poProg => poProg.BasalProgramName == cQuarovoPumpImportEntry.BASAL_PROGRAM_B);

            var ltSettingsServiceVersion = poLastImport?.SettingsServiceVersion;

            // The flag is 1 only when the settings service version equals one of the two listed
            // constants; any other version, or an empty or missing one, gives 0 and the caps stay
            // null.
            var lbBolusCapExisting = (
                                        string.IsNullOrWhiteSpace(ltSettingsServiceVersion) == false
                                        && (
                                            ltSettingsServiceVersion.Equals(cQuarovoPumpServiceVersions.SETTINGS_SERVICE_VERSION151)
                                            || ltSettingsServiceVersion.Equals(cQuarovoPumpServiceVersions.SETTINGS_SERVICE_VERSION152)
                                            )
                                     ) 
                                    ? 1 
                                    : 0;

            // Each daily sum adds the UnitsPerHour of the program's entries without weighting them
            // by duration, so entries of 0.5 and 0.7 give 1.2; a missing program gives a null sum.
            var loResult = new cBasalRateTable
            {
                BasalrateProgramm = poLastImport?.ActiveBasalProgramName,
                SumDailyBasalProfileA = loBasalProgramA?.BasalProgramEntries.Sum(loEntrie => loEntrie.UnitsPerHour),
                SumDailyBasalProfileB = loBasalProgramB?.BasalProgramEntries.Sum(loEntrie => loEntrie.UnitsPerHour),
                PumpName = poLastImport?.DeviceName,
                SerialNumber = poLastImport?.DeviceSerialNumber,                
                YpsopumpImportDateTime = ((DateTime?) poDatetimeService.InstantToDateTime(poLastImport.UploadDateTime)),

                BasalRateCAP = null,
                BolusIncStep = poLastImport?.YpsopumpSettings?.BolusIncStep,
                BolusAmountCAP = null,

                BasalProgramsA = new System.Collections.Generic.List<cBasalRateProgramEntry>(),
                BasalProgramsB = new System.Collections.Generic.List<cBasalRateProgramEntry>(),
            };

            // Both caps are filled together from the pump settings, and only when the version
            // check passed.
            if (lbBolusCapExisting != 0)
            {
                loResult.BolusAmountCAP = poLastImport.YpsopumpSettings.BolusAmountCap;
                loResult.BasalRateCAP = poLastImport.YpsopumpSettings.BasalRateCap;
            }

            // A program that is missing from the list leaves its entry list empty.
            if (poLastImport?.BasalPrograms != null)
            {
                // Entries are copied in list order into new objects with Time converted to a
                // TimeSpan; the lookup repeats the search done above and finds the same program.
                if (loBasalProgramA != null)
                foreach (var loEntry in lccolLppBasalPrograms.FirstOrDefault(poProg => poProg.BasalProgramName == cQuarovoPumpImportEntry.BASAL_PROGRAM_A).BasalProgramEntries)
                {
                    loResult.BasalProgramsA.Add
                    (
                        new cBasalRateProgramEntry
                        {
                            Time = loEntry.Time.ToTimeSpan(),
                            UnitsPerHour = loEntry.UnitsPerHour
                        }
                    );
                }

                // Program B is copied the same way as program A.
                if (loBasalProgramB != null)
                foreach (var loEntry in lccolLppBasalPrograms.FirstOrDefault(poProg => poProg.BasalProgramName == cQuarovoPumpImportEntry.BASAL_PROGRAM_B).BasalProgramEntries)
                {
                    loResult.BasalProgramsB.Add
                    (
                        new cBasalRateProgramEntry
                        {
                            Time = loEntry.Time.ToTimeSpan(),
                            UnitsPerHour = loEntry.UnitsPerHour
                        }
                    );
                }
            }

            return loResult;
        }

        /// <summary>
        /// Returns null when there are no settings or when they carry an empty PatientId; the unit
        /// and culture decide how glucose values and translated labels appear.
        /// </summary>
        public iBolusSettingsTable GetBolusSettingsTable(iFormatting poFormatting, cBoluscalcSettings poCurrentSettingsBolusCalc, eBloodGlucoseUnit peCurrentUnit, CultureInfo poCurrentCulture)
        {
            if (poCurrentSettingsBolusCalc == null || poCurrentSettingsBolusCalc.PatientId == Guid.Empty)
            {
                return null;
            }

            string ltMinimumBGForCalculationInMgPerDL = UI_EMPTY_PLACEHOLDER;
            // The stored minimum is in mg/dL and is converted to the requested unit along with its
            // unit text; zero shows the placeholder.
            if (poCurrentSettingsBolusCalc.MinimumBGForCalculationInMgPerDL != decimal.Zero)
            {
                ltMinimumBGForCalculationInMgPerDL = sBloodGlucose.FromMgDl(poCurrentSettingsBolusCalc.MinimumBGForCalculationInMgPerDL)
                                                                  .AsTextWithUnit(peCurrentUnit, poFormatting);
            }

            string ltMaxBolusSuggestionInU = UI_EMPTY_PLACEHOLDER;
            if (poCurrentSettingsBolusCalc.MaxBolusInU != decimal.Zero)
            {
                // The formatted number is followed by the translated insulin unit label for the
                // given culture.
                ltMaxBolusSuggestionInU = poFormatting.GetFormattedDecimal(poCurrentSettingsBolusCalc.MaxBolusInU) + " " + MylifeTranslationDesigner.GetString("UnitsInsulin", poCurrentCulture);
            }

            string ltDurationOfInsulinActivityInMinutes = UI_EMPTY_PLACEHOLDER;
            // Null and zero both show the placeholder; any other value is formatted as hours and
            // minutes and followed by the translated Hours label.
            if (poCurrentSettingsBolusCalc.DurationOfInsulinActivityInMinutes != null 
                && poCurrentSettingsBolusCalc.DurationOfInsulinActivityInMinutes != 0)
            {
                ltDurationOfInsulinActivityInMinutes = poCurrentSettingsBolusCalc.DurationOfInsulinActivityInMinutes == null
                                                           ? UI_EMPTY_PLACEHOLDER
                                                           : poFormatting.GetMinutesInHoursAndMinutes(poCurrentSettingsBolusCalc.DurationOfInsulinActivityInMinutes) 
                                                             + " " + MylifeTranslationDesigner.GetString("Hours");
            }
            
            // Each list that is null or empty becomes a new empty list, so the table never holds
            // null lists. Otherwise every item is converted: target values use the glucose unit,
            // correction factors use the unit and the culture, and carb ratios use only the
            // culture.
            var loResult = new cBolusSettingsTable()
            {
                TargetBGList = poCurrentSettingsBolusCalc.TargetBG == null || !poCurrentSettingsBolusCalc.TargetBG.Any()
                                ? new System.Collections.Generic.List<cBolusCalcDetailValue>()
                                : poCurrentSettingsBolusCalc.TargetBG.ConvertAll(x => x.ToBolusCalcDetailView(poFormatting, peCurrentUnit)),

                CorrectionFactorList = poCurrentSettingsBolusCalc.CorrectionFactor == null || !poCurrentSettingsBolusCalc.CorrectionFactor.Any()
                                        ? new System.Collections.Generic.List<cBolusCalcDetailValue>()
                                        : poCurrentSettingsBolusCalc.CorrectionFactor.ConvertAll(x => x.ToBolusCalcDetailView(poFormatting, peCurrentUnit, poCurrentCulture)),

                InsulinToCarbsRatioList = poCurrentSettingsBolusCalc.ICRatio == null || !poCurrentSettingsBolusCalc.ICRatio.Any()
                                            ? new System.Collections.Generic.List<cBolusCalcDetailValue>()
                                            : poCurrentSettingsBolusCalc.ICRatio.ConvertAll(x => x.ToBolusCalcDetailView(poFormatting, poCurrentCulture)),

                MinimumBGForCalculationInMgPerDL = ltMinimumBGForCalculationInMgPerDL,
                MaxBolusSuggestionInU = ltMaxBolusSuggestionInU,
                DurationOfInsulinActivityInMinutes = ltDurationOfInsulinActivityInMinutes,
                IsActiveBolusCalc = poCurrentSettingsBolusCalc.UseSuggestedBolus,
                IobHandlingMode  = IobHandlingModeToStringConverter(poCurrentSettingsBolusCalc.IOBHandlingMode, poCurrentCulture)
            }; 

            return loResult;
        }

        /// <summary>
        /// Only the two subtract modes have translated labels, and every other enum value maps to
        /// the placeholder.
        /// </summary>
        private string IobHandlingModeToStringConverter(eIOBHandlingMode poIobHandlingMode, CultureInfo poCurrentCulture)
        {
            switch (poIobHandlingMode)
            {
                case eIOBHandlingMode.SubtractFromCorrectionAndMeal:
                    return MylifeTranslationDesigner.GetString("UI_SubtractFromCorrectionAndMeal", poCurrentCulture);
                case eIOBHandlingMode.SubtractFromCorrectionOnly:
                    return MylifeTranslationDesigner.GetString("UI_SubtractFromCorrection", poCurrentCulture);
                default:
                    return UI_EMPTY_PLACEHOLDER;
            }
        }
    }
}
