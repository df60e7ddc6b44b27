/*
 * Adapts a COM certificate collection to the NorvoBex CommonCA contract. It picks a signing
 * certificate and an encryption certificate from that collection by key usage, and the getters
 * load the signing one on first use when it is still null. Signing and decryption first settle a
 * PIN in m_ssPassword, which comes from an encrypted registry value when a marker file sits in the
 * startup folder and from a dialog otherwise, and then set it as the certificate's UserPIN. CAInit
 * must create the collection before most members can work; DataVerifyOnServer is the only other
 * member that creates it. The serial read through the AxOcxToChen control is both the registry
 * value name and the source of the 3DES key for the stored PIN.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Reflection;
using System.Security.Principal;
using System.Runtime.InteropServices;
using System.Management;
using Microsoft.Win32;
using System.Security.Cryptography;

namespace  CertificateSigning10
{
    /// <summary>
    /// 默认取黑龙江ca的规范
    /// </summary>
    class CertificateProvider13 : NorvoBex.CommonCA
    {
        /// <summary>
        /// Signing certificate chosen by LoadSigningCertificate. It stays null until that succeeds
        /// and again after CAClose, and each getter calls LoadSigningCertificate when it finds it
        /// null.
        /// </summary>
        private CertificateLib.CertificateXClass m_signcert;
        /// <summary>
        /// Encryption certificate chosen by InitCertificates_Encrypt. GetCertEncrypt loads it only
        /// when null, while GetDecryptSK and the no-file path of GetEncryptSK reload it on every
        /// call.
        /// </summary>
        private CertificateLib.CertificateXClass m_encrytcert;
        /// <summary>
        /// Shared collection. Each search sets its CryptoInterface, provider name, Quiet flag and
        /// key-usage filter before Load, so the most recent Load decides what GetAt and the
        /// selection dialog return. Created by CAInit or DataVerifyOnServer and dropped by CAClose.
        /// </summary>
        private CertificateLib.CertificateCollectionXClass m_CertificateCollection;
        /// <summary>
        /// PIN held in memory. An empty string means no usable PIN, and SignData and GetDecryptSK
        /// return "" when it is still empty after PromptForPin.
        /// </summary>
        private string m_ssPassword;
        /// <summary>
        /// Returned unchanged by GetProgID; both entries stay empty strings.
        /// </summary>
        private string[] m_sProgID;
        /// <summary>
        /// Subkey under HKEY_CURRENT_USER that ReadPinFromRegistry searches, with the device serial
        /// as the value name. Because it is public and static, callers can change it before any
        /// read.
        /// </summary>
        public static string RegistryKeyPath = "hljtaxps";

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public CertificateProvider13()
        {
            // Starting with an empty PIN makes the first PromptForPin go straight to the dialog
            // branch.
            m_ssPassword = "";
            m_sProgID = new string[] { "", "" };
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            int result;
            result = 215;
            return result;
        }

        /// <summary>
        /// Creates the collection and loads no certificate. It returns 1 on success, or logs and
        /// returns 0 when the COM object cannot be created, and later members that use the null
        /// collection then fail inside their own catch blocks.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAInit(int iLogLevel)
        {

            try
            {

                m_CertificateCollection = new CertificateLib.CertificateCollectionXClass();
                return 1;
            }
            catch (Exception ex)
            {
                this.ShowLog("CAInit:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return 0;
            }

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return m_sProgID;
        }

        /// <summary>
        /// After this call, CAInit must run again before any certificate search. Otherwise Load is
        /// called on a null collection and the caller logs the error and reports failure.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            m_CertificateCollection = null;
            m_signcert = null;
            m_encrytcert = null;
            m_ssPassword = "";
        }

        /// <summary>
        /// Searches for key usage 32 through interface 2 first and falls back to interface 1 when
        /// nothing is found. One match is taken directly, and two or more open the library's
        /// selection dialog. On zero matches or an exception it returns false and leaves m_signcert
        /// as it was.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool LoadSigningCertificate()
        {
            try
            {
                // All four settings are written before every Load because the encryption search
                // changes the same shared collection.
                m_CertificateCollection.CryptoInterface = 2;
                m_CertificateCollection.ProviderModuleName = "ZSCA3007";
                m_CertificateCollection.Quiet = 1;
                m_CertificateCollection.CF_KeyUsage = 32; //签名证书
                int iCertCount = m_CertificateCollection.Load();
                if (iCertCount == 0)
                {
                    m_CertificateCollection.CryptoInterface = 1; //windows api
                    m_CertificateCollection.ProviderModuleName = "ZSCA3007";
                    m_CertificateCollection.Quiet = 1;
                    m_CertificateCollection.CF_KeyUsage = 32; //签名证书
                    iCertCount = m_CertificateCollection.Load();
                }
                if (iCertCount == 0)//没有证书
                {
                    return false;
                }
                else if (iCertCount == 1)//只有一张证书
                {
                    m_signcert = (CertificateLib.CertificateXClass)m_CertificateCollection.GetAt(0);
                    return true;
                }
                else//有两张以上的证书，显示对话框
                {
                    // Whatever the dialog returns is stored, and the method reports true
                    // regardless of the choice.
                    m_signcert = (CertificateLib.CertificateXClass)m_CertificateCollection.SelectCertificateDialog();
                    return true;
                }



            }
            catch (Exception ex)
            {
                this.ShowLog("InitCertificates_Sign:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Same two-interface search as LoadSigningCertificate, but with key usage 16, and it fills
        /// m_encrytcert. Running one search after the other leaves the collection filtered for
        /// whichever ran last.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool InitCertificates_Encrypt()
        {
            try
            {
                m_CertificateCollection.CryptoInterface = 2;
                m_CertificateCollection.ProviderModuleName = "ZSCA3007";
                m_CertificateCollection.Quiet = 1;
                m_CertificateCollection.CF_KeyUsage = 16; //加密
                int iCertCount = m_CertificateCollection.Load();
                if (iCertCount == 0)
                {
                    m_CertificateCollection.CryptoInterface = 1; //windows api
                    m_CertificateCollection.ProviderModuleName = "ZSCA3007";
                    m_CertificateCollection.Quiet = 1;
                    m_CertificateCollection.CF_KeyUsage = 16; //加密
                    iCertCount = m_CertificateCollection.Load();
                }
                if (iCertCount == 0)//没有证书
                {
                    return false;
                }
                else if (iCertCount == 1)//只有一张证书
                {
                    m_encrytcert = (CertificateLib.CertificateXClass)m_CertificateCollection.GetAt(0);
                    return true;
                }
                else//有两张以上的证书，显示对话框
                {
                    m_encrytcert = (CertificateLib.CertificateXClass)m_CertificateCollection.SelectCertificateDialog();
                    return true;
                }
            }
            catch (Exception ex)
            {
                this.ShowLog("InitCertificates_Encrypt:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return false;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CertInit(int isave, string CaName, string CertSN)
        {
           
            try
            {
                // The && short-circuits, so when no signing certificate is found the encryption
                // search does not run. The method returns 1 only when both searches succeed.
                if (LoadSigningCertificate() && InitCertificates_Encrypt())
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                this.ShowLog("CertInit:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return 0;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {

            try
            {
                // When the lazy load finds nothing, m_signcert stays null and the property read
                // throws. The catch then logs the error and returns "". The getters below follow
                // the same pattern.
                if (m_signcert == null)
                    LoadSigningCertificate();
                return m_signcert.SerialNumber;
            }
            catch (Exception ex)
            {
                this.ShowLog("GetCertSN:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                if (m_signcert == null)
                    LoadSigningCertificate();

                string friname = m_signcert.FriendlyName;
                // Keeps only the first run of characters in the range U+4E00 to U+9FA5. For
                // example, the friendly name "ABC公司证书123" gives "公司证书". A name with no such
                // characters is returned whole.
                Regex regex = new Regex(@"[\u4e00-\u9fa5]+", RegexOptions.IgnoreCase | RegexOptions.Compiled);

                MatchCollection mc = regex.Matches(friname);
                if (mc.Count > 0)
                {
                    friname = mc[0].Value;
                }

                return friname;
            }
            catch (Exception ex)
            {
                this.ShowLog("GetCertUnitName:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
            
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                if (m_signcert == null)
                    LoadSigningCertificate();
                return m_signcert.NotAfterSystemTime;
            }
            catch (Exception ex)
            {
                this.ShowLog("GetCertValidDate:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertDN(string CertSN)
        {
            try
            {
                if (m_signcert == null)
                    LoadSigningCertificate();
                // Returns the Issuer field of the signing certificate.
                return m_signcert.Issuer;
            }
            catch (Exception ex)
            {
                this.ShowLog("GetCertDN:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertSubject()
        {
            try
            {
                if (m_signcert == null)
                    LoadSigningCertificate();
                // Returns the certificate's OrganizationCode property.
                return m_signcert.OrganizationCode;
            }
            catch (Exception ex)
            {
                this.ShowLog("GetCertSubject:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                if (m_signcert == null)
                    LoadSigningCertificate();
                // Returns the certificate's Content property, which GetEncryptSK and DataVerify do
                // not use; GetCertEncrypt returns the same property of the encryption certificate.
                return m_signcert.Content;
            }
            catch (Exception ex)
            {
                this.ShowLog("GetCertConext:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }

      

        /// <summary>
        /// The existence of ssPassword.config only decides whether to look in the registry, and its
        /// contents are never read. When the file exists, the decrypted registry value replaces
        /// m_ssPassword even if it is empty. Otherwise the method returns "" and leaves
        /// m_ssPassword untouched. GetDeviceNum runs in both cases.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string LoadStoredPin()
        {
            string sDevNum = GetDeviceNum();
            string ssPassword = "";
            if (File.Exists(Application.StartupPath + "\\ssPassword.config"))//存在读取文件中密码
            {
                ssPassword = ReadPinFromRegistry(sDevNum);
                m_ssPassword = ssPassword;
            }
            return ssPassword;
        }

        /// <summary>
        /// Callers learn the result only through m_ssPassword, which is the accepted PIN or "". A
        /// PIN that is already held is tried first, and when UsePassword answers "1" the method
        /// returns without any dialog. A rejected stored PIN, or no PIN at all, leads to the
        /// PinDialog, where an empty entry or a refused entry clears the PIN and shows a message
        /// box.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PromptForPin()
        {
            object oTemp;
            string vPassword = "";
            if (!string.IsNullOrEmpty(m_ssPassword))
            {
                // UsePassword is called late-bound through InvokeMember, and its result is
                // compared as a string, so only a value whose ToString is "1" counts as accepted.
                oTemp = m_CertificateCollection.GetType().InvokeMember("UsePassword", BindingFlags.InvokeMethod, null, m_CertificateCollection, new object[] { m_ssPassword });
                if (oTemp.ToString() != "1")
                {
                    PinDialogs.PinDialog loginForm = new PinDialogs.PinDialog();
                    loginForm.ShowDialog();
                    vPassword = loginForm.getV();
                    // Clearing the PIN here does not end the method. The entered value is still
                    // tested below, so the outcome depends only on vPassword.
                    if (loginForm.exit == "1")
                    {
                        m_ssPassword = "";
                    }
                    if (vPassword == "")
                    {
                        m_ssPassword = "";
                        MessageBox.Show("未正确输入Ukey密码！");  //没有执行任何操作，退出
                        return;
                    }
                    oTemp = m_CertificateCollection.GetType().InvokeMember("UsePassword", BindingFlags.InvokeMethod, null, m_CertificateCollection, new object[] { vPassword });
                    if (oTemp.ToString() == "1")
                    {
                        m_ssPassword = vPassword;
                        return;
                    }
                    else
                    {
                        m_ssPassword = "";
                        MessageBox.Show("Ukey密码输入错误！密码校验失败！");
                        return;
                    }
                }
            }
            else
            {
                // Same dialog flow as the rejected-PIN branch above, reached when no PIN is held.
                PinDialogs.PinDialog loginForm = new PinDialogs.PinDialog();
                loginForm.ShowDialog();
                vPassword = loginForm.getV();
                if (loginForm.exit == "1")
                {
                    m_ssPassword = "";
                }
                if (vPassword == "")
                {
                    m_ssPassword = "";
                    MessageBox.Show("未正确输入Ukey密码！");  //没有执行任何操作，退出
                    return;
                }

                oTemp = m_CertificateCollection.GetType().InvokeMember("UsePassword", BindingFlags.InvokeMethod, null, m_CertificateCollection, new object[] { vPassword });
                if (oTemp.ToString() == "1")
                {
                    m_ssPassword = vPassword;
                    return;
                }
                else
                {
                    m_ssPassword = "";
                    MessageBox.Show("Ukey密码输入错误！密码校验失败！");
                    return;
                }

            }

        }

        /// <summary>
        /// Steps in order: read the stored PIN when the marker file exists, verify it or ask for
        /// one with PromptForPin, stop with "" if none is accepted, reload the signing certificate,
        /// set its UserPIN, and return the PKCS1String signature of prefixValue. Any exception is
        /// logged together with prefixValue and yields "".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string SignData(string prefixValue, short encode)
        {
            string sss = "";
            try
            {
                if (File.Exists(Application.StartupPath + "\\ssPassword.config"))//存在读取文件中密码
                {
                    // The serial comes from GetDeviceNumWithLic with a fixed licence string,
                    // unlike LoadStoredPin. That call rethrows its failures, which the outer catch
                    // logs.
                    sss = ReadPinFromRegistry(this.GetDeviceNumWithLic("3330017"));
                    m_ssPassword = sss;
                }


                this.PromptForPin();

                if (m_ssPassword == "")
                {
                    return "";
                }
                // The result is not checked. With no match, the previous m_signcert is used, and a
                // null one throws into the catch. With several certificates, the selection dialog
                // appears on every signing.
                this.LoadSigningCertificate();
                m_signcert.UserPIN = m_ssPassword;
                return m_signcert.PKCS1String(prefixValue);
            }
            catch (Exception ex)
            {
                ShowLog("SignData:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace + Environment.NewLine + "sHashPrefix:" + prefixValue);
                return "";
            }
        }
       

        /// <summary>
        /// An empty SourceString means the signature is checked with the signing certificate,
        /// loaded on first use. Otherwise SourceString is parsed as a base64 certificate. It
        /// returns "0" when PKCS1Verify answers 1, and "1" when it does not or when anything
        /// throws.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerify(string CertBase64String, string SourceString, string SignValueBase64String, short dataType, string prefixValue, short prefixtype, short encode)
        {
            try
            {
                if (string.IsNullOrEmpty(SourceString) && m_signcert == null)
                {
                    LoadSigningCertificate();
                }

                // If the lazy load found nothing, verifyCert is null, and the call below throws
                // into the catch, which returns "1".
                CertificateLib.CertificateXClass verifyCert = string.IsNullOrEmpty(SourceString) ? m_signcert : (CertificateLib.CertificateXClass)m_CertificateCollection.CreateCertificateBase64(SourceString);
                if(verifyCert.PKCS1Verify(SignValueBase64String, CertBase64String).ToString()=="1")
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
                this.ShowLog("DataVerify:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace + Environment.NewLine + "sourceData:" + CertBase64String + Environment.NewLine + "signValue:" + SourceString + Environment.NewLine + "cert:" + SignValueBase64String);
                return "1";
            }
        }

        /// <summary>
        /// Works without CAInit because it creates the collection when missing. Its results are the
        /// reverse of DataVerify: "1" for a valid signature, "0" for an invalid one or an
        /// exception, which is logged at Error level through WriteLog.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string signData, string cert, string base64String)
        {
            try
            {
                if (m_CertificateCollection == null)
                {
                    m_CertificateCollection = new CertificateLib.CertificateCollectionXClass();
                }
                CertificateLib.CertificateXClass verifyCert = (CertificateLib.CertificateXClass)m_CertificateCollection.CreateCertificateBase64(cert);

                if (verifyCert.PKCS1Verify(base64String, signData).ToString() == "1")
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
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, "Verification error!" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "0";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {

            try
            {
                // The return value of the load is ignored; if it finds nothing, m_encrytcert stays
                // null, and reading Content throws into the catch, which returns "".
                if (m_encrytcert == null)
                    InitCertificates_Encrypt();
                return m_encrytcert.Content;
            }
            catch (Exception ex)
            {
                this.ShowLog("GetCertEncrypt:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string sMessage, string cert)
        {
            string equalpsc = "";
            // The cert argument is tried as a file path first. Any string that names no existing
            // file sends the call to the card's own encryption certificate instead.
            if (File.Exists(cert))
            {
                try
                {
                    this.ShowLog("Start GetEncryptSK1");
                    // Strips the PEM armour lines and CRLF pairs to leave the base64 body. For
                    // example, "-----BEGIN CERTIFICATE-----\r\nMIIB\r\n-----END CERTIFICATE-----"
                    // becomes "MIIB". This path needs the collection from CAInit, because it does
                    // not create one.
                    string cert1 = File.ReadAllText(cert).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                    // Lone CR or LF characters left after the CRLF pass are removed as well, so
                    // files with other line endings also reduce to a single base64 line.
                    cert1 = cert1.Replace("\r", "");
                    cert1 = cert1.Replace("\n", "");

                    CertificateLib.CertificateXClass fileCert = (CertificateLib.CertificateXClass)m_CertificateCollection.CreateCertificateBase64(cert1);
                    equalpsc = fileCert.EnvSeal(sMessage);
                }
                catch (Exception ex)
                {
                    this.ShowLog("GetEncryptSK1:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                try
                {
                    this.ShowLog("Start GetEncryptSK2");
                    // Reloads the encryption certificate without checking the result; a null
                    // certificate makes EnvSeal throw, and the call logs and returns "".
                    InitCertificates_Encrypt();
                    equalpsc = m_encrytcert.EnvSeal(sMessage);
                }
                catch (Exception ex)
                {
                    this.ShowLog("GetEncryptSK2:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                    return "";
                }
            }
            return equalpsc;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string Message)
        {

            try
            {

                // Unlike SignData, this does not read the registry first, so it works with
                // whatever PIN is already held or asks for one.
                this.PromptForPin();

                if (m_ssPassword == "")
                {
                    return "";
                }
                this.InitCertificates_Encrypt();
                m_encrytcert.UserPIN = m_ssPassword;
                // The EnvOpen output is treated as base64, and its bytes are decoded as UTF-8. For
                // example, "YWJj" gives the bytes 61 62 63, which decode to "abc". Output that is
                // not valid base64 throws FormatException and yields "".
                byte[] key = Convert.FromBase64String(m_encrytcert.EnvOpen(Message));

                return Encoding.UTF8.GetString(key);

            }
            catch (Exception ex)
            {
                this.ShowLog("GetDecryptSK:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";//解密错误返回空
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override System.Text.StringBuilder EpClientJS()
        {
            StringBuilder script = new StringBuilder();
            // The theAPPId app setting is used when set, and a fixed id is used when it is missing
            // or empty.
            string appId = System.Configuration.ConfigurationManager.AppSettings["theAPPId"];

            if(string.IsNullOrEmpty(appId))
            {
                appId = "3330017";
            }

            string filePath = "";
            // The URL is built only inside an ASP.NET request; elsewhere the hidden input gets an
            // empty value. The trailing slash is trimmed, so a root application yields a path
            // starting with a single "/". The appended millisecond is 0 to 999, so a call at .042
            // gives a name ending in "42.jsp?".
            if(HttpContext.Current!=null)
            {
                filePath = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/xunshengepoint_ca_hlj" + DateTime.Now.Millisecond.ToString() + ".jsp?";
            }
            // Every element below sits inside a hidden paragraph and an outer object, and the last
            // line closes both. The entries with onerror show an alert when the control fails to
            // load.
            script.AppendLine("<p id=\"xsEpClientP\" hidden=true><object id=\"xsEpClientObj\" style=\"display: none\" type=\"application/x-axinmedia\">");
            script.AppendLine("<OBJECT ID=\"XVSMSV2API\"  WIDTH=0 HEIGHT=0CLASSID=\"CLSID:6C49BA95-26A9-4591-9735-E379B8848E66\"></OBJECT>");
            script.AppendLine("<OBJECT ID=\"axindapAgent\" WIDTH=0 HEIGHT=0 CLASSID=\"CLSID:38579C86-E78E-4432-8A7F-D4CD5328FC74\">");
            script.AppendLine("</OBJECT>");
            script.AppendLine("<object id=\"Gra\" style=\"display: none\" classid=\"CLSID:A5F8B877-A0AD-411D-AD96-EDF6EF45669E\" codebase=\"XSSignatureSetup2.cab#version=1,4,28,11\"></object>");
            script.AppendLine("<object id=\"XSSealCtrl1\" style=\"display: none\" classid=\"CLSID:2464C9EB-74FB-44B6-8F3A-4B8DCCFEC2B2\" codebase=\"XSSignatureSetup2.cab#version=1,2,2,1\"></object>");
            script.AppendLine("<object id=\"XSSealCtrl\" style=\"display: none\" classid=\"CLSID:5EA26AFD-E761-433E-B859-E54CDB2484D6\" codebase=\"XSSignatureSetup2.cab#version=1,4,28,11\"></object>");
            script.AppendLine("<OBJECT ID=\"XSSignatureCtrl\" classid=\"CLSID:33F4D99F-0F6E-4C1E-A19E-766536E2B62B\" Codebase=\"XSSignatureSetup.cab#version=1,4,28,11\" width=0 height=0 align=center hspace=0 vspace=0></OBJECT>");
            script.AppendLine("<object id=\"Gra2\" style=\"display: none\" classid=\"CLSID:A5F8B877-A0AD-411D-AD96-EDF6EF45669E\" codebase=\"XSSignatureSetup.cab#version=1,4,28,11\"></object>");
            script.AppendLine("<object id=\"XSSealCtrl12\" style=\"display: none\" classid=\"CLSID:2464C9EB-74FB-44B6-8F3A-4B8DCCFEC2B2\" codebase=\"XSSignatureSetup.cab#version=1,2,2,1\"></object>");
            script.AppendLine("<object id=\"XSSealCtrl2\" style=\"display: none\" classid=\"CLSID:5EA26AFD-E761-433E-B859-E54CDB2484D6\" codebase=\"XSSignatureSetup.cab#version=1,4,28,11\"></object>");          
            script.AppendLine("<OBJECT ID=\"UKEYDataControl\" classid=\"CLSID:C5B72FC5-99E3-4897-8B2E-4E3C3534F397\" Codebase=\"UKeyClientControl.cab#version=1,0,2,5\" WIDTH=\"0\" HEIGHT=\"0\" onerror=\"alert('请检查插件是否加载！请检查否允许下载项！');\"></OBJECT>");
            script.AppendLine("<OBJECT ID=\"UKEYDataControl11\" classid=\"CLSID:39A2F45C-42A4-42B1-9AA4-F2C53D2EC656\" Codebase=\"UKeyClientControl.cab#version=1,0,2,5\" WIDTH=\"0\" HEIGHT=\"0\" onerror=\"alert('请检查插件是否加载！请检查否允许下载项！');\"></OBJECT>");
            script.AppendLine("<OBJECT ID=\"DigestControl\" classid=\"CLSID:9872D341-114A-48e0-B459-17CF99157E09\" Codebase=\"UKeyClientControl.cab#version=1,0,0,14\" WIDTH=\"0\" HEIGHT=\"0\" onerror=\"alert('请检查插件是否加载！请检查否允许下载项！');\"></OBJECT>");
            script.AppendLine("<OBJECT ID=\"ToChen\" classid=\"CLSID:0843E61C-0C39-40e3-AA42-B36482DB60AF\" Codebase=\"ocxtoChen.cab#version=1,0,0,18\" WIDTH=\"0\" HEIGHT=\"0\" onerror=\"alert('请检查插件是否加载！请检查否允许下载项！');\"></OBJECT>");

            script.AppendLine("<OBJECT ID=\"UniqueVerificatecontrol\" classid=\"CLSID:C17F757F-A3EA-4D2A-9A0D-C20BBF6D0DEF\" Codebase=\"CryptoExAx.cab#version=1,2,2,20\" WIDTH=\"0\" HEIGHT=\"0\" onerror=\"alert('请检查插件是否加载！请检查否允许下载项！');\"></OBJECT>");
            script.AppendLine("<input id=\"XS_alg\" value=\"SHA1\" type=\"hidden\" />");
            // The same app id fills three hidden inputs.
            script.AppendLine("<input id=\"XS_appName\" value=\""+appId+"\" type=\"hidden\" />");
            script.AppendLine("<input id=\"XS_appName1\" value=\"" + appId + "\" type=\"hidden\" />");
            script.AppendLine("<input id=\"XS_appName2\" value=\"" + appId + "\" type=\"hidden\" />");          
            script.AppendLine("<input id=\"XS_baseLogo\" value=\"bGRhcA==\" type=\"hidden\" />");
            script.AppendLine("<input id=\"BCDataCtrl\" value=\"ZSCA3007\" type=\"hidden\" />"); 
            //javascript url
            script.AppendLine("<input id=\"XS_jspServletURI\"  value='" + filePath + "'>");
            script.AppendLine("</object></p>");

            return script;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder html = new StringBuilder();
            // The second object's CLSID is the same one that CheckUserPin creates directly on the
            // server side.
            html.AppendLine("<OBJECT ID=\"XSCA2008JDK\" classid=\"clsid:DA0D775D-D328-4974-8BEC-FAFA641E28E6\" Codebase=\"XSCA2008JDK2.cab#version=1,1,0,55\" ALIGN=\"center\" WIDTH=\"0\" HEIGHT=\"0\"></OBJECT>");
            html.AppendLine("<OBJECT ID=\"XSCA2008JDK_1\" classid=\"clsid:AFBB76D5-911F-4ecd-87A7-5910CE53FE8A\" Codebase=\"XSCA2010_JDK_-_DLL.cab#version=1,1,0,55\"align=\"center\"WIDTH=\"0\" HEIGHT=\"0\" hspace=\"0\" VSPACE=\"0\"></OBJECT>");

            return html;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder script = new StringBuilder();
            // Returns an empty builder, so this provider adds no script of this kind.
            return script;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            // An empty name means no handler name is supplied.
            return "";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            return "SJJ0001";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            // The ActiveX wrapper is added to a new Form that is never shown, between BeginInit
            // and EndInit, to host the control. These steps sit outside the try, so a failure here
            // reaches the caller instead of returning "".
            var Msg = new AxOCXTOCHENLib.AxOcxToChen();
            ((System.ComponentModel.ISupportInitialize)(Msg)).BeginInit();
            Form main = new Form();
            main.Controls.Add(Msg);
            ((System.ComponentModel.ISupportInitialize)(Msg)).EndInit();

            try
            {
                string sDevNum = "";

                // The argument 4 is passed to ReadSerial unchanged. An empty or null result and
                // any exception all become "", and exceptions are logged through ShowLog.
                sDevNum = Msg.ReadSerial(4);
                Msg.Dispose();
                if (!string.IsNullOrEmpty(sDevNum))
                {
                    return sDevNum;
                }
                else
                {                    
                    return "";
                }
            }
            catch (Exception ex)
            {
                
                this.ShowLog("GetDeviceNum:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";//获取设备序列号失败
            }
            finally
            {
                Msg = null;
            }
        }

        /// <summary>
        /// Same hosting steps as GetDeviceNum, but a licence string is registered through
        /// XSAddAboutLicense before the read. A null serial becomes "". Any failure is logged at
        /// Error level and rethrown, so callers must catch it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDeviceNumWithLic(string itmLic)
        {
            string sDevNum = null;
            AxOCXTOCHENLib.AxOcxToChen axOcxToChen = null;
            try
            {
                axOcxToChen = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(axOcxToChen)).BeginInit();
                Form tmpFormOCX = new Form();
                tmpFormOCX.Controls.Add(axOcxToChen);
                ((System.ComponentModel.ISupportInitialize)(axOcxToChen)).EndInit();
                axOcxToChen.XSAddAboutLicense(itmLic);
                sDevNum = axOcxToChen.ReadSerial(4);
                axOcxToChen.Dispose();
             
                if (sDevNum == null)
                {
                    sDevNum = "";
                }
                return sDevNum;
            }
            catch (Exception ex)
            {
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, "GetDeviceNumWithLic:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                throw ex;
            }
            finally
            {              
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string upPIN)
        {
            // A new COM object is created by CLSID on every call, outside the try, so an
            // unregistered class throws to the caller. Returns 1 when UsePassword answers "1", 0
            // for any other answer, and 2 when the call throws.
            object theTempOCX = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("AFBB76D5-911F-4ecd-87A7-5910CE53FE8A")));
            try
            {
                if (theTempOCX.GetType().InvokeMember("UsePassword", BindingFlags.InvokeMethod, null, theTempOCX, new object[] { upPIN }).ToString() == "1")
                {
                    return 1;//UKey PIN码校验成功
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                this.ShowLog("CheckUserPin:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return 2;//验证失败
            }
            finally
            {
                theTempOCX = null;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            // Returns false on every call.
            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            //返回是硬件还是软件证书
            return 1;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string CheckCert()
        {
            // Returns "0" on every call, because nothing inside the try can throw.
            try
            {
                return "0";
            }
            catch (Exception)
            {
                return "1"; //证书验证错误
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary is built on each call, so callers can change it without affecting
            // later calls.
            return new Dictionary<string, string>
            {
               { "attachment","atthlj"},
               { "signId", "17" },
               { "stampSealEnable", "true"}
           };
        }

        /// <summary>
        /// Looks up the value named after the serial and decrypts it with 3DES. The key is the
        /// serial padded on the right with '0' and cut to eight characters, so "A1B2C" gives
        /// "A1B2C000" and "1234567890" gives "12345678". A missing value, or any exception
        /// including a failed decryption, returns "".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string ReadPinFromRegistry(string sDevNum)
        {
            try
            {
                string reStr = ReadRegistryValue(Registry.CurrentUser, RegistryKeyPath, sDevNum);
                if (reStr != "")
                {
                    return NorvoBex.ComFunction.Decrypt3DES(reStr, sDevNum.PadRight(8, '0').Substring(0, 8));
                }
                else
                {
                    return "";
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Opens the subkey with write access even though it only reads. A missing subkey returns
        /// "". A missing value makes ToString throw on null, and that is swallowed, so the result
        /// is also "". Exceptions from OpenSubKey itself are not caught here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string ReadRegistryValue(RegistryKey root, string subKey, string strKey)
        {
            string registryValue = "";
            RegistryKey Key = root.OpenSubKey(subKey, true);
            if (Key != null)
            {
                try
                {
                    registryValue = Key.GetValue(strKey).ToString();
                }
                catch (Exception)
                {
                }
            }
            return registryValue;
        }
    }
}
