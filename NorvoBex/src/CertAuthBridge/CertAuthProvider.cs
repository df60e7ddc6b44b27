/*
 * Adapts an ActiveX security control to the NorvoBex CommonCA interface. CAInit stores the control
 * in a static field that the other calls use, so CAInit must succeed before any certificate,
 * signing or encryption method is called. Most operations first pick a certificate through
 * GetCertField: it lists the available DNs, opens the only one directly or defers to the control
 * when several exist, then reads a prefixed field from the certificate info. Failures are logged
 * with message and stack trace and reported as 0, an empty string or a fixed status string.
 * GetDeviceNum is the one method that rethrows its exception.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using NorvoBex;
using CaContracts;

namespace CertAuthBridge
{
    /// <summary>
    /// Marking the type obsolete makes the compiler warn at every reference to it.
    /// </summary>
    [System.Obsolete("作废，具体咨询CA组")]
    class CertAuthProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Static, so it is shared by all instances and assigned only in CAInit. Any method that
        /// uses it before a successful CAInit fails inside its own try block, or, for GetCertField,
        /// throws to its caller.
        /// </summary>
        static AxAXSECURITYLib.AxAXSecurity axSecurity;
        /// <summary>
        /// CAClose disposes this and sets it back to null, so a second CAClose call does nothing.
        /// </summary>
        static SecurityControlForms.SecurityControlHost controlHost = null;
        /// <summary>
        /// GetProgID returns this same array instance, so a caller that changes an element changes
        /// what later calls on this instance see.
        /// </summary>
        private string[] progIds = new string[]
        {
            StringTable.StringTable.GetString(113970),///组件初始化的executable类型
            StringTable.StringTable.GetString(587574)//组件DLL名字
        };
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // Fixed code; it is returned whether or not CAInit has run.
            return 9;//新增类型 
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return progIds;
        }
        /// <summary>
        /// Creates a new control host and keeps only its SecurityControl in the static field. The
        /// parameter d is not read. Returns 1 on success, or 0 after logging the exception.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAInit(int d)
        {
            try
            {
                axSecurity = new SecurityControlForms.SecurityControlHost().SecurityControl;
                return 1;
            }
            catch (Exception p)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString(580792) + p.Message
                     + Environment.NewLine + StringTable.StringTable.GetString(580820) + p.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// Opens a certificate if at least one is listed. Returns 1, or 0 when none is found or the
        /// control throws. The parameters d, e and i are not read.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CertInit(int d, string e, string i)
        {
            try
            {
                string t = axSecurity.GetAllDN(1, "", 1);
                // The number of pieces decides the branch below. For example, a result with a
                // single comma splits into 2 pieces, which is the one-certificate case, and u[0]
                // is the text before that comma.
                string[] u = t.Split(',');//分割 
                // A result with no comma, including an empty string (which Split turns into one
                // empty piece), counts as no certificate.
                if (u.Length < 2)
                {
                    return 0;
                }
                else if (u.Length == 2)// 证书选择为2个,说明只有一个证书 
                {
                    // The name passed is the string-table prefix followed by the first piece.
                    axSecurity.OpenCert(1, StringTable.StringTable.GetString(501734) + u[0], 1);
                }
                else // 有多个证书 打开证书选择框 
                {
                    axSecurity.OpenCert(0, "", 1);
                }
                // 1 only means an open call was issued; the result of OpenCert is not checked.
                return 1;
            }
            catch (Exception p)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString(580844) + p.Message +
                     Environment.NewLine + StringTable.StringTable.GetString(580820) + p.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// Only the host is released; axSecurity stays assigned after this call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            if (controlHost != null)
            {
                controlHost.Dispose();
                controlHost = null;
            }
        }



        #region private method
        /// <summary>
        /// Repeats CertInit's selection, then reads info selector 1 and extracts the value for
        /// prefix d via GetValueByPrefix. Unlike CertInit, it does not stop when nothing is listed.
        /// Exceptions propagate, which is why each public caller wraps it in try/catch.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetCertField(string d)
        {
            string e = axSecurity.GetAllDN(1, "", 1);
            string[] i = e.Split(',');//分割 
            // With fewer than 2 pieces nothing is opened, and GetCertInfo below reads whatever
            // certificate the control already has open.
            if (i.Length >= 2)
            {
                if (i.Length == 2)// 证书选择为2个,说明只有一个证书
                {
                    axSecurity.OpenCert(1, StringTable.StringTable.GetString(501734) + i[0], 1);
                }
                else // 有多个证书 打开证书选择框 
                {
                    axSecurity.OpenCert(0, "", 1);
                }
            }
            string t = axSecurity.GetCertInfo(1, "");
            return GetValueByPrefix(t, d);
        }
        #endregion
        /// <summary>
        /// Selects a certificate, reads its prefixed field, and reopens the certificate by the
        /// prefix plus that value before reading info selector 2. If the field reads V, OpenCert
        /// receives the prefix followed by V, the same form CertInit builds from a DN piece.
        /// Returns an empty string after logging a failure.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                string d = StringTable.StringTable.GetString(501734) + GetCertField(StringTable.StringTable.GetString(501734));
                axSecurity.OpenCert(1, d, 1);
                return axSecurity.GetCertInfo(2, "");
            }
            catch (Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString(580872) + e.Message +
                     Environment.NewLine + StringTable.StringTable.GetString(580820) + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Returns the prefixed field of the certificate GetCertField selects, or an empty string
        /// after logging an exception.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                return GetCertField(StringTable.StringTable.GetString(501734));
            }
            catch (Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString(580904) + e.Message +
                     Environment.NewLine + StringTable.StringTable.GetString(580820) + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Selects nothing first, so the date comes from whichever certificate an earlier call left
        /// open.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                return axSecurity.GetCertEndDate().ToString();
            }
            catch (Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString(580938) + e.Message +
                     Environment.NewLine + StringTable.StringTable.GetString(580820) + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Ignores d and the control and returns a fixed string-table value; the catch block runs
        /// only if that lookup throws.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertDN(string d)
        {
            try
            {
                return StringTable.StringTable.GetString(580974);
            }
            catch (Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString(581088) + e.Message +
                     Environment.NewLine + StringTable.StringTable.GetString(580820) + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Reads info selector 5 from the currently open certificate without selecting one.
        /// GetCertEncrypt reads the same selector after opening the certificate in mode 2.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                return axSecurity.GetCertInfo(5, "");
            }
            catch (Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString(581124) + e.Message +
                     Environment.NewLine + StringTable.StringTable.GetString(580820) + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Selects a certificate, makes it the signer and returns the signature of d; e is not
        /// read. The OpenCert call after signing leaves that certificate open in mode 1. When a
        /// failure is logged, the entry also includes the input d.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string SignData(string d, short e)
        {
            try
            {
                string i = StringTable.StringTable.GetString(501734) + GetCertField(StringTable.StringTable.GetString(501734));
                axSecurity.SetSignerCert(1, i);
                string t = axSecurity.SignString(d, false);
                axSecurity.OpenCert(1, i, 1);

                return t;
            }
            catch (Exception t)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString(581162) + t.Message +
                     Environment.NewLine + StringTable.StringTable.GetString(580820) + t.StackTrace + StringTable.StringTable.GetString(94638) + d);
                return "";
            }
        }
        /// <summary>
        /// Verifies signedInfo against clientCert through the control. serverCert is only written
        /// to the log, and userInfo, userInfoType and clientCertType are not read. Returns a fixed
        /// success string when VerifyString is true, an empty string when it is false, and a
        /// separate fixed string on an exception, so a failed check can be told apart from an
        /// error.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerify(string signedInfo, string serverCert, string clientCert, short clientCertType, string userInfo, short userInfoType, short certType)
        {
            string toReturn = "";
            try
            {
                // For example, certType 1 passes true; 0, 2 or any other value passes false.
                bool mc_1 = certType == 1;// 如果 certType 为1 为单证书，否则为双证书 
                if (axSecurity.VerifyString(clientCert, false, mc_1, signedInfo))
                {
                    toReturn = StringTable.StringTable.GetString(11324);
                }
                return toReturn;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString(581184) + ex.Message +
                    Environment.NewLine + StringTable.StringTable.GetString(580820) + ex.StackTrace
                    + StringTable.StringTable.GetString(94760) + signedInfo
                    + StringTable.StringTable.GetString(94774) + serverCert
                    + StringTable.StringTable.GetString(94796) + clientCert);
                return StringTable.StringTable.GetString(69826);
            }
        }
        /// <summary>
        /// Ignores its arguments and performs no check, returning the same string DataVerify
        /// returns on an exception.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string signedInfo, string serverCert, string clientCert)
        {
            return StringTable.StringTable.GetString(69826);
        }

        /// <summary>
        /// Opens the selected certificate in mode 2 and reads info selector 5 from it. If OpenCert
        /// returns false, the method returns an empty string at once and does not reopen mode 1.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {

                string d = StringTable.StringTable.GetString(501734) + GetCertField(StringTable.StringTable.GetString(501734));
                if (axSecurity.OpenCert(1, d, 2) == false)
                    return "";
                string e = axSecurity.GetCertInfo(5, "");
                axSecurity.OpenCert(1, d, 1);//打开签名证书区
                return e;
            }
            catch (Exception d)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString(581206) + d.Message + Environment.NewLine + StringTable.StringTable.GetString(580820) + d.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Encrypts d. When e names an existing file, the certificate content read from that file
        /// is used as the public key. Otherwise the certificate GetCertField selects is added as
        /// recipient. Each branch logs a failure and returns an empty string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string d, string e)
        {
            string i;
            if (System.IO.File.Exists(e))
            {
                ShowLog(StringTable.StringTable.GetString(581244));
                try
                {
                    string t = ComFunction.GetCertContent(e);
                    // Clearing first means only the certificate from file e is in the encode list
                    // for this encryption, not one added by an earlier call.
                    axSecurity.RemoveAllCertEncodes();
                    axSecurity.AddCertEncode(t);
                    i = axSecurity.PubKeyEncryptString(d);
                }
                catch (Exception t)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString(581272) + t.Message +
                         Environment.NewLine + StringTable.StringTable.GetString(580820) + t.StackTrace);
                    i = "";
                }
            }
            else
            {
                ShowLog(StringTable.StringTable.GetString(581302));
                try
                {
                    string t = StringTable.StringTable.GetString(501734) + GetCertField(StringTable.StringTable.GetString(501734));
                    // Unlike the file branch, nothing is cleared before this recipient is added.
                    axSecurity.AddRecipientCert(1, t);
                    i = axSecurity.EncryptString(d);
                }
                catch (Exception @as)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString(581330) + @as.Message +
                         Environment.NewLine + StringTable.StringTable.GetString(580820) + @as.StackTrace);
                    i = "";
                }
            }
            return i;
        }
        /// <summary>
        /// Decrypts with whatever certificate the control has open; no selection happens first.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string d)
        {
            try
            {
                return axSecurity.DecryptString(d);
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString(581360) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString(580820) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Returns a new empty builder on each call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            return new System.Text.StringBuilder();
        }
        /// <summary>
        /// Each string-table entry becomes one line of output, in the order appended here;
        /// reordering the calls reorders the script.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override System.Text.StringBuilder EpClientJS()
        {
            StringBuilder clientJs = new StringBuilder();
            clientJs.AppendLine(StringTable.StringTable.GetString(581386));
            clientJs.AppendLine(StringTable.StringTable.GetString(581530));
            clientJs.AppendLine(StringTable.StringTable.GetString(582722));
            clientJs.AppendLine(StringTable.StringTable.GetString(583046));
            clientJs.AppendLine(StringTable.StringTable.GetString(583366));
            clientJs.AppendLine(StringTable.StringTable.GetString(583680));
            clientJs.AppendLine(StringTable.StringTable.GetString(583998));
            clientJs.AppendLine(StringTable.StringTable.GetString(584350));
            clientJs.AppendLine(StringTable.StringTable.GetString(584694));
            clientJs.AppendLine(StringTable.StringTable.GetString(585034));
            clientJs.AppendLine(StringTable.StringTable.GetString(585338));
            clientJs.AppendLine(StringTable.StringTable.GetString(585622));
            clientJs.AppendLine(StringTable.StringTable.GetString(586182));
            clientJs.AppendLine(StringTable.StringTable.GetString(586572));
            clientJs.AppendLine(StringTable.StringTable.GetString(586990));
            clientJs.AppendLine(StringTable.StringTable.GetString(163876));
            clientJs.AppendLine(StringTable.StringTable.GetString(118890));
            return clientJs;
        }
        /// <summary>
        /// Two string-table entries, one per line, in this order.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override System.Text.StringBuilder EpClientObj()
        {
            StringBuilder clientObj = new StringBuilder();
            clientObj.AppendLine(StringTable.StringTable.GetString(168826));
            clientObj.AppendLine(StringTable.StringTable.GetString(587336));
            return clientObj;
        }

        /// <summary>
        /// No name is supplied; callers get an empty string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return ""; 
        }

        /// <summary>
        /// Ignores d and returns 2 for every input.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string d)
        {
            return 2;
        }
        /// <summary>
        /// Constant 1, independent of the certificate actually open.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            return 1;
        }
        /// <summary>
        /// Creates a separate ActiveX control, adds it to a new Form between BeginInit and EndInit,
        /// reads the serial with argument 4, and disposes the control before returning. Unlike the
        /// other methods, it logs a failure and then throws it to the caller.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            AxOCXTOCHENLib.AxOcxToChen textBox = null;
            try 
            {
                 textBox = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(textBox)).BeginInit();
                System.Windows.Forms.Form aForm = new System.Windows.Forms.Form();
                aForm.Controls.Add(textBox);
                ((System.ComponentModel.ISupportInitialize)(textBox)).EndInit();
                //返回一个标识，此标识为一个设备串号 
                string strDeviceSerial = textBox.ReadSerial(4);
                ((System.ComponentModel.Component)(textBox)).Dispose(); 
                return strDeviceSerial;
            }
            catch (Exception ex)
            {

                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString(587538) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString(580820) + ex.StackTrace);
                throw ex;
            }
            finally
            {
                
            }
        }
    }
}
