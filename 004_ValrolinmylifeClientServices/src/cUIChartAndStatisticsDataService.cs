/*
 * Tells report, chart and dashboard views which statistics and event type codes they need, and
 * runs statistics and logbook calculations over event lists. Every list method builds a new list
 * on each call, so a caller can change its copy without affecting other views.
 * GetStatisticsResultsFor copies its arguments into a cStatisticsCalculationOptions and runs a
 * fresh cStatisticsCalculator. The DateTime overloads convert their dates to LocalDate through the
 * date-time service and then call the LocalDate overloads. The formatting object and date-time
 * service from the constructor are shared by all calculations.
 */
using Valrolin.mylife.Client.Entities;
using NodaTime;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Services.Reports;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Time;
using Valrolin.mylife.Core.Common.Tools;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valrolin.mylife.Client.Services
{
    public class cUIChartAndStatisticsDataService : iUIChartAndStatisticsDataService
    {
        private iFormatting moFormatting;
        private cDateTimeService moDateTimeService;

        public cUIChartAndStatisticsDataService(iFormatting poFormatting, cDateTimeService poDateTimeService)
        {
            moDateTimeService = poDateTimeService;
            moFormatting = poFormatting;
        }

        /// <summary>
        /// The overall view asks for BG counts, averages, ranges, variability, HbA1c and CGM
        /// figures, but not distribution, hourly median or AGP ranges.
        /// </summary>
        public List<eStatisticsValue> GetStatisticTypesForOverallView()
        {
            return new List<eStatisticsValue>
            {
                eStatisticsValue.BgReadingsCount,
                eStatisticsValue.BgAverageReadingsPerDay,
                eStatisticsValue.BgAverageValue,
                eStatisticsValue.BolusBasalRatePerDay,
                eStatisticsValue.BgRanges,
                eStatisticsValue.BgStdDev,
                eStatisticsValue.HbA1c,
                eStatisticsValue.CoefficientOfVariation,
                eStatisticsValue.NumberOfDays,
                eStatisticsValue.TimeCGMActive,
                eStatisticsValue.GMI
            };
        }

        /// <summary>
        /// Compared with the overall view, this adds BG distribution, the hourly median and AGP
        /// ranges.
        /// </summary>
        public List<eStatisticsValue> GetStatisticTypesForStandardDayView()
        {
            return new List<eStatisticsValue>
            {
               eStatisticsValue.BgDistribution,
               eStatisticsValue.BGMedianMiddlePerHour,
               eStatisticsValue.BgReadingsCount,
               eStatisticsValue.BgAverageReadingsPerDay,
               eStatisticsValue.BolusBasalRatePerDay,
               eStatisticsValue.BgAverageValue,
               eStatisticsValue.BgStdDev,
               eStatisticsValue.BgRanges,
               eStatisticsValue.AGPRanges,
               eStatisticsValue.HbA1c,
               eStatisticsValue.CoefficientOfVariation,
               eStatisticsValue.NumberOfDays,
               eStatisticsValue.TimeCGMActive,
               eStatisticsValue.GMI
            };
        }

        /// <summary>
        /// The two dates are used only to measure the span of the report and decide whether the
        /// extra types below are added.
        /// </summary>
        public List<int> GetEventTypesForOverallView(DateTime pdtDateFrom, DateTime pdtDateTo)
        {
            var loEventTypesInReport = new List<int>();

            // Manufacturer-specific blood glucose types come first, followed by the generic types.
            loEventTypesInReport.AddRange(cManufacturerEventTypes.GetBloodGlucoseEventTypes());
            loEventTypesInReport.Add(cEventType.BloodGlucose);
            loEventTypesInReport.Add(cEventType.Exercise_old);
            loEventTypesInReport.Add(cEventType.InsulinBolus);
            loEventTypesInReport.Add(cEventType.InsulinManualBolus);
            loEventTypesInReport.Add(cEventType.NutritionCarbohydrates);
            loEventTypesInReport.Add(12);
            loEventTypesInReport.Add(11);

            // TimeSpan.Days counts whole days only. Example: a span of 29 days and 23 hours gives
            // 29, so types 9 and 8 are added, while exactly 30 days leaves them out. A reversed
            // range gives a negative value and also adds them.
            if ((pdtDateTo - pdtDateFrom).Days < 30)
            {
                loEventTypesInReport.Add(9);
                loEventTypesInReport.Add(8);
            }

            return loEventTypesInReport;
        }

        /// <summary>
        /// Unlike the other views, the trend report includes both bolus-and-basal-rate types and no
        /// manufacturer blood glucose types.
        /// </summary>
        public List<int> GetEventTypesForTrendReport()
        {
            return new List<int>()
                {
                    cEventType.BolusAndBasalRate,
                    cEventType.BolusAndBasalRatePump,
                    cEventType.BloodGlucose,
                    cEventType.Exercise_old,
                    cEventType.InsulinBolus,
                    cEventType.NutritionCarbohydrates,
                    cEventType.InsulinManualBolus
                };
        }

        /// <summary>
        /// Returns the same event types, in the same order, as GetEventTypesForStandardDayView.
        /// </summary>
        public List<int> GetEventTypesForDistributionView()
        {
            var loEventTypesInReport = cManufacturerEventTypes.GetBloodGlucoseEventTypes().ToList();
            loEventTypesInReport.Add(cEventType.InsulinBolus);
            loEventTypesInReport.Add(cEventType.NutritionCarbohydrates);
            loEventTypesInReport.Add(cEventType.InsulinManualBolus);
            loEventTypesInReport.Add(cEventType.BloodGlucose);

            return loEventTypesInReport;
        }

        /// <summary>
        /// The literal 8 is included here without the range check used by the overall view.
        /// </summary>
        public List<int> GetEventTypesForInsulinReportPage()
        {
            return new List<int>
                   {
                       cEventType.Exercise_old,
                       cEventType.BloodGlucose,
                       cEventType.InsulinBolus,
                       cEventType.NutritionCarbohydrates,
                       cEventType.InsulinManualBolus,
                       8
                   };
        }

        /// <summary>
        /// The dashboard asks only for the two bolus-and-basal-rate event types.
        /// </summary>
        public List<int> GetEventTypesForDashboardPage()
        {
            return new List<int>
            {
                cEventType.BolusAndBasalRate,
                cEventType.BolusAndBasalRatePump
            };
        }

        /// <summary>
        /// The insulin report asks only for per-day insulin and carbohydrate statistics.
        /// </summary>
        public List<eStatisticsValue> GetStatisticTypesForInsulinReport()
        {
            return new List<eStatisticsValue>()
            {
                eStatisticsValue.BolusBasalRatePerDay,
                eStatisticsValue.CarbPerDay
            };
        }

        public List<eStatisticsValue> GetStatisticTypesForDistributionView()
        {
            return new List<eStatisticsValue>()
            {
                eStatisticsValue.BgReadingsCount,
                eStatisticsValue.BgAverageReadingsPerDay,
                eStatisticsValue.BgAverageValue,
                eStatisticsValue.BgStdDev,
                eStatisticsValue.BgRanges,
                eStatisticsValue.BgDistribution,
                eStatisticsValue.BolusBasalRatePerDay,
                eStatisticsValue.BGMedianMiddlePerHour,
                eStatisticsValue.CoefficientOfVariation,
                eStatisticsValue.HbA1c,
                eStatisticsValue.NumberOfDays,
                eStatisticsValue.TimeCGMActive,
                eStatisticsValue.GMI
            };
        }

        /// <summary>
        /// The dashboard asks for just three statistics: standard deviation, average and ranges.
        /// </summary>
        public List<eStatisticsValue> GetStatisticTypesForDashboardView()
        {
            return new List<eStatisticsValue>
            {
                eStatisticsValue.BgStdDev,
                eStatisticsValue.BgAverageValue,
                eStatisticsValue.BgRanges
            };
        }

        /// <summary>
        /// A new calculator is built on every call, so nothing carries over between requests. The
        /// returned result belongs to that calculator.
        /// </summary>
        public cStatisticsResult GetStatisticsResultsFor(
                cEvent[] paEvents,
                LocalDate pdtFrom,
                LocalDate pdtTo,
                eNutritionUnit peNutritionUnit,
                eBloodGlucoseUnit peBloodGlucoseUnit,
                cFilterSettings poFilterSettings,
                cPatientProfile poPatientProfile,
                string ptDateFormat,
                eTimeFormat peTimeFormat,
                List<eStatisticsValue> pcolStatisticsToCalculate,
                bool pbIsCGMMode,
                cUserPreferences poUserPreferences)
        {
            var loStatisticsCalculator = new cStatisticsCalculator();
            var loOptions = new cStatisticsCalculationOptions();
            loOptions.FilterSettings = poFilterSettings;
            loOptions.InclusiveLower = pdtFrom;
            loOptions.InclusiveUpper = pdtTo;
            loOptions.PreferredNutritionUnit = peNutritionUnit;
            loOptions.PreferredBloodGlucoseUnit = peBloodGlucoseUnit;
            loOptions.PatientProfile = poPatientProfile;
            loOptions.UserPreferenecs = poUserPreferences;
            loOptions.DateFormatString = ptDateFormat;
            loOptions.TimeFormat = peTimeFormat;
            loOptions.Formatting = moFormatting;
            // Only the statistics named in the list are switched on, one SetOption call per entry.
            // An empty list switches none on.
            foreach (var loStatisticsValue in pcolStatisticsToCalculate)
            {
                loOptions.SetOption(loStatisticsValue);
            }
            // The date-time service is set on the options and is also passed to Process directly.
            loOptions.DateTimeService = moDateTimeService;
            loStatisticsCalculator.Process(paEvents, loOptions, moDateTimeService, pdtFrom, pdtTo, pbIsCGMMode, false);
            return loStatisticsCalculator.Result;
        }

        public cStatisticsResult GetStatisticsResultsFor(
                cEvent[] paEvents,
                DateTime pdtFrom,
                DateTime pdtTo,
                eNutritionUnit peNutritionUnit,
                eBloodGlucoseUnit peBloodGlucoseUnit,
                cFilterSettings poFilterSettings,
                cPatientProfile poPatientProfile,
                string ptDateFormat,
                eTimeFormat peTimeFormat,
                List<eStatisticsValue> pcolStatisticsToCalculate,
                bool pbIsCGMMode,
                cUserPreferences poUserPreferences)
        {
            // Both dates are converted through the same service before delegating, so all the
            // other arguments pass through unchanged.
            return GetStatisticsResultsFor(paEvents, moDateTimeService.DateTimeToLocalDate(pdtFrom),
                moDateTimeService.DateTimeToLocalDate(pdtTo), peNutritionUnit, peBloodGlucoseUnit, poFilterSettings,
                poPatientProfile, ptDateFormat, peTimeFormat, pcolStatisticsToCalculate, pbIsCGMMode, poUserPreferences);
        }

        public Dictionary<LocalDate, cDayEventSortModel> GetLogbookViewData(DateTime poStart, DateTime poEnd, List<cEvent> pcolEvents, eBloodGlucoseUnit pePreferredBloodGlucoseUnit)
        {
            // Converts the DateTime bounds to local dates and calls the LocalDate overload.
            return GetLogbookViewData(moDateTimeService.DateTimeToLocalDate(poStart),
                moDateTimeService.DateTimeToLocalDate(poEnd), pcolEvents, pePreferredBloodGlucoseUnit);
        }

        public Dictionary<LocalDate, cDayEventSortModel> GetLogbookViewData(LocalDate poStart, LocalDate poEnd, List<cEvent> pcolEvents, eBloodGlucoseUnit pePreferredBloodGlucoseUnit)
        {
            // A new logbook calculator is built on every call, sharing this service's formatting
            // and date-time service.
            var loLogbookViewCalculator = new cLogbookLogbookViewCalculator(moFormatting, moDateTimeService);
            var loDayEventsForDayView = loLogbookViewCalculator.Start(poStart, poEnd, pcolEvents, pePreferredBloodGlucoseUnit, null);
            return loDayEventsForDayView;
        }

        /// <summary>
        /// Manufacturer blood glucose types, then bolus, carbohydrates, manual bolus and generic
        /// blood glucose. The same list is returned for the distribution view.
        /// </summary>
        public List<int> GetEventTypesForStandardDayView()
        {
            var loEventTypesInStandardDayView = cManufacturerEventTypes.GetBloodGlucoseEventTypes().ToList();
            loEventTypesInStandardDayView.Add(cEventType.InsulinBolus);
            loEventTypesInStandardDayView.Add(cEventType.NutritionCarbohydrates);
            loEventTypesInStandardDayView.Add(cEventType.InsulinManualBolus);
            loEventTypesInStandardDayView.Add(cEventType.BloodGlucose);

            return loEventTypesInStandardDayView;
        }
    }
}
