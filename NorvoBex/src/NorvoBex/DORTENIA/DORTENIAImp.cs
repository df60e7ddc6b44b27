/*
 * Wraps a COM cryptography component, created from a fixed CLSID and called late-bound through
 * reflection, behind the CommonCA certificate interface. It also generates the HTML object tags
 * and JavaScript that drive the same component in the browser. CAInit creates the component and
 * must run before the other server-side calls, except DataVerifyOnServer, which creates it on
 * demand. CAClose drops the component and clears the cached certificate selections. Signature and
 * encryption certificate selection are cached in two fields, so CertInit, SignData and
 * GetEncryptSK select a certificate only while that cache is false or empty. Calls into the
 * component sit in try/catch blocks that log the exception and return 0, "0", "1" or an empty
 * string instead of throwing.
 */
using System;
using System.IO;
using System.Text;
using System.Reflection;
using System.Collections.Generic;

namespace NorvoBex.DORTENIA
{
    /// <summary>
    /// Capability queries are answered by overrides that return constants, while certificate work
    /// is forwarded to the CryptoAgent instance by member name.
    /// </summary>
    class DORTENIAImp : CommonCA
    {
        /// <summary>
        /// Both entries are empty strings. GetProgID hands back this same array instance, so a
        /// caller that writes into it changes what later calls return.
        /// </summary>
        private string[] ProgIDS = { "", "" };
        /// <summary>
        /// Holds the COM instance. It is null before CAInit and after CAClose; in that state the
        /// InvokeMember calls below throw, and their catch blocks return the failure value.
        /// </summary>
        private object CryptoAgent;
        /// <summary>
        /// Becomes true once SelectCertificate reports success. It stops repeated selection in
        /// CertInit and SignData and is reset only by CAClose.
        /// </summary>
        private bool Istrue = false;
        /// <summary>
        /// Holds the string that SelectEncryptCertificate returned. Empty means no encryption
        /// certificate is selected yet, so CertInit and GetEncryptSK call it again.
        /// </summary>
        private string Istrue1 = "";

        #region 实现业务数字证书接口

        //获取数字证书驱动类型
        public override int CAType()
        {
            // Constant driver type code reported to the framework.
            return 113;
        }

        //获取数字证书驱动COM组件的ProgId
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /*
         * 初始化数字证书驱动集成对象
         * 输入参数：
         * 	CAType：数字证书驱动COM组件类型，由CAType返回值决定
         * 返回值：
         * 	int：成功 1，失败 0
         */
        public override int CAInit(int CAType)
        {
            try
            {
                // Resolves the COM class by this CLSID. The same CLSID appears in
                // DataVerifyOnServer and in the first object tag of EpClientObj, so all three must
                // be changed together. If the instance cannot be created, the catch below logs the
                // error and returns 0.
                System.Type objectType = System.Type.GetTypeFromCLSID(new Guid("111F41A3-6D87-406C-941E-0275B5BFEBB9"));
                CryptoAgent = System.Activator.CreateInstance(objectType);
                return 1;
            }
            catch (Exception ex)
            {
                // The log records the message and stack trace. The caller only sees the 0 return
                // value.
                WriteLog(LogLevel.Error, "DORTENIA驱动初始化异常：" + ex.Message + Environment.NewLine
                                    + "DORTENIA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        //释放数字证书驱动集成对象
        public override void CAClose()
        {
            // Clearing both cached selections means that, after a new CAInit, the next CertInit or
            // SignData selects certificates again.
            CryptoAgent = null;
            Istrue = false;
            Istrue1 = "";
        }

        /* 初始化业务数字证书
         * 输入参数：
         * 	CertType：数字证书应用类型，由GetCerType返回值决定
         * 	szSignCert：字符串型，签名证书路径或签名证书Base64编码字符串
         * 	szEncCert：字符串型，加密证书路径或加密证书Base64编码字符串
         * 返回值：
         * 	int：成功 1，失败 0
         * */
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Sets the CSP name before any selection, on every call, so the certificate
                // selection that follows works against that provider.
                CryptoAgent.GetType().InvokeMember("SetSM2CSPName", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "USBKey SKF CSP For XS Provider" }).ToString();

                // Selects the signature certificate only while no earlier selection has succeeded.
                // For example, if the first call returns false, Istrue stays false and the next
                // CertInit tries again.
                if (!Istrue)
                {
                    Istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }));
                }
                // Selects the encryption certificate in the same pass. Its result is cached in
                // Istrue1 but does not affect the return value.
                if (Istrue1 == "" || string.IsNullOrEmpty(Istrue1))
                {
                    Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }).ToString();
                }
                // Success depends only on the signature selection: 1 when Istrue is true,
                // otherwise 0.
                return Istrue ? 1 : 0;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "DORTENIA证书初始化异常：" + ex.Message + Environment.NewLine
                                    + "DORTENIA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        //获取签名证书序列号
        public override string GetCertSN()
        {
            try
            {
                // Reads the SerialNumber field of the selected signature certificate. It returns
                // "" on any exception, including a null CryptoAgent before CAInit.
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "SerialNumber" }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "DORTENIA证书获取序列号异常：" + ex.Message + Environment.NewLine
                                     + "DORTENIA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        //获取签名证书用户名称
        public override string GetCertUnitName()
        {
            try
            {
                // Returns the text after the first '@' in SubjectCN. "abc@Unit" yields "Unit" and
                // "a@b@c" yields "b". A CN without '@' makes index 1 out of range, and the catch
                // returns "".
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "SubjectCN" }).ToString().Split('@')[1];
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "DORTENIA证书获取单位名称异常：" + ex.Message + Environment.NewLine
                                     + "DORTENIA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        //获取签名证书有效期
        public override string GetCertValidDate()
        {
            try
            {
                // Returns the CertTimeTo field exactly as the component formats it.
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertTimeTo" }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "DORTENIA证书获取证书有效期异常：" + ex.Message + Environment.NewLine
                                     + "DORTENIA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        //获取签名证书颁发者DN
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // Requests the IssuerDN field of the signature certificate on every call.
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "IssuerDN" }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "DORTENIA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine
                                     + "DORTENIA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        //获取签名证书公钥，返回Base64编码的二进制公钥字符串
        public override string GetCertConext()
        {
            try
            {
                // Returns the CertContent field of the signature certificate as the component's
                // string.
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertContent" }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "DORTENIA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine
                                     + "DORTENIA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /*签名，返回P7分离式签名，编码方式为Base64编码
         * 输入参数：
         * 	strData：要签名的原文
         * 	nDigest：签名摘要算法 */
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // Uses the same lazy selection as CertInit, so signing works without an earlier
                // CertInit as long as CAInit created the component.
                if (!Istrue)
                {
                    Istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }));
                }
                // Calls SignMsgPKCS7 with the fixed digest name "SHA-1" and false as the third
                // argument, and returns the component's string unchanged. The browser SignData
                // function generated below uses the same arguments.
                return CryptoAgent.GetType().InvokeMember("SignMsgPKCS7", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, "SHA-1", false }).ToString();
            }
            catch (Exception ex)
            {
                // The log entry also records the original text that was being signed.
                WriteLog(LogLevel.Error, "DORTENIA签名异常：" + ex.Message + Environment.NewLine
                                     + "DORTENIA错误堆栈为：" + ex.StackTrace +
                                     "签名原文：" + strData);
                return "";
            }
        }

        /*验证签名
         * 输入参数：
         * 	strOrgData：原文
         * 	strCer：签名证书，编码方式为Base64编码的公钥字符串
         * 	StrDs：P7分离式签名，编码方式为Base64编码
         * 	strAddress：中心OCSP地址
         * 	intPort：中心OCSP端口
         * 	intSerVerify：OCSP和CRL验证方式
         * 	nDigest：摘要算法
         * 返回值：
         * 	string：成功 "1"，失败 "0"
         * */
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Verifies a detached PKCS#7 signature with the algorithm name "SM2" against the
                // original text. It returns "1" only when the component's result converts to true.
                if (Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("VerifyMsgSignaturePKCS7Detached", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { StrDs, "SM2", strOrgData })))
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
                WriteLog(LogLevel.Error, "DORTENIA验签异常：" + ex.Message + Environment.NewLine
                                     + "DORTENIA错误堆栈为：" + ex.StackTrace +
                                     "验签原文：" + strOrgData +
                                     "验签签名证书公钥：" + strCer +
                                     "验签签名值：" + StrDs);
                // An exception, including a null component, is reported as a failed verification.
                return "0";
            }
        }

        //服务器端验章控件，用于后台身份认证时的签名验证
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Unlike the other methods, this one creates the component itself when it is null,
                // so it works on a server where CAInit was never called.
                if (CryptoAgent == null)
                {
                    System.Type objectType = System.Type.GetTypeFromCLSID(new Guid("111F41A3-6D87-406C-941E-0275B5BFEBB9"));
                    CryptoAgent = System.Activator.CreateInstance(objectType);
                }

                // The mapping here is "0" when verification succeeds and "1" when it fails or
                // throws. This is the reverse of DataVerify's "1"/"0", so callers cannot share one
                // result check between the two methods.
                if (Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("VerifyMsgSignaturePKCS7Detached", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { Ds, "SM2", OrgDate })))
                {
                    return "0";
                }
                else
                {
                    return "1";
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "DORTENIA服务器验签异常：" + ex.Message + Environment.NewLine
                                    + "DORTENIA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }

        /*获取数字信封加密证书的公钥
         * 返回值：Base64编码的二进制公钥字符串
         * */
        public override string GetCertEncrypt()
        {
            try
            {
                // Reads CertContent from the encryption certificate rather than the signature
                // certificate.
                return CryptoAgent.GetType().InvokeMember("GetEncryptCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertContent" }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "DORTENIA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine
                                    + "DORTENIA错误堆栈为：" + ex.StackTrace);

                return "";
            }
        }

        /*使用数字信封加密业务密钥
         * 输入参数：
         * 	strData：数字信封加密密钥对称密钥
         * 	strCertPath：明文的证书公钥文件路径，可用于从公钥证书中获取公钥
         * 返回值：数字信封加密后的对称密钥，String类型base64码返回
         * */
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string strResult;
            // File.Exists returns false for null, empty or missing paths, so those inputs take the
            // hardware-key branch below.
            if (File.Exists(strCertPath))
            {
                ShowLog("\tZHYCA使用软证书加密");
                // Strips the PEM markers, then the CR and LF characters, leaving only the base64
                // body. For example, "-----BEGIN CERTIFICATE-----\r\nMIIB\r\n-----END
                // CERTIFICATE-----" becomes "MIIB". The file is read outside the try, so an I/O
                // error propagates to the caller instead of returning "".
                string strCeter = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                strCeter = strCeter.Replace("\r", "");
                strCeter = strCeter.Replace("\n", "");
                try
                {
                    // Selects the encryption certificate in this branch too when none is cached,
                    // even though the envelope below is built from the file's certificate text.
                    if (Istrue1 == "" || string.IsNullOrEmpty(Istrue1))
                    {
                        Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }).ToString();
                    }
                    // Builds the envelope for the certificate read from the file, passing the
                    // algorithm names "SM2" and "RC4". The result is returned as the component's
                    // string.
                    strResult = CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx_ByCert", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strCeter, "SM2", strData, "RC4" }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "DORTENIA证书公钥加密异常：" + ex.Message + Environment.NewLine
                        + "DORTENIA错误堆栈为：" + ex.StackTrace);
                    strResult = "";
                }
            }
            else
            {
                // Without a certificate file, the envelope is built for the encryption certificate
                // already selected in the component.
                ShowLog("\tZHYCA使用CA锁加密");
                try
                {
                    if (Istrue1 == "" || string.IsNullOrEmpty(Istrue1))
                    {
                        Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }).ToString();
                    }
                    // Uses the same "RC4" name as the file branch, but takes no certificate
                    // argument.
                    strResult = CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, "RC4" }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "DORTENIA读Key加密异常：" + ex.Message + Environment.NewLine
                        + "DORTENIA错误堆栈为：" + ex.StackTrace);
                    strResult = "";
                }
            }
            return strResult;
        }

        /*使用数字信封解密业务密钥
         * 输入参数：
         * 	strData：数字信封加密后的对称密钥
         * 返回值：数字信封解密后的业务系统使用的业务密钥，编码方式为base64码
         * */
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Opens the envelope with the algorithm name "SM2". It returns "" on any
                // exception, so an empty result cannot be told apart from a failure.
                return CryptoAgent.GetType().InvokeMember("DecryptMsgCMSEnvelopeEx", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, "SM2" }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "DORTENIA数据解密异常：" + ex.Message + Environment.NewLine
                                     + "DORTENIA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        //获取页面签名控件JS模式
        public override StringBuilder EpClientJS()
        {
            // Builds page script that adds methods to EpCaObj.prototype. Each method calls a page
            // object found by id through $$ and reports errors through ThrowEx.
            StringBuilder strFunction = new StringBuilder();
            // Both branches define the same functions. The non-custom branch also copies results
            // into page fields.
            if (UseCustomLayOut)
            {
                // istrue and istrue1 are page-level copies of the Istrue/Istrue1 caching, so
                // SignInit and EncryInit select a certificate only once per page.
                strFunction.AppendLine("var istrue =false;var istrue1='';");
                // SignInit raises ThrowEx when SelectCertificate still returns false, so later
                // calls try again instead of caching the failure.
                strFunction.AppendLine("function SignInit(){if(!istrue){istrue=$$('CryptoAgent').SelectCertificate('','','');if(!istrue){ThrowEx('初始化签名证书失败！！');}}}");
                strFunction.AppendLine("function EncryInit(){if(istrue1==''){istrue1=$$('CryptoAgent').SelectEncryptCertificate('','','');if(istrue1==''){ThrowEx('初始化加密证书失败！！');}}}");
                // InitClientCert sets the same CSP name as CertInit before selecting. Any
                // exception, such as a missing object, is reported with the browser/driver
                // message.
                strFunction.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ $$('CryptoAgent').SetSM2CSPName('USBKey SKF CSP For XS Provider'); SignInit();return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                strFunction.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ return $$('CryptoAgent').GetSignCertInfo('SerialNumber');}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                // Uses the same '@' split as GetCertUnitName, so a CN without '@' yields undefined
                // here rather than an error.
                strFunction.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var cn = $$('CryptoAgent').GetSignCertInfo('SubjectCN');return cn.split('@')[1];}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                strFunction.AppendLine("EpCaObj.prototype.SignCert = function () {try{return $$('CryptoAgent').GetSignCertInfo('CertContent');}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                strFunction.AppendLine("EpCaObj.prototype.EncCert = function () {try{EncryInit();return $$('CryptoAgent').GetEncryptCertInfo('CertContent');}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                // DeviceNum and QianZhangInfo use the JSAx object rather than CryptoAgent.
                // ReadSerial is passed the fixed argument 4.
                strFunction.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{return $$('JSAx').ReadSerial(4);}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                strFunction.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                strFunction.AppendLine("EpCaObj.prototype.QianZhangInfo =  function () {try{ return $$('JSAx').ReadSealInfo();}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                strFunction.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ return $$('CryptoAgent').GetSignCertInfo(\"CertTimeTo\");}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                strFunction.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('pObj').ReadSealInfo(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // Signs with the same "SHA-1" and false arguments as the server-side SignData,
                // after SignInit.
                strFunction.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ SignInit(); return $$('CryptoAgent').SignMsgPKCS7(OrgData, 'SHA-1', false);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                strFunction.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('CryptoAgent').VerifyMsgSignaturePKCS7Detached(SinInfo, 'SM2', OrgData);}catch(ex){ThrowEx('数据验签出现异常!');}}");
                strFunction.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ SignInit();return $$('CryptoAgent').SignFilePKCS7Detached(FilePath, 'SHA-1');}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                strFunction.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{return $$('CryptoAgent').VerifyFileSignaturePKCS7Detached(SignInfo, 'SM2', FilePath);}catch(ex){ThrowEx('文件验签出现异常!');}}");
                strFunction.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ EncryInit();return $$('CryptoAgent').EncryptMsgCMSEnvelopeEx(OrgData,'RC4');}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                // Decrypt appends ex.description to the message it reports.
                strFunction.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('CryptoAgent').DecryptMsgCMSEnvelopeEx(JiaMiData, 'SM2');}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                strFunction.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return $$('CryptoAgent').GetSignCertInfo('IssuerDN');}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                // CheckPin calls CheckUserPin on the iWebOA object with the fixed first argument
                // 19 and the same CSP name used in InitClientCert.
                strFunction.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(19, pwd, 'USBKey SKF CSP For XS Provider');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
                strFunction.AppendLine("EpCaObj.prototype.GetLocalSignature = function(rtn){ return $$('JSAx').XSReadLineTime(rtn); };");
            }
            else
            {
                // This branch writes each result into an input whose id is the literal text
                // "[PID]" followed by a suffix such as SN, CN, PublicKey, EPublicKey, DeviceNum,
                // CK, QZ or YXQ.
                strFunction.AppendLine("var istrue =false;var istrue1='';");
                strFunction.AppendLine("function SignInit(){if(!istrue){istrue=$$('CryptoAgent').SelectCertificate('','','');if(!istrue){ThrowEx('初始化签名证书失败！！');}}}");
                strFunction.AppendLine("function EncryInit(){if(istrue1==''){istrue1=$$('CryptoAgent').SelectEncryptCertificate('','','');if(istrue1==''){ThrowEx('初始化加密证书失败！！');}}}");
                strFunction.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ $$('CryptoAgent').SetSM2CSPName('USBKey SKF CSP For XS Provider'); SignInit();return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                strFunction.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('SerialNumber'); $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                strFunction.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var cn = $$('CryptoAgent').GetSignCertInfo('SubjectCN');cn= cn.split('@')[1]; $$('[PID]CN').value=cn;return cn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                strFunction.AppendLine("EpCaObj.prototype.SignCert = function () {try{var rtn1 = $$('CryptoAgent').GetSignCertInfo('CertContent');$$('[PID]PublicKey').value = rtn1;return rtn1;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                strFunction.AppendLine("EpCaObj.prototype.EncCert = function () {try{EncryInit();var rtn2 = $$('CryptoAgent').GetEncryptCertInfo('CertContent'); $$('[PID]EPublicKey').value=rtn2;return rtn2;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                strFunction.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var rtn3 =$$('JSAx').ReadSerial(4); $$('[PID]DeviceNum').value=rtn3; return rtn3;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                // The subject key identifier is always the empty string, and the same empty value
                // is written to the [PID]CK field.
                strFunction.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('[PID]CK').value=''; return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                strFunction.AppendLine("EpCaObj.prototype.QianZhangInfo =  function () {try{ var rtn4 = $$('JSAx').ReadSealInfo();$$('[PID]QZ').value=rtn4; return rtn4;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                strFunction.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn5 = $$('CryptoAgent').GetSignCertInfo(\"CertTimeTo\");$$('[PID]YXQ').value=rtn5;return rtn5; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                strFunction.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('pObj').ReadSealInfo(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // Stores the original text in [PID]OrgData before signing and the resulting
                // signature in [PID]DS.
                strFunction.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData;SignInit(); var rtn6 = $$('CryptoAgent').SignMsgPKCS7(OrgData, 'SHA-1', false);$$('[PID]DS').value=rtn6; return rtn6;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                strFunction.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('CryptoAgent').VerifyMsgSignaturePKCS7Detached(SinInfo, 'SM2', OrgData);}catch(ex){ThrowEx('数据验签出现异常!');}}");
                strFunction.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ SignInit();return $$('CryptoAgent').SignFilePKCS7Detached(FilePath, 'SHA-1');}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                strFunction.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{return $$('CryptoAgent').VerifyFileSignaturePKCS7Detached(SignInfo, 'SM2', FilePath);}catch(ex){ThrowEx('文件验签出现异常!');}}");
                strFunction.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ EncryInit();return $$('CryptoAgent').EncryptMsgCMSEnvelopeEx(OrgData,'RC4');}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                strFunction.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('CryptoAgent').DecryptMsgCMSEnvelopeEx(JiaMiData, 'SM2');}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                strFunction.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return $$('CryptoAgent').GetSignCertInfo('IssuerDN');}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                strFunction.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(19, pwd, 'USBKey SKF CSP For XS Provider');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
                strFunction.AppendLine("EpCaObj.prototype.GetLocalSignature = function(rtn){ return $$('JSAx').XSReadLineTime(rtn); };");
            }
            return strFunction;
        }

        //获取页面签名控件对象
        public override StringBuilder EpClientObj()
        {
            StringBuilder strObject = new StringBuilder();
            // Both objects are zero-sized. Their ids, CryptoAgent and JSAx, are the names the
            // script from EpClientJS looks up, and this classid matches the CLSID used in CAInit.
            strObject.AppendLine("<object classid='clsid:111F41A3-6D87-406C-941E-0275B5BFEBB9' width='0' height='0' id='CryptoAgent' ></object>");
            strObject.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='JSAx' ></object>");
            return strObject;
        }

        //获取页面签名控件AXD方式启用名称
        public override string EpClientAxdName()
        {
            // An empty name is returned, so the AXD loading mode gets no name from this driver.
            return "";
        }

        //获取页面签名控件为JS方法动态生成签名的属性
        public override string ZhengShuType()
        {
            // Constant attribute value reported to the framework for script-generated signing.
            return "2";
        }

        //获取页面签名控件对象
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder, so this mode adds no script for this driver.
            return new StringBuilder();
        }

        #endregion

        #region 能力接口

        //校验数字证书口令接口
        public override int CheckUserPin(string strPwd)
        {
            // Returns 2 for every password without calling the component.
            return 2;
        }

        //业务系统自动识别数字证书ID接口
        public override int GetCerType()
        {
            //在使用自动识别时，返回当前实现类的单位ID
            //CAType返回值编号 用于能力中兼容控制
            return 1; //国定单位ID，测试1
        }

        /// <summary>
        /// Returns a fixed sample for signing checks: three base64 strings stored under the labels
        /// for original data, public key and signature value. A new dictionary is built on each
        /// call.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> kvp = new Dictionary<string, string>();
            // The original-data entry is paired with the certificate and the signature on the next
            // two lines, and the three values are only meaningful together.
            kvp.Add("数据原文", "MQ==");
            kvp.Add("数据公钥", "MIIEmjCCBD2gAwIBAgIIaeIAOQAClKowDAYIKoEcz1UBg3UFADCBkjELMAkGA1UEBhMCQ04xEjAQBgNVBAgMCea5luWNl+ecgTESMBAGA1UEBwwJ6ZW/5rKZ5biCMTYwNAYDVQQKDC3muZbljZfnnIHmlbDlrZforqTor4HmnI3liqHkuK3lv4PmnInpmZDlhazlj7gxDjAMBgNVBAsMBUhVTkNBMRMwEQYDVQQDDApIVU5BTkNBU00yMB4XDTE3MDIwNzE2MDAwMFoXDTE4MDIwODE1NTk1OVowgbsxETAPBgNVBAEMCDMyMDU4Mi0xMRswGQYDVQQMDBI5MTQzMDAwMDE4Mzc2MzIwMDExCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnmuZbljZfnnIExDzANBgNVBAoMBua1i+ivlTEPMA0GA1UECwwG5rWL6K+VMR8wHQYDVQQqDBbmtYvor5XnlKjmi5vmoIfku6PnkIZBMSUwIwYDVQQDDBzmtYvor5XnlKjmi5vmoIfku6PnkIZBMzM3NDM5MFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEQfDsgm5kz6m06zudrwyDmP40WL+1SGBhCCOOSNtJ/WuI9e5krmxWM/m8G3uX+fID7BP0LZLgW4peBi/QjwW2lKOCAk4wggJKMAwGA1UdEwQFMAMBAQAwHQYDVR0lBBYwFAYIKwYBBQUHAwIGCCsGAQUFBwMEMAsGA1UdDwQEAwIAwDARBglghkgBhvhCAQEEBAMCAIAwEgYGKoEcCwcDBAgzMjA1ODItMTAfBgNVHSMEGDAWgBQURKJyObq6dUjvB3QA3TUH16eDaTCB4AYDVR0fBIHYMIHVMIHSoIHPoIHMhoGWbGRhcDovLzYxLjE4Ny4xMTUuMTcyOjM4OS9DTj1IVU5BTkNBU00yLENOPUhVTkFOQ0FTTTIsIE9VPUNSTERpc3RyaWJ1dGVQb2ludHMsIG89SFVOQ0E/Y2VydGlmaWNhdGVSZXZvY2F0aW9uTGlzdD9iYXNlP29iamVjdGNsYXNzPWNSTERpc3RyaWJ1dGlvblBvaW50hjFsZGFwOi8vNjEuMTg3LjExNS4xNzI6Mzg5L2Rvd25sb2FkL0hVTkFOQ0FTTTIuY3JsMIHDBggrBgEFBQcBAQSBtjCBszCBlAYIKwYBBQUHMAKGgYdsZGFwOi8vNjEuMTg3LjExNS4xNzI6Mzg5L0NOPUhVTkFOQ0FTTTIsQ049SFVOQU5DQVNNMiwgT1U9Y0FDZXJ0aWZpY2F0ZXMsIG89SFVOQ0E/Y0FDZXJ0aWZpY2F0ZT9iYXNlP29iamVjdENsYXNzPWNlcnRpZmljYXRpb25BdXRob3JpdHkwGgYIKwYBBQUHMAKGDkhVTkFOQ0FTTTIuY2VyMB0GA1UdDgQWBBTTNCB3CeoBhvqftuwUEUaiVZ8Y7zAMBggqgRzPVQGDdQUAA0kAMEYCIQCOulAs+M+mPWUP8yl/VQyzlByDlgDCZy/QPJeP9qgcBQIhAOf6XU7l0xtAWde//BT7w9OAs9gDpRglHf3mdZwaODF4");
            // Signature value stored as base64 text alongside the certificate above. This method
            // does not verify it against the certificate.
            kvp.Add("数据签名值", "MEYCIQDk0D7XML4VaPUgD9lPowEK24AZ5ubUbPlTKsgx8YbPVgIhAJUwSPkbnVe08yJ5Jvo9K8kX1fW/3Yjnmz/6pGA1eNeb");
            return kvp;
        }

        #endregion

    }
}
