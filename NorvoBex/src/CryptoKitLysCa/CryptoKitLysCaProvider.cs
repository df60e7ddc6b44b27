/*
 * Adapts an ActiveX certificate control to the CommonCA contract, so the host can select
 * certificates, read fields of the signing certificate, sign, verify, envelope and de-envelope
 * data through one interface. CAInit creates the control inside a hidden Form and stores it, and
 * most other methods use that stored instance, so CAInit has to succeed before them. The two
 * certificate selections are remembered in integer fields: CertInit and SignData fill them when
 * empty, and CAClose resets them. Each control call is wrapped so that an exception is logged and
 * turned into an empty string, zero or a fixed result string. Server verification posts form
 * fields over HTTP to a configured primary URL, then to a backup URL.
 */
using AxCryptoKitLYSCtrlLib;
using CaContracts;
using NorvoBex;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace CryptoKitLysCa
{
    internal class CryptoKitLysCaProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Set by the constructor and returned by GetProgID as the same array reference, so a
        /// caller that edits the returned array changes it for this instance.
        /// </summary>
        private string[] progIds;

        /// <summary>
        /// Shared by the certificate, signing and encryption methods. It stays null until CAInit
        /// succeeds and is cleared again by CAClose, after which those methods end up in their
        /// catch blocks.
        /// </summary>
        private AxCryptoKitLYSCtrl cryptoKitCtrl;

        /// <summary>
        /// Result of selecting the signing certificate. Zero is treated as not yet selected, so
        /// CertInit and SignData call SelectCertificate only while it is zero.
        /// </summary>
        private int signCertResult;

        /// <summary>
        /// Result of selecting the encryption certificate. Only CertInit tests it; GetEncryptSK and
        /// GetDecryptSK overwrite it on every call because they always select again.
        /// </summary>
        private int encryptCertResult;

        /// <summary>
        /// P/Invoke entry point resolved from the named native DLL the first time it is called, so
        /// a missing DLL surfaces as an exception at that call.
        /// </summary>
        [DllImport(@"SADK.Standard.x86.dll")]
        public static extern int VerifyDataSignature_PKCS1(string certificate, byte[] data, int dataLength, string signature, string option1, string option2);

        public override int CAType()
        {
            return 239;
        }

        public override string[] GetProgID()
        {
            return progIds;
        }

        public override int CAInit(int d)
        {
            try
            {
                // The ActiveX wrapper needs a parent container to create its underlying control,
                // so it is added to a Form between BeginInit and EndInit. The Form is never shown
                // and is not kept in a field.
                cryptoKitCtrl = new AxCryptoKitLYSCtrl();
                Form form = new Form();
                cryptoKitCtrl.BeginInit();
                form.Controls.Add(cryptoKitCtrl);
                cryptoKitCtrl.EndInit();
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(2549942) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2549976) + ex.StackTrace);
                return 0;
            }
        }

        public override void CAClose()
        {
            // Dropping the control and zeroing both results means the next CertInit or SignData
            // selects certificates again, on a control created by a fresh CAInit.
            cryptoKitCtrl = null;
            signCertResult = 0;
            encryptCertResult = 0;
        }

        public override int CertInit(int d, string e, string i)
        {
            try
            {
                // A selection that is already nonzero is skipped, so repeated CertInit calls do
                // not prompt again. A zero result leaves the field at zero, and the next call
                // retries.
                if (signCertResult == 0)
                {
                    signCertResult = cryptoKitCtrl.SelectCertificate(@"", @"", @"");
                }
                if (encryptCertResult == 0)
                {
                    encryptCertResult = cryptoKitCtrl.SelectEncryptCertificate(@"", @"", @"");
                }
                // Returns 1 whatever the selection results were; only an exception yields 0.
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(2550006) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2549976) + ex.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN()
        {
            try
            {
                return cryptoKitCtrl.GetSignCertInfo(StringTable.StringTable.GetString2(81956));
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(2550040) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2549976) + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                string signCertInfo = cryptoKitCtrl.GetSignCertInfo(StringTable.StringTable.GetString2(94336));
                // Drops the first three characters: a ten-character value gives Substring(3, 7),
                // keeping characters 3 through 9. A value shorter than three characters throws,
                // and the catch returns an empty string.
                string unitName = signCertInfo.Substring(3, signCertInfo.Length - 3);
                string signCertInfo2 = cryptoKitCtrl.GetSignCertInfo(StringTable.StringTable.GetString2(94454));
                // Reads a second value with the same key GetCertDN uses. When it equals either of
                // two table strings, the unit name becomes the text after the first '@'. With no
                // '@' present, the index throws and the method returns an empty string.
                if (signCertInfo2 == StringTable.StringTable.GetString2(1427664) || signCertInfo2 == StringTable.StringTable.GetString2(1427954))
                {
                    unitName = unitName.Split('@')[1];
                }
                return unitName;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(2550078) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2549976) + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                string signCertInfo = cryptoKitCtrl.GetSignCertInfo(StringTable.StringTable.GetString2(94392));
                // Drops the last four characters, so a 14-character value yields its first 10. A
                // value shorter than four characters throws, and the catch returns an empty
                // string.
                return signCertInfo.Substring(0, signCertInfo.Length - 4);
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(2550118) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2549976) + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string d)
        {
            try
            {
                string signCertInfo = cryptoKitCtrl.GetSignCertInfo(StringTable.StringTable.GetString2(94454));
                // Drops the last two characters, so a 20-character value yields its first 18.
                // Fewer than two characters throws and ends in the empty-string catch.
                return signCertInfo.Substring(0, signCertInfo.Length - 2);
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(2550160) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2549976) + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                // Uses the same key that GetCertEncrypt and the fallback in GetEncryptSK use, but
                // applies it to the signing certificate.
                return cryptoKitCtrl.GetSignCertInfo(StringTable.StringTable.GetString2(94510));
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(2550202) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2549976) + ex.StackTrace);
                return "";
            }
        }

        public override string SignData(string d, short e)
        {
            try
            {
                // Selects the signing certificate on demand, so signing works even if CertInit was
                // never called, as long as CAInit succeeded.
                if (signCertResult == 0)
                {
                    signCertResult = cryptoKitCtrl.SelectCertificate(@"", @"", @"");
                }
                return cryptoKitCtrl.SignMsgPKCS1(d);
            }
            catch (Exception ex)
            {
                // The failure log appends the input data after the stack trace.
                ShowLog(StringTable.StringTable.GetString2(2550246) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2549976) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + d);
                return "";
            }
        }

        public override string DataVerify(string d, string e, string i, short o, string p, short t, short u)
        {
            try
            {
                // The control receives the arguments in the order i, d, e. A zero return maps to
                // one table string and any other return to a second one; an exception returns the
                // same string as the zero case.
                if (cryptoKitCtrl.VerifyMsgSignaturePKCS1(i, d, e) == 0)
                {
                    return StringTable.StringTable.GetString2(69826);
                }
                return StringTable.StringTable.GetString2(11324);
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(2550274) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2549976) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + d + StringTable.StringTable.GetString2(94774) + e + StringTable.StringTable.GetString2(94796) + i);
                return StringTable.StringTable.GetString2(69826);
            }
        }

        public override string DataVerifyOnServer(string eSignature, string eSealtype, string skfMainKey)
        {
            // A setting that is absent leaves its URL as an empty string.
            string appUrl = "";
            string appUrlBak = "";
            WebClient webClient = null;
            NameValueCollection nameValueCollection = null;
            if (ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1210)] != null)
            {
                appUrl = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1210)];
            }
            if (ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(2550302)] != null)
            {
                appUrlBak = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(2550302)];
            }
            try
            {
                webClient = new WebClient();
                nameValueCollection = new NameValueCollection();
                // The primary request carries two fixed fields plus the key, signature and seal
                // type, each under a name taken from the table.
                nameValueCollection.Add(StringTable.StringTable.GetString2(2550334), StringTable.StringTable.GetString2(2550360));
                nameValueCollection.Add(StringTable.StringTable.GetString2(2550396), StringTable.StringTable.GetString2(2550430));
                nameValueCollection.Add(StringTable.StringTable.GetString2(2550466), skfMainKey);
                nameValueCollection.Add(StringTable.StringTable.GetString2(2550506), eSignature);
                nameValueCollection.Add(StringTable.StringTable.GetString2(2550530), eSealtype);
                // Posts the collection as form values using the method string from the table. The
                // response bytes are decoded with the system default code page before the marker
                // search.
                byte[] responseBytes = webClient.UploadValues(appUrl, StringTable.StringTable.GetString2(82436), nameValueCollection);
                // A response containing the marker ends the check with the same string DataVerify
                // returns for a zero result; otherwise the backup URL is tried.
                if (Encoding.Default.GetString(responseBytes).Contains(StringTable.StringTable.GetString2(132)))
                {
                    return StringTable.StringTable.GetString2(69826);
                }
                webClient = new WebClient();
                nameValueCollection = new NameValueCollection();
                nameValueCollection.Add(StringTable.StringTable.GetString2(2550334), StringTable.StringTable.GetString2(2550360));
                nameValueCollection.Add(StringTable.StringTable.GetString2(2550396), StringTable.StringTable.GetString2(2550430));
                // The backup request sends the key under a different field name and omits the seal
                // type.
                nameValueCollection.Add(StringTable.StringTable.GetString2(2550556), skfMainKey);
                nameValueCollection.Add(StringTable.StringTable.GetString2(2550506), eSignature);
                byte[] backupResponseBytes = webClient.UploadValues(appUrlBak, StringTable.StringTable.GetString2(82436), nameValueCollection);
                if (Encoding.Default.GetString(backupResponseBytes).Contains(StringTable.StringTable.GetString2(132)))
                {
                    return StringTable.StringTable.GetString2(69826);
                }
                // Reached only when neither response contains the marker.
                return StringTable.StringTable.GetString2(11324);
            }
            catch (Exception ex)
            {
                // Failures here go through WriteLog at error level, while the other methods use
                // ShowLog.
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2550596) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2549976) + ex.StackTrace);
                return StringTable.StringTable.GetString2(11324);
            }
            finally
            {
                // Disposes whichever WebClient the variable holds last.
                webClient?.Dispose();
            }
        }

        public override string GetCertEncrypt()
        {
            try
            {
                return cryptoKitCtrl.GetEncryptCertInfo(StringTable.StringTable.GetString2(94510));
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(2550750) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2549976) + ex.StackTrace);
                return "";
            }
        }

        public override string GetEncryptSK(string d, string e)
        {
            string result;
            // When e names an existing file, that file supplies the recipient certificate.
            // Otherwise the encryption certificate is selected from the control and used.
            if (File.Exists(e))
            {
                ShowLog(StringTable.StringTable.GetString2(2550794));
                // Four table strings are removed from the file text, and only the remaining text
                // is passed to the control as the certificate.
                string cert = File.ReadAllText(e).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
                cert = cert.Replace(StringTable.StringTable.GetString2(80340), "");
                cert = cert.Replace(StringTable.StringTable.GetString2(80346), "");
                try
                {
                    result = cryptoKitCtrl.EncryptMsgCMSEnvelopeEx(d, cert);
                }
                catch (Exception ex)
                {
                    ShowLog(StringTable.StringTable.GetString2(2550828) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2549976) + ex.StackTrace);
                    result = "";
                }
            }
            else
            {
                ShowLog(StringTable.StringTable.GetString2(2550864));
                try
                {
                    // Always selects again, ignoring the stored result, then reads the certificate
                    // with the same key GetCertEncrypt uses.
                    encryptCertResult = cryptoKitCtrl.SelectEncryptCertificate("", "", "");
                    string encryptCertInfo = cryptoKitCtrl.GetEncryptCertInfo(StringTable.StringTable.GetString2(94510));
                    result = cryptoKitCtrl.EncryptMsgCMSEnvelopeEx(d, encryptCertInfo);
                }
                catch (Exception ex2)
                {
                    ShowLog(StringTable.StringTable.GetString2(2550898) + ex2.Message + Environment.NewLine + StringTable.StringTable.GetString2(2549976) + ex2.StackTrace);
                    result = "";
                }
            }
            return result;
        }

        public override string GetDecryptSK(string d)
        {
            try
            {
                // Selects the encryption certificate again before every decryption, whatever
                // CertInit stored earlier.
                encryptCertResult = cryptoKitCtrl.SelectEncryptCertificate(@"", @"", @"");
                return cryptoKitCtrl.DecryptMsgCMSEnvelopeEx(d);
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(2550934) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2549976) + ex.StackTrace);
                return "";
            }
        }

        public override StringBuilder EpClientJS()
        {
            // Builds the script from table strings in a fixed order, one line each, so reordering
            // the calls changes the emitted script.
            StringBuilder script = new StringBuilder();
            script.AppendLine(StringTable.StringTable.GetString2(2544686));
            script.AppendLine(StringTable.StringTable.GetString2(1948540));
            script.AppendLine(StringTable.StringTable.GetString2(1948764));
            script.AppendLine(StringTable.StringTable.GetString2(1428632));
            script.AppendLine(StringTable.StringTable.GetString2(1428920));
            script.AppendLine(StringTable.StringTable.GetString2(2544806));
            script.AppendLine(StringTable.StringTable.GetString2(97148));
            script.AppendLine(StringTable.StringTable.GetString2(1430446));
            script.AppendLine(StringTable.StringTable.GetString2(1430852));
            script.AppendLine(StringTable.StringTable.GetString2(1431232));
            script.AppendLine(StringTable.StringTable.GetString2(664358));
            script.AppendLine(StringTable.StringTable.GetString2(1431546));
            script.AppendLine(StringTable.StringTable.GetString2(99328));
            script.AppendLine(StringTable.StringTable.GetString2(1432004));
            script.AppendLine(StringTable.StringTable.GetString2(2550966));
            script.AppendLine(StringTable.StringTable.GetString2(1432850));
            script.AppendLine(StringTable.StringTable.GetString2(2551564));
            script.AppendLine(StringTable.StringTable.GetString2(1433582));
            script.AppendLine(StringTable.StringTable.GetString2(1433970));
            script.AppendLine(StringTable.StringTable.GetString2(2552168));
            script.AppendLine(StringTable.StringTable.GetString2(102530));
            return script;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder html = new StringBuilder();
            // Three table strings emitted as lines in this order.
            html.AppendLine(StringTable.StringTable.GetString2(2552394));
            html.AppendLine(StringTable.StringTable.GetString2(104264));
            html.AppendLine(StringTable.StringTable.GetString2(2125904));
            return html;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        public override string ZhengShuType()
        {
            return StringTable.StringTable.GetString2(69820);
        }

        public override string DecryptDataOnServer(string d)
        {
            return "";
        }

        public override bool NeedRootCheck()
        {
            return false;
        }

        public override int CheckUserPin(string d)
        {
            // Accepts any PIN by returning 1 without calling the control.
            return 1;
        }

        public override string GetDeviceNum()
        {
            // Uses its own control and Form rather than the shared field, so it works without
            // CAInit and leaves the stored selections untouched.
            AxCryptoKitLYSCtrl axCryptoKitLYSCtrl = null;
            Form form = null;
            try
            {
                axCryptoKitLYSCtrl = new AxCryptoKitLYSCtrl();
                form = new Form();
                axCryptoKitLYSCtrl.BeginInit();
                form.Controls.Add(axCryptoKitLYSCtrl);
                axCryptoKitLYSCtrl.EndInit();
                string devKeyNumInfo = axCryptoKitLYSCtrl.GetDevKeyNumInfo();
                // A null or empty device value both come back as an empty string.
                if (!string.IsNullOrEmpty(devKeyNumInfo))
                {
                    return devKeyNumInfo;
                }
                return "";
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(2552616) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2549976) + ex.StackTrace);
                return "";
            }
            finally
            {
                // Closing the form in finally releases the temporary host whether the read
                // succeeded or threw.
                if (form != null)
                {
                    form.Close();
                    form = null;
                }
                axCryptoKitLYSCtrl = null;
            }
        }

        public override string CheckCert()
        {
            try
            {
                // Returns the table string without inspecting any certificate.
                return StringTable.StringTable.GetString2(11324);
            }
            catch (Exception)
            {
                return StringTable.StringTable.GetString2(69826);
            }
        }

        public override int GetCerType()
        {
            return 1;
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // Three fixed key/value pairs, all taken from the table.
            Dictionary<string, string> signInfo = new Dictionary<string, string>();
            signInfo.Add(StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920));
            signInfo.Add(StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(2547702));
            signInfo.Add(StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(2549746));
            return signInfo;
        }

        public CryptoKitLysCaProvider()
        {
            // Two fixed ProgID strings, returned by GetProgID.
            progIds = new string[]
            {
                "通用CA介质（数安时代）",
                "TYWL_COMMON_CA"
            };
        }
    }
}
