/*
 * Adapts the CA driver base class to a certificate COM component created from a fixed CLSID. It
 * calls that component late-bound through reflection (InvokeMember) to select certificates, read
 * certificate details, sign and verify PKCS#7 data, and encrypt or decrypt envelopes. CAInit must
 * create the component first, and CAClose drops it and clears the two cached selection results.
 * Those results are shared by CertInit, SignData and GetEncryptSK, and each of them selects its
 * certificate only while the matching field is still unset. Most failures are caught, logged
 * through WriteLog and returned as "", 0, "0" or "1", and the class also emits the page script and
 * object tags that drive the same component in the browser.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;

namespace NorvoBex.YCNCA
{
    /// <summary>
    /// Each override forwards to one method of the CryptoAgent object, passing names such as
    /// "SerialNumber" or "CertContent" to pick which certificate detail GetSignCertInfo returns.
    /// </summary>
    class YCNCAImp : CFCA.CFCAImp
    {
        /// <summary>
        /// Both entries are empty strings, and GetProgID returns this same array instance, so a
        /// caller that writes into it changes what later calls see.
        /// </summary>
        private string[] ProgIDS = { "", "" };
        /// <summary>
        /// Null until CAInit or DataVerifyOnServer creates it, and null again after CAClose.
        /// Methods that use it without a null check end in their catch block while it is null.
        /// </summary>
        private Object CryptoAgent;
        /// <summary>
        /// Cached result of SelectCertificate, converted to bool. Once it is true, CertInit and
        /// SignData skip re-selection until CAClose resets it.
        /// </summary>
        private bool Istrue = false;
        /// <summary>
        /// Cached string result of SelectEncryptCertificate. While it is empty, CertInit and
        /// GetEncryptSK select the encrypt certificate again.
        /// </summary>
        private string Istrue1 ="";

        /// <summary>
        /// 获取CA类型
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            // Fixed type code reported by this driver; nothing in this class reads it.
            return 109;
        }

        /// <summary>
        /// 获取The ProgIDs that are loaded at page time
        /// </summary>
        /// <returns>包含0，1两个元素的字符串数组，返回I驱动名称</returns>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        #region 初始化操作

        /// <summary>
        /// CA驱动对象初始化
        /// </summary>
        /// <param name="CAType">CA类型</param>
        /// <returns>1：初始化成功，0：初始化失败</returns>
        public override int CAInit(int CAType)
        {
            // The CAType argument is not used, so any value creates the same component.
            try
            {
                Type objClassType;

                // The same CLSID appears in the object tag emitted by EpClientObj, so the server
                // and the page use the same component class.
                objClassType = Type.GetTypeFromCLSID(new Guid("5F4D8150-4875-4589-82EC-181479F19D9B"));

               //Create the object
               CryptoAgent = Activator.CreateInstance(objClassType);
                // A second CAInit replaces CryptoAgent but leaves Istrue and Istrue1 as they were,
                // so certificates are not re-selected unless CAClose ran first.
                return 1;
            }
            catch (Exception ex)
            {
                // An exception from resolving or creating the COM class lands here, and
                // CryptoAgent keeps its previous value, which is null on a fresh instance.
                WriteLog(LogLevel.Error, "YCNCA驱动初始化异常：" + ex.Message + Environment.NewLine + "YCNCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// CA驱动对象释放
        /// </summary>
        /// <returns></returns>
        public override void CAClose()
        {CryptoAgent = null; Istrue = false; Istrue1 = "";
        }

        /// <summary>
        /// 初始化证书
        /// </summary>
        /// <param name="szSignCert">签名证书，此处不会传入</param>
        /// <param name="szEncCert">加密证书，此处不会传入</param>
        /// <returns>1：初始化成功，0：初始化失败</returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            // The signing selection runs before the encrypt selection, and only the signing result
            // decides the return value.
            try
            {
                //签名证书
                if (!Istrue)
                {
                    // Four empty strings are passed here, while SignData passes three.
                    // Convert.ToBoolean maps a null return to false, so a failed selection leaves
                    // Istrue false and the next call tries again.
                    Istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate",
 System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { "", "", "", "" }));
                }
                //加密证书

                if (string.IsNullOrEmpty(Istrue1))
                {
                    // Stores the string form of the result. If the call returns null, ToString
                    // throws and the method returns 0 through the catch, even though Istrue may
                    // already be true.
                    Istrue1 = (CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate",
 System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { "", "", "", "" })).ToString();
                }

                // Returns 1 whenever the signing certificate is selected, whatever Istrue1 holds.
                // CertType, szSignCert and szEncCert are never read.
                return Istrue ? 1 : 0;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "YCNCA证书初始化异常：" + ex.Message + Environment.NewLine + "YCNCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        #endregion

        #region 证书操作
        /// <summary>
        /// 获取签名证书的证书序列号
        /// </summary>
        /// <returns>证书序列号，失败返回空字符串</returns>
        public override string GetCertSN()
        {
            // None of the getters below selects a certificate, so they rely on CertInit or
            // SignData having run.
            try
            {
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo",
                    System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { "SerialNumber" }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "YCNCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "YCNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取签名证书的单位名称
        /// </summary>
        /// <returns>单位名称，失败返回空字符串</returns>
        public override string GetCertUnitName()
        {
            try
            {
                // Splits the subject CN on '@' and returns the third part, so "x@A123@Some Unit"
                // yields "Some Unit". With fewer than two '@' the index is out of range and the
                // catch returns "".
                return ((CryptoAgent.GetType().InvokeMember("GetSignCertInfo",
    System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { "SubjectCN" }).ToString()).Split('@'))[2];
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "YCNCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "YCNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取签名证书的有效期
        /// </summary>
        /// <returns>证书的有效期，失败返回空字符串</returns>
        public override string GetCertValidDate()
        {
            try
            {
                // Returns the "CertTimeTo" value exactly as the component formats it, without
                // parsing.
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo",
System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { "CertTimeTo" }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "YCNCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "YCNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取签名证书的颁发者
        /// </summary>
        /// <param name="WhichDN">YCNCA驱动中的DN结构体常量，此处不会传入</param>
        /// <returns>获取到的颁发者，失败返回空字符串</returns>
        public override string GetCertDN(string WhichDN)
        {
            // WhichDN is ignored, and the method always asks for "IssuerDN".
            try
            {
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo",
System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { "IssuerDN" }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "YCNCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "YCNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取签名证书
        /// </summary>
        /// <returns>签名证书，失败返回空字符串</returns>
        public override string GetCertConext()
        {
            try
            {
                // GetCertEncrypt asks for the same "CertContent" field, but from the encrypt
                // certificate.
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo",
System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { "CertContent" }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "YCNCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "YCNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        #endregion

        #region 数据签名验证
        /// <summary>
        /// 对原始数据进行Base64签名编码
        /// </summary>
        /// <param name="strData">待签数据</param>
        /// <param name="nDigest">签名摘要算法,此处为1</param>
        /// <returns>签名后的原文，失败为空字符串 ""</returns>
        public override string SignData(string strData, short nDigest)
        {
            // nDigest is not forwarded, because the digest name "SHA-1" is fixed in the call
            // below.
            try
            {
                // Selecting lazily lets SignData work without an earlier CertInit, and it shares
                // the cached flag with CertInit.
                if (!Istrue)
                {
                    Istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate",
   System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { "", "", "" }));
                }
                // Signing is attempted even when the selection above left Istrue false. The third
                // argument, false, is passed through as it stands.
                return CryptoAgent.GetType().InvokeMember("SignMsgPKCS7",
                    System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { strData, "SHA-1", false }).ToString();

            }
            catch (Exception ex)
            {
                // The log line includes the data that was to be signed.
                WriteLog(LogLevel.Error, "YCNCA签名异常：" + ex.Message + Environment.NewLine + "YCNCA错误堆栈为：" + ex.StackTrace+"签名原文："+strData);
                return "";
            }
        }
        /// <summary>
        /// 验证签名值
        /// </summary>
        /// <param name="strOrgData">待验证的数据源</param>
        /// <param name="strCer">签名证书</param>
        /// <param name="StrDs">base64的签名值</param>
        /// <param name="nDigest">签名摘要算法,此处为1</param>
        /// <param name="strAddress">YCNCA不用</param>
        /// <param name="intPort">YCNCA不用</param>
        /// <param name="intSerVerify">YCNCA不用</param>
        /// <returns>1：验签成功,0：验签失败</returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            // Only strOrgData, strCer and StrDs are used; nDigest, strAddress, intPort and
            // intSerVerify are ignored.
            try
            {
                // IsSignedBy from the base class runs first, and because && short-circuits, the
                // detached PKCS#7 check runs only when IsSignedBy returns true. The component
                // receives the signature, then "RSA", then the original data.
                if (IsSignedBy(StrDs, strCer) && Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("VerifyMsgSignaturePKCS7Detached",
                      System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { StrDs, "RSA", strOrgData })))
                {
                    // Here "1" means verified; DataVerifyOnServer uses the opposite codes.
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception ex)
            {
                // The log records the original data, the certificate and the signature value
                // together.
                WriteLog(LogLevel.Error, "YCNCA验签异常：" + ex.Message + Environment.NewLine + "YCNCA错误堆栈为：" + ex.StackTrace + "验签原文："+strOrgData+"验签签名证书公钥："+strCer+"验签签名值："+StrDs);
                // Any exception, including a null CryptoAgent before CAInit, returns "0", the same
                // as a failed check.
                return "0";
            }
        }

        /// <summary>
        /// Runs the same two checks as DataVerify with reversed codes: "0" when both pass, "1" on a
        /// failed check or an exception. It does not need CAInit because it creates the component
        /// itself.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            //创建YCNCA
            try
            {

                // Lazily creates the component so verification works on an instance that was never
                // initialised. The instance stays in CryptoAgent for later calls.
                if (CryptoAgent == null)
                {
                    Type objClassType;

                    objClassType = Type.GetTypeFromCLSID(new Guid("5F4D8150-4875-4589-82EC-181479F19D9B"));

                    //Create the object
                    CryptoAgent = Activator.CreateInstance(objClassType);
                }

                if (IsSignedBy(Ds, Cer) && Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("VerifyMsgSignaturePKCS7Detached",
                      System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { Ds, "RSA", OrgDate })))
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
                WriteLog(LogLevel.Error, "YCNCA服务器验签异常：" + ex.Message + Environment.NewLine + "YCNCA错误堆栈为：" + ex.StackTrace);
                // An exception maps to "1", the same code as a failed signature.
                return "1";
            }

        }
        #endregion


        #region 数据加解密

        /// <summary>
        /// 获取加密证书
        /// </summary>
        /// <returns>返回获取到的加密证书,失败返回空字符串</returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // The encrypt certificate is not selected here, so this relies on CertInit or
                // GetEncryptSK having set Istrue1.
                return CryptoAgent.GetType().InvokeMember("GetEncryptCertInfo",
                    System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { "CertContent" }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "YCNCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "YCNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        
        /// <summary>
        /// 加密原始数据
        /// </summary>
        /// <param name="strData">待加密的原文</param>
        /// <param name="strCertPath">选择使用CA服务器或应用服务器操作加密，如果不为空代表应用服务器文件证书路径，否则为CA服务器加解密</param>
        /// <returns>返回密文，出错返回空字符串</returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string strCert;
            string sEnData;
            // File.Exists returns false for a null, empty or missing path, and all of those cases
            // take the key branch below.
            if (File.Exists(strCertPath))
            {
                ShowLog("\tYCNCA使用软证书加密");
                // Strips the PEM header and footer lines, leaving the base64 body. The read sits
                // outside the try block, so an I/O exception here reaches the caller rather than
                // becoming "".
                strCert = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");

                // Removing CR and LF leaves one continuous base64 string, so "MIIB\r\nAAA="
                // becomes "MIIBAAA=".
                strCert = strCert.Replace("\r", "");
                strCert = strCert.Replace("\n", "");
                try
                {
                    //加密证书

                    if (string.IsNullOrEmpty(Istrue1))
                    {
                        // The encrypt certificate is selected even on this path, which then
                        // encrypts to the file certificate. Three empty strings are passed here,
                        // compared with four in CertInit.
                        Istrue1 = (CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate",
                     System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { "", "", "" })).ToString();
                    }
                    // Argument order is the certificate body, the key algorithm "RSA", the data
                    // and the symmetric cipher "RC4".
                    sEnData = CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx_ByCert",
                        System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { strCert, "RSA", strData, "RC4" }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "YCNCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "YCNCA错误堆栈为：" + ex.StackTrace);
                    sEnData = "";
                }
            }
            else
            {
                ShowLog("\tYCNCA使用CA锁加密");
                try
                {
                    //加密证书

                    if (string.IsNullOrEmpty(Istrue1))
                    {
                        Istrue1 = (CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate",
                     System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { "", "", "" })).ToString();
                    }
                    // Without a file certificate, only the data and "RC4" are passed, and the
                    // component uses its selected encrypt certificate.
                    sEnData = CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx",
                        System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { strData, "RC4" }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "YCNCA读Key加密异常：" + ex.Message + Environment.NewLine + "YCNCA错误堆栈为：" + ex.StackTrace);
                    sEnData = "";
                }
            }

            // Holds either the envelope from one of the branches or "" after a caught failure.
            return sEnData;
        }

        /// <summary>
        /// 解密数据
        /// </summary>
        /// <param name="strData">待解密的数据</param>
        /// <returns>返回解密后的数据，出错返回空字符串</returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {

                // Passes the envelope, "RSA" and an empty string. No certificate selection happens
                // before decrypting.
                return CryptoAgent.GetType().InvokeMember("DecryptMsgCMSEnvelopeEx",
  System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { strData, "RSA", "" }).ToString();


            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "YCNCA数据解密异常：" + ex.Message + Environment.NewLine + "YCNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        #endregion

        #region 客户端初始化

        /// <summary>
        /// 返回前端JS方法体
        /// </summary>
        /// <returns>JS方法体，与具体CA驱动相关</returns>
        public override StringBuilder EpClientJS()
        {
            // The script attaches methods to EpCaObj.prototype that call the CryptoAgent and
            // ETUCtrl objects from EpClientObj through $$. Both branches define the same
            // functions.
            StringBuilder sb = new StringBuilder();
            // With UseCustomLayOut the functions only return values. Otherwise they also copy
            // results into page fields whose ids begin with [PID], and Decrypt alerts when the
            // result equals 0.
            if (this.UseCustomLayOut)
            {
                // Page-side counterparts of Istrue and Istrue1, so browser selection repeats only
                // until it succeeds within the page.
                sb.AppendLine("var istrue =false;var istrue1='';");
                // SignInit and EncryInit mirror CertInit: each selects once, and if selection
                // returns false or '' it throws through ThrowEx.
                sb.AppendLine("function SignInit(){if(!istrue){istrue=$$('CryptoAgent').SelectCertificate('','','','');if(!istrue){ThrowEx('初始化签名证书失败！！');}}}");
                sb.AppendLine("function EncryInit(){if(istrue1==''){istrue1=$$('CryptoAgent').SelectEncryptCertificate('','','','');if(istrue1==''){ThrowEx('初始化加密证书失败！！');}}}");

                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ SignInit(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ return $$('CryptoAgent').GetSignCertInfo('SerialNumber');}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                // Uses the same '@' split as GetCertUnitName and returns the third part of the
                // subject CN.
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var cn = $$('CryptoAgent').GetSignCertInfo('SubjectCN');return cn.split('@')[2];}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                // ClientSignCertType and ClientSignCertNum split the second '@' part, so for
                // "x@A123@Unit" the type is "A" and the number is "123".
                sb.AppendLine("EpCaObj.prototype.ClientSignCertType = function () {try{ var cn = $$('CryptoAgent').GetSignCertInfo('SubjectCN');return cn.split('@')[1].substr(0,1);}catch(ex){ThrowEx('!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertNum = function () {try{ var cn = $$('CryptoAgent').GetSignCertInfo('SubjectCN');return cn.split('@')[1].substr(1,cn.split('@')[1].length-1);}catch(ex){ThrowEx('!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{return $$('CryptoAgent').GetSignCertInfo('CertContent');}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{EncryInit();return $$('CryptoAgent').GetEncryptCertInfo('CertContent');}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                // The device number comes from the ETUCtrl object, not from CryptoAgent.
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{return $$('ETUCtrl').GetSN();}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                // CertSubjectKeyID, QianZhangInfo and ReadQianZhangInfo all return '' for this
                // driver.
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo =  function () {try{ return '';}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ return $$('CryptoAgent').GetSignCertInfo(\"CertTimeTo\");}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return '';}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // Uses the same fixed 'SHA-1' digest as the server-side SignData.
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ SignInit(); return $$('CryptoAgent').SignMsgPKCS7(OrgData, 'SHA-1', false);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

                // SingCerInfo is not used; only the signature and the original data reach the
                // component, with no IsSignedBy-style check in the page.
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('CryptoAgent').VerifyMsgSignaturePKCS7Detached(SinInfo, 'RSA', OrgData);}catch(ex){ThrowEx('数据验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ EncryInit();return $$('CryptoAgent').EncryptMsgCMSEnvelopeEx(OrgData,'RC4');}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('CryptoAgent').DecryptMsgCMSEnvelopeEx(JiaMiData, 'RSA','');}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");

                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return $$('CryptoAgent').GetSignCertInfo('IssuerDN');}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                // For each seal in pObj, or only seal xh unless xh is -1, appends
                // "n-name@@@data|||". The data is the image value with its first 65 characters
                // dropped, then decoded and re-encoded through pObj. The trailing "|||" is cut
                // off, and '' is returned if LoadSignature returns true or the result has 10
                // characters or fewer.
                sb.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");

                // Calls CheckUserPin on the iWebOA element with 4, the password and a provider
                // name. The server-side CheckUserPin never reaches it.
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(4, pwd, 'YCRA01 CSP v1.0');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
                
            }
            else
            {

                sb.AppendLine("var istrue =false;var istrue1='';");
                sb.AppendLine("function SignInit(){if(!istrue){istrue=$$('CryptoAgent').SelectCertificate('','','','');if(!istrue){ThrowEx('初始化签名证书失败！！');}}}");
                sb.AppendLine("function EncryInit(){if(istrue1==''){istrue1=$$('CryptoAgent').SelectEncryptCertificate('','','','');if(istrue1==''){ThrowEx('初始化加密证书失败！！');}}}");

                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ SignInit(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                // Also stores the serial number in [PID]SN, and the functions that follow store
                // their results in their own [PID] fields the same way.
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('SerialNumber'); $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var cn = $$('CryptoAgent').GetSignCertInfo('SubjectCN');cn= cn.split('@')[2]; $$('[PID]CN').value=cn;return cn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertType = function () {try{ var cn = $$('CryptoAgent').GetSignCertInfo('SubjectCN');return cn.split('@')[1].substr(0,1);}catch(ex){ThrowEx('!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertNum = function () {try{ var cn = $$('CryptoAgent').GetSignCertInfo('SubjectCN');return cn.split('@')[1].substr(1,cn.split('@')[1].length-1);}catch(ex){ThrowEx('!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{var rtn1 = $$('CryptoAgent').GetSignCertInfo('CertContent');$$('[PID]PublicKey').value = rtn1;return rtn1;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{EncryInit();var rtn2 = $$('CryptoAgent').GetEncryptCertInfo('CertContent'); $$('[PID]EPublicKey').value=rtn2;return rtn2;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var rtn3 = $$('ETUCtrl').GetSN();$$('[PID]DeviceNum').value=rtn3; return rtn3;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('[PID]CK').value= '';return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo =  function () {try{ $$('[PID]QZ').value= ''; return '';}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn5 = $$('CryptoAgent').GetSignCertInfo(\"CertTimeTo\");$$('[PID]YXQ').value=rtn5;return rtn5; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return '';}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // The original data goes into [PID]OrgData before signing and the signature into
                // [PID]DS afterwards, so both are kept in page fields.
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData;SignInit(); var rtn6 = $$('CryptoAgent').SignMsgPKCS7(OrgData, 'SHA-1', false);$$('[PID]DS').value=rtn6; return rtn6;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('CryptoAgent').VerifyMsgSignaturePKCS7Detached(SinInfo, 'RSA', OrgData);}catch(ex){ThrowEx('数据验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ EncryInit();return $$('CryptoAgent').EncryptMsgCMSEnvelopeEx(OrgData,'RC4');}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                // Unlike the custom-layout version, a result equal to 0 raises an alert before it
                // is returned.
                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{var rtn= $$('CryptoAgent').DecryptMsgCMSEnvelopeEx(JiaMiData, 'RSA','');if(rtn==0)alert('解密失败!');return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");

                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return $$('CryptoAgent').GetSignCertInfo('IssuerDN');}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(4, pwd, 'YCRA01 CSP v1.0');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
                sb.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");

            }
            return sb;
        }

        /// <summary>
        /// 返回驱动ActiveX创建语句
        /// </summary>
        /// <returns>OBJECT定义语句</returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // The id CryptoAgent is the name the script looks up with $$, and its CLSID matches
            // the one CAInit creates on the server.
            sb.AppendLine("<object classid='clsid:5F4D8150-4875-4589-82EC-181479F19D9B' width='0' height='0' id='CryptoAgent' ></object>");
            // ETUCtrl supplies the value that DeviceNum reads.
            sb.AppendLine("<object classid='clsid:611DB7CE-A914-4699-8A42-FF5961F45EB5' width='0' height='0' id='ETUCtrl'></object>");
            return sb;
        }

        /// <summary>
        /// 验证PIN码
        /// </summary>
        /// <param name="strPwd">输入的密码</param>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            // Returns the constant 2 for any input; strPwd is never read.
            return 2;
        }

        /// <summary>
        /// 环境检查参数
        /// </summary>
        /// <returns>环境监测Key-Value集合</returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Returns fixed sample values for the environment check: original data, a certificate
            // and a signature value under the Chinese keys. A new dictionary is built on each
            // call, so callers can change it freely.
            return new Dictionary<string, string>()
            {
                {"数据原文","MQ=="},
                {"数据公钥","MIIDiDCCAvGgAwIBAgIQXZFGPClsiuGei4HdzJINoDANBgkqhkiG9w0BAQUFADAkMQswCQYDVQQGEwJDTjEVMBMGA1UEChMMQ0ZDQSBURVNUIENBMB4XDTExMDQxODAzMTgyNVoXDTEyMDQxODAzMTgyNVowgY4xCzAJBgNVBAYTAkNOMRUwEwYDVQQKEwxDRkNBIFRFU1QgQ0ExDTALBgNVBAsTBFlDQ0ExDjAMBgNVBAsTBVVuaXRzMUkwRwYDVQQDHkAAMAA0ADEAQAA3ADQAMgAwADEAMQAwADQAMQA4ADAAMQBAbUuL1VNVT01OAFP3AEAAMAAwADAAMAAwADAAMAAxMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQC7FVAh4EzK89OeXDma9fsA1WIZc4TvsINxjZJF6GmxNrUoD8vxBhs6TSyDU3YYP02Yy63geUZoGoxXg7RRgRM/qHDqO2JQtGaSXN8ugr6j5+7oQFckYpRIQYsBQHNiVK3Wv3r/Yfu8vq6ytQPIONzvuH7XV0uD+Fs+3Bqjmjyo9QIDAQABo4IBTjCCAUowHwYDVR0jBBgwFoAURnLcJXKfAk5Vg7WA+Qvb6ZOz9EUwHQYDVR0OBBYEFF+KY7taMD7hHpEGTpTKvK4FCowAMAsGA1UdDwQEAwIHgDAMBgNVHRMEBTADAQEAMIHsBgNVHR8EgeQwgeEwTaBLoEmkRzBFMQswCQYDVQQGEwJDTjEVMBMGA1UEChMMQ0ZDQSBURVNUIENBMQwwCgYDVQQLEwNDUkwxETAPBgNVBAMTCGNybDEyMV8xMIGPoIGMoIGJhoGGbGRhcDovL3Rlc3RsZGFwLmNmY2EuY29tLmNuOjM4OS9DTj1jcmwxMjFfMSxPVT1DUkwsTz1DRkNBIFRFU1QgQ0EsQz1DTj9jZXJ0aWZpY2F0ZVJldm9jYXRpb25MaXN0P2Jhc2U/b2JqZWN0Y2xhc3M9Y1JMRGlzdHJpYnV0aW9uUG9pbnQwDQYJKoZIhvcNAQEFBQADgYEAkGOVsu4O40rbjrgXx4VVidizGPyeD1PelV3WZczfYKwgdeLAEOmqj1jX1FNx3vrDBnCO66dqW5HQE58IJu2BImO6oflUy6Px37fvJ1cTPE2w/pf4K8wjxH5LchuwHS6/ToRIfST6aqGCut9koUVVQZjm9KQ3LfKpxx9XpDr475I="},
                {"数据签名值","MIIEoAYJKoZIhvcNAQcCoIIEkTCCBI0CAQExCzAJBgUrDgMCGgUAMAsGCSqGSIb3DQEHAaCCA4wwggOIMIIC8aADAgECAhBdkUY8KWyK4Z6Lgd3Mkg2gMA0GCSqGSIb3DQEBBQUAMCQxCzAJBgNVBAYTAkNOMRUwEwYDVQQKEwxDRkNBIFRFU1QgQ0EwHhcNMTEwNDE4MDMxODI1WhcNMTIwNDE4MDMxODI1WjCBjjELMAkGA1UEBhMCQ04xFTATBgNVBAoTDENGQ0EgVEVTVCBDQTENMAsGA1UECxMEWUNDQTEOMAwGA1UECxMFVW5pdHMxSTBHBgNVBAMeQAAwADQAMQBAADcANAAyADAAMQAxADAANAAxADgAMAAxAEBtS4vVU1VPTU4AU/cAQAAwADAAMAAwADAAMAAwADEwgZ8wDQYJKoZIhvcNAQEBBQADgY0AMIGJAoGBALsVUCHgTMrz055cOZr1+wDVYhlzhO+wg3GNkkXoabE2tSgPy/EGGzpNLINTdhg/TZjLreB5RmgajFeDtFGBEz+ocOo7YlC0ZpJc3y6CvqPn7uhAVyRilEhBiwFAc2JUrda/ev9h+7y+rrK1A8g43O+4ftdXS4P4Wz7cGqOaPKj1AgMBAAGjggFOMIIBSjAfBgNVHSMEGDAWgBRGctwlcp8CTlWDtYD5C9vpk7P0RTAdBgNVHQ4EFgQUX4pju1owPuEekQZOlMq8rgUKjAAwCwYDVR0PBAQDAgeAMAwGA1UdEwQFMAMBAQAwgewGA1UdHwSB5DCB4TBNoEugSaRHMEUxCzAJBgNVBAYTAkNOMRUwEwYDVQQKEwxDRkNBIFRFU1QgQ0ExDDAKBgNVBAsTA0NSTDERMA8GA1UEAxMIY3JsMTIxXzEwgY+ggYyggYmGgYZsZGFwOi8vdGVzdGxkYXAuY2ZjYS5jb20uY246Mzg5L0NOPWNybDEyMV8xLE9VPUNSTCxPPUNGQ0EgVEVTVCBDQSxDPUNOP2NlcnRpZmljYXRlUmV2b2NhdGlvbkxpc3Q/YmFzZT9vYmplY3RjbGFzcz1jUkxEaXN0cmlidXRpb25Qb2ludDANBgkqhkiG9w0BAQUFAAOBgQCQY5Wy7g7jStuOuBfHhVWJ2LMY/J4PU96VXdZlzN9grCB14sAQ6aqPWNfUU3He+sMGcI7rp2pbkdATnwgm7YEiY7qh+VTLo/Hft+8nVxM8TbD+l/grzCPEfktyG7AdLr9OhEh9JPpqoYK632ShRVVBmOb0pDct8qnHH1ekOvjvkjGB3TCB2gIBATA4MCQxCzAJBgNVBAYTAkNOMRUwEwYDVQQKEwxDRkNBIFRFU1QgQ0ECEF2RRjwpbIrhnouB3cySDaAwCQYFKw4DAhoFADANBgkqhkiG9w0BAQEFAASBgEvdyNQz5q/y1STrkMYheFpmupFXv/7bzt3LDVQaf7+AERTUWRg3BnBY/uliF/wHwiaPoAhUo/v/oYCnZ+t4l9OgTYzXEASVo2KFcPjdP8CMxynw3N1OYN38E5GeU9dnE4xy3sHlTsT1h3ySM4M63qMbwYPldQ2xNn4HxCNulUuc"}
            };
        }

        #endregion
    }
}
