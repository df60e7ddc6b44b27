/*
 * Adapts a COM component, created at run time from a CLSID, to the NorvoBex.CommonCA contract, and
 * drives it only through late-bound reflection calls. CAInit creates the object. CertInit then
 * stores the text form of a call result in certContext, and the certificate-reading and signing
 * methods pass that value back, so they depend on CAInit and CertInit having run first. Most
 * methods log the message and stack trace on failure and return 0 or an empty string.
 * DataVerifyOnServer instead creates the object itself when it is missing. Two ActiveX controls
 * are hosted on throwaway Forms to check a PIN and read a device serial, and the EpClient methods
 * build text from the string table and an app setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Security.Cryptography;
using System.IO;
using System.Configuration;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Diagnostics;
using NorvoBex;


namespace CaCertificates6
{
    /// <summary>
    /// Each instance owns one COM object and the context string taken from it. Every method reads
    /// these two fields, so results on one instance depend on earlier CAInit, CertInit and CAClose
    /// calls.
    /// </summary>
    class CertificateProvider13 : NorvoBex.CommonCA
    {
        /// <summary>
        /// Null until CAInit or DataVerifyOnServer creates the object, and null again after
        /// CAClose. A call through it while it is null throws NullReferenceException, which the
        /// catch blocks log and turn into their fallback value.
        /// </summary>
        private System.Object signerComObject;
        /// <summary>
        /// Empty from the constructor and from CAClose. CertInit sets it to the string form of a
        /// COM call result, and the certificate-info methods and SignData pass it as an argument.
        /// </summary>
        private string certContext;
        /// <summary>
        /// Set once in the constructor to two empty strings. GetProgID returns this same array
        /// instance, so a caller that writes into it changes what later calls see.
        /// </summary>
        private string[] progIds;






        /// <summary>
        /// Returns a constant type code for this provider; nothing in the class derives or changes
        /// it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            return 182;
        }

        /// <summary>
        /// lPort is not used. Parsing the table string as a GUID, looking up the type and creating
        /// the instance can each throw; any of these is logged and gives 0, otherwise 1. A second
        /// call replaces the object held before.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAInit(int lPort)
        {
            try
            {
                // new Guid throws FormatException if the table string is not a valid GUID, and the
                // catch then returns 0.
                System.Type a = System.Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(104796)));
                signerComObject = Activator.CreateInstance(a);
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2265624) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2265656) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Returns the array built in the constructor, two empty strings unless a caller has
        /// changed it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return progIds;
        }

        /// <summary>
        /// Only drops the reference and clears the context. After this, every COM-backed method
        /// except DataVerifyOnServer falls into its catch path until CAInit runs again.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            signerComObject = null;
            certContext = "";
        }

        /// <summary>
        /// None of the three parameters reaches the COM calls. It first invokes one method with a
        /// fixed table string, the same value DataVerifyOnServer falls back to, and then reads the
        /// context from a second, argument-less method. If either call throws, or the second
        /// returns null so ToString fails, it returns 0 and certContext keeps its previous value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CertInit(int bManualSelectCert, string bstrIssureCN, string bstrSN)
        {
            try
            {
                // This call must come before the next one, so the object is set up with the fixed
                // string before the context is read.
                string s1 = signerComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(543636), System.Reflection.BindingFlags.InvokeMethod, null, signerComObject, new object[] { StringTable.StringTable.GetString2(2265684) }).ToString();
                certContext = signerComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114526), System.Reflection.BindingFlags.InvokeMethod, null, signerComObject, null).ToString();
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2266248) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2265656) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Reads certificate info through the same COM method as GetCertUnitName, GetCertValidDate
        /// and GetCertDN. Only the integer selector differs: 5 here, 2, 4 and 1 there. The text is
        /// returned as received.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                string s1 = signerComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(152712), System.Reflection.BindingFlags.InvokeMethod, null, signerComObject, new object[] { certContext, 5 }).ToString();
                return s1;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2266284) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2265656) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Fetches an '@'-separated string with selector 2. It then picks a field by whether the
        /// uppercased result of another argument-less COM call contains a fixed table string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                string s1 = signerComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(152712), System.Reflection.BindingFlags.InvokeMethod, null, signerComObject, new object[] { certContext, 2 }).ToString();
                // ToUpper runs before Contains, so letter case in the COM result does not matter.
                // Only the table string's own case must match its uppercased form.
                if (signerComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114308), System.Reflection.BindingFlags.InvokeMethod, null, signerComObject, null).ToString().ToUpper().Contains(StringTable.StringTable.GetString2(114344)))
                {
                    // Example: for "a@b@c" a match returns "c" and no match returns "b". For "a@b"
                    // a match throws IndexOutOfRangeException, and the catch returns "". A string
                    // with no '@' fails on both paths.
                    return s1.Split('@')[2];
                }
                return s1.Split('@')[1];
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2266328) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2265656) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Selector 4. The text is returned as the COM object gives it, without being parsed into a
        /// date.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                string s1 = signerComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(152712), System.Reflection.BindingFlags.InvokeMethod, null, signerComObject, new object[] { certContext, 4 }).ToString();
                return s1;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2266366) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2265656) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// strAttributeName is not passed on. The whole text for selector 1 is returned whatever
        /// attribute is asked for.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertDN(string strAttributeName)
        {
            try
            {
                string s1 = signerComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(152712), System.Reflection.BindingFlags.InvokeMethod, null, signerComObject, new object[] { certContext, 1 }).ToString();
                return s1;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2266406) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2265656) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the value stored by CertInit. This is "" before CertInit succeeds and after
        /// CAClose.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                return certContext;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2266446) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2265656) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// The COM call gets the source data, certContext and the fixed values 0 and 1; uiAlgID is
        /// not forwarded. On failure the log line also holds the source data, and the method
        /// returns "".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string SignData(string bstrSourceData, short uiAlgID)
        {
            try
            {
                string s1 = signerComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114598), System.Reflection.BindingFlags.InvokeMethod, null, signerComObject, new object[] { bstrSourceData, certContext, 0, 1 }).ToString();
                return s1;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2266488) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2265656) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + bstrSourceData);
                return "";
            }
        }

        /// <summary>
        /// Only bstrSourceData, bstrCertContext and a fixed 0 reach the COM call; the other
        /// parameters are not used. A true result returns one table string and false returns
        /// another.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerify(string bstrSourceData, string bstrSignValue, string bstrCertContext, short uiAlgID, string bstrInData, short appendCert, short appendOriginalText)
        {
            try
            {
                // Convert.ToBoolean takes a bool, a number (non-zero is true) or the text
                // "True"/"False". Any other text throws FormatException and the method returns "".
                if (Convert.ToBoolean(signerComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114654), System.Reflection.BindingFlags.InvokeMethod, null, signerComObject, new object[] { bstrSourceData, bstrCertContext, 0 })))
                {
                    return StringTable.StringTable.GetString2(11324);
                }
                return StringTable.StringTable.GetString2(69826);
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2266518) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2265656) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + bstrSourceData + StringTable.StringTable.GetString2(94774) + bstrSignValue + StringTable.StringTable.GetString2(94796) + bstrCertContext);
                return "";
            }
        }

        /// <summary>
        /// Unlike the other methods, this one creates the COM object when it is missing, so it
        /// works without CAInit. It repeats the first CertInit call with a configurable value and
        /// then verifies bstrSourceData against bstrInData. bstrSignValue is not passed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string bstrSourceData, string bstrSignValue, string bstrInData)
        {
            try
            {
                if (signerComObject == null)
                {
                    System.Type a = System.Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(104796)));
                    signerComObject = Activator.CreateInstance(a);
                }
                // If the app setting is absent or empty, the fixed table string used by CertInit
                // is used instead. EpClientJS resolves the same value the same way.
                string s1 = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(2266554)];
                if (string.IsNullOrEmpty(s1))
                {
                    s1 = StringTable.StringTable.GetString2(2265684);
                }
                signerComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(543636), System.Reflection.BindingFlags.InvokeMethod, null, signerComObject, new object[] { s1 });
                // If the result is null, the ToString call below throws, and the method returns ""
                // through the catch.
                object a1 = signerComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114654), System.Reflection.BindingFlags.InvokeMethod, null, signerComObject, new object[] { bstrSourceData, bstrInData, 0 });
                // Empty text counts as the same outcome as false. Only a value that converts to
                // true returns the other table string.
                if (!string.IsNullOrEmpty(a1.ToString()))
                {
                    if (Convert.ToBoolean(a1))
                    {
                        return StringTable.StringTable.GetString2(69826);
                    }
                    return StringTable.StringTable.GetString2(11324);
                }
                return StringTable.StringTable.GetString2(11324);
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2266586) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2265656) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// The same argument-less COM call that GetEncryptSK falls back to when no file is found at
        /// strPath.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                string s1 = signerComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114750), System.Reflection.BindingFlags.InvokeMethod, null, signerComObject, null).ToString();
                return s1;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2266622) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2265656) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Takes the second argument for the COM call from a file if one exists at strPath,
        /// otherwise from GetCertEncrypt's COM call. A null or empty path makes File.Exists return
        /// false, so it takes the fallback branch.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string bstrCert, string strPath)
        {
            try
            {
                string s4 = null;
                if (File.Exists(strPath))
                {
                    ShowLog(StringTable.StringTable.GetString2(2266664));
                    string s1 = File.ReadAllText(strPath);
                    // Five table substrings are removed in order before the text is passed on.
                    // Because the removals run one after another, removing an earlier string can
                    // join or split text that a later pattern would match.
                    s1 = s1.Replace(StringTable.StringTable.GetString2(82702), "");
                    s1 = s1.Replace(StringTable.StringTable.GetString2(82760), "");
                    s1 = s1.Replace(StringTable.StringTable.GetString2(77326), "");
                    s1 = s1.Replace(StringTable.StringTable.GetString2(80340), "");
                    s1 = s1.Replace(StringTable.StringTable.GetString2(80346), "");
                    s4 = signerComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114856), System.Reflection.BindingFlags.InvokeMethod, null, signerComObject, new object[] { bstrCert, s1, 0 }).ToString();
                }
                else
                {
                    ShowLog(StringTable.StringTable.GetString2(2266696));
                    // Same call as GetCertEncrypt. Its result goes straight into the next call in
                    // place of the file text.
                    string s2 = signerComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114750), System.Reflection.BindingFlags.InvokeMethod, null, signerComObject, null).ToString();
                    s4 = signerComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114856), System.Reflection.BindingFlags.InvokeMethod, null, signerComObject, new object[] { bstrCert, s2, 0 }).ToString();
                }
                return s4;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2266728) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2265656) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Passes bstrCert and a fixed 0 to a single COM method and returns the text result, or ""
        /// on failure.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string bstrCert)
        {
            try
            {
                string s1 = signerComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(115006), System.Reflection.BindingFlags.InvokeMethod, null, signerComObject, new object[] { bstrCert, 0 }).ToString();
                return s1;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2266754) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2265656) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds a new builder on each call from fixed table lines. The resolved setting value, or
        /// its default, is inserted six times across four lines. It does not touch the COM object,
        /// so it works before CAInit.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder a = new StringBuilder();
            string s1 = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(2266554)];
            if (string.IsNullOrEmpty(s1))
            {
                s1 = StringTable.StringTable.GetString2(2265684);
            }
            a.AppendLine(StringTable.StringTable.GetString2(2266780) + s1 + StringTable.StringTable.GetString2(2266928));
            a.AppendLine(StringTable.StringTable.GetString2(1663590));
            a.AppendLine(StringTable.StringTable.GetString2(546806));
            a.AppendLine(StringTable.StringTable.GetString2(1031732));
            a.AppendLine(StringTable.StringTable.GetString2(1032076));
            a.AppendLine(StringTable.StringTable.GetString2(1452288) + s1 + StringTable.StringTable.GetString2(1601176) + s1 + StringTable.StringTable.GetString2(1601334));
            a.AppendLine(StringTable.StringTable.GetString2(121136));
            a.AppendLine(StringTable.StringTable.GetString2(1663992));
            a.AppendLine(StringTable.StringTable.GetString2(1452956) + s1 + StringTable.StringTable.GetString2(1601176) + s1 + StringTable.StringTable.GetString2(1601682));
            a.AppendLine(StringTable.StringTable.GetString2(268398));
            a.AppendLine(StringTable.StringTable.GetString2(122220));
            a.AppendLine(StringTable.StringTable.GetString2(1664346));
            a.AppendLine(StringTable.StringTable.GetString2(1664678));
            a.AppendLine(StringTable.StringTable.GetString2(1034834) + s1 + StringTable.StringTable.GetString2(1665062));
            a.AppendLine(StringTable.StringTable.GetString2(2266966));
            a.AppendLine(StringTable.StringTable.GetString2(2267216));
            return a;
        }

        /// <summary>
        /// Two fixed table lines in a new builder; nothing is inserted.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder a = new StringBuilder();
            a.AppendLine(StringTable.StringTable.GetString2(1361930));
            a.AppendLine(StringTable.StringTable.GetString2(1665612));
            return a;
        }

        /// <summary>
        /// Nothing to emit for this provider, so an empty builder is returned.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        /// <summary>
        /// Empty string; this provider has no name to report here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// Hosts the ActiveX control on a Form that is never shown. It follows the BeginInit,
        /// Controls.Add, EndInit order used for ActiveX wrappers. Returns 1 only when the control
        /// reports 1, 0 for any other value and 2 on an exception. The finally block closes the
        /// form and disposes the control on every path.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string pin)
        {
            AxIWEBOALib.AxDocEdit ax = null;
            Form frm = null;
            try
            {
                ax = new AxIWEBOALib.AxDocEdit();
                frm = new Form();
                ((System.ComponentModel.ISupportInitialize)(ax)).BeginInit();
                frm.Controls.Add(ax);
                ((System.ComponentModel.ISupportInitialize)(ax)).EndInit();
                // The selector 19 and the table string are fixed. Only the PIN comes from the
                // caller.
                if (ax.CheckUserPin(19, pin, StringTable.StringTable.GetString2(884852)) == 1)
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2267410) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2265656) + ex.StackTrace);
                return 2;
            }
            finally
            {
                if (frm != null)
                {
                    frm.Close();
                }
                if (ax != null)
                {
                    ax.Dispose();
                }
            }
        }

        /// <summary>
        /// Constant value; nothing in the class changes it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Reads a serial from a second ActiveX control hosted the same way, with fixed argument 4.
        /// Unlike the COM-backed methods, a failure is logged and then thrown on to the caller
        /// instead of turned into a fallback value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            AxOCXTOCHENLib.AxOcxToChen ax = null;
            Form frm = null;
            try
            {
                ax = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(ax)).BeginInit();
                frm = new Form();
                frm.Controls.Add(ax);
                ((System.ComponentModel.ISupportInitialize)(ax)).EndInit();
                string bstrRes = ax.ReadSerial(4);
                ax.Dispose();
                // A null result is normalised so callers always get a string on success.
                if (bstrRes == null)
                {
                    bstrRes = "";
                }
                return bstrRes;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2267444) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2265656) + ex.StackTrace);
                throw ex;
            }
            finally
            {
                if (frm != null)
                {
                    frm.Close();
                }
                if (ax != null)
                {
                    ax.Dispose();
                }
            }
        }

        /// <summary>
        /// Same as GetDeviceNum, except the licence string is handed to the control before the
        /// serial is read. The read therefore happens after the licence is applied. The error log
        /// uses the same prefix as GetDeviceNum.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDeviceNumWithLic(string lic)
        {
            AxOCXTOCHENLib.AxOcxToChen ax = null;
            Form frm = null;
            try
            {
                ax = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(ax)).BeginInit();
                frm = new Form();
                frm.Controls.Add(ax);
                ((System.ComponentModel.ISupportInitialize)(ax)).EndInit();
                ax.XSAddAboutLicense(lic);
                string bstrRes = ax.ReadSerial(4);
                ax.Dispose();
                if (bstrRes == null)
                {
                    bstrRes = "";
                }
                return bstrRes;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2267444) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2265656) + ex.StackTrace);
                throw ex;
            }
            finally
            {
                if (frm != null)
                {
                    frm.Close();
                }
                if (ax != null)
                {
                    ax.Dispose();
                }
            }
        }
        /// <summary>
        /// Returns a new dictionary with three fixed table entries on each call, so callers may
        /// change it without affecting later calls.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> hs = new Dictionary<string, string>();
            hs.Add(StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920));
            hs.Add(StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(2267480));
            hs.Add(StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(2270292));
            return hs;
        }
        /// <summary>
        /// Constant level value; it is not derived from any state.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]



        public override int CheckPinLevel()
        {
            return 9;
        }
        /// <summary>
        /// Starts certContext as "" so GetCertConext returns an empty string, not null, before
        /// CertInit. It also creates the two-element array that GetProgID returns.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]


        public CertificateProvider13()
        {
            certContext = "";
            progIds = new string[] { "", "" };

        }
    }
}
