using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Dorbetia.UI.SvgCharts.Controller;
using UglyToad.PdfPig;
using Valrolin.mylife.Client.Charts.Charts;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.PDFReport.Model;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;
using Xunit;

namespace Valrolin.mylife.Client.PDFReport.Tests
{
    public partial class cPDFReportTests
    {
        private const string NOTFINISHED = "NotFinished";

        /// <summary>
        /// The charts 005's cPDFReportDataColector exports for a page (for the AGP page the modal view: under 30
        /// events and no CGM), with its chart data; null for the pages without a chart.
        /// </summary>
        private string[] GetChartSvgs(ePDFReportPage pePage, List<cEvent> pcolEvents)
        {
            cMylifeChart loChart = pePage switch
            {
                ePDFReportPage.OverallView => new cOverallViewTimerangeChart(),
                ePDFReportPage.StandardDayView => new cStandardDayChart(),
                ePDFReportPage.AGPView => new cModalViewChart(),
                ePDFReportPage.DistributionView => new cDistributionChart(),
                ePDFReportPage.InsulinReport => new cInsulinReportChart(),
                ePDFReportPage.InsulinDayByDayReport => new cInsulinDayByDayChart(),
                ePDFReportPage.TrendReport => new cTrendReportChart(),
                _ => null
            };
            if (loChart == null)
            {
                return null;
            }
            var loPreferences = moContext.GetUserPreferences();
            loChart.ChartData = new cMylifeChartData
            {
                DateTimeService = moDateTimeService, UserPreferences = loPreferences, FilterSettings = loPreferences.DefaultFilter, Formatting = moFormatting,
                PatientProfile = moPatient.PatientProfile, PatientTherapy = moPatient.PatientTherapy,
                DateFrom = mdtFrom.ToDateTimeUnspecified(), DateTo = mdtTo.ToDateTimeUnspecified(), EventList = pcolEvents.ToList(),
                // The distribution chart gets the events again (all day), the trend chart those of a second range (none here).
                SecondaryEventList = pePage == ePDFReportPage.DistributionView ? pcolEvents.ToList() : pePage == ePDFReportPage.TrendReport ? new List<cEvent>() : null,
                SecondaryDateFrom = DateTime.Now, SecondaryDateTo = DateTime.Now, IsCGMMode = moPatient.IsCGMModeActive(),
                IsPenMode = moPatient.PatientTherapy.DiabetesTherapyType == eDiabetesTherapyType.MDI
            };
            return new[] { ExportSvg(loChart) };
        }

        /// <summary>
        /// 018's ExportSVGControl.InitChart over 015's DorbetiaWpfChartControl.Prepare, both WPF controls, so their calls
        /// are made here in their order: the page and its scripts, the chart's Prepare, the onDrawed hook, Render, then
        /// exportChart() polled every 50 ms for up to 15 s until it is no longer "NotFinished".
        /// </summary>
        private static string ExportSvg(cMylifeChart poChart)
        {
            var loBrowser = new cRecordingBrowser();
            poChart.BrowserControl = loBrowser;
            loBrowser.SetHtml(cResourceController.GetHtml("chart_web_page.html"));
            loBrowser.AddScript("jquery.js", cResourceController.GetScript("jquery.jquery-3.3.1.min.js"));
            loBrowser.AddScript("dorbetia_ui_svgcharts.js", cResourceController.GetScript("dorbetia_ui_svgcharts.js"));
            loBrowser.AddScript("sdx_ajax_request_onchange_hoocked.js", cResourceController.GetScript("svg_charts.sdx.sdx_ajax_request_onchange_hoocked.min.js"));
            poChart.Prepare();
            loBrowser.ExecuteScript("ChartAdapter.chartActions.onDrawed = function(){ ChartAdapter.chartActions.exportRenderingFinished = true; console.log(\"Changed Finished\"); };");
            poChart.Render();
            string ltSvg = NOTFINISHED;
            for (var ldtTimeout = DateTime.Now.AddSeconds(15); ltSvg == NOTFINISHED && DateTime.Now < ldtTimeout; Thread.Sleep(50))
            {
                var loValue = loBrowser.ExecuteJavaScriptAndReturnValue("ChartAdapter.chartActions.exportChart();");
                ltSvg = loValue == null || loValue.IsNull() ? null : loValue.GetString();
            }
            return ltSvg == NOTFINISHED ? null : ltSvg;
        }

        [Fact]
        public void Report_WithEveryPageChosen_DrawsTheChartPagesFromTheExportedSvgs()
        {
            var loReport = new cTestReport(GetReportData(GetTwoWeeksOfEvents(), (ePDFReportPage[])Enum.GetValues(typeof(ePDFReportPage))));

            loReport.Create();

            Assert.Empty(loReport.Exceptions);
            Assert.Equal(new[] { ".pdf", ".csv" }, loReport.OpenedFiles.Select(Path.GetExtension));
            List<(string, string)> lcolPages;
            using (var loDocument = PdfDocument.Open(loReport.OpenedFiles[0]))
            {
                lcolPages = loDocument.GetPages().Select(loPage => (loPage.Width > loPage.Height ? "landscape" : loPage.Width < 600 ? "portrait" : "letter",
                    string.Join(" ", loPage.GetWords().Select(loWord => loWord.Text)))).ToList();
            }
            // Each view's first page in report order, told by its format and a text it writes (the titles are outlines);
            // the insulin day by day pages hold only the days' chart boxes.
            Func<string, string> lfText = ltKey => MylifeTranslation.ResourceManager.GetString(ltKey);
            var laFirstPages = new (ePDFReportPage, string, string)[]
            {
                (ePDFReportPage.OverallView, "landscape", lfText("AvgInsulin")), (ePDFReportPage.StandardDayView, "landscape", lfText("HyperColon")),
                (ePDFReportPage.AGPView, "letter", lfText("CoefficientOfVariation")), (ePDFReportPage.LogbookPage, "portrait", lfText("Information")),
                (ePDFReportPage.DailySummary, "portrait", lfText("Breakfast")), (ePDFReportPage.DistributionView, "landscape", lfText("HyperColon")),
                (ePDFReportPage.InsulinReport, "landscape", lfText("TotalDailyDose")), (ePDFReportPage.InsulinDayByDayReport, "portrait", null),
                (ePDFReportPage.TrendReport, "landscape", lfText("Filter")), (ePDFReportPage.PumpSettings, "portrait", lfText("NoDataToPlot"))
            };
            int liPage = 0;
            foreach (var (lePage, ltFormat, ltText) in laFirstPages)
            {
                liPage = lcolPages.FindIndex(liPage, loPage => loPage.Item1 == ltFormat && (ltText == null ? loPage.Item2 == string.Empty : loPage.Item2.Contains(ltText)));
                Assert.True(liPage >= 0, lePage + " not found");
                liPage++;
            }
            loReport.OpenedFiles.ForEach(File.Delete);
        }

        [Theory]
        // The export timed out (null): the AGP page shows the no-data picture.
        [InlineData(ePDFReportPage.AGPView, null, null, 1)]
        // A chart group holding two pies: page two drops it once.
        [InlineData(ePDFReportPage.DistributionView, "y=\"420\"/></g>", "y=\"420\"/></g><g class=\"chart\"><rect id=\"bolus_types_pie1\"/><rect id=\"bolus_types_pie2\"/></g>", 2)]
        // Days too high to share a page: each one gets its own, the last one too.
        [InlineData(ePDFReportPage.InsulinDayByDayReport, "height=\"700\"", "height=\"1200\"", 14)]
        // A day box that cannot be read leaves out the view's pages, not the report.
        [InlineData(ePDFReportPage.InsulinDayByDayReport, "height=\"700\"", "height=\"700.5\"", 0)]
        public void ChartPage_WithAnUncommonExport_DrawsItsPages(ePDFReportPage pePage, string ptFind, string ptReplace, int piPages)
        {
            // The pump settings page (one page without a pump) keeps the document from being empty.
            var loData = GetReportData(GetTwoWeeksOfEvents(), pePage, ePDFReportPage.PumpSettings);
            loData.Pages[0] = new cPDFPageData(pePage, new[] { ptFind == null ? null : loData.Pages[0].ChartImagesAsSvg[0].Replace(ptFind, ptReplace) });
            var loReport = new cTestReport(loData);

            loReport.Create();

            Assert.Empty(loReport.Exceptions);
            Assert.Equal(piPages + 1, ReadPageTexts(loReport.OpenedFiles[0]).Count);
            loReport.OpenedFiles.ForEach(File.Delete);
        }
    }
}
