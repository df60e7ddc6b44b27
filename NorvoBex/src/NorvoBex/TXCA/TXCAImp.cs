/*
 * Drives a certificate COM component that loads a signing and an encryption certificate from a
 * hardware key and uses them to sign, verify, envelope-encrypt and decrypt data, overriding the
 * CommonCA driver hooks. CAInit creates the shared certificate collection. InitSignCer and
 * InitEncCer then configure that collection and fill the SignCer and EncCer fields, and most
 * public getters reload the signing certificate before each use. Verification builds a temporary
 * certificate from Base64 text and does not touch the key. A second path emits browser JavaScript
 * and ActiveX object tags that repeat the same load-and-select logic on the client and add further
 * decryption helpers. Errors are logged through WriteLog and returned as empty strings or zero
 * codes rather than rethrown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Configuration;
using System.Xml;
using System.IO;

namespace NorvoBex.TXCA
{
    /// <summary>
    /// Instance state is the shared collection plus the two loaded certificates, so an instance
    /// holds the certificates of one key at a time.
    /// </summary>
    class TXCAImp : CommonCA
    {
        #region 变量属性
        /// <summary>
        /// Signing certificate filled by InitSignCer; the getters below replace it on every call,
        /// and CAClose clears it.
        /// </summary>
        private CertificateLib.CertificateX SignCer;
        /// <summary>
        /// Encryption certificate filled by InitEncCer; GetCertEncrypt loads it only when it is
        /// null, while encryption and decryption reload it each time.
        /// </summary>
        private CertificateLib.CertificateX EncCer;
        /// <summary>
        /// Created in CAInit, or lazily in DataVerifyOnServer; both Init methods reconfigure and
        /// reload this one object, so the last Init call decides which usage filter is in effect.
        /// </summary>
        private CertificateLib.CertificateCollectionX CertificateCollectionX;
        /// <summary>
        /// Two empty entries, returned unchanged by GetProgID.
        /// </summary>
        private string[] ProgIDS = new string[] { "", "" };
        #endregion

        #region 基础操作

        public override int CAType()
        {
            // Fixed driver code reported to callers.
            return 214;
        }

        public override string GetIssuer()
        {
            // Accepted issuer list comes from the TXCAIssuer app setting; a missing or empty
            // setting falls back to the built-in list below.
            string strVal = ConfigurationManager.AppSettings["TXCAIssuer"];
            if (string.IsNullOrEmpty(strVal))
            {
                // The '|' character separates whole issuer DNs, while the commas inside each entry
                // belong to the DN itself.
                strVal = "C=CN, O=CFCA SM2 OCA1|C=CN, O=CFCA OCA1|C=CN, O=China Financial Certification Authority, CN=CFCA ACS SM2 OCA31|C=CN, S=BeiJing, O=SIC, CN=CEGN_OCA|C=CN, O=四川省数字证书认证管理中心有限公司, OU=China Trust Network, OU=Terms of use at https://www.itrus.com.cn/ctnrpa (c)2008, OU=Class 2 Enterprise Individual Subscriber CA, CN=SCEGB CA|C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SCEGB CA, CN=SCEGB CA|C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SM2 Certificate System, CN=SCEGB CA|C=CN，O=北京天威诚信电子商务服务有限公司，OU=SM2证书系统，CN=天威诚信数字认证中心CA";
            }
            return strVal;
        }

        /// <summary>
        /// 天威诚信证书初始化
        /// </summary>
        /// <param name="CAType">1:人员CA锁,2:单位CA锁</param>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            try
            {
                // Only the collection is created here, and the CAType argument does not change it;
                // no key is read until InitSignCer or InitEncCer runs. Returns 1 on success, or 0
                // after logging if construction throws.
                this.CertificateCollectionX = new CertificateLib.CertificateCollectionX();
                return 1;
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "TXCA驱动初始化异常：" + ex.Message + Environment.NewLine + "TXCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        public override string[] GetProgID()
        {
            return this.ProgIDS;
        }

        /// <summary>
        /// Drops the collection and both certificates, so CAInit must run again before any method
        /// that uses the collection; DataVerifyOnServer is the only method that recreates it.
        /// </summary>
        public override void CAClose()
        {
            this.CertificateCollectionX = null;
            this.SignCer = null;
            this.EncCer = null;
        }

        /// <summary>
        /// Sets up the shared collection for the key's provider module in quiet mode with usage
        /// filter 0x20, then loads it. A Load result of 0 returns false and leaves SignCer
        /// unchanged. A result of 1 takes the entry at index 0, and any other value opens the
        /// collection's selection dialog and stores what it returns. Exceptions propagate to the
        /// caller.
        /// </summary>
        public bool InitSignCer()
        {
            this.CertificateCollectionX.CryptoInterface = 1;
            this.CertificateCollectionX.ProviderModuleName = "SKF_USBKeyAPI_Tencent.dll";
            this.CertificateCollectionX.Quiet = 1;
            // This filter value is the only setting that differs from InitEncCer, which uses 0x10.
            this.CertificateCollectionX.CF_KeyUsage = 0x20;
            int rtn = this.CertificateCollectionX.Load();
            if (rtn == 0)
            {
                return false;
            }
            else if (rtn == 1)
            {
                this.SignCer = (CertificateLib.CertificateX)this.CertificateCollectionX.GetAt(0);
                return true;
            }
            this.SignCer = (CertificateLib.CertificateX)this.CertificateCollectionX.SelectCertificateDialog();
            return true;
        }

        /// <summary>
        /// Mirrors InitSignCer but fills EncCer and uses usage filter 0x10; it follows the same
        /// rules for Load results 0, 1 and any other value.
        /// </summary>
        public bool InitEncCer()
        {
            this.CertificateCollectionX.CryptoInterface = 1;
            this.CertificateCollectionX.ProviderModuleName = "SKF_USBKeyAPI_Tencent.dll";
            this.CertificateCollectionX.Quiet = 1;
            this.CertificateCollectionX.CF_KeyUsage = 0x10;
            int rtn = this.CertificateCollectionX.Load();
            if (rtn == 0)
            {
                return false;
            }
            else if (rtn == 1)
            {
                this.EncCer = (CertificateLib.CertificateX)this.CertificateCollectionX.GetAt(0);
                return true;
            }
            this.EncCer = (CertificateLib.CertificateX)this.CertificateCollectionX.SelectCertificateDialog();
            return true;
        }

        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Loads the signing certificate and then the encryption certificate from the key.
                // Because && short-circuits, the encryption load is skipped when the signing load
                // returns false. Returns 1 only when both loads succeed, and 0 on a false result
                // or a logged exception.
                if (this.InitSignCer() && this.InitEncCer())
                    return 1;
                else
                    return 0;
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "TXCA证书初始化异常：" + ex.Message + Environment.NewLine + "TXCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        #endregion

        #region 公共方法
        public override string GetCertSN()
        {
            try
            {
                // The signing certificate is reloaded on every call, so the value follows the key
                // that is currently inserted. If the load returns false, the previously stored
                // SignCer is used; if SignCer is still null, the property access throws into the
                // catch and the method returns an empty string. The getters below share this
                // pattern.
                this.InitSignCer();
                return this.SignCer.SerialNumber;
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "TXCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "TXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                this.InitSignCer();
                string unitname = this.SignCer.FriendlyName;
                // A greedy '(.+)' followed by a bracketed run of digits strips a trailing number:
                // 'Name(42)' gives group 1 as 'Name'. A name with no such suffix is returned
                // unchanged. ClientSignCertCN in the generated script applies the same pattern.
                System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("(.+)(\\(\\d+\\))", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Compiled);
                System.Text.RegularExpressions.MatchCollection matches = regex.Matches(unitname);
                if (matches.Count > 0)
                {
                    // Only the first match is used; group 1 holds the text before the bracketed
                    // digits.
                    unitname = matches[0].Groups[1].Value;
                }
                return unitname;
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "TXCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "TXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                this.InitSignCer();
                // Expiry is returned in the string form that the component's NotAfterSystemTime
                // property provides.
                return this.SignCer.NotAfterSystemTime;
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "TXCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "TXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string WhichDN)
        {
            try
            {
                this.InitSignCer();
                // The value is the issuer DN of the signing certificate.
                return this.SignCer.Issuer;
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "TXCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "TXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertSubject()
        {
            try
            {
                this.InitSignCer();
                // The value is the OrganizationCode property of the signing certificate, not its
                // full subject DN.
                return this.SignCer.OrganizationCode;
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "TXCA证书获取组织机构代码异常：" + ex.Message + Environment.NewLine + "TXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                this.InitSignCer();
                // Content is the signing certificate in the text form that CreateCertificateBase64
                // accepts, which is the form DataVerify expects as strCer.
                return this.SignCer.Content;
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "TXCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "TXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string SignData(string strData, short nDigest)
        {
            try
            {
                this.InitSignCer();
                // PKCS1String signs strData with the key's signing certificate, and nDigest is not
                // passed to it. Failures are logged together with the original text and return an
                // empty string.
                return this.SignCer.PKCS1String(strData);
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "TXCA签名异常：" + ex.Message + Environment.NewLine + "TXCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // A certificate object is built from the Base64 text in strCer without touching
                // the key, and it needs the collection created by CAInit. A PKCS1Verify result of
                // 0 counts as a valid signature and returns "1"; any other result, or an
                // exception, returns "0".
                CertificateLib.CertificateX verifyCer = (CertificateLib.CertificateX)this.CertificateCollectionX.CreateCertificateBase64(strCer);
                if (verifyCer.PKCS1Verify(StrDs, strOrgData).ToString() == "0")
                {
                    return "1";
                }
                return "0";
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "TXCA验签异常：" + ex.Message + Environment.NewLine + "TXCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                string ret = "1";
                // The collection is created on demand, so this method works even when CAInit never
                // ran or CAClose cleared the collection.
                if (this.CertificateCollectionX == null)
                {
                    this.CertificateCollectionX = new CertificateLib.CertificateCollectionX();
                }
                CertificateLib.CertificateX verifyCer = (CertificateLib.CertificateX)this.CertificateCollectionX.CreateCertificateBase64(Cer);
                if (verifyCer.PKCS1Verify(Ds, OrgDate).ToString() == "0")
                {
                    ret = "0";
                }
                return ret;
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "TXCA服务器验签异常：" + ex.Message + Environment.NewLine + "TXCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }

        public override string GetCertEncrypt()
        {
            try
            {
                // Unlike the other getters, this one loads the encryption certificate only when
                // none is held, so an EncCer cached by an earlier call is reused.
                if (this.EncCer == null)
                {
                    this.InitEncCer();
                }
                return this.EncCer.Content;
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "TXCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "TXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string data = "";
            // The recipient is the certificate file at strCertPath when that file exists, and the
            // key's encryption certificate otherwise. Each branch logs and returns an empty string
            // on failure.
            if (File.Exists(strCertPath))
            {
                try
                {
                    this.ShowLog("\tTXCA使用软证书加密");
                    // Reduces a PEM file to bare Base64 by removing the BEGIN and END lines and
                    // every line break. CRLF pairs go first, then lone CR and LF, so a file with
                    // any line ending ends up on one line.
                    string EncryCert = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                    EncryCert = EncryCert.Replace("\r", "");
                    EncryCert = EncryCert.Replace("\n", "");
                    // Needs the collection from CAInit; the peer certificate is parsed from the
                    // file text and is never read from the key.
                    CertificateLib.CertificateX peerCer = (CertificateLib.CertificateX)this.CertificateCollectionX.CreateCertificateBase64(EncryCert);
                    data = peerCer.EnvSeal(strData);
                }
                catch (Exception ex)
                {
                    this.WriteLog(LogLevel.Error, "TXCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "TXCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                try
                {
                    this.ShowLog("\tTXCA使用CA锁加密");
                    // Reloads the key's encryption certificate before sealing, so the current key
                    // is used.
                    this.InitEncCer();
                    data = this.EncCer.EnvSeal(strData);
                }
                catch (Exception ex)
                {
                    this.WriteLog(LogLevel.Error, "TXCA读Key加密异常：" + ex.Message + Environment.NewLine + "TXCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            return data;
        }

        public override string GetDecryptSK(string strData)
        {
            try
            {
                this.InitEncCer();
                // EnvOpen yields Base64 text, which is decoded to bytes and then read as UTF-8. If
                // the Base64 step throws, the outer catch logs and returns an empty string; if
                // only the UTF-8 step throws, the Base64 text itself is returned.
                string result = this.EncCer.EnvOpen(strData);
                byte[] bytes = Convert.FromBase64String(result);
                try
                {
                    result = Encoding.UTF8.GetString(bytes);
                }
                catch (Exception) { }
                return result;
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "TXCA数据解密异常：" + ex.Message + Environment.NewLine + "TXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override StringBuilder EpClientJS()
        {
            // Three settings feed the script: two licence keys, which are placed in the decrypt
            // helpers, and a '@'-separated DN list, which becomes a Base64 XML requirement block.
            string strDzLicense = ConfigurationManager.AppSettings["SCDZLicenseKey"];
            string strMSLicense = ConfigurationManager.AppSettings["SCMSLicenseKey"];
            string strMSDN = ConfigurationManager.AppSettings["SCMSCerDN"];
            string afterString = "";
            if (!string.IsNullOrEmpty(strMSDN))
            {
                // Each DN becomes one requirement element. For example, 'DN1@DN2' gives two
                // requirement nodes, each with a detail element holding the DN and a type element
                // fixed at 2.
                string[] strList = strMSDN.Split('@');
                XmlDocument doc = new XmlDocument();
                XmlElement root = doc.CreateElement("requirements");
                doc.AppendChild(root);
                for (int i = 0; i < strList.Length; i++)
                {
                    XmlElement childRoot = doc.CreateElement("requirement");
                    root.AppendChild(childRoot);
                    XmlElement xe1 = doc.CreateElement("detail");
                    xe1.InnerText = strList[i];
                    childRoot.AppendChild(xe1);
                    XmlElement xet1 = doc.CreateElement("type");
                    xet1.InnerText = "2";
                    childRoot.AppendChild(xet1);
                }
                // The XML is encoded as GB2312 bytes and then as Base64, and the result is
                // embedded in Decrypt_MS; when the setting is absent, afterString stays empty.
                byte[] Bytes = Encoding.GetEncoding("GB2312").GetBytes(doc.InnerXml.ToString());
                afterString = Convert.ToBase64String(Bytes, 0, Bytes.Length);
            }
            StringBuilder sb = new StringBuilder();
            // Licence for the seal reader in QianZhangInfo; a fixed default string is used when
            // the setting is missing or empty.
            string strLicense = ConfigurationManager.AppSettings["SCLicenseKey"];
            if (string.IsNullOrEmpty(strLicense))
            {
                strLicense = "YOUR_SC_LICENSE_KEY";
            }

            // Page-level globals shared by all generated functions. InitClientCert fills SignCer
            // and EncCer, and most prototype readers assume it has already run.
            sb.AppendLine("var SignCer=null; var EncCer=null;var Encrycrtx='';");
            // Base64 decoder used by Decrypt. It returns '' when the input length is not a
            // multiple of 4 or the input holds characters outside the alphabet. Each 4-character
            // group becomes up to 3 characters, and the 2nd or 3rd is skipped where the padding
            // '=' (index 64) appears, so a group ending in '==' yields one character.
            sb.AppendLine("function decode64(input){ var keyStr = \"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=\"; var output = ''; var chr1, chr2, chr3 = ''; var enc1, enc2, enc3, enc4 = ''; var i = 0; if (input.length % 4 != 0) { return ''; } var base64test = /[^A-Za-z0-9\\+\\/\\=]/g; if (base64test.exec(input)) { return '';} do { enc1 = keyStr.indexOf(input.charAt(i++)); enc2 = keyStr.indexOf(input.charAt(i++)); enc3 = keyStr.indexOf(input.charAt(i++)); enc4 = keyStr.indexOf(input.charAt(i++)); chr1 = (enc1 << 2) | (enc2 >> 4); chr2 = ((enc2 & 15) << 4) | (enc3 >> 2); chr3 = ((enc3 & 3) << 6) | enc4;  output = output + String.fromCharCode(chr1);  if (enc3 != 64) { output += String.fromCharCode(chr2); } if (enc4 != 64) { output += String.fromCharCode(chr3); } chr1 = chr2 = chr3 = '';enc1 = enc2 = enc3 = enc4 = ''; } while (i < input.length); return output;}");
            // Browser copy of the C# InitSignCer with the same settings, except that any Load
            // result other than 1, including 0, opens the selection dialog.
            sb.AppendLine("function InitSignCer(){ try{$$('CertificateCollectionX').CryptoInterface = '1';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Tencent.dll'; $$('CertificateCollectionX').Quiet = 1; $$('CertificateCollectionX').CF_KeyUsage = 0x20; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);} else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}}catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
            sb.AppendLine("function InitEncCer(){ try{ $$('CertificateCollectionX').CryptoInterface = '1';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Tencent.dll'; $$('CertificateCollectionX').Quiet = 1; $$('CertificateCollectionX').CF_KeyUsage = 0x10; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{ EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");
            // Loads both certificates. The readers below use SignCer and EncCer without reloading
            // them, so this must be called first.
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{  InitSignCer(); InitEncCer(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // Each reader writes its value into a page field whose id begins with the literal
            // token '[PID]'.
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{  var rtn = SignCer.SerialNumber;$$('[PID]SN').value=rtn;return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // Same trailing-number strip as GetCertUnitName, but the global replace also drops an
            // optional '_digits' tail, so 'Name(42)_3' becomes 'Name'.
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{var rtn = SignCer.FriendlyName; rtn = rtn.replace(/(.+)(\\(\\d+\\))(_\\d+)?/g,'$1');$$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{  var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{  var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // Uses the DeviceAx object emitted by EpClientObj and makes the same call with
            // argument 0 as the server-side GetDeviceNum.
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('DeviceAx').Alvorio_GetDevSN(0);$$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            // The key identifier is read from the encryption certificate, not the signing one.
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{  var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // The licence is registered with the seal component only when it is neither empty nor
            // the text 'null', and then the seal info is read. If registration or that read
            // throws, the read is retried once without registering.
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{var rtn = ''; var licensekey = '" + strLicense + "';try{if(licensekey!='null' && licensekey!='') $$('JSAx').XSAddAboutLicense('" + strLicense + "');rtn = $$('JSAx').ReadSealInfo();}catch(ex){ rtn = $$('JSAx').ReadSealInfo();}$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            // Stores the original text in the page before signing, so the page holds both the text
            // and its signature.
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{$$('[PID]OrgData').value=OrgData;var rtn = SignCer.PKCS1String(OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // An empty certificate or signature returns false. Otherwise the result is true only
            // when PKCS1Verify returns 0, the same rule as the C# DataVerify.
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ if(SingCerInfo==''||SinInfo=='') return false; return $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo).PKCS1Verify(SinInfo, OrgData)== 0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
            sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{InitEncCer();return EncCer.EnvSeal(OrgData); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            // Empty input returns ''. A non-empty EnvOpen result is passed through decode64. An
            // empty one reads EncCer.LastError and shows a fixed message for each listed code, or
            // the raw code for any other.
            sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{if(JiaMiData =='') return '';var rtn = '';InitEncCer();rtn = EncCer.EnvOpen(JiaMiData); if(rtn !==''){ rtn = decode64(rtn); return rtn;} if(rtn ==''){ LastError = EncCer.LastError;if(LastError == '167772163'){alert('参数错误');} else if(LastError == '167772180'){alert('解析加密数据失败');}else if(LastError == '167772185'){alert('pin锁死');}else if(LastError == '167772184'){alert('pin错误');}else if(LastError == '167772181'){alert('解密失败');}else if(LastError == '167772177'){alert('写入文件失败');}else if(LastError == '167772170'){alert('读取文件失败');}else if(LastError == '167772182'){alert('对称解密失败');}else {alert(LastError);}}return rtn;} catch(ex){ThrowEx('解密过程出现异常');}}");
            sb.AppendLine("EpCaObj.prototype.Decrypt_CFCA = function (JiaMiData) {try{ return $$('DeCryptOCX').GetDeCryptSK(JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            // Adds the licence, fetches the CA module list and sets the Base64 requirement block
            // built above before decrypting with the CAx object; an empty result raises an alert
            // before it is returned.
            sb.AppendLine("EpCaObj.prototype.Decrypt_MS = function (JiaMiData) {try{ $$('CAx').AddLicense('" + strMSLicense + "'); $$('CAx').GetCAModule('http://203.0.113.10:9890/calist/CaList'); $$('CAx').SetCertRequirement('" + afterString + "',0);var rtn = $$('CAx').ESSEnvelopDecData(JiaMiData, 0); if(rtn=='') alert('解密失败！'); return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
            // Same steps as Decrypt_MS, but with the other licence and no requirement block.
            sb.AppendLine("EpCaObj.prototype.Decrypt_DZ = function (JiaMiData) {try{ $$('CAx').AddLicense('" + strDzLicense + "'); $$('CAx').GetCAModule('http://203.0.113.10:9890/calist/CaList');var rtn = $$('CAx').ESSEnvelopDecData(JiaMiData, 0); if(rtn=='') alert('解密失败！'); return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
            // Stops with an error when more than one encryption certificate is listed, so the
            // PKCS#7 message is decrypted only when there is at most one candidate.
            sb.AppendLine("EpCaObj.prototype.Decrypt_GA = function (JiaMiData) {try{TopESAConfig();var enccerts = CertStore.listAllCerts().forEncrypt();if(enccerts.size()>1) {ThrowEx('发现多本证书，请清理证书后重试！');}var P7 = new Pkcs7(JiaMiData);var rtn = P7.decryptMessage(); return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(35, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return SignCer.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.ClientOrganizationID = function () { return SignCer.OrganizationCode;}");
            // Classifies the signing certificate as 1 or 2 from its subject, choosing the parsing
            // rule by exact issuer DN, and returns 3 for issuers it does not list. For three
            // issuers, the text between 'OU=ID3:' (hence +7) and ', OU=NO' is read, so
            // 'OU=ID3:Organizational, OU=NO...' gives 2 and 'Personal' gives 1. The other issuers
            // take a single character after an '@' in the subject and map it through fixed
            // character sets.
            sb.AppendLine("EpCaObj.prototype.CertType = function () {try{var issuer = SignCer.Issuer;var subject = SignCer.Subject;if(issuer == 'C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SM2 Certificate System, CN=SCEGB CA'){var type = subject.substring(subject.indexOf('OU=ID3')+7,subject.indexOf(', OU=NO'));if(type == 'Personal'){return 1;}else if(type == 'Organizational'){return 2;}}else if(issuer == 'C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SCEGB CA, CN=SCEGB CA'){var type = subject.substring(subject.indexOf('OU=ID3')+7,subject.indexOf(', OU=NO'));if(type == 'Personal'){return 1;}else if(type == 'Organizational'){return 2;}}else if(issuer == 'C=CN, O=四川省数字证书认证管理中心有限公司, OU=China Trust Network, OU=Terms of use at https://www.itrus.com.cn/ctnrpa (c)2008, OU=Class 2 Enterprise Individual Subscriber CA, CN=SCEGB CA'){var type = subject.substring(subject.indexOf('OU=ID3')+7,subject.indexOf(', OU=NO'));if(type == 'Personal'){return 1;}else if(type == 'Organizational'){return 2;}}else if(issuer == 'C=CN, S=BeiJing, O=SIC, CN=CEGN_OCA'){var type = subject.substring(subject.indexOf(', E=')+3,subject.indexOf(', CN='));type = type.substr(type.indexOf('@')+1,1);if(type == '1'){return 1;}else if(type == '2'){return 2;}}else if(issuer == 'C=CN, O=China Financial Certification Authority, CN=CFCA ACS SM2 OCA31'){var type = subject.substring(subject.indexOf('@')+1,subject.length);type = type.substr(type.indexOf('@')+1,1);if(type =='0'||type =='1'||type =='2'||type =='5'||type =='6'||type =='A'||type =='B'||type =='C'||type =='E'||type =='F'||type =='G'||type =='P'){return 1;}else if(type =='3'||type =='4'||type =='7'||type =='8'||type =='9'||type =='H'||type =='J'||type =='K'||type =='L'||type =='M'||type =='N'){return 2;}}else if(issuer == 'C=CN, O=CFCA OCA1'){var ou =subject.substring(subject.indexOf(', OU=')+5,subject.length);ou = ou.substring(0,ou.indexOf(', OU='));if(ou=='sharesunsm2'){var type = subject.substr(subject.indexOf('@')+1,1);}else{var type = subject.substring(subject.indexOf('@')+1,subject.length);type = type.substr(type.indexOf('@')+1,1);} if(type =='0'||type =='1'||type =='2'||type =='5'||type =='6'||type =='A'||type =='B'||type =='C'||type =='E'||type =='F'||type =='G'||type =='P'){return 1;}else if(type =='3'||type =='4'||type =='7'||type =='8'||type =='9'||type =='H'||type =='J'||type =='K'||type =='L'||type =='M'||type =='N'){return 2;}}else if(issuer == 'C=CN, O=CFCA SM2 OCA1'){var ou =subject.substring(subject.indexOf(', OU=')+5,subject.length);ou = ou.substring(0,ou.indexOf(', OU=')); if(ou=='sharesunsm2'){var type = subject.substr(subject.indexOf('@')+1,1);}else{var type = subject.substring(subject.indexOf('@')+1,subject.length);type = type.substr(type.indexOf('@')+1,1);} if(type =='0'||type =='1'||type =='2'||type =='5'||type =='6'||type =='A'||type =='B'||type =='C'||type =='E'||type =='F'||type =='G'||type =='P'){return 1;}else if(type =='3'||type =='4'||type =='7'||type =='8'||type =='9'||type =='H'||type =='J'||type =='K'||type =='L'||type =='M'||type =='N'){return 2;}}return 3;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            return sb;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // Zero-size ActiveX tags whose ids are the names that the EpClientJS script looks up
            // with $$, so the two lists must stay in step.
            sb.AppendLine("<object classid='clsid:68210AC9-5DD1-45E1-AAC8-631FCB55456F' width='0' height='0' id='CertificateCollectionX'></object>");
            sb.AppendLine("<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");
            sb.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='JSAx' ></object>");
            sb.AppendLine("<object classid='clsid:701E42AC-2274-4703-8CE4-68D74C61315C' height='0' width='0' id='DeCryptOCX'  ></object>");
            sb.AppendLine("<object classid='CLSID:42C168BC-7070-4734-8877-DA5C3447E7E2' width='0' height='0' id='CAx'></object>");
            return sb;
        }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            // Script URLs are rooted at the application path with exactly one trailing slash: '/'
            // stays '/', and '/app' becomes '/app/'. This line needs a current web request.
            string strPath = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + strPath + "JavaScript/topEsa.min.js\"></script>");
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + strPath + "JavaScript/pta.js\"></script>");
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + strPath + "JavaScript/jquery.min.js\"></script>");
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + strPath + "JavaScript/itrusca.func.js\"></script>");
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + strPath + "JavaScript/clientConf.js\"></script>");
            return sb;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            // Fixed certificate kind reported to callers.
            return "2";
        }

        public override string GetDeviceNum()
        {
            object deviceAx = null;
            try
            {
                // Creates the same COM class as the DeviceAx tag in EpClientObj and calls
                // Alvorio_GetDevSN late-bound with argument 0. Any failure, including a class that
                // cannot be created, is logged and returns an empty string.
                deviceAx = System.Activator.CreateInstance(System.Type.GetTypeFromCLSID(new System.Guid("F73069F8-F828-4837-A925-E1E030E24D7C")));
                string deviceNo = deviceAx.GetType().InvokeMember("Alvorio_GetDevSN", System.Reflection.BindingFlags.InvokeMethod, null, deviceAx, new object[] { 0 }).ToString();
                return deviceNo;
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "TXCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "TXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {
                deviceAx = null;
            }
        }

        public override int CheckUserPin(string strPwd)
        {
            System.Windows.Forms.Form f = null;
            AxIWEBOALib.AxDocEdit ax = null;
            try
            {
                // The ActiveX control is placed in a hidden Form so that it is initialised inside
                // a container before CheckUserPin runs. A control result of 1 gives 1, any other
                // result gives 0, and an exception gives 2.
                ax = new AxIWEBOALib.AxDocEdit();
                f = new System.Windows.Forms.Form();
                ((System.ComponentModel.ISupportInitialize)(ax)).BeginInit();
                f.Controls.Add(ax);
                ((System.ComponentModel.ISupportInitialize)(ax)).EndInit();
                if (ax.CheckUserPin(35, strPwd,"") == 1)
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "TXDLLQCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "TXDLLQCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
            finally
            {
                // The form and the control are disposed in finally, so both are released even when
                // the check throws.
                if (f != null)
                {
                    f.Dispose();
                }
                if (ax != null)
                {
                    ((System.ComponentModel.Component)ax).Dispose();
                }
            }
        }

        public override bool NeedRootCheck()
        {
            // Root certificate checking is turned off for this driver.
            return false;
        }

        public override int GetCerType()
        {
            return 1;
        }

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

        public override Dictionary<string, string> T_SignInfo()
        {
            // Fixed sample holding the three inputs that DataVerify takes: original text,
            // certificate and signature value.
            return new Dictionary<string, string>()
            {
                {"数据原文", "MQ=="},
                {"数据公钥", "MIID3zCCA4SgAwIBAgIUTB2wCPiVCKggmZLGb0WoH93wZu8wDAYIKoEcz1UBg3UFADCBgzELMAkGA1UEBhMCQ04xQDA+BgNVBAoMN1NpY2h1YW4gRGlnaXRhbCBDZXJ0aWZpY2F0ZSBBdXRob3JpdHkgTWFuYWdlbWVudCBDZW50ZXIxHzAdBgNVBAsMFlNNMiBDZXJ0aWZpY2F0ZSBTeXN0ZW0xETAPBgNVBAMMCFNDRUdCIENBMB4XDTE4MDQxMDA5MzcyMFoXDTE5MDQxMDA5MzcyMFowggEFMQswCQYDVQQGEwJDTjFAMD4GA1UECgw3U2ljaHVhbiBEaWdpdGFsIENlcnRpZmljYXRlIEF1dGhvcml0eSBNYW5hZ2VtZW50IENlbnRlcjEVMBMGA1UECwwMU0NFR0IgQ0EgU00yMRAwDgYDVQQLDAdQTjpTQ0NBMRswGQYDVQQLDBJJRDM6T3JnYW5pemF0aW9uYWwxDzANBgNVBAsMBk5PLjM6MTEgMB4GA1UECwwXTk8uMTozMTUxMDQwMTIzNDU2NzA5NlExGzAZBgNVBAQMEjMxNTEwNDAxMjM0NTY3MDk2UTEeMBwGA1UEAwwV5LyB5LiaMDk25rWL6K+V6K+B5LmmMFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEjH/8YpCE5Ml5WS1qDphmKLRDY8lD94oejNeSDVs4olVOywrNoQRLWNH0WBU/Q3cPzS0n2XWLWbmeX2VNiphsnaOCAU0wggFJMAkGA1UdEwQCMAAwCwYDVR0PBAQDAgbAMEkGCCsGAQUFBwEBBD0wOzA5BggrBgEFBQcwAoYtaHR0cDovL3RvcGNhLnNjY2EuY29tLmNuL2NhY2VydC9zY2VnYl9zbTIuY3J0MGUGA1UdHwReMFwwWqBYoFaGVGh0dHA6Ly90b3BjYS5zY2NhLmNvbS5jbi9wdWJsaWMvaXRydXNjcmw/Q0E9NzRFRDk0M0Y1QjY4QTlFNEREQUFFQzQ0RTI3MEFDN0MyNzYwNTZGQzAfBgNVHSMEGDAWgBRjCRy3YI0WOn3f5PrAVYjMI9x9uzAdBgNVHQ4EFgQUW63faSiDFLklci9MJaiFrzpsuW0wPQYDVR0gBDYwNDAyBgYqgRyG8AYwKDAmBggrBgEFBQcCARYaaHR0cDovL3d3dy5zY2NhLmNvbS5jbi9jcHMwDAYIKoEcz1UBg3UFAANHADBEAiBte+BkXDxFo2mM2YdD3MeLYMnID5tUm/Mmd5V1vkwtOAIgVIT03kfWYIgoIkA5+J9Q5XHQZGn5aC4x0pX1NzjwNDI="},
                {"数据签名值", "AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAADROjDwC2hRa9s6GpeUkx2sR5pEwlUhCsPk1wCsvWZo1gAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAPJ+dOBb4Hjo3+mxVDPa0VEmVnRxRaF0lmnP/LQf5K8U="}
            };
        }
        #endregion
    }
}
