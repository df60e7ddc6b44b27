using System.Drawing;
using DSkin.Controls;
using TorveRex.Bizlogic;
using TorveRex.Bizlogic.EntityPro;
using ZaldaLio.Common;

namespace TorveRex.Pro.Component
{
    /// <summary>
    /// The key panel of theme 2's and theme 9's home window (written for the build: 026's frmHomePro
    /// places it and finds it by its name for the VIP check; the first commit holds no copy). The
    /// user is the CA key's holder: DoLogin reads the key's serial number and unit name, LoadUser
    /// shows them, CanUse lets a VIP user (as the login server says) use a section's module.
    /// </summary>
    public class CtrLockLYT : DSkinUserControl
    {
        private readonly DSkinLabel lblUser;

        public TBContext TBContext { get; set; }

        public CtrLockLYT()
        {
            Name = "CtrLockLYT";
            BackColor = Color.Transparent;
            lblUser = new DSkinLabel { Name = "lblUser", AutoSize = false, Dock = System.Windows.Forms.DockStyle.Fill, BackColor = Color.Transparent };
            Controls.Add(lblUser);
            Size = new Size(200, 40);
        }

        /// <summary>Whether the section's modules are checked for VIP: every section the module names.</summary>
        public bool CheckVipByBiaoDuanNo(string biaoDuanBM)
        {
            return !string.IsNullOrEmpty(biaoDuanBM);
        }

        /// <summary>Takes the plugged key's serial number and unit name as the user's.</summary>
        public void DoLogin()
        {
            TBContext context = TBContext ?? TBContext.Instance;
            AdvanceTBGlobalInfo.gUser.CertDogNum = context.CAContext.GetCertSN();
            AdvanceTBGlobalInfo.gUser.CertDanweiName = context.CAContext.GetCertUnitName();
        }

        /// <summary>Shows the key's holder ("未识别加密锁" without a key).</summary>
        public void LoadUser()
        {
            TBTool_User user = AdvanceTBGlobalInfo.gUser;
            lblUser.Text = string.IsNullOrEmpty(user.CertDogNum) ? "未识别加密锁" : user.CertDanweiName + " (" + user.CertDogNum + ")";
        }

        /// <summary>Whether the key's holder may use the section's module: a VIP user only.</summary>
        public bool CanUse(string biaoDuanBM, string biaoDuanName)
        {
            if (AdvanceTBGlobalInfo.gUser.IsVip)
                return true;
            MsgBox.ShowInformation("标段[" + biaoDuanName + "]需要VIP服务，您还不是VIP用户。");
            return false;
        }
    }
}
