/*
 * Connects the CommonCA signing contract to a local WebSocket service on a loopback port. Each
 * request opens a new socket, sends a JSON text and spins until a non-empty reply arrives. Login
 * is lazy: the first call that needs a certificate binds through BindEnterpriseCertAndTreaty. It
 * then shows a modal dialog on a second thread while the calling thread polls the service once a
 * second. The login stores certId, which later getters send with a numeric field selector.
 * SignData runs the same bind, dialog and poll steps, records signCertId for DataVerify, and
 * shares the isWaiting, isDialogShown, dialogThread and signDialog fields with the dialog thread.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Windows.Forms;
using System.Xml.XPath;
using Epointsoft.Utils;
using NorvoBex;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UCAPICOMLib;
using Org.BouncyCastle.Math;
using wsclient;
using System.Runtime.CompilerServices;
using NorvoBex.Ren;
using StringTable;

namespace CaSignatureClient
{
    /// <summary>
    /// An empty certId marks an instance that has not logged in yet. CertInit and most getters test
    /// this field to decide whether to run the bind-and-login sequence first.
    /// </summary>
    class CaCertClient : NorvoBex.CommonCA
    {
        /// <summary>
        /// GetProgID returns this array as it stands. The constructor fills it with one entry.
        /// </summary>
        private string[] progIds;
        //项目后台标识
        private string projectTag;
        //证书SN
        private string certId;
        /// <summary>
        /// SignData clears this field at its start, and WaitForSignResult fills it from the poll
        /// replies. DataVerify splices it into its request, so verification uses the certificate
        /// seen by the most recent SignData.
        /// </summary>
        private string signCertId;
        /// <summary>
        /// RunDialog sets this to true on the dialog thread, and CloseDialog resets it to false.
        /// ShowLoginDialog spins in 500 ms steps while it is true before it opens a new dialog.
        /// </summary>
        private bool isDialogShown;
        /// <summary>
        /// This value is copied onto the form's Tag in RunDialog. ShowLoginDialog and SignData
        /// overwrite the constructor default before each dialog starts.
        /// </summary>
        private string dialogTag;
        private X509Certificate2 certificate;
        /// <summary>
        /// This thread runs RunDialog. It is aborted in the finally blocks of both wait methods and
        /// in CloseDialog.
        /// </summary>
        private Thread dialogThread;
        /// <summary>
        /// This flag is the loop condition of both polling methods. It is set true before a dialog
        /// thread starts and cleared when the dialog ends with Cancel, so polling stops at its next
        /// check.
        /// </summary>
        private bool isWaiting;
        /// <summary>
        /// RunDialog creates this form on the dialog thread. CloseDialog reaches it from the
        /// polling thread, and an exception there is swallowed, for example when the form has not
        /// been created yet.
        /// </summary>
        private SignDialogForm signDialog;
        /// <summary>
        /// ShowLoginDialog stores the outcome of WaitForLogin here. CertInit reads it back to
        /// return 1 or 0.
        /// </summary>
        private bool loggedIn;

        /// <summary>
        /// Every string field starts empty, so the first CertInit or getter call goes through the
        /// login sequence.
        /// </summary>
        public CaCertClient()
        {
            progIds = new[] { "Sansec JSIS Client" };
            projectTag = "";
            certId = "";
            signCertId = "";
            dialogTag = "hestabletsign";
        }
        /// <summary>
        /// 获取CA类型
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // The enum member is converted to its integer value for the base-class contract.
            return Convert.ToInt32(CABase.CATypes.DenniuProvider);
        }

        /// <summary>
        /// 获取登录的类型
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckPinLevel()
        {
            return 1;
        }

        /// <summary>
        /// 获取当前已经注册的ProgID
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return progIds;
        }

        /// <summary>
        /// 初始化CA环境
        /// </summary>
        /// <param name="d">X509Certificate2Enum值</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int d)
        {
            // Initialization always reports success (1). The service connection is made lazily by
            // CertInit and the certificate getters.
            try
            {
                return 1;
            }
            catch (Exception e)
            {
                ShowLog(StringResolver.GetString(1738108) + e.Message + Environment.NewLine
                        + StringResolver.GetString(1738144) + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Nothing is released here. certId stays set, so later calls on this instance skip the
        /// login.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
        }

        /// <summary>
        /// 获取Ca设备号
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            // Sends certId with field selector 2 and returns one field from the reply. Unlike
            // GetCertSN, it does not log in first, so before a login the request carries an empty
            // clientcertid.
            string result = "";
            int mShowCertId = 2;
            // The JSON is built by concatenation, and the selector is sent as a quoted string. For
            // example, certId "ABC" gives { "clientcertid":"ABC", "certtype":"2" }.
            string request = "{ \"clientcertid\":\"" + certId + "\", \"certtype\":\"" + mShowCertId + "\" }";
            WebSocket websocket = new WebSocket("ws://127.0.0.1:8082/AlvorioService.servlets.BindEnterpriseCertService", new string[] { });
            // The handler runs on the socket's receive thread and overwrites result with each
            // message. The loop below ends on the first non-empty one.
            websocket.OnMessage += (sender, e) => result = e.Data;
            websocket.Connect();
            websocket.Send(request);
            // The wait has no upper bound. The method returns only after a non-empty message
            // arrives, or it throws if Connect or Send fails.
            while (String.IsNullOrEmpty(result))
            {
                Thread.Sleep(50);
            }

            // If the reply lacks the field, the indexer yields null and the method returns "".
            JObject obj = JObject.Parse(result);
            //证书序列号
            string dn = "";
            if (obj[StringResolver.GetString(1738328)] != null)
            {
                dn = obj[StringResolver.GetString(1738328)].ToString();
            }
            return dn;
        }

        /// <summary>
        /// 用于初始白领巾证书
        /// </summary>
        /// <param name="d">指定证书类型</param>
        /// <param name="e">指定Subject DN包含的Field</param>
        /// <param name="f">证书口令String</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int d, string e, string f)
        {
            // If certId is already set, this returns 1 without contacting the service. Otherwise
            // it binds, then runs the login dialog and returns 1 only if that login succeeded.
            try
            {
                if (!String.IsNullOrEmpty(certId))
                {
                    return 1;
                }
                if (BindEnterpriseCertAndTreaty())
                {
                    ShowLoginDialog();
                    return loggedIn ? 1 : 0;
                }
                return 0;
            }
            catch (Exception ee)
            {
                ShowLog(StringResolver.GetString(1738348) + ee.Message + Environment.NewLine
                        + StringResolver.GetString(1738144) + ee.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Builds the bind request from resolved pieces: a header carrying two values, a content
        /// part and a trailer. It sends the request, reads the status and message fields, and keeps
        /// projectTag on success. A reply missing either field throws NullReferenceException from
        /// ToString. Most callers catch this, but GetCertSKID has no try block, so the exception
        /// reaches its caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool BindEnterpriseCertAndTreaty()
        {
            string result = "";
            string flagValue = StringResolver.GetString(11934);
            string typeValue = StringResolver.GetString(1738384);
            string header = StringResolver.GetString(1738394) + flagValue + StringResolver.GetString(1738498) + typeValue + StringResolver.GetString(1738532);
            string content = StringResolver.GetString(1738566);
            // SignData builds its request with the same header and trailer and replaces only the
            // middle content part.
            string bindGSCertAndProtoclStr = header + content + StringResolver.GetString(1738740);
            WebSocket websocket = new WebSocket("ws://127.0.0.1:8082/AlvorioService.servlets.BindEnterpriseCertService",
                                                new string[] { });
            websocket.OnMessage += (sender, e) => result = e.Data;
            websocket.Connect();
            websocket.Send(bindGSCertAndProtoclStr);

            while (String.IsNullOrEmpty(result))
            {
                Thread.Sleep(50);
            }

            JObject obj = JObject.Parse(result);
            string msg = obj[StringResolver.GetString(1593130)].ToString();
            string authtypeid = obj[StringResolver.GetString(1738750)].ToString();
            // The status is lower-cased before the comparison, so a difference in case alone does
            // not count as failure here.
            if (!msg.ToLower().Equals(StringResolver.GetString(70480))) //失败
            {
                ShowLog(StringResolver.GetString(1272944) + authtypeid);
                return false;
            }

            // RunDialog passes projectTag to the SignDialogForm constructor. Removing the resolved
            // substring here changes what the dialog receives.
            projectTag = obj[StringResolver.GetString(1738766)].ToString();
            projectTag = projectTag.Replace(StringResolver.GetString(1738782), "");
            return true;
        }

        /// <summary>
        /// Polls the service once a second through QueryClientResult. It ends when the status
        /// matches the success entry or when isWaiting turns false after the user cancels. It then
        /// closes the dialog and returns true only on success. Any exception, including
        /// JObject.Parse failing on the "" that QueryClientResult returns after an error, yields
        /// false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        //启动登录弹框并等待后台返回登录状态
        private bool WaitForLogin()
        {
            string strResult = "";
            string authtypeid = "";
            try
            {
                do
                {
                    Thread.Sleep(1000);
                    strResult = QueryClientResult();
                    JObject obj = JObject.Parse(strResult);
                    authtypeid = obj[StringResolver.GetString(1593130)].ToString();
                    strResult = obj[StringResolver.GetString(1738750)].ToString();
                    // certId is overwritten on every poll whose reply carries the field, so the
                    // last value seen wins.
                    if (obj[StringResolver.GetString(1738830)] != null)
                    {
                        certId = obj[StringResolver.GetString(1738830)].ToString();
                    }
                }
                while (isWaiting && !authtypeid.ToLower().Equals(StringResolver.GetString(70480)));
                // The dialog is closed before the status check so that it disappears on both
                // success and failure.
                CloseDialog();
                if (!authtypeid.Equals(StringResolver.GetString(70480))) //失败
                {
                    ShowLog(StringResolver.GetString(1273076) + strResult);
                    return false;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                // This runs on every exit path, including the exception path, so the dialog thread
                // does not outlive the wait.
                dialogThread.Abort();//主线程结束时，弹出窗体关闭
            }
        }
        /// <summary>
        /// Follows the same polling pattern as WaitForLogin, and also collects the signature
        /// payload and the signing certificate id from each reply. It returns the payload text,
        /// which SignData parses as a JSON array, or "" on failure, cancel or exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        //启动登录弹框并等待后台返回登录及签名状态
        private string WaitForSignResult()
        {
            string authtypeid = "";
            string result = "";
            string certSignData = "";
            try
            {
                do
                {
                    Thread.Sleep(1000);
                    result = QueryClientResult();
                    JObject obj = JObject.Parse(result);
                    authtypeid = obj[StringResolver.GetString(1593130)].ToString();
                    result = obj[StringResolver.GetString(1738750)].ToString();
                    //新UKey CertSignData
                    if (obj[StringResolver.GetString(1738850)] != null)
                    {
                        certSignData = obj[StringResolver.GetString(1738850)].ToString();
                    }
                    if (obj[StringResolver.GetString(1738830)] != null)
                    {
                        // DataVerify later sends this id to identify the certificate that produced
                        // the signature.
                        signCertId = obj[StringResolver.GetString(1738830)].ToString();
                    }
                }
                while (isWaiting && !authtypeid.ToLower().Equals(StringResolver.GetString(70480)));
                CloseDialog();
                //登录失败返回
                if (!authtypeid.Equals(StringResolver.GetString(70480)))
                {
                    ShowLog(StringResolver.GetString(1273076) + result);
                    return "";
                }
                else
                {
                    return certSignData;
                }
            }
            catch (Exception ee) //失败
            {
                // The error goes to WriteLog only, so the user sees no message for a failure here.
                WriteLog(CABase.LogLevel.Error, StringResolver.GetString(1738880) + ee.Message + Environment.NewLine
                         + StringResolver.GetString(1738144) + ee.StackTrace);
                // The CloseDialog call in the try path is skipped when an exception occurs, so it
                // is repeated here.
                CloseDialog();
                return "";
            }
            finally
            {
                dialogThread.Abort();
            }
        }
        //显示手机识别码
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowLoginDialog()
        {
            // isWaiting is set before the dialog thread starts. Otherwise it could overwrite a
            // Cancel that RunDialog records early.
            isWaiting = true;
            // The do-while always sleeps at least 500 ms, then keeps waiting while an earlier
            // dialog is still marked as shown.
            do
            {
                Thread.Sleep(500);
            }
            while (isDialogShown);

            // 将项目后台添加到窗体中。
            // 弹出窗体时使用后台跳转到指定签章页面。
            dialogTag = StringResolver.GetString(1273318);
            dialogThread = new Thread(RunDialog);
            // ShowDialog blocks its own thread. The calling thread moves straight on to polling in
            // WaitForLogin.
            dialogThread.Start();
            //线程方式打开代理显示界面
            loggedIn = WaitForLogin();
        }
        // 当外部请求结束时，自动关闭此窗体。
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CloseDialog()
        {
            try
            {
                // Clearing this flag first lets a ShowLoginDialog call that is waiting on it go
                // ahead.
                isDialogShown = false; //关闭手机识别码界面标识
                // Setting DialogResult on a modal form closes it. ShowDialog in RunDialog then
                // returns Cancel, which also clears isWaiting.
                signDialog.DialogResult = DialogResult.Cancel;
                dialogThread.Abort();
            }
            catch (Exception)
            {
            }
        }

        //启动指纹显示判断窗口
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RunDialog()
        {
            // The form is created on the dialog thread because that thread owns its message loop
            // through ShowDialog.
            signDialog = new SignDialogForm(projectTag);
            signDialog.Tag = dialogTag;
            isDialogShown = true; //启动手机识别码界面标识
            // Cancel comes from the user or from CloseDialog. Either way isWaiting turns false, so
            // a polling loop stops at its next check.
            if (signDialog.ShowDialog() == DialogResult.Cancel)
            {
                isWaiting = false; //点击-取消按钮-界面显示状态
            }
        }

        /// <summary>
        /// This handler has the FormClosed signature. It clears isWaiting so that a running polling
        /// loop ends after its current iteration.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnDialogClosed(object d, FormClosedEventArgs e)
        {
            isWaiting = false; //用户点击手动关闭请求等待界面
        }

        /// <summary>
        /// Sends a fixed request for the client's current result and waits in 500 ms steps for the
        /// reply. On a connection error it shows a blocking message box and returns "". The
        /// caller's JObject.Parse then throws on that value, which lands in the caller's catch.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string QueryClientResult()
        {
            string result = "";
            try
            {
                string request = "{ \"clientresult\": \"1\" }";
                WebSocket websocket = new WebSocket("ws://127.0.0.1:8082/AlvorioService.servlets.BindEnterpriseCertService", new string[] { });
                websocket.OnMessage += (sender, e) => result = e.Data;
                websocket.Connect();
                websocket.Send(request);
                while (String.IsNullOrEmpty(result))
                {
                    Thread.Sleep(500);
                }
                return result;
            }
            catch (Exception ee)
            {
                System.Windows.Forms.MessageBox.Show("请安装吊起证书控件:" + ee.Message + "！");
                return "";
            }
        }


        /// <summary>
        /// Logs in first if no certId is set, then queries field selector 2, the same selector
        /// GetDeviceNum uses. The outcome of ShowLoginDialog is not checked, so the query goes out
        /// with whatever certId the login left.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // 先绑定企业签名证书
                if (String.IsNullOrEmpty(certId))
                {
                    if (!BindEnterpriseCertAndTreaty())
                    {
                        return "";
                    }
                    ShowLoginDialog();
                }
                // 用于获取企业证书的UniformCreditCode--20190525改为证书的SN
                int mShowCertId = 2;
                string result = "";
                string dn = "";
                string request = "{ \"clientcertid\":\"" + certId + "\", \"certtype\":\"" + mShowCertId + "\" }";
                WebSocket websocket = new WebSocket("ws://127.0.0.1:8082/AlvorioService.servlets.BindEnterpriseCertService", new string[] { });
                websocket.OnMessage += (sender, e) => result = e.Data;
                websocket.Connect();
                websocket.Send(request);
                while (String.IsNullOrEmpty(result))
                {
                    Thread.Sleep(50);
                }
                JObject obj = JObject.Parse(result);
                if (obj[StringResolver.GetString(1738328)] != null)
                {
                    dn = obj[StringResolver.GetString(1738328)].ToString();
                }
                return dn;
            }
            catch (Exception ee)
            {
                // Errors are reported twice: once to the user through ShowLog and once to the
                // error log.
                ShowLog(StringResolver.GetString(1739014) + ee.Message + Environment.NewLine + StringResolver.GetString(1738144) + ee.StackTrace);
                WriteLog(CABase.LogLevel.Error, StringResolver.GetString(1739014) + ee.Message + Environment.NewLine + StringResolver.GetString(1738144) + ee.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Uses the same lazy login as GetCertSN but asks for field selector 50. The value is read
        /// from the same reply key.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                // 先绑定企业签名证书
                if (String.IsNullOrEmpty(certId))
                {
                    if (!BindEnterpriseCertAndTreaty())
                    {
                        return "";
                    }
                    ShowLoginDialog();
                }
                // 用于获取企业证书的名称
                int mShowCertId = 50;
                string result = "";
                string cN = "";
                string request = "{ \"clientcertid\":\"" + certId + "\", \"certtype\":\"" + mShowCertId + "\" }";
                WebSocket websocket = new WebSocket("ws://127.0.0.1:8082/AlvorioService.servlets.BindEnterpriseCertService", new string[] { });
                websocket.OnMessage += (sender, e) => result = e.Data;
                websocket.Connect();
                websocket.Send(request);
                while (String.IsNullOrEmpty(result))
                {
                    Thread.Sleep(50);
                }
                JObject obj = JObject.Parse(result);
                //姓名
                if (obj[StringResolver.GetString(1738328)] != null)
                {
                    cN = obj[StringResolver.GetString(1738328)].ToString();
                }
                return cN;
            }
            catch (Exception ee)
            {
                ShowLog(StringResolver.GetString(1739054) + ee.Message + Environment.NewLine + StringResolver.GetString(1738144) + ee.StackTrace);
                WriteLog(CABase.LogLevel.Error, StringResolver.GetString(1739054) + ee.Message + Environment.NewLine + StringResolver.GetString(1738144) + ee.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Always returns "". The catch block can only log an exception raised inside the try.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        //获取证书有效期
        public override string GetCertValidDate()
        {
            try
            {
                return "";
            }
            catch (Exception ee)
            {
                ShowLog(StringResolver.GetString(1739096) + ee.Message + Environment.NewLine + StringResolver.GetString(1738144) + ee.StackTrace);
                WriteLog(CABase.LogLevel.Error, StringResolver.GetString(1739096) + ee.Message + Environment.NewLine + StringResolver.GetString(1738144) + ee.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书DN
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string d)
        {
            // Logs in if needed, then asks for field selector 5. The parameter d does not affect
            // the request.
            try
            {
                // 先绑定企业签名证书
                if (String.IsNullOrEmpty(certId))
                {
                    if (!BindEnterpriseCertAndTreaty())
                    {
                        return "";
                    }
                    ShowLoginDialog();
                }
                // 用于获取企业证书的DN
                int mShowCertId = 5;
                string result = "";
                string dn = "";
                string request = "{ \"clientcertid\":\"" + certId + "\", \"certtype\":\"" + mShowCertId + "\" }";
                WebSocket websocket = new WebSocket("ws://127.0.0.1:8082/AlvorioService.servlets.BindEnterpriseCertService", new string[] { });
                websocket.OnMessage += (sender, e) => result = e.Data;
                websocket.Connect();
                websocket.Send(request);
                while (String.IsNullOrEmpty(result))
                {
                    Thread.Sleep(50);
                }
                JObject obj = JObject.Parse(result);
                //DN
                if (obj[StringResolver.GetString(1738328)] != null)
                {
                    dn = obj[StringResolver.GetString(1738328)].ToString();
                }
                return dn;
            }
            catch (Exception ee)
            {
                ShowLog(StringResolver.GetString(1739096) + ee.Message + Environment.NewLine + StringResolver.GetString(1738144) + ee.StackTrace);
                WriteLog(CABase.LogLevel.Error, StringResolver.GetString(1739096) + ee.Message + Environment.NewLine + StringResolver.GetString(1738144) + ee.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns certId as it stands, so this gives "" before any login. It never starts a login
        /// itself.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                return certId;
            }
            catch (Exception ee)
            {
                ShowLog(StringResolver.GetString(1739140) + ee.Message + Environment.NewLine + StringResolver.GetString(1738144) + ee.StackTrace);
                WriteLog(CABase.LogLevel.Error, StringResolver.GetString(1739140) + ee.Message + Environment.NewLine + StringResolver.GetString(1738144) + ee.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 签名数据
        /// </summary>
        /// <param name="d">待签名的原文(格式为Base64编码的当前页面待签名的原文(图片+文字；如果是电子签章SignParam.OpenType）</param>
        /// <param name="e">签名算法,e.</param>
        /// <returns>签名后的值</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string d, short e)
        {
            // First, d is encoded and wrapped in a single-item content array between the bind
            // header and trailer. The reply is checked and projectTag updated, the sign dialog
            // opens, and WaitForSignResult polls for the signature. The method returns the result
            // field of the first array element, or "" on any failure.
            try
            {
                string result = "";
                string flagValue = StringResolver.GetString(11934);
                string typeValue = StringResolver.GetString(1738384);
                // The text is UTF-8 encoded and then Base64 encoded. For example, "ab" becomes the
                // bytes 0x61 0x62, which encode to "YWI=".
                string p = Convert.ToBase64String(Encoding.UTF8.GetBytes(d));
                // The id is cleared so that a failed signing does not leave the previous
                // certificate id for DataVerify.
                signCertId = "";
                string header = StringResolver.GetString(1738394) + flagValue + StringResolver.GetString(1738498) + typeValue + StringResolver.GetString(1738532);
                string qzqm_contents = "{\"qzqm_contents\":[{\"contenttype\":\"Uk89ZOT8Ogmf2HOCnpSl\",\"content\":\"" + p + "\",\"stampid\":\"\"}]}";
                //签名数据(先登录签名)
                string request = header + qzqm_contents + StringResolver.GetString(1738740);

                WebSocket websocket = new WebSocket("ws://127.0.0.1:8082/AlvorioService.servlets.BindEnterpriseCertService", new string[] { });
                websocket.OnMessage += (sender, ee) => result = ee.Data;
                websocket.Connect();
                websocket.Send(request);
                while (String.IsNullOrEmpty(result))
                {
                    Thread.Sleep(50);
                }

                JObject obj = JObject.Parse(result);
                string flag = obj[StringResolver.GetString(1593130)].ToString();
                string msg = obj[StringResolver.GetString(1738750)].ToString();
                //获取后台站点会话ID
                if (!flag.ToLower().Equals(StringResolver.GetString(70480)))
                {
                    ShowLog(StringResolver.GetString(1272944) + msg);
                    return "";
                }

                projectTag = obj[StringResolver.GetString(1738766)].ToString();
                projectTag = projectTag.Replace(StringResolver.GetString(1738782), "");

                // 显示二维码界面之前，先设置Tag和显示标识
                isWaiting = true;
                // The sign dialog gets its own Tag value, which differs from the one used at
                // login.
                dialogTag = StringResolver.GetString(1274206);
                dialogThread = new Thread(RunDialog);
                dialogThread.Start();
                string sign = WaitForSignResult();
                // An empty value covers failure, cancel and exceptions inside WaitForSignResult.
                if (String.IsNullOrEmpty(sign))
                {
                    return "";
                }
                dialogThread.Abort();
                // For example, a payload of [{"result":"XYZ"}] returns "XYZ". An empty array or a
                // missing key throws, and the catch returns "".
                JArray o = JArray.Parse(sign);
                return o[0]["result"].ToString();
            }
            catch (Exception cee)
            {
                // The log line appends the original input d so that a failure can be matched to
                // its data.
                ShowLog(StringResolver.GetString(1739362) + cee.Message + Environment.NewLine + StringResolver.GetString(1738144) + cee.StackTrace + StringResolver.GetString(296530) + d);
                return "";
            }
        }

        /// <summary>
        /// 验证签名数据（本地验证）
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string d, string e, string f, short i, string o, short p, short r)
        {
            // Builds a verification request from signCertId, the signature value f and the Base64
            // form of d. The parameters e, i, o, p and r are not used in the request. The method
            // returns entry 11934 when the reply status equals entry 70480, and entry 70480
            // otherwise, including on exceptions.
            try
            {
                string result = "";
                string qzqm_issign = StringResolver.GetString(1739392) + signCertId + StringResolver.GetString(1739520);
                //转换成BASE64格式
                string t = Convert.ToBase64String(Encoding.UTF8.GetBytes(d));
                string qzqm_data = StringResolver.GetString(1739584) + f + StringResolver.GetString(1739654) + t + StringResolver.GetString(1739690);
                qzqm_issign = qzqm_issign + qzqm_data;
                string request = qzqm_issign + StringResolver.GetString(1738740);
                //判断后台是否登录
                WebSocket websocket = new WebSocket("ws://127.0.0.1:8082/AlvorioService.servlets.BindEnterpriseCertService", new string[] { });
                websocket.OnMessage += (sender, w) => result = w.Data;
                websocket.Connect();
                websocket.Send(request);
                while (String.IsNullOrEmpty(result))
                {
                    Thread.Sleep(50);
                }

                JObject obj = JObject.Parse(result);
                string flag = obj[StringResolver.GetString(1593130)].ToString();
                // Unlike the login checks, this comparison is case-sensitive.
                if (flag.Equals(StringResolver.GetString(70480))) //成功
                {
                    return StringResolver.GetString(11934);
                }
                return StringResolver.GetString(70480);
            }
            catch (Exception zee)
            {
                ShowLog(StringResolver.GetString(1739700) + zee.Message + Environment.NewLine + StringResolver.GetString(1738144) + zee.StackTrace + StringResolver.GetString(296652) + d + StringResolver.GetString(296666) + e + StringResolver.GetString(296688) + f);
                return StringResolver.GetString(70480);
            }
        }

        /// <summary>
        /// Always returns entry 70480 without sending anything.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string d, string e, string f)
        {
            try
            {
                return StringResolver.GetString(70480);
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringResolver.GetString(1739730) + ex.Message + Environment.NewLine + StringResolver.GetString(1738144) + ex.StackTrace);
                return StringResolver.GetString(70480);
            }
        }

        /// <summary>
        /// 获取加密证书的序列号
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                // Always returns "".
                return "";
            }
            catch (Exception ee)
            {
                ShowLog(StringResolver.GetString(1739766) + ee.Message + Environment.NewLine + StringResolver.GetString(1738144) + ee.StackTrace);
                WriteLog(CABase.LogLevel.Error, StringResolver.GetString(1739766) + ee.Message + Environment.NewLine + StringResolver.GetString(1738144) + ee.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 将A证书加密的对称密钥用B证书公钥加密
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string d, string e)
        {
            // Always returns "" for any pair of inputs.
            return "";
        }

        /// <summary>
        /// 证书私钥解密数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string d)
        {
            try
            {
                // Always returns "". The parameter d appears only in the error log text.
                return "";
            }
            catch (Exception ee)
            {
                ShowLog(StringResolver.GetString(1739362) + ee.Message + Environment.NewLine + StringResolver.GetString(1738144) + ee.StackTrace + StringResolver.GetString(296530) + d);
                return "";
            }
        }

        /// <summary>
        /// 获取证书JS代码，将输出到iWebPost.temp.js中
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            // Builds a fresh builder on each call with five resolved lines, each ending in a
            // newline, in the order shown.
            StringBuilder e = new StringBuilder();
            e.AppendLine(StringResolver.GetString(1710402));
            e.AppendLine(StringResolver.GetString(1710496));
            e.AppendLine(StringResolver.GetString(1739812));
            e.AppendLine(StringResolver.GetString(1739920));
            e.AppendLine(StringResolver.GetString(213282));
            return e;
        }

        /// <summary>
        /// 获取客户端证书控件对象
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            // An empty builder means no client object markup is emitted.
            return new StringBuilder();
        }

        /// <summary>
        /// 获取客户端使用webService所需的AXD的名称,如:"JsignObsj.axd"
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// 获取证书openType。（测试方法不要求实现！）
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            // Returns a fixed resolved entry.
            return StringResolver.GetString(70474);
        }

        /// <summary>
        /// 获取证书Js代码,并将证书Js保存至iWebPost2.temp.js到带客户端图章系统中(测试方法不要求实现！)
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            // This needs HttpContext.Current, so outside an ASP.NET request it throws
            // NullReferenceException. TrimEnd removes the trailing slash first: "/app/" becomes
            // "/app", and a root path "/" becomes "", so the script path still starts with a
            // single slash.
            string sitepath = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/AlvorioSeal";
            sb.AppendLine("<script language=javascript src=\"" + sitepath + "/js/Client/DenniuProvider.js\"" + "></script>");

            return sb;
        }
        /// <summary>
        /// 从证书中检查验证码是否正确（测试方法不要求实现！ ）
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string d)
        {
            // Every PIN is accepted. The input is not examined.
            return 1;
        }

        /// <summary>
        /// 获取当前证书类型{ 0-市选证书,1-国家CA证书,2-省选证书,3-测试用证书,4-内网证书,5-点击率统计证书,6-香港证书 } （测试方法不要求实现！）
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            // A fixed 1 is returned regardless of the certificate in use.
            return 1;
        }

        /// <summary>
        /// 判断是否需要根证书（测试方法不要求实现！）
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            return false;
        }

        /// <summary>
        /// 获取要写到前后台交互的T_SignInfo表中的信息(测试方法不要求实现！)
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary is built on each call. The collection initializer calls Add, so two
            // equal resolved keys would throw ArgumentException.
            return new Dictionary<string, string>
                   {
                       {StringResolver.GetString(324788), StringResolver.GetString(324800)},
                       {StringResolver.GetString(324812), StringResolver.GetString(1297176)},
                       {StringResolver.GetString(327636), StringResolver.GetString(1297428)}
                   };
        }

        /// <summary>
        /// Follows the same lazy login and query as GetCertSN with field selector 17. There is no
        /// try block here, so service, parse or bind errors propagate to the caller instead of
        /// returning "".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSKID()
        {
            // 先绑定企业签名证书
            if (String.IsNullOrEmpty(certId))
            {
                if (!BindEnterpriseCertAndTreaty())
                {
                    return "";
                }
                ShowLoginDialog();
            }
            // 用于获取企业组织机构代码证书的SN
            int mShowCertId = 17;
            string result = "";
            string dn = "";
            string request = "{ \"clientcertid\":\"" + certId + "\", \"certtype\":\"" + mShowCertId + "\" }";
            WebSocket websocket = new WebSocket("ws://127.0.0.1:8082/AlvorioService.servlets.BindEnterpriseCertService", new string[] { });
            websocket.OnMessage += (sender, e) => result = e.Data;
            websocket.Connect();
            websocket.Send(request);
            while (String.IsNullOrEmpty(result))
            {
                Thread.Sleep(50);
            }
            JObject obj = JObject.Parse(result);
            //组织机构代码
            if (obj[StringResolver.GetString(1738328)] != null)
            {
                dn = obj[StringResolver.GetString(1738328)].ToString();
            }
            return dn;
        }

        /// <summary>
        /// 是否需要验证证书是否匹配
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsNeedCheckCertEncrypt()
        {
            // A fixed false, so callers skip the encryption-certificate match.
            return false;
        }

        /// <summary>
        /// 是否需要验证服务器端证书签名
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsNeedCheckGetCertSN()
        {
            // A fixed false, so callers skip checking the server-side signature of the serial
            // number.
            return false;
        }
    }
}
