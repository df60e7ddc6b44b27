/*
 * Wraps a USB-key certificate driver behind the CommonCA contract, covering signing, verifying,
 * encrypting, decrypting, reading certificate fields and device details, and building the
 * browser-side script and object tags. CAInit creates the one certificate collection shared by
 * both loaders, so it must run before InitSignCer or InitEncCer can succeed. Each loader sets its
 * filters on that collection, loads it, and caches the chosen certificate in SignCer or EncCer.
 * The field getters load the signing certificate lazily on first use. Failures are logged and
 * turned into empty strings or 0 rather than exceptions. EpClientJS and EpClientObj emit the same
 * key workflow for the browser.
 */
using AxIWEBOALib;
using CertificateLib;
using EpCertToolLib;
using HSICCERTXLib;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Text;
using System.Windows.Forms;
namespace NorvoBex.SCZRZYCA
{
    class SCZRZYCAImp : CommonCA
    {
        /// <summary>
        /// GetProgID returns this two-element array as is.
        /// </summary>
        private string[] ProgIDS = { "", "" };
        #region 全局变量
        /// <summary>
        /// Signing certificate cached by InitSignCer and read by the field getters and SignData; it
        /// stays null until a load picks one, and CAClose clears it.
        /// </summary>
        private EpCertToolLib.CertificateX SignCer = null;
        /// <summary>
        /// Encryption certificate cached by InitEncCer; GetEncryptSK, GetDecryptSK and GetCertSKID
        /// reload it on every call rather than reuse it.
        /// </summary>
        private EpCertToolLib.CertificateX EncCer = null;
        /// <summary>
        /// Collection shared by both loaders and by verification; any filters set on it last only
        /// until the next loader call overwrites them.
        /// </summary>
        private EpCertToolLib.CertificateCollectionX certX = null;
        private CertificateLib.CertificateXClass EncCer2 = null;
        private CertificateLib.CertificateCollectionXClass CertificateCollectionO = null;

        #endregion
        public override int CAType()
        {
            return 365;
        }
        /// <summary>
        /// The CAType argument is not read; success is just whether the COM collection can be
        /// created, returning 1, or 0 after logging.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                certX = new EpCertToolLib.CertificateCollectionXClass();
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("SCZRZYCA驱动初始化异常：" + ex.Message + Environment.NewLine + "SCZRZYCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
            finally
            {
            }
        }
        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        public override void CAClose()
        {
            // Clearing certX means a later InitSignCer or InitEncCer hits a null reference, which
            // its catch turns into false, until CAInit runs again; the verify methods recreate
            // certX themselves.
            certX = null;
            SignCer = null;
            EncCer = null;
        }
        /// <summary>
        /// Reads the issuer filter from the SCZRZYCAIssuer app setting and falls back to a built-in
        /// DN when the setting is missing or empty; the value is used as a substring filter, not an
        /// exact match.
        /// </summary>
        public override string GetIssuer()
        {
            string Issuer = System.Configuration.ConfigurationManager.AppSettings["SCZRZYCAIssuer"];
            if (string.IsNullOrEmpty(Issuer))
            {
                Issuer = "C=CN,S=Chongqing,O=East-Zhongxun Certificate Authority Center CO.LTD,CN=East-Zhongxun CA";
            }
            return Issuer;
        }
        /// <summary>
        /// Loads the key's certificates through the shared collection and caches one as SignCer,
        /// returning false if none match or anything throws.
        /// </summary>
        public bool InitSignCer()
        {
            try
            {
                // Quiet and the provider settings are set again on every call because InitEncCer
                // writes to the same collection object.
                certX.Quiet = 1;
                certX.CryptoInterface = 3;
                certX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";

                // 设置筛选条件
                certX.CF_KeyUsage = 32;
                certX.CF_Issuer_Contains = GetIssuer();

                // Load returns the match count as handled here: 0 means no certificate, 1 takes
                // the only one without asking, and any other value opens the driver's selection
                // dialog.
                int r = certX.Load();
                if (r == 0)
                {
                    return false;
                }
                else if (r == 1)
                {
                    SignCer = certX.GetAt(0);
                    SignCer.Quiet = 1;
                    return true;
                }
                else
                {
                    SignCer = certX.SelectCertificateDialog();
                    SignCer.Quiet = 1;
                    return true;
                }
            }
            catch (Exception ex)
            {
                // A false return leaves SignCer as it was, so the getters that call this and then
                // read SignCer end up in their own catch and return an empty string.
                return false;
            }
        }
        /// <summary>
        /// Same steps as InitSignCer but with the encryption key-usage value, caching the result as
        /// EncCer.
        /// </summary>
        public bool InitEncCer()
        {
            try
            {
                certX.Quiet = 1;
                certX.CryptoInterface = 3;
                certX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";

                // 设置筛选条件
                certX.CF_KeyUsage = 16;
                certX.CF_Issuer_Contains = GetIssuer();
                int r = certX.Load();
                if (r == 0)
                {
                    return false;
                }
                else if (r == 1)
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
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Both certificate arguments and CertType are ignored; &amp;&amp; means the encryption
        /// certificate is not loaded at all when the signing load fails, and either failure gives
        /// 0.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                if (InitSignCer() && InitEncCer())
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                ShowLog("SCZRZYCA证书初始化异常：" + ex.Message + Environment.NewLine + "SCZRZYCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// Each getter below follows the same pattern: load SignCer only when it is still null,
        /// read one property, and log and return "" if the load failed or the read throws.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                return SignCer.SerialNumber;
            }
            catch (Exception ex)
            {
                ShowLog("SCZRZYCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "SCZRZYCA错误堆栈为：" + ex.StackTrace);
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
                return SignCer.FriendlyName;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCZRZYCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "SCZRZYCA错误堆栈为：" + ex.StackTrace);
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
                ShowLog("SCZRZYCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "SCZRZYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Returns the signing certificate's issuer whatever WhichDN holds.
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
                ShowLog("SCZRZYCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "SCZRZYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Gets the base64 content through GetCertConext, which may load SignCer, then hands its
        /// UTF-8 bytes to X509Certificate2 to read the subject; an empty content string makes the
        /// constructor throw, so the result is "".
        /// </summary>
        public override string GetCertSubject()
        {
            try
            {
                System.Security.Cryptography.X509Certificates.X509Certificate2 tmpcert = new
                    System.Security.Cryptography.X509Certificates.X509Certificate2(System.Text.Encoding.UTF8.GetBytes(GetCertConext()));
                return tmpcert.Subject.ToString();
            }
            catch (Exception ex)
            {
                ShowLog("SCZRZYCA证书获取证书使用者异常：" + ex.Message + Environment.NewLine + "SCZRZYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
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
                ShowLog("SCZRZYCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "SCZRZYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// nDigest is not read; the driver's PKCS1String makes the signature. The log on failure
        /// includes the original data.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                string ds = SignCer.PKCS1String(strData);
                return ds;
            }
            catch (Exception ex)
            {
                ShowLog("SCZRZYCA签名异常：" + ex.Message + Environment.NewLine + "SCZRZYCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strData);
                return "";
            }
        }
        /// <summary>
        /// Builds a certificate from the base64 strCer and checks StrDs against strOrgData; a
        /// PKCS1Verify result of 0 maps to "1", anything else or an exception to "0". The address,
        /// port and server-verify arguments are not read.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Recreated here so verification still works after CAClose or without CAInit.
                if (certX == null)
                {
                    certX = new EpCertToolLib.CertificateCollectionXClass();
                }
                EpCertToolLib.CertificateX verifyCer = (EpCertToolLib.CertificateX)certX.CreateCertificateBase64(strCer);
                int result = verifyCer.PKCS1Verify(StrDs, strOrgData);
                if (result.ToString() == "0")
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
                ShowLog("SCZRZYCA验签异常：" + ex.Message + Environment.NewLine + "SCZRZYCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }
        /// <summary>
        /// Same check as DataVerify but with the opposite string mapping: a PKCS1Verify result of 0
        /// returns "0", any other result returns "1", and an exception also returns "1". Callers
        /// must read these codes with that mapping.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                if (certX == null)
                {
                    certX = new EpCertToolLib.CertificateCollectionXClass();
                }
                EpCertToolLib.CertificateX verifyCer = (EpCertToolLib.CertificateX)certX.CreateCertificateBase64(Cer);
                int result = verifyCer.PKCS1Verify(Ds, OrgDate);
                if (result.ToString() == "0")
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
                ShowLog("SCZRZYCA验签异常：" + ex.Message + Environment.NewLine + "SCZRZYCA错误堆栈为：" + ex.StackTrace + "验签原文：" + OrgDate + "验签签名证书公钥：" + Cer + "验签签名值：" + Ds);
                return "1";
            }
        }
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
                ShowLog("SCZRZYCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "SCZRZYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Chooses between a certificate file and the key: if strCertPath names an existing file
        /// its certificate is used, otherwise the key's encryption certificate is reloaded. Either
        /// path returns "" on failure.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string _encStr = null;
            if (System.IO.File.Exists(strCertPath))
            {
                try
                {
                    ShowLog("\tSCZRZYCA使用软证书加密");

                    string EncCert = System.IO.File.ReadAllText(strCertPath);
                    // Strips the PEM armor lines and every line break to leave one base64 string;
                    // a file holding "-----BEGIN CERTIFICATE-----\r\nMIIB\r\nAQ==\r\n-----END
                    // CERTIFICATE-----" becomes "MIIBAQ==".
                    EncCert = EncCert.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                    EncCert = EncCert.Replace("\r", "");
                    EncCert = EncCert.Replace("\n", "");

                    // Uses the shared certX without a null check, so before CAInit or after
                    // CAClose this throws and the catch returns "".
                    EpCertToolLib.CertificateX fileCer = (EpCertToolLib.CertificateX)certX.CreateCertificateBase64(EncCert);
                    _encStr = fileCer.PublicEncrypt(strData);
                }
                catch (Exception ex)
                {
                    ShowLog("SCZRZYCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "SCZRZYCA错误堆栈为：" + ex.StackTrace);
                    _encStr = "";
                }
            }
            else
            {
                try
                {
                    ShowLog("\tSCZRZYCA使用CA锁加密");
                    // Reloads every time, so with several matching certificates the user may see
                    // the selection dialog on each encryption.
                    InitEncCer();
                    _encStr = EncCer.PublicEncrypt(strData);
                }
                catch (Exception ex)
                {
                    ShowLog("SCZRZYCA读Key加密异常：" + ex.Message + Environment.NewLine + "SCZRZYCA错误堆栈为：" + ex.StackTrace);
                    _encStr = "";
                }
            }

            return _encStr;
        }
        /// <summary>
        /// Always reloads the encryption certificate before decrypting with its private key on the
        /// device; if the load fails, EncCer keeps its earlier value, or stays null and the catch
        /// returns "".
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                InitEncCer();
                string decStr = EncCer.PrivateDecrypt(strData);
                return decStr;
            }
            catch (Exception ex)
            {
                ShowLog("SCZRZYCA数据解密异常：" + ex.Message + Environment.NewLine + "SCZRZYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Produces browser script that repeats the server-side loaders and operations against
        /// client-side COM objects found through $$ by the ids that EpClientObj emits. The issuer
        /// and license key are placed inside single-quoted JavaScript literals, so a value with a
        /// quote would break the script. [PID] tokens are emitted as literal text.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder JsScript = new StringBuilder();
            string Issuer = GetIssuer();
            // License key comes from the ELRETRALicenseKey setting, with a fixed fallback when
            // that is missing or empty.
            string YunNanLk = System.Configuration.ConfigurationManager.AppSettings["ELRETRALicenseKey"];
            if (string.IsNullOrEmpty(YunNanLk))
            {
                YunNanLk = "|LICENSE_KEY_PLACEHOLDER";
            }
            JsScript.AppendLine("var SignCer=null; var EncCer=null;var Encrycrtx='';var OldEncCer=null;");
            // Script-side base64 decoder that returns '' for input whose length is not a multiple
            // of 4 or that holds characters outside the base64 alphabet.
            JsScript.AppendLine("function decode64(input){ var keyStr = \"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=\"; var output = ''; var chr1, chr2, chr3 = ''; var enc1, enc2, enc3, enc4 = ''; var i = 0; if (input.length % 4 != 0) { return ''; } var base64test = /[^A-Za-z0-9\\+\\/\\=]/g; if (base64test.exec(input)) { return '';} do { enc1 = keyStr.indexOf(input.charAt(i++)); enc2 = keyStr.indexOf(input.charAt(i++)); enc3 = keyStr.indexOf(input.charAt(i++)); enc4 = keyStr.indexOf(input.charAt(i++)); chr1 = (enc1 << 2) | (enc2 >> 4); chr2 = ((enc2 & 15) << 4) | (enc3 >> 2); chr3 = ((enc3 & 3) << 6) | enc4;  output = output + String.fromCharCode(chr1);  if (enc3 != 64) { output += String.fromCharCode(chr2); } if (enc4 != 64) { output += String.fromCharCode(chr3); } chr1 = chr2 = chr3 = '';enc1 = enc2 = enc3 = enc4 = ''; } while (i < input.length); return output;}");
            // The script loaders mirror InitSignCer and InitEncCer: the same filters, GetAt(0)
            // when Load returns 1, and the dialog for any other result, including 0, so the dialog
            // also opens when nothing matched.
            JsScript.AppendLine("function InitSignCer(){ try{ $$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; $$('CertificateCollectionX').CF_KeyUsage = '32';$$('CertificateCollectionX').CF_Issuer_Contains = '" + Issuer + "';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);} else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}if(SignCer!=null)SignCer.Quiet = 1;}catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
            JsScript.AppendLine("function InitEncCer(){ try{ $$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; $$('CertificateCollectionX').CF_KeyUsage = '16';$$('CertificateCollectionX').CF_Issuer_Contains = '" + Issuer + "';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{ EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}if(EncCer!=null)EncCer.Quiet = 1;}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");

            // Loads both certificates in order; the remaining prototype methods read the SignCer
            // and EncCer globals, so InitClientCert has to run before them.
            JsScript.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ InitSignCer(); InitEncCer(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            JsScript.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ var rtn = SignCer.SerialNumber; $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            JsScript.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ var cn = SignCer.FriendlyName;$$('[PID]CN').value=cn; return cn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            JsScript.AppendLine("EpCaObj.prototype.SignCert = function () { try{ var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            JsScript.AppendLine("EpCaObj.prototype.EncCert = function () { try{ var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            JsScript.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn = $$('DeviceAx').Alvorio_GetDevSN(0); $$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            JsScript.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            JsScript.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            JsScript.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {"
                + "try{ var licensekey = '" + YunNanLk + "';"
                + "if(licensekey!='null' && licensekey!='') var rtn = $$('EpAx').ReadImgData(0,licensekey); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            JsScript.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ $$('[PID]OrgData').value=OrgData; var rtn = SignCer.PKCS1String(OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Returns false before touching the key when either input is empty, and true only when
            // PKCS1Verify returns 0, the same rule DataVerify uses.
            JsScript.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ if(SingCerInfo==''||SinInfo=='') return false;var VerCer = $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo);if(VerCer == null) return false; return VerCer.PKCS1Verify(SinInfo, OrgData)== 0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
            JsScript.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ InitEncCer(); return EncCer.PublicEncrypt(OrgData); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            JsScript.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData){try{ if (JiaMiData == '')return '';InitEncCer(); var rtn = EncCer.PrivateDecrypt(JiaMiData); return rtn; }catch(ex) { ThrowEx('解密过程出现异常');}}");
            JsScript.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(28, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            JsScript.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return SignCer.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");

            return JsScript;
        }
        public override StringBuilder EpClientObj()
        {
            StringBuilder JsTags = new StringBuilder();
            // Zero-size object tags for the COM controls; the script looks up
            // CertificateCollectionX, DeviceAx and EpAx by these ids, so the ids and the script
            // must change together.
            JsTags.AppendLine("<object classid='CLSID:CC2C2666-0F13-4B0D-A24C-CD1BD96163EB' width='0' height='0' id='CertificateCollectionX'></object>");
            JsTags.AppendLine("<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");
            JsTags.AppendLine("<object classid='clsid:F32F809F-EFD4-4AE2-962F-758F775D9FA3' height='0' width='0' id='EpAx' ></object>");
            JsTags.AppendLine("<object classid='clsid:F6DC3803-99DF-4B17-B256-65848D61F723' height='0' width='0' id='EpAxHT' ></object>");
            return JsTags;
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
        /// Hosts the ActiveX control on a hidden Form and runs BeginInit/EndInit so the wrapper is
        /// sited and initialized before CheckUserPin is called on it.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            AxDocEdit m_docEdit = null;
            Form wForm = null;

            try
            {
                m_docEdit = new AxDocEdit();
                wForm = new Form();
                ((System.ComponentModel.ISupportInitialize)(m_docEdit)).BeginInit();
                wForm.Controls.Add(m_docEdit);
                ((System.ComponentModel.ISupportInitialize)(m_docEdit)).EndInit();
                // The driver's code is passed through unchanged, 1 included; 2 is returned only
                // when an exception is caught.
                int i = m_docEdit.CheckUserPin(100, strPwd, "");
                if (i == 1)
                {
                    return 1;
                }
                else
                {
                    return i;
                }

            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCZRZYCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "SCZRZYCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
            finally
            {
                // Runs on every path and releases both the form and the control, so each PIN check
                // creates and tears down its own COM instance.
                if (wForm != null)
                    wForm.Close();
                if (m_docEdit != null)
                    m_docEdit.Dispose();

            }

        }
        /// <summary>
        /// A new driver object is created on every call and asked for the serial of device index 0;
        /// a failure is logged and returns "".
        /// </summary>
        public override string GetDeviceNum()
        {
            try
            {
                return new HSICCERTXLib.CertXClass().Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCZRZYCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "SCZRZYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {
            }
        }
        /// <summary>
        /// The lic argument is not read; this gives the same result as GetDeviceNum.
        /// </summary>
        public override string GetDeviceNumWithLic(string lic)
        {
            try
            {
                return new HSICCERTXLib.CertXClass().Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCZRZYCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "SCZRZYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {
            }
        }
        /// <summary>
        /// Same per-call driver object as GetDeviceNum, asking device index 0 for its maker.
        /// </summary>
        public override string GetDevCompany()
        {
            try
            {
                return new HSICCERTXLib.CertXClass().Alvorio_GetDevCompany(0).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCZRZYCA驱动获取介质厂商异常：" + ex.Message + Environment.NewLine + "SCZRZYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {
            }

        }
        /// <summary>
        /// The capability answers from here to NeedRootCheck are fixed values that do not depend on
        /// the key or on any loaded certificate.
        /// </summary>
        public override int GetCerType()
        {
            return 1;
        }
        public override string CheckCert()
        {
            return "1";
        }
        public override bool NeedRootCheck()
        {
            return false;
        }
        /// <summary>
        /// Returns a fixed set of base64 sample values for the original data, the signing
        /// certificate and the signature value, under the keys that callers look up.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> tmpSignBase64 = new Dictionary<string, string>();
            tmpSignBase64.Add("数据原文", "MQ==");
            tmpSignBase64.Add("数据公钥", "MIID/zCCA6OgAwIBAgIIaeMAIwAL564wDAYIKoEcz1UBg3UFADB2MQswCQYDVQQGEwJDTjEOMAwGA1UECAwFQW5IdWkxDjAMBgNVBAcMBUhlRmVpMSYwJAYDVQQKDB1Bbkh1aSBDZXJ0aWZpY2F0aW9uIEF1dGhvcml0eTENMAsGA1UECwwEQUhDQTEQMA4GA1UEAwwHQUhDQVNNMjAeFw0xODAzMjExNjAwMDBaFw0xOTAzMjExNTU5NTlaMG0xCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnlronlvr3nnIExEjAQBgNVBAcMCem7hOWxseW4gjENMAsGA1UECgwEYWhjYTEMMAoGA1UECwwDMjQ5MRkwFwYDVQQDDBB0ZXN0MjAxODAzMjItMDA3MFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEhUjCLdQhnCHHJKoYcAtcskpCOftAwrzUxArGDFN8Xy/e7jDxlmnqN6fCPIKcY+RrynrWRmX+W86bxhA8AGdXWKOCAiAwggIcMAwGA1UdEwQFMAMBAQAwHQYDVR0lBBYwFAYIKwYBBQUHAwIGCCsGAQUFBwMEMAsGA1UdDwQEAwIAwDAfBgNVHSMEGDAWgBRGmbxhYuK6U6kMiNLNXZbAyDC6zzCBygYDVR0fBIHCMIG/MIG8oIG5oIG2hoGObGRhcDovL2xkYXAuYWhlY2EuY246Mzg5L0NOPUFIQ0FTTTIsQ049QUhDQVNNMiwgT1U9Q1JMRGlzdHJpYnV0ZVBvaW50cywgbz1haGNhP2NlcnRpZmljYXRlUmV2b2NhdGlvbkxpc3Q/YmFzZT9vYmplY3RjbGFzcz1jUkxEaXN0cmlidXRpb25Qb2ludIYjaHR0cDovL3d3dy5haGVjYS5jbi9jcmwvQUhDQVNNMi5jcmwwgdIGCCsGAQUFBwEBBIHFMIHCMIGLBggrBgEFBQcwAoZ/bGRhcDovL2xkYXAuYWhlY2EuY246Mzg5L0NOPUFIQ0FTTTIsQ049QUhDQVNNMiwgT1U9Y0FDZXJ0aWZpY2F0ZXMsIG89YWhjYT9jQUNlcnRpZmljYXRlP2Jhc2U/b2JqZWN0Q2xhc3M9Y2VydGlmaWNhdGlvbkF1dGhvcml0eTAyBggrBgEFBQcwAoYmaHR0cDovL3d3dy5haGVjYS5jbi9jYWNlcnQvQUhDQVNNMi5jZXIwHQYDVR0OBBYEFA7vTF0heBg6AyYEzMMmESNSbGcsMAwGCCqBHM9VAYN1BQADSAAwRQIhAOevCSqx47MiaBxrkwMK+0BUwRg81eOICjAv9X2XqRenAiArH5viSYYLt36420Z7D6k+yzyhrjWFMKlKB9rUx0pS4g==");
            tmpSignBase64.Add("数据签名值", "MEQCIFSov5WuanmGeQUNUCvpNll/bDzWe9xHcHY89jMmAHnvAiBlbK7V8i25nSUf+GxOIvEuB+/SPVN0Q7FPfx2T6Ty93Q==");
            return tmpSignBase64;
        }
        /// <summary>
        /// Reloads the encryption certificate and returns "" only when EncCer is still null
        /// afterwards; unlike the other methods, any exception thrown while reading the key ID is
        /// not caught here.
        /// </summary>
        public override string GetCertSKID()
        {
            InitEncCer();
            return EncCer == null ? "" : EncCer.CertSubjectKeyID;
        }
    }
}
