/*
 * Adapts a COM certificate library, reached late-bound through reflection, to the CommonCA
 * interface and builds the matching browser-side script. CertInit, or GetDeviceNum, creates the
 * root COM object, loads one collection filtered for signing keys ("32") and one for encryption
 * keys ("16"), and keeps the first certificate of each or the one picked in a dialog. Each
 * certificate's Content is cached as text. The getters, signing, verification and envelope methods
 * then work on these cached certificate objects, so one of those two methods must run before them.
 * EpClientObj emits the object tags and script includes, and EpClientJS emits EpCaObj methods that
 * do the same work in the page through $SmartCA. Most methods catch exceptions, log them with
 * ShowLog and return "" or 0.
 */
using NorvoBex;
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Diagnostics;
using Microsoft.Win32;

using System.Configuration;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Net.Security;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.Utilities.Encoders;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using ThoughtWorks.QRCode.Codec;
using System.Web.Security;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using ThoughtWorks;
using System.Web;
using System.Security.Cryptography;
using System.Web.Services.Protocols;

namespace NorvoBex.TORNERIA
{
    /// <summary>
    /// All state lives in instance fields, so each instance holds its own COM object, selected
    /// certificates and cached PIN.
    /// </summary>
    class TORNERIAImp : CommonCA
    {
        #region CA共用接口实现

        /// <summary>
        /// CA接入提供商类型：408 js方式 CA厂商：烟台云智天成
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            // Fixed provider code; it does not depend on any initialisation or loaded certificate.
            return 408;
        }

        /// <summary>
        /// 获取扩展可选控件名称
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            // Returns the ProgIDS array itself rather than a copy, so a caller that changes an
            // element changes this field.
            return this.ProgIDS;
        }

        /// <summary>
        /// Root late-bound COM object. It stays null until CAInit, CertInit or GetDeviceNum creates
        /// it, and CAClose sets it back to null.
        /// </summary>
        private object SmartCA;
        /// <summary>
        /// Signing-certificate collection. CertInit and GetDeviceNum each replace it with a fresh
        /// instance.
        /// </summary>
        private object colx;
        /// <summary>
        /// Encryption-certificate collection set by CertInit. The file branch of GetEncryptSK also
        /// overwrites it.
        /// </summary>
        private object jmcolx;

        /// <summary>
        /// Currently selected signing certificate, read by GetCertSN, GetCertUnitName,
        /// GetCertValidDate, GetCertDN, SignData and DataVerify. It is null if the load failed and
        /// the dialog gave no certificate, and those methods then fall into their catch blocks.
        /// </summary>
        private object certx;//签名证书
        /// <summary>
        /// Runtime type of certx, used to invoke its property getters. It is always assigned
        /// together with a non-null certx.
        /// </summary>
        private Type zsinfo;

        private Type jmzsinfo;
        /// <summary>
        /// Selected encryption certificate, used by GetEncryptSK when no certificate file is given
        /// and by GetDecryptSK.
        /// </summary>
        private object jmcertx;//加密证书
        private string containernametemp = "";
        private string containername = "";
        /// <summary>
        /// Content of the signing certificate captured by CertInit. It stays "" until a certificate
        /// is found, and GetCertConext returns it as is.
        /// </summary>
        private string sigCert = "";
        /// <summary>
        /// Content of the encryption certificate captured by CertInit and returned by
        /// GetCertEncrypt.
        /// </summary>
        private string encCert = "";

        /// <summary>
        /// CA驱动初始化
        /// </summary>
        /// <param name="CAType"></param>
        /// <returns>0:失败 1:成功</returns>
        public override int CAInit(int CAType)
        {
            try
            {
                // The COM object is created only once. Later calls reuse it and still return 1.
                if (SmartCA == null)
                {
                    // Creating the instance throws when the class cannot be instantiated on this
                    // machine, and the catch below turns that into 0.
                    Type TQtype = Type.GetTypeFromCLSID(new Guid("DDF735A8-97E6-4DAC-87DC-6BDBB0A5742F"));
                    SmartCA = Activator.CreateInstance(TQtype);
                }
                return 1;
            }
            catch (Exception ex)
            {
                this.ShowLog("YZT驱动初始化异常：" + ex.Message + Environment.NewLine + "YZT错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// CA证书初始化
        /// </summary>
        /// <param name="CertType">0:unipki方式 1：客户端安装驱动 2：非文鼎HTML5方式(F5状态)</param>
        /// <param name="szSignCert"></param>
        /// <param name="szEncCert"></param>
        /// <returns></returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Same lazy creation as CAInit, so CertInit also works when CAInit was never
                // called.
                if (SmartCA == null)
                {
                    Type TQtype = Type.GetTypeFromCLSID(new Guid("DDF735A8-97E6-4DAC-87DC-6BDBB0A5742F"));
                    SmartCA = Activator.CreateInstance(TQtype);
                }
                #region 初始化签名证书
                // A new collection is created on every call, and the previous colx is dropped.
                colx = SmartCA.GetType().InvokeMember("CreateCertificateCollectionXInstance", System.Reflection.BindingFlags.InvokeMethod, null, SmartCA, null);
                colx.GetType().InvokeMember("CF_KeyUsage", System.Reflection.BindingFlags.SetProperty, null, colx, new object[] { "32" });//证书密钥用法             
                colx.GetType().InvokeMember("cryptoInterface", System.Reflection.BindingFlags.SetProperty, null, colx, new object[] { "1" });//加密设备
                // Only a Load result of exactly 1 counts as found; any other value leads to the
                // selection dialog.
                int testx = Convert.ToInt32(colx.GetType().InvokeMember("Load", System.Reflection.BindingFlags.InvokeMethod, null, colx, null));
                if (testx == 1)
                {
                    // Index 0 is taken, so when several certificates match, the first one in the
                    // collection wins.
                    certx = colx.GetType().InvokeMember("GetAt", System.Reflection.BindingFlags.InvokeMethod, null, colx, new object[] { 0 });

                    zsinfo = certx.GetType();
                    object svInfo = zsinfo.InvokeMember("Content", System.Reflection.BindingFlags.GetProperty, null, certx, null);
                    // The Content property is turned into text with ToString; a null Content
                    // throws here and makes CertInit return 0.
                    sigCert = svInfo.ToString();
                }
                else//未找到签名证书加载器提示选择
                {
                    // If the dialog gives null, certx becomes null while zsinfo and sigCert keep
                    // their previous values.
                    certx = colx.GetType().InvokeMember("SelectCertificateDialog", System.Reflection.BindingFlags.InvokeMethod, null, colx, null);
                    if (certx != null)
                    {
                        zsinfo = certx.GetType();
                        object svInfo = zsinfo.InvokeMember("Content", System.Reflection.BindingFlags.GetProperty, null, certx, null);
                        sigCert = svInfo.ToString();
                    }
                }
                #endregion
                #region 初始化加密证书
                jmcolx = SmartCA.GetType().InvokeMember("CreateCertificateCollectionXInstance", System.Reflection.BindingFlags.InvokeMethod, null, SmartCA, null);
                // Same steps as the signing block, but with key usage "16" for the encryption
                // certificate.
                jmcolx.GetType().InvokeMember("CF_KeyUsage", System.Reflection.BindingFlags.SetProperty, null, jmcolx, new object[] { "16" });//证书密钥用法
                jmcolx.GetType().InvokeMember("cryptoInterface", System.Reflection.BindingFlags.SetProperty, null, jmcolx, new object[] { "1" });//加密设备
                int testjmx = Convert.ToInt32(jmcolx.GetType().InvokeMember("Load", System.Reflection.BindingFlags.InvokeMethod, null, jmcolx, null));
                if (testjmx == 1)
                {

                    jmcertx = jmcolx.GetType().InvokeMember("GetAt", System.Reflection.BindingFlags.InvokeMethod, null, jmcolx, new object[] { 0 });
                    jmzsinfo = jmcertx.GetType();
                    object svInfo = jmzsinfo.InvokeMember("Content", System.Reflection.BindingFlags.GetProperty, null, jmcertx, null);
                    encCert = svInfo.ToString();
                }
                else//未找到加密证书加载器提示选择
                {
                    jmcertx = jmcolx.GetType().InvokeMember("SelectCertificateDialog", System.Reflection.BindingFlags.InvokeMethod, null, jmcolx, null);
                    if (jmcertx != null)
                    {
                        jmzsinfo = jmcertx.GetType();
                        object svInfo = jmzsinfo.InvokeMember("Content", System.Reflection.BindingFlags.GetProperty, null, jmcertx, null);
                        encCert = svInfo.ToString();
                    }
                }
                #endregion
                // Returns 1 even when neither certificate was chosen, so success does not
                // guarantee that certx or jmcertx is non-null.
                return 1;
            }
            catch (Exception ex)
            {
                this.ShowLog("YZT证书初始化异常：" + ex.Message + Environment.NewLine + "YZT错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// CA驱动关闭
        /// </summary>
        public override void CAClose()
        {
            // Only the root object is released. certx, jmcertx, sigCert and encCert remain, so the
            // getters keep answering from the old selection.
            SmartCA = null;
        }

        /// <summary>
        /// Cached PIN. Once it is non-empty, GetPinFromUser returns it without asking again.
        /// </summary>
        private string pin = "";

        /// <summary>
        /// Built from the executable's folder; whether this file exists decides if GetPinFromUser
        /// tries the registry lookup.
        /// </summary>
        private string DetectionToolPath = Application.StartupPath + @"\DetectionTool2.exe";

        private string[] ProgIDS = new string[] { "gdca_sof_com.SofMain.1", "EStamper.UI.NewForm" };
        /// <summary>
        /// Returns true whatever isNeedPwd is.
        /// </summary>
        private bool FS_Login(bool isNeedPwd)
        {
            return true;
        }
        /// <summary>
        /// Subkey under HKEY_CURRENT_USER in which GetUserPin looks for a value named after the
        /// device number.
        /// </summary>
        private static string REGSOFTKEYNAME = @"SOFTWARE\AlvorioDetecitonTool\Keys";
        /// <summary>
        /// Returns "" when the subkey does not exist or the value is absent. A missing value makes
        /// GetValue return null, ToString then throws, and the empty catch swallows it.
        /// </summary>
        private static string GetRegistryData(RegistryKey root, string subkey, string name)
        {
            string retValue = "";
            RegistryKey rk = root.OpenSubKey(subkey, true);
            if (rk != null)
            {
                try
                {
                    retValue = rk.GetValue(name).ToString();
                }
                catch (Exception) { }
            }
            return retValue;
        }
        /// <summary>
        /// Resolution order: the cached pin, then the registry entry for the device (only when the
        /// detection tool exists), then the password dialog.
        /// </summary>
        private string GetPinFromUser()
        {
            try
            {
                if (this.pin == "")
                {
                    if (File.Exists(this.DetectionToolPath))
                    {
                        string deviceNum = GetDeviceNum();
                        // GetDeviceNum returns "" rather than null on failure, so this branch is
                        // still taken, and GetUserPin then looks up a value named by the empty
                        // string.
                        if (deviceNum != null)
                        {
                            string userPin = "";
                            userPin = GetUserPin(deviceNum);
                            if (!string.IsNullOrEmpty(userPin))
                            {
                                this.pin = userPin;
                                return this.pin;
                            }
                        }

                    }
                    // Fallback dialog. Whatever passText holds becomes the cache, and an empty
                    // entry means the next call shows the dialog again.
                    frmPassWord pwd = new frmPassWord();
                    pwd.ShowDialog();
                    this.pin = pwd.passText;
                }
                return this.pin;

            }
            catch (Exception) { return ""; }
        }

        private static string GetUserPin(string deviceNum)
        {
            try
            {
                // GetRegistryData already turns a missing key or value into "", which the next
                // check treats as no stored PIN.
                string pin2 = GetRegistryData(Registry.CurrentUser, TORNERIAImp.REGSOFTKEYNAME, deviceNum);
                if (pin2 != "")
                {
                    // The 3DES key is the device number padded with '0' to at least 8 characters
                    // and cut to its first 8. For example "A1B2C3" becomes "A1B2C300", and
                    // "ABCDEFGHIJ" becomes "ABCDEFGH".
                    return ComFunction.Decrypt3DES(pin2, deviceNum.PadRight(8, '0').Substring(0, 8));
                }
                return "";
            }
            catch (Exception) { return ""; }
        }
        /// <summary>
        /// 获取CA中心机构
        /// </summary>
        /// <returns></returns>
        private string GetIssuerFS()
        {
            // An AppSettings value FSCerDN that is present and non-empty is returned unchanged and
            // replaces the built-in default completely.
            string FSCADN = ConfigurationManager.AppSettings["FSCerDN"];
            if (string.IsNullOrEmpty(FSCADN))
            {
                FSCADN = "keyid:77:43:09:10:F7:15:8B:3A:B0:11:D2:4C:7B:07:94:04:F0:14:54:46;keyid:95:4D:13:1F:6B:21:91:09:6F:16:12:8A:65:BC:0B:56:0B:11:6B:C8;keyid:11:8F:E3:FD:39:19:1D:9C:19:1F:49:37:6E:AC:44:8C:55:EA:14:BD@keyid:C9:ED:D1:C9:81:60:83:37:75:67:E6:C7:07:69:7C:8D:12:AB:AB:FC;keyid:54:1D:35:C6:6D:2D:4F:8C:A9:28:F5:BF:2B:59:47:9B:29:38:4C:5C;keyid:0C:7B:EB:62:73:03:75:FA:8C:4A:24:0C:F6:8F:3B:21:65:7E:17:E9;keyid:06:B9:1F:D5:9D:B2:0C:F1:C4:84:74:42:C2:30:25:E2:09:DA:56:D8;keyid:B1:47:64:44:19:5F:65:CC:40:BB:06:4B:E9:79:04:E0:1E:EC:B5:4E;keyid:2D:09:43:82:F9:4A:57:6A:84:26:B0:75:F7:B3:AB:D4:F9:DC:C1:6F;keyid:B2:A3:D9:0F:62:06:4A:23:7C:9C:9B:BD:5A:3A:0C:E2:F9:7C:A2:70;keyid:5A:0A:C6:9C:63:4D:3A:6B:CE:5C:2F:EF:18:37:4E:FE:90:90:4A:EB;keyid:1C:6F:2E:FA:3B:4C:05:60:DA:70:E4:6F:2B:FE:5E:5A:4A:A3:D7:18;keyid:86:5B:3A:66:CF:B9:DF:45:1A:0D:DD:F9:8A:E0:A5:51:FA:31:F1:9D;keyid:06:84:94:44:8D:EB:A4:EA:F2:16:52:9E:25:92:11:79:B4:A5:2A:E9;keyid:08:8F:C8:40:40:82:1E:84:A3:FB:4C:6C:CE:91:A4:D1:5A:A2:C6:C6;keyid:F1:D4:F7:43:0D:02:0D:A0:BD:C0:51:A4:70:78:04:03:FB:B9:47:45@keyid:1F:E6:CF:D4:8F:C5:22:2A:97:4A:29:8A:15:E7:16:C9:92:34:C4:B6;keyid:AC:3B:EC:AF:0C:A3:50:0E:EF:AF:AF:B4:4F:6C:3B:DB:D1:57:D2:89;keyid:FB:B7:D4:56:17:58:8C:23:7D:D5:F8:42:01:D4:ED:77:9B:57:EB:E9@keyid:0D:0F:22:0B:72:A3:A1:D4:7D:BA:18:91:F7:C6:2F:3B:AB:00:8B:6B;keyid:45:EA:37:8D:72:3F:B5:A6:04:6F:C3:2A:C9:AD:DD:EE:E6:CB:4E:8D;keyid:51:2D:67:DB:FC:BC:E6:65:2D:C8:4E:6A:62:57:7F:09:8D:92:E3:A9;keyid:8A:7B:46:5A:CE:11:65:D8:53:B9:51:7A:42:EF:47:3D:0A:8C:B8:E8;keyid:6A:75:4B:7F:23:60:22:9D:DC:96:09:4B:5A:B3:10:32:57:4F:60:EA;keyid:89:31:04:91:7B:43:AA:AA:9A:BF:84:1D:9B:86:EE:F0:B8:70:99:A0;";
            }
            return FSCADN;
        }

        /// <summary>
        /// 获取证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // If CertInit never ran, zsinfo is null, the call throws, and the catch returns ""
                // without logging.
                string nfa = zsinfo.InvokeMember("SerialNumber", System.Reflection.BindingFlags.GetProperty, null, certx, null).ToString();
                return nfa;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// 获取CA公司类型
        /// </summary>
        /// <returns> 1:武汉天喻CA 2：北京数字证书CA 3：北京CFCA 4：福建CFCA 5：海峡CA 6：福建CNCA 8:广州CA</returns>
        private int GetCAType()
        {
            try
            {
                // Both the normal path and the catch return 5.
                return 5;
            }
            catch (Exception ex)
            {
                this.ShowLog("YZT证书获取锁CA公司类型异常：" + ex.Message + Environment.NewLine + "YZT错误堆栈为：" + ex.StackTrace);
                return 5;
            }
        }

        /// <summary>
        /// 获取单位名称
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                // Reads the Subject string from the signing certificate through late-bound
                // property access.
                string Subject = zsinfo.InvokeMember("Subject", System.Reflection.BindingFlags.GetProperty, null, certx, null).ToString();
                // Captures the CN value up to the next comma. For "C=CN, CN=Example Unit, O=X" the
                // result is "Example Unit". A CN that itself contains a comma is cut at that
                // comma.
                Regex r = new Regex(@"CN\s*=\s*([^,]+)");
                Match m = r.Match(Subject);
                if (m.Success)
                {
                    Subject = m.Groups[1].Value.Trim();
                }
                // When no CN is found, the whole Subject is returned unchanged.
                return Subject;
            }
            catch (Exception ex)
            {
                this.ShowLog("YZT证书获取单位名称异常：" + ex.Message + Environment.NewLine + "YZT错误堆栈为：" + ex.StackTrace);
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
                // The text comes from the COM object's ToString, so its date format is whatever
                // that object produces.
                string NotAfterSystemTime = zsinfo.InvokeMember("NotAfterSystemTime", System.Reflection.BindingFlags.GetProperty, null, certx, null).ToString();
                return NotAfterSystemTime;

            }
            catch (Exception ex)
            {
                this.ShowLog("YZT证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "YZT错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书颁发者DN
        /// </summary>
        /// <param name="WhichDN"></param>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // WhichDN is not read; the Subject of the signing certificate is returned whatever
                // it holds.
                string Subject = zsinfo.InvokeMember("Subject", System.Reflection.BindingFlags.GetProperty, null, certx, null).ToString();
                return Subject;
            }
            catch (Exception ex)
            {
                this.ShowLog("YZT证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "YZT错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// 获取证书签名公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                // Returns the value cached by CertInit, or "" before a certificate was found.
                return this.sigCert;
            }
            catch (Exception ex)
            {
                this.ShowLog("YZT证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "YZT错误堆栈为：" + ex.StackTrace);
                return "";
            }


        }
        /// <summary>
        /// 数字签名
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nDigest">0:(SHA-1)1:(SHA-256)4:SM3</param>
        /// <returns></returns>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // strData is passed as given and nDigest is not forwarded, so the COM object's
                // PKCS1String decides the digest.
                object nfa = certx.GetType().InvokeMember("PKCS1String", System.Reflection.BindingFlags.InvokeMethod, null, certx, new object[] { strData });
                return nfa.ToString();
            }
            catch (Exception ex)
            {
                // The log entry includes the full original text.
                this.ShowLog("YZT签名异常：" + ex.Message + Environment.NewLine + "YZT错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// 数字签名验证
        /// </summary>
        /// <param name="strOrgData">被签名的原文</param>
        /// <param name="strCer">签名证书的Base64编码</param>
        /// <param name="StrDs">签名数据</param>
        /// <param name="nDigest">0:(SHA-1)1:(SHA-256)4:SM3</param>
        /// <param name="strAddress">保留</param>
        /// <param name="intPort">保留</param>
        /// <param name="intSerVerify">保留</param>
        /// <returns></returns>

        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // The original is verified as UTF-8 Base64, so "abc" is passed as "YWJj".
                string orgdatabase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(strOrgData));
                // With an empty strCer the cached signing certificate verifies; otherwise a
                // certificate object is built from the Base64 text in strCer.
                object verx = certx;
                if (!string.IsNullOrEmpty(strCer))
                {
                    object vcolx = SmartCA.GetType().InvokeMember("CreateCertificateCollectionXInstance", System.Reflection.BindingFlags.InvokeMethod, null, SmartCA, null);
                    verx = vcolx.GetType().InvokeMember("CreateCertificateBase64", System.Reflection.BindingFlags.InvokeMethod, null, vcolx, new object[] { strCer });
                }
                // Arguments go in the order signature, then Base64 original.
                string nfa = verx.GetType().InvokeMember("PKCS1Verify", System.Reflection.BindingFlags.InvokeMethod, null, verx, new object[] { StrDs, orgdatabase64 }).ToString();
                // A COM result of "0" is mapped to "1" (verified). Any other result, like any
                // exception, yields "0".
                if (nfa.Equals("0"))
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
                this.ShowLog("YZT验签异常：" + ex.Message + Environment.NewLine + "YZT错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// 服务器验签
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Returns "0" for every input without contacting any server.
                return "0";
            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, "YZT服务器验签异常：" + ex.Message + Environment.NewLine + "YZT错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }
        /// <summary>
        /// 获取证书加密公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Returns the value cached by CertInit, or "" before an encryption certificate was
                // found.
                return this.encCert;
            }
            catch (Exception ex)
            {
                this.ShowLog("YZT证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "YZT错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 数字信封加密
        /// strData 使用对称密钥加密
        /// strCertPath 数字信封使用的证书路径
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCertPath"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string nfa = "";
            // As in DataVerify, the plaintext is sealed as UTF-8 Base64.
            string orgdatabase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(strData));
            if (File.Exists(strCertPath))
            {
                ShowLog("YZT使用软证书加密");
                try
                {
                    // Strips the PEM markers and, in the next two lines, all CR and LF characters,
                    // leaving only the Base64 body that CreateCertificateBase64 expects.
                    string pubkeyfile = File.ReadAllText(strCertPath)
                                         .Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");//去掉全部换行，编码后才是正确证书
                    pubkeyfile = pubkeyfile.Replace("\r", "");
                    pubkeyfile = pubkeyfile.Replace("\n", "");

                    // Overwrites the jmcolx field that CertInit set, while jmcertx stays
                    // unchanged.
                    jmcolx = SmartCA.GetType().InvokeMember("CreateCertificateCollectionXInstance", System.Reflection.BindingFlags.InvokeMethod, null, SmartCA, null);
                    object fileCertx = jmcolx.GetType().InvokeMember("CreateCertificateBase64", System.Reflection.BindingFlags.InvokeMethod, null, jmcolx, new object[] { pubkeyfile });
                    nfa = fileCertx.GetType().InvokeMember("EnvSeal", System.Reflection.BindingFlags.InvokeMethod, null, fileCertx, new object[] { orgdatabase64 }).ToString();
                }
                catch (Exception ex)
                {
                    this.ShowLog("YZT证书公钥加密异常：" + ex.Message + Environment.NewLine + "YZT错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                // With no certificate file, the encryption certificate chosen in CertInit seals
                // the data. This branch has no try block, so its exceptions reach the caller
                // instead of being logged.
                nfa = jmcertx.GetType().InvokeMember("EnvSeal", System.Reflection.BindingFlags.InvokeMethod, null, jmcertx, new object[] { orgdatabase64 }).ToString();
            }
            return nfa;
        }

        /// <summary>
        /// 数字信封解密
        /// strData
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // EnvOpen's text result is decoded from Base64 and then as UTF-8, which reverses
                // the encoding done in GetEncryptSK.
                byte[] decodebytes = Convert.FromBase64String(jmcertx.GetType().InvokeMember("EnvOpen", System.Reflection.BindingFlags.InvokeMethod, null, jmcertx, new object[] { strData }).ToString());
                return Encoding.UTF8.GetString(decodebytes);
            }
            catch (Exception ex)
            {
                this.ShowLog("YZT数据解密异常：" + ex.Message + Environment.NewLine + "YZT错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// 前端处理js代码
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            StringBuilder nfaSt = new StringBuilder();
            #region 烟台云智天成
            if (string.IsNullOrEmpty(ConfigurationManager.AppSettings["FSCerDN"]) == true)
            {
                string FSCADN = this.GetIssuerFS();
            }
            string pwdhtm = "";
            if (HttpContext.Current != null)
            {
                pwdhtm = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id=" + DateTime.Now.Millisecond.ToString();
            }
            // Page-level variables shared by the generated functions. InitClientCert sets sigcert
            // and DeviceSN, and EncCert sets enccert, so those two must run before SignData, the
            // default-certificate VerifyData, Encrypt, Decrypt and CheckPin.
            nfaSt.AppendLine("var sigcert = '';var enccert='';var DeviceSN='';");
            // Each function reads its variable right after the $SmartCA call, so a value appears
            // only when the callback has run before that call returns.
            nfaSt.AppendLine("EpCaObj.prototype.InitClientCert = function () {  $SmartCA.getCertInfo('','','','','32','1','1','0',function(res){  DeviceSN=res.DeviceSN;sigcert=res.Content});  if(DeviceSN){return true;}else{return false;};  }");
            nfaSt.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{  var rtn;  $SmartCA.getCertInfo('','','','','32','1','1','0',function(res){ rtn=res.SerialNumber});return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // The backslashes are doubled so the emitted JavaScript sees \s. It is the same CN
            // rule as GetCertUnitName, but a Subject without CN makes cnMatch null, and the
            // resulting error goes to ThrowEx.
            nfaSt.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn;  $SmartCA.getCertInfo('','','','','32','1','1','0',function(res){ rtn=res.Subject});   const cnMatch = rtn.match(/CN\\s*=\\s*([^,]+)/); return cnMatch[1].trim(); }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            nfaSt.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn;  $SmartCA.getCertInfo('','','','','32','1','1','0',function(res){ rtn=res.Content});  return rtn;}catch(ex){ThrowEx('读取签名信息出现异常，请检查锁是否插好!!!');}}");
            // Key usage '16' selects the encryption certificate, matching CertInit, and also
            // stores its content in enccert for Encrypt and Decrypt.
            nfaSt.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var rtn;  $SmartCA.getCertInfo('','','','','16','1','1','0',function(res){ rtn=res.Content;enccert=res.Content;});  return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            nfaSt.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{  var rtn;  $SmartCA.getCertInfo('','','','','16','1','1','0',function(res){ rtn=res.DeviceSN}); return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            nfaSt.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            // Reads from the PdfView object emitted by EpClientObj and removes one leading and one
            // trailing double quote.
            nfaSt.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{  return document.getElementById(\"PdfView\").object.getSealStr().replace(/^\"|\"$/g, ''); }catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            nfaSt.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{var rtn;  $SmartCA.getCertInfo('','','','','32','1','1','0',function(res){ rtn=res.NotAfterSystemTime});  return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // The error callback stores ErrorMsg in rtn, so a failed signing returns the error
            // text instead of a signature.
            nfaSt.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ var rtn; $SmartCA.pkcs1String(OrgData, sigcert, '', 'SM3', '1','1', '1', function(res){rtn=res.signData;},function(err){rtn=err.ErrorMsg});return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // btoa(unescape(encodeURIComponent(...))) produces UTF-8 Base64, the same form
            // DataVerify builds on the server. A missing certificate argument falls back to
            // sigcert.
            nfaSt.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ var rtn; var orgdatabase64=btoa(unescape(encodeURIComponent(OrgData)));  $SmartCA.pkcs1StringVerify(orgdatabase64, (SingCerInfo||sigcert), SinInfo, '1', function(res){rtn=res;},function(err){ rtn=err.ErrorMsg;});  return rtn;  }catch(ex){ThrowEx('数据验签出现异常!');}}");
            // Encrypt seals with enccert using 'sm4-ecb'. Both results and errors are written to
            // the browser console, and on error rtn stays undefined.
            nfaSt.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{var rtn; $SmartCA.envSealString(OrgData,enccert,'','sm4-ecb','1',function(res){console.log(res);rtn=res.envData;},function(err){console.log(err)}); return rtn;  }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            nfaSt.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{  var rtn; $SmartCA.envOpenString(JiaMiData,enccert,'','1',function(res){console.log(res);rtn=res.envData;},function(err){console.log(err)}); return rtn;   }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            nfaSt.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ var rtn;  $SmartCA.getCertInfo('','','','','32','1','1','0',function(res){ rtn=res.Subject});return rtn;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // An empty password returns 2 before the device is touched. Otherwise the check uses
            // DeviceSN set by InitClientCert.
            nfaSt.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { if(pwd=='') return 2;try{ var rtn; $SmartCA.VerifyUserPin(DeviceSN,pwd,function(res){ rtn=res;},function(res){ rtn=res;});  if(!rtn&&rtn=='0'){ return '1';}else{return 0;}}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            #endregion
            return nfaSt;
        }


        /// <summary>
        /// 检测是否IE内核
        /// </summary>
        /// <returns></returns>
        public bool CheckIsIE()
        {
            // Needs HttpContext.Current, so it only works during a web request. The comparison is
            // case-insensitive by upper-casing the browser name.
            string browserName = HttpContext.Current.Request.Browser.Browser;
            if (browserName.ToUpper() != "IE" && browserName.ToUpper() != "INTERNETEXPLORER")
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// 动态控件加载
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder strScript = new StringBuilder();
            // Trimming '/' turns a root application path "/" into "", so the script sources below
            // become "/JavaScript/...".
            string contextPath = HttpContext.Current.Request.ApplicationPath.TrimEnd('/');


            #region 烟台云智天成
            // Zero-size object tags. The id PdfView is what QianZhangInfo reads, and the keypki
            // CLSID is the same one CAInit instantiates on the server.
            strScript.AppendLine("<object classid='clsid:80699FE6-C4F4-44EE-BE77-9D4D10D9CB10' height='0' width='0' id='PdfView' ></object>");
            strScript.AppendLine("<object classid='clsid:DDF735A8-97E6-4DAC-87DC-6BDBB0A5742F' height='0' width='0' id='keypki' ></object>");
            strScript.AppendLine("<object classid='clsid:44CD5091-C022-4B9B-9F47-9E4C182B4459' height='0' width='0' id='certreq' ></object>");
            #endregion
            // The IE-specific library is included before the general library, in this order.
            strScript.AppendLine("<script type=\"text/javascript\" src=\"" + contextPath + "/JavaScript/fs/SmartCA_PKI_IE_Lib.js\"></script>");
            strScript.AppendLine("<script type=\"text/javascript\" src=\"" + contextPath + "/JavaScript/fs/SmartCA_PKI_Lib.js\"></script>");

            return strScript;
        }


        /// <summary>
        /// 生成ocx代码 所有通过activeX方式获取PIN码，初始化控件等操作必须要添加threading='STA' 防止实例化控件造成页面中断
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            // Returns an empty name, so no control tag is generated by this method.
            return "";
        }
        /// <summary>
        /// 开启页面时，获取证书类型
        /// </summary>
        /// <returns>  1:武汉天喻CA 2：北京数字证书CA 3：北京CFCA 4：福建CFCA 5：海峡CA 6：福建CNCA 8:广州CA</returns>
        public override string ZhengShuType()
        {
            // Constant answer, independent of any loaded certificate.
            return "2";
        }
        /// <summary>
        /// 为JS文件提供的函数
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder, so no extra script is added for JS files.
            return new StringBuilder();
        }

        /// <summary>
        /// 识别USBKEY类型 用于区分USBKEY型号的判断 如使用方法：var CA=new EpCaObj;var type=CA.GetCerType();
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            // Always reports USB key type 1.
            return 1;
        }
        /// <summary>
        /// 检测证书是否正常
        /// </summary>
        /// <returns>1:正常 小于0 异常</returns>
        public override string CheckCert()
        {
            try
            {
                // Reports "1" without inspecting any certificate.
                return "1";
            }
            catch (Exception)
            {
                return "0";
            }



        }
        /// <summary>
        /// 测试通过签名值
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Fixed sample of original data, public certificate and signature value for a test
            // verification. Callers must use these exact Chinese key names.
            return new Dictionary<string, string>()
            {
            {"数据原文","MQ==" },
            {"数据公钥","MIICuzCCAl+gAwIBAgIPBwACICAEJxEAAAAYEZKRMAwGCCqBHM9VAYN1BQAwYDELMAkGA1UEBhMCQ04xMjAwBgNVBAoMKUdVQU5HIERPTkcgQ0VSVElGSUNBVEUgQVVUSE9SSVRZIENPLixMVEQuMR0wGwYDVQQDDBRHRENBIFRydXN0QVVUSCBFMSBDQTAeFw0yMDA0MjYxNjAwMDBaFw0yMTA0MjYxNjAwMDBaMIGAMQ0wCwYDVQQGHgQAQwBOMQ8wDQYDVQQIHgZef04cdwExDzANBgNVBAceBm3xVzNeAjETMBEGA1UECh4KZzpnhG1Li9UANDEjMCEGA1UECx4abfFXM14CZT9enJHHjS1OLV/DZnphZ15zU/AxEzARBgNVBAMeCmc6Z4RtS4vVADQwWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAAR03tsqf42BM0OHQnoCiVvPDj3N4Yh19G7ZM3+n+DKt6lxDqZoqwklMtlDb+9K4yIY9oAkWjvs541rrkxrngfa4o4HYMIHVMB8GA1UdIwQYMBaAFBGP4/05GR2cGR9JN26sRIxV6hS9MB0GA1UdDgQWBBT8ozZuFQZA2tAsgtTt1pO6B7U7XDALBgNVHQ8EBAMCBsAwFgYFKlYLBwMEDRMLMjAyMDA0MjcwMDgwJwYGYIEchu8kBB0MGzU1NUA1MDA3WloxTWpBeU1EQTBNamN3TURnPTAmBgYqVgsHgX8EHAwaye7b2srQ1f64rrLJubrW0NDE1se728a9zKgwHQYFKlYVAQMEFAwSMDA3MDEyMDIwMDQyNzEwMDI4MAwGCCqBHM9VAYN1BQADSAAwRQIgPbw6r4Eo+9Xf9plb1FqthRFIS5thlH9MsYQ6NyLBM28CIQDsu0Tr8IYceWCCe88GBJAtPFdsHCludbmRNoESIm/1/g=="},
            {"数据签名值","MIID3AYKKoEcz1UGAQQCAqCCA8wwggPIAgEBMQ4wDAYIKoEcz1UBgxEFADAMBgoqgRzPVQYBBAIBoIICvzCCArswggJfoAMCAQICDwcAAiAgBCcRAAAAGBGSkTAMBggqgRzPVQGDdQUAMGAxCzAJBgNVBAYTAkNOMTIwMAYDVQQKDClHVUFORyBET05HIENFUlRJRklDQVRFIEFVVEhPUklUWSBDTy4sTFRELjEdMBsGA1UEAwwUR0RDQSBUcnVzdEFVVEggRTEgQ0EwHhcNMjAwNDI2MTYwMDAwWhcNMjEwNDI2MTYwMDAwWjCBgDENMAsGA1UEBh4EAEMATjEPMA0GA1UECB4GXn9OHHcBMQ8wDQYDVQQHHgZt8VczXgIxEzARBgNVBAoeCmc6Z4RtS4vVADQxIzAhBgNVBAseGm3xVzNeAmU/XpyRx40tTi1fw2Z6YWdec1PwMRMwEQYDVQQDHgpnOmeEbUuL1QA0MFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEdN7bKn+NgTNDh0J6Aolbzw49zeGIdfRu2TN/p/gyrepcQ6maKsJJTLZQ2/vSuMiGPaAJFo77OeNa65Ma54H2uKOB2DCB1TAfBgNVHSMEGDAWgBQRj+P9ORkdnBkfSTdurESMVeoUvTAdBgNVHQ4EFgQU/KM2bhUGQNrQLILU7daTuge1O1wwCwYDVR0PBAQDAgbAMBYGBSpWCwcDBA0TCzIwMjAwNDI3MDA4MCcGBmCBHIbvJAQdDBs1NTVANTAwN1paMU1qQXlNREEwTWpjd01EZz0wJgYGKlYLB4F/BBwMGsnu29rK0NX+uK6yybm61tDQxNbHu9vGvcyoMB0GBSpWFQEDBBQMEjAwNzAxMjAyMDA0MjcxMDAyODAMBggqgRzPVQGDdQUAA0gAMEUCID28Oq+BKPvV3/aZW9RarYURSEubYZR/TLGEOjciwTNvAiEA7LtE6/CGHHlggnvPBgSQLTxXbBwpbnW5kTaBEiJv9f4xgeEwgd4CAQEwczBgMQswCQYDVQQGEwJDTjEyMDAGA1UECgwpR1VBTkcgRE9ORyBDRVJUSUZJQ0FURSBBVVRIT1JJVFkgQ08uLExURC4xHTAbBgNVBAMMFEdEQ0EgVHJ1c3RBVVRIIEUxIENBAg8HAAIgIAQnEQAAABgRkpEwDAYIKoEcz1UBgxEFADANBgkqgRzPVQGCLQEFAARHMEUCIQDuzqj9Ll5RnMVPURpCooDPBEY6laroXi9S187qdcVJIQIgQRYUi5AqOwoBhviqXI8noEHEEi2mR+WOGrg7QYhA3tc="}
            };
        }

        public override bool IsNeedCheckGetCertSN()
        {
            // Returns false unconditionally.
            return false;
        }


        /// <summary>
        /// 校验PIN码
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            try
            {
                // Creates a new instance from the CLSID of the certreq tag on every call. It
                // passes "" as the first argument and strPwd as the second, and converts the COM
                // result to int unchanged.
                object certreq = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("44CD5091-C022-4B9B-9F47-9E4C182B4459")));
                object intx = certreq.GetType().InvokeMember("VerifyUserPin", System.Reflection.BindingFlags.InvokeMethod, null, certreq, new object[] { "", strPwd });
                return Convert.ToInt32(intx);

            }
            catch (Exception ex)
            {
                this.ShowLog("YZT校验PIN码异常：" + ex.Message + Environment.NewLine + "YZT错误堆栈为：" + ex.StackTrace);
                // Any exception, including a failed conversion of the result, is reported as 2.
                return 2;
            }

        }

        public override bool IsNeedCheckCertEncrypt()
        {
            // Returns false unconditionally.
            return false;
        }
        /// <summary>
        /// 获取设备号
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            try
            {
                string nfa="";
                // Same lazy creation as CAInit, so this method can run before any initialisation.
                if (SmartCA == null)
                {
                    Type TQtype = Type.GetTypeFromCLSID(new Guid("DDF735A8-97E6-4DAC-87DC-6BDBB0A5742F"));
                    SmartCA = Activator.CreateInstance(TQtype);
                }
                // Repeats CertInit's signing-collection load and overwrites colx, certx and
                // zsinfo. Calling it after a dialog choice therefore switches the certificate to
                // the first one in the collection.
                colx = SmartCA.GetType().InvokeMember("CreateCertificateCollectionXInstance", System.Reflection.BindingFlags.InvokeMethod, null, SmartCA, null);
                colx.GetType().InvokeMember("CF_KeyUsage", System.Reflection.BindingFlags.SetProperty, null, colx, new object[] { "32" });//证书密钥用法             
                colx.GetType().InvokeMember("cryptoInterface", System.Reflection.BindingFlags.SetProperty, null, colx, new object[] { "1" });//加密设备
                int testx = Convert.ToInt32(colx.GetType().InvokeMember("Load", System.Reflection.BindingFlags.InvokeMethod, null, colx, null));
                // No dialog is shown here; when Load does not return 1, "" is returned.
                if (testx == 1)
                {
                    certx = colx.GetType().InvokeMember("GetAt", System.Reflection.BindingFlags.InvokeMethod, null, colx, new object[] { 0 });

                    zsinfo = certx.GetType();
                    object svInfo = zsinfo.InvokeMember("DeviceSN", System.Reflection.BindingFlags.GetProperty, null, certx, null);
                     nfa = svInfo.ToString();
                }
                return nfa;
            }
            catch (Exception ex)
            {
                // Logs the full exception text, including type and stack, and then returns "".
                this.ShowLog("介质号获取失败：" + ex.ToString() );
                return "";
            }
        }
        #endregion
    }
}
