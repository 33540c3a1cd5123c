/*
 * Drives a trend-report glucose chart in an embedded browser that compares two periods: the
 * primary EventList with DateFrom–DateTo, and the secondary list with its own range. Prepare loads
 * the adapter script, clears the chart and sends the labels. It then builds unit and target range
 * from the preferred glucose unit, sends both periods' dates and formats, and exports data.
 * ExportChartData converts each period's events and passes them as period one and period two.
 * OnChartDataChanged repeats that export only after preparation and then redraws. RedrawChart
 * resends both date ranges as current-culture short dates, then clears and re-inits the script
 * chart before the base redraw.
 */
namespace Valrolin.mylife.Client.Charts.Charts
{
    #region imports

    using Dorbetia.UI.SvgCharts;
    using System.Linq;
    using Valrolin.mylife.Client.Charts.Charts.Helper;
    using Valrolin.mylife.Client.Charts.Charts.Models;
    using Valrolin.mylife.Client.Services.Reports;
    using Valrolin.mylife.Core.Common;
    using global::Valrolin.mylife.Core.AppLanguage;

    #endregion imports

    /// <summary>
    /// Agp Chart in the trendreport
    /// </summary>
    public class cTrendReportAgpInTimerangeChart : cMylifeChart
    {
        #region private members

        /// <summary>
        /// Structure to calculate and process data of the states to provide chart data
        /// </summary>
        private cStatisticsCalculator moStatsCalculator;

        #endregion private members

        #region override methods

        /// <summary>
        /// Adds the assembly scripts, inits the chart and calls the distinct methods to export the chart data
        /// </summary>
        public override void Prepare()
        {
            // Base preparation must run first, since every later call goes through BrowserControl.
            base.Prepare();
            // A fresh calculator is created on each Prepare, replacing any earlier one.
            this.moStatsCalculator = new cStatisticsCalculator();
            // The script is added before ClearChart, because that call addresses
            // Agp_in_Timerange_Trendreport.
            this.BrowserControl.AddAssemblyScript("Valrolin.mylife.Client.Charts", "Valrolin.mylife.Client.Charts.ChartAdapters.trend_report_agp_in_timerange.js");
            // The chart is cleared before labels, settings and data are sent, so nothing from an
            // earlier preparation remains in it.
            ClearChart();
            InitLabels();
            cSeriesItemUnit unit = new cSeriesItemUnit();
            cBgRange range = new cBgRange();
            string UnitText = "";
            // Only MG_DL takes the first branch; every other unit value is treated as mmol/L.
            if (this.ChartData.UserPreferences.PreferredBloodGlucoseUnit ==
                eBloodGlucoseUnit.MG_DL)
            {
                unit.label = MylifeTranslationDesigner.GetString("BloodGlucoseUnitmgdl");
                // With automatic scaling the axis maximum is 400, otherwise 600; the step is 100
                // and values are rounded to 0 decimals.
                unit.max = this.ChartData.UserPreferences.ChartScaling == eChartScaling.Automatic ? 400 : 600;
                unit.step = 100;
                unit.rounding = 0;

                // The target limits are read with AsMgDl so the range is in the same unit as the
                // axis.
                range.from = this.ChartData.PatientProfile.GlucoseTargetLower.AsMgDl;
                range.to = this.ChartData.PatientProfile.GlucoseTargetUpper.AsMgDl;
                range.hyper = this.ChartData.PatientProfile.GlucoseHyper.AsMgDl;
                range.hypo = this.ChartData.PatientProfile.GlucoseHypo.AsMgDl;
                // UnitText is a fixed literal rather than the translated label, and it is what
                // setBgRangeMaxAndMin receives later.
                UnitText = "mg/dl";
            }
            else
            {
                unit.label = MylifeTranslationDesigner.GetString("BloodGlucoseUnitmmol");
                // The mmol/L axis maximum is 22 with automatic scaling, otherwise 33; the step is
                // 5 and values are rounded to 1 decimal.
                unit.max = this.ChartData.UserPreferences.ChartScaling == eChartScaling.Automatic ? 22 : 33;
                unit.step = 5;
                unit.rounding = 1;

                // The same four profile limits are read in mmol/L with AsMmolL.
                range.from = this.ChartData.PatientProfile.GlucoseTargetLower.AsMmolL;
                range.to = this.ChartData.PatientProfile.GlucoseTargetUpper.AsMmolL;
                range.hyper = this.ChartData.PatientProfile.GlucoseHyper.AsMmolL;
                range.hypo = this.ChartData.PatientProfile.GlucoseHypo.AsMmolL;
                UnitText = "mmol/l";
            }
            // Dates here use the format name from Formatting. RedrawChart later resends the same
            // dates with the current culture's "d" pattern, so the date text can change after a
            // redraw.
            string dateFormat = ChartData.Formatting.GetCurrentDateFormatName();
            this.BrowserControl.ExecuteScript(string.Format(
                "Agp_in_Timerange_Trendreport.setPeriodeOneDate('{0}', '{1}');",
                this.ChartData.DateFrom.ToString(dateFormat),
                this.ChartData.DateTo.ToString(dateFormat)));
            // The second period takes its bounds from SecondaryDateFrom and SecondaryDateTo.
            this.BrowserControl.ExecuteScript(string.Format(
                "Agp_in_Timerange_Trendreport.setPeriodeTwoDate('{0}', '{1}');",
                this.ChartData.SecondaryDateFrom.ToString(dateFormat),
                this.ChartData.SecondaryDateTo.ToString(dateFormat)));
            // Unit and range are passed as JSON object arguments, not as quoted strings.
            this.BrowserControl.ExecuteScript(string.Format("Agp_in_Timerange_Trendreport.setBgUnit({0});", unit.ToJson()));
            this.BrowserControl.ExecuteScript(string.Format("Agp_in_Timerange_Trendreport.setBgRange({0});", range.ToJson()));

            this.BrowserControl.ExecuteScript(string.Format("Agp_in_Timerange_Trendreport.setBgRangeMaxAndMin('{0}');", UnitText));

            // The time format and date format come from the user preferences, not from Formatting.
            this.BrowserControl.ExecuteScript(string.Format("Agp_in_Timerange_Trendreport.setDateTimeFormat('{0}');", this.ChartData.UserPreferences.PreferredTimeFormat));
            this.BrowserControl.ExecuteScript(string.Format("Agp_in_Timerange_Trendreport.setDateFormat('{0}');", this.ChartData.UserPreferences.DateFormat));
            // Data is exported last, after labels, unit, range, dates and formats are in place.
            this.ExportChartData();
        }

        /// <summary>
        /// initializes the labels
        /// and <remarks><seealso cref="JSEncode"/> string escaping</remarks>
        /// </summary>
        private void InitLabels()
        {
            // ltUnitLabel is a plain GetString result put into the JS-encoded pattern, so a quote in
            // the unit name is not escaped.
            var ltUnitLabel = this.ChartData.UserPreferences.PreferredBloodGlucoseUnit == eBloodGlucoseUnit.MG_DL ? MylifeTranslationDesigner.GetString("BloodGlucoseUnitmgdl") : MylifeTranslationDesigner.GetString("BloodGlucoseUnitmmol");
            // AverageWithUnit and SdtDevWithUnit are format patterns whose {0} is filled with the
            // unit label chosen above.
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "AVERAGE_U", string.Format(MylifeTranslationDesigner.GetJSEncodedString("AverageWithUnit"), ltUnitLabel)));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "STAND_DIFF", string.Format(MylifeTranslationDesigner.GetJSEncodedString("SdtDevWithUnit"), ltUnitLabel)));

            // For most of these labels the key matches the resource name; the exceptions below are
            // BgLabel, which maps to Glucose, and Calculator, which maps to
            // CalculatorOverwritesPct.
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "BloodGlucoseValues", MylifeTranslationDesigner.GetJSEncodedString("BloodGlucoseValues")));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "PctWithinTargetWithoutColon", MylifeTranslationDesigner.GetJSEncodedString("PctWithinTargetWithoutColon")));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "Hyper", MylifeTranslationDesigner.GetJSEncodedString("Hyper")));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "PctHypo", MylifeTranslationDesigner.GetJSEncodedString("PctHypo")));

            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "TotalInsulin", MylifeTranslationDesigner.GetJSEncodedString("TotalInsulin")));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "BolusWithUnit", MylifeTranslationDesigner.GetJSEncodedString("BolusWithUnit")));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "BasalWithUnit", MylifeTranslationDesigner.GetJSEncodedString("BasalWithUnit")));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "AverageDailyInsulinUse", MylifeTranslationDesigner.GetJSEncodedString("AverageDailyInsulinUse")));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "CalculatorOverwrites", MylifeTranslationDesigner.GetJSEncodedString("CalculatorOverwrites")));

            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "Time", MylifeTranslationDesigner.GetJSEncodedString("Time")));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "BgLabel", MylifeTranslationDesigner.GetJSEncodedString("Glucose")));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "Calculator", MylifeTranslationDesigner.GetJSEncodedString("CalculatorOverwritesPct")));

            // The AM/PM labels go to the chart object itself rather than through
            // ChartAdapter.setLabel.
            this.BrowserControl.ExecuteScript(string.Format("Agp_in_Timerange_Trendreport.setAmPmUnitLbl('{0}', '{1}');",
                MylifeTranslationDesigner.GetJSEncodedString("TimeAM"), MylifeTranslationDesigner.GetJSEncodedString("TimePM")));
            // This chart uses the key LBL_NO_DATA_TO_PLOT, while the standard-day chart uses
            // NO_DATA_TO_PLOT.
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "LBL_NO_DATA_TO_PLOT", MylifeTranslationDesigner.GetJSEncodedString("NoDataToPlot")));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "DECLARE_BG_HIGH", MylifeTranslationDesigner.GetJSEncodedString("BGHigh")));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "DECLARE_BG_LOW", MylifeTranslationDesigner.GetJSEncodedString("BGLow")));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "DECLARE_BG_VERY_HIGH", MylifeTranslationDesigner.GetJSEncodedString("BGVeryHigh")));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "DECLARE_BG_VERY_LOW", MylifeTranslationDesigner.GetJSEncodedString("BGVeryLow")));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "DECLARE_BG_IN_RANGE", MylifeTranslationDesigner.GetJSEncodedString("TargetValidation")));
            var AGP = MylifeTranslationDesigner.GetJSEncodedString("AGPDashboardTitle");
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "TITLE_FREQUENCY_BG", AGP));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "TITLE_FREQUENCY_BG_ADDITIONAL", MylifeTranslationDesigner.GetJSEncodedString("AGPAdditionalInfo")));
        }

        /// <summary>
        /// Exports the chart data
        /// </summary>
        public override void ExportChartData()
        {
            // One converter handles both lists, so both periods are converted with the same
            // date-time service and formatting.
            var bgItemConverter = new cChartItemConverter(
                this.ChartData.DateTimeService,
                this.ChartData.Formatting);
            var periodeOne = bgItemConverter.GetBgItems(this.ChartData.EventList);
            // Period two comes from SecondaryEventList, and it is converted and serialized the
            // same way as period one.
            var periodeTwo = bgItemConverter.GetBgItems(this.ChartData.SecondaryEventList);

            this.BrowserControl.ExecuteScript(string.Format("Agp_in_Timerange_Trendreport.setPeriodOneBgItems({0});", periodeOne.Serialize()));
            this.BrowserControl.ExecuteScript(string.Format("Agp_in_Timerange_Trendreport.setPeriodTwoBgItems({0});", periodeTwo.Serialize()));
            // The flag becomes the JavaScript literal true or false inside an already concatenated
            // string.
            this.BrowserControl.ExecuteScript(string.Format("Agp_in_Timerange_Trendreport.setDisplayValues(" + (this.ChartData.DisplayValues ? "true" : "false") + ");"));
        }

        /// <summary>
        /// clears the chart
        /// </summary>
        private void ClearChart()
        {
            // Only Prepare calls this; RedrawChart issues the same script call directly.
            this.BrowserControl.ExecuteScript("Agp_in_Timerange_Trendreport.clearChart();");
        }

        /// <inheritdoc/>
        public override void OnChartDataChanged()
        {
            // Updates before Prepare, or without chart data, are dropped, because Prepare performs
            // the first export itself.
            if (this.IsPrepared && moChartData != null)
            {
                // Data is sent before the redraw's clearChart and init calls.
                this.ExportChartData();
                this.RedrawChart(true);
            }
        }

        /// <summary>
        /// Redraws the chart
        /// </summary>
        /// <param name="ptAdoptData">true if event data should be exported
        ///                           false if only colours should be recalculated</param>
        public new void RedrawChart(bool ptAdoptData)
        {
            // Both ranges are re-sent here as the current culture's short date pattern "d".
            this.BrowserControl.ExecuteScript(string.Format("Agp_in_Timerange_Trendreport.setPeriodeOneDate('{0}', '{1}');",
                this.ChartData.DateFrom.ToString("d", System.Globalization.CultureInfo.CurrentCulture),
                this.ChartData.DateTo.ToString("d", System.Globalization.CultureInfo.CurrentCulture)));
            this.BrowserControl.ExecuteScript(string.Format("Agp_in_Timerange_Trendreport.setPeriodeTwoDate('{0}', '{1}');",
                this.ChartData.SecondaryDateFrom.ToString("d", System.Globalization.CultureInfo.CurrentCulture),
                this.ChartData.SecondaryDateTo.ToString("d", System.Globalization.CultureInfo.CurrentCulture)));
            // The chart is cleared and then initialized, in that order, before the base redraw.
            this.BrowserControl.ExecuteScript("Agp_in_Timerange_Trendreport.clearChart();");
            this.BrowserControl.ExecuteScript("Agp_in_Timerange_Trendreport.init();");
            // The base redraw receives ptAdoptData unchanged. Because this method hides the base
            // one with new, a call through a base-class reference skips the date, clear and init
            // steps above.
            base.RedrawChart(ptAdoptData);
        }

        #endregion override methods
    }
}
