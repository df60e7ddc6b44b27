/*
 * Puts a certificate ActiveX collection and hardware-key controls behind the CommonCA contract,
 * for server-side calls and for script generated for the browser. CAInit creates the shared
 * CertificateCollectionX. InitSignCer and InitEncCer each reconfigure that same collection with a
 * key-usage and issuer filter, then cache the chosen certificate in SignCer or EncCer. The getters
 * and SignData load the signing certificate on first use and turn any failure into an empty
 * string, while key-based encryption and all decryption reload the encryption certificate on every
 * call. EpClientJS and EpClientObj emit page script and object tags that repeat the same load,
 * sign, verify, encrypt and decrypt steps in the browser.
 */
using System;
using System.Collections.Generic;
using System.Text;
using static NorvoBex.CABase;
using System.Windows.Forms;
using System.IO;
using CertificateLib;
using System.Diagnostics;
namespace NorvoBex.CYTEVEX
{
    class CYTEVEXImp : CommonCA
    {
        /// <summary>
        /// Cached signing certificate, filled by InitSignCer and read lazily by the getters and
        /// SignData; CAClose resets it to null.
        /// </summary>
        private CertificateXClass SignCer;
        /// <summary>
        /// Cached encryption certificate, filled by InitEncCer; GetCertEncrypt loads it only when
        /// null, but GetEncryptSK (key branch) and GetDecryptSK reload it on every call.
        /// </summary>
        private CertificateXClass EncCer;
        /// <summary>
        /// One collection object shared by both Init methods, so each Load sees only the filter
        /// properties that were written last; it stays null until CAInit or DataVerify creates it.
        /// </summary>
        private CertificateCollectionXClass CertificateCollectionX;
        /// <summary>
        /// GetProgID hands out this same array instance, so any change a caller makes to it
        /// persists for later callers.
        /// </summary>
        private string[] ProgIDS = new string[] { "", "" };

        /// <summary>
        /// 证书类型，返回值 242
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            return 242;
        }

        /// <summary>
        /// The issuer filter comes from the CYTEVEXIssuer app setting when present; the same text
        /// is used as CF_Issuer_Contains on the server and is spliced into the generated page
        /// script.
        /// </summary>
        public override string GetIssuer()
        {
            string issuer = System.Configuration.ConfigurationManager.AppSettings["CYTEVEXIssuer"];
            // A missing key and an empty value are treated alike, so both fall back to the
            // built-in issuer text below.
            if (string.IsNullOrEmpty(issuer))
            {
                issuer = "C=CN, O=BJCA, OU=BJCA, CN=Beijing SM2 CA|CN=HeiLongJiang security CA, OU=HeiLongJiang Provincial Certificate Authority co.Ltd, O=HeiLongJiang Provincial Certificate Authority co.Ltd, L=HaErBin, S=HeiLongJiang, C=CN";
            }
            return issuer;
        }
        /// <summary>
        ///  证书控件初始化
        /// </summary>
        /// <param name="CAType">证书类型</param>
        /// <returns>1表示成功，0失败</returns>
        public override int CAInit(int CAType)
        {
            // Only the collection is created here; no certificate is read until CertInit, a getter
            // or an encryption call runs one of the Init methods.
            try
            {
                //证书控件初始化
                CertificateCollectionX = new CertificateCollectionXClass();
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HRBNCA驱动初始化异常：" + ex.Message + System.Environment.NewLine + "HRBNCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 证书控件ProgID
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        /// <summary>
        /// 关闭证书控件
        /// </summary>
        public override void CAClose()
        {
            // After this call CAInit must run again before any certificate can load, because the
            // Init methods then dereference a null collection, catch the error and return false;
            // only DataVerify recreates the collection on its own.
            CertificateCollectionX = null;
            SignCer = null;
            EncCer = null;
            return;

        }
        /// <summary>
        /// 加载签名证书的方法，先获取控件对象，然后获取证书
        /// </summary>
        /// <returns>返回false表示加载失败，true表示加载成功</returns>
        public bool InitSignCer()
        {
            // Needs CAInit to have created the collection first; otherwise the property writes
            // throw, the error is logged and false is returned with SignCer unchanged.
            try
            {
                CertificateCollectionX.Quiet = 1;//禁止弹出设置ukey口令的对话框
                CertificateCollectionX.CryptoInterface = 3;
                CertificateCollectionX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
                CertificateCollectionX.CF_KeyUsage = 32;//只查询签名证书
                CertificateCollectionX.CF_Issuer_Contains = GetIssuer();////只查询二级CA用户证书
                // Load applies the filters set above to the certificates the provider module
                // exposes; the result picks among three outcomes below.
                int result = CertificateCollectionX.Load();
                // A zero result leaves SignCer as it was, so a previously cached certificate, or
                // null, stays in place.
                if (result == 0)
                {
                    return false;
                }
                else if (result == 1)
                {
                    // With a result of 1 the first certificate is taken without asking the user.
                    SignCer = (CertificateXClass)CertificateCollectionX.GetAt(0);
                    return true;
                }
                else
                {
                    // Any result other than 0 or 1 opens the selection dialog; the cast happens
                    // before true is returned, so a dialog result of another type ends up in the
                    // catch and gives false.
                    SignCer = (CertificateXClass)CertificateCollectionX.SelectCertificateDialog();
                    return true;
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HRBNCA签名证书初始化异常：" + ex.Message + System.Environment.NewLine + "HRBNCA错误堆栈为：" + ex.StackTrace);
                return false;
            }


        }
        /// <summary>
        /// 加载加密证书的方法，先获取控件对象，然后获取证书
        /// </summary>
        /// <returns>返回false表示加载失败，true表示加载成功</returns>
        public bool InitEncCer()
        {
            try
            {
                // Identical to InitSignCer apart from the key-usage filter and the target field,
                // so both methods overwrite each other's settings on the shared collection.
                CertificateCollectionX.Quiet = 1;//禁止弹出设置ukey口令的对话框
                CertificateCollectionX.CryptoInterface = 3;
                CertificateCollectionX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
                CertificateCollectionX.CF_KeyUsage = 16;//只查询加密证书
                CertificateCollectionX.CF_Issuer_Contains = GetIssuer();////只查询二级CA用户证书
                // The same result handling as InitSignCer: 0 fails and keeps EncCer as it was, 1
                // takes the first match, anything else shows the dialog.
                int result = CertificateCollectionX.Load();
                if (result == 0)
                {
                    return false;
                }
                else if (result == 1)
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
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "加密证书初始化异常：" + ex.Message + System.Environment.NewLine + "HRBNCA错误堆栈为：" + ex.StackTrace);
                return false;
            }



        }
        /// <summary>
        /// 初始化证书，包括控件初始化、获取签名证书原始信息等操作
        /// </summary>
        /// <param name="CertType">证书类型</param>
        /// <param name="szSignCert">签名证书序列号</param>
        /// <param name="szEncCert">加密证书序列号</param>
        /// <returns>1表示成功，0失败</returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            //证书初始化
            try
            {
                // The && short-circuits, so when the signing certificate fails to load the
                // encryption certificate is not attempted and 0 is returned.
                if (InitSignCer() && InitEncCer())
                    return 1;
                else
                    return 0;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HRBNCA证书初始化异常：" + ex.Message + System.Environment.NewLine + "HRBNCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 获取序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // Lazy load: the return value of InitSignCer is ignored; if it fails SignCer stays
                // null, the next line throws, and the catch returns an empty string.
                if (SignCer == null)
                {
                    InitSignCer();
                }
                return SignCer.SerialNumber;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HRBNCA证书获取序列号异常：" + ex.Message + System.Environment.NewLine + "HRBNCA错误堆栈为：" + ex.StackTrace);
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
                // The unit name is taken from the certificate's FriendlyName property.
                return SignCer.FriendlyName;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HRBNCA证书获取单位名称异常：" + ex.Message + System.Environment.NewLine + "HRBNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }
        /// <summary>
        /// 签名日期，实际取的是证书有效期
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
                // The expiry value is returned as the string the control gives for
                // NotAfterSystemTime; no parsing or reformatting is done here.
                return SignCer.NotAfterSystemTime;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HRBNCA证书获取证书有效期异常：" + ex.Message + System.Environment.NewLine + "HRBNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }
        /// <summary>
        /// 获取DN，这里获取颁发者
        /// </summary>
        /// <param name="WhichDN">未使用，始终返回颁发者</param>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                //issuser
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // The issuer DN is returned whatever value WhichDN holds.
                return SignCer.Issuer;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HRBNCA证书获取证书颁发者异常：" + ex.Message + System.Environment.NewLine + "HRBNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }
        /// <summary>
        /// 获取签名证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {//证书公钥
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // Returns the signing certificate's Content, which the script side also reads into
                // the PublicKey field.
                return SignCer.Content;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HRBNCA获取签名证书公钥异常：" + ex.Message + System.Environment.NewLine + "HRBNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }
        /// <summary>
        /// 对原文签名
        /// </summary>
        /// <param name="strData">原文，BASE64的字符串</param>
        /// <param name="nDigest">摘要算法，未使用</param>
        /// <returns></returns>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // The text is passed unchanged to PKCS1String; the nDigest argument has no effect
                // on which call is made.
                return SignCer.PKCS1String(strData);
            }
            catch (Exception ex)
            {
                // The log entry for a failed signature includes the full input text after the
                // stack trace.
                WriteLog(LogLevel.Error, "HRBNCA签名异常：" + ex.Message + System.Environment.NewLine + "HRBNCA错误堆栈为：" + ex.StackTrace + "HRBNCA验签原文：" + strData);
                return "";
            }

        }
        /// <summary>
        /// 本地验签
        /// </summary>
        /// <param name="strOrgData">原文，BASE64串</param>
        /// <param name="strCer">验签证书，base64格式的证书内容，不带BEGIN END头尾</param>
        /// <param name="StrDs">签名值，BASE64流的签名</param>
        /// <param name="nDigest">摘要算法，未使用</param>
        /// <param name="strAddress">ISS服务器地址</param>
        /// <param name="intPort">ISS端口</param>
        /// <param name="intSerVerify">是否服务器验签</param>
        /// <returns></returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {

            try
            {
                // The collection is created here when missing, so verification works even without
                // CAInit or after CAClose.
                if (CertificateCollectionX == null)
                {
                    CertificateCollectionX = new CertificateCollectionXClass();
                }
                // strCer must be the bare base64 body of a certificate, with the PEM header,
                // footer and line breaks already stripped.
                CertificateXClass verifyCer = (CertificateXClass)CertificateCollectionX.CreateCertificateBase64(strCer);
                // PKCS1Verify reports success as 0, so the result is turned around into "1" for
                // valid and "0" for any other code; an exception yields "", which callers must
                // keep apart from "0".
                if (verifyCer.PKCS1Verify(StrDs, strOrgData).ToString() == "0")
                    return "1";
                else
                    return "0";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HRBNCA验签异常：" + ex.Message + System.Environment.NewLine + "HRBNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 服务器验签
        /// </summary>
        /// <param name="OrgDate">原文数据bas64串</param>
        /// <param name="Cer">签名证书英文字符串</param>
        /// <param name="Ds">签名值</param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // Returns "0" for any input, without calling any control.
            return "0";
        }
        /// <summary>
        /// 获取加密证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {//证书公钥
            try
            {
                // Loads the encryption certificate only when none is cached, unlike GetEncryptSK
                // and GetDecryptSK, which reload it every time.
                if (EncCer == null)
                {
                    InitEncCer();
                }
                return EncCer.Content;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HRBNCA证书获取加密证书公钥异常：" + ex.Message + System.Environment.NewLine + "HRBNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }
        /// <summary>
        /// 加密报文
        /// </summary>
        /// <param name="strData">原文</param>
        /// <param name="strCertPath">加密证书公钥文件路径 加密报文用公钥加密</param>
        /// <returns>★分隔的加密结果</returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            //超过100文本拆分
            List<string> SingLstSingLst = new List<string>();
            // Splits into 100-character pieces, each encrypted on its own. Example: 250 characters
            // gives 250/100 = 2 full pieces, [0,100) and [100,200), then a 50-character tail from
            // 200.
            if (strData.Length > 100)
            {
                string Small = "";
                int i;
                // Integer division counts only the full pieces; the remainder is picked up by the
                // check below.
                for (i = 0; i < strData.Length / 100; i++)
                {
                    Small = strData.Substring(i * 100, 100);
                    SingLstSingLst.Add(Small);
                }
                // After the loop i equals the number of full pieces; at exactly 200 characters
                // i*100 equals the length, so no empty tail is added.
                if (i * 100 < strData.Length)
                {
                    Small = strData.Substring(i * 100, strData.Length - i * 100);
                    SingLstSingLst.Add(Small);
                }
            }
            else
            {
                // Text of 100 characters or fewer, including the empty string, becomes a single
                // piece.
                SingLstSingLst.Add(strData);
            }

            string result = "";

            // When a certificate file exists it is used in place of the hardware key; in every
            // other case, including an empty or missing path, the key's encryption certificate is
            // used.
            if (File.Exists(strCertPath))
            {
                try
                {
                    ShowLog("\tHRBNCA使用软证书加密");
                    // Turns PEM file text into bare base64 by removing the BEGIN and END lines and
                    // every CR and LF, the same form that CreateCertificateBase64 gets in
                    // DataVerify.
                    string bycrtinfo = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                    bycrtinfo = bycrtinfo.Replace("\r", "");
                    bycrtinfo = bycrtinfo.Replace("\n", "");
                    // Uses the shared collection without creating it, so this branch needs CAInit
                    // first; otherwise the exception is caught and "" is returned.
                    CertificateXClass fileCer = (CertificateXClass)CertificateCollectionX.CreateCertificateBase64(bycrtinfo);
                    foreach (string a in SingLstSingLst)
                    {
                        // Each encrypted piece is followed by ★, the separator GetDecryptSK splits
                        // on; order matches the piece order, so decryption can join results in
                        // sequence.
                        result = result + fileCer.PublicEncrypt(a) + "★";
                    }
                    // TrimEnd removes the trailing separator, so n pieces give n-1 separators.
                    result = result.TrimEnd('★');
                    return result;
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "HRBNCA证书公钥加密异常：" + ex.Message + System.Environment.NewLine + "HRBNCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                try
                {
                    ShowLog("\tHRBNCA使用CA锁加密");
                    // The certificate is reloaded here on every call, and its boolean result is
                    // not checked; a failed load with EncCer null throws on the next line and
                    // returns "".
                    InitEncCer();
                    foreach (string a in SingLstSingLst)
                    {
                        result = result + EncCer.PublicEncrypt(a) + "★";
                    }
                    return result.TrimEnd('★');
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "HRBNCA读Key加密异常：" + ex.Message + System.Environment.NewLine + "HRBNCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
        }
        /// <summary>
        /// 解密报文
        /// </summary>
        /// <param name="strData">调用GetEncryptSK方法的返回值，★相隔数据</param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            string result = "";
            string strInfo = "";
            byte[] b = null;
            try
            {
                // Reloads the encryption certificate on each call, which can show the selection
                // dialog again when several certificates match.
                InitEncCer();
                // StringSplitOptions.None keeps empty parts, so an empty input or doubled
                // separators yield an empty piece, which goes through PrivateDecrypt like any
                // other.
                string[] aa = strData.Split(new string[] { "★" }, StringSplitOptions.None);
                foreach (string a in aa)
                {
                    // Any piece that decrypts to an empty string ends the whole call with "",
                    // discarding pieces already decoded.
                    strInfo = EncCer.PrivateDecrypt(a);
                    if (strInfo == "")
                    {
                        return "";
                    }
                    else
                    {
                        // Each decrypted piece is taken as base64 bytes; invalid base64 throws and
                        // the catch returns "".
                        b = Convert.FromBase64String(strInfo);
                        if (b != null && b.Length != 0)
                        {
                            // Every piece is decoded to UTF-8 on its own and appended in order,
                            // matching the per-piece encryption in GetEncryptSK.
                            result += System.Text.Encoding.UTF8.GetString(b);
                        }
                    }

                }
                return result;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HRBNCA数据解密异常：" + ex.Message + System.Environment.NewLine + "HRBNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 页面上相关的JS
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            StringBuilder SBReturn = new StringBuilder();

            // Both the license and the issuer are spliced into single-quoted script literals, so
            // their values end up verbatim in the generated page.
            object license = System.Configuration.ConfigurationManager.AppSettings["CYTEVEXLicenseKey"];
            string issuser = GetIssuer();
            // A missing or empty setting is replaced by a fixed text, so the emitted script never
            // gets an empty license from this point.
            if (string.IsNullOrEmpty(Convert.ToString(license)))
            {
                license = "YOUR_LICENSE_KEY";
            }

            // 初始化变量
            SBReturn.AppendLine("var SignCer=null; var EncCer=null;var Encrycrtx='';");
            // Script-side base64 decoder that returns '' when the input length is not a multiple
            // of four or holds characters outside the alphabet; the Decrypt function uses it and
            // treats '' as failure.
            SBReturn.AppendLine("function decode64(input){ var keyStr = \"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=\"; var output = ''; var chr1, chr2, chr3 = ''; var enc1, enc2, enc3, enc4 = ''; var i = 0; " +
                "if (input.length % 4 != 0) { return ''; } " +
                "var base64test = /[^A-Za-z0-9\\+\\/\\=]/g; " +
                "if (base64test.exec(input)) { return '';} " +
                "do { enc1 = keyStr.indexOf(input.charAt(i++)); " +
                "enc2 = keyStr.indexOf(input.charAt(i++)); " +
                "enc3 = keyStr.indexOf(input.charAt(i++)); " +
                "enc4 = keyStr.indexOf(input.charAt(i++)); " +
                "chr1 = (enc1 << 2) | (enc2 >> 4); " +
                "chr2 = ((enc2 & 15) << 4) | (enc3 >> 2); " +
                "chr3 = ((enc3 & 3) << 6) | enc4;  " +
                "output = output + String.fromCharCode(chr1);  " +
                "if (enc3 != 64) { output += String.fromCharCode(chr2); } " +
                "if (enc4 != 64) { output += String.fromCharCode(chr3); } " +
                "chr1 = chr2 = chr3 = '';" +
                "enc1 = enc2 = enc3 = enc4 = ''; } while (i < input.length); return output;}");

            // Browser copy of InitSignCer: unlike the server version, a Load result of 0 also
            // falls through to the selection dialog, because only 1 is tested.
            SBReturn.AppendLine("function InitSignCer(){ try{ $$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; $$('CertificateCollectionX').CF_KeyUsage = '32';$$('CertificateCollectionX').CF_Issuer_Contains = '" + issuser + "';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);} else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}}catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
            // Browser copy of InitEncCer with the encryption key-usage filter; it writes the
            // global EncCer the other script functions read.
            SBReturn.AppendLine("function InitEncCer(){ try{ $$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; $$('CertificateCollectionX').CF_KeyUsage = '16';$$('CertificateCollectionX').CF_Issuer_Contains = '" + issuser + "';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{ EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");

            // 初始化client
            SBReturn.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ InitSignCer(); InitEncCer(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // Each reader below stores its value in a page element whose id starts with the
            // literal [PID] text and returns that value; errors go to ThrowEx, which the script
            // calls but does not define.
            SBReturn.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ var rtn = SignCer.SerialNumber;$$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            SBReturn.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ var cn = SignCer.FriendlyName; $$('[PID]CN').value=cn; return cn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            SBReturn.AppendLine("EpCaObj.prototype.SignCert = function () { try{ var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            SBReturn.AppendLine("EpCaObj.prototype.EncCert = function () { try{ var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // The license is registered only when the spliced value is neither the text 'null' nor
            // empty, then the serial is read with the same argument as GetDeviceNumWithLic.
            SBReturn.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var licensekey = '" + license + "';if(licensekey!='null' && licensekey!='') $$('JSAx').XSAddAboutLicense('" + license + "'); var rtn= $$('JSAx').ReadSerial(4); $$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            SBReturn.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            SBReturn.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // Unlike DeviceNum, this registers the license without checking its value before
            // reading the seal info; the xh argument is not used in the body.
            SBReturn.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) { try{$$('JSAx').XSAddAboutLicense('" + license + "'); var rtn = $$('JSAx').ReadSealInfo(); $$('[PID]QZ').value=rtn; return rtn; }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            SBReturn.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{$$('[PID]OrgData').value=OrgData; var rtn = SignCer.PKCS1String(OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Returns false early for an empty certificate or signature, and treats a PKCS1Verify
            // result of 0 as valid, matching DataVerify on the server.
            SBReturn.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ if(SingCerInfo==''||SinInfo=='') return false;var VerCer = $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo);if(VerCer == null) return false;return VerCer.PKCS1Verify(SinInfo, OrgData)== 0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
            // Script counterpart of GetEncryptSK with the same 100-character pieces. Example: 250
            // characters runs the loop while i < 1.5, giving pieces at 0 and 100, then the tail
            // from 200 to the end; the last character is cut off to drop the final ★.
            SBReturn.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ InitEncCer(); var SingLstSingLst = new Array(); if(OrgData.length>100){ var Small ='';var i = 0; for(i;i<OrgData.length/100-1;i++){ Small = OrgData.substring(i * 100, i * 100+100); SingLstSingLst[i] = Small;} Small = OrgData.substring(i * 100, OrgData.length); SingLstSingLst[i] = Small;} else SingLstSingLst[0] = OrgData; var rtn =''; for (var j=0;j<SingLstSingLst.length;j++) {var rtn1 = EncCer.PublicEncrypt(SingLstSingLst[j]); rtn = rtn+rtn1+'★';} rtn = rtn.substring(0,rtn.length - 1); return rtn;} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            // Script counterpart of GetDecryptSK: each piece is decrypted, base64-decoded by
            // decode64, and decodeURIComponent(escape(...)) turns the byte string into UTF-8 text;
            // any empty intermediate result returns ''.
            SBReturn.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData){try{if (JiaMiData == '')return '';InitEncCer();var OrgstrData = new Array(); OrgstrData = JiaMiData.split('★');var rtn = ''; var result = '';for (var i = 0; i< OrgstrData.length; i++){var basertn = EncCer.PrivateDecrypt(OrgstrData[i]);if (basertn == '')return '';else{rtn = decode64(basertn);if (rtn != '')result += decodeURIComponent(escape(rtn));else return '';}}return result;} catch(ex) { ThrowEx('解密过程出现异常');}}");
            SBReturn.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(28, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            SBReturn.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return SignCer.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");


            return SBReturn;
        }
        /// <summary>
        /// 页面上相关的Obj 控件的
        /// </summary>
        /// <returns></returns>

        public override StringBuilder EpClientObj()
        {
            StringBuilder SBReturn = new StringBuilder();

            // The ids on these tags are the names the $$ lookups in EpClientJS use, so they must
            // stay in step with that script.
            SBReturn.AppendLine("<object classid='clsid:68210AC9-5DD1-45E1-AAC8-631FCB55456F' width='0' height='0' id='CertificateCollectionX'></object>");
            SBReturn.AppendLine("<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");
            SBReturn.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='JSAx' ></object>");
            return SBReturn;
        }

        /// <summary>
        /// Returns an empty builder.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder SBReturn = new StringBuilder();

            return SBReturn;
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
            HSICCERTXLib.CertXClass csc = null;
            try
            {
                csc = new HSICCERTXLib.CertXClass();
                // Reads the device serial through a separate COM class with argument 0; any
                // failure is logged and thrown again to the caller.
                return csc.Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HRBNCApin码异常：" + ex.Message + System.Environment.NewLine + "HRBNCA错误堆栈为：" + ex.StackTrace);
                throw ex;
            }
            finally
            {
            }
        }

        public override string GetDeviceNumWithLic(string lic)
        {
            AxOCXTOCHENLib.AxOcxToChen axControl1 = null;
            Form newFore = null;
            try
            {
                // The ActiveX control is placed in a Form between BeginInit and EndInit so that it
                // has a host container before its methods are called.
                axControl1 = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(axControl1)).BeginInit();
                newFore = new Form();//Form wrapper
                newFore.Controls.Add((Control)axControl1);
                ((System.ComponentModel.ISupportInitialize)(axControl1)).EndInit();

                // The license must be registered before ReadSerial; the serial argument 4 is the
                // same one the page script passes.
                axControl1.XSAddAboutLicense(lic);
                string result = axControl1.ReadSerial(4);
                axControl1.Dispose();
                // A null serial is mapped to "", so callers get an empty string instead of null.
                if (result == null)
                {
                    result = "";
                }
                return result;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HRBNCA介质号读取异常：" + ex.Message + System.Environment.NewLine + "HRBNCA错误堆栈为：" + ex.StackTrace);
                throw ex;
            }
            finally
            {
            }
        }

        public override bool NeedRootCheck()
        {
            return false;
        }
        /// <summary>
        /// 验证用户口令并缓存口令
        /// </summary>
        /// <param name="strPwd">口令</param>
        /// <returns>成功返回1，出现异常返回2，其他错误返回控件的返回值</returns>
        public override int CheckUserPin(string strPwd)
        {
            AxIWEBOALib.AxDocEdit axControl1 = null;
            Form newFore = null;
            try
            {
                // Same hosting pattern as GetDeviceNumWithLic: the control needs a Form parent and
                // the init pair before CheckUserPin can be called.
                axControl1 = new AxIWEBOALib.AxDocEdit();
                newFore = new Form();//Form wrapper
                ((System.ComponentModel.ISupportInitialize)(axControl1)).BeginInit();
                newFore.Controls.Add((Control)axControl1);
                ((System.ComponentModel.ISupportInitialize)(axControl1)).EndInit();

                // Only 1 means success; any other value from the control is returned as is, and 2
                // is also used for an exception, so a caller cannot tell those two cases apart.
                int result = axControl1.CheckUserPin(28, strPwd, "");
                if (result == 1) { return 1; }
                return result;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "ELNEDOR驱动获取硬件介质号异常：" + ex.Message + System.Environment.NewLine + "ELNEDOR错误堆栈为：" + ex.StackTrace);
                return 2;
            }
            finally
            {
                // The finally block closes the host form and disposes the control on every path,
                // including success, failure codes and exceptions.
                if (newFore != null)
                {
                    newFore.Close();
                }
                if (axControl1 != null)
                {
                    axControl1.Dispose();
                }
            }
        }

        /// <summary>
        /// 获取证书类型，这里可能返回 0-不是cfca证书，1-是cfca证书
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            // Always reports 1 here, without inspecting any certificate.
            return 1;
        }
        public override string CheckCert()
        {
            return "1";
        }
        public override Dictionary<string, string> T_SignInfo()
        {
            // Returns three fixed base64 entries under the labels for original data, certificate
            // and signature value; nothing is read from a key or from configuration.
            Dictionary<string, string> SignInfo = new Dictionary<string, string>();

            SignInfo.Add("数据原文", "MQ==");
            SignInfo.Add("数据公钥", "MIICtjCCAlugAwIBAgIIIBkSIwBFiBAwCgYIKoEcz1UBg3UwgdcxITAfBgNVBAMMGEhlaUxvbmdKaWFuZyBzZWN1cml0eSBDQTE9MDsGA1UECww0SGVpTG9uZ0ppYW5nIFByb3ZpbmNpYWwgQ2VydGlmaWNhdGUgQXV0aG9yaXR5IGNvLkx0ZDE9MDsGA1UECgw0SGVpTG9uZ0ppYW5nIFByb3ZpbmNpYWwgQ2VydGlmaWNhdGUgQXV0aG9yaXR5IGNvLkx0ZDEQMA4GA1UEBwwHSGFFckJpbjEVMBMGA1UECAwMSGVpTG9uZ0ppYW5nMQswCQYDVQQGEwJDTjAeFw0xOTEyMjMwNTI4NDBaFw0yMDEyMjMwNTI4NDBaMIGWMSswKQYDVQQDDCLlk4jlsJTmu6jlhazlhbHotYTmupDmnLrmnoTmtYvor5U0MRUwEwYDVQQLDAzmtYvor5XmnLrmnoQxFTATBgNVBAoMDOa1i+ivleWNleS9jTEVMBMGA1UEBwwM5ZOI5bCU5ruo5biCMRUwEwYDVQQIDAzpu5HpvpnmsZ/nnIExCzAJBgNVBAYTAkNOMFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEA4Skcq9dlfJtNjy2Pc/Kj6iQ/7/j0oFf45XlVlpEmS8VeSUJ/RgkccMa5o2g98OsoShXwhQVW04B3Ulgj2U+YqNQME4wDAYDVR0PBAUDAwf/gDAdBgNVHQ4EFgQUS+OTGqlViYrncKCYBvmy+WHXx5YwHwYDVR0jBBgwFoAUatRNsGB4mnK3lePla18I5cxdEwMwCgYIKoEcz1UBg3UDSQAwRgIhALNCUCQrXCla41xOF0pmh8mqX0HB58w1E6yhOMlw4GMpAiEAxSHmFSwxfC3/jR3N7RLg2Puo7SNmuSdSLBy7y4aEZCA=");
            SignInfo.Add("数据签名值", "AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAADPZrvIMq02I6aC5YWnrUjR6Y/ZySyq/cSZOeS/A0/N6wAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAtVpaiskjTpa6+D8HMiE3JLNt6SJuiqiw21fijxONozQ=");
            return SignInfo;
        }
    }
}
