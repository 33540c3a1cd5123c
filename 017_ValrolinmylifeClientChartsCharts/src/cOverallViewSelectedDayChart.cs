/*
 * Pushes one chosen day of glucose, basal, bolus and carb data, plus translated labels and patient
 * settings, into the overall_view_selected_day.js chart running in the browser control. Prepare
 * loads the script, clears the chart, picks a day and sends labels and settings. ExportChartData
 * cuts the series down to the date window and sends them. Setting SelectedDate or calling
 * OnChartDataChanged sends the data again and redraws, but only once the chart is prepared and
 * moChartData is set. Every step reaches the chart as a JavaScript string run through
 * BrowserControl.ExecuteScript.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorbetia.UI.SvgCharts.Helper;
using Dorbetia.UI.SvgCharts.Model;
using Valrolin.mylife.Client.Charts.Charts.Helper;
using Valrolin.mylife.Client.Charts.Charts.Models;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Client.Charts.Charts
{
    public class cOverallViewSelectedDayChart : cMylifeChart
    {
        /// <summary>
        /// Line limit passed to SeparateWordIntoLines when the bolus axis title is split into
        /// parts.
        /// </summary>
        private const int LINE_WIDTH_LIMIT = 17;
        /// <summary>
        /// Backing field for SelectedDate. It stays DateTime.MinValue until first set, and Prepare
        /// uses that value to mean no day has been chosen.
        /// </summary>
        private DateTime moSelectedDate;

        public DateTime SelectedDate
        {
            get { return moSelectedDate; }
            set
            {
                // Removes the time of day, so 14:35 on a date becomes 00:00 on that date. This
                // constructor gives the result DateTimeKind.Unspecified.
                moSelectedDate = new DateTime(value.Year, value.Month, value.Day, 0, 0, 0);
                // Setting the value sends fresh data and redraws straight away, but only when the
                // guard in OnChartDataChanged passes.
                OnChartDataChanged();
            }
        }

        public override void OnChartDataChanged()
        {
            // Before Prepare has run, or while no chart data is set, nothing is sent and the
            // change only shows on a later export.
            if (IsPrepared && moChartData != null)
            {
                // The data goes in before the named chart is cleared and redrawn, so the redraw
                // works on the new series.
                ExportChartData();
                ClearChart("OverallView_SelectedDay");
                RedrawChart(true);
            }
        }

        public override void Prepare()
        {
            base.Prepare();
            BrowserControl.AddAssemblyScript("Valrolin.mylife.Client.Charts",
                "Valrolin.mylife.Client.Charts.ChartAdapters.overall_view_selected_day.js");

            BrowserControl.ExecuteScript("OverallView_SelectedDay.clearChart();");
            // If no day was ever chosen, the first day of the range becomes the selected day
            // through the setter. Otherwise the day already chosen is kept and its data is sent
            // directly.
            if (moSelectedDate == DateTime.MinValue)
            {
                SelectedDate = ChartData.DateFrom;
            }
            else
            {
                ExportChartData();
            }

            // Only the trimmed text is used below, inside the glucose axis title.
            var lBgUnit = ChartData.UserPreferences.PreferredBloodGlucoseUnit == eBloodGlucoseUnit.MG_DL
                ? " " + MylifeTranslationDesigner.GetString("BloodGlucoseUnitmgdl")
                : " " + MylifeTranslationDesigner.GetString("BloodGlucoseUnitmmol");

            var lBolusCount = 0;
            // Each line of the split title becomes its own label. The pre-increment numbers them
            // from 1, so a title split into two lines sets BOLUS_AXIS_TITLE_PART1,
            // BOLUS_AXIS_TITLE_PART2 and a count of 2.
            foreach (var lName in cMylifeChartDataHelper.SeparateWordIntoLines(MylifeTranslationDesigner.GetJSEncodedString("BolusEvents"), LINE_WIDTH_LIMIT))
            {
                BrowserControl.ExecuteScript(
                    string.Format("ChartAdapter.setLabel('{0}', '{1}');", "BOLUS_AXIS_TITLE_PART" + ++lBolusCount, lName));
            }
            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "BOLUS_AXIS_TITLE_COUNT", lBolusCount));

            // GetJSEncodedString is used here because each text is placed inside a single-quoted
            // JavaScript literal.
            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "BG_AXIS_TITLE",
                string.Format(MylifeTranslationDesigner.GetJSEncodedString("GlucoseWithUnit"), lBgUnit.Trim())));
            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "BASAL_AXIS_TITLE",
                MylifeTranslationDesigner.GetJSEncodedString("BasalUnit")));
            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "BOLUS_AXIS_TITLE",
                MylifeTranslationDesigner.GetJSEncodedString("BolusEvents")));
            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "CARBS_AXIS_TITLE",
                MylifeTranslationDesigner.GetJSEncodedString("CarbsG")));
            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "BOLUS_TABLE_ROW_0",
                MylifeTranslationDesigner.GetJSEncodedString("Time")));
            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "BOLUS_TABLE_ROW_1",
                MylifeTranslationDesigner.GetJSEncodedString("BolusType")));
            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "BOLUS_TABLE_ROW_2",
                MylifeTranslationDesigner.GetJSEncodedString("DeliveredBolusNorm")));
            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "BOLUS_TABLE_ROW_3",
                MylifeTranslationDesigner.GetJSEncodedString("RecommendedBolusUnit")));
            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "BOLUS_TABLE_ROW_4",
                MylifeTranslationDesigner.GetJSEncodedString("DifferenceUnit")));
            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "BOLUS_TABLE_ROW_5",
                MylifeTranslationDesigner.GetJSEncodedString("FoodBolusUnit")));
            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "BOLUS_TABLE_ROW_6",
                MylifeTranslationDesigner.GetJSEncodedString("CorrectionBolus") + " [U]"));
            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "BOLUS_TABLE_ROW_7",
                MylifeTranslationDesigner.GetJSEncodedString("ActiveInsulinUnit")));
            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "BREAKFAST",
                MylifeTranslationDesigner.GetJSEncodedString("Breakfast")));
            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "LUNCH",
                MylifeTranslationDesigner.GetJSEncodedString("Lunch")));
            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "DINNER",
                MylifeTranslationDesigner.GetJSEncodedString("Dinner")));
            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "Time",
                MylifeTranslationDesigner.GetJSEncodedString("Time")));
            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "TimeLineBg",
                MylifeTranslationDesigner.GetJSEncodedString("TimeLineBg")));
            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "BasalRateTypeTemporary",
                MylifeTranslationDesigner.GetJSEncodedString("BasalRateTypeTemporary")));
            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "BasalRate",
                MylifeTranslationDesigner.GetJSEncodedString("BasalRate")));
            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "CARB_COLON",
                MylifeTranslationDesigner.GetJSEncodedString("CarbsWithColon")));

            var loSettingsProvider = new PatientSettingsProvider(ChartData.PatientProfile, ChartData.UserPreferences, 100, 5);
            // The unit and range come from PatientSettingsProvider as JSON, not from the lBgUnit
            // text above.
            BrowserControl.ExecuteScript($"OverallView_SelectedDay.setBgUnit({loSettingsProvider.mBgUnit.ToJson()});");
            BrowserControl.ExecuteScript($"OverallView_SelectedDay.setBgRange({loSettingsProvider.mBgRange.ToJson()});");
            BrowserControl.ExecuteScript($"OverallView_SelectedDay.setDateTimeFormat('{ChartData.UserPreferences.PreferredTimeFormat}');");
            BrowserControl.ExecuteScript($"OverallView_SelectedDay.setAmPmUnitLbl('{MylifeTranslationDesigner.GetJSEncodedString("TimeAM")}', '{MylifeTranslationDesigner.GetJSEncodedString("TimePM")}');");
            // Each meal gets two times in seconds: the end of its before-meal range and the start
            // of its after-meal range. Lunch and dinner below follow the same pattern.
            BrowserControl.ExecuteScript($"OverallView_SelectedDay.setBreakfastTime({cMylifeChartDataHelper.GetTimeInSeconds(ChartData.PatientProfile.BeforeBreakfastTimeRangeTo)}, {cMylifeChartDataHelper.GetTimeInSeconds(ChartData.PatientProfile.AfterBreakfastTimeRangeFrom)});");
            BrowserControl.ExecuteScript($"OverallView_SelectedDay.setLunchTime({cMylifeChartDataHelper.GetTimeInSeconds(ChartData.PatientProfile.BeforeLunchTimeRangeTo)}, {cMylifeChartDataHelper.GetTimeInSeconds(ChartData.PatientProfile.AfterLunchTimeRangeFrom)});");
            BrowserControl.ExecuteScript($"OverallView_SelectedDay.setDinnerTime({cMylifeChartDataHelper.GetTimeInSeconds(ChartData.PatientProfile.BeforeDinnerTimeRangeTo)}, {cMylifeChartDataHelper.GetTimeInSeconds(ChartData.PatientProfile.AfterDinnerTimeRangeFrom)});");
            // The flag is inverted: it sends false in CGM mode and true otherwise.
            BrowserControl.ExecuteScript($"OverallView_SelectedDay.setBGMCGMMode({(ChartData.IsCGMMode ? "false" : "true")});");
            BrowserControl.ExecuteScript($"OverallView_SelectedDay.setDateFormat('{ChartData.UserPreferences.DateFormat}');");
        }

        public override void ExportChartData()
        {
            // The window runs from midnight of DateFrom to midnight after DateTo, so the last day
            // is covered in full.
            var ldDateFrom = ChartData.DateFrom.Date;
            var ldDateTo = ChartData.DateTo.Date.AddDays(1);
            var loChartItemConverter = new cChartItemConverter(ChartData.DateTimeService, ChartData.Formatting);
            var loFoodEventList = new List<cEvent>();
            // Series items are compared in Unix seconds, while raw events are compared in instants
            // from the date-time service.
            var lFromUnix = cDateTimeHelper.ToUnixTime(ldDateFrom);
            var lToUnix = cDateTimeHelper.ToUnixTime(ldDateTo);
            var lInstantFrom = ChartData.DateTimeService.DateTimeToInstant(ldDateFrom);
            var lInstantTo = ChartData.DateTimeService.DateTimeToInstant(ldDateTo);

            var loAllBgItems = loChartItemConverter.GetBgItems(ChartData.EventList);
            var loBgItems = new cSeriesItemList();
            var loAllFlowWithTempBasalItems = loChartItemConverter.GetBasalRateItems(ChartData.EventList, false);
            var loFlowWithTempBasalItems = new cSeriesItemList();
            bool blStartItemFound = false;
            int liStartItemIndex = 0;
            int lIEndItemIndex = 0;
            // Keeps the glucose items whose x lies in [from, to). liStartItemIndex and
            // lIEndItemIndex record the first and last index of the latest run of in-window items.
            // For example, with x values 10, 20, 30, 40 and a window [15, 35), items 20 and 30 are
            // kept, start is 1 and end is 2.
            for (int i = 0; i < loAllBgItems.ItemList.Count; i++)
            {
                var loBgItem = ((cMylifeSeriesItem)loAllBgItems.ItemList.ElementAt(i));
                if (Convert.ToInt32(loBgItem.x) >= lFromUnix && Convert.ToInt32(loBgItem.x) < lToUnix)
                {
                    loBgItems.ItemList.Add(loBgItem);
                    if (!blStartItemFound)
                    {
                        liStartItemIndex = i;
                        blStartItemFound = true;
                    }
                }
                else
                {
                    if (blStartItemFound)
                    {
                        // Leaving a run closes it, and the start flag is reset so that a later run
                        // can move both indexes.
                        lIEndItemIndex = i - 1;
                        blStartItemFound = false;
                    }
                }
            }
            // A run that goes on to the end of the list ends at the last index.
            if (blStartItemFound)
            {
                lIEndItemIndex = loAllBgItems.ItemList.Count - 1;
            }

            // In the example above, the item at x 10 and the item at x 40 are added after the
            // in-window items. This lets the line reach across both edges of the window.
            if (liStartItemIndex > 0) // add one earlier than start for correct renderer
            {
                loBgItems.ItemList.Add(loAllBgItems.ItemList.ElementAt(liStartItemIndex - 1));
            }
            if (lIEndItemIndex < loAllBgItems.ItemList.Count - 1) // add one later than end for correct renderer
            {
                loBgItems.ItemList.Add(loAllBgItems.ItemList.ElementAt(lIEndItemIndex + 1));
            }

            blStartItemFound = false;
            liStartItemIndex = 0; ;
            lIEndItemIndex = 0;
            // Same run tracking for basal items, except the upper bound is inclusive here, so an
            // item at exactly lToUnix is kept.
            for (int i = 0; i < loAllFlowWithTempBasalItems.ItemList.Count; i++)
            {
                var loBasalFlowItem = ((cMylifeSeriesItem)loAllFlowWithTempBasalItems.ItemList.ElementAt(i));
                if (Convert.ToInt32(loBasalFlowItem.x) >= lFromUnix && Convert.ToInt32(loBasalFlowItem.x) <= lToUnix)
                {
                    loFlowWithTempBasalItems.ItemList.Add(loBasalFlowItem);
                    if (!blStartItemFound)
                    {
                        liStartItemIndex = i;
                        blStartItemFound = true;
                    }
                }
                else
                {
                    if (blStartItemFound)
                    {
                        lIEndItemIndex = i - 1;
                        blStartItemFound = false;
                    }
                }
            }
            if (blStartItemFound)
            {
                lIEndItemIndex = loAllFlowWithTempBasalItems.ItemList.Count - 1;
            }

            if (liStartItemIndex > 0) // add one earlier than start for correct renderer
            {
                var loBasalFlowItem = ((cMylifeSeriesItem)loAllFlowWithTempBasalItems.ItemList.ElementAt(liStartItemIndex - 1));
                // The basal item just before the window is moved to the window start, so the basal
                // level in force when the day begins is drawn from its first second.
                loBasalFlowItem.x = (int)lFromUnix;
                loFlowWithTempBasalItems.ItemList.Add(loBasalFlowItem);
            }
            // Only runs when some basal item fell in the window. The neighbour after the run takes
            // the last in-window level and is placed at the window end, so that level is drawn
            // until the day closes.
            if (loFlowWithTempBasalItems.ItemList.Count > 0 && lIEndItemIndex < loAllFlowWithTempBasalItems.ItemList.Count - 1) // add one later than end for correct renderer
            {
                var loBasalFlowItem = ((cMylifeSeriesItem)loAllFlowWithTempBasalItems.ItemList.ElementAt(lIEndItemIndex + 1));
                loBasalFlowItem.y = ((cMylifeSeriesItem)loAllFlowWithTempBasalItems.ItemList.ElementAt(lIEndItemIndex)).y;
                loBasalFlowItem.x = (int)lToUnix;
                loFlowWithTempBasalItems.ItemList.Add(loBasalFlowItem);
            }

            foreach (var loEvent in ChartData.EventList)
            {
                // Every event in the window is kept here, with both ends inclusive, not just food
                // events. The bolus and carb converters then work only on these.
                if (loEvent.EventDateTime >= lInstantFrom && loEvent.EventDateTime <= lInstantTo)
                {
                    loFoodEventList.Add(loEvent);
                }
            }

            var loBolusItems = loChartItemConverter.GetBolusItems(loFoodEventList);
            var loCombinedBolusItems = loChartItemConverter.GetCombinedBolusItems(loFoodEventList);
            var loExtendedBolusItems = loChartItemConverter.GetExtededBolusItems(loFoodEventList);
            var loCarbItems = loChartItemConverter.GetCarbItems(loFoodEventList);

            // Combined and extended boluses are added to the normal bolus list, so the chart gets
            // one bolus series.
            foreach (var loCombinedBolus in loCombinedBolusItems.ItemList)
            {
                loBolusItems.ItemList.Add(loCombinedBolus);
            }
            foreach (var loExtendedBolus in loExtendedBolusItems.ItemList)
            {
                loBolusItems.ItemList.Add(loExtendedBolus);
            }

            // The range bounds are sent as midnight of each end day without the extra day, while
            // setDisplayDay gets midnight of the selected day.
            BrowserControl.ExecuteScript($"OverallView_SelectedDay.setDateFrom({cDateTimeHelper.ToUnixTime(ChartData.DateFrom.Date)});");
            BrowserControl.ExecuteScript($"OverallView_SelectedDay.setDateTo({cDateTimeHelper.ToUnixTime(ChartData.DateTo.Date)});");
            BrowserControl.ExecuteScript($"OverallView_SelectedDay.setDisplayDay({cDateTimeHelper.ToUnixTime(SelectedDate)});");
            BrowserControl.ExecuteScript($"OverallView_SelectedDay.setBgItems({loBgItems.Serialize()});");
            BrowserControl.ExecuteScript($"OverallView_SelectedDay.setBolusItems({loBolusItems.Serialize()});");
            BrowserControl.ExecuteScript($"OverallView_SelectedDay.setBasalItems({loFlowWithTempBasalItems.Serialize()});");
            BrowserControl.ExecuteScript($"OverallView_SelectedDay.setCarbItems({loCarbItems.Serialize()});");
        }
    }
}
