/*
 * Adapts a certificate component library and a USB key to the provider contract of its base class,
 * for CA type 277. CAInit creates the shared certificate collection, and GetIssuer fills the
 * issuer filter. InitSignCer and InitEncCer then load the signing and encryption certificates into
 * fields that the getters, SignData, GetEncryptSK and GetDecryptSK read, loading them on demand
 * while they are still null. DataVerify and DataVerifyOnServer check signatures against a
 * certificate passed in as base64 rather than the key's own certificate. EpClientJS and
 * EpClientObj emit browser script and object tags that repeat the same selection, signing and
 * encryption steps on the client, and most members log exceptions and return an empty string or a
 * status code instead of throwing.
 */
using static NorvoBex.CABase;
using System;
using System.Text;
using System.Collections.Generic;

namespace NorvoBex.XJHMCA
{
    /// <summary>
    /// 新疆 华测CA CA类型 277
    /// </summary>
    class XJHMCAImp : CaCertificates2.CertificateProvider13
    {
        /// <summary>
        /// Signing certificate chosen by InitSignCer. It is null until then and again after
        /// CAClose, and the getters use that null as their signal to load it on first use.
        /// </summary>
        CertificateLib.CertificateXClass SignCer;
        /// <summary>
        /// Encryption certificate set by InitEncCer. GetCertEncrypt loads it only when null, while
        /// GetEncryptSK (key branch) and GetDecryptSK reload it on every call.
        /// </summary>
        CertificateLib.CertificateXClass EncCer;
        /// <summary>
        /// Shared collection object created by CAInit. InitSignCer, InitEncCer and the file branch
        /// of GetEncryptSK use it without a null check, whereas DataVerify and DataVerifyOnServer
        /// create it when it is missing.
        /// </summary>
        CertificateLib.CertificateCollectionXClass CertificateCollectionX;

        /// <summary>
        /// CA类型 277
        /// </summary>
        public override int CAType()
        {
            return 277;
        }


        /// <summary>
        ///  获取证书颁发者CN
        /// </summary>
        public override string GetIssuer()
        {
            // The setting is read on every call, so a changed configuration value takes effect the
            // next time this runs. The result is stored in Issuer because InitSignCer and
            // InitEncCer pass that field to the library as their issuer filter.
            Issuer = System.Configuration.ConfigurationManager.AppSettings["XJHTCerDN"];
            if (string.IsNullOrEmpty(Issuer))
            {
                // The fallback is one string holding several issuer names separated by '|'. It is
                // assigned whole as the filter value.
                Issuer = "C=CN, O=CFCA OCA1|C=CN, O=CFCA SM2 OCA1|C=CN, S=新疆维吾尔自治区, L=乌鲁木齐, O=新疆数字证书认证中心, OU=新疆CA, CN=XJCASM2|C=CN, S=新疆维吾尔自治区, L=乌鲁木齐, O=telsadex, OU=telsadex, CN=telsadex";
            }

            return Issuer;
        }


        /// <summary>
        /// 驱动初始化
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                // Creating the collection is the only step that can fail here. 1 signals success,
                // and 0 signals a failure that has already been logged.
                CertificateCollectionX = new CertificateLib.CertificateCollectionXClass();
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "XJHMCA驱动初始化异常：" + ex.Message + Environment.NewLine + "XJHMCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 驱动ID
        /// </summary>
        public override string[] GetProgID()
        {
            // Hands out the ProgIDS array itself rather than a copy, so a caller that changes its
            // elements changes what later calls return.
            return ProgIDS;
        }

        /// <summary>
        /// 关闭连接
        /// </summary>
        public override void CAClose()
        {
            // After this, CAInit has to run again before any certificate lookup, because
            // InitSignCer and InitEncCer set properties on CertificateCollectionX without
            // recreating it. Getters that then hit the null collection log the error and return an
            // empty string.
            CertificateCollectionX = null;
            SignCer = null;
            EncCer = null;
        }

        /// <summary>
        /// Issuer filter shared by InitSignCer, InitEncCer and, as a fallback, EpClientJS. It keeps
        /// its initial value until GetIssuer assigns it, so lookups made before GetIssuer runs
        /// filter on that initial value.
        /// </summary>
        string Issuer = "";
        string[] ProgIDS = new string[] { "", "" };

        /// <summary>
        /// 初始化签名证书
        /// </summary>
        public bool InitSignCer()
        {
            // The two lookups differ only in the CF_KeyUsage value (0x20 here, 0x10 in InitEncCer)
            // and in which field receives the result. Provider module, interface 3, quiet mode and
            // issuer filter are identical, and the client script in EpClientJS repeats these
            // settings.
            CertificateCollectionX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
            CertificateCollectionX.CryptoInterface = 3;
            CertificateCollectionX.Quiet = 1;
            CertificateCollectionX.CF_KeyUsage = 0x20;
            CertificateCollectionX.CF_Issuer_Contains = Issuer;
            // Load's result decides the branch: 0 returns false and leaves SignCer as it was, 1
            // takes the single entry without prompting, and any other value, such as 2, opens the
            // selection dialog.
            int rtn = CertificateCollectionX.Load();
            if (rtn == 0)
            {
                return false;
            }
            else if (rtn == 1)
            {
                // GetAt(0) is used only on the branch where Load returned 1.
                SignCer = CertificateCollectionX.GetAt(0);
                return true;
            }
            else
            {
                // The method reports true whatever the dialog returns.
                SignCer = CertificateCollectionX.SelectCertificateDialog();
                return true;
            }
        }

        /// <summary>
        /// 初始化加密证书
        /// </summary>
        public bool InitEncCer()
        {
            CertificateCollectionX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
            CertificateCollectionX.CryptoInterface = 3;
            CertificateCollectionX.Quiet = 1;
            CertificateCollectionX.CF_KeyUsage = 0x10;
            CertificateCollectionX.CF_Issuer_Contains = Issuer;
            // Same three-way branch as InitSignCer: 0 keeps the previous EncCer and returns false,
            // 1 takes the first entry, and other values prompt the user.
            int rtn = CertificateCollectionX.Load();
            if (rtn == 0)
            {
                return false;
            }
            else if (rtn == 1)
            {
                EncCer = CertificateCollectionX.GetAt(0);
                return true;
            }
            else
            {
                EncCer = CertificateCollectionX.SelectCertificateDialog();
                return true;
            }
        }

        /// <summary>
        /// 初始化证书
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Because of the &&, InitEncCer runs only after a signing certificate was found,
                // and false from either lookup gives 0. CertType, szSignCert and szEncCert are not
                // used.
                if (InitSignCer() && InitEncCer())
                {
                    // Result 2 marks a signing certificate whose issuer contains the marker tested
                    // here, compared after ToUpper so letter case does not matter. Every other
                    // successful load gives 1.
                    if (SignCer.Issuer.ToUpper().Contains("CFCA"))
                    {
                        return 2;
                    }
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "XJHMCA证书初始化异常：" + ex.Message + Environment.NewLine + "XJHMCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获取证书序列号
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                // Lazy-load pattern shared by the getters below: a null SignCer triggers
                // InitSignCer. If that finds nothing, SignCer stays null, the dereference throws,
                // and the catch returns an empty string.
                if (SignCer == null)
                {
                    InitSignCer();
                }
                return SignCer.SerialNumber;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "XJHMCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "XJHMCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书单位名称
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                string strSN = SignCer.FriendlyName;
                // For issuers containing this marker (any case), a six-digit suffix is cut from
                // the friendly name. For example, "A1234567" becomes "A1", while "Unit12345" ends
                // in only five digits, does not match and is returned unchanged.
                if (SignCer.Issuer.ToUpper().Contains("TELSADEX"))
                {
                    // 后缀为数字6位
                    System.Text.RegularExpressions.Regex RegexObj = new System.Text.RegularExpressions.Regex(@"\d{6}$", System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    if (RegexObj.Matches(strSN).Count > 0)
                    {
                        // A match guarantees at least six characters, so Length - 6 is never
                        // negative.
                        strSN = strSN.Substring(0, strSN.Length - 6);
                    }
                }
                return strSN;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "XJHMCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "XJHMCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书有效日期
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // Returned as the library formats it; no date parsing happens here.
                return SignCer.NotAfterSystemTime;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "XJHMCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "XJHMCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书颁发者
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // WhichDN is ignored; the signing certificate's issuer DN is returned in every
                // case.
                return SignCer.Issuer;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "XJHMCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "XJHMCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书使用者公钥关键信息
        /// </summary>
        public override string GetCertSubject()
        {
            // 组织机构代码
            if (SignCer == null)
            {
                // Unlike the other getters this has no try/catch, so an exception from
                // InitSignCer, such as one after CAClose, reaches the caller. A lookup that simply
                // finds nothing yields an empty string instead.
                InitSignCer();
            }
            return SignCer == null ? "" : SignCer.OrganizationCode;
        }

        /// <summary>
        /// 获取签名证书公钥
        /// </summary>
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
                WriteLog(LogLevel.Error, "XJHMCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "XJHMCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 签名
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // nDigest is not used; the digest is whatever PKCS1String applies. On failure the
                // log entry includes the original data.
                return SignCer.PKCS1String(strData);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "XJHMCA签名异常：" + ex.Message + Environment.NewLine + "XJHMCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// 服务器验签
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, String StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // A PKCS1Verify result of 0 is treated as a valid signature. This method therefore
                // yields "1" for valid and "0" for invalid or on any exception. nDigest,
                // strAddress, intPort and intSerVerify are not used.
                string rtn = "0";
                if (CertificateCollectionX == null)
                {
                    // Created on demand so verification works even when CAInit never ran, since
                    // only a certificate parsed from strCer is needed, not the key.
                    CertificateCollectionX = new CertificateLib.CertificateCollectionXClass();
                }
                CertificateLib.CertificateXClass verifyCer = CertificateCollectionX.CreateCertificateBase64(strCer);
                if (verifyCer.PKCS1Verify(StrDs, strOrgData).ToString() == "0")
                {
                    rtn = "1";
                }
                return rtn;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "XJHMCA验签异常：" + ex.Message + Environment.NewLine + "XJHMCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// 服务器验签
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // The result codes are the reverse of DataVerify: a 0 from PKCS1Verify yields "0",
                // and any other outcome, including an exception, yields "1".
                string rtn = "1";
                if (CertificateCollectionX == null)
                {
                    CertificateCollectionX = new CertificateLib.CertificateCollectionXClass();
                }
                CertificateLib.CertificateXClass verifyCer = CertificateCollectionX.CreateCertificateBase64(Cer);
                if (verifyCer.PKCS1Verify(Ds, OrgDate).ToString() == "0")
                {
                    rtn = "0";
                }
                return rtn;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "XJHMCA服务器验签异常：" + ex.Message + Environment.NewLine + "XJHMCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }

        /// <summary>
        /// 获取加密证书公钥
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                // Loaded only when null, like SignCer in the getters above. A lookup that finds
                // nothing leaves EncCer null, and the catch returns an empty string.
                if (EncCer == null)
                {
                    InitEncCer();
                }
                return EncCer.Content;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "XJHMCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "XJHMCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 加密
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string rtn = "";
            // An existing file selects the software-certificate branch. Any other path, including
            // null or empty, makes File.Exists return false and falls through to the certificate
            // on the key.
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tXJHMCA使用软证书加密");
                string strCert = System.IO.File.ReadAllText(strCertPath);
                // Removing the PEM header, footer and every CR and LF leaves the bare base64 body
                // passed to CreateCertificateBase64. CRLF pairs go first, then any lone CR or LF.
                strCert = strCert.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                strCert = strCert.Replace("\r", "");
                strCert = strCert.Replace("\n", "");
                try
                {
                    // Uses CertificateCollectionX without creating it, so CAInit must have run. A
                    // null collection throws and is caught like any sealing error.
                    CertificateLib.CertificateXClass fileCer = CertificateCollectionX.CreateCertificateBase64(strCert);
                    rtn = fileCer.EnvSeal(strData);
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "XJHMCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "XJHMCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("\tXJHMCA使用CA锁加密");
                try
                {
                    // InitEncCer runs on every call here and its result is not checked. When it
                    // finds nothing, EncCer keeps its earlier value, or stays null and the
                    // dereference ends in the catch.
                    InitEncCer();
                    rtn = EncCer.EnvSeal(strData);
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "XJHMCA读Key加密异常：" + ex.Message + Environment.NewLine + "XJHMCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }

            return rtn;
        }

        /// <summary>
        /// 解密
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                InitEncCer();
                // EnvOpen's output is decoded from base64 to bytes, which are then read as UTF-8.
                // If the output is not valid base64, FormatException is thrown and the method
                // returns an empty string.
                byte[] temp = System.Convert.FromBase64String(EncCer.EnvOpen(strData));
                return System.Text.Encoding.UTF8.GetString(temp);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "XJHMCA数据解密异常：" + ex.Message + Environment.NewLine + "XJHMCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 驱动定义
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            // Builds a client script that mirrors this class. Its InitSignCer and InitEncCer
            // repeat the server-side lookup settings, except that any Load result other than 1,
            // including 0, opens the dialog. Each EpCaObj method copies its result into a page
            // field before returning it.
            StringBuilder sb = new StringBuilder();
            // The client filter comes from a different setting key than GetIssuer. It falls back
            // to the Issuer field, which holds GetIssuer's result only if GetIssuer ran earlier on
            // this instance.
            var szCN = System.Configuration.ConfigurationManager.AppSettings["XJCerDN"];
            if (string.IsNullOrEmpty(szCN))
            {
                szCN = Issuer;
            }
            // szKey and szCN are spliced unescaped into single-quoted script literals, so neither
            // value may contain a single quote or backslash without altering the generated code.
            var szKey = System.Configuration.ConfigurationManager.AppSettings["XJLicenseKey"];
            if (string.IsNullOrEmpty(szKey))
            {
                szKey = "YOUR_SEAL_LICENSE_KEY";
            }

            // Page-level variables shared by the generated functions; InitClientCert fills them.
            // Methods that read SignCer or EncCer depend on InitClientCert having run first,
            // except Decrypt, which reloads EncCer itself.
            sb.AppendLine("var SignCer=null; var EncCer=null;");
            // base64解码函数
            sb.AppendLine("function decode64(input){ var keyStr = \"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=\"; var output = ''; var chr1, chr2, chr3 = ''; var enc1, enc2, enc3, enc4 = ''; var i = 0; if (input.length % 4 != 0) { return ''; } var base64test = /[^A-Za-z0-9\\+\\/\\=]/g; if (base64test.exec(input)) { return '';} do { enc1 = keyStr.indexOf(input.charAt(i++)); enc2 = keyStr.indexOf(input.charAt(i++)); enc3 = keyStr.indexOf(input.charAt(i++)); enc4 = keyStr.indexOf(input.charAt(i++)); chr1 = (enc1 << 2) | (enc2 >> 4); chr2 = ((enc2 & 15) << 4) | (enc3 >> 2); chr3 = ((enc3 & 3) << 6) | enc4;  output = output + String.fromCharCode(chr1);  if (enc3 != 64) { output += String.fromCharCode(chr2); } if (enc4 != 64) { output += String.fromCharCode(chr3); } chr1 = chr2 = chr3 = '';enc1 = enc2 = enc3 = enc4 = ''; } while (i < input.length); return output;}");

            // 获取签名证书
            sb.AppendLine("function InitSignCer(){ try{$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll';$$('CertificateCollectionX').CryptoInterface = 3;$$('CertificateCollectionX').Quiet = 1; $$('CertificateCollectionX').CF_KeyUsage = 0x20; $$('CertificateCollectionX').CF_Issuer_Contains = '" + szCN + "';var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);} else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}}catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
            // 获取加密证书
            sb.AppendLine("function InitEncCer(){ try{ $$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll';$$('CertificateCollectionX').CryptoInterface = 3;$$('CertificateCollectionX').Quiet = 1; $$('CertificateCollectionX').CF_KeyUsage = 0x10; $$('CertificateCollectionX').CF_Issuer_Contains = '" + szCN + "';var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{ EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");

            // 初始化控件
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ InitSignCer(); InitEncCer(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // 签名证书SN
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{  var rtn = SignCer.SerialNumber;$$('[PID]SN').value=rtn;return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // 签名证书CN
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{var rtn = SignCer.FriendlyName;var dn =SignCer.Issuer;if(dn.toUpperCase().lastIndexOf('TELSADEX')>0){var numEndWithReg = /\\d{6}$/;if (numEndWithReg.test(rtn)){rtn = rtn.substr(0, (rtn.length - 6));}} $$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            // 签名证书
            sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{  var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            // 加密证书
            sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{  var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // 设备唯一标识符
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('DeviceAx').Alvorio_GetDevSN(0);$$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            // 使用者密钥标识符
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{  var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            // 证书有效日期
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // 读取电子签章
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{var licensekey = '" + szKey + "';if(licensekey!='null' && licensekey!='') $$('JSAx').XSAddAboutLicense(licensekey); var rtn = $$('JSAx').ReadSealInfo(); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");

            // 数据签名
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{$$('[PID]OrgData').value=OrgData; var rtn = SignCer.PKCS1String(OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // 验证签名
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ if(SingCerInfo==''||SinInfo=='') return false; var VerCer = $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo); if(VerCer == null) return false;return VerCer.PKCS1Verify(SinInfo, OrgData)== 0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
            // 数据加密
            sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{return EncCer.EnvSeal(OrgData); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            // 数据解密
            sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ if(JiaMiData =='') return '';var rtn = '';InitEncCer();rtn = EncCer.EnvOpen(JiaMiData); if(rtn !==''){rtn = decode64(rtn); return rtn;}return rtn;} catch(ex){ThrowEx('解密过程出现异常');}}");
            // 校验key口令
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(28, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            // 证书颁发者
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return SignCer.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");

            // In the script, ClientSignCertCN trims the six-digit suffix only when the marker
            // occurs after position 0 of the uppercased issuer. VerifyData treats a PKCS1Verify
            // result of 0 as valid. Decrypt passes EnvOpen's output through decode64, which
            // returns an empty string for input whose length is not a multiple of 4 or that holds
            // non-base64 characters.
            return sb;
        }

        /// <summary>
        /// object 标签定义
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            // The object ids must match the names the EpClientJS script passes to $$
            // (CertificateCollectionX, DeviceAx, JSAx). Width and height 0 keep the controls
            // invisible on the page.
            StringBuilder sb = new StringBuilder();
            // 设备接口
            sb.AppendLine("<object classid='clsid:68210AC9-5DD1-45E1-AAC8-631FCB55456F' width='0' height='0' id='CertificateCollectionX'></object>");
            sb.AppendLine("<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");
            sb.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='JSAx' ></object>");
            return sb;
        }

        /// <summary>
        /// JS4JS
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        /// <summary>
        /// ActiveX 类继承名字
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// 使用输入的签章密码（当类型为2时必须要输入签章密码）
        /// </summary>
        public override string ZhengShuType()
        {
            // 证书类型0：硬证书 1：软证书 2：软证书+密码
            return "2";
        }

        /// <summary>
        /// 获取设备唯一标识符
        /// </summary>
        public override string GetDeviceNum()
        {
            HSICCERTXLib.CertX xObj = null;
            try
            {
                // A new component instance is created per call and queried with argument 0, the
                // same call the client script's DeviceNum makes. Unlike most members, a failure
                // here is logged and then rethrown to the caller.
                xObj = new HSICCERTXLib.CertXClass();
                return xObj.Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "XJHMCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "XJHMCA错误堆栈为：" + ex.StackTrace);
                throw ex;
            }
        }

        /// <summary>
        /// 读取缓存密码
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            AxIWEBOALib.AxDocEdit iEdit = null;
            System.Windows.Forms.Form form = null;
            try
            {
                // The ActiveX wrapper is placed on a hidden form between BeginInit and EndInit so
                // it has a container before CheckUserPin is called. The argument 28 matches the
                // client script's CheckPin call.
                iEdit = new AxIWEBOALib.AxDocEdit();
                form = new System.Windows.Forms.Form();
                iEdit.BeginInit();
                form.Controls.Add(iEdit);
                iEdit.EndInit();
                int rtn = iEdit.CheckUserPin(28, strPwd, "");
                // Only 1 counts as a correct PIN and every other return becomes 0. 2 is reserved
                // for an exception, so callers can tell a wrong PIN from a failed check.
                if (rtn == 1)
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
                WriteLog(LogLevel.Error, "XJHMCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "XJHMCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
            finally
            {

                // Runs on every path, closing the host form and disposing the control. The null
                // checks cover a failure before either object was created.
                if (form != null)
                    form.Close();
                if (iEdit != null)
                    iEdit.Dispose();
            }
        }

        /// <summary>
        /// 读取证书类型
        /// </summary>
        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// 判断锁是否正常
        /// </summary>
        public override string CheckCert()
        {
            try
            {
                // Reports "1" without querying the key or certificates.
                return "1";
            }
            catch
            {
                return "0";
            }
        }

        /// <summary>
        /// 临时签名验签
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Returns a fixed set of three values under Chinese labels: original data, base64
            // certificate and signature value. These match the three inputs DataVerify and
            // DataVerifyOnServer take, and they are constants that do not depend on the inserted
            // key.
            Dictionary<string, string> toReturn = new Dictionary<string, string>();
            toReturn.Add("数据原文", "MQ==");
            toReturn.Add("数据公钥", "MIIDkzCCAnugAwIBAgIFEYE5EXMwDQYJKoZIhvcNAQEFBQAwITELMAkGA1UEBhMCQ04xEjAQBgNVBAoTCUNGQ0EgT0NBMTAeFw0xODA2MTQwMzU5MTRaFw0yMzA2MTQwMzU5MTRaMIGCMQswCQYDVQQGEwJjbjESMBAGA1UEChMJQ0ZDQSBPQ0ExMRQwEgYDVQQLEwtzaGFyZXN1bnNtMjEOMAwGA1UECxMFVW5pdHMxOTA3BgNVBAMMMDA0MUBOMTIzNDU2Nzg5MDEyMzQ1Njc4QOa1i+ivleWNleS9jeWFq0AwMDAwMDAyMjCBnzANBgkqhkiG9w0BAQEFAAOBjQAwgYkCgYEAwlipcrI5yAyR9Xre3Tb7R12zgsTSZc6nZy7+hfNQ+7hVFmsfEX5Hkdi6tLE3BwGpngwYWsh37i4/A5aZE2rw8OPrVQ1Rj3LmiVy5W03b1St/yUvLjWPVFC9iAlcY7R9TdLSIxpgL0Gs9n/Y/JH9fo9rQT3MU88yvwISRQeqymo8CAwEAAaOB8zCB8DAfBgNVHSMEGDAWgBTR2+mIguXdGo9MqgCMvnzyqxv22TBIBgNVHSAEQTA/MD0GCGCBHIbvKgEBMDEwLwYIKwYBBQUHAgEWI2h0dHA6Ly93d3cuY2ZjYS5jb20uY24vdXMvdXMtMTQuaHRtMDgGA1UdHwQxMC8wLaAroCmGJ2h0dHA6Ly9jcmwuY2ZjYS5jb20uY24vUlNBL2NybDE1NTgyLmNybDALBgNVHQ8EBAMCA8gwHQYDVR0OBBYEFFTmQPlvCCFcWeu18QMd7vjVvZ4mMB0GA1UdJQQWMBQGCCsGAQUFBwMCBggrBgEFBQcDBDANBgkqhkiG9w0BAQUFAAOCAQEAVmN/w3U/5E/Dv5EuEQR0Zs0YnUW6KzxwnxoW9dIOZVU+jp/+jKfkBCTz4yDuLGgBBT0zNcJ31eCoy7UnBF9/+Z9I1rnjUifHTLDLRUQbrXvjZV8h4hFwGrqxLWQFXPF3291FUToB8JEOAI7VqTjj2hmj1g4qTf0R3fKNIf6LgGspgLRAZbfPB3KrJ9A2hpRhE9JwtkPXBeTE6tWmbjYGiQ2HOOS9fINbz2ie2SQByei69+Jwbo+d9AvY3wsl1U0uenRuJS4UfUnbWxT+gzcFGWM105x0c5jJ5p+Eo6SepzRPj5SKDOShEHcLH3o4NS/utPV9X6w97mKS22TAgRSr9Q==");
            toReturn.Add("数据签名值", "pKmCHabujrLJAcOASKvM35vCVfq6+arnhleOJxGI4oUERUHrdWkl/0fszsiLV6AEUxT5igGbM8oE7K5ItCtzhEDXGDP3cJWHFHw7XTfTbzQQqkkKKTmbNQfZPWbVgCh7b5o0bo7CZjy9jL+Y+Mj1xLD/C2Vlo2E74BZHvrYTaGU=");

            return toReturn;
        }
    }
}
