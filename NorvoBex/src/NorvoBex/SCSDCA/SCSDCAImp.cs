/*
 * Manages a USB-key certificate through a COM certificate collection. A single shared collection
 * object gets a key-usage filter and an issuer filter, is loaded, and the matching signing or
 * encryption certificate is cached in a field. The server-side signing, verification, encryption,
 * decryption and certificate-field methods all work from those cached certificates, and load the
 * signing one on demand while it is still null. CAInit must run before the loaders, because they
 * use the collection without creating it. EpClientJS and EpClientObj emit browser script and
 * object tags that repeat the same loading logic on the page, and other methods host ActiveX
 * controls in hidden forms for PIN checks and seal data.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Configuration;
using System.Web;

using EpCertToolLib;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Security.Cryptography;
using Alvorio.Ebpu.Api;
using Newtonsoft.Json.Linq;



namespace NorvoBex.SCSDCA
{
    /// <summary>
    /// In the methods wrapped in try/catch, failures are logged and turned into an empty string, 0,
    /// or a "0"/"1" result rather than an exception, so callers must test the returned value.
    /// </summary>
    class SCSDCAImp : CommonCA
    {
        /// <summary>
        /// Signing certificate cached by InitSignCer. It stays null until a load succeeds, and the
        /// getters reload it only while it is null.
        /// </summary>
        private CertificateX SignCer;
        /// <summary>
        /// Encryption certificate cached by InitEncCer. GetEncryptSK (key branch), GetDecryptSK and
        /// GetCertSKID reload it on every call instead of only when it is null.
        /// </summary>
        private CertificateX EncCer;
        /// <summary>
        /// Collection shared by both loaders and by verification. Each load overwrites its filter
        /// properties, so the last load's settings stay on it. CAInit creates it, the verify and
        /// file-encrypt paths create it on demand, and CAClose sets it back to null.
        /// </summary>
        private CertificateCollectionX certX;
        private CertificateLib.CertificateXClass EncCer2;
        private CertificateLib.CertificateCollectionXClass CertificateCollectionO;

        /// <summary>
        /// 声明CA类型
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            return 326;
        }


        /// <summary>
        /// 初始化CA驱动
        /// </summary>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            try
            {
                // Creates the collection that InitSignCer and InitEncCer configure. Without this
                // call those loaders hit a null reference, catch it and return false.
                certX = new CertificateCollectionXClass();
               
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("SCSDCA驱动初始化异常：" + ex.Message + Environment.NewLine + "SCSDCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        private string[] ProgIDS = { "", "" };
        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        public override void CAClose()
        {
            // Clearing the cached certificates makes the next getter or CertInit reload them from
            // the key. The loaders need CAInit again before they work, because only the verify and
            // file-encrypt paths recreate certX themselves.
            certX = null;
            SignCer = null;
            EncCer = null;
        }
        public override string GetIssuer()
        {
            // The issuer filter comes from the SCSDCAIssuer app setting. When that setting is
            // missing or empty, a built-in value holding three issuer DNs separated by '|' is used
            // instead. EpClientJS injects the same string into the client script.
            string SCSDCAIssuer = ConfigurationManager.AppSettings["SCSDCAIssuer"];
            if (string.IsNullOrEmpty(SCSDCAIssuer))
            {
                SCSDCAIssuer = "C=CN,O=Sichuan Digital Certificate Authority Management Center,OU=SM2 Certificate System,CN=SCEB CA|C=CN,O=Sichuan Digital Certificate AuthorityManagement Center,OU=SM2 Certificate System,CN=SCCA SIGC|C=CN,O=East-Zhongxun Certificate Authority Center CO.LTD,S=Chongqing,CN=East-Zhongxun CA";
            }
            return SCSDCAIssuer;
        }
        /// <summary>
        /// 装载签名证书
        /// </summary>
        public bool InitSignCer()
        {
            try
            {
                // These settings are reapplied on every call because InitEncCer configures the
                // same collection with a different key-usage value.
                certX.Quiet = 1;
                certX.CryptoInterface = 3;
                certX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
                // Key-usage filter value that selects the signing certificate. InitEncCer sets 16
                // on the same property.
                certX.CF_KeyUsage = 32;
                certX.CF_Issuer_Contains = GetIssuer();
                // Load returns how many certificates pass the filters. A count of 0 returns false
                // and leaves SignCer untouched. A count of 1 takes that certificate directly. A
                // count above 1 lets the user choose in a dialog.
                int count = certX.Load();
                if (count == 0)
                {
                    return false;
                }
                else if (count == 1)
                {
                    // GetAt returns a general object. The as-cast yields null if it is not a
                    // CertificateX, and setting Quiet on null then throws into the catch, which
                    // returns false.
                    SignCer = certX.GetAt(0) as EpCertToolLib.CertificateX;
                    SignCer.Quiet = 1;
                    return true;
                }
                else
                {
                    // If the dialog yields null, setting Quiet throws, the catch returns false,
                    // and SignCer is left null.
                    SignCer = certX.SelectCertificateDialog();
                    SignCer.Quiet = 1;
                    return true;
                }
            }
            catch (Exception)
            {
                // Any COM failure becomes false, including certX being null before CAInit. Callers
                // that ignore this result then dereference SignCer and fail into their own catch.
                return false;
            }
        }

        /// <summary>
        /// 装载加密证书
        /// </summary>
        public bool InitEncCer()
        {
            try
            {
                certX.Quiet = 1;
                certX.CryptoInterface = 3;
                certX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
                // Only this key-usage value differs from InitSignCer; the count handling is the
                // same. With 0 matches, EncCer keeps whatever value it held before.
                certX.CF_KeyUsage = 16;
                certX.CF_Issuer_Contains = GetIssuer();
                int count = certX.Load();
                if (count == 0)
                {
                    return false;
                }
                else if (count == 1)
                {
                    EncCer = certX.GetAt(0) as EpCertToolLib.CertificateX;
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
        /// 初始化激活CA证书（签名证书和加密证书）
        /// </summary>
        /// <returns></returns>
        public override int CertInit(int CertType,string szSignCert,string szEncCert)
        {
            try
            {
                // The && short-circuits, so when the signing load fails the encryption certificate
                // is not loaded. The three parameters are not used.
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
                ShowLog("SCSDCA证书初始化异常：" + ex.Message + Environment.NewLine + "SCSDCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 得到证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // Loads on demand. If the load fails, SignCer stays null and the next line throws
                // a NullReferenceException, which the catch turns into "".
                if (SignCer == null)
                {
                    InitSignCer();
                }
                return SignCer.SerialNumber;
            }
            catch (Exception ex)
            {

                ShowLog("SCSDCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "SCSDCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 得到证书单位名称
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
                // FriendlyName is the value this provider reports as the unit name. It uses the
                // same on-demand load and the same "" on failure as GetCertSN.
                return SignCer.FriendlyName;
            }
            catch (Exception ex)
            {

                WriteLog(LogLevel.Error, "SCSDCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "SCSDCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 得到证书有效期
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
                // The expiry text is returned exactly as the library supplies it; no date parsing
                // happens here.
                return SignCer.NotAfterSystemTime;
            }
            catch (Exception ex)
            {
                ShowLog("SCSDCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "SCSDCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 得到证书颁发者
        /// </summary>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // WhichDN is ignored; the signing certificate's issuer is returned for any value.
                return SignCer.Issuer;
            }
            catch (Exception ex)
            {
                ShowLog("SCSDCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "SCSDCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书主题
        /// </summary>
        /// <returns></returns>
        public override string GetCertSubject()
        {
            try
            {
                // GetCertConext returns the signing certificate's Base64 content, or "" on
                // failure. Its UTF-8 bytes go to X509Certificate2, and an empty or unparsable
                // value throws into the catch, which yields "".
                X509Certificate2 CA = new X509Certificate2(Encoding.UTF8.GetBytes(GetCertConext()));
               
                return CA.Subject.ToString(); 
            }
            catch (Exception ex)
            {
                ShowLog("SCSDCA证书获取证书使用者异常：" + ex.Message + Environment.NewLine + "SCSDCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// 得到签名证书内容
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
                // Content is the Base64 certificate text that GetCertSubject and GetSealInfo build
                // on; the client script's SignCert reads the same property.
                return SignCer.Content;
            }
            catch (Exception ex)
            {
                ShowLog("SCSDCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "SCSDCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 根据证书进行数字签名
        /// </summary>
        /// <param name="strData">待签名字符串</param>
        /// <returns></returns>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // nDigest is not passed on. The signature comes from PKCS1String over strData
                // exactly as given.
                return SignCer.PKCS1String(strData);
            }
            catch (Exception ex)
            {
                ShowLog("SCSDCA签名异常：" + ex.Message + Environment.NewLine + "SCSDCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// 数据验签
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

                // Verification only needs the collection as a certificate factory. It is created
                // here if CAInit never ran or CAClose cleared it.
                if (certX == null)
                {
                    certX = new CertificateCollectionXClass();
                }
                // If certificate creation fails or the as-cast gives null, the next call throws
                // and the catch returns "0".
                CertificateX verifyCer = certX.CreateCertificateBase64(strCer) as CertificateX;

                // A verify result of 0 counts as success and maps to "1"; any other result maps to
                // "0". nDigest, strAddress, intPort and intSerVerify have no effect on the
                // outcome.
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
                ShowLog("SCSDCA验签异常：" + ex.Message + Environment.NewLine + "SCSDCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                if (certX == null)
                {
                    certX = new CertificateCollectionXClass();
                }
                CertificateX verifyCer = certX.CreateCertificateBase64(Cer) as CertificateX;

                // This is the same check as DataVerify with the opposite encoding. A PKCS1Verify
                // result of 0 returns "0"; any other result, or an exception, returns "1".
                if (verifyCer.PKCS1Verify(Ds, OrgDate).ToString() == "0")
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
                ShowLog("SCSDCA验签异常：" + ex.Message + Environment.NewLine + "SCSDCA错误堆栈为：" + ex.StackTrace + "验签原文：" + OrgDate + "验签签名证书公钥：" + Cer + "验签签名值：" + Ds);
                return "1";
            }
        }
        /// <summary>
        /// 得到证书加密密钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Loads only while EncCer is null, unlike GetEncryptSK and GetDecryptSK, which
                // reload it on every call.
                if (EncCer == null)
                {
                    InitEncCer();
                }
                return EncCer.Content;
            }
            catch (Exception ex)
            {
                ShowLog("SCSDCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "SCSDCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 根据证书公钥加密数据
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCertPath"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string strReturn;
            // An existing file path selects a software certificate from disk. Any other value,
            // including null or "", falls through to the certificate on the key.
            if (File.Exists(strCertPath))
            {
                try
                {
                    ShowLog("\tSCSDCA使用软证书加密");
                    // Strips the PEM header, footer and line breaks to leave bare Base64. CRLF
                    // pairs are removed first, then any stray CR or LF. For example, "-----BEGIN
                    // CERTIFICATE-----\r\nMIIB...\r\n-----END CERTIFICATE-----" becomes "MIIB...".
                    string certificateString = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n","");

                    certificateString = certificateString.Replace("\r", "");
                    certificateString = certificateString.Replace("\n", "");
                    if (certX == null)
                    {
                        certX = new CertificateCollectionXClass();
                    }
                    CertificateX fileCer = certX.CreateCertificateBase64(certificateString) as CertificateX;
                    strReturn = fileCer.PublicEncrypt(strData);

                }
                catch (Exception ex)
                {
                    ShowLog("SCSDCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "SCSDCA错误堆栈为：" + ex.StackTrace);
                    strReturn = "";
                }
            }
            else
            {
                try
                {
                    ShowLog("\tSCSDCA使用CA锁加密");
                    // Reloads the encryption certificate on every call, which may show the
                    // selection dialog. If no certificate matches, EncCer keeps its earlier value
                    // or stays null, and a null ends in the catch with "".
                    InitEncCer();
                    strReturn = EncCer.PublicEncrypt(strData);
                }
                catch (Exception ex)
                {
                    ShowLog("SCSDCA读Key加密异常：" + ex.Message + Environment.NewLine + "SCSDCA错误堆栈为：" + ex.StackTrace);
                    strReturn = "";
                }
            }
            return strReturn;
        }

        /// <summary>
        /// 根据证书解密
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Reloads the key's encryption certificate on every call before PrivateDecrypt. A
                // null EncCer ends in the catch and yields "".
                InitEncCer();
                return EncCer.PrivateDecrypt(strData);
            }
            catch (Exception ex)
            {
                ShowLog("SCSDCA数据解密异常：" + ex.Message + Environment.NewLine + "SCSDCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 设置变量及客户端javaScript脚本
        /// </summary>
        /// <returns>返回客户端Script。</returns>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            // The issuer string used by the server filters is spliced into single-quoted
            // JavaScript literals below. The configured value must therefore not contain a single
            // quote or a backslash.
            string SCSDCAIssuer = GetIssuer();
            // The license key for the client seal call comes from the SCSDLicenseKey setting, with
            // a built-in default when the setting is missing or empty.
            string licensekey = ConfigurationManager.AppSettings["SCSDLicenseKey"];
            if (string.IsNullOrEmpty(licensekey))
            {
                licensekey = "SCSD_LICENSE_KEY_PLACEHOLDER";

            }
            // Globals shared by every generated function; SignCer and EncCer stay null until
            // InitClientCert runs. The decode64 helper added next returns '' when the input length
            // is not a multiple of 4 or it has non-Base64 characters. Otherwise each 4-character
            // group maps to up to 3 characters. For example, "TWE=" gives indexes 19, 22, 4 and
            // 64, so chr1 = 76|1 = 77 ('M'), chr2 = 96|1 = 97 ('a'), and the '=' (64) drops the
            // third, giving "Ma".
            sb.AppendLine("var SignCer=null; var EncCer=null;var Encrycrtx='';var OldEncCer=null;");
            //base64解码
            sb.AppendLine("function decode64(input){ var keyStr = \"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=\"; var output = ''; var chr1, chr2, chr3 = ''; var enc1, enc2, enc3, enc4 = ''; var i = 0; if (input.length % 4 != 0) { return ''; } var base64test = /[^A-Za-z0-9\\+\\/\\=]/g; if (base64test.exec(input)) { return '';} do { enc1 = keyStr.indexOf(input.charAt(i++)); enc2 = keyStr.indexOf(input.charAt(i++)); enc3 = keyStr.indexOf(input.charAt(i++)); enc4 = keyStr.indexOf(input.charAt(i++)); chr1 = (enc1 << 2) | (enc2 >> 4); chr2 = ((enc2 & 15) << 4) | (enc3 >> 2); chr3 = ((enc3 & 3) << 6) | enc4;  output = output + String.fromCharCode(chr1);  if (enc3 != 64) { output += String.fromCharCode(chr2); } if (enc4 != 64) { output += String.fromCharCode(chr3); } chr1 = chr2 = chr3 = '';enc1 = enc2 = enc3 = enc4 = ''; } while (i < input.length); return output;}");
            //签名证书选择
            sb.AppendLine("function InitSignCer(){ try{ $$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; $$('CertificateCollectionX').CF_KeyUsage = '32';$$('CertificateCollectionX').CF_Issuer_Contains = '"
                + SCSDCAIssuer + "';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);} else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}if(SignCer!=null)SignCer.Quiet = 1;}catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
            //加密证书选择
            sb.AppendLine("function InitEncCer(){ try{ $$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; $$('CertificateCollectionX').CF_KeyUsage = '16';$$('CertificateCollectionX').CF_Issuer_Contains = '"
                + SCSDCAIssuer + "';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{ EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}if(EncCer!=null)EncCer.Quiet = 1;}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");
            // The client InitSignCer and InitEncCer built above repeat the server loaders on the
            // page's CertificateCollectionX object. The difference is that any count other than 1,
            // including 0, opens the selection dialog. InitClientCert runs both in order and
            // reports any thrown error through ThrowEx.
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () " +
            "{ try{ InitSignCer(); InitEncCer(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // These getters read SignCer or EncCer directly and also write the value into page
            // fields whose ids carry the literal "[PID]" prefix. If InitClientCert has not run,
            // the null access is caught and reported through ThrowEx.
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ var rtn = SignCer.SerialNumber; $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ var cn = SignCer.FriendlyName;$$('[PID]CN').value=cn; return cn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.SignCert = function () { try{ var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.EncCert = function () { try{ var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // The device serial comes from the DeviceAx object emitted by EpClientObj, not from a
            // certificate.
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn = $$('DeviceAx').Alvorio_GetDevSN(0); $$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            // The key identifier is read from EncCer, while the other getters read SignCer.
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // ReadImgData is called only when the embedded key is neither '' nor the text 'null'.
            // Otherwise rtn stays undefined, and that is what gets written to the QZ field and
            // returned. The xh argument is not used.
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var licensekey = '" + licensekey + "';if(licensekey!='null' && licensekey!='') var rtn = $$('EpAx').ReadImgData(0,licensekey); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ $$('[PID]OrgData').value=OrgData; var rtn = SignCer.PKCS1String(OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // An empty certificate or signature returns false before any COM call. Success
            // requires PKCS1Verify to return 0, the same rule as the server-side DataVerify.
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ if(SingCerInfo==''||SinInfo=='') return false;var VerCer = $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo);if(VerCer == null) return false; return VerCer.PKCS1Verify(SinInfo, OrgData)== 0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
            // Encrypt and Decrypt reload the encryption certificate each time, as GetEncryptSK and
            // GetDecryptSK do on the server. Decrypt returns '' for empty input without touching
            // the key.
            sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ InitEncCer(); return EncCer.PublicEncrypt(OrgData); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData){try{ if (JiaMiData == '')return '';InitEncCer(); var rtn = EncCer.PrivateDecrypt(JiaMiData); return rtn; }catch(ex) { ThrowEx('解密过程出现异常');}}");
            // The client PIN check passes 28 to CheckUserPin, where the server-side CheckUserPin
            // passes 100.
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(28, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return SignCer.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.ClientOrganizationID = function () { try{ return SignCer.OrganizationCode;}catch(ex){ThrowEx('统一社会信用代码信息出现异常，请检查锁是否插好!');}}");
            
           
            // Callers receive the raw script text; nothing here wraps it in a script element.
            return sb;
        }

        /// <summary>
        /// 设置客户端插件对象
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();

            // The ids here are the names the EpClientJS script looks up through $$, such as
            // CertificateCollectionX, DeviceAx and EpAx. Each object is zero-sized, so it loads
            // without taking up space on the page.
            sb.AppendLine("<object classid='CLSID:CC2C2666-0F13-4B0D-A24C-CD1BD96163EB' width='0' height='0' id='CertificateCollectionX'></object>");
            sb.AppendLine("<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");
            sb.AppendLine("<object classid='clsid:F32F809F-EFD4-4AE2-962F-758F775D9FA3' height='0' width='0' id='EpAx' ></object>");
            sb.AppendLine("<object classid='clsid:F6DC3803-99DF-4B17-B256-65848D61F723' height='0' width='0' id='EpAxHT' ></object>");

            return sb;
        }

        /// <summary>
        /// 设置JS4JS客户端javaScript脚本
        /// </summary>
        /// <returns>返回客户端Script。</returns>
        public override StringBuilder EpClientJS4JS()
        {
            // No JS4JS script is produced; callers get an empty builder.
            return new StringBuilder();
        }

        /// <summary>
        /// 得到客户端组件下载页面路径
        /// </summary>
        /// <returns>返回版本路径。</returns>
        public override string EpClientAxdName()
        {
            // No download page path is supplied; callers receive an empty string.
            return "";
        }

        /// <summary>
        /// 返回证书类型
        /// "1":哈希算法
        /// "2":国密算法
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        ///检查Pin密码
        /// </summary>
        /// <param name="strPwd">用户PIN</param>
        /// <returns>1：正确，其他：错误；</returns>
        public override int CheckUserPin(string strPwd)
        {
            AxIWEBOALib.AxDocEdit Obj = null;
            Form objForm = null;
            try
            {
                // The ActiveX control is added to a Form between BeginInit and EndInit so that it
                // is initialised before CheckUserPin is called on it. The form is never shown.
                Obj = new AxIWEBOALib.AxDocEdit();
                objForm = new Form();

                ((ISupportInitialize)(Obj)).BeginInit();
                objForm.Controls.Add(Obj);
                ((ISupportInitialize)(Obj)).EndInit();
                // Both branches return rtn, so callers see 1 for a correct PIN and the control's
                // own code otherwise. An exception yields 2.
                int rtn = Obj.CheckUserPin(100, strPwd, "");
                if (rtn == 1)
                {
                    return 1;
                }
                else
                {
                    return rtn;
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCSDCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "SCSDCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
            finally
            {
                // The form is closed and the control disposed in finally, so the COM control is
                // released on both success and failure.
                if (objForm != null)
                {
                    objForm.Close();
                }

                if (Obj != null)
                {
                    Obj.Dispose();
                }
            }
        }
        /// <summary>
        ///得到硬件介质号
        /// </summary>
        /// <returns>硬件介质号</returns>
        public override string GetDeviceNum()
        {
            try
            {
                // A new CertX object is created on each call. The serial is read for index 0 and
                // converted with ToString.
                HSICCERTXLib.CertXClass DeiceObj = new HSICCERTXLib.CertXClass();
                return DeiceObj.Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCSDCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "SCSDCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {

            }
        }
        /// <summary>
        ///得到硬件介质号
        /// </summary>
        /// <returns>硬件介质号</returns>
        public override string GetDeviceNumWithLic(string lic)
        {
            try
            {
                // Behaves exactly like GetDeviceNum; lic is not used.
                HSICCERTXLib.CertXClass DeiceObj = new HSICCERTXLib.CertXClass();
                return DeiceObj.Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCSDCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "SCSDCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {

            }
        }

        /// <summary>
        ///得到发锁厂商
        /// </summary>
        /// <returns>硬件厂商</returns>
        public override string GetDevCompany()
        {
            try
            {
                HSICCERTXLib.CertXClass DeiceObj = new HSICCERTXLib.CertXClass();
                // The vendor is read for index 0 through a new CertX object, like the device
                // serial.
                return DeiceObj.Alvorio_GetDevCompany(0).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCSDCA驱动获取介质厂商异常：" + ex.Message + Environment.NewLine + "SCSDCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {

            }
        }

        /// <summary>
        /// 得到证书使用类型
        /// </summary>
        /// <returns>1RSA证书 2 国密证书</returns>
        public override int GetCerType()
        {
            return 1;

        }

        /// <summary>
        ///检查锁信息
        /// </summary>
        /// <returns>1：正确，0：错误；</returns>
        public override string CheckCert()
        {
            // Returns the constant "1"; no lock check is performed.
            return "1";

        }

        public override string GetUnitOrgNum()
        {

            try
            {
                // Reads the organization code from the signing certificate, with the same
                // on-demand load and the same "" on failure as the other getters.
                if (SignCer == null)
                {
                    InitSignCer();
                }
                return SignCer.OrganizationCode;
            }
            catch (Exception ex)
            {
                ShowLog("CQGGFWNCA证书获取组织机构代码证号异常：" + ex.Message + Environment.NewLine + "CQGGFWNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override bool NeedRootCheck()
        {
            return false;
        }

        /// <summary>
        /// Fixed sample set keyed by labels for original data, public certificate and signature
        /// value. The values are literal Base64 strings and are not derived from the loaded key.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> rtn = new Dictionary<string, string>();
            rtn.Add("数据原文", "MQ==");
            rtn.Add("数据公钥", "MIID/zCCA6OgAwIBAgIIaeMAIwAL564wDAYIKoEcz1UBg3UFADB2MQswCQYDVQQGEwJDTjEOMAwGA1UECAwFQW5IdWkxDjAMBgNVBAcMBUhlRmVpMSYwJAYDVQQKDB1Bbkh1aSBDZXJ0aWZpY2F0aW9uIEF1dGhvcml0eTENMAsGA1UECwwEQUhDQTEQMA4GA1UEAwwHQUhDQVNNMjAeFw0xODAzMjExNjAwMDBaFw0xOTAzMjExNTU5NTlaMG0xCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnlronlvr3nnIExEjAQBgNVBAcMCem7hOWxseW4gjENMAsGA1UECgwEYWhjYTEMMAoGA1UECwwDMjQ5MRkwFwYDVQQDDBB0ZXN0MjAxODAzMjItMDA3MFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEhUjCLdQhnCHHJKoYcAtcskpCOftAwrzUxArGDFN8Xy/e7jDxlmnqN6fCPIKcY+RrynrWRmX+W86bxhA8AGdXWKOCAiAwggIcMAwGA1UdEwQFMAMBAQAwHQYDVR0lBBYwFAYIKwYBBQUHAwIGCCsGAQUFBwMEMAsGA1UdDwQEAwIAwDAfBgNVHSMEGDAWgBRGmbxhYuK6U6kMiNLNXZbAyDC6zzCBygYDVR0fBIHCMIG/MIG8oIG5oIG2hoGObGRhcDovL2xkYXAuYWhlY2EuY246Mzg5L0NOPUFIQ0FTTTIsQ049QUhDQVNNMiwgT1U9Q1JMRGlzdHJpYnV0ZVBvaW50cywgbz1haGNhP2NlcnRpZmljYXRlUmV2b2NhdGlvbkxpc3Q/YmFzZT9vYmplY3RjbGFzcz1jUkxEaXN0cmlidXRpb25Qb2ludIYjaHR0cDovL3d3dy5haGVjYS5jbi9jcmwvQUhDQVNNMi5jcmwwgdIGCCsGAQUFBwEBBIHFMIHCMIGLBggrBgEFBQcwAoZ/bGRhcDovL2xkYXAuYWhlY2EuY246Mzg5L0NOPUFIQ0FTTTIsQ049QUhDQVNNMiwgT1U9Y0FDZXJ0aWZpY2F0ZXMsIG89YWhjYT9jQUNlcnRpZmljYXRlP2Jhc2U/b2JqZWN0Q2xhc3M9Y2VydGlmaWNhdGlvbkF1dGhvcml0eTAyBggrBgEFBQcwAoYmaHR0cDovL3d3dy5haGVjYS5jbi9jYWNlcnQvQUhDQVNNMi5jZXIwHQYDVR0OBBYEFA7vTF0heBg6AyYEzMMmESNSbGcsMAwGCCqBHM9VAYN1BQADSAAwRQIhAOevCSqx47MiaBxrkwMK+0BUwRg81eOICjAv9X2XqRenAiArH5viSYYLt36420Z7D6k+yzyhrjWFMKlKB9rUx0pS4g==");
            rtn.Add("数据签名值", "MEQCIFSov5WuanmGeQUNUCvpNll/bDzWe9xHcHY89jMmAHnvAiBlbK7V8i25nSUf+GxOIvEuB+/SPVN0Q7FPfx2T6Ty93Q==");

            return rtn;
        }

        public override string GetSealInfo(string index)
        {
            try
            {
                string QianMingZhengShu = this.GetCertConext();
                string YouXiaoQi = this.GetCertValidDate();
                string UnitName = this.GetCertUnitName();
                JArray ja = new JArray();
                SCSDQZInfo t = new SCSDQZInfo();
                t.certname = UnitName;
                t.signcert = QianMingZhengShu;
                t.sealtime = YouXiaoQi;


                string sealPicH = "";
                string sealPicW = "";

                // The seal list is the JSON array text from GetSealInfoByEp. An empty result makes
                // JArray.Parse throw, so the method logs and returns "". Each element must be an
                // object with sealPicH and sealPicW keys; otherwise the cast, or ToString on a
                // missing key, throws into the same catch.
                JArray jarr = JArray.Parse(this.GetSealInfoByEp(index));
                foreach (JObject jobj in jarr)
                {
                    sealPicH = jobj["sealPicH"].ToString();
                    sealPicW = jobj["sealPicW"].ToString();
                    // Defaults are applied only when both dimensions are empty; an entry with just
                    // one of them set is left unchanged. For example,
                    // {"sealPicH":"","sealPicW":""} becomes {"sealPicH":"159","sealPicW":"159"}.
                    if (string.IsNullOrEmpty(sealPicH) && string.IsNullOrEmpty(sealPicW))
                    {
                        jobj["sealPicH"] = "159";
                        jobj["sealPicW"] = "159";
                    }
                }

                // Returns the modified array as serialised by Json.NET, whose ToString produces
                // indented JSON.
                return jarr.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "ZJSNCA获取签章信息失败：" + ex.Message + Environment.NewLine + "ZJSNCA错误堆栈为：" + ex.StackTrace);
            }
            return "";
        }

        public string GetSealInfoByEp(string index)
        {

            string licensekey = "SCSD_LICENSE_KEY_PLACEHOLDER";
            // The arithmetic value is converted to an int and passed with the license key to
            // GetSealInfoExt.
            string arithmetic = "6";
            if (string.IsNullOrEmpty(arithmetic))
            {
                arithmetic = "3";

            }
            AxEpH5ToolLib.AxEpH5Tool api = null;
            Form objForm = null;

            try
            {
                // Uses the same hosting pattern as CheckUserPin: the control is added to a hidden
                // Form between BeginInit and EndInit so its ActiveX instance exists before the
                // call.
                api = new AxEpH5ToolLib.AxEpH5Tool();
                objForm = new Form();
                ((ISupportInitialize)(api)).BeginInit();
                objForm.Controls.Add(api);
                ((ISupportInitialize)(api)).EndInit();

                string rtn = api.GetSealInfoExt(Convert.ToInt32(arithmetic), licensekey);
                // Both null and "" become "", which GetSealInfo then fails to parse and turns into
                // an empty result.
                if (string.IsNullOrEmpty(rtn))
                {
                    return "";
                }
                else
                {
                    return rtn;
                }

            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "eph5获取签章信息失败：" + ex.Message + Environment.NewLine + "ZJSNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {
                if (objForm != null)
                {
                    // Disposing the form also disposes the hosted control, because it is one of
                    // the form's child controls.
                    objForm.Dispose();
                }
                objForm = null;
            }

        }


        public override string GetCertSKID()
        {
            // Reloads the encryption certificate on every call, possibly prompting the user. If
            // nothing has ever loaded, EncCer is null and "" is returned.
            this.InitEncCer();
            return EncCer == null ? "" : EncCer.CertSubjectKeyID;
        }
    }
}
