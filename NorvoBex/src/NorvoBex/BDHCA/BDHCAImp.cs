/*
 * Implements the CommonCA contract for two kinds of USB key, routing each operation by one flag,
 * IsEpHTCA. When a signing certificate matching the configured issuer is found through the
 * CertificateCollectionX collection, calls go to the CertificateX objects SignCer and EncCer.
 * Otherwise they go through late-bound InvokeMember calls on the COM object held in LongmaiPlugin.
 * CAInit must run first because it creates certX and LongmaiPlugin, which most methods
 * dereference; CertInit then picks the branch and caches the device id and certificate strings.
 * Signing, encryption and the PIN and device-number helpers probe the key again, so the flag can
 * change during a session.
 */
using EpCertToolLib;
using NorvoBex.BDHCA;
using HSICCERTXLib;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using log4net.Repository;
using AxIWEBOALib;
using AxOCXTOCHENLib;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace NorvoBex.BDHCA
{
    /// <summary>
    /// Per-instance state is shared across calls. certX is a single collection reused for both
    /// signing and encryption loads, and szDevID, certInfo and enccertInfo are filled only on the
    /// plug-in path. Most failures are logged and returned as an empty string or 0 instead of
    /// thrown; the device-number methods are the exception.
    /// </summary>
    class BDHCAImp : CommonCA
    {
        #region 参数定义
        /// <summary>
        /// 北大海量设备号
        /// </summary>
        string szDevID = "";
        /// <summary>
        /// 北大海量证书包
        /// </summary>
        string certInfo = "";
        /// <summary>
        /// 北大海量证书包
        /// </summary>
        string enccertInfo = "";
        /// <summary>
        /// 控件ProgID
        /// </summary>
        string[] ProgIDS = new string[] { "XSPDFCOMSDKEP.ActiveXCtrl.1", "LongmaiPlugin.LMPlugin" };
        /// <summary>
        /// 象形证书打包控件
        /// </summary>
        object LongmaiPlugin;
        /// <summary>
        /// 签名证书
        /// </summary>
        CertificateX SignCer;
        /// <summary>
        /// 加密证书
        /// </summary>
        CertificateX EncCer;
        /// <summary>
        /// 证书集合
        /// </summary>
        CertificateCollectionX certX;
        /// <summary>
        /// 是否为数科证书
        /// </summary>
        bool IsEpHTCA = false;
        #endregion

        #region CA初始化及相关设置

        /// <summary>
        /// Constant value reported for this implementation; nothing in this class reads it back.
        /// </summary>
        public override int CAType()
        {
            return 210;
        }

        /// <summary>
        /// Returns the ProgIDS array itself rather than a copy, so a caller that writes into it
        /// changes what later calls return.
        /// </summary>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        //初始化签名证书
        public bool  InitSignCer()
        {
            // Loads signing certificates through the named provider module, keeping those that
            // pass key-usage filter 32 and whose issuer contains GetIssuer(). A Load result of 0
            // clears SignCer and IsEpHTCA. A result of 1 takes the single match without a dialog.
            // Any other result opens the selection dialog. Any exception returns false.
            try
            {
                certX.Quiet = 1;
                certX.CryptoInterface = 3;
                certX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
                certX.CF_KeyUsage = 32;
                certX.CF_Issuer_Contains = GetIssuer();
                // Load's result is treated as a match count. For example, one matching certificate
                // on the key gives 1 and the GetAt(0) branch, while two give 2 and a user dialog.
                int rtn = certX.Load();
                if (rtn == 0)
                {
                    // Only this zero-result path resets IsEpHTCA; the encryption counterpart
                    // leaves the flag alone.
                    SignCer = null;
                    IsEpHTCA = false;
                    return false;
                }
                else if (rtn == 1)
                {
                    SignCer = (CertificateX)certX.GetAt(0);
                    SignCer.Quiet = 1;
                    return true;
                }
                else
                {
                    SignCer = (CertificateX)certX.SelectCertificateDialog();
                    SignCer.Quiet = 1;
                    return true;
                }
            }
            catch (Exception ex)
            {
                // CertInit, SignData, CheckUserPin and the device methods ignore this bool and
                // test SignCer for null instead.
                return false;
            }
        }

        //初始化加密证书
        public bool InitEncCer()
        {
            // Uses the same load sequence as InitSignCer on the shared certX, but with filter
            // value 16 and storing into EncCer. Both methods rewrite every filter property before
            // calling Load, so calling one after the other never carries the earlier filter over.
            try
            {
                certX.Quiet = 1;
                certX.CryptoInterface = 3;
                certX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
                certX.CF_KeyUsage = 16;
                certX.CF_Issuer_Contains = GetIssuer();
                int rtn = certX.Load();
                if (rtn == 0)
                {
                    // Unlike InitSignCer, a zero result here does not reset IsEpHTCA. A session
                    // already on the certificate branch therefore keeps it while EncCer is null.
                    EncCer = null;
                    return false;
                }
                else if (rtn == 1)
                {
                    EncCer = (CertificateX)certX.GetAt(0);
                    EncCer.Quiet = 1;
                    return true;
                }
                else
                {
                    EncCer = (CertificateX)certX.SelectCertificateDialog();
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
        /// Returns the issuer substring used as the certificate filter: the BDHEPHTCAIssuer app
        /// setting when present and non-empty, otherwise the built-in distinguished name.
        /// </summary>
        public override string GetIssuer()
        {
            string Issuer = ConfigurationManager.AppSettings["BDHEPHTCAIssuer"];
            if (string.IsNullOrEmpty(Issuer))
            {
                Issuer = "C=CN, O=BJCA, OU=BJCA, CN=Beijing SM2 CA";
            }
            return Issuer;
        }

        /// <summary>
        /// Creates the shared collection and the plug-in COM object from a fixed CLSID. Returns 1
        /// on success, or logs and returns 0 if either creation throws.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                certX = new CertificateCollectionXClass();
                // GetTypeFromCLSID returns a type even for a CLSID that is not registered. In that
                // case the failure comes from Activator.CreateInstance and lands in the catch.
                Type CarType = Type.GetTypeFromCLSID(new Guid("AA591034-80A8-4E23-BB87-E1ADAD95C61C"));
                LongmaiPlugin = Activator.CreateInstance(CarType);
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "BDHCA驱动初始化异常：" + ex.Message + Environment.NewLine + "BDHCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Drops the COM objects and certificates. szDevID, certInfo, enccertInfo and IsEpHTCA keep
        /// their values. Until CAInit runs again, methods that touch certX or LongmaiPlugin throw a
        /// NullReferenceException and, where they catch it, return empty results.
        /// </summary>
        public override void CAClose()
        {
            LongmaiPlugin = null;
            certX = null;
            SignCer = null;
            EncCer = null;
        }

        #endregion

        #region 证书信息操作

        /// <summary>
        /// Chooses the branch for later calls. If a matching signing certificate loads, it also
        /// loads the encryption certificate, sets IsEpHTCA and returns 1 without touching the
        /// plug-in. Otherwise it enumerates the plug-in device and caches its id and both
        /// certificate strings. It returns 0 when no device id comes back or on any exception.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {           
            try
            {
                //判断数科的证书是否可用。
                InitSignCer();
                // SignCer can still hold a certificate from an earlier call if InitSignCer threw,
                // because only the zero-result path sets it to null.
                if (SignCer != null)
                {
                    InitEncCer();
                    IsEpHTCA = true;
                    return 1;
                }
                IsEpHTCA = false;
                szDevID = LongmaiPlugin.GetType().InvokeMember("LM_EnumDev",
                    BindingFlags.Default | BindingFlags.InvokeMethod,
                    null, LongmaiPlugin, null).ToString();
                // An empty device id means no key answered. certInfo and enccertInfo keep whatever
                // earlier calls stored.
                if(string.IsNullOrEmpty(szDevID)){ return 0; }

                // Second argument 1 reads the string kept as certInfo, which the getters and
                // GetCertConext use. Argument 0 reads the string kept as enccertInfo, which
                // GetCertSKID uses.
                certInfo = LongmaiPlugin.GetType().InvokeMember("LM_ReadCert",
                    BindingFlags.Default | BindingFlags.InvokeMethod,
                    null, LongmaiPlugin, new object[] { szDevID, 1 }).ToString();
                enccertInfo = LongmaiPlugin.GetType().InvokeMember("LM_ReadCert",
                    BindingFlags.Default | BindingFlags.InvokeMethod,
                    null, LongmaiPlugin, new object[] { szDevID, 0 }).ToString();
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "BDHCA证书初始化异常：" + ex.Message + Environment.NewLine + "BDHCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }  
        }

        /// <summary>
        /// 检查证书信息是否可用
        /// </summary>
        /// <returns></returns>
        private bool checkCertInfo(string certInfo) 
        {
            // Refills the certInfo field when the passed string is empty by reading slot 1 of the
            // cached device again, and returns whether a non-empty certificate is now held. The
            // parameter shadows the field, so the write must go through this.certInfo. Callers
            // pass the field itself and then read the field, so a successful refill serves their
            // next LM_GetCertInfo call.
            if (string.IsNullOrEmpty(certInfo))
            {
                this.certInfo = LongmaiPlugin.GetType().InvokeMember("LM_ReadCert",
                        BindingFlags.Default | BindingFlags.InvokeMethod,
                        null, LongmaiPlugin, new object[] { szDevID, 1 }).ToString();
                if (!string.IsNullOrEmpty(this.certInfo))
                {
                    return true;
                }else
                {
                    return false;
                }
            }
            return true;
        }

        //获取证书序列号
        public override string GetCertSN()
        {
            // The getters below all follow this pattern. The certificate branch reloads SignCer if
            // it is null and reads a property. The plug-in branch asks LM_GetCertInfo for one
            // field of certInfo, chosen by a numeric selector (2 here). Any failure is logged and
            // returns an empty string.
            try
            {
                if (IsEpHTCA)
                {
                    // InitSignCer can leave SignCer null when nothing matches. The dereference on
                    // the next line then throws and is logged as an error.
                    if (SignCer == null) { InitSignCer(); };
                    return SignCer.SerialNumber;
                }
                if (checkCertInfo(certInfo))
                {
                    return LongmaiPlugin.GetType().InvokeMember("LM_GetCertInfo",
                        BindingFlags.Default | BindingFlags.InvokeMethod,
                        null, LongmaiPlugin, new object[] { certInfo, 2 }).ToString();
                }
                return "";
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "BDHCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "BDHCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        //获取单位名称
        public override string GetCertUnitName()
        {
            // Works like GetCertSN. The certificate branch returns FriendlyName; the plug-in
            // branch uses selector 49.
            try
            {
                if (IsEpHTCA)
                {
                    if (SignCer == null) { InitSignCer(); };
                    return SignCer.FriendlyName;
                }
                if (checkCertInfo(certInfo))
                {
                    return LongmaiPlugin.GetType().InvokeMember("LM_GetCertInfo",
                        BindingFlags.Default | BindingFlags.InvokeMethod,
                        null, LongmaiPlugin, new object[] { certInfo, 49 }).ToString();
                }
                return "";
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "BDHCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "BDHCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        //获取证书有效期
        public override string GetCertValidDate()
        {
            // The certificate branch returns NotAfterSystemTime and the plug-in branch uses
            // selector 6. No parsing or reformatting happens here, so each branch returns the
            // format its component produces.
            try
            {
                if (IsEpHTCA)
                {
                    if (SignCer == null) { InitSignCer(); };
                    return SignCer.NotAfterSystemTime;
                }
                if (checkCertInfo(certInfo))
                {
                    return LongmaiPlugin.GetType().InvokeMember("LM_GetCertInfo",
                        BindingFlags.Default | BindingFlags.InvokeMethod,
                        null, LongmaiPlugin, new object[] { certInfo, 6 }).ToString();
                }
                return "";
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "BDHCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "BDHCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        //获取证书颁发者
        public override string GetCertDN(string WhichDN)
        {
            // Both branches return the signing certificate's issuer; the plug-in branch uses
            // selector 33.
            try
            {
                if (IsEpHTCA)
                {
                    if (SignCer == null) { InitSignCer(); };
                    return SignCer.Issuer;
                }
                if (checkCertInfo(certInfo))
                {
                    return LongmaiPlugin.GetType().InvokeMember("LM_GetCertInfo",
                        BindingFlags.Default | BindingFlags.InvokeMethod,
                        null, LongmaiPlugin, new object[] { certInfo, 33 }).ToString();
                }
                return "";
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "BDHCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "BDHCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        //获取公钥标识符
        public override string GetCertSKID()
        {
            // Reads the key identifier from the encryption certificate in both branches:
            // EncCer.CertSubjectKeyID, or selector 49153 applied to enccertInfo. This path does
            // not go through checkCertInfo, so an empty enccertInfo is passed straight to the
            // plug-in. Errors go to ShowLog rather than WriteLog.
            try
            {
                if (IsEpHTCA)
                {
                    if (EncCer == null) { InitEncCer(); }
                    return EncCer.CertSubjectKeyID;
                }
                else
                {
                    return LongmaiPlugin.GetType().InvokeMember("LM_GetCertInfo",
                       BindingFlags.Default | BindingFlags.InvokeMethod,
                       null, LongmaiPlugin, new object[] { enccertInfo, 49153 }).ToString();
                }
            }
            catch (Exception ex)
            {
                ShowLog("BDHCA证书获取密钥标识符异常：" + ex.Message + Environment.NewLine + "BDHCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        //获取证书信息
        public override string GetCertConext()
        {
            // Returns the signing certificate text itself: SignCer.Content, or the raw certInfo
            // string from slot 1, which checkCertInfo refills if it is empty.
            try
            {
                if (IsEpHTCA)
                {
                    if (SignCer == null) { InitSignCer(); };
                    return SignCer.Content;
                }
                if (checkCertInfo(certInfo))
                {
                    return certInfo;
                }
                return "";
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "BDHCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "BDHCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        #endregion

        #region 数据签名操作

        //签名
        public override string SignData(string strData, short nDigest)
        {            
            // Rebuilds certX on every call and probes for a signing certificate again, so a key
            // inserted or swapped since CertInit is picked up. If a certificate is found, IsEpHTCA
            // is set and PKCS1String signs. If Load finds nothing, InitSignCer has already cleared
            // the flag, so signing falls to the plug-in path after the PIN check in IsLogin.
            try
            {
                //重新初始化 解决证书拔插问题。
                certX = new CertificateCollectionXClass();
                InitSignCer();
                if (SignCer != null)
                {
                    InitEncCer();
                    IsEpHTCA = true;
                }
                if (IsEpHTCA)
                {
                    // This reload only runs when the flag stayed set from an earlier call while
                    // the probe above threw.
                    if (SignCer == null) { InitSignCer(); };
                    return SignCer.PKCS1String(strData);
                }
                if (IsLogin())
                {
                    return LongmaiPlugin.GetType().InvokeMember("LM_Sign",
                         BindingFlags.Default | BindingFlags.InvokeMethod,
                         null, LongmaiPlugin, new object[] { szDevID, strData }).ToString();
                }
                return "";
            }
            catch (Exception ex)
            {
                // The log entry includes the full original text that was being signed.
                WriteLog(CABase.LogLevel.Error, "BDHCA签名异常：" + ex.Message + Environment.NewLine + "BDHCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        //是否需要登录
        private bool IsLogin()
        {
            //验证
            bool isLogin = Convert.ToBoolean(LongmaiPlugin.GetType().InvokeMember("LM_IsVerifyPIN",
                            BindingFlags.Default | BindingFlags.InvokeMethod,
                            null, LongmaiPlugin, new object[] { szDevID }));
            // Returns true at once if the plug-in reports the PIN as already verified for szDevID.
            // Otherwise it shows the modal password form and verifies the entered PIN, where a
            // plug-in result of "0" means success. A wrong PIN shows a message box and returns
            // false, and callers then return an empty string.
            if (isLogin) { return true; }
            string strPin;
            frmPassWord pass = new frmPassWord();
            // ShowDialog blocks until the form closes; passText is then sent as the PIN.
            pass.ShowDialog();
            strPin = pass.passText;
            if (LongmaiPlugin.GetType().InvokeMember("LM_VerifyUserPin",
                BindingFlags.Default | BindingFlags.InvokeMethod,
                null, LongmaiPlugin, new object[] { szDevID, strPin }).ToString() == "0")
            {
                return true;
            }
            MessageBox.Show("您当前密码输入错误！！");
            return false;
        }

        //数据验签
        public override string DataVerify(string strOrgData, string strCer, string StrDs,
            short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            // Parses the signer certificate from strCer's UTF-8 bytes only to read its issuer. If
            // the issuer contains the tested substring, the signature is checked with the
            // certificate component's PKCS1Verify; otherwise the plug-in's LM_VerifySignEx is
            // used. Both components report success as "0", which is returned as "1". Failure or
            // any exception returns "0".
            try
            {
                X509Certificate2 x509 = new System.Security.Cryptography.X509Certificates.X509Certificate2(System.Text.Encoding.UTF8.GetBytes(strCer));
                if (x509.Issuer.Contains("BJCA"))
                {
                    // certX is null after CAClose or when CAInit never ran. Here it is needed only
                    // to build the certificate object from base64.
                    if (certX == null)
                    {
                        certX = new CertificateCollectionXClass();
                    }
                    CertificateX verifyCer = (CertificateX)certX.CreateCertificateBase64(strCer);
                    if (verifyCer.PKCS1Verify(StrDs, strOrgData).ToString() == "0")
                    {
                        return "1";
                    }
                    return "0";
                }

                if (LongmaiPlugin.GetType().InvokeMember("LM_VerifySignEx",
                     BindingFlags.Default | BindingFlags.InvokeMethod,
                     null, LongmaiPlugin, new object[] { strCer, strOrgData, StrDs }).ToString() == "0")
                {
                    return "1";
                }
                return "0";
            }
            catch (Exception ex)
            {
                // The log entry records the original data, the certificate and the signature
                // value.
                WriteLog(CABase.LogLevel.Error, "BDHCA验签异常：" + ex.Message + Environment.NewLine + "BDHCA错误堆栈为：" + ex.StackTrace+"验签原文："+strOrgData+ "验签签名证书公钥："+strCer+ "验签签名值："+StrDs);
                return "0";
            }
        }

        /// <summary>
        /// 当调用方要求实现服务端验签方法示例服务端验签返回0
        /// </summary>
        /// <param name="OrgDate">原始数据</param>
        /// <param name="Cer">服务端验签证书</param>
        /// <param name="Ds">签名值</param>
        /// <returns>验签结果：0-验签失败；1-验签成功</returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            return "0";
        }

        #endregion

        #region 数据加密解密操作

        //获取加密证书
        public override string GetCertEncrypt()
        {
            // Returns the encryption certificate: EncCer.Content, or a fresh read of slot 0 from
            // the plug-in on each call rather than the enccertInfo cached by CertInit.
            try
            {
                if (IsEpHTCA)
                {
                    if (EncCer == null) { InitEncCer(); };
                    return EncCer.Content;
                }
                return LongmaiPlugin.GetType().InvokeMember("LM_ReadCert",
                  BindingFlags.Default | BindingFlags.InvokeMethod,
                  null, LongmaiPlugin, new object[] { szDevID, 0 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "BDHCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "BDHCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        //加密
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // Encrypts strData with a public key. The certificate comes from the file at
            // strCertPath when that file exists, and from the inserted key otherwise. A matching
            // file certificate, or a loaded EncCer, encrypts everything with PublicEncrypt in one
            // call. The plug-in paths split the text into 200-character pieces, encrypt each
            // piece, and join the results with ★, the separator GetDecryptSK splits on.
            string result = "";
            string src = "";
            if (File.Exists(strCertPath))
            {
                #region  使用证书加密
                ShowLog("\tBDHCA使用软证书加密");
                // Strips the PEM header and footer lines and every CR and LF, so src becomes one
                // base64 line for CreateCertificateBase64 or LM_EncryptByPubKeyEx.
                src = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                src = src.Replace("\r", "");
                src = src.Replace("\n", "");
                #region 判断是否为数科证书
                // This parse sits outside the try below. A file that does not parse as a
                // certificate therefore throws to the caller instead of returning an empty string.
                X509Certificate2 x509 = new System.Security.Cryptography.X509Certificates.X509Certificate2(System.Text.Encoding.UTF8.GetBytes(src));
                bool isBjcaCer = false;
                if (x509.Issuer.Contains("BJCA"))
                {
                    isBjcaCer = true;
                }
                #endregion
                try
                {
                    #region 判断是否为数科证书
                    if (isBjcaCer)
                    {
                        src = src.Replace("\r", "");
                        src = src.Replace("\n", "");
                        CertificateX fileCer = (CertificateX)certX.CreateCertificateBase64(src);
                        return fileCer.PublicEncrypt(strData);
                    }
                    #endregion

                    List<string> strlist = new List<string>();
                    // Worked example: 450 characters gives 450/200 = 2 full pieces (0–199 and
                    // 200–399) in the loop. Then j = 2, and 400 < 450 adds the 50-character tail.
                    // Exactly 400 characters gives two pieces and no tail. 200 or fewer characters
                    // go in as one piece.
                    if (strData.Length > 200)
                    {
                        string StrSmall = "";
                        int j = 0;
                        for (j = 0; j < strData.Length / 200; j++)
                        {
                            StrSmall = strData.Substring(j * 200, 200);
                            strlist.Add(StrSmall);
                        }
                        if (j * 200 < strData.Length)
                        {
                            StrSmall = strData.Substring(j * 200, strData.Length - j * 200);
                            strlist.Add(StrSmall);
                        }
                    }
                    else
                    {
                        strlist.Add(strData);
                    }
                    // Each piece's ciphertext is followed by ★, and the trailing separator is
                    // trimmed. For example, three pieces give "c1★c2★c3".
                    foreach (string str in strlist)
                    {
                        result += LongmaiPlugin.GetType().InvokeMember("LM_EncryptByPubKeyEx",
         BindingFlags.Default | BindingFlags.InvokeMethod,
         null, LongmaiPlugin, new object[] { str, src }).ToString() + "★";
                    }
                    return result.TrimEnd('★');
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, "BDHCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "BDHCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
                finally
                {
                    // Runs after the file branch whether encryption succeeded or not. It deletes
                    // enc.cer in the start-up folder, not the file at strCertPath; File.Delete
                    // does nothing when that file is absent.
                    File.Delete(Application.StartupPath + "\\enc.cer");
                }
                #endregion
            }
            else
            {
                ShowLog("\tBDHCA使用CA锁加密");
                try
                {
                    // Probes the key for an encryption certificate, and finding one sets IsEpHTCA.
                    // Finding none leaves the flag unchanged because InitEncCer never clears it. A
                    // session still flagged from earlier with EncCer now null therefore throws in
                    // PublicEncrypt and returns an empty string.
                    InitEncCer();
                    if (EncCer != null)
                    {
                        InitEncCer();
                        IsEpHTCA = true;
                    }
                    #region 判断是否为数科证书
                    if (IsEpHTCA)
                    {
                        return EncCer.PublicEncrypt(strData);
                    }
                    #endregion
                    // Uses the same 200-character split as the file branch, so both paths produce
                    // ★-joined output of the same shape.
                    List<string> strlist = new List<string>();
                    if (strData.Length > 200)
                    {
                        string StrSmall = "";
                        int j = 0;
                        for (j = 0; j < strData.Length / 200; j++)
                        {
                            StrSmall = strData.Substring(j * 200, 200);
                            strlist.Add(StrSmall);
                        }
                        if (j * 200 < strData.Length)
                        {
                            StrSmall = strData.Substring(j * 200, strData.Length - j * 200);
                            strlist.Add(StrSmall);
                        }
                    }
                    else
                    {
                        strlist.Add(strData);
                    }
                    foreach (string str in strlist)
                    {
                        // This call takes the device id and a third argument 0 instead of the
                        // certificate text that LM_EncryptByPubKeyEx receives above.
                        result += LongmaiPlugin.GetType().InvokeMember("LM_EncryptByPubKey",
         BindingFlags.Default | BindingFlags.InvokeMethod,
         null, LongmaiPlugin, new object[] { szDevID, str, 0 }).ToString() + "★";
                    }
                    return result.TrimEnd('★');
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, "BDHCA读Key加密异常：" + ex.Message + Environment.NewLine + "BDHCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
        }

        //解密数据
        public override string GetDecryptSK(string strData)
        {
            // Reverses GetEncryptSK. On the certificate branch, EncCer is reloaded and decrypts
            // the whole string in one call. On the plug-in branch, after the PIN check, the input
            // is split on ★, each piece is decrypted, and the results are joined in order. The key
            // is not probed again here, so the branch follows the flag left by earlier calls.
            string strorgData = "";
            string return_strorgData = "";
            try
            {
                #region 判断是否为数科证书
                if (IsEpHTCA)
                {
                    InitEncCer();
                    strorgData = EncCer.PrivateDecrypt(strData);
                    return strorgData;
                }
                #endregion

                if (IsLogin())
                {
                    // StringSplitOptions.None keeps empty pieces. An empty input therefore still
                    // makes one decrypt call with an empty string, and "a★★b" makes three calls.
                    foreach (string str in strData.Split(new string[] { "★" }, StringSplitOptions.None))
                    {
                        strorgData = LongmaiPlugin.GetType().InvokeMember("LM_DecryptByPrvKey",
                        BindingFlags.Default | BindingFlags.InvokeMethod,
                        null, LongmaiPlugin, new object[] { szDevID, str, 0 }).ToString();
                        return_strorgData += strorgData;
                    }
                    return return_strorgData;
                }
                return "";
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "BDHCA数据解密异常：" + ex.Message + Environment.NewLine + "BDHCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        #endregion

        #region ClientJS
        public override StringBuilder EpClientJS()
        {
            // Builds browser JavaScript that mirrors this class. InitClientCert picks the
            // certificate or plug-in branch, and the EpCaObj prototype methods read fields, sign,
            // verify, encrypt and decrypt. Results are written into page inputs whose ids start
            // with [PID]. The script uses $$, EpCaObj, mToken and ThrowEx without defining them,
            // and looks up the object elements by the ids EpClientObj emits.
            string rtnstr = "";
            // Each license key comes from app settings, with a built-in fallback when the setting
            // is absent or empty. Both keys are embedded in the script as single-quoted literals.
            string strBDHLicenseKey = ConfigurationManager.AppSettings["strBDHLicenseKey"];
            if (string.IsNullOrEmpty(strBDHLicenseKey))
            {

                strBDHLicenseKey = "YOUR_BDH_LICENSE_KEY";
            }
            string strBDHEPLicenseKey = ConfigurationManager.AppSettings["strBDHEPLicenseKey"];
            if (string.IsNullOrEmpty(strBDHEPLicenseKey))
            {
                strBDHEPLicenseKey = "YOUR_BDH_EP_LICENSE_KEY";
            }

            // Outside a web request HttpContext.Current is null, rtnstr stays empty, and the
            // emitted IsLogin opens its PIN dialog with an empty URL. The current millisecond
            // (0–999) is added as id so that successive URLs usually differ.
            if (HttpContext.Current != null)
            {
                rtnstr = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id=" + System.DateTime.Now.Millisecond.ToString() + "&Title=输入口令&Info=请输入设备的用户口令:";
            }
            StringBuilder sb = new StringBuilder();
            // The page uses this fixed issuer rather than GetIssuer, so the BDHEPHTCAIssuer
            // setting never reaches the browser-side filter.
            string Issuer = "C=CN, O=BJCA, OU=BJCA, CN=Beijing SM2 CA";
            sb.AppendLine("var isBDHCA = ''; var isEpCA = '';");
            sb.AppendLine("var SignCer=null; var EncCer=null; ");
            // Unlike the C# InitSignCer, a Load result of 0 here still opens the selection dialog,
            // because only 1 is tested.
            sb.AppendLine("function InitSignCer(){ try{ $$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; $$('CertificateCollectionX').CF_KeyUsage = '32';$$('CertificateCollectionX').CF_Issuer_Contains = '"+Issuer+"';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);} else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}if(SignCer!=null)SignCer.Quiet = 1;}catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
            sb.AppendLine("function InitEncCer(){ try{ $$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; $$('CertificateCollectionX').CF_KeyUsage = '16';$$('CertificateCollectionX').CF_Issuer_Contains = '"+Issuer+"';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{ EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}if(EncCer!=null)EncCer.Quiet = 1;}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");

            sb.AppendLine("var cercom;var token;var SN='';var certinfo='';var certinfo1='';var strPin='';");
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ InitSignCer(); if(SignCer!= null){ InitEncCer(); isEpCA = true; return true; }else{ isEpCA = false; cercom = new ActiveXObject(\"LongmaiPlugin.LMPlugin\"); SN=cercom.LM_EnumDev(); token = new mToken();certinfo =cercom.LM_ReadCert(SN, 1);certinfo1 = cercom.LM_ReadCert(SN, 0);return true; }}catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function() {try{ if(isEpCA){ var rtn = SignCer.SerialNumber; $$('[PID]SN').value=rtn; return rtn; }else{var rtn = cercom.LM_GetCertInfo(certinfo,token.SGD_CERT_SERIAL); $$('[PID]SN').value = rtn ;return rtn;}}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // The browser split matches the C# one. With 450 characters the loop runs while i <
            // 1.25, adding pieces 0 and 1, and then takes the tail from 400. With 400 characters
            // it adds piece 0, and the tail substring(200,400) becomes the second full piece.
            sb.AppendLine("EpCaObj.prototype.Encrypt =  function(OrgData) {try{ if(isEpCA){ InitEncCer(); return EncCer.PublicEncrypt(OrgData);}else{  var SingLstSingLst = new Array(); if(OrgData.length>200){ var Small =''; for(var i = 0;i<OrgData.length/200-1;i++){ Small = OrgData.substring(i * 200, i * 200+200); SingLstSingLst[i] = Small;} Small = OrgData.substring(i * 200, OrgData.length); SingLstSingLst[i] = Small;} else SingLstSingLst[0] = OrgData; var rtn =''; for (var j=0;j<SingLstSingLst.length;j++) {var rtn1 = cercom.LM_EncryptByPubKey(SN,SingLstSingLst[j],0); rtn = rtn+rtn1+'★';} rtn = rtn.substring(0,rtn.length - 1); return rtn;}} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            // Browser Decrypt probes the encryption certificate on every call, and it returns an
            // empty string as soon as any piece decrypts to an empty string, where the C# version
            // keeps concatenating.
            sb.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData) {try{InitEncCer(); if(EncCer!= null){ InitEncCer(); isEpCA = true;  } if(isEpCA){ if (JiaMiData == '')return '';InitEncCer(); return EncCer.PrivateDecrypt(JiaMiData);}else{if (JiaMiData == ''||!IsLogin())return '';var OrgstrData = new Array(); OrgstrData = JiaMiData.split('★');var rtn = ''; var result = '';for (var i = 0; i< OrgstrData.length; i++){var basertn = cercom.LM_DecryptByPrvKey(SN,OrgstrData[i],0);if (basertn == '')return '';result += basertn;}return result;}}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN =function() { try{ if(isEpCA){ var rtn = SignCer.FriendlyName; $$('[PID]CN').value=rtn; return rtn; } else{  var rtn = cercom.LM_GetCertInfo(certinfo,token.SGD_CERT_SUBJECT_CN);$$('[PID]CN').value=rtn; return rtn;}}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.SignCert = function() { try{ if(isEpCA){ var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn; } else{ var rtn = certinfo; $$('[PID]PublicKey').value=rtn; return rtn;}}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.EncCert =function() { try{ if(isEpCA){ var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; } else{ var rtn = certinfo1; $$('[PID]EPublicKey').value=rtn; return rtn;}}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ if(isEpCA){ var rtn = $$('DeviceAx').Alvorio_GetDevSN(0); $$('[PID]DeviceNum').value=rtn; return rtn; }else{ var licensekey = '" + strBDHLicenseKey + "';if(licensekey!='null' && licensekey!='')$$('JSAx').XSAddAboutLicense(licensekey); var rtn =$$('JSAx').ReadSerial(4); $$('[PID]DeviceNum').value=rtn; return rtn;}}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID =function() {try{ if(isEpCA){ var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn; }else{ var rtn = cercom.LM_GetCertInfo(certinfo1,49153); $$('[PID]CK').value=rtn; return rtn;}}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ if(isEpCA){ var licensekey = '" + strBDHEPLicenseKey + "';if(licensekey!='null' && licensekey!='') var rtn = $$('EpAx').ReadImgData(0,licensekey); $$('[PID]QZ').value=rtn;return rtn;} else{ $$('JSAx').XSAddAboutLicense('" + strBDHLicenseKey + "');var rtn = $$('JSAx').ReadSealInfo();$$('[PID]QZ').value=rtn; return rtn;}}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function() {try{  if(isEpCA){ var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }else{var rtn = cercom.LM_GetCertInfo(certinfo,token.SGD_CERT_VALID_TIME); $$('[PID]YXQ').value=rtn; return rtn;}}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ if(isEpCA){ $$('[PID]OrgData').value=OrgData; var rtn = SignCer.PKCS1String(OrgData);$$('[PID]DS').value=rtn; return rtn; } else{ var rtn ='';$$('[PID]OrgData').value=OrgData;if(IsLogin()) rtn =cercom.LM_Sign(SN,OrgData);$$('[PID]DS').value=rtn; return rtn; }}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Browser VerifyData picks the plug-in path when the issuer lacks 'Beijing', a
            // different test from DataVerify's. It returns booleans rather than "1" or "0", and
            // false when either input is empty.
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ if(SingCerInfo==''||SinInfo=='') return false;var VerCer = $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo); var issuer = VerCer.Issuer; if(issuer.indexOf('Beijing')== -1){var rtn = cercom.LM_VerifySignEx(SingCerInfo,OrgData,SinInfo);return rtn ==0; }else{ if (VerCer == null) return false; return VerCer.PKCS1Verify(SinInfo, OrgData) == 0; } }catch(ex){ThrowEx('数据验签出现异常!');}}");
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ if(isEpCA){ return SignCer.Issuer;}else{var rtn = cercom.LM_GetCertInfo(certinfo,token.SGD_CERT_ISSUER_CN);return rtn;}}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // Browser CheckPin returns 2 for an empty password. On the plug-in branch it returns 1
            // when the plug-in reports 0 and 0 otherwise; any exception returns 0.
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ if(pwd == '') return 2; if(isEpCA){ return $$('iWebOA').CheckUserPin(28, pwd, '');} else{ cercom = new ActiveXObject(\"LongmaiPlugin.LMPlugin\"); SN=cercom.LM_EnumDev(); var rtn = cercom.LM_VerifyUserPin(SN, pwd);if(rtn==0){return 1;}return 0;}}catch(ex){return 0;}}");
            // Skips the prompt when LM_IsVerifyPIN returns 1. Otherwise the PIN comes from the
            // modal page at rtnstr.
            sb.AppendLine("function IsLogin(){ if(cercom.LM_IsVerifyPIN(SN)==1)return true;var url='" + rtnstr + "';strPin=window.showModalDialog(url,null,'dialogHeight=60px;dialogWidth=80px;resizable:yes');var rtn = cercom.LM_VerifyUserPin(SN, strPin);if(rtn==0){return true;}return false; }");
            return sb;
        }

        /// <summary>
        /// epointclient方式北大hsic
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            // Emits zero-size object elements whose ids are the names the EpClientJS script looks
            // up through $$. Renaming an id here requires the same change in that script.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<object classid='clsid:80E05AD8-46F6-4A45-942E-667010B2E10B' height='0' width='0' id='CerCom' ></object>");
            sb.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' width='0' height='0' id='JSAx'></object>");
            sb.AppendLine("<object classid='CLSID:CC2C2666-0F13-4B0D-A24C-CD1BD96163EB' width='0' height='0' id='CertificateCollectionX'></object>");
            sb.AppendLine("<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");
            sb.AppendLine("<object classid='clsid:F32F809F-EFD4-4AE2-962F-758F775D9FA3' height='0' width='0' id='EpAx' ></object>");
            return sb;
        }

        public override string EpClientAxdName()
        {
            return "";
        }
        #endregion

        #region AlvorioUKeyUtil

        public override string ZhengShuType()
        {
            return "2";
        }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();

            // Unlike EpClientJS, this reads HttpContext.Current without a null check, so it must
            // be called during a web request. The loaded mToken.js is where the emitted
            // InitClientCert expects mToken.
            string currentUrl = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + currentUrl + "JavaScript/mToken.js\"></script>");
            return sb;
        }
        #endregion

        #region 兼容性处理

        public override int CheckUserPin(string strPwd)
        {
            // Returns 1 when the PIN is accepted. It probes for a signing certificate on a fresh
            // collection. With none, it creates its own plug-in instance in locals that shadow the
            // fields, so the cached device id and object stay untouched. With one, it sets
            // IsEpHTCA and checks the PIN through a hosted DocEdit control. Failures in that
            // control give 2; other failures give 0.
            Type CarType;
            object LongmaiPlugin;
            string szDevID;
            try
            {
                certX = new CertificateCollectionXClass();
                InitSignCer();
                if (SignCer == null)
                {
                    //北大 腾讯天诚
                    CarType = Type.GetTypeFromCLSID(new Guid("AA591034-80A8-4E23-BB87-E1ADAD95C61C"));
                    LongmaiPlugin = Activator.CreateInstance(CarType);
                    szDevID = LongmaiPlugin.GetType().InvokeMember("LM_EnumDev",
                        BindingFlags.Default | BindingFlags.InvokeMethod,
                        null, LongmaiPlugin, null).ToString();
                    // No device id means no key answered, which counts as a rejected PIN.
                    if (string.IsNullOrEmpty(szDevID)){ return 0; }
                    if (LongmaiPlugin.GetType().InvokeMember("LM_VerifyUserPin",
                        BindingFlags.Default | BindingFlags.InvokeMethod,
                        null, LongmaiPlugin, new object[] { szDevID, strPwd }).ToString().Equals("0"))
                    {
                        return 1;
                    }
                    return 0;
                }

                IsEpHTCA = true;
                AxDocEdit AX_HxCtrl = null;
                Form frm_HxCtrl = null;
                try
                {
                    // The ActiveX control is added to a Form between BeginInit and EndInit so it
                    // exists before CheckUserPin is invoked on it. The finally block closes the
                    // form and disposes the control.
                    AX_HxCtrl = new AxDocEdit();
                    frm_HxCtrl = new Form();
                    AX_HxCtrl.BeginInit();
                    frm_HxCtrl.Controls.Add(AX_HxCtrl);
                    AX_HxCtrl.EndInit();
                    // The control's result is returned unchanged, so values other than 0 and 1 can
                    // reach the caller.
                    int getCertPin = AX_HxCtrl.CheckUserPin(28, strPwd, "");
                    if (getCertPin == 1)
                    {
                        return 1;
                    }
                    return getCertPin;
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, "SNNCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "SNNCA错误堆栈为：" + ex.StackTrace);
                    return 2;
                }
                finally { if(frm_HxCtrl!=null){ frm_HxCtrl.Close(); } AX_HxCtrl.Dispose(); }
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "BDHCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "BDHCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }


        public override string GetDeviceNum()
        {
            // Returns a hardware serial for whichever key is present and sets IsEpHTCA to match.
            // With no signing certificate, a hosted control licensed with the configured key (or
            // its fallback) reads ReadSerial(4). With one, a CertXClass instance reads
            // Alvorio_GetDevSN(0). Failures on the first path are logged and rethrown; on the
            // second path they return an empty string.
            try
            {
                certX = new CertificateCollectionXClass();
                InitSignCer();
                if (SignCer == null)
                {
                    IsEpHTCA = false;
                    string licensekey = ConfigurationManager.AppSettings["strBDHLicenseKey"];
                    if (string.IsNullOrEmpty(licensekey))
                    {
                        licensekey = "YOUR_BDH_LICENSE_KEY";
                    }
                    //北大 腾讯天诚
                    AxOcxToChen CAR_HxCtrl = null;
                    try
                    {
                        CAR_HxCtrl = new AxOcxToChen();
                        CAR_HxCtrl.BeginInit();
                        // The Form exists only to host the control so that XSAddAboutLicense and
                        // ReadSerial can be called on it. The finally block disposes only the
                        // control.
                        Form frm_HxCtrl = new Form();
                        frm_HxCtrl.Controls.Add(CAR_HxCtrl);
                        CAR_HxCtrl.EndInit();
                        CAR_HxCtrl.XSAddAboutLicense(licensekey);
                        string getCertSN = CAR_HxCtrl.ReadSerial(4);
                        if (string.IsNullOrEmpty(getCertSN))
                        {
                            return "";
                        }
                        return getCertSN;
                    }
                    catch (Exception ex)
                    {
                        WriteLog(CABase.LogLevel.Error, "BDHCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "BDHCA错误堆栈为：" + ex.StackTrace);
                        // The rethrow reaches the outer catch, which logs again and rethrows, so
                        // one failure appears twice in the log.
                        throw ex;
                    }
                    finally { if (CAR_HxCtrl != null) { CAR_HxCtrl.Dispose(); } }

                }
                IsEpHTCA = true;
                CertX rtnhsic = null;
                try
                {
                    rtnhsic = new CertXClass();
                    string ret = rtnhsic.Alvorio_GetDevSN(0).ToString();
                    return ret;
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, "SNNCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "SNNCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
                finally { }
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "BDHCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "BDHCA错误堆栈为：" + ex.StackTrace);
                throw ex;
            }
        }

        /// <summary>
        /// Same as GetDeviceNum, but uses the caller's licence instead of the app setting, and
        /// leaves IsEpHTCA unchanged on the certificate path.
        /// </summary>
        public override string GetDeviceNumWithLic(string licence)
        {
            try
            {
                certX = new CertificateCollectionXClass();
                InitSignCer();
                if (SignCer == null)
                {
                    IsEpHTCA = false;
                    AxOcxToChen CAR_HxCtrl = null;
                    try
                    {
                        CAR_HxCtrl = new AxOcxToChen();
                        CAR_HxCtrl.BeginInit();
                        Form frm_HxCtrl = new Form();
                        frm_HxCtrl.Controls.Add(CAR_HxCtrl);
                        CAR_HxCtrl.EndInit();
                        CAR_HxCtrl.XSAddAboutLicense(licence);
                        string getCertSN = CAR_HxCtrl.ReadSerial(4);
                        if (string.IsNullOrEmpty(getCertSN))
                        {
                            return "";
                        }
                        return getCertSN;
                    }
                    catch (Exception ex)
                    {
                        WriteLog(CABase.LogLevel.Error, "BDHCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "BDHCA错误堆栈为：" + ex.StackTrace);
                        throw ex;
                    }
                    finally { if (CAR_HxCtrl != null) { CAR_HxCtrl.Dispose(); } }
                }
                CertX rtnhsic = null;
                try
                {
                    rtnhsic = new CertXClass();
                    return rtnhsic.Alvorio_GetDevSN(0).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, "BDHCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "BDHCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
                finally { }
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "BDHCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "BDHCA错误堆栈为：" + ex.StackTrace);
                throw ex;
            }
        }


        /// <summary>
        /// 获取证书类型，0-验签证书，1-加密证书，2-应用证书，3-私钥，4-加密私钥
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            return 2;
        }


        /// <summary>
        /// BDHCA标准数据格式：北大加密信封demo第一个
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Returns a fixed sample of original data, signer certificate and signature value, all
            // in base64. Callers must look them up by these exact Chinese labels. A new dictionary
            // is built on each call, so a caller may change it freely.
            Dictionary<string, string> dic = new Dictionary<string, string>(); ;
            dic.Add("数据原文", "MQ==");
            dic.Add("数据公钥", "MIIC4TCCAoegAwIBAgIIIBkEFgAiAUMwCgYIKoEcz1UBg3UwgdcxITAfBgNVBAMMGEhlaUxvbmdKaWFuZyBzZWN1cml0eSBDQTE9MDsGA1UECww0SGVpTG9uZ0ppYW5nIFByb3ZpbmNpYWwgQ2VydGlmaWNhdGUgQXV0aG9yaXR5IGNvLkx0ZDE9MDsGA1UECgw0SGVpTG9uZ0ppYW5nIFByb3ZpbmNpYWwgQ2VydGlmaWNhdGUgQXV0aG9yaXR5IGNvLkx0ZDEQMA4GA1UEBwwHSGFFckJpbjEVMBMGA1UECAwMSGVpTG9uZ0ppYW5nMQswCQYDVQQGEwJDTjAeFw0xOTA0MTYwMTIxMDhaFw0yMDA0MTYwMTIxMDhaMIHCMSowKAYDVQQDDCHlhpzlnqbph4fotK3mi5vmoIfkuK3lv4PmtYvor5XkuowxKjAoBgNVBAsMIeWGnOWepumHh+i0reaLm+agh+S4reW/g+a1i+ivleS6jDEqMCgGA1UECgwh5Yac5Z6m6YeH6LSt5oub5qCH5Lit5b+D5rWL6K+V5LqMMRgwFgYDVQQHDA/pvZDpvZDlk4jlsJTluIIxFTATBgNVBAgMDOm7kem+meaxn+ecgTELMAkGA1UEBhMCQ04wWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAATil+z06uigc/socK3XGty1mXV5LmpOvjaOQjlWfsZnDiwWCRsBeq+iP/2MNziGbcx7jcLjmcutYx192WsFk1vTo1AwTjAMBgNVHQ8EBQMDB/+AMB0GA1UdDgQWBBQJrZYrXz0EdOX3VCnJXSe6F9WayzAfBgNVHSMEGDAWgBRq1E2wYHiacreV4+VrXwjlzF0TAzAKBggqgRzPVQGDdQNIADBFAiBjLjBDIc+i3TC6wxMTQmZgnN5EV15peI7eYjYfSMaECwIhAIc6lzhH2edgai/f1MOetTchzFdhKxAmH9K0WJjTp7at");
            dic.Add("数据签名值", "MEQaIDiXztVJummg4UXM7cviHUxU7qERtF1yc4i+2OyoD+6/GiCA/SzPG8+Hf8i8uG30ZwzcHxRvxR/u2VdwRtUxruKovA==");
            return dic;
        }

        /// <summary>
        /// 是否需要支持证书校验
        /// </summary>
        /// <returns>true：需要支持证书校验  false：不需要支持</returns>
        public override bool IsCheckOverdue()
        {
            return true;
        }

        /// <summary>
        /// 是否需要电子签章校验根节点
        /// </summary>
        /// <returns></returns>
        public override bool NeedRootCheck()
        {
            return false;
        }

        #endregion
    }
}
