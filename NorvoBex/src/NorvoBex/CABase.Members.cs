using System.Configuration;
using System.IO;
using System.Text;
using NorvoBex.TBFile;

namespace NorvoBex
{
    /// <summary>
    /// Members of CABase that CommonCA and the drivers call or override but that CAbase.cs does not
    /// declare. The virtual ones give a driver that does not override them the plain behaviour below.
    /// </summary>
    public abstract partial class CABase
    {
        /// <summary>Writes the text, UTF-8 without a byte-order mark, at the stream's position.</summary>
        public static void WriteFileStr(FileStream stream, string str)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(str);
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Writes one element of a bid file, "&lt;name&gt;value&lt;/name&gt;", with the characters XML does
        /// not allow taken out of the value, as FileHelper.WriteXMLNode writes its plain elements.
        /// </summary>
        public static void WriteXMLNode(FileStream stream, string nodeName, string value)
        {
            WriteFileStr(stream, "<" + nodeName + ">" + ComFunction.ReplaceXmlSpc(value ?? "") + "</" + nodeName + ">\r\n");
        }

        /// <summary>Writes one element whose value the caller has already 3DES-encrypted (Base64).</summary>
        public static void WriteXMLNode_3DES(FileStream stream, string nodeName, string value)
        {
            WriteFileStr(stream, "<" + nodeName + ">" + value + "</" + nodeName + ">\r\n");
        }

        /// <summary>
        /// The older form of SignFile, with the digest as a number (the EpCreateTBFileHashMode value);
        /// older pieces still call and override it.
        /// </summary>
        public virtual string SignFile(string strFileName, short nDigest)
        {
            return SignFile(strFileName, (AlvorioCAType.EpCreateTBFileHashMode)nDigest);
        }

        /// <summary>
        /// The older three-argument DecryptFile, which a bid-file piece still calls to check the
        /// file it has just made: the four-argument form with nothing to verify.
        /// </summary>
        public bool DecryptFile(string strEncName, string strSourceFile, string strSK)
        {
            return DecryptFile(strEncName, strSourceFile, strSK, "");
        }

        /// <summary>
        /// Whether bid-file creation decrypts each encrypted session key again to check it. Only
        /// drivers whose key can decrypt on the spot (CommonCA) say so.
        /// </summary>
        public virtual bool IsNeedTestDecrypt()
        {
            return false;
        }

        /// <summary>Session-key encryption for drivers with an extended form; plain GetEncryptSK otherwise.</summary>
        public virtual string GetEncryptSKExt(string strData, string strCertPath)
        {
            return GetEncryptSK(strData, strCertPath);
        }

        /// <summary>Session-key decryption for drivers with an extended form; plain GetDecryptSK otherwise.</summary>
        public virtual string GetDecryptSKExt(string strData)
        {
            return GetDecryptSK(strData);
        }

        /// <summary>Machine key over every adapter; the plain machine key where a driver has no other.</summary>
        public virtual string GetCurrentMachineKeyAll()
        {
            return GetCurrentMachineKey();
        }

        /// <summary>Machine key in the form one region's platform asks for (ZJ).</summary>
        public virtual string GetCurrentMachineKeyZJ()
        {
            return GetCurrentMachineKey();
        }

        /// <summary>Machine key in the form one region's platform asks for (GD).</summary>
        public virtual string GetCurrentMachineKeyGD()
        {
            return GetCurrentMachineKey();
        }

        /// <summary>Certificate details as one JSON text, for drivers that offer it; "" otherwise.</summary>
        public virtual string GetCAInit(string strData)
        {
            return "";
        }

        /// <summary>Encrypts a bid key bound to this machine, for drivers that offer it; "" otherwise.</summary>
        public virtual string GetEncryptTBKeyByAES(string OrgData, string pwd = "")
        {
            return "";
        }

        /// <summary>A driver's extra function called with a JSON request; "" where a driver has none.</summary>
        public virtual string EpCAFunction(string strJson)
        {
            return "";
        }

        /// <summary>
        /// A random key from the key device, an SM3 digest and SM4 file encryption on the key, for
        /// drivers whose key offers them; the others answer "" and 0, as CommonCA's renamed copy
        /// (App.DeviceCertificates.CaSignerBase) does.
        /// </summary>
        public virtual string GenRandom_Key(int len = 0)
        {
            return "";
        }

        public virtual string SM3Data(string plaintext)
        {
            return "";
        }

        public virtual int SM4EncryptFile(string plaintext, string outKeyIDandCtnBase64, string fname)
        {
            return 0;
        }

        /// <summary>
        /// The key's own file store (AlvoRioCA.IsUKIn, IsFileExists, DeleteFile, WriteFile): "1" for
        /// yes or done, "0" otherwise. A driver whose key has one overrides these; the others have
        /// none to find or write.
        /// </summary>
        public virtual string IsUKIn()
        {
            return "0";
        }

        public virtual string IsFileExists(string fileName)
        {
            return "0";
        }

        public virtual string DeleteFile(string fileName)
        {
            return "0";
        }

        public virtual string WriteFile(string fileName, string content)
        {
            return "0";
        }

        /// <summary>
        /// The CN of every signing certificate on the key, the unit name of a personal key, and the
        /// seal information for a tag or certificate (iWebNet's "signallcn", "signuppernn",
        /// "getsealinfo"). Drivers whose key holds them override these; the others have none, as
        /// CommonCA's renamed copy (App.DeviceCertificates.CaSignerBase) answers: "".
        /// </summary>
        public virtual string ClientSignCertAllCN()
        {
            return "";
        }

        public virtual string GetUnitNameForPersonKey()
        {
            return "";
        }

        public virtual string GetSealInfo(string sealInfoExt)
        {
            return "";
        }

        /// <summary>
        /// Whether the driver's pages can reach it through the iWebNet URL protocol; the drivers that
        /// can't override it with false. Nothing reads it yet.
        /// </summary>
        public virtual bool URLProtocolSupport
        {
            get { return true; }
        }

        /// <summary>
        /// The placeholder that starts the ids of the page fields a driver's script fills
        /// ("[PID]SN", "[PID]CN", …); the drivers write it out literally and the page's control
        /// puts its own prefix in its place.
        /// </summary>
        protected const string PID = "[PID]";

        /// <summary>
        /// Answers of CheckUserPin. The callers of Ep_CheckUserPin (IPCCheckServer's CheckUserPin
        /// check) read 1 as a correct PIN; that is the value Success takes.
        /// </summary>
        public enum CheckResultEnum
        {
            Success = 1
        }

        /// <summary>
        /// Answers of the PIN check of the iWebOA control. The renamed twin of the driver that names
        /// them (CertificateBridge14.CertificateProvider13) answers 1 on success and 2 when the
        /// control could not be reached.
        /// </summary>
        public enum VerifyPDFResult
        {
            Success = 1,
            Failed = 2
        }

        /// <summary>
        /// CA numbers under a vendor's name. BJCA_HB is the number the factory (AlvoRioCA) creates
        /// CaProvider.DeviceCertProvider for.
        /// </summary>
        public enum CACertClass
        {
            BJCA_HB = 37
        }

        // The class ids and program ids of the BJCA signing agent (enterprise agent, its 64-bit form,
        // the signing, verifying and envelope objects). No part holds their values; they are left
        // empty, so that creating the agent fails as on a machine where it is not installed.
        public const string BJCA_AGENT_ENTERPRISE_PRGID = "";
        public const string BJCA_AGENT_ENTERPRISE_PRGID_X64 = "";
        public const string BJCA_XJTRUSTSIGN_AGENT2 = "";
        public const string BJCA_XJTRUSTSIGN_AGENT_VERIFY = "";
        public const string BJCA_XJTRUSTSIGN_AGENT_ENVELOPE = "";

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

        // Keys of the dictionary T_SignInfo returns (CertificateProviders2.CertificateCaProvider).
        // No part holds their values and no readable T_SignInfo shows them; the plainest choice is
        // used: each key is its own name.
        public const string Return_CertSN = "Return_CertSN";
        public const string Return_Cert64 = "Return_Cert64";
        public const string Return_Cert64_Signature = "Return_Cert64_Signature";

        /// <summary>CA type codes (GALVABEX drivers); the number is GALVABEX's in AlvorioCAType.EpCATypes.</summary>
        public enum CATYPE
        {
            GALVABEX = 138,
        }

        /// <summary>
        /// Results of CAInit, CertInit and CheckUserPin (GALVABEX drivers). The numbers are those their
        /// renamed twins for CA type 138 (App.CertificateBridge.UsbKeyCertProvider,
        /// CertificateSigning.Fallback.FallbackCertificateProvider) return in the same places:
        /// 1 done / PIN right, 0 failed / PIN wrong, 2 the PIN check could not run.
        /// </summary>
        public enum ERRORTYPE
        {
            NOT_CONTINUE = 0,
            OPERATE_CONTINUE = 1,
            CONTINUE = 1,
            EXIT = 2,
        }

        /// <summary>GetCerType's answer for a signing certificate (1, as the twins for CA type 138 return).</summary>
        public enum CERTTYPE
        {
            CERT_SIGN = 1,
        }

        /// <summary>
        /// The value of one part of a subject DN: WhichDN names the part with its "=" ("CN="), and
        /// the text after it up to the next comma is returned; "" when the subject has no such part.
        /// (NMCA's GetCertDN2.)
        /// </summary>
        public string GetSubjectUnit(string subject, string WhichDN)
        {
            foreach (string part in (subject ?? "").Split(','))
            {
                string p = part.Trim();
                if (p.StartsWith(WhichDN, System.StringComparison.OrdinalIgnoreCase))
                    return p.Substring(WhichDN.Length);
            }
            return "";
        }

        // Result and level codes that StandardCa/StandardCaProvider (CA type 251) names; no part holds
        // them. Their numbers are those of its renamed twin CertificateBridge11/CaCertificateProvider3,
        // which returns the same answers as plain numbers.

        /// <summary>CheckPinLevel's answer: Normal (1) as the twin returns it.</summary>
        public enum CheckPinLever
        {
            Normal = 1
        }

        /// <summary>CAInit's answer: 1 when the driver could start, 0 when not.</summary>
        public enum CAInitResult
        {
            Failure = 0,
            Success = 1
        }

        /// <summary>CertInit's answer: 1 when the certificates were found, 0 when not.</summary>
        public enum CertInitResult
        {
            Failure = 0,
            Success = 1
        }

        /// <summary>CheckUserPin's answer when the check itself could not run ("2,出现异常").</summary>
        public enum CheckPinResult
        {
            CheckPinException = 2
        }

        /// <summary>
        /// The signing products a driver names in T_SignInfo (NetOnexCa.NetOnexCaProvider
        /// maps each product's name to the control file it uses); no part holds the class. The
        /// product numbers are not shown by any caller: they are the plainest choice, the order in
        /// which the caller names them.
        /// </summary>
        public static class EpSignSPBase
        {
            public enum SPProductId
            {
                iSignature_PDF_API = 1,
                玉行 = 2,
                天威诚信个人私有桌面 = 3
            }

            /// <summary>The product's name for its number (the number itself when it names no product).</summary>
            public static string GetEPSignSPName(int productId)
            {
                return ((SPProductId)productId).ToString();
            }
        }

        /// <summary>
        /// DataVerifyOnServer's answers (AxiSignatureCaAdapters.AxiSignatureCaProvider). Its renamed
        /// twin CaClient.Adapters.LegacyCaAdapter returns hidden strings 69826 and 11324 there, which
        /// NorvoBex.NORTEDOR.NORTEDORImp shows as "0" (verified) and "1" (failed) beside its own
        /// renamed twin CaProviders3.CertAuthorityProvider.
        /// </summary>
        public static class AlvorioConstant
        {
            public const string signTure = "0";
            public const string signFalse = "1";
        }

        /// <summary>
        /// ZhengShuType's answer for a text CA: the twin returns hidden string 69820, which the
        /// readable twins of CA types 85, 188 and 232 (MIRIDEXImp, XSCAImp, HLJHRBCAImp) show as "2".
        /// </summary>
        public static class CAZhengShuType
        {
            public const string TEXT_CA = "2";
        }

        /// <summary>CA type of CertificateClient2.CertComAdapter: 75, as its renamed twin CaComBridge.CertComAdapter returns.</summary>
        public enum CAPlatform
        {
            UFLib = 75,
        }

        /// <summary>CheckUserPin's answer of CertificateClient2.CertComAdapter: 2, as its renamed twin CaComBridge.CertComAdapter returns.</summary>
        public enum EPSecType
        {
            UKEY_USERPIN_NEED_CHANGE = 2,
        }
    }
}
