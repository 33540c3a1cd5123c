/*
 * Hides the chosen browser host behind one set of calls: setting a page or HTML, adding scripts
 * and styles inline, by path or from assembly resources, and running script with or without a
 * result.
 */
using System;
using DotNetBrowser;

namespace Dorbetia.UI.SvgCharts.Common
{
    //Interface zur vereinfachten Nutzung verschiedener Browser
    public interface iBrowserControl
    {
        object GetBrowserControl();
        void SetPage(Object poPage);
        void SetHtml(String ptHtmls);
        void AddScript(String ptScript);
        void AddScript(String ptScriptName, String ptScript);
        void AddScriptReferenceByPath(String ptScriptPath);
        void AddAssemblyScript(String ptAssemblyName, String ptScriptPath);
        void AddCss(String ptCss);
        void AddAssemblyCss(String ptAssemblyName, String ptCssPath);
        void ExecuteScript(String ptScript);
        void ExecuteScript(String ptScriptName, String ptScript);
        JSValue ExecuteJavaScriptAndReturnValue(string javaScript);
        void Load();
        /// <summary>
        /// aDorbetiaChart.ExportDataToChart uses this to choose between running a script now and
        /// queuing it with AddScript.
        /// </summary>
        Boolean IsLoaded();
        void CleanUp();
        void Flush();
    }
}
