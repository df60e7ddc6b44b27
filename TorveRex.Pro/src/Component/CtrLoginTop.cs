using System;
using System.Drawing;
using System.Windows.Forms;
using DSkin.Controls;
using TorveRex.Bizlogic.EntityPro;

namespace TorveRex.Pro.Component
{
    /// <summary>
    /// The login panel at the top right of the advanced edition's home window (frmHomePro, the
    /// default theme), written for the build: the first commit holds no copy. It greets the user
    /// who is signed in, or offers "登录", which opens the login dialog.
    /// </summary>
    public class CtrLoginTop : HomeLoginBase
    {
        protected readonly DSkinLabel lblUser;
        protected readonly DSkinButton btnLogin;

        public CtrLoginTop()
        {
            Name = GetType().Name;
            BackColor = Color.Transparent;
            lblUser = new DSkinLabel { Name = "lblUser", AutoSize = false, Location = new Point(4, 8), Size = new Size(180, 22), BackColor = Color.Transparent };
            btnLogin = new DSkinButton { Name = "btnLogin", Text = "登录", Location = new Point(190, 4), Size = new Size(64, 28) };
            btnLogin.Click += BtnLogin_Click;
            Controls.Add(lblUser);
            Controls.Add(btnLogin);
            Size = new Size(260, 36);
            InitLogin();
        }

        public override void InitLogin()
        {
            TBTool_User user = AdvanceTBGlobalInfo.gUser;
            bool signedIn = user != null && user.IsLogin;
            lblUser.Text = signedIn ? "您好，" + (string.IsNullOrEmpty(user.CertDanweiName) ? user.Phone : user.CertDanweiName) : "您尚未登录";
            btnLogin.Visible = !signedIn;
        }

        private void BtnLogin_Click(object sender, EventArgs e)
        {
            ShowLoginForm();
        }
    }
}
