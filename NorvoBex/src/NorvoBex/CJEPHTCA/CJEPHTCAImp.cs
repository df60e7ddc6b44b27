/*
 * Binds a generic CA driver contract to one USB key certificate toolkit, covering both server-side
 * operations and the browser script that drives the same key on the client. Server-side, one
 * certificate collection object is created by CAInit and shared by both certificate loaders.
 * InitSignCer and InitEncCer each rewrite that collection's filters before calling Load, so the
 * last loader called decides the collection's current filter state. Most getters and crypto calls
 * load the signing or encryption certificate lazily the first time it is null, and they turn any
 * failure into an empty string or "0". EpClientJS and EpClientObj produce matching halves of a web
 * page: hidden object tags with fixed ids, and script that reaches them by those ids.
 */
using System;
using System.Collections.Generic;
using System.Text;

#region NorvoBex.CJEPHTCA.CJEPHTCAImp
namespace NorvoBex.CJEPHTCA
{
    internal class CJEPHTCAImp : CommonCA
    {
        #region 私有变量
        /// <summary>
        /// GetProgID hands out this same array instance on every call, so a caller that changes an
        /// element changes what later callers see.
        /// </summary>
        string[] ProgIDS = new string[] { "", "" };

        /// <summary>
        /// Cached signing certificate; it stays null until InitSignCer succeeds and is cleared by
        /// CAClose.
        /// </summary>
        EpCertToolLib.CertificateX SignCer;
        /// <summary>
        /// Cached encryption certificate; InitEncCer replaces it, and a failed load leaves any
        /// earlier value in place.
        /// </summary>
        EpCertToolLib.CertificateX EncCer;
        /// <summary>
        /// Shared collection used by both loaders and by DataVerify; InitSignCer, InitEncCer and
        /// the file branch of GetEncryptSK assume CAInit has already created it.
        /// </summary>
        EpCertToolLib.CertificateCollectionX certX;
        #endregion

        #region CA部分
        public override Int32 CAType()
        {
            return 281;
        }
        public override Int32 CAInit(Int32 CAType)
        {
            try
            {
                // Any exception from creating the collection is logged and reported as 0, so a
                // caller must check for 1 before using the certificate methods.
                certX = new EpCertToolLib.CertificateCollectionX();
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("CJEPHTCA驱动初始化异常：" + ex.Message + Environment.NewLine + "CJEPHTCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        public override String[] GetProgID()
        {
            return ProgIDS;
        }
        /// <summary>
        /// Dropping all three references means later getters call InitSignCer on a null collection,
        /// which is caught and returns false; the getter then reads a member of a null certificate
        /// and returns its empty fallback.
        /// </summary>
        public override void CAClose()
        {
            certX = null;
            SignCer = null;
            EncCer = null;
        }
        #endregion

        #region 锁和证书管理
        /// <summary>
        /// 获取颁发者
        /// </summary>
        public override string GetIssuer()
        {
            // A non-empty CJEPHTCAIssuer app setting overrides the built-in value; a missing or
            // empty setting falls back to the literal below.
            var defaultIssuer = System.Configuration.ConfigurationManager.AppSettings["CJEPHTCAIssuer"];
            if (string.IsNullOrEmpty(defaultIssuer))
            {
                // The whole string, including the '|' between two names, is passed unchanged to
                // CF_Issuer_Contains and is also spliced into the client script.
                defaultIssuer = "C=CN, O=CFCA OCA1|C=CN, O=CFCA SM2 OCA1";
            }
            return defaultIssuer;
        }

        /// <summary>
        /// Returns true only when a signing certificate has been assigned; any exception, including
        /// one from the collection being null, yields false with nothing logged.
        /// </summary>
        public bool InitSignCer()
        {
            try
            {
                certX.Quiet = 1;
                certX.CryptoInterface = 3;
                certX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
                // Key-usage filter 0x20 (decimal 32) selects signing certificates; InitEncCer uses
                // 0x10 (decimal 16), and the client script passes the same values as the strings
                // '32' and '16'.
                certX.CF_KeyUsage = 0x20;
                certX.CF_Issuer_Contains = GetIssuer();

                // Load's result picks the path: 0 means nothing matched and gives false, 1 takes
                // the only match without asking, and any other count lets the user choose in a
                // dialog.
                Int32 Result = certX.Load(); ;
                if (Result == 0)
                {
                    return false;
                }
                else if (Result == 1)
                {
                    SignCer = certX.GetAt(0);
                    SignCer.Quiet = 1;
                    return true;
                }
                else
                {
                    // If the dialog yields no certificate, setting Quiet throws and the catch
                    // returns false, while SignCer has already been overwritten.
                    SignCer = certX.SelectCertificateDialog();
                    SignCer.Quiet = 1;
                    return true;
                }
            }
            catch (Exception ex)
            {
                return false;
            }

        }
        /// <summary>
        /// Mirrors InitSignCer with the encryption key-usage filter; because both share certX,
        /// calling this after InitSignCer leaves the collection filtered for encryption.
        /// </summary>
        public bool InitEncCer()
        {
            try
            {
                certX.Quiet = 1;
                certX.CryptoInterface = 3;
                certX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
                certX.CF_KeyUsage = 0x10;
                certX.CF_Issuer_Contains = GetIssuer();

                Int32 Result = certX.Load(); ;
                if (Result == 0)
                {
                    return false;
                }
                else if (Result == 1)
                {
                    EncCer = certX.GetAt(0);
                    EncCer.Quiet = 1;
                    return true;
                }
                else
                {
                    EncCer = certX.SelectCertificateDialog();
                    EncCer.Quiet = 1;
                    return true;
                }
            }
            catch (Exception ex)
            {
                return false;
            }

        }
        #endregion
        #region 密钥操作
        /// <summary>
        /// 签名证书初始化
        /// </summary>
        /// <returns>标识:0：未初始化1：已初始化</returns>
        public override Int32 CertInit(Int32 CertType, String szSignCert, String szEncCert)
        {
            try
            {
                // Short-circuit && means that when the signing load fails, the encryption load is
                // never attempted and 0 is returned.
                if (InitSignCer() && InitEncCer())
                    return 1;
                else
                    return 0;
            }
            catch (Exception ex)
            {
                ShowLog("CJEPHTCA证书初始化异常：" + ex.Message + Environment.NewLine + "CJEPHTCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 获取证书序列号
        /// </summary>
        public override String GetCertSN()
        {
            try
            {

                // Lazy load: when the load fails, SignCer stays null, the next line throws, and
                // the catch returns "".
                if (SignCer == null)
                    InitSignCer();
                return SignCer.SerialNumber;
            }
            catch (Exception ex)
            {
                ShowLog("CJEPHTCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "CJEPHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书的单位名称
        /// </summary>
        /// <returns>证书的单位名称</returns>
        public override String GetCertUnitName()
        {
            try
            {
                if (SignCer == null)
                    InitSignCer();
                // Returns the certificate's friendly name as the unit name; this method logs
                // through WriteLog at error level rather than ShowLog.
                return SignCer.FriendlyName;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "LNNCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "LNNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 有效期
        /// </summary>
        public override String GetCertValidDate()
        {
            try
            {
                if (SignCer == null)
                    InitSignCer();
                // Returned as the toolkit's own string form of the expiry time, with no
                // reformatting.
                return SignCer.NotAfterSystemTime;
            }
            catch (Exception ex)
            {
                ShowLog("CJEPHTCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "CJEPHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取签名证书颁发者信息
        /// </summary>
        public override String GetCertDN(String WhichDN)
        {
            try
            {
                if (SignCer == null)
                    InitSignCer();
                // Returns the issuer of the signing certificate regardless of the WhichDN value
                // passed in.
                return SignCer.Issuer;
            }
            catch (Exception ex)
            {
                ShowLog("CJEPHTCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "CJEPHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }
        /// <summary>
        /// 获取签名证书公钥
        /// </summary>
        public override String GetCertConext()
        {
            try
            {
                if (SignCer == null)
                    InitSignCer();
                // Content is the certificate itself as the toolkit encodes it; DataVerify accepts
                // this same form through CreateCertificateBase64.
                return SignCer.Content;
            }
            catch (Exception ex)
            {
                ShowLog("CJEPHTCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "CJEPHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 数据签名
        /// </summary>
        public override String SignData(String strData, Int16 nDigest)
        {
            try
            {
                if (SignCer == null)
                    InitSignCer();
                // Produces a PKCS#1 signature over strData with the signing certificate's key;
                // DataVerify and the script's VerifyData check signatures in this form.
                return SignCer.PKCS1String(strData);
            }
            catch (Exception ex)
            {
                ShowLog("CJEPHTCA签名异常：" + ex.Message + Environment.NewLine + "CJEPHTCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strData);
                return "";
            }
        }
        /// <summary>
        /// 验签
        /// </summary>
        public override String DataVerify(String strOrgData, String strCer, String StrDs, Int16 nDigest, String strAddress, Int16 intPort, Int16 intSerVerify)
        {
            try
            {
                // Unlike the other methods, this one recreates the collection itself, so
                // verification works without CAInit or after CAClose.
                if (certX == null)
                    certX = new EpCertToolLib.CertificateCollectionX();

                EpCertToolLib.CertificateX verifyCer = certX.CreateCertificateBase64(strCer);
                // The toolkit reports a valid signature as 0, which is mapped to the string "1";
                // any other code, or any exception below, gives "0".
                if (verifyCer.PKCS1Verify(StrDs, strOrgData).ToString() == "0")
                    return "1";
                else
                    return "0";
            }
            catch (Exception ex)
            {
                ShowLog("CJEPHTCA验签异常：" + ex.Message + Environment.NewLine + "CJEPHTCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }
        /// <summary>
        /// No server check is made; the answer is always "0", the same value DataVerify uses for a
        /// failed verification.
        /// </summary>
        public override String DataVerifyOnServer(String OrgDate, String Cer, String Ds)
        {
            return "0";
        }
        /// <summary>
        /// 获取加密证书公钥
        /// </summary>
        public override String GetCertEncrypt()
        {
            try
            {
                if (EncCer == null)
                    InitEncCer();
                return EncCer.Content;
            }
            catch (Exception ex)
            {
                ShowLog("CJEPHTCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "CJEPHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Chooses the certificate by whether strCertPath names an existing file; File.Exists
        /// returns false for a null or empty path, so those go to the key branch.
        /// </summary>
        public override String GetEncryptSK(String strData, String strCertPath)
        {
            String Certbase64, strEnc;

            if (System.IO.File.Exists(strCertPath))
            {
                try
                {
                    ShowLog("\t" + "CJEPHTCA使用软证书加密");
                    Certbase64 = System.IO.File.ReadAllText(strCertPath);
                    // Strips PEM armour and every line break so only Base64 remains; for example
                    // "-----BEGIN CERTIFICATE-----\r\nABCD\r\nEFGH\r\n-----END CERTIFICATE-----"
                    // becomes "ABCDEFGH". Lone \r and \n are removed too, for files with Unix or
                    // old Mac endings.
                    Certbase64 = Certbase64.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                    Certbase64 = Certbase64.Replace("\r", "");
                    Certbase64 = Certbase64.Replace("\n", "");

                    // Uses the shared collection only as a factory for a file certificate, which
                    // does not change SignCer or EncCer.
                    EpCertToolLib.CertificateX fileCer = certX.CreateCertificateBase64(Certbase64);
                    strEnc = fileCer.PublicEncrypt(strData);
                }
                catch (Exception ex)
                {
                    ShowLog("CJEPHTCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "CJEPHTCA错误堆栈为：" + ex.StackTrace);
                    strEnc = "";
                }
            }
            else
            {
                try
                {
                    ShowLog("\t" + "CJEPHTCA使用CA锁加密");
                    // Reloads the encryption certificate on every call; its boolean result is
                    // ignored, so after a failed load an earlier EncCer is still used, or a null
                    // EncCer throws and yields "".
                    InitEncCer();
                    strEnc = EncCer.PublicEncrypt(strData);
                }
                catch (Exception ex)
                {
                    ShowLog("CJEPHTCA读Key加密异常：" + ex.Message + Environment.NewLine + "CJEPHTCA错误堆栈为：" + ex.StackTrace);
                    strEnc = "";
                }
            }
            return strEnc;
        }
        /// <summary>
        /// 解密
        /// </summary>
        public override String GetDecryptSK(String strData)
        {
            try
            {
                // Decryption likewise reloads the key certificate on each call before using its
                // private key, and any failure returns "".
                InitEncCer();
                return EncCer.PrivateDecrypt(strData);
            }
            catch (Exception ex)
            {
                ShowLog("CJEPHTCA数据解密异常：" + ex.Message + Environment.NewLine + "CJEPHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }

        #endregion

        #region 客户端的方法
        /// <summary>
        /// 客户端JS
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            var sbJS = new StringBuilder();
            var defaultIssuer = GetIssuer();
            // Stays empty outside an HTTP request, so GetPin's dialog would then open an empty
            // URL.
            string pwdapage = "";
            if (System.Web.HttpContext.Current != null)
            {
                // TrimEnd('/') turns a root path "/" into "", giving "/pages/pwd.htm?..."; the id
                // parameter is the current millisecond, 0 to 999.
                pwdapage = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id=" + DateTime.Now.Millisecond.ToString() + "&Title=密码输入框&Info=密码:";
            }

            // An empty or missing NORLATRALicenseKey setting is replaced by a fixed literal, so
            // the script always receives some non-empty value here.
            var defaultLicense = System.Configuration.ConfigurationManager.AppSettings["NORLATRALicenseKey"];
            if (string.IsNullOrEmpty(defaultLicense))
            {
                defaultLicense = "YOUR_LICENSE_KEY";
            }

            // Script-wide state: the two key certificates, the older-control certificate, and the
            // device id and PIN cached for DecryptCJ.
            sbJS.AppendLine("var SignCer=null; var EncCer=null;" +
                "var Encrycrtx='';var EncCerold = null;var id = '';var pin = '';");
            // Decodes Base64 in script and returns '' for input whose length is not a multiple of
            // 4 or that has characters outside the alphabet. Each 4 characters give 3 characters;
            // '=' has index 64, so a group ending in one '=' gives two characters and one ending
            // in '==' gives one.
            sbJS.AppendLine("function decode64(input){ " +
                "var keyStr = \"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=\";" +
                "var output = ''; var chr1, chr2, chr3 = ''; var enc1, enc2, enc3, enc4 = ''; var i = 0; if (input.length % 4 != 0) { return ''; }" +
                "var base64test = /[^A-Za-z0-9\\+\\/\\=]/g;" +
                "if (base64test.exec(input)) { return '';}" +
                "do { enc1 = keyStr.indexOf(input.charAt(i++)); enc2 = keyStr.indexOf(input.charAt(i++)); enc3 = keyStr.indexOf(input.charAt(i++)); enc4 = keyStr.indexOf(input.charAt(i++));" +
                "chr1 = (enc1 << 2) | (enc2 >> 4);" +
                "chr2 = ((enc2 & 15) << 4) | (enc3 >> 2);" +
                "chr3 = ((enc3 & 3) << 6) | enc4; " +
                "output = output + String.fromCharCode(chr1); " +
                "if (enc3 != 64) { output += String.fromCharCode(chr2); } if (enc4 != 64) { output += String.fromCharCode(chr3); } chr1 = chr2 = chr3 = '';enc1 = enc2 = enc3 = enc4 = ''; } while (i < input.length); return output;}");
            // Tries CryptoInterface '2' first and retries with '1' only when Load finds nothing; a
            // single match is taken directly, otherwise the selection dialog is used.
            sbJS.AppendLine("function InitEncCerold()" +
                 "{ try{ $$('CertificateCollectionXold').CryptoInterface = '2';$$('CertificateCollectionXold').ProviderModuleName = 'SKF_APP_XS.dll'" +
                 "; $$('CertificateCollectionXold').Quiet = 1; $$('CertificateCollectionXold').CF_KeyUsage = 0x10; var rtn = $$('CertificateCollectionXold').Load();" +
                 "if(rtn == 0)" +
                 "{$$('CertificateCollectionXold').CryptoInterface = '1';$$('CertificateCollectionXold').ProviderModuleName = 'SKF_APP_XS.dll'; $$('CertificateCollectionXold').Quiet = 1; $$('CertificateCollectionXold').CF_KeyUsage = 0x10; " +
                 " rtn = $$('CertificateCollectionXold').Load();}if(rtn == 1){ EncCerold = $$('CertificateCollectionXold').GetAt(0);} else{ EncCerold = $$('CertificateCollectionXold').SelectCertificateDialog();}}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");
            // Client copy of the server loader with the same filters, but here a Load result of 0
            // also goes to the dialog instead of failing. Issuer text is placed inside single
            // quotes, so configured values must not contain an apostrophe.
            sbJS.AppendLine("function InitSignCer(){ try{ $$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; $$('CertificateCollectionX').CF_KeyUsage = '32';$$('CertificateCollectionX').CF_Issuer_Contains = '" + defaultIssuer + "';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);} else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}if(SignCer!=null)SignCer.Quiet = 1;}catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
            sbJS.AppendLine("function InitEncCer(){ try{ $$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; $$('CertificateCollectionX').CF_KeyUsage = '16';$$('CertificateCollectionX').CF_Issuer_Contains = '" + defaultIssuer + "';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{ EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}if(EncCer!=null)EncCer.Quiet = 1;}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");
            // InitClientCert must run before the accessors below, which read SignCer and EncCer
            // directly and report a missing certificate only through their catch.
            sbJS.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ InitSignCer(); InitEncCer(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            sbJS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ var rtn = SignCer.SerialNumber; $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            sbJS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ var cn = SignCer.FriendlyName; $$('[PID]CN').value=cn; return cn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            sbJS.AppendLine("EpCaObj.prototype.SignCert = function () { try{ var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            sbJS.AppendLine("EpCaObj.prototype.EncCert = function () { try{ var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            sbJS.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn = $$('DeviceAx').Alvorio_GetDevSN(0); $$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            sbJS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            sbJS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // The license key is applied only when it is neither 'null' nor ''; if applying it or
            // reading the seal throws, ReadSealInfo is retried once without the license step.
            sbJS.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{var rtn = ''; var licensekey = '" + defaultLicense + "';try{if(licensekey!='null' && licensekey!='') $$('JSAx').XSAddAboutLicense('" + defaultLicense + "');rtn = $$('JSAx').ReadSealInfo();}catch(ex){ rtn = $$('JSAx').ReadSealInfo();}var rtn= $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            sbJS.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ $$('[PID]OrgData').value=OrgData; var rtn = SignCer.PKCS1String(OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Empty certificate or signature text returns false at once; otherwise it uses the
            // same convention as the server, where 0 from PKCS1Verify means valid.
            sbJS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ if(SingCerInfo==''||SinInfo=='') return false;var VerCer = $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo);if(VerCer == null) return false; return VerCer.PKCS1Verify(SinInfo, OrgData)== 0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
            sbJS.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ InitEncCer(); return EncCer.PublicEncrypt(OrgData); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            // Decryption falls back in order: key private decrypt first; if that yields '', an
            // issuer containing 'SM2' routes to DecryptCJ and any other issuer to DecryptALT.
            sbJS.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData){try{ var rtn = '';if (JiaMiData == '')return '';InitEncCer(); rtn = EncCer.PrivateDecrypt(JiaMiData);if(rtn==''&&EncCer.Issuer.indexOf('SM2')!= -1){rtn =DecryptCJ(JiaMiData);}else if(rtn==''){rtn = DecryptALT(JiaMiData);}return rtn; }catch(ex) { ThrowEx('解密过程出现异常');}}");
            sbJS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(28, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            sbJS.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return SignCer.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // The PIN is cached per device: the first call records ID(), and a later call that
            // sees a different device id clears pin so GetPin prompts again. An opened envelope is
            // Base64-decoded before it is returned.
            sbJS.AppendLine("function DecryptCJ(JiaMiData) { "
                + "try{ if(JiaMiData =='') return '';var rtn = '';InitEncCerold();if(id ==''){id =ID(); }if(ID()!=id){pin = '';id = ID();}"
                + "if(GetPin()){EncCerold.UserPIN = pin; rtn = EncCerold.EnvOpen(JiaMiData); "
                + "if(rtn !==''){rtn = decode64(rtn); return rtn;}}return '';} catch(ex){ThrowEx('解密过程出现异常');}}");


            // Prompts only while no PIN is cached; a cancelled dialog (undefined) gives false, and
            // a PIN is stored only when VerifyUserPin returns 0. Otherwise the cache is cleared
            // and the alert differs for empty versus wrong input.
            sbJS.AppendLine("function GetPin() { "
                + "if(pin == ''){"
                + "var pwd=window.showModalDialog('" + pwdapage + "', null, 'dialogHeight:50px;dialogWidth:100px;edge:raised;center:Yes;help:No;unadorned:no;status:no;resizable:no;center:yes');if(pwd==undefined){"
                + "return false;} "
                + " var flag = $$('CertificateCollectionXold').VerifyUserPin(pwd);"
                + "if(flag==0){ "
                + "pin = pwd; return true;}else{pin ='';"
                + "if(pwd==''){"
                + "alert('Ukey密码不能为空！');}else{alert('Ukey密码输入错误！');}return false;}}return true; }");
            // Device id comes from the same DeviceAx call that DeviceNum uses, so the PIN cache
            // follows the physical key.
            sbJS.AppendLine("function ID() {try{ var rtn = $$('DeviceAx').Alvorio_GetDevSN(0);return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

            sbJS.AppendLine("function DecryptALT(JiaMiData) {try{ return $$('DeCryptOCX').GetDeCryptSK(JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            return sbJS;
        }
        /// <summary>
        /// 客户端OBJ
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sbObj = new StringBuilder();
            // Zero-size objects whose ids match the $$('...') names used in the EpClientJS script;
            // an id changed here must be changed there too.
            sbObj.AppendLine("<object classid='CLSID:CC2C2666-0F13-4B0D-A24C-CD1BD96163EB' width='0' height='0' id='CertificateCollectionX'></object>");
            sbObj.AppendLine("<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");
            sbObj.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='JSAx' ></object>");
            sbObj.AppendLine("<object classid='clsid:68210AC9-5DD1-45E1-AAC8-631FCB55456F' width='0' height='0' id='CertificateCollectionXold'></object>");
            sbObj.AppendLine("<object classid='clsid:701E42AC-2274-4703-8CE4-68D74C61315C' height='0' width='0' id='DeCryptOCX'  ></object>");
            return sbObj;
        }
        /// <summary>
        /// 客户端JSOBJ
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sbJS4JS = new StringBuilder();
            return sbJS4JS;
        }

        /// <summary>
        /// 获取客户端的名称
        /// </summary>
        public override String EpClientAxdName()
        {
            return "";
        }
        /// <summary>
        /// 进行规则验证时传到规则里的证书类型
        /// </summary>
        public override String ZhengShuType()
        {
            return "2";
        }
        #endregion

        #region 获取计算机唯一标识
        /// <summary>
        /// 校验UKey密码
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            // The control is hosted in a hidden Form, and the BeginInit, Controls.Add, EndInit
            // order is what lets the ActiveX wrapper create its underlying control before
            // CheckUserPin is called.
            AxIWEBOALib.AxDocEdit axd = null;
            System.Windows.Forms.Form pForm = null;
            try
            {
                axd = new AxIWEBOALib.AxDocEdit();
                axd.BeginInit();
                pForm = new System.Windows.Forms.Form();
                pForm.Controls.Add(axd);
                axd.EndInit();
                // The control's result is returned unchanged, so 1 and every other code reach the
                // caller; only an exception produces 2.
                var result = axd.CheckUserPin(100, strPwd, ""); ;
                if (result == 1)
                    return 1;
                else
                    return result;

            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "CJEPHTCA驱动获取硬件介质号异常：" + e.Message + Environment.NewLine + "CJEPHTCA错误堆栈为：" + e.StackTrace);
                return 2;
            }
            finally
            {
                // Runs on both success and failure, so the form and the control are released even
                // when the PIN check throws.
                if (pForm != null) pForm.Close();
                if (axd != null) axd.Dispose();
            }
        }
        /// <summary>
        /// 获取硬件介质号
        /// </summary>
        public override String GetDeviceNum()
        {
            try
            {
                // Creates a fresh COM object on each call and returns its device serial for index
                // 0 as text; any failure is logged and gives "".
                return new HSICCERTXLib.CertX().Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "CJEPHTCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "CJEPHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {

            }
        }
        /// <summary>
        /// 获取硬件介质号
        /// </summary>
        public override String GetDeviceNumWithLic(string lic)
        {
            try
            {
                // Same lookup as GetDeviceNum; the lic argument plays no part in the result.
                return new HSICCERTXLib.CertX().Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "CJEPHTCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "CJEPHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {

            }
        }
        #endregion

        #region 证书识读信息
        public override int GetCerType()
        {
            return 1;
        }
        #endregion

        #region 签章管理系统二期的新增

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
        public override bool NeedRootCheck()
        {
            return false;
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // Builds a new dictionary on each call, so callers may change it freely; the three
            // keys are distinct, so the Add calls cannot throw for duplicates.
            Dictionary<string, string> signInfo = new Dictionary<string, string>();
            signInfo.Add("数据原文", "MQ==");
            // The certificate value is Base64 text that is returned as-is, without being parsed or
            // checked here.
            signInfo.Add("数据公钥", "MIID/zCCA6OgAwIBAgIIaeMAIwAL564wDAYIKoEcz1UBg3UFADB2MQswCQYDVQQGEwJDTjEOMAwGA1UECAwFQW5IdWkxDjAMBgNVBAcMBUhlRmVpMSYwJAYDVQQKDB1Bbkh1aSBDZXJ0aWZpY2F0aW9uIEF1dGhvcml0eTENMAsGA1UECwwEQUhDQTEQMA4GA1UEAwwHQUhDQVNNMjAeFw0xODAzMjExNjAwMDBaFw0xOTAzMjExNTU5NTlaMG0xCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnlronlvr3nnIExEjAQBgNVBAcMCem7hOWxseW4gjENMAsGA1UECgwEYWhjYTEMMAoGA1UECwwDMjQ5MRkwFwYDVQQDDBB0ZXN0MjAxODAzMjItMDA3MFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEhUjCLdQhnCHHJKoYcAtcskpCOftAwrzUxArGDFN8Xy/e7jDxlmnqN6fCPIKcY+RrynrWRmX+W86bxhA8AGdXWKOCAiAwggIcMAwGA1UdEwQFMAMBAQAwHQYDVR0lBBYwFAYIKwYBBQUHAwIGCCsGAQUFBwMEMAsGA1UdDwQEAwIAwDAfBgNVHSMEGDAWgBRGmbxhYuK6U6kMiNLNXZbAyDC6zzCBygYDVR0fBIHCMIG/MIG8oIG5oIG2hoGObGRhcDovL2xkYXAuYWhlY2EuY246Mzg5L0NOPUFIQ0FTTTIsQ049QUhDQVNNMiwgT1U9Q1JMRGlzdHJpYnV0ZVBvaW50cywgbz1haGNhP2NlcnRpZmljYXRlUmV2b2NhdGlvbkxpc3Q/YmFzZT9vYmplY3RjbGFzcz1jUkxEaXN0cmlidXRpb25Qb2ludIYjaHR0cDovL3d3dy5haGVjYS5jbi9jcmwvQUhDQVNNMi5jcmwwgdIGCCsGAQUFBwEBBIHFMIHCMIGLBggrBgEFBQcwAoZ/bGRhcDovL2xkYXAuYWhlY2EuY246Mzg5L0NOPUFIQ0FTTTIsQ049QUhDQVNNMiwgT1U9Y0FDZXJ0aWZpY2F0ZXMsIG89YWhjYT9jQUNlcnRpZmljYXRlP2Jhc2U/b2JqZWN0Q2xhc3M9Y2VydGlmaWNhdGlvbkF1dGhvcml0eTAyBggrBgEFBQcwAoYmaHR0cDovL3d3dy5haGVjYS5jbi9jYWNlcnQvQUhDQVNNMi5jZXIwHQYDVR0OBBYEFA7vTF0heBg6AyYEzMMmESNSbGcsMAwGCCqBHM9VAYN1BQADSAAwRQIhAOevCSqx47MiaBxrkwMK+0BUwRg81eOICjAv9X2XqRenAiArH5viSYYLt36420Z7D6k+yzyhrjWFMKlKB9rUx0pS4g==");
            signInfo.Add("数据签名值", "MEQCIFSov5WuanmGeQUNUCvpNll/bDzWe9xHcHY89jMmAHnvAiBlbK7V8i25nSUf+GxOIvEuB+/SPVN0Q7FPfx2T6Ty93Q==");
            return signInfo;
        }

        #endregion
    }
}
#endregion
