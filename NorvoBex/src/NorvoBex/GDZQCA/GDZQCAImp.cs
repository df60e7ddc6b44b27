/*
 * Wraps a hardware-key signing ActiveX control behind the CommonCA contract. It reads certificate
 * fields, signs, verifies, and encrypts or decrypts data on the server side. It also emits
 * matching HTML object tags and JavaScript so a browser page can make the same calls against its
 * own copy of the control. Almost every server-side method first selects a certificate with a
 * filter string, then opens the key store, and only queries the control if that succeeded. Every
 * method except CAInit reads the control held in axSZCAPKIA2, so CAInit has to run first. Failures
 * are logged and turned into an empty string or a 0 or "1" result instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using AxSZCAPKIALib;
using System.Windows.Forms;
using System.Configuration;
using System.Runtime.CompilerServices;

namespace NorvoBex.GDZQCA
{
    /// <summary>
    /// Every override here catches its own exceptions except the file read in GetEncryptSK. Callers
    /// therefore see failure as an empty string or a status code, and must check the value instead
    /// of catching.
    /// </summary>
    internal  class GDZQCAImp : CommonCA
    {
        /// <summary>
        /// Late-bound COM object, used only by DataVerifyOnServer. It is created there from a CLSID
        /// on first use and then reused for the life of this instance.
        /// </summary>
        private    dynamic SZCAOcx;
        /// <summary>
        /// Certificate filter passed to AxSetCertFilterStr before AxSetKeyStore. It selects the
        /// signing certificate for the info, signing and certificate-data calls.
        /// </summary>
        private  string Sign = "sc;szca;#;#;#;";
        /// <summary>
        /// Certificate filter that selects the encryption certificate, used by GetCertEncrypt and
        /// by the P1 envelope and decode calls.
        /// </summary>
        private  string En = "ec;szca;#;#;#";
        /// <summary>
        /// Returned as is by GetProgID, so both entries are empty strings.
        /// </summary>
        string[] ProgIDS = { "", "" };
        /// <summary>
        /// Control taken from the Form1 instance in CAInit. It stays null until then and is set
        /// back to null by CAClose.
        /// </summary>
        public AxSZCAPKIALib2.AxSZCAPKIA axSZCAPKIA2;
        /// <summary>
        /// Form that hosts the control. It is kept in a field so the form stays referenced for as
        /// long as its control is in use.
        /// </summary>
        private Form1 frm;
        /// <summary>
        /// Returns a fixed numeric type code for this implementation.
        /// </summary>
        public override int CAType()
        {
            return 89;
        }
        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        /// <summary>
        /// Builds Form1 and takes its control. The CAType argument is not read. Returns 1 on
        /// success, or 0 after logging if building the form throws.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                frm = new Form1();
                axSZCAPKIA2 = frm.axSZCAPKIA2;
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GDZQCA驱动初始化异常：" + ex.Message + Environment.NewLine + "GDZQCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Only drops the control reference. Any later call dereferences null, so it lands in that
        /// method's catch and returns its failure value.
        /// </summary>
        public override void CAClose()
        {
            axSZCAPKIA2 = null;
        }

        /// <summary>
        /// Ignores all three arguments and only calls AxInit on the control. A truthy result maps
        /// to 1, while a falsy result or an exception maps to 0.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Convert.ToBoolean treats the control's return value as a flag; for a number, any
                // non-zero value counts as true.
                if (Convert.ToBoolean(axSZCAPKIA2.AxInit()))
                {
                    return 1;
                }
                else
                {
                    return 0;
                }

            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GDZQCA证书初始化异常：" + ex.Message + Environment.NewLine + "GDZQCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Returns the signing certificate's serial number, or "" when the key store cannot be
        /// opened or any call throws.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                // The filter must be set before AxSetKeyStore, because the key-store call opens
                // whichever certificate the filter currently selects. The same two steps repeat in
                // every certificate method.
                axSZCAPKIA2.AxSetCertFilterStr(Sign);//证书过滤器
                dynamic keyStoreSet = axSZCAPKIA2.AxSetKeyStore();
                // Starts as an empty string so that a failed key-store call still yields ""
                // through ToString.
                dynamic _GetCertInfoResult = "";
                if (Convert.ToBoolean(keyStoreSet))
                {

                    _GetCertInfoResult = axSZCAPKIA2.AxGetCertInfo("SN");

                }
                return _GetCertInfoResult.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GDZQCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "GDZQCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Pulls the CN value out of the signing certificate's DN. It returns "" when the store
        /// does not open or no item contains "CN=".
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                axSZCAPKIA2.AxSetCertFilterStr(Sign);//证书过滤器
                dynamic keyStoreSet = axSZCAPKIA2.AxSetKeyStore();
                dynamic _GetCertInfoResult = "";
                if (Convert.ToBoolean(keyStoreSet))
                {

                    // Splits the DN text on commas. For example, "C=CN, O=Org, CN=Alice" gives
                    // three items, one of them " CN=Alice".
                    String[] DN = axSZCAPKIA2.AxGetCertInfo("DN").ToString().Split(',');

                    // The loop does not stop at a match, so when several items contain "CN=" the
                    // last one wins. This differs from the script's ClientSignCertCN, which
                    // returns the first.
                    for (int i = 0; i < DN.Length; i++)
                    {
                        if (DN[i].IndexOf("CN=") > -1)
                        {
                            // Takes the text between the first and second '=', so " CN=Alice"
                            // yields "Alice". Anything after a second '=' in the same item is
                            // dropped.
                            _GetCertInfoResult = DN[i].Split('=')[1];
                        }
                    }
                }
                return _GetCertInfoResult.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GDZQCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "GDZQCA错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// Queries the control with the "TIMEE" info key on the signing certificate and returns the
        /// result as text, or "" on failure.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                axSZCAPKIA2.AxSetCertFilterStr(Sign);//证书过滤器
                dynamic keyStoreSet = axSZCAPKIA2.AxSetKeyStore();
                dynamic _GetCertInfoResult = "";
                if (Convert.ToBoolean(keyStoreSet))
                {

                    _GetCertInfoResult = axSZCAPKIA2.AxGetCertInfo("TIMEE");

                }
                return _GetCertInfoResult.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GDZQCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "GDZQCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Whatever WhichDN holds, it requests the same "DN" info key and returns the full DN
        /// string of the signing certificate, or "" on failure.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                dynamic _GetCertInfoResult = "";
                axSZCAPKIA2.AxSetCertFilterStr(Sign);
                dynamic keyStoreSet = axSZCAPKIA2.AxSetKeyStore();
                if (Convert.ToBoolean(keyStoreSet))
                {  
                     _GetCertInfoResult = axSZCAPKIA2.AxGetCertInfo("DN");
                }
                return _GetCertInfoResult.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GDZQCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "GDZQCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the signing certificate's data from AxGetCertData as text, or "" if the key
        /// store is not opened or a call throws.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                dynamic _GetCertConextResult = "";
                axSZCAPKIA2.AxSetCertFilterStr(Sign);
                dynamic keyStoreSet = axSZCAPKIA2.AxSetKeyStore();
                if (Convert.ToBoolean(keyStoreSet))
                {
                    _GetCertConextResult = axSZCAPKIA2.AxGetCertData();
                }
                return _GetCertConextResult.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GDZQCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "GDZQCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Produces a signature over strData with the signing certificate. It returns "" when the
        /// store does not open, and "" after logging the original text if a call throws.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                dynamic eptContent = "";
                axSZCAPKIA2.AxSetCertFilterStr(Sign);
                dynamic keyStoreSet = axSZCAPKIA2.AxSetKeyStore();
                if (Convert.ToBoolean(keyStoreSet))
                {
                    // Detached mode is set before AxSign on every call. DataVerify checks the
                    // result with AxVerifyDetach, which takes the signature and the original
                    // separately.
                    axSZCAPKIA2.AxSetDetach(true);
                    eptContent = axSZCAPKIA2.AxSign(strData);
                }
                return eptContent.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GDZQCA签名异常：" + ex.Message + Environment.NewLine + "GDZQCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// Verifies a detached signature with the local control. Only StrDs and strOrgData reach
        /// the control. Returns "1" for success and "0" for failure or an exception.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest,
            string strAddress, short intPort, short intSerVerify)
        {
            try
            { 

                dynamic _AxVerifyDetachResult = axSZCAPKIA2.AxVerifyDetach(StrDs, strOrgData);
                // The control signals success by returning non-empty text, so an empty result is
                // the only failure value it checks for.
                if (_AxVerifyDetachResult.ToString() != "")
                {
                    return "1";//验签成功
                }
                else
                {
                    return "0";//验签失败
                }     
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GDZQCA验签异常：" + ex.Message + Environment.NewLine + "GDZQCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";//验签失败
            }
        }

        /// <summary>
        /// Verifies through a separately created COM object. It returns "0" when both checks pass
        /// and "1" otherwise, which is the reverse of DataVerify's "1" for success.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // The object is created lazily and cached in SZCAOcx, so only the first call pays
                // for Activator.CreateInstance. A failed creation throws into the catch and
                // returns "1".
                if (this.SZCAOcx == null)
                {
                    Type ocxType = Type.GetTypeFromCLSID(new Guid("CFD8258D-24C3-418A-9279-6D1268FB7F2C"));
                    this.SZCAOcx = Activator.CreateInstance(ocxType);
                }
                // The arguments are passed positionally to the COM method in this order:
                // signature, original data, result slot.
                object[] verifyArgs = new object[3];
                verifyArgs[0] = Ds;
                verifyArgs[1] = OrgDate;
                String objResult = "";
                verifyArgs[2] = objResult;
                // Late-bound call through reflection on the COM object's runtime type. The
                // returned object is read as the method's status.
                object objvalue = SZCAOcx.GetType().InvokeMember("Adv_VerifyDetachB64", System.Reflection.BindingFlags.InvokeMethod, null, this.SZCAOcx, verifyArgs);
                // Both conditions must hold. The status must convert to 1, and then IsSignedBy
                // must accept Ds against Cer; because of short-circuiting, IsSignedBy runs only
                // after a status of 1.
                if (objvalue != null && (int)Convert.ToInt32(objvalue) == 1 && IsSignedBy(Ds, Cer))
                {
                    return "0";
                }
                return "1";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error,
                        "GDZQCA服务器验签异常：" + ex.Message + Environment.NewLine + "GDZQCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }

        /// <summary>
        /// Same flow as GetCertConext, but the En filter selects the encryption certificate, whose
        /// data is returned as text or "" on failure.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                dynamic _GetCertConextResult = "";
                axSZCAPKIA2.AxSetCertFilterStr(En);//深a 证书过滤器
                dynamic keyStoreSet = axSZCAPKIA2.AxSetKeyStore();
                if (Convert.ToBoolean(keyStoreSet))
                {
                    _GetCertConextResult = axSZCAPKIA2.AxGetCertData();
                }
                return _GetCertConextResult.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GDZQCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "GDZQCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Envelope-encrypts strData with the public key of either a certificate file or the key's
        /// encryption certificate. It returns "" when the chosen path fails.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            String envelope;
            dynamic EncodeP = "";
            // If strCertPath names an existing file, that file's certificate is used and the
            // hardware key is not consulted. A null or missing path falls through to the key.
            if (File.Exists(strCertPath))
            {

                ShowLog("\tGDZQCA使用软证书加密");

                // Strips the PEM header and footer lines and then all CR and LF characters,
                // leaving the Base64 body as one line. The file read sits outside the try, so I/O
                // errors reach the caller.
                string CERT = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                CERT = CERT.Replace("\r", "");
                CERT = CERT.Replace("\n", "");
                try
                {
                    // Loads the file's certificate into the control. AxEnvelopP1 is called only if
                    // this succeeds; otherwise EncodeP keeps its "" default.
                    var certSet = axSZCAPKIA2.AxSetCert(CERT);
                    EncodeP = "";
                    if (Convert.ToBoolean(certSet))
                    {
                        EncodeP = axSZCAPKIA2.AxEnvelopP1(strData);
                    }
                    envelope = EncodeP.ToString();

                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "GDZQCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "GDZQCA错误堆栈为：" + ex.StackTrace);
                    envelope = "";
                }
            }
            else
            {

                ShowLog("\tGDZQCA使用CA锁加密");

                dynamic EncodeR = "";
                try
                {
                    // On this path the P1 variants of the filter and key-store calls are used,
                    // matching the ones GetDecryptSK uses for the reverse operation.
                    axSZCAPKIA2.AxSetCertFilterStrP1(En);//深a 证书过滤器
                    dynamic keyStoreSet = axSZCAPKIA2.AxSetKeyStoreP1();
                    if (Convert.ToBoolean(keyStoreSet))
                    {
                        EncodeR = axSZCAPKIA2.AxEnvelopP1(strData);
                    }
                    envelope = EncodeR.ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "GDZQCA读Key加密异常：" + ex.Message + Environment.NewLine + "GDZQCA错误堆栈为：" + ex.StackTrace);
                    envelope = "";
                }
            }

            return envelope;
        }

        /// <summary>
        /// Decrypts an envelope produced by AxEnvelopP1 using the encryption certificate on the
        /// key. Returns the plain text, or "" if the store does not open or a call throws.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                dynamic DecodeResult = "";
                axSZCAPKIA2.AxSetCertFilterStrP1(En);//深a 证书过滤器
                dynamic keyStoreSet = axSZCAPKIA2.AxSetKeyStoreP1();
                if (Convert.ToBoolean(keyStoreSet))
                {
                    DecodeResult = axSZCAPKIA2.AxDecodeP1(strData);
                }
                return DecodeResult.ToString();

            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GDZQCA数据解密异常：" + ex.Message + Environment.NewLine + "GDZQCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取控件、对象、JS等使用JS
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // Builds JavaScript that adds methods to EpCaObj.prototype. The methods call the
            // page's SZCAOcx and CFAx objects, the ids emitted by EpClientObj, so those ids must
            // stay in step.
            StringBuilder sbResult = new StringBuilder();

            // The license key comes from the ZQCALicenseKey app setting. When that setting is
            // absent or empty, the built-in literal below is used instead.
            string str_licensekey = ConfigurationManager.AppSettings["ZQCALicenseKey"];
            if (String.IsNullOrEmpty(str_licensekey))
            {
                str_licensekey = @"3LKzp8gknhTBrYe6ugQCAEe6mdruCXlKglyznpAQevr3i/26s2OCbsom554M15zMvMtnshUsIREQ8oIGGJ0v1g/KwLZP7nj11puSdqBUhUfchNTA6ZC3yFWQ7cjezTOYQO0o+SjZb2aWRr8JwcfLrBt5L4UZMD3wDLm3riPIJGdM3ONjoKcyHfRbv1lcEERpsyodpxqCg/UibNwpMrXNhXemhSV3YR7sD80vNW1zWfaHI2JAGroMvm8vjq1zcgj5y1TkL5BRhk5bnoNx6UzeGw==";
            }

            // This branch's methods only return values; the other branch also copies each result
            // into a page element. The QianZhangInfo method differs too: here it returns "" and
            // never touches CFAx.
            if (UseCustomLayOut)
            {
                // Use is a page-level flag. IsUse sets the CSP only on its first call, so repeated
                // InitClientCert calls do not reset it.
                sbResult.AppendLine("var Use = 0;");
                sbResult.AppendLine("function IsUse(){if(Use==0){$$('SZCAOcx').AxSetCSP('EnterSafe ePass3003 CSP For SZCA v1.0');Use =1;} };");
                sbResult.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ IsUse();return  $$('SZCAOcx').AxInit(); }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");//驱动初始化
                sbResult.AppendLine("EpCaObj.prototype.ClientSignCertSN = function() { try{$$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();if(flag) return $$('SZCAOcx').AxGetCertInfo('SN'); else return '';}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");//读装置序列号
                sbResult.AppendLine("EpCaObj.prototype.ClientSignCertCN = function() { try{ $$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();if (flag){var subject = $$('SZCAOcx').AxGetCertInfo('DN');var items = subject.split(','); for (var i = 0; i < items.length ; i++) {if (items[i].indexOf('CN=') > -1) { CN = items[i].split('=')[1]; return CN;}} return '';}}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");//读证书单位
                sbResult.AppendLine("EpCaObj.prototype.SignCert = function() { try{ $$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore(); if (flag) return $$('SZCAOcx').AxGetCertData();else return '';}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");//读取签名证书
                sbResult.AppendLine("EpCaObj.prototype.EncCert = function() { try{ $$('SZCAOcx').AxSetCertFilterStr('ec;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();if (flag) return $$('SZCAOcx').AxGetCertData(); else return '';}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");//读加密证书
                sbResult.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ $$('SZCAOcx').AxSetCSP('EnterSafe ePass3003 CSP For SZCA v1.0');return  $$('SZCAOcx').AxGetKeySeriesNumber();}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");//读设备唯一标识符
                sbResult.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");//读使用者密钥标识符
                sbResult.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ return '';}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");//签章
                sbResult.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ $$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();if (flag) return $$('SZCAOcx').AxGetCertInfo('TIMEE'); else return '';}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");//读证书有效期
                sbResult.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh){try{ return ''; }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");//读指定签章
                sbResult.AppendLine("EpCaObj.prototype.SignData = function (OrgData){ try{ var signedData = '';$$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore(); if (flag){$$('SZCAOcx').AxSetDetach(true); signedData = $$('SZCAOcx').AxSign(OrgData); } return signedData; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");//数据签名
                // The script mirrors DataVerify: a non-empty AxVerifyDetach result means true.
                // SingCerInfo is accepted but never passed to the control.
                sbResult.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo){try{ var result = false; var data = $$('SZCAOcx').AxVerifyDetach(SinInfo,OrgData);if (data != '') return true; else return result;}catch(ex){ThrowEx('数据验签出现异常!');}}");//数据验签
                sbResult.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ var result = '';$$('SZCAOcx').AxSetCertFilterStrP1('ec;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStoreP1(); if (flag) result = $$('SZCAOcx').AxEnvelopP1(OrgData);return result;} catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");//加密
                sbResult.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ var result = '';$$('SZCAOcx').AxSetCertFilterStrP1('ec;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStoreP1();if (flag) result =  $$('SZCAOcx').AxDecodeP1(JiaMiData);return result;} catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");//解密
                sbResult.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ var DN = '';$$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();if (flag) { DN = $$('SZCAOcx').AxGetCertInfo('DN'); } return DN;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");//证书颁发者
                // CheckPin mirrors CheckUserPin. It initializes the control, sets the CSP and logs
                // in with the PIN, returning 1 when AxLoginKey gives 0 and 0 otherwise.
                sbResult.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ $$('SZCAOcx').AxInit(); $$('SZCAOcx').AxSetCSP('EnterSafe ePass3003 CSP For SZCA v1.0'); var rtn=$$('SZCAOcx').AxLoginKey(pwd);if(rtn==0){return 1;}else return 0;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");//密码缓存


            }
            else
            {
                // Same start as the other branch. Every getter below then also writes its result
                // into an element whose id is the literal text "[PID]" followed by a suffix such
                // as SN, CN or DS.
                sbResult.AppendLine("var Use = 0;");
                sbResult.AppendLine("function IsUse(){if(Use==0){$$('SZCAOcx').AxSetCSP('EnterSafe ePass3003 CSP For SZCA v1.0');Use =1;} };");

                sbResult.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ IsUse();return  $$('SZCAOcx').AxInit(); }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");//驱动初始化
                sbResult.AppendLine("EpCaObj.prototype.ClientSignCertSN = function() { try{$$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();var rtn ='';if(flag) rtn= $$('SZCAOcx').AxGetCertInfo('SN'); else rtn= ''; $$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");//读装置序列号
                // When no DN item contains "CN=", the method still writes an empty string to the
                // CN element before returning it.
                sbResult.AppendLine("EpCaObj.prototype.ClientSignCertCN = function() { try{ $$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();if (flag){var subject = $$('SZCAOcx').AxGetCertInfo('DN');var items = subject.split(','); var rtn1=''; for (var i = 0; i < items.length ; i++) {if (items[i].indexOf('CN=') > -1) { CN = items[i].split('=')[1]; rtn1 = CN; $$('[PID]CN').value=rtn1; return rtn1; }} $$('[PID]CN').value=rtn1; return rtn1;}}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");//读证书单位
                sbResult.AppendLine("EpCaObj.prototype.SignCert = function() { try{ $$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();var rtn2 =''; if (flag) rtn2= $$('SZCAOcx').AxGetCertData();else rtn2= ''; $$('[PID]PublicKey').value=rtn2; return rtn2;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");//读取签名证书
                sbResult.AppendLine("EpCaObj.prototype.EncCert = function() { try{ $$('SZCAOcx').AxSetCertFilterStr('ec;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();var rtn3 ='';if (flag) rtn3= $$('SZCAOcx').AxGetCertData(); else rtn3= '';$$('[PID]EPublicKey').value=rtn3; return rtn3;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");//读加密证书
                sbResult.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn4 ='';$$('SZCAOcx').AxSetCSP('EnterSafe ePass3003 CSP For SZCA v1.0');rtn4=  $$('SZCAOcx').AxGetKeySeriesNumber(); $$('[PID]DeviceNum').value=rtn4; return rtn4;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");//读设备唯一标识符
                sbResult.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn5 = '';$$('[PID]CK').value=rtn5; return rtn5;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");//读使用者密钥标识符
                // The license key is spliced into the script twice inside single quotes. It is
                // registered with CFAx only when the key is neither the text 'null' nor empty, and
                // then seal info is read.
                sbResult.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{var licensekey = '" + str_licensekey + "';if(licensekey!='null' && licensekey!='') $$('CFAx').XSAddAboutLicense('" + str_licensekey + "');var rtn= $$('CFAx').ReadSealInfo();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");//签章
                sbResult.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ $$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();var rtn7='';if (flag) rtn7= $$('SZCAOcx').AxGetCertInfo('TIMEE'); else rtn7= '';$$('[PID]YXQ').value=rtn7; return rtn7;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");//读证书有效期
                sbResult.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh){try{ return ''; }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");//读指定签章
                // The original data is written to its page element before signing, so it is stored
                // even if signing later fails or yields "".
                sbResult.AppendLine("EpCaObj.prototype.SignData = function (OrgData){ try{ $$('[PID]OrgData').value=OrgData; var signedData = '';$$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore(); var rtn8='';if (flag){$$('SZCAOcx').AxSetDetach(true); signedData = $$('SZCAOcx').AxSign(OrgData);} rtn8 =  signedData;$$('[PID]DS').value=rtn8; return rtn8; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");//数据签名
                sbResult.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo){try{ var result = false; var data = $$('SZCAOcx').AxVerifyDetach(SinInfo,OrgData);if (data != '') return true; else return result;}catch(ex){ThrowEx('数据验签出现异常!');}}");//数据验签
                sbResult.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ var result = '';$$('SZCAOcx').AxSetCertFilterStrP1('ec;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStoreP1(); if (flag) result = $$('SZCAOcx').AxEnvelopP1(OrgData);return result;} catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");//加密
                sbResult.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ var result = '';$$('SZCAOcx').AxSetCertFilterStrP1('ec;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStoreP1();if (flag) result =  $$('SZCAOcx').AxDecodeP1(JiaMiData);return result;} catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");//解密
                sbResult.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ var DN = '';$$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();if (flag) { DN = $$('SZCAOcx').AxGetCertInfo('DN'); } return DN;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");//证书颁发者
                sbResult.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ $$('SZCAOcx').AxInit(); $$('SZCAOcx').AxSetCSP('EnterSafe ePass3003 CSP For SZCA v1.0'); var rtn=$$('SZCAOcx').AxLoginKey(pwd);if(rtn==0){return 1;}else return 0;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");//密码缓存



            }

            return sbResult;
        }

        /// <summary>
        /// 获取控件、对象、JS等使用OBJECT
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            // Emits two zero-size object tags. Their ids are the names the generated script looks
            // up through $$ calls.
            StringBuilder sbResult = new StringBuilder();

            // The control's id must stay SZCAOcx, because every generated script method looks it
            // up by that id.
            sbResult.AppendLine("<object classid='CLSID:31D9C2D1-3BEC-4B25-87D6-16F6C3D75DE6' height='0' width='0' id='SZCAOcx' ></object>");

            sbResult.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='CFAx'  ></object>");//签章控件


            return sbResult;
        }

        /// <summary>
        ///获取控件的Name属性（自定义控件、对象等）
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            // Returns "", so no control name is supplied.
            return "";
        }
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder; no extra script is supplied.
            return new StringBuilder();
        }
        /// <summary>
        /// 获取证书的类型(1硬件；2软件)
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            // Fixed value "2". The method's doc comment says this code means software certificate.
            return "2";
        }

        /// <summary>
        /// 密码校验(只能校验密码)
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns>1：正确 0：错误 2 空异常（驱动打开错误，证书库错误）</returns>
        public override int CheckUserPin(String strPwd)
        {
            // Checks a PIN with a fresh control instance instead of axSZCAPKIA2, so it works even
            // before CAInit. Returns 1 for a correct PIN, 0 for a rejected one, and 2 when any
            // step throws.
            AxSZCAPKIA axSZCAPKIA1 = null;
            int retValue;
            try
            {
                // The instance is hosted on a new Form between BeginInit and EndInit, the same
                // setup sequence designer code uses for an ActiveX wrapper, before any method is
                // called on it.
                axSZCAPKIA1 = new AxSZCAPKIA();
                ((System.ComponentModel.ISupportInitialize)(axSZCAPKIA1)).BeginInit();
                Form frm = new Form();
                frm.Controls.Add(axSZCAPKIA1);
                ((System.ComponentModel.ISupportInitialize)(axSZCAPKIA1)).EndInit();
                // AxInit and the CSP selection both come before AxLoginKey, in the same order as
                // the script's CheckPin.
                axSZCAPKIA1.AxInit();
                //设置CSP
                axSZCAPKIA1.AxSetCSP("EnterSafe ePass3003 CSP For SZCA v1.0");
                // AxLoginKey's return value is treated as a status code in which 0 means success;
                // every other value is a rejection.
                retValue = axSZCAPKIA1.AxLoginKey(strPwd);
                // Comparing the text with "0" has the same effect as comparing the integer with 0.
                if (retValue.ToString().Equals("0"))
                {
                    retValue = 1;
                }
                else
                {
                    retValue = 0;
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GDZQCA密码校验异常：" + ex.Message + Environment.NewLine + "GDZQCA错误堆栈为：" + ex.StackTrace);
                // Returns 2 straight from the catch, so the value 2 always means an exception
                // occurred and never a wrong PIN.
                return 2;
            }
            finally
            {
                // Only clears the local reference; the Form created above is not touched here.
                axSZCAPKIA1 = null;
            }

            return retValue;
        }

        /// <summary>
        /// 取证书的设备唯一标识
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            // Reads the key's device serial number with a fresh control hosted the same way as in
            // CheckUserPin. Unlike CheckUserPin, it sets the CSP without calling AxInit first.
            AxSZCAPKIA axSZCAPKIA1 = null;
            try
            {
                axSZCAPKIA1 = new AxSZCAPKIA();
                ((System.ComponentModel.ISupportInitialize)(axSZCAPKIA1)).BeginInit();
                Form frm = new Form();
                frm.Controls.Add(axSZCAPKIA1);
                ((System.ComponentModel.ISupportInitialize)(axSZCAPKIA1)).EndInit();


                axSZCAPKIA1.AxSetCSP("EnterSafe ePass3003 CSP For SZCA v1.0");


                // The result is dynamic, so converting it to the string return type happens at run
                // time. A value that cannot convert throws here and is caught, returning "".
                dynamic retValue = axSZCAPKIA1.AxGetKeySeriesNumber();
                return retValue;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error,
                        "GDZQCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "GDZQCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {
                axSZCAPKIA1 = null;
            }
        }

        /// <summary>
        /// 是否启用证书验证
        /// 0是软证书（文件）1是硬证书
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            // Fixed value 1, which the doc comment above maps to hardware certificate.
            return 1;
        }

        /// <summary>
        /// 是否需要根证书验证
        /// 0:需要根证书验证 其他:不需要根证书验证
        /// </summary>
        /// <returns></returns>
        public override bool NeedRootCheck()
        {
            // Always false, so no root-certificate check is requested.
            return false;
        }
        public override Dictionary<string, string> T_SignInfo()
        {
            // Fixed sample of original data, signing certificate and detached signature. The keys
            // are the labels for original text, public certificate and signature value, and the
            // values are Base64 text returned unchanged.
            var result = new Dictionary<string, string>()
            {
                {
                     "数据原文", "MQ=="
                },
                {
                     "数据公钥", "MIIE0jCCBDugAwIBAgIIJCY8QMN5TaYwDQYJKoZIhvcNAQEFBQAwezELMAkGA1UEBhMCQ04xEjAQBgNVBAgTCUd1YW5nZG9uZzERMA8GA1UEBxMIU2hlbnpoZW4xJzAlBgNVBAoTHlNoZW5aaGVuIENlcnRpZmljYXRlIEF1dGhvcml0eTENMAsGA1UECxMEc3pjYTENMAsGA1UEAxMEU1pDQTAeFw0xNTA0MDkwNjU1MDNaFw0xNjA0MDgwNjU1MDNaMIGHMQswCQYDVQQGEwJDTjESMBAGA1UECAwJ6LS15bee55yBMRIwEAYDVQQHDAnotLXpmLPluIIxHzAdBgNVBAoMFua1i+aVsOeUqOaKleagh+WNleS9jUMxCzAJBgNVBAsTAlRSMREwDwYDVQQLEwg2MTAxMTItMjEPMA0GA1UEAwwG5byg5LqUMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQDMlLpTJZQ1+s/yY+a5B99M5qtT+2EnlBCFnRcTbSkjiknuj0aVqRMueoyA+9hhKmgo5gG+X0c7VHMME+YHkh+AAZzTT6T/vYH/t1XahrMjVfUG8YWjjp/59h5wzVDu8doZbitsCAXRO8kGSv3Nxz+IgD9EdK59kMV3vmelUvkzawIDAQABo4ICUDCCAkwwFgYIKlYLB4PM6gwECgwINjEwMTEyLTIwFAYIKlYLB4PM6gUECAwGR0FKSlpYMCYGCCpWCweDzOoEBBoMGE1qSXdNVEExTVRrMk9EQTNNak00TmpJeTAPBggqVgsHg8zqAwQDDAFSMA8GCCpWCweDzOoCBAMMAVAwCwYDVR0PBAQDAgbAMCAGA1UdDgEB/wQWBBQfnZAYtrxkha6i9q9moP7pywvqnDAiBgNVHSMBAf8EGDAWgBSlBTtINmJynpU8CEr2Qafw4Os+0jCB1QYDVR0gBIHNMIHKMDIGBFUdIAAwKjAoBggrBgEFBQcCARYcaHR0cDovLzE5Mi4xNjguOS4xNDkvY3BzLmh0bTBJBgpggRyCUwEBAQIBMDswOQYIKwYBBQUHAgEWLWh0dHA6Ly93d3cuc3pjYS5jb20uY24vZG93bmZpbGUvY3BzL3lnY3BzLnBkZjBJBgpggRyCUwEBAgIBMDswOQYIKwYBBQUHAgEWLWh0dHA6Ly93d3cuc3pjYS5jb20uY24vZG93bmZpbGUvY3BzL3lnY3BzLnBkZjCBpgYDVR0fBIGeMIGbMHGgb6BthmtsZGFwOi8vc3pjYS5keW5kbnMub3JnL2NuPWNybDkzLE9VPUNSTCxDPUNOP2NlcnRpZmljYXRlUmV2b2NhdGlvbkxpc3Q/YmFzZT9vYmplY3RjbGFzcz1jUkxEaXN0cmlidXRpb25Qb2ludDAmoCSgIoYgaHR0cDovL3N6Y2EuZHluZG5zLm9yZy9jcmw5My5jcmwwDQYJKoZIhvcNAQEFBQADgYEAD2IO1nd/1UYc19VGOXnljjupBOm+Z5ejk//JFnxUH1ZaIP700k//J6NbNKdPCk5ReQfq3uNhsL4k/97eMB/91UeReYEz6HCeFPZ3E69XSC1Lwq6YWMfzeETc5uFAETqlc7oGoZoaP3AKuRaGgMjjzzQigDvbosEDvKpBtLn6KhQ="
                },
                {
                     "数据签名值", "MIIGPAYJKoZIhvcNAQcCoIIGLTCCBikCAQExCzAJBgUrDgMCGgUAMAsGCSqGSIb3DQEHAaCCBNYwggTSMIIEO6ADAgECAggkJjxAw3lNpjANBgkqhkiG9w0BAQUFADB7MQswCQYDVQQGEwJDTjESMBAGA1UECBMJR3Vhbmdkb25nMREwDwYDVQQHEwhTaGVuemhlbjEnMCUGA1UEChMeU2hlblpoZW4gQ2VydGlmaWNhdGUgQXV0aG9yaXR5MQ0wCwYDVQQLEwRzemNhMQ0wCwYDVQQDEwRTWkNBMB4XDTE1MDQwOTA2NTUwM1oXDTE2MDQwODA2NTUwM1owgYcxCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnotLXlt57nnIExEjAQBgNVBAcMCei0temYs+W4gjEfMB0GA1UECgwW5rWL5pWw55So5oqV5qCH5Y2V5L2NQzELMAkGA1UECxMCVFIxETAPBgNVBAsTCDYxMDExMi0yMQ8wDQYDVQQDDAblvKDkupQwgZ8wDQYJKoZIhvcNAQEBBQADgY0AMIGJAoGBAMyUulMllDX6z/Jj5rkH30zmq1P7YSeUEIWdFxNtKSOKSe6PRpWpEy56jID72GEqaCjmAb5fRztUcwwT5geSH4ABnNNPpP+9gf+3VdqGsyNV9QbxhaOOn/n2HnDNUO7x2hluK2wIBdE7yQZK/c3HP4iAP0R0rn2QxXe+Z6VS+TNrAgMBAAGjggJQMIICTDAWBggqVgsHg8zqDAQKDAg2MTAxMTItMjAUBggqVgsHg8zqBQQIDAZHQUpKWlgwJgYIKlYLB4PM6gQEGgwYTWpJd01UQTFNVGsyT0RBM01qTTROakl5MA8GCCpWCweDzOoDBAMMAVIwDwYIKlYLB4PM6gIEAwwBUDALBgNVHQ8EBAMCBsAwIAYDVR0OAQH/BBYEFB+dkBi2vGSFrqL2r2ag/unLC+qcMCIGA1UdIwEB/wQYMBaAFKUFO0g2YnKelTwISvZBp/Dg6z7SMIHVBgNVHSAEgc0wgcowMgYEVR0gADAqMCgGCCsGAQUFBwIBFhxodHRwOi8vMTkyLjE2OC45LjE0OS9jcHMuaHRtMEkGCmCBHIJTAQEBAgEwOzA5BggrBgEFBQcCARYtaHR0cDovL3d3dy5zemNhLmNvbS5jbi9kb3duZmlsZS9jcHMveWdjcHMucGRmMEkGCmCBHIJTAQECAgEwOzA5BggrBgEFBQcCARYtaHR0cDovL3d3dy5zemNhLmNvbS5jbi9kb3duZmlsZS9jcHMveWdjcHMucGRmMIGmBgNVHR8EgZ4wgZswcaBvoG2Ga2xkYXA6Ly9zemNhLmR5bmRucy5vcmcvY249Y3JsOTMsT1U9Q1JMLEM9Q04/Y2VydGlmaWNhdGVSZXZvY2F0aW9uTGlzdD9iYXNlP29iamVjdGNsYXNzPWNSTERpc3RyaWJ1dGlvblBvaW50MCagJKAihiBodHRwOi8vc3pjYS5keW5kbnMub3JnL2NybDkzLmNybDANBgkqhkiG9w0BAQUFAAOBgQAPYg7Wd3/VRhzX1UY5eeWOO6kE6b5nl6OT/8kWfFQfVlog/vTST/8no1s0p08KTlF5B+re42GwviT/3t4wH/3VR5F5gTPocJ4U9ncTr1dILUvCrphYx/N4RNzm4UAROqVzugahmho/cAq5FoaAyOPPNCKAO9uiwQO8qkG0ufoqFDGCAS4wggEqAgEBMIGHMHsxCzAJBgNVBAYTAkNOMRIwEAYDVQQIEwlHdWFuZ2RvbmcxETAPBgNVBAcTCFNoZW56aGVuMScwJQYDVQQKEx5TaGVuWmhlbiBDZXJ0aWZpY2F0ZSBBdXRob3JpdHkxDTALBgNVBAsTBHN6Y2ExDTALBgNVBAMTBFNaQ0ECCCQmPEDDeU2mMAkGBSsOAwIaBQAwDQYJKoZIhvcNAQEBBQAEgYAaZ3glEnc2BDtKejzw6QZKZGHeNe7MePub/EUxXIINp/KUg/l5nHpzHNJLuGyB3VHgILkaQOBOQlnHZSKkfZbAkmUZWnFnfRe5q/HLWkVjRF/DAJU1VnriZ5U5bNEUuChnhxjgUaxBfhptBslcicvvXlp8De98LQm54Mi0Dt801A=="
                },
            };
            return result;
        }
    }
}
