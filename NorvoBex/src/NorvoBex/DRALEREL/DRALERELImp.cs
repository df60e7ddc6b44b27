/*
 * Wraps a COM crypto component, reached through late binding, that signs, verifies,
 * envelope-encrypts and decrypts with certificates. It also emits the browser script and object
 * tags that drive the same component on the client. CAInit creates the component from its CLSID
 * and stores it in CryptoAgent. The certificate, signing, encryption and decryption calls all
 * reach it through InvokeMember, so they land in their catch blocks if CAInit has not run or has
 * failed; DataVerifyOnServer is the one call that creates the component itself. Istrue and Istrue1
 * cache the results of selecting the signing and encryption certificates; they are filled lazily
 * and cleared by CAClose. Failures are logged and returned as empty strings or "0"/"1" codes
 * instead of being thrown.
 */
using NorvoBex.DRALEREL;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace NorvoBex.DRALEREL
{

    internal class DRALERELImp : CommonCA
    {

        private string[] ProgIDS = new string[] { "", "" };

        public override int CAType()
        {
            return 124;
        }

        /// <summary>
        /// Holds the component instance created by CAInit or by DataVerifyOnServer. It is null
        /// before init and after CAClose; a call made then throws a NullReferenceException, which
        /// the caller's catch block logs and turns into its failure value.
        /// </summary>
        private object CryptoAgent;
        /// <summary>
        /// Set to true once SelectCertificate reports success. While it is false, CertInit and
        /// SignData call SelectCertificate again, so a failed selection is retried on the next call
        /// instead of being remembered.
        /// </summary>
        private bool Istrue = false;
        /// <summary>
        /// Holds the text returned by SelectEncryptCertificate. An empty value means no selection
        /// has been made yet, so CertInit and GetEncryptSK keep calling it until it returns a
        /// non-empty result.
        /// </summary>
        private string Istrue1 = "";
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        public override int CAInit(int CAType)
        {
            try
            {
                // GetTypeFromCLSID resolves the COM class and Activator.CreateInstance creates the
                // instance. If creation throws, for example because the class is not registered,
                // the catch logs the message and stack trace and returns 0 to signal that init
                // failed.
                Type type = System.Type.GetTypeFromCLSID(new Guid("111F41A3-6D87-406C-941E-0275B5BFEBB9"));
                CryptoAgent = Activator.CreateInstance(type);
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog($"SZRQCA驱动初始化异常：{ex.Message + Environment.NewLine}" + $"SZRQCA错误堆栈为：{ex.StackTrace}");
                return 0;
            }
        }

        public override void CAClose()
        {
            // Clearing the instance and both cache fields together means the next session must
            // call CAInit again, and both certificates are selected afresh.
            CryptoAgent = null;
            Istrue = false;
            Istrue1 = "";
        }

        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Selection is attempted only while Istrue is false. Convert.ToBoolean turns the
                // component's return value into the flag, and an exception here skips the
                // encryption step below.
                if (!Istrue)
                {
                    Istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "OU=SCZL", "", "" }));
                }
                // The encryption certificate is selected only when nothing is cached. Its result
                // is stored as text, and a null return would throw on ToString and end in the
                // catch.
                if (string.IsNullOrEmpty(Istrue1))
                {
                    Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "OU=SCZL", "", "" }).ToString();
                }
                // The return value reflects only the signing certificate. For example, if signing
                // selection succeeds but the encryption selection returns empty text, the result
                // is still 1, and GetEncryptSK retries the encryption selection later.
                return Istrue ? 1 : 0;
            }
            catch (Exception ex)
            {
                ShowLog($"SZRQCA证书初始化异常：{ex.Message + Environment.NewLine}" + $"SZRQCA错误堆栈为：{ex.StackTrace}");
                return 0;
            }
        }


        public override string GetCertSN()
        {
            try
            {
                // Each certificate getter asks GetSignCertInfo for one named field and returns its
                // ToString(). A null result or a missing component ends in the catch, which logs
                // and returns an empty string.
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "SerialNumber" }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog($"SZRQCA证书获取序列号异常：{ex.Message + Environment.NewLine}" + $"SZRQCA错误堆栈为：{ex.StackTrace}");
                return "";
            }
        }
        public override string GetCertUnitName()
        {
            try
            {
                // Returns the second '@'-separated part of the subject CN. For example, "A@B@C"
                // gives "B". A CN with no '@' makes index 1 out of range, which is logged and
                // returned as an empty string.
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "SubjectCN" }).ToString().Split('@')[1];
            }
            catch (Exception ex)
            {
                ShowLog($"SZRQCA证书获取单位名称异常：{ex.Message + Environment.NewLine}" + $"SZRQCA错误堆栈为：{ex.StackTrace}");
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertTimeTo" }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog($"SZRQCA证书获取证书有效期异常：{ex.Message + Environment.NewLine}" + $"SZRQCA错误堆栈为：{ex.StackTrace}");
                return "";
            }
        }
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // Queries the IssuerDN field of the signing certificate.
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "IssuerDN" }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog($"SZRQCA证书获取证书颁发者异常：{ex.Message + Environment.NewLine}" + $"SZRQCA错误堆栈为：{ex.StackTrace}");
                return "";
            }
        }
        public override string GetCertConext()
        {
            try
            {
                // Returns the certificate content field; the log message labels a failure here as
                // reading the signing certificate's public key.
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertContent" }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog($"SZRQCA证书获取签名证书公钥异常：{ex.Message + Environment.NewLine}" + $"SZRQCA错误堆栈为：{ex.StackTrace}");
                return "";
            }
        }

        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // Runs the same lazy selection as CertInit first. The SignMsgPKCS7 call below is
                // made whether or not that selection succeeded.
                if (!Istrue)
                {
                    Istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "OU=SCZL", "", "" }));
                }
                // Passes the data, the digest name "SHA-1" and false as the third argument, and
                // returns the component's result as text.
                return CryptoAgent.GetType().InvokeMember("SignMsgPKCS7", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, "SHA-1", false }).ToString();
            }
            catch (Exception ex)
            {
                // The log line also carries the text that was being signed.
                ShowLog($"SZRQCA签名异常：{ex.Message + Environment.NewLine}" + $"SZRQCA错误堆栈为：{ex.StackTrace}" + $"签名原文：{strData}");
                return "";
            }
        }


        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Calls the detached-signature check with the signature first, the algorithm name
                // "SM2" second and the original text third. It returns "1" when the check is true;
                // a false result or an exception gives "0".
                if (Convert.ToBoolean(CryptoAgent.GetType().InvokeMember(
                    "VerifyMsgSignaturePKCS7Detached", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { StrDs, "SM2", strOrgData })))
                {
                    return "1";
                }
                return "0";
            }
            catch (Exception ex)
            {
                // The log records the original text, the certificate text and the signature value
                // that were passed in.
                ShowLog($"SZRQCA验签异常：{ex.Message + Environment.NewLine}" + $"SZRQCA错误堆栈为：{ex.StackTrace}" + $"验签原文：{strOrgData}" + $"验签签名证书公钥：{strCer}" + $"验签签名值：{StrDs}");
                return "0";
            }
        }

        /// <summary>
        /// 服务器端验签
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Unlike the other calls, this one does not need CAInit. It creates the component
                // on first use and keeps it in CryptoAgent, so later calls reuse it.
                if (CryptoAgent == null)
                {
                    Type type = System.Type.GetTypeFromCLSID(new Guid("111F41A3-6D87-406C-941E-0275B5BFEBB9"));
                    CryptoAgent = Activator.CreateInstance(type);
                }
                // The codes here are the reverse of DataVerify's: "0" means the signature
                // verified, and "1" means it did not or that some step threw.
                if (Convert.ToBoolean(CryptoAgent.GetType().InvokeMember(
                    "VerifyMsgSignaturePKCS7Detached", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { Ds, "SM2", OrgDate })))
                {
                    return "0";
                }
                return "1";
            }
            catch (Exception ex)
            {
                // Errors go to WriteLog at error level rather than to ShowLog.
                WriteLog(CABase.LogLevel.Error, $"SZRQCA服务器验签异常：{ex.Message + Environment.NewLine}" + $"SZRQCA错误堆栈为：{ex.StackTrace}");
                return "1";
            }
        }


        public override string EpClientAxdName()
        {
            return "";
        }


        public override string GetCertEncrypt()
        {
            try
            {
                // Reads the content field of the selected encryption certificate through
                // GetEncryptCertInfo, not GetSignCertInfo.
                return CryptoAgent.GetType().InvokeMember("GetEncryptCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertContent" }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog($"SZRQCA证书获取加密证书公钥异常：{ex.Message + Environment.NewLine}" + $"SZRQCA错误堆栈为：{ex.StackTrace}");
                return "";
            }
        }

        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // res stays empty unless one of the encryption calls below succeeds.
            string res = "";
            string cert = "";
            // An existing file switches to encrypting for the certificate in that file. A path
            // that does not exist falls back to the device branch; File.Exists also returns false
            // for null or empty paths.
            if (File.Exists(strCertPath))
            {
                ShowLog("\tSZRQCA使用软证书加密");
                // Strips the PEM header, footer and line breaks so that only the base64 body is
                // left. For example, "-----BEGIN CERTIFICATE-----\r\nMIIB\r\nAQ==\r\n-----END
                // CERTIFICATE-----" becomes "MIIBAQ==". The file is read outside the try block.
                cert = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                cert = cert.Replace("\r", "");
                cert = cert.Replace("\n", "");
                try
                {
                    // The encryption certificate is selected in this branch too, before the
                    // certificate-based call.
                    if (string.IsNullOrEmpty(Istrue1))
                    {
                        Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "OU=SCZL", "", "" }).ToString();
                    }
                    // Passes the certificate body, "SM2", the data and the symmetric algorithm
                    // name "RC4", and returns the envelope as text.
                    res = CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx_ByCert", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { cert, "SM2", strData, "RC4" }).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog($"SZRQCA证书公钥加密异常：{ex.Message + Environment.NewLine}" + $"SZRQCA错误堆栈为：{ex.StackTrace}");
                    return "";
                }
            }
            else
            {
                // This branch handles a missing file or path.
                ShowLog("\tSZRQCA使用CA锁加密");
                try
                {
                    if (string.IsNullOrEmpty(Istrue1))
                    {
                        Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "OU=SCZL", "", "" }).ToString();
                    }


                    // Only the data and "RC4" are passed here; no certificate text is given.
                    res = CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, "RC4" }).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog($"SZRQCA读Key加密异常：{ex.Message + Environment.NewLine}" + $"SZRQCA错误堆栈为：{ex.StackTrace}");
                    return "";
                }
            }
            return res;
        }

        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Passes the envelope text and "SM2". No certificate selection happens first,
                // unlike in encryption.
                return CryptoAgent.GetType().InvokeMember("DecryptMsgCMSEnvelopeEx", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, "SM2" }).ToString(); ;
            }
            catch (Exception ex)
            {
                ShowLog($"SZRQCA数据解密异常：{ex.Message + Environment.NewLine}" + $"SZRQCA错误堆栈为：{ex.StackTrace}");
                return "";
            }
        }

        /// <summary>
        /// 获取客户端JS
        /// </summary>
        /// <returns></returns>
        public override System.Text.StringBuilder EpClientJS()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // UseCustomLayOut chooses between two variants of the same script. The first variant
            // only returns values. The second also writes each value into a page field whose id is
            // built from the [PID] token; for example, ClientSignCertSN sets [PID]SN.
            if (this.UseCustomLayOut)
            {
                // istrue and istrue1 are the client-side counterparts of Istrue and Istrue1.
                // SignInit and EncryInit select a certificate only while these are unset, and they
                // call ThrowEx if the selection fails.
                sb.AppendLine(@"var istrue =false;var istrue1='';");
                sb.AppendLine(@"function SignInit(){if(!istrue){istrue=$$('CryptoAgent').SelectCertificate('OU=SCZL','','');if(!istrue){ThrowEx('初始化签名证书失败！！');}}}");
                sb.AppendLine(@"function EncryInit(){if(istrue1==''){istrue1=$$('CryptoAgent').SelectEncryptCertificate('OU=SCZL','','');if(istrue1==''){ThrowEx('初始化加密证书失败！！');}}}");
                // A selection failure is caught and rethrown with a message telling the user to
                // use IE and check the driver installation.
                sb.AppendLine(@"EpCaObj.prototype.InitClientCert = function () { try{ SignInit(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                sb.AppendLine(@"EpCaObj.prototype.ClientSignCertSN = function () {try{ return $$('CryptoAgent').GetSignCertInfo('SerialNumber');}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                // Uses the same '@' split as GetCertUnitName, so "A@B@C" again yields "B".
                sb.AppendLine(@"EpCaObj.prototype.ClientSignCertCN = function () {try{ var cn = $$('CryptoAgent').GetSignCertInfo('SubjectCN');return cn.split('@')[1];}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.SignCert = function () {try{return $$('CryptoAgent').GetSignCertInfo('CertContent');}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                // EncCert runs EncryInit first, so reading the encryption certificate also selects
                // it on first use.
                sb.AppendLine(@"EpCaObj.prototype.EncCert = function () {try{EncryInit();return $$('CryptoAgent').GetEncryptCertInfo('CertContent');}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.DeviceNum = function () {try{return $$('SMObj').WebGetKeySn();}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.CertSubjectKeyID = function () {try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.QianZhangInfo =  function () {try{ return $$('JGobj').ReadSignature();}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.CertYouXiaoQi = function () {try{ return $$('CryptoAgent').GetSignCertInfo(""CertTimeTo"");}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('pObj').ReadSealInfo(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // Uses the same method and arguments as the server-side SignData, after SignInit.
                sb.AppendLine(@"EpCaObj.prototype.SignData = function (OrgData) {try{ SignInit(); return $$('CryptoAgent').SignMsgPKCS7(OrgData, 'SHA-1', false);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('CryptoAgent').VerifyMsgSignaturePKCS7Detached(SinInfo, 'SM2', OrgData);}catch(ex){ThrowEx('数据验签出现异常!');}}");
                sb.AppendLine(@"EpCaObj.prototype.Encrypt = function (OrgData) {try{ EncryInit();return $$('CryptoAgent').EncryptMsgCMSEnvelopeEx(OrgData,'RC4');}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");

                // The decryption error message appends ex.description from the thrown script
                // error.
                sb.AppendLine(@"EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('CryptoAgent').DecryptMsgCMSEnvelopeEx(JiaMiData, 'SM2');}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                sb.AppendLine(@"EpCaObj.prototype.Bfjg = function () { try{ return $$('CryptoAgent').GetSignCertInfo('IssuerDN');}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(4, pwd, 'CFCA FOR UKEY CSP v1.1.0');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            }
            else
            {
                // This is the field-filling variant. Apart from the writes into [PID] fields, its
                // functions match the block above.
                sb.AppendLine(@"var istrue =false;var istrue1='';");
                sb.AppendLine(@"function SignInit(){if(!istrue){istrue=$$('CryptoAgent').SelectCertificate('OU=SCZL','','');if(!istrue){ThrowEx('初始化签名证书失败！！');}}}");
                sb.AppendLine(@"function EncryInit(){if(istrue1==''){istrue1=$$('CryptoAgent').SelectEncryptCertificate('OU=SCZL','','');if(istrue1==''){ThrowEx('初始化加密证书失败！！');}}}");
                sb.AppendLine(@"EpCaObj.prototype.InitClientCert = function () { try{ SignInit(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                sb.AppendLine(@"EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('SerialNumber'); $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.ClientSignCertCN = function () {try{ var cn = $$('CryptoAgent').GetSignCertInfo('SubjectCN');cn= cn.split('@')[1]; $$('[PID]CN').value=cn;return cn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.SignCert = function () {try{var rtn1 = $$('CryptoAgent').GetSignCertInfo('CertContent');$$('[PID]PublicKey').value = rtn1;return rtn1;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.EncCert = function () {try{EncryInit();var rtn2 = $$('CryptoAgent').GetEncryptCertInfo('CertContent'); $$('[PID]EPublicKey').value=rtn2;return rtn2;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.DeviceNum = function () {try{var rtn3 =$$('SMObj').WebGetKeySn(); $$('[PID]DeviceNum').value=rtn3; return rtn3;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                // This variant also clears [PID]CK to an empty string before returning empty.
                sb.AppendLine(@"EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('[PID]CK').value ='';return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.QianZhangInfo =  function () {try{ var rtn4 = $$('JGobj').ReadSignature();$$('[PID]QZ').value=rtn4; return rtn4;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn5 = $$('CryptoAgent').GetSignCertInfo(""CertTimeTo"");$$('[PID]YXQ').value=rtn5;return rtn5; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('pObj').ReadSealInfo(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // The original text is written to [PID]OrgData before SignInit, so it stays there
                // even if signing then fails. [PID]DS is set only after a successful call.
                sb.AppendLine(@"EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData;SignInit(); var rtn6 = $$('CryptoAgent').SignMsgPKCS7(OrgData, 'SHA-1', false);$$('[PID]DS').value=rtn6; return rtn6;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('CryptoAgent').VerifyMsgSignaturePKCS7Detached(SinInfo, 'SM2', OrgData);}catch(ex){ThrowEx('数据验签出现异常!');}}");
                sb.AppendLine(@"EpCaObj.prototype.Encrypt = function (OrgData) {try{ EncryInit();return $$('CryptoAgent').EncryptMsgCMSEnvelopeEx(OrgData,'RC4');}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");

                sb.AppendLine(@"EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('CryptoAgent').DecryptMsgCMSEnvelopeEx(JiaMiData, 'SM2');}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                sb.AppendLine(@"EpCaObj.prototype.Bfjg = function () { try{ return $$('CryptoAgent').GetSignCertInfo('IssuerDN');}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(4, pwd, 'CFCA FOR UKEY CSP v1.1.0');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            }
            // The caller receives the builder itself and can append to it further.
            return sb;
        }

        /// <summary>
        /// 获取客户端Object
        /// </summary>
        /// <returns></returns>
        public override System.Text.StringBuilder EpClientObj()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // Emits zero-sized object tags. Their ids CryptoAgent, SMObj and JGobj are the names
            // the EpClientJS script looks up, and the first tag uses the same CLSID that CAInit
            // creates on the server.
            sb.AppendLine(@"<object classid='clsid:111F41A3-6D87-406C-941E-0275B5BFEBB9' width='0' height='0' id='CryptoAgent' ></object>");
            sb.AppendLine(@"<object classid='clsid:C044E18E-417C-441C-8156-91D9F5544E02' width='0' height='0' id='SMObj' ></object>");
            sb.AppendLine(@"<object classid='clsid:101718EA-1CBC-41F4-9198-3E365FF77EA8' width='0' height='0' id='JGobj' ></object>");
            return sb;
        }

        /// <summary>
        /// 获取客户端JS
        /// </summary>
        /// <returns></returns>
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // Returns an empty builder, so nothing is added for this case.
            return sb;
        }

        public override int CheckUserPin(string strPwd)
        {
            return 2;
        }

        public override int GetCerType()
        {
            return 1;
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // Builds a new dictionary on every call, with three fixed entries: the original data,
            // the public certificate and a signature value. The keys are distinct, so the Add
            // calls cannot collide.
            Dictionary<string, string> dtiem = new Dictionary<string, string>();
            dtiem.Add("数据原文", "MQ==");
            dtiem.Add("数据公钥", "MIIDQzCCAuegAwIBAgIFQBY0hCUwDAYIKoEcz1UBg3UFADBcMQswCQYDVQQGEwJDTjEwMC4GA1UECgwnQ2hpbmEgRmluYW5jaWFsIENlcnRpZmljYXRpb24gQXV0aG9yaXR5MRswGQYDVQQDDBJDRkNBIEFDUyBTTTIgT0NBMzEwHhcNMTcwNTAzMDgwMDE5WhcNMTgwNTAzMDgwMDE5WjB4MQswCQYDVQQGEwJDTjEXMBUGA1UECgwOQ0ZDQSBBQ1MgT0NBMzExDTALBgNVBAsMBFNDWkwxFTATBgNVBAsMDEluZGl2aWR1YWwtMjEqMCgGA1UEAwwhU0NaTEDlvKDkuIlAMDMyMDU4MjE5NjUwNzIzMDI3MkAxMFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEppMk8AyjedPd5sqrv1PhuQZnKhv4QWy1rPdiDqr/MCNyssD4yRdks6BEVdNMcKRi0a9hWHXsUUETAZoGNzICJKOCAXYwggFyMGwGCCsGAQUFBwEBBGAwXjAoBggrBgEFBQcwAYYcaHR0cDovL29jc3AuY2ZjYS5jb20uY24vb2NzcDAyBggrBgEFBQcwAoYmaHR0cDovL2NybC5jZmNhLmNvbS5jbi9vY2EzMS9vY2EzMS5jZXIwHwYDVR0jBBgwFoAUCNjRJsRIfZzsrJjp8X9iuYDOqUUwSAYDVR0gBEEwPzA9BghggRyG7yoBBDAxMC8GCCsGAQUFBwIBFiNodHRwOi8vd3d3LmNmY2EuY29tLmNuL3VzL3VzLTE0Lmh0bTAMBgNVHRMBAf8EAjAAMDsGA1UdHwQ0MDIwMKAuoCyGKmh0dHA6Ly9jcmwuY2ZjYS5jb20uY24vb2NhMzEvU00yL2NybDU5LmNybDAOBgNVHQ8BAf8EBAMCBsAwHQYDVR0OBBYEFBIRSA4vyQv2ocosoat9dz2H76OQMB0GA1UdJQQWMBQGCCsGAQUFBwMCBggrBgEFBQcDBDAMBggqgRzPVQGDdQUAA0gAMEUCIQD0ixYo7ymZ9WEgvqPx6YVO5H5MEWv/ZZzYWXJ5ZIRFigIgHfJ8cOvUJvuq+pCkEkzKhbRORi92FZKBc6UND041VY8=");
            dtiem.Add("数据签名值", "MIIEVgYKKoEcz1UGAQQCAqCCBEYwggRCAgEBMQ4wDAYIKoEcz1UBgxEFADAMBgoqgRzPVQYBBAIBoIIDRzCCA0MwggLnoAMCAQICBUAWNIQlMAwGCCqBHM9VAYN1BQAwXDELMAkGA1UEBhMCQ04xMDAuBgNVBAoMJ0NoaW5hIEZpbmFuY2lhbCBDZXJ0aWZpY2F0aW9uIEF1dGhvcml0eTEbMBkGA1UEAwwSQ0ZDQSBBQ1MgU00yIE9DQTMxMB4XDTE3MDUwMzA4MDAxOVoXDTE4MDUwMzA4MDAxOVoweDELMAkGA1UEBhMCQ04xFzAVBgNVBAoMDkNGQ0EgQUNTIE9DQTMxMQ0wCwYDVQQLDARTQ1pMMRUwEwYDVQQLDAxJbmRpdmlkdWFsLTIxKjAoBgNVBAMMIVNDWkxA5byg5LiJQDAzMjA1ODIxOTY1MDcyMzAyNzJAMTBZMBMGByqGSM49AgEGCCqBHM9VAYItA0IABKaTJPAMo3nT3ebKq79T4bkGZyob+EFstaz3Yg6q/zAjcrLA+MkXZLOgRFXTTHCkYtGvYVh17FFBEwGaBjcyAiSjggF2MIIBcjBsBggrBgEFBQcBAQRgMF4wKAYIKwYBBQUHMAGGHGh0dHA6Ly9vY3NwLmNmY2EuY29tLmNuL29jc3AwMgYIKwYBBQUHMAKGJmh0dHA6Ly9jcmwuY2ZjYS5jb20uY24vb2NhMzEvb2NhMzEuY2VyMB8GA1UdIwQYMBaAFAjY0SbESH2c7KyY6fF/YrmAzqlFMEgGA1UdIARBMD8wPQYIYIEchu8qAQQwMTAvBggrBgEFBQcCARYjaHR0cDovL3d3dy5jZmNhLmNvbS5jbi91cy91cy0xNC5odG0wDAYDVR0TAQH/BAIwADA7BgNVHR8ENDAyMDCgLqAshipodHRwOi8vY3JsLmNmY2EuY29tLmNuL29jYTMxL1NNMi9jcmw1OS5jcmwwDgYDVR0PAQH/BAQDAgbAMB0GA1UdDgQWBBQSEUgOL8kL9qHKLKGrfXc9h++jkDAdBgNVHSUEFjAUBggrBgEFBQcDAgYIKwYBBQUHAwQwDAYIKoEcz1UBg3UFAANIADBFAiEA9IsWKO8pmfVhIL6j8emFTuR+TBFr/2Wc2FlyeWSERYoCIB3yfHDr1Cb7qvqQpBJMyoW0TkYvdhWSgXOlDQ9ONVWPMYHTMIHQAgEBMGUwXDELMAkGA1UEBhMCQ04xMDAuBgNVBAoMJ0NoaW5hIEZpbmFuY2lhbCBDZXJ0aWZpY2F0aW9uIEF1dGhvcml0eTEbMBkGA1UEAwwSQ0ZDQSBBQ1MgU00yIE9DQTMxAgVAFjSEJTAMBggqgRzPVQGDEQUAMA0GCSqBHM9VAYItAQUABEcwRQIgWFDM1LCWzGfkKe1YLKzKoCUpTGO3T6r1gd90QhVPvusCIQDSG8BY/4+XYQNedW5SkoHnnocZBlMHosPFflcUNqlDGQ==");
            return dtiem;
        }
    }

}
