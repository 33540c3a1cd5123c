/*
 * ASP.NET Web Forms user control that places a chart on a page. Prepare gives the chart a
 * cAspNetBrowserControl when it has none and binds it to the page. It registers the chart script
 * from this assembly's resources, and jQuery too when AddJQuery is set. It then adds an svg
 * element with a fixed id and calls the chart's Prepare. The other lifecycle methods forward to
 * the chart, and Chart must be set before Prepare.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Reflection;
using Dorbetia.UI.SvgCharts.Common;

namespace Dorbetia.UI.SvgCharts.Web
{
    public class DorbetiaWebChartControl : UserControl, iDorbetiaChartControl
    {
        #region class properties
        public Boolean AddJQuery { get; set; }
        public aDorbetiaChart Chart { get; set; }
        #endregion
        #region ctor
        public DorbetiaWebChartControl()
        {
            // jQuery registration is off by default; set this to true before Prepare to register
            // the bundled copy.
            AddJQuery = false;
        }
        #endregion

        #region interface implementation
        /// <summary>
        /// Returns the iDorbetiaChart
        /// </summary>
        /// <returns></returns>
        public aDorbetiaChart GetChart()
        {
            return this.Chart;
        }

        /// <summary>
        /// Prepare the chart and do necessary initialisation
        /// </summary>
        public void Prepare()
        {
            var loChart = this.GetChart();

            if (loChart.BrowserControl == null)
            {
                loChart.BrowserControl = new cAspNetBrowserControl();
            }

            // Without a Page no scripts are registered, and only the svg element is added.
            if (Page != null)
            {
                loChart.BrowserControl.SetPage(this.Page);
                Assembly loCurrentAssembly = Assembly.GetExecutingAssembly();
                // This is a full manifest name, such as "<assembly
                // name>.Scripts.dorbetia_ui_svgcharts.min.js"; ScriptManager resolves it from the
                // named assembly.
                var lcScriptPath = loCurrentAssembly.GetName().Name + ".Scripts." + "dorbetia_ui_svgcharts.min.js";
                this.GetChart().BrowserControl.AddAssemblyScript(loCurrentAssembly.GetName().Name, lcScriptPath);

                if(AddJQuery == true)
                {
                    ScriptReference loScriptReference = new ScriptReference();
                    lcScriptPath = loCurrentAssembly.GetName().Name + ".Scripts." + "jquery.jquery-3.3.1.min.js";
                    this.GetChart().BrowserControl.AddAssemblyScript(loCurrentAssembly.GetName().Name, lcScriptPath);
                }
            }

            HtmlGenericControl loGenericSvg = new HtmlGenericControl("svg");
            loGenericSvg.ID = "chartSvg";
            // Static mode keeps the id "chartSvg" unchanged in the HTML, so each call to Prepare
            // adds another element with that same id.
            loGenericSvg.ClientIDMode = ClientIDMode.Static;
            this.Controls.Add(loGenericSvg);

            loChart.Prepare();
        }

        /// <summary>
        /// exports the current state of the data to the chart
        /// </summary>
        public void ExportDataToChart()
        {
            this.GetChart().ExportDataToChart();
        }

        /// <summary>
        /// Finally renders the chart
        /// </summary>
        public void Render()
        {
            this.GetChart().Render();
        }

        /// <summary>
        /// Export SVG as image
        /// </summary>
        public void Export()
        {
            this.GetChart().Export();
        }
        #endregion
    }
}
