/*
 * Drives hardware-key certificates through COM certificate-collection controls to read certificate
 * details, sign, verify, envelope-encrypt and decrypt, and to read seal images into JSON. CAInit
 * must run first: it creates the two collection objects that every later lookup uses. InitSignCer
 * and InitEncCer fill SignCer and EncCer through one shared collection, and most getters fill them
 * lazily on first use. Signing and verification go through a second collection (certX/epSignCer).
 * EpClientJS and EpClientObj emit browser script and object tags that repeat the same lookups on
 * the client side.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using AxIWEBOALib;
using CertificateLib;
using EpSignature.epsignature.utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using AxOCXTOCHENLib;
using AxEpH5ToolLib;

namespace NorvoBex.JSSEPCA
{
    /// <summary>
    /// Each method turns failures into empty strings or fixed codes after logging, except
    /// GetUnitOrgNum, GetCerType and GetDecryptSK's certificate lookup, which let exceptions reach
    /// the caller.
    /// </summary>
    class JSSEPCAImp : CommonCA
    {
        /// <summary>
        /// Signing certificate (key usage 32), set by InitSignCer and read by most of the Get*
        /// accessors.
        /// </summary>
        private CertificateLib.CertificateXClass SignCer;
        /// <summary>
        /// Encryption certificate (key usage 16), set by InitEncCer and used for EnvSeal, EnvOpen
        /// and the subject key ID.
        /// </summary>
        private CertificateLib.CertificateXClass EncCer;
        /// <summary>
        /// One collection object serves both InitSignCer and InitEncCer, so each call overwrites
        /// the filter properties the other set before calling Load.
        /// </summary>
        private CertificateLib.CertificateCollectionXClass CertificateCollectionX;
        /// <summary>
        /// Collection from the second toolkit; InitEPSignCer uses it for signing and the verify
        /// methods use it to build certificates from Base64.
        /// </summary>
        private EpCertToolLib.CertificateCollectionX certX;
        private EpCertToolLib.CertificateX epSignCer;
        /// <summary>
        /// Raw JSON text from CertInit's szSignCert argument, parsed later by CheckCert; CertInit
        /// clears it on every call.
        /// </summary>
        private string strJSPlatinfo = "";
        /// <summary>
        /// Two empty entries, returned as-is by GetProgID.
        /// </summary>
        private string[] ProgIDS = new string[] { "", "" };
        public JSSEPCAImp()
        {
        }

        /// <summary>
        /// Fixed type code 419 identifies this implementation to the CommonCA caller.
        /// </summary>
        public override int CAType()
        {
            return 419;
        }

        /// <summary>
        /// The result is assigned to CF_Issuer_Contains in every certificate lookup, so it decides
        /// which certificates Load can return.
        /// </summary>
        public override string GetIssuer()
        {
            string issuerDN = System.Configuration.ConfigurationManager.AppSettings["JSSEPCerDN"];
            
            // With no "JSSEPCerDN" app setting, a built-in list of issuer DNs separated by '|' is
            // used. Several DNs appear twice, written with and without spaces around '=', so that
            // both spellings of the DN are covered.
            if (string.IsNullOrEmpty(issuerDN))
            {
                issuerDN =
                        "C=CN, O=CFCA OCA1|C=CN, O=China Financial Certification Authority, CN=CFCA ACS OCA31|C=CN, O=China Financial Certification Authority, CN=CFCA ACS SM2 OCA31|C=CN, O=CFCA SM2 OCA1|C=CN, O=CFCA Operation CA2|"
                        + "C = CN, O = CFCA OCA1|C = CN, O = China Financial Certification Authority, CN = CFCA ACS OCA31|C = CN, O = China Financial Certification Authority, CN = CFCA ACS SM2 OCA31|C = CN, O = CFCA SM2 OCA1|C = CN, O = CFCA Operation CA2|"
                        + "C=CN, S=江苏省, L=南京市, O=江苏省国信CA, OU=安全委员会, CN=GXCA_RSA|"
                        + "C=CN, O=JSGXCA, OU=JSGXCA, CN=JSGXCA_SM2"
                        + "";
            }
 
            return issuerDN;
        }

        /// <summary>
        /// Returns 1 once both collection objects exist and 0 if either COM object cannot be
        /// created. The CAType argument is ignored.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                // InitSignCer, InitEncCer and GetEncryptSK dereference this object directly, so
                // they throw NullReferenceException if CAInit has not run.
                CertificateCollectionX = new CertificateLib.CertificateCollectionXClass();
                certX = new EpCertToolLib.CertificateCollectionXClass();
                return 1;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JSSNCA驱动初始化异常：" + e.Message + Environment.NewLine + "JSSNCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Only the first collection and the two cached certificates are cleared; certX and
        /// epSignCer keep their values.
        /// </summary>
        public override void CAClose()
        {
            CertificateCollectionX = null;
            SignCer = null;
            EncCer = null;
        }

        /// <summary>
        /// Load returns how many certificates match. 0 gives false and leaves SignCer as it was. 1
        /// takes the only match without prompting. Any larger count opens the selection dialog.
        /// Quiet = 1 and CryptoInterface = 3 are set before every Load because InitEncCer reuses
        /// the same object.
        /// </summary>
        public bool InitSignCer()
        {
            CertificateCollectionX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
            CertificateCollectionX.CryptoInterface = 3;
            CertificateCollectionX.Quiet = 1;
            // Key-usage filter 32 selects the signing certificate; InitEncCer sets 16 on the same
            // property.
            CertificateCollectionX.CF_KeyUsage = 32;
            CertificateCollectionX.CF_Issuer_Contains = GetIssuer();
            int r = CertificateCollectionX.Load();
            if (r == 0)
            {
                return false;
            }
            else if (r == 1)
            {
                SignCer = (CertificateXClass)CertificateCollectionX.GetAt(0);
            }
            else
            {
                SignCer = (CertificateXClass)CertificateCollectionX.SelectCertificateDialog();
            }

            return true;
        }

        /// <summary>
        /// Same Load, GetAt and dialog sequence as InitSignCer, with the key-usage filter changed.
        /// A count of 0 returns false and leaves EncCer unchanged.
        /// </summary>
        public bool InitEncCer()
        {
            CertificateCollectionX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
            CertificateCollectionX.CryptoInterface = 3;
            CertificateCollectionX.Quiet = 1;
            CertificateCollectionX.CF_KeyUsage = 16;  //证书类型-加密证书
            CertificateCollectionX.CF_Issuer_Contains = GetIssuer();
            int i = CertificateCollectionX.Load();
            if (i == 0)
            {
                return false;
            }
            else if (i == 1)
            {
                EncCer = (CertificateXClass)CertificateCollectionX.GetAt(0);
            }
            else
            {
                EncCer = (CertificateXClass)CertificateCollectionX.SelectCertificateDialog();
            }

            return true;
        }

        /// <summary>
        /// Both key certificates must load before the platform info is stored. CertType and
        /// szEncCert are ignored, and szSignCert is kept as JSON text for CheckCert instead of
        /// being treated as a certificate.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            // Cleared first so that a failed initialisation cannot leave an earlier caller's
            // platform list behind for CheckCert.
            strJSPlatinfo = "";//重置为空
            try
            {
                if (InitSignCer() == false)
                {
                    return 0;
                }
                if (InitEncCer() == false)
                {
                    return 0;
                }
                // An empty parameter only logs a message; the method still returns 1, and
                // CheckCert then returns "1" without any check.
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
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JSSNCA证书初始化异常：" + e.Message + Environment.NewLine + "JSSNCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// If the lazy InitSignCer finds no certificate, SignCer stays null, the property read
        /// throws, and the catch returns "".
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                string sn = SignCer.SerialNumber;
                return sn;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JSSNCA证书获取序列号异常：" + e.Message + Environment.NewLine + "JSSNCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the friendly name with a trailing numeric suffix in parentheses removed. For
        /// example, "Acme Ltd(12345)" becomes "Acme Ltd".
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                string name = SignCer.FriendlyName;
                // Group 1 is the greedy prefix before "(digits)". The pattern is not anchored, so
                // any text after the closing parenthesis is dropped too.
                System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"(.+)(\(\d+\))", System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                System.Text.RegularExpressions.MatchCollection mc = regex.Matches(name);
                if (mc.Count > 0)
                {
                    name = mc[0].Groups[1].Value;
                }

                // Second pass for the same suffix written with full-width parentheses, applied to
                // the output of the first pass.
                System.Text.RegularExpressions.Regex regex2 = new System.Text.RegularExpressions.Regex(@"(.+)(\（\d+\）)", System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                System.Text.RegularExpressions.MatchCollection mc2 = regex2.Matches(name);
                if (mc2.Count > 0)
                {
                    name = mc2[0].Groups[1].Value;
                }
                return name;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JSSNCA证书获取单位名称异常：" + e.Message + Environment.NewLine + "JSSNCA错误堆栈为：" + e.StackTrace);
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
                string readSignCerValidDate = SignCer.NotAfterSystemTime;
                return readSignCerValidDate;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JSSNCA证书获取证书有效期异常：" + e.Message + Environment.NewLine + "JSSNCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// WhichDN is ignored; the method always returns the signing certificate's issuer string.
        /// </summary>
        public override string GetCertDN(String WhichDN)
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
                WriteLog(LogLevel.Error, "JSSNCA证书获取证书颁发者异常：" + e.Message + Environment.NewLine + "JSSNCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the certificate's OrganizationCode property, not its Subject.
        /// </summary>
        public override string GetCertSubject()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                string orgCode = SignCer.OrganizationCode;
                return orgCode;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JSSNCA证书获取组织机构代码异常：" + e.Message + Environment.NewLine + "JSSNCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Content holds the signing certificate encoded as Base64 text.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                string certContent = SignCer.Content;
                return certContent;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JSSNCA证书获取签名证书公钥异常：" + e.Message + Environment.NewLine + "JSSNCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Selects the signing certificate from certX with the same filters as InitSignCer, but
        /// through the second toolkit, whose certificate object can make PKCS#1 signatures. Any
        /// exception gives false. On success epSignCer has Quiet set so later calls do not prompt.
        /// </summary>
        public bool InitEPSignCer()
        {
            try
            {
                certX.Quiet = 1;
                certX.CryptoInterface = 3;
                certX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
                certX.CF_KeyUsage = 32;
                certX.CF_Issuer_Contains = GetIssuer();
                int r = certX.Load();
                if (r == 0)
                {
                    return false;
                }
                else if (r == 1)
                {
                    epSignCer = certX.GetAt(0);
                    epSignCer.Quiet = 1;
                }
                else
                {
                    epSignCer = certX.SelectCertificateDialog();
                    epSignCer.Quiet = 1;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// InitEPSignCer runs on every call, so several matching certificates mean a selection
        /// dialog each time. Its result is ignored: on failure epSignCer keeps its previous value,
        /// or stays null so the catch returns "". nDigest is unused.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                InitEPSignCer();
                string sign = epSignCer.PKCS1String(strData);
                return sign;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JSSEPCA签名异常：" + e.Message + Environment.NewLine + "JSSEPCA错误堆栈为：" + e.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// Returns "1" when PKCS1Verify reports 0 and "0" for any other result or exception. strCer
        /// is the signer certificate in Base64, StrDs the signature and strOrgData the signed text.
        /// The digest, address, port and server-verify arguments are unused.
        /// </summary>
        public override string DataVerify(
            string strOrgData,
            string strCer,
            string StrDs,
            short nDigest,
            string strAddress,
            short intPort,
            short intSerVerify)
        {
            try
            {
                // Created here if CAInit has not run, so verification works without a hardware
                // key.
                if (certX == null)
                {
                    certX = new EpCertToolLib.CertificateCollectionXClass();
                }
                EpCertToolLib.CertificateX verifyCer = certX.CreateCertificateBase64(strCer);
                string isSign = verifyCer.PKCS1Verify(StrDs, strOrgData).ToString();
                if (isSign == "0")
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
                WriteLog(LogLevel.Error, "JSSEPCA验签异常：" + e.Message + Environment.NewLine + "JSSEPCA错误堆栈为：" + e.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// Uses the same PKCS1Verify call as DataVerify but maps the codes the other way: a result
        /// of 0 returns "0", and any other result or an exception returns "1".
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                if (certX == null)
                {
                    certX = new EpCertToolLib.CertificateCollectionXClass();
                }
                EpCertToolLib.CertificateX verifyCer = certX.CreateCertificateBase64(Cer);

                string isSign = verifyCer.PKCS1Verify(Ds, OrgDate).ToString();
                if (isSign == "0")
                {
                    return "0";
                }
                else
                {
                    return "1";
                }
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JSSEPCA服务器验签异常：" + e.Message + Environment.NewLine + "JSSEPCA错误堆栈为：" + e.StackTrace);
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
                string CertBase64Code = EncCer.Content;
                return CertBase64Code;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JSSNCA证书获取加密证书公钥异常：" + e.Message + Environment.NewLine + "JSSNCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// If strCertPath names an existing file, the data is enveloped with that PEM certificate.
        /// Otherwise the encryption certificate is read from the key on every call. Both paths
        /// return "" after logging a failure.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string Text = "";
            if (File.Exists(strCertPath))
            {
                ShowLog("\tJSSNCA使用软证书加密");
                // Removes the PEM header and footer and every CR/LF so that only the Base64 body
                // reaches CreateCertificateBase64. Removing "\r\n" first and then lone "\r" and
                // "\n" handles Windows, old Mac and Unix line endings.
                string certdata = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                certdata = certdata.Replace("\r", "");
                certdata = certdata.Replace("\n", "");

                try
                {
                    // The file path still needs CAInit, because the certificate is built through
                    // CertificateCollectionX.
                    CertificateXClass fileCer = (CertificateXClass)CertificateCollectionX.CreateCertificateBase64(certdata);
                    Text = fileCer.EnvSeal(strData);
                }
                catch (Exception e)
                {
                    WriteLog(CABase.LogLevel.Error, "JSSNCA证书公钥加密异常：" + e.Message + Environment.NewLine + "JSSNCA错误堆栈为：" + e.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("\tJSSNCA使用CA锁加密");
                try
                {
                    InitEncCer();
                    Text = EncCer.EnvSeal(strData);
                }
                catch (Exception e)
                {
                    WriteLog(CABase.LogLevel.Error, "JSSNCA读Key加密异常：" + e.Message + Environment.NewLine + "JSSNCA错误堆栈为：" + e.StackTrace);
                    return "";
                }
            }
            
            return Text;
        }

        /// <summary>
        /// InitEncCer is outside the try, so a missing collection or a dialog error reaches the
        /// caller. EnvOpen returns Base64, which is decoded to bytes and then read as UTF-8 text.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            InitEncCer();
            try
            {
                string base64Str = EncCer.EnvOpen(strData);
                byte[] outstr = Convert.FromBase64String(base64Str);
                return Encoding.UTF8.GetString(outstr);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "JSSNCA数据解密异常：" + ex.Message + Environment.NewLine + "JSSNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds the client-side script. Each EpCaObj method mirrors one of the C# members and
        /// writes its result into a page element whose id contains the [PID] token. Failures go to
        /// ThrowEx with a user message.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder script = new StringBuilder();
            string issuerDN = GetIssuer();
            // CertificateCollectionX in the browser receives the issuer list as GB2312 bytes in
            // Base64, while InitEpSignCer below embeds the raw DN text.
            byte[] b64Issuer = Encoding.GetEncoding("GB2312").GetBytes(issuerDN);
            string issuerConver = Convert.ToBase64String(b64Issuer, 0, b64Issuer.Length);
            string strLicence = System.Configuration.ConfigurationManager.AppSettings["JSLicenseKey"];
            // Without a "JSLicenseKey" app setting a built-in key string is embedded.
            // QianZhangInfo only calls XSAddAboutLicense when the key is neither empty nor the
            // text 'null'.
            if (string.IsNullOrEmpty(strLicence))
            {
                strLicence = "<XS_SEAL_LICENSE_KEY>";
            }
            // Page-level variables shared by the generated functions; Encrycrtx is filled by
            // EncryCertInit and read by Decrypt3.
            script.AppendLine("var SignCer=null; var epSignCer=null;var EncCer=null;var Encrycrtx='';");
            // Plain Base64 decoder that returns '' for input whose length is not a multiple of 4
            // or that contains non-Base64 characters. Padding '=' (index 64) suppresses the
            // trailing output characters.
            script.AppendLine("function decode64(input){ var keyStr = \"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=\"; var output = ''; var chr1, chr2, chr3 = ''; var enc1, enc2, enc3, enc4 = ''; var i = 0; if (input.length % 4 != 0) { return ''; } var base64test = /[^A-Za-z0-9\\+\\/\\=]/g; if (base64test.exec(input)) { return '';} do { enc1 = keyStr.indexOf(input.charAt(i++)); enc2 = keyStr.indexOf(input.charAt(i++)); enc3 = keyStr.indexOf(input.charAt(i++)); enc4 = keyStr.indexOf(input.charAt(i++)); chr1 = (enc1 << 2) | (enc2 >> 4); chr2 = ((enc2 & 15) << 4) | (enc3 >> 2); chr3 = ((enc3 & 3) << 6) | enc4;  output = output + String.fromCharCode(chr1);  if (enc3 != 64) { output += String.fromCharCode(chr2); } if (enc4 != 64) { output += String.fromCharCode(chr3); } chr1 = chr2 = chr3 = '';enc1 = enc2 = enc3 = enc4 = ''; } while (i < input.length); return output;}");
            // Returns the string unchanged only if it is entirely Base64 characters, otherwise ''.
            // Decrypt applies it to the decoded plaintext.
            script.AppendLine("function IsValidSk(str) { var reg='/^[a-zA-Z0-9+/=]+$/'; if(!eval(reg).test(str)){return '';}return str;}");
            // Browser copy of InitSignCer. Unlike the C# version, a Load result of 0 also goes to
            // SelectCertificateDialog.
            script.AppendLine("function InitSignCer(){ try{$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll';$$('CertificateCollectionX').CryptoInterface = 3;$$('CertificateCollectionX').Quiet = 1; $$('CertificateCollectionX').CF_KeyUsage = 0x20; $$('CertificateCollectionX').CF_Issuer_Contains = '" + issuerConver + "';var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);}else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}}catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
            script.AppendLine("function InitEncCer(){ try{ $$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll';$$('CertificateCollectionX').CryptoInterface = 3;$$('CertificateCollectionX').Quiet = 1; $$('CertificateCollectionX').CF_KeyUsage = 0x10; $$('CertificateCollectionX').CF_Issuer_Contains = '" + issuerConver + "';var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer  = $$('CertificateCollectionX').GetAt(0);}else{ EncCer  = $$('CertificateCollectionX').SelectCertificateDialog();}}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");
            script.AppendLine("function InitEpSignCer(){ try{ $$('EPCertificateX').Quiet = 1;$$('EPCertificateX').CryptoInterface = 3; $$('EPCertificateX').CF_KeyUsage = '32';$$('EPCertificateX').CF_Issuer_Contains = '" + issuerDN + "';$$('EPCertificateX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('EPCertificateX').Load(); if(rtn == 1){ epSignCer = $$('EPCertificateX').GetAt(0);} else{ epSignCer = $$('EPCertificateX').SelectCertificateDialog();}if(epSignCer!=null)epSignCer.Quiet = 1;}catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
            // Loads both certificates; the result depends only on whether a signing certificate
            // was found.
            script.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ InitSignCer(); InitEncCer();if(SignCer) return true;else return false; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            script.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{  var rtn = SignCer.SerialNumber;$$('[PID]SN').value=rtn;return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // Removes a trailing "(digits)" in ASCII or full-width parentheses, and an optional
            // "_digits" after it, matching GetCertUnitName plus the underscore case.
            script.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{var rtn = SignCer.FriendlyName; rtn = rtn.replace(/(.+)(\\(\\d+\\))(_\\d+)?/g,'$1');rtn = rtn.replace(/(.+)(\\（\\d+\\）)(_\\d+)?/g,'$1');$$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            script.AppendLine("EpCaObj.prototype.SignCert = function () {try{  var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            script.AppendLine("EpCaObj.prototype.EncCert = function () {try{  var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // Reads the device serial through the DeviceAx control with slot argument 0, as
            // GetDeviceNum does on the desktop side.
            script.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('DeviceAx').Alvorio_GetDevSN(0);$$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            script.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{  var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            script.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            script.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{var licensekey = '" + strLicence + "';if(licensekey!='null' && licensekey!='') $$('JSAx').XSAddAboutLicense(licensekey); var rtn = $$('JSAx').ReadSealInfo(); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            script.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{InitEpSignCer(); $$('[PID]OrgData').value=OrgData; var rtn = epSignCer.PKCS1String(OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Returns false for an empty certificate or signature; otherwise true only when
            // PKCS1Verify returns 0.
            script.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ if(SingCerInfo==''||SinInfo=='') return false;var VerCer = $$('EPCertificateX').CreateCertificateBase64(SingCerInfo);if(VerCer == null) return false; return VerCer.PKCS1Verify(SinInfo, OrgData)== 0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
            script.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{return EncCer.EnvSeal(OrgData); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            // Reloads the encryption certificate, opens the envelope, Base64-decodes the result
            // and keeps it only if the plaintext is itself Base64 text.
            script.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ if(JiaMiData =='') return '';var rtn = '';InitEncCer();rtn = EncCer.EnvOpen(JiaMiData); if(rtn !==''){rtn = decode64(rtn); return IsValidSk(rtn);}return rtn;} catch(ex){ThrowEx('解密过程出现异常');}}");
            script.AppendLine("EpCaObj.prototype.Decrypt1=function(JiaMiData){try{if(JiaMiData =='') return '';$$('JsEnDecrypt').Debug_=0;$$('JsEnDecrypt').B64SessionKey=JiaMiData;var rtn=$$('JsEnDecrypt').gtDecryptSessionKey();if(rtn==0){return $$('JsEnDecrypt').B64SessionKey;}else{ return ''; }}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
            script.AppendLine("EpCaObj.prototype.Decrypt2 = function (JiaMiData) {try{ if(JiaMiData =='') return '';return $$('DeCryptOCX').GetDeCryptSK(JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            // Decrypt3 uses a separate control: EncryCertInit picks the key-usage-16 certificate
            // into Encrycrtx, then the opened envelope is decoded with that control's Base64
            // helper.
            script.AppendLine("EpCaObj.prototype.Decrypt3 = function(JiaMiData) { try{ if(JiaMiData =='') return '';this.EncryCertInit(); colx = $$('netonex').CreateCertificateCollectionXInstance(); b64x = $$('netonex').CreateBase64XInstance(); colx.CF_KeyUsage=16; colx.CryptoInterface = 3; colx.load(); var cipherData = Encrycrtx.EnvOpen(JiaMiData);  return b64x.DecodeString(cipherData); }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            // PIN check through the iWebOA control with code 28; the desktop CheckUserPin passes
            // 100.
            script.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(28, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            script.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return SignCer.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            script.AppendLine("EpCaObj.prototype.ClientOrganizationID = function () {  return SignCer.OrganizationCode;}");
            // Calls load() and then Load() again; the count from the second call decides whether
            // GetAt(0) or the selection dialog is used.
            script.AppendLine("EpCaObj.prototype.EncryCertInit = function (){try{ colx = $$('netonex').CreateCertificateCollectionXInstance(); colx.CF_KeyUsage=16; colx.CryptoInterface = 3; colx.load(); var i = colx.Load();if (i == 1){Encrycrtx = colx.GetAt(0);}else{Encrycrtx = colx.SelectCertificateDialog(); Encrycrtx.Quiet = 1; }}catch(ex){ThrowEx('初始化证书出现异常，请检查锁是否插好!');}}");
            // Browser copy of GetCerType: true means unit certificate (code 1) and false means
            // personal certificate (code 2), with the same issuer-marker rules and default.
            script.AppendLine("EpCaObj.prototype.IsUnit = function (){try{ var Bfz = this.Bfjg(); var sub = SignCer.Subject;if(Bfz.lastIndexOf('OU=JSCA')>0||Bfz.lastIndexOf('GXCA')>0) {if(sub.lastIndexOf('entCert')>0) return true;return false;} else if (Bfz.lastIndexOf('CFCA')>0){var str = sub.split('@')[1];if(str.substring(0,1)=='0')return false;return true;}else if (Bfz.lastIndexOf('智慧')>0){if(sub.lastIndexOf('org')>0) return true;return false;}else {return true;}}catch(ex){ThrowEx('初始化证书出现异常，请检查锁是否插好!');}}");
            // Client for a local agent reached over HTTP with synchronous ajax. Init tries the
            // port cached in a '<catype>_port' cookie and reconnects when the agent reports a
            // different CAType. PostMsg sends JSON and rethrows transport errors.
            script.AppendLine("var iWebNet={config:{rootUrl:\"https://local-agent.example\",catype:-1,def_port:'21345' ,port:'21345'},Init:function(catype,port){if(!catype)return;iWebNet.config.catype=catype;csp=$.cookie(catype+'_port');if(csp){iWebNet.config.port=csp}if(port){iWebNet.config.def_port=port}iWebNet.connect(iWebNet.config).done(function(data){if(data.CAType==iWebNet.config.catype){$.cookie(catype+\"_port\",port)}else{iWebNet.recon(catype)}}).fail(function(data){iWebNet.recon(catype)})},recon:function(catype){var i=iWebNet.config.def_port;for(;i<iWebNet.config.def_port+1;i++){iWebNet.config.port=i;iWebNet.connect(iWebNet.config).done(function(data){i=999999;$.cookie(catype+\"_port\",i)})}if(i==1000000){}else{iWebNet.showMsg('程序启动失败，请重装驱动后重启电脑尝试。')}},connect:function(cfg){$.support.cors=true;return $.ajax({type:'get',dataType:'json',async:false,beforeSend: function(){},url:cfg.rootUrl+\":\"+cfg.port,timeout:150})},showMsg:function(s){if(!window.alvorio){alert(s)}else{alert(s)}},PostMsg:function(data){var rtn='';$.ajax({type:'post',dataType:'json',async:false,beforeSend: function(){},data:JSON.stringify(data),url:iWebNet.config.rootUrl+\":\"+iWebNet.config.port,timeout:6000}).done(function(d){rtn=d}).fail(function(jqXHR,textStatus,errorThrown){throw errorThrown;});return rtn},Prepare:function(qrtype){return{'body':{'qrinfo':{'qrcodetype':qrtype}}}}};");
            // Posts a 'CheckCert' request with the licence and returns body.qrinfo.ext.res, or ''
            // when the agent returns nothing.
            script.AppendLine("EpCaObj.prototype.CheckCert = function (lic) {try{var CCData={'body':{'qrinfo':{'ext':{'lic':lic },'qrcodetype':'CheckCert'}}};var rtncc=iWebNet.PostMsg(CCData);if(rtncc!=''){return rtncc.body.qrinfo.ext['res']; }return '';}catch(ex){ThrowEx('组件异常!');}}");
            return script;
        }

        /// <summary>
        /// Emits zero-size object tags whose ids are the names the generated script looks up with
        /// $$, so this markup must be on the page together with the script.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<object classid='clsid:68210AC9-5DD1-45E1-AAC8-631FCB55456F' width='0' height='0' id='CertificateCollectionX'></object>");
            sb.AppendLine("<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");
            sb.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='JSAx' ></object>");
            sb.AppendLine("<object classid='clsid:F11BC838-0D56-47F4-8984-99325F03B6BB' height='0' width='0' id='JsEnDecrypt' ></object>");
            sb.AppendLine("<object classid='clsid:701E42AC-2274-4703-8CE4-68D74C61315C' height='0' width='0' id='DeCryptOCX'  ></object>");
            sb.AppendLine("<object classid='clsid:EC336339-69E2-411A-8DE3-7FF7798F8307' width='0' height='0' id='netonex'></object>");
            sb.AppendLine("<object classid='clsid:358327D8-B2C5-402F-B1F5-DD89FAA68E1A' width='0' height='0' id='MutiQZ'></object>");
            sb.AppendLine("<object classid='CLSID:CC2C2666-0F13-4B0D-A24C-CD1BD96163EB' width='0' height='0' id='EPCertificateX'></object>");
            return sb;
        }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder script = new StringBuilder();
            return script;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// Fixed certificate-type code "2" reported to the caller.
        /// </summary>
        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// Same value as GetCertSubject, but with no try/catch, so a missing certificate throws to
        /// the caller.
        /// </summary>
        public override string GetUnitOrgNum()
        {
            if (SignCer == null)
            {
                InitSignCer();
            }
            string unitNum = SignCer.OrganizationCode;
            return unitNum;
        }

        /// <summary>
        /// Queries the device serial through a freshly created control with slot argument 0. After
        /// logging, the exception is rethrown instead of being mapped to a return value.
        /// </summary>
        public override string GetDeviceNum()
        {
            try
            {
                HSICCERTXLib.CertX certX = new HSICCERTXLib.CertX();
                return certX.Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JSSNCA驱动获取硬件介质号异常：" + e.Message + Environment.NewLine + "JSSNCA错误堆栈为：" + e.StackTrace);
                throw e;
            }
            finally
            {
            }
        }

        /// <summary>
        /// The ActiveX control must be in a form between BeginInit and EndInit before it can take
        /// calls. It returns 1 when the control reports 1, 0 for any other control result, and 2
        /// when the control throws. The control is disposed in every case.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            AxDocEdit axDocEdit1 = null;
            try
            {
                axDocEdit1 = new AxDocEdit();
                Form form = new Form();
                axDocEdit1.BeginInit();
                form.Controls.Add(axDocEdit1);
                axDocEdit1.EndInit();
                int ret = axDocEdit1.CheckUserPin(100, strPwd, "");
                if (ret == 1)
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
                WriteLog(LogLevel.Error, "JSSNCA驱动密码校验失败：" + e.Message + Environment.NewLine + "JSSNCA错误堆栈为：" + e.StackTrace);
                return 2;
            }
            finally
            {
                if (axDocEdit1 != null)
                {
                    axDocEdit1.Dispose();
                }
                axDocEdit1 = null;
            }
        }

        /// <summary>
        /// Returns 1 for a unit certificate and 2 for a personal one. The first issuer-marker pair
        /// tests the subject for "entcert". The next marker reads the field after the first '@' in
        /// the subject: "name@0123" gives 2 and "name@9123" gives 1. A subject with no '@' makes
        /// Sub2[1] throw.
        /// </summary>
        public override int GetCerType()
        {
            if (SignCer == null)
            {
                InitSignCer();
            }
            // The issuer is upper-cased and the subject lower-cased, so every comparison below
            // ignores case; "entCert" is lowered to match.
            string Bfz = SignCer.Issuer.ToUpper();
            string Sub = SignCer.Subject.ToLower();
            if (Bfz.Contains("JSCA") || Bfz.Contains("GXCA"))//江苏CA
            {
                if (Sub.Contains("entCert".ToLower()))
                {
                    return 1;
                }
                else
                {
                    return 2;
                }
            }
            else if (Bfz.Contains("CFCA"))
            {
                string[] Sub2 = Sub.Split('@');
                if (Sub2[1].Substring(0, 1) == "0")
                {
                    return 2;
                }
                else
                {
                    return 1;
                }
            }
            else if(Bfz.Contains("智慧") && Sub.Contains("org"))
            {
                if (Sub.Contains("org"))
                {
                    return 1;
                }
                else
                {
                    return 2;
                }
            }
            // Any issuer that matches no marker counts as a unit certificate.
            return 1;
        }

        /// <summary>
        /// strJSPlatinfo must be JSON with "PlatInfo" (platform codes separated by '@') and
        /// "ErrorMsg". With no JSON stored the plain string "1" is returned. Otherwise the reply is
        /// JSON with code 1 or 0, and ErrorMsg is used as the failure message.
        /// </summary>
        public override string CheckCert()
        {
            if (string.IsNullOrEmpty(strJSPlatinfo))
            {
                return "1";
            }
            try
            {
                JObject jSONObject = JObject.Parse(strJSPlatinfo);
                string[] platinfos = (jSONObject["PlatInfo"]).ToString().Split('@');
                string errorMsg = (jSONObject["ErrorMsg"]).ToString();
                if (SignCer == null)
                {
                    InitSignCer();
                }

                string subject = SignCer.Subject;
                // Certificates whose subject lacks the fixed marker are rejected at once with the
                // configured error message.
                if (!subject.ToUpper().Contains("JSHR"))
                {
                    return "{\"code\": 0 ,\"errormsg\": \"" + errorMsg + "\"}";
                }
                string subJect1 = "";
                // Takes the CN value up to the next comma, or to the end of the string. A subject
                // with no "CN=" makes IndexOf(',', -1) throw, and the catch returns the generic
                // failure JSON.
                int sind = subject.IndexOf("CN=");
                int eind = subject.IndexOf(',', sind);
                if (eind == -1)
                {
                    subJect1 = subject.Substring(sind + 3, subject.Length - sind - 3);
                }
                else
                {
                    subJect1 = subject.Substring(sind + 3, eind - sind - 3);
                }
                string[] sub1 = subJect1.Split('@');
                // The platform code is the fourth '@' field of the CN. For CN=a@b@c@P01 with
                // PlatInfo "P01@P02" the match gives code 1. Fewer than four fields throws and
                // ends in the catch.
                string platform = sub1[3];
                foreach (string plat in platinfos)
                {
                    if (platform.Equals(plat))
                    {
                        return "{\"code\": 1 ,\"errormsg\": \"\"}";
                    }
                }
                return "{\"code\": 0 ,\"errormsg\": \"" + errorMsg + "\"}";
            }
            catch (Exception)
            {
                return "{\"code\": 0 ,\"errormsg\": \"证书获取异常，请检查驱动是否装好\"}";
            }
        }

        /// <summary>
        /// Returns the same three fixed Base64 values on each call: original data, a certificate
        /// and a signature value, under Chinese keys.
        /// </summary>
        public override Dictionary<string, String> T_SignInfo()
        {
            Dictionary<String, String> dict = new Dictionary<String, String>();
            dict.Add("数据原文", "MQ==");
            dict.Add("数据公钥", "MIIEcjCCBBagAwIBAgIMd4gAAABVhKqINMptMAwGCCqBHM9VAYN1BQAwRDELMAkGA1UEBhMCQ04xDzANBgNVBAoMBkpTR1hDQTEPMA0GA1UECwwGSlNHWENBMRMwEQYDVQQDDApKU0dYQ0FfU00yMB4XDTI1MDUyNTE2MDAwMFoXDTI2MDUyNTE2MDAwMFowggFFMREwDwYDVQQtDAhlbnRDZXJ0NDE5MDcGA1UECgww5Y2X5Lqs5q2j6YKm55Sf6bKc6aOf5ZOB5pyJ6ZmQ5YWs5Y+477yI5rWL6K+V77yJMRswGQYDVQQfDBI5MTMyMDEwNDY4MjUyNzYxOFQxGzAZBgNVBAEMEjkxMzIwMTA0NjgyNTI3NjE4VDEbMBkGA1UEDwwSOTEzMjAxMDQ2ODI1Mjc2MThUMRIwEAYDVQQaDAnlu7rpgrrljLoxEjAQBgNVBAcMCeWNl+S6rOW4gjESMBAGA1UECAwJ5rGf6IuP55yBMQswCQYDVQQGEwJDTjEMMAoGA1UEWAwDMDAyMQwwCgYDVQQLDAMwMzcxOTA3BgNVBAMMMOWNl+S6rOato+mCpueUn+mynOmjn+WTgeaciemZkOWFrOWPuO+8iOa1i+ivle+8iTBZMBMGByqGSM49AgEGCCqBHM9VAYItA0IABKIg24InlV7CC7/rBKs8WWA9W0YaIqhx0kSH15fkMKW1vk8KK6MhqpHyxClGSL5WUnE3Xqg0SX34FJwfkP3LboSjggHnMIIB4zARBglghkgBhvhCAQEEBAMCAIAwCwYDVR0PBAQDAgDAMB0GA1UdJQQWMBQGCCsGAQUFBwMCBggrBgEFBQcDBDAMBgNVHRMEBTADAQEAMB8GA1UdIwQYMBaAFMoDCIp5Fn1odBNkHfVU7/CSIq5fMIGrBgNVHR8EgaMwgaAwgZ2ggZqggZeGgZRsZGFwOi8vMTgwLjk2LjEzLjIwMDozODkvQ049SlNHWENBX1NNMixDTj1KU0dYQ0FfU00yLCBPVT1DUkxEaXN0cmlidXRlUG9pbnRzLCBvPWd4Y2E/Y2VydGlmaWNhdGVSZXZvY2F0aW9uTGlzdD9iYXNlP29iamVjdGNsYXNzPWNSTERpc3RyaWJ1dGlvblBvaW50MIGlBggrBgEFBQcBAQSBmDCBlTCBkgYIKwYBBQUHMAKGgYVsZGFwOi8vMTgwLjk2LjEzLjIwMDozODkvQ049SlNHWENBX1NNMixDTj1KU0dYQ0FfU00yLCBPVT1jQUNlcnRpZmljYXRlcywgbz1neGNhP2NBQ2VydGlmaWNhdGU/YmFzZT9vYmplY3RDbGFzcz1jZXJ0aWZpY2F0aW9uQXV0aG9yaXR5MB0GA1UdDgQWBBTYWbMrCXPqYXsiUR+eBjt9k3+hkzAMBggqgRzPVQGDdQUAA0gAMEUCIQDrcGV+jmEdd+oO/wMVOJwcvKudt4TQ9x2O/Jfd8dUkZAIgLD+iaBrLuaxjGlDFr8VLowlcqn1QvOBNSSulUGw56bg=");
            dict.Add("数据签名值", "AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAADqotsQeynMpJKHdT7eNXATzWM5B4KJ1AUne840f02AlQAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAgdMmA6Eodthw0R32d5cNvhppzRmMDoexzaYvVTpsCrk=");
            return dict;
        }

        /// <summary>
        /// Reads the subject key identifier from the encryption certificate, not the signing one,
        /// loading it lazily if needed.
        /// </summary>
        public override string GetCertSKID()
        {
            try
            {
                if (EncCer == null)
                {
                    InitEncCer();
                }
                string certSkid = EncCer.CertSubjectKeyID;
                return certSkid;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "JSSNCA证书获取使用者秘钥标识符异常：" + ex.Message + Environment.NewLine + "JSSNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Hosts the seal control on a visible form placed off-screen and hidden from the taskbar,
        /// so the control can be created without showing a window. An empty lic skips the licence
        /// call. Empty results and failures both return "".
        /// </summary>
        public string GetSignatureInfo_XS(string lic)
        {
            Form frm = new Form();
            frm.Visible = true;
            frm.Location = new Point(-10000, -10000);
            frm.ShowInTaskbar = false;
            frm.Size = new Size(500, 500);
            try
            {
                AxOcxToChen axAx;
                axAx = new AxOcxToChen();
                axAx.Location = new Point(-22000, -22000);
                axAx.Dock = DockStyle.Fill;
                axAx.Location = new Point(0, 0);
                axAx.Name = "axOcxToChen1";
                //系统动态加载到界面上
                frm.Controls.Add(axAx);
                //签章授权设置
                if (!string.IsNullOrEmpty(lic))
                {
                    axAx.XSAddAboutLicense(lic);
                }
                string xsinfo = axAx.ReadSealInfo();
                if (string.IsNullOrEmpty(xsinfo))
                {
                    return "";
                }
                return xsinfo;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "JSSNCA获取签章信息异常：" + ex.Message + Environment.NewLine + "JSSNCA错误堆栈为：" + ex.StackTrace);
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
        /// The area argument comes from the "ocxQzArea" app setting, or "3" if that is empty. A
        /// non-numeric value makes Convert.ToInt32 throw, and the method returns "". The form is
        /// disposed on every path.
        /// </summary>
        public string GetSignatureInfo_H5(string lic)
        {
            string area = System.Configuration.ConfigurationManager.AppSettings["ocxQzArea"];
            if (string.IsNullOrEmpty(area))
            {
                area = "3";
            }
            AxEpH5Tool axAx;
            Form frm = null;
            try
            {
                axAx = new AxEpH5Tool();
                frm = new Form();
                axAx.BeginInit();
                frm.Controls.Add(axAx);
                axAx.EndInit();
                string xsinfo = axAx.ReadImgData(Convert.ToInt32(area), lic);
                if (string.IsNullOrEmpty(xsinfo))
                {
                    return "";
                }
                return xsinfo;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "JSSNCA获取签章信息异常 11 ：" + ex.Message + Environment.NewLine + "JSSNCA错误堆栈为 11：" + ex.StackTrace);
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
        /// A licence containing '|' is tried whole on the H5 reader first. If that returns nothing,
        /// the part before the first '|' goes to the other reader. A licence without '|' uses only
        /// the other reader. An empty argument falls back to a built-in pair.
        /// </summary>
        public override string GetSignatureInfo(string licence = "")
        {
            if (string.IsNullOrEmpty(licence))
            {
                licence = "<XS_SEAL_LICENSE_KEY>|<H5_SEAL_LICENSE_KEY>";
            }
            string returnInfo = "";
            if (licence.Contains("|"))
            {
                returnInfo = GetSignatureInfo_H5(licence);
                if (string.IsNullOrEmpty(returnInfo))
                {
                    returnInfo = GetSignatureInfo_XS(licence.Split('|')[0]);
                }

            }
            else
            {
                returnInfo = GetSignatureInfo_XS(licence);
            }
            return returnInfo;
        }

        /// <summary>
        /// The index argument is passed to GetSignatureInfo as the licence. Certificate name,
        /// content and expiry are read first and copied into every array entry. Any parse error,
        /// including an empty seal string, logs the error and returns "".
        /// </summary>
        public override string GetSealInfo(string index)
        {
            try
            {
                WriteLog(LogLevel.Info, "JSSNCA获取签章信息111：");
                string certDN = GetCertDN("");
                string certsn = GetCertSN();
                string certConext = GetCertConext();
                string certvaliddate = GetCertValidDate();
                string certname = GetCertUnitName();
                JArray jarry = new JArray();
                JSQZInfo qzInfo = new JSQZInfo();
                qzInfo.certname = certname;
                qzInfo.signcert = certConext;
                qzInfo.sealtime = certvaliddate;
                string picH = "";
                string picW = "";
                // Seal records are separated by "|||". Each record is "type-name@@@Base64 image",
                // so "T-Seal A@@@..." gives sealtype "T" and sealname "Seal A". A record without
                // '-' makes Substring throw.
                String[] sealInfos = Regex.Split(GetSignatureInfo(index), @"\|\|\|");
                if (sealInfos.Length == 0)
                {
                    return "";
                }
                int inx = 1;
                foreach (string orginfo in sealInfos)
                {
                    String[] sealInfo = Regex.Split(orginfo, @"@@@");
                    int splitind = sealInfo[0].IndexOf('-');
                    string sealtype = sealInfo[0].Substring(0, splitind);
                    string sealname = sealInfo[0].Substring(splitind + 1);
                    string sealimg = sealInfo[1];
                    qzInfo.sealimg = sealimg;
                    qzInfo.sealname = sealname;
                    // The image is decoded only to read its size for the display dimensions.
                    Image im = Image.FromStream(new MemoryStream(Base64Util.decode(qzInfo.sealimg)));
                    float H = im.Height;
                    float W = im.Width;
                    // The two swaps cancel out: picW gets the scaled width and picH the scaled
                    // height. Images wider than 150 are scaled to width 150, so 300×200 gives picW
                    // 150 and picH 100, and narrower images keep their size.
                    float H1 = W;
                    float W1 = H;
                    if (W > 150)
                    {
                        float ratio = 0;
                        ratio = (float)150 / W;
                        H1 = W * ratio;
                        W1 = H * ratio;
                    }
                    picH = W1.ToString();
                    picW = H1.ToString();
                    // Entries are numbered from 1 in the order they appear in the seal string.
                    qzInfo.index = inx.ToString();
                    inx++;
                    qzInfo.sealtype = sealtype;
                    qzInfo.sealPicH = picH;
                    qzInfo.sealPicW = picW;
                    // The single qzInfo object is reused across iterations. Serializing it and
                    // parsing the text back puts a separate snapshot into the array on each pass.
                    jarry.Add(JsonConvert.DeserializeObject(JsonConvert.SerializeObject(qzInfo)));

                }
                ComFunction.ShowLog("组装后的签章信息为：" + jarry.ToString());
                return jarry.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "JSSNCA获取签章信息失败：" + ex.Message + Environment.NewLine + "JSSNCA错误堆栈为：" + ex.StackTrace);
            }
            return "";
        }
    }
}
