// Stand-in for the DotNetBrowser embedded browser (Chromium in a .NET control), which is not served.
// A plain stand-in: it keeps the loaded HTML and the scripts it is handed but runs none, and the
// document holds no elements. Asked for ChartAdapter.chartActions.exportChart() after the chart was
// drawn, it answers a plain SVG for the chart kind the scripts set up, with no chart lines: only the
// groups and ids the PDF report (006) places its text and figures around. Other script calls return
// a null JSValue. Only the members 015 and 018 use.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DotNetBrowser.DOM;
using DotNetBrowser.DOM.Events;

namespace DotNetBrowser
{
    public class JSValue
    {
        private readonly string msValue;

        public JSValue(string ptValue)
        {
            msValue = ptValue;
        }

        public bool IsNull()
        {
            return msValue == null;
        }

        public string GetString()
        {
            return msValue;
        }
    }

    public class Browser : IDisposable
    {
        private readonly StringBuilder moScripts = new StringBuilder();

        public string Html { get; private set; }

        public void LoadHTML(string ptHtml)
        {
            // A new page starts with no script run.
            Html = ptHtml;
            moScripts.Clear();
        }

        public void ExecuteJavaScript(string ptJavaScript)
        {
            moScripts.AppendLine(ptJavaScript);
        }

        public JSValue ExecuteJavaScriptAndReturnValue(string ptJavaScript)
        {
            if (ptJavaScript != "ChartAdapter.chartActions.exportChart();")
            {
                return new JSValue(null);
            }
            string lsScripts = moScripts.ToString();
            return new JSValue(lsScripts.Contains("ChartAdapter.draw();") ? GetChartSvg(lsScripts) : "NotFinished");
        }

        /// <summary>
        /// The chart kind is told by the adapter object the scripts call (e.g. Distribution.init()). The root has the
        /// height and viewBox 006 scales by, and its first group holds the g[@class='chart'] groups in the order 006
        /// counts them, with the ids it cuts the pages at and the text y where it starts the next page. The chart area
        /// is white, so its picture is not empty: every empty SVG gives Skia's one shared empty picture, the same
        /// SkiaSharp object as 006's cached blank icons, and 006 disposing a chart's picture would dispose theirs.
        /// </summary>
        private static string GetChartSvg(string ptScripts)
        {
            string lsCharts = string.Empty;
            if (ptScripts.Contains("InsulinReportSingleDay."))
            {
                // One box per day sent, and that day's chart and pie, which 006 moves with the box.
                var lcolDays = Regex.Matches(ptScripts, "\"dailyChartId\":\"(insulin_daily_chart_[0-9_]+)\"").Cast<Match>().Select(loMatch => loMatch.Groups[1].Value).ToList();
                lsCharts = string.Concat(lcolDays.Select((lsDay, liDay) => $"<g id=\"{lsDay}\"><rect id=\"surroundingBox_{lsDay}\" y=\"{liDay * 700}\" width=\"1300\" height=\"700\" fill=\"#ffffff\"/></g>"))
                    + "<g style=\"display: block; opacity: 0;\">" + GetChartGroups(lcolDays.SelectMany(lsDay => new[] { Rect("chart_" + lsDay), Rect("insulin_pie_single_day" + lsDay) }).ToArray()) + "</g>";
            }
            else if (ptScripts.Contains("Distribution."))
            {
                lsCharts = GetChartGroups("<rect id=\"distribution_chart\" y=\"420\"/>");
            }
            else if (ptScripts.Contains("TrendReport."))
            {
                lsCharts = GetChartGroups(Rect("periodeOne_chart"), "", "", Rect("avg_bg_chart") + Text(460), "", "", "", "", Rect("total_insulin_chart") + Text(1520));
            }
            else if (ptScripts.Contains("AgpReport."))
            {
                // The trend report in CGM mode: three more groups ahead of each cut.
                lsCharts = GetChartGroups(Rect("agp_report_chart"), "", Text(860), "", "", "", Rect("periodeOne_chart") + Text(900), "", "", "", "", Rect("total_insulin_chart") + Text(1520));
            }
            else if (ptScripts.Contains("InsulinReport."))
            {
                lsCharts = GetChartGroups(Rect("insulin_pie"), Rect("bolus_types_pie"), Rect("bolus_calc_pie"), Rect("insulin_report_chart"));
            }
            return "<svg id=\"chartSvg\" height=\"2000\" viewBox=\"0 0 1300 2000\"><rect width=\"1300\" height=\"2000\" fill=\"#ffffff\"/><defs/><g>" + lsCharts + "</g></svg>";
        }

        private static string GetChartGroups(params string[] paContents)
        {
            return string.Concat(paContents.Select(lsContent => "<g class=\"chart\">" + lsContent + "</g>"));
        }

        private static string Rect(string ptId)
        {
            return $"<rect id=\"{ptId}\"/>";
        }

        private static string Text(int piY)
        {
            return $"<text y=\"{piY}\"/>";
        }

        public DOMDocument GetDocument()
        {
            return new DOMDocument();
        }

        public void Dispose()
        {
        }
    }

    public static class BrowserFactory
    {
        public static Browser Create()
        {
            return new Browser();
        }
    }

    public abstract class BrowserView : IDisposable
    {
        protected BrowserView(Browser poBrowser)
        {
            Browser = poBrowser;
        }

        public Browser Browser { get; private set; }

        public abstract object GetComponent();

        public virtual void Dispose()
        {
        }
    }
}

namespace DotNetBrowser.WPF
{
    public class WPFBrowserView : BrowserView
    {
        private readonly System.Windows.Controls.Border moComponent = new System.Windows.Controls.Border();

        public WPFBrowserView(Browser poBrowser) : base(poBrowser)
        {
        }

        public override object GetComponent()
        {
            return moComponent;
        }
    }
}

namespace DotNetBrowser.DOM
{
    public class DOMDocument
    {
        public DOMElement GetElementById(string ptId)
        {
            return null;
        }
    }

    public class DOMElement
    {
        public Dictionary<string, string> Attributes { get; } = new Dictionary<string, string>();

        public void AddEventListener(DOMEventType peType, DOMEventHandler poHandler, bool pbUseCapture)
        {
        }
    }
}

namespace DotNetBrowser.DOM.Events
{
    public enum DOMEventType
    {
        OnHashchange
    }

    public class DOMEventArgs : EventArgs
    {
    }

    public delegate void DOMEventHandler(object poSender, DOMEventArgs poArgs);
}
