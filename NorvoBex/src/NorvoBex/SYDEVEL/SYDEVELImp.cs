/*
 * Adapts a COM crypto component, created by CLSID and driven entirely through reflection late
 * binding, to the CommonCA contract: certificate selection, reading fields of the signing
 * certificate, PKCS#7 signing and attached-signature verification, and CMS envelope encryption and
 * decryption. CAInit must succeed before any method that touches CryptoAgent, because the others
 * call through that field and would otherwise fail inside their catch blocks. CertInit caches the
 * two selection results in Istrue and Istrue1, and CAClose clears them together with the agent.
 * Most methods catch exceptions, log them through ShowLog and return "" or 0, while the two
 * device-number methods log and rethrow. Other methods emit the HTML object tags and browser
 * JavaScript that drive the same COM interfaces on the client page, and a few host ActiveX
 * controls in hidden Forms to check a PIN or read a device serial.
 */
using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Text;
using AxOCXTOCHENLib;
using AxIWEBOALib;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace NorvoBex.SYDEVEL
{
    /// <summary>
    /// Server-side CommonCA implementation; all crypto calls go through InvokeMember on the
    /// late-bound CryptoAgent, so a method name or argument count that the COM object does not
    /// accept only fails at run time, inside each method's catch.
    /// </summary>
    internal class SYDEVELImp : CommonCA
    {
        /// <summary>
        /// Instance created in CAInit from the CLSID that EpClientObj also writes into the
        /// browser's CryptoAgent object tag; null before CAInit and after CAClose.
        /// </summary>
        private object CryptoAgent;

        /// <summary>
        /// Returned by reference from GetProgID, so a caller that writes into the array changes
        /// what later calls see.
        /// </summary>
        private string[] ProgIDS = new string[] { "", "" };

        /// <summary>
        /// Holds the boolean result of the last SelectCertificate call; CertInit skips the
        /// selection once it is true, and CAClose resets it.
        /// </summary>
        private bool Istrue = false;

        /// <summary>
        /// Holds the string result of SelectEncryptCertificate; CertInit treats an empty value as
        /// "not selected yet" and calls the selection again.
        /// </summary>
        private string Istrue1 = "";

        /// <summary>
        /// Fixed driver type code reported to the caller.
        /// </summary>
        public override int CAType()
        {
            return 183;
        }

        /// <summary>
        /// Two empty entries; no ProgID is exposed by this driver.
        /// </summary>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Returns 1 when the COM object was created and 0 otherwise; the CAType argument is not
        /// consulted.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                // GetTypeFromCLSID yields a COM wrapper type even for an unregistered CLSID; the
                // failure surfaces on the next line, where CreateInstance throws and the catch
                // returns 0.
                Type cryptoAgentType = Type.GetTypeFromCLSID(new Guid("88BE7301-91C1-4DD7-9705-44C782273E07"));
                CryptoAgent = Activator.CreateInstance(cryptoAgentType);
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("SYDEVEL驱动初始化异常：" + ex.Message + Environment.NewLine + "SYDEVEL错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Drops the agent reference and resets both cached selection results, so the next CertInit
        /// selects certificates again; CAInit has to run again before further crypto calls.
        /// </summary>
        public override void CAClose()
        {
            CryptoAgent = null;
            Istrue = false;
            Istrue1 = "";
        }

        /// <summary>
        /// Selects the signing certificate and the encryption certificate, each only if not already
        /// cached. The return value reflects the signing selection alone: with a successful signing
        /// selection and a failed encryption selection it still returns 1.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                if (!Istrue)
                {
                    // Convert.ToBoolean turns the COM return value into a bool; a value it cannot
                    // convert throws and the method returns 0.
                    Istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[3]
                    {
                        "",
                        "",
                        ""
                    }));
                }

                if (string.IsNullOrEmpty(Istrue1))
                {
                    // ToString on the COM result throws if the call returns null, which also lands
                    // in the catch and yields 0.
                    Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[3]
                    {
                        "",
                        "",
                        ""
                    }).ToString();
                }

                return Istrue ? 1 : 0;
            }
            catch (Exception ex)
            {
                ShowLog("SYDEVEL证书初始化异常：" + ex.Message + Environment.NewLine + "SYDEVEL错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Re-selects the signing certificate on every call, then reads its serial number; any
        /// exception, including a null return from GetSignCertInfo, makes it return "".
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                Istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[3]
                {
                    "",
                    "",
                    ""
                }));
                // GetSignCertInfo is keyed by a field name string; the same call with other keys
                // serves GetCertValidDate, GetCertDN and GetCertConext.
                object serialNumber = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[1]
                {
                    "SerialNumber"
                });
                // An empty serial and a failed read both return "", so callers cannot tell them
                // apart.
                if (!string.IsNullOrEmpty(serialNumber.ToString()))
                {
                    return serialNumber.ToString();
                }

                return "";
            }
            catch (Exception ex)
            {
                ShowLog("SYDEVEL证书获取序列号异常：" + ex.Message + Environment.NewLine + "SYDEVEL错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Unlike the neighbouring getters, it does not call SelectCertificate first and relies on
        /// a selection made earlier, for example by CertInit.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                string subjectCN = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[1]
                {
                    "SubjectCN"
                }).ToString();
                // Takes the second '@'-separated part of the subject CN: "a@Unit@b" gives "Unit".
                // A CN without '@' throws IndexOutOfRangeException and yields "". Substring(0)
                // returns the string unchanged. The browser-side ClientSignCertCN also cuts that
                // part at the first '|', which this line does not.
                return subjectCN.Split(new char[] { '@' })[1].ToString().Substring(0);
            }
            catch (Exception ex)
            {

                ShowLog("SYDEVEL证书获取单位名称异常：" + ex.Message + Environment.NewLine + "SYDEVEL错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Re-selects the signing certificate and returns the "CertTimeOut" field as the COM object
        /// formats it, or "" on any exception.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                Istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[3]
                {
                    "",
                    "",
                    ""
                }));
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[1]
                {
                    "CertTimeOut"
                }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("SYDEVEL证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "SYDEVEL错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Re-selects the signing certificate and returns the issuer DN string read from the
        /// "IssuerDN" field.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                Istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[3]
                {
                    "",
                    "",
                    ""
                }));
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[1]
                {
                    "IssuerDN"
                }).ToString();
            }
            catch (Exception ex)
            {

                ShowLog("SYDEVEL证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "SYDEVEL错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Re-selects the signing certificate and returns the "CertContent" field, the certificate
        /// text that the browser's SignCert also reads.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                Istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[3]
                {
                    "",
                    "",
                    ""
                }));
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[1]
                {
                    "CertContent"
                }).ToString();
            }
            catch (Exception ex)
            {

                ShowLog("SYDEVEL证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "SYDEVEL错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Produces a PKCS#7 signature string over strData with the digest name "SHA-1", the same
        /// call the browser's SignData makes; the nDigest argument does not change it. On failure
        /// it logs, including the data that was being signed, and returns "".
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // The selection result is discarded; a failed selection only shows up if
                // SignMsgPKCS7 itself throws.
                Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[3]
                {
                    "",
                    "",
                    ""
                }));
                return CryptoAgent.GetType().InvokeMember("SignMsgPKCS7", BindingFlags.InvokeMethod, null, CryptoAgent, new object[3]
                {
                    strData,
                    "SHA-1",
                    true
                }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("SYDEVEL签名异常：" + ex.Message + Environment.NewLine + "SYDEVEL错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// Returns "1" or "0" as a string. Only the signature value StrDs is passed to the COM
        /// verifier; being an attached PKCS#7 signature, it carries the signed content within it.
        /// The other parameters appear only in the failure log.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Uses the same method and "SM2" argument as the browser's VerifyData, so client
                // and server checks agree.
                if (Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("VerifyMsgSignaturePKCS7Attached", BindingFlags.InvokeMethod, null, CryptoAgent, new object[2]
                {
                    StrDs,
                    "SM2"
                })))
                {
                    return "1";
                }

                return "0";
            }
            catch (Exception ex)
            {
                ShowLog("SYDEVEL验签异常：" + ex.Message + Environment.NewLine + "SYDEVEL错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// Server-side verification is not offered by this driver and always reports "0".
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            return "0";
        }

        /// <summary>
        /// Selects the encryption certificate and returns its "CertContent" field, or "" on any
        /// exception.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                // Stores the selection result in Istrue1, so a later CertInit sees a non-empty
                // value and skips this call.
                Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[3]
                {
                    "",
                    "",
                    ""
                }).ToString();
                return CryptoAgent.GetType().InvokeMember("GetEncryptCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[1]
                {
                    "CertContent"
                }).ToString();
            }
            catch (Exception ex)
            {

                ShowLog("SYDEVEL证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "SYDEVEL错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds a CMS envelope for strData. If strCertPath names an existing file it encrypts to
        /// that certificate file, otherwise to the encryption certificate on the device. Either
        /// branch returns "" when the COM calls throw.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string certText;
            string envelope;
            // File.Exists returns false for a null, empty or missing path, so each of those goes
            // to the device branch.
            if (File.Exists(strCertPath))
            {
                ShowLog("\tSYDEVEL使用软证书加密");
                // Reduces a PEM file to its base64 body: "-----BEGIN
                // CERTIFICATE-----\r\nMIIB...\r\n-----END CERTIFICATE-----" becomes "MIIB..."
                // after this line and the two below remove the markers and the line breaks.
                certText = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                certText = certText.Replace("\r", "");
                certText = certText.Replace("\n", "");
                try
                {
                    // Selects the encryption certificate from the supplied text instead of from
                    // the device, with "SM2" as the key algorithm argument.
                    Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate_ByCert", BindingFlags.InvokeMethod, null, CryptoAgent, new object[2]
                    {
                        certText,
                        "SM2"
                    }).ToString();
                    // The file branch passes "SM4" as the symmetric algorithm name, matching the
                    // browser's Encrypt function.
                    envelope = CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx", BindingFlags.InvokeMethod, null, CryptoAgent, new object[2]
                    {
                        strData,
                        "SM4"
                    }).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("SYDEVEL证书公钥加密异常：" + ex.Message + Environment.NewLine + "SYDEVEL错误堆栈为：" + ex.StackTrace);
                    envelope = "";
                }
            }
            else
            {
                ShowLog("\tSYDEVEL使用CA锁加密");
                try
                {
                    // Device branch: selects the encryption certificate on the device, as
                    // GetDecryptSK and GetCertEncrypt do.
                    Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[3]
                    {
                        "",
                        "",
                        ""
                    }).ToString();
                    // The device branch passes "RC4" rather than the "SM4" used in the file
                    // branch, so the two branches produce envelopes with different algorithm
                    // arguments.
                    envelope = CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx", BindingFlags.InvokeMethod, null, CryptoAgent, new object[2]
                    {
                        strData,
                        "RC4"
                    }).ToString();
                }
                catch (Exception ex)
                {

                    ShowLog("SYDEVEL读Key加密异常：" + ex.Message + Environment.NewLine + "SYDEVEL错误堆栈为：" + ex.StackTrace);
                    envelope = "";
                }
            }

            // Holds the envelope, or "" after a logged failure in either branch.
            return envelope;
        }

        /// <summary>
        /// Selects the device's encryption certificate and opens the CMS envelope strData with
        /// "SM2" as the algorithm argument, as the browser's Decrypt does; returns "" on any
        /// exception.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[3]
                {
                    "",
                    "",
                    ""
                }).ToString();
                return CryptoAgent.GetType().InvokeMember("DecryptMsgCMSEnvelopeEx", BindingFlags.InvokeMethod, null, CryptoAgent, new object[2]
                {
                    strData,
                    "SM2"
                }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("SYDEVEL数据解密异常：" + ex.Message + Environment.NewLine + "SYDEVEL错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Emits the browser JavaScript that implements the EpCaObj methods against the object tags
        /// from EpClientObj (ids CryptoAgent, CFAx and ShareSunSDK). Configuration values are
        /// pasted into the script as literals, so their content ends up verbatim in quoted
        /// JavaScript strings and XML text.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder script = new StringBuilder();
            // License text passed to CFAx.XSAddAboutLicense in DeviceNum and QianZhangInfo; when
            // the setting is missing or empty, the fixed string on the next lines is used instead.
            string text = ConfigurationManager.AppSettings["strSYDEVELLicenseKey"];
            string appId = "";
            string appKey = "";
            string user = "";
            string apptype = "";
            string moneytype = "";
            string companytype = "";
            string title = "";
            string paytype = "";
            if (string.IsNullOrEmpty(text))
            {
                text = "YOUR_LICENSE_KEY";
            }
            // Expected as eight '@'-separated fields in this order: app id, app key, user, project
            // type, receivables, customer type, remark, pay type. For example
            // "id@key@u@proj@100@corp@note@cash" fills all eight.
            string appSetValue = ConfigurationManager.AppSettings["SDCQJYYQConfig"];
            // When the setting is absent every field stays "". When it has fewer than eight parts
            // the indexing below throws IndexOutOfRangeException, which this method does not
            // catch.
            if (!string.IsNullOrEmpty(appSetValue))
            {
                appId = appSetValue.Split(new char[] { '@' })[0];
                appKey = appSetValue.Split(new char[] { '@' })[1];
                user = appSetValue.Split(new char[] { '@' })[2];
                apptype = appSetValue.Split(new char[] { '@' })[3];
                moneytype = appSetValue.Split(new char[] { '@' })[4];
                companytype = appSetValue.Split(new char[] { '@' })[5];
                title = appSetValue.Split(new char[] { '@' })[6];
                paytype = appSetValue.Split(new char[] { '@' })[7];
            }
            // Page-level flags mirroring the server's Istrue and Istrue1, so a page selects each
            // certificate at most once per load unless the selection failed.
            script.AppendLine("var istrue = false;var istrue1= ''; var SignCertType=''; var EncryCertType='';");
            // SignInit selects the signing certificate once and throws through ThrowEx when the
            // selection returns false; SignData and InitClientCert call it.
            script.AppendLine("function SignInit(){if(!istrue){istrue=$$('CryptoAgent').SelectCertificate('','','');if(!istrue){ThrowEx('初始化签名证书失败！！');}}}");
            // EncryInit does the same for the encryption certificate, treating an empty result as
            // failure; EncCert, Encrypt and Decrypt call it.
            script.AppendLine("function EncryInit(){if(istrue1==''){istrue1=$$('CryptoAgent').SelectEncryptCertificate('','','');if(istrue1==''){ThrowEx('初始化加密证书失败！！');}}}");
            // Any exception, including a missing ActiveX object, is turned into a message asking
            // for IE and an installed driver.
            script.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ SignInit(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // Each reader writes its result into the form element whose id carries the [PID]
            // marker plus a suffix (SN, CN, PublicKey and so on) and also returns it.
            script.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('SerialNumber'); $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // Client CN parsing: "a@Unit|x@b" gives "Unit", the part after the first '@' cut at
            // the first '|'.
            script.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var cn = $$('CryptoAgent').GetSignCertInfo('SubjectCN'); var cn1 = cn.split('@')[1].split('|')[0]; var rtn = cn1.substring(0);$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            script.AppendLine("EpCaObj.prototype.SignCert = function () {try{var rtn = $$('CryptoAgent').GetSignCertInfo('CertContent');$$('[PID]PublicKey').value=rtn;return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

            script.AppendLine("EpCaObj.prototype.EncCert = function () {try{EncryInit();var rtn = $$('CryptoAgent').GetEncryptCertInfo('CertContent');$$('[PID]EPublicKey').value=rtn;return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // Registers the license with CFAx unless the literal is empty or the text 'null', then
            // reads serial type 4, like the server's GetDeviceNumWithLic.
            script.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var licensekey = '" + text + "';if(licensekey!='null' && licensekey!='') $$('CFAx').XSAddAboutLicense('" + text + "'); var rtn= $$('CFAx').ReadSerial(4);$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            // Always clears the CK field and returns an empty string.
            script.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('[PID]CK').value='';return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            script.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{var licensekey = '" + text + "';if(licensekey!='null' && licensekey!='') $$('CFAx').XSAddAboutLicense('" + text + "'); var rtn= $$('CFAx').ReadSealInfo();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            script.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('CertTimeOut');$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            script.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('pObj').ReadSealInfo(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            // Stores the original data in the OrgData field, signs with the same arguments as the
            // server's SignData, and writes the signature into the DS field.
            script.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{$$('[PID]OrgData').value=OrgData; SignInit(); var rtn = $$('CryptoAgent').SignMsgPKCS7(OrgData, 'SHA-1', true);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            script.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return $$('CryptoAgent').VerifyMsgSignaturePKCS7Attached(SinInfo, 'SM2');}catch(ex){ThrowEx('数据验签出现异常!');}}");
            script.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ EncryInit();return $$('CryptoAgent').EncryptMsgCMSEnvelopeEx(OrgData,'SM4');}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            script.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ EncryInit(); return $$('CryptoAgent').DecryptMsgCMSEnvelopeEx(JiaMiData, 'SM2');}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            script.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return $$('CryptoAgent').GetSignCertInfo('IssuerDN');}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            script.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(4, pwd, 'CFCA FOR UKEY CSP v1.1.0');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            // Renewal flow: authorize, request a business id through Applycode, authorize again,
            // then write the renewal data for that id. Any failure in the chain is reported as a
            // seal-writing error.
            script.AppendLine("EpCaObj.prototype.SignatureYQ = function (customername,validtime,contactor,contactorNum) { try{SignatureAuth(); var businessid = Applycode(customername,validtime,contactor,contactorNum);SignatureAuth(); return  Writeinfo(businessid);}catch(ex){ThrowEx('写章异常，请检查锁是否插好!');}}");
            // Sets the ShareSunSDK service parameters from the first three configuration fields.
            script.AppendLine("function SignatureAuth () { try{  $$('ShareSunSDK').XS_API_SetServiceParams('" + appId + "', '" + appKey + "', '" + user + "');}catch(ex){ThrowEx('签章延期授权异常，请检查锁是否插好!');}}");
            // Builds a requestinfo XML mixing call arguments with configured fields, base64-wraps
            // it with encode64, sends it, decodes the reply with decode64, and returns the text of
            // the first businessid element. A reply without that element throws and is reported
            // through ThrowEx.
            script.AppendLine("function Applycode (customername,validtime,contactor,contactorNum) { try{ var searchstr = \"<requestinfo><projectname>" + apptype + "</projectname><customername>\" + customername+ \"</customername><receivables>" + moneytype + "</receivables>\" + \"<validtime>\"+ validtime + \"</validtime>\" + \"<customerType>" + companytype + "</customerType>\" + \"<contactor>\"+ contactor + \"</contactor>\" + \"<contactorNum>\"+ contactorNum + \"</contactorNum>\" + \"<remark>" + title + "</remark>\" + \"<paytype>" + paytype + "</paytype>\" + \"</requestinfo>\"; var param = encode64(searchstr); var retvalue = $$('ShareSunSDK').XS_API_ApplyRenewalCode(param);var basestr = decode64(retvalue); var parser = new DOMParser();var xmlDoc = parser.parseFromString(basestr, \"text/xml\");var businessidElement = xmlDoc.getElementsByTagName('businessid')[0]; var businessid = businessidElement.textContent; return businessid; }catch(ex){ThrowEx('申请年检异常，请检查锁是否插好!');}}");
            script.AppendLine("function Writeinfo (params) { try{ return $$('ShareSunSDK').XS_API_WriteRenewalInfos(params);}catch(ex){ThrowEx('写章异常，请检查锁是否插好!');}}");
            // The builder is returned unconverted for the caller to place into the page.
            return script;
        }

        /// <summary>
        /// Three zero-size object tags whose ids are the names the EpClientJS script looks up; the
        /// CryptoAgent CLSID is the one CAInit instantiates on the server.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder script = new StringBuilder();
            script.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='CFAx' ></object>");
            script.AppendLine("<object classid='clsid:88BE7301-91C1-4DD7-9705-44C782273E07' height='0' width='0' id='CryptoAgent'></object>");
            script.AppendLine("<object classid='clsid:48C07BBE-A064-49EB-8A0F-99A531BBD9FD' height='0' width='0' id='ShareSunSDK'></object>");

            return script;

        }

        /// <summary>
        /// No separate control name is supplied by this driver.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// Adds a script tag for JavaScript/sdcqbase64.js under the application root; it needs a
        /// current HTTP request, since HttpContext.Current is null outside one and would throw
        /// here.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder script = new StringBuilder();
            // Normalizes the root to end in one slash: ApplicationPath "/" gives "/" and "/app"
            // gives "/app/".
            string appPath = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
            script.AppendLine("<script type=\"text/javascript\" src=\"" + appPath + "JavaScript/sdcqbase64.js\"></script>");
            return script;
        }

        /// <summary>
        /// Fixed certificate type code reported to the caller.
        /// </summary>
        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// Returns 1 when the control accepts the PIN, 0 when it rejects it, and 2 when creating or
        /// calling the control throws.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            AxDocEdit docEdit = null;
            Form form = null;
            try
            {
                // An AxHost-based control has to be initialized inside a container before its COM
                // methods can be called, hence the hidden Form and the BeginInit/EndInit pair
                // around adding it.
                docEdit = new AxDocEdit();//初始化锁控件
                form = new Form();
                ((ISupportInitialize)docEdit).BeginInit();
                form.Controls.Add(docEdit);
                ((ISupportInitialize)docEdit).EndInit();
                // The first argument and the provider name string are passed as the browser's
                // CheckPin passes them.
                if (docEdit.CheckUserPin(4, strPwd, "CFCA FOR UKEY CSP v1.1.0") == 1)
                {
                    return 1;
                }

                return 0;
            }
            catch (Exception ex)
            {
                ShowLog("SYDEVEL驱动密码校验失败：" + ex.Message + Environment.NewLine + "SYDEVEL错误堆栈为：" + ex.StackTrace);
                return 2;
            }
            finally
            {
                // The finally block closes the host form and disposes the control whether the
                // check succeeded, failed or threw.
                if (form != null)
                {
                    form.Close();
                }
                ((Component)docEdit).Dispose();
            }
        }

        /// <summary>
        /// Reads the device serial after registering the caller's license text; a null result
        /// becomes "". Exceptions are logged and then rethrown to the caller instead of being
        /// turned into a return value.
        /// </summary>
        public override string GetDeviceNumWithLic(string lic)
        {
            AxOcxToChen ocxToChen = null;
            try
            {
                ocxToChen = new AxOcxToChen();//初始化锁控件
                ((ISupportInitialize)ocxToChen).BeginInit();

                Form form = new Form();
                form.Controls.Add((Control)ocxToChen);
                ((ISupportInitialize)ocxToChen).EndInit();
                // The license has to be registered before ReadSerial, the same order the browser's
                // DeviceNum uses.
                ocxToChen.XSAddAboutLicense(lic);
                // Serial type 4 is the same argument the browser's DeviceNum passes.
                string serialNumber = ocxToChen.ReadSerial(4);
                ((Component)ocxToChen).Dispose();
                if (serialNumber == null)
                {
                    serialNumber = "";
                }

                return serialNumber;
            }
            catch (Exception ex)
            {
                ShowLog("SYDEVEL读取硬件介质号异常：" + ex.Message + Environment.NewLine + "SYDEVEL错误堆栈为：" + ex.StackTrace);
                throw ex;
            }
        }

        /// <summary>
        /// Same steps as GetDeviceNumWithLic but with a fixed license string instead of a
        /// caller-supplied one, and with a finally block that closes the host form and disposes the
        /// control.
        /// </summary>
        public override string GetDeviceNum()
        {
            AxOcxToChen ocxToChen = null;
            Form form = null;
            // This fixed text is the same default EpClientJS falls back to when
            // strSYDEVELLicenseKey is not configured.
            string text = "YOUR_LICENSE_KEY";
            try
            {
                ocxToChen = new AxOcxToChen();
                ((ISupportInitialize)ocxToChen).BeginInit();

                form = new Form();
                form.Controls.Add((Control)ocxToChen);
                ((ISupportInitialize)ocxToChen).EndInit();
                ocxToChen.XSAddAboutLicense(text);
                string serialNumber = ocxToChen.ReadSerial(4);
                ((Component)ocxToChen).Dispose();
                if (serialNumber == null)
                {
                    serialNumber = "";
                }

                return serialNumber;
            }
            catch (Exception ex)
            {
                ShowLog("SYDEVEL读取硬件介质号异常：" + ex.Message + Environment.NewLine + "SYDEVEL错误堆栈为：" + ex.StackTrace);
                throw ex;
            }
            finally
            {
                // Runs after both the successful return and the rethrow, so the host form is
                // closed in both cases.
                if (form != null)
                {
                    form.Close();
                }
                ((Component)ocxToChen).Dispose();
            }
        }

        /// <summary>
        /// Reports "1" unconditionally; the try body cannot throw.
        /// </summary>
        public override string CheckCert()
        {
            try
            {
                return "1";
            }
            catch (Exception)
            {
                return "0";
            }
        }

        /// <summary>
        /// Fixed certificate category code reported to the caller.
        /// </summary>
        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Returns three fixed base64 values keyed by label: the original data, a certificate, and
        /// a signature value. They correspond to the original data, certificate and signature
        /// inputs that DataVerify takes.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>
            {
                {
                    "数据原文",
                    "MQ=="
                },
                {
                    "数据公钥",
                    "MIIC5TCCAomgAwIBAgIFIDJmIAYwDAYIKoEcz1UBg3UFADBbMQswCQYDVQQGEwJDTjEwMC4GA1UECgwnQ2hpbmEgRmluYW5jaWFsIENlcnRpZmljYXRpb24gQXV0aG9yaXR5MRowGAYDVQQDDBFDRkNBIENTIFNNMiBPQ0ExMTAeFw0xODA3MTcwNTQzMDJaFw0yMzA2MjkwOTI0MzNaMIGFMQswCQYDVQQGEwJDTjEaMBgGA1UECgwRQ0ZDQSBDUyBTTTIgT0NBMTExDjAMBgNVBAsMBVpaSlhXMRkwFwYDVQQLDBBPcmdhbml6YXRpb25hbC0yMS8wLQYDVQQDDCYwNTFA5rWL6K+V55So5oqV5qCH5Y2V5L2NRkA3MjEwMTExLVhAMTBZMBMGByqGSM49AgEGCCqBHM9VAYItA0IABB6idpy/sjE6WTg+Jw2paCI6Dt/tdok2P4J9ITkYgiWSfsj6keKIzZ+VA/H9lTWSlhwqMTlUkAD3Vg2oKpZJuGGjggELMIIBBzAfBgNVHSMEGDAWgBRCyiGJj6I6nUsUGD2kzOhQiHDiETAMBgNVHRMBAf8EAjAAMEgGA1UdIARBMD8wPQYIYIEchu8qAQIwMTAvBggrBgEFBQcCARYjaHR0cDovL3d3dy5jZmNhLmNvbS5jbi91cy91cy0xNC5odG0wPgYDVR0fBDcwNTAzoDGgL4YtaHR0cDovL2NybC5jZmNhLmNvbS5jbi9vY2ExMS9TTTIvY3JsMTAzNTQuY3JsMA4GA1UdDwEB/wQEAwIGwDAdBgNVHQ4EFgQUIJYk7NF4/bH6YbiF5B/pqZdRU/gwHQYDVR0lBBYwFAYIKwYBBQUHAwIGCCsGAQUFBwMEMAwGCCqBHM9VAYN1BQADSAAwRQIgDg3EoFfPNvkfpTzMV4VIzU27W+Tf97TVzSLz23MUiPUCIQCdv9bo+mIuWJ08Ifdj26aH4egeU1sfeVuwiPr3DnryJw=="
                },
                {
                    "数据签名值",
                    "MIID/wYKKoEcz1UGAQQCAqCCA+8wggPrAgEBMQ4wDAYIKoEcz1UBgxEFADAUBgoqgRzPVQYBBAIBoAYEBE1RPT2gggLpMIIC5TCCAomgAwIBAgIFIDJmIAYwDAYIKoEcz1UBg3UFADBbMQswCQYDVQQGEwJDTjEwMC4GA1UECgwnQ2hpbmEgRmluYW5jaWFsIENlcnRpZmljYXRpb24gQXV0aG9yaXR5MRowGAYDVQQDDBFDRkNBIENTIFNNMiBPQ0ExMTAeFw0xODA3MTcwNTQzMDJaFw0yMzA2MjkwOTI0MzNaMIGFMQswCQYDVQQGEwJDTjEaMBgGA1UECgwRQ0ZDQSBDUyBTTTIgT0NBMTExDjAMBgNVBAsMBVpaSlhXMRkwFwYDVQQLDBBPcmdhbml6YXRpb25hbC0yMS8wLQYDVQQDDCYwNTFA5rWL6K+V55So5oqV5qCH5Y2V5L2NRkA3MjEwMTExLVhAMTBZMBMGByqGSM49AgEGCCqBHM9VAYItA0IABB6idpy/sjE6WTg+Jw2paCI6Dt/tdok2P4J9ITkYgiWSfsj6keKIzZ+VA/H9lTWSlhwqMTlUkAD3Vg2oKpZJuGGjggELMIIBBzAfBgNVHSMEGDAWgBRCyiGJj6I6nUsUGD2kzOhQiHDiETAMBgNVHRMBAf8EAjAAMEgGA1UdIARBMD8wPQYIYIEchu8qAQIwMTAvBggrBgEFBQcCARYjaHR0cDovL3d3dy5jZmNhLmNvbS5jbi91cy91cy0xNC5odG0wPgYDVR0fBDcwNTAzoDGgL4YtaHR0cDovL2NybC5jZmNhLmNvbS5jbi9vY2ExMS9TTTIvY3JsMTAzNTQuY3JsMA4GA1UdDwEB/wQEAwIGwDAdBgNVHQ4EFgQUIJYk7NF4/bH6YbiF5B/pqZdRU/gwHQYDVR0lBBYwFAYIKwYBBQUHAwIGCCsGAQUFBwMEMAwGCCqBHM9VAYN1BQADSAAwRQIgDg3EoFfPNvkfpTzMV4VIzU27W+Tf97TVzSLz23MUiPUCIQCdv9bo+mIuWJ08Ifdj26aH4egeU1sfeVuwiPr3DnryJzGB0jCBzwIBATBkMFsxCzAJBgNVBAYTAkNOMTAwLgYDVQQKDCdDaGluYSBGaW5hbmNpYWwgQ2VydGlmaWNhdGlvbiBBdXRob3JpdHkxGjAYBgNVBAMMEUNGQ0EgQ1MgU00yIE9DQTExAgUgMmYgBjAMBggqgRzPVQGDEQUAMA0GCSqBHM9VAYItAQUABEcwRQIhAPiUcdJyxKntRmpLUfDnFgn8CJoxJtn/wguYJ21Rdv5OAiBvXFAILx5T0EHVxBLGCXoZZRQIVe8iwrBjYB9rt3b3wg=="
                }
            };
        }

        /// <summary>
        /// Tells the caller that this driver does not ask for a root certificate check.
        /// </summary>
        public override bool NeedRootCheck()
        {
            return false;
        }
    }
}
