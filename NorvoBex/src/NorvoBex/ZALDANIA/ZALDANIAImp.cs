/*
 * Wraps a COM certificate collection bound to a USB-key provider module. CAInit creates and loads
 * that collection. InitSignCer and InitEncCer re-filter and reload it by key usage to pick the
 * signing and encryption certificates. The getters, signing, sealing and opening methods call
 * those initializers lazily and then use the cached certificate fields. Verification builds a
 * temporary certificate from a Base64 string and needs no key. A second path emits page script and
 * object tags so a browser can run the same operations through ActiveX controls, and two methods
 * host COM controls directly for the device serial and PIN checks.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CertificateLib;
using System.Text.RegularExpressions;
using System.IO;
using System.Windows.Forms;
using System.Management;
using System.Configuration;
using System.Reflection;

namespace NorvoBex.ZALDANIA
{
    class ZALDANIAImp : CommonCA
    {
        /// <summary>
        /// GetProgID hands back this same two-element array instance on every call, so a caller
        /// that writes into it changes what later callers receive.
        /// </summary>
        string[] ProgIDS = new string[2] { "", "" };
        /// <summary>
        /// Cached certificates filled by InitSignCer and InitEncCer and cleared by CAClose. Null
        /// means the matching initializer has not yet stored a certificate.
        /// </summary>
        private CertificateXClass SignCer, EncCer;
        /// <summary>
        /// One collection serves two purposes: it enumerates key certificates and it builds
        /// verification certificates from Base64. CAInit creates it, the verify methods create it
        /// on demand when it is null, and CAClose drops it.
        /// </summary>
        private CertificateCollectionXClass CertificateCollectionX;
        public override int CAType()
        {
            return 175;
        }
        #region  通用
        /// <summary>
        /// MYCA驱动初始化
        /// </summary>
        /// <param name="CAType">MYCA驱动类型，默认为0</param>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            try
            {
                CertificateCollectionX = new CertificateCollectionXClass();
                // The interface and provider module are set before Load so the collection
                // enumerates through that provider. InitSignCer and InitEncCer rely on these
                // settings staying on the shared instance.
                CertificateCollectionX.CryptoInterface = 1;
                CertificateCollectionX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
                // Load's return value is ignored here. Any exception during creation or loading is
                // logged and reported as 0.
                CertificateCollectionX.Load();
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "MYCA驱动初始化异常：" + ex.Message + Environment.NewLine + "MYCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 获取服务器签名的服务器ID数组
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {

            return ProgIDS;
        }
        /// <summary>
        /// 关闭MYCA驱动
        /// </summary>
        public override void CAClose()
        {
            // After this call, CAInit must run again before a lazy getter can reload certificates,
            // because InitSignCer dereferences the collection. Until then those getters reach
            // their catch blocks and return empty strings.
            CertificateCollectionX = null;
            SignCer = null;
            EncCer = null;
        }
        /// <summary>
        /// Reloads the shared collection filtered to the signing key usage and stores the chosen
        /// certificate in SignCer. A Load result of 0 stores nothing and returns false. A result of
        /// 1 takes the entry at index 0, and any other value falls through to the selection dialog.
        /// Because the filter and contents of the shared collection are replaced, a later
        /// InitEncCer leaves SignCer in place but the collection filtered for encryption.
        /// </summary>
        public bool InitSignCer()
        {
            CertificateCollectionX.Quiet = 1;//关闭证书选择框
            CertificateCollectionX.CF_KeyUsage = 0x20;
            int rtn = CertificateCollectionX.Load();
            if (rtn == 0) { return false; }
            if (rtn == 1) { SignCer = (CertificateXClass)CertificateCollectionX.GetAt(0); return true; }
            // True is returned whatever the dialog yields, so a null result still leaves SignCer
            // null for the callers to run into.
            SignCer = (CertificateXClass)CertificateCollectionX.SelectCertificateDialog();
            return true;
        }
        /// <summary>
        /// Same flow as InitSignCer, but with the encryption key-usage filter and storing into
        /// EncCer. GetEncryptSK and GetDecryptSK call it on every use, so each seal or open reloads
        /// the collection.
        /// </summary>
        public bool InitEncCer()
        {
            CertificateCollectionX.Quiet = 1; //关闭证书选择框
            CertificateCollectionX.CF_KeyUsage = 0x10;
            int rtn = CertificateCollectionX.Load();
            if (rtn == 0) { return false; }
            if (rtn == 1) { EncCer = (CertificateXClass)CertificateCollectionX.GetAt(0); return true; }
            EncCer = (CertificateXClass)CertificateCollectionX.SelectCertificateDialog();
            return true;
        }
        /// <summary>
        /// MYCA驱动初始化签名证书与加密证书
        /// </summary>
        /// <param name="CertType">证书类型：0，1，3.分别对应SIGN_CERT,ENC_CERT,TRANSACT_CERT</param>
        /// <param name="szSignCert">签名证书Base64串</param>
        /// <param name="szEncCert">加密证书Base64串</param>
        /// <returns></returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Short-circuit order: the signing certificate is loaded first. If that fails,
                // InitEncCer is not attempted and EncCer keeps its earlier value. The method
                // returns 1 only when both loads report success.
                if (InitSignCer() && InitEncCer())
                    return 1;
                else
                    return 0;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "MYCA证书初始化异常：" + ex.Message + Environment.NewLine + "MYCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// MYCA获取证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // Lazy load. If InitSignCer returns false, SignCer stays null and the property
                // access throws, which the catch turns into an empty string. The other signing
                // getters below follow the same pattern.
                if (null == SignCer)
                    InitSignCer();
                return SignCer.SerialNumber;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "MYCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "MYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }
        /// <summary>
        /// MYCA获取证书中单位名
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                if (null == SignCer)
                    InitSignCer();
                string friendlyName = SignCer.FriendlyName;
                // Strips a trailing parenthesised number from the friendly name: for
                // "DemoUnit(0123)", group 1 is "DemoUnit". Because .+ is greedy, "A(1)(2)" yields
                // "A(1)". A name without such a suffix is returned unchanged.
                Regex reg = new Regex(@"(.+)(\(\d+\))", RegexOptions.Compiled | RegexOptions.IgnoreCase);
                MatchCollection mc = reg.Matches(friendlyName);
                if (mc.Count > 0)
                    friendlyName = mc[0].Groups[1].Value;
                return friendlyName;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "MYCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "MYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// MYCA获取证书有效期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                if (null == SignCer)
                    InitSignCer();
                return SignCer.NotAfterSystemTime;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "MYCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "MYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// MYCA获取证书DN:证书颁发者
        /// </summary>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                if (null == SignCer)
                    InitSignCer();
                return SignCer.Issuer;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "MYCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "MYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertSubject()
        {
            // Unlike the other getters, this one has no try block. An exception from InitSignCer
            // reaches the caller, while a load that leaves SignCer null yields an empty string.
            if (null == SignCer)
                InitSignCer();
            return SignCer == null ? "" : SignCer.OrganizationCode;
        }
        /// <summary>
        /// 证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                if (null == SignCer)
                    InitSignCer();
                return SignCer.Content;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "MYCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "MYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 签名
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nDigest">摘要算法</param>
        /// <returns></returns>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                if (null == SignCer)
                    InitSignCer();
                // Signs through the private key behind SignCer. The output is the form that
                // DataVerify and DataVerifyOnServer take as their signature argument, checked
                // against the same original string.
                return SignCer.PKCS1String(strData);
            }
            catch (Exception ex)
            {
                // The original data is logged with the error so a failed signature can be matched
                // to its input.
                WriteLog(LogLevel.Error, "MYCA签名异常：" + ex.Message + Environment.NewLine + "MYCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// 验签
        /// </summary>
        /// <param name="strOrgData">验证原文</param>
        /// <param name="strCer">验证原文证书</param>
        /// <param name="StrDs">验证签名值</param>
        /// <param name="nDigest">摘要算法，默认为0</param>
        /// <param name="strAddress">ca服务器地址</param>
        /// <param name="intPort">ca服务器端口</param>
        /// <param name="intSerVerify">本地是否验证</param>
        /// <returns>1:校验成功，0:校验失败</returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Verification uses the collection only as a factory for certificate objects, so
                // it is created without the CAInit provider settings when absent, and no key is
                // needed.
                if (null == CertificateCollectionX)
                {
                    CertificateCollectionX = new CertificateCollectionXClass();
                }
                CertificateXClass verifyCer = (CertificateXClass)CertificateCollectionX.CreateCertificateBase64(strCer);
                // A PKCS1Verify result of 0 counts as a valid signature and maps to "1"; any other
                // result gives "0". An exception, for example from an unparsable certificate
                // string, also gives "0".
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
                WriteLog(LogLevel.Error, "MYCA验签异常：" + ex.Message + Environment.NewLine + "MYCA错误堆栈为：" + ex.StackTrace
                    + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// 服务器验签
        /// </summary>
        /// <param name="OrgDate">验证原文</param>
        /// <param name="Cer">验证原文证书</param>
        /// <param name="Ds">验证签名值</param>
        /// <returns>0:校验成功，1:校验失败</returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Opposite convention to DataVerify: here "0" means valid and "1" means invalid.
                // The default value and the catch both report failure as "1".
                string rtn = "1";

                if (null == CertificateCollectionX)
                {
                    CertificateCollectionX = new CertificateCollectionXClass();
                }
                CertificateXClass verifyCer = (CertificateXClass)CertificateCollectionX.CreateCertificateBase64(Cer);
                if (verifyCer.PKCS1Verify(Ds, OrgDate).ToString() == "0")
                {
                    rtn = "0";
                }

                return rtn;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "MYCA服务器验签异常：" + ex.Message + Environment.NewLine + "MYCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }
        #endregion



        /// <summary>
        /// ZALDANIA 驱动获取加密证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Lazy load like the signing getters. Returns the encryption certificate's
                // Content, or an empty string when no encryption certificate can be loaded.
                if (null == EncCer)
                    InitEncCer();
                return EncCer.Content;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "MYCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "MYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }
        /// <summary>
        /// 对volopesuanfa17加密后的秘钥进行加密
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCertPath">证书存放路径</param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string strReturn = "";
            // An existing file at strCertPath selects the file certificate. Any other value,
            // including a missing or empty path, falls back to the encryption certificate on the
            // key.
            if (File.Exists(strCertPath))
            {
                try
                {
                    ShowLog("\tMYCA使用软证书加密");
                    // Turns PEM text into bare Base64. The BEGIN and END markers are removed, then
                    // CRLF, lone CR and lone LF. A file of several wrapped lines thus becomes one
                    // continuous string for CreateCertificateBase64.
                    string CertBase64 = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                    CertBase64 = CertBase64.Replace("\r", "");
                    CertBase64 = CertBase64.Replace("\n", "");
                    // The shared collection acts as the certificate factory here, so CAInit must
                    // already have created it. EnvSeal then seals strData to this certificate.
                    CertificateXClass fileCer = (CertificateXClass)CertificateCollectionX.CreateCertificateBase64(CertBase64);
                    strReturn = fileCer.EnvSeal(strData);
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "MYCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "MYCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                try
                {
                    ShowLog("\tMYCA使用CA锁加密");
                    // The encryption certificate is reloaded on every call rather than reused. If
                    // the load finds nothing, the previously cached EncCer is used. If there is
                    // none, the null access is logged and an empty string is returned.
                    InitEncCer();
                    strReturn = EncCer.EnvSeal(strData);
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "MYCA读Key加密异常：" + ex.Message + Environment.NewLine + "MYCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }


            return strReturn;
        }
        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {

                // Reloads the encryption certificate so its key is current before EnvOpen.
                InitEncCer();
                string rtn = EncCer.EnvOpen(strData);
                // EnvOpen's output is read as Base64 of UTF-8 bytes: "QUJD" becomes the bytes of
                // "ABC", which the next line turns into that text. Output that is not valid Base64
                // makes FromBase64String throw, and the outer catch then returns an empty string.
                byte[] outp = Convert.FromBase64String(rtn);
                try
                {
                    return Encoding.UTF8.GetString(outp);
                }
                catch (Exception)
                {

                    return rtn;
                }

            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "MYCA数据解密异常：" + ex.Message + Environment.NewLine + "MYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        //js.pro.js中的机标一定不要动，否则页面获取不到标注
        //<!--Java_BEGIN-->
        /// <summary>
        /// ZALDANIA 分控页面调用的JS
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // Builds one script block that mirrors the C# flow in the browser. The script's
            // InitSignCer and InitEncCer configure the page's CertificateCollectionX object with
            // the same provider and key-usage filters. The EpCaObj prototype methods then read,
            // sign, verify, seal and open through the cached SignCer and EncCer script variables.
            // Most methods also write their result into a page field whose id is '[PID]' followed
            // by a suffix, and report failures through ThrowEx.
            StringBuilder js = new StringBuilder();
            // Read from the SCLicenseKey app setting, with a fixed fallback when it is missing or
            // empty, and spliced directly into QianZhangInfo as a quoted literal. That method
            // registers the license only when it is neither 'null' nor empty before reading seal
            // info, and if that throws it retries ReadSealInfo once without registering.
            // ClientSignCertCN strips a "(digits)" suffix, plus an optional "_digits" after it,
            // from the friendly name.
            string slic = ConfigurationManager.AppSettings["SCLicenseKey"];
            if (string.IsNullOrEmpty(slic))
                slic = "YOUR_SC_LICENSE_KEY";
            // Script-level state shared by all generated functions. InitClientCert must run before
            // the getters; otherwise they read null certificates and end in their ThrowEx
            // branches.
            js.AppendLine("var SignCer=null; var EncCer=null;var Encrycrtx='';");
            // Base64 decoder that returns one character per byte. It returns an empty string for
            // input whose length is not a multiple of four or that contains characters outside the
            // Base64 alphabet. Decrypt passes its output through escape and decodeURIComponent to
            // turn those UTF-8 bytes into text, matching how GetDecryptSK decodes.
            js.AppendLine("function decode64(input){ var keyStr = \"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=\"; var output = ''; var chr1, chr2, chr3 = ''; var enc1, enc2, enc3, enc4 = ''; var i = 0; if (input.length % 4 != 0) { return ''; } var base64test = /[^A-Za-z0-9\\+\\/\\=]/g; if (base64test.exec(input)) { return '';} do { enc1 = keyStr.indexOf(input.charAt(i++)); enc2 = keyStr.indexOf(input.charAt(i++)); enc3 = keyStr.indexOf(input.charAt(i++)); enc4 = keyStr.indexOf(input.charAt(i++)); chr1 = (enc1 << 2) | (enc2 >> 4); chr2 = ((enc2 & 15) << 4) | (enc3 >> 2); chr3 = ((enc3 & 3) << 6) | enc4;  output = output + String.fromCharCode(chr1);  if (enc3 != 64) { output += String.fromCharCode(chr2); } if (enc4 != 64) { output += String.fromCharCode(chr3); } chr1 = chr2 = chr3 = '';enc1 = enc2 = enc3 = enc4 = ''; } while (i < input.length); return output;}");
            // Unlike the C# InitSignCer, a Load result of 0 also goes to the selection dialog
            // here, and the provider settings are applied on every call before Load.
            js.AppendLine("function InitSignCer(){ try{$$('CertificateCollectionX').CryptoInterface = '1';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; $$('CertificateCollectionX').Quiet = 1; $$('CertificateCollectionX').CF_KeyUsage = 0x20; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);} else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}}catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
            // Same as the script InitSignCer but with the encryption filter. Encrypt and Decrypt
            // call it before each seal or open, as the C# side does.
            js.AppendLine("function InitEncCer(){ try{ $$('CertificateCollectionX').CryptoInterface = '1';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; $$('CertificateCollectionX').Quiet = 1; $$('CertificateCollectionX').CF_KeyUsage = 0x10; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{ EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");
            //初始化签名证书选择
            js.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{  InitSignCer(); InitEncCer(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            //签名证书序列号ID
            js.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{  var rtn = SignCer.SerialNumber;$$('[PID]SN').value=rtn;return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            //证书使用者信息
            js.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{var rtn = SignCer.FriendlyName; rtn = rtn.replace(/(.+)(\\(\\d+\\))(_\\d+)?/g,'$1');$$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            //签名证书公钥
            js.AppendLine("EpCaObj.prototype.SignCert = function () {try{  var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            //加密证书公钥
            js.AppendLine("EpCaObj.prototype.EncCert = function () {try{  var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            //设备唯一标示符
            js.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('DeviceAx').Alvorio_GetDevSN(0);$$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            //密钥标识符
            js.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{  var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            //有效期
            js.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            //签章信息
            js.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{var rtn = ''; var licensekey = '" + slic + "';try{if(licensekey!='null' && licensekey!='') $$('JSAx').XSAddAboutLicense('" + slic + "');rtn = $$('JSAx').ReadSealInfo();}catch(ex){ rtn = $$('JSAx').ReadSealInfo();}var rtn= $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            //签名证书公钥对原文签名值
            js.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{$$('[PID]OrgData').value=OrgData;var rtn = SignCer.PKCS1String(OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            //响应验签
            js.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ if(SingCerInfo==''||SinInfo=='') return false; var VerCer = $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo); if(VerCer == null) return false; return VerCer.PKCS1Verify(SinInfo, OrgData)== 0;  }catch(ex){ThrowEx('数据验签出现异常!');}}");
            //加密
            js.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{InitEncCer();return EncCer.EnvSeal(OrgData); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            //解密
            js.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ if(JiaMiData =='') return '';var rtn = '';InitEncCer();rtn = EncCer.EnvOpen(JiaMiData); if(rtn !==''){rtn = decodeURIComponent(escape(decode64(rtn))); return rtn;}return rtn;} catch(ex){ThrowEx('解密过程出现异常');}}");
            //校验证书密码
            js.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(28, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            //bfjg
            js.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return SignCer.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            //jgid
            js.AppendLine("EpCaObj.prototype.ClientOrganizationID = function () {  return SignCer.OrganizationCode;}");
            // In the returned script, VerifyData returns false for an empty certificate or
            // signature or a null certificate object, and true only when PKCS1Verify equals 0,
            // matching the C# rule.
            return js;
        }
        //<!--Java_END-->
        //<!--JavaObject_BEGIN-->
        /// <summary>
        /// ZALDANIA 分控页面调用的OBJ
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            // Emits three zero-size ActiveX objects. Their ids (CertificateCollectionX, DeviceAx,
            // JSAx) are the names the EpClientJS script looks up, so both outputs belong on the
            // same page and the ids must stay in step.
            StringBuilder Obj = new StringBuilder();

            Obj.AppendLine("<object classid='clsid:68210AC9-5DD1-45E1-AAC8-631FCB55456F' width='0' height='0' id='CertificateCollectionX'></object>");
            // DeviceAx uses the same class id that GetDeviceNum instantiates directly.
            Obj.AppendLine("<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");
            Obj.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='JSAx' ></object>");
            return Obj;
        }
        //<!--JavaObject_END-->
        //<!--tmpClientJS_BEGIN-->
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder; this adapter supplies its page script through EpClientJS.
            StringBuilder sb = new StringBuilder();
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
        //<!--tmpClientJS_END-->
        /// <summary>
        /// 获取硬件介质设备号
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            object myDevice = null;
            try
            {
                // Created late-bound from its class id, with the device serial method invoked by
                // reflection with argument 0. A null return makes ToString throw, which is logged
                // and gives an empty string.
                myDevice = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("F73069F8-F828-4837-A925-E1E030E24D7C")));
                return myDevice.GetType().InvokeMember("Alvorio_GetDevSN", BindingFlags.InvokeMethod, null, myDevice, new object[] { 0 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "MYCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "MYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {
                myDevice = null;
            }
        }
        /// <summary>
        /// 校验PIN码
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            // The ActiveX wrapper goes through BeginInit, is added to a hidden Form, then EndInit.
            // This follows the designer's initialization sequence that AxHost wrappers use to
            // create their underlying control before methods are called on it.
            AxIWEBOALib.AxDocEdit myDocEdit = new AxIWEBOALib.AxDocEdit();
            System.Windows.Forms.Form _tmpAxForm = new System.Windows.Forms.Form();
            System.ComponentModel.ISupportInitialize isi = myDocEdit;
            isi.BeginInit();
            _tmpAxForm.Controls.Add(myDocEdit);
            isi.EndInit();
            try
            {
                // Result codes: 1 when the control reports a match, 0 for any other return, and 2
                // when the call throws. This lets callers tell a wrong PIN apart from a control or
                // device failure.
                if (myDocEdit.CheckUserPin(28, strPwd, "") == 1)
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
                WriteLog(LogLevel.Error, "MYCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "MYCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
            finally
            {
                myDocEdit = null;
            }
        }

        public override bool NeedRootCheck()
        {
            return false;
        }

        /// <summary>
        /// 获取证书类型
        /// </summary>
        /// <returns>1-CA证书 2-天威证书 3-CFCA证书</returns>
        public override int GetCerType()
        {
            return 1;
        }

        public override string CheckCert()
        {
            try
            {
                // Returns "1" unconditionally.
                return "1";
            }
            catch (Exception)
            {
                return "0";
            }
            
        }

        //<!--T_SignInfo_BEGIN-->
        /// <summary>
        /// ZALDANIA 预拍章
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Builds a new dictionary of fixed Base64 values on each call: original data, a
            // certificate and a signature value. They are keyed by Chinese labels that callers
            // must match exactly, and each label is added once, since a duplicate Add would throw.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("数据原文", "MQ==");
            dic.Add("数据公钥", "MIID3zCCA4SgAwIBAgIUTB2wCPiVCKggmZLGb0WoH93wZu8wDAYIKoEcz1UBg3UFADCBgzELMAkGA1UEBhMCQ04xQDA+BgNVBAoMN1NpY2h1YW4gRGlnaXRhbCBDZXJ0aWZpY2F0ZSBBdXRob3JpdHkgTWFuYWdlbWVudCBDZW50ZXIxHzAdBgNVBAsMFlNNMiBDZXJ0aWZpY2F0ZSBTeXN0ZW0xETAPBgNVBAMMCFNDRUdCIENBMB4XDTE4MDQxMDA5MzcyMFoXDTE5MDQxMDA5MzcyMFowggEFMQswCQYDVQQGEwJDTjFAMD4GA1UECgw3U2ljaHVhbiBEaWdpdGFsIENlcnRpZmljYXRlIEF1dGhvcml0eSBNYW5hZ2VtZW50IENlbnRlcjEVMBMGA1UECwwMU0NFR0IgQ0EgU00yMRAwDgYDVQQLDAdQTjpTQ0NBMRswGQYDVQQLDBJJRDM6T3JnYW5pemF0aW9uYWwxDzANBgNVBAsMBk5PLjM6MTEgMB4GA1UECwwXTk8uMTozMTUxMDQwMTIzNDU2NzA5NlExGzAZBgNVBAQMEjMxNTEwNDAxMjM0NTY3MDk2UTEeMBwGA1UEAwwV5LyB5LiaMDk25rWL6K+V6K+B5LmmMFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEjH/8YpCE5Ml5WS1qDphmKLRDY8lD94oejNeSDVs4olVOywrNoQRLWNH0WBU/Q3cPzS0n2XWLWbmeX2VNiphsnaOCAU0wggFJMAkGA1UdEwQCMAAwCwYDVR0PBAQDAgbAMEkGCCsGAQUFBwEBBD0wOzA5BggrBgEFBQcwAoYtaHR0cDovL3RvcGNhLnNjY2EuY29tLmNuL2NhY2VydC9zY2VnYl9zbTIuY3J0MGUGA1UdHwReMFwwWqBYoFaGVGh0dHA6Ly90b3BjYS5zY2NhLmNvbS5jbi9wdWJsaWMvaXRydXNjcmw/Q0E9NzRFRDk0M0Y1QjY4QTlFNEREQUFFQzQ0RTI3MEFDN0MyNzYwNTZGQzAfBgNVHSMEGDAWgBRjCRy3YI0WOn3f5PrAVYjMI9x9uzAdBgNVHQ4EFgQUW63faSiDFLklci9MJaiFrzpsuW0wPQYDVR0gBDYwNDAyBgYqgRyG8AYwKDAmBggrBgEFBQcCARYaaHR0cDovL3d3dy5zY2NhLmNvbS5jbi9jcHMwDAYIKoEcz1UBg3UFAANHADBEAiBte+BkXDxFo2mM2YdD3MeLYMnID5tUm/Mmd5V1vkwtOAIgVIT03kfWYIgoIkA5+J9Q5XHQZGn5aC4x0pX1NzjwNDI=");
            dic.Add("数据签名值", "AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAADROjDwC2hRa9s6GpeUkx2sR5pEwlUhCsPk1wCsvWZo1gAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAPJ+dOBb4Hjo3+mxVDPa0VEmVnRxRaF0lmnP/LQf5K8U=");
            return dic;
        }
        //<!--T_SignInfo_END-->
    }
}
