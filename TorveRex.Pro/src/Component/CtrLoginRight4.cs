using System;
using System.Drawing;
using System.Windows.Forms;
using DSkin.Controls;
using TorveRex.Bizlogic.EntityPro;
using TorveRex.Pro.Base;
using TorveRex.Pro.ProForm.Platform;
using ZaldaLio.Common.BaseForm;

namespace TorveRex.Pro.Component
{
    /// <summary>
    /// The login panel of the tabbed home window's desk (026's HomeDeskCtlT7), written for the
    /// build: the first commit holds no copy. It shows who is logged in and the chosen trading
    /// platform; "登录" asks the home window for its login, "切换平台" lets the user choose another
    /// platform. When it has shown the login state, and after each login, it raises DoChangeHomePage
    /// (the desk then builds its tiles for the user); after a platform was chosen, AfterChoosePlatForm.
    /// </summary>
    public class CtrLoginRight4 : HomeLoginBase
    {
        private readonly DSkinLabel lblUser;
        private readonly DSkinLabel lblPlatform;
        private readonly DSkinButton btnLogin;
        private readonly LinkLabel lnkPlatform;

        /// <summary>The home window the panel sits in.</summary>
        public EpHomeBase parentForm { get; set; }

        /// <summary>Raised after the user chose a trading platform.</summary>
        public event EventHandler AfterChoosePlatForm;

        /// <summary>Raised when the desk is to build its home page for the user anew.</summary>
        public event EventHandler DoChangeHomePage;

        public CtrLoginRight4()
        {
            lblUser = new DSkinLabel { AutoSize = false, Location = new Point(16, 16), Size = new Size(260, 24), BackColor = Color.Transparent, Font = new Font("微软雅黑", 10.5F) };
            lblPlatform = new DSkinLabel { AutoSize = false, Location = new Point(16, 46), Size = new Size(260, 22), BackColor = Color.Transparent, ForeColor = Color.FromArgb(102, 102, 102) };
            btnLogin = new DSkinButton { Text = "登录", Location = new Point(16, 78), Size = new Size(90, 30) };
            lnkPlatform = new LinkLabel { Text = "切换平台", AutoSize = true, Location = new Point(120, 84), BackColor = Color.Transparent };
            btnLogin.Click += BtnLogin_Click;
            lnkPlatform.LinkClicked += LnkPlatform_LinkClicked;
            Controls.Add(lblUser);
            Controls.Add(lblPlatform);
            Controls.Add(btnLogin);
            Controls.Add(lnkPlatform);
            Size = new Size(300, 130);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            ShowLoginState();
            DoChangeHomePage?.Invoke(this, EventArgs.Empty);
        }

        private void ShowLoginState()
        {
            TBTool_User user = AdvanceTBGlobalInfo.gUser;
            if (user != null && user.IsLogin)
            {
                lblUser.Text = "您好，" + (string.IsNullOrEmpty(user.CertDanweiName) ? user.Phone : user.CertDanweiName);
                btnLogin.Visible = false;
            }
            else
            {
                lblUser.Text = "您尚未登录";
                btnLogin.Visible = true;
            }
            var platform = TBContext == null ? null : TBContext.PrefecturePlatformInfo;
            lblPlatform.Text = platform == null ? "未选择交易平台" : "交易平台：" + platform.platformname;
        }

        private void BtnLogin_Click(object sender, EventArgs e)
        {
            if (parentForm == null) return;
            parentForm.ShowLogin();
            ShowLoginState();
            DoChangeHomePage?.Invoke(this, EventArgs.Empty);
        }

        private void LnkPlatform_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            using (PlatformChoosePage page = new PlatformChoosePage())
            {
                page.TBContext = TBContext;
                if (page.ShowDialog(this) != DialogResult.OK) return;
            }
            ShowLoginState();
            AfterChoosePlatForm?.Invoke(this, EventArgs.Empty);
        }
    }
}
