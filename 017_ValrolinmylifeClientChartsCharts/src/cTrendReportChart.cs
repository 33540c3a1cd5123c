/*
 * Draws a trend report that compares two date periods inside a browser control, passing everything
 * to JavaScript as generated script calls. Prepare registers the script resource, clears the
 * chart, sends labels, the glucose axis unit, the target range and both period dates, then calls
 * ExportChartData. ExportChartData fetches statistics for each period and hands each result to
 * SetTrendreportData, which converts hourly values into series points and statistic strings.
 * moStatsCalculator is created in Prepare and reused by every export, so Prepare must run before
 * ExportChartData; OnChartDataChanged guards this with IsPrepared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dorbetia.UI.SvgCharts.Helper;
using Dorbetia.UI.SvgCharts.Model;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Client.Charts.Charts.Models;
using Valrolin.mylife.Client.Charts.Charts.Helper;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Services.Reports;
using Valrolin.mylife.Client.Services.Reports.TrendReport;
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Client.Charts.Charts
{
    public class cTrendReportChart : cMylifeChart
    {
        /// <summary>
        /// Created in Prepare; until then it is null and ExportChartData would pass null on.
        /// </summary>
        private cStatisticsCalculator moStatsCalculator;

        /// <summary>
        /// Prepare the Trend Report Chart
        /// </summary>
        public override void Prepare()
        {
            // Base preparation runs first, so ChartData and BrowserControl are ready before any
            // script is sent.
            base.Prepare();
            
            moStatsCalculator = new cStatisticsCalculator();
            // The resource is registered before the first TrendReport call below.
            BrowserControl.AddAssemblyScript("Valrolin.mylife.Client.Charts", "Valrolin.mylife.Client.Charts.ChartAdapters.trend_report.js");

            ClearChart();
            InitLabels();
            
            //+++set bg unit
            cSeriesItemUnit loBsSeriesItemUnit = new cSeriesItemUnit();
            cBgRange bgRange = new cBgRange();
            // mg/dL gives an axis of 400 (automatic scaling) or 600, a step of 100 and 0 decimals;
            // mmol/L gives 22 or 33, a step of 5 and 1 decimal.
            if (this.ChartData.UserPreferences.PreferredBloodGlucoseUnit == eBloodGlucoseUnit.MG_DL)
            {
                loBsSeriesItemUnit.label = MylifeTranslationDesigner.GetString("BloodGlucoseUnitmgdl");
                if (this.ChartData.UserPreferences.ChartScaling == eChartScaling.Automatic)
                    loBsSeriesItemUnit.max = 400;
                else
                    loBsSeriesItemUnit.max = 600;

                loBsSeriesItemUnit.step = 100;
                loBsSeriesItemUnit.rounding = 0;
                // Target bounds are read in the same unit as the axis; hyper, hypo and the agp
                // fields stay 0 in the JSON.
                bgRange.from = this.ChartData.PatientProfile.GlucoseTargetLower.AsMgDl;
                bgRange.to = this.ChartData.PatientProfile.GlucoseTargetUpper.AsMgDl;
            }
            else
            {
                loBsSeriesItemUnit.label = MylifeTranslationDesigner.GetString("BloodGlucoseUnitmmol");
                if (this.ChartData.UserPreferences.ChartScaling == eChartScaling.Automatic)
                    loBsSeriesItemUnit.max = 22;
                else
                    loBsSeriesItemUnit.max = 33;

                loBsSeriesItemUnit.step = 5;
                loBsSeriesItemUnit.rounding = 1;
                bgRange.from = this.ChartData.PatientProfile.GlucoseTargetLower.AsMmolL;
                bgRange.to = this.ChartData.PatientProfile.GlucoseTargetUpper.AsMmolL;
            }

            // This named format is used only here; RedrawChart later rewrites both periods with
            // the culture's short date pattern "d".
            string lcDateFormatName = ChartData.Formatting.GetCurrentDateFormatName();

            BrowserControl.ExecuteScript(String.Format("TrendReport.setPeriodOneDate('{0}', '{1}');",
                ChartData.DateFrom.ToString(lcDateFormatName), ChartData.DateTo.ToString(lcDateFormatName)));
            BrowserControl.ExecuteScript(String.Format("TrendReport.setPeriodTwoDate('{0}', '{1}');",
                ChartData.SecondaryDateFrom.ToString(lcDateFormatName), ChartData.SecondaryDateTo.ToString(lcDateFormatName))); 
            // The unit and the range go in as JSON object literals, unquoted, while dates and the
            // time format are quoted strings.
            BrowserControl.ExecuteScript(String.Format("TrendReport.setBgUnit({0});", loBsSeriesItemUnit.ToJson()));
            BrowserControl.ExecuteScript(String.Format("TrendReport.setBgRange({0});", bgRange.ToJson()));
            BrowserControl.ExecuteScript(String.Format("TrendReport.setDateTimeFormat('{0}');", ChartData.UserPreferences.PreferredTimeFormat));
            // Exporting last ensures the unit, range and dates are already set when the series
            // data arrives.
            ExportChartData();
        }

        /// <summary>
        /// Each call registers one key and text pair via ChartAdapter.setLabel; the average and
        /// standard deviation texts get the preferred unit inserted at their {0} placeholder.
        /// </summary>
        private void InitLabels()
        {
            string s_preferred_bg_unit = (this.ChartData.UserPreferences.PreferredBloodGlucoseUnit == eBloodGlucoseUnit.MG_DL) ?
                    MylifeTranslationDesigner.GetString("BloodGlucoseUnitmgdl") : MylifeTranslationDesigner.GetString("BloodGlucoseUnitmmol");
            // Only this label uses GetString; the others go through GetJSEncodedString with the
            // user's UI culture.
            BrowserControl.ExecuteScript(String.Format("ChartAdapter.setLabel('{0}', '{1}');", "AVERAGE_U",
                                                       string.Format(MylifeTranslationDesigner.GetString("AverageWithUnit"), s_preferred_bg_unit)));
            BrowserControl.ExecuteScript(String.Format("ChartAdapter.setLabel('{0}', '{1}');", "STAND_DIFF", string.Format(this.GetJSEncodedString("SdtDevWithUnit"), s_preferred_bg_unit)));
            BrowserControl.ExecuteScript(String.Format("ChartAdapter.setLabel('{0}', '{1}');", "BloodGlucoseValues", this.GetJSEncodedString("BloodGlucoseValues")));
            BrowserControl.ExecuteScript(String.Format("ChartAdapter.setLabel('{0}', '{1}');", "PctWithinTargetWithoutColon", this.GetJSEncodedString("PctWithinTargetWithoutColon")));

            BrowserControl.ExecuteScript(String.Format("ChartAdapter.setLabel('{0}', '{1}');", "Hyper", this.GetJSEncodedString("Hyper")));
            BrowserControl.ExecuteScript(String.Format("ChartAdapter.setLabel('{0}', '{1}');", "PctHypo", this.GetJSEncodedString("PctHypo")));
            BrowserControl.ExecuteScript(String.Format("ChartAdapter.setLabel('{0}', '{1}');", "TotalInsulin", this.GetJSEncodedString("TotalInsulin")));
            BrowserControl.ExecuteScript(String.Format("ChartAdapter.setLabel('{0}', '{1}');", "BolusWithUnit", this.GetJSEncodedString("BolusWithUnit")));
            BrowserControl.ExecuteScript(String.Format("ChartAdapter.setLabel('{0}', '{1}');", "BasalWithUnit", this.GetJSEncodedString("BasalWithUnit")));
            BrowserControl.ExecuteScript(String.Format("ChartAdapter.setLabel('{0}', '{1}');", "AverageDailyInsulinUse", this.GetJSEncodedString("AverageDailyInsulinUse")));
            BrowserControl.ExecuteScript(String.Format("ChartAdapter.setLabel('{0}', '{1}');", "CalculatorOverwrites", this.GetJSEncodedString("CalculatorOverwrites")));
            BrowserControl.ExecuteScript(String.Format("ChartAdapter.setLabel('{0}', '{1}');", "Time", this.GetJSEncodedString("Time")));
            BrowserControl.ExecuteScript(String.Format("ChartAdapter.setLabel('{0}', '{1}');", "BgLabel", this.GetJSEncodedString("Glucose")));
            BrowserControl.ExecuteScript(String.Format("ChartAdapter.setLabel('{0}', '{1}');", "Calculator", this.GetJSEncodedString("CalculatorOverwritesPct")));
            BrowserControl.ExecuteScript(String.Format("ChartAdapter.setLabel('{0}', '{1}');", "TIME_AXIS_TITLE", this.GetJSEncodedString("Hours")));
            // Sends the AM and PM suffixes as one pair to TrendReport, not through setLabel.
            BrowserControl.ExecuteScript(String.Format("TrendReport.setAmPmUnitLbl('{0}', '{1}');", GetJSEncodedString("TimeAM"), GetJSEncodedString("TimePM")));
            BrowserControl.ExecuteScript(String.Format("ChartAdapter.setLabel('{0}', '{1}');", "LBL_NO_DATA_TO_PLOT", this.GetJSEncodedString("NoDataToPlot")));
        }

        /// <summary>
        /// An empty UI language name leaves culture null, and that null is passed on to the
        /// translation lookup.
        /// </summary>
        private string GetJSEncodedString(string ptName)
        {
            System.Globalization.CultureInfo culture = null;

            if (!string.IsNullOrEmpty(ChartData.UserPreferences.UiLanguage.Name))
            {
                culture = new System.Globalization.CultureInfo(ChartData.UserPreferences.UiLanguage.Name);
            }

            return MylifeTranslationDesigner.GetJSEncodedString(ptName, culture);
        }

        /// <summary>
        /// Fills the data arrays with exportchartdata
        /// </summary>
        public override void ExportChartData()
        {
            // Both periods request the BolusBasalRatePerDay option; true selects the first
            // period's result and false the second's.
            var oStatisticsCalcOptions = new cStatisticsCalculationOptions();
            oStatisticsCalcOptions.SetOption(eStatisticsValue.BolusBasalRatePerDay);
            var oStatisticsResults = GetStatisticsResult(true, moStatsCalculator, oStatisticsCalcOptions);

            var oStatisticsCalcOptionsSecondPeriod = new cStatisticsCalculationOptions();
            oStatisticsCalcOptionsSecondPeriod.SetOption(eStatisticsValue.BolusBasalRatePerDay);
            var oStatisticsResultsSecondPeriod = GetStatisticsResult(false, moStatsCalculator, oStatisticsCalcOptionsSecondPeriod);

            // Only the value 1 (Median) picks median values; any other selection falls back to the
            // middle values.
            var trendReportValues1 = (ChartData.AverageOrMedianSelected == (int)TrendReportDataType.Median) ?
                oStatisticsResults.TrendReportMeasurementsMedian : oStatisticsResults.TrendReportMeasurementsMiddle;

            var trendReportValues2 = (ChartData.AverageOrMedianSelected == (int)TrendReportDataType.Median) ?
                oStatisticsResultsSecondPeriod.TrendReportMeasurementsMedian : oStatisticsResultsSecondPeriod.TrendReportMeasurementsMiddle;


            //+++set trendreport data
            SetTrendreportData(trendReportValues1, oStatisticsResults, "setPeriodOne");
            //+++set trendreport data
            SetTrendreportData(trendReportValues2, oStatisticsResultsSecondPeriod, "setPeriodTwo");


            //hide/show values
            BrowserControl.ExecuteScript(string.Format("TrendReport.setDisplayValues(" + (ChartData.DisplayValues ? "true" : "false") + ");"));            
        }

        /// <summary>
        /// Sets the Trend Report chart with statistic results and the  data
        /// </summary>
        private void SetTrendreportData(List<cTrendReportValue> poTrendReportValueList, cStatisticsResult poStatisticResult, string ptSelectedPeriod)
        {

            
            //+++main graph
            var allDataSeriesItems = new cSeriesItemList();
            
            // Each fractional hour becomes a time of day on today's date; for example, 13.75 gives
            // 13 hours and 45 minutes, which is 13:45.
            foreach (cTrendReportValue item in poTrendReportValueList)
            {
                // Today's date is used only as a carrier, so x depends on the day the chart is
                // drawn, while the time of day carries the meaning.
                DateTime removeTime = DateTime.Today.Date;

                short hours = Convert.ToInt16(Math.Truncate(item.Hour));
                double minutesDouble = ((item.Hour - hours) * 60);
                // Convert.ToInt16 rounds, so 13.999 gives 59.94 rounded to 60 minutes; TimeSpan
                // normalises that to 14:00.
                short minutes = Convert.ToInt16(minutesDouble);

                TimeSpan today = new TimeSpan(hours, minutes, 0);
                removeTime = removeTime.Date + today;

                var bsSeriesItem = new cMylifeSeriesItem
                {
                    x = cDateTimeHelper.ToUnixTime(removeTime),
                    y = item.Value,
                    time = cMylifeChartDataHelper.GetTimeInSeconds(removeTime)
                };

                allDataSeriesItems.ItemList.Add(bsSeriesItem);
            }
            
            //+++set BG data            
            string lcBgChartData = string.Format("TrendReport."+ptSelectedPeriod+"BgItems({0});", allDataSeriesItems.Serialize());
            // The JavaScript method name is built from the prefix, so "setPeriodOne" calls
            // TrendReport.setPeriodOneCompareStatics. Its nine quoted arguments are the average,
            // standard deviation, within-target percentage, hyper count, hypo count, daily
            // insulin, daily bolus, daily basal and overwritten calculator percentage.
            string lcBottomChartData = string.Format("TrendReport."+ptSelectedPeriod+"CompareStatics('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}');",
                    poStatisticResult.BgAverageValue, poStatisticResult.BgStandardDeviation,
                    poStatisticResult.WithinTargetRangeBgPercentage, poStatisticResult.HyperBGAmoount,
                    poStatisticResult.HypoBGAmoount,
                    poStatisticResult.AverageDailyInsulinLabel,
                    poStatisticResult.AverageDailyBolusInsulinLabel,
                    poStatisticResult.AverageDailyBasalInsulinLabel,
                    poStatisticResult.CalculatedBolusOverwrittenPct);
            // Series items are sent before the statistics for the same period.
            BrowserControl.ExecuteScript(lcBgChartData);
            BrowserControl.ExecuteScript(lcBottomChartData);
        }

        private void ClearChart()
        {
            // Wipes the chart so that Prepare starts from an empty chart.
            BrowserControl.ExecuteScript("TrendReport.clearChart();");
        }

        public override void OnChartDataChanged()
        {
            // Does nothing before Prepare has run or while there is no chart data; otherwise it
            // re-exports both periods and redraws with data adoption.
            if(IsPrepared && moChartData != null)
            {
                ExportChartData();
                RedrawChart(true);
            }
        }

        /// <summary>
        /// Declared with new, not override, so this version runs only when called through a
        /// cTrendReportChart reference; a base-typed call skips the date resend and the clear and
        /// init steps.
        /// </summary>
        public new void RedrawChart(bool ptAdoptData)
        {
            BrowserControl.ExecuteScript(String.Format("TrendReport.setPeriodOneDate('{0}', '{1}');",
                ChartData.DateFrom.ToString("d", System.Globalization.CultureInfo.CurrentCulture), ChartData.DateTo.ToString("d", System.Globalization.CultureInfo.CurrentCulture)));
            BrowserControl.ExecuteScript(String.Format("TrendReport.setPeriodTwoDate('{0}', '{1}');",
                ChartData.SecondaryDateFrom.ToString("d", System.Globalization.CultureInfo.CurrentCulture), ChartData.SecondaryDateTo.ToString("d", System.Globalization.CultureInfo.CurrentCulture))); 
            // The chart is cleared and re-initialised before the base redraw.
            BrowserControl.ExecuteScript("TrendReport.clearChart();");
            BrowserControl.ExecuteScript("TrendReport.init();");
            base.RedrawChart(ptAdoptData);
        }

        /// <summary>
        /// Compared as an int against AverageOrMedianSelected, where Average is 0 and Median is 1.
        /// </summary>
        public enum TrendReportDataType
        {
            Average,
            Median
        }
    }
}
