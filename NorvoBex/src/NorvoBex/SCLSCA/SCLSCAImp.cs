/*
 * Wraps a COM cryptography component, created from a fixed CLSID and driven entirely through
 * late-bound InvokeMember calls, behind the ZALVARIOImp driver contract. CAInit creates the
 * component. CertInit, SignData and GetEncryptSK select the signing or encryption certificate on
 * first use and cache the result in two fields, which CAClose clears. The certificate getters,
 * signing, verification and envelope encryption each forward to one component method and turn any
 * exception into a log entry plus an empty string or a failure code. EpClientJS and EpClientObj
 * emit the matching browser-side script and object tag for the same component.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Web;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace NorvoBex.SCLSCA
{
    /// <summary>
    /// SCLSCA驱动的C#实现
    /// </summary>
    internal class SCLSCAImp : ZALVARIO.ZALVARIOImp
    {
        /// <summary>
        /// Late-bound COM instance. Null until CAInit or DataVerifyOnServer creates it. While it is
        /// null, every method that calls GetType on it throws NullReferenceException, which its
        /// catch logs and turns into "" or a failure code.
        /// </summary>
        private object CryptoAgent = null;
        /// <summary>
        /// True once SelectCertificate has reported success. While it stays false, CertInit and
        /// SignData call SelectCertificate again on each call.
        /// </summary>
        private bool Istrue = false;
        /// <summary>
        /// Both entries are empty strings.
        /// </summary>
        private string[] ProgIDS = new string[] { "", "" };
        /// <summary>
        /// Text returned by SelectEncryptCertificate. An empty value means no selection is cached,
        /// so CertInit and GetEncryptSK call the component again.
        /// </summary>
        private string Istrue1 = "";

        /// <summary>
        /// CA驱动类型
        /// </summary>
        /// <returns>驱动类型编号</returns>
        public override int CAType()
        {
            return 140;
        }

        /// <summary>
        /// 返回所有的ProgID
        /// </summary>
        /// <returns>驱动ProgID字符串数组</returns>
        public override string[] GetProgID()
        {
            // Returns the field's own array rather than a copy, so a caller that changes an
            // element changes what later calls return.
            return ProgIDS;
        }

        /// <summary>
        /// 判断CA驱动是否可用
        /// </summary>
        /// <returns>是返回1,否返回0</returns>
        public override int CAInit(int CAType)
        {
            try
            {
                // The same CLSID appears in DataVerifyOnServer and in the object tag built by
                // EpClientObj. The server and browser sides must name the same component, so all
                // three must change together.
                Type T = Type.GetTypeFromCLSID(new Guid("111F41A3-6D87-406C-941E-0275B5BFEBB9"));
                // CreateInstance throws when the class is not registered on this machine. The
                // catch then logs the error and returns 0, and CryptoAgent keeps its previous
                // value.
                CryptoAgent = Activator.CreateInstance(T);
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "SCLSCA驱动初始化异常：" + ex.Message + Environment.NewLine + "SCLSCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 关闭CA驱动
        /// </summary>
        public override void CAClose()
        {
            // Clearing both cached selections makes the next CertInit, SignData or GetEncryptSK
            // select its certificates again on the component created by the next CAInit.
            CryptoAgent = null;
            Istrue = false;
            Istrue1 = "";
        }

        /// <summary>
        /// 初始化证书读取
        /// </summary>
        /// <returns>是返回1,否返回0</returns>
        /// <remarks>
        /// 参数一：证书类型 1:加密证书 | 2:签名证书 | 3:加密和签名证书
        /// 参数二：签名证书SN(为空读取第一个)
        /// 参数三：加密证书SN(为空读取第一个)
        /// </remarks>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // The signing certificate is selected at most once per successful selection. Empty
                // filter arguments are passed, whatever CertType and serial numbers the caller
                // gives.
                if (Istrue == false)
                {
                    // Convert.ToBoolean accepts a bool, a number or the text "True"/"False" from
                    // the component and maps a null result to false. Any other text throws and
                    // ends in the catch.
                    Istrue = Convert.ToBoolean((
                        CryptoAgent.GetType().InvokeMember("SelectCertificate",
                            BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" })));
                }
                // If the component returns an empty string, the selection is tried again on the
                // next call. A null return makes ToString throw, so CertInit returns 0.
                if (string.IsNullOrEmpty(Istrue1))
                {
                    Istrue1 = (CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate",
                        BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" })).ToString();
                }

                // 1 only means that no call threw. It is also returned when SelectCertificate
                // reported false.
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "SCLSCA证书初始化异常：" + ex.Message + Environment.NewLine + "SCLSCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }


        /// <summary>
        /// 获取证书序列号
        /// </summary>
        /// <returns>证书序列号</returns>
        public override string GetCertSN()
        {
            try
            {
                // Each signing-certificate getter asks GetSignCertInfo for one named field of the
                // currently selected certificate. A null reply throws on ToString and becomes "".
                return (CryptoAgent.GetType().InvokeMember("GetSignCertInfo",
                    BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "SerialNumber" })).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "SCLSCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "SCLSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书拥有者的单位名称
        /// </summary>
        /// <returns>证书拥有者单位名称</returns>
        public override string GetCertUnitName()
        {
            try
            {
                // The unit name is the third '@'-separated part of the subject CN. For example,
                // "a@b@c@d" gives "c". A CN with fewer than three parts throws
                // IndexOutOfRangeException, which is logged and returned as "".
                return (CryptoAgent.GetType().InvokeMember("GetSignCertInfo",
                    BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "SubjectCN" })).ToString().Split('@')[2];
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "SCLSCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "SCLSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// 获取证书有效期
        /// </summary>
        /// <returns>证书有效期</returns>
        public override string GetCertValidDate()
        {
            try
            {
                return (CryptoAgent.GetType().InvokeMember("GetSignCertInfo",
                    BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertTimeTo" })).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "SCLSCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "SCLSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书颁发者
        /// </summary>
        /// <returns>证书颁发者</returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                return (CryptoAgent.GetType().InvokeMember("GetSignCertInfo",
                    BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "IssuerDN" })).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "SCLSCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "SCLSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书签名公钥
        /// </summary>
        /// <returns>签名证书证书</returns>
        public override string GetCertConext()
        {
            try
            {
                // Returns the signing certificate's content text as the component provides it,
                // which is what the browser-side SignCert writes into its PublicKey field.
                return (CryptoAgent.GetType().InvokeMember("GetSignCertInfo",
                    BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertContent" })).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "SCLSCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "SCLSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 数据签名
        /// </summary>
        /// <param name="strData">待签名数据</param>
        /// <param name="nDigest">签名算法分类 0:SHA1WithRSA | 1:MD5WithRSA</param>
        /// <returns>返回签名值Base64字符串</returns>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // Only the signing certificate is selected here, so SignData also works when
                // CertInit was never called, once CAInit has created the component.
                if (Istrue == false)
                {
                    Istrue = Convert.ToBoolean((
                        CryptoAgent.GetType().InvokeMember("SelectCertificate",
                            BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" })));
                }
                // The component is always asked for the digest named "SHA-1". The returned PKCS7
                // text is passed back unchanged.
                return (
                    CryptoAgent.GetType().InvokeMember("SignMsgPKCS7",
                        BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, "SHA-1", false })).ToString();
            }
            catch (Exception ex)
            {
                // The log entry includes the full original data, so anything passed for signing
                // can end up in the log.
                WriteLog(CABase.LogLevel.Error, "SCLSCA签名异常：" + ex.Message + Environment.NewLine + "SCLSCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// 数据验签
        /// </summary>
        /// <param name="strOrgData">原文内容</param>
        /// <param name="strCer">签名证书证书</param>
        /// <param name="StrDS">签名值</param>
        /// <param name="nDigest">签名值摘要算法分类 0:SHA1WithRSA | 1:MD5WithRSA</param>
        /// <returns>DataVerify1为验签成功 | DataVerify0为验签失败</returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            bool Result = false;
            try
            {
                // The && operator short-circuits. VerifyMsgSignaturePKCS7Detached runs only when
                // IsSignedBy accepts the signature for strCer, and both checks must pass.
                Result = IsSignedBy(StrDs, strCer) && Convert.ToBoolean((
                    CryptoAgent.GetType().InvokeMember("VerifyMsgSignaturePKCS7Detached",
                        BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { StrDs, "RSA", strOrgData })));
                // In this method "1" means verified and "0" means not verified. DataVerifyOnServer
                // uses the opposite codes.
                if (Result == true)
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
                WriteLog(CABase.LogLevel.Error, "SCLSCA验签异常：" + ex.Message + Environment.NewLine + "SCLSCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                // An exception counts as a failed verification rather than being passed on to the
                // caller.
                return "0";
            }

        }

        /// <summary>
        /// 服务端数据验签
        /// </summary>
        /// <param name="OrgDate">原文内容</param>
        /// <param name="Cer">签名证书证书</param>
        /// <param name="Ds">签名值</param>
        /// <returns>0为验签成功 | 1为验签失败</returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            bool Result = false;
            try
            {
                // The component is created on demand, so server-side verification needs no earlier
                // CAInit. No certificate selection is involved, because verification uses only the
                // given certificate and signature.
                if (CryptoAgent == null)
                {
                    Type T = Type.GetTypeFromCLSID(new Guid("111F41A3-6D87-406C-941E-0275B5BFEBB9"));
                    CryptoAgent = Activator.CreateInstance(T);
                }

                Result = IsSignedBy(Ds, Cer) && Convert.ToBoolean((
                    CryptoAgent.GetType().InvokeMember("VerifyMsgSignaturePKCS7Detached",
                        BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { Ds, "RSA", OrgDate })));
                // The codes are inverted compared with DataVerify: "0" means verified and "1"
                // means failed, including when an exception occurs.
                if (Result == true)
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
                WriteLog(CABase.LogLevel.Error, "SCLSCA服务器验签异常：" + ex.Message + Environment.NewLine + "SCLSCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }

        /// <summary>
        /// 获取加密公钥
        /// </summary>
        /// <returns>加密证书证书</returns>
        /// <Remarks>如果为空，则不特殊处理</Remarks>
        public override string GetCertEncrypt()
        {
            try
            {
                // Nothing here selects the encryption certificate. Its content is read only after
                // CertInit or GetEncryptSK has made a selection; otherwise the component's answer
                // decides the result.
                return (CryptoAgent.GetType().InvokeMember("GetEncryptCertInfo",
                    BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertContent" })).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "SCLSCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "SCLSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 交易码加密
        /// </summary>
        /// <param name="strData">待加密数据</param>
        /// <param name="strCertPath">加密证书路径</param>
        /// <returns>交易码加密后的值</returns>
        /// <Remarks>证书文件存在时使用软证书加密（EncryptMsgCMSEnvelopeEx_ByCert），否则使用CA锁加密（EncryptMsgCMSEnvelopeEx）</Remarks>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string sign = "";

            // File.Exists returns false for a null, empty or missing path, so each of those cases
            // falls through to encryption with the key device.
            if (File.Exists(strCertPath))
            {
                ShowLog("\tSCLSCA使用软证书加密");
                // The PEM armour lines and the CR/LF characters are stripped, which leaves only
                // the base64 body. For example, "-----BEGIN CERTIFICATE-----\r\nMIIB\r\n-----END
                // CERTIFICATE-----" becomes "MIIB". Spaces or tabs would remain.
                sign = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                sign = sign.Replace("\r", "");
                sign = sign.Replace("\n", "");

                try
                {
                    // The encryption certificate is selected before encrypting, even on this
                    // file-based branch.
                    if (string.IsNullOrEmpty(Istrue1))
                    {
                        Istrue1 = (CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate",
                            BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" })).ToString();
                    }

                    // Arguments in order: the certificate body read from the file, "RSA", the
                    // plain data, and "RC4".
                    sign = (CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx_ByCert",
                        BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { sign, "RSA", strData, "RC4" })).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, "SCLSCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "SCLSCA错误堆栈为：" + ex.StackTrace);
                    // sign still holds the certificate body at this point. Resetting it keeps that
                    // text from being returned as if it were the encrypted result.
                    sign = "";
                }
            }
            else
            {
                ShowLog("\tSCLSCA使用CA锁加密");
                try
                {
                    if (string.IsNullOrEmpty(Istrue1))
                    {
                        Istrue1 = (CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate",
                            BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" })).ToString();
                    }

                    // Without a certificate file, the envelope is built with the encryption
                    // certificate selected on the device, using the same "RC4" name.
                    sign = (CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx",
                        BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, "RC4" })).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, "SCLSCA读Key加密异常：" + ex.Message + Environment.NewLine + "SCLSCA错误堆栈为：" + ex.StackTrace);
                    sign = "";
                }

            }
            // Both branches return "" on failure and the component's envelope text on success.
            return sign;
        }

        /// <summary>
        /// 交易码解密
        /// </summary>
        /// <param name="strData">待解密数据</param>
        /// <returns>交易码解密后的值</returns>
        /// <Remarks>如果为空，则不特殊处理</Remarks>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // No certificate selection happens before the call. The component decrypts with
                // whatever key state it already holds, and any failure becomes "".
                return (CryptoAgent.GetType().InvokeMember("DecryptMsgCMSEnvelopeEx",
                    BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, "RSA" })).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "SCLSCA数据解密异常：" + ex.Message + Environment.NewLine + "SCLSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// CA驱动客户端脚本文件模板
        /// </summary>
        /// <returns>文件内容</returns>
        public override StringBuilder EpClientJS()
        {
            // Builds browser script text, one function definition per AppendLine. [PID] stays
            // literal in the output. Each generated method writes its result into a page element
            // whose id is that placeholder plus a suffix such as SN, CN or DS, and also returns
            // the result.
            StringBuilder Content = new StringBuilder();

            // Unlike CertInit on the server, the browser-side selection passes an OU subject
            // filter. SignCert and SignData call SignInit themselves, while ClientSignCertSN and
            // ClientSignCertCN depend on InitClientCert having run SignInit first.
            Content.AppendLine("function SignInit(){try{$$('CryptoAgent').SelectCertificate('OU=SCCIN','','');}catch(ex){ThrowEx('初始化签名证书失败！！');}}");
            // EncCert and Encrypt call EncryInit before using the encryption certificate. Decrypt
            // does not call it.
            Content.AppendLine("function EncryInit(){try{$$('CryptoAgent').SelectEncryptCertificate('OU=SCCIN','','');}catch(ex){ThrowEx('初始化签名证书失败！！');}}");

            //初始化客户端证书
            Content.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ SignInit(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");

            //获取客户端证书序列号
            Content.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('SerialNumber'); $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");

            //获取客户端证书者通用名称
            Content.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var cn = $$('CryptoAgent').GetSignCertInfo('SubjectCN');cn= cn.split('@')[2]; $$('[PID]CN').value=cn;return cn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

            //获取本证书公钥
            Content.AppendLine("EpCaObj.prototype.SignCert = function () {try{SignInit();var rtn1 = $$('CryptoAgent').GetSignCertInfo('CertContent');$$('[PID]PublicKey').value = rtn1;return rtn1;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

            //获取加密证书公钥
            Content.AppendLine("EpCaObj.prototype.EncCert = function () {try{EncryInit();var rtn2 = $$('CryptoAgent').GetEncryptCertInfo('CertContent'); $$('[PID]EPublicKey').value=rtn2;return rtn2;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");

            //获取客户端证书设备唯一身份
            Content.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var rtn3 =$$('CryptoAgent').GetKeyID('HaiTai Cryptographic Service Provider 20108'); $$('[PID]DeviceNum').value=rtn3; return rtn3;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

            //CA驱动暂无CertSubjcetKeyID特殊返回处理
            Content.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('[PID]CK').value=''; return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

            //CA驱动暂无QianZhangInfo特殊返回处理
            Content.AppendLine("EpCaObj.prototype.QianZhangInfo =  function () {try{ var rtn4 = '';$$('[PID]QZ').value=rtn4; return rtn4;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");

            //读取客户端证书有效期
            Content.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn5 = $$('CryptoAgent').GetSignCertInfo(\"CertTimeTo\");$$('[PID]YXQ').value=rtn5;return rtn5; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

            //CA驱动暂无ReadQianZhangInfo特殊返回处理
            Content.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return '';}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");

            //数据签名
            Content.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData;SignInit(); var rtn6 = $$('CryptoAgent').SignMsgPKCS7(OrgData, 'SHA-1', false);$$('[PID]DS').value=rtn6; return rtn6;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

            //数据验签
            Content.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('CryptoAgent').VerifyMsgSignaturePKCS7Detached(SinInfo, 'RSA', OrgData);}catch(ex){ThrowEx('数据验签出现异常!');}}");

            //数据加密
            Content.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ EncryInit();return $$('CryptoAgent').EncryptMsgCMSEnvelopeEx(OrgData,'RC4');}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");

            //数据解密
            Content.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('CryptoAgent').DecryptMsgCMSEnvelopeEx(JiaMiData, 'RSA');}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");

            //读取签名证书的颁发者
            Content.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return $$('CryptoAgent').GetSignCertInfo('IssuerDN');}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");

            //检查pin
            Content.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(4, pwd, 'HaiTai Cryptographic Service Provider 20108');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            // The methods for the subject key ID and the seal information write an empty value and
            // return ''. ReadQianZhangInfo returns '' without touching the page.
            return Content;
        }

        /// <summary>
        /// CA驱动客户端对象模板
        /// </summary>
        /// <returns>文件内容</returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder Content = new StringBuilder();
            // The element id must stay 'CryptoAgent', because every $$('CryptoAgent') lookup in
            // EpClientJS finds the component by that id. Zero width and height keep the object
            // invisible on the page.
            Content.AppendLine("<object classid='clsid:111F41A3-6D87-406C-941E-0275B5BFEBB9' width='0' height='0' id='CryptoAgent' ></object>");

            return Content;
        }

        /// <summary>
        /// CA驱动测试加解密重新定义
        /// </summary>
        /// <returns>签名验签的字典信息</returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // The keys are the Chinese labels for original data, certificate and signature value,
            // and each value is fixed base64 text. A new dictionary is returned on every call, so
            // callers may change it without affecting later calls.
            return new Dictionary<string, string>{
                    { "数据原文", "MQ==" },
                    { "数据公钥", "MIID9zCCA2CgAwIBAgIQONFz1Tuw+RszyFqERtoU5DANBgkqhkiG9w0BAQUFADAqMQswCQYDVQQGEwJDTjEbMBkGA1UEChMSQ0ZDQSBPcGVyYXRpb24gQ0EyMB4XDTE3MDkxNTA1NTU0N1oXDTE4MDkxNTA1NTU0N1owgacxCzAJBgNVBAYTAkNOMRswGQYDVQQKExJDRkNBIE9wZXJhdGlvbiBDQTIxDjAMBgNVBAsTBVNDQ0lOMRQwEgYDVQQLEwtFbnRlcnByaXNlczFVMFMGA1UEAx5MADAANAAxAEAATgA3ADEAMgAxADAAMAA5ADMANwAxADAANgA0ADgAMQA2ADkAVABAbUuL1U8BThoAMwBAADAAMAAwADAAMAAwADAAMjCBnzANBgkqhkiG9w0BAQEFAAOBjQAwgYkCgYEA8NZVXI4vC3pPiaoPaghBAK4LXx4zld1WqBRs9PoRwSYiz6fZW6jMn63jRsZEJgnHXq8Vybj7SqvnST5AvsHPvpX9QE6cXIKbYMEyB4Il6IOJs3vVOSoPF4h5uo3dXMwaYjQTQWx8JrhUapgRPwa7icU+J3t3ytXsjzbXZ4PEW60CAwEAAaOCAZ4wggGaMB8GA1UdIwQYMBaAFPCN7bNBu/vvCB5VAsMxN+88FE7NMB0GA1UdDgQWBBTyDmt4O40Z2FDkkRPnyPigME2H3jALBgNVHQ8EBAMCBPAwDAYDVR0TBAUwAwEBADA7BgNVHSUENDAyBggrBgEFBQcDAQYIKwYBBQUHAwIGCCsGAQUFBwMDBggrBgEFBQcDBAYIKwYBBQUHAwgwgf8GA1UdHwSB9zCB9DBXoFWgU6RRME8xCzAJBgNVBAYTAkNOMRswGQYDVQQKExJDRkNBIE9wZXJhdGlvbiBDQTIxDDAKBgNVBAsTA0NSTDEVMBMGA1UEAxMMY3JsMTA0XzE4MTg3MIGYoIGVoIGShoGPbGRhcDovL2NlcnQ4NjMuY2ZjYS5jb20uY246Mzg5L0NOPWNybDEwNF8xODE4NyxPVT1DUkwsTz1DRkNBIE9wZXJhdGlvbiBDQTIsQz1DTj9jZXJ0aWZpY2F0ZVJldm9jYXRpb25MaXN0P2Jhc2U/b2JqZWN0Y2xhc3M9Y1JMRGlzdHJpYnV0aW9uUG9pbnQwDQYJKoZIhvcNAQEFBQADgYEAlPIpn1tF4GEzLAXLIc8jXf9ApYaOM1P6WNzBTKI4921gks62cehXuXT66MIqZzLSoik8ZoocVVvOS4IzTLu0Jcx0d25PEaweJM1SfkBo0Ggey7JvLQBm3va4E7soHTLsEzYeIBdscIJdS+yxmOOwXSdlJDvJpiDr9LzZEsNZ9sA=" },
                    { "数据签名值", "MIIFFQYJKoZIhvcNAQcCoIIFBjCCBQICAQExCzAJBgUrDgMCGgUAMAsGCSqGSIb3DQEHAaCCA/swggP3MIIDYKADAgECAhA40XPVO7D5GzPIWoRG2hTkMA0GCSqGSIb3DQEBBQUAMCoxCzAJBgNVBAYTAkNOMRswGQYDVQQKExJDRkNBIE9wZXJhdGlvbiBDQTIwHhcNMTcwOTE1MDU1NTQ3WhcNMTgwOTE1MDU1NTQ3WjCBpzELMAkGA1UEBhMCQ04xGzAZBgNVBAoTEkNGQ0EgT3BlcmF0aW9uIENBMjEOMAwGA1UECxMFU0NDSU4xFDASBgNVBAsTC0VudGVycHJpc2VzMVUwUwYDVQQDHkwAMAA0ADEAQABOADcAMQAyADEAMAAwADkAMwA3ADEAMAA2ADQAOAAxADYAOQBUAEBtS4vVTwFOGgAzAEAAMAAwADAAMAAwADAAMAAyMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQDw1lVcji8Lek+Jqg9qCEEArgtfHjOV3VaoFGz0+hHBJiLPp9lbqMyfreNGxkQmCcderxXJuPtKq+dJPkC+wc++lf1ATpxcgptgwTIHgiXog4mze9U5Kg8XiHm6jd1czBpiNBNBbHwmuFRqmBE/BruJxT4ne3fK1eyPNtdng8RbrQIDAQABo4IBnjCCAZowHwYDVR0jBBgwFoAU8I3ts0G7++8IHlUCwzE37zwUTs0wHQYDVR0OBBYEFPIOa3g7jRnYUOSRE+fI+KAwTYfeMAsGA1UdDwQEAwIE8DAMBgNVHRMEBTADAQEAMDsGA1UdJQQ0MDIGCCsGAQUFBwMBBggrBgEFBQcDAgYIKwYBBQUHAwMGCCsGAQUFBwMEBggrBgEFBQcDCDCB/wYDVR0fBIH3MIH0MFegVaBTpFEwTzELMAkGA1UEBhMCQ04xGzAZBgNVBAoTEkNGQ0EgT3BlcmF0aW9uIENBMjEMMAoGA1UECxMDQ1JMMRUwEwYDVQQDEwxjcmwxMDRfMTgxODcwgZiggZWggZKGgY9sZGFwOi8vY2VydDg2My5jZmNhLmNvbS5jbjozODkvQ049Y3JsMTA0XzE4MTg3LE9VPUNSTCxPPUNGQ0EgT3BlcmF0aW9uIENBMixDPUNOP2NlcnRpZmljYXRlUmV2b2NhdGlvbkxpc3Q/YmFzZT9vYmplY3RjbGFzcz1jUkxEaXN0cmlidXRpb25Qb2ludDANBgkqhkiG9w0BAQUFAAOBgQCU8imfW0XgYTMsBcshzyNd/0Clho4zU/pY3MFMojj3bWCSzrZx6Fe5dProwipnMtKiKTxmihxVW85LgjNMu7QlzHR3bk8RrB4kzVJ+QGjQaB7Lsm8tAGbe9rgTuygdMuwTNh4gF2xwgl1L7LGY47BdJ2UkO8mmIOv0vNkSw1n2wDGB4zCB4AIBATA+MCoxCzAJBgNVBAYTAkNOMRswGQYDVQQKExJDRkNBIE9wZXJhdGlvbiBDQTICEDjRc9U7sPkbM8hahEbaFOQwCQYFKw4DAhoFADANBgkqhkiG9w0BAQEFAASBgOZAfD8MSm8NLqVKxZfVN4vlebmxjuBI4omBERft6w5lfd0LaAhgAFG7BN7Pvn2k//Hp6SXOOxtvcNMksuDhCqZy3C8pgpwPx8zl3sxaY5H2TsDdKJb5UUQQxIgoLsM6stpAEM8K40Fpox7WxFypFMNfBuS9HHiinh+oO1CMEf82" }
                };
        }
    }
}
