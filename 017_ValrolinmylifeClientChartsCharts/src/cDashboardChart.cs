/*
 * Fills a browser-hosted blood glucose dashboard by calling scripts on the page's JavaScript
 * objects Dashboard, HyposChart, OverallView, DistributionCharts and ChartAdapter. Prepare clears
 * those charts and sends translated labels, the unit scale, target ranges, formats and the stored
 * statistics. It then creates the statistics calculator and runs ExportChartData, which sends the
 * date span, the glucose readings and a per-day hypo count. OnChartDataChanged repeats the export
 * and a redraw only once Prepare has run. Prepare must therefore come first, because
 * ExportChartData uses the calculator that Prepare creates.
 */
using NodaTime;
using Dorbetia.UI.SvgCharts.Helper;
using Dorbetia.UI.SvgCharts.Model;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;
using Valrolin.mylife.Client.Charts.Charts.Helper;
using Valrolin.mylife.Client.Charts.Charts.Models;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Services.Reports;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Extensions;
namespace Valrolin.mylife.Client.Charts.Charts
{
    public class cDashboardChart : cMylifeChart
    {

        /// <summary>
        /// Created in Prepare and used by ExportChartData, so it is null until Prepare has run.
        /// </summary>
        private cStatisticsCalculator moStatsCalculator;

        /// <summary>
        /// Order matters here: the script is loaded, old chart content is cleared, labels and
        /// settings are pushed, and only then is data exported, so every call below finds the page
        /// objects ready.
        /// </summary>
        public override void Prepare()
        {
            base.Prepare();

            // Loads the dashboard adapter script from the charts assembly; every Dashboard,
            // HyposChart, OverallView and DistributionCharts call in this class relies on it being
            // present.
            BrowserControl.AddAssemblyScript("Valrolin.mylife.Client.Charts", "Valrolin.mylife.Client.Charts.ChartAdapters.dashboard.js");

            CleanUpChartData();

            var spLocalizationAGPDashboardTitle = MylifeTranslationDesigner.GetJSEncodedString("AGPDashboardTitle");
            var spLocalizationAvBGReadings = MylifeTranslationDesigner.GetJSEncodedString("AvBloodGlucoseReading");
            var spLocalizationSDString = MylifeTranslationDesigner.GetJSEncodedString("StandardDeviationInText");

            // Strips every colon from the translated text, for example "Average reading:" becomes
            // "Average reading".
            spLocalizationAvBGReadings = spLocalizationAvBGReadings.Replace(":", ""); //Remove colon
            // Upper-cases only the first character, so "standard deviation" becomes "Standard
            // deviation"; an empty translation would make First() throw.
            spLocalizationSDString = spLocalizationSDString.First().ToString().ToUpper() + spLocalizationSDString.Substring(1); //Make first letter upper case

            BrowserControl.ExecuteScript($"ChartAdapter.setLabel('TITLE_PCT_HYPOS', '{MylifeTranslationDesigner.GetJSEncodedString("PctHypo")}');");
            BrowserControl.ExecuteScript($"ChartAdapter.setLabel('TITLE_FREQUENCY_BG', '{spLocalizationAGPDashboardTitle}');");
            BrowserControl.ExecuteScript($"ChartAdapter.setLabel('TITLE_FREQUENCY_BG_ADDITIONAL', '{MylifeTranslationDesigner.GetJSEncodedString("AGPAdditionalInfo")}');");
            BrowserControl.ExecuteScript($"ChartAdapter.setLabel('TITLE_AVG_BG_READING', '{spLocalizationAvBGReadings}');");
            BrowserControl.ExecuteScript($"ChartAdapter.setLabel('TITLE_STD_DEVIATION', '{spLocalizationSDString}');");
            BrowserControl.ExecuteScript($"ChartAdapter.setLabel('DECLARE_ABOVE_RANGE', '{MylifeTranslationDesigner.GetJSEncodedString("AboveTarget")}');");
            BrowserControl.ExecuteScript($"ChartAdapter.setLabel('DECLARE_IN_RANGE', '{MylifeTranslationDesigner.GetJSEncodedString("WithinTarget")}');");
            BrowserControl.ExecuteScript($"ChartAdapter.setLabel('DECLARE_BELOW_RANGE', '{MylifeTranslationDesigner.GetJSEncodedString("BelowTarget")}');");
            BrowserControl.ExecuteScript($"ChartAdapter.setLabel('DECLARE_BG_HIGH', '{MylifeTranslationDesigner.GetJSEncodedString("BGHigh")}');");
            BrowserControl.ExecuteScript($"ChartAdapter.setLabel('DECLARE_BG_LOW', '{MylifeTranslationDesigner.GetJSEncodedString("BGLow")}');");
            BrowserControl.ExecuteScript($"ChartAdapter.setLabel('DECLARE_BG_VERY_HIGH', '{MylifeTranslationDesigner.GetJSEncodedString("BGVeryHigh")}');");
            BrowserControl.ExecuteScript($"ChartAdapter.setLabel('DECLARE_BG_VERY_LOW', '{MylifeTranslationDesigner.GetJSEncodedString("BGVeryLow")}');");
            BrowserControl.ExecuteScript($"ChartAdapter.setLabel('DECLARE_BG_IN_RANGE', '{MylifeTranslationDesigner.GetJSEncodedString("TargetValidation")}');");
            BrowserControl.ExecuteScript($"ChartAdapter.setLabel('DECLARE_READINGS', '{MylifeTranslationDesigner.GetJSEncodedString("Readings")}');");
            BrowserControl.ExecuteScript($"ChartAdapter.setLabel('DECLARE_TIME', '{MylifeTranslationDesigner.GetJSEncodedString("Time")}');");
            BrowserControl.ExecuteScript($"ChartAdapter.setLabel('DECLARE_HYPO', '{MylifeTranslationDesigner.GetJSEncodedString("HypoColon")}');");
            BrowserControl.ExecuteScript($"ChartAdapter.setLabel('BG_DECLARE', '{MylifeTranslationDesigner.GetJSEncodedString("TimeLineBg")}');");
            BrowserControl.ExecuteScript($"ChartAdapter.setLabel('NO_DATA_TO_PLOT', '{MylifeTranslationDesigner.GetJSEncodedString("NoDataToPlot")}');");

            cSeriesItemUnit bgScaling = new cSeriesItemUnit();
            cBgRange bgRange = new cBgRange();

            // Scale and ranges both follow the user's preferred unit, so axis values and limits
            // share one unit.
            if (ChartData.UserPreferences.PreferredBloodGlucoseUnit == eBloodGlucoseUnit.MG_DL)
            {
                bgScaling.label = MylifeTranslationDesigner.GetString("BloodGlucoseUnitmgdl");
                // Automatic scaling uses the smaller top value (400 mg/dL, or 22 mmol/L below);
                // any other setting uses 600 or 33. With a step of 50, a top of 400 gives 8 axis
                // intervals.
                if (ChartData.UserPreferences.ChartScaling == eChartScaling.Automatic)
                {
                    bgScaling.max = 400;
                }
                else
                {
                    bgScaling.max = 600;
                }
                bgScaling.step = 50;

                bgRange.from = ChartData.PatientProfile.GlucoseTargetLower.AsMgDl;
                bgRange.to = ChartData.PatientProfile.GlucoseTargetUpper.AsMgDl;
                bgRange.hyper = ChartData.PatientProfile.GlucoseHyper.AsMgDl;
                bgRange.hypo = ChartData.PatientProfile.GlucoseHypo.AsMgDl;
                bgRange.agpUpper = ChartData.UserPreferences.AGPUpperTarget.AsMgDl;
                bgRange.agpLower = ChartData.UserPreferences.AGPLowerTarget.AsMgDl;

                // Zero decimals for mg/dL and one for mmol/L (see rounding = 1 below), since
                // mmol/L values are small numbers such as 5.6.
                bgScaling.rounding = 0;
            }
            else
            {
                bgScaling.label = MylifeTranslationDesigner.GetString("BloodGlucoseUnitmmol");

                if (ChartData.UserPreferences.ChartScaling == eChartScaling.Automatic)
                {
                    bgScaling.max = 22;
                }
                else
                {
                    bgScaling.max = 33;
                }
                bgScaling.step = 3;

                bgRange.from = ChartData.PatientProfile.GlucoseTargetLower.AsMmolL;
                bgRange.to = ChartData.PatientProfile.GlucoseTargetUpper.AsMmolL;
                bgRange.hyper = ChartData.PatientProfile.GlucoseHyper.AsMmolL;
                bgRange.hypo = ChartData.PatientProfile.GlucoseHypo.AsMmolL;
                bgRange.agpUpper = ChartData.UserPreferences.AGPUpperTarget.AsMmolL;
                bgRange.agpLower = ChartData.UserPreferences.AGPLowerTarget.AsMmolL;

                bgScaling.rounding = 1;
            }
            // The same range object is sent to both Dashboard and OverallView so the two views
            // draw identical limits.
            BrowserControl.ExecuteScript($"Dashboard.setBgUnit({bgScaling.ToJson()});");
            BrowserControl.ExecuteScript($"Dashboard.setBgRange({bgRange.ToJson()});");
            BrowserControl.ExecuteScript($"OverallView.setBgRange({bgRange.ToJson()});");
            BrowserControl.ExecuteScript($"OverallView.setBgRangeMaxAndMin('{bgScaling.label}');");

            // The translated text is a format string; its {0} placeholder receives the unit label
            // chosen above.
            var avgBgLabel = string.Format(MylifeTranslationDesigner.GetJSEncodedString("AvgBG"), bgScaling.label);
            BrowserControl.ExecuteScript($"ChartAdapter.setLabel('TITLE_AVG_CGM_BG', '{avgBgLabel}');");

            BrowserControl.ExecuteScript($"Dashboard.setDateTimeFormat('{ChartData.UserPreferences.PreferredTimeFormat}');");

            // Statistics are optional; without a result the page keeps whatever it shows for the
            // mean and deviation.
            if (ChartData.StatisticsResult != null)
            {
                // Invariant culture keeps a dot as the decimal separator, for example 7.5 rather
                // than 7,5, so the value reads the same on the script side in any locale.
                BrowserControl.ExecuteScript($"Dashboard.setStdDeviation('{ChartData.StatisticsResult.BgStandardDeviation.ToString(CultureInfo.InvariantCulture)}');");
                BrowserControl.ExecuteScript($"Dashboard.setAverageBg('{ChartData.StatisticsResult.BgAverageValue.ToString(CultureInfo.InvariantCulture)}');");
            }

            moStatsCalculator = new cStatisticsCalculator();

            BrowserControl.ExecuteScript($"Dashboard.setDateFormat('{ChartData.UserPreferences.DateFormat}');");

            BrowserControl.ExecuteScript($"Dashboard.setAmPmUnitLbl('{MylifeTranslationDesigner.GetJSEncodedString("TimeAM")}', '{MylifeTranslationDesigner.GetJSEncodedString("TimePM")}');");

            BrowserControl.ExecuteScript($"ChartAdapter.setLabel('ABOVE_CHART_USES_AGP_TARGET_RANGE', '{MylifeTranslationDesigner.GetJSEncodedString("AboveChartUsesAgpTargetRange")}');");
            BrowserControl.ExecuteScript($"ChartAdapter.setLabel('ABOVE_CHART_USES_BG_RANGE', '{MylifeTranslationDesigner.GetJSEncodedString("AboveChartUsesBGTargetRange")}');");

            ExportChartData();

        }

        /// <summary>
        /// Pushes the date span and readings to the page and runs the statistics calculator, so it
        /// needs moStatsCalculator from Prepare. OnChartDataChanged calls it again for each data
        /// change.
        /// </summary>
        public override void ExportChartData()
        {
            DateTime ptFrom = ChartData.DateFrom;
            DateTime ptTo = ChartData.DateTo;

            // The flag is inverted: true is sent when IsCGMMode is false, and false when it is
            // true.
            BrowserControl.ExecuteScript(@"Dashboard.setBGMCGMMode(" + (ChartData.IsCGMMode == false ? "true" : "false") + ");");
            BrowserControl.ExecuteScript($"HyposChart.setDate({cDateTimeHelper.ToUnixTime(ptFrom)},{cDateTimeHelper.ToUnixTime(ptTo)});");
            BrowserControl.ExecuteScript($"DistributionCharts.setDate({cDateTimeHelper.ToUnixTime(ptFrom)},{cDateTimeHelper.ToUnixTime(ptTo)});");

            var statsOptions = new cStatisticsCalculationOptions();
            statsOptions.FilterSettings = ChartData.FilterSettings;
            statsOptions.PreferredBloodGlucoseUnit = ChartData.UserPreferences.PreferredBloodGlucoseUnit;
            statsOptions.PatientProfile = ChartData.PatientProfile;
            // Only the calendar date is kept, so the time of day in DateFrom and DateTo is dropped
            // and both bounds count as whole days.
            statsOptions.InclusiveLower = new LocalDate(ptFrom.Year, ptFrom.Month, ptFrom.Day);
            statsOptions.InclusiveUpper = new LocalDate(ptTo.Year, ptTo.Month, ptTo.Day);

            statsOptions.DateTimeService = ChartData.DateTimeService;
            statsOptions.PreferredNutritionUnit = ChartData.UserPreferences.PreferredNutritionUnit;
            statsOptions.UserPreferenecs = ChartData.UserPreferences;
            // Four values are requested from the calculator: mean, standard deviation, range split
            // and hourly median.
            statsOptions.SetOption(eStatisticsValue.BgAverageValue);
            statsOptions.SetOption(eStatisticsValue.BgStdDev);
            statsOptions.SetOption(eStatisticsValue.BgRanges);
            statsOptions.SetOption(eStatisticsValue.BGMedianMiddlePerHour);


            // The calculator receives the events as an array together with the same date bounds
            // and mode used for the page.
            moStatsCalculator.Process(ChartData.EventList.ToArray<cEvent>(), statsOptions, ChartData.DateTimeService, statsOptions.InclusiveLower, statsOptions.InclusiveUpper, ChartData.IsCGMMode, false);

            
            var oChartItemsConverter = new cChartItemConverter(ChartData.DateTimeService, ChartData.Formatting);
            // ItemList is a SortedSet of series items whose x is read as seconds since the Unix
            // epoch in the helpers below.
            var bgItems = oChartItemsConverter.GetBgItems(ChartData.EventList);

            // The readings are serialized separately for each view, and both views receive the
            // same list.
            BrowserControl.ExecuteScript($"OverallView.setBgItems({bgItems.Serialize()});");

            BrowserControl.ExecuteScript($"Dashboard.setBgItems({bgItems.Serialize()});");
            // The hypo chart receives per-day counts rather than the raw readings. The counts
            // cover the same from and to dates that HyposChart.setDate received above.
            BrowserControl.ExecuteScript($"HyposChart.setBgItems({GetHyposAmountList(bgItems.ItemList, ptFrom, ptTo).Serialize()});");

            // The return value is not used here.
            CalculateAvgBGRange(bgItems.ItemList);

            // The total number of readings, counted after any filtering done by the converter.
            BrowserControl.ExecuteScript($"DistributionCharts.setReadings({bgItems.ItemList.Count});");

        }

        private cSeriesItemList GetBgAmountList(SortedSet<cSeriesItem> poItemList, DateTime from, DateTime to)
        {
            Int32[] amountArr = new Int32[(to.Date - from.Date).Days + 1];
            DateTime dt;
            Int32 daysToAdd;

            foreach (cSeriesItem item in poItemList)
            {
                dt = new DateTime(1970, 1, 1, 0, 0, 0);
                dt = dt.AddSeconds((int)item.x);
                dt = dt.ToLocalTime();
                daysToAdd = (dt.Date - from.Date).Days;
                if (daysToAdd == -1)
                {
                    daysToAdd = 0;
                }
                amountArr[daysToAdd] += 1;
            }

            cSeriesItemList list = new cSeriesItemList();
            for (int i = 0; i < amountArr.Length; i++)
            {
                dt = from.Date;
                Int64 unixTime = cDateTimeHelper.ToUnixTime(dt.AddDays(i));
                list.ItemList.Add(new cSeriesItem()
                {
                    x = unixTime,
                    y = amountArr[i]
                });
            }
            return list;
        }

        /// <summary>
        /// Returns one item per day from from.Date to to.Date; each item's x comes from
        /// cDateTimeHelper.ToUnixTime for that day and its y is the number of readings at or below
        /// the hypo limit. Days without a hypo still yield an item with y = 0.
        /// </summary>
        private cSeriesItemList GetHyposAmountList(SortedSet<cSeriesItem> poItemList, DateTime from, DateTime to)
        {
            // One counter per calendar day, both ends inclusive; a reading whose local date falls
            // outside the period is not counted.
            Int32[] amountArr = new Int32[(to.Date - from.Date).Days + 1];
            // The limit is taken in the user's preferred unit, the same choice Prepare makes for
            // the chart ranges.
            var hypo = ChartData.PatientProfile.GlucoseHypo;
            var hyposLimit = ChartData.UserPreferences.PreferredBloodGlucoseUnit == eBloodGlucoseUnit.MG_DL ?
                                (float)hypo.AsMgDl :
                                (float)hypo.AsMmolL;

            foreach (var item in poItemList)
            {
                // The comparison is inclusive, so a reading exactly at the limit counts as a hypo.
                if (Convert.ToDouble(item.y) <= hyposLimit)
                {
                    // The epoch DateTime has Kind Unspecified, which ToLocalTime treats as UTC;
                    // the day index is therefore the local calendar day of the reading.
                    var dt = new DateTime(1970, 1, 1, 0, 0, 0);
                    dt = dt.AddSeconds((int)item.x);
                    dt = dt.ToLocalTime();
                    // For example, from = 3 March 10:00 and to = 5 March 08:00 give 3 counters; a
                    // reading at 4 March 23:30 local time gets index 1.
                    int daysToAdd = (dt.Date - from.Date).Days;
                    if (daysToAdd >= 0 && daysToAdd < amountArr.Length)
                    {
                        amountArr[daysToAdd] += 1;
                    }
                }
            }

            cSeriesItemList list = new cSeriesItemList();

            for (int i = 0; i < amountArr.Length; i++)
            {
                // from.Date plus i days gives the start of each counted day. Because of this, the
                // x values line up with the day indexes used above.
                var dt = from.Date;
                Int64 unixTime = cDateTimeHelper.ToUnixTime(dt.AddDays(i));
                list.ItemList.Add(new cSeriesItem()
                {
                    x = unixTime,
                    y = amountArr[i]
                });
            }
            return list;
        }

        /// <summary>
        /// Readings under targetRange.from raise inTargetRange and readings over targetRange.to
        /// raise aboveTargetRange. Readings between the two limits raise neither counter, so they
        /// fall into the remainder computed at the end.
        /// </summary>
        private cBGDistributionPieData.BGRanges CalculateAvgBGRange(SortedSet<cSeriesItem> poItemList)
        {
            //Get target range
            cBgRange targetRange = new cBgRange();

            if (ChartData.UserPreferences.PreferredBloodGlucoseUnit == eBloodGlucoseUnit.MG_DL)
            {
                targetRange.from = ChartData.PatientProfile.GlucoseTargetLower.AsMgDl;
                targetRange.to = ChartData.PatientProfile.GlucoseTargetUpper.AsMgDl;
                targetRange.agpUpper = ChartData.UserPreferences.AGPUpperTarget.AsMgDl;
                targetRange.agpLower = ChartData.UserPreferences.AGPLowerTarget.AsMgDl;
            }
            else
            {
                targetRange.from = ChartData.PatientProfile.GlucoseTargetLower.AsMmolL;
                targetRange.to = ChartData.PatientProfile.GlucoseTargetUpper.AsMmolL;
                targetRange.agpUpper = ChartData.UserPreferences.AGPUpperTarget.AsMmolL;
                targetRange.agpLower = ChartData.UserPreferences.AGPLowerTarget.AsMmolL;
            }


            int aboveTargetRange = 0;
            int belowTargetRange = 0;
            int inTargetRange = 0;
            foreach (cSeriesItem item in poItemList)
            {
                int bg = Convert.ToInt32(item.y);
                if (bg < targetRange.from)
                {
                    inTargetRange++;
                }
                else if (bg > targetRange.to)
                {
                    aboveTargetRange++;
                }
            }

            // An empty list skips the percentages, and all three values stay 0.
            if (poItemList.Count > 0)
            {
                if (inTargetRange > 0)
                {
                    // Convert.ToInt32 rounds to the nearest integer, with ties going to the even
                    // one; for example, 3 of 7 readings gives 42.857, which becomes 43.
                    inTargetRange = Convert.ToInt32((float)inTargetRange / poItemList.Count * 100f);
                }
                if (aboveTargetRange > 0)
                {
                    aboveTargetRange = Convert.ToInt32((float)aboveTargetRange / poItemList.Count * 100f);
                }

                //due to rounding values, in range plus above range may not be 100%
                belowTargetRange = 100 - inTargetRange - aboveTargetRange;
            }
            return new cBGDistributionPieData.BGRanges(inTargetRange, belowTargetRange, aboveTargetRange, true);
        }

        /// <summary>
        /// Does nothing before Prepare has run or while there is no chart data, so the calculator
        /// and page objects are never used too early.
        /// </summary>
        public override void OnChartDataChanged()
        {
            if (IsPrepared && moChartData != null)
            {
                ExportChartData();
                RedrawChart(true);
            }
        }

        /// <summary>
        /// Clears all four page charts. Prepare and RedrawChart both call this before drawing.
        /// </summary>
        private void CleanUpChartData()
        {
            BrowserControl.ExecuteScript("Dashboard.clearChart();");
            BrowserControl.ExecuteScript("HyposChart.clearChart();");
            BrowserControl.ExecuteScript("OverallView.clearChart();");
            BrowserControl.ExecuteScript("DistributionCharts.clearChart();");
        }

        /// <summary>
        /// Clears the charts, sends the current statistics again and re-initialises the adapter
        /// before the base class redraws, so old drawings do not stay on the page.
        /// </summary>
        public void RedrawChart(bool ptAdoptData)
        {
            CleanUpChartData();

            if (ChartData.StatisticsResult != null)
            {
                BrowserControl.ExecuteScript($"Dashboard.setStdDeviation('{ChartData.StatisticsResult.BgStandardDeviation.ToString(CultureInfo.InvariantCulture)}');");
                BrowserControl.ExecuteScript($"Dashboard.setAverageBg('{ChartData.StatisticsResult.BgAverageValue.ToString(CultureInfo.InvariantCulture)}');");
            }


            // The adapter is initialised after the clear and the statistics values, and before the
            // base redraw.
            BrowserControl.ExecuteScript("ChartAdapter.init();");

            base.RedrawChart(ptAdoptData);
        }
    }
}
