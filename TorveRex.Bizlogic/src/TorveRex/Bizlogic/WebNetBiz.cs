/*
 * Serves local HTTP requests that drive a certificate and signing component (Cabase) and a
 * seal/PDF component (PDFBase), keeping both in the shared iWebContext singleton along with the
 * logger and the Dic_Param settings. InitCaType builds both components from Dic_Param, so that
 * dictionary has to be filled before it runs. HandleRequest then picks an operation from
 * qrcodetype, calls the component and writes each result back into the same request object, which
 * the caller serialises and wraps with GenResponse. IsVaildateRequest limits callers to the
 * allowed host list. RunFunc and RuninSTAThread run component calls on a blocking
 * single-threaded-apartment worker thread, and InitLog4netCfg sets up the daily log file.
 */
using NorvoBex;
using NorvoBex.TBFile;
using TorveRex.Bizlogic.global;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using Nancy;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Alvorio.ZTB.WebControls;
using System.Diagnostics;

namespace TorveRex.Bizlogic
{
    #region 上下文定义

    /// <summary>
    /// HTTP服务上下文
    /// </summary>
    public class iWebContext
    {
        /// <summary>
        /// 单实例
        /// </summary>
        private static iWebContext _instance;

        /// <summary>
        /// 日志记录器
        /// </summary>
        public ILog myLogger = null;

        /// <summary>
        /// 配置字典
        /// </summary>
        public Dictionary<string, string> Dic_Param = new Dictionary<string, string>();

        /// <summary>
        /// CA实例
        /// </summary>
        public CABase Cabase = null;

        /// <summary>
        /// PDF实例
        /// </summary>
        public EpDocShowCtl.IPdf PDFBase = null;

        /// <summary>
        /// 隐藏构造函数
        /// </summary>
        private iWebContext()
        {

        }

        /// <summary>
        /// 单实例构造
        /// </summary>
        public static iWebContext Instance
        {
            // Creates the single instance on first read, and every later read returns that same
            // object, so all callers share one Dic_Param, one Cabase and one PDFBase.
            get
            {
                if (_instance == null)
                {
                    _instance = new iWebContext();
                }
                return _instance;
            }
        }

    }
    #endregion

    #region 处理业务类
    /// <summary>
    /// HTTP服务调用中心
    /// </summary>
    public class WebNetBiz
    {
        #region Static 日志
        /// <summary>
        /// 记录日志
        /// </summary>
        public static ILog EpCALogger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        #endregion

        #region 定义访问白名单
        /// <summary>
        /// Starts at 999 and is replaced by InitCaType from the CAType setting or by a "CAType"
        /// request; the CAInit and VerifyData operations pass this current value to the CA
        /// component.
        /// </summary>
        public static int intCaType = 999;
        /// <summary>
        /// 允许访问的白名单
        /// </summary>
        private static string[] ALLOW_HOST = new string[] { "127.0.0.1" };

        #endregion

        /// <summary>
        /// Stays null until a SetOFDSignMode request stores five values joined by '&amp;';
        /// GetOFDSignMode hands it back unchanged, so it can be null if nothing was set.
        /// </summary>
        public static string strOSignInfo = null;

        #region 静态方法 - 初始化加载登陆上下文
        /// <summary>
        /// 初始加CA组件与印章组件
        /// </summary>
        public static void InitCaType()
        {
            // The CA component is created only when the setting is present; otherwise Cabase keeps
            // its current value, which is null at startup.
            if (iWebContext.Instance.Dic_Param.ContainsKey("CAType"))
            {
                EpCALogger.InfoFormat("HttpServer init CaType is {0}", iWebContext.Instance.Dic_Param["CAType"]);
                // int.Parse throws if the setting is not a plain integer, and the CA instance is
                // then not created.
                intCaType = int.Parse(iWebContext.Instance.Dic_Param["CAType"]);
                iWebContext.Instance.Cabase = AlvoRioCA.GetCAInstance(intCaType);
                // Routes the CA component's own log messages through Cabase_LogInfo into
                // EpCALogger.
                iWebContext.Instance.Cabase.LogInfo += new CABase.logDelegate(Cabase_LogInfo);
            }
            if (iWebContext.Instance.Dic_Param.ContainsKey("PDFType"))
            {
                EpCALogger.InfoFormat("HttpServer init PDFType is {0}", iWebContext.Instance.Dic_Param["PDFType"]);
                // The '+' is the reflection separator for a nested type, so a PDFType of "002"
                // names the class PDF002 nested inside EpDocShowCtl.
                string typeName = "Alvorio.ZTB.WebControls.EpDocShowCtl+PDF" + iWebContext.Instance.Dic_Param["PDFType"];
                Assembly assemlbl = Assembly.Load("NorvoBex");
                var temp = assemlbl.GetType(typeName);
                // If the type is not found, PDFBase stays unchanged; if the type does not
                // implement IPdf, the 'as' cast stores null.
                if (temp != null)
                {
                    iWebContext.Instance.PDFBase = Activator.CreateInstance(temp) as EpDocShowCtl.IPdf;
                }
            }
        }

        /// <summary>
        /// Maps the CA component's log levels onto the same log4net levels; any other level value
        /// matches no case and the message is dropped.
        /// </summary>
        static void Cabase_LogInfo(CABase.LogLevel loglevel, string info)
        {
            switch (loglevel)
            {
                case NorvoBex.CABase.LogLevel.Debug:
                    EpCALogger.Debug(info);
                    break;
                case NorvoBex.CABase.LogLevel.Info:
                    EpCALogger.Info(info);
                    break;
                case NorvoBex.CABase.LogLevel.Warn:
                    EpCALogger.Warn(info);
                    break;
                case NorvoBex.CABase.LogLevel.Error:
                    EpCALogger.Error(info);
                    break;
            }
        }
        #endregion

        /// <summary>
        /// 解析入参JSON字符串
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string ParseInput(System.IO.Stream s)
        {
            // Reads the whole stream in 1 KB chunks until Read returns 0 and decodes the collected
            // bytes only once at the end, so a UTF-8 character split across two chunks still
            // decodes correctly; the input stream is closed afterwards and cannot be read again.
            try
            {
                int tmp = 0;
                byte[] body = new byte[1024];
                MemoryStream ms = new MemoryStream();
                while ((tmp = s.Read(body, 0, 1024)) > 0)
                {
                    ms.Write(body, 0, tmp);
                }
                string input = Encoding.UTF8.GetString(ms.ToArray());
                s.Flush();
                s.Close();
                s.Dispose();
                return input;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// HTTP请求处理
        /// </summary>
        /// <param name="request"></param>
        public virtual void HandleRequest(TBFileCAQuery request)
        {
            // A request without body or qrinfo comes back unchanged, and the caller gets no error.
            if (null == request.body || null == request.body.qrinfo)
            {
                return;
            }
            // Every branch writes its result into request.body.qrinfo (certobject, ext or the item
            // lists) or into qrstatus, so the caller returns the same object it passed in.
            switch (request.body.qrinfo.qrcodetype)
            {
                case "CAType":
                    {
                        // Reuses the CA instance already held by TBContext when its type matches
                        // the requested number, and builds a new instance only when it differs.
                        intCaType = int.Parse(request.body.qrinfo.platformcode);
                        if (TBContext.Instance.CAContext.CAType == intCaType)
                        {
                            iWebContext.Instance.Cabase = TBContext.Instance.CAContext.cbase;
                        }
                        else
                        {
                            iWebContext.Instance.Cabase = AlvoRioCA.GetCAInstance(intCaType);
                        }
                        EpCALogger.Info("Change CAType To:" + intCaType);
                        break;
                    }
                case "CAInit":
                    {
                        // Both initialisation steps run even if the first one fails; qrstatus
                        // becomes "1" only when both return 1, and "0" otherwise.
                        int ret = RunFunc(() => iWebContext.Instance.Cabase.CAInit(intCaType));
                        int ret2 = RunFunc(() => iWebContext.Instance.Cabase.CertInit(0, "", ""));
                        if (ret == 1 && ret2 == 1)
                            request.body.qrstatus = "1";
                        else
                            request.body.qrstatus = "0";
                        break;
                    }
                case "SignCert":
                    {
                        // Many branches follow this pattern and create an empty CertObject only
                        // when the request has none, so fields sent by the client are kept.
                        if (null == request.body.qrinfo.certobject)
                        {
                            request.body.qrinfo.certobject = new CertObject();
                        }
                        request.body.qrinfo.certobject.signcert = iWebContext.Instance.Cabase.GetCertConext();
                        break;
                    }
                case "CheckCert":
                    {
                        // The check result is stored under ext["res"], so ext must already exist
                        // on the request.
                        string res = RunFunc(() => iWebContext.Instance.Cabase.CheckCert());
                        request.body.qrinfo.ext["res"] = res;
                        break;
                    }
                case "EncCert":
                    {

                        if (null == request.body.qrinfo.certobject)
                        {
                            request.body.qrinfo.certobject = new CertObject();
                        }
                        request.body.qrinfo.certobject.decryptcert = iWebContext.Instance.Cabase.GetCertEncrypt();
                        break;
                    }
                case "Encrypt":
                    {
                        if (null == request.body.qrinfo.certobject)
                        {
                            request.body.qrinfo.certobject = new CertObject();
                        }
                        request.body.qrinfo.certobject.decryptcert = iWebContext.Instance.Cabase.GetCertEncrypt();
                        // The encryption certificate is filled in first, then each item's org
                        // value is encrypted with the CertPath read from ext and stored in
                        // encryed, keeping list order.
                        for (int i = 0; i < request.body.qrinfo.decryptobjects.Count; i++)
                        {
                            string certPath = Convert.ToString(request.body.qrinfo.ext["CertPath"]);
                            var item = request.body.qrinfo.decryptobjects[i];
                            item.encryed = iWebContext.Instance.Cabase.GetEncryptSK(item.org, certPath);
                        }
                        break;
                    }
                case "Decrypt":
                    {


                        // Decrypts each item's encryed value back into org in place; an empty list
                        // leaves the request unchanged.
                        for (int i = 0; i < request.body.qrinfo.decryptobjects.Count; i++)
                        {
                            var item = request.body.qrinfo.decryptobjects[i];
                            item.org = iWebContext.Instance.Cabase.GetDecryptSK(item.encryed);
                        }
                        break;
                    }
                case "SignData":
                    {
                        // Signs each item's org into signed, then attaches the signing certificate
                        // so the receiver can verify the signatures with it.
                        for (int i = 0; i < request.body.qrinfo.signatureobjects.Count; i++)
                        {
                            var item = request.body.qrinfo.signatureobjects[i];
                            item.signed = RunFunc(() => iWebContext.Instance.Cabase.SignData(item.org, 0));
                        }
                        if (null == request.body.qrinfo.certobject)
                        {
                            request.body.qrinfo.certobject = new CertObject();
                        }
                        request.body.qrinfo.certobject.signcert = iWebContext.Instance.Cabase.GetCertConext();
                        break;
                    }
                case "VerifyData":
                    {
                        // The CA component is initialised again with the current intCaType before
                        // verifying, and its return value is ignored; each item's verification
                        // result goes into desc.
                        iWebContext.Instance.Cabase.CAInit(intCaType);
                        for (int i = 0; i < request.body.qrinfo.signatureobjects.Count; i++)
                        {
                            var item = request.body.qrinfo.signatureobjects[i];
                            item.desc = RunFunc(() => iWebContext.Instance.Cabase.DataVerify(item.org, item.cert, item.signed, 0, "", 0, 0));
                        }
                        break;
                    }
                case "Bfjg":
                    {
                        if (null == request.body.qrinfo.certobject)
                        {
                            request.body.qrinfo.certobject = new CertObject();
                        }
                        request.body.qrinfo.certobject.dn = iWebContext.Instance.Cabase.GetCertDN("");
                        break;
                    }
                // "9" and any qrcodetype not listed fall here and run the combined sequence of
                // device number, serial number, both certificates, signing and decryption.
                // certobject is not created in this branch, so the request must already carry one.
                // Cases listed after this label are still matched by their own labels.
                case "9":
                default:
                    {
                        try
                        {
                            request.body.qrinfo.certobject.devicenum = iWebContext.Instance.Cabase.GetDeviceNum();
                            request.body.qrinfo.certobject.dognum = iWebContext.Instance.Cabase.GetCertSN();
                            request.body.qrinfo.certobject.signcert = iWebContext.Instance.Cabase.GetCertConext();
                            request.body.qrinfo.certobject.decryptcert = iWebContext.Instance.Cabase.GetCertEncrypt();
                            for (int i = 0; i < request.body.qrinfo.signatureobjects.Count; i++)
                            {
                                var item = request.body.qrinfo.signatureobjects[i];
                                item.signed = iWebContext.Instance.Cabase.SignData(item.org, 0);
                            }
                            for (int i = 0; i < request.body.qrinfo.decryptobjects.Count; i++)
                            {
                                var item = request.body.qrinfo.decryptobjects[i];
                                item.org = iWebContext.Instance.Cabase.GetDecryptSK(item.encryed);
                            }
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                        break;
                    }
                case "DeviceNum":
                    {
                        if (null == request.body.qrinfo.certobject)
                        {
                            request.body.qrinfo.certobject = new CertObject();
                        }
                        request.body.qrinfo.certobject.devicenum = iWebContext.Instance.Cabase.GetDeviceNum();
                        break;
                    }
                case "ClientSignCertCN":
                    {
                        if (null == request.body.qrinfo.certobject)
                        {
                            request.body.qrinfo.certobject = new CertObject();
                        }
                        request.body.qrinfo.certobject.cn = iWebContext.Instance.Cabase.GetCertUnitName();
                        break;
                    }
                case "ClientSignCertSN":
                    {
                        if (null == request.body.qrinfo.certobject)
                        {
                            request.body.qrinfo.certobject = new CertObject();
                        }
                        request.body.qrinfo.certobject.sn = iWebContext.Instance.Cabase.GetCertSN();
                        break;
                    }
                case "CertSubjectKeyID":
                    {
                        if (null == request.body.qrinfo.certobject)
                        {
                            request.body.qrinfo.certobject = new CertObject();
                        }
                        request.body.qrinfo.certobject.skid = iWebContext.Instance.Cabase.GetCertSKID();
                        break;
                    }
                case "CertYouXiaoQi":
                    {
                        if (null == request.body.qrinfo.certobject)
                        {
                            request.body.qrinfo.certobject = new CertObject();
                        }
                        request.body.qrinfo.certobject.yxq = iWebContext.Instance.Cabase.GetCertValidDate();
                        break;
                    }
                case "QianZhangInfo":
                    {
                        // PDFType may list several seal types joined by '@', for example
                        // "002@004@005": GetSeal tries 002 first, then 004, and stops at the first
                        // one that returns true. Each try runs on its own STA thread and is joined
                        // before the loop moves on, so the lambda reads the current i.
                        string SealType = Convert.ToString(request.body.qrinfo.ext["PDFType"]);
                        //002@004@005
                        if (SealType.Contains("@"))
                        {
                            string[] sealtypelist = SealType.Split(new char[] { '@' });
                            for (int i = 0; i < sealtypelist.Length; i++)
                            {
                                if (RuninSTAThread(() => GetSeal(sealtypelist[i].ToString(), request)))
                                {
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // With a single seal type, the outcome is only what GetSeal writes
                            // into ext; its true/false result is not used here.
                            RuninSTAThread(() => GetSeal(SealType, request));
                        }
                        break;
                    }
                case "GetSealInfo":
                    {
                        if (null == request.body.qrinfo.certobject)
                        {
                            request.body.qrinfo.certobject = new CertObject();
                        }
                        String sealinfoext = request.body.qrinfo.ext["sealinfoext"].ToString();
                        // The seal lookup runs on an STA thread, and its text result is stored in
                        // certobject.GetSealInfo.
                        string ret = RuninSTAThread(() => iWebContext.Instance.Cabase.GetSealInfo(sealinfoext));
                        request.body.qrinfo.certobject.GetSealInfo = ret;
                        break;
                    }
                case "HostName":
                    {
                        string HostName = AlvoRioCA.GetHostName();
                        request.body.qrinfo.ext["HostName"] = HostName;
                        break;
                    }
                case "Mac":
                    {
                        // The MacMode value from ext is passed through unchanged, and the result
                        // goes to ext["Mac"]; the iWebOAMac branch below uses the same keys.
                        string MacMode = request.body.qrinfo.ext["MacMode"];
                        string res = AlvoRioCA.GetMac(MacMode);
                        request.body.qrinfo.ext["Mac"] = res;
                        break;
                    }
                case "HardID":
                    {
                        string HardID = AlvoRioCA.EpGetHardDiskID();
                        request.body.qrinfo.ext["HardID"] = HardID;
                        break;
                    }
                case "ActiveIp":
                    {
                        string Ip = AlvoRioCA.GetActiveIp();
                        request.body.qrinfo.ext["Ip"] = Ip;
                        break;
                    }
                case "iWebOAMac":
                    {
                        string MacMode = request.body.qrinfo.ext["MacMode"];
                        string res = AlvoRioCA.GetiWebOAMac(MacMode);
                        request.body.qrinfo.ext["Mac"] = res;
                        break;
                    }
                case "iWebOAIp":
                    {
                        string Ip = AlvoRioCA.GetiWebOAIp();
                        request.body.qrinfo.ext["Ip"] = Ip;
                        break;
                    }
                case "DriverVersion":
                    {
                        var VersionCode = request.body.qrinfo.ext["DQCode"];
                        string DriverVersion = AlvoRioCA.GetDriverVersion(VersionCode);
                        request.body.qrinfo.ext["DriverVersion"] = DriverVersion;
                        break;
                    }
                case "CheckPin":
                    {
                        String pwd = request.body.qrinfo.ext["pwd"];
                        // The PIN check result, converted to a string, replaces the "pwd" entry in
                        // ext, so the response carries the result instead of the password.
                        string pin = RuninSTAThread(() => (iWebContext.Instance.Cabase.CheckUserPin(pwd).ToString()));
                        request.body.qrinfo.ext["pwd"] = pin;
                        break;
                    }

                //检查临时口令是否有效
                case "CheckTempPwd":
                    {
                        // ext["res"] is set to "1000" when no certificate serial number is found
                        // and to "2000" when any step throws; when a serial number is present, res
                        // is left as the client sent it.
                        try
                        {
                            //相当于CertInit
                            int caType = AlvoRioCA.EpCertInit(0, "", "");

                            String SN = AlvoRioCA.GetCertSN();

                            if (string.IsNullOrEmpty(SN))
                            {
                                request.body.qrinfo.ext["res"] = "1000";
                            }
                        }
                        catch (Exception)
                        {
                            request.body.qrinfo.ext["res"] = "2000";
                        }
                        break;
                    }
                case "SetOFDSignMode":
                    {
                        // Clears the previous value first.
                        strOSignInfo = "";
                        String signmode = Convert.ToString(request.body.qrinfo.ext["signmode"]);
                        String pn = Convert.ToString(request.body.qrinfo.ext["pn"]);
                        String certid = Convert.ToString(request.body.qrinfo.ext["certid"]);
                        String appkey = Convert.ToString(request.body.qrinfo.ext["appkey"]);
                        String appsecret = Convert.ToString(request.body.qrinfo.ext["appsecret"]);

                        // For example, mode "1", pn "a", certid "b", appkey "c" and secret "d"
                        // give "1&a&b&c&d"; any missing value is converted to an empty string but
                        // keeps its slot.
                        strOSignInfo = signmode + "&" + pn + "&" + certid + "&" + appkey + "&" + appsecret;
                        request.body.qrinfo.ext["res"] = "1";
                        break;
                    }
                case "GetOFDSignMode":
                    {
                        request.body.qrinfo.ext["res"] = strOSignInfo;
                        break;
                    }
            }
        }


        #region 静态方法 - 获取印章数据
        /// <summary>
        /// 获取印模数据
        /// </summary>
        /// <param name="pdftype"></param>
        /// <param name="request"></param>
        /// <returns></returns>
        public static bool GetSeal(string pdftype, TBFileCAQuery request)
        {
            // An empty pdftype keeps the current PDFBase. A PDFBase whose class name already ends
            // with "PDF"+pdftype is reused; otherwise a new one is loaded. If that type is not
            // found, the previous PDFBase, possibly of another seal type, stays in use.
            if (!string.IsNullOrEmpty(pdftype))
            {
                if (iWebContext.Instance.PDFBase != null && iWebContext.Instance.PDFBase.GetType().Name.EndsWith("PDF" + pdftype))
                {
                }
                else
                {
                    string typeName = "Alvorio.ZTB.WebControls.EpDocShowCtl+PDF" + pdftype;
                    Type type = Assembly.Load("NorvoBex").GetType(typeName);
                    if (type != null)
                    {
                        iWebContext.Instance.PDFBase = Activator.CreateInstance(type) as EpDocShowCtl.IPdf;
                    }
                }
            }
            // The license key from ext is passed to both seal queries below.
            var liceKey = Convert.ToString(request.body.qrinfo.ext["LicenseKey"]);
            // Removes the entries left by an earlier try, for example the previous type in the '@'
            // loop, so the Add calls below do not meet an existing key; Image is removed only when
            // QZEndTime is present.
            if (request.body.qrinfo.ext.ContainsKey("QZEndTime"))
            {
                request.body.qrinfo.ext.Remove("QZEndTime");
                request.body.qrinfo.ext.Remove("Image");
            }
            if (iWebContext.Instance.PDFBase != null)
            {
                var endtime = iWebContext.Instance.PDFBase.GetQZEndTime(liceKey);
                request.body.qrinfo.ext.Add("QZEndTime", endtime);
                var imgstr = iWebContext.Instance.PDFBase.GetImgStr(0, liceKey);
                request.body.qrinfo.ext.Add("Image", imgstr);
                // QZEndTime and Image are added even when the image is empty, but only a non-empty
                // image string counts as success and stops the caller's loop.
                if (string.IsNullOrEmpty(imgstr))
                {
                    return false;
                }
                return true;
            }
            else
                return false;
        }
        #endregion

        #region 静态方法 - RunFunc活RuninSTAThread
        /// <summary>
        /// Func RunFunc
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="func"></param>
        /// <returns></returns>
        public static T RunFunc<T>(Func<T> func)
        {
            // The BasicDB switch decides whether the call runs on a separate STA thread or
            // directly on the calling thread; either way the caller receives the result or the
            // exception.
            T ret = default(T);
            if (TorveRex.Bizlogic.global.BasicDB.Instance.EnableIWebNetThread)
            {
                ret = RuninSTAThread(() => func.Invoke());
            }
            else
            {
                ret = func.Invoke();
            }
            return ret;
        }

        /// <summary>
        /// 使用STA线程执行
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="func"></param>
        public static T RuninSTAThread<T>(Func<T> func)
        {
            // Starts a new background thread in the STA apartment and joins it, so the caller
            // blocks until the function finishes. The apartment state has to be set before Start.
            // Any exception is caught on the worker and thrown again on the calling thread once
            // the join returns.
            T ret = default(T);
            Exception error = null;
            var t = new Thread(() =>
            {
                try
                {
                    ret = func();
                }
                catch (Exception e)
                {
                    error = e;
                }
            });
            // A background thread does not keep the process alive if the application exits while
            // it is still running.
            t.IsBackground = true;
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            t.Join();
            if (error != null)
            {
                throw error;
            }
            return ret;
        }
        #endregion

        #region 静态方法 - Nancy工具
        /// <summary>
        /// 封装返回结果
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static Response GenResponse(string str)
        {
            // Allows any origin through the CORS header and marks the body as JSON with status
            // 200. The string is written only when Nancy calls Contents, and disposing the
            // StreamWriter also closes the response stream.
            var response = new Response();
            response.Headers.Add("Access-Control-Allow-Origin", "*");
            response.ContentType = "application/json";
            response.StatusCode = HttpStatusCode.OK;
            response.Contents = stream =>
            {
                using (var writer = new StreamWriter(stream))
                {
                    writer.Write(str);
                    writer.Flush();
                }
            };
            return response;
        }

        /// <summary>
        /// 验证是否有效访问
        /// </summary>
        /// <param name="request"></param>
        public static void IsVaildateRequest(Request request)
        {
            bool isVaild = false;
            string host = request.UserHostAddress.Split(':')[0];
            foreach (string h in ALLOW_HOST)
            {
                if (host.Equals(h))
                {
                    isVaild = true;
                    break;
                }
            }

            if (!isVaild)
            {
                // A rejected caller gets a plain Exception with no HTTP status, so the calling
                // route decides what to send back.
                throw new Exception("access denied.");
            }
        }
        #endregion

        #region 日志配置
        /// <summary>
        /// 初始LOG日志记录器
        /// </summary>
        /// <param name="level"></param>
        public static void InitLog4netCfg(Level level)
        {
            //以下为代码配置
            Hierarchy logHierarchy = (Hierarchy)LogManager.CreateRepository("Rep_iWebNet");
            // Appends to a file rolled by date: because StaticLogFileName is false, the
            // DatePattern becomes part of the name, giving LogFiles/ followed by the eight-digit
            // date and iWebNet.log. string.Format with no placeholders returns the folder text as
            // it is.
            RollingFileAppender appFile = new RollingFileAppender();
            appFile.Name = "App_File_iWebNet";
            appFile.AppendToFile = true;
            appFile.File = string.Format(@"LogFiles/", "");
            appFile.ImmediateFlush = true;
            appFile.MaxSizeRollBackups = 30;
            appFile.StaticLogFileName = false;
            appFile.DatePattern = "yyyyMMdd'iWebNet.log'";
            appFile.RollingStyle = RollingFileAppender.RollingMode.Date;

            PatternLayout layout = new PatternLayout();
            // Each line holds the timestamp, the level padded to five characters, the message and
            // a newline.
            layout.ConversionPattern = "%d %-5p - %m%n";
            layout.ActivateOptions();
            appFile.Layout = layout;
            appFile.Encoding = Encoding.UTF8;
            // The layout and appender options take effect only after ActivateOptions, so it must
            // come after all the property assignments.
            appFile.ActivateOptions();

            logHierarchy.Root.Level = level;

            logHierarchy.Root.AddAppender(appFile);
            logHierarchy.Configured = true;
            // Also attaches the same appender to log4net's default repository; loggers taken with
            // LogManager.GetLogger, such as myLogger and EpCALogger, live there and so write to
            // the same daily file.
            BasicConfigurator.Configure(appFile);
            iWebContext.Instance.myLogger = LogManager.GetLogger("Logger");
        }
        #endregion
    }

    /// <summary>
    /// Golobal.Log finds the method that read the property through stack frame 1 and fetches a
    /// logger named "Namespace.Type@Method". Nothing in this class assigns LastMethodName, so the
    /// comparison differs on every read and GetLogger runs each time; log4net returns the same
    /// logger object for the same name. The shared static log field is overwritten on each read.
    /// </summary>
    public class Golobal {
        static string LastMethodName = "";
        static log4net.ILog log = null;
        static public log4net.ILog Log
        {
            get
            {
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                System.Diagnostics.StackFrame sf = st.GetFrame(1);
                System.Reflection.MethodBase methodBase = sf.GetMethod();
                Type type = methodBase.DeclaringType;
                string methodName = type.FullName + "@" + methodBase.Name;
                if (LastMethodName != methodName)
                    log = log4net.LogManager.GetLogger(methodName);
                return log;
            }
        }
    }
    #endregion
}
