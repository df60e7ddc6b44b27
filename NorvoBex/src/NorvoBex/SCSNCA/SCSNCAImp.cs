/*
 * Wraps a certificate-key COM library behind the CommonCA interface. On the server side, one
 * shared collection object loads a signing certificate and an encryption certificate, and these
 * are then used to sign, verify, seal and open data. The client methods emit HTML object tags and
 * a script that do the same work in the browser. CAInit must create the collection before the load
 * methods run. Most getters load SignCer on first use, while sealing and opening reload EncCer on
 * each call. Failures are mostly logged and turned into "" or "0"/"1" codes, and the two verify
 * methods use opposite codes for a valid signature.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Collections.Generic;
using AxIWEBOALib;
using CertificateLib;
using HSICCERTXLib;


namespace NorvoBex.SCSNCA
{
    class SCSNCAImp : CommonCA
    {
        #region 全局变量

        /// <summary>
        /// Signing certificate chosen under the 0x20 usage filter. It stays null until InitSignCer
        /// finds one, and CAClose resets it. Signing and all certificate getters except
        /// GetCertEncrypt read it.
        /// </summary>
        private CertificateXClass SignCer;
        /// <summary>
        /// Encryption certificate chosen under the 0x10 filter and used by EnvSeal and EnvOpen. A
        /// reload that finds nothing leaves the previous value in place.
        /// </summary>
        private CertificateXClass EncCer;
        /// <summary>
        /// One collection serves both certificate loads and also parses base64 certificates for
        /// verification. Its Quiet and CF_KeyUsage settings persist between calls, so each Init
        /// method sets them again before Load.
        /// </summary>
        private CertificateCollectionXClass CertificateCollectionX;

        /// <summary>
        /// GetProgID returns this array itself rather than a copy, so every caller shares it and a
        /// change made through one caller is seen by all.
        /// </summary>
        private string[] ProgIDS = new[] { "", "" };

        private object JSverify;
        /// <summary>
        /// Late-bound verifier created on first use by DataVerifyOnServer_CFCA and reused by later
        /// calls on this instance.
        /// </summary>
        private object g_clsCFVerify;

        #endregion
        #region 初始化
        
        public override int CAType()
        {
            return 0xAE;
        }

        /// <summary>
        /// Only the collection is created here; no certificate is read until CertInit or the first
        /// getter. Returns 1 on success, or 0 after logging if the COM object can't be created.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                CertificateCollectionX = new CertificateLib.CertificateCollectionXClass();
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCSNCA驱动初始化异常：" + ex.Message + Environment.NewLine + "SCSNCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        public override void CAClose()
        {
            // After this, InitSignCer and InitEncCer throw on the null collection until CAInit
            // runs again. DataVerify and DataVerifyOnServer recreate the collection themselves.
            CertificateCollectionX = null;
            SignCer = null;
            EncCer = null;
        }
        #endregion
        #region 证书操作

        public bool InitSignCer()
        {
            // Quiet and the usage filter must be set before Load, because Load reads only
            // certificates that match the current filter.
            CertificateCollectionX.Quiet = 1;
            CertificateCollectionX.CF_KeyUsage = 0x20;

            int rtn = CertificateCollectionX.Load();
            // A result of 0 returns false and leaves SignCer as it was. A result of 1 takes the
            // entry at index 0. Any other value opens the selection dialog, and the method then
            // returns true whatever the dialog gives back.
            if (rtn == 0)
            {
                return false;
            }
            else if (rtn == 1)
            {
                SignCer= (CertificateXClass)CertificateCollectionX.GetAt(0);
                return true;
            }
            else
            {
                SignCer = (CertificateLib.CertificateXClass)CertificateCollectionX.SelectCertificateDialog();
                return true;
            }
        }

        /// <summary>
        /// Same steps as InitSignCer but with the 0x10 filter. Because the collection is shared,
        /// the filter stays at 0x10 for any later Load.
        /// </summary>
        public bool InitEncCer()
        {
            CertificateCollectionX.Quiet = 1;
            CertificateCollectionX.CF_KeyUsage = 0x10;
            int rtn = CertificateCollectionX.Load();
            if (rtn == 0)
            {
                return false;
            }
            else if (rtn == 1)
            {
                EncCer = (CertificateLib.CertificateXClass)CertificateCollectionX.GetAt(0);
                return true;

            }
            else
            {
                EncCer = (CertificateLib.CertificateXClass)CertificateCollectionX.SelectCertificateDialog();
                return true;
            }
        }

        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // The && loads the signing certificate first and skips the encryption load if that
                // fails. Returns 1 only when both loads succeed; an exception, such as a null
                // collection before CAInit, gives 0.
                if (InitSignCer() == true && InitEncCer() == true)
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
                WriteLog(LogLevel.Error, "SCSNCA证书初始化异常：" + ex.Message + Environment.NewLine + "SCSNCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN()
        {

            try
            {
                // If InitSignCer finds nothing, SignCer stays null, the property read throws, and
                // the catch returns "". The same holds for the other lazy getters below.
                if (SignCer==null)
                {
                    InitSignCer();
                }
                return this.SignCer.SerialNumber  ;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCSNCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "SCSNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                string sCN=SignCer.FriendlyName;
                
                //去掉天威的证书名字问题问题
                Regex r = new Regex(@"(.+)(\(\d+\))", RegexOptions.IgnoreCase | RegexOptions.Compiled);
                // Example: "Unit(0033)" yields group 1 "Unit". The greedy (.+) makes the last
                // parenthesized number the one removed, and text after the match is dropped, so
                // "Unit(12) x" gives "Unit". A name with no such number is returned unchanged.
                MatchCollection mcs = r.Matches(sCN);
                if (mcs.Count > 0)
                {
                    sCN = mcs[0].Groups[1].Value;
                }
                return sCN;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCSNCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "SCSNCA错误堆栈为：" + ex.StackTrace);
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
                // The NotAfterSystemTime text is returned as the control gives it; no date parsing
                // happens here.
                return this.SignCer.NotAfterSystemTime ;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCSNCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "SCSNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string WhichDN)
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                return this.SignCer.Issuer  ;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCSNCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "SCSNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// There is no try/catch here, so a failed load throws to the caller; with no key or
        /// certificate it returns "".
        /// </summary>
        public override string GetCertSubject()
        {
            if (SignCer == null)
            {
                InitSignCer();
            }
            // The value returned is the certificate's OrganizationCode, the same property the
            // client script's ClientOrganizationID reads.
            return this.SignCer == null ? "" : this.SignCer.OrganizationCode;
        }

        public override string GetCertConext()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // Content is the same property the client SignCert method writes into the page's
                // PublicKey field.
                return this.SignCer.Content;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCSNCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "SCSNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        #endregion
        #region 数据操作

        public override string SignData(string strData, short nDigest)
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // PKCS1String signs with the loaded signing certificate. On any failure the
                // original text is logged and "" is returned, so callers must treat "" as a failed
                // signature.
                return SignCer.PKCS1String(strData);
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "SCSNCA签名异常：" + e.Message + Environment.NewLine + "SCSNCA错误堆栈为：" + e.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Verification only needs the collection to parse a certificate, so it is created
                // here if CAInit never ran or CAClose cleared it.
                if (CertificateCollectionX == null)
                {
                    CertificateCollectionX = new CertificateLib.CertificateCollectionXClass();
                }
                CertificateXClass verifyCer = (CertificateXClass)CertificateCollectionX.CreateCertificateBase64(strCer);
                // A PKCS1Verify result of 0 means valid. This method reports valid as "1" and
                // every other result or exception as "0", the reverse of DataVerifyOnServer.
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
                WriteLog(LogLevel.Error, "SCSNCA验签异常：" + ex.Message + Environment.NewLine + "SCSNCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Here "0" means valid and "1" invalid. A failed local check is not final, because
                // the second verifier is tried next. Any exception, including one thrown inside
                // that fallback, yields "1".
                string rtn = "1";

                if (CertificateCollectionX == null)
                {
                    //新建证书读取对象
                    CertificateCollectionX = new CertificateLib.CertificateCollectionXClass();
                }
                CertificateXClass verifyCer = (CertificateXClass)CertificateCollectionX.CreateCertificateBase64(Cer);
                //调取服务器端验证方法
                if (verifyCer.PKCS1Verify(Ds, OrgDate).ToString() == "0")
                {
                    //服务器验证合法
                    rtn = "0";
                }
                else
                {
                    //服务器调取客户端验证合法性
                    rtn = DataVerifyOnServer_CFCA(OrgDate, Cer, Ds);
                }

                return (rtn);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCSNCA服务器验签异常：" + ex.Message + Environment.NewLine + "SCSNCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }

        /// <summary>
        /// The COM class is created from its CLSID on first call and cached. Its DataVerify
        /// receives the data, certificate and signature plus the fixed arguments 0, "", 0, 1. Its
        /// result "1" becomes this class's "0" (valid), and anything else becomes "1". Exceptions
        /// are not caught here.
        /// </summary>
        public string DataVerifyOnServer_CFCA(string OrgDate, string Cer, string Ds)
        {
            object retVal;
            if (g_clsCFVerify == null)
            {
                Type cfVerifyType = Type.GetTypeFromCLSID(new Guid("1251A5BD-8972-47E8-8BBC-78C70EAF12A6"));
                g_clsCFVerify = Activator.CreateInstance(cfVerifyType);
            }
            retVal = g_clsCFVerify.GetType().InvokeMember("DataVerify",
                                                  BindingFlags.InvokeMethod,
                                                  null,
                                                  g_clsCFVerify,
                                                  new Object[] { OrgDate, Cer, Ds, (short)0, "", (short)0, (short)1 }).ToString();


            if (retVal != null && Convert.ToString(retVal) == "1")
            {
                return "0";
            }
            else
            {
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
                // Unlike GetEncryptSK, this loads EncCer only while it is still null.
                return this.EncCer.Content;;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCSNCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "SCSNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string EncryptData = "";
            // File.Exists is false for a null or empty path, so such calls use the certificate on
            // the key instead of a file.
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog( "\t"+"SCSNCA使用软证书加密");
                //如果文件存在，加载加密证书。
                string CertBase64 = System.IO.File.ReadAllText(strCertPath);
                // Removes the PEM armour lines and every line break, leaving the bare base64 body.
                // Example: "-----BEGIN CERTIFICATE-----\r\nABCD\r\nEFGH\r\n-----END
                // CERTIFICATE-----" becomes "ABCDEFGH". The separate "\r" and "\n" passes handle
                // files that don't use "\r\n".
                CertBase64 = CertBase64.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                CertBase64 = CertBase64.Replace("\r", "");
                CertBase64 = CertBase64.Replace("\n", "");
                try
                {
                    // This path uses the collection without a null check, so CAInit must have run;
                    // otherwise the catch returns "".
                    CertificateXClass fileCer = (CertificateXClass)CertificateCollectionX.CreateCertificateBase64(CertBase64);
                    EncryptData = fileCer.EnvSeal(strData);
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "SCSNCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "SCSNCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog( "\t"+"SCSNCA使用CA锁加密");
                //如果文件不存在，使用CA数据加密。
                try
                {
                    // The result of InitEncCer is not checked. If nothing is found, a previously
                    // loaded EncCer still seals the data. If none was ever loaded, the null read
                    // lands in the catch.
                    InitEncCer();
                    EncryptData = EncCer.EnvSeal(strData);

                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "SCSNCA读Key加密异常：" + ex.Message + Environment.NewLine + "SCSNCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            return EncryptData;
        }

        public override string GetDecryptSK(string strData)
        {
            // The certificate is reloaded on every call, which can open the selection dialog
            // again.
            try
            {
                InitEncCer();
                // EnvOpen's output is treated as base64, decoded to bytes and read as UTF-8. For
                // example, "aGk=" gives the bytes 0x68 0x69 and the text "hi". Output that is not
                // valid base64 throws FormatException and returns "".
                byte[] ret = Convert.FromBase64String(EncCer.EnvOpen(strData));
                return System.Text.Encoding.UTF8.GetString(ret);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCSNCA数据解密异常：" + ex.Message + Environment.NewLine + "SCSNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        #endregion

        #region      控件相关

        /// <summary>
        /// Builds the browser script as text. SignCer, EncCer and Encrycrtx are page globals, and
        /// the methods that read them need InitClientCert, or EncryCertInit for Encrycrtx, to run
        /// first; otherwise they read null, throw and call ThrowEx. Ids such as
        /// 'CertificateCollectionX' match EpClientObj's tags, and ids carrying the [PID] token are
        /// page fields the methods write into.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder jsb = new StringBuilder();

            jsb.AppendLine("var SignCer=null; var EncCer=null;var Encrycrtx='';");
            //Base64解密函数
            jsb.AppendLine("function decode64(input){ var keyStr = \"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=\"; var output = ''; var chr1, chr2, chr3 = ''; var enc1, enc2, enc3, enc4 = ''; var i = 0; if (input.length % 4 != 0) { return ''; } var base64test = /[^A-Za-z0-9\\+\\/\\=]/g; if (base64test.exec(input)) { return '';} do { enc1 = keyStr.indexOf(input.charAt(i++)); enc2 = keyStr.indexOf(input.charAt(i++)); enc3 = keyStr.indexOf(input.charAt(i++)); enc4 = keyStr.indexOf(input.charAt(i++)); chr1 = (enc1 << 2) | (enc2 >> 4); chr2 = ((enc2 & 15) << 4) | (enc3 >> 2); chr3 = ((enc3 & 3) << 6) | enc4;  output = output + String.fromCharCode(chr1);  if (enc3 != 64) { output += String.fromCharCode(chr2); } if (enc4 != 64) { output += String.fromCharCode(chr3); } chr1 = chr2 = chr3 = '';enc1 = enc2 = enc3 = enc4 = ''; } while (i < input.length); return output;}");

            // Mirrors the C# InitSignCer, except that any Load result other than 1, including 0,
            // opens the dialog, and errors go to ThrowEx instead of a false result.
            jsb.AppendLine("function InitSignCer(){ try{$$('CertificateCollectionX').Quiet = 1; $$('CertificateCollectionX').CF_KeyUsage = 0x20; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);} else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}}catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");

            jsb.AppendLine("function InitEncCer(){ try{ $$('CertificateCollectionX').Quiet = 1; $$('CertificateCollectionX').CF_KeyUsage = 0x10; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{ EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");

            // Loads the signing certificate before the encryption certificate, the same order
            // CertInit uses on the server.
            jsb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ InitSignCer(); InitEncCer(); return true;}catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");

            jsb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{  var rtn = SignCer.SerialNumber;$$('[PID]SN').value=rtn;return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");

            // Example: 'Unit(0033)_2' becomes 'Unit'. Unlike GetCertUnitName, text after the match
            // is kept, so 'Unit(12) x' becomes 'Unit x'.
            jsb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{var rtn = SignCer.FriendlyName; rtn = rtn.replace(/(.+)(\\(\\d+\\))(_\\d+)?/g,'$1');$$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

            jsb.AppendLine("EpCaObj.prototype.SignCert = function () {try{  var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");

            jsb.AppendLine("EpCaObj.prototype.EncCert = function () {try{  var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");

            // Uses the same Alvorio_GetDevSN(0) call that GetDeviceNum makes on the server.
            jsb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('DeviceAx').Alvorio_GetDevSN(0);$$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

            // The key identifier comes from the encryption certificate, not from the signing one.
            jsb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{  var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

            jsb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

            jsb.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var rtn = $$('JSAx').ReadSealInfo(); $$('[PID]QZ').value=rtn; return rtn; }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");

            // Stores the original text in the OrgData field before signing, so the page holds both
            // the text and its signature.
            jsb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{$$('[PID]OrgData').value=OrgData; var rtn = SignCer.PKCS1String(OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

            // Empty certificate or signature text gives false before any call. Verification uses a
            // certificate built from the certificate argument, not the loaded SignCer.
            jsb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ if(SingCerInfo==''||SinInfo=='') return false; return $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo).PKCS1Verify(SinInfo, OrgData)== 0; }catch(ex){ThrowEx('数据验签出现异常!');}}");

            jsb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{return EncCer.EnvSeal(OrgData); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");

            // Empty input returns '' before any control call. Like GetDecryptSK, this reloads
            // EncCer on each call, and decode64 runs only on a non-empty result.
            jsb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ if(JiaMiData =='') return '';var rtn = '';InitEncCer();rtn = EncCer.EnvOpen(JiaMiData); if(rtn !==''){rtn = decode64(rtn); return rtn;}return rtn;} catch(ex){ThrowEx('解密过程出现异常');}}");

            // The ciphertext is written into B64SessionKey. When gtDecryptSessionKey returns 0,
            // that same property is read back as the plaintext; any other code gives ''.
            jsb.AppendLine("EpCaObj.prototype.Decrypt1=function(JiaMiData){try{if(JiaMiData =='') return '';$$('JsEnDecrypt').Debug_=0;$$('JsEnDecrypt').B64SessionKey=JiaMiData;var rtn=$$('JsEnDecrypt').gtDecryptSessionKey();if(rtn==0){return $$('JsEnDecrypt').B64SessionKey;}else{ return ''; }}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");

            // Hands the text straight to the DeCryptOCX control with no local decoding.
            jsb.AppendLine("EpCaObj.prototype.Decrypt2 = function (JiaMiData) {try{ if(JiaMiData =='') return '';return $$('DeCryptOCX').GetDeCryptSK(JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");

            // Relies on EncryCertInit filling the global Encrycrtx, then decodes the opened text
            // with the control's own base64 object instead of decode64.
            jsb.AppendLine("EpCaObj.prototype.Decrypt3 = function(JiaMiData) { try{ if(JiaMiData =='') return '';this.EncryCertInit(); colx = $$('netonex').CreateCertificateCollectionXInstance(); b64x = $$('netonex').CreateBase64XInstance(); colx.CF_KeyUsage=16; colx.CryptoInterface = 3; colx.load(); var cipherData = Encrycrtx.EnvOpen(JiaMiData);  return b64x.DecodeString(cipherData); }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");

            jsb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return SignCer.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");

            // Passes the same code 28 as the server-side CheckUserPin.
            jsb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(28, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            //机构标志
            jsb.AppendLine("EpCaObj.prototype.ClientOrganizationID = function () {  return SignCer.OrganizationCode;}");

           //初始化加密口令类
            jsb.AppendLine("EpCaObj.prototype.EncryCertInit = function (){try{ colx = $$('netonex').CreateCertificateCollectionXInstance(); colx.CF_KeyUsage=16; colx.CryptoInterface = 3; colx.load(); var i = colx.Load();if (i == 1){Encrycrtx = colx.GetAt(0);}else{Encrycrtx = colx.SelectCertificateDialog(); Encrycrtx.Quiet = 1; }}catch(ex){ThrowEx('初始化证书出现异常，请检查锁是否插好!');}}");

           

            //判断是个人证书还是单位证书
            jsb.AppendLine("EpCaObj.prototype.IsUnit = function (){try{ var Bfz = this.Bfjg(); var sub = SignCer.Subject;if(Bfz.lastIndexOf('OU=JSCA')>0) {if(sub.lastIndexOf('entCert')>0) return true;return false;} else if (Bfz.lastIndexOf('CFCA')>0){var str = sub.split('@')[1];if(str.substring(0,1)=='0')return false;return true;}else {return true;}}catch(ex){ThrowEx('初始化证书出现异常，请检查锁是否插好!');}}");
            // IsUnit, appended above, reads the issuer and the subject. With the first issuer
            // marker, it returns true only when the subject contains 'entCert'. With the second
            // marker, it returns false when the subject text after the first '@' starts with '0'.
            // Any other issuer counts as a unit. Because lastIndexOf(...) > 0 is used, a marker at
            // index 0 is not counted.
            return jsb;
        }
        public override StringBuilder EpClientObj()
        {
            StringBuilder objsb = new StringBuilder();
            // Every object tag here is zero-size; its id is what the script from EpClientJS looks
            // up, so renaming an id needs the same change there.
            objsb.AppendLine("<object classid='clsid:68210AC9-5DD1-45E1-AAC8-631FCB55456F' width='0' height='0' id='CertificateCollectionX'></object>");
            objsb.AppendLine("<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");
            objsb.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='JSAx' ></object>");
            objsb.AppendLine("<object classid='clsid:F11BC838-0D56-47F4-8984-99325F03B6BB' height='0' width='0' id='JsEnDecrypt' ></object>");
            objsb.AppendLine("<object classid='clsid:701E42AC-2274-4703-8CE4-68D74C61315C' height='0' width='0' id='DeCryptOCX'  ></object>");
            objsb.AppendLine("<object classid='clsid:EC336339-69E2-411A-8DE3-7FF7798F8307' width='0' height='0' id='netonex'></object>");
            objsb.AppendLine("<object classid='clsid:358327D8-B2C5-402F-B1F5-DD89FAA68E1A' width='0' height='0' id='MutiQZ'></object>");
            return objsb;
        }
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }
        public override string EpClientAxdName()
        {
            return "";
        }
        #endregion

        # region 其他

        public override string ZhengShuType()
        {
            return "2";
        }

        //硬件标识
        public override string GetDeviceNum()
        {
            try
            {
                // Unlike the other methods, a failure here is logged and then rethrown to the
                // caller instead of becoming a default value.
                return new CertXClass().Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCSNCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "SCSNCA错误堆栈为：" + ex.StackTrace);
                throw ex;
            }
        }

        //校验PIN码
        public override int CheckUserPin(string strPwd)
        {
            try
            {
                // The ActiveX wrapper is added to a new Form that is never shown, and it is
                // initialized between BeginInit and EndInit before CheckUserPin(28, …) is called.
                AxIWEBOALib.AxDocEdit oAx = new AxIWEBOALib.AxDocEdit();
                Form zzz = new Form();
                ((System.ComponentModel.ISupportInitialize)(oAx)).BeginInit();
                zzz.Controls.Add(oAx);
                ((System.ComponentModel.ISupportInitialize)(oAx)).EndInit();
                // The result has three states: 1 when the control returns 1, 0 for any other
                // return, and 2 when an exception occurs, so a rejected PIN and a failed call can
                // be told apart.
                if (oAx.CheckUserPin(28, strPwd, "") == 1)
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
                WriteLog(LogLevel.Error, "SCSNCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "SCSNCA错误堆栈为：" + ex.StackTrace);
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
                // Returns "1" without inspecting any certificate.
                return "1";
            }
            catch (Exception)
            {
                return "0";
            }
        }

        #region  Ta接口

        public override Dictionary<string, string> T_SignInfo()
        {
            // Each call builds a new dictionary with three fixed base64 values, labelled as
            // original data, certificate and signature value. Nothing is read from the key or from
            // the loaded certificates.
            Dictionary<string, string> rtn = new Dictionary<string, string>();

            rtn.Add("数据原文", "MQ==");
            rtn.Add("数据公钥", "MIIEVzCCA8CgAwIBAgIMadHJ518s6L0E6Y47MA0GCSqGSIb3DQEBBQUAMIGOMQ0wCwYDVQQGHgQAQwBOMQ8wDQYDVQQIHgZsX4LPdwExDzANBgNVBAceBlNXTqxeAjEvMC0GA1UECh4mbF+Cz3cBdTVbUFVGUqGLwU5mi6SLwU4tX8NnCZZQjSNO+1FsU/gxETAPBgNVBAseCABKAFMAQwBBMRcwFQYDVQQDHg4ASgBTAEMAQQBfAEMAQTAeFw0xMDExMjMwNzE2MjZaFw0xNDA3MjMwODEwMDBaMIIBHDEbMBkGA1UEAR4SADEAMgAzADQANQA2ADcAOABYMRkwFwYDVQQtHhAAZQBuAHQAQwBlAHIAdAAyMScwJQYDVQQfHh4AMwAyADAANQAwADIAMQAyADMANAA1ADYANwA4AFgxDTALBgNVBAYeBABDAE4xDzANBgNVBAgeBmxfgs93ATEPMA0GA1UEBx4Ggs9d3l4CMSUwIwYDVQQKHhyCz13eWSlec08ai6FeCE6LUqFiQGcJllBRbFP4MQ8wDQYDVQQLHgYAMAAzADMxHzAdBgNVBCoeFgB6AGIAZABsADAAMAAwADAAMAAxADUxLzAtBgNVBAMeJoLPXd5ZKV5zTxqLoV4ITotSoWJAZwmWUFFsU/gAKAAwADMAMwApMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQDVIwCGfAIiFJpHi3tBbEp4kAnlN1ntqJBt5/XsqpwSTHA/r+kEt+jU6iDbRs/imq22rpAzqIfwV0cNpS1+YhQvIluaRuAxR16KF2NHK1TXjH/ADG3VVKQ3RE6kBfYaPatqqsNtAg+h2OFko7s7pFVCc9RUs/IKQK1x1u7j9jsP4QIDAQABo4IBJzCCASMwDwYDVR0TAQEABAUwAwEBADAOBgNVHQ8BAQAEBAMCAMAwKgYDVR0lAQEABCAwHgYIKwYBBQUHAwIGCCsGAQUFBwMEBggrBgEFBQcDCDAiBgNVHSMBAQAEGDAWgBRWwMgRVFU2Bkp97SZQ6Ii9t6N6CTBKBggrBgEFBQcBAQEBAAQ7MDkwNwYIKwYBBQUHMAKGK2h0dHA6Ly8xMC4xMDguNS4yOjg4ODAvZG93bmxvYWQvSlNDQV9DQS5jZXIwQgYDVR0fAQEABDgwNjA0oDKgMIYuaHR0cDovL3d3dy5qc2NhLmNvbS5jbi9jcmxkb3dubG9hZC9KU0NBX0NBLmNybDAgBgNVHQ4BAQAEFgQUPS9mGpZ7cypBdH46uRUfnmHTI4IwDQYJKoZIhvcNAQEFBQADgYEAMdwYy6g/FhkT9H6GCI7cXwFfKhdMndvdMcfap+2qeLOwfdcsubV+0RHs02sx+x/FBrlZSeYg0aBoNDSR+gR8z1v24OvazsUAg/aUYxHtX7hOGeDajzxub9A4rc5U3w//iadJgHJWKIGGOJVlpaMBf8aHbiMVLaeCRsDHC3cMrXw=");
            rtn.Add("数据签名值", "5/coT2Y0Hvo1gzYlRIgA9Ll4qhuiXspT1ppxuWnZH2nP7WS3Zvs99r+EFBBweIQni+xoHbzHhrdGVyjQI75qVMtFUE6yuTVTy8BDAIePvLOR2mbAeR+LmcaETn7kPFtmCNsU8K6N0+LGkNo0HDu5i6eYuAwvFNY+emrxza3JIpI=");
            return rtn;
        }
        #endregion
        #endregion
    }
}
