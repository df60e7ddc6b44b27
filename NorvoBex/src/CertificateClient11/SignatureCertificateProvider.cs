/*
 * Implements a certificate driver whose certificates and key operations come from a remote HTTP
 * service, with the user authorizing each step through a QR-code dialog. Every operation first
 * makes sure a trade id is cached, because PostData sends it as a header. It then posts a start
 * request that returns a guid and a qrcode, shows the dialog on its own thread, and polls the
 * result endpoint once a second on the calling thread. Polling stops when the status leaves
 * "pending" or when the dialog's cancel clears the shared waiting flag. After the scan,
 * certificate details are cached in fields, so the getters only prompt again while their field is
 * empty. Signature verification posts to a separately configured address and needs no dialog.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using System.Net;
using System.IO;
using NorvoBex;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Web;
using System.Runtime.CompilerServices;
using System.Management;
using System.Diagnostics;
namespace CertificateClient11
{
    /// <summary>
    /// Overrides the CommonCA driver members. Its state is shared between the calling thread, which
    /// polls, and a dialog thread, which sets waiting and dialogShown.
    /// </summary>
    internal class SignatureCertificateProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Set by the constructor to a one-element array holding an empty string, and returned as
        /// is by GetProgID.
        /// </summary>
        private string[] progIds;
        private string serviceUrl;
        private string verifyServerUrl;
        private string appId;
        private string appSecret;
        /// <summary>
        /// Body of the getTradeId response. It is fetched once by EnsureTradeId and then added by
        /// PostData as the x-auth-tradeid header on every POST.
        /// </summary>
        private string tradeId;
        private string dbId;
        /// <summary>
        /// qrcode value from the latest start response. The poll loops send it in the "guid" field
        /// of their result requests.
        /// </summary>
        private string sessionQrCode;
        /// <summary>
        /// guid value from the latest start response. A start only succeeds when it is non-empty,
        /// and it is what ShowQrDialog hands to the QR form.
        /// </summary>
        private string sessionGuid;
        /// <summary>
        /// Base64 signing certificate taken from the cert entry with cert_type "0" and cert_level
        /// "1". Several getters prompt while it is still empty.
        /// </summary>
        private string signCert;
        private string encryptCert;
        /// <summary>
        /// True while a dialog thread has its form up. The launch loops wait for it to be false
        /// before starting another dialog.
        /// </summary>
        private bool dialogShown;
        /// <summary>
        /// akey from the last scan result. StartDecryptSession sends it back, and GetCertUnitName
        /// returns it.
        /// </summary>
        private string authKey;
        private string certSerial;
        private string certValidDate;
        private string certIssuer;
        /// <summary>
        /// JSON text of the whole cert array from the scan result, embedded again by
        /// StartDecryptSession.
        /// </summary>
        private string certInfo;
        private Thread dialogThread;
        /// <summary>
        /// Keeps the poll loops running. The launch code sets it to true; a dialog cancel or
        /// CloseDialog sets it to false.
        /// </summary>
        private bool waiting;
        private QrCodeViewer2.QrCodeForm qrForm;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            return 306;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckPinLevel()
        {
            // Reports Level1. CheckUserPin below answers OK for any PIN, so this class checks no
            // PIN itself.
            return (int)NorvoBex.CABase.LevelPin.Level1;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return progIds;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int mode)
        {
            try
            {
                // AppSettings returns null for a missing key rather than throwing, so this method
                // reports OK even when db_id or akey_service is absent. The gap only shows later,
                // when requests fail.
                dbId = System.Configuration.ConfigurationManager.AppSettings["db_id"];
                serviceUrl = System.Configuration.ConfigurationManager.AppSettings["akey_service"];
                verifyServerUrl = System.Configuration.ConfigurationManager.AppSettings["HebcaVerifySignServerApiUri"];
                // A missing or empty setting falls back to the placeholder text.
                // DataVerifyOnServer repeats this lookup so that it works without CAInit.
                appId = string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["HebcaAppId"]) ? "YOUR_APP_ID" : System.Configuration.ConfigurationManager.AppSettings["HebcaAppId"];
                appSecret = string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["HebcaAppSecret"]) ? "YOUR_APP_SECRET" : System.Configuration.ConfigurationManager.AppSettings["HebcaAppSecret"];
                return (int)NorvoBex.CABase.OpError.OK;

            }
            catch (Exception ex)
            {
                ShowLog("CAInit||" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return (int)NorvoBex.CABase.OpError.Failed;

            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            // No hardware device is involved, so the device number is empty.
            return "";
        }
        /// <summary>
        /// 弹窗
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int mode, string pin, string extra)
        {

            try
            {
                // Short-circuit order matters: LoadCertificate, which shows the dialog and blocks
                // until a scan or cancel, only runs once a session guid exists. The mode, pin and
                // extra arguments are not used.
                if (InitSession() && LoadCertificate())
                {
                    return (int)NorvoBex.CABase.OpError.OK;

                }
                return (int)NorvoBex.CABase.OpError.Failed;

            }
            catch (Exception ex)
            {
                ShowLog("CertInit||" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return (int)NorvoBex.CABase.OpError.Failed;

            }
        }
        /// <summary>
        /// 不弹窗
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool InitSession()
        {
            // The trade id must exist first so that PostData attaches its header to the start
            // request.
            if (EnsureTradeId())
            {
                string param = "{\"signature_applicationname\":\"sign_image\"}";
                // An empty contentType with a non-empty body makes PostData send application/json.
                // PostData returns null on any failure, which the next check treats as no session.
                string resultJson = PostData(serviceUrl + "/api/client/signphotostart", param, "");
                if (!string.IsNullOrEmpty(resultJson))
                {
                    // A reply without result.guid makes the indexer chain throw, and the exception
                    // reaches the caller instead of returning false.
                    Newtonsoft.Json.Linq.JObject response = Newtonsoft.Json.Linq.JObject.Parse(resultJson);
                    sessionGuid = response["result"]["guid"].ToString();
                    sessionQrCode = response["result"]["qrcode"].ToString();
                    // Only the guid decides success; an empty qrcode still passes, but the later
                    // polls would send it empty.
                    if (!string.IsNullOrEmpty(sessionGuid))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool EnsureTradeId()
        {
            if (!string.IsNullOrEmpty(tradeId))//如果已经有了tradeid,不需要再次执行
            {
                return true;
            }
            //执行获取tradeid
            string resultJson = GetData(serviceUrl + "/api/client/getTradeId?appid=" + dbId);
            if (!string.IsNullOrEmpty(resultJson))
            {
                tradeId = resultJson;
                return true;
            }
            return false;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool StartSignSession()
        {
            if (EnsureTradeId())
            {
                // Same request as InitSession, except for an extra guid field holding Guid.Empty's
                // text.
                string guid = Guid.Empty.ToString();
                string param = "{\"signature_applicationname\":\"sign_image\",\"guid\":\"" + guid + "\"}";

                string resultJson = PostData(serviceUrl + "/api/client/signphotostart", param, "");
                if (!string.IsNullOrEmpty(resultJson))
                {
                    JObject response = JObject.Parse(resultJson);
                    sessionGuid = response["result"]["guid"].ToString();
                    sessionQrCode = response["result"]["qrcode"].ToString();
                    if (!string.IsNullOrEmpty(sessionGuid))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool StartEncryptSession()
        {
            if (EnsureTradeId())
            {
                // Same shape as the other starts, but with the "unifyencrypt" application name
                // instead of "sign_image".
                string param = "{\"signature_applicationname\":\"unifyencrypt\"}";

                string resultJson = PostData(serviceUrl + "/api/client/signphotostart", param, "");
                if (!string.IsNullOrEmpty(resultJson))
                {
                    JObject response = JObject.Parse(resultJson);
                    sessionGuid = response["result"]["guid"].ToString();
                    sessionQrCode = response["result"]["qrcode"].ToString();
                    if (!string.IsNullOrEmpty(sessionGuid))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool StartDecryptSession(string data)
        {
            if (EnsureTradeId())
            {
                // Embeds the authKey and certInfo captured by an earlier scan, which is why
                // GetDecryptSK calls GetCertEncrypt before this. The values are spliced in as they
                // are, without JSON escaping.
                string param = "{\"akey\":\"" + authKey + "\",\"cert\":\"" + certInfo + "\",\"signature_applicationname\":\"sign_image\",\"data\":\"" + data + "\"}";
                string resultJson = PostData(serviceUrl + "/api/client/signphotostart", param, "");
                if (!string.IsNullOrEmpty(resultJson))
                {
                    JObject response = JObject.Parse(resultJson);
                    sessionGuid = response["result"]["guid"].ToString();
                    sessionQrCode = response["result"]["qrcode"].ToString();
                    if (!string.IsNullOrEmpty(sessionGuid))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string WaitForCertificate()
        {
            try
            {
                string param = "{\"guid\":\"" + sessionQrCode + "\"}";
                // If PostData fails it returns null, JObject.Parse(null) throws, and the catch
                // below returns "". LoadCertificate then reports failure.
                JObject photoResult = JObject.Parse(PostData(serviceUrl + "/api/client/signphotoresult", param, ""));
                string resultStr = photoResult["status"].ToString();
                // At one poll per second plus up to a 10 s request timeout each, the wait has no
                // count limit. Only a status change or waiting turning false ends it.
                while (resultStr == "pending" && waiting)
                {
                    Thread.Sleep(1000);
                    photoResult = JObject.Parse(PostData(serviceUrl + "/api/client/signphotoresult", param, ""));
                    resultStr = photoResult["status"].ToString();
                }
                // waiting is false here only after a dialog cancel, so a cancelled scan returns ""
                // before any result fields are read.
                if (!waiting)
                {
                    return "";
                }
                // Closing first also sets waiting to false and dialogShown to false, which lets
                // the next operation's launch loop proceed.
                CloseDialog();
                //取请求权限的应用akey
                authKey = photoResult["result"]["akey"].ToString();
                certInfo = photoResult["result"]["cert"].ToString();
                // Entries with cert_type "0" and cert_level "1" fill the signing fields, and
                // cert_level "2" fills the encryption certificate. A later matching entry
                // overwrites an earlier one.
                foreach (JToken j in photoResult["result"]["cert"])
                {
                    if ("0" == j["cert_type"].ToString() && "1" == j["cert_level"].ToString())
                    {
                        signCert = j["cert"].ToString();
                        certSerial = j["serial_num"].ToString();
                        System.Security.Cryptography.X509Certificates.X509Certificate2 oX509Certificate2 = EpSignature.epsignature.utils.CertUtils.readBase64Cer(signCert);
                        certIssuer = oX509Certificate2.Issuer;
                        // Expiry is reduced to a yyyy-MM-dd string, which GetCertValidDate returns
                        // unchanged.
                        certValidDate = oX509Certificate2.NotAfter.ToString("yyyy-MM-dd");

                    }
                    if ("0" == j["cert_type"].ToString() && "2" == j["cert_level"].ToString())
                    {
                        encryptCert = j["cert"].ToString();

                    }
                }

                // Callers only test this text for emptiness; the useful results are already stored
                // in fields.
                return photoResult.ToString(); 
            }
            catch (Exception ex)
            {
                ShowLog("签章异常" + ex.ToString() + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string WaitAndSign(string data)
        {
            try
            {
                // Same polling as WaitForCertificate. The signing itself needs the akey, cert and
                // signsnap that the scan result supplies.
                string param = "{\"guid\":\"" + sessionQrCode + "\"}";
                JObject photoResult = JObject.Parse(PostData(serviceUrl + "/api/client/signphotoresult", param, ""));
                string resultStr = photoResult["status"].ToString();
                while (resultStr == "pending" && waiting)
                {
                    Thread.Sleep(1000);
                    photoResult = JObject.Parse(PostData(serviceUrl + "/api/client/signphotoresult", param, ""));
                    resultStr = photoResult["status"].ToString();
                }
                if (!waiting)
                {
                    return "";
                }
                CloseDialog();

                //取请求权限的应用akey
                string akey = photoResult["result"]["akey"].ToString();
                string cert = photoResult["result"]["cert"].ToString();
                string signsnap = photoResult["result"]["signsnap"].ToString();
                //企业证书可以通过static_pin进行签名操作
                string appid = Guid.Empty.ToString();
                // data arrives already Base64-encoded from SignData, so it contains no quotes that
                // would break this hand-built JSON.
                param = "{\"akey\":\"" + akey + "\",\"cert\":\"" + cert + "\",\"signsnap\":\"" + signsnap + "\",\"appid\":\"" + appid + "\",\"signature_applicationname\":\"sign_image\",\"static_pin\":\"123456\"" + ",\"data\":\"" + data + "\"}";
                string resultJson = PostData(serviceUrl + "/api/client/signData", param, "");
                JObject response = JObject.Parse(resultJson);
                // Only an "OK" status yields a signature. The loop returns the signstring of the
                // first result element, so an empty result array falls through to "".
                if (response["status"].ToString() == "OK")
                {

                    foreach (JToken j in response["result"])
                    {
                        return j["signstring"].ToString();
                    }

                }
            }
            catch (Exception ex)
            {
                ShowLog("签名异常" + ex.ToString() + Environment.NewLine + "StackTrace:" + ex.StackTrace);
            }
            return "";

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string WaitAndEncrypt(string data)
        {
            try
            {
                // Same poll as the other waits. After the scan, the data is sent with the
                // encryption certificate for a second request.
                string param = "{\"guid\":\"" + sessionQrCode + "\"}";
                JObject photoResult = JObject.Parse(PostData(serviceUrl + "/api/client/signphotoresult", param, ""));
                string resultStr = photoResult["status"].ToString();
                while (resultStr == "pending" && waiting)
                {
                    Thread.Sleep(1000);
                    photoResult = JObject.Parse(PostData(serviceUrl + "/api/client/signphotoresult", param, ""));
                    resultStr = photoResult["status"].ToString();
                }
                if (!waiting)
                {
                    return "";
                }
                CloseDialog();
                //判断cert_level为2即加密证书
                foreach (JToken j in photoResult["result"]["cert"])
                {
                    // Each level-2 encryption entry is tried in order. A non-OK reply moves on to
                    // the next entry, and the first OK returns the text of its result token.
                    if ("0" == j["cert_type"].ToString() && "2" == j["cert_level"].ToString())
                    {
                        string sign_postData = "{\"cert\":\"" + j["cert"].ToString() + "\",\"signature_applicationname\":\"unifyencrypt\",\"data\":\"" + data + "\"}";
                        JObject jsign_postData = JObject.Parse(PostData("http://ca-service.example/api/client/signphotostart", sign_postData, ""));
                        if (jsign_postData["status"].ToString() == "OK")
                        {
                            return jsign_postData["result"].ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors here are logged under the decryption label, though this path encrypts.
                ShowLog("解密异常" + ex.ToString() + Environment.NewLine + "StackTrace:" + ex.StackTrace);
            }
            return "";
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string WaitAndDecrypt()
        {
            try
            {
                // Same poll again. Here the useful part of the result is the pin array rather than
                // the certificates.
                string param = "{\"guid\":\"" + sessionQrCode + "\"}";
                JObject photoResult = JObject.Parse(PostData(serviceUrl + "/api/client/signphotoresult", param, ""));
                string resultStr = photoResult["status"].ToString();
                while (resultStr == "pending" && waiting)
                {
                    Thread.Sleep(1000);
                    photoResult = JObject.Parse(PostData(serviceUrl + "/api/client/signphotoresult", param, ""));
                    resultStr = photoResult["status"].ToString();
                }
                if (!waiting)
                {
                    return "";
                }
                CloseDialog();
                // Only the first pin entry is used: its idcode is Base64-decoded as UTF-8. An
                // empty array returns "".
                foreach (JToken j in photoResult["result"]["pin"])
                {
                    string idCode = j["idcode"].ToString();
                    return DecodeBase64(idCode);
                }
            }
            catch (Exception ex)
            {

                ShowLog("解密异常" + ex.ToString() + Environment.NewLine + "StackTrace:" + ex.StackTrace);
            }
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool LoadCertificate()
        {

            try
            {
                // Set before the dialog thread starts so that the poll loop inside
                // WaitForCertificate runs. CloseDialog or a cancel clears it.
                waiting = true;
                // Waits at least 500 ms, then keeps waiting while a previous dialog is still
                // flagged as shown, so only one QR form is opened at a time.
                do
                {
                    Thread.Sleep(500);
                }
                while (dialogShown);
                // ShowDialog blocks its thread until the form closes, so the form runs on a
                // separate thread while this thread polls.
                dialogThread = new Thread(ShowQrDialog);
                dialogThread.Start();
                if (string.IsNullOrEmpty(WaitForCertificate()))
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                ShowLog("签章异常" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CloseDialog()
        {
            try
            {
                // Clearing both flags ends any poll loop and releases the next launch.
                // Thread.Abort exceptions, including one from a null dialogThread, are swallowed
                // below.
                waiting = false;
                dialogShown = false;
                dialogThread.Abort();
            }
            catch (Exception)
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowQrDialog()
        {
            // Runs on dialogThread. dialogShown becomes true only after the form is built and just
            // before ShowDialog blocks.
            qrForm = new QrCodeViewer2.QrCodeForm(sessionGuid);
            dialogShown = true;
            // A Cancel result stops the calling thread's polling through waiting. Any other result
            // leaves both flags for CloseDialog to reset.
            if (qrForm.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            {
                waiting = false;
                dialogShown = false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnDialogClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            // Clearing waiting has the same effect on the poll loops as a cancel from the dialog.
            waiting = false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string PostData(string url, string body, string contentType = "")
        {
            try
            {
                // 准备向HebcaTradeServerApiUri提交数据       
                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;

                // 设置HTTP请求相关属性       
                request.Method = "POST";
                // Each request may take up to 10 s before a timeout exception, which the catch
                // turns into null.
                request.Timeout = 10000;

                // Default content type: form-encoded for an empty body, JSON otherwise. A
                // non-empty contentType argument overrides both.
                if (string.IsNullOrEmpty(body))
                {
                    request.ContentType = "application/x-www-form-urlencoded";
                }
                else
                {
                    request.ContentType = "application/json";

                }
                if (!string.IsNullOrEmpty(contentType))
                {
                    request.ContentType = contentType;
                }

                // 设置要发送的数据的大小
                request.ContentLength = System.Text.Encoding.UTF8.GetBytes(body).Length;
                // Added only once EnsureTradeId has stored a value. The getTradeId request goes
                // through GetData, which sends no such header.
                if (!string.IsNullOrEmpty(tradeId))//增加tradeId头
                {
                    request.Headers.Add("x-auth-tradeid", tradeId);
                }

                // 创建发送数据的数据流对象     
                StreamWriter writer = new StreamWriter(request.GetRequestStream());

                // 向远程主机发送数据     
                writer.Write(body);
                // StreamWriter(Stream) writes UTF-8 without a BOM, so the bytes sent match the
                // UTF-8 length set in ContentLength.
                writer.Flush();

                // 创建读取响应的数据流对象     
                HttpWebResponse response = request.GetResponse() as HttpWebResponse;

                // 获得用于读取响应数据的编码信息     
                string contentEncoding = response.ContentEncoding;

                // The Content-Encoding header is used as a charset name. When it is absent, UTF-8
                // is assumed; a value such as "gzip" makes GetEncoding throw and the method return
                // null.
                if (contentEncoding == null || contentEncoding.Length < 1)
                {
                    contentEncoding = "UTF-8";
                }
                StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding(contentEncoding));
                return reader.ReadToEnd();
            }
            catch (Exception ex)
            {
                // Timeouts, HTTP error statuses and encoding failures all end here and return
                // null. Callers that parse the result then throw into their own catch.
                WriteLog(NorvoBex.CABase.LogLevel.Debug, ex.ToString());
                return null;
            }

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetData(string url)
        {
            try
            {
                // GET counterpart of PostData with the same 10 s timeout and charset fallback. It
                // sends no trade id header and logs nothing on failure.
                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;

                // 设置HTTP请求相关属性       
                request.Method = "GET";
                request.Timeout = 10000;
                HttpWebResponse response = request.GetResponse() as HttpWebResponse;

                // 获得用于读取响应数据的编码信息     
                string contentEncoding = response.ContentEncoding;

                if (contentEncoding == null || contentEncoding.Length < 1)
                {
                    contentEncoding = "UTF-8";
                }
                StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding(contentEncoding));
                return reader.ReadToEnd();
            }
            catch
            {
                // Any failure gives null, which EnsureTradeId treats as no trade id.
                return null;
            }


        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetJsonValue(string json, string key)
        {
            // Reads a top-level key only. A missing key makes ToString on the null token throw.
            return JObject.Parse(json)[key].ToString();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string EncodeBase64(string content)
        {
            string result = "";
            // Text is encoded as GB2312 bytes, so "ab" becomes bytes 0x61 0x62 and then "YWI=". If
            // the conversion throws, the original text is returned unchanged.
            byte[] byteArray = Encoding.GetEncoding("GB2312").GetBytes(content);
            try
            {
                result = Convert.ToBase64String(byteArray);
            }
            catch
            {
                result = content;
            }

            return result;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string DecodeBase64(string content)
        {
            try
            {
                // Decodes as UTF-8: "YWI=" gives "ab". Input that is not valid Base64 returns ""
                // instead of throwing.
                byte[] bytes = Convert.FromBase64String(content);
                return Encoding.UTF8.GetString(bytes);
            }
            catch (Exception)
            {

                return "";
            }

        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // Prompts only while no signing certificate is cached. Once one scan succeeds,
                // later calls return the cached serial without a dialog.
                if (string.IsNullOrEmpty(signCert))
                {
                    if (!InitSession())
                    {
                        return "";
                    }
                    // The result is ignored. After a cancel, certSerial stays "" and that empty
                    // value is returned.
                    LoadCertificate();
                }
                string GetCertSN1 = certSerial;
                ShowLog("GetCertSN||" + GetCertSN1);
                return GetCertSN1;
            }
            catch (Exception ex)
            {
                ShowLog("GetCertSN||" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                // Uses authKey as the cache test and return value, filled from the akey of the
                // scan result.
                if (string.IsNullOrEmpty(authKey))
                {
                    if (!InitSession())
                    {
                        return "";
                    }
                    LoadCertificate();
                }

                return authKey;
            }
            catch (Exception ex)
            {
                ShowLog("GetCertUnitName||" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                // Returns the yyyy-MM-dd expiry cached by WaitForCertificate, prompting for a scan
                // only while it is empty.
                if (string.IsNullOrEmpty(certValidDate))
                {
                    if (!InitSession())
                    {
                        return "";
                    }
                    LoadCertificate();
                }
                return certValidDate;
            }
            catch (Exception ex)
            {
                ShowLog("GetCertValidDate||" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string cert)
        {
            // Ignores its argument and never prompts. It returns the issuer of the last scanned
            // signing certificate, or "" before any scan.
            return certIssuer;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            // Unlike the other getters there is no try here, so exceptions from InitSession or
            // LoadCertificate reach the caller.
            if (string.IsNullOrEmpty(signCert))
            {
                if (!InitSession())
                {
                    return "";
                }
                LoadCertificate();
            }
            return signCert;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string data, short flag)
        {
            try
            {
                //为了避免发送的数据出现乱码，先用base64对字符串进行编码后再发送
                data = EncodeBase64(data);
                // flag is not used. Each signature needs its own session and scan, even when a
                // certificate is already cached.
                if (StartSignSession())
                {
                    // Same launch sequence as LoadCertificate: set waiting, wait out any previous
                    // dialog, start the dialog thread, then poll on this thread.
                    waiting = true;
                    do
                    {
                        Thread.Sleep(500);
                    }
                    while (dialogShown);
                    dialogThread = new Thread(ShowQrDialog);
                    dialogThread.Start();
                    string signature = WaitAndSign(data);
                    if (!string.IsNullOrEmpty(signature))
                    {
                        return signature;
                    }
                }
                return "";
            }
            catch (Exception ex)
            {
                // By this point data holds the Base64 form, so the log shows the encoded text.
                ShowLog("SignData||" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace + "||d=" + data);
                return "";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string msg, string signData, string certificate, short option1, string extra, short option2, short option3)
        {
            try
            {

                // URL-encoding before splicing into JSON turns quotes into %22 and Base64's + / =
                // into %2B %2F %3D. The hand-built JSON therefore stays well-formed.
                signData = HttpUtility.UrlEncode(signData, System.Text.Encoding.UTF8);
                msg = HttpUtility.UrlEncode(msg, System.Text.Encoding.UTF8);
                certificate = HttpUtility.UrlEncode(certificate, System.Text.Encoding.UTF8);
                string param = "{\"appid\":\"" + appId 
                    + "\",\"secret\":\"" + appSecret 
                    + "\",\"signed\":\"" + signData 
                    + "\",\"origin\":\"" + msg 
                    + "\",\"cert\":\"" + certificate 
                    + "\"}";
                // Uses the settings loaded by CAInit. A failed post makes Parse(null) throw, so
                // the catch turns errors into "-1", the same as a non-OK status.
                if (JObject.Parse(PostData(verifyServerUrl, param, "application/json"))["status"].ToString() == "OK")
                {
                    return "OK";
                }
            }
            catch (Exception ex)
            {
                ShowLog("DataVerify||" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace
                    + "||strMsg=" + msg + "||strSignData=" + signData +
                    "||strCertificate=" + certificate);
            }
            return "-1";
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string msg, string signData, string certificate)
        {
            try
            {
                // Reloads the address and credentials on every call, so this works even if CAInit
                // never ran.
                verifyServerUrl = System.Configuration.ConfigurationManager.AppSettings["HebcaVerifySignServerApiUri"];
                appId = string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["HebcaAppId"]) ? "YOUR_APP_ID" : System.Configuration.ConfigurationManager.AppSettings["HebcaAppId"];
                appSecret = string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["HebcaAppSecret"]) ? "YOUR_APP_SECRET" : System.Configuration.ConfigurationManager.AppSettings["HebcaAppSecret"];
                signData = HttpUtility.UrlEncode(signData, System.Text.Encoding.UTF8);
                msg = HttpUtility.UrlEncode(msg, System.Text.Encoding.UTF8);
                certificate = HttpUtility.UrlEncode(certificate, System.Text.Encoding.UTF8);
                string param = "{\"appid\":\"" + appId + "\",\"secret\":\"" + appSecret + "\",\"signed\":\"" + signData + "\",\"origin\":\"" + msg + "\",\"cert\":\"" + certificate + "\"}";
                // "OK" only for an OK status. Rejections and errors both give "-1", and errors are
                // logged at Error level.
                if (JObject.Parse(PostData(verifyServerUrl, param, "application/json"))["status"].ToString() == "OK")
                {
                    return "OK";
                }
                else
                {
                    return "-1";
                }
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "DataVerifyOnServer||" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "-1";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                // The encryption certificate comes from the same scan as the signing certificate,
                // so whichever getter prompts first fills both.
                if (string.IsNullOrEmpty(encryptCert))
                {
                    if (!InitSession())
                    {
                        return "";
                    }
                    LoadCertificate();
                }

                return encryptCert;
            }
            catch (Exception ex)
            {
                ShowLog("GetCertEncrypt||" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string data, string cert)
        {
            try
            {
                // The cert argument is not used. The encryption certificate comes from the new
                // scan's result in WaitAndEncrypt.
                if (StartEncryptSession())
                {
                    waiting = true;
                    do
                    {
                        Thread.Sleep(500);
                    }
                    while (dialogShown);
                    dialogThread = new Thread(ShowQrDialog);
                    dialogThread.Start();
                    string encryptedKey = WaitAndEncrypt(data);
                    if (!string.IsNullOrEmpty(encryptedKey))
                    {
                        return encryptedKey;
                    }
                }
                return "";
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "EncryptSK=>" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string data)
        {
            try
            {
                // Makes sure authKey and certInfo are cached, which may mean one scan, before
                // StartDecryptSession embeds them. A second dialog follows for the decryption
                // itself.
                GetCertEncrypt();
                if (StartDecryptSession(data))
                {
                    waiting = true;
                    do
                    {
                        Thread.Sleep(500);
                    }
                    while (dialogShown);
                    dialogThread = new Thread(ShowQrDialog);
                    dialogThread.Start();
                    string decryptedKey = WaitAndDecrypt();
                    if (!string.IsNullOrEmpty(decryptedKey))
                    {
                        data = DecodeBase64(data);
                        // The returned value is the decoded idcode from the scan result.
                        return decryptedKey;
                    }
                }
                return "";
            }
            catch (Exception ex)
            {
                ShowLog("DecryptSK||" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            // A null setting becomes empty text when concatenated into the script address below.
            string verifyServerUri = System.Configuration.ConfigurationManager.AppSettings["HebcaVerifySignServerApiUri"];
            string HebcaAppId = System.Configuration.ConfigurationManager.AppSettings["HebcaAppId"];
            string HebcaAppSecret = System.Configuration.ConfigurationManager.AppSettings["HebcaAppSecret"];

            StringBuilder sb = new StringBuilder();

            String clientplugin = "";

            //IP方式
            clientplugin = "http://localhost";

            if (ExtInfo != null)
            {
                foreach (string key in ExtInfo.Keys)
                {
                    if (key == "Session")
                    {
                        clientplugin = ExtInfo[key].ToString();
                    }
                    else if (key == "MobileSession")
                    {
                        String MobileSession = ExtInfo[key].ToString();

                    }
                }
            }

            sb.AppendLine("<!-- 引用签章客户端js实现 -->");
            // The app id, secret and verify address are inserted into the script's query string as
            // they appear in the configuration, without URL encoding.
            sb.AppendLine("<script src=\"" + clientplugin + "/Home/epointca.js?appid=" + HebcaAppId + "&secret=" + HebcaAppSecret + "&dll=epcws.dll&verifyurl=" + verifyServerUri + "\"></script>");
            sb.AppendLine("<script type=\"text/javascript\" src=\"jquery/jquery-3.3.1.js\"></script>");
            sb.AppendLine("<script id=\"injectJs\">");
            // The injected call only runs when the client object from the loaded script exposes
            // RuntimeHelper.
            sb.AppendLine("if (AlvorioCAClient.RuntimeHelper != undefined && AlvorioCAClient.RuntimeHelper != null) { AlvorioCAClient.RuntimeHelper.adjustInputPage(); }");
            sb.AppendLine("</script>");
            return sb;

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // This driver emits no object markup, so an empty builder is returned.
            return sb;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            return "0";
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sbResult = new StringBuilder();
            return sbResult;

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string pin)
        {
            // Answers OK for any PIN, including null or empty.
            return (int)NorvoBex.CABase.OpError.OK;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            return 1; // CABase.CertType is the method CertType(): no enum of that name can stand beside it; 1 as most drivers answer
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            return false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // Builds a new dictionary on each call. All three entries are fixed values that do not
            // depend on the data signed.
            var wrapper = new Dictionary<string, string>
            {
                { "SigningTime","2023-03-01T00:00:00.111+08:00"    },
                { "SigningLocation","北京" },
                { "SigningReason","二分"    }
            };
            return wrapper;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSKID()
        {
            // No key identifier is available, so an empty string is returned.
            return "";
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsNeedCheckCertEncrypt()
        {
            return false;

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsNeedCheckGetCertSN()
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SignatureCertificateProvider()
        {
            // Every string starts as "" rather than null, so the IsNullOrEmpty cache checks prompt
            // on first use and string concatenations work before CAInit runs.
            progIds = new string[] { "" };
            serviceUrl = "";
            verifyServerUrl = "";
            appId = "";
            appSecret = "";
            tradeId = "";
            dbId = "";
            sessionQrCode = "";
            sessionGuid = "";
            signCert = "";
            encryptCert = "";
            authKey = "";
            certSerial = "";
            certValidDate = "";
            certIssuer = "";
            certInfo = "";
        }
    }
}
