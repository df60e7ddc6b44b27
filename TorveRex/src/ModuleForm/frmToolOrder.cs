using System;
using System.Windows.Forms;
using CefSharp.WinForms;
using TorveRex.Bizlogic;

namespace TorveRex.ModuleForm
{
    /// <summary>
    /// The order page of the tool's services (written for the build: 026's frmHomeTab opens it, a
    /// region plug-in may supply its own through TBContext.GetExtType; the first commit holds no
    /// copy): the order site's page (OtherOrderUrl) in the embedded browser.
    /// </summary>
    public class frmToolOrder : Form
    {
        public TBContext TBContext { get; set; }

        /// <summary>The order site's page for the user.</summary>
        public string OtherOrderUrl { get; set; }

        public frmToolOrder()
        {
            Text = "订单在线购买";
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            Size = new System.Drawing.Size(1100, 760);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Controls.Add(new ChromiumWebBrowser(OtherOrderUrl) { Name = "browser", Dock = DockStyle.Fill });
        }
    }

    /// <summary>
    /// The newer order page (written for the build, as frmToolOrder): the tool's own order
    /// (ToolOrderUrl) and the other services (OtherOrderUrl), each on a tab.
    /// </summary>
    public class frmToolOrderNew : Form
    {
        public TBContext TBContext { get; set; }

        public string OtherOrderUrl { get; set; }

        /// <summary>The order page of the tool itself.</summary>
        public string ToolOrderUrl { get; set; }

        public frmToolOrderNew()
        {
            Text = "订单在线购买";
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            Size = new System.Drawing.Size(1100, 760);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            TabControl tabs = new TabControl { Name = "tabs", Dock = DockStyle.Fill };
            TabPage tool = new TabPage("工具订购");
            tool.Controls.Add(new ChromiumWebBrowser(ToolOrderUrl) { Dock = DockStyle.Fill });
            TabPage other = new TabPage("其他服务");
            other.Controls.Add(new ChromiumWebBrowser(OtherOrderUrl) { Dock = DockStyle.Fill });
            tabs.TabPages.Add(tool);
            tabs.TabPages.Add(other);
            Controls.Add(tabs);
        }
    }
}
