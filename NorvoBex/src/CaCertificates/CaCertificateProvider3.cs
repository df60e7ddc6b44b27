/*
 * Wraps a COM certificate toolkit behind the CommonCA contract so callers can sign, verify,
 * encrypt and decrypt with a user's certificates and query the token device. CAInit must run first
 * to create the certificate collection. LoadSignCertificate and LoadEncryptCertificate then filter
 * that shared collection by key usage and by the configured issuer text, and each caches one
 * certificate. Most getters load the signing certificate lazily when it is still null, while the
 * decryption and key-ID methods reload the encryption certificate on each call. Errors in the
 * certificate and device calls are mostly caught, logged and turned into empty strings, "False", 0
 * or 2.
 */
namespace CaCertificates
{
    using AxIWEBOALib;
    using CaContracts;
    using EpCertToolLib;
    using NorvoBex;
    using HSICCERTXLib;
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.IO;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;
    using System.Text;
    using System.Text.RegularExpressions;

    internal class CaCertificateProvider3 : NorvoBex.CommonCA
    {
        /// <summary>
        /// Cached signing certificate. It stays null until LoadSignCertificate finds one and is
        /// reset by CAClose. The getters below read its properties after a lazy load attempt.
        /// </summary>
        private CertificateX signCertificate;
        /// <summary>
        /// Cached encryption certificate, filled by LoadEncryptCertificate. Several methods reload
        /// it before use instead of relying on this cache.
        /// </summary>
        private CertificateX encryptCertificate;
        /// <summary>
        /// Shared by both load methods. Each rewrites every filter property before calling Load, so
        /// neither depends on what the other left behind. The verify and file-encrypt paths also
        /// use it to build peer certificates from Base64 text.
        /// </summary>
        private CertificateCollectionX certificateCollection;
        /// <summary>
        /// Late-bound COM instance, created on the first server-side verification and reused
        /// afterwards.
        /// </summary>
        protected object ComObject;
        private string[] progIds;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CaCertificateProvider3()
        {
            // GetProgID hands out this same array rather than a copy, so a caller writing into it
            // changes what later callers see. Both entries are empty strings.
            this.progIds = new string[] { "", "" };
        }

        /// <summary>
        /// Fixed type code for this provider; no certificate state is consulted.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            return 0xc1;
        }

        /// <summary>
        /// Creates the certificate collection that the load methods need. It returns 1 on success,
        /// or 0 after logging if the COM class cannot be created. The parameter is not read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int d)
        {
            try
            {
                this.certificateCollection = new CertificateCollectionXClass();
                return 1;
            }
            catch (Exception exception)
            {
                this.ShowLog("Init失败：\t" + exception.Message + Environment.NewLine + "详细信息：" + exception.StackTrace);
                return 0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return this.progIds;
        }

        /// <summary>
        /// Drops the collection and both cached certificates. Afterwards LoadSignCertificate hits
        /// the null collection inside its try and returns false, so CAInit has to run again before
        /// certificate work. DataVerify and DataVerifyOnServer recreate the collection themselves.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            this.certificateCollection = null;
            this.signCertificate = null;
            this.encryptCertificate = null;
        }

        /// <summary>
        /// The issuer filter comes from the CA_openssl_issuer app setting, and a missing or empty
        /// value falls back to "CNCA". The load methods match it as a substring of the certificate
        /// issuer, and EpClientJS writes it into the page script.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetIssuer()
        {
            string issuer = ConfigurationManager.AppSettings["CA_openssl_issuer"];
            if (string.IsNullOrEmpty(issuer))
            {
                issuer = "CNCA";
            }
            return issuer;
        }

        /// <summary>
        /// Configures the collection for a quiet, filtered search and chooses by result count. A
        /// count of 0 returns false and leaves the cache unchanged. A count of 1 takes the only
        /// match. Any other count opens the toolkit's selection dialog so the user picks one. Any
        /// exception, including a null collection before CAInit, yields false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LoadSignCertificate()
        {
            try
            {
                this.certificateCollection.Quiet = 1;
                this.certificateCollection.CryptoInterface = 3;
                this.certificateCollection.ProviderModuleName = "EpCrypto";
                // Key usage filter for signing. The encryption load uses a different value and
                // keeps all other settings the same.
                this.certificateCollection.CF_KeyUsage = 0x20;
                this.certificateCollection.CF_Issuer_Contains = this.GetIssuer();
                // Load returns the number of matching certificates, which drives the three-way
                // choice below.
                int i = this.certificateCollection.Load();
                if (i == 0)
                {
                    return false;
                }
                if (i == 1)
                {
                    this.signCertificate = this.certificateCollection.GetAt(0);
                    this.signCertificate.Quiet = 1;
                    return true;
                }
                // Reached for any count other than 0 or 1, for example 3 matches. The dialog waits
                // for the user to choose.
                this.signCertificate = this.certificateCollection.SelectCertificateDialog();
                this.signCertificate.Quiet = 1;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Runs the same search as LoadSignCertificate with the encryption key usage filter and
        /// stores the outcome in encryptCertificate. It returns false and keeps the previous cache
        /// when nothing matches or an error occurs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LoadEncryptCertificate()
        {
            try
            {
                this.certificateCollection.Quiet = 1;
                this.certificateCollection.CryptoInterface = 3;
                this.certificateCollection.ProviderModuleName = "EpCrypto";
                this.certificateCollection.CF_KeyUsage = 0x10;
                this.certificateCollection.CF_Issuer_Contains = this.GetIssuer();
                int i = this.certificateCollection.Load();
                if (i == 0)
                {
                    return false;
                }
                if (i == 1)
                {
                    this.encryptCertificate = this.certificateCollection.GetAt(0);
                    this.encryptCertificate.Quiet = 1;
                    return true;
                }
                this.encryptCertificate = this.certificateCollection.SelectCertificateDialog();
                this.encryptCertificate.Quiet = 1;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns 1 only if both certificates load. The &amp;&amp; short-circuits, so a failed
        /// signing load skips the encryption search and its possible dialog. The three parameters
        /// are not read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int d, string e, string i)
        {
            try
            {
                if (this.LoadSignCertificate() && this.LoadEncryptCertificate())
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception exception)
            {
                this.ShowLog("Init失败：\t" + exception.Message + Environment.NewLine + "详细信息：" + exception.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Returns the serial number of the signing certificate. If the lazy load finds nothing,
        /// the field stays null and the property access throws. The catch then logs and leaves the
        /// result as the empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            string serialNumber = "";
            try
            {
                if (this.signCertificate == null)
                {
                    this.LoadSignCertificate();
                }
                serialNumber = this.signCertificate.SerialNumber;
            }
            catch (Exception exception)
            {
                this.ShowLog("GetCertUnitName函数调用异常\t" + exception.Message + Environment.NewLine + "详细信息：" + exception.StackTrace);
            }
            return serialNumber;
        }

        /// <summary>
        /// Returns the signing certificate's friendly name. When the issuer contains "9999" and the
        /// name has a bracketed part holding 预览 or 测试, the end of the name is trimmed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            string name = "";
            try
            {
                if (this.signCertificate == null)
                {
                    this.LoadSignCertificate();
                }
                name = this.signCertificate.FriendlyName;
                // The regex matches "(" then any run of characters without ")", then 预览 or 测试,
                // then ")". Both this match and the issuer test must hold before trimming.
                if (this.signCertificate.Issuer.ToUpper().Contains("9999") && new Regex(@"\(((?!\)).)*(预览|测试)\)", RegexOptions.Compiled | RegexOptions.IgnoreCase).Matches(name).Count > 0)
                {
                    // Drops exactly the last six characters, wherever the match sits; a
                    // 10-character name keeps its first 4. A matching name shorter than six
                    // characters, such as "(测试)", makes Substring throw, and the catch returns an
                    // empty name.
                    name = name.Substring(0, name.Length - 6);
                }
            }
            catch (Exception exception)
            {
                this.WriteLog(LogLevel.Error, "GetCertUnitName函数调用异常\t" + exception.Message + Environment.NewLine + "详细信息：" + exception.StackTrace);
                name = "";
            }
            return name;
        }

        /// <summary>
        /// Returns the untrimmed friendly name, loaded the same lazy way, or the empty string on
        /// any failure.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetCertFriendlyName()
        {
            string name = "";
            try
            {
                if (this.signCertificate == null)
                {
                    this.LoadSignCertificate();
                }
                name = this.signCertificate.FriendlyName;
            }
            catch (Exception exception)
            {
                this.WriteLog(LogLevel.Error, "GetCertUnitName函数调用异常\t" + exception.Message + Environment.NewLine + "详细信息：" + exception.StackTrace);
            }
            return name;
        }

        /// <summary>
        /// Returns the expiry of the signing certificate as the toolkit's NotAfterSystemTime text,
        /// or empty if no certificate could be loaded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            string notAfterSystemTime = "";
            try
            {
                if (this.signCertificate == null)
                {
                    this.LoadSignCertificate();
                }
                notAfterSystemTime = this.signCertificate.NotAfterSystemTime;
            }
            catch (Exception exception)
            {
                this.ShowLog("证书有效期失败\t" + exception.Message + Environment.NewLine + "详细信息：" + exception.StackTrace);
            }
            return notAfterSystemTime;
        }

        /// <summary>
        /// Returns the signing certificate's Issuer string; the parameter is not read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string d)
        {
            try
            {
                if (this.signCertificate == null)
                {
                    this.LoadSignCertificate();
                }
                return this.signCertificate.Issuer;
            }
            catch (Exception exception)
            {
                this.ShowLog("证书有效期失败\t" + exception.Message + Environment.NewLine + "详细信息：" + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the certificate text from the toolkit's Content property. This method reads it
        /// from the signing certificate; GetCertEncrypt reads the same property from the encryption
        /// one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            string content = "";
            try
            {
                if (this.signCertificate == null)
                {
                    this.LoadSignCertificate();
                }
                content = this.signCertificate.Content;
            }
            catch (Exception exception)
            {
                this.ShowLog("GetCertContext函数调用异常\t" + exception.Message + Environment.NewLine + "详细信息：" + exception.StackTrace);
            }
            return content;
        }

        /// <summary>
        /// Signs d with the signing certificate through PKCS1String and returns the toolkit's
        /// string result; e is not read. On failure the log line includes the input data and the
        /// result is empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string d, short e)
        {
            string signature = "";
            try
            {
                if (this.signCertificate == null)
                {
                    this.LoadSignCertificate();
                }
                signature = this.signCertificate.PKCS1String(d);
            }
            catch (Exception exception)
            {
                this.ShowLog("数据签名异常\t" + exception.Message + Environment.NewLine + "详细信息：" + exception.StackTrace + "\t" + d);
            }
            return signature;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string d, string e, string i, short o, string p, short t, short @as)
        {
            try
            {
                // Creating the collection here lets verification run without CAInit.
                if (this.certificateCollection == null)
                {
                    this.certificateCollection = new CertificateCollectionXClass();
                }
                CertificateX peerCertificate = this.certificateCollection.CreateCertificateBase64(e);
                // Convert.ToString gives "True" or "False" for a boolean. Only the text "False" is
                // tested, so any other result text counts as verified.
                if (Convert.ToString(peerCertificate.PKCS1Verify(i, d)) == "False")
                {
                    return "False";
                }
                return "True";
            }
            catch (Exception exception)
            {
                this.ShowLog("本地验签异常\t" + exception.Message + Environment.NewLine + "详细信息：" + exception.StackTrace + "\t" + d + "\t" + e + "\t" + i);
                return "False";
            }
        }

        /// <summary>
        /// Runs a two-stage check. First it does the same local PKCS1 verification as DataVerify.
        /// Only if that passes does it make a late-bound Verify call on a COM object created from a
        /// fixed CLSID. Both stages must pass for "True".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string d, string e, string i)
        {
            string str;
            try
            {
                if (this.certificateCollection == null)
                {
                    this.certificateCollection = new CertificateCollectionXClass();
                }
                CertificateX peerCertificate = this.certificateCollection.CreateCertificateBase64(e);
                peerCertificate.Quiet = 1;
                if (Convert.ToString(peerCertificate.PKCS1Verify(i, d)) == "False")
                {
                    return "False";
                }
                if (this.ComObject == null)
                {
                    // The COM type is resolved from its CLSID rather than from a referenced
                    // interop type, so Verify is reached through reflection below.
                    Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid("5ABA5F2F-80BA-11D7-8786-00E04C42A242"));
                    this.ComObject = Activator.CreateInstance(typeFromCLSID);
                }
                // Passes d, e and i followed by fixed arguments, with the casts giving the exact
                // short types. The reply is converted to a string at once, so a null reply throws
                // into the catch and yields "False" instead of reaching the null test.
                object verifyResult = this.ComObject.GetType().InvokeMember("Verify", BindingFlags.InvokeMethod, null, this.ComObject, new object[] { d, e, i, (short)0, "", (short)0, (short)1 }).ToString();
                if ((verifyResult != null) && (Convert.ToString(verifyResult) == "True"))
                {
                    str = "True";
                }
                else
                {
                    str = "False";
                }
            }
            catch (Exception exception)
            {
                this.ShowLog("本地验签异常\t" + exception.Message + Environment.NewLine + "详细信息：" + exception.StackTrace + "\t" + d + "\t" + e + "\t" + i);
                str = "False";
            }
            return str;
        }

        /// <summary>
        /// Returns the encryption certificate's Content text. It loads the certificate once if none
        /// is cached and returns the empty string on failure.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                if (this.encryptCertificate == null)
                {
                    this.LoadEncryptCertificate();
                }
                return this.encryptCertificate.Content;
            }
            catch (Exception exception)
            {
                this.ShowLog("加密获取加密公钥失败\t" + exception.Message + Environment.NewLine + "详细信息：" + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Encrypts d with a public key. The key comes from the certificate file at path e when
        /// that file exists. Otherwise it comes from the token's encryption certificate, which is
        /// reloaded on every call through this branch.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string d, string e)
        {
            string encryptedKey;
            if (File.Exists(e))
            {
                try
                {
                    this.ShowLog("从本地读取");
                    // Strips the BEGIN and END CERTIFICATE lines and line feeds so only the Base64
                    // body reaches CreateCertificateBase64.
                    string b64ecStr = File.ReadAllText(e).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\n", "");
                    // These verbatim strings remove the two-character sequences backslash-n and
                    // backslash-r, not control characters.
                    b64ecStr = b64ecStr.Replace(@"\n", "");
                    b64ecStr = b64ecStr.Replace(@"\r", "");
                    // Uses the collection created by CAInit. Without it this line throws and the
                    // catch returns empty.
                    CertificateX fileCertificate = this.certificateCollection.CreateCertificateBase64(b64ecStr);
                    encryptedKey = fileCertificate.PublicEncrypt(d);
                }
                catch (Exception exception)
                {
                    this.ShowLog("证书读取失败" + exception.Message + Environment.NewLine + "详细信息：" + exception.StackTrace);
                    encryptedKey = "";
                }
            }
            else
            {
                try
                {
                    this.ShowLog("从客户端读取");
                    // The load result is not checked. If the search fails, the previously cached
                    // certificate is used, and if none is cached the null access lands in the
                    // catch.
                    this.LoadEncryptCertificate();
                    encryptedKey = this.encryptCertificate.PublicEncrypt(d);
                }
                catch (Exception exception2)
                {
                    this.ShowLog("获取加密公钥失败\t" + exception2.Message + Environment.NewLine + "详细信息：" + exception2.StackTrace);
                    encryptedKey = "";
                }
            }
            return encryptedKey;
        }

        /// <summary>
        /// Decrypts d with the encryption certificate's private key after a fresh load. Each call
        /// may therefore show the selection dialog when several certificates match. The result is
        /// the empty string on failure.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string d)
        {
            try
            {
                this.LoadEncryptCertificate();
                return this.encryptCertificate.PrivateDecrypt(d);
            }
            catch (Exception exception)
            {
                this.ShowLog("解密失败\t" + exception.Message + Environment.NewLine + "详细信息：" + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds the client-side script block for the page. The issuer is inserted into two lines.
        /// Another line gets a configured value whose setting key is looked up in StringTable, with
        /// a fixed literal used when that setting is missing or empty. The remaining lines come
        /// verbatim from StringTable in a fixed order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder builder = new StringBuilder();
            string issuer = this.GetIssuer();
            string str2 = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(2446446)];
            if (string.IsNullOrEmpty(str2))
            {
                str2 = "0x8D42A246";
            }
            builder.AppendLine("<script language=\"JavaScript\">");
            builder.AppendLine("var EpObjOK=false;");
            builder.AppendLine("var epobj;");
            builder.AppendLine(StringTable.StringTable.GetString2(1342926) + issuer + StringTable.StringTable.GetString2(1343364));
            builder.AppendLine(StringTable.StringTable.GetString2(1344042) + issuer + StringTable.StringTable.GetString2(1344478));
            builder.AppendLine(StringTable.StringTable.GetString2(1345148));
            builder.AppendLine(StringTable.StringTable.GetString2(1345434));
            builder.AppendLine(StringTable.StringTable.GetString2(2451342));
            builder.AppendLine(StringTable.StringTable.GetString2(1346122));
            builder.AppendLine(StringTable.StringTable.GetString2(1346454));
            builder.AppendLine(StringTable.StringTable.GetString2(1346788));
            builder.AppendLine(StringTable.StringTable.GetString2(1347168));
            builder.AppendLine(StringTable.StringTable.GetString2(1347530));
            builder.AppendLine(StringTable.StringTable.GetString2(1534276) + str2 + StringTable.StringTable.GetString2(1534424));
            builder.AppendLine(StringTable.StringTable.GetString2(1348160));
            builder.AppendLine(StringTable.StringTable.GetString2(1348578));
            builder.AppendLine(StringTable.StringTable.GetString2(1349220));
            builder.AppendLine(StringTable.StringTable.GetString2(1349524));
            builder.AppendLine(StringTable.StringTable.GetString2(1534776));
            builder.AppendLine(StringTable.StringTable.GetString2(1233652));
            builder.AppendLine(StringTable.StringTable.GetString2(2452018));
            return builder;
        }

        /// <summary>
        /// Emits a hidden HTML object tag for an ActiveX control identified by its classid. The
        /// remaining tag lines are taken from StringTable.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("<object id=\"BelveLioOcxCtrl\" border='0' style=\"display:none\"");
            builder.AppendLine("classid=\"clsid:D548CAB4-4027-4D0A-9E0C-5203A5E64B78\"                ");
            builder.AppendLine(StringTable.StringTable.GetString2(1536564));
            builder.AppendLine(StringTable.StringTable.GetString2(275464));
            builder.AppendLine(StringTable.StringTable.GetString2(275910));
            return builder;
        }

        /// <summary>
        /// This provider adds no extra script and no axd name; both methods return empty values.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            return "3";
        }

        /// <summary>
        /// Checks PIN d through an ActiveX control that must be sited in a container. A hidden Form
        /// hosts it, and the control is added between BeginInit and EndInit before CheckUserPin is
        /// called. An exception is logged and returns 2. The finally block closes the form and
        /// disposes the control even when the check throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string d)
        {
            AxDocEdit editx = null;
            Form hostForm = null;
            try
            {
                editx = new AxDocEdit();
                hostForm = new Form();
                editx.BeginInit();
                hostForm.Controls.Add(editx);
                editx.EndInit();
                int pinResult = editx.CheckUserPin(100, d, "");
                // Both branches return the same value, so 1 and any other code come back
                // unchanged.
                if (pinResult == 1)
                {
                    return 1;
                }
                return pinResult;
            }
            catch (Exception exception)
            {
                this.WriteLog(LogLevel.Error, "获取设备编码失败：\t" + exception.Message + Environment.NewLine + "详细信息：" + exception.StackTrace);
                return 2;
            }
            finally
            {
                if (hostForm != null)
                {
                    hostForm.Close();
                }
                if (editx != null)
                {
                    editx.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns the device serial from a new CertXClass instance, called with argument 0, as
        /// text. If the COM call fails it logs and returns the empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            string str = "";
            try
            {
                return new CertXClass().Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception exception)
            {
                this.WriteLog(LogLevel.Error, "获取设备编码失败：\t" + exception.Message + Environment.NewLine + "详细信息：" + exception.StackTrace);
                return str;
            }
        }

        /// <summary>
        /// Makes the same call as GetDeviceNum; d is not read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNumWithLic(string d)
        {
            string str = "";
            try
            {
                return new CertXClass().Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception exception)
            {
                this.WriteLog(LogLevel.Error, "获取设备编码失败：\t" + exception.Message + Environment.NewLine + "详细信息：" + exception.StackTrace);
                return str;
            }
        }

        /// <summary>
        /// Returns the manufacturer text from a new CertXClass instance called with argument 0, or
        /// the empty string after logging on failure.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDevCompany()
        {
            string str = "";
            try
            {
                return new CertXClass().Alvorio_GetDevCompany(0).ToString();
            }
            catch (Exception exception)
            {
                this.WriteLog(LogLevel.Error, "获取设备生产厂商失败：\t" + exception.Message + Environment.NewLine + "详细信息：" + exception.StackTrace);
                return str;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Answers "True" without examining any certificate.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string CheckCert()
        {
            try
            {
                return "True";
            }
            catch (Exception)
            {
                return "False";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            return false;
        }

        /// <summary>
        /// Returns a new dictionary on each call with the three keys present and every value empty,
        /// so callers can index all three keys.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>
            {
                { "SignCertEncode", ""},
                { "DigestValue", ""},
                { "SignatureValue", "" }
            };
        }

        /// <summary>
        /// Returns the subject key identifier of the encryption certificate after a fresh load.
        /// There is no try here. A failed load leaves the earlier certificate or null, and null
        /// gives the empty string, while an exception from reading the property reaches the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSKID()
        {
            this.LoadEncryptCertificate();
            return this.encryptCertificate == null ? "" : this.encryptCertificate.CertSubjectKeyID;
        }
    }
}
