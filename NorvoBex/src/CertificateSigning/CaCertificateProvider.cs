/*
 * Selects signing and encryption certificates through a shared certificate-collection component,
 * then uses them to sign and verify PKCS#1 data, seal and open envelopes, and emit the
 * browser-side object and script tags for the client component. CAInit must create the shared
 * collection first. LoadSignCertificate and SelectCertEncrypt then reconfigure and reload that one
 * collection and keep the chosen certificates in fields, which the getters fill on first use.
 * Signing and decryption first obtain a PIN: when License.txt sits in the startup directory, a
 * stored PIN is read from the current user's registry and decrypted with a device serial as key,
 * then PromptForPin checks it or replaces it through a dialog. Most failures are logged and turned
 * into empty strings or status codes instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using CertificateLib;
using CaProviderBase = NorvoBex.CommonCA;
using NorvoBex;
using PinDialogs;

namespace CertificateSigning {
    /// <summary>
    /// CFCA证书实现
    /// </summary>
    internal class CaCertificateProvider : NorvoBex.CommonCA {
        /// <summary>
        /// Signing certificate chosen by LoadSignCertificate; the getters load it on first use, and
        /// SignData chooses it again on every call.
        /// </summary>
        private CertificateXClass m_oCert;
        /// <summary>
        /// Encryption certificate chosen by SelectCertEncrypt; GetDecryptSK and the no-file branch
        /// of GetEncryptSK choose it again on each call, while GetCertEncrypt does so only when it
        /// is null.
        /// </summary>
        private CertificateXClass m_oEncryptCert;
        /// <summary>
        /// One collection is shared by both selectors, certificate parsing and the PIN check.
        /// CAInit creates it and CAClose clears it, so most methods expect CAInit to have run.
        /// </summary>
        private CertificateCollectionXClass m_oCertColl;
        /// <summary>
        /// Cached PIN; the empty string means no usable PIN, and SignData and GetDecryptSK test for
        /// it after PromptForPin.
        /// </summary>
        private string m_UserPin = "";
        /// <summary>
        /// GetProgID hands out this same array instance, so a caller that writes into it changes
        /// what later calls return.
        /// </summary>
        private string[] m_CSPArr = new string[] { "", "" };

        /// <summary>
        /// CA类型
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType() {
            // Fixed type identifier, returned as-is.
            return 213;
        }

        /// <summary>
        /// 初始化CA接口
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int invokeType) {
            // invokeType does not affect the result: 1 once a new collection exists, 0 if
            // constructing it throws. Calling this again replaces the collection, and later loads
            // use the new one.
            try {
                //实例化证书集合
                m_oCertColl = new CertificateCollectionXClass();
                return 1;
            } catch (Exception ex) {
                ShowLog("CAInit:" + ex.Message + Environment.NewLine + "TRACE:" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获取客户端能接受的加密方式的渠道列表
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID() {
            return m_CSPArr;
        }

        /// <summary>
        /// 关闭CA接口
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose() {
            // With the collection gone, LoadSignCertificate and SelectCertEncrypt hit a null,
            // catch it and return false until CAInit runs again; DataVerifyOnServer recreates the
            // collection itself.
            m_oCertColl = null;
            m_oCert = null;
            m_oEncryptCert = null;
            m_UserPin = "";
        }

        /// <summary>
        /// 检测签名证书
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LoadSignCertificate() {
            // A null collection (CAInit not yet run) throws on the first property write, and the
            // catch returns false.
            try {
                m_oCertColl.CryptoInterface = 2;
                m_oCertColl.ProviderModuleName = "CFCA";
                m_oCertColl.Quiet = 1;
                m_oCertColl.CF_KeyUsage = 32;
                // The first attempt uses interface 2 with key-usage filter 32; if it finds
                // nothing, the same filter is tried again with interface 1.
                var count = m_oCertColl.Load();
                if (count == 0) {
                    m_oCertColl.CryptoInterface = 1;
                    m_oCertColl.ProviderModuleName = "CFCA";
                    m_oCertColl.Quiet = 1;
                    m_oCertColl.CF_KeyUsage = 32;
                    count = m_oCertColl.Load();
                }
                // Finding nothing after both attempts leaves m_oCert unchanged, so a certificate
                // chosen earlier survives a failed reload.
                if (count == 0) {
                    return false;
                }
                if (count == 1) {
                    m_oCert = (CertificateXClass)m_oCertColl.GetAt(0);
                } else {
                    // With two or more matches the user picks one in a dialog, and this happens on
                    // every call, including each SignData.
                    m_oCert = (CertificateXClass)m_oCertColl.SelectCertificateDialog();
                }
                return true;
            } catch (Exception ex) {
                ShowLog("selectcertsign:" + ex.Message + Environment.NewLine + "TRACE:" + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// 检测加密证书
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SelectCertEncrypt() {
            // Mirrors LoadSignCertificate but uses key-usage filter 16 and stores into
            // m_oEncryptCert. Because the collection is shared, whichever selector ran last
            // decides what it currently holds.
            try {
                m_oCertColl.CryptoInterface = 2;
                m_oCertColl.ProviderModuleName = "CFCA";
                m_oCertColl.Quiet = 1;
                m_oCertColl.CF_KeyUsage = 16;
                var count = m_oCertColl.Load();
                if (count == 0) {
                    m_oCertColl.CryptoInterface = 1;
                    m_oCertColl.ProviderModuleName = "CFCA";
                    m_oCertColl.Quiet = 1;
                    m_oCertColl.CF_KeyUsage = 16;
                    count = m_oCertColl.Load();
                }
                if (count == 0) {
                    return false;
                }
                if (count == 1) {
                    m_oEncryptCert = (CertificateXClass)m_oCertColl.GetAt(0);
                } else {
                    m_oEncryptCert = (CertificateXClass)m_oCertColl.SelectCertificateDialog();
                }
                return true;
            } catch (Exception ex) {
                ShowLog("SelectCertEncrypt:" + ex.Message + Environment.NewLine + "TRACE:" + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// 检测签名证书和加密证书
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int langType, string certDN, string certSN) {
            try {
                // The && short-circuits, so the encryption certificate is only looked for after
                // the signing one was found, and returning 1 needs both. langType, certDN and
                // certSN do not influence the outcome.
                if (LoadSignCertificate() && SelectCertEncrypt()) {
                    return 1;
                }
                return 0;
            } catch (Exception ex) {
                ShowLog("initCert:" + ex.Message + Environment.NewLine + "TRACE:" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// The certificate getters below share one pattern: load the signing certificate if none is
        /// held, read one property, and return "" if anything throws, including the null access
        /// when no certificate could be loaded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN() {
            try {
                if (m_oCert == null) {
                    LoadSignCertificate();
                }
                return m_oCert.SerialNumber;
            } catch (Exception ex) {
                ShowLog("GetCertSN:" + ex.Message + Environment.NewLine + "TRACE:" + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName() {
            try {
                if (m_oCert == null) {
                    LoadSignCertificate();
                }
                string UnitName = m_oCert.FriendlyName;
                // The pattern matches at the leftmost underscore whose remainder, up to the end,
                // is all word characters (letters, digits or underscores). For "abc_Dept_2" it
                // matches at the first "_" and returns "Dept_2"; a name with no underscore, or
                // ending in a space or bracket, is returned whole.
                System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(@"_(\w+)$", System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                System.Text.RegularExpressions.MatchCollection mc = r.Matches(UnitName);
                if (mc.Count > 0) {
                    UnitName = mc[0].Groups[1].Value;
                }
                return UnitName;
            } catch (Exception ex) {
                ShowLog("GetCertUnitName:" + ex.Message + Environment.NewLine + "TRACE:" + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate() {
            try {
                if (m_oCert == null) {
                    LoadSignCertificate();
                }
                return m_oCert.NotAfterSystemTime;
            } catch (Exception ex) {
                ShowLog("GetCertValidDate:" + ex.Message + Environment.NewLine + "TRACE:" + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string level) {
            try {
                if (m_oCert == null) {
                    LoadSignCertificate();
                }
                // Returns the issuer string; level is not consulted.
                return m_oCert.Issuer;
            } catch (Exception ex) {
                ShowLog("GetCertDN:" + ex.Message + Environment.NewLine + "TRACE:" + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSubject() {
            try {
                if (m_oCert == null) {
                    LoadSignCertificate();
                }
                // Returns the organization-code property of the signing certificate.
                return m_oCert.OrganizationCode;
            } catch (Exception ex) {
                ShowLog("GetCertSubject:" + ex.Message + Environment.NewLine + "TRACE:" + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext() {
            try {
                if (m_oCert == null) {
                    LoadSignCertificate();
                }
                return m_oCert.Content;
            } catch (Exception ex) {
                ShowLog("GetCertContext:" + ex.Message + Environment.NewLine + "TRACE:" + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string LoadStoredPin() {
            // The key here comes from GetDeviceNum, which reads the serial without registering a
            // license, whereas SignData uses GetDeviceNumWithLic. Without License.txt, m_UserPin
            // is left untouched and "" is returned.
            var deviceNum = GetDeviceNum();
            var userPin = "";
            if (System.IO.File.Exists(System.Windows.Forms.Application.StartupPath + "/License.txt")) {
                userPin = DecryptStoredPin(deviceNum);
                m_UserPin = userPin;
            }
            return userPin;
        }

        /// <summary>
        /// Leaves in m_UserPin a PIN that the collection's GetContainers accepts, or "" otherwise.
        /// GetContainers is reached through late-bound reflection, and a non-empty cached PIN is
        /// checked without showing the dialog.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PromptForPin() {
            var strChsPIN = "";
            if (m_UserPin != "" && m_UserPin != null) {
                // The result is compared as text, and only exactly "1" counts as accepted.
                string result = m_oCertColl.GetType().InvokeMember("GetContainers", System.Reflection.BindingFlags.InvokeMethod, null, m_oCertColl, new object[] { m_UserPin }).ToString();
                //如果查询失败，需要弹出密码输入窗口
                if (result != "1") {
                    // The dialog is modal, so GetPIN is read only after the user closes it.
                    PinEntryDialog pwdWin = new PinEntryDialog();
                    pwdWin.ShowDialog();
                    strChsPIN = pwdWin.GetPIN();
                    if (pwdWin.exit == "1") {
                        m_UserPin = "";
                    }
                    if (strChsPIN == "") {
                        m_UserPin = "";
                        System.Windows.Forms.MessageBox.Show("取消或者请输入密码！");
                    }
                    // The entered PIN is checked even when it is empty; only a "1" result stores
                    // it, and anything else clears the cache and shows an error.
                    result = m_oCertColl.GetType().InvokeMember("GetContainers", System.Reflection.BindingFlags.InvokeMethod, null, m_oCertColl, new object[] { strChsPIN }).ToString();
                    if (result == "1") {
                        m_UserPin = strChsPIN;
                    } else {
                        m_UserPin = "";
                        System.Windows.Forms.MessageBox.Show("密码不正确！请重新操作！");
                    }
                }
            } else {
                // No cached PIN, so the same dialog-and-check sequence runs straight away.
                PinEntryDialog pwdWin = new PinEntryDialog();
                pwdWin.ShowDialog();
                strChsPIN = pwdWin.GetPIN();
                if (pwdWin.exit == "1") {
                    m_UserPin = "";
                }
                if (strChsPIN == "") {
                    m_UserPin = "";
                    System.Windows.Forms.MessageBox.Show("取消或者请输入密码！");
                }
                string result = m_oCertColl.GetType().InvokeMember("GetContainers", System.Reflection.BindingFlags.InvokeMethod, null, m_oCertColl, new object[] { strChsPIN }).ToString();
                if (result == "1") {
                    m_UserPin = strChsPIN;
                } else {
                    m_UserPin = "";
                    System.Windows.Forms.MessageBox.Show("密码不正确！请重新操作！");
                }
            }
        }


        /// <summary>
        ///  PKCS#1签名，使用摘要方式的签名；
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string src, short addLog) {
            string userPIN = "";
            try {
                // A stored PIN, when present, replaces the cache before PromptForPin checks it, so
                // a PIN saved in the registry spares the dialog.
                if (System.IO.File.Exists(System.Windows.Forms.Application.StartupPath + "/License.txt")) {
                    // This fixed string is passed as the license argument; if reading the serial
                    // throws, GetDeviceNumWithLic rethrows and this method's catch returns "".
                    string deviceNum = GetDeviceNumWithLic("EpSignature_CFCA60");
                    userPIN = DecryptStoredPin(deviceNum);
                    m_UserPin = userPIN;
                }

                PromptForPin();
                // An empty PIN here means the user cancelled or the check failed, so nothing is
                // signed.
                if (m_UserPin == "") { return ""; }
                // If no certificate is found, m_oCert keeps its earlier value, or stays null and
                // the next line throws into the catch.
                LoadSignCertificate();
                m_oCert.UserPIN = m_UserPin;
                // The PIN is placed on the certificate object right before PKCS1String produces
                // the signature text.
                return m_oCert.PKCS1String(src);
            } catch (Exception ex) {
                ShowLog("signData:" + ex.Message + Environment.NewLine + "TRACE:" + ex.StackTrace + "\n明文数据：" + src);
                return "";
            }
        }

        /// <summary>
        /// 验证P7Base64(PKCS#1)签名数据
        /// </summary>
        /// <param name="orgData">原文</param>
        /// <param name="certB64">证书</param>
        ///  <param name="p7SignData">Base64签名数据</param>  
        /// <param name="addLog"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string orgData, string certB64, string p7SignData, short addLog, string fileName, short nVerifyType, short digestMode) {
            // Codes are the reverse of DataVerifyOnServer: "0" means the signature verified, and
            // "1" means it did not or an error occurred. Only orgData, certB64 and p7SignData
            // affect the outcome.
            try {
                CertificateXClass oVerifyCert;
                // A supplied base64 certificate is parsed through the shared collection, so CAInit
                // must have run; an empty one falls back to the local signing certificate.
                if (!string.IsNullOrEmpty(certB64)) {
                    oVerifyCert = (CertificateXClass)m_oCertColl.CreateCertificateBase64(certB64);
                } else {
                    if (m_oCert == null) {
                        LoadSignCertificate();
                    }
                    oVerifyCert = m_oCert;
                }
                // The PKCS1Verify result is compared in text form against "1".
                if (oVerifyCert.PKCS1Verify(p7SignData, orgData).ToString() == Convert.ToString(1)) {
                    return "0";
                } else {
                    return "1";
                }
            } catch (Exception ex) {
                ShowLog("verify data:" + ex.Message + Environment.NewLine + "TraceSatck:" + ex.StackTrace
                    + "\nsrc:" + orgData + "\ncert:" + certB64 + "\nsign:" + p7SignData);
                return "1";
            }
        }

        /// <summary>
        /// Server-side verification with the opposite codes: "1" verified, "0" not verified or
        /// error. It creates the collection when needed, so it works without CAInit, and it logs
        /// through WriteLog instead of ShowLog.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string orgData, string certB64, string p7SignData) {
            try {
                if (m_oCertColl == null) {
                    m_oCertColl = new CertificateCollectionXClass();
                }
                // certB64 is always used here; there is no fallback to a local certificate.
                CertificateXClass verifyCert = (CertificateXClass)m_oCertColl.CreateCertificateBase64(certB64);
                if (verifyCert.PKCS1Verify(p7SignData, orgData).ToString() == Convert.ToString(1)) {
                    return "1";
                } else {
                    return "0";
                }
            } catch (Exception ex) {
                int nLogLevel = 3;
                WriteLog((CABase.LogLevel)nLogLevel, "verify data:" + ex.Message + Environment.NewLine + "TraceSatck:" + ex.StackTrace);
                return "0";
            }
        }

        /// <summary>
        /// Chooses the encryption certificate only when none is held, then returns its Content, or
        /// "" on any failure.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt() {
            try {
                if (m_oEncryptCert == null) {
                    SelectCertEncrypt();
                }
                return m_oEncryptCert.Content;
            } catch (Exception ex) {
                ShowLog("GetCertRGS:" + ex.Message + Environment.NewLine + "TRACE:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Seals orgData with the certificate in the file at certB64Path if that file exists,
        /// otherwise with the locally chosen encryption certificate; any failure returns "".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string orgData, string certB64Path) {
            string p7 = "";
            if (System.IO.File.Exists(certB64Path)) {
                try {
                    ShowLog("加密路径:");
                    // The armor lines and every line break are stripped to leave bare base64, so
                    // "-----BEGIN CERTIFICATE-----\r\nAAAA\r\nBBBB\r\n-----END CERTIFICATE-----"
                    // becomes "AAAABBBB".
                    string oCert = System.IO.File.ReadAllText(certB64Path);   //将证书文件里的内容读出来
                    oCert = oCert.Replace("-----BEGIN CERTIFICATE-----", "");
                    oCert = oCert.Replace("-----END CERTIFICATE-----", "");
                    oCert = oCert.Replace("\r\n", "");
                    //去掉行尾的回车换行（输出文件可能是DOS格式的，因此回车换行符可能会不同，所以全部替换掉）
                    oCert = oCert.Replace("\n", "");
                    oCert = oCert.Replace("\r", "");
                    //生成证书对象
                    CertificateXClass fileCert = (CertificateXClass)(m_oCertColl.CreateCertificateBase64(oCert));
                    p7 = fileCert.EnvSeal(orgData);
                } catch (Exception ex) {
                    ShowLog("GetEncryptSK:" + ex.Message + Environment.NewLine + "TRACE:" + ex.StackTrace);
                    return "";
                }
            } else {
                try {
                    ShowLog("加密路径:");
                    // Without the file, the encryption certificate is chosen again on every call;
                    // if none is found, the earlier one is used, or null throws into the catch.
                    SelectCertEncrypt();
                    p7 = m_oEncryptCert.EnvSeal(orgData);
                } catch (Exception ex) {
                    ShowLog("GetEncryptSK:" + ex.Message + Environment.NewLine + "TRACE:" + ex.StackTrace);
                    return "";
                }
            }
            return p7;
        }

        /// <summary>
        /// Opens an envelope with the encryption certificate after obtaining a PIN. EnvOpen's
        /// output is read as base64 of UTF-8 bytes, so "YWJj" yields "abc"; output that is not
        /// base64, or any other failure, returns "".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string orgData) {
            try {
                PromptForPin();
                // Without a PIN no decryption is attempted.
                if (m_UserPin == "") { return ""; }
                SelectCertEncrypt();
                m_oEncryptCert.UserPIN = m_UserPin;
                string strDataDec = m_oEncryptCert.EnvOpen(orgData);
                Byte[] arr1 = Convert.FromBase64String(strDataDec);
                string plainText = System.Text.Encoding.UTF8.GetString(arr1);
                return plainText;
            } catch (Exception ex) {
                ShowLog("Decrypt:" + ex.Message + Environment.NewLine + "TRACE:" + ex.StackTrace);
                return "";
            }
        }

        #region 签章前端收集方案
        /// <summary>
        /// Builds the HTML a page embeds to load the client components and their scripts; the
        /// control name comes from an app setting, with a fixed default when it is missing or
        /// empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override System.Text.StringBuilder EpClientJS() {
            System.Text.StringBuilder bf = new System.Text.StringBuilder();
            //单独一个控件版                
            string strCF_AXDName = System.Configuration.ConfigurationManager.AppSettings["EP_CA_CFCA_OCX"];
            if (string.IsNullOrEmpty(strCF_AXDName)) { strCF_AXDName = "EpSignature_CFCA60"; }
            string strEXTime = "";
            // Outside an HTTP request the version suffix stays empty. Inside one it joins the
            // application path, the current millisecond (0 to 999) and a fixed tag, so the script
            // URL usually differs between requests.
            if (System.Web.HttpContext.Current != null) {
                strEXTime = System.Web.HttpContext.Current.Request.ApplicationPath + "_" + DateTime.Now.Millisecond + "_CFCA2.1.2";
            }
            bf.AppendLine("<object id=\"JZWTOCX\" codeBase=\"enyzl.CafDllCall.dll#version=1,0,0,1\" classid=\"clsid:65B5F5F0-D0D5-41CD-934B-9EBC6FABD870\" height=\"0\" width=\"0\">");
            bf.AppendLine("<param value=\"true\" name=\"UseUTF8\"/>");
            bf.AppendLine("</object>");
            bf.AppendLine("<script src=\"/Ep.SupportPlatform/Js/EpClientCall.js\" type=\"text/javascript\"></script>");
            bf.AppendLine("<script src=\"/Ep.SupportPlatform/Js/JsonHelper.js\" type=\"text/javascript\"></script>");
            bf.AppendLine("<script src=\"/Ep.SupportPlatform/Js/Cfca_v6/caWrapper.js\" type=\"text/javascript\"></script>");
            bf.AppendLine("<script src=\"/Ep.SupportPlatform/Js/Cfca_v6/CFCA60.js\" type=\"text/javascript\"></script>");
            bf.AppendLine("<script src=\"/Ep.SupportPlatform/Js/Cfca_v6/CfcaAlvorioCa.js?ver=" + strEXTime + "\" type=\"text/javascript\"></script>");
            // The configured name is used twice: with ".exe" appended as a script source, and with
            // ".ocx" appended as the codebase of the second object.
            bf.AppendLine("<script src=\"" + strCF_AXDName + ".exe\" type=\"text/javascript\"></script>");
            bf.AppendLine("<object id=\"'" + strCF_AXDName + "'\" CodeBase=\"" + strCF_AXDName + ".ocx\" classid=\"clsid:30DACB61-67BD-4CA7-8C32-4576E04CB970\" width=\"0\" height=\"0\">");
            bf.AppendLine("<param name=\"_Version\" value=\"65536\"/><param name=\"_ExtentX\" value=\"2275\"/><param name=\"_ExtentY\" value=\"2275\"/>");
            bf.AppendLine("<param name=\"_StockProps\" value=\"0\"/>");
            bf.AppendLine("</object>");
            return bf;
        }

        /// <summary>
        /// Returns only the single object tag, whose codebase points at a cab package under the
        /// platform's tools path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override System.Text.StringBuilder EpClientObj() {
            System.Text.StringBuilder bf = new System.Text.StringBuilder();
            bf.AppendLine("<object ID=\"JZWTOCX\" WIDTH=0 HEIGHT=0 CODEBASE=\"/Ep.SupportPlatform/Tools/activex/Ep.CaDLLCall4ActiveX.cab#version=1,0,0,0\"");
            bf.AppendLine("CLASSID=\"CLSID:65B5F5F0-D0D5-41CD-934B-9EBC6FABD870\"></object>");
            return bf;
        }

        /// <summary>
        /// This provider adds no extra markup, so the builder is returned empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override System.Text.StringBuilder EpClientJS4JS() {
            System.Text.StringBuilder bf = new System.Text.StringBuilder();
            return bf;
        }
        #endregion

        /// <summary>
        /// No component name is reported.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName() {
            return "";
        }

        /// <summary>
        /// Fixed provider-type tag.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType() { return "cfca"; }

        /// <summary>
        /// 获取设备编码
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum() {
            //组件化
            AxOCXTOCHENLib.AxOcxToChen AxC = new AxOCXTOCHENLib.AxOcxToChen();
            ((System.ComponentModel.ISupportInitialize)(AxC)).BeginInit();
            // The ActiveX control is placed on a form that is never shown, between BeginInit and
            // EndInit, so it is initialised before ReadSerial is called.
            System.Windows.Forms.Form f = new System.Windows.Forms.Form();
            f.Controls.Add(AxC);
            ((System.ComponentModel.ISupportInitialize)(AxC)).EndInit();
            try {
                string Num = "";
                // Null and empty serials both come back as "", and errors below are logged and
                // also give "".
                Num = AxC.ReadSerial(4);
                AxC.Dispose();
                if (!string.IsNullOrEmpty(Num)) {
                    return Num;
                }
                return "";
            } catch (Exception ex) {
                ShowLog("GetDeviceNum:" + ex.Message + Environment.NewLine + "TRACE:" + ex.StackTrace);
                return "";
            }
            finally {
                AxC = null;
            }
        }

        /// <summary>
        /// 获取设备编码
        /// </summary>
        /// <param name="strLicensePath">许可证书文件路径</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNumWithLic(string strLicensePath) {
            AxOCXTOCHENLib.AxOcxToChen AxC = null;
            System.Windows.Forms.Form f = null;
            try {
                AxC = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(AxC)).BeginInit();
                f = new System.Windows.Forms.Form();
                f.Controls.Add(AxC);
                ((System.ComponentModel.ISupportInitialize)(AxC)).EndInit();
                // Unlike GetDeviceNum, the license argument is registered with the control before
                // the serial is read, and a null serial becomes "".
                AxC.XSAddAboutLicense(strLicensePath);
                string Num = AxC.ReadSerial(4);
                AxC.Dispose();
                if (Num == null) { Num = ""; }
                return Num;
            } catch (Exception ex) {
                int nLogLevel = 3;
                WriteLog((CABase.LogLevel)nLogLevel, "读取智能盾编号失败:" + ex.Message + Environment.NewLine + "TRACE:" + ex.StackTrace);
                // Errors are logged and rethrown here, so callers must catch them; SignData does.
                throw ex;
            }
            finally {
                f = null;
            }
        }

        /// <summary>
        /// Checks a PIN with a separately created COM object rather than the shared collection: 1
        /// if accepted, 0 if rejected, 2 if the call throws. The object is created outside the try,
        /// so a failure there reaches the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string userPin) {
            Type tp = System.Type.GetTypeFromCLSID(new Guid("D24B7EBD-98F7-44FA-9746-C317DCD1159D"));
            object signx = Activator.CreateInstance(tp);
            try {
                string strResult = signx.GetType().InvokeMember("GetContainers",
                  System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { userPin }).ToString();
                if (strResult == Convert.ToString(1)) {
                    return 1;
                } else {
                    return 0;
                }
            } catch (Exception ex) {
                ShowLog("查询失败！" + ex.Message + Environment.NewLine + "TRACE:" + ex.StackTrace);
                return 2;
            }
            finally {
                signx = null;
            }
        }

        /// <summary>
        /// 判断是否需要ROOT证书检测
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck() {
            // Root-certificate checking is reported as not required.
            return false;
        }

        /// <summary>
        /// 获取证书类型 1:b_CA  2:p7_CA
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType() {
            return 1;
        }

        /// <summary>
        /// Returns "0" whatever the state.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string CheckCert() {
            try {
                return "0";
            } catch (Exception) {
                return "1";
            }
        }

        /// <summary>
        /// Builds a new dictionary on each call with three fixed entries; sealPath is empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo() {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("signName", "【表单区域签章】");
            dic.Add("sealPath", "");
            dic.Add("comment", "【盖章区域说明】");
            return dic;
        }

        #region 系统注册表读写权限
        //读取注册表中保存的密码并用设备编号解密
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string DecryptStoredPin(String DeviceNum) {
            // The device number names the registry value and also gives the 3DES key: padded with
            // '0' to eight characters and cut to eight, so "AB12" becomes "AB120000" and
            // "1234567890" becomes "12345678". A missing value or any exception returns "".
            try {
                string storedPin = ReadRegistryValue(Microsoft.Win32.Registry.CurrentUser, RegistrySubKey, DeviceNum);  //读注册表中数据
                if (storedPin != "") {
                    string Code = ComFunction.Decrypt3DES(storedPin, DeviceNum.PadRight(8, '0').Substring(0, 8));  //3des加解密服务
                    return Code;
                }
                return "";
            } catch (Exception) {
                return "";
            }
        }
        //读取注册表项的值
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ReadRegistryValue(Microsoft.Win32.RegistryKey rkey, string subkeydsp, string HardwareNum) {
            string value = "";
            string keydsp;
            Microsoft.Win32.RegistryKey subkey;
            keydsp = subkeydsp;
            // The subkey is opened with write access requested, and a missing subkey leaves value
            // as "".
            subkey = rkey.OpenSubKey(keydsp, true);
            if (subkey != null) {
                try {
                    // A missing value makes GetValue return null, so ToString throws and the empty
                    // catch keeps "".
                    value = subkey.GetValue(HardwareNum).ToString();
                } catch {
                }
            }
            return value;
        }
        #endregion

        /// <summary>
        /// Subkey under HKEY_CURRENT_USER holding stored PINs, with one value per device number.
        /// </summary>
        public static string RegistrySubKey = @"SafeNetEpointpwd";
    }

}
