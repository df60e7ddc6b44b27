/*
 * Implements a QR-code certificate provider that sends JSON over a WebSocket to a local service on
 * port 16088 and shows a Windows Forms dialog for the user to scan. Each service call opens a new
 * WebSocket and sends one request, then blocks the calling thread until the OnMessage handler
 * fills a local string. Reading certificate details starts a scan when none is held: Getimage
 * fetches a QR image, and open shows it on a separate thread while Lunxun polls the service each
 * second until the scanned certificate lands in entity. SignData follows the same pattern with the
 * caller's data and keeps the signing certificate in signcert, which DataVerify later sends for
 * verification. EpClientJS emits a browser-side script that repeats these flows through a SecX
 * object.
 */
using NorvoBex;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Security.Cryptography.X509Certificates;
using WebSocketSharp;
using Newtonsoft.Json.Linq;

namespace NorvoBex.ZALBEVAN
{
    /// <summary>
    /// Holds per-instance scan state: entity and signcert persist across calls, so one instance
    /// reuses a scanned certificate for later queries instead of showing another QR code.
    /// </summary>
    class ZALBEVANImp : CommonCA
    {
        /// <summary>
        /// Set true by the form thread just before ShowDialog and false by closeQRCodeForm; open
        /// waits in a loop while it is true so two dialogs from open do not overlap.
        /// </summary>
        bool isFormOpen;

        private System.Security.Cryptography.X509Certificates.X509Certificate2 certInfo;
        //中国电信扫码
        string[] ProgIDS = { "PkiAtv.pkiAtvNew.1" };
        private bool runScan;
        /// <summary>
        /// Bare base64 PNG data of the current QR code, with the data-URI prefix already removed,
        /// handed to Form1 when the dialog thread starts.
        /// </summary>
        private string qrimage = "";
        /// <summary>
        /// Created on the dialog thread by openQRCodeForm but closed from the polling thread by
        /// closeQRCodeForm, so it stays null until the dialog thread has run.
        /// </summary>
        Form1 frm = null;
        /// <summary>
        /// The thread that runs openQRCodeForm; it is replaced on every open or SignData and
        /// aborted once polling ends.
        /// </summary>
        Thread newThread = null;
        /// <summary>
        /// Certificate text returned by the service after a scan; empty means no scan has completed
        /// yet, which makes the getters start one. Every SOF_GetCertInfo request sends this value.
        /// </summary>
        private string entity = "";
        /// <summary>
        /// Certificate captured while polling during SignData; cleared at the start of each
        /// SignData and sent by DataVerify.
        /// </summary>
        private string signcert = "";
        /// <summary>
        /// Status text copied into the dialog's Tag when openQRCodeForm runs, so it must be set
        /// before the dialog thread starts.
        /// </summary>
        private string QRstatus = "请扫描二维码";

        public override int CAType()
        {
            return 409;
        }
        public override int CheckPinLevel()
        {
            return 1;
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Returns 1 without any setup, because each method creates its own WebSocket to the local
        /// service when it needs one.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("中国电信ca扫码驱动初始化异常：" + ex.Message + Environment.NewLine + "中国电信ca扫码错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Nothing to release: no connection or handle is kept in fields between calls.
        /// </summary>
        public override void CAClose()
        {

        }
        /// <summary>
        /// Sends the same certificate-info request as GetCertSN (type 2) about entity. Unlike
        /// GetCertSN it starts no scan when entity is empty and has no try/catch, so connection or
        /// parse exceptions reach the caller.
        /// </summary>
        public override string GetDeviceNum()
        {

            int infoType = 2;
            string jsonData = "";

            string certInfo="";
            // With entity "ABC" the request is
            // {"name":"SOF_GetCertInfo","id":2,"cert":"ABC","type":2}.
            string reqData = "{\"name\":\"SOF_GetCertInfo\",\"id\":2,\"cert\":\"" + entity
                     + "\",\"type\":" + infoType.ToString() + "}";

            WebSocket client = new WebSocket("ws://127.0.0.1:16088");
            // The handler runs on the WebSocket library's receive thread and only stores the raw
            // reply; the loop below reads the captured variable to detect it.
            client.OnMessage += (sender, e) =>
            {
                jsonData = e.Data;
            };
            client.Connect();

            client.Send(reqData);

            // Checks every 50 ms and returns only after the first non-empty message has arrived;
            // the same wait pattern appears in every service call here.
            while (string.IsNullOrEmpty(jsonData))
                Thread.Sleep(50);

            JObject jsonResult = JObject.Parse(jsonData);
            // A reply without certInfo yields an empty string rather than an exception.
            if (jsonResult["certInfo"] != null)
            {
                certInfo = jsonResult["certInfo"].ToString();
            }
            return certInfo;
        }
        /// <summary>
        /// Returns 1 once a certificate is held or once open has returned after a scan, whatever
        /// the polling result. Returns 0 only when the QR request reports an error or something
        /// throws, which is logged.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // A certificate from an earlier scan short-circuits, so a second CertInit on the
                // same instance shows no QR code.
                if (!string.IsNullOrEmpty(entity))
                    return 1;
                if (Getimage())
                {
                    open();
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                ShowLog("中国电信ca扫码证书初始化异常：" + ex.Message + Environment.NewLine + "中国电信ca扫码错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Requests a signing QR code over fixed sample data so that scanning it makes the service
        /// hand back the user's certificate. On an errCode other than "0" it logs errMsg and
        /// returns false; otherwise it stores the image in qrimage for open to display.
        /// </summary>
        private bool Getimage()
        {
            string jsonData = "";
            //二维码生成
            string isHashFlag = "1"; //1；表示直接ca签名 0：表示先原文摘要，在ca签名
            string haserMethod = "SM3";//摘要方式 

            // dataList is sent as a JSON string that holds an array, so the inner object's quotes
            // are escaped; the finished request ends in ...,"dataList":"[{\"index\":\"1\",...}]"}.
            string reqData1 = "{\"name\":\"SOF_GetSignQrCodeEx\",\"id\":2,\"isHashFlag\":" + (string.Format("{0}", isHashFlag))
                       + ",\"hashMethod\":\"" + haserMethod + "\",\"dataList\":\"[";
            string reqData2 = "{\\\"index\\\":\\\"1\\\",\\\"inData\\\":\\\"MTIzNDU2Nzg=\\\",\\\"isHashFlag\\\":0,\\\"hashMethod\\\":\\\"SM3\\\"}";
            string reqData = reqData1 + reqData2;
            reqData = reqData + "]\"}";
            WebSocket clientCall = new WebSocket("ws://127.0.0.1:16088");
            clientCall.OnMessage += (sender, e) =>
            {
                jsonData = e.Data;
            };
            clientCall.Connect();

            clientCall.Send(reqData);

            while (string.IsNullOrEmpty(jsonData))
                Thread.Sleep(50);

            JObject result = JObject.Parse(jsonData);
            // errCode and errMsg are read through the indexer, so a reply missing either throws
            // here; callers with a try/catch turn that into their failure value.
            string bvalue0 = result["errCode"].ToString();
            string bvalue1 = result["errMsg"].ToString();
            if (!bvalue0.ToLower().Equals("0"))
            {
                ShowLog("二维码请求失败，返回结果：" + bvalue1);
                return false;
            }

            qrimage = result["qrCode"].ToString();
            // Strips the data-URI prefix so Form1 gets bare base64 PNG data; a reply without the
            // prefix passes through unchanged.
            qrimage = qrimage.Replace("data:image/png;base64,", "");
            return true;
        }
        //二维码轮询住方法*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-**--*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*
        bool Lunxun()
        {
            // Runs on the thread that called open while the dialog runs on newThread. Returns true
            // once the service reports errCode "0", and false if any poll throws.
            string bvalue0 = "";
            string bvalue1 = "";

            try
            {
                // Sleeps one second before every poll, so even a finished scan takes at least a
                // second. The loop ends only on errCode "0", and certData is copied into entity
                // whenever a reply carries it.
                do
                {
                    Thread.Sleep(1000);
                    bvalue1 = ClientRequest();
                    JObject result = JObject.Parse(bvalue1);
                    bvalue0 = result["errCode"].ToString();
                    bvalue1 = result["errMsg"].ToString();
                    if (result["certData"] != null)
                    {
                        entity = result["certData"].ToString();
                    }

                } while (!bvalue0.ToLower().Equals("0"));
                // Closing the dialog here lets ShowDialog return on the form thread and clears
                // isFormOpen, so the next open does not wait.
                closeQRCodeForm();
                if (!bvalue0.Equals("0"))
                {
                    ShowLog("二维码轮询发生异常，错误返回：" + bvalue1);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                // An empty string from ClientRequest makes JObject.Parse throw, which lands here
                // and ends polling with false.
                return false;
            }
            finally
            {
                // Aborting the form thread in finally also ends it when an exception skipped
                // closeQRCodeForm.
                newThread.Abort();
            }

        }
        /// <summary>
        /// Same one-second polling loop as Lunxun, but it keeps signValueList and certData from the
        /// replies. Returns the last signValueList text seen; on an exception it logs, closes the
        /// dialog and returns an empty string.
        /// </summary>
        string LunxunSign()
        {
            string bvalue0 = "";
            string bvalue1 = "";
            string signvalue = "";


            try
            {
                do
                {
                    Thread.Sleep(1000);
                    bvalue1 = ClientRequest();
                    JObject result = JObject.Parse(bvalue1);
                    bvalue0 = result["errCode"].ToString();
                    bvalue1 = result["errMsg"].ToString();
                    // Both values are overwritten only when present, so a value from an earlier
                    // poll survives a later reply that omits the field.
                    if (result["signValueList"] != null)
                    {
                        signvalue = result["signValueList"].ToString();
                    }

                    if (result["certData"] != null)
                    {
                        signcert = result["certData"].ToString();
                    }

                } while (!bvalue0.ToLower().Equals("0"));
                closeQRCodeForm();

                if (!bvalue0.Equals("0"))
                {
                    ShowLog("二维码轮询发生异常，错误返回：" + bvalue1);
                    return "";
                }
                // This can still be empty if no reply carried signValueList; SignData treats an
                // empty result as failure.
                return signvalue;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "中国电信ca扫码扫码信息异常：" + ex.Message + Environment.NewLine + "中国电信ca扫码错误堆栈为：" + ex.StackTrace);
                closeQRCodeForm();
                return "";
            }
            finally
            {
                newThread.Abort();
            }

        }
        /// <summary>
        /// Waits in 500 ms steps until any earlier dialog has closed, then shows the QR dialog on a
        /// new thread and blocks the caller inside Lunxun until polling ends. Lunxun's result is
        /// discarded, so a failed poll simply leaves entity as it was.
        /// </summary>
        private void open()
        {
            runScan = true;
            do
            {
                Thread.Sleep(500);
            } while (isFormOpen);
            QRstatus = "正在进行证书信息获取，请扫描二维码。";
            // The dialog needs its own thread because ShowDialog blocks until the form closes,
            // while this thread must keep polling.
            newThread = new Thread(new ThreadStart(openQRCodeForm));

            newThread.Start();
            Lunxun();
        }

        /// <summary>
        /// Called from the polling thread; setting DialogResult on a modal form closes it, which
        /// lets ShowDialog return on the form thread. Any exception is swallowed, including one
        /// from frm still being null if the form thread has not created it yet.
        /// </summary>
        private void closeQRCodeForm()
        {
            try
            {
                isFormOpen = false;
                frm.DialogResult = DialogResult.Cancel;

                newThread.Abort();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Body of newThread: builds the dialog from qrimage, passes the status text through Tag
        /// and marks isFormOpen before blocking in ShowDialog.
        /// </summary>
        private void openQRCodeForm()
        {
            frm = new Form1(qrimage);
            frm.Tag = QRstatus;
            isFormOpen = true;
            // closeQRCodeForm sets DialogResult to Cancel, so a dialog closed that way clears
            // runScan.
            if (frm.ShowDialog() == DialogResult.Cancel)
                runScan = false;

        }

        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            runScan = false;
        }

        /// <summary>
        /// Static and stateless: each call opens a fresh socket, asks for the pending signature
        /// value and certificate, and returns the reply text unparsed. On an exception it shows the
        /// error text in a message box and returns an empty string, which the polling loops then
        /// fail to parse.
        /// </summary>
        static string ClientRequest()
        {
            string jsonData = "";
            try
            {

                String reqData = "{\"name\":\"SOF_GetSignValueAndSignCertEx\",\"id\": 2}";

                WebSocket clientCall = new WebSocket("ws://127.0.0.1:16088");
                clientCall.OnMessage += (sender, e) =>
                {

                    jsonData = e.Data;
                };

                clientCall.Connect();


                clientCall.Send(reqData);

                // Checks at 500 ms here instead of the 50 ms used elsewhere; the polling loops
                // already sleep a second between calls.
                while (string.IsNullOrEmpty(jsonData))
                    Thread.Sleep(500);

                return jsonData;

            }
            catch (Exception ex)
            {
                MessageBox.Show("{\"error\":\"" + ex.Message + "\"}");
                return "";
            }
        }

        /// <summary>
        /// Starts a scan first when no certificate is held, and returns an empty string if the QR
        /// request fails. Then it asks for certificate info type 2 about entity and returns
        /// certInfo, or an empty string when the field is absent. Any exception is both shown and
        /// written to the log before an empty string is returned.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                // A successful scan fills entity, so later getters on the same instance skip the
                // dialog.
                if (string.IsNullOrEmpty(entity))
                {
                    if (!Getimage())
                    {
                        return "";
                    }
                    open();
                }


                int infoType = 2;
                string jsonData = "";

                string certInfo = "";
                string reqData = "{\"name\":\"SOF_GetCertInfo\",\"id\":2,\"cert\":\"" + entity
                         + "\",\"type\":" + infoType.ToString() + "}";

                WebSocket client = new WebSocket("ws://127.0.0.1:16088");
                client.OnMessage += (sender, e) =>
                {
                    jsonData = e.Data;
                };
                client.Connect();

                client.Send(reqData);

                while (string.IsNullOrEmpty(jsonData))
                    Thread.Sleep(50);

                JObject jsonResult = JObject.Parse(jsonData);
                if (jsonResult["certInfo"] != null)
                {
                    certInfo = jsonResult["certInfo"].ToString();
                }
                return certInfo;
            }
            catch (Exception ex)
            {
                ShowLog("中国电信ca扫码证书获取序列号异常：" + ex.Message + Environment.NewLine + "中国电信ca扫码错误堆栈为：" + ex.StackTrace);
                WriteLog(CABase.LogLevel.Error, "中国电信ca扫码证书获取序列号异常：" + ex.Message + Environment.NewLine + "中国电信ca扫码错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Same scan-if-needed and query sequence as GetCertSN, differing only in info type 50, the
        /// value the generated script's ClientSignCertCNAsync also sends.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                if (string.IsNullOrEmpty(entity))
                {
                    if (!Getimage())
                    {
                        return "";
                    }
                    open();
                }
                int infoType = 50;
                string jsonData = "";

                string certInfo = "";
                string reqData = "{\"name\":\"SOF_GetCertInfo\",\"id\":2,\"cert\":\"" + entity
                         + "\",\"type\":" + infoType.ToString() + "}";

                WebSocket client = new WebSocket("ws://127.0.0.1:16088");
                client.OnMessage += (sender, e) =>
                {
                    jsonData = e.Data;
                };
                client.Connect();

                client.Send(reqData);

                while (string.IsNullOrEmpty(jsonData))
                    Thread.Sleep(50);

                JObject jsonResult = JObject.Parse(jsonData);
                if (jsonResult["certInfo"] != null)
                {
                    certInfo = jsonResult["certInfo"].ToString();
                }

                return certInfo;
            }
            catch (Exception ex)
            {
                ShowLog("中国电信ca扫码证书获取单位名称异常：" + ex.Message + Environment.NewLine + "中国电信ca扫码错误堆栈为：" + ex.StackTrace);
                WriteLog(CABase.LogLevel.Error, "中国电信ca扫码证书获取单位名称异常：" + ex.Message + Environment.NewLine + "中国电信ca扫码错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                return "";
            }
            catch (Exception ex)
            {
                ShowLog("中国电信ca扫码证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "中国电信ca扫码错误堆栈为：" + ex.StackTrace);
                WriteLog(CABase.LogLevel.Error, "中国电信ca扫码证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "中国电信ca扫码错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Runs the same scan-if-needed sequence as the other getters and then requests info type
        /// 5, the value BfjgAsync in the generated script sends.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                if (string.IsNullOrEmpty(entity))
                {
                    if (!Getimage())
                    {
                        return "";
                    }
                    open();
                }
                int type = 5;
                string jsonData = "";

                string certInfo = "";
                string reqData = "{\"name\":\"SOF_GetCertInfo\",\"id\":2,\"cert\":\"" + entity
                         + "\",\"type\":" + type.ToString() + "}";

                WebSocket client = new WebSocket("ws://127.0.0.1:16088");
                client.OnMessage += (sender, e) =>
                {
                    jsonData = e.Data;
                };
                client.Connect();

                client.Send(reqData);

                while (string.IsNullOrEmpty(jsonData))
                    Thread.Sleep(50);

                JObject jsonResult = JObject.Parse(jsonData);
                if (jsonResult["certInfo"] != null)
                {
                    certInfo = jsonResult["certInfo"].ToString();
                }
                return certInfo;
            }
            catch (Exception ex)
            {
                ShowLog("中国电信ca扫码证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "中国电信ca扫码错误堆栈为：" + ex.StackTrace);
                WriteLog(CABase.LogLevel.Error, "中国电信ca扫码证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "中国电信ca扫码错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the certificate captured by the last scan, or an empty string if none has run;
        /// unlike the other getters it never starts a scan.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                return entity;
            }
            catch (Exception ex)
            {
                ShowLog("中国电信ca扫码证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "中国电信ca扫码错误堆栈为：" + ex.StackTrace);
                WriteLog(CABase.LogLevel.Error, "中国电信ca扫码证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "中国电信ca扫码错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Encodes strData, requests a QR code carrying it, shows the dialog on a new thread and
        /// polls through LunxunSign. Returns the first signature value in the returned list.
        /// Returns an empty string on a failed QR request, an empty poll result or any exception,
        /// which is logged with the original text.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                string jsonData = "";
                //二维码生成
                string isHashFlag = "1"; //1；表示直接ca签名 0：表示先原文摘要，在ca签名
                string haserMethod = "SM3";//摘要方式 
                // Cleared first so that a signing that never reports a certificate leaves
                // DataVerify with no certificate, not one from an earlier signing.
                signcert = "";
                // The service receives base64 of the UTF-8 bytes: for "ab" the bytes 0x61 0x62
                // become "YWI=".
                string strData1 = Convert.ToBase64String(Encoding.UTF8.GetBytes(strData));

                string reqData1 = "{\"name\":\"SOF_GetSignQrCodeEx\",\"id\":2,\"isHashFlag\":" + (string.Format("{0}", isHashFlag))
                           + ",\"hashMethod\":\"" + haserMethod + "\",\"dataList\":\"[";
                // nDigest is not used. The hash method is always SM3 with isHashFlag 0 inside each
                // list entry, while the outer isHashFlag is "1".
                string reqData2 = "{\\\"index\\\":\\\"1\\\",\\\"inData\\\":\\\"" + strData1 + "\\\",\\\"isHashFlag\\\":0,\\\"hashMethod\\\":\\\"SM3\\\"}";
                string reqData = reqData1 + reqData2;
                reqData = reqData + "]\"}";
                WebSocket clientCall = new WebSocket("ws://127.0.0.1:16088");
                clientCall.OnMessage += (sender, e) =>
                {
                    jsonData = e.Data;
                };
                clientCall.Connect();

                clientCall.Send(reqData);

                while (string.IsNullOrEmpty(jsonData))
                    Thread.Sleep(50);

                JObject result = JObject.Parse(jsonData);
                string bvalue0 = result["errCode"].ToString();
                string bvalue1 = result["errMsg"].ToString();
                if (!bvalue0.ToLower().Equals("0"))
                {
                    ShowLog("二维码请求失败，返回结果：" + bvalue1);
                    return "";
                }

                qrimage = result["qrCode"].ToString();
                qrimage = qrimage.Replace("data:image/png;base64,", "");


                // The status must be set before the thread starts because openQRCodeForm copies it
                // into the form's Tag.
                runScan = true;
                QRstatus = "正在对数据进行签名操作，请扫描二维码。";
                //获得二维码加载更新数据轮询
                newThread = new Thread(new ThreadStart(openQRCodeForm));

                newThread.Start();
                var ss = LunxunSign();
                if (string.IsNullOrEmpty(ss))
                {
                    return "";
                }
                newThread.Abort();
                // signValueList is a JSON array and only its first element is used; for
                // [{"index":"1","signValue":"X"}] the method returns X.
                var jsonArray = JArray.Parse(ss);

                return jsonArray[0]["signValue"].ToString();
            }
            catch (Exception ex)
            {
                ShowLog("中国电信ca扫码签名异常：" + ex.Message + Environment.NewLine + "中国电信ca扫码错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);

                return "";
            }
        }

        /// <summary>
        /// Sends the signature StrDs and the UTF-8 base64 of strOrgData together with signcert from
        /// the most recent SignData. Returns "1" when errCode is "0", and "0" otherwise or on any
        /// exception, which is logged with the inputs.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                string jsonData = "";
                string inData = Convert.ToBase64String(Encoding.UTF8.GetBytes(strOrgData));
                string reqData = "{\"name\":\"SOF_VerifySignValueAndSignCertEx\",\"id\":2,\"certData\":\"" + signcert +
              "\",\"isOnline\":\"0\",\"dataList\":\"[";
                string reqData2 = "{\\\"index\\\":\\\"1\\\",\\\"signValue\\\":\\\"" + StrDs + "\\\",\\\"inData\\\":\\\"" + inData + "\\\"}";
                reqData += reqData2;
                reqData = reqData + "]\"}";
                WebSocket clientCall = new WebSocket("ws://127.0.0.1:16088");
                clientCall.OnMessage += (sender, e) =>
                {
                    jsonData = e.Data;
                };
                clientCall.Connect();

                clientCall.Send(reqData);

                while (string.IsNullOrEmpty(jsonData))
                    Thread.Sleep(50);

                JObject result = JObject.Parse(jsonData);

                // Only errCode decides the result; errMsg is not read.
                if (result["errCode"].ToString().Equals("0"))
                    return "1";
                else
                    return "0";
            }
            catch (Exception ex)
            {
                ShowLog("中国电信ca扫码验签异常：" + ex.Message + Environment.NewLine + "中国电信ca扫码错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }




        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {

                return "0";
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "中国电信ca扫码服务器验签异常：" + ex.Message + Environment.NewLine + "中国电信ca扫码错误堆栈为：" + ex.StackTrace);
                return "0";
            }
        }


        public override string GetCertEncrypt()
        {
            try
            {
                return "";
            }
            catch (Exception ex)
            {
                ShowLog("中国电信ca扫码证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "中国电信ca扫码错误堆栈为：" + ex.StackTrace);
                WriteLog(CABase.LogLevel.Error, "中国电信ca扫码证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "中国电信ca扫码错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetEncryptSK(string strData, string strCertPath)
        {
            return "";

        }

        public override string GetDecryptSK(string strData)
        {
            try
            {
                return "";
            }
            catch (Exception ex)
            {
                ShowLog("中国电信ca扫码签名异常：" + ex.Message + Environment.NewLine + "中国电信ca扫码错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);

                return "";
            }
        }
        /// <summary>
        /// Builds the browser-side provider as one script: shared globals, the EpMCertObject
        /// constructor and prototype, and a final line that installs it in place of EpCaObj.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder js = new StringBuilder();

            // secX is the client object from SecX.js, which EpClientJS4JS includes; apiBeforeAct
            // only sets the process flag.
            js.AppendLine("const secX = new SecX(); let process = false;");

            js.AppendLine("function apiBeforeAct() { process = true; }");

            // Shared page-level state. certData holds the scanned certificate used by every info
            // query. qmcertData and signValue hold the certificate and first signature from the
            // latest SignDataAsync, which clears both before scanning. The outer callbacks check
            // these once a second rather than getting them directly, so a callback fires only
            // after a value appears.
            js.AppendLine("var certData='';var qmcertData='';;var signValue='';");
            // The constructor injects a style block and a hidden overlay with a QR container and a
            // mask; clicking the mask hides both. InitClientCertAsync calls createQR to fetch and
            // show a QR code, then pollingCheckHide calls isQRCodeReady once a second up to 300
            // times, about five minutes, hiding the overlay when certData arrives or the limit is
            // reached. isQRCodeReady starts an asynchronous fetch and returns the current
            // certData, so a fetched value is seen on a later check. SignDataAsync runs the
            // parallel createQREX2 chain, base64-encoding UTF-8 text through
            // btoa(unescape(encodeURIComponent())).
            js.AppendLine("function EpMCertObject(NeedInitializtion) {" +
                                    "this.qrcodeid = undefined;" +
                                    "this.time = undefined;" +
                                    //style配置
                                    "var style = document.createElement(\"style\");" +
                                    "style.innerHTML = \"._hidden { display: none !important; } #__qrcodeContainer__{ position: absolute; top: 50%; left: 50%; width: 300px; margin-top: -150px; margin-left: -150px; z-index: 99999; background-color: transparent; } #__qrcodeContainer__ ._qrcode-title { font-size: 20px; color: #fff; text-align: center; padding-bottom: 12px; font-weight: bold; margin-left: 50px;} #__mask__ { position: absolute; left: 0; top: 0; right: 0; bottom: 0; background-color: #404040; opacity: 0.6; z-index: 99998; }\";" +
                                    "document.body.appendChild(style);" +

                                    //初始化二维码对象
                                    "var newDiv = document.createElement(\"div\");" +
                                    "newDiv.id = \"QR_infrastructure\";" +
                                    "newDiv.innerHTML = '<div id=\"__qrcodeContainer__\" class=\"_hidden\"><div class=\"_qrcode-title\">请打开APP扫码</div><div id=\"__qrcode__\" style=\"width:300px;height: 300px;margin: 0px auto; border: 25px solid rgb(255, 255, 255);\"></div></div><div id=\"__mask__\" class=\"_hidden\"></div>';" +
                                    "document.body.appendChild(newDiv);" +
                                    "this.qrcontainner = $(\"#__qrcodeContainer__\");" +

                                    "var that = this;" +
                                    "document.getElementById(\"__mask__\").onclick = function () {" +
                                    "that.clearTimer(); document.getElementById(\"__qrcodeContainer__\").classList.add(\"_hidden\");" +
                                    "document.getElementById(\"__mask__\").classList.add(\"_hidden\");" +
                                    "};" +
                                 "}" +

                                 "EpMCertObject.prototype = {" +
                                //导入证书
                                "     InitClientCertAsync: function (callBack) {" +
                                "this.createQREX(function (r){ var checkInterval = setInterval(function () {" +
                                            "if (certData) {" +
                                                "clearInterval(checkInterval);" +
                                                "callBack(true);" +
                                            "}"+
                                        "}, 1000);"+
                                "});" +
                                "},"+
                                //二维码流转
                                " createQREX: function (callBack) {"+
                                "var that = this;"+
                                "    this.createQR(function () {" +
                                "        that.pollingCheckHide(callBack);"+
                                "    });"+
                                "},"+
                                //轮询
                                "pollingCheckHide: function (callBack) {" +
                                " var that = this;"+
                                " var checkCount = 0;"+
                                " var maxCheck = 300; "+
                                    " function check() {" +
                                        " const shouldHide = that.isQRCodeReady();" +
                                        " if (shouldHide) {"+
                                            "document.getElementById(\"__qrcodeContainer__\").classList.add(\"_hidden\");"+
                                            "document.getElementById(\"__mask__\").classList.add(\"_hidden\");"+

                                            "if (typeof callBack === 'function') {" +
                                                "callBack(true);" +
                                            "}" +
                                        "} else if (checkCount >= maxCheck) {" +
                                            "document.getElementById(\"__qrcodeContainer__\").classList.add(\"_hidden\");"+
                                            "document.getElementById(\"__mask__\").classList.add(\"_hidden\");"+
                                        "} else {" +
                                            "checkCount++;" +
                                            "setTimeout(check, 1000);" +
                                        "}" +
                                    "}" +
                                    " check(); "+
                                "}, "+

                                "isQRCodeReady: function () {"+
                                "if(!certData){" +
                                    "secX.SOF_GetSignValueAndSignCertEx(function (res) {" +
                                        "certData = res.certData;" +
                                        "console.log('certData',certData);"+
                                    "})" +
                                "}" +
                                "if(certData){"+
                                    "return true;"+
                                "}else{"+
                                    "return false;"+
                                "}"+
                            "}," +
                            //创建二维码
                            "createQR: function (callBack) {" +
                            " var result = secX.SOF_GetSignQrCodeEx('1', 'SM3', '[{\\\"index\\\":\\\"1\\\",\\\"inData\\\":\\\"MTIzNDU2Nzg=\\\",\\\"isHashFlag\\\":0,\\\"hashMethod\\\":\\\"SM3\\\"}]',function (res) {"+
                                    "console.log('res', res.qrCode);"+
                                    "var imgbase64 = res.qrCode;"+
                                    "document.getElementById('__qrcodeContainer__').classList.remove('_hidden');"+
                                    "document.getElementById('__mask__').classList.remove('_hidden'); "+
                                    "var qrcode_ = document.getElementById('__qrcode__');" +
                                    "qrcode_.innerHTML = \"<img id=\\\"zsh_qrcode\\\" style=\\\"width:310px;height:310px;\\\">\";"+
                                    "var qrimage =  imgbase64; $('#zsh_qrcode').attr('src', qrimage); "+
                                "});" +
                                "callBack(); "+
                                "}," +
                            //清除定时器
                            "clearTimer: function () {" +
                                "this.time ? clearTimeout(this.time) : \"\";" +
                            "}," +
                            //获得证书信息
                            "SignCertAsync: function (callBack) {" +
                            "if(certData){callBack(certData);}else if(qmcertData){callBack(qmcertData);}" +
                            "}," +
                            "ClientSignCertSNAsync: function (callBack) {" +
                            "secX.SOF_GetCertInfo(certData,'2',function (res) {callBack(res.certInfo);}) " +
                            "}," +

                            "ClientSignCertCNAsync: function (callBack) { secX.SOF_GetCertInfo(certData,'50',function (res) { callBack(res.certInfo);}) }," +
                            "DeviceNumAsync: function (callBack) { secX.SOF_GetCertInfo(certData,'2',function (res) { callBack(res.certInfo); })}," +
                            "CertSubjectKeyIDAsync: function (callBack) { secX.SOF_GetCertInfo(certData,'17',function (res) { callBack(res.certInfo); }) }," +
                            "BfjgAsync: function (callBack) { secX.SOF_GetCertInfo(certData,'5',function (res) { callBack(res.certInfo); })}," +

                            "SignDataAsync: function (OrgData,callBack) {" +
                            "qmcertData = '';"+
                            "signValue = '';"+
                                "this.createQREX2(btoa(unescape(encodeURIComponent(OrgData))),function (r){" +
                            "var checkInterval = setInterval(function () { " +
                                "if (signValue) { " +
                                    "clearInterval(checkInterval);" +
                                    "callBack(signValue);" +
                                "} " +
                            "}, 1000);" +
                        "});" +
                        "}," +
                        "VerifyDataAsync: function (OrgData,SingCerInfo,SignInfo,callBack) {" +
                        "var dataList = '[{\"index\":\"1\",\"signValue\":\\\"'+SignInfo+'\\\",\"inData\":\\\"'+btoa(unescape(encodeURIComponent(OrgData)))+'\\\"}]';" +
                        "secX.SOF_VerifySignValueAndSignCertEx(SingCerInfo,dataList,'0',function (res) {" +
                        "if(res.errCode==\"0\"){callBack(true); }else{callBack(false);}" +
                        "})" +
                        "}," +
                                "createQREX2: function (OrgData,callBack) {" +
                                    "var that = this;" +
                                    "this.createQR2(OrgData,function () {" +
                                        "that.pollingCheckHide2(callBack);" +
                                    "});" +
                                "}," +

                            //创建二维码
                            "createQR2: function (OrgData,callBack) { " +
                            "var result = secX.SOF_GetSignQrCodeEx('1', 'SM3', '[{\\\"index\\\":\\\"1\\\",\\\"inData\\\":\\\"'+OrgData" +
                            "+'\\\",\\\"isHashFlag\\\":0,\\\"hashMethod\\\":\\\"SM3\\\"}]',function (res) { " +
                                    "var imgbase64 = res.qrCode; " +
                                    "document.getElementById('__qrcodeContainer__').classList.remove('_hidden');" +
                                    "document.getElementById('__mask__').classList.remove('_hidden'); " +
                                    "var qrcode_ = document.getElementById('__qrcode__');" +
                                    "qrcode_.innerHTML = \"<img id=\\\"zsh_qrcode\\\" style=\\\"width:310px;height:310px;\\\">\"; " +
                                    "var qrimage =  imgbase64;" +
                                    "$('#zsh_qrcode').attr('src', qrimage);" +
                                "});" +
                                "callBack(); " +
                                "}," +
                                "pollingCheckHide2: function (callBack) {" +
                                "var that = this; var checkCount = 0; " +
                                " var maxCheck = 300;" +
                                    "function check() {" +
                                        "const shouldHide = that.isQRCodeReady2(); " +
                                        "if (shouldHide) {" +
                                            "document.getElementById(\"__qrcodeContainer__\").classList.add(\"_hidden\");" +
                                            "document.getElementById(\"__mask__\").classList.add(\"_hidden\"); " +
                                            "if (typeof callBack === 'function') {" +
                                                "callBack(true); " +
                                            "} " +
                                        "} else if (checkCount >= maxCheck) {" +
                                            "document.getElementById(\"__qrcodeContainer__\").classList.add(\"_hidden\"); " +
                                            "document.getElementById(\"__mask__\").classList.add(\"_hidden\");" +
                                        "} else {" +
                                            " checkCount++;" +
                                            "setTimeout(check, 1000); " +
                                        "}" +
                                    "}" +
                                    "check();" +
                                "}," +

                                "isQRCodeReady2: function () {" +
                                "if(!qmcertData){" +
                                    " secX.SOF_GetSignValueAndSignCertEx(function (res) {" +
                                        "qmcertData = res.certData; " +
                                        " console.log('res111111111111',res); " +
                                        " const signValueList = res.signValueList; " +
                                        "const parsedData = JSON.parse(signValueList);" +
                                        "signValue=parsedData[0].signValue;" +
                                    "})" +
                                "}" +
                                "if(qmcertData){ " +
                                    "return true; " +
                                "}else{" +
                                    "return false; " +
                                "}" +
                            "}" +
                                "}");

            // Puts an EpCaObj instance behind EpMCertObject's prototype, so members not defined
            // above fall back to it. Then it rebinds the global name EpCaObj to EpMCertObject, so
            // page code that later constructs EpCaObj gets this provider.
            js.AppendLine("EpMCertObject.prototype.__proto__=new EpCaObj();EpCaObj = EpMCertObject");
            return js;
        }

        public override StringBuilder EpClientObj()
        {
            return new StringBuilder();
        }

        public override string EpClientAxdName()
        {
            return "";
        }
        public override string ZhengShuType()
        {
            return "2";
        }
        /// <summary>
        /// Emits a script tag for SecX.js relative to the web application root, which the generated
        /// script's secX object needs.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder script = new StringBuilder();
            // Trimming the trailing slash before adding one gives a single separator in each case:
            // "/app" gives "/app/JavaScript/SecX.js", and a root path "/" gives
            // "/JavaScript/SecX.js".
            string fromDirectory = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
            script.AppendLine("<script type=\"text/javascript\" src=\"" + fromDirectory + "JavaScript/SecX.js\"></script>");
            return script;
        }
        public override int CheckUserPin(string strPwd)
        {
            return 1;
        }

        public override int GetCerType()
        {
            //证书类型 0:签名证书 1:加密证书
            return 1;
        }

        public override bool NeedRootCheck()
        {
            return false;
        }

        /// <summary>
        /// Returns a fixed sample of original data, public key and signature value under Chinese
        /// labels; the values are constants and no call to the service is made.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> resultData = new Dictionary<string, string>();

            resultData.Add("数据原文", "MQ==");
            resultData.Add("数据公钥", "MFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEZtqKhCclingTjoXAoZtV1cTzxHRxyZOFYjvpmFhDRMaRmmk1IdxLBaatHTYwVghwbqJP1k9DIbXWLqZmXQ50dw==");
            resultData.Add("数据签名值", "MEQCIAcH+4rAbgKSb1/cM26lSpw4P6Wc7bYx3lyvI7VAAALJAiBdejWr+L4Fv6Mt9113/rVacolEHmZI0aiwQ9GRphQo2A==");

            return resultData;
        }

        /// <summary>
        /// Same scan-if-needed and info query as GetCertSN with type 17, the value the script's
        /// CertSubjectKeyIDAsync sends. It has no try/catch, so a failed connection or a malformed
        /// reply throws to the caller.
        /// </summary>
        public override string GetCertSKID()
        {

            if (string.IsNullOrEmpty(entity))
            {
                if (!Getimage())
                {
                    return "";
                }
                open();
            }


            int infoType = 17;
            string jsonData = "";

            string certInfo = "";
            string reqData = "{\"name\":\"SOF_GetCertInfo\",\"id\":2,\"cert\":\"" + entity
                     + "\",\"type\":" + infoType.ToString() + "}";

            WebSocket client = new WebSocket("ws://127.0.0.1:16088");
            client.OnMessage += (sender, e) =>
            {
                jsonData = e.Data;
            };
            client.Connect();

            client.Send(reqData);

            while (string.IsNullOrEmpty(jsonData))
                Thread.Sleep(50);

            JObject jsonResult = JObject.Parse(jsonData);
            if (jsonResult["certInfo"] != null)
            {
                certInfo = jsonResult["certInfo"].ToString();
            }

            return certInfo;
        }

        public override bool IsNeedCheckCertEncrypt()
        {
            return false;
        }

        public override bool IsNeedCheckGetCertSN()
        {
            return false;
        }
    }
}
