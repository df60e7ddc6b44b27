/*
 * Wraps a COM crypto object, created late-bound from a fixed CLSID, behind the CommonCA contract,
 * and also emits the browser markup and script that drive the same kind of object on the client.
 * CAInit creates the server object and CAClose discards it. Every other server method reaches the
 * object through InvokeMember, so calling one before CAInit or after CAClose throws a
 * NullReferenceException inside its try block, which is logged and turned into an empty string,
 * "0" or a failure code. The exception is DataVerifyOnServer, which creates the object itself when
 * it is null. Two cached fields record whether the signing and encryption certificates have been
 * selected, so CertInit, SignData and GetEncryptSK ask the object to select a certificate only
 * once per session. EpClientObj supplies the two object tags whose ids the script from EpClientJS
 * looks up through $$.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using System.Reflection; 

namespace NorvoBex.BRIREREN
{
	/// <summary>
	/// BRIREREN 作废，具体咨询CA组
	/// </summary>
    [Obsolete("作废，具体咨询CA组")]
	internal class BRIRERENImp : CommonCA
	{
        /// <summary>
        /// Late-bound COM instance, set by CAInit (or lazily by DataVerifyOnServer) and cleared by
        /// CAClose; every InvokeMember call in this class targets it.
        /// </summary>
        object CryptoAgent = null;

        /// <summary>
        /// Returned unchanged by GetProgID.
        /// </summary>
        string[] ProgIDS = new string[] { "",""};
        /// <summary>
        /// True once SelectCertificate has reported success; CertInit and SignData skip the
        /// selection while it holds, and CAClose resets it. It stays false after a failed
        /// selection, so the next call tries again.
        /// </summary>
        bool Istrue = false;

        /// <summary>
        /// String result of SelectEncryptCertificate; while it is empty, CertInit and GetEncryptSK
        /// call the selection again. CAClose clears it.
        /// </summary>
        string Istrue1 = "";

        public override int CAType()
        {
            return 69;
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Resolves the COM class from its CLSID and instantiates it, returning 1 on success; if
        /// creation throws, the message and stack trace are logged and 0 is returned.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {

                Type objType = Type.GetTypeFromCLSID(new Guid("43D6811F-686B-469B-8703-DEACEFC0E9EB"));
                CryptoAgent = Activator.CreateInstance(objType);

                return 1;
            }
            catch (Exception eee)
            {
                WriteLog(LogLevel.Error,"BRIREREN驱动初始化异常：" + eee.Message + Environment.NewLine + "BRIREREN错误堆栈为：" + eee.StackTrace);
                return 0;
            }

        }

        /// <summary>
        /// Drops the COM reference and both selection caches, so a later CertInit selects
        /// certificates again. Methods other than DataVerifyOnServer need CAInit again before
        /// reuse.
        /// </summary>
        public override void CAClose()
        {
            CryptoAgent = null;
            Istrue = false;
            Istrue1 = "";
        }

        /// <summary>
        /// Selects the signing certificate if not yet selected, then the encryption certificate if
        /// not yet cached, each with three empty arguments. Only the signing selection decides the
        /// result: 1 if it succeeded, 0 otherwise; an empty encryption result does not change it.
        /// An exception in the encryption step after signing succeeded still returns 0, but Istrue
        /// keeps true, so the next call retries only the encryption selection.
        /// </summary>
        public override int CertInit(int CertType, String szSignCert, String szEncCert)
        {
          

            try
            {
                if (!Istrue)
                {
                   Istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate",
                         BindingFlags.InvokeMethod, null, CryptoAgent, new Object[] { "", "", "" }));
                }
                if (string.IsNullOrEmpty(Istrue1))
                {
                    Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate",
                              BindingFlags.InvokeMethod, null, CryptoAgent, new Object[] { "", "", "" }).ToString();
                }

                return Istrue ? 1 : 0;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error,"BRIREREN证书初始化异常：" + e.Message + Environment.NewLine + "BRIREREN错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// This getter and the three after it each ask GetSignCertInfo for one named field of the
        /// selected signing certificate and return its string form; any failure is logged and
        /// yields an empty string.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo",
                      BindingFlags.InvokeMethod, null, CryptoAgent, new Object[] { "SerialNumber" }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error,"BRIREREN证书获取序列号异常：" + e.Message + Environment.NewLine + "BRIREREN错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo",
                      BindingFlags.InvokeMethod, null, CryptoAgent, new Object[] { "SubjectCN" }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error,"BRIREREN证书获取单位名称异常：" + e.Message + Environment.NewLine + "BRIREREN错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// The CertTimeTo text is returned in whatever format the COM object produces; it is not
        /// parsed or checked here.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo",
                          BindingFlags.InvokeMethod, null, CryptoAgent, new Object[] { "CertTimeTo" }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error,"BRIREREN证书获取证书有效期异常：" + e.Message + Environment.NewLine + "BRIREREN错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string WhichDN)
        {
            try
            {

                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo",
                             BindingFlags.InvokeMethod, null, CryptoAgent, new Object[] { "IssuerDN" }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error,"BRIREREN证书获取证书颁发者异常：" + e.Message + Environment.NewLine + "BRIREREN错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Reads CertContent from the signing certificate; GetCertEncrypt reads the same field from
        /// the encryption certificate.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo",
                         BindingFlags.InvokeMethod, null, CryptoAgent, new Object[] { "CertContent" }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error,"BRIREREN证书获取签名证书公钥异常：" + e.Message + Environment.NewLine + "BRIREREN错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Makes sure a signing certificate is selected, then asks for a PKCS#7 signature of
        /// strData with SHA-1 and false as the third argument. The signing call runs even when the
        /// selection returned false. A failure logs the original text and returns an empty string.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                if (!Istrue)
                {
                    Istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate",
                           BindingFlags.InvokeMethod, null, CryptoAgent, new Object[] { "", "", "" }));
                }


                return CryptoAgent.GetType().InvokeMember("SignMsgPKCS7",
                    BindingFlags.InvokeMethod, null, CryptoAgent, new Object[] { strData, "SHA-1", false }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error,"BRIREREN签名异常：" + e.Message + Environment.NewLine + "BRIREREN错误堆栈为：" + e.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// Verifies the detached PKCS#7 signature StrDs against strOrgData, passing the CertType
        /// field of the currently selected signing certificate as the second argument. Returns "1"
        /// when the object reports success, and "0" when it reports failure or anything throws; the
        /// log line then includes the data, certificate text and signature.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {

            try
            {
                string certType = CryptoAgent.GetType().InvokeMember("GetSignCertInfo",
                                  BindingFlags.InvokeMethod, null, CryptoAgent, new Object[] { "CertType" }).ToString();
                if (Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("VerifyMsgSignaturePKCS7Detached",
                    BindingFlags.InvokeMethod, null, CryptoAgent, new Object[] { StrDs, certType, strOrgData })))
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception e)
            {
               
                WriteLog(LogLevel.Error,"BRIREREN验签异常：" + e.Message + Environment.NewLine + "BRIREREN错误堆栈为：" + e.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// Uses the opposite return convention to DataVerify: "0" means the signature verified, and
        /// "1" means it did not or an exception occurred. Example: one valid signature yields "1"
        /// from DataVerify but "0" here.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {

                // Creates the COM object on demand, so this method works without a prior CAInit;
                // the new instance stays in CryptoAgent for later calls.
                if (CryptoAgent == null)
                {
                    Type objType = Type.GetTypeFromCLSID(new Guid("43D6811F-686B-469B-8703-DEACEFC0E9EB"));
                    CryptoAgent = Activator.CreateInstance(objType);

                }
                string certType = CryptoAgent.GetType().InvokeMember("GetSignCertInfo",
                                BindingFlags.InvokeMethod, null, CryptoAgent, new Object[] { "CertType" }).ToString();

                if (Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("VerifyMsgSignaturePKCS7Detached",
                    BindingFlags.InvokeMethod, null, CryptoAgent, new Object[] { Ds, certType, OrgDate })))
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
                WriteLog(LogLevel.Error,"BRIREREN服务器验签异常：" + ex.Message + Environment.NewLine + "BRIREREN错误堆栈为：" + ex.StackTrace);
                return "1";
            }

        }


        /// <summary>
        /// Reads CertContent through GetEncryptCertInfo without selecting the encryption
        /// certificate first; that selection happens only in CertInit and GetEncryptSK.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                return CryptoAgent.GetType().InvokeMember("GetEncryptCertInfo",
                  BindingFlags.InvokeMethod, null, CryptoAgent, new Object[] { "CertContent" }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error,"BRIREREN证书获取加密证书公钥异常：" + e.Message + Environment.NewLine + "BRIREREN错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Chooses between two envelope calls. When strCertPath names an existing file, that
        /// certificate text is the recipient; otherwise the object encrypts with its own selected
        /// encryption certificate. Both branches log and return an empty string on failure.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string strRet = "";
            // File.Exists returns false for a null or empty path, so such input takes the device
            // branch.
            if (File.Exists(strCertPath))//软证书加密
            {
                ShowLog("\tBRIREREN使用软证书加密");
               
                // Reading happens outside the try, so an I/O error here reaches the caller
                // unlogged. The replacements strip the PEM header, footer and line breaks: a file
                // holding a BEGIN line, two Base64 lines and an END line becomes the two Base64
                // lines joined into one string.
                string strCert = File.ReadAllText(strCertPath);
                strCert = strCert.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                strCert = strCert.Replace("\r", "");
                strCert = strCert.Replace("\n", "");

                try
                {

                    // Ensures the encryption certificate has been selected before the envelope
                    // call, in the same way as CertInit.
                    if (string.IsNullOrEmpty(Istrue1))
                    {
                        Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate",
                                  BindingFlags.InvokeMethod, null, CryptoAgent, new Object[] { "", "", "" }).ToString();
                    }
                    strRet = CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx_ByCert",
                    BindingFlags.InvokeMethod, null, CryptoAgent, new Object[] { strCert, "SM2", strData, "RC4" }).ToString();
                }
                catch (Exception e)
                {
                    WriteLog(LogLevel.Error,"BRIREREN证书公钥加密异常：" + e.Message + Environment.NewLine + "BRIREREN错误堆栈为：" + e.StackTrace);
                    strRet = "";
                }
            }
            else
            {
                ShowLog("\tBRIREREN使用CA锁加密");
               
                try
                {
                    if (string.IsNullOrEmpty(Istrue1))
                    {
                        Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate",
                                  BindingFlags.InvokeMethod, null, CryptoAgent, new Object[] { "", "", "" }).ToString();
                    }
                    strRet = CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx",
                    BindingFlags.InvokeMethod, null, CryptoAgent, new Object[] { strData, "RC4" }).ToString();
                }
                catch (Exception e)
                {
                    WriteLog(LogLevel.Error,"BRIREREN读Key加密异常：" + e.Message + Environment.NewLine + "BRIREREN错误堆栈为：" + e.StackTrace);
                    strRet = "";
                }
            }
            return strRet;
        }

        /// <summary>
        /// Opens the envelope with the signing certificate's CertType field as the second argument,
        /// as the client Decrypt script does; a failure returns an empty string.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                string certType = CryptoAgent.GetType().InvokeMember("GetSignCertInfo",
                           BindingFlags.InvokeMethod, null, CryptoAgent, new Object[] { "CertType" }).ToString();

                return CryptoAgent.GetType().InvokeMember("DecryptMsgCMSEnvelopeEx",
                    BindingFlags.InvokeMethod, null, CryptoAgent, new Object[] { strData, certType }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error,"BRIREREN数据解密异常：" + e.Message + Environment.NewLine + "BRIREREN错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds the client script that defines SignInit, EncryInit and the EpCaObj prototype
        /// methods. Both branches make the same COM calls. The non-custom branch also writes the
        /// certificate, device and seal reads, plus the signature and its original text, into page
        /// fields whose ids start with the [PID] token.
        /// </summary>
        public override StringBuilder EpClientJS()
        {

            StringBuilder sb = new StringBuilder();
            if (UseCustomLayOut)
            {
                // Client-side counterparts of Istrue and Istrue1. SignInit and EncryInit select a
                // certificate only while these are unset, and raise ThrowEx when the selection
                // fails.
                sb.AppendLine("var istrue =false;var istrue1='';");
                sb.AppendLine("function SignInit(){if(!istrue){istrue=$$('CryptoAgent').SelectCertificate('','','');if(!istrue){ThrowEx('初始化签名证书失败！！');}}}");
                sb.AppendLine("function EncryInit(){if(istrue1==''){istrue1=$$('CryptoAgent').SelectEncryptCertificate('','','');if(istrue1==''){ThrowEx('初始化加密证书失败！！');}}}");
                // InitClientCert selects only the signing certificate; EncCert runs EncryInit on
                // its first use.
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ SignInit(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function() { try{ return $$('CryptoAgent').GetSignCertInfo('SerialNumber'); } catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function() { try{ return $$('CryptoAgent').GetSignCertInfo('SubjectCN');}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function() { try{ return $$('CryptoAgent').GetSignCertInfo('CertContent');}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function() { try{ EncryInit();return $$('CryptoAgent').GetEncryptCertInfo('CertContent');}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');} }");
                // DeviceNum and QianZhangInfo call the second object, JSAx, declared by
                // EpClientObj; all other calls go to CryptoAgent.
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ return $$('JSAx').ReadSerial(4);}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ return $$('JSAx').ReadSealInfo();}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ return $$('CryptoAgent').GetSignCertInfo('CertTimeTo');}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // Client signing passes true as the third SignMsgPKCS7 argument, whereas the
                // server SignData passes false.
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ return $$('CryptoAgent').SignMsgPKCS7(OrgData, 'SHA-1', true);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                // Client verification uses the attached form with the signature alone, while the
                // server methods use the detached form with the original data.
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo){ try{ var type = $$('CryptoAgent').GetSignCertInfo('CertType'); return $$('CryptoAgent').VerifyMsgSignaturePKCS7Attached(SinInfo, type); }catch(ex){ThrowEx('数据验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('CryptoAgent').EncryptMsgCMSEnvelopeEx(OrgData,'RC4');}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ var type = $$('CryptoAgent').GetSignCertInfo('CertType'); return $$('CryptoAgent').DecryptMsgCMSEnvelopeEx(JiaMiData, type);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return $$('CryptoAgent').GetSignCertInfo('IssuerDN');}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                // CheckPin always returns 1 and CertSubjectKeyID always returns an empty string;
                // neither touches the device.
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            }
            else
            {

                sb.AppendLine("var istrue =false;var istrue1='';");
                sb.AppendLine("function SignInit(){if(!istrue){istrue=$$('CryptoAgent').SelectCertificate('','','');if(!istrue){ThrowEx('初始化签名证书失败！！');}}}");
                sb.AppendLine("function EncryInit(){if(istrue1==''){istrue1=$$('CryptoAgent').SelectEncryptCertificate('','','');if(istrue1==''){ThrowEx('初始化加密证书失败！！');}}}");
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ SignInit(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                // The [PID] token is emitted literally; nothing in this method replaces it.
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function() { try{ var rtn = $$('CryptoAgent').GetSignCertInfo('SerialNumber'); $$('[PID]SN').value=rtn; return rtn;} catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function() { try{ var rtn = $$('CryptoAgent').GetSignCertInfo('SubjectCN');$$('[PID]CN').value=rtn; return rtn;  }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function() { try{ var rtn = $$('CryptoAgent').GetSignCertInfo('CertContent');$$('[PID]PublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function() { try{ EncryInit();var rtn = $$('CryptoAgent').GetEncryptCertInfo('CertContent');$$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');} }");
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn = $$('JSAx').ReadSerial(4);$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var rtn = '';$$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ var rtn = $$('JSAx').ReadSealInfo();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var rtn = $$('CryptoAgent').GetSignCertInfo('CertTimeTo');$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{  $$('[PID]OrgData').value=OrgData; var rtn = $$('CryptoAgent').SignMsgPKCS7(OrgData, 'SHA-1', true); $$('[PID]DS').value=rtn; return rtn; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo){ try{ var type = $$('CryptoAgent').GetSignCertInfo('CertType'); return $$('CryptoAgent').VerifyMsgSignaturePKCS7Attached(SinInfo, type); }catch(ex){ThrowEx('数据验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('CryptoAgent').EncryptMsgCMSEnvelopeEx(OrgData,'RC4');}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ var type = $$('CryptoAgent').GetSignCertInfo('CertType'); return $$('CryptoAgent').DecryptMsgCMSEnvelopeEx(JiaMiData, type);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return $$('CryptoAgent').GetSignCertInfo('IssuerDN');}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            }
            return sb;

        }

        /// <summary>
        /// Emits two zero-size object tags with ids CryptoAgent and JSAx. The first uses the same
        /// CLSID as CAInit, and these ids are the ones the $$ lookups in EpClientJS expect.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("<object classid='clsid:43D6811F-686B-469B-8703-DEACEFC0E9EB' height='0' width='0' id='CryptoAgent' ></object>");
            sb.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='JSAx' ></object>");

            return sb;
        }

        public override StringBuilder EpClientJS4JS()
        {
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

        public override int CheckUserPin(string strPwd)
        {
            return 2;
        }

        public override int GetCerType()
        {
            return 1;
        }

    }
}
