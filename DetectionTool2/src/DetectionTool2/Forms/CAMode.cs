// The checker's choice of check (DetectionTool2.Forms.CAMode), missing from the parts: frmMain
// reads Yes (check with a USB key), No (update check without a key) or Cancel.
using System.Drawing;
using System.Windows.Forms;

namespace DetectionTool2.Forms
{
    public class CAMode : Form
    {
        public CAMode()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ClientSize = new Size(320, 80);
            Button yes = new Button { Text = "CA", DialogResult = DialogResult.Yes, Location = new Point(20, 25), Width = 80 };
            Button no = new Button { Text = "No CA", DialogResult = DialogResult.No, Location = new Point(120, 25), Width = 80 };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(220, 25), Width = 80 };
            Controls.Add(yes);
            Controls.Add(no);
            Controls.Add(cancel);
            AcceptButton = yes;
            CancelButton = cancel;
        }
    }

    /// <summary>The login choice of the checker: the bid-opening site or the login page.</summary>
    public class LoginSwitch : Form
    {
        public LoginSwitch()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ClientSize = new Size(320, 80);
            Button login = new Button { Text = "Login", Location = new Point(20, 25), Width = 130 };
            Button bidOpen = new Button { Text = "BidOpen", Location = new Point(170, 25), Width = 130 };
            login.Click += (sender, e) => Open(MessageObject.DetectionContext.Instance.Login_Url);
            bidOpen.Click += (sender, e) => Open(MessageObject.DetectionContext.Instance.BidOpenUrl);
            Controls.Add(login);
            Controls.Add(bidOpen);
        }

        private void Open(string url)
        {
            DetectionTool2.Bizlogic.Common.StartIE(url);
            DialogResult = DialogResult.OK;
        }
    }

    /// <summary>Which of the key's two certificates.</summary>
    public enum CertType
    {
        Personal,
        Company
    }
}
