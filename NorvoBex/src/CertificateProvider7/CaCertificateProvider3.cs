/*
 * Adapts a USB-key certificate toolkit to the NorvoBex.CommonCA contract by finding a signing and
 * an encryption certificate through one shared EpCertToolLib collection, then signing, verifying,
 * encrypting and decrypting with them and reading their fields. CAInit must create that shared
 * collection before the load methods can work, and CAClose clears it again. Several getters load
 * their certificate lazily on first use and catch failures, returning an empty string or a status
 * code instead. Other members build VBScript for a page hosting EpClientObj, query device 0
 * through HSICCERTXLib, or check a PIN through a hosted ActiveX control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using NorvoBex;
using CaContracts;
using EpCertToolLib;
using CertificateLib;
using System.IO;
using System.Drawing.Imaging;
using HSICCERTXLib;
using System.Windows.Forms;
using AxIWEBOALib;
using System.Configuration;

namespace CertificateProvider7
{
    /// <summary>
    /// Certificate choices are held per instance, so every call on one instance works with the same
    /// selected signing and encryption certificates until they are reloaded or cleared.
    /// </summary>
    internal class CaCertificateProvider3 : NorvoBex.CommonCA
    {
        /// <summary>
        /// UKey类型
        /// </summary>
        /// <returns>UKey类型 299</returns>
        public override Int32 CAType()
        {
            return 299;
        }

        /// <summary>
        /// 签名证书
        /// </summary>
        private EpCertToolLib.CertificateX m_SignKeyCert;
        /// <summary>
        /// 加密证书
        /// </summary>
        private EpCertToolLib.CertificateX m_EncryptKeyCert;
        /// <summary>
        /// 证书集
        /// </summary>
        private EpCertToolLib.CertificateCollectionX m_CertificateCollections;
        /// <summary>
        /// 验证签名证书
        /// </summary>
        private CertificateLib.CertificateXClass m_SignKeyCert_ForVRIFY;

        /// <summary>
        /// 验证证书集
        /// </summary>
        private CertificateLib.CertificateCollectionXClass m_CertificateCollection_ForVRIFY;

        /// <summary>
        /// 证书初始化
        /// </summary>
        /// <returns>成功返回1 不成功 返回0</returns>
        public override Int32 CAInit(Int32 nSchemeNum)
        {
            // Replaces any existing collection with a new one, which drops the filters and
            // certificates of an earlier load; 0 is returned only when creating the COM object
            // throws.
            try
            {
                m_CertificateCollections = new EpCertToolLib.CertificateCollectionXClass();
                return 1;
               
                
            }
            catch (Exception ex)
            {
                ShowLog("证书初始化异常：" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return 0;
            }
        }


        /// <summary>
        /// GetProgID hands this array out by reference, so a caller that writes into it changes
        /// what every later call on this instance returns.
        /// </summary>
        private string[] _ReturnProgID = new string[] { "", "" };//无论返回什么版本都不会报错，能加载出相应控件。

        /// <summary>
        /// 获取版本信息
        /// </summary>
        /// <returns>版本信息</returns>
        public override string[] GetProgID()
        {
            return _ReturnProgID;
        }

        /// <summary>
        /// 用户释放证书资源
        /// </summary>
        public override void CAClose()
        {
            
           // The collection becomes null too, so afterwards both load methods throw inside their
           // try and return false until CAInit runs again, and the lazy getters return empty
           // strings.
           m_CertificateCollections = null;
           m_SignKeyCert = null;
           m_EncryptKeyCert = null;
            
        }

        /// <summary>
        /// 根据的所有者查找证书
        /// </summary>
        /// <returns>证书所有者名称类别签名,加密</returns>
        public override string GetIssuer()
        {
            // Reads the issuer filter text from the IxnezaCA.Sign.Owner app setting, and a missing
            // or empty value falls back to the built-in default. Both load methods pass it to
            // CF_Issuer_Contains, and EpClientJS writes it into the generated script.
            string szOwn = ConfigurationManager.AppSettings["IxnezaCA.Sign.Owner"];
            if (string.IsNullOrEmpty(szOwn))
            {
                szOwn = "南阳";
            }
            return szOwn;//颁发者
        }


        /// <summary>
        /// 载入签名证书
        /// </summary>
        /// <returns></returns>
        public bool LoadSignCertificate()
        {
            try
            {
                // Every filter is set again on each call because LoadEncryptCertificate reuses
                // this same collection with a different key-usage value, so whichever load ran
                // last decides what the collection holds. Only certificates with key usage 32
                // whose issuer contains GetIssuer() are loaded.
                m_CertificateCollections.Quiet = 1;
                m_CertificateCollections.CryptoInterface = 3;
                m_CertificateCollections.ProviderModuleName = "HSECAS3.DLL";
                m_CertificateCollections.CF_KeyUsage = 32;
                m_CertificateCollections.CF_Issuer_Contains = GetIssuer();
                int CertCount = m_CertificateCollections.Load();

                // With no match the method returns false but leaves m_SignKeyCert as it was, so an
                // earlier selection stays in use.
                if (CertCount == 0)
                {
                    return false;
                }
                // A single match is taken without a dialog, so with one matching certificate the
                // user is never prompted.
                if (CertCount == 1)//如果只有一个证书，则设置证书值
                {
                    m_SignKeyCert = m_CertificateCollections.GetAt(0);
                    m_SignKeyCert.Quiet = 1;
                    return true;
                }
                // With two or more matches the user picks one through the collection's dialog, and
                // Quiet is then set on the chosen object just as on the single-match path.
                m_SignKeyCert = m_CertificateCollections.SelectCertificateDialog();//弹出选择框
                m_SignKeyCert.Quiet = 1;
                return true;
            }
            catch (Exception)
            {
                // Any exception, including the null collection seen before CAInit, yields false
                // and is not logged.
                return false;
            }

        }

        /// <summary>
        /// 载入加密证书
        /// </summary>
        /// <returns></returns>
        public bool LoadEncryptCertificate()
        {
            try
            {
                // Same steps as LoadSignCertificate but with key usage 16, so afterwards the
                // shared collection holds the encryption matches while m_SignKeyCert keeps the
                // object chosen earlier.
                m_CertificateCollections.Quiet = 1;
                m_CertificateCollections.CryptoInterface = 3;
                m_CertificateCollections.ProviderModuleName = "HSECAS3.DLL";
                m_CertificateCollections.CF_KeyUsage = 16;
                m_CertificateCollections.CF_Issuer_Contains = GetIssuer();
                int CertCount = m_CertificateCollections.Load();
                // Zero matches keep the previous m_EncryptKeyCert, which GetEncryptSK,
                // GetDecryptSK and GetCertSKID then still use.
                if (CertCount == 0)
                {
                    return false;
                }
                if (CertCount == 1)
                {
                    m_EncryptKeyCert = m_CertificateCollections.GetAt(0);
                    m_EncryptKeyCert.Quiet = 1;
                    return true;
                }
                m_EncryptKeyCert = m_CertificateCollections.SelectCertificateDialog();
                m_EncryptKeyCert.Quiet = 1;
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
        /// <returns></returns>
        public override Int32 CertInit(Int32 nSchemeNum, String szKey,String licstr)
        {
            try
            {
                // The signing certificate must load first: if it fails, the encryption certificate
                // is not looked up at all and 0 is returned.
                if (LoadSignCertificate() == true)
                {
                    if (LoadEncryptCertificate() == true)
                    {
                        return 1;
                    }
                }

                return 0;
            }
            catch (Exception ex)
            {
                ShowLog("CertInit  异常：" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return 0;
            }


        }




        /// <summary>
        /// 获取证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            // Lazy pattern shared by the signing-certificate getters: load on first use, and if
            // loading fails the field stays null, the property access throws, and the catch logs
            // and returns an empty string.
            try
            {
                if (m_SignKeyCert == null)
                    //没有证书则进行证书初始化
                    LoadSignCertificate();
                return m_SignKeyCert.SerialNumber;
            }
            catch (Exception ex)
            {
                ShowLog("GetCertSN  异常：" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// 获取证书单位名称
        /// </summary>
        /// <returns>单位名称</returns>
        public override string GetCertUnitName()
        {
            try
            {
                // Picks the unit name from the certificate's own markers. A subject with two fixed
                // markers reads a custom extension, a fixed issuer marker reads from the subject,
                // and any other certificate is checked through its subject alternative name. Any
                // path that leaves the result empty falls back to the friendly name.
                var sRs = "";
                // Parses the signing certificate's Content text from its UTF-8 bytes. Empty or
                // unparseable content makes the constructor throw, and the method then logs and
                // returns an empty string.
                X509Certificate2 cert = new X509Certificate2(Encoding.UTF8.GetBytes(GetCertConext()));
                if (cert.Subject.Contains("SZZQ") && cert.Subject.Contains("CRRC.ZYHT"))
                {
                    foreach (X509Extension extension in cert.Extensions)
                    {
                        // When several extensions share this OID the last one wins, because the
                        // loop does not stop at a match.
                        if (extension.Oid.Value == "1.2.156.10260.4.1.1")
                        {
                            sRs = Encoding.UTF8.GetString(extension.RawData);
                            // The raw bytes are decoded as UTF-8 text and the first two characters
                            // are dropped, e.g. a decoded value "xyABC" gives "ABC". A value
                            // shorter than two characters throws and ends in the catch.
                            sRs = sRs.Substring(2);
                        }
                    }
                }
                else if (cert.Issuer.Contains("LZCA"))
                {
                    foreach (X509Extension extension in cert.Extensions)
                    {
                        // The subject is split and scanned once per matching extension. The last
                        // trimmed part that starts with the marker keeps the text after its first
                        // '='.
                        if (extension.Oid.Value == "2.5.29.17" && cert.Subject.Contains("CRRC"))
                        {
                            foreach (var part in cert.Subject.Split(','))
                            {
                                if (part.Trim().StartsWith("CRRC"))
                                {
                                    sRs = part.Trim().Substring(part.Trim().IndexOf("=") + 1);
                                }

                            }
                        }
                    }
                }
                else
                {
                    // Holds the last subject-alternative-name extension's raw bytes decoded as
                    // UTF-8. Only a substring test is made on it, so the bytes need not form
                    // readable text.
                    var subjectAltName = "";
                    foreach (X509Extension extension in cert.Extensions)
                    {
                        if (extension.Oid.Value == "2.5.29.17")
                        {
                            subjectAltName = Encoding.UTF8.GetString(extension.RawData);
                        }    
                    }
                    if (subjectAltName.Contains("NARII"))
                    {
                        foreach (var part in cert.Subject.Split(','))
                        {
                            // StartsWith("O") also matches parts such as OU=..., and the last
                            // match wins. For example, " O=Example Org" trims to "O=Example Org",
                            // IndexOf("=") is 1, and Substring(2) gives "Example Org".
                            if (part.Trim().StartsWith("O"))
                            {
                                sRs = part.Trim().Substring(part.Trim().IndexOf("=") + 1);
                            }
                        }
                    }
                }

                // All three branches use the empty string to mean no match, so a marker that
                // matched but yielded empty text also falls back to the friendly name.
                if (sRs == "")
                {
                    sRs = GetFriendlyName();
                }
                return sRs;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error,
                    "GetCertUnitName获取获取天威诚信公司名异常：" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Uses the same lazy load as GetCertSN and serves as GetCertUnitName's fallback, so a
        /// failure here makes that method return an empty string too.
        /// </summary>
        public string GetFriendlyName()
        {
            try
            {
                if (m_SignKeyCert == null)
                    //没有证书则进行证书初始化
                    LoadSignCertificate();
                return m_SignKeyCert.FriendlyName;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error,
                    "GetCertSN  异常：" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// 获取证书有效日期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                // The expiry text comes straight from the toolkit's NotAfterSystemTime, with no
                // parsing or reformatting here.
                if (m_SignKeyCert == null)
                    //没有证书则进行证书初始化
                    LoadSignCertificate();
                // 使用证书接口对象对象输出证书有效期
                return m_SignKeyCert.NotAfterSystemTime;
            }
            catch (Exception ex)
            {
                ShowLog("GetCertValidDate  异常：" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// 获取证书DN
        /// </summary>
        /// <returns>当前证书颁发者</returns>
        public override string GetCertDN(string certSN)
        {

            try
            {
                // Returns the Issuer property of the currently loaded signing certificate, loading
                // it first if needed.
                if (m_SignKeyCert == null)
                    //没有证书则进行证书初始化
                    LoadSignCertificate();
                return m_SignKeyCert.Issuer;
            }
            catch (Exception ex)
            {
                ShowLog("GetCertValidDate  异常：" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书内容
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                // GetCertUnitName parses this same content text, so changing what is returned here
                // changes that parsing.
                if (m_SignKeyCert == null)
                    //没有证书则进行证书初始化
                    LoadSignCertificate();
                return m_SignKeyCert.Content;
            }
            catch (Exception ex)
            {
                ShowLog("GetCertConext  异常：" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 签名数据PKCS1格式 Base64编码
        /// </summary>
        /// <param name="SignData">要签名的字符串</param>
        /// <returns></returns>
        public override string SignData(string SignData, short sSignMethod)
        {
            try
            {
                // The text is signed through PKCS1String with the loaded signing certificate. On
                // failure the logged message also carries the text that was to be signed.
                if (m_SignKeyCert == null)
                    //没有证书则进行证书初始化
                    LoadSignCertificate();
                return m_SignKeyCert.PKCS1String
                    (SignData); 
            }
            catch (Exception ex)
            {
                ShowLog("SignData  异常：" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace + "原文：" + SignData);
                return "";
            }
        }
        /// <summary>
        /// 验证签名数据PKCS1格式 Base64编码
        /// </summary>
        /// <param name="SignMsg">验证原文</param>
        /// <param name="strCert">验证证书</param>
        /// <param name="VrifyMsg">签名信息</param>
        /// <returns></returns>
        public override string DataVerify(string SignMsg, string strCert, string VrifyMsg, short GetHashType, string SealId, short ReadKey, short defaultOrder)
        {
            try
            {
                // 1.使用证书集合对象创建证书对象
                if (m_CertificateCollections == null)
                {
                    // Creating the collection here lets verification work even when CAInit never
                    // ran or CAClose cleared it, and the new collection becomes the instance's
                    // shared one.
                    m_CertificateCollections = new EpCertToolLib.CertificateCollectionXClass();
                }
                EpCertToolLib.CertificateX verifyCert =
                m_CertificateCollections.CreateCertificateBase64(strCert);
                // PKCS1Verify takes the signature first and the original text second. A verifier
                // result of 1 maps to "0", and any other result or any exception maps to "1", the
                // reverse of DataVerifyOnServer's codes.
                if ((verifyCert.PKCS1Verify(VrifyMsg, SignMsg)).ToString() == "1")
                {
                    return "0";
                }
                else
                {
                    return "1";
                }

            }
            catch (Exception ex)
            {
                ShowLog("DataVerify  异常：" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace + "原文：" + SignMsg + "证书：" + strCert + "签名数据：" + VrifyMsg);
                return "1";
            }
        }
        /// <summary>
        /// 在服务器端验证签名数据PKCS1格式 Base64编码
        /// </summary>
        /// <param name="SignMsg">验证原文</param>
        /// <param name="strCert">验证证书</param>
        /// <param name="VrifyMsg">签名信息</param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string SignMsg, string strCert, string VrifyMsg)
        {
            try
            {
                // 1.使用证书集合对象创建证书对象
                if (m_CertificateCollections == null)
                    m_CertificateCollections = new EpCertToolLib.CertificateCollectionXClass();
                // The certificate is rebuilt from the Base64 text on every call, so nothing from
                // an earlier verification is reused.
                EpCertToolLib.CertificateX verifyCert = 
                    m_CertificateCollections.CreateCertificateBase64(strCert);
                verifyCert.Quiet = 1;
                // A pass returns "1", and a failure falls through to the second toolkit,
                // CertificateLib, with the same inputs.
                if (verifyCert.PKCS1Verify(VrifyMsg, SignMsg).ToString() == "1")
                {
                    return "1";
                }

                else
                {
                    //验签未通过时改用另一证书组件验证
                    if (m_CertificateCollection_ForVRIFY == null)
                    {
                        m_CertificateCollection_ForVRIFY = new CertificateLib.CertificateCollectionXClass();
                    }
                    // The field is overwritten on each fallback. If the created object is not a
                    // CertificateXClass the as cast gives null, the next call throws, and the
                    // catch returns "0".
                    m_SignKeyCert_ForVRIFY = m_CertificateCollection_ForVRIFY.CreateCertificateBase64(strCert) as CertificateLib.CertificateXClass;
                    if (m_SignKeyCert_ForVRIFY.PKCS1Verify(VrifyMsg, SignMsg).ToString() == "1")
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
                ShowLog("DataVerify  异常：" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace + "原文：" + SignMsg + "证书：" + strCert + "签名数据：" + VrifyMsg);
                // An exception in either toolkit counts as a failed verification.
                return "0";
            }
        }


        /// <summary>
        /// 获取加密证书数据
        /// </summary>
        /// <returns>加密证书数据</returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Loads the encryption certificate on first use. If that fails, the field stays
                // null and the catch returns an empty string.
                if (m_EncryptKeyCert == null)
                    //没有证书则进行证书初始化
                    LoadEncryptCertificate();

                return m_EncryptKeyCert.Content;
            }
            catch (Exception ex)
            {
                ShowLog("GetCertEncrypt  异常：" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// 获取加密会话密钥
        /// </summary>
        /// <returns>加密后的信封</returns>
        public override string GetEncryptSK(string EncryptData, string tmpCrt)
        {

            // An existing file path means the data is encrypted for the certificate in that file.
            // Otherwise it is encrypted with this instance's own encryption certificate, which is
            // reloaded on each call.
            if (File.Exists(tmpCrt))
            {
                try
                {
                    ShowLog("window临时证书加密");
                    // Removes the PEM header, footer and all line breaks to leave the Base64 body,
                    // e.g. "-----BEGIN CERTIFICATE-----\r\nMIIB\r\nAQ==\r\n-----END
                    // CERTIFICATE-----" becomes "MIIBAQ==".
                    string strkc = File.ReadAllText(tmpCrt).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r", ""); //获得对方加密证书数据，去掉头尾标识。
                    strkc = strkc.Replace("\n", "");
                    strkc = strkc.Replace("\r\n", "");
                    strkc = strkc.Replace("\r", "");
                    // Uses the shared collection without creating it, so this path needs CAInit
                    // first. A null collection throws here, and the method returns an empty
                    // string.
                    EpCertToolLib.CertificateX fileCert =
                        m_CertificateCollections.CreateCertificateBase64(strkc);   // 使用指定数据初始化加密证书对象

                    return fileCert.PublicEncrypt(EncryptData); //公钥加密指定数据，返回密文字符串。
                }
                catch (Exception ex2)
                {
                    ShowLog("GetEncryptSK  异常：" + ex2.Message + Environment.NewLine + "StackTrace:" + ex2.StackTrace);
                    return "";
                }
            }
            else
            {
                try
                {
                    ShowLog("window请求临时证书加密");
                    //重新载入加密证书
                    LoadEncryptCertificate();
                    // Reloading can show the selection dialog again when several certificates
                    // match. If none match, the previously chosen certificate is still used.
                    string k = m_EncryptKeyCert.PublicEncrypt(EncryptData);
                    return k;
                }
                catch (Exception ex)
                {
                    ShowLog("GetEncryptSK  异常：" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                    return "";
                }
            }


        }


        public override string GetDecryptSK(string EncryptData)
        {
            try
            {

                // Unlike the lazy getters, the encryption certificate is reloaded before every
                // decryption, so the choice follows the current key-usage matches each time.
                LoadEncryptCertificate();
                // 将加密值解密
                return m_EncryptKeyCert.PrivateDecrypt(EncryptData);
      
            }
            catch (Exception ex)
            {
                ShowLog("GetDecryptSK  异常：" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }
        public override StringBuilder EpClientJS()
        {
            StringBuilder Str = new StringBuilder();
            // Owner and Name are written verbatim between double quotes in the generated CertInit
            // call. Name comes from the IxnezaCA.Name app setting, with a built-in default when it
            // is empty.
            string Owner = GetIssuer();
            string Name = ConfigurationManager.AppSettings["IxnezaCA.Name"];
            if (string.IsNullOrEmpty(Name))
            {
                Name = "南阳UkeyName";
            }

            // The generated VBScript calls OnLoad whenever EpClientObj raises OnCertChange. The
            // rest defines thin wrappers that mostly forward to the same-named members of the page
            // object EpClientObj.
            Str.AppendLine("<script for=EpClientObj event=\"OnCertChange()\" language=\"vbscript\">");
            Str.AppendLine(" OnLoad");
            Str.AppendLine("</script>");
            Str.AppendLine("<script language=\"vbscript\">");
            Str.AppendLine(" Function CAInit()");
            Str.AppendLine(" Call InitLog");
            Str.AppendLine(" CAInit = EpClientObj.CAInit(0)");
            Str.AppendLine(" End Function");
            Str.AppendLine("");
            Str.AppendLine(" Function GetSignCertCompanyName()");
            Str.AppendLine(" GetSignCertCompanyName = EpClientObj.GetCertUnitName");

            Str.AppendLine("End  Function");


            // In the generated CertInit, a bShowDialog of 0 skips the object's CertInit, and the
            // function's result is always the object's SignCertGetCertNum.
            Str.AppendLine(" Function CertInit(bShowDialog)");
            Str.AppendLine("  If bShowDialog <> 0 Then");
            Str.AppendLine("    EpClientObj.CertInit 0,\"" + Owner + "\",\"" + Name + "\"");
            Str.AppendLine("  End If");
            Str.AppendLine("  CertInit = EpClientObj.SignCertGetCertNum");
            Str.AppendLine("End Function");
            Str.AppendLine("");
            Str.AppendLine(" Function CAClose()");
            Str.AppendLine("   CAClose = EpClientObj.CAClose");
            Str.AppendLine(" End Function");

            Str.AppendLine(" Function GetSignCertInfo(szFN, bShowDialog)");
            Str.AppendLine("GetSignCertInfo = EpClientObj.GetSignCertInfo(szFN)");
            Str.AppendLine("End  Function");

            Str.AppendLine("	Function SignCertGetCertNum()");
            Str.AppendLine("SignCertGetCertNum = EpClientObj.SignCertGetCertNum()");
            Str.AppendLine("End  Function");

            Str.AppendLine("	Function GetSignCertExpireDate(index)");
            Str.AppendLine("GetSignCertExpireDate = EpClientObj.GetSignCertExpireDate(index)");
            Str.AppendLine("End  Function");

            Str.AppendLine("	Function GetSignCertCNName(index)");
            Str.AppendLine("GetSignCertCNName = EpClientObj.GetSignCertCNName(index)");
            Str.AppendLine("End  Function");

            Str.AppendLine(" Function DoSignData_PKCS1(szSignMsg)");
            Str.AppendLine("DoSignData_PKCS1 = EpClientObj.DoSignData_PKCS1(szSignMsg)");
            Str.AppendLine(" End Function");
            Str.AppendLine("");
            Str.AppendLine("");
            Str.AppendLine("Function GetCertBase64()");
            Str.AppendLine(" GetCertBase64 = EpClientObj.GetCertBase64");
            Str.AppendLine("End Function");

            Str.AppendLine("Function GetCertByIndex(ByVal iIndex)");
            Str.AppendLine(" GetCertByIndex = EpClientObj.GetCertByIndex(iIndex)");
            Str.AppendLine("End Function");
            Str.AppendLine("Function GetCertinfo_Certtype()");
            Str.AppendLine("GetCertinfo_Certtype = EpClientObj.GetCertinfo_Certtype");
            Str.AppendLine("End Function");


            Str.AppendLine("Function GetCertinfo_NotAfter()");
            Str.AppendLine("GetCertinfo_NotAfter = EpClientObj.GetCertinfo_NotAfter");
            Str.AppendLine("End Function");

            Str.AppendLine("Function GetCertinfo_CertOid()");
            Str.AppendLine("GetCertinfo_CertOid = EpClientObj.GetCertinfo_CertOid");
            Str.AppendLine("End Function");

            Str.AppendLine("Function GetCertinfo_AlgOid()");
            Str.AppendLine("GetCertinfo_AlgOid = EpClientObj.GetCertinfo_AlgOid");
            Str.AppendLine("End Function");
            Str.AppendLine("Function GetCertinfo_unitType()");
            Str.AppendLine("GetCertinfo_unitType = EpClientObj.GetCertinfo_unitType");
            Str.AppendLine("End Function");

            Str.AppendLine("Function ImageFileToEPS(InkFile)");
            Str.AppendLine("ImageFileToEPS = EpClientObj.ImageFileToEPS(InkFile)");
            Str.AppendLine("End Function");

            Str.AppendLine("Function ValidateCertificate(szCertB64)");
            Str.AppendLine("ValidateCertificate = EpClientObj.ValidateCertificate(szCertB64)");
            Str.AppendLine("End Function");
            Str.AppendLine("Function CertificateSubjectName(index)");
            Str.AppendLine("CertificateSubjectName = EpClientObj.CertificateSubjectName(index)");
            Str.AppendLine("End Function");

            Str.AppendLine("Function GetCertEncBase64()");
            Str.AppendLine("GetCertEncBase64 = EpClientObj.GetCertEncBase64()");
            Str.AppendLine("End Function");

            Str.AppendLine("Function GetEncryptSKExt(szEncDataHexOfSessionKey)");
            Str.AppendLine("GetEncryptSKExt = EpClientObj.GetEncryptSKExt(szEncDataHexOfSessionKey)");
            Str.AppendLine("End Function");

            Str.AppendLine("Function DoEncryptData_S(szEncData, szSessionKeyHexOfEncData, ERROR_MESSAGE)");
            Str.AppendLine("DoEncryptData_S = EpClientObj.DoEncryptData_S(szEncData, szSessionKeyHexOfEncData, ERROR_MESSAGE)");
            Str.AppendLine("End Function");

            Str.AppendLine("Function GetDecryptSK(szEncryptedSK)");
            Str.AppendLine("GetDecryptSK = EpClientObj.GetDecryptSK(szEncryptedSK)");
            Str.AppendLine("End Function");

            Str.AppendLine("Function GetSignTime()");
            Str.AppendLine("GetSignTime = EpClientObj.GetSignTime()");
            Str.AppendLine("End Function");
            //打开证书选择框
            Str.AppendLine("	Function EpSelectCert()");
            Str.AppendLine("EpSelectCert = EpClientObj.EpSelectCert()");
            Str.AppendLine("End Function");

            Str.AppendLine(" Function RootCheck()");
            Str.AppendLine("	RootCheck = EpClientObj.RootCheck()");
            Str.AppendLine(" End Function");
            Str.AppendLine("</script>");
            return Str;
        }
        public override StringBuilder EpClientObj()
        {
            StringBuilder Str = new StringBuilder();
            Str.AppendLine("");
            Str.AppendLine("device index");
            Str.AppendLine("</object>");
            Str.AppendLine("");
            return Str;

        }

        /// <summary>
        /// Returns an empty builder, so a page using the JavaScript variant gets no script from
        /// this provider.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder Str = new StringBuilder();
            return Str;

        }

        /// <summary>
        /// 获取axd名字
        /// </summary>
        /// <returns></returns>
        public override String EpClientAxdName()
        {
            return "";
        }

        public override String ZhengShuType()
        {
            return "049";
        }

        /// <summary>
        /// Checks the PIN through a temporary ActiveX control added to a form that is never shown,
        /// with BeginInit and EndInit around adding it. CheckUserPin is called with fixed first and
        /// third arguments, and its result is returned unchanged whether it is 1 or not. An
        /// exception returns 2, and the finally block closes the form and disposes the control on
        /// every path.
        /// </summary>
        public override int CheckUserPin(string szPin)
        {
            AxIWEBOALib.AxDocEdit ax = null;
            Form f = null;
            try
            {
                ax = new AxIWEBOALib.AxDocEdit();
                f = new Form();
                ((System.ComponentModel.ISupportInitialize)(ax)).BeginInit();
                f.Controls.Add(ax);
                ((System.ComponentModel.ISupportInitialize)(ax)).EndInit();
                int result = ax.CheckUserPin(100, szPin,"");
                if (result == 1)
                {
                    return 1;
                }
                else
                {
                    return result;
                }
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error,
                    "GetEncryptSK  异常：" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return 2;
            }
            finally
            {
                if (f != null)
                {
                    f.Close();
                }
                if (ax != null)
                {
                    ax.Dispose();
                }

            }

        }

        public override string GetDeviceNum()
        {
            try
            {
                // A new COM object is created on each call, device index 0 asks for the first
                // device, and the result is converted with ToString.
                HSICCERTXLib.CertXClass hsicObj = new HSICCERTXLib.CertXClass();
                int deviceIndex = 0;
                return hsicObj.Alvorio_GetDevSN(deviceIndex).ToString();
            }
            catch(Exception ex)
            {
                WriteLog(CABase.LogLevel.Error,
                    "GetDeviceNum  异常：" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";

            }
            finally
            {
            }


        }

        public override string GetDeviceNumWithLic(string licstr)
        {
            try
            {
                // Runs the same query as GetDeviceNum, so both methods return the same serial for
                // the same device.
                HSICCERTXLib.CertXClass hsicObj = new HSICCERTXLib.CertXClass();
                int deviceIndex = 0;
                return hsicObj.Alvorio_GetDevSN(deviceIndex).ToString();
            }
            catch(Exception ex)
            {
                WriteLog(CABase.LogLevel.Error,
                    "GetDeviceNum  异常：" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";

            }
            finally
            {
            }

        }

        public override string GetDevCompany()
        {
            try
            {
                // Queries the same device index 0 as the serial-number methods, so company and
                // serial describe one device.
                HSICCERTXLib.CertXClass hsicObj = new HSICCERTXLib.CertXClass();
                int nDevIndex = 0;
                return hsicObj.Alvorio_GetDevCompany(nDevIndex).ToString();

            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error,
                    "GetDevCompany  异常：" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
            finally
            {

            }
        }

        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Runs its own local load with key usage 32 and Quiet 0, without provider or issuer
        /// filters, so it leaves the instance's selected certificates and shared collection
        /// untouched.
        /// </summary>
        public override string CheckCert()
        {
            EpCertToolLib.CertificateX certobj = null;
            EpCertToolLib.CertificateCollectionXClass CertificateCollections = null;
            try
            {
                CertificateCollections = new EpCertToolLib.CertificateCollectionXClass();
                CertificateCollections.CF_KeyUsage = 32;
                CertificateCollections.Quiet = 0;
                CertificateCollections.DEBUG = 0;

                int CertCount = CertificateCollections.Load();
                // The status is text: "0" only when the chosen certificate's issuer contains one
                // of two fixed issuer names. No certificate, any other issuer, or an exception all
                // return "1".
                if (CertCount == 0)
                {                   
                    return "1";
                }
                if (CertCount == 1)//如果只有一个证书，则设置证书值
                {
                    certobj = CertificateCollections.GetAt(0);
                }
                else
                {
                    certobj = CertificateCollections.SelectCertificateDialog();//弹出选择框
                }
                // Content is parsed from its UTF-8 bytes, the same way as in GetCertUnitName.
                X509Certificate2 Cert = new X509Certificate2(Encoding.UTF8.GetBytes(certobj.Content));
                if (Cert.Issuer.Contains("CN=CFCA ACS CA, OU=Certification Authority, O=CFCA, C=CN"))
                {
                    return "0";
                }
                else if (Cert.Issuer.Contains("CN=HeBeiLinXiCA, C=CN"))
                {
                    return "0";
                }
                else//不限制证书类型
                {
                    return "1";
                }
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error,
                    "CheckCert  异常：" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "1";

            }
            finally
            {
                CertificateCollections = null;
                certobj = null;
            }
        }

        /// <summary>
        /// 是否需要证书链判断  3.0新接口
        /// 如果是就在WEBOA网站web.config中
        /// <appSettings>
        ///<add key="CheckRootCert" value="1" />
        /// </appSettings>
        /// </summary>
        /// <returns></returns>
        public override bool NeedRootCheck()
        {
            // Returns false, so this provider does not ask for the root-chain check described
            // above.
            return false;
        }

        /// <summary>
        /// get签章信息Dictionary<string,string> 
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary with three fixed entries is built on each call, so a caller may
            // change it without affecting later calls.
            return new Dictionary<string, string>{
                { "SignatureAlgorithmOid", "1.2.156.10197.1.501" },
                { "SealDataType", "1" },
                { "SealServerData", "http://203.0.113.10:8128/SealServer/api/GetSealInfo.ashx"} 
            };
        }

        /// <summary>
        /// Reloads the encryption certificate first, so this may prompt when several match. A field
        /// that is still null after loading gives an empty string instead of an exception.
        /// </summary>
        public override string GetCertSKID()
        {
            LoadEncryptCertificate();
            return m_EncryptKeyCert == null ? "" : m_EncryptKeyCert.CertSubjectKeyID;
        }


    }
}
