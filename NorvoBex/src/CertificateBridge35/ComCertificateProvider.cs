/*
 * Wraps a COM key control, created from a ProgID, behind the NorvoBex.CommonCA contract and drives
 * it through late-bound InvokeMember calls. CAInit creates the shared control instance and
 * SetLoginInfo stores the device name, port and PIN. Each device operation (certificate export,
 * field lookup, signing, verification) then calls InitKey with those stored values before its own
 * call, and reads GetLastErrCode and GetErrInfo afterwards. The public overrides reset the login
 * info, chain FetchCertData into GetCertField or SignWithDevice, and turn any exception into a log
 * entry plus an empty string, "N" or 0. Server-side verification instead loads a component DLL
 * from the bin folder by reflection, and the class also emits the script and OBJECT tags for the
 * login page.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Web;

using System.Reflection;



namespace CertificateBridge35
{
    /// <summary>
    /// 数安时代CSharp版本
    /// </summary>
    class ComCertificateProvider : NorvoBex.CommonCA
    {

        /// <summary>
        /// Shared late-bound control instance. CAInit creates it and CAClose clears it.
        /// CheckUserPin replaces it with a fresh instance, and GetDeviceNum swaps it only for the
        /// length of its own call. Every InvokeMember call in this class dereferences it, so
        /// calling before CAInit throws NullReferenceException.
        /// </summary>
        object certCtrl = null;

        /// <summary>
        /// GetProgID exposes this array to callers, and CAInit, CheckUserPin and GetDeviceNum
        /// create the control from element 1.
        /// </summary>
        private string[] ProgID;
        
        /// <summary>
        /// 组件加载
        /// </summary>
        private Assembly assem;
        /// <summary>
        /// Passed as the first InitKey argument. Starts empty, and SetLoginInfo changes it only
        /// when given a non-empty name.
        /// </summary>
        private string DeviceName;
        private string LoginPin;
        /// <summary>
        /// Passed as the second InitKey argument. Starts at 0, and every SetLoginInfo call
        /// overwrites it.
        /// </summary>
        private int Port;

        public ComCertificateProvider()
        {
            // Index 1 holds the ProgID that every control creation in this class uses.
            ProgID =new string[] {"", "CertCtrl.CertCtrl" };
       
            DeviceName = "";
            // Default PIN passed to InitKey until SetLoginInfo is given a non-empty one. The
            // wrapper methods pass "", so they keep whatever PIN was last set.
            LoginPin = "123456";
        }


        public override int CAType()
        {
            return 136;
        }

        public override string[] GetProgID()
        {
            return ProgID;
        }



        /// <summary>
        /// 通信初始化
        /// </summary>
        /// <param name="port"></param>
        /// <returns>1 成功, 0 失败</returns>
        public override int CAInit(int port)
        {
            try
            {
                // The control type is looked up from index 1 of ProgID. Index 0 is kept empty.
                System.Type certCtrlType = Type.GetTypeFromProgID(ProgID[1]);
                // If the ProgID is not registered, GetTypeFromProgID returns null, CreateInstance
                // throws, and the catch below turns that into 0.
                certCtrl = Activator.CreateInstance(certCtrlType);

                return 1;

            }
            catch (Exception ex)
            {
                // A failed creation leaves certCtrl as it was before this call.
                WriteLog(NorvoBex.CABase.LogLevel.Error, "错误信息:" + ex.Message + Environment.NewLine + "记录堆栈:" + ex.StackTrace);
                return 0;
            }
            finally
            {
            }
        }

        public override void CAClose()
        {
            // Only drops the reference. Later device calls need CAInit to run again.
            certCtrl = null;
        }

        /// <summary>
        /// KEY设备初始化
        /// </summary>
        /// <param name="mMode"></param>
        /// <param name="strModel"></param>
        /// <param name="strAppPIN">登录key的口令</param>
        /// <returns>1 成功, 0 失败</returns>
        public override int CertInit(int mMode, string strModel, string strAppPIN)
        {

            try
            {

                // Uses the stored device name, port and PIN set through SetLoginInfo. Here a
                // zero InitKey return maps to 1.
                if (Convert.ToInt32(certCtrl.GetType().InvokeMember("InitKey", BindingFlags.InvokeMethod, null, certCtrl, new object[] { DeviceName, Port, LoginPin })) == 0)
                {
                    // Any other InitKey code, or an exception, gives 0.
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "错误信息:" + ex.Message + Environment.NewLine + "记录堆栈:" + ex.StackTrace);
                return 0;
            }
            finally
            {
            }
        }

        /// <summary>
        /// 配置KEY设备
        /// </summary>
        /// <param name="strDeviceName"></param>
        /// <param name="iPort"></param>
        /// <param name="strLoginPin"></param>
        public void SetLoginInfo(string strDeviceName, int iPort, string strLoginPin)
        {
            // Null or empty arguments keep the stored value, so SetLoginInfo("", 0, "") preserves
            // the device name and PIN.
            if (strDeviceName != null && strDeviceName != "")
            {
                DeviceName = strDeviceName;
            }
            // An int's text is never empty, so this test always passes and Port is always
            // replaced, for example with 0 by every wrapper below.
            if (iPort.ToString() != "")
            {
                Port = iPort;
            }
            if (strLoginPin != null && strLoginPin != "")
            {
                LoginPin = strLoginPin;
            }
        }

        /// <summary>
        /// 获取证书
        /// </summary>
        /// <param name="type">证书类型</param>
        /// <returns></returns>
        public string FetchCertData(int type)
        {
            // Starts as "" so that every early return yields an empty string.
            object cert = "";

            // The key is initialised again before each export. A non-zero InitKey code counts as
            // failure: the control's error text is shown and "" is returned.
            if (Convert.ToInt32(certCtrl.GetType().InvokeMember("InitKey", BindingFlags.InvokeMethod, null, certCtrl, new object[] { DeviceName, Port, LoginPin })) != 0)
            {
                object errInfo1 = certCtrl.GetType().InvokeMember("GetErrInfo", BindingFlags.InvokeMethod, null, certCtrl, null);
                ShowLog(errInfo1.ToString());
                return cert.ToString();
            }

            // The export's result is kept even when GetLastErrCode below reports an error. That
            // branch only shows the message, so callers may receive partial or empty data.
            cert = certCtrl.GetType().InvokeMember("ExportUserCert", BindingFlags.InvokeMethod, null, certCtrl, new object[] { type });
            // The error code is read after the export, so it reflects that call and not InitKey.
            if (Convert.ToInt32(certCtrl.GetType().InvokeMember("GetLastErrCode", BindingFlags.InvokeMethod, null, certCtrl, null)) != 0)
            {
                object errInfo2 = certCtrl.GetType().InvokeMember("GetErrInfo", BindingFlags.InvokeMethod, null, certCtrl, null);
                ShowLog(errInfo2.ToString());

            }
            return cert.ToString();
        }

        /// <summary>
        /// 获取证书详细信息
        /// </summary>
        /// <param name="cert">证书</param>
        /// <param name="type">需要获取的证书详细信息类型</param>
        /// <returns>证书详细信息</returns>

        public string GetCertField(string cert, int type)
        {
            // Returned as "" when InitKey fails.
            object result = "";

            if (Convert.ToInt32(certCtrl.GetType().InvokeMember("InitKey", BindingFlags.InvokeMethod, null, certCtrl, new object[] { DeviceName, Port, LoginPin })) != 0)
            {

                // The error text is fetched but not shown or returned here, so a failed field
                // lookup yields "" silently.
                certCtrl.GetType().InvokeMember("GetErrInfo", BindingFlags.InvokeMethod, null, certCtrl, null);
                return result.ToString();
            }

            // Both the certificate text and the numeric field selector are passed to the control.
            // The wrapper overrides below pick the selector for each field.
            result = certCtrl.GetType().InvokeMember("GetCertSubjectEx", BindingFlags.InvokeMethod, null, certCtrl, new object[] { cert, type });
            if (Convert.ToInt32(certCtrl.GetType().InvokeMember("GetLastErrCode", BindingFlags.InvokeMethod, null, certCtrl, null)) != 0)
            {
                certCtrl.GetType().InvokeMember("GetErrInfo", BindingFlags.InvokeMethod, null, certCtrl, null);
            }

            return result.ToString();

        }

        /// <summary>
        /// 签名数据
        /// </summary>
        /// <param name="strOriginalText">明文</param>
        /// <param name="iFlag">签名标志</param>
        /// <returns>成功返回签名结果，失败返回空</returns>
        public string SignWithDevice(string strOriginalText, int iFlag)
        {
            // Stays "" if InitKey fails, which matches the documented empty result on failure.
            object result = "";

            if (Convert.ToInt32(certCtrl.GetType().InvokeMember("InitKey", BindingFlags.InvokeMethod, null, certCtrl, new object[] { DeviceName, Port, LoginPin })) != 0)
            {
                object errInfo = certCtrl.GetType().InvokeMember("GetErrInfo", BindingFlags.InvokeMethod, null, certCtrl, null);
                ShowLog(errInfo.ToString());
                return result.ToString();
            }
            // The control signs the plain text with the key's private key, using the given flag.
            result = certCtrl.GetType().InvokeMember("SignDataBase64", BindingFlags.InvokeMethod, null, certCtrl, new object[] { strOriginalText, iFlag });


            // A non-zero code is shown, but the control's returned value is still passed back.
            if (Convert.ToInt32(certCtrl.GetType().InvokeMember("GetLastErrCode", BindingFlags.InvokeMethod, null, certCtrl, null)) != 0)
            {
                object errInif = certCtrl.GetType().InvokeMember("GetErrInfo", BindingFlags.InvokeMethod, null, certCtrl, null);
                ShowLog(errInif.ToString());

            }
            return result.ToString();
        }

        /// <summary>
        /// 验证签名
        /// </summary>
        /// <param name="strOriginalText">原文</param>
        /// <param name="strCert">证书</param>
        /// <param name="strSignedText">签名值</param>
        /// <param name="iFlag">验证标志</param>
        /// <returns>控件返回的验证结果</returns>
        public string VerifyWithDevice(string strOriginalText, string strCert, string strSignedText, int iFlag)
        {
            // The InitKey result is not checked here. Verification runs regardless and takes the
            // certificate from the caller, not from the key.
            certCtrl.GetType().InvokeMember("InitKey", BindingFlags.InvokeMethod, null, certCtrl, new object[] { DeviceName, Port, LoginPin });
            // Null from the control would throw at ToString. DataVerify catches that and returns
            // "N".
            return certCtrl.GetType().InvokeMember("VerifyDataSignedBySoft", BindingFlags.InvokeMethod, null, certCtrl, new object[] { strOriginalText, strCert, strSignedText, iFlag }).ToString();
        }

        public override string GetCertSN()
        {
            try
            {
                // Resets the port to 0 while keeping the stored device name and PIN, as every
                // wrapper below does.
                SetLoginInfo("", 0, "");
                // Export type 2 is the one GetCertSN, GetCertUnitName, GetCertValidDate, GetCertDN
                // and GetCertConext all use. GetCertEncrypt and GetEncryptSK use type 1.
                object cert = FetchCertData(2);
                // Only this wrapper skips the field lookup when the export returned "". The others
                // pass an empty certificate on to GetCertField.
                if (cert.ToString() != "")
                {
                    return GetCertField(cert.ToString(), 2);
                }
                return "";
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "错误信息:" + ex.Message + Environment.NewLine + "记录堆栈:" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                SetLoginInfo("", 0, "");
                object cert = FetchCertData(2);
                // Field selector 15 is what this override returns as the unit name.
                return GetCertField(cert.ToString(), 15);
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "错误信息:" + ex.Message + Environment.NewLine + "记录堆栈:" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                SetLoginInfo("", 0, "");
                object cert = FetchCertData(2);
                // Field 12 is cut to its first six characters. Text shorter than six characters
                // makes Substring throw, and the catch then returns "".
                string strDate = GetCertField(cert.ToString(), 12).Substring(0, 6);
                string strFullDate = "20" + strDate;
                // From six digits "abcdef", strFullDate is "20abcdef" and the result is
                // "20ab-cd-ef". Substring(6, 2) takes the last two of the eight characters.
                return strFullDate.Substring(0, 4) + "-" + strFullDate.Substring(4, 2) + "-" + strFullDate.Substring(6, 2);
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "错误信息:" + ex.Message + Environment.NewLine + "记录堆栈:" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string strCert)
        {
            try
            {
                SetLoginInfo("", 0, "");
                object cert = FetchCertData(2);
                // The strCert argument is not used. The DN (field 20) comes from the certificate
                // exported from the key.
                return GetCertField(cert.ToString(), 20);
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "错误信息:" + ex.Message + Environment.NewLine + "记录堆栈:" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                SetLoginInfo("", 0, "");
                // Returns the exported certificate text itself, or "" on any failure.
                return FetchCertData(2);
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "错误信息:" + ex.Message + Environment.NewLine + "记录堆栈:" + ex.StackTrace);
                return "";
            }
        }

        public override string SignData(string strOriginalText, short iType)
        {
            try
            {
                SetLoginInfo("", 0, "");
                // iType is not passed on. Signing always uses flag 0.
                return SignWithDevice(strOriginalText, 0);
            }
            catch (Exception ex)
            {
                // The log entry includes the text that was passed in for signing.
                WriteLog(NorvoBex.CABase.LogLevel.Error, "错误信息:" + ex.Message + Environment.NewLine + "记录堆栈:" + ex.StackTrace + "传入签名值：" + strOriginalText);
                return "";
            }
        }


        /// <summary>
        /// 验证签名
        /// </summary>
        /// <param name="strOriginalText">原文</param>
        /// <param name="strSignedText">签名值</param>
        /// <param name="strCert">证书</param>
        /// <param name="iType"></param>
        /// <param name="iEncode"></param>
        /// <param name="iCertEncode"></param>
        /// <returns>返回验证签名结果</returns>
        public override string DataVerify(string strOriginalText, string strSignedText, string strCert, short iType, string strOriginalEncode, short iEncode, short iCertEncode)
        {
            try
            {
                SetLoginInfo("", 0, "");
                // Only the exact string "Y" from the control counts as a valid signature. Any
                // other answer or exception gives "N". iType and the encoding arguments are not
                // used.
                if (VerifyWithDevice(strOriginalText, strCert, strSignedText, 0) == "Y")
                {
                    return "Y";
                }
                else
                {
                    return "N";
                }
            }
            catch (Exception ex)
            {
                // The log entry includes the original text, the signature and the certificate.
                WriteLog(NorvoBex.CABase.LogLevel.Error, "错误信息:" + ex.Message + Environment.NewLine + "记录堆栈:" + ex.StackTrace + "  传入值：" + strOriginalText + " 签名值：" + strSignedText + " 证书：" + strCert);
                return "N";
            }
            finally
            {
            }
        }

        /// <summary>
        /// 获取AssemCertCtrl组件类型
        /// </summary>
        /// <returns>类型对象</returns>
        private System.Type ComponentType()
        {
            string path = "";
            // In a web request the base folder is the current request's directory. Otherwise it is
            // the executable's startup folder. "\\bin\\" plus the DLL name is then appended.
            if (HttpContext.Current != null)
            {
                path = HttpContext.Current.Server.MapPath(".");
            }
            else
            {
                path = Application.StartupPath;
            }
            try
            {
                // Assembly.LoadFile needs an absolute path, which both branches above provide. The
                // loaded assembly is kept in assem for DataVerifyOnServer.
                assem = Assembly.LoadFile(path +"\\bin\\AlvorioSysAdmincaImp.dll");
            }
            catch
            {
                // Any load failure becomes a AlvorioCAException. DataVerifyOnServer catches it
                // and returns "N".
                throw new NorvoBex.AlvorioCAException(0, "江苏本地验证需要组件：AlvorioSysAdmincaImp.dll eps", null);
            }

            // GetType returns null when the name is missing, which is turned into an exception
            // here.
            System.Type certCtrlType = assem.GetType("AlvorioSysAdmincaImp.CertCtrl");
            if (certCtrlType == null)
            {
                throw new NorvoBex.AlvorioCAException(0, "未找到类型CertCtrl", null);
            }
            return certCtrlType;
        }

        /// <summary>
        ///服务器验证证书合法性.
        /// </summary>
        /// <param name="strOriginalText"></param>
        /// <param name="strSignedText"></param>
        /// <param name="strCert"></param>
        /// <returns>成功返回Y，否则返回响应码，异常返回N</returns>
        public override string DataVerifyOnServer(string strOriginalText, string strSignedText, string strCert)
        {
   
            try
            {
                string strVendor = "";
                // The Vendorinfo setting is required. Without it the thrown exception is caught
                // below and "N" is returned.
                if (System.Configuration.ConfigurationManager.AppSettings["Vendorinfo"] != null)
                {
                    strVendor = System.Configuration.ConfigurationManager.AppSettings["Vendorinfo"];
                }
                else
                {
                    throw new NorvoBex.AlvorioCAException(0,"配置信息，缺失证书厂商信息", null);
                }
                string strSignature = strSignedText;
                string strCertText = strCert;
                // The setting is split on ':'. For "host:9000", str[0] "host" becomes SERVERNAME
                // and str[1] "9000" becomes PORT. A value without a colon makes str[1] throw, and
                // a non-numeric port makes Convert throw. Both end in "N".
                string[] str = strVendor.Split(new char[] { ':' });
                // Loads the component DLL and returns its control type. This must run first,
                // because the later assem.GetType calls depend on it.
                System.Type ctlTyp = ComponentType();


                PropertyInfo pro = ctlTyp.GetProperty("SERVERNAME");
                if (pro == null)
                {
                    throw new NorvoBex.AlvorioCAException(0, "Property SERVERNAME不存在", null);

                }
                // The instance is created only after the SERVERNAME property is confirmed, and
                // both properties are set on it before getVerifyResult runs.
                object ctr = Activator.CreateInstance(ctlTyp);
                pro.SetValue(ctr, str[0], null);
                PropertyInfo proServerPort = ctlTyp.GetProperty("PORT");
                if (proServerPort == null)
                {
                    throw new NorvoBex.AlvorioCAException(0, "Property PORT不存在", null);

                }
                proServerPort.SetValue(ctr, Convert.ToInt32(str[1]), null);

                System.Type service = assem.GetType("AlvorioSysAdmincaImp.AlvorioCasSuopService");
                // A missing service type makes the GetType result null, and GetMethod then throws.
                // The catch turns that into "N".
                MethodInfo methset = service.GetMethod("SetupSvsConnection");
                if (methset == null)
                {
                    throw new NorvoBex.AlvorioCAException(0, "Method SetupSvsConnection不存在", null);

                }
                object objservice = Activator.CreateInstance(service);
                // The service connection is set up before verification. It is called with no
                // arguments, and its result is ignored.
                methset.Invoke(objservice, null);
                System.Type signclass = assem.GetType("AlvorioSysAdmincaImp.SignatureClass");
                MethodInfo meth = signclass.GetMethod("base64Decode");
                if (meth == null)
                {
                    throw new NorvoBex.AlvorioCAException(0, "Method base64Decode不存在", null);

                }
                object objclass = Activator.CreateInstance(signclass);
                // The original text is expected in Base64. It is decoded through the component
                // before being checked against the signature.
                string var_content = meth.Invoke(objclass, new object[] { strOriginalText }).ToString();
                MethodInfo getVerifyResult = ctlTyp.GetMethod("getVerifyResult");
                if (getVerifyResult == null)
                {
                    throw new NorvoBex.AlvorioCAException(0, "Method getVerifyResult不存在", null);

                }

                // Arguments are passed in the order signature, certificate, decoded content.
                int iResult = Convert.ToInt32(getVerifyResult.Invoke(ctr, new object[] { strSignature, strCertText, var_content }));
                // 200 is treated as success. Any other code is returned as its decimal text, so
                // callers must tell "Y", "N" and numeric codes apart.
                if (iResult == 200)
                {
                    return "Y";
                }
                else
                {
                    return iResult.ToString();
                }
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "错误信息:" + ex.Message + Environment.NewLine + "记录堆栈:" + ex.StackTrace);
                return "N";
            }
            finally
            {
            }

        }


        public override string GetCertEncrypt()
        {
            try
            {
                SetLoginInfo("", 0, "");
                // Export type 1, the same type GetEncryptSK falls back to when no certificate file
                // exists.
                return FetchCertData(1);
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "错误信息:" + ex.Message + Environment.NewLine + "记录堆栈:" + ex.StackTrace);
                return "";
            }



        }

        public override string GetEncryptSK(string strCert, string strCertPath)
        {
            string result;
            // With a certificate file present, its PEM body is used as the peer certificate.
            // Otherwise the certificate exported from the key as type 1 is used.
            if (File.Exists(strCertPath))
            {
                ShowLog("证书文件存在!");
                // Removes the PEM header and footer lines, leaving the Base64 body.
                string entCertCode = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                // Only CRLF pairs and spaces are removed, so a file with bare LF line ends keeps
                // them in the text passed to the control.
                entCertCode = entCertCode.Replace("\r\n","");
                entCertCode = entCertCode.Replace(" ", "");
                try
                {
                    // The control derives the symmetric key value from strCert and the stripped
                    // certificate. Any failure is logged and yields "".
                    result = certCtrl.GetType().InvokeMember("GenSWTXSymmetryKeyBySoft", BindingFlags.InvokeMethod, null, certCtrl, new object[] { strCert, entCertCode }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, "错误信息:" + ex.Message + Environment.NewLine + "记录堆栈:" + ex.StackTrace);
                    result = "";
                }
            }
            else
            {
                ShowLog("证书文件不存在！");
                try
                {
                    SetLoginInfo("", 0, "");
                    // FetchCertData already returns a string, so the extra ToString adds nothing.
                    // An empty export is still passed to the control.
                    string encCert = this.FetchCertData(1).ToString();
                    result = certCtrl.GetType().InvokeMember("GenSWTXSymmetryKeyBySoft", BindingFlags.InvokeMethod, null, certCtrl, new object[] { strCert, encCert }).ToString();
                }
                catch (Exception ex2)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, "错误信息:" + ex2.Message + Environment.NewLine + "记录堆栈:" + ex2.StackTrace);
                    result = "";
                }
            }
            return result;
        }



        public override string GetDecryptSK(string strCert)
        {
            try
            {
                // No InitKey call comes first, so this relies on the control state left by CAInit
                // or an earlier device call.
                return certCtrl.GetType().InvokeMember("GetSWTXSymmetryKeyBySoft", BindingFlags.InvokeMethod, null, certCtrl, new object[] { strCert }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "错误信息:" + ex.Message + Environment.NewLine + "记录堆栈:" + ex.StackTrace);
                return "";
            }
        }

        public override StringBuilder EpClientJS()
        {
            StringBuilder strHTML = new StringBuilder();
            // Two page layouts are emitted. Both include the same two script files and define Init
            // and ClearErrMsg, and CheckInfo is added only for AuthType 1 or 2.
            if (UseCustomLayOut)
            {
                strHTML.AppendLine("<script language='javascript' type='text/javascript' src='CAInterface.js'></script>");
                strHTML.AppendLine("<script language='javascript' type='text/javascript' src='MyHtml.js' ></script>");
                strHTML.AppendLine("<script language=\"javascript\" type=\"text/javascript\">");
                strHTML.AppendLine("var hwndObj;");
                strHTML.AppendLine("var hwndShowContent;");
                strHTML.AppendLine("//保存原文");
                strHTML.AppendLine("var saveOrgData = \"\";");
                strHTML.AppendLine("var errMsgObj;");
                strHTML.AppendLine("//获取HTML引用");
                // Looks up an element with id "signMsg". The custom layout's nameBox and CheckInfo
                // work through the ClientCtrlObj object that EpClientObj emits.
                strHTML.AppendLine("hwndObj = document.getElementById(\"signMsg\");");
                strHTML.AppendLine("hwndShowContent = document.getElementById(\"ShowContent\");");
                strHTML.AppendLine("function Init(app) ");
                strHTML.AppendLine("{");
                strHTML.AppendLine("try{");
                // CA_LOGIN_EMAIL and CA_LOGIN_SUBJECT are inserted as-is into a double-quoted
                // script string, so a quote in either value would end that string early.
                strHTML.AppendLine("self.location = \"mailto:" + CA_LOGIN_EMAIL + "?subject=" + CA_LOGIN_SUBJECT + "\";");
                // CA_UPDATE_URL is inserted into a single-quoted script string inside an HTML
                // attribute.
                strHTML.AppendLine("document.getElementById(\"downloadforFF\").innerHTML = '<div class=\"downloadzxsec\"><span>原始控件下载</span></div><div class=\"downloadzxsec\"><span>扩展控件下载</span></div><a href=\"" + CA_UPDATE_URL + "\"  class=\"SheBeiupdate\">修改KEY口令</a>';");
                strHTML.AppendLine("return true;");
                strHTML.AppendLine("}");
                strHTML.AppendLine("catch (e)");
                strHTML.AppendLine("{");
                strHTML.AppendLine("return false;");
                strHTML.AppendLine("}");
                strHTML.AppendLine("}");
                strHTML.AppendLine("function ClearErrMsg(strMsg)");
                strHTML.AppendLine("{");
                strHTML.AppendLine("	try");
                strHTML.AppendLine("	{");
                // The setTimeout line is itself commented out in the generated script, so
                // ClearErrMsg does nothing unless that empty try throws.
                strHTML.AppendLine("		//setTimeout(\"hwndShowContent.innerHTML=\'<div id='' class=\\\"errInfo\\\">\" + strMsg + \"</div>\'\",100);	");
                strHTML.AppendLine("	}");
                strHTML.AppendLine("	catch(e)");
                strHTML.AppendLine("	{");
                strHTML.AppendLine("		showMessage(strMsg);");
                strHTML.AppendLine("	}");
                strHTML.AppendLine("}");
                strHTML.AppendLine("	function nameBox()");
                strHTML.AppendLine("        {");
                strHTML.AppendLine("		var strCert=ClientCtrlObj.GetCert();");
                // The control is asked for the certificate, then for the field selected by its own
                // GetCEnFlag, and the name is written into the "username" element only when it is
                // non-empty.
                strHTML.AppendLine("		var strCName=ClientCtrlObj.GetCertField(strCert,ClientCtrlObj.GetCEnFlag());");
                strHTML.AppendLine("		  if(strCName!=null&&strCName!=\"\")");
                strHTML.AppendLine("             {");
                strHTML.AppendLine("             var name = document.getElementById(\"username\")");
                strHTML.AppendLine("                 name.innerHTML =strCName;");
                strHTML.AppendLine("              }");
                strHTML.AppendLine("        }");
                // AuthType 1 checks the control's SignPass property and asks for the key to be
                // reinserted when it is empty. AuthType 2 defers to autoLogin. For any other value
                // CheckInfo is not defined.
                if (1 == AuthType)
                {
                    strHTML.AppendLine("		function CheckInfo()  ");
                    strHTML.AppendLine("	    { ");
                    strHTML.AppendLine("	      	if(	document.getElementById('ClientCtrlObj').SignPass=='')  ");
                    strHTML.AppendLine("     	{  ");
                    strHTML.AppendLine("    	 		alert('请刷新页面重新插拔KEY！'); ");
                    strHTML.AppendLine("           		return false;  ");
                    strHTML.AppendLine("      	}  ");
                    strHTML.AppendLine("	      return true;	 ");
                    strHTML.AppendLine("	    }  ");
                }
                if (2 == AuthType)
                {
                    strHTML.AppendLine("		function CheckInfo()  ");
                    strHTML.AppendLine("	    { ");
                    strHTML.AppendLine("	    	return autoLogin();	 ");
                    strHTML.AppendLine("	    }  ");
                }
                strHTML.AppendLine("  </script>");
            }
            else
            {
                strHTML.AppendLine("<script language='javascript' type='text/javascript' src='CAInterface.js'></script>");
                strHTML.AppendLine("<script language='javascript' type='text/javascript' src='MyHtml.js' ></script>");
                // Binds the LoginOK event of the element with id EpIFCtrl1 to nameBox and
                // returnXtoken(0). In this layout nameBox is not defined in the script emitted
                // here.
                strHTML.AppendLine("<script for=\"EpIFCtrl1\" event=\"LoginOK\" language=\"javascript\" type=\"text/javascript\">");
                strHTML.AppendLine("	nameBox();");
                strHTML.AppendLine("     returnXtoken(0);			");
                strHTML.AppendLine("</script>");
                strHTML.AppendLine("<script language=\"javascript\" type=\"text/javascript\">");
                strHTML.AppendLine("    var hwndObj;");
                strHTML.AppendLine("    var hwndShowContent;");
                strHTML.AppendLine("    //保存原文");
                strHTML.AppendLine("    var saveOrgData = \"\";");
                strHTML.AppendLine("    var errMsgObj;");
                strHTML.AppendLine("    //获取HTML引用");
                strHTML.AppendLine("    hwndObj = document.getElementById(\"EpIFCtrl1\"); ");
                strHTML.AppendLine("    //获取HTML引用");
                strHTML.AppendLine("    hwndShowContent = document.getElementById(\"ShowContent\");");
                // These three assignments run when the script loads. They need elements with ids
                // CA_REBUILD, CA_UPDATE and LINKMAILDIV to exist already, or the script stops at
                // the first missing one.
                strHTML.AppendLine("    document.getElementById(\"CA_REBUILD\").innerHTML = \"<p><a href=\'" + CA_MANUAL_URL + "\'>帮助中心</a></p>\";");
                strHTML.AppendLine("    document.getElementById(\"CA_UPDATE\").innerHTML = \"<a href=\'" + CA_UPDATE_URL + "\'>修改KEY口令</a><a href=\'" + CA_DOWNLOAD_URL + "\'>下载中心</a>\";");
                strHTML.AppendLine("    document.getElementById(\"LINKMAILDIV\").innerHTML = \"<span id='zyrd'>如需咨询请联系:<a href=\\\"mailto:" + CA_LOGIN_EMAIL + "?subject=" + CA_LOGIN_SUBJECT + "\\\" >" + CA_LOGIN_EMAIL + "</a></span><br/>\";");
                strHTML.AppendLine("    function Init(app) ");
                strHTML.AppendLine("    {");
                strHTML.AppendLine("	try ");
                strHTML.AppendLine("	{");
                // Both branches write the same download HTML. Only the return value tells whether
                // the control's Init succeeded.
                strHTML.AppendLine("			if (!hwndObj.Init(app))");
                strHTML.AppendLine("			{");
                strHTML.AppendLine("            document.getElementById(\"downloadforFF\").innerHTML='<div class=\"downloadzxsec\"><span>原始控件下载</span></div><div class=\"downloadzxsec\"><span>扩展控件下载</span></div><a href=\"" + CA_UPDATE_URL + "\"  class=\"SheBeiupdate\">修改KEY口令</a>';");
                strHTML.AppendLine("            return false;");
                strHTML.AppendLine("			}");
                strHTML.AppendLine("			else");
                strHTML.AppendLine("			{");
                strHTML.AppendLine("            document.getElementById(\"downloadforFF\").innerHTML='<div class=\"downloadzxsec\"><span>原始控件下载</span></div><div class=\"downloadzxsec\"><span>扩展控件下载</span></div><a href=\"" + CA_UPDATE_URL + "\"  class=\"SheBeiupdate\">修改KEY口令</a>';");
                strHTML.AppendLine("            return true;");
                strHTML.AppendLine("			}");
                strHTML.AppendLine("	}");
                strHTML.AppendLine("	catch (e)");
                strHTML.AppendLine("	{");
                strHTML.AppendLine("				return false;");
                strHTML.AppendLine("	}");
                strHTML.AppendLine("}");
                strHTML.AppendLine("function ClearErrMsg(strMsg)");
                strHTML.AppendLine("{");
                strHTML.AppendLine("		try");
                strHTML.AppendLine("		{");
                // Unlike the custom layout, the inner quotes here are written as HTML entities.
                // The line is commented out in the generated script either way.
                strHTML.AppendLine("			//setTimeout(\"hwndShowContent.innerHTML=\'<div id=&#39;&#39; class=\\\"errInfo\\\">\" + strMsg + \"</div>\'\",100);	");
                strHTML.AppendLine("		}");
                strHTML.AppendLine("	catch(e)");
                strHTML.AppendLine("	{");
                strHTML.AppendLine("		showMessage(strMsg);");
                strHTML.AppendLine("	}");
                strHTML.AppendLine("}");
                if (1 == AuthType)
                {
                    strHTML.AppendLine("		function CheckInfo()  ");
                    strHTML.AppendLine("	    { ");
                    // Same SignPass check as the custom layout, but read from the EpIFCtrl1
                    // element.
                    strHTML.AppendLine("	      	if(	document.getElementById('EpIFCtrl1').SignPass=='')  ");
                    strHTML.AppendLine("     	{  ");
                    strHTML.AppendLine("    	 		alert('请刷新页面重新插拔KEY！'); ");
                    strHTML.AppendLine("           		return false;  ");
                    strHTML.AppendLine("      	}  ");
                    strHTML.AppendLine("	      return true;	 ");
                    strHTML.AppendLine("	    }  ");
                }
                if (2 == AuthType)
                {
                    strHTML.AppendLine("		function CheckInfo()  ");
                    strHTML.AppendLine("	    { ");
                    strHTML.AppendLine("	    	return autoLogin();	 ");
                    strHTML.AppendLine("	    }  ");
                }
                strHTML.AppendLine("  </script>");
            }
            return strHTML;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder sbObj = new StringBuilder();
            // The id ClientCtrlObj is the name the custom-layout script uses to call the control.
            sbObj.AppendLine("<OBJECT id='ClientCtrlObj' classid='clsid:5904A407-7ABA-46FF-89AC-36143ADFF885' ></OBJECT>");
            // Zero-sized second object, emitted alongside the key control.
            sbObj.AppendLine("<OBJECT id='sounds' classid='CLSID:05589FA1-C356-11CE-BF01-00AA0055595A' width='0' height='0' align='left' hspace='0' vspace='0'> ");
            sbObj.AppendLine("</OBJECT>");
            return sbObj;
           
        }


        public override StringBuilder EpClientJS4JS()
        { 
            StringBuilder strHTML = new StringBuilder();
            // Returns an empty builder, so no extra script is emitted for this provider.
            return strHTML;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return "0";
        }
        /// <summary>
        /// 有无Root证书对比
        /// </summary>
        public override bool NeedRootCheck()
        {
            return false;
        }


        /// <summary>
        /// Returns 1 when the control answers exactly "Y", 0 for any other answer, and 2 when a
        /// call throws. Creating the control happens outside the try, so a creation failure reaches
        /// the caller instead of returning 2.
        /// </summary>
        public override int CheckUserPin(string strPin)
        {
            System.Type certCtrlType = Type.GetTypeFromProgID(ProgID[1]);
            // The new instance replaces the shared certCtrl and is not swapped back afterwards, so
            // later calls use this instance.
            certCtrl = Activator.CreateInstance(certCtrlType);

            try
            {

                // InitKey runs with an empty name, port 0 and an empty PIN, not the stored login
                // values, and its result is not checked before the PIN test.
                certCtrl.GetType().InvokeMember("InitKey", BindingFlags.InvokeMethod, null, certCtrl, new object[] { "", 0, "" });

                if (certCtrl.GetType().InvokeMember("CheckUserPin", BindingFlags.InvokeMethod, null, certCtrl, new object[] { strPin }).ToString() == "Y")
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
                WriteLog(NorvoBex.CABase.LogLevel.Error, "错误信息:" + ex.Message + Environment.NewLine + "记录堆栈:" + ex.StackTrace);
                return 2;
            }
        }

        public override int GetCerType()
        {
            return 1;
        }

        public override string GetDeviceNum()
        {
            object previous = certCtrl;
            try
            {
                System.Type certCtrlType = Type.GetTypeFromProgID(ProgID[1]);
                // Here creation happens inside the try, so a missing ProgID gives "" rather than
                // an exception.
                certCtrl = Activator.CreateInstance(certCtrlType);

                certCtrl.GetType().InvokeMember("InitKey", BindingFlags.InvokeMethod, null, certCtrl, new object[] { "", 0, "" });
                // The device serial is returned as the control's Base64 text. The second ToString
                // adds nothing.
                return certCtrl.GetType().InvokeMember("GetDeviceSNBase64", BindingFlags.InvokeMethod, null, certCtrl, new object[] {}).ToString().ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "错误信息:" + ex.Message + Environment.NewLine + "记录堆栈:" + ex.StackTrace);
                return "";
            }
            finally
            {
                // The finally block puts back the instance CAInit made, so later calls can use it.
                certCtrl = previous;
            }
        }

        /// <summary>
        /// Builds a new map on each call, so callers can change it without affecting later calls.
        /// Each key maps to its display label.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo() {
            Dictionary<string, string> _mylist = new Dictionary<string, string>();
            _mylist.Add("T_SignatureData", "签名值");
            _mylist.Add("T_OriginalData", "原文值");
            _mylist.Add("T_CertDn", "证书");    
            return _mylist;
        }

    }
}
