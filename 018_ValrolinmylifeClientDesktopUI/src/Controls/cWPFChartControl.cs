/*
 * Hosts a DotNetBrowser view that renders an HTML chart page and passes requests from the page
 * back to .NET. Before Load, styles and scripts are only collected. Load injects the styles into
 * the HTML at a placeholder, loads the page, runs every collected script and starts listening for
 * requests. Requests arrive as JSON in the value attribute of one DOM element and are raised as
 * the SdxAjaxRequest event. After Load, ExecuteScript runs code at once instead of queuing it.
 */
using DotNetBrowser;
using DotNetBrowser.DOM.Events;
using DotNetBrowser.WPF;
using Newtonsoft.Json;
using Dorbetia.UI.SvgCharts.Common;
using Dorbetia.UI.SvgCharts.Controller;
using Dorbetia.UI.SvgCharts.Helper;
using Valrolin.mylife.Core.Logging;
using Dorbetia.UI.SvgCharts.WPF;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valrolin.mylife.Client.DesktopUI.Controls
{
    public class cWPFChartControl : iBrowserControl
    {
        public class cSdxAjaxRequestEventsArgs : EventArgs
        {
            public cSdxAjaxRequest Request { get; set; }
        }

        public delegate void SdxAjaxRequestHandler(object poSender, cSdxAjaxRequestEventsArgs poArgs);

        /// <summary>
        /// Raised from the hashchange listener that Load installs, once for each change carrying
        /// valid JSON.
        /// </summary>
        public event SdxAjaxRequestHandler SdxAjaxRequest;
        private const string CSS_PLACEHOLDER = "<!--{PLACEHOLDER_CSS}-->";
        private const string STYLE_TAG_BEGIN = "<style type=\"text/css\">";
        private const string STYLE_TAG_END = "</style>";

        /// <summary>
        /// Set only at the end of Load; until then ExecuteScript queues scripts instead of running
        /// them.
        /// </summary>
        private bool mbIsLoaded = false;

        public BrowserView BrowserView { get; set; }
        public string Html { get; set; }
        /// <summary>
        /// Keyed by script name, so adding the same name twice keeps only the last script.
        /// </summary>
        public Dictionary<string, string> Scripts { get; set; }
        public List<string> Styles { get; set; }

        public cWPFChartControl()
        {
            Scripts = new Dictionary<string, string>();
            Styles = new List<string>();

            BrowserView = new WPFBrowserView(BrowserFactory.Create());
        }

        public object GetBrowserControl()
        {
            return BrowserView.GetComponent();
        }

        public void SetPage(object poPage)
        {
            throw new NotImplementedException();
        }

        public void SetHtml(string ptHtmls)
        {
            this.Html = ptHtmls;
        }

        public bool IsLoaded()
        {
            return this.mbIsLoaded;
        }

        public void AddScript(string ptScriptName, string ptScript)
        {
            // Unnamed scripts are keyed by the SHA-256 hash of their text, so the same unnamed
            // script added twice is stored once.
            if (String.IsNullOrEmpty(ptScriptName))
            {
                ptScriptName = cSha256Helper.CalcSha256Hash(ptScript);
            }
            this.Scripts[ptScriptName] = ptScript;
        }
        public void AddScriptReferenceByPath(string ptScriptPath)
        {
            throw new NotImplementedException();
        }
        public void AddAssemblyScript(string ptAssemblyName, string ptScriptPath)
        {
            // The resource path doubles as the script key, so loading the same resource again
            // replaces the earlier copy.
            var lcScriptContent = cResourceController.GetAssemblyEmbededResource(ptAssemblyName, ptScriptPath);

            this.AddScript(ptScriptPath, lcScriptContent);
        }

        public void AddAssemblyCss(string ptAssemblyName, string ptCssPath)
        {
            var lcCssContent = cResourceController.GetAssemblyEmbededResource(ptAssemblyName, ptCssPath);

            // Styles are appended, so adding the same stylesheet twice includes it twice.
            this.AddCss(lcCssContent);
        }

        public void AddCss(string ptCss)
        {
            this.Styles.Add(ptCss);
        }

        public void ExecuteScript(string ptScript)
        {
            this.ExecuteScript(String.Empty, ptScript);
        }

        public void ExecuteScript(string ptScriptName, string ptScript)
        {
            // if page is already loaded, execute the script right away, 
            // otherwise, add the script and let it be executed when loading
            if (this.mbIsLoaded)
            {
                BrowserView.Browser.ExecuteJavaScript(ptScript);
            }
            else
            {
                this.AddScript(ptScriptName, ptScript);
            }
        }

        public void Load()
        {

            // All styles are wrapped in one style tag and inserted in front of the placeholder,
            // which stays in the HTML; HTML without the placeholder gets no styles.
            if (this.Styles.Count > 0)
            {
                string lcAllStyles = STYLE_TAG_BEGIN + Environment.NewLine + String.Join(Environment.NewLine, this.Styles) + Environment.NewLine + STYLE_TAG_END;
                if (this.Html.Contains(CSS_PLACEHOLDER))
                {
                    this.Html = this.Html.Replace(CSS_PLACEHOLDER, lcAllStyles + Environment.NewLine + CSS_PLACEHOLDER);
                }
            }
            this.BrowserView.Browser.LoadHTML(this.Html);

            if (this.Scripts.Count > 0)
            {
                // Scripts run only after LoadHTML, joined by newlines into a single execution.
                this.BrowserView.Browser.ExecuteJavaScript(String.Join(Environment.NewLine, this.Scripts.Values));
            }

            DOMEventHandler listener = new DOMEventHandler((sender, args) =>
            {
                var lcSdxAjaxEventProcessor = this.BrowserView.Browser.GetDocument().GetElementById("sdxAjaxEventProcessor");
                string lcValue = "";
                // Each hashchange event reads the element's value attribute; an empty value raises
                // nothing.
                lcSdxAjaxEventProcessor.Attributes.TryGetValue("value", out lcValue);

                if (lcValue.Length > 0)
                {
                    try
                    {
                        // Malformed JSON throws JsonReaderException, which the catch below
                        // swallows, so such a request is dropped silently.
                        var loSdxAjaxRequest = JsonConvert.DeserializeObject<cSdxAjaxRequest>(lcValue);

                        if (this.SdxAjaxRequest != null)
                        {
                            this.SdxAjaxRequest(this, new cSdxAjaxRequestEventsArgs()
                            {
                                Request = loSdxAjaxRequest
                            });
                        }
                    }
                    catch (JsonReaderException)
                    {
                    }
                }
                return;
            });

            var sdxAjaxEventProcessor = this.BrowserView.Browser.GetDocument().GetElementById("sdxAjaxEventProcessor");
            // If the page has no such element, no listener is added and the event is never raised.
            if (sdxAjaxEventProcessor != null)
            {
                sdxAjaxEventProcessor.AddEventListener(DOMEventType.OnHashchange, listener, false);
            }

            // Set even when the listener could not be attached.
            this.mbIsLoaded = true;
        }

        public void CleanUp()
        {
            try
            {
                // The browser is disposed before the view that hosts it; errors are logged, not
                // thrown.
                this.BrowserView?.Browser?.Dispose();
                this.BrowserView?.Dispose();
            }
            catch (Exception e)
            {
                aLogger.LogException(typeof(cWPFChartControl), e, e.Message);
            }
        }

        public void AddScript(string ptScript)
        {
            this.AddScript(String.Empty, ptScript);
        }

        public void Flush()
        {
        }

        public JSValue ExecuteJavaScriptAndReturnValue(string ptJavaScript)
        {
            try 
            { 
                // Returns null instead of throwing when the call fails with
                // InvalidOperationException, so callers must check for null.
                return BrowserView.Browser.ExecuteJavaScriptAndReturnValue(ptJavaScript);
            }
            catch (InvalidOperationException x)
            {
                aLogger.LogException(typeof(cWPFChartControl), x, "Failed to execute and return js code");
                return null;
            }
        }
    }

}
