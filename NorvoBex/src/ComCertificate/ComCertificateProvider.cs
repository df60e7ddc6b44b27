/*
 * Wraps a COM certificate control, created from a fixed CLSID, behind the CommonCA overrides so
 * the host can read key and certificate data, sign and verify data, and recover seal keys. Most
 * methods call a control member by name through late-bound InvokeMember and turn the result into a
 * string; failures are usually logged with ShowLog and reported as "" or "0". The shared instance
 * lives in certControl, which CAInit (or GetDeviceNum, lazily) fills and CAClose clears, so CAInit
 * must succeed before the other control-based methods are used. currentCert caches the identifier
 * from FetchCertSerial: CertInit empties it and the certificate getters refill it on demand. The
 * remaining overrides return fixed values or build HTML and JavaScript for a browser page that
 * uses the same control by its CLSID.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using CaContracts;
using NorvoBex;
using NorvoBex.PHIDService;

namespace ComCertificate
{
    /// <summary>
    /// 证书认证类。如果不是证书认证请离开。
    /// </summary>
    class ComCertificateProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Returned as is by GetProgID; the constructor fills it with a single entry.
        /// </summary>
        private string[] progIds;
        /// <summary>
        /// Late-bound COM instance shared by most methods; it is null before CAInit, after CAClose,
        /// or when creation failed.
        /// </summary>
        private object certControl;
        /// <summary>
        /// Cached certificate identifier, passed as the first argument to GetCertProperty and
        /// GetCertTimeInfo; an empty value means the next getter calls FetchCertSerial again.
        /// </summary>
        private string currentCert;

        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        public ComCertificateProvider()
        {
            // Only reported to the host; CAInit creates the control from its CLSID, not from this
            // ProgID string.
            progIds = new string[] { "Signtoolctl.SignatureCtl.2" };
            currentCert = "";
        }

		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAType()
        {
            // The same constant is returned on every call; no control call is made.
            return 133;//证书认证
        }

        /// <summary>
        ///加载object Signtoolctl.SignatureCtl.2
        /// </summary>
		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		public override String[] GetProgID()
        {
            // Returns the field's array itself, so a caller that changes an element changes what
            // every later call returns.
            return progIds;
        }


        /// <summary>
        ///object Signtoolctl.SignatureCtl.2
        /// </summary>
		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAInit(int nullval)
        {
            try
            {
                // CreateInstance throws when the class cannot be created, and the catch below
                // turns that into a logged 0.
                Type axType = Type.GetTypeFromCLSID(new Guid("F8633F60-9035-11d5-B6A0-005004418AF4"));
                this.certControl = Activator.CreateInstance(axType);
                // Returns 1 on success and 0 on failure; certControl is assigned only after
                // creation succeeds.
                return 1;
            }
            catch (Exception err)
            {
                this.ShowLog("加载object Signtoolctl.SignatureCtl.2出错：" + err.Message + Environment.NewLine + "    " + err.StackTrace);
                return 0;
            }
        }

		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		public override void CAClose()
        {
            // Only clears the field and calls nothing on the control. Afterwards GetDeviceNum
            // recreates it, while the other control-based methods fail until CAInit runs again.
            certControl = null;
        }

        /// <summary>
        /// 获取加密锁序列号。
        /// </summary>
        /// <returns>加密锁序列号。</returns>
		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		public override String GetDeviceNum()
        {
            try
            {
                // Lazy creation lets the device number be read even when CAInit was never called.
                if (certControl == null)
                {
                    Type axType = Type.GetTypeFromCLSID(new Guid("F8633F60-9035-11d5-B6A0-005004418AF4"));
                    this.certControl = Activator.CreateInstance(axType);
                }
                // Every failure, including a null result whose ToString throws, becomes "" with
                // nothing logged.
                return certControl.GetType().InvokeMember("GetDeviceNum", BindingFlags.InvokeMethod, null, certControl, new object[] { }).ToString();
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// 获取KEY状态。
        /// </summary>
        /// <returns>KEY状态。与产商名称、KEY序列号和证书产生时间有关</returns>
		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		public override String CheckKey()
        {
            // Has no try and no null check, so an unset control or an error from the control
            // reaches the caller.
            return certControl.GetType().InvokeMember("CheckKey", BindingFlags.InvokeMethod, null, certControl, new object[] { }).ToString();
        }
        /// <summary>
        /// 初始化证书控件。
        /// </summary>
        /// <param name="Type">类型。如1</param>
        /// <returns>调用成功为1，否则为0。</returns>
		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		public override int CertInit(int Type, String ctype, String policy)
        {
            try
            {
                // Clearing the cache makes the next certificate getter fetch the identifier again
                // from the reinitialized control.
                this.currentCert = "";
                // The Type, ctype and policy parameters are not used; the control always receives
                // 1. Any result other than the text "0" counts as opened, so "1" or "-1" both lead
                // to a return of 1.
                bool getIsOpen = certControl.GetType().InvokeMember("CertInit", BindingFlags.InvokeMethod, null, certControl, new object[] { 1 }).ToString().ToString() != "0";
                if (getIsOpen) return 1;
                // When CertInit answered "0", AxRelease is called on the control before 0 is
                // returned.
                certControl.GetType().InvokeMember("AxRelease", BindingFlags.InvokeMethod, null, certControl, new object[] { });
                return 0;
            }
            catch (Exception err)
            {
                this.ShowLog("启动Keylib.CERTCTRL.1对象，并初始化发生异常：" + err.Message + Environment.NewLine + "    " + err.StackTrace);
                return 0;
            }
        }
        /// <summary>
        ///获取当前证书标识。
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		public string FetchCertSerial()
        {
            // CheckCert runs first and its result is discarded; the GetCertList result becomes the
            // identifier. Nothing is caught here, so callers handle the exceptions.
            certControl.GetType().InvokeMember("CheckCert", BindingFlags.InvokeMethod, null, certControl, new object[] { });
            return certControl.GetType().InvokeMember("GetCertList", BindingFlags.InvokeMethod, null, certControl, new object[] { }).ToString();
        }
        /// <summary>
        /// 获取证书序列号。
        /// </summary>
        /// <returns>证书序列号。</returns>
		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		public override String GetCertSN()
        {
            try
            {
                // Fills the cache on first use; the cached value is then reused until CertInit
                // clears it.
                if (String.IsNullOrEmpty(this.currentCert))
                {
                    this.currentCert = FetchCertSerial();
                }
                // Property index 2 is passed with the identifier, in the same call shape GetCertDN
                // uses with 7.
                return certControl.GetType().InvokeMember("GetCertProperty", BindingFlags.InvokeMethod, null, certControl, new object[] { this.currentCert, 2 }).ToString();
            }
            catch (Exception err)
            {
                this.ShowLog("从GetCertSN获取证书序列号发生异常：" + err.Message + Environment.NewLine + "    " + err.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书单位名称 
        /// </summary>
		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		public override String GetCertUnitName()
        {
            // This cache fill sits outside the try, so an exception from FetchCertSerial reaches
            // the caller instead of being logged.
            if (String.IsNullOrEmpty(this.currentCert))
            {
                this.currentCert = FetchCertSerial();
            }
            try
            {
                // Returns whatever the control gives for the "CertEndTime" key of the current
                // certificate.
                return certControl.GetType().InvokeMember("GetCertTimeInfo", BindingFlags.InvokeMethod, null, certControl, new object[] { this.currentCert, "CertEndTime" }).ToString();
            }
            catch (Exception err)
            {
                this.ShowLog("GetCertUnitName获取证书单位名称发生异常：" + err.Message + Environment.NewLine + "    " + err.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书有效期 
        /// </summary>
		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		public override String GetCertValidDate()
        {
            try
            {
                if (String.IsNullOrEmpty(this.currentCert))
                {
                    this.currentCert = FetchCertSerial();
                }
                // Returns whatever the control gives for the "CertStartTime" key of the current
                // certificate.
                return certControl.GetType().InvokeMember("GetCertTimeInfo", BindingFlags.InvokeMethod, null, certControl, new object[] { this.currentCert, "CertStartTime" }).ToString();
            }
            catch (Exception err)
            {
                this.ShowLog("GetCertValidDate获取证书单位名称发生异常：" + err.Message + Environment.NewLine + "    " + err.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书DN值。
        /// </summary>
        /// <returns>证书DN值。</returns>
		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		public override String GetCertDN(String ctl)
        {
            try
            {
                if (String.IsNullOrEmpty(this.currentCert))
                {
                    this.currentCert = FetchCertSerial();
                }
                // The ctl parameter is not used; the value comes from property index 7 of the
                // cached certificate.
                return certControl.GetType().InvokeMember("GetCertProperty", BindingFlags.InvokeMethod, null, certControl, new object[] { this.currentCert, 7 }).ToString();
            }
            catch (Exception err)
            {
                this.ShowLog("从GetCertDN获取证书DN值发生异常：" + err.Message + Environment.NewLine + "    " + err.StackTrace);
                return "";
            }
        }

 

        /// <summary>
        /// 获取证书内容。
        /// </summary>
        /// <returns>证书内容。</returns>
		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		public override String GetCertConext()
        {
            try
            {
                // Needs no certificate identifier, so the cache is neither read nor filled.
                return certControl.GetType().InvokeMember("GetCertContent", BindingFlags.InvokeMethod, null, certControl, new object[] { }).ToString();
            }
            catch (Exception err)
            {
                this.ShowLog("从GetCertConext获取证书内容发生异常：" + err.Message + Environment.NewLine + "    " + err.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 数据签名；p7签名整包
        /// </summary>
		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		public override String SignData(String data, short hashAlgo)
        {
            try
            {
                // The hashAlgo parameter is ignored and the same constant goes to the control on
                // every call; on failure the log includes the original data.
                return certControl.GetType().InvokeMember("SignData", BindingFlags.InvokeMethod, null, certControl, new object[] { data, 0x83ec }).ToString();
            }
            catch (Exception err)
            {
                this.ShowLog("对数据签名发生异常：" + err.Message + Environment.NewLine + "    " + err.StackTrace + "  原文：" + data);
                return "";
            }
        }

        /// <summary>
        ///验证签名数据合法性,仅限P7数据。
        /// </summary>
        /// <param name="InData">源数据</param>
        /// <param name="SignData">签名数据</param>
        /// <param name="CertificateData">证书数据（可选）</param>
        /// <returns>字符串联。返回“有效”表示合法；否则非法。</returns>
		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		public override String DataVerify(String InData, String SignData, String CertificateData, short hashAlgo, String verifyFlag, short orgSubjectDNFormat, short outSubjectDNFormat)
        {
            try
            {
                // The signature goes first, then the original data, the certificate and the same
                // constant SignData uses. A result that is not numeric makes Convert throw, which
                // the catch turns into "0".
                int re = Convert.ToInt32(certControl.GetType().InvokeMember("VerifyPKCS7SignString",
                    BindingFlags.InvokeMethod, null, certControl,
                    new object[] { SignData, InData, CertificateData, 0x83ec }));
                // Only an exact 1 gives "有效"; 0, -1 or any other number gives "0".
                if (re == 1)
                {
                    return "有效";
                }
                return "0";
            }
            catch (Exception err)
            {
                // The log records all three inputs so the failed check can be reproduced.
                this.ShowLog("验证签名数据合法性发生异常：" + err.Message + Environment.NewLine + "    " + err.StackTrace + "  原文：" + InData + "  签名信息：" + SignData +"  数字证书："+ CertificateData);
                return "0";
            }
        }

        /// <summary>
        ///在服务器端验证签名数据合法性,仅限p1数据。已过期
        /// </summary>
		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		public override String DataVerifyOnServer(String OriginData, String CertBase64String, String SignData)
        {
            try
            {
                // Always answers "0", the same value DataVerify uses for a signature that did not
                // verify; the control is not called.
                return "0";
            }
            catch (Exception err)
            {
                this.WriteLog(CABase.LogLevel.Error, "验证签名数据合法性：" + err.Message + Environment.NewLine + "    " + err.StackTrace);
                return "有效";
            }
        }

        /// <summary>
        /// 获取加密证书的内容。
        /// </summary>
        /// <returns>加密证书的内容。</returns>
		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		public override String GetCertEncrypt()
        {
            try
            {
                // The result is already a string; it is logged in full before it is returned.
                object getEcnrypt = certControl.GetType().InvokeMember("GetEnCertContent", BindingFlags.InvokeMethod, null, certControl, new object[] { }).ToString();
                this.ShowLog("获取加密证书的内容列表:" + getEcnrypt.ToString());
                return getEcnrypt.ToString();
            }
            catch (Exception err)
            {
                this.ShowLog("获取加密证书的内容列表发生异常：" + err.Message + Environment.NewLine + "    " + err.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 根据签章密文和签章人证书信息获取签章密钥
        /// </summary>
        /// <param name="cipherSK">签章密文</param>
        /// <param name="path">签章人证书文件路径</param>
        /// <returns>返回签章密钥</returns>
		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		public override String GetEncryptSK(String cipherSK, String path)
        {
            String sk;
            // An existing file at path supplies the signer certificate; otherwise the device's
            // encryption certificate and the cached identifier are used.
            if (System.IO.File.Exists(path)) { 
                this.ShowLog("开始加载自定义签名时，签名密文");
                // Strips the PEM header and footer and then every line break, leaving only the
                // base64 body; for example "-----BEGIN CERTIFICATE-----\nABC\nDEF\n-----END
                // CERTIFICATE-----" becomes "ABCDEF". Spaces and tabs are kept.
                string signerCert = System.IO.File.ReadAllText(path).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                signerCert=signerCert.Replace("\n", "");
                signerCert = signerCert.Replace("\r", "");

              
                try
                {
                    // Reinitializes the control with 1 but ignores the result, so decryption is
                    // tried even when init answered "0"; unlike CertInit, currentCert is not
                    // cleared here.
                    certControl.GetType().InvokeMember("CertInit", BindingFlags.InvokeMethod, null, certControl, new object[] { 1 }).ToString();
                    // In this branch the third argument is "", while the default branch passes the
                    // cached identifier; the trailing "GetSelectedCert" and "3" are the same in
                    // both branches.
                    sk = certControl.GetType().InvokeMember("DecryptSealSymmetricKey", BindingFlags.InvokeMethod, null, certControl, new object[] { cipherSK, signerCert, "", "GetSelectedCert", "3" }).ToString();
                }
                catch (Exception err)
                {
                    this.ShowLog("调用获取对方公钥方法发生异常：" + err.Message + Environment.NewLine + "    " + err.StackTrace);
                    sk = "";
                }

            }
            else
            {
                this.ShowLog("开始默认逻辑时，签名密文");
                try
                {

                    // GetCertEncrypt returns "" after its own logged failure, and that "" is then
                    // passed on to DecryptSealSymmetricKey.
                    string getEcnrypt = this.GetCertEncrypt();
                    if (String.IsNullOrEmpty(this.currentCert))
                    {
                        this.currentCert = FetchCertSerial();
                    }
                    sk = certControl.GetType().InvokeMember("DecryptSealSymmetricKey", BindingFlags.InvokeMethod, null, certControl, new object[] { cipherSK, getEcnrypt, this.currentCert, "GetSelectedCert", "3" }).ToString();
                }
                catch (Exception err)
                {
                    this.ShowLog("调用获取对方公钥方法发生异常：" + err.Message + Environment.NewLine + "    " + err.StackTrace);
                    sk = "";
                }
            }
            // Holds the control's answer from either branch, or "" when the call threw.
            return sk;
        }

        /// <summary>
        /// 获取当前设备的保存的签章密钥(旧接口，弃用)
        /// </summary>
        /// <returns>当前设备的保存的签章密钥</returns>
		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		public override String GetDecryptSK(String sk)
        {
            try
            {
                // Returns "" on every call; sk is not used.
                return "";
            }
            catch (Exception err)
            {
                this.ShowLog("调用获取对方公钥方法发生异常：" + err.Message + Environment.NewLine + "    " + err.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取客户端RJS脚本
        /// </summary>
		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS()
        {
            // The script's three functions use a global obj, which the object tag from EpClientObj
            // provides through its id, so a page needs both fragments.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<script type=\"text/javascript\">");
            sb.AppendLine("    function getjssk() {");
            sb.AppendLine("        var jssk = \"\";");
            sb.AppendLine("        if (obj == null) {");
            sb.AppendLine("            return jssk;");
            sb.AppendLine("        }");
            // Each function runs CertInit(1) and GetCertList itself and calls Close in finally.
            // The early return after a failed init skips Close.
            sb.AppendLine("        var re = obj.CertInit(1);");
            sb.AppendLine("        if (re == 0) {");
            sb.AppendLine("            return jssk;");
            sb.AppendLine("        }");
            sb.AppendLine("        obj.GetCertList();");
            // The DN is property 7 of GetCertSN(1), the same index GetCertDN uses on the server
            // side.
            sb.AppendLine("        var getDN = obj.GetCertProperty(obj.GetCertSN(1), 7);");
            sb.AppendLine("        try {");
            // The object literal and the empty string are passed to the control exactly as
            // written.
            sb.AppendLine("            jssk = obj.GetSealSymmetricKeyExChange(getDN, { \"10000\": \"datan\" }, \"\");");
            sb.AppendLine("        } finally {");
            sb.AppendLine("            var isClose = obj.Close();");
            sb.AppendLine("        }");
            sb.AppendLine("        return jssk;");
            sb.AppendLine("    }");
            sb.AppendLine("    //批量获取印章列表");
            sb.AppendLine("    function GetAllSignatureDataForEx() {");
            sb.AppendLine("        if (obj == null) {");
            sb.AppendLine("            return null;");
            sb.AppendLine("        }");
            sb.AppendLine("        var re = obj.CertInit(1);");
            sb.AppendLine("        if (re == 0) {");
            sb.AppendLine("            alert(\"证书初始化出错\");");
            sb.AppendLine("            return null;");
            sb.AppendLine("        }");
            sb.AppendLine("        obj.GetCertList();");
            sb.AppendLine("        // 客户端无需印章组织机构关系时");
            sb.AppendLine("        var strXml = obj.GetAllSignatureDataForEx(0);");
            sb.AppendLine("        try {");
            // obj.Return is read after the call; null or the text "null" makes the function return
            // null instead of the XML.
            sb.AppendLine("            if (obj.Return == null || obj.Return == \"null\") {");
            sb.AppendLine("                return null;");
            sb.AppendLine("            }");
            sb.AppendLine("            return strXml;");
            sb.AppendLine("        } finally {");
            sb.AppendLine("            obj.Close();");
            sb.AppendLine("        }");
            sb.AppendLine("    }");
            sb.AppendLine("    //反解对方签章密钥");
            sb.AppendLine("    function GetSealSymmetricKeyEncode(jssk) {");
            sb.AppendLine("        if (obj == null) {");
            sb.AppendLine("            return null;");
            sb.AppendLine("        }");
            sb.AppendLine("        var re = obj.CertInit(1);");
            sb.AppendLine("        if (re == 0) {");
            sb.AppendLine("            alert(\"证书初始化出错\");");
            sb.AppendLine("            return null;");
            sb.AppendLine("        }");
            sb.AppendLine("        obj.GetCertList();");
            sb.AppendLine("        try {");
            // Uses the same DN expression as getjssk and passes the caller's jssk together with
            // the same trailing arguments GetEncryptSK uses.
            sb.AppendLine("            var sealSymmetricKeyEncode = obj.GetSealSymmetricKeyEncode(obj.GetCertProperty(obj.GetCertSN(1), 7), jssk, \"\", \"GetSelectedCert\", \"3\", 0);");
            sb.AppendLine("            return sealSymmetricKeyEncode;");
            sb.AppendLine("        } finally {");
            sb.AppendLine("            obj.Close();");
            sb.AppendLine("        }");
            sb.AppendLine("    }");
            sb.AppendLine("</script>");
            return sb;
        }
        /// <summary>
        /// 获取客户端Obj控件
        /// </summary>
		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // Uses the CLSID the server side uses and has no codebase attribute, so the control
            // must already be registered on the client machine.
            sb.AppendLine("<object id=\"obj\" classid=\"clsid:F8633F60-9035-11d5-B6A0-005004418AF4\" />");
            return sb;
        }

        /// <summary>
        /// 获取客户端Axd控件名称
        /// </summary>
		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		public override String EpClientAxdName()
        {
            // An empty name is returned, meaning no Axd control is named.
            return "";
        }

		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		public override String ZhengShuType()
        {
            // Fixed label for this provider type.
            return "证书";
        }

        /// <summary>
        /// 获取服务器端JS
        /// </summary>
		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS4JS()
        {
            // Returns a new empty builder, so no server-side script is produced.
            return new StringBuilder();
        }

        /// <summary>
        /// 获取经过封套的业务密钥和签名信息
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        public override String DecryptDataOnServer(String ReceiveUrlParam)
        {
            // Creates a separate control instance, so this method works without CAInit and leaves
            // certControl and currentCert untouched; nothing is caught, so any failure reaches the
            // caller.
            object certObject = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("F8633F60-9035-11d5-B6A0-005004418AF4")));
            string getCertSN = certObject.GetType().InvokeMember("GetCertList", BindingFlags.InvokeMethod, null, certObject, new object[] { }).ToString();
            // Passes the GetCertList result as the identifier and "1" as the key, and then signs
            // that answer with the constant SignData uses.
            string getSignCert = certObject.GetType().InvokeMember("GetCertTimeInfo", BindingFlags.InvokeMethod, null, certObject, new object[] { getCertSN, "1" }).ToString();
            string getUniqueSign = certObject.GetType().InvokeMember("SignData", BindingFlags.InvokeMethod, null, certObject, new object[] { getSignCert, 0x83ec }).ToString();
            BusinesslicEnvelopeService blEnvelope = new BusinesslicEnvelopeService();
            // This first result is overwritten on the next line, although the call still runs.
            string getClientCert = blEnvelope.BusinessLicenceUnenvelop(getCertSN, getSignCert, getUniqueSign);
            getClientCert = blEnvelope.BusinessLicenceRegisterandGetPubkey(getCertSN, getUniqueSign);

            // The control is initialized with the string returned by the service rather than with
            // 1.
            certObject.GetType().InvokeMember("CertInit", BindingFlags.InvokeMethod, null, certObject, new object[] { getClientCert });
            string getEncrypt = certObject.GetType().InvokeMember("GetEnCertContent", BindingFlags.InvokeMethod, null, certObject, new object[] { }).ToString();
            // The numeric arguments are passed to the control exactly as written.
            string HashKeyValue = certObject.GetType().InvokeMember("DecryptSealSymmetricKey", BindingFlags.InvokeMethod, null, certObject, new object[] { 12345, getEncrypt, getCertSN, 0x20100, 0x401 }).ToString();
            // The final answer comes from the service, using the value decrypted by the control.
            return blEnvelope.BusinessLicenceUnenvelop(getCertSN, getUniqueSign, HashKeyValue);
        }

		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		public override int CheckUserPin(String userPin)
        {
            // Every PIN is accepted: 1 is returned without calling the control.
            return 1;
        }

		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetCerType()
        {
            // Returns the same constant on every call.
            return 1;
        }

        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        public override Boolean NeedRootCheck()
        {
            // False on every call, so this provider asks for no root check.
            return false;
        }

		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		public override Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary is built on each call, so a caller that changes it does not affect
            // later results.
            return new Dictionary<string, string>{
                {"DicKey","Ifs"},
                {"DicValue","Cert"},
                {"StrCert","证书"}
            };
        }
    }    
}
