/*
 * Implements a certificate-authority client on top of the CommonCA base by posting to a remote
 * HTTP API whose root comes from the BaseAPI app setting. Most operations follow one pattern: a
 * first POST returns a user id (stored in pidr) and a link key (stored in encryptLinkKey), a
 * background thread shows a modal form built from pidr and tagged with a page string, and the
 * calling thread polls a second endpoint with the link key until a result arrives, the form is
 * cancelled, or the server reports a non-zero ReturnCode. Certificate details parsed from the
 * polled response are cached in instance fields, and each getter runs the whole load only while
 * its own field is still empty. The fields carryOn, dlgIsOpen, mainform and dialogThread are
 * written both by the polling thread and by the dialog thread, and together they decide when a
 * poll stops and when the form closes.
 */
using System;
using System.Configuration;
using System.IO;
using System.Management;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;
using System.Threading;
using static NorvoBex.CABase;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Net;
using System.Net.Security;
using System.Text;
using PinEntryForm = QrCodeViewer.QrCodeForm;
using SignResultEventArgs = Events.PayloadEventArgs;
using Newtonsoft.Json.Linq;

namespace CertificateClient2
{
    class CaClient2 : NorvoBex.CommonCA
    {
        /// <summary>
        /// Read once when the class is first used. Each endpoint URL below ends in an empty "data="
        /// query value, while HttpPost sends the real payload in the request body.
        /// </summary>
        private static readonly string baseUrl = ConfigurationManager.AppSettings["BaseAPI"];
        private static readonly string getUserCertListApi = baseUrl + "api/v2/userCertList?data=";
        private static readonly string pinAuthenticationApi = baseUrl + "api/v2/pinAuthentication?data=";
        private static readonly string getCertItemInfoApi = baseUrl + "api/v2/certItemInfo?data=";
        private static readonly string signApi = baseUrl + "api/v2/sign?data=";
        private static readonly string hashSignApi = baseUrl + "api/v2/hashSign?data=";
        private static readonly string pkcs12ImportApi = baseUrl + "api/v2/pkcs12Import?data=";
        private static readonly string pkcs12ExportApi = baseUrl + "api/v2/pkcs12Export?data=";
        private static readonly string decryptApi = baseUrl + "api/v2/decrypt?data=";

        private string server_session = "";
        private string linkKey = "";
        /// <summary>
        /// Taken from Data.UserName of the most recent first-step response, and sent as the linkKey
        /// form value by every polling method.
        /// </summary>
        private string encryptLinkKey = "";
        /// <summary>
        /// Second comma-separated part of Data.UserId, passed to the form constructor so the dialog
        /// is shown for that user.
        /// </summary>
        private string pidr = "";
        /// <summary>
        /// This field and the next seven are filled by ClientCertInfo. The public getters treat an
        /// empty value as "not loaded yet" and start a fresh load.
        /// </summary>
        private string certSN = "";
        private string unitName = "";
        private string notAfter = "";
        private string certIssuer = "";
        private string certSubject = "";
        private string certName = "";
        private string certEncrypt = "";
        private string encryptCertValue = "";
        private string signResult = "";
        private string pageUrl = "";
        /// <summary>
        /// The polling loops keep going only while this is true. startPage clears it when the form
        /// returns Cancel, and ClientCertInfo clears it on an empty response.
        /// </summary>
        private bool carryOn = false;
        private X509Certificate2 cert;
        private Thread dialogThread;
        /// <summary>
        /// Set by startPage once the form exists and cleared only by closeDlg. ClientNotifyEvent
        /// waits on it so two dialogs are never opened from that path at the same time.
        /// </summary>
        private bool dlgIsOpen;
        PinEntryForm mainform;

        #region 公共接口

        #region 基础接口

        //CA厂商
        public override int CAType()
        {
            return 331;
        }

        //密码控件强度
        public override int CheckPinLevel()
        {
            return 1;
        }

        /// <summary>
        /// GetProgID returns this array instance itself, so callers share it rather than receive a
        /// copy.
        /// </summary>
        private static readonly string[] progID = new string[] { "ca10_Alvorio_FenriRix.CaClient2" };

        //添加控件类别
        public override string[] GetProgID()
        {
            return progID;
        }

        //CA控件初始化
        public override int CAInit(int i)
        {
            try
            {
                return 1;
            }
            catch (Exception e)
            {
                ShowLog("CA控件初始化错误:" + e.Message + System.Environment.NewLine + "错误内容:" + e.StackTrace);
                return 0;

            }
        }

        //关闭CA控件
        public override void CAClose()
        {
        }

        //获取证书介质序列号
        public override string GetDeviceNum()
        {
            return "";
        }

        //加载证书
        public override int CertInit(int i, string dd, string d2)
        {
            // The three arguments are not used. Success means GetLinkKey returned true and
            // ClientNotifyEvent returned. The boolean from the certificate poll inside it is not
            // passed on, and an exception thrown there ends in the catch below with 0.
            try
            {
                if (GetLinkKey())
                {
                    ClientNotifyEvent();
                    return 1;
                }
                return 0;

            }
            catch (Exception e)
            {
                ShowLog("加载证书出现错误:" + e.Message + System.Environment.NewLine + "错误内容:" + e.StackTrace);

                return 0;
            }
        }

        /// <summary>
        /// Posts "pid-base" to the user-certificate-list endpoint. An empty response gives false
        /// without parsing. This method has no try block, so a body that is not JSON, or a missing
        /// key, throws to the caller.
        /// </summary>
        private bool GetLinkKey()
        {
            linkKey = "";
            string response = HttpPost(getUserCertListApi, "pid-base");
            if (!string.IsNullOrEmpty(response))
            {
                if (!JSonValueByName(response, "ReturnCode").ToString().ToLower().Equals("0"))
                {
                    ShowLog("getUserInfo错误:" + response);
                    return false;
                }
                // Splits UserId on commas and keeps index 1, so "x,123" gives "123". A UserId
                // without a comma throws IndexOutOfRangeException.
                pidr = JSonValueByName(response, "Data", "UserId").Split(new char[] { ',' })[1];
                encryptLinkKey = JSonValueByName(response, "Data", "UserName");

                return true;
            }
            return false;
        }

        

        /// <summary>
        /// Polls the certificate-item endpoint once per second while the dialog is open. Each run
        /// of this method ends by closing the dialog and aborting its thread in the finally block,
        /// on every exit path.
        /// </summary>
        private bool ClientCertInfo()
        {
            string ReturnCode = "";
            string response = "";
            string ErrorCode = "";
            string data = "&linkKey=" + encryptLinkKey + "";
            try
            {
                do
                {
                    // The sleep comes before each request, so even the first request waits one
                    // second.
                    Thread.Sleep(1000);
                    response = HttpPost(getCertItemInfoApi, data);
                    // An empty response clears carryOn, but the parse on the next line then throws
                    // on the empty text, so the method leaves through the catch block, which
                    // closes the dialog and rethrows.
                    if (string.IsNullOrEmpty(response))
                    {
                        carryOn = false;
                    }
                    ReturnCode = JSonValueByName(response, "ReturnCode").ToString();
                    if (ReturnCode.Equals("0"))
                    {
                        ErrorCode = JSonValueByName(response, "Data", "ErrorCode");
                    }
                } while (carryOn && (ReturnCode.ToLower().Equals("0") && ErrorCode.Equals("1")));


                // Dismisses the form whether the loop ended with a result or by cancellation.
                // Closing the form makes startPage clear carryOn.
                closeDlg();
                if (!ReturnCode.Equals("0"))
                {
                    ShowLog("clientCertInfo请求失败:" + response);
                    return false;
                }
                certEncrypt = JSonValueByName(response, "Data", "CertItemValue");
                // The server's CertSN value is what GetCertEncrypt later returns. certSN itself is
                // taken from the parsed certificate below.
                encryptCertValue = JSonValueByName(response, "Data", "CertSN");

                certName = JSonValueByName(response, "Data", "CertName");
                certSubject = JSonValueByName(response, "Data", "CertSubject");

                // Builds the certificate from the UTF-8 bytes of the CertItemValue text. issuer,
                // expiry, CN and serial are then all read from this object rather than from the
                // JSON.
                cert = new X509Certificate2(Encoding.UTF8.GetBytes(certEncrypt));
                certIssuer = cert.Issuer;
                // NotAfter is given in local time and formatted as 14 digits, year first down to
                // seconds.
                notAfter = cert.NotAfter.ToString("yyyyMMddHHmmss");
                string subject = cert.Subject;
                // Takes the CN value up to the next comma. For "CN=Acme Ltd, O=X", pos is 0 and
                // pos2 is 11, so Substring(3, 8) gives "Acme Ltd". For "CN=Acme" there is no
                // comma, so Substring(3, 4) gives "Acme". With no "CN=" in the subject, pos is -1
                // and IndexOf throws.
                int pos = subject.IndexOf("CN=");
                int pos2 = subject.IndexOf(',', pos);
                if (pos2 == -1)
                {
                    unitName = subject.Substring(pos + 3, subject.Length - pos - 3);
                }
                else
                {
                    unitName = subject.Substring(pos + 3, pos2 - pos - 3);
                }
                certSN = cert.SerialNumber;
                return true;
            }
            catch (Exception)
            {
                closeDlg();
                throw;
            }
            finally
            {
                dialogThread.Abort();
            }
        }

        /// <summary>
        /// The parameter is not read. Polls the pin-authentication endpoint back to back with no
        /// delay until Data.SignValue is non-empty. It returns "" on a non-zero ReturnCode or on
        /// any exception, and the exception is only logged.
        /// </summary>
        private string SignMessageInfoNotify(string param)
        {
            string ReturnCode = "";
            string Data = "";
            string response = "";
            string Data1 = "";
            string data = "&linkKey=" + encryptLinkKey + "";
            try
            {
                do
                {
                    response = HttpPost(pinAuthenticationApi, data);
                    ReturnCode = JSonValueByName(response, "ReturnCode").ToString();
                    if (ReturnCode.Equals("0"))
                    {
                        // Data is an object, so ToString yields its JSON text, which
                        // JSonValueByName parses a second time to read SignValue.
                        Data = JSonValueByName(response, "Data");
                        Data1 = JSonValueByName(Data, "SignValue");
                    }
                } while (carryOn && (string.IsNullOrEmpty(Data1) && ReturnCode.Equals("0")));

                closeDlg();
                if (!ReturnCode.Equals("0"))
                {
                    ShowLog("SignMessageInfoNotify请求失败:" + response);
                    return "";
                }
                return Data1;
            }
            catch (Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "SignMessageInfoNotify未知异常:" + e.Message + System.Environment.NewLine + "错误内容:" + e.StackTrace);
                closeDlg();
                return "";
            }
            finally
            {
                dialogThread.Abort();
            }
        }

        /// <summary>
        /// Same polling shape as SignMessageInfoNotify, against the pkcs12 import endpoint. It
        /// returns Data.ContCert1 once that is non-empty, and "" on failure. GetEncryptSK uses it
        /// after opening the "_pid-exppk" dialog.
        /// </summary>
        private string pkcs12Import(string param)
        {
            string ReturnCode = "";
            string Data = "";
            string response = "";
            string ContCert = "";
            string data = "&linkKey=" + encryptLinkKey + "";
            try
            {
                do
                {
                    response = HttpPost(pkcs12ImportApi, data);
                    ReturnCode = JSonValueByName(response, "ReturnCode").ToString();
                    if (ReturnCode.Equals("0"))
                    {
                        Data = JSonValueByName(response, "Data");
                        ContCert = JSonValueByName(Data, "ContCert1");
                    }
                } while (carryOn && (string.IsNullOrEmpty(ContCert) && ReturnCode.Equals("0")));

                closeDlg();
                if (!ReturnCode.Equals("0"))
                {
                    ShowLog("SignMessageInfoNotify请求失败:" + response);
                    return "";
                }
                return ContCert;
            }
            catch (Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "SignMessageInfoNotify未知异常:" + e.Message + System.Environment.NewLine + "错误内容:" + e.StackTrace);
                closeDlg();
                return "";
            }
            finally
            {
                dialogThread.Abort();
            }
        }

        /// <summary>
        /// Polls the pkcs12 export endpoint until Data.ContCert2 is non-empty, but returns the
        /// whole Data JSON text rather than ContCert2 alone. GetDecryptSK parses ContCert2 and a
        /// nested ReturnCode out of that text.
        /// </summary>
        private string pkcs12Export(string param)
        {
            string ReturnCode = "";
            string Data = "";
            string response = "";
            string ContCert = "";
            string data = "&linkKey=" + encryptLinkKey + "";
            try
            {
                do
                {
                    response = HttpPost(pkcs12ExportApi, data);
                    ReturnCode = JSonValueByName(response, "ReturnCode").ToString();
                    if (ReturnCode.Equals("0"))
                    {
                        Data = JSonValueByName(response, "Data");
                        ContCert = JSonValueByName(Data, "ContCert2");
                    }
                } while (carryOn && (string.IsNullOrEmpty(ContCert) && ReturnCode.Equals("0")));

                closeDlg();
                if (!ReturnCode.Equals("0"))
                {
                    ShowLog("SignMessageInfoNotify请求失败:" + response);
                    return "";
                }
                return Data;
            }
            catch (Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "SignMessageInfoNotify未知异常:" + e.Message + System.Environment.NewLine + "错误内容:" + e.StackTrace);
                closeDlg();
                return "";
            }
            finally
            {
                dialogThread.Abort();
            }
        }

        /// <summary>
        /// Opens the dialog with whatever pageUrl was last set and starts the certificate poll. The
        /// poll's boolean result is discarded.
        /// </summary>
        private void execute()
        {
            carryOn = true;
            dialogThread = new Thread(startPage);
            dialogThread.Start();
            ClientCertInfo();
        }

        /// <summary>
        /// Sets carryOn first, then waits in 500 ms steps until any earlier dialog has been closed
        /// through closeDlg. The do-while sleeps at least once even when no dialog is open.
        /// </summary>
        private void ClientNotifyEvent()
        {
            carryOn = true;
            do
            {
                Thread.Sleep(500);
            } while (dlgIsOpen);
            // This page tag reaches the form through its Tag property and selects the
            // certificate-loading page. SignData, GetEncryptSK and GetDecryptSK set their own
            // tags.
            pageUrl = "_pid-base";
            dialogThread = new Thread(startPage);
            dialogThread.Start();
            ClientCertInfo();
        }

        //关闭弹出对话框
        private void closeDlg()
        {
            // Runs on the polling thread. Setting DialogResult on a modal form closes it, which
            // makes ShowDialog in startPage return Cancel. Any exception is swallowed, including
            // the one thrown when the dialog thread has not yet created mainform.
            try
            {
                dlgIsOpen = false;
                mainform.DialogResult = DialogResult.Cancel;
                dialogThread.Abort();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Body of dialogThread. It blocks in ShowDialog until the form closes, and on Cancel
        /// clears carryOn so the polling loop on the other thread stops after its current request.
        /// </summary>
        private void startPage()
        {
            mainform = new PinEntryForm(pidr);
            mainform.Tag = pageUrl;
            dlgIsOpen = true;
            if (mainform.ShowDialog() == DialogResult.Cancel)
            {
                carryOn = false;
            }
        }

        /// <summary>
        /// FormClosed handler shape. It clears carryOn so a running poll ends after its current
        /// round.
        /// </summary>
        private void onFormClosed(object sender, FormClosedEventArgs e)
        {
            carryOn = false;
        }

        /// <summary>
        /// Appends each character's code as uppercase hex with no padding. 'A' gives "41" and '\n'
        /// gives "A", so "A\n" yields "41A".
        /// </summary>
        private string GetHex(string s)
        {
            StringBuilder sb = new StringBuilder();
            string str = s;
            for (int i = 0; i < str.Length; i++)
            {
                char c = str[i];
                sb.Append(Convert.ToInt32(c).ToString("X"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Encodes with Encoding.Default, the system code page, so non-ASCII input hashes
        /// differently on machines with different code pages. The 32-byte SM3 digest comes back as
        /// 44 Base64 characters.
        /// </summary>
        private static string HashSM3(string strTmp)
        {
            byte[] input = System.Text.Encoding.Default.GetBytes(strTmp);
            Org.BouncyCastle.Crypto.Digests.SM3Digest s = new Org.BouncyCastle.Crypto.Digests.SM3Digest();
            s.BlockUpdate(input, 0, input.Length);
            byte[] b = new byte[s.GetDigestSize()];
            s.DoFinal(b, 0);
            return Convert.ToBase64String(b);
        }

        /// <summary>
        /// Every call resets process-wide ServicePointManager settings, which affect all
        /// HttpWebRequest use in the process. Any failure, including a non-success HTTP status that
        /// GetResponse raises as WebException, shows a message box and returns "". Callers treat ""
        /// as failure.
        /// </summary>
        private static string HttpPost(string requestAddress, string param)
        {
            try
            {
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidateServerCertificate);
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3;
                ServicePointManager.CheckCertificateRevocationList = true;
                ServicePointManager.DefaultConnectionLimit = 100000;
                ServicePointManager.Expect100Continue = true;
                // This assignment replaces the one four lines above, so TLS 1.0, 1.1 and 1.2 are
                // the protocols in effect.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                HttpWebRequest request = WebRequest.Create(requestAddress) as HttpWebRequest;
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                request.UserAgent = "Mozilla/4.0 (compatible; MSIE 8.0; Windows NT 6.2; Trident/6.0; MASMJS)";
                request.Headers.Add("Cache-Control", "no-cache");
                request.Accept = "*/*";
                request.Referer = requestAddress;
                // Forces HTTP/1.0 for the request. With that version, Expect100Continue set above
                // has no effect.
                request.ProtocolVersion = HttpVersion.Version10;

                // The body is written only for a non-empty param. An empty param sends a POST with
                // no body.
                if (!string.IsNullOrEmpty(param))
                {
                    using (StreamWriter writer = new StreamWriter(request.GetRequestStream()))
                    {
                        writer.Write(param);
                        writer.Flush();
                        writer.Close();
                    }
                }

                using (StreamReader reader = new StreamReader((request.GetResponse() as HttpWebResponse).GetResponseStream()))
                {
                    return reader.ReadToEnd();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("HTTP请求异常:" + e.Message + "");
                return "";
            }
        }

        private static bool ValidateServerCertificate(object obj, X509Certificate certificate, X509Chain chain, SslPolicyErrors error)
        {
            // Accepts a server certificate only when SslPolicyErrors is None, which matches the
            // default check.
            return error == SslPolicyErrors.None;
        }

        //获取JSON数据
        private string JSonValueByName(string jsonStr, string jsonName, string jsonName1 = "", string jsonName2 = "", string jsonName3 = "", string jsonName4 = "")
        {
            // Parses the whole text on every call. One name reads a top-level value, two names
            // read one level down, and three names read two levels down. A missing key makes the
            // indexer return null, and ToString then throws NullReferenceException. An object
            // value comes back as its JSON text, which is why callers can pass a returned "Data"
            // string back in.
            JObject result = JObject.Parse(jsonStr);
            if (string.IsNullOrEmpty(jsonName1))
            {
                return result[jsonName].ToString();
            }
            else
            {
                if (!string.IsNullOrEmpty(jsonName2))
                {
                    return result[jsonName][jsonName1][jsonName2].ToString();
                }
                else if (!string.IsNullOrEmpty(jsonName3))
                {
                    return result[jsonName][jsonName1][jsonName2][jsonName3].ToString();
                }
                else
                {
                    return result[jsonName][jsonName1].ToString();
                }
            }
        }

        //获取证书序列号
        public override string GetCertSN()
        {
            // The lazy-load pattern shared by the getters below: when the cached field is empty,
            // fetch a new link key, run the dialog-and-poll load, then return whatever the field
            // holds. A cancelled dialog leaves the field empty and returns "".
            try
            {
                if (string.IsNullOrEmpty(certSN))
                {
                    if (!GetLinkKey())
                    {
                        return "";
                    }
                    ClientNotifyEvent();
                }
                return certSN;
            }
            catch (Exception e)
            {
                ShowLog("获取证书序列号出现错误:" + e.Message + System.Environment.NewLine + "错误内容:" + e.StackTrace);
                WriteLog(NorvoBex.CABase.LogLevel.Error, "获取证书序列号出现错误:" + e.Message + System.Environment.NewLine + "错误内容:" + e.StackTrace);
                return "";
            }
        }

        //获取证书公司名称
        public override string GetCertUnitName()
        {
            try
            {
                if (string.IsNullOrEmpty(unitName))
                {
                    if (!GetLinkKey())
                    {
                        return "";
                    }
                    ClientNotifyEvent();
                }
                return unitName;
            }
            catch (Exception e)
            {
                ShowLog("获取证书公司名称增加出现错误:" + e.Message + System.Environment.NewLine + "错误内容:" + e.StackTrace);
                WriteLog(NorvoBex.CABase.LogLevel.Error, "获取证书公司名称增加出现错误:" + e.Message + System.Environment.NewLine + "错误内容:" + e.StackTrace);
                return "";
            }
        }

        //获取证书过期时间
        public override string GetCertValidDate()
        {
            try
            {
                if (string.IsNullOrEmpty(notAfter))
                {
                    if (!GetLinkKey())
                    {
                        return "";
                    }
                    ClientNotifyEvent();
                }
                return notAfter;
            }
            catch (Exception e)
            {
                ShowLog("获取证书时间增加出现错误:" + e.Message + System.Environment.NewLine + "错误内容:" + e.StackTrace);
                WriteLog(NorvoBex.CABase.LogLevel.Error, "获取证书时间增加出现错误:" + e.Message + System.Environment.NewLine + "错误内容:" + e.StackTrace);
                return "";
            }
        }

        //获取证书持有者-颁发者
        public override string GetCertDN(string type)
        {
            try
            {
                // The type argument is not read. Issuer and subject requests both return the
                // issuer.
                if (string.IsNullOrEmpty(certIssuer))
                {
                    if (!GetLinkKey())
                    {
                        return "";
                    }
                    ClientNotifyEvent();
                }
                return certIssuer;
            }
            catch (Exception e)
            {
                ShowLog("获取证书时间增加出现错误:" + e.Message + System.Environment.NewLine + "错误内容:" + e.StackTrace);
                WriteLog(NorvoBex.CABase.LogLevel.Error, "获取证书时间增加出现错误:" + e.Message + System.Environment.NewLine + "错误内容:" + e.StackTrace);
                return "";
            }
        }

        //获取证书持有者-使用者
        public override string GetCertSubject()
        {
            // Does not trigger a load. Before any load this returns " (Sign)-@".
            return " (Sign)-" + certSubject + "@" + certName + "";
        }

        //获取证书公钥
        public override string GetCertConext()
        {
            try
            {
                if (string.IsNullOrEmpty(certEncrypt))
                {
                    if (!GetLinkKey())
                    {
                        return "";
                    }
                    ClientNotifyEvent();
                }
                return certEncrypt;
            }
            catch (Exception e)
            {
                ShowLog("获取证书公钥增加出现错误:" + e.Message + System.Environment.NewLine + "错误内容:" + e.StackTrace);
                WriteLog(NorvoBex.CABase.LogLevel.Error, "获取证书公钥增加出现错误:" + e.Message + System.Environment.NewLine + "错误内容:" + e.StackTrace);
                return "";
            }
        }

        /******电子签名******
         * 签名私钥(如证书签名源文为"abcd",签名值为:306C022026012764CC19F38E6C874011887EBC2FE88507D1F73BCD237C4DDAEE5B892FBB0220DF3556BBB8FE96AD33D2B3396B6E43E2728BBFB7A54456CE906EE34E6A6ED01)，
         * 则传入abcd，传出306C022026012764CC19F38E6C874011887EBC2FE88507D1F73BCD237C4DDAEE5B892FBB0220DF3556BBB8FE96AD33D2B3396B6E43E2728BBFB7A54456CE906EE34E6A6ED01
         */
        public override string SignData(string data, short withOriginalData)
        {
            try
            {
                // withOriginalData is not read. The text is sent as Base64 of its UTF-8 bytes
                // inside an underscore-separated key-value request string.
                data = EpSignature.epsignature.utils.Base64Util.encode(Encoding.UTF8.GetBytes(data));
                var requestData = "pid-base_linkKey-" + linkKey + "_data-" + data + "";
                string Data1 = HttpPost(signApi, requestData);
                if (!string.IsNullOrEmpty(Data1))
                {
                    if (!JSonValueByName(Data1, "ReturnCode").ToString().Equals("0"))
                    {
                        ShowLog("签名请求失败:" + Data1);
                        return "";
                    }
                    // The sign response supplies the user id and link key that the
                    // pin-authentication poll below uses, replacing those from any earlier load.
                    pidr = JSonValueByName(Data1, "Data", "UserId").Split(new char[] { ',' })[1];
                    encryptLinkKey = JSonValueByName(Data1, "Data", "UserName");
                }
                else
                {
                    return "";
                }

                carryOn = true;
                pageUrl = "_pid-sign";
                dialogThread = new Thread(startPage);
                dialogThread.Start();
                // This local shadows the signResult field, which is left unchanged.
                string signResult = SignMessageInfoNotify(encryptLinkKey);
                if (string.IsNullOrEmpty(signResult))
                {
                    return "";
                }
                dialogThread.Abort();
                return signResult;
            }
            catch (Exception e)
            {
                ShowLog("签名出现错误:" + e.Message + System.Environment.NewLine + "错误内容:" + e.StackTrace + "当前部分需要签的源文:" + data);
                return "";
            }
        }

        //数据验证
        public override string DataVerify(string dig, string index1, string index2, short length1, string cert, short type, short msgId)
        {
            try
            {
                // Returns "0" when both ReturnCode is "0" and Data.ResultType is "1", and "1" in
                // every other case, including an empty response, whose parse throws into the
                // catch. Only dig and index2 are sent; index2 goes out under the label index1.
                dig = EpSignature.epsignature.utils.Base64Util.encode(Encoding.UTF8.GetBytes(dig));
                string requestData = "pid-sign_index1-" + index2 + "_data-" + dig + "";
                string Data1 = HttpPost(hashSignApi, requestData);
                if (JSonValueByName(Data1, "ReturnCode").ToString().Equals("0") && JSonValueByName(Data1, "Data", "ResultType").ToString().Equals("1"))
                {
                    return "0";
                }
                ShowLog("验签结果:" + Data1);
                return "1";
            }
            catch (Exception e)
            {
                ShowLog("验证数据增加出现错误:" + e.Message + System.Environment.NewLine + "错误内容:" + e.StackTrace + "验签数据:" + dig + "" + "" + index1 + "" + index2);
                return "1";
            }
        }

        public override string DataVerifyOnServer(string dig, string index1, string index2)
        {
            try
            {
                // Always reports "1", which DataVerify also uses for a failed check.
                return "1";
            }
            catch (Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "服务端验证数据增加出现错误:" + e.Message + System.Environment.NewLine + "错误内容:" + e.StackTrace);
                return "1";
            }
        }

        //获取制证公钥(用于数字信封)
        public override string GetCertEncrypt()
        {
            try
            {
                if (string.IsNullOrEmpty(encryptCertValue))
                {
                    if (!GetLinkKey())
                    {
                        return "";
                    }
                    ClientNotifyEvent();
                }
                return encryptCertValue;
            }
            catch (Exception e)
            {
                ShowLog("获取证书公钥增加出现错误:" + e.Message + System.Environment.NewLine + "错误内容:" + e.StackTrace);
                WriteLog(NorvoBex.CABase.LogLevel.Error, "获取证书公钥增加出现错误:" + e.Message + System.Environment.NewLine + "错误内容:" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Takes one of two paths depending on whether path names an existing file. With a file, it
        /// reads the certificate, sends its serial number together with dig to the pkcs12 import
        /// endpoint, and returns Data.ContCert1 directly, with no dialog. Without a file, it posts
        /// dig to the export endpoint to obtain a user id and link key, then shows the "_pid-exppk"
        /// dialog and polls the import endpoint for ContCert1.
        /// </summary>
        public override string GetEncryptSK(string dig, string path)
        {
            string ContCert = "";
            if (System.IO.File.Exists(path))
            {
                ShowLog("A:");
                // Strips the PEM header and footer lines and the CRLF line breaks, so only the
                // Base64 body is passed to the certificate constructor.
                string enCertEncrypt = System.IO.File.ReadAllText(path).Replace(@"-----BEGIN CERTIFICATE-----", "").Replace(@"-----END CERTIFICATE-----", "").Replace("\r\n", "");
                enCertEncrypt = enCertEncrypt.Replace("\n\r", "");
                enCertEncrypt = enCertEncrypt.Replace("\r\n", "");
                try
                {
                    X509Certificate2 cert1 = new X509Certificate2(Encoding.UTF8.GetBytes(enCertEncrypt));
                    string certSN1 = cert1.SerialNumber;
                    string requestData = "pid-cai3kldmfsslfemdfl2lfalf_data-" + dig + "_index-" + certSN1 + "";
                    string Data1 = HttpPost(pkcs12ImportApi, requestData);
                    if (!string.IsNullOrEmpty(Data1))
                    {
                        if (!JSonValueByName(Data1, "ReturnCode").ToString().Equals("0"))
                        {
                            MessageBox.Show("HTTP请求异常:" + Data1);
                            return "";
                        }
                        ContCert = JSonValueByName(Data1, "Data", "ContCert1");
                    }
                    else
                    {
                        return "";
                    }

                }
                catch (Exception e)
                {
                    ShowLog("结果:" + e.Message + System.Environment.NewLine + "错误内容:" + e.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("B:");
                try
                {
                    string requestData = "pid-cai3kldmfsslfemdfl2lfalf_data-" + dig + "";
                    string Data1 = HttpPost(pkcs12ExportApi, requestData);
                    if (!string.IsNullOrEmpty(Data1))
                    {
                        if (!JSonValueByName(Data1, "ReturnCode").ToString().Equals("0"))
                        {
                            ShowLog("HTTP请求异常:" + Data1);
                            return "";
                        }
                        pidr = JSonValueByName(Data1, "Data", "UserId").Split(new char[] { ',' })[1];
                        encryptLinkKey = JSonValueByName(Data1, "Data", "UserName");
                    }
                    else
                    {
                        return "";
                    }

                    carryOn = true;
                    pageUrl = "_pid-exppk";
                    dialogThread = new Thread(startPage);
                    dialogThread.Start();
                    string contCert = pkcs12Import(encryptLinkKey);
                    if (string.IsNullOrEmpty(contCert))
                    {
                        return "";
                    }
                    dialogThread.Abort();
                    return contCert;
                }
                catch (Exception e)
                {
                    ShowLog("Exception:" + e.Message + System.Environment.NewLine + "错误内容:" + e.StackTrace);
                    return "";
                }
            }
            // Reached only through the file path after a successful import response.
            return ContCert;
        }

        /// <summary>
        /// Posts dig to the decrypt endpoint to get a user id and link key, then shows the
        /// "_pid-imppk" dialog and polls the export endpoint. pkcs12Export hands back the whole
        /// Data JSON, so the nested ReturnCode and ContCert2 are read from that text here.
        /// </summary>
        public override string GetDecryptSK(string dig)
        {
            try
            {
                string requestData = "pid-cai3kldmfsslfemdfl2lfa_data-" + dig + "";
                string Data1 = HttpPost(decryptApi, requestData);
                if (!string.IsNullOrEmpty(Data1))
                {
                    if (!JSonValueByName(Data1, "ReturnCode").ToString().Equals("0"))
                    {
                        ShowLog("HTTP请求异常:" + Data1);
                        return "";
                    }
                    pidr = JSonValueByName(Data1, "Data", "UserId").Split(new char[] { ',' })[1];
                    encryptLinkKey = JSonValueByName(Data1, "Data", "UserName");
                }
                else
                {
                    return "";
                }

                carryOn = true;
                pageUrl = "_pid-imppk";
                dialogThread = new Thread(startPage);
                dialogThread.Start();
                string Data = pkcs12Export(encryptLinkKey);
                if (string.IsNullOrEmpty(Data))
                {
                    return "";
                }
                // A nested ReturnCode of "580204" inside Data ends the call with "". Any other
                // value falls through to reading ContCert2, which throws into the catch if the key
                // is absent.
                if (JSonValueByName(Data, "ReturnCode").ToString().Equals("580204"))
                {
                    return "";
                }
                string Data2 = JSonValueByName(Data, "ContCert2");
                dialogThread.Abort();
                return Data2;
            }
            catch (Exception e)
            {
                ShowLog("签名出现错误:" + e.Message + System.Environment.NewLine + "错误内容:" + e.StackTrace + "当前部分需要签的源文:" + dig);
                return "";
            }
        }

        //标签解析
        public override StringBuilder EpClientJS()
        {
            // Only the SignedInfo entry of ExtInfo is kept. The CertFilter and Base64OriText
            // values are converted to strings and then dropped.
            StringBuilder b = new StringBuilder();
            string sigInfo = "";
            if (this.ExtInfo != null)
            {
                foreach (string key in this.ExtInfo.Keys)
                {
                    if (key == "SignedInfo")
                    {
                        sigInfo = this.ExtInfo[key].ToString();
                    }
                    else if (key == "CertFilter")
                    {
                        this.ExtInfo[key].ToString();
                    }
                    else if (key == "Base64OriText")
                    {
                        this.ExtInfo[key].ToString();
                    }
                }
            }

            // Unless a custom layout is in use, emits a script block that defines
            // LocalEpSignForJs, which returns the escaped SignedInfo text as a single-quoted
            // string literal. With a custom layout the builder comes back empty.
            if (!this.UseCustomLayOut)
            {
                b.AppendLine("<script type=\"text/javascript\">");

                b.AppendLine("function LocalEpSignForJs(){	return '" + JsStringEncode(sigInfo) + "';");

                b.AppendLine("}");

                b.AppendLine("");

                b.AppendLine("</script>");

            }

            return b;
        }

        private static string JsStringEncode(string s)
        {
            StringBuilder sb = new StringBuilder(s.Length);
            foreach (char c in s)
            {
                if (c < 0x20 || c == '\'' || c == '"' || c == '\\' || c == '<' || c == '>' || c == '&' || c == '\u2028' || c == '\u2029')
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

        //标签解析
        public override StringBuilder EpClientObj()
        {
            StringBuilder b = new StringBuilder();
            return b;
        }

        //标签解析
        public override string EpClientAxdName()
        {
            return "";
        }

        //标签解析
        public override string ZhengShuType()
        {
            return "1";
        }

        //标签解析
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder b = new StringBuilder();
            return b;
        }

        //检查用户口令
        public override int CheckUserPin(string pin)
        {
            return 1;
        }

        /***证书类型***
        * 
        * */
        public override int GetCerType()
        {
            return 1;
        }

        //检查运行环境是否安全
        public override bool NeedRootCheck()
        {
            return false;
        }

        //控件闲时检查界面字段
        public override Dictionary<string, string> T_SignInfo()
        {
            // Builds a new dictionary on each call, so callers may change it without affecting
            // later calls.
            return new Dictionary<string, string>()
            {
                { "Message", "与银行签名控件通讯异常" },
                { "URL", "#" },
                { "TokenStr", "" },
            };
        }

        //获取SKID
        //X509v3 Subject Key Identifier: 
        public override string GetCertSKID()
        {
            return "";
        }

        //是否需要检查 证书公钥   控件数据
        public override bool IsNeedCheckCertEncrypt()
        {
            return false;
        }

        public void SetSignResult(string result)
        {
            signResult = result;
        }

        /// <summary>
        /// Uses an "as" cast, so event args of any other type leave eventArgs null, and the next
        /// line then throws NullReferenceException.
        /// </summary>
        internal void OnSignResultReceived(object sender, EventArgs e)
        {
            SignResultEventArgs eventArgs = e as SignResultEventArgs;
            SetSignResult(eventArgs.GetPayload());
        }

        //检查证书Encrypt与SignWay设置
        public override bool IsNeedCheckGetCertSN()
        {
            return false;
        }
        #endregion

        #region v8
        #endregion
        #endregion
    }
}
