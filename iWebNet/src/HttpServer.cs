/*
 * Runs a local HTTPS endpoint that takes JSON commands from a fixed list of host addresses, does
 * certificate, signing, seal, printing and machine-query work for each command, and returns the
 * changed request as JSON. Init chooses a port, registers the listen prefix, installs a
 * certificate through TLSUtil, starts the listener, can build the CA and PDF objects from startup
 * parameters, and then enters ThreadStartListener. That loop serves one request at a time until
 * GetContext throws. A POST body is deserialized into TBFileCAQuery, HandleRequest fills in its
 * fields in place, and Writer serializes it back. intCaType, strOSignInfo and the Cabase and
 * PDFBase objects on iWebContext.Instance carry over between requests, so an "init" or "oosign"
 * command changes how later commands behave.
 */
using NorvoBex;
using NorvoBex.TBFile;
using static Alvorio.ZTB.WebControls.EpDocShowCtl;
using iWebNet.Forms;

using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Drawing.Printing;
using Newtonsoft.Json.Linq;

using System.Diagnostics;
using Microsoft.Win32;

namespace iWebNet
{
    /// <summary>
    /// Each instance owns one HttpListener. The CA type code and the static sign info are shared by
    /// every request that instance serves.
    /// </summary>
    public class HttpServer
    {
        /// <summary>
        /// 日志对象定义
        /// </summary>
        public static ILog EpCALogger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Entries are compared by exact string equality with the text before the first colon of
        /// the request's UserHostAddress. An address matches only if it is spelled the same way.
        /// </summary>
        private static string[] ALLOW_HOST = { "127.0.0.1", "localhost", "::1", "10.0.69.72", "10.0.69.71" };
        /// <summary>
        /// Starts as the default base port. Init overwrites it with the port getAvaliablePort
        /// picks, so after Init it holds the port in use.
        /// </summary>
        private static int port = 21345;
        /// <summary>
        /// Holds the first and last port of an inclusive range: 21345 to 21348 by default, four
        /// candidates. getAvaliablePort can replace both bounds.
        /// </summary>
        private static int[] PORT_POOL = { port, port + 3 };
        /// <summary>
        /// HTTP server
        /// </summary>
        System.Net.HttpListener listeren;
        /// <summary>
        /// Selects the CA implementation through AlvoRioCA.GetCAInstance and is passed to CAInit.
        /// It keeps the constructor's value until an "init" startup parameter or an "init" request
        /// sets it.
        /// </summary>
        int intCaType;
        /// <summary>
        /// Static, so it is shared across instances. The "oosign" command stores the tokenname here
        /// and "snc" returns it. Before any "oosign" it is null.
        /// </summary>
        public static string strOSignInfo;

        public HttpServer()
        {
            // The listener is created here but gets no prefix and is not started until Init runs.
            listeren = new System.Net.HttpListener();

            // Placeholder CA type that holds until a real code is parsed from "init".
            intCaType = 999;
        }

        /// <summary>
        /// Returns -1 only when HttpListener is unsupported. Otherwise it returns port, even if a
        /// step in the try block failed. That failure is only logged, and port then holds whatever
        /// getAvaliablePort set, or the default if that call threw.
        /// </summary>
        public int Init()
        {

            // HttpListener depends on OS support, so the server stops early rather than throwing
            // later when prefixes are added.
            if (!System.Net.HttpListener.IsSupported)
            {
                EpCALogger.Error("HttpListener Not Supported!");
                return -1;
            }

            try
            {

                EpCALogger.Info("HTTP服务器初始化...");
                // This throws when every port in the pool is taken. The outer catch logs it, and
                // the listener is never started.
                port = getAvaliablePort();
                EpCALogger.Info(string.Format("获取HTTP服务端端口为：{0}", port));
                // Anonymous means no client authentication at the HTTP layer. Access is limited
                // only by the host check in IsVaildateRequest.
                listeren.AuthenticationSchemes = AuthenticationSchemes.Anonymous;
                //优先级最高，获取配置文件中的监听地址
                string listenUrl = "";
                // A non-empty ListenUrl setting takes priority. Otherwise the server binds to
                // https on the loopback address.
                if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["ListenUrl"]))
                {
                    listenUrl = ConfigurationManager.AppSettings["ListenUrl"].ToString();
                }
                else
                {
                    listenUrl = string.Format("https://127.0.0.1");
                }
                listeren.Prefixes.Add(string.Format(listenUrl + ":{0}/", port));

                //X509Certificate Install
                TLSUtil.X509CertificateInstall(listenUrl.Replace("https://", "").Split('/')[0].ToString(), port.ToString());
                //启动Https服务
                listeren.Start();
                EpCALogger.Info("HTTP服务器初始化成功!");
                // The listener is already started at this point. If Int32.Parse throws on a
                // non-numeric "init" value, the catch below logs it and ThreadStartListener never
                // runs, so requests are accepted by the OS but never answered.
                if (iWebContext.Instance.Dic_Param.ContainsKey("init"))
                {
                    EpCALogger.InfoFormat("智能PDF菜单注册：【{0}】", iWebContext.Instance.Dic_Param["init"]);
                    intCaType = Int32.Parse(iWebContext.Instance.Dic_Param["init"]);
                    iWebContext.Instance.Cabase = AlvoRioCA.GetCAInstance(intCaType);
                    // Routes the CA object's log events into this class's log4net logger through
                    // Cabase_LogInfo.
                    iWebContext.Instance.Cabase.LogInfo += new CABase.logDelegate(Cabase_LogInfo);
                }

                if (iWebContext.Instance.Dic_Param.ContainsKey("pdftype"))
                {
                    EpCALogger.InfoFormat("智能PDF控件注册：【{0}】", iWebContext.Instance.Dic_Param["pdftype"]);
                    // The control class name is the fixed namespace plus the pdftype value, for
                    // example "Alvorio.ZTB.WebControls.X" for "X". GetType returns null for an
                    // unknown name, and PDFBase is then left as it was.
                    string strdll = "Alvorio.ZTB.WebControls." + iWebContext.Instance.Dic_Param["pdftype"];
                    Type type = Assembly.Load("Alvorio.ZTB.WebControls").GetType(strdll);
                    if (type != null)
                    {
                        iWebContext.Instance.PDFBase = Activator.CreateInstance(type) as IPdf;
                    }
                }
                //启动Thread一直循环监听端口请求
                ThreadStartListener();
            }
            catch (Exception ex)
            {
                EpCALogger.Error("HTTP服务器启动失败", ex);
            }
            return port;
        }

        /// <summary>
        /// Maps each CA log level to the logger method of the same level. A level not listed in the
        /// switch is silently dropped.
        /// </summary>
        private void Cabase_LogInfo(CABase.LogLevel loglevel, string info)
        {
            switch (loglevel)
            {
                case CABase.LogLevel.Debug:
                    EpCALogger.Debug(info);
                    break;
                case CABase.LogLevel.Info:
                    EpCALogger.Info(info);
                    break;
                case CABase.LogLevel.Warn:
                    EpCALogger.Warn(info);
                    break;
                case CABase.LogLevel.Error:
                    EpCALogger.Error(info);
                    break;
            }
        }


        /// <summary>
        /// Requests are handled strictly one after another on the calling thread. Any slow command,
        /// such as the printing form or a CA hardware call, holds up every later request.
        /// GetContext sits outside the try, so an exception from it ends the loop and returns
        /// control to Init.
        /// </summary>
        private void ThreadStartListener()
        {
            while (true)
            {
                // Note: The GetContext method blocks while waiting for a request.  
                HttpListenerContext context = listeren.GetContext();

                // 根据传入的请求方式，获取对应方法参数
                try
                {
                    //合法性判断
                    IsVaildateRequest(context);
                    // Only POST carries a command. The whole body is read as UTF-8 JSON and must
                    // deserialize into TBFileCAQuery.
                    if (context.Request.HttpMethod.Equals("POST"))
                    {
                        string input = ParseInput(context.Request) ;
                        TBFileCAQuery request = null ;
                        // An empty body deserializes to null. HandleRequest then throws on
                        // request.body, and the catch writes that exception's message back to the
                        // caller.
                        request = JsonConvert.DeserializeObject<TBFileCAQuery>(input);
                        HandleRequest(request);
                        // The response is the same request object after HandleRequest has changed
                        // it, so results travel in the fields the caller sent, such as certobject,
                        // ext and the signature lists.
                        Writer(JsonConvert.SerializeObject(request), context);
                    }
                    else if (context.Request.HttpMethod.Equals("GET"))
                    {
                        // A GET with shutdown=true ends the whole process at once, without sending
                        // a response.
                        if ((context.Request.QueryString["shutdown"] != null) && (context.Request.QueryString["shutdown"].Equals("true"))) {
                            System.Environment.Exit(0);
                        }
                        // Reports status with the current CA type. If no Cabase has been set yet,
                        // this throws and the caller gets the exception message instead.
                        Writer("合法性检验成功,智能平台，验证结果cabase" + iWebContext.Instance.Cabase.CAType().ToString() + " " + DateTime.Now.ToString() + "完成", context);
                    }
                    else
                    {
                        // Any other method, such as a CORS preflight OPTIONS, gets only CORS
                        // headers and an empty body.
                        context.Response.StatusCode = 200;
                        context.Response.Headers.Add("Access-Control-Allow-Origin", "*");
                        context.Response.Headers.Add("Access-Control-Allow-Credentials", "true");
                        context.Response.Headers.Add("Access-Control-Allow-Methods", "POST, GET, PUT, OPTIONS, HEAD");
                        context.Response.Headers.Add("Access-Control-Allow-Headers", "Origin,X-Requested-With,Content-Type,Accept");
                        context.Response.Headers.Add("Content-Type", "application/json");
                        context.Response.Close();
                    }
                }
                catch (Exception e)
                {
                    // Failures, including the host check rejection, are returned as a plain
                    // message with status 200. The caller has to tell errors from results by the
                    // content alone.
                    Writer(e.Message, context);
                }

               
                 
            }
        }

        /// <summary>
        /// Has the RemoteCertificateValidationCallback shape. It accepts a server certificate only
        /// when there are no SSL policy errors at all.
        /// </summary>
        private static bool CheckValidationResult(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors errors)
        {
            return errors == System.Net.Security.SslPolicyErrors.None;
        }
        /// <summary>
        /// Signals rejection by throwing instead of returning a value. ThreadStartListener relies
        /// on that exception reaching its catch, which writes the message back.
        /// </summary>
        private void IsVaildateRequest(HttpListenerContext request)
        {
            bool hostAllowed = false;
            string hostname = request.Request.UserHostAddress.Split(':')[0];
            foreach (string host in ALLOW_HOST)
            {
                if (hostname.Equals(host))
                {
                    hostAllowed = true;
                    break;
                }
            }
            if (!hostAllowed) {
                throw new Exception("对不起，您没有权限请求该资源！"); 
            }
        }

        private void ReqRel()
        {
        }

        /// <summary>
        /// Returns true only when a PDF control exists and GetImgStr gave a non-empty string. Each
        /// successful call also adds qzendtime and imagestr to ext and updates the CA pin by
        /// calling SetPin.
        /// </summary>
        public bool GetSeal(string pdftype, TBFileCAQuery request)
        {


            try
            {
                if (!string.IsNullOrEmpty(pdftype))
                {
                    // The cached control is kept when its class name ends with "Control" followed
                    // by pdftype. Otherwise the type named by the namespace plus pdftype is loaded
                    // and, if found, replaces PDFBase.
                    if (iWebContext.Instance.PDFBase == null || !iWebContext.Instance.PDFBase.GetType().Name.EndsWith("Control" + pdftype))
                    {
                        string strdll = "Alvorio.ZTB.WebControls." + pdftype;
                        Type type = Assembly.Load("Alvorio.ZTB.WebControls").GetType(strdll);
                        if (type != null)
                        {
                            iWebContext.Instance.PDFBase = Activator.CreateInstance(type) as IPdf;
                        }
                    }
                }

                // pdfpath must be present in ext. It is the file passed to both PDF control calls
                // below.
                string PDFAddress = Convert.ToString(request.body.qrinfo.ext["pdfpath"]);
                // Clears values left by an earlier call, for example a previous entry in the
                // "@"-separated pdftype loop, so that the Add calls below do not fail on an
                // existing key. imagestr is removed only when qzendtime is present.
                if (request.body.qrinfo.ext.ContainsKey("qzendtime"))
                {
                    request.body.qrinfo.ext.Remove("qzendtime");
                    request.body.qrinfo.ext.Remove("imagestr");
                }
                if (iWebContext.Instance.PDFBase != null)
                {
                    //防伪信息
                    string qzendtime = iWebContext.Instance.PDFBase.GetQZEndTime(PDFAddress);
                    request.body.qrinfo.ext.Add("qzendtime", qzendtime);
                    EpCALogger.Info("防伪信息：" + qzendtime);

                    //印章
                    string imagestr = iWebContext.Instance.PDFBase.GetImgStr(0, PDFAddress);
                    request.body.qrinfo.ext.Add("imagestr", imagestr);
                    // When the image string is exactly "none", the pin is cleared with empty
                    // values. Otherwise it is set from the PDF path and the current certificate
                    // serial number.
                    if (imagestr == "none")
                    {
                        iWebContext.Instance.Cabase.SetPin("", "");
                    }
                    else
                    {
                        iWebContext.Instance.Cabase.SetPin(PDFAddress, iWebContext.Instance.Cabase.GetCertSN());
                    }

                    
                    // "none" is not empty, so that case still returns true and stops the pdftype
                    // loop in HandleRequest.
                    if (string.IsNullOrEmpty(imagestr))
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure, including a missing pdfpath key, is logged at Info level and falls
                // through to return false.
                EpCALogger.Info("获取印章失败" + e.ToString());
            }

            return false;
        }

        /// <summary>
        /// 处理Request返回数据
        /// </summary>
        /// <param name="request"></param>
        private void HandleRequest(TBFileCAQuery request)
        {
            // A request without body or qrinfo is sent back unchanged.
            if (request.body == null || request.body.qrinfo == null)
            {
                return;
            }

            EpCALogger.Info("Start " + request.body.qrinfo.qrcodetype);

            //设置cabase对象
            string qrcodetype = request.body.qrinfo.qrcodetype; 
            // Each recognised qrcodetype returns from its case. Any other value, null included,
            // skips every case and reaches the general fill at the end of the method.
            switch (qrcodetype) { 
                case "init":
                    // Replaces the shared CA object. Every later command in this process uses the
                    // new platform code until another "init" arrives.
                    intCaType = Int32.Parse(request.body.qrinfo.platformcode);
                    iWebContext.Instance.Cabase = AlvoRioCA.GetCAInstance(intCaType);
                    EpCALogger.Info("程序初始化成功" + intCaType.ToString());
                    return;

                case "checkkey":
                    // Both the CA init and the certificate init are called every time. The status
                    // is "success" only when both return 1.
                    int nInit = iWebContext.Instance.Cabase.CAInit(intCaType);
                    int nCert = iWebContext.Instance.Cabase.CertInit(0,"","");
                    if (nInit == 1 && nCert == 1)
                    {
                        request.body.qrstatus = "success";
                    }
                    else
                    {
                        request.body.qrstatus = "fail";
                    }

                    
                    return;
                // The certificate getters that follow create certobject when the caller left it
                // null. Each getter is called again for its log line, so the logged value comes
                // from a separate call.
                case "serial":
                    if (request.body.qrinfo.certobject == null)
                        request.body.qrinfo.certobject = new CertObject();
                    request.body.qrinfo.certobject.sn = iWebContext.Instance.Cabase.GetCertSN();
                    EpCALogger.Info("(serial)加密锁序列号: " + iWebContext.Instance.Cabase.GetCertSN());
                    return;
                case "unit":
                    if (request.body.qrinfo.certobject == null)
                        request.body.qrinfo.certobject = new CertObject();
                    request.body.qrinfo.certobject.cn = iWebContext.Instance.Cabase.GetCertUnitName();
                    EpCALogger.Info("(unit)单位名称: " + iWebContext.Instance.Cabase.GetCertUnitName());
                    return;
                case "sign":
                    if (request.body.qrinfo.certobject == null)
                        request.body.qrinfo.certobject = new CertObject();
                    request.body.qrinfo.certobject.signcert = iWebContext.Instance.Cabase.GetCertConext();
                    EpCALogger.Info("(sign)签名证书: " + iWebContext.Instance.Cabase.GetCertConext());
                    return;
                case "decry":
                    if (request.body.qrinfo.certobject == null)
                        request.body.qrinfo.certobject = new CertObject();
                    request.body.qrinfo.certobject.decryptcert = iWebContext.Instance.Cabase.GetCertEncrypt();
                    EpCALogger.Info("(decry)加密证书: " + iWebContext.Instance.Cabase.GetCertEncrypt());
                    return;
                case "hardware": { 
                    if (request.body.qrinfo.certobject == null) 
                        request.body.qrinfo.certobject = new CertObject();
                    request.body.qrinfo.certobject.devicenum = iWebContext.Instance.Cabase.GetDeviceNum();
                    EpCALogger.Info("(hardware)加密锁硬件编号: " + iWebContext.Instance.Cabase.GetDeviceNum());
                    return;
                }
                case "skid":
                    if (request.body.qrinfo.certobject == null) request.body.qrinfo.certobject = new CertObject();
                    request.body.qrinfo.certobject.skid = iWebContext.Instance.Cabase.GetCertSKID();
                    EpCALogger.Info("(skid)证书ID: " + iWebContext.Instance.Cabase.GetCertSKID());
                    return;
                // pdftype may list several control names separated by "@". For "A@B", A is tried
                // first and B only if GetSeal for A returned false.
                case "getseal":
                    string pdftype = Convert.ToString(request.body.qrinfo.ext["pdftype"]);
                    if (pdftype.Contains("@"))
                    {
                        string[] arrpdftype = pdftype.Split('@');
                        for (int i = 0; i < arrpdftype.Length; i++)
                        {
                            if (GetSeal(arrpdftype[i].ToString(), request))
                            {
                                break;
                            }
                        }

                    }
                    else
                    {
                        GetSeal(pdftype, request);
                    }
                    return;
                case "yxq":
                    if (request.body.qrinfo.certobject == null) request.body.qrinfo.certobject = new CertObject();
                    request.body.qrinfo.certobject.yxq = iWebContext.Instance.Cabase.GetCertValidDate();
                    EpCALogger.Info("(yxq)"  + iWebContext.Instance.Cabase.GetCertValidDate());
                    return;
                // Signs each org value with the current CA and stores the result in signed, then
                // attaches the signing certificate. signatureobjects must be non-null.
                case "biaa":{
                    int i;
                    for (i = 0; i < request.body.qrinfo.signatureobjects.Count; i++)
                    {
                        SignBean signBean = request.body.qrinfo.signatureobjects[i];
                        signBean.signed = iWebContext.Instance.Cabase.SignData(signBean.org, 0);
                        EpCALogger.Info("第" + i.ToString() + "个:" + signBean.org + "\r\n");
                        EpCALogger.Info("(biaa)第" + i.ToString() + "个:" + signBean.signed + "\r\n");
                    }
                    if (request.body.qrinfo.certobject == null) request.body.qrinfo.certobject = new CertObject();
                    request.body.qrinfo.certobject.signcert = iWebContext.Instance.Cabase.GetCertConext();
                    EpCALogger.Info("(biaa)签名证书:" + iWebContext.Instance.Cabase.GetCertConext());
                    return;
                }
                // Re-initialises the CA with the stored type before verifying. Each entry's org,
                // cert and signed values are checked, and the result goes into desc.
                case "bica":{
                    iWebContext.Instance.Cabase.CAInit(intCaType);
                    int i;
                    for (i = 0; i < request.body.qrinfo.signatureobjects.Count; i++)
                    {
                        SignBean signBean = request.body.qrinfo.signatureobjects[i];
                        signBean.desc = iWebContext.Instance.Cabase.DataVerify(signBean.org, signBean.cert, signBean.signed, 0, "", 0, 0);
                        EpCALogger.Info("第" + i.ToString() + "个:" + signBean.org + "\r\n" + "签名证书：" + signBean.cert + "\r\n" + "待签名数据：" + signBean.signed + "\r\n" + "签名结果：" + signBean.desc + "\r\n");
                    }
                    return;
                }
                // The decryption certificate is attached first. clientkey is read from ext once
                // per entry, so an empty decryptobjects list never reads it.
                case "caen":{
                    if (request.body.qrinfo.certobject == null) request.body.qrinfo.certobject = new CertObject();
                    request.body.qrinfo.certobject.decryptcert = iWebContext.Instance.Cabase.GetCertEncrypt();
                    
                    int i;
                    for (i = 0; i < request.body.qrinfo.decryptobjects.Count; i++)
                    {
                        string clientkey = Convert.ToString(request.body.qrinfo.ext["clientkey"]);
                        DecryBean decryBean = request.body.qrinfo.decryptobjects[i];
                        decryBean.encryed = iWebContext.Instance.Cabase.GetEncryptSK(decryBean.org, clientkey);
                    }
                    return;
                }
                // Fills each entry's org from its encryed value. This is the reverse direction of
                // "caen".
                case "cade":{
                    int i;
                    for (i = 0; i < request.body.qrinfo.decryptobjects.Count; i++)
                    {
                        DecryBean decryBean = request.body.qrinfo.decryptobjects[i];
                        decryBean.org = iWebContext.Instance.Cabase.GetDecryptSK(decryBean.encryed);
                        EpCALogger.Info("第" + i.ToString() + "个:" + decryBean.encryed + "\r\n");
                    }
                    return;
                }
                case "dn":{
                    if (request.body.qrinfo.certobject == null) request.body.qrinfo.certobject = new CertObject();
                    request.body.qrinfo.certobject.dn = iWebContext.Instance.Cabase.GetCertDN("");
                    EpCALogger.Info("(dn)用户DN：" + iWebContext.Instance.Cabase.GetCertDN(""));
                    return;
                }
                // The subject is returned in ext["certsubject"], not in certobject.
                case "certsubject": { 
                    if (request.body.qrinfo.certobject == null) request.body.qrinfo.certobject = new CertObject();
                    request.body.qrinfo.ext["certsubject"] = iWebContext.Instance.Cabase.GetCertSubject();
                    EpCALogger.Info("(certsubject)证书信息：" + iWebContext.Instance.Cabase.GetCertSubject());
                    return;
                }
                // Overwrites the supplied pin in ext with the numeric check result, so the pin
                // itself is not echoed back.
                case "checkpin":{
                    string pin = request.body.qrinfo.ext["pin"].ToString();
                    int checkResult = iWebContext.Instance.Cabase.CheckUserPin(pin);
                    request.body.qrinfo.ext["pin"] = checkResult.ToString();
                    return;
                }
                // Stores the token name in the static field for a later "snc" request and reports
                // "success".
                case "oosign":{
                    strOSignInfo = Convert.ToString(request.body.qrinfo.ext["tokenname"]);
                    request.body.qrinfo.ext["certsubject"] = "success";
                    return;
                }
                case "snc":{
                    request.body.qrinfo.ext["certsubject"] = strOSignInfo;
                    return;
                }
                // GetPin is expected to return two parts joined by the literal separator. For
                // "abc" + separator + "123" with serial "123", certsubject becomes "abc". A
                // different serial gives "notpin". A string without the separator makes index 1
                // fail, and the catch reports "notpinfile".
                case "getpin":{
                    try
                    {
                        iWebContext.Instance.Cabase.CertInit(0, "", "");
                        
                        string sn = iWebContext.Instance.Cabase.GetCertSN();
                        if (string.IsNullOrEmpty(sn))
                        {
                            request.body.qrinfo.ext["certsubject"] = "fail";
                        }
                        else
                        {
                            string encrypt = iWebContext.Instance.Cabase.GetPin();
                            
                            if (sn == encrypt.Split(new string[] { ".ivmccs" }, StringSplitOptions.None)[1].ToString())
                            {
                                request.body.qrinfo.ext["certsubject"] = encrypt.Split(new string[] { ".ivmccs" }, StringSplitOptions.None)[0].ToString();
                            }
                            else
                            {
                                request.body.qrinfo.ext["certsubject"] = "notpin";
                            }

                        }

                    }
                    catch (Exception)
                    {
                        request.body.qrinfo.ext["certsubject"] = "notpinfile";
                    }

                    return;
                }
                // The machine-query cases from here to "so58" each call one static AlvoRioCA
                // helper, reading at most one ext value. Each writes one ext key, which is not
                // always named after the command; for example "so55" writes qzendtime.
                case "ad91":{
                    string value = AlvoRioCA.GetiWebOAMac(request.body.qrinfo.ext["pin"].ToString());
                    request.body.qrinfo.ext["oa01"] = value;
                    return;
                }
                case "oa01":{
                    string value = AlvoRioCA.GetMac(request.body.qrinfo.ext["pin"].ToString());
                    request.body.qrinfo.ext["oa01"] = value;
                    return;
                }
                case "oa02":{
                    string value = AlvoRioCA.GetiWebOAIp();
                    request.body.qrinfo.ext["Operate_Status"] = value;
                    return;
                }
                case "oa15":{
                    string value = AlvoRioCA.GetActiveIp();
                    request.body.qrinfo.ext["Operate_Status"] = value;
                    return;
                }
                case "ad92":{
                    string value = AlvoRioCA.EpGetHardDiskID();
                    request.body.qrinfo.ext["ad92"] = value;
                    return;
                }
                case "oa18":{
                    string value = AlvoRioCA.GetHostName();
                    request.body.qrinfo.ext["oa18"] = value;
                    return;
                }
                case "oa96":{
                    string value = AlvoRioCA.GetiWebOAMacExt();
                    request.body.qrinfo.ext["longobject"] = value;
                    return;
                }
                case "ad94":{
                    string value = AlvoRioCA.GetiWeboaCPUID();
                    request.body.qrinfo.ext["ad94"] = value;
                    return;
                }
                case "ad95":{
                    string value = AlvoRioCA.GetiWeboaMotherBoardSerialNumber();
                    request.body.qrinfo.ext["ad95"] = value;
                    return;
                }
                case "so51":{
                    string value = AlvoRioCA.GetiWeboaHardDeskID4WMI();
                    request.body.qrinfo.ext["so51"] = value;
                    return;
                }
                case "so55":{
                    string value = AlvoRioCA.GetiWeboaHDAll();
                    request.body.qrinfo.ext["qzendtime"] = value;
                    return;
                }
                case "so56":{
                    string value = AlvoRioCA.GetiWeboaCPUIDAll();
                    request.body.qrinfo.ext["so56"] = value;
                    return;
                }
                case "so58":{
                    string value = AlvoRioCA.GetDriverVersion(request.body.qrinfo.ext["alg"].ToString());
                    request.body.qrinfo.ext["so58"] = value;
                    return;
                }
                // Writes the device company into certobject.devcompany.
                case "changepin":{
                    if (request.body.qrinfo.certobject == null)
                        request.body.qrinfo.certobject = new CertObject();
                    request.body.qrinfo.certobject.devcompany = iWebContext.Instance.Cabase.GetDevCompany();
                    EpCALogger.Info("(hardware)加密锁硬件编号: " + iWebContext.Instance.Cabase.GetDevCompany());
                    return;
                }
                // jsondata is logged here. H5Print parses it and blocks this request until its
                // print form is closed.
                case "iweboahi":{
                    EpCALogger.Info("HTML5 HiWebCleint打印 开始 \n");
                    string json = request.body.qrinfo.ext["jsondata"].ToString();
                    EpCALogger.Info("HTML5 HiWebCleint打印 开始 \n" + json);
                    H5Print(request);
                    return;
                }
                // Opens the foaurl page and returns the outcome as the text "True" or "False" in
                // certsubject.
                case "oa82":{
                    EpCALogger.Info("浏览器 开始 \n");
                    string foaurl = request.body.qrinfo.ext["foaurl"].ToString();
                    EpCALogger.Info("浏览器 开始 \n" + foaurl);
                    bool oaresult = StartBrowser(request);
                    request.body.qrinfo.ext["certsubject"] = oaresult.ToString();
                    return;
                }
                // keylength must be numeric, or Convert.ToInt32 throws and the caller receives the
                // exception message.
                case "biap":{
                    string keylength = request.body.qrinfo.ext["keylength"].ToString();
                    string certbase64 = request.body.qrinfo.ext["certbase64"].ToString();
                    string encrysecret = AlvoRioCA.GetEpSealData(Convert.ToInt32(keylength), certbase64);
                    request.body.qrinfo.ext["encrysecret"] = encrysecret;
                    return;
                }
                // Takes the encrysecret produced by the "biap" step together with the certificate
                // and returns the seal image in certsubject.
                case "sereas":{
                    string keylength = request.body.qrinfo.ext["keylength"].ToString();
                    string encrysecret = request.body.qrinfo.ext["encrysecret"].ToString();
                    string certbase6402 = request.body.qrinfo.ext["certbase64"].ToString();
                    string picbase64 = AlvoRioCA.MakeSeal(Convert.ToInt32(keylength), encrysecret, certbase6402);
                    request.body.qrinfo.ext["certsubject"] = picbase64;
                    return;
                }
                case "sesews":{
                    string keylength = request.body.qrinfo.ext["keylength"].ToString();
                    string encrysecret = request.body.qrinfo.ext["encrysecret"].ToString();
                    string certbase6402 = request.body.qrinfo.ext["certbase64"].ToString();
                    string picbase64 = AlvoRioCA.ModSeal(Convert.ToInt32(keylength), encrysecret, certbase6402);
                    request.body.qrinfo.ext["certsubject"] = picbase64;
                    return;
                }
                // Builds a seal from a supplied picture and image type instead of a secret.
                case "datanew":{
                    string picdata = request.body.qrinfo.ext["picbase64"].ToString();
                    string imgtype = request.body.qrinfo.ext["imgtype"].ToString();
                    string certbase6402 = request.body.qrinfo.ext["certbase64"].ToString();
                    string picbase64 = AlvoRioCA.MakeNewSeal(picdata, imgtype, certbase6402);
                    request.body.qrinfo.ext["certsubject"] = picbase64;
                    return;
                }
                // Uses the platform code sent in ext, not the stored intCaType.
                case "renewal":{
                    string tsdata = request.body.qrinfo.ext["tsdata"].ToString();
                    string platformcode = request.body.qrinfo.ext["platformcode"].ToString();
                    string rqstatus = iWebContext.Instance.Cabase.RenewalKey(Convert.ToInt32(platformcode), tsdata);
                    request.body.qrinfo.ext["certsubject"] = rqstatus;
                    return;
                }
                case "orgcode":{
                    if (request.body.qrinfo.certobject == null) request.body.qrinfo.certobject = new CertObject();
                    request.body.qrinfo.certobject.OrganizationCode = Convert.ToString(iWebContext.Instance.Cabase.GetUnitOrgNum());
                    EpCALogger.Info("(orgcode)获取单位组织机构代码：" + iWebContext.Instance.Cabase.GetUnitOrgNum());
                    return;
                }
                case "signallcn":{
                    if (request.body.qrinfo.certobject == null) request.body.qrinfo.certobject = new CertObject();
                    request.body.qrinfo.certobject.cn = iWebContext.Instance.Cabase.ClientSignCertAllCN();
                    EpCALogger.Info("(signallcn)获取单位信息：" + iWebContext.Instance.Cabase.ClientSignCertAllCN());
                    return;
                }

                case "signuppernn":{
                    if (request.body.qrinfo.certobject == null) request.body.qrinfo.certobject = new CertObject();
                    request.body.qrinfo.certobject.cn = iWebContext.Instance.Cabase.GetUnitNameForPersonKey();
                    EpCALogger.Info("(signuppernn)获取单位信息：" + iWebContext.Instance.Cabase.GetUnitNameForPersonKey());
                    return;
                }

                // certbase64 must be present. The seal identifier is returned in
                // certobject.GetSealInfo.
                case "getsealinfo":{

                    if (request.body.qrinfo.certobject == null) request.body.qrinfo.certobject = new CertObject();

                    string base64 = request.body.qrinfo.ext["certbase64"].ToString();

                    string sealinfo = iWebContext.Instance.Cabase.GetSealInfo(base64);
                    EpCALogger.Info("(getsealinfo)获取印章唯一编号ByCarbase64：" + sealinfo);
                    request.body.qrinfo.certobject.GetSealInfo = sealinfo;

                    EpCALogger.Info("(getsealinfo)获取印章唯一编号ByCarbase64：" + sealinfo);
                    return;
                }


                // The certificate type is turned into a string and returned under the "oa96x" ext
                // key.
                case "oa96x":
                    {

                        if (request.body.qrinfo.certobject == null) request.body.qrinfo.certobject = new CertObject();

                        string outType = iWebContext.Instance.Cabase.GetCerType().ToString();
                        request.body.qrinfo.ext["oa96x"] = outType;
                        EpCALogger.Info("(oa96x)证书类型：" + outType);


                        return;
                    }

                // The cases from here to the end of the switch call AlvoRioCA helpers for the
                // key's files and return each helper's string result in certsubject.
                case "ukin":
                    {
                        
                        string result = AlvoRioCA.IsUKIn();
                        request.body.qrinfo.ext["certsubject"] = result;


                        return;
                    }
                case "ukfileex":
                    {

                        string result = AlvoRioCA.IsFileExists(request.body.qrinfo.ext["filename"].ToString());
                        request.body.qrinfo.ext["certsubject"] = result;


                        return;
                    }
                case "ukdel":
                    {

                        string result = AlvoRioCA.DeleteFile(request.body.qrinfo.ext["filename"].ToString());
                        request.body.qrinfo.ext["certsubject"] = result;


                        return;
                    }
                // filename and stringcontent are passed as the two WriteFile arguments, held in
                // variables named className and methodName.
                case "ukwritestr":
                    {

                        string className = request.body.qrinfo.ext["filename"].ToString();
                        string methodName = request.body.qrinfo.ext["stringcontent"].ToString();

                        string result = AlvoRioCA.WriteFile(className, methodName);
                        request.body.qrinfo.ext["certsubject"] = result;


                        return;
                    }
            }

            // The general fill does not create certobject. It needs certobject, signatureobjects
            // and decryptobjects all non-null, or it throws and the error message is returned.
            request.body.qrinfo.certobject.devicenum = iWebContext.Instance.Cabase.GetDeviceNum();
            request.body.qrinfo.certobject.dognum = iWebContext.Instance.Cabase.GetCertSN();
            request.body.qrinfo.certobject.signcert = iWebContext.Instance.Cabase.GetCertConext();
            request.body.qrinfo.certobject.decryptcert = iWebContext.Instance.Cabase.GetCertEncrypt();
            // Signs every entry, and then the next loop decrypts every entry. Both run within one
            // request.
            for (int i = 0; i < request.body.qrinfo.signatureobjects.Count; i++)
            {
                SignBean signBean = request.body.qrinfo.signatureobjects[i];
                signBean.signed = iWebContext.Instance.Cabase.SignData(signBean.org, 0);
            }
            for (int i = 0; i < request.body.qrinfo.decryptobjects.Count; i++)
            {
                
                DecryBean decryBean = request.body.qrinfo.decryptobjects[i];
                decryBean.org = iWebContext.Instance.Cabase.GetDecryptSK(decryBean.encryed);
            }


        }

        /// <summary>
        /// 从Request获取输入的内容转换为字符串
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private string ParseInput(HttpListenerRequest request)
        {
            // Obtain a response object.
            try
            {
                // Reads the body in 1024-byte chunks and decodes each chunk as UTF-8 before
                // appending it. The stream is closed once it reports end of input.
                Stream stream = request.InputStream;
                int count = 0;
                byte[] buffer = new byte[1024];
                StringBuilder requestBuilder = new StringBuilder();
                while ((count = stream.Read(buffer, 0, 1024)) > 0)
                {
                    requestBuilder.Append(Encoding.UTF8.GetString(buffer, 0, count));
                }
                stream.Flush();
                stream.Close();
                stream.Dispose();
                return requestBuilder.ToString();
            }

            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Writer
        /// </summary>
        /// <param name="str"></param>
        public void Writer(String str, HttpListenerContext request)
        {
            // Status is 200 for both results and error messages.
            request.Response.StatusCode = 200;
            request.Response.Headers.Add("Access-Control-Allow-Origin", "*");

            request.Response.ContentType = "application/json";

            request.Response.ContentEncoding = Encoding.UTF8;
            byte[] reply = Encoding.UTF8.GetBytes(str);
            // The length is set from the encoded bytes before writing, so it counts bytes, not
            // characters.
            request.Response.ContentLength64 = reply.Length;
            Stream outstream = request.Response.OutputStream;
            outstream.Write(reply, 0, reply.Length);
            // Closing the output stream completes the response.
            outstream.Close();
        }

        /// <summary>
        /// Takes one snapshot of active TCP listeners and returns the first free port in the
        /// inclusive pool range. HttpPort=8000, for example, tries 8000 through 8003. The thrown
        /// message keeps the default range text even when HttpPort is set.
        /// </summary>
        private int getAvaliablePort()
        {
            IPEndPoint[] ipEndPoints = IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners();
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["HttpPort"]))
            {
                // The configured port becomes the new lower bound, and the upper bound is three
                // above it.
                PORT_POOL[0] = Convert.ToInt32(ConfigurationManager.AppSettings["HttpPort"]);
                PORT_POOL[1] = PORT_POOL[0] + 3;
            }

            for (int i = PORT_POOL[0]; i <= PORT_POOL[1]; i++)
            {
                if (!PortInUse(i, ipEndPoints))
                {
                    return i;
                }
            }
            throw new Exception("No available port(21345~21348)");
        }

        /// <summary>
        /// Compares port numbers only. A listener on any local address marks the port as used.
        /// </summary>
        private bool PortInUse(int port, IPEndPoint[] ipEndPoints)
        {
            bool inUse = false;

            foreach (IPEndPoint endPoint in ipEndPoints)
            {
                if (endPoint.Port == port)
                {
                    inUse = true;
                    break;
                }
            }

            return inUse;
        }
        /// <summary>
        /// jsondata must be a JSON object whose values are strings. Each property becomes one
        /// entry, key to value, for the print form. defaultprint is read before the empty check, so
        /// it must be present even when there is nothing to print.
        /// </summary>
        private bool H5Print(TBFileCAQuery pdfPath)
        {
            Dictionary<string, string> PrintPDFFilesInfo = new Dictionary<string, string>();
            string jsondataOA = pdfPath.body.qrinfo.ext["jsondata"].ToString();
            string defaultprint = pdfPath.body.qrinfo.ext["defaultprint"].ToString();
            foreach (var arr in (JsonConvert.DeserializeObject(jsondataOA) as JObject)) 
            {
                PrintPDFFilesInfo.Add(arr.Key, (string)arr.Value);
            }
            // An empty object prints nothing and reports Operate_Result "fail".
            if (PrintPDFFilesInfo.Count == 0) {
                pdfPath.body.qrinfo.ext["Operate_Result"] = "fail";
                return false;
            }

            frmPrintProgress frmPrintPro = new frmPrintProgress();
            frmPrintPro.StartPosition = FormStartPosition.CenterScreen; //表示在屏幕的中心显示启动
            frmPrintPro.TopLevel = true;
            frmPrintPro.PrintFiles = PrintPDFFilesInfo;
            // usercookie is optional. It is passed to the form only when present and non-empty.
            if (pdfPath.body.qrinfo.ext.ContainsKey("usercookie") && !string.IsNullOrEmpty(pdfPath.body.qrinfo.ext["usercookie"])) 
            {
                frmPrintPro.userCookie = pdfPath.body.qrinfo.ext["usercookie"].ToString();
                EpCALogger.Info("根据pingPageAddress获取使用的WebApp版本：" + frmPrintPro.userCookie);
            }
            frmPrintPro.isUseDefaultPrintsetting = defaultprint;
            frmPrintPro.TopMost = true;
            // Application.Run shows the form on this thread and returns only when the form closes.
            // The listener loop waits until then, and only afterwards is Operate_Result set to
            // "true".
            Application.Run(frmPrintPro);
            pdfPath.body.qrinfo.ext["Operate_Result"] = "true";
            return true;
        }

        /// <summary>
        /// Returns true once a process has started for foaurl and false when the URL is rejected or
        /// both start attempts fail.
        /// </summary>
        private bool StartBrowser(TBFileCAQuery PageAddress)
        {
            string v_arguments = PageAddress.body.qrinfo.ext["foaurl"].ToString();

            Uri v_uri;
            // Only absolute http or https URLs are accepted. Anything else is logged and refused
            // before any process is started.
            if (!Uri.TryCreate(v_arguments, UriKind.Absolute, out v_uri) || (v_uri.Scheme != Uri.UriSchemeHttp && v_uri.Scheme != Uri.UriSchemeHttps))
            {
                EpCALogger.Error("------不能启动浏览器:");
                return false;
            }

            // Both "ie" and "chrome" select explorer.exe with the URL as its argument. Any other
            // value is reset to "ie". A missing browsertype key lands in the catch and returns
            // false.
            string v_execFileName = Environment.GetEnvironmentVariable("windir") + @"\explorer.exe";
            string v_bType = "ie";
            try {
                v_bType = PageAddress.body.qrinfo.ext["browsertype"].ToString();
                switch (v_bType) {
                    case "ie":
                        v_execFileName = Environment.GetEnvironmentVariable("windir") + @"\explorer.exe";
                        break;
                    case "chrome":
                        v_execFileName = Environment.GetEnvironmentVariable("windir") + @"\explorer.exe";
                        break;
                    default:
                        v_bType = "ie";
                        break;
                }
            } catch (Exception e) {
                EpCALogger.Error("------不能启动浏览器:", e);
                return false;
            }



            System.Diagnostics.Process execProcess = null;
            try
            {
                // If starting explorer.exe fails, a second try starts a process named by the
                // browser type text, "ie" or "chrome". Only a failure of that second try returns
                // false.
                execProcess = new System.Diagnostics.Process();
                execProcess.StartInfo.Arguments = v_arguments;
                execProcess.StartInfo.FileName = v_execFileName;
                execProcess.Start();
            }
            catch (Exception)
            {
                try
                {
                    execProcess.StartInfo.FileName = v_bType;
                    execProcess.Start();
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return true;
        }


    }
}
