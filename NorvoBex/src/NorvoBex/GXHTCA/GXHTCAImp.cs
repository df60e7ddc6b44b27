/*
 * Connects one certificate device to the CommonCA contract. It loads a signing certificate and an
 * encryption certificate through an EpCertToolLib certificate collection, then answers requests
 * for serial number, subject, expiry, issuer, signing, verifying, encrypting and decrypting from
 * them. CAInit must run first because it creates the collection that InitSignCer and InitEncCer
 * load from. CertInit then fills the certificate fields that most getters read. The class also
 * emits browser script and object tags that repeat the same certificate selection and operations
 * on the client page.
 */
using System;
using System.Windows.Forms;
using log4net;
using NorvoBex;
using System.Text;
using System.IO;
using System.Configuration;
using System.Collections.Generic;
using NorvoBex.GXHTCA;
using System.Management;

namespace NorvoBex.GXHTCA
{
    /// <summary>
    /// SignCer holds the signing certificate that InitSignCer chose, and EncCer holds the
    /// encryption one. Most public methods catch exceptions, log them through ShowLog or WriteLog,
    /// and return "", 0 or a fixed fallback. Callers must therefore check return values instead of
    /// expecting exceptions; GetCerType is the exception and lets errors through.
    /// </summary>
    class GXHTCAImp : CommonCA
    {
        //适配CA里面特有的值////
        private EpCertToolLib.CertificateX SignCer;
        /// <summary>
        /// GetCertEncrypt, the device branch of GetEncryptSK and GetDecryptSK read this field
        /// without reloading it. When CertInit has not succeeded it is null, and each of those
        /// calls ends in its catch block and returns "".
        /// </summary>
        private EpCertToolLib.CertificateX EncCer;
        /// <summary>
        /// Both Init methods share this one collection, changing its key-usage filter and reloading
        /// it, so whichever ran last decides what it holds. CAClose sets it to null. DataVerify
        /// creates it when it is null, and GetDeviceNum and IsPersionalKey create a fresh one on
        /// their reload paths.
        /// </summary>
        private EpCertToolLib.CertificateCollectionX certX;
        ////
        public override int CAType()
        {
            //GXHTCA
            return 269;
        }
         
        /// <summary>
        /// The CAType argument is not read. Success only means the collection object could be
        /// created and returns 1; a creation failure is logged and returns 0.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                certX = new EpCertToolLib.CertificateCollectionXClass();
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("GXHTCA驱动初始化异常：" + ex.Message+Environment.NewLine+"GXHTCA错误堆栈为："+ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// GetProgID returns this same array instance, so a caller that writes into it changes what
        /// later calls return.
        /// </summary>
        private string[] ProgIDS = { "", "" };
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// After this, CertInit fails inside InitSignCer and returns 0 until CAInit runs again. The
        /// certificate getters return "" because dereferencing the null fields is caught.
        /// </summary>
        public override void CAClose()
        {
            certX = null;
            SignCer = null;
            EncCer = null;
        }

        public override string GetIssuer()
        {
            // A non-empty GXHTCAIssuer app setting takes priority. Only a missing or empty value
            // falls back to the built-in list.
            string retStr = ConfigurationManager.AppSettings["GXHTCAIssuer"];
            if (string.IsNullOrEmpty(retStr))
            {//广西合天包
                // Built-in list of issuer distinguished names, joined with semicolons.
                retStr = "CN = Guangxi CA,OU = GXCA,O = GXCA,L = Nanning,S = Guangxi,C = CN;CN=Guangxi SM2 CA,OU=GXCA,O=GXCA,L=Nanning,ST=Guangxi,C=CN;C=CN, O=北京天威诚信电子商务服务有限公司, OU=SM2证书系统, CN=天威诚信数字认证中心CACN=Shen Zhen iTrusChina Class Enterprise Subscriber CA SM2 - Test, OU=测试部试用, O=天诚安信试用, C=CN;CN=HNCA,O=HeNan Certificate Authority,L=ZhengZhou,S=HeNan,C=CN";
            }
            return retStr;
        }

        /// <summary>
        /// 初始化签名证书证书
        /// </summary>
        /// <returns></returns>
        public bool InitSignCer()
        {
            try
            {
                // Restricts Load to certificates that match the signing filter. InitEncCer sets
                // another value on the same collection, so every Init call has to set the filter
                // again before loading.
                certX.CF_KeyUsage = 0x20;
                certX.Quiet = 0;
                certX.DEBUG = 0;
                // Load returns how many certificates passed the filter, and that count picks the
                // branch. A count of 0 returns false, 1 takes that certificate without asking, and
                // 2 or more opens the library's selection dialog.
                int iCnt = certX.Load();
                if (iCnt == 0)//一把都没有
                { 
                    return false;
                }
                else if (iCnt == 1)
                {
                    SignCer = certX.GetAt(0);
                    return true;
                }
                else// 两把及以上
                {
                    SignCer = certX.SelectCertificateDialog();
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Errors from Load or the dialog are not logged here. The caller only sees false,
                // and SignCer keeps whatever value it had before.
                return false;

            }
        }

        /// <summary>
        /// 初始化加密证书
        /// </summary>
        /// <returns></returns>
        public bool InitEncCer()
        {
            try
            {
                // Same steps as InitSignCer but with the encryption filter. Because it reloads the
                // shared collection, certX holds encryption certificates afterwards.
                certX.CF_KeyUsage = 0x10;
                certX.Quiet = 0;
                certX.DEBUG = 0;
                int iCnt = certX.Load();
                if (iCnt == 0)//一把都没有
                {
                    return false;
                }
                else if (iCnt == 1)
                {
                    EncCer = certX.GetAt(0);
                    return true;
                }
                else// 两把及以上
                {
                    EncCer = certX.SelectCertificateDialog();
                    return true;
                }
            }
            catch (System.Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// 初始化证书
        /// </summary>
        /// <param name="CertType"></param>
        /// <returns></returns>
        public override int CertInit(int CertType,string szSignCert,string szEncCert)
        {
            try
            {
                // Returns 1 only when both loads find at least one certificate, so the user may
                // see two selection dialogs. Because of &&, a failed signing load skips InitEncCer
                // entirely. CertType, szSignCert and szEncCert are not read.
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
                ShowLog("GXHTCA证书初始化异常：" + ex.Message + Environment.NewLine + "GXHTCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 读取证书序列号。
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // Lowercases the serial number, so "5A0F" becomes "5a0f". The script's
                // ClientSignCertSN lowercases it the same way, so server and page produce the same
                // form.
                return SignCer.SerialNumber.ToLower();
            }
            catch (Exception ex)
            {
                ShowLog("GXHTCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "GXHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            
        }

        /// <summary>
        /// 读取证书使用者，方便使用者选择调用哪个证书信息
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                string retStr = "";
                // When the friendly name contains '@', only the second field is returned:
                // "x@Unit@0" gives "Unit", and "a@" gives "". A name without '@' is returned
                // whole. The script's ClientSignCertCN applies the same rule.
                string CertInfo = SignCer.FriendlyName;
                if (CertInfo.Contains("@"))
                {
                    retStr = CertInfo.Split('@')[1];
                }
                else
                {
                    retStr = CertInfo;
                }

                return retStr;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GXHTCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "GXHTCA错误堆栈为："+ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 读取证书有效期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                // Passes the library's expiry value through exactly as the library formats it,
                // without parsing.
                return SignCer.NotAfterSystemTime;
            }
            catch (Exception ex)
            {
                ShowLog("GXHTCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "GXHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 读取证书颁发者信息
        /// 格式：CN = Guangxi CA,OU = GXCA,O = GXCA,L = Nanning,S = Guangxi,C = CN
        /// </summary>
        /// <param name="WhichDN">传入参数废弃，目前返回全部证书颁发者信息</param>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // WhichDN is ignored; the whole issuer string of the signing certificate is
                // returned.
                return SignCer.Issuer;
            }
            catch (Exception ex)
            {
                ShowLog("GXHTCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "GXHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 读取证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                // Reloads the signing certificate first, so the selection dialog can appear again.
                // The bool result is ignored, so a failed reload leaves the earlier SignCer in
                // use.
                InitSignCer();
                return SignCer.Content;
            }
            catch (Exception ex)
            {
                ShowLog("GXHTCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "GXHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 签名
        /// </summary>
        /// <param name="strData">待签名信息</param>
        /// <param name="nDigest">电子签名使用摘要算法枚举值，此处未使用</param>
        /// <returns></returns>
        public override string SignData(string strData, Int16 nDigest)
        {
            try
            {
                //每次签名前重新加载签名证书
                InitSignCer();
                // Signs with the freshly reloaded signing certificate. nDigest is not passed on.
                // Any failure, including a null certificate, is logged together with the original
                // text and returns "".
                return SignCer.PKCS1String(strData);
            }
            catch (Exception ex)
            {
                ShowLog("GXHTCA签名异常：" + ex.Message + Environment.NewLine + "GXHTCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// 验签
        /// </summary>
        /// <param name="strOrgData">原文</param>
        /// <param name="strCer">证书公钥</param>
        /// <param name="StrDs">签名值</param>
        /// <param name="nDigest"></param>
        /// <returns></returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, Int16 nDigest,string strAddress,Int16 intPort,Int16 intSerVerify)
        {
            try
            {
                // Verification does not depend on CertInit. It only needs a collection to build a
                // certificate from the Base64 text in strCer, so a collection is created if
                // CAClose or a skipped CAInit left it null.
                if (certX == null)
                {
                    certX = new EpCertToolLib.CertificateCollectionXClass();
                }
                EpCertToolLib.CertificateX verifyCer = certX.CreateCertificateBase64(strCer);
                // PKCS1Verify reports success as 0, compared here as text. Any other result gives
                // "0", so the answer is always the string "1" or "0". nDigest, strAddress, intPort
                // and intSerVerify are not read.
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
                ShowLog("GXHTCA验签异常：" + ex.Message + Environment.NewLine + "GXHTCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// Returns "0" for every input without checking anything.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            return "0";
        }

        /// <summary>
        /// 读取证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Does not reload the certificate, so it depends on an earlier successful
                // CertInit.
                return EncCer.Content;
            }
            catch (Exception ex)
            {
                ShowLog("GXHTCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "GXHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 对称数据加密，封装中将strData即对称密钥加密成带base64编码的字符串；
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCertPath"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string retStr;
            // An existing file path selects the certificate-file branch. Any other path, including
            // null or empty, falls back to the encryption certificate loaded from the device.
            if (File.Exists(strCertPath))
            {
                try
                {
                    ShowLog("\tGXHTCA使用软证书加密");
                    // Removes the PEM BEGIN and END lines and every line break so that only the
                    // Base64 body reaches CreateCertificateBase64. "\r\n" is removed first, then
                    // any lone "\r" or "\n". This branch still uses certX, so CAInit must have
                    // run.
                    string scert = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                    scert = scert.Replace("\r", "");
                    scert = scert.Replace("\n", "");
                    EpCertToolLib.CertificateX fileCer = certX.CreateCertificateBase64(scert);
                    retStr = fileCer.PublicEncrypt(strData);
                }
                catch (Exception ex)
                {
                    ShowLog("GXHTCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "GXHTCA错误堆栈为：" + ex.StackTrace);
                    retStr = "";
                }
            }
            else
            {
                try
                {
                    ShowLog("\tGXHTCA使用CA锁加密");
                    // Uses the EncCer loaded by CertInit. Unlike the script's Encrypt function, it
                    // does not call InitEncCer first.
                    retStr = EncCer.PublicEncrypt(strData);
                }
                catch (Exception ex)
                {
                    ShowLog("GXHTCA读Key加密异常：" + ex.Message + Environment.NewLine + "GXHTCA错误堆栈为：" + ex.StackTrace);
                    retStr = "";
                }

            }
            return retStr;
        }

        /// <summary>
        /// 使用加密证书即锁内证书进行数据解密操作
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Sets Quiet to 1 on both the collection and the certificate before decrypting,
                // whereas the Init methods set it to 0. The script's Decrypt does the same.
                certX.Quiet = 1;
                EncCer.Quiet = 1;
                // A null strData throws on ToString and, like a missing EncCer, is caught and
                // returns "".
                return EncCer.PrivateDecrypt(strData.ToString());
            }
            catch (Exception ex)
            {
                ShowLog("GXHTCA数据解密异常：" + ex.Message + Environment.NewLine + "GXHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 动态生成前台JS内容，为签名验签访问证书信息提供接口，该js只在body加载完毕后运行，方后面函数等调用标准函数名即可。
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            // Reads the key from GXLicenseKey and splices it into the single-quoted second
            // argument of ReadImgData in QianZhangInfo.
            string strLicence = ConfigurationManager.AppSettings["GXLicenseKey"];

            if (String.IsNullOrEmpty(strLicence))
            {
                strLicence = "|LICENSE_KEY_PLACEHOLDER";
            }
            // Page-level globals shared by the generated functions. SignCer and EncCer mirror the
            // server fields, but they live in the browser.
            sb.AppendLine("var SignCer=null; var EncCer=null;var Encrycrtx='';");

            // Client versions of InitSignCer and InitEncCer, using 32 and 16 as filters. Unlike
            // the server code, any count other than 1, including 0, goes to
            // SelectCertificateDialog.
            sb.AppendLine("function InitSignCer(){ try{ $$('CertificateCollectionX').CF_KeyUsage = 32; $$('CertificateCollectionX').Quiet = 0; $$('CertificateCollectionX').DEBUG = 0; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);} else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}return true;}catch(ex){ThrowEx('初始化签名证书选择模式失败！');return false;}}");
            sb.AppendLine("function InitEncCer(){ try{ $$('CertificateCollectionX').CF_KeyUsage = 16; $$('CertificateCollectionX').Quiet = 0; $$('CertificateCollectionX').DEBUG = 0; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{ EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}return true;}catch(ex){ThrowEx('初始化加密证书选择模式失败！');return false;}}");
            // The page has to call InitClientCert before the getters below, because they read
            // SignCer and EncCer and report a failure through ThrowEx when those are still null.
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ if(InitSignCer()&&InitEncCer()) return true; return false;}catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // Each getter writes its result into the page element whose id is the literal "[PID]"
            // followed by a suffix such as SN, CN or PublicKey, and also returns the value.
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ var rtn = SignCer.SerialNumber.toLowerCase(); $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{var cn = SignCer.FriendlyName;if(cn.indexOf('@') == -1){$$('[PID]CN').value=cn; return cn;}  var rtn = cn.split('@')[1];$$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.SignCert = function () { try{ var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.EncCert = function () { try{ var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // Reads the device number from the DeviceAx object. An empty number combined with a
            // 'Guangxi CA' issuer shows the same upgrade message that GetDeviceNum shows on the
            // server.
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn = $$('DeviceAx').Alvorio_GetDevSN(0);if(rtn ==''&&SignCer.Issuer.lastIndexOf('Guangxi CA')>0){alert('您的证书需要升级，请联系CA办理机构。');} $$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // xh is not read; the image data comes from the EpAx object, read with the license
            // key.
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{  var rtn = $$('EpAx').ReadImgData(0,'" + strLicence + "'); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ InitSignCer();$$('[PID]OrgData').value=OrgData; var rtn = SignCer.PKCS1String(OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Returns false early when the certificate or signature is empty, or when no
            // certificate can be built. Success is a PKCS1Verify result of 0, as in DataVerify.
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ if(SingCerInfo==''||SinInfo=='') return false;var VerCer = $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo);if(VerCer == null) return false; return VerCer.PKCS1Verify(SinInfo, OrgData)== 0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
            sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ InitEncCer(); return EncCer.PublicEncrypt(OrgData); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            // Tries the device certificate first and calls DecryptForOld when that yields an empty
            // string. The result then passes IsValidSk. Any exception here returns '' rather than
            // calling ThrowEx.
            sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData){try{ var rtn = '';if (JiaMiData == '')return '';InitEncCer(); $$('CertificateCollectionX').Quiet = 1; EncCer.Quiet = 1; rtn =  EncCer.PrivateDecrypt(JiaMiData);if(rtn == '') rtn = DecryptForOld(JiaMiData);return IsValidSk(rtn,''); }catch(ex) {  return '';}}");
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(28, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return SignCer.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("var ZtbDN= new Array('O=GuangXi Certificate Authority Ltd., OU=Technical and Service Dept., CN=GuangXi Enterprise Identity CA','O=GuangXi Certificate Authority Ltd., OU=Technical and Service Dept., CN=GuangXi Individual Identity CA','O=GuangXi Certificate Authority Ltd., OU=For Intranet Using, CN=Guangxi Individual CA for Intranet');var CurCert;var RecvCerts;");
            // Keeps certificates whose lowercased issuer contains 'guangxi' after position 0,
            // indexing the collection from 1. dateFlag 0 keeps all, 1 keeps those valid now, 2
            // keeps valid ones where JSDateAdd(validTo,-30) is already past, 3 keeps those not yet
            // valid or expired, and any other value keeps all.
            sb.AppendLine("function filterCerts(dateFlag){var m_certs=new Array();var iTrusPTA=$$('iTrusPTA');var t_Certs=iTrusPTA.MyCertificates;var now=new Date();if(parseInt(t_Certs.Count)>0){for(var j=1;j<=parseInt(t_Certs.Count);j++){var t_Issuer=t_Certs(j).Issuer;t_Issuer=t_Issuer.toLowerCase();if(t_Issuer.indexOf('guangxi')>0){var validFrom=new Date(t_Certs(j).validFrom);var validTo=new Date(t_Certs(j).validTo);switch(dateFlag){case 0:m_certs.push(t_Certs(j));break;case 1:if(validFrom<now&&now<validTo){m_certs.push(t_Certs(j))}break;case 2:if(JSDateAdd(validTo,-30)<now&&now<validTo){m_certs.push(t_Certs(j))}break;case 3:if(now<validFrom||validTo<now){m_certs.push(t_Certs(j))}break;default:m_certs.push(t_Certs(j));break}}}}return m_certs}");
            // More than two matching certificates, or none, goes to ThrowEx. With two, the one
            // with the later ValidTo becomes CurCert, and a tie picks the second. The chosen
            // certificate is added to RecvCerts.
            sb.AppendLine("function InitClientCertPTA (){RecvCerts=new ActiveXObject('PTA.Certificates');try{AllCerts=filterCerts(0)}catch(ex){ThrowEx('证书读取异常，请检查设备是否插好!')}if(AllCerts.length>2){ThrowEx('系统检测到您有多把锁，请只插入一把！')}else if(AllCerts.length==2){var d0=new Date(AllCerts[0].ValidTo);var d1=new Date(AllCerts[1].ValidTo);if(d0>d1)CurCert=AllCerts[0];else CurCert=AllCerts[1];RecvCerts.add(CurCert);return true}else if(AllCerts.length==1){CurCert=AllCerts[0];RecvCerts.add(CurCert);return true}else if(AllCerts.length<1){ThrowEx('证书读取异常，找不到可用的证书!')}}");
            // Decryption used only as the fallback inside Decrypt. It first runs InitClientCertPTA
            // so that a certificate is selected.
            sb.AppendLine("function DecryptForOld (JiaMiData) {try{ InitClientCertPTA(); return $$('iTrusPTA').DecryptMessage(JiaMiData,0x01);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            // Strips all whitespace from the issuer before searching, so 'CN = Guangxi CA' becomes
            // 'CN=GuangxiCA' and matches. IsPersionalKey does a similar check on the server.
            sb.AppendLine("EpCaObj.prototype.IsOldGXCA = function () { try{ if(SignCer.Issuer.replace(/\\s*/g,\"\").lastIndexOf('CN=GuangxiCA')>1)return true;return false;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // Builds the pattern as text and evals it into a regular expression. With input '', as
            // Decrypt passes, only A-Z, a-z, 0-9, '+', '/' and '=' are allowed. An empty str fails
            // the '+' quantifier and also returns ''.
            sb.AppendLine("function IsValidSk(str,input) { var reg='/^[a-zA-Z0-9+/='+input+']+$/'; if(!eval(reg).test(str)){return '';}return str;  }");

            return sb;
        }


        /// <summary>
        /// 动态生成要插入到HTML中的对象
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // These ids must match the $$('...') lookups in EpClientJS. Zero width and height keep
            // the objects invisible on the page.
            sb.AppendLine("<object classid='CLSID:CC2C2666-0F13-4B0D-A24C-CD1BD96163EB' width='0' height='0' id='CertificateCollectionX'></object>");
            sb.AppendLine("<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");//设备唯一识别符
            sb.AppendLine("<object classid='clsid:F32F809F-EFD4-4AE2-962F-758F775D9FA3' height='0' width='0' id='EpAx' ></object>");
            return sb;
        }


        /// <summary>
        /// 动态生成要插入到HTML中的js调用
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            // Emits no extra script for this device and returns an empty builder, never null.
            StringBuilder sb = new StringBuilder();

            return sb;
        }

        /// <summary>
        /// 获取插件相关的各种名称
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// 证书类型
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            return "2";
        }


        /// <summary>
        /// Hosts the DocEdit control on a form that is never shown, with BeginInit and EndInit
        /// around adding it. The result is 1 when CheckUserPin returns 1, 0 for any other value,
        /// and 2 when anything throws.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            AxIWEBOALib.AxDocEdit axDocEdit1 = null;
            System.Windows.Forms.Form form = null;

            try
            {
                axDocEdit1 = new AxIWEBOALib.AxDocEdit();
                form = new System.Windows.Forms.Form();
                ((System.ComponentModel.ISupportInitialize)(axDocEdit1)).BeginInit();
                form.Controls.Add(axDocEdit1);
                ((System.ComponentModel.ISupportInitialize)(axDocEdit1)).EndInit();
                return axDocEdit1.CheckUserPin(0x64, strPwd, "") == 1 ? 1 : 0;

            }
            catch (Exception)
            {
                return 2;
            }
            finally
            {
                // Runs on every path, including exceptions. The null checks cover a failure while
                // the control or form was still being created.
                if (form != null)
                {
                    form.Close();
                }
                
                //关闭CAAx
                if (axDocEdit1 != null)
                {
                    axDocEdit1.Dispose();
                }
            }
        }

        /// <summary>
        /// 只支持VB或者vs编译的32位用户调用，即这样注册COM组件regsvr32 CertXDLL.dll
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            try
            {   
                // Reads the device serial through the CertX COM class. An empty serial leads to a
                // fresh collection and a signing-certificate reload so the issuer can be checked.
                HSICCERTXLib.CertXClass axCertX1 = new HSICCERTXLib.CertXClass();
                string strDevSN = axCertX1.Alvorio_GetDevSN(0).ToString();
                if (string.IsNullOrEmpty(strDevSN))
                {
                    certX = new EpCertToolLib.CertificateCollectionXClass();
                    if (InitSignCer())
                    {
                        // The match is on the spaced form 'CN = Guangxi CA'. The message box
                        // blocks the calling thread, and the method still returns "" afterwards.
                        if (SignCer.Issuer.Contains("CN = Guangxi CA"))
                        {
                            System.Windows.Forms.MessageBox.Show("您的证书需要升级，请联系CA办理机构。");
                        }
                    }
                    return "";
                }
                else
                {
                    return strDevSN;
                }

            }
            catch (Exception ex)
            {
               
                WriteLog(LogLevel.Error, "GXHTCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "GXHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {
                

            }
        }

        /// <summary>
        /// Same serial read without the empty-value check or the message box. lic is not read.
        /// </summary>
        public override string GetDeviceNumWithLic(string lic)
        {
            try
            {
                HSICCERTXLib.CertXClass axCertX1 = new HSICCERTXLib.CertXClass();

                string strDevSN = axCertX1.Alvorio_GetDevSN(0).ToString();
                return strDevSN;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GXHTCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "GXHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {

            }
        }

        /// <summary>
        /// 获取单位证书、军委证书、个人证书类型
        /// 返回0表示个人证书
        /// 返回1 表示单位证书
        /// 返回 2表示军委证书
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            // Reloads the signing certificate, which may show the dialog. There is no try block,
            // so exceptions reach the caller.
            InitSignCer();
            string s = this.SignCer.FriendlyName;
            // A name without '@' returns 0. Otherwise the first character of the third '@' field
            // decides: "a@Unit@0x" gives 1, a '1' gives 2, and anything else gives 0. A name with
            // only one '@', or an empty third field, throws IndexOutOfRangeException.
            if (s.IndexOf('@') == -1)	//若没有"@"，表示证书大于32字符。
            {
                return 0;
            }
            else
            {
                string[] s_UkeyInfo = s.Split('@');
                if (s_UkeyInfo[2][0] == '0')
                    return 1;
                else if (s_UkeyInfo[2][0] =='1')
                    return 2;
                else
                    return 0;
            }
        }

        /// <summary>
        /// Returns "1" without inspecting any certificate.
        /// </summary>
        public override string CheckCert()
        {
            return "1";
        }

        public override bool NeedRootCheck()
        {
            return false;
        }

        /// <summary>
        /// 返回一个测试数据信息
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Fixed sample consisting of an original text, a Base64 certificate and a Base64
            // signature. Callers must look each one up by these exact Chinese key strings.
            Dictionary<string, string> retDic = new Dictionary<string, string>();
            retDic.Add("数据原文", "MQ==");
            retDic.Add("数据公钥", "MIIDUzCCAvigAwIBAgIKIgAAAAAAAAniiTAKBggqgRzPVQGDdTBoMQswCQYDVQQGEwJDTjEQMA4GA1UECAwHR3Vhbmd4aTEQMA4GA1UEBwwHTmFubmluZzENMAsGA1UECgwER1hDQTENMAsGA1UECwwER1hDQTEXMBUGA1UEAwwOR3Vhbmd4aSBTTTIgQ0EwHhcNMjAxMTE3MTYwMDAwWhcNMjExMTE4MTU1OTU5WjCBrTELMAkGA1UEBhMCQ04xDzANBgNVBAgMBuW5v+ilvzEPMA0GA1UEBwwG5Y2X5a6BMScwJQYDVQQKDB7lvKDmn5LmtYvor5XmnInpmZDotKPku7vlhazlj7gxEjAQBgNVBAsMCea1i+ivlemDqDEuMCwGA1UEAwwl5bm/6KW/Q0FA5byg5p+SQDE0NTAxMDIxOTkwMDMwNzIyWDVAMTEPMA0GA1UELQwGQTAzMDAxMFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAER12I1R7DANU0TpiTPlHIYCj7RH254jCQlYZZwi/q8z6SXdR7yY0ZLjkHaKhEr6+9CaWbNyGIfKbM08K++xuBRKOCAUIwggE+MB8GA1UdIwQYMBaAFKSwdSvAG1eiN3NHufr5gDWgIXj6MB0GA1UdDgQWBBSQVqtk9ORo5Os7iLKhteYVLg/MyjALBgNVHQ8EBAMCBsAwgcEGA1UdHwSBuTCBtjCBhKCBgaB/pH0wezELMAkGA1UEBgwCQ04xEDAOBgNVBAgMB0d1YW5neGkxEDAOBgNVBAcMB05hbm5pbmcxDTALBgNVBAoMBEdYQ0ExDTALBgNVBAsMBEdYQ0ExFzAVBgNVBAMMDkd1YW5neGkgU00yIENBMREwDwYDVQQDEwhjYTExY3JsNDAtoCugKYYnaHR0cDovL3NtMi5neGNhLmNvbS5jbi9jcmwvY2ExMWNybDQuY3JsMCAGCGCGSAGG+EQCBBRTRjQ1MDEwMjE5OTAwMzA3MjJYNTAJBgNVHRMEAjAAMAoGCCqBHM9VAYN1A0kAMEYCIQDDk5sf6Wi0mUNhQl1IZdj1sBT2Nu4hJBM+sVOrOk3CXwIhAM8gVII2dXNJLLwW11hpmXrqQQrtSAnVNgtxxPu4MmHL");
            retDic.Add("数据签名值", "AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA/eGLW9WFMt/9NUHhyXyr69epgAIWLmLXAKeu3ExCWEQAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAB83FfXQxkdsXp85v0vRqhZYNcyHTaSep5eB+aQvDRKY=");
            return retDic;
        }

        public override bool IsPersionalKey()
        {
            try
            {
                // Loads certificates only when none is held yet, using a new collection. If either
                // load fails, the answer is true.
                if (SignCer == null)
                {
                    certX = new EpCertToolLib.CertificateCollectionXClass();
                    if (!(InitSignCer()&&InitEncCer()))
                    {
                        return true;
                    }
                }
                // Removes spaces before the search, so 'CN = Guangxi CA' also matches. Only that
                // issuer gives false; every other issuer and any exception give true.
                if (SignCer.Issuer.Replace(" ","").Contains("CN=GuangxiCA"))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                return true;
            }
        }

        public override bool IsNeedCheckCertEncrypt()
        {
            return false;
        }
    }


}
