/*
 * Connects the NorvoBex.CommonCA contract to a remote certificate service that is unlocked by
 * scanning a QR code. CAInit loads endpoints and QR credentials from app settings. A getter that
 * finds its cached field empty calls RequestQrCode to fetch a QR image and token, then
 * ShowQrAndWaitForCertificate shows a BannerForm on a second thread while the calling thread polls
 * queryCertUrl until certificate data arrives or the dialog is cancelled. The polling thread and
 * the dialog thread share the waiting flag, qrForm and the cached certificate fields. SignData and
 * DataVerify post to signUrl. GetEncryptSK and GetDecryptSK drive an ActiveX encryption control
 * that produces its own QR code and is polled every 200 ms.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net;
using System.Net.Sockets;
using System.Net.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography.Xml;
using System.Configuration;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CaAdapter
{
    /// <summary>
    /// The results of one QR scan stay in instance fields and every getter reuses them, so a getter
    /// starts a new scan only when the field it checks is still empty.
    /// </summary>
    class CertificateProvider13 : NorvoBex.CommonCA
    {
        /// <summary>
        /// Holds a single program id read from the string table; GetProgID returns this array
        /// itself.
        /// </summary>
        string[] progIds;
        string svsUrl;
        string queryCertUrl;
        string reservedUrl;
        string appName;
        string appCode;
        string signUrl;
        string wxLoginUrl;
        string qrAppId;
        string qrAppKey;
        string sealCode;
        /// <summary>
        /// Keeps 16443 until CAInit replaces it with the "currNo" setting, and is passed to every
        /// call of the encryption control.
        /// </summary>
        int currNo;
        /// <summary>
        /// ShowQrDialog sets this to true on the dialog thread and CloseQrDialog sets it to false;
        /// ShowQrAndWaitForCertificate sleeps in 500 ms steps while it is true before it opens a
        /// new dialog.
        /// </summary>
        bool dialogShowing;
        object nativeLib;

        string certSubject;
        string certExtra;
        string signCert;
        /// <summary>
        /// Local time text stamped by RequestQrCode and sent inside the SignData and DataVerify
        /// request bodies.
        /// </summary>
        string requestTime;
        /// <summary>
        /// Image data passed to the BannerForm constructor; RequestQrCode, SignData and the
        /// encryption control's outImageData each replace it before a dialog is shown.
        /// </summary>
        string qrImageData;
        /// <summary>
        /// Token of the current scan; the polling loops send it with each query, and the QR flows
        /// overwrite it.
        /// </summary>
        string qrToken;
        /// <summary>
        /// Static, so one value is shared by every instance; RequestQrCode resets it and
        /// HandleCertEvent fills it.
        /// </summary>
        static string pendingLog;
        string unitName;
        string certSN;
        /// <summary>
        /// Copied into the form's Tag when the dialog opens; each flow assigns its own table text
        /// before starting the dialog thread.
        /// </summary>
        string dialogTag;
        /// <summary>
        /// Built by WaitForCertificate from signCert; CertInit treats a null value after the wait
        /// as failure.
        /// </summary>
        X509Certificate2 certificate;
        /// <summary>
        /// Thread that runs ShowQrDialog; the waits and CloseQrDialog abort it once polling has
        /// ended.
        /// </summary>
        Thread dialogThread;
        /// <summary>
        /// Loop condition of every polling loop: set to true before a wait starts and set to false
        /// by ShowQrDialog when the dialog returns Cancel.
        /// </summary>
        bool waiting;
        /// <summary>
        /// Created on the dialog thread; CloseQrDialog sets its DialogResult from the polling
        /// thread to end the modal dialog.
        /// </summary>
        RemoteBanner.BannerForm qrForm;

        /// <summary>
        /// Every text field starts empty, so the first getter's IsNullOrEmpty check starts a scan.
        /// </summary>
        public CertificateProvider13()
        {
            progIds = new string[] { StringTable.StringTable.GetString2(1340972) };
            svsUrl = "";
            queryCertUrl = "";
            reservedUrl = "";
            appName = "";
            appCode = "";
            signUrl = "";
            wxLoginUrl = "";
            qrAppId = "";
            qrAppKey = "";
            sealCode = "";
            currNo = 16443;
            certSubject = "";
            certExtra = "";
            signCert = "";
            requestTime = "";
            qrImageData = "";
            qrToken = "";
            unitName = "";
            certSN = "";
            // Initial dialog tag; ShowQrAndWaitForCertificate, SignData and the key methods each
            // replace it before they open a dialog.
            dialogTag = StringTable.StringTable.GetString2(1270798);
        }

        static CertificateProvider13()
        {
            pendingLog = "";
        }

        /// <summary>
        /// Fixed type code reported to the CommonCA caller.
        /// </summary>
        public override int CAType()
        {
            return 304;
        }

        public override int CheckPinLevel()
        {
            //返回1表示pfx口令
            return 1;
        }

        public override string[] GetProgID()
        {
            return progIds;
        }

        //初始化
        public override int CAInit(int type)
        {
            // Each setting is assigned in turn, so if a later step throws, the fields assigned
            // before it keep their new values.
            try
            {
                // A missing key leaves the field null instead of empty. Later concatenations treat
                // null as empty text, but HttpRequest throws when given a null url.
                appName = ConfigurationManager.AppSettings["appName"];
                appCode = ConfigurationManager.AppSettings["appCode"];
                signUrl = ConfigurationManager.AppSettings["signUrl"];
                wxLoginUrl = ConfigurationManager.AppSettings["wxLoginUrl"];
                qrAppId = ConfigurationManager.AppSettings["AppId_QR"];
                qrAppKey = ConfigurationManager.AppSettings["AppKey_QR"];
                sealCode = ConfigurationManager.AppSettings["SealCode"];
                // Convert.ToInt32 returns 0 for a missing key. A non-numeric value such as "abc"
                // throws FormatException, so CAInit logs the error and returns 0, and svsUrl and
                // queryCertUrl are not read.
                currNo = Convert.ToInt32(ConfigurationManager.AppSettings["currNo"]);
                svsUrl = ConfigurationManager.AppSettings["svsUrl"];
                queryCertUrl = ConfigurationManager.AppSettings["queryCertURL"];

                // Clearing the cache makes the next getter that checks signCert, certSubject or
                // unitName start a new scan.
                certSubject = "";
                certExtra = "";
                signCert = "";
                requestTime = "";
                qrImageData = "";
                unitName = "";

                return 1;
            }
            catch (System.Exception systemException)
            {
                ShowLog("CAInit Error!" + systemException.Message + System.Environment.NewLine + "StackTrace:" + systemException.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Only drops nativeLib; cached certificate data stays in place until CAInit clears it.
        /// </summary>
        public override void CAClose()
        {
            //释放相关对象(动态库)
            nativeLib = null;
        }

        //暂时用不上
        public override string GetDeviceNum()
        {
            return "";
        }

        //证书初始化
        public override int CertInit(int m_curtype, string devicenum, string pwd)
        {
            //认证数据服务器
            try
            {
                // Fetches a new QR code and blocks until the scan finishes. certificate is set to
                // null first, so only a certificate built during this wait counts as success.
                if (RequestQrCode())
                {
                    certificate = null;
                    ShowQrAndWaitForCertificate();
                    // certificate stays null when WaitForCertificate caught an exception, for
                    // example because the user cancelled and the response lacked the certificate
                    // fields.
                    if (certificate == null)
                    {
                        return 0;
                    }
                }
                else
                {
                    return 0;
                }
                return 1;
            }
            catch (System.Exception systemException)
            {
                ShowLog("CertInit Error!" + systemException.Message + System.Environment.NewLine + "StackTrace:" + systemException.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Calls svsUrl with an empty body. Success needs a status field equal to a table value and
        /// an empty error field. Only then are the QR image and token stored for the dialog and the
        /// polling loop, and the raw response is logged on every other outcome.
        /// </summary>
        private bool RequestQrCode()
        {

            // Each new scan starts with an empty pendingLog.
            pendingLog = "";
            // The time of the scan is kept and later sent by SignData.
            requestTime = System.DateTime.Now.ToString();
            string response = HttpRequest(svsUrl, "", StringTable.StringTable.GetString2(1679456));
            // An empty parentKey makes GetJsonValue read a top-level property, and ToLower makes
            // the status comparison ignore case.
            if (GetJsonValue(response, StringTable.StringTable.GetString2(1176904), "").ToLower().Equals(StringTable.StringTable.GetString2(132)))
            {
                // With this key and parent pair, GetJsonValue takes its first branch and reads the
                // error field from the top level, not from under the parent.
                if (!string.IsNullOrEmpty(GetJsonValue(response, StringTable.StringTable.GetString2(1270692), StringTable.StringTable.GetString2(1271236))))
                {
                    ShowLog(StringTable.StringTable.GetString2(3404468) + response);
                    return false;
                }
                else
                {
                    // Image and token are read from under the same parent object; a missing one
                    // throws out of RequestQrCode.
                    qrImageData = GetJsonValue(response, StringTable.StringTable.GetString2(3404500), StringTable.StringTable.GetString2(1271236));
                    qrToken = GetJsonValue(response, StringTable.StringTable.GetString2(1270596), StringTable.StringTable.GetString2(1271236));
                    return true;
                }
            }
            else
            {
                ShowLog(StringTable.StringTable.GetString2(3404468) + response);
                return false;
            }
        }

        /// <summary>
        /// Polls queryCertUrl until the response holds certificate data or the user cancels, then
        /// closes the dialog and fills signCert, certSN, certSubject, unitName and certificate. It
        /// returns false on any exception; callers detect failure through the certificate field.
        /// </summary>
        private bool WaitForCertificate()
        {
            try
            {
                //获取本机IP
                String localIp = string.Empty;
                // Every address whose family name matches the table text overwrites localIp, so
                // the last match wins; with no match an empty IP is sent.
                foreach (IPAddress ip in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
                {
                    if (ip.AddressFamily.ToString() == StringTable.StringTable.GetString2(3404518))
                    {
                        localIp = ip.ToString();
                    }
                }

                //组装URL
                string response = "";
                // Each round sleeps 2 s before querying. If the user cancels at 5 s, the loop sees
                // waiting as false only after the request sent at about 6 s.
                do
                {
                    System.Threading.Thread.Sleep(2000); //等待后台扫码成功


                    // The IP and token are inserted verbatim between fixed table fragments to form
                    // the request body.
                    string requestBody = StringTable.StringTable.GetString2(3404546) + localIp +
                               StringTable.StringTable.GetString2(3404638) + qrToken +
                               StringTable.StringTable.GetString2(3404736);

                    response = HttpRequest(queryCertUrl, requestBody, StringTable.StringTable.GetString2(82436));
                }
                while (waiting && (!response.Contains(StringTable.StringTable.GetString2(1813288)) && !response.Contains(StringTable.StringTable.GetString2(3404778))));


                // This extra sleep and the close run after every loop exit, whether the data
                // arrived or the user cancelled.
                System.Threading.Thread.Sleep(2000); //等后台界面完全关闭
                CloseQrDialog();

                //取签名证书
                signCert = GetJsonValue(response, StringTable.StringTable.GetString2(3404800), StringTable.StringTable.GetString2(1270562));

                //判断是否有加密证书
                if (signCert == StringTable.StringTable.GetString2(3404830) || signCert == "")
                {
                    signCert = GetJsonValue(response, StringTable.StringTable.GetString2(1680182), StringTable.StringTable.GetString2(1270562));
                }


                // certSN is read only when the response contains its key text; otherwise it keeps
                // its previous value.
                if (response.Contains(StringTable.StringTable.GetString2(1813404)))
                {
                    certSN = GetJsonValue(response, StringTable.StringTable.GetString2(1813404), StringTable.StringTable.GetString2(1270562));
                }

                // After a cancel these fields are usually absent, so GetJsonValue throws and the
                // catch returns false while certificate stays null.
                certSubject = GetJsonValue(response, StringTable.StringTable.GetString2(1813288), StringTable.StringTable.GetString2(1270562));
                unitName = GetJsonValue(response, StringTable.StringTable.GetString2(1813270), StringTable.StringTable.GetString2(1270562));

                // The constructor throws when signCert is empty or in a form it cannot read, which
                // also ends in the catch.
                certificate = new X509Certificate2(Encoding.UTF8.GetBytes(signCert));
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
            finally
            {
                // Runs on both the success and the failure path, after CloseQrDialog has already
                // tried to end the dialog.
                dialogThread.Abort();
            }
        }

        /// <summary>
        /// Polls wxLoginUrl with the qrToken field appended (SignData passes the same value as
        /// token). It returns the last response, or an empty string on error. It also overwrites
        /// unitName and signCert with the values in that response.
        /// </summary>
        private string WaitForSignResult(string token)
        {
            // status starts as the same table value the loop waits on, so an error before the
            // first response leaves it unchanged.
            string status = StringTable.StringTable.GetString2(81660);
            try
            {
                string response = "";
                do
                {
                    System.Threading.Thread.Sleep(2000);
                    response = HttpRequest(wxLoginUrl + qrToken, "", StringTable.StringTable.GetString2(82436));
                    status = GetJsonValue(response, StringTable.StringTable.GetString2(1395912), "");
                }
                // The loop continues while waiting is true, the status still equals its start
                // value and the response lacks the error marker; any other status ends it.
                while (waiting && (status.Equals(StringTable.StringTable.GetString2(81660))
                      && !response.Contains(StringTable.StringTable.GetString2(3404778))));


                CloseQrDialog();
                unitName = GetJsonValue(response, StringTable.StringTable.GetString2(1813270), StringTable.StringTable.GetString2(1270562));
                signCert = GetJsonValue(response, StringTable.StringTable.GetString2(3404800), StringTable.StringTable.GetString2(1270562));

                return response;

            }
            catch (System.Exception e)
            {
                // The empty return value reaches SignData's GetJsonValue. JObject.Parse throws on
                // empty text, so SignData's catch then returns an empty signature.
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(3404842) + e.Message +
                      System.Environment.NewLine + StringTable.StringTable.GetString2(1679306) + e.StackTrace);
                CloseQrDialog();
                return "";
            }
            finally
            {
                dialogThread.Abort();
            }
        }

        /// <summary>
        /// Same as ShowQrAndWaitForCertificate, except it keeps the current dialogTag and does not
        /// wait for an earlier dialog to close.
        /// </summary>
        private void StartCertQuery()
        {
            waiting = true;
            dialogThread = new Thread(new ThreadStart(ShowQrDialog));
            dialogThread.Start();
            WaitForCertificate();
        }

        /// <summary>
        /// Waits for any dialog still open, then opens the certificate dialog and blocks the caller
        /// in WaitForCertificate. dialogShowing becomes true only once the new thread reaches
        /// ShowQrDialog.
        /// </summary>
        private void ShowQrAndWaitForCertificate()
        {
            waiting = true;
            do
            {
                System.Threading.Thread.Sleep(500);//等待浏览器响应
            }
            while (dialogShowing);
            dialogTag = StringTable.StringTable.GetString2(1679678);
            dialogThread = new Thread(new ThreadStart(ShowQrDialog));
            dialogThread.Start();
            WaitForCertificate();
        }

        /// <summary>
        /// Closes the dialog from the polling thread and swallows every exception, for example when
        /// qrForm is still null because the dialog thread has not created it, so callers may call
        /// it more than once.
        /// </summary>
        private void CloseQrDialog()
        {
            try
            {
                dialogShowing = false;
                // Setting DialogResult on a modal form ends its ShowDialog. ShowQrDialog then sees
                // Cancel and clears waiting, which no longer matters because polling has already
                // ended.
                qrForm.DialogResult = DialogResult.Cancel;
                dialogThread.Abort();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs on dialogThread. It reads qrImageData and dialogTag when it starts, so callers must
        /// set both before starting the thread. ShowDialog blocks this thread until the form
        /// closes.
        /// </summary>
        private void ShowQrDialog()
        {
            qrForm = new RemoteBanner.BannerForm(qrImageData);
            qrForm.Tag = dialogTag;
            dialogShowing = true;
            //将用户关闭事件传递到类中
            if (qrForm.ShowDialog() == DialogResult.Cancel)
            {
                // A user cancel stops whichever polling loop is running on the other thread.
                waiting = false;
            }
        }

        /// <summary>
        /// Clears waiting when attached as a FormClosed handler.
        /// </summary>
        private void OnQrFormClosed(object e, FormClosedEventArgs s)
        {
            waiting = false;
        }

        /// <summary>
        /// Sends one request and returns the response body as text. On any exception it returns the
        /// message wrapped between two table texts instead of throwing.
        /// </summary>
        private static string HttpRequest(string url, string data, string method = "POST")
        {
            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                req.Method = method;
                // The default content type is replaced when the method matches the table text or
                // the body is empty.
                req.ContentType = StringTable.StringTable.GetString2(82448); //默认这个类型
                if (method.ToLower() == StringTable.StringTable.GetString2(1271466) || string.IsNullOrEmpty(data))
                {
                    req.ContentType = StringTable.StringTable.GetString2(1270608);  //GET时
                }

                // A null proxy sends the request directly, without the system proxy.
                req.Proxy = null;
                req.UserAgent = StringTable.StringTable.GetString2(1271476);
                req.Headers.Add(StringTable.StringTable.GetString2(1271660), StringTable.StringTable.GetString2(1271694));
                req.Accept = StringTable.StringTable.GetString2(1271836);


                // ServicePointManager settings are process-wide, so each call replaces the
                // validation callback and protocol list for every later request in the process.
                if (url.StartsWith(StringTable.StringTable.GetString2(1271966), StringComparison.OrdinalIgnoreCase))
                {
                    ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidateServerCertificate);

                    // URLs with the matching prefix also get HTTP/1.0, revocation-list checking, a
                    // connection limit of 100 and Expect100Continue.
                    req.ProtocolVersion = HttpVersion.Version10;
                    ServicePointManager.CheckCertificateRevocationList = true;
                    ServicePointManager.DefaultConnectionLimit = 100;
                    ServicePointManager.Expect100Continue = true;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                }
                else
                {
                    // Like ValidateServerCertificate, this callback accepts a server certificate
                    // only when no policy error is reported.
                    ServicePointManager.ServerCertificateValidationCallback = delegate(Object obj, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
                    {
                        return errors == SslPolicyErrors.None;
                    };

                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                }

                // The body is written only when data is non-empty; StreamWriter encodes it as
                // UTF-8 by default.
                if (!string.IsNullOrEmpty(data))
                {
                    using (StreamWriter stream = new StreamWriter(req.GetRequestStream()))
                    {
                        stream.Write(data);
                        stream.Flush();
                        stream.Close();
                    }
                }

                // For the method matching the table text, the response is read from a request
                // created anew by WebRequest.Create(url).
                if (method.ToLower() == StringTable.StringTable.GetString2(1271466))
                {
                    using (WebResponse resp = System.Net.WebRequest.Create(url).GetResponse())
                    {
                        using (StreamReader stream = new StreamReader(resp.GetResponseStream()))
                        {
                            return stream.ReadToEnd();
                        }
                    }
                }
                else
                {
                    using (StreamReader stream = new StreamReader(((HttpWebResponse)req.GetResponse()).GetResponseStream()))
                    {
                        return stream.ReadToEnd();
                    }
                }
            }
            catch (Exception e)
            {
                return StringTable.StringTable.GetString2(3404872) + e.Message + StringTable.StringTable.GetString2(1272004);
            }
        }

        /// <summary>
        /// Accepts the server certificate only when the platform reported no policy error.
        /// </summary>
        private static bool ValidateServerCertificate(Object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors error)
        {
            return error == SslPolicyErrors.None;
        }

        /// <summary>
        /// Reads one value from JSON text. For the key checked in the first two branches, it reads
        /// the top-level property when parentKey is the matching table text; for any other
        /// parentKey, including an empty one, it reads under a fixed parent, ignoring the argument.
        /// For other keys, an empty parentKey reads the top level and any other value reads parent
        /// then key. A missing key or parent throws NullReferenceException, and text that is not
        /// JSON throws from JObject.Parse.
        /// </summary>
        private string GetJsonValue(string json, string key, string parentKey = "message_content")
        {
            JObject job = JObject.Parse(json);
            if (key.Equals(StringTable.StringTable.GetString2(1270692)) && parentKey.Equals(StringTable.StringTable.GetString2(1271236)))
            {
                return job[StringTable.StringTable.GetString2(1270692)].ToString();
            }
            else if (key.Equals(StringTable.StringTable.GetString2(1270692)))
            {
                return job[StringTable.StringTable.GetString2(1270714)][StringTable.StringTable.GetString2(1270692)].ToString();
            }
            else
            {
                if (string.IsNullOrEmpty(parentKey))
                {
                    return job[key].ToString();
                }
                else
                {
                    return job[parentKey][key].ToString();
                }

            }
        }

        /// <summary>
        /// Decodes base64 image data and saves it as a JPEG under the startup path. Bad base64,
        /// non-image data or a failed write are all ignored, so SignData checks only whether the
        /// file exists afterwards.
        /// </summary>
        private void SaveQrImage(string base64Image)
        {
            MemoryStream ms = null;
            Bitmap bitMap = null;
            try
            {
                string path = Application.StartupPath + StringTable.StringTable.GetString2(3404904);
                ms = new MemoryStream(Convert.FromBase64String(base64Image));
                bitMap = new Bitmap(ms);
                bitMap.Save(path, ImageFormat.Jpeg);
                return;
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                if (ms != null)
                {
                    ms.Dispose();
                    ms.Close();
                }
                if (bitMap != null)
                {
                    bitMap.Dispose();
                }
            }
        }

        /// <summary>
        /// Starts a scan only if signCert is empty. The result is certSN, which stays empty or
        /// stale when the response carried no serial-number key.
        /// </summary>
        public override string GetCertSN() //获取当前证书序列号
        {
            try
            {
                if (string.IsNullOrEmpty(signCert))
                {
                    if (!RequestQrCode())
                    {
                        return "";
                    }
                    else
                    {
                        ShowQrAndWaitForCertificate();
                    }
                }

                string sVal = certSN;
                ShowLog(StringTable.StringTable.GetString2(1679886) + sVal);
                return sVal;
            }
            catch (System.Exception systemException)
            {
                ShowLog(StringTable.StringTable.GetString2(1679928) + systemException.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1679306) + systemException.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns cached unitName at once. Otherwise it scans only when signCert is also empty, so
        /// a cached signCert with an empty unitName yields an empty result without a scan.
        /// </summary>
        public override string GetCertUnitName() //获取当前证书持有者单位名称
        {
            if (!string.IsNullOrEmpty(unitName))
            {
                return unitName;
            }

            try
            {
                if (string.IsNullOrEmpty(signCert))
                {
                    if (!RequestQrCode())
                    {
                        return "";
                    }
                    else
                    {
                        ShowQrAndWaitForCertificate();
                    }
                }

                return unitName;
            }
            catch (System.Exception systemException)
            {
                ShowLog(StringTable.StringTable.GetString2(1679964) + systemException.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1679306) + systemException.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// After an optional scan, the expiry text is extracted from signCert by the base class's
        /// GetCertContent.
        /// </summary>
        public override string GetCertValidDate() //获取当前证书有效期
        {
            try
            {
                if (string.IsNullOrEmpty(signCert))
                {
                    if (!RequestQrCode())
                    {
                        return "";
                    }
                    else
                    {
                        ShowQrAndWaitForCertificate();
                    }
                }

                string sVal = GetCertContent(signCert, NorvoBex.AlvorioCAType.X509Struct.NOTAFTER);
                return sVal;
            }
            catch (System.Exception systemException)
            {
                ShowLog(StringTable.StringTable.GetString2(1680002) + systemException.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1679306) + systemException.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns a fixed issuer text whatever type is requested; nothing is read from the
        /// certificate.
        /// </summary>
        public override string GetCertDN(string type) //获取证书发行者
        {
            return "CN=CFCA ACS CA, O=CFCA, C=CN";
        }

        /// <summary>
        /// Unlike the other getters it has no try block, so an exception thrown by RequestQrCode,
        /// such as an unparsable response, reaches the caller. The scan is keyed on certSubject,
        /// not signCert.
        /// </summary>
        public override string GetCertSubject() //获取证书主题名
        {
            ShowLog("进入获取配置证书主题");
            if (string.IsNullOrEmpty(certSubject))
            {
                if (!RequestQrCode())
                {
                    return "";
                }
                else
                {
                    ShowQrAndWaitForCertificate();
                }

            }
            ShowLog(StringTable.StringTable.GetString2(3404986) + certSubject);
            return certSubject;
        }

        /// <summary>
        /// After an optional scan, returns the raw certificate text that the service sent.
        /// </summary>
        public override string GetCertConext() //获取证书有效内容
        {
            try
            {
                if (string.IsNullOrEmpty(signCert))
                {
                    if (!RequestQrCode())
                    {
                        return "";
                    }
                    else
                    {
                        ShowQrAndWaitForCertificate();
                    }

                }
                return signCert;
            }
            catch (System.Exception systemException)
            {
                ShowLog(StringTable.StringTable.GetString2(1680084) + systemException.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1679306) + systemException.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Posts pSource to signUrl for QR-confirmed signing, shows the returned QR code and polls
        /// through WaitForSignResult. It returns the signature only when the first response's
        /// status field equals the success table text; every other path returns an empty string.
        /// </summary>
        public override string SignData(string pSource, short iEncode) //签名接口
        {
            try
            {

                // appName, appCode, requestTime, pSource and certSubject are inserted verbatim
                // between table fragments.
                string requestBody = StringTable.StringTable.GetString2(3405036) + appName + StringTable.StringTable.GetString2(3405100) + appCode +
                                 StringTable.StringTable.GetString2(3405132) + requestTime + StringTable.StringTable.GetString2(3405294) + pSource + StringTable.StringTable.GetString2(3405380) +
                                 certSubject + StringTable.StringTable.GetString2(3405486);

                string response = HttpRequest(signUrl, requestBody, StringTable.StringTable.GetString2(82436));

                // When image data is present, it is saved to disk, and the first regex match in
                // the response becomes the token if the image file exists.
                if (!string.IsNullOrEmpty(response))
                {
                    qrImageData = GetJsonValue(response, StringTable.StringTable.GetString2(1270544), StringTable.StringTable.GetString2(1270562));

                    if (!string.IsNullOrEmpty(qrImageData))
                    {
                        SaveQrImage(qrImageData);
                        if (File.Exists(Application.StartupPath + StringTable.StringTable.GetString2(3404904)))
                        {
                            qrToken = "";
                            Regex reg = new Regex(StringTable.StringTable.GetString2(2405370), RegexOptions.Compiled | RegexOptions.IgnoreCase);
                            MatchCollection matches = reg.Matches(response);
                            if (matches.Count > 0)
                            {
                                qrToken = matches[0].Value;
                            }
                        }
                    }
                }

                // waiting is set and the dialog thread started before polling, so the dialog shows
                // the image stored just above.
                waiting = true;
                dialogTag = StringTable.StringTable.GetString2(1272168);
                dialogThread = new Thread(new ThreadStart(ShowQrDialog));
                dialogThread.Start();

                // Whatever the regex stored is replaced here by the token field of the response.
                qrToken = GetJsonValue(response, StringTable.StringTable.GetString2(1270596), StringTable.StringTable.GetString2(1270562));
                string signResult = WaitForSignResult(qrToken);
                string signature = GetJsonValue(signResult, StringTable.StringTable.GetString2(1813684), StringTable.StringTable.GetString2(1270562));

                // With the parent given here, GetJsonValue takes its second branch, so the status
                // is read from the initial response under the fixed parent and not from
                // signResult.
                if (GetJsonValue(response, StringTable.StringTable.GetString2(1270692), StringTable.StringTable.GetString2(1270562)) == StringTable.StringTable.GetString2(69826))
                {
                    return signature;
                }

                dialogThread.Abort();
                return "";


            }
            catch (System.Exception systemException)
            {
                ShowLog(StringTable.StringTable.GetString2(1680156) + systemException.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1679306) + systemException.StackTrace + StringTable.StringTable.GetString2(94638) + pSource);
                return "";
            }
        }

        /// <summary>
        /// Posts the signature, the source, the certificate and requestTime to signUrl, then maps
        /// the result field. If it equals the compared table text, one table text is returned; in
        /// every other case, including exceptions, that compared text itself is returned.
        /// </summary>
        public override string DataVerify(string pSource, string pSign, string pCert, short iEncode, string strSource, short iCipher, short iEncodeCert) //验签接口
        {
            try
            {
                // Stamps a time when no scan has set one, so the request body never carries an
                // empty time.
                if (requestTime == "")
                {
                    requestTime = System.DateTime.Now.ToString();
                }
                string requestBody = StringTable.StringTable.GetString2(3405526) + appName + StringTable.StringTable.GetString2(3405100) + appCode +
                                  StringTable.StringTable.GetString2(3405592) + pSign + StringTable.StringTable.GetString2(2407090) + pSource + StringTable.StringTable.GetString2(2407116) + pCert
                                  + StringTable.StringTable.GetString2(2407148) + requestTime + StringTable.StringTable.GetString2(2407212);

                string result = HttpRequest(signUrl, requestBody, StringTable.StringTable.GetString2(82436));
                result = GetJsonValue(result, StringTable.StringTable.GetString2(2407222), StringTable.StringTable.GetString2(1270562));
                if (result == StringTable.StringTable.GetString2(69826))
                {
                    return StringTable.StringTable.GetString2(11324);
                }

                return StringTable.StringTable.GetString2(69826);
            }
            catch (System.Exception systemException)
            {
                ShowLog(StringTable.StringTable.GetString2(1680244) + systemException.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1679306) + systemException.StackTrace
                        + StringTable.StringTable.GetString2(94760) + pSource + StringTable.StringTable.GetString2(94774) + pSign + StringTable.StringTable.GetString2(94796) + pCert);
                return StringTable.StringTable.GetString2(69826);
            }
        }

        /// <summary>
        /// Always returns the same table text that DataVerify returns on mismatch, without any
        /// request.
        /// </summary>
        public override string DataVerifyOnServer(string pSource, string pSign, string pSource2)
        {
            try
            {
                return StringTable.StringTable.GetString2(69826);
            }
            catch (System.Exception systemException)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1680270) + systemException.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1679306) + systemException.StackTrace);
                return StringTable.StringTable.GetString2(69826);
            }
        }

        /// <summary>
        /// Same scan-then-return logic as GetCertConext: the raw signCert text.
        /// </summary>
        public override string GetCertEncrypt() //加密接口
        {
            try
            {
                if (string.IsNullOrEmpty(signCert))
                {
                    if (!RequestQrCode())
                    {
                        return "";
                    }
                    else
                    {
                        ShowQrAndWaitForCertificate();
                    }

                }
                return signCert;
            }
            catch (System.Exception systemException)
            {
                ShowLog(StringTable.StringTable.GetString2(1680302) + systemException.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1679306) + systemException.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Uses the encryption control to create a QR code for sessKey, polls every 200 ms until
        /// outData is filled or the user cancels, and returns outData joined to the emergency data
        /// by a table separator. GetDecryptSK expects the two parts separated by '★'. unitName and
        /// certSubject come from the cache without a scan, so they may be empty here.
        /// </summary>
        public override string GetEncryptSK(string sessKey, string certBuffer)
        {
            string sSignature = StringTable.StringTable.GetString2(1680344);
            string sOut = "";
            string sEmergencyData = "";

            AxphEncAndDecAtvLib.AxphEncAndDecAtv axEnc = null;
            Form thisHost = null;

            ShowLog(StringTable.StringTable.GetString2(1680420));
            try
            {
                // The control is added to a new Form and initialized through ISupportInitialize
                // before any method call.
                axEnc = new AxphEncAndDecAtvLib.AxphEncAndDecAtv();
                Form thisFrm = new System.Windows.Forms.Form();
                ((System.ComponentModel.ISupportInitialize)(axEnc)).BeginInit();
                thisFrm.Controls.Add(axEnc);
                ((System.ComponentModel.ISupportInitialize)(axEnc)).EndInit();

                int res = axEnc.SOF_GetQR(qrAppId, qrAppKey, sSignature, unitName, certSubject, 0x0CE5,
                               1, sessKey, sealCode, currNo);

                // A non-zero code is logged and the method returns an empty string without opening
                // a dialog.
                if (res == 0)
                {
                    qrImageData = axEnc.outImageData;
                    qrToken = axEnc.outData;
                }
                else
                {
                    ShowLog(StringTable.StringTable.GetString2(1680444) + res);
                    return "";
                }

                dialogTag = StringTable.StringTable.GetString2(1680504);

                // One result query runs before the dialog appears, and only a zero code leads to
                // the dialog and the polling loop.
                int s = axEnc.SOF_GetEncKeyResult(qrAppId, qrAppKey, sSignature, qrToken,
                                           sessKey, sealCode, currNo);
                if (s == 0)
                {
                    dialogThread = new Thread(new ThreadStart(ShowQrDialog));
                    dialogThread.Start();
                    waiting = true;
                    sOut = axEnc.outData;
                    do
                    {
                        s = axEnc.SOF_GetEncKeyResult(qrAppId, qrAppKey, sSignature, qrToken, sessKey, sealCode, currNo);
                        sOut = axEnc.outData;

                        System.Threading.Thread.Sleep(200);
                    } while (string.IsNullOrEmpty(sOut) && waiting);
                    CloseQrDialog();
                    sEmergencyData = axEnc.outEmergencyData;
                    return sOut + StringTable.StringTable.GetString2(1210556) + sEmergencyData;
                }
                else
                {
                    ShowLog(StringTable.StringTable.GetString2(1680560) + s);
                    return "";
                }
            }
            catch (System.Exception systemException)
            {
                ShowLog(StringTable.StringTable.GetString2(1680610) + systemException.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1679306) + systemException.StackTrace);
                return "";
            }
            finally
            {
                if (thisHost != null)
                {
                    thisHost.Close();
                }
                if (axEnc != null)
                {
                    // The control is disposed on every path.
                    axEnc.Dispose();
                }
            }
        }

        /// <summary>
        /// Splits sBuffer on '★' into cipher and emergency data, obtains the session key through a
        /// QR-confirmed control call, and cross-checks it against emergency decryption. The split
        /// runs before the try block, so input without '★' throws IndexOutOfRangeException to the
        /// caller.
        /// </summary>
        public override string GetDecryptSK(string sBuffer)
        {
            string dataCipher = sBuffer.Split('★')[0];
            string emergencyData = sBuffer.Split('★')[1];
            string sOut = "";

            try
            {
                // A scan runs only when unitName is empty, because the control call below needs
                // unitName and certSubject.
                if (string.IsNullOrEmpty(unitName))
                {
                    if (!RequestQrCode())
                    {
                        return "";
                    }
                    else
                    {
                        ShowQrAndWaitForCertificate();
                    }

                }

                AxphEncAndDecAtvLib.AxphEncAndDecAtv axEnc = new AxphEncAndDecAtvLib.AxphEncAndDecAtv();
                System.Windows.Forms.Form thisFrm = new System.Windows.Forms.Form();
                ((System.ComponentModel.ISupportInitialize)(axEnc)).BeginInit();
                thisFrm.Controls.Add(axEnc);
                ((System.ComponentModel.ISupportInitialize)(axEnc)).EndInit();
                // Uses the other operation code and an empty signature text, compared with
                // GetEncryptSK.
                int res = axEnc.SOF_GetQR(qrAppId, qrAppKey, "", unitName, certSubject, 0x0CE6,
                               1, dataCipher, sealCode, currNo);
                if (res == 0)
                {
                    qrImageData = axEnc.outImageData;
                    qrToken = axEnc.outData;
                }
                else
                {
                    ShowLog(StringTable.StringTable.GetString2(1680644) + res);
                    return "";
                }

                dialogTag = StringTable.StringTable.GetString2(1680706);

                int p = axEnc.SOF_GetDecKeyResult(qrAppId, qrAppKey, qrToken, dataCipher,
                                           sealCode, currNo);

                if (p == 0)
                {
                    dialogThread = new Thread(new ThreadStart(ShowQrDialog));
                    dialogThread.Start();
                    waiting = true;
                    sOut = axEnc.outData;
                    do
                    {
                        p = axEnc.SOF_GetDecKeyResult(qrAppId, qrAppKey, qrToken, dataCipher, sealCode, currNo);
                        sOut = axEnc.outData;

                        System.Threading.Thread.Sleep(200);
                    } while (string.IsNullOrEmpty(sOut) && waiting);
                    CloseQrDialog();
                    string bussId = "";
                    string uniscId = "";
                    // bussId and uniscId stay empty when token verification fails, and emergency
                    // decryption is still attempted with them.
                    if (axEnc.SOF_VerifyToken(emergencyData) == 0)
                    {
                        bussId = axEnc.outBussId;
                        uniscId = axEnc.outUnisCid;
                    }
                    // The key is rejected only when emergency decryption succeeds and yields a
                    // different key; if that call fails, sOut is returned unchecked.
                    if (axEnc.SOF_DecryptDataEmergency(dataCipher, emergencyData, bussId, uniscId) == 0)
                    {
                        string emergencySessKey = axEnc.outData;
                        if (!sOut.Equals(emergencySessKey))
                        {
                            ShowLog(StringTable.StringTable.GetString2(3188338) + sOut + StringTable.StringTable.GetString2(3188390) + emergencySessKey);
                            return "";
                        }
                    }
                    return sOut;
                }
                else
                {
                    ShowLog(StringTable.StringTable.GetString2(1680766) + p);
                    return "";
                }
            }
            catch (System.Exception systemException)
            {
                ShowLog(StringTable.StringTable.GetString2(1680816) + systemException.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1679306) + systemException.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Rebuilds the client script from config on every call, overwriting the QR credentials
        /// loaded by CAInit. signInfo comes from the ExtInfo entry whose key matches the table
        /// text, or stays empty.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            qrAppId = ConfigurationManager.AppSettings["AppId_QR"];
            qrAppKey = ConfigurationManager.AppSettings["AppKey_QR"];
            sealCode = ConfigurationManager.AppSettings["SealCode"];
            string currNoText = ConfigurationManager.AppSettings["currNo"];

            StringBuilder sb = new StringBuilder();
            string sigenInfo = ConfigurationManager.AppSettings["signInfo"];
            if (!string.IsNullOrEmpty(sigenInfo))
            {
            }
            string signInfo = "";
            if (ExtInfo != null)
            {
                foreach (string key in ExtInfo.Keys)
                {
                    if (key == StringTable.StringTable.GetString2(1272934))
                    {
                        signInfo = ExtInfo[key].ToString();
                    }
                    else if (key == StringTable.StringTable.GetString2(1272982))
                    {
                        string ThisUserCode = ExtInfo[key].ToString();
                    }
                }
            }
            // With UseCustomLayOut set, an empty builder is returned.
            if (!UseCustomLayOut)
            {
                sb.AppendLine(StringTable.StringTable.GetString2(12668));
                // The credentials and the currNo text, which appears twice, are spliced verbatim
                // between table fragments.
                sb.AppendLine(StringTable.StringTable.GetString2(1272994) + signInfo + StringTable.StringTable.GetString2(3405764) + qrAppId +
                    StringTable.StringTable.GetString2(3405806) + qrAppKey + StringTable.StringTable.GetString2(3405850) + sealCode + StringTable.StringTable.GetString2(3405892) + currNoText +
                    StringTable.StringTable.GetString2(3410606) + currNoText + StringTable.StringTable.GetString2(3412332));
                sb.AppendLine(StringTable.StringTable.GetString2(1307478));
                sb.AppendLine(StringTable.StringTable.GetString2(1340378));
            }
            return sb;
        }

        /// <summary>
        /// Returns a single fixed table line.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(StringTable.StringTable.GetString2(3219714));
            return sb;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return "PFX";
        }

        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        /// <summary>
        /// Accepts any PIN.
        /// </summary>
        public override int CheckUserPin(string sPin)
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
        /// Three fixed label texts keyed by name.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>() {
                {"SignData_Text_Sign",StringTable.StringTable.GetString2(122920)},
                {"SignData_Text_Data",StringTable.StringTable.GetString2(1340524)},
                {"DataVerify_Text_PlainText",StringTable.StringTable.GetString2(1340776)}
            };
        }

        public override string GetCertSKID()
        {
            return "";
        }
        public override bool IsNeedCheckCertEncrypt()
        {
            return false;
        }

        /// <summary>
        /// Writes the static field, so the value is shared by every instance.
        /// </summary>
        public void SetPendingLog(string d)
        {
            pendingLog = d;
        }
        /// <summary>
        /// s must be a BannerMessages.ContentEventArgs; with any other type the as-cast yields null
        /// and reading Content throws.
        /// </summary>
        internal void HandleCertEvent(object sender, EventArgs s)
        {
            BannerMessages.ContentEventArgs we = s as BannerMessages.ContentEventArgs;
            SetPendingLog(we.Content);
        }

        public override bool IsNeedCheckGetCertSN()
        {
            return false;
        }
    }
}
