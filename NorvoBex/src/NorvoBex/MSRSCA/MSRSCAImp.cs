/*
 * Adapts a COM certificate component and an ActiveX device control to the CommonCA contract. It
 * covers signing, verification, envelope encryption and decryption, certificate attribute reads,
 * PIN checks, and the browser script and object tags that do the same work in a page. Server-side
 * calls share one certificate collection, created by CAInit or lazily by the verify methods, plus
 * two cached certificates: one loaded under a signing key-usage filter and one under an encryption
 * filter. Attribute, signing and decryption methods load their certificate on first use while it
 * is still null. Most calls into the components sit in try/catch blocks that log through ShowLog
 * or WriteLog and return an empty string, "0" or a status code rather than throwing. EpClientObj
 * emits the two object elements whose ids the script from EpClientJS looks up through $$.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Text;
using System.Diagnostics;
using System.Configuration;

namespace NorvoBex.MSRSCA
{

    /// <summary>
    /// All state is per instance, so one instance holds one signing and one encryption certificate
    /// at a time; only CAInit and CAClose reset it.
    /// </summary>
    internal class MSRSCAImp : CommonCA
    {


        #region CA有关参数
        /// <summary>
        /// Returned as-is by GetProgID; both entries are empty strings.
        /// </summary>
        string[] ProgIDS = { "", "" };
        //证书
        CertificateLib.CertificateXClass SignCer = null;
        /// <summary>
        /// SignCer and EncCer are cached after a successful load. While either is null, the getters
        /// call InitSignCer or InitEncCer again. A load that finds nothing leaves the field null,
        /// so the next member access throws and the getter's catch returns an empty string.
        /// </summary>
        CertificateLib.CertificateXClass EncCer = null;
        /// <summary>
        /// One collection is shared by both Init methods, the verify methods and the
        /// soft-certificate branch of GetEncryptSK. Each Init call rewrites its provider, quiet and
        /// key-usage settings before Load, so the collection keeps whatever filter the last caller
        /// set.
        /// </summary>
        CertificateLib.CertificateCollectionXClass CertificateCollectionX = null;

        #endregion

        #region 基本方法
        public override int CAType()
        {
            return 200;
        }

        /// <summary>
        /// Clears both cached certificates and creates a fresh collection. Returns 1 when the
        /// component is created and 0 when creating it throws.
        /// </summary>
        public override int CAInit(int CAType)
        {
            SignCer = null;
            EncCer = null;
            try
            {

                CertificateCollectionX = new CertificateLib.CertificateCollectionXClass();
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("MSRSCA驱动初始化异常：" + ex.Message + Environment.NewLine + "MSRSCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        public override void CAClose()
        {
            // Dropping the references is the only cleanup. Afterwards InitSignCer and InitEncCer
            // throw on the null collection until CAInit runs again, and the getters that call them
            // return empty strings.
            CertificateCollectionX = null;
            SignCer = null;
            EncCer = null;
        }
        /// <summary>
        /// Loads the signing certificate with key-usage filter 0x20 in quiet mode. Returns false
        /// only when Load reports 0. Any result other than 0 or 1, not just 2, goes to the
        /// selection dialog. Throws if no collection has been created.
        /// </summary>
        public bool InitSignCer()
        {


            CertificateCollectionX.CryptoInterface = 1;//1-SKF  2-PKCS11
            CertificateCollectionX.ProviderModuleName = "SKF_APP_XS.dll";
            CertificateCollectionX.Quiet = 1;
            CertificateCollectionX.CF_KeyUsage = 0x20;
            // Load's result is read as a match count: 0 means none, 1 means exactly one, and
            // anything else means several.
            int id = CertificateCollectionX.Load();
            if (id == 0)//未找到证书
            {

                return false;
            }
            else if (id == 1) // 此时返回1 已经找到证书
            {
                //// 获取第一个证书
                SignCer = (CertificateLib.CertificateXClass)CertificateCollectionX.GetAt(0);
                return true;
            }
            else
            {
                //返回2 匹配两个以上证书符合条件 必须用户选择一个证书
                SignCer = (CertificateLib.CertificateXClass)CertificateCollectionX.SelectCertificateDialog();
                return true;
            }
        }

        /// <summary>
        /// Follows the same flow as InitSignCer but uses filter 0x10 and stores into EncCer.
        /// Calling it after InitSignCer reconfigures the shared collection for encryption lookups.
        /// </summary>
        public bool InitEncCer()
        {

            CertificateCollectionX.CryptoInterface = 1;//1-SKF  2-PKCS11
            CertificateCollectionX.ProviderModuleName = "SKF_APP_XS.dll";
            CertificateCollectionX.Quiet = 1;//此属性为1时，静默状态  此时0返回2 如果此属性为0时 弹出匹配的证书对话框让用户选择
            CertificateCollectionX.CF_KeyUsage = 0x10;
            int id = CertificateCollectionX.Load();
            if (id == 0)//未找到证书
            {
                return false;
            }
            else if (id == 1) // 此时返回1 已经找到证书
            {
                //// 获取第一个证书
                EncCer = (CertificateLib.CertificateXClass)CertificateCollectionX.GetAt(0);
                return true;
            }
            else
            {
                //返回2 匹配两个以上证书符合条件 必须用户选择一个证书
                EncCer = (CertificateLib.CertificateXClass)CertificateCollectionX.SelectCertificateDialog();
                return true;
            }
        }

        /// <summary>
        /// 证书初始化
        /// </summary>
        /// <param name="CertType">证书类型 10-签名证书 11-加密证书</param>
        /// <param name="szSignCert">签名证书</param>
        /// <param name="szEncCert">加密证书</param>
        /// <returns>成功返回 1 否则返回 0</returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // The && short-circuits, so when no signing certificate is found InitEncCer is not
                // attempted and EncCer keeps its previous value. Returns 1 only when both loads
                // succeed; a throw in either load is logged and yields 0.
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
                ShowLog("MSRSCA证书初始化异常：" + ex.Message + Environment.NewLine + "MSRSCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获取签名证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // If InitSignCer finds nothing, SignCer stays null, the property access throws
                // NullReferenceException and the catch returns an empty string. The other
                // signing-certificate getters below follow the same pattern.
                if (SignCer == null) { InitSignCer(); }
                return SignCer.SerialNumber;
            }
            catch (Exception ex)
            {
                ShowLog("MSRSCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "MSRSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取签名证书单位名称
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                if (SignCer == null) { InitSignCer(); }
                string strCertUnit = SignCer.FriendlyName;
                // The greedy first group takes everything before the last parenthesised digits.
                // For example, "Unit A(123)" gives "Unit A", and "Unit A(123)_1" also gives "Unit
                // A" because only group 1 is returned. This matches what the client script's
                // replace produces.
                Regex rx = new Regex(@"(.+)(\(\d+\))", RegexOptions.Compiled | RegexOptions.IgnoreCase);
                MatchCollection mc = rx.Matches(strCertUnit);
                // Without a match, such as a name with no parenthesised digits, the friendly name
                // is returned unchanged.
                if (mc.Count > 0)
                {
                    strCertUnit = mc[0].Groups[1].Value;
                }
                return strCertUnit;
            }
            catch (Exception ex)
            {
                ShowLog("MSRSCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "MSRSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取签名证书有效期时间
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                if (SignCer == null) { InitSignCer(); }
                // Returned in the component's own text format; nothing is parsed or converted
                // here.
                return SignCer.NotAfterSystemTime;
            }
            catch (Exception ex)
            {
                ShowLog("MSRSCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "MSRSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取签名证书颁发者
        /// </summary>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                if (SignCer == null) { InitSignCer(); }
                return SignCer.Issuer;
            }
            catch (Exception ex)
            {
                ShowLog("MSRSCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "MSRSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取签名证书组织机构代码
        /// </summary>
        /// <returns></returns>
        public override string GetCertSubject()
        {
            try
            {
                if (SignCer == null) { InitSignCer(); }
                // Despite the method name, the value returned is the certificate's
                // OrganizationCode property, not a full subject string.
                return SignCer.OrganizationCode;
            }
            catch (Exception ex)
            {
                ShowLog("MSRSCA证书获取组织机构代码异常：" + ex.Message + Environment.NewLine + "MSRSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取签名证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                if (SignCer == null) { InitSignCer(); }
                return SignCer.Content;
            }
            catch (Exception ex)
            {
                ShowLog("MSRSCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "MSRSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 数据签名
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nDigest"></param>
        /// <returns></returns>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                if (SignCer == null) { InitSignCer(); }
                // A null or empty result means signing failed. LastError then decides which
                // message box, if any, appears, and the caller gets an empty string. Any other
                // error code returns empty with no message. The message boxes are modal, so the
                // call waits for the user.
                string strRtn = SignCer.PKCS1String(strData);
                if (string.IsNullOrEmpty(strRtn))
                {
                    strRtn = "";
                    int strErr = SignCer.LastError;
                    if (strErr == 167772184)//PIN错误
                    {
                        MessageBox.Show("密码错误!");
                    }
                    else if (strErr == 167772185)//PIN锁死
                    {
                        MessageBox.Show("密码已锁死!");
                    }
                }
                return strRtn;
            }
            catch (Exception ex)
            {
                // The log entry also carries the original data that failed to sign.
                ShowLog("MSRSCA签名异常：" + ex.Message + Environment.NewLine + "MSRSCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        //4.6.4.1 数据验签
        /// <summary>
        /// 数据验签
        /// </summary>
        /// <param name="strOrgData">需要校验的原文</param>
        /// <param name="strCer">签名证书</param>
        /// <param name="StrDs">签名</param>
        /// <param name="nDigest">摘要算法</param>
        /// <param name="strAddress">服务器地址</param>
        /// <param name="intPort">服务端口</param>
        /// <param name="intSerVerify">1： 服务器验证   0: 本地验证</param>
        /// <returns></returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Creates the collection on demand so verification works without CAInit.
                // Verification does not read or change SignCer or EncCer.
                if (CertificateCollectionX == null) { CertificateCollectionX = new CertificateLib.CertificateCollectionXClass(); }
                CertificateLib.CertificateXClass verifyCer = (CertificateLib.CertificateXClass)CertificateCollectionX.CreateCertificateBase64(strCer);
                // PKCS1Verify returning 0 counts as a valid signature. This method answers "1" for
                // valid and "0" for invalid, and also "0" when building the certificate or
                // verifying throws.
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
                ShowLog("MSRSCA验签异常：" + ex.Message + Environment.NewLine + "MSRSCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        //4.6.4.1 数据验签
        /// <summary>
        /// 服务端数据验签调用的方法。验证传入的原文、签名证书、签名结果是否一致。
        /// </summary>
        /// <param name="OrgDate">需要验签的原文</param>
        /// <param name="Cer">签名证书</param>
        /// <param name="Ds">签名结果</param>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // The codes run the opposite way from DataVerify: "0" means PKCS1Verify returned
                // 0, and "1" covers every other result as well as any exception.
                string rtn = "1";
                if (CertificateCollectionX == null)
                {
                    CertificateCollectionX = new CertificateLib.CertificateCollectionXClass();
                }
                CertificateLib.CertificateXClass verifyCer = (CertificateLib.CertificateXClass)CertificateCollectionX.CreateCertificateBase64(Cer);
                if (verifyCer.PKCS1Verify(Ds, OrgDate).ToString() == "0")
                {
                    rtn = "0";

                }
                return rtn;
            }
            catch (Exception ex)
            {
                // Logs through WriteLog at error level, not ShowLog, and leaves the input data out
                // of the message.
                WriteLog(LogLevel.Error, "MSRSCA服务器验签异常：" + ex.Message + Environment.NewLine + "MSRSCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }

        /// <summary>
        /// 获取加密证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Encryption-certificate counterpart of the signing getters: a failed lazy load
                // leaves EncCer null, and the resulting exception returns an empty string.
                if (EncCer == null) { InitEncCer(); }
                return EncCer.Content;
            }
            catch (Exception ex)
            {
                ShowLog("MSRSCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "MSRSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }

        //加密对称密钥
        /// <summary>
        /// 加密对称密钥
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // The certificate is chosen by whether strCertPath names an existing file. A file is
            // read as certificate text; otherwise the encryption certificate on the device is
            // used. A null or missing path takes the device branch.
            string rtn = "";

            //软锁
            if (File.Exists(strCertPath))
            {
                //使用软锁证书加密
                try
                {
                    ShowLog("	MSRSCA使用软证书加密");
                    string strCert = File.ReadAllText(strCertPath);
                    // Strips PEM armour and all line breaks to leave bare base64. For example,
                    // "-----BEGIN CERTIFICATE-----\r\nMIIB\r\nAAA=\r\n-----END CERTIFICATE-----"
                    // becomes "MIIBAAA=". The two later Replace calls remove lone \r or \n left by
                    // files with Unix or old Mac line endings.
                    strCert = strCert.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                    strCert = strCert.Replace("\r", "");
                    strCert = strCert.Replace("\n", "");
                    // Uses the shared collection only to build a certificate object from the text;
                    // EncCer stays as it was.
                    CertificateLib.CertificateXClass fileCer = (CertificateLib.CertificateXClass)CertificateCollectionX.CreateCertificateBase64(strCert);
                    // EnvSeal's output is the result. A throw in either branch returns an empty
                    // string straight from its catch instead of reaching the final return.
                    rtn = fileCer.EnvSeal(strData);
                }
                catch (Exception ex)
                {
                    ShowLog("MSRSCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "MSRSCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                //使用CA锁或CA锁证书 加密
                try
                {
                    ShowLog("	MSRSCA使用CA锁加密");
                    if (EncCer == null) { InitEncCer(); }
                    //// 返回Base64 编码后的密文
                    rtn = EncCer.EnvSeal(strData);
                }
                catch (Exception ex)
                {
                    ShowLog("MSRSCA读Key加密异常：" + ex.Message + Environment.NewLine + "MSRSCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            return rtn;
        }

        /// <summary>
        /// 解密对称密钥
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        //解密对称密钥
        public override string GetDecryptSK(string strData)
        {
            try
            {
                string rtn = "";

                if (EncCer == null) { InitEncCer(); }
                // EnvOpen yields base64 text; a null or empty value signals failure and rtn stays
                // empty.
                string data = EncCer.EnvOpen(strData);

                // On failure the two LastError codes raise message boxes and "" is returned.
                // Otherwise the text is base64-decoded and read as UTF-8: for example, "SGk="
                // gives bytes 0x48 0x69 and then "Hi". Malformed base64 throws FormatException,
                // which the catch turns into "".
                if (string.IsNullOrEmpty(data))
                {
                    int strErr = EncCer.LastError;
                    if (strErr == 167772184)//PIN错误
                    {
                        MessageBox.Show("密码错误!");
                    }
                    else if (strErr == 167772185)//PIN锁死
                    {
                        MessageBox.Show("密码已锁死!");
                    }
                }
                else
                {
                    //  // 使用 Base64 解码
                    byte[] bout = Convert.FromBase64String(data);
                    //// 打印 Base64 解码后的元文信息
                    rtn = System.Text.Encoding.UTF8.GetString(bout);

                }
                return rtn;
            }
            catch (Exception ex)
            {
                ShowLog("MSRSCA数据解密异常：" + ex.Message + Environment.NewLine + "MSRSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        #endregion

        #region 客户端方法
        /// <summary>
        /// 生成客户端JS签名算法实现方法。
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // Builds one script text that declares shared SignCer and EncCer variables, helper
            // functions and EpCaObj prototype methods. Every component access goes through $$ with
            // the ids CertificateCollectionX and JSAx. Page field ids keep the literal [PID] token
            // as written here.
            StringBuilder strJS = new StringBuilder();
            #region 头部声明
            // AppSettings returns null when the key is absent. Concatenating null gives empty
            // text, so the script then carries '' as the licence.
            string key = ConfigurationManager.AppSettings["MSRSLicenseKey"];
            strJS.AppendLine("var SignCer=null; var EncCer=null;");
            // decode64 returns '' for input whose length is not a multiple of 4 or that contains
            // characters outside the base64 set. For example, "SGk=" gives enc1=18, enc2=6,
            // enc3=36, enc4=64, then chr1=(18<<2)|(6>>4)=72 'H' and chr2=((6&15)<<4)|(36>>2)=105
            // 'i'. Because enc4 is 64, the padding value, chr3 is skipped and the result is "Hi".
            strJS.AppendLine("function decode64(input){ var keyStr = \"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=\"; var output = ''; var chr1, chr2, chr3 = ''; var enc1, enc2, enc3, enc4 = ''; var i = 0; if (input.length % 4 != 0) { return ''; } var base64test = /[^A-Za-z0-9\\+\\/\\=]/g; if (base64test.exec(input)) { return '';} do { enc1 = keyStr.indexOf(input.charAt(i++)); enc2 = keyStr.indexOf(input.charAt(i++)); enc3 = keyStr.indexOf(input.charAt(i++)); enc4 = keyStr.indexOf(input.charAt(i++)); chr1 = (enc1 << 2) | (enc2 >> 4); chr2 = ((enc2 & 15) << 4) | (enc3 >> 2); chr3 = ((enc3 & 3) << 6) | enc4;  output = output + String.fromCharCode(chr1);  if (enc3 != 64) { output += String.fromCharCode(chr2); } if (enc4 != 64) { output += String.fromCharCode(chr3); } chr1 = chr2 = chr3 = '';enc1 = enc2 = enc3 = enc4 = ''; } while (i < input.length); return output;}");
            // These are the script-side counterparts of InitSignCer and InitEncCer, with the same
            // provider and filters. Here any Load result other than 1, including 0, opens the
            // selection dialog instead of returning false.
            strJS.AppendLine("function InitSignCer(){ try{$$('CertificateCollectionX').CryptoInterface = '1';$$('CertificateCollectionX').ProviderModuleName = 'SKF_APP_XS.dll'; $$('CertificateCollectionX').Quiet = 1; $$('CertificateCollectionX').CF_KeyUsage = 0x20; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);} else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}}catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
            strJS.AppendLine("function InitEncCer(){ try{ $$('CertificateCollectionX').CryptoInterface = '1';$$('CertificateCollectionX').ProviderModuleName = 'SKF_APP_XS.dll'; $$('CertificateCollectionX').Quiet = 1; $$('CertificateCollectionX').CF_KeyUsage = 0x10; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");
            #endregion
            #region 客户端方法
            // The other prototype methods read the SignCer and EncCer script variables this sets,
            // so it runs first. A failure in either init is rethrown there with a browser and
            // driver hint.
            strJS.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{  InitSignCer(); InitEncCer(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            strJS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{  var rtn = SignCer.SerialNumber;$$('[PID]SN').value=rtn;return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // The optional (_\d+) group makes a numeric suffix part of the match, so "Unit
            // A(123)_1" becomes "Unit A". The result is written to the CN field and returned.
            strJS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{var rtn = SignCer.FriendlyName; rtn = rtn.replace(/(.+)(\\(\\d+\\))(_\\d+)?/g,'$1');$$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.SignCert = function () {try{  var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.EncCert = function () {try{  var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // Adds the licence to the JSAx control only when it is neither empty nor the text
            // 'null'. It then reads the serial with the same argument GetDeviceNumWithLic uses and
            // stores it in the DeviceNum field.
            strJS.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var licensekey = '" + key + "';if(licensekey!='null' && licensekey!='')$$('JSAx').XSAddAboutLicense(licensekey); var rtn3 =$$('JSAx').ReadSerial(4); $$('[PID]DeviceNum').value=rtn3; return rtn3;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            // This one reads CertSubjectKeyID from the encryption certificate, not the signing
            // one.
            strJS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{  var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // Unlike DeviceNum, this passes the licence to XSAddAboutLicense without the empty
            // check.
            strJS.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ $$('JSAx').XSAddAboutLicense('" + key + "');var rtn = $$('JSAx').ReadSealInfo(); $$('[PID]QZ').value=rtn; return rtn; }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            // Mirrors SignData on the server. It stores the original text and the signature in
            // page fields and alerts on the same two LastError codes. The DS field receives an
            // empty string when signing fails.
            strJS.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{$$('[PID]OrgData').value=OrgData;var rtn = SignCer.PKCS1String(OrgData);if(rtn==''){var msg = SignCer.LastError;if(msg==167772184){alert('密码错误!');}if(msg==167772185){alert('密码已锁死!');}} $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Returns false without calling the component when the certificate or signature is
            // empty. Otherwise it returns true only when PKCS1Verify yields 0.
            strJS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ if(SingCerInfo==''||SinInfo=='') return false; return $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo).PKCS1Verify(SinInfo, OrgData)== 0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
            // Reloads the encryption certificate on every call, so the device may be queried or
            // the dialog shown each time; the server side caches EncCer instead.
            strJS.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{InitEncCer();return EncCer.EnvSeal(OrgData); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            // decode64 turns each decoded byte into one character, so multi-byte UTF-8 plaintext
            // is not reassembled the way GetDecryptSK does it.
            strJS.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ if(JiaMiData =='') return '';var rtn = '';InitEncCer();rtn = EncCer.EnvOpen(JiaMiData); if(rtn !==''){rtn = decode64(rtn); return rtn;}else{var msg = EncCer.LastError;if(msg==167772184){alert('密码错误!');}if(msg==167772185){alert('密码已锁死!');}return '';}} catch(ex){ThrowEx('解密过程出现异常');}}");
            strJS.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return SignCer.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // Codes line up with CheckUserPin: 1 when VerifyUserPin returns 0, otherwise 0. An
            // empty PIN gives 2 here without calling the component, while the server gives 2 only
            // on an exception.
            strJS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { if(pwd==''){return 2;} var rtn = $$('CertificateCollectionX').VerifyUserPin(pwd);if(rtn==0){return 1;}else{ return 0;}}");
            #endregion
            return strJS;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder strObj = new StringBuilder();
            // The object tags are zero-sized. Their ids are the names the generated script passes
            // to $$, and the first CLSID is the one CheckUserPin instantiates.
            strObj.AppendLine("<object classid='clsid:68210AC9-5DD1-45E1-AAC8-631FCB554570' width='0' height='0' id='CertificateCollectionX'></object>");
            strObj.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='JSAx' ></object>");
            return strObj;
        }
        /// <summary>
        /// Returns an empty builder; this adapter adds no further script here.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder strJSObj = new StringBuilder();
            return strJSObj;
        }
        /// <summary>
        /// An empty string is returned, so no control file name is supplied.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }
        #endregion
        public override string ZhengShuType()
        {
            return "2";
        }
        public override string GetDeviceNumWithLic(string licence)
        {
            AxOCXTOCHENLib.AxOcxToChen ax = null;
            try
            {
                // The control is added to a new Form, which is never shown, between BeginInit and
                // EndInit so that its ActiveX host is set up before its methods run.
                ax = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(ax)).BeginInit();
                Form frm1 = new Form();
                frm1.Controls.Add(ax);
                ((System.ComponentModel.ISupportInitialize)(ax)).EndInit();
                ax.XSAddAboutLicense(licence);
                string DeviceNum = ax.ReadSerial(4);
                // Null and empty serials both come back as "", the same value the exception path
                // returns.
                if (string.IsNullOrEmpty(DeviceNum))
                {
                    return "";
                }
                else
                {
                    return DeviceNum;
                }

            }
            catch (Exception ex)
            {
                ShowLog("MSRSCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "MSRSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {
                ax = null;
            }
        }

        public override int CheckUserPin(string strPwd)
        {
            // Creates the component late-bound by CLSID, outside the try, so a creation failure
            // reaches the caller instead of returning 2. This local hides the field and is a
            // separate instance from the shared collection.
            object CertificateCollectionX = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("68210AC9-5DD1-45E1-AAC8-631FCB554570")));

            try
            {

                // A VerifyUserPin result of 0 maps to 1, meaning the PIN was accepted. Any other
                // result maps to 0, and an exception during the call maps to 2.
                if (CertificateCollectionX.GetType().InvokeMember("VerifyUserPin", BindingFlags.InvokeMethod, null, CertificateCollectionX, new object[] { strPwd }).ToString() == "0")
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
                ShowLog("MSRSCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "MSRSCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
            finally
            {
                CertificateCollectionX = null;

            }
        }
        public override bool NeedRootCheck()
        {
            return false;
        }
        public override int GetCerType()
        {
            return 1;
        }
        #region 服务端
        public override string CheckCert()
        {
            try
            {
                // Always returns "1"; there is no certificate check in this body.
                return "1";
            }
            catch (Exception)
            {
                return "0";
            }
        }


        /// <summary>
        /// Builds a new dictionary on each call with three fixed base64 values, keyed as original
        /// data, certificate and signature value.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> signdic = new Dictionary<string, string>();
            signdic.Add("数据原文", "MQ==");
            signdic.Add("数据公钥", "MIICpzCCAkqgAwIBAgIFEgkmBxIwDAYIKoEcz1UBg3UFADAlMQswCQYDVQQGEwJDTjEWMBQGA1UECgwNQ0ZDQSBTTTIgT0NBMTAeFw0xODEyMDYwMzM2MTVaFw0yMzEyMDYwMzM2MTVaMIGDMQswCQYDVQQGEwJjbjESMBAGA1UECgwJQ0ZDQSBPQ0ExMRQwEgYDVQQLDAtzaGFyZXN1bnNtMjEOMAwGA1UECwwFVW5pdHMxOjA4BgNVBAMMMTA0MUBaMTIzNDU2Nzg5MDk4NzY1NDMyMUDmtYvor5XljZXkvY3lha1AMDAwMDAwMDEwWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAASL1ztou3VoPfv7I/JL+VBgHcZbMpMCrgeijiRIKjXAmF3kPm0VaPNC4LZqYyoIwREiWh9KC5P4yJ2OuOjD1YOXo4IBBDCCAQAwHwYDVR0jBBgwFoAUXJNYIFokc1YQG2RQEOzpp8oHQREwDAYDVR0TAQH/BAIwADBIBgNVHSAEQTA/MD0GCGCBHIbvKgEBMDEwLwYIKwYBBQUHAgEWI2h0dHA6Ly93d3cuY2ZjYS5jb20uY24vdXMvdXMtMTQuaHRtMDcGA1UdHwQwMC4wLKAqoCiGJmh0dHA6Ly9jcmwuY2ZjYS5jb20uY24vU00yL2NybDM1NDguY3JsMA4GA1UdDwEB/wQEAwIGwDAdBgNVHQ4EFgQUYdBhgionbz/7haY6BVTzhCn6R2owHQYDVR0lBBYwFAYIKwYBBQUHAwIGCCsGAQUFBwMEMAwGCCqBHM9VAYN1BQADSQAwRgIhAPUaS4/fJcCWwoFYsOf/7MG0kJ2tR6MvPED/a+3Z5BjRAiEA+KWAPMgFR0HkvvL5KB4QU9+MigrcCh33p2BhdaVaQeI=");
            signdic.Add("数据签名值", "AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAACvxayPfGeJaTVFBP49MPLyicVzCrlAz6gLvF5/eSXw2gAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAMlsWCyWz07EXdX7p1w6Ov9AByfJH/PVatowQye3lSdQ=");
            return signdic;
        }
        #endregion
    }
}
