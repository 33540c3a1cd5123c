/*
 * Feeds a browser-hosted blood glucose distribution chart by running scripts in BrowserControl.
 * Prepare loads the chart script and pushes translated labels, then calls ExportChartData.
 * ExportChartData sends the date window, glucose axis and target range, then sorts the secondary
 * glucose readings into seven time-of-day buckets. For the all-day set and each bucket it computes
 * below/within/above-target percentages, picks the readings to plot from the filter settings, and
 * sends one serialised pie data object to the scripts. OnChartDataChanged repeats the export and
 * redraws, but only once the chart is prepared, because ExportChartData uses the calculator
 * Prepare creates.
 */
using System;
using System.Linq;
using Valrolin.mylife.Client.Charts.Charts.Helper;
using Valrolin.mylife.Client.Charts.Charts.Models;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Client.Services.Reports;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;
using Dorbetia.UI.SvgCharts.Helper;

namespace Valrolin.mylife.Client.Charts.Charts
{
    /// <summary>
    /// Chart whose data is computed in C# and handed to the Distribution, DistributionCharts and
    /// ChartAdapter script objects as JSON or literal script arguments.
    /// </summary>
    public class cDistributionChart : cMylifeChart
    {
        /// <summary>
        /// Created in Prepare, so ExportChartData must not run before Prepare has.
        /// </summary>
        cStatisticsCalculator moStatsCalculator;

        private static Random moRandom = new Random();

        public override void Prepare()
        {
            base.Prepare();

            // A fresh calculator is built on every Prepare, before the ExportChartData call at the
            // end of this method that uses it.
            moStatsCalculator = new cStatisticsCalculator();

            // The adapter script has to be loaded before any of the Distribution or ChartAdapter
            // calls below can resolve in the browser.
            BrowserControl.AddAssemblyScript("Valrolin.mylife.Client.Charts", "Valrolin.mylife.Client.Charts.ChartAdapters.distribution.js");
            BrowserControl.ExecuteScript("Distribution.clearChart();");
            
            // Each label key is a literal placed inside single quotes, with a JS-encoded
            // translation as the value, so the text can sit inside the quoted script argument.
            BrowserControl.ExecuteScript($"ChartAdapter.setLabel('{"DECLARE_ABOVE_RANGE"}', '{MylifeTranslationDesigner.GetJSEncodedString("AboveTarget")}');");
            BrowserControl.ExecuteScript($"ChartAdapter.setLabel('{"DECLARE_IN_RANGE"}', '{MylifeTranslationDesigner.GetJSEncodedString("WithinTarget")}');");
            BrowserControl.ExecuteScript($"ChartAdapter.setLabel('{"DECLARE_BELOW_RANGE"}', '{MylifeTranslationDesigner.GetJSEncodedString("BelowTarget")}');");
            
            BrowserControl.ExecuteScript($"ChartAdapter.setLabel('{"TITLE_ALLDAY_PIE"}', '{MylifeTranslationDesigner.GetJSEncodedString("AllDay")}');");
            BrowserControl.ExecuteScript($"ChartAdapter.setLabel('{"TITLE_NIGHT_PIE"}', '{MylifeTranslationDesigner.GetJSEncodedString("NightTime")}');");
            BrowserControl.ExecuteScript($"ChartAdapter.setLabel('{"TITLE_BEFORE_DINNER_PIE"}', '{MylifeTranslationDesigner.GetJSEncodedString("BeforeDinner")}');");
            BrowserControl.ExecuteScript($"ChartAdapter.setLabel('{"TITLE_BEFORE_BREAKFAST_PIE"}', '{MylifeTranslationDesigner.GetJSEncodedString("BeforeBreakfast")}');");
            BrowserControl.ExecuteScript($"ChartAdapter.setLabel('{"TITLE_BEFORE_LUNCH_PIE"}', '{MylifeTranslationDesigner.GetJSEncodedString("BeforeLunch")}');");
            BrowserControl.ExecuteScript($"ChartAdapter.setLabel('{"TITLE_AFTER_DINNER_PIE"}', '{MylifeTranslationDesigner.GetJSEncodedString("AfterDinner")}');");
            BrowserControl.ExecuteScript($"ChartAdapter.setLabel('{"TITLE_AFTER_BREAKFAST_PIE"}', '{MylifeTranslationDesigner.GetJSEncodedString("AfterBreakfast")}');");
            BrowserControl.ExecuteScript($"ChartAdapter.setLabel('{"TITLE_AFTER_LUNCH_PIE"}', '{MylifeTranslationDesigner.GetJSEncodedString("AfterLunch")}');");
            // The arrow is added around the encoded text, before it for the previous-week label
            // here and after it for the next-week label on the following line.
            BrowserControl.ExecuteScript($"ChartAdapter.setLabel('{"LBL_PREV_WEEK"}', '{"< " + MylifeTranslationDesigner.GetJSEncodedString("PreviousWeek")}');");
            BrowserControl.ExecuteScript($"ChartAdapter.setLabel('{"LBL_NEXT_WEEK"}', '{MylifeTranslationDesigner.GetJSEncodedString("NextWeek") + " >"}');");

            BrowserControl.ExecuteScript($"ChartAdapter.setLabel('{"TITLE_INSULIN_PIE"}', '{MylifeTranslationDesigner.GetJSEncodedString("InsulindeliveryNoUnits")}');");
            BrowserControl.ExecuteScript($"ChartAdapter.setLabel('{"TITLE_BOLUS_TYPE_PIE"}', '{MylifeTranslationDesigner.GetJSEncodedString("MealBolusTypes")}');");
            BrowserControl.ExecuteScript($"ChartAdapter.setLabel('{"TITLE_BOLUS_CALC_PIE"}', '{MylifeTranslationDesigner.GetJSEncodedString("BolusCalculatorSettings")}');");

            BrowserControl.ExecuteScript($"ChartAdapter.setLabel('{"LBL_PIE_BOLUS"}', '{MylifeTranslationDesigner.GetJSEncodedString("Bolus")}');");
            BrowserControl.ExecuteScript($"ChartAdapter.setLabel('{"LBL_PIE_BASAL"}', '{MylifeTranslationDesigner.GetJSEncodedString("Basal")}');");
            BrowserControl.ExecuteScript($"ChartAdapter.setLabel('{"LBL_PIE_MEAL_BOLUS"}', '{MylifeTranslationDesigner.GetJSEncodedString("MealBolusOnly")}');");
            BrowserControl.ExecuteScript($"ChartAdapter.setLabel('{"LBL_PIE_CORR_BOLI"}', '{MylifeTranslationDesigner.GetJSEncodedString("CorrectionMealBolusCombined")}');");
            BrowserControl.ExecuteScript($"ChartAdapter.setLabel('{"LBL_PIE_CORR_BOLUS"}', '{MylifeTranslationDesigner.GetJSEncodedString("CorrectionBolusOnly")}');");
            BrowserControl.ExecuteScript($"ChartAdapter.setLabel('{"LBL_PIE_CALC_ANALOG"}', '{MylifeTranslationDesigner.GetJSEncodedString("BolusAnalogCalculator")}');");
            BrowserControl.ExecuteScript($"ChartAdapter.setLabel('{"LBL_PIE_CALC_INCREASED"}', '{MylifeTranslationDesigner.GetJSEncodedString("BolusIncreasedCalculator")}');");
            BrowserControl.ExecuteScript($"ChartAdapter.setLabel('{"LBL_PIE_CALC_DECREASED"}', '{MylifeTranslationDesigner.GetJSEncodedString("BolusDecreasedCalculator")}');");
            BrowserControl.ExecuteScript($"ChartAdapter.setLabel('{"LBL_PIE_TEMP_BASALDIFF"}', '{MylifeTranslationDesigner.GetJSEncodedString("TemporaryBasalRateChangesPlu")}');");
            BrowserControl.ExecuteScript($"ChartAdapter.setLabel('{"LBL_PIE_DELIVERY_SUSPEND"}', '{MylifeTranslationDesigner.GetJSEncodedString("InsulinDeliverySuspendPlu")}');");

            BrowserControl.ExecuteScript($"ChartAdapter.setLabel('{"LBL_NO_DATA_TO_PLOT"}', '{MylifeTranslationDesigner.GetJSEncodedString("NoDataToPlot")}');");


            // Labels are all sent before the first data export, so the scripts already have their
            // texts when data arrives.
            ExportChartData();
        }

        /// <summary>
        /// Also called from OnChartDataChanged; every call resends all dates, axis settings and pie
        /// data rather than a delta.
        /// </summary>
        public override void ExportChartData()
        {
            var loDateFrom = ChartData.DateFrom;
            var loDateTo = ChartData.DateTo;
            // The displayed range starts on the Monday of the week that contains DateFrom, while
            // the real filter bounds stay DateFrom and DateTo.
            var loStartMonday = FindPreviousMonday(loDateFrom);

            // Dates are passed to the script as Unix timestamps produced by cDateTimeHelper.
            BrowserControl.ExecuteScript($"Distribution.setDateFrom({cDateTimeHelper.ToUnixTime(loDateFrom)});");
            BrowserControl.ExecuteScript($"Distribution.setDateTo({cDateTimeHelper.ToUnixTime(loDateTo)});");
            BrowserControl.ExecuteScript($"Distribution.setDisplayDateFrom({cDateTimeHelper.ToUnixTime(loStartMonday)});");

            var stats = new cStatisticsCalculationOptions();
            stats.FilterSettings = ChartData.FilterSettings;
            stats.PreferredBloodGlucoseUnit = ChartData.UserPreferences.PreferredBloodGlucoseUnit;
            stats.PatientProfile = ChartData.PatientProfile;
            // Only the calendar date of DateFrom and DateTo is kept; the time of day is dropped
            // when building the LocalDate bounds.
            stats.InclusiveLower = new NodaTime.LocalDate(loDateFrom.Year, loDateFrom.Month, loDateFrom.Day);
            stats.InclusiveUpper = new NodaTime.LocalDate(loDateTo.Year, loDateTo.Month, loDateTo.Day);
            stats.PreferredNutritionUnit = ChartData.UserPreferences.PreferredNutritionUnit;
            stats.SetOption(eStatisticsValue.BolusBasalRatePerDay);
            stats.SetOption(eStatisticsValue.BolusBasalRatePerDay);

            // The calculator gets an array snapshot of the primary event list together with the
            // same date bounds stored in the options.
            moStatsCalculator.Process(ChartData.EventList.ToArray(), stats, ChartData.DateTimeService, stats.InclusiveLower, stats.InclusiveUpper, ChartData.IsCGMMode, false);

            var loBgRange = new cSeriesItemUnit();
            var loPathRange = new cBgRange();
            // Axis scale and target range follow the preferred unit: mg/dL uses a maximum of 400
            // (automatic scaling) or 600 with step 100, while mmol/L uses 22 or 33 with step 5.
            if (ChartData.UserPreferences.PreferredBloodGlucoseUnit == eBloodGlucoseUnit.MG_DL)
            {
                // The format string is JS-encoded, while the unit name inserted into it comes from
                // GetString.
                loBgRange.label = string.Format(MylifeTranslationDesigner.GetJSEncodedString("GlucoseWithUnit"), MylifeTranslationDesigner.GetString("BloodGlucoseUnitmgdl"));
                if (ChartData.UserPreferences.ChartScaling == eChartScaling.Automatic)
                {
                    loBgRange.max = 400;
                }
                else
                {
                    loBgRange.max = 600;
                }

                loBgRange.step = 100;

                // The target bounds read here are used both for the chart band and for classifying
                // every reading as low or high further down.
                loPathRange.from = ChartData.PatientProfile.GlucoseTargetLower.AsMgDl;
                loPathRange.to = ChartData.PatientProfile.GlucoseTargetUpper.AsMgDl;
            }
            else
            {
                loBgRange.label = string.Format(MylifeTranslationDesigner.GetJSEncodedString("GlucoseWithUnit"), MylifeTranslationDesigner.GetString("BloodGlucoseUnitmmol"));
                if (ChartData.UserPreferences.ChartScaling == eChartScaling.Automatic)
                {
                    loBgRange.max = 22;
                }
                else
                {
                    loBgRange.max = 33;
                }

                loBgRange.step = 5;

                loPathRange.from = ChartData.PatientProfile.GlucoseTargetLower.AsMmolL;
                loPathRange.to = ChartData.PatientProfile.GlucoseTargetUpper.AsMmolL;
            }

            // The axis description goes first, then the target band, both as JSON.
            this.BrowserControl.ExecuteScript($"Distribution.setBgUnit({loBgRange.ToJson()});");
            this.BrowserControl.ExecuteScript($"Distribution.setBgRange({loPathRange.ToJson()});");

            var loChartItemConverter = new cChartItemConverter(ChartData.DateTimeService, ChartData.Formatting);
            loChartItemConverter.GetBgDistItems(ChartData.EventList);
            // Only the secondary event list's result is kept; its readings drive all bucket counts
            // and the plotted list.
            var secondary = loChartItemConverter.GetBgDistItems(ChartData.SecondaryEventList);

            var loPatientProfile = ChartData.PatientProfile;

            // time filter
            cDateTimeService.DayTimesHelper loNightTimeRange = new cDateTimeService.DayTimesHelper(loPatientProfile.NightTimeRangeFrom, loPatientProfile.NightTimeRangeTo);
            // Each helper pairs a from/to time of day from the patient profile; IsInDateTime
            // decides membership, so any wrap past midnight is handled there.
            cDateTimeService.DayTimesHelper loBeforeBreakfastTimeRange = new cDateTimeService.DayTimesHelper(loPatientProfile.BeforeBreakfastTimeRangeFrom, loPatientProfile.BeforeBreakfastTimeRangeTo);
            cDateTimeService.DayTimesHelper loAfterBreakfastTimeRange = new cDateTimeService.DayTimesHelper(loPatientProfile.AfterBreakfastTimeRangeFrom, loPatientProfile.AfterBreakfastTimeRangeTo);
            cDateTimeService.DayTimesHelper loBeforeLunch = new cDateTimeService.DayTimesHelper(loPatientProfile.BeforeLunchTimeRangeFrom, loPatientProfile.BeforeLunchTimeRangeTo);
            cDateTimeService.DayTimesHelper loAfterLunchTimeRange = new cDateTimeService.DayTimesHelper(loPatientProfile.AfterLunchTimeRangeFrom, loPatientProfile.AfterLunchTimeRangeTo);
            cDateTimeService.DayTimesHelper loBeforeDinnerTimeRange = new cDateTimeService.DayTimesHelper(loPatientProfile.BeforeDinnerTimeRangeFrom, loPatientProfile.BeforeDinnerTimeRangeTo);
            cDateTimeService.DayTimesHelper loAfterDinnerTimeRange = new cDateTimeService.DayTimesHelper(loPatientProfile.AfterDinnerTimeRangeFrom, loPatientProfile.AfterDinnerTimeRangeTo);

            // One list per time-of-day bucket, in the same order used later for the filter flags
            // and the pie data fields.
            var night = new System.Collections.Generic.List<Dorbetia.UI.SvgCharts.Model.cSeriesItem>();
            var beforeBreakfast = new System.Collections.Generic.List<Dorbetia.UI.SvgCharts.Model.cSeriesItem>();
            var afterBreakfast = new System.Collections.Generic.List<Dorbetia.UI.SvgCharts.Model.cSeriesItem>();
            var beforeLunch = new System.Collections.Generic.List<Dorbetia.UI.SvgCharts.Model.cSeriesItem>();
            var afterLunch = new System.Collections.Generic.List<Dorbetia.UI.SvgCharts.Model.cSeriesItem>();
            var beforeDinner = new System.Collections.Generic.List<Dorbetia.UI.SvgCharts.Model.cSeriesItem>();
            var afterDinner = new System.Collections.Generic.List<Dorbetia.UI.SvgCharts.Model.cSeriesItem>();

            // Every reading is tested against the buckets in a fixed order and lands in the first
            // one that matches, so overlapping ranges favour the earlier bucket; a reading outside
            // all ranges appears only in the all-day list.
            foreach (var loEvent in secondary.ItemList)
            {
                // The x value is treated as Unix seconds and converted to local date and time
                // through the chart's DateTimeService.
                var loInstant = NodaTime.Instant.FromUnixTimeSeconds(System.Convert.ToInt64(loEvent.x));
                var loDateTime = ChartData.DateTimeService.InstantToDateTime(loInstant);
                var loValue = System.Convert.ToInt32(loEvent.y);

                // Only hours, minutes and seconds are kept, so readings from different days are
                // bucketed by clock time alone.
                var loTimeOfDay = new System.TimeSpan(loDateTime.Hour, loDateTime.Minute, loDateTime.Second);

                // Example: with a night range of 22:00 to 06:00 and a before-breakfast range of
                // 06:00 to 09:00, a reading at 06:00 goes into whichever range matches first,
                // night here if IsInDateTime includes the end time.
                if (ChartData.DateTimeService.IsInDateTime(loNightTimeRange, loTimeOfDay)) { night.Add(loEvent); }
                else if (ChartData.DateTimeService.IsInDateTime(loBeforeBreakfastTimeRange, loTimeOfDay)) { beforeBreakfast.Add(loEvent); }
                else if (ChartData.DateTimeService.IsInDateTime(loAfterBreakfastTimeRange, loTimeOfDay)) { afterBreakfast.Add(loEvent); }
                else if (ChartData.DateTimeService.IsInDateTime(loBeforeLunch, loTimeOfDay)) { beforeLunch.Add(loEvent); }
                else if (ChartData.DateTimeService.IsInDateTime(loAfterLunchTimeRange, loTimeOfDay)) { afterLunch.Add(loEvent); }
                else if (ChartData.DateTimeService.IsInDateTime(loBeforeDinnerTimeRange, loTimeOfDay)) { beforeDinner.Add(loEvent); }
                else if (ChartData.DateTimeService.IsInDateTime(loAfterDinnerTimeRange, loTimeOfDay)) { afterDinner.Add(loEvent); }
            }

            // Index 0 holds all secondary readings and indexes 1 to 7 hold the buckets; this order
            // must match FilterSettings and the BGRangeList indexes read when the pie data is
            // built.
            var Lists = new System.Collections.Generic.List<Dorbetia.UI.SvgCharts.Model.cSeriesItem>[] { secondary.ItemList.ToList(), night, beforeBreakfast, afterBreakfast, beforeLunch, afterLunch, beforeDinner, afterDinner };

            // Filled one entry per list in the loop below, in the same index order as Lists.
            var BGRangeList = new cBGDistributionPieData.BGRanges[Lists.Length];

            // The all-day flag comes first, followed by the seven time-of-day flags in bucket
            // order.
            var FilterSettings = new bool[] { stats.FilterSettings.AllDay, stats.FilterSettings.NightTime, stats.FilterSettings.BeforeBreakfast, stats.FilterSettings.AfterBreakfast, stats.FilterSettings.BeforeLunch, stats.FilterSettings.AfterLunch, stats.FilterSettings.BeforeDinner, stats.FilterSettings.AfterDinner };
            int ListCounter = 0;
            foreach (var List in Lists)
            {
                var LowCounter = 0;
                var NormalCounter = 0;
                var HighCounter = 0;

                foreach (var loItem in List)
                {
                    // A value equal to either target bound counts as neither low nor high, so it
                    // ends up in the within-target share.
                    var value = System.Convert.ToDecimal(loItem.y);
                    if (value < loPathRange.from)
                    {
                        LowCounter++;
                    }
                    else if (value > loPathRange.to)
                    {
                        HighCounter++;
                    }
                }

                // Berechnen der Prozentwerte
                int loCount = List.Count;
                // An empty list leaves all three values at zero, so its pie has no share at all
                // rather than a 100 percent in-range share.
                if (loCount > 0)
                {
                    // Convert.ToInt32 rounds to the nearest integer, with halves going to the even
                    // value; for example, 1 low reading out of 8 gives 12.5, which becomes 12.
                    LowCounter = System.Convert.ToInt32(((float)LowCounter / loCount) * 100f);
                    HighCounter = System.Convert.ToInt32(((float)HighCounter / loCount) * 100f);
                    // The in-range share is the remainder, so the three values always add up to
                    // 100; for example, 1 low and 1 high out of 3 gives 33 low, 33 high and 34 in
                    // range.
                    NormalCounter = 100 - LowCounter - HighCounter;
                }

                // Each entry carries its filter flag so the script can tell which pies were
                // selected.
                var BGRanges = new cBGDistributionPieData.BGRanges(LowCounter, NormalCounter, HighCounter, FilterSettings[ListCounter]);
                BGRangeList[ListCounter] = BGRanges;

                ListCounter++;
            }

            // Starts empty, so if no flag is set nothing is plotted, even though every pie still
            // gets its percentages.
            var BGEventList = new System.Collections.Generic.List<Dorbetia.UI.SvgCharts.Model.cSeriesItem>();

            // Both arrays are built with eight entries above, so execution continues to the else
            // branch.
            if (Lists.Length != FilterSettings.Length)
            {
                //shouldn't happen
                return;
            }
            else
            {
                // When the all-day flag is set, the full list is plotted and the time-of-day flags
                // are ignored for plotting.
                if (FilterSettings[0])
                {
                    //show only day selected
                    BGEventList = Lists[0];
                }
                else
                {
                    // Selected buckets are appended one bucket after another, so the result is
                    // grouped by time of day rather than sorted by time.
                    for (int i = 1; i < Lists.Length; i++)
                    {
                        if (FilterSettings[i])
                        {
                            foreach (var event_item in Lists[i])
                            {
                                BGEventList.Add(event_item);
                            }
                        }
                    }
                }
            }

            // BGRangeList indexes 0 to 7 map to Day, Night and the six meal buckets in the same
            // order as Lists.
            var loPieData = new cBGDistributionPieData() { BGEventList = BGEventList, Day = BGRangeList[0], Night = BGRangeList[1], BeforeBreakfast = BGRangeList[2], AfterBreakfast = BGRangeList[3], BeforeLunch = BGRangeList[4], AfterLunch = BGRangeList[5], BeforeDinner = BGRangeList[6], AfterDinner = BGRangeList[7] };
            // The same serialised data goes to both the Distribution and DistributionCharts script
            // objects.
            this.BrowserControl.ExecuteScript($"Distribution.setPieData({loPieData.Serialize()});");
            this.BrowserControl.ExecuteScript($"DistributionCharts.setPieData({loPieData.Serialize()});");
        }

        /// <summary>
        /// Moves back to the Monday of the same week and keeps the time of day; for example, a
        /// Wednesday (DayOfWeek 3) goes back 2 days and a Monday goes back 0.
        /// </summary>
        private System.DateTime FindPreviousMonday(System.DateTime poStartDay)
        {
            // DayOfWeek numbers Sunday as 0, so Sunday is handled apart and goes back 6 days
            // instead of forward 1.
            if (poStartDay.DayOfWeek == System.DayOfWeek.Sunday)
                return poStartDay.AddDays(-6);
            else
                return poStartDay.AddDays(-(int)poStartDay.DayOfWeek + 1);
        }

        /// <summary>
        /// Changes that arrive before Prepare, or while moChartData is null, are ignored here.
        /// </summary>
        public override void OnChartDataChanged()
        {
            if (IsPrepared && moChartData != null)
            {
                // Data is exported first and the chart redrawn afterwards, so the redraw runs
                // after the scripts have received the new values.
                ExportChartData();
                RedrawChart(true);
            }
        }

        /// <summary>
        /// Clears and reinitialises the Distribution script object before the base class redraw
        /// runs.
        /// </summary>
        public void RedrawChart(bool ptAdoptData)
        {
            BrowserControl.ExecuteScript("Distribution.clearChart();");
            BrowserControl.ExecuteScript("Distribution.init();");

            base.RedrawChart(ptAdoptData);
        }
    }
}
