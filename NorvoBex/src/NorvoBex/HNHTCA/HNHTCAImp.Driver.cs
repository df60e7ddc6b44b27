/*
 * Drives a COM security control through late-bound InvokeMember calls to read certificates, sign,
 * verify, and make or open envelopes. The control is created on first use from a fixed CLSID and
 * kept in TCSafeTool. Most public methods first call CertInit, which runs init to select the
 * provider and refresh the signing certificate cached in signcertval, so each read uses the key as
 * it is now. CheckResult reads the control's last error code after a call and turns any failure
 * into an empty string. Exceptions are logged and become empty strings or fixed codes. Server
 * verification parses the CAVerifyURL setting and hands off either to NetSignAgent or to types
 * loaded by reflection from Interop.NetONEX.dll next to the application.
 */
using System;
using System.Text;
using System.Reflection;
using System.IO;
using System.Configuration;
using System.Security.Cryptography.Pkcs;
using System.Web;
using log4net;
using Brivetor.NetSign.Agent;

namespace NorvoBex.HNHTCA
{
   partial class HNHTCAImp
    {
        /// <summary>
        /// Late-bound handle to the COM control. It is null until CAInit creates it. CAClose,
        /// GetDeviceNum and GetDeviceNumWithLic set it back to null, so the next CAInit makes a
        /// fresh instance.
        /// </summary>
        object TCSafeTool;
        string[] ProgIDS = { "iWebPDF.PDFReader", "TCSAFETOOL.TCSafeToolCtrl.1" };
        /// <summary>
        /// Interop assembly loaded by GetDynCAType. DataVerifyJSXAP1 reads types from it, so it
        /// relies on GetDynCAType having run first, which that method does on its own first line.
        /// </summary>
        private Assembly ass;
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Returns 1 when the control already exists or was created, and 0 when creating it throws,
        /// after logging the message and stack.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                CAInit();
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("BRAREREN驱动初始化异常：" + ex.Message + Environment.NewLine + "BRAREREN错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// Creates the control only when none is held, so repeated calls reuse one instance. A
        /// control that cannot be created makes this throw, and the callers catch it.
        /// </summary>
        public void CAInit()
        {
            if (TCSafeTool == null)
            {
                Type T = Type.GetTypeFromCLSID(new Guid("17F8D3CF-857C-4D7C-9355-7A2398930B68"));
                TCSafeTool = Activator.CreateInstance(T);
            }
        }
        /// <summary>
        /// Drops the reference only; the next CAInit creates a new control.
        /// </summary>
        public override void CAClose()
        {
            TCSafeTool = null;
        }
        /// <summary>
        /// Calls init with provider GGZY, algorithm 0 and an empty path, so ks_path keeps its
        /// default. Returns 1 when init succeeds, 0 when it fails, and 0 after logging when
        /// something throws.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                if (init("GGZY", 0, ""))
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
                ShowLog("BRAREREN证书初始化异常：" + ex.Message + Environment.NewLine + "BRAREREN错误堆栈为：" + ex.StackTrace);
                return 0;
            }

        }
        /// <summary>
        /// Provider settings passed to KS_SetProv. init overwrites each one only with a non-empty
        /// argument, so a later call with empty values reuses the last ones stored.
        /// </summary>
        string ks_provider = "";
        int ks_alg = 0;
        string ks_path = "C:\\CONT\\?";
        /// <summary>
        /// Makes sure the control exists, updates the provider fields, then calls KS_SetProv. A
        /// nonzero return counts as an error and its message is logged. Zero caches the certificate
        /// from GetCert(2) in signcertval. When init fails, signcertval keeps whatever an earlier
        /// successful call stored. Exceptions are logged and return false.
        /// </summary>
        bool init(string p_provider, int p_alg, string p_path)
        {
            try
            {
                CAInit();
                if (p_provider != null && p_provider != "")
                {
                    ks_provider = p_provider;
                }
                if (p_alg.ToString() != "")
                {
                    ks_alg = p_alg;
                }
                if (p_path != null && p_path != "")
                {
                    ks_path = p_path;
                }
                // The call is late bound, so a member missing on the control shows up as an
                // exception, which is caught below.
                int lRet = Convert.ToInt32(TCSafeTool.GetType().InvokeMember("KS_SetProv", BindingFlags.InvokeMethod, null, TCSafeTool, new object[] { ks_provider, ks_alg, ks_path }));
                if (lRet != 0)
                {
                    object errmsg = TCSafeTool.GetType().InvokeMember("KS_GetLastErrorMsg", BindingFlags.InvokeMethod, null, TCSafeTool, null);
                    ShowLog("HNHTCA证书初始化出错：" + errmsg.ToString());
                    return false;
                }
                else
                {
                    signcertval = GetCert(2);
                    return true;
                }

            }
            catch (Exception ex)
            {
                ShowLog("HNHTCA证书初始化异常：" + ex.Message + Environment.NewLine + "HNHTCA错误堆栈为：" + ex.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// Returns input unchanged when the control's last error code is 0, otherwise an empty
        /// string. Callers throughout therefore treat an empty result as failure. It reads the
        /// error state left by the control call made just before it.
        /// </summary>
        private string CheckResult(string input)
        {
            if (Convert.ToInt32(TCSafeTool.GetType().InvokeMember("KS_GetLastErrorCode", BindingFlags.InvokeMethod, null, TCSafeTool, null).ToString()) != 0)
            {
                object errmsg = TCSafeTool.GetType().InvokeMember("KS_GetLastErrorMsg", BindingFlags.InvokeMethod, null, TCSafeTool, null).ToString();
                return "";
            }
            else
            {
                return input;
            }
        }

        /// <summary>
        /// Reads a certificate from the key by type number. Type 2 is what init caches in
        /// signcertval. Type 1 is what GetCertEncrypt returns and what GetEncryptSK envelopes to
        /// when no certificate file is given.
        /// </summary>
        private string GetCert(int type)
        {
            CAInit();
            string cert = TCSafeTool.GetType().InvokeMember("KS_GetCert", BindingFlags.InvokeMethod, null, TCSafeTool, new object[] { type }).ToString();
            return CheckResult(cert);
        }

        /// <summary>
        /// Asks the control for one numbered item of a base64 certificate, passing the number
        /// straight through. The getters below use items 2, 1008, 12 and 20.
        /// </summary>
        string GetCertInfo(string cert, int item)
        {
            CAInit();
            string certInfo = TCSafeTool.GetType().InvokeMember("KS_GetCertInfo", BindingFlags.InvokeMethod, null, TCSafeTool, new object[] { cert, item }).ToString();
            return CheckResult(certInfo);
        }

        /// <summary>
        /// Signing certificate cached by init. The getters read their items from it, and
        /// GetCertConext returns it as is. It stays empty until init first succeeds.
        /// </summary>
        string signcertval = "";
        public override string GetCertSN()
        {
            try
            {
                // Each getter first runs CertInit so signcertval reflects the key now present. The
                // getter ignores CertInit's 1/0 result and returns empty when the item read fails.
                CertInit(1, "", "");
                return GetCertInfo(signcertval, 2);

            }
            catch (Exception ex)
            {
                ShowLog("BRAREREN证书获取序列号异常：" + ex.Message + Environment.NewLine + "BRAREREN错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertUnitName()
        {
            try
            {
                CertInit(1, "", "");
                return GetCertInfo(signcertval, 1008);
            }
            catch (Exception ex)
            {
                ShowLog("BRAREREN证书获取单位名称异常：" + ex.Message + Environment.NewLine + "BRAREREN错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                CertInit(1, "", "");
                // Keeps the first six characters of item 12 and prefixes 20 to make a date. For
                // example, 250131 becomes 20250131 and then 2025-01-31. An item shorter than six
                // characters, including the empty failure result, makes Substring throw, which is
                // logged and returns empty.
                string result = GetCertInfo(signcertval, 12).Substring(0, 6);
                string year = "20" + result;
                return year.Substring(0, 4) + "-" + year.Substring(4, 2) + "-" + year.Substring(6, 2);
            }
            catch (Exception ex)
            {
                ShowLog("BRAREREN证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "BRAREREN错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                CertInit(1, "", "");
                return GetCertInfo(signcertval, 20);

            }
            catch (Exception ex)
            {
                ShowLog("BRAREREN证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "BRAREREN错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertConext()
        {
            try
            {
                CertInit(1, "", "");
                // Returns the cached signing certificate itself rather than an item read from it.
                return signcertval;

            }
            catch (Exception ex)
            {
                ShowLog("BRAREREN证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "BRAREREN错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }


        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // Signing requires a verified PIN first. HN_login may prompt for it, and a
                // rejected PIN returns empty without signing.
                bool ishnnew = HN_login();
                if (!ishnnew)
                {
                    return "";
                }
                CertInit(1, "", "");

                // KS_SignData gets 0 as its second argument and its output passes through
                // CheckResult. The exception log below includes the data that was being signed.
                string signature = TCSafeTool.GetType().InvokeMember("KS_SignData", BindingFlags.InvokeMethod, null, TCSafeTool, new object[] { strData, 0 }).ToString();
                return CheckResult(signature);
            }
            catch (Exception ex)
            {
                ShowLog("BRAREREN签名异常：" + ex.Message + Environment.NewLine + "BRAREREN错误堆栈为：" + ex.StackTrace + "验签原文：" + strData);
                return "";
            }

        }
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                CertInit(1, "", "");
                // Returns 1 when KS_VerifySignData yields 0 with no error code, or, failing that,
                // when KS_NoKeyVerifySignData does; otherwise it returns 0. An error code makes
                // CheckResult return empty, which also counts as not 0. Exceptions are logged and
                // return 0.
                string ret = TCSafeTool.GetType().InvokeMember("KS_VerifySignData", BindingFlags.InvokeMethod, null, TCSafeTool, new object[] { strOrgData, StrDs, strCer, 0 }).ToString();
                if (CheckResult(ret) != "0")
                {
                    ret = TCSafeTool.GetType().InvokeMember("KS_NoKeyVerifySignData", BindingFlags.InvokeMethod, null, TCSafeTool, new object[] { strOrgData, StrDs, strCer, 0 }).ToString();
                    if (CheckResult(ret) != "0")
                    {
                        return "0";
                    }
                }
                return "1";

            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "BRAREREN验签异常：" + ex.Message + Environment.NewLine + "BRAREREN错误堆栈为：" + ex.StackTrace);
                return "0";
            }
        }

        /// <summary>
        /// Server host and port parsed from CAVerifyURL by DataVerifyOnServer and read by the three
        /// server verification helpers, which therefore run only after the parse.
        /// </summary>
        string strVsIp = "";
        int strPort = 0;
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Expects CAVerifyURL as host:port@version. For example, host:8000@1 gives port
                // 8000 and version 1, which selects DataVerifySJXA. Any other version tries PKCS#7
                // verification and then PKCS#1, the second only when the first returns false.
                // Unlike DataVerify, 0 here means verified and 1 means not verified. A missing
                // setting, a value without ':' or '@', a non-numeric port or an exception from a
                // helper is logged and returns 1.
                if (ConfigurationManager.AppSettings["CAVerifyURL"] != null)
                {
                    string[] iptmp = ConfigurationManager.AppSettings["CAVerifyURL"].Split(':');
                    strVsIp = iptmp[0];
                    string[] porttmp = iptmp[1].Split('@');
                    string portVersion = porttmp[1];
                    strPort = Convert.ToInt32(porttmp[0]);
                    bool result = false;
                    if ("1".Equals(portVersion))
                    {
                        result = DataVerifySJXA(OrgDate, Cer, Ds);
                    }
                    else
                    {
                        result = DataVerifyJSXAP7(OrgDate, Cer, Ds) || DataVerifyJSXAP1(OrgDate, Cer, Ds);
                    }
                    if (result)
                    {
                        return "0";
                    }
                }
                else
                {
                    throw new AlvorioCAException(0, "配置文件中CAVerifyURL未做配置，请仔细查阅部署要求或咨询CA岗位!");
                }
                return "1";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HNHTCA服务器验签失败：" + ex.Message + Environment.NewLine + "错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }
        //数安时代CA
        private bool DataVerifySJXA(string OrgDate, string Cer, string Ds)
        {
            // Points the agent at the configured server, then tries a raw verification of
            // OrgDate's bytes against the base64 certificate; a result of 0 or more returns true.
            // If that throws or is negative, it falls back to an attached verification of the
            // signature. That path returns true only when the embedded plain text, decoded with
            // the same encoding, equals OrgDate.
            NetSignAgent.Initialize(ConnectionParameter.GetInstance(strVsIp, strPort));
            NSMessageOpt retval;
            try
            {
                // Encoding.Default follows the machine's ANSI code page, so the bytes compared
                // depend on that setting.
                byte[] indat = System.Text.Encoding.Default.GetBytes(OrgDate);
                byte[] PubKeyB64 = Convert.FromBase64String(Cer);
                retval = NetSignAgent.RawVerify(indat, Ds, null, PubKeyB64);
                if (Convert.ToInt32(retval.GetResult()) >= 0)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {

            }
            //验证Pkcs1新格式下的签名
            retval = NetSignAgent.AttachedVerify(Ds, "", false);
            if (retval.GetResult() > 0)
            {
                byte[] inData = retval.GetPlainText();
                String OriginalData = System.Text.Encoding.Default.GetString(inData);
                if (OrgDate.Equals(OriginalData))
                {
                    return true;
                }
            }
            return false;
        }
        //金石信安CA服务器验签PKCS#7
        private bool DataVerifyJSXAP7(string OrgDate, string Cer, string Ds)
        {
            object svsClient;
            object base64;
            // Creates the interop main object, then through it an SVS client aimed at strVsIp and
            // strPort and a base64 helper. A missing factory method throws with a message that
            // names it.
            Type Obj = GetDynCAType("NetONEX.MainXClass");
            Object ObjImpl = "";
            try
            {
                ObjImpl = Activator.CreateInstance(Obj);
            }
            catch (Exception)
            {
                throw new Exception("创建CA模块实例失败。");
            }
            MethodInfo methodInfo1 = Obj.GetMethod("CreateSVSClientXInstance");
            if (methodInfo1 == null)
            {
                throw new Exception("CA模块函数CreateSVSClientXInstance丢失，请检查。");
            }
            svsClient = methodInfo1.Invoke(ObjImpl, new object[] { });
            svsClient.GetType().GetProperty("ServerAddress").SetValue(svsClient, strVsIp, null);
            svsClient.GetType().GetProperty("ServerPort").SetValue(svsClient, Convert.ToInt32(strPort), null);

            MethodInfo methodInfo2 = Obj.GetMethod("CreateBase64XInstance");
            if (methodInfo2 == null)
            {
                throw new Exception("CA模块函数CreateBase64XInstance丢失，请检查。");
            }
            base64 = methodInfo2.Invoke(ObjImpl, new object[] { });
            object OrgDataBase64 = base64.GetType().GetMethod("EncodeString").Invoke(base64, new object[] { OrgDate });
            String formatStr = String.Format("{0}", OrgDataBase64.ToString().Replace("'", "''"));
            MethodInfo methodInfo3 = svsClient.GetType().GetMethod("SVSVerifyPKCS7Attached");
            if (methodInfo3 == null)
            {
                throw new Exception("CA模块函数SVSVerifyPKCS7Attached丢失，请检查。");
            }
            // A server return of 200 passes only when the content embedded in the decoded PKCS#7
            // signature also matches the original. Both sides are compared as base64 of raw bytes,
            // so the helper's encoding of OrgDate is decoded and re-encoded before the comparison.
            if (Convert.ToInt32(methodInfo3.Invoke(svsClient, new object[] { Ds })) == 200)
            {
                SignedCms signedCms = new SignedCms();
                signedCms.Decode(Convert.FromBase64String(Ds));
                return Convert.ToBase64String(Convert.FromBase64String(OrgDataBase64.ToString())).Equals(Convert.ToBase64String(signedCms.ContentInfo.Content));
            }
            return false;
        }
        private bool DataVerifyJSXAP1(string OrgDate, string Cer, string Ds)
        {
            //金石信安服务器验签   PKCS#1
            Type Dyn30 = GetDynCAType("NetONEX.SVSClientXClass");
            // GetDynCAType on the line above also sets ass for the later GetType calls. The client
            // then gets the configured server address and port.
            PropertyInfo Prop1 = Dyn30.GetProperty("ServerAddress");
            if (Prop1 == null)
            {
                throw new AlvorioCAException(0, "CA模块函数丢失，请检查。");
            }
            object svsClient = Activator.CreateInstance(Dyn30);
            Prop1.SetValue(svsClient, strVsIp, null);

            PropertyInfo Prop2 = Dyn30.GetProperty("ServerPort");
            if (Prop2 == null)
            {
                throw new AlvorioCAException(0, "CA模块函数丢失，请检查。");
            }
            Prop2.SetValue(svsClient, Convert.ToInt32(strPort), null);

            Type dyn_SVSMessageClientStruct1 = ass.GetType("NetONEX.CertificateCollectionXClass");
            MethodInfo method_Load = dyn_SVSMessageClientStruct1.GetMethod("Load");
            if (method_Load == null)
            {
                throw new AlvorioCAException(0, "CA模块函数丢失，请检查。");
            }
            object SVSMessageClientStruct1 = Activator.CreateInstance(dyn_SVSMessageClientStruct1);
            method_Load.Invoke(SVSMessageClientStruct1,null);


            Type B64 = ass.GetType("NetONEX.Base64XClass");
            MethodInfo Meth_EnCode = B64.GetMethod("EncodeBytes");
            if (Meth_EnCode == null)
            {
                throw new AlvorioCAException(0, "CA模块函数丢失，请检查。");
            }
            object Dyn_B64 = Activator.CreateInstance(B64);
            // The server call receives the certificate, the signature and this base64 form of
            // OrgDate, and the method returns true only when it answers 200.
            string OrgB64 = Meth_EnCode.Invoke(Dyn_B64, new object[] { OrgDate }).ToString();

            MethodInfo methodInfo3 = Dyn30.GetMethod("SVSVerifyPKCS1");
            if (methodInfo3 == null)
            {
                throw new AlvorioCAException(0, "CA模块函数丢失，请检查。");
            }
            if (Convert.ToInt32(methodInfo3.Invoke(svsClient, new Object[] { Cer, Ds, OrgB64 })) == 200)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Looks for Interop.NetONEX.dll in the site's bin folder when running under a web request,
        /// and otherwise beside the desktop executable. It loads the file into ass and returns the
        /// named type. A load failure or a missing type throws AlvorioCAException with a deployment
        /// hint.
        /// </summary>
        private Type GetDynCAType(string ClassNa)
        {
            //加载CA实例
            string dir = "";
            if (HttpContext.Current != null)
            {
                dir = HttpContext.Current.Server.MapPath("~\\bin");
            }
            else
            {
                dir = System.Windows.Forms.Application.StartupPath;
            }
            try
            {
                ass = Assembly.LoadFile(dir + "\\Interop.NetONEX.dll");
            }
            catch
            {
                throw new AlvorioCAException(0, "CA模块文件[Interop.NetONEX.dll]丢失，请参照《招投标驱动部署文档》部署。");
            }
            Type Obj = ass.GetType(ClassNa);
            if (Obj == null)
            {
                throw new AlvorioCAException(0, "CA模块丢失，请检查。");
            }
            return Obj;
        }
        public override string GetCertEncrypt()
        {
            try
            {

                // Skips CertInit; GetCert still creates the control if needed.
                return GetCert(1);
               
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "BRAREREN证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "BRAREREN错误堆栈为：" + ex.StackTrace);

                return "";
            }
        }

        public override string GetEncryptSK(string strData, string strCertPath)
        {
            CertInit(1,"","");
            // With an existing certificate file at strCertPath, strips the PEM header, footer and
            // line breaks to leave bare base64. For example, a BEGIN line, two base64 lines and an
            // END line become one unbroken string, which is enveloped to after init. Without the
            // file, it envelopes to the key's type 1 certificate. The file branch returns empty
            // when init fails, and both branches return empty after logging an exception.
            if (File.Exists(strCertPath))
            {
                ShowLog("\tBRAREREN使用软证书加密");
                string sertbase64 = File.ReadAllText(strCertPath);
                sertbase64 = sertbase64.Replace("-----BEGIN CERTIFICATE-----", "");
                sertbase64 = sertbase64.Replace("-----END CERTIFICATE-----", "");
                sertbase64 = sertbase64.Replace("\r", "");
                sertbase64 = sertbase64.Replace("\n", "");
                try
                {
                    string tmpresult = "";
                    if (init("GGZY", 0, ""))
                    {
                        tmpresult = TCSafeTool.GetType().InvokeMember("KS_MakeEnvelope", BindingFlags.InvokeMethod, null, TCSafeTool, new object[] { strData, sertbase64 }).ToString();
                    }
                    return tmpresult;
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "BRAREREN证书公钥加密异常：" + ex.Message + Environment.NewLine + "BRAREREN错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {

                ShowLog("\tBRAREREN使用CA锁加密");
                try
                {
                    string encertval = GetCert(1);
                    return TCSafeTool.GetType().InvokeMember("KS_MakeEnvelope", BindingFlags.InvokeMethod, null, TCSafeTool, new object[] { strData, encertval }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "BRAREREN读Key加密异常：" + ex.Message + Environment.NewLine + "BRAREREN错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
        }
        public override string GetDecryptSK(string strData)
        {
            try
            {
                CertInit(1, "", "");
                // Opens the envelope after CertInit. An error code from the control turns the
                // result into empty.
                string decryptedKey= TCSafeTool.GetType().InvokeMember("KS_OpenEnvelope", BindingFlags.InvokeMethod, null, TCSafeTool, new object[] { strData }).ToString();
                return CheckResult(decryptedKey);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "BRAREREN数据解密异常：" + ex.Message + Environment.NewLine + "BRAREREN错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
    }
}
