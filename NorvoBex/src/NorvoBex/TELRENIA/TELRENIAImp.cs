/*
 * Adapts a COM security control, created from a fixed class id, to the CommonCA contract. It calls
 * the control's KS_ methods by late-bound reflection to read certificates, sign, verify, build and
 * open envelopes, and check a PIN. CAInit must run first to create the control held in SecCtrl.
 * The public wrappers then call init to set the provider fields, and each helper passes those
 * fields to KS_SetProv before its main call, reading the control's last error afterwards.
 * Server-side verification instead loads an interop assembly from disk and drives its types by
 * reflection. The class also emits script and object tags so a browser page can run the same steps
 * against the same control.
 */
using static NorvoBex.CABase;
using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using System.Text;
using System.Configuration;
using System.Windows.Forms;
using System.Web;
using System.Runtime.InteropServices;

namespace NorvoBex.TELRENIA
{
    class TELRENIAImp : CommonCA
    {
        /// <summary>
        /// Handed out unchanged by GetProgID; nothing else in this class reads it.
        /// </summary>
        private String[] ProgIDS = { "iWebPDF.PDFReader", "SecCtrl.CACtrlCom.1" };//证书的提供商名
        /// <summary>
        /// The COM control that every KS_ call goes through via InvokeMember. CAInit sets it and
        /// CAClose clears it. CheckUserPin replaces it, and GetDeviceNum swaps it only for the
        /// length of its call.
        /// </summary>
        object SecCtrl;
        /// <summary>
        /// Assigned by GetDynCAType. DataVerifyOnServer reads further types from it afterwards, so
        /// GetDynCAType has to run before those lookups.
        /// </summary>
        Assembly ass;

        /// <summary>
        /// Provider, algorithm and container path are passed as the three KS_SetProv arguments by
        /// CertInit, GetCert, GetCertInfo, XASignData and XAVerifySignData. init is the only method
        /// that changes them.
        /// </summary>
        private string ks_provider = "";
        private int ks_alg = 0;
        /// <summary>
        /// As a C# literal this is the text C:\CONT\?, and it is kept until init receives a
        /// non-empty path.
        /// </summary>
        private string ks_path = "C:\\CONT\\?";

        #region 基本动作

        /// <summary>
        /// 返回一个数组，是该CA的ProgID
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            // Returns the field itself, not a copy, so a caller that writes into the array changes
            // what later calls return.
            return ProgIDS;
        }
        /// <summary>
        ///  CA类型
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            // A fixed type code, returned the same on every call.
            return 136;
        }
        /// <summary>
        /// 初始化CA
        /// </summary>
        /// <param name="CAType"></param>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            try
            {
                // Type.GetTypeFromCLSID builds a COM type even for an unregistered class id. A
                // missing registration therefore surfaces as an exception from CreateInstance,
                // which the catch turns into 0.
                Type classType = Type.GetTypeFromCLSID(new
                       Guid("17F8D3CF-857C-4D7C-9355-7A2398930B6A"));
                // Every other method that uses SecCtrl depends on this assignment. Without a
                // successful CAInit, those calls fail on a null SecCtrl and fall into their own
                // catch blocks where they have one.
                this.SecCtrl = Activator.CreateInstance(classType);
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error,
                    "HNGYCA驱动初始化异常：" + ex.Message + Environment.NewLine + "HNGYCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 证书环境初始化
        /// </summary>
        /// <param name="CertType"></param>
        /// <param name="szSignCert"></param>
        /// <param name="szEncCert"></param>
        /// <returns></returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Uses whatever provider settings the fields hold at this moment. Before any init
                // call, these are the empty provider, algorithm 0 and the default path.
                int iRet = Convert.ToInt32(SecCtrl.GetType().InvokeMember("KS_SetProv", BindingFlags.InvokeMethod, null, SecCtrl, new object[] { ks_provider, ks_alg, ks_path }));
                // A zero result from KS_SetProv means success, as in GetCert, and is reported here
                // as 1; a nonzero result is reported as 0.
                if (iRet == 0)
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error,
                    "HNGYCA证书初始化异常：" + ex.Message + Environment.NewLine + "HNGYCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        public override void CAClose()
        {
            // Only the reference is dropped. CAInit has to be called again before any method that
            // invokes SecCtrl.
            SecCtrl = null;
        }

        #endregion

        #region 实现接口

        // 参数设置
        public void init(string p_provider, int p_alg, string p_path)
        {
            // A null or empty string keeps the current value. For example, init("XACA", 0, "")
            // sets ks_provider to XACA but leaves ks_path at whatever it was, which is C:\CONT\?
            // unless an earlier call changed it.
            if (p_provider != null && p_provider != "")
            {
                this.ks_provider = p_provider;
            }
            if (p_alg.ToString() != "")
            {
                this.ks_alg = p_alg;
            }
            if (p_path != null && p_path != "")
            {
                this.ks_path = p_path;
            }        
        }

        /*
        * 证书获取
        *  参数说明： 
        *   type : 1 加密证书，2 签名证书。
        */
        public string GetCert(int type)
        {
            Object ret = "";
            // If KS_SetProv returns nonzero, the control's error message goes to ShowLog and the
            // method returns the initial empty string, without trying to read a certificate.
            int iRet = Convert.ToInt32(SecCtrl.GetType().InvokeMember("KS_SetProv", BindingFlags.InvokeMethod, null, SecCtrl, new object[] { ks_provider, ks_alg, ks_path }));
            if (iRet != 0)
            {
                Object strErrRet = SecCtrl.GetType().InvokeMember("KS_GetLastErrorMsg", BindingFlags.InvokeMethod, null, SecCtrl, null);
                ShowLog(strErrRet.ToString());
                return ret.ToString();
            }

            // The type argument picks the certificate: 1 for encryption and 2 for signing, per the
            // header. Callers in this class pass only 1 or 2.
            ret = SecCtrl.GetType().InvokeMember("KS_GetCert", BindingFlags.InvokeMethod, null, SecCtrl, new object[] { type });
            // The error code is read after KS_GetCert. A nonzero code only logs the message; the
            // value KS_GetCert produced is still returned.
            int iErrCode = Convert.ToInt32(SecCtrl.GetType().InvokeMember("KS_GetLastErrorCode", BindingFlags.InvokeMethod, null, SecCtrl, null));
            if (iErrCode != 0)
            {
                Object strErrRet = SecCtrl.GetType().InvokeMember("KS_GetLastErrorMsg", BindingFlags.InvokeMethod, null, SecCtrl, null);
                ShowLog(strErrRet.ToString());
            }
            return ret.ToString();
        }

        /*
         * 证书信息获取
         *  参数说明：
         *  cert	Base64编码字符串   证书内容
         *  item	整数型 证书项类型
         */
        public string GetCertInfo(string cert, int item)
        {
            Object ret = "";

            // Follows the same two-step pattern as GetCert: select the provider, then call the
            // control and read its last error code. Here the messages are fetched but not passed
            // to ShowLog.
            int iRet = Convert.ToInt32(SecCtrl.GetType().InvokeMember("KS_SetProv", BindingFlags.InvokeMethod, null, SecCtrl, new object[] { ks_provider, ks_alg, ks_path }));
            if (iRet != 0)
            {
                SecCtrl.GetType().InvokeMember("KS_GetLastErrorMsg", BindingFlags.InvokeMethod, null, SecCtrl, null);
                return ret.ToString();
            }

            // The cert argument is sent as given, so callers pass the text GetCert returned, with
            // item choosing which field of it to read.
            ret = SecCtrl.GetType().InvokeMember("KS_GetCertInfo", BindingFlags.InvokeMethod, null, SecCtrl, new object[] { cert, item });
            iRet = Convert.ToInt32(SecCtrl.GetType().InvokeMember("KS_GetLastErrorCode", BindingFlags.InvokeMethod, null, SecCtrl, null));
            if (iRet != 0)
            {
                SecCtrl.GetType().InvokeMember("KS_GetLastErrorMsg", BindingFlags.InvokeMethod, null, SecCtrl, null);
            }
            return ret.ToString();
        }

        /*
       * 签名
       * 参数说明：
       *   indata	string	原文。
       *   hashAlg	int	哈希算法
      */
        public string XASignData(string indata, int hashAlg)
        {
            Object ret = "";
            // A provider failure returns an empty string instead of a signature. Callers can treat
            // an empty result as not signed.
            int iRet = Convert.ToInt32(SecCtrl.GetType().InvokeMember("KS_SetProv", BindingFlags.InvokeMethod, null, SecCtrl, new object[] { ks_provider, ks_alg, ks_path }));
            if (iRet != 0)
            {
                Object strErrRet = SecCtrl.GetType().InvokeMember("KS_GetLastErrorMsg", BindingFlags.InvokeMethod, null, SecCtrl, null);
                ShowLog(strErrRet.ToString());
                return ret.ToString();
            }

            // The signed value is returned as whatever text KS_SignData produced. A nonzero last
            // error code is logged but does not clear that value.
            ret = SecCtrl.GetType().InvokeMember("KS_SignData", BindingFlags.InvokeMethod, null, SecCtrl, new object[] { indata, hashAlg });
            int iErrCode = Convert.ToInt32(SecCtrl.GetType().InvokeMember("KS_GetLastErrorCode", BindingFlags.InvokeMethod, null, SecCtrl, null));
            if (iErrCode != 0)
            {
                Object strErrRet = SecCtrl.GetType().InvokeMember("KS_GetLastErrorMsg", BindingFlags.InvokeMethod, null, SecCtrl, null);
                ShowLog(strErrRet.ToString());
            }
            return ret.ToString();
        }

        /*
       * 验签
       * 参数说明：
       *   indata	string	原文。
       *   signdata	string	签名值。
       *   cert	Base64编码字符串	证书。
       *   hashAlg	Int	哈希算法
    */        
        public string XAVerifySignData(string indata, string signdata, string cert, int hashAlg)
        {
            // The result is returned as raw text. DataVerify treats "0" as a passed check and maps
            // it to "1"; any other text becomes "0".
            int iRet = Convert.ToInt32(SecCtrl.GetType().InvokeMember("KS_SetProv", BindingFlags.InvokeMethod, null, SecCtrl, new object[] { ks_provider, ks_alg, ks_path }));
            // The argument order differs from DataVerify's: the original text comes first, then
            // the signature, then the certificate, then the hash algorithm.
            object ret = SecCtrl.GetType().InvokeMember("KS_VerifySignData", BindingFlags.InvokeMethod, null, SecCtrl, new object[] { indata, signdata, cert, hashAlg });
            return ret.ToString();
        }

        public override string GetCertSN()
        {
            try
            {
                // Each public wrapper repeats this init call so KS_SetProv receives provider XACA
                // no matter what state an earlier caller left.
                init("XACA", 0, "");
                Object cert = GetCert(2);
                // An empty signing certificate short-circuits to "" here, so KS_GetCertInfo is
                // never called with empty input. GetCertUnitName, GetCertValidDate and GetCertDN
                // do not make this check.
                if (cert.ToString() != "")
                {
                    // Item 2 is asked of the signing certificate read just above.
                    return GetCertInfo(cert.ToString(), 2);
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error,
                    "HNGYCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "HNGYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertUnitName()
        {
            try
            {
                init("XACA", 0, "");
                Object cert = GetCert(2);
                // Item 15 is read from the signing certificate. An empty certificate is passed on
                // to GetCertInfo as is.
                return GetCertInfo(cert.ToString(), 15);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error,
                    "HNGYCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "HNGYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                init("XACA", 0, "");
                Object cert = GetCert(2);
                // Only the first six characters of item 12 are kept. A shorter result makes
                // Substring throw, and the catch returns "".
                string temp = GetCertInfo(cert.ToString(), 12).Substring(0, 6);
                // Prefixing "20" turns a six-digit YYMMDD text into eight digits of the form
                // 20YYMMDD.
                string dateText = "20" + temp;
                // The eight digits are split as 4, 2 and 2 characters, so 20YYMMDD becomes
                // 20YY-MM-DD.
                return dateText.Substring(0, 4) + "-" + dateText.Substring(4, 2) + "-" + dateText.Substring(6, 2);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error,
                    "HNGYCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "HNGYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        #region OldDN
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                init("XACA", 0, "");
                Object cert = GetCert(2);
                // Reads item 20 of the signing certificate. The WhichDN argument does not change
                // which item is requested.
                return GetCertInfo(cert.ToString(), 20);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error,
                    "HNGYCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "HNGYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        #endregion

        public override string GetCertConext()
        {
            try
            {
                init("XACA", 0, "");
                // Returns the signing certificate text from GetCert(2), which is empty when
                // provider selection fails.
                return GetCert(2);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error,
                    "HNGYCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "HNGYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string SignData(string strData, short nDigest)
        {
            try
            {
                init("XACA", 0, "");
                // Signs with hash algorithm 0, then returns the signature text, or "" when
                // GetCert-style provider selection fails or any call throws.
                return XASignData(strData, 0);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error,
                     "HNGYCA签名异常：" + ex.Message + Environment.NewLine + "HNGYCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                init("XACA", 0, "");
                // The signature StrDs and certificate strCer are passed in XAVerifySignData's
                // order, which swaps them compared with this method's parameter list.
                string ret = XAVerifySignData(strOrgData, StrDs, strCer, 0);
                // Only the exact text "0" from the control counts as verified and gives "1". Any
                // other result, and any exception, gives "0".
                if (ret == "0")
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception ex)
            {

                // On failure the log entry also carries the original text, the certificate and the
                // signature value, so the failed input can be traced.
                WriteLog(LogLevel.Error,
                    "HNGYCA验签异常：" + ex.Message +
                     Environment.NewLine + "HNGYCA错误堆栈为：" + ex.StackTrace +
                     "验签原文：" + strOrgData +
                     "验签签名证书公钥：" + strCer +
                     "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// The interop assembly is loaded from the site's bin folder when running under ASP.NET and
        /// from the application folder otherwise. A missing file becomes a AlvorioCAException with
        /// a deployment hint.
        /// </summary>
        Type GetDynCAType()
        {
            String appPath = "";
            // HttpContext.Current is non-null only while handling an ASP.NET request. That is when
            // Server.MapPath can resolve the site's bin folder.
            if (HttpContext.Current != null)
            {
                appPath = HttpContext.Current.Server.MapPath("~\\bin"); ;
            }
            else
            {
                appPath = Application.StartupPath;
            }
            
            
            try
            {
                // Assembly.LoadFile needs an absolute path. Both branches give one, and the file
                // name is appended with a backslash.
                ass = Assembly.LoadFile(appPath + "\\Interop.NetONEX.dll");
            }
            catch
            {
                throw new AlvorioCAException(0, "CA模块文件[Interop.NetONEX.dll]丢失，请参照《招投标驱动部署文档》部署。", null);
            }

            // The returned type is used by DataVerifyOnServer to set the server address and port
            // and to call the verify method.
            Type svsClientType = ass.GetType("NetONEX.SVSClientXClass");
            if (svsClientType == null)
            {
                throw new AlvorioCAException(0, "CA模块丢失，请检查。", null);
            }
            return svsClientType;
        }

        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                string appPath = "";
                // CAVerifyURL must be present. Without it the method throws here, and its own
                // catch logs the error and returns "1".
                if (ConfigurationManager.AppSettings["CAVerifyURL"] != null)
                {
                    appPath = ConfigurationManager.AppSettings["CAVerifyURL"].ToString();
                }
                else
                {
                    throw new AlvorioCAException(0, 
                        "配置文件中CAVerifyURL未做配置，请仔细查阅部署要求或咨询CA岗位!", null);
                }


                string cert = Cer;
                string sign = Ds;
                // The setting is read as host:port. Part 0 becomes ServerAddress and part 1,
                // converted to int, becomes ServerPort. A value with no colon makes index 1 throw,
                // and the catch returns "1".
                string[] commentarr = appPath.Split(':');
                Type svsClientType = GetDynCAType();

                PropertyInfo propertyInfo = svsClientType.GetProperty("ServerAddress");
                if (propertyInfo == null)
                {
                    throw new AlvorioCAException(0, "CA模块函数丢失，请检查。", null);
                }
                // Both property lookups and the instance are on the same client type, so the
                // address and port land on the object that later runs the verify call.
                object svsClient = Activator.CreateInstance(svsClientType);
                propertyInfo.SetValue(svsClient, commentarr[0], null);

                PropertyInfo propertyInfo3 = svsClientType.GetProperty("ServerPort");
                if (propertyInfo3 == null)
                {
                    throw new AlvorioCAException(0, "CA模块函数丢失，请检查。", null);
                }
                // Convert.ToInt32 throws FormatException for a non-numeric port part, ending in
                // the catch with result "1".
                propertyInfo3.SetValue(svsClient, Convert.ToInt32(commentarr[1]), null);


                Type certocltype = ass.GetType("NetONEX.CertificateCollectionXClass");
                MethodInfo methInfo1 = certocltype.GetMethod("Load");
                if (methInfo1 == null)
                {
                    throw new AlvorioCAException(0, "CA模块函数丢失，请检查。", null);
                }
                object certOclt = Activator.CreateInstance(certocltype);
                // Load is invoked with no arguments before verification. Its return value is not
                // kept.
                methInfo1.Invoke(certOclt, null);



                Type base64type = ass.GetType("NetONEX.Base64XClass");
                MethodInfo methInfo3 = base64type.GetMethod("EncodeBytes");
                if (methInfo3 == null)
                {
                    throw new AlvorioCAException(0, "CA模块函数丢失，请检查。", null);
                }
                object base64Obj = Activator.CreateInstance(base64type);
                // The original text goes through the assembly's EncodeBytes, and that encoded
                // form, not the raw text, is what the server verifies against.
                string originStr = methInfo3.Invoke(base64Obj, new object[] { OrgDate }).ToString();
                
                MethodInfo methInfo2 = svsClientType.GetMethod("SVSVerifyPKCS1");
                if (methInfo2 == null)
                {
                    throw new AlvorioCAException(0, "CA模块函数丢失，请检查。", null);
                }
                // The arguments are in the order certificate, signature, encoded original.
                int iRet = Convert.ToInt32(methInfo2.Invoke(svsClient, new object[] {cert, sign, originStr}));
                // A server result of 200 is reported as "0", and any other code is returned as its
                // decimal text. Because exceptions return "1", a caller cannot tell an exception
                // apart from a server code of 1.
                if (iRet == 200)
                    return "0";
                else
                    return iRet.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error,
                    "HNGYCA服务器验签异常：" + ex.Message
                    + Environment.NewLine + "HNGYCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }

        }

        #region 加解密接口  解密为加密过程逆向，故一内加密接口
        //获取加密证书证书
        public override string GetCertEncrypt()
        {

            try
            {
                init("XACA", 0, "");
                // Type 1 selects the encryption certificate, in contrast to the signing
                // certificate used by the other getters.
                return GetCert(1);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error,
                    "HNGYCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "HNGYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetEncryptSK(string strData, string strCertPath)
        {
            String StrEncryptData;
            // An existing file at strCertPath selects software-certificate encryption. Otherwise
            // the encryption certificate is read from the key device.
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tBRAREREN使用软证书加密");
                string certificateContent
                    = System.IO.File.ReadAllText(strCertPath);
                // Removes the PEM header and footer lines and then all CR and LF characters,
                // leaving one unbroken base64 body. KS_MakeEnvelope receives it in the same form
                // GetCert returns.
                certificateContent =
                    certificateContent.Replace("-----BEGIN CERTIFICATE-----",
                    "").Replace("-----END CERTIFICATE-----", "");
                certificateContent = certificateContent.Replace("\r", "");
                certificateContent = certificateContent.Replace("\n", "");
                try
                {
                    // The control is used with whatever provider settings it already has; this
                    // branch does not call init or KS_SetProv.
                    StrEncryptData = SecCtrl.GetType().InvokeMember("KS_MakeEnvelope", BindingFlags.InvokeMethod, null, SecCtrl, new object[] { strData, certificateContent }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error,
                            "HNGYCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "HNGYCA错误堆栈为：" + ex.StackTrace);
                    StrEncryptData = "";
                }
            }
            else
            {
                ShowLog("\tBRAREREN使用CA锁加密");
                try
                {
                    init("XACA", 0, "");
                    // If reading the certificate fails at provider selection, GetCert returns "",
                    // and that empty certificate is still passed to KS_MakeEnvelope.
                    string bstrBase64Cert = GetCert(1).ToString();
                    StrEncryptData = SecCtrl.GetType().InvokeMember("KS_MakeEnvelope", BindingFlags.InvokeMethod, null, SecCtrl, new object[] { strData, bstrBase64Cert }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error,
                            "HNGYCA读Key加密异常：" + ex.Message + Environment.NewLine + "HNGYCA错误堆栈为：" + ex.StackTrace);
                    StrEncryptData = "";
                }
            }
            // Each branch sets StrEncryptData on success and failure alike, so an empty string
            // here means the envelope could not be built.
            return StrEncryptData;
        }

        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Depends on SecCtrl from CAInit and on the provider state the control already
                // holds. No init or KS_SetProv call is made first.
                string jiedata = SecCtrl.GetType().InvokeMember("KS_OpenEnvelope", BindingFlags.InvokeMethod, null, SecCtrl, new object[] { strData }).ToString();
                return jiedata;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error,
                    "HNGYCA数据解密异常：" + ex.Message + Environment.NewLine + "HNGYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// Emits the browser-side script for EpCaObj. Both branches define the same helper
        /// functions and prototype methods. When UseCustomLayOut is false, most getters also write
        /// their result into page elements whose ids carry the [PID] token.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            if (UseCustomLayOut)
            {
                // The doubled backslashes in the C# literal become C:\\CONT\\? in the script,
                // which JavaScript reads as C:\CONT\?, matching ks_path on the server side.
                sb.AppendLine("var ks_provider = ''; var ks_path = 'C:\\\\CONT\\\\?'; var ks_hash_alg = 0;var ks_alg = 0;  ");
                sb.AppendLine("function XINANinit(p_provider, p_alg, p_path){if(p_provider != null && p_provider != ''){ ks_provider = p_provider;} if(p_alg != null && p_alg != ''){ks_alg = p_alg;}  if(p_path != null && p_path != ''){ks_path = p_path;}}");
                // These script helpers call KS_SetProv with fixed values 'XACA', 0 and '', not
                // with the ks_ variables that XINANinit sets. On errors they show the control's
                // message in an alert.
                sb.AppendLine("function GetCert(type) { var result ='';var lRet = $$('SecCtrl').KS_SetProv('XACA', 0,''); if(lRet!=0) { alert($$('SecCtrl').KS_GetLastErrorMsg()); return result;} result = $$('SecCtrl').KS_GetCert(type); if($$('SecCtrl').KS_GetLastErrorCode() != 0){alert($$('SecCtrl').KS_GetLastErrorMsg());} return result; }");
                sb.AppendLine("function GetCertInfo(cert, item){ var result = ''; var lRet = $$('SecCtrl').KS_SetProv('XACA', 0,''); if(lRet!=0) { alert($$('SecCtrl').KS_GetLastErrorMsg()); return result;} result = $$('SecCtrl').KS_GetCertInfo(cert, item); if($$('SecCtrl').KS_GetLastErrorCode() != 0){ alert($$('SecCtrl').KS_GetLastErrorMsg()); } return result;}");
                sb.AppendLine("function XASignData(indata, hashAlg){ var result = ''; var lRet = $$('SecCtrl').KS_SetProv('XACA', 0,''); if(lRet!=0) { alert($$('SecCtrl').KS_GetLastErrorMsg()); return result;} result = $$('SecCtrl').KS_SignData(indata, hashAlg); if($$('SecCtrl').KS_GetLastErrorCode() != 0){ alert($$('SecCtrl').KS_GetLastErrorMsg()); } return result; }");
                sb.AppendLine("function XAVerifySignData(indata, signdata, cert, hashAlg){var lRet = $$('SecCtrl').KS_SetProv('XACA', 0,'');var lRet = $$('SecCtrl').KS_VerifySignData(indata, signdata, cert, hashAlg); return lRet; }");
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                // Mirrors GetCertSN on the server: the signing certificate, then item 2 of it.
                // Every prototype method wraps its body so any script error becomes a ThrowEx
                // message.
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ XINANinit('XACA','',''); var signCert = GetCert(2); return GetCertInfo(signCert, 2);}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ XINANinit('XACA','',''); var signCert = GetCert(2); return GetCertInfo(signCert, 15);}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ XINANinit('XACA','','');return GetCert(2); }catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{ XINANinit('XACA','','');return GetCert(1); }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ $$('SecCtrl').KS_SetProv('XACA', 0,''); return $$('SecCtrl').KS_GetDeviceSerialNumber(); }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{return '';  }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ return $$('KG').ReadSignature(); }catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                // Same date handling as GetCertValidDate: the first six characters get a leading
                // '20' and are split 4-2-2 into dashes.
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ XINANinit('XACA','',''); var signCert = GetCert(2); var rtn = GetCertInfo(signCert, 12).substring(0,6); var ret1= '20'+ rtn; var ret2=ret1.substring(0,4)+'-'+ret1.substring(4,6)+'-'+ret1.substring(6,8); return ret2; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return ReadSealInfo(xh); }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ XINANinit('XACA','',''); return XASignData(OrgData, 0); }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                // VerifyData returns a boolean, true only when the control's result equals 0,
                // matching the "0" test in DataVerify.
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ XINANinit('XACA','',''); return XAVerifySignData(OrgData, SinInfo, SingCerInfo, 0)== 0;}catch(ex){ThrowEx('数据验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ XINANinit('XACA','','');var bstrBase64Cert = GetCert(1); return $$('SecCtrl').KS_MakeEnvelope(OrgData, bstrBase64Cert);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                // An empty result from KS_OpenEnvelope is reported with an alert and returned as
                // '', rather than thrown.
                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ $$('SecCtrl').KS_SetProv('XACA', 0,''); var jiedata = $$('SecCtrl').KS_OpenEnvelope(JiaMiData); if(jiedata==''){alert('解密失败！！！'); return '';} else return jiedata; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ XINANinit('XACA','',''); var signCert = GetCert(2); return GetCertInfo(signCert, 20);}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                // A result of 2 from the page object's CheckUserPin is returned unchanged. A
                // result of 1 checks the PIN on the key but still returns 1. Otherwise the key
                // check decides: 0 from KS_CheckPIN gives 1, anything else gives 0.
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ var ret=$$('iWebOA').CheckUserPin(21,pwd,'');if(ret==2){return ret}else if(ret==1){$$('SecCtrl').KS_SetProv('XACA',0,'');$$('SecCtrl').KS_CheckPIN(pwd);return ret}else{$$('SecCtrl').KS_SetProv('XACA',0,'');var temp=$$('SecCtrl').KS_CheckPIN(pwd);if(temp==0){return 1}else{return 0}}}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
                // For every seal, or only index xh when xh is not -1, this appends index+1, '-',
                // the name and '@@@'. Then it appends the image value minus its first 65
                // characters, decoded with the seal's serial number and re-encoded, followed by
                // '|||'. The trailing '|||' is cut when the total exceeds 10 characters. For
                // example, seal 0 named A gives '1-A@@@<data>'. Otherwise it returns ''.
                sb.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
            }
            else
            {
                sb.AppendLine("var ks_provider = ''; var ks_path = 'C:\\\\CONT\\\\?'; var ks_hash_alg = 0;var ks_alg = 0;  ");
                sb.AppendLine("function XINANinit(p_provider, p_alg, p_path){if(p_provider != null && p_provider != ''){ ks_provider = p_provider;} if(p_alg != null && p_alg != ''){ks_alg = p_alg;}  if(p_path != null && p_path != ''){ks_path = p_path;}}");
                sb.AppendLine("function GetCert(type) { var result ='';var lRet = $$('SecCtrl').KS_SetProv('XACA', 0,''); if(lRet!=0) { alert($$('SecCtrl').KS_GetLastErrorMsg()); return result;} result = $$('SecCtrl').KS_GetCert(type); if($$('SecCtrl').KS_GetLastErrorCode() != 0){alert($$('SecCtrl').KS_GetLastErrorMsg());} return result; }");
                sb.AppendLine("function GetCertInfo(cert, item){ var result = ''; var lRet = $$('SecCtrl').KS_SetProv('XACA', 0,''); if(lRet!=0) { alert($$('SecCtrl').KS_GetLastErrorMsg()); return result;} result = $$('SecCtrl').KS_GetCertInfo(cert, item); if($$('SecCtrl').KS_GetLastErrorCode() != 0){ alert($$('SecCtrl').KS_GetLastErrorMsg()); } return result;}");
                sb.AppendLine("function XASignData(indata, hashAlg){ var result = ''; var lRet = $$('SecCtrl').KS_SetProv('XACA', 0,''); if(lRet!=0) { alert($$('SecCtrl').KS_GetLastErrorMsg()); return result;} result = $$('SecCtrl').KS_SignData(indata, hashAlg); if($$('SecCtrl').KS_GetLastErrorCode() != 0){ alert($$('SecCtrl').KS_GetLastErrorMsg()); } return result; }");
                sb.AppendLine("function XAVerifySignData(indata, signdata, cert, hashAlg){var lRet = $$('SecCtrl').KS_SetProv('XACA', 0,'');var lRet = $$('SecCtrl').KS_VerifySignData(indata, signdata, cert, hashAlg); return lRet; }");
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                // This branch also copies the result into the element with id [PID]SN, and the
                // following getters do the same for their own [PID] ids.
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ XINANinit('XACA','',''); var signCert = GetCert(2); var rtn = GetCertInfo(signCert, 2);$$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ XINANinit('XACA','',''); var signCert = GetCert(2); var rtn = GetCertInfo(signCert, 15);$$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{  XINANinit('XACA','',''); var rtn = GetCert(2); $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{ XINANinit('XACA','','');var rtn =  GetCert(1); $$('[PID]EPublicKey').value=rtn;return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{  $$('SecCtrl').KS_SetProv('XACA', 0,''); var rtn = $$('SecCtrl').KS_GetDeviceSerialNumber(); $$('[PID]DeviceNum').value=rtn;return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{var rtn = '';$$('[PID]CK').value=rtn;return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn =  $$('KG').ReadSignature(); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ XINANinit('XACA','','');var signCert = GetCert(2); var rtn = GetCertInfo(signCert, 12).substring(0,6); var ret1= '20'+ rtn; var rtn=ret1.substring(0,4)+'-'+ret1.substring(4,6)+'-'+ret1.substring(6,8); $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return ReadSealInfo(xh); }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // Stores both the original text and the signature in page elements, so a form post
                // carries the pair needed for verification.
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ XINANinit('XACA','',''); var rtn = XASignData(OrgData, 0);$$('[PID]OrgData').value=OrgData;$$('[PID]DS').value=rtn; return rtn; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ XINANinit('XACA','',''); return XAVerifySignData(OrgData, SinInfo, SingCerInfo, 0)== 0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{XINANinit('XACA','','');var bstrBase64Cert = GetCert(1); return $$('SecCtrl').KS_MakeEnvelope(OrgData, bstrBase64Cert); }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{  $$('SecCtrl').KS_SetProv('XACA', 0,''); var jiedata = $$('SecCtrl').KS_OpenEnvelope(JiaMiData); if(jiedata==''){alert('解密失败！！！'); return '';} else return jiedata; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ XINANinit('XACA','',''); var signCert = GetCert(2); return GetCertInfo(signCert, 20);}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ var ret=$$('iWebOA').CheckUserPin(21,pwd,'');if(ret==2){return ret}else if(ret==1){$$('SecCtrl').KS_SetProv('XACA',0,'');$$('SecCtrl').KS_CheckPIN(pwd);return ret}else{$$('SecCtrl').KS_SetProv('XACA',0,'');var temp=$$('SecCtrl').KS_CheckPIN(pwd);if(temp==0){return 1}else{return 0}}}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
                sb.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
            }

            return sb;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // The ids SecCtrl, pObj and KG are the names the emitted script looks up with $$.
            // SecCtrl is built from the same class id that CAInit creates on the server.
            sb.AppendLine("<object classid='clsid:17F8D3CF-857C-4D7C-9355-7A2398930B6A' width='0' height='0' id='SecCtrl' ></object>");
            sb.AppendLine("<object classid='clsid:C044E18E-417C-441C-8156-91D9F5544E02' width='0' height='0' id='pObj' ></object>");
            sb.AppendLine("<object classid='clsid:101718EA-1CBC-41F4-9198-3E365FF77EA8' width='0' height='0' id='KG' ></object>");
            return sb;
        }

        public override StringBuilder EpClientJS4JS()
        {
            // No extra script is supplied for this hook.
            return new StringBuilder();
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return "2";
        }

        public override bool NeedRootCheck()
        {
            return false;
        }

        public override int CheckUserPin(string strPwd)
        {
            // A fresh control is created and stored in SecCtrl, replacing the one CAInit made, and
            // it stays there after this method returns.
            Type classType = Type.GetTypeFromCLSID(new Guid("17F8D3CF-857C-4D7C-9355-7A2398930B6A"));
            SecCtrl = Activator.CreateInstance(classType);
            try
            {
                int iRet = Convert.ToInt32(SecCtrl.GetType().InvokeMember("KS_SetProv", BindingFlags.InvokeMethod, null, SecCtrl, new object[] { "XACA", 0, "" }));
                Object ret = SecCtrl.GetType().InvokeMember("KS_CheckPIN", BindingFlags.InvokeMethod, null, SecCtrl, new object[] { strPwd });
                // A KS_CheckPIN result of "0" means the PIN was accepted and gives 1, any other
                // result gives 0, and an exception gives 2. These are the same three values the
                // script CheckPin can return.
                if (ret.ToString() == "0")
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error,
                    "HNGYCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "HNGYCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
        }

        public override int GetCerType()
        {
            return 1;
        }

        public override string GetDeviceNum()
        {
            object previous = SecCtrl;
            try
            {
                Type classType = Type.GetTypeFromCLSID(new Guid("17F8D3CF-857C-4D7C-9355-7A2398930B6A"));
                // A fresh control is created for this read, and finally puts back the one CAInit
                // made, so other methods can still use SecCtrl after this call.
                SecCtrl = Activator.CreateInstance(classType);
                int iRet = Convert.ToInt32(SecCtrl.GetType().InvokeMember("KS_SetProv", BindingFlags.InvokeMethod, null, SecCtrl, new object[] { "XACA", 0, "" }));
                // KS_GetDeviceSerialNumber is invoked with an empty argument array on the freshly
                // created control, after provider XACA is selected.
                Object hardwareId = SecCtrl.GetType().InvokeMember("KS_GetDeviceSerialNumber", BindingFlags.InvokeMethod, null, SecCtrl, new object[] { });
                return hardwareId.ToString().ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error,
                    "HNGYCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "HNGYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {
                SecCtrl = previous;
            }
        }



        /// <summary>
        /// Builds a new dictionary on every call holding a fixed sample of original data, signing
        /// certificate and signature value, each as base64 text, keyed by the names the verify flow
        /// reads.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            //验签所需要的数据表
            Dictionary<string, string> keyValue_data = new Dictionary<string, string>() { 
                { "数据原文", "MQ==" },
                { "数据公钥", "MIIC3zCCAoOgAwIBAgIEALAkajAMBggqgRzPVQGDdQUAMIGKMQswCQYDVQQGEwJDTjEOMAwGA1UECAwFSGVOYW4xEjAQBgNVBAcMCVpoZW5nWmhvdTE3MDUGA1UECgwuSGVOYW4gUHJvdmluY2UgSW5mb3JtYXRpb24gRGV2ZWxvcG1lbnQgQ28uIEx0ZDEPMA0GA1UECwwGSE5YQUNBMQ0wCwYDVQQDDARYQUNBMB4XDTE3MDgyOTA4MDEyNloXDTE4MDgyOTA4MDEyNlowgYcxCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnmsrPljZfnnIExEjAQBgNVBAcMCemDkeW3nuW4gjEVMBMGA1UECgwM5rWL6K+V5bqU55SoMRwwGgYDVQQLDBPmtYvor5XkvIHkuJrms5XkuroxMRswGQYDVQQDDBI0MTE0MjMxOTg4MDIxNjAwMDEwWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAQR7FirroyeQ6l57Fr9OjRldT4iqYWmGKz7XmYIYFr7l4F6+eAWgbB0cdE1GWJ0RVgVqf/TPJLs5b0NlW9+Gl74Oo4HVMIHSMB0GA1UdJQQWMBQGCCsGAQUFBwMCBggrBgEFBQcDATAfBgNVHSMEGDAWgBRs8004Sr8JshO2b6a8S1ySOIFaWzA3BgNVHR8EMDAuMCygKqAohiZodHRwOi8vY3JsLmhueGFjYS5jb20vY3JsL3hhY2Ffc20yLmNybDAgBggqgRzQFAQBAQQUExI0MTE0MjMxOTg4MDIxNjAwMDEwCwYDVR0PBAQDAgbAMB0GA1UdDgQWBBSWRDVYQFe0cLw20i8PF59C9I+ejjAJBgNVHRMEAjAAMAwGCCqBHM9VAYN1BQADSAAwRQIgbmyA7JKfhPvfG/xYP2oerzJvaN9k7sK4gZ2ISaHSrxoCIQD8IvgzjYBjnxCXOvvQyO00siAMKnJ6d3iUFOFi2hZYgA==" },
                { "数据签名值", "MEQCIHV2uYuhvQq0bpYli2iMqdyCpT9stH2Znuvt3oDo+0eHAiBkrWeCHVml9kE/0peDQCqyv0kXrLKpd1C1w1RQa0hC7w=="},
            };
            return keyValue_data;
        }
    }
}
