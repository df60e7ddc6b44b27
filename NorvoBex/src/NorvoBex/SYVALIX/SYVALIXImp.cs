/*
 * Drives a certificate key device through a local HTTP service at url. Each operation posts a
 * hand-built JSON command and reads the RETURN or Success field of the JSON reply. GetCertID reads
 * the user list and keeps the text after "||" in certId. InitSignCer and InitEncCer then export
 * the signing and encryption certificates, which the certificate queries, signing and encryption
 * load on first use and cache until CAClose clears them. DataVerify and GetDecryptSK first need a
 * successful YWZ_login, which asks for the PIN in a dialog and keeps it. EpClientJS and its
 * siblings emit browser script and markup that repeat the same command sequence through a
 * client-side object.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.IO;
using System.Windows.Forms;
using System.Net;
using static NorvoBex.CABase;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace NorvoBex.SYVALIX
{
    class SYVALIXImp : CommonCA
    {
        /// <summary>
        /// Base64 certificate text exported by SOF_ExportUserCert. The value "" means not loaded
        /// yet, and the getters test for it to trigger InitSignCer.
        /// </summary>
        private string signCert = "";
        /// <summary>
        /// Encryption certificate text exported by SOF_ExportExChangeUserCert, with the same ""
        /// means not loaded rule as signCert.
        /// </summary>
        private string encCert = "";
        /// <summary>
        /// PIN text typed into the YWZ_login dialog and kept for later logins. It is cleared only
        /// when a login fails; CAClose leaves it in place.
        /// </summary>
        private string pin = "";
        /// <summary>
        /// Holds "0" until YWZ_login succeeds, then "1". DataVerify and GetDecryptSK call YWZ_login
        /// only while it is "0", so one successful login covers all later calls on this instance.
        /// </summary>
        private string isCheckpin = "0";

        /// <summary>
        /// Certificate option id taken from the user list after the "||" separator. It is sent as
        /// CertOptID in the export, sign, decrypt and login commands.
        /// </summary>
        private string certId = "";
        private string url = "http://127.0.0.1:23623/";

        /// <summary>
        /// GetProgID returns this array itself, not a copy, so a caller that changes an element
        /// changes it for every later caller.
        /// </summary>
        private string[] ProgIDS = new string[] { "", "" };

        public override int CAType()
        {
            return 367;
        }

        public override string[] GetProgID()
        {
            return this.ProgIDS;
        }

        public override void CAClose()
        {
            // Resets the cached values to "". The lazy-load checks test for "", so they reload
            // after a close.
            signCert = "";
            encCert = "";
            // Clearing certId makes SignData and GetDecryptSK read the user list again. pin and
            // isCheckpin are left as they are, so an earlier login still counts after a close.
            certId = "";
        }

        public override int CAInit(int CAType)
        {
            // Nothing in this block can throw, so initialization always reports 1. The device is
            // first contacted only when a certificate value is needed.
            try
            {
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SYVALIX驱动初始化异常：" + ex.Message + Environment.NewLine + "SYVALIX错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获取证书列表
        /// </summary>
        /// <returns></returns>
        public string GetCertID()
        {
            // Three commands go out in order: version query, library load, then user list. Only
            // the user-list reply is used; the first two results are overwritten.
            string parameter = "json={\"function\":\"SOF_GetVersion\"}";
            string signature = HttpPost(url, parameter);
            parameter = "{\"function\":\"SOF_LoadLibrary\",\"Path\":\"mtoken_gm3000.dll\", \"Vendor\":\"\"}";
            signature = HttpPost(url, parameter);

            parameter = "json={\"function\":\"SOF_GetUserList\"}";
            signature = HttpPost(url, parameter);
            if (!String.IsNullOrEmpty(signature))
            {
                // Keeps everything after the first "||". For the reply "name||abc/123", IndexOf is
                // 4, start is 6 and certId becomes "abc/123". A reply without "||" gives IndexOf
                // -1 and start 1, so only its first character is dropped. A null or empty reply
                // leaves certId at its previous value.
                int start = signature.IndexOf("||") + 2;
                certId = signature.Substring(start, signature.Length - start);
            }
            return certId;
        }

        /// <summary>
        /// 初始化签名证书
        /// 
        /// </summary>
        public void InitSignCer()
        {
            // GetCertID runs on every export, so certId is refreshed from the device even when it
            // was already set.
            GetCertID();
            string parameter = "{\"function\":\"SOF_ExportUserCert\", \"CertOptID\":" + JsonString(certId) + "}";
            string signature = HttpPost(url, parameter);
            // An empty or failed reply leaves signCert at "", so the next getter that needs it
            // tries the export again.
            if (!String.IsNullOrEmpty(signature))
            {
                signCert = signature;
            }
        }

        /// <summary>
        /// 初始化加密证书
        /// </summary>
        public void InitEncCer()
        {
            GetCertID();
            // Uses the exchange-certificate export. Otherwise it works like InitSignCer, including
            // the certId refresh and the retry after an empty reply.
            string parameter = "{\"function\":\"SOF_ExportExChangeUserCert\", \"CertOptID\":" + JsonString(certId) + "}";
            string signature = HttpPost(url, parameter);
            if (!String.IsNullOrEmpty(signature))
            {
                encCert = signature;
            }
        }

        /// <summary>
        /// 证书初始化
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // The parameters are not read and the result is always 1. Certificates are loaded
                // lazily by the getters instead.
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SYVALIX证书初始化异常：" + ex.Message + Environment.NewLine + "SYVALIX错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获取签名证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // The signing certificate is loaded lazily and cached. CAClose resets it to "",
                // so after a close this test triggers a reload.
                if (signCert == "")
                {
                    InitSignCer();
                }
                // JsonString quotes and escapes the certificate, so a certificate that failed to
                // load is sent as an empty JSON string. The Type code chooses what the service
                // reports. The reply text is returned unchanged, or "" when it is null or empty.
                string parameter = "{\"function\":\"SOF_GetCertInfo\", \"Base64Cert\":" + JsonString(signCert) + ", \"Type\":\"0x00000002\"}";
                string sn = HttpPost(url, parameter);
                if (!String.IsNullOrEmpty(sn))
                {
                    return sn;
                }
                return "";
            }
            catch (Exception ex)
            {
                // HttpPost turns its own failures into null, so this catch only sees exceptions
                // raised elsewhere in the block. It logs them and returns "", the same result as
                // an empty reply.
                WriteLog(LogLevel.Error, "SYVALIX证书获取序列号异常：" + ex.Message + Environment.NewLine + "SYVALIX错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取签名证书用户主题内容
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                if (signCert == "")
                {
                    InitSignCer();
                }
                string parameter = "{\"function\":\"SOF_GetCertInfo\", \"Base64Cert\":" + JsonString(signCert) + ", \"Type\":\"0x00000007\"}";
                string CN = HttpPost(url, parameter);
                if (!String.IsNullOrEmpty(CN))
                {
                    // Returns everything after the first "CN=". For "C=CN, CN=Alpha Unit", IndexOf
                    // gives 6, start is 9 and the result is "Alpha Unit". Any fields that follow
                    // CN in the reply stay in the result. A reply without "CN=" gives IndexOf -1
                    // and start 2, so it loses only its first two characters.
                    int start = CN.IndexOf("CN=") + 3;
                    return CN.Substring(start, CN.Length - start);
                }
                return "";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SYVALIX证书获取单位名称异常：" + ex.Message + Environment.NewLine + "SYVALIX错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 返回证书的有效期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                if (signCert == "")
                {
                    InitSignCer();
                }
                // Same lazy load and quoting as GetCertSN with a different Type code. The reply is
                // returned as text without any parsing.
                string parameter = "{\"function\":\"SOF_GetCertInfo\", \"Base64Cert\":" + JsonString(signCert) + ", \"Type\":\"0x00000036\"}";
                string date = HttpPost(url, parameter);
                if (!String.IsNullOrEmpty(date))
                {
                    return date;
                }
                return "";

            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SYVALIX证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "SYVALIX错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// 获取签名证书颁发者
        /// </summary>
        /// <param name="WhichDN"></param>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                if (signCert == "")
                {
                    InitSignCer();
                }
                // The reply for this Type code is returned as-is, or "" when it is null or empty.
                string parameter = "{\"function\":\"SOF_GetCertInfo\", \"Base64Cert\":" + JsonString(signCert) + ", \"Type\":\"0x00000005\"}";
                string signature = HttpPost(url, parameter);
                if (!String.IsNullOrEmpty(signature))
                {
                    return signature;
                }
                return "";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SYVALIX证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "SYVALIX错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// 获取证书使用者
        /// </summary>
        /// <returns></returns>
        public override string GetCertSubject()
        {
            try
            {
                if (signCert == "")
                {
                    InitSignCer();
                }
                // A reply whose JSON lacks a RETURN field arrives from HttpPost as "" and ends in
                // the empty-string return below.
                string parameter = "{\"function\":\"SOF_GetCertInfo\", \"Base64Cert\":" + JsonString(signCert) + ", \"Type\":\"0x00000012\"}";
                string signature = HttpPost(url, parameter);
                if (!String.IsNullOrEmpty(signature))
                {
                    return signature;
                }
                return "";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SYVALIX获取证书使用者异常：" + ex.Message + Environment.NewLine + "SYVALIX错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Posts postDataStr as the body and returns the reply object's RETURN property converted
        /// to a string. A reply without RETURN gives "", because Convert.ToString of a null object
        /// returns an empty string. Any exception gives null: a timeout, a refused connection, text
        /// that is not JSON, or JSON whose top level is not an object. Callers therefore test with
        /// IsNullOrEmpty or compare against a fixed value.
        /// </summary>
        public static string HttpPost(string Url, string postDataStr)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
                request.Method = "POST";
                // The timeout is 15000 ms, so each command against an unreachable service can wait
                // up to 15 seconds. GetCertID alone sends three commands.
                request.Timeout = 15000;
                request.ContentType = "application/x-www-form-urlencoded";
                // The length is counted in UTF-8 bytes to match the UTF-8 writer below, so
                // non-ASCII characters in the data are sent as they are.
                request.ContentLength = Encoding.UTF8.GetByteCount(postDataStr);
                // UTF8Encoding(false) requests no byte order mark, so only the bytes counted in
                // ContentLength are written.
                StreamWriter writer = new StreamWriter(request.GetRequestStream(), new UTF8Encoding(false));
                writer.Write(postDataStr);
                writer.Flush();
                request.ProtocolVersion = HttpVersion.Version10;
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                // The Content-Encoding header value, when present, is used as the encoding name
                // for reading the reply; otherwise the reply is read as UTF-8. A name that
                // Encoding.GetEncoding does not know raises an exception, which the catch turns
                // into null.
                string encoding = response.ContentEncoding;
                if (encoding == null || encoding.Length < 1)
                {
                    encoding = "UTF-8"; //默认编码
                }

                // The cast throws when the top level of the reply is an array or a plain value,
                // and that also ends in the null return.
                JObject player2 = (JObject)JsonConvert.DeserializeObject(new StreamReader(response.GetResponseStream(), Encoding.GetEncoding(encoding)).ReadToEnd());
                return Convert.ToString((object)player2["RETURN"]);
            }
            catch (Exception ex)
            {
                return null;
            }

        }

        /// <summary>
        /// Same request as HttpPost, but the body is written and measured in ASCII, and the reply's
        /// Success property is returned instead of RETURN. The login paths use it and compare the
        /// result with "1".
        /// </summary>
        public static string HttpPost2(string Url, string postDataStr)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
                request.Method = "POST";
                request.Timeout = 15000;
                request.ContentType = "application/x-www-form-urlencoded";
                // Under ASCII each character counts as one byte, which matches the ASCII writer
                // below, so ContentLength and the body agree.
                request.ContentLength = Encoding.ASCII.GetByteCount(postDataStr);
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

                JObject player2 = (JObject)JsonConvert.DeserializeObject(new StreamReader(response.GetResponseStream(), Encoding.GetEncoding(encoding)).ReadToEnd());
                return Convert.ToString((object)player2["Success"]);
            }
            catch (Exception ex)
            {
                return null;
            }

        }

        /// <summary>
        /// Turns a value into a quoted, escaped JSON string literal for splicing into the
        /// hand-built commands. For example, a"b becomes "a\"b", and null becomes the empty literal
        /// "".
        /// </summary>
        private static string JsonString(string value)
        {
            return JsonConvert.ToString(value ?? "");
        }


        /// <summary>
        /// 获取签名证书公钥(72)
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                // Loads the signing certificate on first use. A returned "" means the export
                // failed.
                if (signCert == "")
                {
                    InitSignCer();
                }

                return signCert;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SYVALIX证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "SYVALIX错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 签名
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nDigest"></param>
        /// <returns></returns>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // The certificate id is read here if none is held yet; otherwise the value left
                // by an earlier call to GetCertID is used.
                if (certId == "")
                {
                    certId = GetCertID();
                }
                // The service signs with the certificate chosen by certId. Its reply is returned
                // unchanged, or "" when it is null or empty.
                string parameter = "{\"function\":\"SOF_SignData\", \"CertOptID\":" + JsonString(certId) + ", \"InData\":" + JsonString(strData) + "}";
                string signature = HttpPost(url, parameter);
                if (!String.IsNullOrEmpty(signature))
                {
                    return signature;
                }
                return "";
            }
            catch (Exception ex)
            {
                // The logged message includes the data that was to be signed, next to the
                // exception details.
                WriteLog(LogLevel.Error, "SYVALIX签名异常：" + ex.Message + Environment.NewLine + "SYVALIX错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// 验签
        /// </summary>
        /// <param name="strOrgData"></param>
        /// <param name="strCer"></param>
        /// <param name="StrDs"></param>
        /// <param name="nDigest"></param>
        /// <param name="strAddress"></param>
        /// <param name="intPort"></param>
        /// <param name="intSerVerify"></param>
        /// <returns></returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // The PIN dialog and login run only until the first successful login. A failed
                // login returns "" rather than "0", so a caller can tell a login failure apart
                // from a failed check.
                if (isCheckpin == "0" && !YWZ_login())
                {
                    return "";
                }
                string parameter = "{\"function\":\"SOF_VerifySignedData\", \"Base64Cert\":" + JsonString(strCer) + ", \"InData\":" + JsonString(strOrgData) + ", \"SignValue\":" + JsonString(StrDs) + "}";
                string signature = HttpPost(url, parameter);
                // The raw reply is written to the log, at error level, on every call.
                WriteLog(LogLevel.Error, "Rtn===:" + signature);
                // Only the exact reply "1" counts as verified. Null, "" or any other text gives
                // "0".
                if (signature == "1")
                {
                    return "1";
                }
                return "0";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SYVALIX验签异常：" + ex.Message + Environment.NewLine + "SYVALIX错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Unlike DataVerify, no login is attempted before the command is sent.
                string parameter = "{\"function\":\"SOF_VerifySignedData\", \"Base64Cert\":" + JsonString(Cer) + ", \"InData\":" + JsonString(OrgDate) + ", \"SignValue\":" + JsonString(Ds) + "}";
                string signature = HttpPost(url, parameter);

                // The mapping is the reverse of DataVerify: a reply of "1" gives "0", and anything
                // else, including null, gives "1". An exception also gives "1".
                if (signature == "1")
                {
                    return "0";
                }
                return "1";

            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SYVALIX服务器验签异常：" + ex.Message + Environment.NewLine + "SYVALIX错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }

        /// <summary>
        /// 获取加密证书公钥(72)
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Loads the encryption certificate on first use, with the same retry rule as
                // signCert.
                if (encCert == "")
                {
                    InitEncCer();
                }
                return encCert;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SYVALIX证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "SYVALIX错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCertPath"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            try
            {
                // A path to an existing file selects a certificate file on disk. File.Exists
                // returns false for null, empty or missing paths, and those fall through to the
                // device certificate.
                if (File.Exists(strCertPath))
                {
                    ShowLog("\t使用软证书加密");
                    // Reduces PEM text to its base64 body. The BEGIN and END markers are removed,
                    // then CRLF, CR and LF breaks in that order, so files with either line ending
                    // give one unbroken base64 string.
                    string encryptCert = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                    encryptCert = encryptCert.Replace("\r", "");
                    encryptCert = encryptCert.Replace("\n", "");
                    try
                    {
                        string parameter = "{\"function\":\"SOF_EncryptData\", \"Base64Cert\":" + JsonString(encryptCert) + ", \"InData\":" + JsonString(strData) + "}";
                        string signature = HttpPost(url, parameter);
                        if (!String.IsNullOrEmpty(signature))
                        {
                            return signature;
                        }
                        return "";
                    }
                    catch (Exception ex)
                    {
                        // This inner catch logs its own message, so the log shows whether the
                        // file-certificate path or the outer block failed.
                        WriteLog(LogLevel.Error, "SYVALIX证书公钥加密异常：" + ex.Message + Environment.NewLine + "SYVALIX错误堆栈为：" + ex.StackTrace);
                        return "";
                    }
                }
                else
                {
                    ShowLog("\tSYVALIX使用CA锁加密");
                    // Without a certificate file, the device's exchange certificate is loaded if
                    // needed and used for the encryption command.
                    if (encCert == "")
                    {
                        InitEncCer();
                    }

                    string parameter = "{\"function\":\"SOF_EncryptData\", \"Base64Cert\":" + JsonString(encCert) + ", \"InData\":" + JsonString(strData) + "}";
                    string signature = HttpPost(url, parameter);
                    if (!String.IsNullOrEmpty(signature))
                    {
                        return signature;
                    }
                    return "";
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SYVALIX读Key加密异常：" + ex.Message + Environment.NewLine + "SYVALIX错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Same one-time login gate as DataVerify. A failed login returns "" before any
                // decrypt command is sent.
                if (isCheckpin == "0" && !YWZ_login())
                {
                    return "";
                }
                // As in SignData, the certificate id is read here if none is held yet.
                if (certId == "")
                {
                    certId = GetCertID();
                }
                // The service decrypts under the certificate chosen by certId. Its reply is
                // returned unchanged, or "" when it is null or empty.
                string parameter = "{\"function\":\"SOF_DecryptData\", \"CertOptID\":" + JsonString(certId) + ", \"InData\":" + JsonString(strData) + "}";
                string signature = HttpPost(url, parameter);
                if (!String.IsNullOrEmpty(signature))
                {
                    return signature;
                }

                return "";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SYVALIX数据解密异常：" + ex.Message + Environment.NewLine + "SYVALIX错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds browser script that defines globals and EpCaObj prototype methods, each calling
        /// the same SOF_ functions on a client object as the server methods here. Results are
        /// written into page fields whose ids contain the literal text [PID], which this method
        /// does not replace.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder strRtn = new StringBuilder();
            string strCAUrl = "";
            // Without a current HTTP request the dialog page path stays "", and the generated PIN
            // prompt opens with an empty path.
            if (null != HttpContext.Current)
            {
                // The id query value is the current millisecond, from 0 to 999, so the generated
                // path varies between renders.
                strCAUrl = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id=" + DateTime.Now.Millisecond.ToString() + "&Title=输入口令&Info=请输入设备的用户口令:";
            }

            // These script globals play the role of this class's fields. certId, signCert and
            // encCert cache device values, and pin is set once a login succeeds.
            strRtn.AppendLine("var certId = '';var signCert = ''; var encCert = '';var pin = '';var temppin = ''; var cwcaClient ='';");
            // InitClientCert creates cwcaClient and loads the device library. The other functions
            // use cwcaClient directly, so they depend on it having run.
            strRtn.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ cwcaClient = new CWCAClient();var skfLibName = \"mtoken_gm3000.dll\";cwcaClient.SOF_LoadLibrary(skfLibName, \"\");return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");

            strRtn.AppendLine("function LoadLibrary() {var skfLibName = \"mtoken_gm3000.dll\";cwcaClient.SOF_LoadLibrary(skfLibName, \"\");}");

            // date2str formats a date by pattern. Each run of M, d, h, m or s becomes that field,
            // zero-padded to two digits when the run has two or more letters. A run of y becomes
            // that many trailing year digits, so yy gives two and yyyy four.
            strRtn.AppendLine("function date2str(x,y) {var z = {M:x.getMonth()+1,d:x.getDate(),h:x.getHours(),m:x.getMinutes(),s:x.getSeconds()}; y = y.replace(/(M+|d+|h+|m+|s+)/g,function(v) {return ((v.length>1?\"0\":\"\")+eval('z.'+v.slice(-1))).slice(-2)});return y.replace(/(y+)/g,function(v) {return x.getFullYear().toString().slice(-v.length)});}");

            // Same parsing as the server-side GetCertID: the text after the first "||" of the user
            // list becomes certId.
            strRtn.AppendLine("function GetCertID() {try{ LoadLibrary();var jsonObj= cwcaClient.SOF_GetUserList(); var strUserList= jsonObj.RETURN; var len = strUserList.indexOf(\"||\") + 2;var strCertID = strUserList.substring(len, strUserList.length);   certId=strCertID;return strCertID;}catch(ex){ThrowEx('读取锁信息出错！');}}");
            strRtn.AppendLine("function InitSignCer(){ try{  if(certId == '')GetCertID();LoadLibrary();var jsonObj= cwcaClient.SOF_ExportUserCert(certId); signCert = jsonObj.RETURN; }catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
            strRtn.AppendLine("function InitEncCer(){ try{if(certId == '')GetCertID();LoadLibrary();var jsonObj= cwcaClient.SOF_ExportExChangeUserCert(certId); encCert = jsonObj.RETURN; }catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");

            strRtn.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ if(signCert == '')InitSignCer();var jsonObj= cwcaClient.SOF_GetCertInfo(signCert, '0x00000002'); var rtn = jsonObj.RETURN; $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // As on the server, the name is everything after the first "CN=" in the reply.
            strRtn.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ if(signCert == '')InitSignCer();var jsonObj= cwcaClient.SOF_GetCertInfo(signCert, '0x00000007'); var rtn = jsonObj.RETURN;var len = rtn.indexOf(\"CN=\") + 3; rtn = rtn.substring(len, rtn.length);$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            strRtn.AppendLine("EpCaObj.prototype.SignCert = function () { try{ if(signCert == '')InitSignCer(); $$('[PID]PublicKey').value=signCert; return signCert;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            strRtn.AppendLine("EpCaObj.prototype.EncCert = function () { try{ if(encCert == '')InitEncCer(); $$('[PID]EPublicKey').value=encCert; return encCert; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // The device number is the part of certId after the first '/', taken only when '/' is
            // past position 0. For "/x" this gives "" here, while the server GetDeviceNum gives
            // "x".
            strRtn.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ if(certId == '')GetCertID();var rtn ='';var rtn1= certId;var i =rtn1.indexOf('/');if(i>0){rtn = rtn1.substring(i+1,rtn1.length)};$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            strRtn.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ if(signCert == '')InitSignCer(); var jsonObj= cwcaClient.SOF_GetCertInfo(signCert, '0x00000012'); var rtn = jsonObj.RETURN; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            strRtn.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ if(signCert == '')InitSignCer(); var jsonObj= cwcaClient.SOF_GetCertInfo(signCert, '0x00000036'); var rtn = jsonObj.RETURN;  $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            strRtn.AppendLine("EpCaObj.prototype.QianZhangInfo =  function (xh) {return '';}");
            strRtn.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{if(certId == '')GetCertID();LoadLibrary();$$('[PID]OrgData').value=OrgData; var jsonObj= cwcaClient.SOF_SignData(certId, OrgData); var rtn = jsonObj.RETURN; $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            strRtn.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{LoadLibrary(); var jsonObj= cwcaClient.SOF_VerifySignedData(SingCerInfo, OrgData, SinInfo);return jsonObj.RETURN;}catch(ex){ThrowEx('数据验签出现异常!');}}");
            strRtn.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ if(encCert == '')InitEncCer();LoadLibrary(); var jsonObj= cwcaClient.SOF_EncryptData(encCert, OrgData);var rtn = jsonObj.RETURN; return rtn; }catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            // Decrypt loads the id and the library, then asks for the PIN through YWZ_CheckPin
            // before sending the decrypt command.
            strRtn.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {if(certId == '')GetCertID();LoadLibrary();YWZ_CheckPin(); try{ var jsonObj= cwcaClient.SOF_DecryptData(certId, JiaMiData);var rtn = jsonObj.RETURN; return rtn;} catch(ex){ThrowEx('解密过程出现异常');}}");
            // CheckPin returns 2 for an empty password without contacting the device. It returns 0
            // when the login reply's Success is 0, and otherwise sets pin to '1' and returns 1.
            strRtn.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {if(pwd=='')return 2; if(certId == '')GetCertID();var jsonObj= cwcaClient.SOF_Login(certId, pwd);if (jsonObj.Success == 0){return 0;}pin='1'; return 1;}");

            // YWZ_CheckPin prompts only while pin is empty. It then logs in with the typed value
            // and keeps it in pin, so later calls return true without a dialog; any caught
            // exception returns false.
            strRtn.AppendLine("function YWZ_CheckPin() {try{var temppin='';if(pin==''||pin==undefined){temppin=window.showModalDialog('" + strCAUrl + "',null,'dialogHeight:50px;dialogWidth:100px;edge:raised;center:Yes;help:No;unadorned:no;status:no;resizable:no;center:yes');if(certId == '')GetCertID();var jsonObj= cwcaClient.SOF_Login(certId, temppin);if (jsonObj.Success == 0){ThrowEx('密码输入错误!');return false}pin=temppin}else{return true}return true}catch(e){return false}}");

            strRtn.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ if(signCert == '')InitSignCer();var jsonObj= cwcaClient.SOF_GetCertInfo(signCert, '0x00000005'); var rtn = jsonObj.RETURN;  return rtn;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");

            strRtn.AppendLine("EpCaObj.prototype.ClientOrganizationID = function () { try{ if(signCert == '')InitSignCer(); var rtn = ''; return rtn;}catch(ex){ThrowEx('读取证书社会统一信用代码出现异常，请检查锁是否插好!');}}");
            return strRtn;
        }

        /// <summary>
        /// Emits two zero-size object tags, identified only by class id, for the page to host.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder strRtn = new StringBuilder();
            strRtn.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='CFAx'  ></object>");
            strRtn.AppendLine("<object classid='clsid:101718EA-1CBC-41F4-9198-3E365FF77EA8' width='0' height='0' id='KG_HADR_FACE'></object>");
            return strRtn;
        }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder strRtn = new StringBuilder();
            // An ApplicationPath of "/" trims to "", giving a root-relative script path. Both
            // "/app/" and "/app" give "/app/".
            string strUrl = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
            strRtn.AppendLine("<script type=\"text/javascript\" src=\"" + strUrl + "JavaScript/CWCAPlugin.js\"></script>");
            return strRtn;
        }

        public override System.String EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// 返回CA锁的物理介质号
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            try
            {
                string devNum = "";
                // The local certId hides the field, but GetCertID also updates the field. For
                // "user/DEV01", IndexOf is 4, the substring starts at 5 with length 10 - 4 - 1 =
                // 5, and the result is "DEV01". Without a '/' the result is "".
                string certId = GetCertID();
                if (certId.Contains("/"))
                {
                    devNum = certId.Substring(certId.IndexOf("/") + 1, certId.Length - certId.IndexOf("/") - 1);
                }
                return devNum;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SYVALIX驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "SYVALIX错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 校验口令，不已返回值确认，弹窗方式颁布的框架
        /// </summary>
        /// <param name="strPwd">口令明文</param>
        /// <returns>返回1密码验证成功，0验证失败，2验证异常</returns>
        public override int CheckUserPin(string strPwd)
        {
            try
            {
                // Refreshes certId, then sends the password through HttpPost2. Only a Success of
                // "1" gives 1, and null from a failed request gives 0. The password is not stored
                // in pin and isCheckpin is not set, so this check does not stand in for YWZ_login.
                GetCertID();
                string parameter = "{\"function\":\"SOF_Login\", \"CertOptID\":" + JsonString(certId) + ", \"PassWd\":" + JsonString(strPwd) + "}";
                string signature = HttpPost2(url, parameter);
                if (signature == "1")
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SYVALIX驱动密码校验失败：" + ex.Message + Environment.NewLine + "SYVALIX错误堆栈为：" + ex.StackTrace);
                return 2;
            }
        }


        /// <summary>
        /// 密码输入
        /// </summary>
        /// <returns></returns>
        public bool YWZ_login()
        {
            // The dialog opens only when no PIN is kept; a kept PIN is sent again without asking.
            if (pin == "")
            {
                frmPassWord wpwd = new frmPassWord();
                wpwd.ShowDialog();
                pin = wpwd.passText;
            }
            // certId is refreshed from the device before every login attempt.
            GetCertID();
            {

                string parameter = "{\"function\":\"SOF_Login\", \"CertOptID\":" + JsonString(certId) + ", \"PassWd\":" + JsonString(pin) + "}";
                string signature = HttpPost2(url, parameter);
                // Any reply other than "1", including null, shows an error box and clears pin, so
                // the next call opens the dialog again.
                if (signature != "1")
                {
                    MessageBox.Show("密码输入错误！");
                    pin = "";
                    return false;
                }
                // Setting the flag keeps DataVerify and GetDecryptSK from logging in again for the
                // rest of this instance's life.
                isCheckpin = "1";
                return true;
            }
        }

        public override bool NeedRootCheck()
        {
            return false;
        }

        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// 验证证书是否正确
        /// </summary>
        /// <returns></returns>
        public override string CheckCert()
        {
            try
            {
                // Reports "1" without contacting the device.
                return "1";
            }
            catch (Exception ex)
            {
                return "0";
            }
        }

        /// <summary>
        /// 印章对象赋值
        /// </summary>
        /// <returns>数据原文/数据公钥/数据签名值</returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Each call returns a new dictionary filled with constant values for the original
            // data, a base64 certificate and a signature value. None of them is read from the
            // device.
            Dictionary<string, string> dSign = new Dictionary<string, string>();
            dSign.Add("数据原文", "MQ==");
            string sn = @"MIID3zCCA4SgAwIBAgIUTB2wCPiVCKggmZLGb0WoH93wZu8wDAYIKoEcz1UBg3UFADCBgzELMAkGA1UEBhMCQ04xQDA+BgNVBAoMN1NpY2h1YW4gRGlnaXRhbCBDZXJ0aWZpY2F0ZSBBdXRob3JpdHkgTWFuYWdlbWVudCBDZW50ZXIxHzAdBgNVBAsMFlNNMiBDZXJ0aWZpY2F0ZSBTeXN0ZW0xETAPBgNVBAMMCFNDRUdCIENBMB4XDTE4MDQxMDA5MzcyMFoXDTE5MDQxMDA5MzcyMFowggEFMQswCQYDVQQGEwJDTjFAMD4GA1UECgw3U2ljaHVhbiBEaWdpdGFsIENlcnRpZmljYXRlIEF1dGhvcml0eSBNYW5hZ2VtZW50IENlbnRlcjEVMBMGA1UECwwMU0NFR0IgQ0EgU00yMRAwDgYDVQQLDAdQTjpTQ0NBMRswGQYDVQQLDBJJRDM6T3JnYW5pemF0aW9uYWwxDzANBgNVBAsMBk5PLjM6MTEgMB4GA1UECwwXTk8uMTozMTUxMDQwMTIzNDU2NzA5NlExGzAZBgNVBAQMEjMxNTEwNDAxMjM0NTY3MDk2UTEeMBwGA1UEAwwV5LyB5LiaMDk25rWL6K+V6K+B5LmmMFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEjH/8YpCE5Ml5WS1qDphmKLRDY8lD94oejNeSDVs4olVOywrNoQRLWNH0WBU/Q3cPzS0n2XWLWbmeX2VNiphsnaOCAU0wggFJMAkGA1UdEwQCMAAwCwYDVR0PBAQDAgbAMEkGCCsGAQUFBwEBBD0wOzA5BggrBgEFBQcwAoYtaHR0cDovL3RvcGNhLnNjY2EuY29tLmNuL2NhY2VydC9zY2VnYl9zbTIuY3J0MGUGA1UdHwReMFwwWqBYoFaGVGh0dHA6Ly90b3BjYS5zY2NhLmNvbS5jbi9wdWJsaWMvaXRydXNjcmw/Q0E9NzRFRDk0M0Y1QjY4QTlFNEREQUFFQzQ0RTI3MEFDN0MyNzYwNTZGQzAfBgNVHSMEGDAWgBRjCRy3YI0WOn3f5PrAVYjMI9x9uzAdBgNVHQ4EFgQUW63faSiDFLklci9MJaiFrzpsuW0wPQYDVR0gBDYwNDAyBgYqgRyG8AYwKDAmBggrBgEFBQcCARYaaHR0cDovL3d3dy5zY2NhLmNvbS5jbi9jcHMwDAYIKoEcz1UBg3UFAANHADBEAiBte+BkXDxFo2mM2YdD3MeLYMnID5tUm/Mmd5V1vkwtOAIgVIT03kfWYIgoIkA5+J9Q5XHQZGn5aC4x0pX1NzjwNDI=";
            dSign.Add("数据公钥", sn);

            string dsign = @"AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAADROjDwC2hRa9s6GpeUkx2sR5pEwlUhCsPk1wCsvWZo1gAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAPJ+dOBb4Hjo3+mxVDPa0VEmVnRxRaF0lmnP/LQf5K8U=";
            dSign.Add("数据签名值", dsign);
            return dSign;
        }
    }
}
