/*
 * Draws a day-by-day overview chart through the OverallView and ChartAdapter scripts. Prepare
 * loads the view's script, clears it, and sets the axis labels, BG unit and range, time format and
 * BGM/CGM flag. It then exports the data once. ExportChartData sends a date window from the start
 * of DateFrom's day to midnight after DateTo. It also sends one labelled item per calendar day,
 * plus the BG items and the date format.
 */
using Valrolin.mylife.Client.Charts.Charts.Helper;
using Valrolin.mylife.Core.AppLanguage;
using Newtonsoft.Json;
using NodaTime;
using Dorbetia.UI.SvgCharts.Helper;
using System;
using System.Collections.Generic;

namespace Valrolin.mylife.Client.Charts.Charts
{
    public class cOverallViewDayByDayChart : cMylifeChart
    {
        private const string SHORT_DATE = "ddd";

        public override void Prepare()
        {
            base.Prepare();

            BrowserControl.AddAssemblyScript("Valrolin.mylife.Client.Charts", "Valrolin.mylife.Client.Charts.ChartAdapters.overall_view_day_by_day.js");

            // Clearing happens before labels and settings are sent, so the new settings apply to
            // an empty chart.
            this.BrowserControl.ExecuteScript("OverallView.clearChart();");

            this.BrowserControl.ExecuteScript($"ChartAdapter.setLabel('BG_AXIS_TITLE', 'BZ mg/dl');");
            this.BrowserControl.ExecuteScript($"ChartAdapter.setLabel('BOLUS_AXIS_TITLE', 'Insulin [U]');");
            // Translated labels are JavaScript-encoded because they are embedded inside
            // single-quoted script strings.
            this.BrowserControl.ExecuteScript($"ChartAdapter.setLabel('TIME', '{MylifeTranslationDesigner.GetJSEncodedString("Time")}');");
            this.BrowserControl.ExecuteScript($"ChartAdapter.setLabel('BG_DECLARE', '{MylifeTranslationDesigner.GetJSEncodedString("TimeLineBg")}');");

            var lPatientSettingsProvider = new PatientSettingsProvider(ChartData.PatientProfile, ChartData.UserPreferences, 100m, 5m);

            this.BrowserControl.ExecuteScript($"OverallView.setBgUnit({lPatientSettingsProvider.mBgUnit.ToJson()});");
            this.BrowserControl.ExecuteScript($"OverallView.setBgRange({lPatientSettingsProvider.mBgRange.ToJson()});");
            this.BrowserControl.ExecuteScript($"OverallView.setDateTimeFormat('{ChartData.UserPreferences.PreferredTimeFormat}');"); 
            // The BGM flag is the inverse of IsCGMMode: CGM mode sends false.
            this.BrowserControl.ExecuteScript($"OverallView.setBGMSelected({(ChartData.IsCGMMode ? "false" : "true")});"); 

            // Export runs as the last step of Prepare, so the data is sent after all settings.
            this.ExportChartData();
        }

        public override void ExportChartData()
        {
            DateTime ldFrom = ChartData.DateFrom.Date;
            // The upper bound is exclusive: midnight after DateTo's day. For example, DateFrom 3
            // Mar 10:00 and DateTo 5 Mar 08:00 give 3 Mar 00:00 to 6 Mar 00:00.
            DateTime ldUpTo = ChartData.DateTo.Date.AddDays(1);
            var lConverter = new cChartItemConverter(ChartData.DateTimeService, ChartData.Formatting);
            var lBgItems = lConverter.GetBgItems(ChartData.EventList);
            lConverter.GetBolusItems(ChartData.EventList);
            lConverter.GetCombinedBolusItems(ChartData.EventList);
            lConverter.GetExtededBolusItems(ChartData.EventList);
            lConverter.GetBasalRateItems(ChartData.EventList, false);

            this.BrowserControl.ExecuteScript($"OverallView.setDateFrom({ldFrom.ToUnixTime()});");
            this.BrowserControl.ExecuteScript($"OverallView.setDateTo({ldUpTo.ToUnixTime()});");

            var lDayItems = new List<Models.cDayChartItem>();
            // The loop stops before ldUpTo minus one day plus one minute. With the example above
            // that is 5 Mar 00:01, so 3, 4 and 5 Mar produce three items. If DateTo falls before
            // DateFrom, no items are produced.
            for (DateTime ldDate = ldFrom; ldDate < ldUpTo.AddMinutes(1).AddDays(-1); ldDate = ldDate.AddDays(1))
            {
                LocalDate lLocalDate = ChartData.DateTimeService.DateTimeToLocalDate(ldDate);

                var lDayItem = new Models.cDayChartItem
                {
                    date = ldDate.ToUnixTime(),
                    dateLabel = ChartData.Formatting.GetShortDate(lLocalDate),
                    dayLabel = ChartData.Formatting.GetDayOfWeek(lLocalDate)
                };
                lDayItems.Add(lDayItem);
            }

            // Day items go through Json.NET, while BG items use the converter's own Serialize
            // output.
            this.BrowserControl.ExecuteScript($"OverallView.setDayItems({JsonConvert.SerializeObject(lDayItems)});");
            this.BrowserControl.ExecuteScript($"OverallView.setBgItems({lBgItems.Serialize()});");
            this.BrowserControl.ExecuteScript($"OverallView.setDateFormat('{ChartData.UserPreferences.DateFormat}');");
        }
    }
}
