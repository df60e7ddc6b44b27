/*
 * Adapts a COM crypto control, created from a CLSID kept in StringTable, to the
 * CertAuthorityAdapter base by calling the control's members through reflection with InvokeMember.
 * CAInit must run first because it creates the shared control that most other methods use.
 * CertInit then reads the current signing certificate context into a field, and the certificate
 * getters query that cached context. SignData and GetDecryptSK are gated by a PIN check whose
 * result is cached together with the context it was verified against. Verification runs either
 * locally through the control or through a server-side SOAP service with fallbacks, and the
 * remaining overrides return fixed values or client script text built from StringTable entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using System.Web;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using NorvoBex;
using NorvoBex.szcaService;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Net.Security;

namespace CertificateAgent4
{
    /// <summary>
    /// Holds one control instance, the last certificate context read and the PIN cache as
    /// per-instance state, so calls on one instance share that state.
    /// </summary>
    class CaSignatureProvider : CertSignerProvider.CertAuthorityAdapter
    {
        /// <summary>
        /// Returns the fixed number 227 on every call, whatever state the control is in.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            return 227;
        }
        /// <summary>
        /// Returns the two-entry array filled in by the constructor; it is the same array each
        /// time, not a copy.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return progIds; //ActiveX 控件的 ProgID
        }
        /// <summary>
        /// Replaces any existing control with a new instance and returns 1 on success. A malformed
        /// GUID string or an unregistered class throws, which is logged with message and stack
        /// trace and turns into 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int isign)
        {
            try
            {
                Type wosContrlType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(3298622)));//卫士通加解密控件
                wosControl = Activator.CreateInstance(wosContrlType);
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(3298698) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3298732) + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// After this, every member that calls through the control hits a null reference inside its
        /// try block, so it logs and returns its failure value ("" or 0) instead of throwing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            wosControl = null;
        }

        /// <summary>
        /// Reads the signing certificate context by calling the control with arguments (1, ""). A
        /// null result throws when ToString is called and ends up as 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int isign, string sID, string sPwd)
        {
            try
            {
                //证书初始化
                WOSCertContext = wosControl.GetType().InvokeMember(StringTable.StringTable.GetString2(3298762), BindingFlags.InvokeMethod, null, wosControl, new object[] { 1, "" }).ToString();
                // This return comes after the field was already overwritten, so WOSCertContext is
                // left empty while the PIN cache stays untouched.
                if (string.IsNullOrEmpty(WOSCertContext))
                {
                    return 0;
                }
                // Clears the cached PIN whenever the context differs from the one it was verified
                // against. For example, after the token is swapped the new context string no
                // longer matches WOSPinCertContext, so the next signing attempt opens the PIN
                // dialog again.
                if (WOSCertContext != WOSPinCertContext)
                {
                    WOSPinChecked = false;
                    WOSCertPin = "";
                }

                return 1;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(3298798) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3298732) + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// Calls the control's certificate-attribute member with the cached context and selector 2.
        /// If CertInit has not run, the context is still the empty string set by the constructor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                return wosControl.GetType().InvokeMember(StringTable.StringTable.GetString2(3298832), System.Reflection.BindingFlags.InvokeMethod, null, wosControl, new object[] { WOSCertContext, 2 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(3298868) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3298732) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Uses the same attribute member as GetCertSN but with selector 49. Failures are logged
        /// and give "".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                return wosControl.GetType().InvokeMember(StringTable.StringTable.GetString2(3298832), System.Reflection.BindingFlags.InvokeMethod, null, wosControl, new object[] { WOSCertContext, 49 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(3298906) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3298732) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Uses the same attribute member with selector 54 and returns the control's string
        /// unchanged, without parsing it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                return wosControl.GetType().InvokeMember(StringTable.StringTable.GetString2(3298832), System.Reflection.BindingFlags.InvokeMethod, null, wosControl, new object[] { WOSCertContext, 54 }).ToString();//有效期  
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(3298946) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3298732) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获得证书中的D字段内容
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string formatNeed)
        {
            // Uses the same attribute member with selector 5. The returned text is not reformatted
            // here.
            try
            {
                return wosControl.GetType().InvokeMember(StringTable.StringTable.GetString2(3298832), System.Reflection.BindingFlags.InvokeMethod, null, wosControl, new object[] { WOSCertContext, 5 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(3298988) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3298732) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Returns the context cached by the last CertInit or GetDeviceNum without calling the
        /// control.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                return WOSCertContext;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(3299030) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3298732) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Runs CertInit first so that a certificate change since the last call resets the PIN
        /// cache before the gate is checked. The control's signing member then receives the text,
        /// and its string result is returned. Any failure, including a rejected PIN, gives "", and
        /// the exception log also includes the text that was being signed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string filedtext, short timestampFlag)
        {
            // 开始验证卫士通的口令是否正确
            try
            {
                CertInit(0, "", "");
                // Short-circuit evaluation means that once a PIN has been verified for the current
                // context, CheckWOSPin is skipped, so neither the dialog nor the control's PIN
                // member runs again.
                if (WOSPinChecked || CheckWOSPin())
                {
                    // 调用卫士通的签名
                    wosControl.GetType().InvokeMember(StringTable.StringTable.GetString2(3298762), System.Reflection.BindingFlags.InvokeMethod, null, wosControl, new object[] { 1, "" }).ToString();
                    return wosControl.GetType().InvokeMember(StringTable.StringTable.GetString2(7576), System.Reflection.BindingFlags.InvokeMethod, null, wosControl, new object[] { filedtext }).ToString();
                }
                else
                {
                    ShowLog(StringTable.StringTable.GetString2(3299074));
                    return "";
                }

            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(3299104) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3298732) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + filedtext);
                return "";
            }

        }

        /// <summary>
        /// 检查卫士通口令是否正
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool CheckWOSPin()
        {
            // tp starts with a StringTable entry, so if the PIN is empty (for example, the dialog
            // was dismissed) the control is never called and this initial value alone decides the
            // comparison below.
            string tp = StringTable.StringTable.GetString2(81660);
            string wosPin = "";
            if (string.IsNullOrEmpty(WOSCertPin))
            {
                // ShowDialog blocks until the dialog closes, and only after that is GetPwd read.
                PinDialogs.PinDialog f = new PinDialogs.PinDialog();
                f.ShowDialog();
                wosPin = f.GetPwd();
            }
            else
            {
                wosPin = WOSCertPin;
            }

            if (!string.IsNullOrEmpty(wosPin))
            {
                tp = wosControl.GetType().InvokeMember(StringTable.StringTable.GetString2(3299132), System.Reflection.BindingFlags.InvokeMethod, null, wosControl, new object[] { wosPin, "" }).ToString();
            }
            // Accepts only when the control's reply equals table entry 69826 exactly; string
            // Equals is ordinal and case-sensitive.
            if(StringTable.StringTable.GetString2(69826).Equals(tp))
            {
                WOSPinChecked = true;
                WOSCertPin = wosPin;
                WOSPinCertContext = WOSCertContext;
                return true;
            }
            else
            {
                MessageBox.Show(StringTable.StringTable.GetString2(3299150));
                return false;
            }
        }

        /// <summary>
        /// Passes the certificate context, the original text and the signed text to the control's
        /// verify member, and ignores the remaining parameters. A reply equal to entry 69826 is
        /// mapped to entry 11324, and any other reply, or an exception, is mapped to entry 69826.
        /// The exception log records all three inputs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string strOrgText, string strSignedText, string strCertContext, short isHash, string hashAlg, short sedCert, short base64code)
        {
            try
            {
                string vflag = wosControl.GetType().InvokeMember(StringTable.StringTable.GetString2(3299180), System.Reflection.BindingFlags.InvokeMethod, null, wosControl, new object[] { strCertContext, strOrgText, strSignedText }).ToString();
                if(StringTable.StringTable.GetString2(69826).Equals(vflag))
                {
                    return StringTable.StringTable.GetString2(11324);
                }

                return StringTable.StringTable.GetString2(69826);
            }
            catch (Exception ex)
            {
                ShowLog(string.Concat(StringTable.StringTable.GetString2(3299208), ex.Message, Environment.NewLine, StringTable.StringTable.GetString2(3298732), ex.StackTrace, StringTable.StringTable.GetString2(94760), strOrgText, StringTable.StringTable.GetString2(94774), strSignedText, StringTable.StringTable.GetString2(94796), strCertContext));
                return StringTable.StringTable.GetString2(69826);
            }
        }

        /// <summary>
        /// Tries a chain of checks and returns entry 69826 as soon as one of them holds, and entry
        /// 11324 otherwise. First the service must return exactly 1 for the certificate. Then the
        /// SM2 check and the string check each count only if their Base64-decoded reply equals
        /// entry 11324. Last, a second COM control must return 1 and IsSignedBy must also return
        /// true. Exceptions are written with WriteLog at error level rather than ShowLog.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string origindata, string strCertContext1, string signeddata)
        {
            object activeXObject = null;
            try
            {
                // Creates a new service proxy on every call, so each verification makes its own
                // remote requests.
                SZCASafeServiceService szcaService = new SZCASafeServiceService();
                
                // Any value other than 1, including error codes, stops the chain before any
                // signature check is made.
                if(szcaService.szcaWSCertValidate(strCertContext1) != 1)
                {
                    return StringTable.StringTable.GetString2(11324);
                }
                string state = szcaService.szcaWSSignatureValidateSM2(strCertContext1, signeddata, origindata);

                // The service reply is Base64-encoded UTF-8 text; an undecodable reply becomes ""
                // and is treated like any other non-matching reply, which moves on to the next
                // stage.
                if (!StringTable.StringTable.GetString2(11324).Equals(FromBase64String(state)))
                {
                    state = szcaService.szcaWSSignatureValidateString(strCertContext1, signeddata, origindata);

                    if (!StringTable.StringTable.GetString2(11324).Equals(FromBase64String(state)))
                    {
                        if (activeXObject == null)
                        {
                            // The second control is created only when both service checks fail, so
                            // it is not instantiated on the common path.
                            activeXObject = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(501946))));
                        }
                        string errorString = "";

                        object _state = activeXObject.GetType().InvokeMember(StringTable.StringTable.GetString2(502022), BindingFlags.InvokeMethod, null, activeXObject, new object[] { signeddata, origindata, errorString });
                        // A null result, or any value other than 1 after Convert.ToInt32, rejects
                        // the signature; IsSignedBy runs only when the control has already
                        // returned 1.
                        if (_state != null && Convert.ToInt32(_state) == 1 && IsSignedBy(signeddata, strCertContext1))
                        {
                            return StringTable.StringTable.GetString2(69826);
                        }
                        return StringTable.StringTable.GetString2(11324);
                    }
                }
                return StringTable.StringTable.GetString2(69826);
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(3299236) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3298732) + ex.StackTrace);
                return StringTable.StringTable.GetString2(11324);
            }
            finally 
            {
                activeXObject = null;
            }
        }
       

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string WOSDataVerify(string strOrgText, string strSignedText, string strCertContext)
        {
            if (wosControl == null)
            {
                Type wosContrlType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(3298622)));//卫士通加解密控件
                wosControl = Activator.CreateInstance(wosContrlType);
            }
            string vflag = wosControl.GetType().InvokeMember(StringTable.StringTable.GetString2(3299180), System.Reflection.BindingFlags.InvokeMethod, null, wosControl, new object[] { strCertContext, strOrgText, strSignedText }).ToString();
            if(StringTable.StringTable.GetString2(69826).Equals(vflag))
            {
                return StringTable.StringTable.GetString2(11324);
            }
            return StringTable.StringTable.GetString2(69826);
        }

        /// <summary>
        /// Decodes Base64 into bytes and reads them as UTF-8, so "QUJD" gives "ABC". Null or
        /// malformed input throws inside the try block and gives "" instead.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        string FromBase64String(string s)
        {
            try
            {
                byte[] bytes = Convert.FromBase64String(s);
                return Encoding.UTF8.GetString(bytes);
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Calls the same context member as CertInit but with arguments (2, ""). The result is
        /// returned directly, without caching and without a PIN check.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                return wosControl.GetType().InvokeMember(StringTable.StringTable.GetString2(3298762), System.Reflection.BindingFlags.InvokeMethod, null, wosControl, new object[] { 2, "" }).ToString();//加密证书
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(3299270) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3298732) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Encrypts with a certificate read from certpath if that file exists, and otherwise with
        /// the encryption certificate taken from the control. A null or empty path makes
        /// File.Exists false, so that case takes the control branch.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string plainText, string certpath)
        {
            string content = "";
            string result;
            if (File.Exists(certpath))
            {
                ShowLog(StringTable.StringTable.GetString2(3299314));
                // Removes four StringTable substrings from the file text before it is passed to
                // the control. This reading and stripping happens outside the try block, so an I/O
                // exception here reaches the caller instead of becoming "".
                string encryptCert = File.ReadAllText(certpath).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
                encryptCert = encryptCert.Replace(StringTable.StringTable.GetString2(80340), "");
                encryptCert = encryptCert.Replace(StringTable.StringTable.GetString2(80346), "");
                try
                {
                    content += wosControl.GetType().InvokeMember(StringTable.StringTable.GetString2(3299348), System.Reflection.BindingFlags.InvokeMethod, null, wosControl, new object[] { plainText, encryptCert }).ToString();//加密证书
                    result = content;
                }
                catch (Exception ex)
                {
                    ShowLog(StringTable.StringTable.GetString2(3299388) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3298732) + ex.StackTrace);
                    result = "";
                }
            }
            else
            {
                ShowLog(StringTable.StringTable.GetString2(3299424));
                try
                {
                    // Stores the encryption certificate from the control in WOSCertEncryptStr,
                    // replacing the previous value on every call that takes this branch.
                    WOSCertEncryptStr = wosControl.GetType().InvokeMember(StringTable.StringTable.GetString2(3298762), BindingFlags.InvokeMethod, null, wosControl, new object[]
					{
						2,
						true
					}).ToString();
                    content += content + wosControl.GetType().InvokeMember(StringTable.StringTable.GetString2(3299348), BindingFlags.InvokeMethod, null, wosControl, new object[]
					{
						plainText,
						WOSCertEncryptStr
					}).ToString();
                    result = content;
                }
                catch (Exception ex)
                {
                    ShowLog(StringTable.StringTable.GetString2(3299458) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3298732) + ex.StackTrace);
                    result = "";
                }
            }
            return result;
        }
        /// <summary>
        /// Uses the same PIN gate as SignData but does not run CertInit first. The cached PIN state
        /// therefore applies to the last context seen, even if the token has changed since then.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string encryptedText)
        {
            try
            {
                // 开始验证卫士通的口令是否正确
                if (WOSPinChecked || CheckWOSPin())
                {
                    return wosControl.GetType().InvokeMember(StringTable.StringTable.GetString2(3299494), System.Reflection.BindingFlags.InvokeMethod, null, wosControl, new object[] { encryptedText }).ToString();//解密
                }
                else
                {
                    ShowLog(StringTable.StringTable.GetString2(3299074));
                    return "";
                }
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(3299534) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3298732) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Builds client-side script text line by line from StringTable entries. Only the last line
        /// is varied, by inserting clientguid.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            string clientguid = "";
            // Outside an ASP.NET request HttpContext.Current is null and clientguid stays "".
            // Inside one, for example with ApplicationPath "/app" at millisecond 42, it becomes
            // "/app", a table separator and "42".
            if (HttpContext.Current != null)
            {
                // DateTime.Now.Millisecond only ranges from 0 to 999, so two requests can produce
                // the same value.
                clientguid = HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(143306) + DateTime.Now.Millisecond.ToString();
            }
            sb.AppendLine(StringTable.StringTable.GetString2(3299566));
            sb.AppendLine(StringTable.StringTable.GetString2(3299728));
            sb.AppendLine(StringTable.StringTable.GetString2(3300216));
            sb.AppendLine(StringTable.StringTable.GetString2(3300602));
            sb.AppendLine(StringTable.StringTable.GetString2(3301006));
            sb.AppendLine(StringTable.StringTable.GetString2(3301300));
            sb.AppendLine(StringTable.StringTable.GetString2(3301696));
            sb.AppendLine(StringTable.StringTable.GetString2(3302080));
            sb.AppendLine(StringTable.StringTable.GetString2(3302364));
            sb.AppendLine(StringTable.StringTable.GetString2(3302740));
            sb.AppendLine(StringTable.StringTable.GetString2(329266));
            sb.AppendLine(StringTable.StringTable.GetString2(3303142));
            sb.AppendLine(StringTable.StringTable.GetString2(3303644));
            sb.AppendLine(StringTable.StringTable.GetString2(3304030));
            sb.AppendLine(StringTable.StringTable.GetString2(3304556));
            sb.AppendLine(StringTable.StringTable.GetString2(3305320));
            sb.AppendLine(StringTable.StringTable.GetString2(3305536));
            sb.AppendLine(StringTable.StringTable.GetString2(3305772) + clientguid + StringTable.StringTable.GetString2(3305922));
            return sb;
        }
        /// <summary>
        /// Returns two fixed StringTable lines, appended in order, in a new builder on each call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(StringTable.StringTable.GetString2(3306526));
            sb.AppendLine(StringTable.StringTable.GetString2(3306742));
            return sb;
        }
        /// <summary>
        /// Always returns an empty name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }
        /// <summary>
        /// Always returns a new, empty builder.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            return sb;
        }
        /// <summary>
        /// Returns the fixed table entry 69820 on every call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            return StringTable.StringTable.GetString2(69820);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string pin)
        {
            object previous = wosControl;
            try
            {
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1025678) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1025712) + ex.StackTrace);
                return 2;
            }
            finally
            {
                wosControl = previous;
            }
        }

        /// <summary>
        /// Builds a new dictionary on every call, so callers can change it without affecting later
        /// results. The three fixed pairs are added in order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> dicCustomProperties = new Dictionary<string, string>();

            dicCustomProperties.Add(StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920));
            dicCustomProperties.Add(StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(999944));
            dicCustomProperties.Add(StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(1003252));

            return dicCustomProperties;
        }
        /// <summary>
        /// Works on a new control instance and does not depend on CAInit having run. The finally
        /// block restores the previous control even on early returns. WOSCertContext, however,
        /// keeps the context read here, and the PIN cache is not re-checked against it the way
        /// CertInit does.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            object previous = wosControl;
            try
            {
                Type wosContrlType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(3298622)));
                wosControl = Activator.CreateInstance(wosContrlType);
                // Calls a parameterless member on the new control before the context is read; its
                // return value is discarded.
                wosControl.GetType().InvokeMember(StringTable.StringTable.GetString2(3306964), BindingFlags.InvokeMethod, null, wosControl, null);
                WOSCertContext = wosControl.GetType().InvokeMember(StringTable.StringTable.GetString2(3298762), BindingFlags.InvokeMethod, null, wosControl, new object[] { 1, "" }).ToString();
                if (string.IsNullOrEmpty(WOSCertContext))
                {
                    return "";
                }
                // Reads the device number with a parameterless call. A null reply throws in
                // ToString and is logged at error level, giving "".
                string deviceNum = wosControl.GetType().InvokeMember(StringTable.StringTable.GetString2(5370), BindingFlags.InvokeMethod, null, wosControl, null).ToString();
                if (string.IsNullOrEmpty(deviceNum))
                {
                    return "";
                }
                return deviceNum;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(3306992) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3307032) + ex.StackTrace);
                return "";
            }
            finally
            {
                wosControl = previous;
            }
        }

        /// <summary>
        /// Always returns false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            return false;
        }

        /// <summary>
        /// Sets the string fields to "" so that the comparison in CertInit works before any PIN has
        /// been checked; WOSPinChecked starts out false by default. progIds receives two entries,
        /// the second of them empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CaSignatureProvider()
        {
            WOSCertContext = "";
            WOSCertEncryptStr = "";
            WOSPinCertContext = "";
            WOSCertPin = "";
            progIds = new string[]
			{
				"卫士通无证书",
				""
			};
        }

        #region 公共变量
        // 卫士通控件
        object wosControl;
        // 卫士通证书
        string WOSCertContext;
        // 加密证书
        string WOSCertEncryptStr;
        // 口令验证
        bool WOSPinChecked;
        // 上次验证的证书
        string WOSPinCertContext;
        // 用户输入的口令
        string WOSCertPin;
        // 当前控件ProgID
        private string[] progIds;
        #endregion
    }
}
