/*
 * Feeds the standard-day chart and its companion views in an embedded browser by pushing settings,
 * localized labels, formats and converted glucose readings as JavaScript calls through
 * BrowserControl.ExecuteScript. Prepare adds the adapter scripts before any call that addresses
 * StandardDay, Agp_in_Timerange or DayByDayContainerChart. It then sends unit, range and labels,
 * and then the data. ExportChartData, and ExportDayByDayChartData when ShowModalDay is set, are
 * reused by OnChartDataChanged, which acts only after the chart has been prepared and then
 * redraws. RedrawChart runs StandardDay.init before the base redraw.
 */
namespace Valrolin.mylife.Client.Charts.Charts
{
    #region imports

    using Dorbetia.UI.SvgCharts;
    using Dorbetia.UI.SvgCharts.Helper;
    using System;
    using Valrolin.mylife.Client.Charts.Charts.Helper;
    using Valrolin.mylife.Client.Charts.Charts.Models;
    using Valrolin.mylife.Client.Entities;

    #endregion imports

    /// <summary>
    /// Class cStandardDayChart.
    /// </summary>
    public class cStandardDayChart : cMylifeChart
    {
        /// <summary>
        /// Adds the assembly scripts, inits the chart and calls the distinct methods to export the chart data
        /// </summary>
        public override void Prepare()
        {
            // The base preparation runs first, and every script call below depends on
            // BrowserControl being ready from it.
            base.Prepare();
            this.BrowserControl.AddAssemblyScript("Valrolin.mylife.Client.Charts", "Valrolin.mylife.Client.Charts.ChartAdapters.standard_day.js");
            this.BrowserControl.AddAssemblyScript("Valrolin.mylife.Client.Charts", "Valrolin.mylife.Client.Charts.ChartAdapters.day_by_day_report.js");

            // Unit and target range come from the patient profile and the user preferences, and
            // the same provider values are sent to both StandardDay and Agp_in_Timerange, so both
            // receive identical unit and range.
            var settingsProvider = new PatientSettingsProvider(this.ChartData.PatientProfile, this.ChartData.UserPreferences, 50, 3);
            this.BrowserControl.ExecuteScript(string.Format("StandardDay.setBgUnit({0});", settingsProvider.mBgUnit.ToJson()));
            this.BrowserControl.ExecuteScript(string.Format("Agp_in_Timerange.setBgUnit({0});", settingsProvider.mBgUnit.ToJson()));
            this.BrowserControl.ExecuteScript(string.Format("StandardDay.setBgRange({0});", settingsProvider.mBgRange.ToJson()));
            this.BrowserControl.ExecuteScript(string.Format("Agp_in_Timerange.setBgRange({0});", settingsProvider.mBgRange.ToJson()));
            this.BrowserControl.ExecuteScript(string.Format("Agp_in_Timerange.setBgRangeMaxAndMin('{0}');", settingsProvider.mBgUnit.label));
            // GlucoseWithUnit is a JS-encoded format pattern whose {0} is replaced by the unit
            // label to form the glucose axis title.
            var waitingString = string.Format(Valrolin.mylife.Core.AppLanguage.MylifeTranslationDesigner.GetJSEncodedString("GlucoseWithUnit"), settingsProvider.mBgUnit.label);
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "BG_AXIS_TITLE", waitingString));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "TIME_AXIS_TITLE", Valrolin.mylife.Core.AppLanguage.MylifeTranslationDesigner.GetJSEncodedString("Hours")));
            this.BrowserControl.ExecuteScript(string.Format("StandardDay.setDateFormat('{0}');", ChartData.UserPreferences.DateFormat));

            // All labels and formats are sent before any glucose items are exported.
            this.InitLabels();

            this.ExportChartData();

            // The day-by-day container receives data from Prepare only when ShowModalDay is set.
            if (ChartData.ShowModalDay)
            {
                this.ExportDayByDayChartData(settingsProvider.mBgUnit, settingsProvider.mBgRange);
            }
        }

        /// <summary>
        /// Exports the chart data
        /// </summary>
        public override void ExportChartData()
        {
            // A new converter is built on each call, so no converted items carry over between
            // exports.
            var itemConverter = new cChartItemConverter(
                this.ChartData.DateTimeService,
                this.ChartData.Formatting);

            var bgItems = itemConverter.GetBgItems(this.ChartData.EventList);

            // Serialize is called once per target, so the same list is serialized twice here: once
            // for StandardDay and once as period one of Agp_in_Timerange.
            this.BrowserControl.ExecuteScript(string.Format("StandardDay.setBgItems({0});", bgItems.Serialize()));
            // The flag is written as the JavaScript literal true or false; string.Format receives
            // an already concatenated string with no placeholders.
            this.BrowserControl.ExecuteScript(string.Format("StandardDay.setDisplayValues(" + (this.ChartData.DisplayValues ? "true" : "false") + ");"));
            // The ShowModalDay flag is resent on every export, so the script also gets it on
            // data-only updates.
            this.BrowserControl.ExecuteScript(string.Format("StandardDay.setShowModalDayValue(" + (this.ChartData.ShowModalDay ? "true" : "false") + ");"));

            this.BrowserControl.ExecuteScript(string.Format("Agp_in_Timerange.setPeriodOneBgItems({0});", bgItems.Serialize()));
            this.BrowserControl.ExecuteScript(string.Format("Agp_in_Timerange.setDisplayValues(" + (this.ChartData.DisplayValues ? "true" : "false") + ");"));
        }

        /// <inheritdoc/>
        public override void OnChartDataChanged()
        {
            // Changes that arrive before Prepare, or while there is no chart data, are ignored,
            // because Prepare itself calls ExportChartData later.
            if (this.IsPrepared && moChartData != null)
            {
                this.ExportChartData();
                if (this.ChartData.ShowModalDay)
                {
                    // The provider is rebuilt here rather than kept from Prepare, so unit and
                    // range follow the profile and preferences that hold at the time of the
                    // change.
                    var settingsProvider = new PatientSettingsProvider(this.ChartData.PatientProfile, this.ChartData.UserPreferences, 50, 3);
                    this.ExportDayByDayChartData(settingsProvider.mBgUnit, settingsProvider.mBgRange);
                }
                // This binds to this class's RedrawChart, because that method hides the base one
                // with new. A caller holding a base-class reference would reach the base version
                // and skip StandardDay.init.
                this.RedrawChart(true);
            }
        }

        /// <summary>
        /// Redraws the chart
        /// </summary>
        public new void RedrawChart(bool ptAdoptData)
        {
            // StandardDay.init is executed before the base redraw runs.
            this.BrowserControl.ExecuteScript("StandardDay.init();");
            base.RedrawChart(ptAdoptData);
        }

        /// <summary>
        /// initializes the labels
        /// and <remarks><seealso cref="JSEncode"/> string escaping</remarks>
        /// </summary>
        private void InitLabels()
        {
            // Each text is a translation passed through GetJSEncodedString before it goes into a
            // single-quoted JavaScript literal; the first argument is a fixed key string.
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "BG_DECLARE", Valrolin.mylife.Core.AppLanguage.MylifeTranslationDesigner.GetJSEncodedString("TimeLineBg")));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "Time", Valrolin.mylife.Core.AppLanguage.MylifeTranslationDesigner.GetJSEncodedString("Time")));
            // The same preferred time format is later sent to DayByDayContainerChart.
            this.BrowserControl.ExecuteScript(string.Format("StandardDay.setDateTimeFormat('{0}');", ChartData.UserPreferences.PreferredTimeFormat));
            this.BrowserControl.ExecuteScript(string.Format("StandardDay.setAmPmUnitLbl('{0}', '{1}');", Valrolin.mylife.Core.AppLanguage.MylifeTranslationDesigner.GetJSEncodedString("TimeAM"), Valrolin.mylife.Core.AppLanguage.MylifeTranslationDesigner.GetJSEncodedString("TimePM")));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "NO_DATA_TO_PLOT", Valrolin.mylife.Core.AppLanguage.MylifeTranslationDesigner.GetJSEncodedString("NoDataToPlot")));

            // The AM/PM labels are sent to Agp_in_Timerange as well as to StandardDay.
            this.BrowserControl.ExecuteScript(string.Format("Agp_in_Timerange.setAmPmUnitLbl('{0}', '{1}');", Valrolin.mylife.Core.AppLanguage.MylifeTranslationDesigner.GetJSEncodedString("TimeAM"), Valrolin.mylife.Core.AppLanguage.MylifeTranslationDesigner.GetJSEncodedString("TimePM")));

            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "DECLARE_BG_HIGH", Valrolin.mylife.Core.AppLanguage.MylifeTranslationDesigner.GetJSEncodedString("BGHigh")));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "DECLARE_BG_LOW", Valrolin.mylife.Core.AppLanguage.MylifeTranslationDesigner.GetJSEncodedString("BGLow")));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "DECLARE_BG_VERY_HIGH", Valrolin.mylife.Core.AppLanguage.MylifeTranslationDesigner.GetJSEncodedString("BGVeryHigh")));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "DECLARE_BG_VERY_LOW", Valrolin.mylife.Core.AppLanguage.MylifeTranslationDesigner.GetJSEncodedString("BGVeryLow")));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "DECLARE_BG_IN_RANGE", Valrolin.mylife.Core.AppLanguage.MylifeTranslationDesigner.GetJSEncodedString("TargetValidation")));
            var AGP = Valrolin.mylife.Core.AppLanguage.MylifeTranslationDesigner.GetJSEncodedString("AGPDashboardTitle");
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "TITLE_FREQUENCY_BG", AGP));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "TITLE_MODAL_DAY", Valrolin.mylife.Core.AppLanguage.MylifeTranslationDesigner.GetJSEncodedString("ModalDay")));
            this.BrowserControl.ExecuteScript(string.Format("ChartAdapter.setLabel('{0}', '{1}');", "TITLE_FREQUENCY_BG_ADDITIONAL", Valrolin.mylife.Core.AppLanguage.MylifeTranslationDesigner.GetJSEncodedString("AGPAdditionalInfo")));

        }

        /// <summary>
        /// Exports the chart data for the dayByDaySelection
        /// </summary>
        /// <param name="poBgUnit">bg unit wit min, max and step size</param>
        /// <param name="poBgRange">bg range in selectet unit</param>
        private void ExportDayByDayChartData(cSeriesItemUnit poBgUnit, cBgRange poBgRange)
        {
            // Start with day by day represenations of the events:
            DateTime vtFrom = this.ChartData.DateFrom.Date;
            // Both bounds are truncated to midnight, so time-of-day is dropped from the range.
            DateTime vtTo = this.ChartData.DateTo.Date;
            // The end is the midnight after the last day, so the sent span covers whole days: a
            // DateTo at 09:00 on some day gives an end of 00:00 on the following day.
            DateTime vtEnd = vtTo.AddDays(1);

            // The day provider works on the same ChartData and supplies the first-row offset and
            // the per-day items.
            var dayProvider = new DayByDayDataProvider(ChartData);

            var bgItemConverter = new cChartItemConverter(
                this.ChartData.DateTimeService,
                this.ChartData.Formatting);
            // This repeats the conversion done in ExportChartData, because this method keeps no
            // items from it.
            var bgItems = bgItemConverter.GetBgItems(this.ChartData.EventList);

            this.BrowserControl.ExecuteScript(string.Format("DayByDayContainerChart.setBgUnit({0});", poBgUnit.ToJson()));
            this.BrowserControl.ExecuteScript(string.Format("DayByDayContainerChart.setBgRange({0});", poBgRange.ToJson()));
            this.BrowserControl.ExecuteScript(string.Format("DayByDayContainerChart.setDateTimeFormat('{0}');", ChartData.UserPreferences.PreferredTimeFormat));
            // The value is the inverse of IsCGMMode: CGM mode sends false, and any other mode
            // sends true.
            this.BrowserControl.ExecuteScript(string.Format("DayByDayContainerChart.setBGMSelected({0});", this.ChartData.IsCGMMode ? "false" : "true"));
            // Days are laid out seven per row, and the offset below shifts where the first day
            // sits in the first row.
            this.BrowserControl.ExecuteScript(string.Format("DayByDayContainerChart.setNumberOfDaysPerRow({0});", 7));
            this.BrowserControl.ExecuteScript(string.Format("DayByDayContainerChart.setDaysOffsetFirstRow({0});", dayProvider.GetDayOffset()));
            this.BrowserControl.ExecuteScript(string.Format("DayByDayContainerChart.setDateFrom({0});", cDateTimeHelper.ToUnixTime(vtFrom)));
            // The exclusive end vtEnd is sent here, not vtTo, and both bounds are sent as Unix
            // time through cDateTimeHelper.
            this.BrowserControl.ExecuteScript(string.Format("DayByDayContainerChart.setDateTo({0});", cDateTimeHelper.ToUnixTime(vtEnd)));
            // Day items are serialized with Json.NET, unlike the glucose items, which use their
            // own Serialize.
            this.BrowserControl.ExecuteScript(string.Format("DayByDayContainerChart.setDayItems({0});", Newtonsoft.Json.JsonConvert.SerializeObject(dayProvider.GetDayChartItems())));
            this.BrowserControl.ExecuteScript(string.Format("DayByDayContainerChart.setBgItems({0});", bgItems.Serialize()));
            this.BrowserControl.ExecuteScript(string.Format("DayByDayContainerChart.setDateFormat('{0}');", ChartData.UserPreferences.DateFormat));
        }
    }
}
