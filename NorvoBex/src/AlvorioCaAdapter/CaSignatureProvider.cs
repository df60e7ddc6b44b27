/*
 * Wraps a certificate control hosted on a form so the NorvoBex CommonCA contract can use it for
 * SM2 signing, signature checks, envelope encryption, PIN checks and certificate queries. CAInit
 * builds the host form and keeps its control in CertControl, and CAClose drops it. Most operations
 * first make the control choose a signing certificate, then read one field through GetCertInfo
 * with a numeric type code. Server-side checks post a form to the address in the svs_ip app
 * setting. Failures are logged and turned into "" or a failure code instead of being thrown, and
 * the class also emits the script and markup that pages embed.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Web.Services;
using System.Xml.Serialization;
using CertControlHost = CertForms.HostForm;
using NorvoBex;

namespace AlvorioCaAdapter
{
    class CaSignatureProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// DataVerify and DataVerifyOnServer return these strings rather than a bool, so callers
        /// compare against "true" and "false" as text.
        /// </summary>
        private const string VerifyPassed = "true";
        private const string VerifyFailed = "false";

        /// <summary>
        /// CAInit sets this, CAClose clears it, and CheckUserPin and GetDeviceNum recreate it when
        /// it is null. Other members use it directly, so calling them before CAInit raises a
        /// NullReferenceException, which their catch blocks log and turn into "" or the failure
        /// value.
        /// </summary>
        public AxHncaCtrlLibN.AxHncaCtrl CertControl;
        /// <summary>
        /// GetProgID hands out this array itself, so a caller that changes an element changes what
        /// every later call returns.
        /// </summary>
        string[] progIds;

        public CaSignatureProvider()
        {
            // The array holds one empty string rather than being empty, so callers always get at
            // least one element.
            progIds = new string[] { "" };
        }

        public override int CAType()
        {
            return 179;
        }

        public override string[] GetProgID()
        {
            return progIds;
        }
        /// <summary>
        /// 初始化CA类,申请相关资源
        /// </summary>
        /// <param name="d"></param>
        public override int CAInit(int d)
        {
            // Returns 1 on success and 0 on failure. Creating the host form is what creates the
            // embedded control, and only the control reference is kept afterwards.
            try
            {
                CertControlHost host = new CertControlHost();
                CertControl = host.axHncaCtrl1;
                return 1;
            }
            catch (Exception e)
            {
                // The failure is logged through ShowLog and reported as 0, not thrown, so callers
                // must check the return value.
                ShowLog("初始化CA类错误：" + Environment.NewLine + e.Message + Environment.NewLine + "堆栈：" + Environment.NewLine + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 释放之前申请相关资源
        /// </summary>
        public override void CAClose()
        {
            // Dropping the reference is the only cleanup done here. A later call that needs
            // CertControl fails unless CAInit runs again or the method recreates the control
            // itself.
            CertControl = null;
        }

        /// <summary>
        /// 获取签名证书
        /// </summary>
        public string SelectSignCert()
        {
            //1选择签名证书
            CertControl.SetCertChooseType(1);
            //设置选择证书集
            return CertControl.SetCertEx("", "", "", "", "", "", "").ToString();
        }

        /// <summary>
        /// 获取加密证书
        /// </summary>
        public string SelectEncryptCert()
        {
            //1选择签名证书
            CertControl.SetCertChooseType(1);
            //设置选择证书集
            return CertControl.SetCertEx("", "", "", "", "", "", "").ToString();
        }

        /// <summary>
        /// Reports success as 1 without touching the control. The catch block mirrors the other
        /// methods and returns 0 on any exception.
        /// </summary>
        public override int CertInit(int d, string e, string i)
        {
            try
            {
                return 1;
            }
            catch (Exception exp)
            {
                ShowLog("初始化证书出错：" + Environment.NewLine + exp.Message + Environment.NewLine + "堆栈：" + Environment.NewLine + exp.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获取签名证书的序列号
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                //选证书
                SelectSignCert();
                //证书SN类型为2
                string certsn = CertControl.GetCertInfo(2, "");
                // The serial number comes back as the control's string. An empty result is
                // returned unchanged, so an empty serial and a failure (also "") look the same to
                // callers.
                return certsn;
            }
            catch (Exception e)
            {
                ShowLog("获取证书序列号出错：" + Environment.NewLine + e.Message + Environment.NewLine + "堆栈：" + Environment.NewLine + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书签发单位
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                //选证书
                SelectSignCert();
                //证书DN类型0
                string dn = CertControl.GetCertInfo(0, "");
                string oustr;
                //搜索OU在DN串中出现的位置
                int oupos = dn.IndexOf("OU=");
                oustr = dn.Substring(oupos + 3);
                int commapos = oustr.IndexOf(";");
                // If no ";" follows, the whole rest of the DN after "OU=" is returned, which is
                // the case when OU is the last field.
                if (commapos != -1)
                {
                    oustr = oustr.Substring(0, commapos);
                }
                return oustr;
            }
            catch (Exception e)
            {
                ShowLog("获取证书签发单位出错：" + Environment.NewLine + e.Message + Environment.NewLine + "堆栈：" + Environment.NewLine + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书有效期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                //选证书
                SelectSignCert();
                //证书有效期类型6
                string certvalidDate = CertControl.GetCertInfo(6, "");
                return certvalidDate;
            }
            catch (Exception e)
            {
                ShowLog("获取证书有效期出错：" + Environment.NewLine + e.Message + Environment.NewLine + "堆栈：" + Environment.NewLine + e.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// 获取签名证书的DN
        /// </summary>
        public override string GetCertDN(string str)
        {
            // Unlike the methods around it, this one does not choose a certificate first, so it
            // reads whatever the control currently has selected. The str argument is not passed to
            // the control.
            try
            {
                //证书DN类型1
                string dn = CertControl.GetCertInfo(1, "");
                return dn;
            }
            catch (Exception e)
            {
                ShowLog("获取证书DN出错：" + Environment.NewLine + e.Message + Environment.NewLine + "堆栈：" + Environment.NewLine + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Picks the signing certificate, then returns its content as type 8 text. GetCertEncrypt
        /// and GetEncryptSK read the same type 8 field after their own selection call.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                //选证书
                SelectSignCert();
                //证书内容类型8
                string certContext = CertControl.GetCertInfo(8, "");
                return certContext;
            }
            catch (Exception e)
            {
                ShowLog("获取证书内容出错：" + Environment.NewLine + e.Message + Environment.NewLine + "堆栈：" + Environment.NewLine + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 签名数据
        /// </summary>
        /// 
        /// <param name="hashData">待签名的Hash数据</param>
        /// <param name="s"></param>
        /// <returns>签名后的数据</returns>
        public override string SignData(string hashData, short s)
        {
            // A certificate is chosen before SM2Sign so the signature is made with the selected
            // signing certificate. On error, the hash being signed is written to the log with the
            // exception.
            try
            {
                //选证书
                SelectSignCert();
                string ret = CertControl.SM2Sign("", hashData);
                return ret.ToString();
            }
            catch (Exception e)
            {
                ShowLog("签名错误" + Environment.NewLine + e.Message + Environment.NewLine + "堆栈：" + Environment.NewLine + e.StackTrace + Environment.NewLine + "待签名数据摘要值：" + hashData);
                return "";
            }
        }

        /// <summary>
        /// 验证签名
        /// </summary>
        /// <param name="source"></param>
        /// <param name="signdata"></param>
        /// <param name="zhengshudata"></param>
        /// <param name="hashtype"></param>
        /// <param name="verifytype"></param>
        /// <param name="HasIssuerCert"></param>
        /// <returns></returns>
        public override string DataVerify(string source, string signdata, string zhengshudata, short hashtype, string verifytype, short encodetype, short HasIssuerCert)
        {
            try
            {
                //base64
                int ret = CertControl.SM2Verify(zhengshudata, source, signdata);
                if (ret == 0)
                {
                    //验证通过
                    return VerifyPassed;
                }
                return VerifyFailed;
            }

            catch (Exception e)
            {
                // The log records the original text, the signature and the certificate, so the
                // failing input can be reproduced.
                ShowLog("验证签名签名出错" + Environment.NewLine + e.Message + Environment.NewLine + "堆栈：" + Environment.NewLine + e.StackTrace + Environment.NewLine + "原文：" + source + Environment.NewLine + "签名数据：" + signdata + Environment.NewLine + "签名证书：" + zhengshudata);
                return VerifyFailed;
            }
        }


        /// <summary>
        /// 调用服务端DB通用类型的验证
        /// </summary>
        /// <param name="url">验证服务地址</param>
        /// <param name="b64cert">b64cert参数</param>
        /// <param name="certdata">签名证书</param>
        /// <param name="signeddata">签名值</param>
        /// <param name="plaintext">原文</param>
        /// <param name="encodingName">请求编码</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int PostVerifyRequest(string url, string b64cert, string certdata, string signeddata, string plaintext, string encodingName)
        {
            try
            {
                // Returns the integer the server sends back, or -1 if anything fails: a bad or
                // empty URL, a timeout, a network error or a body that is not an integer.
                System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);

                request.Method = "POST";//用POST方式发送
                // Timeout is in milliseconds, so the request gives up after 5 seconds.
                request.Timeout = 5000;
                request.ContentType = "application/x-www-form-urlencoded";//内容类型
                // The first three values are percent-escaped with Uri.EscapeDataString, so "a b&c"
                // becomes "a%20b%26c". b64cert is inserted as given.
                string postData = string.Format("plaintext={0}&signeddata={1}&certdata={2}&b64cert={3}", Uri.EscapeDataString(plaintext), Uri.EscapeDataString(signeddata), Uri.EscapeDataString(certdata), b64cert);

                // The escaped form is encoded with the named encoding. The only caller passes
                // "UTF-8".
                byte[] payload = System.Text.Encoding.GetEncoding(encodingName).GetBytes(postData);
                // ContentLength must be set before GetRequestStream opens the body, and it must
                // equal the number of bytes actually written.
                request.ContentLength = payload.Length;
                System.IO.Stream writer = request.GetRequestStream();

                writer.Write(payload, 0, payload.Length);
                writer.Close();
                // Both the response and the reader are disposed by the using blocks, even when
                // parsing throws.
                using (System.Net.HttpWebResponse response = request.GetResponse() as System.Net.HttpWebResponse)
                using (System.IO.StreamReader readstream = new System.IO.StreamReader(response.GetResponseStream()))
                {
                    string carg = readstream.ReadToEnd();
                    int retn;
                    // The body must be a bare integer. int.Parse throws on anything else, and the
                    // catch block then returns -1.
                    retn = int.Parse(carg);
                    return retn;
                }
            }
            catch (Exception exception)
            {
                // This uses WriteLog at error level rather than ShowLog, unlike the client-side
                // methods.
                WriteLog(CABase.LogLevel.Error, "调用服务端验证签名方式出错：" + Environment.NewLine + exception.Message + Environment.NewLine + "堆栈：" + Environment.NewLine + exception.StackTrace);
                return -1;
            }
        }

        /// <summary>
        /// 调用服务端验证
        /// </summary>
        /// <param name="text"></param>
        /// <param name="cert"></param>
        /// <param name="signature"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string text, string cert, string signature)
        {
            try
            {
                // SignMethod.Plain is passed in the second argument, which PostVerifyRequest sends
                // as the b64cert form field.
                string method = SignMethod.Plain;
                string uiurl = ConfigurationManager.AppSettings["svs_ip"];
                // A missing key gives null, which fails this check. An empty value is logged but
                // the request still goes ahead, and WebRequest.Create then throws inside
                // PostVerifyRequest, which gives -1 and so "false".
                if (uiurl == "")
                {
                    WriteLog(CABase.LogLevel.Error, "客户端没有配置hftp中的应用系统canameXML节点的svs_ip项");
                }
                string encodingName = "UTF-8";
                // Only a server reply of 0 counts as passed. A reply of -1 from a failed request,
                // or any other number, gives "false".
                int ret = PostVerifyRequest(uiurl, method, cert, signature, text, encodingName);
                if (ret == 0)
                {
                    return VerifyPassed;
                }
                return VerifyFailed;
            }
            catch (Exception exception)
            {
                WriteLog(CABase.LogLevel.Error, "调用服务端验证签名方式出错：" + Environment.NewLine + exception.Message + Environment.NewLine + "堆栈：" + Environment.NewLine + exception.StackTrace);
                return VerifyFailed;
            }
        }

        /// <summary>
        /// 获取加密证书
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                //选证书
                SelectEncryptCert();
                // Reads the type 8 certificate content after SelectEncryptCert, the same field
                // GetCertConext reads after SelectSignCert.
                string bm = CertControl.GetCertInfo(8, "");
                return bm;
            }
            catch (Exception e)
            {
                ShowLog("获取证书公钥出错：" + Environment.NewLine + e.Message + Environment.NewLine + "堆栈：" + Environment.NewLine + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取加密的证书（解决签名时有打开文档）
        /// </summary>
        /// <param name="peer"></param>
        /// <param name="filename"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string peer, string filename)
        {
            // If the given file exists, the peer data is sealed to the certificate in that file.
            // Otherwise it is sealed to the certificate chosen on the control.
            if (File.Exists(filename))
            {

                ShowLog("读取位置传入的加密证书");
                // Removes the PEM header and footer and all line breaks, leaving one base64 line.
                // For example, three lines of armor and body become just the body text.
                string cert = File.ReadAllText(filename).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                cert = cert.Replace("\n", "");
                cert = cert.Replace("\r", "");
                try
                {
                    // GMSM2EncryptEnvelop takes the data and a base64 certificate with no breaks,
                    // which is why the lines above strip the file down to that form.
                    string result = CertControl.GMSM2EncryptEnvelop(peer, cert);
                    return result;
                }
                catch (Exception e)
                {
                    ShowLog("加密出错：" + Environment.NewLine + e.Message + Environment.NewLine + "堆栈：" + Environment.NewLine + e.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("没有传入位置加密证书，则从证书中读取");

                try
                {
                    // Fallback path: chooses a certificate, reads its type 8 content and seals to
                    // it. Unlike the file path, it also logs the result.
                    SelectEncryptCert();
                    string bm = CertControl.GetCertInfo(8, "");
                    string result = CertControl.GMSM2EncryptEnvelop(peer, bm);
                    ShowLog("加密结果：" + result);
                    return result;
                }
                catch (Exception e)
                {
                    ShowLog("加密出错：" + Environment.NewLine + e.Message + Environment.NewLine + "堆栈：" + Environment.NewLine + e.StackTrace);
                    return "";
                }
            }
        }

        /// <summary>
        /// 解密数据
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string data)
        {
            try
            {
                // Opens an envelope made by GMSM2EncryptEnvelop using the control's own key. Any
                // error is logged and returned as "".
                string result = CertControl.GMSM2DecryptEnvelop(data);
                return result;
            }
            catch (Exception e)
            {
                ShowLog("加密出错：" + Environment.NewLine + e.Message + Environment.NewLine + "堆栈：" + Environment.NewLine + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 插入网页的代码
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // Builds script text for the page. It hooks the control's events, initializes the
            // browser control, and defines resetEngine, SealBatch, SealBatchBase and InitAgent.
            StringBuilder strBulder = new StringBuilder();
            String strIP = System.Configuration.ConfigurationManager.AppSettings["svs_ip"];
            // Falls back to "localhost:8080" when the setting is missing or empty, but strIP is
            // not inserted into the generated script.
            if (String.IsNullOrEmpty(strIP))
                strIP = "localhost:8080";
            strBulder.AppendLine("try{");         
            strBulder.AppendLine("mainClientAPISetEvent(d.CertID,'SignatureComplete',SigCompleted);");
            strBulder.AppendLine("mainClientAPISetEvent(d.CertID,'DigestHashComplete',KZ512Completed);");
            strBulder.AppendLine("mainClientAPISetEvent(d.CertID,'EncryptComplete',EncryptCompleted);");
            strBulder.AppendLine("mainClientAPISetEvent(d.CertID,'DecryptComplete',DecryptCompleted);");
            strBulder.AppendLine("mainClientAPISetEvent(d.CertID,'PublicKeyTransferComplete',SessionKeyCompleted);");
            strBulder.AppendLine("mainClientAPISetEvent(d.CertID,'PrivateKeyTransferComplete',SessionDecKeyCompleted);");
            strBulder.AppendLine("mainClientAPISetEvent(d.CertID,'GetCertChainByOidComplete',VerifyCertChainCompleted);");
            strBulder.AppendLine("mainClientAPISetEvent(d.CertID,'CertListChange',OnCertListChange);");
            strBulder.AppendLine("mainClientAPISetEvent(d.CertID,'GetCertsComplete',OnGetListCert);");
            strBulder.AppendLine("mainClientAPISetEvent(d.CertID,'QRCodeCheckComplete',onQRCodeCheckComplete);");
            strBulder.AppendLine("}catch(e){}");
            // The generated script relies on page globals it does not define, such as d,
            // nimcaparam, BrowserCore, IniSettings and the event handler functions.
            strBulder.AppendLine("CertObj=window.NimcaCtrl.all.tags('object');");
            strBulder.AppendLine("var version=nimcaparam[0].value;");
            strBulder.AppendLine("objForMac = document.all.NimcaCtrl;");
            // The new control path tries init first and then InitAgent. If both fail, it sets
            // nimcaparam[1] to 'false' and asks the user to install the driver.
            strBulder.AppendLine("if (BrowserCore.indexOf('NimcaCtrl') > -1) {");
            strBulder.AppendLine("	//新的浏览器控件");
            strBulder.AppendLine("	try {");
            strBulder.AppendLine("		objForMac.init(IniSettings);");
            strBulder.AppendLine("	}");
            strBulder.AppendLine("	catch (err) {");
            strBulder.AppendLine("		try {");
            strBulder.AppendLine("			InitAgent();");
            strBulder.AppendLine("		}catch (err) {");
            strBulder.AppendLine("		nimcaparam[1].value='false';");
            strBulder.AppendLine("		alert(\"请下载最新的驱动和初始化服务\");");
            strBulder.AppendLine("		}");
            strBulder.AppendLine("	}");
            strBulder.AppendLine("} else {");
            strBulder.AppendLine("	//旧的浏览器控件");
            strBulder.AppendLine("	if (typeof(ShowMesg) != \"undefined\") {");
            strBulder.AppendLine("		ShowMesg();");
            strBulder.AppendLine("	}");
            strBulder.AppendLine("}");
            strBulder.AppendLine("function resetEngine() {");
            strBulder.AppendLine(" InitControlWithLog();");
            strBulder.AppendLine(" M_CertSN='';");
            strBulder.AppendLine("}");
            // SealBatch splits the comma-separated input and seals each item through
            // SealBatchBase. It stops at the first result whose last '#$' segment is not empty and
            // shows that segment as the error.
            strBulder.AppendLine("function SealBatch(inputData, strAutograph, uiMode) {");
            strBulder.AppendLine("var thisCity = '33';");
            strBulder.AppendLine("var j = '0';");
            strBulder.AppendLine("cInputData = inputData.split(',');");
            strBulder.AppendLine("length = cInputData.length;");
            strBulder.AppendLine("while (j < length) {");
            strBulder.AppendLine("ret = SealBatchBase(cInputData[j], strAutograph, uiMode);");
            strBulder.AppendLine("rets = ret.split('#$');");
            strBulder.AppendLine("if (rets[rets.length - 1] != '') {");
            strBulder.AppendLine("alert(rets[rets.length - 1]);");
            strBulder.AppendLine("break;");
            strBulder.AppendLine("}");
            strBulder.AppendLine("j++;");
            strBulder.AppendLine("}");
            strBulder.AppendLine("alert('ok');");
            strBulder.AppendLine("}");
            // Chooses the seal parameters by uiMode: 0x0002 and 0x0003 each call SealBatchBaseEx,
            // 0x0004 does nothing, and any other value shows an alert.
            strBulder.AppendLine("function SealBatchBase(inputData, strAutograph, uiMode) {");
            strBulder.AppendLine("if(uiMode === 0x0002){");
            strBulder.AppendLine("SealBatchBaseEx('URL=http://sign.example;Signer=用户姓名', strAutograph);");   // PDF 签章
            strBulder.AppendLine("}else if(uiMode === 0x0003){");
            strBulder.AppendLine("SealBatchBaseEx('image=e:\\\\sealtest1.jpg&position=E1:L1,E3;', strAutograph);");   // office 签章
            strBulder.AppendLine("}else if(uiMode === 0x0004){");
            strBulder.AppendLine("}else{");
            strBulder.AppendLine("alert('Being developed');");
            strBulder.AppendLine("}");
            strBulder.AppendLine("}");
            // Moves the element with id BJCASAF_001 into the #ph1 placeholder that EpClientObj
            // emits, then calls its init.
            strBulder.AppendLine("function InitAgent() {");
            strBulder.AppendLine("const obj =document.querySelector('#BJCASAF_001');");
            strBulder.AppendLine("document.querySelector(\"#ph1\").innerHTML = '';");
            strBulder.AppendLine("document.querySelector(\"#ph1\").appendChild(obj);");
            strBulder.AppendLine("try {");
            strBulder.AppendLine("obj.init(IniSettings);");
            strBulder.AppendLine("} catch (err) {");
            strBulder.AppendLine("alert(err.message);");
            strBulder.AppendLine("}");
            strBulder.AppendLine("}");
            return strBulder;
        }

        public override StringBuilder EpClientObj()
        {
            // Emits the #ph1 container that the generated InitAgent script fills.
            StringBuilder strBulder = new StringBuilder();
            strBulder.AppendLine("<div id=\"ph1\">");
            strBulder.AppendLine("</object>");          
            return strBulder;
        }

        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder, so nothing extra is added for this hook.
            StringBuilder strBulder = new StringBuilder();
            return strBulder;
        }

        public override string EpClientAxdName()
        {
           return "";
        }

        /// <summary>
        /// 证书对应的介质类型
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            // Reports the certificate medium as the fixed text "USB".
            return "USB";
        }

        /// <summary>
        /// 校验PIN码是否正确
        /// </summary>
        /// <param name="strPIN"></param>
        /// <returns></returns>
        public override int CheckUserPin(string strPIN)
        {
            try
            {
                // Recreates the control if CAInit was not called or CAClose cleared it, so a PIN
                // check works without an explicit init.
                if (CertControl == null)
                {
                    CertControlHost host = new CertControlHost();
                    CertControl = host.axHncaCtrl1;
                }
                CertControl.SetCertChooseType(1);
                CertControl.SetCertEx("", "", "", "", "", "", "");
                string name;
                name = CertControl.GetCertInfo(0, "");
                // CheckUkey takes the PIN and the type 0 field read just above. A result of 0 maps
                // to 1 (correct PIN), any other code maps to 0, and an exception maps to 2.
                int checkResult = CertControl.CheckUkey(strPIN, name);
                if (checkResult == 0)
                {
                    return 1;

                }
                else
                {

                    return 0;


                }

            }

            catch (Exception exp)
            {
                ShowLog("校验PIN码出错：" + Environment.NewLine + exp.Message + Environment.NewLine + "堆栈：" + Environment.NewLine + exp.StackTrace);
                return 2;
            }

        }

        public override int GetCerType()
        {
            return 1;

        }

        public override string GetDeviceNum()
        {
            try
            {
                // Like CheckUserPin, this recreates the control on demand before choosing a
                // certificate.
                if (CertControl == null)
                {
                    CertControlHost host = new CertControlHost();
                    CertControl = host.axHncaCtrl1;
                }
                CertControl.SetCertChooseType(1);
                CertControl.SetCertEx("", "", "", "", "", "", "");
                string device;
                // Reads the type 9 field as the device serial. An exception is logged and returned
                // as "".
                device = CertControl.GetCertInfo(9, "").ToString();
                if (device == null)
                {
                    return "";
                }
                return device;
            }
            catch (Exception exp)
            {
                ShowLog("获取设备序列号出错：" + Environment.NewLine + exp.Message + Environment.NewLine + "堆栈：" + Environment.NewLine + exp.StackTrace);
                return "";
            }

        }
 
        public override bool NeedRootCheck()
        {
            return false;
        }

        /// <summary>
        /// Returns a new dictionary with three fixed entries on each call, so callers may change it
        /// freely.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> signInfo = new Dictionary<string, string>();
            signInfo.Add("signPicExSupportStr", "7");
            signInfo.Add("signPicExVersion", "1.0.0.0");
            signInfo.Add("SignDownLoadUrlSuffix", "JL_1.0.0.0.exe");
            return signInfo;
        }
    }
}
