/*
 * Implements a CA driver over USB-key certificate COM components. One shared certificate
 * collection loads a signing certificate and an encryption certificate by key-usage and issuer
 * filters, and those cached certificates then serve the serial number, names, validity, content,
 * signing, encryption and decryption. CAInit must run first to create the collection; CertInit
 * loads the signing certificate and then, only if that succeeded, the encryption certificate. Most
 * getters load the signing certificate lazily while it is still null. Failures are caught, logged
 * and turned into empty strings or status codes instead of being thrown, and EpClientJS with
 * EpClientObj emits browser script and matching object tags that repeat the same steps on the
 * client.
 */
using System;
using System.Collections.Generic;
using System.Text;
using AxIWEBOALib;
using System.Windows.Forms;
using System.Diagnostics;
using System.Management;
using Microsoft.Win32;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.IO;

namespace NorvoBex.XJCJHTCA
{
    class XJCJHTCAImp : CommonCA
    {

        /// <summary>
        /// Returned unchanged by GetProgID; both entries are empty strings.
        /// </summary>
        private string[] ProgIDS = new string[] { "", "" };
        /// <summary>
        /// 证书库操作对象的接口
        /// </summary>
        EpCertToolLib.CertificateX SignCer = null;
        /// <summary>
        /// Encryption certificate picked by InitEncCer; GetCertEncrypt, GetEncryptSK, GetDecryptSK
        /// and GetCertSKID read it, and CAClose clears it.
        /// </summary>
        EpCertToolLib.CertificateX EncCer = null;
        /// <summary>
        /// Shared collection created by CAInit, or by the verify methods when it is null. Both Init
        /// methods rewrite its filter properties before each Load, so whichever ran last decides
        /// the filters it currently holds.
        /// </summary>
        EpCertToolLib.CertificateCollectionX certX;
        /// <summary>
        /// Certificate and collection from a second library, used in this class only by
        /// DataVerifyOnServer as a fallback verifier; the collection is created once and then kept.
        /// </summary>
        CertificateLib.CertificateXClass SignCer2 = null;
        CertificateLib.CertificateCollectionXClass CertificateCollectionX2 = null;

        /// <summary>
        /// 获取ca类型
        /// </summary>
        public override int CAType()
        {
            // Fixed type code reported for this driver.
            return 351;
        }

        /// <summary>
        /// CA-初始化
        /// </summary>
        /// <returns>1-成功，0-失败</returns>
        public override int CAInit(int CAType)
        {
            try
            {
                // Creates the collection that InitSignCer, InitEncCer and GetEncryptSK use without
                // null checks; if the COM class cannot be created, the error is logged and 0 is
                // returned.
                certX = new EpCertToolLib.CertificateCollectionXClass();
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("XJCJHTCA驱动初始化异常：" + ex.Message + Environment.NewLine + "XJCJHTCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        /// <summary>
        /// Drops the collection and both cached certificates. Afterwards the Init methods return
        /// false, because their null access is caught, until CAInit runs again; the verify methods
        /// recreate the collection themselves.
        /// </summary>
        public override void CAClose()
        {
            certX = null;
            SignCer = null;
            EncCer = null;
        }

        /// <summary>
        /// Reads the issuer filter from the XJCJHTCAIssuer app setting and falls back to a built-in
        /// value. The result feeds CF_Issuer_Contains here and is also pasted into the client
        /// script.
        /// </summary>
        public override string GetIssuer()
        {
            string Issuer = System.Configuration.ConfigurationManager.AppSettings["XJCJHTCAIssuer"];
            if (string.IsNullOrEmpty(Issuer))
            {
                // The default holds three issuer DNs joined by '|' and is handed to the
                // component's filter as one string.
                Issuer = "C=CN, O=CFCA SM2 OCA1|C=CN,S=新疆维吾尔自治区,L=乌鲁木齐,O=新疆数字证书认证中心,OU=新疆CA,CN=XJCASM2|CN = East-Zhongxun CA,O = East-Zhongxun Certificate Authority Center CO.LTD,S = Chongqing,C = CN";
            }
            return Issuer;
        }

        /// <summary>
        /// 初始化签名证书
        /// </summary>
        /// <returns>true：成功；false：失败。</returns>
        public bool InitSignCer()
        {
            // Loads the signing certificate into SignCer, and the result of Load picks the path. 0
            // means nothing matched and returns false; 1 takes the single certificate at index 0;
            // any other value lets the user pick one in the component's selection dialog. Any
            // exception, including a null collection before CAInit, yields false.
            try
            {
                //加载签名证书
                certX.Quiet = 1;
                certX.CryptoInterface = 3;//设置使用USBKey加载证书
                certX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
                // Key-usage filter 32 is what separates the signing certificate from the
                // encryption certificate, which InitEncCer loads with 16.
                certX.CF_KeyUsage = 32;
                certX.CF_Issuer_Contains = this.GetIssuer();
                int Flat = certX.Load();
                if (Flat == 0)
                {
                    return false;
                }
                else if (Flat == 1)
                {
                    SignCer = certX.GetAt(0);
                    SignCer.Quiet = 1;
                    return true;
                }
                else
                {
                    // If the dialog returns null, setting Quiet on it throws, and the catch
                    // returns false with SignCer now null.
                    SignCer = certX.SelectCertificateDialog();
                    SignCer.Quiet = 1;
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// 初始化加密证书
        /// </summary>
        public bool InitEncCer()
        {
            // Same steps as InitSignCer, but the result goes into EncCer and the key-usage filter
            // is 16. Because both methods share certX, this call replaces the filters left behind
            // by the signing load.
            try
            {
                //加载加密证书
                certX.Quiet = 1;
                certX.CryptoInterface = 3;//设置使用USBKey加载证书
                certX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
                certX.CF_KeyUsage = 16;
                certX.CF_Issuer_Contains = this.GetIssuer();
                int Flat = certX.Load();
                if (Flat == 0)
                {
                    return false;
                }
                else if (Flat == 1)
                {
                    EncCer = certX.GetAt(0);
                    EncCer.Quiet = 1;
                    return true;
                }
                else
                {
                    // A null result from the dialog makes the Quiet assignment throw, so the
                    // method returns false.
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

        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // && short-circuits, so when the signing load fails the encryption load is skipped
                // and 0 is returned.
                if (InitSignCer() && InitEncCer())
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
                ShowLog("XJCJHTCA证书初始化异常：" + ex.Message + Environment.NewLine + "XJCJHTCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN()
        {
            try
            {
                // Lazy load. If InitSignCer fails, SignCer stays null, the property access below
                // throws, and the catch returns an empty string; the other getters follow the same
                // pattern.
                if (SignCer == null)
                {
                    InitSignCer();
                }
                return SignCer.SerialNumber;
            }
            catch (System.Exception exp)
            {
                ShowLog("XJCJHTCA证书获取单位名称异常：" + exp.Message + Environment.NewLine + "XJCJHTCA错误堆栈为：" + exp.StackTrace);
                return "";
            }
            finally
            {
            }
        }

        /// <summary>
        /// 获取签名证书单位名称
        /// </summary>
        /// <returns>证书单位名称</returns>
        public override string GetCertUnitName()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                string strUnitName = SignCer.FriendlyName;
                string Issuer = SignCer.Issuer;
                // ToUpper makes the issuer test case-insensitive. For issuers containing TELSADEX,
                // a trailing run of six digits is cut from the friendly name: 'Unit123456' becomes
                // 'Unit', while 'Unit12345' is kept. Other issuers, apart from the ZHONGXUN case
                // below, get the friendly name unchanged.
                if (Issuer.ToUpper().Contains("TELSADEX"))
                {
                    // The pattern is anchored with $, so only the last six characters are tested,
                    // and Substring removes exactly those six.
                    Regex regexEndWith = new Regex(@"\d{6}$", RegexOptions.Compiled | RegexOptions.IgnoreCase);
                    if (regexEndWith.Matches(strUnitName).Count > 0)
                    {
                        strUnitName = strUnitName.Substring(0, strUnitName.Length - 6);
                    }
                }
                else if (Issuer.ToUpper().Contains("ZHONGXUN"))
                {
                    // Keeps the part before the first '@', so 'Unit@x' becomes 'Unit'; a name
                    // without '@' comes back whole.
                    strUnitName = strUnitName.Split('@')[0];
                }
                return strUnitName;
            }
            catch (Exception exp)
            {
                WriteLog(LogLevel.Error, "XJCJHTCA证书获取单位名称异常：" + exp.Message + Environment.NewLine + "XJCJHTCA错误堆栈为：" + exp.StackTrace);
                return "";
            }
            finally
            {
            }
        }

        /// <summary>
        /// 获取签名证书友好名称
        /// </summary>
        /// <returns>证书友好名称</returns>
        public string GetPUName()
        {
            try
            {
                // Returns the raw friendly name, without the issuer-specific trimming done by
                // GetCertUnitName.
                if (SignCer == null)
                {
                    InitSignCer();
                }
                return SignCer.FriendlyName;
            }
            catch (Exception exp)
            {
                WriteLog(LogLevel.Error, "XJCJHTCA证书获取单位名称异常：" + exp.Message + Environment.NewLine + "XJCJHTCA错误堆栈为：" + exp.StackTrace);
                return "";
            }
            finally
            {
            }
        }

        /// <summary>
        /// 取证书有效期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // NotAfterSystemTime is returned exactly as the component formats it; no parsing
                // happens here.
                return SignCer.NotAfterSystemTime;
            }
            catch (Exception ex)
            {
                ShowLog("XJCJHTCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "XJCJHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the issuer string of the signing certificate, after the same lazy load as the
        /// other getters.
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
                ShowLog("XJCJHTCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "XJCJHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 取签名证书公钥
        /// </summary>
        /// <returns>签名证书公钥</returns>
        public override string GetCertConext()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // Content is the certificate text that the component exports. DataVerify and
                // DataVerifyOnServer rebuild a certificate from Base64 text of this kind with
                // CreateCertificateBase64.
                return SignCer.Content;
            }
            catch (Exception ex)
            {
                ShowLog("XJCJHTCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "XJCJHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 对数据进行签名
        /// </summary>
        /// <param name="strData">数据</param>
        /// <param name="nDigest">摘要类型</param>
        /// <returns>数字签名</returns>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // Signs with PKCS1String on the cached signing certificate. Any failure, including
                // having no certificate to load, gives an empty string.
                return SignCer.PKCS1String(strData);
            }
            catch (Exception exp)
            {
                ShowLog("XJCJHTCA签名异常：" + exp.Message + Environment.NewLine + "XJCJHTCA错误堆栈为：" + exp.StackTrace + "验签原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// 客户端进行验签
        /// </summary>
        /// <param name="strOrgData">原文</param>
        /// <param name="strCer">签名证书公钥</param>
        /// <param name="StrDs">签名值</param>
        /// <param name="nDigest">摘要类型</param>
        /// <returns>1成功，0失败</returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Creates the collection on demand, so verification works even before CAInit or
                // after CAClose, with no key loaded.
                if (certX == null) certX = new EpCertToolLib.CertificateCollectionXClass();
                EpCertToolLib.CertificateX verifyCer = certX.CreateCertificateBase64(strCer);
                // The certificate is rebuilt from strCer, and PKCS1Verify checks StrDs over
                // strOrgData. A verifier code of 0 is reported as "1" (valid); any other code, or
                // an exception, is reported as "0".
                string result = verifyCer.PKCS1Verify(StrDs, strOrgData).ToString();
                if (Convert.ToString(result) == "0")
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception exp)
            {
                ShowLog("XJCJHTCA验签异常：" + exp.Message + Environment.NewLine + "XJCJHTCA错误堆栈为：" + exp.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// 服务器上进行验签
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // Uses the reverse convention from DataVerify: "0" means the signature checked out.
            // The first library is tried first. When it reports anything but 0, the same
            // certificate and signature are checked again with the second library, and "1" is
            // returned only when both fail or an exception occurs.
            try
            {
                if (certX == null) certX = new EpCertToolLib.CertificateCollectionXClass();
                EpCertToolLib.CertificateX verifyCer = certX.CreateCertificateBase64(Cer);
                verifyCer.Quiet = 1;
                string result = verifyCer.PKCS1Verify(Ds, OrgDate).ToString();
                if (Convert.ToString(result) == "0")
                {
                    return "0";
                }
                else
                {
                    if (CertificateCollectionX2 == null)
                    {
                        CertificateCollectionX2 = new CertificateLib.CertificateCollectionXClass();
                    }
                    // The cast expects the second collection to return its concrete certificate
                    // class; a failed cast lands in the catch and yields "1".
                    SignCer2 = (CertificateLib.CertificateXClass)CertificateCollectionX2.CreateCertificateBase64(Cer);
                    if (Convert.ToString(SignCer2.PKCS1Verify(Ds, OrgDate)) == "0")
                    {
                        return "0";
                    }
                    else
                    {
                        return "1";
                    }
                }
            }
            catch (Exception exp)
            {
                ShowLog("XJCJHTCA验签异常：" + exp.Message + Environment.NewLine + "XJCJHTCA错误堆栈为：" + exp.StackTrace + "验签原文：" + OrgDate + "验签签名证书公钥：" + Cer + "验签签名值：" + Ds);
                return "1";
            }
        }
        /// <summary>
        /// Returns the content of the encryption certificate, loading it lazily in the same way the
        /// signing getters do.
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
                ShowLog("XJCJHTCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "XJCJHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="strData">随机口令</param>
        /// <param name="strCertPath">加密证书路径</param>
        /// <returns>密文</returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string result;

            // The path decides the certificate. An existing file is read as certificate text and
            // used for public-key encryption; otherwise the encryption certificate is loaded from
            // the key. Either branch returns an empty string on failure.
            if (File.Exists(strCertPath))
            {
                try
                {
                    ShowLog("XJCJHTCA使用软证书加密");
                    string Cer = File.ReadAllText(strCertPath);
                    // Strips the PEM armor lines and CRLF pairs, so '-----BEGIN
                    // CERTIFICATE-----\r\nMIIB\r\nAAA\r\n-----END CERTIFICATE-----' becomes
                    // 'MIIBAAA'. The next two lines remove lone \r and \n for files with other
                    // line endings.
                    Cer = Cer.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                    Cer = Cer.Replace("\r", "");
                    Cer = Cer.Replace("\n", "");
                    // Uses certX directly, so CAInit must have run; otherwise the null access is
                    // caught and the result is empty.
                    EpCertToolLib.CertificateX fileCer = certX.CreateCertificateBase64(Cer);
                    result = fileCer.PublicEncrypt(strData);
                }
                catch (Exception exp)
                {
                    ShowLog("XJCJHTCA证书公钥加密异常：" + exp.Message + Environment.NewLine + "XJCJHTCA错误堆栈为：" + exp.StackTrace);
                    result = "";
                }
            }
            else
            {
                try
                {
                    ShowLog("XJCJHTCA使用CA锁加密");
                    // Reloads the encryption certificate on each call. If Load finds no match,
                    // EncCer keeps any value from an earlier call, and that certificate is used.
                    InitEncCer();
                    result = EncCer.PublicEncrypt(strData);
                }
                catch (Exception exp)
                {
                    ShowLog("XJCJHTCA读Key加密异常：" + exp.Message + Environment.NewLine + "XJCJHTCA错误堆栈为：" + exp.StackTrace);
                    result = "";
                }
            }
            return result;
        }

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="strData">密文</param>
        /// <returns>数据明文</returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Decryption needs the private key on the device, so the encryption certificate is
                // reloaded before PrivateDecrypt. A failure at any step gives an empty string.
                InitEncCer();
                string decrypted = EncCer.PrivateDecrypt(strData);
                return decrypted;
            }
            catch (Exception exp)
            {
                ShowLog("XJCJHTCA数据解密异常：" + exp.Message + Environment.NewLine + "XJCJHTCA错误堆栈为：" + exp.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds client script that mirrors this class through the objects emitted by EpClientObj,
        /// looked up by id through $$. The issuer and license key are pasted into single-quoted
        /// script literals, so neither value may contain a single quote.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sbJS = new StringBuilder();
            string issuer = GetIssuer();
            // License key comes from the XJCJHTCALicenseKey setting, with a built-in fallback.
            // QianZhangInfo reads the seal image only when the key is neither empty nor the text
            // 'null'.
            string licensekey = System.Configuration.ConfigurationManager.AppSettings["XJCJHTCALicenseKey"];
            if (string.IsNullOrEmpty(licensekey))
            {
                licensekey = "YOUR_LICENSE_KEY";
            }
            sbJS.AppendLine("var nowState = 0; ");
            // SignCer and EncCer are page-level variables shared by the prototype methods below,
            // so InitClientCert must run before any method that reads them.
            sbJS.AppendLine("var SignCer=null; var EncCer=null;var Encrycrtx='';var OldEncCer=null;"); 
            // Base64 decoder used by Decrypt1. It returns '' when the length is not a multiple of
            // 4 or any character falls outside the alphabet. Otherwise it turns each four
            // characters into up to three char codes, so 'QUJD' decodes to 'ABC'.
            sbJS.AppendLine("function decode64(input){ var keyStr = \"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=\"; var output = ''; var chr1, chr2, chr3 = ''; var enc1, enc2, enc3, enc4 = ''; var i = 0; if (input.length % 4 != 0) { return ''; } var base64test = /[^A-Za-z0-9\\+\\/\\=]/g; if (base64test.exec(input)) { return '';} do { enc1 = keyStr.indexOf(input.charAt(i++)); enc2 = keyStr.indexOf(input.charAt(i++)); enc3 = keyStr.indexOf(input.charAt(i++)); enc4 = keyStr.indexOf(input.charAt(i++)); chr1 = (enc1 << 2) | (enc2 >> 4); chr2 = ((enc2 & 15) << 4) | (enc3 >> 2); chr3 = ((enc3 & 3) << 6) | enc4;  output = output + String.fromCharCode(chr1);  if (enc3 != 64) { output += String.fromCharCode(chr2); } if (enc4 != 64) { output += String.fromCharCode(chr3); } chr1 = chr2 = chr3 = '';enc1 = enc2 = enc3 = enc4 = ''; } while (i < input.length); return output;}");
            // Client twin of InitSignCer with the same filters. Unlike the C# version, any Load
            // result other than 1, including 0, opens the selection dialog.
            sbJS.AppendLine("function InitSignCer(){ try{ $$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; $$('CertificateCollectionX').CF_KeyUsage = '32';$$('CertificateCollectionX').CF_Issuer_Contains = '" + issuer + "';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);} else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}if(SignCer!=null)SignCer.Quiet = 1;}catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
            sbJS.AppendLine("function InitEncCer(){ try{ $$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; $$('CertificateCollectionX').CF_KeyUsage = '16';$$('CertificateCollectionX').CF_Issuer_Contains = '" + issuer + "';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{ EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}if(EncCer!=null)EncCer.Quiet = 1;}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");
            // Loads the signing and then the encryption certificate into the page-level variables.
            sbJS.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ InitSignCer(); InitEncCer(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // Each getter here writes its value into the page field named with the [PID] prefix
            // and also returns it.
            sbJS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ var rtn = SignCer.SerialNumber; $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // Repeats the issuer-based unit-name trimming of GetCertUnitName on the client.
            sbJS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ var cn = SignCer.FriendlyName;var dn =SignCer.Issuer;if(dn.toUpperCase().lastIndexOf('TELSADEX')>0){var numEndWithReg = /\\d{6}$/;if (numEndWithReg.test(cn)){cn = cn.substr(0, (cn.length - 6));}} else if(dn.toUpperCase().lastIndexOf('ZHONGXUN')>0){cn = cn.split('@')[0];} $$('[PID]CN').value=cn; return cn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

            sbJS.AppendLine("EpCaObj.prototype.SignCert = function () { try{ var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            sbJS.AppendLine("EpCaObj.prototype.EncCert = function () { try{ var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // Device serial from the DeviceAx object, the client counterpart of GetDeviceNum.
            sbJS.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn = $$('DeviceAx').Alvorio_GetDevSN(0); $$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            // Subject key identifier of the encryption certificate, the client counterpart of
            // GetCertSKID.
            sbJS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            sbJS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // Reads seal image data from the EpAx object, using the license key pasted in by the
            // server.
            sbJS.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var licensekey = '" + licensekey + "';if(licensekey!='null' && licensekey!='') var rtn = $$('EpAx').ReadImgData(3,licensekey); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");

            // Stores both the original text and its signature in page fields, next to returning
            // the signature.
            sbJS.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ $$('[PID]OrgData').value=OrgData; var rtn = SignCer.PKCS1String(OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Returns true only for a verifier code of 0, the same rule DataVerify uses. An empty
            // certificate or signature returns false without calling the component.
            sbJS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ if(SingCerInfo==''||SinInfo=='') return false;var VerCer = $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo);if(VerCer == null) return false; return VerCer.PKCS1Verify(SinInfo, OrgData)== 0; }catch(ex){ThrowEx('数据验签出现异常!');}}");

            sbJS.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ InitEncCer(); return EncCer.PublicEncrypt(OrgData); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            // Tries the current encryption certificate first and falls back to Decrypt1 when the
            // result is empty or null.
            sbJS.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData){try{ if (JiaMiData == '')return '';InitEncCer(); var rtn = EncCer.PrivateDecrypt(JiaMiData); if(rtn ==''||rtn == null){rtn = Decrypt1(JiaMiData);}return rtn; }catch(ex) { ThrowEx('解密过程出现异常');}}");
            // Client PIN check, making the same CheckUserPin call that the C# CheckUserPin makes.
            sbJS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(100, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            sbJS.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return SignCer.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // Fallback decryption: loads the certificate through the second collection object,
            // opens the envelope with EnvOpen, and runs a non-empty result through decode64.
            sbJS.AppendLine("function Decrypt1(JiaMiData){ try{ if(JiaMiData =='') return '';var rtn = '';InitEncCerOld();rtn = EncCer.EnvOpen(JiaMiData); if(rtn !==''){rtn = decode64(rtn); return rtn;}return rtn;} catch(ex){ThrowEx('解密过程出现异常');}  }");
            // Same filters as InitEncCer, where 0x10 is the value 16 written in hex, but on
            // CertificateCollectionX2. It overwrites EncCer, so later calls use that certificate
            // until InitEncCer runs again.
            sbJS.AppendLine("function InitEncCerOld(){ try{ $$('CertificateCollectionX2').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll';$$('CertificateCollectionX2').CryptoInterface = 3;$$('CertificateCollectionX2').Quiet = 1; $$('CertificateCollectionX2').CF_KeyUsage = 0x10; $$('CertificateCollectionX2').CF_Issuer_Contains = '" + issuer + "';var rtn = $$('CertificateCollectionX2').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX2').GetAt(0);} else{ EncCer = $$('CertificateCollectionX2').SelectCertificateDialog();}}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");
            sbJS.AppendLine("EpCaObj.prototype.MemoryModuleSN = function () { try{ return $$('iWebOA').GetMemoryModuleSN();}catch(ex){ThrowEx('内存条序列号获取异常!');}}");
            return sbJS;
        }

        /// <summary>
        /// Emits four zero-size object tags. Their ids (CertificateCollectionX, DeviceAx, EpAx,
        /// CertificateCollectionX2) are the names the script from EpClientJS looks up, so renaming
        /// one means changing both places.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sbObj = new StringBuilder();
            sbObj.AppendLine("<object classid='CLSID:CC2C2666-0F13-4B0D-A24C-CD1BD96163EB' width='0' height='0' id='CertificateCollectionX'></object>");
            sbObj.AppendLine("<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");
            sbObj.AppendLine("<object classid='clsid:F32F809F-EFD4-4AE2-962F-758F775D9FA3' height='0' width='0' id='EpAx' ></object>");
            sbObj.AppendLine("<object classid='clsid:68210AC9-5DD1-45E1-AAC8-631FCB55456F' width='0' height='0' id='CertificateCollectionX2'></object>");
            return sbObj;
        }

        public override StringBuilder EpClientJS4JS()
        {
            // This driver adds no extra script here, so an empty builder is returned.
            StringBuilder sbJS = new StringBuilder();
            return sbJS;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return "2";
        }

        #region 对标准CA扩展的接口

        /// <summary>
        /// 检查密码是否正确
        /// </summary>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            // Hosts the document-edit ActiveX control on a hidden form, inside BeginInit/EndInit,
            // so the control is sited before CheckUserPin is called on it. 1 means the PIN is
            // correct. Other codes from the control pass through unchanged, and an exception
            // returns 2.
            AxDocEdit aiwebOffice = null;
            Form frForm = null;
            try
            {
                aiwebOffice = new AxDocEdit();
                frForm = new Form();
                aiwebOffice.BeginInit();
                frForm.Controls.Add(aiwebOffice);
                aiwebOffice.EndInit();
                int rtn = aiwebOffice.CheckUserPin(100, strPwd, "");
                if (rtn == 1)
                {
                    return 1;//密码正确
                }
                return rtn;
            }
            catch (Exception exp)
            {
                WriteLog(LogLevel.Error, "CALRALIA驱动获取硬件介质号异常：" + exp.Message + Environment.NewLine + "CALRALIA错误堆栈为：" + exp.StackTrace);
                return 2;
            }
            finally
            {
                // Closing the form and disposing the control release them on every path, including
                // after an exception.
                if (frForm != null) frForm.Close();
                if (aiwebOffice != null) aiwebOffice.Dispose();
            }
        }
        /// <summary>
        /// 获取硬件介质号
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            try
            {
                // Creates a fresh component instance on each call and reads the serial of device
                // index 0; returns an empty string on failure.
                return new HSICCERTXLib.CertXClass().Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "XJCJHTCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "XJCJHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {
            }
        }
        /// <summary>
        /// 获取硬件介质号
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNumWithLic(string lic)
        {
            try
            {
                // Same call as GetDeviceNum.
                return new HSICCERTXLib.CertXClass().Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "XJCJHTCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "XJCJHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {
            }
        }
        /// <summary>
        /// 获取介质厂商
        /// </summary>
        /// <returns></returns>
        public override string GetDevCompany()
        {
            try
            {
                // Vendor of device index 0, read from a fresh component instance.
                return new HSICCERTXLib.CertXClass().Alvorio_GetDevCompany(0).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "XJCJHTCA驱动获取介质厂商异常：" + ex.Message + Environment.NewLine + "XJCJHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {
            }
        }
        /// <summary>
        /// 获取证书类型
        /// </summary>
        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// 检查证书
        /// </summary>
        /// <returns></returns>
        public override string CheckCert()
        {
            try
            {
                // Reports "1" without checking anything.
                return "1";
            }
            catch (System.Exception)
            {
                return "0";
            }
        }

        /// <summary>
        /// 不需要用HTCA驱动自带的方式先去确认证书是否可用
        /// </summary>
        /// <returns></returns>
        public override bool NeedRootCheck()
        {
            return false;
        }

        #endregion 对标准CA扩展的接口

        /// <summary>
        /// 取签名验签样例
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Fixed sample for a sign and verify round trip: original data, certificate and
            // signature value, stored under these keys.
            Dictionary<string, string> sampleInfo = new Dictionary<string, string>();
            sampleInfo.Add("数据原文", "MQ==");
            sampleInfo.Add("数据公钥", "MIIE+zCCBJ+gAwIBAgIIeQAAAAALBkQwDAYIKoEcz1UBg3UFADCBlTELMAkGA1UEBhMCQ04xITAfBgNVBAgMGOaWsOeWhue7tOWQvuWwlOiHquayu+WMujEVMBMGA1UEBwwM5LmM6bKB5pyo6b2QMScwJQYDVQQKDB7mlrDnlobmlbDlrZfor4HkuaborqTor4HkuK3lv4MxETAPBgNVBAsMCOaWsOeWhkNBMRAwDgYDVQQDDAdYSkNBU00yMB4XDTIxMDYwNzEwMjgyOFoXDTIyMDYwNzEwMjgyN1owggETMQswCQYDVQQGEwJDTjEPMA0GA1UECAwG5paw55aGMRgwFgYDVQQHDA/kuYzpsoHmnKjpvZDluIIxPDA6BgNVBAoMM+WFteWbouWFrOWFsei1hOa6kOS6pOaYk+S/oeaBr+S4gOS9k+WMluW5s+WPsOezu+e7nzEnMCUGA1UECwwe5YW15Zui5YWs5YWx6LWE5rqQ5Lqk5piT57O757ufMRswGQYDVQQqDBLmtYvor5Xkuozkuow4NzAwODQxGzAZBgNVBAEMEjIxMjEyMTIxMjEyMTIxMjEyMTEbMBkGA1UEFAwSMjEyMTIxMjEyMTIxMjEyMTIxMRswGQYDVQQDDBLmtYvor5Xkuozkuow4NzAwODQwWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAASjrqaHbIyBqCHxMt4leU14NDWI/7zwbf1fWYMTIxWcYPHRpmXxuHCFOT/BYDSU78qw2jAQhz+cna1DY2YfqaWuo4ICVDCCAlAwDAYDVR0TBAUwAwEBADAgBgNVHSUBAf8EFjAUBggrBgEFBQcDAgYIKwYBBQUHAwQwCwYDVR0PBAQDAgDAMBEGCWCGSAGG+EIBAQQEAwIAgDAfBgNVHSMEGDAWgBRyxUMJe5w/L/JeBXL/5THFPVGeVjCB3QYDVR0fBIHVMIHSMIGYoIGVoIGShoGPbGRhcDovLzEyNC4xMTcuMjQ1LjY4OjM4OS9DTj1YSkNBU00yLENOPVhKQ0FTTTIsIE9VPUNSTERpc3RyaWJ1dGVQb2ludHMsIG89eGpjYT9jZXJ0aWZpY2F0ZVJldm9jYXRpb25MaXN0P2Jhc2U/b2JqZWN0Y2xhc3M9Y1JMRGlzdHJpYnV0aW9uUG9pbnQwNaAzoDGGL2h0dHA6Ly8xMjQuMTE3LjI0NS42ODo4ODgwL2Rvd25sb2FkL1hKQ0FTTTIuY3JsMIHdBggrBgEFBQcBAQSB0DCBzTCBjQYIKwYBBQUHMAKGgYBsZGFwOi8vMTI0LjExNy4yNDUuNjg6Mzg5L0NOPVhKQ0FTTTIsQ049WEpDQVNNMiwgT1U9Y0FDZXJ0aWZpY2F0ZXMsIG89eGpjYT9jQUNlcnRpZmljYXRlP2Jhc2U/b2JqZWN0Q2xhc3M9Y2VydGlmaWNhdGlvbkF1dGhvcml0eTA7BggrBgEFBQcwAoYvaHR0cDovLzEyNC4xMTcuMjQ1LjY4Ojg4ODAvZG93bmxvYWQvWEpDQVNNMi5jZXIwHQYDVR0OBBYEFAKO1fJE31n7TXIzGqOJCUnNtIRFMAwGCCqBHM9VAYN1BQADSAAwRQIgSMzP1H1Pi2UqtDJgEVvgz47XBXH0PKhWzNHQBqTBsIUCIQDh6oGUX7VEFDUjNgaswCWwMzqwdI/f6P8E8BnFzQeSCg==");
            sampleInfo.Add("数据签名值", "AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAADqXhxMV/A2YWb4f5Y6z0TxA3pLQtORdkb8hEXXa4H/hwAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA/oJCY1cJMjStxvGXVlvxp2s5uqmyMVSSc7sArGNFEJ8=");
            return sampleInfo;
        }

        /// <summary>
        /// 获取加密证书的使用者密钥标识符
        /// </summary>
        /// <returns></returns>
        public override string GetCertSKID()
        {
            // Reloads the encryption certificate on every call. The null check covers the case
            // where no certificate was ever loaded, which returns an empty string.
            InitEncCer();
            return EncCer == null ? "" : EncCer.CertSubjectKeyID;
        }

    }
}
