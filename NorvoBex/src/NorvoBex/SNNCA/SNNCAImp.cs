/*
 * Adapts a USB-key certificate provider to the CommonCA contract through two back ends. The token
 * path loads signing and encryption certificates through the EpCertToolLib certificate collection,
 * and the fallback path hands each operation to a new CAHepler instance. The certificate getters,
 * signing, encryption and decryption branch on IsEpHTCA. CertInit, GetDeviceNum and CheckUserPin
 * set that flag to true when the collection yields a signing certificate, and InitSignCer clears
 * it when a load finds none. The certificate loaders need certX to exist first, so CAInit or a
 * method that builds its own collection must run before them. Most methods catch exceptions and
 * return an empty string or a method-specific failure code, and EpClientJS emits the same two-path
 * logic as browser script.
 */
using Alvorio.CaDotNetHbCaJS;
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography.X509Certificates;

namespace NorvoBex.SNNCA
{
    /// <summary>
    /// Instances keep the loaded certificates, the collection and the path flag between calls, so
    /// one instance serves a whole sequence of CA calls.
    /// </summary>
    internal class SNNCAImp : CommonCA
    {
        #region Fields

        /// <summary>
        /// Holds the last PIN typed into frmPassWord on the helper path; it is overwritten on each
        /// prompt and read only right after being set.
        /// </summary>
        private string pin = "";
        /// <summary>
        /// A single empty entry, returned by GetProgID.
        /// </summary>
        private string[] ProgIDS = new string[] { "" };
        /// <summary>
        /// Signing certificate chosen by InitSignCer; null until a load succeeds and again after
        /// CAClose, and the token-path getters reload it when they find it null.
        /// </summary>
        private EpCertToolLib.CertificateX SignCer = null;
        /// <summary>
        /// Encryption certificate chosen by InitEncCer; the token paths of GetEncryptSK and
        /// GetDecryptSK reload it on every call instead of reusing it.
        /// </summary>
        private EpCertToolLib.CertificateX EncCer = null;
        /// <summary>
        /// Collection shared by both loaders; each loader sets every filter property itself, so
        /// settings left by the other loader never carry over. Created by CAInit, GetDeviceNum and
        /// CheckUserPin, and lazily by the two verify methods.
        /// </summary>
        private EpCertToolLib.CertificateCollectionX certX = null;
        /// <summary>
        /// True selects the token path, false the CAHepler path; starts as false.
        /// </summary>
        private bool IsEpHTCA = false;

        #endregion

        #region CA接口定义 实现类

        /// <summary>
        /// CA数字证书类型
        /// </summary>
        /// <returns>int 0-未定义或无锁；1-易桥数字证书；2-网证通数字证书；3-天威诚信数字证书；4-吉大正元数字证书；5-北京数字证书；6-CFCA数字证书；140-陕西CA</returns>
        public override int CAType()
        {
            // Fixed type code reported to callers of the CommonCA contract.
            return 139;
        }

        /// <summary>
        /// 网件部署获取ProgID。
        /// </summary>
        /// <returns>返回ActiveX控件的ProgID。</returns>
        public override string[] GetProgID()
        {
            // Returns the field's array itself, so a caller that writes into it changes what later
            // calls return.
            return ProgIDS;
        }

        #endregion

        #region 辅助方法

        /// <summary>
        /// 适用于天威的签名证书初始化方法
        /// </summary>
        /// <returns></returns>
        public bool InitSignCer()
        {
            // Needs certX to exist already; if it is null the first property set throws, the catch
            // returns false, and SignCer keeps its earlier value.
            try
            {
                certX.Quiet = 1;// 测试环境设置Quiet属性为0
                certX.CryptoInterface = 3;
                // The same module name and issuer list appear in InitEncCer and in the browser
                // script built by EpClientJS.
                certX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
                // The key-usage value (32 here, 16 in InitEncCer) is the only filter that differs
                // between the two loaders.
                certX.CF_KeyUsage = 32;
                // Pipe-separated issuer list handed as is to the collection's issuer filter.
                certX.CF_Issuer_Contains = "C=CN,S=Guangdong,L=Shenzhen,O=ShenZhen Certificate Authority,OU=szca,CN=SZCA SM2 CA|C=CN,S=Ningxia,L=Yinchuan,O=CWCA,CN=NXCA|C=CN,O=BJCA,OU=BJCA,CN=Beijing SM2 CA|C=CN,O=北京天威诚信电子商务服务有限公司,OU=SM2证书系统,CN=天威诚信数字认证中心CA";
                // Load returns how many certificates passed the filters, and that count picks one
                // of three branches: none, exactly one, or several.
                int numcerts = certX.Load();
                // No match also clears IsEpHTCA, so later getters fall to the CAHepler path.
                if (numcerts == 0)
                { SignCer = null; IsEpHTCA = false; return false; }
                else if (numcerts == 1)
                {
                    // With exactly one match the certificate is taken without asking the user.
                    SignCer= certX.GetAt(0);
                    SignCer.Quiet = 1;
                    return true;
                }
                else
                {
                    // With two or more matches the user picks one in a dialog; if that yields
                    // null, setting Quiet throws and the method returns false with SignCer null.
                    SignCer = certX.SelectCertificateDialog();
                    SignCer.Quiet = 1;
                    return true;
                }
            }
            catch (Exception)
            {
                // Every error ends here; CertInit, GetDeviceNum and CheckUserPin ignore this
                // result and test SignCer instead.
                return false;
            }
        }

        /// <summary>
        /// Mirrors InitSignCer for the encryption certificate, with the other key-usage filter and
        /// without touching IsEpHTCA.
        /// </summary>
        public bool InitEncCer()
        {
            try
            {
                certX.Quiet = 1;// 测试环境设置Quiet属性为0
                certX.CryptoInterface = 3;
                certX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
                certX.CF_KeyUsage = 16;
                certX.CF_Issuer_Contains = "C=CN,S=Guangdong,L=Shenzhen,O=ShenZhen Certificate Authority,OU=szca,CN=SZCA SM2 CA|C=CN,S=Ningxia,L=Yinchuan,O=CWCA,CN=NXCA|C=CN,O=BJCA,OU=BJCA,CN=Beijing SM2 CA|C=CN,O=北京天威诚信电子商务服务有限公司,OU=SM2证书系统,CN=天威诚信数字认证中心CA";
                int numcerts = certX.Load();
                // Unlike InitSignCer, an empty load leaves IsEpHTCA unchanged.
                if (numcerts == 0)
                { EncCer = null; return false; }
                else if (numcerts == 1)
                {
                    EncCer= certX.GetAt(0);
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
            catch (Exception)
            {
                return false;
            }
        }

        #endregion

        #region CA接口实现---实现类

        /// <summary>
        /// 数字证书初始化，该方法中要求脚本参数与公文格式参数匹配要求
        /// </summary>
        /// <param name="CAType">int 1-易桥数字证书；2-网证通数字证书；3-天威诚信数字证书；4-吉大正元数字证书；5-北京数字证书；6-CFCA数字证书；140-陕西CA</param>
        /// <returns>bool true-成功；false-失败</returns>
        public override int CAInit(int CAType)
        {
            // Only creates the COM certificate collection; nothing is read from the key until
            // CertInit or another loader runs. Returns 1 on success and 0 when creation throws.
            try
            {
                certX = new EpCertToolLib.CertificateCollectionXClass();
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("SNNCA驱动初始化异常：" + ex.Message + Environment.NewLine + "SNNCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 关闭CA驱动，释放资源
        /// </summary>
        public override void CAClose()
        {
            // IsEpHTCA is not reset, so after CAClose a token-path getter calls InitSignCer with a
            // null collection, that load fails, and the getter's own catch returns an empty
            // string.
            certX = null;
            SignCer = null;
            EncCer = null;
        }

        /// <summary>
        /// 证书初始化
        /// </summary>
        /// <param name="CertType">int 1个人、2单位;本地证书才有此类型达梦程序2016备用</param>
        /// <param name="SignCert">[out]SignCert 数字签名证书Base64编码字符串</param>
        /// <param name="EncCert">[out]EncCert 加密证书Base64编码字符串</param>
        /// <returns>bool true-成功；false-失败</returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            // Returns 1 when the token path is chosen, 2 when the CAHepler key name contains "FT",
            // 1 for any other helper key name, and 0 for a null key name or an exception.
            try
            {
                // The boolean result is ignored and SignCer decides. If the load throws, a SignCer
                // left over from an earlier successful call stays set and still counts.
                InitSignCer();
                if (SignCer != null)
                {
                    // The encryption load result is not checked; a missing encryption certificate
                    // only shows up later, when EncCer is used.
                    InitEncCer();
                    IsEpHTCA = true;
                    return 1;
                }
                else
                {
                    // Fallback: the helper's key name chooses between return codes 2 and 1, and
                    // both leave IsEpHTCA false.
                    CAHepler cah = new CAHepler();
                    string strSNNCA = cah.GetKeyName();
                    if (strSNNCA == null)
                    {
                        return 0;
                    }
                    else if (strSNNCA.Contains("FT"))
                    {
                        IsEpHTCA = false;
                        return 2;
                    }
                    else
                    {
                        IsEpHTCA = false;
                        return 1;
                    }
                }
            }
            catch (Exception ex)
            {
                ShowLog("SNNCA证书初始化异常：" + ex.Message + Environment.NewLine + "SNNCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        

        /// <summary>
        /// 获取设备证书序列号
        /// </summary>
        /// <returns>返回序列号</returns>
        public override string GetCertSN()
        {
            // On the token path an absent SignCer is reloaded; if the reload finds nothing,
            // reading SerialNumber throws and the catch returns an empty string. The helper path
            // returns GetDevNum, the same source GetDeviceNum uses on that path.
            try
            {
                if (IsEpHTCA)
                {
                    if (SignCer == null) { InitSignCer(); }
                    return SignCer.SerialNumber;

                }
                else
                {
                    CAHepler cah = new CAHepler();
                    return cah.GetDevNum();

                }
            }
            catch (Exception ex)
            {
                ShowLog("SNNCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "SNNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取签名证书名称.
        /// </summary>
        /// <returns>获取签名证书的证书名称，主要用于印章名称.</returns>
        public override string GetCertUnitName()
        {
            try
            {
                // The helper path removes a fixed literal from the name; a null name throws on
                // Replace, which yields an empty string.
                if (IsEpHTCA)
                {
                    if (SignCer == null) { InitSignCer(); }
                    return SignCer.FriendlyName;

                }
                else
                {
                    CAHepler cah = new CAHepler();
                    string cardName = cah.GetUserCertName();
                    return cardName.Replace("（示例平台）", "");
                }
            }
            catch (Exception ex)
            {
                ShowLog("SNNCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "SNNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取签名有效期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                // The two paths return expiry text from different components, and neither string
                // is reformatted.
                if (IsEpHTCA)
                {
                    if (SignCer == null) { InitSignCer(); }
                    return SignCer.NotAfterSystemTime;
                }
                else
                {
                    CAHepler cah = new CAHepler();
                    return cah.GetNotAfterTime();
                }
            }
            catch (Exception ex)
            {
                ShowLog("SNNCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "SNNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取签名证书DN信息
        /// </summary>
        /// <param name="WhichDN">DN的类型    C       C=CN（国家） S=ShanDong（省份） L==（地区） O（组织） OU（单位） T=Directory Manager（职务） CN (用户名，证书颁发者)</param>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // Both paths return the issuer of the signing certificate.
                if (IsEpHTCA)
                {
                    if (SignCer == null) { InitSignCer(); }
                    return SignCer.Issuer;

                }
                else
                {
                    CAHepler cah = new CAHepler();
                    return cah.GetIssuer();

                }
            }
            catch (Exception ex)
            {
                ShowLog("SNNCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "SNNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取硬件唯一标识符
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            // Rebuilds the collection on each call, dropping the previous one, and probes the key
            // again. It therefore works without CAInit and also redoes the path selection.
            try
            {
                certX = new EpCertToolLib.CertificateCollectionXClass();
                InitSignCer();
                // When no signing certificate is found, InitSignCer has already set IsEpHTCA to
                // false; a null helper result becomes an empty string.
                if (SignCer == null)
                {
                    CAHepler cah = new CAHepler();
                    string devNum = cah.GetDevNum();
                    if (devNum == null)
                    {
                        return "";
                    }
                    else
                    {
                        return devNum;
                    }
                }
                else
                {
                    // Finding a certificate switches later calls to the token path even if
                    // CertInit never ran.
                    IsEpHTCA = true;
                    try
                    {
                        // The device serial comes from a separate COM class,
                        // HSICCERTXLib.CertXClass; its failures are logged through WriteLog rather
                        // than ShowLog and return an empty string.
                        return new HSICCERTXLib.CertXClass().Alvorio_GetDevSN(0).ToString();

                    }
                    catch (Exception exp)
                    {
                        WriteLog(LogLevel.Error, "SNNCA驱动获取硬件介质号异常：" + exp.Message + Environment.NewLine + "SNNCA错误堆栈为：" + exp.StackTrace);
                        return "";
                    }

                }
            }
            catch (Exception ex)
            {
                ShowLog("SNNCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "SNNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }

        /// <summary>
        ///  获取签名证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                // Returns the certificate content on the token path and the helper's SignCert
                // result otherwise.
                if (IsEpHTCA)
                {
                    if (SignCer == null) { InitSignCer(); }
                    return SignCer.Content;

                }
                else
                {
                    CAHepler cah = new CAHepler();
                    return cah.SignCert();
                }
            }
            catch (Exception ex)
            {
                ShowLog("SNNCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "SNNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 签名
        /// </summary>
        /// <param name="strData">要签名的字符串</param>
        /// <param name="nDigest">摘要算法 1-md5 2-sha1 3-sm3</param>
        /// <returns>返回签名值</returns>
        public override string SignData(string strData, short nDigest)
        {
            // Receives the number of PIN attempts left from CheckPin4cert; it is shown only when
            // the PIN is rejected.
            int pintryCount = 0;
            string strMsg = string.Empty;
            try
            {
                if (IsEpHTCA)
                {
                    // The token path signs strData with PKCS1String; this code asks for no PIN on
                    // that path.
                    if (SignCer == null) { InitSignCer(); }
                    return SignCer.PKCS1String(strData);

                }
                else
                {
                    CAHepler cah = new CAHepler();
                    // The password form appears only when the helper reports no active login, so
                    // while isLogin stays true later calls sign without a prompt.
                    if (!cah.isLogin())
                    {
                        frmPassWord frm = new frmPassWord();
                        frm.ShowDialog();
                        pin = frm.passText;
                        // An entry equal to "undefined" or empty ends the call with an empty
                        // string and no helper check.
                        if (pin == "undefined" || pin == "")
                        {
                            return "";
                        }
                        else
                        {
                            // A CheckPin4cert result of 0 means the PIN was rejected; any other
                            // value lets signing go on.
                            int returnInt = cah.CheckPin4cert(pin, ref pintryCount, "sign");
                            if (returnInt == 0)
                            {
                                System.Windows.Forms.MessageBox.Show("密码错误！剩余尝试次数:" + pintryCount.ToString());
                                return "";
                            }
                        }
                    }
                    // Success is recognised only when strMsg equals the helper's exact success
                    // text; any other message discards signString and returns empty.
                    string signString = cah.SignStr(strData, ref strMsg);
                    if (strMsg == "成功")
                    {
                        return signString;
                    }
                    else
                    {
                        return "";
                    }
                }
            }
            catch (Exception ex)
            {
                ShowLog("SNNCA签名异常：" + ex.Message + Environment.NewLine + "SNNCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// 验证签名
        /// </summary>
        /// <param name="strOrgData">验证的数据</param>
        /// <param name="strCer">证书</param>
        /// <param name="StrDs">签名</param>
        /// <param name="nDigest">摘要算法</param>
        /// <param name="strAddress">服务器IP</param>
        /// <param name="intPort">服务器端口</param>
        /// <param name="intSerVerify">是否使用服务器验证签名：1-是；0-否</param>
        /// <returns>返回字符串1-成功；0-失败</returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            // Returns "1" for a valid signature and "0" otherwise, the opposite of
            // DataVerifyOnServer's convention.
            try
            {
                // Parses strCer only to read its issuer; a certificate that cannot be parsed
                // throws, and the catch returns "0".
                X509Certificate2 cerNative = new X509Certificate2(Encoding.UTF8.GetBytes(strCer));
                // An issuer containing the literal goes to the CAHepler verifier; every other
                // issuer goes to the collection.
                if (!cerNative.Issuer.Contains("ShaanxiCA"))
                {
                    // Creates the collection lazily, so verification works without CAInit or a
                    // key.
                    if (certX == null)
                    {
                        certX = new EpCertToolLib.CertificateCollectionXClass();
                    }
                    EpCertToolLib.CertificateX verifyCer = certX.CreateCertificateBase64(strCer);
                    // A PKCS1Verify result of 0 counts as valid; the result is compared through
                    // its string form, so any other value counts as failure.
                    if (((object)verifyCer.PKCS1Verify(StrDs, strOrgData)).ToString() == "0")
                    {
                        return "1";
                    }
                    else
                    {
                        return "0";
                    }
                }
                else
                {
                    CAHepler cah = new CAHepler();
                    // VerifyB64 receives the certificate and the signature value.
                    if (cah.VerifyB64(strCer, StrDs))
                    {
                        return "1";
                    }
                    else
                    {
                        return "0";
                    }
                }


            }
            catch (Exception ex)
            {
                ShowLog("SNNCA验签异常：" + ex.Message + Environment.NewLine + "SNNCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// 验证签名
        /// </summary>
        /// <param name="OrgDate">验证的数据</param>
        /// <param name="Cer">证书</param>
        /// <param name="Ds">签名</param>
        /// <returns>0-成功；1-失败</returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // Returns "0" for a valid signature and "1" otherwise, including on any exception;
            // this is the reverse of DataVerify.
            try
            {
                X509Certificate2 cerNative = new X509Certificate2(Encoding.UTF8.GetBytes(Cer));
                if (!cerNative.Issuer.Contains("ShaanxiCA"))
                {
                    if (certX == null)
                    {
                        certX = new EpCertToolLib.CertificateCollectionXClass();
                    }
                    EpCertToolLib.CertificateX verifyCer = certX.CreateCertificateBase64(Cer);
                    // Same local PKCS1 check as DataVerify, with the two return strings swapped.
                    if (((object)verifyCer.PKCS1Verify(Ds, OrgDate)).ToString() == "0")
                    {
                        return "0";
                    }
                    else
                    {
                        return "1";
                    }
                }
                else
                {
                   
                    // For the matched issuer the signature goes to the
                    // CertificateAuthorityServices proxy, with its Timeout set to 5000.
                    NorvoBex.SNNCAService.CertificateAuthorityServices cas = new NorvoBex.SNNCAService.CertificateAuthorityServices();
                    cas.Timeout = 5000;
                    // A non-empty SNNCAVerifyURL app setting overrides the proxy's endpoint;
                    // otherwise the proxy keeps its own default Url.
                    string url = System.Configuration.ConfigurationManager.AppSettings["SNNCAVerifyURL"];
                    if (!String.IsNullOrEmpty(url))
                    {
                        cas.Url = url;
                    }
                    bool checkResult, isCA;
                    // Only Ds is sent to the service, and checkResult alone decides the returned
                    // code.
                    cas.checkSNCAPKCS7Certificate(Ds, out checkResult, out isCA);
                    if (checkResult)
                    {
                        return "0";
                    }
                    else
                    {
                        return "1";
                    }

                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SNNCA服务器验签异常：" + ex.Message + Environment.NewLine + "SNNCA错误堆栈为：" + ex.StackTrace + "验签原文：" + OrgDate);
                return "1";
            }
        }

        /// <summary>
        /// 获取加密证书（公钥）
        /// </summary>
        /// <returns>加密证书的B64编码</returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // On the token path EncCer is reloaded only when null; an empty load makes reading
                // Content throw, and the catch returns an empty string.
                if (IsEpHTCA)
                {
                    if (EncCer == null) { InitEncCer(); }
                    return EncCer.Content;
                }
                else
                {
                    CAHepler cah = new CAHepler();
                    return cah.EnCert();
                }
            }
            catch (Exception ex)
            {
                ShowLog("SNNCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "SNNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 使用Base64编码的证书的公钥加密并Base64编码返回
        /// </summary>
        /// <param name="strData">字符型,需要加密的数据(原文数据)</param>
        /// <param name="strCertPath">Base64编码的证书对</param>
        /// <returns>加密Base64字符串</returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // strCertPath is first treated as a file path: an existing file supplies the
            // certificate, otherwise the key's own encryption certificate is used.
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tSNNCA使用软证书加密");
                // Strips the PEM header and footer to leave Base64 text. This read runs outside
                // the try, so a read failure reaches the caller.
                string strCertB64 = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                try
                {
                    if (IsEpHTCA)
                    {
                        // Only the token branch removes CR and LF, handing CreateCertificateBase64
                        // one continuous Base64 string; the helper branch passes the text with its
                        // line breaks.
                        strCertB64 = strCertB64.Replace("\r", "");
                        strCertB64 = strCertB64.Replace("\n", "");
                        // Uses certX without creating it, so the collection must already exist;
                        // otherwise the exception is caught and an empty string returned.
                        EpCertToolLib.CertificateX fileCer = certX.CreateCertificateBase64(strCertB64);
                        return fileCer.PublicEncrypt(strData);
                       
                    }
                    else
                    {
                        CAHepler cah = new CAHepler();
                        string strMsg = string.Empty;
                        return cah.EncryptPkcsData(strCertB64, strData, ref strMsg);
                    }
                }
                catch (Exception ex)
                {
                    ShowLog("SNNCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "SNNCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("\tSNNCA使用CA锁加密");
                try
                {
                    if (IsEpHTCA)
                    {
                        // Reloads the encryption certificate on every call, which opens the
                        // selection dialog again when several certificates match.
                        InitEncCer();
                        return EncCer.PublicEncrypt(strData);
                    }
                    else
                    {
                        // Only the helper path rejects empty input; the token path encrypts
                        // whatever it receives.
                        if (strData != "")
                        {
                            CAHepler cah = new CAHepler();
                            string strMsg = string.Empty;
                            // Fetches the key's encryption certificate, then resets strMsg before
                            // the encryption call fills it.
                            string strCertB64 = cah.GetEncPubkeyCert(ref strMsg);
                            strMsg = string.Empty;
                            return cah.EncryptPkcsData(strCertB64, strData, ref strMsg);
                        }
                        else
                        {
                            ShowLog("请输入需要加密的数据！");
                            return "";
                        }
                    }

                }
                catch (Exception ex)
                {
                    ShowLog("SNNCA读Key加密异常：" + ex.Message + Environment.NewLine + "SNNCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
        }
        /// <summary>
        /// 使用Base64编码的证书私钥解密并Base64编码返回
        /// </summary>
        /// <param name="strData">字符型,需要解密的数据(密文数据)</param>
        /// <returns>解密Base64字符串</returns>
        public override string GetDecryptSK(string strData)
        {
            string strMsg = string.Empty;
            int pintryCount = 0;
            try
            {
                // The token path reloads EncCer on every call and decrypts with the key's private
                // key.
                if (IsEpHTCA)
                {
                    InitEncCer();
                    return EncCer.PrivateDecrypt(strData);

                }
                else
                {
                    CAHepler cah = new CAHepler();
                    // Same PIN gate as SignData, but the PIN is checked against the "enc"
                    // certificate.
                    if (!cah.isLogin())
                    {
                        frmPassWord frm = new frmPassWord();
                        frm.ShowDialog();
                        pin = frm.passText;
                        if (pin == "undefined" || pin == "")
                        {
                            return "";
                        }
                        else
                        {
                            int returnInt = cah.CheckPin4cert(pin, ref pintryCount, "enc");
                            if (returnInt == 0)
                            {
                                System.Windows.Forms.MessageBox.Show("密码错误！剩余尝试次数:" + pintryCount.ToString());
                                return "";
                            }
                           
                        }
                    }
                    // strMsg is not examined here, so the helper's return value is passed back as
                    // it is.
                    return cah.DecryptPkcsData(strData, ref strMsg);
                }


            }
            catch (Exception ex)
            {
                ShowLog("SNNCA数据解密异常：" + ex.Message + Environment.NewLine + "SNNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 网页客户端初始化脚本
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // Builds one block of browser JavaScript that repeats this class's two-path logic. The
            // EpCaObj prototype methods use the CertificateCollectionX object when isEpCA is set
            // and the HebcaP11X certificate manager otherwise. The script refers to $$, EpCaObj
            // and ThrowEx, which it does not define, and to the object ids emitted by EpClientObj.
            StringBuilder strBui = new StringBuilder();
            string strURL = "";
            // Outside an HTTP request strURL stays empty and is embedded that way in Login's
            // dialog call.
            if (System.Web.HttpContext.Current!= null)
            {
                // Points at the application's pages/pwd.htm with the title and prompt text in the
                // query; the current millisecond fills the id parameter.
                strURL = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id=" + System.DateTime.Now.Millisecond.ToString() + "&Title=输入口令&Info=请输入设备的用户口令:";
            }
            // Same issuer list as the server loaders. It is pasted into single-quoted JavaScript
            // literals, so it must not contain an apostrophe.
            string filterString = @"C=CN,S=Guangdong,L=Shenzhen,O=ShenZhen Certificate Authority,OU=szca,CN=SZCA SM2 CA|C=CN,S=Ningxia,L=Yinchuan,O=CWCA,CN=NXCA|C=CN,O=BJCA,OU=BJCA,CN=Beijing SM2 CA|C=CN,O=北京天威诚信电子商务服务有限公司,OU=SM2证书系统,CN=天威诚信数字认证中心CA";
            string strLicenses = System.Configuration.ConfigurationManager.AppSettings["SNNCALicenseKey"];
            bool NoUse = !string.IsNullOrEmpty((strLicenses));
            // Script globals: hbcaobj is the certificate manager, c the currently selected helper
            // certificate, and temppin the PIN last used by CheckPin or Login. strLicence is
            // applied to hbcaobj.Licence in readyCert, OpCallback and GetKeyName.
            strBui.AppendLine("var hbcaobj,c;var temppin='';var strLicence = '<HEBCA_LICENCE>' ;");
            strBui.AppendLine("var isShanXiCA = ''; var isEpCA = '';");
            strBui.AppendLine("var SignCer=null; var EncCer=null; ");
            // connect opens a WebSocket to a local service; it calls back true on open and false
            // only when creating the socket throws.
            strBui.AppendLine("var host = \"ws://127.0.0.1:10055/SNCAPdfWebsocket/\"; var socket; var signdata;");
            strBui.AppendLine("function connect(callback){try{socket = new WebSocket(host);socket.onopen = function(){ console.log('与服务器建立连接~'); callback(true); }; socket.onclose = function(){ console.log(\"与服务器断开连接~\");};socket.onmessage = function (response) {  };}catch(exception){ callback(false);}}");
            // Sends a GetMultiCaSealinfo request for a device number and replaces socket.onmessage
            // to handle the reply. A reply with code 0 and the same Method fills the QZ field and
            // is passed to the callback; anything else clears the field and passes an empty
            // string.
            strBui.AppendLine("function GetMultiCaSealinfo(dev, callback){var Message = {Method : \"GetMultiCaSealinfo\",Parameter : { devSn : dev}};var req = JSON.stringify(Message); socket.send(req); socket.onmessage = function(msg){ var json = JSON.parse(msg.data); if(json.Result.code == 0&& json.Method == 'GetMultiCaSealinfo'){ $$('[PID]QZ').value=json.Result.data; callback(json.Result.data);}else{$$('[PID]QZ').value=''; callback('');}}}");

            // Browser counterpart of InitSignCer. Unlike the server method, any count other than
            // 1, zero included, opens the selection dialog, and errors go to ThrowEx.
            strBui.AppendLine("function InitSignCer(){ try{ $$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; $$('CertificateCollectionX').CF_KeyUsage = '32';$$('CertificateCollectionX').CF_Issuer_Contains = '" + filterString +
                "';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);} else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}if(SignCer!=null)SignCer.Quiet = 1;"+
                "}catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
            strBui.AppendLine("function InitEncCer(){ try{ $$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; $$('CertificateCollectionX').CF_KeyUsage = '16';$$('CertificateCollectionX').CF_Issuer_Contains = '" + filterString +
                "';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{ EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}if(EncCer!=null)EncCer.Quiet = 1;" +
                "}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");

            // Chooses the path like CertInit: a signing certificate from the collection sets
            // isEpCA, otherwise temppin is cleared, the helper manager readied and c selected.
            strBui.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ InitSignCer(); if(SignCer!= null){ InitEncCer(); isEpCA = true; return true; }else{ temppin=''; readyCert();c = selCa(); isEpCA = false; return true; }}catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");

            // Each getter from here on writes its result into the page field named by [PID] plus a
            // suffix and also returns it. On the helper path this one reads a certificate
            // extension by OID and strips the spaces.
            strBui.AppendLine("EpCaObj.prototype.ClientSignCertSN = function() {try{ if(isEpCA){ var rtn = SignCer.SerialNumber; $$('[PID]SN').value=rtn; return rtn; }else{var result = c.GetCertExtensionByOid('1.2.86.11.7.11');result = result.replace(/[ ]/g, '');$$('[PID]SN').value=result; return result;}}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");

            strBui.AppendLine("EpCaObj.prototype.ClientSignCertCN =function() { try{ if(isEpCA){ var rtn = SignCer.FriendlyName; $$('[PID]CN').value=rtn; return rtn; } else{ var rtn = c.GetSubjectItem('CN');$$('[PID]CN').value=rtn;return rtn;}}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

            strBui.AppendLine("EpCaObj.prototype.SignCert = function() { try{ if(isEpCA){ var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn; } else{ var cc = hbcaobj.SelectSignCert();var rtn =cc.GetCertB64();$$('[PID]PublicKey').value=rtn; return rtn;}}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");

            strBui.AppendLine("EpCaObj.prototype.EncCert =function() { try{ if(isEpCA){ var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; } else{ var cc = hbcaobj.SelectEncryptCert();var rtn =cc.GetCertB64();$$('[PID]EPublicKey').value=rtn; return rtn;}}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");

            // The helper path reads the same extension as ClientSignCertSN, so on that path the
            // device-number and serial-number fields hold the same value.
            strBui.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ if(isEpCA){ var rtn = $$('DeviceAx').Alvorio_GetDevSN(0); $$('[PID]DeviceNum').value=rtn; return rtn; }else{ var result = c.GetCertExtensionByOid('1.2.86.11.7.11');result = result.replace(/[ ]/g, '');$$('[PID]DeviceNum').value=result; return result;}}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            strBui.AppendLine("EpCaObj.prototype.CertSubjectKeyID =function() {try{ if(isEpCA){ var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn; }else{ var cc = hbcaobj.SelectEncryptCert();var result = cc.GetCertExtensionByOid('2.5.29.14');result = result.replace(/[ ]/g, '');$$('[PID]CK').value=result; return result;}}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");


            // Gets the device number first, then connects and asks the local service for seal
            // information; the callback receives the data or an empty string.
            strBui.AppendLine("EpCaObj.prototype.QianZhangInfoAsync=function(callback){try{ var dev = this.DeviceNum(); connect(function(ret){ GetMultiCaSealinfo(dev,callback); });}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!')}}");

            // On the helper path NotAfter is formatted as year-month-day hour:minute:second with
            // no zero padding, so single-digit parts appear as one digit.
            strBui.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function() {try{  if(isEpCA){ var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }else{var d = new Date(c.NotAfter);var rtn =d.getFullYear() + '-'+ (d.getMonth() + 1) + '-' + d.getDate() + ' ' + d.getHours()+ ':' + d.getMinutes() + ':' + d.getSeconds();$$('[PID]YXQ').value=rtn; return rtn;}}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

            // The helper path requires Login first, then signs through a PKCS7 object, passing 1
            // for RSA and 2 for SM2 certificates as the third argument. Any other key type stores
            // and returns an empty string.
            strBui.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ if(isEpCA){ $$('[PID]OrgData').value=OrgData; var rtn = SignCer.PKCS1String(OrgData);$$('[PID]DS').value=rtn; return rtn; } else{ $$('[PID]OrgData').value=OrgData;if(!Login(temppin)) return '';c = hbcaobj.SelectSignCert();var SourceData = OrgData;var signData = 'NoNe';var b64Cert = c.GetCertB64();var pkcs7 = hbcaobj.CreatePkcs7();pkcs7.AddRecipientCert(b64Cert);var txtData = '';if (c.IsRSACert) {signData = pkcs7.SignText(0, SourceData, 1);$$('[PID]DS').value=signData; return signData; } else if (c.IsSM2Cert) {signData = pkcs7.SignText(0, SourceData, 2);$$('[PID]DS').value=signData; return signData; } else {$$('[PID]DS').value=''; return ''; }}}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

            // Empty inputs return false. If the certificate's issuer lacks the script's literal,
            // PKCS1Verify must return 0; otherwise the helper manager verifies the PKCS7 value.
            strBui.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ if(SingCerInfo==''||SinInfo=='') return false;var VerCer = $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo); var issuer = VerCer.Issuer; if(issuer.indexOf('SHAANXI')== -1){ if(VerCer == null) return false; return VerCer.PKCS1Verify(SinInfo, OrgData)== 0; }else{ readyCert(); var pkcs7 = hbcaobj.CreatePkcs7();var rtn = pkcs7.VerifyB64(SinInfo); return rtn; } }catch(ex){ThrowEx('数据验签出现异常!');}}");
            // The token path reloads EncCer on every call. The helper path reruns InitClientCert
            // and envelopes the text for the encryption certificate, passing 2.
            strBui.AppendLine("EpCaObj.prototype.Encrypt =  function(OrgData) {try{ if(isEpCA){ InitEncCer(); return EncCer.PublicEncrypt(OrgData);}else{ this.InitClientCert();var b64Cert = hbcaobj.SelectEncryptCert().GetCertB64();var pkcs7=hbcaobj.CreatePkcs7();pkcs7.AddRecipientCert(b64Cert);var rtn = pkcs7.EnvelopText(OrgData,2);return rtn;}} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            // Only the token path returns empty for empty input. The helper path reruns
            // InitClientCert, logs in, and unenvelopes the text with the encryption certificate.
            strBui.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData) {try{ if(isEpCA){ if (JiaMiData == '')return '';InitEncCer(); return EncCer.PrivateDecrypt(JiaMiData);}else{this.InitClientCert();if(!Login(temppin)) return '';var b64Cert = hbcaobj.SelectEncryptCert().GetCertB64();c = hbcaobj.SelectEncryptCert();var pkcs7=hbcaobj.CreatePkcs7();pkcs7.AddRecipientCert(b64Cert);var rtn = pkcs7.UnEnvelopText(JiaMiData); return rtn;}}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
            strBui.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ if(isEpCA){ return SignCer.Issuer;}else{var result = c.GetIssuer();return result;}}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // Returns 2 for an empty password and 0 on any exception. The token path hands off to
            // iWebOA.CheckUserPin like the server CheckUserPin; the helper path logs in again and
            // returns 1 whenever no exception occurs.
            strBui.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ if(pwd == '') return 2; if(isEpCA){ return $$('iWebOA').CheckUserPin(28, pwd, '');} else{ readyCert();c = selCa();if(c.logined) c.Logout();c.Login(pwd);temppin=pwd;return 1;}}catch(ex){return 0;}}");

            // Reuses an active helper login; otherwise it uses the given PIN or opens the password
            // page built above. If Login throws, the alert shows c.Device.RetryTime and the
            // function returns false.
            strBui.AppendLine("function Login(pin) {try {var strpwd='';readyCert();c = selCa();if(c.logined) return true;{if(pin == ''||pin == undefined) {strpwd = window.showModalDialog('" + strURL + "', null, 'dialogHeight:50px;dialogWidth:100px;edge:raised;center:Yes;help:No;unadorned:no;status:no;resizable:no;center:yes');}else strpwd = pin; }if (strpwd != undefined && strpwd != '') {c.Login(strpwd);temppin = strpwd;return true;} else {return false;}} catch (e) {alert('密码输入错误！剩余次数：'+c.Device.RetryTime);return false;}}");

            // Returns the helper's signing certificate, or undefined after an alert when
            // GetCertCount gives zero or less.
            strBui.AppendLine("function selCa() {var num = getCount();if (num <= 0) {return alert('没有检测到设备！');}try {return hbcaobj.SelectSignCert();} catch (e) {alert('错误代码：' + e.number + '，错误描述：' + HebcaP11XLastError(hbcaobj, e));}} ");

            // Yields 0 after an alert when GetCertCount throws.
            strBui.AppendLine("function getCount() {var num = 0;try {num = hbcaobj.GetCertCount();} catch ( e) {alert('错误代码：' + e.number + '，错误描述：' + HebcaP11XLastError(hbcaobj, e));}return num;} ");

            // Uses the ActiveX CertMgr where ActiveX exists. Elsewhere it requires the plug-in
            // MIME type, inserts a hidden embed once and reuses it by id, then checks that the
            // plug-in is not blocked and is installed.
            strBui.AppendLine("function HebcaP11XObject(strP11xName){var certMgr = null;if (window.ActiveXObject !== undefined){try {certMgr = new ActiveXObject('HebcaP11X.CertMgr');}catch (e) {throw Error('没有安装客户端软件或IE阻止其运行.');}}else {var hebcaMimeType = 'application/hebca-np11x-plugin';if (!(navigator.mimeTypes && navigator.mimeTypes[hebcaMimeType] && navigator.mimeTypes[hebcaMimeType].enabledPlugin)){throw Error('请检查是否安装河北CA数字证书多浏览器客户端或被浏览器禁用!安装或启用后重新打开浏览器再试！');return null;}certMgr = document.getElementById('npP11Xplugin');if (certMgr){return certMgr;}var plugin_embed = document.createElement('embed');plugin_embed.setAttribute('id', 'npP11Xplugin');plugin_embed.setAttribute('type', hebcaMimeType);plugin_embed.setAttribute('width', 0);plugin_embed.setAttribute('height', 0);document.body.appendChild(plugin_embed);certMgr = document.getElementById('npP11Xplugin');try {certMgr.CheckBlockedByBrowser();}catch (e){throw Error('插件未安装或被浏览器阻止.');return null;}var bIsP11 = certMgr.CheckP11XInstalled();if (false == bIsP11){throw Error('数字证书助手未安装.');return null;}}return certMgr;} ");


            // Creates the manager, applies the licence and registers OpCallback for device
            // changes; user agents that match the MSIE or rv:11 test get the function, others get
            // its name as a string.
            strBui.AppendLine("function readyCert() {hbcaobj = new HebcaP11XObject('HebcaP11X.CertMgr');hbcaobj.Licence = strLicence;if (navigator.userAgent.indexOf('MSIE') >= 0|| navigator.userAgent.indexOf('rv:11') >= 0) {hbcaobj.OnDeviceChange = OpCallback;} else {hbcaobj.OnDeviceChange = 'OpCallback';}}");
            // On a device change the manager and the selected certificate c are rebuilt.
            strBui.AppendLine("function OpCallback() {hbcaobj = new HebcaP11XObject('HebcaP11X.CertMgr');hbcaobj.Licence = strLicence;c = selCa();}");
            // ActiveX errors and TypeError use err.message; other plug-in errors ask the manager
            // for its last error.
            strBui.AppendLine("function HebcaP11XLastError(p11xObj, err){if (window.ActiveXObject !== undefined){return err.message;}else{if ('TypeError' == err.name)\t{return err.message;}else{return p11xObj.GetLastErr();}}}");
            // Returns the selected device's name with spaces removed; errors are alerted and the
            // function returns undefined.
            strBui.AppendLine("function GetKeyName(){try{hbcaobj = new HebcaP11XObject('HebcaP11X.CertMgr');hbcaobj.Licence = strLicence; var devicename= hbcaobj.SelectDevice();var result = devicename.name.replace(/[ ]/g, '');return result;}catch(e){alert(e);}}");


            // True only when the subject contains the first literal after position 0 and lacks the
            // second literal; any error returns false.
            strBui.AppendLine("EpCaObj.prototype.IsMainLock = function (){try{var rtn = c.GetSubject();if(rtn.lastIndexOf('示例平台')>0&&rtn.lastIndexOf('子证')<0) return true;return false; }catch(ex){return false;}}");
            return strBui;
        }

        /// <summary>
        /// 网页客户端Obj脚本
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            // Emits hidden object tags; the generated script looks up CertificateCollectionX and
            // DeviceAx by these ids, so the ids must match.
            StringBuilder strBuiClientObj = new StringBuilder();
            strBuiClientObj.AppendLine("<object classid='clsid:8537D1E8-73B4-4060-8AC5-8817E3344C8E' width='0' height='0' id='Seal'></object>");
            strBuiClientObj.AppendLine("<object classid='CLSID:CC2C2666-0F13-4B0D-A24C-CD1BD96163EB' width='0' height='0' id='CertificateCollectionX'></object>");
            strBuiClientObj.AppendLine("<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");
            strBuiClientObj.AppendLine("<object classid='clsid:F32F809F-EFD4-4AE2-962F-758F775D9FA3' height='0' width='0' id='EpAx' ></object>");
            return strBuiClientObj;
        }

        /// <summary>
        /// 网页客户端axd名称
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            // Empty: no axd handler name is supplied.
            return "";
        }

        /// <summary>
        /// 网页客户端依赖的js脚本
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder strBuiClientJS4JS = new StringBuilder();
            // Requires a current HTTP request, unlike EpClientJS, which also runs without one.
            string strURL = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
            strBuiClientJS4JS.AppendLine("<script type=\"text/javascript\" src=\"" + strURL + "UI/jquery.cookie.js\"></script>");
            return strBuiClientJS4JS;
        }

        /// <summary>
        /// 证书类型
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            // Code 2 from the list noted beside the return value.
            return "2";//1易桥；2陕西；3网证通；4天威；5苏州信联(山东省证书)
        }

        /// <summary>
        /// 验证证书密码
        /// </summary>
        /// <param name="pwd">密码</param>
        /// <returns>0,验证失败 1,验证成功 2,出现异常</returns>
        public override int CheckUserPin(string strPwd)
        {
            // Probes the key again with a fresh collection, then checks the PIN on the path found.
            // The helper path returns 1 for valid and 0 for rejected; exceptions give 2; the token
            // path returns the control's result as is.
            try
            {
                certX = new EpCertToolLib.CertificateCollectionXClass();
                InitSignCer();
                if (SignCer == null)
                {
                    CAHepler cah = new CAHepler();
                    if (cah.CheckPin(strPwd) == 1)
                    {
                        return 1;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    // The ActiveX control is added to a Form that is never shown, between
                    // BeginInit and EndInit, before CheckUserPin is called on it.
                    AxIWEBOALib.AxDocEdit iWebOA = null;

                    System.Windows.Forms.Form frmCA =null;
                    IsEpHTCA = true;
                    try
                    {
                        iWebOA = new AxIWEBOALib.AxDocEdit();
                        frmCA = new System.Windows.Forms.Form();


                        ((System.ComponentModel.ISupportInitialize)(iWebOA)).BeginInit();

                        frmCA.Controls.Add(iWebOA);
                        ((System.ComponentModel.ISupportInitialize)(iWebOA)).EndInit();
                        // The result is passed through unchanged, so values other than 0 and 1 can
                        // reach the caller.
                        int result = iWebOA.CheckUserPin(28, strPwd, "");
                        if (result == 1)
                        {
                            return 1;
                        }
                        else
                        {
                            return result;
                        }
                    }
                    catch (Exception exp)
                    {
                        WriteLog(LogLevel.Error, "SNNCA驱动获取硬件介质号异常：" + exp.Message + Environment.NewLine + "SNNCA错误堆栈为：" + exp.StackTrace);
                        return 2;
                    }
                    finally
                    {
                        // The form is closed and the control disposed whether the check succeeded
                        // or threw.
                        if (frmCA != null)
                        {
                            frmCA.Close();
                        }
                        if (iWebOA != null)
                        {
                            iWebOA.Dispose();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ShowLog("SNNCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "SNNCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
        }

        /// <summary>
        /// 获取证书类型
        /// </summary>
        /// <returns>0单位证书 1个人证书</returns>
        public override int GetCerType()
        {
            // Always reports 1, whatever certificate is loaded.
            return 1;
        }

        /// <summary>
        /// 获取证书序列号案例是否需要做校验，避免多台电脑连不同设备的情况，没有浏览器环境传特殊标识 __nothingBrowser
        /// </summary>
        /// <returns></returns>
        public override bool IsNeedCheckGetCertSN()
        {
            // Tells callers to skip the serial-number consistency check.
            return false;
        }

        public override string GetSignatureInfo(string licence)
        {
            try
            {
                // Uses a CAHepler built with false and returns its GetCertCssId result for the
                // licence, or an empty string on any error.
                CAHepler cah = new CAHepler(false);
                return cah.GetCertCssId(licence);
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Parameterless constructor; state comes from the field initialisers, and certX stays null
        /// until CAInit or a method that creates it runs.
        /// </summary>
        public SNNCAImp()
        {
        }

        #endregion
    }
}
