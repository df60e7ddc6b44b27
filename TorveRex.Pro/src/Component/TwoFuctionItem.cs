using System.Drawing;
using System.Windows.Forms;
using DSkin.Controls;

namespace TorveRex.Pro.Component
{
    /// <summary>
    /// A two-slot function tile of 026's HomeDeskCtl (written for the build: the first commit holds
    /// no copy): an upper and a lower module, each with its icon, name, VIP mark, introduction and
    /// an introduction button. The desk fills both slots and handles their clicks.
    /// </summary>
    public class TwoFuctionItem : DSkinUserControl
    {
        public DSkinPanel pnlUp;
        public DSkinPictureBox picFunIconUp;
        public DSkinLabel lblFunNameUp;
        public DSkinPictureBox picVipUp;
        public DSkinLabel lblFunIntroUp;
        public DSkinButton btnIntroUp;

        public DSkinPanel pnlDown;
        public DSkinPictureBox picFunIconDown;
        public DSkinLabel lblFunNameDown;
        public DSkinPictureBox picVipDown;
        public DSkinLabel lblFunIntroDown;
        public DSkinButton btnIntroDown;

        public TwoFuctionItem()
        {
            pnlUp = Slot(out picFunIconUp, out lblFunNameUp, out picVipUp, out lblFunIntroUp, out btnIntroUp);
            pnlDown = Slot(out picFunIconDown, out lblFunNameDown, out picVipDown, out lblFunIntroDown, out btnIntroDown);
            pnlUp.Dock = DockStyle.Top;
            pnlDown.Dock = DockStyle.Fill;
            Controls.Add(pnlDown);
            Controls.Add(pnlUp);
            Size = new Size(230, 160);
            SizeChanged += delegate { pnlUp.Height = Height / 2; };
        }

        private static DSkinPanel Slot(out DSkinPictureBox icon, out DSkinLabel name, out DSkinPictureBox vip, out DSkinLabel intro, out DSkinButton btnIntro)
        {
            DSkinPanel pnl = new DSkinPanel { BackColor = Color.Transparent, Height = 80 };
            icon = new DSkinPictureBox { Size = new Size(40, 40), Location = new Point(14, 14), BackgroundImageLayout = ImageLayout.Zoom, BackColor = Color.Transparent };
            name = new DSkinLabel { AutoSize = false, Location = new Point(62, 12), Size = new Size(120, 24), BackColor = Color.Transparent, Font = new Font("微软雅黑", 10.5F) };
            vip = new DSkinPictureBox { Size = new Size(24, 14), Location = new Point(186, 16), BackColor = Color.FromArgb(255, 120, 0), Visible = false };
            intro = new DSkinLabel { AutoSize = false, Location = new Point(62, 38), Size = new Size(120, 34), BackColor = Color.Transparent, ForeColor = Color.FromArgb(102, 102, 102) };
            btnIntro = new DSkinButton { Text = "介绍", Size = new Size(40, 22), Location = new Point(186, 44) };
            pnl.Controls.Add(icon);
            pnl.Controls.Add(name);
            pnl.Controls.Add(vip);
            pnl.Controls.Add(intro);
            pnl.Controls.Add(btnIntro);
            return pnl;
        }
    }

    /// <summary>The two-slot tile of HomeDeskCtl whose lower slot is the larger one.</summary>
    public class TwoFuctionItem_Down : TwoFuctionItem
    {
        public TwoFuctionItem_Down()
        {
            SizeChanged += delegate { pnlUp.Height = Height / 3; };
        }
    }
}
