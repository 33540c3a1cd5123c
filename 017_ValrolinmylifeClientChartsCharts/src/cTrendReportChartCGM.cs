/*
 * Feeds a browser-hosted JavaScript chart that compares glucose data from two date periods side by
 * side. Prepare loads the chart scripts, clears the chart, and pushes the glucose unit, range,
 * period dates and translated labels. It then calls InitLabels and ExportChartData.
 * ExportChartData turns each period's events into glucose points and 5th, 25th, 50th, 75th and
 * 95th percentile series, builds band outlines from pairs of percentiles, flags periods with too
 * little data, and sends per-period statistics. All data reaches the page as script text through
 * BrowserControl.ExecuteScript; OnChartDataChanged re-exports and redraws only after the chart has
 * been prepared.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using global::Valrolin.mylife.Client.Charts.Charts.Models;
using global::Valrolin.mylife.Client.Entities.Event;
using global::Valrolin.mylife.Client.Services.Reports;
using global::Valrolin.mylife.Core.AppLanguage;
using global::Valrolin.mylife.Core.Common;
using global::Dorbetia.UI.SvgCharts;
using global::Dorbetia.UI.SvgCharts.Model;
using global::Newtonsoft.Json;
using NodaTime;
using global::Valrolin.mylife.Client.Charts.Charts.Helper;

namespace Valrolin.mylife.Client.Charts.Charts
{
    /// <summary>
    /// Relies on ChartData and BrowserControl from cMylifeChart. Every value it produces is passed
    /// to the objects Agp_in_Timerange_Trendreport, AgpReport, SecondAgpReport and ChartAdapter in
    /// the page.
    /// </summary>
    public class cTrendReportChartCGM : cMylifeChart
    {
        /// <summary>
        /// Created in Prepare and shared by both GetStatisticsResult calls in ExportChartData. It
        /// is null until Prepare has run.
        /// </summary>
        private cStatisticsCalculator moStatsCalculator;
        /// <summary>
        /// Spliced into a JavaScript function name by SetCompareChartsData, giving for example
        /// AgpReport.setPeriodOneCompareStatics.
        /// </summary>
        private const string ltSelectedPeriodOne = "setPeriodOne";
        /// <summary>
        /// Same use as the period one constant, producing AgpReport.setPeriodTwoCompareStatics for
        /// the second period's statistics.
        /// </summary>
        private const string ltSelectedPeriodTwo = "setPeriodTwo";
        
        #region Public Methods

        public override void Prepare()
        {
            // Base preparation runs before any script is registered or executed here.
            base.Prepare();
            moStatsCalculator = new cStatisticsCalculator();

            // Registers the two embedded scripts, so the page objects that the later ExecuteScript
            // calls address are added first.
            BrowserControl.AddAssemblyScript("Valrolin.mylife.Client.Charts", "Valrolin.mylife.Client.Charts.ChartAdapters.trend_report_cgm_view.js");
            BrowserControl.AddAssemblyScript("Valrolin.mylife.Client.Charts", "Valrolin.mylife.Client.Charts.ChartAdapters.agp_legend.js");

            // Clears whatever the chart drew before, ahead of sending the new settings and data.
            ClearChart();

            cMylifeChartDataHelper.BgUnitData lrBgData = cMylifeChartDataHelper.GetBgUnitData(ChartData);

            cSeriesItemUnit lrSeriesItemUnit = lrBgData.BgUnit;
            cBgRange lrBgRange = lrBgData.BgRange;
            string ltUsedBGRange = lrBgData.UsedBGRange;

            // Axis step depends on the exact, case-sensitive range text. "mg/dl" gives 100, and
            // any other value, such as an mmol range, gives 5.
            lrSeriesItemUnit.step = ltUsedBGRange.Equals("mg/dl") ? 100 : 5;

            string ltDateFormat = ChartData.Formatting.GetCurrentDateFormatName();
            // Dates use the user's date format name and are placed inside single quotes. This
            // makes them JavaScript string arguments, unlike the JSON objects passed below.
            BrowserControl.ExecuteScript(string.Format("Agp_in_Timerange_Trendreport.setPeriodeOneDate('{0}', '{1}');", ChartData.DateFrom.ToString(ltDateFormat), ChartData.DateTo.ToString(ltDateFormat)));
            BrowserControl.ExecuteScript(string.Format("Agp_in_Timerange_Trendreport.setPeriodeTwoDate('{0}', '{1}');", ChartData.SecondaryDateFrom.ToString(ltDateFormat), ChartData.SecondaryDateTo.ToString(ltDateFormat)));
            // ToJson output is inserted without quotes, so the page receives it as an object
            // literal.
            BrowserControl.ExecuteScript(string.Format("Agp_in_Timerange_Trendreport.setBgUnit({0});", lrSeriesItemUnit.ToJson()));
            BrowserControl.ExecuteScript(string.Format("Agp_in_Timerange_Trendreport.setBgRange({0});", lrBgRange.ToJson()));
            // The range text, for example "mg/dl", is sent as a quoted string so the script can
            // choose its own axis maximum and minimum.
            BrowserControl.ExecuteScript(string.Format("Agp_in_Timerange_Trendreport.setBgRangeMaxAndMin('{0}');", ltUsedBGRange));
            BrowserControl.ExecuteScript(string.Format("Agp_in_Timerange_Trendreport.setDateTimeFormat('{0}');", ChartData.UserPreferences.PreferredTimeFormat));

            // Both AGP report objects get the same unit and range, so the two periods are drawn on
            // matching glucose axes.
            BrowserControl.ExecuteScript(string.Format("AgpReport.setBgUnit({0});", lrSeriesItemUnit.ToJson()));
            BrowserControl.ExecuteScript(string.Format("SecondAgpReport.setBgUnit({0});", lrSeriesItemUnit.ToJson()));
            BrowserControl.ExecuteScript(string.Format("SecondAgpReport.setBgRange({0});", lrBgRange.ToJson()));
            BrowserControl.ExecuteScript(string.Format("AgpReport.setBgRange({0});", lrBgRange.ToJson()));

            // Labels use the JS-encoded translation because the text ends up inside a
            // single-quoted JavaScript string literal.
            string ltLblAGPTargetRange = MylifeTranslationDesigner.GetJSEncodedString("AGPTargetRange");
            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "LEGEND_TARGET_RANGE", ltLblAGPTargetRange));

            // The median legend text is the fixed prefix "50 % - " followed by the translated
            // word.
            string ltLblMedian = "50 % - " + MylifeTranslationDesigner.GetJSEncodedString("Median");
            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "LEGEND_MEDIAN", ltLblMedian));

            string ltLblIQR = MylifeTranslationDesigner.GetJSEncodedString("InterQuartilRange");
            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "LEGEND_IQR", ltLblIQR));

            // The translated text is a format string whose {0} placeholder receives the unit label
            // of the series.
            string lblString = String.Format(MylifeTranslationDesigner.GetJSEncodedString("GlucoseWithUnit"), lrSeriesItemUnit.label);
            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "BG_AXIS_TITLE", lblString));

            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "TIME_AXIS_TITLE", MylifeTranslationDesigner.GetJSEncodedString("Hours")));

            // NOT_ENOUGH_TO_PLOT and TITLE_FREQUENCY_BG_ADDITIONAL below both show the
            // AGPAdditionalInfo translation.
            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "NOT_ENOUGH_TO_PLOT", MylifeTranslationDesigner.GetJSEncodedString("AGPAdditionalInfo")));
            

            // InitLabels sets the "Time" label again with the same translation.
            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "Time", MylifeTranslationDesigner.GetJSEncodedString("Time")));

            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "TITLE_FREQUENCY_BG_ADDITIONAL", MylifeTranslationDesigner.GetJSEncodedString("AGPAdditionalInfo")));


			BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "BG_DECLARE", MylifeTranslationDesigner.GetJSEncodedString("TimeLineBg")));
			
            // Labels are sent before ExportChartData pushes data, so the page already has its
            // texts when the series arrive.
            InitLabels();
            ExportChartData();
        }

        /// <summary>
        /// Sends the statistic, insulin, time and glucose-class labels through
        /// ChartAdapter.setLabel, plus the AM/PM texts for the period chart. It repeats two keys
        /// already set in Prepare, with the same values.
        /// </summary>
        private void InitLabels()
        {
            // Unit text comes from the user's preferred unit, not from the BgUnitData used in
            // Prepare. MG_DL gives the mg/dl translation, and every other value gives the mmol
            // translation.
            String ltBGUnit = (ChartData.UserPreferences.PreferredBloodGlucoseUnit == eBloodGlucoseUnit.MG_DL) ? MylifeTranslationDesigner.GetString("BloodGlucoseUnitmgdl") : MylifeTranslationDesigner.GetString("BloodGlucoseUnitmmol");
            // AverageWithUnit and SdtDevWithUnit are format strings whose {0} placeholder receives
            // the chosen unit text.
            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "AVERAGE_U", string.Format(MylifeTranslationDesigner.GetJSEncodedString("AverageWithUnit"), ltBGUnit)));

            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "STAND_DIFF", string.Format(MylifeTranslationDesigner.GetJSEncodedString("SdtDevWithUnit"), ltBGUnit)));

            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "BloodGlucoseValues", MylifeTranslationDesigner.GetJSEncodedString("BloodGlucoseValues")));
            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "PctWithinTarget", MylifeTranslationDesigner.GetJSEncodedString("PctWithinTarget")));
            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "PctAboveTarget", MylifeTranslationDesigner.GetJSEncodedString("PctAboveTarget")));
            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "PctBelowTarget", MylifeTranslationDesigner.GetJSEncodedString("PctBelowTarget")));

            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "TotalInsulin", MylifeTranslationDesigner.GetJSEncodedString("TotalInsulin")));
            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "BolusWithUnit", MylifeTranslationDesigner.GetJSEncodedString("BolusWithUnit")));
            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "BasalWithUnit", MylifeTranslationDesigner.GetJSEncodedString("BasalWithUnit")));
            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "AverageDailyInsulinUse", MylifeTranslationDesigner.GetJSEncodedString("AverageDailyInsulinUse")));

            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "CalculatorOverwrites", MylifeTranslationDesigner.GetJSEncodedString("CalculatorOverwrites")));

            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "Time", MylifeTranslationDesigner.GetJSEncodedString("Time")));

            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "BgLabel", MylifeTranslationDesigner.GetJSEncodedString("TimeLineBg")));

            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "Calculator", MylifeTranslationDesigner.GetJSEncodedString("CalculatorOverwritesPct")));

            // The AM and PM texts go to the period chart in one call; ExportChartData sends the
            // same pair to AgpReport.
            BrowserControl.ExecuteScript(string.Format("Agp_in_Timerange_Trendreport.setAmPmUnitLbl('{0}', '{1}');", MylifeTranslationDesigner.GetJSEncodedString("TimeAM"), MylifeTranslationDesigner.GetJSEncodedString("TimePM")));

            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "LBL_NO_DATA_TO_PLOT", MylifeTranslationDesigner.GetJSEncodedString("NoDataToPlot")));

            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "DECLARE_BG_HIGH", MylifeTranslationDesigner.GetJSEncodedString("BGHigh")));
            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "DECLARE_BG_LOW", MylifeTranslationDesigner.GetJSEncodedString("BGLow")));
            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "DECLARE_BG_VERY_HIGH", MylifeTranslationDesigner.GetJSEncodedString("BGVeryHigh")));
            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "DECLARE_BG_VERY_LOW", MylifeTranslationDesigner.GetJSEncodedString("BGVeryLow")));
            // The in-range class is labelled with the TargetValidation translation rather than a
            // key named after the class.
            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "DECLARE_BG_IN_RANGE", MylifeTranslationDesigner.GetJSEncodedString("TargetValidation")));


            string ltTitleFrequencyBG = MylifeTranslationDesigner.GetJSEncodedString("AGPDashboardTitle");
            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "TITLE_FREQUENCY_BG", ltTitleFrequencyBG));

            BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "TITLE_FREQUENCY_BG_ADDITIONAL", MylifeTranslationDesigner.GetJSEncodedString("AGPAdditionalInfo")));


        }

        /// <summary>
        /// Pushes both periods' glucose points, percentile series, band outlines, display and
        /// insufficiency flags, and statistics. It is called at the end of Prepare and again from
        /// OnChartDataChanged.
        /// </summary>
        public override void ExportChartData()
        {
            cChartItemConverter lrConverter = new cChartItemConverter(ChartData.DateTimeService, ChartData.Formatting);
            // EventList feeds period one and SecondaryEventList feeds period two everywhere in
            // this method.
            cSeriesItemList lrFirstPeriodItems = lrConverter.GetBgItems(ChartData.EventList);
            cSeriesItemList lrSecondPeriodItems = lrConverter.GetBgItems(ChartData.SecondaryEventList);
            
            BrowserControl.ExecuteScript(string.Format("Agp_in_Timerange_Trendreport.setPeriodOneBgItems({0});", lrFirstPeriodItems.Serialize()));
            BrowserControl.ExecuteScript(string.Format("Agp_in_Timerange_Trendreport.setPeriodTwoBgItems({0});", lrSecondPeriodItems.Serialize()));
            // The boolean becomes a literal true or false in the script text. String.Format with
            // no arguments leaves the text unchanged.
            BrowserControl.ExecuteScript(String.Format("Agp_in_Timerange_Trendreport.setDisplayValues(" + (ChartData.DisplayValues ? "true" : "false") + ");"));

            // Flags are computed before any percentile work, but they are only sent to the page
            // further down.
            bool lbNotEnoughDataPeriodOne = IsAGPDataInsufficient(ChartData.EventList, ChartData.DateFrom, ChartData.DateTo, ChartData.IsCGMMode);
            bool lbNotEnoughDataPeriodTwo = IsAGPDataInsufficient(ChartData.SecondaryEventList, ChartData.SecondaryDateFrom, ChartData.SecondaryDateTo, ChartData.IsCGMMode);
            
            // Repeats the period one conversion from the same EventList, this time for AgpReport.
            cSeriesItemList lrBgItems = lrConverter.GetBgItems(ChartData.EventList);
            // Each call also sends its series to AgpReport as a side effect. The median's return
            // value is dropped because the median line needs no band.
            cSeriesItemList lrFivePercentileItems = SetAGPDataPercentile(ChartData.EventList, "Five", 5, AGPChart.FirstPeriodeAGP);
            cSeriesItemList lrTwentyFivePercentileItems = SetAGPDataPercentile(ChartData.EventList, "TwentyFive", 25, AGPChart.FirstPeriodeAGP);
            cSeriesItemList lrSeventyFivePercentileItems = SetAGPDataPercentile(ChartData.EventList, "SeventyFive", 75, AGPChart.FirstPeriodeAGP);
            SetAGPDataPercentile(ChartData.EventList, "Median", 50, AGPChart.FirstPeriodeAGP);
            cSeriesItemList lrTwentyNinetyFivePercentileItems = SetAGPDataPercentile(ChartData.EventList, "NinetyFive", 95, AGPChart.FirstPeriodeAGP);

            // Builds a closed outline for the 25–75 band. It takes the 75th points in list order,
            // then the 25th points in descending x. With x values 0,1,2 in ascending order, the
            // outline runs 75@0,75@1,75@2,25@2,25@1,25@0.
            var mergedDataAgpFirstPeriod = lrSeventyFivePercentileItems.ItemList.ToList();
            mergedDataAgpFirstPeriod.AddRange(lrTwentyFivePercentileItems.ItemList.OrderByDescending(x=>x.x));

            // Same construction for the 5–25 band: 25th points first, then 5th points in
            // descending x.
            var mergedDataAgpAdditionalFirstPeriod = lrTwentyFivePercentileItems.ItemList.ToList();
            mergedDataAgpAdditionalFirstPeriod.AddRange(lrFivePercentileItems.ItemList.OrderByDescending(x => x.x));

            // Same construction for the 75–95 band: 95th points first, then 75th points in
            // descending x.
            var mergedDataAgpAdditonal2FirstPeriod = lrTwentyNinetyFivePercentileItems.ItemList.ToList();
            mergedDataAgpAdditonal2FirstPeriod.AddRange(lrSeventyFivePercentileItems.ItemList.OrderByDescending(x => x.x));
 
            BrowserControl.ExecuteScript(string.Format("AgpReport.setBgItems({0});", lrBgItems.Serialize()));
            BrowserControl.ExecuteScript(string.Format("AgpReport.setAgpItems({0});", JsonConvert.SerializeObject(mergedDataAgpFirstPeriod)));
            BrowserControl.ExecuteScript(string.Format("AgpReport.set5To25Items({0});", JsonConvert.SerializeObject(mergedDataAgpAdditionalFirstPeriod)));
            BrowserControl.ExecuteScript(string.Format("AgpReport.set75To95Items({0});", JsonConvert.SerializeObject(mergedDataAgpAdditonal2FirstPeriod)));

            // Repeats the percentile and band steps for the second period, sending everything to
            // SecondAgpReport.
            cSeriesItemList lrFivePercentileItems2 = SetAGPDataPercentile(ChartData.SecondaryEventList, "Five", 5, AGPChart.SecondPeriodeAGP);
            cSeriesItemList lrTwentyFivePercentileItems2 = SetAGPDataPercentile(ChartData.SecondaryEventList, "TwentyFive", 25, AGPChart.SecondPeriodeAGP);
            cSeriesItemList lrSeventyFivePercentileItems2 = SetAGPDataPercentile(ChartData.SecondaryEventList, "SeventyFive", 75, AGPChart.SecondPeriodeAGP);
            SetAGPDataPercentile(ChartData.SecondaryEventList, "Median", 50, AGPChart.SecondPeriodeAGP);
            cSeriesItemList lrTwentyNinetyFivePercentileItems2 = SetAGPDataPercentile(ChartData.SecondaryEventList, "NinetyFive", 95, AGPChart.SecondPeriodeAGP);

            var mergedDataAgpSecondPeriod = lrSeventyFivePercentileItems2.ItemList.ToList();
            mergedDataAgpSecondPeriod.AddRange(lrTwentyFivePercentileItems2.ItemList.OrderByDescending(x => x.x));

            var mergedDataAgpAdditionalSecondPeriod = lrTwentyFivePercentileItems2.ItemList.ToList();
            mergedDataAgpAdditionalSecondPeriod.AddRange(lrFivePercentileItems2.ItemList.OrderByDescending(x => x.x));

            var mergedDataAgpAdditonal2SecondPeriod = lrTwentyNinetyFivePercentileItems2.ItemList.ToList();
            mergedDataAgpAdditonal2SecondPeriod.AddRange(lrSeventyFivePercentileItems2.ItemList.OrderByDescending(x => x.x));

            BrowserControl.ExecuteScript(string.Format("SecondAgpReport.setAgpItems({0});", JsonConvert.SerializeObject(mergedDataAgpSecondPeriod)));
            BrowserControl.ExecuteScript(string.Format("SecondAgpReport.set5To25Items({0});", JsonConvert.SerializeObject(mergedDataAgpAdditionalSecondPeriod)));
            BrowserControl.ExecuteScript(string.Format("SecondAgpReport.set75To95Items({0});", JsonConvert.SerializeObject(mergedDataAgpAdditonal2SecondPeriod)));

            BrowserControl.ExecuteScript(String.Format("AgpReport.setDisplayValues(" + (ChartData.DisplayValues ? "true" : "false") + ");"));
            BrowserControl.ExecuteScript(String.Format("SecondAgpReport.setDisplayValues(" + (ChartData.DisplayValues ? "true" : "false") + ");"));

            // Each report gets its own flag, so one period can show its no-data message while the
            // other still plots.
            BrowserControl.ExecuteScript(String.Format("AgpReport.setNotEnoughData(" + (lbNotEnoughDataPeriodOne ? "true" : "false") + ");"));
            BrowserControl.ExecuteScript(String.Format("SecondAgpReport.setNotEnoughData(" + (lbNotEnoughDataPeriodTwo ? "true" : "false") + ");"));

            // The legend is hidden only when both periods lack data. If either period has enough,
            // both legends are shown.
            if (lbNotEnoughDataPeriodOne && lbNotEnoughDataPeriodTwo)
            {
                BrowserControl.ExecuteScript(String.Format("AgpReport.setShowLegend(false);"));
                BrowserControl.ExecuteScript(String.Format("SecondAgpReport.setShowLegend(false);"));
            }
            else
            {
                BrowserControl.ExecuteScript(String.Format("AgpReport.setShowLegend(true);"));
                BrowserControl.ExecuteScript(String.Format("SecondAgpReport.setShowLegend(true);"));
            }

            BrowserControl.ExecuteScript(string.Format("AgpReport.setDateTimeFormat('{0}');", ChartData.UserPreferences.PreferredTimeFormat));

            BrowserControl.ExecuteScript(string.Format("AgpReport.setDateFormat('{0}');", ChartData.UserPreferences.DateFormat));

            BrowserControl.ExecuteScript(string.Format("AgpReport.setAmPmUnitLbl('{0}', '{1}');", MylifeTranslationDesigner.GetJSEncodedString("TimeAM"), MylifeTranslationDesigner.GetJSEncodedString("TimePM")));

            // Separate option objects are built for each period, each requesting only the AGP
            // range values.
            cStatisticsCalculationOptions lrStatsOptions = new cStatisticsCalculationOptions();
            lrStatsOptions.SetOption(eStatisticsValue.AGPRanges);

            // The result of the call with true is sent as period one, and the one with false as
            // period two.
            cStatisticsResult lrStatisticResultFirstPeriod = GetStatisticsResult(true, moStatsCalculator, lrStatsOptions);

            cStatisticsCalculationOptions lrStatsOptions2 = new cStatisticsCalculationOptions();
            lrStatsOptions2.SetOption(eStatisticsValue.AGPRanges);

            cStatisticsResult lrStatisticResultSecondPeriod = GetStatisticsResult(false, moStatsCalculator, lrStatsOptions2);

            SetCompareChartsData(lrStatisticResultFirstPeriod, ltSelectedPeriodOne);
            SetCompareChartsData(lrStatisticResultSecondPeriod, ltSelectedPeriodTwo);
        }

        /// <summary>
        /// Calls AgpReport.setPeriodOneCompareStatics or setPeriodTwoCompareStatics with nine
        /// quoted values. The order is average, deviation, percent within, above and below range,
        /// the three insulin labels, and the overwritten-bolus percentage.
        /// </summary>
        private void SetCompareChartsData(cStatisticsResult poStatisticResult, string ptSelectedPeriod)
        {
            // Each value is quoted, so the page receives every statistic as a string, including
            // numeric ones.
            string ltScript = "AgpReport." + ptSelectedPeriod + "CompareStatics('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}');";
            BrowserControl.ExecuteScript(string.Format(ltScript, poStatisticResult.BgAverageValue, poStatisticResult.BgStandardDeviation, 
                    poStatisticResult.WithinAGPTargetRangePercentage, 
                    poStatisticResult.AboveAGPTargetRangePercentage, 
                    poStatisticResult.BellowAGPTargetRangePercentage, 
                    poStatisticResult.AverageDailyInsulinLabel,
                    poStatisticResult.AverageDailyBolusInsulinLabel,
                    poStatisticResult.AverageDailyBasalInsulinLabel,
                    poStatisticResult.CalculatedBolusOverwrittenPct)                
            );
        }

        /// <summary>
        /// Selects which page object, AgpReport or SecondAgpReport, receives a percentile series.
        /// </summary>
        private enum AGPChart { FirstPeriodeAGP, SecondPeriodeAGP}

        /// <summary>
        /// Computes one percentile series, sends it to the chosen report, and returns it for band
        /// building. For a null list it returns null and sends nothing.
        /// </summary>
        private cSeriesItemList SetAGPDataPercentile(List<cEvent> poEventList, string ptPercentile, int piPercentile, AGPChart poSelectedChart)
        {
            if (poEventList == null)
            {
                return null;
            }

            cChartItemConverter lrConverter = new cChartItemConverter(ChartData.DateTimeService, ChartData.Formatting);

            //1. calculate percentiles
            Dictionary<int, double> lrPercentileValuesAgp = lrConverter.CalculatePercentile(piPercentile, poEventList);
            
            //2. convert data to cSeriesItemList
            cSeriesItemList lrPercentileItemsAgp = lrConverter.GetPercentileItems(lrPercentileValuesAgp);
            
            //3. send data to javascript chart
            string ltPeriodOne = "set" + ptPercentile + "Percentile" + "Items({0});";

            string ltPeriod = poSelectedChart == AGPChart.FirstPeriodeAGP ? "AgpReport" : "SecondAgpReport";
            String ltScript = ltPeriod + "." + ltPeriodOne;             

            BrowserControl.ExecuteScript(string.Format(ltScript, lrPercentileItemsAgp.Serialize()));

            return lrPercentileItemsAgp;
        }

        /// <summary>
        /// Uses a different rule per mode. Without CGM, fewer than 30 glucose readings counts as
        /// insufficient. With CGM, a span shorter than 7 days, or fewer than 7 distinct local days
        /// containing CGM events, counts as insufficient.
        /// </summary>
        private Boolean IsAGPDataInsufficient(List<cEvent> poEventList,DateTime poDateFrom, DateTime poDateTo, Boolean pbIsCGMMode)
        {
            if (!pbIsCGMMode)
            {
                Int32 lnBGCount = 0;
                poEventList.Where(e => (e != null) && (e is cEventBg)).Count();
                // Counts only cEventBg entries; other event types in the list are ignored.
                foreach (var item in poEventList)
                {
                    if (item is cEventBg)
                    {
                        lnBGCount++;
                    }
                }    

                // Returns true for 29 readings and false for 30 or more.
                return lnBGCount < 30;
            } 
            else
            {
                Int32 lnMinDays = 7;
                // The span is counted inclusively by adding one day. From and To 6 days apart
                // gives 7 days, which passes; 5 days apart gives 6, which is insufficient.
                // Time-of-day parts of the two values also affect the difference.
                if (poDateTo - poDateFrom + TimeSpan.FromDays(1) < TimeSpan.FromDays(lnMinDays))
                {
                    return true;
                }
                List<DateTime> lrDays = new List<DateTime>();
                // In CGM mode a null list is treated as empty, which gives zero days and so an
                // insufficient result.
                foreach (var item in  poEventList ?? Enumerable.Empty<cEvent>()) {
                    if (item is cEventCgm) {
                        // Converts event time to local time first, so an event near midnight
                        // counts toward the user's local calendar day.
                        LocalDateTime lrEventTime = ChartData.DateTimeService.GetAsLocalDateTime(item.EventDateTime);
                        DateTime lrEventDateTime = ChartData.DateTimeService.LocalDateTimeToDateTime(lrEventTime);
                        // Collects each calendar date once, so many readings on one day count as a
                        // single day.
                        if (!lrDays.Contains(lrEventDateTime.Date)) {
                            lrDays.Add(lrEventDateTime.Date);
                        }
                    } 
                }


                // Seven days is the minimum here. Readings spread over 6 distinct days return
                // true; 7 or more return false.
                return lrDays.Count < 7;
            }
        }

        private void ClearChart()
        {
            // Asks the period chart to clear itself; Prepare uses this before resending settings.
            BrowserControl.ExecuteScript("Agp_in_Timerange_Trendreport.clearChart();");
        }
        
        #endregion Public Methods

        #region Overide Methods

        /// <summary>
        /// Does nothing until Prepare has run and chart data is present. Otherwise it exports fresh
        /// data, then redraws.
        /// </summary>
        public override void OnChartDataChanged()
        {           
            if (IsPrepared && moChartData != null)
            {
                ExportChartData();
                RedrawChart(true);
            }         
        }

        public void RedrawChart(Boolean ptAdoptData)
        {
            // Dates here use the current culture's short date pattern, not the user format name
            // Prepare uses, so the shown format can differ after a data change.
            BrowserControl.ExecuteScript(string.Format("Agp_in_Timerange_Trendreport.setPeriodeOneDate('{0}', '{1}');", ChartData.DateFrom.ToString("d", CultureInfo.CurrentCulture), ChartData.DateTo.ToString("d", CultureInfo.CurrentCulture)));
            BrowserControl.ExecuteScript(string.Format("Agp_in_Timerange_Trendreport.setPeriodeTwoDate('{0}', '{1}');", ChartData.SecondaryDateFrom.ToString("d", CultureInfo.CurrentCulture), ChartData.SecondaryDateTo.ToString("d", CultureInfo.CurrentCulture)));
            // The period chart is cleared and re-initialised after its dates are set, then the
            // base redraw runs with the given flag.
            BrowserControl.ExecuteScript(string.Format("Agp_in_Timerange_Trendreport.clearChart();"));
            BrowserControl.ExecuteScript(string.Format("Agp_in_Timerange_Trendreport.init();"));
            base.RedrawChart(ptAdoptData);
        }
        
        #endregion Overide Methods
    }
}
