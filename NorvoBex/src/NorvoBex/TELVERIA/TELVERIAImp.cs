/*
 * Wraps a COM certificate collection control to give a CA driver that can read certificates, sign,
 * verify, encrypt and decrypt. CAInit creates the collection. InitSignCer and InitEncCer then load
 * one signing and one encryption certificate from a hardware token into the shared SignCer and
 * EncCer fields, trying a second provider module when the first loads nothing. The getters,
 * SignData, GetEncryptSK and GetDecryptSK read those fields and call the matching Init method
 * while a field is still null; most of them log failures and return empty strings. Verification
 * builds a certificate from Base64 text instead of the token. EpClientObj and EpClientJS emit the
 * page objects and script that repeat the same certificate logic in the browser.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CertificateLib;
using System.IO;
using System.Xml;
using System.Configuration;
using System.Text.RegularExpressions;


namespace NorvoBex.TELVERIA
{
    /// <summary>
    /// CA认证
    /// </summary>
    class TELVERIAImp : CommonCA
    {
        /// <summary>
        /// 签名证书
        /// </summary>
        private CertificateXClass SignCer;

        /// <summary>
        /// 加密证书
        /// </summary>
        private CertificateXClass EncCer;

        /// <summary>
        /// 证书集合控件
        /// </summary>
        private CertificateCollectionXClass CertificateCollectionX;

        /// <summary>
        /// 驱动可能ID
        /// </summary>
        private string[] ProgIDS = new string[] { "", "" };

        /// <summary>
        /// 构造
        /// </summary>
        public TELVERIAImp()
            : base()
        {
        }

        /// <summary>
        /// 驱动类型
        /// </summary>
        public override int CAType()
        {
            // Fixed driver type value. It has nothing to do with the CAType argument, which CAInit
            // does not read.
            return 184;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="CAType"></param>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            // Both certificates are cleared before the collection is created. A re-initialisation
            // therefore never keeps certificates from an earlier session, and the lazy getters
            // reload them on first use.
            SignCer = null;
            EncCer = null;
            try
            {
                // InitSignCer, InitEncCer and the file branch of GetEncryptSK use this field
                // without a null check, so CAInit must run before any of them. Only DataVerify and
                // DataVerifyOnServer create the collection themselves.
                CertificateCollectionX = new CertificateLib.CertificateCollectionXClass();
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("TELVERIA驱动初始化异常：" + ex.Message + Environment.NewLine + "TELVERIA错误堆栈为：" + ex.StackTrace);
                // Returns 1 on success and 0 on failure, the same convention CertInit uses.
                return 0;
            }
        }

        /// <summary>
        /// 获取驱动可能ID
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            // Returns the field array itself, not a copy. A caller that changes an element changes
            // what later calls receive.
            return ProgIDS;
        }

        /// <summary>
        /// 关闭初始化
        /// </summary>
        public override void CAClose()
        {
            // After this, InitSignCer and InitEncCer throw on the null collection until CAInit
            // runs again. The getters catch that exception and return an empty string.
            CertificateCollectionX = null;
            SignCer = null;
            EncCer = null;
        }

        /// <summary>
        /// 初始取签名证书
        /// </summary>
        /// <returns></returns>
        public bool InitSignCer()
        {
            //用户选择证书	             
            CertificateCollectionX.CryptoInterface = 3;
            // The first provider module is set again on every call. The shared collection may
            // still hold the fallback module name left by an earlier call.
            CertificateCollectionX.ProviderModuleName = "SCCA_SCCD_XS.dll";
            CertificateCollectionX.Quiet = 1;    //提示用户选证书，0=否
            // Parses the hex text to 32. InitEncCer is the same except that it uses 16 here and
            // stores into EncCer, so keep the two methods in step when changing either.
            CertificateCollectionX.CF_KeyUsage = System.Convert.ToInt16("0x20", 16);
            // The Load result picks the branch. 0 means try the fallback module; 1 means take the
            // only entry without asking; any other value opens the selection dialog.
            int rtn = CertificateCollectionX.Load();
            if (rtn == 0)
            {
                // The collection keeps this fallback module name until the next Init call resets
                // it.
                CertificateCollectionX.ProviderModuleName = "SKF_APP_XS.dll";
                rtn = CertificateCollectionX.Load();
                if (rtn == 0)
                {
                    // Both modules loaded nothing. SignCer keeps its old value (null after CAInit)
                    // and the caller gets false.
                    return false;
                }
            }
            if (rtn == 1)
            {
                // A single loaded certificate is taken silently as the signing certificate.
                SignCer = (CertificateXClass)CertificateCollectionX.GetAt(0);
                return true;
            }
            else
            {
                // Any other Load result, for example 2, lets the user choose. True is returned
                // whatever the dialog hands back, so a missing certificate only shows up when a
                // getter reads a member of SignCer.
                SignCer = (CertificateXClass)CertificateCollectionX.SelectCertificateDialog();
                return true;
            }
        }

        /// <summary>
        /// 初始取加密证书
        /// </summary>
        /// <returns></returns>
        public bool InitEncCer()
        {
            //用户选择证书	             
            CertificateCollectionX.CryptoInterface = 3;
            CertificateCollectionX.ProviderModuleName = "SCCA_SCCD_XS.dll";
            CertificateCollectionX.Quiet = 1;    //提示用户选证书，0=否
            // Uses 16 instead of the 32 used by InitSignCer. This filter value and the target
            // field are the only differences between the two methods.
            CertificateCollectionX.CF_KeyUsage = System.Convert.ToInt16("0x10", 16);
            // Same result handling as InitSignCer: 0 falls back to the second module, 1 takes the
            // only entry, and other values open the dialog.
            int rtn = CertificateCollectionX.Load();
            if (rtn == 0)
            {
                CertificateCollectionX.ProviderModuleName = "SKF_APP_XS.dll";
                rtn = CertificateCollectionX.Load();
                if (rtn == 0)
                {
                    return false;
                }
            }
            if (rtn == 1)
            {
                // EncCer is read by GetCertEncrypt, GetEncryptSK and GetDecryptSK.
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
        /// 初始取证书
        /// </summary>
        /// <param name="CertType">0 一码通，1二代身份证，2Key证书</param>
        /// <param name="szSignCert">签名公钥</param>
        /// <param name="szEncCert">加密证书公钥</param>
        /// <returns>1 成功，0 不成功</returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // The arguments are not read. Because && short-circuits, the encryption lookup is
                // skipped when no signing certificate is found, and 0 is returned.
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
                // An exception, such as using the collection before CAInit, is logged and reported
                // as 0, the same as a failed lookup.
                ShowLog("TELVERIA证书初始化异常：" + ex.Message + Environment.NewLine + "TELVERIA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 签名证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // Lazy load. If InitSignCer still leaves SignCer null, the next line throws and
                // the catch turns that into an empty string. The later getters follow the same
                // pattern.
                if (SignCer == null)
                {
                    InitSignCer();
                }
                return SignCer.SerialNumber;
            }
            catch (Exception ex)
            {
                ShowLog("TELVERIA证书获取序列号异常：" + ex.Message + Environment.NewLine + "TELVERIA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 签名证书持有者
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // FriendlyName may end with a number in parentheses; the regex below keeps only
                // the text before it.
                string temp = SignCer.FriendlyName;
                // Greedy (.+) cuts at the last parenthesised number: "Unit(12)" gives "Unit", and
                // "Unit(1)(2)" gives "Unit(1)". Group 1 replaces the whole string, so trailing
                // text is lost too: "Unit(12)_3" gives "Unit".
                Regex re = new Regex(@"(.+)(\(\d+\))", RegexOptions.Compiled | RegexOptions.IgnoreCase);
                MatchCollection mc = re.Matches(temp);
                // With no match, mc.Count is 0 and the name is returned unchanged. Only the first
                // match is used.
                if (mc.Count > 0)
                {
                    temp = mc[0].Groups[1].Value;
                }
                return temp;
            }
            catch (Exception ex)
            {
                ShowLog("TELVERIA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "TELVERIA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 签名证书有效期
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
                // The expiry value is passed through exactly as the control formats it; it is not
                // parsed here.
                return SignCer.NotAfterSystemTime;
            }
            catch (Exception ex)
            {
                ShowLog("TELVERIA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "TELVERIA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// 签名证书颁发者
        /// </summary>
        /// <param name="WhichDN">1 说明签名中的签名者DN串，2 说明签名中的第一个证书持有者DN串（签名者证书）</param>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // WhichDN is not read. The signing certificate's issuer is returned for either
                // value.
                return SignCer.Issuer;
            }
            catch (Exception ex)
            {
                ShowLog("TELVERIA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "TELVERIA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 单位组织机构代码
        /// </summary>
        /// <returns></returns>
        public override string GetCertSubject()
        {
            // Unlike the other getters there is no try block. The null test on the next line
            // covers a lookup that found nothing, but an exception thrown inside InitSignCer
            // reaches the caller.
            if (SignCer == null)
            {
                InitSignCer();
            }
            return SignCer == null ? "" : SignCer.OrganizationCode;
        }

        /// <summary>
        /// 签名证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // Content is the same property the browser SignCert function writes into the
                // PublicKey page field.
                return SignCer.Content;
            }
            catch (Exception ex)
            {
                ShowLog("TELVERIA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "TELVERIA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 签名
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nDigest"></param>
        /// <returns></returns>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // Signs with the token's signing key through the lazily loaded SignCer. nDigest is
                // not passed on.
                return SignCer.PKCS1String(strData);
            }
            catch (Exception ex)
            {
                ShowLog("TELVERIA签名异常：" + ex.Message + Environment.NewLine + "TELVERIA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }


        /// <summary>
        /// 验签
        /// </summary>
        /// <param name="strOrgData"></param>
        /// <param name="strCer"></param>
        /// <param name="StrDs"></param>
        /// <param name="nDigest"></param>
        /// <param name="strAddress"></param>
        /// <param name="intPort"></param>
        /// <param name="intSerVerify"></param>
        /// <returns></returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // The collection is needed here only to build a certificate object. Creating it
                // when missing lets verification work without CAInit or after CAClose.
                if (CertificateCollectionX == null)
                {
                    CertificateCollectionX = new CertificateLib.CertificateCollectionXClass();
                }
                // The verifying certificate comes from the Base64 text in strCer, not from the
                // token.
                CertificateXClass verifyCer = (CertificateXClass)CertificateCollectionX.CreateCertificateBase64(strCer);
                // A PKCS1Verify result of 0 maps to "1". Any other result, and any exception, maps
                // to "0". The browser VerifyData function uses the same test.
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
                ShowLog("TELVERIA验签异常：" + ex.Message + Environment.NewLine + "TELVERIA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }


        /// <summary>
        /// 服务器端验签
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Opposite convention from DataVerify: the result starts as "1" and becomes "0"
                // only when PKCS1Verify returns 0. Any other result, and any exception, gives "1".
                string result = "1";
                if (CertificateCollectionX == null)
                {
                    CertificateCollectionX = new CertificateLib.CertificateCollectionXClass();
                }
                CertificateXClass verifyCer = (CertificateXClass)CertificateCollectionX.CreateCertificateBase64(Cer);
                if (verifyCer.PKCS1Verify(Ds, OrgDate).ToString() == "0")
                {
                    result = "0";
                }

                return result;
            }
            catch (Exception ex)
            {
                // Logged through WriteLog at error level rather than through ShowLog.
                WriteLog(LogLevel.Error, "TELVERIA服务器验签异常：" + ex.Message + Environment.NewLine + "TELVERIA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }

        /// <summary>
        /// 加密证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Lazy load of the encryption certificate. If it stays null, the next line throws
                // and an empty string is returned.
                if (EncCer == null)
                {
                    InitEncCer();
                }
                return EncCer.Content;
            }
            catch (Exception ex)
            {
                ShowLog("TELVERIA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "TELVERIA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 加密数据
        /// </summary>
        /// <param name="strData">API原始数据</param>
        /// <param name="strCertPath">原始证书文件路径</param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string rs = "";
            // An existing file selects the soft-certificate branch. Any other path, including null
            // or empty, uses the token's encryption certificate instead.
            if (System.IO.File.Exists(strCertPath))
            {
                //软证书
                try
                {
                    ShowLog("\tTELVERIA使用软证书加密");
                    string temp = System.IO.File.ReadAllText(strCertPath);
                    string rn_ = "\r\n";
                    // Strips the PEM armour and CRLF breaks so only the Base64 body remains. For
                    // example, "-----BEGIN CERTIFICATE-----\r\nMIIB\r\nAQ==\r\n-----END
                    // CERTIFICATE-----" becomes "MIIBAQ==".
                    temp = temp.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace(rn_, "");
                    // Also removes bare \r or \n line endings, which the \r\n replacement above
                    // does not catch.
                    temp = temp.Replace("\r", "");
                    temp = temp.Replace("\n", "");
                    // Uses the shared collection without a null check, so this branch needs CAInit
                    // first. A failure here is logged and returns "".
                    CertificateXClass fileCer = (CertificateXClass)CertificateCollectionX.CreateCertificateBase64(temp);
                    rs = fileCer.EnvSeal(strData);
                }
                catch (Exception ex)
                {
                    ShowLog("TELVERIA证书公钥加密异常：" + ex.Message + Environment.NewLine + "TELVERIA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                try
                {
                    ShowLog("\tTELVERIA使用CA锁加密");
                    if (EncCer == null)
                    {
                        InitEncCer();
                    }
                    // Lazy loading can leave EncCer null; the resulting exception is logged and ""
                    // is returned.
                    rs = EncCer.EnvSeal(strData);
                }
                catch (Exception ex)
                {
                    ShowLog("TELVERIA读Key加密异常：" + ex.Message + Environment.NewLine + "TELVERIA错误堆栈为：" + ex.StackTrace);
                    return "";
                }  
            }
            // Reached only after a branch has set rs; both catch blocks return early.
            return rs;
        }



        /// <summary>
        ///  解密数据
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                if (EncCer == null)
                {
                    InitEncCer();
                }
                // The code treats EnvOpen's result as Base64 of the plaintext bytes and reads
                // those bytes as UTF-8. For example, a result of "YWJj" becomes "abc". A
                // non-Base64 result throws FormatException, which ends in the catch.
                byte[] bData = Convert.FromBase64String(EncCer.EnvOpen(strData));
                return Encoding.UTF8.GetString(bData);
            }
            catch (Exception ex)
            {
                ShowLog("TELVERIA数据解密异常：" + ex.Message + Environment.NewLine + "TELVERIA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// CA控件内容
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // Both settings come from the application config. If SCMSCerDN is missing or empty,
            // Requirements stays empty.
            string SCMSLicenseKey = ConfigurationManager.AppSettings["SCMSLicenseKey"];
            string SCMSCerDN = ConfigurationManager.AppSettings["SCMSCerDN"];
            string Requirements = "";
            if (!string.IsNullOrEmpty(SCMSCerDN))
            {
                // The setting joins several DNs with '@'; each one becomes a requirement element
                // with type 2.
                string[] dns = SCMSCerDN.Split('@');
                XmlDocument doc = new XmlDocument();
                XmlElement requirements = doc.CreateElement("requirements");
                doc.AppendChild(requirements);
                // For example, "CN=A@CN=B" produces one requirements root holding two requirement
                // nodes, with detail text CN=A and CN=B.
                for (int i = 0; i < dns.Length; i++)
                {
                    XmlElement requirement = doc.CreateElement("requirement");
                    requirements.AppendChild(requirement);
                    XmlElement detail = doc.CreateElement("detail");
                    detail.InnerText = dns[i];
                    requirement.AppendChild(detail);
                    XmlElement type = doc.CreateElement("type");
                    type.InnerText = "2";
                    requirement.AppendChild(type);
                }
                // The XML is encoded as GB2312 bytes before Base64. GetEncoding throws if that
                // code page is not available to the runtime.
                byte[] arr = System.Text.Encoding.GetEncoding("GB2312").GetBytes(doc.InnerXml.ToString());
                Requirements = Convert.ToBase64String(arr, 0, arr.Length);
            }
            StringBuilder strJS = new StringBuilder();
            // Page-level script state. SignCer and EncCer mirror the C# fields, and the functions
            // below fill them from the CertificateCollectionX object that EpClientObj places on
            // the page.
            strJS.AppendLine("var SignCer=null; var EncCer=null;var Encrycrtx='';");
            // decode64 returns '' when the input length is not a multiple of 4 or the input holds
            // non-Base64 characters. It maps each decoded byte to one character and does no UTF-8
            // decoding, unlike GetDecryptSK.
            strJS.AppendLine("function decode64(input){ var keyStr = \"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=\"; var output = ''; var chr1, chr2, chr3 = ''; var enc1, enc2, enc3, enc4 = ''; var i = 0; if (input.length % 4 != 0) { return ''; } var base64test = /[^A-Za-z0-9\\+\\/\\=]/g; if (base64test.exec(input)) { return '';} do { enc1 = keyStr.indexOf(input.charAt(i++)); enc2 = keyStr.indexOf(input.charAt(i++)); enc3 = keyStr.indexOf(input.charAt(i++)); enc4 = keyStr.indexOf(input.charAt(i++)); chr1 = (enc1 << 2) | (enc2 >> 4); chr2 = ((enc2 & 15) << 4) | (enc3 >> 2); chr3 = ((enc3 & 3) << 6) | enc4;  output = output + String.fromCharCode(chr1);  if (enc3 != 64) { output += String.fromCharCode(chr2); } if (enc4 != 64) { output += String.fromCharCode(chr3); } chr1 = chr2 = chr3 = '';enc1 = enc2 = enc3 = enc4 = ''; } while (i < input.length); return output;}");
            // Differs from the C# InitSignCer in two ways. The fallback module is tried whenever
            // the first Load does not return 1, and the dialog opens whenever the fallback Load
            // does not return 1, including 0, where the C# version returns false.
            strJS.AppendLine("function InitSignCer(){ try{$$('CertificateCollectionX').CryptoInterface = '3';$$('CertificateCollectionX').ProviderModuleName = 'SCCA_SCCD_XS.dll'; $$('CertificateCollectionX').Quiet = 1; $$('CertificateCollectionX').CF_KeyUsage = 0x20; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);} else{ $$('CertificateCollectionX').ProviderModuleName = 'SKF_APP_XS.dll';var rtn = $$('CertificateCollectionX').Load();if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);}else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}}}catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
            // Same flow as the script InitSignCer but with filter 0x10, storing into EncCer.
            strJS.AppendLine("function InitEncCer(){ try{ $$('CertificateCollectionX').CryptoInterface = '3';$$('CertificateCollectionX').ProviderModuleName = 'SCCA_SCCD_XS.dll'; $$('CertificateCollectionX').Quiet = 1; $$('CertificateCollectionX').CF_KeyUsage = 0x10; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{$$('CertificateCollectionX').ProviderModuleName = 'SKF_APP_XS.dll';var rtn = $$('CertificateCollectionX').Load();if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{ EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}}}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");
            // Loads both certificates. The later prototype methods read SignCer and EncCer without
            // reloading, so this must run first; only Encrypt and Decrypt reload EncCer
            // themselves.
            strJS.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{  InitSignCer(); InitEncCer(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // Each getter writes its value into a page field whose id contains [PID], emitted
            // literally here, and also returns the value.
            strJS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{  var rtn = SignCer.SerialNumber;$$('[PID]SN').value=rtn;return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // Removes the parenthesised number and an optional _digits tail from the friendly
            // name, the browser-side counterpart of GetCertUnitName.
            strJS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{var rtn = SignCer.FriendlyName; rtn = rtn.replace(/(.+)(\\(\\d+\\))(_\\d+)?/g,'$1');$$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.SignCert = function () {try{  var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.EncCert = function () {try{  var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // Reads the device serial through the JSAx object with argument 4, the same call
            // GetDeviceNum makes on the server.
            strJS.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('JSAx').ReadSerial(4);$$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            // Reads CertSubjectKeyID from the encryption certificate, not from the signing one.
            strJS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{  var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var rtn = $$('JSAx').ReadSealInfo(); $$('[PID]QZ').value=rtn; return rtn; }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            // Stores the original data and its signature in the OrgData and DS page fields, so
            // both can be submitted together.
            strJS.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{$$('[PID]OrgData').value=OrgData;var rtn = SignCer.PKCS1String(OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // An empty certificate or signature returns false before any control call. Otherwise
            // the result is true only when PKCS1Verify returns 0, matching DataVerify.
            strJS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ if(SingCerInfo==''||SinInfo=='') return false; return $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo).PKCS1Verify(SinInfo, OrgData)== 0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
            strJS.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{InitEncCer();return EncCer.EnvSeal(OrgData); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            // Tries the token's encryption certificate first. If EnvOpen gives '', the script
            // configures the CAx object with the license key and the Requirements string built
            // above, then decrypts through ESSEnvelopDecData; if that also gives '', '' is
            // returned.
            strJS.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ if(JiaMiData =='') return '';var rtn = '';InitEncCer();rtn = EncCer.EnvOpen(JiaMiData); if(rtn !==''){rtn = decode64(rtn); return rtn;}else{$$('CAx').AddLicense('" + SCMSLicenseKey + "'); $$('CAx').GetCAModule('http://203.0.113.10:9890/calist/CaList'); $$('CAx').SetCertRequirement('" + Requirements + "',0);rtn = $$('CAx').ESSEnvelopDecData(JiaMiData, 0);if(rtn !==''){return rtn;} }return rtn;} catch(ex){ThrowEx('解密过程出现异常');}}");
            strJS.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return SignCer.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // Returns 2 for an empty PIN, 1 when VerifyUserPin returns 0, and 0 otherwise.
            // CheckUserPin uses the same codes, except that there 2 means an exception.
            strJS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { if(pwd==''){return 2;} var rtn = $$('CertificateCollectionX').VerifyUserPin(pwd);if(rtn==0){return 1;}else{ return 0;}}");
            return strJS;
        }

        /// <summary>
        /// CA控件
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder strOBJ = new StringBuilder();
            // The ids CAx, CertificateCollectionX and JSAx are the names the EpClientJS script
            // looks up, so both outputs must be rendered on the same page. Width and height 0 keep
            // the objects invisible.
            strOBJ.AppendLine("<object classid='CLSID:42C168BC-7070-4734-8877-DA5C3447E7E2' width='0' height='0' id='CAx'></object>");
            // This is the same CLSID that CheckUserPin instantiates on the server side.
            strOBJ.AppendLine("<object classid='clsid:68210AC9-5DD1-45E1-AAC8-631FCB554570' width='0' height='0' id='CertificateCollectionX'></object>");
            strOBJ.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='JSAx' ></object>");
            return strOBJ;
        }

        /// <summary>
        /// 加密签名驱动内容写在js文件中而不是html中。用于三方调用
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            // No separate script-file variant exists for this driver; an empty builder is
            // returned.
            return new StringBuilder();
        }

        /// <summary>
        /// 判断是否加密验证
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// 获取证书类型
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// 获取硬件介质ID
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            // The ActiveX wrapper is created and added to a Form that is never shown, between
            // BeginInit and EndInit, so the control is initialised before ReadSerial is called.
            AxOCXTOCHENLib.AxOcxToChen axOCXTOCHEN1 = new AxOCXTOCHENLib.AxOcxToChen();
            ((System.ComponentModel.ISupportInitialize)(axOCXTOCHEN1)).BeginInit();
            System.Windows.Forms.Form _form = new System.Windows.Forms.Form();
            _form.Controls.Add(axOCXTOCHEN1);
            ((System.ComponentModel.ISupportInitialize)(axOCXTOCHEN1)).EndInit();
            try
            {
                // Uses the same ReadSerial(4) call as the browser DeviceNum function. A null or
                // empty result becomes "".
                string rtn = axOCXTOCHEN1.ReadSerial(4);
                axOCXTOCHEN1.Dispose();
                if (!string.IsNullOrEmpty(rtn))
                {
                    return rtn;
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                ShowLog("TELVERIA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "TELVERIA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {
                axOCXTOCHEN1 = null;
            }
        }

        /// <summary>
        /// 检查PIN码
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            // This local has the field's name and shadows it, so the check uses a fresh late-bound
            // COM instance and leaves the shared collection and its loaded certificates untouched.
            // Creation happens outside the try, so a failure to create the instance is thrown to
            // the caller instead of returning 2.
            Object CertificateCollectionX = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("68210AC9-5DD1-45E1-AAC8-631FCB554570")));
            try
            {
                // VerifyUserPin is invoked through reflection and its result is compared as text.
                // "0" gives 1, any other value gives 0, and an exception gives 2.
                if (CertificateCollectionX.GetType().InvokeMember("VerifyUserPin", System.Reflection.BindingFlags.InvokeMethod,
                  null, CertificateCollectionX, new Object[] { strPwd }).ToString() == "0")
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
                ShowLog("TELVERIA驱动密码校验失败：" + ex.Message + Environment.NewLine + "TELVERIA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
            finally
            {
                CertificateCollectionX = null;
            }
        }

        /// <summary>
        /// 需要根证校验
        /// </summary>
        /// <returns></returns>
        public override bool NeedRootCheck()
        {
            return false;
        }


        /// <summary>
        /// 获取证书类型
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            return 1;
        }


        /// <summary>
        /// 检查
        /// </summary>
        /// <returns></returns>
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


        /// <summary>
        /// 测试更新证书
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Returns a new dictionary with fixed values under three keys: original data, signing
            // certificate and signature value. These are the same three inputs DataVerify takes as
            // strOrgData, strCer and StrDs.
            Dictionary<string, string> my = new Dictionary<string, string>();
            my.Add("数据原文", "MQ==");
            my.Add("数据公钥", "MIID3zCCA4SgAwIBAgIUTB2wCPiVCKggmZLGb0WoH93wZu8wDAYIKoEcz1UBg3UFADCBgzELMAkGA1UEBhMCQ04xQDA+BgNVBAoMN1NpY2h1YW4gRGlnaXRhbCBDZXJ0aWZpY2F0ZSBBdXRob3JpdHkgTWFuYWdlbWVudCBDZW50ZXIxHzAdBgNVBAsMFlNNMiBDZXJ0aWZpY2F0ZSBTeXN0ZW0xETAPBgNVBAMMCFNDRUdCIENBMB4XDTE4MDQxMDA5MzcyMFoXDTE5MDQxMDA5MzcyMFowggEFMQswCQYDVQQGEwJDTjFAMD4GA1UECgw3U2ljaHVhbiBEaWdpdGFsIENlcnRpZmljYXRlIEF1dGhvcml0eSBNYW5hZ2VtZW50IENlbnRlcjEVMBMGA1UECwwMU0NFR0IgQ0EgU00yMRAwDgYDVQQLDAdQTjpTQ0NBMRswGQYDVQQLDBJJRDM6T3JnYW5pemF0aW9uYWwxDzANBgNVBAsMBk5PLjM6MTEgMB4GA1UECwwXTk8uMTozMTUxMDQwMTIzNDU2NzA5NlExGzAZBgNVBAQMEjMxNTEwNDAxMjM0NTY3MDk2UTEeMBwGA1UEAwwV5LyB5LiaMDk25rWL6K+V6K+B5LmmMFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEjH/8YpCE5Ml5WS1qDphmKLRDY8lD94oejNeSDVs4olVOywrNoQRLWNH0WBU/Q3cPzS0n2XWLWbmeX2VNiphsnaOCAU0wggFJMAkGA1UdEwQCMAAwCwYDVR0PBAQDAgbAMEkGCCsGAQUFBwEBBD0wOzA5BggrBgEFBQcwAoYtaHR0cDovL3RvcGNhLnNjY2EuY29tLmNuL2NhY2VydC9zY2VnYl9zbTIuY3J0MGUGA1UdHwReMFwwWqBYoFaGVGh0dHA6Ly90b3BjYS5zY2NhLmNvbS5jbi9wdWJsaWMvaXRydXNjcmw/Q0E9NzRFRDk0M0Y1QjY4QTlFNEREQUFFQzQ0RTI3MEFDN0MyNzYwNTZGQzAfBgNVHSMEGDAWgBRjCRy3YI0WOn3f5PrAVYjMI9x9uzAdBgNVHQ4EFgQUW63faSiDFLklci9MJaiFrzpsuW0wPQYDVR0gBDYwNDAyBgYqgRyG8AYwKDAmBggrBgEFBQcCARYaaHR0cDovL3d3dy5zY2NhLmNvbS5jbi9jcHMwDAYIKoEcz1UBg3UFAANHADBEAiBte+BkXDxFo2mM2YdD3MeLYMnID5tUm/Mmd5V1vkwtOAIgVIT03kfWYIgoIkA5+J9Q5XHQZGn5aC4x0pX1NzjwNDI=");
            my.Add("数据签名值", "AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAADROjDwC2hRa9s6GpeUkx2sR5pEwlUhCsPk1wCsvWZo1gAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAPJ+dOBb4Hjo3+mxVDPa0VEmVnRxRaF0lmnP/LQf5K8U=");
            return my;
        }

    }
}
