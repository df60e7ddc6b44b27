using System.Drawing;
using System.Windows.Forms;
using DSkin.Forms;
using TorveRex.Bizlogic;
using TorveRex.Bizlogic.EntityPro;

namespace TorveRex.Pro.ProForm
{
    /// <summary>
    /// Binding the signed-in user to a company (written for the build: 026's splash shows it after
    /// an automatic login when the region wants the company bound, BasicDB.IsCheckCompanyNameBind;
    /// the first commit holds no copy). The user types the company's name; "确定" binds it to
    /// AdvanceTBGlobalInfo.gUser (BQCompanyName, confirmed), "取消" leaves the user unbound (the
    /// splash then logs the user out).
    /// </summary>
    public class frmBindCompany : DSkinForm
    {
        /// <summary>The context of the program; set before ShowDialog.</summary>
        public TBContext TBContext { get; set; }

        private readonly TextBox txtCompanyName = new TextBox();

        public frmBindCompany()
        {
            Text = "绑定单位";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(420, 130);
            Label lbl = new Label { Text = "单位名称：", Location = new Point(20, 30), AutoSize = true };
            txtCompanyName.Location = new Point(100, 26);
            txtCompanyName.Size = new Size(290, 24);
            Button btnOk = new Button { Text = "确定", Size = new Size(90, 28), Location = new Point(200, 80) };
            Button btnCancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel, Size = new Size(90, 28), Location = new Point(300, 80) };
            btnOk.Click += delegate { BindCompany(); };
            Controls.Add(lbl);
            Controls.Add(txtCompanyName);
            Controls.Add(btnOk);
            Controls.Add(btnCancel);
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }

        private void BindCompany()
        {
            string name = txtCompanyName.Text.Trim();
            if (name.Length == 0)
                return;
            AdvanceTBGlobalInfo.gUser.BQCompanyName = name;
            AdvanceTBGlobalInfo.gUser.BQCompanyConfirm = true;
            DialogResult = DialogResult.OK;
        }
    }
}
