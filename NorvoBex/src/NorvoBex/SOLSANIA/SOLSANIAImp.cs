/*
 * Wraps a hardware-key certificate driver behind the CommonCA contract. CAInit creates one shared
 * certificate collection object, which is reconfigured and reloaded to pick a signing certificate
 * and an encryption certificate; these are cached in SignCer and EncCer. The getters, SignData and
 * DataVerify load the signing certificate on first use, while GetDecryptSK and the key branch of
 * GetEncryptSK reload the encryption certificate on every call. CAInit must run before any of
 * these, and CAClose drops all three objects, so CAInit is needed again afterwards. Most failures
 * are logged and returned as empty strings or zero codes instead of being thrown. EpClientJS and
 * EpClientObj emit the browser-side script and object tags that repeat the same certificate
 * selection in the page.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using CertificateLib;
using HSICCERTXLib;
using AxIWEBOALib;

namespace NorvoBex.SOLSANIA
{
    class SOLSANIAImp : CommonCA
    {
        /// <summary>
        /// Returned as is by GetProgID, so every caller gets this same two-element array instance.
        /// </summary>
        string[] ProgIDS = { "", "" };
        /// <summary>
        /// Signing certificate, cached after the first selection. It stays null until InitSignCer
        /// picks one, and each signing-side method loads it lazily while it is null.
        /// </summary>
        CertificateXClass SignCer;
        /// <summary>
        /// Encryption certificate. GetCertEncrypt loads it only when it is null, whereas
        /// GetEncryptSK's key branch and GetDecryptSK replace it on every call by running
        /// InitEncCer again.
        /// </summary>
        CertificateXClass EncCer;
        /// <summary>
        /// Shared by InitSignCer, InitEncCer and GetEncryptSK. Both Init methods write the same
        /// filter properties, so each one resets every property before calling Load rather than
        /// relying on earlier settings.
        /// </summary>
        CertificateCollectionXClass CertificateCollectionX;

        /// <summary>
        /// CA类型
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            // Fixed value reported for this implementation; it does not depend on the argument
            // later passed to CAInit.
            return 162;
        }

        /// <summary>
        /// 初始化CA
        /// </summary>
        /// <param name="CAType"></param>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            try
            {
                // Creating the COM object is the only work done here. If it cannot be
                // instantiated, the constructor throws, the error is logged and 0 is returned. The
                // collection then stays null, so later certificate calls fail inside their own
                // catch blocks.
                CertificateCollectionX = new CertificateCollectionXClass();
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GSLNCA驱动初始化异常：" + ex.Message + System.Environment.NewLine + "GSLNCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获取ProgiD
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// 释放CA资源
        /// </summary>
        public override void CAClose()
        {
            // After this, InitSignCer and InitEncCer dereference a null collection, so every
            // certificate method returns its failure value until CAInit is called again.
            CertificateCollectionX = null;
            SignCer = null;
            EncCer = null;
        }

        /// <summary>
        /// Selects the signing certificate by configuring the filter, calling Load and branching on
        /// its return code. On 0 it returns false and leaves SignCer unchanged. On 1 it takes the
        /// entry at index 0 without prompting. Any other value lets the user choose in a dialog.
        /// There is no try block, so COM errors reach the caller's catch.
        /// </summary>
        public bool InitSignCer()
        {
            CertificateCollectionX.Quiet = 1;//手动选择证书(0),系统自动选择(1默认值）
            CertificateCollectionX.CryptoInterface = 3;
            CertificateCollectionX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
            // InitEncCer sets the same property to 16 to select encryption certificates;
            // everything else in the two methods is identical.
            CertificateCollectionX.CF_KeyUsage = 32; //签名
            CertificateCollectionX.CF_Issuer_Contains = "C=CN, O=甲方平台运营机构, OU=运维部（个人）, CN=甲方平台运营机构CA|C=CN, O=甲方平台运营机构, OU=运维部, CN=甲方平台运营机构CA|C=CN, O=天威诚信测试系统, OU=RSA测试, CN=天威诚信RSA测试用户CA|C=CN, O=CFCA OCA1|C=CN, O=CFCA SM2 OCA1|C=CN, O=CFCA Operation CA2|C=CN, O=乙方数字认证机构, OU=运营部, CN=乙方数字认证机构CA";

            int iret = CertificateCollectionX.Load();
            if (iret == 0)
            {
                return false;
            }
            else if (iret == 1)
            {
                SignCer = (CertificateXClass)CertificateCollectionX.GetAt(0);
                return true;
            }
            else
            {
                // Reached for any Load result other than 0 or 1, including negative codes;
                // whatever object the dialog returns is cast and stored.
                SignCer = (CertificateXClass)CertificateCollectionX.SelectCertificateDialog();
                return true;
            }
        }
        /// <summary>
        /// Mirrors InitSignCer, using key usage 16 and storing the result in EncCer. Because it
        /// shares the collection, it changes the filter, which a later InitSignCer call resets.
        /// </summary>
        public bool InitEncCer()
        {
            CertificateCollectionX.Quiet = 1;//手动选择证书(0),系统自动选择(1默认值）
            CertificateCollectionX.CryptoInterface = 3;
            CertificateCollectionX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
            CertificateCollectionX.CF_KeyUsage = 16;
            CertificateCollectionX.CF_Issuer_Contains = "C=CN, O=甲方平台运营机构, OU=运维部（个人）, CN=甲方平台运营机构CA|C=CN, O=甲方平台运营机构, OU=运维部, CN=甲方平台运营机构CA|C=CN, O=天威诚信测试系统, OU=RSA测试, CN=天威诚信RSA测试用户CA|C=CN, O=CFCA OCA1|C=CN, O=CFCA SM2 OCA1|C=CN, O=CFCA Operation CA2|C=CN, O=乙方数字认证机构, OU=运营部, CN=乙方数字认证机构CA";

            int iret = CertificateCollectionX.Load();
            if (iret == 0)
            {
                return false;
            }
            else if (iret == 1)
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
        /// 证书初始化
        /// </summary>
        /// <returns></returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // The && short-circuits: when no signing certificate is selected, InitEncCer is
                // not attempted and EncCer keeps its previous value. The method returns 1 only
                // when both selections succeed.
                if (InitSignCer() && InitEncCer())
                    return 1;
                else
                    return 0;
            }
            catch (Exception ex)
            {
                // Exceptions from either selector, including a null collection when CAInit has not
                // run, are logged here and reported as 0, the same as a failed selection.
                WriteLog(LogLevel.Error, "GSLNCA证书初始化异常：" + ex.Message + System.Environment.NewLine + "GSLNCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获取证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // Lazy load: the first getter after CAInit may trigger Load and possibly the
                // selection dialog. If InitSignCer returns false, SignCer is still null, the
                // property read throws, and the catch below turns that into an empty string.
                if (SignCer == null)
                {
                    InitSignCer();
                }
                return SignCer.SerialNumber;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GSLNCA证书获取序列号异常：" + ex.Message + System.Environment.NewLine + "GSLNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取单位名称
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
                // FriendlyName is what gets reported as the unit name; it uses the same lazy load
                // and empty-string fallback as GetCertSN.
                return SignCer.FriendlyName;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GSLNCA证书获取单位名称异常：" + ex.Message + System.Environment.NewLine + "GSLNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 证书有效期
        /// </summary>
        /// <returns>证书到期时间</returns>
        public override string GetCertValidDate()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // Returns the driver's expiry text unchanged; no parsing or format conversion
                // happens here.
                return SignCer.NotAfterSystemTime;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GSLNCA证书获取证书有效期异常：" + ex.Message + System.Environment.NewLine + "GSLNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 证书发布者
        /// </summary>
        /// <param name="WhichDN"></param>
        /// <returns>返回证书发布者</returns>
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
                WriteLog(LogLevel.Error, "GSLNCA证书获取证书颁发者异常：" + ex.Message + System.Environment.NewLine + "GSLNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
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
                // Content property of the signing certificate as exposed by the driver;
                // GetCertEncrypt returns the same property of the encryption certificate.
                return SignCer.Content;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GSLNCA证书获取签名证书公钥异常：" + ex.Message + System.Environment.NewLine + "GSLNCA错误堆栈为：" + ex.StackTrace);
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
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // Convert.ToString turns a null driver result into an empty string, the same value
                // the catch block returns, so a missing signature and an exception look alike to
                // callers.
                return Convert.ToString(SignCer.SKF_SignMessageUseGMT00092012(strData));
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GSLNCA签名异常：" + ex.Message + System.Environment.NewLine + "GSLNCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// 数据验签
        /// </summary>
        /// <param name="strOrgData">验签的原文</param>
        /// <param name="strCer">验签的签名证书</param>
        /// <param name="StrDs">验签的签名值</param>
        /// <param name="nDigest"></param>
        /// <param name="strAddress"></param>
        /// <param name="intPort"></param>
        /// <param name="intSerVerify"></param>
        /// <returns></returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // The driver takes the signature value first and the original text second, and
                // reports 0 for a valid signature. That 0 becomes "1"; any other code, and any
                // exception, becomes "0". For example, a driver result of 0 gives "1" and a result
                // of 5 gives "0".
                if(Convert.ToString(SignCer.SKF_VerifyMessageUseGMT00092012(StrDs,strOrgData)) == "0")
                    return "1";
                else
                    return "0";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GSLNCA验签异常：" + ex.Message + System.Environment.NewLine + "GSLNCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// 数据验签服务器端
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // Returns "0" for every input, the same value DataVerify uses for a failed check.
            return "0";
        }

        /// <summary>
        /// 获取加密证书
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Unlike the key branch of GetEncryptSK, this loads the encryption certificate
                // only when none is cached, so repeated calls do not reload the key.
                if (EncCer == null)
                {
                    InitEncCer();
                }
                return EncCer.Content;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GSLNCA证书获取加密证书公钥异常：" + ex.Message + System.Environment.NewLine + "GSLNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 加密
        /// 有证书参数时使用证书公钥
        /// 无证书参数时会读取CA锁进行加密，此时传入空的证书参数
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCertPath">证书文件地址</param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // Stays empty unless an EnvSeal call succeeds; both catch blocks return an empty
            // string early.
            string retDate = "";

            // File.Exists is false for a null, empty or nonexistent path, so any of those falls
            // through to encrypting with the key's encryption certificate.
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tGSLNCA使用软证书加密");
                // Strips the PEM header and footer and all line breaks to leave bare Base64 for
                // CreateCertificateBase64. "\r\n" is removed first, then lone "\r" and "\n", so
                // all three line-ending styles collapse. For example, the BEGIN line, "MIIB" and
                // the END line separated by "\r\n" become just "MIIB". Spaces and tabs are left in
                // place.
                string certStr = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n","");
                certStr = certStr.Replace("\r", "");
                certStr = certStr.Replace("\n", "");
                try
                {
                    // The file certificate is built through the shared collection but is not
                    // stored, so this branch leaves EncCer untouched.
                    CertificateXClass fileCer = (CertificateXClass)CertificateCollectionX.CreateCertificateBase64(certStr);
                    retDate = fileCer.EnvSeal(strData);
                }
                catch (Exception ex)
                {

                    WriteLog(LogLevel.Error, "GSLNCA证书公钥加密异常：" + ex.Message + System.Environment.NewLine + "GSLNCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("\tGSLNCA使用CA锁加密");
                try
                {
                    // Reloads the encryption certificate on every call, so each key-based
                    // encryption repeats Load and may prompt again. If InitEncCer returns false,
                    // EncCer keeps its earlier value; if that value is null, EnvSeal throws and an
                    // empty string is returned.
                    InitEncCer();
                    retDate = EncCer.EnvSeal(strData);
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "GSLNCA读Key加密异常：" + ex.Message + System.Environment.NewLine + "GSLNCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            return retDate;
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
                // Like the key branch of GetEncryptSK, this reselects the encryption certificate
                // before every decryption instead of using the cached EncCer.
                InitEncCer();
                // EnvOpen yields Base64 text, which is decoded and read as UTF-8. For example, an
                // EnvOpen result of "aGk=" gives bytes 0x68 0x69 and the string "hi". A result
                // that is not valid Base64 throws FormatException, and the method returns an empty
                // string.
                byte[] bytRes = Convert.FromBase64String(EncCer.EnvOpen(strData));
                string ret = System.Text.Encoding.UTF8.GetString(bytRes);
                return ret;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GSLNCA数据解密异常：" + ex.Message + System.Environment.NewLine + "GSLNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 前端js加载
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder js = new StringBuilder();

            #region JS驱动需要许可
            // The license key falls back in order: GSJQLicenseKey, then GSLZLicenseKey, then the
            // built-in value. IsNullOrEmpty makes a present but empty setting count as missing.
            // The result is written into the text of DecryptJQ.
            var zyKey = System.Configuration.ConfigurationManager.AppSettings["GSJQLicenseKey"];
            if (string.IsNullOrEmpty(zyKey))
                zyKey = System.Configuration.ConfigurationManager.AppSettings["GSLZLicenseKey"];
            if (string.IsNullOrEmpty(zyKey))
                zyKey = "YOUR_JQ_LICENSE_KEY";
            var zyKey1 = System.Configuration.ConfigurationManager.AppSettings["ZYLicenseKey"];
            zyKey1 = "YOUR_ZY_LICENSE_KEY";

            #endregion

            // GSCerDN overrides the issuer filter in the emitted InitSignCer and InitEncCer. When
            // it is unset or empty, the same issuer list used by the server-side selectors
            // applies, so both sides filter alike by default.
            var certDN = System.Configuration.ConfigurationManager.AppSettings["GSCerDN"];
            if (string.IsNullOrEmpty(certDN))
                certDN = "C=CN, O=甲方平台运营机构, OU=运维部（个人）, CN=甲方平台运营机构CA|C=CN, O=甲方平台运营机构, OU=运维部, CN=甲方平台运营机构CA|C=CN, O=天威诚信测试系统, OU=RSA测试, CN=天威诚信RSA测试用户CA|C=CN, O=CFCA OCA1|C=CN, O=CFCA SM2 OCA1|C=CN, O=CFCA Operation CA2|C=CN, O=乙方数字认证机构, OU=运营部, CN=乙方数字认证机构CA";

            // Page-level variables shared by the emitted functions. The EpCaObj getters read
            // SignCer and EncCer, so InitClientCert must run first or those getters throw into
            // ThrowEx.
            js.AppendLine("var SignCer=null; var EncCer=null;var Encrycrtx='';");

            // Emitted Base64 decoder that returns one character per byte. It gives '' when the
            // length is not a multiple of 4 or a character falls outside the Base64 alphabet.
            // Otherwise each group of four characters yields up to three bytes, and '=' (index 64)
            // suppresses the trailing ones. For example, "QQ==" gives enc1=enc2=16, so
            // chr1=(16<<2)|(16>>4)=65, which is 'A', and the two '=' drop chr2 and chr3.
            js.AppendLine("function decode64(input){ var keyStr = \"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=\"; var output = ''; var chr1, chr2, chr3 = ''; var enc1, enc2, enc3, enc4 = ''; var i = 0; if (input.length % 4 != 0) { return ''; } var base64test = /[^A-Za-z0-9\\+\\/\\=]/g; if (base64test.exec(input)) { return '';} do { enc1 = keyStr.indexOf(input.charAt(i++)); enc2 = keyStr.indexOf(input.charAt(i++)); enc3 = keyStr.indexOf(input.charAt(i++)); enc4 = keyStr.indexOf(input.charAt(i++)); chr1 = (enc1 << 2) | (enc2 >> 4); chr2 = ((enc2 & 15) << 4) | (enc3 >> 2); chr3 = ((enc3 & 3) << 6) | enc4;  output = output + String.fromCharCode(chr1);  if (enc3 != 64) { output += String.fromCharCode(chr2); } if (enc4 != 64) { output += String.fromCharCode(chr3); } chr1 = chr2 = chr3 = '';enc1 = enc2 = enc3 = enc4 = ''; } while (i < input.length); return output;}");

            //初始化签名证书，如果证书库中只有一张证书，则直接选取这一张证书
            js.AppendLine("function InitSignCer(){ try{ $$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; $$('CertificateCollectionX').CF_KeyUsage = '32';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; $$('CertificateCollectionX').CF_Issuer_Contains = '"+ certDN +"'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);} else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}}catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");

            //初始化加密证书，如果证书库中只有一张证书，则直接选取这一张证书
            js.AppendLine("function InitEncCer(){ try{ $$('CertificateCollectionX').Quiet = 1; $$('CertificateCollectionX').CryptoInterface = 3;$$('CertificateCollectionX').CF_KeyUsage = '16';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; $$('CertificateCollectionX').CF_Issuer_Contains = '"+ certDN +"'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{ EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");

            // Runs the browser-side signing selection, then the encryption selection, and returns
            // true. Unlike CertInit it never checks Load's result, because the emitted selectors
            // open the dialog for any value other than 1, including 0.
            js.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ InitSignCer(); InitEncCer(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // Each getter from here on reads a property of the cached SignCer or EncCer and writes
            // it into the page element whose id is the literal [PID] prefix plus a suffix such as
            // SN, CN or PublicKey, then returns it.
            js.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ var rtn = SignCer.SerialNumber;$$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ var rtn = SignCer.FriendlyName;$$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.SignCert = function () { try{ var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.EncCert = function () { try{ var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // Reads the device number from the DeviceAx object with argument 0, the same call
            // GetDeviceNum makes on the server through CertXClass.
            js.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn = $$('DeviceAx').Alvorio_GetDevSN(0); $$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            // Reads the subject key identifier from EncCer, whereas the neighbouring
            // certificate-field getters use SignCer.
            js.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // Seal information comes from the JSAx object emitted by EpClientObj and is written
            // into the QZ field.
            js.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var rtn = $$('JSAx').ReadSealInfo(); $$('[PID]QZ').value=rtn; return rtn; }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            // Stores the original text in the OrgData field before signing, then puts the
            // signature in DS. It uses the same driver method as the server-side SignData.
            js.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ $$('[PID]OrgData').value=OrgData; var rtn = SignCer.SKF_SignMessageUseGMT00092012(OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Returns false without calling the driver when the certificate or signature argument
            // is empty. Otherwise it returns true only for a driver result of 0, matching
            // DataVerify's mapping.
            js.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ if(SingCerInfo==''||SinInfo=='') return false; return SignCer.SKF_VerifyMessageUseGMT00092012(SinInfo, OrgData)== 0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
            js.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{return EncCer.EnvSeal(OrgData); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            // Picks a path by input. Empty stays empty, and text containing '★' goes to DecryptZY.
            // Otherwise the encryption certificate is reselected and EnvOpen is tried. A non-empty
            // result is Base64-decoded, and decodeURIComponent(escape(...)) turns its UTF-8 bytes
            // into a JavaScript string. An empty result falls back to DecryptDX, then to DecryptJQ
            // if that is also empty.
            js.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ if(JiaMiData =='') return '';if(JiaMiData.indexOf('★')!= -1) return DecryptZY(JiaMiData);var rtn = '';InitEncCer();rtn = EncCer.EnvOpen(JiaMiData); if(rtn !==''){rtn = decodeURIComponent(escape(decode64(rtn))); return rtn;}else{rtn = DecryptDX(JiaMiData);if(rtn=='') return DecryptJQ(JiaMiData);else return rtn;}} catch(ex){ThrowEx('解密过程出现异常');}}");
            // Decrypts through the DeCryptOCX object, independently of the certificate collection
            // and its selected certificates.
            js.AppendLine("function DecryptDX(JiaMiData) {try{ if(JiaMiData =='') return '';return $$('DeCryptOCX').GetDeCryptSK(JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            // Adds the license key to CAx before each decryption. The key is fixed into the script
            // text when EpClientJS runs, so changing the setting only affects newly generated
            // script.
            js.AppendLine("function DecryptJQ(JiaMiData) {try{ $$('CAx').AddLicense('"+ zyKey +"'); var rtn = $$('CAx').ESSEnvelopDecData(JiaMiData, 0);  return rtn; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");;
            // Splits the input on '★', decrypts each piece separately and concatenates the results
            // in order. If any piece decrypts to '', the whole result is ''. For example, "a★b"
            // yields decrypt(a)+decrypt(b) only when both succeed.
            js.AppendLine("function DecryptZY(JiaMiData){try{$$('CAx').AddLicense('" + zyKey1 + "'); $$('CAx').GetCAModule('http://203.0.113.10:9890/calist/sm2calist');var OrgstrData = new Array(); OrgstrData = JiaMiData.split('★'); var rtn=''; var rtn1 = '';for (var i=0;i<OrgstrData.length;i++) { rtn1 = $$('CAx').ESSEnvelopDecData(OrgstrData[i], 0); if(rtn1=='') return '';else rtn = rtn+rtn1;} return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            // Checks the PIN through the iWebOA object with the same arguments as the server-side
            // CheckUserPin, but returns the raw result instead of mapping it to 1, 0 or 2.
            js.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ var res = $$('iWebOA').CheckUserPin(28, pwd, '');return res; }catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            // Issuer of the signing certificate; the browser counterpart of GetCertDN.
            js.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return SignCer.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");    
            
            return js;
        }

        /// <summary>
        /// 前端ocx加载
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder Obj = new StringBuilder();
            // Zero-sized object tags whose ids are the names the EpClientJS script looks up with
            // $$. An id changed here must also be changed in that script. CertificateCollectionX
            // is the collection the emitted selectors configure.
            Obj.AppendLine("<object classid='clsid:68210AC9-5DD1-45E1-AAC8-631FCB55456F' width='0' height='0' id='CertificateCollectionX'></object>");
            Obj.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='JSAx' ></object>");
            Obj.AppendLine("<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");
            Obj.AppendLine("<object classid='clsid:5E15EC85-8A67-4420-A8BC-4E0D0FEF58AA' height='0' width='0' id='DigitalSignOCX'></object>");
            Obj.AppendLine("<object classid='clsid:701E42AC-2274-4703-8CE4-68D74C61315C' height='0' width='0' id='DeCryptOCX'></object>");
            Obj.AppendLine("<object classid='clsid:42C168BC-7070-4734-8877-DA5C3447E7E2' width='0' height='0' id='CAx' ></object>");
            return Obj;
        }

        public override StringBuilder EpClientJS4JS()
        {
            // This variant supplies no additional script, so callers receive an empty builder.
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
        public override string GetDeviceNum()
        {
            try
            {
                // Creates a fresh CertXClass on every call and calls its device-serial method with
                // argument 0, as the DeviceNum script does. The result goes through ToString, and
                // any exception yields an empty string.
                HSICCERTXLib.CertXClass hardware = new HSICCERTXLib.CertXClass();
                return hardware.Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GSLNCA驱动获取硬件介质号异常：" + ex.Message + System.Environment.NewLine + "GSLNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {
            }
        }
        public override int CheckUserPin(string strPwd)
        {
            try
            {
                // The ActiveX wrapper is added to a Form between BeginInit and EndInit so the
                // control sits in a container before CheckUserPin is invoked on it; the Form is
                // never shown.
                AxIWEBOALib.AxDocEdit CJblock = new AxIWEBOALib.AxDocEdit();
                Form x = new Form();
                ((System.ComponentModel.ISupportInitialize)(CJblock)).BeginInit();
                x.Controls.Add(CJblock);
                ((System.ComponentModel.ISupportInitialize)(CJblock)).EndInit();
                // Three-way result: 1 when the control reports 1, 0 for any other reported value,
                // and 2 when creating the control or the check throws. This lets callers tell a
                // rejected check from a failure.
                if (CJblock.CheckUserPin(28, strPwd, "") == 1)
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
                WriteLog(LogLevel.Error, "GSLNCA驱动密码校验失败：" + ex.Message + System.Environment.NewLine + "GSLNCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
        }
        public override int GetCerType()
        {
            return 1;
        }

        public override string CheckCert()
        {
            try
            {
                // Returns "1" unconditionally, since nothing in this try block can throw.
                return "1";
            }
            catch (Exception)
            {
                return "0";
            }
        }

        /// <summary>
        /// 签名模拟
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Fixed sample data: original text, certificate and signature value under Chinese
            // keys. A new dictionary is built on each call, so a caller may modify it without
            // affecting later calls.
            return new Dictionary<string, string>() { { "数据原文", "MQ==" }, { "数据公钥", "MIIEVzCCA8CgAwIBAgIMadHJ518s6L0E6Y47MA0GCSqGSIb3DQEBBQUAMIGOMQ0wCwYDVQQGHgQAQwBOMQ8wDQYDVQQIHgZsX4LPdwExDzANBgNVBAceBlNXTqxeAjEvMC0GA1UECh4mbF+Cz3cBdTVbUFVGUqGLwU5mi6SLwU4tX8NnCZZQjSNO+1FsU/gxETAPBgNVBAseCABKAFMAQwBBMRcwFQYDVQQDHg4ASgBTAEMAQQBfAEMAQTAeFw0xMDExMjMwNzE2MjZaFw0xNDA3MjMwODEwMDBaMIIBHDEbMBkGA1UEAR4SADEAMgAzADQANQA2ADcAOABYMRkwFwYDVQQtHhAAZQBuAHQAQwBlAHIAdAAyMScwJQYDVQQfHh4AMwAyADAANQAwADIAMQAyADMANAA1ADYANwA4AFgxDTALBgNVBAYeBABDAE4xDzANBgNVBAgeBmxfgs93ATEPMA0GA1UEBx4Ggs9d3l4CMSUwIwYDVQQKHhyCz13eWSlec08ai6FeCE6LUqFiQGcJllBRbFP4MQ8wDQYDVQQLHgYAMAAzADMxHzAdBgNVBCoeFgB6AGIAZABsADAAMAAwADAAMAAxADUxLzAtBgNVBAMeJoLPXd5ZKV5zTxqLoV4ITotSoWJAZwmWUFFsU/gAKAAwADMAMwApMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQDVIwCGfAIiFJpHi3tBbEp4kAnlN1ntqJBt5/XsqpwSTHA/r+kEt+jU6iDbRs/imq22rpAzqIfwV0cNpS1+YhQvIluaRuAxR16KF2NHK1TXjH/ADG3VVKQ3RE6kBfYaPatqqsNtAg+h2OFko7s7pFVCc9RUs/IKQK1x1u7j9jsP4QIDAQABo4IBJzCCASMwDwYDVR0TAQEABAUwAwEBADAOBgNVHQ8BAQAEBAMCAMAwKgYDVR0lAQEABCAwHgYIKwYBBQUHAwIGCCsGAQUFBwMEBggrBgEFBQcDCDAiBgNVHSMBAQAEGDAWgBRWwMgRVFU2Bkp97SZQ6Ii9t6N6CTBKBggrBgEFBQcBAQEBAAQ7MDkwNwYIKwYBBQUHMAKGK2h0dHA6Ly8xMC4xMDguNS4yOjg4ODAvZG93bmxvYWQvSlNDQV9DQS5jZXIwQgYDVR0fAQEABDgwNjA0oDKgMIYuaHR0cDovL3d3dy5qc2NhLmNvbS5jbi9jcmxkb3dubG9hZC9KU0NBX0NBLmNybDAgBgNVHQ4BAQAEFgQUPS9mGpZ7cypBdH46uRUfnmHTI4IwDQYJKoZIhvcNAQEFBQADgYEAMdwYy6g/FhkT9H6GCI7cXwFfKhdMndvdMcfap+2qeLOwfdcsubV+0RHs02sx+x/FBrlZSeYg0aBoNDSR+gR8z1v24OvazsUAg/aUYxHtX7hOGeDajzxub9A4rc5U3w//iadJgHJWKIGGOJVlpaMBf8aHbiMVLaeCRsDHC3cMrXw=" }, { "数据签名值", "5/coT2Y0Hvo1gzYlRIgA9Ll4qhuiXspT1ppxuWnZH2nP7WS3Zvs99r+EFBBweIQni+xoHbzHhrdGVyjQI75qVMtFUE6yuTVTy8BDAIePvLOR2mbAeR+LmcaETn7kPFtmCNsU8K6N0+LGkNo0HDu5i6eYuAwvFNY+emrxza3JIpI=" } };
        }
    }
}
