/*
 * Wraps a late-bound COM control, created from a fixed CLSID, as a CommonCA driver so the rest of
 * the program can read certificates, sign, verify, encrypt and decrypt through one interface.
 * Every call to the control goes through reflection InvokeMember on the shared TCSafeTool field,
 * which CAInit fills and CAClose clears. Most public overrides call init with "GGZY" and then one
 * of the wrappers GetCert, GetCertInfo, XASignData or XAVerifySignData. Each wrapper selects the
 * provider with KS_SetProv right before its real call. Failures are logged and turned into empty
 * strings or status codes instead of being thrown, and EpClientObj and EpClientJS emit the
 * matching HTML object tags and browser script that repeat the same call sequences on the client.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace NorvoBex.MIRIDEX
{
    /// <summary>
    /// Overrides the CommonCA driver hooks. The fields below hold the control instance and the
    /// three KS_SetProv arguments that every wrapper method reads.
    /// </summary>
    class MIRIDEXImp : CommonCA
    {
        /// <summary>
        /// 扩展封装驱动的ProgID，用于控件注册情况判断
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            // Returns the array field itself, not a copy, so a caller that writes into it changes
            // what later calls return.
            return ProgIDS;
        }
        /// <summary>
        /// 扩展封装驱动的ProgID，用于控件注册情况判断
        /// </summary>
        private string[] ProgIDS = new string[] { "iWebPDF.PDFReader", "TCSAFETOOL.TCSafeToolCtrl.1" };
        /// <summary>
        /// 扩展封装驱动的CA类型编号
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            // Fixed type number reported to the CommonCA framework for this driver.
            return 85;
        }
        /// <summary>
        /// Late-bound control instance. It is null before CAInit, after CAClose, or when creation
        /// failed. Any wrapper that calls GetType on it then throws NullReferenceException, which
        /// the public overrides catch and log.
        /// </summary>
        object TCSafeTool;
        /// <summary>
        /// Replaced with "GGZY" by every init call in this class before the first wrapper runs.
        /// </summary>
        string ks_provider = "";
        /// <summary>
        /// As a C# literal this is C:\CONT\? with single backslashes. init keeps it unless a
        /// non-empty path is passed, and every init call here passes "", so KS_SetProv receives
        /// this default path.
        /// </summary>
        string ks_path = "C:\\CONT\\?";
        int ks_alg = 0;
        /// <summary>
        /// 扩展封装驱动的初始化方法
        /// </summary>
        /// <param name="CAType"></param>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            try
            {
                // Resolves the COM class by its CLSID. The same CLSID appears in EpClientObj's
                // object tag and in the methods that build their own temporary instance.
                Type tcSafeToolType = Type.GetTypeFromCLSID(new Guid("17F8D3CF-857C-4D7C-9355-7A2398930B6A"));
                // If the class cannot be created, the exception goes to the catch, which logs the
                // message with its stack trace and reports 0 instead of 1.
                TCSafeTool = Activator.CreateInstance(tcSafeToolType);
                return 1;
            }
            catch (Exception e1)
            {
                WriteLog(LogLevel.Error, "HNSNCA驱动初始化异常：" + e1.Message + System.Environment.NewLine + "HNSNCA错误堆栈为：" + e1.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 扩展封装驱动的关闭方法
        /// </summary>
        public override void CAClose()
        {
            // Dropping the reference ends use of the control. Afterwards, calls through TCSafeTool
            // throw until CAInit runs again. The exceptions are DataVerifyOnServer, which
            // recreates the instance when it is null, and GetDeviceNum and CheckUserPin, which use
            // an instance of their own.
            TCSafeTool = null;
        }
        /// <summary>
        /// 扩展封装驱动的证书初始化方法
        /// </summary>
        /// <param name="CertType"></param>
        /// <param name="szSignCert"></param>
        /// <param name="szEncCert"></param>
        /// <returns></returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Reports success without calling the control.
                return 1;
            }
            catch (Exception e1)
            {
                WriteLog(LogLevel.Error, "HNSNCA证书初始化异常：" + e1.Message + System.Environment.NewLine + "HNSNCA错误堆栈为：" + e1.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 初始化ca产商锁
        /// </summary>
        /// <param name="p_provider"></param>
        /// <param name="p_alg"></param>
        /// <param name="p_path"></param>
        public void init(string p_provider, int p_alg, string p_path)
        {
            // A null or empty provider leaves the previous value in place, so repeated calls only
            // overwrite with real values.
            if (p_provider != null && p_provider != "")
            {
                ks_provider = p_provider;
            }
            // An int's ToString is never empty, so ks_alg is replaced on every call; for example,
            // init("GGZY", 0, "") sets it to 0.
            if (p_alg.ToString() != "")
            {
                ks_alg = p_alg;
            }
            // An empty path keeps the existing value. With the "" passed by every caller here,
            // ks_path stays C:\CONT\?.
            if (p_path != null && p_path != "")
            {
                ks_path = p_path;
            }
        }
        /// <summary>
        /// 获取证书
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public string GetCert(int type)
        {
            object result = "";
            // KS_SetProv must run before KS_GetCert so the control works with ks_provider, ks_alg
            // and ks_path. A nonzero return means provider selection failed.
            int lRet = Convert.ToInt32(TCSafeTool.GetType().InvokeMember("KS_SetProv",
                    System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool,
                            new object[] { ks_provider, ks_alg, ks_path }));
            if (lRet != 0)
            {
                object error = TCSafeTool.GetType().InvokeMember("KS_GetLastErrorMsg",
                    System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, null);
                // The control's message is shown and "" is returned, so callers such as
                // GetCertInfo receive an empty certificate rather than an exception.
                ShowLog(error.ToString());
                return "";
            }
            // type selects which certificate the control returns. In this class the
            // signing-related overrides pass 2 and the encryption ones pass 1.
            result = TCSafeTool.GetType().InvokeMember("KS_GetCert",
                    System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool,
                            new object[] { type });
            // The error code is checked after the call. On a nonzero code the message is shown,
            // but the method still returns whatever KS_GetCert produced.
            if (Convert.ToInt32(TCSafeTool.GetType().InvokeMember("KS_GetLastErrorCode",
                    System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, null)) != 0)
            {
                object error = TCSafeTool.GetType().InvokeMember("KS_GetLastErrorMsg",
                    System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, null);
                ShowLog(error.ToString());
            }
            // If the control returns null, ToString throws NullReferenceException. This method
            // does not catch it; the public overrides do.
            return result.ToString();
        }
        /// <summary>
        /// 获取证书信息
        /// </summary>
        /// <param name="cert"></param>
        /// <param name="item"></param>
        /// <returns></returns>
        public string GetCertInfo(string cert, int item)
        {
            object result = "";
            // Repeats the provider selection from GetCert, so this call does not depend on what an
            // earlier call selected.
            int lRet = Convert.ToInt32(TCSafeTool.GetType().InvokeMember("KS_SetProv",
                    System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool,
                            new object[] { ks_provider, ks_alg, ks_path }));
            if (lRet != 0)
            {
                object error = TCSafeTool.GetType().InvokeMember("KS_GetLastErrorMsg",
                    System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, null);
                ShowLog(error.ToString());
                return "";
            }
            // item is a numeric field selector passed straight to the control. The overrides below
            // use 2, 15, 12 and 20.
            result = TCSafeTool.GetType().InvokeMember("KS_GetCertInfo",
                    System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool,
                            new object[] { cert, item });
            // Same after-call check as GetCert: on a nonzero error code the message is shown, yet
            // the value is still returned.
            if (Convert.ToInt32(TCSafeTool.GetType().InvokeMember("KS_GetLastErrorCode",
                    System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, null)) != 0)
            {
                object error = TCSafeTool.GetType().InvokeMember("KS_GetLastErrorMsg",
                    System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, null);
                ShowLog(error.ToString());
            }
            return result.ToString();
        }
        /// <summary>
        /// 签名
        /// </summary>
        /// <param name="indata"></param>
        /// <param name="hashAlg"></param>
        /// <returns></returns>
        public string XASignData(string indata, int hashAlg)
        {
            object result = "";
            int lRet = Convert.ToInt32(TCSafeTool.GetType().InvokeMember("KS_SetProv",
                    System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool,
                            new object[] { ks_provider, ks_alg, ks_path }));
            if (lRet != 0)
            {
                object error = TCSafeTool.GetType().InvokeMember("KS_GetLastErrorMsg",
                    System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, null);
                ShowLog(error.ToString());
                return "";
            }
            // Requests the pkcs7 sign type on every call, before KS_SignData, so the setting is in
            // place regardless of earlier calls on the shared instance.
            TCSafeTool.GetType().InvokeMember("KS_SetParam",
                    System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool,
                            new Object[] { "signtype", "pkcs7" });
            // Uses the same result and error handling as GetCert: a nonzero error code is shown,
            // but the signature value is still returned.
            result = TCSafeTool.GetType().InvokeMember("KS_SignData",
                    System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool,
                            new object[] { indata, hashAlg });
            if (Convert.ToInt32(TCSafeTool.GetType().InvokeMember("KS_GetLastErrorCode",
                    System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, null)) != 0)
            {
                object error = TCSafeTool.GetType().InvokeMember("KS_GetLastErrorMsg",
                    System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, null);
                ShowLog(error.ToString());
            }
            return result.ToString();
        }
        /// <summary>
        /// 验签
        /// </summary>
        /// <param name="indata"></param>
        /// <param name="signdata"></param>
        /// <param name="cert"></param>
        /// <param name="hashAlg"></param>
        /// <returns></returns>
        public string XAVerifySignData(string indata, string signdata, string cert, int hashAlg)
        {
            // The KS_SetProv result is not checked here, unlike in the other wrappers. lRet is
            // then reused for the verification result, and only signdata is passed to
            // KS_VerifyP7SignData.
            object lRet = TCSafeTool.GetType().InvokeMember("KS_SetProv",
                    System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool,
                            new object[] { ks_provider, ks_alg, ks_path });
            lRet = TCSafeTool.GetType().InvokeMember("KS_VerifyP7SignData",
                    System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool,
                            new object[] { signdata });
            // Returns the control's status as text; DataVerify treats "0" as success.
            return lRet.ToString();
        }

        /// <summary>
        /// 获取证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // Resets the provider to "GGZY", reads the type 2 certificate and asks for item 2
                // of it. A failure in either step is logged with the serial-number message and
                // returns "".
                init("GGZY", 0, "");
                object result = GetCert(2);
                return GetCertInfo(result.ToString(), 2);
            }
            catch (Exception e1)
            {
                WriteLog(LogLevel.Error, "HNSNCA证书获取序列号异常：" + e1.Message + System.Environment.NewLine + "HNSNCA错误堆栈为：" + e1.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取单位名称
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                init("GGZY", 0, "");
                object result = GetCert(2);
                // Same sequence as GetCertSN, but reads item 15 of the type 2 certificate.
                return GetCertInfo(result.ToString(), 15);
            }
            catch (Exception e1)
            {
                WriteLog(LogLevel.Error, "HNSNCA证书获取单位名称异常：" + e1.Message + System.Environment.NewLine + "HNSNCA错误堆栈为：" + e1.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取有效日期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                init("GGZY", 0, "");
                object result = GetCert(2);
                // Takes the first six characters of item 12. If the control returned fewer than
                // six, for example "" after a provider failure, Substring throws and the catch
                // returns "".
                string temp = GetCertInfo(result.ToString(), 12).Substring(0, 6);
                string validDate = "20" + temp;
                // Prefixes "20" and inserts dashes. Six characters ABCDEF become "20ABCDEF", then
                // "20AB" + "-" + "CD" + "-" + "EF".
                return validDate.Substring(0, 4) + "-" + validDate.Substring(4, 2) + "-" + validDate.Substring(6, 2);
            }
            catch (Exception e1)
            {
                WriteLog(LogLevel.Error, "HNSNCA证书获取证书有效期异常：" + e1.Message + System.Environment.NewLine + "HNSNCA错误堆栈为：" + e1.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书颁发者
        /// </summary>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                init("GGZY", 0, "");
                object result = GetCert(2);
                // Same sequence as GetCertSN, but reads item 20.
                return GetCertInfo(result.ToString(), 20);
            }
            catch (Exception e1)
            {
                WriteLog(LogLevel.Error, "HNSNCA证书获取证书颁发者异常：" + e1.Message + System.Environment.NewLine + "HNSNCA错误堆栈为：" + e1.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取签名证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                init("GGZY", 0, "");
                // Returns the type 2 certificate string exactly as KS_GetCert produced it.
                return GetCert(2);
            }
            catch (Exception e1)
            {
                WriteLog(LogLevel.Error, "HNSNCA证书获取签名证书公钥异常：" + e1.Message + System.Environment.NewLine + "HNSNCA错误堆栈为：" + e1.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 签名
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nDigest"></param>
        /// <returns></returns>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                init("GGZY", 0, "");
                // Passes 0 as hashAlg to XASignData, which returns the signature string or "".
                return XASignData(strData, 0);
            }
            catch (Exception e1)
            {
                // The log entry includes the data being signed.
                WriteLog(LogLevel.Error, "HNSNCA签名异常：" + e1.Message + System.Environment.NewLine + "HNSNCA错误堆栈为：" + e1.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// 验签
        /// </summary>
        /// <param name="strOrgData"></param>
        /// <param name="strCer"></param>
        /// <param name="StrDs"></param>
        /// <param name="nDigest"></param>
        /// <param name="strAddress"></param>
        /// <param name="intPort"></param>
        /// <param name="intSerVerify"></param>
        /// <returns></returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                init("GGZY", 0, "");
                // XAVerifySignData returns the control's status, and "0" means success. This
                // method maps that "0" to "1". Any other status, or an exception, gives "0".
                if (XAVerifySignData(strOrgData, StrDs, strCer, 0) == "0")
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception e1)
            {
                WriteLog(LogLevel.Error, "HNSNCA验签异常：" + e1.Message + System.Environment.NewLine + "HNSNCA错误堆栈为：" + e1.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }
        /// <summary>
        /// 服务器验签
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Unlike the other verify path, this creates the control itself when CAInit has
                // not run or CAClose cleared it. The new instance stays in the field afterwards.
                if (TCSafeTool == null)
                {
                    Type tcSafeToolType = Type.GetTypeFromCLSID(new Guid("17F8D3CF-857C-4D7C-9355-7A2398930B6A"));
                    TCSafeTool = Activator.CreateInstance(tcSafeToolType);
                }
                init("GGZY", 0, "");

                // Selects "soft_ie" with its own path instead of the ks_ fields that init just
                // set. The return value is not checked.
                TCSafeTool.GetType().InvokeMember("KS_SetProv",
                    System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool,
                        new object[] { "soft_ie", 0, "C:CONT?" });
                object lRet = TCSafeTool.GetType().InvokeMember("KS_VerifyP7SignData",
                        System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool,
                                new object[] { Ds });
                // The mapping is the reverse of DataVerify: a control result of "0" gives "0",
                // anything else gives "1", and an exception also gives "1".
                if (lRet.ToString() == "0")
                {
                    return "0";
                }
                else
                {
                    return "1";
                }
            }
            catch (Exception e1)
            {
                WriteLog(LogLevel.Error, "HNSNCA服务器验签异常：" + e1.Message + System.Environment.NewLine + "HNSNCA错误堆栈为：" + e1.StackTrace);
                return "1";
            }
        }
        /// <summary>
        /// 获取加密证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                init("GGZY", 0, "");
                // Returns the type 1 certificate from the device, or "" on failure.
                return GetCert(1);
            }
            catch (Exception e1)
            {
                WriteLog(LogLevel.Error, "HNSNCA证书获取加密证书公钥异常：" + e1.Message + System.Environment.NewLine + "HNSNCA错误堆栈为：" + e1.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCertPath"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string result = "";
            // If strCertPath names an existing file, that certificate file is used for encryption;
            // otherwise the type 1 certificate is read from the device.
            if (File.Exists(strCertPath))
            {
                ShowLog("\tHNSNCA使用软证书加密");
                // Strips the PEM header and footer, then all CR and LF characters, so only the
                // base64 body reaches KS_MakeEnvelope. For example, a file holding header, body
                // lines and footer becomes one unbroken base64 string.
                string strEnCert = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                strEnCert = strEnCert.Replace("\r", "");
                strEnCert = strEnCert.Replace("\n", "");
                try
                {
                    // In the file branch, no KS_SetProv call comes before the envelope call.
                    object lRet = TCSafeTool.GetType().InvokeMember("KS_MakeEnvelope",
                            System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool,
                                    new object[] { strData, strEnCert });
                    result = lRet.ToString();
                }
                catch (Exception e1)
                {
                    WriteLog(LogLevel.Error, "HNSNCA证书公钥加密异常：" + e1.Message + System.Environment.NewLine + "HNSNCA错误堆栈为：" + e1.StackTrace);
                    result = "";
                }
            }
            else
            {
                ShowLog("\tHNSNCA使用CA锁加密");
                try
                {
                    // The device branch selects the provider through GetCert. If selection fails,
                    // GetCert shows the error and returns "", and KS_MakeEnvelope is then called
                    // with that empty certificate.
                    init("GGZY", 0, "");
                    string temp = GetCert(1).ToString();
                    object lRet = TCSafeTool.GetType().InvokeMember("KS_MakeEnvelope",
                            System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool,
                                    new object[] { strData, temp });
                    result = lRet.ToString();
                }
                catch (Exception e1)
                {
                    WriteLog(LogLevel.Error, "HNSNCA读Key加密异常：" + e1.Message + System.Environment.NewLine + "HNSNCA错误堆栈为：" + e1.StackTrace);
                    result = "";
                }
            }
            // Returns "" whenever either branch caught an exception.
            return result;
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
                // No KS_SetProv call is made here, so the envelope is opened with whatever state
                // the shared instance has. A null TCSafeTool or a null result is caught and gives
                // "".
                object rtnData = TCSafeTool.GetType().InvokeMember("KS_OpenEnvelope",
                        System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool,
                                new object[] { strData });
                return rtnData.ToString();
            }
            catch (Exception e1)
            {
                WriteLog(LogLevel.Error, "HNSNCA数据解密异常：" + e1.Message + System.Environment.NewLine + "HNSNCA错误堆栈为：" + e1.StackTrace);
                return "";

            }
        }
        /// <summary>
        /// 获取web端js代码
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // Each AppendLine adds one function definition to the script. The function names
            // mirror the C# wrappers, and the element ids they look up through $$ match the object
            // tags from EpClientObj.
            StringBuilder result = new StringBuilder();
            // The C# literal 'C:\\\\CONT\\\\?' is emitted as 'C:\\CONT\\?', which JavaScript reads
            // as C:\CONT\?, the same default as the ks_path field.
            result.AppendLine("var ks_provider = ''; var ks_path = 'C:\\\\CONT\\\\?'; var ks_hash_alg = 0;var ks_alg = 0;  ");
            // Mirrors init, but also skips a null or '' p_alg. The script callers pass '' for both
            // alg and path, so ks_alg and ks_path keep their defaults.
            result.AppendLine("function XINANinit(p_provider, p_alg, p_path){if(p_provider != null && p_provider != ''){ ks_provider = p_provider;} if(p_alg != null && p_alg != ''){ks_alg = p_alg;}  " +
                                "if(p_path != null && p_path != ''){ks_path = p_path;}}");
            // Unlike the C# wrapper, the script hard-codes 'GGZY', 0 and '' in KS_SetProv instead
            // of using ks_provider, ks_alg and ks_path, and it reports errors with alert.
            result.AppendLine("function GetCert(type) { var result ='';" +
                "var lRet = $$('TCSafeTool').KS_SetProv('GGZY', 0,''); " +
                "if(lRet!=0) { alert($$('TCSafeTool').KS_GetLastErrorMsg()); return result;} " +
                "result = $$('TCSafeTool').KS_GetCert(type); " +
                "if($$('TCSafeTool').KS_GetLastErrorCode() != 0){alert($$('TCSafeTool').KS_GetLastErrorMsg());} " +
                "return result; }");
            result.AppendLine("function GetCertInfo(cert, item){ var result = ''; " +
                "var lRet = $$('TCSafeTool').KS_SetProv('GGZY', 0,''); " +
                "if(lRet!=0) { alert($$('TCSafeTool').KS_GetLastErrorMsg()); return result;} " +
                "result = $$('TCSafeTool').KS_GetCertInfo(cert, item); " +
                "if($$('TCSafeTool').KS_GetLastErrorCode() != 0){ alert($$('TCSafeTool').KS_GetLastErrorMsg()); } " +
                "return result;}");
            result.AppendLine("function XASignData(indata, hashAlg){ var result = ''; " +
                                "var lRet = $$('TCSafeTool').KS_SetProv('GGZY', 0,''); " +
                                "if(lRet!=0) { alert($$('TCSafeTool').KS_GetLastErrorMsg()); return result;} " +
                                "$$('TCSafeTool').KS_SetParam(\"signtype\", \"pkcs7\");" +
                                "result = $$('TCSafeTool').KS_SignData(indata, hashAlg); " +
                                "if($$('TCSafeTool').KS_GetLastErrorCode() != 0){ alert($$('TCSafeTool').KS_GetLastErrorMsg()); } " +
                                "return result; }");
            // lRet is declared twice with var, which JavaScript accepts. Only the
            // KS_VerifyP7SignData result is returned.
            result.AppendLine("function XAVerifySignData(indata, signdata, cert, hashAlg){" +
                                "var lRet = $$('TCSafeTool').KS_SetProv('GGZY', 0,'');" +
                                "var lRet = $$('TCSafeTool').KS_VerifyP7SignData(signdata); " +
                                "return lRet; }");

            result.AppendLine("EpCaObj.prototype.InitClientCert = function () { try" +
                    "{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");

            // Each prototype method wraps its calls in try/catch and passes a user message to
            // ThrowEx on failure. Methods that read a value also write it into the page field
            // whose id starts with the [PID] prefix as written.
            result.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {" +
                    "try{ " +
                    "XINANinit('GGZY','',''); " +
                    "var signCert = GetCert(2); " +
                    "var rtn = GetCertInfo(signCert, 2);" +
                    "$$('[PID]SN').value=rtn;" +
                    "return rtn; " +
                    "}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");

            result.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ " +
                        "XINANinit('GGZY','',''); " +
                        "var signCert = GetCert(2); " +
                        "var rtn = GetCertInfo(signCert, 15);" +
                        "$$('[PID]CN').value=rtn; " +
                        "return rtn; " +
                        "}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

            result.AppendLine("EpCaObj.prototype.SignCert = function () {try{ " +
                    "XINANinit('GGZY','','');" +
                    "var rtn = GetCert(2); " +
                    "$$('[PID]PublicKey').value=rtn; " +
                    "return rtn; " +
                    "}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
            result.AppendLine("EpCaObj.prototype.EncCert = function () {try{ " +
                        "XINANinit('GGZY','','');" +
                        "var rtn = GetCert(1); " +
                        "$$('[PID]EPublicKey').value=rtn; " +
                        "return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");

            // Selects the provider and reads the device serial number, as GetDeviceNum does on the
            // server.
            result.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ " +
                        "$$('TCSafeTool').KS_SetProv('GGZY', 0,''); " +
                        "var rtn = $$('TCSafeTool').KS_GetDeviceSerialNumber(); " +
                        "$$('[PID]DeviceNum').value=rtn; " +
                        "return rtn; " +
                        "}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

            // Clears the field and returns '' without calling the control.
            result.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {" +
                        "try{ " +
                        "$$('[PID]CK').value='';" +
                        "return ''; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

            // Reads through the object with id KG from EpClientObj instead of TCSafeTool.
            result.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{" +
                        "var rtn =  $$('KG').ReadSignature(); " +
                        "$$('[PID]QZ').value=rtn; " +
                        "return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");

            // Same conversion as GetCertValidDate. JavaScript substring takes end positions, so
            // (4,6) and (6,8) match the C# Substring(4,2) and Substring(6,2).
            result.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {" +
                        "try{ " +
                        "XINANinit('GGZY','',''); " +
                        "var signCert = GetCert(2); " +
                        "var rtn = GetCertInfo(signCert, 12).substring(0,6); " +
                        "var ret1= '20'+ rtn; " +
                        "var ret2=ret1.substring(0,4)+'-'+ret1.substring(4,6)+'-'+ret1.substring(6,8); " +
                        "$$('[PID]YXQ').value=ret2; " +
                        "return ret2;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");


            result.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ " +
                    "return  $$('KG').ReadSignature(); " +
                    "}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");

            result.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {" +
                        "try{ " +
                        "$$('[PID]OrgData').value=OrgData; " +
                        "XINANinit('GGZY','',''); " +
                        "var rtn = XASignData(OrgData, 0); " +
                        "$$('[PID]DS').value=rtn; " +
                        "return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

            // The == comparison is loose, so both the number 0 and the string '0' returned by the
            // control count as a valid signature.
            result.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {" +
                        "try{ " +
                        "XINANinit('GGZY','',''); " +
                        "return XAVerifySignData(OrgData, SinInfo, SingCerInfo, 0)== 0;" +
                        "}catch(ex){ThrowEx('数据验签出现异常!');}}");

            result.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {" +
                        "try{ " +
                        "XINANinit('GGZY','','');" +
                        "var bstrBase64Cert = GetCert(1); " +
                        "return $$('TCSafeTool').KS_MakeEnvelope(OrgData, bstrBase64Cert);" +
                        "}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            // An empty decrypt result is treated as failure: an alert is shown and '' is returned.
            result.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {" +
                        "try{ " +
                        "$$('TCSafeTool').KS_SetProv('GGZY', 0,''); " +
                        "var jiedata = $$('TCSafeTool').KS_OpenEnvelope(JiaMiData); " +
                        "if(jiedata==''){alert('解密失败！！！'); return '';} else return jiedata; }" +
                        "catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
            result.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ XINANinit('GGZY','',''); " +
                    "var signCert = GetCert(2); " +
                    "return GetCertInfo(signCert, 20);}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // An empty PIN returns 2 without touching the device, unlike CheckUserPin, which
            // returns 0 for an empty PIN. Otherwise a KS_CheckPIN result of 0 maps to 1 and any
            // other result to 0.
            result.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{" +
                    "if(pwd==''){return 2;}" +
                   " $$('TCSafeTool').KS_SetProv('GGZY', 0,'');" +
                   "var rtn = $$('TCSafeTool').KS_CheckPIN(pwd); if(rtn==0) return 1;else return 0;}" +
                  "catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            // Loops over every signature index i and skips all but xh unless xh is -1. For each
            // kept index it appends 'n-name@@@data|||' with n = i + 1. The data is the image value
            // after its first 65 characters, passed through the object's decode and encode
            // methods. The trailing '|||' is cut off when the string is longer than 10 characters;
            // otherwise, or when LoadSignature(true) is truthy, '' is returned.
            result.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
            return result;
        }
        /// <summary>
        /// 获取向页面注册的控件定义
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder result = new StringBuilder();
            // The id TCSafeTool and this CLSID match the script's $$('TCSafeTool') calls and the
            // class CAInit creates. Zero width and height keep the object invisible on the page.
            result.AppendLine("<object classid='clsid:17F8D3CF-857C-4D7C-9355-7A2398930B6A' height='0' width='0' id='TCSafeTool'></object>");
            // The id KG is the object that the QianZhangInfo and ReadQianZhangInfo scripts read
            // from.
            result.AppendLine("<object classid='clsid:101718EA-1CBC-41F4-9198-3E365FF77EA8' width='0' height='0' id='KG' ></object>");
            return result;
        }

        /// <summary>
        /// 获取为js方法定义而额外写入的js代码
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder; this driver adds no extra script.
            return new StringBuilder();
        }

        /// <summary>
        /// 客户端控件名称
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            // Returns "" as the client control name.
            return "";
        }
        /// <summary>
        /// 获取证书类型，加密证书或者签名证书
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            // Fixed value "2" reported to the framework.
            return "2";
        }
        /// <summary>
        /// 获取硬件介质号
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            // Saves the shared instance so the finally block can restore it. The device number is
            // read through a fresh instance, which leaves TCSafeTool as it was, even when this
            // call fails.
            object previous = TCSafeTool;
            try
            {
                Type tcSafeToolType = Type.GetTypeFromCLSID(new Guid("17F8D3CF-857C-4D7C-9355-7A2398930B6A"));
                TCSafeTool = Activator.CreateInstance(tcSafeToolType);
                // The KS_SetProv result is not checked. A failure shows up as an exception, or as
                // whatever KS_GetDeviceSerialNumber returns.
                TCSafeTool.GetType().InvokeMember("KS_SetProv",
                    System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool,
                        new object[] { "GGZY", 0, "" });
                object result = TCSafeTool.GetType().InvokeMember("KS_GetDeviceSerialNumber",
                                   System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool,
                                           new object[] { });
                return result.ToString().ToString();
            }
            catch (Exception e1)
            {
                // The error goes to ShowLog rather than WriteLog, and "" is returned.
                ShowLog("HNSNCA驱动获取硬件介质号异常：" + e1.Message + System.Environment.NewLine + "HNSNCA错误堆栈为：" + e1.StackTrace);
                return "";
            }
            finally
            {
                TCSafeTool = previous;
            }
        }
        /// <summary>
        /// 判断证书PIN是否正确
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            // Same save-and-restore pattern as GetDeviceNum, so checking a PIN never replaces the
            // shared instance.
            object previous = TCSafeTool;
            try
            {
                Type tcSafeToolType = Type.GetTypeFromCLSID(new Guid("17F8D3CF-857C-4D7C-9355-7A2398930B6A"));
                TCSafeTool = Activator.CreateInstance(tcSafeToolType);
                // A null or empty PIN returns 0 after the instance is created, without calling the
                // control.
                if (string.IsNullOrEmpty(strPwd))
                {
                    return 0;
                }
                TCSafeTool.GetType().InvokeMember("KS_SetProv",
                    System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool,
                        new object[] { "GGZY", 0, "" });
                object rtn = TCSafeTool.GetType().InvokeMember("KS_CheckPIN",
                    System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool,
                        new object[] { strPwd });
                // Return codes: 1 when KS_CheckPIN gives "0"; 0 for any other result or an empty
                // PIN; 2 when an exception occurs, including failure to create the instance.
                if (rtn.ToString() == "0")
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception e1)
            {
                ShowLog("HNSNCA驱动密码校验失败：" + e1.Message + System.Environment.NewLine + "HNSNCA错误堆栈为：" + e1.StackTrace);
                return 2;
            }
            finally
            {
                TCSafeTool = previous;
            }
        }

        public override int GetCerType()
        {
            // Fixed value 1 reported to the framework.
            return 1;
        }

        /// <summary>
        /// 验签示例数据
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Fixed sample data for a verification check. It is stored under three labels:
            // original data, public key and signature value. The strings are returned exactly as
            // written.
            Dictionary<string, string> tSignInfo = new Dictionary<string, string>();
            tSignInfo.Add("数据原文", "MQ==");
            tSignInfo.Add("数据公钥", "MIIEITCCAwmgAwIBAgIEAJMIeDANBgkqhkiG9w0BAQUFADCBjDELMAkGA1UEBhMCQ04xDjAMBgNVBAgMBUhlTmFuMRIwEAYDVQQHDAlaaGVuZ1pob3UxNzA1BgNVBAoMLkhlTmFuIFByb3ZpbmNlIEluZm9ybWF0aW9uIERldmVsb3BtZW50IENvLixMdGQxDzANBgNVBAsMBkhOWEFDQTEPMA0GA1UEAwwGSE5YQUNBMB4XDTE1MDczMDA5MjYxNVoXDTE2MDczMDA5MjYxNVowgYIxCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnmsrPljZfnnIExEjAQBgNVBAcMCemDkeW3nuW4gjEVMBMGA1UECgwM5rWL6K");
            tSignInfo.Add("数据签名值", "MIIFnAYJKoZIhvcNAQcCoIIFjTCCBYkCAQExCzAJBgUrDgMCGgUAMBMGCSqGSIb3DQEHAaAGBARNUT09oIIEJTCCBCEwggMJoAMCAQICBACTCHgwDQYJKoZIhvcNAQEFBQAwgYwxCzAJBgNVBAYTAkNOMQ4wDAYDVQQIDAVIZU5hbjESMBAGA1UEBwwJWmhlbmdaaG91MTcwNQYDVQQKDC5IZU5hbiBQcm92aW5jZSBJbmZvcm1hdGlvbiBEZXZlbG9wbWVudCBDby4sTHRkMQ8wDQYDVQQLDAZITlhBQ0ExDzANBgNVBAMMBkhOWEFDQTAeFw0xNTA3MzAwOTI2MTVaFw0xNjA3MzAwOTI2MTVaMIGCMQswCQYDVQQGEwJDTjESMBAGA1UECAwJ5rKz5Y2X55yBMRIwEAYDVQQHDAnpg5Hlt57luIIxFTATBgNVBAoMDOa1i");
            return tSignInfo;
        }
    }
}
