// Stand-in for the DotNetBrowser embedded browser (Chromium in a .NET control), which is not served.
// A plain stand-in: it keeps the loaded HTML and runs no script, so script calls return a null
// JSValue and the document holds no elements. Only the members 015 and 018 use.
using System;
using System.Collections.Generic;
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
        public string Html { get; private set; }

        public void LoadHTML(string ptHtml)
        {
            Html = ptHtml;
        }

        public void ExecuteJavaScript(string ptJavaScript)
        {
        }

        public JSValue ExecuteJavaScriptAndReturnValue(string ptJavaScript)
        {
            return new JSValue(null);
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
