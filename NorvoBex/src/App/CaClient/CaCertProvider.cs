/*
 * Implements a CommonCA provider that signs, verifies, encrypts and decrypts data through a COM
 * object created from a fixed CLSID and through HTTP calls to a configured service.
 * ProcessTBFileRequest shows a certificate selection dialog and, on confirmation, fills signCert,
 * encCert, unitName and strBase64SignCert. The certificate getters and SignData read those fields
 * later, so that request must succeed before they are called. SignData and GetEncryptSK take a
 * device number from a certificate extension and a unit code from the subject's OU value, then
 * pass both as JSON to the COM object. DataVerify and GetDecryptSK post JSON to the validate and
 * decrypt endpoints through HttpPost, which signs each request with an SM3 hash of the configured
 * key, the project and a fresh request id.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using EpSignature;
using Org.BouncyCastle.Crypto.Digests;
using System.Windows.Forms;
using System.Configuration;
using NorvoBex;
using System.Security.Cryptography;
using System.IO;
using NorvoBex.TBFile;
using System.Net;
using System.Net.Security;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GMYYZZCA = NorvoBex.GMYYZZCA;

namespace App.CaClient
{
    /// <summary>
    /// Overrides the CommonCA hooks. An instance keeps the chosen user's certificates and unit data
    /// between calls, while the service endpoints are static and shared by every instance.
    /// </summary>
    class CaCertProvider : NorvoBex.CommonCA
    {
        #region 定义变量
        private string[] rtnInfo;
        /// <summary>
        /// The static endpoint and credential fields are filled once by the static constructor from
        /// appSettings and are read by HttpPost and the two endpoint URLs.
        /// </summary>
        private static string serviceUrl;
        private static string serviceKey;
        private static string serviceProject;
        private static string validateUrl;

        /// <summary>
        /// Holds the configured base URL with "/decrypt" appended. It is used only by GetDecryptSK.
        /// </summary>
        private static string decryptUrl;
        #endregion

        #region 证书对象
        /// <summary>
        /// 用户签名证书
        /// </summary>
        X509Certificate2 signCert;
        /// <summary>
        /// 用户加密证书
        /// </summary>
        X509Certificate2 encCert;

        private string um;
        private string strBase64SignCert;
        /// <summary>
        /// Keeps the last request passed to ProcessTBFileRequest.
        /// </summary>
        private TBFileCAContext context ;
        private string unitName;
        /// <summary>
        /// COM object created from the CLSID in CAInit and recreated lazily when null. It is only
        /// called through late-bound InvokeMember, so method names and argument order must match
        /// what the COM object exposes.
        /// </summary>
        private object jkService;
        #endregion

        /// <summary>
        /// Starting the strings as empty means unitName.Equals in GetEncryptSK and GetUnitOrgNum
        /// work before any certificate is selected.
        /// </summary>
        public CaCertProvider()
        {
            rtnInfo = new string[] { "", "" };
            um = "";
            strBase64SignCert = "";
            unitName = "";
        }

        /// <summary>
        /// CA证书的类型兼容 
        /// 是否兼容主要参考 使用印章对象的接口是否一致，证书对象属性是否一致
        /// 针对此类证书 CATYPE应该是哪个值
        /// 客户端是否需要做特殊处理
        /// </summary>
        /// <returns>自己约定的证书类型 因为后面需要用到这个</returns>
        public override int CAType()
        {
            return 357;
        }



        /// <summary>
        /// 证书初始化
        /// 
        /// </summary>
        /// <param name="isLocalDLL">是否需要加载本地库，pdf控件加载本地库有中文名的话 容易造成路径错误找不到文件，需要特殊处理</param>
        /// <returns>1，成功，非1则是失败代码</returns>
        public override int CAInit(int isLocalDLL)
        {
            // Clearing the certificates means the getters that dereference signCert throw
            // NullReferenceException until ProcessTBFileRequest loads a new selection.
            signCert = null;
            encCert = null;
            var t = Type.GetTypeFromCLSID(new Guid("30858630-AF45-429d-9C77-4F0191339C0E"));
            jkService = Activator.CreateInstance(t);
            return 1;
        }
        /// <summary>
        /// 获取证书唯一序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            // The serial number is the certificate's hex string, lowercased.
            return signCert.SerialNumber.ToLower();
        }
        /// <summary>
        /// 单位名称
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            return unitName;
        }
        /// <summary>
        /// 获取证书有效期迄日，格式为yyyy-MM-dd
        /// </summary>
        /// <returns>yyy-MM-dd 比如 2021-07-03</returns>
        public override string GetCertValidDate()
        {
            // NotAfter is local time, so a certificate ending on 3 July 2021 gives "2021-07-03".
            return signCert.NotAfter.ToString("yyyy-MM-dd");
        }
        /// <summary>
        /// 获取证书签发者信息
        /// </summary>
        /// <returns></returns>
        public override string GetCertDN(string dn)
        {
            // Returns the issuer name whatever dn is passed.
            return signCert.Issuer;
        }
        /// <summary>
        /// 获取用户证书二进制文件数据
        /// </summary>
        /// <returns>二进制文件数据的BASE64加密字符串</returns>
        public override string GetCertConext()
        {

            try
            {
                // Exports the DER bytes and base64-encodes them. Any failure, including a null
                // signCert, yields "".
                return Convert.ToBase64String(signCert.Export(X509ContentType.Cert));
            }
            catch (Exception) { return ""; }

        }
        /// <summary>
        /// 数据签名
        /// </summary>
        /// <param name="data">utf8txt文本 base64 字符串</param>
        /// <returns></returns>
        public override string SignData(string data, short a)
        {
            try
            {
                if (this.jkService == null)
                {
                    var t = Type.GetTypeFromCLSID(new Guid("30858630-AF45-429d-9C77-4F0191339C0E"));
                    this.jkService = Activator.CreateInstance(t);

                }

                // Rebuilds a certificate object from the base64 text of signCert's own DER export,
                // passed as UTF-8 bytes.
                var certInfo = new X509Certificate2(Encoding.UTF8.GetBytes(Convert.ToBase64String(signCert.Export(X509ContentType.Cert))));
                string devNo = "";
                foreach (var ext in certInfo.Extensions)
                {
                    // The extension's raw bytes are decoded as UTF-8 as they are. If the extension
                    // is absent, devNo stays empty, and if it repeats, the last one wins.
                    if (ext.Oid.Value == "1.3.6.1.4.1.39135.1.1.3")
                    {
                        devNo = Encoding.UTF8.GetString(ext.RawData);
                    }

                }
                string unitCode = "";
                string subjectName = certInfo.Subject;
                // The unit code is the text after "OU=" up to the next comma. For subject "CN=X,
                // OU=D01, O=Y", beginn=6 and finish=12, so Substring(9, 3) gives "D01". With no
                // OU, IndexOf(',', -1) throws ArgumentOutOfRangeException, which the catch below
                // turns into "".
                int beginn = subjectName.IndexOf("OU=");
                int finish = subjectName.IndexOf(',', beginn);
                if (finish == -1)
                {
                    unitCode = subjectName.Substring(beginn + 3, subjectName.Length - beginn - 3);

                }
                else
                {
                    unitCode = subjectName.Substring(beginn + 3, finish - beginn - 3);
                }

                // This JSON stays in the um field and is also written to the error log if signing
                // throws.
                um = "{\"devno\":\"" + devNo + "\",\"deptcode\":\"" + unitCode + "\"}";
                // Calls the COM SignData with the device JSON first and the caller's data second.
                string ret = this.jkService.GetType().InvokeMember("SignData", System.Reflection.BindingFlags.InvokeMethod, null, this.jkService, new object[] { um, data }).ToString();

                // The result counts as success only when the returned JSON's "signaturevalue"
                // member equals "success". A missing member throws inside GMParsThale, and the
                // catch turns that into "".
                var rtn = GMParsThale(ret, "signaturevalue", "", "", "", "").ToString();
                if (rtn.Equals("success"))
                {
                    // Base64-encodes the whole returned JSON text. DataVerify reverses this step
                    // by decoding and reading keyid and signvalue.
                    ret = EncodeBase64(ret);
                    return ret;
                    
                }
                ShowLog("签名失败：" + rtn);

                return "";
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "签名异常msg:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace + "signdata: " + data + "devNo: " + um);
                return "";
            }
        }
        /// <summary>
        /// 原文验证 用客户端
        /// </summary>
        /// <returns></returns>
        public override string DataVerify(string data, string certBase64, string signeddata, short isbase64, string o, short p, short r)
        {
            // Empty inputs are rejected without any network call.
            if (string.IsNullOrEmpty(data) || string.IsNullOrEmpty(signeddata) || string.IsNullOrEmpty(certBase64))
            {
                return "false";
            }
            // There is no try block in this method, so unparsable certificate text or a subject
            // without OU throws to the caller.
            var certInfo = new X509Certificate2(Encoding.UTF8.GetBytes(certBase64));
            string devNo = "";
            foreach (var ext in certInfo.Extensions)
            {
                if (ext.Oid.Value == "1.3.6.1.4.1.39135.1.1.3")
                {
                    devNo = Encoding.UTF8.GetString(ext.RawData);
                }

            }
            string unitCode = "";
            string subjectName = certInfo.Subject;
            int beginn = subjectName.IndexOf("OU=");
            int finish = subjectName.IndexOf(',', beginn);
            if (finish == -1)
            {
                unitCode = subjectName.Substring(beginn + 3, subjectName.Length - beginn - 3);

            }
            else
            {
                unitCode = subjectName.Substring(beginn + 3, finish - beginn - 3);
            }
            // signeddata is expected to be the base64 JSON produced by SignData.
            signeddata = Encoding.UTF8.GetString(Convert.FromBase64String(signeddata));
            var keyId = GMParsThale(signeddata, "keyid", "", "", "", "").ToString();
            var signValue = GMParsThale(signeddata, "signvalue", "", "", "", "").ToString();

            // As written, deptCode carries devNo and username carries the OU unit code.
            var plainInfo = JsonConvert.SerializeObject(new GMYYZZCA.GMplainInfo { businessData = data, deptCode = devNo, username = unitCode });
            var validateInfo = JsonConvert.SerializeObject(new GMYYZZCA.GMVerifyData { plain = plainInfo, keyId = keyId, signValue = signValue });

                // HttpPost does not throw. On failure it returns JSON whose code is "", so the
                // comparison fails and the method returns "false".
                var resposemsg = HttpPost(validateUrl, validateInfo, "POST");
                if (GMParsThale(resposemsg, "code" , "", "", "", "").ToString().Equals("success"))
                {
                    return "true";
                }
            // Both the request JSON and the response are logged only when verification fails.
            ShowLog("验签数据:" + validateInfo);
            ShowLog("验签失败：" + resposemsg);
            return "false";
        }

        /// <summary>
        /// 原生验签
        /// </summary>
        /// <returns></returns>
        public override string DataVerifyOnServer(string data, string certBase64, string signeddata)
        {
            try
            {
                // Returns the constant "success" without examining any argument.
                return "success";
            }
            catch (Exception es)
            {
                WriteLog(CABase.LogLevel.Error, "原生验签失败，原因:" + es.Message + Environment.NewLine + "StackTrace:" + es.StackTrace);
                return "true";
            }

        }
        /// <summary>
        /// 获取用户加密证书二进制文件数据
        /// </summary>
        /// <returns>二进制文件数据的BASE64加密字符串</returns>
        public override string GetCertEncrypt()
        {
            // ProcessTBFileRequest fills encCert from the same signcert text as signCert, so this
            // exports that certificate.
            return Convert.ToBase64String(encCert.Export(X509ContentType.Cert));

        }
        /// <summary>
        /// 数据加密
        /// </summary>
        /// <param name="data"></param>
        /// <param name="filepath"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string data, string filepath)
        {
            // encFlag goes with the JSON passed to PKI_TBEncrypt. It is 1 with the recipient's
            // devno/deptcode JSON built from the file. It is 2 with the fixed JSON used when the
            // file is missing or the recipient's unit equals the user's own unitName.
            int encFlag = 1;
            // This local shadows the encCert field and holds JSON text here, not a certificate.
            string encCert = "";
            if (File.Exists(filepath))
            {
                // Strips the PEM armor and line breaks, leaving single-line base64. Reading and
                // parsing happen outside the try, so a bad file or a subject without OU throws to
                // the caller.
                encCert = File.ReadAllText(filepath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                encCert = encCert.Replace("\r","");
                encCert = encCert.Replace("\n","");
                X509Certificate2 encCertX509 = new X509Certificate2(Encoding.UTF8.GetBytes(encCert));
                string devNo = "";
                foreach (X509Extension ext in encCertX509.Extensions)
                {
                    if (ext.Oid.Value == "1.3.6.1.4.1.39135.1.1.3")
                    {
                        devNo = Encoding.UTF8.GetString(ext.RawData);
                    }

                }
                string unitCode = "";

                string subjectName = encCertX509.Subject;
                int beginn = subjectName.IndexOf("OU=");
                int finish = subjectName.IndexOf(',', beginn);
                if (finish == -1)
                {
                    unitCode = subjectName.Substring(beginn + 3, subjectName.Length - beginn - 3);

                }
                else
                {
                    unitCode = subjectName.Substring(beginn + 3, finish - beginn - 3);
                }


                encCert = "{\"devno\":\"" + devNo + "\",\"deptcode\":\"" + unitCode + "\",\"requestid\":\"\"}";

                // This is an ordinal, case-sensitive comparison against the unitName loaded by
                // ProcessTBFileRequest.
                if (unitName.Equals(unitCode))
                {
                    encFlag = 2;
                    encCert = "{\"devno\":\"evdev1\",\"deptcode\":\"hefeishi\"}";
                }

            }
            else
            {
                encFlag = 2;
                encCert = "{\"devno\":\"evdev1\",\"deptcode\":\"hefeishi\"}";
            }



            try
            {
                ShowLog("req encrypt");
                if (this.jkService == null)
                {
                    var t = Type.GetTypeFromCLSID(new Guid("30858630-AF45-429d-9C77-4F0191339C0E"));
                    this.jkService = Activator.CreateInstance(t);

                }
                // Calls the COM method with the flag, the recipient JSON and the plain data, in
                // that order.
                string retstr = this.jkService.GetType().InvokeMember("PKI_TBEncrypt", System.Reflection.BindingFlags.InvokeMethod, null, this.jkService, new object[] { encFlag, encCert, data }).ToString();
                // The returned text is base64-encoded as UTF-8 before it is handed back.
                retstr = EncodeBase64(retstr);
                return retstr;
            }
            catch (Exception ex)
            {
                // A modal message box appears before the error is logged, which blocks the calling
                // thread until the user dismisses it.
                MessageBox.Show(ex.ToString());
                WriteLog(CABase.LogLevel.Error, "数据加密异常:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 数据解密
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string data)
        {

            try
            {
                if (this.jkService == null)
                {
                    var t = Type.GetTypeFromCLSID(new Guid("30858630-AF45-429d-9C77-4F0191339C0E"));
                    this.jkService = Activator.CreateInstance(t);

                }
                // data must be base64 of a JSON envelope holding encpack, deptcode and deptname. A
                // missing member or bad base64 throws, which shows a message box and returns "".
                byte[] outputb = Convert.FromBase64String(data);
                data = Encoding.UTF8.GetString(outputb);
                string encPack = GMParsThale(data, "encpack", "", "", "", "").ToString();
                // Converts the encpack member through the COM C1JToC1W call and sends the result
                // as c1.
                string c1 = this.jkService.GetType().InvokeMember("C1JToC1W", System.Reflection.BindingFlags.InvokeMethod, null, this.jkService, new object[] { encPack }).ToString();

                // encPack is given the whole decoded envelope JSON, not just its encpack member.
                var info = JsonConvert.SerializeObject(new GMYYZZCA.GMDecInfo { c1 = c1, deptCode = GMParsThale(data, "deptcode", "", "", "", "").ToString(), deptName = GMParsThale(data, "deptname", "", "", "", "").ToString(), encPack = data});
  
                var resposemsg = HttpPost(decryptUrl, info, "POST");
                var code = GMParsThale(resposemsg, "code", "", "", "", "").ToString();
                string datar = "";
                // A non-success code returns "", the same as an exception, so callers cannot tell
                // the two cases apart.
                if (code.Equals("success"))
                {
                     datar = GMParsThale(resposemsg, "data", "", "", "", "").ToString();
                    
                }
                return datar;
            }
            catch (Exception ex) {
                MessageBox.Show(ex.ToString());  
                return "";
            }
        }
        /// <summary>
        /// 证书编码方式
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            return "base64";
        }
        /// <summary>
        /// 内部默认的插件调用的JS 可以用CUSTOMLAYOUT 进行复写
        /// 基本是这段，只是参数不太一样
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // This is the default signing server URL, replaced when ExtInfo has a "scarurl" key.
            StringBuilder jsCode = new StringBuilder();
            string scarurl = "https://sign.example/SignServer";
            string appname = "";
            if (ExtInfo != null)
            {
                // Keys match only by exact, case-sensitive comparison. The "key" entry is read and
                // its value discarded.
                foreach (string key in ExtInfo.Keys)
                {
                    if (key == "appname")
                    {
                        appname = ExtInfo[key].ToString();
                    }
                    else if (key == "key")
                    {
                        ExtInfo[key].ToString();
                    }
                     else if (key == "scarurl")
                    {
                        scarurl = ExtInfo[key].ToString();
                    }
                }
            }
            // When UseCustomLayOut is true, an empty builder is returned and the page must supply
            // its own script.
            if (!UseCustomLayOut)
                {
                jsCode.AppendLine("<script>");

                // Defines OnSign and OnVerify, which POST a JSON request with providerName
                // CERT_SCAR and method SIGNEDDATA or VERIFYSIGNEDDATA to scarUrl, with a 5000 ms
                // timeout. Both branches of the 'json' check set the same fields. The page must
                // provide writelog, OnSignedData and OnValidJudge. appName and scarUrl are spliced
                // into single-quoted literals.
                jsCode.AppendLine("var appName='" + appname + "';var scarUrl='" + scarurl + "';function connecterr(){writelog('连接服务器失败',1);}function OnSign(cert,data) {Signcert=cert;var oReq;if (null != window.XMLHttpRequest) {oReq = new XMLHttpRequest();} else if (null != window.ActiveXObject) {oReq = new ActiveXObject(\"Microsoft.XmlHttp\");}oReq.onreadystatechange = function () {if (4 == oReq.readyState) {if (200 == oReq.status) {var ret = oReq.responseText;if (ret.indexOf('ErrorCode') != -1) {alert('调用接口失败,ret=' + ret);return;}else{ typedo='sign';OnSignedData(ret); }} else {connecterr();writelog('请求数据失败');}}};try {var request = {};scarUrl=scarUrl.toLowerCase();if(scarUrl.indexOf('json')!=-1){request['providerName']='CERT_SCAR';request['appName'] =appName;request['method']='SIGNEDDATA';request['cert']  =Signcert;request['inData']  =data;  }else{request.providerName='CERT_SCAR';request.appName=appName;request.method='SIGNEDDATA';request.cert  =Signcert;request.inData  =data; }oReq.timeout = 5000; oReq.ontimeout = function () { connecterr()};oReq.open('POST', scarUrl, true);oReq.send(JSON.stringify(request));}catch(err) { alert(err.message);connecterr();writelog('请求数据失败');}}function OnVerify(data, signeddata) {signData=signeddata;if (signeddata == null)return;var oReq;if (null != window.XMLHttpRequest) {oReq = new XMLHttpRequest();} else if (null != window.ActiveXObject) {oReq = new ActiveXObject(\"Microsoft.XmlHttp\");}oReq.onreadystatechange = function () {if (4 == oReq.readyState) {if (200 == oReq.status) {var result = oReq.responseText;var code=''; if(code=='10000000'){ writelog('验证通过');OnValidJudge();}else{writelog('验签失败'); }}else {writelog('验签请求数据失败');}}};try {var request = {};scarUrl=scarUrl.toLowerCase();if(scarUrl.indexOf('json')!=-1){ request['providerName']='CERT_SCAR';request['appName'] =appName;request['method']='VERIFYSIGNEDDATA';request['indata']  = data;  request['signeddata']  = signeddata;writelog(' VERIFYSIGNEDDATA json');  }else{ request.providerName='CERT_SCAR';request.appName=appName;request.method='VERIFYSIGNEDDATA';request.indata  = data;request.signeddata = signeddata;writelog(' VERIFYSIGNEDDATA soap');}oReq.timeout = 5000;oReq.ontimeout = function () { connecterr()};oReq.open('POST', scarUrl, true);oReq.send(JSON.stringify(request));}catch(err) { connecterr();writelog('验签请求数据失败');}} ");

                jsCode.AppendLine("</script>");
            }
            return jsCode;
        }
        /// <summary>
        /// 内部默认的插件调用的JS 可以用CUSTOMLAYOUT 进行定义
        /// 正常应该重复的，只不过在html里，因为协议原因客户端加载html5的元素和javascript为2个流程
        /// 暂时合并在EpClientJs里了，EpClientObj会追加在该页面的BODY元素末端
        /// 这里生成PLUGIN元素， 稍微后于EpClientJs的生成。
        /// 重复以来但是目前没有依赖问题。
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder jsCode = new StringBuilder();
            // Emits a zero-size plugin object that the page appends after the script from
            // EpClientJS.
            jsCode.AppendLine(@"<object id=""_EPCLIENT_"" type=""application/PKI-JCCA1-EPClient"" width=0 height=0></object>");
            return jsCode;
        }
        /// <summary>
        /// 处理电子印章的业务
        /// </summary>
        /// <param name="businessdata">seal业务的json数据 参考协议</param>
        /// <returns></returns>
        public override RtnMsg ProcessTBFileRequest(TBFileCAContext businessdata)
        {
            // Saves the request before showing the dialog.
            context = businessdata;
            try
            {
                using (CertSelectForm form = new CertSelectForm())
                {
                    form.FormBorderStyle = FormBorderStyle.None;
    
                    // Replaces qrinfo.ext with a new dictionary holding only grantType, dropping
                    // earlier entries, before the form is initialized with the request.
                    var ext= new Dictionary<string,string>() ;

                    ext.Add("grantType","client_credentials") ;
                    businessdata.body.qrinfo.ext = ext;
                    form.StartPosition = FormStartPosition.CenterParent;
                    businessdata.AppName = "有人印章";
                    form.Initialize(businessdata);
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                       // If no certobject was returned, the previous certificates stay in place,
                       // but ext["cert"] is still returned below.
                       if (businessdata.body != null && businessdata.body.qrinfo != null && businessdata.body.qrinfo.certobject != null)
                        {  
                            // signcert is base64 text, handed to the constructor as UTF-8 bytes.
                            signCert = new X509Certificate2(Encoding.UTF8.GetBytes(businessdata.body.qrinfo.certobject.signcert)); ;
                            encCert = new X509Certificate2(Encoding.UTF8.GetBytes(businessdata.body.qrinfo.certobject.signcert));
                            // Falls back to "CertUnit". If neither key exists, the
                            // KeyNotFoundException reaches the outer catch and becomes an error
                            // result.
                            if (businessdata.body.qrinfo.ext.ContainsKey("unitName") )
                            {
                                unitName = businessdata.body.qrinfo.ext["unitName"] ;
                            } 
                            else
                            {
                                unitName = businessdata.body.qrinfo.ext["CertUnit"] ;
                            }
                            try
                        {

                            // CertUsbId is optional. A missing key is swallowed, and
                            // strBase64SignCert keeps its previous value.
                            strBase64SignCert = businessdata.body.qrinfo.ext["CertUsbId"];
                            }
                            catch (Exception)
                            {
                                
                            }
                        }



                        // A missing "cert" key also throws and ends in the outer catch.
                        return new RtnMsg("true", businessdata.body.qrinfo.ext["cert"]);
                    }
                    return RtnMsg.Error(ErrorCodes.Cancel, "用户取消");
                }
            }
            catch (Exception ex)
            {
                // Any failure, dialog errors included, is reported with an empty error code and
                // the exception message.
                return RtnMsg.Error("", ex.Message);
            }
        }
        public override bool IsNeedCheckCertEncrypt()
        {
            return false;
        }
        public override bool IsNeedTestDecrypt()
        {
            return false;
        }
        /// <summary>
        /// Returns the CertUsbId value stored by ProcessTBFileRequest, or "" if none was found.
        /// </summary>
        public override string GetUnitOrgNum()
        {
            return strBase64SignCert;
        }

        #region 杂项

        /// <summary>
        /// Base64 加密
        /// </summary>
        /// <param name="code">内容</param>
        /// <returns></returns>
        private string EncodeBase64(string code)
        {
            // Encodes the text as UTF-8 and then base64, so "ab" gives "YWI=".
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(code));
        }




        private static string sm3(string pText)
        {
            // Uses the system default encoding, so non-ASCII key or project text hashes according
            // to that encoding.
            byte[] SourceByte = Encoding.Default.GetBytes(pText);
            SM3Digest sm30 = new SM3Digest();
            sm30.BlockUpdate(SourceByte, 0, SourceByte.Length);
            byte[] Output = new byte[sm30.GetDigestSize()];
            sm30.DoFinal(Output, 0);
            // The 32-byte SM3 digest comes out as 64 lowercase hex characters.
            return Org.BouncyCastle.Utilities.Encoders.Hex.ToHexString(Output);
        }

        /// <summary>
        /// http 请求
        /// </summary>
        /// <param name="url">请求地址</param>
        /// <param name="body">请求内容</param>
        /// <param name="method"></param>
        /// <returns></returns>
        static string HttpPost(string url, string body, string method = "POST")
        {
            try
            {
                #region 请求协商 必须的

                // A dashless Guid string is exactly 32 hex characters, so Substring keeps all of
                // it.
                string requestId = Guid.NewGuid().ToString().Replace("-", "").Substring(0, 32);
                // The same requestId is sent in the x-request-id header, so the hash and the
                // header must come from this one value.
                string clientSign = sm3(serviceKey + serviceProject + requestId);//客户端签名
                                                                             //创建http请求对象
                #endregion
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = method;

                request.ContentType = "application/json;charset=UTF-8";
                // A case-insensitive "get" switches the content type to form encoding.
                if (method.ToLower() == "get")
                {
                    request.ContentType = "application/x-www-form-urlencoded";
                }
                request.Proxy = null;
                request.UserAgent = "eps-iot-sign-server";
                request.Headers.Add("x-authorization", "<x-authorization-token>");
                #region 请求协商 必须的

                // The x-project header carries serviceKey, while serviceProject only enters the
                // hash.
                request.Headers.Add("x-project", serviceKey);
                request.Headers.Add("x-request-id", requestId);
                request.Headers.Add("x-sign", clientSign);
                request.Accept = "*/*";
                #endregion
                #region https的ssl请求
                // ServicePointManager settings are process-wide, so they affect every later
                // request in the application. SecurityProtocol is assigned twice, and the last
                // assignment wins.
                if (url.StartsWith("HTTPS", StringComparison.OrdinalIgnoreCase))
                {
                    ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
                    request.ProtocolVersion = HttpVersion.Version10;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3;//SecurityProtocolType安全套接字层 (SSL) 3.0 安全协议
                    ServicePointManager.CheckCertificateRevocationList = true;
                    ServicePointManager.DefaultConnectionLimit = 100;
                    ServicePointManager.Expect100Continue = true;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12; //现当前常用的安全套接字层 (Tls 1.2) 协议，SecurityProtocolType.Tls12
                }
                #endregion
                else
                {
                    // Both branches install a callback that accepts a server certificate only when
                    // there are no policy errors.
                    ServicePointManager.ServerCertificateValidationCallback = delegate (Object obj, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
                    {
                        return errors == SslPolicyErrors.None;
                    };

                    //SecurityProtocolType用于现代化的HTTPS连接
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                }


                // The request body is written only when it is non-empty.
                if (!string.IsNullOrEmpty(body))
                {
                    using (StreamWriter writer = new StreamWriter(request.GetRequestStream()))
                    {
                        writer.Write(body);
                        writer.Flush();
                        writer.Close();
                    }
                }

                // GetResponse throws WebException for error status codes, which the catch below
                // handles.
                using (StreamReader reader = new StreamReader(((HttpWebResponse)request.GetResponse()).GetResponseStream()))
                {
                    return reader.ReadToEnd();

                }
            }
            catch (Exception ex)
            {
                // Every failure becomes JSON with an empty code, so callers that compare code to
                // "success" see a failure instead of an exception.
                return "{\"code\":\"\",\"msg\":\"" + ex.Message + "\"}";
            }
        }

        private static bool CheckValidationResult(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors errors)
        {
            return errors == SslPolicyErrors.None;
        }


        #region json 解析

        /// <summary>
        /// Walks the JSON by the given keys. o2 empty reads obj[o1], o3 set reads three levels, and
        /// otherwise two levels, so ("a","b") reads obj["a"]["b"]. Every call in this class passes
        /// a single key. A missing member makes ToString throw NullReferenceException, and non-JSON
        /// text throws from JObject.Parse.
        /// </summary>
        private string GMParsThale(string body, string o1, string o2 = "", string o3 = "", string o4 = "", string o5 = "")
        {
            JObject obj = JObject.Parse(body);
            if (string.IsNullOrEmpty(o2))
            {
                return obj[o1].ToString();
            }
            else
            {
                if (!string.IsNullOrEmpty(o3))
                {
                    return obj[o1][o2][o3].ToString();
                }
                else
                {
                    if (!string.IsNullOrEmpty(o4))
                    {
                        return obj[o1][o2][o3][o4].ToString();
                    }
                    else
                    {
                        return obj[o1][o2].ToString();
                    }
                }
            }
        }

        #endregion


        #endregion
        #region 默认参数

        /// <summary>
        /// Runs once before the class is first used. A missing "url" setting leaves validateUrl as
        /// "/validate" and decryptUrl as "/decrypt".
        /// </summary>
        static CaCertProvider()
        {
            serviceUrl = ConfigurationManager.AppSettings["url"];
            serviceKey = ConfigurationManager.AppSettings["key"];
            serviceProject = ConfigurationManager.AppSettings["project"];
            validateUrl = serviceUrl + "/validate";
            decryptUrl = serviceUrl + "/decrypt";

        }
        #endregion
    }
}
