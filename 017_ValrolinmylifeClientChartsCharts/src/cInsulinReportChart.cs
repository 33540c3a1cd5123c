/*
 * Builds an insulin report inside an embedded browser chart. Prepare loads the report script,
 * clears the chart, pushes translated labels for week navigation, pie titles, pie slices and
 * weekday abbreviations, and then calls ExportChartData. ExportChartData sends the date range and
 * runs the statistics calculator over the event list. It then hands off to ExportInsulinData,
 * which joins the calculator's per-day results with basal and bolus sums worked out from the
 * events by a helper, producing the daily bar series and the summary pie data. The calculator
 * field is created in Prepare and read by every export method, so Prepare must run before any
 * export; OnChartDataChanged re-exports and redraws only once the chart is prepared.
 */
using NodaTime;
using Dorbetia.UI.SvgCharts.Helper;
using Dorbetia.UI.SvgCharts.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using Valrolin.mylife.Client.Charts.Charts.Models;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Services.Reports;
using Valrolin.mylife.Core.AppLanguage;

namespace Valrolin.mylife.Client.Charts.Charts
{
    /// <summary>
    /// BrowserControl, ChartData, IsPrepared and moChartData are not declared in this class and
    /// come from cMylifeChart.
    /// </summary>
    public class cInsulinReportChart : cMylifeChart
    {
        /// <summary>
        /// Holds the figures from the last Process call. ExportInsulinData and both Calculate
        /// methods read its Result, and it stays null until Prepare creates it.
        /// </summary>
        private cStatisticsCalculator moStatsCalculator;

        public override void Prepare()
        {
            base.Prepare();

            moStatsCalculator = new cStatisticsCalculator();

            // The adapter script is loaded from the assembly resource first, because every
            // InsulinReport and ChartAdapter call that follows invokes functions by those names.
            base.BrowserControl.AddAssemblyScript("Valrolin.mylife.Client.Charts", "Valrolin.mylife.Client.Charts.ChartAdapters.insulin_report.js");

            //reset chart before any drawing
            base.BrowserControl.ExecuteScript("InsulinReport.clearChart();");

            //prepare the DOM
            //2.0, required for daypicker translations
            var previousWeekTranslation = $"< {MylifeTranslationDesigner.GetJSEncodedString("PreviousWeek")}";
            // Each translation is placed inside single quotes in the script text, so it goes
            // through GetJSEncodedString before being inlined. '<' goes before the previous-week
            // text and '>' goes after the next-week text.
            base.BrowserControl.ExecuteScript($"ChartAdapter.setLabel('LBL_PREV_WEEK', '{previousWeekTranslation}');");

            var nextWeekTranslation = $"{MylifeTranslationDesigner.GetJSEncodedString("NextWeek")} >";
            base.BrowserControl.ExecuteScript($"ChartAdapter.setLabel('LBL_NEXT_WEEK', '{nextWeekTranslation}');");

            base.BrowserControl.ExecuteScript($"ChartAdapter.setLabel('TITLE_INSULIN_PIE', '{MylifeTranslationDesigner.GetJSEncodedString("InsulindeliveryNoUnits")}');");
            base.BrowserControl.ExecuteScript($"ChartAdapter.setLabel('TITLE_BOLUS_TYPE_PIE', '{MylifeTranslationDesigner.GetJSEncodedString("MealBolusTypes")}');");
            base.BrowserControl.ExecuteScript($"ChartAdapter.setLabel('TITLE_BOLUS_CALC_PIE', '{MylifeTranslationDesigner.GetJSEncodedString("BolusCalculatorOverriding")}');");

            base.BrowserControl.ExecuteScript($"ChartAdapter.setLabel('LBL_PIE_BOLUS', '{MylifeTranslationDesigner.GetJSEncodedString("Bolus")}');");
            base.BrowserControl.ExecuteScript($"ChartAdapter.setLabel('LBL_PIE_BASAL', '{MylifeTranslationDesigner.GetJSEncodedString("Basal")}');");
            base.BrowserControl.ExecuteScript($"ChartAdapter.setLabel('LBL_PIE_MEAL_BOLUS', '{MylifeTranslationDesigner.GetJSEncodedString("MealBolusOnly")}');");
            base.BrowserControl.ExecuteScript($"ChartAdapter.setLabel('LBL_PIE_CORR_BOLI', '{MylifeTranslationDesigner.GetJSEncodedString("CorrectionMealBolusCombined")}');");
            base.BrowserControl.ExecuteScript($"ChartAdapter.setLabel('LBL_PIE_CORR_BOLUS', '{MylifeTranslationDesigner.GetJSEncodedString("CorrectionBolusOnly")}');");
            base.BrowserControl.ExecuteScript($"ChartAdapter.setLabel('LBL_PIE_CALC_ANALOG', '{MylifeTranslationDesigner.GetJSEncodedString("BolusAnalogCalculator")}');");
            base.BrowserControl.ExecuteScript($"ChartAdapter.setLabel('LBL_PIE_CALC_INCREASED', '{MylifeTranslationDesigner.GetJSEncodedString("BolusIncreasedCalculator")}');");
            base.BrowserControl.ExecuteScript($"ChartAdapter.setLabel('LBL_PIE_CALC_DECREASED', '{MylifeTranslationDesigner.GetJSEncodedString("BolusDecreasedCalculator")}');");

            base.BrowserControl.ExecuteScript($"ChartAdapter.setLabel('LBL_PIE_TEMP_BASALDIFF', '{MylifeTranslationDesigner.GetJSEncodedString("TemporaryBasalRateChangesPlu")}');");
            base.BrowserControl.ExecuteScript($"ChartAdapter.setLabel('LBL_PIE_DELIVERY_SUSPEND', '{MylifeTranslationDesigner.GetJSEncodedString("InsulinDeliverySuspendPlu")}');");

            // These three labels are sent as literal text instead of going through the translation
            // lookup.
            base.BrowserControl.ExecuteScript($"ChartAdapter.setLabel('TITLE_TEST_PIE', 'Titel des T_Pies');");
            base.BrowserControl.ExecuteScript($"ChartAdapter.setLabel('LBL_PIE_TEST_BOLUS', 'Bolus Test');");
            base.BrowserControl.ExecuteScript($"ChartAdapter.setLabel('LBL_PIE_TEST_BASAL', 'Basal Test');");

            // The keys are the two-letter abbreviations Mo to So, and each one gets the translated
            // short day name.
            base.BrowserControl.ExecuteScript($"ChartAdapter.setLabel('Mo', '{MylifeTranslationDesigner.GetJSEncodedString("MondayShort")}');");
            base.BrowserControl.ExecuteScript($"ChartAdapter.setLabel('Di', '{MylifeTranslationDesigner.GetJSEncodedString("TuesdayShort")}');");
            base.BrowserControl.ExecuteScript($"ChartAdapter.setLabel('Mi', '{MylifeTranslationDesigner.GetJSEncodedString("WednesdayShort")}');");
            base.BrowserControl.ExecuteScript($"ChartAdapter.setLabel('Do', '{MylifeTranslationDesigner.GetJSEncodedString("ThursdayShort")}');");
            base.BrowserControl.ExecuteScript($"ChartAdapter.setLabel('Fr', '{MylifeTranslationDesigner.GetJSEncodedString("FridayShort")}');");
            base.BrowserControl.ExecuteScript($"ChartAdapter.setLabel('Sa', '{MylifeTranslationDesigner.GetJSEncodedString("SaturdayShort")}');");
            base.BrowserControl.ExecuteScript($"ChartAdapter.setLabel('So', '{MylifeTranslationDesigner.GetJSEncodedString("SundayShort")}');");

            base.BrowserControl.ExecuteScript($"ChartAdapter.setLabel('NO_DATA_TO_PLOT', '{MylifeTranslationDesigner.GetJSEncodedString("NoDataToPlot")}');");

            // Exporting at the end of Prepare gives the first render its data; OnChartDataChanged
            // reruns the export later.
            ExportChartData();
        }

        /// <summary>
        /// Sends the range to the script, fills the calculator result for that range, and then
        /// exports the insulin series that depend on that result.
        /// </summary>
        public override void ExportChartData()
        {
            var startSearchDate = ChartData.DateFrom;
            var endSearchDate = ChartData.DateTo;
            // The displayed range starts on the Monday of the week that contains DateFrom. For
            // example, a Wednesday DateFrom gives a display start two days earlier.
            var moInsulinReportDateStart = FindPreviousMonday(startSearchDate);

            base.BrowserControl.ExecuteScript($"InsulinReport.setDateFrom({cDateTimeHelper.ToUnixTime(startSearchDate)});");
            base.BrowserControl.ExecuteScript($"InsulinReport.setDateTo({cDateTimeHelper.ToUnixTime(endSearchDate)});");
            base.BrowserControl.ExecuteScript($"InsulinReport.setDisplayDateFrom({cDateTimeHelper.ToUnixTime(moInsulinReportDateStart)});");

            var calculationOptions = new cStatisticsCalculationOptions();
            calculationOptions.FilterSettings = ChartData.FilterSettings;
            calculationOptions.PreferredBloodGlucoseUnit = ChartData.UserPreferences.PreferredBloodGlucoseUnit;
            calculationOptions.PatientProfile = ChartData.PatientProfile;
            // The calculator bounds keep only the date parts, so any time of day in DateFrom or
            // DateTo is dropped and both ends count as whole, inclusive days.
            calculationOptions.InclusiveLower = new LocalDate(startSearchDate.Year, startSearchDate.Month, startSearchDate.Day);
            calculationOptions.InclusiveUpper = new LocalDate(endSearchDate.Year, endSearchDate.Month, endSearchDate.Day);
            calculationOptions.PreferredNutritionUnit = ChartData.UserPreferences.PreferredNutritionUnit;
            calculationOptions.SetOption(eStatisticsValue.BolusBasalRatePerDay);
            calculationOptions.SetOption(eStatisticsValue.BolusBasalRatePerDay);

            // Process fills Result for the inclusive range and takes CGM and pen mode into
            // account. ExportInsulinData reads that Result, so it has to be called after this
            // line.
            moStatsCalculator.Process(ChartData.EventList.ToArray(), calculationOptions, ChartData.DateTimeService,
                                        calculationOptions.InclusiveLower, calculationOptions.InclusiveUpper,
                                        ChartData.IsCGMMode, ChartData.IsPenMode);

            ExportInsulinData();

            base.BrowserControl.ExecuteScript($"InsulinReport.setDateFormat('{ChartData.UserPreferences.DateFormat}');");
        }

        /// <summary>
        /// Works in four passes: per-day basal and bolus sums from the events, one bar item per day
        /// from TotalInsulinAmountPerDay, basal values appended to those items, then bolus values
        /// appended. After that it computes the overall pie percentages.
        /// </summary>
        public void ExportInsulinData()
        {
            var moInsulinItemsTotal = new cSeriesItemList();



            // Groups events by local calendar day through DateTimeService, keyed by the ticks of
            // that day's midnight, with each list in time order. The lookups below build midnight
            // DateTimes from year, month and day, so their ticks match these keys.
            var eventsByDate = ChartData.EventList
                .GroupBy(g => ChartData.DateTimeService.InstantToDateTime(g.EventDateTime).Date)
                .ToDictionary(g => g.Key.Ticks, g => g.OrderBy(e => e.EventDateTime).ToList());

            var startSearchDate = ChartData.DateFrom;
            var endSearchDate = ChartData.DateTo;

            var helpers = new cInsulinReportCommon
            {
                ChartData = ChartData
            };

            // Passed by ref and kept between loop iterations, so each day's start interpolation
            // sees whatever the previous iteration left in it.
            cEvent lastEventBeforeCurrentDay = null;


            // Per-day sums and percentages, keyed by the ticks of the day's midnight, used by
            // every later pass.
            var results = new Dictionary<long, cInsulinDayByDayPieData>();



            // Bar items keyed by the Unix time of the day, which is how the basal and bolus passes
            // find the item to extend.
            var series = new Dictionary<long, cInsulinSeriesItem>();

            foreach (var item in moStatsCalculator.Result.TotalInsulinAmountPerDay)
            {
                var itemDate = new DateTime(item.Date.Year, item.Date.Month, item.Date.Day);

                // This is an exact tick comparison, so it only holds when DateFrom is midnight of
                // that day. A DateFrom with a time part never marks a first day, and the same
                // applies to isLastDay.
                var isFirstDay = itemDate.Ticks == startSearchDate.Ticks;
                var isLastDay = itemDate.Ticks == endSearchDate.Ticks;

                var prevDate = itemDate.AddDays(-1);
                var nextDate = itemDate.AddDays(1);

                // A day with no events gets an empty list instead of a failed dictionary lookup.
                var eventsToday = eventsByDate.ContainsKey(itemDate.Ticks) ? eventsByDate[itemDate.Ticks] : new List<cEvent>();
                var eventsYesterday = eventsByDate.ContainsKey(prevDate.Ticks) ? eventsByDate[prevDate.Ticks] : new List<cEvent>();
                var eventsTomorrow = eventsByDate.ContainsKey(nextDate.Ticks) ? eventsByDate[nextDate.Ticks] : new List<cEvent>();

                var isPenMode = ChartData.IsPenMode;

                // Today's list is already in time order from the grouping, while the neighbouring
                // days are sorted explicitly after filtering.
                var eventsToday_BasalRateOrdered = helpers.GetBasalRateEvents(eventsToday, isPenMode);
                var eventsYesterday_BasalRateOrdered = helpers.GetBasalRateEvents(eventsYesterday, isPenMode)
                                                                .OrderBy(e => e.EventDateTime).ToList();
                var eventsTomorrow_BasalRateOrdered = helpers.GetBasalRateEvents(eventsTomorrow, isPenMode)
                                                                .OrderBy(e => e.EventDateTime).ToList();



                // special case: interpolate from previous day
                if (!isPenMode)
                {
                    // Only in pump mode. eventsTomorrow and its basal list are passed by ref to
                    // the end-of-day call, so that call may replace them.
                    helpers.InterpolateToStartOfCurrentDay(ref lastEventBeforeCurrentDay, itemDate, isFirstDay,
                                                            eventsToday_BasalRateOrdered,
                                                            eventsYesterday_BasalRateOrdered);



                    // special case: interpolate to next day
                    helpers.InterpolateToEndOfCurrentDay(endSearchDate, eventsByDate, isLastDay, nextDate,
                                                          ref eventsTomorrow, isPenMode,
                                                          eventsToday_BasalRateOrdered,
                                                          ref eventsTomorrow_BasalRateOrdered);
                }

                var eventsToday_Bolus = helpers.GetBolusEvents(eventsToday);
                var result = helpers.CalculatePieData(itemDate, eventsToday_Bolus, eventsToday_BasalRateOrdered, isPenMode);
                // Dictionary.Add throws if the calculator reports the same date twice.
                results.Add(itemDate.Ticks, result);
            }

            foreach (var item in moStatsCalculator.Result.TotalInsulinAmountPerDay)
            {
                var itemDate = new DateTime(item.Date.Year, item.Date.Month, item.Date.Day);

                var x = cDateTimeHelper.ToUnixTime(item.DateAsDateTime);
                // DayOfWeek counts Sunday as 0, so subtracting 1 makes Monday 0. Sunday becomes -1
                // and is mapped to 6; Tuesday (2) becomes 1.
                var category = (int)item.DateAsDateTime.DayOfWeek - 1;

                if (category < 0)
                {
                    category = 6;
                }

                // totalLabel is the day's basal plus bolus sum rounded to two decimals, for
                // example 12.3 + 20.157 gives "32.46 U". The y and label lists start empty and are
                // filled by the next two passes.
                var serieItem = new cInsulinSeriesItem()
                {
                    x = x,
                    y = new List<decimal>(),
                    label = new List<string>(),
                    category = category,
                    totalLabel = Math.Round(results[itemDate.Ticks].totalBasalSum +  results[itemDate.Ticks].totalBolusSum, 2).ToString() + " U",
                    dayTitle = $"{ChartData.Formatting.GetShortDate(item.Date)} {ChartData.Formatting.GetShortDate(item.Date)}"
                };


                // The same item object sits in the lookup and in the list that is serialized, so
                // values added through series later appear in the output.
                series.Add(x, serieItem);
                moInsulinItemsTotal.ItemList.Add(serieItem);
            }



            foreach (var basalItem in moStatsCalculator.Result.BasalPerDay)
            {
                var itemDate = new DateTime(basalItem.Date.Year, basalItem.Date.Month, basalItem.Date.Day);

                long x = cDateTimeHelper.ToUnixTime(basalItem.DateAsDateTime);
                // The indexer throws if this date has no entry in results.
                var result = results[itemDate.Ticks];

                cInsulinSeriesItem serieItem;

                // Days without a bar item are skipped. Because basal runs before bolus, a day that
                // has both ends up with basal at index 0 and bolus at index 1.
                if (series.TryGetValue(x, out serieItem))
                {
                    ((List<decimal>)serieItem.y).Add((decimal)result.totalBasalSum);
                    ((List<string>)serieItem.label).Add(result.basalPercentage + " %");
                }
            }



            foreach (var bolusItem in moStatsCalculator.Result.BolusPerDay)
            {
                var itemDate = new DateTime(bolusItem.Date.Year, bolusItem.Date.Month, bolusItem.Date.Day);

                var x = cDateTimeHelper.ToUnixTime(bolusItem.DateAsDateTime);
                var result = results[itemDate.Ticks];

                cInsulinSeriesItem serieItem;

                if (series.TryGetValue(x, out serieItem))
                {
                    ((List<decimal>)serieItem.y).Add((decimal)result.totalBolusSum);
                    ((List<string>)serieItem.label).Add(result.bolusPercentage + " %");
                }
            }

            // Serialized only after all three passes, so every item carries its appended values.
            base.BrowserControl.ExecuteScript($"InsulinReport.setInsulinItems({moInsulinItemsTotal.Serialize()});");


            var bolusTypesTuple = CalculateBolusTypes();
            var calcSuggestionTuple = CalculateBolusSuggestion();


            double sumBolus = 0;

            foreach (var result in results.Values)
            {
                sumBolus += result.totalBolusSum;
            }


            double sumBasal = 0;

            foreach (var result in results.Values)
            {
                sumBasal += result.totalBasalSum;
            }

            decimal valPercentageBolus = new decimal(0);
            decimal valPercentageBasal = new decimal(0);

            // Both percentages stay 0 when there is no insulin at all. Otherwise only basal is
            // rounded and bolus is the remainder, so they add up to 100. For example, basal 30 and
            // bolus 20 give 60 and 40. Math.Round rounds a .5 share to even.
            if (sumBasal > default(double) || sumBolus > default(double))
            {
                valPercentageBasal = (decimal)Math.Round(sumBasal / (sumBolus + sumBasal) * 100);
                valPercentageBolus = 100 - valPercentageBasal;
            }


            var totalBolusInsulinPerDayInPct = moStatsCalculator.Result.AverageDailyBolusInsulinPct.Value;
            var totalBasalInsulinPerDayInPct = moStatsCalculator.Result.AverageDailyBasalInsulinPct.Value;

            // Item2 of the bolus-type tuple is the combined share and feeds correctionBoliPrc;
            // Item3 is the correction-only share and feeds correctionBolusPrc. The temporary-basal
            // label uses the translation as a format string and inserts the change count.
            var pieData = new cInsulinPieData
            {
                bolusPrc = valPercentageBolus,
                basalPrc = valPercentageBasal,
                mealBolusPrc = bolusTypesTuple.Item1,
                correctionBoliPrc = bolusTypesTuple.Item2,
                correctionBolusPrc = bolusTypesTuple.Item3,
                calcAnalogPrc = calcSuggestionTuple.Item1,
                calcIncrasedPrc = calcSuggestionTuple.Item2,
                calcDecreasedPrc = calcSuggestionTuple.Item3,
                tempBasalDiffLbl = string.Format(MylifeTranslationDesigner.GetJSEncodedString("TemporaryBasalRateChangesPlu"), moStatsCalculator.Result.TemporaryBasalChangesCount),
                deliverySuspendLbl = string.Format(MylifeTranslationDesigner.GetJSEncodedString("InsulinDeliverySuspendPlu"), 0)
            };

            base.BrowserControl.ExecuteScript($"InsulinReport.setPieData({pieData.Serialize()});");
        }

        /// <summary>
        /// Returns the share of each labelled entry in the total, in the order meal, combined,
        /// correction. Every label must be one of the three exact strings, or an exception is
        /// thrown. A label that is absent stays 0.
        /// </summary>
        private Tuple<int, int, int> CalculateBolusTypes()
        {
            var sum = new decimal(0);

            foreach (var item in moStatsCalculator.Result.MealBoliStatistics)
            {
                sum += item.Value;
            }

            var mealBoliPercentage = 0;
            var combinedBoliPercentage = 0;
            var correctionBoliPercentage = 0;

            foreach (var item in moStatsCalculator.Result.MealBoliStatistics)
            {
                switch (item.Label)
                {
                    case "Meal bolus":
                        // Convert.ToInt32 rounds each share on its own, with .5 going to even, so
                        // the three need not add up to 100. Values 3, 1, 1 give 60, 20, 20, but 1,
                        // 1, 1 give 33 each.
                        mealBoliPercentage = Convert.ToInt32((item.Value / sum) * new decimal(100));
                        break;
                    case "Correction boli":
                        correctionBoliPercentage = Convert.ToInt32((item.Value / sum) * new decimal(100));
                        break;
                    case "Combined bolus":
                        combinedBoliPercentage = Convert.ToInt32((item.Value / sum) * new decimal(100));
                        break;
                    default:
                        throw new Exception("Unknown meal boli statistic label.");
                }
            }

            return new Tuple<int, int, int>(mealBoliPercentage, combinedBoliPercentage, correctionBoliPercentage);
        }

        /// <summary>
        /// Same pattern for calculator overrides, returned in the order analog, increased,
        /// decreased. Any other label throws.
        /// </summary>
        private Tuple<int, int, int> CalculateBolusSuggestion()
        {
            var sum = new decimal(0);

            foreach (var item in moStatsCalculator.Result.CalculatorOverwritesStatistics)
            {
                sum += item.Value;
            }

            var analogSuggestionPercentage = 0;
            var increasedSuggestionPercentage = 0;
            var decreasedSuggestionPercentage = 0;

            foreach (var item in moStatsCalculator.Result.CalculatorOverwritesStatistics)
            {
                switch (item.Label)
                {
                    case "Analog to Calculator":
                        analogSuggestionPercentage = Convert.ToInt32((item.Value / sum) * new decimal(100));
                        break;
                    case "Increased to Calculator":
                        increasedSuggestionPercentage = Convert.ToInt32((item.Value / sum) * new decimal(100));
                        break;
                    case "Decreased to Calculator":
                        decreasedSuggestionPercentage = Convert.ToInt32((item.Value / sum) * new decimal(100));
                        break;
                    default:
                        throw new Exception("Unknown calculator overwrites statistic label.");
                }
            }

            return new Tuple<int, int, int>(analogSuggestionPercentage, increasedSuggestionPercentage, decreasedSuggestionPercentage);
        }

        /// <summary>
        /// Keeps the time of day and steps back to Monday of the same Monday-based week. Monday
        /// returns itself; Thursday (4) moves back 3 days; Sunday (0) is special-cased to move back
        /// 6 days instead of forward 1.
        /// </summary>
        private DateTime FindPreviousMonday(DateTime poStartDay)
        {
            if (poStartDay.DayOfWeek == DayOfWeek.Sunday)
            {
                return poStartDay.AddDays(-6);
            }
            else
            {
                return poStartDay.AddDays(-(int)(poStartDay.DayOfWeek) + 1);
            }
        }

        public override void OnChartDataChanged()
        {
            // Nothing happens before Prepare or without data, because the export needs the
            // calculator and the loaded script.
            if (IsPrepared && moChartData != null)
            {
                ExportChartData();
                RedrawChart(true);
            }
        }

        /// <summary>
        /// Clears and re-initializes the script-side report before the base redraw, passing
        /// ptAdoptData through unchanged.
        /// </summary>
        public void RedrawChart(bool ptAdoptData)
        {
            base.BrowserControl.ExecuteScript("InsulinReport.clearChart();");
            base.BrowserControl.ExecuteScript("InsulinReport.init();");
            base.RedrawChart(ptAdoptData);
        }
    }
}
