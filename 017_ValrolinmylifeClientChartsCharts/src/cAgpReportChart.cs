/*
 * Prepares and feeds an ambulatory glucose profile (AGP) report, plus a day-by-day view, that is
 * drawn by JavaScript chart objects in a browser control. Every value is sent as a script string
 * through BrowserControl.ExecuteScript, so nothing is returned to the caller. Prepare drives the
 * whole flow in a fixed order: it registers the adapter scripts, sends the glucose unit, range and
 * legend labels, then calls InitLabels, ExportChartData and ExportDayByDayChartData.
 * ExportChartData turns event lists into percentile series and band outlines through
 * SetAGPDataPercentile, and uses IsAGPDataInsufficient to set the not-enough-data flags. The
 * ChartData flags TrendreportAGP, IsCGMMode and DisplayValues choose which script objects get data
 * and which texts are shown.
 */
namespace Valrolin.mylife.Client.Charts.Charts
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    using Dorbetia.UI.SvgCharts.Model;
    using Dorbetia.UI.SvgCharts.Helper;

    using Valrolin.mylife.Core.AppLanguage;
    using Valrolin.mylife.Client.Entities;
    using Valrolin.mylife.Client.Entities.Event;
    using Valrolin.mylife.Core.Common;
    using NodaTime;

    using Valrolin.mylife.Client.Charts.Charts.Helper;
    using Valrolin.mylife.Client.Charts.Charts.Models;

    using Newtonsoft.Json;

    /// <summary>
    /// AGP Chart class.
    /// </summary>
    public class cAgpReportChart : cMylifeChart
    {
        /// <summary>
        /// The AGP chart list to identify which AGP Chart.
        /// </summary>
        private enum AGPChart
        {
            /// <summary>
            /// First AGP.
            /// </summary>
            FirstPeriodeAGP,

            /// <summary>
            /// Second AGP.
            /// </summary>
            SecondPeriodeAGP,
        }

        /// <summary>
        /// Does the prepare.
        /// </summary>
        public override void Prepare()
        {
            // Runs the base preparation before anything here touches BrowserControl or ChartData.
            base.Prepare();

            // The three adapter scripts are registered first, ahead of every ExecuteScript call in
            // this class.
            this.BrowserControl.AddAssemblyScript("Valrolin.mylife.Client.Charts", "Valrolin.mylife.Client.Charts.ChartAdapters.agp_report_last28d.js");
            this.BrowserControl.AddAssemblyScript("Valrolin.mylife.Client.Charts", "Valrolin.mylife.Client.Charts.ChartAdapters.agp_legend.js");
            this.BrowserControl.AddAssemblyScript("Valrolin.mylife.Client.Charts", "Valrolin.mylife.Client.Charts.ChartAdapters.day_by_day_report.js");

            // One helper result supplies the unit, the range and the UsedBGRange text, so every
            // chart object below receives the same unit and range.
            cMylifeChartDataHelper.BgUnitData poBgUnitDataHelper = cMylifeChartDataHelper.GetBgUnitData(this.ChartData);

            //Set unit to chart.
            cSeriesItemUnit poBgUnit = poBgUnitDataHelper.BgUnit;
            // Sets the axis step by unit: 50 when UsedBGRange is exactly "mg/dl", otherwise 3. Any
            // other spelling of the unit text falls to the step of 3.
            poBgUnit.step = poBgUnitDataHelper.UsedBGRange == "mg/dl" ? 50m : 3m;
            // The first and second period charts both receive the unit even when only the first
            // period is filled with data, so both objects stay set up alike.
            this.BrowserControl.ExecuteScript(
                string.Format(
                    "AgpReportLast28d.setBgUnit({0});",
                    poBgUnit.ToJson()));

            this.BrowserControl.ExecuteScript(
                string.Format(
                    "SecondAgpReportLast28d.setBgUnit({0});",
                    poBgUnit.ToJson()));

            // The same range object is sent to both period charts, and later to the time-range and
            // day-by-day charts.
            cBgRange poBgRange = poBgUnitDataHelper.BgRange;
            this.BrowserControl.ExecuteScript(
                string.Format(
                    "SecondAgpReportLast28d.setBgRange({0});",
                    poBgRange.ToJson()));

            this.BrowserControl.ExecuteScript(
                string.Format(
                    "AgpReportLast28d.setBgRange({0});",
                    poBgRange.ToJson()));

            // Legend labels go to the shared ChartAdapter under fixed keys. Each value is a
            // translated text placed inside single quotes in the script.
            string targetRange = MylifeTranslationDesigner.GetJSEncodedString("AGPTargetRange");
            this.BrowserControl.ExecuteScript(
                string.Format(
                    "ChartAdapter.setLabel('{0}', '{1}');",
                    "LEGEND_TARGET_RANGE",
                    targetRange));
            // The median legend text is the fixed prefix "50 % - " followed by the translated
            // word.
            string medianString = "50 % - " + MylifeTranslationDesigner.GetJSEncodedString("Median");
            this.BrowserControl.ExecuteScript(
                string.Format(
                    "ChartAdapter.setLabel('{0}', '{1}');",
                    "LEGEND_MEDIAN",
                    medianString));
            string iqr = MylifeTranslationDesigner.GetJSEncodedString("InterQuartilRange");
            this.BrowserControl.ExecuteScript(
                string.Format(
                    "ChartAdapter.setLabel('{0}', '{1}');",
                    "LEGEND_IQR",
                    iqr));

            // The translated text is a format string. The unit label fills its placeholder, so the
            // axis title shows the active unit.
            string bgAxisLbl = string.Format(MylifeTranslationDesigner.GetJSEncodedString("GlucoseWithUnit"), poBgUnit.label);
            this.BrowserControl.ExecuteScript(
                string.Format(
                    "ChartAdapter.setLabel('{0}', '{1}');",
                    "BG_AXIS_TITLE",
                    bgAxisLbl));

            this.BrowserControl.ExecuteScript(
                string.Format(
                    "ChartAdapter.setLabel('{0}', '{1}');",
                    "TIME_AXIS_TITLE",
                    MylifeTranslationDesigner.GetJSEncodedString("Hours")));

            // This key is "Time" in mixed case, unlike the upper-case keys around it. The key
            // string has to match what the scripts look up.
            this.BrowserControl.ExecuteScript(
              string.Format(
                  "ChartAdapter.setLabel('{0}', '{1}');",
                  "Time",
                  MylifeTranslationDesigner.GetJSEncodedString("Time")));

            this.BrowserControl.ExecuteScript(
                string.Format(
                    "ChartAdapter.setLabel('{0}', '{1}');",
                    "BG_DECLARE",
                    MylifeTranslationDesigner.GetJSEncodedString("TimeLineBg")));

            // When no trend-report comparison is active, the time-range chart gets its own period
            // dates, unit, range, range limits and time format. Its items are sent later, in
            // ExportChartData.
            if (!this.ChartData.TrendreportAGP)
            {
                // Both dates are formatted as short dates ("d") in the current culture, so the
                // shown period follows the user's locale.
                this.BrowserControl.ExecuteScript(
                    string.Format(
                    "Agp_in_Timerange_Trendreport_28d.setPeriodeOneDate('{0}', '{1}');",
                    this.ChartData.DateFrom.ToString("d", CultureInfo.CurrentCulture),
                    this.ChartData.DateTo.ToString("d", CultureInfo.CurrentCulture)));

                this.BrowserControl.ExecuteScript(
                    string.Format(
                    "Agp_in_Timerange_Trendreport_28d.setBgUnit({0});",
                        poBgUnit.ToJson()));

                this.BrowserControl.ExecuteScript(
                   string.Format(
                       "Agp_in_Timerange_Trendreport_28d.setBgRange({0});",
                       poBgRange.ToJson()));

                // The UsedBGRange text itself is passed, for example "mg/dl", rather than numbers.
                this.BrowserControl.ExecuteScript(
                   string.Format("Agp_in_Timerange_Trendreport_28d.setBgRangeMaxAndMin('{0}');", poBgUnitDataHelper.UsedBGRange));

                this.BrowserControl.ExecuteScript(
                    string.Format(
                    "Agp_in_Timerange_Trendreport_28d.setDateTimeFormat('{0}');",
                    this.ChartData.UserPreferences.PreferredTimeFormat));
            }

            // Labels are sent before the data exports. The last three calls run after the unit,
            // range and legend set above.
            this.InitLabels();
            this.ExportChartData();
            // The unit and range built above are handed on, so the day-by-day chart does not
            // compute them again.
            this.ExportDayByDayChartData(poBgUnit, poBgRange);
        }

        /// <summary>
        /// Exports the day by day chart data.
        /// </summary>
        /// <param name="poBgUnit"> The bg unit. </param>
        /// <param name="poBgRange"> The bg range. </param>
        private void ExportDayByDayChartData(cSeriesItemUnit poBgUnit, cBgRange poBgRange)
        {
            // The period is widened to whole days. The start is cut to midnight, and the end
            // becomes midnight of the day after DateTo. For example, DateFrom on the 3rd at 14:00
            // and DateTo on the 9th give the 3rd 00:00 to the 10th 00:00, so the whole of the 9th
            // lies before the sent end.
            DateTime dtDateFrom = this.ChartData.DateFrom.Date;
            DateTime dtDateTo = this.ChartData.DateTo.Date.AddDays(1);

            // The provider works from ChartData and supplies both the first-row day offset and the
            // per-day items.
            DayByDayDataProvider poDayByDayDataProvider = new DayByDayDataProvider(this.ChartData);
            cChartItemConverter poConverter = new cChartItemConverter(this.ChartData.DateTimeService, this.ChartData.Formatting);
            // Only the primary EventList feeds this chart. The secondary period is not shown day
            // by day.
            cSeriesItemList poBgItemList = poConverter.GetBgItems(this.ChartData.EventList);

            this.BrowserControl.ExecuteScript(string.Format("DayByDayContainerChart.setBgUnit({0});", poBgUnit.ToJson()));
            this.BrowserControl.ExecuteScript(string.Format("DayByDayContainerChart.setBgRange({0});", poBgRange.ToJson()));
            this.BrowserControl.ExecuteScript(string.Format("DayByDayContainerChart.setDateTimeFormat('{0}');", this.ChartData.UserPreferences.PreferredTimeFormat));
            // The flag is the inverse of IsCGMMode: blood-glucose-meter view is selected exactly
            // when CGM mode is off.
            this.BrowserControl.ExecuteScript(string.Format("DayByDayContainerChart.setBGMSelected({0});", this.ChartData.IsCGMMode ? "false" : "true"));
            // The layout is fixed at 7 days per row. The first row is shifted by the provider's
            // offset.
            this.BrowserControl.ExecuteScript(string.Format("DayByDayContainerChart.setNumberOfDaysPerRow({0});", 7));
            this.BrowserControl.ExecuteScript(string.Format("DayByDayContainerChart.setDaysOffsetFirstRow({0});", poDayByDayDataProvider.GetDayOffset()));
            // Both bounds are sent as Unix times from cDateTimeHelper, computed from the
            // day-aligned values above.
            this.BrowserControl.ExecuteScript(string.Format("DayByDayContainerChart.setDateFrom({0});", cDateTimeHelper.ToUnixTime(dtDateFrom)));
            this.BrowserControl.ExecuteScript(string.Format("DayByDayContainerChart.setDateTo({0});", cDateTimeHelper.ToUnixTime(dtDateTo)));
            // Day items are serialized with Newtonsoft JSON, while the glucose items use the
            // list's own Serialize method.
            this.BrowserControl.ExecuteScript(string.Format("DayByDayContainerChart.setDayItems({0});", JsonConvert.SerializeObject(poDayByDayDataProvider.GetDayChartItems())));
            this.BrowserControl.ExecuteScript(string.Format("DayByDayContainerChart.setBgItems({0});", poBgItemList.Serialize()));
            this.BrowserControl.ExecuteScript(string.Format("DayByDayContainerChart.setDateFormat('{0}');", this.ChartData.UserPreferences.DateFormat));
        }

        /// <summary>
        /// Exports the chart data.
        /// </summary>
        public override void ExportChartData()
        {
            // Both sufficiency checks run before any series is sent. Their results are only pushed
            // at the end, as the not-enough-data flags of the two charts.
            bool poInsufficientFirstData = this.IsAGPDataInsufficient(this.ChartData.EventList, this.ChartData.DateFrom, this.ChartData.DateTo, this.ChartData.IsCGMMode);
            bool poInsufficientSecondData = this.IsAGPDataInsufficient(this.ChartData.SecondaryEventList, this.ChartData.SecondaryDateFrom, this.ChartData.SecondaryDateTo, this.ChartData.IsCGMMode);
            cChartItemConverter poConverter = new cChartItemConverter(this.ChartData.DateTimeService, this.ChartData.Formatting);
            // The raw glucose points of the first period are kept for the scatter data, and again
            // for the time-range chart when no trend report is active.
            cSeriesItemList poBgItemList = poConverter.GetBgItems(this.ChartData.EventList);

            // Each call sends its percentile series to the first-period chart by itself and also
            // returns it. That returned list is needed for the band outlines below.
            cSeriesItemList poFiveitemList = this.SetAGPDataPercentile(this.ChartData.EventList, "Five", 5, AGPChart.FirstPeriodeAGP);
            cSeriesItemList poTwentyFiveitemList = this.SetAGPDataPercentile(this.ChartData.EventList, "TwentyFive", 25, AGPChart.FirstPeriodeAGP);
            cSeriesItemList poSeventyFiveitemList = this.SetAGPDataPercentile(this.ChartData.EventList, "SeventyFive", 75, AGPChart.FirstPeriodeAGP);
            // The median result is not kept, because the median is drawn only as its own series
            // and belongs to no band.
            this.SetAGPDataPercentile(this.ChartData.EventList, "Median", 50, AGPChart.FirstPeriodeAGP);
            cSeriesItemList poNinetyFiveitemList = this.SetAGPDataPercentile(this.ChartData.EventList, "NinetyFive", 95, AGPChart.FirstPeriodeAGP);

            // Each band is one closed outline. The upper percentile is taken in the order the
            // converter returns it, then the lower percentile is appended in descending x. With
            // points at x = 0, 1, 2, the 25–75 band becomes 75@0, 75@1, 75@2, 25@2, 25@1, 25@0,
            // which traces along the top and back along the bottom.
            List<cSeriesItem> agpItemList = poSeventyFiveitemList.ItemList.ToList();
            agpItemList.AddRange(poTwentyFiveitemList.ItemList.OrderByDescending(x => x.x));
            // This outer band pairs the 25th with the 5th percentile, using the same
            // upper-then-reversed-lower order.
            List<cSeriesItem> f5To25ItemList = poTwentyFiveitemList.ItemList.ToList();
            f5To25ItemList.AddRange(poFiveitemList.ItemList.OrderByDescending(x => x.x));
            // This outer band pairs the 95th with the 75th percentile, so the 75th curve is shared
            // by the inner band and this band.
            List<cSeriesItem> f75To95ItemList = poNinetyFiveitemList.ItemList.ToList();
            f75To95ItemList.AddRange(poSeventyFiveitemList.ItemList.OrderByDescending(x => x.x));

            //Firstperiod data
            this.BrowserControl.ExecuteScript(
            string.Format(
                "AgpReportLast28d.setBgItems({0});",
                poBgItemList.Serialize()));
            // The band outlines are serialized with Newtonsoft JSON as plain lists of cSeriesItem.
            this.BrowserControl.ExecuteScript(
                   string.Format(
                       "AgpReportLast28d.setAgpItems({0});",
                       JsonConvert.SerializeObject(agpItemList)));
            this.BrowserControl.ExecuteScript(
                   string.Format(
                       "AgpReportLast28d.set5To25Items({0});",
                       JsonConvert.SerializeObject(f5To25ItemList)));
            this.BrowserControl.ExecuteScript(
                   string.Format(
                       "AgpReportLast28d.set75To95Items({0});",
                       JsonConvert.SerializeObject(f75To95ItemList)));

            //Trendreport is active. Second period data are exported for agp sections and not for agp time report.
            if (this.ChartData.TrendreportAGP)
            {
                // In trend-report mode the secondary event list is run through the same five
                // percentiles and the same band building, but targets the second chart object.
                cSeriesItemList poSecondItemList = this.SetAGPDataPercentile(this.ChartData.SecondaryEventList, "Five", 5, AGPChart.SecondPeriodeAGP);
                cSeriesItemList poSecondTwentyFiveitemList = this.SetAGPDataPercentile(this.ChartData.SecondaryEventList, "TwentyFive", 25, AGPChart.SecondPeriodeAGP);
                cSeriesItemList poSecondSeventyFiveitemList = this.SetAGPDataPercentile(this.ChartData.SecondaryEventList, "SeventyFive", 75, AGPChart.SecondPeriodeAGP);
                this.SetAGPDataPercentile(this.ChartData.SecondaryEventList, "Median", 50, AGPChart.SecondPeriodeAGP);
                cSeriesItemList poSecondNinetyFiveitemList = this.SetAGPDataPercentile(this.ChartData.SecondaryEventList, "NinetyFive", 95, AGPChart.SecondPeriodeAGP);

                // This mirrors the first-period outline order: the upper curve, then the lower
                // curve in descending x.
                List<cSeriesItem> secondAgpItemList = poSecondSeventyFiveitemList.ItemList.ToList();
                secondAgpItemList.AddRange(poSecondTwentyFiveitemList.ItemList.OrderByDescending(x => x.x));
                List<cSeriesItem> second5To25ItemList = poSecondTwentyFiveitemList.ItemList.ToList();
                second5To25ItemList.AddRange(poSecondItemList.ItemList.OrderByDescending(x => x.x));
                List<cSeriesItem> second75To95ItemList = poSecondNinetyFiveitemList.ItemList.ToList();
                second75To95ItemList.AddRange(poSecondSeventyFiveitemList.ItemList.OrderByDescending(x => x.x));

                // Only the bands go to the second chart here. No raw glucose points for the second
                // period are sent in this method.
                this.BrowserControl.ExecuteScript(
                           string.Format(
                               "SecondAgpReportLast28d.setAgpItems({0});",
                               JsonConvert.SerializeObject(secondAgpItemList)));
                this.BrowserControl.ExecuteScript(
                       string.Format(
                           "SecondAgpReportLast28d.set5To25Items({0});",
                           JsonConvert.SerializeObject(second5To25ItemList)));
                this.BrowserControl.ExecuteScript(
                       string.Format(
                           "SecondAgpReportLast28d.set75To95Items({0});",
                           JsonConvert.SerializeObject(second75To95ItemList)));
            }
            else
            {
                // Without a trend report, the time-range chart receives the first period's raw
                // glucose points and the display-values flag instead of a second period.
                this.BrowserControl.ExecuteScript(
                string.Format(
                    "Agp_in_Timerange_Trendreport_28d.setPeriodOneBgItems({0});",
                    poBgItemList.Serialize()));

                // The flag is written straight into the script text as the literal true or false.
                // The Format call has no placeholders.
                this.BrowserControl.ExecuteScript(
                    string.Format(
                        "Agp_in_Timerange_Trendreport_28d.setDisplayValues(" + (this.ChartData.DisplayValues == true ? "true" : "false") + ");"));
            }

            // Each flag is turned into a JavaScript boolean literal. Note that setBGMView gets the
            // inverse of IsCGMMode.
            this.BrowserControl.ExecuteScript("AgpReportLast28d.setDisplayValues(" + (this.ChartData.DisplayValues == true ? "true" : "false") + ");");
            this.BrowserControl.ExecuteScript("AgpReportLast28d.setBGMView(" + (this.ChartData.IsCGMMode == true ? "false" : "true") + ");");
            this.BrowserControl.ExecuteScript("SecondAgpReportLast28d.setDisplayValues(" + (this.ChartData.DisplayValues == true ? "true" : "false") + ");");
            // These are the results of the two checks at the top of the method: true means that
            // period has too little data for an AGP.
            this.BrowserControl.ExecuteScript("AgpReportLast28d.setNotEnoughData(" + (poInsufficientFirstData == true ? "true" : "false") + ");");
            this.BrowserControl.ExecuteScript("SecondAgpReportLast28d.setNotEnoughData(" + (poInsufficientSecondData == true ? "true" : "false") + ");");
            // This tells the first chart whether a second period is being compared. It is the same
            // flag that chose the branch above.
            this.BrowserControl.ExecuteScript("AgpReportLast28d.setTrendReportCompare(" + (this.ChartData.TrendreportAGP == true ? "true" : "false") + ");");
            this.BrowserControl.ExecuteScript(
                string.Format(
                    "AgpReportLast28d.setDateTimeFormat('{0}');",
                    this.ChartData.UserPreferences.PreferredTimeFormat));
            // The AM and PM texts go to the first chart here. InitLabels sends the same pair to
            // the time-range chart.
            this.BrowserControl.ExecuteScript(
                string.Format(
                    "AgpReportLast28d.setAmPmUnitLbl('{0}', '{1}');",
                    MylifeTranslationDesigner.GetJSEncodedString("TimeAM"),
                    MylifeTranslationDesigner.GetJSEncodedString("TimePM")));
        }

        /// <summary>
        /// Initializes all labels.
        /// </summary>
        private void InitLabels()
        {
            // The unit text depends only on the preferred unit: MG_DL picks the mg/dl translation
            // and every other value picks the mmol translation. It is used unescaped as a format
            // argument below.
            string BloodGlucoseUnit = this.ChartData.UserPreferences.PreferredBloodGlucoseUnit == eBloodGlucoseUnit.MG_DL ? MylifeTranslationDesigner.GetString("BloodGlucoseUnitmgdl") : MylifeTranslationDesigner.GetString("BloodGlucoseUnitmmol");
            // The translated texts are format strings whose placeholder takes the unit, so the
            // average and standard deviation labels carry the user's unit.
            this.BrowserControl.ExecuteScript(
                        string.Format(
                        "ChartAdapter.setLabel('{0}', '{1}');",
                        "AVERAGE_U",
                        string.Format(MylifeTranslationDesigner.GetJSEncodedString("AverageWithUnit"), BloodGlucoseUnit)));

            this.BrowserControl.ExecuteScript(
                        string.Format(
                        "ChartAdapter.setLabel('{0}', '{1}');",
                        "STAND_DIFF",
                        string.Format(MylifeTranslationDesigner.GetJSEncodedString("SdtDevWithUnit"), BloodGlucoseUnit)));

            // The labels from here on are used by the adapter scripts. Each key has to match the
            // name the scripts read.
            this.BrowserControl.ExecuteScript(
                        string.Format(
                        "ChartAdapter.setLabel('{0}', '{1}');",
                        "BloodGlucoseValues",
                        MylifeTranslationDesigner.GetJSEncodedString("BloodGlucoseValues")));

            this.BrowserControl.ExecuteScript(
                        string.Format(
                        "ChartAdapter.setLabel('{0}', '{1}');",
                        "PctWithinTargetWithoutColon",
                        MylifeTranslationDesigner.GetJSEncodedString("PctWithinTargetWithoutColon")));

            this.BrowserControl.ExecuteScript(
                        string.Format(
                        "ChartAdapter.setLabel('{0}', '{1}');",
                        "Hyper",
                        MylifeTranslationDesigner.GetJSEncodedString("Hyper")));

            this.BrowserControl.ExecuteScript(
                        string.Format(
                        "ChartAdapter.setLabel('{0}', '{1}');",
                        "PctHypo",
                        MylifeTranslationDesigner.GetJSEncodedString("PctHypo")));

            this.BrowserControl.ExecuteScript(
                        string.Format(
                        "ChartAdapter.setLabel('{0}', '{1}');",
                        "TotalInsulin",
                        MylifeTranslationDesigner.GetJSEncodedString("TotalInsulin")));

            this.BrowserControl.ExecuteScript(
                        string.Format(
                        "ChartAdapter.setLabel('{0}', '{1}');",
                        "BolusWithUnit",
                        MylifeTranslationDesigner.GetJSEncodedString("BolusWithUnit")));

            this.BrowserControl.ExecuteScript(
                        string.Format(
                        "ChartAdapter.setLabel('{0}', '{1}');",
                        "BasalWithUnit",
                        MylifeTranslationDesigner.GetJSEncodedString("BasalWithUnit")));

            this.BrowserControl.ExecuteScript(
                        string.Format(
                        "ChartAdapter.setLabel('{0}', '{1}');",
                        "AverageDailyInsulinUse",
                        MylifeTranslationDesigner.GetJSEncodedString("AverageDailyInsulinUse")));

            this.BrowserControl.ExecuteScript(
                        string.Format(
                        "ChartAdapter.setLabel('{0}', '{1}');",
                        "CalculatorOverwrites",
                        MylifeTranslationDesigner.GetJSEncodedString("CalculatorOverwrites")));

            this.BrowserControl.ExecuteScript(
                        string.Format(
                        "ChartAdapter.setLabel('{0}', '{1}');",
                        "BgLabel",
                        MylifeTranslationDesigner.GetJSEncodedString("TimeLineBg")));

            this.BrowserControl.ExecuteScript(
                        string.Format(
                        "ChartAdapter.setLabel('{0}', '{1}');",
                        "Calculator",
                        MylifeTranslationDesigner.GetJSEncodedString("CalculatorOverwritesPct")));

            // The time-range chart gets its own AM and PM labels, whether or not it is filled with
            // data.
            this.BrowserControl.ExecuteScript(
                string.Format(
                    "Agp_in_Timerange_Trendreport_28d.setAmPmUnitLbl('{0}', '{1}');",
                    MylifeTranslationDesigner.GetJSEncodedString("TimeAM"),
                    MylifeTranslationDesigner.GetJSEncodedString("TimePM")));

            // These keys name the glucose band texts: no data, high, low, very high, very low and
            // in range.
            this.BrowserControl.ExecuteScript(
              string.Format(
                  "ChartAdapter.setLabel('{0}', '{1}');",
                  "LBL_NO_DATA_TO_PLOT",
                  MylifeTranslationDesigner.GetJSEncodedString("NoDataToPlot")));
            this.BrowserControl.ExecuteScript(
              string.Format(
                  "ChartAdapter.setLabel('{0}', '{1}');",
                  "DECLARE_BG_HIGH",
                  MylifeTranslationDesigner.GetJSEncodedString("BGHigh")));
            this.BrowserControl.ExecuteScript(
              string.Format(
                  "ChartAdapter.setLabel('{0}', '{1}');",
                  "DECLARE_BG_LOW",
                  MylifeTranslationDesigner.GetJSEncodedString("BGLow")));
            this.BrowserControl.ExecuteScript(
              string.Format(
                  "ChartAdapter.setLabel('{0}', '{1}');",
                  "DECLARE_BG_VERY_HIGH",
                  MylifeTranslationDesigner.GetJSEncodedString("BGVeryHigh")));
            this.BrowserControl.ExecuteScript(
              string.Format(
                  "ChartAdapter.setLabel('{0}', '{1}');",
                  "DECLARE_BG_VERY_LOW",
                  MylifeTranslationDesigner.GetJSEncodedString("BGVeryLow")));
            this.BrowserControl.ExecuteScript(
              string.Format(
                  "ChartAdapter.setLabel('{0}', '{1}');",
                  "DECLARE_BG_IN_RANGE",
                  MylifeTranslationDesigner.GetJSEncodedString("TargetValidation")));
            // The variable holds the AGP dashboard title translation, whatever its name suggests.
            string poUnitMgdl = MylifeTranslationDesigner.GetJSEncodedString("AGPDashboardTitle");
            this.BrowserControl.ExecuteScript(
              string.Format(
                  "ChartAdapter.setLabel('{0}', '{1}');",
                  "TITLE_FREQUENCY_BG",
                  poUnitMgdl));

            // The additional-info text depends on the mode: CGM mode uses the CGM-specific
            // translation, otherwise the general one. Either way the same text is sent under both
            // NOT_ENOUGH_TO_PLOT and TITLE_FREQUENCY_BG_ADDITIONAL.
            if (this.ChartData.IsCGMMode)
            {
                string poCgmUnitMgdl = MylifeTranslationDesigner.GetJSEncodedString("CGM_AGPAdditionalInfo");
                this.BrowserControl.ExecuteScript(
                  string.Format(
                      "ChartAdapter.setLabel('{0}', '{1}');",
                      "NOT_ENOUGH_TO_PLOT",
                      poCgmUnitMgdl));
                this.BrowserControl.ExecuteScript(
                  string.Format(
                      "ChartAdapter.setLabel('{0}', '{1}');",
                      "TITLE_FREQUENCY_BG_ADDITIONAL",
                      poCgmUnitMgdl));
            }
            else
            {
                string poUnitMmol = MylifeTranslationDesigner.GetJSEncodedString("AGPAdditionalInfo");
                this.BrowserControl.ExecuteScript(
                  string.Format(
                      "ChartAdapter.setLabel('{0}', '{1}');",
                      "NOT_ENOUGH_TO_PLOT",
                      poUnitMmol));
                this.BrowserControl.ExecuteScript(
                  string.Format(
                      "ChartAdapter.setLabel('{0}', '{1}');",
                      "TITLE_FREQUENCY_BG_ADDITIONAL",
                      poUnitMmol));
            }
        }

        /// <summary>
        /// Sets percentile values of AGP chart data.
        /// </summary>
        /// <param name="poEventList"> The Event list.</param>
        /// <param name="ptPercentile"> The percentile.</param>
        /// <param name="piPercentile"> The percentile.</param>
        /// <param name="poSelectedChart"> The selected Chart first, second.</param>
        /// <returns>Returns seriesItemList.</returns>
        private cSeriesItemList SetAGPDataPercentile(List<cEvent> poEventList, string ptPercentile, int piPercentile, AGPChart poSelectedChart)
        {
            // With no event list, nothing is sent and null is returned. The callers in
            // ExportChartData read ItemList on the result directly, so they rely on a non-null
            // list.
            if (poEventList == null)
            {
                return null;
            }

            // A fresh converter is built on each call from the chart's date-time service and
            // formatting. The percentile map it returns is keyed by int and turned into chart
            // items by the same converter.
            cChartItemConverter converter = new cChartItemConverter(this.ChartData.DateTimeService, this.ChartData.Formatting);
            Dictionary<int, double> calculationResults = converter.CalculatePercentile(piPercentile, poEventList);
            cSeriesItemList seriesItemList = converter.GetPercentileItems(calculationResults);

            // The first enum member has the value 0, so FirstPeriodeAGP selects "AgpReport" and
            // SecondPeriodeAGP selects "SecondAgpReport".
            string script = poSelectedChart == 0 ? "AgpReport" : "SecondAgpReport";
            // The target object name is built from its parts: "AgpReportLast28d" or
            // "SecondAgpReportLast28d", the objects every other call of this chart addresses, with
            // or without TrendreportAGP.
            script += "Last28d";

            // The setter name comes from the percentile text. For example, "TwentyFive" for the
            // first chart gives "AgpReportLast28d.setTwentyFivePercentileItems({0});", and the {0}
            // is filled with the serialized series.
            script += ".set" + ptPercentile + "PercentileItems({0});";
            this.BrowserControl.ExecuteScript(string.Format(script, seriesItemList.Serialize()));

            return seriesItemList;
        }

        /// <summary>
        /// Determines whether [is agp data insufficient] [the specified event list].
        /// </summary>
        /// <param name="poEventList">The event list.</param>
        /// <param name="poDateFrom">The start date time.</param>
        /// <param name="poDateTo">To date time</param>
        /// <param name="pbIsCGMMode"> boolean if cgm mode is activated.</param>
        /// <returns>Returns calculated value.</returns>
        private bool IsAGPDataInsufficient(List<cEvent> poEventList, DateTime poDateFrom, DateTime poDateTo, bool pbIsCGMMode)
        {
            // Outside CGM mode, sufficiency counts readings only. Fewer than 30 cEventBg events,
            // including none at all or a null list, means insufficient. Exactly 30 is enough.
            if (pbIsCGMMode == false)
            {
                int poEventCnt = 0;
                if (poEventList != null)
                {
                    poEventCnt = poEventList.Where(x => x is cEventBg).Count();
                }

                return poEventCnt < 30;
            }
            else        //CGM mode
            {
                // In CGM mode two tests must both pass: the declared period must cover at least 7
                // days, and CGM readings must fall on at least 7 distinct days.
                int iDays = 7;

                //declared period < 7 days.
                if ((poDateTo - poDateFrom).TotalDays + 1 < iDays)
                {
                    return true;
                }

                //Obtain distinct Cgm date times.
                List<DateTime> vCgms = new List<DateTime>();
                // A null list is treated as empty, so CGM mode with no list ends with 0 days and
                // returns true.
                foreach (cEvent poEvent in poEventList ?? Enumerable.Empty<cEvent>())
                {
                    if (poEvent is cEventCgm)
                    {
                        // Each event time goes through the date-time service to a LocalDateTime
                        // and back to a DateTime. The calendar day is taken from that converted
                        // value.
                        LocalDateTime poLocalDate = this.ChartData.DateTimeService.GetAsLocalDateTime(poEvent.EventDateTime);
                        DateTime poUtcDate = this.ChartData.DateTimeService.LocalDateTimeToDateTime(poLocalDate);

                        // Only the date part is kept, and each day is added once. Every CGM event
                        // in the list counts, whatever its date, and the number of readings per
                        // day has no effect.
                        if (!vCgms.Contains(poUtcDate.Date))
                        {
                            vCgms.Add(poUtcDate.Date);
                        }
                    }
                }

                // Insufficient means fewer than 7 distinct days. For example, readings on 6
                // different days return true, and readings on 7 return false.
                return vCgms.Count < iDays;
            }
        }
    }
}
