/*
 * Turns the bolus-calculator settings records for target glucose, correction factor and
 * carbohydrate ratio into cBolusCalcDetailValue rows for the PDF report. Each row holds display
 * text for the value and formatted start and end times. The time bounds are stored as tick counts;
 * only the time of day is kept from each, and it is formatted through iFormatting. Glucose-based
 * values are stored in mg/dL and rendered in the caller's unit, while the carbohydrate ratio is
 * shown as a plain number. A small helper converts a NodaTime LocalTime into a TimeSpan.
 */
using NodaTime;
using System;
using System.Globalization;
using Valrolin.mylife.Client.Entities.BoluscalcSettings;
using Valrolin.mylife.Client.PDFReport.Model.PumpSettings;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tools;

namespace Valrolin.mylife.Client.PDFReport
{
    internal static class cExtensions
    {
        #region BolusCalc

        /// <summary>
        /// The stored target is always in mg/dL. It is wrapped in sBloodGlucose so AsTextWithUnit
        /// can render it in peCurrentUnit with its unit label.
        /// </summary>
        public static cBolusCalcDetailValue ToBolusCalcDetailView(this cBoluscalcSettingsTargetBG poSelf, iFormatting poFormatting, eBloodGlucoseUnit peCurrentUnit)
        {
            sBloodGlucose loTargetBGInMgDl = sBloodGlucose.FromMgDl(poSelf.TargetBGValueInMgPerDl);
            string             lsValueWithUnit = loTargetBGInMgDl.AsTextWithUnit(peCurrentUnit, poFormatting);


            // Only Hour, Minute and Second are read from these DateTimes, so the date part of the
            // ticks and any fractions of a second are dropped. Tick counts outside the DateTime
            // range throw ArgumentOutOfRangeException here.
            DateTime         loStartTime = new DateTime(poSelf.TargetBGStartTimeAsTicks);
            DateTime         loEndTime = new DateTime(poSelf.TargetBGEndTimeAsTicks);
            cBolusCalcDetailValue loView = new cBolusCalcDetailValue
                                       {
                                               Value     = lsValueWithUnit,
                                               StartTime = poFormatting.GetFormattedTime(new LocalTime(loStartTime.Hour, loStartTime.Minute, loStartTime.Second)),
                                               EndTime   = poFormatting.GetFormattedTime(new LocalTime(loEndTime.Hour,   loEndTime.Minute,   loEndTime.Second))
                                       };

            return loView;
        }

        /// <summary>
        /// Follows the same path as the target overload, but the value is glucose per unit of
        /// insulin, so a translated insulin label is appended after a slash.
        /// </summary>
        public static cBolusCalcDetailValue ToBolusCalcDetailView(this cBoluscalcSettingsCorrectionFactor poSelf, iFormatting poFormatting, eBloodGlucoseUnit peCurrentUnit,
                                                               CultureInfo poCurrentCulture)
        {
            sBloodGlucose loCorrectionFactorMgPerDl = sBloodGlucose.FromMgDl(poSelf.CorrectionFactorValueInMgPerDlPerU);
            string             lsValueWithUnit = loCorrectionFactorMgPerDl.AsTextWithUnit(peCurrentUnit, poFormatting);
            lsValueWithUnit += String.Format("/{0}", MylifeTranslationDesigner.GetString("UnitsInsulin", poCurrentCulture));


            DateTime         loStartTime = new DateTime(poSelf.CorrectionFactorStartTimeAsTicks);
            DateTime         loEndTime = new DateTime(poSelf.CorrectionFactorEndTimeAsTicks);
            cBolusCalcDetailValue loView = new cBolusCalcDetailValue
                                       {
                                               Value     = lsValueWithUnit,
                                               StartTime = poFormatting.GetFormattedTime(new LocalTime(loStartTime.Hour, loStartTime.Minute, loStartTime.Second)),
                                               EndTime   = poFormatting.GetFormattedTime(new LocalTime(loEndTime.Hour,   loEndTime.Minute,   loEndTime.Second))
                                       };

            return loView;
        }

        /// <summary>
        /// The ratio is in grams of carbohydrate and is not tied to a glucose unit, so it takes no
        /// eBloodGlucoseUnit.
        /// </summary>
        public static cBolusCalcDetailValue ToBolusCalcDetailView(this cBoluscalcSettingsICRatio poSelf, iFormatting poFormatting, CultureInfo poCurrentCulture)
        {
            // "N1" gives one decimal place with the culture's separators. For example, 12.5 shows
            // as "12.5" in en-US and "12,5" in de-DE, and 1500 shows as "1,500.0" in en-US.
            string lsValueWithUnit = poSelf.ICRatioValueInGCarbs.ToString("N1", poCurrentCulture);
            lsValueWithUnit += String.Format(" {0}", MylifeTranslationDesigner.GetString("CarbsPerInsulin", poCurrentCulture));


            DateTime         loStartTime = new DateTime(poSelf.ICRatioStartTimeAsTicks);
            DateTime         loEndTime = new DateTime(poSelf.ICRatioEndTimeAsTicks);
            cBolusCalcDetailValue loView = new cBolusCalcDetailValue
                                       {
                                               Value     = lsValueWithUnit,
                                               StartTime = poFormatting.GetFormattedTime(new LocalTime(loStartTime.Hour, loStartTime.Minute, loStartTime.Second)),
                                               EndTime   = poFormatting.GetFormattedTime(new LocalTime(loEndTime.Hour,   loEndTime.Minute,   loEndTime.Second))
                                       };

            return loView;
        }

        #endregion


        /// <summary>
        /// The result is the time of day as a duration from midnight, so it falls between zero and
        /// just under one day.
        /// </summary>
        public static TimeSpan ToTimeSpan(this LocalTime poSelf)
        {
            // Sub-second precision in the LocalTime is dropped. For example, 07:30:15.5 becomes
            // 07:30:15.
            return new TimeSpan(poSelf.Hour, poSelf.Minute, poSelf.Second);
        }
    }
}
