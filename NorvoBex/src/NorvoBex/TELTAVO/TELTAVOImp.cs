/*
 * Implements a CommonCA driver that reads a signing certificate and an encryption certificate from
 * a hardware key through a COM certificate collection. It signs, verifies, envelope-encrypts and
 * decrypts with them, and emits browser-side script and object tags that do the same work in the
 * page. CAInit must run first because InitSignCer and InitEncCer both reconfigure and reload the
 * collection it creates. Most getters load SignCer or EncCer lazily on first use and then keep
 * them until CAClose. Server verification checks the signature locally first and then falls back
 * to two late-bound COM verifiers. Seal retrieval reads seal data from ActiveX controls hosted in
 * hidden forms and turns it into a JSON array with scaled image sizes.
 */
using CertificateLib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using EpSignature.epsignature.utils;
using HSICCERTXLib;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using AxDocEdit = AxIWEBOALib.AxDocEdit;

namespace NorvoBex.TELTAVO
{
    internal class TELTAVOImp : CommonCA
    {
        /// <summary>
        /// Signing certificate chosen by InitSignCer and used for serial number, unit name,
        /// validity, issuer, content and signing. A null value makes each getter call InitSignCer
        /// before reading it.
        /// </summary>
        private CertificateXClass SignCer = null;
        /// <summary>
        /// Certificate built from the caller's base64 text during verification. Each verify call
        /// overwrites it, so it holds nothing between calls that later code relies on.
        /// </summary>
        private CertificateXClass SignCer4Verify = null;
        /// <summary>
        /// Encryption certificate chosen by InitEncCer. GetEncryptSK and GetDecryptSK reload it on
        /// every call, while the getters reload it only when it is null.
        /// </summary>
        private CertificateXClass EncCer = null;
        /// <summary>
        /// Single collection shared by both loaders, so each Load runs with whatever provider and
        /// filter settings the last loader wrote.
        /// </summary>
        private CertificateCollectionXClass CertificateCollectionX = null;

        /// <summary>
        /// JSON text taken from CertInit's szSignCert argument. CheckCert parses it, and an empty
        /// value makes CheckCert skip checking.
        /// </summary>
        private string strJSPlatinfo = "";

        /// <summary>
        /// Late-bound COM verifier created on the first DataVerifyOnServer_JSCA call and reused
        /// after that.
        /// </summary>
        private object JSverify = null;
        /// <summary>
        /// Late-bound COM verifier created on the first DataVerifyOnServer_CFCA call and reused
        /// after that.
        /// </summary>
        private object g_clsCFVerify = null;

        public override int CAType()
        {
            return 127;
        }

        /// <summary>
        /// Returns the JSSCerDN app setting when it is present and not empty, and otherwise the
        /// built-in pipe-separated list of issuer DNs. The result is used as the issuer filter when
        /// certificates are loaded from the key, and EpClientJS embeds it in the client script.
        /// </summary>
        public override string GetIssuer()
        {
            var iss = ConfigurationManager.AppSettings["JSSCerDN"];
            if (string.IsNullOrEmpty(iss))
            {
                // Several DNs appear twice, once written as "C=CN" and once as "C = CN", so the
                // list matches both spellings.
                iss = "C=CN, S=江苏, L=南京, O=江苏省电子政务数字证书, CN=江苏省电子政务证书认证中心"
                    + "|C=CN, S=江苏省, L=南京市, O=江苏省电子商务证书认证中心有限责任公司, OU=JSCA, CN=JSCA_CA"
                    + "|C=CN, O=CFCA OCA1"
                    + "|C=CN, O=China Financial Certification Authority, CN=CFCA ACS OCA31"
                    + "|C=CN, O=China Financial Certification Authority, CN=CFCA ACS SM2 OCA31"
                    + "|C=CN, O=CFCA SM2 OCA1"
                    + "|C=CN, O=CFCA Operation CA2"
                    + "|C=CN, O=BJCA, OU=BJCA, CN=Beijing SM2 CA"
                    + "|C=CN, O=SCCA, OU=SCCA, CN=SCCA"
                    + "|C = CN, S = 江苏省, L = 南京市, O = 江苏省电子商务证书认证中心有限责任公司, OU = JSCA, CN = JSCA_CA"
                    + "|C = CN, O = CFCA OCA1"
                    + "|C = CN, O = China Financial Certification Authority, CN = CFCA ACS OCA31"
                    + "|C = CN, O = China Financial Certification Authority, CN = CFCA ACS SM2 OCA31"
                    + "|C = CN, O = CFCA SM2 OCA1"
                    + "|C = CN, O = CFCA Operation CA2"
                    + "|C = CN, O = BJCA, OU = BJCA, CN = Beijing SM2 CA"
                    + "|C = CN, O = SCCA, OU = SCCA, CN = SCCA"
                    + "|C=CN, S=江苏省, L=南京市, O=江苏省国信CA, OU=安全委员会, CN=GXCA_RSA"
                    + "|C = CN, S = 江苏, L = 南京, O = 江苏省电子政务数字证书, CN = 江苏省电子政务证书认证中心"
                    + "|C=CN, O=JSGXCA, OU=JSGXCA, CN=JSGXCA_SM2";
            }

            return iss;
        }

        /// <summary>
        /// Returned as-is by GetProgID.
        /// </summary>
        private string[] ProgIDS = new string[]
        {
             "", ""
        };

        /// <summary>
        /// Only creates the shared collection. It returns 1 on success; when the COM class cannot
        /// be created it logs the error and returns 0.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                CertificateCollectionX = new CertificateCollectionXClass();
                return 1;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JSSNCA驱动初始化异常：" + e.Message + Environment.NewLine
                    + "JSSNCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// After this call CAInit must run again before InitSignCer, InitEncCer or GetEncryptSK's
        /// file branch is used, because they dereference CertificateCollectionX.
        /// </summary>
        public override void CAClose()
        {
            CertificateCollectionX = null;
            SignCer = null;
            EncCer = null;
        }

        /// <summary>
        /// 加载签名证书
        /// </summary>
        /// <returns></returns>
        public bool InitSignCer()
        {
            // Sets up the collection for the key's provider module with the signing key-usage
            // filter and the issuer list. A Load result of 0 returns false and leaves SignCer
            // unchanged. A result of 1 takes the single certificate directly. Any other result
            // lets the user pick one through SelectCertificateDialog.
            CertificateCollectionX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
            CertificateCollectionX.CryptoInterface = 3;
            CertificateCollectionX.Quiet = 1;
            CertificateCollectionX.CF_KeyUsage = 0x20;
            CertificateCollectionX.CF_Issuer_Contains = GetIssuer();
            int rtn = CertificateCollectionX.Load();

            if (rtn == 0)
            {
                return false;
            }
            else if (rtn == 1)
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
        /// 加载加密证书
        /// </summary>
        /// <returns></returns>
        public bool InitEncCer()
        {
            // Same sequence as InitSignCer but with the encryption key-usage filter, and the
            // result goes into EncCer. It overwrites the shared collection's filter, but SignCer
            // is already captured, so the earlier choice is not affected.
            CertificateCollectionX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
            CertificateCollectionX.CryptoInterface = 3;
            CertificateCollectionX.Quiet = 1;
            CertificateCollectionX.CF_KeyUsage = 0x10;
            CertificateCollectionX.CF_Issuer_Contains = GetIssuer();
            int rtn = CertificateCollectionX.Load();

            if (rtn == 0)
            {
                return false;
            }
            else if (rtn == 1)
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
        /// Succeeds only when both certificates load. Because of the short-circuit &amp;&amp;,
        /// InitEncCer is skipped when InitSignCer returns false. szSignCert is kept as
        /// platform-info JSON for CheckCert rather than used as a certificate; an empty value only
        /// produces a log message and does not make the call fail.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            // Cleared first so that platform info from an earlier call does not survive a failed
            // or empty initialisation.
            strJSPlatinfo = "";
            try
            {
                if (InitSignCer() && InitEncCer())
                {
                    if (string.IsNullOrEmpty(szSignCert))
                    {
                        ComFunction.ShowLog("未设置初始化参数");
                    }
                    else
                    {
                        strJSPlatinfo = szSignCert;
                    }
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JSSNCA证书初始化异常：" + e.Message + Environment.NewLine
                    + "JSSNCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// If InitSignCer finds nothing, SignCer stays null and the dereference throws. The catch
        /// then logs it and returns an empty string, as the other getters in this group do.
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
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JSSNCA证书获取序列号异常：" + e.Message + Environment.NewLine
                    + "JSSNCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Strips a trailing parenthesised number from the certificate's friendly name.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                string strRtn = SignCer.FriendlyName;

                // The greedy (.+) keeps everything before the last parenthesised number, and any
                // text after that number is dropped too. For example, "Acme(0033)" gives "Acme".
                Regex regex = new Regex(@"(.+)(\(\d+\))", RegexOptions.IgnoreCase | RegexOptions.Compiled);
                MatchCollection matchcollection = regex.Matches(strRtn);
                if (matchcollection.Count > 0)
                {
                    strRtn = matchcollection[0].Groups[1].Value;
                }

                // Repeats the step for full-width parentheses, so "Acme（0033）" also gives "Acme".
                Regex regex1 = new Regex(@"(.+)(\（\d+\）)", RegexOptions.IgnoreCase | RegexOptions.Compiled);
                matchcollection = regex1.Matches(strRtn);
                if (matchcollection.Count > 0)
                {
                    strRtn = matchcollection[0].Groups[1].Value;
                }

                return strRtn;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JSSNCA证书获取单位名称异常：" + e.Message + Environment.NewLine
                    + "JSSNCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the expiry time in the text form the certificate object provides.
        /// </summary>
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
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JSSNCA证书获取证书有效期异常：" + e.Message + Environment.NewLine
                    + "JSSNCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the signing certificate's Issuer, loading the certificate first if needed.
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
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JSSNCA证书获取证书颁发者异常：" + e.Message + Environment.NewLine
                    + "JSSNCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Has no try block, so exceptions thrown while loading reach the caller. An empty string
        /// is returned only when loading leaves SignCer null.
        /// </summary>
        public override string GetCertSubject()
        {
            if (SignCer == null)
            {
                InitSignCer();
            }
            return SignCer == null ? "" : SignCer.OrganizationCode;
        }

        /// <summary>
        /// GetSealInfo uses this content as the seal's signcert value.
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
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JSSNCA证书获取签名证书公钥异常：" + e.Message + Environment.NewLine
                    + "JSSNCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Produces a PKCS#1 signature over strData with the key's signing certificate. On failure
        /// it logs the original text along with the error and returns an empty string.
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
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JSSNCA签名异常：" + e.Message + Environment.NewLine
                    + "JSSNCA错误堆栈为：" + e.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// Builds a certificate from the caller's base64 text and checks the signature against it.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, String strAddress, short intPort, short intSerVerify)
        {
            try
            {
                SignCer4Verify = (CertificateXClass)CertificateCollectionX.CreateCertificateBase64(strCer);
                // A PKCS1Verify result of 0 means the signature passed, and the method returns
                // "1". Any other result, or an exception, returns "0".
                if (SignCer4Verify.PKCS1Verify(StrDs, strOrgData).ToString() == "0")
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
                WriteLog(LogLevel.Error, "JSSNCA验签异常：" + e.Message + Environment.NewLine
                    + "JSSNCA错误堆栈为：" + e.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }
        /// <summary>
        /// The string convention here is the reverse of DataVerify: a local PKCS1Verify result of 0
        /// returns "0" at once. When the local check rejects the signature, DataVerifyOnServer_JSCA
        /// is tried, and DataVerifyOnServer_CFCA runs only if that one returns "1". So "0" comes
        /// back when any of the three checks accepts the signature. An exception returns "1".
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                string strRtn = "1";
                // Creates the collection itself, so this method also works when CAInit has not
                // run.
                if (CertificateCollectionX == null)
                {
                    CertificateCollectionX = new CertificateCollectionXClass();
                }
                SignCer4Verify = (CertificateXClass)CertificateCollectionX.CreateCertificateBase64(Cer);
                if (SignCer4Verify.PKCS1Verify(Ds, OrgDate).ToString() == "0")
                {
                    strRtn = "0";
                }
                else
                {
                    strRtn = DataVerifyOnServer_JSCA(OrgDate, Cer, Ds);
                    if (strRtn == "1")
                    {
                        strRtn = DataVerifyOnServer_CFCA(OrgDate, Cer, Ds);
                    }

                }
                return strRtn;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JSSNCA服务器验签异常：" + e.Message + Environment.NewLine
                    + "JSSNCA错误堆栈为：" + e.StackTrace);
                return "1";
            }
        }

        /// <summary>
        /// Creates the COM object from its CLSID on first use and sets Debug_ to 0 before each
        /// call. It then invokes gtVerifySignatrue by late binding with the data, certificate,
        /// signature and 1. Only a result whose text is "0" gives "0"; a null or any other result
        /// gives "1". Exceptions are not caught here, so they reach DataVerifyOnServer, which
        /// returns "1".
        /// </summary>
        public string DataVerifyOnServer_JSCA(string OrgDate, string Cer, string Ds)
        {
            object rtn = null;
            if (JSverify == null)
            {
                Type ActType;
                ActType = Type.GetTypeFromCLSID(new Guid("DB61A0CF-C62F-454F-AA74-9235C8A08EDB"));
                JSverify = Activator.CreateInstance(ActType);
            }
            JSverify.GetType().InvokeMember("Debug_", BindingFlags.SetProperty, null, JSverify, new object[] { 0 });
            rtn = JSverify.GetType().InvokeMember("gtVerifySignatrue", BindingFlags.InvokeMethod, null, JSverify,
                new object[] { OrgDate, Cer, Ds, 1 });
            if (rtn != null && rtn.ToString() == "0")
            {
                return "0";
            }
            return "1";
        }
        /// <summary>
        /// Creates the COM object from its CLSID on first use.
        /// </summary>
        public string DataVerifyOnServer_CFCA(string OrgDate, string Cer, string Ds)
        {
            if (g_clsCFVerify == null)
            {
                Type ActType;
                ActType = Type.GetTypeFromCLSID(new Guid("1251A5BD-8972-47E8-8BBC-78C70EAF12A6"));
                g_clsCFVerify = Activator.CreateInstance(ActType);
            }

            // The casts pass the numeric arguments as 16-bit values in the seven-argument
            // DataVerify call. A result of "1" from that call is translated into this chain's
            // accepted value "0"; anything else gives "1".
            object rtn = g_clsCFVerify.GetType().InvokeMember("DataVerify", BindingFlags.InvokeMethod, null, g_clsCFVerify, new object[] { OrgDate, Cer, Ds, (short)0, "", (short)0, (short)1 }).ToString();
            if (rtn != null && Convert.ToString(rtn) == "1")
            {
                return "0";
            }
            return "1";
        }

        /// <summary>
        /// Returns the encryption certificate's content, loading it first if needed, or an empty
        /// string on failure.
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
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JSSNCA证书获取加密证书公钥异常：" + e.Message + Environment.NewLine
                    + "JSSNCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 根据传入的公钥进行加密
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCertPath"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string encData = "";
            // Chooses between two sources. A path that names an existing file is read as a PEM
            // certificate and used for sealing. A null, empty or missing path falls through to the
            // key's encryption certificate.
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tJSSNCA使用软证书加密");
                string strCert = System.IO.File.ReadAllText(strCertPath);
                // Keeps only the base64 body. For example, "-----BEGIN
                // CERTIFICATE-----\r\nMIIB\r\nQQ==\r\n-----END CERTIFICATE-----" becomes
                // "MIIBQQ==". The separate "\r" and "\n" replacements also handle files that use
                // only one kind of line break.
                strCert = strCert
                    .Replace("-----BEGIN CERTIFICATE-----", "")
                    .Replace("-----END CERTIFICATE-----", "")
                    .Replace("\r\n", "");
                strCert = strCert.Replace("\r", "");
                strCert = strCert.Replace("\n", "");
                try
                {
                    // Needs the collection from CAInit. If it is null the call throws, and the
                    // catch below turns that into an empty string.
                    CertificateXClass fileCer = (CertificateXClass)CertificateCollectionX.CreateCertificateBase64(strCert);

                    encData = fileCer.EnvSeal(strData);
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "JSSNCA证书公钥加密异常：" + ex.Message + Environment.NewLine
                        + "JSSNCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("\tJSSNCA使用CA锁加密");
                try
                {
                    // Reloads the encryption certificate on every call, so the dialog can appear
                    // again when the key holds several matching certificates.
                    InitEncCer();
                    encData = EncCer.EnvSeal(strData);
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "JSSNCA读Key加密异常：" + ex.Message + Environment.NewLine
                        + "JSSNCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            return encData;
        }

        /// <summary>
        /// 解密过程
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            // Called outside the try block, so an exception while loading reaches the caller
            // instead of becoming an empty string.
            InitEncCer();
            try
            {
                // The opened envelope is treated as base64 text and decoded as UTF-8. For example,
                // an EnvOpen result of "YWJj" gives the bytes 61 62 63 and then "abc". A result
                // that is not valid base64 throws, which ends in the catch.
                byte[] strDatabyte = Convert.FromBase64String(EncCer.EnvOpen(strData));
                return Encoding.UTF8.GetString(strDatabyte);
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JSSNCA数据解密异常：" + e.Message + Environment.NewLine
                    + "JSSNCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override StringBuilder EpClientJS()
        {
            // Builds the page-side script. The functions it emits reach the page objects through
            // $$, using the same ids that EpClientObj emits where they overlap.
            StringBuilder objScript = new StringBuilder();

            string JSJGID = GetIssuer();
            // The issuer list is encoded as GB2312 bytes and then base64, and that text is placed
            // in the client's CF_Issuer_Contains. The server loaders pass the plain text instead.
            var bytes = Encoding.GetEncoding("GB2312").GetBytes(JSJGID);
            string strbase64 = Convert.ToBase64String(bytes, 0, bytes.Length);
            // The license key comes from the JSLicenseKey setting and falls back to the built-in
            // literal. It is inserted into a quoted literal in QianZhangInfo.
            string licensekey = ConfigurationManager.AppSettings["JSLicenseKey"];
            if (string.IsNullOrEmpty(licensekey))
            {
                licensekey = @"<JS_LICENSE_KEY>";
            }

            // Page-level globals shared by the emitted functions. InitSignCer and InitEncCer fill
            // SignCer and EncCer, and EncryCertInit fills Encrycrtx.
            objScript.AppendLine("var SignCer=null; var EncCer=null;var Encrycrtx='';");
            // Decodes base64 into a string with one character per byte value, without UTF-8
            // decoding. It returns '' when the length is not a multiple of 4 or when a character
            // falls outside the base64 alphabet. For example, "YWJj" gives "abc" and "YWJ" gives
            // ''.
            objScript.AppendLine(@"function decode64(input){ var keyStr = ""ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/="";
var output = '';var chr1, chr2, chr3 = '';var enc1, enc2, enc3, enc4 = '';var i = 0;
if (input.length % 4 != 0) { return ''; } 
var base64test = /[^A-Za-z0-9\+\/\=]/g; if (base64test.exec(input)) { return '';} do { 
enc1 = keyStr.indexOf(input.charAt(i++)); enc2 = keyStr.indexOf(input.charAt(i++)); 
enc3 = keyStr.indexOf(input.charAt(i++)); enc4 = keyStr.indexOf(input.charAt(i++)); 
chr1 = (enc1 << 2) | (enc2 >> 4); chr2 = ((enc2 & 15) << 4) | (enc3 >> 2);
 chr3 = ((enc3 & 3) << 6) | enc4;  output = output + String.fromCharCode(chr1);  
if (enc3 != 64) { output += String.fromCharCode(chr2); }
 if (enc4 != 64) { output += String.fromCharCode(chr3); }
 chr1 = chr2 = chr3 = '';enc1 = enc2 = enc3 = enc4 = '';
 } while (i < input.length); return output;}");
            // Returns str unchanged only when it consists solely of base64 alphabet characters,
            // and otherwise returns ''. For example, "ab+/=" passes and "a b" gives ''.
            objScript.AppendLine(@"function IsValidSk(str) { var reg='/^[a-zA-Z0-9+/=]+$/';if(!eval(reg).test(str)){return '';}return str;}");
            // Client version of InitSignCer. Only a Load result of 1 takes GetAt(0); every other
            // result, 0 included, opens the selection dialog.
            objScript.AppendLine(@"function InitSignCer(){
 try{
  $$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll';
   $$('CertificateCollectionX').CryptoInterface = 3;
   $$('CertificateCollectionX').Quiet = 1; 
   $$('CertificateCollectionX').CF_KeyUsage = 0x20; 
   $$('CertificateCollectionX').CF_Issuer_Contains = '" + strbase64 + @"';
   var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);}else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}
   }catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
            // Client version of InitEncCer with the same branching as the client InitSignCer,
            // filling the global EncCer.
            objScript.AppendLine(@"function InitEncCer(){
 try{
 $$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll';
 $$('CertificateCollectionX').CryptoInterface = 3;
 $$('CertificateCollectionX').Quiet = 1; 
 $$('CertificateCollectionX').CF_KeyUsage = 0x10; 
 $$('CertificateCollectionX').CF_Issuer_Contains = '" + strbase64 + @"';
 var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer  = $$('CertificateCollectionX').GetAt(0);}else{ EncCer  = $$('CertificateCollectionX').SelectCertificateDialog();}
 }catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");
            //初始化证书
            objScript.AppendLine(@"EpCaObj.prototype.InitClientCert = function () { 
  try{
        InitSignCer(); InitEncCer();if(SignCer) return true;else return false;
     }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}
 ");

            // Writes the serial number into the element whose id is the literal text '[PID]SN' and
            // also returns it. The other prototype getters follow the same pattern with their own
            // ids.
            objScript.AppendLine(@"EpCaObj.prototype.ClientSignCertSN = function () {try{ 
                        var rtn = SignCer.SerialNumber;
                        $$('[PID]SN').value=rtn;return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}
    ");

            // Unlike GetCertUnitName, the client pattern also removes an optional "_digits"
            // suffix, and the global replace covers every match. For example, "Acme(12)_3" gives
            // "Acme".
            objScript.AppendLine(@"EpCaObj.prototype.ClientSignCertCN = function () {try{
        var rtn = SignCer.FriendlyName; 
        rtn = rtn.replace(/(.+)(\(\d+\))(_\d+)?/g,'$1');
        rtn = rtn.replace(/(.+)(\（\d+\）)(_\d+)?/g,'$1');
        $$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}
    ");
            //签名证书的信息
            objScript.AppendLine(@"EpCaObj.prototype.SignCert = function () {try{  
        var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}
    ");
            // Reads the encryption certificate rather than the signing one and stores it under the
            // '[PID]EPublicKey' id.
            objScript.AppendLine(@"EpCaObj.prototype.EncCert = function () {try{  
        var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}
    ");
            // Reads the device serial from the DeviceAx object with argument 0, the same call
            // GetDeviceNum makes on the server side.
            objScript.AppendLine(@"EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('DeviceAx').Alvorio_GetDevSN(0);$$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}
    ");
            // Takes the key identifier from EncCer, the same source GetCertSKID uses.
            objScript.AppendLine(@"EpCaObj.prototype.CertSubjectKeyID = function () {try{  
        var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}
    ");

            // Client counterpart of GetCertValidDate.
            objScript.AppendLine(@"EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}
    ");
            // Registers the embedded license only when it is neither the text 'null' nor empty,
            // then reads seal info from JSAx. This mirrors the server-side GetSignatureInfo_XS.
            objScript.AppendLine(@"EpCaObj.prototype.QianZhangInfo = function (xh) {try{
var licensekey= '" + licensekey + @"';
if(licensekey!='null' && licensekey!='') $$('JSAx').XSAddAboutLicense(licensekey);
var rtn = $$('JSAx').ReadSealInfo(); $$('[PID]QZ').value=rtn;
return rtn;}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}
    ");
            //数据签名
            objScript.AppendLine(@"EpCaObj.prototype.SignData = function (OrgData) {try{$$('[PID]OrgData').value=OrgData; 
        var rtn = SignCer.PKCS1String(OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}
    ");
            //数据验签
            objScript.AppendLine(@"EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{
           if(SingCerInfo==''||SinInfo=='') return false;
              return $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo).PKCS1Verify(SinInfo, OrgData)== 0; }catch(ex){ThrowEx('数据验签出现异常!');}}
    ");

            //加密
            objScript.AppendLine(@"EpCaObj.prototype.Encrypt = function (OrgData) {try{return EncCer.EnvSeal(OrgData); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");

            //解密
            objScript.AppendLine(@"EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ if(JiaMiData =='') return '';
            var rtn = '';
            InitEncCer();
           rtn = EncCer.EnvOpen(JiaMiData); if(rtn !==''){rtn = decode64(rtn); return IsValidSk(rtn);}
            return rtn;} catch(ex){ThrowEx('解密过程出现异常');}}");

            // Writes the envelope into B64SessionKey and calls gtDecryptSessionKey. When that call
            // returns 0, the same property is read back as the decrypted value; otherwise the
            // function returns ''.
            objScript.AppendLine(@"EpCaObj.prototype.Decrypt1=function(JiaMiData){try{if(JiaMiData =='') return '';
            $$('JsEnDecrypt').Debug_=0;
            $$('JsEnDecrypt').B64SessionKey=JiaMiData;
            var rtn=$$('JsEnDecrypt').gtDecryptSessionKey();
            if(rtn==0){return $$('JsEnDecrypt').B64SessionKey;}
            else{ return ''; }}
            catch(ex){
            ThrowEx('解密过程出现异常，可能的原因：'+ex.description)
            }}");

            // Hands decryption entirely to the DeCryptOCX object's GetDeCryptSK.
            objScript.AppendLine(@"EpCaObj.prototype.Decrypt2 = function (JiaMiData) {try{ if(JiaMiData =='') return '';
                  return $$('DeCryptOCX').GetDeCryptSK(JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            // Calls EncryCertInit to choose Encrycrtx, opens the envelope with it, and turns the
            // result into text with a base64 helper created from the netonex object.
            objScript.AppendLine(@"EpCaObj.prototype.Decrypt3 = function(JiaMiData) {
         try{ if(JiaMiData =='') return '';this.EncryCertInit(); 
         colx = $$('netonex').CreateCertificateCollectionXInstance(); b64x = $$('netonex').CreateBase64XInstance(); colx.CF_KeyUsage=16; 
         colx.CryptoInterface = 3; colx.load(); var cipherData = Encrycrtx.EnvOpen(JiaMiData); 
          return b64x.DecodeString(cipherData); }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");

            //业务用到的一些权限控制
            objScript.AppendLine(@"EpCaObj.prototype.CheckPin = function (pwd) { try{
 return $$('iWebOA').CheckUserPin(28, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            // Returns the signing certificate's issuer. IsUnit uses this value for its
            // classification.
            objScript.AppendLine(@"EpCaObj.prototype.Bfjg = function () { try{ return SignCer.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // Has no try block, so a missing SignCer raises the browser's own error instead of
            // going through ThrowEx.
            objScript.AppendLine(@"EpCaObj.prototype.ClientOrganizationID = function () {  return SignCer.OrganizationCode;}");
            // Uses a separate collection created from netonex with a key-usage value of 16, which
            // equals the 0x10 used by InitEncCer. A Load result of 1 takes the single certificate;
            // anything else opens the selection dialog.
            objScript.AppendLine(@"EpCaObj.prototype.EncryCertInit = function (){try{ colx = $$('netonex').CreateCertificateCollectionXInstance(); 
                         colx.CF_KeyUsage=16; colx.CryptoInterface = 3; colx.load();
 var i = colx.Load();if (i == 1){Encrycrtx = colx.GetAt(0);}else{Encrycrtx = colx.SelectCertificateDialog(); Encrycrtx.Quiet = 1; }}catch(ex){ThrowEx('初始化证书出现异常，请检查锁是否插好!');}}");
            // Client form of GetCerType, where true corresponds to 1 and false to 2. Its substring
            // tests are case-sensitive and require the match to start after index 0. It returns
            // false for the last named issuer when the subject lacks 'org', whereas GetCerType
            // returns 1 in that case.
            objScript.AppendLine(@"EpCaObj.prototype.IsUnit = function (){
    try{
        var Bfz = this.Bfjg(); 
        var sub = SignCer.Subject;if(Bfz.lastIndexOf('OU=JSCA')>0||Bfz.lastIndexOf('GXCA')>0) {if(sub.lastIndexOf('entCert')>0) return true;return false;} else if (Bfz.lastIndexOf('CFCA')>0){var str = sub.split('@')[1];if(str.substring(0,1)=='0')return false;return true;}else if (Bfz.lastIndexOf('智慧')>0){if(sub.lastIndexOf('org')>0) return true;return false;}else {return true;}}catch(ex){ThrowEx('初始化证书出现异常，请检查锁是否插好!');}}");
            // Talks to a local HTTP service at rootUrl plus ':' plus the port. The working port is
            // remembered in a cookie named after catype. Init probes the cookie port and calls
            // recon when the reply's CAType differs or the probe fails. connect is a synchronous
            // GET with a 150 ms timeout. PostMsg sends JSON synchronously with a 6000 ms timeout,
            // returns the parsed reply, and rethrows on failure.
            objScript.AppendLine(@"var iWebNet={config:{rootUrl:""https://caclient.example"",catype:-1,def_port:'21345' ,port:'21345'},Init:function(catype,port){if(!catype)return;iWebNet.config.catype=catype;csp=$.cookie(catype+'_port');if(csp){iWebNet.config.port=csp}if(port){iWebNet.config.def_port=port}iWebNet.connect(iWebNet.config).done(function(data){if(data.CAType==iWebNet.config.catype){$.cookie(catype+""_port"",port)}else{iWebNet.recon(catype)}}).fail(function(data){iWebNet.recon(catype)})},recon:function(catype){var i=iWebNet.config.def_port;for(;i<iWebNet.config.def_port+1;i++){iWebNet.config.port=i;iWebNet.connect(iWebNet.config).done(function(data){i=999999;$.cookie(catype+""_port"",i)})}if(i==1000000){}else{iWebNet.showMsg('程序启动失败，请重装驱动后重启电脑尝试。')}},connect:function(cfg){$.support.cors=true;return $.ajax({type:'get',dataType:'json',async:false,beforeSend: function(){},url:cfg.rootUrl+"":""+cfg.port,timeout:150})},showMsg:function(s){if(!window.alvorio){alert(s)}else{alert(s)}},PostMsg:function(data){var rtn='';$.ajax({type:'post',dataType:'json',async:false,beforeSend: function(){},data:JSON.stringify(data),url:iWebNet.config.rootUrl+"":""+iWebNet.config.port,timeout:6000}).done(function(d){rtn=d}).fail(function(jqXHR,textStatus,errorThrown){throw errorThrown;});return rtn},Prepare:function(qrtype){return{'body':{'qrinfo':{'qrcodetype':qrtype}}}}};");
            // Posts a request of type 'CheckCert' that carries lic, and returns
            // body.qrinfo.ext.res from the reply. It returns '' when PostMsg produced ''.
            objScript.AppendLine(@"EpCaObj.prototype.CheckCert = function (lic) {try{var CCData={'body':{'qrinfo':{'ext':{'lic':lic },'qrcodetype':'CheckCert'}}};var rtncc=iWebNet.PostMsg(CCData);if(rtncc!=''){return rtncc.body.qrinfo.ext['res']; }return '';}catch(ex){ThrowEx('组件异常!');}}");
            return objScript;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder objScript = new StringBuilder();
            // Emits zero-sized object tags identified by CLSID. Their ids are the names the script
            // from EpClientJS looks up through $$.
            objScript.AppendLine(@"<object classid='clsid:68210AC9-5DD1-45E1-AAC8-631FCB55456F' width='0' height='0' id='CertificateCollectionX'></object>");

            objScript.AppendLine(@"<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");
            objScript.AppendLine(@"<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='JSAx' ></object>");
            objScript.AppendLine(@"<object classid='clsid:F11BC838-0D56-47F4-8984-99325F03B6BB' height='0' width='0' id='JsEnDecrypt' ></object>");
            objScript.AppendLine(@"<object classid='clsid:701E42AC-2274-4703-8CE4-68D74C61315C' height='0' width='0' id='DeCryptOCX'  ></object>");

            objScript.AppendLine(@"<object classid='clsid:EC336339-69E2-411A-8DE3-7FF7798F8307' width='0' height='0' id='netonex'></object>");
            objScript.AppendLine(@"<object classid='clsid:358327D8-B2C5-402F-B1F5-DD89FAA68E1A' width='0' height='0' id='MutiQZ'></object>");

            return objScript;
        }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder objScript = new StringBuilder();

            return objScript;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// Fixed value for this driver.
        /// </summary>
        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// Returns the organization code of the signing certificate, the same value GetCertSubject
        /// returns.
        /// </summary>
        public override string GetUnitOrgNum()
        {
            if (SignCer == null)
            {
                InitSignCer();
            }
            return SignCer == null ? "" : SignCer.OrganizationCode;
        }
        /// <summary>
        /// 获取硬件介质号
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            try
            {
                // Creates a new component object on each call and asks it for the device serial
                // with argument 0.
                CertXClass certx = new CertXClass();
                string deviceSN = certx.Alvorio_GetDevSN(0).ToString();
                return deviceSN;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JSSNCA驱动获取硬件介质号异常：" + e.Message + Environment.NewLine
                    + "JSSNCA错误堆栈为：" + e.StackTrace);
                // Unlike most getters here, this one rethrows after logging, so callers see the
                // failure instead of an empty string.
                throw e;
            }
        }


        /// <summary>
        /// Returns 1 when the control's CheckUserPin returns 1, 0 for any other result, and 2 when
        /// an exception occurs.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            AxDocEdit docEdit = null;
            try
            {
                // The ActiveX wrapper is added to a form between BeginInit and EndInit so that the
                // underlying control is created before CheckUserPin is called on it. The form is
                // never shown.
                docEdit = new AxDocEdit();
                Form frm = new Form();
                ((System.ComponentModel.ISupportInitialize)docEdit).BeginInit();
                frm.Controls.Add(docEdit);
                ((System.ComponentModel.ISupportInitialize)docEdit).EndInit();
                if (docEdit.CheckUserPin(100, strPwd, "") == 1)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }

            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JSSNCA驱动密码校验失败：" + e.Message + Environment.NewLine
                    + "JSSNCA错误堆栈为：" + e.StackTrace);
                return 2;
            }
            finally
            {
                // Disposes the control even when the check throws. The disposal happens after the
                // return value has already been chosen.
                if (docEdit != null)
                {
                    docEdit.Dispose();
                }
                docEdit = null;
            }
        }

        /// <summary>
        /// 证书的类型
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            // Returns 1 or 2 according to the issuer and subject of the signing certificate.
            if (SignCer == null)
            {
                InitSignCer();
            }


            // The issuer is upper-cased and the subject lower-cased, so the tests below ignore
            // case on both.
            string Issuer = SignCer.Issuer.ToUpper();
            string subject = SignCer.Subject.ToLower();

            // For the first two issuer markers, a subject containing "entcert" gives 1 and any
            // other subject gives 2.
            if (Issuer.Contains("JSCA") || Issuer.Contains("GXCA"))
            {
                if (subject.Contains("entcert"))
                {
                    return 1;
                }
                else
                {
                    return 2;
                }
            }
            else if (Issuer.Contains("CFCA"))
            {
                // Looks at the text after the first '@' in the subject. For example,
                // "cn=acme@0123" gives "0123", which starts with '0' and returns 2; "cn=acme@9123"
                // returns 1. A subject without '@' throws, and nothing in this method catches it.
                if (subject.Split('@')[1].Substring(0, 1) == "0")
                {
                    return 2;
                }
                return 1;

            }
            else if (Issuer.Contains("智慧") && subject.Contains("org"))
            {
                if (subject.Contains("org"))
                {
                    return 1;
                }
                else
                {
                    return 2;
                }
            }
            // Any other issuer counts as 1, and so does the last named issuer, whose branch can
            // only return 1.
            return 1;
        }

        /// <summary>
        /// 验证证书是否有效，主要验证证书的可用性
        /// </summary>
        /// <returns></returns>
        public override string CheckCert()
        {
            // Without platform info the method returns the plain string "1" rather than a JSON
            // object.
            if (string.IsNullOrEmpty(strJSPlatinfo))
            {
                return "1";//不验证
            }
            JObject platInfoJson = null;
            try
            {
                // Expects a JSON object with string properties PlatInfo and ErrorMsg, where
                // PlatInfo is a '@'-separated list of accepted values.
                platInfoJson = JObject.Parse(strJSPlatinfo);
                string strPlatInfo = platInfoJson["PlatInfo"].ToString();
                string[] strarray = strPlatInfo.Split('@');
                string errorMessage = platInfoJson["ErrorMsg"].ToString();
                if (SignCer == null)
                {
                    InitSignCer();
                }
                string s = SignCer.Subject;
                // A subject that lacks the fixed marker (checked case-insensitively) is rejected
                // with code 0 and the configured ErrorMsg.
                if (!s.ToUpper().Contains("JSHR"))
                {
                    return "{\"code\": 0 ,\"errormsg\": \"" + errorMessage + "\"}";
                }
                string commonName = "";
                // Takes the CN value from just after the first "CN=" up to the next comma or the
                // end of the subject. A subject without "CN=" makes IndexOf(',', -1) throw, which
                // ends in the catch.
                int l = s.IndexOf("CN=");
                int m = s.IndexOf(',', l);
                if (m == -1)
                {
                    commonName = s.Substring(l + 3, s.Length - l - 3);
                }
                else
                {
                    commonName = s.Substring(l + 3, m - l - 3);
                }
                // Uses the fourth '@' segment of the CN. For example, with PlatInfo "A1@B2" and CN
                // "x@y@z@B2", s2 is "B2", it matches exactly, and code 1 is returned. A CN with
                // fewer than four segments throws, which ends in the catch.
                string s2 = commonName.Split('@')[3];

                foreach (string str in strarray)
                {
                    if (s2.Equals(str))
                    {
                        return "{\"code\": 1 ,\"errormsg\": \"\"}";
                    }
                }
                return "{\"code\": 0 ,\"errormsg\": \"" + errorMessage + "\"}";
            }
            catch (Exception)
            {
                // A malformed JSON string, a missing property, or a certificate that cannot be
                // loaded all produce code 0 with a fixed message.
                return "{\"code\": 0 ,\"errormsg\": \"证书获取异常，请检查驱动是否装好\"}";
            }
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // Returns three fixed base64 entries and reads nothing from the key.
            var dic = new Dictionary<string, string>() {
           {"数据原文","MQ=="},
          {"数据公钥","MIIEVzCCA8CgAwIBAgIMadHJ518s6L0E6Y47MA0GCSqGSIb3DQEBBQUAMIGOMQ0wCwYDVQQGHgQAQwBOMQ8wDQYDVQQIHgZsX4LPdwExDzANBgNVBAceBlNXTqxeAjEvMC0GA1UECh4mbF+Cz3cBdTVbUFVGUqGLwU5mi6SLwU4tX8NnCZZQjSNO+1FsU/gxETAPBgNVBAseCABKAFMAQwBBMRcwFQYDVQQDHg4ASgBTAEMAQQBfAEMAQTAeFw0xMDExMjMwNzE2MjZaFw0xNDA3MjMwODEwMDBaMIIBHDEbMBkGA1UEAR4SADEAMgAzADQANQA2ADcAOABYMRkwFwYDVQQtHhAAZQBuAHQAQwBlAHIAdAAyMScwJQYDVQQfHh4AMwAyADAANQAwADIAMQAyADMANAA1ADYANwA4AFgxDTALBgNVBAYeBABDAE4xDzANBgNVBAgeBmxfgs93ATEPMA0GA1UEBx4Ggs9d3l4CMSUwIwYDVQQKHhyCz13eWSlec08ai6FeCE6LUqFiQGcJllBRbFP4MQ8wDQYDVQQLHgYAMAAzADMxHzAdBgNVBCoeFgB6AGIAZABsADAAMAAwADAAMAAxADUxLzAtBgNVBAMeJoLPXd5ZKV5zTxqLoV4ITotSoWJAZwmWUFFsU/gAKAAwADMAMwApMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQDVIwCGfAIiFJpHi3tBbEp4kAnlN1ntqJBt5/XsqpwSTHA/r+kEt+jU6iDbRs/imq22rpAzqIfwV0cNpS1+YhQvIluaRuAxR16KF2NHK1TXjH/ADG3VVKQ3RE6kBfYaPatqqsNtAg+h2OFko7s7pFVCc9RUs/IKQK1x1u7j9jsP4QIDAQABo4IBJzCCASMwDwYDVR0TAQEABAUwAwEBADAOBgNVHQ8BAQAEBAMCAMAwKgYDVR0lAQEABCAwHgYIKwYBBQUHAwIGCCsGAQUFBwMEBggrBgEFBQcDCDAiBgNVHSMBAQAEGDAWgBRWwMgRVFU2Bkp97SZQ6Ii9t6N6CTBKBggrBgEFBQcBAQEBAAQ7MDkwNwYIKwYBBQUHMAKGK2h0dHA6Ly8xMC4xMDguNS4yOjg4ODAvZG93bmxvYWQvSlNDQV9DQS5jZXIwQgYDVR0fAQEABDgwNjA0oDKgMIYuaHR0cDovL3d3dy5qc2NhLmNvbS5jbi9jcmxkb3dubG9hZC9KU0NBX0NBLmNybDAgBgNVHQ4BAQAEFgQUPS9mGpZ7cypBdH46uRUfnmHTI4IwDQYJKoZIhvcNAQEFBQADgYEAMdwYy6g/FhkT9H6GCI7cXwFfKhdMndvdMcfap+2qeLOwfdcsubV+0RHs02sx+x/FBrlZSeYg0aBoNDSR+gR8z1v24OvazsUAg/aUYxHtX7hOGeDajzxub9A4rc5U3w//iadJgHJWKIGGOJVlpaMBf8aHbiMVLaeCRsDHC3cMrXw="},
          {"数据签名值","5/coT2Y0Hvo1gzYlRIgA9Ll4qhuiXspT1ppxuWnZH2nP7WS3Zvs99r+EFBBweIQni+xoHbzHhrdGVyjQI75qVMtFUE6yuTVTy8BDAIePvLOR2mbAeR+LmcaETn7kPFtmCNsU8K6N0+LGkNo0HDu5i6eYuAwvFNY+emrxza3JIpI="}
        };
            return dic;
        }


        /// <summary>
        /// Returns the subject key identifier of the encryption certificate, loading it first if
        /// needed.
        /// </summary>
        public override string GetCertSKID()
        {
            try
            {
                if (EncCer == null)
                {
                    InitEncCer();
                }
                return EncCer.CertSubjectKeyID;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JSSNCA证书获取使用者秘钥标识符异常：" + e.Message + Environment.NewLine
                  + "JSSNCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }



        public string GetSignatureInfo_XS(string lic)
        {
            // The form is made visible but placed off-screen and kept off the taskbar, so the
            // hosted ActiveX control gets a live window without the user seeing it.
            Form fm = new Form();
            fm.Visible = true;
            fm.Location = new Point(-10000, -10000);
            fm.ShowInTaskbar = false;
            fm.Size = new System.Drawing.Size(500, 500);
            try
            {
                AxOCXTOCHENLib.AxOcxToChen ax = new AxOCXTOCHENLib.AxOcxToChen();
                ax.Location = new System.Drawing.Point(-22000, -22000);
                // Dock Fill overrides the location set just above and sizes the control to the 500
                // by 500 form.
                ax.Dock = DockStyle.Fill;
                ax.Location = new System.Drawing.Point(0, 0);
                ax.Name = "axOcxToChen1";
                fm.Controls.Add(ax);
                // Registers the license only when one is given, and then reads the seal info.
                if (!string.IsNullOrEmpty(lic))
                {
                    ax.XSAddAboutLicense(lic);
                }

                string rt = ax.ReadSealInfo();
                if (string.IsNullOrEmpty(rt))
                {
                    return "";
                }
                return rt;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JSSNCA获取签章信息异常：" + e.Message + Environment.NewLine
              + "JSSNCA错误堆栈为：" + e.StackTrace);
                return "";
            }
            finally
            {
                // Disposing the form also disposes the control added to it, on both the success
                // and the failure path.
                if (fm != null)
                {
                    fm.Dispose();
                }

                fm = null;
            }


        }
        public string GetSignatureInfo_H5(string lic)
        {
            // The seal area comes from the ocxQzArea setting and defaults to "3". A non-numeric
            // setting makes Convert.ToInt32 throw inside the try block, so the method returns an
            // empty string.
            string ocxquarea = ConfigurationManager.AppSettings["ocxQzArea"];
            if (string.IsNullOrEmpty(ocxquarea))
            {
                ocxquarea = "3";
            }
            AxEpH5ToolLib.AxEpH5Tool ax;
            Form frm = null;
            try
            {
                ax = new AxEpH5ToolLib.AxEpH5Tool();

                frm = new Form();
                ((System.ComponentModel.ISupportInitialize)ax).BeginInit();
                frm.Controls.Add(ax);
                ((System.ComponentModel.ISupportInitialize)ax).EndInit();
                // Receives the whole licence string, including any '|' separators, while the
                // fallback in GetSignatureInfo passes only the first part to GetSignatureInfo_XS.
                string rt = ax.ReadImgData(Convert.ToInt32(ocxquarea), lic);
                if (string.IsNullOrEmpty(rt))
                {
                    return "";
                }
                return rt;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JSSNCA获取签章信息异常 11 ：" + e.Message + Environment.NewLine
              + "JSSNCA错误堆栈为 11：" + e.StackTrace);
                return "";
            }
            finally
            {
                if (frm != null)
                {
                    frm.Dispose();
                }

                frm = null;
            }
        }

        /// <summary>
        /// With an empty licence, the built-in two-part licence is used.
        /// </summary>
        public override string GetSignatureInfo(string licence = "")
        {
            if (string.IsNullOrEmpty(licence))
            {
                licence = @"<JS_LICENSE_KEY>|<H5_LICENSE_KEY>";
            }
            string sealInfo = "";
            // A licence containing '|' tries the H5 reader first with the whole string and falls
            // back to the XS reader with the part before the first '|'. For example, "A|B" calls
            // GetSignatureInfo_H5("A|B") and then, if that returns nothing,
            // GetSignatureInfo_XS("A"). A licence without '|' goes straight to the XS reader.
            if (licence.Contains("|"))
            {
                sealInfo = GetSignatureInfo_H5(licence);
                if (string.IsNullOrEmpty(sealInfo))
                {
                    sealInfo = GetSignatureInfo_XS(licence.Split('|')[0]);
                }
            }
            else
            {
                sealInfo = GetSignatureInfo_XS(licence);
            }


            return sealInfo;


        }
        /// <summary>
        /// index is passed to GetSignatureInfo as its licence argument. The GetCertDN and GetCertSN
        /// results are discarded; those calls only load SignCer when it is still null.
        /// </summary>
        public override string GetSealInfo(string index)
        {
            try
            {
                WriteLog(LogLevel.Info, "JSSNCA获取签章信息111：");
                this.GetCertDN("");
                this.GetCertSN();
                string strCert = this.GetCertConext();
                string strCertVD = this.GetCertValidDate();
                string strCertName = this.GetCertUnitName();
                JArray sealInfos = new JArray();
                // One JSQZInfo object is reused for every seal, with the certificate fields set
                // once and the seal fields overwritten on each pass.
                JSQZInfo jsQZInfo = new JSQZInfo();
                jsQZInfo.certname = strCertName;
                jsQZInfo.signcert = strCert;
                jsQZInfo.sealtime = strCertVD;
                string picheight = "";
                string picwidth = "";


                // Seals are separated by "|||", and each seal has the form
                // "type-name@@@base64image". For example, "T-Seal A@@@<base64>" gives the type "T"
                // and the name "Seal A".
                string[] sealInfoArray = Regex.Split(GetSignatureInfo(index), "\\|\\|\\|");
                if (sealInfoArray.Length == 0)
                {
                    return "";
                }
                int i = 1;
                foreach (string sealInfo in sealInfoArray)
                {
                    string[] sealInfoTemp = Regex.Split(sealInfo, "@@@");
                    // The type and name are split at the first '-'. A part with no '-', including
                    // the single empty part produced by an empty seal string, makes Substring
                    // throw, and the whole method then returns an empty string.
                    int NameSplit = sealInfoTemp[0].IndexOf('-');
                    string sealType = sealInfoTemp[0].Substring(0, NameSplit);
                    string sealName = sealInfoTemp[0].Substring(NameSplit + 1);
                    jsQZInfo.sealimg = sealInfoTemp[1];
                    jsQZInfo.sealname = sealName;
                    Image img = Image.FromStream(new System.IO.MemoryStream(Base64Util.decode(jsQZInfo.sealimg)));
                    float pwidth = img.Width;
                    float pheight = img.Height;
                    float pwidth1 = pwidth;
                    float pheight1 = pheight;
                    // Images wider than 150 are scaled down in proportion. For example, 300 by 200
                    // gives a factor of 0.5 and then 150 by 100, while 120 by 80 stays as it is.
                    if (pwidth > 150)
                    {
                        float ss = 0;
                        ss = (float)150 / (float)pwidth;
                        pwidth1 = pwidth * ss;
                        pheight1 = pheight * ss;
                    }
                    pheight = pheight1;
                    pwidth = pwidth1;
                    picheight = pheight.ToString();
                    picwidth = pwidth.ToString();

                    // Indexes are assigned from 1 in the order the seals are returned.
                    jsQZInfo.index = i.ToString();
                    i++;
                    jsQZInfo.sealtype = sealType;
                    jsQZInfo.sealPicH = picheight;
                    jsQZInfo.sealPicW = picwidth;
                    // The serialize-then-deserialize round trip adds an independent JSON copy, so
                    // later changes to the shared jsQZInfo do not alter entries already added.
                    sealInfos.Add(JsonConvert.DeserializeObject(JsonConvert.SerializeObject(jsQZInfo)));
                }
                ComFunction.ShowLog("组装后的签章信息为：" + sealInfos.ToString());
                return sealInfos.ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JSSNCA获取签章信息失败：" + e.Message + Environment.NewLine
                    + "JSSNCA错误堆栈为：" + e.StackTrace);

            }
            // Reached only after the catch has logged an error.
            return "";
        }



    }
}
