/*
 * Wraps a USB-key certificate COM library behind the CommonCA contract, both for server-side calls
 * and for script sent to the browser. CAInit creates the shared certificate collection.
 * InitSignCer and InitEncCer then filter it by key usage and issuer and keep one signing and one
 * encryption certificate in fields. Most getters and crypto methods lazily call those initialisers
 * and turn any failure into a log entry plus an empty or zero result. EpClientObj and EpClientJS
 * emit matching ActiveX tags and JavaScript, so the browser can repeat the same certificate
 * selection, signing, encryption and decryption against the key plugged into the client.
 */
using System;
using System.Collections.Generic;

using System.Text;
using AxIWEBOALib;
using System.Windows.Forms;
using System.IO;

namespace NorvoBex.DRALAVEX
{
    /// <summary>
    /// Keeps its state in three COM references: the collection that loads certificates and the two
    /// certificates picked from it. Every instance member reads or replaces these, so calls on one
    /// instance depend on the order of earlier calls.
    /// </summary>
    class DRALAVEXImp : CommonCA
    {
        /// <summary>
        /// Certificate picked by InitSignCer; null until that succeeds, and reset to null by
        /// CAClose.
        /// </summary>
        EpCertToolLib.CertificateX SignCer;
        /// <summary>
        /// Certificate picked by InitEncCer; like SignCer, null until loaded and after CAClose.
        /// </summary>
        EpCertToolLib.CertificateX EncCer;
        /// <summary>
        /// Shared collection object used for loading, selection and building certificates from
        /// base64; set by CAInit and lazily by DataVerify.
        /// </summary>
        EpCertToolLib.CertificateCollectionX certX;
        /// <summary>
        /// Returns the fixed code 279. The assignment inside the try cannot throw, so the catch
        /// never changes the result.
        /// </summary>
        public override int CAType()
        {
            int result = 0;
            try
            {
                result = 279;
            }
            catch (Exception e)
            {

            }
            return result;
        }

        /// <summary>
        /// Must run before InitSignCer or InitEncCer. Without it certX is null, and both
        /// initialisers fail inside their try and return false. Returns 1 when the COM class can be
        /// created and 0, after logging the message and stack, when it cannot.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                certX = new EpCertToolLib.CertificateCollectionXClass();
                return 1;
            }
            catch (Exception e)
            {
                ShowLog("DRALAVEX驱动初始化异常：" + e.Message + System.Environment.NewLine
                    + "DRALAVEX错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Two empty strings. GetProgID hands out this same array instance each time, so a caller
        /// that edits it changes what later callers see.
        /// </summary>
        string[] ProgIDS = new string[] { "", "" };

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Drops all three COM references. Afterwards InitSignCer and InitEncCer return false until
        /// CAInit runs again. DataVerify still works because it recreates certX itself.
        /// </summary>
        public override void CAClose()
        {
            certX = null;
            SignCer = null;
            EncCer = null;
        }

        /// <summary>
        /// Reads the DRALAVEXIssuer app setting and falls back to a built-in list when the setting
        /// is missing or empty. The value is a '|'-separated set of issuer DNs. It feeds the
        /// CF_Issuer_Contains filter here and is pasted into single-quoted JavaScript literals in
        /// EpClientJS.
        /// </summary>
        public override string GetIssuer()
        {
            string str = System.Configuration.ConfigurationManager.AppSettings["DRALAVEXIssuer"];
            if (string.IsNullOrEmpty(str))
            {
                str = "C=CN, O=AnXin CA, CN=AnXin SM2 CA|C=CN, O=CFCA OCA1|C=CN,O=CFCA SM2 OCA1|C=CN, O=BJCA, OU=BJCA, CN=Beijing SM2 CA|C=CN, O=江苏国密数字认证有限公司, CN=GMCA SM2 GM CA";
            }

            return str;
        }

        /// <summary>
        /// //签名证书
        /// </summary>
        /// <returns></returns>
        public bool InitSignCer()
        {
            // Returns true once SignCer holds a certificate and false on no match or any
            // exception; nothing is logged here. Callers that ignore the result then read SignCer
            // and fail inside their own try blocks.
            try
            {
                // Quiet, the crypto interface, the provider module, the key-usage filter and the
                // issuer filter all have to be set before Load. The encryption path reuses the
                // same collection with a different key-usage value, so every call sets the filters
                // again.
                certX.Quiet = 1;
                certX.CryptoInterface = 3;
                certX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
                certX.CF_KeyUsage = 32;
                certX.CF_Issuer_Contains = GetIssuer();
                // Load returns how many certificates pass the filters. Zero gives false, one is
                // taken directly, and more than one asks the user through the library's selection
                // dialog.
                int nCnt = certX.Load();
                if (nCnt == 0)
                {
                    return false;
                }
                else if (nCnt == 1)
                {
                    SignCer = certX.GetAt(0);
                    SignCer.Quiet = 1;
                    return true;
                }
                else
                {
                    // With two or more matches this shows a dialog on the machine running the
                    // code. Whatever it returns is kept, and setting Quiet on it throws into the
                    // catch if it is null.
                    SignCer = certX.SelectCertificateDialog();
                    SignCer.Quiet = 1;
                    return true;
                }
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// //加密证书
        /// </summary>
        /// <returns></returns>
        public bool InitEncCer()
        {
            // Same steps as InitSignCer, but with key-usage filter 16 and the result stored in
            // EncCer. Because certX is shared, running one initialiser replaces the filters and
            // loaded contents the other left behind.
            try
            {
                certX.Quiet = 1;
                certX.CryptoInterface = 3;
                certX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
                certX.CF_KeyUsage = 16;
                certX.CF_Issuer_Contains = GetIssuer();
                int nCnt = certX.Load();
                if (nCnt == 0)
                {

                    return false;
                }
                else if (nCnt == 1)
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
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// 初始化证书，可以参数传入，也可以为空
        /// </summary>
        /// <param name="CertType">证书类型,存于 CertType 枚举中,可以从 hex 中读入 </param>
        /// <param name="szSignCert">签名证书的字节流,请转成 HEX 形式传入！如果为空,用作签名的证书不初始化 </param>
        /// <param name="szEncCert">加密证书的字节流,请转成 HEX 形式传入！如果为空,用作加密的证书不初始化 </param>
        /// <returns> 1.操作成功 </returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // The && short-circuits. If no signing certificate is found, InitEncCer is not
                // attempted and EncCer keeps its previous value. The result is 1 only when both
                // loads succeed.
                if (InitSignCer() && InitEncCer())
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
                ShowLog("DRALAVEX证书初始化异常：" + e.Message + System.Environment.NewLine
                    + "DRALAVEX错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// //获取证书序列号
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                // Loads lazily. If InitSignCer fails, SignCer stays null, the next line throws
                // NullReferenceException, and the catch logs it and returns "".
                if (SignCer == null)
                {
                    InitSignCer();
                }
                return SignCer.SerialNumber;
            }
            catch (Exception e)
            {
                ShowLog("DRALAVEX证书获取单位名称异常：" + e.Message + System.Environment.NewLine
                    + "DRALAVEX错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        ///获取证书单位名称
        /// </summary>
        /// <returns>成功，返回证书单位名称</returns>
        public override string GetCertUnitName()
        {
            // Uses the same lazy load as GetCertSN and returns the certificate's FriendlyName.
            // Failures go to WriteLog at error level, not ShowLog, and yield "".
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                return SignCer.FriendlyName;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "LNNCA证书获取单位名称异常：" + e.Message + System.Environment.NewLine
                    + "LNNCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        ///  获取证书有效期
        /// </summary>
        /// <returns>成功，返回证书结束时间</returns>
        public override string GetCertValidDate()
        {
            // Returns NotAfterSystemTime as the library formats it; no parsing or reformatting
            // happens here. Returns "" when no signing certificate can be loaded.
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
                ShowLog("DRALAVEX证书获取证书有效期异常：" + e.Message + System.Environment.NewLine
                    + "DRALAVEX错误堆栈为：" + e.StackTrace);
                return "";
            }
        }




        /// <summary>
        /// 获取证书信息
        /// </summary>
        /// <param name="WhichDN"></param>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            // Whatever the argument, the result is the Issuer string of the signing certificate,
            // loaded on demand. The argument is not read.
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
                ShowLog("DRALAVEX证书获取证书有效期异常：" + e.Message + System.Environment.NewLine
                    + "DRALAVEX错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        ///证书公钥 
        /// </summary>
        /// <returns>成功，返回证书公钥  ;失败，返回空</returns>
        public override string GetCertConext()
        {
            // Returns the signing certificate's Content property. DataVerify takes this same
            // string back as its strCer argument and builds a certificate from it with
            // CreateCertificateBase64.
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
                ShowLog("DRALAVEX证书获取签名证书公钥异常：" + e.Message + System.Environment.NewLine
                    + "DRALAVEX错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// sha1或sm3签名
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nDigest"></param>
        /// <returns></returns>
        public override string SignData(string strData, short nDigest)
        {
            // Produces the signature with PKCS1String on the signing certificate, so the key
            // device does the private-key work. A failure logs the data that was being signed and
            // returns "".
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
                ShowLog("DRALAVEX签名异常：" + e.Message + System.Environment.NewLine
                    + "DRALAVEX错误堆栈为：" + e.StackTrace + "验签原文：" + strData);
                return "";
            }
        }
        /// <summary>
        /// 验签
        /// </summary>
        /// <param name="strOrgData">待验证原文：实际原文数据，区分大小写，中间不能多空字符和空格</param>
        /// <param name="strCer">认证证书；</param>
        /// <param name="StrDs">签名值；</param>
        /// <param name="nDigest">摘要算法（1sha1或2sm3摘要算法)</param>
        /// <returns></returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress,
            short intPort, short intSerVerify)
        {//验签
            // Needs no key and no prior CAInit, since it only builds a certificate from the
            // supplied base64 string. That is why it creates certX itself when it is null.
            try
            {
                if (certX == null)
                {
                    certX = new EpCertToolLib.CertificateCollectionXClass();
                }
                EpCertToolLib.CertificateX verifyCer = certX.CreateCertificateBase64(strCer);
                // The library reports success as 0, and the method maps it to the string "1". For
                // example, PKCS1Verify returning 0 gives "1", while returning 1 or throwing gives
                // "0". The catch logs the data, certificate and signature.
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
                ShowLog("DRALAVEX验签异常：" + e.Message + System.Environment.NewLine
                    + "DRALAVEX错误堆栈为：" + e.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥："
                    + strCer + "验签签名值：" + StrDs);
                return "0";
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
            // Does no work and always reports "0", the same value DataVerify uses for a failed
            // check.
            return "0";
        }
        /// <summary>
        /// 获取加密证书，返回base64格式证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            // Loads EncCer lazily and returns its Content. If no encryption certificate is found,
            // the null dereference is caught and "" is returned.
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
                ShowLog("DRALAVEX证书获取加密证书公钥异常：" + e.Message + System.Environment.NewLine
                    + "DRALAVEX错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        ///指定证书公钥加密 
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCertPath"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string result;
            // An existing file at strCertPath selects encryption with a certificate stored on
            // disk. Any other path, including null or empty, uses the encryption certificate on
            // the key.
            if (File.Exists(strCertPath))
            {
                try
                {
                    ShowLog("\tDRALAVEX使用软证书加密");
                    // Strips the PEM armour and every line break to leave the bare base64 body.
                    // For example, a three-line file of BEGIN line, body and END line becomes just
                    // the body. certX must already exist, otherwise the call below throws and the
                    // result is "".
                    string cer = File.ReadAllText(strCertPath);
                    cer = cer.Replace(@"-----BEGIN CERTIFICATE-----", "").Replace(@"-----END CERTIFICATE-----", "").Replace("\r\n", "");
                    cer = cer.Replace("\r", "");
                    cer = cer.Replace("\n", ""); EpCertToolLib.CertificateX fileCer = certX.CreateCertificateBase64(cer);
                    result = fileCer.PublicEncrypt(strData);
                }
                catch (Exception e)
                {
                    ShowLog("DRALAVEX证书公钥加密异常：" + e.Message + System.Environment.NewLine
                        + "DRALAVEX错误堆栈为：" + e.StackTrace);
                    result = "";
                }
            }
            else
            {
                try
                {
                    ShowLog("\tDRALAVEX使用CA锁加密");
                    // Reloads the encryption certificate on every call, not only when EncCer is
                    // null. With several matching certificates this can show the selection dialog
                    // each time.
                    InitEncCer();
                    result = EncCer.PublicEncrypt(strData);
                }
                catch (Exception e)
                {
                    ShowLog("DRALAVEX读Key加密异常：" + e.Message + System.Environment.NewLine
                        + "DRALAVEX错误堆栈为：" + e.StackTrace);
                    result = "";
                }
            }
            return result;
        }
        /// <summary>
        /// 公钥私钥加解密
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Like the key branch of GetEncryptSK, it reloads EncCer first. PrivateDecrypt
                // uses the key device, and any failure is logged and turned into "".
                InitEncCer();
                return EncCer.PrivateDecrypt(strData);
            }
            catch (Exception e)
            {
                ShowLog("DRALAVEX数据解密异常：" + e.Message + System.Environment.NewLine
                    + "DRALAVEX错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取客户端的js
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // Builds browser JavaScript that mirrors the server-side certificate logic. It relies
            // on objects with the ids emitted by EpClientObj, and on $$, ThrowEx and EpCaObj,
            // which the script uses but does not define.
            StringBuilder stb = new StringBuilder();
            string Issuer = GetIssuer();
            // Reads the JLEPHTLicenseKey setting and falls back to a built-in value. The value is
            // spliced into the script unescaped, so a single quote in it would break the generated
            // code.
            string strLicensekey = System.Configuration.ConfigurationManager.AppSettings["JLEPHTLicenseKey"];
            if (string.IsNullOrEmpty(strLicensekey))
            {
                strLicensekey = @"LICENSE_KEY_PLACEHOLDER";
            }
            string url = "";
            // Without an HTTP context, such as when called outside a web request, url stays empty
            // and GetPIN opens a dialog with no page. The millisecond query value varies the
            // address between requests.
            if (System.Web.HttpContext.Current != null)
            {

                url = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id=" + System.DateTime.Now.Millisecond.ToString() + "&Title=输入口令&Info=请输入设备的用户口令:";
            }
            // Initialisation XML handed to JITComVCTKEx.Initialize by DecryptByAX; it lists the
            // SKF libraries to load and their hash settings.
            stb.AppendLine("var InitParam = '<?xml version=\"1.0\" encoding=\"utf-8\"?><authinfo><liblist><lib type=\"SKF\" version=\"1.1\" dllname=\"QU5YSU5Dc3AxMV8zMDAwR01BLmRsbA==\" ><algid val=\"SHA1\" sm2_hashalg=\"sm3\"/></lib><lib type=\"SKF\" version=\"1.1\" dllname=\"QU5YSU5Dc3AxMV8zMDAwR00uZGxs\" ><algid val=\"SHA1\" sm2_hashalg=\"sm3\"/></lib><lib type=\"SKF\" version=\"1.1\" dllname=\"bXRva2VuX2dtMzAwMF9wY3NjLmRsbA==\" ><algid val=\"SHA1\" sm2_hashalg=\"sm3\"/></lib></liblist></authinfo>';");
            // Page-wide state shared by the functions below: the chosen certificates, the cached
            // PIN and the serial number it belongs to.
            stb.AppendLine("var SignCer=null; var EncCer=null;var Encrycrtx='';var strCertSN = '';var PIN = '';var CertSN='';var EncCer1=null;");

            // Base64 decoder written out in the script. It returns '' when the input length is not
            // a multiple of 4 or contains a character outside the base64 alphabet, and
            // DecryptByCFCA treats that '' as failure.
            stb.AppendLine("function decode64(input){ var keyStr = \"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=\"; var output = ''; var chr1, chr2, chr3 = ''; var enc1, enc2, enc3, enc4 = ''; var i = 0; if (input.length % 4 != 0) { return ''; } var base64test = /[^A-Za-z0-9\\+\\/\\=]/g; if (base64test.exec(input)) { return '';} do { enc1 = keyStr.indexOf(input.charAt(i++)); enc2 = keyStr.indexOf(input.charAt(i++)); enc3 = keyStr.indexOf(input.charAt(i++)); enc4 = keyStr.indexOf(input.charAt(i++)); chr1 = (enc1 << 2) | (enc2 >> 4); chr2 = ((enc2 & 15) << 4) | (enc3 >> 2); chr3 = ((enc3 & 3) << 6) | enc4;  output = output + String.fromCharCode(chr1);  if (enc3 != 64) { output += String.fromCharCode(chr2); } if (enc4 != 64) { output += String.fromCharCode(chr3); } chr1 = chr2 = chr3 = '';enc1 = enc2 = enc3 = enc4 = ''; } while (i < input.length); return output;}");


            // Client copy of InitSignCer. Unlike the server version, a Load count of 0 also goes
            // to the selection dialog. Quiet is set only when a certificate came back.
            stb.AppendLine("function InitSignCer(){ try{ $$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; $$('CertificateCollectionX').CF_KeyUsage = '32';$$('CertificateCollectionX').CF_Issuer_Contains = '" + Issuer + "';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);} else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}if(SignCer!=null)SignCer.Quiet = 1;}catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
            // Client copy of InitEncCer with key-usage '16'. It shares the CertificateCollectionX
            // object with InitSignCer, so the two are run one after the other.
            stb.AppendLine("function InitEncCer(){ try{ $$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; $$('CertificateCollectionX').CF_KeyUsage = '16';$$('CertificateCollectionX').CF_Issuer_Contains = '" + Issuer + "';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{ EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}if(EncCer!=null)EncCer.Quiet = 1;}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");
            // Loads the signing certificate first and the encryption certificate second. The
            // property readers below assume this ran, otherwise SignCer or EncCer is null and
            // ThrowEx reports the error.
            stb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ InitSignCer(); InitEncCer(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // Each reader from here on copies one certificate or device property into a page
            // field, whose id is '[PID]' followed by a suffix, and also returns the value.
            stb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ var rtn = SignCer.SerialNumber;$$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            stb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ var cn = SignCer.FriendlyName; $$('[PID]CN').value=cn; return cn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            stb.AppendLine("EpCaObj.prototype.SignCert = function () { try{ var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            stb.AppendLine("EpCaObj.prototype.EncCert = function () { try{ var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            stb.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn = $$('DeviceAx').Alvorio_GetDevSN(0); $$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            stb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            stb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // The license value is split on '|' into two parts. An empty or 'null' first part
            // reads image data in mode 0. Otherwise an empty second part goes through the CFAx
            // control, and only when both are set is mode 3 used. For example, 'abc|' gives
            // xs='abc' and dj='', so CFAx is used.
            stb.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var rtn = '';var licensekey = '" + strLicensekey + "';var xs =licensekey.split('|')[0]; var dj =licensekey.split('|')[1]; if(xs=='null'|| xs=='') {rtn = $$('EpAx').ReadImgData(0,licensekey);$$('[PID]QZ').value=rtn; return rtn;}if(dj=='null'|| dj==''){$$('CFAx').XSAddAboutLicense(xs);  rtn= $$('CFAx').ReadSealInfo();$$('[PID]QZ').value=rtn; return rtn;} var rtn = $$('EpAx').ReadImgData(3,licensekey); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            stb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ $$('[PID]OrgData').value=OrgData; var rtn = SignCer.PKCS1String(OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Returns false at once when the certificate or signature is empty, or when no
            // certificate object can be built. Success is PKCS1Verify returning 0, the same rule
            // DataVerify applies on the server.
            stb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ if(SingCerInfo==''||SinInfo=='') return false;var VerCer = $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo);if(VerCer == null) return false; return VerCer.PKCS1Verify(SinInfo, OrgData)== 0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
            stb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ InitEncCer(); return EncCer.PublicEncrypt(OrgData); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            // Tries up to three decryptors in order: the encryption certificate's PrivateDecrypt,
            // then DecryptByCFCA, then DecryptByAX. Before the last step the cached PIN is cleared
            // if the encryption certificate's serial differs from the one the PIN was stored for.
            stb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData){try{ if (JiaMiData == '')return '';InitEncCer(); CertSN = EncCer.SerialNumber;var rtn = EncCer.PrivateDecrypt(JiaMiData);if(rtn=='')rtn = DecryptByCFCA(JiaMiData);if(rtn==''){ if(strCertSN=='')strCertSN=CertSN; if(strCertSN!=CertSN){PIN='';strCertSN=CertSN;}rtn = DecryptByAX(JiaMiData);}return rtn; }catch(ex) { ThrowEx('解密过程出现异常');}}");
            stb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(28, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            stb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return SignCer.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // Gets a PIN first; without one it finalises the control and returns ''. It then
            // initialises the control with InitParam, selects a certificate by the fixed issuer
            // DN, and decrypts the envelope. A nonzero error code yields ''.
            stb.AppendLine("function DecryptByAX(JiaMiData){try{ if(!GetPIN()) {IsFinalize = false;$$('JITComVCTKEx').Finalize();return '';}$$('JITComVCTKEx').Initialize(InitParam);InitFlag=true;$$('JITComVCTKEx').SetCertChooseType(1);$$('JITComVCTKEx').SetCert('SC', '', '', '', 'CN=AnXin SM2 CA,O=AnXin CA,C=CN', '');$$('JITComVCTKEx').SetPinCode(PIN);$$('JITComVCTKEx').SetSeekFlag(1);$$('JITComVCTKEx').DecryptEnvelop(JiaMiData);if($$('JITComVCTKEx').GetErrorCode()!=0){return '';}else{rtn = $$('JITComVCTKEx').getData();return rtn;}}catch(ex){ThrowEx('解密过程出现异常，错误码:'+ex.description)}}");
            // Shows the password page only when no PIN is cached. A CheckUserPin result of 1
            // stores the PIN for later calls; any other result clears it and finalises the
            // decryption control.
            stb.AppendLine("function GetPIN(){if(PIN ==''){var password =window.showModalDialog('" + url + "', null, 'dialogHeight:50px;dialogWidth:100px;edge:raised;center:Yes;help:No;unadorned:no;status:no;resizable:no;center:yes');}else password = PIN;var result=$$('iWebOA').CheckUserPin(28, password, '');if(result==1){$$('JITComVCTKEx').SetPinCode(password);PIN=password;return true;}else {PIN='';$$('JITComVCTKEx').Finalize();return false;}}");
            // Input is a '_'-joined list of encrypted chunks. Each chunk is decrypted and then
            // base64-decoded, and the pieces are appended in order. For example, 'A_B' yields
            // dec(A)+dec(B), but if either step gives '' for any chunk the whole result is ''.
            stb.AppendLine("function DecryptByCFCA(JiaMiData){try{if (JiaMiData == '')return '';InitEncCer1();var OrgstrData = new Array(); OrgstrData = JiaMiData.split('_');var rtn = ''; var result = '';for (var i = 0; i< OrgstrData.length; i++){var basertn = EncCer1.PrivateDecrypt(OrgstrData[i]);if (basertn == '')return '';else{rtn = decode64(basertn);if (rtn != '')result += rtn;else return '';}}return result;} catch(ex) { ThrowEx('解密过程出现异常');}}");
            // Like InitEncCer, but it uses the separate CertificateXS object and EncCer1, so the
            // certificate held by the first decryption path is left alone.
            stb.AppendLine("function InitEncCer1(){ try{ $$('CertificateXS').Quiet = 1;$$('CertificateXS').CryptoInterface = 3; $$('CertificateXS').CF_KeyUsage = '16';$$('CertificateXS').CF_Issuer_Contains = '" + Issuer + "';$$('CertificateXS').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('CertificateXS').Load(); if(rtn == 1){ EncCer1 = $$('CertificateXS').GetAt(0);} else{ EncCer1 = $$('CertificateXS').SelectCertificateDialog();}}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");


            return stb;
        }
        /// <summary>
        ///获取客户端的控件 
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            // Emits zero-size ActiveX object tags. Their id attributes are the names the script
            // from EpClientJS looks up through $$, so renaming one here breaks the matching script
            // calls.
            StringBuilder stb = new StringBuilder();
            stb.AppendLine("<object classid='CLSID:CC2C2666-0F13-4B0D-A24C-CD1BD96163EB' width='0' height='0' id='CertificateCollectionX'></object>");
            stb.AppendLine("<object classid='clsid:68210AC9-5DD1-45E1-AAC8-631FCB55456F' width='0' height='0' id='CertificateXS'></object>");
            stb.AppendLine("<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");
            stb.AppendLine("<object classid='clsid:F32F809F-EFD4-4AE2-962F-758F775D9FA3' height='0' width='0' id='EpAx' ></object>");
            stb.AppendLine("<object classid='clsid:F6DC3803-99DF-4B17-B256-65848D61F723' height='0' width='0' id='EpAxHT' ></object>");
            stb.AppendLine("<object classid='clsid:B0EF56AD-D711-412D-BE74-A751595F3633' width='0' height='0' id='JITComVCTKEx' ></object>");
            stb.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='CFAx'  ></object>");
            return stb;
        }
        /// <summary>
        /// 下载客户端控件
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder, so nothing extra is sent to the client.
            return new StringBuilder();
        }

        /// <summary>
        /// 首次生成客户端控件id名称
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            // Returns an empty string as the control id name.
            return "";
        }

        /// <summary>
        /// json里面标识证书类型int
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            // Returns the fixed certificate-type marker "2" as a string.
            return "2";
        }

        /// <summary>
        /// Hosts the ActiveX control in an off-screen Form. BeginInit, adding the control to the
        /// form, then EndInit lets the control create its native instance before CheckUserPin is
        /// called.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            AxDocEdit uOAD = null;
            Form form = null;
            try
            {
                uOAD = new AxIWEBOALib.AxDocEdit();
                uOAD.BeginInit();
                form = new System.Windows.Forms.Form();
                form.Controls.Add(uOAD);
                uOAD.EndInit();

                // Passes the control's result straight through, so 1 and every other code come
                // back unchanged. An exception during creation or the call returns 2 instead.
                int isRight = uOAD.CheckUserPin(100, strPwd, "");
                if (isRight == 1)
                {
                    return 1;
                }
                else
                {
                    return isRight;
                }
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "DRALAVEX驱动获取硬件介质号异常：" + e.Message + System.Environment.NewLine
                    + "DRALAVEX错误堆栈为：" + e.StackTrace);
                return 2;
            }
            finally
            {
                // Closes the form and disposes the control whether or not the check succeeded, so
                // each call releases the COM control it created.
                if (form != null)
                {
                    form.Close();
                }
                if (uOAD != null)
                {
                    uOAD.Dispose();
                }
            }
        }

        /// <summary>
        ///获取硬件介质号 
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            // Creates a new device-library COM object on each call and returns serial slot 0 as
            // text. Any failure is logged at error level and gives "".
            try
            {
                HSICCERTXLib.CertXClass certx = new HSICCERTXLib.CertXClass();
                return certx.Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "DRALAVEX驱动获取硬件介质号异常：" + e.Message + System.Environment.NewLine
                    + "DRALAVEX错误堆栈为：" + e.StackTrace);
                return "";
            }
            finally
            {
            }
        }

        /// <summary>
        ///获取硬件介质号 
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNumWithLic(string lic)
        {
            // Same steps as GetDeviceNum. The lic argument is not passed to the device call.
            try
            {
                HSICCERTXLib.CertXClass certx = new HSICCERTXLib.CertXClass();
                return certx.Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "DRALAVEX驱动获取硬件介质号异常：" + e.Message + System.Environment.NewLine
                    + "DRALAVEX错误堆栈为：" + e.StackTrace);
                return "";
            }
            finally
            {
            }
        }

        /// <summary>
        /// Returns the constant 1.
        /// </summary>
        public override int GetCerType()
        {
            //返回类型为单标识类型
            return 1;
        }

        /// <summary>
        /// Always returns false.
        /// </summary>
        public override bool NeedRootCheck()
        {
            return false;
        }

        /// <summary>
        /// Returns a new dictionary on each call holding three fixed base64 strings, keyed by
        /// Chinese labels: data, certificate and signature value. They are in the form DataVerify
        /// accepts as strOrgData, strCer and StrDs.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> infos = new Dictionary<string, string>();
            string base64 = "";
            string base64Org = "MQ==";
            base64 = "MIIEJDCCAwygAwIBAgIFEYZ2RWAwDQYJKoZIhvcNAQEFBQAwITELMAkGA1UEBhMCQ04xEjAQBgNVBAoTCUNGQ0EgT0NBMTAeFw0xODA3MTkwODMyNTdaFw0yMTExMTkwODMyNTdaMIGPMQswCQYDVQQGEwJjbjESMBAGA1UEChMJQ0ZDQSBPQ0ExMRQwEgYDVQQLEwtzaGFyZXN1bnNtMjEbMBkGA1UECxMSQnVzaW5lc3MgQ3VzdG9tZXJzMTkwNwYDVQQDDDAwNDFAWjExMTExMTExMTExMTExMTExMUDmtYvor5XljZXkvY3kuIBAMDAwMDAwMDgwggEiMA0GCSqGSIb3DQEBAQUAA4IBDwAwggEKAoIBAQDVwH+nhd5zpo0RBBjkctiRuK5wmPkXEPbzmF8h+IhKzsCZvNgWZGGw9haO2vaaoulRwxyGi/ZE17qgWVtUh+Js3/b/sIO7ja8ysaw15cocCD1M3Oe9gj2VvZISRnkt+q13vBqNqz2z9fGJxvojfmRMGWf8EKYVmMSt04qoxCByHsO2jXpcIzvEr61TvlDZ4mJo0mCQtSt7sjFkE9/8SYoE8qpJqhvPGiH7CiGPhA5jdb+6sVZ57gGG6S7SOh+10+/UJ06CSnxdxgji0hSHEL6O6YEyAEaZUPt1aa2IwwTjiKnKNXWEwWMri3hlzSnv6EUqQH6gJ4E275HXP/XhnZunAgMBAAGjgfMwgfAwHwYDVR0jBBgwFoAU0dvpiILl3RqPTKoAjL588qsb9tkwSAYDVR0gBEEwPzA9BghggRyG7yoBATAxMC8GCCsGAQUFBwIBFiNodHRwOi8vd3d3LmNmY2EuY29tLmNuL3VzL3VzLTE0Lmh0bTA4BgNVHR8EMTAvMC2gK6AphidodHRwOi8vY3JsLmNmY2EuY29tLmNuL1JTQS9jcmwxNjA1Ny5jcmwwCwYDVR0PBAQDAgPIMB0GA1UdDgQWBBQlMUh7DPLJfn65buezp5t1M2QlcjAdBgNVHSUEFjAUBggrBgEFBQcDAgYIKwYBBQUHAwQwDQYJKoZIhvcNAQEFBQADggEBAE1RfbuUADRz2dz3U19f3Pu38lvDKl3t0oQ82OUnHGVdPbLCeuKtxkf+FXuXMIHiZCJiizspoFy4OCH+tbnT6eKXnQJKluGguvSgqXZa+UK1yjCczz+6n6OeHfR335SVpIRlZxs0Bl7egTT3aobk4ZortZPi+dS/NQu1R4a091BRF/7EjLht0ygLVmu8Sw3T/ajJad4hIRUsdIBiK2/jc01HXd7D6aM9UTFdxdsedWqs02F4FVYIaQYJFSDNa+CjXgbv6bnyJBq6Om3dw1nBBKRUvcOfd6wIp6fRWcwvKGEHdSBxe0TKS6A9EGiKWujfvx7lmf7A088W+sADFw0bpxc=";


            string signBase64 = "OGFSqp25v3zqXc0uR8I/Sb0eMhBheihHN59nubGxC3+WTPlPcBAhwrFm6h66bd2C+zv/obRIxlt6wnmu6ZRI+CGFKaE59O4MJQZqlhudqCYdh1ZmAHATv1kd7DZGvsMP/eoDx883EI56+AHO7qkKMkA+89D0dthT4jnfO80FEh77/FMnRCoZvzjYTXPogDVykkPCiXP46V6+IXvPbQx71YsC4+q0yy70zEseaG0hnrtzKbMIRVFVSpGkm7eWOyxtup9rNCUWE8/CyW/+UOcquF0ndxuk2/EywrXyr43El0BG2N6SGUtcZGZZSOK6bE8c/yzcn5ILhn+/PriixZWiqw==";
            infos.Add("数据原文", base64Org);
            infos.Add("数据公钥", base64);
            infos.Add("数据签名值", signBase64);
            return infos;
        }
    }
}
