/*
 * Adapts a COM signing control to the NorvoBex.CommonCA contract. CAInit creates the control from
 * a CLSID held in the resource strings, and the other members drive it through late-bound
 * InvokeMember calls whose method names and fixed arguments come from the same resource lookup.
 * Login state and the cached certificate strings live in instance fields, so CAInit (or
 * CheckUserPin, which rebuilds the control) must run before any call that uses caControl, and
 * CAClose drops the control and resets part of that state. Most members catch exceptions, write
 * them to the log and return an empty string, 0 or a failure result; GetDeviceNum and
 * GetDeviceNumWithLic rethrow instead. Two ActiveX wrappers, each sited on a throwaway Form that
 * is never shown, handle PIN checking and reading the device serial.
 */
using System;
using System.Windows.Forms;
using System.Configuration;
using System.Text;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using static NorvoBex.CABase;
using System.Collections.Generic;

namespace ChenDiYaSigning
{
    /// <summary>
    /// State is per instance and is cleared only by CAInit, CAClose and, for the control and login
    /// flag, CheckUserPin, so calls on one instance build on each other.
    /// </summary>
    class ChenDiYaCa : NorvoBex.CommonCA
    {
        /// <summary>
        /// GetProgID hands out this same array reference, so a caller that edits the returned array
        /// changes what every later call returns.
        /// </summary>
        private string[] progIds = new string[] { "\0", "\0\0" };

        /// <summary>
        /// Holds the login call's result converted to bool. CertInit skips the login call while it
        /// is true, SignData and CheckUserPin overwrite it on every call, and CAInit and CAClose
        /// reset it to false.
        /// </summary>
        private bool isLogin = false;

        /// <summary>
        /// Holds the certificate text from the control's fetch call, or from the import call in
        /// GetEncryptSK's file path. CertInit fetches only while this is empty, so clearing it in
        /// CAInit or CAClose forces a new fetch.
        /// </summary>
        private string signCert = "";
		
		/// <summary>
		/// Filled by CertInit right after login and read again by DataVerify before every
		/// verification, where it becomes the second argument of the verify call.
		/// </summary>
		private string signCertContext = "";
		
		/// <summary>
		/// Filled by CertInit together with signCert and refreshed by GetDecryptSK, which passes it
		/// to the unwrap call.
		/// </summary>
		private string encryptCertContext = "";

        /// <summary>
        /// Late-bound COM instance. It is null before CAInit or CheckUserPin and after CAClose;
        /// every InvokeMember on it then throws NullReferenceException, which the catch blocks turn
        /// into logged empty or failure results.
        /// </summary>
        private object caControl = null;

        public override int CAType()
        {
            // Supplier code taken from the shared SignatureSupplier enum and returned as its int
            // value.
            return (int)SignatureConst.SignatureSupplier.ChenDiYa;
        }

        public override string[] GetProgID()
        {
            return progIds;
        }

        /// <summary>
        /// Parses a resource string as a Guid, resolves the COM type for it and creates the
        /// instance. It returns 1 on success and 0 when parsing, resolution or creation throws; an
        /// unregistered class shows up as an exception from Activator.CreateInstance. Only isLogin
        /// and signCert are reset here, while the two context fields keep their values.
        /// </summary>
        public override int CAInit(int lineType)
        {
            try
            {
                isLogin = false;
                signCert = "";
                Type type = Type.GetTypeFromCLSID(new System.Guid(Resources.ResourceStrings.PegEaArn7r(190672)));
                caControl = Activator.CreateInstance(type);
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, Resources.ResourceStrings.PegEaArn7r(852746) + ex.Message + Environment.NewLine + Resources.ResourceStrings.PegEaArn7r(852778) + ex.StackTrace);
                return 0;
            }
        }

        public override void CAClose()
        {
            caControl = null;
            isLogin = false;
            signCert = "";
        }

        /// <summary>
        /// Runs two independent guarded stages and returns 1 only when the login flag is true.
        /// First call: isLogin is false, so the control logs in and the sign context is read;
        /// signCert is empty, so the certificate and encryption context are fetched. Second call:
        /// both guards are skipped and the control is not touched. If login returns false, the
        /// certificate is still fetched, 0 is returned, and the next call retries the login.
        /// </summary>
        public override int CertInit(int lineType, string certPin, string passKey)
        {
            try
            {
                if (!isLogin)
                {
                    // The login call is passed three empty strings.
                    isLogin = Convert.ToBoolean(caControl.GetType().InvokeMember(Resources.ResourceStrings.PegEaArn7r(111148), System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[3] { "", "", "" }));
                    signCertContext = caControl.GetType().InvokeMember(Resources.ResourceStrings.PegEaArn7r(111290), System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[1] { Resources.ResourceStrings.PegEaArn7r(166704) }).ToString();
                }
                if (string.IsNullOrEmpty(signCert))
                {
                    signCert = caControl.GetType().InvokeMember(Resources.ResourceStrings.PegEaArn7r(111204), System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[3] { "", "", "" }).ToString();
					encryptCertContext = caControl.GetType().InvokeMember(Resources.ResourceStrings.PegEaArn7r(111782), System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[1] { Resources.ResourceStrings.PegEaArn7r(166704) }).ToString();
                }
                return isLogin ? 1 : 0;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, Resources.ResourceStrings.PegEaArn7r(852806) + ex.Message + Environment.NewLine + Resources.ResourceStrings.PegEaArn7r(852778) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Asks the control's certificate-info method for one resource-keyed field. A null reply
        /// makes ToString throw, so it ends up in the catch and yields "" as well.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                object obj = caControl.GetType().InvokeMember(Resources.ResourceStrings.PegEaArn7r(111290), System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[1] { Resources.ResourceStrings.PegEaArn7r(178) });
                if (!string.IsNullOrEmpty(obj.ToString()))
                    return obj.ToString();
                return "";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, Resources.ResourceStrings.PegEaArn7r(852838) + ex.Message + Environment.NewLine + Resources.ResourceStrings.PegEaArn7r(852778) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Reads one certificate-info field. When the text contains the resource marker, only the
        /// segment after the first '@' is kept.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                string certificateName = caControl.GetType().InvokeMember(Resources.ResourceStrings.PegEaArn7r(111290), System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[1] { Resources.ResourceStrings.PegEaArn7r(111362) }).ToString();
                if (!certificateName.Contains(Resources.ResourceStrings.PegEaArn7r(506)))
                {
                    return certificateName;
                }
                else
                {
                    // Split keeps just index 1: "a@b@c" yields "b". If the marker is present but
                    // no '@' is, index 1 is out of range, and the catch logs it and returns "".
                    certificateName = certificateName.Split(new char[] { '@' })[1];
                    return certificateName;
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, Resources.ResourceStrings.PegEaArn7r(852874) + ex.Message + Environment.NewLine + Resources.ResourceStrings.PegEaArn7r(852778) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the control's text as it comes, with no date parsing or formatting.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                object obj = caControl.GetType().InvokeMember(Resources.ResourceStrings.PegEaArn7r(111290), System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[1] { Resources.ResourceStrings.PegEaArn7r(179202) });
                return obj.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, Resources.ResourceStrings.PegEaArn7r(852912) + ex.Message + Environment.NewLine + Resources.ResourceStrings.PegEaArn7r(852778) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the control's text for a single fixed info key. CheckUserPin queries the same
        /// key to choose its PIN mode.
        /// </summary>
        public override string GetCertDN(string flag)
        {
            try
            {
                return caControl.GetType().InvokeMember(Resources.ResourceStrings.PegEaArn7r(111290), System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[1] { Resources.ResourceStrings.PegEaArn7r(111490) }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, Resources.ResourceStrings.PegEaArn7r(852952) + ex.Message + Environment.NewLine + Resources.ResourceStrings.PegEaArn7r(852778) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Reads the current certificate's info for a fixed key. GetCertEncrypt passes the same key
        /// to the encryption-certificate method.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                return caControl.GetType().InvokeMember(Resources.ResourceStrings.PegEaArn7r(111290), System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[1] { Resources.ResourceStrings.PegEaArn7r(111552) }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, Resources.ResourceStrings.PegEaArn7r(852992) + ex.Message + Environment.NewLine + Resources.ResourceStrings.PegEaArn7r(852778) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Repeats the login before every signature and stores the result in isLogin. The signing
        /// call is made whatever the login returned, so a failed login shows up only as an
        /// exception from the signing call, which becomes "".
        /// </summary>
        public override string SignData(string SourData, short Alg)
        {
            try
            {
                isLogin = Convert.ToBoolean(caControl.GetType().InvokeMember(Resources.ResourceStrings.PegEaArn7r(111148), System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[3] { "", "", "" }));
                return caControl.GetType().InvokeMember(Resources.ResourceStrings.PegEaArn7r(111622), System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[3] { SourData, Resources.ResourceStrings.PegEaArn7r(191070), true }).ToString();
            }
            catch (Exception ex)
            {
                // The logged message ends with the full source data after the stack trace.
                WriteLog(LogLevel.Error, Resources.ResourceStrings.PegEaArn7r(853034) + ex.Message + Environment.NewLine + Resources.ResourceStrings.PegEaArn7r(852778) + ex.StackTrace + Resources.ResourceStrings.PegEaArn7r(11418) + SourData);
                return "";
            }
        }

        /// <summary>
        /// Refreshes signCertContext, then calls the verify method with certBase64 and that
        /// context, and maps its bool reply to one of two resource result strings. An exception
        /// returns the same string as a false reply, so the return value alone cannot tell a
        /// rejected verification from a failed call.
        /// </summary>
        public override string DataVerify(string srcData, string signData, string certBase64, short certAlg, string certPri, short resultformat, short Alg)
        {
            try
            {
                this.signCertContext = caControl.GetType().InvokeMember(Resources.ResourceStrings.PegEaArn7r(111290), System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[1] { Resources.ResourceStrings.PegEaArn7r(166704) }).ToString();
                object retv = caControl.GetType().InvokeMember(Resources.ResourceStrings.PegEaArn7r(111678), System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[2] { certBase64, signCertContext });
                if (Convert.ToBoolean(retv))
                {
                    return Resources.ResourceStrings.PegEaArn7r(4400);
                }
                else
                {
                    return Resources.ResourceStrings.PegEaArn7r(4504);
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, Resources.ResourceStrings.PegEaArn7r(853060) + ex.Message + Environment.NewLine + Resources.ResourceStrings.PegEaArn7r(852778) + ex.StackTrace);
                return Resources.ResourceStrings.PegEaArn7r(4504);
            }
        }

        /// <summary>
        /// Returns, for every input and without touching the control, the same result string
        /// DataVerify gives for a failed verification.
        /// </summary>
        public override string DataVerifyOnServer(string srcData, string signData, string certBase64)
        {
            return Resources.ResourceStrings.PegEaArn7r(4504);
        }

        /// <summary>
        /// Queries the encryption-certificate method with the same key GetCertConext uses and
        /// returns its text.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                object obj = caControl.GetType().InvokeMember(Resources.ResourceStrings.PegEaArn7r(111782), System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[1] { Resources.ResourceStrings.PegEaArn7r(111552) });
                return obj.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, Resources.ResourceStrings.PegEaArn7r(853086) + ex.Message + Environment.NewLine + Resources.ResourceStrings.PegEaArn7r(852778) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// There are two paths. When certPath exists, the file's text is stripped of four
        /// resource-defined substrings, checked by loading it as an X509 certificate, and handed to
        /// the control's import call together with one of two resource strings picked by its
        /// subject; the import result replaces signCert. Otherwise the certificate is fetched from
        /// the control as CertInit does. Both paths end by wrapping b64ExpCert with a fixed
        /// resource argument.
        /// </summary>
        public override string GetEncryptSK(string b64ExpCert, string certPath)
        {
            string result;
            if (File.Exists(certPath))
            {
                ShowLog(Resources.ResourceStrings.PegEaArn7r(853128));
                // The file read and the Replace calls run outside any try, so an I/O error here
                // reaches the caller instead of being logged. The Replace calls run in the order
                // written, and the stripped text is what both the X509 load and the control
                // receive.
                result = File.ReadAllText(certPath).Replace(Resources.ResourceStrings.PegEaArn7r(752), "").Replace(Resources.ResourceStrings.PegEaArn7r(810), "");
                result = result.Replace(Resources.ResourceStrings.PegEaArn7r(864), "");
                result = result.Replace(Resources.ResourceStrings.PegEaArn7r(870), "");
                try
                {
                    X509Certificate2 x509Certificate = new X509Certificate2();
                    // Import throws CryptographicException when the stripped bytes do not form a
                    // certificate, and the catch below turns that into "" before the control is
                    // called.
                    x509Certificate.Import(System.Text.Encoding.UTF8.GetBytes(result));
                    string DN = x509Certificate.Subject;//获取证书中的subject字段
                    // The subject text only selects which resource string goes with the
                    // certificate into the import call; the subject itself is not sent.
                    if (!DN.Contains(Resources.ResourceStrings.PegEaArn7r(68924)))
                    {
                        DN = Resources.ResourceStrings.PegEaArn7r(125092);
                    }
                    else
                    {
                        DN = Resources.ResourceStrings.PegEaArn7r(111744);
                    }
                    // Overwriting signCert here leaves it non-empty, so a later CertInit will not
                    // fetch a certificate from the control.
                    signCert = caControl.GetType().InvokeMember(Resources.ResourceStrings.PegEaArn7r(191226), System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[2] { result, DN }).ToString();
                    object str = caControl.GetType().InvokeMember(Resources.ResourceStrings.PegEaArn7r(111990), System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[2] { b64ExpCert, Resources.ResourceStrings.PegEaArn7r(191292) });
                    return str.ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, Resources.ResourceStrings.PegEaArn7r(853160) + ex.Message + Environment.NewLine + Resources.ResourceStrings.PegEaArn7r(852778) + ex.StackTrace);
                    return "";
                }
            }
            ShowLog(Resources.ResourceStrings.PegEaArn7r(853194));
            try
            {
                // This path replaces signCert with a fresh fetch on every call, discarding any
                // value an earlier file import left.
                signCert = caControl.GetType().InvokeMember(Resources.ResourceStrings.PegEaArn7r(111204), System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[3] { "", "", "" }).ToString();
                object str = caControl.GetType().InvokeMember(Resources.ResourceStrings.PegEaArn7r(111990), System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[2] { b64ExpCert, Resources.ResourceStrings.PegEaArn7r(191292) });
                return str.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, Resources.ResourceStrings.PegEaArn7r(853226) + ex.Message + Environment.NewLine + Resources.ResourceStrings.PegEaArn7r(852778) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Always fetches the certificate and encryption context again before unwrapping, so the
        /// result does not depend on an earlier CertInit. It only needs caControl to exist.
        /// </summary>
        public override string GetDecryptSK(string unSymWrapSKBase64)
        {
            try
            {
                signCert = caControl.GetType().InvokeMember(Resources.ResourceStrings.PegEaArn7r(111204), System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[3] { "", "", "" }).ToString();
                encryptCertContext = caControl.GetType().InvokeMember(Resources.ResourceStrings.PegEaArn7r(111782), System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[1] { Resources.ResourceStrings.PegEaArn7r(166704) }).ToString();
                var result = caControl.GetType().InvokeMember(Resources.ResourceStrings.PegEaArn7r(112076), System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[2] { unSymWrapSKBase64,encryptCertContext });
                return result.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, Resources.ResourceStrings.PegEaArn7r(853260) + ex.Message + Environment.NewLine + Resources.ResourceStrings.PegEaArn7r(852778) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds page script text line by line from resource strings. Two of the lines splice in
        /// the codeBase and ctlVersion app settings joined directly with no separator; a missing
        /// setting is null, which string concatenation treats as empty.
        /// </summary>
        public override System.Text.StringBuilder EpClientJS()
        {
            StringBuilder stringBuilder = new StringBuilder();
            string codeBase = ConfigurationManager.AppSettings[Resources.ResourceStrings.PegEaArn7r(853290)];
            string ctlVersion = ConfigurationManager.AppSettings[Resources.ResourceStrings.PegEaArn7r(853322)];
            stringBuilder.AppendLine(Resources.ResourceStrings.PegEaArn7r(853354));
            stringBuilder.AppendLine(Resources.ResourceStrings.PegEaArn7r(853538));
            stringBuilder.AppendLine(Resources.ResourceStrings.PegEaArn7r(853788));
            stringBuilder.AppendLine(Resources.ResourceStrings.PegEaArn7r(854012));
            stringBuilder.AppendLine(Resources.ResourceStrings.PegEaArn7r(192602));
            stringBuilder.AppendLine(Resources.ResourceStrings.PegEaArn7r(854262));
            stringBuilder.AppendLine(Resources.ResourceStrings.PegEaArn7r(854830));
            stringBuilder.AppendLine(Resources.ResourceStrings.PegEaArn7r(855226));
            stringBuilder.AppendLine(Resources.ResourceStrings.PegEaArn7r(115868) + codeBase + ctlVersion + Resources.ResourceStrings.PegEaArn7r(194308));
            stringBuilder.AppendLine(Resources.ResourceStrings.PegEaArn7r(73210));
            stringBuilder.AppendLine(Resources.ResourceStrings.PegEaArn7r(116418) + codeBase + ctlVersion + Resources.ResourceStrings.PegEaArn7r(195286));
            stringBuilder.AppendLine(Resources.ResourceStrings.PegEaArn7r(195684));
            stringBuilder.AppendLine(Resources.ResourceStrings.PegEaArn7r(196356));
            stringBuilder.AppendLine(Resources.ResourceStrings.PegEaArn7r(855656));
            stringBuilder.AppendLine(Resources.ResourceStrings.PegEaArn7r(856258));
            stringBuilder.AppendLine(Resources.ResourceStrings.PegEaArn7r(856678));
            stringBuilder.AppendLine(Resources.ResourceStrings.PegEaArn7r(857248));
            stringBuilder.AppendLine(Resources.ResourceStrings.PegEaArn7r(857946));
            stringBuilder.AppendLine(Resources.ResourceStrings.PegEaArn7r(858134));
            return stringBuilder;
        }

        /// <summary>
        /// Two fixed resource lines. The StringBuilder is new on each call, so callers may append
        /// to it.
        /// </summary>
        public override System.Text.StringBuilder EpClientObj()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine(Resources.ResourceStrings.PegEaArn7r(197960));
            stringBuilder.AppendLine(Resources.ResourceStrings.PegEaArn7r(198182));
            return stringBuilder;
        }

        /// <summary>
        /// An empty name is returned instead of null.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// A new, empty StringBuilder is returned on each call.
        /// </summary>
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            StringBuilder stringBuilder = new StringBuilder();
            return stringBuilder;
        }

        public override string ZhengShuType()
        {
            // The certificate-type label is a single resource string.
            return Resources.ResourceStrings.PegEaArn7r(20854);
        }

        /// <summary>
        /// Recreates caControl, replacing any instance from CAInit, logs in, and reads the same
        /// info key GetCertDN uses. If that text contains the marker, the PIN is checked in mode 4
        /// with one resource string, otherwise in mode 16 with another. It returns 1 only when the
        /// wrapper returns exactly 1, 0 for any other value, and VerifyResult.OtherError as an int
        /// on an exception. The finally block closes the form and disposes the wrapper on every
        /// path, early returns included.
        /// </summary>
        public override int CheckUserPin(string pin)
        {
            AxIWEBOALib.AxDocEdit obj = null;
            Form form1 = null;
            try
            {
                obj = new AxIWEBOALib.AxDocEdit();
                form1 = new System.Windows.Forms.Form();
                ((System.ComponentModel.ISupportInitialize)(obj)).BeginInit();
                form1.Controls.Add(obj);
                ((System.ComponentModel.ISupportInitialize)(obj)).EndInit();
                Type type = Type.GetTypeFromCLSID(new Guid(Resources.ResourceStrings.PegEaArn7r(190672)));
                caControl = Activator.CreateInstance(type);
                isLogin = Convert.ToBoolean(caControl.GetType().InvokeMember(Resources.ResourceStrings.PegEaArn7r(111148), System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[3] { "", "", "" }));
                // signCert and the context fields are left as they were, even though the control
                // behind them has just been replaced.
                string pinTypes = caControl.GetType().InvokeMember(Resources.ResourceStrings.PegEaArn7r(111290), System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[1] { Resources.ResourceStrings.PegEaArn7r(111490) }).ToString(); ;
                if (pinTypes.Contains(Resources.ResourceStrings.PegEaArn7r(68924)))
                {
                    if (obj.CheckUserPin(4, pin, Resources.ResourceStrings.PegEaArn7r(111096)) == 1)
                    {
                        return 1;
                    }
                    else
                    {
                        return 0;
                    }
                }
                if (obj.CheckUserPin(16, pin, Resources.ResourceStrings.PegEaArn7r(816620)) == 1)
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
                WriteLog(LogLevel.Error, Resources.ResourceStrings.PegEaArn7r(120106) + ex.Message + Environment.NewLine + Resources.ResourceStrings.PegEaArn7r(120120) + ex.StackTrace);
                return (int)VerifyResult.OtherError;
            }
            finally
            {
                if (form1 != null)
                {
                    form1.Close();
                }
                if (obj != null)
                {
                    obj.Dispose();
                }
            }
        }

        /// <summary>
        /// Hosts the serial-reading wrapper on a form and reads the device serial, mapping a null
        /// reply to "". Unlike most members, an error is logged and then rethrown to the caller.
        /// </summary>
        public override string GetDeviceNum()
        {
            AxOCXTOCHENLib.AxOcxToChen obj = null;
            Form form1 = null;
            try
            {
                obj = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(obj)).BeginInit();
                form1 = new System.Windows.Forms.Form();
                form1.Controls.Add(obj);
                ((System.ComponentModel.ISupportInitialize)(obj)).EndInit();
                // ReadType.Device is cast to int to pick which serial the wrapper reads.
                string Serial = obj.ReadSerial((int)ReadType.Device);
                obj.Dispose();
                if (Serial == null)
                {
                    Serial = "";
                }
                return Serial;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, Resources.ResourceStrings.PegEaArn7r(120136) + ex.Message + Environment.NewLine + Resources.ResourceStrings.PegEaArn7r(120120) + ex.StackTrace);
                throw ex;
            }
            finally
            {
                if (form1 != null)
                {
                    form1.Close();
                }
                obj.Dispose();
            }
        }

        /// <summary>
        /// Same hosting and serial read as GetDeviceNum, but the license string is handed to the
        /// wrapper before ReadSerial. Exceptions are rethrown without logging.
        /// </summary>
        public override string GetDeviceNumWithLic(string lic)
        {
            AxOCXTOCHENLib.AxOcxToChen obj = null;
            Form form1 = null;
            try
            {
                obj = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(obj)).BeginInit();
                form1 = new System.Windows.Forms.Form();
                form1.Controls.Add(obj);
                ((System.ComponentModel.ISupportInitialize)(obj)).EndInit();
                obj.XSAddAboutLicense(lic);
                string Serial = obj.ReadSerial((int)ReadType.Device);
                obj.Dispose();
                if (Serial == null)
                {
                    // A null serial is mapped to "", so callers get a string on success.
                    Serial = "";                }
                return Serial;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                form1 = null;
            }
        }

        public override int GetCerType()
        {
            // Returns the SpecificCerType.QianFeiRu value as an int.
            return (int)SpecificCerType.QianFeiRu;
        }

        public override bool NeedRootCheck()
        {
            // Returning false tells callers that root-certificate checking is not required for
            // this supplier.
            return false;
        }

        /// <summary>
        /// Builds a new dictionary on every call with three entries whose keys and values all come
        /// from resource strings, so callers can change the result without affecting later calls.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> value = new Dictionary<string, string>();
            value.Add(Resources.ResourceStrings.PegEaArn7r(21008), Resources.ResourceStrings.PegEaArn7r(21020));
            value.Add(Resources.ResourceStrings.PegEaArn7r(21032), Resources.ResourceStrings.PegEaArn7r(858800));
            value.Add(Resources.ResourceStrings.PegEaArn7r(23024), Resources.ResourceStrings.PegEaArn7r(860796));
            return value;
        }
    }
}
