/*
 * Picks a signing certificate and an encryption certificate from a hardware key, filtered by
 * issuer and key usage, and uses them to sign, verify, seal and open data through CertificateLib.
 * CAInit creates the shared CertificateCollectionX. InitSignCer and InitEncCer reconfigure and
 * load that collection, and the getters call them lazily whenever their cached certificate is
 * still null. Verification builds a certificate from Base64 text instead of reading the key. The
 * class also emits browser script and object tags that repeat the same load-then-pick steps in
 * JavaScript, and it hosts two ActiveX controls in hidden forms to read a device serial and check
 * a PIN.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CertificateLib;
using System.Text.RegularExpressions;
using System.Configuration;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;
using CertificateLib;
using System.Diagnostics;

namespace NorvoBex.StandardCa
{
    class StandardCaProvider : CommonCA
    {
        /// <summary>
        /// Cached signing certificate, set by InitSignCer and cleared by CAInit and CAClose; every
        /// signing-side getter reads it.
        /// </summary>
        private CertificateXClass SignCer = null;
        /// <summary>
        /// Cached encryption certificate, set by InitEncCer and used for sealing, opening and the
        /// encryption certificate content.
        /// </summary>
        private CertificateXClass EncCer = null;
        /// <summary>
        /// One collection is shared by both Init methods and by verification; each Init call
        /// overwrites every filter property before Load, so whichever ran last leaves its filters
        /// on the collection.
        /// </summary>
        private CertificateCollectionXClass CertificateCollectionX = null;

        /// <summary>
        /// Returned as is by GetProgID: two empty strings.
        /// </summary>
        private string[] ProgIDS = { "", "" };

        public override int CAType()
        {
            return 251;
        } 
        /// <summary>
        /// Reads the issuer filter from the XSBZBEXCAIssuer app setting, falling back to a fixed
        /// list of names joined by '|'; the fallback lists some names twice, once with and once
        /// without spaces around '='.
        /// </summary>
        public override string GetIssuer()
        {
            string issuer = ConfigurationManager.AppSettings["XSBZBEXCAIssuer"];
            if (string.IsNullOrEmpty(issuer))
            {
                issuer = "C=CN, O=China Financial Certification Authority, CN=CFCA ACS SM2 OCA31|C=CN, O=CFCA SM2 OCA1|C = CN, O = China Financial Certification Authority, CN = CFCA ACS SM2 OCA31|C = CN, O = CFCA SM2 OCA1|C = CN, O = CFCA OCA1";
            }
            return issuer;
        }

        public override int CheckPinLevel()
        {
            return (int)CheckPinLever.Normal;
        }
        /// <summary>
        /// The CAType argument is not used. Creating the collection here is a precondition for
        /// InitSignCer, InitEncCer and the file branch of GetEncryptSK, which use it without a null
        /// check; a construction failure is logged and reported as Failure.
        /// </summary>
        public override int CAInit(int CAType)
        {
            SignCer = null;
            EncCer = null;
            try
            {
                CertificateCollectionX = new CertificateCollectionXClass();
                return (int)CAInitResult.Success;
            }
            catch (Exception ex)
            {
                ShowLog("标准版多CA驱动初始化异常：" + ex.Message + Environment.NewLine + "标准版多CA错误堆栈为："+ ex.StackTrace);
                return (int)CAInitResult.Failure;
            }
        }
        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        /// <summary>
        /// After this, the Init methods throw until CAInit runs again; the two verify methods
        /// recreate the collection on their own.
        /// </summary>
        public override void CAClose()
        {
            CertificateCollectionX= null;
            SignCer = null;
            EncCer = null;
        }
        /// <summary>
        /// Sets the crypto interface, provider module, quiet mode, signing key usage and issuer
        /// filter before loading, so the result never depends on what InitEncCer left on the shared
        /// collection.
        /// </summary>
        public bool InitSignCer()
        {
            CertificateCollectionX.CryptoInterface = CertCryptInterface.CERT_CRYPT_INTERFACE_CSP;
            CertificateCollectionX.ProviderModuleName = "SKF_APP_XS.dll";
            CertificateCollectionX.Quiet = 1;
            CertificateCollectionX.CF_KeyUsage = (int)CertKeyUsageEnum.CERT_KEY_USAGE_SIGNING;
            CertificateCollectionX.CF_Issuer_Contains = GetIssuer();
            int result = CertificateCollectionX.Load();
            // A Load result of 0 returns false and leaves SignCer as it was; 1 takes the only
            // certificate; any other value, e.g. 2 matching certificates, lets the user pick one
            // in a dialog.
            if (result == 0)
            {
                return false;
            }
            else if (result == 1)//唯一证书
            {
                SignCer = (CertificateXClass)CertificateCollectionX.GetAt(0);
                return true;
            }
            else
            {
                SignCer = (CertificateXClass)CertificateCollectionX.SelectCertificateDialog();
                return true;
            }
        }

        /// <summary>
        /// Mirror of InitSignCer with the envelope key usage, writing EncCer instead of SignCer;
        /// the same three-way split on Load's result applies.
        /// </summary>
        public bool InitEncCer()
        {
            CertificateCollectionX.CryptoInterface = CertCryptInterface.CERT_CRYPT_INTERFACE_CSP;
            CertificateCollectionX.ProviderModuleName = "SKF_APP_XS.dll";
            CertificateCollectionX.Quiet = 1;
            CertificateCollectionX.CF_KeyUsage = (int)CertKeyUsageEnum.CERT_KEY_USAGE_ENVELOPE;
            CertificateCollectionX.CF_Issuer_Contains = GetIssuer();
            int result = CertificateCollectionX.Load();
            if (result == 0)
            {
                return false;
            }
            else if (result == 1)//唯一证书
            {
                EncCer = (CertificateXClass)CertificateCollectionX.GetAt(0);
                return true;
            }
            else
            {
                EncCer = (CertificateXClass)CertificateCollectionX.SelectCertificateDialog();
                return true;
            }
        }

        /// <summary>
        /// The three arguments are ignored. The &amp;&amp; means the encryption certificate is not
        /// loaded when the signing one is not found, and exceptions from Load or the dialog become
        /// Failure.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                if (InitSignCer() && InitEncCer())
                {
                    return (int)CertInitResult.Success;
                }
                else
                {
                    return (int)CertInitResult.Failure;
                }
            }
            catch (Exception ex)
            {
                ShowLog("标准版多CA证书初始化异常：" + ex.Message + Environment.NewLine + "标准版多CA错误堆栈为："+ ex.StackTrace);
                return (int)CertInitResult.Failure;
            }
        }

        public override string GetCertSN()
        {
            try
            {
                // If InitSignCer finds nothing, SignCer stays null, the property access below
                // throws, and the catch turns that into an empty string; the other lazy getters
                // follow the same path.
                if (SignCer == null)
                {
                    InitSignCer();
                }
                return SignCer.SerialNumber;
            }
            catch (Exception ex)
            {
                ShowLog("标准版多CA证书获取序列号异常：" + ex.Message + Environment.NewLine + "标准版多CA错误堆栈为："+ ex.StackTrace);
                return "";
            }
        }
        public override string GetCertUnitName()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                string UnitName = SignCer.FriendlyName;
                // Keeps the part before a trailing parenthesised number, e.g. FriendlyName
                // "Unit(123)" gives "Unit"; a name with no such group is returned unchanged.
                Regex r = new Regex(@"(.+)(\(\d+\))", RegexOptions.IgnoreCase | RegexOptions.Compiled);
                MatchCollection mc = r.Matches(UnitName);
                if (mc.Count > 0)
                    UnitName = mc[0].Groups[1].Value;
                return UnitName;
            }
            catch (Exception ex)
            {
                ShowLog("标准版多CA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "标准版多CA错误堆栈为："+ ex.StackTrace);
                return "";
            }
        }
        public override string GetCertValidDate()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                return SignCer.NotAfterSystemTime;
            }
            catch (Exception ex)
            {
                ShowLog("标准版多CA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "标准版多CA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Returns the issuer of the signing certificate whatever WhichDN asks for.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                return SignCer.Issuer;
            }
            catch (Exception ex)
            {
                ShowLog("标准版多CA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "标准版多CA错误堆栈为："+ ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Unlike its siblings it has no try block: a null SignCer yields an empty string, but an
        /// exception thrown inside InitSignCer reaches the caller.
        /// </summary>
        public override string GetCertSubject()
        {
            if (SignCer == null)
            {
                InitSignCer();
            }
            return SignCer == null ? "" : SignCer.OrganizationCode;
        }

        public override string GetCertConext()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                return SignCer.Content;
            }
            catch (Exception ex)
            {
                ShowLog("标准版多CA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "标准版多CA错误堆栈为："+ ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// nDigest is not used; the signature comes from PKCS1String over strData with the cached
        /// signing certificate.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                return SignCer.PKCS1String(strData);
            }
            catch (Exception ex)
            {
                ShowLog("标准版多CA签名异常：" + ex.Message + Environment.NewLine + "标准版多CA错误堆栈为："+ ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Only strOrgData, strCer and StrDs are used. The collection is created here if CAInit has
        /// not run, so verification works without a hardware key.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                if (CertificateCollectionX == null)
                {
                    CertificateCollectionX = new CertificateCollectionXClass();
                }
                CertificateXClass verifyCer = (CertificateXClass)CertificateCollectionX.CreateCertificateBase64(strCer);
                // A PKCS1Verify result of 0 maps to "1"; any other result, and any exception, maps
                // to "0".
                if (verifyCer.PKCS1Verify(StrDs, strOrgData).ToString() == "0")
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
                ShowLog("标准版多CA验签异常：" + ex.Message + Environment.NewLine + "标准版多CA错误堆栈为："+ ex.StackTrace);
                return "0";
            }
        }

        /// <summary>
        /// Its return values run the other way from DataVerify's: "0" only when PKCS1Verify gives
        /// 0, and "1" for any other result or an exception, which is logged through WriteLog rather
        /// than ShowLog.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                string strReturn = "1";
                if (CertificateCollectionX == null )
                {
                    CertificateCollectionX = new CertificateCollectionXClass();
                }
                CertificateXClass verifyCer = (CertificateXClass)CertificateCollectionX.CreateCertificateBase64(Cer);
                if (verifyCer.PKCS1Verify(Ds, OrgDate).ToString() == "0")
                {
                    strReturn = "0";
                }
                return strReturn;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "标准版多CA服务器验签异常：" + ex.Message + Environment.NewLine + "标准版多CA错误堆栈为："+ ex.StackTrace);
                return "1";
            }
        }
        /// <summary>
        /// Returns the encryption certificate content, loading that certificate on first use; any
        /// failure gives an empty string.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                if (EncCer == null)
                {
                    InitEncCer();
                }
                return EncCer.Content;
            }
            catch (Exception ex)
            {
                ShowLog("标准版多CA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "标准版多CA错误堆栈为："+ ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// An existing file at strCertPath takes priority over the key; both branches return an
        /// empty string on any exception.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string EncSK = "";
            if (File.Exists(strCertPath))
            {
                try
                {
                    ShowLog("\t标准版多CA使用软证书加密");
                    // Strips the PEM header and footer and every line break to leave bare Base64.
                    // For example "-----BEGIN CERTIFICATE-----\r\nAB\nCD\r\n-----END
                    // CERTIFICATE-----" becomes "ABCD"; the extra "\r" and "\n" passes catch lone
                    // line endings left after the "\r\n" replace.
                    string strCer = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                    strCer = strCer.Replace("\r", "");
                    strCer = strCer.Replace("\n", "");
                    CertificateXClass fileCer = (CertificateXClass)CertificateCollectionX.CreateCertificateBase64(strCer);
                    EncSK = fileCer.EnvSeal(strData);
                }
                catch (Exception ex)
                {
                    ShowLog("标准版多CA证书公钥加密异常：" + ex.Message + Environment.NewLine + "标准版多CA错误堆栈为："+ ex.StackTrace);
                    return "";
                }
            }
            else
            {
                try
                {
                    ShowLog("\t标准版多CA使用CA锁加密");
                    if (EncCer == null)
                    {
                        InitEncCer();
                    }
                    EncSK = EncCer.EnvSeal(strData);
                }
                catch (Exception ex)
                {
                    ShowLog("标准版多CA读Key加密异常：" + ex.Message + Environment.NewLine + "标准版多CA错误堆栈为："+ ex.StackTrace);
                    return "";
                }
            }

            return EncSK;
        }
        /// <summary>
        /// EnvOpen is expected to return Base64 of UTF-8 bytes. A null or empty result gives an
        /// empty string, and text that is not Base64 throws a FormatException, which is caught and
        /// also gives an empty string.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                string ssReturn = "";
                if (EncCer == null)
                {
                    InitEncCer();
                }
                string strTempData = EncCer.EnvOpen(strData);
                if (string.IsNullOrEmpty(strTempData))
                {
                    return "";
                }
                else
                {
                    byte[] keyBytes = Convert.FromBase64String(strTempData);
                    ssReturn =  Encoding.UTF8.GetString(keyBytes);
                    return ssReturn;
                }
            }
            catch (Exception ex)
            {
                ShowLog("标准版多CA数据解密异常：" + ex.Message + Environment.NewLine + "标准版多CA错误堆栈为："+ ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// The issuer and license key are spliced into single-quoted JavaScript literals. The
        /// license key comes from the XSBZBEXCALicenseKey setting, with a fixed fallback string
        /// when it is empty.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder strJS = new StringBuilder();
            string issuer = GetIssuer();
            string LicenseKey = ConfigurationManager.AppSettings["XSBZBEXCALicenseKey"];
            if (string.IsNullOrEmpty(LicenseKey))
            {
                LicenseKey = "YOUR_LICENSE_KEY";
            }
            // Page-level globals filled by the script's InitSignCer and InitEncCer; the prototype
            // methods read them, so InitClientCert must run before the getters.
            strJS.AppendLine("var SignCer=null; var EncCer=null;");
            // Returns '' when the input length is not a multiple of 4 or it holds a character
            // outside the alphabet. '=' maps to index 64, which suppresses the second or third
            // output character, so a group ending in "==" yields one character.
            strJS.AppendLine("function decode64(input){ var keyStr = \"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=\"; var output = ''; var chr1, chr2, chr3 = ''; var enc1, enc2, enc3, enc4 = ''; var i = 0; if (input.length % 4 != 0) { return ''; } var base64test = /[^A-Za-z0-9\\+\\/\\=]/g; if (base64test.exec(input)) { return '';} do { enc1 = keyStr.indexOf(input.charAt(i++)); enc2 = keyStr.indexOf(input.charAt(i++)); enc3 = keyStr.indexOf(input.charAt(i++)); enc4 = keyStr.indexOf(input.charAt(i++)); chr1 = (enc1 << 2) | (enc2 >> 4); chr2 = ((enc2 & 15) << 4) | (enc3 >> 2); chr3 = ((enc3 & 3) << 6) | enc4;  output = output + String.fromCharCode(chr1);  if (enc3 != 64) { output += String.fromCharCode(chr2); } if (enc4 != 64) { output += String.fromCharCode(chr3); } chr1 = chr2 = chr3 = '';enc1 = enc2 = enc3 = enc4 = ''; } while (i < input.length); return output;}");
            // Unlike the C# version, a Load result of 0 is not handled separately: any value other
            // than 1 opens the selection dialog.
            strJS.AppendLine("function InitSignCer(){ try{$$('CertificateCollectionX').CryptoInterface = '3';$$('CertificateCollectionX').ProviderModuleName = 'SKF_APP_XS.dll'; $$('CertificateCollectionX').Quiet = 1; $$('CertificateCollectionX').CF_Issuer_Contains = '" + issuer + "';$$('CertificateCollectionX').CF_KeyUsage = 0x20; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);} else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}}catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
            strJS.AppendLine("function InitEncCer(){ try{ $$('CertificateCollectionX').CryptoInterface = '3';$$('CertificateCollectionX').ProviderModuleName = 'SKF_APP_XS.dll'; $$('CertificateCollectionX').Quiet = 1; $$('CertificateCollectionX').CF_Issuer_Contains = '" + issuer + "';$$('CertificateCollectionX').CF_KeyUsage = 0x10; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");
            // Loads both certificates in order; any exception is reported with a single message.
            strJS.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ "+
                             " InitSignCer(); InitEncCer(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // Each getter writes its value into a page field whose id starts with the literal
            // [PID] text and also returns it.
            strJS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ " +
                             " var rtn = SignCer.SerialNumber;$$('[PID]SN').value=rtn;return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // Also drops an optional "_digits" suffix, so "Unit(12)_3" becomes "Unit".
            strJS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{" +
                          "var rtn = SignCer.FriendlyName; rtn = rtn.replace(/(.+)(\\(\\d+\\))(_\\d+)?/g,'$1');$$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.SignCert = function () {try{ " +
                            " var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.EncCert = function () {try{ " +
                            " var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // Registers the license with the OcxToChen control, ignoring failures of that step,
            // then reads serial 4, the same calls GetDeviceNumWithLic makes on the server.
            strJS.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var licensekey = '" + LicenseKey + "';"+
                            "try{$$('OcxToChen').XSAddAboutLicense(licensekey);}catch(e){} var QZInfo =$$('OcxToChen').ReadSerial(4); $$('[PID]DeviceNum').value=QZInfo; return QZInfo;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            // The key identifier is read from the encryption certificate, not the signing one.
            strJS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ " +
                            " var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ try{$$('OcxToChen').XSAddAboutLicense('" + LicenseKey + "');}catch(e){}var rtn = $$('OcxToChen').ReadSealInfo(); $$('[PID]QZ').value=rtn; return rtn; }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            // When the signature is empty it reads LastError and alerts for two specific codes;
            // the empty value is still written to the DS field and returned.
            strJS.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{$$('[PID]OrgData').value=OrgData;var rtn = SignCer.PKCS1String(OrgData);if(rtn==''){var msg = SignCer.LastError;if(msg==167772184){alert('密码错误!');}if(msg==167772185){alert('密码已锁死!');}} $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Returns false for an empty certificate or signature, and true only when PKCS1Verify
            // gives 0, matching the meaning of DataVerify's "1".
            strJS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ if(SingCerInfo==''||SinInfo=='') return false; return $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo).PKCS1Verify(SinInfo, OrgData)== 0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
            // Runs InitEncCer on every call, so with several matching certificates the dialog can
            // appear each time.
            strJS.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{InitEncCer();return EncCer.EnvSeal(OrgData); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            // Empty input returns ''. Otherwise the opened text goes through decode64; a falsy
            // result triggers the same two LastError alerts as SignData and returns ''.
            strJS.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ if(JiaMiData =='') return '';var rtn = '';InitEncCer();rtn = EncCer.EnvOpen(JiaMiData); if(rtn){rtn = decode64(rtn); return rtn;}else{var msg = EncCer.LastError;if(msg==167772184){alert('密码错误!');}if(msg==167772185){alert('密码已锁死!');}return '';}} catch(ex){ThrowEx('解密过程出现异常');}}");
            strJS.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return SignCer.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // Uses the iWebOA object with the same slot number and provider name as the
            // server-side CheckUserPin.
            strJS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ var res = $$('iWebOA').CheckUserPin(19, pwd, 'USBKey SKF CSP For XS Provider');return res;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            return strJS;
        }
        /// <summary>
        /// Zero-size object tags whose ids CertificateCollectionX and OcxToChen are the names the
        /// script looks up with $$.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder objOCX = new StringBuilder();
            objOCX.AppendLine("<object classid='clsid:68210AC9-5DD1-45E1-AAC8-631FCB554570' width='0' height='0' id='CertificateCollectionX'></object>");
            objOCX.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='OcxToChen'></object>");
            return objOCX;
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
        /// <summary>
        /// Hosting the control in a Form between BeginInit and EndInit creates it so its methods
        /// can be called. A null serial is returned as an empty string. Exceptions are logged and
        /// rethrown, and the finally block closes the form and disposes the control on both paths.
        /// </summary>
        public override string GetDeviceNumWithLic(string licence)
        {
            AxOCXTOCHENLib.AxOcxToChen ocxToChen = null;
            System.Windows.Forms.Form frmToChen = null;
            try
            {
                ocxToChen=new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(ocxToChen)).BeginInit();
                frmToChen = new Form();
                frmToChen.Controls.Add(ocxToChen);
                ((System.ComponentModel.ISupportInitialize)(ocxToChen)).EndInit();
                ocxToChen.XSAddAboutLicense(licence);
                string STR = ocxToChen.ReadSerial(4);
                ocxToChen.Dispose();
                if (STR == null)
                    STR = "";
                return STR;
            }
            catch (Exception ex)
            {
                ShowLog("CFCA获取介质号异常：" + ex.Message + Environment.NewLine + "CFCA错误堆栈为：" + ex.StackTrace);
                throw ex;
            }
            finally
            {
                if (frmToChen != null)
                {
                    frmToChen.Close();
                }
                if (ocxToChen != null)
                {
                    ocxToChen.Dispose();
                }
            }
        }
        /// <summary>
        /// Uses the same hidden-form hosting for AxDocEdit and returns its PIN check code
        /// unchanged; any exception becomes CheckPinException.
        /// </summary>
        public override int CheckUserPin(String strPwd)
        {
            try
            {
                AxIWEBOALib.AxDocEdit ocx= new AxIWEBOALib.AxDocEdit();
                Form frmTestOCXs = new Form();
                ((System.ComponentModel.ISupportInitialize)(ocx)).BeginInit();
                frmTestOCXs.Controls.Add(ocx);
                ((System.ComponentModel.ISupportInitialize)(ocx)).EndInit();
                int res = ocx.CheckUserPin(19, strPwd, "USBKey SKF CSP For XS Provider");
                return res;
                
            }
            catch (Exception ex)
            {
                ShowLog("标准版多CA驱动密码校验失败：" + ex.Message + Environment.NewLine + "标准版多CA错误堆栈为："+ ex.StackTrace);
                return (int)CheckPinResult.CheckPinException;
            }
        }

        public override bool NeedRootCheck()
        {
            return false;
        }


        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Returns "1" without checking anything.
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
        /// Returns three fixed Base64 entries keyed as original data, certificate and signature
        /// value, the same three inputs DataVerify takes.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>() {
                {"数据原文","MQ=="},
                {"数据公钥","MIIEFzCCAv+gAwIBAgIFEWgpZiAwDQYJKoZIhvcNAQEFBQAwITELMAkGA1UEBhMCQ04xEjAQBgNVBAoTCUNGQ0EgT0NBMTAeFw0xODA0MjQwMjUyMDVaFw0yMzA0MjQwMjUyMDVaMIGCMQswCQYDVQQGEwJjbjESMBAGA1UEChMJQ0ZDQSBPQ0ExMRQwEgYDVQQLEwtzaGFyZXN1bnNtMjEOMAwGA1UECxMFVW5pdHMxOTA3BgNVBAMMMDA0MUBOMTIzNDU2Nzg5MDEyMzQ1Njc4QOa1i+ivleWNleS9jeS6jEAwMDAwMDA0NTCCASIwDQYJKoZIhvcNAQEBBQADggEPADCCAQoCggEBAM0QB2/aEsw+K97XDC2w/qdHw8WoomPP+X3VP1u/GiTaW7FRt12h6Bp0Yg0ans+UDvaAFDCM9CwgOmLMUGiQE6A8TLor4wHEwimfD+Gg/U97ZJ6VIeC4VX01L8tItOOheLvZbgdhbhqwdI+1ikp8HYHNEdHBwrNsSQESQ5BbjUgRSoqAepih31+kQmZ0Lucc7Z65SjKaA4ZE82PW9StVbzhP3/2F3mzeYyPFsmGnpTtODzbUgrN1ssKnO0cYJHF6AQ2eFD0+tfEt0HE0getrXHy5CRZh2Vf7nZHArEWJpSXCtS+AhbUIM9v5kvp+FTkag6GA96jVlFZR0WsKlbm6wQECAwEAAaOB8zCB8DAfBgNVHSMEGDAWgBTR2+mIguXdGo9MqgCMvnzyqxv22TBIBgNVHSAEQTA/MD0GCGCBHIbvKgEBMDEwLwYIKwYBBQUHAgEWI2h0dHA6Ly93d3cuY2ZjYS5jb20uY24vdXMvdXMtMTQuaHRtMDgGA1UdHwQxMC8wLaAroCmGJ2h0dHA6Ly9jcmwuY2ZjYS5jb20uY24vUlNBL2NybDE0NDA3LmNybDALBgNVHQ8EBAMCA8gwHQYDVR0OBBYEFCv6bzLp8FW5vLNdoFS/YhKwcPTAMB0GA1UdJQQWMBQGCCsGAQUFBwMCBggrBgEFBQcDBDANBgkqhkiG9w0BAQUFAAOCAQEAPAsN3eomrLuyfZdF6+DlC0ZZQmPas1HG97lOINzXigTtGDPv3vIBi6/xYu6AJfQBqJ1lu4NwZ8LinjK5qpfWiMAarAFdeNCToRic6j9hNc+qPFDC4YttVsb+Nno19Bj8ifcFx++d7po+HpycXRpN253rpKDYqI/w1Tu10/taaIus5BavFyTWGJwh2e4sXQqg0SYuiSIvo7tT6H2Xs/ZtRD+lmaM/4XUBXXTbtnkrH4WbxhadGqYgvi6lN0dOPf0eA2VIRLNeo9C9WJUuzCFoJZMG9mz70VnAYRQL/zO4+FpdQRiQZrUQ31xb9sFaLPZN2aO4jZ2mEwwtx3Xuwo/tow=="},
                {"数据签名值","pcD70/Qce0PYaJWtmhosFu0kt3STD8LLeo5Rw8R+Ap59sKYJpDD2Qi0fK0+atrm6Es7G90BrtSUvNT/BfRH0LxxH+J07VdiIFvf4rRbW0+95+saYH2GS2GXqxKmOyBvyT+CBLj+wv4UGfZvuPam3IPbyrNkC0Q683NAu3nQ9rw2fV9EPkQA1v7V4+ebNuozzgUYyGNfTF1p/WjCjVLuKL5634GG2UtdkNrbAvCKDaiehyij7YYA+SzII6b7KrNaRgcsE/OzUCHBgSiXAIydT7hH6LKilaG7hyaOPwMR+l4Wwgtu95SO8SGrBAuk8EtMz50icVnBVNLn/DguW6YnpMw=="}
            };
        }
    }
}
