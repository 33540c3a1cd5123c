/*
 * Feeds an embedded browser chart script with translated labels and with insulin data split into
 * one item per calendar day. Prepare runs the base preparation, creates the statistics calculator,
 * loads the script and clears it, and pushes every label through ChartAdapter.setLabel. It ends by
 * calling ExportChartData. ExportChartData sends pen mode, the date range and the date format, and
 * runs the calculator over the whole event list. ExportInsulinDayByData then groups events by
 * local date, builds bolus, basal, pie and main-chart data for each day, and hands the whole list
 * to the script as one JSON literal. OnChartDataChanged repeats the export and redraw, but only
 * after Prepare has run.
 */
using Newtonsoft.Json;
using NodaTime;
using Dorbetia.UI.SvgCharts.Helper;
using Dorbetia.UI.SvgCharts.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using Valrolin.mylife.Client.Charts.Charts.Helper;
using Valrolin.mylife.Client.Charts.Charts.Models;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Services.Reports;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Client.Charts.Charts
{
    public class cInsulinDayByDayChart : cMylifeChart
    {

        #region Members
        /// <summary>
        /// Created in Prepare and used by ExportChartData, so ExportChartData needs Prepare to have
        /// run first. After Process, its results stay on this instance.
        /// </summary>
        private cStatisticsCalculator moStatsCalculator;
        #endregion Members

        #region Method: Prepare
        public override void Prepare()
        {
            base.Prepare();

            this.moStatsCalculator = new cStatisticsCalculator();

            // The script is added from the assembly resources before any ExecuteScript call in
            // this method. The clearChart call that follows then starts the chart from an empty
            // state before labels are set.
            this.BrowserControl.AddAssemblyScript("Valrolin.mylife.Client.Charts", "Valrolin.mylife.Client.Charts.ChartAdapters.insulin_report_day_by_day.js");
            this.BrowserControl.ExecuteScript("InsulinReportSingleDay.clearChart();");

            // Each setLabel call embeds a key and a text inside single-quoted JavaScript strings.
            // The text goes through GetJSEncodedString so it can sit inside those quotes. The
            // arrow characters are added outside the translation, before the previous-week text
            // and after the next-week text.
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "LBL_PREV_WEEK", "< " + MylifeTranslationDesigner.GetJSEncodedString("PreviousWeek") + ""));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "LBL_NEXT_WEEK", MylifeTranslationDesigner.GetJSEncodedString("NextWeek") + " >"));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "TITLE_INSULIN_PIE", MylifeTranslationDesigner.GetJSEncodedString("InsulindeliveryNoUnits")));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "TITLE_BOLUS_TYPE_PIE", MylifeTranslationDesigner.GetJSEncodedString("MealBolusTypes")));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "TITLE_BOLUS_CALC_PIE", MylifeTranslationDesigner.GetJSEncodedString("BolusCalculatorOverriding")));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "LBL_PIE_BOLUS", MylifeTranslationDesigner.GetJSEncodedString("Bolus")));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "LBL_PIE_BASAL", MylifeTranslationDesigner.GetJSEncodedString("Basal")));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "LBL_PIE_MEAL_BOLUS", MylifeTranslationDesigner.GetJSEncodedString("MealBolusOnly")));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "LBL_PIE_CORR_BOLI", MylifeTranslationDesigner.GetJSEncodedString("CorrectionMealBolusCombined")));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "LBL_PIE_CORR_BOLUS", MylifeTranslationDesigner.GetJSEncodedString("CorrectionBolusOnly")));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "LBL_PIE_CALC_ANALOG", MylifeTranslationDesigner.GetJSEncodedString("BolusAnalogCalculator")));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "LBL_PIE_CALC_INCREASED", MylifeTranslationDesigner.GetJSEncodedString("BolusIncreasedCalculator")));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "LBL_PIE_CALC_DECREASED", MylifeTranslationDesigner.GetJSEncodedString("BolusDecreasedCalculator")));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "LBL_PIE_TEMP_BASALDIFF", MylifeTranslationDesigner.GetJSEncodedString("TemporaryBasalRateChangesPlu")));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "LBL_PIE_DELIVERY_SUSPEND", MylifeTranslationDesigner.GetJSEncodedString("InsulinDeliverySuspendPlu")));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "TITLE_TEST_PIE", "Titel des T_Pies"));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "LBL_PIE_TEST_BOLUS", "Bolus Test"));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "LBL_PIE_TEST_BASAL", "Basal Test"));
            // The weekday keys are passed as they stand, each paired with the translated short
            // name of one weekday, from Monday through Sunday.
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "Mo", MylifeTranslationDesigner.GetJSEncodedString("MondayShort")));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "Di", MylifeTranslationDesigner.GetJSEncodedString("TuesdayShort")));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "Mi", MylifeTranslationDesigner.GetJSEncodedString("WednesdayShort")));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "Do", MylifeTranslationDesigner.GetJSEncodedString("ThursdayShort")));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "Fr", MylifeTranslationDesigner.GetJSEncodedString("FridayShort")));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "Sa", MylifeTranslationDesigner.GetJSEncodedString("SaturdayShort")));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "So", MylifeTranslationDesigner.GetJSEncodedString("SundayShort")));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "LBL_ROW_HEADER_TIME", MylifeTranslationDesigner.GetJSEncodedString("Time")));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "LBL_ROW_HEADER_BOLUS", MylifeTranslationDesigner.GetJSEncodedString("Bolus")));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "LBL_ROW_HEADER_BASAL", MylifeTranslationDesigner.GetJSEncodedString("Basal")));

            // The AM and PM markers keep their translation only when the JS-encoded text is at
            // most four characters long. For example, a four-character translation is kept, and a
            // five-character one becomes "a.m." or "p.m.". Escape characters added by the encoding
            // count toward the length.
            var lsAM = MylifeTranslationDesigner.GetJSEncodedString("TimeAM");
            if (lsAM.Length > 4)
            {
                lsAM = "a.m.";
            }
            var lsPM = MylifeTranslationDesigner.GetJSEncodedString("TimePM");
            if (lsPM.Length > 4)
            {
                lsPM = "p.m.";
            }
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "LBL_AM", lsAM));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "LBL_PM", lsPM));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "NO_DATA_TO_PLOT", MylifeTranslationDesigner.GetJSEncodedString("NoDataToPlot")));

            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "TEMP_BASAL", MylifeTranslationDesigner.GetJSEncodedString("TemporaryBasalRate")));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "BASAL", MylifeTranslationDesigner.GetJSEncodedString("BasalRate")));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "EXTENDED_BOLUS", MylifeTranslationDesigner.GetJSEncodedString("BolusExtended")));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "COMBINED_BOLUS", MylifeTranslationDesigner.GetJSEncodedString("CombinedBolus")));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "TIME", MylifeTranslationDesigner.GetJSEncodedString("Time")));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "BOLUS", MylifeTranslationDesigner.GetJSEncodedString("Bolus")));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "BOLUS_AXIS_TITLE", MylifeTranslationDesigner.GetJSEncodedString("BolusUnit")));
            // The insulin axis title depends on ChartData.IsPenMode. Pen mode uses the single
            // InsulinUnit translation. Otherwise the title is the Insulin translation followed by
            // the UnitsPerHour translation in square brackets.
            string lsInsulinAxisTitle;
            if (ChartData.IsPenMode)
            {
                lsInsulinAxisTitle = MylifeTranslationDesigner.GetJSEncodedString("InsulinUnit");
            }
            else
            {
                lsInsulinAxisTitle = MylifeTranslationDesigner.GetJSEncodedString("Insulin") + " [" + MylifeTranslationDesigner.GetJSEncodedString("UnitsPerHour") + "]";
            }
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "INSULIN_AXIS_TITLE", lsInsulinAxisTitle));

            // Prepare ends with a full export, so a freshly prepared chart already holds its day
            // data before any redraw.
            this.ExportChartData();
        }
        #endregion Method: Prepare

        #region Method: ExportChartData
        public override void ExportChartData()
        {
            // The flag is written as a JavaScript boolean literal, so the script call receives
            // true or false rather than a string.
            this.BrowserControl.ExecuteScript("InsulinReportSingleDay.setPenMode(" + (this.ChartData.IsPenMode ? "true" : "false") + ");");
            DateTime loDateFrom = this.ChartData.DateFrom;
            DateTime loDateTo = this.ChartData.DateTo;
            // Both bounds are sent as Unix time numbers without quotes. The full DateTime values
            // are used here, time of day included.
            this.BrowserControl.ExecuteScript(string.Format("InsulinReportSingleDay.setDateFrom({0});", cDateTimeHelper.ToUnixTime(loDateFrom)));
            this.BrowserControl.ExecuteScript(string.Format("InsulinReportSingleDay.setDateTo({0});", cDateTimeHelper.ToUnixTime(loDateTo)));

            // The calculator bounds keep only the calendar date of DateFrom and DateTo, so the
            // time of day is dropped. Both ends are passed as inclusive bounds.
            var options = new cStatisticsCalculationOptions();
            options.FilterSettings = this.ChartData.FilterSettings;
            options.PreferredBloodGlucoseUnit = this.ChartData.UserPreferences.PreferredBloodGlucoseUnit;
            options.PatientProfile = this.ChartData.PatientProfile;
            options.InclusiveLower = new LocalDate(loDateFrom.Year, loDateFrom.Month, loDateFrom.Day);
            options.InclusiveUpper = new LocalDate(loDateTo.Year, loDateTo.Month, loDateTo.Day);
            options.PreferredNutritionUnit = this.ChartData.UserPreferences.PreferredNutritionUnit;
            options.SetOption(eStatisticsValue.BolusBasalRatePerDay);
            options.SetOption(eStatisticsValue.BolusBasalRatePerDay);
            // Runs over the complete event list, converted to an array, with the date-only bounds.
            // The CGM flag comes from ChartData, and the last argument is fixed to false.
            this.moStatsCalculator.Process(
                this.ChartData.EventList.ToArray(),
                options,
                this.ChartData.DateTimeService,
                options.InclusiveLower,
                options.InclusiveUpper,
                this.ChartData.IsCGMMode,
                false);

            // The date format from the user preferences is sent inside single quotes exactly as it
            // is stored.
            this.BrowserControl.ExecuteScript(string.Format("InsulinReportSingleDay.setDateFormat('{0}');", this.ChartData.UserPreferences.DateFormat));


            this.ExportInsulinDayByData();

        }

        /// <summary>
        /// Builds one cInsulinDayItem for every calendar day from the date of DateFrom up to
        /// DateTo. It serializes the list once and hands it to InsulinReportSingleDay.setDayData,
        /// then sends the time format.
        /// </summary>
        public void ExportInsulinDayByData()
        {
            var lstInsulinDayItems = new List<cInsulinDayItem>();

            var loDateFrom = this.ChartData.DateFrom;
            var loDateTo = this.ChartData.DateTo;

            // Events are grouped by their local date, converted through DateTimeService, and each
            // group is sorted by EventDateTime. The key is the Ticks of that date at midnight, so
            // the loop below can find a day by the Ticks of its own midnight DateTime.
            var dicGroupedEvents = this.ChartData.EventList
              .GroupBy(g => this.ChartData.DateTimeService.InstantToDateTime(g.EventDateTime).Date)
              .ToDictionary(g => g.Key.Ticks, g => g.OrderBy(e => e.EventDateTime).ToList());


            var loItemConverter = new cChartItemConverter(this.ChartData.DateTimeService, this.ChartData.Formatting);


            // Declared outside the loop and passed by ref to InterpolateToStartOfCurrentDay, so a
            // value set while handling one day is still there for the next day.
            cEvent loPreviousBasalEvent = null;

            var loReportCommon = new cInsulinReportCommon()
            {
                ChartData = this.ChartData
            };

            // The loop starts at midnight of DateFrom and steps one day at a time while the tick
            // count stays at or below DateTo. If DateTo is midnight two days after the start, the
            // loop runs three times. If DateTo lies before the first midnight, there are no
            // iterations and an empty JSON array is sent.
            for (var loCurrent = new DateTime(loDateFrom.Year, loDateFrom.Month, loDateFrom.Day); loCurrent.Ticks <= loDateTo.Ticks; loCurrent = loCurrent.AddDays(1))
            {
                // Full tick counts are compared, so lbIsFirstDay is true only when DateFrom is
                // itself a midnight. lbIsLastDay is true only when DateTo is exactly the midnight
                // the loop reaches.
                var lbIsFirstDay = loCurrent.Ticks == loDateFrom.Ticks;
                var lbIsLastDay = loCurrent.Ticks == loDateTo.Ticks;
                var loPrevious = loCurrent.AddDays(-1);
                var loNext = loCurrent.AddDays(1);

                // The label date comes from converting this midnight to an instant and back to a
                // local date time through DateTimeService. The formatted short date and weekday
                // name are taken from that result.
                var loLocalDateTime = this.ChartData.DateTimeService.GetAsLocalDateTime(this.ChartData.DateTimeService.DateTimeToInstant(loCurrent));
                var loLocalDate = new LocalDate(loLocalDateTime.Year, loLocalDateTime.Month, loLocalDateTime.Day);

                var lsDateLabel = this.ChartData.Formatting.GetShortDate(loLocalDate);
                var lsWeekday = this.ChartData.Formatting.GetDayOfWeek(loLocalDate);

                // A day with no key in the dictionary gets an empty list, so days without events
                // still produce an item. The neighbouring days' events are looked up the same way
                // for the interpolation below.
                List<cEvent> loEvents = dicGroupedEvents.ContainsKey(loCurrent.Ticks) ? dicGroupedEvents[loCurrent.Ticks] : new List<cEvent>();
                List<cEvent> loPreviousEvents = dicGroupedEvents.ContainsKey(loPrevious.Ticks) ? dicGroupedEvents[loPrevious.Ticks] : new List<cEvent>();
                List<cEvent> loNextEvents = dicGroupedEvents.ContainsKey(loNext.Ticks) ? dicGroupedEvents[loNext.Ticks] : new List<cEvent>();

                // This series comes from its own GetBolusItems call, and the draw length of 10 is
                // set only on the items of this result. It feeds the main chart's bolus entry.
                var loBolusSeriesBottom = loItemConverter.GetBolusItems(loEvents);
                foreach(var loBolusItem in loBolusSeriesBottom.ItemList)
                {
                    loBolusItem.drawLengthStandardBolus = 10;
                }

                // Standard bolus items are joined by appending the combined and extended items to
                // one list. Combined and extended items get the current midnight as both their
                // start and end argument.
                var loBolusSeries = loItemConverter.GetBolusItems(loEvents);
                var loCBolusSeries = loItemConverter.GetCombinedBolusItems(loEvents, loCurrent, loCurrent);
                var loEBolusSeries = loItemConverter.GetExtededBolusItems(loEvents, loCurrent, loCurrent);
                foreach (var item in loCBolusSeries.ItemList)
                {
                    loBolusSeries.ItemList.Add(item);
                }
                foreach (var item in loEBolusSeries.ItemList)
                {
                    loBolusSeries.ItemList.Add(item);
                }

                // Here pen mode comes from the therapy type: true only for MDI. It is not taken
                // from ChartData.IsPenMode, which drives the labels and setPenMode.
                var enPatientType = this.ChartData.PatientTherapy.DiabetesTherapyType;
                var lbPenMode = enPatientType == eDiabetesTherapyType.MDI;

                // Basal events are taken from the current day's events. The two sorted lists come
                // from the previous and the next day's events, and they serve the interpolation at
                // each end of the day.
                var loBasalEvents = loReportCommon.GetBasalRateEvents(loEvents, lbPenMode);
                var loPreviousBasalEvents = loReportCommon.GetBasalRateEvents(loEvents, lbPenMode);

                var loFirstBasalEvent = loBasalEvents.FirstOrDefault();
                var loLastBasalEvent = loReportCommon.GetBasalRateEvents(loEvents, lbPenMode).LastOrDefault();
                var loNextEventsInclusivePrevious = loReportCommon.GetBasalRateEvents(loPreviousEvents, lbPenMode).OrderBy(e => e.EventDateTime).ToList();
                var lorderedNextBasalEvents = loReportCommon.GetBasalRateEvents(loNextEvents, lbPenMode).OrderBy(e => e.EventDateTime).ToList();


                // Interpolation runs only when not in pen mode. Both calls receive ref arguments,
                // so loPreviousBasalEvent, loNextEvents and lorderedNextBasalEvents may be
                // replaced. The same loPreviousBasalEvents list is handed to both calls.
                if (!lbPenMode)
                {
                    loReportCommon.InterpolateToStartOfCurrentDay(ref loPreviousBasalEvent, loCurrent, lbIsFirstDay, loPreviousBasalEvents, loNextEventsInclusivePrevious);
                    loReportCommon.InterpolateToEndOfCurrentDay(loDateTo, dicGroupedEvents, lbIsLastDay, loNext, ref loNextEvents, lbPenMode, loPreviousBasalEvents, ref lorderedNextBasalEvents);
                }



                // The basal series is built from the same list that was handed to both
                // interpolation calls. That list also feeds the pie calculation below.
                var loBasalSeries = loItemConverter.GetBasalRateItems(loPreviousBasalEvents, lbPenMode);

                // In the events block, the bolus entry is the joined series, with combined and
                // extended items appended.
                var loInsulin = new cInsulinDayByDayEvents();
                loInsulin.bolus = loBolusSeries;
                loInsulin.basal = loBasalSeries;

                // The pie data comes from the day's bolus events, filtered by the common helper,
                // and the same basal list as the basal series, for the current day.
                var loPieEvents = loReportCommon.GetBolusEvents(loEvents);
                var loItem = loReportCommon.CalculatePieData(loCurrent, loPieEvents, loPreviousBasalEvents, lbPenMode);

                // Both filter bounds hold the Unix time of the current midnight, limiting the main
                // chart to this single day.
                var loMainChartFilter = new cInsulinDayByDayMainChartFilter()
                {
                    dateFrom = cDateTimeHelper.ToUnixTime(loCurrent),
                    dateTo = cDateTimeHelper.ToUnixTime(loCurrent)
                };

                // Unlike events.bolus, the main chart uses the series with the draw length set for
                // its bolus entry, and it keeps the combined and extended series as separate
                // entries.
                var loMainChartItems = new cInsulinDayByDayMainChartItems()
                {
                    basal = loBasalSeries,
                    bolus = loBolusSeriesBottom,
                    combinedBolus = loCBolusSeries,
                    extendedBolus = loEBolusSeries,
                };

                var loMainChart = new cInsulinDayByDayMainChart()
                {
                    filter = loMainChartFilter,
                    items = loMainChartItems
                };

                // The chart id appends the day formatted as year_month_day. Since the loop
                // advances one calendar day per pass, each item gets a different id.
                var loInsulinDayItem = new cInsulinDayItem
                {
                    date = cDateTimeHelper.ToUnixTime(loCurrent),
                    dateLabel = lsDateLabel,
                    weekdayLabel = lsWeekday,
                    dailyChartId = "insulin_daily_chart_" + loCurrent.ToString("yyyy_MM_dd"),
                    events = loInsulin,
                    pie = loItem,
                    mainchart = loMainChart
                };

                lstInsulinDayItems.Add(loInsulinDayItem);
            }


            // The whole list is serialized once with Json.NET. The JSON text goes straight into
            // the script call as an argument, which works because JSON object and array syntax is
            // a valid JavaScript literal.
            var lsDaysJson = JsonConvert.SerializeObject(lstInsulinDayItems);
            this.BrowserControl.ExecuteScript(string.Format("InsulinReportSingleDay.setDayData({0});", lsDaysJson));


            // The time format is sent by its enum name, after the day data.
            this.BrowserControl.ExecuteScript(string.Format("InsulinReportSingleDay.setTimeFormat('{0}');", this.ChartData.UserPreferences.PreferredTimeFormat.ToString()));
        }

        /// <summary>
        /// Returns bolus and basal percentages of zero unless both the bolus and the basal series
        /// contain items. In that case a new calculator is run over the given basal list, with the
        /// current date as both inclusive bounds. Any exception is caught, so the result keeps
        /// whatever percentage had been assigned before the failure.
        /// </summary>
        private cInsulinDayByDayPieData CalculatePieDataViaCalculator(DateTime poCurrent, cInsulinDayByDayEvents poInsulins, List<cEvent> pcolInterpolatedBasalList)
        {
            decimal ldcoPercentageBolus = 0;
            decimal ldcoPercentageBasal = 0;

            var ret = new cInsulinDayByDayPieData();

            try
            {
                if (poInsulins.bolus.ItemList.Count > 0 && poInsulins.basal.ItemList.Count > 0)
                {
                    var loCalculator = new cStatisticsCalculator();

                    var options = new cStatisticsCalculationOptions();
                    options.FilterSettings = this.ChartData.FilterSettings;
                    options.PreferredBloodGlucoseUnit = this.ChartData.UserPreferences.PreferredBloodGlucoseUnit;
                    options.PatientProfile = this.ChartData.PatientProfile;
                    options.InclusiveLower = new LocalDate(poCurrent.Year, poCurrent.Month, poCurrent.Day);
                    options.InclusiveUpper = new LocalDate(poCurrent.Year, poCurrent.Month, poCurrent.Day);
                    options.PreferredNutritionUnit = this.ChartData.UserPreferences.PreferredNutritionUnit;
                    options.SetOption(eStatisticsValue.BolusBasalRatePerDay);
                    loCalculator.Process(
                        pcolInterpolatedBasalList.ToArray(),
                        options,
                        this.ChartData.DateTimeService,
                        options.InclusiveLower,
                        options.InclusiveUpper,
                        this.ChartData.IsCGMMode,
                        false);

                    // Reading Value throws when the result holds no number. The catch below then
                    // returns the defaults, or the bolus value alone if only the basal read
                    // failed.
                    ldcoPercentageBolus = loCalculator.Result.AverageDailyBolusInsulinPct.Value;
                    ldcoPercentageBasal = loCalculator.Result.AverageDailyBasalInsulinPct.Value;
                }
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
            }


            ret.bolusPercentage = ldcoPercentageBolus;
            ret.basalPercentage = ldcoPercentageBasal;

            return ret;
        }

        #endregion Method: ExportChartData

        #region Method: OnChartDataChanged
        /// <summary>
        /// The export and redraw happen only after Prepare and only while chart data is present.
        /// Before that, a data change has no effect here.
        /// </summary>
        public override void OnChartDataChanged()
        {
            if (this.IsPrepared && this.moChartData != null)
            {
                ExportChartData();
                RedrawChart(true);
            }
        }
        #endregion Method: OnChartDataChanged

        #region Method: RedrawChart
        /// <summary>
        /// When called the chart gets redrawn (optionally after the chart data has been updated)
        /// </summary>
        public void RedrawChart(bool ptAdoptData)
        {
            // The chart is cleared and re-initialized in the script before the base redraw runs
            // with the same flag.
            this.BrowserControl.ExecuteScript("InsulinReportSingleDay.clearChart();");

            this.BrowserControl.ExecuteScript("InsulinReportSingleDay.init();");

            base.RedrawChart(ptAdoptData);
        }
        #endregion Method: RedrawChart
    }
}
