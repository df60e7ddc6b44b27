namespace TorveRex.Bizlogic.EntityPro
{
    /// <summary>
    /// The signed-in user of the Pro edition (written for the build: 026 reads it, the first commit
    /// holds no copy). The login server sends the stored fields; the program sets how the user logged
    /// in (CAOrUserLog, LoginType) and IsLogin.
    /// </summary>
    public class TBTool_User
    {
        public string UserGuid { get; set; }
        public string Phone { get; set; }
        /// <summary>The password as the server keeps it; Global\Login.ini keeps it the same way.</summary>
        public string Password { get; set; }
        public string CertDogNum { get; set; }
        public string CertDanweiName { get; set; }
        public string BQCompanyName { get; set; }
        public bool BQCompanyConfirm { get; set; }
        public bool IsVip { get; set; }
        public bool IfAllAreasVIP { get; set; }
        /// <summary>"1": logged in with user name and password (not with a CA key).</summary>
        public string CAOrUserLog { get; set; }
        public string LoginType { get; set; }
        public bool IsLogin { get; set; }
    }
}
