using System;
using System.Drawing;
using System.Windows.Forms;
using TorveRex.Bizlogic;
using ZaldaLio.Common.BaseForm;

namespace LorroLin
{
    /// <summary>
    /// The "about" box of the advanced edition's home windows (written for the build: 026's
    /// frmHomePro and frmHomeTab open it for HMC_About; the first commit holds no copy). It shows
    /// the product (BasicDB.ProjectName, else SysName) and the version the windows show; OK closes it.
    /// </summary>
    public class frmAbout : Form
    {
        private readonly Label lblProduct;
        private readonly Label lblVersion;
        private readonly Button btnOK;

        /// <summary>The home window that opened the box.</summary>
        public EpHomeBase homeBase { get; set; }

        public frmAbout()
        {
            Text = "关于";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(360, 150);
            lblProduct = new Label { Name = "lblProduct", AutoSize = false, Location = new Point(20, 20), Size = new Size(320, 24) };
            lblVersion = new Label { Name = "lblVersion", AutoSize = false, Location = new Point(20, 52), Size = new Size(320, 24) };
            btnOK = new Button { Name = "btnOK", Text = "确定", DialogResult = DialogResult.OK, Location = new Point(260, 105), Size = new Size(80, 28) };
            Controls.Add(lblProduct);
            Controls.Add(lblVersion);
            Controls.Add(btnOK);
            AcceptButton = btnOK;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            TBContext context = TBContext.Instance;
            string product = context.BasicDB.ProjectName;
            lblProduct.Text = string.IsNullOrEmpty(product) ? context.BasicDB.SysName : product;
            lblVersion.Text = "版本：v" + context.GetTitle();
        }
    }
}
