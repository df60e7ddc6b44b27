/*
 * Adapts a certificate ActiveX control to the NorvoBex.CommonCA contract. CAInit, or the lazy
 * paths in CheckUserPin and GetDeviceNum, creates a CertForms.HostForm and keeps its axHncaCtrl1
 * as ActiveControl, which every other call shares and CAClose clears. Most getters and crypto
 * calls first select a signing or encryption certificate through SetCertEx with interactive
 * choosing, then read a numbered field with GetCertInfo or call an SM2 routine. Each method
 * catches its own failures, logs them and returns an empty string, "0" or a code instead of
 * throwing. DataVerifyOnServer posts to the umps_url endpoint through VerifyOnServer, and
 * EpClientJS and EpClientObj emit browser script that drives the same ProgID on the client side.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Configuration;
using CertForms;
namespace CertificateAdapter5
{
    class CertificateProvider13 : NorvoBex.CommonCA
    {
        /// <summary>
        /// Shared state for every call. It is null until CAInit or a lazy path sets it, and null
        /// again after CAClose. Methods that don't create it then hit a null reference, which their
        /// catch blocks log and turn into their failure value.
        /// </summary>
        public AxHncaCtrlLibN.AxHncaCtrl ActiveControl = null;
        public CertificateProvider13()
        {
            // EpClientJS writes this same ProgID string into the client script it generates.
            this.progIds = new string[] { "Hebca110.HebcaObjectSafeX.2" };
        }
        private string[] progIds;
        public override int CAType()
        {
            return 179;
        }
        public override string[] GetProgID()
        {
            return progIds;
        }

        public override int CAInit(int lOption)
        {
            try
            {
                // Only the control is kept. The hostForm local itself is not stored or shown here.
                CertForms.HostForm hostForm = new CertForms.HostForm();
                this.ActiveControl = hostForm.axHncaCtrl1;
                return 1;
            }
            catch (Exception x)
            {
                ShowLog("数科证书初始化异常:" + x.Message + Environment.NewLine + "StackTrace:" + x.StackTrace);
                return 0;
            }

        }
        /// <summary>
        /// 关闭设备 释放
        /// </summary>
        public override void CAClose()
        {
            // Afterwards only CheckUserPin and GetDeviceNum recreate the control. The other
            // methods fail into their catch blocks until CAInit runs again.
            this.ActiveControl = null;
        }

        public string SelectSignCertificate()
        {
            this.ActiveControl.SetCertChooseType(1);     //设置选择类型，0自动选择，1交互式选择
            // No caller in this class uses the returned string. Callers rely only on the selection
            // this makes before their own GetCertInfo or SM2 call. This method has no try block,
            // so a null ActiveControl throws to the caller.
            return this.ActiveControl.SetCertEx("", "", "", "", "", "", "").ToString();
        }

        public string SelectEncryptCertificate()
        {
            this.ActiveControl.SetCertChooseType(1);     //设置选择类型，0自动选择，1交互式选择
            // Differs from SelectSignCertificate only in the first argument, "1=1".
            // GetCertEncrypt, GetDecryptSK, CheckUserPin and GetEncryptSK (when no certificate
            // file exists) use this selection.
            return this.ActiveControl.SetCertEx("1=1", "", "", "", "", "", "").ToString();
        }

        /// <summary>
        /// 证书环境初始化
        /// </summary>
        /// <param name="lOption"></param>
        /// <param name="pwd"></param>
        /// <param name="pin"></param>
        /// <returns></returns>
        public override int CertInit(int lOption, string pwd, string pin)
        {
            // Always reports success without touching the control.
            return 1;
        }

        /// <summary>
        /// 从证书中提取证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // Each getter reselects before reading. With choose type 1 set on every selection,
                // each call can prompt the user again.
                this.SelectSignCertificate();
                return this.ActiveControl.GetCertInfo(2, "");
            }
            catch (Exception x)
            {
                ShowLog("数科获取证书序列号异常:" + x.Message + Environment.NewLine + "StackTrace:" + x.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 从证书中提取单位名称
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                this.SelectSignCertificate();
                string certSubject = this.ActiveControl.GetCertInfo(0, "");
                string unitName;
                // Worked example: for a subject "CN=x, O=Unit A, C=CN", startIndex finds the first
                // "O=". The substring becomes "Unit A, C=CN", and the cut at the first comma
                // leaves "Unit A". If the subject has no "O=", the result is "". If nothing
                // follows the unit, the text runs to the end of the subject.
                int startIndex = certSubject.IndexOf("O=");
                unitName = startIndex == -1 ? "" : certSubject.Substring(startIndex + 2);
                int endIndex = unitName.IndexOf(",");  //截取“O=”后面的字符串，且截到“，”结束
                if (endIndex != -1)
                {
                    unitName = unitName.Substring(0, endIndex);
                }
                return unitName;
            }
            catch (Exception x)
            {
                ShowLog("数科获取单位名称异常:" + x.Message + Environment.NewLine + "StackTrace:" + x.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 从证书中提取到期时间
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                this.SelectSignCertificate();
                return this.ActiveControl.GetCertInfo(6, "");
            }
            catch (Exception x)
            {
                ShowLog("数科获取到期时间异常:" + x.Message + Environment.NewLine + "StackTrace:" + x.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 从证书中提取证书DN值
        /// </summary>
        /// <returns></returns>
        public override string GetCertDN(string strPin)
        {
            try
            {
                // Unlike the other getters, this one makes no selection first, so it reads from
                // whatever certificate the control currently holds.
                return this.ActiveControl.GetCertInfo(1, "");
            }
            catch (Exception x)
            {
                ShowLog("数科获取证书dn异常:" + x.Message + Environment.NewLine + "StackTrace:" + x.StackTrace);
                return "";
            }


        }


        /// <summary>
        /// 从证书中提取证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                this.SelectSignCertificate();
                return this.ActiveControl.GetCertInfo(8, "");     //公钥
            }
            catch (Exception x)
            {
                ShowLog("数科获取证书公钥异常:" + x.Message + Environment.NewLine + "StackTrace:" + x.StackTrace);
                return "";
            }


        }

        /// <summary>
        /// 签名
        /// </summary>
        /// <param name="pwd"></param>
        /// <param name="signType"></param>
        /// <returns></returns>
        public override string SignData(string pwd, short signType)//SM2签名
        {
            try
            {
                this.SelectSignCertificate();   //获取签名证书 
                // The log labels pwd as the original text. It goes to SM2Sign as the second
                // argument, after an empty first one.
                return this.ActiveControl.SM2Sign("", pwd).ToString();
            }
            catch (Exception x)
            {
                ShowLog("数科签名异常:" + x.Message + Environment.NewLine + "StackTrace:" + x.StackTrace + "原文:" + pwd);
                return "";
            }
        }

        /// <summary>
        /// 明文验签
        /// </summary>
        /// <param name="Pwd"></param>
        /// <param name="toSignText"></param>
        /// <param name="Signvalue"></param>
        /// <returns></returns>
        public override string DataVerify(string toSignText, string Signvalue, string DN, short GA, string Pwd, short verifyAPI, short type)
        {
            try
            {
                // An SM2Verify return of 0 counts as verified. Any other return value or an
                // exception yields "0".
                if (this.ActiveControl.SM2Verify(DN, toSignText, Signvalue) == 0)
                {
                    return "1";
                }
                return "0";
            }
            catch (Exception x)
            {
                ShowLog("数科验签异常:" + x.Message + Environment.NewLine + "StackTrace:" + x.StackTrace + "原文:" + toSignText + "签名:" + Signvalue + "DN:" + DN);
                return "0";
            }
        }

        /// <summary>
        /// 服务器端验签
        /// </summary>
        /// <param name="toSignText"></param>
        /// <param name="Signvalue"></param>
        /// <param name="DN"></param>
        /// <returns></returns>
        private int VerifyOnServer(string toSignText, string Signvalue, string DN, string Cert, string Pwd, string inputEncoding)
        {
            try
            {
                // The first parameter becomes the request URL. The 5000 ms timeout bounds how long
                // the request and response may wait.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(toSignText);
                request.Method = "POST";
                request.Timeout = 5000;
                request.ContentType = "application/x-www-form-urlencoded";
                // Parameters map to form fields as follows: Pwd to disign_data, Cert to DN, DN to
                // disign_data_src, Signvalue to password. Signvalue is the only value inserted
                // without Uri.EscapeDataString.
                string String1 = string.Format("disign_data={0}&DN={1}&disign_data_src={2}&password={3}", Uri.EscapeDataString(Pwd), Uri.EscapeDataString(Cert), Uri.EscapeDataString(DN), Signvalue);
                // inputEncoding must be a name Encoding.GetEncoding accepts; otherwise the catch
                // returns -1.
                byte[] byteArray = Encoding.GetEncoding(inputEncoding).GetBytes(String1);
                request.ContentLength = byteArray.Length;
                Stream dataStream = request.GetRequestStream();
                dataStream.Write(byteArray, 0, byteArray.Length);
                // The request stream is closed before GetResponse, so the full body with its
                // declared ContentLength is sent first.
                dataStream.Close();
                using (WebResponse response = request.GetResponse())
                using (StreamReader streamReader = new StreamReader(((HttpWebResponse)response).GetResponseStream()))
                {
                    string responseText = streamReader.ReadToEnd();
                    // The whole response body must parse as an integer. Non-numeric text throws
                    // and becomes -1, which callers cannot tell apart from a negative server
                    // answer.
                    return int.Parse(responseText);
                }
            }
            catch (Exception x)
            {
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, "数科服务器端验签异常:" + x.Message + Environment.NewLine + "StackTrace:" + x.StackTrace);
                return -1;
            }
        }

        /// <summary>
        /// 验签 
        /// </summary>
        public override string DataVerifyOnServer(string toSignText, string userCert, string signValue)
        {
            try
            {
                string inputEncoding = "UTF-8";
                string url = ConfigurationManager.AppSettings["umps_url"];
                // A blank setting is only logged and the call still proceeds. The URL then fails
                // inside VerifyOnServer, whose catch returns -1, so this method returns "0".
                if (url == "")
                {
                    this.WriteLog(NorvoBex.CABase.LogLevel.Error, "请配置UID登录系统服务器端验签的umps地址");
                }
                string Username = "admin";
                // Traced through VerifyOnServer's parameters: url is requested and "admin" is sent
                // as password. toSignText goes out as disign_data_src, userCert as DN and
                // signValue as disign_data.
                if (VerifyOnServer(url, Username, toSignText, userCert, signValue, inputEncoding) < 0)
                {
                    // Only a negative result counts as failure, so a server reply of 0 or any
                    // positive number returns "1".
                    return "0";
                }
                return "1";
            }
            catch (Exception x)
            {
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, "数科服务器端验签异常:" + x.Message + Environment.NewLine + "StackTrace:" + x.StackTrace);
                return "0";
            }
        }
        /// <summary>
        /// 获取加密证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                this.SelectEncryptCertificate();
                return this.ActiveControl.GetCertInfo(8, "");     //公钥
            }
            catch (Exception x)
            {
                ShowLog("数科获取加密证书公钥异常:" + x.Message + Environment.NewLine + "StackTrace:" + x.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 传入明文 加密证书公钥
        /// </summary>
        /// <param name="Base64SK"></param>
        /// <param name="Cert"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string Base64SK, string Cert)
        {
            string encrtyContent;
            // Cert is treated as a file path. When that file exists, its certificate is used
            // instead of one chosen from the device.
            if (System.IO.File.Exists(Cert))
            {
                ShowLog("配置了key.cer");
                // The PEM markers and line breaks are stripped so only the base64 body is passed
                // on. For example, "-----BEGIN CERTIFICATE-----\r\nABC\r\nDEF\r\n-----END
                // CERTIFICATE-----" becomes "ABCDEF". Other whitespace such as spaces is kept.
                string certText = System.IO.File.ReadAllText(Cert).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                certText = certText.Replace("\r", "");
                certText = certText.Replace("\n", "");
                try
                {
                    encrtyContent = this.ActiveControl.GMSM2EncryptEnvelop(Base64SK, certText);
                }
                catch (Exception x)
                {
                    ShowLog("数科SM2加密异常:" + x.Message + Environment.NewLine + "StackTrace:" + x.StackTrace);
                    encrtyContent = "";
                }
            }
            else
            {
                ShowLog("没有配置key.cer");
                try
                {
                    // Without a file, the user picks the encryption certificate, and field 8 of it
                    // is used as the envelope key.
                    this.SelectEncryptCertificate();
                    string encryptCert = this.ActiveControl.GetCertInfo(8, "");  //加密证书
                    string encrypted = this.ActiveControl.GMSM2EncryptEnvelop(Base64SK, encryptCert);
                    ShowLog("加密结果:" + encrypted);
                    encrtyContent = encrypted;
                }
                catch (Exception x)
                {
                    ShowLog("数科SM2加密异常:" + x.Message + Environment.NewLine + "StackTrace:" + x.StackTrace);
                    encrtyContent = "";
                }
            }
            // The result is "" after an exception in either branch. Errors reading the file itself
            // are not caught here and propagate to the caller.
            return encrtyContent;
        }
        public override string GetDecryptSK(string Base64PubKey)
        {
            try
            {
                SelectEncryptCertificate();
                // Selects the encryption certificate, then passes the input straight to
                // GMSM2DecryptEnvelop, the counterpart of the GMSM2EncryptEnvelop call in
                // GetEncryptSK.
                return this.ActiveControl.GMSM2DecryptEnvelop(Base64PubKey);
            }
            catch (Exception x)
            {
                ShowLog("数科SM2解密异常:" + x.Message + Environment.NewLine + "StackTrace:" + x.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 客户端js代码
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            StringBuilder script = new StringBuilder();
            string serverUrl = ConfigurationManager.AppSettings["umps_url"];
            // A missing or empty setting falls back to a built-in local default, so the script
            // always has a URL to embed.
            if (string.IsNullOrEmpty(serverUrl))
            {
                serverUrl = "http://localhost:8081/umps";
            }
            script.AppendLine("function getObjBBBHebcaV4ForNoCtrl()");
            script.AppendLine("{");
            script.AppendLine("var certObj =\"\";");
            script.AppendLine("try");
            script.AppendLine("{");
            script.AppendLine("//获得证书对象");
            // The generated script creates the same ProgID that GetProgID reports, so the browser
            // must be able to host that ActiveX object.
            script.AppendLine("certObj = new ActiveXObject(\"Hebca110.HebcaObjectSafeX.2\");");
            script.AppendLine("//if(cert ==\"1\")");
            script.AppendLine("//{");
            script.AppendLine("//获取签名证书");
            script.AppendLine("    var iretcert = certObj.SetCert(\"0\", \"\", \"\");");
            script.AppendLine("//");
            script.AppendLine("//   if(iretcert !=0)");
            script.AppendLine("//   {");
            script.AppendLine("//   alert(\"签名证书检测失败，请插入客户端证书\");");
            script.AppendLine("//   this.iSign = 0;");
            script.AppendLine("//   certObj = null;");
            script.AppendLine("//   }");
            script.AppendLine("//   if(iretcert ==0)");
            script.AppendLine("//   {");
            script.AppendLine("//       //获取加密证书");
            script.AppendLine("//       iretcert = certObj.SetCert(\"1\", \"\", \"\");");
            script.AppendLine("//       if(iretcert !=0)");
            script.AppendLine("//       {");
            script.AppendLine("//       iSign = 0;");
            script.AppendLine("//       alert(\"加密证书检测失败，请插入客户端证书\");");
            script.AppendLine("//       certObj = null;");
            script.AppendLine("//       }");
            script.AppendLine("//   }");
            // serverUrl is embedded between double quotes as a JavaScript string literal.
            script.AppendLine(string.Format("var serverUrl = \"{0}\";", serverUrl));
            script.AppendLine("//联网核验");
            script.AppendLine("//var serverUrl4BGlsUpkey= \"http://127.0.0.1:8082/umps/gm_verify\\r\\n\\r\\n\";");
            script.AppendLine("   // var serverUrl4BGlsUpkey= \"http://localhost:8081/umps/gm_verify\\r\\n\\r\\n\";");
            script.AppendLine("   // var sDisignType4BGlsUpkey= \"0\\r\\n\\r\\n\";//不返回公钥，值设置为0或1，为0表示不返回，为1表示返回");
            script.AppendLine("   // var sWantType4BGlsUpkey= \"0\\r\\n\\r\\n\";//证书检查类型，值为0或1");
            // This generated call passes serverUrl twice, with sDisignType4Cert between them.
            script.AppendLine("var ret = certObj.SetCert(serverUrl,sDisignType4Cert,serverUrl);");
            script.AppendLine("}");
            script.AppendLine("catch(e)");
            script.AppendLine("{");
            // In the generated script, any exception shows an alert, sets iSign to 0 and makes the
            // function return null.
            script.AppendLine("alert(\"请确定版本 是否正确\");");
            script.AppendLine("iSign = 0;");
            script.AppendLine("certObj = null;");
            script.AppendLine("}");
            script.AppendLine("return certObj;");
            script.AppendLine("}");
            return script;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder script = new StringBuilder();
            // The fragment contains a bare return, so it must be placed inside a function body. It
            // calls getObjBBBHebcaV4ForNoCtrl from EpClientJS and needs Asite.checkIE4BGlsUpkey to
            // exist on the page.
            script.AppendLine(" var hebcaWeb = getObjBBBHebcaV4ForNoCtrl();");
            script.AppendLine("   if(Asite.checkIE4BGlsUpkey() == false)");
            script.AppendLine("       return false;");
            return script;
        }

        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return "2";  //签名证书
        }

        public override int CheckUserPin(string Pin)
        {
            try
            {
                // Creates the control on demand so PIN checks work without a prior CAInit or after
                // CAClose.
                if (this.ActiveControl == null)
                {
                    CertForms.HostForm hostForm = new CertForms.HostForm();
                    this.ActiveControl = hostForm.axHncaCtrl1;
                }
                this.ActiveControl.SetCertChooseType(1);     //设置选择类型，0自动选择，1交互式选择
                // The same selection as SelectEncryptCertificate, inlined so the control can be
                // created first. Field 0 of that certificate is then checked against the PIN.
                this.ActiveControl.SetCertEx("1=1", "", "", "", "", "", "");
                string certInfo = this.ActiveControl.GetCertInfo(0, "");  //加密证书
                // CheckUkey returning 0 maps to 1, meaning the PIN matched. Any other value maps
                // to 0, and an exception maps to 2, so callers can tell a wrong PIN from a
                // failure.
                if (this.ActiveControl.CheckUkey(Pin, certInfo) == 0)   // 验证密码的正确性
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception x)
            {
                ShowLog("数科验证证书密码:" + x.Message + Environment.NewLine + "StackTrace:" + x.StackTrace);
                return 2;
            }
        }

        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// 获取设备编号
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            try
            {
                if (this.ActiveControl == null)
                {
                    CertForms.HostForm hostForm = new CertForms.HostForm();
                    this.ActiveControl = hostForm.axHncaCtrl1;
                }
                this.ActiveControl.SetCertChooseType(1);     //设置选择类型，0自动选择，1交互式选择
                // Uses the signing selection, with the empty first argument, before reading field
                // 9.
                this.ActiveControl.SetCertEx("", "", "", "", "", "", "");
                string deviceNum = this.ActiveControl.GetCertInfo(9, "").ToString();
                if (deviceNum == null)
                {
                    return "";
                }
                return deviceNum;
            }
            catch (Exception x)
            {
                ShowLog("数科获取获取设备编号:" + x.Message + Environment.NewLine + "StackTrace:" + x.StackTrace);
                return "";
            }
        }

        public override bool NeedRootCheck()
        {
            return false;
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // Returns the three keys with empty values. The keys are fixed literals, so Add never
            // meets a duplicate.
            Dictionary<string, string> signInfo = new Dictionary<string, string>();
            signInfo.Add("sResult", "");
            signInfo.Add("Cert", "");
            signInfo.Add("SN", "");
            return signInfo;
        }



    }
}
