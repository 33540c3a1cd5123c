/*
 * WPF user control that hosts a chart's browser element and loads the chart page into it. The
 * constructor subscribes to the main window's Closing event and the control's Unloaded event.
 * Whichever fires first cleans up the browser and removes both handlers, so cleanup runs once.
 * Prepare shows the browser element, loads the page HTML from resources, and adds jQuery, the
 * interface script and a client script in that order before calling the chart's own Prepare. The
 * other lifecycle methods forward to the chart. Chart must be set before Prepare or before either
 * event fires.
 */
using DotNetBrowser;
using Dorbetia.UI.SvgCharts.Common;
using Dorbetia.UI.SvgCharts.Controller;
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace Dorbetia.UI.SvgCharts.WPF
{
    public class DorbetiaWpfChartControl : UserControl, iDorbetiaChartControl
    {
        #region class properties
        public aDorbetiaChart Chart { get; set; }
        #endregion

        #region ctor
        public DorbetiaWpfChartControl()
        {
            // This needs Application.Current.MainWindow to exist when the control is constructed.
            // The subscription keeps this control reachable from the window until it is removed.
            Application.Current.MainWindow.Closing += MainWindow_Closing;
            this.Unloaded += DorbetiaWpfChartControl_Unloaded;
        }

        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            this.Chart.BrowserControl.CleanUp();
            this.Unloaded -= DorbetiaWpfChartControl_Unloaded;
            Application.Current.MainWindow.Closing -= MainWindow_Closing;
        }
        #endregion

        #region interface implementation
        /// <summary>
        /// Returns its iDorbetiaChart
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
            // Because of this check, repeated Prepare calls reuse the browser element already
            // shown. AddChild on a ContentControl throws if Content is already set.
            if (this.Content == null)
            {
                this.AddChild((UIElement)this.Chart.BrowserControl.GetBrowserControl());
            }

            //Get Html as
            string lcHtmlBody = cResourceController.GetHtml("chart_web_page.html");
            // The page HTML is set before any script is added. Each script below is added under
            // the name given as the first argument.
            this.Chart.BrowserControl.SetHtml(lcHtmlBody);

            //first step add jquery library
            String lcScript = cResourceController.GetScript("jquery.jquery-3.3.1.min.js");
            this.GetChart().BrowserControl.AddScript("jquery.js", lcScript);

            // interface script
            String lcInterfaceScript = cResourceController.GetScript("dorbetia_ui_svgcharts.js");
            this.GetChart().BrowserControl.AddScript("dorbetia_ui_svgcharts.js", lcInterfaceScript);

            // client script for the chart e.g. and hool listening
            String lcClientScript = cResourceController.GetScript("svg_charts.sdx.sdx_ajax_request_onchange_hoocked.min.js");
            this.GetChart().BrowserControl.AddScript("sdx_ajax_request_onchange_hoocked.js", lcClientScript);

            // The chart's Prepare runs last, so IsPrepared is set only after the page and scripts
            // are in place.
            this.GetChart().Prepare();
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

        #region private functions

        private void DorbetiaWpfChartControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Does the same work as MainWindow_Closing, so whichever event comes first unhooks
            // both.
            this.Chart.BrowserControl.CleanUp();
            this.Unloaded -= DorbetiaWpfChartControl_Unloaded;
            Application.Current.MainWindow.Closing -= MainWindow_Closing;
        }
        #endregion
    }
}
