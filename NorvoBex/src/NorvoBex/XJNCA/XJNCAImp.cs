/*
 * Adapts a COM certificate-collection component and a USB key driver to the CommonCA contract. It
 * finds the signing and encryption certificates on the key, exposes their fields, and signs,
 * verifies, envelope-encrypts and decrypts on the server. It also emits matching browser script
 * and object tags for the client. CAInit creates the shared collection object that InitSignCer,
 * InitEncCer and the soft-certificate path of GetEncryptSK configure and query, so it must run
 * before them, and CAClose clears it. Most getters load the signing certificate on first use and
 * cache it in a field, and most methods log a failure and return an empty string or a failure code
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Web;
using System.Windows.Forms;
using System.Configuration;

namespace NorvoBex.XJNCA
{
    /// <summary>
    /// 新疆石河子CA接口类
    /// </summary>
    class XJNCAImp : CommonCA
    {
        //签名证书
        private CertificateLib.CertificateXClass SignCer;
        //加密证书
        private CertificateLib.CertificateXClass EncCer;
        //证书信箱
        private CertificateLib.CertificateCollectionXClass CertificateCollectionX;
        
        /// <summary>
        /// Both entries are the same ProgID; GetProgID hands out this array itself, so a caller
        /// that alters its elements alters what later calls see.
        /// </summary>
        private string[] ProgIDS = new string[] { "CertificateCollectionXAX", "CertificateCollectionXAX" };

        public override int CAType()
        {
            return (int)CACompanyName.COMPANYNAME_XJNCAIMP;
        }
        public override string GetIssuer()
        {
            // The setting may hold several issuer names separated by '|'; the value, or the
            // built-in list below, is passed unchanged as the issuer filter in InitSignCer,
            // InitEncCer and the generated client script.
            string issuer = ConfigurationManager.AppSettings["XJNCAIssuer"];
            if(string.IsNullOrEmpty(issuer)){
                issuer="C=CN, O=CFCA OCA1|C=CN, O=CFCA SM2 OCA1|C=CN, S=新疆维吾尔自治区, L=乌鲁木齐, O=新疆数字证书认证中心, OU=新疆CA, CN=XJCASM2|C=CN, S=新疆维吾尔自治区, L=乌鲁木齐, O=telsadex, OU=telsadex, CN=telsadex";
            }
            return issuer;

        }
        public override int CAInit(int CAType)
        {
            try
            {
                // Creates the collection that the Load, GetAt, SelectCertificateDialog and
                // CreateCertificateBase64 calls in this class go through; returns 1 on success and
                // 0, after logging, if the COM object cannot be created.
                CertificateCollectionX = new CertificateLib.CertificateCollectionXClass();
                return 1;
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "XJNCA驱动初始化异常：" + ex.Message + Environment.NewLine + "XJNCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        public override void CAClose()
        {
            // With these references dropped, a later getter sees SignCer as null and reloads
            // through InitSignCer, which needs the collection again, so CAInit has to run before a
            // certificate is used after a close.
            CertificateCollectionX = null;
            SignCer = null;
            EncCer = null;
        }
        public bool InitSignCer()
        {
            // Filters the key's certificates by provider module, key usage 0x20 and issuer, then
            // loads them; InitEncCer repeats the same steps with key usage 0x10 and stores into
            // EncCer instead.
            CertificateCollectionX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
            CertificateCollectionX.CryptoInterface = 3;
            CertificateCollectionX.Quiet = 1;
            CertificateCollectionX.CF_KeyUsage = 0x20;
            CertificateCollectionX.CF_Issuer_Contains = this.GetIssuer();
            int rtn = CertificateCollectionX.Load();
            // A Load result of 0 means nothing was loaded and the method returns false; 1 takes
            // the certificate at index 0 without prompting; any other value opens the selection
            // dialog and returns true.
            if (rtn == 0)
            {
                return false;
            }
            else if (rtn == 1)
            {
                SignCer = (CertificateLib.CertificateXClass)CertificateCollectionX.GetAt(0);
                return true;
            }
            else
            {
                SignCer = (CertificateLib.CertificateXClass)CertificateCollectionX.SelectCertificateDialog();
                return true;
            }
        }
        public bool InitEncCer()
        {
            CertificateCollectionX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
            CertificateCollectionX.CryptoInterface = 3;
            CertificateCollectionX.Quiet = 1;
            // Same filter as InitSignCer except key usage 0x10, so only the encryption certificate
            // is matched.
            CertificateCollectionX.CF_KeyUsage = 0x10;
            CertificateCollectionX.CF_Issuer_Contains = this.GetIssuer();
            int rtn = CertificateCollectionX.Load();
            if (rtn == 0)
            {
                return false;
            }
            else if (rtn == 1)
            {
                EncCer = (CertificateLib.CertificateXClass)CertificateCollectionX.GetAt(0);
                return true;
            }
            else
            {
                EncCer = (CertificateLib.CertificateXClass)CertificateCollectionX.SelectCertificateDialog();
                return true;
            }
        }

        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // The encryption certificate is loaded only if the signing one loaded, and 1 is
                // returned only when both succeed; CertType and the two certificate strings are
                // not read.
                if (InitSignCer() && InitEncCer())
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "XJNCA证书初始化异常：" + ex.Message + Environment.NewLine + "XJNCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN()
        {
            try
            {

                // Loads the signing certificate on first use; the return value is not checked, so
                // if nothing loads, the property access below throws and the catch logs and
                // returns "".
                if (SignCer == null)
                {
                    InitSignCer();
                }
                return SignCer.SerialNumber;
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "XJNCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "XJNCA错误堆栈为：" + ex.StackTrace);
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
                string rtn = "";
                rtn = SignCer.FriendlyName;
                // For issuers containing TELSADEX in any letter case, the last six characters of
                // the friendly name are removed when they are all digits, e.g. "Unit123456"
                // becomes "Unit" and "Unit1234567" becomes "Unit1"; other names pass unchanged.
                if (SignCer.Issuer.ToUpper().Contains("TELSADEX"))
                {
                    System.Text.RegularExpressions.Regex numEndWithReg = new System.Text.RegularExpressions.Regex(@"\d{6}$");
                    if (numEndWithReg.IsMatch(rtn))
                    {
                        rtn = rtn.Substring(0, (rtn.Length - 6));
                    }
                }
                return rtn;
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "XJNCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "XJNCA错误堆栈为：" + ex.StackTrace);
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
                // Returns the certificate's not-after time as the component formats it; any
                // failure while loading or reading gives "" after logging.
                return SignCer.NotAfterSystemTime;
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "XJNCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "XJNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string WhichDN)
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // Returns the issuer DN of the signing certificate whatever WhichDN holds.
                return SignCer.Issuer;
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "XJNCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "XJNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertSubject()
        {
            if (SignCer == null)
            {
                InitSignCer();
            }
            // There is no try block here, so exceptions from loading reach the caller, but a
            // certificate that is still null after loading yields "".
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
                // This is the same Content value that the client script's SignCert writes into its
                // PublicKey field.
                return SignCer.Content;
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "XJNCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "XJNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        public override string SignData(string strData, short nDigest)
        {
            try { 
                if (SignCer==null)
                {
                    InitSignCer();
                }

                // nDigest is not used; the signature comes from PKCS1String on the text as given,
                // and on failure the original text is written to the log along with the error.
                return SignCer.PKCS1String(strData);
                
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "XJNCA签名异常：" + ex.Message + Environment.NewLine + "XJNCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                string FlagVerify = "0";
                // The collection is created on demand so verification works even if CAInit never
                // ran; here it only turns the base64 text in strCer into a certificate object.
                if (CertificateCollectionX ==null)
                {
                    CertificateCollectionX = new CertificateLib.CertificateCollectionXClass();
                }
                CertificateLib.CertificateXClass verifyCer = (CertificateLib.CertificateXClass)CertificateCollectionX.CreateCertificateBase64(strCer);
                // PKCS1Verify reports success as 0, which this method turns into "1"; any other
                // result, and any exception, gives "0". nDigest, strAddress, intPort and
                // intSerVerify are not read.
                if (verifyCer.PKCS1Verify(StrDs, strOrgData).ToString() == "0")
                {
                    FlagVerify = "1";
                    return FlagVerify;
                }
                return FlagVerify;
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "XJNCA验签异常：" + ex.Message + Environment.NewLine + "XJNCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);

                return "0";
            }

        }

        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Same check as DataVerify but with the flags reversed: "0" means the signature
                // verified, and "1" means it did not or an exception occurred.
                string FlagVerify = "1";
                if (CertificateCollectionX == null)
                {
                    CertificateCollectionX = new CertificateLib.CertificateCollectionXClass();
                }
                CertificateLib.CertificateXClass verifyCer = (CertificateLib.CertificateXClass)CertificateCollectionX.CreateCertificateBase64(Cer);
                if (verifyCer.PKCS1Verify(Ds, OrgDate).ToString() == "0")
                {
                    FlagVerify = "0";
                    return FlagVerify;
                }
                return FlagVerify;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "XJNCA服务器验签异常：" + ex.Message + Environment.NewLine + "XJNCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }

        }
        /***
         * 获取加密证书内容
         ***/
        public override string GetCertEncrypt()
        {
            // Loads the encryption certificate only when none is cached and returns its Content,
            // the value the client script's EncCert writes to its EPublicKey field.
            try
            {
                if (EncCer == null)
                {
                    InitEncCer();
                }
                return EncCer.Content;
            }
            catch(Exception ex)
            {
                this.WriteLog(LogLevel.Error, "XJNCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "XJNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 证书文件存在时使用该文件中的证书进行数据加密，否则使用CA锁中的加密证书加密
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCertPath"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {

            string cipher = "";
            // When the path names an existing file, the certificate in it seals the data.
            // Otherwise the encryption certificate is reloaded from the key on every call, not
            // taken from the cache, before EnvSeal runs. Either branch logs and returns "" if
            // sealing fails.
            if (File.Exists(strCertPath))//验证签入的证书是否存在（path）
            {
                ShowLog("\tXJNCA使用软证书加密");
                //加密证书的公钥
                string _Certificate = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                // After the PEM header, footer and CRLF pairs are stripped, lone CR and LF are
                // removed too, so a file with any line-ending style reduces to one base64 line for
                // CreateCertificateBase64.
                _Certificate = _Certificate.Replace("\r", "");
                _Certificate = _Certificate.Replace("\n", "");
                try
                {
                    // Uses the shared collection to turn the base64 text into a certificate
                    // object, whose EnvSeal then produces the envelope for strData.
                    CertificateLib.CertificateXClass fileCer = (CertificateLib.CertificateXClass)this.CertificateCollectionX.CreateCertificateBase64(_Certificate);
                    cipher = fileCer.EnvSeal(strData);
                }
                catch (Exception ex)
                {
                    this.WriteLog(LogLevel.Error, "XJNCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "XJNCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
                
            }
            else
            {
                ShowLog("\tXJNCA使用CA锁加密");
                //ca证书加密
                try
                {
                    InitEncCer();
                    cipher = EncCer.EnvSeal(strData);
                }
                catch (Exception ex)
                {
                    this.WriteLog(LogLevel.Error, "XJNCA读Key加密异常：" + ex.Message + Environment.NewLine + "XJNCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            return cipher;
        }

        public override string GetDecryptSK(string strData)
        {
            try
            {
                // The encryption certificate is reloaded on each call; a failed Load returns ""
                // before EnvOpen runs.
                if (!InitEncCer())
                {
                    return "";
                }
                // EnvOpen yields base64 text, so the plaintext is recovered by decoding it to
                // bytes and reading them as UTF-8; invalid base64 lands in the catch and returns
                // "".
                byte[] bytedest = Convert.FromBase64String(EncCer.EnvOpen(strData));
                return Encoding.UTF8.GetString(bytedest);
            }
            catch(Exception ex)
            {
                WriteLog(LogLevel.Error, "XJNCA数据解密异常：" + ex.Message + Environment.NewLine + "XJNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }
        /***自动安装相关函数**/
        public override StringBuilder EpClientJS()
        {
            // Builds the browser-side counterpart of this class as script text. Helper functions
            // load the certificates through the CertificateCollectionX object, and EpCaObj
            // prototype methods write their results into page fields and raise errors through
            // ThrowEx.
            StringBuilder sb = new StringBuilder();
            string Issuer = GetIssuer();
            // The license key comes from app settings, with a placeholder when the setting is
            // missing or empty; it is inlined into QianZhangInfo below.
            string license = ConfigurationManager.AppSettings["XJNCALicenseKey"];
            if (string.IsNullOrEmpty(license))
            {
                license = "YOUR_XJNCA_LICENSE_KEY";
            }
            sb.AppendLine("var SignCer=null; var EncCer=null;");
            // Base64 decoder for the script. It returns '' when the length is not a multiple of
            // four or any character falls outside the alphabet. Each group of four characters
            // yields up to three characters, and '=' (index 64) suppresses the trailing ones.
            sb.AppendLine("function decode64(input){ var keyStr = \"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=\"; var output = ''; var chr1, chr2, chr3 = ''; var enc1, enc2, enc3, enc4 = ''; var i = 0; if (input.length % 4 != 0) { return ''; } var base64test = /[^A-Za-z0-9\\+\\/\\=]/g; if (base64test.exec(input)) { return '';} do { enc1 = keyStr.indexOf(input.charAt(i++)); enc2 = keyStr.indexOf(input.charAt(i++)); enc3 = keyStr.indexOf(input.charAt(i++)); enc4 = keyStr.indexOf(input.charAt(i++)); chr1 = (enc1 << 2) | (enc2 >> 4); chr2 = ((enc2 & 15) << 4) | (enc3 >> 2); chr3 = ((enc3 & 3) << 6) | enc4;  output = output + String.fromCharCode(chr1);  if (enc3 != 64) { output += String.fromCharCode(chr2); } if (enc4 != 64) { output += String.fromCharCode(chr3); } chr1 = chr2 = chr3 = '';enc1 = enc2 = enc3 = enc4 = ''; } while (i < input.length); return output;}");

            // Script copies of InitSignCer and InitEncCer with the issuer inlined inside a
            // single-quoted literal; unlike the server versions, a Load result of 0 also falls
            // through to the selection dialog.
            sb.AppendLine("function InitSignCer(){ try{$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll';$$('CertificateCollectionX').CryptoInterface = 3;$$('CertificateCollectionX').Quiet = 1; $$('CertificateCollectionX').CF_KeyUsage = 0x20; $$('CertificateCollectionX').CF_Issuer_Contains = '" + Issuer + "';var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);} else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}}catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
            sb.AppendLine("function InitEncCer(){ try{ $$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll';$$('CertificateCollectionX').CryptoInterface = 3;$$('CertificateCollectionX').Quiet = 1; $$('CertificateCollectionX').CF_KeyUsage = 0x10; $$('CertificateCollectionX').CF_Issuer_Contains = '" + Issuer + "';var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{ EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");
            #region 证书初始化
            // Both certificates are loaded here and kept in the script globals SignCer and EncCer,
            // which the getters below read without reloading, so InitClientCert has to run first.
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ InitSignCer(); InitEncCer(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            #endregion
            #region 获取证书信息
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{  var rtn = SignCer.SerialNumber;$$('[PID]SN').value=rtn;return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");

            // Mirrors GetCertUnitName, except that the TELSADEX test uses lastIndexOf(...) > 0, so
            // it matches only when the text occurs after the first character of the issuer.
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{var rtn = SignCer.FriendlyName;var dn =SignCer.Issuer;if(dn.toUpperCase().lastIndexOf('TELSADEX')>0){var numEndWithReg = /\\d{6}$/;if (numEndWithReg.test(rtn)){rtn = rtn.substr(0, (rtn.length - 6));}} $$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

            sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{  var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");

            sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{  var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");

            // The device number is read through the DeviceAx object with the same call and
            // argument GetDeviceNum uses on the server.
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('DeviceAx').Alvorio_GetDevSN(0);$$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{  var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

            // The license is registered only when the inlined value is neither the text 'null' nor
            // empty; the xh argument is not used.
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{var licensekey = '" + license + "';if(licensekey!='null' && licensekey!='') $$('JSAx').XSAddAboutLicense(licensekey); var rtn = $$('JSAx').ReadSealInfo(); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            #endregion

            #region 数据签名、验签
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{$$('[PID]OrgData').value=OrgData; var rtn = SignCer.PKCS1String(OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Returns false for an empty certificate or signature, or when no certificate object
            // is built; otherwise it returns true only when PKCS1Verify returns 0, as in
            // DataVerify.
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ if(SingCerInfo==''||SinInfo=='') return false; var VerCer = $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo); if(VerCer == null) return false;return VerCer.PKCS1Verify(SinInfo, OrgData)== 0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
            #endregion

            #region 数据加解密
            sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{return EncCer.EnvSeal(OrgData); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            // An empty input returns '' without touching the key; otherwise the encryption
            // certificate is reloaded, the envelope is opened, and a non-empty result is passed
            // through decode64.
            sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ if(JiaMiData =='') return '';var rtn = '';InitEncCer();rtn = EncCer.EnvOpen(JiaMiData); if(rtn !==''){rtn = decode64(rtn); return rtn;}return rtn;} catch(ex){ThrowEx('解密过程出现异常');}}");
            #endregion

            // Uses the same PIN check call and first argument 28 as CheckUserPin, but through an
            // 'iWebOA' object.
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(28, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            //获取颁发者信息
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return SignCer.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            return sb;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // Emits hidden zero-size ActiveX objects whose ids, CertificateCollectionX, DeviceAx
            // and JSAx, are the names the EpClientJS script looks up.
            sb.AppendLine("<object classid='clsid:68210AC9-5DD1-45E1-AAC8-631FCB55456F' width='0' height='0' id='CertificateCollectionX'></object>");
            sb.AppendLine("<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");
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

        public override string GetDeviceNum()
        {
            #region 读取数字证书序列号
            try
            {
                // Reads the device serial straight from the key driver object; unlike most methods
                // here, a failure is logged and then rethrown to the caller.
                HSICCERTXLib.CertX oc = new HSICCERTXLib.CertXClass();
                return oc.Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "XJNCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "XJNCA错误堆栈为：" + ex.StackTrace);
                throw ex;
            }
            finally
            {

            }
            #endregion
        }

        public override int CheckUserPin(string strPwd)
        {
            AxIWEBOALib.AxDocEdit axDocEdit = null;
            System.Windows.Forms.Form Forms = null;
            try
            {
                // The ActiveX control is initialised and added to a hidden form so that it is
                // sited before CheckUserPin is called; the finally block closes the form and
                // disposes the control on every path.
                axDocEdit = new AxIWEBOALib.AxDocEdit();
                Forms = new System.Windows.Forms.Form();
                ((System.ComponentModel.ISupportInitialize)(axDocEdit)).BeginInit();
                Forms.Controls.Add(axDocEdit);
                ((System.ComponentModel.ISupportInitialize)(axDocEdit)).EndInit();

                // Returns 1 when the control reports 1, 0 for any other result, and 2 when an
                // exception occurs.
                if (axDocEdit.CheckUserPin(28, strPwd, "") == 1)
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "XJNCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "XJNCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
            finally
            {
                if (Forms != null)
                {
                    Forms.Close();
                }
                if (axDocEdit != null)
                {
                    axDocEdit.Dispose();
                }
            }
        }

        public override int GetCerType()
        {


            return 1;
        }

        public override string CheckCert()
        {
            try
            {
                // Always returns "1".
                return "1";
            }
            catch (Exception)
            {
                return "0";
            }
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // Returns a fixed sample set keyed by Chinese labels: original data, a base64
            // certificate and a base64 signature value, matching the three inputs DataVerify takes
            // as strOrgData, strCer and StrDs.
            return new Dictionary<string, string>() { { "数据原文", "MQ==" }, { "数据公钥", "MIIDkzCCAnugAwIBAgIFEYE5EXMwDQYJKoZIhvcNAQEFBQAwITELMAkGA1UEBhMCQ04xEjAQBgNVBAoTCUNGQ0EgT0NBMTAeFw0xODA2MTQwMzU5MTRaFw0yMzA2MTQwMzU5MTRaMIGCMQswCQYDVQQGEwJjbjESMBAGA1UEChMJQ0ZDQSBPQ0ExMRQwEgYDVQQLEwtzaGFyZXN1bnNtMjEOMAwGA1UECxMFVW5pdHMxOTA3BgNVBAMMMDA0MUBOMTIzNDU2Nzg5MDEyMzQ1Njc4QOa1i+ivleWNleS9jeWFq0AwMDAwMDAyMjCBnzANBgkqhkiG9w0BAQEFAAOBjQAwgYkCgYEAwlipcrI5yAyR9Xre3Tb7R12zgsTSZc6nZy7+hfNQ+7hVFmsfEX5Hkdi6tLE3BwGpngwYWsh37i4/A5aZE2rw8OPrVQ1Rj3LmiVy5W03b1St/yUvLjWPVFC9iAlcY7R9TdLSIxpgL0Gs9n/Y/JH9fo9rQT3MU88yvwISRQeqymo8CAwEAAaOB8zCB8DAfBgNVHSMEGDAWgBTR2+mIguXdGo9MqgCMvnzyqxv22TBIBgNVHSAEQTA/MD0GCGCBHIbvKgEBMDEwLwYIKwYBBQUHAgEWI2h0dHA6Ly93d3cuY2ZjYS5jb20uY24vdXMvdXMtMTQuaHRtMDgGA1UdHwQxMC8wLaAroCmGJ2h0dHA6Ly9jcmwuY2ZjYS5jb20uY24vUlNBL2NybDE1NTgyLmNybDALBgNVHQ8EBAMCA8gwHQYDVR0OBBYEFFTmQPlvCCFcWeu18QMd7vjVvZ4mMB0GA1UdJQQWMBQGCCsGAQUFBwMCBggrBgEFBQcDBDANBgkqhkiG9w0BAQUFAAOCAQEAVmN/w3U/5E/Dv5EuEQR0Zs0YnUW6KzxwnxoW9dIOZVU+jp/+jKfkBCTz4yDuLGgBBT0zNcJ31eCoy7UnBF9/+Z9I1rnjUifHTLDLRUQbrXvjZV8h4hFwGrqxLWQFXPF3291FUToB8JEOAI7VqTjj2hmj1g4qTf0R3fKNIf6LgGspgLRAZbfPB3KrJ9A2hpRhE9JwtkPXBeTE6tWmbjYGiQ2HOOS9fINbz2ie2SQByei69+Jwbo+d9AvY3wsl1U0uenRuJS4UfUnbWxT+gzcFGWM105x0c5jJ5p+Eo6SepzRPj5SKDOShEHcLH3o4NS/utPV9X6w97mKS22TAgRSr9Q==" },  { "数据签名值", "pKmCHabujrLJAcOASKvM35vCVfq6+arnhleOJxGI4oUERUHrdWkl/0fszsiLV6AEUxT5igGbM8oE7K5ItCtzhEDXGDP3cJWHFHw7XTfTbzQQqkkKKTmbNQfZPWbVgCh7b5o0bo7CZjy9jL+Y+Mj1xLD/C2Vlo2E74BZHvrYTaGU=" } };
        }
    }
}
