/*
 * Adapts a USB key certificate driver to the NorvoBex CommonCA contract. It loads a signing
 * certificate and an encryption certificate, signs and verifies data, seals and opens envelopes,
 * and emits client-side script and object markup. CAInit must run first: it creates the shared
 * collection used for certificate loading, Base64 certificate parsing and the PIN checks in
 * PromptForPin. CAClose drops that collection along with the cached certificates and PIN. Getters
 * load certificates lazily. Signing and envelope opening first settle the PIN through
 * PromptForPin, which can be seeded from a 3DES-encrypted registry value keyed by the device
 * serial.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using CertificateLib;
using System.IO;
using Microsoft.Win32;
using System.Windows.Forms;
using NorvoBex;
using System.Web;
using System.Configuration;
using System.Text.RegularExpressions;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Management;
using CaProviderBase = NorvoBex.CommonCA;
using PinDialogs;

namespace CertificateService
{
    /// <summary>
    /// Keeps per-instance state: the cached certificates, the collection and the current PIN. An
    /// instance should see CAInit before any other call and CAClose at the end.
    /// </summary>
    class CaCertificateProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Signing certificate stored by LoadSignCertificate. Getters load it on first use, and
        /// SignData reloads it on every call.
        /// </summary>
        CertificateXClass signCert = null;

        /// <summary>
        /// Encryption certificate stored by LoadEncryptCertificate. GetCertEncrypt loads it when it
        /// is null, while GetEncryptSK and GetDecryptSK reload it on each call.
        /// </summary>
        CertificateXClass encryptCert = null;

        /// <summary>
        /// Created in CAInit and cleared in CAClose. Without it, loads and PIN checks throw and
        /// fall into each caller's catch. DataVerifyOnServer is the exception: it creates the
        /// collection on demand.
        /// </summary>
        CertificateCollectionXClass certCollection = null;

        /// <summary>
        /// PIN shared by PromptForPin, LoadStoredPin, SignData and GetDecryptSK. An empty string
        /// means no usable PIN, and callers stop when it is still empty after prompting.
        /// </summary>
        string userPin = "";

        /// <summary>
        /// Returned as is by GetProgID: two empty entries.
        /// </summary>
        string[] progIds = new string[] { "", "" };

        /// <summary>
        /// Subkey under HKEY_CURRENT_USER where DecryptStoredPin looks up the encrypted PIN, one
        /// value per device serial.
        /// </summary>
        public static string RegistryPath = @"SOFTWARE\ChenSoft";

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            return 217;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAInit(int ver)
        {
            // Returns 1 when the collection is created. If construction throws, it logs and
            // returns 0.
            try
            {
                certCollection = new CertificateCollectionXClass();

                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("CAInit出错：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);

                return 0;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return progIds;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Clearing the collection makes later loads fail until CAInit runs again. Clearing
            // userPin means the next SignData or GetDecryptSK prompts, unless a stored PIN is
            // found.
            certCollection = null;

            signCert = null;

            encryptCert = null;

            userPin = "";
        }

        /// <summary>
        /// Filters the collection by the key-usage mask set below and stores the pick in signCert.
        /// Returns false when nothing matched or any call throws, leaving signCert as it was.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool LoadSignCertificate()
        {
            try
            {
                // The first attempt uses crypto interface 2. The block below repeats the same
                // settings with interface 1 only when this attempt finds no certificate.
                certCollection.CryptoInterface = 2;

                certCollection.ProviderModuleName = "iSignatureHTML";

                certCollection.Quiet = 1;

                certCollection.CF_KeyUsage = 0x00000020;

                // The count returned by Load picks the branch: 0 fails, 1 takes that certificate
                // directly, and any other value, negative ones included, opens the selection
                // dialog.
                int n = certCollection.Load();

                if (n == 0)
                {
                    // Fallback: all four properties are set again, and only the interface number
                    // differs from the first attempt.
                    certCollection.CryptoInterface = 1;

                    certCollection.ProviderModuleName = "iSignatureHTML";

                    certCollection.Quiet = 1;

                    certCollection.CF_KeyUsage = 0x00000020;

                    n = certCollection.Load();
                }

                if (n == 0)
                {
                    return false;
                }
                else if (n == 1)
                {
                    signCert = (CertificateXClass)certCollection.GetAt(0);

                    return true;
                }
                else
                {
                    // With two or more matches the user chooses in the collection's dialog, and
                    // that choice becomes signCert.
                    signCert = (CertificateXClass)certCollection.SelectCertificateDialog();

                    return true;
                }
            }
            catch (Exception ex)
            {
                ShowLog("UseSignCert出错：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);

                return false;
            }
        }

        /// <summary>
        /// Same two-interface search and count-based choice as LoadSignCertificate. It differs only
        /// in the key-usage mask and stores into encryptCert.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool LoadEncryptCertificate()
        {
            try
            {
                certCollection.CryptoInterface = 2;

                certCollection.ProviderModuleName = "iSignatureHTML";

                certCollection.Quiet = 1;

                certCollection.CF_KeyUsage = 0x00000010;

                int n = certCollection.Load();

                if (n == 0)
                {
                    certCollection.CryptoInterface = 1;

                    certCollection.ProviderModuleName = "iSignatureHTML";

                    certCollection.Quiet = 1;

                    certCollection.CF_KeyUsage = 0x00000010;

                    n = certCollection.Load();
                }

                if (n == 0)
                {
                    return false;
                }
                else if (n == 1)
                {
                    encryptCert = (CertificateXClass)certCollection.GetAt(0);

                    return true;
                }
                else
                {
                    encryptCert = (CertificateXClass)certCollection.SelectCertificateDialog();

                    return true;
                }
            }
            catch (Exception ex)
            {
                ShowLog("UseEncryptCert出错：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);

                return false;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CertInit(int ver, string callCADllString, string certType)
        {
            try
            {
                // Short-circuit: the encryption certificate is loaded only if the signing one
                // loaded, and 1 comes back only when both did. With several matches of each kind,
                // the user can see two selection dialogs here.
                if (LoadSignCertificate() && LoadEncryptCertificate())
                {
                    return 1;
                }

                return 0;
            }
            catch (Exception ex)
            {
                ShowLog("CertInit出错：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);

                return 0;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // Lazy load. If loading fails, signCert stays null, the next line throws, and the
                // catch turns that into an empty string after logging.
                if (signCert == null)
                {
                    LoadSignCertificate();
                }

                return signCert.SerialNumber;
            }
            catch (Exception ex)
            {
                ShowLog("GetCertSN出错：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);

                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                if (signCert == null)
                {
                    LoadSignCertificate();
                }

                // The other getters below follow the same lazy-load-or-empty pattern on signCert.
                string Reval = signCert.FriendlyName;

                // The pattern takes the text after the first "= " up to the next "|" or the end.
                // For "CN = Foo|O = Bar" the first match is "Foo"; without any match the whole
                // friendly name is returned.
                Regex r = new Regex(@"(?<== ).*?(?=(\||$))", RegexOptions.Compiled | RegexOptions.IgnoreCase);

                MatchCollection mc = r.Matches(Reval);

                if (mc.Count > 0)
                {
                    Reval = mc[0].Value;
                }

                return Reval;
            }
            catch (Exception ex)
            {
                ShowLog("GetCertUnitName出错：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);

                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                if (signCert == null)
                {
                    LoadSignCertificate();
                }

                // Returned exactly as the certificate object formats it; no date parsing happens
                // here.
                return signCert.NotAfterSystemTime;
            }
            catch (Exception ex)
            {
                ShowLog("GetCertValidDate出错：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);

                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertDN(string subThumbPrint)
        {
            try
            {
                if (signCert == null)
                {
                    LoadSignCertificate();
                }

                // Returns the signing certificate's Issuer string.
                return signCert.Issuer;
            }
            catch (Exception ex)
            {
                ShowLog("GetCertDN出错：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);

                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertSubject()
        {
            try
            {
                if (signCert == null)
                {
                    LoadSignCertificate();
                }

                // Returns the certificate's OrganizationCode property as the subject value.
                return signCert.OrganizationCode;
            }
            catch (Exception ex)
            {
                ShowLog("GetCertSubject出错：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);

                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                if (signCert == null)
                {
                    LoadSignCertificate();
                }

                // Content of the signing certificate. GetCertEncrypt returns the same property for
                // the encryption certificate.
                return signCert.Content;
            }
            catch (Exception ex)
            {
                ShowLog("GetCertConext出错：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);

                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string LoadStoredPin()
        {
            // The device serial is read before the marker check, so the device is queried even
            // when no stored PIN is used. Only when the marker file exists in the startup
            // directory is the registry value named by that serial decrypted into userPin.
            // Otherwise userPin is untouched and "" is returned.
            string s = GetDeviceNum(), Reval = "";

            if (File.Exists(System.Windows.Forms.Application.StartupPath + "/DeleteClientPIN4Yunsuo.ini"))
            {
                Reval = DecryptStoredPin(s);

                userPin = Reval;
            }

            return Reval;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PromptForPin()
        {
            string ch = "";

            // A non-empty held PIN, such as one just read from the registry in SignData, is tried
            // before asking the user.
            if (userPin != "" && userPin != null)
            {
                // Late-bound call into the collection. The result is compared as text, and "0"
                // means accepted.
                string pinTrue = certCollection.GetType().InvokeMember("CheckUserPin", System.Reflection.BindingFlags.InvokeMethod, null, certCollection, new object[] { userPin }).ToString();

                if (pinTrue != "0")
                {
                    PinEntryDialog show = new PinEntryDialog();

                    show.ShowDialog();

                    ch = show.GetPin();

                    // The dialog flags cancellation through its exit field. This is checked before
                    // the PIN, so a cancel never triggers a message.
                    if (show.exit == "exit")
                    {
                        userPin = "";

                        return;
                    }

                    if ("" == ch)
                    {
                        userPin = "";

                        MessageBox.Show("请输入UKey口令！");

                        return;
                    }

                    // The typed PIN is verified the same way before it replaces userPin.
                    string check = certCollection.GetType().InvokeMember("CheckUserPin", System.Reflection.BindingFlags.InvokeMethod, null, certCollection, new object[] { ch }).ToString();

                    if (check == "0")
                    {
                        userPin = ch;
                    }
                    else
                    {
                        userPin = "";

                        MessageBox.Show("UKey口令校验错误！请重试！");
                    }
                }
            }
            else
            {
                // No PIN held yet: same dialog, empty check and verification sequence as the
                // branch above.
                PinEntryDialog show = new PinEntryDialog();

                show.ShowDialog();

                ch = show.GetPin();

                if (show.exit == "exit")
                {
                    userPin = "";

                    return;
                }

                if ("" == ch)
                {
                    userPin = "";

                    MessageBox.Show("请输入UKey口令！");

                    return;
                }

                string check = certCollection.GetType().InvokeMember("CheckUserPin", System.Reflection.BindingFlags.InvokeMethod, null, certCollection, new object[] { ch }).ToString();

                if (check == "0")
                {
                    userPin = ch;
                }
                else
                {
                    userPin = "";

                    MessageBox.Show("UKey口令校验错误！请重试！");
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string SignData(string Data, short mAlgorithm)
        {
            // Order matters: a stored PIN is loaded, PromptForPin validates it or asks, then the
            // certificate is reloaded and given the PIN before signing. Returns "" on cancel,
            // rejected PIN or any exception. The failure log includes the data that was to be
            // signed.
            string _PIN = "";

            try
            {
                if (File.Exists(System.Windows.Forms.Application.StartupPath + "/DeleteClientPIN4Yunsuo.ini"))
                {
                    // Unlike LoadStoredPin, the serial here comes from the licensed read. If that
                    // read throws, the exception lands in this method's catch.
                    string s = GetDeviceNumWithLic("Beijing Yubo technology & development  Co.Ltd");

                    _PIN = DecryptStoredPin(s);

                    userPin = _PIN;
                }

                PromptForPin();

                // Empty after prompting means cancelled, empty or rejected, so nothing is signed.
                if (userPin == "")
                    return "";

                // Reloaded on every call, so with several matching certificates the selection
                // dialog appears for each signature.
                LoadSignCertificate();

                signCert.UserPIN = userPin;

                return signCert.PKCS1String(Data);
            }
            catch (Exception ex)
            {
                ShowLog("SignData出错：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace + Environment.NewLine + "需要签名的数据：" + Data);

                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerify(string Data, string SrcData, string Signature, short mAlgorithm, string certificateCA, short CAVer, short selectCertType)
        {
            // Picks the verifying certificate: an empty SrcData means the local signing
            // certificate, otherwise SrcData is read as a Base64 certificate. A PKCS1Verify answer
            // of "0" maps to "1" (valid); any other answer or an exception gives "0".
            try
            {
                // Loading is needed only on the local path; a Base64 certificate never touches
                // signCert.
                if (string.IsNullOrEmpty(SrcData) && signCert == null)
                    LoadSignCertificate();

                CertificateXClass verifyCert = string.IsNullOrEmpty(SrcData) ? signCert : (CertificateXClass)certCollection.CreateCertificateBase64(SrcData);
                if (verifyCert.PKCS1Verify(Signature, Data).ToString() == "0")
                    return "1";

                return "0";
            }
            catch (Exception ex)
            {
                ShowLog("DataVerify出错：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace + Environment.NewLine + "原文：" + Data + Environment.NewLine + "SrcData：" + SrcData + Environment.NewLine + "Signature：" + Signature);

                return "0";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string Data_Server, string Base64EncodeString_Server, string Signature_Server)
        {
            // Opposite encoding to DataVerify: "0" means the signature verified, and "1" means it
            // did not or an exception occurred. It needs no CAInit because it builds the
            // collection when missing, and it logs through WriteLog instead of ShowLog.
            try
            {
                if (certCollection == null)
                {
                    certCollection = new CertificateCollectionXClass();

                }
                CertificateXClass verifyCert = (CertificateXClass)certCollection.CreateCertificateBase64(Base64EncodeString_Server);

                if (verifyCert.PKCS1Verify(Signature_Server, Data_Server).ToString() == "0")
                    return "0";

                return "1";
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "DataVerify出错：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);

                return "1";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                if (encryptCert == null)
                {
                    LoadEncryptCertificate();
                }

                return encryptCert.Content;
            }
            catch (Exception ex)
            {
                ShowLog("GetCertEncrypt出错：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);

                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string KeyData, string certFileFullName)
        {
            // Seals KeyData for a recipient certificate. An existing certificate file wins;
            // otherwise the encryption certificate from the key is reloaded. Either branch returns
            // "" on an exception.
            string sReval = "";

            if (File.Exists(certFileFullName))
            {
                try
                {
                    ShowLog("从证书文件中读取密钥");

                    // Strips the PEM armor and all line breaks to leave bare Base64, so
                    // "-----BEGIN CERTIFICATE-----\r\nMIIB\r\nAQAB\r\n-----END CERTIFICATE-----"
                    // becomes "MIIBAQAB". CRLF pairs go first, then lone CR and LF in the next two
                    // lines.
                    string rf = File.ReadAllText(certFileFullName).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");

                    rf = rf.Replace("\r", "");

                    rf = rf.Replace("\n", "");

                    // Needs the collection created by CAInit, even though no key access takes
                    // place.
                    CertificateXClass fileCert = (CertificateXClass)certCollection.CreateCertificateBase64(rf);

                    sReval = fileCert.EnvSeal(KeyData);
                }
                catch (Exception ex)
                {
                    ShowLog("从证书文件中读取密钥出错：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);

                    return "";
                }
            }
            else
            {
                try
                {
                    ShowLog("从UKey驱动中读取密钥");

                    // The return value is ignored. If loading fails, a previously cached
                    // encryptCert is used, or the null dereference is caught below.
                    LoadEncryptCertificate();

                    sReval = encryptCert.EnvSeal(KeyData);
                }
                catch (Exception ex)
                {
                    ShowLog("从UKey驱动中读取密钥：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);

                    return "";
                }
            }

            return sReval;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string EnvelopedData)
        {
            // Unlike SignData, no stored PIN is read here, so the dialog appears unless userPin
            // already holds an accepted PIN. EnvOpen's output is treated as Base64 and decoded as
            // UTF-8, so "YWJj" comes back as "abc". Invalid Base64 throws and yields "".
            try
            {
                PromptForPin();

                if (userPin == "")
                    return "";

                LoadEncryptCertificate();

                encryptCert.UserPIN = userPin;

                string openedEnvelope = encryptCert.EnvOpen(EnvelopedData);

                byte[] vs = System.Convert.FromBase64String(openedEnvelope);

                return Encoding.UTF8.GetString(vs);
            }
            catch (Exception ex)
            {
                ShowLog("GetDecryptSK出错：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);

                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            // Builds a browser script block that creates a token ActiveX object and reads
            // certificate serial, data and chain. The script then checks the certificate against a
            // revocation list and signs str_text.
            StringBuilder sb = new StringBuilder();

            // The licence name comes from the LicenseName4Json app setting, falling back to a
            // fixed name when the setting is missing or empty. It is passed as both licence
            // arguments of each licensed call.
            string json = ConfigurationManager.AppSettings["LicenseName4Json"];

            if (string.IsNullOrEmpty(json))
            {
                json = "Beijing Yubo technology & development  Co.Ltd";
            }

            string rnd = "";

            // Outside an HTTP request the text to sign stays empty. Inside one, it is the
            // application path and the current millisecond, each followed by "|", for example
            // "/app|417|".
            if (HttpContext.Current != null)
            {
                rnd = HttpContext.Current.Request.ApplicationPath + "|" + DateTime.Now.Millisecond + "|";
            }

            sb.AppendLine("{");
            sb.AppendLine("var objNet;");
            sb.AppendLine("try {");
            sb.AppendLine("    objNet = new ActiveXObject(\"Lfw.XUToken.5.0\");");
            sb.AppendLine("} catch (excep) { objNet = null; }");
            sb.AppendLine("if (objNet != null) {");
            // str_CertSN, str_CertData, str_CertChain, str_text and PersonSignature have no
            // declaration in the script, so they resolve in the scope of the page that runs it.
            sb.AppendLine("    str_CertSN = objNet.Signer_X509CertSN;");
            sb.AppendLine("    str_CertData = objNet.X509Certificate;");
            sb.AppendLine("    str_CertChain = objNet.X509Chain;");
            sb.AppendLine("    var ret = objNet.XSAddAboutLicense(\"" + json + "\", \"" + json + "\");");
            sb.AppendLine("    var str_crlN;");
            sb.AppendLine("    var str_crl;");
            sb.AppendLine("    str_crl = objNet.XSCheckCertWithCRL(str_CertData, \"" + json + "\", \"" + json + "\");");
            // Maps the revocation result to status text. Codes other than the ones listed leave
            // str_crlN undefined.
            sb.AppendLine("    if ((typeof str_crl == 'undefined')) { str_crlN = \"未知\"; }");
            sb.AppendLine("    else if (str_crl == 0) { str_crlN = \"证书有效\"; }");
            sb.AppendLine("    else if (str_crl == 1) { str_crlN = \"证书已吊销\"; }");
            sb.AppendLine("    else if (str_crl == 23) { str_crlN = \"证书在冻结状态\"; }");
            sb.AppendLine("    else if (str_crl == 24) { str_crlN = \"证书过期\"; }");
            sb.AppendLine("}");
            sb.AppendLine("str_text='" + rnd + "';");
            // Signing runs only when the object was created. The closing brace ends the block
            // opened by the first line.
            sb.AppendLine("if (objNet != null) { PersonSignature=objNet.XSSignMessage(str_text, \"" + json + "\", \"" + json + "\"); }\n}");

            return sb;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            // Two object tags with the same class ID, under the IDs Botrust and Cainfo, for the
            // page to embed.
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("<Object ID=\"Botrust\" ClassID=\"CLSID:BF0CD82E-3DEB-4D78-B84C-6156E2A5A047\" VIEWASTEXT></Object>");

            sb.AppendLine("<Object ID=\"Cainfo\" ClassID=\"CLSID:BF0CD82E-3DEB-4D78-B84C-6156E2A5A047\" VIEWASTEXT></Object>");

            return sb;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            // Empty builder: this provider contributes no script to this hook.
            StringBuilder sb = new StringBuilder();

            return sb;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            return "YUNSUOFT";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            // The ActiveX wrapper is initialised inside BeginInit/EndInit and added to a Form that
            // is never shown, giving it a container before ReadSerial. Construction and hosting
            // happen before the try, so failures there reach the caller; failures in the read are
            // logged and give "".
            AxOCXTOCHENLib.AxOcxToChen yb = new AxOCXTOCHENLib.AxOcxToChen();
            ((System.ComponentModel.ISupportInitialize)(yb)).BeginInit();
            Form hostForm = new Form();
            hostForm.Controls.Add(yb);
            ((System.ComponentModel.ISupportInitialize)(yb)).EndInit();

            try
            {
                string sReval = "";

                sReval = yb.ReadSerial(4);

                yb.Dispose();

                // Null and empty serials both come back as "".
                if (!string.IsNullOrEmpty(sReval))
                {
                    return sReval;
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                ShowLog("GetDeviceNum出错：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);

                return "";
            }
            finally
            {
                yb = null;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDeviceNumWithLic(string pbjson)
        {
            // Same hosting as GetDeviceNum, but everything runs inside the try and the licence
            // string is registered on the control before the read. Null becomes "", while errors
            // are logged and rethrown, so callers such as SignData must catch them.
            AxOCXTOCHENLib.AxOcxToChen yb = null;

            Form hostForm = null;

            try
            {
                yb = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(yb)).BeginInit();
                hostForm = new Form();
                hostForm.Controls.Add(yb);
                ((System.ComponentModel.ISupportInitialize)(yb)).EndInit();

                yb.XSAddAboutLicense(pbjson);

                string sReval = yb.ReadSerial(4);

                yb.Dispose();

                if (sReval == null)
                {
                    sReval = "";
                }

                return sReval;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "GetDeviceNum出错：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);

                throw ex;
            }
            finally
            {
                hostForm = null;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CheckUserPin(String s1)
        {
            // Creates a separate COM object by class ID instead of using certCollection, so it
            // works without CAInit. PromptForPin uses the collection, not this method. Creation
            // happens before the try, so a failure there reaches the caller.
            Type yunSuoCom = Type.GetTypeFromCLSID(new Guid("{1B2C00B2-D508-44FD-9A23-1DB49B9B8B68}"));

            Object yunSuo = Activator.CreateInstance(yunSuoCom);

            try
            {
                String checkResult = yunSuo.GetType().InvokeMember("CheckUserPin", System.Reflection.BindingFlags.InvokeMethod, null, yunSuo, new object[] { s1 }).ToString();

                // An answer of "0" maps to 1 and any other answer to 0. An exception during the
                // call returns 2.
                if (checkResult == "0")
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
                ShowLog("验证驱动PIN码出错：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);

                return 2;
            }
            finally
            {
                yunSuo = null;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            return 1;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string CheckCert()
        {
            // Reports the certificate as valid ("1") without inspecting anything.
            try
            {
                return "1";
            }
            catch (Exception)
            {
                return "0";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // Fixed metadata: a tag name identifying this provider plus two descriptive labels.
            // Nothing here depends on the loaded certificate.
            Dictionary<string, string> Reval = new Dictionary<string, string>();

            Reval.Add("tagName", "Ukey_YUNSUOFT_PC_SOFT_CA");

            Reval.Add("tagValue", "服务器端需要验证签章数据内容，已示区分不同CA厂商该值为签章人证书DN");

            Reval.Add("tagPersonName", "证书个人姓名");

            return Reval;
        }

        #region 驱动PIN码存储特殊特殊

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string DecryptStoredPin(string ssKey)
        {
            try
            {
                string pbRes = ReadRegistryValue(Registry.CurrentUser, RegistryPath, ssKey);

                if (pbRes != "")
                {
                    string Reval = ComFunction.Decrypt3DES(pbRes, ssKey.PadRight(8, '0').Substring(0, 8));

                    return Reval;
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

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string ReadRegistryValue(RegistryKey _registrykey, string _Path, string strName)
        {
            // The subkey is opened with write access requested. A missing subkey returns "". A
            // missing value makes GetValue return null, ToString throws, and the empty catch
            // leaves "" as well.
            string _value = "";

            RegistryKey _lockey = _registrykey.OpenSubKey(_Path, true);

            if (_lockey != null)
            {
                try
                {
                    _value = _lockey.GetValue(strName).ToString();
                }
                catch (Exception)
                {
                }
            }

            return _value;
        }

        #endregion
    }
}
