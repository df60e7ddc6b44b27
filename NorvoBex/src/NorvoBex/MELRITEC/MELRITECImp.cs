/*
 * Adapts a USB-key certificate provider to the CommonCA contract through two back ends. One is a
 * late-bound COM object, signx, driven through InvokeMember; the other is the EpCertToolLib
 * collection, certX, with the certificates SignCer and EncCer picked from it. CAInit must run
 * first: it creates both objects and registers the license and the accepted-issuer requirements
 * through SetCaParam. CertInit then sets IsSHCA to choose the back end and applies key gating from
 * configuration. The getters and the signing, encryption and decryption methods branch on IsSHCA
 * and lazily fill the cached certificates, while verification picks a back end from the
 * certificate issuer. EpClientJS and EpClientObj emit browser script and object tags that repeat
 * the same flow on the client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Configuration;
using System.Xml;
using System.Web;
using System.Web.UI;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using NorvoBex.MELRITEC;
using System.Text.RegularExpressions;
using System.Security.Cryptography.X509Certificates;

namespace NorvoBex.MELRITEC
{
    class MELRITECImp : CommonCA
    {
        /// <summary>
        /// Late-bound COM object created from a CLSID in CAInit and, if still null, in
        /// DataVerifyOnServer; every call on it goes through Type.InvokeMember, so method names and
        /// argument counts are checked only at run time.
        /// </summary>
        object signx;
        /// <summary>
        /// Second verifier COM object, created lazily by DataVerifyOnServer only when the signx
        /// verification does not return "0".
        /// </summary>
        object g_clsCFVerify;
        /// <summary>
        /// Short-lived device object, created inside GetDeviceNum and Repair4D2 and set back to
        /// null in their finally blocks.
        /// </summary>
        HSICCERTXLib.CertX test;
        /// <summary>
        /// Cached certificate text from the COM back end; "" means not read yet or the read failed,
        /// which makes each getter call SignCertInit/EncCertInit again. SetCaParam resets both
        /// caches to "".
        /// </summary>
        string SignInfo = "";
        string EnInfo = "";
        /// <summary>
        /// Expected value compared with SignCer.CertXMCode in CheckCert; it is set only by CertInit
        /// when a non-empty szSignCert is passed.
        /// </summary>
        string ahgmpjname = "";
        /// <summary>
        /// When true, all certificate reads, signing and encryption go through SignCer/EncCer
        /// instead of signx; CertInit clears it and sets it again on each run.
        /// </summary>
        bool IsSHCA = false;
        bool IsGMCA = false;
        /// <summary>
        /// Certificates chosen from certX by InitSignCer/InitEncCer; they stay null when no
        /// matching certificate is loaded or certX could not be created.
        /// </summary>
        EpCertToolLib.CertificateX SignCer = null;
        EpCertToolLib.CertificateX EncCer = null;
        EpCertToolLib.CertificateCollectionX certX = null;

        public override int CAType()
        {
            return 104;
        }
        /// <summary>
        /// 安徽CA信任列表
        /// </summary>
        /// <returns></returns>
        public override string GetIssuer()
        {
            // The configured value overrides the built-in list; both are semicolon-separated
            // issuer DNs that SetCaParam and EpClientJS split on ';' into one requirement entry
            // each.
            string issuer = ConfigurationManager.AppSettings["AlvorioCerDN"];
            if (string.IsNullOrEmpty(issuer))
            {
                issuer = "C=CN, S=安徽, L=合肥市, O=AHCA, OU=AHCA, CN=AHCARSA;C=CN, S=AnHui, L=HeFei, O=AnHui Certification Authority, OU=AHCA, CN=AHCASM2;C=CN, O=China Financial Certification Authority, CN=CFCA TEST OCA1;C=CN, O=CFCA SM2 OCA1;C=CN, O=CFCA OCA1;C=CN, O=CFCA Operation CA2;C=CN, CN=安徽ca测试五;C=CN, O=CFCA TEST CA;C=CN, S=BeiJing, O=SIC, CN=CEGN_OCA;C=CN, O=OSCCA, CN=ROOTCA;C=CN, O=NRCAC, CN=ROOTCA;C=CN, S=安徽省, L=合肥市, O=ahca, OU=ahca, CN=AHCA;C=CN, O=National E-Government Network Administration Center, CN=CEGN RSA Root CA;C=CN, O=NRCAC, CN=Civil Servant ROOT;C=CN, S=beijing, O=SIC, CN=CEGN_RCA;C=CN, S=NRCAC, CN=Civil Servant ROOT;C=CN, S=安徽省, L=合肥市, O=ahca, OU=ahca, CN=AHCARSA;C=CN, S=JILIN, O=CHINAUNICOM, OU=CUCA, CN=CHINAUNICOM SM2 CA;C=CN, O=北京天威诚信电子商务服务有限公司, OU=SM2证书系统, CN=天威诚信数字认证中心CA;C=CN, O=江苏国密数字认证有限公司, CN=GMCA SM2 GM CA";
            }
            return issuer;
        }
        public string GetIssuer_Ep()
        {
            // The single issuer string used as certX's CF_Issuer_Contains filter, both here and in
            // the generated client script.
            string issuer = ConfigurationManager.AppSettings["AHSCerDN_Ep"];
            if (string.IsNullOrEmpty(issuer))
            {
                issuer = "C=CN,CN=2022 SHECA SM2 G2";
            }
            return issuer;
        }
        /// <summary>
        /// Loads certX with the provider module and the GetIssuer_Ep issuer filter, then picks the
        /// signing certificate. With 0 matches SignCer becomes null and the result is false, with 1
        /// match that certificate is taken, and with more the user picks one in
        /// SelectCertificateDialog. If certX is null, the NullReferenceException is caught and
        /// false is returned.
        /// </summary>
        public bool InitSignCer()
        {
            try
            {
                certX.Quiet = 1;
                certX.CryptoInterface = 3;
                certX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
                // This CF_KeyUsage value (32) is the only setting that differs from InitEncCer
                // (16), and it is what separates signing-certificate selection from
                // encryption-certificate selection.
                certX.CF_KeyUsage = 32;
                certX.CF_Issuer_Contains = GetIssuer_Ep();
                int certCount = certX.Load();
                if (certCount == 0)
                {
                    SignCer = null;
                    return false;
                }
                else if (certCount == 1)
                {
                    SignCer = certX.GetAt(0);
                    SignCer.Quiet = 1;
                    return true;
                }
                else
                {
                    SignCer = certX.SelectCertificateDialog();
                    SignCer.Quiet = 1;
                    return true;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// Mirrors InitSignCer for EncCer using CF_KeyUsage 16. GetCertSKID, GetEncryptSK and
        /// GetDecryptSK call it on every use, so Load runs again each time and may show the
        /// selection dialog again when several certificates match.
        /// </summary>
        public bool InitEncCer()
        {
            try
            {
                certX.Quiet = 1;
                certX.CryptoInterface = 3;
                certX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
                certX.CF_KeyUsage = 16;
                certX.CF_Issuer_Contains = GetIssuer_Ep();
                int certCount = certX.Load();
                if (certCount == 0)
                {
                    EncCer = null;
                    return false;
                }
                else if (certCount == 1)
                {
                    EncCer = certX.GetAt(0);
                    EncCer.Quiet = 1;
                    return true;
                }
                else
                {
                    EncCer = certX.SelectCertificateDialog();
                    EncCer.Quiet = 1;
                    return true;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// Returned unchanged by GetProgID; both entries are empty strings.
        /// </summary>
        String[] ProgIDS = { "", "" };

        /// <summary>
        /// A failure to create certX is swallowed, leaving certX null and disabling the certX back
        /// end, but a failure to create signx reaches the outer catch. The result is 1 only when
        /// SetCaParam returns true; any exception is logged and gives 0. The CAType argument is not
        /// read.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                //SHCA初始化

                try
                {
                    certX = new EpCertToolLib.CertificateCollectionX();
                }
                catch (Exception ex)
                {
                }

                Type objClassType = Type.GetTypeFromCLSID(new Guid("42C168BC-7070-4734-8877-DA5C3447E7E2"));
                signx = Activator.CreateInstance(objClassType);

                if (SetCaParam())
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                ShowLog("AHSNCA驱动初始化异常：" + ex.Message + System.Environment.NewLine + "AHSNCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        public override String[] GetProgID()
        {
            return ProgIDS;
        }

        public override void CAClose()
        {
            signx = null;
        }

        /// <summary>
        /// Re-chooses the back end on each call. It first reads the certificate through signx, and
        /// only when that yields "" does it try certX, setting IsSHCA/IsGMCA when a signing
        /// certificate is found. It then reads item 0x0008 of SignInfo for the key checks. SignData
        /// calls this with empty arguments, so each signing repeats the selection and logs the
        /// empty-szSignCert message.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            if (!String.IsNullOrEmpty(szSignCert))
            {
                ahgmpjname = szSignCert;
            }
            else
            {
                ComFunction.ShowLog("szSignCert参数异常，请检查:" + szSignCert);
            }
            IsSHCA = false;
            IsGMCA = false;
            SignCertInit();
            if (SignInfo == "")
            {
                InitSignCer();
                if (SignCer != null)
                {
                    InitEncCer();
                    IsSHCA = true;
                    IsGMCA = true;
                }
            }

            //  检查配置是否不能使用安徽CA文件锁,默认不能,安徽CA文件锁为国密锁，如果使用国密锁的业务需要把此值改为1
            string IsAllowAHJGkey = System.Configuration.ConfigurationManager.AppSettings["IsAllowAHJGkey"];
            // Runs even when the certX path was chosen and SignInfo is still "", so the COM object
            // is asked about an empty certificate in that case.
            string certsn = signx.GetType().InvokeMember("ESSGetCertItemInfo",
                 System.Reflection.BindingFlags.InvokeMethod, null,
                 signx, new object[] { SignInfo, 0x0008 }).ToString();
            // Unless IsAllowAHJGkey is "1", a key reporting "01104" is rejected with 0.
            // Separately, when IsAllowAHHHkey is "1", any value other than "01112" shows a message
            // box and returns 0. Both settings absent means only the first check applies.
            if (String.IsNullOrEmpty(IsAllowAHJGkey) || IsAllowAHJGkey != "1")
            {
                if (certsn == ("01104"))
                {
                    return 0;
                }
            }
            string IsAllowAHHHkey = System.Configuration.ConfigurationManager.AppSettings["IsAllowAHHHkey"];
            if (!String.IsNullOrEmpty(IsAllowAHHHkey) && IsAllowAHHHkey == "1")
            {
                if (certsn != ("01112"))
                {
                    MessageBox.Show("非示例集团工程招投标系统专用锁，请联系安徽CA或者示例科技客服办理示例集团工程招投标系统专用锁!");
                    return 0;
                }
            }

            return 1;
        }

        /// <summary>
        /// Steps run in a fixed order: add the license, send the issuer requirements, then call
        /// GetCAModule. A non-empty string from GetCAModule is the only success signal. Any
        /// exception is logged and returns true, so CAInit still reports 1 in that case.
        /// </summary>
        private bool SetCaParam()
        {
            try
            {
                string licensekey = "AHS_LICENSE_KEY";
                signx.GetType().InvokeMember("AddLicense",
                           System.Reflection.BindingFlags.InvokeMethod, null,
                           signx, new object[] { licensekey }).ToString();
                string[] Issuers = GetIssuer().Split(';');
                // Builds <requirements> with one
                // <requirement><detail>DN</detail><type>2</type></requirement> per issuer. For
                // example, two DNs yield two requirement nodes. The XML is encoded as GB2312 bytes
                // and then Base64 before SetCertRequirement receives it.
                XmlDocument doc = new XmlDocument();
                XmlElement root = doc.CreateElement("requirements");
                doc.AppendChild(root);
                for (int i = 0; i < Issuers.Length; i++)
                {
                    //创建requirement节点
                    XmlElement requirement = doc.CreateElement("requirement");
                    root.AppendChild(requirement);

                    //创建detail节点
                    XmlElement detail = doc.CreateElement("detail");
                    detail.InnerText = Issuers[i];
                    requirement.AppendChild(detail);
                    //创建type节点
                    XmlElement type = doc.CreateElement("type");
                    type.InnerText = "2";
                    requirement.AppendChild(type);
                }
                byte[] bytes = Encoding.GetEncoding("GB2312").GetBytes(doc.InnerXml.ToString());
                string xml = Convert.ToBase64String(bytes, 0, bytes.Length);
                string rv = signx.GetType().InvokeMember("SetCertRequirement",
                           System.Reflection.BindingFlags.InvokeMethod, null,
                           signx, new object[] { xml, 0 }).ToString();


                string CAListPath = "http://203.0.113.10:8080/calist/CaList";
                string Hostname = signx.GetType().InvokeMember("GetCAModule",
                           System.Reflection.BindingFlags.InvokeMethod, null,
                           signx, new object[] { CAListPath }).ToString();
                // Clears both caches so the next getter reads the certificate again under the new
                // requirements.
                SignInfo = "";
                EnInfo = "";
                if (!string.IsNullOrEmpty(Hostname))
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                ShowLog("AHSNCA初始化异常：" + ex.Message + System.Environment.NewLine + "AHSNCA错误堆栈为：" + ex.StackTrace);
                return true;
            }
        }

        /// <summary>
        /// Any COM failure leaves SignInfo as "", which CertInit treats as the cue to try the certX
        /// back end.
        /// </summary>
        public void SignCertInit()
        {
            try
            {
                SignInfo = signx.GetType().InvokeMember("ESSSignCert",
                             System.Reflection.BindingFlags.InvokeMethod, null,
                             signx, null).ToString();
            }
            catch (Exception e)
            {
                SignInfo = "";
            }
        }

        public void EncCertInit()
        {
            try
            {
                EnInfo = signx.GetType().InvokeMember("ESSEncCert",
                             System.Reflection.BindingFlags.InvokeMethod, null,
                             signx, null).ToString();
            }
            catch (Exception e)
            {
                EnInfo = "";
            }
        }

        /// <summary>
        /// Shows the getter pattern also used for the unit name, validity, issuer and certificate
        /// content. On the certX path SignCer is loaded only if it is null; otherwise SignInfo is
        /// filled lazily and one ESSGetCertItemInfo item is read (5 here). Errors are logged and
        /// give "".
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                //证书序列号
                if (IsSHCA)
                {
                    if (SignCer == null)
                    {
                        InitSignCer();
                    }
                    return SignCer.SerialNumber;
                }
                if (SignInfo == "")
                {
                    SignCertInit();
                }
                string certsn = signx.GetType().InvokeMember("ESSGetCertItemInfo",
                     System.Reflection.BindingFlags.InvokeMethod, null,
                     signx, new object[] { SignInfo, 5 }).ToString();
                return certsn;
            }
            catch (Exception e)
            {
                ShowLog("AHSNCA证书获取序列号异常：" + e.Message + System.Environment.NewLine + "AHSNCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// On the COM path it reads item 2 (rv) and item 1 (the text GetCertDN returns). If item 1
        /// contains the checked literal, the result is the third '@'-separated field of rv; fewer
        /// than three fields throws and ends in "".
        /// </summary>
        public override string GetCertUnitName()
        {
            //证书使用者
            try
            {
                if (IsSHCA)
                {
                    if (SignCer == null)
                    {
                        InitSignCer();
                    }
                    return SignCer.FriendlyName;
                }
                if (SignInfo == "")
                {                  
                    SignCertInit();
                }
                string rv = signx.GetType().InvokeMember("ESSGetCertItemInfo",
                                System.Reflection.BindingFlags.InvokeMethod, null,
                                signx, new object[] { SignInfo, 2 }).ToString();
                string dn = signx.GetType().InvokeMember("ESSGetCertItemInfo",
                                System.Reflection.BindingFlags.InvokeMethod, null,
                                signx, new object[] { SignInfo, 1 }).ToString();

                if (dn.ToUpper().Contains("CFCA"))
                    return rv.Split('@')[2];
                // The greedy [\s\S]* runs from the first "CN=" (matched case-insensitively) to the
                // end, then the three-character prefix is dropped and the value is cut at the
                // first comma. For example, "O=X, CN=Foo, OU=Y" gives "CN=Foo, OU=Y", then "Foo,
                // OU=Y", then "Foo".
                string pattern = "CN=[\\s\\S]*";
                Regex r = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled);
                MatchCollection mc = r.Matches(rv);
                if (mc.Count > 0)
                {
                    rv = mc[0].Value.Substring(3, mc[0].Value.Length - 3);
                    if (rv.Contains(","))
                    {
                        rv = rv.Substring(0, rv.IndexOf(','));
                    }
                }
                // Strips a trailing six-digit suffix. For example, "ABC123456" passes validateNum
                // and becomes "ABC", while "ABC12345X" is returned unchanged.
                if (validateNum(rv))
                {
                    return rv.Substring(0, rv.Length - 6);
                }
                return rv;
            }
            catch (Exception e)
            {
                ShowLog("AHSNCA证书获取单位名称异常：" + e.Message + System.Environment.NewLine + "AHSNCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// True only when the string is longer than six characters and its last six are ASCII
        /// '0'–'9' (0x30–0x39). A non-ASCII character encodes to '?' (0x3F) under Encoding.ASCII,
        /// so it fails the test. A length of six or less gives false, so the caller never trims
        /// away the whole string.
        /// </summary>
        private bool validateNum(String cercn)
        {
            if (cercn.Length <= 6)
            {
                return false;
            }
            String substr = cercn.Substring(cercn.Length - 6);
            for (int i = 0; i < substr.Length; i++)
            {
                char ch = substr[i];
                int ascii = (int)Encoding.ASCII.GetBytes(ch.ToString())[0];
                if (ascii < 0x30 || ascii > 0x39)
                {
                    return false;
                }
            }
            return true;
        }

        public override string GetCertValidDate()
        {
            try
            {
                if (IsSHCA)
                {
                    if (SignCer == null)
                    {
                        InitSignCer();
                    }
                    return SignCer.NotAfterSystemTime;
                }
                if (SignInfo == "")
                {                  
                    SignCertInit();
                }
                string cert = signx.GetType().InvokeMember("ESSGetCertItemInfo",
                     System.Reflection.BindingFlags.InvokeMethod, null,
                     signx, new object[] { SignInfo, 4 }).ToString();
                return (cert);
            }
            catch (Exception e)
            {
                ShowLog("AHSNCA证书获取证书有效期异常：" + e.Message + System.Environment.NewLine + "AHSNCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// On the certX path InitEncCer runs on every call rather than only when EncCer is null. On
        /// the COM path it reads item 6 from the encryption-certificate cache EnInfo.
        /// </summary>
        public override string GetCertSKID()
        {
            //使用者密钥标识符
            try
            {
                if (IsSHCA)
                {
                    InitEncCer();
                    return EncCer.CertSubjectKeyID;
                }
                if (EnInfo == "")
                {
                    EncCertInit();
                }
                string rv = signx.GetType().InvokeMember("ESSGetCertItemInfo",
                             System.Reflection.BindingFlags.InvokeMethod, null,
                             signx, new object[] { EnInfo, 6 }).ToString();
                return rv;
            }
            catch (Exception e)
            {
                ShowLog("AHSNCA证书获取加密证书使用者秘钥标识符异常：" + e.Message + System.Environment.NewLine + "AHSNCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                //证书颁发者
                if (IsSHCA)
                {
                    if (SignCer == null)
                    {
                        InitSignCer();
                    }
                    return SignCer.Issuer;
                }
                if (SignInfo == "")
                {                
                    SignCertInit();
                }
                string cert = signx.GetType().InvokeMember("ESSGetCertItemInfo",
                              System.Reflection.BindingFlags.InvokeMethod, null,
                              signx, new object[] { SignInfo, 1 }).ToString();
                return cert;
            }
            catch (Exception e)
            {
                ShowLog("AHSNCA证书获取证书颁发者异常：" + e.Message + System.Environment.NewLine + "AHSNCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            //证书公钥 签名证书
            try
            {
                if (IsSHCA)
                {
                    if (SignCer == null)
                    {
                        InitSignCer();
                    }
                    return SignCer.Content;
                }
                if (SignInfo == "")
                {                 
                    SignCertInit();
                }
                return this.SignInfo;
            }
            catch (Exception e)
            {
                ShowLog("AHSNCA证书获取签名证书公钥异常：" + e.Message + System.Environment.NewLine + "AHSNCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// The CertInit call runs outside the try block and its result is ignored; it only
        /// refreshes IsSHCA and the cached certificate. The certX path returns SignCer.PKCS1String,
        /// and the COM path passes the cached certificate to ESSSignDataEx. Failures are logged
        /// with the original data and return "".
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            CertInit(1, "", "");
            try
            {
                if (IsSHCA)
                {
                    if (SignCer == null)
                    {
                        InitSignCer();
                    }
                    return SignCer.PKCS1String(strData);
                }
                if (SignInfo == "")
                {                   
                    SignCertInit();
                }
                string userdn = SignInfo;
                string SE = signx.GetType().InvokeMember("ESSSignDataEx",
                            System.Reflection.BindingFlags.InvokeMethod, null,
                            signx, new object[] { strData, userdn, 0, 1 }).ToString();
                return SE;
            }
            catch (Exception e)
            {
                ShowLog("AHSNCA签名异常：" + e.Message + System.Environment.NewLine + "AHSNCA错误堆栈为：" + e.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// Returns "1" for a valid signature and "0" otherwise, including when the certificate text
        /// cannot be parsed. The parsed issuer picks the back end: a match on the literal uses
        /// certX (created here if needed) and treats PKCS1Verify "0" as success; any other issuer
        /// goes to signx ESSVerifyDataEx, where "0" also means valid.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                X509Certificate2 gj_zhengshu = new X509Certificate2(Encoding.UTF8.GetBytes(strCer));
                if (gj_zhengshu.Issuer.Contains("SHECA"))
                {
                    if (certX == null)
                    {
                        certX = new EpCertToolLib.CertificateCollectionX();
                    }
                    EpCertToolLib.CertificateX verifyCer = certX.CreateCertificateBase64(strCer);
                    if (verifyCer.PKCS1Verify(StrDs, strOrgData).ToString() == "0")
                    {
                        return "1";
                    }
                    return "0";
                }
                else
                {
                    if (signx.GetType().InvokeMember("ESSVerifyDataEx",
                                      System.Reflection.BindingFlags.InvokeMethod, null,
                                      signx, new object[] { strOrgData, StrDs, strCer, 0 }).ToString() == "0")
                    {
                        return "1";
                    }
                    return "0";
                }
            }
            catch (Exception e)
            {
                ShowLog("AHSNCA验签异常：" + e.Message + System.Environment.NewLine + "AHSNCA错误堆栈为：" + e.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }
        /// <summary>
        /// Uses the opposite encoding from DataVerify: "0" means verified and "1" means rejected,
        /// including on exceptions, which are written to the log rather than shown.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            string backmsg;
            try
            {
                X509Certificate2 gj_zhengshu = new X509Certificate2(Encoding.UTF8.GetBytes(Cer));
                if (gj_zhengshu.Issuer.Contains("SHECA"))
                {
                    if (certX == null)
                    {
                        certX = new EpCertToolLib.CertificateCollectionX();
                    }
                    EpCertToolLib.CertificateX verifyCer = certX.CreateCertificateBase64(Cer);

                    if (verifyCer.PKCS1Verify(Ds, OrgDate).ToString() == "0")
                    {
                        backmsg = "0";
                    }
                    else
                    {
                        backmsg = "1";
                    }
                }
                else
                {
                    // Unlike the client path, it does not rely on CAInit: it creates signx if
                    // needed and registers the license from the AHSLicenseKey setting and the CA
                    // module before each verification. A null setting is passed through as is.
                    if (signx == null)
                    {
                        Type objClassType = Type.GetTypeFromCLSID(new Guid("42C168BC-7070-4734-8877-DA5C3447E7E2"));
                        signx = Activator.CreateInstance(objClassType);
                    }
                    string licensekey = System.Configuration.ConfigurationManager.AppSettings["AHSLicenseKey"];
                    signx.GetType().InvokeMember("AddLicense",
                               System.Reflection.BindingFlags.InvokeMethod, null,
                               signx, new object[] { licensekey });
                    string CAListPath = "http://203.0.113.10:8080/calist/CaList";
                    signx.GetType().InvokeMember("GetCAModule",
                               System.Reflection.BindingFlags.InvokeMethod, null,
                               signx, new object[] { CAListPath });
                    object verifyResult = signx.GetType().InvokeMember("ESSVerifyDataEx",
                                         System.Reflection.BindingFlags.InvokeMethod, null,
                                         signx, new object[] { OrgDate, Ds, Cer, 0 });
                    if (verifyResult != null && verifyResult.ToString() == "0")
                    {
                        return "0";
                    }
                    // Fallback only after ESSVerifyDataEx does not return "0". The second COM
                    // verifier's "1" is mapped to this method's "0", and any other result to "1".
                    if (g_clsCFVerify == null)
                    {
                        System.Type objClassType = System.Type.GetTypeFromCLSID(new System.Guid("1251A5BD-8972-47E8-8BBC-78C70EAF12A6"));
                        g_clsCFVerify = System.Activator.CreateInstance(objClassType);
                    }
                    object rv = g_clsCFVerify.GetType().InvokeMember("DataVerify",
                                System.Reflection.BindingFlags.InvokeMethod, null,
                                g_clsCFVerify,
                                new object[] { OrgDate, Cer, Ds, (short)0, "", (short)0, (short)1 }).ToString();
                    if (rv != null && Convert.ToString(rv) == "1")
                    {
                        return "0";
                    }
                    return "1";
                }
                return backmsg;
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "AHSNCA服务器验签异常：" + e.Message + System.Environment.NewLine + "AHSNCA错误堆栈为：" + e.StackTrace);
                return "1";
            }
        }

        /// <summary>
        /// Parses the certificate text and reports whether the upper-cased issuer name contains
        /// "O=AHCA"; the subject is not examined.
        /// </summary>
        private bool CheckIsAhcaCert(string strZBRCerBase64)
        {
            X509Certificate2 gj_shenqingshu = new X509Certificate2(Encoding.UTF8.GetBytes(strZBRCerBase64));
            // 检查叶子证书的颁发者名称字符串
            if (gj_shenqingshu.IssuerName.Name.ToUpper().Contains("O=AHCA"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// On the certX path it returns the encryption certificate's content, loading EncCer only
        /// if null. On the COM path it returns the EnInfo text, reading it through ESSEncCert when
        /// empty.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                //加密证书
                if (IsSHCA)
                {
                    if (EncCer == null)
                    {
                        InitEncCer();
                    }
                    return EncCer.Content;
                }
                if (EnInfo == "")
                {                 
                    EncCertInit();
                }
                return EnInfo;
            }
            catch (Exception e)
            {
                ShowLog("AHSNCA证书获取加密证书公钥异常：" + e.Message + System.Environment.NewLine + "AHSNCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// An existing file at strCertPath means encrypt to that certificate, after removing the
        /// PEM markers and every CR/LF so that only Base64 remains. A missing file means encrypt to
        /// the certificate on the inserted key. Both branches log which one ran and return "" on
        /// failure.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            if (File.Exists(strCertPath))
            {
                ShowLog("\tAHSNCA使用软证书加密");
                String pubkey1 = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                pubkey1 = pubkey1.Replace("\r", "");

                pubkey1 = pubkey1.Replace("\n", "");
                try
                {
                    X509Certificate2 gj_shenqingshu = new X509Certificate2(Encoding.UTF8.GetBytes(pubkey1));
                    string iss = gj_shenqingshu.Issuer;
                    // The issuer literals decide the engine: certX wraps the Base64 certificate
                    // and calls PublicEncrypt, and other issuers go to signx ESSEnvelopEncData
                    // with the Base64 text. certX must exist for the first branch.
                    if (iss.Contains("SHECA")||iss.Contains("GMCA"))
                    {
                        pubkey1 = pubkey1.Replace("\r", "");

                        pubkey1 = pubkey1.Replace("\n", "");
                        EpCertToolLib.CertificateX fileCer = certX.CreateCertificateBase64(pubkey1);
                        return fileCer.PublicEncrypt(strData);
                    }
                    else
                    {
                        return signx.GetType().InvokeMember("ESSEnvelopEncData",
                      System.Reflection.BindingFlags.InvokeMethod, null,
                      signx, new object[] { strData, pubkey1, 0 }).ToString();

                    }
                }
                catch (Exception e)
                {
                    ShowLog("AHSNCA证书公钥加密异常：" + e.Message + System.Environment.NewLine + "AHSNCA错误堆栈为：" + e.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("\tAHSNCA使用CA锁加密");
                try
                {
                    // The key branch reads ESSEncCert fresh on each call rather than using the
                    // EnInfo cache.
                    if (IsSHCA)
                    {
                        InitEncCer();
                        return EncCer.PublicEncrypt(strData);
                    }
                    string pubkey = signx.GetType().InvokeMember("ESSEncCert",
                                 System.Reflection.BindingFlags.InvokeMethod, null,
                                 signx, null).ToString();
                    return signx.GetType().InvokeMember("ESSEnvelopEncData",
                                 System.Reflection.BindingFlags.InvokeMethod, null,
                                  signx, new object[] { strData, pubkey, 0 }).ToString();
                }
                catch (Exception e)
                {
                    ShowLog("AHSNCA读Key加密异常：" + e.Message + System.Environment.NewLine + "AHSNCA错误堆栈为：" + e.StackTrace);
                    return "";
                }
            }
        }

        /// <summary>
        /// Decryption follows IsSHCA as set by the last CertInit. The certX path reloads EncCer and
        /// uses its private key; the COM path passes the envelope to ESSEnvelopDecData. Failures
        /// give "".
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                if (IsSHCA)
                {
                    InitEncCer();
                    return EncCer.PrivateDecrypt(strData);
                }

                return signx.GetType().InvokeMember("ESSEnvelopDecData",
                                   System.Reflection.BindingFlags.InvokeMethod, null,
                                    signx, new object[] { strData, 0 }).ToString();
            }
            catch (Exception e)
            {
                ShowLog("AHSNCA数据解密异常：" + e.Message + System.Environment.NewLine + "AHSNCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Produces the client-side script. Every license key falls back to a literal when its
        /// setting is empty, the requirement XML is built exactly as in SetCaParam, and configured
        /// values are spliced into single-quoted JS literals. The generated functions call objects
        /// by the element ids that EpClientObj emits, through a $$ helper, and keep
        /// SignInfo/EnInfo/SignCer/EncCer/isSHCA as page globals.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            string licensekey = System.Configuration.ConfigurationManager.AppSettings["AlvorioLicenseKey"];
            if (String.IsNullOrEmpty(licensekey))
            {
                licensekey = "EP_LICENSE_KEY";
            }

            String AHSHCAkey = System.Configuration.ConfigurationManager.AppSettings["AHSHCALicenseKey"];
            if (String.IsNullOrEmpty(AHSHCAkey))
            {
                AHSHCAkey = "AHSHCA_LICENSE_KEY";
            }
            String HNKYkey = System.Configuration.ConfigurationManager.AppSettings["HNKYLicenseKey"];
            if (String.IsNullOrEmpty(HNKYkey))
            {
                HNKYkey = "HNKY_LICENSE_KEY";
            }
            String AHWJSkey = System.Configuration.ConfigurationManager.AppSettings["AHWJSLicenseKey"];
            if (String.IsNullOrEmpty(AHWJSkey))
            {
                AHWJSkey = "AHWJS_LICENSE_KEY";
            }
            String BZWWkey = System.Configuration.ConfigurationManager.AppSettings["BZWWLicenseKey"];
            if (String.IsNullOrEmpty(BZWWkey))
            {
                BZWWkey = "BZWW_LICENSE_KEY";
            }

            String checkuserjg = GetIssuer_Ep();
            // 定义可用的CA中心列表
            string[] CAList = GetIssuer().Split(';');
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("requirements");
            doc.AppendChild(root);
            for (int i = 0; i < CAList.Length; i++)
            {
                //创建requirement节点
                XmlElement requirement = doc.CreateElement("requirement");
                root.AppendChild(requirement);

                //创建detail节点
                XmlElement detail = doc.CreateElement("detail");
                detail.InnerText = CAList[i];
                requirement.AppendChild(detail);
                //创建type节点
                XmlElement type = doc.CreateElement("type");
                type.InnerText = "2";
                requirement.AppendChild(type);
            }
            byte[] bytes = Encoding.GetEncoding("GB2312").GetBytes(doc.InnerXml.ToString());
            string xml = Convert.ToBase64String(bytes, 0, bytes.Length);

            // JS counterpart of validateNum: it checks only the last six characters for '0'–'9'.
            sb.AppendLine("function validateNum(str){");
            sb.AppendLine("for(var i=str.length-6; i<str.length; i++){");
            sb.AppendLine("if(str.charAt(i)<'0' || str.charAt(i)>'9'){");
            sb.AppendLine("return false;");
            sb.AppendLine("}");
            sb.AppendLine("}");
            sb.AppendLine("return true;");

            sb.AppendLine("}");

            sb.AppendLine("var SignInfo = '';var EnInfo = ''; ");

            String IsAllowAHJGkey = System.Configuration.ConfigurationManager.AppSettings["IsAllowAHJGkey"];
            if (String.IsNullOrEmpty(IsAllowAHJGkey))
            {
                IsAllowAHJGkey = "0";
            }
            String IsAllowAHHHkey = System.Configuration.ConfigurationManager.AppSettings["IsAllowAHHHkey"];
            if (String.IsNullOrEmpty(IsAllowAHHHkey))
            {
                IsAllowAHHHkey = "0";
            }
            // Spliced into the generated CheckCert as the expected name; an empty value is only
            // logged.
            string szSignCert = ConfigurationManager.AppSettings["AHGMPjName"];
            if (String.IsNullOrEmpty(szSignCert))
            {
                ComFunction.ShowLog("AHGMPjNam的值为空，请配置！");
            }
            sb.AppendLine("var SignCer=null; var EncCer=null; var isSHCA = ''; var isGMCA = '';");
            // Same selection as the server's InitSignCer/InitEncCer, with one difference: a Load
            // result of 1 takes GetAt(0), and any other count, including 0, opens the selection
            // dialog.
            sb.AppendLine("function InitSignCer(){ try{ $$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; $$('CertificateCollectionX').CF_KeyUsage = '32';$$('CertificateCollectionX').CF_Issuer_Contains = '" + checkuserjg + "';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);} else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}if(SignCer!=null)SignCer.Quiet = 1;}catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
            sb.AppendLine("function InitEncCer(){ try{ $$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; $$('CertificateCollectionX').CF_KeyUsage = '16';$$('CertificateCollectionX').CF_Issuer_Contains = '" + checkuserjg + "';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{ EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}if(EncCer!=null)EncCer.Quiet = 1;}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");

            sb.AppendLine("EpCaObj.prototype.checkAHJGkey = function(){");
            // Returns true to mean reject. When IsAllowAHJGkey is not "1", it rejects if no
            // signing certificate is read or if item 8 equals "01104". checkAHHHkey returns false
            // to mean reject, and only when IsAllowAHHHkey is "1".
            sb.AppendLine("if('" + IsAllowAHJGkey + "'!='1'){ var scertinfo = this.SignCertInit();if(scertinfo==''){return true;} var keysou = $$('CAx').ESSGetCertItemInfo(scertinfo,8);if(keysou=='01104'){return true;}}");
            sb.AppendLine("return false;}");

            sb.AppendLine("EpCaObj.prototype.checkAHHHkey = function(){");
            sb.AppendLine("if('" + IsAllowAHHHkey + "'=='1'){ var scertinfo = this.SignCertInit();if(scertinfo==''){return true;} var keysou = $$('CAx').ESSGetCertItemInfo(scertinfo,8);if(keysou=='01112'){return true;}else{ alert('非示例集团工程招投标系统专用锁，请联系安徽CA或者示例科技客服办理示例集团工程招投标系统专用锁！'); return false; }}");
            sb.AppendLine("return true;}");

            // Repeats CAInit, SetCaParam and CertInit in the browser: it registers the license, CA
            // module and requirements, reads the signing certificate, switches to the certX
            // objects under the condition written here, and finally applies both key checks. A
            // false result means a rejected key.
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () {" +
                "try{ $$('CAx').AddLicense('" + licensekey + "');  $$('CAx').GetCAModule('http://203.0.113.10:8080/calist/CaList'); $$('CAx').SetCertRequirement('" + xml + "',0);SignInfo = ''; EnInfo = '';" +
                "if(SignInfo == '')SignInfo = this.SignCertInit(); " +
                "var dn = $$('CAx').ESSGetCertItemInfo(SignInfo,1); if(!dn && dn.toUpperCase().indexOf('SHECA') == -1 && dn.toUpperCase().indexOf('GMCA') == -1){InitSignCer(); InitEncCer();isSHCA = true; isGMCA = true;}" +
                "if(this.checkAHJGkey()) return false; if(!this.checkAHHHkey()) return false; return true;}catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");

            // Client getters share one shape: branch on isSHCA, fill SignInfo or EnInfo lazily,
            // copy the value into the page field whose id carries the [PID] prefix, and return it.
            // Exceptions become ThrowEx messages.
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {" +
                "try{ var rtn = ''; if(isSHCA){ rtn = SignCer.SerialNumber;} else{ if(SignInfo == '')SignInfo = this.SignCertInit(); rtn = $$('CAx').ESSGetCertItemInfo(SignInfo,5);} $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");

            // Unlike GetCertUnitName, the non-certX branch here takes the value after the first
            // "O=" in the item-1 text up to the next comma or the end. The '@'-split branch runs
            // only when the literal occurs past position 0.
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {" +
                "try{ var rtn1 = '';if(isSHCA){ rtn1 = SignCer.FriendlyName;} else{ if(SignInfo == '')SignInfo = this.SignCertInit();" +
                " var rtn = $$('CAx').ESSGetCertItemInfo(SignInfo,2);var dn = $$('CAx').ESSGetCertItemInfo(SignInfo,1); " +
                "rtn1 = ''; if(dn.toUpperCase().lastIndexOf('CFCA')>0) rtn1 = rtn.split('@')[2];else{var startIndex = dn.indexOf('O=');if (startIndex!== -1) {var endIndex = dn.indexOf(',', startIndex + 2);if (endIndex === -1) {endIndex = dn.length;}rtn1 = dn.slice(startIndex + 2, endIndex);} }}$$('[PID]CN').value=rtn1; return rtn1; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

            sb.AppendLine("EpCaObj.prototype.SignCertInit = function () {" +
                "try{ var rtn = $$('CAx').ESSSignCert(); return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");

            sb.AppendLine("EpCaObj.prototype.EncCertInit = function () {" +
                "try{ var rtn = $$('CAx').ESSEncCert();return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");

            sb.AppendLine("EpCaObj.prototype.SignCert = function () {" +
                "try{ var rtn = '';if(isSHCA){ rtn = SignCer.Content;} else{if(SignInfo == '')SignInfo = this.SignCertInit(); rtn = SignInfo;} $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");

            sb.AppendLine("EpCaObj.prototype.EncCert = function () {" +
                "try{var rtn = ''; if(isSHCA){ rtn = EncCer.Content;} else{if(EnInfo == '')EnInfo = this.EncCertInit(); rtn = EnInfo;} $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");

            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {" +
                "try{ var rtn = $$('DeviceAx').Alvorio_GetDevSN(0); $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { " +
                "try{ var rtn = ''; if(isSHCA){rtn = EncCer.CertSubjectKeyID;} else{if(EnInfo == '')EnInfo = this.EncCertInit(); rtn = $$('CAx').ESSGetCertItemInfo(EnInfo,6);} $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {" +
                "try{ var rtn = ''; if(isSHCA){ rtn = SignCer.NotAfterSystemTime;} else{if(SignInfo == '')SignInfo = this.SignCertInit(); rtn = $$('CAx').ESSGetCertItemInfo(SignInfo,4);} $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

            // Seal-reading snippets spliced into QianZhangInfo: the non-certX path uses JSAx with
            // the main license, and the certX path uses EpAx ReadImgData with one of the four
            // other keys.
            String str4 = "var licensekey = '" + licensekey + "';if(licensekey!='null' && licensekey!='') $$('JSAx').XSAddAboutLicense(licensekey); var rtn = $$('JSAx').ReadSealInfo(); ";

            String Epkey = "var licensekey = '" + AHSHCAkey + "';if(licensekey!='null' && licensekey!='') var rtn = $$('EpAx').ReadImgData(0,licensekey);";

            String HNKYkeys = "var licensekey = '" + HNKYkey + "';if(licensekey!='null' && licensekey!='') var rtn = $$('EpAx').ReadImgData(0,licensekey);";

            String AHWJSkeys = "var licensekey = '" + AHWJSkey + "';if(licensekey!='null' && licensekey!='') var rtn = $$('EpAx').ReadImgData(0,licensekey);";

            String AHBZWWkeys = "var licensekey = '" + BZWWkey + "';if(licensekey!='null' && licensekey!='') var rtn = $$('EpAx').ReadImgData(0,licensekey);";

            // CertXMCode is declared with var inside the isGMCA block, and JS function scoping
            // keeps it visible in the isSHCA block. The key is chosen by which of three literal
            // substrings CertXMCode contains, otherwise the default key is used. The xh argument
            // is not read.
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {" +
                    "try{ if(isGMCA){var CertXMCode = SignCer.CertXMCode; }if(isSHCA){if(CertXMCode.indexOf('淮南矿业')!= -1){" + HNKYkeys + "} else if(CertXMCode.indexOf('安徽文交所')!= -1 ){" + AHWJSkeys + "} else if(CertXMCode.indexOf('亳州魏武')!= -1 ){" + AHBZWWkeys + "} else {" + Epkey + "}}else {" + str4 + "}$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");

            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {" +
                "try{var rtn = ''; $$('[PID]OrgData').value=OrgData; if(isSHCA){ rtn = SignCer.PKCS1String(OrgData);} else{ if(SignInfo == '')SignInfo = this.SignCertInit(); rtn = $$('CAx').ESSSignDataEx(OrgData, SignInfo, 0, 1);}$$('[PID]DS').value=rtn; return rtn; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

            // InitSignCer runs first so that CertificateCollectionX is configured before
            // CreateCertificateBase64. A non-matching issuer tries ESSVerifyDataEx and then
            // DSVerifyOCX, which is the same control as the server's g_clsCFVerify, with final
            // argument 2 instead of 1.
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ if(SingCerInfo==''||SinInfo=='') return false;" +
                    "InitSignCer();var VerCer = $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo); var issuer = VerCer.Issuer; if(issuer.indexOf('SHECA')!= -1 || issuer.indexOf('GMCA')!= -1){ if(VerCer == null) return false; return VerCer.PKCS1Verify(SinInfo, OrgData)== 0; } else {" +
                    "var rtn = $$('CAx').ESSVerifyDataEx(OrgData, SinInfo,SingCerInfo, 0); if(rtn == 0) return true; else return  $$('DSVerifyOCX').DataVerify(OrgData, SingCerInfo, SinInfo, 0, '', 0, 2) == '1'; } }catch(ex){ThrowEx('数据验签出现异常!');}}");

            sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {" +
                "try{ if(isSHCA){ InitEncCer(); return EncCer.PublicEncrypt(OrgData);} else {if(EnInfo == '')EnInfo = this.EncCertInit(); return $$('CAx').ESSEnvelopEncData(OrgData, EnInfo, 0);}} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");

            // The non-certX path re-registers the license and CA module before decrypting and
            // falls back to DeCryptOCX.GetDeCryptSK when ESSEnvelopDecData returns ''.
            sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ if(isSHCA){ if (JiaMiData == '')return '';InitEncCer(); return EncCer.PrivateDecrypt(JiaMiData);} else {" +
                    "$$('CAx').AddLicense('" + licensekey + "'); $$('CAx').GetCAModule('http://203.0.113.10:8080/calist/CaList');" +
                    "var rtn= $$('CAx').ESSEnvelopDecData(JiaMiData, 0); if(rtn=='') { rtn = $$('DeCryptOCX').GetDeCryptSK(JiaMiData);  return rtn;} else return rtn; }}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");

            // Both branches make the same call with mode 28; the server's CheckUserPin tries 36
            // first.
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ if(isSHCA){ return $$('iWebOA').CheckUserPin(28, pwd, '');} else{return $$('iWebOA').CheckUserPin(28, pwd, '');}}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ if(isSHCA){ return SignCer.Issuer;} else{if(SignInfo == '')SignInfo = this.SignCertInit(); return $$('CAx').ESSGetCertItemInfo(SignInfo,1);}}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");

            sb.AppendLine("EpCaObj.prototype.IsXSSign = function () { return $$('XS').USBKeyReady();}");

            sb.AppendLine("EpCaObj.prototype.SignNum = function () { return $$('XS').ReadSealNum();}");
            // JS version of the CN extraction in GetCertUnitName, except that it splits only when
            // the comma is past position 0.
            sb.AppendLine("function formate(orgdate) {");
            sb.AppendLine("var value =orgdate;");
            sb.AppendLine("var bracketEndWithReg = /CN=.*/;");
            sb.AppendLine("if (bracketEndWithReg.test(value)){");
            sb.AppendLine("var matchValue = value.match(bracketEndWithReg)[0];");
            sb.AppendLine("matchValue = matchValue.substr(3,matchValue.length-3);");
            sb.AppendLine("if (matchValue.indexOf(',') > 0){");
            sb.AppendLine("matchValue = matchValue.substr(0, matchValue.indexOf(','))}");
            sb.AppendLine("}return matchValue;");
            sb.AppendLine("}");

            // Unlike the server CheckCert's exact equality, this passes when isGMCA is set and
            // AHGMPjName contains CertXMCode as a substring. It returns a JSON string with code
            // '1' or '0'.
            sb.AppendLine("EpCaObj.prototype.CheckCert = function () { var CertXMCode = SignCer.CertXMCode; var ahgmpjname = '" + szSignCert + "'; if(isGMCA){ if(CertXMCode && ahgmpjname.indexOf(CertXMCode)!= -1) {return JSON.stringify({ code: '1', errormsg: '' }); }} return JSON.stringify({ code: '0', errormsg: '您当前使用的非" + szSignCert + "的锁' }); }");
            return sb;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // Zero-size objects whose ids (CAx, JSAx, DeviceAx, XS, DeCryptOCX, DSVerifyOCX,
            // CertificateCollectionX, EpAx) are the names the EpClientJS script looks up.
            sb.AppendLine("<object classid='CLSID:42C168BC-7070-4734-8877-DA5C3447E7E2' width='0' height='0' id='CAx'></object>");
            sb.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='JSAx' ></object>");
            sb.AppendLine("<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");
            sb.AppendLine("<object classid='clsid:AE05DB01-D2BC-482A-81D4-E10DC6548DB6' height='0' width='0' id='XS' ></object>");
            sb.AppendLine("<object classid='clsid:701E42AC-2274-4703-8CE4-68D74C61315C' height='0' width='0' id='DeCryptOCX'  ></object>");
            sb.AppendLine("<object classid='clsid:1251A5BD-8972-47E8-8BBC-78C70EAF12A6' height='0' width='0' id='DSVerifyOCX'  ></object>");
            sb.AppendLine("<object classid='CLSID:CC2C2666-0F13-4B0D-A24C-CD1BD96163EB' width='0' height='0' id='CertificateCollectionX'></object>");
            sb.AppendLine("<object classid='clsid:F32F809F-EFD4-4AE2-962F-758F775D9FA3' height='0' width='0' id='EpAx' ></object>");
            return sb;
        }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();


            // TrimEnd plus "/" yields exactly one trailing slash: an application path of "/"
            // becomes "/", and "/app" becomes "/app/". HttpContext.Current is null outside a web
            // request.
            string basePath = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + basePath + "UI/jquery.cookie.js\"></script>");
            return sb;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// Compares the selected key's CertXMCode with the name stored by CertInit and returns a
        /// JSON string with code 1 or 0. If SignCer is null, the exception path returns the same
        /// code-0 message.
        /// </summary>
        public override string CheckCert()
        {
            try
            {
                string msg = "";

                string rv = SignCer.CertXMCode;
                if (!string.IsNullOrEmpty(ahgmpjname) && ahgmpjname == rv)
                {
                    msg = "{\"code\": 1 ,\"errormsg\": \"\"}";
                }
                else
                {
                    msg = "{\"code\": 0 ,\"errormsg\": \"您当前使用的非" + ahgmpjname + "的锁\"}";
                }
                return msg;
            }
            catch (Exception ex)
            {
                return "{\"code\": 0 ,\"errormsg\": \"您当前使用的非" + ahgmpjname + "的锁\"}";
            }
        }

        //检查pin码
        public override int CheckUserPin(string strPwd)
        {
            // Hosts the ActiveX PIN control in a hidden Form so it has a container. Mode 36 is
            // tried first: 1 is returned, 0 retries with mode 28 and returns that result, and any
            // other value is passed through. An exception returns 2, and finally closes the form
            // and disposes the control.
            AxIWEBOALib.AxDocEdit iwebOA = null;
            Form form = null;
            try
            {
                iwebOA = new AxIWEBOALib.AxDocEdit();
                form = new Form();

                ((System.ComponentModel.ISupportInitialize)(iwebOA)).BeginInit();
                form.Controls.Add(iwebOA);
                ((System.ComponentModel.ISupportInitialize)(iwebOA)).EndInit();
                int result = iwebOA.CheckUserPin(36, strPwd, "");
                if (result == 1)
                {
                    return 1;
                }
                else if (result == 0)
                {
                    return iwebOA.CheckUserPin(28, strPwd, "");
                }
                else
                {
                    return result;
                }
            }
            catch (Exception ex)
            {
                ShowLog("AHSNCA驱动密码校验失败：" + ex.Message + System.Environment.NewLine + "AHSNCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
            finally
            {
                if (form != null)
                {
                    form.Close();
                }
                if (iwebOA != null)
                {
                    iwebOA.Dispose();
                }
            }
        }

        /// <summary>
        /// An empty device serial gives "", while an exception is logged and rethrown instead of
        /// being converted to a return value.
        /// </summary>
        public override string GetDeviceNum()
        {
            try
            {
                test = new HSICCERTXLib.CertX();
                String deviceNum = test.Alvorio_GetDevSN(0).ToString();
                if (!String.IsNullOrEmpty(deviceNum))
                {
                    return deviceNum;
                }
                return "";
            }
            catch (Exception e)
            {
                ShowLog("AHSNCA驱动获取硬件介质号异常：" + e.Message + System.Environment.NewLine + "AHSNCA错误堆栈为：" + e.StackTrace);
                throw e;
            }
            finally
            {
                test = null;
            }
        }

        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Fixed sample entries of original data, certificate and signature value, each stored as a
        /// Base64 string under its label.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<String, String>()
        {
            { "数据原文", "MQ==" },
            {"数据公钥","MIID/zCCA6OgAwIBAgIIaeMAIwAL564wDAYIKoEcz1UBg3UFADB2MQswCQYDVQQGEwJDTjEOMAwGA1UECAwFQW5IdWkxDjAMBgNVBAcMBUhlRmVpMSYwJAYDVQQKDB1Bbkh1aSBDZXJ0aWZpY2F0aW9uIEF1dGhvcml0eTENMAsGA1UECwwEQUhDQTEQMA4GA1UEAwwHQUhDQVNNMjAeFw0xODAzMjExNjAwMDBaFw0xOTAzMjExNTU5NTlaMG0xCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnlronlvr3nnIExEjAQBgNVBAcMCem7hOWxseW4gjENMAsGA1UECgwEYWhjYTEMMAoGA1UECwwDMjQ5MRkwFwYDVQQDDBB0ZXN0MjAxODAzMjItMDA3MFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEhUjCLdQhnCHHJKoYcAtcskpCOftAwrzUxArGDFN8Xy/e7jDxlmnqN6fCPIKcY+RrynrWRmX+W86bxhA8AGdXWKOCAiAwggIcMAwGA1UdEwQFMAMBAQAwHQYDVR0lBBYwFAYIKwYBBQUHAwIGCCsGAQUFBwMEMAsGA1UdDwQEAwIAwDAfBgNVHSMEGDAWgBRGmbxhYuK6U6kMiNLNXZbAyDC6zzCBygYDVR0fBIHCMIG/MIG8oIG5oIG2hoGObGRhcDovL2xkYXAuYWhlY2EuY246Mzg5L0NOPUFIQ0FTTTIsQ049QUhDQVNNMiwgT1U9Q1JMRGlzdHJpYnV0ZVBvaW50cywgbz1haGNhP2NlcnRpZmljYXRlUmV2b2NhdGlvbkxpc3Q/YmFzZT9vYmplY3RjbGFzcz1jUkxEaXN0cmlidXRpb25Qb2ludIYjaHR0cDovL3d3dy5haGVjYS5jbi9jcmwvQUhDQVNNMi5jcmwwgdIGCCsGAQUFBwEBBIHFMIHCMIGLBggrBgEFBQcwAoZ/bGRhcDovL2xkYXAuYWhlY2EuY246Mzg5L0NOPUFIQ0FTTTIsQ049QUhDQVNNMiwgT1U9Y0FDZXJ0aWZpY2F0ZXMsIG89YWhjYT9jQUNlcnRpZmljYXRlP2Jhc2U/b2JqZWN0Q2xhc3M9Y2VydGlmaWNhdGlvbkF1dGhvcml0eTAyBggrBgEFBQcwAoYmaHR0cDovL3d3dy5haGVjYS5jbi9jYWNlcnQvQUhDQVNNMi5jZXIwHQYDVR0OBBYEFA7vTF0heBg6AyYEzMMmESNSbGcsMAwGCCqBHM9VAYN1BQADSAAwRQIhAOevCSqx47MiaBxrkwMK+0BUwRg81eOICjAv9X2XqRenAiArH5viSYYLt36420Z7D6k+yzyhrjWFMKlKB9rUx0pS4g==" },
            { "数据签名值", "MEQCIFSov5WuanmGeQUNUCvpNll/bDzWe9xHcHY89jMmAHnvAiBlbK7V8i25nSUf+GxOIvEuB+/SPVN0Q7FPfx2T6Ty93Q==" }
        };
        }
        /// <summary>
        /// Type 1 runs SealManagerTool.exe from the startup folder, waits, and returns its exit
        /// code. Type 2 reads the device certificate count, mapping 2 to 0 and returning any other
        /// count unchanged. Any other type returns -1, and an exception returns 1, which a caller
        /// cannot tell apart from a tool exit code of 1.
        /// </summary>
        public override int Repair4D2(int repairType)
        {
            try
            {
                int exitcode = -1;
                int rv = -1;
                switch (repairType)
                {
                    case 1:
                        {
                            {
                                System.Diagnostics.Process process = System.Diagnostics.Process.Start(Application.StartupPath + "\\SealManagerTool.exe", "");
                                process.WaitForExit();
                                exitcode = process.ExitCode;
                            }
                        }
                        break;
                    case 2:
                        {
                            test = new HSICCERTXLib.CertX();
                            rv = test.Alvorio_GetDevCertNum(0);
                            if (rv == 2)
                            {
                                exitcode = 0;
                            }
                            else { exitcode = rv; }
                        }
                        break;
                }
                return exitcode;
            }
            catch (Exception e)
            {
                ShowLog("AHSNCA清理缓存证书文件异常：" + e.Message + System.Environment.NewLine + "AHSNCA错误堆栈为：" + e.StackTrace);
                return 1;
            }
            finally
            {
                test = null;
            }
        }
    }

}
