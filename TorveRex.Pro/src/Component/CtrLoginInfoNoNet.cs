using System.Drawing;
using System.Windows.Forms;
using DSkin.Controls;
using TorveRex.Bizlogic;

namespace TorveRex.Pro.Component
{
    /// <summary>
    /// What the tabbed home window's desk (026's HomeDeskCtlT7) shows in place of its login panel
    /// when there is no network and no one is logged in (written for the build: the first commit
    /// holds no copy): that logging in needs the network.
    /// </summary>
    public class CtrLoginInfoNoNet : DSkinUserControl
    {
        public CtrLoginInfoNoNet()
        {
            Controls.Add(new DSkinLabel
            {
                Dock = DockStyle.Fill,
                AutoSize = false,
                TextAlign = ContentAlignment.MiddleCenter,
                BackColor = Color.Transparent,
                ForeColor = Color.FromArgb(102, 102, 102),
                Text = "当前网络不可用，无法登录"
            });
            BackColor = Color.White;
            Size = new Size(300, 130);
        }

        /// <summary>The program's context.</summary>
        public TBContext TBContext { get; set; }
    }
}
