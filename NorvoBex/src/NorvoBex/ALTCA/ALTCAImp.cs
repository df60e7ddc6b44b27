/*
 * Wraps a COM certificate-collection library and a hardware key behind the CommonCA driver
 * interface. It picks a signing certificate and an encryption certificate from the key, and uses
 * them to sign, verify, encrypt and decrypt strings and to read certificate and device details. It
 * also builds the browser script and object tags that do the same work on the client. The shared
 * collection in certX is created by CAInit, then reconfigured and reloaded by InitSignCer and
 * InitEncCer, which store their choices in SignCer and EncCer. Most getters load the signing
 * certificate lazily, but decryption, key-based encryption and GetCertSKID reload the encryption
 * certificate on every call. Failures are caught and written through ShowLog or WriteLog, and
 * callers get "", "0", false or a fixed code instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AxIWEBOALib;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.IO;
using NorvoBex.ALTCA;
using HSICCERTXLib;
using System.Runtime.InteropServices;

namespace NorvoBex.ALTCA
{
    /// <summary>
    /// The two certificate fields stay null until an Init call succeeds, and CAClose clears them
    /// again, which makes the lazy getters reload on next use.
    /// </summary>
    class ALTCAImp : CommonCA
    {
        /// <summary>
        /// GetProgID returns this array as-is; both entries are empty strings.
        /// </summary>
        private String[] ProgIDS = { "", "" };
        /// <summary>
        /// Set by InitSignCer after a load with the signing key-usage filter. It is read by the
        /// serial, name, validity, issuer, content and signing methods.
        /// </summary>
        private EpCertToolLib.CertificateX SignCer = null;
        /// <summary>
        /// Set by InitEncCer after a load with the encryption filter. InitEncCer assigns it only on
        /// success, so a failed reload leaves the previous certificate in place.
        /// </summary>
        private EpCertToolLib.CertificateX EncCer = null;
        /// <summary>
        /// The single collection object shared by both Init methods and by the verify and
        /// file-encrypt paths. Each Init call overwrites the filter properties before Load, so the
        /// filter set by the most recent caller decides what Load finds.
        /// </summary>
        private EpCertToolLib.CertificateCollectionX certX;
        /// <summary>
        /// Late-bound COM verifier, created on the first fallback in DataVerifyOnServer and reused
        /// by every later call.
        /// </summary>
        protected object g_clsCFVerify = null;

        public override int CAType()
        {
            return 193;
        }

        public override int CAInit(int CAType)
        {
            try
            {
                // Must run before InitSignCer or InitEncCer. Without it certX is null, the first
                // property write throws, and those methods return false.
                certX = new EpCertToolLib.CertificateCollectionXClass();
                return 1;
            }
            catch (Exception e)
            {
                ShowLog("ALTCA驱动初始化异常：" + e.Message + Environment.NewLine + "ALTCA错误堆栈为：" + e.StackTrace);
                // The caller sees 1 when the collection was created and 0 when its construction
                // threw.
                return 0;
            }


        }

        public override String[] GetProgID()
        {

            return ProgIDS;
        }

        public override void CAClose()
        {
            // After this, the getters' null checks call InitSignCer again, but that call reaches
            // certX without recreating it. Only the verify methods rebuild certX themselves.
            certX = null;
            SignCer = null;
            EncCer = null;
        }

        /// <summary>
        /// 获取当前CA驱动中根证书DN信息
        /// </summary>
        /// <returns></returns>
        public override String GetIssuer()
        {
            // A non-empty ALTCAIssuer app setting replaces the built-in issuer list completely.
            string issue = System.Configuration.ConfigurationManager.AppSettings["ALTCAIssuer"];
            if (string.IsNullOrEmpty(issue))
            {
                // Three issuer DNs joined by '|'. The whole string goes unchanged into
                // CF_Issuer_Contains and is also spliced into the client script by EpClientJS.
                issue = @"C = CN,O = CFCA OCA1|C=CN,S=新疆维吾尔自治区,L=乌鲁木齐,O=新疆数字证书认证中心,OU=新疆CA,CN=XJCASM2|C = CN,O = CFCA SM2 OCA1";
            }
            return issue;
        }

        #region 证书相关信息
        public bool InitSignCer()
        {
            try
            {
                // Quiet, CryptoInterface and ProviderModuleName are set again on every call
                // because InitEncCer shares certX. This keeps the result independent of which Init
                // method ran last.
                certX.Quiet = 1;
                certX.CryptoInterface = 3;
                certX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
                // 签名
                certX.CF_KeyUsage = 32;
                // Only certificates that match both the key-usage value and this issuer filter are
                // loaded; InitEncCer differs only in using 16 instead of 32.
                certX.CF_Issuer_Contains = this.GetIssuer();
                // Load's result is treated as a match count. 0 returns false and leaves SignCer
                // unchanged. 1 takes the single match without a prompt. Any other value, for
                // example 3 matches, opens the library's selection dialog.
                int loadResult = certX.Load();
                if (loadResult == 0)
                {
                    return false;
                }
                if (loadResult == 1)
                {
                    // With exactly one match, index 0 is that certificate, so no dialog is needed.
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

            catch (Exception)
            {
                // Any COM failure here, including a null certX, is reported only as false. Nothing
                // is logged, so callers cannot tell the causes apart.
                return false;
            }

        }

        public bool InitEncCer()
        {
            try
            {
                certX.Quiet = 1;
                certX.CryptoInterface = 3;
                certX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
                // 加密
                certX.CF_KeyUsage = 16;
                certX.CF_Issuer_Contains = this.GetIssuer();
                int loadResult = certX.Load();
                if (loadResult == 0)
                {
                    return false;
                }
                if (loadResult == 1)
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
        /// 证书初始化
        /// </summary>
        /// <param name="szSignCert"></param>
        /// <param name="szEncCert"></param>
        /// <returns></returns>

        public override int CertInit(int CertType, String szSignCert, String szEncCert)
        {
            try
            {
                // Signing is set up first. If it fails, the encryption certificate is never
                // attempted, and 1 comes back only when both Init calls return true.
                if (this.InitSignCer())
                {
                    if (this.InitEncCer())
                    {
                        return 1;
                    }
                }
                return 0;
            }
            catch (Exception e)
            {
                ShowLog("ALTCA证书初始化异常：" + e.Message + Environment.NewLine + "ALTCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        public override String GetCertSN()
        {
            try
            {
                // Lazy load: if InitSignCer fails, SignCer stays null, the property read throws,
                // and the catch logs the error and returns "".
                if (SignCer == null)
                    InitSignCer();
                return SignCer.SerialNumber;
            }
            catch (Exception e)
            {
                ShowLog("ALTCA证书获取单位名称异常：" + e.Message + Environment.NewLine + "ALTCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书单位名称
        /// </summary>
        /// <returns></returns>
        public override String GetCertUnitName()
        {
            try
            {
                if (SignCer == null)
                    InitSignCer();
                String CertUnitName = SignCer.FriendlyName;
                // The regex \d{6}$ checks whether the friendly name ends in six digits. When it
                // does and the upper-cased issuer contains the fixed marker text, the last six
                // characters are cut. Example: "Unit A123456" becomes "Unit A", while "Unit
                // A12345" is kept whole because only five digits end it.
                if ((SignCer.Issuer.ToUpper().Contains("TELSADEX")) && (new Regex(@"\d{6}$", RegexOptions.IgnoreCase | RegexOptions.Compiled).Matches(CertUnitName).Count > 0))
                {
                    CertUnitName = CertUnitName.Substring(0, CertUnitName.Length - 6);
                }
                return CertUnitName;
            }
            catch (Exception e)
            {
                // Unlike most other methods, this one and GetPUName log through WriteLog at error
                // level rather than ShowLog.
                WriteLog(LogLevel.Error, "ALTCA证书获取单位名称异常：" + e.Message + Environment.NewLine + "ALTCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public String GetPUName()
        {
            try
            {
                if (SignCer == null)
                    InitSignCer();
                // Returns the friendly name without the six-digit trimming that GetCertUnitName
                // applies.
                return SignCer.FriendlyName;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "ALTCA证书获取单位名称异常：" + e.Message + Environment.NewLine + "ALTCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书有效期
        /// </summary>
        /// <returns></returns>
        public override String GetCertValidDate()
        {
            try
            {
                if (SignCer == null)
                    InitSignCer();
                // The library's NotAfterSystemTime string is passed through without reformatting.
                return SignCer.NotAfterSystemTime;
            }
            catch (Exception e)
            {
                ShowLog("ALTCA证书获取证书有效期异常：" + e.Message + Environment.NewLine + "ALTCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override String GetCertDN(String WhichDN)
        {
            try
            {
                if (SignCer == null)
                    InitSignCer();
                // Returns the Issuer property of the signing certificate, loading it first if
                // needed.
                return SignCer.Issuer;
            }
            catch (Exception e)
            {
                ShowLog("ALTCA证书获取证书有效期异常：" + e.Message + Environment.NewLine + "ALTCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取签名证书公钥
        /// </summary>
        /// <returns></returns>
        public override String GetCertConext()
        {
            try
            {
                if (SignCer == null)
                    InitSignCer();
                // Content is what the client script sends back as the certificate for
                // verification. DataVerify rebuilds a certificate from that text with
                // CreateCertificateBase64.
                return SignCer.Content;
            }
            catch (Exception e)
            {
                ShowLog("ALTCA证书获取签名证书公钥异常：" + e.Message + Environment.NewLine + "ALTCA错误堆栈为：" + e.StackTrace);
                return "";
            }

        }
        #endregion


        #region  签名、验签
        /// <summary>
        /// 签名函数
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nDigest">2,1,4</param>
        /// <returns></returns>
        public override String SignData(String strData, short nDigest)
        {
            try
            {
                if (SignCer == null)
                    InitSignCer();
                // Signing runs on the key through PKCS1String. On failure the original text is
                // logged and "" is returned.
                return SignCer.PKCS1String(strData);
            }
            catch (Exception e)
            {

                ShowLog("ALTCA签名异常：" + e.Message + Environment.NewLine + "ALTCA错误堆栈为：" + e.StackTrace + "验签原文：" + strData);
                return "";
            }

        }

        /// <summary>
        /// 验签，验证通过返回1
        /// </summary>
        /// <param name="strOrgData"></param>
        /// <param name="strCer"></param>
        /// <param name="StrDs"></param>
        /// <param name="nDigest"></param>
        /// <param name="strAddress"></param>
        /// <param name="intPort"></param>
        /// <param name="intSerVerify"></param>
        /// <returns></returns>
        public override String DataVerify(String strOrgData, String strCer, String StrDs, short nDigest, String strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Creates the collection on demand, so verification works even if CAInit never ran
                // or CAClose cleared certX. Only its certificate-building call is used here.
                if (certX == null)
                {
                    certX = new EpCertToolLib.CertificateCollectionXClass();
                }
                EpCertToolLib.CertificateX verifyCer = certX.CreateCertificateBase64(strCer);
                // A PKCS1Verify result of 0 means the signature matched and becomes "1". Any other
                // code becomes "0", and so does an exception during parsing or verification.
                if (verifyCer.PKCS1Verify(StrDs, strOrgData).ToString() == "0")
                {
                    return "1";
                }
                else
                {
                    return "0";
                }

            }
            catch (Exception e)
            {
                // The log includes the original text, the certificate and the signature so a
                // failed check can be traced.
                ShowLog("ALTCA验签异常：" + e.Message + Environment.NewLine + "ALTCA错误堆栈为：" + e.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }

        }

        public override String DataVerifyOnServer(String OrgDate, String Cer, String Ds)
        {
            try
            {
                if (certX == null)
                {
                    certX = new EpCertToolLib.CertificateCollectionXClass();
                }
                EpCertToolLib.CertificateX verifyCer = certX.CreateCertificateBase64(Cer);
                verifyCer.Quiet = 1;
                // The result codes run the other way from DataVerify. A local result of 0 returns
                // "0" at once. Otherwise the COM verifier is asked, and "0" comes back if it
                // answers "1" and "1" if not. Example: local result 5 with COM "1" gives "0";
                // local result 5 with COM "0" gives "1". Any exception gives "1".
                if (verifyCer.PKCS1Verify(Ds, OrgDate).ToString() == "0")
                {
                    return "0";
                }
                else
                {
                    if (g_clsCFVerify == null)
                    {
                        // The class is resolved by CLSID and bound late, so no interop assembly is
                        // referenced. EpClientObj emits the same CLSID as DSVerifyOCX.
                        Type t = Type.GetTypeFromCLSID(new Guid("1251A5BD-8972-47E8-8BBC-78C70EAF12A6"));
                        g_clsCFVerify = Activator.CreateInstance(t);
                    }
                    // The arguments fill the seven-parameter DataVerify shape with an empty
                    // address, port 0 and 1 in the last slot. The result is turned into a string
                    // before the comparison below.
                    object rtn = g_clsCFVerify.GetType().InvokeMember("DataVerify", BindingFlags.InvokeMethod, null, g_clsCFVerify, new object[] { OrgDate, Cer, Ds, (short)0, "", (short)0, (short)1 }).ToString();
                    if (rtn != null && Convert.ToString(rtn) == "1")
                    {
                        return "0";
                    }

                    return "1";

                }



            }
            catch (Exception e)
            {
                ShowLog("ALTCA验签异常：" + e.Message + Environment.NewLine + "ALTCA错误堆栈为：" + e.StackTrace + "验签原文：" + OrgDate + "验签签名证书公钥：" + Cer + "验签签名值：" + Ds);
                return "1";
            }
        }
        #endregion

        #region 加解密
        public override String GetCertEncrypt()
        {
            try
            {
                // Here EncCer loads lazily, only when null. Encryption and decryption instead
                // reload it on every call.
                if (EncCer == null)
                    InitEncCer();
                return EncCer.Content;
            }
            catch (Exception e)
            {
                ShowLog("ALTCA证书获取加密证书公钥异常：" + e.Message + Environment.NewLine + "ALTCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 证书公钥加密，返回加密后的Base64编码字符串
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCertPath"></param>
        /// <returns></returns>
        public override String GetEncryptSK(String strData, String strCertPath)
        {
            String Result;
            // An existing file path selects software-certificate encryption. Anything else,
            // including an empty or missing path, falls back to the encryption certificate on the
            // key.
            if (File.Exists(strCertPath))
            {
                try
                {
                    ShowLog("ALTCA使用软证书加密");
                    String strCert = System.IO.File.ReadAllText(strCertPath);
                    // Strips the PEM header and footer and every line break so only the Base64
                    // body reaches CreateCertificateBase64. "\r\n" is removed first, then any lone
                    // "\r" or "\n".
                    strCert = strCert.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                    strCert = strCert.Replace("\r", "");
                    strCert = strCert.Replace("\n", "");
                    // This branch uses certX directly, so it depends on CAInit having created the
                    // collection beforehand.
                    EpCertToolLib.CertificateX fileCer = certX.CreateCertificateBase64(strCert);
                    Result = fileCer.PublicEncrypt(strData);
                }
                catch (Exception e)
                {
                    ShowLog("ALTCA证书公钥加密异常：" + e.Message + Environment.NewLine + "ALTCA错误堆栈为：" + e.StackTrace);
                    Result = "";
                }
            }
            else
            {
                try
                {
                    ShowLog("ALTCA使用CA锁加密");
                    // InitEncCer runs on every call, so a key holding several encryption
                    // certificates shows the dialog each time. If the reload fails, an EncCer
                    // loaded earlier is still used.
                    InitEncCer();
                    Result = EncCer.PublicEncrypt(strData);
                }
                catch (Exception e)
                {
                    ShowLog("ALTCA读Key加密异常：" + e.Message + Environment.NewLine + "ALTCA错误堆栈为：" + e.StackTrace);
                    Result = "";
                }
            }
            // Holds the Base64 ciphertext, or "" if either branch failed.
            return Result;

        }


        /// <summary>
        /// RSA非对称密钥解密
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override String GetDecryptSK(String strData)
        {
            try
            {
                // The same per-call reload as the key branch of GetEncryptSK. PrivateDecrypt then
                // uses the private key held on the device.
                InitEncCer();
                return EncCer.PrivateDecrypt(strData);
            }
            catch (Exception e)
            {
                ShowLog("ALTCA数据解密异常：" + e.Message + Environment.NewLine + "ALTCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        #endregion

        /// <summary>
        /// 常用客户端函数
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // Builds the client script line by line. Each appended line is a complete statement or
            // function, and only the globals declared first must come before the functions that
            // use them.
            StringBuilder JSContext = new StringBuilder();
            //获取根证书
            string issue = GetIssuer();
            // ALTCALicenseKey feeds the seal-reading call in QianZhangInfo. When the setting is
            // absent a placeholder is embedded, and the client skips ReadImgData only when the key
            // text is 'null' or empty.
            string LisenceKey = System.Configuration.ConfigurationManager.AppSettings["ALTCALicenseKey"];
            if (string.IsNullOrEmpty(LisenceKey))
            {
                LisenceKey = @"YOUR_LICENSE_KEY";

            }
            JSContext.AppendLine("var nowState = 0; ");
            // These client-side globals mirror the SignCer and EncCer fields and are filled by the
            // generated InitSignCer and InitEncCer.
            JSContext.AppendLine("var SignCer=null; var EncCer=null;var Encrycrtx='';var OldEncCer=null;");
            // 证书相关内容函数
            JSContext.AppendLine("function decode64(input){ var keyStr = \"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=\"; var output = ''; var chr1, chr2, chr3 = ''; var enc1, enc2, enc3, enc4 = ''; var i = 0; if (input.length % 4 != 0) { return ''; } var base64test = /[^A-Za-z0-9\\+\\/\\=]/g; if (base64test.exec(input)) { return '';} do { enc1 = keyStr.indexOf(input.charAt(i++)); enc2 = keyStr.indexOf(input.charAt(i++)); enc3 = keyStr.indexOf(input.charAt(i++)); enc4 = keyStr.indexOf(input.charAt(i++)); chr1 = (enc1 << 2) | (enc2 >> 4); chr2 = ((enc2 & 15) << 4) | (enc3 >> 2); chr3 = ((enc3 & 3) << 6) | enc4;  output = output + String.fromCharCode(chr1);  if (enc3 != 64) { output += String.fromCharCode(chr2); } if (enc4 != 64) { output += String.fromCharCode(chr3); } chr1 = chr2 = chr3 = '';enc1 = enc2 = enc3 = enc4 = ''; } while (i < input.length); return output;}");
            // The client repeats the server's selection rule. It filters by key usage 32 and the
            // spliced issuer list, takes the only match when Load returns 1, and shows the dialog
            // otherwise.
            JSContext.AppendLine("function InitSignCer(){ try{ $$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; $$('CertificateCollectionX').CF_KeyUsage = '32';$$('CertificateCollectionX').CF_Issuer_Contains = '" + issue + "';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);} else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}if(SignCer!=null)SignCer.Quiet = 1;}catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
            JSContext.AppendLine("function InitEncCer(){ try{ $$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; $$('CertificateCollectionX').CF_KeyUsage = '16';$$('CertificateCollectionX').CF_Issuer_Contains = '" + issue + "';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{ EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}if(EncCer!=null)EncCer.Quiet = 1;}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");

            // InitClientCert loads both certificates. Errors inside each Init become ThrowEx
            // calls, so it returns true whenever no exception escapes.
            JSContext.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ InitSignCer(); InitEncCer(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            //使用者序列号
            JSContext.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ var rtn = SignCer.SerialNumber; $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            //使用者信息
            JSContext.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ var rtn = SignCer.FriendlyName; var dn =SignCer.Issuer;if(dn.toUpperCase().lastIndexOf('TELSADEX')>0){var numEndWithReg = /\\d{6}$/;if (numEndWithReg.test(rtn)){rtn = rtn.substr(0, (rtn.length - 6));}} $$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            //签名证书公钥
            JSContext.AppendLine("EpCaObj.prototype.SignCert = function () { try{ var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            //获取加密证书
            JSContext.AppendLine("EpCaObj.prototype.EncCert = function () { try{ var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            //设备唯一标识符
            JSContext.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn = $$('DeviceAx').Alvorio_GetDevSN(0); $$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            //使用者密钥标识符
            JSContext.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            //使用者有效期
            JSContext.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            //签章信息
            JSContext.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var licensekey = '" + LisenceKey + "';if(licensekey!='null' && licensekey!='') var rtn = $$('EpAx').ReadImgData(3,licensekey); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            //数据签名
            JSContext.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ $$('[PID]OrgData').value=OrgData; var rtn = SignCer.PKCS1String(OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            //验签方法
            JSContext.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ if(SingCerInfo==''||SinInfo=='') return false;var VerCer = $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo);if(VerCer == null) return false; return VerCer.PKCS1Verify(SinInfo, OrgData)== 0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
            //数据的非对称加密算法
            JSContext.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ InitEncCer(); return EncCer.PublicEncrypt(OrgData); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            //解密过程
            JSContext.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData){try{ if (JiaMiData == '')return '';InitEncCer(); var rtn = EncCer.PrivateDecrypt(JiaMiData); if(rtn ==''||rtn == null){rtn = Decrypt1(JiaMiData);}return rtn; }catch(ex) { ThrowEx('解密过程出现异常');}}");
            //密码缓存
            JSContext.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(100, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            //证书颁发者	
            JSContext.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return SignCer.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            //解密过程
            JSContext.AppendLine("function Decrypt1(JiaMiData){ try{ return $$('DeCryptOCX').GetDeCryptSK(JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}    }");
            // Returned for inclusion in the page; the literal text [PID] is left as-is inside
            // every element id the script writes to.
            return JSContext;
        }

        /// <summary>
        /// 配置文件中调用
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder JSContext = new StringBuilder();
            // Zero-size object tags host the controls. Their ids CertificateCollectionX, DeviceAx,
            // EpAx and DeCryptOCX are the names the EpClientJS script looks up with $$.
            JSContext.AppendLine("<object classid='CLSID:CC2C2666-0F13-4B0D-A24C-CD1BD96163EB' width='0' height='0' id='CertificateCollectionX'></object>");
            JSContext.AppendLine("<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");
            JSContext.AppendLine("<object classid='clsid:F32F809F-EFD4-4AE2-962F-758F775D9FA3' height='0' width='0' id='EpAx' ></object>");
            JSContext.AppendLine("<object classid='clsid:1251A5BD-8972-47E8-8BBC-78C70EAF12A6' height='0' width='0' id='DSVerifyOCX'  ></object>");
            JSContext.AppendLine("<object classid='clsid:701E42AC-2274-4703-8CE4-68D74C61315C' height='0' width='0' id='DeCryptOCX'  ></object>");
            return JSContext;
        }

        public override StringBuilder EpClientJS4JS()
        {
            // This driver adds no extra script here.
            return new StringBuilder();
        }

        public override String EpClientAxdName()
        {
            return "";
        }
        public override String ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// 获取密码是否已被缓存，正常返回1
        /// </summary>
        /// <returns></returns>
        public override int CheckUserPin(String strPwd)
        {
            AxDocEdit Docobj = null;
            Form myform = null;
            try
            {
                // The ActiveX control needs a host. BeginInit and EndInit bracket adding it to a
                // new Form that is never shown, so the control exists before CheckUserPin is
                // called.
                Docobj = new AxDocEdit();
                myform = new Form();
                ((System.ComponentModel.ISupportInitialize)(Docobj)).BeginInit();
                myform.Controls.Add(Docobj);
                ((System.ComponentModel.ISupportInitialize)(Docobj)).EndInit();
                // 1 is returned as-is and any other value is passed through unchanged; an
                // exception yields 2.
                int i = Docobj.CheckUserPin(100, strPwd, "");
                if (i == 1)
                {
                    return 1;
                }
                else
                {
                    return i;
                }
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "ALTCA驱动获取硬件介质号异常：" + e.Message + Environment.NewLine + "ALTCA错误堆栈为：" + e.StackTrace);
                return 2;
            }
            finally
            {
                // The finally block closes the form and disposes the control on every path,
                // including the returns inside try and catch.
                if (myform != null)
                {
                    myform.Close();
                }
                if (Docobj != null)
                {
                    Docobj.Dispose();
                }
            }
        }

        public override String GetDeviceNum()
        {
            try
            {
                // A new CertX is created on each call. Index 0 is passed, and the serial is the
                // string form of the returned object.
                HSICCERTXLib.CertX certx = new HSICCERTXLib.CertX();
                Object retval = certx.Alvorio_GetDevSN(0);
                return retval.ToString();
            }

            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "ALTCA驱动获取硬件介质号异常：" + e.Message + Environment.NewLine + "ALTCA错误堆栈为：" + e.StackTrace);
                return "";

            }
            finally
            {

            }
        }

        public override String GetDeviceNumWithLic(String lic)
        {
            try
            {
                HSICCERTXLib.CertX certx = new HSICCERTXLib.CertX();
                // Performs the same device read as GetDeviceNum, with index 0 on a fresh CertX.
                Object retval = certx.Alvorio_GetDevSN(0);
                return retval.ToString();
            }

            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "ALTCA驱动获取硬件介质号异常：" + e.Message + Environment.NewLine + "ALTCA错误堆栈为：" + e.StackTrace);
                return "";

            }
            finally
            {

            }
        }

        /// <summary>
        /// 获取提供者
        /// </summary>
        /// <returns></returns>
        public override String GetDevCompany()
        {
            try
            {
                HSICCERTXLib.CertX certx = new HSICCERTXLib.CertX();
                // Reads the manufacturer with the same per-call CertX pattern; failures are logged
                // and give "".
                Object retval = certx.Alvorio_GetDevCompany(0);
                return retval.ToString();
            }

            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "ALTCA驱动获取介质厂商异常：" + e.Message + Environment.NewLine + "ALTCA错误堆栈为：" + e.StackTrace);
                return "";
            }
            finally
            {

            }
        }
        /// <summary>
        /// 获取证书类型 	1 表示国密证书  2表示 CFCA证书
        /// </summary>  
        /// <returns></returns>
        public override int GetCerType()
        {
            return 1;
        }
        /// <summary>
        /// CheckCert警告提示，应该在函数返回之前提示客户端
        /// </summary>
        /// <returns></returns>
        public override String CheckCert()
        {
            try
            {
                // Returns "1" without inspecting any certificate.
                return "1";
            }
            catch (Exception)
            {
                return "0";
            }
        }
        /// <summary>
        /// 需要在SetDN中加入对应DN
        /// </summary>
        /// <returns></returns>
        public override bool NeedRootCheck()
        {
            // false means this driver asks for no root DN check.
            return false;
        }
        /// <summary>
        /// 规范客户端数据返回格式
        /// </summary>
        /// <returns></returns>
        public override Dictionary<String, String> T_SignInfo()
        {
            // 需要从签名驱动中获取的属性
            Dictionary<String, String> rtn = new Dictionary<String, String>();
            // Fixed sample entries whose keys label the original data, the public key and the
            // signature value. The values are constant Base64 strings, not read from the key.
            rtn.Add("数据原文", "MQ==");
            rtn.Add("数据公钥", "MIIE+zCCBJ+gAwIBAgIIeQAAAAALBkQwDAYIKoEcz1UBg3UFADCBlTELMAkGA1UEBhMCQ04xITAfBgNVBAgMGOaWsOeWhue7tOWQvuWwlOiHquayu+WMujEVMBMGA1UEBwwM5LmM6bKB5pyo6b2QMScwJQYDVQQKDB7mlrDnlobmlbDlrZfor4HkuaborqTor4HkuK3lv4MxETAPBgNVBAsMCOaWsOeWhkNBMRAwDgYDVQQDDAdYSkNBU00yMB4XDTIxMDYwNzEwMjgyOFoXDTIyMDYwNzEwMjgyN1owggETMQswCQYDVQQGEwJDTjEPMA0GA1UECAwG5paw55aGMRgwFgYDVQQHDA/kuYzpsoHmnKjpvZDluIIxPDA6BgNVBAoMM+WFteWbouWFrOWFsei1hOa6kOS6pOaYk+S/oeaBr+S4gOS9k+WMluW5s+WPsOezu+e7nzEnMCUGA1UECwwe5YW15Zui5YWs5YWx6LWE5rqQ5Lqk5piT57O757ufMRswGQYDVQQqDBLmtYvor5Xkuozkuow4NzAwODQxGzAZBgNVBAEMEjIxMjEyMTIxMjEyMTIxMjEyMTEbMBkGA1UEFAwSMjEyMTIxMjEyMTIxMjEyMTIxMRswGQYDVQQDDBLmtYvor5Xkuozkuow4NzAwODQwWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAASjrqaHbIyBqCHxMt4leU14NDWI/7zwbf1fWYMTIxWcYPHRpmXxuHCFOT/BYDSU78qw2jAQhz+cna1DY2YfqaWuo4ICVDCCAlAwDAYDVR0TBAUwAwEBADAgBgNVHSUBAf8EFjAUBggrBgEFBQcDAgYIKwYBBQUHAwQwCwYDVR0PBAQDAgDAMBEGCWCGSAGG+EIBAQQEAwIAgDAfBgNVHSMEGDAWgBRyxUMJe5w/L/JeBXL/5THFPVGeVjCB3QYDVR0fBIHVMIHSMIGYoIGVoIGShoGPbGRhcDovLzEyNC4xMTcuMjQ1LjY4OjM4OS9DTj1YSkNBU00yLENOPVhKQ0FTTTIsIE9VPUNSTERpc3RyaWJ1dGVQb2ludHMsIG89eGpjYT9jZXJ0aWZpY2F0ZVJldm9jYXRpb25MaXN0P2Jhc2U/b2JqZWN0Y2xhc3M9Y1JMRGlzdHJpYnV0aW9uUG9pbnQwNaAzoDGGL2h0dHA6Ly8xMjQuMTE3LjI0NS42ODo4ODgwL2Rvd25sb2FkL1hKQ0FTTTIuY3JsMIHdBggrBgEFBQcBAQSB0DCBzTCBjQYIKwYBBQUHMAKGgYBsZGFwOi8vMTI0LjExNy4yNDUuNjg6Mzg5L0NOPVhKQ0FTTTIsQ049WEpDQVNNMiwgT1U9Y0FDZXJ0aWZpY2F0ZXMsIG89eGpjYT9jQUNlcnRpZmljYXRlP2Jhc2U/b2JqZWN0Q2xhc3M9Y2VydGlmaWNhdGlvbkF1dGhvcml0eTA7BggrBgEFBQcwAoYvaHR0cDovLzEyNC4xMTcuMjQ1LjY4Ojg4ODAvZG93bmxvYWQvWEpDQVNNMi5jZXIwHQYDVR0OBBYEFAKO1fJE31n7TXIzGqOJCUnNtIRFMAwGCCqBHM9VAYN1BQADSAAwRQIgSMzP1H1Pi2UqtDJgEVvgz47XBXH0PKhWzNHQBqTBsIUCIQDh6oGUX7VEFDUjNgaswCWwMzqwdI/f6P8E8BnFzQeSCg==");
            rtn.Add("数据签名值", "AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAADqXhxMV/A2YWb4f5Y6z0TxA3pLQtORdkb8hEXXa4H/hwAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA/oJCY1cJMjStxvGXVlvxp2s5uqmyMVSSc7sArGNFEJ8=");
            return rtn;
        }

        /// <summary>
        /// 用于加密的证书主体密钥标识符
        /// </summary>
        /// <returns></returns>
        public override string GetCertSKID()
        {
            // Reloads the encryption certificate first. EncCer can still be null if no load has
            // ever succeeded, and then "" is returned.
            InitEncCer();
            return EncCer == null ? "" : EncCer.CertSubjectKeyID;
        }
    }
}
