/*
 * Wraps a COM certificate engine, created from a fixed CLSID, so the shared CA interface can read
 * certificate details, sign, verify, decrypt and check PINs. CAInit or CheckUserPin must create
 * the engine first; OpenCertSession and OpenDeviceSession then use it to pick a signing and an
 * encryption certificate object, and most methods open those objects on demand when they are still
 * null. The PIN and the last-seen serial numbers live in static fields, so every instance in the
 * process shares them. A failed sign or decrypt clears the PIN and a certificate object, so the
 * next call reselects and asks for the PIN again. The class also returns fixed HTML/JS fragments
 * that declare the browser-side controls.
 */
namespace CertificateProvider6
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Reflection;
    using System.Text;
    using System.Windows.Forms;
    using System.Configuration;
    using System.Security.Cryptography.X509Certificates;
    using NorvoBex;

    /// <summary>
    /// Provider for CA type 0x75 (117); the same number is emitted as the CAInterface parameter in
    /// EpClientJS.
    /// </summary>
    internal class CaCertificateProvider3 : NorvoBex.CommonCA
    {
        /// <summary>
        /// Set by the constructor to three ProgIDs and returned as-is by GetProgID.
        /// </summary>
        private string[] progIds;
        /// <summary>
        /// COM engine instance; null until CAInit or CheckUserPin creates it, and null again after
        /// CAClose. Every selection call goes through it, so the session methods throw while it is
        /// null.
        /// </summary>
        private object certEngine;
        /// <summary>
        /// Certificate object chosen by OpenCertSession; used for signing, verification and all
        /// certificate-detail getters. Null means "not selected yet" and makes those getters select
        /// it.
        /// </summary>
        private object signCert;
        /// <summary>
        /// Certificate object chosen by OpenDeviceSession; used for decryption and GetCertEncrypt.
        /// Null triggers a new selection on the next use.
        /// </summary>
        private object encryptCert;
        /// <summary>
        /// Static, so one PIN is shared by every instance. An empty or null value makes SignData
        /// and GetDecryptSK show the PIN dialog. Failures and serial-number changes reset it to "".
        /// </summary>
        public static string UserPin;
        /// <summary>
        /// Serial number of the signing certificate last seen by SignData. A change in the selected
        /// certificate's SN clears UserPin, so a new device asks for its own PIN.
        /// </summary>
        public static string CachedCertSN;
        /// <summary>
        /// Same role as CachedCertSN, but for the decryption certificate in GetDecryptSK.
        /// </summary>
        public static string CachedDecryptSN;
        /// <summary>
        /// Only ever set to false here, when SignData fails.
        /// </summary>
        public static bool SignSessionOpen;
        /// <summary>
        /// Only ever set to false here, in the catch of GetDecryptSK.
        /// </summary>
        public static bool DecryptSessionOpen;
        /// <summary>
        /// Only ever set to true here, by SignData or GetDecryptSK when the certificate reports a
        /// soft-key sleep type with CertType ".16". Nothing in this class resets it.
        /// </summary>
        public static bool IsLegacyCert;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // 0x75 is 117, matching the CAInterface value written into the client object tag.
            return 0x75;
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return this.progIds;
        }


        /// <summary>
        /// Creates the COM engine from its CLSID. Returns 1 on success; on any failure (class not
        /// registered, activation error) it logs and returns 0. The argument is not used.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAInit(int d)
        {
            int initResult;
            try
            {
                Type certEngineType = Type.GetTypeFromCLSID(new Guid("{0A95950C-D0B5-41C4-8B7C-BBA45AC98D8C}"));
                this.certEngine = Activator.CreateInstance(certEngineType);
                initResult = 1;
            }
            catch (Exception exception)
            {
                WriteLog(CABase.LogLevel.Error, "CA初始化出错：" + exception.Message + Environment.NewLine + "详细信息：" + exception.StackTrace);
                initResult = 0;
            }
            return initResult;
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Dropping all three references makes the next certificate call reselect. Any call
            // that reaches certEngine before CAInit or CheckUserPin runs again will throw.
            this.certEngine = null;
            this.encryptCert = null;
            this.signCert = null;
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string CheckKey()
        {
            return null;
        }


        /// <summary>
        /// Selects the encryption certificate through the engine with CertType 0x10. The engine's
        /// ErrorCode decides the outcome: 1 stores the chosen object in encryptCert, above 1 shows
        /// a load-failure message and leaves the field unchanged, and anything else (0 or negative)
        /// runs a second selection dialog. In that second round the same codes apply, and the
        /// fall-through case shows a wrong-certificate message and sets encryptCert to null.
        /// Callers must check encryptCert afterwards, because the method itself never throws for a
        /// failed selection.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void OpenDeviceSession()
        {
            this.certEngine.GetType().InvokeMember("SleepType", BindingFlags.SetProperty, null, this.certEngine, new object[] { 1 });
            this.certEngine.GetType().InvokeMember("CertType", BindingFlags.SetProperty, null, this.certEngine, new object[] { 0x10 });
            this.certEngine.GetType().InvokeMember("DialogTitle", BindingFlags.SetProperty, null, this.certEngine, new object[] { "请选择加密证书" });
            this.certEngine.GetType().InvokeMember("SelectCert", BindingFlags.InvokeMethod, null, this.certEngine, null);
            // ErrorCode is read again for each comparison rather than cached; both reads follow
            // the same SelectCert call.
            if (Convert.ToInt32(this.certEngine.GetType().InvokeMember("ErrorCode", BindingFlags.GetProperty, null, this.certEngine, new object[0])) == 1)
            {
                // ObjectAdditional(0) returns the certificate object for the selection just made;
                // this is what the other methods call SN, Base64, DecryptToStr and similar on.
                this.encryptCert = this.certEngine.GetType().InvokeMember("ObjectAdditional", BindingFlags.InvokeMethod, null, this.certEngine, new object[] { 0 });
            }
            else if (Convert.ToInt32(this.certEngine.GetType().InvokeMember("ErrorCode", BindingFlags.GetProperty, null, this.certEngine, new object[0])) > 1)
            {
                this.ShowLog("证书加载失败");
            }
            else
            {
                // Second attempt with identical engine settings and only a different dialog title.
                this.certEngine.GetType().InvokeMember("SleepType", BindingFlags.SetProperty, null, this.certEngine, new object[] { 1 });
                this.certEngine.GetType().InvokeMember("CertType", BindingFlags.SetProperty, null, this.certEngine, new object[] { 0x10 });
                this.certEngine.GetType().InvokeMember("DialogTitle", BindingFlags.SetProperty, null, this.certEngine, new object[] { "请选择验证证书" });
                this.certEngine.GetType().InvokeMember("SelectCert", BindingFlags.InvokeMethod, null, this.certEngine, null);
                if (Convert.ToInt32(this.certEngine.GetType().InvokeMember("ErrorCode", BindingFlags.GetProperty, null, this.certEngine, new object[0])) == 1)
                {
                    this.encryptCert = this.certEngine.GetType().InvokeMember("ObjectAdditional", BindingFlags.InvokeMethod, null, this.certEngine, new object[] { 0 });
                }
                else if (Convert.ToInt32(this.certEngine.GetType().InvokeMember("ErrorCode", BindingFlags.GetProperty, null, this.certEngine, new object[0])) > 1)
                {
                    this.ShowLog("证书加载失败");
                }
                else
                {
                    // Shown when neither attempt returned ErrorCode 1 or above 1.
                    this.ShowLog("当前连接的证书为数字证书，不是数字签名证书，不能进行签章和验章！");
                    this.encryptCert = null;
                }
            }
        }


        /// <summary>
        /// Same two-round selection as OpenDeviceSession, but with CertType 0x20, and the result
        /// goes to signCert. On a failed selection signCert keeps its old value or is set to null,
        /// so callers test it afterwards.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void OpenCertSession()
        {
            this.certEngine.GetType().InvokeMember("SleepType", BindingFlags.SetProperty, null, this.certEngine, new object[] { 1 });
            this.certEngine.GetType().InvokeMember("CertType", BindingFlags.SetProperty, null, this.certEngine, new object[] { 0x20 });
            this.certEngine.GetType().InvokeMember("DialogTitle", BindingFlags.SetProperty, null, this.certEngine, new object[] { "请选择加密证书" });
            this.certEngine.GetType().InvokeMember("SelectCert", BindingFlags.InvokeMethod, null, this.certEngine, null);
            if (Convert.ToInt32(this.certEngine.GetType().InvokeMember("ErrorCode", BindingFlags.GetProperty, null, this.certEngine, new object[0])) == 1)
            {
                this.signCert = this.certEngine.GetType().InvokeMember("ObjectAdditional", BindingFlags.InvokeMethod, null, this.certEngine, new object[] { 0 });
            }
            else if (Convert.ToInt32(this.certEngine.GetType().InvokeMember("ErrorCode", BindingFlags.GetProperty, null, this.certEngine, new object[0])) > 1)
            {
                this.ShowLog("证书加载失败");
            }
            else
            {
                this.certEngine.GetType().InvokeMember("SleepType", BindingFlags.SetProperty, null, this.certEngine, new object[] { 1 });
                this.certEngine.GetType().InvokeMember("CertType", BindingFlags.SetProperty, null, this.certEngine, new object[] { 0x20 });
                this.certEngine.GetType().InvokeMember("DialogTitle", BindingFlags.SetProperty, null, this.certEngine, new object[] { "请选择验证证书" });
                this.certEngine.GetType().InvokeMember("SelectCert", BindingFlags.InvokeMethod, null, this.certEngine, null);
                if (Convert.ToInt32(this.certEngine.GetType().InvokeMember("ErrorCode", BindingFlags.GetProperty, null, this.certEngine, new object[0])) == 1)
                {
                    this.signCert = this.certEngine.GetType().InvokeMember("ObjectAdditional", BindingFlags.InvokeMethod, null, this.certEngine, new object[] { 0 });
                }
                else if (Convert.ToInt32(this.certEngine.GetType().InvokeMember("ErrorCode", BindingFlags.GetProperty, null, this.certEngine, new object[0])) > 1)
                {
                    this.ShowLog("证书加载失败");
                }
                else
                {
                    this.ShowLog("当前连接的证书为数字签名证书，签名时需使用数字加密证书");
                    this.signCert = null;
                }
            }
        }


        /// <summary>
        /// Returns 1 only when both the signing and the encryption certificate end up non-null.
        /// Each one is selected only if it is missing, so an already chosen certificate is kept.
        /// The three arguments are not used. Any exception, such as a null engine, is logged and
        /// gives 0.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CertInit(int d, string e, string i)
        {
            int initResult;
            try
            {
                if (this.signCert == null)
                {
                    this.OpenCertSession();
                }
                if (this.encryptCert == null)
                {
                    this.OpenDeviceSession();
                }
                // A selection that failed leaves its field null, so this single test covers both
                // dialogs failing or being cancelled.
                if ((this.signCert == null) || (this.encryptCert == null))
                {
                    initResult = 0;
                }
                else
                {
                    initResult = 1;
                }
            }
            catch (Exception exception)
            {
                this.WriteLog(CABase.LogLevel.Error, "金格获取证书方法出错：" + exception.Message + Environment.NewLine + "详细信息：" + exception.StackTrace);
                initResult = 0;
            }
            return initResult;
        }


        /// <summary>
        /// Returns the signing certificate's SN property as a string, selecting the certificate
        /// first if needed. If the selection fails, signCert stays null and the call throws inside
        /// the try, so the method logs and returns "".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                if (this.signCert == null)
                {
                    this.OpenCertSession();
                }
                return this.signCert.GetType().InvokeMember("SN", BindingFlags.GetProperty, null, this.signCert, null).ToString();
            }
            catch (Exception exception)
            {
                this.WriteLog(CABase.LogLevel.Error, "金格获取证书方法出错：" + exception.Message + Environment.NewLine + "详细信息：" + exception.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// Builds a unit name from the signing certificate's SubjectName and UnitName. Example: a
        /// subject of "X=-9999,Y=z" with UnitName "a@b" returns "b".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                if (this.signCert == null)
                {
                    this.OpenCertSession();
                }
                string subjectName = this.signCert.GetType().InvokeMember("SubjectName", BindingFlags.GetProperty, null, this.signCert, null).ToString();
                // Takes the value of the first comma-separated subject component. A first
                // component without "=" throws IndexOutOfRange, which the catch turns into "".
                if (subjectName.Split(new char[] { ',' })[0].Split(new char[] { '=' })[1] == "-9999")
                {
                    // For the -9999 case the unit name is the second '@' field. A UnitName without
                    // '@' throws and the method returns "".
                    return this.signCert.GetType().InvokeMember("UnitName", BindingFlags.GetProperty, null, this.signCert, null).ToString().Split(new char[] { '@' })[1];
                }
                // A subject containing this substring switches to the '@'-split rules below.
                if (subjectName.IndexOf("工行") > -1)
                {
                    object unitName = this.signCert.GetType().InvokeMember("UnitName", BindingFlags.GetProperty, null, this.signCert, null);
                    // "HH@X@Y" returns "Y" (third field). Any other value, such as "X@Y", returns
                    // its second field "Y".
                    if (unitName.ToString().StartsWith("HH@"))
                    {
                        return unitName.ToString().Split(new char[] { '@' })[2];
                    }
                    return unitName.ToString().Split(new char[] { '@' })[1];
                }
                // Any other subject returns UnitName unchanged.
                return this.signCert.GetType().InvokeMember("UnitName", BindingFlags.GetProperty, null, this.signCert, null).ToString();
            }
            catch (Exception exception)
            {
                this.WriteLog(CABase.LogLevel.Error, "金格获取证书方法出错：" + exception.Message + Environment.NewLine + "详细信息：" + exception.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// Returns the ValidTime property as the engine formats it. No date parsing happens here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                if (this.signCert == null)
                {
                    this.OpenCertSession();
                }
                return this.signCert.GetType().InvokeMember("ValidTime", BindingFlags.GetProperty, null, this.signCert, null).ToString();
            }
            catch (Exception exception)
            {
                this.WriteLog(CABase.LogLevel.Error, "金格获取证书方法出错：" + exception.Message + Environment.NewLine + "详细信息：" + exception.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// The DN argument is ignored; the method always returns the whole SubjectName of the
        /// signing certificate.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertDN(string d)
        {
            try
            {
                if (this.signCert == null)
                {
                    this.OpenCertSession();
                }
                return this.signCert.GetType().InvokeMember("SubjectName", BindingFlags.GetProperty, null, this.signCert, null).ToString();
            }
            catch (Exception exception)
            {
                this.WriteLog(CABase.LogLevel.Error, "金格获取证书方法出错：" + exception.Message + Environment.NewLine + "详细信息：" + exception.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// Returns the signing certificate's Base64 property, selecting the certificate on first
        /// use; "" on any error.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                if (this.signCert == null)
                {
                    this.OpenCertSession();
                }
                return this.signCert.GetType().InvokeMember("Base64", BindingFlags.GetProperty, null, this.signCert, null).ToString();
            }
            catch (Exception exception)
            {
                this.WriteLog(CABase.LogLevel.Error, "金格获取证书方法出错：" + exception.Message + Environment.NewLine + "详细信息：" + exception.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// Signs d with the signing certificate's Base64Sign and returns the Base64 result, or ""
        /// on failure. The order is: make sure a certificate is selected, track its serial number,
        /// prompt for a PIN if none is cached, set the PIN on the certificate object, then sign.
        /// The e argument is not used.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string SignData(string d, short e)
        {
            try
            {
                if (this.signCert == null)
                {
                    this.OpenCertSession();
                }
                // On the very first sign in the process, the current SN is cached and the
                // selection dialog runs once more. The check below then compares against whatever
                // the user picked in that dialog.
                if (CachedCertSN == null)
                {
                    CachedCertSN = this.signCert.GetType().InvokeMember("SN", BindingFlags.GetProperty, null, this.signCert, null).ToString();
                    this.OpenCertSession();
                }
                // If the certificate now selected has a different SN from the cached one, the
                // shared PIN is cleared and the certificate is selected again, so the user is
                // asked for the PIN of the new device. The SN is recached after reselecting.
                if (!string.Equals(CachedCertSN, this.signCert.GetType().InvokeMember("SN", BindingFlags.GetProperty, null, this.signCert, null).ToString()))
                {
                    UserPin = "";
                    this.OpenCertSession();
                    CachedCertSN = this.signCert.GetType().InvokeMember("SN", BindingFlags.GetProperty, null, this.signCert, null).ToString();
                }
                string sleepType = this.signCert.GetType().InvokeMember("SleepType", BindingFlags.GetProperty, null, this.signCert, null).ToString();
                string certType = this.signCert.GetType().InvokeMember("CertType", BindingFlags.GetProperty, null, this.signCert, null).ToString();
                // "." + 0x10 concatenates to ".16", so this compares CertType against the literal
                // ".16". SleepType is compared case-insensitively with "softkey".
                if (sleepType.ToLower().Equals("softkey") && certType.Equals("." + 0x10))
                {
                    IsLegacyCert = true;
                }
                // Modal PIN dialog. Whatever GetPin returns is cached in UserPin for later calls,
                // including an empty string; an empty value makes the next call prompt again.
                if ((UserPin == "") || (UserPin == null))
                {
                    PinDialogs.PinDialog pinDialog = new PinDialogs.PinDialog();
                    pinDialog.ShowDialog();
                    UserPin = pinDialog.GetPin();
                }
                if (this.signCert != null)
                {
                    // HaspPIN must be set before Base64Sign, because the signature call on the
                    // certificate object uses it.
                    this.signCert.GetType().InvokeMember("HaspPIN", BindingFlags.SetProperty, null, this.signCert, new object[] { UserPin });
                }
                try
                {
                    string signature = this.signCert.GetType().InvokeMember("Base64Sign", BindingFlags.InvokeMethod, null, this.signCert, new object[] { d }).ToString();
                    if ((signature != null) && (signature.ToString() != ""))
                    {
                        return signature.ToString();
                    }
                    // An empty signature is treated like a failure: clearing signCert and UserPin
                    // forces a new selection and PIN prompt on the next call.
                    this.signCert = null;
                    UserPin = "";
                    SignSessionOpen = false;
                    return "";
                }
                catch (Exception)
                {
                    // Any exception thrown by the sign call is swallowed here with the same reset.
                    // Only errors before signing reach the outer catch, which logs them.
                    this.signCert = null;
                    UserPin = "";
                    SignSessionOpen = false;
                    return "";
                }
            }
            catch (Exception exception2)
            {
                // The log entry includes the plaintext that was to be signed.
                this.WriteLog(CABase.LogLevel.Error, "金格账号签名方法出错：" + exception2.Message + Environment.NewLine + "详细信息：" + exception2.StackTrace + Environment.NewLine + "待签名明文：" + d);
                return "";
            }
        }


        /// <summary>
        /// Verifies signature i over plaintext d with the current signing certificate's
        /// VerifyP1Signature. The engine result "0" maps to "1" (valid); any other result maps to
        /// "0". The certificate argument e and the remaining parameters are not used. The method
        /// does not select a certificate, so a null signCert throws and yields "0".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerify(string d, string e, string i, short o, string p, short t, short @as)
        {
            try
            {
                if (this.signCert.GetType().InvokeMember("VerifyP1Signature", BindingFlags.InvokeMethod, null, this.signCert, new object[] { i, d }).ToString() == "0")
                {
                    return "1";
                }
                return "0";
            }
            catch (Exception exception)
            {
                this.WriteLog(CABase.LogLevel.Error, "金格验签出错：" + exception.Message + Environment.NewLine + "详细信息：" + exception.StackTrace + Environment.NewLine + "验证的明文：" + d + Environment.NewLine + "待验证的证书：" + e + Environment.NewLine + "待验证的签名：" + i);
                return "0";
            }
        }


        /// <summary>
        /// Sends d, certificate e and signature i to the HTTP endpoint named by the jx9verify_host
        /// app setting. Its return convention is the reverse of DataVerify: "0" means the server
        /// accepted the signature, and "1" means rejection or any error.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string d, string e, string i)
        {
            try
            {
                string outMsg = "";
                string verifyHost = ConfigurationManager.AppSettings["jx9verify_host"];
                // An empty setting returns "0" at once without contacting a server. A missing key
                // gives null, and calling Equals on it throws, so that case is logged and returns
                // "1".
                if (verifyHost.Equals(""))
                {
                    return "0";
                }
                // Parses the certificate from the UTF-8 bytes of e only to read its issuer. A
                // certificate that fails to parse throws, and the call returns "1".
                X509Certificate2 cert = new X509Certificate2(System.Text.Encoding.UTF8.GetBytes(e));
                if (cert.Issuer.Contains("BJCA"))
                {
                    // When the issuer contains this literal, outMsg is sent as "1"; otherwise it
                    // is sent empty.
                    outMsg = "1";
                }
                // Each value is URL-encoded separately, so '+', '/' and '=' in Base64 text survive
                // the form-urlencoded body.
                d = WebUtility.UrlEncode(d);
                e = WebUtility.UrlEncode(e);
                i = WebUtility.UrlEncode(i);
                string data = "type=jx9_sign&p1data=" + d + "&certb64=" + e + "&p1signature=" + i + "&outMsg=" + outMsg;
                string response = PostHttpRequest(verifyHost, data);
                // Both conditions must hold: the response must contain a "0" and this success
                // text. Anything else, including an empty body, returns "1".
                if (response.Contains("0") && response.Contains("验证签名正确"))
                {
                    return "0";
                }
                return "1";
            }
            catch (System.Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "金格验签出错：" + ex.Message + Environment.NewLine + "详细信息：" + ex.StackTrace);
                return "1";
            }
        }

        /// <summary>
        /// Posts strParams as a form-urlencoded UTF-8 body and returns the response body decoded as
        /// UTF-8. WebRequest's 5000 ms timeout applies. Network and HTTP errors are rethrown
        /// unchanged to the caller; DataVerifyOnServer catches them.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string PostHttpRequest(string url, string strParams)
        {
            string content = string.Empty;

            try
            {
                WebRequest req = WebRequest.Create(url);
                req.Method = "POST";
                req.Timeout = 5000;
                req.ContentType = "application/x-www-form-urlencoded";
                byte[] bytesToPost = Encoding.UTF8.GetBytes(strParams);
                Stream outstream = null;

                // An empty or null body sends no request stream, so the POST goes out with no
                // content.
                if (!string.IsNullOrEmpty(strParams))
                {
                    outstream = req.GetRequestStream();
                    outstream.Write(bytesToPost, 0, bytesToPost.Length);
                    outstream.Close();
                }

                //获取responce
                Stream responseStream = req.GetResponse().GetResponseStream();
                StreamReader codeReader = new StreamReader(responseStream, Encoding.UTF8);
                content = codeReader.ReadToEnd();

                codeReader.Close();
                codeReader.Dispose();
                if (outstream != null)
                {
                    outstream.Dispose();
                }
                responseStream.Close();
                responseStream.Dispose();
            }
            catch (Exception)
            {
                throw;
            }
            return content;
        }



        /// <summary>
        /// Returns the encryption certificate's Base64 property, selecting that certificate first
        /// if needed. Returns "" on any error, including a failed selection.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                if (this.encryptCert == null)
                {
                    this.OpenDeviceSession();
                }
                return this.encryptCert.GetType().InvokeMember("Base64", BindingFlags.GetProperty, null, this.encryptCert, new object[0]).ToString();
            }
            catch (Exception exception)
            {
                this.WriteLog(CABase.LogLevel.Error, "金格获取证书方法出错：" + exception.Message + Environment.NewLine + "详细信息：" + exception.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// Decrypts d with the encryption certificate. If path e is an existing file, its content
        /// is treated as an encrypted P7 envelope; otherwise the certificate decrypts d directly.
        /// Both paths return "" on error, and the path is written to the visible log.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string d, string e)
        {
            this.ShowLog("当前加密文件路径:" + e);
            string decrypted;
            if (File.Exists(e))
            {
                if (this.encryptCert == null)
                {
                    this.OpenDeviceSession();
                }
                // Strips the BEGIN/END ENCRYPTED DATA markers and keeps the text between them,
                // including any line breaks.
                string encryptedData = File.ReadAllText(e).Replace("-----BEGIN ENCRYPTED DATA-----", "").Replace("-----END ENCRYPTED DATA-----", "");
                this.ShowLog("当前加密文件内容:" + encryptedData);
                encryptedData = encryptedData.Replace("", "");
                encryptedData = encryptedData.Replace("", "");
                try
                {
                    // An empty body makes the method select the encryption certificate again and
                    // reread the same file.
                    if ((encryptedData == "") || (encryptedData == null))
                    {
                        this.OpenDeviceSession();
                        encryptedData = File.ReadAllText(e).Replace("-----BEGIN ENCRYPTED DATA-----", "").Replace("-----END ENCRYPTED DATA-----", "");
                    }
                    this.ShowLog("当前加密文件内容:" + encryptedData);
                    // These engine settings match OpenDeviceSession, and they are set before
                    // ParseP7Data is called on the engine.
                    this.certEngine.GetType().InvokeMember("SleepType", BindingFlags.SetProperty, null, this.certEngine, new object[] { 1 });
                    this.certEngine.GetType().InvokeMember("CertType", BindingFlags.SetProperty, null, this.certEngine, new object[] { 0x10 });
                    this.certEngine.GetType().InvokeMember("DialogTitle", BindingFlags.SetProperty, null, this.certEngine, new object[] { "请选择加密证书" });
                    object p7Data = this.certEngine.GetType().InvokeMember("ParseP7Data", BindingFlags.InvokeMethod, null, this.certEngine, new object[] { encryptedData });
                    // DecryptToStr is called on the parsed P7 object, not on encryptCert, and d is
                    // passed as its argument.
                    decrypted = p7Data.GetType().InvokeMember("DecryptToStr", BindingFlags.InvokeMethod, null, p7Data, new object[] { d }).ToString();
                }
                catch (Exception exception)
                {
                    this.WriteLog(CABase.LogLevel.Error, "金格解密方法出错：" + exception.Message + Environment.NewLine + "详细信息：" + exception.StackTrace);
                    decrypted = "";
                }
            }
            else
            {
                try
                {
                    if (this.encryptCert == null)
                    {
                        this.OpenDeviceSession();
                    }
                    // The SN value is not kept. If encryptCert is still null after the selection
                    // attempt, this line throws, and the catch returns "".
                    this.encryptCert.GetType().InvokeMember("SN", BindingFlags.GetProperty, null, this.encryptCert, new object[0]).ToString();
                    decrypted = this.encryptCert.GetType().InvokeMember("DecryptToStr", BindingFlags.InvokeMethod, null, this.encryptCert, new object[] { d }).ToString();
                }
                catch (Exception exception2)
                {
                    this.WriteLog(CABase.LogLevel.Error, "金格解密方法出错：" + exception2.Message + Environment.NewLine + "详细信息：" + exception2.StackTrace);
                    decrypted = "";
                }
            }
            return decrypted;
        }


        /// <summary>
        /// Decrypts d with the encryption certificate and returns the plaintext string. It uses the
        /// same SN caching, soft-key flag and PIN prompt as SignData, but with CachedDecryptSN and
        /// OpenDeviceSession. Only the final block is inside a try, so failures before it (for
        /// example a null engine, or encryptCert still null when SN is read) throw to the caller.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string d)
        {
            if (this.encryptCert == null)
            {
                this.OpenDeviceSession();
            }
            // The first decryption in the process caches the SN and then shows the selection
            // dialog again, like the first SignData.
            if (CachedDecryptSN == null)
            {
                CachedDecryptSN = this.encryptCert.GetType().InvokeMember("SN", BindingFlags.GetProperty, null, this.encryptCert, null).ToString();
                this.OpenDeviceSession();
            }
            // A different certificate clears the shared PIN, so the PIN dialog below opens for the
            // new device.
            if (!string.Equals(CachedDecryptSN, this.encryptCert.GetType().InvokeMember("SN", BindingFlags.GetProperty, null, this.encryptCert, null).ToString()))
            {
                UserPin = "";
                this.OpenDeviceSession();
                CachedDecryptSN = this.encryptCert.GetType().InvokeMember("SN", BindingFlags.GetProperty, null, this.encryptCert, null).ToString();
            }
            string sleepType = this.encryptCert.GetType().InvokeMember("SleepType", BindingFlags.GetProperty, null, this.encryptCert, null).ToString();
            string certType = this.encryptCert.GetType().InvokeMember("CertType", BindingFlags.GetProperty, null, this.encryptCert, null).ToString();
            if (sleepType.ToLower().Equals("softkey") && certType.Equals("." + 0x10))
            {
                IsLegacyCert = true;
            }
            if ((UserPin == "") || (UserPin == null))
            {
                PinDialogs.PinDialog pinDialog = new PinDialogs.PinDialog();
                pinDialog.ShowDialog();
                UserPin = pinDialog.GetPin();
            }
            // GetCertEncrypt runs OpenDeviceSession when encryptCert is null; its Base64 result is
            // discarded.
            if (this.encryptCert == null)
            {
                this.GetCertEncrypt();
            }
            if (this.encryptCert != null)
            {
                this.encryptCert.GetType().InvokeMember("HaspPIN", BindingFlags.SetProperty, null, this.encryptCert, new object[] { UserPin });
            }
            try
            {
                this.encryptCert.GetType().InvokeMember("SN", BindingFlags.GetProperty, null, this.encryptCert, new object[0]).ToString();
                // SleepType is set to 1 on the certificate object right before decrypting.
                this.encryptCert.GetType().InvokeMember("SleepType", BindingFlags.SetProperty, null, this.encryptCert, new object[] { 1 });
                object decrypted = this.encryptCert.GetType().InvokeMember("DecryptToStr", BindingFlags.InvokeMethod, null, this.encryptCert, new object[] { d });
                // A non-empty result is returned directly. An empty result falls through to a
                // single retry with a fresh selection.
                if ((decrypted != null) && (decrypted.ToString() != ""))
                {
                    return decrypted.ToString();
                }
                // The PIN is cleared, but the certificate chosen below has no HaspPIN set before
                // DecryptToStr is called again.
                this.encryptCert = null;
                UserPin = "";
                this.certEngine.GetType().InvokeMember("SleepType", BindingFlags.SetProperty, null, this.certEngine, new object[] { 1 });
                this.certEngine.GetType().InvokeMember("CertType", BindingFlags.SetProperty, null, this.certEngine, new object[] { 0x10 });
                this.certEngine.GetType().InvokeMember("DialogTitle", BindingFlags.SetProperty, null, this.certEngine, new object[] { "请选择加密签章证书" });
                this.certEngine.GetType().InvokeMember("SelectCert", BindingFlags.InvokeMethod, null, this.certEngine, null);
                // ObjectAdditional(0) is taken without checking ErrorCode, so a cancelled
                // selection leads to an exception, and the catch returns "".
                this.encryptCert = this.certEngine.GetType().InvokeMember("ObjectAdditional", BindingFlags.InvokeMethod, null, this.certEngine, new object[] { 0 });
                return this.encryptCert.GetType().InvokeMember("DecryptToStr", BindingFlags.InvokeMethod, null, this.encryptCert, new object[] { d }).ToString();
            }
            catch (Exception)
            {
                // Any exception in the decrypt block is swallowed: the shared PIN is cleared,
                // DecryptSessionOpen becomes false, and the method returns "".
                this.signCert = null;
                UserPin = "";
                DecryptSessionOpen = false;
                return "";
            }
        }


        /// <summary>
        /// Returns JavaScript lines that use document.writeln to emit hidden inputs, version divs
        /// and ActiveX OBJECT tags. Both branches produce the same lines except for the TrustPDFObj
        /// tag: with UseCustomLayOut it has no codebase attribute, and otherwise it points at a
        /// download URL.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder builder = new StringBuilder();
            if (this.UseCustomLayOut)
            {
                builder.AppendLine("    document.writeln(\"<INPUT  type=\\\"hidden\\\" id=\\\"EpWsObj4Wps\\\" name=\\\"EpWsObj4Wps\\\">\");");
                builder.AppendLine("    document.writeln(\"<INPUT  type=\\\"hidden\\\" id=\\\"EpWsPdfObj1\\\" name=\\\"EpWsPdfObj1\\\">\");");
                builder.AppendLine("    document.writeln(\"<div id=\\\"AlvorioCaVersion\\\"></div>\");");
                builder.AppendLine("    document.writeln(\"<INPUT runat=\\\"server\\\"	type=\\\"hidden\\\" id=\\\"EpWsDwObj\\\" name=\\\"EpWsDwObj\\\" >\");");
                builder.AppendLine("    document.writeln(\"<INPUT runat=\\\"server\\\" type=\\\"hidden\\\" id=\\\"EpWsPdfDwObj\\\" name=\\\"EpWsPdfDwObj\\\">\");");
                builder.AppendLine("    document.writeln(\"<INPUT runat=\\\"server\\\" type=\\\"hidden\\\" id=\\\"EpWsPdfObj\\\" name=\\\"EpWsPdfObj\\\">\");");
                builder.AppendLine("    document.writeln(\"<INPUT  type=\\\"hidden\\\" id=\\\"EpWsObj\\\" name=\\\"EpWsObj\\\">\");");
                builder.AppendLine("    document.writeln(\"<div id=\\\"mfwebversion\\\"></div>\");");
                builder.AppendLine("    document.writeln(\"<OBJECT id=\\\"AlvorioTpsObj\\\" classid=\\\"clsid:3167e3ce-5ce1-42f6-95e0-6002df813a35\\\" width=\\\"0\\\" height=\\\"0\\\">\");");
                builder.AppendLine("    document.writeln(\"        <PARAM NAME=\\\"_Version\\\" VALUE=\\\"65536\\\">\");");
                builder.AppendLine("    document.writeln(\"        <PARAM NAME=\\\"_ExtentX\\\" VALUE=\\\"2646\\\">\");");
                builder.AppendLine("    document.writeln(\"        <PARAM NAME=\\\"_ExtentY\\\" VALUE=\\\"1323\\\">\");");
                builder.AppendLine("    document.writeln(\"        <PARAM NAME=\\\"_StockProps\\\" VALUE=\\\"0\\\">\");");
                // The value 117 is CAType()'s 0x75, so the page control and this provider use the
                // same CA type.
                builder.AppendLine("    document.writeln(\"        <PARAM NAME=\\\"CAInterface\\\" VALUE=\\\"117\\\">\");");
                builder.AppendLine("    document.writeln(\"        <PARAM NAME=\\\"Debug\\\" VALUE=\\\"0\\\">\");");
                builder.AppendLine("    document.writeln(\"        <PARAM NAME=\\\"Encode\\\" VALUE=\\\"utf-16\\\">\");");
                builder.AppendLine("    document.writeln(\"</OBJECT>\");");
                builder.AppendLine("    document.writeln(\"<OBJECT id=\\\"TrustPDFObj\\\" classid=\\\"clsid:880ECE5D-23DD-4E50-AA3D-6519BBFA40F6\\\" width=\\\"0\\\" height=\\\"0\\\">\");");
                builder.AppendLine("    document.writeln(\"</OBJECT>\");");
                builder.AppendLine("    document.writeln(\"<OBJECT id=\\\"SEALOBJ\\\" classid=\\\"clsid:965F596B-A72B-41A2-B3FA-E06E346301EF\\\" codebase=\\\"../AlvorioTrustPDF.ocx#version=1,0,2,8\\\" width=\\\"0\\\" height=\\\"0\\\">\");");
                builder.AppendLine("    document.writeln(\"</object>\");");
                builder.AppendLine("    document.writeln(\"<OBJECT id=\\\"SealSurve\\\" classid=\\\"clsid:B08BD69D-58A4-4EAB-A815-9F9F30EEAA4F\\\" codebase=\\\"../AlvorioTrustPDF.ocx#version=1,0,2,8\\\" width=\\\"0\\\" height=\\\"0\\\">\");");
                builder.AppendLine("    document.writeln(\"</object>\");");
                builder.AppendLine("    document.writeln(\"<OBJECT id=\\\"SealSurveyObj\\\" classid=\\\"clsid:B08BD69D-58A4-4EAB-A815-9F9F30EEAA4F\\\" codebase=\\\"../AlvorioTrustPDF.ocx#version=1,0,2,8\\\" width=\\\"0\\\" height=\\\"0\\\">\");");
                builder.AppendLine("    document.writeln(\"</object>\");");
                builder.AppendLine("    document.writeln(\"<div id=\\\"ar_version\\\"></div>\");");
            }
            else
            {
                builder.AppendLine("    document.writeln(\"<INPUT  type=\\\"hidden\\\" id=\\\"EpWsObj4Wps\\\" name=\\\"EpWsObj4Wps\\\">\");");
                builder.AppendLine("    document.writeln(\"<INPUT  type=\\\"hidden\\\" id=\\\"EpWsPdfObj1\\\" name=\\\"EpWsPdfObj1\\\">\");");
                builder.AppendLine("    document.writeln(\"<div id=\\\"AlvorioCaVersion\\\"></div>\");");
                builder.AppendLine("    document.writeln(\"<INPUT runat=\\\"server\\\"	type=\\\"hidden\\\" id=\\\"EpWsDwObj\\\" name=\\\"EpWsDwObj\\\" >\");");
                builder.AppendLine("    document.writeln(\"<INPUT runat=\\\"server\\\" type=\\\"hidden\\\" id=\\\"EpWsPdfDwObj\\\" name=\\\"EpWsPdfDwObj\\\">\");");
                builder.AppendLine("    document.writeln(\"<INPUT runat=\\\"server\\\" type=\\\"hidden\\\" id=\\\"EpWsPdfObj\\\" name=\\\"EpWsPdfObj\\\">\");");
                builder.AppendLine("    document.writeln(\"<INPUT  type=\\\"hidden\\\" id=\\\"EpWsObj\\\" name=\\\"EpWsObj\\\">\");");
                builder.AppendLine("    document.writeln(\"<div id=\\\"mfwebversion\\\"></div>\");");
                builder.AppendLine("    document.writeln(\"<OBJECT id=\\\"AlvorioTpsObj\\\" classid=\\\"clsid:3167e3ce-5ce1-42f6-95e0-6002df813a35\\\" width=\\\"0\\\" height=\\\"0\\\">\");");
                builder.AppendLine("    document.writeln(\"        <PARAM NAME=\\\"_Version\\\" VALUE=\\\"65536\\\">\");");
                builder.AppendLine("    document.writeln(\"        <PARAM NAME=\\\"_ExtentX\\\" VALUE=\\\"2646\\\">\");");
                builder.AppendLine("    document.writeln(\"        <PARAM NAME=\\\"_ExtentY\\\" VALUE=\\\"1323\\\">\");");
                builder.AppendLine("    document.writeln(\"        <PARAM NAME=\\\"_StockProps\\\" VALUE=\\\"0\\\">\");");
                builder.AppendLine("    document.writeln(\"        <PARAM NAME=\\\"CAInterface\\\" VALUE=\\\"117\\\">\");");
                builder.AppendLine("    document.writeln(\"        <PARAM NAME=\\\"Debug\\\" VALUE=\\\"0\\\">\");");
                builder.AppendLine("    document.writeln(\"        <PARAM NAME=\\\"Encode\\\" VALUE=\\\"utf-16\\\">\");");
                builder.AppendLine("    document.writeln(\"</OBJECT>\");");
                builder.AppendLine("    document.writeln(\"<OBJECT id=\\\"TrustPDFObj\\\" classid=\\\"clsid:880ECE5D-23DD-4E50-AA3D-6519BBFA40F6\\\" codebase=\\\"/Alvorio/JST/EPPrintControl_Gd.exe#version=1,0,0,7\\\" width=\\\"0\\\" height=\\\"0\\\">\");");
                builder.AppendLine("    document.writeln(\"</OBJECT>\");");
                builder.AppendLine("    document.writeln(\"<OBJECT id=\\\"SEALOBJ\\\" classid=\\\"clsid:965F596B-A72B-41A2-B3FA-E06E346301EF\\\" codebase=\\\"../AlvorioTrustPDF.ocx#version=1,0,2,8\\\" width=\\\"0\\\" height=\\\"0\\\">\");");
                builder.AppendLine("    document.writeln(\"</object>\");");
                builder.AppendLine("    document.writeln(\"<OBJECT id=\\\"SealSurve\\\" classid=\\\"clsid:B08BD69D-58A4-4EAB-A815-9F9F30EEAA4F\\\" codebase=\\\"../AlvorioTrustPDF.ocx#version=1,0,2,8\\\" width=\\\"0\\\" height=\\\"0\\\">\");");
                builder.AppendLine("    document.writeln(\"</object>\");");
                builder.AppendLine("    document.writeln(\"<OBJECT id=\\\"SealSurveyObj\\\" classid=\\\"clsid:B08BD69D-58A4-4EAB-A815-9F9F30EEAA4F\\\" codebase=\\\"../AlvorioTrustPDF.ocx#version=1,0,2,8\\\" width=\\\"0\\\" height=\\\"0\\\">\");");
                builder.AppendLine("    document.writeln(\"</object>\");");
                builder.AppendLine("    document.writeln(\"<div id=\\\"ar_version\\\"></div>\");");
            }
            return builder;
        }

        /// <summary>
        /// Returns two OBJECT tags with the same CLSID and codebase, differing only in their IDs.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder builder = new StringBuilder();

            builder.AppendLine("        <OBJECT classid=\"clsid:FA4ADBF5-9C16-4F18-B5E6-476B5216C397\" codebase=\"/Alvorio/OCX/EpTGManager.exe#version=1,0,0,1\" width=\"0\" height=\"0\" ID='jinge'>\r\n                    </OBJECT>\r\n					<OBJECT classid=\"clsid:FA4ADBF5-9C16-4F18-B5E6-476B5216C397\" codebase=\"/Alvorio/OCX/EpTGManager.exe#version=1,0,0,1\" width=\"0\" height=\"0\" ID='jingeRsa'>\r\n                    </OBJECT>");
            return builder;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            // This provider contributes no extra script for this hook, so the caller receives an
            // empty builder.
            return new StringBuilder();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            // Returns the constant "20" as a string, regardless of the selected certificates.
            return "20";
        }

        /// <summary>
        /// Checks PIN d by creating a new COM engine, selecting both certificates, setting d on
        /// them and signing a fixed test string. Returns 1 if a non-empty signature comes back, 0
        /// if it is empty, and 2 on any exception (wrong PIN, cancelled selection, missing engine).
        /// Engine creation happens outside the try, so a failure there throws to the caller.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string d)
        {
            Type certEngineType = Type.GetTypeFromCLSID(new Guid("{0A95950C-D0B5-41C4-8B7C-BBA45AC98D8C}"));
            this.certEngine = Activator.CreateInstance(certEngineType);
            try
            {
                // The PIN is cached before it is tested and stays cached even when the test fails,
                // so later SignData and GetDecryptSK calls skip the dialog.
                UserPin = d;
                this.OpenCertSession();
                this.OpenDeviceSession();
                this.signCert.GetType().InvokeMember("HaspPIN", BindingFlags.SetProperty, null, this.signCert, new object[] { d });
                this.signCert.GetType().InvokeMember("SleepType", BindingFlags.SetProperty, null, this.signCert, new object[] { 1 });
                // The PIN is set on the encryption certificate too, although only the signing
                // certificate is used for the test.
                this.encryptCert.GetType().InvokeMember("HaspPIN", BindingFlags.SetProperty, null, this.encryptCert, new object[] { d });
                object signature = this.signCert.GetType().InvokeMember("Base64Sign", BindingFlags.InvokeMethod, null, this.signCert, new object[] { "⑴están pulsados therechoquelassiete hanpulsado el botón bB³ban pro引³" });
                if ((signature == null) || (signature.ToString() == ""))
                {
                    return 0;
                }
                return 1;
            }
            catch (Exception exception)
            {
                this.WriteLog(CABase.LogLevel.Error, "金格验证pin码方法出错：" + exception.Message + Environment.NewLine + "详细信息：" + exception.StackTrace);
                return 2;
            }
        }


        /// <summary>
        /// Returns the constant 1; no certificate is inspected.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            return 1;
        }


        /// <summary>
        /// Returns a device/key identifier from a temporary engine instance, or "" with a message
        /// box on failure.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            string keyId = "";
            // The finally block restores this reference only when it was non-null. If there was no
            // engine before the call, the temporary one stays in certEngine.
            object previousEngine = this.certEngine;
            try
            {
                Type certEngineType = Type.GetTypeFromCLSID(new Guid("{0A95950C-D0B5-41C4-8B7C-BBA45AC98D8C}"));
                this.certEngine = Activator.CreateInstance(certEngineType);
                this.certEngine.GetType().InvokeMember("SleepType", BindingFlags.SetProperty, null, this.certEngine, new object[] { 1 });
                // The signing certificate is selected through the temporary engine when none is
                // chosen yet, and it stays in signCert after the engine is restored.
                if (this.signCert == null)
                {
                    this.OpenCertSession();
                }
                try
                {
                    // CertType 2 is tried first and CertType 1 only if it returns an empty ID. A
                    // null return from EnumChildKey throws on ToString and switches to the
                    // EnumEpKeyID fallback below.
                    this.certEngine.GetType().InvokeMember("CertType", BindingFlags.SetProperty, null, this.certEngine, new object[] { 2 });
                    keyId = this.certEngine.GetType().InvokeMember("EnumChildKey", BindingFlags.InvokeMethod, null, this.certEngine, null).ToString();
                    if ((keyId == null) || (keyId == ""))
                    {
                        this.certEngine.GetType().InvokeMember("CertType", BindingFlags.SetProperty, null, this.certEngine, new object[] { 1 });
                        keyId = this.certEngine.GetType().InvokeMember("EnumChildKey", BindingFlags.InvokeMethod, null, this.certEngine, null).ToString();
                    }
                }
                catch (Exception)
                {
                    // The fallback uses the same 2-then-1 order with EnumEpKeyID. An exception
                    // here reaches the outer catch.
                    this.certEngine.GetType().InvokeMember("CertType", BindingFlags.SetProperty, null, this.certEngine, new object[] { 2 });
                    keyId = this.certEngine.GetType().InvokeMember("EnumEpKeyID", BindingFlags.InvokeMethod, null, this.certEngine, null).ToString();
                    if ((keyId == null) || (keyId == ""))
                    {
                        this.certEngine.GetType().InvokeMember("CertType", BindingFlags.SetProperty, null, this.certEngine, new object[] { 1 });
                        keyId = this.certEngine.GetType().InvokeMember("EnumEpKeyID", BindingFlags.InvokeMethod, null, this.certEngine, null).ToString();
                    }
                }
                return keyId;
            }
            catch (Exception exception2)
            {
                this.WriteLog(CABase.LogLevel.Error, "金格获取设备编号方法出错：" + exception2.Message + Environment.NewLine + "详细信息：" + exception2.StackTrace);
                MessageBox.Show("版本不支持");
                return "";
            }
            finally
            {
                if (previousEngine != null)
                {
                    this.certEngine = previousEngine;
                }
            }
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string CheckCert()
        {
            // Always reports "1", whatever certificate is selected.
            return "1";
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // Returns a new dictionary on each call, so callers may change it without affecting
            // later results.
            return new Dictionary<string, string>
            {
                { "C1", "JG" },
                { "C2", "金格" },
                { "C5", "0" }
            };
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public CaCertificateProvider3()
        {
            // The ProgIDs are fixed here and never changed; GetProgID returns this same array
            // instance.
            this.progIds = new string[] { "TpsOcx.TrustCntrl", "TpsDocx.TDocCntrl", "TpsSsvrOcx.TrustDocCntrl" };
        }
    }
}
