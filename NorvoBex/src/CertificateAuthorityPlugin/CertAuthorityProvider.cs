/*
 * Adapts a certificate crypto client to the NorvoBex CommonCA plugin contract. Most overrides
 * create a new CertCryptoClient, make one call on it and turn any exception into a fallback value
 * such as "", 0, 2 or "-2", usually after logging it. SignData and GetDecryptSK share a login
 * step. When the client reports no session, they show a PIN dialog, store the entered PIN in
 * userPin and log in before doing the operation. DataVerifyOnServer uses a web service proxy whose
 * URL can be overridden from app settings, and the remaining members return fixed values or build
 * HTML and JavaScript for pages that host the signing control.
 */
using System;
using System.Text;
using System.Windows.Forms;
using static NorvoBex.CABase;
using NorvoBex.SNNCAService;
using System.Configuration;
using CertCryptoClients;
using CertSelectionForm = PinDialogs.PinDialog;

 
namespace CertificateAuthorityPlugin
{
    /// <summary>
    /// Plugin for one certificate authority. The host calls its overrides through the
    /// NorvoBex.CommonCA base type, and all calls except DataVerifyOnServer go to the local
    /// certificate client.
    /// </summary>
    class CertAuthorityProvider:
        NorvoBex.CommonCA
    {
        /// <summary>
        /// Holds the PIN most recently typed into the dialog by SignData or GetDecryptSK. Each time
        /// the dialog is shown it is overwritten, and nothing in this class reads it back except
        /// the login call that follows.
        /// </summary>
        private string userPin;
        /// <summary>
        /// Returned as is by GetProgID, so every caller receives this same array instance and any
        /// change one caller makes is seen by the others.
        /// </summary>
        private string[] progIds;

        public CertAuthorityProvider()
        {
            userPin = "";
            progIds = new string[] {"CertAuthorityProvider.CertAuthorityProvider", "CertAuthorityProvider"};
        }
        public override int CAType()
        {
            return 139;
        }
        public override string[] GetProgID()
        {
            return progIds;
        }
        /// <summary>
        /// Reports success with 1 whatever the flag is. No client is created here, so a missing
        /// device is only noticed later, for example by CertInit.
        /// </summary>
        public override int CAInit(int flag)
        {
            try
            {
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("初始化失败." + Environment.NewLine + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return 0;
            }
        }
        public override void CAClose()
        {
        }
        /// <summary>
        /// Gives a three-way status: 0 when ReadCertInfo returns null or throws, 2 when the info
        /// text contains the marker below, and 1 for any other non-null text.
        /// </summary>
        public override int CertInit(int flag, string param1, string param2)
        {
            try
            {
                CertCryptoClient client = new CertCryptoClient();
                string certInfo = client.ReadCertInfo();
                if (certInfo == null)
                {
                    return 0;
                }
                // Contains is an ordinal, case-sensitive substring test, so the marker can match
                // anywhere in the info text.
                if (certInfo.Contains("2014111163"))
                {
                    return 2;
                }
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("CertInit." + Environment.NewLine + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// Unlike GetDeviceNum, this passes a null serial number through unchanged, so callers must
        /// handle null as well as "".
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                CertCryptoClient client = new CertCryptoClient();
                string serialNumber = client.GetCertSerialNumber();
                return serialNumber;
            }
            catch (Exception ex)
            {
                ShowLog("GetCertSN." + Environment.NewLine + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertUnitName()
        {
            try
            {
                CertCryptoClient client = new CertCryptoClient();
                string unitName = client.GetCertSubjectName();
                // Replace removes every occurrence of "S=", not only a leading one. For example,
                // "CN=Acme,S=Beijing" becomes "CN=Acme,Beijing". A null subject makes Replace
                // throw, and the catch then returns "".
                unitName = unitName.Replace("S=", "");
                return unitName;
            }
            catch (Exception ex)
            {
                ShowLog("GetCertSigner." + Environment.NewLine + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertValidDate()
        {
            try
            {
                CertCryptoClient client = new CertCryptoClient();
                string validDate = client.GetCertValidDate();
                return validDate;
            }
            catch (Exception ex)
            {
                ShowLog("GetCertValidDate." + Environment.NewLine + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Reads the DN from the client's current certificate through GetCertDN; the result comes
        /// only from the client call.
        /// </summary>
        public override string GetCertDN(string certData)
        {
            try
            {
                CertCryptoClient client = new CertCryptoClient();
                string dn = client.GetCertDN();
                return dn;
            }
            catch (Exception ex)
            {
                ShowLog("GetCertDN." + Environment.NewLine + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Uses the certificate serial number as the device number. Null maps to "", and an
        /// exception is swallowed without being logged.
        /// </summary>
        public override string GetDeviceNum()
        {
            try
            {
                CertCryptoClient client = new CertCryptoClient();
                string serialNumber = client.GetCertSerialNumber();
                if (serialNumber == null)
                {
                    return "";
                }
                return serialNumber;
            }
            catch (Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// Returns the signing certificate's content. GetCertEncrypt is the counterpart that
        /// returns the encryption certificate.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                CertCryptoClient client = new CertCryptoClient();
                string content = client.GetSignCertContent();
                return content;
            }
            catch (Exception ex)
            {
                ShowLog("GetCertConext." + Environment.NewLine + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Signs data with the key's signing certificate and logs in first if the client has no
        /// session. It returns the signature only when the client reports success, and returns ""
        /// on cancel, on login failure, on a non-success message or on any exception.
        /// </summary>
        public override string SignData(string data, short signType)
        {
            int errorCode = 0;
            int loginResult = 0;
            try
            {
                CertCryptoClient client = new CertCryptoClient();
                string message = string.Empty;
                // Each call creates a new client, so whether a login survives between calls
                // depends on CertCryptoClient. This method prompts only when IsLoggedIn is false.
                if (!client.IsLoggedIn())
                {
                    CertSelectionForm form = new CertSelectionForm();
                    form.ShowDialog();
                    userPin = form.GetPassword();
                    // A cancel result from the dialog (the 取消 literal) or an empty PIN stops here
                    // without trying to log in, so a cancelled prompt never uses up a PIN attempt.
                    if ((userPin == "取消") || (userPin == ""))
                    {
                        return "";
                    }
                    // Login reports failure by returning 0 and fills errorCode through the ref
                    // argument. The code is shown to the user in a message box rather than logged.
                    loginResult = client.Login(userPin, ref errorCode, "YOUR_SIGN_KEY_SECRET");
                    if (loginResult == 0)
                    {
                        MessageBox.Show("登录失败. Error=" + errorCode.ToString());
                        return "";
                    }
                }
                string signedData = client.SignData(data, ref message);
                // Success depends only on the exact success text coming back in message. If the
                // client returns a non-empty signedData with any other message, the caller still
                // gets "".
                if (message == "签名成功")
                {
                    return signedData;
                }
                return "";
            }
            catch (Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// Verifies locally and returns the strings "1" for valid and "-2" for invalid or error.
        /// Only signedData is passed to the client; the other parameters appear only in the error
        /// log.
        /// </summary>
        public override string DataVerify(string plainData, string encryptData, string signedData, short dataType, string certData, short signType, short verifyType)
        {
            try
            {
                CertCryptoClient client = new CertCryptoClient();
                if (client.VerifySignedData(signedData))
                {
                    return "1";
                }
                return "-2";
            }
            catch (Exception ex)
            {
                ShowLog("验证签名发生错误." + Environment.NewLine + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace + Environment.NewLine + "strPlainData:" + plainData + Environment.NewLine + "strEncryData:" + encryptData + Environment.NewLine + "strSignedData:" + signedData);
                return "-2";
            }
        }
        /// <summary>
        /// Verifies a PKCS#7 signature through the remote service and returns the same "1" and "-2"
        /// codes as DataVerify, so callers can use either method.
        /// </summary>
        public override string DataVerifyOnServer(string plainData, string encryptData, string signedData)
        {
            try
            {
                bool failed, resultSpecified;
                CertificateAuthorityServices service = new CertificateAuthorityServices();
                // The proxy timeout is 5000 ms, which is 5 seconds. A slower reply throws and is
                // mapped to "-2" by the catch below.
                service.Timeout = 5000;
                // If the SNNCA_SERVICE_URL setting is missing or empty, the proxy keeps its
                // built-in default Url.
                string serviceUrl = ConfigurationManager.AppSettings["SNNCA_SERVICE_URL"];
                if (!string.IsNullOrEmpty(serviceUrl))
                {
                    service.Url = serviceUrl;
                }
                // Only the failed out flag decides the result. When failed is false the method
                // returns "1".
                service.checkSNCAPKCS7Certificate(signedData, out failed, out resultSpecified);
                if (failed)
                {
                    return "-2";
                }
                return "1";
            }
            catch (Exception ex)
            {
                // Logs through WriteLog at Error level instead of ShowLog. The log entry includes
                // the plain data but not the signed data.
                WriteLog(LogLevel.Error, "验证签名发生错误." + Environment.NewLine + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace + Environment.NewLine + "strPlainData:" + plainData);
                return "-2";
            }
        }
        public override string GetCertEncrypt()
        {
            try
            {
                CertCryptoClient client = new CertCryptoClient();
                string content = client.GetEncryptCertContent();
                return content;
            }
            catch (Exception ex)
            {
                ShowLog("GetCertEncrypt." + Environment.NewLine + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Encrypts data for a recipient certificate. If certFilePath points to an existing file,
        /// that PEM certificate is used. Otherwise the encryption certificate is exported from the
        /// key and used instead.
        /// </summary>
        public override string GetEncryptSK(string data, string certFilePath)
        {
            if (System.IO.File.Exists(certFilePath))
            {
                ShowLog("签名证书文件存在");
                // Only the PEM header and footer are removed, so line breaks stay inside the
                // base64 body. This read happens before the try block, so an I/O error while
                // reading propagates to the caller instead of returning "".
                string certContent = System.IO.File.ReadAllText(certFilePath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                try
                {
                    CertCryptoClient client = new CertCryptoClient();
                    string message = string.Empty;
                    string encrypted = client.EncryptWithCert(certContent, data, ref message);
                    return encrypted;
                }
                catch (Exception ex)
                {
                    ShowLog("GetEncryptSK." + Environment.NewLine + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("签名证书文件不存在,直接从KEY中生成密钥");
                try
                {
                    // In the branch without a certificate file, empty data is rejected: the method
                    // logs and returns "" without contacting the key.
                    if (data != "")
                    {
                        CertCryptoClient client = new CertCryptoClient();
                        string message = string.Empty;
                        // ExportEncryptCert takes the certificate from the key itself, and that
                        // certificate then becomes the recipient certificate for EncryptWithCert.
                        string keyCert = client.ExportEncryptCert(ref message);
                        message = string.Empty;
                        string encrypted = client.EncryptWithCert(keyCert, data, ref message);
                        return encrypted;
                    }
                    ShowLog("加密证书为空");
                    return "";
                }
                catch (Exception ex)
                {
                    ShowLog("GetEncryptSK." + Environment.NewLine + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                    return "";
                }
            }
        }
        /// <summary>
        /// Decrypts data with the key and uses the same PIN dialog and login flow as SignData, but
        /// with a different secret for Login. The client's DecryptData result is returned as is;
        /// the message it fills is not checked.
        /// </summary>
        public override string GetDecryptSK(string data)
        {
            string message = string.Empty;
            int errorCode = 0;
            int loginResult = 0;
            try
            {
                CertCryptoClient client = new CertCryptoClient();
                if (!client.IsLoggedIn())
                {
                    CertSelectionForm form = new CertSelectionForm();
                    form.ShowDialog();
                    userPin = form.GetPassword();
                    // Same cancel rule as SignData: the cancel literal or an empty PIN returns ""
                    // before any login attempt.
                    if ((userPin == "取消") || (userPin == ""))
                    {
                        return "";
                    }
                    loginResult = client.Login(userPin, ref errorCode, "YOUR_DECRYPT_KEY_SECRET");
                    if (loginResult == 0)
                    {
                        MessageBox.Show("登录失败. Error=" + errorCode.ToString());
                        return "";
                    }
                }
                string decrypted = client.DecryptData(data, ref message);
                return decrypted;
            }
            catch (Exception ex)
            {
                ShowLog("GetDecryptSK." + Environment.NewLine + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Builds page markup with a Flash data-control object and scripts. The scripts wrap form
        /// submission so that a form is signed and marked before it is sent, and they initialise
        /// the control once the page loads.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder d = new StringBuilder();
            string e = "";
            if (System.Web.HttpContext.Current != null)
            {
                // The value is the application path, "-", the current millisecond (0–999) and a
                // suffix, for example "/app-347" plus the suffix. Without an HttpContext it stays
                // "".
                e = System.Web.HttpContext.Current.Request.ApplicationPath + "-" + DateTime.Now.Millisecond + "YOUR_APP_KEY";
            }
            d.AppendLine(@"<object id=""EpDataCtrl2"" onerror=""errEpDataCtrl();"" type=""application/x-shockwave-flash"" data=""/Controls/epdatactrl2/epdatactrl2_version3.swf"" width=""1"" height=""1"">");
            d.AppendLine(@"	<param name=""allowScriptAccess"" value=""always"" />");
            d.AppendLine(@"  <param name=""flashvars""        value=""callFuncNameEvent=ocxEpDataCtrl""/>");
            d.AppendLine(@"  <param name=""bgcolor"" value=""#ffffff"" />");
            d.AppendLine(@"  <param name=""menu"" value=""false"" />");
            d.AppendLine(@"  <param name=""wmode"" value=""transparent"">");
            d.AppendLine(@"</object>");
            d.AppendLine(@"<script type=""text/javascript"">");
            d.AppendLine(@"//提交表单时进行签名");
            d.AppendLine(@"(function () {");
            // Replaces HTMLFormElement.prototype.submit for the whole page. The original function
            // is kept and called only when epDataSignAndSubmit returns true.
            d.AppendLine(@"    var oldSubmit = HTMLFormElement.prototype.submit;");
            d.AppendLine(@"    function epDataSignAndSubmit(form) {");
            d.AppendLine(@"        var isFormValid;");
            d.AppendLine(@"        if (form.getAttribute('cannotCheck') || !$(form).data('formvalidation'))   {");
            d.AppendLine(@"            isFormValid = true;");
            d.AppendLine(@"        }      else {");
            d.AppendLine(@"            isFormValid = form.checkValidation();");
            d.AppendLine(@"        }");
            d.AppendLine(@"        var isSign=false;");
            // A form already carrying isSign="true" is refused, so its content cannot be changed
            // and signed a second time.
            d.AppendLine(@"        if ($(form).attr(""isSign"") == ""true""){");
            d.AppendLine(@"           isSign=true;");
            d.AppendLine(@"        }");
            d.AppendLine(@"        if(isSign){");
            d.AppendLine(@"            return epAlert('此页面已经签名。不能修改内容后再次签名.','info');");
            d.AppendLine(@"        }");
            // The <%= %> tokens are added to the StringBuilder as literal text. Nothing in this
            // method evaluates them.
            d.AppendLine(@"        var strException = ""<%=errorReturn()%>"";");
            d.AppendLine(@"        if (strException != null && strException) {");
            d.AppendLine(@"            return epAlert(strException,'info');");
            d.AppendLine(@"        }");
            d.AppendLine(@"        if (isFormValid === true) {");
            // Signing happens here only when isClientSign is absent. After signing, isSign is set
            // so that the check above blocks a repeat submission.
            d.AppendLine(@"        	if ($(form).attr(""isClientSign"") == undefined){");
            d.AppendLine(@"	            var boolSignData = setSignData(form);");
            d.AppendLine(@"	            if (boolSignData == false) {");
            d.AppendLine(@"	                epAlert('对表单进行签名出错，不能提交表单', 'info');");
            d.AppendLine(@"	                return false;");
            d.AppendLine(@"	            }");
            d.AppendLine(@"	            epDataSign3_beforeSubmit(form);");
            d.AppendLine(@"	            $(form).attr(""isSign"", ""true"");");
            d.AppendLine(@"	        }");
            d.AppendLine(@"        } else {");
            d.AppendLine(@"            try {");
            d.AppendLine(@"                $(form).data('formValidation').validate();");
            d.AppendLine(@"            } catch (ex) {}");
            d.AppendLine(@"        }");
            d.AppendLine(@"        return isFormValid;");
            d.AppendLine(@"    }");
            d.AppendLine(@"    var newSubmit = function () {");
            d.AppendLine(@"        if (epDataSignAndSubmit(this) === true) {");
            d.AppendLine(@"            return oldSubmit.apply(this, arguments);");
            d.AppendLine(@"        }  else {");
            d.AppendLine(@"            return false;");
            d.AppendLine(@"        }");
            d.AppendLine(@"    };");
            d.AppendLine(@"    HTMLFormElement.prototype.submit = newSubmit;");
            d.AppendLine(@"    $.fn.FormValidationAndEpDataSubmit = function() {");
            d.AppendLine(@"        return this.FormValidation.apply(this, arguments);");
            d.AppendLine(@"    }");
            d.AppendLine(@"})();");
            d.AppendLine(@"");
            d.AppendLine(@"// 使异步提交暂缓到签名结束后执行");
            // The first call signs the form, sets isClientSign and returns false so that
            // submission is held back. Later calls see the flag and return true, which lets the
            // asynchronous submit go ahead.
            d.AppendLine(@"var epSubmit = window.epSubmit || (function () {");
            d.AppendLine(@"    function epSubmit(form) {");
            d.AppendLine(@"        var $self = $(form), queryStr;");
            d.AppendLine(@"        if ($(form).attr(""isClientSign"") != ""true""){");
            d.AppendLine(@"            var boolSignData = setSignData(form);");
            d.AppendLine(@"            if (boolSignData == false) {");
            d.AppendLine(@"                NorvoBex.epAlert('对表单进行签名出错，不能提交表单','info');");
            d.AppendLine(@"                return false;");
            d.AppendLine(@"            }");
            d.AppendLine(@"            epDataSign3_beforeSubmit(form);");
            d.AppendLine(@"            $(form).attr(""isClientSign"", ""true"");");
            d.AppendLine(@"            return false;");
            d.AppendLine(@"        }else{");
            d.AppendLine(@"            return true;");
            d.AppendLine(@"        }");
            d.AppendLine(@"    }");
            d.AppendLine(@"    return epSubmit;");
            d.AppendLine(@"} ());");
            d.AppendLine(@"//输出特殊错误信息");
            d.AppendLine(@"<% = errorScriptOutput()%>");
            d.AppendLine(@"function onloadEpDataCtrl() {");
            d.AppendLine(@"    try {");
            d.AppendLine(@"	    var epDataSignUserNo=escape(""<%= Session[""UserNo""]%>"");");
            d.AppendLine(@"	    var epDataSignUserName=escape(""<%=Session[""UserName""]%>"");");
            d.AppendLine(@"        document.getElementById(""EpDataCtrl2"").EpDataCtrl.SetString(""M_epdata_GB2312"",""true"");");
            d.AppendLine(@"        document.getElementById(""EpDataCtrl2"").EpDataCtrl.SetUserIDNameAndDepart(epDataSignUserNo, epDataSignUserName, epDataSignUserName);");
            d.AppendLine(@"        var err = document.getElementById(""EpDataCtrl2"").EpDataCtrl.Init('<%= GetCAType()%>', '<%= GetProviderName()%>');");
            // Inserts e into a JavaScript comment line, so it has no effect on the script's
            // behaviour. When e is "", the line is an empty comment.
            d.AppendLine(@"    //" + e + @"");
            d.AppendLine(@"        if (err.number!=0){");
            d.AppendLine(@"        	alert(err.description);");
            d.AppendLine(@"        }");
            d.AppendLine(@"	    if(""<%= GetCerType()%>"" == ""0""){");
            d.AppendLine(@"            NorvoBex.epAlert(""抱歉，请先安装签章客户端后再操作本业务。"",""info"");");
            d.AppendLine(@"		}");
            d.AppendLine(@"    } catch (ex) {");
            d.AppendLine(@"        NorvoBex.epAlert(""初始化电子签名文档失败。"",""info"");");
            d.AppendLine(@"    }");
            d.AppendLine(@"	//创建文档。为兼容老版项目加的代码");
            d.AppendLine(@"    if (window.onloadCreateFile) {");
            d.AppendLine(@"        window.onloadCreateFile();");
            d.AppendLine(@"    }");
            d.AppendLine(@"}");
            return d;
        }
        /// <summary>
        /// Returns a single ActiveX object tag for the data control, which uses the same onerror
        /// handler as the Flash object in EpClientJS.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder d = new StringBuilder();
            d.AppendLine(@"    <object id=""EpDataCtrl1"" classid=""clsid:1E0EBB19-D6A7-49DC-8B70-71D4BF5FC4C4"" onerror=""errEpDataCtrl();""></object>");
            return d;
        }
        /// <summary>
        /// No axd name for this provider; both this and EpClientJS4JS return empty values.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder d = new StringBuilder();
            return d;
        }
        public override string ZhengShuType()
        {
            return "2045";
        }
        /// <summary>
        /// Returns 1 only when VerifyPin returns exactly 1, 0 for any other result, and 2 on an
        /// exception. This lets callers tell a wrong PIN apart from a device or client error.
        /// </summary>
        public override int CheckUserPin(string pin)
        {
            try
            {
                CertCryptoClient client = new CertCryptoClient();
                int result = client.VerifyPin(pin);
                if (result == 1)
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                ShowLog("CheckUserPin." + Environment.NewLine + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return 2;
            }
        }
        /// <summary>
        /// Always returns 1. EpClientJS compares the GetCerType page token with "0" to decide
        /// whether to warn that the client is missing.
        /// </summary>
        public override int GetCerType()
        {
            return 1;
        }
        /// <summary>
        /// Returns false, signalling that the host does not need to check GetCertSN for this
        /// provider.
        /// </summary>
        public override bool IsNeedCheckGetCertSN()
        {
            return false;
        }
    }
}
