/*
 * Wraps a COM certificate component behind the NorvoBex.CommonCA interface, so callers can log in,
 * read certificate fields, sign and verify data, and encrypt or decrypt session keys. The
 * component is created late-bound from a CLSID held in the string table, and every call to it goes
 * through reflection InvokeMember with method names and fixed arguments also looked up there.
 * CAInit must run before the certificate, signing and encryption methods, which use caObject
 * without a null check; only DataVerifyOnServer creates the object on its own. Two flags cache
 * successful signing and encryption logins until CAClose or CAInit clears them. PIN checks and
 * device-number reads instead host ActiveX controls in a throwaway Form, and most failures are
 * logged and turned into empty strings or 0 rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Configuration;
using AxOCXTOCHENLib;
using System.Runtime.InteropServices;
using System.Reflection;

namespace CertBridge2
{
    /// <summary>
    /// Adapter between the shared CommonCA contract and one COM signing component. Instance state
    /// is the COM reference plus two login flags, so methods depend on the order CAInit, then a
    /// login, then signing or encryption calls.
    /// </summary>
    internal class CertificateSigner : NorvoBex.CommonCA
    {
        /// <summary>
        /// Returned unchanged by GetProgID. The constructor fills it with two empty strings, and
        /// nothing else in this class writes it.
        /// </summary>
        private string[] progIds;
        /// <summary>
        /// Late-bound COM instance. It is null after construction and after CAClose, and is set by
        /// CAInit or lazily by DataVerifyOnServer.
        /// </summary>
        private object caObject;
        /// <summary>
        /// True once the signing login call has returned a value that converts to true. Cleared
        /// only by CAInit and CAClose.
        /// </summary>
        private bool signCertLoggedIn;
        /// <summary>
        /// Same as signCertLoggedIn, but for the encryption login used by GetCertEncrypt,
        /// GetEncryptSK and GetDecryptSK.
        /// </summary>
        private bool encryptCertLoggedIn;

        public override int CAType()
        {
            return 211;
        }

        public override string[] GetProgID()
        {
            return progIds;
        }

        /// <summary>
        /// The index argument is not used. A malformed CLSID string makes the Guid constructor
        /// throw, and an unregistered class makes CreateInstance throw; both are logged and give 0.
        /// On success the login flags are reset, so a fresh instance must log in again.
        /// </summary>
        public override int CAInit(int index)
        {
            try
            {
                Type comType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(345020)));
                caObject = Activator.CreateInstance(comType);
                signCertLoggedIn = false;
                encryptCertLoggedIn = false;
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(345096) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(345124) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Drops the reference without calling Marshal.ReleaseComObject, so the COM instance stays
        /// alive until the runtime wrapper is collected. Any later call other than
        /// DataVerifyOnServer will hit a null caObject until CAInit runs again.
        /// </summary>
        public override void CAClose()
        {
            caObject = null;
            signCertLoggedIn = false;
            encryptCertLoggedIn = false;
        }

        /// <summary>
        /// Only the signing login is performed; the result 1 or 0 mirrors LoginSignCert.
        /// LoginSignCert catches its own exceptions, so a login failure shows up here as 0 without
        /// a log entry.
        /// </summary>
        public override int CertInit(int iCertNo, string sPin, string sSignInfo)
        {
            try
            {
                if (LoginSignCert())
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(345148) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(345124) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Calls the login method with a single string-table argument between empty strings.
        /// Convert.ToBoolean turns the COM return into the flag; a return that cannot be converted
        /// throws, is swallowed, and leaves the flag false. Once true, the COM call is skipped on
        /// every later call.
        /// </summary>
        private bool LoginSignCert()
        {
            try
            {
                if (!signCertLoggedIn)
                {
                    signCertLoggedIn = Convert.ToBoolean(caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(210024), BindingFlags.InvokeMethod, null, caObject, new object[] { "", StringTable.StringTable.GetString2(345176), "", "" }));
                }
                return signCertLoggedIn;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Mirrors LoginSignCert but calls a different COM method name with the same argument list,
        /// and caches its result in encryptCertLoggedIn.
        /// </summary>
        private bool LoginEncryptCert()
        {
            try
            {
                if (!encryptCertLoggedIn)
                {
                    encryptCertLoggedIn = Convert.ToBoolean(caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(210832), BindingFlags.InvokeMethod, null, caObject, new object[] { "", StringTable.StringTable.GetString2(345176), "", "" }));
                }
                return encryptCertLoggedIn;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// All certificate getters call the same COM method and differ only in the selector string
        /// passed. A null return makes ToString throw, which is logged and yields "".
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                return caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, caObject, new object[] { StringTable.StringTable.GetString2(81956) }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(345258) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(345124) + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                // Keeps only the text after the first '@'. For example, "abc@Unit@x" gives "Unit".
                // Text with no '@' makes index 1 throw IndexOutOfRangeException, which is logged
                // and returns "".
                return caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, caObject, new object[] { StringTable.StringTable.GetString2(94336) }).ToString().Split(new char[] { '@' })[1];
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(345290) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(345124) + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                return caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, caObject, new object[] { StringTable.StringTable.GetString2(94392) }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(345324) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(345124) + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string sType)
        {
            try
            {
                return caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, caObject, new object[] { StringTable.StringTable.GetString2(94454) }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(345360) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(345124) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Reads the field chosen by the same selector that GetCertEncrypt passes to a different
        /// COM method.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                return caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, caObject, new object[] { StringTable.StringTable.GetString2(94510) }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(345396) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(345124) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// The login result is ignored, so the sign call runs even when login failed and relies on
        /// the component to fail. Only sPlainData and a fixed string-table argument reach the COM
        /// call. The failure log appends the full plain data.
        /// </summary>
        public override string SignData(string sPlainData, short iSignFlag)
        {
            try
            {
                if (!signCertLoggedIn)
                {
                    LoginSignCert();
                }
                return caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(345434), BindingFlags.InvokeMethod, null, caObject, new object[] { sPlainData, StringTable.StringTable.GetString2(94602) }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(345462) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(345124) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + sPlainData);
                return "";
            }
        }

        /// <summary>
        /// Only sSignature, sPlainData and sDigestType reach the COM call, with sDigestType in the
        /// first slot. A true result returns string-table entry 11324. A false result or any
        /// exception returns entry 69826.
        /// </summary>
        public override string DataVerify(string sSignature, string sPlainData, string sDigestType, short iIsNewType, string sPuKey, short iInFormat, short iOutFormat)
        {
            try
            {
                if (Convert.ToBoolean(caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(345484), BindingFlags.InvokeMethod, null, caObject, new object[] { sDigestType, StringTable.StringTable.GetString2(94812), sSignature, StringTable.StringTable.GetString2(94602), sPlainData })))
                {
                    return StringTable.StringTable.GetString2(11324);
                }
                return StringTable.StringTable.GetString2(69826);
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(345534) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(345124) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + sSignature + StringTable.StringTable.GetString2(94774) + sPlainData + StringTable.StringTable.GetString2(94796) + sDigestType);
                return StringTable.StringTable.GetString2(69826);
            }
        }

        /// <summary>
        /// Creates the COM object itself when caObject is null, so it works without CAInit, and it
        /// never logs in. It passes sSN, pB64Data and sMD5 in the slots DataVerify uses for digest
        /// type, signature and plain data. True returns entry 69826, while false or an exception
        /// returns 11324, and errors go through WriteLog at Error level.
        /// </summary>
        public override string DataVerifyOnServer(string pB64Data, string sMD5, string sSN)
        {
            try
            {
                if (caObject == null)
                {
                    Type comType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(345020)));
                    caObject = Activator.CreateInstance(comType);
                }
                if (Convert.ToBoolean(caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(345484), BindingFlags.InvokeMethod, null, caObject, new object[] { sSN, StringTable.StringTable.GetString2(94812), pB64Data, StringTable.StringTable.GetString2(94602), sMD5 })))
                {
                    return StringTable.StringTable.GetString2(69826);
                }
                return StringTable.StringTable.GetString2(11324);
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(345556) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(345124) + ex.StackTrace);
                return StringTable.StringTable.GetString2(11324);
            }
        }

        /// <summary>
        /// Logs in the encryption certificate first, ignoring the result, then reads a certificate
        /// field through its own COM method.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                if (!encryptCertLoggedIn)
                {
                    LoginEncryptCert();
                }
                return caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94850), BindingFlags.InvokeMethod, null, caObject, new object[] { StringTable.StringTable.GetString2(94510) }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(345584) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(345124) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// sOriginPuKey is either a path or the key text itself, decided by File.Exists, which
        /// returns false for null or invalid paths instead of throwing. A path is read and cleaned,
        /// and the key is loaded into the component before encrypting. Otherwise encryption uses
        /// whatever key the component already holds, and the sOriginPuKey text is not passed on.
        /// Either branch returns "" when a COM call fails.
        /// </summary>
        public override string GetEncryptSK(string sPlainData, string sOriginPuKey)
        {
            string result;
            if (File.Exists(sOriginPuKey))
            {
                ShowLog(StringTable.StringTable.GetString2(345622));

                // Reading the file sits outside the try block, so an IO error here propagates to
                // the caller instead of yielding "". Four string-table substrings are stripped in
                // sequence before the text is handed to the component.
                sOriginPuKey = (System.IO.File.ReadAllText(sOriginPuKey)).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
                sOriginPuKey = sOriginPuKey.Replace(StringTable.StringTable.GetString2(80340), "");
                sOriginPuKey = sOriginPuKey.Replace(StringTable.StringTable.GetString2(80346), "");
                try
                {
                    if (!encryptCertLoggedIn)
                    {
                        LoginEncryptCert();
                    }
                    // The key-loading call must come before the encrypt call, because the encrypt
                    // call receives only the plain data and a fixed argument.
                    caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(345650), BindingFlags.InvokeMethod, null, caObject, new object[] { sOriginPuKey });
                    result = caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(345682), BindingFlags.InvokeMethod, null, caObject, new object[] { sPlainData, StringTable.StringTable.GetString2(345728) }).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog(StringTable.StringTable.GetString2(345740) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(345124) + ex.StackTrace);
                    result = "";
                }
            }
            else
            {
                ShowLog(StringTable.StringTable.GetString2(345770));
                try
                {
                    if (!encryptCertLoggedIn)
                    {
                        LoginEncryptCert();
                    }
                    result = caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(345682), BindingFlags.InvokeMethod, null, caObject, new object[] { sPlainData, StringTable.StringTable.GetString2(345728) }).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog(StringTable.StringTable.GetString2(345798) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(345124) + ex.StackTrace);
                    result = "";
                }
            }
            return result;
        }

        /// <summary>
        /// Logs in the encryption certificate, then decrypts with an empty second argument. A
        /// failure or a null result gives "" after logging.
        /// </summary>
        public override string GetDecryptSK(string sCipherData)
        {
            try
            {
                if (!encryptCertLoggedIn)
                {
                    LoginEncryptCert();
                }
                return caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(345828), BindingFlags.InvokeMethod, null, caObject, new object[] { sCipherData, "" }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(345874) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(345124) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds client-side script text one line per AppendLine, in a fixed order of string-table
        /// fragments. The configured value is spliced into three of those lines.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            // Falls back to a built-in default when the appSettings key is missing (null) or set
            // to an empty string.
            string configValue = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(345900)];
            if (string.IsNullOrEmpty(configValue))
            {
                configValue = StringTable.StringTable.GetString2(345934);
            }
            sb.AppendLine(StringTable.StringTable.GetString2(346500));
            sb.AppendLine(StringTable.StringTable.GetString2(346576));
            sb.AppendLine(StringTable.StringTable.GetString2(346932));
            sb.AppendLine(StringTable.StringTable.GetString2(347304));
            sb.AppendLine(StringTable.StringTable.GetString2(347686));
            sb.AppendLine(StringTable.StringTable.GetString2(348090));
            sb.AppendLine(StringTable.StringTable.GetString2(348518));
            sb.AppendLine(StringTable.StringTable.GetString2(348910));
            sb.AppendLine(StringTable.StringTable.GetString2(349376) + configValue + StringTable.StringTable.GetString2(349510));
            sb.AppendLine(StringTable.StringTable.GetString2(349944));
            sb.AppendLine(StringTable.StringTable.GetString2(350430) + configValue + StringTable.StringTable.GetString2(350574));
            sb.AppendLine(StringTable.StringTable.GetString2(350982));
            sb.AppendLine(StringTable.StringTable.GetString2(351374) + configValue + StringTable.StringTable.GetString2(351530));
            sb.AppendLine(StringTable.StringTable.GetString2(351890));
            sb.AppendLine(StringTable.StringTable.GetString2(352368));
            sb.AppendLine(StringTable.StringTable.GetString2(352784));
            sb.AppendLine(StringTable.StringTable.GetString2(353150));
            sb.AppendLine(StringTable.StringTable.GetString2(102236));
            sb.AppendLine(StringTable.StringTable.GetString2(103716));
            return sb;
        }

        /// <summary>
        /// Returns a fresh two-line fragment on each call; nothing here depends on instance state.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(StringTable.StringTable.GetString2(353552));
            sb.AppendLine(StringTable.StringTable.GetString2(113762));
            return sb;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return StringTable.StringTable.GetString2(69820);
        }

        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        /// <summary>
        /// Hosts an ActiveX control inside a Form that is never shown. The control is added to the
        /// form between BeginInit and EndInit so that it has a container when initialisation
        /// completes. Returns 1 for an accepted PIN and 0 otherwise, and 2 on an exception, so
        /// callers can tell an error from a wrong PIN.
        /// </summary>
        public override int CheckUserPin(string sPin)
        {
            AxIWEBOALib.AxDocEdit axDocEdit = null;
            Form form = null;
            try
            {
                axDocEdit = new AxIWEBOALib.AxDocEdit();
                form = new Form();

                ((ISupportInitialize)axDocEdit).BeginInit();
                form.Controls.Add(axDocEdit);
                ((ISupportInitialize)axDocEdit).EndInit();
                // Any return value other than 1 from the control counts as a rejected PIN.
                if (axDocEdit.CheckUserPin(4, sPin, StringTable.StringTable.GetString2(104678)) == 1)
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
                ShowLog(StringTable.StringTable.GetString2(353774) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(345124) + ex.StackTrace);
                return 2;
            }
            finally
            {
                // The finally block runs on every exit path, including the early returns, so the
                // form is closed and the control disposed after each check.
                if (form != null)
                {
                    form.Close();
                }
                if (axDocEdit != null)
                {
                    axDocEdit.Dispose();
                }
            }
        }

        /// <summary>
        /// Sets up a hosted ActiveX control the same way CheckUserPin does, registers the licence,
        /// then reads the serial. Unlike the other methods here, it logs and rethrows exceptions. A
        /// null or empty serial comes back as "".
        /// </summary>
        public override string GetDeviceNumWithLic(string sLic)
        {
            AxOcxToChen axOcxToChen = null;
            try
            {
                axOcxToChen = new AxOcxToChen();
                ((ISupportInitialize)axOcxToChen).BeginInit();
                Form XsDeviceNumForm = new Form();
                XsDeviceNumForm.Controls.Add(axOcxToChen);
                ((ISupportInitialize)axOcxToChen).EndInit();
                axOcxToChen.XSAddAboutLicense(sLic);
                string sC_DeviceNum = axOcxToChen.ReadSerial(4);
                if (string.IsNullOrEmpty(sC_DeviceNum))
                {
                    return "";
                }
                return sC_DeviceNum;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(353804) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(345124) + ex.StackTrace);
                throw ex;
            }
            finally
            {
                if (axOcxToChen != null)
                {
                    axOcxToChen.Dispose();
                }
            }
        }

        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Builds a new dictionary on each call. The collection initializer uses Add, so
        /// construction would throw ArgumentException if two looked-up keys were equal.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>
            {
                { StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920) },
                { StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(189128) },
                { StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(190924) }
            };
        }

        /// <summary>
        /// Only prepares progIds; caObject stays null until CAInit or DataVerifyOnServer creates
        /// it.
        /// </summary>
        public CertificateSigner()
        {
            progIds = new string[]
            {
                "",
                ""
            };
        }
    }
}
