/*
 * Adapts a USB-key certificate library to the CommonCA driver contract. It loads a signing
 * certificate and an encryption certificate from one shared CertificateCollectionX, then uses them
 * to read the serial number, name and validity, to sign, verify, encrypt with a public key and
 * decrypt with the private key. CAInit must run first because it creates that collection.
 * InitSignCer and InitEncCer both reconfigure the same collection before loading, so each call
 * overwrites the other's filter settings and refreshes SignCer or EncCer. Most operations catch
 * every exception, log it and return "" or 0. The class also emits browser-side object tags and
 * JavaScript that repeat the same certificate lookups on the client.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.ComponentModel;
using EpCertToolLib;

namespace NorvoBex.BRATAVIK
{
    class BRATAVIKImp : CommonCA
    {
        /// <summary>
        /// Signing certificate. InitSignCer fills it; read-only accessors load it lazily when it is
        /// still null.
        /// </summary>
        EpCertToolLib.CertificateX SignCer = null;
        /// <summary>
        /// Encryption certificate. InitEncCer fills it; GetCertEncrypt loads it lazily, while the
        /// encrypt and decrypt paths reload it on every call.
        /// </summary>
        EpCertToolLib.CertificateX EncCer = null;
        /// <summary>
        /// Shared collection used for both certificate lookups and for parsing base64 certificates.
        /// It is null until CAInit runs and null again after CAClose.
        /// </summary>
        CertificateCollectionX certX = null;
        /// <summary>
        /// Two empty entries. GetProgID hands out this same array instance, so a caller that writes
        /// into it changes what later callers receive.
        /// </summary>
        private string[] ProgIDS = new string[] { "", "" };
        /// <summary>
        /// 返回该驱动对象适配类型
        /// </summary>
        public override int CAType()
        {
            // Fixed adapter type code reported to the host; it does not depend on the CAType
            // argument that CAInit receives.
            return 296;
        }
        /// <summary>
        /// CA驱动初始化
        /// </summary>
        /// <param name="CAType">CA类型</param>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            try
            {
                // Only the collection is created here. No certificate is read from the key until
                // CertInit or one of the lazy accessors runs.
                certX = new CertificateCollectionX();
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("ZJEPCA驱动初始化异常：" + ex.Message + Environment.NewLine + "ZJEPCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 获取ProgID列表
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            // Returns the field itself rather than a copy.
            return ProgIDS;
        }
        /// <summary>
        /// 释放CA资源
        /// </summary>
        public override void CAClose()
        {
            // Dropping the collection means any later InitSignCer or InitEncCer call hits a
            // NullReferenceException, which their catch turns into false, until CAInit runs again.
            // DataVerify is the one method that recreates the collection on its own.
            certX = null;
            SignCer = null;
            EncCer = null;
        }
        /// <summary>
        /// 获取有效性返回可用的颁发者
        /// </summary>
        /// <returns></returns>
        public override string GetIssuer()
        {
            // The value is matched as a substring of the certificate issuer (CF_Issuer_Contains)
            // by both the server-side and the generated client-side lookups.
            string Issuer = System.Configuration.ConfigurationManager.AppSettings["BRATAVIKIssuer"];
            if (string.IsNullOrEmpty(Issuer))
            {

                // Used whenever the app setting is missing or empty, so the issuer filter is never
                // empty.
                Issuer = "C=CN,CN=EPCA,O=Alvorio,OU=Alvorio";
            }
            return Issuer;
        }
        /// <summary>
        /// 获取签名证书
        /// </summary>
        public bool InitSignCer()
        {
            try
            {
                // These filter properties stay on the shared collection after this method returns.
                // InitEncCer overwrites the key-usage value, so only the settings of the latest
                // call apply to the next Load.
                certX.Quiet = 1;
                certX.CryptoInterface = 3;
                certX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
                // Key-usage filter value used for the signing lookup; InitEncCer uses 16 instead.
                certX.CF_KeyUsage = 32;
                certX.CF_Issuer_Contains = GetIssuer();

                // Load's return value picks the branch: 0 means nothing usable, 1 means take the
                // single entry, and any other value shows the selection dialog.
                int nRct = certX.Load();
                if (nRct == 0)
                {
                    return false;
                }
                else if (nRct == 1)
                {
                    SignCer = certX.GetAt(0);
                    SignCer.Quiet = 1;
                    return true;
                }
                else
                {
                    // If the dialog yields null, the Quiet assignment below throws, and the catch
                    // reports false while SignCer is already null.
                    SignCer = certX.SelectCertificateDialog();
                    SignCer.Quiet = 1;
                    return true;
                }
            }
            catch (Exception ex)
            {
                // The exception is swallowed without logging, so callers only see false.
                return false;
            }
        }
        /// <summary>
        /// 获取加密证书
        /// </summary>
        public bool InitEncCer()
        {
            try
            {
                // Same sequence as InitSignCer except for the key-usage value. Calling it replaces
                // the signing filter on the shared collection.
                certX.Quiet = 1;
                certX.CryptoInterface = 3;
                certX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
                certX.CF_KeyUsage = 16;
                certX.CF_Issuer_Contains = GetIssuer();
                int nRct = certX.Load();
                if (nRct == 0)
                {
                    return false;
                }
                else if (nRct == 1)
                {
                    EncCer = certX.GetAt(0);
                    EncCer.Quiet = 1;
                    return true;
                }
                else
                {
                    // A null selection makes the next line throw, which the catch turns into
                    // false.
                    EncCer = certX.SelectCertificateDialog();
                    EncCer.Quiet = 1;
                    return true;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// CA证书初始化
        /// </summary>
        /// <param name="CertType">指定证书版本</param>
        /// <param name="szSignCert">指定证书SN</param>
        /// <param name="szEncCert">指定证书SN</param>
        /// <returns></returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // The && short-circuits, so the encryption certificate is only loaded when the
                // signing certificate was found. Either failure yields 0.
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
                ShowLog("ZJEPCA证书初始化异常：" + ex.Message + Environment.NewLine + "ZJEPCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 获取证书序列号
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                // Lazy load: the certificate is only read from the key on first use. If
                // InitSignCer fails, SignCer stays null and the property access throws, which the
                // catch turns into "".
                if (SignCer == null)
                {
                    InitSignCer();
                }
                return SignCer.SerialNumber;
            }
            catch (Exception ex)
            {
                ShowLog("ZJEPCA证书获取证书序列号异常：" + ex.Message + Environment.NewLine + "ZJEPCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书单位名称
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // FriendlyName of the signing certificate is what this adapter reports as the unit
                // name.
                return SignCer.FriendlyName;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "ZJEPCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "ZJEPCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书有效期截至日期
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // Returned in whatever string format the library's NotAfterSystemTime produces; it
                // is not reformatted here.
                return SignCer.NotAfterSystemTime;
            }
            catch (Exception ex)
            {
                ShowLog("ZJEPCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "ZJEPCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书DN
        /// </summary>
        /// <param name="WhichDN">证书标识：Subject、Issuer</param>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // Reads the Issuer of the signing certificate, loading the certificate first if
                // needed.
                return SignCer.Issuer;
            }
            catch (Exception ex)
            {
                ShowLog("ZJEPCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "ZJEPCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取签名证书公钥
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                // Unlike the lazy accessors above, this always reloads, so when several
                // certificates match, the selection dialog can appear on every call.
                InitSignCer();
                return SignCer.Content;
            }
            catch (Exception ex)
            {
                ShowLog("ZJEPCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "ZJEPCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 签名操作
        /// </summary>
        /// <param name="strData">原文</param>
        /// <param name="nDigest">摘要算法</param>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // Reloads the signing certificate before each signature, so a different key
                // inserted since the last call is picked up. PKCS1String signs the text as given;
                // nDigest is not passed on.
                InitSignCer();
                return SignCer.PKCS1String(strData);
            }
            catch (Exception ex)
            {
                ShowLog("ZJEPCA签名异常：" + ex.Message + Environment.NewLine + "ZJEPCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strData);
                return "";
            }
        }
        /// <summary>
        /// 验签操作
        /// </summary>
        /// <param name="strOrgData">验签原文拼接（sn+encodedData+encodedSign）</param>
        /// <param name="strCer">验签用参数1：证书</param>
        /// <param name="StrDs">验签用参数2：签名值</param>
        /// <param name="nDigest">摘要算法</param>
        /// <param name="strAddress">验证服务Ip</param>
        /// <param name="intPort">验证服务Port</param>
        /// <param name="intSerVerify">验证服务</param>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                if (certX == null)
                {
                    // Lets verification work without CAInit, since it only needs the collection to
                    // parse the certificate, not a key.
                    certX = new CertificateCollectionX();
                }
                // strCer is the base64 certificate body. A malformed value makes this call or the
                // next one throw, and the catch returns "0".
                EpCertToolLib.CertificateX verifyCer = certX.CreateCertificateBase64(strCer);
                // The library's result is compared as text. A library result of 0 maps to the
                // driver's "1" (valid); any other result maps to "0". For example, PKCS1Verify
                // returning 0 makes this method return "1".
                if ((verifyCer.PKCS1Verify(StrDs, strOrgData)).ToString() == "0")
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
                ShowLog("ZJEPCA验签异常：" + ex.Message + Environment.NewLine + "ZJEPCA错误堆栈为：" + ex.StackTrace
                    + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }
        /// <summary>
        /// demo请勿修改，服务器端验签功能
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // Constant "0", so server-side verification always reports not valid; the parameters
            // are not read.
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
                // Lazy like the signing accessors: an already loaded encryption certificate is
                // reused without touching the key.
                if (EncCer == null)
                {
                    InitEncCer();
                }
                return EncCer.Content;
            }
            catch (Exception ex)
            {
                ShowLog("ZJEPCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "ZJEPCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 生成随机对称密钥并加密
        /// </summary>
        /// <param name="strData">加密原文，通常传入生成的随机对称密钥</param>
        /// <param name="strCertPath">加密证书文件路径，为空时则使用CA锁</param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string SKValue;
            // File.Exists returns false for null, empty or missing paths, so those all take the
            // key branch below.
            if (File.Exists(strCertPath))
            {
                try
                {
                    ShowLog("\tZJEPCA使用软证书加密");
                    // Converts a PEM file to the bare base64 body the library expects. For
                    // example, "-----BEGIN CERTIFICATE-----\r\nABC\r\nDEF\r\n-----END
                    // CERTIFICATE-----" becomes "ABCDEF" once the markers and CRLF pairs are
                    // removed.
                    string fileRealCert = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                    // Strips lone CR and LF characters left by files that do not use CRLF line
                    // endings.
                    fileRealCert = fileRealCert.Replace("\r", "");
                    fileRealCert = fileRealCert.Replace("\n", "");

                    // Uses the shared collection only as a parser. If CAInit has not run, certX is
                    // null and the resulting exception leads to "".
                    EpCertToolLib.CertificateX fileCer = certX.CreateCertificateBase64(fileRealCert);
                    SKValue = fileCer.PublicEncrypt(strData);
                }
                catch (Exception ex)
                {
                    ShowLog("ZJEPCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "ZJEPCA错误堆栈为：" + ex.StackTrace);
                    SKValue = "";
                }
            }
            else
            {
                try
                {
                    ShowLog("\tZJEPCA使用CA锁加密");
                    // InitEncCer's result is ignored. If it fails, EncCer keeps any earlier
                    // certificate, or is null, in which case the next line throws and "" is
                    // returned.
                    InitEncCer();
                    SKValue = EncCer.PublicEncrypt(strData);
                }
                catch (Exception ex)
                {
                    ShowLog("ZJEPCA读Key加密异常：" + ex.Message + Environment.NewLine + "ZJEPCA错误堆栈为：" + ex.StackTrace);
                    SKValue = "";
                }
            }
            // Either the encrypted value or "" after a logged failure; callers cannot tell which
            // branch produced an empty result.
            return SKValue;

        }
        /// <summary>
        /// 使用CA密钥解密对称密钥
        /// </summary>
        /// <param name="strData">编码后的保护对称密钥</param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Always reloads before decrypting, so the private key used is whichever
                // encryption certificate the latest lookup selected.
                InitEncCer();
                return EncCer.PrivateDecrypt(strData);
            }
            catch (Exception ex)
            {
                ShowLog("ZJEPCA数据解密异常：" + ex.Message + Environment.NewLine + "ZJEPCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 返回JS脚本函数，前台接控件初始化
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            StringBuilder js = new StringBuilder();
            // The issuer is spliced into single-quoted JavaScript string literals in both init
            // functions below, so client and server filter on the same value.
            string CAIssuer = GetIssuer();
            // Page-level script globals shared by all generated functions. SignCer and EncCer
            // start null until InitClientCert runs.
            js.AppendLine(@"var SignCer=null; var EncCer=null;var Encrycrtx='';var OldEncCer=null;");
            // Base64 decoder that returns '' when the length is not a multiple of 4 or any
            // character is outside the alphabet. Each group of four characters yields three
            // characters; '=' (index 64) in the third or fourth position suppresses the second or
            // third character.
            js.AppendLine(@"function decode64(input){ var keyStr = ""ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/="";
                    var output = '';var chr1, chr2, chr3 = '';var enc1, enc2, enc3, enc4 = '';var i = 0;
                    if (input.length % 4 != 0) { return '';}
                    var base64test = /[^A-Za-z0-9\+\/\=]/g;
                    if (base64test.exec(input)) { return '';}
                    do { enc1 = keyStr.indexOf(input.charAt(i++));enc2 = keyStr.indexOf(input.charAt(i++));enc3 = keyStr.indexOf(input.charAt(i++));enc4 = keyStr.indexOf(input.charAt(i++));
                    chr1 = (enc1 << 2) | (enc2 >> 4); chr2 = ((enc2 & 15) << 4) | (enc3 >> 2); chr3 = ((enc3 & 3) << 6) | enc4;
                    output = output + String.fromCharCode(chr1);
                    if (enc3 != 64) { output += String.fromCharCode(chr2); }if (enc4 != 64) { output += String.fromCharCode(chr3); }chr1 = chr2 = chr3 = '';enc1 = enc2 = enc3 = enc4 = ''; } while (i < input.length);return output;}");


            // Client copy of InitSignCer using the object id emitted by EpClientObj. Here a Load
            // result of 1 takes the first entry and every other result, including 0, opens the
            // selection dialog.
            js.AppendLine(@"function InitSignCer(){ try{ $$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3;
                                             $$('CertificateCollectionX').CF_KeyUsage = '" + 32 + @"';$$('CertificateCollectionX').CF_Issuer_Contains = '" + CAIssuer
                              + @"';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll';
                                         var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);
                                      } else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}if(SignCer!=null)SignCer.Quiet = 1;}catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");


            // Client copy of InitEncCer, differing only in the key-usage value and the global it
            // assigns. Like the signing version, it resets the shared object's filters.
            js.AppendLine(@"function InitEncCer(){ try{ $$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3;
                                            $$('CertificateCollectionX').CF_KeyUsage = '" + 16 + @"';$$('CertificateCollectionX').CF_Issuer_Contains = '" + CAIssuer
                              + @"';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll';
                                         var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);
                                      } else{ EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}if(EncCer!=null)EncCer.Quiet = 1;}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");


            ////获取证书
            js.AppendLine(@"EpCaObj.prototype.InitClientCert = function () {
                        try{
                           InitSignCer();
                           InitEncCer();
                           return true;
                        }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");

            ////获取签名证书的序列号
            js.AppendLine(@"EpCaObj.prototype.ClientSignCertSN = function () {
                        try{var rtn = SignCer.SerialNumber;  $$('[PID]SN').value=rtn; return rtn;
                        }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");

            ////获取签名证书使用者信息
            js.AppendLine(@"EpCaObj.prototype.ClientSignCertCN = function () {
                        try{
                            var cn = SignCer.FriendlyName;$$('[PID]CN').value=cn;
                            return cn;
                        }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            ////获取签名证书
            js.AppendLine(@"EpCaObj.prototype.SignCert = function () {
                        try{
                           var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn;return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            ////获取加密证书
            js.AppendLine(@"EpCaObj.prototype.EncCert = function () {
                        try{var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn;
                        }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            ////获取设备编号或设备SN
            js.AppendLine(@"EpCaObj.prototype.DeviceNum = function () {
                        try{var rtn = $$('DeviceAx').Alvorio_GetDevSN(0); $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            ////获取使用者密钥标识符证书所有者密钥的唯一标识符
            js.AppendLine(@"EpCaObj.prototype.CertSubjectKeyID = function () {
                        try{var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            ////获取有效期信息
            js.AppendLine(@"EpCaObj.prototype.CertYouXiaoQi = function () {
                        try{var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            ////获取指定签章信息
            js.AppendLine(@"EpCaObj.prototype.QianZhangInfo = function (xh) {
                        try{
                            $$('[PID]QZ').value='';
						    return rtn;
                        }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            ////数据签名
            js.AppendLine(@"EpCaObj.prototype.SignData = function (OrgData) {try{
                        $$('[PID]OrgData').value=OrgData; var rtn = SignCer.PKCS1String(OrgData);$$('[PID]DS').value=rtn;
                        return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            ////数据验签
            js.AppendLine(@"EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {
                    try{
                        if(SingCerInfo==''||SinInfo=='') return false;
                        var VerCer = $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo);if(VerCer == null) return false;
                        return VerCer.PKCS1Verify(SinInfo, OrgData)== 0;
                    }catch(ex){ThrowEx('数据验签出现异常!');}}");
            //数据加密
            js.AppendLine(@"EpCaObj.prototype.Encrypt = function (OrgData) {try{InitEncCer();return EncCer.PublicEncrypt(OrgData);
                    } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");

            //数据解密
            js.AppendLine(@"EpCaObj.prototype.Decrypt = function (JiaMiData){try{if (JiaMiData == '')return '';
                        InitEncCer();	var rtn = EncCer.PrivateDecrypt(JiaMiData);
                        if(rtn ==''||rtn == null){rtn = Decrypt1(JiaMiData);}
                        return rtn;    }catch(ex) { ThrowEx('解密过程出现异常');}}");

            ////设备密码
            js.AppendLine(@"EpCaObj.prototype.CheckPin = function (pwd) {
                    try{
                        return $$('iWebOA').CheckUserPin(28, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            ////获取证书颁发者
            js.AppendLine(@"EpCaObj.prototype.Bfjg = function () {
                        try{
                           return SignCer.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // The returned script also defines EpCaObj prototype methods. Each one reads a
            // property of SignCer or EncCer, writes it into a page element whose id starts with
            // the literal token '[PID]', and returns it.
            return js;
        }
        /// <summary>
        /// 返回驱动控件初始化脚本，获取所有可能用到的接口
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder html = new StringBuilder();
            // The id attributes are the names the generated script passes to $$; the
            // CertificateCollectionX and DeviceAx ids must stay in step with it.
            html.AppendLine(@"<object classid='CLSID:CC2C2666-0F13-4B0D-A24C-CD1BD96163EB' width='0' height='0' id='CertificateCollectionX'></object>");
            html.AppendLine(@"<object classid='clsid:68210AC9-5DD1-45E1-AAC8-631FCB55456F' width='0' height='0' id='CertificateCollectionO'></object>");
            html.AppendLine(@"<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");
            return html;
        }
        /// <summary>
        /// 是否需要添加其他JS
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            var js = new StringBuilder();
            // Empty builder: this adapter adds no extra script.
            return js;
        }
        /// <summary>
        /// 驱动控件命名，同其他驱动控件名尽量不要重复
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            // Empty name.
            return "";
        }
        /// <summary>
        /// 证书类型，加密证书还是签名证书0、签名证书1、加密证书2
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            // Fixed value; see the mapping in the summary above.
            return "2";
        }
        /// <summary>
        /// 检查口令是否正确
        /// </summary>
        /// <param name="strPwd">USBKey口令</param>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            // Both are declared outside the try so the finally block can release whichever of them
            // was created.
            AxIWEBOALib.AxDocEdit AxIWebOA_OCX = null;
            Form mainForm = null;
            try
            {
                AxIWebOA_OCX = new AxIWEBOALib.AxDocEdit();
                mainForm = new Form();
                ((System.ComponentModel.ISupportInitialize)(AxIWebOA_OCX)).BeginInit();
                mainForm.Controls.Add(AxIWebOA_OCX);
                ((System.ComponentModel.ISupportInitialize)(AxIWebOA_OCX)).EndInit();
                // The first argument is a fixed mode value passed straight to the control, the
                // same one the client-side CheckPin script uses.
                int nRet = AxIWebOA_OCX.CheckUserPin(28, strPwd, "");
                if (nRet == 1)
                {
                    return 1;
                }
                else
                {
                    // Failure codes from the control are passed through unchanged. The exception
                    // path returns 2, which callers cannot tell apart from a control result of 2.
                    return nRet;
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "ZJEPCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "ZJEPCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
            finally
            {
                // Closing the form and disposing the control runs on every path, including after
                // an exception.
                if (mainForm != null)
                {
                    mainForm.Close();
                }
                if (AxIWebOA_OCX != null)
                {
                    AxIWebOA_OCX.Dispose();
                }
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
                // A new COM object is created for each call, so nothing is cached between device
                // queries.
                HSICCERTXLib.CertXClass cert = new HSICCERTXLib.CertXClass();
                // Argument 0 is passed as-is to the device query.
                return cert.Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "ZJEPCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "ZJEPCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {
            }
        }
        /// <summary>
        /// 获取硬件介质号，如有需要许可号
        /// </summary>
        /// <param name="lic"></param>
        /// <returns></returns>
        public override string GetDeviceNumWithLic(string lic)
        {
            try
            {
                HSICCERTXLib.CertXClass cert = new HSICCERTXLib.CertXClass();
                // Same query as GetDeviceNum; the lic argument is not read.
                return cert.Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "ZJEPCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "ZJEPCA错误堆栈为：" + ex.StackTrace);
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
                HSICCERTXLib.CertXClass cert = new HSICCERTXLib.CertXClass();
                // Same pattern as the device-number query, but asks for the device maker.
                return cert.Alvorio_GetDevCompany(0).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "ZJEPCA驱动获取介质厂商异常：" + ex.Message + Environment.NewLine + "ZJEPCA错误堆栈为：" + ex.StackTrace);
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
            // Constant certificate type for this adapter.
            return 1;
        }
        /// <summary>
        /// 根证书校验,如果要此功能，请在构造函数中设置是否需要根证书。
        /// </summary>
        public override bool NeedRootCheck()
        {
            // Root-certificate checking is switched off for this adapter.
            return false;
        }
        /// <summary>
        /// 由服务端信息注入发往客户端供签名的原始数据和签名公钥以及使用其他语言的签名后的数据。
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary is built on each call, so callers may modify it freely.
            var dicInfo = new Dictionary<string, string>();
            // The entries hold fixed base64 constants for the original data, the signing
            // certificate and a signature over that data; nothing is read from the key or
            // configuration.
            dicInfo.Add("数据原文", "MQ==");
            dicInfo.Add("数据公钥", "MIID/zCCA6OgAwIBAgIIaeMAIwAL564wDAYIKoEcz1UBg3UFADB2MQswCQYDVQQGEwJDTjEOMAwGA1UECAwFQW5IdWkxDjAMBgNVBAcMBUhlRmVpMSYwJAYDVQQKDB1Bbkh1aSBDZXJ0aWZpY2F0aW9uIEF1dGhvcml0eTENMAsGA1UECwwEQUhDQTEQMA4GA1UEAwwHQUhDQVNNMjAeFw0xODAzMjExNjAwMDBaFw0xOTAzMjExNTU5NTlaMG0xCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnlronlvr3nnIExEjAQBgNVBAcMCem7hOWxseW4gjENMAsGA1UECgwEYWhjYTEMMAoGA1UECwwDMjQ5MRkwFwYDVQQDDBB0ZXN0MjAxODAzMjItMDA3MFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEhUjCLdQhnCHHJKoYcAtcskpCOftAwrzUxArGDFN8Xy/e7jDxlmnqN6fCPIKcY+RrynrWRmX+W86bxhA8AGdXWKOCAiAwggIcMAwGA1UdEwQFMAMBAQAwHQYDVR0lBBYwFAYIKwYBBQUHAwIGCCsGAQUFBwMEMAsGA1UdDwQEAwIAwDAfBgNVHSMEGDAWgBRGmbxhYuK6U6kMiNLNXZbAyDC6zzCBygYDVR0fBIHCMIG/MIG8oIG5oIG2hoGObGRhcDovL2xkYXAuYWhlY2EuY246Mzg5L0NOPUFIQ0FTTTIsQ049QUhDQVNNMiwgT1U9Q1JMRGlzdHJpYnV0ZVBvaW50cywgbz1haGNhP2NlcnRpZmljYXRlUmV2b2NhdGlvbkxpc3Q/YmFzZT9vYmplY3RjbGFzcz1jUkxEaXN0cmlidXRpb25Qb2ludIYjaHR0cDovL3d3dy5haGVjYS5jbi9jcmwvQUhDQVNNMi5jcmwwgdIGCCsGAQUFBwEBBIHFMIHCMIGLBggrBgEFBQcwAoZ/bGRhcDovL2xkYXAuYWhlY2EuY246Mzg5L0NOPUFIQ0FTTTIsQ049QUhDQVNNMiwgT1U9Y0FDZXJ0aWZpY2F0ZXMsIG89YWhjYT9jQUNlcnRpZmljYXRlP2Jhc2U/b2JqZWN0Q2xhc3M9Y2VydGlmaWNhdGlvbkF1dGhvcml0eTAyBggrBgEFBQcwAoYmaHR0cDovL3d3dy5haGVjYS5jbi9jYWNlcnQvQUhDQVNNMi5jZXIwHQYDVR0OBBYEFA7vTF0heBg6AyYEzMMmESNSbGcsMAwGCCqBHM9VAYN1BQADSAAwRQIhAOevCSqx47MiaBxrkwMK+0BUwRg81eOICjAv9X2XqRenAiArH5viSYYLt36420Z7D6k+yzyhrjWFMKlKB9rUx0pS4g==");
            dicInfo.Add("数据签名值", "MEQCIFSov5WuanmGeQUNUCvpNll/bDzWe9xHcHY89jMmAHnvAiBlbK7V8i25nSUf+GxOIvEuB+/SPVN0Q7FPfx2T6Ty93Q==");
            return dicInfo;
        }
    }

}
