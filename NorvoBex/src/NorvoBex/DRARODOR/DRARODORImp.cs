/*
 * Adapts a certificate driver to the CommonCA contract. The driver is a COM object created from a
 * CLSID and called only through late-bound InvokeMember. The adapter selects signing and
 * encryption certificates, reads certificate fields, makes and checks attached PKCS#7 signatures,
 * and builds and opens CMS envelopes. CAInit must run first because it creates the shared
 * CryptoAgent that most methods dereference. CertInit then caches the selection results in Istrue
 * and Istrue1 and the algorithm types in SignCertType and EncryCertType, and CAClose clears them.
 * Most failures are logged and turned into "", "0" or 0, while the device-number readers rethrow;
 * EpClientObj and EpClientJS emit the browser-side object tags and script that repeat the same
 * driver calls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using AxOCXTOCHENLib;

namespace NorvoBex.DRARODOR
{
    /// <summary>
    /// SDBZCA封装
    /// </summary>
    class DRARODORImp : CommonCA
    {
        /// <summary>
        /// 判断是否是签名证书并且校验密码
        /// </summary>
        private bool Istrue = false;
        /// <summary>
        /// 判断是否是签名证书并且校验密码
        /// </summary>
        private string Istrue1 = "";
        /// <summary>
        /// 是否已创建证书对象
        /// </summary>
        private object CryptoAgent = null;
        /// <summary>
        /// 证书驱动编号
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            // Fixed identifier reported for this driver through the CommonCA contract; nothing in
            // this class derives or checks it.
            return 180;
        }

        /// <summary>
        /// 获取证书标志ID
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        /// <summary>
        /// Two empty entries, so GetProgID returns a two-element array of empty strings; the driver
        /// class is located by CLSID in CAInit and CheckUserPin, not by ProgID.
        /// </summary>
        private string[] ProgIDS = { "", "" };

        /// <summary>
        /// 证书标准库初始化
        /// </summary>
        /// <param name="CAType">证书标志</param>
        /// <returns>0失败 1成功</returns>
        public override int CAInit(int CAType)
        {
            // Clearing both selection results before creating the agent means the next CertInit
            // reselects the signing and encryption certificates on the new object instead of
            // trusting results obtained from a previous one.
            try
            {
                Istrue = false;//每次调用都重置为false
                Istrue1 = "";
                // The same CLSID appears in CheckUserPin and in the object tag from EpClientObj,
                // so server and page talk to the same driver class and all three places must
                // change together.
                Type objToAce = Type.GetTypeFromCLSID(new Guid("88BE7301-91C1-4DD7-9705-44C782273E07"));
                // CryptoAgent is typed as object, so method names and argument counts are checked
                // only at run time; a wrong name or signature surfaces as an exception in the
                // calling method's catch block.
                CryptoAgent = Activator.CreateInstance(objToAce);
                // Success only means the agent exists; no certificate is selected until CertInit
                // or a method that selects one runs.
                return 1;
            }
            catch (Exception ex)
            {
                // If the class is not registered or cannot be created, CryptoAgent keeps its
                // earlier value (null before the first init or after CAClose) and 0 is returned.
                WriteLog(LogLevel.Error, "SDBZCA驱动初始化异常：" + ex.Message + System.Environment.NewLine + "SDBZCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 关闭证书驱动
        /// </summary>
        //不一定会被执行。
        public override void CAClose()
        {
            // With the agent cleared, a later call to a method that uses it throws
            // NullReferenceException inside its try and returns that method's failure value, until
            // CAInit or CheckUserPin creates a new one.
            CryptoAgent = null;
            Istrue = false;
            Istrue1 = "";
        }

        /// <summary>
        /// 证书初始化
        /// </summary>
        /// <param name="CertType">证书算法类型  0：RSA 1：SM2</param>
        /// <param name="szSignCert">签名证书公钥  ""表示使用UKey签名</param>
        /// <param name="szEncCert">加密证书公钥   ""表示使用Ukey加密</param>
        /// <returns>0失败 1成功</returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Signing selection runs only while Istrue is false, so after one success repeated
                // CertInit calls skip the driver; a failed selection is simply retried on the next
                // call.
                if (!Istrue)
                {
                    // Convert.ToBoolean coerces the driver's return; a value it cannot convert
                    // throws and CertInit returns 0.
                    Istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }));//传空表示签名
                    //获取证书算法类型  (0) 证书算法为 RSA 算法【RSA】  (1) 证书算法为 SM2 算法【SM2】
                    SignCertType = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertType" }).ToString();
                }
                // Encryption selection is cached by string rather than bool: an empty result
                // leaves Istrue1 empty, so the selection is tried again next time.
                if (string.IsNullOrEmpty(Istrue1))
                {
                    Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }).ToString();//传空表示签名
                    //获取证书算法类型  (0) 证书算法为 RSA 算法【RSA】  (1) 证书算法为 SM2 算法【SM2】
                    EncryCertType = CryptoAgent.GetType().InvokeMember("GetEncryptCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertType" }).ToString();
                }
                // Only the signing selection decides the result: with Istrue true and Istrue1
                // still "" after a failed encryption selection, CertInit still returns 1.
                return Istrue ? 1 : 0;
            }
            catch (Exception ex)
            {
                // This also covers calls made before CAInit, where the null agent throws and 0 is
                // returned.
                WriteLog(LogLevel.Error, "SDBZCA证书初始化异常：" + ex.Message + System.Environment.NewLine + "SDBZCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// Algorithm type strings read from the driver; CertInit, DataVerify and GetDecryptSK
        /// refresh them and pass them back to the driver's verify and decrypt calls.
        /// </summary>
        string SignCertType = "";
        string EncryCertType = "";

        /// <summary>
        /// 获取证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                //获取证书序列号
                object oCertSN = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "SerialNumber" });

                // An empty serial gives "", and a null result from the driver throws on ToString
                // and also ends as "" through the catch.
                if (!string.IsNullOrEmpty(oCertSN.ToString()))
                {
                    return oCertSN.ToString();
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SDBZCA证书获取序列号异常：" + ex.Message + System.Environment.NewLine + "SDBZCA错误堆栈为：" + ex.StackTrace);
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
                //获取签名证书CN。
                string CN = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "SubjectCN" }).ToString();
                // A CN without '@' is returned whole; otherwise the second '@'-separated piece is
                // returned, e.g. "A@B@C" gives "B" and "A@" gives "".
                if (!CN.Contains("@"))
                {
                    return CN;
                }
                //获取 “@” 符号后的简称（机构简码）
                return CN.Split('@')[1];
            }
            catch (Exception ex)
            {
                // A null CN from the driver throws on ToString or Contains and is reported here as
                // "".
                WriteLog(LogLevel.Error, "SDBZCA证书获取单位名称异常：" + ex.Message + System.Environment.NewLine + "SDBZCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书有效期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                // The value is passed through as the driver formats it; no date parsing or
                // validation happens here.
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertTimeOut" }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SDBZCA证书获取证书有效期异常：" + ex.Message + System.Environment.NewLine + "SDBZCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        ///获取证书颁发者DN
        /// </summary>
        /// <param name="WhichDN">着什么样的  1：DN 2：颁发者DN</param>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // The result is the IssuerDN field of the currently selected signing certificate.
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "IssuerDN" }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SDBZCA证书获取证书颁发者异常：" + ex.Message + System.Environment.NewLine + "SDBZCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取用户签名证书
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                // The signing certificate as the driver encodes it; the page script's SignCert
                // writes the same field into the page.
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertContent" }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SDBZCA证书获取签名证书公钥异常：" + ex.Message + System.Environment.NewLine + "SDBZCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 数据签名
        /// </summary>
        /// <param name="strData">签名数据</param>
        /// <param name="nDigest">摘要算法 1：MD5 2：SHA</param>
        /// <returns></returns>
        public override string SignData(string strData, short nDigest)
        {
            // The signing certificate is reselected on every call and Istrue is overwritten, so
            // signing works without CertInit, but CryptoAgent must already exist.
            try
            {
                //选择证书 
                //无参时是弹出选择框，有签名证书时，直接选定。否则弹出证书选择框让用户选择。
                Istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }));

                //计算 PKCS#7 签名值（原文）
                //参数 1（必填）：签名数据
                //参数 2（可选）：摘要算法 MD2、MD5、SHA-1、SM3、SHA-256、SHA-384、SHA-512  参数为空表示根据证书信息自动选择（支持国密）
                //参数 3（可选）：(false：分离式签名 true：附加原文)  该参数为空  表示附加原文
                return CryptoAgent.GetType().InvokeMember("SignMsgPKCS7", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, "SHA-1", true }).ToString();
            }
            catch (Exception ex)
            {
                // The original data is written into the error log entry, and "" is returned as the
                // failure value.
                WriteLog(LogLevel.Error, "SDBZCA签名异常：" + ex.Message + System.Environment.NewLine + "SDBZCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// 验证数据签名
        /// </summary>
        /// <param name="strOrgData">验签原文</param>
        /// <param name="strCer">验签签名证书公钥证书</param>
        /// <param name="StrDs">签名值</param>
        /// <param name="nDigest">摘要算法</param>
        /// <param name="strAddress">验证服务器IP</param>
        /// <param name="intPort">验证服务器端口号</param>
        /// <param name="intSerVerify">服务器验证</param>
        /// <returns></returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            // The algorithm type passed to the verifier is read from the locally selected signing
            // certificate and stored in SignCertType.
            try
            {
                //获取证书算法类型  (0) 证书算法为 RSA 算法【RSA】  (1) 证书算法为 SM2 算法【SM2】
                SignCertType = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertType" }).ToString();

                //校验 PKCS#7 签名值
                if (Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("VerifyMsgSignaturePKCS7Attached", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { StrDs, SignCertType })))
                {
                    // The result is returned as the text "1" or "0" to fit the string return type.
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception ex)
            {
                // Driver errors also give "0", so callers cannot tell a rejected signature from a
                // failed call except through the log.
                WriteLog(LogLevel.Error, "SDBZCA验签异常：" + ex.Message + System.Environment.NewLine + "SDBZCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// 验业务签名
        /// </summary>
        /// <param name="OrgDate">原文</param>
        /// <param name="Cer">公钥证书</param>
        /// <param name="Ds">签名值</param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // Returns "0" for any input without touching the agent.
            return "0";
        }

        /// <summary>
        /// 获取用户加密证书
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // No selection is made here, so the result depends on an encryption certificate
                // chosen earlier by CertInit, GetEncryptSK or GetDecryptSK.
                return CryptoAgent.GetType().InvokeMember("GetEncryptCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertContent" }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SDBZCA证书获取加密证书公钥异常：" + ex.Message + System.Environment.NewLine + "SDBZCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 数字信封加密
        /// </summary>
        /// <param name="strData">加密数据</param>
        /// <param name="strCertPath">加密证书  为""时表示默认操作</param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string rs;
            string secretKey;

            // File.Exists is false for null, empty or missing paths, so each of these falls
            // through to the certificate on the device.
            if (File.Exists(strCertPath))//允许使用软证书公钥加密
            {
                ShowLog("\tSDBZCA使用软证书加密");

                // The PEM header, footer and line breaks are stripped so certContent is the bare
                // Base64 body, e.g. "-----BEGIN CERTIFICATE-----\r\nMIIC...\r\n-----END
                // CERTIFICATE-----" becomes "MIIC...", which is both imported below and passed to
                // the driver.
                string certContent = File.ReadAllText(strCertPath);
                certContent = certContent.Replace("-----BEGIN CERTIFICATE-----", "");
                certContent = certContent.Replace("-----END CERTIFICATE-----", "");
                certContent = certContent.Replace("\r", "");
                certContent = certContent.Replace("\n", "");

                try
                {
                    // The certificate is parsed only to read its Subject, which chooses the
                    // algorithm type passed to the driver.
                    System.Security.Cryptography.X509Certificates.X509Certificate2 cert2 = new System.Security.Cryptography.X509Certificates.X509Certificate2();
                    // Import is given the Base64 text as bytes and relies on accepting
                    // Base64-encoded certificate data; a malformed file makes it throw and the
                    // method return "".
                    byte[] objCertContentBase64 = System.Text.Encoding.UTF8.GetBytes(certContent);
                    cert2.Import(objCertContentBase64);
                    string CertSubject = cert2.Subject;
                    // A subject containing this marker text is treated as SM2 and any other
                    // subject as RSA.
                    if (CertSubject.Contains("CFCA"))
                    {
                        CertSubject = "SM2";
                    }
                    else
                    {
                        CertSubject = "RSA";
                    }
                    // Binding the file's certificate stores its result in Istrue1, so a later
                    // CertInit skips encryption selection while Istrue1 is non-empty.
                    Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate_ByCert", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { certContent, CertSubject }).ToString();
                    // The envelope is built with "RC4" as the symmetric algorithm, the same value
                    // used in the device branch and in the page script's Encrypt.
                    secretKey = CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, "RC4" }).ToString();
                }
                catch (Exception ex)
                {
                    // Failures are logged and give "" instead of throwing.
                    WriteLog(LogLevel.Error, "SDBZCA证书公钥加密异常：" + ex.Message + System.Environment.NewLine + "SDBZCA错误堆栈为：" + ex.StackTrace);
                    secretKey = "";
                }
            }
            else
            {
                // Without a readable certificate file, the device's encryption certificate is
                // reselected on every call.
                ShowLog("\tSDBZCA使用CA锁加密");
                try
                {
                    Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }).ToString();//传空表示签名
                    secretKey = CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, "RC4" }).ToString();//“明文”必须是string，不能是Boolean等非字符类型，否则会导致异常
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "SDBZCA读Key加密异常：" + ex.Message + System.Environment.NewLine + "SDBZCA错误堆栈为：" + ex.StackTrace);
                    secretKey = "";
                }
            }
            // secretKey is assigned in both try and catch of each branch, so it is always set
            // here; "" means encryption failed.
            rs = secretKey;
            return rs;
        }

        /// <summary>
        /// 数字信封解密
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // The encryption certificate is reselected and EncryCertType refreshed on every
                // call, so the type passed to decryption matches the private key actually
                // selected.
                Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }).ToString();
                //获取证书算法类型  (0) 证书算法为 RSA 算法【RSA】  (1) 证书算法为 SM2 算法【SM2】
                EncryCertType = CryptoAgent.GetType().InvokeMember("GetEncryptCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertType" }).ToString();

                //“EncryCertType”必须是“RSA”和“SM2”类型，否则会导致异常
                return CryptoAgent.GetType().InvokeMember("DecryptMsgCMSEnvelopeEx", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, EncryCertType }).ToString();
            }
            catch (Exception ex)
            {
                // Failures are logged and give "", which callers must treat as a failed
                // decryption.
                WriteLog(LogLevel.Error, "SDBZCA数据解密异常：" + ex.Message + System.Environment.NewLine + "SDBZCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 返回JS方法中，调用此驱动的相关代码
        /// </summary>
        /// <returns>1 代表成功</returns>
        public override StringBuilder EpClientJS()
        {
            // Each appended line defines a helper or an EpCaObj.prototype method; they reach the
            // page objects through $$ by the ids 'CryptoAgent' and 'Ax' from EpClientObj, and
            // CheckPin also uses 'iWebOA', which is not among those tags.
            StringBuilder sbBody = new StringBuilder();
            // Both keys are concatenated into a script literal; a missing setting adds nothing in
            // C# concatenation, so with both missing the script sees licensekey == '' and skips
            // XSAddAboutLicense.
            string licensekeyp = System.Configuration.ConfigurationManager.AppSettings["SDBZLicenseKey"];
            string licensekeyz = System.Configuration.ConfigurationManager.AppSettings["SDZZLicenseKey"];
            // These page globals mirror Istrue, Istrue1, SignCertType and EncryCertType, and DN
            // holds the issuer DN read by CheckPin.
            sbBody.AppendLine("var istrue = false;var istrue1= ''; var SignCertType=''; var EncryCertType='';var DN = '';");

            // 初始化证书
            sbBody.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ SignInit();return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // SignInit and EncryInit report a failed selection through ThrowEx, so each prototype
            // method that calls them ends in its own catch and error message.
            sbBody.AppendLine("function SignInit(){istrue=$$('CryptoAgent').SelectCertificate('','','');if(!istrue){ThrowEx('初始化签名证书失败！！');}}");
            // Element ids in these functions carry the literal '[PID]' prefix exactly as written
            // here; the script itself does not replace it.
            sbBody.AppendLine("function EncryInit(){istrue1=$$('CryptoAgent').SelectEncryptCertificate('','','');if(istrue1==''){ThrowEx('初始化加密证书失败！！');}}");
            // 获取证书序列号
            sbBody.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('SerialNumber'); $$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // 获取颁发给
            sbBody.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var cn = $$('CryptoAgent').GetSignCertInfo('SubjectCN');if(cn.indexOf('@') == -1){$$('[PID]CN').value=cn; return cn;} var rtn = cn.split('@')[1];$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者名称出现异常，请检查锁是否插好!');}}");
            // 获取签名公钥
            sbBody.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('CertContent');$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
            // 获取加密证书
            sbBody.AppendLine("EpCaObj.prototype.EncCert = function () {try{ EncryInit();var rtn = $$('CryptoAgent').GetEncryptCertInfo('CertContent'); $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // 读取设备唯一标识码
            sbBody.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var licensekey = '" + licensekeyp + licensekeyz + "';if(licensekey!='null' && licensekey!='') $$('Ax').XSAddAboutLicense(licensekey); var rtn= $$('Ax').ReadSerial(4);$$('[PID]DeviceNum').value=rtn;return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            // 获取签名证书的使用者密钥标识符
            sbBody.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('[PID]CK').value='';return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            // 读取签章信息
            sbBody.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{var licensekey = '" + licensekeyp + licensekeyz + "';if(licensekey!='null' && licensekey!='') $$('Ax').XSAddAboutLicense(licensekey); var rtn= $$('Ax').ReadSealInfo();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            // 读取签证书有效期
            sbBody.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('CertTimeOut');$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // 获取原文签名
            sbBody.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; SignInit(); var rtn = $$('CryptoAgent').SignMsgPKCS7(OrgData, 'SHA-1', true); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // 验证签名数据
            sbBody.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{SignInit();SignCertType = $$('CryptoAgent').GetSignCertInfo('CertType');return $$('CryptoAgent').VerifyMsgSignaturePKCS7Attached(SinInfo,SignCertType);}catch(ex){ThrowEx('数据验签出现异常!'+$$('CryptoAgent').GetLastErrorDesc());}}");
            // Same steps as the device branch of GetEncryptSK: reselect the encryption
            // certificate, then build an RC4 envelope; errors append the driver's GetLastErrorDesc
            // text.
            sbBody.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ EncryInit();return $$('CryptoAgent').EncryptMsgCMSEnvelopeEx(OrgData,'RC4');}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!'+ $$('CryptoAgent').GetLastErrorDesc());}}");
            // 数字信封解密
            sbBody.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ EncryInit();EncryCertType = $$('CryptoAgent').GetEncryptCertInfo('CertType');return $$('CryptoAgent').DecryptMsgCMSEnvelopeEx(JiaMiData,EncryCertType);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+$$('CryptoAgent').GetLastErrorDesc());}}");
            // Decrypt1 selects the signing certificate and signs the fixed text '1', discarding
            // the signature, before following the same steps as Decrypt.
            sbBody.AppendLine("EpCaObj.prototype.Decrypt1 = function (JiaMiData) {try{ SignInit(); $$('CryptoAgent').SignMsgPKCS7('1', 'SHA-1', true);EncryInit();EncryCertType = $$('CryptoAgent').GetEncryptCertInfo('CertType');return $$('CryptoAgent').DecryptMsgCMSEnvelopeEx(JiaMiData,EncryCertType);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+$$('CryptoAgent').GetLastErrorDesc());}}");
            // Bfjg has no try/catch, so driver errors reach the page caller directly instead of
            // going through ThrowEx.
            sbBody.AppendLine("EpCaObj.prototype.Bfjg = function () {return $$('CryptoAgent').GetSignCertInfo('IssuerDN');}");
            //UKEY页面口令缓存
            sbBody.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {try{ SignInit();DN =$$('CryptoAgent').GetSignCertInfo('IssuerDN');if(DN.indexOf('CFCA') == -1){return $$('iWebOA').CheckUserPin(16, pwd, 'HSIC SKF CSP For HD Provider');}else{return $$('iWebOA').CheckUserPin(4, pwd, 'CFCA FOR UKEY CSP v1.1.0');}}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            // Nothing is cached; each call rereads configuration and rebuilds the whole script.
            return sbBody;
        }

        /// <summary>
        /// 返回JS方法中，调用此驱动的object标签
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            // The tags are zero-sized and carry the ids the script looks up; the first CLSID is
            // the one CAInit creates on the server side.
            StringBuilder sbBody = new StringBuilder();
            //证书驱动对象标签
            sbBody.AppendLine("<object classid='clsid:88BE7301-91C1-4DD7-9705-44C782273E07' width='0' height='0' id='CryptoAgent' ></object>");
            //设备接口驱动对象标签
            sbBody.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' width='0' height='0' id='Ax' ></object>");
            return sbBody;
        }

        /// <summary>
        /// 返回需动态创建的dom元素
        /// </summary>
        /// <returns></returns>
        public override String EpClientAxdName()
        {
            // No extra DOM elements are needed, so the name is empty.
            return "";
        }

        /// <summary>
        /// 返回JavaScrip方法中调用此驱动的代码
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            // No script is provided for this variant; callers get an empty builder.
            return new StringBuilder();
        }

        /// <summary>
        /// 证书类型
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            // Fixed type code for this driver; it is not read from the certificate.
            return "2";
        }

        /// <summary>
        /// 证书密码校验
        /// </summary>
        /// <param name="strPwd">证书密码</param>
        /// <returns>1 代表成功</returns>
        public override int CheckUserPin(string strPwd)
        {
            // The form exists only to host the PIN control; it is never shown and is closed in
            // finally.
            AxIWEBOALib.AxDocEdit axdocedit1 = null; Form fm = null;
            try
            {
                axdocedit1 = new AxIWEBOALib.AxDocEdit();//此控件用于国内证书密码初始化
                fm = new Form();
                ((System.ComponentModel.ISupportInitialize)(axdocedit1)).BeginInit();
                // The control is placed in a container between BeginInit and EndInit before any of
                // its methods are called.
                fm.Controls.Add(axdocedit1);
                ((System.ComponentModel.ISupportInitialize)(axdocedit1)).EndInit();

                Type objToAce = Type.GetTypeFromCLSID(new Guid("88BE7301-91C1-4DD7-9705-44C782273E07"));
                // CheckUserPin replaces CryptoAgent with a fresh instance, so it works without
                // CAInit, and later methods use this new agent.
                CryptoAgent = Activator.CreateInstance(objToAce);
                //选择证书 
                //无参时是弹出选择框，有签名证书时，直接选定。否则弹出证书选择框让用户选择。
                Istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }));
                //获取签名证书信息
                string issuerDn = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "IssuerDN" }).ToString();
                //CFCA
                if (issuerDn.Contains("CFCA"))
                {
                    // Only a control result of exactly 1 counts as success; any other value
                    // becomes 0.
                    return axdocedit1.CheckUserPin(4, strPwd, "CFCA FOR UKEY CSP v1.1.0") == 1 ? 1 : 0;
                }
                // Issuers without the marker text use provider type 16 and the other provider
                // name; the page script's CheckPin makes the same split.
                return axdocedit1.CheckUserPin(16, strPwd, "HSIC SKF CSP For HD Provider") == 1 ? 1 : 0;
            }
            catch (Exception ex)
            {
                // Exceptions return 2, distinct from 0 for a rejected PIN, so callers can tell a
                // driver failure from a wrong password.
                WriteLog(LogLevel.Error, "SDBZCA驱动密码校验失败：" + ex.Message + System.Environment.NewLine + "SDBZCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
            finally
            {
                // Runs on every path, including both returns above, so the form and control are
                // released whatever the outcome.
                if (fm != null)
                {
                    fm.Close();
                }
                if (axdocedit1 != null)
                {
                    axdocedit1.Dispose();
                }
            }
        }

        /// <summary>
        /// 获取设备唯一标识
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            AxOCXTOCHENLib.AxOcxToChen axocx1 = null;
            Form fm = null;
            try
            {
                axocx1 = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(axocx1)).BeginInit();
                fm = new Form();
                fm.Controls.Add(axocx1);
                ((System.ComponentModel.ISupportInitialize)(axocx1)).EndInit();
                // The argument 4 is the same value the page script's DeviceNum passes to
                // ReadSerial.
                string retstr = axocx1.ReadSerial(4);
                axocx1.Dispose();
                // A null serial is normalized to "", so callers get a string whenever no exception
                // occurs.
                if (retstr == null)
                {
                    retstr = "";
                }
                return retstr;
            }
            catch (Exception ex)
            {
                // Unlike most methods here, read failures are logged and then rethrown, so callers
                // must handle the exception.
                WriteLog(LogLevel.Error, "SDBZCA读取硬件介质号异常：" + ex.Message + System.Environment.NewLine + "SDBZCA错误堆栈为：" + ex.StackTrace);
                throw ex;
            }
            finally
            {
                // Closes the form and disposes the control on every path, including the rethrow.
                if (fm != null)
                {
                    fm.Close();
                }
                if (axocx1 != null)
                {
                    axocx1.Dispose();
                }
            }
        }

        /// <summary>
        /// 带弹框许可获取设备唯一标识
        /// </summary>
        /// <param name="lic"></param>
        /// <returns></returns>
        public override string GetDeviceNumWithLic(string lic)
        {
            AxOCXTOCHENLib.AxOcxToChen axocx1 = null;
            try
            {
                axocx1 = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(axocx1)).BeginInit();
                System.Windows.Forms.Form fm = new System.Windows.Forms.Form();
                fm.Controls.Add(axocx1);
                ((System.ComponentModel.ISupportInitialize)(axocx1)).EndInit();
                // The license is registered before ReadSerial, the same order the page script's
                // DeviceNum uses with the configured keys.
                axocx1.XSAddAboutLicense(lic);
                string retstr = axocx1.ReadSerial(4);
                axocx1.Dispose();
                // A null serial is normalized to "", as in GetDeviceNum.
                if (retstr == null)
                {
                    retstr = "";
                }
                return retstr;
            }
            catch (Exception ex)
            {
                // As in GetDeviceNum, the error is logged and rethrown rather than turned into "".
                WriteLog(LogLevel.Error, "SDBZCA读取硬件介质号异常：" + ex.Message + System.Environment.NewLine + "SDBZCA错误堆栈为：" + ex.StackTrace);
                throw ex;
            }
            finally
            {
            }
        }

        /// <summary>
        /// 获取证书类型
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            //证书类型(0:企业CA 1：个人CA)
            return 1;
        }

        /// <summary>
        /// 是否需验证根证书链
        /// </summary>
        /// <returns></returns>
        public override bool NeedRootCheck()
        {
            // Reports that this driver does not require root-chain verification.
            return false;
        }

        /// <summary>
        /// 根据切换用户得到的信息
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // The three values are fixed Base64 literals, not read from the device; each call
            // builds a new dictionary, so the Add calls never meet a duplicate key.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("数据原文", "MQ==");//Base64原文
            dic.Add("数据公钥", "MIIC5TCCAomgAwIBAgIFIDJDWIcwDAYIKoEcz1UBg3UFADBbMQswCQYDVQQGEwJDTjEwMC4GA1UECgwnQ2hpbmEgRmluYW5jaWFsIENlcnRpZmljYXRpb24gQXV0aG9yaXR5MRowGAYDVQQDDBFDRkNBIENTIFNNMiBPQ0ExMTAeFw0xODA2MjkwOTI0MzNaFw0yMzA2MjkwOTI0MzNaMIGFMQswCQYDVQQGEwJDTjEaMBgGA1UECgwRQ0ZDQSBDUyBTTTIgT0NBMTExDjAMBgNVBAsMBVpaSlhXMRkwFwYDVQQLDBBPcmdhbml6YXRpb25hbC0yMS8wLQYDVQQDDCYwNTFA5rWL6K+V55So5oqV5qCH5Y2V5L2NRkA3MjEwMTExLVhAMTBZMBMGByqGSM49AgEGCCqBHM9VAYItA0IABBkUR7WM+pqxJ62rfiyRPm1rPLv8TjBpNl2UBgi/YFrwE++H9b7Wmy+F0LENDIJeefwUgnFWu9rdsmzxnoK29VmjggELMIIBBzAfBgNVHSMEGDAWgBRCyiGJj6I6nUsUGD2kzOhQiHDiETAMBgNVHRMBAf8EAjAAMEgGA1UdIARBMD8wPQYIYIEchu8qAQIwMTAvBggrBgEFBQcCARYjaHR0cDovL3d3dy5jZmNhLmNvbS5jbi91cy91cy0xNC5odG0wPgYDVR0fBDcwNTAzoDGgL4YtaHR0cDovL2NybC5jZmNhLmNvbS5jbi9vY2ExMS9TTTIvY3JsMTAyNzEuY3JsMA4GA1UdDwEB/wQEAwIGwDAdBgNVHQ4EFgQUfmLCU86jikTdptP0IT6XL9Gg764wHQYDVR0lBBYwFAYIKwYBBQUHAwIGCCsGAQUFBwMEMAwGCCqBHM9VAYN1BQADSAAwRQIhAObqfIYYDGeAJTmKc+EbLLC2ecI+EujUA15cB9qOitYMAiBu99SpivK7msKoxR/2F1i0BNoaMa8ZG5WTXBWhEKEUIw==");//Base64公钥
            dic.Add("数据签名值", "MIIEAAYKKoEcz1UGAQQCAqCCA/AwggPsAgEBMQ4wDAYIKoEcz1UBgxEFADAUBgoqgRzPVQYBBAIBoAYEBE1RPT2gggLpMIIC5TCCAomgAwIBAgIFIDJDWIcwDAYIKoEcz1UBg3UFADBbMQswCQYDVQQGEwJDTjEwMC4GA1UECgwnQ2hpbmEgRmluYW5jaWFsIENlcnRpZmljYXRpb24gQXV0aG9yaXR5MRowGAYDVQQDDBFDRkNBIENTIFNNMiBPQ0ExMTAeFw0xODA2MjkwOTI0MzNaFw0yMzA2MjkwOTI0MzNaMIGFMQswCQYDVQQGEwJDTjEaMBgGA1UECgwRQ0ZDQSBDUyBTTTIgT0NBMTExDjAMBgNVBAsMBVpaSlhXMRkwFwYDVQQLDBBPcmdhbml6YXRpb25hbC0yMS8wLQYDVQQDDCYwNTFA5rWL6K+V55So5oqV5qCH5Y2V5L2NRkA3MjEwMTExLVhAMTBZMBMGByqGSM49AgEGCCqBHM9VAYItA0IABBkUR7WM+pqxJ62rfiyRPm1rPLv8TjBpNl2UBgi/YFrwE++H9b7Wmy+F0LENDIJeefwUgnFWu9rdsmzxnoK29VmjggELMIIBBzAfBgNVHSMEGDAWgBRCyiGJj6I6nUsUGD2kzOhQiHDiETAMBgNVHRMBAf8EAjAAMEgGA1UdIARBMD8wPQYIYIEchu8qAQIwMTAvBggrBgEFBQcCARYjaHR0cDovL3d3dy5jZmNhLmNvbS5jbi91cy91cy0xNC5odG0wPgYDVR0fBDcwNTAzoDGgL4YtaHR0cDovL2NybC5jZmNhLmNvbS5jbi9vY2ExMS9TTTIvY3JsMTAyNzEuY3JsMA4GA1UdDwEB/wQEAwIGwDAdBgNVHQ4EFgQUfmLCU86jikTdptP0IT6XL9Gg764wHQYDVR0lBBYwFAYIKwYBBQUHAwIGCCsGAQUFBwMEMAwGCCqBHM9VAYN1BQADSAAwRQIhAObqfIYYDGeAJTmKc+EbLLC2ecI+EujUA15cB9qOitYMAiBu99SpivK7msKoxR/2F1i0BNoaMa8ZG5WTXBWhEKEUIzGB0zCB0AIBATBkMFsxCzAJBgNVBAYTAkNOMTAwLgYDVQQKDCdDaGluYSBGaW5hbmNpYWwgQ2VydGlmaWNhdGlvbiBBdXRob3JpdHkxGjAYBgNVBAMMEUNGQ0EgQ1MgU00yIE9DQTExAgUgMkNYhzAMBggqgRzPVQGDEQUAMA0GCSqBHM9VAYItAQUABEgwRgIhAILxHQXSi/ncJQRnrzSbXwg28RWR6u6M6mlZuojgDbKeAiEA44yS8Qf/4CHIba0YZmDF+YB/PDfIMTfQ67aCvwYgtFk=");//Base64签名值
            return dic;
        }
    }
}
