// Stand-in for the Chromium browser control CefSharp (CefSharp.WinForms.ChromiumWebBrowser and what
// 019's FileShowCtl calls on it), which is not served here. It is a plain control that keeps its
// address and the objects registered for scripts, so that the viewer can be built and shown; there
// is no browser engine behind it: pages are not rendered, scripts are not run (EvaluateScriptAsync
// answers Success = false), and the download, window and keyboard handlers are kept but never called.
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace CefSharp
{
    public class JavascriptResponse
    {
        public string Message { get; set; }
        public bool Success { get; set; }
        public object Result { get; set; }
    }

    public interface IDownloadHandler
    {
    }

    public interface ILifeSpanHandler
    {
    }

    public interface IKeyboardHandler
    {
    }

    public interface IFrame
    {
        Task<JavascriptResponse> EvaluateScriptAsync(string script);
    }

    public interface IBrowser
    {
        IFrame MainFrame { get; }
    }

    public class CefSettings
    {
    }

    /// <summary>The process-wide start of the browser engine; Initialize may run once.</summary>
    public static class Cef
    {
        public static bool IsInitialized { get; private set; }

        public static bool Initialize(CefSettings settings)
        {
            if (IsInitialized) return false;
            IsInitialized = true;
            return true;
        }
    }
}

namespace CefSharp.WinForms
{
    public class ChromiumWebBrowser : Control, CefSharp.IBrowser, CefSharp.IFrame
    {
        private readonly Dictionary<string, object> m_JsObjects = new Dictionary<string, object>();

        public ChromiumWebBrowser(string address)
        {
            Address = address;
            Text = address;
        }

        public string Address { get; private set; }

        /// <summary>True once the control is made: there is no engine to wait for.</summary>
        public bool IsBrowserInitialized
        {
            get { return !IsDisposed; }
        }

        public CefSharp.IDownloadHandler DownloadHandler { get; set; }
        public CefSharp.ILifeSpanHandler LifeSpanHandler { get; set; }
        public CefSharp.IKeyboardHandler KeyboardHandler { get; set; }

        /// <summary>The objects a page's scripts could call, by name.</summary>
        public IDictionary<string, object> JsObjects
        {
            get { return m_JsObjects; }
        }

        public void RegisterJsObject(string name, object objectToBind)
        {
            m_JsObjects[name] = objectToBind;
        }

        public CefSharp.IBrowser GetBrowser()
        {
            return this;
        }

        CefSharp.IFrame CefSharp.IBrowser.MainFrame
        {
            get { return this; }
        }

        Task<CefSharp.JavascriptResponse> CefSharp.IFrame.EvaluateScriptAsync(string script)
        {
            return Task.FromResult(new CefSharp.JavascriptResponse { Success = false, Message = "no browser engine: script not run" });
        }
    }
}
