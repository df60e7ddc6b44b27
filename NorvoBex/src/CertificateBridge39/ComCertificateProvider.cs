/*
 * Adapts a COM signing control to the CommonCA base by creating it from a fixed class ID and
 * driving it through late-bound calls by member name. Certificate reads share one sequence on the
 * stored instance: set the certificate type, pick certificate slot 0 or 1, load it with CalCert,
 * then read one field with CertDataString, so each read sets its own selection. Signing,
 * verification and decryption compare the control's status string against "0" before fetching a
 * result. CAInit must run before most members touch the control, and CAClose drops it. Most
 * failures are logged and turned into empty strings or "0"/"1" codes instead of being thrown, and
 * the remaining members emit page markup that embeds the same control.
 */
using System;
using System.Text;
using NorvoBex;
using System.Reflection;
using System.IO;
using System.Runtime.InteropServices;//这个要引用
using CaContracts;

using NorvoBex;
namespace CertificateBridge39{
    /// <summary>
    /// Most overrides either drive the shared control instance or return fixed values and markup,
    /// so it holds no state beyond the fields below.
    /// </summary>
    class ComCertificateProvider:NorvoBex.CommonCA
    {
        /// <summary>
        /// Late-bound control instance shared by every member; null until CAInit or
        /// DataVerifyOnServer creates it and again after CAClose. Calls go through InvokeMember on
        /// its runtime type, so each member name is resolved by the COM dispatch interface at run
        /// time.
        /// </summary>
        private System.Object comObject;
        private string[] progIds;

        public ComCertificateProvider()
        {
            // Two-element array handed out by GetProgID.
            progIds = new string[] { "HEBONLINEAX.HebOnlineCtrl.1", "" };
        }

        public override int CAType()
        {
            return 96;
        }
        /// <summary>
        /// Returns the same array instance each time, so a caller that changes an element changes
        /// what later callers see.
        /// </summary>
        public override string[] GetProgID()
        {
            return progIds;
        }

        /// <summary>
        /// 初始化控件
        /// </summary>
        /// <returns></returns>
        public override int CAInit(int mode)
        {
            try {
                // If the class is not registered, creating the instance throws, and the catch logs
                // it and returns 0; the same class ID appears in the object tags emitted by
                // EpClientJS and EpClientObj.
                Type comType = System.Type.GetTypeFromCLSID(new System.Guid("679AD405-79BB-4EEC-8F0E-5C7ED7CD56D6"));
                comObject = System.Activator.CreateInstance(comType);
                return 1;
            } catch (Exception e) {
                WriteLog(LogLevel.Error, "初始化控件失败：" + e.Message + System.Environment.NewLine + "堆栈信息：" + e.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// After this, members that use the field hit a NullReferenceException inside their try
        /// blocks and return their failure value; DataVerifyOnServer is the exception, because it
        /// recreates the instance.
        /// </summary>
        public override void CAClose()
        {
            comObject = null;
        }

        /// <summary>
        /// Sets certificate type 1 before a read. Any exception, including a null control, only
        /// shows a prompt to log in first and is swallowed, so the caller carries on and meets the
        /// same failure at its next call, where its own catch logs it.
        /// </summary>
        public void ConnectDevice()
        {
            try {
                comObject.GetType().InvokeMember("CertType", BindingFlags.InvokeMethod, null, comObject, new object[] { 1 });
            } catch(Exception) {
                ShowLog("请先点击登录，再进行当前操作！");
            }
        }

        /// <summary>
        /// Reports success without touching the control; setup happens in CAInit and in the
        /// per-call selection steps of each reader.
        /// </summary>
        public override int CertInit(int mode, string value1, string value2)
        {
            return 1;
        }
        /// <summary>
        /// 获取证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try {
                ConnectDevice();
                // Selects slot 0 and loads it; the field number passed to CertDataString is what
                // separates this reader from the issuer and context readers, which follow the same
                // steps.
                comObject.GetType().InvokeMember("CertID", BindingFlags.InvokeMethod, null, comObject, new object[] { 0 });
                comObject.GetType().InvokeMember("CalCert", BindingFlags.InvokeMethod, null, comObject, null);
                // A null result from the control would make ToString throw, which the catch turns
                // into an empty string.
                return comObject.GetType().InvokeMember("CertDataString", BindingFlags.InvokeMethod, null, comObject, new object[] { 4 }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error,"获取证书序列号失败："+ e.Message+ System.Environment.NewLine+ "堆栈信息："+e.StackTrace);
                return "";

            }
        }
        /// <summary>
        /// 获取证书颁发者
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try {
                ConnectDevice();
                comObject.GetType().InvokeMember("CertID", BindingFlags.InvokeMethod, null, comObject, new object[] { 0 });
                comObject.GetType().InvokeMember("CalCert", BindingFlags.InvokeMethod, null, comObject, null);
                // Same slot 0 sequence as GetCertSN, reading field 8 instead of field 4.
                return comObject.GetType().InvokeMember("CertDataString", BindingFlags.InvokeMethod, null, comObject, new object[] { 8 }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error,"获取证书颁发者失败："+ e.Message + System.Environment.NewLine + "堆栈信息：" + e.StackTrace);
                return "";

            }
        }
        /// <summary>
        /// 获取证书有效期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try {
                ConnectDevice();
                // Unlike the serial and issuer readers, this selects slot 1 before reading field
                // 6.
                comObject.GetType().InvokeMember("CertID", BindingFlags.InvokeMethod, null, comObject, new object[] { 1 });
                comObject.GetType().InvokeMember("CalCert", BindingFlags.InvokeMethod, null, comObject, null);
                return comObject.GetType().InvokeMember("CertDataString", BindingFlags.InvokeMethod, null, comObject, new object[] { 6 }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error,"获取证书有效期失败："+ e.Message + System.Environment.NewLine + "堆栈信息：" + e.StackTrace);
                return "";

            }
            
        }
        public override string GetCertDN(string name)
        {
            try {
                return "";
            } catch(Exception e) {
                WriteLog(LogLevel.Error,"证书DN失败：" + e.Message + System.Environment.NewLine + "堆栈信息：" + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书序列
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try {
                ConnectDevice();
                comObject.GetType().InvokeMember("CertID", BindingFlags.InvokeMethod, null, comObject, new object[] { 0 });
                comObject.GetType().InvokeMember("CalCert", BindingFlags.InvokeMethod, null, comObject, null);
                // Field 9 of slot 0; GetCertEncrypt reads field 9 of slot 1 instead.
                return comObject.GetType().InvokeMember("CertDataString", BindingFlags.InvokeMethod, null, comObject, new object[] { 9 }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "证书序列失败：" + e.Message + System.Environment.NewLine + "堆栈信息：" + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 签名数据
        /// </summary>
        /// <param name="data">数据</param>
        /// <param name="type">类型 0带原文 1不带原文</param>
        /// <returns></returns>
        public override string SignData(string data, short type)
        {
            try {
                // Sets the type directly rather than through ConnectDevice, so a failure here goes
                // straight to the outer catch and is logged instead of showing the login prompt.
                comObject.GetType().InvokeMember("CertType", BindingFlags.InvokeMethod, null, comObject, new object[] { 1 });
                comObject.GetType().InvokeMember("CertID", BindingFlags.InvokeMethod, null, comObject, new object[] { 0 });
                // Two status gates must both report "0": CalCert loading slot 0, then PKCS7Sign.
                // For example, CalCert "0" and PKCS7Sign "0" returns the signed string, while
                // CalCert "0" and PKCS7Sign "-1" shows the failure message and returns "".
                if ("0" == comObject.GetType().InvokeMember("CalCert", BindingFlags.InvokeMethod, null, comObject, null).ToString()) {
                    if ("0" == comObject.GetType().InvokeMember("PKCS7Sign", BindingFlags.InvokeMethod, null, comObject, new object[] { data, "1" }).ToString()) {
                        return comObject.GetType().InvokeMember("GetStringPKCS7SignedData", BindingFlags.InvokeMethod, null, comObject, null).ToString();
                    } else {
                        ShowLog("签章失败！");
                        return "";
                    }
                } else {
                    ShowLog("签章失败！");
                    return "";
                }
            } catch (Exception ex) {
                // The log entry carries the data being signed as well as the exception details.
                WriteLog(LogLevel.Error, "签名失败：" + ex.Message + System.Environment.NewLine + "堆栈信息：" + ex.StackTrace + System.Environment.NewLine + "数据：" + data);
                return "";
            }
        }
        /// <summary>
        /// 验证本地数据
        /// </summary>
        /// <param name="original">原文</param>
        /// <param name="toVerify">待验数据</param>
        /// <param name="signedData">签章数据</param>
        /// <param name="type">类型 0带原文 1不带原文</param>
        /// <returns></returns>
        public override string DataVerify(string original, string toVerify, string signedData, short type, string extra, short option1, short option2)
        {
            try {
                // Arguments go in the order original, signedData, toVerify, "1", "0". A status of
                // "0" maps to the result "1", and any other status or an exception maps to "0". No
                // certificate selection happens first and a null control is not recreated, so this
                // relies on CAInit.
                if (comObject.GetType().InvokeMember("PKCS7Verify", BindingFlags.InvokeMethod, null, comObject, new object[] { original, signedData, toVerify, "1", "0" }).ToString() == "0") {
                    return "1";
                }
                return "0";
            } catch (Exception ex) {
                WriteLog(LogLevel.Error, "验证本地数据失败：" + ex.Message + System.Environment.NewLine + "堆栈信息：" + ex.StackTrace + System.Environment.NewLine + "原文：" + original + System.Environment.NewLine + "待验数据：" + toVerify + System.Environment.NewLine + "签章数据：" + signedData);
                return "0";
            }
        }
        /// <summary>
        /// 验证服务器数据
        /// </summary>
        /// <param name="original">原文</param>
        /// <param name="signature">待验签数据</param>
        /// <param name="toVerify">待验数据</param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string original, string signature, string toVerify)
        {
            try {
                // Creates the control on demand with the same class ID and stores it in the shared
                // field, so this verification works without CAInit or after CAClose.
                if (comObject == null) {
                    Type comType = System.Type.GetTypeFromCLSID(new System.Guid("679AD405-79BB-4EEC-8F0E-5C7ED7CD56D6"));
                    comObject = System.Activator.CreateInstance(comType);
                }
                // Passes signature third and toVerify second, the reverse of DataVerify's
                // placement. Result codes also differ: a control status of "0" returns "0", while
                // any other status or an exception returns "1".
                if (comObject.GetType().InvokeMember("PKCS7Verify", BindingFlags.InvokeMethod, null, comObject, new object[] { original, toVerify, signature, "1", "0" }).ToString() == "0") {
                    return "0";
                }
                return "1";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "验证服务器数据失败：" + ex.Message + System.Environment.NewLine + "堆栈信息：" + ex.StackTrace);
                return "1";
            }
        }
        public override string GetCertEncrypt()
        {

            try {
                    ConnectDevice();
                    comObject.GetType().InvokeMember("CertID", BindingFlags.InvokeMethod, null, comObject, new object[] { 1 });
                    comObject.GetType().InvokeMember("CalCert", BindingFlags.InvokeMethod, null, comObject, null);
                    return comObject.GetType().InvokeMember("CertDataString", BindingFlags.InvokeMethod, null, comObject, new object[] { 9 }).ToString();
                
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error,"加密证书序列失败：" + e.Message + System.Environment.NewLine + "堆栈信息：" + e.StackTrace);
                return "";
            }

        }
        /// <param name="envelope">加密证书公钥</param>
        /// <param name="keyFilePath">用户存储密钥路径</param>
        /// <returns></returns>
        public override string GetEncryptSK(string envelope, string keyFilePath)
        {
            // A key file on disk takes priority; only when it is absent does the method read the
            // encryption certificate from the control.
            if (System.IO.File.Exists(keyFilePath))
            {
                ShowLog("即将从本地加载密钥");
                // Strips the PKCS7 armor lines and all line breaks, so "-----BEGIN
                // PKCS7-----\r\nABC\r\nDEF\r\n-----END PKCS7-----" becomes "ABCDEF". The read sits
                // outside the try block, so an I/O error here reaches the caller instead of being
                // logged.
                var content = System.IO.File.ReadAllText(keyFilePath).Replace("-----BEGIN PKCS7-----", "").Replace("-----END PKCS7-----", "");
                content = content.Replace("\r", "");
                content = content.Replace("\n", "");

                try
                {
                    // Unpacks the envelope against the stripped file content with option "1". Only
                    // a status of "0" fetches the unpacked data; any other status shows the
                    // failure message and returns "".
                    if ("0" == comObject.GetType().InvokeMember("EnvelopUnpackup", BindingFlags.InvokeMethod, null, comObject, new object[] { envelope, content, "1" }).ToString())
                    {
                        //验证成功，返回话文
                        return comObject.GetType().InvokeMember("GetEnvelopUnpackupData", BindingFlags.InvokeMethod, null, comObject, null).ToString();
                    }

                    ShowLog("解密回话密钥失败");
                    return "";
                }
                catch (Exception ex)
                {

                    WriteLog(LogLevel.Error, "获取加密证书密钥失败：" + ex.Message + System.Environment.NewLine + "堆栈信息：" + ex.StackTrace);
                    return "";
                }

            }
            else
            {
                ShowLog("即将从证书加载密钥");
                try
                {
                    // Same selection as GetCertEncrypt (type 1, slot 1, field 9); the resulting
                    // certificate string takes the place of the file content in the unpack call.
                    comObject.GetType().InvokeMember("CertType", BindingFlags.InvokeMethod, null, comObject, new object[] { 1 });
                    comObject.GetType().InvokeMember("CertID", BindingFlags.InvokeMethod, null, comObject, new object[] { 1 });
                    comObject.GetType().InvokeMember("CalCert", BindingFlags.InvokeMethod, null, comObject, null);
                    String tsCert = comObject.GetType().InvokeMember("CertDataString", BindingFlags.InvokeMethod, null, comObject, new object[] { 9 }).ToString();
                    // An empty certificate field skips the unpack and reports the same failure
                    // message as a failed unpack.
                    if ("" != tsCert)
                    {

                        if ("0" == comObject.GetType().InvokeMember("EnvelopUnpackup", BindingFlags.InvokeMethod, null, comObject, new object[] { envelope, tsCert, "1" }).ToString())
                        {
                            //验证成功，返回话文
                            return comObject.GetType().InvokeMember("GetEnvelopUnpackupData", BindingFlags.InvokeMethod, null, comObject, null).ToString();

                        }
                        ShowLog("解密回话密钥失败");
                        return "";

                    }
                    ShowLog("解密回话密钥失败");
                    return "";
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error,"获取加密证书失败：" + ex.Message + System.Environment.NewLine + "堆栈信息：" + ex.StackTrace);
                    return "";
                }
            }

        }
        /// <summary>
        /// 得到解密的数据
        /// </summary>
        /// <param name="data">被解密的数据</param>
        /// <returns></returns>
        public override string GetDecryptSK(string data)
        {
            try {
                // A status of "0" fetches the decrypted data with argument 0. Any other status
                // returns "" without a message, so callers cannot tell it apart from a caught
                // exception.
                var status = comObject.GetType().InvokeMember("UMDecrypt", BindingFlags.InvokeMethod, null, comObject, new object[] { data }).ToString();
                if ("0" == status) {
                    return comObject.GetType().InvokeMember("GetUMDecryptData", BindingFlags.InvokeMethod, null, comObject, new object[] { 0 }).ToString();
                }
                return "";
            } catch (Exception e) {
                WriteLog(LogLevel.Error, "获取解密的数据失败：" + e.Message + System.Environment.NewLine + "堆栈信息：" + e.StackTrace);
                return "";
            }
        }
        public override StringBuilder EpClientJS()
        {
            var builder = new StringBuilder();
            // The inherited UseCustomLayOut flag picks between two snippets that share the opening
            // script lines and the object tag. The custom branch only removes the .getVeriCode
            // button and moves #sureVerify into #captcha.
            if (UseCustomLayOut) {
                builder.AppendLine("\t<script type=\"text/javascript\" charset=\"gb2312\">");
                builder.AppendLine("\twindow.onload=function(){");
                builder.AppendLine("\t\t$(\".getVeriCode\").attr(\"value\",\"获取验证码\");");
                builder.AppendLine("\t\t$(\".getVeriCode\").remove();");
                builder.AppendLine("\t\tvar verify = $(\"#sureVerify\");");
                builder.AppendLine("\t\t$(\"#captcha\").append(verify);");
                builder.AppendLine("\t}");
                builder.AppendLine("</script>");
                // A zero-size object tag with id fOAE; the string contains a line break and tabs,
                // so the tag's attributes span two lines in the output.
                builder.AppendLine("<OBJECT id=\"fOAE\" classid=\"clsid:679AD405-79BB-4EEC-8F0E-5C7ED7CD56D6\" codebase=\"AlvorioCAServer\"\r\n\t\tstyle=\"LEFT: 0px; TOP: 0px\" type=\"application/x-oleobject\" width=\"0%\" height=\"0%\">");
                builder.AppendLine("<PARAM NAME=\"ShowErrorMessage\" VALUE=\"1\">");
                builder.AppendLine("<PARAM NAME=\"FontName\" VALUE=\"宋体\">");
                builder.AppendLine("<PARAM NAME=\"FontSize\" VALUE=\"9\">");
                builder.AppendLine("<PARAM NAME=\"FontBold\" VALUE=\"0\">");
                builder.AppendLine("<PARAM NAME=\"FontItalic\" VALUE=\"0\">");
                builder.AppendLine("<PARAM NAME=\"FontStrikeout\" VALUE=\"0\">");
                builder.AppendLine("<PARAM NAME=\"FontUnderline\" VALUE=\"0\">");
                builder.AppendLine("</OBJECT>");
            }else
            {
                builder.AppendLine("\t<script type=\"text/javascript\" charset=\"gb2312\">");
                builder.AppendLine("\twindow.onload=function(){");
                builder.AppendLine("\t\t$(\".getVeriCode\").attr(\"value\",\"获取验证码\");");
                builder.AppendLine("\t\t$(\".getVeriCode\").remove();");
                builder.AppendLine("\t\tvar verify = $(\"#sureVerify\");");
                builder.AppendLine("\t\t$(\"#captcha\").append(verify);");
                // The default branch replaces the removed button with a new one that calls
                // verifyGetter(this), so the page must provide that function.
                builder.AppendLine("\t\tvar fakeGetVerifyElem = $(\"<input value='获取验证码' onclick='verifyGetter(this);' type='button' class='getVeriCode'>\");");
                builder.AppendLine("\t\t$(\"#captcha\").append(fakeGetVerifyElem);");
                builder.AppendLine("\t}");
                builder.AppendLine("\tvar pd=document.createElement(\"div\");");
                // This runs as soon as the script is parsed, not on load, so document.body must
                // already exist; the snippet has to sit inside the body element.
                builder.AppendLine("   document.body.insertBefore(pd,document.body.childNodes[0]);");
                builder.AppendLine("   pd.setAttribute(\"id\",\"hebcashowpwd\");");
                // The PIN field is read-only with a limit of 6 characters and is filled only
                // through showKeyBoard, which the page must provide.
                builder.AppendLine("    pd.innerHTML='<p >智能密码键盘：</p><input type=\"password\" maxlength=\"6\" id=\"pin\" readonly onclick=\"javascript:showKeyBoard(&quot;0&quot;,this)\" placeholder=\"请输入pin密码\"  name=\"pin\"  class=\"form-control\">';");
                builder.AppendLine("</script>");
                builder.AppendLine("<OBJECT id=\"fOAE\" classid=\"clsid:679AD405-79BB-4EEC-8F0E-5C7ED7CD56D6\" codebase=\"AlvorioCAServer\"\r\n\t\tstyle=\"LEFT: 0px; TOP: 0px\" type=\"application/x-oleobject\" width=\"0%\" height=\"0%\">");
                builder.AppendLine("<PARAM NAME=\"ShowErrorMessage\" VALUE=\"1\">");
                builder.AppendLine("<PARAM NAME=\"FontName\" VALUE=\"宋体\">");
                builder.AppendLine("<PARAM NAME=\"FontSize\" VALUE=\"9\">");
                builder.AppendLine("<PARAM NAME=\"FontBold\" VALUE=\"0\">");
                builder.AppendLine("<PARAM NAME=\"FontItalic\" VALUE=\"0\">");
                builder.AppendLine("<PARAM NAME=\"FontStrikeout\" VALUE=\"0\">");
                builder.AppendLine("<PARAM NAME=\"FontUnderline\" VALUE=\"0\">");
                builder.AppendLine("</OBJECT>");
            }
            return builder;
        }
        public override StringBuilder EpClientObj()
        {
            var builder = new StringBuilder();
            // Uses id FOAE, which differs in case from the fOAE tag of EpClientJS, and carries no
            // PARAM elements.
            builder.AppendLine("<OBJECT id=\"FOAE\" classid=\"clsid:679AD405-79BB-4EEC-8F0E-5C7ED7CD56D6\" codebase=\"AlvorioCAServer\"\r\n\t\twidth=\"0%\" height=\"0%\">");
            builder.AppendLine("</OBJECT>");
            builder.AppendLine("                ");
            return builder;
        }

        /// <summary>
        /// This and the next two overrides return empty values without consulting the control.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }

        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        public override string ZhengShuType()
        {
            return "";
        }

        /// <summary>
        /// Returns 2 without checking the pin against the control.
        /// </summary>
        public override int CheckUserPin(string pin)
        {
            return 2;
        }
        /// <summary>
        /// Fixed value, independent of the loaded certificate.
        /// </summary>
        public override int GetCerType()
        {
            return 1;
        }
        
    }
}
