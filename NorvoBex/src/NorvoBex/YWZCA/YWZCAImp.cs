using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Configuration;
using System.Web;
using System.Threading;
using NorvoBex;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NorvoBex.YWZCA
{
    class YWZCAImp : CommonCA
    {
        /// <summary>
        /// Base64 signing certificate cached by InitSignCer; an empty string means "not loaded", so
        /// every getter re-exports while the export keeps failing, and CAClose resets it.
        /// </summary>
        string signCert = "";
        /// <summary>
        /// Base64 encryption certificate cached by InitEncCer, with the same empty-means-not-loaded
        /// rule as signCert.
        /// </summary>
        string encCert = "";
        /// <summary>
        /// Password typed in YWZ_login's dialog; it is cleared only when a login is rejected, so
        /// CAClose leaves it in place.
        /// </summary>
        string pin = "";
        /// <summary>
        /// "0" until YWZ_login succeeds, then "1"; DataVerify and GetDecryptSK skip the login step
        /// once it is "1", and nothing in this class sets it back.
        /// </summary>
        string isCheckpin = "0";
        /// <summary>
        /// Id parsed from the helper's user list; it is sent as CertOptID in the export, sign,
        /// decrypt and login commands.
        /// </summary>
        string certId = "";
        /// <summary>
        /// Every command in this class is posted to this one local endpoint.
        /// </summary>
        string url = "http://127.0.0.1:23623/";

        /// <summary>
        /// Two empty entries, handed out unchanged by GetProgID.
        /// </summary>
        private string[] ProgIDS = new string[] { "", "" };
        


        /// <summary>
        /// Returns a constant; no other member of this class reads it.
        /// </summary>
        public override int CAType()
        {
            return 329;
        }

        public override string[] GetProgID()
		{
			return this.ProgIDS;
        }
        
        #region 基类公共方法 
        /// <summary>
        /// Clears only the cached certificates and id, so the next read re-runs GetCertID and the
        /// export; pin and isCheckpin survive, so a later decrypt does not prompt again.
        /// </summary>
        public override void CAClose()
        {
            signCert = "";
            encCert = "";
            certId = "";
        }

        /// <summary>
        /// Does no setup and ignores its argument; the helper is first contacted when a
        /// certificate, sign, encrypt or login call needs it.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, (("YWZCA驱动初始化异常：" + ex.Message) + System.Environment.NewLine) + ("YWZCA错误堆栈为：" + ex.StackTrace));
                return 0;
            }
        }

        /// <summary>
        /// Sends three commands in order: version query, library load, user list. Only the
        /// user-list reply is used, and the text after the first "||" becomes certId. Example:
        /// "user||SN01/DEV9" gives IndexOf 4, nLen 6, certId "SN01/DEV9". Without "||" IndexOf is
        /// -1, so nLen is 1 and only the first character is dropped. An empty or failed reply
        /// leaves certId as it was and returns that.
        /// </summary>
        public string GetCertID()
        { 
            string data = "json={\"function\":\"SOF_GetVersion\"}";
            HttpPost(url, data);
            // The replies to the version query and library load are not checked; the calls only
            // have to precede the user-list request.
            data = "{\"function\":\"SOF_LoadLibrary\",\"Path\":\"CWCA_ES.dll\", \"Vendor\":\"\"}";
            HttpPost(url, data);
            data = "json={\"function\":\"SOF_GetUserList\"}";
            string strUserList = HttpPost(url, data);
            if (!string.IsNullOrEmpty(strUserList))
            {
                int nLen = strUserList.IndexOf("||") + 2;
                certId = strUserList.Substring(nLen, strUserList.Length - nLen);
            }
            return certId;
        }
        /// <summary>
        /// Always refreshes certId through GetCertID before exporting, so a swapped device is
        /// picked up; a failed export leaves signCert empty and the next getter tries again.
        /// </summary>
        public void InitSignCer()
        {
            GetCertID();
            string data = "{\"function\":\"SOF_ExportUserCert\", \"CertOptID\":\"" + JsonEscape(certId) + "\"}";
            string csrData = HttpPost(url, data);
            if (!string.IsNullOrEmpty(csrData))
            {
                signCert = csrData;
            }

        }
        /// <summary>
        /// Same sequence as InitSignCer but with the exchange-certificate export, filling encCert.
        /// </summary>
        public void InitEncCer()
        {
            GetCertID();
            string data = "{\"function\":\"SOF_ExportExChangeUserCert\", \"CertOptID\":\"" + JsonEscape(certId) + "\"}";
            string csrData = HttpPost(url, data);
            if (!string.IsNullOrEmpty(csrData))
            {
                encCert = csrData;
            }
        }
        
        /// <summary>
        /// Ignores all arguments and returns 1; certificates are read from the device on demand by
        /// the getters instead.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
               return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, (("YWZCA证书初始化异常：" + ex.Message) + System.Environment.NewLine) + ("YWZCA错误堆栈为：" + ex.StackTrace));
                return 0;
            }
        }

        /// <summary>
        /// Exports the signing certificate if needed, then asks the helper for certificate info
        /// with type code 0x00000002 and returns the reply unchanged. If the export failed, the
        /// request still goes out with an empty Base64Cert, and an empty or null reply becomes "".
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                if (signCert == "")
                {
                    InitSignCer();
                }
                string data = "{\"function\":\"SOF_GetCertInfo\", \"Base64Cert\":\"" + JsonEscape(signCert) + "\", \"Type\":\"0x00000002\"}";
                string SerialNumber = HttpPost(url, data);
                if (!string.IsNullOrEmpty(SerialNumber))
                {
                    return SerialNumber;
                }
                return "";
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "YWZCA证书获取序列号异常：" + ex.Message + System.Environment.NewLine + "YWZCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Uses type code 0x00000007 and returns the text after the first "CN=". Example: "C=CN,
        /// O=Org, CN=Unit A" has IndexOf 13, nLen 16, result "Unit A". Anything after the CN value
        /// stays in the result. Without "CN=" nLen is 2, so the first two characters are dropped.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                if (signCert == "")
                {
                    InitSignCer();
                }
                string data = "{\"function\":\"SOF_GetCertInfo\", \"Base64Cert\":\"" + JsonEscape(signCert) + "\", \"Type\":\"0x00000007\"}";
                string issInfo = HttpPost(url, data);
                if (!string.IsNullOrEmpty(issInfo))
                {
                    int nLen = issInfo.IndexOf("CN=") + 3;
                    return issInfo.Substring(nLen, issInfo.Length - nLen);
                }
                return "";
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "YWZCA证书获取单位名称异常：" + ex.Message + System.Environment.NewLine + "YWZCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Uses type code 0x00000036 and returns the reply as the helper formats it; no date
        /// parsing is done here.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                if (signCert == "")
                {
                    InitSignCer();
                }
                string data = "{\"function\":\"SOF_GetCertInfo\", \"Base64Cert\":\"" + JsonEscape(signCert) + "\", \"Type\":\"0x00000036\"}";
                string expiredata = HttpPost(url, data);
                if (!string.IsNullOrEmpty(expiredata))
                {
                    return expiredata;
                }
                return "";
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "YWZCA证书获取证书有效期异常：" + ex.Message + System.Environment.NewLine + "YWZCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// WhichDN is ignored; the request always uses type code 0x00000005 on the signing
        /// certificate.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                if (signCert == "")
                {
                    InitSignCer();
                }
                string data = "{\"function\":\"SOF_GetCertInfo\", \"Base64Cert\":\"" + JsonEscape(signCert) + "\", \"Type\":\"0x00000005\"}";
                string certificateCA = HttpPost(url, data);
                if (!string.IsNullOrEmpty(certificateCA))
                {
                    return certificateCA;
                }
                return "";
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "YWZCA证书获取证书颁发者异常：" + ex.Message + System.Environment.NewLine + "YWZCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Uses type code 0x00000012 on the signing certificate and returns the raw reply.
        /// </summary>
        public override string GetCertSubject()
        {
            try
            {
                if (signCert == "")
                {
                    InitSignCer();
                }
                string data = "{\"function\":\"SOF_GetCertInfo\", \"Base64Cert\":\"" + JsonEscape(signCert) + "\", \"Type\":\"0x00000012\"}";
                string subject = HttpPost(url, data);
                if (!string.IsNullOrEmpty(subject))
                {
                    return subject;
                }
                return "";
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "YWZCA获取证书使用者异常：" + ex.Message + System.Environment.NewLine + "YWZCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// json格式HTTP POST
        /// </summary>
        /// <param name="Url">请求地址</param>
        /// <param name="postDataStr"></param>
        /// <returns></returns>
        public static string HttpPost(string Url, string postDataStr)
        {
            // The string is posted as the body, and the reply's RETURN member comes back as text.
            // Any exception gives null: refused connection, the 15-second timeout, a non-JSON
            // reply, or a reply that is not an object (the as-cast yields null and the indexer
            // throws). A missing RETURN member gives "". Callers test IsNullOrEmpty, so both
            // outcomes are treated alike.
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
                request.Method = "POST";
                request.Timeout = 15000;
                request.ContentType = "application/x-www-form-urlencoded";
                // ContentLength counts the UTF-8 bytes the writer emits.
                request.ContentLength = Encoding.UTF8.GetByteCount(postDataStr);
                // The writer emits no byte-order mark; a mark would add three bytes that
                // ContentLength does not count.
                StreamWriter writer = new StreamWriter(request.GetRequestStream(), new UTF8Encoding(false));
                writer.Write(postDataStr);
                // Flush pushes the buffered text into the request stream before GetResponse;
                // without it the body could fall short of ContentLength.
                writer.Flush();
                request.ProtocolVersion = HttpVersion.Version10;
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                // An empty header falls back to UTF-8; a non-empty name is passed to
                // Encoding.GetEncoding, and an unknown name throws, which the catch turns into
                // null.
                string encoding = response.ContentEncoding;
                if (encoding == null || encoding.Length < 1)
                {
                    encoding = "UTF-8"; //默认编码  
                }
                // Convert.ToString yields a string value's text and a number's digits, so a
                // numeric 1 compares equal to "1" in DataVerify.
                return Convert.ToString((JsonConvert.DeserializeObject(new StreamReader(response.GetResponseStream(), Encoding.GetEncoding(encoding)).ReadToEnd()) as JObject)["RETURN"]);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Same request as HttpPost but returns the Success member, and it is used only by the
        /// login calls. ASCII writes one byte per character, so the character count equals the byte
        /// count; characters outside ASCII are sent as '?'. Failures return null.
        /// </summary>
        public static string HttpPost2(string Url, string postDataStr)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
                request.Method = "POST";
                request.Timeout = 15000;
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = postDataStr.Length;
                StreamWriter writer = new StreamWriter(request.GetRequestStream(), Encoding.ASCII);
                writer.Write(postDataStr);
                writer.Flush();
                request.ProtocolVersion = HttpVersion.Version10;
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                string encoding = response.ContentEncoding;
                if (encoding == null || encoding.Length < 1)
                {
                    encoding = "UTF-8"; //默认编码  
                }
                return  Convert.ToString((JsonConvert.DeserializeObject(new StreamReader(response.GetResponseStream(), Encoding.GetEncoding(encoding)).ReadToEnd()) as JObject)["Success"]);

            }

            catch (Exception ex)
            {
                return null;
            }
        }
        private static string JsonEscape(string value)
        {
            if (value == null)
            {
                return "";
            }
            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (c == '"' || c == '\\')
                {
                    sb.Append('\\').Append(c);
                }
                else if (c < 0x20)
                {
                    sb.Append("\\u").Append(((int)c).ToString("x4"));
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns the cached or freshly exported signing certificate, or "" when the export
        /// produced nothing.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                if (signCert == "")
                {
                    InitSignCer();
                }
                return signCert;
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "YWZCA证书获取签名证书公钥异常：" + ex.Message + System.Environment.NewLine + "YWZCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// certId is read here if none is held yet; otherwise the value left by an earlier
        /// certificate read, GetCertID or login is sent. nDigest is not sent; the helper chooses
        /// the digest.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                if (certId == "")
                {
                    certId = GetCertID();
                }
                // Unlike DataVerify and GetDecryptSK, no login step runs before signing. strData
                // is sent as InData, and an empty reply becomes "".
                string data = "{\"function\":\"SOF_SignData\", \"CertOptID\":\"" + JsonEscape(certId) + "\", \"InData\":\"" + JsonEscape(strData) + "\"}";
                string signValue = HttpPost(url, data);
                if (!string.IsNullOrEmpty(signValue))
                {
                    return signValue;
                }
                return "";
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "YWZCA签名异常：" + ex.Message + System.Environment.NewLine + "YWZCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// Logs in first unless isCheckpin is "1". A rejected login returns "", which callers can
        /// tell apart from "0". Only an exact helper reply of "1" gives "1". nDigest, strAddress,
        /// intPort and intSerVerify are not used.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                if (isCheckpin == "0")
                {
                    if (YWZ_login() == false)
                    {
                        return "";
                    }
                }
                string data = "{\"function\":\"SOF_VerifySignedData\", \"Base64Cert\":\"" + JsonEscape(strCer) + "\", \"InData\":\"" + JsonEscape(strOrgData) + "\", \"SignValue\":\"" + JsonEscape(StrDs) + "\"}";
                string Rtn = HttpPost(url, data);
                // The helper's reply is written to the log at error level on every call, whatever
                // the outcome.
                WriteLog(LogLevel.Error, "Rtn===:" + Rtn);
                if (Rtn == "1")
                {
                    return "1";
                }
                return "0";
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "YWZCA验签异常：" + ex.Message + System.Environment.NewLine + "YWZCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// Uses the opposite mapping to DataVerify: a helper reply of "1" returns "0", and anything
        /// else returns "1", including null replies and exceptions. No login is attempted.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                string data = "{\"function\":\"SOF_VerifySignedData\", \"Base64Cert\":\"" + JsonEscape(Cer) + "\", \"InData\":\"" + JsonEscape(OrgDate) + "\", \"SignValue\":\"" + JsonEscape(Ds) + "\"}";
                string Rtn = HttpPost(url, data);
                if (Rtn == "1")
                {
                    return "0";
                }
                else
                {
                    return "1";
                }
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "YWZCA服务器验签异常：" + ex.Message + System.Environment.NewLine + "YWZCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }

        /// <summary>
        /// Returns the cached or freshly exported encryption certificate, or "" when nothing was
        /// exported.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                if (encCert == "")
                {
                    InitEncCer();
                }
                return encCert;
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "YWZCA证书获取加密证书公钥异常：" + ex.Message + System.Environment.NewLine + "YWZCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Picks the key source by whether strCertPath names an existing file: a certificate file
        /// on disk, or else the device's exchange certificate.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            try
            {
                if (System.IO.File.Exists(strCertPath))
                {
                    ShowLog("\t使用软证书加密");
                    //使用证书文件加密
                    string enccert = System.IO.File.ReadAllText(strCertPath);
                    // Removes the PEM markers, then "\r\n", then lone "\r" and "\n", so files with
                    // any line-ending style yield one base64 line. Example: "-----BEGIN
                    // CERTIFICATE-----\nMIIB\nAA==\n-----END CERTIFICATE-----" becomes "MIIBAA==".
                    // Spaces are kept.
                    enccert = enccert.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                    enccert = enccert.Replace("\r", "");
                    enccert = enccert.Replace("\n", "");
                    // The inner catch logs with its own message, so file-key failures can be told
                    // apart from device-key failures in the log; both return "".
                    try
                    {
                        
                        string data = "{\"function\":\"SOF_EncryptData\", \"Base64Cert\":\"" + JsonEscape(enccert) + "\", \"InData\":\"" + JsonEscape(strData) + "\"}";
                        string EncData = HttpPost(url, data);
                        if (!string.IsNullOrEmpty(EncData))
                        {
                            return EncData;
                        }
                        return "";
                    }
                    catch (System.Exception ex)
                    {
                        WriteLog(LogLevel.Error, "YWZCA证书公钥加密异常：" + ex.Message + System.Environment.NewLine + "YWZCA错误堆栈为：" + ex.StackTrace);
                        return "";
                    }
                }
                else
                {
                    ShowLog("\tYWZCA使用CA锁加密");
                    // Device path: the exchange certificate is exported only if encCert is still
                    // empty.
                    if (encCert == "")
                    {
                        InitEncCer();
                    }
                    string data = "{\"function\":\"SOF_EncryptData\", \"Base64Cert\":\"" + JsonEscape(encCert) + "\", \"InData\":\"" + JsonEscape(strData) + "\"}";
                    string EncData = HttpPost(url, data);
                    if (!string.IsNullOrEmpty(EncData))
                    {
                        return EncData;
                    }
                    return "";
                }
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "YWZCA读Key加密异常：" + ex.Message + System.Environment.NewLine + "YWZCA错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// Order matters: login (it may show the password dialog), then certId, then the decrypt
        /// command. A rejected login, empty reply or exception all return "".
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                if (isCheckpin == "0")
                {
                    if (YWZ_login() == false)
                    {
                        return "";
                    }
                }
                if (certId == "")
                {
                    certId = GetCertID();
                }
                string data = "{\"function\":\"SOF_DecryptData\", \"CertOptID\":\"" + JsonEscape(certId) + "\", \"InData\":\"" + JsonEscape(strData) + "\"}";
                string DecryptData = HttpPost(url, data);

                if (!string.IsNullOrEmpty(DecryptData))
                {
                    return DecryptData;
                }
                return "";
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "YWZCA数据解密异常：" + ex.Message + System.Environment.NewLine + "YWZCA错误堆栈为：" + ex.StackTrace);

                return "";
            }
        }
        #endregion

        #region EpClient脚本 *.HTM跳转调用
        /*协同办公系统HTM初始化获取数据接口*/

        #region EpClientJS 方法
        public override System.Text.StringBuilder EpClientJS()
        {
            // Builds script text for the browser that mirrors the server flow: shared globals,
            // lazy loaders and EpCaObj prototype methods. These methods also write results into
            // page fields through $$ with a literal [PID] prefix in the ids, and report errors
            // through ThrowEx. The text is only returned here, not run.
            System.Text.StringBuilder sbJS = new System.Text.StringBuilder();
            bool bLicense = string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["NXXBLicenseKey"]);

            string pwd = "";
            // With a current HTTP request, pwd becomes the app-relative password page URL. The
            // millisecond value (0 to 999) varies the query. Example: application path "/app/"
            // gives "/app/pages/pwd.htm?id=123&Title=...". Without a request pwd stays "", and the
            // generated dialog call gets an empty URL.
            if (HttpContext.Current != null)
            {
                pwd = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id=" + System.DateTime.Now.Millisecond.ToString() + "&Title=输入口令&Info=请输入设备的用户口令:";
            }
            

            // These globals are shared by every generated function. pin is set to '1' by CheckPin,
            // or to the typed password by YWZ_CheckPin, and stays set for the life of the page.
            sbJS.AppendLine(@"var certId = '';var signCert = ''; var encCert = '';var pin = '';var temppin = ''; var cwcaClient ='';");

            //检查控件是否正常安装 
            sbJS.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ cwcaClient = new CWCAClient();var skfLibName = \"CWCA_ES.dll\";cwcaClient.SOF_LoadLibrary(skfLibName, \"\");return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");

            // Most generated device calls run LoadLibrary again first, so a call does not depend
            // on an earlier InitClientCert.
            sbJS.AppendLine("function LoadLibrary() {var skfLibName = \"CWCA_ES.dll\";cwcaClient.SOF_LoadLibrary(skfLibName, \"\");}");

            //格式化时间
            sbJS.AppendLine(@"function date2str(x,y) {var z = {M:x.getMonth()+1,d:x.getDate(),h:x.getHours(),m:x.getMinutes(),s:x.getSeconds()}; y = y.replace(/(M+|d+|h+|m+|s+)/g,function(v) {return ((v.length>1?""0"":"""")+eval('z.'+v.slice(-1))).slice(-2)});return y.replace(/(y+)/g,function(v) {return x.getFullYear().toString().slice(-v.length)});}");

            // Parses the user list the same way as the server-side GetCertID: the text after the
            // first "||" becomes certId.
            sbJS.AppendLine("function GetCertID() {try{ LoadLibrary();var jsonObj= cwcaClient.SOF_GetUserList(); var strUserList= jsonObj.RETURN; var len = strUserList.indexOf(\"||\") + 2;var strCertID = strUserList.substring(len, strUserList.length);   certId=strCertID;return strCertID;}catch(ex){ThrowEx('读取锁信息出错！');}}");

            sbJS.AppendLine("function InitSignCer(){ try{  if(certId == '')GetCertID();LoadLibrary();var jsonObj= cwcaClient.SOF_ExportUserCert(certId); signCert = jsonObj.RETURN; }catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");

            sbJS.AppendLine("function InitEncCer(){ try{if(certId == '')GetCertID();LoadLibrary();var jsonObj= cwcaClient.SOF_ExportExChangeUserCert(certId); encCert = jsonObj.RETURN; }catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");

            // The type codes sent by these client getters match the ones the server-side getters
            // send.
            sbJS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ if(signCert == '')InitSignCer();var jsonObj= cwcaClient.SOF_GetCertInfo(signCert, '0x00000002'); var rtn = jsonObj.RETURN; $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");

            // Strips up to and including the first "CN=", as GetCertUnitName does on the server.
            sbJS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ if(signCert == '')InitSignCer();var jsonObj= cwcaClient.SOF_GetCertInfo(signCert, '0x00000007'); var rtn = jsonObj.RETURN;var len = rtn.indexOf(\"CN=\") + 3; rtn = rtn.substring(len, rtn.length);$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

            sbJS.AppendLine("EpCaObj.prototype.SignCert = function () { try{ if(signCert == '')InitSignCer(); $$('[PID]PublicKey').value=signCert; return signCert;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");

            sbJS.AppendLine("EpCaObj.prototype.EncCert = function () { try{ if(encCert == '')InitEncCer(); $$('[PID]EPublicKey').value=encCert; return encCert; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");

            // Takes the text after '/' only when '/' sits at index above 0. Example: "SN01/DEV9"
            // gives "DEV9", but "/DEV9" gives "" here while GetDeviceNum returns "DEV9".
            sbJS.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ if(certId == '')GetCertID();var rtn ='';var rtn1= certId;var i =rtn1.indexOf('/');if(i>0){rtn = rtn1.substring(i+1,rtn1.length)};$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

            sbJS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ if(signCert == '')InitSignCer(); var jsonObj= cwcaClient.SOF_GetCertInfo(signCert, '0x00000012'); var rtn = jsonObj.RETURN; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

            sbJS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ if(signCert == '')InitSignCer(); var jsonObj= cwcaClient.SOF_GetCertInfo(signCert, '0x00000036'); var rtn = jsonObj.RETURN;  $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

            // Always returns an empty string and ignores xh.
            sbJS.AppendLine("EpCaObj.prototype.QianZhangInfo =  function (xh) {return '';}");

            //签名数据
            sbJS.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{LoadLibrary();$$('[PID]OrgData').value=OrgData; var jsonObj= cwcaClient.SOF_SignData(certId, OrgData); var rtn = jsonObj.RETURN; $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

            //验证签名
            sbJS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{LoadLibrary(); var jsonObj= cwcaClient.SOF_VerifySignedData(SingCerInfo, OrgData, SinInfo);return jsonObj.RETURN;}catch(ex){ThrowEx('数据验签出现异常!');}}");

            //加密
            sbJS.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ if(encCert == '')InitEncCer();LoadLibrary(); var jsonObj= cwcaClient.SOF_EncryptData(encCert, OrgData);var rtn = jsonObj.RETURN; return rtn; }catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");

            //解密
            sbJS.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {if(certId == '')GetCertID();LoadLibrary();YWZ_CheckPin(); try{ var jsonObj= cwcaClient.SOF_DecryptData(certId, JiaMiData);var rtn = jsonObj.RETURN; return rtn;} catch(ex){ThrowEx('解密过程出现异常');}}");

            // Returns 2 for an empty password without touching the device, 0 when Success is 0,
            // and otherwise 1 after setting pin to '1'. YWZ_CheckPin opens the pwd dialog only
            // while pin is empty, stores the entered password in pin after a successful login, and
            // returns false on any exception.
            sbJS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {if(pwd=='')return 2; if(certId == '')GetCertID();var jsonObj= cwcaClient.SOF_Login(certId, pwd);if (jsonObj.Success == 0){return 0;}pin='1'; return 1;}");

            //密码验证
            sbJS.AppendLine("function YWZ_CheckPin() {try{var temppin='';if(pin==''||pin==undefined){temppin=window.showModalDialog('" + pwd + "',null,'dialogHeight:50px;dialogWidth:100px;edge:raised;center:Yes;help:No;unadorned:no;status:no;resizable:no;center:yes');if(certId == '')GetCertID();var jsonObj= cwcaClient.SOF_Login(certId, temppin);if (jsonObj.Success == 0){ThrowEx('密码输入错误!');return false}pin=temppin}else{return true}return true}catch(e){return false}}");

            /*签名属性-签名要用的*/

            //颁发机构
            sbJS.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ if(signCert == '')InitSignCer();var jsonObj= cwcaClient.SOF_GetCertInfo(signCert, '0x00000005'); var rtn = jsonObj.RETURN;  return rtn;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");

            //证书社会统一信用代码
            sbJS.AppendLine("EpCaObj.prototype.ClientOrganizationID = function () { try{ if(signCert == '')InitSignCer(); var rtn = ''; return rtn;}catch(ex){ThrowEx('读取证书社会统一信用代码出现异常，请检查锁是否插好!');}}");
            
            // The last two generated functions are Bfjg, which uses type 0x00000005 like
            // GetCertDN, and ClientOrganizationID, which always returns ''.
            return sbJS;
        }
        #endregion
        #region EpClientObj 方法
        /// <summary>
        /// Emits two zero-size object elements with fixed class ids, which page script can reach by
        /// the ids CFAx and KG_HADR_FACE.
        /// </summary>
        public override System.Text.StringBuilder EpClientObj()
        {
            System.Text.StringBuilder sbObj = new System.Text.StringBuilder();

            sbObj.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='CFAx'  ></object>");

            //智能密码键盘
            sbObj.AppendLine("<object classid='clsid:101718EA-1CBC-41F4-9198-3E365FF77EA8' width='0' height='0' id='KG_HADR_FACE'></object>");
            
            return sbObj;
        }
        #endregion
        #region EpClientJS4JS 方法
        /// <summary>
        /// Must run during an HTTP request, because HttpContext.Current is read without a check.
        /// Example: application path "/app/" gives src "/app/JavaScript/CWCAPlugin.js", and "/"
        /// gives "/JavaScript/CWCAPlugin.js".
        /// </summary>
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            System.Text.StringBuilder sbJS4Js = new System.Text.StringBuilder();
            String sHTML = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";

            sbJS4Js.AppendLine(@"<script type=""text/javascript"" src=""" + sHTML + "JavaScript/CWCAPlugin.js\">" + "</script>");

            return sbJS4Js;
        }
        #endregion
        #region EpClientAxdName 方法
        /// <summary>
        /// No handler name is used by this implementation, so callers get "".
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }
        #endregion
        #region ZhengShuType 方法
        /// <summary>
        /// Fixed code handed back to callers; it is not read anywhere in this class.
        /// </summary>
        public override string ZhengShuType()
        {
            return "2";
        }
        #endregion
        #endregion

        #region 华视接口

        /// <summary>
        /// 获取硬件介质号
        /// </summary>
        /// <returns>硬件介质号</returns>
        public override string GetDeviceNum()
        {
            try
            {
                string resultValue = "";
                // Refreshes certId on each call and returns the part after the first '/', or ""
                // when there is none.
                string certid = GetCertID();
                if (certid.Contains("/"))
                {
                    // Example: "SN01/DEV9" has its '/' at index 4, so the start is 5 and the
                    // length is 9 - 4 - 1 = 4, giving "DEV9". A '/' at index 0 still counts here.
                    resultValue = certid.Substring(certid.IndexOf("/") + 1, certid.Length - certid.IndexOf("/") - 1);
                }
                return resultValue;
            }
            catch (System.Exception e)
            {
                WriteLog(LogLevel.Error, "YWZCA驱动获取硬件介质号异常：" + e.Message + System.Environment.NewLine + "YWZCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 校验用户口令
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            try
            {
                // Refreshes certId, then logs in through HttpPost2. Returns 1 only for Success
                // "1", 0 for any other reply including null, and 2 on exception. pin and
                // isCheckpin are left untouched.
                GetCertID();
                string data = "{\"function\":\"SOF_Login\", \"CertOptID\":\"" + JsonEscape(certId) + "\", \"PassWd\":\"" + JsonEscape(strPwd) + "\"}";
                string Checkpin = HttpPost2(url, data);
                if (Checkpin == "1")
                {
                    return 1;
                }
                return 0;
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "YWZCA驱动密码校验失败：" + ex.Message + System.Environment.NewLine + "YWZCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
        }
        /// <summary>
        /// Prompts only while pin is empty, and sends the cached pin otherwise. On success it sets
        /// isCheckpin so DataVerify and GetDecryptSK stop calling it.
        /// </summary>
        public bool YWZ_login()
        {
            if (pin == "")
            {
                frmPassWord fpw = new frmPassWord();
                // The dialog is modal, so passText is read only after the form closes.
                fpw.ShowDialog();
                pin = fpw.passText;
            }
            
            GetCertID();
            string data = "{\"function\":\"SOF_Login\", \"CertOptID\":\"" + JsonEscape(certId) + "\", \"PassWd\":\"" + JsonEscape(pin) + "\"}";
            string Checkpin = HttpPost2(url, data);
            if (Checkpin != "1")
            {
                // pin is cleared after a rejection so the next call prompts again instead of
                // resending the wrong password.
                System.Windows.Forms.MessageBox.Show("密码输入错误！");
                pin = "";
                return false;
            }
            isCheckpin = "1";
            return true;
        }

        /// <summary>
        /// Always false for this implementation.
        /// </summary>
        public override bool NeedRootCheck()
        {
            return false;
        }
        /// <summary>
        /// 1:证书选择模式；（现时是固定的）
        /// 0:序列号模式
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Always returns "1"; no certificate is examined.
        /// </summary>
        public override string CheckCert()
        {
            try
            {
                return "1";
            }
            catch (Exception ex)
            {
                return "0";
            }
        }

        /// <summary>
        /// Builds a new dictionary on each call with three fixed base64 entries under literal
        /// labels; nothing here reads the device or the helper.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> SignInfo = new Dictionary<string, string>();
            SignInfo.Add("数据原文", "MQ==");
            SignInfo.Add("数据公钥", "MIID3zCCA4SgAwIBAgIUTB2wCPiVCKggmZLGb0WoH93wZu8wDAYIKoEcz1UBg3UFADCBgzELMAkGA1UEBhMCQ04xQDA+BgNVBAoMN1NpY2h1YW4gRGlnaXRhbCBDZXJ0aWZpY2F0ZSBBdXRob3JpdHkgTWFuYWdlbWVudCBDZW50ZXIxHzAdBgNVBAsMFlNNMiBDZXJ0aWZpY2F0ZSBTeXN0ZW0xETAPBgNVBAMMCFNDRUdCIENBMB4XDTE4MDQxMDA5MzcyMFoXDTE5MDQxMDA5MzcyMFowggEFMQswCQYDVQQGEwJDTjFAMD4GA1UECgw3U2ljaHVhbiBEaWdpdGFsIENlcnRpZmljYXRlIEF1dGhvcml0eSBNYW5hZ2VtZW50IENlbnRlcjEVMBMGA1UECwwMU0NFR0IgQ0EgU00yMRAwDgYDVQQLDAdQTjpTQ0NBMRswGQYDVQQLDBJJRDM6T3JnYW5pemF0aW9uYWwxDzANBgNVBAsMBk5PLjM6MTEgMB4GA1UECwwXTk8uMTozMTUxMDQwMTIzNDU2NzA5NlExGzAZBgNVBAQMEjMxNTEwNDAxMjM0NTY3MDk2UTEeMBwGA1UEAwwV5LyB5LiaMDk25rWL6K+V6K+B5LmmMFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEjH/8YpCE5Ml5WS1qDphmKLRDY8lD94oejNeSDVs4olVOywrNoQRLWNH0WBU/Q3cPzS0n2XWLWbmeX2VNiphsnaOCAU0wggFJMAkGA1UdEwQCMAAwCwYDVR0PBAQDAgbAMEkGCCsGAQUFBwEBBD0wOzA5BggrBgEFBQcwAoYtaHR0cDovL3RvcGNhLnNjY2EuY29tLmNuL2NhY2VydC9zY2VnYl9zbTIuY3J0MGUGA1UdHwReMFwwWqBYoFaGVGh0dHA6Ly90b3BjYS5zY2NhLmNvbS5jbi9wdWJsaWMvaXRydXNjcmw/Q0E9NzRFRDk0M0Y1QjY4QTlFNEREQUFFQzQ0RTI3MEFDN0MyNzYwNTZGQzAfBgNVHSMEGDAWgBRjCRy3YI0WOn3f5PrAVYjMI9x9uzAdBgNVHQ4EFgQUW63faSiDFLklci9MJaiFrzpsuW0wPQYDVR0gBDYwNDAyBgYqgRyG8AYwKDAmBggrBgEFBQcCARYaaHR0cDovL3d3dy5zY2NhLmNvbS5jbi9jcHMwDAYIKoEcz1UBg3UFAANHADBEAiBte+BkXDxFo2mM2YdD3MeLYMnID5tUm/Mmd5V1vkwtOAIgVIT03kfWYIgoIkA5+J9Q5XHQZGn5aC4x0pX1NzjwNDI=");
            SignInfo.Add("数据签名值", "AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAADROjDwC2hRa9s6GpeUkx2sR5pEwlUhCsPk1wCsvWZo1gAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAPJ+dOBb4Hjo3+mxVDPa0VEmVnRxRaF0lmnP/LQf5K8U=");
            return SignInfo;
        }

        #endregion
    }
}
