/*
 * iBrowserControl for ASP.NET Web Forms, where script work goes through the page's ScriptManager
 * instead of a live browser. Script references by path or by assembly resource are added to
 * ScriptManager.Scripts. ExecuteScript registers startup scripts that run in the client. SetPage
 * must be called before any of these. Most other members throw NotSupportedException, including
 * IsLoaded, SetHtml, AddScript and CleanUp.
 */
using System;
using System.Web;
using System.Web.UI;
using DotNetBrowser;
using Dorbetia.UI.SvgCharts.Common;

namespace Dorbetia.UI.SvgCharts.Web
{
    public class cAspNetBrowserControl : iBrowserControl
    {
        public Page Page { get; set; }
        public object GetBrowserControl()
        {
            throw new NotSupportedException();
        }
        public void SetPage(Object poPage)
        {
            // The direct cast throws InvalidCastException for anything that is not a Page.
            this.Page = (Page)poPage;
        }
        public void AddCss(string ptCss)
        {
            throw new NotSupportedException();
        }
        public void AddAssemblyCss(string ptAssemblyName, string ptCssPath)
        {
            throw new NotSupportedException();
        }
        public void AddScript(string ptScriptName, string ptScript)
        {
            throw new NotSupportedException();
        }
        public void AddScriptReferenceByPath(String ptScriptPath)
        {
            // ScriptManager.GetCurrent returns null when the page has no ScriptManager, so the
            // page must contain one.
            var lcScriptManager = ScriptManager.GetCurrent(Page);

            ScriptReference loScriptReference = new ScriptReference();
            loScriptReference.Path = ptScriptPath;
            lcScriptManager.Scripts.Add(loScriptReference);
        }

        public void AddAssemblyScript(string ptAssemblyName, string ptScriptPath)
        {
            var lcScriptManager = ScriptManager.GetCurrent(Page);

            ScriptReference loScriptReference = new ScriptReference();
            loScriptReference.Assembly = ptAssemblyName;
            loScriptReference.Name = ptScriptPath;
            lcScriptManager.Scripts.Add(loScriptReference);
        }
        public void ExecuteScript(String ptScript)
        {
            // The script text serves as its own key, so each distinct script is registered once
            // per page type.
            ExecuteScript(ptScript, ptScript);
        }
        public void ExecuteScript(String ptScriptName, String ptScript)
        {
            // The final true makes ScriptManager wrap the text in script tags. A second
            // registration with the same page type and key is ignored.
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), ptScriptName, ptScript, true);
        }
        public object ExecuteScriptAndReturn(String ptScriptName, String ptScript)
        {
            // The result is always null, whatever the inputs.
            ControlCollection loControls = this.Page.Controls;
            return null;
        }
        public void GetValueFromScriptID(String ptScriptname)
        {
        }
        public void Load()
        {
            throw new NotSupportedException();
        }
        public void SetHtml(string ptHtmls)
        {
            throw new NotSupportedException();
        }
        public void CleanUp()
        {
            throw new NotSupportedException();
        }
        public bool IsLoaded()
        {
            throw new NotSupportedException();
        }
        public void AddScript(string ptScript)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Has an empty body and does nothing when called.
        /// </summary>
        public void Flush()
        {

        }
        public JSValue ExecuteJavaScriptAndReturnValue(string javaScript)
        {
            throw new NotSupportedException();
        }
        
    }
}
