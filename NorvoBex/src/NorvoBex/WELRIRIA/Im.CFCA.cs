/*
 * Connects a certificate-token COM library to the CommonCA base class. CAInit creates one
 * certificate collection shared by both loaders. InitSignCer and InitEncCer each re-filter that
 * collection to load the signing or encryption certificate, and the accessor, signing, sealing and
 * opening methods load whichever certificate they need on first use. Verification builds a
 * certificate from base64 text, and the server path can hand off to a second COM object created by
 * CLSID and cached in signx. EpClientJS and EpClientObj emit browser script and object tags that
 * repeat the same loading on the client, keeping PIN and certificate state in script globals.
 * CAClose drops the collection and cached objects, so CAInit must run again before any method that
 * uses the collection without creating it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using AxIWEBOALib;
using AxOCXTOCHENLib;
using System.Windows.Forms;
using System.Reflection;
using System.Web.UI;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.IO;
using System.Data;
using AlvorioServiceSecurity;
using System.Configuration;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Windows;
using CertificateLib;
using ThoughtWorks.QRCode.Codec;

namespace NorvoBex.WELRIRIA
{   
    /// <summary>
    /// WELRIRIA驱动实现类
    /// </summary>
    class WELRIRIAImp : NorvoBex.CommonCA
    {
        // 定义CFCA的驱动包接口
        private CertificateLib.CertificateXClass SignCer;
        /// <summary>
        /// EncCer caches the encryption certificate, as SignCer above caches the signing one.
        /// CAInit and CAClose reset both to null, and every accessor reloads from the token when it
        /// finds null.
        /// </summary>
        private CertificateLib.CertificateXClass EncCer;
        /// <summary>
        /// One collection is shared by both loaders, by verification and by file-based sealing.
        /// Each loader overwrites its filter properties, so its state reflects whichever loader ran
        /// last.
        /// </summary>
        private CertificateLib.CertificateCollectionXClass CertificateCollectionX;

        private string pin = "";
        #region 实现Com组件方法
        public override int CAType()
        {
            return 155;
        }
        /// <summary>
        /// 检测pin的方式
        /// </summary>
        /// <returns></returns>
        public override int CheckPinLevel()
        {
            return 1;
        }
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="CAType"></param>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            // Clearing both cached certificates makes the next accessor reload from the token
            // through the newly created collection.
            SignCer = null;
            EncCer = null;
            try
            {
                // Success returns 1 without touching the token. If creating the COM collection
                // throws, the error is logged and 0 is returned, leaving the collection as it was.
                CertificateCollectionX = new CertificateCollectionXClass();
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("WELRIRIA驱动初始化异常：" + ex.Message + Environment.NewLine + "WELRIRIA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 获取控件progID
        /// </summary>
        /// <returns></returns>
        private string[] ProgIDS = new string[] { "42C168BC-7070-4734-8877-DA5C3447E7E2", "42C168BC-7070-4734-8877-DA5C3447E7E2" };
        /// <summary>
        /// Returns the shared array itself. Both entries are the same CLSID, which
        /// DataVerifyOnServer and the CAx object tag also use.
        /// </summary>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        /// <summary>
        /// 关闭驱动
        /// </summary>
        public override void CAClose()
        {
            // After this, InitSignCer, InitEncCer, DataVerify and the file branch of GetEncryptSK
            // need CAInit to run first; only DataVerifyOnServer recreates the collection on its
            // own.
            CertificateCollectionX = null;
            SignCer = null;
            EncCer = null;
            signx = null;
        }
        /// <summary>
        /// 获取证书颁发者
        /// </summary>
        /// <returns></returns>
        public override string GetIssuer()
        {
            // A configured AKSIssuer wins, and an unset or empty setting falls back to the
            // built-in list. The result feeds CF_Issuer_Contains both in the two loaders and in
            // the generated script.
            string issuer = ConfigurationManager.AppSettings["AKSIssuer"];
            if (string.IsNullOrEmpty(issuer))
            {
                issuer = "C=CN, O=CFCA OCA1|C=CN, O=CFCA SM2 OCA1";
            }
            return issuer;
        }
        /// <summary>
        /// Filters the shared collection to the configured issuers with key-usage value 32 and
        /// loads it. A Load result of 1 takes the first entry without prompting. A result of 0
        /// returns false and leaves SignCer unchanged. Any other result opens the library's
        /// selection dialog and stores what it returns. There is no try/catch, so COM errors reach
        /// the caller's handler.
        /// </summary>
        public bool InitSignCer()
        {
            // These settings persist on the shared collection, and InitEncCer rewrites every one
            // of them, differing only in key-usage value 16 instead of 32.
            CertificateCollectionX.ProviderModuleName = "SKF_APP_XS.dll";
            CertificateCollectionX.CryptoInterface = 3;
            CertificateCollectionX.Quiet = 1;
            CertificateCollectionX.CF_KeyUsage = 32;
            CertificateCollectionX.CF_Issuer_Contains = GetIssuer();

            int rtn = CertificateCollectionX.Load();
            if (rtn == 1)
            {
                SignCer = (CertificateXClass)CertificateCollectionX.GetAt(0);
            }
            else if (rtn == 0)
            {
                return false;
            }
            else
            {
                SignCer = (CertificateXClass)CertificateCollectionX.SelectCertificateDialog();
            }
            return true;
        }
        /// <summary>
        /// Runs the same load sequence as InitSignCer but with key-usage filter 16, storing the
        /// result in EncCer. Because the collection is shared, running one loader replaces the
        /// other's filter before the next Load.
        /// </summary>
        public bool InitEncCer()
        {
            CertificateCollectionX.ProviderModuleName = "SKF_APP_XS.dll";
            CertificateCollectionX.CryptoInterface = 3;
            CertificateCollectionX.Quiet = 1;
            CertificateCollectionX.CF_KeyUsage = 16;
            CertificateCollectionX.CF_Issuer_Contains = GetIssuer();
            int rtn = CertificateCollectionX.Load();
            if (rtn == 1)
            {
                EncCer = (CertificateXClass)CertificateCollectionX.GetAt(0);
            }
            else if (rtn == 0)
            {
                return false;
            }
            else
            {
                EncCer = (CertificateXClass)CertificateCollectionX.SelectCertificateDialog();
            }
            return true;
        }

        /// <summary>
        /// The parameters are not used; both certificates come from the token. The &amp;&amp;
        /// short-circuits, so if the signing load returns false the encryption certificate is never
        /// loaded and 0 is returned. An exception from either loader is logged and also yields 0.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                if (InitSignCer() && InitEncCer())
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
                ShowLog("WELRIRIA证书初始化异常：" + ex.Message + Environment.NewLine + "WELRIRIA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 获取证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // If loading found nothing, SignCer stays null and this property access throws,
                // which the catch turns into an empty string. The accessors below follow the same
                // pattern.
                return SignCer.SerialNumber;
            }
            catch (Exception ex)
            {
                ShowLog("WELRIRIA证书获取序列号异常：" + ex.Message + Environment.NewLine + "WELRIRIA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertUnitName()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                string friendlyName = SignCer.FriendlyName;
                // The greedy (.+) followed by a parenthesised digit run strips the last such
                // suffix. For example, 'Acme Ltd(123)' yields 'Acme Ltd', and 'Acme Ltd(123)_4'
                // also yields 'Acme Ltd' because only group 1 is kept. Names without such a suffix
                // pass through unchanged.
                Regex myReg = new Regex(@"(.+)(\(\d+\))", RegexOptions.IgnoreCase | RegexOptions.Compiled);
                MatchCollection myMC = myReg.Matches(friendlyName);
                if (myMC.Count > 0)
                {
                    friendlyName = myMC[0].Groups[1].Value;
                }
                return friendlyName;
            }
            catch (Exception ex)
            {
                ShowLog("WELRIRIA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "WELRIRIA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书有效期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                return SignCer.NotAfterSystemTime;
            }
            catch (Exception ex)
            {
                ShowLog("WELRIRIA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "WELRIRIA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// WhichDN is ignored; the signing certificate's issuer is returned whatever is asked for.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                return SignCer.Issuer;
            }
            catch (Exception ex)
            {
                ShowLog("WELRIRIA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "WELRIRIA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// This accessor has no try/catch, so a failed load throws to the caller; with no
        /// certificate it returns an empty string.
        /// </summary>
        public override string GetCertSubject()
        {
            if (SignCer == null)
            {
                InitSignCer();
            }
            return SignCer == null ? "" : SignCer.OrganizationCode;
        }
        public override string GetCertConext()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // Content is the signing certificate itself, the same property the generated
                // SignCert script writes into the PublicKey field.
                return SignCer.Content;
            }
            catch (Exception ex)
            {
                ShowLog("WELRIRIA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "WELRIRIA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 签名
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // nDigest is not used, and no PIN is supplied here, whereas the script's SignData
                // checks a PIN before calling PKCS1String.
                return SignCer.PKCS1String(strData);
            }
            catch (Exception ex)
            {
                ShowLog("WELRIRIA签名异常：" + ex.Message + Environment.NewLine + "WELRIRIA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 验签
        /// </summary>
        /// <param name="strOrgData"></param>
        /// <param name="strCer"></param>
        /// <param name="StrDs"></param>
        /// <returns></returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Only strOrgData, strCer and StrDs are used; the digest and server arguments are
                // ignored. The verifier is built through the shared collection, so CAInit must
                // have run.
                CertificateXClass verifyCer = (CertificateXClass)CertificateCollectionX.CreateCertificateBase64(strCer);

                // A PKCS1Verify result whose string form is "0" maps to "1". Every other result,
                // and any exception such as bad base64 in strCer, maps to "0".
                if (verifyCer.PKCS1Verify(StrDs, strOrgData).ToString() == "0")
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception ex)
            {
                ShowLog("WELRIRIA验签异常：" + ex.Message + Environment.NewLine + "WELRIRIA错误堆栈为：" + ex.StackTrace);
                return "0";
            }
        }
        #endregion

        /// <summary>
        /// COM object used only by DataVerifyOnServer. It is created on first need, reused across
        /// calls and cleared by CAClose.
        /// </summary>
        object signx = null;

        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                string result = "1";
                // Unlike DataVerify, this path creates the collection itself if CAInit never ran
                // or CAClose cleared it.
                if (CertificateCollectionX == null)
                {
                    CertificateCollectionX = new CertificateCollectionXClass();
                }
                CertificateXClass verifyCer = (CertificateXClass)CertificateCollectionX.CreateCertificateBase64(Cer);
                var rtn = verifyCer.PKCS1Verify(Ds, OrgDate);
                // Here a PKCS1Verify result of "0" returns "0"; any other result hands the data to
                // the COM verifier below.
                if (rtn.ToString() == "0")
                {
                    result = "0";
                }
                else
                {
                    if (signx == null)
                    {
                        // Created through late binding from its CLSID and kept in the field, so
                        // later calls reuse the same instance.
                        Type MyType = System.Type.GetTypeFromCLSID(new Guid("42C168BC-7070-4734-8877-DA5C3447E7E2"));
                        signx = Activator.CreateInstance(MyType);
                    }

                    // The licence is added again before every verification, and an unset or empty
                    // AKSLicenseKey falls back to a fixed value.
                    string lic = ConfigurationManager.AppSettings["AKSLicenseKey"];
                    if (string.IsNullOrEmpty(lic))
                    {
                        lic = "YOUR_LICENSE_KEY";
                    }
                    signx.GetType().InvokeMember("AddLicense",
                                               System.Reflection.BindingFlags.InvokeMethod,
                                               null, signx, new object[] { lic });

                    // ESSVerifyData receives the data, the signature and 0; the certificate string
                    // is not passed. A non-empty result that converts to true returns "0", false
                    // returns "1", and an empty result string returns "1". A null result, or one
                    // Convert.ToBoolean cannot handle, throws and ends in the catch.
                    object r = signx.GetType().InvokeMember("ESSVerifyData", System.Reflection.BindingFlags.InvokeMethod,
                                             null, signx, new object[] { OrgDate, Ds, 0 });
                    if (!string.IsNullOrEmpty(r.ToString()))
                    {
                        if (Convert.ToBoolean(r))
                        {
                            return "0";
                        }
                        else
                        {
                            return "1";
                        }
                    }
                    return "1";
                }
                return result;
            }
            catch (Exception ex)
            {
                // Errors on this path go to WriteLog at Error level rather than ShowLog, and the
                // method returns "1".
                WriteLog(CABase.LogLevel.Error, "WELRIRIA服务器验签异常：" + ex.Message + Environment.NewLine + "WELRIRIA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }
        /// <summary>
        /// 读取加密者的证书函数
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                if (EncCer == null)
                {
                    InitEncCer();
                }

                // Works like the signing accessors but with EncCer: a failed load leaves it null,
                // and the property access lands in the catch, which returns an empty string.
                return EncCer.Content;
            }
            catch (Exception ex)
            {
                ShowLog("WELRIRIA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "WELRIRIA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 通过证书加密
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCertPath"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string result = "";
            // A certificate file takes priority over the token. File.Exists returns false for
            // null, empty or missing paths, so those cases all go to the token branch.
            if (System.IO.File.Exists(strCertPath))
            {
                try
                {
                    ShowLog("\tWELRIRIA使用软证书加密");
                    // Strips the PEM armour and line breaks to leave bare base64. The header,
                    // footer and CRLF pairs go first, then any lone CR or LF left by other
                    // line-ending styles.
                    string strCert = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "")
                                                                            .Replace("-----END CERTIFICATE-----", "")
                                                                            .Replace("\r\n", "");
                    strCert = strCert.Replace("\r", "");
                    strCert = strCert.Replace("\n", "");
                    // Builds the certificate through the shared collection, so this branch also
                    // needs CAInit. The EnvSeal output is returned as given.
                    CertificateXClass fileCer = (CertificateXClass)CertificateCollectionX.CreateCertificateBase64(strCert);
                    result = fileCer.EnvSeal(strData);
                }
                catch (Exception ex)
                {
                    ShowLog("WELRIRIA证书公钥加密异常：" + ex.Message + Environment.NewLine + "WELRIRIA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                try
                {
                    ShowLog("\tWELRIRIA使用CA锁加密");
                    if (EncCer == null)
                    {
                        InitEncCer();
                    }
                    // Without a file, the token's encryption certificate seals the data. A failed
                    // load leaves EncCer null, and the catch returns an empty string.
                    result = EncCer.EnvSeal(strData);
                }
                catch (Exception ex)
                {
                    ShowLog("WELRIRIA读Key加密异常：" + ex.Message + Environment.NewLine + "WELRIRIA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            return result;
        }
        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                string result = "";
                if (EncCer == null)
                {
                    InitEncCer();
                }
                // EnvOpen yields base64 text, so an empty result returns an empty string before
                // any decoding is tried.
                var decrypted = EncCer.EnvOpen(strData);
                if (string.IsNullOrEmpty(decrypted))
                {
                    return "";
                }
                // The decoded bytes are read as UTF-8; for example "QUI=" gives bytes 0x41 0x42
                // and the text "AB". Invalid base64 throws FormatException, which the catch turns
                // into an empty string.
                byte[] outstr = Convert.FromBase64String(decrypted);
                result = Encoding.UTF8.GetString(outstr);
                return result;
            }
            catch (Exception ex)
            {
                ShowLog("WELRIRIA数据解密异常：" + ex.Message + Environment.NewLine + "WELRIRIA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 写网页中加载插件所需的JS
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            string cfcasignPage = "";

            // Outside a web request there is no HttpContext, and the PIN-page URL embedded in the
            // script stays empty.
            if (HttpContext.Current != null)
            {
                // An ApplicationPath of "/" trims to an empty prefix, giving
                // "/pages/pwd.htm?id=437", while "/App" gives "/App/pages/pwd.htm?id=437". The id
                // is the current millisecond, from 0 to 999.
                cfcasignPage = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id=" + DateTime.Now.Millisecond.ToString();
            }

            // The issuer and licence are inserted verbatim into single-quoted script literals,
            // with the same fallbacks as GetIssuer and DataVerifyOnServer.
            string issuer = GetIssuer();
            string lic = ConfigurationManager.AppSettings["AKSLicenseKey"];
            if (string.IsNullOrEmpty(lic))
            {
                lic = "YOUR_LICENSE_KEY";
            }

            // Script globals: SignCer and EncCer hold the client certificates, strPin caches the
            // PIN, and tempCertSN keeps the serial last seen by InitClientCert, which clears
            // strPin when the serial changes. The emitted InitSignCer and InitEncCer use 0x20 and
            // 0x10, equal to 32 and 16. Unlike the server loaders, they open the selection dialog
            // on any Load result other than 1, including 0. decode64 returns '' when the input
            // length is not a multiple of 4 or the input holds non-base64 characters.
            sb.AppendLine("var SignCer=null; var EncCer=null;var strPin='';var tempCertSN='';");
            //加密解密时用到转base64为string类型
            sb.AppendLine("function decode64(input){ var keyStr = \"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=\"; var output = ''; var chr1, chr2, chr3 = ''; var enc1, enc2, enc3, enc4 = ''; var i = 0; if (input.length % 4 != 0) { return ''; } var base64test = /[^A-Za-z0-9\\+\\/\\=]/g; if (base64test.exec(input)) { return '';} do { enc1 = keyStr.indexOf(input.charAt(i++)); enc2 = keyStr.indexOf(input.charAt(i++)); enc3 = keyStr.indexOf(input.charAt(i++)); enc4 = keyStr.indexOf(input.charAt(i++)); chr1 = (enc1 << 2) | (enc2 >> 4); chr2 = ((enc2 & 15) << 4) | (enc3 >> 2); chr3 = ((enc3 & 3) << 6) | enc4;  output = output + String.fromCharCode(chr1);  if (enc3 != 64) { output += String.fromCharCode(chr2); } if (enc4 != 64) { output += String.fromCharCode(chr3); } chr1 = chr2 = chr3 = '';enc1 = enc2 = enc3 = enc4 = ''; } while (i < input.length); return output;}");
            //初始化签名证书
            sb.AppendLine("function InitSignCer(){ try{$$('CertificateCollectionX').CryptoInterface = '3'; $$('CertificateCollectionX').ProviderModuleName = 'SKF_APP_XS.dll';$$('CertificateCollectionX').Quiet = 1; $$('CertificateCollectionX').CF_Issuer_Contains = '" + issuer + "';$$('CertificateCollectionX').CF_KeyUsage = 0x20; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);} else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}}catch(ex){ThrowEx('请安装最新版驱动程序后再次进行相关操作！');}}");
            //初始化加密证书
            sb.AppendLine("function InitEncCer(){ try{ $$('CertificateCollectionX').CryptoInterface = '3'; $$('CertificateCollectionX').ProviderModuleName = 'SKF_APP_XS.dll';$$('CertificateCollectionX').Quiet = 1; $$('CertificateCollectionX').CF_Issuer_Contains = '" + issuer + "';$$('CertificateCollectionX').CF_KeyUsage = 0x10; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}}catch(ex){ThrowEx('请安装最新版驱动程序后再次进行相关操作！');}}");

            //初始化证书
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{  InitSignCer();var rtnSN=SignCer.SerialNumber;if(tempCertSN==''||tempCertSN!=rtnSN) strPin = '';tempCertSN=rtnSN; InitEncCer(); return true; }catch(ex){ThrowEx('请安装最新版驱动程序后再次进行相关操作!');}}");
            //获取证书序列号
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{  var rtn = SignCer.SerialNumber;$$('[PID]SN').value=rtn;return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请安装最新版驱动程序后再次进行相关操作!');}}");
            //获取使用者
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{var rtn = SignCer.FriendlyName; rtn = rtn.replace(/(.+)(\\(\\d+\\))(_\\d+)?/g,'$1');$$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请安装最新版驱动程序后再次进行相关操作!');}}");
            //获取签名证书
            sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{  var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请安装最新版驱动程序后再次进行相关操作!');}}");
            //获取加密证书
            sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{  var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请安装最新版驱动程序后再次进行相关操作!');}}");
            //获取DeviceNum硬件号
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{if(SignCer.Issuer.indexOf('JSCA')>0){var denum = $$('JSKeySerial').gtKeySerial();$$('[PID]DeviceNum').value=denum; return denum;}var licensekey = '"+lic+"';try{$$('OcxToChen').XSAddAboutLicense(licensekey);}catch(e){} var QZInfo =$$('OcxToChen').ReadSerial(4); $$('[PID]DeviceNum').value=QZInfo; return QZInfo;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请安装最新版驱动程序后再次进行相关操作!');}}");
            //获取CertSubjectKeyID证书主题密钥标识符
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{  var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请安装最新版驱动程序后再次进行相关操作!');}}");
            //获取有效期
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请安装最新版驱动程序后再次进行相关操作!');}}");
            //获取签章版本
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ try{$$('OcxToChen').XSAddAboutLicense('" + lic + "');}catch(e){}var rtn = $$('OcxToChen').ReadSealInfo(); $$('[PID]QZ').value=rtn; return rtn; }catch(ex){ThrowEx('请安装最新版驱动程序后再次进行相关操作!');}}");
            //签名数据
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{$$('[PID]OrgData').value=OrgData;var url='" + cfcasignPage + "'; if(strPin==''||strPin == undefined){ strPin=window.showModalDialog(url,null,'dialogHeight=60px;dialogWidth=80px;resizable:yes');} if(strPin!=undefined){var setres = $$('CertificateCollectionX').VerifyUserPin(strPin);if(setres == 1&&strPin!=undefined) {strPin='';alert('密码错误');return '';}}var rtn = SignCer.PKCS1String(OrgData);if(rtn==''){var msg = SignCer.LastError;if(msg==167772184){alert('密码错误!');}if(msg==167772185){alert('密码已锁死!');}} $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名异常，请安装最新版驱动程序后再次进行相关操作!');}}");
            //验证数据
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ if(SingCerInfo==''||SinInfo=='') return false; var VerCer = $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo);var rtn = VerCer.PKCS1Verify(SinInfo, OrgData); if(rtn!= 0){ return this.VerifyData1(OrgData, SingCerInfo, SinInfo); } else return true;}catch(ex){ThrowEx('请安装最新版驱动程序后再次进行相关操作!');}}");
            //加密数据
            sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{InitEncCer();return EncCer.EnvSeal(OrgData); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            //解密数据
            sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData){try{ if(JiaMiData =='') return '';var rtn = '';InitEncCer();var url='/PDFDemo/pages/pwd.htm?id=986';if(strPin==''||strPin == undefined){ strPin=window.showModalDialog(url,null,'dialogHeight=60px;dialogWidth=80px;resizable:yes');} if(strPin!=undefined){var setres = $$('CertificateCollectionX').VerifyUserPin(strPin);if(setres == 1&&strPin!=undefined) {strPin='';alert('密码错误');return '';}}rtn = EncCer.EnvOpen(JiaMiData); if(rtn == ''){ return this.Decrypt1(JiaMiData);} else{rtn = decode64(rtn); return rtn;}} catch(ex){ThrowEx('解密异常，请安装最新版驱动程序后再次进行相关操作！');}}");
            // DecryptByJSCA drives the JsEnDecrypt object: a return code of 0 yields its
            // B64SessionKey property, and any other code is thrown and reported through ThrowEx.
            sb.AppendLine("function DecryptByJSCA(JiaMiData){try{$$('JsEnDecrypt').Debug_=0;$$('JsEnDecrypt').B64SessionKey=JiaMiData;var rtn=$$('JsEnDecrypt').gtDecryptSessionKey();if(rtn==0){return $$('JsEnDecrypt').B64SessionKey;}else{throw(new Error(-1,rtn));}}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
            //获取签名证书颁发者
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return SignCer.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            //验证密码
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { if(pwd==''){return 2;}try{ rtn = $$('CertificateCollectionX').VerifyUserPin(pwd);if(rtn==0){strPin = pwd;return 1;}else{ strPin = '';return 0;}}catch(ex){ThrowEx('密码缓存异常，请安装最新版驱动程序后再次进行相关操作!');}}");


            //解密
            sb.AppendLine("EpCaObj.prototype.Decrypt1 = function (JiaMiData) {try{ $$('CAx').AddLicense('YOUR_LICENSE_KEY'); var rtn = $$('CAx').ESSEnvelopDecData(JiaMiData, 0);  return rtn; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
            //验证
            sb.AppendLine("EpCaObj.prototype.VerifyData1 = function (OrgData, SingCerInfo, SinInfo) {try{ $$('CAx').AddLicense('YOUR_LICENSE_KEY'); return $$('CAx').ESSVerifyData(OrgData, SinInfo, 0);}catch(ex){ThrowEx('数据验签出现异常!');}}");

            // In the script, SignData and Decrypt prompt for a PIN only while strPin is empty, and
            // treat a VerifyUserPin result of 1 as wrong, clearing the cache. CheckPin returns 2
            // for an empty PIN. It caches the PIN and returns 1 when VerifyUserPin gives 0, and
            // otherwise clears the cache and returns 0. VerifyData and Decrypt fall back to CAx
            // through VerifyData1 and Decrypt1 on a non-zero verify result or an empty EnvOpen
            // result. DeviceNum takes the JSKeySerial path only when 'JSCA' appears after position
            // 0 of the issuer.
            return sb;
        }
        /// <summary>
        /// 写加载的控件
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // The id attributes match the names the script looks up with $$:
            // CertificateCollectionX, OcxToChen and CAx. Each object is drawn at zero size.
            sb.AppendLine("<object classid='clsid:68210AC9-5DD1-45E1-AAC8-631FCB554570' width='0' height='0' id='CertificateCollectionX'></object>");
            sb.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='OcxToChen'></object>");
            sb.AppendLine("<object classid='clsid:42C168BC-7070-4734-8877-DA5C3447E7E2' width='0' height='0' id='CAx' ></object>");
            return sb;
        }
        public override StringBuilder EpClientJS4JS()
        {
            //没有用到JS4JS  直接返回空
            return new StringBuilder();
        }
        /// <summary>
        /// 获取加载控件所需的axdname
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            return "";
        }
        /// <summary>
        /// 驱动密码验证
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            AxDocEdit m_docEdit = null;
            Form f = null;
            try
            {
                m_docEdit = new AxDocEdit();
                f = new Form();
                ((System.ComponentModel.ISupportInitialize)(m_docEdit)).BeginInit();
                f.Controls.Add(m_docEdit);
                ((System.ComponentModel.ISupportInitialize)(m_docEdit)).EndInit();
                // Only a control result of 1 gives 1 and any other result gives 0; an exception is
                // logged and gives 2.
                if (m_docEdit.CheckUserPin(19, strPwd, "USBKey SKF CSP For XS Provider") == 1)
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "WELRIRIA驱动密码校验失败：" + ex.Message + Environment.NewLine + "WELRIRIA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
            finally
            {
                // The Form is closed and the wrapper disposed on every exit path, including the
                // error path.
                if (f != null)
                {
                    f.Close();
                }
                if (m_docEdit != null)
                {
                    m_docEdit.Dispose();
                }
            }
        }
        
        public override int GetCerType()
        {
            return 1;
        }
        /// <summary>
        /// 获取介质硬件号
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            AxOcxToChen m_axocx = null;
            Form f = null;
            // Uses a fixed licence; GetDeviceNumWithLic runs the same sequence with one supplied
            // by the caller.
            string lic = "YOUR_LICENSE_KEY";
            try
            {
                m_axocx = new AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(m_axocx)).BeginInit();
                f = new Form();
                f.Controls.Add(m_axocx);
                ((System.ComponentModel.ISupportInitialize)(m_axocx)).EndInit();
                m_axocx.XSAddAboutLicense(lic);
                // The result of ReadSerial(4) is returned as read, except that null becomes an
                // empty string.
                string rtn = m_axocx.ReadSerial(4);
                m_axocx.Dispose();
                if (rtn == null)
                {
                    rtn = "";
                }
                return rtn;
            }
            catch (Exception ex)
            {
                // Unlike most methods here, failures are logged and rethrown rather than turned
                // into an empty or zero result.
                WriteLog(CABase.LogLevel.Error, "WELRIRIA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "WELRIRIA错误堆栈为：" + ex.StackTrace);
                throw ex;
            }
            finally
            {
                if (f != null)
                {
                    f.Close();
                }
                m_axocx.Dispose();
            }
        }
        /// <summary>
        /// 使用指定许可获取介质硬件号
        /// </summary>
        /// <param name="lic"></param>
        /// <returns></returns>
        public override string GetDeviceNumWithLic(string lic)
        {
            AxOcxToChen m_axocx = null;
            Form f = null;
            try
            {
                m_axocx = new AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(m_axocx)).BeginInit();
                f = new Form();
                f.Controls.Add(m_axocx);
                ((System.ComponentModel.ISupportInitialize)(m_axocx)).EndInit();
                // The licence comes from the caller; otherwise this matches GetDeviceNum,
                // including rethrowing on error.
                m_axocx.XSAddAboutLicense(lic);
                string rtn = m_axocx.ReadSerial(4);
                m_axocx.Dispose();
                if (rtn == null)
                {
                    rtn = "";
                }
                return rtn;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "WELRIRIA读取硬件介质号异常：" + ex.Message + Environment.NewLine + "WELRIRIA错误堆栈为：" + ex.StackTrace);
                throw ex;
            }
            finally
            {
                if (f != null)
                {
                    f.Close();
                }
                m_axocx.Dispose();
            }
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // Returns a fixed three-entry sample whose keys label original data, certificate and
            // signature value. The values are constant base64 text, and the method reads no state.
            return new Dictionary<string, string>()
            {
                {"数据原文","MQ=="},
                {"数据公钥","MIIEJDCCAwygAwIBAgIFETkRZYUwDQYJKoZIhvcNAQEFBQAwITELMAkGA1UEBhMCQ04xEjAQBgNVBAoTCUNGQ0EgT0NBMTAeFw0xNzEyMTkwODQ1NDhaFw0yMjEyMTkwODQ1NDhaMIGPMQswCQYDVQQGEwJjbjESMBAGA1UEChMJQ0ZDQSBPQ0ExMRQwEgYDVQQLEwtzaGFyZXN1bnNtMjEbMBkGA1UECxMSQnVzaW5lc3MgQ3VzdG9tZXJzMTkwNwYDVQQDDDAwNDFAMDUxMjUwMTE5NzIwMzAzNTE3MkDmtYvor5XkuKrkurrkuIlAMDAwMDAwMDMwggEiMA0GCSqGSIb3DQEBAQUAA4IBDwAwggEKAoIBAQC7M4IJ+v/Ttw7eaDQDUhifKdhiHhPkCrBJOtQlLsUrbUf4TZBjPT4pQoQmE+VgtQysOZeWQv6mWyDVHq+rCzUO3s6T6aQu5HL/yg3/eAG8/gKnuRr/e1rdUnJ7L44mxfX6Jzr/8QkuhFnQxxLMOgPvuMhgzo9d+gqeUEsloscxdaUU4EL7glu270aefPlYqUwgrtQUSZiHDVHO/aMzYWQBQJtoZndj+UeOmIT+S0bOepMuhSgr/Yw5gaBycQLBAbfzV8DvL9v4uIjLc+Ghxww8e6uPhOaoPuySXadeDbg6wTU6rnWpGKMO2gZGqMY/TrghBFTWruBejci7TCfayJodAgMBAAGjgfMwgfAwHwYDVR0jBBgwFoAU0dvpiILl3RqPTKoAjL588qsb9tkwSAYDVR0gBEEwPzA9BghggRyG7yoBATAxMC8GCCsGAQUFBwIBFiNodHRwOi8vd3d3LmNmY2EuY29tLmNuL3VzL3VzLTE0Lmh0bTA4BgNVHR8EMTAvMC2gK6AphidodHRwOi8vY3JsLmNmY2EuY29tLmNuL1JTQS9jcmwxMTc2OS5jcmwwCwYDVR0PBAQDAgPIMB0GA1UdDgQWBBSviwFXOY5+xqFpilEnCC5BZZjlCTAdBgNVHSUEFjAUBggrBgEFBQcDAgYIKwYBBQUHAwQwDQYJKoZIhvcNAQEFBQADggEBAEY3dDdaAvkTiItB7su8dOWg5ISJbT/I7Al3o/5MMbfUVizTSK/Inp2Z93hi2TM0fzWU3/mAtJkC2gwjyPkIxpfbEYX66CQcXGqU8crsPDdiUuAhqNhgqT7X7NI61OGew3DZIQvPxudUu6mfNzxPOXWdaDR0hIa7N2Lr3ekMWqoWCWrkcw5zBdOe4A1eYpDngrw+hleRPCzmjVc2tPMsa7ZHtpGfRRdBOPcarOoDdYrBbaAiil0znv7rFuqrHl6gtfvuz44bXCAVZbiLfex+vTpTwMMl+WAYcOdbT9BOjxCuxWXwjMCsEhPRcgsfp839JgeEYsBGE35iPqJlbhrDIAY="},
                {"数据签名值","MIIF5QYJKoZIhvcNAQcCoIIF1jCCBdICAQExDzANBgkqhkiG9w0BAQUFADA3BgkqhkiG9w0BBwGgKgQoMjlDQUU3NDA1NjFGMDJFRkVGNEQwNUFBNTFGNEEwMkRERjIzNjZGRKCCBCgwggQkMIIDDKADAgECAgURORFlhTANBgkqhkiG9w0BAQUFADAhMQswCQYDVQQGEwJDTjESMBAGA1UEChMJQ0ZDQSBPQ0ExMB4XDTE3MTIxOTA4NDU0OFoXDTIyMTIxOTA4NDU0OFowgY8xCzAJBgNVBAYTAmNuMRIwEAYDVQQKEwlDRkNBIE9DQTExFDASBgNVBAsTC3NoYXJlc3Vuc20yMRswGQYDVQQLExJCdXNpbmVzcyBDdXN0b21lcnMxOTA3BgNVBAMMMDA0MUAwNTEyNTAxMTk3MjAzMDM1MTcyQOa1i+ivleS4quS6uuS4iUAwMDAwMDAwMzCCASIwDQYJKoZIhvcNAQEBBQADggEPADCCAQoCggEBALszggn6/9O3Dt5oNANSGJ8p2GIeE+QKsEk61CUuxSttR/hNkGM9PilChCYT5WC1DKw5l5ZC/qZbINUer6sLNQ7ezpPppC7kcv/KDf94Abz+Aqe5Gv97Wt1ScnsvjibF9fonOv/xCS6EWdDHEsw6A++4yGDOj136Cp5QSyWixzF1pRTgQvuCW7bvRp58+VipTCCu1BRJmIcNUc79ozNhZAFAm2hmd2P5R46YhP5LRs56ky6FKCv9jDmBoHJxAsEBt/NXwO8v2/i4iMtz4aHHDDx7q4+E5qg+7JJdp14NuDrBNTqudakYow7aBkaoxj9OuCEEVNau4F6NyLtMJ9rImh0CAwEAAaOB8zCB8DAfBgNVHSMEGDAWgBTR2+mIguXdGo9MqgCMvnzyqxv22TBIBgNVHSAEQTA/MD0GCGCBHIbvKgEBMDEwLwYIKwYBBQUHAgEWI2h0dHA6Ly93d3cuY2ZjYS5jb20uY24vdXMvdXMtMTQuaHRtMDgGA1UdHwQxMC8wLaAroCmGJ2h0dHA6Ly9jcmwuY2ZjYS5jb20uY24vUlNBL2NybDExNzY5LmNybDALBgNVHQ8EBAMCA8gwHQYDVR0OBBYEFK+LAVc5jn7GoWmKUScILkFlmOUJMB0GA1UdJQQWMBQGCCsGAQUFBwMCBggrBgEFBQcDBDANBgkqhkiG9w0BAQUFAAOCAQEARjd0N1oC+ROIi0Huy7x05aDkhIltP8jsCXej/kwxt9RWLNNIr8ienZn3eGLZMzR/NZTf+YC0mQLaDCPI+QjGl9sRhfroJBxcapTxyuw8N2JS4CGo2GCpPtfs0jrU4Z7DcNkhC8/G51S7qZ83PE85dZ1oNHSEhrs3Yuvd6QxaqhYJauRzDnMF057gDV5ikOeCvD6GV5E8LOaNVza08yxrtke2kZ9FF0E49xqs6gN1isFtoCKKXTOe/usW6qseXqC1++7PjhtcIBVluIt97H69OlPAwyX5YBhw51tP0E6PEK7FZfCMwKwSE9FyCx+nzf0mB4RiwEYTfmI+omVuGsMgBjGCAVUwggFRAgEBMCowITELMAkGA1UEBhMCQ04xEjAQBgNVBAoTCUNGQ0EgT0NBMQIFETkRZYUwDQYJKoZIhvcNAQEFBQAwDQYJKoZIhvcNAQEBBQAEggEAfmP0hw8SaYYIX708k9JZsyrYBrG7yge2CvHih0z+v0EZomuJTJ6wpbp75LNqG46EkKrgz2V9GOyntHPARCdP/6MkwPFxw3NGwptV/1qulk5k9b8w6qi1CDuqyO9p96vVAwh8ZhiQP9nMQISZXuBI11XpXRyuuwEEXQIViQW9RnEznM0zXcMkVctg/XUkwjmHeFRBsIA52+JNpfQtFS54e8kNLijiZNKse+xSXWEYzjzVf6c7r++k890L7jWQIcuddhgFZkMmicayiRfObXfVfX8Wo7CRtprYPJbIyPttPmdIJWhjL49Tj5CapjTcKFG8b+AUdH4ATuoX3OAKPwCXGA=="}
            };
        }
    }
}
