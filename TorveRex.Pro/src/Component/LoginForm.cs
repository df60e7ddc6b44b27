using System;
using System.Drawing;
using System.Windows.Forms;
using TorveRex.Bizlogic.Helper;

namespace TorveRex.Pro.Component
{
    /// <summary>
    /// The login dialog the home windows' login panels open (written for the build: the first
    /// commit holds no copy). The region code and login name are filled in from the last login kept
    /// in Global\Login.ini (AutoLoginContent: XZQHDM, LoginName), as the splash reads them; OK signs
    /// in through the panel (HomeLoginBase.Login) and a refusal is shown under the fields.
    /// </summary>
    public class LoginForm : Form
    {
        private readonly HomeLoginBase panel;
        private readonly TextBox txtRegion;
        private readonly TextBox txtLoginName;
        private readonly TextBox txtPassword;
        private readonly Label lblMessage;
        private readonly Button btnOK;
        private readonly Button btnCancel;

        public LoginForm(HomeLoginBase panel, bool canCancel)
        {
            this.panel = panel;
            Text = "用户登录";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(340, 200);
            Controls.Add(new Label { Text = "区划代码", Location = new Point(20, 22), AutoSize = true });
            Controls.Add(new Label { Text = "用户名", Location = new Point(20, 56), AutoSize = true });
            Controls.Add(new Label { Text = "密码", Location = new Point(20, 90), AutoSize = true });
            txtRegion = new TextBox { Name = "txtRegion", Location = new Point(100, 18), Width = 210 };
            txtLoginName = new TextBox { Name = "txtLoginName", Location = new Point(100, 52), Width = 210 };
            txtPassword = new TextBox { Name = "txtPassword", Location = new Point(100, 86), Width = 210, UseSystemPasswordChar = true };
            lblMessage = new Label { Name = "lblMessage", Location = new Point(20, 120), Size = new Size(300, 20), ForeColor = Color.Red };
            btnOK = new Button { Name = "btnOK", Text = "登录", Location = new Point(150, 155), Size = new Size(75, 28) };
            btnCancel = new Button { Name = "btnCancel", Text = "取消", DialogResult = DialogResult.Cancel, Location = new Point(235, 155), Size = new Size(75, 28), Visible = canCancel };
            btnOK.Click += BtnOK_Click;
            Controls.AddRange(new Control[] { txtRegion, txtLoginName, txtPassword, lblMessage, btnOK, btnCancel });
            AcceptButton = btnOK;
            if (canCancel)
                CancelButton = btnCancel;
            ControlBox = canCancel;
            ReadLastLogin();
        }

        private void ReadLastLogin()
        {
            string path = AppDomain.CurrentDomain.BaseDirectory + "Global\\Login.ini";
            string content = System.IO.File.Exists(path) ? RWIniHelper.ReadAllValue("Global", "AutoLoginContent", path) : "";
            if (string.IsNullOrEmpty(content))
                return;
            var last = JSONHelperDictionary(content);
            string value;
            if (last.TryGetValue("XZQHDM", out value)) txtRegion.Text = value;
            if (last.TryGetValue("LoginName", out value)) txtLoginName.Text = value;
        }

        private static System.Collections.Generic.Dictionary<string, string> JSONHelperDictionary(string json)
        {
            try
            {
                return TorveRex.Bizlogic.Common.JSONHelper.DeserializeObject<System.Collections.Generic.Dictionary<string, string>>(json)
                    ?? new System.Collections.Generic.Dictionary<string, string>();
            }
            catch (Exception)
            {
                return new System.Collections.Generic.Dictionary<string, string>();
            }
        }

        private void BtnOK_Click(object sender, EventArgs e)
        {
            string message = "";
            if (panel.Login(txtRegion.Text.Trim(), txtLoginName.Text.Trim(), txtPassword.Text, ref message))
            {
                DialogResult = DialogResult.OK;
                Close();
                return;
            }
            lblMessage.Text = message;
        }
    }
}
