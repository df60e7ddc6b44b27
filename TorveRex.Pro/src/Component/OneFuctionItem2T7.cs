using System.Drawing;
using System.Windows.Forms;
using DSkin.Controls;

namespace TorveRex.Pro.Component
{
    /// <summary>
    /// A tile of the common-function grid of the tabbed home window's desk (026's HomeDeskCtlT7),
    /// written for the build: the first commit holds no copy. The module's icon and name, with a
    /// VIP mark when the module is a shown VIP one and a test mark when it is a beta. The caller
    /// hangs the module on pnlContent, picFunIcon and lblFunName (Tag) and handles their clicks.
    /// </summary>
    public class OneFuctionItem2T7 : DSkinUserControl
    {
        public DSkinPanel pnlContent;
        public DSkinPictureBox picFunIcon;
        public DSkinLabel lblFunName;
        private readonly DSkinLabel lblMark;

        private bool ifVip;
        private bool beta;

        public OneFuctionItem2T7()
        {
            pnlContent = new DSkinPanel { Dock = DockStyle.Fill, BackColor = Color.White };
            picFunIcon = new DSkinPictureBox { Size = new Size(40, 40), Location = new Point(14, 14), SizeMode = PictureBoxSizeMode.Zoom, BackColor = Color.Transparent };
            lblFunName = new DSkinLabel { AutoSize = false, Location = new Point(62, 14), Size = new Size(150, 40), TextAlign = ContentAlignment.MiddleLeft, BackColor = Color.Transparent, Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right };
            lblMark = new DSkinLabel { AutoSize = true, Location = new Point(62, 0), ForeColor = Color.FromArgb(255, 120, 0), BackColor = Color.Transparent, Visible = false };
            pnlContent.Controls.Add(picFunIcon);
            pnlContent.Controls.Add(lblFunName);
            pnlContent.Controls.Add(lblMark);
            Controls.Add(pnlContent);
            Size = new Size(230, 68);
        }

        public string FunName
        {
            get { return lblFunName.Text; }
            set { lblFunName.Text = value; }
        }

        /// <summary>The module's logo from the region's application list.</summary>
        public string WebLogoInfo { get; set; }

        /// <summary>Whether the VIP mark is shown (a VIP module that shows its mark).</summary>
        public bool IfVIP
        {
            get { return ifVip; }
            set { ifVip = value; ShowMark(); }
        }

        /// <summary>Whether the module is a test version.</summary>
        public bool Beta
        {
            get { return beta; }
            set { beta = value; ShowMark(); }
        }

        /// <summary>Whether the module is a VIP one.</summary>
        public bool IsVip { get; set; }

        public string viptype { get; set; }
        public string viplogo { get; set; }
        public string logocdnurl { get; set; }
        public string viplogocdnurl { get; set; }

        public string IconAssemblyName { get; set; }

        public string IconResourceName { get; set; }

        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            picFunIcon.Image = ItemIcons.Load(IconAssemblyName, IconResourceName);
        }

        private void ShowMark()
        {
            lblMark.Text = ifVip ? "VIP" : beta ? "Beta" : "";
            lblMark.Visible = ifVip || beta;
        }
    }
}
