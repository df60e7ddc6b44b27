/*
 * Adapts a certificate driver, reached through late-bound COM, to the CommonCA contract on both
 * the server and the browser. CAInit creates the agent object by CLSID and stores it in
 * CryptoAgent_JG. CertInit then loads the client certificate and caches the signing and encryption
 * certificate strings. The query, signing and encryption methods pass those cached strings to the
 * agent by method name through InvokeMember, so calls are expected in that order. Most failures
 * are logged and turned into fixed return values (0, "", "0" or "1") instead of propagating.
 * EpClientObj and EpClientJS emit the page markup and script that make the same driver calls from
 * the browser.
 */
using System;
using System.Reflection;
using System.Text;
namespace NorvoBex.NETCA_JG
{
    /// <summary>
    /// 作废，具体咨询CA组
    /// </summary>
    [Obsolete("作废，具体咨询CA组")]
    class NETCA_JGImp : CommonCA
    {
        /// <summary>
        /// GetProgID returns this array itself, not a copy, so a caller that writes into it changes
        /// what later calls see.
        /// </summary>
        string[] ProgIDS = new string[] { "", "" };
        /// <summary>
        /// Signing certificate text, set only by CertInit. GetCertSN, GetCertUnitName,
        /// GetCertValidDate, GetCertDN and SignData all pass it to the agent, so before CertInit
        /// succeeds they send an empty string.
        /// </summary>
        string signbase64 = "";
        /// <summary>
        /// Encryption certificate text, set by CertInit and overwritten by the key-based branch of
        /// GetEncryptSK on each run; GetCertEncrypt returns whichever value was stored last.
        /// </summary>
        string encrybase64 = "";
        /// <summary>
        /// Late-bound COM instance that every driver call goes through. It is null until CAInit or
        /// DataVerifyOnServer creates it, and null again after CAClose. While it is null, agent
        /// calls throw NullReferenceException inside their try blocks and the methods fall back to
        /// their failure values.
        /// </summary>
        object CryptoAgent_JG;
        /// <summary>
        /// CA类型int
        /// 0 :综合证书  CA
        ///	1: 司法电子认证 （广东省）
        /// 2: 卓望CA
        /// 3:成都CA
        /// 4:CFCA
        /// 5:北京CA
        /// 6:上海CA
        /// 7:广西CA
        /// 8:无锡CA
        /// 9:工行 CA
        /// 10:卓望上海
        /// 11: 桂软CA
        /// 12: 广州CA
        /// 13: 河北CA
        /// 14: 国浩CA
        /// 15: 广州数安
        /// 16: 江苏CA
        /// 17: 福建CA
        /// 18：广东CA
        /// 19：中金中电
        /// 20:TCTrust
        /// 21:武汉CA
        /// 22:河北CA天威
        /// 23:数安时代CA(深圳)
        /// 24:广东世纪速成
        ///	25:安徽CA
        /// 26:中企CA
        /// 27:天津CA
        /// 28:重庆CA
        /// 29:广州CA(俊杰)
        /// 30:广州电子好多
        /// 31:广州PAN-POLY-CA
        /// 32:西藏CA
        /// 33:江西省CA
        /// 34:安徽信得CA
        /// 35:广州CA
        /// 36:广州天威CA工程
        /// 37:湖北CA
        /// 38:国家身份认证系统
        /// 39:国家工商CA
        /// 40:江苏徐州CA
        /// 	41:湖南CA
        ///	42:浙江CA
        ///	43:辽宁CA
        ///	44:贵州CA
        ///	45:山东CA
        /// 46:甘肃CA
        /// 47:数安时代CA(珠海)
        /// 48:三明CA
        /// 49:北京数字证书认证系统有限公司(BJCA)
        /// 50:云南CA
        /// 	51:北京CA-2
        ///	52:鄂尔多斯CA
        ///	53:陕西CA
        /// 54:上海CA安全技术数字证书
        /// 55:数安时代CA(厦门)
        /// 56:厦门CA
        /// 57:桂林CA
        /// 58:北京天威诚信CA
        /// 59:湖州CA
        /// 60:航天数安CA
        /// 61:金融CA
        /// 62:宁夏CA
        /// 63:瑞琴CA
        /// 64:HikChina CA(杭州)
        /// 65:四川CA
        /// 66:赣鄱大码
        /// 67:北京安证通CA
        /// 68:北京中金CA
        /// 69：山东CA天桥安全
        /// 70：内蒙古包头CA
        /// 71：江西吉安CA
        /// 72：广州CA工程方舟
        /// 73：福建CA三明
        /// 74：重庆CA山次政进
        /// 75：山东聊城CA
        /// 76：江西好多CA
        /// 77：贵州CA方正
        /// </summary>
        /// <returns>
        /// CA类型int
        /// 0 :综合证书  CA
        ///	1: 司法电子认证 （广东省）
        /// 2: 卓望CA
        /// 3:成都CA
        /// 4:CFCA
        /// 5:北京CA
        /// 6:上海CA
        /// 7:广西CA
        /// 8:无锡CA
        /// 9:工行 CA
        /// 10:卓望上海
        /// 11: 桂软CA
        /// 12: 广州CA
        /// 13: 河北CA
        /// 14: 国浩CA
        /// 15: 广州数安
        /// 16: 江苏CA
        /// 17: 福建CA
        /// 18：广东CA
        /// 19：中金中电
        /// 20:TCTrust
        /// 21:武汉CA
        /// 22:河北CA天威
        /// 23:数安时代CA(深圳)
        /// 24:广东世纪速成
        ///	25:安徽CA
        /// 26:中企CA
        /// 27:天津CA
        /// 28:重庆CA
        /// 29:广州CA(俊杰)
        /// 30:广州电子好多
        /// 31:广州PAN-POLY-CA
        /// 32:西藏CA
        /// 33:江西省CA
        /// 34:安徽信得CA
        /// 35:广州CA
        /// 36:广州天威CA工程
        /// 37:湖北CA
        /// 38:国家身份认证系统
        /// 39:国家工商CA
        /// 40:江苏徐州CA
        /// 	41:湖南CA
        ///	42:浙江CA
        ///	43:辽宁CA
        ///	44:贵州CA
        ///	45:山东CA
        /// 46:甘肃CA
        /// 47:数安时代CA(珠海)
        /// 48:三明CA
        /// 49:北京数字证书认证系统有限公司(BJCA)
        /// 50:云南CA
        /// 	51:北京CA-2
        ///	52:鄂尔多斯CA
        ///	53:陕西CA
        /// 54:上海CA安全技术数字证书
        /// 55:数安时代CA(厦门)
        /// 56:厦门CA
        /// 57:桂林CA
        /// 58:北京天威诚信CA
        /// 59:湖州CA
        /// 60:航天数安CA
        /// 61:金融CA
        /// 62:宁夏CA
        /// 63:瑞琴CA
        /// 64:HikChina CA(杭州)
        /// 65:四川CA
        /// 66:赣鄱大码
        /// 67:北京安证通CA
        /// 68:北京中金CA
        /// 69：山东CA天桥安全
        /// 70：内蒙古包头CA
        /// 71：江西吉安CA
        /// 72：广州CA工程方舟
        /// 73：福建CA三明
        /// 74：重庆CA山次政进
        /// 75：山东聊城CA
        /// 76：江西好多CA
        /// 77：贵州CA方正
        /// </returns>
        public override int CAType()
        {
            // Fixed type code for this adapter; NMCFCAImp reports 70, so each adapter identifies
            // itself by its own constant.
            return 71;
        }
        /// <summary>
        /// 获取ProgID
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        /// <summary>
        /// 初始化CA信息
        /// <param name="CAType">CA类型</param>
        /// 0 :综合证书  CA
        ///	1: 司法电子认证 （广东省）
        /// 2: 卓望CA
        /// 3:成都CA
        /// 4:CFCA
        /// 5:北京CA
        /// 6:上海CA
        /// 7:广西CA
        /// 8:无锡CA
        /// 9:工行 CA
        /// 10:卓望上海
        /// 11: 桂软CA
        /// 12: 广州CA
        /// 13: 河北CA
        /// 14: 国浩CA
        /// 15: 广州数安
        /// 16: 江苏CA
        /// 17: 福建CA
        /// 18：广东CA
        /// 19：中金中电
        /// 20:TCTrust
        /// 21:武汉CA
        /// 22:河北CA天威
        /// 23:数安时代CA(深圳)
        /// 24:广东世纪速成
        ///	25:安徽CA
        /// 26:中企CA
        /// 27:天津CA
        /// 28:重庆CA
        /// 29:广州CA(俊杰)
        /// 30:广州电子好多
        /// 31:广州PAN-POLY-CA
        /// 32:西藏CA
        /// 33:江西省CA
        /// 34:安徽信得CA
        /// 35:广州CA
        /// 36:广州天威CA工程
        /// 37:湖北CA
        /// 38:国家身份认证系统
        /// 39:国家工商CA
        /// 40:江苏徐州CA
        /// 	41:湖南CA
        ///	42:浙江CA
        ///	43:辽宁CA
        ///	44:贵州CA
        ///	45:山东CA
        /// 46:甘肃CA
        /// 47:数安时代CA(珠海)
        /// 48:三明CA
        /// 49:北京数字证书认证系统有限公司(BJCA)
        /// 50:云南CA
        /// 	51:北京CA-2
        ///	52:鄂尔多斯CA
        ///	53:陕西CA
        /// 54:上海CA安全技术数字证书
        /// 55:数安时代CA(厦门)
        /// 56:厦门CA
        /// 57:桂林CA
        /// 58:北京天威诚信CA
        /// 59:湖州CA
        /// 60:航天数安CA
        /// 61:金融CA
        /// 62:宁夏CA
        /// 63:瑞琴CA
        /// 64:HikChina CA(杭州)
        /// 65:四川CA
        /// 66:赣鄱大码
        /// 67:北京安证通CA
        /// 68:北京中金CA
        /// 69：山东CA天桥安全
        /// 70：内蒙古包头CA
        /// 71：江西吉安CA
        /// 72：广州CA工程方舟
        /// 73：福建CA三明
        /// 74：重庆CA山次政进
        /// 75：山东聊城CA
        /// 76：江西好多CA
        /// 77：贵州CA方正
        /// </summary>
        /// <returns>1 成功，0 失败</returns>
        public override int CAInit(int CAType)
        {
            try
            {
                // The same CLSID is used again in DataVerifyOnServer and as the 'KG' object tag in
                // EpClientObj, so the server and the page drive the same component.
                Type ObjClass = Type.GetTypeFromCLSID(new Guid("4F5C67DF-A70C-452C-B898-2EC74AB22B89"));
                // If creating the instance fails, the assignment never happens, CryptoAgent_JG
                // keeps its previous value and the catch returns 0.
                CryptoAgent_JG = Activator.CreateInstance(ObjClass);
                return 1;
            }
            catch (Exception exp)
            {
                // The error is logged with message and stack and reported as 0 instead of being
                // rethrown, so callers must check the return value.
                WriteLog(LogLevel.Error, "NETCA_JG驱动初始化异常：" + exp.Message + System.Environment.NewLine + "NETCA_JG错误堆栈为：" + exp.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 关闭CA
        /// </summary>
        public override void CAClose()
        {
            // Closing only drops the reference. Later agent calls need CAInit again, except
            // DataVerifyOnServer, which recreates the agent itself.
            CryptoAgent_JG = null;
        }
        /// <summary>
        /// 初始化证书对象
        /// </summary>
        /// <param name="CertType"></param>
        /// <param name="szSignCert"></param>
        /// <param name="szEncCert"></param>
        /// <returns>1 成功，0 失败</returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // The client certificate is loaded before the two reads, with argument 0 passed to
                // both. The page script's InitClientCert and the key branch of GetEncryptSK use
                // the same load-then-read order.
                CryptoAgent_JG.GetType().InvokeMember("ESSInitClientCert", BindingFlags.InvokeMethod, null, CryptoAgent_JG, null);
                // If either read returns null, ToString throws and the method returns 0. In that
                // case signbase64 may already hold the new value while encrybase64 does not.
                signbase64 = CryptoAgent_JG.GetType().InvokeMember("ESSSignCert", BindingFlags.InvokeMethod, null, CryptoAgent_JG, new object[] { 0 }).ToString();
                encrybase64 = CryptoAgent_JG.GetType().InvokeMember("ESSEncCert", BindingFlags.InvokeMethod, null, CryptoAgent_JG, new object[] { 0 }).ToString();
                return 1;
            }
            catch (Exception exp)
            {
                WriteLog(LogLevel.Error, "NETCA_JG证书初始化异常：" + exp.Message + System.Environment.NewLine + "NETCA_JG错误堆栈为：" + exp.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 获取签名证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            string strResult = "";
            try
            {

                // Selector 5 with the cached signing certificate; the page script's
                // ClientSignCertSN makes the same call, so server and browser read the same item.
                strResult = CryptoAgent_JG.GetType().InvokeMember("ESSGetCertItemInfo", BindingFlags.InvokeMethod, null, CryptoAgent_JG, new object[] { signbase64, 5 }).ToString();
                return strResult;
            }
            catch (Exception exp)
            {
                WriteLog(LogLevel.Error, "NETCA_JG证书获取序列号异常：" + exp.Message + System.Environment.NewLine + "NETCA_JG错误堆栈为：" + exp.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取签名证书用户姓名
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            string strResult = "";
            try
            {
                // Selector 2, the same call the page script's ClientSignCertCN makes.
                strResult = CryptoAgent_JG.GetType().InvokeMember("ESSGetCertItemInfo", BindingFlags.InvokeMethod, null, CryptoAgent_JG, new object[] { signbase64, 2 }).ToString();
                return strResult;
            }
            catch (Exception exp)
            {
                WriteLog(LogLevel.Error, "NETCA_JG证书获取单位名称异常：" + exp.Message + System.Environment.NewLine + "NETCA_JG错误堆栈为：" + exp.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取签名证书有效期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            string strResult = "";
            try
            {
                // Selector 4, the same call the page script's CertYouXiaoQi makes.
                strResult = CryptoAgent_JG.GetType().InvokeMember("ESSGetCertItemInfo", BindingFlags.InvokeMethod, null, CryptoAgent_JG, new object[] { signbase64, 4 }).ToString();
                return strResult;
            }
            catch (Exception exp)
            {
                WriteLog(LogLevel.Error, "NETCA_JG证书获取证书有效期异常：" + exp.Message + System.Environment.NewLine + "NETCA_JG错误堆栈为：" + exp.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取签名证书颁发者主题
        /// </summary>
        /// <param name="WhichDN"></param>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            string strResult = "";
            try
            {
                // Selector 1, the same call the page script's Bfjg makes.
                strResult = CryptoAgent_JG.GetType().InvokeMember("ESSGetCertItemInfo", BindingFlags.InvokeMethod, null, CryptoAgent_JG, new object[] { signbase64, 1 }).ToString();
                return strResult;
            }
            catch (Exception exp)
            {
                WriteLog(LogLevel.Error, "NETCA_JG证书获取证书颁发者异常：" + exp.Message + System.Environment.NewLine + "NETCA_JG错误堆栈为：" + exp.StackTrace);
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
                // Returns the string cached by CertInit without calling the agent, so it still
                // answers after CAClose.
                return signbase64;
            }
            catch (Exception exp)
            {
                WriteLog(LogLevel.Error, "NETCA_JG证书获取签名证书公钥异常：" + exp.Message + System.Environment.NewLine + "NETCA_JG错误堆栈为：" + exp.StackTrace);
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
               // Sends the data, the cached signing certificate and the fixed arguments 0 and 1,
               // exactly as the page script's SignData does. On failure, the log entry includes
               // the original data and the result is an empty string.
               return CryptoAgent_JG.GetType().InvokeMember("ESSSignData", BindingFlags.InvokeMethod, null, CryptoAgent_JG, new object[] { strData, signbase64, 0, 1 }).ToString();
            }
            catch (Exception exp)
            {
                WriteLog(LogLevel.Error, "NETCA_JG签名异常：" + exp.Message + System.Environment.NewLine + "NETCA_JG错误堆栈为：" + exp.StackTrace + "签名原文：" + strData);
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
                // Only the data and the signature value reach the agent, and the result is
                // compared as text. A return of "0" maps to "1" here; anything else, including an
                // empty result, maps to "0".
                string strresult = CryptoAgent_JG.GetType().InvokeMember("ESSVerifyData", BindingFlags.InvokeMethod, null, CryptoAgent_JG, new object[] { strOrgData, StrDs, 0 }).ToString();
                if (!string.IsNullOrEmpty(strresult) && strresult == "0")
                    return "1";
                else
                    return "0";
            }
            catch (Exception exp)
            {
                WriteLog(LogLevel.Error, "NETCA_JG验签异常：" + exp.Message + System.Environment.NewLine + "NETCA_JG错误堆栈为：" + exp.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                // Any exception counts as not verified.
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
                //服务器上调用，null时先初始化，便于服务器调用
                if (CryptoAgent_JG == null)
                {
                    // Unlike the other agent calls, this path creates the agent on demand when
                    // CAInit has not run or CAClose cleared it. It keeps the instance in the field
                    // for later calls.
                    Type ObjClass = Type.GetTypeFromCLSID(new Guid("4F5C67DF-A70C-452C-B898-2EC74AB22B89"));
                    CryptoAgent_JG = Activator.CreateInstance(ObjClass);
                }
                // The client certificate is loaded again on every call before verifying.
                CryptoAgent_JG.GetType().InvokeMember("ESSInitClientCert", BindingFlags.InvokeMethod, null, CryptoAgent_JG, null);
                string strResult = CryptoAgent_JG.GetType().InvokeMember("ESSVerifyData", BindingFlags.InvokeMethod, null, CryptoAgent_JG, new object[] { OrgDate, Ds, 0 }).ToString();
                // The mapping is the reverse of DataVerify: an agent result of "0" returns "0"
                // here, everything else returns "1", and the catch also returns "1".
                if (!string.IsNullOrEmpty(strResult) && strResult == "0")
                    return "0";
                else
                    return "1";
            }
            catch (Exception exp)
            {
                WriteLog(LogLevel.Error, "NETCA_JG服务器验签异常：" + exp.Message + System.Environment.NewLine + "NETCA_JG错误堆栈为：" + exp.StackTrace);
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
                // Returns the last stored encryption certificate, which GetEncryptSK's key branch
                // may have replaced since CertInit.
                return encrybase64;
            }
            catch (Exception exp)
            {
                WriteLog(LogLevel.Error, "NETCA_JG证书获取加密证书公钥异常：" + exp.Message + System.Environment.NewLine + "NETCA_JG错误堆栈为：" + exp.StackTrace);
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
            string strResult = "";
            // A path to an existing file selects encryption with that certificate file. Otherwise,
            // including a null or empty path (File.Exists reports false for those), the
            // certificate read from the key is used.
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tNETCA_JG使用软证书加密");
                // The PEM BEGIN/END lines and every CR and LF are removed so only the base64 body
                // remains. For example, a file holding the BEGIN line, two base64 lines and the
                // END line becomes those two lines joined. The file is read outside the try, so
                // I/O errors reach the caller.
                string strCert = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                strCert = strCert.Replace("\r", "");
                strCert = strCert.Replace("\n", "");
                try
                {
                    // Public-key encryption against the file's certificate; encrybase64 is not
                    // touched on this branch.
                    strResult = CryptoAgent_JG.GetType().InvokeMember("ESSPublicKeyEncryptData", BindingFlags.InvokeMethod, null, CryptoAgent_JG, new object[] { strData, strCert, 0 }).ToString();
                        
                }
                catch (Exception exp)
                {
                    WriteLog(LogLevel.Error, "NETCA_JG证书公钥加密异常：" + exp.Message + System.Environment.NewLine + "NETCA_JG错误堆栈为：" + exp.StackTrace);
                    strResult = "";
                }
            }
            else
            {
                ShowLog("\tNETCA_JG使用CA锁加密");
                //加密 
                try
                {
                    // Repeats CertInit's load-and-read sequence, overwrites encrybase64, and then
                    // envelopes the data to that certificate.
                    CryptoAgent_JG.GetType().InvokeMember("ESSInitClientCert", BindingFlags.InvokeMethod, null, CryptoAgent_JG, null);
                    encrybase64 = CryptoAgent_JG.GetType().InvokeMember("ESSEncCert", BindingFlags.InvokeMethod, null, CryptoAgent_JG, new object[] { 0 }).ToString();
                    strResult = CryptoAgent_JG.GetType().InvokeMember("ESSEnvelopEncData", BindingFlags.InvokeMethod, null, CryptoAgent_JG, new object[] { strData, encrybase64, 0 }).ToString();
                }
                catch (Exception exp)
                {
                    WriteLog(LogLevel.Error, "NETCA_JG读Key加密异常：" + exp.Message + System.Environment.NewLine + "NETCA_JG错误堆栈为：" + exp.StackTrace);
                    strResult = "";
                }
            }

            // On a caught failure, either branch yields an empty string.
            return strResult;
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
               // Only the ciphertext and 0 are passed, with no certificate argument; any failure
               // returns an empty string.
               return CryptoAgent_JG.GetType().InvokeMember("ESSEnvelopDecData", BindingFlags.InvokeMethod, null, CryptoAgent_JG, new object[] { strData, 0 }).ToString();
            }
            catch (Exception exp)
            {
                WriteLog(LogLevel.Error, "NETCA_JG数据解密异常：" + exp.Message + System.Environment.NewLine + "NETCA_JG错误堆栈为：" + exp.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取CA客户端js
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            StringBuilder script = new StringBuilder();
            // The generated script keeps its own page-level signbase64 and encrybase64, which
            // InitClientCert fills. Functions that read them see empty strings until
            // InitClientCert has run, while Encrypt and Decrypt call it themselves first.
            script.AppendLine("var signbase64 =''; var encrybase64 ='';");
            // Every driver call goes through $$('KG'), the object tag EpClientObj emits, so both
            // outputs must be on the same page. The [PID] prefix in element ids is emitted as
            // literal text.
            script.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ $$('KG').ESSInitClientCert(); signbase64= $$('KG').ESSSignCert(0); encrybase64 = $$('KG').ESSEncCert(0); return true;  }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            script.AppendLine("EpCaObj.prototype.ClientSignCertSN = function() { try{ var rtn = $$('KG').ESSGetCertItemInfo(signbase64, 5); $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            script.AppendLine("EpCaObj.prototype.ClientSignCertCN = function() { try{ var rtn = $$('KG').ESSGetCertItemInfo(signbase64,2);$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            script.AppendLine("EpCaObj.prototype.SignCert = function() { try{ var rtn = signbase64;$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            script.AppendLine("EpCaObj.prototype.EncCert = function() { try{ var rtn = encrybase64;$$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            script.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn = $$('KG').ESSDeviceNum();$$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            // Clears the CK field and returns an empty string without calling the driver.
            script.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ $$('[PID]CK').value='';return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            // Passing -1 makes ReadSealInfo collect every seal.
            script.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ var rtn = ReadSealInfo(-1); $$('[PID]QZ').value=rtn; return rtn; }catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            script.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var rtn = $$('KG').ESSGetCertItemInfo(signbase64,4);$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            script.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh){ try{ return ReadSealInfo(xh); }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
           
            script.AppendLine("EpCaObj.prototype.SignData = function (OrgData){ try{ $$('[PID]OrgData').value=OrgData; var rtn = $$('KG').ESSSignData( OrgData, signbase64, 0,1); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // JavaScript's loose == makes both a numeric 0 and the string "0" count as verified.
            script.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo){ try{ return $$('KG').ESSVerifyData(OrgData, SinInfo, 0)==0;}catch(ex){ThrowEx('数据验签出现异常!');}}");
            script.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ this.InitClientCert();return $$('KG').ESSEnvelopEncData(OrgData,encrybase64,0);} catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            script.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ this.InitClientCert();return $$('KG').ESSEnvelopDecData(JiaMiData,0); } catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            // ReadSealInfo reads only when LoadSignature(true) returns a falsy value. For each
            // seal index i (every index when xh is -1, otherwise only i equal to xh, counted from
            // 0) it appends (i+1)-name@@@data|||. The data is the image value minus its first 65
            // characters, decoded with the seal's serial number and re-encoded. With seals A and B
            // this gives "1-A@@@d1|||2-B@@@d2"; a result of 10 characters or fewer returns ''.
            script.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
            script.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return $$('KG').ESSGetCertItemInfo(signbase64, 1);}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // CheckPin returns 1 for any password without calling the driver.
            script.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            return script;
        }
        /// <summary>
        /// 获取CA客户端obj
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder script = new StringBuilder();
            // KG and pObj are the ids that EpClientJS's functions look up, so renaming a tag
            // requires changing the script as well.
            script.AppendLine("<object classid='clsid:4F5C67DF-A70C-452C-B898-2EC74AB22B89' width='0' height='0' id='KG'></object>");
            script.AppendLine("<object classid='clsid:E5C44C76-610A-4C1F-9083-6CE933E3DC1D' width='0' height='0' id='pObj' ></object>");
            script.AppendLine("<object classid='clsid:C044E18E-417C-441C-8156-91D9F5544E02' width='0' height='0' id='pExt'></object>");
            return script;
        }
        /// <summary>
        /// 获取CAjs序列化
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder rather than null.
            return new StringBuilder();
        }
        /// <summary>
        /// CA动态注册，无需dll就可调用Axd
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            return "";
        }
        /// <summary>
        /// 获取加密证书
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            return "2";
        }
        /// <summary>
        /// 校验口令 
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            // Returns 2 for any strPwd, without consulting the agent.
            return 2;
        }
        /// <summary>
        /// Constant 1, independent of any certificate state.
        /// </summary>
        public override int GetCerType()
        {
            return 1;
        }
    }
}
