/*
 * Drives a COM security-key component for certificate reading, signing, verification and envelope
 * encryption, and emits the matching in-page script and object tags for the browser side. CAInit
 * creates the component from its CLSID into TCSafeTool, and the other members reach it only
 * through late-bound InvokeMember calls, so CAInit has to succeed before they can work. Each key
 * operation first pushes the ks_provider, ks_alg and ks_path fields through KS_SetProv, then runs
 * the operation and reads KS_GetLastErrorCode. The overridden accessors reset those fields with
 * init and log any exception, returning an empty string or a failure code instead of throwing.
 */
using log4net;
using System;
using System.IO;
using System.Reflection;
using System.Text;



namespace NorvoBex.HNYXCA
{
    /// <summary>
    /// 汉能云信CA驱动接口类
    /// </summary>
    class HNYXCAImp : CommonCA
    {
        #region 变量

        /// <summary>
        /// Late-bound COM instance shared by the driver calls. It is null until CAInit succeeds and
        /// again after CAClose; in that state TCSafeTool.GetType() throws a NullReferenceException,
        /// which the catching wrappers log and turn into an empty or failure result.
        /// </summary>
        private object TCSafeTool = null;

        /// <summary>
        /// Returned as-is by GetProgID. readonly fixes only the reference, so a caller that writes
        /// into the returned array changes what later calls see.
        /// </summary>
        private readonly string[] ProgIDS = new string[] { "iWebPDF.PDFReader", "TCSAFETOOL.TCSafeToolCtrl.1" };

        #endregion 变量

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public HNYXCAImp()
        {
        }
        #endregion 构造函数

        #region 基础接口

        /// <summary>
        /// CA类型
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            // Constant code that does not depend on any driver state.
            return 165;
        }

        /// <summary>
        /// 驱动程序识别符号
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// 驱动初始化
        /// </summary>
        /// <param name="CAType"></param>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            Type type = null;
            try
            {
                // GetTypeFromCLSID yields a type even for an unregistered CLSID, so a missing
                // registration surfaces as an exception from CreateInstance. The same CLSID
                // appears in the first object tag of EpClientObj and in CheckUserPin and
                // GetDeviceNum.
                type = Type.GetTypeFromCLSID(new Guid("17F8D3CF-857C-4D7C-9355-7A2398930B6A"));
                TCSafeTool = Activator.CreateInstance(type);
                return 1;
            }
            catch (Exception ex)
            {
                // On failure TCSafeTool is left as it was, because the assignment happens only
                // after CreateInstance returns, so an earlier instance stays in place.
                WriteLog(LogLevel.Error, "HNYXCA驱动初始化异常：" + ex.Message + Environment.NewLine + "HNYXCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 关闭驱动
        /// </summary>
        public override void CAClose()
        {
            // Only drops the reference; later driver calls fail until CAInit runs again, except
            // CheckUserPin and GetDeviceNum, which build their own instance.
            TCSafeTool = null;
        }

        /// <summary>
        /// 证书初始化，带出证书在html中
        /// </summary>
        /// <param name="szSignCert"></param>
        /// <param name="szEncCert"></param>
        /// <returns></returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // No driver call is made here; the method reports success for any certificate type
                // and inputs.
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HNYXCA证书初始化异常：" + ex.Message + Environment.NewLine + "HNYXCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }


        #endregion 基础接口



        /// <summary>
        /// 设置CA提供者、密钥算法及密钥容器路径
        /// </summary>
        /// <param name="p_provider">关联的CA系统名称，为空时保持原值</param>
        /// <param name="p_alg">非对称密钥算法类型</param>
        /// <param name="p_path">密钥容器文件的路径，为空时保持原值</param>
        public void init(string p_provider, int p_alg, string p_path)
        {

            // Provider and path keep their current values when passed null or an empty string.
            // Example: init("XACA", 0, "") sets ks_provider to XACA and leaves ks_path at its
            // default C:\CONT\?.
            if (p_provider != null && p_provider != "") { ks_provider = p_provider; }
            // An int's string form is never empty, so ks_alg takes p_alg on every call.
            if (p_alg.ToString() != "") { ks_alg = p_alg; }
            if (p_path != null && p_path != "") { ks_path = p_path; }
        }

        /// <summary>
        /// Provider name handed to KS_SetProv; empty until init supplies one.
        /// </summary>
        private string ks_provider = "";

        /// <summary>
        /// Key container path handed to KS_SetProv. The wrappers pass an empty path to init, so
        /// this default is what they use.
        /// </summary>
        private string ks_path = "C:\\CONT\\?";

        /// <summary>
        /// Algorithm code handed to KS_SetProv; overwritten by each init call.
        /// </summary>
        private int ks_alg = 0;

        /// <summary>
        /// 读取锁的证书
        /// </summary>
        /// <param name="type">
        /// 获取证书类型
        /// Private_Encrypt = 0,      私钥加密证书
        /// Encrypt = 1,              加密证书
        /// Private_SignFile = 2,     私钥签名证书
        /// Signfile = 3              签名证书
        /// </param>
        /// <returns></returns>
        public string GetCert(int type)
        {
            // Seeded with an empty string so the early return after a failed KS_SetProv yields ""
            // rather than null.
            object temp = "";
            // GetCert, GetCertInfo and XASignData share one sequence: KS_SetProv with the ks_*
            // fields, the operation itself, then KS_GetLastErrorCode. Any nonzero KS_SetProv
            // return ends the method before the certificate is read.
            int ret = Convert.ToInt32(TCSafeTool.GetType().InvokeMember("KS_SetProv", BindingFlags.InvokeMethod,
                       null, TCSafeTool, new object[] { ks_provider, ks_alg, ks_path }));

            if (ret != 0)
            {
                TCSafeTool.GetType().InvokeMember("KS_GetLastErrorMsg", BindingFlags.InvokeMethod, null, TCSafeTool, null);
                return temp.ToString();
            }
            // type goes straight to KS_GetCert; the wrappers in this class pass 2 and 1.
            temp = TCSafeTool.GetType().InvokeMember("KS_GetCert", BindingFlags.InvokeMethod, null, TCSafeTool, new object[] { type });
            // The error code does not change the result: the value from KS_GetCert is returned
            // either way, after the message is fetched.
            if (Convert.ToInt32(TCSafeTool.GetType().InvokeMember("KS_GetLastErrorCode", BindingFlags.InvokeMethod, null, TCSafeTool, null)) != 0)
            {
                TCSafeTool.GetType().InvokeMember("KS_GetLastErrorMsg", BindingFlags.InvokeMethod, null, TCSafeTool, null);
            }
            return temp.ToString();
        }

        /// <summary>
        /// 获取证书属性值
        /// </summary>
        /// <param name="cert">Base64编码后的证书</param>
        /// <param name="item">属性枚举</param>
        /// <returns>属性值</returns>
        public string GetCertInfo(string cert, int item)
        {
            object temp = "";
            // Same sequence as GetCert; item picks which attribute KS_GetCertInfo returns, and the
            // wrappers below ask for items 2, 15, 12 and 20.
            int ret = Convert.ToInt32(TCSafeTool.GetType().InvokeMember("KS_SetProv", BindingFlags.InvokeMethod,
                       null, TCSafeTool, new object[] { ks_provider, ks_alg, ks_path }));
            if (ret != 0)
            {
                TCSafeTool.GetType().InvokeMember("KS_GetLastErrorMsg", BindingFlags.InvokeMethod, null, TCSafeTool, null);
                return temp.ToString();
            }
            temp = TCSafeTool.GetType().InvokeMember("KS_GetCertInfo", BindingFlags.InvokeMethod, null, TCSafeTool, new object[] { cert, item });
            if (Convert.ToInt32(TCSafeTool.GetType().InvokeMember("KS_GetLastErrorCode", BindingFlags.InvokeMethod, null, TCSafeTool, null)) != 0)
            {
                TCSafeTool.GetType().InvokeMember("KS_GetLastErrorMsg", BindingFlags.InvokeMethod, null, TCSafeTool, null);
            }
            return temp.ToString();
        }

        /// <summary>
        /// 锁签名
        /// </summary>
        /// <param name="indata">原文</param>
        /// <param name="hashAlg">摘要算法  SHA1: 0 SHA256: 4</param>
        /// <returns>签名值</returns>
        public string XASignData(string indata, int hashAlg)
        {
            object temp = "";
            // On a KS_SetProv failure the result is an empty string, which SignData passes on
            // unchanged.
            int ret = Convert.ToInt32(TCSafeTool.GetType().InvokeMember("KS_SetProv", BindingFlags.InvokeMethod,
                        null, TCSafeTool, new object[] { ks_provider, ks_alg, ks_path }));
            if (ret != 0)
            {
                TCSafeTool.GetType().InvokeMember("KS_GetLastErrorMsg", BindingFlags.InvokeMethod, null, TCSafeTool, null);
                return temp.ToString();
            }
            // hashAlg goes straight to the driver; SignData passes 0.
            temp = TCSafeTool.GetType().InvokeMember("KS_SignData", BindingFlags.InvokeMethod, null, TCSafeTool, new object[] { indata, hashAlg });
            if (Convert.ToInt32(TCSafeTool.GetType().InvokeMember("KS_GetLastErrorCode", BindingFlags.InvokeMethod, null, TCSafeTool, null)) != 0)
            {
                TCSafeTool.GetType().InvokeMember("KS_GetLastErrorMsg", BindingFlags.InvokeMethod, null, TCSafeTool, null);
            }
            return temp.ToString();
        }

        /// <summary>
        /// 锁验签 0 表示验签成功， 1表示原文不一致， 2表示签名值不一致 , -1 表示证书为空， -2表示摘要算法不匹配， &lt; -100 表示调用API失败
        /// </summary>
        /// <param name="indata">原文</param>
        /// <param name="signdata">签名值</param>
        /// <param name="cert">验签证书</param>
        /// <param name="hashAlg">摘要算法   SHA1: 0 SHA256: 4</param>
        /// <returns></returns>
        public string XAVerifySignData(string indata, string signdata, string cert, int hashAlg)
        {
            // No exception handling here, so a null instance or driver error propagates;
            // DataVerify catches it. The driver's numeric result is converted to its string form,
            // so success arrives as "0".
            TCSafeTool.GetType().InvokeMember("KS_SetProv", BindingFlags.InvokeMethod,
                        null, TCSafeTool, new object[] { ks_provider, ks_alg, ks_path });
            return TCSafeTool.GetType().InvokeMember("KS_VerifySignData", BindingFlags.InvokeMethod, null,
                TCSafeTool, new object[] { indata, signdata, cert, hashAlg }).ToString();
        }

        /// <summary>
        /// 读取证书的序列号
        /// </summary>
        /// <returns>序列号</returns>
        public override string GetCertSN()
        {
            try
            {
                // Each accessor resets the provider to XACA with algorithm 0 before reading, so
                // settings left by another init call do not carry over; the empty path keeps
                // ks_path.
                init("XACA", 0, "");
                object signCert = GetCert(2);
                // This accessor alone skips the attribute lookup when no certificate came back,
                // returning "" directly.
                if (signCert.ToString() != "")
                {
                    return GetCertInfo(signCert.ToString(), 2);
                }
                return "";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HNYXCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "HNYXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 读取证书的使用者（办事员）信息
        /// </summary>
        /// <returns>使用者（办事员）信息</returns>
        public override string GetCertUnitName()
        {
            try
            {
                init("XACA", 0, "");
                object signCert = GetCert(2);
                // An empty certificate from GetCert is still sent to KS_GetCertInfo with item 15.
                return GetCertInfo(signCert.ToString(), 15);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HNYXCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "HNYXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 读取证书的有效期截止日
        /// </summary>
        /// <returns>的有效期截止日</returns>
        public override string GetCertValidDate()
        {
            try
            {
                init("XACA", 0, "");
                object signCert = GetCert(2);
                // Takes the first six characters of attribute 12 and prepends the century.
                // Example: an attribute starting "YYMMDD" becomes "20YYMMDD" and then
                // "20YY-MM-DD". If the attribute is shorter than six characters, including empty,
                // Substring throws and the catch returns "".
                string str = GetCertInfo(signCert.ToString(), 12).Substring(0, 6);
                string enddate = "20" + str;
                return enddate.Substring(0, 4) + "-" + enddate.Substring(4, 2) + "-" + enddate.Substring(6, 2);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HNYXCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "HNYXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 读取证书的颁发者信息
        /// </summary>
        /// <param name="WhichDN"></param>
        /// <returns>证书的颁发者信息</returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                init("XACA", 0, "");
                object signCert = GetCert(2);
                // Requests attribute 20 of the signing certificate entry.
                return GetCertInfo(signCert.ToString(), 20);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HNYXCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "HNYXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 读取证书的公钥证书
        /// </summary>
        /// <returns>读取证书的公钥证书</returns>
        public override string GetCertConext()
        {
            try
            {
                init("XACA", 0, "");
                // Returns the raw KS_GetCert result for entry 2, which is empty if KS_SetProv
                // failed.
                return GetCert(2);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HNYXCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "HNYXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 对文章摘要值进行签名
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nDigest"></param>
        /// <returns>对文章摘要值进行签名</returns>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                init("XACA", 0, "");
                // Signs with hash code 0, the same code the generated page script uses in its
                // SignData.
                return XASignData(strData, 0);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HNYXCA签名异常：" + ex.Message + Environment.NewLine + "HNYXCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }



        /// <summary>
        /// 数字签名验证
        /// </summary>
        /// <param name="strOrgData"></param>
        /// <param name="strCer"></param>
        /// <param name="StrDs"></param>
        /// <param name="nDigest"></param>
        /// <param name="strAddress"></param>
        /// <param name="intPort"></param>
        /// <param name="intSerVerify"></param>
        /// <returns>失败返回0，成功返回1</returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                init("XACA", 0, "");
                // Arguments are reordered to match XAVerifySignData: the signature value StrDs
                // comes before the certificate strCer. Only a driver result of "0" maps to "1";
                // any other code, and any exception, maps to "0".
                if (XAVerifySignData(strOrgData, StrDs, strCer, 0) == "0")
                {
                    return "1";
                }
                return "0";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HNYXCA验签异常：" + ex.Message + Environment.NewLine + "HNYXCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// 验证签名值和原文是否一致，只能服务端调用
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            return "0";
        }

        /// <summary>
        /// 读取证书的加密密钥
        /// </summary>
        /// <returns>读取证书的加密密钥</returns>
        public override string GetCertEncrypt()
        {
            try
            {
                init("XACA", 0, "");
                // Entry 1 is the same certificate GetEncryptSK envelopes with when no certificate
                // file exists.
                return GetCert(1);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HNYXCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "HNYXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 对一段文本进行加密
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCertPath">读取的路径</param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string plainText;
            // A certificate file on disk takes precedence over the hardware key; the file branch
            // makes no KS_SetProv call, only using the existing TCSafeTool.
            if (File.Exists(strCertPath))
            {
                //如果存在证书文件，公钥加密
                try
                {
                    ShowLog("\tHNYXCA使用软证书加密");
                    // Strips the PEM markers, then the carriage returns and line feeds, so only
                    // the Base64 body reaches KS_MakeEnvelope.
                    string key = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                    key = key.Replace("\r", "");
                    key = key.Replace("\n", "");
                    plainText = TCSafeTool.GetType().InvokeMember("KS_MakeEnvelope", BindingFlags.InvokeMethod, null,
                     TCSafeTool, new object[] { strData, key }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "HNYXCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "HNYXCA错误堆栈为：" + ex.StackTrace);
                    plainText = "";
                }
            }
            else
            {
                //如果不存在证书文件，读key加密
                try
                {
                    ShowLog("\tHNYXCA使用CA锁加密");
                    // Key branch: reads certificate entry 1 through the usual provider setup and
                    // envelopes the data with it.
                    init("XACA", 0, "");
                    string key = GetCert(1).ToString();
                    plainText = TCSafeTool.GetType().InvokeMember("KS_MakeEnvelope", BindingFlags.InvokeMethod, null,
                     TCSafeTool, new object[] { strData, key }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "HNYXCA读Key加密异常：" + ex.Message + Environment.NewLine + "HNYXCA错误堆栈为：" + ex.StackTrace);
                    plainText = "";
                }

            }
            // Either branch yields "" after any exception, so callers see empty output rather than
            // an error.
            return plainText;
        }
        /// <summary>
        /// 对一段加密的文本进行解密
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Opens the envelope with the current TCSafeTool; unlike the page-script Decrypt,
                // no KS_SetProv call precedes it. Any exception gives "".
                string decodeResult = TCSafeTool.GetType().InvokeMember("KS_OpenEnvelope", BindingFlags.InvokeMethod, null,
                    TCSafeTool, new object[] { strData }).ToString();
                return decodeResult;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HNYXCA数据解密异常：" + ex.Message + Environment.NewLine + "HNYXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 客户端JS方法
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sbReturn = new StringBuilder();
            // UseCustomLayOut comes from the base class. Both branches emit the same helpers; the
            // default branch also writes several results into page elements whose ids begin with
            // [PID], while the custom branch only returns values.
            if (UseCustomLayOut)
            {
                // The C# escapes put 'C:\\CONT\\?' into the script, which JavaScript reads as
                // C:\CONT\?, matching the server-side ks_path default.
                sbReturn.AppendLine("var ks_provider = ''; var ks_path = 'C:\\\\CONT\\\\?'; var ks_hash_alg = 0;var ks_alg = 0;  ");

                sbReturn.AppendLine(@"function XINANinit(p_provider, p_alg, p_path){if(p_provider != null && p_provider != ''){ ks_provider = p_provider;} if(p_alg != null && p_alg != ''){ks_alg = p_alg;}  if(p_path != null && p_path != ''){ks_path = p_path;}}");

                // Script GetCert mirrors the C# GetCert but passes 'XACA', 0 and '' to KS_SetProv
                // directly instead of the ks_* variables, and shows driver errors with alert. The
                // ids looked up through $$, TCSafeTool, pObj and KG, match the tags from
                // EpClientObj.
                sbReturn.AppendLine(@"function GetCert(type) { var result ='';var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,''); if(lRet!=0) { alert($$('TCSafeTool').KS_GetLastErrorMsg()); return result;} result = $$('TCSafeTool').KS_GetCert(type); if($$('TCSafeTool').KS_GetLastErrorCode() != 0){alert($$('TCSafeTool').KS_GetLastErrorMsg());} return result; }");

                sbReturn.AppendLine(@"function GetCertInfo(cert, item){ var result = ''; var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,''); if(lRet!=0) { alert($$('TCSafeTool').KS_GetLastErrorMsg()); return result;} result = $$('TCSafeTool').KS_GetCertInfo(cert, item); if($$('TCSafeTool').KS_GetLastErrorCode() != 0){ alert($$('TCSafeTool').KS_GetLastErrorMsg()); } return result;}");
                sbReturn.AppendLine(@"function XASignData(indata, hashAlg){ var result = ''; var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,''); if(lRet!=0) { alert($$('TCSafeTool').KS_GetLastErrorMsg()); return result;} result = $$('TCSafeTool').KS_SignData(indata, hashAlg); if($$('TCSafeTool').KS_GetLastErrorCode() != 0){ alert($$('TCSafeTool').KS_GetLastErrorMsg()); } return result; }");

                // Returns the driver's number unchanged; VerifyData below compares it with 0.
                sbReturn.AppendLine(@"function XAVerifySignData(indata, signdata, cert, hashAlg){var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,'');var lRet = $$('TCSafeTool').KS_VerifySignData(indata, signdata, cert, hashAlg); return lRet; }");

                sbReturn.AppendLine(@"EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");

                sbReturn.AppendLine(@"EpCaObj.prototype.ClientSignCertSN = function () {try{ XINANinit('XACA','',''); var signCert = GetCert(2); return GetCertInfo(signCert, 2);}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");

                sbReturn.AppendLine(@"EpCaObj.prototype.ClientSignCertCN = function () {try{ XINANinit('XACA','',''); var signCert = GetCert(2); return GetCertInfo(signCert, 15);}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

                sbReturn.AppendLine(@"EpCaObj.prototype.SignCert = function () {try{ XINANinit('XACA','','');return GetCert(2); }catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");

                sbReturn.AppendLine(@"EpCaObj.prototype.EncCert = function () {try{ XINANinit('XACA','','');return GetCert(1); }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                sbReturn.AppendLine(@"EpCaObj.prototype.DeviceNum = function () {try{ $$('TCSafeTool').KS_SetProv('XACA', 0,''); return $$('TCSafeTool').KS_GetAllDeviceSerialNumber(); }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

                sbReturn.AppendLine(@"EpCaObj.prototype.CertSubjectKeyID = function () {try{return '';  }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

                sbReturn.AppendLine(@"EpCaObj.prototype.QianZhangInfo = function () {try{ return $$('KG').ReadSignature(); }catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");

                // Same date formatting as GetCertValidDate: six characters of attribute 12,
                // prefixed with '20', split into year, month and day with dashes.
                sbReturn.AppendLine(@"EpCaObj.prototype.CertYouXiaoQi = function () {try{ XINANinit('XACA','',''); var signCert = GetCert(2); var rtn = GetCertInfo(signCert, 12).substring(0,6); var ret1= '20'+ rtn; var ret2=ret1.substring(0,4)+'-'+ret1.substring(4,6)+'-'+ret1.substring(6,8); return ret2; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

                sbReturn.AppendLine(@"EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return ReadSealInfo(xh); }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");

                sbReturn.AppendLine(@"EpCaObj.prototype.SignData = function (OrgData) {try{ XINANinit('XACA','',''); return XASignData(OrgData, 0); }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

                sbReturn.AppendLine(@"EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ XINANinit('XACA','',''); return XAVerifySignData(OrgData, SinInfo, SingCerInfo, 0)== 0;}catch(ex){ThrowEx('数据验签出现异常!');}}");

                sbReturn.AppendLine(@"EpCaObj.prototype.Encrypt = function (OrgData) {try{ XINANinit('XACA','','');var bstrBase64Cert = GetCert(1); return $$('TCSafeTool').KS_MakeEnvelope(OrgData, bstrBase64Cert);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");

                // An empty envelope result is treated as failure, alerted, and returned as ''.
                sbReturn.AppendLine(@"EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ $$('TCSafeTool').KS_SetProv('XACA', 0,''); var jiedata = $$('TCSafeTool').KS_OpenEnvelope(JiaMiData); if(jiedata==''){alert('解密失败！！！'); return '';} else return jiedata; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");

                sbReturn.AppendLine(@"EpCaObj.prototype.Bfjg = function () { try{ XINANinit('XACA','',''); var signCert = GetCert(2); return GetCertInfo(signCert, 20);}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");

                // CheckPin asks iWebOA.CheckUserPin first. A 2 is returned as is; a 1 also runs
                // KS_CheckPIN but still returns 1; any other value returns 1 only when KS_CheckPIN
                // gives 0, else 0.
                sbReturn.AppendLine(@"EpCaObj.prototype.CheckPin = function (pwd) { try{ var ret=$$('iWebOA').CheckUserPin(21, pwd, '');if(ret == 2) return ret; else if(ret==1){ $$('TCSafeTool').KS_SetProv('XACA', 0,''); $$('TCSafeTool').KS_CheckPIN(pwd);return ret; }else{ $$('TCSafeTool').KS_SetProv('XACA', 0,'');var temp = $$('TCSafeTool').KS_CheckPIN(pwd);if(temp == 0){return 1;}else{return 0;} }}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

                // Seals are walked only when LoadSignature returns a falsy value; xh of -1 takes
                // every seal, otherwise only index xh. Each entry becomes index+1, '-', the name,
                // '@@@', the data and '|||', the data being ImgValue past its first 65 characters,
                // decoded with the seal's SerialNumber and re-encoded. The trailing '|||' is cut
                // when the text exceeds 10 characters; otherwise '' is returned.
                sbReturn.AppendLine(@"function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
            }
            else
            {
                #region 默认layout代码

                sbReturn.AppendLine("var ks_provider = ''; var ks_path = 'C:\\\\CONT\\\\?'; var ks_hash_alg = 0;var ks_alg = 0;  ");

                sbReturn.AppendLine(@"function XINANinit(p_provider, p_alg, p_path){if(p_provider != null && p_provider != ''){ ks_provider = p_provider;} if(p_alg != null && p_alg != ''){ks_alg = p_alg;}  if(p_path != null && p_path != ''){ks_path = p_path;}}");
                sbReturn.AppendLine(@"function GetCert(type) { var result ='';var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,''); if(lRet!=0) { alert($$('TCSafeTool').KS_GetLastErrorMsg()); return result;} result = $$('TCSafeTool').KS_GetCert(type); if($$('TCSafeTool').KS_GetLastErrorCode() != 0){alert($$('TCSafeTool').KS_GetLastErrorMsg());} return result; }");

                sbReturn.AppendLine(@"function GetCertInfo(cert, item){ var result = ''; var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,''); if(lRet!=0) { alert($$('TCSafeTool').KS_GetLastErrorMsg()); return result;} result = $$('TCSafeTool').KS_GetCertInfo(cert, item); if($$('TCSafeTool').KS_GetLastErrorCode() != 0){ alert($$('TCSafeTool').KS_GetLastErrorMsg()); } return result;}");
                sbReturn.AppendLine(@"function XASignData(indata, hashAlg){ var result = ''; var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,''); if(lRet!=0) { alert($$('TCSafeTool').KS_GetLastErrorMsg()); return result;} result = $$('TCSafeTool').KS_SignData(indata, hashAlg); if($$('TCSafeTool').KS_GetLastErrorCode() != 0){ alert($$('TCSafeTool').KS_GetLastErrorMsg()); } return result; }");

                sbReturn.AppendLine(@"function XAVerifySignData(indata, signdata, cert, hashAlg){var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,'');var lRet = $$('TCSafeTool').KS_VerifySignData(indata, signdata, cert, hashAlg); return lRet; }");

                sbReturn.AppendLine(@"EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");

                // Besides returning the serial attribute, stores it in the [PID]SN element.
                sbReturn.AppendLine(@"EpCaObj.prototype.ClientSignCertSN = function () {try{ XINANinit('XACA','',''); var signCert = GetCert(2); var rtn = GetCertInfo(signCert, 2);$$('[PID]SN').value=rtn;return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");

                sbReturn.AppendLine(@"EpCaObj.prototype.ClientSignCertCN = function () {try{ XINANinit('XACA','',''); var signCert = GetCert(2); var rtn = GetCertInfo(signCert, 15);$$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

                sbReturn.AppendLine(@"EpCaObj.prototype.SignCert = function () {try{ XINANinit('XACA','','');var rtn = GetCert(2); $$('[PID]PublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");

                sbReturn.AppendLine(@"EpCaObj.prototype.EncCert = function () {try{ XINANinit('XACA','','');var rtn = GetCert(1); $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");

                sbReturn.AppendLine(@"EpCaObj.prototype.DeviceNum = function () {try{ $$('TCSafeTool').KS_SetProv('XACA', 0,''); var rtn = $$('TCSafeTool').KS_GetAllDeviceSerialNumber(); $$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

                sbReturn.AppendLine(@"EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('[PID]CK').value='';return ''; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

                sbReturn.AppendLine(@"EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn =  $$('KG').ReadSignature(); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");

                sbReturn.AppendLine(@"EpCaObj.prototype.CertYouXiaoQi = function () {try{ XINANinit('XACA','',''); var signCert = GetCert(2); var rtn = GetCertInfo(signCert, 12).substring(0,6); var ret1= '20'+ rtn; var ret2=ret1.substring(0,4)+'-'+ret1.substring(4,6)+'-'+ret1.substring(6,8); $$('[PID]YXQ').value=ret2; return ret2;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

                // Here seal reading goes through the local ReadSealInfo helper, as in the custom
                // layout.
                sbReturn.AppendLine(@"EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return ReadSealInfo(xh); }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");

                // The original text goes into [PID]OrgData before signing, so that element is set
                // even if signing throws; the signature goes into [PID]DS afterwards.
                sbReturn.AppendLine(@"EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; XINANinit('XACA','',''); var rtn = XASignData(OrgData, 0); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

                sbReturn.AppendLine(@"EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ XINANinit('XACA','',''); return XAVerifySignData(OrgData, SinInfo, SingCerInfo, 0)== 0;}catch(ex){ThrowEx('数据验签出现异常!');}}");

                sbReturn.AppendLine(@"EpCaObj.prototype.Encrypt = function (OrgData) {try{ XINANinit('XACA','','');var bstrBase64Cert = GetCert(1); return $$('TCSafeTool').KS_MakeEnvelope(OrgData, bstrBase64Cert);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");

                sbReturn.AppendLine(@"EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ $$('TCSafeTool').KS_SetProv('XACA', 0,''); var jiedata = $$('TCSafeTool').KS_OpenEnvelope(JiaMiData); if(jiedata==''){alert('解密失败！！！'); return '';} else return jiedata; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");

                sbReturn.AppendLine(@"EpCaObj.prototype.Bfjg = function () { try{ XINANinit('XACA','',''); var signCert = GetCert(2); return GetCertInfo(signCert, 20);}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");

                sbReturn.AppendLine(@"EpCaObj.prototype.CheckPin = function (pwd) { try{ var ret=$$('iWebOA').CheckUserPin(21, pwd, '');if(ret == 2) return ret; else if(ret==1){ $$('TCSafeTool').KS_SetProv('XACA', 0,''); $$('TCSafeTool').KS_CheckPIN(pwd);return ret; }else{ $$('TCSafeTool').KS_SetProv('XACA', 0,'');var temp = $$('TCSafeTool').KS_CheckPIN(pwd);if(temp == 0){return 1;}else{return 0;} }}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

                sbReturn.AppendLine(@"function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");

                #endregion 默认layout代码
            }
            return sbReturn;
        }
        /// <summary>
        /// 客户端插件OBJ方法
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            // Zero-size object tags; their ids are what the generated script looks up, and the
            // first CLSID is the one CAInit instantiates in this class.
            StringBuilder sbReturn = new StringBuilder();

            //汉能云信驱动   
            sbReturn.AppendLine("<object classid='clsid:17F8D3CF-857C-4D7C-9355-7A2398930B6A' height='0' width='0' id='TCSafeTool'></object>");

            //汉能云信电子印章
            sbReturn.AppendLine("<object classid='clsid:E5C44C76-610A-4C1F-9083-6CE933E3DC1D' width='0' height='0' id='pObj' ></object>");

            //汉能云信电子签章
            sbReturn.AppendLine("<object classid='clsid:101718EA-1CBC-41F4-9198-3E365FF77EA8' width='0' height='0' id='KG' ></object>");

            return sbReturn;
        }

        /// <summary>
        /// Supplies no extra script, returning an empty builder rather than null.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sbReturn = new StringBuilder();
            return sbReturn;
        }

        /// <summary>
        /// Returns an empty name for this driver.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }




        /// <summary>
        /// Fixed code independent of driver state, as are GetCerType and CheckPinLevel below.
        /// </summary>
        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// Maps KS_CheckPIN's result: "0" becomes 1, any other string 0, and any exception,
        /// including a failed CreateInstance, 2.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            Type type = null;
            // A new instance is created on every PIN check and replaces whatever CAInit stored.
            try
            {
                type = Type.GetTypeFromCLSID(new Guid("17F8D3CF-857C-4D7C-9355-7A2398930B6A"));
                TCSafeTool = Activator.CreateInstance(type);
                // Provider is fixed to XACA, algorithm 0 and an empty path here rather than taken
                // from the ks_* fields.
                TCSafeTool.GetType().InvokeMember("KS_SetProv", BindingFlags.InvokeMethod,
                       null, TCSafeTool, new object[] { "XACA", 0, "" });

                string result = TCSafeTool.GetType().InvokeMember("KS_CheckPIN", BindingFlags.InvokeMethod,
                      null, TCSafeTool, new object[] { strPwd }).ToString();
                if (result == "0")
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
                WriteLog(LogLevel.Error, "HNYXCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "HNYXCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }


        }
        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Returns the KS_GetAllDeviceSerialNumber text from a temporary instance, or "" after
        /// logging any exception.
        /// </summary>
        public override string GetDeviceNum()
        {
            Type type = null;
            // Captured before the try so the finally has the right value even when CreateInstance
            // fails.
            object previous = TCSafeTool;
            try
            {
                type = Type.GetTypeFromCLSID(new Guid("17F8D3CF-857C-4D7C-9355-7A2398930B6A"));
                TCSafeTool = Activator.CreateInstance(type);
                TCSafeTool.GetType().InvokeMember("KS_SetProv", BindingFlags.InvokeMethod,
                       null, TCSafeTool, new object[] { "XACA", 0, "" });

                string result = TCSafeTool.GetType().InvokeMember("KS_GetAllDeviceSerialNumber", BindingFlags.InvokeMethod,
                      null, TCSafeTool, new object[] { }).ToString().ToString();
                return result;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HNYXCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "HNYXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {
                // The finally block puts back, even on success, the instance made earlier by
                // CAInit.
                TCSafeTool = previous;
            }
        }



        /// <summary>
        /// Builds a new dictionary of three fixed Base64 strings on each call, under three distinct
        /// labels so Add never meets a duplicate key; the values do not come from the driver.
        /// </summary>
        public override System.Collections.Generic.Dictionary<string, string> T_SignInfo()
        {
            #region 签名信息

            System.Collections.Generic.Dictionary<string, string> signInfoDic = new System.Collections.Generic.Dictionary<string, string>();
            signInfoDic.Add("数据原文", "MQ==");
            signInfoDic.Add("数据公钥", "MIIC3zCCAoOgAwIBAgIEALAkajAMBggqgRzPVQGDdQUAMIGKMQswCQYDVQQGEwJDTjEOMAwGA1UECAwFSGVOYW4xEjAQBgNVBAcMCVpoZW5nWmhvdTE3MDUGA1UECgwuSGVOYW4gUHJvdmluY2UgSW5mb3JtYXRpb24gRGV2ZWxvcG1lbnQgQ28uIEx0ZDEPMA0GA1UECwwGSE5YQUNBMQ0wCwYDVQQDDARYQUNBMB4XDTE3MDgyOTA4MDEyNloXDTE4MDgyOTA4MDEyNlowgYcxCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnmsrPljZfnnIExEjAQBgNVBAcMCemDkeW3nuW4gjEVMBMGA1UECgwM5rWL6K+V5bqU55SoMRwwGgYDVQQLDBPmtYvor5XkvIHkuJrms5XkuroxMRswGQYDVQQDDBI0MTE0MjMxOTg4MDIxNjAwMDEwWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAQR7FirroyeQ6l57Fr9OjRldT4iqYWmGKz7XmYIYFr7l4F6+eAWgbB0cdE1GWJ0RVgVqf/TPJLs5b0NlW9+Gl74Oo4HVMIHSMB0GA1UdJQQWMBQGCCsGAQUFBwMCBggrBgEFBQcDATAfBgNVHSMEGDAWgBRs8004Sr8JshO2b6a8S1ySOIFaWzA3BgNVHR8EMDAuMCygKqAohiZodHRwOi8vY3JsLmhueGFjYS5jb20vY3JsL3hhY2Ffc20yLmNybDAgBggqgRzQFAQBAQQUExI0MTE0MjMxOTg4MDIxNjAwMDEwCwYDVR0PBAQDAgbAMB0GA1UdDgQWBBSWRDVYQFe0cLw20i8PF59C9I+ejjAJBgNVHRMEAjAAMAwGCCqBHM9VAYN1BQADSAAwRQIgbmyA7JKfhPvfG/xYP2oerzJvaN9k7sK4gZ2ISaHSrxoCIQD8IvgzjYBjnxCXOvvQyO00siAMKnJ6d3iUFOFi2hZYgA==");
            signInfoDic.Add("数据签名值", "MEQCIHV2uYuhvQq0bpYli2iMqdyCpT9stH2Znuvt3oDo+0eHAiBkrWeCHVml9kE/0peDQCqyv0kXrLKpd1C1w1RQa0hC7w==");

            return signInfoDic;
            #endregion 签名信息
        }

        public override int CheckPinLevel()
        {
            return 9;
        }
    }
}
