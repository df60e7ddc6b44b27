/*
 * Wraps a COM signing control, reached only through late-bound reflection calls, behind the
 * NorvoBex.CommonCA overrides for reading certificate fields, signing, verifying and encrypting
 * session keys. CAInit creates the control and keeps it in signObject. CertInit then asks that
 * control for an engine kept in secEngine, which SignData and setHandle use, so the order is
 * CAInit, then CertInit, then SignData. Every reflective call sits in a try block: failures are
 * logged with message and stack trace and turned into 0, an empty string or "verifyresult_false".
 * EpClientJS and EpClientObj emit page script and OBJECT markup that drive the same control in a
 * browser.
 */
using System.IO;
using System;
using EpSignature;
using System.Windows.Forms;
using System.Configuration;
using System.Reflection;
using System.Text;
using System.Collections.Generic;

namespace CertificateProvider2
{
    internal class ComCertificateProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Fixed type code for this provider; it reads no state and does not change.
        /// </summary>
        public override int CAType()
        {
            return 66;
        }

        /// <summary>
        /// The control instance, created by CAInit, CheckUserPin or GetDeviceNum and cleared by
        /// CAClose; while it is null every method that dereferences it throws inside its try block
        /// and returns its failure value.
        /// </summary>
        private object signObject;
        /// <summary>
        /// Engine object obtained from signObject in CertInit; SignData and setHandle call into it,
        /// so it must be set before either runs.
        /// </summary>
        private object secEngine;
        /// <summary>
        /// Two ProgIDs, listed in the same order the generated script tries them; GetProgID hands
        /// out this array itself, so a caller that writes into it changes this instance's list.
        /// </summary>
        private string[] progIds = new string[] { "CASDSoft2004.CSDSignObj", "CASDSoft.CSDSignObj" };

        public override string[] GetProgID()
        {
            return progIds;
        }

        /// <summary>
        /// nAppHandle is not read; the control is created by its CLSID, not through progIds, and 1
        /// means creation and setup both succeeded.
        /// </summary>
        public override int CAInit(int nAppHandle)
        {
            try
            {
                {
                    // Every path that creates the control, including the generated script, calls
                    // setInvokeKind with "React" right after creation, so a new creation path
                    // should keep that step. An unregistered CLSID surfaces here as an exception
                    // from CreateInstance.
                    Type objectType = Type.GetTypeFromCLSID(new Guid("C13F06BC-837E-4933-BABF-225116C58070")); signObject = Activator.CreateInstance(objectType); objectType.InvokeMember("setInvokeKind", BindingFlags.InvokeMethod, null, signObject, new object[] { "React" }); return 1;
                }
            }
            catch (Exception e)
            {
                // Failure is reported to the caller only as 0; the exception text goes to the log.
                ShowLog("实例化签名控件（新疆山东CA-接口）失败。" + e.Message + Environment.NewLine + "详细信息：" + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Initialises the device only when the engine's autoInitDevice property converts to true;
        /// Convert.ToBoolean turns a null property value into false, which skips the call. Errors
        /// are logged and swallowed, so CertInit still reports success.
        /// </summary>
        private void setHandle()
        {
            try
            {
                if (Convert.ToBoolean(secEngine.GetType().InvokeMember("autoInitDevice", BindingFlags.GetProperty, null, secEngine, null)))
                {
                    secEngine.GetType().InvokeMember("InitSignature", BindingFlags.InvokeMethod, null, secEngine, null);
                }
            }
            catch (Exception e)
            {
                ShowLog("自动初始化签名控件（新疆山东CA-接口）失败。" + e.Message + Environment.NewLine + "详细信息：" + e.StackTrace);
            }
        }

        /// <summary>
        /// Only drops the two references and calls nothing on the control; after this every method
        /// that uses them fails until CAInit runs again.
        /// </summary>
        public override void CAClose()
        {
            secEngine = null;
            signObject = null;
        }

        /// <summary>
        /// The provider and container names are not read; returns 1 once the engine is obtained,
        /// and 0 if signObject is null or GetSecEngObj1 throws.
        /// </summary>
        public override int CertInit(int nAppHandle, string szProviderName, string szContainerName)
        {
            try
            {
                secEngine = signObject.GetType().InvokeMember("GetSecEngObj1", BindingFlags.InvokeMethod, null, signObject, null);

                // When configclient.ini exists in the application start folder, the automatic
                // device initialisation in setHandle is skipped, but the engine is already stored.
                if (File.Exists(Application.StartupPath + @"\configclient.ini"))
                    return 1;

                setHandle();
                return 1;
            }
            catch (Exception e)
            {
                ShowLog("初始化证书失败。" + e.Message + Environment.NewLine + "详细信息：" + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Certificate index 0 is fetched afresh on every call, with nothing cached. A null serial
        /// number makes ToString throw, which lands in the catch and yields "", unlike
        /// GetDeviceNum, which checks for null explicitly.
        /// </summary>
        public override string GetCertSN()
        {
            object serialNumber;
            try
            {
                object selectedCert = signObject.GetType().InvokeMember("GetSelectedCert", BindingFlags.InvokeMethod, null, signObject, new object[] { 0 });
                serialNumber = selectedCert.GetType().InvokeMember("getSerialNumber", BindingFlags.InvokeMethod, null, selectedCert, null);
                return serialNumber.ToString();
            }
            catch (Exception e)
            {
                ShowLog("获取序列号失败。" + e.Message + Environment.NewLine + "详细信息：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Same selected-certificate fetch, then GetSubjectByFileds with the argument 0; the
        /// returned object's text is passed through unchanged.
        /// </summary>
        public override string GetCertUnitName()
        {
            object subject;
            try
            {
                object selectedCert = signObject.GetType().InvokeMember("GetSelectedCert", BindingFlags.InvokeMethod, null, signObject, new object[] { 0 });
                subject = selectedCert.GetType().InvokeMember("GetSubjectByFileds", BindingFlags.InvokeMethod, null, selectedCert, new object[] { 0 });
                return subject.ToString();
            }
            catch (Exception e)
            {
                ShowLog("获取单位名称失败。" + e.Message + Environment.NewLine + "详细信息：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// ValidDT is read as a property (GetProperty), not invoked as a method, so its text format
        /// is whatever the control's value gives from ToString.
        /// </summary>
        public override string GetCertValidDate()
        {
            object validDate;
            try
            {
                object selectedCert = signObject.GetType().InvokeMember("GetSelectedCert", BindingFlags.InvokeMethod, null, signObject, new object[] { 0 });
                validDate = selectedCert.GetType().InvokeMember("ValidDT", BindingFlags.GetProperty, null, selectedCert, null);
                return validDate.ToString();
            }
            catch (Exception e)
            {
                ShowLog("获取证书有效期失败。" + e.Message + Environment.NewLine + "详细信息：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Calls GetSubjectByFiledDes with no arguments and returns its text as is.
        /// </summary>
        public override string GetCertDN(string item)
        {
            object subjectDescription;
            try
            {
                object selectedCert = signObject.GetType().InvokeMember("GetSelectedCert", BindingFlags.InvokeMethod, null, signObject, new object[] { 0 });
                subjectDescription = selectedCert.GetType().InvokeMember("GetSubjectByFiledDes", BindingFlags.InvokeMethod, null, selectedCert, null);
                return subjectDescription.ToString();
            }
            catch (Exception e)
            {
                ShowLog("获取认证信息失败。" + e.Message + Environment.NewLine + "详细信息：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Makes exactly the same call as GetCertEncrypt, so both return the same Base64 text; they
        /// differ only in the log message on failure.
        /// </summary>
        public override string GetCertConext()
        {
            object certBase64;
            try
            {
                object selectedCert = signObject.GetType().InvokeMember("GetSelectedCert", BindingFlags.InvokeMethod, null, signObject, new object[] { 0 });
                certBase64 = selectedCert.GetType().InvokeMember("getStrBase64", BindingFlags.InvokeMethod, null, selectedCert, null);
                return certBase64.ToString();
            }
            catch (Exception e)
            {
                ShowLog("获取证书公钥失败。" + e.Message + Environment.NewLine + "详细信息：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Passes the source text and a fixed 1 to getSignResultStr on secEngine; if CertInit has
        /// not run, secEngine is null and the result is "". The failure log includes the full
        /// source text.
        /// </summary>
        public override string SignData(string szSrc, short mode)
        {
            object signResult;
            try
            {
                signResult = secEngine.GetType().InvokeMember("getSignResultStr", BindingFlags.InvokeMethod, null, secEngine, new object[] { szSrc, 1 });
                return signResult.ToString();
            }
            catch (Exception e)
            {
                ShowLog("签名数据失败。" + e.Message + Environment.NewLine + "详细信息：" + e.StackTrace + "待签名原文：" + szSrc);
                return "";
            }
        }

        /// <summary>
        /// Asks signObject for a fresh engine instead of using secEngine, so verification works
        /// after CAInit even if CertInit was never called.
        /// </summary>
        public override string DataVerify(string szSrc, string szCert, string SignData, short InputMode, string pszSignature, short nCert, short nSign)
        {
            object verifyEngine;
            try
            {
                verifyEngine = signObject.GetType().InvokeMember("GetSecEngObj1", BindingFlags.InvokeMethod, null, signObject, null);

                object verified = verifyEngine.GetType().InvokeMember("VerifyPkcs7Sign", BindingFlags.InvokeMethod, null, verifyEngine, new object[] { szSrc, SignData, 1 });
                // Only a non-null result that converts to false gives "verifyresult_false": a
                // result of 0 or false fails, while a null result falls through to
                // "verifyresult_true".
                if (verified != null && !Convert.ToBoolean(verified))
                    return "verifyresult_false";
                return "verifyresult_true";
            }
            catch (Exception e)
            {
                ShowLog("验证签名数据失败。" + e.Message + Environment.NewLine + "详细信息：" + e.StackTrace + "待签名原文：" + szSrc + "cert:" + szCert + "signdata:" + SignData);
                return "verifyresult_false";
            }
        }

        /// <summary>
        /// The Base64 text is not decoded; its characters are turned into bytes one for one by
        /// ASCIIEncoding, so "QUJD" becomes the four bytes 0x51 0x55 0x4A 0x44. A return of 0 means
        /// failure and any other value means success.
        /// </summary>
        public override string DataVerifyOnServer(string base64EncodingString, string certSN, string signValue)
        {
            try
            {
                var encoding = new System.Text.ASCIIEncoding();
                var result = SvsManager.VerifyCertSign(encoding.GetBytes(base64EncodingString), certSN, signValue);
                if (result == 0)
                    return "verifyresult_false";
                return "verifyresult_true";
            }
            catch (Exception e)
            {
                // Unlike the other methods, this one logs through WriteLog at warning level
                // instead of ShowLog.
                WriteLog(NorvoBex.CABase.LogLevel.Warning, "验证文件签名（新疆山东CA-服务）失败。" + e.Message + Environment.NewLine + "详细信息：" + e.StackTrace);
                return "verifyresult_false";
            }
        }

        public override string GetCertEncrypt()
        {
            object certBase64;
            try
            {
                object selectedCert = signObject.GetType().InvokeMember("GetSelectedCert", BindingFlags.InvokeMethod, null, signObject, new object[] { 0 });
                certBase64 = selectedCert.GetType().InvokeMember("getStrBase64", BindingFlags.InvokeMethod, null, selectedCert, null);
                return certBase64.ToString();
            }
            catch (Exception e)
            {
                ShowLog("获取证书公钥（加密）失败。" + e.Message + Environment.NewLine + "详细信息：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// szRecipientCert is treated as a file path when such a file exists. Otherwise its value
        /// is not read, and the control's own decryption certificate supplies the key text. Both
        /// branches then set that key text on a fresh encryption object and encrypt the session key
        /// with mode 0.
        /// </summary>
        public override string GetEncryptSK(string szSessionKey, string szRecipientCert)
        {
            {
                // File.Exists returns false for null, empty or malformed paths instead of
                // throwing, so all of these take the else branch.
                if (File.Exists(szRecipientCert))
                {
                    // Logs a marker naming the branch taken before the attempt starts, so the log
                    // shows which key source was tried even when the attempt fails.
                    ShowLog("路径-- ");
                    try
                    {
                        // Line breaks are removed before the PEM markers, so "-----BEGIN PUBLIC
                        // KEY-----\nABC\nDEF\n-----END PUBLIC KEY-----\n" ends up as "ABCDEF".
                        // Only the exact PUBLIC KEY markers are removed; a file with other PEM
                        // labels keeps them in the text.
                        string publicKey = File.ReadAllText(szRecipientCert).Replace("\r", "").Replace("\n", "");
                        publicKey = publicKey.Replace("-----BEGIN PUBLIC KEY-----", "");
                        publicKey = publicKey.Replace("-----END PUBLIC KEY-----", "");
                        object encryptObj = signObject.GetType().InvokeMember("getEncryptObj", BindingFlags.InvokeMethod, null, signObject, null);
                        encryptObj.GetType().InvokeMember("setEncSerialnumber", BindingFlags.InvokeMethod, null, encryptObj, new object[] { publicKey });
                        return encryptObj.GetType().InvokeMember("setBase64ToEncBase64", BindingFlags.InvokeMethod, null, encryptObj, new object[] { szSessionKey, 0 }).ToString();
                    }
                    catch (Exception e)
                    {
                        ShowLog("使用证书加密公钥时失败。" + e.Message + Environment.NewLine + "详细信息：" + e.StackTrace);
                        return "";
                    }
                }
                else
                {
                    ShowLog("Base64值  -- ");
                    try
                    {
                        // The variable first holds the decryption certificate object and is then
                        // overwritten with that certificate's Base64 text, which is what
                        // setEncSerialnumber receives.
                        object decryptCert = signObject.GetType().InvokeMember("getDecryptObj", BindingFlags.InvokeMethod, null, signObject, null);
                        decryptCert = decryptCert.GetType().InvokeMember("getStrBase64", BindingFlags.InvokeMethod, null, decryptCert, null);

                        object encryptObj = signObject.GetType().InvokeMember("getEncryptObj", BindingFlags.InvokeMethod, null, signObject, null);
                        encryptObj.GetType().InvokeMember("setEncSerialnumber", BindingFlags.InvokeMethod, null, encryptObj, new object[] { decryptCert.ToString() });
                        return encryptObj.GetType().InvokeMember("setBase64ToEncBase64", BindingFlags.InvokeMethod, null, encryptObj, new object[] { szSessionKey, 0 }).ToString();
                    }
                    catch (Exception e)
                    {
                        ShowLog("使用证书加密公钥时失败。" + e.Message + Environment.NewLine + "详细信息：" + e.StackTrace);
                        return "";
                    }
                }
            }
        }

        /// <summary>
        /// Calls setBase64ToEncBase64 on a fresh encryption object, passing only the input text,
        /// and returns the call's text; any exception, including a null signObject, yields "".
        /// </summary>
        public override string GetDecryptSK(string szEncryptedData)
        {
            object encryptObj;
            try
            {
                encryptObj = signObject.GetType().InvokeMember("getEncryptObj", BindingFlags.InvokeMethod, null, signObject, null);

                return encryptObj.GetType().InvokeMember("setBase64ToEncBase64", BindingFlags.InvokeMethod, null, encryptObj, new object[] { szEncryptedData }).ToString();

            }
            catch (Exception e)
            {
                ShowLog("解密数据失败。" + e.Message + Environment.NewLine + "详细信息：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds three script functions as text. UKCOpenType comes from appSettings and falls back
        /// to "1" when missing or empty. It is pasted verbatim into the script, so a setting of 0
        /// yields "var isOpen = 0;", and a value that is not a valid script expression breaks the
        /// whole block.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            string UKCOpenType = ConfigurationManager.AppSettings["UKCOpenType"];
            if (string.IsNullOrEmpty(UKCOpenType))
                UKCOpenType = "1";

            // Maps a key name to a member of the control; an unknown key leaves result as "". The
            // keyencipherment and base64Str keys read the same member.
            sb.AppendLine(@"function GetCertInfo(ObjV, t) {");
            sb.AppendLine(@"	var result = """";");
            sb.AppendLine(@"    switch (t)");
            sb.AppendLine(@"    {");
            sb.AppendLine(@"        case ""unitname"":");
            sb.AppendLine(@"            result = ObjV.pass(9);");
            sb.AppendLine(@"            break;");
            sb.AppendLine(@"        case ""validdate"":");
            sb.AppendLine(@"            result = ObjV.pwd(9);");
            sb.AppendLine(@"            break;");
            sb.AppendLine(@"        case ""sn"":");
            sb.AppendLine(@"            result = ObjV.clearpassword(35);");
            sb.AppendLine(@"            break;");
            sb.AppendLine(@"        case ""aligid"":");
            sb.AppendLine(@"            result = ObjV.signatureType;");
            sb.AppendLine(@"            break;");
            sb.AppendLine(@"        case ""encodeBase64Str"":");
            sb.AppendLine(@"            result = ObjV.getEncodeBase64Str();");
            sb.AppendLine(@"            break;");
            sb.AppendLine(@"        case ""keyencipherment"":");
            sb.AppendLine(@"            result = ObjV.getEncryptBase64Str();");
            sb.AppendLine(@"            break;");
            sb.AppendLine(@"        case ""base64Str"":");
            sb.AppendLine(@"            result = ObjV.getEncryptBase64Str();");
            sb.AppendLine(@"            break;");
            sb.AppendLine(@"    }");
            sb.AppendLine(@"    return result;");
            sb.AppendLine(@"}");

            // Returns undefined at once when window.ActiveXObject is absent. Otherwise it reuses
            // the page element "ekeyApp_" plus strObjID, or creates the control by ProgID, trying
            // the two names in progIds order.
            sb.AppendLine(@"function InitObj(strObjID, B) {");
            sb.AppendLine(@"    var isOpen = " + UKCOpenType + @";");
            sb.AppendLine(@"    if (window.ActiveXObject == undefined) {");
            sb.AppendLine(@"        return;");
            sb.AppendLine(@"    }");
            sb.AppendLine(@"    var ObjV = null;");
            sb.AppendLine(@"    try {");
            sb.AppendLine(@"        ObjV = document.getElementById(""ekeyApp_"" + strObjID);");
            sb.AppendLine(@"        if (ObjV == null) {");
            sb.AppendLine(@"            ObjV = new ActiveXObject(""CASDSoft2004.CSDSignObj"");");
            sb.AppendLine(@"            if (ObjV == null || ObjV.object == null) {");
            sb.AppendLine(@"                ObjV = new ActiveXObject(""CASDSoft.CSDSignObj"");");
            sb.AppendLine(@"            }");
            sb.AppendLine(@"        }");
            sb.AppendLine(@"        ObjV.setInvokeKind(""React"");");
            sb.AppendLine(@"        var CSDHandle = ObjV.GetSecEngObj1();");
            // The script calls InitSignature with 0, while setHandle on the server side calls it
            // with no arguments.
            sb.AppendLine(@"        CSDHandle.InitSignature(0);");
            sb.AppendLine(@"        ObjV.loadsignaturedll();");
            sb.AppendLine(@"        ObjV.setctrlid(""ekeyApp_"" + strObjID);");
            sb.AppendLine(@"        var istype = ObjV.signatureType;");
            // A signatureType of 1 loads the SKF library; any other value, including undefined,
            // loads the CSP library.
            sb.AppendLine(@"        if (istype == 1) {");
            sb.AppendLine(@"            ObjV.loadSKFDLL();");
            sb.AppendLine(@"        } else {");
            sb.AppendLine(@"            ObjV.loadCSPDLL();");
            sb.AppendLine(@"        }");
            sb.AppendLine(@"        var newObj = document.createElement(""OBJECT"");");
            sb.AppendLine(@"        newObj.Id = ObjV.AppId;");
            sb.AppendLine(@"        newObj.Id = ObjV.DriverId;");
            sb.AppendLine(@"        document.body.appendChild(newObj);");
            sb.AppendLine(@"    } catch (x) {");
            // Any exception in setup, including a missing plug-in, shows an alert and then writes
            // a redirect to the plug-in download page.
            sb.AppendLine(@"        alert(""未安装证书控件，点击确定进行下载"");");
            // The closing script tag is split into "<" + "/" + "script>" so that, when this text
            // sits inside a script block, the HTML parser does not end that block early.
            sb.AppendLine(@"        var strDownLoadModel = ""<script language=\""javascript\"">window.location.href=\""/Support/plugin/PluginDown.aspx?name=NJSDKSetup-10.43.9.263.exe\"";<"" + ""/"" + ""script>"";");
            sb.AppendLine(@"        document.write(strDownLoadModel);");
            sb.AppendLine(@"    }");
            // A return inside finally overrides the empty result of the catch, so callers get ObjV
            // even after a failure: null, or a partly set-up control.
            sb.AppendLine(@"    finally {");
            sb.AppendLine(@"        return ObjV;");
            sb.AppendLine(@"    }");
            sb.AppendLine(@"}");

            // Identical to InitObj except that the element lookup uses strObjID while setctrlid
            // uses strUniqueID; a change to one function usually needs the same change in the
            // other.
            sb.AppendLine(@"function InitObjOther(strObjID, strUniqueID, B) {");
            sb.AppendLine(@"    var isOpen = " + UKCOpenType + @";");
            sb.AppendLine(@"    if (window.ActiveXObject == undefined) {");
            sb.AppendLine(@"        return;");
            sb.AppendLine(@"    }");
            sb.AppendLine(@"    var ObjV = null;");
            sb.AppendLine(@"    try {");
            sb.AppendLine(@"        ObjV = document.getElementById(""ekeyApp_"" + strObjID);");
            sb.AppendLine(@"        if (ObjV == null) {");
            sb.AppendLine(@"            ObjV = new ActiveXObject(""CASDSoft2004.CSDSignObj"");");
            sb.AppendLine(@"            if (ObjV == null || ObjV.object == null) {");
            sb.AppendLine(@"                ObjV = new ActiveXObject(""CASDSoft.CSDSignObj"");");
            sb.AppendLine(@"            }");
            sb.AppendLine(@"        }");
            sb.AppendLine(@"        ObjV.setInvokeKind(""React"");");
            sb.AppendLine(@"        var CSDHandle = ObjV.GetSecEngObj1();");
            sb.AppendLine(@"        CSDHandle.InitSignature(0);");
            sb.AppendLine(@"        ObjV.loadsignaturedll();");
            sb.AppendLine(@"        ObjV.setctrlid(""ekeyApp_"" + strUniqueID);");
            sb.AppendLine(@"        var istype = ObjV.signatureType;");
            sb.AppendLine(@"        if (istype == 1) {");
            sb.AppendLine(@"            ObjV.loadSKFDLL();");
            sb.AppendLine(@"        } else {");
            sb.AppendLine(@"            ObjV.loadCSPDLL();");
            sb.AppendLine(@"        }");
            sb.AppendLine(@"        var newObj = document.createElement(""OBJECT"");");
            sb.AppendLine(@"        newObj.Id = ObjV.AppId;");
            sb.AppendLine(@"        newObj.Id = ObjV.DriverId;");
            sb.AppendLine(@"        document.body.appendChild(newObj);");
            sb.AppendLine(@"    } catch (x) {");
            sb.AppendLine(@"        alert(""未安装证书控件，点击确定进行下载"");");
            sb.AppendLine(@"        var strDownLoadModel = ""<script language=\""javascript\"">window.location.href=\""/Support/plugin/PluginDown.aspx?name=NJSDKSetup-10.43.9.263.exe\"";<"" + ""/"" + ""script>"";");
            sb.AppendLine(@"        document.write(strDownLoadModel);");
            sb.AppendLine(@"    }");
            sb.AppendLine(@"    finally {");
            sb.AppendLine(@"        return ObjV;");
            sb.AppendLine(@"    }");
            sb.AppendLine(@"}");
            return sb;
        }

        /// <summary>
        /// Emits two hidden OBJECT tags with the CLSID that CAInit uses. Their ids start with
        /// "ekeyApp_", so InitObj("signWebWin") finds the first tag instead of creating a new
        /// control.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(@"<OBJECT id=""ekeyApp_signWebWin"" style=""DISPLAY: none"" classid=""clsid:C13F06BC-837E-4933-BABF-225116C58070"" VIEWASTEXT=""VIEWASTEXT""></OBJECT>");
            sb.AppendLine(@"<OBJECT id=""ekeyApp_signWeb0Win"" style=""DISPLAY: none; visibility: hidden"" classid=""clsid:C13F06BC-837E-4933-BABF-225116C58070"">");
            sb.AppendLine(@"</OBJECT>");
            return sb;
        }

        /// <summary>
        /// Returns a new, empty builder on each call.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            return sb;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// Fixed certificate-kind label; it reads no state.
        /// </summary>
        public override string ZhengShuType()
        {
            return "OA_CERT";
        }

        /// <summary>
        /// Creates a new control and replaces signObject, while secEngine still refers to the
        /// engine from the earlier instance. The value returned by VerifyUserPin is not read: 1
        /// means the whole chain ran without throwing, and 0 means some step threw.
        /// </summary>
        public override int CheckUserPin(string pszUserPin)
        {
            try
            {
                {
                    Type objectType = Type.GetTypeFromCLSID(new Guid("C13F06BC-837E-4933-BABF-225116C58070")); signObject = Activator.CreateInstance(objectType); objectType.InvokeMember("setInvokeKind", BindingFlags.InvokeMethod, null, signObject, new object[] { "React" }); object selectedCert = signObject.GetType().InvokeMember("GetSelectedCert", BindingFlags.InvokeMethod, null, signObject, new object[] { 0 }); selectedCert.GetType().InvokeMember("VerifyUserPin", BindingFlags.InvokeMethod, null, selectedCert, new object[] { pszUserPin }); return 1;
                }
            }
            catch (Exception e)
            {
                ShowLog("验证PIN码时失败/或证书口令错误。" + e.Message + Environment.NewLine + "详细信息：" + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Fixed value; it reads no state.
        /// </summary>
        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Builds a new dictionary on every call, so callers may change it freely. The two XML
        /// templates keep their &lt;%=Name%&gt; placeholders as literal text, and detach is the
        /// string "FALSE", not a boolean. Add throws on a duplicate key, so the three keys must
        /// stay distinct.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> tSign = new Dictionary<string, string>();
            tSign.Add("SignInfo-ProtectedAttr", @"<SignInfo-ProtectedAttr xmlns=""http://www.cn-cert.com.cn/schema/SignInfo-ProtectedAttr"">
                        <NonceStr><%=NonceStr%></NonceStr> 
                        <SignTime><%=SignTime%></SignTime> 
                        <UserCert><%=UserCert%></UserCert> 
                        </SignInfo-ProtectedAttr>");
            tSign.Add("SignInfo-UnProtectedAttr", @"<SignInfo-UnProtectedAttr xmlns=""http://www.cn-cert.com.cn/schema/SignInfo-UnProtectedAttr"">
                        <CertPath><%=CertPath%></CertPath> 
                        </SignInfo-UnProtectedAttr>");
            tSign.Add("detach", "FALSE");
            return tSign;
        }

        /// <summary>
        /// Like CheckUserPin, this replaces signObject with a newly created control before reading
        /// the serial number of certificate index 0. A null serial number is turned into "" before
        /// ToString is called, and any exception also yields "".
        /// </summary>
        public override string GetDeviceNum()
        {
            object selectedCert;
            try
            {
                {
                    Type objectType = Type.GetTypeFromCLSID(new Guid("C13F06BC-837E-4933-BABF-225116C58070")); signObject = Activator.CreateInstance(objectType); objectType.InvokeMember("setInvokeKind", BindingFlags.InvokeMethod, null, signObject, new object[] { "React" }); selectedCert = signObject.GetType().InvokeMember("GetSelectedCert", BindingFlags.InvokeMethod, null, signObject, new object[] { 0 }); object serialNumber = selectedCert.GetType().InvokeMember("getSerialNumber", BindingFlags.InvokeMethod, null, selectedCert, null); if (serialNumber == null) { return ""; } else { return serialNumber.ToString(); }
                }
            }
            catch (Exception e)
            {
                ShowLog("验证PIN码时失败/或证书口令错误。" + e.Message + Environment.NewLine + "详细信息：" + e.StackTrace);
                return "";
            }
        }
    }
}
