using System.Drawing;
using System.Windows.Forms;
using DSkin.Controls;

namespace TorveRex.Pro.Component
{
    /// <summary>
    /// A tile of the service strip of the tabbed home window's desk (026's HomeDeskCtlT7), written
    /// for the build: the first commit holds no copy. The module's name over its introduction,
    /// with a VIP or test mark. The caller hangs the module on pnlContent, lblFunIntro and
    /// lblFunName (Tag) and handles their clicks.
    /// </summary>
    public class OneFuctionItem4T7 : DSkinUserControl
    {
        public DSkinPanel pnlContent;
        public DSkinLabel lblFunName;
        public DSkinLabel lblFunIntro;
        private readonly DSkinLabel lblMark;

        private bool ifVip;
        private bool beta;

        public OneFuctionItem4T7()
        {
            pnlContent = new DSkinPanel { Dock = DockStyle.Fill, BackColor = Color.White };
            lblFunName = new DSkinLabel { AutoSize = false, Location = new Point(12, 10), Size = new Size(140, 24), BackColor = Color.Transparent, Font = new Font("微软雅黑", 10.5F, FontStyle.Bold) };
            lblMark = new DSkinLabel { AutoSize = true, Location = new Point(156, 12), ForeColor = Color.FromArgb(255, 120, 0), BackColor = Color.Transparent, Visible = false };
            lblFunIntro = new DSkinLabel { AutoSize = false, Location = new Point(12, 38), Size = new Size(176, 60), ForeColor = Color.FromArgb(102, 102, 102), BackColor = Color.Transparent };
            pnlContent.Controls.Add(lblFunName);
            pnlContent.Controls.Add(lblMark);
            pnlContent.Controls.Add(lblFunIntro);
            Controls.Add(pnlContent);
            Size = new Size(200, 110);
        }

        public string FunName
        {
            get { return lblFunName.Text; }
            set { lblFunName.Text = value; }
        }

        /// <summary>The module's introduction, under its name.</summary>
        public string FunIntro
        {
            get { return lblFunIntro.Text; }
            set { lblFunIntro.Text = value; }
        }

        public string WebLogoInfo { get; set; }

        public bool IfVIP
        {
            get { return ifVip; }
            set { ifVip = value; ShowMark(); }
        }

        public bool Beta
        {
            get { return beta; }
            set { beta = value; ShowMark(); }
        }

        public bool IsVip { get; set; }

        public string viptype { get; set; }
        public string viplogo { get; set; }
        public string logocdnurl { get; set; }
        public string viplogocdnurl { get; set; }

        public string IconAssemblyName { get; set; }

        public string IconResourceName { get; set; }

        private void ShowMark()
        {
            lblMark.Text = ifVip ? "VIP" : beta ? "Beta" : "";
            lblMark.Visible = ifVip || beta;
        }
    }
}
