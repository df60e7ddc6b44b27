/*
 * Wraps a COM certificate toolkit so that a signing certificate and an encryption certificate can
 * be loaded and then used. The certificates are picked by filtering one shared collection on
 * issuer text and key usage, then used to sign, verify, encrypt and decrypt strings, to read
 * certificate fields and to emit browser markup. CAInit must create the shared collection before
 * CertInit loads both certificates and runs CheckCert on the signing one. Most getters load the
 * signing or encryption certificate on demand when the cached field is null. Decryption falls back
 * to a second toolkit that decrypts delimiter-separated chunks. Failures are logged and returned
 * as "", "0", 0 or false rather than thrown.
 */
using System;
using System.IO;
using System.Windows.Forms;
using HSICCERTXLib;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using System.Collections.Generic;
using System.Text;
using EpCertToolLib;
using BCStandardDataLib;
using NorvoBex;
using BCDataLib;
using System.ComponentModel;
using System.Data;
using Microsoft.Win32;
using System.Windows.Forms.VisualStyles;
using CaContracts;

namespace CertificateService2
{
    /// <summary>
    /// Holds five COM certificate objects. They stay null until CAInit, InitDecryptCollection and
    /// the Load methods fill them, and every operation below reads them.
    /// </summary>
    class CertificateProvider13 : NorvoBex.CommonCA
    {
        #region 证书实例
        /// <summary>
        /// Signing certificate cached by LoadSignCertificate. The getters, SignData and CheckCert
        /// reuse it once it is set.
        /// </summary>
        private EpCertToolLib.CertificateX oCertVerify;  // 验证签名证书
        /// <summary>
        /// Encryption certificate cached by LoadEncryptCertificate. Several methods call that
        /// loader again on every use, so this field is replaced each time.
        /// </summary>
        private EpCertToolLib.CertificateX oCertEncrypt; // 加密证书
        /// <summary>
        /// One collection serves both loaders, so each load must rewrite every filter it depends on
        /// before calling Load.
        /// </summary>
        private EpCertToolLib.CertificateCollectionX oCertCollection; //CSP证书集合
        /// <summary>
        /// Used only by the decryption fallback. It is filled by LoadDecryptCertificate and is left
        /// untouched by CAClose.
        /// </summary>
        private CertificateLib.CertificateXClass oDecryptCert;
        /// <summary>
        /// Created by InitDecryptCollection. LoadDecryptCertificate dereferences it, so that method
        /// must run first.
        /// </summary>
        private CertificateLib.CertificateCollectionXClass oDecryptCollection;
        #endregion

        /// <summary>
        /// Returns the fixed type code this provider reports through the base class.
        /// </summary>
        public  override int CAType()
        {
            return 325;
        }

        /// <summary>
        /// CA初始化
        /// </summary>
        /// <param name="iType"></param>
        /// <returns></returns>
        public override int CAInit(int iType)
        {
            // iType is not used. Creating the COM collection throws if the toolkit cannot be
            // instantiated, and that failure is logged and reported as 0.
            try
            {
                // The signing and encryption loaders and the file branch of GetEncryptSK
                // dereference this field. Without this call, their null dereference is caught
                // inside them and reads as a failure.
                oCertCollection = new EpCertToolLib.CertificateCollectionX();
                return 1;
            }
            catch (System.Exception error)
            {
                ShowLog("开启捷诚工具失败(可能后台没有实现该方法)：" + error.Message + Environment.NewLine + "调用堆栈：" + error.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 解密证书
        /// </summary>
        /// <returns></returns>
        public  int InitDecryptCollection()
        {
            // Same pattern for the second toolkit. GetDecryptSK calls it right before
            // DecryptChunks, so each fallback starts with a new collection.
            try
            {
                oDecryptCollection = new CertificateLib.CertificateCollectionXClass();
                return 1;
            }
            catch (System.Exception error)
            {
                WriteLog(LogLevel.Error, "开启捷诚工具失败(可能后台没有实现该方法)：" + error.Message + Environment.NewLine + "调用堆栈：" + error.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获取控件id
        /// </summary>
        /// <returns></returns>
        public  override string[] GetProgID()
        {
            // Returns a two-element array whose first entry is empty.
            string[] sPath = { "", "csharp" };
            return sPath;
        }

        /// <summary>
        /// 关闭CAtool
        /// </summary>
        public  override void CAClose()
        {
            // Drops the shared collection and both cached certificates. A later lazy load then
            // fails inside its own try, because the collection is null, so getters such as
            // GetCertSN return "" until CAInit runs again.
            oCertCollection = null;
            oCertVerify = null;
            oCertEncrypt = null;
        }

        /// <summary>
        /// 获取颁发者
        /// </summary>
        /// <returns></returns>
        public  override string GetIssuer()
        {
            // The "iss" app setting overrides the built-in issuer text, and a missing or empty
            // setting falls back to it. The value is used as an issuer substring filter by all
            // three loaders and is also inserted into the script from EpClientJS.
            string iss = System.Configuration.ConfigurationManager.AppSettings["iss"];
            if (string.IsNullOrEmpty(iss))
            {
                iss = "中国电信集团CA|中国电信集团";
            }
            return iss;
        }

        /// <summary>
        /// 获取签名数字证书
        /// </summary>
        /// <returns></returns>
        public  bool LoadSignCertificate()
        {
            try
            {
                // Every filter is set again here because LoadEncryptCertificate sets key usage 16
                // on this same object. The key usage 32 below is what separates signing
                // certificates from encryption ones.
                oCertCollection.Quiet = 1;
                oCertCollection.CryptoInterface = 3;
                oCertCollection.ProviderModuleName = "grxAuthHsmMgr.dll";
                oCertCollection.CF_KeyUsage = 32;
                oCertCollection.CF_Issuer_Contains = GetIssuer();
                // Load returns the number of matching certificates. With 0 the method returns
                // false, with 1 it takes that certificate, and with 2 or more the user picks one.
                int iNum = oCertCollection.Load();
                if (iNum == 0)
                {
                    return false;
                }
                if (iNum == 1)
                {
                    oCertVerify = oCertCollection.GetAt(0);
                    oCertVerify.Quiet = 1;
                    return true;
                }
                // With two or more matches the toolkit's selection dialog supplies the
                // certificate. It then gets the same Quiet setting as in the single-match case.
                oCertVerify = oCertCollection.SelectCertificateDialog();
                oCertVerify.Quiet = 1;
                return true;
            }
            catch (Exception)
            {
                // A COM failure becomes false. Because nothing clears the field, oCertVerify keeps
                // whatever value it held before the failing step.
                return false;
            }
        }

        /// <summary>
        /// 获取加密数字证书
        /// </summary>
        /// <returns></returns>
        public  bool LoadEncryptCertificate()
        {
            // Mirrors LoadSignCertificate on the same shared collection, but filters on key usage
            // 16 and stores the result in oCertEncrypt.
            try
            {
                //1.CSP加密证书
                oCertCollection.Quiet = 1;
                oCertCollection.CryptoInterface = 3;
                oCertCollection.ProviderModuleName = "grxAuthHsmMgr.dll";
                oCertCollection.CF_KeyUsage = 16;
                oCertCollection.CF_Issuer_Contains = GetIssuer();
                int iNum = oCertCollection.Load();
                //1.1.如果个数等于0，推出。
                if (iNum == 0)
                {
                    // A zero count returns false but leaves any previously loaded oCertEncrypt in
                    // place.
                    return false;
                }

                //1.2.如果个数等于1，直接赋值
                if (iNum == 1)
                {
                    oCertEncrypt = oCertCollection.GetAt(0);
                    oCertEncrypt.Quiet = 1;
                    return true;
                }

                //1.3.如果个数大于1，弹出对话框
                oCertEncrypt = oCertCollection.SelectCertificateDialog();
                oCertEncrypt.Quiet = 1;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 证书初始化
        /// </summary>
        /// <param name="iType"></param>
        /// <param name="sAppID"></param>
        /// <param name="sPIN"></param>
        /// <returns></returns>
        public  override int CertInit(int iType, string sAppID, string sPIN)
        {
            // iType, sAppID and sPIN are not used. The && short-circuits, so the encryption
            // certificate is not loaded when the signing load fails. Success needs both loads plus
            // CheckCert returning "1", which checks the signing certificate just cached.
            try
            {
                if (LoadSignCertificate() && LoadEncryptCertificate())
                {
                    //判断证书是否符合规范， 
                    string sCheck0 = CheckCert();
                    if (sCheck0 == "1")
                    {
                        return 1;
                    }
                }
                return 0;
            }
            catch (Exception error)
            {
                ShowLog("用户黑名单认证失败：" + error.Message + Environment.NewLine + "调用堆栈：" + error.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获取签名证书序列号
        /// </summary>
        /// <returns>序列号</returns>
        public  override string GetCertSN()
        {
            // Lazy-load pattern shared by most getters. If the load fails, oCertVerify stays null
            // and the property access throws, which is caught here and returned as "".
            try
            {
                if (oCertVerify == null)
                {
                    LoadSignCertificate();
                }
                return oCertVerify.SerialNumber;
            }
            catch (System.Exception error)
            {

                ShowLog("获取序列号失败：" + error.Message + Environment.NewLine + "调用堆栈：" + error.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Chooses a unit name from the signing certificate by running issuer and subject tests in
        /// order, and only the first matching branch runs. If no branch yields text, the
        /// certificate's friendly name is returned instead.
        /// </summary>
        public  override string GetCertUnitName()
        {
            try
            {
                string certName = "";
                // The certificate is rebuilt by the framework from the UTF-8 bytes of the
                // toolkit's Content string, so Content must be text the X509Certificate2 byte
                // constructor accepts.
                X509Certificate2 cert = new X509Certificate2(Encoding.UTF8.GetBytes(GetCertConext()));
                // For subjects carrying both registration markers, the name comes from the
                // extension with this OID. Its raw bytes are decoded as UTF-8 and the first two
                // characters are dropped. Where several such extensions exist, the last one wins.
                if (cert.Subject.Contains("注册类型:十八位统一社会信用代码") && cert.Subject.Contains("注册号"))
                {
                    X509ExtensionEnumerator extensions = cert.Extensions.GetEnumerator();
                    while (extensions.MoveNext())
                    {
                        X509Extension extension = extensions.Current;
                        if (extension.Oid.Value == "1.2.156.10260.4.1.2")
                        {
                            certName = Encoding.UTF8.GetString(extension.RawData);
                            certName = certName.Substring(2);
                        }
                    }
                }
                else if (cert.Issuer.Contains("中国电信集团有限公司") && cert.Subject.Contains("客户名称|客户编码"))
                {
                    X509ExtensionEnumerator extensions = cert.Extensions.GetEnumerator();
                    while (extensions.MoveNext())
                    {
                        X509Extension extension = extensions.Current;

                        if (cert.Subject.Contains("CN="))
                        {

                            // Splitting on ',' and trimming turns "CN=Foo, O=Bar" into "CN=Foo"
                            // and "O=Bar". Substring after the first '=' then gives "Foo". A value
                            // that itself contains a comma is cut at that comma.
                            foreach (var signSubJect in cert.Subject.Split(','))
                            {
                                if (signSubJect.Trim().StartsWith("CN="))
                                {
                                    certName = signSubJect.Trim().Substring(signSubJect.Trim().IndexOf("=") + 1);
                                }
                            }
                        }
                    }
                }
                else if (cert.Issuer.Contains("中国电信集团有限公司"))
                {
                    X509ExtensionEnumerator extensions = cert.Extensions.GetEnumerator();
                    while (extensions.MoveNext())
                    {
                        X509Extension extension = extensions.Current;
                        if (extension.Oid.Value == "2.5.29.2" && cert.Subject.Contains("O="))
                        {
                            foreach (var signSubJect in cert.Subject.Split(','))
                            {
                                if (signSubJect.Trim().StartsWith("O="))
                                {
                                    certName = signSubJect.Trim().Substring(signSubJect.Trim().IndexOf("=") + 1);
                                }
                            }
                        }
                    }
                }
                else if (cert.Issuer.Contains("中国联合网络通信有限公司") && cert.Subject.Contains("客户名称|客户编码"))
                {
                    X509ExtensionEnumerator extensions = cert.Extensions.GetEnumerator();
                    while (extensions.MoveNext())
                    {
                        X509Extension extension = extensions.Current;

                        if (cert.Subject.Contains("CN="))
                        {

                            foreach (var signSubJect in cert.Subject.Split(','))
                            {
                                if (signSubJect.Trim().StartsWith("CN="))
                                {
                                    certName = signSubJect.Trim().Substring(signSubJect.Trim().IndexOf("=") + 1);
                                }
                            }
                        }
                    }
                }
                else if (cert.Issuer.Contains("中国联合网络通信有限公司"))
                {
                    X509ExtensionEnumerator extensions = cert.Extensions.GetEnumerator();
                    while (extensions.MoveNext())
                    {
                        X509Extension extension = extensions.Current;

                        if (cert.Subject.Contains("O="))
                        {

                            foreach (var signSubJect in cert.Subject.Split(','))
                            {
                                if (signSubJect.Trim().StartsWith("O="))
                                {
                                    certName = signSubJect.Trim().Substring(signSubJect.Trim().IndexOf("=") + 1);
                                }
                            }
                        }
                    }
                }
                else
                {

                    // Fallback for other issuers: the CN is used only when the extension with this
                    // OID decodes, as UTF-8, to text containing "Enterprise Certification". The
                    // last such extension is the one read.
                    string enterprise = "";
                    X509ExtensionEnumerator extensions = cert.Extensions.GetEnumerator();
                    while (extensions.MoveNext())
                    {
                        X509Extension extension = extensions.Current;
                        if (extension.Oid.Value == "1.3.6.1.4.1.2555.2.2.3")
                        {
                            enterprise = Encoding.UTF8.GetString(extension.RawData);
                        }
                    }
                    if (enterprise.Contains("Enterprise Certification"))
                    {
                        foreach (var signSubJect in cert.Subject.Split(','))
                        {
                            if (signSubJect.Trim().StartsWith("CN="))
                            {
                                certName = signSubJect.Trim().Substring(signSubJect.Trim().IndexOf("=") + 1);
                            }
                        }
                    }
                }
                // An empty result from every branch falls back to GetCertCompany, which returns
                // the toolkit's friendly name.
                if (certName == "")
                {
                    certName = GetCertCompany();
                }
                return certName;
            }
            catch (System.Exception error)
            {
                WriteLog(LogLevel.Error, "获取序列号失败：" + error.Message + Environment.NewLine + "调用堆栈：" + error.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取签名证书单位
        /// </summary>
        /// <returns>签名证书单位</returns>
        public string GetCertCompany()
        {
            try
            {
                if (oCertVerify == null)
                {
                    LoadSignCertificate();
                }
                return oCertVerify.FriendlyName;
            }
            catch (System.Exception error)
            {
                WriteLog(LogLevel.Error, "获取序列号失败：" + error.Message + Environment.NewLine + "调用堆栈：" + error.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书失效日期
        /// </summary>
        /// <returns></returns>
        public  override string GetCertValidDate()
        {
            try
            {
                if (oCertVerify == null)
                {
                    LoadSignCertificate();
                }
                // The expiry value is turned into text by its own ToString, so the format depends
                // on that type and the current culture.
                return oCertVerify.NotAfterSystemTime.ToString();
            }
            catch (System.Exception error)
            {
                ShowLog("获取证书有效期失败：" + error.Message + Environment.NewLine + "调用堆栈：" + error.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取用户DN
        /// </summary>
        /// <returns></returns>
        public  override string GetCertDN(string sUnitName)
        {
            try
            {
                if (oCertVerify == null)
                {
                    LoadSignCertificate();
                }
                return oCertVerify.Issuer.ToString();
            }
            catch (System.Exception error)
            {
                ShowLog("获取证书有效期失败：" + error.Message + Environment.NewLine + "调用堆栈：" + error.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Parses Content the same way as GetCertUnitName and returns the framework's full subject
        /// string.
        /// </summary>
        public  override string GetCertSubject()
        {
            try
            {
                X509Certificate2 cert = new X509Certificate2(Encoding.UTF8.GetBytes(GetCertConext()));
                return cert.Subject.ToString();
            }
            catch (System.Exception error)
            {
                ShowLog("获取证书使用者失败：" + error.Message + Environment.NewLine + "调用堆栈：" + error.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取CSP签名证书上下文
        /// </summary>
        /// <returns></returns>
        public  override string GetCertConext()
        {
            try
            {
                if (oCertVerify == null)
                {
                    LoadSignCertificate();
                }
                return oCertVerify.Content;
            }
            catch (System.Exception error)
            {
                ShowLog("获取签名证书上下文失败：" + error.Message + Environment.NewLine + "调用堆栈：" + error.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 数据签名
        /// </summary>
        /// <param name="sOriData">待签名数据原文</param>
        /// <param name="flag">加密次数flag</param>
        /// <returns></returns>
        public  override string SignData(string sOriData, short flag)
        {
            try
            {
                if (oCertVerify == null)
                {
                    LoadSignCertificate();
                }
                return oCertVerify.PKCS1String(sOriData);
            }
            catch (System.Exception error)
            {
                ShowLog("数据签名失败：" + error.Message + Environment.NewLine + "调用堆栈：" + error.StackTrace + " | " + sOriData);
                return "";
            }
        }

        /// <summary>
        /// Builds the signer's certificate from the Base64 text in sKeyCert. A PKCS1Verify result
        /// of 0 is mapped to "1", and any other result or exception gives "0". The remaining
        /// parameters are ignored.
        /// </summary>
        public  override string DataVerify(string sInData, string sKeyCert, string sSignData, short iSignType, string sUnitName, short iVerSource, short bCheckCert)
        {
            try
            {
                if (oCertCollection == null)
                {
                    // Creates the collection if it is missing, so verification works even before
                    // CAInit or after CAClose.
                    oCertCollection = new EpCertToolLib.CertificateCollectionX();
                }
                EpCertToolLib.CertificateX peerCert = oCertCollection.CreateCertificateBase64(sKeyCert);
                if (peerCert.PKCS1Verify(sSignData, sInData).ToString() == "0")
                {
                    return "1";
                }
                return "0";
            }
            catch (System.Exception error)
            {
                ShowLog("签名验证失败：" + error.Message + Environment.NewLine + "调用堆栈：" + error.StackTrace + " | " + sInData + " | " + sKeyCert + " | " + sSignData);
                return "0";
            }
        }
        
        /// <summary>
        /// Always reports "0".
        /// </summary>
        public  override string DataVerifyOnServer(string msShareData, string msCertContent, string msUsingSignData)
        {
            return "0";
        }

        /// <summary>
        /// 获取加密证书
        /// </summary>
        /// <returns></returns>
        public  override string GetCertEncrypt()
        {
            //返回加密证书
            try
            {
                // Loads the encryption certificate on demand and returns its Content text, or ""
                // if none could be loaded.
                if (oCertEncrypt == null)
                {
                    LoadEncryptCertificate();
                }
                return oCertEncrypt.Content;
            }
            catch (System.Exception error)
            {
                ShowLog("获取加密证书失败：" + error.Message + Environment.NewLine + "调用堆栈：" + error.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 数字加密
        /// </summary>
        /// <param name="sInData">原文内容</param>
        /// <param name="sCertFilePath">公钥路径</param>
        /// <returns>值</returns>
        public  override string GetEncryptSK(string sInData, string sCertFilePath)
        {
            // Encrypts with the certificate file at sCertFilePath when that file exists. Otherwise
            // it uses the encryption certificate from the token. Either failure path returns "".
            string strEncrypt;
            if (File.Exists(sCertFilePath))
            {
                try
                {
                    ShowLog("1.通过公钥文件获取");
                    // Strips the PEM markers, tabs, CRLF pairs and spaces to leave bare Base64.
                    // For example, "-----BEGIN CERTIFICATE-----\r\nMIIB\r\n-----END
                    // CERTIFICATE-----" becomes "MIIB".
                    string publicCert = File.ReadAllText(sCertFilePath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("	", "");
                    publicCert = publicCert.Replace("\r\n", "");
                    publicCert = publicCert.Replace(" ", "");
                    // Depends on oCertCollection from CAInit. A null collection throws here and
                    // the method returns "".
                    EpCertToolLib.CertificateX fileCert = oCertCollection.CreateCertificateBase64(publicCert);
                    strEncrypt = fileCert.PublicEncrypt(sInData);
                }
                catch (System.Exception error)
                {
                    ShowLog("解密失败：" + error.Message + Environment.NewLine + "调用堆栈：" + error.StackTrace);
                    strEncrypt = "";
                }

            }
            else
            {
                try
                {
                    ShowLog("2.通过unitTag获取");
                    // Reloads the encryption certificate on every call, which can show the
                    // selection dialog again when several match. The boolean result is not
                    // checked, so a failed load leaves the previous certificate in use or a null
                    // that is caught below.
                    LoadEncryptCertificate();
                    strEncrypt = oCertEncrypt.PublicEncrypt(sInData);
                }
                catch (System.Exception error)
                {
                    ShowLog("解密失败：" + error.Message + Environment.NewLine + "调用堆栈：" + error.StackTrace);
                    strEncrypt = "";
                }
            }
            return strEncrypt;
        }

        /// <summary>
        /// 数字解密
        /// </summary>
        /// <param name="sInData">待解密原文</param>
        /// <returns>值</returns>
        public  override string GetDecryptSK(string sInData)
        {
            // Tries the first toolkit's PrivateDecrypt with a freshly loaded encryption
            // certificate. A null or empty result switches to the chunked path of the second
            // toolkit.
            string strDecrypt;
            try
            {
                LoadEncryptCertificate();
                strDecrypt = oCertEncrypt.PrivateDecrypt(sInData);
                if (strDecrypt == null || strDecrypt == "")
                {
                    // The fallback needs oDecryptCollection to exist before DecryptChunks calls
                    // LoadDecryptCertificate, so the collection is created anew here.
                    InitDecryptCollection();
                    return DecryptChunks(sInData);
                }
                return strDecrypt;
            }
            catch (Exception error)
            {
                ShowLog("数字解密失败：" + error.Message + Environment.NewLine + "调用堆栈：" + error.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Splits the input on the literal DANGER_SPLIT_FLAG and decrypts each piece with the
        /// second toolkit. Each result is decoded from Base64 as UTF-8, and the text is appended in
        /// input order. For example, "X" + flag + "Y" decrypts X, then Y, and joins their texts.
        /// </summary>
        public string DecryptChunks(string sInData)
        {
            string strDecrypt = "";
            string returnStr = "";
            byte[] myArray = null;
            try
            {
                // The boolean result is ignored. If no certificate loads, oDecryptCert stays as
                // before, and a null there throws in the loop and returns "".
                LoadDecryptCertificate();
                foreach (string sInstr in sInData.Split(new string[] { "DANGER_SPLIT_FLAG" }, StringSplitOptions.None))
                {
                    strDecrypt = oDecryptCert.PrivateDecrypt(sInstr);
                    // One empty chunk result discards everything decoded so far and returns "". An
                    // input with no delimiter is treated as a single chunk.
                    if (strDecrypt == "")
                    {
                        return "";
                    }
                    myArray = Convert.FromBase64String(strDecrypt);
                    // Chunks that decode to zero bytes add nothing to the output.
                    if (myArray != null && myArray.Length > 0)
                    {
                        returnStr = returnStr + Encoding.UTF8.GetString(myArray);
                    }
                }

                return returnStr;
            }
            catch (System.Exception error)
            {
                WriteLog(LogLevel.Error, "解密失败：" + error.Message + Environment.NewLine + "调用堆栈：" + error.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Same filters as LoadEncryptCertificate, including key usage 16, applied to the second
        /// toolkit's collection. The returned object is cast to that toolkit's class type, and a
        /// failed cast is caught and gives false.
        /// </summary>
        public bool LoadDecryptCertificate()
        {
            try
            {
                oDecryptCollection.Quiet = 1;
                oDecryptCollection.CryptoInterface = 3;
                oDecryptCollection.ProviderModuleName = "grxAuthHsmMgr.dll";
                oDecryptCollection.CF_KeyUsage = 16;
                oDecryptCollection.CF_Issuer_Contains = GetIssuer();
                int iCount = oDecryptCollection.Load();
                if (iCount == 0)
                {
                    return false;
                }
                if (iCount == 1)
                {
                    oDecryptCert = (CertificateLib.CertificateXClass)oDecryptCollection.GetAt(0);
                    return true;
                }
                oDecryptCert = (CertificateLib.CertificateXClass)oDecryptCollection.SelectCertificateDialog();
                return true;
            }
            catch (System.Exception error)
            {
                WriteLog(LogLevel.Error, "解密失败：" + error.Message + Environment.NewLine + "调用堆栈：" + error.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// js初始化
        /// </summary>
        /// <returns></returns>
        public  override StringBuilder EpClientJS()
        {
            // Builds a JavaScript snippet that branches on the page's FactoryType variable to
            // create or locate the signing and encryption plugin objects. It inserts the
            // configured issuer text and sAppID directly into the markup.
            StringBuilder Client = new StringBuilder();

            string iss = GetIssuer();

            // The "sAppID" setting names the plugin MIME type searched for in Chrome/Edge, and
            // defaults to "unitTag" when missing or empty.
            string sAppID = System.Configuration.ConfigurationManager.AppSettings["sAppID"];
            if (string.IsNullOrEmpty(sAppID))
            {
                sAppID = "unitTag";
            }
            Client.AppendLine("if(FactoryType == 'safari')");
            Client.AppendLine("{");
            // The C# literal \\\" emits \" into the script, which gives a double quote inside the
            // single-quoted document.write string.
            Client.AppendLine("	document.write('<object id=\\\"epClientSign\\\" classid=\\\"" + iss + "\\\"></object>');");
            Client.AppendLine("	document.write('<object id=\\\"epClientEncrypt\\\" classid=\\\"" + iss + "\\\"></object>');");
            Client.AppendLine("}");
            Client.AppendLine("if (FactoryType=='firefox'){");
            Client.AppendLine("	var ObjServicesManager = Components.classes[\"@mozilla.org/object-services-manager;1\"].getService();");
            Client.AppendLine("	var ObjServices = ObjServicesManager.QueryInterface(Components.interfaces.nsIJSObjectServices);");
            Client.AppendLine("}");
            Client.AppendLine("if(FactoryType == 'chrome' || FactoryType == 'edge' )");
            Client.AppendLine("{");
            Client.AppendLine("	var divHolder = document.createElement('div');");
            // Looks up an embed that must already exist in the page with type
            // application/<sAppID>-plugin. The hidden div with the signing embed is appended
            // beside it.
            Client.AppendLine("	var plugin = document.querySelector('embed[type=\"application/" + sAppID + "-plugin\"]');");
            Client.AppendLine("	divHolder.style.cssText = 'display:block;height:100px;position:absolute;visibility:hidden;width:100px';");
            Client.AppendLine("	divHolder.innerHTML = '<embed id=\\\"epClientSign\\\" type=\\\"application/-alvorio-hebca-plugin\\\"></embed>';");
            Client.AppendLine("	plugin.parentNode.appendChild(divHolder);");
            Client.AppendLine("}");
            Client.AppendLine("if(FactoryType == 'chrome' || FactoryType == 'edge' )");
            Client.AppendLine("{");
            // In a separate Chrome/Edge block, the encryption object is found as an embed whose
            // type is built from the issuer text.
            Client.AppendLine("	var epClientEncrypt = document.querySelector('embed[type=\"application/" + iss + "-plugin\"]');");
            Client.AppendLine("}");

            return Client;
        }

        /// <summary>
        /// obj初始化
        /// </summary>
        /// <returns></returns>
        public  override StringBuilder EpClientObj()
        {
            // Emits object tags that share one classid and codebase, with ids epClientSign,
            // epClientEncrypt and epClientEncrypt1.
            StringBuilder Obj = new StringBuilder();
            Obj.AppendLine("<object id=\"epClientSign\" style='HEIGHT: 0px;WIDTH: 0px' classid=\"clsid:C8DFFD17-AE1E-388A-1EEE-EE6F6472F7A1\" codebase=\"epointocx.CAB\" >");
            Obj.AppendLine("</object> ");
            Obj.AppendLine("<object id=\"epClientEncrypt\" style='HEIGHT: 0px;WIDTH: 0px' classid=\"clsid:C8DFFD17-AE1E-388A-1EEE-EE6F6472F7A1\" codebase=\"epointocx.CAB\">");
            Obj.AppendLine("</object>");
            Obj.AppendLine("<object id=\"epClientEncrypt1\" style='HEIGHT: 0px;WIDTH: 0px' classid=\"clsid:C8DFFD17-AE1E-388A-1EEE-EE6F6472F7A1\" codebase=\"epointocx.CAB\">");
            return Obj;
        }

        /// <summary>
        /// Returns an empty builder.
        /// </summary>
        public  override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        /// <summary>
        /// Returns an empty name.
        /// </summary>
        public  override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// 获得证书类型
        /// </summary>
        /// <returns></returns>
        public  override string ZhengShuType()
        {
            // Always reports type "0".
            return "0";
        }

        /// <summary>
        /// 校验密码
        /// </summary>
        /// <returns></returns>
        public  override int CheckUserPin(string sPIN)
        {
            // Hosts the ActiveX control in a new Form, with BeginInit/EndInit around adding it to
            // the controls, before calling CheckUserPin with 100, the PIN and an empty string. The
            // control's return value is passed through unchanged, including 1.
            AxIWEBOALib.AxDocEdit axDocEdit1 = null;
            Form form = null;
            try
            {
                axDocEdit1 = new AxIWEBOALib.AxDocEdit();
                form = new Form();
                ((System.ComponentModel.ISupportInitialize)(axDocEdit1)).BeginInit();
                form.Controls.Add(axDocEdit1);
                ((System.ComponentModel.ISupportInitialize)(axDocEdit1)).EndInit();
                int retult = axDocEdit1.CheckUserPin(100, sPIN, "");
                if (retult == 1)
                {
                    return 1;
                }
                else
                {
                    return retult;
                }

            }
            catch (System.Exception error)
            {
                WriteLog(LogLevel.Error, "获取制卡设备失败：" + error.Message + Environment.NewLine + "调用堆栈：" + error.StackTrace);
                // An exception while creating the control or checking the PIN is reported as 2,
                // which is distinct from the control's own results only if the control never
                // returns 2.
                return 2;
            }
            finally
            {
                // The finally closes the form and disposes the control on every path, including
                // after the early returns above.
                if (form != null)
                {
                    form.Close();
                }
                if (axDocEdit1 != null)
                {
                    axDocEdit1.Dispose();
                }
            }
        }

        /// <summary>
        /// 获取制卡设备
        /// </summary>
        /// <returns></returns>
        public  override string GetDeviceNum()
        {
            try
            {
                // Creates a new COM object on each call and reads the device serial for index 0.
                HSICCERTXLib.CertX x = new HSICCERTXLib.CertXClass();
                return x.Alvorio_GetDevSN(0).ToString();
            }
            catch (System.Exception error)
            {
                WriteLog(LogLevel.Error, "获取制卡设备失败：" + error.Message + Environment.NewLine + "调用堆栈：" + error.StackTrace);
                return "";
            }
            finally
            {
            }
        }


        /// <summary>
        /// ciphertexts is not used. The method behaves like GetDeviceNum.
        /// </summary>
        public  override string GetDeviceNumWithLic(string ciphertexts)
        {
            try
            {
                HSICCERTXLib.CertX x = new HSICCERTXLib.CertXClass();
                return x.Alvorio_GetDevSN(0).ToString();
            }
            catch (System.Exception error)
            {
                WriteLog(LogLevel.Error, "获取制卡设备失败：" + error.Message + Environment.NewLine + "调用堆栈：" + error.StackTrace);
                return "";
            }
            finally
            {
            }
        }

        /// <summary>
        /// 获取设备公司
        /// </summary>
        /// <returns></returns>
        public  override string GetDevCompany()
        {
            // Reads the device company for index 0 from a new COM object.
            try
            {
                HSICCERTXLib.CertX x = new HSICCERTXLib.CertXClass();
                return x.Alvorio_GetDevCompany(0).ToString();
            }
            catch (System.Exception error)
            {
                WriteLog(LogLevel.Error, "获取设备公司失败：" + error.Message + Environment.NewLine + "调用堆栈：" + error.StackTrace);
                return "";
            }
            finally
            {
            }
        }

        /// <summary>
        /// 返回证书类型
        /// </summary>
        /// <returns></returns>
        public  override int GetCerType()
        {
            // Always reports 1.
            return 1;
        }

        /// <summary>
        /// Decides whether the signing certificate is accepted. It returns "1" only for the issuer
        /// and subject combinations listed below, and "0" for anything else, for an empty selection
        /// or on error.
        /// </summary>
        public  override string CheckCert()
        {
            CertificateX oCert = null;
            CertificateCollectionX oCollection = null;
            try
            {
                oCollection = new CertificateCollectionX();
                // This local collection filters only on key usage 32, with no issuer filter,
                // unlike LoadSignCertificate.
                oCollection.CF_KeyUsage = 32;
                oCollection.Quiet = 0;
                oCollection.DEBUG = 0;
                // A cached oCertVerify forces the count to 1, so Load is skipped and that
                // certificate is checked. Without a cache, 0 matches gives "0", 1 uses the only
                // match and more opens the dialog.
                int iCount = oCertVerify != null ? 1 : oCollection.Load();
                if (iCount == 0)
                {
                    return "0";
                }
                else if (iCount == 1)
                {
                    oCert = oCertVerify ?? oCollection.GetAt(0);
                }
                else
                {
                    oCert = oCollection.SelectCertificateDialog();
                }

                System.Security.Cryptography.X509Certificates.X509Certificate2 Cert = new System.Security.Cryptography.X509Certificates.X509Certificate2(Encoding.UTF8.GetBytes(oCert.Content));
                if (Cert.Issuer.Contains("CFCA ACS CA") && Cert.Subject.Contains("inca a"))
                {
                    return "1";
                }

                if (Cert.Issuer.Contains("CFCA Identity CA"))
                {
                    return "1";
                }
                // For this issuer, the registration extension's UTF-8 text after its first two
                // characters must equal one of the three listed codes. Otherwise the method goes
                // straight to "0", because the else-branch rules are never tried for this issuer.
                if (Cert.Issuer.Contains("BJCA SM2 OCA 110"))
                {
                    string enterprise = "";
                    X509ExtensionEnumerator extensions = Cert.Extensions.GetEnumerator();
                    while (extensions.MoveNext())
                    {
                        X509Extension extension = extensions.Current;
                        if (extension.Oid.Value == "1.2.156.10260.4.1.2")
                        {
                            enterprise = Encoding.UTF8.GetString(extension.RawData);
                            enterprise = enterprise.Substring(2);
                        }
                    }
                    if (enterprise.Equals("910000000000000000") || enterprise.Equals("9100000000000000000005") || enterprise.Equals("9100000000000000003007"))
                    {
                        return "1";
                    }
                }
                else
                {
                    // Other issuers are accepted by one of these subject or issuer text
                    // combinations, tested in order. Most of them require the customer-name marker
                    // in the subject.
                    if (Cert.Subject.Contains("CFCA ACS CA"))
                    {
                        return "1";
                    }
                    else if (Cert.Issuer.Contains("中国电信集团有限公司") && Cert.Subject.Contains("客户名称|客户编码"))
                    {
                        return "1";
                    }
                    else if (Cert.Issuer.Contains("CTCA") && Cert.Subject.Contains("客户名称|客户编码"))
                    {
                        return "1";
                    }
                    else if (Cert.Issuer.Contains("JSCA") && Cert.Subject.Contains("客户名称|客户编码"))
                    {
                        return "1";
                    }
                    else if (Cert.Issuer.Contains("Hebca") && Cert.Subject.Contains("客户名称|客户编码"))
                    {
                        return "1";
                    }
                }
                return "0";
            }
            catch (System.Exception error)
            {
                WriteLog(LogLevel.Error, "检查数字证书失败：" + error.Message + Environment.NewLine + "调用堆栈：" + error.StackTrace);
                return "0";
            }
            finally
            {
                // Clears only the local references and leaves the cached fields unchanged.
                oCollection = null;
                oCert = null;
            }
        }

        /// <summary>
        /// Always false.
        /// </summary>
        public override bool NeedRootCheck()
        {
            return false;
        }

        /// <summary>
        /// Returns the three keys SignerCert, SignData and Timestamps, each with an empty value.
        /// </summary>
        public  override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> u_SignInfo1 = new Dictionary<string, string>();
            u_SignInfo1.Add("SignerCert", "");
            u_SignInfo1.Add("SignData", "");
            u_SignInfo1.Add("Timestamps", "");
            return u_SignInfo1;
        }

        public  override string GetCertSKID()
        {
            // Reloads the encryption certificate on every call. A failed load leaves any earlier
            // certificate in place, so its key ID is still returned, and "" is returned only when
            // none was ever loaded.
            LoadEncryptCertificate();
            return oCertEncrypt == null ? "" : oCertEncrypt.CertSubjectKeyID;
        }
    }
}
