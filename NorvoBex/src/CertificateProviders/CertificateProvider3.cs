/*
 * Wraps a COM certificate component, created from a fixed CLSID, and calls every one of its
 * methods late-bound through reflection. CAInit creates the instance and CertInit clears the
 * cached PIN and container id. Most certificate getters then fill the container id lazily through
 * ReadContainerId before calling into the component. SignData and GetDecryptSK share one cached
 * PIN taken from PinEntryDialog and clear it after a failed Login, so the next call prompts again.
 * EpClientJS and EpClientObj emit browser script as text, while CheckUserPin and GetDeviceNum host
 * ActiveX controls in forms that are never shown. Errors are logged and turned into empty strings
 * or status codes, except in GetDeviceNum, which rethrows.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Web;
using CaProviderBase = NorvoBex.CommonCA;
using PinDialogs;


namespace CertificateProviders
{
    /// <summary>
    /// The Obsolete attribute makes the compiler warn at each use of this type. With no access
    /// modifier the class is internal, so it is reachable only inside its own assembly.
    /// </summary>
    [Obsolete("作废，具体咨询CA组")]
    class CertificateProvider3 : NorvoBex.CommonCA
    {
        #region 初始化程序
        /// <summary>
        /// Cached PIN, where an empty string means the user has not entered one yet. The
        /// constructor and CertInit set it to empty, and so does any failed Login in SignData or
        /// GetDecryptSK.
        /// </summary>
        string pin;
        /// <summary>
        /// Current certificate container id, where an empty string means it has not been read yet.
        /// Getters call ReadContainerId when it is empty. If that read fails it stays empty, so
        /// every later getter retries the read and then calls the component with an empty id.
        /// </summary>
        string containerId;
        /// <summary>
        /// The late-bound COM instance. It is null before CAInit and after CAClose. In that state
        /// each method that uses it hits a NullReferenceException inside its own try and returns
        /// its failure value. DataVerifyOnServer is the exception, because it recreates the
        /// instance itself.
        /// </summary>
        object caObject;
        // ProgID数组
        string[] progIds;
        public override int CAType()
        {
            return 17;
        }

        /// <summary>
        /// Returns the array built in the constructor itself, not a copy, so a caller that changes
        /// its elements changes what this provider reports afterwards.
        /// </summary>
        public override string[] GetProgID()
        {
            return progIds;
        }

        /// <summary>
        /// 功能：初始化动态库
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        public override int CAInit(int d)
        {
            // The parameter d is not used. Returns 1 once the COM instance exists. If creating it
            // fails, for example because the class is not registered, the error is logged and the
            // result is 0.
            try
            {
                //创建BJCAX实例
                Type Class1Type = Type.GetTypeFromCLSID(new Guid("FDC39108-CB23-4723-9241-53C980DA6604"));
                caObject = Activator.CreateInstance(Class1Type);
                return 1;
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "CAInit出错：" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
                return 0;
            }
        }

        #endregion
        #region 关闭程序
        /// <summary>
        /// 关闭程序
        /// </summary>
        public override void CAClose()
        {
            // Only drops the reference and does not release the COM object explicitly. Calling
            // CAInit again creates a fresh instance.
            caObject = null;
        }
        #endregion

        #region 初始化证书
        /// <summary>
        /// All three parameters are ignored. Clearing both fields makes the next getter re-read the
        /// certificate and the next signing or decryption prompt for a PIN.
        /// </summary>
        public override int CertInit(int d, string e, string i)
        {
            try
            {
                //设置口令为空
                pin = "";
                //设置证书序列号为空
                containerId = "";
                return 1;
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "CertInit出错：" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
                return 0;
            }
        }
        #endregion
        //获取本台计算机当前用户可用证书，并设置证书序列号
        public string ReadContainerId()
        {

            // Calls LogonGetCert and keeps only the text before the first "<$SPLIT$>". From that
            // segment it takes the text that starts two characters after the index where "<$NO$>"
            // begins and runs to the end. The result overwrites containerId on every call. If
            // "<$SPLIT$>" is absent, IndexOf gives -1 and Substring throws; the exception is
            // logged and "" is returned, but containerId keeps its previous value.
            this.ShowLog("Start GetCertSN LogonGetCert");
            try
            {
                string ICertificates = caObject.GetType().InvokeMember("LogonGetCert", System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { }).ToString();
                this.ShowLog("LogonGetCert return " + ICertificates);
                int iPortList = ICertificates.IndexOf("<$SPLIT$>");
                string myCertlist = ICertificates.Substring(0, iPortList);
                containerId = myCertlist.Substring((myCertlist.IndexOf("<$NO$>") + 2), myCertlist.Length - myCertlist.IndexOf("<$NO$>") - 2);
                return containerId;
            }
            catch (Exception ex)
            {
                this.ShowLog("LogonGetCert error and return " + ex.Message);
                return "";
            }
        }
        #region 取证书唯一标识
        /// <summary>
        /// 取证书唯一标识，用于绑定证书和账号(返回证书的唯一个标识)
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // This is the lazy read. When it fails, containerId is still "" and
                // GetCertNameAndMD5 is called with an empty id.
                if (containerId == "")
                {
                    ReadContainerId();
                }
                object Str1 = caObject.GetType().InvokeMember("GetCertNameAndMD5", System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { containerId });
                // An empty result stops processing here, before decoding. GetCertValidDate calls
                // DecodeCertEx on the same kind of value but has no such check.
                if (Str1.ToString() == "")
                {
                    this.ShowLog("GetCertNameAndMD5返回空字符串，请检查BJCAX的兼容和注册！");
                    return "";
                }

                // Passes the raw GetCertNameAndMD5 result back into DecodeCertEx with the selector
                // 2. GetCertValidDate uses the same call with 12.
                object Str = caObject.GetType().InvokeMember("DecodeCertEx", System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { Str1, 2 });
                return Str.ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "GetCertSN出错：" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
                return "";
            }
        }
        #endregion

        #region 取证书单位名称
        /// <summary>
        /// 功能：取证书单位名称
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                if (containerId == "") { ReadContainerId(); }
                // Reads a field straight from the container id with selector 1, without the
                // GetCertNameAndMD5 step the other getters use.
                object Str = caObject.GetType().InvokeMember("ReqCertinfoEx", System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { containerId, 1 });
                return Str.ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "GetCertUnitName出错：" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
                return "";
            }

        }
        #endregion

        #region 取证书有效期
        /// <summary>
        /// 功能：取证书有效期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                if (containerId == "") { ReadContainerId(); }
                object Str1 = caObject.GetType().InvokeMember("GetCertNameAndMD5", System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { containerId });
                object Str = caObject.GetType().InvokeMember("DecodeCertEx", System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { Str1, 12 });
                return Str.ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "GetCertValidDate出错：" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
                return "";
            }
        }
        #endregion

        #region 取证书DN
        /// <summary>
        /// 功能：获取证书DN
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        public override string GetCertDN(string d)
        {
            try
            {
                // Returns fixed text whatever d is, and makes no component call.
                return "DNvalue";
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "GetCertDN出错：" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
                return "";
            }
        }
        #endregion

        #region 取证书公钥
        /// <summary>
        /// 取证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                if (containerId == "") { ReadContainerId(); }
                object Str1 = caObject.GetType().InvokeMember("GetCertNameAndMD5", System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { containerId });
                // Returns the GetCertNameAndMD5 result unchanged. This is the same value that
                // GetCertSN passes on to DecodeCertEx.
                return Str1.ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "取证书公钥出错：" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
                return "";
            }
        }
        #endregion

        #region 签名和验证
        /// <summary>
        /// The short parameter e is not used. Returns the component's signature text for d, or ""
        /// after a failed login or any exception.
        /// </summary>
        public override string SignData(string d, short e)
        {
            string Signature = "";
            PinEntryDialog f8;
            try
            {
                // Prompts only when no PIN is cached. The dialog's result is not checked, so
                // whatever GetPin returns is cached and used.
                if (pin == "")
                {
                    f8 = new PinEntryDialog();
                    f8.ShowDialog();
                    pin = f8.GetPin();
                }
                // The ReadContainerId() argument re-reads and overwrites containerId on every
                // signing call. Because of that, the lazy check below only matters when that read
                // has failed.
                object Status = caObject.GetType().InvokeMember("Login", System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { ReadContainerId(), pin });
                // Status must convert to exactly 1. Any other number clears the cached PIN so the
                // user is asked again. A value that cannot be converted throws, and the catch
                // block returns "".
                if (Convert.ToInt32(Status) != 1)
                {
                    this.ShowLog("windows系统应用程序签名登录失败");
                    pin = "";
                    return "";
                }
                if (containerId == "") { ReadContainerId(); }
                Signature = caObject.GetType().InvokeMember("SignData", System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { containerId, d }).ToString();
                return Signature;
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "SignData出错：" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace +"签名原文："+d);
                return "";
            }
        }

        /// <summary>
        /// Passes e, d and i to VerifySignedDataEx in that order; o, p, t and a are not used.
        /// Returns "0" only when the result text is exactly "0". Any other result, and any
        /// exception, gives "1".
        /// </summary>
        public override string DataVerify(string d, string e, string i, short o, string p, short t, short a)
        {
            try
            {
                object Status = caObject.GetType().InvokeMember("VerifySignedDataEx", System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { e, d, i }).ToString();
                if (Status.ToString() == "0") { return "0"; }
                return "1";
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "验证出错：" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace + "原文" + d + "新原文" + e + "签名" + i);
                return "1";
            }
        }
        /// <summary>
        /// Uses the opposite encoding from DataVerify: a component result of "0" gives "1", while
        /// any other result, a null or an exception gives "0". Callers must not treat the return
        /// values of the two methods as interchangeable.
        /// </summary>
        public override string DataVerifyOnServer(string d, string e, string i)
        {
            object Status;
            try
            {
                // Creates the component on demand, so this method works without CAInit and even
                // after CAClose.
                if (caObject == null)
                {
                    Type Class1Type = Type.GetTypeFromCLSID(new Guid("FDC39108-CB23-4723-9241-53C980DA6604"));
                    caObject = Activator.CreateInstance(Class1Type);
                }
                Status = caObject.GetType().InvokeMember("VerifySignedDataEx", System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { e, d, i });
                if (Status != null && System.Convert.ToString(Status) == "0") { return "1"; }
                return "0";
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "验证出错：" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
                return "0";
            }
        }
        #endregion
        #region 加解密
        public override string GetCertEncrypt()
        {
            try
            {
                if (containerId == "") { ReadContainerId(); }
                // Returns the certificate content of the current container. GetEncryptSK uses the
                // same call when no key file exists.
                return caObject.GetType().InvokeMember("GetCertContext", System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { containerId }).ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "GetCertEncrypt出错：" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Here e is a file path and d is the second argument to GetCertCodedSK. When the file
        /// exists, its text supplies the first argument. Otherwise the own container's certificate
        /// does. Every failure inside the component calls gives "".
        /// </summary>
        public override string GetEncryptSK(string d, string e)
        {
            string sCodedSKeyBase64;
            // File.Exists and ReadAllText sit outside any try, so an I/O error while reading
            // propagates to the caller instead of becoming "".
            if (System.IO.File.Exists(e))
            {
                this.ShowLog("加密文件存在");
                //文件存在时从中读取公钥，用其加密Session密钥并返回。
                string StrPubKey = System.IO.File.ReadAllText(e).Replace("\r", "").Replace("\n", "");
                //去掉字符串中的特殊字符
                StrPubKey = StrPubKey.Replace("\t", "");
                // After all stripping, file text such as "MIIB\r\n\tAB CD" becomes "MIIBABCD"
                // before it is handed to the component.
                StrPubKey = StrPubKey.Replace(" ", "");
                try
                {
                    sCodedSKeyBase64 = caObject.GetType().InvokeMember("GetCertCodedSK", System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { StrPubKey, d }).ToString();
                }
                catch (Exception ex)
                {
                    this.WriteLog(LogLevel.Error, "GetEncryptSK出错：" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
                    sCodedSKeyBase64 = "";
                }
            }
            else
            {
                this.ShowLog("加密文件不存在");
                // Logs containerId before the lazy read below, so the log can show an empty value
                // on the first call.
                this.ShowLog("公钥：" + containerId);
                if (containerId == "") { ReadContainerId(); }
                try
                {
                    object tmpPubCert = caObject.GetType().InvokeMember("GetCertContext", System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { containerId });
                    // Passes the certificate object returned by GetCertContext directly to
                    // GetCertCodedSK, without converting it to a string first.
                    object sCodedSKey = caObject.GetType().InvokeMember("GetCertCodedSK", System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { tmpPubCert, d });
                    sCodedSKeyBase64 = sCodedSKey.ToString();
                }
                catch (Exception ex)
                {
                    this.WriteLog(LogLevel.Error, "GetEncryptSK-2出错：" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
                    sCodedSKeyBase64 = "";
                }
            }
            return sCodedSKeyBase64;
        }
        /// <summary>
        /// Unlike SignData, this uses the cached containerId. After the lazy read it returns ""
        /// when the id is still empty, before Login is attempted.
        /// </summary>
        public override string GetDecryptSK(string d)
        {
            PinEntryDialog f8;
            object Status;
            try
            {
                if (pin == "")
                {
                    f8 = new PinEntryDialog();
                    f8.ShowDialog();
                    pin = f8.GetPin();
                }
                if (containerId == "") { ReadContainerId(); }
                this.ShowLog("解密获取到的证书：" + containerId);
                if (containerId == "")
                {
                    this.ShowLog("证书为空");
                    return "";
                }
                // Any status other than 1 clears the cached PIN and returns "", so the next call
                // prompts again.
                Status = caObject.GetType().InvokeMember("Login", System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { containerId, pin });
                if (System.Convert.ToInt32(Status) != 1)
                {
                    this.ShowLog("应用程序签名登录失败" + Status.ToString());
                    pin = "";
                    return "";
                }
                this.ShowLog("解密获取到的证书：" + containerId);
                // The container id and d go to GetCertCodedSKDec, and its result text is returned
                // as is.
                return caObject.GetType().InvokeMember("GetCertCodedSKDec", System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { containerId, d }).ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "GetDecryptSK出错：" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
                return "";
            }
        }
        #endregion


        #region 返回EpClient的前端静态代码，方便开发自定义页面时调用
        /// <summary>
        /// 返回EpClient的前端静态代码，方便开发自定义页面时调用
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            StringBuilder oCodeString = new StringBuilder();
            string ProPath = "";
            if (HttpContext.Current != null)
            {
                // ApplicationPath loses its trailing slash before the fixed folder is appended.
                // "/" becomes "/WebControls/DigitalSignature/" and "/site" becomes
                // "/site/WebControls/DigitalSignature/". Outside a web request ProPath stays "",
                // so the URLs in the emitted script are relative.
                ProPath = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/WebControls/DigitalSignature/";
            }
            // Both branches emit the same EpClient script. The custom-layout branch writes the
            // object tag without a codebase. The other branch adds a codebase pointing at a cab
            // file under ProPath, both in the tag and in createObject.
            if (this.UseCustomLayOut)
            {
                oCodeString.AppendLine("var isIE = (navigator.appVersion.indexOf(\"MSIE\") != -1);");
                oCodeString.AppendLine("document.write('<object id=\"TaoPay\" ' +");
                oCodeString.AppendLine("'WIDTH=0 HEIGHT=0 CLASSID=\"CLSID:27402CC6-9A50-42A2-8B76-3204F3A483BC\"' +");
                oCodeString.AppendLine("'/>');");
                oCodeString.AppendLine("function EpClient(username, pwd, func, unitname) {");
                oCodeString.AppendLine("  this.username = username; this.pwd = pwd; this.func = func; this.unitname = unitname;");
                oCodeString.AppendLine("  this.Object = null;");
                oCodeString.AppendLine("  if (this.Object == null) {");
                oCodeString.AppendLine("    this.createObject();");
                oCodeString.AppendLine("  }");
                oCodeString.AppendLine("  this.loadData();");
                oCodeString.AppendLine("}");
                oCodeString.AppendLine("function EpClient() { this.Object = null;");
                oCodeString.AppendLine("  if (this.Object == null) {this.createObject();} this.loadData();}");
                oCodeString.AppendLine("EpClient.prototype.createObject = function () {");
                oCodeString.AppendLine("  if (isIE) { this.Object = new TaoPay_FDC39108_CB23_4723_9241_53C980DA6604(); } else {");
                oCodeString.AppendLine("      if (this.Object == undefined) {this.Object = document.createElement(\"object\");this.Object.setAttribute(\"id\", \"TaoPay\");");
                oCodeString.AppendLine("       this.Object.setAttribute(\"CLASSID\", \"CLSID:27402CC6-9A50-42A2-8B76-3204F3A483BC\");");
                oCodeString.AppendLine("       this.Object.setAttribute(\"WIDTH\", 0);this.Object.setAttribute(\"HEIGHT\", 0);var body = document.getElementsByTagName(\"body\")[0];body.appendChild(this.Object);");
                oCodeString.AppendLine("  }}}");
                oCodeString.AppendLine("EpClient.prototype.loadData = function () {");
                oCodeString.AppendLine("  var i; var iStandsNo = -1; var iHasQianzhi = false;");
                // The emitted loadData asks the page object for a device serial using the
                // GetCertificate page URL. It then reports success or failure through
                // this.initObject, naming it "init" or "error".
                oCodeString.AppendLine("   var strSN = this.Object.MakeDeviceSN(0, \"" + ProPath + "GetCert/GetCertificate.aspx?refresh=true\");");
                oCodeString.AppendLine("  var iErrCode = this.Object.ErrCode;");
                oCodeString.AppendLine("  if (iErrCode == 0){");
                oCodeString.AppendLine("   this.initObject.name = \"init\"; this.initObject.message = \"证书初始化成功！\";return this.initObject;");
                oCodeString.AppendLine("  } else {");
                oCodeString.AppendLine("   this.initObject.message = \"证书初始化失败：\" + this.Object.ErrMessage;");
                oCodeString.AppendLine("   this.initObject.name = \"error\";return this.initObject;");
                oCodeString.AppendLine("  }");
                oCodeString.AppendLine("}");
            }
            else
            {
                oCodeString.AppendLine("var isIE = (navigator.appVersion.indexOf(\"MSIE\") != -1);");
                oCodeString.AppendLine("document.write('<object id=\"TaoPay\" ' ");
                oCodeString.AppendLine("classid=\"clsid:27402CC6-9A50-42A2-8B76-3204F3A483BC\"");
                oCodeString.AppendLine("codebase=\"" + ProPath + "Download/Authtools/wsocx.cab#version=1,0,0,1\"");
                oCodeString.AppendLine("width=\"0\" ");
                oCodeString.AppendLine("height=\"0\" ");
                oCodeString.AppendLine("align=\"center\" ");
                oCodeString.AppendLine("hspace=\"0\" ");
                oCodeString.AppendLine("vspace=\"0\" ");
                oCodeString.AppendLine(" />');");
                oCodeString.AppendLine("function EpClient(username, pwd, func, unitname) {");
                oCodeString.AppendLine("  this.username = username; this.pwd = pwd; this.func = func; this.unitname = unitname;");
                oCodeString.AppendLine("  this.Object = null;");
                oCodeString.AppendLine("  if (this.Object == null) {");
                oCodeString.AppendLine("    this.createObject();");
                oCodeString.AppendLine("  }");
                oCodeString.AppendLine("  this.loadData();");
                oCodeString.AppendLine("}");
                oCodeString.AppendLine("function EpClient() { this.Object = null; if (this.Object == null) {this.createObject();} this.loadData();}");
                oCodeString.AppendLine("EpClient.prototype.createObject = function () {");
                oCodeString.AppendLine("  if (isIE) { this.Object = new TaoPay_FDC39108_CB23_4723_9241_53C980DA6604(); } else {");
                oCodeString.AppendLine("      if (this.Object == undefined) {this.Object = document.createElement(\"object\");this.Object.setAttribute(\"id\", \"TaoPay\");");
                oCodeString.AppendLine("  this.Object.setAttribute(\"classid=\",\"clsid:27402CC6-9A50-42A2-8B76-3204F3A483BC\");");
                oCodeString.AppendLine("  this.Object.setAttribute(\"codebase\",\"" + ProPath + "Download/Authtools/wsocx.cab#version=1,0,0,1\");");
                oCodeString.AppendLine("  this.Object.setAttribute(\"WIDTH\", 0);this.Object.setAttribute(\"HEIGHT\", 0);var body = document.getElementsByTagName(\"body\")[0];body.appendChild(this.Object);");
                oCodeString.AppendLine("  }}}");
                oCodeString.AppendLine("EpClient.prototype.loadData = function () {");
                oCodeString.AppendLine("  var i; var iStandsNo = -1; var iHasQianzhi = false;");
                oCodeString.AppendLine("    var strSN = this.Object.MakeDeviceSN(0, \"" + ProPath + "GetCert/GetCertificate.aspx?refresh=true\");");
                oCodeString.AppendLine("  var iErrCode = this.Object.ErrCode;");
                oCodeString.AppendLine("  if (iErrCode == 0){");
                oCodeString.AppendLine("   this.initObject.name = \"init\"; this.initObject.message = \"证书初始化成功！\";return this.initObject;");
                oCodeString.AppendLine("  } else {");
                oCodeString.AppendLine("   this.initObject.message = \"证书初始化失败：\" + this.Object.ErrMessage;");
                oCodeString.AppendLine("   this.initObject.name = \"error\";return this.initObject;");
                oCodeString.AppendLine("  }");
                oCodeString.AppendLine("}");
            }
            return oCodeString;
        }
        #endregion

        /// <summary>
        /// 返回EpClient的对象，方便开发自定义页面时调用
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder oCodeString = new StringBuilder();
            // Must be emitted after the script from EpClientJS, because it calls the EpClient
            // constructor defined there. The assignment then reuses the name EpClient for the
            // instance.
            oCodeString.AppendLine("var EpClient = new EpClient();");
            oCodeString.AppendLine("EpClient.initObject = new Object;");
            return oCodeString;
        }
        #region 调试方法
        /// <summary>
        /// 返回EpClient的对象名称，方便打印调试正式数字证书
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            // Returns an empty name, which means there is no object name for debug printing.
            return "";
        }
        /// <summary>
        /// 返回证书类型
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            // Returns a fixed label, whatever certificate is present.
            return "其它";
        }
        #endregion
        /// <summary>
        /// 返回EpClient的前端静态代码(单独自定义页面使用)，方便开发自定义页面时调用
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder, so pages that use this entry get no script from this
            // provider.
            StringBuilder oCodeString = new StringBuilder();
            return oCodeString;
        }


        /// <summary>
        /// 6.0新增查询当前key的用户口令状态和登录错误次数：
        /// </summary>
        /// <param name="UseId">如果为空则使用当前证书的唯一标识判断</param>
        /// <returns>返回码：1：成功 ；0：失败；其他：其他错误码</returns>
        public override int CheckUserPin(string UseId)
        {
            try
            {
                // The ActiveX control is added to a new Form between BeginInit and EndInit, so it
                // is initialized as a hosted control before it is called. The form is never shown.
                AxIWEBOALib.AxDocEdit axDocEdit1 = new AxIWEBOALib.AxDocEdit();
                Form hostForm = new Form();
                ((System.ComponentModel.ISupportInitialize)(axDocEdit1)).BeginInit();
                hostForm.Controls.Add(axDocEdit1);
                ((System.ComponentModel.ISupportInitialize)(axDocEdit1)).EndInit();
                // UseId is passed through unchanged. The result is 1 only when the control returns
                // 1, and 0 for any other code. The catch block below returns 2 for exceptions.
                if (axDocEdit1.CheckUserPin(11, UseId, "") == 1)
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
                this.WriteLog(LogLevel.Error, "修改证书口令出错：" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
                return 2;
            }
        }

        /// <summary>
        /// 6.1新增获取key设备号
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            AxOCXTOCHENLib.AxOcxToChen axOcxToChen1 = null;
            Form hostForm = null;
            try
            {
                // Builds and hosts the control the same way as CheckUserPin. On success the
                // control is disposed after ReadSerial returns.
                axOcxToChen1 = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(axOcxToChen1)).BeginInit();
                hostForm = new Form();
                hostForm.Controls.Add(axOcxToChen1);
                ((System.ComponentModel.ISupportInitialize)(axOcxToChen1)).EndInit();
                string serialNum = axOcxToChen1.ReadSerial(4);
                axOcxToChen1.Dispose();
                return serialNum;
            }
            catch (Exception exp)
            {
                this.WriteLog(LogLevel.Error, "获取设备号识别：" + exp.Message + Environment.NewLine + "StackTrace：" + exp.StackTrace);
                // Unlike the other methods, failures are logged and then rethrown, so callers must
                // handle exceptions here.
                throw exp;
            }
            finally
            {
                // Only clears the local reference. The form is not disposed here.
                hostForm = null;
            }
        }
        public override int GetCerType()
        {
            return 1;
        }
        #region  构造函数
        /// <summary>
        /// Sets both cached fields to "" so that the lazy checks and PIN prompts behave correctly
        /// even if CertInit is never called. The second progIds entry is one string that contains a
        /// comma, not two separate ids.
        /// </summary>
        public CertificateProvider3()
        {
            pin = "";
            containerId = "";
            progIds = new string[] { "BJCA", "数安,CDEL"};
        }
        #endregion
    }
}
