/*
 * Implements the CommonCA provider contract over a COM object that is created from a CLSID held in
 * the resource table. Every operation on that object is called by name through reflection.
 * OpenContainer lists the key's containers, takes the first one, and caches its name and its
 * signing and encryption certificate strings in fields. The getters, signing, verification and
 * key-wrapping methods all read those fields. Operations that use the private key first open the
 * container with PIN verification, taking the PIN from pinCode, from an encrypted registry copy
 * when a flag file exists, or from a dialog. Most failures are logged with ShowLog and turned into
 * empty strings or zero codes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Win32;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using NorvoBex;
using CaProviderBase = NorvoBex.CommonCA;
using System.Windows.Forms;
using System.Configuration;

namespace UsbKeyCertificates
{
    /// <summary>
    /// One instance holds one COM object and the certificate state read from it, so all getters
    /// reflect the most recent successful or partial OpenContainer call.
    /// </summary>
    internal class CertificateProvider3 : NorvoBex.CommonCA
    {
        /// <summary>
        /// Null until CAInit, CheckUserPin or GetDeviceNum creates it, and null again after
        /// CAClose; any reflective call through it while null throws NullReferenceException, which
        /// the callers' catch blocks log.
        /// </summary>
        private object cspObject;
        /// <summary>
        /// Result of the latest COM call; after each operation the same parameterless COM method is
        /// called and a nonzero result from it is treated as failure.
        /// </summary>
        private object lastResult;
        /// <summary>
        /// First entry of the container list; containerName below is its second separator-delimited
        /// field and is passed to every key-bound COM call.
        /// </summary>
        private string containerEntry;
        private string containerName;
        /// <summary>
        /// Certificate strings returned by COM for containerName; both stay null until
        /// OpenContainer reaches them and are overwritten on each later open.
        /// </summary>
        private string signCert;
        private string encryptCert;
        /// <summary>
        /// An empty string means no PIN is known; set by CheckUserPin or RequestPinCode and cleared
        /// after a rejected verification so the next attempt asks again.
        /// </summary>
        private string pinCode;
        /// <summary>
        /// Path built from the application startup directory; only its existence is checked, and it
        /// enables the saved-PIN lookup in RequestPinCode.
        /// </summary>
        private string pinFlagFile;
        private string[] progIds;
        /// <summary>
        /// Registry subkey path under HKEY_CURRENT_USER where encrypted PINs are stored, with one
        /// value per device number.
        /// </summary>
        private static string pinRegistryPath;

        public override int CAType()
        {
            return 80;
        }

        public override string[] GetProgID()
        {
            return progIds;
        }

        /// <summary>
        /// pwdType is ignored. Returns 1 after the COM instance is created and 0 if resolving the
        /// CLSID or creating the instance throws.
        /// </summary>
        public override int CAInit(int pwdType)
        {
            try
            {
                Type tHDLib = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.GetString(141140)));
                cspObject = (object)(Activator.CreateInstance(tHDLib));

                return 1;
            }
            catch (Exception es)
            {
                ShowLog(ResourceStrings.StringTable.GetString(2217072) + es.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(2217100) + es.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// All three arguments are ignored. Opens the first container without a PIN so that the
        /// certificate fields are filled; if CAInit has not run, cspObject is null and the
        /// resulting exception is logged and returns 0.
        /// </summary>
        public override int CertInit(int type, string certChain, string intype)
        {
            try
            {
                if (OpenContainer(false))
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception e)
            {
                ShowLog(ResourceStrings.StringTable.GetString(2217124) + e.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(2217100) + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Only the COM reference is dropped; cached certificates and pinCode survive, and calls
        /// other than CheckUserPin and GetDeviceNum fail until CAInit runs again.
        /// </summary>
        public override void CAClose()
        {
            cspObject = null;
        }

        /// <summary>
        /// Returns true only when every COM step reports status 0. With verifyPin set it also
        /// requires a usable PIN that the key accepts. It overwrites containerEntry, containerName,
        /// signCert and encryptCert as it goes, so a failure midway can leave a mix of new and old
        /// values.
        /// </summary>
        private bool OpenContainer(bool verifyPin)
        {
            // The first call returns its own status directly; a nonzero value aborts without
            // logging.
            lastResult = cspObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(141276), System.Reflection.BindingFlags.InvokeMethod, null, cspObject, new object[] { 11, ResourceStrings.StringTable.GetString(141300) });
            if (Convert.ToInt16(lastResult) != 0)
            {
                return false;
            }

            // The list is fetched before its status is checked, so a failed listing is caught by
            // the status test below, not by the empty-string test.
            string certList = cspObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(141320), System.Reflection.BindingFlags.InvokeMethod, null, cspObject, new object[] { }).ToString();
            lastResult = cspObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(141354), System.Reflection.BindingFlags.InvokeMethod, null, cspObject, new object[] { });
            if (Convert.ToInt16(lastResult) != 0)
            {
                ShowLog(ResourceStrings.StringTable.GetString(141390) + lastResult);
                return false;
            }

            if (certList == "")
            {
                ShowLog(ResourceStrings.StringTable.GetString(141438));
                return false;
            }

            // Only the first non-empty entry is used when the key holds several containers. An
            // entry without the field separator leaves d2 with one element, so d2[1] throws and
            // the exception goes to the caller's catch.
            string[] d1 = certList.Split(new string[] { ResourceStrings.StringTable.GetString(141540) }, StringSplitOptions.RemoveEmptyEntries);
            containerEntry = d1[0];

            string[] d2 = containerEntry.Split(new string[] { ResourceStrings.StringTable.GetString(141550) }, StringSplitOptions.RemoveEmptyEntries);
            containerName = d2[1];
            signCert = cspObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(141558), System.Reflection.BindingFlags.InvokeMethod, null, cspObject, new object[] { containerName }).ToString();
            lastResult = cspObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(141354), System.Reflection.BindingFlags.InvokeMethod, null, cspObject, new object[] { });
            if (Convert.ToInt16(lastResult) != 0)
            {
                ShowLog(ResourceStrings.StringTable.GetString(141598) + lastResult);
                return false;
            }

            encryptCert = cspObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(141662), System.Reflection.BindingFlags.InvokeMethod, null, cspObject, new object[] { containerName }).ToString();
            lastResult = cspObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(141354), System.Reflection.BindingFlags.InvokeMethod, null, cspObject, new object[] { });
            if (Convert.ToInt16(lastResult) != 0)
            {
                ShowLog(ResourceStrings.StringTable.GetString(141718) + lastResult);
                return false;
            }

            // The PIN path runs only for signing, decryption and CheckUserPin; CertInit and
            // GetDeviceNum open the container without it.
            if (verifyPin)
            {
                // The return value is not used; RequestPinCode sets the pinCode field itself.
                if (pinCode == "")
                {
                    RequestPinCode();
                }

                // An empty PIN, for example from a cancelled dialog, or a PIN equal to one
                // specific resource value is rejected before anything is sent to the key.
                if (pinCode == "" || pinCode == ResourceStrings.StringTable.GetString(141798))
                {
                    return false;
                }
                // The verify call's own return value is discarded; success is judged only by the
                // status call that follows.
                cspObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(141820), System.Reflection.BindingFlags.InvokeMethod, null, cspObject, new object[] { d2[1], this.pinCode });

                lastResult = cspObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(141354), System.Reflection.BindingFlags.InvokeMethod, null, cspObject, new object[] { });
                if (Convert.ToInt32(lastResult) != 0)
                {
                    // The PIN is cleared first so the next attempt falls back to the saved PIN or
                    // the dialog. The remaining retry count is read from COM for this container
                    // and shown in a message box.
                    pinCode = "";
                    int retryCount = Convert.ToInt16(cspObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(141842), System.Reflection.BindingFlags.InvokeMethod, null, cspObject, new object[] { containerName }));
                    System.Windows.Forms.MessageBox.Show(ResourceStrings.StringTable.GetString(141886) + retryCount);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns "" when the subkey or the value is missing, because GetValue returns null and
        /// ToString then throws inside the try. OpenSubKey runs outside the try and requests write
        /// access, so its exceptions reach the caller; LoadSavedPin catches them.
        /// </summary>
        private static string ReadRegistryValue(RegistryKey rk, string subKey, string name)
        {
            string result = "";
            RegistryKey openKey = rk.OpenSubKey(subKey, true);
            if (openKey != null)
            {
                try
                {
                    result = openKey.GetValue(name).ToString();
                }
                catch (System.Exception)
                {
                }
            }
            return result;
        }

        /// <summary>
        /// Does nothing when pinCode is already set. Otherwise it uses the saved PIN only when the
        /// flag file exists, a device number can be read, and a stored value decrypts to a
        /// non-empty string. In every other case it shows the dialog. Any exception returns "" and
        /// leaves pinCode unchanged.
        /// </summary>
        private string RequestPinCode()
        {
            try
            {
                if (pinCode == "")
                {
                    if (System.IO.File.Exists(pinFlagFile))
                    {
                        // GetDeviceNum opens the container without PIN verification, so this
                        // cannot recurse back into RequestPinCode, but it refreshes the cached
                        // certificate fields.
                        string strDeviceNumResult = GetDeviceNum();

                        if (!string.IsNullOrEmpty(strDeviceNumResult))
                        {
                            string savedPin = string.Empty;
                            savedPin = LoadSavedPin(strDeviceNumResult);
                            if (savedPin != "")
                            {
                                pinCode = savedPin;
                                return pinCode;
                            }
                        }
                    }

                    PinDialogs.PinEntryDialog f = new PinDialogs.PinEntryDialog();
                    f.ShowDialog();
                    pinCode = f.GetPincodeResult();
                }
                return pinCode;
            }
            catch (System.Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// The device number serves both as the registry value name and as the source of the
        /// 8-character 3DES key, padded on the right with '0' and cut to 8. For example, "12345"
        /// becomes "12345000" and "ABCDEFGHIJ" becomes "ABCDEFGH". A missing value or a decryption
        /// error returns "".
        /// </summary>
        private static string LoadSavedPin(string key)
        {
            try
            {
                string encryptedPin = ReadRegistryValue((RegistryKey)Registry.CurrentUser, pinRegistryPath, key);
                if (encryptedPin != "")
                {
                    return ComFunction.Decrypt3DES(encryptedPin, key.PadRight(8, '0').Substring(0, 8));
                }

                return "";
            }catch(System.Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Reads the issuer list from the application settings and falls back to a resource default
        /// when the setting is absent or empty. GetIssuerIndex parses it as '@'-separated groups of
        /// ';'-separated name fragments.
        /// </summary>
        public override string GetIssuer()
        {
            string file = System.Configuration.ConfigurationManager.AppSettings[ResourceStrings.StringTable.GetString(2217152)];
            if (string.IsNullOrEmpty(file))
            {
                file = ResourceStrings.StringTable.GetString(2217170);
            }
            return file;
        }

        /// <summary>
        /// Index 0 uses one COM method with a resource argument and removes a resource substring
        /// from the result. Every other index, including the 5 returned on no match or error, reads
        /// field 2 of the signing certificate. GetDeviceNum repeats this same selection, and the
        /// saved-PIN lookup depends on that copy.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                string result = "";
                int isuserindex = GetIssuerIndex();
                if (isuserindex == 0)
                {
                    result = cspObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(980318), System.Reflection.BindingFlags.InvokeMethod, null, cspObject, new object[] { signCert, ResourceStrings.StringTable.GetString(804726) }).ToString().Replace(ResourceStrings.StringTable.GetString(1729698), "");
                }
                else
                {//获取用户序列号
                    result = cspObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(141940), System.Reflection.BindingFlags.InvokeMethod, null, cspObject, new object[] { signCert, 2 }).ToString();
                }
                return result;
            }
            catch (Exception ex)
            {
                ShowLog(ResourceStrings.StringTable.GetString(2220340) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(2217100) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Reads field 17 of the cached signing certificate and returns the index of the first '@'
        /// group with any fragment contained in it. It returns 5 when nothing matches or a call
        /// throws. For example, with issuer "A;B@C", a name containing "B" gives 0 and one
        /// containing only "C" gives 1. An empty fragment, as in "A;", matches every name because
        /// Contains("") is true.
        /// </summary>
        private int GetIssuerIndex()
        {
            try
            {
                string cname = cspObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(141940), System.Reflection.BindingFlags.InvokeMethod, null, cspObject, new object[] { signCert, 17 }).ToString();
                string issuer = GetIssuer();
                string[] issuerArray = issuer.Split('@');
                for (int i = 0; i < issuerArray.Length; i++)
                {
                    string[] issuerArray2 = issuerArray[i].Split(';');
                    for (int j = 0; j < issuerArray2.Length; j++)
                    {
                        if (cname.Contains(issuerArray2[j]))
                        {
                            return i;
                        }
                    }
                }

                return 5;
            }
            catch (Exception ex)
            {
                ShowLog(ResourceStrings.StringTable.GetString(2220372) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(2217100) + ex.StackTrace);
                return 5;
            }
        }

        /// <summary>
        /// Field 50 of the cached signing certificate, or "" if the COM call throws, including when
        /// the container was never opened.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                return cspObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(141940), System.Reflection.BindingFlags.InvokeMethod, null, cspObject, new object[] { signCert, 50 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(ResourceStrings.StringTable.GetString(2220412) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(2217100) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Parses the cached encryption certificate, not the signing one, from the UTF-8 bytes of
        /// its string form and returns its NotAfter in local time, formatted with the current
        /// culture. A null field or a parse error returns "".
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                byte[] certBytes = Encoding.UTF8.GetBytes(encryptCert);
                X509Certificate2 x509Certificate = new X509Certificate2(certBytes);
                return x509Certificate.NotAfter.ToString();
            }
            catch (Exception ex)
            {
                ShowLog(ResourceStrings.StringTable.GetString(2220446) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(2217100) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// The _signCert argument is ignored; the result is always field 34 of the cached signing
        /// certificate.
        /// </summary>
        public override string GetCertDN(string _signCert)
        {
            try
            {
                return cspObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(141940), System.Reflection.BindingFlags.InvokeMethod, null, cspObject, new object[] { signCert, 34 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(ResourceStrings.StringTable.GetString(2220482) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(2217100) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the cached signing certificate string, which is null if no OpenContainer call
        /// has reached that step.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                return signCert;
            }
            catch (Exception ex)
            {
                ShowLog(ResourceStrings.StringTable.GetString(2220518) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(2217100) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Every call verifies the PIN again through OpenContainer(true), and SignStyle is ignored.
        /// The result is "" when the container or the PIN is rejected. On an exception the log
        /// includes the source text.
        /// </summary>
        public override string SignData(string source, short SignStyle)  /// 源，签名类型
        {
            try
            {
                string result = "";
                if (OpenContainer(true))
                {
                    result = cspObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(142170), System.Reflection.BindingFlags.InvokeMethod, null, cspObject, new object[] { containerName, source }).ToString();
                }
                return result;
            }
            catch (Exception e)
            {
                ShowLog(ResourceStrings.StringTable.GetString(2220556) + e.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(2217100) + e.StackTrace + ResourceStrings.StringTable.GetString(32656) + source);
                return "";
            }
        }

        /// <summary>
        /// Falls back to the cached signing certificate when cert is null or empty. hashflag,
        /// intype, verifyServerImpl and signbytype are ignored. The COM result is read as a
        /// boolean, and an exception returns the same string as a failed match.
        /// </summary>
        public override string DataVerify(string source, string cert, string signvalue, short hashflag, string intype, short verifyServerImpl, short signbytype)//验证
        {
            try
            {
                lastResult = cspObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(142224), System.Reflection.BindingFlags.InvokeMethod, null, cspObject, new object[] { string.IsNullOrEmpty(cert) ? signCert : cert, source, signvalue });
                if (Convert.ToBoolean(lastResult))
                {
                    return ResourceStrings.StringTable.GetString(4400);
                }
                return ResourceStrings.StringTable.GetString(4504);
            }
            catch (Exception ex)
            {
                ShowLog(ResourceStrings.StringTable.GetString(2220578) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(2217100) + ex.StackTrace + ResourceStrings.StringTable.GetString(32818) + source + ResourceStrings.StringTable.GetString(32832) + cert + ResourceStrings.StringTable.GetString(32854) + signvalue);
                return ResourceStrings.StringTable.GetString(4504);
            }
        }

        /// <summary>
        /// Always returns the string DataVerify uses for a failed check; no arguments are used.
        /// </summary>
        public override string DataVerifyOnServer(string cert, string source, string sign)
        {
            try
            {
                return ResourceStrings.StringTable.GetString(4504);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Info, ResourceStrings.StringTable.GetString(2220600) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(2217100) + ex.StackTrace);
                return ResourceStrings.StringTable.GetString(4400);
            }
        }

        /// <summary>
        /// Returns the cached encryption certificate string, null until OpenContainer has fetched
        /// it.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                return encryptCert;
            }
            catch (Exception ex)
            {
                ShowLog(ResourceStrings.StringTable.GetString(2220628) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(2217100) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Needs no PIN and does not reopen the container. If certPath exists, the certificate text
        /// comes from that file with four resource-defined substrings removed. Otherwise the cached
        /// encryption certificate is used. In both cases the first argument is passed as the COM
        /// method's second parameter, and any error returns "".
        /// </summary>
        public override string GetEncryptSK(string GetEncryptSK, string certPath)
        {
            string result;
            if (File.Exists(certPath))
            {
                ShowLog(ResourceStrings.StringTable.GetString(2220666));
                try
                {
                    string certFileContent = File.ReadAllText(certPath).Replace(ResourceStrings.StringTable.GetString(752), "").Replace(ResourceStrings.StringTable.GetString(810), "");
                    string strippedContent = certFileContent.Replace(ResourceStrings.StringTable.GetString(864), "");
                    certFileContent = strippedContent.Replace(ResourceStrings.StringTable.GetString(870), "");
                    result = cspObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(142400), System.Reflection.BindingFlags.InvokeMethod, null, cspObject, new object[] { certFileContent, GetEncryptSK }).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog(ResourceStrings.StringTable.GetString(2220694) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(2217100) + ex.StackTrace);
                    result = "";
                }
            }
            else
            {
                ShowLog(ResourceStrings.StringTable.GetString(2220724));

                try
                {
                    result = cspObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(142400), System.Reflection.BindingFlags.InvokeMethod, null, cspObject, new object[] { encryptCert, GetEncryptSK }).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog(ResourceStrings.StringTable.GetString(2220752) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(2217100) + ex.StackTrace);
                    result = "";
                }
            }

            return result;
        }

        /// <summary>
        /// Like SignData, this reopens the container and verifies the PIN on every call, and
        /// returns "" when either step fails.
        /// </summary>
        public override string GetDecryptSK(string source)
        {
            try
            {
                string result = "";
                if (OpenContainer(true))
                {
                    result = cspObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(142534), System.Reflection.BindingFlags.InvokeMethod, null, cspObject, new object[] { containerName, source }).ToString();
                }

                return result;
            }
            catch (Exception ex)
            {
                ShowLog(ResourceStrings.StringTable.GetString(2220782) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(2217100) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds client script text from fixed resource lines, with two dynamic parts: the
        /// application path and the issuer setting. Because GetIssuer reads the same setting, the
        /// fallback only takes effect as GetIssuer's resource default.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder script = new StringBuilder();
            string appPath = "";
            string file = System.Configuration.ConfigurationManager.AppSettings[ResourceStrings.StringTable.GetString(2217152)];
            if (string.IsNullOrEmpty(file))
            {
                file = GetIssuer();
            }
            // Outside an ASP.NET request appPath stays "". Inside one it is the application path,
            // a resource separator, and the current millisecond (0–999). For example, "/app" at
            // millisecond 417 yields "/app" followed by the separator and "417".
            if (System.Web.HttpContext.Current != null)
            {
                appPath = System.Web.HttpContext.Current.Request.ApplicationPath + ResourceStrings.StringTable.GetString(33814) + DateTime.Now.Millisecond;
            }
            script.AppendLine(ResourceStrings.StringTable.GetString(2220808));
            script.AppendLine(ResourceStrings.StringTable.GetString(142806) + appPath + ResourceStrings.StringTable.GetString(143512));
            script.AppendLine(ResourceStrings.StringTable.GetString(144036));
            script.AppendLine(ResourceStrings.StringTable.GetString(2221078));
            script.AppendLine(ResourceStrings.StringTable.GetString(2221690));
            script.AppendLine(ResourceStrings.StringTable.GetString(145398));
            script.AppendLine(ResourceStrings.StringTable.GetString(145776));
            script.AppendLine(ResourceStrings.StringTable.GetString(2222388));
            script.AppendLine(ResourceStrings.StringTable.GetString(2222678));
            script.AppendLine(ResourceStrings.StringTable.GetString(2223378));
            script.AppendLine(ResourceStrings.StringTable.GetString(2223690));
            script.AppendLine(ResourceStrings.StringTable.GetString(147904));
            script.AppendLine(ResourceStrings.StringTable.GetString(2224172));
            script.AppendLine(ResourceStrings.StringTable.GetString(2224660));
            script.AppendLine(ResourceStrings.StringTable.GetString(149370));
            script.AppendLine(ResourceStrings.StringTable.GetString(156662));
            script.AppendLine(ResourceStrings.StringTable.GetString(150284));
            script.AppendLine(ResourceStrings.StringTable.GetString(2225012));
            script.AppendLine(ResourceStrings.StringTable.GetString(2225402));
            script.AppendLine(ResourceStrings.StringTable.GetString(151784));
            script.AppendLine(ResourceStrings.StringTable.GetString(152236));
            script.AppendLine(ResourceStrings.StringTable.GetString(152524));
            script.AppendLine(ResourceStrings.StringTable.GetString(46320));
            script.AppendLine(ResourceStrings.StringTable.GetString(2226064));
            script.AppendLine(ResourceStrings.StringTable.GetString(2226384));
            script.AppendLine(ResourceStrings.StringTable.GetString(2227240) + file + ResourceStrings.StringTable.GetString(2227424));
            return script;
        }
        /// <summary>
        /// Two fixed resource lines with no dynamic content.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder script = new StringBuilder();
            script.AppendLine(ResourceStrings.StringTable.GetString(152932));
            script.AppendLine(ResourceStrings.StringTable.GetString(153142));
            return script;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return ResourceStrings.StringTable.GetString(13234);
        }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder script = new StringBuilder();
            return script;
        }

        /// <summary>
        /// Fixed type code returned for every instance.
        /// </summary>
        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Always returns the string DataVerify uses for a successful check.
        /// </summary>
        public override string CheckCert()
        {
            try
            {
                return ResourceStrings.StringTable.GetString(4400);
            }
            catch (Exception)
            {
                return ResourceStrings.StringTable.GetString(4504);
            }
        }

        /// <summary>
        /// Dictionary.Add throws on a repeated key, so the three resource keys used here must stay
        /// distinct.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> signInfo = new Dictionary<string, string>();
            //显示证书信息
            signInfo.Add(ResourceStrings.StringTable.GetString(29190), ResourceStrings.StringTable.GetString(29202));
            signInfo.Add(ResourceStrings.StringTable.GetString(29214), ResourceStrings.StringTable.GetString(2227938));
            signInfo.Add(ResourceStrings.StringTable.GetString(31974), ResourceStrings.StringTable.GetString(2229822));
            return signInfo;
        }

        public override bool IsNeedCheckGetCertSN()
        {
            return false;
        }

        /// <summary>
        /// The supplied PIN is stored before verification, so a non-empty pwData bypasses the
        /// saved-PIN lookup and the dialog, while an empty one triggers RequestPinCode. The COM
        /// object is created if needed. Returns 1 when accepted, 0 when the container or PIN is
        /// rejected (with pinCode then cleared), and 2 on an exception.
        /// </summary>
        public override int CheckUserPin(string pwData)
        {
            try
            {
                pinCode = pwData;
                if(cspObject == null)
                {
                    Type tHDLib = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.GetString(141140)));
                    cspObject = (object)(Activator.CreateInstance(tHDLib));
                }
                if (OpenContainer(true))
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
                ShowLog(ResourceStrings.StringTable.GetString(2232474) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(2217100) + ex.StackTrace);
                return 2;
            }
        }

        /// <summary>
        /// Creates the COM object if needed and opens the container without a PIN, which refreshes
        /// the cached certificates. It then picks the serial the same way as GetCertSN. Returns ""
        /// if the container cannot be opened or any call throws.
        /// </summary>
        public override string GetDeviceNum()
        {
            try
            {
                if (cspObject == null)
                {
                    Type tHDLib = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.GetString(141140)));
                    cspObject = (object)(Activator.CreateInstance(tHDLib));
                }

                string result = "";
                if (OpenContainer(false))
                {
                    int isuserindex = GetIssuerIndex();
                    if (isuserindex == 0)
                    {
                        result = cspObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(980318), System.Reflection.BindingFlags.InvokeMethod, null, cspObject, new object[] { signCert, ResourceStrings.StringTable.GetString(804726) }).ToString().Replace(ResourceStrings.StringTable.GetString(1729698), "");
                    }
                    else
                    {//获取用户序列号
                        result = cspObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(141940), System.Reflection.BindingFlags.InvokeMethod, null, cspObject, new object[] { signCert, 2 }).ToString();
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                ShowLog(ResourceStrings.StringTable.GetString(153472) + ex.ToString());
                return "";
            }
        }

        /// <summary>
        /// pinCode must start as "" rather than null because OpenContainer and RequestPinCode
        /// compare it with "". The flag-file path is the startup directory joined to a resource
        /// suffix with no separator added here.
        /// </summary>
        public CertificateProvider3()
        {
            pinCode = "";
            pinFlagFile = System.Windows.Forms.Application.StartupPath + ResourceStrings.StringTable.GetString(90422);
            progIds = new string[2] { ResourceStrings.StringTable.GetString(2232504), ResourceStrings.StringTable.GetString(2232552) };
        }

        /// <summary>
        /// Runs once before first use, so every instance shares the same registry location for
        /// saved PINs.
        /// </summary>
        static CertificateProvider3()
        {
            pinRegistryPath = ResourceStrings.StringTable.GetString(90574);
        }
    }
}
