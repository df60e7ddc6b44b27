/*
 * Connects a certificate-authority interface to a remote signing site over HTTP POST, with each
 * sensitive step confirmed by the user through a QR-code dialog. A typical operation looks up a
 * certificate serial by DN, shows the dialog on its own thread, and polls the request endpoint
 * until the server reports a result. It then keeps the returned session cookie for later posts.
 * CertInit loads the signing and encryption certificates this way; signing, key encryption and key
 * decryption post JSON bodies and poll for results, handing local key work to a reflectively
 * loaded assembly. Endpoint URLs are built once from app settings, and the shared `waiting` and
 * `dialogShown` flags coordinate the polling loops with the dialog thread.
 */
namespace SignatureClient {
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.IO;
    using System.Net;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using System.Threading;
    using System.Web.Security;
    using System.Windows.Forms;
    using Newtonsoft.Json.Linq;

    internal class CaCertificateProvider3 : NorvoBex.CommonCA {
        /// <summary>
        /// Set by the constructor to a single-entry array and returned as-is by GetProgID.
        /// </summary>
        private string[] progIds;
        /// <summary>
        /// The static URL and security fields are shared by every instance and filled once by the
        /// static constructor.
        /// </summary>
        static string urlFormat;
        static string siteAddress;
        static string listCertUrl;
        static string requestUrl;
        static string certInfoUrl;
        static string encryptUrl;
        static string signKeyUrl;
        static string signUrl;
        static string decryptUrl;
        static string resultUrl;
        static string actionUrl;
        static string securityType;
        static string securityKey;
        /// <summary>
        /// Serial returned by listCert; it goes into the request poll and sign-key bodies and is
        /// passed to the QR form.
        /// </summary>
        private string certSn;
        private string requestId;
        /// <summary>
        /// Taken from the "subject" field of a confirmed request reply and sent as the Cookie
        /// header on every later post of the same operation.
        /// </summary>
        private string sessionCookie;
        /// <summary>
        /// Base64 certificate texts from the certificate-info reply; for each, only the first
        /// matching entry is kept.
        /// </summary>
        private string signCert;
        private string encryptCert;
        /// <summary>
        /// Set only by GetEncryptSK; while it is non-empty, SignData and GetDecryptSK reuse it and
        /// skip the QR confirmation. CAInit and CertInit clear it.
        /// </summary>
        private string cachedSignKey;
        /// <summary>
        /// Set by the dialog thread once its form exists and cleared on cancel or by CloseDialog;
        /// CertInit and SignData spin on it in 500 ms steps before opening another dialog.
        /// </summary>
        private bool dialogShown;
        private object device;
        /// <summary>
        /// Copied into the form's Tag when the dialog opens, so each operation sets it before
        /// starting the dialog thread.
        /// </summary>
        private string operationName;
        private string fileName;
        private string keyValue;
        private string encryptValue;
        static string lastResult;
        private string certInfo;
        private string signValue;
        private string resultValue;
        private string extraValue;
        private X509Certificate2 certificate;
        private Thread dialogThread;
        /// <summary>
        /// Keeps the confirmation poll running; cleared by a cancelled dialog or by CloseDialog.
        /// </summary>
        private bool waiting;
        private QrCodeViewer.QrCodeForm qrCodeForm;

        public override int CAType() {
            return 0x11a;
        }

        public override int CheckPinLevel() {
            return 1;
        }

        public override string[] GetProgID() {
            return this.progIds;
        }

        /// <summary>
        /// Resets the cached certificate and key strings and returns 1; mode is not read. Any
        /// exception is logged and gives 0.
        /// </summary>
        public override int CAInit(int mode) {
            try {
                this.signCert = "";
                this.encryptCert = "";
                this.certSn = "";
                this.fileName = "";
                this.keyValue = "";
                this.certInfo = "";
                this.signValue = "";
                this.cachedSignKey = "";
                return 1;
            } catch (Exception exception) {
                this.ShowLog("Init失败" + exception.Message + Environment.NewLine + "===>" + exception.StackTrace);
                return 0;
            }
        }

        public override void CAClose() {
            this.device = null;
        }

        public override string GetDeviceNum() {
            return "";
        }

        /// <summary>
        /// index, userPin and certId are not read. Returns 0 when no serial is found or when
        /// loading fails, after logging the generic error that LoadCertificates throws.
        /// </summary>
        public override int CertInit(int index, string userPin, string certId) {
            try {
                this.signCert = "";
                this.encryptCert = "";
                this.cachedSignKey = "";
                if (this.QueryCertSn(StringTable.StringTable.GetString2(11324))) {
                    this.LoadCertificates();
                }
                else {
                    return 0;
                }
                return 1;
            } catch (Exception exception) {
                this.ShowLog("获取证书信息失败" + exception.Message + Environment.NewLine + "===>" + exception.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// The query text is sent as the POST body rather than appended to the URL, so Post labels
        /// it as JSON. A failed post gives null and returns false. A reply without "result" throws
        /// to the caller. Returns true only for a non-empty serial, which is stored in certSn.
        /// </summary>
        private bool QueryCertSn(string certDn) {
            lastResult = "";
            string query = "?secruityType=" + securityType + "&secretKey=" + securityKey + "&certdn=" + certDn + "&responseType=12&rs=1.0";
            string resultStr = Post(listCertUrl, query, "");
            if (!string.IsNullOrEmpty(resultStr)) {
                this.certSn = JObject.Parse(resultStr)["result"].ToString();
                if (!string.IsNullOrEmpty(this.certSn)) {
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// The first post's reply is always replaced by at least one more poll. Polling continues
        /// every 200 ms while errortype is "0" or "4" and waiting stays true; any other code ends
        /// it. For example, replies 0, 4, 1 stop on the third poll with errortype "1", which yields
        /// the cookie. A null reply makes GetJsonValue throw to the caller.
        /// </summary>
        private string WaitForConfirmation() {
            string query = "?secruityType=" + securityType + "&secretKey=" + securityKey + "&certSn=" + this.certSn + "&responseType=13&rs=1.0";
            string urlResult = Post(requestUrl, query, "");
            string errorType = this.GetJsonValue(urlResult, "errortype");
            do {
                urlResult = Post(requestUrl, query, "");
                errorType = this.GetJsonValue(urlResult, "errortype");
                Thread.Sleep(200);
                if ((errorType != "0") && (errorType != "4")) {
                    break;
                }
            }
            while (this.waiting);
            // waiting is false here only when the dialog was cancelled. A stop on a non-0/4 code
            // leaves it true, so the reply is examined.
            if (!this.waiting) {
                return "";
            }
            // Stops the dialog thread before the result is used, whatever the error code was.
            this.CloseDialog();
            // Only code "1" counts as confirmed; any other terminal code returns "", which callers
            // treat as failure.
            if (errorType == "1") {
                this.requestId = this.GetJsonValue(urlResult, "requestid");
                this.sessionCookie = this.GetJsonValue(urlResult, "subject");
                return this.sessionCookie;
            }
            return "";
        }

        /// <summary>
        /// Waits for any earlier dialog to close, then confirms through the QR flow and posts to
        /// the certificate-info endpoint with the session cookie. From "casignCerts" entries with
        /// errorCode "0", it takes the first certType "1" as the signing certificate and the first
        /// certType "0" as the encryption certificate. Any failure surfaces as one generic
        /// exception.
        /// </summary>
        private void LoadCertificates() {
            try {
                this.waiting = true;
                do {
                    Thread.Sleep(500);
                }
                while (this.dialogShown);
                this.dialogThread = new Thread(new ThreadStart(this.ShowQrCode));
                this.dialogThread.Start();
                string confirmation = this.WaitForConfirmation();
                if (string.IsNullOrEmpty(confirmation)) {
                    throw new Exception("网络繁忙，请稍后再试");
                }
                // The empty body makes Post send form-urlencoded with length zero; the
                // confirmation value is the session cookie.
                string resultStr = Post(certInfoUrl, "", confirmation);
                this.ShowLog("debug 证书信息：" + resultStr);
                JObject certReply = JObject.Parse(resultStr);
                this.certInfo = certReply["params"]["certInfo"].ToString();
                foreach (JToken token in certReply["params"]["casignCerts"]) {
                    JObject certEntry = JObject.Parse(token.ToString());
                    if (certEntry["errorCode"].ToString() == "0") {
                        if (string.IsNullOrEmpty(this.signCert) && (certEntry["certType"].ToString() == "1")) {
                            this.signCert = certEntry["certBase64"].ToString();
                        }
                        if (string.IsNullOrEmpty(this.encryptCert) && (certEntry["certType"].ToString() == "0")) {
                            this.encryptCert = certEntry["certBase64"].ToString();
                        }
                    }
                }
                // The UTF-8 bytes of the base64 text are passed as the certificate data. If no
                // signing entry was found, signCert is empty, the constructor throws, and the
                // catch below reports the generic error.
                byte[] bytes = Encoding.UTF8.GetBytes(this.signCert);
                this.certificate = new X509Certificate2(bytes);
            } catch {
                // The original exception is discarded here, so CertInit logs only the generic
                // message.
                throw new Exception("网络繁忙，请稍后再试");
            }
        }

        /// <summary>
        /// Clears both flags and aborts the dialog thread; exceptions, such as a null thread, are
        /// swallowed so callers always continue.
        /// </summary>
        private void CloseDialog() {
            try {
                this.waiting = false;
                this.dialogShown = false;
                this.dialogThread.Abort();
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Runs on the dialog thread, and ShowDialog blocks that thread until the form closes. Only
        /// Cancel clears the flags, which makes WaitForConfirmation stop and return "".
        /// </summary>
        private void ShowQrCode() {
            this.qrCodeForm = new QrCodeViewer.QrCodeForm(this.certSn);
            this.qrCodeForm.Tag = this.operationName;
            this.dialogShown = true;
            if (this.qrCodeForm.ShowDialog() == DialogResult.Cancel) {
                this.waiting = false;
                this.dialogShown = false;
            }
        }

        private void OnQrCodeFormClosed(object sender, FormClosedEventArgs e) {
            this.waiting = false;
        }

        /// <summary>
        /// Uses JSON content type for a non-empty body and form-urlencoded for an empty one. It
        /// adds the cookie header only when given and decodes the reply with the response's content
        /// encoding, or UTF-8 when none is set. Any exception, including HTTP error statuses raised
        /// by GetResponse, returns null.
        /// </summary>
        private static string Post(string url, string body, string cookie = "") {
            try {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                if (string.IsNullOrEmpty(body)) {
                    request.ContentType = "application/x-www-form-urlencoded";
                }
                else {
                    request.ContentType = "application/json; charset=UTF-8";
                }
                // The length counts characters; it matches the bytes written because the ASCII
                // writer emits one byte per character.
                request.ContentLength = body.Length;
                if (!string.IsNullOrEmpty(cookie)) {
                    request.Headers.Add("Cookie", cookie);
                }
                StreamWriter writer = new StreamWriter(request.GetRequestStream(), Encoding.ASCII);
                writer.Write(body);
                writer.Flush();
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                string contentEncoding = response.ContentEncoding;
                if ((contentEncoding == null) || (contentEncoding.Length < 1)) {
                    contentEncoding = "UTF-8";
                }
                StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding(contentEncoding));
                return reader.ReadToEnd();
            } catch (Exception) {
                return null;
            }
        }

        /// <summary>
        /// Parses the whole text on each call. It throws on null or non-JSON text and on a missing
        /// key, because the indexer then returns null. String values come back without quotes and
        /// numbers as their text, so a numeric 0 compares equal to "0".
        /// </summary>
        private string GetJsonValue(string json, string key) {
            return JObject.Parse(json)[key].ToString();
        }

        /// <summary>
        /// Throws inside the try until CertInit has loaded a certificate; that case is logged and
        /// returns "".
        /// </summary>
        public override string GetCertSN() {
            try {
                return this.certificate.SerialNumber.ToLower();
            } catch (Exception exception) {
                this.ShowLog("获取证书链序列号失败" + exception.Message + Environment.NewLine + "===>" + exception.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName() {
            return this.certInfo;
        }

        /// <summary>
        /// Not guarded: it throws if no certificate is loaded.
        /// </summary>
        public override string GetCertValidDate() {
            return this.certificate.NotAfter.ToString("yyyy-MM-dd");
        }

        /// <summary>
        /// type is not read; the issuer name is returned for every request.
        /// </summary>
        public override string GetCertDN(string type) {
            return this.certificate.Issuer;
        }

        public override string GetCertConext() {
            return this.signCert;
        }

        /// <summary>
        /// Encodes the UTF-8 text as base64. Unless a key is cached, it confirms through the QR
        /// flow and fetches a key from "notsigneddata". It then polls the sign endpoint and, on
        /// success, posts to the action endpoint. flag is not read. Returns "signature_signeddata",
        /// or "" on any failure.
        /// </summary>
        public override string SignData(string data, short flag) {
            this.operationName = "签名";
            string actionBody = "";
            string resultStr = "";
            string signKey = "";
            try {
                data = EpSignature.epsignature.utils.Base64Util.encode(Encoding.UTF8.GetBytes(data));
                if (string.IsNullOrEmpty(this.cachedSignKey)) {
                    if (!this.QueryCertSn(StringTable.StringTable.GetString2(68712))) {
                        return "";
                    }
                    this.waiting = true;
                    do {
                        Thread.Sleep(500);
                    }
                    while (this.dialogShown);
                    this.dialogThread = new Thread(new ThreadStart(this.ShowQrCode));
                    this.dialogThread.Start();
                    if (string.IsNullOrEmpty(this.WaitForConfirmation())) {
                        return "";
                    }
                    // The serial is concatenated into the string-table prefix with no JSON
                    // escaping, and the closing quote and brace are added here.
                    string signKeyRequest = StringTable.StringTable.GetString2(3084748) + this.certSn + "\"}";
                    resultStr = Post(signKeyUrl, signKeyRequest, this.sessionCookie);
                    signKey = this.GetJsonValue(resultStr, "notsigneddata");
                }
                else {
                    signKey = this.cachedSignKey;
                }
                // Values are spliced in as raw text; the base64 data and certificate contain no
                // quotes, so the result stays valid JSON. The "signtype" field carries the signing
                // certificate.
                string signRequest = StringTable.StringTable.GetString2(3084814) + signKey + "\",\"alg\":\"RSA\",\"toSigndata\":\"" + data + "\",\"signtype\":\"" + this.signCert + "\",\"responseType\":\"16\",\"rs\":\"1.0\"}";
                resultStr = Post(signUrl, signRequest, this.sessionCookie);
                string errorType = this.GetJsonValue(resultStr, "errortype");
                string returnCode = this.GetJsonValue(resultStr, "code");
                // Polls every 200 ms while errortype is "0" and code is not "1". Example: (0,0)
                // keeps polling, (0,1) stops and returns "" below, and any non-zero errortype
                // stops and proceeds to read the signature.
                do {
                    resultStr = Post(signUrl, signRequest, this.sessionCookie);
                    errorType = this.GetJsonValue(resultStr, "errortype");
                    returnCode = this.GetJsonValue(resultStr, "code");
                    Thread.Sleep(200);
                }
                while ((errorType == "0") && (returnCode != "1"));
                if ((returnCode == "1") && (errorType == "0")) {
                    return "";
                }
                // The reply key is spelled "sigature" and must match the server's field name as
                // written.
                string signature = this.GetJsonValue(resultStr, "sigature");
                string signedData = this.GetJsonValue(resultStr, "signeddata");
                // The action post's reply is not inspected; the signature is returned regardless.
                actionBody = StringTable.StringTable.GetString2(3084814) + signKey + StringTable.StringTable.GetString2(3084950);
                Post(actionUrl, actionBody, this.sessionCookie);
                return signature + "_" + signedData;
            } catch (Exception exception) {
                // By this point data holds the base64 form, so the log records the encoded text.
                this.ShowLog("签名失败" + exception.Message + Environment.NewLine + "===>" + exception.StackTrace + "|原文" + data);
                return "";
            }
        }

        /// <summary>
        /// cert must be "certificate_id". Both splits run before the try, so a value without an
        /// underscore throws to the caller instead of returning "0". getSignCert fetches a
        /// certificate for the id, signatureAlg digests the encoded data, and verifySign decides.
        /// signature, certType, plain, secureMode and hashAlg are not read.
        /// </summary>
        public override string DataVerify(string signeddata, string signature, string cert, short certType, string plain, short secureMode, short hashAlg) {
            string str = "SIGNATURE_KEY_PLACEHOLDER";
            signeddata = EpSignature.epsignature.utils.Base64Util.encode(Encoding.UTF8.GetBytes(signeddata));
            string iD = cert.Split(new char[] { '_' })[1];
            cert = cert.Split(new char[] { '_' })[0];
            try {
                Type objType = Assembly.Load("EpSignature").GetType("EpSignature.epsignature.Application.CertApp");
                object certApp = Activator.CreateInstance(objType);
                MethodInfo method = objType.GetMethod("getSignCert");
                // Reflection Invoke writes by-reference outputs back into the argument array,
                // which is why index 1 is read after the call.
                object[] parameters = new object[] { iD, null, 0 };
                method.Invoke(certApp, parameters);
                string s = parameters[1].ToString();
                MethodInfo info2 = objType.GetMethod("signatureAlg");
                object[] algArgs = new object[] { signeddata, str, s, null, 0 };
                object algResult = info2.Invoke(certApp, algArgs);
                string data = "";
                // A non-"0" result leaves data empty, and verifySign still runs on the empty
                // value.
                if (algResult.ToString() == "0") {
                    data = algArgs[3].ToString();
                }
                // "0" from verifySign maps to "1", which means valid; every other outcome returns
                // "0".
                if (objType.GetMethod("verifySign").Invoke(certApp, new object[] { 0, data, cert, s, 0 }).ToString() == "0") {
                    return "1";
                }
                return "0";
            } catch (Exception exception) {
                this.ShowLog("防伪验签" + exception.Message + Environment.NewLine + "===>" + exception.StackTrace + "|signeddata==>" + signeddata + "\r\nchill==>" + iD + "\r\ncert==>" + cert);
                return "0";
            }
        }

        /// <summary>
        /// Returns "0" without contacting any server.
        /// </summary>
        public override string DataVerifyOnServer(string signeddata, string signature, string cert) {
            try {
                return "0";
            } catch (Exception exception) {
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, "防伪验签:" + exception.Message + Environment.NewLine + "===>" + exception.StackTrace);
                return "0";
            }
        }

        public override string GetCertEncrypt() {
            return this.encryptCert;
        }

        /// <summary>
        /// Unlike SignData, it always confirms through the QR flow and does not wait for an earlier
        /// dialog to close. It fetches a key, caches it, then polls the encrypt endpoint for
        /// "encrydata". That value goes to getEncodeCert, and the certificate it yields is used to
        /// SM2-encrypt the base64 data. pwd is not read. Encoding runs before the try, so a null
        /// data throws to the caller.
        /// </summary>
        public override string GetEncryptSK(string data, string pwd) {
            this.operationName = "加密";
            data = EpSignature.epsignature.utils.Base64Util.encode(Encoding.UTF8.GetBytes(data));
            this.ShowLog(StringTable.StringTable.GetString2(3085454));
            try {
                if (!this.QueryCertSn(StringTable.StringTable.GetString2(68712))) {
                    return "";
                }
                this.waiting = true;
                this.dialogThread = new Thread(new ThreadStart(this.ShowQrCode));
                this.dialogThread.Start();
                if (string.IsNullOrEmpty(this.WaitForConfirmation())) {
                    return "";
                }
                string signKeyRequest = StringTable.StringTable.GetString2(3084748) + this.certSn + "\"}";
                string resultStr = Post(signKeyUrl, signKeyRequest, this.sessionCookie);
                string signKey = this.GetJsonValue(resultStr, "notsigneddata");
                // Cached before encryption finishes, so the key stays reusable by SignData and
                // GetDecryptSK even if later steps fail, until CAInit or CertInit clears it.
                this.cachedSignKey = signKey;
                string encryptRequest = StringTable.StringTable.GetString2(3084814) + signKey + StringTable.StringTable.GetString2(1272004);
                string encryptReply = Post(encryptUrl, encryptRequest, this.sessionCookie);
                string errorType = this.GetJsonValue(encryptReply, "errortype");
                // The first reply is discarded; polling repeats every 200 ms until errortype is
                // anything other than "0".
                do {
                    encryptReply = Post(encryptUrl, encryptRequest, this.sessionCookie);
                    errorType = this.GetJsonValue(encryptReply, "errortype");
                    Thread.Sleep(200);
                }
                while (errorType == "0");
                string encryptedData = this.GetJsonValue(encryptReply, "encrydata");
                this.WriteLog(NorvoBex.CABase.LogLevel.Info, "密钥加密:encrySignedData加密后值==>" + encryptedData);
                Type type = Assembly.Load("EpSignature").GetType("EpSignature.epsignature.Application.CertApp");
                object certApp = Activator.CreateInstance(type);
                MethodInfo method = type.GetMethod("getEncodeCert");
                object[] parameters = new object[] { encryptedData, null, 0 };
                method.Invoke(certApp, parameters);
                string encodeCert = parameters[1].ToString();
                MethodInfo info2 = type.GetMethod("SM2Encrypt");
                object[] encryptArgs = new object[] { data, encodeCert, null, 0 };
                object encryptResult = info2.Invoke(certApp, encryptArgs);
                string pEncryptSK = "";
                // A non-"0" result leaves the first part empty, giving "_encrydata".
                if (encryptResult.ToString() == "0") {
                    pEncryptSK = encryptArgs[2].ToString();
                }
                // GetDecryptSK splits this same two-part form on the underscore.
                return pEncryptSK + "_" + encryptedData;
            } catch (Exception exception) {
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, "密钥加密失败，请检查网络" + exception.Message + Environment.NewLine + "===>" + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Takes the "A_B" value from GetEncryptSK and turns B into a certificate through
        /// getEncodeCert. It sends A with that certificate to the decrypt endpoint, then reads the
        /// result endpoint. The key comes from the cache or from a fresh QR confirmation using a
        /// different DN string. Any exception, including input without an underscore, is logged and
        /// returns "".
        /// </summary>
        public override string GetDecryptSK(string data) {
            this.operationName = "解密";
            string requestStr = "";
            string resultStr = "";
            string signKey = "";
            try {
                string encryptedData = data.Split(new char[] { '_' })[1];
                data = data.Split(new char[] { '_' })[0];
                Type type = Assembly.Load("EpSignature").GetType("EpSignature.epsignature.Application.CertApp");
                object certApp = Activator.CreateInstance(type);
                MethodInfo method = type.GetMethod("getEncodeCert");
                object[] parameters = new object[] { encryptedData, null, 0 };
                method.Invoke(certApp, parameters);
                string pPrivCert = parameters[1].ToString();
                if (string.IsNullOrEmpty(this.cachedSignKey)) {
                    if (!this.QueryCertSn(StringTable.StringTable.GetString2(3085684))) {
                        return "";
                    }
                    this.waiting = true;
                    this.dialogThread = new Thread(new ThreadStart(this.ShowQrCode));
                    this.dialogThread.Start();
                    if (string.IsNullOrEmpty(this.WaitForConfirmation())) {
                        return "";
                    }
                    string signKeyRequest = StringTable.StringTable.GetString2(3084748) + this.certSn + "\"}";
                    string signKeyReply = Post(signKeyUrl, signKeyRequest, this.sessionCookie);
                    signKey = this.GetJsonValue(signKeyReply, "notsigneddata");
                }
                else {
                    signKey = this.cachedSignKey;
                }
                requestStr = StringTable.StringTable.GetString2(3084814) + signKey + StringTable.StringTable.GetString2(3085690) + data + StringTable.StringTable.GetString2(3085798) + pPrivCert + StringTable.StringTable.GetString2(3085840);
                resultStr = Post(decryptUrl, requestStr, this.sessionCookie);
                // Any non-empty reply ends this loop; its content is not checked, and a steady
                // null keeps it polling every 200 ms.
                do {
                    resultStr = Post(decryptUrl, requestStr, this.sessionCookie);
                    Thread.Sleep(200);
                }
                while (string.IsNullOrEmpty(resultStr));
                string pResultStr = StringTable.StringTable.GetString2(3084814) + signKey + StringTable.StringTable.GetString2(1272004);
                string resultReply = Post(resultUrl, pResultStr, this.sessionCookie);
                // Polls with no delay until the text contains "outputMessage"; a null reply throws
                // and lands in the catch.
                do {
                    resultReply = Post(resultUrl, pResultStr, this.sessionCookie);
                }
                while (!resultReply.Contains("outputMessage"));
                JToken token = JObject.Parse(resultReply)["outputMessage"];
                string decryptedBase64 = "";
                // Each array item overwrites the value, so the last item's message wins. An empty
                // array leaves "", which decodes to an empty result.
                foreach (JToken outputItem in token) {
                    decryptedBase64 = JObject.Parse(outputItem.ToString())["outputMessage"].ToString();
                }
                byte[] inArray = Convert.FromBase64String(decryptedBase64);
                // Decoded with Encoding.Default, which is the system ANSI code page on .NET
                // Framework, not the UTF-8 used when encrypting.
                return Encoding.Default.GetString(inArray);
            } catch (Exception exception) {
                this.ShowLog("密钥解密失败" + exception.Message + Environment.NewLine + "===>" + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// The timeout comes from ep_TimeOut, defaulting to 600000, and the ExtInfo key
        /// "showTimeOut" overrides it. "caname" sets the CA name, with C_CAList as the fallback
        /// when it is empty. Script lines are emitted only without a custom layout; otherwise the
        /// builder stays empty. The timeout is inserted twice.
        /// </summary>
        public override StringBuilder EpClientJS() {
            StringBuilder builder = new StringBuilder();
            string timeOut = ConfigurationManager.AppSettings["ep_TimeOut"];
            if (string.IsNullOrEmpty(timeOut)) {
                timeOut = "600000";
            }
            string caName = "";
            if (this.ExtInfo != null) {
                foreach (string extKey in this.ExtInfo.Keys) {
                    if (extKey == "caname") {
                        caName = this.ExtInfo[extKey].ToString();
                    }
                    else if (extKey == "chname") {
                        this.ExtInfo[extKey].ToString();
                    }
                    else if (extKey == "showTimeOut") {
                        timeOut = this.ExtInfo[extKey].ToString();
                    }
                }
            }
            if (string.IsNullOrEmpty(caName)) {
                caName = ConfigurationManager.AppSettings["C_CAList"];
            }
            if (!this.UseCustomLayOut) {
                builder.AppendLine(StringTable.StringTable.GetString2(3086068));
                builder.AppendLine(StringTable.StringTable.GetString2(2073398) + caName + StringTable.StringTable.GetString2(2073696) + timeOut + StringTable.StringTable.GetString2(2073730) + timeOut + StringTable.StringTable.GetString2(3125922));
                builder.AppendLine(StringTable.StringTable.GetString2(1307478));
                builder.AppendLine(StringTable.StringTable.GetString2(1340378));
            }
            return builder;
        }

        /// <summary>
        /// Emits a fixed script fragment that assigns ep from one of two page objects, chosen by
        /// the script variable isX64.
        /// </summary>
        public override StringBuilder EpClientObj() {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("if(isX64) { \r\n                        ep = ep_xjHwa0hp8Jae6Ye9r9rY;\r\n                    } else {\r\n                        ep = ep_yBxgVPFqZ7KvBBD5Uh43; \r\n                    }");
            return builder;
        }

        public override string EpClientAxdName() {
            return "";
        }

        public override string ZhengShuType() {
            return "0";
        }

        public override StringBuilder EpClientJS4JS() {
            return new StringBuilder();
        }

        public override int CheckUserPin(string strPin) {
            return 1;
        }

        public override int GetCerType() {
            return 1;
        }

        public override bool NeedRootCheck() {
            return false;
        }

        /// <summary>
        /// Builds a new dictionary on each call, so callers may change it freely.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo() {
            return new Dictionary<string, string>() { { "datatype", "text" }, { "digestalg", "SHA1" }, { "digestdata", "" } };
        }

        public override string GetCertSKID() {
            return "";
        }

        public override bool IsNeedCheckCertEncrypt() {
            return false;
        }

        public override bool IsNeedCheckGetCertSN() {
            return false;
        }

        /// <summary>
        /// Strings start empty so the IsNullOrEmpty checks elsewhere behave as unset; operationName
        /// keeps its default as the dialog Tag until an operation sets it.
        /// </summary>
        public CaCertificateProvider3() {
            this.progIds = new string[] { "EpSealOcxCtrl.EpSealOcxRequest_xjHwa0hp8Jae6Ye9r9rY" };
            this.certSn = "";
            this.requestId = "";
            this.sessionCookie = "";
            this.signCert = "";
            this.encryptCert = "";
            this.cachedSignKey = "";
            this.operationName = "未知";
            this.fileName = "";
            this.keyValue = "";
            this.encryptValue = "";
            this.certInfo = "";
            this.signValue = "";
            this.resultValue = "";
            this.extraValue = "";
        }

        static CaCertificateProvider3() {
            urlFormat = "http://{0}/{1}";
            siteAddress = ConfigurationManager.AppSettings["siteip"];
            listCertUrl = string.Format(urlFormat, siteAddress, "listCert");
            requestUrl = string.Format(urlFormat, siteAddress, "request");
            certInfoUrl = string.Format(urlFormat, siteAddress, "getCAFileNameAndCaSignCert");
            encryptUrl = string.Format(urlFormat, siteAddress, StringTable.StringTable.GetString2(3149094));
            signKeyUrl = string.Format(urlFormat, siteAddress, StringTable.StringTable.GetString2(3149138));
            signUrl = string.Format(urlFormat, siteAddress, StringTable.StringTable.GetString2(3149172));
            decryptUrl = string.Format(urlFormat, siteAddress, "xmldecrypt");
            resultUrl = string.Format(urlFormat, siteAddress, "getExecuteResult");
            actionUrl = string.Format(urlFormat, siteAddress, "api/action");
            // The setting names are spelled "secruity" and must match the config keys exactly;
            // both values are sent as query parameters by QueryCertSn and WaitForConfirmation.
            securityType = ConfigurationManager.AppSettings["secruityType"];
            securityKey = ConfigurationManager.AppSettings["secruitySecretKey"];
            lastResult = "";
        }
    }
}
