using System.Windows.Forms;
using CefSharp.WinForms;
using TorveRex.Bizlogic;

namespace TorveRex.Pro.Component
{
    /// <summary>
    /// The window the home windows open a web page in (orders, invoices, notices), written for the
    /// build: the first commit holds no copy. It is titled by the page's name and shows the page's
    /// url in the embedded browser; the page's script reaches the program through JsEvents.
    /// </summary>
    public class WebBrowserForm : Form
    {
        private ChromiumWebBrowser browser;

        /// <summary>The caption the caller gives ("NOTICEDETAIL" for a notice's detail, "" for none).</summary>
        public string FormCaption { get; private set; }

        /// <summary>The page shown.</summary>
        public string Url { get; private set; }

        public TBContext TBContext { get; set; }

        /// <summary>What the page's script calls (registered as "jsEvents").</summary>
        public JsEvents JsEvents { get; set; }

        public WebBrowserForm(string formCaption, string url, string title)
        {
            FormCaption = formCaption;
            Url = url;
            Text = title;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
        }

        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            browser = new ChromiumWebBrowser(Url) { Name = "browser", Dock = DockStyle.Fill };
            if (JsEvents != null)
                browser.RegisterJsObject("jsEvents", JsEvents);
            Controls.Add(browser);
        }
    }
}
