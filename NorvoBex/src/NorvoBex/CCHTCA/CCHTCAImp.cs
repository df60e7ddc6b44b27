/*
 * Works against a USB key through a COM certificate collection, for the CommonCA driver interface.
 * CAInit creates the collection. InitSignCer and InitEncCer load from it the certificates that
 * match a key-usage filter and an issuer filter, keeping the single match or letting the user pick
 * one in a dialog. The getters, SignData and GetDecryptSK use the cached SignCer and EncCer,
 * loading them on first use. GetEncryptSK and DataVerify build certificates from Base64 text
 * instead. EpClientJS and EpClientObj emit browser script and object tags that repeat the same
 * load-and-select steps on the client, and most failures are logged and returned as 0 or an empty
 * string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CertificateLib;
using System.Text;
using System.IO;
using System.Configuration;
using AxIWEBOALib;

namespace NorvoBex.CCHTCA
{
    /// <summary>
    /// Shares three pieces of state between its members: one collection object and the two selected
    /// certificates. CAClose resets all three, and later certificate calls reload on demand.
    /// </summary>
    class CCHTCAImp : CommonCA
    {
        /// <summary>
        /// Set by InitSignCer and read by the certificate getters and SignData. If no certificate
        /// matched, it stays null or keeps its earlier value, and a null value makes those callers
        /// land in their catch and return an empty string.
        /// </summary>
        private CertificateXClass SignCer;//签名证书
        /// <summary>
        /// Set by InitEncCer and read by GetCertEncrypt, by the key path of GetEncryptSK and by
        /// GetDecryptSK.
        /// </summary>
        private CertificateXClass EncCer;//加密证书
        /// <summary>
        /// Created in CAInit, or lazily in DataVerify. InitSignCer and InitEncCer both reconfigure
        /// its filters before each Load, so the two loads share one object and the most recent
        /// filter settings apply.
        /// </summary>
        private CertificateCollectionXClass CertificateCollectionX;
        /// <summary>
        /// GetProgID returns this same array instance, not a copy, so a caller that changes an
        /// element changes what later calls see.
        /// </summary>
        private string[] ProgIDS = new string[] { "", "" };

        public override int CAType()
        {
            return 0x0106;
        }

        /// <summary>
        /// 根据配置文件获取签发方
        /// </summary>
        /// <returns></returns>
        public override string GetIssuer()
        {
            // A non-empty setting replaces the whole default list. The value goes unchanged into
            // CF_Issuer_Contains here and into the generated client script in EpClientJS.
            string strIssuer = ConfigurationManager.AppSettings["CCHTCAIssuer"];
            if (string.IsNullOrEmpty(strIssuer))
            {
                // Used only when the setting is missing or empty; this code does not parse the
                // string, it passes it through to the issuer filter as it is.
                strIssuer = "C=CN, O=BJCA, OU=BJCA, CN=Beijing SM2 CA||C=CN, O=AnXin CA, CN=AnXin SM2 CA|C=CN, O=CFCA OCA1";
            }
            return strIssuer;
        }

        /// <summary>
        /// Success only means the COM collection object could be created. That object is needed by
        /// InitSignCer, InitEncCer and the soft-certificate path of GetEncryptSK. Returns 1 on
        /// success, and 0 after logging any exception.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                CertificateCollectionX = new CertificateCollectionXClass();
                return 1;
            }
            catch (Exception exp)
            {
                WriteLog(LogLevel.Error, "CCHTCA驱动初始化异常：" + exp.Message + Environment.NewLine + "CCHTCA错误堆栈为：" + exp.StackTrace);
                return 0;
            }
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Only the references are dropped. CAInit must run again before a certificate can be
        /// loaded, because InitSignCer and InitEncCer use the collection without creating it.
        /// </summary>
        public override void CAClose()
        {
            CertificateCollectionX = null;
            SignCer = null;
            EncCer = null;
        }

        /// <summary>
        /// Sets the collection's filters, calls Load to count matches, then keeps the only match or
        /// the one the user picks. Returns false when nothing matches or any step throws; in both
        /// cases SignCer keeps whatever value it had before.
        /// </summary>
        public bool InitSignCer()
        {
            try
            {
                // All filters are set again on every call because InitEncCer configures the same
                // object with a different key usage; skipping this would make a load after
                // InitEncCer keep the encryption filter.
                CertificateCollectionX.Quiet = 1;
                CertificateCollectionX.CryptoInterface = 3;
                CertificateCollectionX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
                // 0x20 (decimal 32) is the key-usage filter for the signing certificate; the
                // client script in EpClientJS sets the same value as '32'.
                CertificateCollectionX.CF_KeyUsage = 0x20;
                CertificateCollectionX.CF_Issuer_Contains = GetIssuer();
                // Load returns how many certificates match all the filters set above; 0 ends the
                // method with false.
                int number = CertificateCollectionX.Load();
                if (number == 0)
                {
                    return false;
                }
                else if (number == 1)
                {
                    SignCer = (CertificateXClass)CertificateCollectionX.GetAt(0);
                }
                else
                {
                    // With two or more matches a selection dialog opens, so this call can wait on
                    // user input.
                    SignCer = (CertificateXClass)CertificateCollectionX.SelectCertificateDialog();
                }
                return true;
            }
            catch (Exception exp)
            {
                WriteLog(LogLevel.Error, "CCHTCA签名证书初始化异常：" + exp.Message + Environment.NewLine + "CCHTCA错误堆栈为：" + exp.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Follows the same steps as InitSignCer, but with key-usage filter 0x10 (decimal 16) and
        /// the result stored in EncCer.
        /// </summary>
        public bool InitEncCer()
        {
            try
            {
                CertificateCollectionX.Quiet = 1;
                CertificateCollectionX.CryptoInterface = 3;
                CertificateCollectionX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
                CertificateCollectionX.CF_KeyUsage = 0x10;
                CertificateCollectionX.CF_Issuer_Contains = GetIssuer();
                int number = CertificateCollectionX.Load();
                if (number == 0)
                {
                    return false;
                }
                else if (number == 1)
                {
                    EncCer = (CertificateXClass)CertificateCollectionX.GetAt(0);
                }
                else
                {
                    EncCer = (CertificateXClass)CertificateCollectionX.SelectCertificateDialog();
                }
                return true;
            }
            catch (Exception exp)
            {
                WriteLog(LogLevel.Error, "CCHTCA加密证书初始化异常：" + exp.Message + Environment.NewLine + "CCHTCA错误堆栈为：" + exp.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// 证书初始化，根据类型初始化相应的证书类型
        /// </summary>
        /// <param name="CertType">证书类型 1：CA国密算法证书 0：国际算法证书</param>
        /// <param name="szSignCert">软证书-签名证书</param>
        /// <param name="szEncCert">软证书-加密证书</param>
        /// <returns></returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {            
                // && short-circuits, so a failed signing load skips the encryption load and the
                // method returns 0. Success needs both certificates.
                if (InitSignCer() && InitEncCer())
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception exp)
            {
                WriteLog(LogLevel.Error, "CCHTCA证书初始化异常：" + exp.Message + Environment.NewLine + "CCHTCA错误堆栈为：" + exp.StackTrace);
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
                // Lazy load: if InitSignCer finds nothing, SignCer is still null, the property
                // access throws, and the catch turns that into an empty string. The other getters
                // below follow the same pattern.
                if (SignCer == null)
                {
                    InitSignCer();
                }
                return SignCer.SerialNumber;
            }
            catch (Exception exp)
            {
                WriteLog(LogLevel.Error, "CCHTCA证书获取序列号异常：" + exp.Message + Environment.NewLine + "CCHTCA错误堆栈为：" + exp.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书单位名称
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
                string CN = SignCer.FriendlyName;//显示的第一个
                // A name without '@' is returned whole. Otherwise the second part is returned:
                // "abc@Unit A" gives "Unit A", and "a@b@c" gives only "b".
                if (!CN.Contains("@")) return CN;
                return CN.Split('@')[1];
            }
            catch (Exception exp)
            {
                WriteLog(LogLevel.Error, "CCHTCA证书获取单位名称异常：" + exp.Message + Environment.NewLine + "CCHTCA错误堆栈为：" + exp.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书有效期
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
                return SignCer.NotAfterSystemTime;
            }
            catch (Exception exp)
            {
                WriteLog(LogLevel.Error, "CCHTCA证书获取证书有效期异常：" + exp.Message + Environment.NewLine + "CCHTCA错误堆栈为：" + exp.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书签发者
        /// </summary>
        /// <param name="WhichDN"></param>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // Returns the issuer string of the signing certificate, loading that certificate
                // first if needed.
                return SignCer.Issuer;
            }
            catch (Exception exp)
            {
                WriteLog(LogLevel.Error, "CCHTCA证书获取证书颁发者异常：" + exp.Message + Environment.NewLine + "CCHTCA错误堆栈为：" + exp.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取签名证书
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
                return SignCer.Content;
            }
            catch (Exception exp)
            {
                WriteLog(LogLevel.Error, "CCHTCA获取签名证书公钥异常：" + exp.Message + Environment.NewLine + "CCHTCA错误堆栈为：" + exp.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 签名
        /// </summary>
        /// <param name="strData"> 明文数据</param>
        /// <param name="nDigest">摘要算法 </param>
        /// <returns>签名值</returns>
        public override string SignData(string strData, Int16 nDigest)
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // The signature value comes from PKCS1String on the key's signing certificate,
                // applied to strData as given.
                return SignCer.PKCS1String(strData);
            }
            catch (Exception exp)
            {
                WriteLog(LogLevel.Error, "CCHTCA签名异常：" + exp.Message + Environment.NewLine + "CCHTCA错误堆栈为：" + exp.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// 验签
        /// </summary>
        /// <param name="strOrgData"> 原始数据<</param>
        /// <param name="strCer">数字证书</param>
        /// <param name="StrDs"> 签名值</param>
        /// <param name="nDigest">摘要算法</param>
        /// <param name="strAddress">IP</param>
        /// <param name="intPort">端口</param>
        /// <param name="intSerVerify">服务器验签或不验签</param>
        /// <returns></returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, Int16 nDigest, string strAddress, Int16 intPort, Int16 intSerVerify)
        {
            try
            {
                // The collection is created here when CAInit has not run, because verification
                // only needs CreateCertificateBase64, not a certificate loaded from the key.
                if (CertificateCollectionX == null)
                {
                    CertificateCollectionX = new CertificateCollectionXClass();
                }
                // strCer is parsed as Base64 certificate text; the result is a standalone
                // certificate object used only for this check.
                CertificateXClass verifyCer = (CertificateXClass)CertificateCollectionX.CreateCertificateBase64(strCer);
                int rtn = verifyCer.PKCS1Verify(StrDs, strOrgData);
                // A return code of 0 is treated as a good signature and mapped to "1", and every
                // other code becomes "0". An exception gives "", which a caller can tell apart
                // from "0".
                if (rtn.ToString() == "0")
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
                WriteLog(LogLevel.Error, "CCHTCA验签异常：" + exp.Message + Environment.NewLine + "CCHTCA错误堆栈为：" + exp.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "";
            }
        }

        /// <summary>
        /// 服务器验签
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // Verification is not done here: the constant "0" is returned for any input.
            return "0";
        }

        /// <summary>
        /// 获取加密证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Same lazy load as the signing getters, using InitEncCer; a failed load ends in
                // the catch with "".
                if (EncCer == null)
                {
                    InitEncCer();
                }
                return EncCer.Content;
            }
            catch (Exception exp)
            {
                WriteLog(LogLevel.Error, "CCHTCA证书获取加密证书公钥异常：" + exp.Message + Environment.NewLine + "CCHTCA错误堆栈为：" + exp.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="strData">明文数据 </param>
        /// <param name="strCertPath">加密证书路径</param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            ShowLog("加密原始数据+" + strData);
            // Chunks are encrypted one by one and joined with '_'. GetDecryptSK splits on that
            // same character, so the two must stay in step.
            var data = new List<string>();
            // Input of 100 characters or fewer stays as one chunk. Longer input is cut into full
            // 100-character chunks plus a remainder. For 250 characters that gives 0–99, 100–199
            // and 200–249. If the length is an exact multiple, such as 200, the loop leaves i at 2
            // and no remainder chunk is added, so two chunks are encrypted.
            if (strData.Length > 100)//超过100字符进行分段，分段后进行处理
            {
                string small = "";
                int i;
                for (i = 0; i < strData.Length / 100; i++)
                {
                    small = strData.Substring(i * 100, 100);
                    data.Add(small);
                }
                // After the loop, i equals strData.Length / 100, so this takes whatever is left
                // after the last full chunk, if anything is.
                if (i * 100 < strData.Length)
                {
                    small = strData.Substring(i * 100, strData.Length - i * 100);//分段下来的最后不足100的余数
                    data.Add(small);
                }
            }
            else
            {
                data.Add(strData);
            }

            string rtn = "";

            // An existing file at strCertPath selects the soft-certificate path. Any other value,
            // including null or a path to a missing file, falls through to the certificate on the
            // key.
            if (File.Exists(strCertPath))
            {
                try
                {
                    ShowLog("\tCCHTCA使用软证书加密");
                    string certinfo = File.ReadAllText(strCertPath);//存在就是软证书
                    // PEM armor lines and line breaks are removed so that only the Base64 body
                    // reaches CreateCertificateBase64. For example, a BEGIN line, two body lines
                    // and an END line become one unbroken line.
                    certinfo = certinfo.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                    // Lone \r and \n are removed as well, so files with Unix line endings end up
                    // the same as files with Windows line endings.
                    certinfo = certinfo.Replace("\r", "");
                    certinfo = certinfo.Replace("\n", "");
                    // This depends on CertificateCollectionX having been created by CAInit or
                    // DataVerify.
                    CertificateXClass fileCer = (CertificateXClass)CertificateCollectionX.CreateCertificateBase64(certinfo);
                    foreach (string s in data)
                    {
                        rtn = rtn + fileCer.PublicEncrypt(s) + "_";//使用公钥加密
                    }
                    // Removes the separator appended after the last chunk: for two encrypted
                    // chunks A and B the result is "A_B".
                    rtn = rtn.TrimEnd('_');
                    ShowLog("软证书加密后数据+" + rtn);
                    return rtn;
                }
                catch (Exception exp)
                {
                    WriteLog(LogLevel.Error, "CCHTCA证书公钥加密异常：" + exp.Message + Environment.NewLine + "CCHTCA错误堆栈为：" + exp.StackTrace);
                    return "";
                }
            }
            else
            {
                try
                {
                    ShowLog("\tCCHTCA使用CA锁加密");
                    // The encryption certificate is loaded again on every call, so with several
                    // matching certificates the selection dialog appears each time. If nothing
                    // matches, EncCer keeps its previous value, and a null one ends in the catch
                    // with "".
                    InitEncCer();
                    foreach (string s in data)
                    {
                        rtn = rtn + EncCer.PublicEncrypt(s) + "_";//使用公钥加密
                    }                            
                    ShowLog("CA锁加密后数据+" + rtn.TrimEnd('_'));
                    return rtn.TrimEnd('_');
                }
                catch (Exception exp)
                {
                    WriteLog(LogLevel.Error, "CCHTCA读Key加密异常：" + exp.Message + Environment.NewLine + "CCHTCA错误堆栈为：" + exp.StackTrace);
                    return "";
                }
            }
        }

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="strData">密文数据</param>
        /// <returns>解密之后的明文</returns>
        public override string GetDecryptSK(string strData)
        {
            string Small = "";
            string rtn = "";
            byte[] buff = null;
            ShowLog("解密原始数据" + strData);
            try
            {
                // As in GetEncryptSK, the key's encryption certificate is reloaded on every call.
                InitEncCer();       
                // Splitting on '_' undoes the joining in GetEncryptSK. StringSplitOptions.None
                // keeps empty pieces, so empty input gives one empty piece that still goes to
                // PrivateDecrypt.
                string[] data = strData.Split(new string[] { "_" }, StringSplitOptions.None);
                foreach (string small in data)
                {
                    Small = EncCer.PrivateDecrypt(small);//使用私钥解密
                    // An empty result for any piece aborts the whole decryption with "", so the
                    // caller never receives partial plaintext.
                    if (Small == "")
                    {
                        return "";
                    }
                    else
                    {
                        // Each decrypted piece is read as Base64 of UTF-8 bytes and appended in
                        // order, which rebuilds text that GetEncryptSK cut into 100-character
                        // chunks. Invalid Base64 throws FormatException, which the catch turns
                        // into "".
                        buff = Convert.FromBase64String(Small);
                        if ((buff != null) && (buff.Length > 0))
                        {
                            rtn = rtn + Encoding.UTF8.GetString(buff);;
                        }
                    }
                }
                ShowLog("解密后数据" + rtn);
                return rtn;
            }
            catch (Exception exp)
            {
                WriteLog(LogLevel.Error, "CCHTCA数据解密异常：" + exp.Message + Environment.NewLine + "CCHTCA错误堆栈为：" + exp.StackTrace);
                return "";
            }
        }

        public override StringBuilder EpClientJS()
        {
            // The generated script declares page-level SignCer and EncCer. Most prototype methods
            // read those variables directly, so InitClientCert has to run first; an earlier call
            // throws inside its try and reaches ThrowEx.
            StringBuilder JSHeapWork = new StringBuilder();

            string bjLic = ConfigurationManager.AppSettings["CCCALicenseKey"];

            //签发方
            string strIssuer = GetIssuer();
            // A literal default is used when the setting is empty. The DeviceNum script also skips
            // the license call when the key is empty or the text 'null'.
            if (string.IsNullOrEmpty(bjLic))
            {
                bjLic = "YOUR_LICENSE_KEY";
            }

            JSHeapWork.AppendLine("var SignCer=null; var EncCer=null;var Encrycrtx='';");
            // decode64 turns Base64 into a string with one character per byte, returning '' when
            // the length is not a multiple of 4 or a character falls outside the Base64 alphabet.
            // Decrypt then applies escape and decodeURIComponent to read those bytes as UTF-8,
            // matching Encoding.UTF8 in GetDecryptSK.
            JSHeapWork.AppendLine("function decode64(input){ var keyStr = \"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=\"; var output = ''; var chr1, chr2, chr3 = ''; var enc1, enc2, enc3, enc4 = ''; var i = 0; if (input.length % 4 != 0) { return ''; } var base64test = /[^A-Za-z0-9\\+\\/\\=]/g; if (base64test.exec(input)) { return '';} do { enc1 = keyStr.indexOf(input.charAt(i++)); enc2 = keyStr.indexOf(input.charAt(i++)); enc3 = keyStr.indexOf(input.charAt(i++)); enc4 = keyStr.indexOf(input.charAt(i++)); chr1 = (enc1 << 2) | (enc2 >> 4); chr2 = ((enc2 & 15) << 4) | (enc3 >> 2); chr3 = ((enc3 & 3) << 6) | enc4;  output = output + String.fromCharCode(chr1);  if (enc3 != 64) { output += String.fromCharCode(chr2); } if (enc4 != 64) { output += String.fromCharCode(chr3); } chr1 = chr2 = chr3 = '';enc1 = enc2 = enc3 = enc4 = ''; } while (i < input.length); return output;}");

            // Client-side counterpart of InitSignCer with key usage '32'. A Load result of 1 takes
            // the single certificate; any other result, 0 included, goes to the selection dialog.
            JSHeapWork.AppendLine("function InitSignCer(){ try{ $$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; $$('CertificateCollectionX').CF_KeyUsage = '32';$$('CertificateCollectionX').CF_Issuer_Contains = '" + strIssuer + "';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);} else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}}catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
            // Client-side counterpart of InitEncCer with key usage '16', storing its pick in the
            // script's EncCer.
            JSHeapWork.AppendLine("function InitEncCer(){ try{ $$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; $$('CertificateCollectionX').CF_KeyUsage = '16';$$('CertificateCollectionX').CF_Issuer_Contains = '" + strIssuer + "';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{ EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");
            // Runs both loads in order; each inner function already catches its own error and
            // reports it through ThrowEx with its own message.
            JSHeapWork.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ InitSignCer(); InitEncCer(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // Each reader from here on writes its value into a page element whose id starts with
            // '[PID]' and also returns it.
            JSHeapWork.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ var rtn = SignCer.SerialNumber;$$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // Applies the same '@' rule as GetCertUnitName: the second '@' part, or the whole name
            // when there is none.
            JSHeapWork.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ var cn = SignCer.FriendlyName;if(cn.indexOf('@') == -1){$$('[PID]CN').value=cn; return cn;} var rtn = cn.split('@')[1];$$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            JSHeapWork.AppendLine("EpCaObj.prototype.SignCert = function () { try{ var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            JSHeapWork.AppendLine("EpCaObj.prototype.EncCert = function () { try{ var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // Registers the license before ReadSerial(4), the same order GetDeviceNumWithLic uses
            // on the server.
            JSHeapWork.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var licensekey = '" + bjLic + "';if(licensekey!='null' && licensekey!='') $$('JSAx').XSAddAboutLicense(licensekey); var rtn= $$('JSAx').ReadSerial(4); $$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            JSHeapWork.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            JSHeapWork.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            JSHeapWork.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) { try{$$('JSAx').XSAddAboutLicense('" + bjLic + "'); var rtn = $$('JSAx').ReadSealInfo(); $$('[PID]QZ').value=rtn; return rtn; }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            // Puts the plaintext and its signature into two page elements, so both stay side by
            // side with the returned value.
            JSHeapWork.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{$$('[PID]OrgData').value=OrgData; var rtn = SignCer.PKCS1String(OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Returns false for an empty certificate or signature, a null certificate object, or
            // any code but 0 from PKCS1Verify; 0 is the same code DataVerify treats as valid.
            JSHeapWork.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ if(SingCerInfo==''||SinInfo=='') return false;var VerCer = $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo);if(VerCer == null) return false;return VerCer.PKCS1Verify(SinInfo, OrgData)== 0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
            // The loop bound OrgData.length/100-1 uses non-integer division, and the rest becomes
            // a final chunk. For 250 characters that gives 0–99, 100–199 and 200–249; for exactly
            // 200 it gives 0–99 and 100–199. Both match GetEncryptSK's split.
            JSHeapWork.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ InitEncCer(); var SingLstSingLst = new Array(); if(OrgData.length>100){ var Small ='';var i = 0; for(i;i<OrgData.length/100-1;i++){ Small = OrgData.substring(i * 100, i * 100+100); SingLstSingLst[i] = Small;} Small = OrgData.substring(i * 100, OrgData.length); SingLstSingLst[i] = Small;} else SingLstSingLst[0] = OrgData; var rtn =''; for (var j=0;j<SingLstSingLst.length;j++) {var rtn1 = EncCer.PublicEncrypt(SingLstSingLst[j]); rtn = rtn+rtn1+'_';} rtn = rtn.substring(0,rtn.length - 1); return rtn;} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            // Empty input returns '' before the key is touched. Each '_' piece is decrypted and
            // decoded back to UTF-8 text, and any empty intermediate result aborts with ''.
            JSHeapWork.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData){try{if (JiaMiData == '')return '';InitEncCer();var OrgstrData = new Array(); OrgstrData = JiaMiData.split('_');var rtn = ''; var result = '';for (var i = 0; i< OrgstrData.length; i++){var basertn = EncCer.PrivateDecrypt(OrgstrData[i]);if (basertn == '')return '';else{rtn = decode64(basertn);if (rtn != '')result += decodeURIComponent(escape(rtn));else return '';}}return result;} catch(ex) { ThrowEx('解密过程出现异常');}}");
            // Hands the whole ciphertext to the DeCryptOCX object declared in EpClientObj.
            JSHeapWork.AppendLine("EpCaObj.prototype.Decrypt1 = function (JiaMiData) {try{ return $$('DeCryptOCX').GetDeCryptSK(JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            // Calls CheckUserPin with the same arguments, 28 and an empty third string, that the
            // server-side CheckUserPin uses.
            JSHeapWork.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(28, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            JSHeapWork.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return SignCer.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");

            return JSHeapWork;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder strBob = new StringBuilder();

            // These ids are the names the EpClientJS script looks up through $$, so renaming one
            // here requires the same change in the matching script calls.
            strBob.AppendLine("<object classid='clsid:68210AC9-5DD1-45E1-AAC8-631FCB55456F' width='0' height='0' id='CertificateCollectionX'></object>");
            strBob.AppendLine("<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");
            strBob.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='JSAx' ></object>");
            strBob.AppendLine("<object classid='clsid:701E42AC-2274-4703-8CE4-68D74C61315C' height='0' width='0' id='DeCryptOCX'  ></object>");
            return strBob;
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

        public override string GetDeviceNum()
        {
            try
            {
                // Reads the device serial through a separate COM class, asking for index 0.
                HSICCERTXLib.CertXClass certXClass = new HSICCERTXLib.CertXClass();
                return certXClass.Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception exp)
            {
                WriteLog(LogLevel.Error, "CCHTCA驱动获取硬件介质号异常：" + exp.Message + Environment.NewLine + "CCHTCA错误堆栈为：" + exp.StackTrace);
                // Unlike most members here, failures are rethrown instead of being returned as a
                // value. throw exp restarts the stack trace at this line, so the logged trace is
                // the record of where the failure began.
                throw exp;
            }
        }

        public override string GetDeviceNumWithLic(string lic)
        {
            AxOCXTOCHENLib.AxOcxToChen JSAx = null;
            try
            {
                // The control is added to a Form between BeginInit and EndInit, so it is
                // initialized inside a container before its methods are called. The form is never
                // shown.
                JSAx = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(JSAx)).BeginInit();
                Form frm = new Form();
                frm.Controls.Add(JSAx);
                ((System.ComponentModel.ISupportInitialize)(JSAx)).EndInit();
                // The license must be registered before ReadSerial(4) is called, the same order
                // the DeviceNum client script uses.
                JSAx.XSAddAboutLicense(lic);
                string rtn = JSAx.ReadSerial(4);
                JSAx.Dispose();
                // A null serial is returned as an empty string.
                return rtn ?? "";
            }
            catch (Exception exp)
            {
                WriteLog(LogLevel.Error, "CCHTCA驱动获取硬件介质号异常：" + exp.Message + Environment.NewLine + "CCHTCA错误堆栈为：" + exp.StackTrace);
                throw exp;
            }
        }

        public override bool NeedRootCheck()
        {
            return false;
        }

        public override int CheckUserPin(string strPwd)
        {
            try
            {
                // The PIN control is hosted on an unshown Form in the same way as in
                // GetDeviceNumWithLic.
                AxDocEdit IWebOA = new AxDocEdit();
                Form frm = new Form();
                ((System.ComponentModel.ISupportInitialize)(IWebOA)).BeginInit();
                frm.Controls.Add(IWebOA);
                ((System.ComponentModel.ISupportInitialize)(IWebOA)).EndInit();
                // Returns 1 only when the control reports 1, and 0 for any other code. The catch
                // returns 2, so callers can tell a rejected PIN from a failure to reach the
                // control.
                if (IWebOA.CheckUserPin(28, strPwd, "") == 1)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception exp)
            {
                ShowLog("pin码异常：" + exp.Message + Environment.NewLine + "CCHTCA错误堆栈为：" + exp.StackTrace);
                WriteLog(LogLevel.Error, "pin码异常：" + exp.Message + Environment.NewLine + "CCHTCA错误堆栈为：" + exp.StackTrace);
                return 2;
            }
        }

        public override int GetCerType()
        {
            return 1;
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary of fixed sample values is returned on each call: original data,
            // certificate and signature value, keyed by labels and stored as Base64 text.
            return new Dictionary<string, string>()
             {
                    { "数据原文","MQ==" },
                    {"数据公钥","MIIEVzCCA8CgAwIBAgIMadHJ518s6L0E6Y47MA0GCSqGSIb3DQEBBQUAMIGOMQ0wCwYDVQQGHgQAQwBOMQ8wDQYDVQQIHgZsX4LPdwExDzANBgNVBAceBlNXTqxeAjEvMC0GA1UECh4mbF+Cz3cBdTVbUFVGUqGLwU5mi6SLwU4tX8NnCZZQjSNO+1FsU/gxETAPBgNVBAseCABKAFMAQwBBMRcwFQYDVQQDHg4ASgBTAEMAQQBfAEMAQTAeFw0xMDExMjMwNzE2MjZaFw0xNDA3MjMwODEwMDBaMIIBHDEbMBkGA1UEAR4SADEAMgAzADQANQA2ADcAOABYMRkwFwYDVQQtHhAAZQBuAHQAQwBlAHIAdAAyMScwJQYDVQQfHh4AMwAyADAANQAwADIAMQAyADMANAA1ADYANwA4AFgxDTALBgNVBAYeBABDAE4xDzANBgNVBAgeBmxfgs93ATEPMA0GA1UEBx4Ggs9d3l4CMSUwIwYDVQQKHhyCz13eWSlec08ai6FeCE6LUqFiQGcJllBRbFP4MQ8wDQYDVQQLHgYAMAAzADMxHzAdBgNVBCoeFgB6AGIAZABsADAAMAAwADAAMAAxADUxLzAtBgNVBAMeJoLPXd5ZKV5zTxqLoV4ITotSoWJAZwmWUFFsU/gAKAAwADMAMwApMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQDVIwCGfAIiFJpHi3tBbEp4kAnlN1ntqJBt5/XsqpwSTHA/r+kEt+jU6iDbRs/imq22rpAzqIfwV0cNpS1+YhQvIluaRuAxR16KF2NHK1TXjH/ADG3VVKQ3RE6kBfYaPatqqsNtAg+h2OFko7s7pFVCc9RUs/IKQK1x1u7j9jsP4QIDAQABo4IBJzCCASMwDwYDVR0TAQEABAUwAwEBADAOBgNVHQ8BAQAEBAMCAMAwKgYDVR0lAQEABCAwHgYIKwYBBQUHAwIGCCsGAQUFBwMEBggrBgEFBQcDCDAiBgNVHSMBAQAEGDAWgBRWwMgRVFU2Bkp97SZQ6Ii9t6N6CTBKBggrBgEFBQcBAQEBAAQ7MDkwNwYIKwYBBQUHMAKGK2h0dHA6Ly8xMC4xMDguNS4yOjg4ODAvZG93bmxvYWQvSlNDQV9DQS5jZXIwQgYDVR0fAQEABDgwNjA0oDKgMIYuaHR0cDovL3d3dy5qc2NhLmNvbS5jbi9jcmxkb3dubG9hZC9KU0NBX0NBLmNybDAgBgNVHQ4BAQAEFgQUPS9mGpZ7cypBdH46uRUfnmHTI4IwDQYJKoZIhvcNAQEFBQADgYEAMdwYy6g/FhkT9H6GCI7cXwFfKhdMndvdMcfap+2qeLOwfdcsubV+0RHs02sx+x/FBrlZSeYg0aBoNDSR+gR8z1v24OvazsUAg/aUYxHtX7hOGeDajzxub9A4rc5U3w//iadJgHJWKIGGOJVlpaMBf8aHbiMVLaeCRsDHC3cMrXw="},
                    {"数据签名值","5/coT2Y0Hvo1gzYlRIgA9Ll4qhuiXspT1ppxuWnZH2nP7WS3Zvs99r+EFBBweIQni+xoHbzHhrdGVyjQI75qVMtFUE6yuTVTy8BDAIePvLOR2mbAeR+LmcaETn7kPFtmCNsU8K6N0+LGkNo0HDu5i6eYuAwvFNY+emrxza3JIpI="},
             };
        }
    }
}
