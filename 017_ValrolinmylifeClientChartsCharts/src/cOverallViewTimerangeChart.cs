/*
 * Draws the whole date range of glucose, bolus, basal and carb data in the
 * overall_view_timerange.js chart, with labels and patient settings, by running JavaScript in the
 * browser control. Prepare loads the script, clears the chart and sends data first, then sends
 * labels and settings. OnChartDataChanged sends the data again and redraws through this class's
 * RedrawChart, which clears and re-inits the chart before calling the base redraw. Unlike the
 * single-day chart, the series are not trimmed here: only combined and extended boluses get the
 * date bounds.
 */
using System;
using Dorbetia.UI.SvgCharts.Helper;
using Valrolin.mylife.Client.Charts.Charts.Helper;
using Valrolin.mylife.Client.Charts.Charts.Models;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Core.AppLanguage;

namespace Valrolin.mylife.Client.Charts.Charts
{
    public class cOverallViewTimerangeChart : cMylifeChart
    {
        public override void Prepare()
        {
            base.Prepare();
            BrowserControl.AddAssemblyScript("Valrolin.mylife.Client.Charts", "Valrolin.mylife.Client.Charts.ChartAdapters.overall_view_timerange.js");
            ClearChart();
            // In this chart the data is sent before the labels and settings, the reverse of the
            // order used by the selected-day chart.
            ExportChartData();
            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "BOLUS_AXIS_TITLE", MylifeTranslationDesigner.GetJSEncodedString("BolusUnit")));
            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "TEMP_BASAL", MylifeTranslationDesigner.GetJSEncodedString("TemporaryBasalRate")));
            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "BASAL", MylifeTranslationDesigner.GetJSEncodedString("BasalRate")));
            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "EXTENDED_BOLUS", MylifeTranslationDesigner.GetJSEncodedString("BolusExtended")));
            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "COMBINED_BOLUS", MylifeTranslationDesigner.GetJSEncodedString("CombinedBolus")));
            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "TIME", MylifeTranslationDesigner.GetJSEncodedString("Time")));
            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "BG_DECLARE", MylifeTranslationDesigner.GetJSEncodedString("TimeLineBg")));
            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "BOLUS", MylifeTranslationDesigner.GetJSEncodedString("Bolus")));
            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "NO_DATA_TO_PLOT", MylifeTranslationDesigner.GetJSEncodedString("NoDataToPlot")));
            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "CARB_COLON", MylifeTranslationDesigner.GetJSEncodedString("CarbsWithColon")));
            // In pen mode the axis shows plain insulin units. Otherwise it shows insulin per hour,
            // built from two translated pieces.
            var title = this.ChartData.IsPenMode ? MylifeTranslationDesigner.GetJSEncodedString("InsulinUnit")
                : MylifeTranslationDesigner.GetJSEncodedString("Insulin") + " [" + MylifeTranslationDesigner.GetJSEncodedString("UnitsPerHour") + "]";

            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "INSULIN_AXIS_TITLE", title));
            var loSettingsProvider = new PatientSettingsProvider(ChartData.PatientProfile, ChartData.UserPreferences, 100, 5);
            // The glucose unit label comes from the settings provider here, not from a separate
            // unit lookup.
            String titleCHO = string.Format(MylifeTranslationDesigner.GetJSEncodedString("GlucoseWithUnit"), loSettingsProvider.mBgUnit.label);
            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "BG_AXIS_TITLE", titleCHO));
            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "CARBS_AXIS_TITLE", MylifeTranslationDesigner.GetJSEncodedString("CarbsG")));

            BrowserControl.ExecuteScript($"OverallView.setBgUnit({loSettingsProvider.mBgUnit.ToJson()});");
            BrowserControl.ExecuteScript($"OverallView.setBgRange({loSettingsProvider.mBgRange.ToJson()});");
            BrowserControl.ExecuteScript($"OverallView.setDateTimeFormat('{ChartData.UserPreferences.PreferredTimeFormat}');");
            BrowserControl.ExecuteScript($"OverallView.setDateFormat('{ChartData.UserPreferences.DateFormat}');");
            BrowserControl.ExecuteScript($"OverallView.setAmPmUnitLbl('{MylifeTranslationDesigner.GetJSEncodedString("TimeAM")}', '{MylifeTranslationDesigner.GetJSEncodedString("TimePM")}');");
            // As in the selected-day chart, CGM mode sends false.
            BrowserControl.ExecuteScript($"OverallView.setBGMCGMMode({(ChartData.IsCGMMode ? "false" : "true")});");
            BrowserControl.ExecuteScript($"OverallView.setPenMode({(ChartData.IsPenMode ? "true" : "false")});");
        }

        public override void ExportChartData()
        {
            DateTime ldDateFrom = ChartData.DateFrom.Date;
            // DateTo is not pushed forward a day, so the range sent ends at midnight of its last
            // day.
            DateTime ldDateTo = ChartData.DateTo.Date;
            var loChartItemConverter = new cChartItemConverter(ChartData.DateTimeService, ChartData.Formatting);
            var loBgItems = loChartItemConverter.GetBgItems(ChartData.EventList);
            var loBolusItems = loChartItemConverter.GetBolusItems(ChartData.EventList);
            var loCombinedBolusItems = loChartItemConverter.GetCombinedBolusItems(ChartData.EventList, ldDateFrom, ldDateTo);
            var loExtendedBolusItems = loChartItemConverter.GetExtededBolusItems(ChartData.EventList, ldDateFrom, ldDateTo);
            // Pen mode is passed to the basal converter, while the selected-day chart always
            // passes false.
            var loBasalItems = loChartItemConverter.GetBasalRateItems(ChartData.EventList, ChartData.IsPenMode);
            var loCarbItems = loChartItemConverter.GetCarbItems(ChartData.EventList);

            BrowserControl.ExecuteScript($"OverallView.setDateFrom({cDateTimeHelper.ToUnixTime(ldDateFrom)});");
            BrowserControl.ExecuteScript($"OverallView.setDateTo({cDateTimeHelper.ToUnixTime(ldDateTo)});");
            BrowserControl.ExecuteScript($"OverallView.setBgItems({loBgItems.Serialize()});");
            BrowserControl.ExecuteScript($"OverallView.setExtendedBolusItems({loExtendedBolusItems.Serialize()});");
            BrowserControl.ExecuteScript($"OverallView.setCombinedBolusItems({loCombinedBolusItems.Serialize()});");
            BrowserControl.ExecuteScript($"OverallView.setBolusItems({loBolusItems.Serialize()});");
            BrowserControl.ExecuteScript($"OverallView.setBasalItems({loBasalItems.Serialize()});");
            BrowserControl.ExecuteScript($"OverallView.setCarbItems({loCarbItems.Serialize()});");
            // Tells the script whether to show value text, based on ChartData.DisplayValues.
            BrowserControl.ExecuteScript($"OverallView.setDisplayValues({(ChartData.DisplayValues ? "true" : "false")});");
        }

        private void ClearChart()
        {
            BrowserControl.ExecuteScript("OverallView.clearChart();");
        }

        public override void OnChartDataChanged()
        {
            // Same guard as the other charts. No IsRendered check is made here.
            if (IsPrepared && moChartData != null)
            {
                ExportChartData();
                RedrawChart(true);
            }
        }

        /// <summary>
        /// Declared without override, so this method hides the base RedrawChart. Only calls made
        /// through this type run the clear and init step; calls through a cMylifeChart reference go
        /// straight to the base method.
        /// </summary>
        public void RedrawChart(bool ptAdoptData)
        {
            BrowserControl.ExecuteScript("OverallView.clearChart();");
            BrowserControl.ExecuteScript("OverallView.init();");
            base.RedrawChart(ptAdoptData);
        }
    }
}
