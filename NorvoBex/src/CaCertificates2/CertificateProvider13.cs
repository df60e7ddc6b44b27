/*
 * Finds a signing certificate and an encryption certificate through a COM certificate collection,
 * then uses them to sign data, verify signatures, seal and open data envelopes, and read
 * certificate fields for the NorvoBex CommonCA framework. CAInit creates the shared collection and
 * CertInit loads both certificates. Most getters load a certificate again when its cached field is
 * null. Both loaders reuse one collection and overwrite its filter properties before each Load, so
 * whichever loader ran last leaves its filter in place. Most methods catch failures, log the
 * message and stack trace with WriteLog, and return an empty string or a status code; the class
 * also builds client-side script and markup text from string-table entries and app settings.
 */
using System;
using System.Collections.Generic;
using CaCertificates2;

namespace CaCertificates2
{

    //CA驱动类
    internal class CertificateProvider13 : NorvoBex.CommonCA
    {//签名证书
        /// <summary>
        /// Cached signing certificate. LoadSignCert fills it and CAClose clears it. The getters
        /// below call LoadSignCert again whenever this is null.
        /// </summary>
        private CertificateLib.CertificateXClass signCert;
        //加密证书
        private CertificateLib.CertificateXClass encryptCert;
        //ca控件对象
        private CertificateLib.CertificateCollectionXClass certCollection;
        /// <summary>
        /// GetProgID returns this array itself, not a copy. The constructor sets it to two empty
        /// strings.
        /// </summary>
        private string[] progIds;

        public CertificateProvider13()
        {
            progIds = new string[] { "", "" };
        }

        //获取CA类型
        public override int CAType()
        {
            // A fixed code that does not depend on any loaded certificate.
            return 225;
        }

        /// <summary>
        /// Creates the collection that the loaders and GetEncryptSK use without a null check, so it
        /// must run before CertInit or any getter. It returns 1 on success. If the COM object
        /// cannot be created, it logs and returns 0. The flag is ignored.
        /// </summary>
        public override int CAInit(int flag)
        {
            try
            {
                certCollection = new CertificateLib.CertificateCollectionXClass();
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1543666) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1543698) + ex.StackTrace);
                return 0;
            }
        }

        public override string[] GetProgID()
        {
            return progIds;
        }

        /// <summary>
        /// Drops all three references. CAInit has to run again before any loader, because the
        /// loaders use certCollection without checking it.
        /// </summary>
        public override void CAClose()
        {
            certCollection = null;
            signCert = null;
            encryptCert = null;
        }

        /// <summary>
        /// Sets the provider module and issuer filter from the string table, sets key usage to 32,
        /// then loads. Load returns the match count: 0 returns false and leaves any earlier
        /// signCert in place, 1 takes the only entry, and more than 1 lets the user pick in a
        /// dialog. The key-usage value is the only filter setting that differs from
        /// LoadEncryptCert.
        /// </summary>
        public bool LoadSignCert()
        {

            certCollection.ProviderModuleName = (StringTable.StringTable.GetString2(1223034));
            certCollection.CryptoInterface = 3;
            certCollection.Quiet = 1;
            certCollection.CF_KeyUsage = 32;
            certCollection.CF_Issuer_Contains = (StringTable.StringTable.GetString2(1520680));
            // Load applies the filter properties set just above, and its count selects the branch
            // below.
            int cert_num = certCollection.Load();
            if (cert_num == 0)
            {
                // Does not clear signCert, so a certificate found on an earlier call stays cached.
                return false;
            }
            else if (cert_num == 1)
            {
                signCert = (CertificateLib.CertificateXClass)certCollection.GetAt(0);
                return true;
            }
            else
            {
                //如果有多张证书，则自动弹出选择框
                signCert = (CertificateLib.CertificateXClass)certCollection.SelectCertificateDialog();
                return true;
            }
        }

        /// <summary>
        /// Mirrors LoadSignCert but uses key usage 16 and fills encryptCert. Because both loaders
        /// share certCollection, calling one after the other replaces the filter and the loaded
        /// contents.
        /// </summary>
        public bool LoadEncryptCert()
        {
            certCollection.ProviderModuleName = (StringTable.StringTable.GetString2(1223034));
            certCollection.CryptoInterface = 3;
            certCollection.Quiet = 1;
            certCollection.CF_KeyUsage = (16); //加密证书
            certCollection.CF_Issuer_Contains = (StringTable.StringTable.GetString2(1520680));
            int cert_num = certCollection.Load();
            if (cert_num == 0)
            {
                return false;
            }
            else if (cert_num == 1)
            {
                encryptCert = (CertificateLib.CertificateXClass)certCollection.GetAt(0);
                return true;
            }
            else
            {
                //如果有多张证书，则自动弹出选择框
                encryptCert = (CertificateLib.CertificateXClass)certCollection.SelectCertificateDialog();
                return true;
            }
        }

        /// <summary>
        ///     驱动初始化
        /// </summary>
        public override int CertInit(int flag, string param1, string param2)
        {
            // Loads the signing certificate first and the encryption certificate only if that
            // succeeds. It returns 1 only when both loaders found at least one match. It returns 0
            // when either finds none or when anything throws (after logging). The flag and both
            // string parameters are ignored.
            try
            {
                if (LoadSignCert())
                {
                    if (LoadEncryptCert())
                    {
                        return 1;
                    }
                    return 0;
                }
                return 0;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1543726) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1543698) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        ///     获取证书编号
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                // If loading found nothing, signCert stays null and the property read below
                // throws. The catch then logs the error and returns "".
                if (signCert == null)
                {
                    LoadSignCert();
                }
                return signCert.SerialNumber;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1543758) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1543698) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        ///     获取单位名称
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                if (signCert == null)
                {
                    LoadSignCert();
                }
                // Starts from the friendly name. If the upper-cased issuer contains a string-table
                // marker and the name matches a string-table pattern, the last six characters are
                // cut. For example, a 20-character name becomes its first 14 characters. If the
                // name is shorter than six, Substring throws and the method returns "".
                string name = signCert.FriendlyName;
                if (signCert.Issuer.ToUpper().Contains(StringTable.StringTable.GetString2(1521104)))
                {
                    if (new System.Text.RegularExpressions.Regex(StringTable.StringTable.GetString2(1528282), System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Compiled).Matches(name).Count > 0)
                    {
                        name = name.Substring(0, name.Length - 6);
                    }
                }

                return name;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1543794) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1543698) + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                if (signCert == null)
                {
                    LoadSignCert();
                }
                // Returns the library's formatted NotAfter time of the signing certificate, which
                // is its expiry end.
                return signCert.NotAfterSystemTime;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1543832) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1543698) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Ignores data and returns the issuer of the signing certificate, not its subject.
        /// </summary>
        public override string GetCertDN(string data)
        {
            try
            {
                if (signCert == null)
                {
                    LoadSignCert();
                }
                return signCert.Issuer;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1543872) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1543698) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Unlike its siblings, this method has no try/catch. The null check returns "" when
        /// loading found nothing, but an exception from LoadSignCert itself, such as a null
        /// collection, reaches the caller.
        /// </summary>
        public override string GetCertSubject()
        {
            if (signCert == null)
            {
                LoadSignCert();
            }
            return signCert == null ? "" : signCert.OrganizationCode;
        }

        public override string GetCertConext()
        {
            try
            {
                if (signCert == null)
                {
                    LoadSignCert();
                }
                // Returns the library's Content property of the signing certificate.
                return signCert.Content;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1543912) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1543698) + ex.StackTrace);
                return "";
            }
        }

        //签名接口
        public override string SignData(string data, short flag)
        {
            try
            {
                if (signCert == null)
                {
                    LoadSignCert();
                }
                // Signs data with PKCS1String. The flag does not affect the result. On failure,
                // the log line also records the input data.
                string sig = signCert.PKCS1String(data); //生成数字签名
                return sig;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1543954) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1543698) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + data);
                return "";
            }
        }

        /// <summary>
        ///     验证签名方法
        /// </summary>
        public override string DataVerify(string data, string certBase64, string signValue, short flag1, string extra, short flag2, short flag3)
        {
            try
            {
                // The result starts as entry 69826 and switches to 11324 only when PKCS1Verify's
                // result, as text, equals entry 69826. So a match gives 11324, and a mismatch or
                // an exception gives 69826. DataVerifyOnServer uses the opposite mapping.
                string verifyResult = StringTable.StringTable.GetString2(69826);
                // Creates the collection if CAInit has not run, so verification works without
                // initialization. The new collection stays in the field for later calls.
                bool newCollection = certCollection == null;
                if (newCollection)
                {
                    certCollection = new CertificateLib.CertificateCollectionXClass();
                }
                // Verifies against the certificate the caller supplies as base64, not against
                // signCert. The extra parameter and the three flags are ignored.
                CertificateLib.CertificateXClass verifyCert = (CertificateLib.CertificateXClass)certCollection.CreateCertificateBase64(certBase64);
                if (verifyCert.PKCS1Verify(signValue, data).ToString() == StringTable.StringTable.GetString2(69826))
                {
                    verifyResult = StringTable.StringTable.GetString2(11324);
                }
                return verifyResult;
            }
            catch (Exception ex)
            {
                // The failure log includes the data, the certificate text and the signature value.
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1543980) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1543698) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + data + StringTable.StringTable.GetString2(94774) + certBase64 + StringTable.StringTable.GetString2(94796) + signValue);
                return StringTable.StringTable.GetString2(69826);
            }
        }

        public override string DataVerifyOnServer(string data, string certBase64, string signValue)
        {
            try
            {
                // Starts at entry 11324 and becomes 69826 when the verify result matches entry
                // 69826. On an exception it returns 11324, so callers must know which of the two
                // verify methods they called.
                string verifyResult = StringTable.StringTable.GetString2(11324);
                bool newCollection = certCollection == null;
                if (newCollection)
                {
                    certCollection = new CertificateLib.CertificateCollectionXClass();
                }
                CertificateLib.CertificateXClass verifyCert = (CertificateLib.CertificateXClass)certCollection.CreateCertificateBase64(certBase64);
                if (verifyCert.PKCS1Verify(signValue, data).ToString() == StringTable.StringTable.GetString2(69826))
                {
                    verifyResult = StringTable.StringTable.GetString2(69826);
                }
                return verifyResult;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1544006) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1543698) + ex.StackTrace);
                return StringTable.StringTable.GetString2(11324);
            }
        }

        /// <summary>
        ///     获取加密证书公钥
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                // Loads the encryption certificate if needed and returns its Content property. If
                // none is found, encryptCert stays null and the catch returns "".
                if (encryptCert == null)
                {
                    LoadEncryptCert();
                }
                return encryptCert.Content;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1544038) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1543698) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// If certPath names an existing file, reads it, removes five fixed string-table
        /// substrings, builds a certificate from what remains and seals data to it. Otherwise it
        /// loads the encryption certificate from the store and seals with that. ShowLog records
        /// which branch ran. The file branch needs certCollection, which CAInit or a verify call
        /// creates.
        /// </summary>
        public override string GetEncryptSK(string data, string certPath)
        {
            string retvalue = "";
            if (System.IO.File.Exists(certPath))
            {
                ShowLog(StringTable.StringTable.GetString2(1544080));
                // Replace removes every occurrence of each substring in turn, so what remains is
                // the only text passed to CreateCertificateBase64.
                string cert = System.IO.File.ReadAllText(certPath).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "").Replace(StringTable.StringTable.GetString2(77326), "");

                cert = cert.Replace(StringTable.StringTable.GetString2(80340), "");
                cert = cert.Replace(StringTable.StringTable.GetString2(80346), "");
                try
                {
                    CertificateLib.CertificateXClass fileCert = (CertificateLib.CertificateXClass)certCollection.CreateCertificateBase64(cert);
                    retvalue = fileCert.EnvSeal(data);
                }
                catch (Exception ex)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1544112) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1543698) + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog(StringTable.StringTable.GetString2(1544146));
                try
                {
                    // Loads the certificate on every call, even if encryptCert is already set, so
                    // a dialog can appear each time several certificates match.
                    LoadEncryptCert();
                    retvalue = encryptCert.EnvSeal(data);
                }
                catch (Exception ex) { WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1544178) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1543698) + ex.StackTrace); return ""; }
            }

            return retvalue;
        }

        public override string GetDecryptSK(string data)
        {
            try
            {
                // Loads the encryption certificate again before each opening. EnvOpen's output is
                // decoded as base64 and the bytes are read as UTF-8. For example, "aGk=" gives
                // bytes 0x68 0x69, which is "hi". Output that is not valid base64 throws
                // FormatException, and the method returns "".
                LoadEncryptCert();
                var msg = Convert.FromBase64String(encryptCert.EnvOpen(data));
                return System.Text.Encoding.UTF8.GetString(msg);
            }
            catch (Exception ex) { WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1544212) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1543698) + ex.StackTrace); return ""; }
        }

        /// <summary>
        /// Builds script text one line at a time from string-table entries, in the order shown. The
        /// ip value is inserted into two lines and the port into one. Each value comes from app
        /// settings, or from a string-table default when the setting is missing.
        /// </summary>
        public override System.Text.StringBuilder EpClientJS()
        {
            System.Text.StringBuilder jsStr = new System.Text.StringBuilder();
            // AppSettings returns null for a missing key, and IsNullOrEmpty treats null and an
            // empty value the same, so either one falls back to the default.
            string ip = System.Configuration.ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1542982)];
            if (string.IsNullOrEmpty(ip))
            {
                ip = StringTable.StringTable.GetString2(1520680);
            }
            string port = System.Configuration.ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1543000)];
            if (string.IsNullOrEmpty(port))
            {
                port = StringTable.StringTable.GetString2(1543028);
            }
            jsStr.AppendLine(StringTable.StringTable.GetString2(1437486));
            jsStr.AppendLine(StringTable.StringTable.GetString2(846156));
            jsStr.AppendLine(StringTable.StringTable.GetString2(1224574) + ip + StringTable.StringTable.GetString2(1522700));
            jsStr.AppendLine(StringTable.StringTable.GetString2(1225616) + ip + StringTable.StringTable.GetString2(1523152));
            jsStr.AppendLine(StringTable.StringTable.GetString2(1345148));
            jsStr.AppendLine(StringTable.StringTable.GetString2(1227002));
            jsStr.AppendLine(StringTable.StringTable.GetString2(1523600));
            jsStr.AppendLine(StringTable.StringTable.GetString2(1227882));
            jsStr.AppendLine(StringTable.StringTable.GetString2(1228214));
            jsStr.AppendLine(StringTable.StringTable.GetString2(1228548));
            jsStr.AppendLine(StringTable.StringTable.GetString2(1228924));
            jsStr.AppendLine(StringTable.StringTable.GetString2(1229286));
            jsStr.AppendLine(StringTable.StringTable.GetString2(1229638) + port + StringTable.StringTable.GetString2(1229784));
            jsStr.AppendLine(StringTable.StringTable.GetString2(1230198));
            jsStr.AppendLine(StringTable.StringTable.GetString2(1524270));
            jsStr.AppendLine(StringTable.StringTable.GetString2(1231034));
            jsStr.AppendLine(StringTable.StringTable.GetString2(1341704));
            jsStr.AppendLine(StringTable.StringTable.GetString2(1035426));
            jsStr.AppendLine(StringTable.StringTable.GetString2(1233652));
            return jsStr;
        }

        public override System.Text.StringBuilder EpClientObj()
        {
            System.Text.StringBuilder axPlugin = new System.Text.StringBuilder();
            // Always emits the same three string-table lines; no settings are read.
            axPlugin.AppendLine(StringTable.StringTable.GetString2(1235036));
            axPlugin.AppendLine(StringTable.StringTable.GetString2(1038612));
            axPlugin.AppendLine(StringTable.StringTable.GetString2(113762));
            return axPlugin;
        }

        //js函数为了兼容性
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            // Always returns an empty builder.
            System.Text.StringBuilder axPlugin = new System.Text.StringBuilder();
            return axPlugin;
        }

        //js对象为了兼容性
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        ///     CA证书类型
        /// </summary>
        public override string ZhengShuType()
        {
            // Returns a fixed string-table entry that does not depend on any loaded certificate.
            return StringTable.StringTable.GetString2(69820);
        }

        /// <summary>
        ///     获取硬件编码
        /// </summary>
        public override string GetDeviceNum()
        {
            try
            {
                // Creates a new COM object on each call and returns the device serial for index 0
                // as text. On failure it logs and rethrows with `throw ex`, which restarts the
                // stack trace here. The logged trace keeps the original one.
                HSICCERTXLib.CertXClass iic = new HSICCERTXLib.CertXClass();
                
                return iic.Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception ex) { WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1544242) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1543698) + ex.StackTrace); throw ex; }
            finally
            {
            }
        }

        /// <summary>
        ///     验证证书口令
        /// </summary>
        public override int CheckUserPin(string pin)
        {
            // Hosts an ActiveX control in a form that is never shown and calls its CheckUserPin
            // with 28 and the pin. A control result of 1 maps to 1, any other result maps to 0,
            // and an exception maps to 2 after logging.
            AxIWEBOALib.AxDocEdit axDocEdit = null;
            System.Windows.Forms.Form hostForm = null;
            try
            {
                axDocEdit = new AxIWEBOALib.AxDocEdit();
                hostForm = new System.Windows.Forms.Form();
                ((System.ComponentModel.ISupportInitialize)
                    (axDocEdit)).BeginInit();
                // The control is added to the form between BeginInit and EndInit, so its
                // initialization finishes inside a host container before CheckUserPin is called.
                hostForm.Controls.Add(axDocEdit);
                ((System.ComponentModel.ISupportInitialize)
                    (axDocEdit)).EndInit();
                int result = axDocEdit.CheckUserPin(28, pin, "");
                if (result == 1)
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
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1544282) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1543698) + ex.StackTrace);
                return 2;
            }
            finally
            {
                // Runs whatever the outcome: closes the host form, then disposes the control, so
                // each call creates and releases its own pair.
                if (hostForm != null)
                    hostForm.Close();
                if (axDocEdit != null)
                    axDocEdit.Dispose();
            }
        }

        /// <summary>
        ///     获取证书类型
        ///     1表示签发证书
        ///     2表示加密证书
        /// </summary>
        public override int GetCerType()
        {
            // Always reports 1, the signing type according to the summary above.
            return 1;
        }

        public override string CheckCert()
        {
            try
            {
                // Returns entry 11324 without looking at any certificate. The catch branch runs
                // only if the string lookup itself throws.
                return StringTable.StringTable.GetString2(11324);
            }
            catch (Exception)
            {
                return StringTable.StringTable.GetString2(69826);
            }

        }

        /// <summary>
        /// Builds a new dictionary of three pairs from string-table entries on each call. If two of
        /// the key entries were equal, the collection initializer would throw ArgumentException.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo() { return new Dictionary<string, string>() { { StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920) }, { StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(1524982) }, { StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(1527442) } }; }
    }
}
