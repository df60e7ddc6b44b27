/*
 * Adapts a USB-key certificate device, driven through an ActiveX control hosted on an invisible
 * WinForms Form, to the CommonCA contract: reading certificate fields, signing, encryption,
 * decryption and verification all delegate to that control. CAInit must run before most instance
 * methods, because they dereference the control field it creates, and CAClose drops the control
 * together with the cached PIN and key code. SignData and GetDecryptSK share one flow: query the
 * device status, clear the cached PIN when a different key code shows up, then call
 * EnsurePinVerified, which takes a PIN from an encrypted registry value or a PinDialog. Signatures
 * can be verified locally through the control or by a form POST to a remote service, and two
 * methods emit JavaScript that pages use to embed the control.
 */
using CaContracts;
using NorvoBex;
using EpSignature;
using log4net;
using log4net.Repository;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using System.Net;
using System.Web;
using System.Threading;
using PinDialogs;
namespace UsbKeyCa
{
    class KeyCertificateProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// GetProgID returns this same array instance, so any change a caller makes to its elements
        /// persists for later calls.
        /// </summary>
        string[] progIds = new string[] { "", "" };//返回build的名称
        /// <summary>
        /// Subkey under HKEY_CURRENT_USER that ReadStoredPin reads. Each value under it is named by
        /// a device number and holds an encrypted PIN.
        /// </summary>
        public static string RegistryPath = "SOFTWARE\\UsbKeyCa";//锁点位置
        /// <summary>
        /// Created by CAInit and set to null by CAClose. Most methods that use it catch the
        /// resulting exception, log it and return "" or a failure code when it is null.
        /// </summary>
        Axfly_OcxLib.Axfly_Ocx axflyControl = null;
        /// <summary>
        /// Last PIN that passed verification or was loaded from the registry, with "" meaning none.
        /// Every failure path, a key change and CAClose reset it to "".
        /// </summary>
        string cachedPin = "";
        /// <summary>
        /// Key code of the device that SignData or GetDecryptSK last saw. A different code on a
        /// later call means another key was inserted, and the cached PIN is then discarded.
        /// </summary>
        string currentKeyCode = "";
        /// <summary>
        /// Fixed type code this provider reports through the CommonCA contract.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            return 228;
        }

        /// <summary>
        /// 根据ca类型返回接口传入参数内容，需与第三方提供接口保持一致
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return progIds;
        }

        /// <summary>
        /// Only a zero result from SOF_CheckPin counts as a correct PIN. Exceptions are not caught
        /// here and reach the caller, which is EnsurePinVerified or its own catch.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool VerifyPin(string pin)
        {
            if (axflyControl.SOF_CheckPin(pin) == 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true when the device accepts the cached PIN or a newly entered one. The user is
        /// prompted at most once per call, and there is no retry loop. Only a successful check
        /// leaves cachedPin non-empty; cancel, empty input, a wrong PIN or any exception clears it
        /// and returns false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool EnsurePinVerified()
        {
            try
            {
                string pin = "";
                // When this file sits beside the executable, the PIN stored in the registry for
                // the current device replaces cachedPin. Without the file, only a PIN cached by an
                // earlier call is reused.
                if (File.Exists(Application.StartupPath + "\\" + "PsOAeOj61yc1YzFj0vmIJVxshipVk.dll"))
                {
                    // ReadStoredPin returns "" on any failure, and that value still overwrites
                    // cachedPin, so a PIN cached in memory is dropped and the prompt branch below
                    // runs. GetDeviceNum may throw; the outer catch turns that into false.
                    pin = ReadStoredPin(GetDeviceNum());
                    cachedPin = pin;
                }
                if (cachedPin != "" && cachedPin != null)
                {
                    // A cached PIN the device rejects, for example one stored for an older PIN,
                    // leads to a single prompt.
                    if (!VerifyPin(cachedPin))
                    {
                        PinDialog dialog = new PinDialog();
                        dialog.ShowDialog();
                        pin = dialog.GetPin();
                        // A value of "1" marks the dialog as dismissed, and this is checked before
                        // the entered text.
                        if (dialog.exit == "1")
                        {
                            cachedPin = "";
                            return false;
                        }
                        if (pin == "")
                        {
                            cachedPin = "";
                            MessageBox.Show("口令不能为空");
                            return false;
                        }
                        else
                        {
                            if (VerifyPin(pin))
                            {
                                // Caching the accepted PIN lets later SignData and GetDecryptSK
                                // calls on the same key skip the dialog.
                                cachedPin = pin;
                                return true;
                            }
                            else
                            {
                                cachedPin = "";
                                MessageBox.Show("口令不正确");
                                return false;
                            }
                        }
                    }
                }
                else
                {
                    // No cached PIN: same prompt, cancel, empty and verify sequence as the branch
                    // above.
                    PinDialog dialog = new PinDialog();
                    dialog.ShowDialog();
                    pin = dialog.GetPin();
                    if (dialog.exit == "1")
                    {
                        cachedPin = "";
                        return false;
                    }
                    if (pin == "")
                    {
                        cachedPin = "";
                        MessageBox.Show("口令不能为空");
                        return false;
                    }
                    else
                    {
                        if (VerifyPin(pin))
                        {
                            cachedPin = pin;
                            return true;
                        }
                        else
                        {
                            cachedPin = "";
                            MessageBox.Show("口令不正确");
                            return false;
                        }
                    }
                }



                // Reached only when the cached PIN passed VerifyPin, without showing the dialog.
                return true;
            }
            catch (Exception)
            {
                // Failures from GetDeviceNum, the registry, the control or the dialog all end here
                // with the cache cleared.
                cachedPin = "";
                return false;
            }

        }

        /// <summary>
        /// 加载证书算法组件，调用相关初始化方法（必须先加载所有证书，才能调用对应证书方法）
        /// </summary>
        /// <returns> 1：成功</returns>
        /// <returns>0：失败</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int index)
        {
            try
            {
                // The control is added to a Form between BeginInit and EndInit so the ActiveX
                // wrapper completes initialization. The Form is never shown.
                axflyControl = new Axfly_OcxLib.Axfly_Ocx();
                Form hostForm = new Form();
                ((System.ComponentModel.ISupportInitialize)(axflyControl)).BeginInit();
                hostForm.Controls.Add(axflyControl);
                ((System.ComponentModel.ISupportInitialize)(axflyControl)).EndInit();
                // Returns 1 once the control exists. A failure is logged and returns 0.
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "创建安全控制实例失败:" + ex.Message + Environment.NewLine + "异常详细:" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        ///释放/关闭证书算法组件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // After this, methods that use axflyControl fail until CAInit runs again. Clearing the
            // PIN and key code forces a new verification in the next session.
            axflyControl = null;
            cachedPin = "";
            currentKeyCode = "";
        }

        /// <summary>
        /// 读取证书.
        /// </summary>
        /// <param name="index">设备索引（0,1,2）</param>
        /// <param name="pin">密码</param>
        /// <param name="type">设备证书类型</param>
        /// <returns>1：</returns>
        /// <returns>0：读取证书失败</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int index, string pin, string type)
        {
            try
            {
                // Any non-zero result from this status query counts as failure. The same query,
                // with the same arguments, also guards SignData, GetDecryptSK, CheckUserPin and
                // GetDeviceNum.
                if (axflyControl.GetCAProperty(99, "0")!=0)
                {
                    return 0;
                }
                return 1;

            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "证书初始化:" + ex.Message + Environment.NewLine + "异常详细:" + ex.StackTrace);
                return 0;
            }

        }

        /// <summary>
        /// 证书中获取证书唯一标识，每张证书都是不一样的
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // Read straight from the control's property. Any exception is logged and yields
                // "".
                return axflyControl.CertSerialNumber;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "证书序列号:" + ex.Message + Environment.NewLine + "异常详细:" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        ///获取证书使用者 CN部分 也就是 证书持有者的名字 
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                // Subject common name as the control exposes it, or "" after a logged failure.
                return axflyControl.CommonName;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "证书颁发者:" + ex.Message + Environment.NewLine + "异常详细:" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        ///获取证书有效期
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                // The last four characters of the control's end-date string are dropped. A
                // 14-character value gives its first 10 characters, and a value shorter than four
                // characters throws ArgumentOutOfRangeException, which is caught and yields "".
                string sDate = axflyControl.CertValidEnd;
                sDate= sDate.Substring(0,sDate.Length-4);
                return sDate;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "证书有效期:" + ex.Message + Environment.NewLine + "异常详细:" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取颁发者唯一标识
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string sUserName)
        {
            try
            {
                // The last two characters of the issuer string are dropped. A value shorter than
                // two characters throws, and the catch returns "".
                string strDN = axflyControl.CertIssuer;
                strDN = strDN.Substring(0, strDN.Length - 2);
                return strDN;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "证书颁发者:" + ex.Message + Environment.NewLine + "异常详细:" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        ///获取加密证书 签名证书
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                // Returns the signing certificate as the control provides it through Cert_qm.
                return axflyControl.Cert_qm;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "签名证书:" + ex.Message + Environment.NewLine + "异常详细:" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 签名数据
        /// </summary>
        /// <param name="cNewValue"></param>
        /// <param name="bLocalSign"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string cNewValue,short bLocalSign)
        {
            try
            {
                // Signing requires the device to report ready first, and a non-zero status returns
                // "" before any PIN handling.
                if (axflyControl.GetCAProperty(99, "0") != 0)
                {
                    return "";
                }
                // The first call records the key code. If key A was seen and key B is now
                // inserted, the codes differ, so cachedPin becomes "" and currentKeyCode becomes
                // B, and EnsurePinVerified then asks for B's PIN.
                if (currentKeyCode == "")
                {
                    currentKeyCode = axflyControl.KeyCode;
                }
                else
                {
                    if (currentKeyCode != axflyControl.KeyCode)
                    {
                        cachedPin = "";
                        currentKeyCode = axflyControl.KeyCode;
                    }
                }
                // Cancel, an empty PIN and a wrong PIN all return "", the same value as other
                // failures.
                if (!EnsurePinVerified())
                {
                    return "";
                }
                // The control gives no return value for the signature; it is read from
                // returnValueS after SOF_SignMessage completes.
                axflyControl.SOF_SignMessage(cNewValue);
                return axflyControl.returnValueS;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "签名数据:" + ex.Message + Environment.NewLine + "异常详细:" + ex.StackTrace + Environment.NewLine + "原文:" + cNewValue);
                return "";
            }
        }

        /// <summary>
        /// 验证签名数据签名值一致性
        /// </summary>
        /// <param name="cNewValue">原文</param>
        /// <param name="signdata">签名值</param>
        /// <param name="signcert">对方证书（base64值）</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string cNewValue, string signdata, string signcert,
                                                short idvsrc, string enccert, short idvenc, short idhash)
        {

            try
            {
                // The control reports a valid signature as 0, and this method maps that to "1".
                // Any other result, or an exception, returns "0". The certificate argument is the
                // signer's base64 certificate.
                if (axflyControl.VerifySign_NoKey(signcert, cNewValue, signdata).ToString() == "0")
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "数据完整性验证:" + ex.Message + Environment.NewLine + "异常详细:" + ex.StackTrace + Environment.NewLine + "原文:" + cNewValue + Environment.NewLine + "签名值:" + signdata + Environment.NewLine + "证书base64:" + signcert);
                return "0";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string cNewValue, string signdata, string signcert)
        {
            try
            {

                string url = "https://verify.example/LocalSignAPIServer/PkcsSign/verify";
                string applicationId = "YOUR_APPLICATION_ID";
                string session = "YOUR_SESSION_KEY";
                string body = string.Empty;
                // Placeholders map by index: {2} is the source text, {3} the certificate and {4}
                // the signature. Each value is URL-encoded so that base64 characters such as '+',
                // '/' and '=' reach the server unchanged.
                body = string.Format("applicationId={0}&session={1}&signdata={4}&sourcedata={2}&cert={3}", WebUtility.UrlEncode(applicationId), WebUtility.UrlEncode(session), WebUtility.UrlEncode(cNewValue), WebUtility.UrlEncode(signcert), WebUtility.UrlEncode(signdata));
                body = PostRequest(url, body);
                // Takes the text between the first double quote and the first comma. For a reply
                // of "0,ok" the quote is at index 0 and the comma at 2, so Substring(1, 1) gives
                // 0. A comma before the first quote gives a negative length and throws.
                body = body.Substring(body.IndexOf("\"") + 1, body.IndexOf(",") - body.IndexOf("\"") - 1);
                // An extracted "0" returns "0", and any other extracted text returns "1".
                if (body.Equals("0"))
                {
                    return "0";
                }
                else
                {
                    return "1";
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "数据完整性验证（服务器验证）:" + ex.Message + Environment.NewLine + "异常详细:" + ex.StackTrace);
                return "1";
            }
        }
        /// <summary>
        /// Sends postData as a UTF-8 form-urlencoded POST and returns the whole response body, or
        /// "" when no response stream is present. WebException and other errors are not caught here
        /// and reach the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string PostRequest(string Url, string postData)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
            // 2 * 60 * 1000 = 120000 milliseconds, which is a two-minute timeout.
            request.Timeout = 2 * 60 * 1000;
            request.CookieContainer = null;
            byte[] bs = Encoding.GetEncoding("utf-8").GetBytes(postData);
            request.Method = "POST";
        request.ContentType = "application/x-www-form-urlencoded";
            // ContentLength must be the encoded byte count, not the character count. In UTF-8 one
            // Chinese character takes three bytes.
            request.ContentLength = bs.Length;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(bs, 0, bs.Length);
            }
            using (Stream responseStream = ((HttpWebResponse)request.GetResponse()).GetResponseStream())
            {
                if (responseStream == null)
                {
                    return string.Empty;
                }
                using (StreamReader streamReader = new StreamReader(responseStream, Encoding.GetEncoding("utf-8")))
                {
                    return streamReader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// 加密证书
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                // Returns the encryption certificate as the control provides it through Cert_jm.
                return axflyControl.Cert_jm;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "加密证书:" + ex.Message + Environment.NewLine + "异常详细:" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 对称密钥加密
        /// </summary>
        /// <param name="cNewValue">原文</param>
        /// <param name="path">证书路径</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string cNewValue, string path)
        {
            // With a certificate file at path, the PEM armor and line breaks are stripped and the
            // remaining base64 body goes to Encrypt_NoKey. A file holding BEGIN line, MIIB..., END
            // line becomes just MIIB.... Without the file, the device's own SOF_EncryptData is
            // used instead.
            if (File.Exists(path))
            {
                ShowLog("获取证书成功");
                string cert = File.ReadAllText(path).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                // Both \n and \r are removed, so files with CRLF and LF line endings produce the
                // same string.
                cert = cert.Replace("\n", ""); cert = cert.Replace("\r", "");
                try
                {
                    string sss = axflyControl.Encrypt_NoKey(cNewValue, cert);
                    // A result that is empty or only whitespace is treated as failure and returns
                    // "".
                    sss = sss.Trim();
                    if (sss.Length == 0)
                    {
                        return "";
                    }
                    else
                    {
                        return sss;
                    }
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "对称密钥加密:" + ex.Message + Environment.NewLine + "异常详细:" + ex.StackTrace);
                    return "";

                }
            }
            else
            {
                ShowLog("获取证书文件失败");
                try
                {
                    // This fallback runs without the device-status check or PIN verification that
                    // GetDecryptSK performs, and its result is read from returnValueS.
                    axflyControl.SOF_EncryptData(cNewValue);
                    return axflyControl.returnValueS;

                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "对称密钥加密:" + ex.Message + Environment.NewLine + "异常详细:" + ex.StackTrace);
                    return "";
                }
            }
        }
        /// <summary>
        /// 对称密钥解密
        /// </summary>
        /// <param name="cNewValue">密文</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string cNewValue)
        {
            try
            {
                // Same ready check, key-change detection and PIN verification as SignData, in the
                // same order, before decryption.
                if (axflyControl.GetCAProperty(99, "0") != 0)
                {
                    return "";
                }
                if (currentKeyCode == "")
                {
                    currentKeyCode = axflyControl.KeyCode;
                }
                else
                {
                    if (currentKeyCode != axflyControl.KeyCode)
                    {
                        cachedPin = "";
                        currentKeyCode = axflyControl.KeyCode;
                    }
                }
                if (!EnsurePinVerified())
                {
                    return "";
                }


                // The plaintext is read from returnValueS after SOF_DecryptData completes.
                axflyControl.SOF_DecryptData(cNewValue);
                return axflyControl.returnValueS;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "对称密钥解密:" + ex.Message + Environment.NewLine + "异常详细:" + ex.StackTrace);
                return "";

            }
        }

        /// <summary>
        /// 获取页面需要执行JavaScript与COM通讯核心代码
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            // The codebase path is built only inside an ASP.NET request; elsewhere it stays "" and
            // the object tag gets an empty codebase.
            string path = "";
            if (HttpContext.Current != null)
            {
                // TrimEnd('/') avoids a doubled slash. An ApplicationPath of "/app/" gives
                // "/app/CA/alleno/", and then the current millisecond (0 to 999) is appended, for
                // example "/app/CA/alleno/537".
                path = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + @"/CA/alleno/";
                path += DateTime.Now.Millisecond.ToString();
            }
            StringBuilder JsBuilder = new StringBuilder();
            JsBuilder.AppendLine("function EpClient(Index){");
            JsBuilder.AppendLine("var Dev;");//设备变量
            // Both browser branches look up the same element by its name attribute, so the result
            // does not depend on the user agent.
            JsBuilder.AppendLine("if(window.navigator.userAgent.indexOf(\"MSIE\")>0){");
            JsBuilder.AppendLine("Dev = document.getElementsByName(\"YT8OiUAaTR\")[0];");
            JsBuilder.AppendLine("}else{");//非IE内核浏览器
            JsBuilder.AppendLine("Dev =  document.getElementsByName(\"YT8OiUAaTR\")[0];");
            JsBuilder.AppendLine("}");//非IE内核浏览器
            JsBuilder.AppendLine("return Dev");//设备变量
            JsBuilder.AppendLine("}");
            JsBuilder.AppendLine("function getClientPlugin(request,objArr) {");
            JsBuilder.AppendLine("var reqArrArr=request.split('?');");
            JsBuilder.AppendLine("var reqArr=reqArrArr[0].split('/');");
            JsBuilder.AppendLine("var Ca0_PlugInType='Ca0_'+reqArr[reqArr.length-1];");
            JsBuilder.AppendLine("var Dev =EpClient(0);");
            // A missing element yields 0. Both switch cases write an identical object tag, so the
            // control is emitted whatever status is returned.
            JsBuilder.AppendLine("var strDevName = Dev ? Dev.GetCAProperty(99, 0) : 0;");
            JsBuilder.AppendLine(" switch(strDevName) {");
            JsBuilder.AppendLine("             case " + 0 + ":");
            JsBuilder.AppendLine("//加载USBKEY");
            // In the C# literal, \\' produces \' inside the JavaScript single-quoted string, which
            // keeps the attribute quotes intact within document.write.
            JsBuilder.AppendLine("                 document.write('<object  classid=\\'clsid:7d438efe-7164-4eac-b4cc-d1ed40ec19a8\\' codebase=\\'" + path + "\\'  height=\\'0\\' width=\\'0\\'  id=\\'Axfly-plugin\\'  name=\\'YT8OiUAaTR\\' >' );");
            JsBuilder.AppendLine("                break;");
            JsBuilder.AppendLine("             default:");
            JsBuilder.AppendLine("                 document.write('<object  classid=\\'clsid:7d438efe-7164-4eac-b4cc-d1ed40ec19a8\\' codebase=\\'" + path + "\\' height=\\'0\\' width=\\'0\\'  id=\\'Axfly-plugin\\'  name=\\'YT8OiUAaTR\\' >' );");
            JsBuilder.AppendLine("                break;");
            JsBuilder.AppendLine(" }");
            // Writes "Ca0_" plus the last path segment of the request, without its query, inside
            // the object element. The request "a/b/sign.aspx?x=1" gives "Ca0_sign.aspx".
            JsBuilder.AppendLine(" document.write(Ca0_PlugInType);");
            // Closes the object element opened in the switch above.
            JsBuilder.AppendLine(" document.write('</object>');");
            JsBuilder.AppendLine("}");
            return JsBuilder;
        }
        /// <summary>
        /// 存在"Dev.dll"情况下，获取页面使用插件
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            // Emits a getClient function with an empty body.
            StringBuilder EpClient = new StringBuilder();
            EpClient.AppendLine("function  getClient(Index){");
            EpClient.AppendLine("}");
            return EpClient;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            // This provider reports an empty name here.
            return "";
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder, so callers receive no script from this method.
            StringBuilder EpClient = new StringBuilder();
            return EpClient;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            // Fixed certificate type identifier reported to callers.
            return "2.16.156.112558.9999.1.0.4.5";
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            // Fixed certificate type value reported through the contract.
            return 1;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            // Tells callers that no root certificate check is needed for this provider.
            return false;
        }

        /// <summary>
        /// Uses its own temporary control instead of axflyControl, so it works without CAInit.
        /// Returns 1 for a correct PIN, 0 when the device is not ready or the PIN is wrong, and 2
        /// after a logged exception. A correct PIN is also cached for later SignData and
        /// GetDecryptSK calls.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string Pin)
        {

            Axfly_OcxLib.Axfly_Ocx ocx = new Axfly_OcxLib.Axfly_Ocx();
            Form hostForm = new Form();
            ((System.ComponentModel.ISupportInitialize)(ocx)).BeginInit();
            hostForm.Controls.Add(ocx);
            ((System.ComponentModel.ISupportInitialize)(ocx)).EndInit();
            try
            {
                if (ocx.GetCAProperty(99, "0") != 0)
                {
                    return 0;
                }
                if (ocx.SOF_CheckPin(Pin) == 0)
                {
                    cachedPin = Pin;
                    return 1;
                }
                else
                {
                    cachedPin = "";
                    return 0;
                }

            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "校验PIN码:" + ex.Message + Environment.NewLine + "异常详细:" + ex.StackTrace);
                return 2;
            }
            finally
            {
                ocx = null;
            }


        }

        /// <summary>
        /// Always returns "1".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string CheckCert()
        {
            try
            {
                return "1";
            }
            catch (Exception)
            {
                return "0";
            }
        }

        /// <summary>
        /// Reads the inserted key's code through a temporary control, returning "" when the device
        /// is not ready and turning a null code into "". Exceptions are logged and rethrown, so
        /// EnsurePinVerified's catch handles them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            string k = "";
            Axfly_OcxLib.Axfly_Ocx ocx = new Axfly_OcxLib.Axfly_Ocx();
            Form hostForm = new Form();
            ((System.ComponentModel.ISupportInitialize)(ocx)).BeginInit();
            hostForm.Controls.Add(ocx);
            ((System.ComponentModel.ISupportInitialize)(ocx)).EndInit();
            try
            {
                if (ocx.GetCAProperty(99, "0") != 0)
                {
                    return "";
                }
                k = ocx.KeyCode;
                if (k == null)
                {
                    k = "";
                }
                return k;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "获取设备唯一标识:" + ex.Message + Environment.NewLine + "异常详细:" + ex.StackTrace);
                throw ex;
            }
            finally
            {
                ocx = null;
            }
        }

        /// <summary>
        /// A new dictionary with the same three fixed entries is built on each call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>() { { "VersionName", "两网一化CA" }, { "VersionDesc", "" }, { "VersionCode", "3.0" } };
        }


        /// <summary>
        /// Reads the value named cSN under RegistryPath and decrypts it with 3DES. The key is cSN
        /// padded with '0' to eight characters and cut to eight: "12345" gives "12345000" and
        /// "ABCDEFGHIJ" gives "ABCDEFGH". A missing value, a null cSN or a decryption error all
        /// yield "".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ReadStoredPin(string cSN)
        {
            try
            {
                string pw = ReadRegistryValue((Microsoft.Win32.RegistryKey)Microsoft.Win32.Registry.CurrentUser, RegistryPath, cSN);
                if (pw != "")
                {

                    return ComFunction.Decrypt3DES(pw, cSN.PadRight(8, '0').Substring(0, 8));
                }
                else
                {
                    return "";
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Opens the subkey with write access. A missing subkey returns "". A missing value makes
        /// GetValue return null, and the NullReferenceException from ToString is swallowed, so ""
        /// is returned. An exception from OpenSubKey itself is not caught here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ReadRegistryValue(Microsoft.Win32.RegistryKey root, string subKeyPath, string valueName)
        {
            string registryValue = "";
            Microsoft.Win32.RegistryKey subKey = root.OpenSubKey(subKeyPath, true);
            if (subKey != null)
            {
                try
                {
                    registryValue = subKey.GetValue(valueName).ToString();
                }
                catch (Exception) { }
            }
            return registryValue;
        }
    }
}
