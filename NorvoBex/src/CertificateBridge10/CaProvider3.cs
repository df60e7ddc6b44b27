/*
 * Wraps a COM certificate toolkit behind the CommonCA contract so the host can read certificate
 * details, sign, verify, seal and open data with a card certificate. A sign certificate and an
 * encrypt certificate are found by key-usage and issuer filters. When the filtered load does not
 * return 1, a selection dialog is shown instead. Both are cached in fields until CAClose clears
 * them. Calls that need the private key go through EnsureUserPin first: it takes a PIN saved in
 * the registry under the device number, or asks the user, checks it against the sign certificate
 * and caches it in userPin. CheckUserPin makes its own late-bound PIN check through a second COM
 * object and also sets userPin.
 */
using CaContracts;
using PinDialogs;
using System;
using System.Windows.Forms;
using NetONEX;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Text;
using AxHWNJPOSTILLib;
using System.Web;
using Microsoft.Win32;
using System.IO;
using NorvoBex;
using System.Collections.Generic;

namespace CertificateBridge10
{
    /// <summary>
    /// Stateful provider: the certificate and PIN fields persist between calls, so the order
    /// CAInit, CertInit, then the data operations, and finally CAClose matters.
    /// </summary>
    internal class CaProvider3 : NorvoBex.CommonCA
    {
        /// <summary>
        /// Set in the constructor to two empty entries and returned as-is by GetProgID.
        /// </summary>
        private string[] progIds;
        /// <summary>
        /// Cached signing certificate, null until LoadSignCertificate runs from CertInit or
        /// EnsureUserPin, and reset by CAClose. It backs the serial, subject, issuer, validity,
        /// content, signing and PIN checks.
        /// </summary>
        private CertificateX signCertificate;
        /// <summary>
        /// Cached encrypt certificate. Besides LoadEncryptCertificate, GetDecryptSK reloads it on
        /// every call, and so does the non-file branch of GetEncryptSK.
        /// </summary>
        private CertificateX encryptCertificate;
        /// <summary>
        /// Codec helper, recreated by each method that encodes or decodes; CAClose sets it to null.
        /// </summary>
        private Base64XClass base64;
        /// <summary>
        /// Created in CAInit from a CLSID taken from the string table; CAClose leaves it in place.
        /// </summary>
        private object caComObject;
        /// <summary>
        /// Cached PIN, where an empty string means none is known. It is set by EnsureUserPin and
        /// CheckUserPin, and cleared on every rejection and by CAClose.
        /// </summary>
        private string userPin;
        /// <summary>
        /// Rebuilt from the caller's base64 certificate on each DataVerify call.
        /// </summary>
        private CertificateX verifyCertificate;
        /// <summary>
        /// Subkey path under HKEY_CURRENT_USER where ReadSavedPin looks up saved PINs; assigned
        /// once by the static constructor.
        /// </summary>
        public static string RegistryKeyPath;

        public override int CAType()
        {
            return 237;
        }

        /// <summary>
        /// Checks a candidate PIN against signCertificate and shows a message box for each failure,
        /// so it is meant for interactive use. signCertificate must already be loaded, because its
        /// Algorithm is read before any check and outside the try. Accepted lengths are 4 to 16
        /// inclusive, so a 3- or 17-character PIN is rejected before the card is touched.
        /// </summary>
        public bool ValidatePin(string d)
        {
            int pinResult = 0;
            string algorithm = signCertificate.Algorithm;
            if (d == "")
            {
                MessageBox.Show(StringTable.StringTable.GetString2(2303222));
                return false;
            }
            if (d.Length < 4 || d.Length > 16)
            {
                MessageBox.Show(StringTable.StringTable.GetString2(2303278));
                return false;
            }
            try
            {
                // Late-bound call, by string-table method name, on the certificate. Its result is
                // treated as an integer, and any exception here is shown together with its text,
                // then false is returned.
                pinResult = Convert.ToInt32(signCertificate.GetType().InvokeMember(StringTable.StringTable.GetString2(9940), BindingFlags.InvokeMethod, null, signCertificate, new object[]
				{
					d
				}));
            }
            catch (Exception ex)
            {
                MessageBox.Show(StringTable.StringTable.GetString2(2303336) + ex.ToString());
                return false;
            }
            // The four branches split on algorithm only to choose the message. A result of -1 gets
            // one of two algorithm-specific messages. A positive result is spliced between two
            // string pieces, so 3 shows prefix + "3" + suffix; that text is the same for either
            // algorithm.
            if (algorithm == StringTable.StringTable.GetString2(94812) && pinResult == -1)
            {
                MessageBox.Show(StringTable.StringTable.GetString2(2303388));
                return false;
            }
            if (algorithm == StringTable.StringTable.GetString2(94812) && pinResult > 0)
            {
                MessageBox.Show(StringTable.StringTable.GetString2(2303494) + pinResult.ToString() + StringTable.StringTable.GetString2(2303558));
                return false;
            }
            if (algorithm != StringTable.StringTable.GetString2(94812) && pinResult == -1)
            {
                MessageBox.Show(StringTable.StringTable.GetString2(2303574));
                return false;
            }
            if (algorithm != StringTable.StringTable.GetString2(94812) && pinResult > 0)
            {
                MessageBox.Show(StringTable.StringTable.GetString2(2303494) + pinResult.ToString() + StringTable.StringTable.GetString2(2303558));
                return false;
            }
            // Reached for a result of 0 or any negative value other than -1.
            return true;
        }

        /// <summary>
        /// Makes sure userPin holds a PIN that passes ValidatePin, loading both certificates first
        /// if they are missing. A cached PIN is re-validated on every call, so each SignData or
        /// GetDecryptSK makes a PIN check on the card. A cached PIN that fails leads to one new
        /// prompt. Any exception, including one from the loaders, clears userPin and returns false.
        /// </summary>
        public bool EnsureUserPin()
        {
            try
            {
                if (signCertificate == null)
                {
                    LoadSignCertificate();
                }
                if (encryptCertificate == null)
                {
                    LoadEncryptCertificate();
                }
                string pin = "";
                // Only the presence of this file next to the executable matters. When it exists,
                // the registry PIN replaces any cached one, even when the registry returns an
                // empty string.
                if (File.Exists(Application.StartupPath + StringTable.StringTable.GetString2(210056)))
                {
                    // GetDeviceNum hosts an ActiveX control to get the value name. ReadSavedPin
                    // returns an empty string on any failure, which sends control to the prompt
                    // below.
                    pin = ReadSavedPin(GetDeviceNum());
                    userPin = pin;
                }
                // An empty PIN goes straight to the dialog without calling ValidatePin, which
                // would otherwise show an empty-PIN message first.
                if (userPin == "" || userPin == null)
                {
                    PinDialog pinDialog = new PinDialog();
                    pinDialog.ShowDialog();
                    pin = pinDialog.GetPin();
                    // The dialog's exit field matching this string-table value means it was
                    // dismissed. That case returns false quietly and leaves userPin empty.
                    if (pinDialog.exit == StringTable.StringTable.GetString2(93762))
                    {
                        userPin = "";
                        return false;
                    }
                    if (pin == "")
                    {
                        userPin = "";
                        MessageBox.Show(StringTable.StringTable.GetString2(1365702));
                        return false;
                    }
                    // On rejection the user sees ValidatePin's own message first, then the second
                    // message below.
                    if (ValidatePin(pin))
                    {
                        userPin = pin;
                        return true;
                    }
                    userPin = "";
                    MessageBox.Show(StringTable.StringTable.GetString2(1365728));
                    return false;
                }
                else if (!ValidatePin(userPin))
                {
                    PinDialog pinDialog2 = new PinDialog();
                    pinDialog2.ShowDialog();
                    pin = pinDialog2.GetPin();
                    if (pinDialog2.exit == StringTable.StringTable.GetString2(93762))
                    {
                        userPin = "";
                        return false;
                    }
                    if (pin == "")
                    {
                        userPin = "";
                        MessageBox.Show(StringTable.StringTable.GetString2(1365702));
                        return false;
                    }
                    if (ValidatePin(pin))
                    {
                        userPin = pin;
                        return true;
                    }
                    userPin = "";
                    MessageBox.Show(StringTable.StringTable.GetString2(1365728));
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception)
            {
                userPin = "";
                return false;
            }
        }

        public override string[] GetProgID()
        {
            return progIds;
        }

        /// <summary>
        /// Filters the store by key usage 32, crypto interface 3 and the issuer substring from the
        /// string table. A Load result of 1 takes entry 0 with no user interaction. Otherwise the
        /// user picks a certificate in the dialog, and only that chosen certificate gets Quiet set
        /// to 1.
        /// </summary>
        public void LoadSignCertificate()
        {
            CertificateCollectionXClass certificateCollectionXClass = new CertificateCollectionXClass();
            certificateCollectionXClass.CF_KeyUsage = 32;
            certificateCollectionXClass.CryptoInterface = 3;
            certificateCollectionXClass.CF_Issuer_Contains = StringTable.StringTable.GetString2(3075624);
            if (certificateCollectionXClass.Load() == 1)
            {
                signCertificate = certificateCollectionXClass.GetAt(0);
                return;
            }
            signCertificate = certificateCollectionXClass.SelectCertificateDialog();
            signCertificate.Quiet = 1;
        }

        /// <summary>
        /// Same as LoadSignCertificate but with key usage 16. The filter settings are repeated in
        /// GetEncryptSK and GetDecryptSK, so a change here has to be made there too.
        /// </summary>
        public void LoadEncryptCertificate()
        {
            CertificateCollectionXClass certificateCollectionXClass = new CertificateCollectionXClass();
            certificateCollectionXClass.CF_KeyUsage = 16;
            certificateCollectionXClass.CryptoInterface = 3;
            certificateCollectionXClass.CF_Issuer_Contains = StringTable.StringTable.GetString2(3075624);
            if (certificateCollectionXClass.Load() == 1)
            {
                encryptCertificate = certificateCollectionXClass.GetAt(0);
                return;
            }
            encryptCertificate = certificateCollectionXClass.SelectCertificateDialog();
            encryptCertificate.Quiet = 1;
        }

        /// <summary>
        /// Instantiates the COM class whose CLSID comes from the string table. Returns 1 on
        /// success, or 0 after logging the message and stack trace when the class cannot be
        /// resolved or created.
        /// </summary>
        public override int CAInit(int d)
        {
            try
            {
                Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(1044632)));
                caComObject = Activator.CreateInstance(typeFromCLSID);
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(3075636) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3075672) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Drops the cached certificates, codec and PIN, so the next CertInit or EnsureUserPin
        /// reloads certificates and asks for a PIN again.
        /// </summary>
        public override void CAClose()
        {
            signCertificate = null;
            encryptCertificate = null;
            base64 = null;
            userPin = "";
        }

        /// <summary>
        /// Loads whichever certificates are still null and returns 1, including when both were
        /// already cached. If a loader throws, it logs and returns 0. The three parameters do not
        /// affect the result.
        /// </summary>
        public override int CertInit(int d, string e, string i)
        {
            try
            {
                if (signCertificate == null)
                {
                    LoadSignCertificate();
                }
                if (encryptCertificate == null)
                {
                    LoadEncryptCertificate();
                }
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(3075704) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3075672) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// This getter and those below read signCertificate. When it is null the resulting
        /// exception is caught and logged and an empty string is returned, so CertInit should run
        /// first.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                return signCertificate.SerialNumber;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(3075740) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3075672) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// The parsing rule is chosen by exact equality of the issuer with a string-table value. If
        /// a marker is not found, IndexOf returns -1 and Substring throws; that is caught, so the
        /// result is an empty string.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                string unitName = "";
                if (signCertificate.Issuer == StringTable.StringTable.GetString2(3075780))
                {
                    // Takes the text from the last occurrence of the marker to the end and drops
                    // its first 3 characters. With a 60-character subject and the marker at index
                    // 40, unitPart has 20 characters and the result is its last 17.
                    string unitPart = signCertificate.Subject.Substring(signCertificate.Subject.LastIndexOf(StringTable.StringTable.GetString2(501734)));
                    unitName = unitPart.Substring(3, unitPart.Length - 3);
                }
                else
                {
                    // Takes the text from the first occurrence of the marker, then the characters
                    // from index 2 up to the first separator. If the separator is at index 10 of
                    // unitPart, the result is characters 2 to 9, which is 8 characters.
                    string unitPart = signCertificate.Subject.Substring(signCertificate.Subject.IndexOf(StringTable.StringTable.GetString2(293116)));
                    int endIndex = unitPart.IndexOf(StringTable.StringTable.GetString2(81702));
                    unitName = unitPart.Substring(2, endIndex - 2);
                }
                return unitName;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(3075890) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3075672) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the certificate's NotAfterSystemTime text unchanged, so its format is whatever
        /// the toolkit produces.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                return signCertificate.NotAfterSystemTime;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(3075932) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3075672) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the issuer of the sign certificate whatever d holds.
        /// </summary>
        public override string GetCertDN(string d)
        {
            try
            {
                return signCertificate.Issuer;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(3075976) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3075672) + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                return signCertificate.Content;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(3076020) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3075672) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Sets Quiet on the cached sign certificate, then gets a PIN through EnsureUserPin and
        /// passes it to the certificate before PKCS1String signs d. Returns an empty string if no
        /// PIN is obtained or on any exception; the log entry also records d. Parameter e does not
        /// affect the signature.
        /// </summary>
        public override string SignData(string d, short e)
        {
            try
            {
                signCertificate.Quiet = 1;
                if (!EnsureUserPin())
                {
                    return "";
                }
                signCertificate.UserPIN = userPin;
                return signCertificate.PKCS1String(d).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(3076066) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3075672) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + d);
                return "";
            }
        }

        public override string DataVerify(string d, string e, string i, short o, string p, short t, short @as)
        {
            try
            {
                CertificateCollectionXClass certificateCollectionXClass = new CertificateCollectionXClass();
                verifyCertificate = certificateCollectionXClass.CreateCertificateBase64(e);
                base64 = new Base64XClass();
                if (verifyCertificate.PKCS1Verify(i, base64.EncodeString(d)) == 0)
                {
                    return StringTable.StringTable.GetString2(11324);
                }
                return StringTable.StringTable.GetString2(69826);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(3076096) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3075672) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + d + StringTable.StringTable.GetString2(94774) + e + StringTable.StringTable.GetString2(94796) + i);
                return StringTable.StringTable.GetString2(69826);
            }
        }

        /// <summary>
        /// Returns, with no check at all, the same constant DataVerify gives for a nonzero verify
        /// result or an error.
        /// </summary>
        public override string DataVerifyOnServer(string d, string e, string i)
        {
            return StringTable.StringTable.GetString2(69826);
        }

        /// <summary>
        /// Returns the content of the cached encrypt certificate, or an empty string with a log
        /// entry if it is not loaded.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                return encryptCertificate.Content;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(3076126) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3075672) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Seals d to a certificate without needing a PIN. If e names an existing file, the
        /// certificate comes from that file and the cached encrypt certificate is left alone.
        /// Otherwise the encrypt certificate is reloaded with the same filter as
        /// LoadEncryptCertificate, which may show the dialog, and replaces the cache.
        /// </summary>
        public override string GetEncryptSK(string d, string e)
        {
            string result = "";
            if (File.Exists(e))
            {
                try
                {
                    ShowLog(StringTable.StringTable.GetString2(3076172));
                    // Four string-table substrings are removed, in sequence, from the file text
                    // before it is parsed as a base64 certificate.
                    string certText = File.ReadAllText(e).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
                    certText = certText.Replace(StringTable.StringTable.GetString2(80340), "");
                    certText = certText.Replace(StringTable.StringTable.GetString2(80346), "");
                    base64 = new Base64XClass();
                    CertificateCollectionXClass certificateCollectionXClass = new CertificateCollectionXClass();
                    CertificateX fileCertificate = certificateCollectionXClass.CreateCertificateBase64(certText);
                    // EnvSeal receives the base64 encoding of d, not d itself; GetDecryptSK
                    // decodes the opened result to match.
                    result = fileCertificate.EnvSeal(base64.EncodeString(d));
                    return result;
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(3076208) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3075672) + ex.StackTrace);
                    return "";
                }
            }
            // Reached when e is not an existing file, which includes a null or empty path, since
            // File.Exists returns false for those.
            try
            {
                ShowLog(StringTable.StringTable.GetString2(3076246));
                CertificateCollectionXClass certificateCollectionXClass2 = new CertificateCollectionXClass();
                base64 = new Base64XClass();
                certificateCollectionXClass2.CF_KeyUsage = 16;
                certificateCollectionXClass2.CryptoInterface = 3;
                certificateCollectionXClass2.CF_Issuer_Contains = StringTable.StringTable.GetString2(3075624);
                if (certificateCollectionXClass2.Load() == 1)
                {
                    encryptCertificate = certificateCollectionXClass2.GetAt(0);
                }
                else
                {
                    encryptCertificate = certificateCollectionXClass2.SelectCertificateDialog();
                    encryptCertificate.Quiet = 1;
                }
                result = encryptCertificate.EnvSeal(base64.EncodeString(d));
            }
            catch (Exception ex2)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(3076282) + ex2.Message + Environment.NewLine + StringTable.StringTable.GetString2(3075672) + ex2.StackTrace);
                return "";
            }
            return result;
        }

        /// <summary>
        /// Reloads the encrypt certificate on every call, possibly showing the dialog, and then
        /// gets a PIN through EnsureUserPin. That PIN is validated against the sign certificate but
        /// applied to the encrypt certificate. EnvOpen's output is base64-decoded to undo the
        /// encoding applied in GetEncryptSK. Returns an empty string if no PIN is obtained or on
        /// any exception.
        /// </summary>
        public override string GetDecryptSK(string d)
        {
            try
            {
                CertificateCollectionXClass certificateCollectionXClass = new CertificateCollectionXClass();
                base64 = new Base64XClass();
                certificateCollectionXClass.CF_KeyUsage = 16;
                certificateCollectionXClass.CryptoInterface = 3;
                certificateCollectionXClass.CF_Issuer_Contains = StringTable.StringTable.GetString2(3075624);
                if (certificateCollectionXClass.Load() == 1)
                {
                    encryptCertificate = certificateCollectionXClass.GetAt(0);
                }
                else
                {
                    encryptCertificate = certificateCollectionXClass.SelectCertificateDialog();
                    encryptCertificate.Quiet = 1;
                }
                if (!EnsureUserPin())
                {
                    return "";
                }
                encryptCertificate.UserPIN = userPin;
                return base64.DecodeString(encryptCertificate.EnvOpen(d));
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(3076320) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3075672) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds client script from string-table lines in a fixed order, and only the last line
        /// has a runtime value spliced in.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder script = new StringBuilder();
            string requestUrl = "";
            // Outside an ASP.NET request there is no HttpContext, so requestUrl stays empty.
            if (HttpContext.Current != null)
            {
                // DateTime.Now.Millisecond is 0 to 999, so the URL gets a changing numeric suffix.
                // For example, at 417 ms the result is the application path, then the string-table
                // fragment, then 417.
                requestUrl = HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(143306) + DateTime.Now.Millisecond;
            }
            script.AppendLine(StringTable.StringTable.GetString2(3076354));
            script.AppendLine(StringTable.StringTable.GetString2(958872));
            script.AppendLine(StringTable.StringTable.GetString2(3076544));
            script.AppendLine(StringTable.StringTable.GetString2(3077316));
            script.AppendLine(StringTable.StringTable.GetString2(960152));
            script.AppendLine(StringTable.StringTable.GetString2(1047078));
            script.AppendLine(StringTable.StringTable.GetString2(1047630));
            script.AppendLine(StringTable.StringTable.GetString2(3078090));
            script.AppendLine(StringTable.StringTable.GetString2(1048660));
            script.AppendLine(StringTable.StringTable.GetString2(1048994));
            script.AppendLine(StringTable.StringTable.GetString2(327186));
            script.AppendLine(StringTable.StringTable.GetString2(1049336));
            script.AppendLine(StringTable.StringTable.GetString2(1049804));
            script.AppendLine(StringTable.StringTable.GetString2(982308));
            script.AppendLine(StringTable.StringTable.GetString2(3079092));
            script.AppendLine(StringTable.StringTable.GetString2(1050772));
            script.AppendLine(StringTable.StringTable.GetString2(3080032));
            script.AppendLine(StringTable.StringTable.GetString2(3080832));
            script.AppendLine(StringTable.StringTable.GetString2(965444));
            script.AppendLine(StringTable.StringTable.GetString2(3082470));
            script.AppendLine(StringTable.StringTable.GetString2(1053224));
            script.AppendLine(StringTable.StringTable.GetString2(3082924));
            script.AppendLine(StringTable.StringTable.GetString2(1786222) + requestUrl + StringTable.StringTable.GetString2(2495508));
            return script;
        }

        /// <summary>
        /// Returns two fixed string-table lines of page markup.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder html = new StringBuilder();
            html.AppendLine(StringTable.StringTable.GetString2(973066));
            html.AppendLine(StringTable.StringTable.GetString2(332520));
            return html;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// Returns a fixed string-table constant.
        /// </summary>
        public override string ZhengShuType()
        {
            return StringTable.StringTable.GetString2(69820);
        }

        /// <summary>
        /// Looks up the saved PIN whose registry value name is the device number d, then decrypts
        /// it. The 3DES key is d right-padded with '0' and cut to 8 characters, so "1234" gives
        /// "12340000" and "ABCDEFGHIJ" gives "ABCDEFGH". Any exception, including one from a null
        /// d, returns an empty string.
        /// </summary>
        public static string ReadSavedPin(string d)
        {
            try
            {
                string encryptedPin = ReadRegistryValue(Registry.CurrentUser, RegistryKeyPath, d);
                if (encryptedPin != "")
                {
                    return ComFunction.Decrypt3DES(encryptedPin, d.PadRight(8, '0').Substring(0, 8));
                }
                return "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Opens subkey e of d with write access and reads value i. A missing subkey returns an
        /// empty string. A missing value makes GetValue return null, and the ToString call on it
        /// throws; that is caught, so the result is again an empty string.
        /// </summary>
        public static string ReadRegistryValue(RegistryKey d, string e, string i)
        {
            string result = "";
            RegistryKey registryKey = d.OpenSubKey(e, true);
            if (registryKey != null)
            {
                try
                {
                    result = registryKey.GetValue(i).ToString();
                }
                catch (Exception)
                {
                }
            }
            return result;
        }

        /// <summary>
        /// Non-interactive PIN check through a second COM class using only late binding, with no
        /// message boxes. Returns 1 when the PIN is accepted (and caches it), 0 when no certificate
        /// matches or the PIN is rejected, and 2 on other errors. Creating the COM object happens
        /// before the try, so a failure there propagates to the caller rather than returning 2.
        /// </summary>
        public override int CheckUserPin(string d)
        {
            object pinControl = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(691944))));
            object cert = null;
            object certCollection = null;
            int result;
            try
            {
                certCollection = pinControl.GetType().InvokeMember(StringTable.StringTable.GetString2(692112), BindingFlags.InvokeMethod, null, pinControl, new object[0]);
                // Sets three filter properties on the collection: 32, then 2, then the same issuer
                // string used by the typed loaders.
                certCollection.GetType().InvokeMember(StringTable.StringTable.GetString2(692188), BindingFlags.SetProperty, null, certCollection, new object[]
				{
					32
				});
                certCollection.GetType().InvokeMember(StringTable.StringTable.GetString2(1054968), BindingFlags.SetProperty, null, certCollection, new object[]
				{
					2
				});
                certCollection.GetType().InvokeMember(StringTable.StringTable.GetString2(692250), BindingFlags.SetProperty, null, certCollection, new object[]
				{
					StringTable.StringTable.GetString2(3075624)
				});
                // The count is converted through ToString before Convert.ToInt32. A count below 1
                // yields 0 without touching the PIN.
                int certCount = Convert.ToInt32(certCollection.GetType().InvokeMember(StringTable.StringTable.GetString2(692408), BindingFlags.InvokeMethod, null, certCollection, new object[0]).ToString());
                if (certCount < 1)
                {
                    result = 0;
                }
                else
                {
                    // With exactly one match, entry 0 is taken directly. With more than one, a
                    // late-bound selection call returns the certificate.
                    if (certCount == 1)
                    {
                        cert = certCollection.GetType().InvokeMember(StringTable.StringTable.GetString2(692482), BindingFlags.InvokeMethod, null, certCollection, new object[]
						{
							0
						});
                    }
                    else
                    {
                        cert = certCollection.GetType().InvokeMember(StringTable.StringTable.GetString2(1054978), BindingFlags.InvokeMethod, null, certCollection, new object[0]);
                    }
                    cert.GetType().InvokeMember(StringTable.StringTable.GetString2(692222), BindingFlags.SetProperty, null, cert, new object[]
					{
						1
					});
                    int pinResult;
                    try
                    {
                        // Uses the same PIN method name as ValidatePin. If this call throws, the
                        // method returns 0 at once; the finally block still runs.
                        pinResult = Convert.ToInt32(cert.GetType().InvokeMember(StringTable.StringTable.GetString2(9940), BindingFlags.InvokeMethod, null, cert, new object[]
						{
							d
						}).ToString());
                    }
                    catch (Exception)
                    {
                        userPin = "";
                        return 0;
                    }
                    // The algorithm is read through a late-bound property get and compared with
                    // the same constant as in ValidatePin. As there, -1 or a positive result is a
                    // rejection.
                    string algorithm = cert.GetType().InvokeMember(StringTable.StringTable.GetString2(1055028), BindingFlags.GetProperty, null, cert, new object[0]).ToString();
                    if (algorithm == StringTable.StringTable.GetString2(94812) && pinResult == -1)
                    {
                        userPin = "";
                        result = 0;
                    }
                    else if (algorithm == StringTable.StringTable.GetString2(94812) && pinResult > 0)
                    {
                        userPin = "";
                        result = 0;
                    }
                    else if (algorithm != StringTable.StringTable.GetString2(94812) && pinResult == -1)
                    {
                        userPin = "";
                        result = 0;
                    }
                    else if (algorithm != StringTable.StringTable.GetString2(94812) && pinResult > 0)
                    {
                        userPin = "";
                        result = 0;
                    }
                    else
                    {
                        userPin = d;
                        result = 1;
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(3083292) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3075672) + ex.StackTrace);
                result = 2;
            }
            finally
            {
                cert = null;
                certCollection = null;
                pinControl = null;
            }
            return result;
        }

        /// <summary>
        /// Hosts the ActiveX control on a new Form between BeginInit and EndInit so it is sited
        /// before GetValue is called. It reads a value by a string-table name and strips the first
        /// 2 characters when the regex matches, so a 10-character value becomes its last 8. A null
        /// value makes IsMatch throw; that is caught and logged, and an empty string is returned.
        /// </summary>
        public override string GetDeviceNum()
        {
            AxHWNJPostil axHWNJPostil = null;
            try
            {
                axHWNJPostil = new AxHWNJPostil();
                axHWNJPostil.BeginInit();
                Form form = new Form();
                form.Controls.Add(axHWNJPostil);
                axHWNJPostil.EndInit();
                string deviceNum = axHWNJPostil.GetValue(StringTable.StringTable.GetString2(332896));
                Regex regex = new Regex(StringTable.StringTable.GetString2(332940));
                if (regex.IsMatch(deviceNum))
                {
                    deviceNum = deviceNum.Substring(2, deviceNum.Length - 2);
                }
                axHWNJPostil.Dispose();
                if (deviceNum == null)
                {
                    deviceNum = "";
                }
                return deviceNum;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(3083330) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3075672) + ex.StackTrace);
                return "";
            }
            finally
            {
                axHWNJPostil = null;
            }
        }

        /// <summary>
        /// Returns the fixed certificate type 1.
        /// </summary>
        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Three fixed string-table pairs; Dictionary.Add throws on a repeated key, so the three
        /// key strings must stay distinct.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> signInfo = new Dictionary<string, string>();
            signInfo.Add(StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920));
            signInfo.Add(StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(1089112));
            signInfo.Add(StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(2304840));
            return signInfo;
        }

        /// <summary>
        /// userPin starts as an empty string, so the first EnsureUserPin call treats it as no PIN
        /// and prompts, unless a saved PIN is read first.
        /// </summary>
        public CaProvider3()
        {
            progIds = new string[] { "", "" };
            userPin = "";
        }

        /// <summary>
        /// Runs once before first use, so ReadSavedPin always has a path even when no instance
        /// exists.
        /// </summary>
        static CaProvider3()
        {
            RegistryKeyPath = StringTable.StringTable.GetString2(370302);
        }
    }
}
