using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;

namespace CaProvider2
{
    class CertificateProvider13 : NorvoBex.CommonCA
    {
        /// <summary>
        /// Returned by reference from GetProgID, so a caller that changes an element changes it for
        /// this instance.
        /// </summary>
        private string[] progIds;
        /// <summary>
        /// Set to true on the splash thread by ShowSplash and cleared by CloseSplash.
        /// LoadCertificate waits on it so that it does not open a second splash while one is
        /// showing.
        /// </summary>
        private bool splashShown;
        private object caObject;
        private string certContent;
        private string certEncrypt;
        private string certSn;
        private string messageTime;
        private string qrImage;
        private string serviceUrl;
        /// <summary>
        /// Static, so one value serves every instance. RequestQrCode clears it, SetPendingSignToken
        /// sets it, and WaitForSignedInfo polls with it instead of its argument whenever it is not
        /// empty.
        /// </summary>
        private static string pendingSignToken;
        private string signAlg;
        private string notBefore;
        private string notAfter;
        private string subject;
        private string certType;
        private string provinceCode;
        private X509Certificate2 certificate;
        private Thread splashThread;
        /// <summary>
        /// Loop condition for both polling loops. It is set to true before a splash starts and
        /// cleared when the splash dialog returns Cancel, which ends polling at the next check.
        /// </summary>
        private bool waiting;
        private ImageSplash.SplashForm splashForm;

        /// <summary>
        /// Starts every string field as empty so that the IsNullOrEmpty and == "" checks below work
        /// before any request. caObject and certificate stay null.
        /// </summary>
        public CertificateProvider13()
        {
            progIds = new string[] { "CertificateProvider13" };
            certContent = "";
            certEncrypt = "";
            certSn = "";
            messageTime = "";
            qrImage = "";
            serviceUrl = "";
            signAlg = "";
            notBefore = "";
            notAfter = "";
            subject = "";
            certType = "";
            provinceCode = "";
        }

        public override int CAType()
        {
            return 234;
        }

        public override int CheckPinLevel()
        {
            return 1;
        }

        public override string[] GetProgID()
        {
            return progIds;
        }

        /// <summary>
        /// Clears the cached certificate fields so the next getter runs the QR sequence again.
        /// serviceUrl, provinceCode and certificate keep their values, and d is not read.
        /// </summary>
        public override int CAInit(int d)
        {
            try
            {
                certContent = "";
                certEncrypt = "";
                certSn = "";
                messageTime = "";
                qrImage = "";
                signAlg = "";
                notBefore = "";
                notAfter = "";
                subject = "";
                certType = "";
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("错误信息:" + ex.Message + Environment.NewLine + "位置:" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Leaves the cached certificate fields in place, so getters called afterwards return the
        /// cached values without a new QR round trip.
        /// </summary>
        public override void CAClose()
        {
            caObject = null;
        }

        public override string GetDeviceNum()
        {
            return "";
        }

        /// <summary>
        /// Returns 0 when the QR request fails. When certType is "ca" and subject contains neither
        /// "legaluser" nor "CN=XX" it returns 2, and otherwise 1. For example, certType "ca" with
        /// subject "CN=abc" gives 2. None of the parameters is read.
        /// </summary>
        public override int CertInit(int number, string password, string containerName)
        {
            try
            {
                if (RequestQrCode())
                {
                    LoadCertificate();
                }
                else
                {
                    return 0;
                }
                if (certType == "ca")
                {
                    if (!subject.Contains("legaluser"))
                    {
                        if (!subject.Contains("CN=XX"))
                        {
                            return 2;
                        }
                    }
                }
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("错误信息:" + ex.Message + Environment.NewLine + "位置:" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Sends a message type 102 request and succeeds only when the reply is non-empty, its
        /// message_content.qrcode is non-empty and the image file exists afterwards. Any exception
        /// from GetJsonField, such as a reply that is not JSON, propagates to the caller.
        /// </summary>
        private bool RequestQrCode()
        {
            pendingSignToken = "";
            // Uses the local culture's date format. Later requests in PollCertificate, SignData
            // and DataVerify reuse this same string.
            messageTime = DateTime.Now.ToString();
            string requestXml = "<data><message_type>102</message_type><message_content></message_content><message_time>" + messageTime + "</message_time></data>";
            string response = PostXml("http://127.0.0.1:22546/api", requestXml);
            if (!string.IsNullOrEmpty(response))
            {
                qrImage = GetJsonField(response, "qrcode");
                if (!string.IsNullOrEmpty(qrImage))
                {
                    SaveQrImage(qrImage);
                    // Success is judged by the file being present, because SaveQrImage swallows
                    // its own errors.
                    if (File.Exists(Application.StartupPath + "\\39858139300.bmp"))
                    {
                        serviceUrl = "";
                        serviceUrl = GetJsonField(response, "service_url");
                        return true;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Reposts a message type 202 request every two seconds until the reply contains
        /// "cert_content" or waiting is cleared. If PostXml returns null, response.Contains throws,
        /// and the catch turns that into false. The finally block aborts the splash thread on every
        /// path.
        /// </summary>
        private bool PollCertificate()
        {
            try
            {
                string response = "";
                do
                {
                    Thread.Sleep(2000);
                    string requestXml = "<data><message_type>202</message_type><service_url>" + SecurityElement.Escape(serviceUrl) + "</service_url><message_content></message_content><message_time>" + SecurityElement.Escape(messageTime) + "</message_time></data>";
                    response = PostXml("http://127.0.0.1:22546/api", requestXml);
                }
                while (waiting && !response.Contains("cert_content"));
                Thread.Sleep(2000);
                CloseSplash();
                certSn = GetJsonField(response, "cert_sn");
                // The service may answer the serial under "sn" instead of "cert_sn", so an empty
                // value, or the literal text "cert_sn", makes it fall back to the "sn" field.
                if (certSn == "cert_sn" || certSn == "")
                {
                    certSn = GetJsonField(response, "sn");
                }
                if (response.Contains("provinceCode"))
                {
                    provinceCode = GetJsonField(response, "provinceCode");
                }
                certContent = GetJsonField(response, "cert_content");
                signAlg = GetJsonField(response, "cert_sign_alg");
                notBefore = GetJsonField(response, "cert_date_notbefore");
                notAfter = GetJsonField(response, "cert_date_notafter");
                // Builds the certificate from the UTF-8 bytes of certSn. If those bytes do not
                // parse as certificate data, the constructor throws and the method returns false.
                certificate = new X509Certificate2(Encoding.UTF8.GetBytes(certSn));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                splashThread.Abort();
            }
        }

        /// <summary>
        /// Polls the service's GetMessage every second, and pendingSignToken replaces the timestamp
        /// argument on each pass while it is non-empty. A token that arrives through
        /// OnCertDataReceived in the middle of a wait therefore redirects every later poll. Fields
        /// are read from the signed_info object. On failure it returns "", and the callers' later
        /// GetJsonField calls on "" then throw into their own catch blocks.
        /// </summary>
        private string WaitForSignedInfo(string timestamp)
        {
            try
            {
                NorvoBex.SZDZYYZZService.DianZiYYZZ service = new NorvoBex.SZDZYYZZService.DianZiYYZZ();
                string message = "";
                do
                {
                    if (pendingSignToken != "")
                    {
                        timestamp = pendingSignToken;
                    }
                    // The sleep comes before each request, so even an immediate answer takes at
                    // least one second.
                    Thread.Sleep(1000);
                    message = service.GetMessage(timestamp);
                }
                while (waiting && !message.Contains("signed_info"));
                CloseSplash();
                signAlg = GetJsonField(message, "cert_sign_alg", "signed_info");
                notBefore = GetJsonField(message, "cert_date_notbefore", "signed_info");
                notAfter = GetJsonField(message, "cert_date_notafter", "signed_info");
                subject = GetJsonField(message, "subject", "signed_info");
                certType = GetJsonField(message, "certtype", "signed_info");
                // certSn may still be empty on the first pass through LoadCertificate. In that
                // case the certificate is built there instead, after the caller has read the
                // serial.
                if (!string.IsNullOrEmpty(certSn))
                {
                    certificate = new X509Certificate2(Encoding.UTF8.GetBytes(certSn));
                }
                return message;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "错误信息:" + ex.Message + Environment.NewLine + "位置:" + ex.StackTrace);
                CloseSplash();
                return "";
            }
            finally
            {
                splashThread.Abort();
            }
        }

        private void StartCertificatePolling()
        {
            waiting = true;
            splashThread = new Thread(ShowSplash);
            splashThread.Start();
            PollCertificate();
        }

        /// <summary>
        /// The do/while always sleeps at least once, 500 ms, and then keeps waiting while another
        /// splash is still showing. Only after that does it open the new splash and start polling,
        /// with serviceUrl from RequestQrCode as the first key.
        /// </summary>
        private void LoadCertificate()
        {
            waiting = true;
            do
            {
                Thread.Sleep(500);
            }
            while (splashShown);
            splashThread = new Thread(ShowSplash);
            splashThread.Start();
            string signedInfo = WaitForSignedInfo(serviceUrl);
            certSn = GetJsonField(signedInfo, "cert_sn", "signed_info");
            if (signedInfo.Contains("provinceCode"))
            {
                provinceCode = GetJsonField(signedInfo, "provinceCode", "signed_info");
            }
            // Same fallback as in PollCertificate: an empty "cert_sn", or one equal to its own
            // name, is replaced by the "sn" field.
            if (certSn == "cert_sn" || certSn == "")
            {
                certSn = GetJsonField(signedInfo, "sn", "signed_info");
            }
            certContent = GetJsonField(signedInfo, "cert_content", "signed_info");
            signAlg = GetJsonField(signedInfo, "cert_sign_alg", "signed_info");
            certificate = new X509Certificate2(Encoding.UTF8.GetBytes(certSn));
        }

        /// <summary>
        /// Setting DialogResult to Cancel ends the modal dialog, so ShowDialog returns Cancel and
        /// ShowSplash clears waiting. Exceptions are swallowed, for instance when splashForm has
        /// not been created yet because the splash thread has not run.
        /// </summary>
        private void CloseSplash()
        {
            try
            {
                splashShown = false;
                splashForm.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                splashThread.Abort();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs on splashThread, where ShowDialog blocks that thread in its own message loop. A
        /// Cancel result, whether the user closed the form or CloseSplash set it, clears waiting.
        /// </summary>
        private void ShowSplash()
        {
            splashForm = new ImageSplash.SplashForm(qrImage);
            splashShown = true;
            if (splashForm.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            {
                waiting = false;
            }
        }

        private void OnSplashClosed(object d, FormClosedEventArgs e)
        {
            waiting = false;
        }

        /// <summary>
        /// Writes the body as UTF-8 without a byte order mark. That keeps the bytes sent equal to
        /// the ContentLength computed from GetByteCount, which a three-byte preamble would exceed.
        /// The reply is decoded with the name from the response's ContentEncoding, or UTF-8 when
        /// that is empty. Any exception, including an unknown encoding name, returns null, so
        /// callers must handle null.
        /// </summary>
        private static string PostXml(string newurl, string param)
        {
            try
            {
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(newurl);
                webRequest.Method = "POST";
                webRequest.ContentType = "text/xml";
                webRequest.ContentLength = Encoding.UTF8.GetByteCount(param);
                StreamWriter requestWriter = new StreamWriter(webRequest.GetRequestStream(), new UTF8Encoding(false));
                requestWriter.Write(param);
                requestWriter.Flush();
                HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse();
                string charset = webResponse.ContentEncoding;
                if (charset == null || charset.Length < 1)
                {
                    charset = "UTF-8";
                }
                return new StreamReader(webResponse.GetResponseStream(), Encoding.GetEncoding(charset)).ReadToEnd();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Parses data on every call and returns data[type_content][field] as text. For example,
        /// (r, "sn", "signed_info") reads r["signed_info"]["sn"]. The field "signed_data" is always
        /// read from message_content, whatever type_content is. A missing key makes the indexer
        /// return null, and ToString then throws NullReferenceException.
        /// </summary>
        private string GetJsonField(string data, string field, string type_content = "message_content")
        {
            JObject jsonObject = JObject.Parse(data);
            if (field == "signed_data")
            {
                return jsonObject["message_content"]["signed_data"].ToString();
            }
            return jsonObject[type_content][field].ToString();
        }

        /// <summary>
        /// Decodes the base64 into a Bitmap and writes it in JPEG format to the fixed path that
        /// RequestQrCode and SignData check with File.Exists. Any decoding or save error is
        /// swallowed.
        /// </summary>
        private void SaveQrImage(string bmpBase64)
        {
            MemoryStream imageStream = null;
            Bitmap bitmap = null;
            try
            {
                string filename = Application.StartupPath + "\\39858139300.bmp";
                imageStream = new MemoryStream(Convert.FromBase64String(bmpBase64));
                bitmap = new Bitmap(imageStream);
                bitmap.Save(filename, ImageFormat.Jpeg);
            }
            catch (Exception)
            {
            }
            finally
            {
                imageStream?.Dispose();
                imageStream?.Close();
                bitmap?.Dispose();
            }
        }

        /// <summary>
        /// Returns provinceCode, which is set only when a reply contained "provinceCode". Otherwise
        /// it stays empty, or keeps an earlier value, since CAInit does not reset it.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                if (string.IsNullOrEmpty(certSn))
                {
                    if (!RequestQrCode())
                    {
                        return "";
                    }
                    LoadCertificate();
                }
                string regionCode = provinceCode;
                ShowLog("省市代码: " + regionCode);
                return regionCode;
            }
            catch (Exception ex)
            {
                ShowLog("错误信息:" + ex.Message + Environment.NewLine + "位置:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Passes the serial and X509Struct.SUBJECT to the base GetCertContent and stores the
        /// result in signAlg. It then returns the text after the first "O=" up to the next comma.
        /// For "CN=Foo, O=Bar Ltd, C=CN", the substring after "O=" is "Bar Ltd, C=CN", which is cut
        /// at the comma to give "Bar Ltd".
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                if (string.IsNullOrEmpty(certSn))
                {
                    if (!RequestQrCode())
                    {
                        return "";
                    }
                    LoadCertificate();
                }
                signAlg = GetCertContent(certSn, NorvoBex.AlvorioCAType.X509Struct.SUBJECT);
                int orgIndex = signAlg.IndexOf("O=");
                if (orgIndex == -1)
                {
                    return "";
                }
                string unitName = signAlg.Substring(orgIndex + 2);
                int commaIndex = unitName.IndexOf(",");
                if (commaIndex != -1)
                {
                    unitName = unitName.Substring(0, commaIndex);
                }
                return unitName;
            }
            catch (Exception ex)
            {
                ShowLog("错误信息:" + ex.Message + Environment.NewLine + "位置:" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                if (string.IsNullOrEmpty(certSn))
                {
                    if (!RequestQrCode())
                    {
                        return "";
                    }
                    LoadCertificate();
                }
                return GetCertContent(certSn, NorvoBex.AlvorioCAType.X509Struct.NOTAFTER);
            }
            catch (Exception ex)
            {
                ShowLog("错误信息:" + ex.Message + Environment.NewLine + "位置:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// VenderCode is not read. The literal "issuer :" text is removed from whatever
        /// GetCertContent returns for ISSUER.
        /// </summary>
        public override string GetCertDN(string VenderCode)
        {
            try
            {
                if (string.IsNullOrEmpty(certSn))
                {
                    if (!RequestQrCode())
                    {
                        return "";
                    }
                    LoadCertificate();
                }
                return GetCertContent(certSn, NorvoBex.AlvorioCAType.X509Struct.ISSUER).Replace("issuer :", "");
            }
            catch (Exception ex)
            {
                ShowLog("错误信息:" + ex.Message + Environment.NewLine + "位置:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Unlike the other getters, it checks certContent rather than certSn and has no try/catch,
        /// so exceptions from RequestQrCode or LoadCertificate reach the caller.
        /// </summary>
        public override string GetCertSubject()
        {
            ShowLog("GetCertSubject");
            if (string.IsNullOrEmpty(certContent))
            {
                if (!RequestQrCode())
                {
                    return "";
                }
                LoadCertificate();
            }
            ShowLog("GetCertSubject: " + certContent);
            return certContent;
        }

        /// <summary>
        /// Returns the cached serial string, the same value GetCertEncrypt returns.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                if (string.IsNullOrEmpty(certSn))
                {
                    if (!RequestQrCode())
                    {
                        return "";
                    }
                    LoadCertificate();
                }
                return certSn;
            }
            catch (Exception ex)
            {
                ShowLog("错误信息:" + ex.Message + Environment.NewLine + "位置:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Sends a message type 302 request carrying the escaped plain text, with certContent in
        /// the cert_sn attribute. If the reply holds a QR image, the first URL found in the raw
        /// reply goes into serviceUrl. Polling itself starts from the reply's
        /// message_content.service_url. The result is "sn|signature" read from signed_info, for
        /// example "123|abc", and is returned only when message_content.signed_data equals "F".
        /// Otherwise the splash thread is aborted and "" is returned. The type parameter is not
        /// read.
        /// </summary>
        public override string SignData(string plainText, short type)
        {
            try
            {
                string requestXml = "<data><message_type>302</message_type><message_time>" + SecurityElement.Escape(messageTime) + "</message_time><signed_data plain_text=\"" + SecurityElement.Escape(plainText) + "\" cert_sn=\"" + SecurityElement.Escape(certContent) + "\" /></data>";
                string response = PostXml("http://127.0.0.1:22546/api", requestXml);
                if (!string.IsNullOrEmpty(response))
                {
                    qrImage = GetJsonField(response, "qrcode");
                    if (!string.IsNullOrEmpty(qrImage))
                    {
                        SaveQrImage(qrImage);
                        if (File.Exists(Application.StartupPath + "\\39858139300.bmp"))
                        {
                            serviceUrl = "";
                            Regex urlPattern = new Regex("(http|ftp|https):\\/\\/[\\w\\-_]+(\\.[\\w\\-_]+)+([\\w\\-\\.,@?^=%&:/~\\+#]*[\\w\\-\\@?^=%&/~\\+#])?", RegexOptions.Compiled | RegexOptions.IgnoreCase);
                            MatchCollection urlMatches = urlPattern.Matches(response);
                            if (urlMatches.Count > 0)
                            {
                                serviceUrl = urlMatches[0].Value;
                            }
                        }
                    }
                }
                if (string.IsNullOrEmpty(response))
                {
                    return "";
                }
                // The splash starts even when the reply carried no qrcode, in which case it shows
                // the qrImage value now in the field.
                waiting = true;
                splashThread = new Thread(ShowSplash);
                splashThread.Start();
                string signedInfo = WaitForSignedInfo(GetJsonField(response, "service_url"));
                string snAndSignature = GetJsonField(signedInfo, "sn", "signed_info") + "|" + GetJsonField(signedInfo, "signed_info", "signed_info");
                if (GetJsonField(response, "signed_data") == "F")
                {
                    return snAndSignature;
                }
                splashThread.Abort();
                return "";
            }
            catch (Exception ex)
            {
                ShowLog("错误信息:" + ex.Message + Environment.NewLine + "位置:" + ex.StackTrace + "原文:" + plainText);
                return "";
            }
        }

        /// <summary>
        /// Expects signeddata as "cert_signature", splits it on underscores and overwrites the cert
        /// argument with the first part. For example, "AAA_BBB" gives cert "AAA" and signature
        /// "BBB", and any parts after a second underscore are dropped. With no underscore, index 1
        /// throws and the catch returns "F". A null reply from PostXml makes JObject.Parse throw,
        /// which also gives "F". A verifycode of "F" maps to "T", and every other value maps to
        /// "F".
        /// </summary>
        public override string DataVerify(string plainText, string cert, string signeddata, short hashAlgType, string param, short dataType, short signType)
        {
            try
            {
                cert = signeddata.Split('_')[0];
                signeddata = signeddata.Split('_')[1];
                if (messageTime == "")
                {
                    messageTime = DateTime.Now.ToString();
                }
                string requestXml = "<data><message_type>303</message_type><cert_content>" + SecurityElement.Escape(cert) + "</cert_content><signed_data>" + SecurityElement.Escape(plainText) + "</signed_data><signed_value>" + SecurityElement.Escape(signeddata) + "</signed_value><message_time>" + SecurityElement.Escape(messageTime) + "</message_time></data>";
                string response = PostXml("http://127.0.0.1:22546/api", requestXml);
                response = GetJsonField(response, "verifycode");
                if (response == "F")
                {
                    return "T";
                }
                return "F";
            }
            catch (Exception ex)
            {
                ShowLog("错误信息:" + ex.Message + Environment.NewLine + "位置:" + ex.StackTrace + "原文:" + plainText + "cert:" + cert + "signeddata:" + signeddata);
                return "F";
            }
        }

        /// <summary>
        /// Always answers "F" without contacting any service.
        /// </summary>
        public override string DataVerifyOnServer(string plainText, string cert, string signeddata)
        {
            try
            {
                return "F";
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "错误信息:" + ex.Message + Environment.NewLine + "位置:" + ex.StackTrace);
                return "F";
            }
        }

        public override string GetCertEncrypt()
        {
            try
            {
                if (string.IsNullOrEmpty(certSn))
                {
                    if (!RequestQrCode())
                    {
                        return "";
                    }
                    LoadCertificate();
                }
                return certSn;
            }
            catch (Exception ex)
            {
                ShowLog("错误信息:" + ex.Message + Environment.NewLine + "位置:" + ex.StackTrace);
                return "";
            }
        }

        public override string GetEncryptSK(string plainText, string certcontext)
        {
            return "";
        }

        public override string GetDecryptSK(string encryptText)
        {
            try
            {
                return "";
            }
            catch (Exception ex)
            {
                ShowLog("错误信息:" + ex.Message + Environment.NewLine + "位置:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds JavaScript text that posts a message type 100 request to the same local endpoint
        /// and stores the reply's service_url in the HebcaCertVercod element. The script calls
        /// HttpGetRequest and whenfinish and uses kb_document and method_result without defining
        /// them, so the page that runs it must provide them. The callback reads service_url from
        /// message_content when that is an object, and otherwise from the top level.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder script = new StringBuilder();
            script.AppendLine("function hebcaGetVersion() {");
            script.AppendLine("var result='';");
            script.AppendLine("var HebcaCertVercod=document.getElementById('HebcaCertVercod').value;");
            script.AppendLine("//取字符串要调的函数");
            script.AppendLine("jsonArray = '<data><message_type>100</message_type><message_content></message_content><message_time></message_time></data>';");
            script.AppendLine("jsonString = jsonArray;");
            script.AppendLine("HttpGetRequest(\"http://127.0.0.1:22546/api\", jsonString, hebcaGetVersion_CallBack);");
            script.AppendLine("whenfinish(\"getVersion\");");
            script.AppendLine("kb_document.getElementById(\"HebcaCertVercod\").value=method_result;");
            script.AppendLine("return method_result;");
            script.AppendLine("}");
            script.AppendLine("");
            script.AppendLine("//接口回调");
            script.AppendLine("function hebcaGetVersion_CallBack(text) {");
            script.AppendLine("method_result=(typeof text.message_content!=\"object\")?text.service_url:text.message_content.service_url;");
            script.AppendLine("}");
            return script;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder script = new StringBuilder();
            script.AppendLine("//缺少js实现");
            return script;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return "ca";
        }

        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        public override int CheckUserPin(string value)
        {
            return 1;
        }

        public override int GetCerType()
        {
            return 1;
        }

        public override bool NeedRootCheck()
        {
            return false;
        }

        /// <summary>
        /// Builds a new dictionary on each call. Only "sign_value" maps to a different name,
        /// "signed_value", and the other two keys map to themselves.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>
            {
                {
                    "cert_sn",
                    "cert_sn"
                },
                {
                    "sign_value",
                    "signed_value"
                },
                {
                    "timestamp",
                    "timestamp"
                }
            };
        }

        /// <summary>
        /// Returns notBefore as last set by WaitForSignedInfo or PollCertificate.
        /// </summary>
        public string GetCertOwner()
        {
            return notBefore;
        }

        public override string GetCertSKID()
        {
            string skidField = string.Empty;
            switch (certType)
            {
                case "F":
                    skidField = "OID.2.5.29.35";
                    break;
                case "T":
                    skidField = "dCertMasterCertID";
                    break;
                default:
                    skidField = "OID.2.5.29.14";
                    break;
            }
            return notBefore + "|" + notAfter + "|" + skidField;
        }

        public override bool IsNeedCheckCertEncrypt()
        {
            return false;
        }

        /// <summary>
        /// Writes the static field, so the token redirects WaitForSignedInfo polling in every
        /// instance.
        /// </summary>
        public void SetPendingSignToken(string token)
        {
            pendingSignToken = token;
        }

        /// <summary>
        /// Uses an as-cast, so event arguments of any other type make args null and the GetContent
        /// call throws.
        /// </summary>
        internal void OnCertDataReceived(object sender, EventArgs e)
        {
            ContentEvents3.ContentEventArgs args = e as ContentEvents3.ContentEventArgs;
            SetPendingSignToken(args.GetContent());
        }

        public override bool IsNeedCheckGetCertSN()
        {
            return false;
        }

        /// <summary>
        /// Without this, the field would start as null, null != "" would be true, and
        /// WaitForSignedInfo would replace its timestamp with null before any RequestQrCode ran.
        /// </summary>
        static CertificateProvider13()
        {
            pendingSignToken = "";
        }
    }
}
