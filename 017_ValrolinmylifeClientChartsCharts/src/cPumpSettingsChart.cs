/*
 * Sends pump basal programs for two devices, device names and time-format settings as JSON to the
 * pump_settings.js chart in the browser control. Prepare loads that script and a shared style
 * script, then exports once. Later data changes export again and redraw, but only after rendering.
 * Data goes out through ExportDataToChart; ExportChartData is left empty.
 */
using Newtonsoft.Json;
using System;
using Valrolin.mylife.Core.AppLanguage;

namespace Valrolin.mylife.Client.Charts.Charts
{
    public class cPumpSettingsChart : cMylifeChart
    {
        public cPumpSettingsChart() : base()
        {
        }

        public override void Prepare()
        {
            base.Prepare();
            BrowserControl.AddAssemblyScript("Valrolin.mylife.Client.Charts", "Valrolin.mylife.Client.Charts.ChartAdapters.pump_settings.js");
            BrowserControl.AddAssemblyScript("Valrolin.mylife.Client.Charts", "Valrolin.mylife.Client.Charts.ChartAdapters.mylife_chart_styles.js");

            // Initial export
            ExportDataToChart();
        }
        public override void OnChartDataChanged()
        {
            // Unlike the overall-view charts, this one also needs IsRendered before it sends data
            // and redraws.
            if (IsPrepared && IsRendered && moChartData != null)
            {
                // now export the new data to the browser
                ExportDataToChart();
                RedrawChart(true);
            }
        }

        public override void ExportChartData()
        {
        }

        ///<summary> Sends the items of the chartdata to the chartadapter</summary>
        public override void ExportDataToChart()
        {
            base.ExportDataToChart();
            try
            {
                // If ChartData is null, the null-conditional yields null and JsonConvert writes
                // the JavaScript literal null, so the script gets null instead of failing.
                string basalProgramEntryDev1 = JsonConvert.SerializeObject(this.ChartData?.BasalProgramEntryDev1);
                string basalProgramEntryDev2 = JsonConvert.SerializeObject(this.ChartData?.BasalProgramEntryDev2);
                string deviceNames = JsonConvert.SerializeObject(this.ChartData?.DeviceNames);
                this.BrowserControl.ExecuteScript(string.Format("PumpSettings.setBasalItemsDev1({0});", basalProgramEntryDev1));
                this.BrowserControl.ExecuteScript(string.Format("PumpSettings.setBasalItemsDev2({0});", basalProgramEntryDev2));
                this.BrowserControl.ExecuteScript(string.Format("PumpSettings.setDeviceNames({0});", deviceNames));
                // When ChartData is null the whole ?. chain gives null, and string.Format puts an
                // empty string between the quotes.
                this.BrowserControl.ExecuteScript(string.Format("PumpSettings.setDateTimeFormat('{0}');", this.ChartData?.UserPreferences.PreferredTimeFormat));
                this.BrowserControl.ExecuteScript($"PumpSettings.setAmPmUnitLbl('{MylifeTranslationDesigner.GetJSEncodedString("TimeAM")}', '{MylifeTranslationDesigner.GetJSEncodedString("TimePM")}');");

                // The chart is cleared and re-initialised only after rendering. Before that, the
                // values sent above wait for the first render.
                if (this.ChartData != null && this.IsRendered)
                {
                    this.BrowserControl.ExecuteScript("ChartAdapter.adapter.clearChart();");
                    this.BrowserControl.ExecuteScript("ChartAdapter.init();");

                }
            }
            catch (NullReferenceException)
            {
            }
        }

        public override void Render()
        {
            // No extra work at render time. The export in Prepare has already sent the data.
            base.Render();
        }
    }
}
