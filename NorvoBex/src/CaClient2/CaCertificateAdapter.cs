/*
 * Adapts COM components to the NorvoBex.CommonCA provider base; the components are created from
 * CLSIDs and called through late-bound reflection. CAInit must run first. It creates the
 * certificate, verification and key components and a hosting form whose ActiveX control handles
 * key decryption. Most later methods read those fields, log any exception and return an empty
 * string or a fixed string-table value instead of throwing. Certificate queries often make a
 * selector call with an index before reading a member. Signing goes to the certificate component,
 * verification to the verification component, and session-key work to the key component plus the
 * hosted control.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using CryptoComponentHost = NorvoBex.CFCA.Form1;
using CaProviderBase = NorvoBex.CommonCA;
using System.Windows.Forms;
using System.Reflection;

using ResourceStrings;
namespace CaClient2
{
    using StringTable = ResourceStrings.StringTable;
    /// <summary>
    /// 作废，具体咨询CA组
    /// </summary>
    [Obsolete("作废，具体咨询CA组")]
    internal class CaCertificateAdapter : NorvoBex.CommonCA
    {
        /// <summary>
        /// Late-bound certificate component created in CAInit and used for certificate queries,
        /// export and signing. CAClose sets it to null, so later calls fail with a null reference
        /// that each method's catch turns into its fallback value.
        /// </summary>
        private object certComponent;
        /// <summary>
        /// Verification component used by DataVerify and DataVerifyOnServer. Only
        /// DataVerifyOnServer recreates it when it is null.
        /// </summary>
        private object verifyComponent;
        /// <summary>
        /// Key component, used only by GetEncryptSK.
        /// </summary>
        private object keyComponent;
        /// <summary>
        /// Alias of the control owned by cryptoHost. GetEncryptSK and GetDecryptSK call it
        /// directly, so both need CAInit to have succeeded.
        /// </summary>
        public AxDECRYPTAXLib.AxDeCryptAx DeCryptControl = null;
        /// <summary>
        /// Form that owns DeCryptControl. CAClose clears the control reference but leaves this
        /// field set.
        /// </summary>
        private CryptoComponentHost cryptoHost = null;
        private string[] progIds;

        public CaCertificateAdapter()
        {
            // GetProgID returns this same array instance, so a caller that changes an element
            // changes what later callers see.
            progIds = new string[] { StringTable.uxNGTSVKIAB(0xFB184), StringTable.uxNGTSVKIAB(0x11920) };
        }

        public override int CAType()
        {
            return 37;
        }

        public override string[] GetProgID()
        {
            return progIds;
        }


        /// <summary>
        /// Creates the three COM objects in a fixed order, then the hosting form; d is not used.
        /// Returns 1 when every step succeeds. On the first failure it logs and returns 0, and
        /// objects created before the failure stay in their fields.
        /// </summary>
        public override int CAInit(int d)
        {
            try
            {



                // GetTypeFromCLSID yields a type even for an unregistered CLSID, so a missing
                // component shows up as an exception from CreateInstance and is caught below.
                Type certType = Type.GetTypeFromCLSID(new Guid(StringTable.uxNGTSVKIAB(0xEE32)));
                certComponent = Activator.CreateInstance(certType);
                ShowLog(StringTable.uxNGTSVKIAB(0x21AFEE));



                Type verifyType = Type.GetTypeFromCLSID(new Guid(StringTable.uxNGTSVKIAB(0xEE7E)));
                verifyComponent = Activator.CreateInstance(verifyType);
                ShowLog(StringTable.uxNGTSVKIAB(0x21B00C));


                Type keyType = Type.GetTypeFromCLSID(new Guid(StringTable.uxNGTSVKIAB(0xEECA)));
                keyComponent = Activator.CreateInstance(keyType);
                ShowLog(StringTable.uxNGTSVKIAB(0x21B02E));


                // Constructing the form creates its axDeCryptAx1 control, which DeCryptControl
                // then aliases.
                cryptoHost = new CryptoComponentHost();
                DeCryptControl = cryptoHost.axDeCryptAx1;

                ShowLog(StringTable.uxNGTSVKIAB(0x21B05A));
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.uxNGTSVKIAB(0x21B07A) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(0xA8790) + ex.StackTrace);
                return 0;
            }
        }


        /// <summary>
        /// Only drops references, so any method that uses these fields needs CAInit to run again
        /// before it can succeed.
        /// </summary>
        public override void CAClose()
        {
            certComponent = null;
            verifyComponent = null;
            keyComponent = null;
            DeCryptControl = null;

        }


        /// <summary>
        /// Calls one parameterless member and returns 1 if its text is non-empty, otherwise 0; d, e
        /// and i are ignored. A null result makes ToString throw, and the catch also returns 0.
        /// </summary>
        public override int CertInit(int d, string e, string i)
        {
            try
            {

                object o = certComponent.GetType().InvokeMember(StringTable.uxNGTSVKIAB(0xEF4A), BindingFlags.InvokeMethod, null, certComponent, new object[] { });
                if (o.ToString() != "")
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
                ShowLog(StringTable.uxNGTSVKIAB(0x21B096) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(0xA8790) + ex.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN()
        {
            try
            {
                // The result of this selector call, with argument 1, is discarded. It is made only
                // for its effect on the component before the serial is read. GetCertConext uses
                // the same selector with 1, and GetCertEncrypt uses it with 2.
                certComponent.GetType().InvokeMember(StringTable.uxNGTSVKIAB(0xEF86), BindingFlags.InvokeMethod, null, certComponent, new object[] { 1 });
                return certComponent.GetType().InvokeMember(StringTable.uxNGTSVKIAB(0xEF9E), BindingFlags.InvokeMethod, null, certComponent, new object[] { }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.uxNGTSVKIAB(0x21B0B2) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(0xA8790) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the first subject member when it is non-empty. Otherwise it reads a second
        /// member and cuts out the text between two markers located with LastIndexOf. Example:
        /// start marker at 10 and end marker at 25 gives Substring(12, 13), which is characters 12
        /// through 24. If either marker is missing, or the end comes before the start, Substring
        /// throws and the catch returns "".
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {

                string certSubjectCN = certComponent.GetType().InvokeMember(StringTable.uxNGTSVKIAB(0xEFD4), BindingFlags.InvokeMethod, null, certComponent, new object[] { }).ToString();
                if (certSubjectCN == "")
                {
                    string certSubjectOU = certComponent.GetType().InvokeMember(StringTable.uxNGTSVKIAB(0xF060), BindingFlags.InvokeMethod, null, certComponent, new object[] { }).ToString();
                    // The test is > 0, so a marker found at index 0 counts as absent and the
                    // second marker pair is used.
                    if (certSubjectOU.LastIndexOf(StringTable.uxNGTSVKIAB(0x21B0D2)) > 0)
                    {
                        return certSubjectOU.ToString().Substring(certSubjectOU.ToString().LastIndexOf(StringTable.uxNGTSVKIAB(0x16926)) + 2, certSubjectOU.ToString().LastIndexOf(StringTable.uxNGTSVKIAB(0x21B100)) - certSubjectOU.ToString().LastIndexOf(StringTable.uxNGTSVKIAB(0x16926)) - 2);
                    }
                    else
                    {
                        return certSubjectOU.ToString().Substring(certSubjectOU.ToString().LastIndexOf(StringTable.uxNGTSVKIAB(0x4A4CA)) + 2, certSubjectOU.ToString().LastIndexOf(StringTable.uxNGTSVKIAB(0x21B10C)) - certSubjectOU.ToString().LastIndexOf(StringTable.uxNGTSVKIAB(0x4A4CA)) - 2);
                    }
                }
                else
                {
                    return certSubjectCN;
                }
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.uxNGTSVKIAB(0x21B11A) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(0xA8790) + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {

                // The component's validity text is returned unchanged, with no date parsing.
                string certValidity = certComponent.GetType().InvokeMember(StringTable.uxNGTSVKIAB(0xF018), BindingFlags.InvokeMethod, null, certComponent, new object[] { }).ToString();
                return certValidity;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.uxNGTSVKIAB(0x21B13C) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(0xA8790) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Ignores d and returns, whole, the same member that GetCertUnitName falls back to.
        /// </summary>
        public override string GetCertDN(string d)
        {
            try
            {

                string certSubjectC = certComponent.GetType().InvokeMember(StringTable.uxNGTSVKIAB(0xF060), BindingFlags.InvokeMethod, null, certComponent, new object[] { }).ToString();
                return certSubjectC;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.uxNGTSVKIAB(0x21B160) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(0xA8790) + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                certComponent.GetType().InvokeMember(StringTable.uxNGTSVKIAB(0xEF86), BindingFlags.InvokeMethod, null, certComponent, new object[] { 1 });
                // This export member is read after selecting with 1. GetCertEncrypt reads the same
                // member after selecting with 2, so the two methods differ only in the selector
                // argument.
                return certComponent.GetType().InvokeMember(StringTable.uxNGTSVKIAB(0xF09A), BindingFlags.InvokeMethod, null, certComponent, new object[] { }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.uxNGTSVKIAB(0x21B184) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(0xA8790) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Passes d and e straight to the component. On failure the log line also includes the
        /// input data d.
        /// </summary>
        public override string SignData(string d, short e)
        {



            try
            {

                string signResult = certComponent.GetType().InvokeMember(StringTable.uxNGTSVKIAB(0xF0DE), BindingFlags.InvokeMethod, null, certComponent, new object[] { d, e }).ToString();
                return signResult;



            }
            catch (Exception ex)
            {
                ShowLog(StringTable.uxNGTSVKIAB(0x21B1AA) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(0xA8790) + ex.StackTrace + StringTable.uxNGTSVKIAB(0x7F90) + d);
                return "";
            }
        }

        /// <summary>
        /// Forwards all seven arguments in order and returns the component's text. On an exception
        /// it returns a fixed string-table value instead.
        /// </summary>
        public override string DataVerify(string d, string e, string i, short o, string p, short t, short u)
        {
            try
            {

                string checkSignResult = verifyComponent.GetType().InvokeMember(StringTable.uxNGTSVKIAB(0xF108), BindingFlags.InvokeMethod, null, verifyComponent, new object[] { d, e, i, o, p, t, u }).ToString();
                return checkSignResult;


            }
            catch (Exception ex)
            {
                ShowLog(StringTable.uxNGTSVKIAB(0x21B1C0) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(0xA8790) + ex.StackTrace + StringTable.uxNGTSVKIAB(0x8032) + d + StringTable.uxNGTSVKIAB(0x8040) + e + StringTable.uxNGTSVKIAB(0x8056) + i);
                return StringTable.uxNGTSVKIAB(0x1198);
            }
        }

        public override string GetCertEncrypt()
        {
            try
            {
                certComponent.GetType().InvokeMember(StringTable.uxNGTSVKIAB(0xEF86), BindingFlags.InvokeMethod, null, certComponent, new object[] { 2 });
                return certComponent.GetType().InvokeMember(StringTable.uxNGTSVKIAB(0xF09A), BindingFlags.InvokeMethod, null, certComponent, new object[] { }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.uxNGTSVKIAB(0xA876A) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(0xA8790) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Branches on whether e names an existing file. If it does, it passes d and e to one key
        /// member and returns the result. If not, it calls another key member with d alone. It then
        /// has DeCryptControl extract a certificate from that result, saves the certificate to
        /// disk, and returns the key result rather than the certificate. Any failure in either
        /// branch returns "".
        /// </summary>
        public override string GetEncryptSK(string d, string e)
        {

            string result = "";
            if (File.Exists(e))
            {
                ShowLog(StringTable.uxNGTSVKIAB(0xF178));
                try
                {

                    result = keyComponent.GetType().InvokeMember(StringTable.uxNGTSVKIAB(0xF194), BindingFlags.InvokeMethod, null, keyComponent, new object[] { d, e }).ToString();

                    return result;
                }
                catch (Exception ex)
                {
                    ShowLog(StringTable.uxNGTSVKIAB(0x21B1D6) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(0xA8790) + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog(StringTable.uxNGTSVKIAB(0xF1D2));
                try
                {

                    result = keyComponent.GetType().InvokeMember(StringTable.uxNGTSVKIAB(0xF1EE), BindingFlags.InvokeMethod, null, keyComponent, new object[] { d }).ToString();
                    // An exception from SaveCertificateFile, such as the web-path fallback
                    // failing, also lands in this catch, so the key result is lost and "" is
                    // returned.
                    string cert = DeCryptControl.GetCertFromTwiceEncryptedSK(result);
                    SaveCertificateFile(cert);

                    return result;
                }
                catch (Exception ex)
                {
                    ShowLog(StringTable.uxNGTSVKIAB(0x21B1F4) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(0xA8790) + ex.StackTrace);
                    return "";
                }
            }
        }

        /// <summary>
        /// Delegates entirely to the hosted control, so it returns "" whenever CAInit has not run
        /// or CAClose has cleared the control.
        /// </summary>
        public override string GetDecryptSK(string d)
        {

            try
            {

                return DeCryptControl.GetDeCryptSK(d);
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.uxNGTSVKIAB(0x21B212) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(0xA8790) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds sixteen fixed string-table lines, each ending in a line break. The content is the
        /// same on every call.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder result = new StringBuilder();
            result.AppendLine(StringTable.uxNGTSVKIAB(0xF242));
            result.AppendLine(StringTable.uxNGTSVKIAB(0xF326));
            result.AppendLine(StringTable.uxNGTSVKIAB(0xF4E2));
            result.AppendLine(StringTable.uxNGTSVKIAB(0x21B22C));
            result.AppendLine(StringTable.uxNGTSVKIAB(0xF858));
            result.AppendLine(StringTable.uxNGTSVKIAB(0xFA14));
            result.AppendLine(StringTable.uxNGTSVKIAB(0xFB76));
            result.AppendLine(StringTable.uxNGTSVKIAB(0xFD3A));
            result.AppendLine(StringTable.uxNGTSVKIAB(0xFE8E));
            result.AppendLine(StringTable.uxNGTSVKIAB(0x10002));
            result.AppendLine(StringTable.uxNGTSVKIAB(0x10122));
            result.AppendLine(StringTable.uxNGTSVKIAB(0x102DC));
            result.AppendLine(StringTable.uxNGTSVKIAB(0x10472));
            result.AppendLine(StringTable.uxNGTSVKIAB(0x1058E));
            result.AppendLine(StringTable.uxNGTSVKIAB(0x106CE));
            result.AppendLine(StringTable.uxNGTSVKIAB(0x1CF6C0));

            return result;
        }

        /// <summary>
        /// Five fixed string-table lines, same pattern as EpClientJS.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder result = new StringBuilder();
            result.AppendLine(StringTable.uxNGTSVKIAB(0x10A1A));
            result.AppendLine(StringTable.uxNGTSVKIAB(0x70DC));
            result.AppendLine(StringTable.uxNGTSVKIAB(0x10AFE));
            result.AppendLine(StringTable.uxNGTSVKIAB(0x6FFE));
            result.AppendLine(StringTable.uxNGTSVKIAB(0x10BDC));

            return result;
        }
        public override string EpClientAxdName()
        {
            return "";

        }

        public override string ZhengShuType()
        {
            return StringTable.uxNGTSVKIAB(0x33B2);
        }


        /// <summary>
        /// Unlike DataVerify, it creates the verification component itself when the field is null,
        /// so it works without CAInit or after CAClose. It calls the same verify member with the
        /// trailing arguments fixed to 0, "", 0, 1. A component result equal to one string-table
        /// value maps to a second value; any other result, or an exception, maps to the first
        /// value. Errors go to WriteLog at ERROR level rather than ShowLog.
        /// </summary>
        public override string DataVerifyOnServer(string d, string e, string i)
        {
            try
            {
                if (verifyComponent == null)
                {
                    Type verifyType = Type.GetTypeFromCLSID(new Guid(StringTable.uxNGTSVKIAB(0xEE7E)));
                    verifyComponent = Activator.CreateInstance(verifyType);
                }

                string checkSignResult = verifyComponent.GetType().InvokeMember(StringTable.uxNGTSVKIAB(0xF108), BindingFlags.InvokeMethod, null, verifyComponent, new object[] { d, e, i, 0, "", 0, 1 }).ToString();
                if (checkSignResult != null && System.Convert.ToString(checkSignResult) == StringTable.uxNGTSVKIAB(0x1130))
                {
                    return StringTable.uxNGTSVKIAB(0x1198);
                }
                else
                {
                    return StringTable.uxNGTSVKIAB(0x1130);
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.ERROR, StringTable.uxNGTSVKIAB(0x21B3E4) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(0xA8790) + ex.StackTrace);
                return StringTable.uxNGTSVKIAB(0x1130);
            }
        }

        /// <summary>
        /// Writes szCert to a fixed file name inside a folder it creates when needed. It first
        /// tries a folder under Application.StartupPath and falls back to a path mapped through the
        /// current HTTP request.
        /// </summary>
        private void SaveCertificateFile(String szCert)
        {
            String szRegistaedPath = "";

            try
            {
                szRegistaedPath = Application.StartupPath + StringTable.uxNGTSVKIAB(0x2930);
                if (!Directory.Exists(szRegistaedPath)) Directory.CreateDirectory(szRegistaedPath);
            }
            catch (Exception)
            {
                // HttpContext.Current is null outside a web request. In that case this line throws
                // out of SaveCertificateFile to the caller.
                szRegistaedPath = System.Web.HttpContext.Current.Server.MapPath(StringTable.uxNGTSVKIAB(0x10CAE));
                if (!Directory.Exists(szRegistaedPath)) Directory.CreateDirectory(szRegistaedPath);
            }

            String szCertFile = szRegistaedPath + StringTable.uxNGTSVKIAB(0x10CB4);
            try
            {
                // Deleting first makes the Append open below produce a fresh file. If the delete
                // fails, it is only logged and the new text is appended after the old content.
                if (File.Exists(szCertFile))
                {
                    File.Delete(szCertFile);
                }
            }
            catch (Exception)
            {
                ShowLog(StringTable.uxNGTSVKIAB(0x450));
            }



            FileStream fs = File.Open(szCertFile, FileMode.Append, FileAccess.Write);
            // UTF8Encoding(true) affects only GetPreamble; GetBytes emits no byte-order mark, so
            // the file holds just the certificate text.
            Byte[] info = new UTF8Encoding(true).GetBytes(szCert);

            fs.Write(info, 0, info.Length);
            fs.Close();
        }

        /// <summary>
        /// Returns an empty builder on every call.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {



            return new StringBuilder();

        }

        /// <summary>
        /// Returns 1 for every input; d is not examined.
        /// </summary>
        public override int CheckUserPin(string d)
        {
            return 1;
        }

        /// <summary>
        /// Creates the ActiveX control on every call and adds it to a throwaway Form between
        /// BeginInit and EndInit, so the control is initialized before ReadSerial runs. A null or
        /// empty serial returns "". Unlike most methods here, exceptions are logged and then
        /// rethrown to the caller. The finally block disposes the control whether the read succeeds
        /// or fails.
        /// </summary>
        public override string GetDeviceNum()
        {
            AxOCXTOCHENLib.AxOcxToChen axOcxToChen = null;
            Form f = null;
            try
            {
                axOcxToChen = new AxOCXTOCHENLib.AxOcxToChen();
                axOcxToChen.BeginInit();
                f = new Form();
                f.Controls.Add(axOcxToChen);
                axOcxToChen.EndInit();

                string devid = axOcxToChen.ReadSerial(4);
                if (string.IsNullOrEmpty(devid))
                {
                    return "";
                }
                return devid ?? "";
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.ERROR, StringTable.uxNGTSVKIAB(0x21B400) + e.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(0xA8790) + e.StackTrace);
                throw e;
            }
            finally
            {
                if (axOcxToChen != null)
                {
                    axOcxToChen.Dispose();
                }
                f = null;
            }
        }

        /// <summary>
        /// Same steps as GetDeviceNum, but lic is not used, and exceptions are rethrown without
        /// being logged.
        /// </summary>
        public override string GetDeviceNumWithLic(string lic)
        {
            AxOCXTOCHENLib.AxOcxToChen axOcxToChen = null;
            Form f = null;
            try
            {
                axOcxToChen = new AxOCXTOCHENLib.AxOcxToChen();
                axOcxToChen.BeginInit();
                f = new Form();
                f.Controls.Add(axOcxToChen);
                axOcxToChen.EndInit();

                string devid = axOcxToChen.ReadSerial(4);
                if (string.IsNullOrEmpty(devid))
                {
                    return "";
                }
                return devid ?? "";
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if (axOcxToChen != null)
                {
                    axOcxToChen.Dispose();
                }
                f = null;
            }
        }

        public override int GetCerType()
        {
            return 1;
        }



    }
}
