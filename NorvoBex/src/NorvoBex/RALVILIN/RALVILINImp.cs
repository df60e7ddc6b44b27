/*
 * Connects the CommonCA contract to a certificate-device driver that is exposed as a COM
 * component. CAInit creates the component by CLSID, and every later server-side call reaches it
 * through the shared CryptoAgent field using late-bound reflection. Two fields cache certificate
 * selection: CertInit and SignData fill them only while they are unset, CAClose clears them, and
 * the encryption and decryption paths select the encryption certificate again on every call. Most
 * methods log failures and return an empty string or a status code instead of throwing. The class
 * also emits HTML object tags and JavaScript that repeat the same component calls in the browser,
 * and two methods host ActiveX controls inside Forms that are never shown, to read the device
 * serial and to check a PIN.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace NorvoBex.RALVILIN
{
    /// <summary>
    /// Each override reaches CryptoAgent through Type.InvokeMember with BindingFlags.InvokeMethod
    /// and passes the component method name as a string. A wrong or absent method name therefore
    /// shows up only at run time, as an exception that the surrounding catch logs.
    /// </summary>
    internal class RALVILINImp : CommonCA
    {
        /// <summary>
        /// GetProgID returns this array itself rather than a copy, so a caller that writes into it
        /// changes what later calls return.
        /// </summary>
        private string[] ProgIDS = new string[] { "HWPOSTIL.HWPostilCtrl.1", "CryptoKit.CryptoAgent.1" };
        /// <summary>
        /// This is the late-bound COM instance. It is null until CAInit or DataVerifyOnServer
        /// creates it, and null again after CAClose. A method that uses it while it is null throws
        /// NullReferenceException into its own catch.
        /// </summary>
        private object CryptoAgent;
        /// <summary>
        /// Holds the Boolean that SelectCertificate returns. CertInit and SignData call the
        /// component only while this is false, so one successful selection is reused until CAClose.
        /// </summary>
        private bool Istrue=false;// 签名证书初始化 临时解决方案
        /// <summary>
        /// Holds the string that SelectEncryptCertificate returns. CertInit selects only while this
        /// is null or empty, but GetEncryptSK's device branch and GetDecryptSK overwrite it on
        /// every call.
        /// </summary>
        private string Istrue1 = "";//加密面拿证书是否初始化 临时解决方案

        public override int CAType()
        {
            return (int)AlvorioCAType.EpCATypes.RALVILIN;
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Creates the component from its CLSID. Returns 1 on success, or logs the exception and
        /// returns 0.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                // DataVerifyOnServer uses the same CLSID, and so does the classid of the first
                // object tag in EpClientObj, so all three must change together. GetTypeFromCLSID
                // returns a type even for an unregistered class, so the failure comes from
                // CreateInstance and CryptoAgent keeps its previous value.
                Type tp = Type.GetTypeFromCLSID(new Guid("21F5993D-0B0E-458C-897B-880D428D5C17"));
                CryptoAgent = Activator.CreateInstance(tp);
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("BJSHCA驱动初始化异常：" + ex.Message + Environment.NewLine + "BJSHCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Drops the component reference and clears both selection caches. The next CertInit or
        /// SignData then selects the certificates again on whatever component CAInit creates.
        /// </summary>
        public override void CAClose()
        {
            CryptoAgent = null;
            Istrue = false;
            Istrue1 = "";
        }

        /// <summary>
        /// The result is 1 whenever neither call throws. A false result from SelectCertificate is
        /// only stored in Istrue, so the next CertInit or SignData tries the selection again.
        /// Calling this repeatedly after a successful selection makes no component calls.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                if (Istrue == false)
                {
                    // These three selection arguments are the same as in every other selection
                    // call in this class and in the generated JavaScript, so the server and the
                    // browser pass the component identical values.
                    Istrue =Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, CryptoAgent, new object[] { "", "CN=CFCA", "" }));
                }                
                if (string.IsNullOrEmpty(Istrue1))
                {
                    // If the component returns null, ToString throws. Control then lands in the
                    // catch, which returns 0 and leaves Istrue1 empty, so a later call retries.
                    Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate",
                   System.Reflection.BindingFlags.InvokeMethod,
                   null, CryptoAgent, new object[] { "", "CN=CFCA", "" }).ToString();
                }               
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("BJSHCA证书初始化异常：" + ex.Message + Environment.NewLine + "BJSHCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Reads the SerialNumber field of the signing certificate. A null result from the
        /// component throws on ToString and is caught, so the caller gets an empty string whether
        /// the field is blank or the call fails.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                object certSN = CryptoAgent.GetType().InvokeMember("GetSignCertInfo",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, CryptoAgent, new object[] { "SerialNumber" });

                if (!string.IsNullOrEmpty(certSN.ToString()))
                {
                    return certSN.ToString();
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                ShowLog("BJSHCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "BJSHCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                // Returns the second '@'-separated part of SubjectCN. For example, "x@Unit@1"
                // gives "Unit". A subject with no '@' causes IndexOutOfRangeException, which the
                // catch turns into an empty string.
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, CryptoAgent, new object[] { "SubjectCN" }).ToString().Split('@')[1];
            }
            catch (Exception ex)
            {
                ShowLog("BJSHCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "BJSHCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Selects the signing certificate each time before reading CertTimeOut. The selection
        /// result is converted but not stored, so Istrue is unchanged afterwards.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, CryptoAgent, new object[] { "", "CN=CFCA", "" }));
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo",
                        System.Reflection.BindingFlags.InvokeMethod,
                        null, CryptoAgent, new object[] { "CertTimeOut" }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("BJSHCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "BJSHCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // Reads the IssuerDN field of the signing certificate. The Bfjg function in the
                // generated JavaScript reads the same field in the browser.
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, CryptoAgent, new object[] { "IssuerDN" }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("BJSHCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "BJSHCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the signing certificate content as the component formats it. The SignCert
        /// function in EpClientJS reads the same field on the client.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, CryptoAgent, new object[] { "CertContent" }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("BJSHCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "BJSHCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Produces a PKCS#7 signature over strData with the selected signing certificate. On
        /// failure it logs the exception together with strData and returns an empty string.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // The signing certificate is selected lazily here, so signing works without a
                // prior CertInit. After one successful selection, later calls skip this step.
                if (Istrue == false)
                {
                    Istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate",
                      System.Reflection.BindingFlags.InvokeMethod,
                      null, CryptoAgent, new object[] { "", "CN=CFCA", "" }));//签名
                }
                // The digest name passed to the component is fixed to "SHA-1" with false as the
                // third argument, exactly as in the JavaScript SignData.
                return CryptoAgent.GetType().InvokeMember("SignMsgPKCS7",
                System.Reflection.BindingFlags.InvokeMethod,
                    null, CryptoAgent, new object[] { strData, "SHA-1", false }).ToString(); // 签名

            }
            catch (Exception ex)
            {
                ShowLog("BJSHCA签名异常：" + ex.Message + Environment.NewLine + "BJSHCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// Returns "1" only when both checks succeed, and "0" when either fails or anything throws.
        /// The exception log includes the data, certificate and signature so the failing input can
        /// be reproduced.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // The && short-circuits: if IsSignedBy returns false, the component is never
                // called. The signature is checked as detached, with the original data passed
                // separately and "RSA" as the algorithm argument.
                if (IsSignedBy(StrDs, strCer) && Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("VerifyMsgSignaturePKCS7Detached",
                                    System.Reflection.BindingFlags.InvokeMethod,
                                    null, CryptoAgent, new object[] { StrDs, "RSA", strOrgData })))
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
                ShowLog("BJSHCA验签异常：" + ex.Message + Environment.NewLine + "BJSHCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// Returns "0" when the signature passes both checks, and "1" when either check fails or an
        /// exception occurs, so callers must read its results the opposite way to DataVerify.
        /// Errors go through WriteLog at Error level instead of ShowLog.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Creates the component on demand with the same CLSID as CAInit, so verification
                // works even when CAInit was never called or CAClose has run.
                if (CryptoAgent == null)
                {
                    Type tp = Type.GetTypeFromCLSID(new Guid("21F5993D-0B0E-458C-897B-880D428D5C17"));
                    CryptoAgent = Activator.CreateInstance(tp);
                }
                // Uses the same pair of checks as DataVerify, with the same short-circuit on
                // IsSignedBy.
                if (IsSignedBy(Ds, Cer) && Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("VerifyMsgSignaturePKCS7Detached",
                                    System.Reflection.BindingFlags.InvokeMethod,
                                    null, CryptoAgent, new object[] { Ds, "RSA", OrgDate })))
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
                WriteLog(CABase.LogLevel.Error, "BJSHCA服务器验签异常："+ex.Message + Environment.NewLine + "BJSHCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }

        /// <summary>
        /// Reads the encryption certificate content without selecting it first. Selection happens
        /// in CertInit, GetEncryptSK's device branch or GetDecryptSK.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                return CryptoAgent.GetType().InvokeMember("GetEncryptCertInfo",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, CryptoAgent, new object[] { "CertContent" }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("BJSHCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "BJSHCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Chooses a source by checking whether strCertPath names an existing file. An existing
        /// file means encryption with the certificate in that file; anything else, including null
        /// or an empty path (for which File.Exists returns false), means encryption with the
        /// certificate on the device. Both paths return an empty string on a component error.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string ss = "";
            if (File.Exists(strCertPath))
            {
                ShowLog("\tBJSHCA使用软证书加密");
                // File.ReadAllText runs outside any try block, so an I/O error while reading the
                // file reaches the caller instead of becoming an empty string.
                string publicKey = File.ReadAllText(strCertPath).
                Replace("-----BEGIN CERTIFICATE-----", "").
                Replace("-----END CERTIFICATE-----", "");
                // Removing CR and LF after the PEM markers leaves only the Base64 body. For
                // example, "-----BEGIN CERTIFICATE-----\r\nMIIB\r\n-----END CERTIFICATE-----"
                // becomes "MIIB".
                publicKey = publicKey.Replace("\r", "");
                publicKey = publicKey.Replace("\n", "");
                try
                {
                    // Passes the stripped certificate, "RSA", the data and "RC4" to the component
                    // in that order.
                    ss = CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelope_ByCert",
                         System.Reflection.BindingFlags.InvokeMethod,
                        null, CryptoAgent, new object[] { publicKey, "RSA", strData, "RC4" }).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("BJSHCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "BJSHCA错误堆栈为：" + ex.StackTrace);
                    ss = "";
                }
            }
            else
            {
                ShowLog("\tBJSHCA使用CA锁加密");
                try
                {
                    // Selects the encryption certificate again on every call rather than relying
                    // on Istrue1. This overwrites the cached value that CertInit checks.
                    Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate",
                                      System.Reflection.BindingFlags.InvokeMethod,
                                      null, CryptoAgent, new object[] { "", "CN=CFCA", "" }).ToString();   //加密                               
                    // The device branch passes only the data and "RC4", which matches the
                    // JavaScript Encrypt function.
                    ss = CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelope",
                    System.Reflection.BindingFlags.InvokeMethod,
                        null, CryptoAgent, new object[] { strData, "RC4" }).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("BJSHCA读Key加密异常：" + ex.Message + Environment.NewLine + "BJSHCA错误堆栈为：" + ex.StackTrace);
                    ss = "";
                }
            }
            return ss;
        }

        /// <summary>
        /// Selects the encryption certificate on every call, then decrypts the CMS envelope with
        /// "RSA". Returns an empty string on any failure.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
               Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate",
                                        System.Reflection.BindingFlags.InvokeMethod,
                                        null, CryptoAgent, new object[] { "", "CN=CFCA", "" }).ToString();   //解密
                return CryptoAgent.GetType().InvokeMember("DecryptMsgCMSEnvelope",
                    System.Reflection.BindingFlags.InvokeMethod,
                        null, CryptoAgent, new object[] { strData, "RSA" }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("BJSHCA数据解密异常：" + ex.Message + Environment.NewLine + "BJSHCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds JavaScript that defines the EpCaObj.prototype methods. The script holds its own
        /// istrue and istrue1 guards that mirror Istrue and Istrue1, and uses SignInit and
        /// EncryInit to select certificates lazily. Both branches call the component with the same
        /// arguments as the server-side methods.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            // The two branches define the same functions. The non-custom branch also copies most
            // results into page elements whose ids begin with the literal text [PID].
            if(UseCustomLayOut)
            {
                sb.AppendLine("var istrue = false;var istrue1= ''; var SignCertType=''; var EncryCertType='';");
                // Repeats CertInit's select-once rule in the browser, but throws through ThrowEx
                // when selection returns false instead of returning a status.
                sb.AppendLine("function SignInit(){if(!istrue){ istrue=$$('CryptoAgent').SelectCertificate('','CN=CFCA','');if(!istrue){ThrowEx('初始化签名证书失败！！');}}}");
                sb.AppendLine("function EncryInit(){if(istrue1==''){istrue1=$$('CryptoAgent').SelectEncryptCertificate('','CN=CFCA','');if(istrue1==''){ThrowEx('初始化加密证书失败！！');}}}");

                // 'CryptoAgent' and 'DJAx' here are the ids of the object tags that EpClientObj
                // emits, so renaming either id breaks these functions.
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ SignInit(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ return $$('CryptoAgent').GetSignCertInfo('SerialNumber');}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                // Takes the part after the first '@', the same as GetCertUnitName on the server.
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var cn = $$('CryptoAgent').GetSignCertInfo('SubjectCN'); return cn.split('@')[1];}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{return $$('CryptoAgent').GetSignCertInfo('CertContent');}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{ EncryInit();return $$('CryptoAgent').GetEncryptCertInfo('CertContent');}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{return $$('DJAx').GetValue('GET_KEY_SERIALNUMBER');}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ return $$('CryptoAgent').GetEncryptCertInfo('SubjectKeyID');}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo =  function (xh) {try{ return $$('DJAx').GetValueEx('GET_SEAL_PREDEFBMP',xh,'gif',0,'');}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ return $$('CryptoAgent').GetSignCertInfo('CertTimeOut');}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ SignInit(); return $$('CryptoAgent').SignMsgPKCS7(OrgData, 'SHA-1', false);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('CryptoAgent').VerifyMsgSignaturePKCS7Detached(SinInfo, 'RSA', OrgData);}catch(ex){ThrowEx('数据验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ EncryInit();return $$('CryptoAgent').EncryptMsgCMSEnvelope(OrgData,'RC4');}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ EncryInit(); return $$('CryptoAgent').DecryptMsgCMSEnvelope(JiaMiData, 'RSA');}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return $$('CryptoAgent').GetSignCertInfo('IssuerDN');}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                // Repeats CheckUserPin's two-step check: it returns 1 at once if the first call
                // returns 1, and otherwise returns the result of the second call.
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ if($$('iWebOA').CheckUserPin(25, pwd, '')==1){ return 1; }else{return $$('iWebOA').CheckUserPin(25, pwd, 'ShenHua Bidding FOR UKEY CSP v1.1.0');}}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            }
            else
            {
                sb.AppendLine("var istrue = false;var istrue1= ''; var SignCertType=''; var EncryCertType='';");
                sb.AppendLine("function SignInit(){if(!istrue){ istrue=$$('CryptoAgent').SelectCertificate('','CN=CFCA','');if(!istrue){ThrowEx('初始化签名证书失败！！');}}}");
                sb.AppendLine("function EncryInit(){if(istrue1==''){istrue1=$$('CryptoAgent').SelectEncryptCertificate('','CN=CFCA','');if(istrue1==''){ThrowEx('初始化加密证书失败！！');}}}");

                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ SignInit(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                // From here on, each getter stores its result in a [PID]-prefixed element before
                // returning it: SN, CN, PublicKey, EPublicKey, DeviceNum, CK, QZ and YXQ.
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('SerialNumber'); $$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var cn = $$('CryptoAgent').GetSignCertInfo('SubjectCN'); var rtn = cn.split('@')[1]; $$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('CertContent'); $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{ EncryInit(); var rtn = $$('CryptoAgent').GetEncryptCertInfo('CertContent'); $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('DJAx').GetValue('GET_KEY_SERIALNUMBER'); $$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var rtn = $$('CryptoAgent').GetEncryptCertInfo('SubjectKeyID');$$('[PID]CK').value=rtn;return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo =  function (xh) {try{ var rtn = $$('DJAx').GetValueEx('GET_SEAL_PREDEFBMP',xh,'gif',0,''); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('CertTimeOut'); $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // Stores the original data in the OrgData element before signing and the signature
                // in DS afterwards, so the page holds both even if a later step fails.
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; SignInit(); var rtn = $$('CryptoAgent').SignMsgPKCS7(OrgData, 'SHA-1', false); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('CryptoAgent').VerifyMsgSignaturePKCS7Detached(SinInfo, 'RSA', OrgData);}catch(ex){ThrowEx('数据验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ EncryInit();return $$('CryptoAgent').EncryptMsgCMSEnvelope(OrgData,'RC4');}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ EncryInit(); return $$('CryptoAgent').DecryptMsgCMSEnvelope(JiaMiData, 'RSA');}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return $$('CryptoAgent').GetSignCertInfo('IssuerDN');}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ if($$('iWebOA').CheckUserPin(25, pwd, '')==1){ return 1; }else{return $$('iWebOA').CheckUserPin(25, pwd, 'ShenHua Bidding FOR UKEY CSP v1.1.0');}}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            }
            return sb;
        }

        /// <summary>
        /// Emits two zero-size object tags. Their ids are the names that the generated scripts use
        /// to reach the controls.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // This classid is the same CLSID that CAInit and DataVerifyOnServer use on the server.
            sb.AppendLine("<object classid='clsid:21F5993D-0B0E-458C-897B-880D428D5C17' width='0' height='0' id='CryptoAgent' ></object>");
            sb.AppendLine("<object classid='clsid:FF1FE7A0-0578-4FEE-A34E-FB21B277D561' width='0' height='0' id='DJAx' ></object>");
            return sb;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return "2";
        }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();

            return sb;
        }

        /// <summary>
        /// Hosts the control in a Form that is never shown, so that BeginInit and EndInit can
        /// create it. It then reads GET_KEY_SERIALNUMBER, the same value that the JavaScript
        /// DeviceNum reads.
        /// </summary>
        public override string GetDeviceNum()
        {
            AxHWPOSTILLib.AxHWPostil hwp = null;
            Form f = null;
            try
            {
                hwp = new AxHWPOSTILLib.AxHWPostil();
                hwp.BeginInit();
                f = new System.Windows.Forms.Form();
                f.Controls.Add(hwp);
                hwp.EndInit();
                string dNum = hwp.GetValue("GET_KEY_SERIALNUMBER");
                hwp.Dispose();
                // A null serial is normalised to an empty string, so a successful call never
                // returns null.
                if (dNum == null)
                {
                    dNum = "";
                }
                return dNum;
            }
            catch (Exception ex)
            {
                // Unlike most methods here, this one logs and then rethrows, so callers must
                // handle the exception.
                ShowLog("BJSHCA读取硬件介质号异常：" + ex.Message + Environment.NewLine + "BJSHCA错误堆栈为：" + ex.StackTrace);
                throw ex;
            }
            finally
            {
                // Runs on both success and failure. It closes the host Form and disposes the
                // control if either was created.
                if (f != null)
                {
                    f.Close();
                }
                if (hwp != null)
                {
                    hwp.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns 1 when the first check succeeds; otherwise it returns whatever the second check
        /// returns. Returns 2 after logging if creating the control or either check throws.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            // The Form only gives the ActiveX control a container for initialization and is never
            // shown.
            Form f = new Form();
            try
            {
                AxIWEBOALib.AxDocEdit xWebOffice = new AxIWEBOALib.AxDocEdit();
                xWebOffice.BeginInit();
                f.Controls.Add(xWebOffice);
                xWebOffice.EndInit();
                // The first attempt passes an empty third argument. The second attempt, tried only
                // when this one does not return 1, passes a named provider string with the same
                // first two arguments.
                int rtnConn = xWebOffice.CheckUserPin(25, strPwd, "");
                if (rtnConn == 1)
                {
                    return 1;
                }
                else
                {
                    return xWebOffice.CheckUserPin(25, strPwd, "ShenHua Bidding FOR UKEY CSP v1.1.0");
                }
            }
            catch (Exception ex)
            {
                ShowLog("BJSHCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "BJSHCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
            finally
            {
                f = null;
            }
        }

        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Builds a new dictionary on every call, so callers may modify it freely. Its three keys
        /// name the original data, the certificate and the signature value, which are the inputs
        /// DataVerify takes.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> dir = new Dictionary<string, string>()
            {
                {"数据原文", "MQ=="},
                {"数据公钥", "MIIEUDCCAzigAwIBAgIFMANyBkQwDQYJKoZIhvcNAQEFBQAwVzELMAkGA1UEBhMCQ04xMDAuBgNVBAoMJ0NoaW5hIEZpbmFuY2lhbCBDZXJ0aWZpY2F0aW9uIEF1dGhvcml0eTEWMBQGA1UEAwwNQ0ZDQSBHVCBPQ0EyMTAeFw0xNzAxMTAwODQxMjNaFw0xODAxMTAwODQxMjNaMIGKMQswCQYDVQQGEwJDTjEZMBcGA1UECgwQQ0ZDQSBHVCBDQSBPQ0EyMTERMA8GA1UECwwITG9jYWwgUkExGTAXBgNVBAsMEE9yZ2FuaXphdGlvbmFsLTIxMjAwBgNVBAMMKTA1MUDmtYvor5XljZXkvY3kuIBATjEyMzQ1Njc4OTk4NzY1NDMyMUAxMIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEA5X7eHZgT313JOI1pL9VrebDtWPPjiUCXfltFd5QgoeJxslbzCrhBPAtFNscMBnu4XnM6CeU6p9/ol8N2R0NYfWyehOT8CMZarSm/ltUismz0Dy95WxEkNfBUSdsxwMpNHGz18v6NIapYzm+bLEiG1Ldg1D1klGA+t4q9OLpM6Ps5O9UUzuOeG3J+7cMTFxE91qakmveV2a3QZh2DApKnCvFsuMMZYK+Nn1g/kldH4SjAOqyg45JIifB/VBI76V1ZDgKZQnRWmMD8zxqaYnzHhzS3vHYhwRvbKHppJsrxgt+kb5R+gXPUT6Q7an/NZe/Coe/6aBkQI62VFq0ay57+1wIDAQABo4HuMIHrMB8GA1UdIwQYMBaAFJz+rXSetvIq2DAAPpMVQPGKVMlZMEgGA1UdIARBMD8wPQYIYIEchu8qAgIwMTAvBggrBgEFBQcCARYjaHR0cDovL3d3dy5jZmNhLmNvbS5jbi91cy91cy0xMy5odG0wPQYDVR0fBDYwNDAyoDCgLoYsaHR0cDovL2NybC5jZmNhLmNvbS5jbi9vY2EyMS9SU0EvY3JsMzAxNS5jcmwwCwYDVR0PBAQDAgPIMB0GA1UdDgQWBBS8+kN4VwU1KWNPVSWW+6JGluXoezATBgNVHSUEDDAKBggrBgEFBQcDAjANBgkqhkiG9w0BAQUFAAOCAQEAJOP+j6u5y7w+mU7vIyAKQ86UHFkK/+p9CrCfGPvDXLdTExXxYWdY7JuoyWubrqZ7YN+i8d0zDh/kvi8d1P1aJzYTw9SU2ZcdukbGxmbCe20xp360dF9AYCFTfMVzVJz08dHrrlrJvMwyRmyCU6t+/585mL+kvWzZWCtZAHit2b09Pr5QhD4+5weIsupOit59Ndm6kugleLZf5GspX89zI3SRjk8Bpans8KmDBKZ5REsxBLcnRwDkKZJySQzR/V8GoGVhutu/ihcJCKxewS8hj6H4rKUo15+nmyZ0/Rmy+/net+COoQH4JLj+qrRDHBVqcrBCdpYrWo2PIAbjS1+a2A=="},
                {"数据签名值", "MIIGEwYJKoZIhvcNAQcCoIIGBDCCBgACAQExCzAJBgUrDgMCGgUAMAsGCSqGSIb3DQEHAaCCBFQwggRQMIIDOKADAgECAgUwA3IGRDANBgkqhkiG9w0BAQUFADBXMQswCQYDVQQGEwJDTjEwMC4GA1UECgwnQ2hpbmEgRmluYW5jaWFsIENlcnRpZmljYXRpb24gQXV0aG9yaXR5MRYwFAYDVQQDDA1DRkNBIEdUIE9DQTIxMB4XDTE3MDExMDA4NDEyM1oXDTE4MDExMDA4NDEyM1owgYoxCzAJBgNVBAYTAkNOMRkwFwYDVQQKDBBDRkNBIEdUIENBIE9DQTIxMREwDwYDVQQLDAhMb2NhbCBSQTEZMBcGA1UECwwQT3JnYW5pemF0aW9uYWwtMjEyMDAGA1UEAwwpMDUxQOa1i+ivleWNleS9jeS4gEBOMTIzNDU2Nzg5OTg3NjU0MzIxQDEwggEiMA0GCSqGSIb3DQEBAQUAA4IBDwAwggEKAoIBAQDlft4dmBPfXck4jWkv1Wt5sO1Y8+OJQJd+W0V3lCCh4nGyVvMKuEE8C0U2xwwGe7heczoJ5Tqn3+iXw3ZHQ1h9bJ6E5PwIxlqtKb+W1SKybPQPL3lbESQ18FRJ2zHAyk0cbPXy/o0hqljOb5ssSIbUt2DUPWSUYD63ir04ukzo+zk71RTO454bcn7twxMXET3WpqSa95XZrdBmHYMCkqcK8Wy4wxlgr42fWD+SV0fhKMA6rKDjkkiJ8H9UEjvpXVkOAplCdFaYwPzPGppifMeHNLe8diHBG9soemkmyvGC36RvlH6Bc9RPpDtqf81l78Kh7/poGRAjrZUWrRrLnv7XAgMBAAGjge4wgeswHwYDVR0jBBgwFoAUnP6tdJ628irYMAA+kxVA8YpUyVkwSAYDVR0gBEEwPzA9BghggRyG7yoCAjAxMC8GCCsGAQUFBwIBFiNodHRwOi8vd3d3LmNmY2EuY29tLmNuL3VzL3VzLTEzLmh0bTA9BgNVHR8ENjA0MDKgMKAuhixodHRwOi8vY3JsLmNmY2EuY29tLmNuL29jYTIxL1JTQS9jcmwzMDE1LmNybDALBgNVHQ8EBAMCA8gwHQYDVR0OBBYEFLz6Q3hXBTUpY09VJZb7okaW5eh7MBMGA1UdJQQMMAoGCCsGAQUFBwMCMA0GCSqGSIb3DQEBBQUAA4IBAQAk4/6Pq7nLvD6ZTu8jIApDzpQcWQr/6n0KsJ8Y+8Nct1MTFfFhZ1jsm6jJa5uupntg36Lx3TMOH+S+Lx3U/VonNhPD1JTZlx26RsbGZsJ7bTGnfrR0X0BgIVN8xXNUnPTx0euuWsm8zDJGbIJTq37/nzmYv6S9bNlYK1kAeK3ZvT0+vlCEPj7nB4iy6k6K3n012bqS6CV4tl/kaylfz3MjdJGOTwGlqezwqYMEpnlESzEEtydHAOQpknJJDNH9XwagZWG627+KFwkIrF7BLyGPofispSjXn6ebJnT9GbL7+d634I6hAfgkuP6qtEMcFWpysEJ2litajY8gBuNLX5rYMYIBhzCCAYMCAQEwYDBXMQswCQYDVQQGEwJDTjEwMC4GA1UECgwnQ2hpbmEgRmluYW5jaWFsIENlcnRpZmljYXRpb24gQXV0aG9yaXR5MRYwFAYDVQQDDA1DRkNBIEdUIE9DQTIxAgUwA3IGRDAJBgUrDgMCGgUAMA0GCSqGSIb3DQEBAQUABIIBADt6jCdt8luABmjygM7TNFRbTMh1oRnKs97/mJ3qnzMGa1bq0hX6iXLTuQCAfg+hzn0YGFnbueYZ4dOA0Lt7rum3xdQS/pW361vnoHXsXE1icr0bmfc0mAVCuLKy5JKmw/aREvnA4AN9zag2JEUAMAQEaduduU4DXb77lYVgdL6Xz/0/0ACCrEDImy+MMMh4pxF6kkdEeqmwM5Z7n0oeLWOfmrwZO/3GEs5WSK252rHhe03oDKRRtL+OiV16ac9MdHRdOUPhs5/hCktitqgvuiXbpoAZBHRKjpJE44yC5RdYUuzzUsLm56/eTh7AguRGqBqW/IfNqAWxBsT3m1JgNDc="},
            };
            return dir;
        }
    }
}
