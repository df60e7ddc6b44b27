/*
 * Drives the signing device through the NetONEX certificate components for CA type 276, and also
 * emits the script and markup that do the same work in the page. CertInit fills the two shared
 * fields, Signcrtx and Encrycrtx, by loading the store with key-usage filter 32 and then 16. The
 * serial number, subject, expiry, issuer and content getters read those fields, so CertInit has to
 * run before them. Signing, verifying, sealing and opening each build their own collection and
 * Base64 helper per call. Most certificate operations catch exceptions, log them and return 0, "0"
 * or an empty string instead of throwing.
 */
using System;
using System.Text;
using NetONEX;
using System.Collections.Generic;
using System.Web;

namespace NorvoBex.GZTYCA
{
    class GZTYCAImp : CommonCA
    {
        /// <summary>
        /// Signing certificate picked by SignCertInit and read by the signing-side getters and
        /// SignData; CAClose sets it to null.
        /// </summary>
        CertificateX Signcrtx;
        /// <summary>
        /// Encryption certificate set by EncryCertInit, then overwritten by the device branch of
        /// GetEncryptSK and by GetDecryptSK, so GetCertEncrypt returns whichever of these ran last.
        /// </summary>
        CertificateX Encrycrtx;
        /// <summary>
        /// Base64 helper; each method that needs it assigns a new instance before use, so no state
        /// carries between calls.
        /// </summary>
        Base64XClass b64x;
        /// <summary>
        /// Two empty strings, returned by GetProgID as this same array instance.
        /// </summary>
        private string[] ProgIDS = new string[] { "", "" };
        /// <summary>
        /// Fixed type code; JS_GZTYCAImp reports the same value.
        /// </summary>
        public override int CAType()
        {
            return 276;
        }
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        #region 初始化程序
        #region 签名证书初始化
        /// <summary>
        /// Loads the certificates matching key usage 32 on crypto interface 3 and stores one in
        /// Signcrtx: a single match is taken directly, several go to the selection dialog. With
        /// zero matches it returns false and leaves Signcrtx as it was.
        /// </summary>
        bool SignCertInit()
        {
             var colx = new CertificateCollectionXClass();
             colx.CF_KeyUsage = 32;
             colx.CryptoInterface = 3;
             int crtxNumber = colx.Load();
             if (crtxNumber == 0)
             {
                 return false;
             }
             else
             {
                 if (crtxNumber == 1)
                 {
                     Signcrtx = colx.GetAt(0);
                 }
                 else
                 {
                     // The user's choice here is what later signing-side reads use until the next
                     // selection.
                     Signcrtx = colx.SelectCertificateDialog();
                 }
             }
             Signcrtx.Quiet = 1;
             return true;
        }
        #endregion

        #region 加密证书初始化
        /// <summary>
        /// Same one-or-dialog selection as SignCertInit, but filtered by key usage 16 and stored in
        /// Encrycrtx; returns false and leaves Encrycrtx unchanged when nothing matches.
        /// </summary>
        bool EncryCertInit()
        {
            var colx = new CertificateCollectionXClass();
            colx.CF_KeyUsage = 16;
            colx.CryptoInterface = 3;
            int crtxNumber = colx.Load();
            if (crtxNumber == 0)
            {
                    return false;
            }
            else
            {
                if (crtxNumber == 1)
                {
                    Encrycrtx = colx.GetAt(0);
                }
                else
                {
                Encrycrtx = colx.SelectCertificateDialog();
                }
            }
            Encrycrtx.Quiet = 1;
            return true;
        }
        #endregion
        #endregion

        #region CA接口方法
        /// <summary>
        /// 初始化CA
        /// </summary>
        /// <param name="CAType">CA类型</param>
        /// <returns>初始化CA结果(1:成功，非1:失败)</returns>
        public override int CAInit(int CAType)
        {
            // No setup is done here and CAType is not read, so 1 is returned for any input;
            // certificate selection happens only in CertInit.
            try
            {
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GZTYCA驱动初始化异常：" + ex.Message + Environment.NewLine + "GZTYCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 关闭CA连接，释放CA资源
        /// </summary>
        public override void CAClose()
        {
            // With both references gone, the getters throw into their catch blocks and return ""
            // until CertInit runs again.
            Signcrtx = null;
            Encrycrtx = null;
        }

        /// <summary>
        /// 进行证书初始化
        /// </summary>
        /// <param name="CertType">证书保存类型(1:CA锁，2:文件，3:内存)</param>
        /// <param name="szSignCert">签名证书(根据CertType不同，而不同，如果是CA锁或内存则为空)</param>
        /// <param name="szEncCert">加密证书(根据CertType不同，而不同，如果是CA锁或内存则为空)</param>
        /// <returns>证书初始化结果(1:成功，非1:失败)</returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            // CertType, szSignCert and szEncCert are not read; both certificates always come from
            // the store.
            try
            {
                // && short-circuits: if no signing certificate is found, the encryption lookup is
                // skipped and 0 is returned, so 1 means both were found.
                if (SignCertInit() && EncryCertInit())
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
                WriteLog(LogLevel.Error, "GZTYCA证书初始化异常：" + ex.Message + Environment.NewLine + "GZTYCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 获取签名证书序列号
        /// </summary>
        /// <returns>签名证书序列号</returns>
        public override string GetCertSN()
        {
            try
            {
                // Hex form of the serial number; with Signcrtx still null the access throws and ""
                // comes back.
                return Signcrtx.SerialNumberHex;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GZTYCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "GZTYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取签名证书持有者的单位名称
        /// </summary>
        /// <returns>签名证书持有者的单位名称</returns>
        public override string GetCertUnitName()
        {
            try
            {
                // Takes the text after the first "CN=" up to the next comma, or to the end of the
                // subject. Example: "C=CN, CN=Unit A, O=X" gives startIndex 6 and endIndex 15, so
                // Substring(9, 6) is "Unit A". If the subject has no "CN=", startIndex is -1,
                // IndexOf throws, and the catch returns "".
                var subject = Signcrtx.Subject;
                string unitname = "";
                int startIndex = subject.IndexOf("CN=");
                int endIndex = subject.IndexOf(',', startIndex);
                // -1 means CN is the last attribute. Example: "O=X, CN=Unit" has length 12 and
                // startIndex 5, giving Substring(8, 4) = "Unit".
                if(endIndex == -1)
                {
                    unitname = subject.Substring(startIndex + 3, subject.Length - startIndex - 3);
                }
                else
                {
                    unitname = subject.Substring(startIndex + 3, endIndex - startIndex - 3);
                }
                
                return unitname;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GZTYCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "GZTYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取签名证书有效期
        /// </summary>
        /// <returns>证书有效期(格式为：yyyyMMddHHmmss)</returns>
        public override string GetCertValidDate()
        {
            try
            {
                // Expiry text comes straight from NotAfterSystemTime; no reformatting is done
                // here.
                return Signcrtx.NotAfterSystemTime;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GZTYCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "GZTYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取签名证书颁发者信息
        /// </summary>
        /// <param name="WhichDN"></param>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // WhichDN is not consulted: the signing certificate's issuer is returned for any
                // argument.
                return Signcrtx.Issuer;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GZTYCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "GZTYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取签名证书持公钥
        /// </summary>
        /// <returns>签名证书持有者公钥</returns>
        public override string GetCertConext()
        {
            try
            {
                // Same Content property that the page script's SignCert reads from its
                // certificate.
                return Signcrtx.Content;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GZTYCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "GZTYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 进行签名操作
        /// </summary>
        /// <param name="strData">待签名数据</param>
        /// <param name="nDigest">Epoint定义的摘要算法(目前未使用)</param>
        /// <returns>签名值</returns>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // Selection is rerun on each signing call, so with several certificates the dialog
                // can appear again. Its boolean result is ignored: with no match the previous
                // Signcrtx is used, and a null one throws into the catch. nDigest is not read.
                SignCertInit();
                return Signcrtx.PKCS1String(strData).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GZTYCA签名异常：" + ex.Message + Environment.NewLine + "GZTYCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }
        /// <summary>
        /// 进行签名(含信封文件)验证
        /// </summary>
        /// <param name="strOrgData">签名原文</param>
        /// <param name="strCer">签名者证书公钥</param>
        /// <param name="StrDs">签名值</param>
        /// <param name="nDigest">摘要算法(目前未使用)</param>
        /// <param name="strAddress">保留接口(目前未使用)</param>
        /// <param name="intPort">保留接口(目前未使用)</param>
        /// <param name="intSerVerify">保留接口(目前未使用)</param>
        /// <returns></returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress = "", short intPort = 8888, short intSerVerify = 0)
        {
            try
            {
                // Builds a throwaway certificate from the Base64 text in strCer, then checks StrDs
                // against the Base64 encoding of strOrgData. nDigest and the server parameters are
                // not read.
                var colxc = new CertificateCollectionXClass();
                var verifyCrtx = colxc.CreateCertificateBase64(strCer);
                b64x = new Base64XClass();
                // PKCS1Verify returning 0 counts as a match and gives "1", and any other code
                // gives "0". A malformed certificate or signature also ends as "0" through the
                // catch, so callers cannot tell an error from a mismatch.
                if (verifyCrtx.PKCS1Verify(StrDs, b64x.EncodeString(strOrgData)) == 0)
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
                WriteLog(LogLevel.Error, "GZTYCA验签异常：" + ex.Message + Environment.NewLine + "GZTYCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }
        /// <summary>
        /// Verification on the server is not done; "0" is returned for any input.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            return "0";
        }
        public override string GetCertEncrypt()
        {
            try
            {
                // Reads the current Encrycrtx, which GetEncryptSK or GetDecryptSK may have
                // replaced since CertInit.
                return Encrycrtx.Content;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GZTYCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "GZTYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Seals strData for a recipient certificate. If strCertPath names an existing file, that
        /// file's PEM text becomes the recipient. Otherwise the key-usage-16 certificate is taken
        /// from the device and stored in Encrycrtx. Both branches Base64-encode the plain text
        /// before EnvSeal, matching the DecodeString step in GetDecryptSK. Failures inside either
        /// try return "".
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string strMsg = "";
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tGZTYCA使用软证书加密");
                //将工具类计算出来公钥进行处理，去掉"-----BEGIN CERTIFICATE-----"和"-----END CERTIFICATE-----"请更换--
                string certInfo = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                //去掉回车换行符
                certInfo = certInfo.Replace("\r", "");
                // Removing the armour lines and line breaks leaves one continuous Base64 string,
                // which CreateCertificateBase64 receives as-is.
                certInfo = certInfo.Replace("\n", "");
                try
                {
                    b64x = new Base64XClass();
                    // This collection is created only to build the certificate from text. The file
                    // branch does not touch Encrycrtx.
                    var colx = new CertificateCollectionXClass();
                    var fileCrtx = colx.CreateCertificateBase64(certInfo);
                    strMsg = fileCrtx.EnvSeal(b64x.EncodeString(strData));
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "GZTYCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "GZTYCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("\tGZTYCA使用CA锁加密");
                try
                {
                    var colx = new CertificateCollectionXClass();
                    b64x = new Base64XClass();
                    // Exactly one match is taken directly; zero or several matches both go to the
                    // selection dialog.
                    colx.CF_KeyUsage = 16; colx.CryptoInterface = 3;
                    //先获取公钥
                    if (colx.Load() == 1)
                    {
                        //单证书中只有一套签名证书
                        Encrycrtx = colx.GetAt(0);
                    }
                    else
                    {
                        Encrycrtx = colx.SelectCertificateDialog();
                        Encrycrtx.Quiet = 1;
                    }
                    strMsg = Encrycrtx.EnvSeal(b64x.EncodeString(strData));
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "GZTYCA读Key加密异常：" + ex.Message + Environment.NewLine + "GZTYCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            return strMsg;
        }
        /// <summary>
        /// Loads key-usage-16 certificates and always opens the selection dialog, even for a single
        /// match, then replaces Encrycrtx with the choice. EnvOpen yields the Base64 text that
        /// GetEncryptSK sealed, and DecodeString turns it back into the original string. Any
        /// failure returns "".
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                var colx = new CertificateCollectionXClass();
                b64x = new Base64XClass();
                colx.CF_KeyUsage = 16; colx.CryptoInterface = 3;
                // The count from Load is not checked before the dialog.
                colx.Load();
                Encrycrtx = colx.SelectCertificateDialog();
                Encrycrtx.Quiet = 1;
                string cipherData = Encrycrtx.EnvOpen(strData);
                return b64x.DecodeString(cipherData);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GZTYCA数据解密异常：" + ex.Message + Environment.NewLine + "GZTYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        #region EPCLIENT4
        /// <summary>
        /// 返回EPClient4.0JS字符串
        /// </summary>
        /// <returns>JS代码</returns>
        public override System.Text.StringBuilder EpClientJS()
        {
            // Emits the page script. The global crtx holds the one certificate the page works
            // with: selectCertificate(true) points it at filter 32 and selectCertificate(false) at
            // filter 16. InitClientCert has to run first so the getters have a certificate.
            // EncCert switches to the encryption certificate, reads it and switches back to
            // signing, so later SignData calls still sign.
            StringBuilder sb = new StringBuilder();
            // ClientSignCertCN uses split('CN=')[1], which keeps everything after the first CN=,
            // trailing attributes included. Example: 'C=CN, CN=Unit A, O=X' yields 'Unit A, O=X',
            // unlike the comma cut in GetCertUnitName. CertSubjectKeyID and QianZhangInfo write
            // and return empty strings, and CheckPin returns 1 for any pwd.
            sb.AppendLine("var crtx= '';var b64x ='';");
            //锁初始化，用来读取锁，加载锁对象
            sb.AppendLine("function selectCertificate(isSign){var singleton=Singleton.getInstance();var netonex=singleton.getNetOneX();var colx=netonex.getCertificateCollectionX();var crtxNumber=colx.Load();if(crtxNumber==0){return false}if(isSign){colx.CF_KeyUsage=32}else{colx.CF_KeyUsage=16}colx.CryptoInterface=3;crtx=loadCertificate(colx);crtx.Quiet=1;return true};");
            //加载证书
            sb.AppendLine("function loadCertificate(colx){var crtx=null;var crtxNumber=colx.Load();if(crtxNumber==0){alert(\"浏览器中没有发现数字证书！\")}else{if(crtxNumber==1){crtx=colx.GetAt(0)}else{crtx=colx.SelectCertificateDialog()}}return crtx}; ");
            //设置ClientCert对象，登录系统必须调用设置一次
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return selectCertificate(true); }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            //获取序列号
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ var rtn = crtx.SerialNumberHex; $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');} }");
            //获取签名证书持有者CN名称
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ var rtn = crtx.Subject; var rtn1 = rtn.split('CN=')[1]; $$('[PID]CN').value=rtn1; return rtn1;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');} }");
            //签名公钥
            sb.AppendLine("EpCaObj.prototype.SignCert = function () { try{  var rtn = crtx.Content;$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');} }");
            //加密公钥
            sb.AppendLine("EpCaObj.prototype.EncCert = function () { try{ var rtn =''; if(selectCertificate(false)){ rtn = crtx.Content;}$$('[PID]EPublicKey').value=rtn; selectCertificate(true);return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}  }");
            //设备唯一标识
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn = crtx.SerialNumberHex; $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');} }");
            //主题密钥标识符
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = '';$$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');} }");
            //签章服务
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo  = function () { try{ $$('[PID]QZ').value=''; return '';}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}  }");
            //有效期
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{  var rtn = crtx.NotAfterSystemTime;$$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            //签名方法
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ $$('[PID]OrgData').value=OrgData; var rtn = crtx.PKCS1String(OrgData); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');} }");
            //验签方法
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ var singleton = Singleton.getInstance();var netonex = singleton.getNetOneX();var b64x = netonex.getBase64X(); var b64data = b64x.EncodeString(OrgData); var colx = netonex.getCertificateCollectionX(); colx.CF_KeyUsage = 32;colx.CryptoInterface = 3;var crtx = colx.CreateCertificateBase64(SingCerInfo);var result = crtx.PKCS1Verify(SinInfo, b64data);if (result == 0) {return true;} else {return false;}} catch(ex) { ThrowEx('验证签名失败！');} }");
            //加密方法
            sb.AppendLine("EpCaObj.prototype.Encrypt = function(OrgData) { try{ selectCertificate(false);b64x =$$('netonex').CreateBase64XInstance(); colx = $$('netonex').CreateCertificateCollectionXInstance(); var b64CertValue = Encrycrtx.Content; Encrycrtx = colx.CreateCertificateBase64(b64CertValue); return Encrycrtx.EnvSeal(b64x.EncodeString(OrgData));}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            //解密方法
            sb.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData) { try{selectCertificate(false);colx = $$('netonex').CreateCertificateCollectionXInstance(); b64x = $$('netonex').CreateBase64XInstance(); colx.CF_KeyUsage=16; colx.CryptoInterface = 3; colx.load(); var cipherData = Encrycrtx.EnvOpen(JiaMiData);  return b64x.DecodeString(cipherData);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            //颁发机关
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return crtx.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            //检测口令方法
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            return sb;
        }
        /// <summary>
        /// 在aspx文件中加入插件所需要的相应HTML代码
        /// </summary>
        /// <returns>HTML代码</returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // The div's netonexid 'netonex' is the id that the emitted Encrypt and Decrypt
            // functions look up with $$('netonex'). The two object tags carry the same class id
            // with 32- and 64-bit codebases.
            sb.AppendLine("<div action='netonex' netonexid='netonex' activex32_codebase='../javascript/NetONEX32.v1.3.3.0.cab'activex64_codebase='../javascript/NetONEX64.v1.3.3.0.cab' npapi_codebase='../javascript/npNetONE.v1.3.3.0.msi'version='1.3.3.0' debug='1'logshowid='divlog'><object width='1' height='1' classid='CLSID:EC336339-69E2-411A-8DE3-7FF7798F8307'codebase='NetONEX32.v1.3.1.0.cab#Version=1,3,3,0' id='ntx'></object><object width='1' height='1' classid='CLSID:EC336339-69E2-411A-8DE3-7FF7798F8307'codebase='NetONEX64.v1.3.1.0.cab#Version=1,3,3,0'></object></div>");
            return sb;
        }
        /// <summary>
        /// 返回签章元素CLASSID
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            // No seal element class id is used for this CA.
            return "";
        }
        public override string ZhengShuType()
        {
            return "2";
        }
        public override int CheckUserPin(string strPwd)
        {
            // No PIN check is made; 2 is returned for any strPwd.
            return 2;
        }
        public override int GetCerType()
        {
            return 1;
        }
        #endregion
        /// <summary>
        /// Returns a fixed set of three Base64 values under the labels for original data,
        /// certificate and signature value. JS_GZTYCAImp returns the same set.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>()
            {
                { "数据原文", "MQ==" },
                { "数据公钥", "MIIDOzCCAiOgAwIBAgIPBwAFIBYRMBEAAAAAEZEoMA0GCSqGSIb3DQEBBQUAME8xCzAJBgNVBAYTAkNOMTEwLwYDVQQKDChHVUlaSE9VIEVMRUNUUk9OSUMgQ0VSVElGSUNBVEVTIENPLixMVEQuMQ0wCwYDVQQDDARHWkNBMB4XDTE2MTEyOTE2MDAwMFoXDTE3MTEyOTE2MDAwMFowZTELMAkGA1UEBhMCQ04xEjAQBgNVBAgMCei0teW3nuecgTESMBAGA1UEBwwJ6LS16Ziz5biCMRYwFAYDVQQKDA3pgbXkuYnmtYvor5UxMRYwFAYDVQQDDA3pgbXkuYnmtYvor5UxMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCZN9Rual95CZ0aZhRfZR78gD6AGZbbCxH7/wLOGlYcv+hdYuumrW+om1tk/bDXHGi1fGNRztLqXOVGMoZXNNQ/iy4bV6DEbdJxCgcQPZ/XG1x7bixtSGFwQhyjWGEwXbBMtYjqpMPw2GwpKmdT2zmA/mw5VURbews/UWwCiiNQqQIDAQABo4GBMH8wHwYDVR0jBBgwFoAUxVNxJTI/CgJzXtr0xlZted11RmEwHQYDVR0OBBYEFAgXf+FtZwYApfDnLODEP7p/XUyMMAsGA1UdDwQEAwIGwDARBggqgRzQFAQBBAQFEwMyNDIwHQYFKlYVAQMEFAwSMDM5MjAyMDE2MTEzMDM2MzkwMA0GCSqGSIb3DQEBBQUAA4IBAQBbvj6puarX8qj7ZDPtkTNIa/jgYAUXzY5xWhQb3xkzx05OrO3H/zZyAbh7+ORQ/MztXgb1AO/uJFFh6i08fbhnukLppYx7wNBbd9SElAV6B+5A2t7wFjMeRKcy/ucEAP6uZsEkZAKTkKrwWzaV/UfSG/h3tQFASMpnuePvHG8Y0YIJn/bRymfsUdHEhynDRwa5X1p9FL0/D41ZHS+G9Kc+VeW+TyPK9RK8878ewY9D1JZxti8bdGjJu23XxZcn1VItFEUDoIxFcp49OyFG/iHCon7r/TpbeYOVxjrT5SATmpdThIz+7TOuW92yyvEgOlOEkOq0ytl9NNrQW/FApeM3" },
                { "数据签名值", "Gvwts6IXA9/l+WCEEywQLd6XsLOCqnS/ifFx5kGY79MJn8lvycfAqO2iATZZ9ut4ge49DS2Q8aGBF7oX4UvnWQ3cpKhKGdnqIeCSuMug0BZCgmlqmBGvpspFCklkujQaFRPcGzftHPfL8cibn4VPYdm4onj2Qe3eTNBhWZl8qE0=" }
            };
         }
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            // TrimEnd followed by "/" leaves exactly one trailing slash: ApplicationPath "/" gives
            // "/", and "/app" gives "/app/". HttpContext.Current is read directly, so this needs
            // an active request.
            string root = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + root + "JavaScript/jquery.js\"></script>");
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + root + "JavaScript/jquery.sprintf.js\"></script>");
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + root + "JavaScript/objectclass.js\"></script>");
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + root + "JavaScript/netonex.base.src.js\"></script>");
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + root + "JavaScript/netonex.singleton.js\"></script>");
            return sb;
        }
        #endregion
    }
}
