using System.Windows.Forms;
using DSkin.Controls;
using TorveRex.Bizlogic;
using TorveRex.Bizlogic.EntityPro;
using TorveRex.Bizlogic.Helper;
using ZaldaLio.Common;
using ZaldaLio.Common.Entity;

namespace TorveRex.Pro.Component
{
    /// <summary>
    /// The base of the login panels the home windows and desks place (written for the build: 026's
    /// main windows and desks use it, the first commit holds no copy). It stands in TorveRex.Pro.Component,
    /// where both main windows find it (frmHomeTab names no TorveRex.Pro.Base).
    /// </summary>
    public class HomeLoginBase : DSkinUserControl
    {
        /// <summary>The program's context; set before the panel is shown.</summary>
        public TBContext TBContext { get; set; }

        #region 026's advanced home windows
        // What frmHomePro and frmHomeTab ask of their login panel, written from those calls. The
        // login is the splash's (frmScreen's auto-login): the user's details from the login server
        // (ProLoginHelper), the password compared with the one kept there, then signed in.

        /// <summary>Shows the login state; each panel shows it in its own way.</summary>
        public virtual void InitLogin()
        {
        }

        /// <summary>
        /// Asks for the user's login (LoginForm) until it succeeds or is cancelled; without
        /// <paramref name="canCancel"/> the dialog has no cancel button (the light edition's start).
        /// </summary>
        public virtual void ShowLoginForm(bool canCancel = true)
        {
            using (LoginForm form = new LoginForm(this, canCancel))
            {
                form.ShowDialog(FindForm());
            }
            InitLogin();
        }

        /// <summary>
        /// Signs the user in: false, with the reason in <paramref name="message"/>, when the server
        /// does not know the user or the password is not the user's.
        /// </summary>
        public virtual bool Login(string region, string loginName, string password, ref string message)
        {
            if (!ProLoginHelper.GetUserDetail(region, loginName, "", ref message))
                return false;
            if (AdvanceTBGlobalInfo.gUser.Password != password)
            {
                message = "密码错误";
                return false;
            }
            TBTool_User user = AdvanceTBGlobalInfo.gUser;
            user.CAOrUserLog = "1";
            user.LoginType = "0";
            user.IsLogin = true;
            string reMsg = "";
            string status = "";
            ProLoginHelper.RecordUserLoginTime(region, ref reMsg, ref status);
            return true;
        }

        /// <summary>
        /// Whether the user may use a VIP module: signed in (the login is asked for first) and VIP
        /// as the login server says.
        /// </summary>
        public virtual bool CanUseVip(LoginParams loginParams)
        {
            if (!AdvanceTBGlobalInfo.gUser.IsLogin)
                ShowLoginForm();
            if (!AdvanceTBGlobalInfo.gUser.IsLogin)
                return false;
            if (!AdvanceTBGlobalInfo.gUser.IsVip)
            {
                MsgBox.ShowInformation("您还不是VIP用户，无法使用该功能。");
                return false;
            }
            return true;
        }

        /// <summary>The same check, its message shown over <paramref name="form"/>.</summary>
        public virtual bool CanUseVip(LoginParams loginParams, Form form)
        {
            return CanUseVip(loginParams);
        }

        /// <summary>Offers the VIP service to the user (the order page); a panel that sells it overrides this.</summary>
        public virtual void ShowVipForm(string userGuid, string biaoDuanBH, string areaCode)
        {
        }

        /// <summary>Reads the user's VIP state again from the server (after an order).</summary>
        public virtual void ResetVip()
        {
            TBTool_User user = AdvanceTBGlobalInfo.gUser;
            if (user == null || !user.IsLogin)
                return;
            string message = "";
            if (ProLoginHelper.GetUserDetail(user.UserGuid, user.Phone, user.CertDogNum, ref message))
                AdvanceTBGlobalInfo.gUser.IsLogin = true;
            InitLogin();
        }

        /// <summary>Opens the user's details; a panel that edits them overrides this.</summary>
        public virtual void ShowUserEdit()
        {
        }

        /// <summary>Opens the VIP exchange; a panel that offers it overrides this.</summary>
        public virtual void ShowExchangeVIPForm()
        {
        }

        /// <summary>After the user logged out: the panel shows the logged-out state.</summary>
        public virtual void AfterLogout()
        {
            InitLogin();
        }
        #endregion
    }
}
