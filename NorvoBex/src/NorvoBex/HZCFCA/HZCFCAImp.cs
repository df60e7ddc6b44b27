/*
 * Wraps a COM crypto control, created from a fixed CLSID, behind the CommonCA overrides.
 * Server-side methods call the control through late-bound InvokeMember to select signing and
 * encryption certificates, read certificate fields, sign, verify, and build or open CMS envelopes.
 * CAInit must run first, because every other control call goes through the CryptoAgent instance it
 * stores. The Istrue and Istrue1 fields remember certificate selection across CertInit, SignData
 * and the envelope methods until CAClose resets them. EpClientJS and EpClientObj emit browser
 * script and object tags that repeat the same calls on page-hosted controls, while PIN and
 * device-serial checks host ActiveX wrappers on a Form.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using System.Text;
using System.IO;
using System.Management;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;
using System.Configuration;

namespace NorvoBex.HZCFCA
{
    internal class HZCFCAImp : CommonCA
    {
        /// <summary>
        /// Returned unchanged by GetProgID; both entries are empty strings.
        /// </summary>
        private string[] ProgIDS = new string[] { "", "" };
        /// <summary>
        /// Late-bound control instance; null until CAInit succeeds and again after CAClose, so any
        /// member called then throws at GetType() and its catch returns that method's failure
        /// value.
        /// </summary>
        private object CryptoAgent;
        /// <summary>
        /// Text returned by the last encryption-certificate selection; empty means none yet, which
        /// is the only case in which CertInit calls SelectEncryptCertificate.
        /// </summary>
        private string Istrue1 = "";
        /// <summary>
        /// Filled by CertInit from the signing certificate's CertType field; DataVerify and
        /// GetEncryptSK use their own locals of the same name instead.
        /// </summary>
        private string SignCertType = "";
        /// <summary>
        /// Encryption certificate's CertType, refreshed by CertInit and GetDecryptSK and passed as
        /// the second argument to DecryptMsgCMSEnvelopeEx.
        /// </summary>
        private string EncryCertType = "";
        /// <summary>
        /// Whether SelectCertificate last reported success; CertInit and SignData call it only
        /// while this is false, so a successful selection is reused until CAClose.
        /// </summary>
        private bool Istrue = false;

        /// <summary>
        /// Fixed type code that this implementation reports.
        /// </summary>
        public override int CAType()
        {
            return 199;
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Resolves the COM class registered under the CLSID and instantiates it; an unregistered
        /// class or failed creation is logged and yields 0 instead of 1.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                //Type AX控件的类实例化
                Type type = Type.GetTypeFromCLSID(new Guid("88BE7301-91C1-4DD7-9705-44C782273E07"));
                this.CryptoAgent = Activator.CreateInstance(type);

                return 1;
            }
            catch (Exception e)
            {
                ShowLog("HZCFCA驱动初始化异常：" + e.Message + Environment.NewLine + "HZCFCA错误堆栈为：" + e.StackTrace);
                return 0;
            }

        }

        /// <summary>
        /// Clearing both selection flags makes the next CertInit or SignData select certificates
        /// again once CAInit has created a new control.
        /// </summary>
        public override void CAClose()
        {
            this.CryptoAgent = null;
            this.Istrue = false;
            this.Istrue1 = "";
        }

        public override int CertInit(int CertType, String szSignCert, String szEncCert)
        {
            try
            {
                // The CSP list is set before either selection call, the same order the generated
                // SignInit and EncryInit scripts use.
                this.CryptoAgent.GetType().InvokeMember("SetSM2CSPList",
                    System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { "CFCA FOR UKEY CSP v1.1.0" });

                // Runs the selection only on the first call or after a failed one; the three empty
                // strings are passed to the control as they stand.
                if (!Istrue)
                {
                    Istrue = Convert.ToBoolean(this.CryptoAgent.GetType().InvokeMember("SelectCertificate",
                    System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new Object[] { "", "", "" }));
                }


                // A null field value from the control throws at ToString, which lands in the catch
                // and makes the method return 0.
                this.SignCertType = this.CryptoAgent.GetType().InvokeMember("GetSignCertInfo",
                            System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { "CertType" }).ToString();

                // Skipped once Istrue1 holds text, including text set by GetEncryptSK's file path,
                // so a certificate chosen there stays selected here.
                if (String.IsNullOrEmpty(Istrue1))
                {
                    Istrue1 = this.CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate",
                    System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new Object[] { "", "", "" }).ToString();
                }


                this.EncryCertType = this.CryptoAgent.GetType().InvokeMember("GetEncryptCertInfo",
                            System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { "CertType" }).ToString();

                // The result reflects only the signing selection: with Istrue true and Istrue1
                // empty the method still returns 1.
                return Istrue ? 1 : 0;
            }
            catch (Exception e)
            {
                ShowLog("HZCFCA证书初始化异常：" + e.Message + Environment.NewLine + "HZCFCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Reads the signing certificate's SerialNumber, so a certificate must already be selected
        /// through CertInit or SignData.
        /// </summary>
        public override string GetCertSN()
        {
            //证书序列号
            try
            {
                Object serialNumber = this.CryptoAgent.GetType().InvokeMember("GetSignCertInfo",
                        System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { "SerialNumber" });

                // A null result throws at ToString and is caught, so both null and empty produce
                // "".
                if (!string.IsNullOrEmpty(serialNumber.ToString()))
                {
                    return serialNumber.ToString();
                }
                else
                {
                    return "";
                }
            }
            catch (Exception e)
            {
                ShowLog("HZCFCA证书获取序列号异常：" + e.Message + Environment.NewLine + "HZCFCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            // 组织机构名称
            try
            {
                Object SubjectCN = this.CryptoAgent.GetType().InvokeMember("GetSignCertInfo",
                        System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { "SubjectCN" });

                // Takes the text between the first '@' and the next '|': "A@Unit Name|X1|Y" splits
                // to "Unit Name|X1|Y" and then to "Unit Name"; without an '@' the index 1 access
                // throws and the catch returns "". ClientSignCertCN in EpClientJS parses the same
                // way.
                return SubjectCN.ToString().Split('@')[1].Split('|')[0].ToString();
            }
            catch (Exception e)
            {
                ShowLog("HZCFCA证书获取单位名称异常：" + e.Message + Environment.NewLine + "HZCFCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            //证书有效期

            try
            {

                Object certTimeOut = this.CryptoAgent.GetType().InvokeMember("GetSignCertInfo",
                        System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { "CertTimeOut" });

                // Passed back as the control formats it; no date parsing happens here.
                return certTimeOut.ToString();
            }
            catch (Exception e)
            {
                ShowLog("HZCFCA证书获取证书有效期异常：" + e.Message + Environment.NewLine + "HZCFCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string WhichDN)
        {
            // 证书 颁发者DN
            try
            {
                // Returns the signing certificate's IssuerDN field text.
                return this.CryptoAgent.GetType().InvokeMember("GetSignCertInfo",
                               System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { "IssuerDN" }).ToString();

            }
            catch (Exception e)
            {
                ShowLog("HZCFCA证书获取证书颁发者异常：" + e.Message + Environment.NewLine + "HZCFCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            //签名证书
            try
            {
                // Returns the CertContent field of the signing certificate, which the log text
                // calls the signing public key.
                return this.CryptoAgent.GetType().InvokeMember("GetSignCertInfo",
                        System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { "CertContent" }).ToString();

            }
            catch (Exception e)
            {
                ShowLog("HZCFCA证书获取签名证书公钥异常：" + e.Message + Environment.NewLine + "HZCFCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string SignData(string strData, short nDigest)
        {

            //对数据原文的签名
            try
            {
                // Lets signing work even when CertInit was never called, using the same Istrue
                // guard.
                if (!Istrue)
                {
                    Istrue = Convert.ToBoolean(this.CryptoAgent.GetType().InvokeMember("SelectCertificate",
                    System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new Object[] { "", "", "" }));
                }


                // Always asks for a PKCS#7 signature with "SHA-1" and flag true, the same
                // arguments as the client SignData script; if selection still failed the call is
                // attempted anyway and any exception yields "".
                return this.CryptoAgent.GetType().InvokeMember("SignMsgPKCS7",
                   System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { strData, "SHA-1", true }).ToString();
            }
            catch (Exception e)
            {
                ShowLog("HZCFCA签名异常：" + e.Message + Environment.NewLine + "HZCFCA错误堆栈为：" + e.StackTrace + "签名原文：" + strData);
                return "";
            }

        }

        /// <summary>
        /// Derives an algorithm name from the supplied certificate, then has the control verify the
        /// signature value StrDs with that name.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            //数据验签


            try
            {
                X509Certificate2 cert = new X509Certificate2();
                // The certificate text is imported as its UTF-8 bytes, so it has to be in a form
                // X509Certificate2.Import accepts; otherwise the catch returns "0".
                byte[] rawdata = System.Text.Encoding.UTF8.GetBytes(strCer);

                cert.Import(rawdata);
                cert.GetKeyAlgorithm();
                string SignCertType = cert.GetKeyAlgorithm();
                // The EC public-key OID is mapped to "SM2"; any other key algorithm OID, RSA's
                // included, becomes "RSA".
                if (SignCertType == "1.2.840.10045.2.1")
                {
                    SignCertType = "SM2";
                }
                else
                {
                    SignCertType = "RSA";
                }

                // The control's boolean becomes "1" or "0"; an exception also returns "0", so
                // callers see the same value for a failed check and an error.
                if (Convert.ToBoolean(this.CryptoAgent.GetType().InvokeMember("VerifyMsgSignaturePKCS7Attached",
                      System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { StrDs, SignCertType })))
                {
                    return "1";
                }
                return "0";
            }
            catch (Exception e)
            {
                ShowLog("HZCFCA验签异常：" + e.Message + Environment.NewLine + "HZCFCA错误堆栈为：" + e.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }


        }


        /// <summary>
        /// No server-side verification is offered; the result is always "0".
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            return "0";
        }

        /// <summary>
        /// Returns the CertContent field of the encryption certificate.
        /// </summary>
        public override string GetCertEncrypt()
        {
            // 加密证书
            try
            {

                return this.CryptoAgent.GetType().InvokeMember("GetEncryptCertInfo",
                        System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { "CertContent" }).ToString();
            }
            catch (Exception e)
            {
                ShowLog("HZCFCA证书获取加密证书公钥异常：" + e.Message + Environment.NewLine + "HZCFCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds a CMS envelope for strData, using a certificate file when strCertPath names an
        /// existing file and the key's own encryption certificate otherwise; either path returns ""
        /// on failure.
        /// </summary>
        public override string GetEncryptSK(String strData, String strCertPath)
        {
            //获取数字信封密钥
            String strCert;
            byte[] rawdata;
            String SignCertType;
            String strValue;

            if (File.Exists(strCertPath))
            {
                ShowLog("\tHZCFCA使用软证书加密");
                //证书存在，使用公钥加密
                strCert = File.ReadAllText(strCertPath);
                // Strips the PEM armour and line breaks, so "-----BEGIN
                // CERTIFICATE-----\r\nABCD\r\nEFGH\r\n-----END CERTIFICATE-----" becomes the
                // single line "ABCDEFGH" passed to Import and to the control.
                strCert = strCert.Replace("-----BEGIN CERTIFICATE-----", "");
                strCert = strCert.Replace("-----END CERTIFICATE-----", "");
                strCert = strCert.Replace("\r", "");
                strCert = strCert.Replace("\n", "");

                try
                {
                    X509Certificate2 cert = new X509Certificate2();
                    rawdata = System.Text.Encoding.UTF8.GetBytes(strCert);

                    cert.Import(rawdata);
                    cert.GetKeyAlgorithm();
                    SignCertType = cert.GetKeyAlgorithm();
                    // Same OID mapping as DataVerify: the EC public-key OID becomes "SM2",
                    // anything else "RSA".
                    if (SignCertType == "1.2.840.10045.2.1")
                    {
                        SignCertType = "SM2";
                    }
                    else
                    {
                        SignCertType = "RSA";
                    }


                    // Overwrites Istrue1 with the file certificate's selection result, so a later
                    // CertInit skips SelectEncryptCertificate and keeps this certificate selected.
                    this.Istrue1 = this.CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate_ByCert",
                    System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { strCert, SignCertType }).ToString();


                    // Uses the "RC4" cipher name, the same value the client Encrypt script passes.
                    strValue = this.CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx",
                      System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { strData, "RC4" }).ToString();

                }
                catch (Exception e)
                {
                    ShowLog("HZCFCA证书公钥加密异常：" + e.Message + Environment.NewLine + "HZCFCA错误堆栈为：" + e.StackTrace);
                    strValue = "";
                }
            }
            else
            {
                // Unlike CertInit, this path reselects the encryption certificate on every call
                // regardless of Istrue1.
                ShowLog("\tHZCFCA使用CA锁加密");
                //证书不存在，使用锁加密
                try
                {
                    this.Istrue1 = this.CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate",
                       System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new Object[] { "", "", "" }).ToString();

                    strValue = this.CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx",
                      System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { strData, "RC4" }).ToString();

                }
                catch (Exception e)
                {
                    ShowLog("HZCFCA读Key加密异常：" + e.Message + Environment.NewLine + "HZCFCA错误堆栈为：" + e.StackTrace);
                    strValue = "";
                }

            }

            // Holds the envelope text, or "" when either path caught an exception.
            return strValue;
        }

        /// <summary>
        /// Always reselects the encryption certificate and rereads its CertType before decrypting,
        /// so decryption uses the key's certificate even after GetEncryptSK selected one from a
        /// file.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            // 解密数字信封
            try
            {
                this.Istrue1 = this.CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate",
                             System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new Object[] { "", "", "" }).ToString();

                this.EncryCertType = this.CryptoAgent.GetType().InvokeMember("GetEncryptCertInfo",
                           System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { "CertType" }).ToString();


                return this.CryptoAgent.GetType().InvokeMember("DecryptMsgCMSEnvelopeEx",
                                System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { strData, this.EncryCertType }).ToString();
            }
            catch (Exception e)
            {
                ShowLog("HZCFCA数据解密异常：" + e.Message + Environment.NewLine + "HZCFCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the client-side script text, one function per line. In it $$ reaches the object
        /// tags by id, ThrowEx raises errors, and [PID] is an id prefix token emitted as written.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder strData = new StringBuilder();
            // Script globals mirroring the Istrue, Istrue1, SignCertType and EncryCertType fields,
            // used with the same empty and false guards.
            strData.AppendLine("var istrue = false;var istrue1= '';var SignCertType=''; var EncryCertType='';");

            //读取appSetting节点的key，获取LicenseKey
            String LicenseKey = ConfigurationManager.AppSettings["SDHZLicenseKey"];

            //防止出现this指向问题,写的时候借用$之类来表示要引用的东西
            //增加判断驱动签名容器初始化、加密容器初始化接口
            strData.AppendLine("function SignInit(){if(!istrue){$$('CryptoAgent').SetSM2CSPList('CFCA FOR UKEY CSP v1.1.0');istrue=$$('CryptoAgent').SelectCertificate('','','');if(!istrue){ThrowEx('初始化签名证书失败！！');}}}");
            // SignInit and EncryInit select only when their global is unset and throw through
            // ThrowEx on failure. InitClientCert, SignData and Encrypt call them first, while
            // Decrypt always reselects, as GetDecryptSK does, and VerifyData falls back to 'RSA'
            // when reading CertType throws.
            strData.AppendLine("function EncryInit(){if(istrue1==''){$$('CryptoAgent').SetSM2CSPList('CFCA FOR UKEY CSP v1.1.0');istrue1=$$('CryptoAgent').SelectEncryptCertificate('','','');if(istrue1==''){ThrowEx('初始化加密证书失败！！');}}}");

            //初始化
            strData.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ SignInit();EncryInit();return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");

            //获取签名锁序列号
            strData.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('SerialNumber'); $$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");

            //获取证书颁发组织信息
            strData.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var cn = $$('CryptoAgent').GetSignCertInfo('SubjectCN'); var cn1 = cn.split('@')[1].split('|')[0]; var rtn = cn1;$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

            //获取签名证书公钥
            strData.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('CertContent');$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

            //获取加密证书公钥
            strData.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var rtn = $$('CryptoAgent').GetEncryptCertInfo('CertContent'); $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");

            //获取设备唯一标识符，4、获取硬件介质序列号（Sheld密钥）
            strData.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var licensekey = '" + LicenseKey + "';if(licensekey!='null' && licensekey!='') $$('Ax').XSAddAboutLicense(licensekey); var rtn= $$('Ax').ReadSerial(4);$$('[PID]DeviceNum').value=rtn;return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

            //获取证书密钥标识符
            strData.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{var rtn = $$('CryptoAgent').GetEncryptCertInfo('SubjectKeyID'); $$('[PID]CK').value=rtn ;return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

            //获取签章信息
            strData.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{var licensekey = '" + LicenseKey + "';if(licensekey!='null' && licensekey!='') $$('Ax').XSAddAboutLicense(licensekey); var rtn= $$('Ax').ReadSealInfo();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");

            //获取证书有效期
            strData.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('CertTimeOut');$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

            //数字签名
            strData.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; SignInit(); var rtn = $$('CryptoAgent').SignMsgPKCS7(OrgData, 'SHA-1', true); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

            //数据验签
            strData.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{try{SignCertType = $$('CryptoAgent').GetSignCertInfo('CertType')}catch(ex){ SignCertType='RSA'; };return $$('CryptoAgent').VerifyMsgSignaturePKCS7Attached(SinInfo,SignCertType);}catch(ex){ThrowEx('数据验签出现异常!');}}");

            //数据加密
            //增加判断加密容器初始化，防止签名证书和加密证书使用的不是一个证书的问题
            strData.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ EncryInit();return $$('CryptoAgent').EncryptMsgCMSEnvelopeEx(OrgData,'RC4');}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");

            //数据解密
            //增加判断 加密容器初始化
            strData.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ $$('CryptoAgent').SetSM2CSPList('CFCA FOR UKEY CSP v1.1.0');istrue1=$$('CryptoAgent').SelectEncryptCertificate('','','');EncryCertType = $$('CryptoAgent').GetEncryptCertInfo('CertType'); return $$('CryptoAgent').DecryptMsgCMSEnvelopeEx(JiaMiData, EncryCertType);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");

            //获取证书颁发者信息
            strData.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return $$('CryptoAgent').GetSignCertInfo('IssuerDN');}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");

            //检查用户口令是否存在(用于缓存口令)
            strData.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ if(pwd==''){return 2;} return $$('iWebOA').CheckUserPin(4, pwd, 'CFCA FOR UKEY CSP v1.1.0');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            // DeviceNum and QianZhangInfo embed the SDHZLicenseKey setting as a quoted literal; a
            // missing setting concatenates as empty text, and the script registers the key with
            // the Ax control only when it is neither 'null' nor empty.
            return strData;
        }

        /// <summary>
        /// The ids CryptoAgent and Ax are the names the EpClientJS script looks up with $$; the
        /// first CLSID is the same one CAInit instantiates on the server.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder strData = new StringBuilder();
            strData.AppendLine("<object classid='clsid:88BE7301-91C1-4DD7-9705-44C782273E07' width='0' height='0' id='CryptoAgent' ></object>");
            strData.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' width='0' height='0' id='Ax' ></object>");
            return strData;
        }

        /// <summary>
        /// Fixed answers for this implementation: no control package name, no extra script, type
        /// "2", no server-side decryption and no root check.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder strData = new StringBuilder();

            return strData;
        }

        public override String ZhengShuType()
        {
            return "2";
        }

        public override string DecryptDataOnServer(String strdata)
        {
            return "";
        }

        public override bool NeedRootCheck()
        {
            return false;
        }

        /// <summary>
        /// Returns 1 when the control accepts the PIN, 0 when it rejects it, and 2 when anything
        /// throws. The client CheckPin script also returns 2 for an empty password without calling
        /// the control.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            // 检查密码是否正确
            try
            {
                AxIWEBOALib.AxDocEdit m_core = new AxIWEBOALib.AxDocEdit();
                Form baseForm = new Form();

                // 在子窗体上初始化
                ((System.ComponentModel.ISupportInitialize)(m_core)).BeginInit();
                // The wrapper is added to a Form's controls between BeginInit and EndInit, the
                // Windows Forms sequence for setting up an ActiveX wrapper, before CheckUserPin is
                // called with code 4 and the CSP name.
                baseForm.Controls.Add(m_core);
                ((System.ComponentModel.ISupportInitialize)(m_core)).EndInit();

                if (m_core.CheckUserPin(4, strPwd, "CFCA FOR UKEY CSP v1.1.0") == 1)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception e)
            {
                ShowLog("HZCFCA驱动密码校验失败：" + e.Message + Environment.NewLine + "HZCFCA错误堆栈为：" + e.StackTrace);
                return 2;
            }
        }

        /// <summary>
        /// Hosts the serial-reading control on a Form the same way CheckUserPin does; the finally
        /// block closes the form and disposes the control on both the success and the error path.
        /// </summary>
        public override string GetDeviceNum()
        {
            // 读取设备全局唯一标识符
            AxOCXTOCHENLib.AxOcxToChen m_core = null;
            Form baseForm = null;

            try
            {
                m_core = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(m_core)).BeginInit();
                baseForm = new Form();

                baseForm.Controls.Add(m_core);
                ((System.ComponentModel.ISupportInitialize)(m_core)).EndInit();

                // Selector 4 is the same argument the client DeviceNum script passes to
                // ReadSerial; a null reply is turned into "".
                String sn = m_core.ReadSerial(4);
                m_core.Dispose();
                if (sn == null)
                {
                    sn = "";
                }

                return sn;
            }
            catch (Exception e)
            {
                ShowLog("HZCFCA读取硬件介质号异常：" + e.Message + Environment.NewLine + "HZCFCA错误堆栈为：" + e.StackTrace);
                return "";
            }

            finally
            {
                if (baseForm != null)
                {
                    baseForm.Close();
                }

                if (m_core != null)
                {
                    m_core.Dispose();
                }
            }
        }

        /// <summary>
        /// Same as GetDeviceNum, except that a caller-supplied license is registered before the
        /// serial is read.
        /// </summary>
        public override string GetDeviceNumWithLic(string lic)
        {
            // 处理传入SDK许可的读取设备全局唯一标识符

            AxOCXTOCHENLib.AxOcxToChen m_core = null;

            try
            {
                m_core = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(m_core)).BeginInit();

                Form baseForm = new Form();
                baseForm.Controls.Add(m_core);
                ((System.ComponentModel.ISupportInitialize)(m_core)).EndInit();

                // The license is added before ReadSerial, the same order the client DeviceNum
                // script uses.
                m_core.XSAddAboutLicense(lic);
                String sn = m_core.ReadSerial(4);
                m_core.Dispose();
                if (sn == null)
                {
                    sn = "";
                }

                return sn;
            }
            catch (Exception e)
            {
                ShowLog("HZCFCA读取硬件介质号异常：" + e.Message + Environment.NewLine + "HZCFCA错误堆栈为：" + e.StackTrace);
                return "";
            }

            finally
            {

            }
        }

        /// <summary>
        /// Always reports "1"; the body has no statement that can throw.
        /// </summary>
        public override string CheckCert()
        {
            // 检查证书
            try
            {

                return "1";
            }
            catch (Exception)
            {
                return "0";
            }
        }

        public override int GetCerType()
        {
            //获取锁密码类型 1=数字证书，2=国密证书
            return 1;
        }

        /// <summary>
        /// Builds a new dictionary on each call with three fixed base64 entries under the labels
        /// for original data, public key and signature value; Add would throw on a repeated label,
        /// so each label appears once.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            //组装自定义的签名数据
            Dictionary<string, string> T_SignInfo = new Dictionary<string, string>();
            //示例数据忽略，禁止修改
            T_SignInfo.Add("数据原文", "MQ==");
            T_SignInfo.Add("数据公钥", "MIIDBzCCAqqgAwIBAgIFIDR2lAMwDAYIKoEcz1UBg3UFADBbMQswCQYDVQQGEwJDTjEwMC4GA1UE" +
                "CgwnQ2hpbmEgRmluYW5jaWFsIENlcnRpZmljYXRpb24gQXV0aG9yaXR5MRowGAYDVQQDDBFDRkNBIENTIFNN" +
                "MiBPQ0ExMTAeFw0xODExMjcwNzE5MTBaFw0xOTExMjcwNzE5MTBaMIGmMQswCQYDVQQGEwJDTjEaMBgGA1UE" +
                "CgwRQ0ZDQSBDUyBTTTIgT0NBMTExDjAMBgNVBAsMBVpaSlhXMRkwFwYDVQQLDBBPcmdhbml6YXRpb25hbC0y" +
                "MVAwTgYDVQQDDEcwNTFATua1i+aVsOeUqOaKleagh+WNleS9jUV8WOWogea1t+WFrOWFsei1hOa6kHxVNzEw" +
                "MDIwMTR8R0A3MjEwMTExLTVAMTBZMBMGByqGSM49AgEGCCqBHM9VAYItA0IABFOxZViMmTR5gaRendI/s+4g" +
                "E5I/1EUZCMe9la632fEtgY8v27/fFCJWtMdSsDIaFVe7KV++jUnLc9tt0uO3nc2jggELMIIBBzAfBgNVHSME" +
                "GDAWgBRCyiGJj6I6nUsUGD2kzOhQiHDiETAMBgNVHRMBAf8EAjAAMEgGA1UdIARBMD8wPQYIYIEchu8qAQIw" +
                "MTAvBggrBgEFBQcCARYjaHR0cDovL3d3dy5jZmNhLmNvbS5jbi91cy91cy0xNC5odG0wPgYDVR0fBDcwNTAz" +
                "oDGgL4YtaHR0cDovL2NybC5jZmNhLmNvbS5jbi9vY2ExMS9TTTIvY3JsMTExNjguY3JsMA4GA1UdDwEB/wQE" +
                "AwIGwDAdBgNVHQ4EFgQUFD2cBbxPlWGv2hmIcmNQmCjqt0AwHQYDVR0lBBYwFAYIKwYBBQUHAwIGCCsGAQUF" +
                "BwMEMAwGCCqBHM9VAYN1BQADSQAwRgIhAOQpv/fPh7TtKWqZy2uRcvDA64fjAdDVrb6vGpnGssWXAiEAnszW" +
                "6P5dHObGnJRA0hZlbwM1QSlhvTQyrNr3RS60UaU=");
            T_SignInfo.Add("数据签名值", "MIIEIQYKKoEcz1UGAQQCAqCCBBEwggQNAgEBMQ4wDAYIKoEcz1UBgxEFADAUBgoqgRzPVQYBBAIBoAYE" +
                "BE1RPT2gggMLMIIDBzCCAqqgAwIBAgIFIDR2lAMwDAYIKoEcz1UBg3UFADBbMQswCQYDVQQGEwJDTjEwMC4G" +
                "A1UECgwnQ2hpbmEgRmluYW5jaWFsIENlcnRpZmljYXRpb24gQXV0aG9yaXR5MRowGAYDVQQDDBFDRkNBIENT" +
                "IFNNMiBPQ0ExMTAeFw0xODExMjcwNzE5MTBaFw0xOTExMjcwNzE5MTBaMIGmMQswCQYDVQQGEwJDTjEaMBgG" +
                "A1UECgwRQ0ZDQSBDUyBTTTIgT0NBMTExDjAMBgNVBAsMBVpaSlhXMRkwFwYDVQQLDBBPcmdhbml6YXRpb25h" +
                "bC0yMVAwTgYDVQQDDEcwNTFATua1i+aVsOeUqOaKleagh+WNleS9jUV8WOWogea1t+WFrOWFsei1hOa6kHxV" +
                "NzEwMDIwMTR8R0A3MjEwMTExLTVAMTBZMBMGByqGSM49AgEGCCqBHM9VAYItA0IABFOxZViMmTR5gaRendI/" +
                "s+4gE5I/1EUZCMe9la632fEtgY8v27/fFCJWtMdSsDIaFVe7KV++jUnLc9tt0uO3nc2jggELMIIBBzAfBgNV" +
                "HSMEGDAWgBRCyiGJj6I6nUsUGD2kzOhQiHDiETAMBgNVHRMBAf8EAjAAMEgGA1UdIARBMD8wPQYIYIEchu8q" +
                "AQIwMTAvBggrBgEFBQcCARYjaHR0cDovL3d3dy5jZmNhLmNvbS5jbi91cy91cy0xNC5odG0wPgYDVR0fBDcw" +
                "NTAzoDGgL4YtaHR0cDovL2NybC5jZmNhLmNvbS5jbi9vY2ExMS9TTTIvY3JsMTExNjguY3JsMA4GA1UdDwEB" +
                "/wQEAwIGwDAdBgNVHQ4EFgQUFD2cBbxPlWGv2hmIcmNQmCjqt0AwHQYDVR0lBBYwFAYIKwYBBQUHAwIGCCsG" +
                "AQUFBwMEMAwGCCqBHM9VAYN1BQADSQAwRgIhAOQpv/fPh7TtKWqZy2uRcvDA64fjAdDVrb6vGpnGssWXAiEA" +
                "nszW6P5dHObGnJRA0hZlbwM1QSlhvTQyrNr3RS60UaUxgdIwgc8CAQEwZDBbMQswCQYDVQQGEwJDTjEwMC4G" +
                "A1UECgwnQ2hpbmEgRmluYW5jaWFsIENlcnRpZmljYXRpb24gQXV0aG9yaXR5MRowGAYDVQQDDBFDRkNBIENT" +
                "IFNNMiBPQ0ExMQIFIDR2lAMwDAYIKoEcz1UBgxEFADANBgkqgRzPVQGCLQEFAARHMEUCIQDleRmI27FzZdZ4" +
                "Zk5XiLkdqbwG+1+YBNtgUxPBB/mq9wIgRtmYClVbQ0xD5HW6D1n9rmGvoPzv7AXU+i8A/pZhlZU=");
            return T_SignInfo;
        }
    }
}
