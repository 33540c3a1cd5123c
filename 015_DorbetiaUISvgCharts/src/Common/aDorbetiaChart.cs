/*
 * Abstract base for a chart that sends its data into a browser page as JavaScript. The constructor
 * calls Init, which creates empty Data and StartUpScripts dictionaries and sets IsInited. Prepare
 * and Render only set their flags here. ExportDataToChart turns each Data entry into a global
 * assignment, then either runs it at once or queues it, depending on whether the browser reports
 * itself loaded. UpdatePlotSize sends a resize call straight to the page. BrowserControl must be
 * assigned before exporting or resizing.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Dorbetia.UI.SvgCharts.Common
{
    public abstract class aDorbetiaChart
    {
        #region class properties
        public iBrowserControl BrowserControl { get; set; }
        public Boolean IsInited { get; set; }
        public Boolean IsPrepared { get; set; }
        public Boolean IsRendered { get; set; }
        public Dictionary<String, Object> Data { get; set; }
        public Dictionary<String, String> StartUpScripts { get; set; }
        #endregion

        #region ctor
        /// <summary>
        /// Init is virtual and is called here, so a derived override runs before the derived
        /// constructor body has set any fields.
        /// </summary>
        public aDorbetiaChart()
        {
            this.Init();
        }
        #endregion

        #region base functions with default implementation
        /// <summary>
        /// Base Initialisation of the Charts
        /// </summary>
        public virtual void Init()
        {
            this.Data = new Dictionary<String, Object>();
            this.StartUpScripts = new Dictionary<String, String>();
            this.IsInited = true;
        }
        /// <summary>
        /// prepare the  chart in order to export Data to the chart later
        /// </summary>
        public virtual void Prepare()
        {
            this.IsPrepared = true;
        }

        /// <summary>
        /// exports the current state of the data to the chart
        /// </summary>
        public virtual void ExportDataToChart()
        {
            // With no entries nothing is sent, and the browser is not queried.
            if (this.Data.Count == 0)
            {
                return;
            }

            String lcScriptCommand = String.Empty;
            foreach (KeyValuePair<String, Object> lcData in this.Data)
            {
                // Each entry becomes a JavaScript assignment; for example, key "series" with value
                // new[] {1, 2} adds "series=[1,2];".
                lcScriptCommand = lcScriptCommand + lcData.Key + "=" + JsonConvert.SerializeObject(lcData.Value) + ";";
            }

            if (String.IsNullOrEmpty(lcScriptCommand) == false)
            {
                if (this.BrowserControl.IsLoaded() == true)
                {
                    this.BrowserControl.ExecuteScript(lcScriptCommand);
                }
                else
                {
                    // Before the page is loaded, the command is queued under an empty script name.
                    this.BrowserControl.AddScript(String.Empty, lcScriptCommand);
                }
            }

            // Data is emptied after sending, so the next export carries only entries added since.
            this.Data.Clear();

        }

        /// <summary>
        /// Finallay renders the chart
        /// </summary>
        public virtual void Render()
        {
            this.IsRendered = true;
        }

        /// <summary>
        /// Export SVG as image
        /// </summary>
        public virtual void Export()
        {
        }

        public virtual void UpdatePlotSize(Int32 piWidth, Int32 piHeight, Boolean pbRedraw = true)
        {
            // Width and height go in as plain integers; the page must define
            // ChartAdapter.chartActions.updateSize.
            String lcScript = String.Format("ChartAdapter.chartActions.updateSize({0}, {1});", piWidth, piHeight);
            this.BrowserControl.ExecuteScript(lcScript);
        }
        #endregion
    }
}
