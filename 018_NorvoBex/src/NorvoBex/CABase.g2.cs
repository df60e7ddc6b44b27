using System.Configuration;

namespace NorvoBex
{
    /// <summary>
    /// Members of CABase that drivers of group g2 call and that no part declares.
    /// </summary>
    public abstract partial class CABase
    {
        /// <summary>
        /// The certificate-type argument of the JIT sign control's SetCert/GetCertInfo that selects the
        /// signing (client) certificate: "SC", as the readable JIT driver ALMEVIKImp passes it.
        /// </summary>
        protected string CA_ClientCert
        {
            get { return "SC"; }
        }

        /// <summary>
        /// The certificate-type argument of the JIT sign control that selects the encryption
        /// certificate: "EC", as ALMEVIKImp passes it.
        /// </summary>
        protected string CA_EncryptCert
        {
            get { return "EC"; }
        }

        /// <summary>
        /// Answers of CheckPinLevel (0: not locked; 1: locked, as CheckPinLevel's documentation says).
        /// </summary>
        public enum LevelPin
        {
            Level1 = 1
        }

        /// <summary>
        /// Results of CAInit/CertInit/CheckUserPin: 1 for success and 0 for failure, the convention of
        /// every driver's CAInit and CertInit.
        /// </summary>
        public enum OpError
        {
            Failed = 0,
            OK = 1
        }

        // Texts a driver answers with (CertificateAuthorityAdapter2.ComCertificateProvider); the values
        // are those its calls carry in their comments.

        /// <summary>"验证成功": the answer of a verification that passed.</summary>
        public const string zqsz3z = "验证成功";

        /// <summary>"验证失败": the answer of a verification that failed.</summary>
        public const string yzsb4z = "验证失败";

        /// <summary>"CA数字证书": the seal type of a CA certificate (ZhengShuType).</summary>
        public const string csz1z = "CA数字证书";

        /// <summary>T_SignInfo's description of "ap_name".</summary>
        public const string KeyNameSZ1msg = "htmlelement的id或object名称";

        /// <summary>T_SignInfo's description of "ap_html".</summary>
        public const string KeyInfomsg = "印章详细信息";

        /// <summary>T_SignInfo's description of "ap_bk".</summary>
        public const string KeyRemarkmsg = "印章备注";

        // Configured texts drivers splice into the page script they write (CertificateBridge35's
        // EpClientJS: "Configured URLs and the contact email are spliced directly into the generated
        // script text"; CertificateProvider.CaCertificateProvider3's EpClientObj: the folder its control
        // installer is downloaded from). No part shows where they are configured: each is read from the
        // app setting of its own name, empty when the setting is missing (the plainest choice).

        /// <summary>The support address of the CA (mailto link).</summary>
        protected string CA_LOGIN_EMAIL
        {
            get { return ConfigurationManager.AppSettings["CA_LOGIN_EMAIL"] ?? ""; }
        }

        /// <summary>The subject of the support mail.</summary>
        protected string CA_LOGIN_SUBJECT
        {
            get { return ConfigurationManager.AppSettings["CA_LOGIN_SUBJECT"] ?? ""; }
        }

        /// <summary>The page where the key's PIN is changed.</summary>
        protected string CA_UPDATE_URL
        {
            get { return ConfigurationManager.AppSettings["CA_UPDATE_URL"] ?? ""; }
        }

        /// <summary>The CA's help page.</summary>
        protected string CA_MANUAL_URL
        {
            get { return ConfigurationManager.AppSettings["CA_MANUAL_URL"] ?? ""; }
        }

        /// <summary>The CA's download page.</summary>
        protected string CA_DOWNLOAD_URL
        {
            get { return ConfigurationManager.AppSettings["CA_DOWNLOAD_URL"] ?? ""; }
        }

        /// <summary>The folder (URL) the CA's control installers are downloaded from.</summary>
        protected string RemoteCaDir
        {
            get { return ConfigurationManager.AppSettings["RemoteCaDir"] ?? ""; }
        }

        /// <summary>
        /// How the login page checks the key (1: the control's PIN; 2: autoLogin); the app setting
        /// "AuthType", 0 (no check function) when it is missing or not a number.
        /// </summary>
        protected int AuthType
        {
            get
            {
                int value;
                return int.TryParse(ConfigurationManager.AppSettings["AuthType"], out value) ? value : 0;
            }
        }
    }
}
