/*
 * Checks how a chart hands its Data dictionary to the browser control, as the assertions expect
 * it. While IsLoaded is false, an export goes through AddScript as one string of JSON assignments.
 * Once the page is loaded, an export goes through ExecuteScript. Each key is sent only once, so a
 * repeated export with no new key sends nothing.
 */
using System.Collections.Generic;
using Dorbetia.UI.SvgCharts.Common;
using Xunit;

namespace Dorbetia.UI.SvgCharts.Tests
{
    public class aDorbetiaChartTests
    {
        /// <summary>
        /// An empty subclass, so the abstract chart base can be created with its export behaviour
        /// unchanged.
        /// </summary>
        private class cChart : aDorbetiaChart
        {
        }

        /// <summary>
        /// Records every script passed to either AddScript overload in Added and to either
        /// ExecuteScript overload in Executed; IsLoaded returns the Loaded field the test sets, and
        /// the remaining members do nothing.
        /// </summary>
        private class cRecordingBrowser : iBrowserControl
        {
            public bool Loaded;
            public List<string> Added = new List<string>();
            public List<string> Executed = new List<string>();
            public object GetBrowserControl() { return null; }
            public void SetPage(object poPage) { }
            public void SetHtml(string ptHtmls) { }
            public void AddScript(string ptScript) { Added.Add(ptScript); }
            public void AddScript(string ptScriptName, string ptScript) { Added.Add(ptScript); }
            public void AddScriptReferenceByPath(string ptScriptPath) { }
            public void AddAssemblyScript(string ptAssemblyName, string ptScriptPath) { }
            public void AddCss(string ptCss) { }
            public void AddAssemblyCss(string ptAssemblyName, string ptCssPath) { }
            public void ExecuteScript(string ptScript) { Executed.Add(ptScript); }
            public void ExecuteScript(string ptScriptName, string ptScript) { Executed.Add(ptScript); }
            public DotNetBrowser.JSValue ExecuteJavaScriptAndReturnValue(string javaScript) { return null; }
            public void Load() { }
            public bool IsLoaded() { return Loaded; }
            public void CleanUp() { }
            public void Flush() { }
        }

        [Fact]
        public void ChartDataIsHandedToTheBrowserAsJsonAssignmentsOnce()
        {
            var loBrowser = new cRecordingBrowser();
            var loChart = new cChart { BrowserControl = loBrowser };
            loChart.Data["series"] = new[] { 1, 2 };
            loChart.Data["title"] = "BG";

            loChart.ExportDataToChart();
            // From here on the chart sees a loaded page, so the next export is expected as
            // executed script rather than added script.
            loBrowser.Loaded = true;
            loChart.Data["unit"] = "mg/dL";
            loChart.ExportDataToChart();
            // A second export with no new key must record nothing, which the single Executed entry
            // checks.
            loChart.ExportDataToChart();

            // The int array serializes as [1,2] and the string is quoted, each key as key=value;
            // in the order it was added.
            Assert.Equal(new[] { "series=[1,2];title=\"BG\";" }, loBrowser.Added);
            Assert.Equal(new[] { "unit=\"mg/dL\";" }, loBrowser.Executed);
        }
    }
}
