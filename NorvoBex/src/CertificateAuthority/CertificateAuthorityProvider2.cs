/*
 * Adapts a certificate provider configured through a CSP name to the NorvoBex.CommonCA base class,
 * using COM wrappers from several libraries. It finds a signing and an encryption certificate in
 * the store, signs and verifies PKCS1 data, wraps and unwraps session keys, reads certificate
 * details and emits client-side JavaScript. CAInit creates the shared collection that
 * LoadSignCert, LoadEncryptCert, GetEncryptSK and the getters depend on, so it must run before
 * them; CertInit then loads both certificates, and most getters load the signing certificate
 * lazily while it is still null. Decryption first tries the encryption certificate and, when that
 * yields nothing, falls back to a second library and a chunked input format. Nearly every public
 * method catches all exceptions, logs them and returns an empty string, "0" or false instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using CaContracts;

namespace CertificateAuthority {
    /// <summary>
    /// All state lives in the fields below and is reused across calls, so one instance holds at
    /// most one selected signing certificate and one selected encryption certificate at a time.
    /// </summary>
    class CertificateAuthorityProvider2 : NorvoBex.CommonCA {

        /// <summary>
        /// Signing certificate chosen by LoadSignCert; the getters and SignData load it on first
        /// use while it is null.
        /// </summary>
        EpCertToolLib.CertificateX signCert;
        /// <summary>
        /// Encryption certificate chosen by LoadEncryptCert; GetDecryptSK, GetEncryptSK's store
        /// path and GetCertSKID reload it on every call, so a store with several matches can show
        /// the selection dialog each time.
        /// </summary>
        EpCertToolLib.CertificateX encryptCert;
        /// <summary>
        /// Shared search object for both certificate kinds; its filter properties are rewritten
        /// before each Load, so it holds whatever the last loader set. Created in CAInit, or lazily
        /// by DataVerify.
        /// </summary>
        EpCertToolLib.CertificateCollectionX certCollection;
        /// <summary>
        /// Certificate from the second library, used only by DecryptChunks and set by
        /// LoadDecryptCert.
        /// </summary>
        CertificateLib.CertificateXClass decryptCert;
        /// <summary>
        /// Collection from the second library; InitDecryptCollection must create it before
        /// LoadDecryptCert runs, otherwise that load fails on null and returns false.
        /// </summary>
        CertificateLib.CertificateCollectionXClass decryptCollection;
        /// <summary>
        /// Two-element array handed out by GetProgID; the same array instance is returned each
        /// time, so a caller that edits it changes what later callers see.
        /// </summary>
        string[] progIds;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public CertificateAuthorityProvider2() {
            progIds = new string[] { "", "" };
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override Int32 CAType() {
            return 260;
        }

        /// <summary>
        /// Creates the shared collection and returns 1, or shows the exception through ShowLog and
        /// returns 0 when the COM class cannot be created.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override Int32 CAInit(Int32 fNewInstall) {
            try {
                certCollection = new EpCertToolLib.CertificateCollectionXClass();

                return 1;

            } catch (Exception e) {
                ShowLog("依赖文件初始化失败！" + e.Message + Environment.NewLine + e.StackTrace);

                return 0;
            }
        }

        /// <summary>
        /// Creates the second library's collection for the chunked decryption path, returning 1 on
        /// success and 0, after an error-level log, when creation throws. GetDecryptSK calls it
        /// right before DecryptChunks, replacing any earlier collection.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public Int32 InitDecryptCollection() {
            try {
                decryptCollection = new CertificateLib.CertificateCollectionXClass();

                return 1;

            } catch (Exception e) {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "请检查电脑是否安装华测CSP驱动！" + e.Message + Environment.NewLine + e.StackTrace);

                return 0;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override string[] GetProgID() {
            return progIds;
        }

        /// <summary>
        /// Drops the shared collection and both loaded certificates; afterwards LoadSignCert and
        /// LoadEncryptCert fail until CAInit runs again, while DataVerify recreates the collection
        /// itself.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override void CAClose() {
            certCollection = null;
            signCert = null;
            encryptCert = null;
        }

        /// <summary>
        /// Issuer filter read from the CAIssuer app setting, with the built-in default when the
        /// setting is missing or empty. The loaders use it as a substring match on the certificate
        /// issuer, and EpClientJS writes it into the page.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override string GetIssuer() {
            string Issuer = ConfigurationManager.AppSettings["CAIssuer"];
            if (string.IsNullOrEmpty(Issuer)) {
                Issuer = "HEBCA CA All CA";
            }
            return Issuer;
        }

        /// <summary>
        /// Configures the shared collection for signing certificates and loads the matches. Zero
        /// matches return false and leave signCert unchanged; one match is taken directly; two or
        /// more open the library's selection dialog. Any exception, including a null collection
        /// before CAInit, returns false without logging.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public bool LoadSignCert() {
            try {
                certCollection.Quiet = 1;
                certCollection.CryptoInterface = 3;
                certCollection.ProviderModuleName = "华测HE(V3.0)基础数据安全保护系统软件-CSP[1100]";//CSP名称

                // These filters must be set before Load on every call, because LoadEncryptCert
                // sets key-usage filter 16 on the same object.
                certCollection.CF_KeyUsage = 32;
                certCollection.CF_Issuer_Contains = GetIssuer();
                int count = certCollection.Load();
                if (count == 0) return false;
                else if (count == 1) {
                    signCert = certCollection.GetAt(0);
                    signCert.Quiet = 1;
                    return true;
                } else {
                    signCert = certCollection.SelectCertificateDialog();
                    signCert.Quiet = 1;
                    return true;
                }

            } catch (Exception e) {
                return false;
            }
}

        /// <summary>
        /// Mirrors LoadSignCert with key-usage filter 16 and fills encryptCert instead. A failed or
        /// empty load keeps whatever encryptCert held before, and later callers then use that older
        /// certificate.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public bool LoadEncryptCert() {
            try {

                certCollection.Quiet = 1;
                certCollection.CryptoInterface = 3;
                certCollection.ProviderModuleName = "华测HE(V3.0)基础数据安全保护系统软件-CSP[1100]";//CSP名称

                certCollection.CF_KeyUsage = 16;
                certCollection.CF_Issuer_Contains = GetIssuer();
                int count = certCollection.Load();
                if (count == 0) return false;
                else if (count == 1) {

                    encryptCert = certCollection.GetAt(0);
                    encryptCert.Quiet = 1;
                    return true;

                } else {

                    encryptCert = certCollection.SelectCertificateDialog();
                    encryptCert.Quiet = 1;
                    return true;

                }

            } catch (Exception e) {
                return false;
            }
        }

        /// <summary>
        /// Loads the signing certificate and then the encryption certificate; the &amp;&amp; skips
        /// the encryption load after a failed signing load. Returns 1 only when both loads succeed,
        /// and since the loaders catch their own exceptions, this catch sees only what escapes
        /// them.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override Int32 CertInit(Int32 fSign, string InitStr, string KeyPin) {
            try {
                if (LoadSignCert() && LoadEncryptCert()) {
                    return 1;
                }
                return 0;
            } catch (Exception e) {
                ShowLog("AlvorioCA对象初始化失败！" + e.Message + Environment.NewLine + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// If signCert is null and the load fails, the dereference throws and the catch shows the
        /// error and returns an empty string; the other signCert getters below follow the same
        /// pattern.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override string GetCertSN() {
            try {
                if (signCert == null) {
                    LoadSignCert();
                }
                return signCert.SerialNumber;
            } catch (Exception e) {
                ShowLog("获取证书序列号失败！" + e.Message + Environment.NewLine + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Derives an organisation name from the signing certificate by parsing its Content with
        /// X509Certificate2 and picking one of four rules by subject and issuer text. The first
        /// matching rule is the only one tried, and each loop keeps its last match. When no rule
        /// yields a name, the library's friendly name is used.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override string GetCertUnitName() {
            try {
                string name = "";
                // An empty Content, as returned by a failed GetCertConext, makes this constructor
                // throw, so the catch logs and returns an empty string.
                X509Certificate2 mCert = new X509Certificate2(Encoding.UTF8.GetBytes(GetCertConext()));
                X509ExtensionEnumerator enumerator;
                // Contains("O=") also matches inside "OU=", so a subject such as "CN=Ann,
                // OU=Sales" with no O attribute still takes this branch.
                if (mCert.Subject.Contains("CN=") && mCert.Subject.Contains("O=")) {
                    enumerator = mCert.Extensions.GetEnumerator();
                    while (enumerator.MoveNext()) {
                        X509Extension eNext = enumerator.Current;
                        if (eNext.Oid.Value == "1.2.156.112570.9.3") {
                            // The extension's raw bytes are read as UTF-8, and the next line drops
                            // the first two characters, which for a short DER string are its tag
                            // and length bytes.
                            name = Encoding.UTF8.GetString(eNext.RawData);
                            name = name.Substring(2);
                        }
                    }
                } else if (mCert.Issuer.Contains("and China Internet Network Information Center")) {
                    enumerator = mCert.Extensions.GetEnumerator();
                    while (enumerator.MoveNext()) {
                        X509Extension eNext = enumerator.Current;
                        if (eNext.Oid.Value == "2.5.29.31" && mCert.Subject.Contains("O=")) {
                            // Splitting on commas and trimming turns "CN=Ann, O=Acme" into
                            // "CN=Ann" and "O=Acme", and the text after the first '=' of the O
                            // part, "Acme", becomes the name.
                            string[] mSubject = mCert.Subject.Split(',');
                            foreach (string subject in mSubject) {
                                if (subject.Trim().StartsWith("O=")) {
                                    name = subject.Trim().Substring(subject.Trim().IndexOf("=") + 1);
                                }
                            }
                        }
                    }
                } else if (mCert.Issuer.Contains("GuangDong CA")) {
                    enumerator = mCert.Extensions.GetEnumerator();
                    while (enumerator.MoveNext()) {
                        X509Extension eNext = enumerator.Current;
                        // This test does not depend on the current extension, so the OU scan
                        // repeats once per extension with the same result, and a certificate with
                        // no extensions gets no name here.
                        if (mCert.Subject.Contains("OU=")) {
                            string[] mSubject = mCert.Subject.Split(',');
                            foreach (string subject in mSubject) {
                                if (subject.Trim().StartsWith("OU=")) {
                                    name = subject.Trim().Substring(subject.Trim().IndexOf("=") + 1);
                                }
                            }
                        }
                    }

                } else {
                    string certtype = "";
                    enumerator = mCert.Extensions.GetEnumerator();
                    while (enumerator.MoveNext()) {
                        X509Extension eNext = enumerator.Current;
                        // Fallback rule: the CRL distribution points extension's raw bytes are
                        // read as text, and the OU value is used only if that text contains
                        // "serialNumber=".
                        if (eNext.Oid.Value == "2.5.29.31") {
                            certtype = Encoding.UTF8.GetString(eNext.RawData);
                        }
                    }
                    if (certtype.Contains("serialNumber=")) {
                        string[] mSubject = mCert.Subject.Split(',');
                        foreach (string subject in mSubject) {
                            if (subject.Trim().StartsWith("OU=")) {
                                name = subject.Trim().Substring(subject.Trim().IndexOf("=") + 1);
                            }
                        }
                    }
                }
                // When every rule leaves the name empty, GetCertFriendlyName is used, which itself
                // returns an empty string on failure.
                if (name == "") {
                    name = GetCertFriendlyName();
                }
                return name;
            } catch (Exception e) {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "获取证书序列号失败！" + e.Message + Environment.NewLine + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Failures are logged at error level rather than shown, and they yield an empty string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public string GetCertFriendlyName() {
            try {
                if (signCert == null) {
                    LoadSignCert();
                }
                return signCert.FriendlyName;

            } catch (Exception e) {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "获取主题失败？" + e.Message + Environment.NewLine + e.StackTrace);

                return "";
            }
        }

        /// <summary>
        /// Returns the library's NotAfterSystemTime string unchanged, with no date parsing or
        /// reformatting.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override string GetCertValidDate() {
            try {
                if (signCert == null) {
                    LoadSignCert();
                }
                return signCert.NotAfterSystemTime;
            } catch (Exception e) {
                ShowLog("获取证书有效期截至日期失败！" + e.Message + Environment.NewLine + e.StackTrace);

                return "";
            }
        }

        /// <summary>
        /// Returns the signing certificate's Issuer string, not its subject, loading the
        /// certificate on demand.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override string GetCertDN(string ContainerName) {

            try {
                if (signCert == null) {
                    LoadSignCert();
                }
                return signCert.Issuer;
            } catch (Exception e) {
                ShowLog("获取证书有效期截至日期失败！" + e.Message + Environment.NewLine + e.StackTrace);

                return "";
            }
        }

        /// <summary>
        /// Parses the same Content as GetCertUnitName and returns the framework's subject
        /// distinguished-name string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override string GetCertSubject() {
            try {
                X509Certificate2 mCert = new X509Certificate2(Encoding.UTF8.GetBytes(GetCertConext()));
                return mCert.Subject.ToString();
            } catch (Exception e) {
                ShowLog("获取证书名称失败！" + e.Message + Environment.NewLine + e.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override string GetCertConext() {

            try {
                if (signCert == null) {
                    LoadSignCert();
                }
                return signCert.Content;
            } catch (Exception e) {
                ShowLog("获取证书公钥内容失败！" + e.Message + Environment.NewLine + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Signs with PKCS1String, matching the PKCS1 type listed by T_SignInfo. On failure the
        /// error and the input text are shown, and an empty string is returned in place of a
        /// signature.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override string SignData(string InData, Int16 fExternAlg) {
            try {
                if (signCert == null) {
                    LoadSignCert();
                }

                return signCert.PKCS1String(InData);

            } catch (Exception e) {
                ShowLog("原文签名失败！" + e.Message + Environment.NewLine + e.StackTrace + "\r\n" + InData);

                return "";
            }
        }

        /// <summary>
        /// Works without signCert: the Base64 certificate in Cert becomes a library certificate and
        /// is checked with PKCS1Verify(SignValue, InData). A verify result of 0 is reported as "1"
        /// and any other result as "0"; exceptions, such as an unparsable certificate, also give
        /// "0" after showing the inputs.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override string DataVerify(string InData, string Cert, string SignValue, Int16 InType, string InUserid, Int16 fVerifyType, Int16 fForcePathCert) {
            try {
                // Created here if CAInit has not run or CAClose cleared it, so verification does
                // not need CAInit.
                if (certCollection == null) {
                    certCollection = new EpCertToolLib.CertificateCollectionXClass();
                }
                EpCertToolLib.CertificateX verifyCert = certCollection.CreateCertificateBase64(Cert);
                if (verifyCert.PKCS1Verify(SignValue, InData).ToString() == "0") {
                    return "1";
                } else {
                    return "0";
                }

            } catch (Exception e) {
                ShowLog("签名数据验证失败！" + e.Message + Environment.NewLine + e.StackTrace + "\r\n" + InData + "\r\n" + Cert + "\r\n" + SignValue);

                return "0";
            }
        }

        /// <summary>
        /// Returns "0" without checking its inputs.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override string DataVerifyOnServer(string PlainText, string Certb, string Signature) {
            return "0";
        }

        /// <summary>
        /// Loads the encryption certificate only while encryptCert is null, unlike GetDecryptSK,
        /// which reloads it on every call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override string GetCertEncrypt() {
            try {
                if (encryptCert == null) {
                    LoadEncryptCert();
                }
                return encryptCert.Content;
            } catch (Exception e) {
                ShowLog("获取加密公钥失败！" + e.Message + Environment.NewLine + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Encrypts PlainText with a public key, choosing the key source by whether DocPath names
        /// an existing file. With a file, the PEM text is reduced to bare Base64 and turned into a
        /// certificate through the shared collection, so CAInit must have run first; otherwise the
        /// encryption certificate is reloaded from the store. Either failure is shown and yields an
        /// empty string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override string GetEncryptSK(string PlainText, string DocPath) {

            string sessionKey;

            if (File.Exists(DocPath)) {
                try {
                    ShowLog("进入离线公钥加密流程");
                    // For example "-----BEGIN CERTIFICATE-----\r\nMIIB\r\n-----END
                    // CERTIFICATE-----" becomes "MIIB"; the next replacements also remove bare \n
                    // line endings and any remaining "BEGIN" text.
                    string ecertb = File.ReadAllText(DocPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                    ecertb = ecertb.Replace("\n", "");
                    ecertb = ecertb.Replace("BEGIN", "");
                    EpCertToolLib.CertificateX fileCert = certCollection.CreateCertificateBase64(ecertb);
                    sessionKey = fileCert.PublicEncrypt(PlainText);

                } catch (Exception e) {
                    ShowLog("离线公钥加密失败" + e.Message + Environment.NewLine + e.StackTrace);
                    sessionKey = "";
                }
            } else {
                try {
                    ShowLog("进入在线公钥加密流程");
                    // If this load fails, encryptCert keeps its earlier value; when that value is
                    // null, the next line throws and the catch returns an empty string.
                    LoadEncryptCert();
                    sessionKey = encryptCert.PublicEncrypt(PlainText);
                } catch (Exception exc) {
                    ShowLog("加密失败" + exc.Message + Environment.NewLine + exc.StackTrace);
                    sessionKey = "";
                }
            }
            return sessionKey;
        }

        /// <summary>
        /// Reloads the encryption certificate and decrypts with its private key. A null or empty
        /// result switches to the chunked path: the second library's collection is recreated,
        /// DecryptChunks processes the same input, and its result, possibly empty, is returned.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override string GetDecryptSK(string SignSK) {
            try {
                LoadEncryptCert();
                string resstr = encryptCert.PrivateDecrypt(SignSK);
                if (resstr == null || resstr == "") {
                    InitDecryptCollection();
                    return DecryptChunks(SignSK);
                }
                return resstr;
            } catch (Exception e) {
                ShowLog("解密失败" + e.Message + Environment.NewLine + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Splits the input on the "00f" separator, decrypts each piece with decryptCert,
        /// Base64-decodes each result and joins the UTF-8 text in order; "AAA00fBBB" gives the
        /// pieces "AAA" and "BBB". An empty decryption of any piece makes the whole call return an
        /// empty string and discards the pieces already done. decryptCollection must exist first,
        /// as GetDecryptSK arranges.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public string DecryptChunks(string enedInDoc) {
            string decryptedChunk = "";
            string result = "";
            byte[] bytes = null;
            try {
                // If this load finds nothing, decryptCert keeps its previous value; when that
                // value is null, the first PrivateDecrypt throws into the catch.
                LoadDecryptCert();
                string[] base64Strings = enedInDoc.Split(new string[] { "00f" }, StringSplitOptions.None);
                foreach (string base64String in base64Strings) {
                    decryptedChunk = decryptCert.PrivateDecrypt(base64String);
                    if (decryptedChunk == "") {
                        return "";
                    }
                    // A decrypted piece that is not valid Base64 throws FormatException, which the
                    // catch logs before returning an empty string.
                    bytes = Convert.FromBase64String(decryptedChunk);
                    if (bytes != null && bytes.Length != 0) {
                        result = result + Encoding.UTF8.GetString(bytes);
                    }
                }
                return result;
            } catch (Exception e) {


                WriteLog(NorvoBex.CABase.LogLevel.Error, "使用多线程(5121)解密失败" + e.Message + Environment.NewLine + e.StackTrace);
                return "";


            }
        }

        /// <summary>
        /// Applies LoadSignCert's selection rules to the second library's collection with key-usage
        /// filter 16. The chosen item is cast to the concrete class, so an item of another type
        /// throws InvalidCastException into the catch, which logs it and returns false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public bool LoadDecryptCert() {
            try {

                decryptCollection.Quiet = 1;
                decryptCollection.CryptoInterface = 3;
                decryptCollection.ProviderModuleName = "华测HE(V3.0)基础数据安全保护系统软件-CSP[1100]";//CSP名称
                decryptCollection.CF_KeyUsage = 16;
                decryptCollection.CF_Issuer_Contains = GetIssuer();
                int count = decryptCollection.Load();
                if (count == 0) return false;
                else if (count == 1) {

                    decryptCert = (CertificateLib.CertificateXClass)decryptCollection.GetAt(0);
                    return true;
                } else {

                    decryptCert = (CertificateLib.CertificateXClass)decryptCollection.SelectCertificateDialog();
                    return true;

                }

            } catch (Exception e) {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "AlvorioCA对象初始化失败 " + e.Message + Environment.NewLine + e.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Builds JavaScript global declarations for the client page. The issuer is written inside
        /// single quotes, and the timestamp comes from the Timestamp app setting, falling back to a
        /// built-in value when that setting is missing or empty. The emitted script calls new
        /// Lock(), so the page must define Lock before this script runs.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override StringBuilder EpClientJS() {
            StringBuilder sb = new StringBuilder();

            string Issuer = GetIssuer();
            string mtimestamp = ConfigurationManager.AppSettings["Timestamp"];
            if (string.IsNullOrEmpty(mtimestamp)) {
                mtimestamp = "http://time.certum.pl";
            }

            sb.AppendLine("var CERT_FOR_SIGN=3121;");
            sb.AppendLine("var CERT_FOR_ENCRYPT=5121;");

            sb.AppendLine("var verifyDevice = 0;");
            sb.AppendLine("var Sign;");
            sb.AppendLine("var GetSKey;");
            sb.AppendLine("var Solib;");
            sb.AppendLine("var caName = '" + Issuer + "';");
            sb.AppendLine("var Error = '1';");
            sb.AppendLine("var checkConnectLock = new Lock();");
            sb.AppendLine("var checkConnectSingle = true;");
            sb.AppendLine("var self = this;");
            sb.AppendLine("var count = 1;");
            sb.AppendLine("var timestamp='" + mtimestamp + "';");



            return sb;
        }


        /// <summary>
        /// Emits a try/catch that stores the ActiveX object in the Solib variable declared by
        /// EpClientJS, so that script must run first; browsers without ActiveX get an alert
        /// instead.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override StringBuilder EpClientObj() {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("try {");
            sb.AppendLine("Solib = new ActiveXObject(\"CertCtlJava.EnvGW\");");
            sb.AppendLine("} catch(e) {");
            sb.AppendLine("alert(\"此浏览器不支持ActiveX控件，安装失败\");");
            sb.AppendLine("}");

            return sb;
        }

        /// <summary>
        /// Adds no extra script for this provider.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override StringBuilder EpClientJS4JS() {
            return new StringBuilder();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override string EpClientAxdName() {
            return "";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override string ZhengShuType() {
            return "261";
        }

        /// <summary>
        /// Checks the PIN through an ActiveX control hosted on a temporary Form: the control is
        /// added between BeginInit and EndInit, then CheckUserPin(100, KeyPin, "") runs. The
        /// control's result is returned as is, because the 1 branch returns the same value; any
        /// exception is logged and reported as 2. The finally block closes the form and disposes
        /// the control even when the call throws.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override Int32 CheckUserPin(String KeyPin) {
            AxIWEBOALib.AxDocEdit axDocEdit = null;
            System.Windows.Forms.Form axForm = null;
            try {
                axDocEdit = new AxIWEBOALib.AxDocEdit();
                axForm = new System.Windows.Forms.Form();
                axDocEdit.BeginInit();
                axForm.Controls.Add(axDocEdit);
                axDocEdit.EndInit();
                int iret = axDocEdit.CheckUserPin(100, KeyPin, "");
                if (iret == 1) {
                    return 1;
                }
                return iret;
            } catch (Exception e) {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "验证PIN失败 " + e.Message + Environment.NewLine + e.StackTrace);
                return 2;
            } finally {
                if (axForm != null) axForm.Close();
                if (axDocEdit != null) axDocEdit.Dispose();
            }

        }

        /// <summary>
        /// Creates a new COM object on each call and returns the device serial for index 0 as text;
        /// any failure is logged and gives an empty string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override String GetDeviceNum() {
            try {
                HSICCERTXLib.Cert certX = new HSICCERTXLib.CertXClass();
                return certX.Alvorio_GetDevSN(0).ToString();
            } catch (Exception e) {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "绑定设备数量失败 " + e.Message + Environment.NewLine + e.StackTrace);
                return "";
            } finally {

            }

        }

        /// <summary>
        /// Runs the same query as GetDeviceNum, with the same error handling.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override String GetDeviceNumWithLic(String License) {
            try {
                HSICCERTXLib.Cert certX = new HSICCERTXLib.CertXClass();

                return certX.Alvorio_GetDevSN(0).ToString();
            } catch (Exception e) {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "绑定设备数量失败 " + e.Message + Environment.NewLine + e.StackTrace);
                return "";
            } finally {

            }
        }

        /// <summary>
        /// Follows the GetDeviceNum pattern but asks the object for the device company at index 0.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override String GetDevCompany() {
            try {
                HSICCERTXLib.Cert certX = new HSICCERTXLib.CertXClass();
                return certX.Alvorio_GetDevCompany(0).ToString();
            } catch (Exception e) {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "绑定设备数量失败 " + e.Message + Environment.NewLine + e.StackTrace);
                return "";
            } finally {

            }

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override Int32 GetCerType() {
            return 1;
        }

        /// <summary>
        /// Uses a new collection instead of the shared one, filtering only by key usage 32, with no
        /// issuer or provider filter and with Quiet set to 0. Zero matches give "0"; several open
        /// the selection dialog. The parsed certificate passes if the first matching issuer/subject
        /// rule below passes, otherwise the result is "0"; exceptions are logged and give "0".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override string CheckCert() {
            EpCertToolLib.CertificateX cert = null;
            EpCertToolLib.CertificateCollectionX certs = null;
            try {
                certs = new EpCertToolLib.CertificateCollectionXClass();
                certs.CF_KeyUsage = 32;
                certs.Quiet = 0;
                certs.DEBUG = 0;
                int count = certs.Load();
                if (count == 0) {
                    return "0";
                } else if (count == 1) {
                    cert = certs.GetAt(0);
                } else {
                    //多证书
                    cert = certs.SelectCertificateDialog();
                }
                X509Certificate2 mCert = new X509Certificate2(Encoding.UTF8.GetBytes(cert.Content));
                // Both tests are case-sensitive substring checks, so an issuer containing "CN="
                // together with a subject such as "CN=CAROL" passes here.
                if (mCert.Issuer.Contains("CN=") && mCert.Subject.Contains("CA")) {
                    return "1";
                } else if (mCert.Issuer.Contains("ZENBENO CA")) {
                    return "1";
                } else if (mCert.Issuer.Contains("GuangDong CA")) {
                    string certtype = "";
                    X509ExtensionEnumerator enumerator = mCert.Extensions.GetEnumerator();
                    while (enumerator.MoveNext()) {
                        X509Extension eNext = enumerator.Current;
                        if (eNext.Oid.Value == "2.5.29.37") {
                            certtype = Encoding.UTF8.GetString(eNext.RawData);
                            certtype = certtype.Substring(2);
                        }
                    }
                    if (certtype.Equals("1.3.6.1.4.1.54365.2.2.2") || certtype.Equals("1.3.6.1.4.1.54365.1.2.12") || certtype.Equals("1.3.6.1.4.1.54365.1.1.2.41")) {
                        return "1";
                    }
                } else if (mCert.Subject.Contains("CA")) {
                    // Any other issuer passes when the subject contains "CA" anywhere.
                    return "1";
                }
                return "0";
            } catch (Exception ex) {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "短信证书验证失败:" + ex.Message + Environment.NewLine + ex.StackTrace);
                return "0";
            } finally {
                certs = null;
                cert = null;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override bool NeedRootCheck() {
            return false;
        }

        /// <summary>
        /// Returns a fixed description of the signature exchange whose third entry declares PKCS1,
        /// the format SignData produces. All three keys differ, so the Add calls do not throw.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override Dictionary<string, string> T_SignInfo() {
            Dictionary<string, string> mDict = new Dictionary<string, string>();
            mDict.Add("对方参数1", "对方参数值1");
            mDict.Add("对方参数2", "对方参数值2");
            mDict.Add("签名类型", "PKCS1");
            return mDict;
        }

        /// <summary>
        /// Reloads the encryption certificate and returns its subject key ID, or an empty string
        /// when none has ever been loaded; a failed reload leaves any earlier certificate in place,
        /// and that certificate's ID is returned.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override string GetCertSKID() {

            LoadEncryptCert();
            return encryptCert == null ? "" : encryptCert.CertSubjectKeyID;
        }
    }
}
