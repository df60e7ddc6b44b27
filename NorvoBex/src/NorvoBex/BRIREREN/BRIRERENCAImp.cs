/*
 * Wraps a COM crypto component, created from a fixed CLSID, behind the CommonCA overrides for
 * server-side signing, verifying, enveloping and certificate reads. It also emits the HTML object
 * tags and JavaScript that drive the same component in the browser. CAInit must run first because
 * almost every method calls into CryptoAgent through late-bound InvokeMember; only
 * DataVerifyOnServer creates the agent itself when it is null. Istrue and Istrue1 cache the
 * signing-certificate selection and the encryption-certificate selection result, so each selection
 * runs once until CAClose clears both. The generated script keeps its own istrue/istrue1 pair with
 * the same one-time selection pattern.
 */
using System;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;

namespace NorvoBex.BRIREREN
{
	///<resume>设计说明：NETCA客户端控件实现类 </resume> 
    internal class BRIRERENCAImp : CommonCA
    {
        /// <summary>
        /// GetProgID returns this same two-element array, not a copy, so a caller that changes it
        /// changes it here too.
        /// </summary>
        private string[] ProgIDS = { "", "" };

        /// <summary>
        /// Created in CAInit, or lazily in DataVerifyOnServer. Every call on it goes through
        /// reflection InvokeMember with no typed interface, so a misspelled member name or wrong
        /// argument list fails only at run time.
        /// </summary>
        private object CryptoAgent = null;
        /// <summary>
        /// Set to true once SelectCertificate reports success. While it is false, CertInit and
        /// SignData call SelectCertificate again.
        /// </summary>
        private bool Istrue = false;
        /// <summary>
        /// Holds the result string of SelectEncryptCertificate. An empty value means no encryption
        /// certificate has been selected yet, and it triggers another selection in CertInit and
        /// GetEncryptSK.
        /// </summary>
        private string Istrue1 = "";
        public override string[] GetProgID() { return this.ProgIDS; }
        /// <summary>
        /// CAType is not read. Returns 1 when the type is resolved and an instance created, and 0
        /// when either step throws, for example when the COM class cannot be created on this
        /// machine.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                Type type = Type.GetTypeFromCLSID(new Guid("43D6811F-686B-469B-8703-DEACEFC0E9EB"));
                this.CryptoAgent = Activator.CreateInstance(type);
                return 1;
            }
            catch
            { return 0; }
        }
        /// <summary>
        /// Drops the agent reference and resets both selection caches, so the next CertInit after a
        /// fresh CAInit selects certificates again.
        /// </summary>
        public override void CAClose() { this.CryptoAgent = null; this.Istrue = false; this.Istrue1 = ""; }
        /// <summary>
        /// The three parameters are not read; the certificates come from the agent's own selection.
        /// Returns 1 only when the signing certificate is selected; the encryption selection also
        /// runs, but its outcome does not change the result. Any exception, including calling
        /// before CAInit while CryptoAgent is still null, yields 0.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            
             try {
                 if (!Istrue)
                 {
                     // Convert.ToBoolean turns a null return into false, so Istrue stays false and
                     // the next call retries the selection.
                     this.Istrue = Convert.ToBoolean(this.CryptoAgent.GetType().InvokeMember("SelectCertificate", System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { "", "", "" }));
                 }
                 if (string.IsNullOrEmpty(Istrue1))
                 {
                     // ToString throws on a null return; the catch below turns that into 0.
                     this.Istrue1 = this.CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { "", "", "" }).ToString();
                 }
                 return Istrue ? 1 : 0;
            }
            catch (Exception)
            { return 0; }
        }
        /// <summary>
        /// Each certificate getter from here to GetCertConext reads one named field of the selected
        /// signing certificate through GetSignCertInfo. None of them catch exceptions, so a null
        /// agent or a null result propagates to the caller.
        /// </summary>
        public override string GetCertSN()
        {
            object strCertInfo = this.CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { "SerialNumber" });
            return strCertInfo.ToString();
        }
        public override string GetCertUnitName()
        {
            return this.CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { "SubjectCN" }).ToString();
        }
        public override string GetCertValidDate()
        {
            object strCertInfo = this.CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { "CertTimeTo" });
            return strCertInfo.ToString();
        }
        /// <summary>
        /// The field requested is always "IssuerDN", whatever WhichDN holds.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            return this.CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { "IssuerDN" }).ToString();
        }
        public override string GetCertConext()
        {
            return this.CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { "CertContent" }).ToString();
        }
        /// <summary>
        /// Runs the same one-time selection as CertInit, then signs strData with the fixed hash
        /// name "SHA-1" and false as the third argument. The browser script's SignData passes true
        /// there instead. Exceptions are not caught.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            if (!Istrue)
            {
                this.Istrue = Convert.ToBoolean( this.CryptoAgent.GetType().InvokeMember("SelectCertificate", System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { "", "", "" }));
            }
                object strCertInfo = this.CryptoAgent.GetType().InvokeMember("SignMsgPKCS7", System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { strData, "SHA-1", false });
                return strCertInfo.ToString();
        }
        public override string DataVerify(string strOrgData, string strCer, string StrDs, Int16 nDigest, string strAddress, Int16 intPort, Int16 intSerVerify)
        {
            try
            {
                // The certificate type comes from the locally selected signing certificate, not
                // from strCer; strCer, nDigest, strAddress, intPort and intSerVerify are not read.
                string CertType  = this.CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { "CertType" }).ToString();
                object ISVerify  = this.CryptoAgent.GetType().InvokeMember("VerifyMsgSignaturePKCS7Detached", System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] {StrDs,CertType,strOrgData});
                // Returns "1" when verification comes back true, and "0" for false or any
                // exception.
                if (Convert.ToBoolean(ISVerify))
                    return "1";
                return "0";
            }
            catch (Exception)
            {
                return "0";
            }
        }
        /// <summary>
        /// The result codes are the reverse of DataVerify. "0" means the detached signature
        /// verified, and "1" means it did not or an exception occurred. Cer is not read.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // This method creates the agent itself when CAInit has not run or CAClose has
                // cleared it.
                if (this.CryptoAgent == null)
                {
                    Type type = Type.GetTypeFromCLSID(new Guid("43D6811F-686B-469B-8703-DEACEFC0E9EB"));
                    this.CryptoAgent = Activator.CreateInstance(type);
                } 
                string CertType = this.CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { "CertType" }).ToString();
                object ISVerify = this.CryptoAgent.GetType().InvokeMember("VerifyMsgSignaturePKCS7Detached", System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { Ds,CertType,OrgDate });                
                if (Convert.ToBoolean(ISVerify))
                    return "0";
                return "1";
            }
            catch (Exception)
            {
                return "1";
            }
        }
        /// <summary>
        /// Unlike GetEncryptSK, this reads the encryption certificate content without running
        /// SelectEncryptCertificate first, and it does not catch exceptions.
        /// </summary>
        public override string GetCertEncrypt()
        {
            object strCertInfo = this.CryptoAgent.GetType().InvokeMember("GetEncryptCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { "CertContent" });
            return strCertInfo.ToString();

        }
        /// <summary>
        /// If a file exists at strCertPath, envelopes strData for the certificate in that file.
        /// Otherwise it uses the agent's method that takes only the data and the "RC4" name. Both
        /// paths make sure the encryption certificate was selected.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            if (File.Exists(strCertPath))//strCertPath为证书路径
            {
                // For example, a file holding "-----BEGIN
                // CERTIFICATE-----\r\nMIIB\r\nQUJD\r\n-----END CERTIFICATE-----" becomes
                // "MIIBQUJD" after this and the two line-break removals. That bare Base64 body is
                // what gets passed on.
                string content = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");//去除证书头尾标志
                content = content.Replace("\r", "");
                content = content.Replace("\n", "");
                if (string.IsNullOrEmpty(Istrue1))
                {
                    this.Istrue1 = this.CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { "", "", "" }).ToString();
                }
                // Passes the stripped certificate text, "SM2", the data and "RC4", in that order.
                object strCertInfo = this.CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx_ByCert", System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { content, "SM2", strData, "RC4" });
                return strCertInfo.ToString();
            }
            else
            {
                //初始化当前外发对象的加密证书及私钥信息
                if (string.IsNullOrEmpty(Istrue1))
                {
                    this.Istrue1 = this.CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { "", "", "" }).ToString();
                }
                //调用控件的加密方法
                object strCertInfo = this.CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx", System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { strData,  "RC4" });
                return strCertInfo.ToString();
            }
        }
        /// <summary>
        /// Reads the signing certificate's CertType and passes it, with the enveloped data, to
        /// DecryptMsgCMSEnvelopeEx. No selection step runs here, and exceptions are not caught.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            //自己的签名证书类型
            string strSingCertType = this.CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { "CertType" }).ToString();
            //解密
            object strCertInfo = this.CryptoAgent.GetType().InvokeMember("DecryptMsgCMSEnvelopeEx", System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { strData, strSingCertType });
            return strCertInfo.ToString();
        }
        /// <summary>
        /// Builds script that adds methods to EpCaObj.prototype, calling the objects with ids
        /// 'CryptoAgent' and 'JSAx' that EpClientObj emits, so those ids must stay in step. Both
        /// branches define the same members. Without UseCustomLayOut, the getters and SignData also
        /// write their values into page fields whose ids start with the [PID] token.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder strFunc = new StringBuilder();
            if (this.UseCustomLayOut)
            {
                // Script-side counterparts of Istrue and Istrue1. SignInit and EncryInit select
                // once and call ThrowEx when the selection comes back false or empty.
                strFunc.AppendLine("var istrue =false;var istrue1='';");
                strFunc.AppendLine("function SignInit(){if(!istrue){istrue=$$('CryptoAgent').SelectCertificate('','','');if(!istrue){ThrowEx('初始化签名证书失败！！');}}}");
                strFunc.AppendLine("function EncryInit(){if(istrue1==''){istrue1=$$('CryptoAgent').SelectEncryptCertificate('','','');if(istrue1==''){ThrowEx('初始化加密证书失败！！');}}}");
                strFunc.AppendLine("EpCaObj.prototype.InitClientCert = function () { SignInit(); return true;}");
                strFunc.AppendLine("EpCaObj.prototype.ClientSignCertSN = function() { try{ return $$('CryptoAgent').GetSignCertInfo('SerialNumber'); } catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                strFunc.AppendLine("EpCaObj.prototype.ClientSignCertCN = function() { try{ return $$('CryptoAgent').GetSignCertInfo('SubjectCN');}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                strFunc.AppendLine("EpCaObj.prototype.SignCert = function() { try{ return $$('CryptoAgent').GetSignCertInfo('CertContent');}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                strFunc.AppendLine("EpCaObj.prototype.EncCert = function() { try{ EncryInit();return $$('CryptoAgent').GetEncryptCertInfo('CertContent');}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');} }");
                strFunc.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ return $$('JSAx').ReadSerial(4);}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                strFunc.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { return '';}");
                strFunc.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ return $$('JSAx').ReadSealInfo();}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                strFunc.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ return $$('CryptoAgent').GetSignCertInfo('CertTimeTo');}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // Client signing passes true as the third SignMsgPKCS7 argument. Verification here
                // uses the attached variant with only the signature and certificate type, so
                // OrgData and SingCerInfo are not read.
                strFunc.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ return $$('CryptoAgent').SignMsgPKCS7(OrgData, 'SHA-1', true);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                strFunc.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo){ try{ var type = $$('CryptoAgent').GetSignCertInfo('CertType'); return $$('CryptoAgent').VerifyMsgSignaturePKCS7Attached(SinInfo, type); }catch(ex){ThrowEx('数据验签出现异常!');}}");
                // Signs the value returned by HashFile on an 'iWebOA' object, then applies the
                // same SHA-1 PKCS7 call as SignData.
                strFunc.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) { try{ var hashValue = $$('iWebOA').HashFile(FilePath); return $$('CryptoAgent').SignMsgPKCS7(hashValue, 'SHA-1', true);}catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                strFunc.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) { try{ var type = $$('CryptoAgent').GetSignCertInfo('CertType'); return $$('CryptoAgent').VerifyMsgSignaturePKCS7Attached(SignInfo, type);}catch(ex){ThrowEx('文件验签出现异常!');} }");
                strFunc.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('CryptoAgent').EncryptMsgCMSEnvelopeEx(OrgData,'RC4');}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                strFunc.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ var type = $$('CryptoAgent').GetSignCertInfo('CertType'); return $$('CryptoAgent').DecryptMsgCMSEnvelopeEx(JiaMiData, type);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                strFunc.AppendLine("EpCaObj.prototype.Bfjg = function () { return $$('CryptoAgent').GetSignCertInfo('IssuerDN'); }");
            }
            else
            {
                strFunc.AppendLine("var istrue =false;var istrue1='';");
                strFunc.AppendLine("function SignInit(){if(!istrue){istrue=$$('CryptoAgent').SelectCertificate('','','');if(!istrue){ThrowEx('初始化签名证书失败！！');}}}");
                strFunc.AppendLine("function EncryInit(){if(istrue1==''){istrue1=$$('CryptoAgent').SelectEncryptCertificate('','','');if(istrue1==''){ThrowEx('初始化加密证书失败！！');}}}");
                strFunc.AppendLine("EpCaObj.prototype.InitClientCert = function () { SignInit(); return true;}");
                // Same reads as the custom-layout branch, but each result is also copied into its
                // [PID] field before it is returned.
                strFunc.AppendLine("EpCaObj.prototype.ClientSignCertSN = function() { try{ var rtn = $$('CryptoAgent').GetSignCertInfo('SerialNumber'); $$('[PID]SN').value=rtn; return rtn;} catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                strFunc.AppendLine("EpCaObj.prototype.ClientSignCertCN = function() { try{ var rtn = $$('CryptoAgent').GetSignCertInfo('SubjectCN');$$('[PID]CN').value=rtn; return rtn;  }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                strFunc.AppendLine("EpCaObj.prototype.SignCert = function() { try{ var rtn = $$('CryptoAgent').GetSignCertInfo('CertContent');$$('[PID]PublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                strFunc.AppendLine("EpCaObj.prototype.EncCert = function() { try{ EncryInit();var rtn = $$('CryptoAgent').GetEncryptCertInfo('CertContent');$$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');} }");
                strFunc.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn = $$('JSAx').ReadSerial(4);$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                strFunc.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { var rtn = '';$$('[PID]CK').value=rtn; return rtn;}");
                strFunc.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ var rtn = $$('JSAx').ReadSealInfo();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                strFunc.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var rtn = $$('CryptoAgent').GetSignCertInfo('CertTimeTo');$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // Stores the original data in its [PID] field before signing and the signature
                // after, so both are on the page when the call returns.
                strFunc.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{  $$('[PID]OrgData').value=OrgData; var rtn = $$('CryptoAgent').SignMsgPKCS7(OrgData, 'SHA-1', true); $$('[PID]DS').value=rtn; return rtn; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                strFunc.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo){ try{ var type = $$('CryptoAgent').GetSignCertInfo('CertType'); return $$('CryptoAgent').VerifyMsgSignaturePKCS7Attached(SinInfo, type); }catch(ex){ThrowEx('数据验签出现异常!');}}");
                strFunc.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) { try{ var hashValue = $$('iWebOA').HashFile(FilePath); return $$('CryptoAgent').SignMsgPKCS7(hashValue, 'SHA-1', true);}catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                strFunc.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) { try{ var type = $$('CryptoAgent').GetSignCertInfo('CertType'); return $$('CryptoAgent').VerifyMsgSignaturePKCS7Attached(SignInfo, type);}catch(ex){ThrowEx('文件验签出现异常!');} }");
                strFunc.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('CryptoAgent').EncryptMsgCMSEnvelopeEx(OrgData,'RC4');}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                
                strFunc.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ var type = $$('CryptoAgent').GetSignCertInfo('CertType'); return $$('CryptoAgent').DecryptMsgCMSEnvelopeEx(JiaMiData, type);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                strFunc.AppendLine("EpCaObj.prototype.Bfjg = function () { return $$('CryptoAgent').GetSignCertInfo('IssuerDN'); }");

            }
            return strFunc;
        }
        /// <summary>
        /// Two zero-sized object tags whose ids are the names the generated script looks up through
        /// $$.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder strFunc = new StringBuilder();
            strFunc.AppendLine("<object classid='clsid:43D6811F-686B-469B-8703-DEACEFC0E9EB' height='0' width='0' id='CryptoAgent' ></object>");
            strFunc.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='JSAx' ></object>");
            return strFunc;
        }
        /// <summary>
        /// Returns an empty builder; no separate script is produced for this case.
        /// </summary>
        public override StringBuilder EpClientJS4JS() 
        { 
            StringBuilder strFunc = new StringBuilder();
            return strFunc;
        }
        /// <summary>
        /// These overrides return constant strings and never touch the agent; ZhengShuType reports
        /// "2", and the rest return empty strings.
        /// </summary>
        public override string EpClientAxdName() { return ""; }
        public override string ZhengShuType() { return "2"; }
        public override string GetServerCer() { return ""; }
        public override string DataVerifyOnServer2(string OrgDate, string Cer, string Ds) { return "";}
        public override string SignDataOnServer(string strData, short nDigest) { return ""; }
        public override string GetRandomData(int length) { return ""; }
    }
}
