/*
 * Adapts a certificate ActiveX control, hosted on a hidden WinForms form, to the CommonCA base
 * class: certificate field reads, SM2 signing and verification, envelope encryption and
 * decryption, and JavaScript snippets for the page. CAInit creates the control once on a dedicated
 * STA thread that runs a message loop, and caches it in static fields so later instances reuse it.
 * Most certificate queries first silently select the signing certificate through SetCertEx, then
 * marshal the real read to the control's thread through InvokeOnControl, which returns a
 * caller-supplied default on any failure. Public methods catch exceptions, log them with ShowLog
 * and return an empty string, 0 or 2 instead of throwing.
 */
using System;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO;
using CertForms;

namespace CertificateBridge2
{
    /// <summary>
    /// Every control call goes through CertControl, so CAInit, InvokeOnControl's fallback or
    /// CheckUserPin must have set it before a control method can run.
    /// </summary>
    class CertificateProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// The control instance that every operation calls. CAInit sets it, InvokeOnControl and
        /// CheckUserPin set it when it is null, and CAClose clears it.
        /// </summary>
        public AxHncaCtrlLibN.AxHncaCtrl CertControl;
        /// <summary>
        /// Only assigned inside InvokeOnControl's fallback loop; each attempt replaces the previous
        /// form reference.
        /// </summary>
        public HostForm HiddenForm;

        // 静态单例相关
        private static readonly object InitLock = new object();
        /// <summary>
        /// Shared by all instances. It becomes true only on the STA thread, and only after the
        /// form's axHncaCtrl1 turned out non-null.
        /// </summary>
        private static bool StaticControlReady = false;
        /// <summary>
        /// The control created on the STA thread. Later CAInit calls hand out this same instance
        /// instead of creating another form.
        /// </summary>
        private static AxHncaCtrlLibN.AxHncaCtrl StaticControl = null;
        
        /// <summary>
        /// GetProgID returns this array itself, not a copy.
        /// </summary>
        private string[] progIds = new string[] { "HNCA7UsbCtrl" };

        /// <summary>
        /// Signature of the work that InvokeOnControl runs on the control's thread and whose value
        /// it returns.
        /// </summary>
        public delegate T ResultFunc<T>();

        #region 基本信息

        /// <summary>
        /// CA类型。
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            return 265;
        }

        /// <summary>
        /// 获取 ocx ProgID
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            return progIds;
        }

        #endregion

        #region 加载证书

        /// <summary>
        /// 加载证书
        /// </summary>
        /// <param name="iOKeyType"></param>
        /// <returns>是否加载成功</returns>
        /// <remarks>
        /// 先检查是否静态控件已加载，如果已加载则直接使用
        /// 如果未加载，则在STA线程中创建新控件
        /// </remarks>
        public override int CAInit(int iOKeyType) //入口函数
        {
            // Fast path without taking the lock. Once the static control exists, each new instance
            // only copies the reference.
            if (StaticControlReady && StaticControl != null)
            {
                CertControl = StaticControl;
                ShowLog("已使用静态控件");
                return 1;
            }
            // The lock keeps two concurrent first calls from each starting a thread and a form.
            // The check is repeated inside because another caller may have finished while this one
            // waited.
            lock (InitLock)
            {
                if (StaticControlReady && StaticControl != null)
                {
                    CertControl = StaticControl;
                    return 1;
                }
                try
                {
                    HostForm formRef = null;
                    AxHncaCtrlLibN.AxHncaCtrl axHncaCtrlRef = null;
                    // An ActiveX control needs a single-threaded apartment and a message pump. The
                    // form is therefore built and pumped on its own thread, and later Invoke calls
                    // from other threads are executed there.
                    Thread thread = new Thread(() =>
                    {
                        try
                        {
                            formRef = new HostForm();
                            formRef.FormBorderStyle = FormBorderStyle.None;
                            formRef.ShowInTaskbar = false;
                            formRef.Visible = false;
                            formRef.WindowState = FormWindowState.Minimized;
                            formRef.StartPosition = FormStartPosition.Manual;
                            // Application.Run shows the form it is given. The off-screen position,
                            // 1x1 size and zero opacity keep it unseen while the loop runs.
                            formRef.Location = new System.Drawing.Point(-32000, -32000);
                            formRef.Size = new System.Drawing.Size(1, 1);
                            formRef.Opacity = 0;
                            formRef.Enabled = false;
                            formRef.CreateControl();
                            
                            axHncaCtrlRef = formRef.axHncaCtrl1;
                            if (axHncaCtrlRef != null)
                            {
                                // Set before Application.Run because Run does not return until the
                                // form closes, so code after it would not run while the control is
                                // in use.
                                StaticControl = axHncaCtrlRef;
                                StaticControlReady = true;
                                Application.Run(formRef);
                            }
                            else
                            {
                                // Without a control the form is closed and the thread ends. The
                                // polling loop below then times out and CAInit returns 0.
                                formRef?.Close();
                            }
                        }
                        catch (Exception ex)
                        {
                            // Exceptions here only reach the log. The caller learns of the failure
                            // only through the polling timeout.
                            ShowLog("STA线程初始化异常: " + ex.Message);
                        }
                    });
                    // The apartment state must be set before Start, or the thread would not be
                    // STA.
                    thread.SetApartmentState(ApartmentState.STA);
                    // As a background thread, it does not keep the process alive after the
                    // foreground threads exit.
                    thread.IsBackground = true;
                    thread.Start();
                    // Polls at most 10 times with 500 ms sleeps, about 5 seconds in total, for the
                    // worker thread to publish the form and its control through the captured
                    // variables.
                    for (int i = 0; i < 10 && axHncaCtrlRef == null; i++)
                    {
                        ShowLog($"等待第一次创建控件...({i + 1}/10)");
                        Thread.Sleep(500);
                        if (formRef != null)
                        {
                            axHncaCtrlRef = formRef.axHncaCtrl1;
                        }
                    }
                    // If this fails, StaticControlReady stays false, so a later CAInit tries again
                    // with a new thread.
                    if (axHncaCtrlRef != null)
                    {
                        CertControl = axHncaCtrlRef;
                        ShowLog("证书加载成功");
                        return 1;
                    }
                    else
                    {
                        ShowLog("控件创建失败，请检查是否安装江西CA客户端");
                        return 0;
                    }
                }
                catch (Exception ex)
                {
                    ShowLog("加载证书异常-> ex:" + ex.Message);
                    return 0;
                }
            }
        }

        #endregion

        #region 关闭证书

        /// <summary>
        /// 关闭证书
        /// </summary>
        /// <returns></returns>
        public override void CAClose() //退出/关闭函数
        {
            // Only this instance's reference is cleared. The static control and its STA thread
            // stay alive, so the next CAInit takes the fast path.
            ShowLog("关闭证书");
            CertControl = null;
        }

        #endregion

        #region 证书信息

        /// <summary>
        /// 静默选择签名证书
        /// </summary>
        public string QueryPrimaryCertInfo()
        {
            // There is no null check here. When CertControl is null, InvokeOnControl tries to
            // create a form itself. Callers compare the result with the "ErrorString" sentinel,
            // which is both the default on failure and what SelectPrimaryCert returns on an
            // exception.
            return InvokeOnControl<string>(SelectPrimaryCert, "ErrorString");
        }

        /// <summary>
        /// 静默选择交换证书
        /// </summary>
        public string QuerySecondaryCertInfo()
        {
            // Unlike the primary query, this returns the sentinel right away when no control is
            // loaded, so InvokeOnControl's form creation is never reached here.
            if (CertControl == null)
            {
                return "ErrorString";
            }
            return InvokeOnControl<string>(SelectSecondaryCert, "ErrorString");
        }

        /// <summary>
        /// 证书初始化
        /// </summary>
        public override int CertInit(int keyType, string certFile, string password)
        {
            // Performs no work and always reports success.
            return 1;
        }

        /// <summary>
        /// 获取证书序列号
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                // The signing certificate is selected before each read so that GetCertInfo reads
                // from it. Apart from the sentinel check, the text that the selection returns is
                // ignored.
                if (QueryPrimaryCertInfo() == "ErrorString")
                {
                    ShowLog("証書控件未加載");
                    return "";
                }

                // ReadCertSerialNumber turns its own exceptions into the text "ErrorString", and
                // that text is returned to the caller unchanged.
                return InvokeOnControl<string>(ReadCertSerialNumber, "");
            }
            catch (Exception ex)
            {
                ShowLog("获取证书序列号异常：" + ex.Message + System.Environment.NewLine + "引发错误的堆栈：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书主题
        /// </summary>
        public override string GetCertSubject()
        {
            try
            {
                if (QueryPrimaryCertInfo() == "ErrorString")
                {
                    ShowLog("証書控件未加載");
                    return "";
                }

                // Reads field 0 of GetCertInfo.
                return InvokeOnControl<string>(ReadCertSubject, "");
            }
            catch (Exception ex)
            {
                ShowLog("获取证书主题异常：" + ex.Message + System.Environment.NewLine + "引发错误的堆栈：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书单位名称
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                if (QueryPrimaryCertInfo() == "ErrorString")
                {
                    ShowLog("証書控件未加載");
                    return "";
                }

                // ReadCertUnitInfo reads field 0, the same field as ReadCertSubject, and the unit
                // name is then cut out of that text.
                string subject = InvokeOnControl<string>(ReadCertUnitInfo, "");
                if (string.IsNullOrEmpty(subject))
                {
                    return "";
                }
                // The code treats the marker as two characters long and takes the text after it.
                // If the marker is absent, the unit name is empty.
                int start = subject.IndexOf(ResourceStrings.StringLookup.YuuP4f5KU1T(490770));
                string unitName = start == -1 ? "" : subject.Substring(start + 2);
                // Text from the first end marker onward is dropped; if there is no end marker,
                // everything after the start marker is kept. For example, "AB<end>CD" becomes
                // "AB".
                int end = unitName.IndexOf(ResourceStrings.StringLookup.YuuP4f5KU1T(87058));
                if (end != -1)
                {
                    unitName = unitName.Substring(0, end);
                }
                return unitName;
            }
            catch (Exception ex)
            {
                ShowLog("获取证书单位名称异常：" + ex.Message + System.Environment.NewLine + "引发错误的堆栈：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书有效期
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                if (QueryPrimaryCertInfo() == "ErrorString")
                {
                    ShowLog("証書控件未加載");
                    return "";
                }

                // Field 6 of GetCertInfo holds the validity text, which is then rewritten below.
                string validDate = InvokeOnControl<string>(ReadCertValidDate, "");
                if (string.IsNullOrEmpty(validDate))
                {
                    return "";
                }
                // The first two lookups are both replaced with the same string, and the third is
                // removed. An empty or null read returns "" before this point.
                return validDate.Replace(ResourceStrings.StringLookup.YuuP4f5KU1T(1308024), ResourceStrings.StringLookup.YuuP4f5KU1T(69476))
                    .Replace(ResourceStrings.StringLookup.YuuP4f5KU1T(1308030), ResourceStrings.StringLookup.YuuP4f5KU1T(69476))
                    .Replace(ResourceStrings.StringLookup.YuuP4f5KU1T(1308036), "");
            }
            catch (Exception ex)
            {
                ShowLog("获取证书有效期异常：" + ex.Message + System.Environment.NewLine + "引发错误的堆栈：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书DN
        /// </summary>
        public override string GetCertDN(string strCertInfo)
        {
            try
            {
                // The strCertInfo argument is not used. The DN always comes from the currently
                // selected certificate.
                if (QueryPrimaryCertInfo() == "ErrorString")
                {
                    ShowLog("証書控件未加載");
                    return "";
                }

                // Reads field 1 of GetCertInfo.
                return InvokeOnControl<string>(ReadCertDN, "");
            }
            catch (Exception ex)
            {
                ShowLog("获取证书DN异常：" + ex.Message + System.Environment.NewLine + "引发错误的堆栈：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书内容（BASE64）
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                if (QueryPrimaryCertInfo() == "ErrorString")
                {
                    ShowLog("証書控件未加載");
                    return "";
                }

                // Field 8 of GetCertInfo. ReadEncryptCert reads the same field.
                return InvokeOnControl<string>(ReadCertContent, "");
            }
            catch (Exception ex)
            {
                ShowLog("获取证书内容异常：" + ex.Message + System.Environment.NewLine + "引发错误的堆栈：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 在控件所在线程上执行操作
        /// </summary>
        private T InvokeOnControl<T>(ResultFunc<T> action, T defaultValue = default(T))
        {
            // Fallback when no control is set: up to 5 attempts to build a HostForm on the calling
            // thread, with a 500 ms pause after each, stopping as soon as axHncaCtrl1 is non-null.
            // A control made here belongs to the calling thread, not to the STA thread.
            for (int i = 0; CertControl == null && i < 5; i++)
            {
                HiddenForm = new HostForm();
                HiddenForm.StartPosition = FormStartPosition.Manual;
                HiddenForm.Location = new System.Drawing.Point(-1000, -1000);
                HiddenForm.Size = new System.Drawing.Size(10, 10);
                HiddenForm.Opacity = 0;
                HiddenForm.ShowInTaskbar = false;
                HiddenForm.FormBorderStyle = FormBorderStyle.None;
                HiddenForm.Visible = false;
                HiddenForm.CreateControl();
                CertControl = HiddenForm.axHncaCtrl1;
                Thread.Sleep(500);
            }
            if (CertControl == null)
            {
                ShowLog("证书控件创建失败");
                return defaultValue;
            }
            // Invoke needs a window handle, so handle creation is forced before marshalling.
            if (!CertControl.IsHandleCreated)
            {
                try
                {
                    CertControl.CreateControl();
                }
                catch (Exception ex)
                {
                    ShowLog("控件句柄创建异常：" + ex.Message);
                    return defaultValue;
                }
                if (!CertControl.IsHandleCreated)
                {
                    // Waits briefly once, then checks the handle a final time below and returns
                    // the default if it is still missing.
                    Thread.Sleep(50);
                }
            }
            if (!CertControl.IsHandleCreated)
            {
                ShowLog("控件句柄未创建");
                return defaultValue;
            }
            // Invoke runs synchronously, so these captured locals hold the delegate's outcome by
            // the time it returns.
            T result = defaultValue;
            Exception invokeException = null;
            try
            {
                // The delegate runs on the thread that owns the control's handle, which is the STA
                // thread for the static control, and the caller blocks until it finishes.
                CertControl.Invoke(new MethodInvoker(() =>
                {
                    try
                    {
                        result = action();
                    }
                    catch (Exception ex)
                    {
                        // The exception is captured instead of letting Invoke rethrow it, so
                        // failures inside the action are logged separately from failures of the
                        // marshalling itself.
                        invokeException = ex;
                    }
                }));
            }
            catch (Exception ex)
            {
                // Marshalling can throw on its own, for example when the handle has gone. The
                // default value is then returned.
                ShowLog("控件调用异常：" + ex.Message);
                return defaultValue;
            }
            if (invokeException != null)
            {
                ShowLog("控件执行异常：" + invokeException.Message);
                return defaultValue;
            }
            return result;
        }

        #endregion

        #region 页面JS处理，提供页面JS代码

        /// <summary>
        /// 客户端js(字符格式的)
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS() //客户端JS
        {
            // The generated script calls containerObj, the page-side control object, directly.
            // Each function name carries the plugin prefix that the first function returns.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("function Alvorio_Caeo1MXwihAI2LtDOAB() { return \"AlvorioOcx\"; }"); //添加插件名称
            sb.AppendLine("function AlvorioOcx_Load() { return 'nocrl'; }"); //证书是否为双证书，没有双证书的设置为“nocrl” ，双证书写“crl_dualcert”
            // Encryption uses the certificate that the page's EpClientObj().GetEncryptCertBase64()
            // returns.
            sb.AppendLine("function AlvorioOcx_EncrypteCert(retInt, retStr){ return containerObj.GMSM2EncryptEnvelop(retStr,EpClientObj().GetEncryptCertBase64()); } ");
            sb.AppendLine("function AlvorioOcx_DecrypteCert(retInt, retStr){ return containerObj.GMSM2DecryptEnvelop(retStr); } ");
            sb.AppendLine("function AlvorioOcx_LoadCert(retInt, retStr){ return 1; } ");
            sb.AppendLine("function AlvorioOcx_LoadFileCert(retInt,retStr) { return AlvorioOcx_LoadCert(retInt,retStr); } ");
            sb.AppendLine("function AlvorioOcx_DataVerify(retInt, retStr,strData,strCer) { return containerObj.GMSM2VerifySign(strData,retStr,strCer); } ");
            sb.AppendLine("function AlvorioOcx_DataSign(retInt, retStr) ");
            sb.AppendLine("{ ");
            sb.AppendLine("return containerObj.GMSM2Sign(\"\",retStr); ");
            sb.AppendLine("}");
            sb.AppendLine("function AlvorioOcx_GetCertInfo(retInt, retStr){ ");
            // The switch maps property codes to page functions. Unknown codes fall to the subject
            // function, and code 401 always reports 1.
            sb.AppendLine("switch(retStr){ ");
            sb.AppendLine("case \"201\": ");
            sb.AppendLine("return endpiont_getunitname();  ");//单位名称
            sb.AppendLine("case \"deviceNum\":");
            sb.AppendLine("return AlvorioOcx_GetDeviceNum(); ");  //获取设备序列号
            sb.AppendLine("case \"401\":");//证书是否有效
            sb.AppendLine("return 1; ");
            sb.AppendLine("case \"101\": ");
            sb.AppendLine("return endpiont_getlastname(); ");//单位名称
            sb.AppendLine("case \"0\": ");
            sb.AppendLine("return GetCertSubject(); ");
            sb.AppendLine("case \"601\":");//证书有效期
            sb.AppendLine("return endpiont_getvaliddate();");
            sb.AppendLine("case \"1\":");//证书主题
            sb.AppendLine("return endpiont_getdn(); ");
            sb.AppendLine("case \"3\":");//证书序列号
            sb.AppendLine("return AlvorioOcx_GetCertSerialNumber(); ");
            sb.AppendLine("case \"801\":");//数字证书类型标识(个人/机构)
            sb.AppendLine("return  \"\"; ");
            sb.AppendLine("case \"301\":");//SM2 密钥交换证书信息（Base64）
            sb.AppendLine("return  AlvorioOcx_GetCertExchangeBase64();");
            sb.AppendLine("default: ");
            sb.AppendLine("return AlvorioOcx_GetCertSubject(); ");
            sb.AppendLine("} ");
            sb.AppendLine("} ");
            // Returns a fixed string of "code-label" pairs separated by commas.
            sb.AppendLine("function AlvorioOcx_GetCertPropertyList(retInt) { ");
            // This list is what the page shows as available properties. It uses the same codes as
            // the switch in AlvorioOcx_GetCertInfo.
            sb.AppendLine("return \"3-证书序列号,201-认证机构,0-第三级OU,6-Base64编码格式的签名证书,deviceNum-USBKEY设备号,0-完整证书主题项\"; ");
            sb.AppendLine("} ");
            sb.AppendLine("function EpointxOcx_GetCertURL() { ");
            sb.AppendLine("return \"\"; ");
            sb.AppendLine("} ");
            return sb;
        }

        /// <summary>
        /// 客户端obj(object对象格式的)
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj() //客户端对象
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("function GetOcx(){ return containerObj;  }"); //返回的是ocx所在的div容器对象
            sb.AppendLine("function LoadCertSuccess() { }");//设置加载后观察者回调函数
            return sb;
        }

        #endregion

        #region 客户端交互JS代码

        /// <summary>
        /// 客户端交互js
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            // No interaction script is supplied; an empty builder is returned.
            return new StringBuilder();
        }

        #endregion

        #region 印章插件名称

        /// <summary>
        /// 印章插件名称
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            // No seal plugin name is supplied.
            return "";
        }

        #endregion

        /// <summary>
        /// 制证类型
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            return "1";
        }

        /// <summary>
        /// 验证USBKEY 的正确性
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public override int CheckUserPin(string key)
        {
            try
            {
                // Unlike InvokeOnControl, this path creates a form on the calling thread and calls
                // the control directly, without Invoke.
                if (CertControl == null)
                {
                    HostForm form = new HostForm();
                    CertControl = form.axHncaCtrl1;
                }
                CertControl.SetCertChooseType(1);
                CertControl.SetCertEx("201", "", "", "", "", "", "1"); //SetCertEx接口为了静默获取证书，而不弹证书选择框
                // Field 0, the subject, is passed to CheckUkey together with the key.
                string retStr2 = CertControl.GetCertInfo(0, "");  //得到证书
                // Three-state result: CheckUkey returning 0 maps to 1, any other value maps to 0,
                // and an exception maps to 2.
                if (CertControl.CheckUkey(key, retStr2) == 0) //验证UKEY是否有效
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                ShowLog("验证证书异常-> ex:" + ex.Message + System.Environment.NewLine + "引发错误的堆栈：" + ex.StackTrace);
                return 2;
            }
        }

        /// <summary>
        /// 证书类型
        /// </summary>
        /// <returns></returns> 
        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// 获取设备序列号
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            try
            {
                if (QueryPrimaryCertInfo() == "ErrorString")
                {
                    ShowLog("証書控件未加載");
                    return "";
                }

                return InvokeOnControl<string>(ReadDeviceNumber, "");
            }
            catch (Exception ex)
            {
                ShowLog("取证方法提示异常：" + ex.Message + System.Environment.NewLine + "引发错误的堆栈：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 判断是否需要判断IE是否以管理员身份启动
        /// </summary>
        /// <returns></returns>
        public override bool NeedRootCheck()
        {
            return false;
        }

        /// <summary>
        /// 返回标签签章数据存储结构      
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Three fixed entries. If two lookup keys were equal, Add would throw.
            Dictionary<string, string> T = new Dictionary<string, string>();
            T.Add(ResourceStrings.StringLookup.YuuP4f5KU1T(329860), ResourceStrings.StringLookup.YuuP4f5KU1T(329872));
            T.Add(ResourceStrings.StringLookup.YuuP4f5KU1T(329884), ResourceStrings.StringLookup.YuuP4f5KU1T(1855106));
            T.Add(ResourceStrings.StringLookup.YuuP4f5KU1T(332708), ResourceStrings.StringLookup.YuuP4f5KU1T(1857070));
            return T;
        }

        #region 业务辅助函数
        /// <summary>
        /// 静默选择签名证书
        /// </summary>
        private string SelectPrimaryCert()
        {
            try
            {
                // Choose type 1 followed by SetCertEx selects a certificate without a dialog. The
                // ToString of the returned object is passed back to the caller.
                CertControl.SetCertChooseType(1);
                return CertControl.SetCertEx("201", "", "", "", "", "", "1").ToString();
            }
            catch (Exception ex)
            {
                ShowLog("结果：-> " + ex.Message);
                return "ErrorString";
            }
        }

        /// <summary>
        /// 静默选择交换证书
        /// </summary>
        private string SelectSecondaryCert()
        {
            try
            {
                // Uses exactly the same arguments as SelectPrimaryCert, so both select the
                // certificate in the same way.
                CertControl.SetCertChooseType(1);
                return CertControl.SetCertEx("201", "", "", "", "", "", "1").ToString();
            }
            catch (Exception ex)
            {
                ShowLog("结果：-> " + ex.Message);
                return "ErrorString";
            }
        }

        /// <summary>
        /// 读取证书序列号
        /// </summary>
        private string ReadCertSerialNumber()
        {
            try
            {
                // The first GetCertInfo argument picks the field: 2 serial, 0 subject, 1 DN, 6
                // validity, 8 content, 9 device. The "?? """ keeps ToString from being called on
                // null.
                return (CertControl.GetCertInfo(2, "") ?? "").ToString();
            }
            catch (Exception ex)
            {
                ShowLog("结果：-> " + ex.Message);
                return "ErrorString";
            }
        }

        /// <summary>
        /// 读取证书主题
        /// </summary>
        private string ReadCertSubject()
        {
            try
            {
                return (CertControl.GetCertInfo(0, "") ?? "").ToString();
            }
            catch (Exception ex)
            {
                ShowLog("结果：-> " + ex.Message);
                return "ErrorString";
            }
        }

        /// <summary>
        /// 读取证书单位信息
        /// </summary>
        private string ReadCertUnitInfo()
        {
            try
            {
                return (CertControl.GetCertInfo(0, "") ?? "").ToString();
            }
            catch (Exception ex)
            {
                ShowLog("结果：-> " + ex.Message);
                return "ErrorString";
            }
        }

        /// <summary>
        /// 读取证书有效期
        /// </summary>
        private string ReadCertValidDate()
        {
            try
            {
                return (CertControl.GetCertInfo(6, "") ?? "").ToString();
            }
            catch (Exception ex)
            {
                ShowLog("结果：-> " + ex.Message);
                return "ErrorString";
            }
        }

        /// <summary>
        /// 读取证书DN
        /// </summary>
        private string ReadCertDN()
        {
            try
            {

                return (CertControl.GetCertInfo(1, "") ?? "").ToString();
            }
            catch (Exception ex)
            {
                ShowLog("结果：-> " + ex.Message);
                return "ErrorString";
            }
        }

        /// <summary>
        /// 读取证书内容
        /// </summary>
        private string ReadCertContent()
        {
            try
            {
                return (CertControl.GetCertInfo(8, "") ?? "").ToString();
            }
            catch (Exception ex)
            {
                ShowLog("结果：-> " + ex.Message);
                return "ErrorString";
            }
        }

        /// <summary>
        /// 读取交换证书
        /// </summary>
        private string ReadEncryptCert()
        {
            try
            {
                // Reads field 8, the same as ReadCertContent.
                return (CertControl.GetCertInfo(8, "") ?? "").ToString();
            }
            catch (Exception ex)
            {
                ShowLog("结果：-> " + ex.Message);
                return "ErrorString";
            }
        }

        /// <summary>
        /// 获取USB Key设备序列号
        /// </summary>
        private string ReadDeviceNumber()
        {
            try
            {
                // The certificate is selected again here, even though GetDeviceNum already
                // selected it through QueryPrimaryCertInfo.
                CertControl.SetCertChooseType(1);
                CertControl.SetCertEx("201", "", "", "", "", "", "1");
                return (CertControl.GetCertInfo(9, "") ?? "").ToString();
            }
            catch (Exception ex)
            {
                ShowLog("获取USB Key设备序列号异常：" + ex.Message);
                return "ErrorString";
            }
        }

        #endregion

        #region 签名验证

        /// <summary>
        /// 证书签名。
        /// </summary>
        /// <param name="strData">待签名数据</param>
        /// <param name="iType">类型</param>
        /// <returns>成功返回BASE64编码的签名结果，失败返回空字符串</returns>
        public override string SignData(string strData, Int16 iType)
        {
            try
            {
                // The iType argument is not used.
                if (QueryPrimaryCertInfo() == "ErrorString")
                {
                    ShowLog("証書控件未加載");
                    return "";
                }

                // The first argument to GMSM2Sign is passed empty, the same as in the generated
                // page script for AlvorioOcx_DataSign.
                return InvokeOnControl<string>(() => (CertControl.GMSM2Sign("", strData) ?? "").ToString(), "");
            }
            catch (Exception e)
            {
                ShowLog("服务器签名->webSignData捕获异常:" + e.Message +
                System.Environment.NewLine + "引发错误的堆栈:" + e.StackTrace + " <br> data: " + strData);
                return "";
            }
        }

        /// <summary>
        /// 签名验证
        /// </summary>
        /// <param name="strOrgData">原始数据</param>
        /// <param name="strCer">签名证书</param>
        /// <param name="StrDs">签名后的值</param>
        /// <param name="iCerIndex"></param>
        /// <param name="strRptKey"></param>
        /// <param name="iSignType"></param>
        /// <param name="iCaType"></param>
        /// <returns>返回验证结果</returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, Int16 iCerIndex, string strRptKey, Int16
            iSignType, Int16 iCaType)
        {
            try
            {
                if (QueryPrimaryCertInfo() == "ErrorString")
                {
                    ShowLog("証書控件未加載");
                    return "";
                }

                // A null result from GMSM2VerifySign maps to 2, and 2 is also the default if the
                // call fails. Only 0 produces the first lookup string; 1, 2 or any other value
                // produce the second.
                int nr = InvokeOnControl<int>(() => {
                    object verifyResult = CertControl.GMSM2VerifySign(StrDs, strOrgData, strCer);
                    if (verifyResult != null)
                        return Convert.ToInt32(verifyResult);
                    return 2;
                }, 2);
                if (nr == 0)
                {
                    return ResourceStrings.StringLookup.YuuP4f5KU1T(11968);
                }
                return ResourceStrings.StringLookup.YuuP4f5KU1T(70514);
            }
            catch (Exception e)
            {
                ShowLog("签名验证-> ex: " + e.Message + System.Environment.NewLine + "引发错误的堆栈：" + e.StackTrace +
                    " <br> <hr/> strOrgData: " + strOrgData + " <br>strCer: " + strCer + " <br>StrDs: " + StrDs);
                return "";
            }
        }

        /// <summary>
        /// 服务端验证
        /// </summary>
        /// <param name="strOrgData">原文数据</param>
        /// <param name="strCert">证书</param>
        /// <param name="strSign">签名</param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string strOrgData, string strCert, string strSign)
        {
            try
            {
                // The inputs are not examined. The success path returns the same lookup string
                // that DataVerify returns for a non-zero result.
                WriteLog(NorvoBex.CABase.LogLevel.Info, "服务器端GM验签B端未实现");
                return ResourceStrings.StringLookup.YuuP4f5KU1T(70514);
            }
            catch (Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "服务器端GM验签失败:" + e.Message + System.Environment.NewLine + "引发错误的堆栈:" + e.StackTrace);
                return ResourceStrings.StringLookup.YuuP4f5KU1T(11968);
            }
        }

        #endregion

        #region 加解密相关

        /// <summary>
        /// 获取证书中的交换证书BASE64格式
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                // Returns "" right away when CertControl is null, because QuerySecondaryCertInfo
                // returns the sentinel in that case.
                if (QuerySecondaryCertInfo() == "ErrorString")
                {
                    ShowLog("交换証書控件未加載");
                    return "";
                }

                return InvokeOnControl<string>(ReadEncryptCert, "");
            }
            catch (Exception ex)
            {
                ShowLog("获取交换证书异常->" + ex.Message + System.Environment.NewLine + "引发错误的堆栈:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 加密签名数据
        /// </summary>
        /// <param name="strData">待加密数据</param>
        /// <param name="keyFilePath">密钥文件路径</param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string keyFilePath)
        {
            // A key file takes priority. Its PEM markers are stripped, then "\r\n" pairs, then any
            // remaining "\n". For example, "-----BEGIN PUBLIC KEY-----\nABC\nDEF\n-----END PUBLIC
            // KEY-----\n" becomes "ABCDEF".
            if (System.IO.File.Exists(keyFilePath))
            {
                ShowLog("存在密钥文件:" + keyFilePath);
                string keyBase64 = System.IO.File.ReadAllText(keyFilePath).Replace("-----BEGIN PUBLIC KEY-----", "").Replace("-----END PUBLIC KEY-----", "");
                keyBase64 = keyBase64.Replace("\r\n", "");
                keyBase64 = keyBase64.Replace("\n", "");
                try
                {
                    // Called directly on the calling thread, not through InvokeOnControl. Any
                    // exception here returns "".
                    return CertControl.GMSM2EncryptEnvelop(strData, keyBase64);
                }
                catch (Exception ex)
                {
                    ShowLog("加密失败->" + ex.Message + System.Environment.NewLine + "引发错误的堆栈:" + ex.StackTrace);
                    return "";
                }
            }
            ShowLog("不存在密钥文件:" + keyFilePath);
            try
            {
                if (QuerySecondaryCertInfo() == "ErrorString")
                {
                    ShowLog("交换証書控件未加載");
                    return "";
                }

                // Without a key file, field 8 of the selected certificate is read and used as the
                // envelope recipient. Reading it and encrypting are two separate marshalled calls.
                string base64 = InvokeOnControl<string>(() => (CertControl.GetCertInfo(8, "") ?? "").ToString(), "");
                return InvokeOnControl<string>(() => (CertControl.GMSM2EncryptEnvelop(strData, base64) ?? "").ToString(), "");
            }
            catch (Exception ex)
            {
                ShowLog("加密失败->" + ex.Message + System.Environment.NewLine + "引发错误的堆栈:" + ex.StackTrace);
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
                if (QuerySecondaryCertInfo() == "ErrorString")
                {
                    ShowLog("交换証書控件未加載");
                    return "";
                }

                // A null result becomes "". A failure selecting the certificate or decrypting also
                // returns "".
                return InvokeOnControl<string>(() => (CertControl.GMSM2DecryptEnvelop(strData) ?? "").ToString(), "");
            }
            catch (Exception ex)
            {
                ShowLog("解密失败->" + ex.Message + System.Environment.NewLine + "引发错误的堆栈:" + ex.StackTrace);
                return "";
            }
        }

        #endregion

    }
}
