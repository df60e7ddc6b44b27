/*
 * Adapts the AxHncaCtrl ActiveX control to the NorvoBex CommonCA contract, so certificate lookups,
 * SM2 signing and verification, and envelope encryption all go through one control instance.
 * CAInit must run first: it builds a HostForm and keeps that form's control in caControl, and
 * CAClose drops the reference again. Most certificate getters call SelectCert before reading a
 * GetCertInfo field, and most wrap the control call in a try that logs through WriteLog and
 * returns an empty string or "false". Server-side verification instead posts to a URL taken from
 * the CertUrl app setting and throws AlvorioCAException on failure. The Ep* methods return HTML
 * and JavaScript text for the client page.
 */
using System;
using System.Text;
using NorvoBex;
using System.Reflection;
using System.IO;
using System.Runtime.InteropServices;
using System.Net;
using System.Configuration;
using AxHncaCtrlLibN;
using System.Windows.Forms;
using CertForms;


namespace CertProvider2
{
    internal class CaCertProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Set by CAInit and cleared by CAClose; every instance method that talks to the control
        /// reads this field, so calling them before CAInit or after CAClose raises
        /// NullReferenceException, which the try blocks turn into a log entry and an empty result.
        /// </summary>
        public AxHncaCtrlLibN.AxHncaCtrl caControl;
        /// <summary>
        /// GetProgID hands out this array itself, not a copy.
        /// </summary>
        private String[] _progID = { "WLYXT.HEBCASvsClient.1" };

        public override int CAType()
        {
            return (int)NorvoBex.CABase.CAType.HeBei;
        }

        public override string[] GetProgID()
        {
            return _progID;
        }

        /// <summary>
        /// 初始化OCX
        /// </summary>
        public override int CAInit(int pageId)
        {
            try
            {

                HostForm frm = new HostForm();
                // The form is never shown; it only exists so the ActiveX control gets created with
                // its stored OCX state, and only the control reference is kept.
                this.caControl = frm.axHncaCtrl1;
                return 1;

            }
            catch (Exception e)
            {

                WriteLog(CABase.LogLevel.Error, "CAInit调用失败：" + e.Message + Environment.NewLine + "\r\n" + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 关闭
        /// </summary>
        public override void CAClose()
        {
            // Only the reference is dropped; the control and its hidden form are not disposed
            // here.
            this.caControl = null;
        }

        /// <summary>
        /// 选取证书
        /// </summary>
        public string SelectCert()
        {
            // SelectCert and SelectEncryptCert have no try of their own, so a control failure
            // propagates to whichever caller invoked them.
            this.caControl.SetCertChooseType(1);
            // "ALL" lets any certificate be chosen, whereas SelectEncryptCert passes "EncryptSign"
            // to ask for the encryption certificate; the string result of SetCertEx is returned to
            // the caller unchanged.
            return this.caControl.SetCertEx("ALL", "", "", "", "", "", "true").ToString();
        }

        public string SelectEncryptCert()
        {
            this.caControl.SetCertChooseType(1);
            return this.caControl.SetCertEx("EncryptSign", "", "", "", "", "", "true").ToString();
        }


        /// <summary>
        /// 证书初始化
        /// </summary>
        public override int CertInit(int pageId, String debug, String UseCustomLayOutJS)
        {
            try
            {
                // No control call is made here; the method reports success (1) unconditionally.
                return 1;

            }
            catch (Exception e)
            {

                WriteLog(CABase.LogLevel.Error, "CertInit调用失败：" + e.Message + Environment.NewLine + "\r\n" + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获取证书序列号
        /// </summary>
        public override String GetCertSN()
        {
            try
            {
                SelectCert();
                
                // GetCertInfo index 2 is the field this method returns as the serial number; the
                // other getters use 0, 1, 6 and 8 for their own fields.
                return this.caControl.GetCertInfo(2, "");
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "GetCertSN调用失败：" + e.Message + Environment.NewLine + "\r\n" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书所属单位名称
        /// </summary>
        public override String GetCertUnitName()
        {

            // This SelectCert call sits outside the try, so a failure while selecting reaches the
            // caller instead of being logged and turned into an empty string.
            SelectCert();
            try
            {

                string serial = this.caControl.GetCertInfo(0, "");
                // Takes the text between "/OU=" and "/CN=". For "/C=CN/OU=Acme/CN=Bob", "/OU=" is
                // at 5 so the start is 9, "/CN=" is at 13 so the length is 4, giving "Acme". If
                // "/CN=" is absent its index is -1, the length goes negative, Substring throws,
                // and the catch returns "".
                return serial.Substring(serial.IndexOf("/OU=") + 4, serial.IndexOf("/CN=") - (serial.IndexOf("/OU=") + 4));
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "GetCertUnitName调用失败：" + e.Message + Environment.NewLine + "\r\n" + e.StackTrace);
                return "";
            }


        }

        /// <summary>
        /// 获取证书有效期日期
        /// </summary>
        public override String GetCertValidDate()
        {

            try
            {

                SelectCert();
                return this.caControl.GetCertInfo(6, "");
            }
            catch (Exception e)
            {

                WriteLog(CABase.LogLevel.Error, "GetCertValidDate调用失败：" + e.Message + Environment.NewLine + "\r\n" + e.StackTrace);
                return "";
            }



        }

        /// <summary>
        /// 获取证书Subject
        /// </summary>
        public override String GetCertDN(String Password)
        {

            try
            {

                // Unlike the other getters no SelectCert runs first, so the control answers with
                // whatever certificate an earlier call left selected; the Password argument is not
                // passed on.
                return this.caControl.GetCertInfo(1, "");
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "GetCertDN调用失败：" + e.Message + Environment.NewLine + "\r\n" + e.StackTrace);
                return "";
            }


        }

        /// <summary>
        /// 获取证书base64
        /// </summary>
        public override String GetCertConext()
        {
            try
            {

                SelectCert();
                // Index 8 is the base64 certificate field; GetCertEncrypt and the UKEY branch of
                // GetEncryptSK read the same index after selecting the encryption certificate
                // instead.
                return this.caControl.GetCertInfo(8, "");
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "GetCertConext调用失败：" + e.Message + Environment.NewLine + "\r\n" + e.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// 数字签名
        /// </summary>
        public override String SignData(String Message, short Encode)
        {
            string date = "";
            try
            {
                SelectCert();
                // Signs with the certificate just chosen by SelectCert; the empty first argument
                // is passed to SM2Sign as is, and the Encode parameter plays no part.
                date = this.caControl.SM2Sign("", Message);
                return date.ToString();
            }
            catch (Exception e)
            {
                // On failure the signed message is written into the log together with the
                // exception.
                WriteLog(CABase.LogLevel.Error, "SignData调用失败：" + e.Message + Environment.NewLine + "\r\n" + e.StackTrace + "\r\n" + "message" + Message);
                return "";
            }

        }





        /// <summary>
        /// 验证数字签名
        /// </summary>
        public override String DataVerify(String Message, String signature, String cert, short Encode, String HashAlg, short HashPriori, short HashLen)
        {

            try
            {

                // The control's 0 result is mapped to the string "true" and any other value to
                // "false"; the Encode, HashAlg, HashPriori and HashLen arguments are not used.
                if (this.caControl.SM2Verify(cert, Message, signature) == 0)
                {
                    return "true";
                }
                else
                {
                    return "false";
                }
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "DataVerify调用失败：" + e.Message + Environment.NewLine + "\r\n" + e.StackTrace + "\r\n" + "message" + Message + "\r\n" + "signature" + signature + "\r\n" + "cert" + cert);
                // Any exception, including a null caControl, is reported as a failed verification
                // rather than rethrown.
                return "false";
            }
        }

        /// <summary>
        /// 获取联网请求verify的返回数据
        /// </summary>
        public static int SendVerifyRequest(string url, string branchUnit, string Message, string Signature, string cert, string encode)
        {

            try
            {
                // Performs a blocking form-encoded POST and treats the whole response body as an
                // integer verdict.
                HttpWebRequest myRequest = (HttpWebRequest)WebRequest.Create(url);
                myRequest.Method = "POST";
                // Timeout is in milliseconds, so the request gives up after five seconds and the
                // failure surfaces as AlvorioCAException below.
                myRequest.Timeout = 5000;
                myRequest.ContentType = "application/x-www-form-urlencoded";
                // Each value is percent-escaped with Uri.EscapeDataString so characters such as
                // '&', '=' or '+' in base64 data cannot split the form fields; actiontype is fixed
                // at 2.
                string mainData = String.Format("message={0}&digestvalue={1}&certvalue={2}&actiontype=2", Uri.EscapeDataString(Message), Uri.EscapeDataString(Signature), Uri.EscapeDataString(cert), branchUnit);
                // The encode argument names the text encoding for the body bytes;
                // Encoding.GetEncoding throws on an unknown name, which lands in the catch.
                byte[] bytes = Encoding.GetEncoding(encode).GetBytes(mainData);
                myRequest.ContentLength = bytes.Length;
                Stream outStream = myRequest.GetRequestStream();
                outStream.Write(bytes, 0, bytes.Length);
                outStream.Close();
                HttpWebResponse result = (HttpWebResponse)myRequest.GetResponse();
                StreamReader readerMethod = new StreamReader(result.GetResponseStream());
                string testresult = readerMethod.ReadToEnd();

                // The body must be a bare integer, for example "1" yields 1; extra text or an
                // empty body makes int.Parse throw.
                return int.Parse(testresult);
            }
            catch (Exception e)
            {
                // Every failure, whether network, HTTP status or parsing, is rethrown as
                // AlvorioCAException carrying the full exception text.
                throw new AlvorioCAException(0, e.ToString(), null);
            }

        }

        /// <summary>
        /// 服务器验证
        /// </summary>
        public override String DataVerifyOnServer(String Message, String cert, String signature)
        {

            try
            {
                string url = "";
                string branchUnit = "";
                string password = "";
                // The CertUrl setting must hold at least three '@'-separated fields; the first is
                // the endpoint URL.
                if (System.Configuration.ConfigurationManager.AppSettings["CertUrl"] != null)
                {
                    string configStr = System.Configuration.ConfigurationManager.AppSettings["CertUrl"];
                    // Split keeps every field, so a setting with fewer than three parts throws
                    // IndexOutOfRangeException, which neither catch below handles and so reaches
                    // the caller unwrapped.
                    String[] arr = configStr.Split('@');
                    url = arr[0].ToString();
                    branchUnit = arr[1].ToString();
                    password = arr[2].ToString();

                }
                else
                {
                    throw new AlvorioCAException(0, "未配置CertUrl！", null);
                }

                // Only a server result of exactly 0 counts as a failed verification; any other
                // integer, such as 1 or -1, returns "true".
                if (SendVerifyRequest(url, branchUnit, Message, signature, cert, password) == 0)
                {
                    return "false";
                }
                else
                {
                    return "true";
                }
            }
            catch (TargetInvocationException e)
            {
                // AlvorioCAException thrown by SendVerifyRequest or by the missing-setting check
                // is not one of the caught types and propagates unchanged.
                throw new AlvorioCAException(0, "Data verification error: " + e.InnerException.Message, null);
            }
            catch (COMException e)
            {
                throw new AlvorioCAException(0, "Data verification error: " + e.InnerException.Message, null);
            }
        }

        /// <summary>
        /// 获取证书base64(加密证书)
        /// </summary>
        public override String GetCertEncrypt()
        {
            try
            {
                SelectEncryptCert();
                return this.caControl.GetCertInfo(8, "");
            }
            catch (Exception e)
            {

                WriteLog(CABase.LogLevel.Error, "GetCertConext调用失败：" + e.Message + Environment.NewLine + "\r\n" + e.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// 加密
        /// </summary>
        public override String GetEncryptSK(String Message, string CertPath)
        {
            string data = "";
            string sec;
            // A readable certificate file at CertPath takes priority; otherwise the encryption
            // certificate on the key is used.
            if (File.Exists(CertPath))
            {
                ShowLog("[CustomFunction]使用证书进行加密");
                // Removing the PEM header and footer and then every CR and LF leaves only the
                // base64 body, the same single-line form the UKEY branch obtains from
                // GetCertInfo(8).
                sec = File.ReadAllText(CertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                sec = sec.Replace("\r", "");
                sec = sec.Replace("\n", "");
                try
                {
                    // Errors from the control are logged and leave data as "", but
                    // File.ReadAllText above runs outside this try, so a read error propagates to
                    // the caller.
                    data = this.caControl.GMSM2EncryptEnvelop(Message, sec);

                }
                catch (Exception e)
                {
                    WriteLog(CABase.LogLevel.Error, "GetEncryptSK调用失败：" + e.Message + Environment.NewLine + "\r\n" + e.StackTrace);
                    data = "";
                }
            }
            else
            {
                ShowLog("[CustomFunction]使用UKEY中加密证书进行加密");
                try
                {

                    // Selecting the encryption certificate first makes index 8 return that
                    // certificate rather than the signing one.
                    SelectEncryptCert();
                    string secData = this.caControl.GetCertInfo(8, "");
                    data = this.caControl.GMSM2EncryptEnvelop(Message, secData);
                }
                catch (Exception e)
                {
                    WriteLog(CABase.LogLevel.Error, "GetEncryptSK调用失败：" + e.Message + Environment.NewLine + "\r\n" + e.StackTrace);
                    data = "";
                }

            }
            return data;
        }

        /// <summary>
        ///解密
        /// </summary>
        public override String GetDecryptSK(String Message)
        {


            try
            {
                // No certificate is selected beforehand; the control decrypts with whatever key it
                // resolves itself, and failures are logged and return "".
                return this.caControl.GMSM2DecryptEnvelop(Message);
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "GetDecryptSK调用失败：" + e.Message + Environment.NewLine + "\r\n" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 插件JS数据
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            // Both branches emit the same startup calls and the same SetEvent function; they
            // differ only in how the load result is shown, layer.alert popups positioned by
            // FailLocation and SuccessLocation versus plain browser alerts.
            if (UseCustomLayOut)
            {
                // The generated script relies on page globals CAEnable and objECtrl; objECtrl is
                // the OBJECT tag that EpClientObj writes.
                sb.AppendLine("if(CAEnable!=1)");
                sb.AppendLine("{var index=layer.alert('痛的ca插件:' + objECtrl.GetLastErrStr(), ");
                sb.AppendLine("{icon:8,offset:'" + FailLocation + "', ");
                sb.AppendLine("skin: 'layui-layer-molv', ");
                sb.AppendLine("closeBtn: 1, ");
                sb.AppendLine("anim: 5, ");
                sb.AppendLine("shade :false  , ");
                sb.AppendLine("cancel: function(index){ layer.close(index);}, ");
                sb.AppendLine("btn:['关闭']},function(index){layer.close(index)});}");
                sb.AppendLine("else");
                sb.AppendLine("{var index=layer.alert(\"" + SuccessText + "\", ");
                sb.AppendLine("{icon: 1, ");
                sb.AppendLine("offset:'" + SuccessLocation + "', ");
                sb.AppendLine("skin: 'layui-layer-molv', ");
                sb.AppendLine("closeBtn: 1, ");
                sb.AppendLine("anim: 5, ");
                sb.AppendLine("shade :false , ");
                sb.AppendLine("cancel: function(index){ layer.close(index);}, ");
                sb.AppendLine("btn:['关闭']},function(index){layer.close(index)});}");
                sb.AppendLine("CertInit();");
                sb.AppendLine("SetDocumentEvent();");
                sb.AppendLine("AttachEvent();");
                // SetEvent copies the Ep* script globals into hidden inputs; with no argument it
                // targets the bare ids, otherwise each id is prefixed with inputID, so "A" writes
                // to "AEpCertSN" and so on.
                sb.AppendLine("function SetEvent(inputID)");
                sb.AppendLine("{");
                sb.AppendLine("if(inputID == null){");
                sb.AppendLine("document.getElementById(\"EpServerType\").value = EpSvrType;");
                sb.AppendLine("document.getElementById(\"EpAutoSelCert\").value = EpAutoCert;");
                sb.AppendLine("document.getElementById(\"EpSvrVersion\").value = EpSvrVer;");
                sb.AppendLine("document.getElementById(\"EpEnableSeal\").value = EpEnableSeal;");
                sb.AppendLine("document.getElementById(\"EpAutoLogout\").value = EpAutoLogout;");
                sb.AppendLine("document.getElementById(\"EpLastErrNO\").value = EpLastErrNO;");
                sb.AppendLine("document.getElementById(\"EpLastErrStr\").value = EpLastErrStr;");
                sb.AppendLine("document.getElementById(\"EpEnableSilent\").value = EpEnableSilent;");
                sb.AppendLine("document.getElementById(\"EpCertOID\").value = EpCertOID;");
                sb.AppendLine("document.getElementById(\"EpCertSN\").value =EpCertSN;");
                sb.AppendLine("document.getElementById(\"EpCertUnitName\").value = EpCertUnitName;");
                sb.AppendLine("document.getElementById(\"EpOpType\").value = EpOpType;");
                sb.AppendLine("}else{");
                sb.AppendLine("document.getElementById(inputID+\"EpServerType\").value = EpSvrType;");
                sb.AppendLine("document.getElementById(inputID+\"EpAutoSelCert\").value = EpAutoCert;");
                sb.AppendLine("document.getElementById(inputID+\"EpSvrVersion\").value = EpSvrVer;");
                sb.AppendLine("document.getElementById(inputID+\"EpEnableSeal\").value = EpEnableSeal;");
                sb.AppendLine("document.getElementById(inputID+\"EpAutoLogout\").value = EpAutoLogout;");
                sb.AppendLine("document.getElementById(inputID+\"EpLastErrNO\").value = EpLastErrNO;");
                sb.AppendLine("document.getElementById(inputID+\"EpLastErrStr\").value = EpLastErrStr;");
                sb.AppendLine("document.getElementById(inputID+\"EpEnableSilent\").value = EpEnableSilent;");
                sb.AppendLine("document.getElementById(inputID+\"EpCertOID\").value = EpCertOID;");
                sb.AppendLine("document.getElementById(inputID+\"EpCertSN\").value =EpCertSN;");
                sb.AppendLine("document.getElementById(inputID+\"EpCertUnitName\").value = EpCertUnitName;");
                sb.AppendLine("document.getElementById(inputID+\"EpOpType\").value = EpOpType;");
                sb.AppendLine("}");
                sb.AppendLine("}");

            }
            else
            {
                // onLoad is defined, run, then redefined and run again: the first run alerts the
                // control's last error when CAEnable is not 1, the second alerts SuccessText when
                // it is 1, so exactly one message appears.
                sb.AppendLine("var onLoad = function() {");
                sb.AppendLine("if(CAEnable!=1)");
                sb.AppendLine("alert(objECtrl.GetLastErrStr());");
                sb.AppendLine("};");
                sb.AppendLine("onLoad();");
                sb.AppendLine("onLoad = function() {");
                sb.AppendLine("if(CAEnable==1)");
                sb.AppendLine("alert(\"" + SuccessText + "\");");
                sb.AppendLine("};");
                sb.AppendLine("onLoad();");
                sb.AppendLine("CertInit();");
                sb.AppendLine("SetDocumentEvent();");
                sb.AppendLine("AttachEvent();");
                sb.AppendLine("function SetEvent(inputID)");
                sb.AppendLine("{");
                sb.AppendLine("if(inputID == null){");
                sb.AppendLine("document.getElementById(\"EpServerType\").value = EpSvrType;");
                sb.AppendLine("document.getElementById(\"EpAutoSelCert\").value = EpAutoCert;");
                sb.AppendLine("document.getElementById(\"EpSvrVersion\").value = EpSvrVer;");
                sb.AppendLine("document.getElementById(\"EpEnableSeal\").value = EpEnableSeal;");
                sb.AppendLine("document.getElementById(\"EpAutoLogout\").value = EpAutoLogout;");
                sb.AppendLine("document.getElementById(\"EpLastErrNO\").value = EpLastErrNO;");
                sb.AppendLine("document.getElementById(\"EpLastErrStr\").value = EpLastErrStr;");
                sb.AppendLine("document.getElementById(\"EpEnableSilent\").value = EpEnableSilent;");
                sb.AppendLine("document.getElementById(\"EpCertOID\").value = EpCertOID;");
                sb.AppendLine("document.getElementById(\"EpCertSN\").value =EpCertSN;");
                sb.AppendLine("document.getElementById(\"EpCertUnitName\").value = EpCertUnitName;");
                sb.AppendLine("document.getElementById(\"EpOpType\").value = EpOpType;");
                sb.AppendLine("}else{");
                sb.AppendLine("document.getElementById(inputID+\"EpServerType\").value = EpSvrType;");
                sb.AppendLine("document.getElementById(inputID+\"EpAutoSelCert\").value = EpAutoCert;");
                sb.AppendLine("document.getElementById(inputID+\"EpSvrVersion\").value = EpSvrVer;");
                sb.AppendLine("document.getElementById(inputID+\"EpEnableSeal\").value = EpEnableSeal;");
                sb.AppendLine("document.getElementById(inputID+\"EpAutoLogout\").value = EpAutoLogout;");
                sb.AppendLine("document.getElementById(inputID+\"EpLastErrNO\").value = EpLastErrNO;");
                sb.AppendLine("document.getElementById(inputID+\"EpLastErrStr\").value = EpLastErrStr;");
                sb.AppendLine("document.getElementById(inputID+\"EpEnableSilent\").value = EpEnableSilent;");
                sb.AppendLine("document.getElementById(inputID+\"EpCertOID\").value = EpCertOID;");
                sb.AppendLine("document.getElementById(inputID+\"EpCertSN\").value =EpCertSN;");
                sb.AppendLine("document.getElementById(inputID+\"EpCertUnitName\").value = EpCertUnitName;");
                sb.AppendLine("document.getElementById(inputID+\"EpOpType\").value = EpOpType;");
                sb.AppendLine("}");
                sb.AppendLine("}");
            }

            return sb;
        }



        /// <summary>
        /// 插件对象数据
        /// </summary>
        public override StringBuilder EpClientObj()
        {

            StringBuilder sb = new StringBuilder();

            // Both objects are zero-sized; they are present for scripting, not display, and
            // CODEBASE points at the cab packages relative to the page.
            sb.AppendLine("<OBJECT ID=\"objECtrl\" CODEBASE=\"ocx/ekey/ekeyCtrl.cab\" CLASSID=\"CLSID:F465F2D6-05F0-43CF-850A-6294B7026E4F\" height=\"0\" width=\"0\" VIEWASTEXT from=\"jcontrol\"></OBJECT>");
            sb.AppendLine("<OBJECT ID = 'SeallInterface' CLASSID = 'CLSID:705FCD9B-5A35-4034-969E-2405D59C359F' CODEBASE =\"ocx/net_seal/SealInterface.cab\" height=\"0\" width=\"0\" VIEWASTEXT from=\"jcontrol\"></OBJECT>");
            return sb;
        }

        /// <summary>
        /// 插件JS4JS数据
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            // No extra script is needed for this provider, so an empty builder is returned.
            return sb;
        }



        /// <summary>
        /// 插件轴名称
        /// </summary>
        public override String EpClientAxdName()
        {

            // Returns an empty name rather than null.
            return "";
        }

        /// <summary>
        /// 证书类型
        /// </summary>
        public override String ZhengShuType()
        {
            return "1";
        }

        /// <summary>
        /// 校验PIN码加密狗密码是否正确:2 正确 0
        /// </summary>
        /// <param name="Pin">PIN码</param>
        /// <returns>2为正确，0为不正确</returns>
        public override int CheckUserPin(String Pin)
        {
            // No check is made: every PIN gets 2, the value the summary lists as correct.
            return 2;
        }

        /// <summary>
        /// 证书类型
        /// </summary>
        public override int GetCerType()
        {
            // Reports the RSA certificate type, although signing and encryption above go through
            // the control's SM2 methods.
            return (int)NorvoBex.CABase.CertType.RSA;
        }



        public CaCertProvider()
            : base()
        {
        }
    }

}
