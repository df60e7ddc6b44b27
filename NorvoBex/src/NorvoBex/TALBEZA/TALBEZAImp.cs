/*
 * Adapts a hardware certificate key, driven through the JITVCTKClass COM wrapper, to the CommonCA
 * contract, and also emits the browser script and object tags that drive the same key from a web
 * page. CAInit creates the COM object that the certificate-reading, signing, attached-signature
 * verification, envelope encryption and decryption methods share; CAClose drops it. After CAClose,
 * calls to those methods fall into their catch blocks. Most of those methods select the signing
 * ('SC') or encryption ('EC') certificate with SetCertEx just before reading or using it.
 * Server-side verification does not use the COM field: it loads an SDK assembly by reflection and
 * calls a remote service whose host and port come from the CAVerifyURL app setting.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;
using System.Text;
using System.Web;
using System.Windows.Forms;
using JITComVCTKLib;
using System.IO;

namespace NorvoBex.TALBEZA
{
    /// <summary>
    /// Return codes follow the CommonCA overrides: init methods give 1 for success and 0 for
    /// failure. String getters return an empty string after logging any exception, so callers must
    /// treat "" as failure.
    /// </summary>
    internal class TALBEZAImp : CommonCA
    {
        /// <summary>
        /// ActiveX ProgIDs reported through GetProgID for this CA type.
        /// </summary>
        private string[] ProgIDS = new string[]{ "HWPOSTIL.HWPostilCtrl.1", "JITComVCTK.JITVCTK.1" };
        /// <summary>
        /// Shared COM instance; it is null until CAInit succeeds and again after CAClose, and every
        /// method that dereferences it relies on that call order.
        /// </summary>
        private JITVCTKClass g_clsTALBEZA;

        /// <summary>
        /// Fixed type code this implementation reports to the CommonCA framework.
        /// </summary>
        public override int CAType() { return 15; }

        public override string[] GetProgID() { return ProgIDS; }

        /// <summary>
        /// The CAType argument is not consulted; success only means the COM class could be
        /// instantiated, and a failure such as an unregistered component is logged and reported as
        /// 0.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                g_clsTALBEZA = new JITVCTKClass();
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("HBEZCA驱动初始化异常：" + ex.Message + Environment.NewLine + "HBEZCA错误堆栈为：" + ex.StackTrace);

                return 0;
            }
        }

        /// <summary>
        /// Only releases the reference; any later call that touches g_clsTALBEZA throws
        /// NullReferenceException inside its try and returns the method's failure value.
        /// </summary>
        public override void CAClose()
        {
            g_clsTALBEZA = null;
        }

        /// <summary>
        /// The certificate arguments are not used here; the call sets choose type 1 on the shared
        /// COM object, and it throws (caught, returns 0) if CAInit has not run.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                this.g_clsTALBEZA.SetCertChooseType(1);
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("HBEZCA证书初始化异常：" + ex.Message + Environment.NewLine + "HBEZCA错误堆栈为：" + ex.StackTrace);

                return 0;
            }
        }

        /// <summary>
        /// Selects the signing certificate from the "MY" store, filtered by the fixed issuer DN,
        /// then returns the field that GetCertInfo yields for selector 2 unchanged.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                this.g_clsTALBEZA.SetCertEx("MY", "SC", "", "", "", "CN=HBCA, O=HuiBei Digital Certificate Authority Center CO.LTD, L=WUHAN, S=HUBEI, C=CN", "");
                return this.g_clsTALBEZA.GetCertInfo("SC", 2, "");
            }
            catch (Exception ex)
            {
                ShowLog("HBEZCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "HBEZCA错误堆栈为：" + ex.StackTrace);

                return "";
            }
        }

        /// <summary>
        /// Same selection as GetCertSN, but returns the field for selector 9, which is the same
        /// field the emitted ClientSignCertCN script reads.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                this.g_clsTALBEZA.SetCertEx("MY", "SC", "", "", "", "CN=HBCA, O=HuiBei Digital Certificate Authority Center CO.LTD, L=WUHAN, S=HUBEI, C=CN", "");
                return this.g_clsTALBEZA.GetCertInfo("SC", 9, "");
            }
            catch (Exception ex)
            {
                ShowLog("HBEZCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "HBEZCA错误堆栈为：" + ex.StackTrace);

                return "";
            }
        }

        /// <summary>
        /// Returns the raw string for selector 6; unlike the browser-side CertYouXiaoQi, no
        /// character replacement is applied here.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                this.g_clsTALBEZA.SetCertEx("MY", "SC", "", "", "", "CN=HBCA, O=HuiBei Digital Certificate Authority Center CO.LTD, L=WUHAN, S=HUBEI, C=CN", "");
                return this.g_clsTALBEZA.GetCertInfo("SC", 6, "");
            }
            catch (Exception ex)
            {
                ShowLog("HBEZCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "HBEZCA错误堆栈为：" + ex.StackTrace);

                return "";
            }
        }

        /// <summary>
        /// WhichDN is ignored and the fixed issuer DN text is returned, so the catch branch cannot
        /// be reached; the same literal is emitted for the browser in Bfjg.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                return "CN = HBCA O = HuiBei Digital Certificate Authority Center CO.LTD  L = WUHAN S = HUBEI C = CN";

            }
            catch (Exception ex)
            {
                ShowLog("HBEZCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "HBEZCA错误堆栈为：" + ex.StackTrace);

                return "";
            }
        }

        /// <summary>
        /// Returns the signing certificate string for selector 8, the same call the browser-side
        /// SignCert makes.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                this.g_clsTALBEZA.SetCertEx("MY", "SC", "", "", "", "CN=HBCA, O=HuiBei Digital Certificate Authority Center CO.LTD, L=WUHAN, S=HUBEI, C=CN", "");
                return this.g_clsTALBEZA.GetCertInfo("SC", 8, "");
            }
            catch (Exception ex)
            {
                ShowLog("HBEZCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "HBEZCA错误堆栈为：" + ex.StackTrace);

                return "";
            }
        }

        /// <summary>
        /// nDigest is not passed on; AttachSignStr receives an empty first argument and the data,
        /// and its output is returned as is. On failure the log line includes the original text.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                this.g_clsTALBEZA.SetCertEx("MY", "SC", "", "", "", "CN=HBCA, O=HuiBei Digital Certificate Authority Center CO.LTD, L=WUHAN, S=HUBEI, C=CN", "");
                return this.g_clsTALBEZA.AttachSignStr("", strData);
            }
            catch (Exception ex)
            {
                ShowLog("HBEZCA签名异常：" + ex.Message + Environment.NewLine + "HBEZCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);

                return "";
            }
        }

        /// <summary>
        /// Returns "1" when the signature checks out and "0" otherwise, including on exceptions.
        /// Note that DataVerifyOnServer uses the opposite convention.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // The COM verify result is compared as a string against "0". Because &&
                // short-circuits, GetData is read only after a successful verify, and its content
                // must equal strOrgData exactly. GetData is the same accessor GetDecryptSK reads
                // after DecryptEnvelop.
                if (Convert.ToString(this.g_clsTALBEZA.VerifyAttachedSign(StrDs)) == "0" && this.g_clsTALBEZA.GetData() == strOrgData)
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
                ShowLog("HBEZCA验签异常：" + ex.Message + Environment.NewLine + "HBEZCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);

                return "0";
            }
        }
        /// <summary>
        /// Resolves the SDK class used by DataVerifyOnServer. Both failure cases are turned into
        /// AlvorioCAException, which the caller's catch then logs.
        /// </summary>
        private Type GetDynCAType()
        {
            string currentExepath = "";
            // Inside an ASP.NET request the assembly is expected in the site's bin folder;
            // otherwise, as in a desktop host, it is taken from the executable's startup folder.
            if (HttpContext.Current != null)
            {
                currentExepath = HttpContext.Current.Server.MapPath(@"~\bin");
            }
            else
            {
                currentExepath = Application.StartupPath;
            }
            Assembly SDKASSem;
            try
            {
                // The path is built by plain concatenation with a backslash, so currentExepath
                // must not already end in one for the expected file name to be formed.
                SDKASSem = Assembly.LoadFile(currentExepath + @"\Interop.SVS_S_SDK_COMLib.dll");
            }
            catch
            {
                throw new AlvorioCAException(ErrorType.ParameterError, @"CA模块文件[Interop.SVS_S_SDK_COMLib.dll]丢失，请从DllImport获取。");
            }
            // The type is looked up by its full name; GetType returns null rather than throwing
            // when the name is absent, hence the explicit check.
            Type pType = SDKASSem.GetType("SVS_S_SDK_COMLib.CSVS_S_SDKClass");
            if (null == pType)
            {
                throw new AlvorioCAException(ErrorType.ParameterError, "CA模块丢失，请检查。");
            }
            return pType;
        }
        /// <summary>
        /// Returns "0" when the server reports a valid signature and "1" for any other result or
        /// exception. Only Ds is sent for verification.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // A fresh SDK object is created on each call, so no server settings carry over
                // between verifications.
                Type pType=GetDynCAType();
                object pObj = Activator.CreateInstance(pType);
                MethodInfo pMethodInfo = null;
                pMethodInfo = pType.GetMethod("SOF_SetServerInfo");
                if (null == pMethodInfo)
                {
                    throw new AlvorioCAException(ErrorType.ParameterError, "CA模块丢失，请检查。");
                }
                // CAVerifyURL must be "host:port". For example, "server:9000" splits to "server"
                // and 9000. A missing setting, a value without a colon, or a non-numeric port
                // throws here, and the call returns "1".
                string [] tmp=ConfigurationManager.AppSettings["CAVerifyURL"].Split(':');
                object[] param = new object[] {
                    tmp[0],
                    Convert.ToInt32(tmp[1]),
                    "/hbcaDSS/hbusiness",
                    30
                };
            
                // The hash method is set to SHA1 only when SOF_SetServerInfo returns 0. A non-zero
                // result does not stop the call, which goes on to verify without it.
                if (Convert.ToInt32(pMethodInfo.Invoke(pObj, param)) == 0)
                {
                    //HBCA环境下需要设置摘要算法
                    pMethodInfo = pType.GetMethod("SOF_SetHashMethod");
                    if (null == pMethodInfo)
                    {
                        throw new AlvorioCAException(ErrorType.ParameterError, "CA模块丢失，请检查。");
                    }
                    object[] p = new object[] {
                        "SHA1"
                    };
                    pMethodInfo.Invoke(pObj, p);
                }
                pMethodInfo = pType.GetMethod("SOF_VerifySignedDataPkcs7");
                object[] p2 = new object[] {
                    Ds
                };
                if (null == pMethodInfo)
                {
                    throw new AlvorioCAException(ErrorType.ParameterError, "CA模块丢失，请检查。");
                }
                // A null result or any non-zero value is reported as failure ("1").
                object verifyResult=pMethodInfo.Invoke(pObj, p2);
                if (null != verifyResult && Convert.ToInt32(verifyResult) == 0)
                    return "0";
                else
                    return "1";
            }
            catch (Exception ex)
            {
                // Unlike the other methods, failures here go through WriteLog at error level
                // instead of ShowLog.
                WriteLog(LogLevel.Error,"HBEZCA服务器验签异常：" + ex.Message + Environment.NewLine + "HBEZCA错误堆栈为：" + ex.StackTrace);

                return "1";
            }
        }

        /// <summary>
        /// Mirrors GetCertConext but selects the encryption ('EC') certificate and reads selector 8
        /// from it.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                this.g_clsTALBEZA.SetCertEx("MY", "EC", "", "", "", "CN=HBCA, O=HuiBei Digital Certificate Authority Center CO.LTD, L=WUHAN, S=HUBEI, C=CN", "");
                return this.g_clsTALBEZA.GetCertInfo("EC", 8, "");
                
            }
            catch (Exception ex)
            {
                ShowLog("HBEZCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "HBEZCA错误堆栈为：" + ex.StackTrace);

                return "";
            }
        }

        /// <summary>
        /// Encrypts to a certificate file when strCertPath names an existing file; otherwise,
        /// including when strCertPath is null, it uses the encryption certificate on the key.
        /// Returns "" if encryption throws.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
          
            string strRtn = "";
            // Only the COM calls below are inside try blocks; an exception while opening or
            // reading the file propagates to the caller.
            if (File.Exists(strCertPath))
            {
                string sCer = "";
                StreamReader sr = new StreamReader(strCertPath, Encoding.Default);
                string sLine;
                // Lines starting with "-----" are PEM armor lines and are dropped. The remaining
                // lines are joined with no separators, giving one base64 body string for SetCert.
                while((sLine = sr.ReadLine())!=null){
                    if (!sLine.StartsWith("-----")) sCer += sLine;
                }
                ShowLog("HBEZCA使用软证书加密");
                ShowLog("HBEZCA软证书:" + sCer);
                try
                {
                    // SetCert loads the certificate from the string instead of picking one from
                    // the store, so this branch does not depend on the key being inserted.
                    this.g_clsTALBEZA.SetCert("EC", "", "", "", "", sCer);
                    strRtn = this.g_clsTALBEZA.EncryptEnvelopStr("", strData);
                }
                catch (Exception ex)
                {

                    ShowLog("HBEZCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "HBEZCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("HBEZCA使用CA锁加密");
                try
                {
                    // Same store selection used by GetCertEncrypt, here followed by envelope
                    // encryption with that certificate.
                    this.g_clsTALBEZA.SetCertEx("MY", "EC", "", "", "", "CN=HBCA, O=HuiBei Digital Certificate Authority Center CO.LTD, L=WUHAN, S=HUBEI, C=CN", ""); 
                    strRtn = this.g_clsTALBEZA.EncryptEnvelopStr("", strData);
                }
                catch (Exception ex)
                {

                    ShowLog("HBEZCA读Key加密异常：" + ex.Message + Environment.NewLine + "HBEZCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            
            return strRtn;
        }

        /// <summary>
        /// DecryptEnvelop returns 0 on success, and the plaintext is then read back with GetData.
        /// Any other code is raised as an exception, so decryption failure and an empty plaintext
        /// both return "".
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                if (this.g_clsTALBEZA.DecryptEnvelop(strData) == 0)
                {
                    return this.g_clsTALBEZA.GetData(); 
                }
                else
                {
                    // Thrown inside the try on purpose, so the failure is logged by the catch
                    // below rather than escaping to the caller.
                    throw new AlvorioCAException(ErrorType.ParameterError, "解密失败！");
                }
            }
            catch (Exception ex)
            {
                ShowLog("HBEZCA数据解密异常：" + ex.Message + Environment.NewLine + "HBEZCA错误堆栈为：" + ex.StackTrace);

                return "";
            }
        }

        /// <summary>
        /// Builds JavaScript that defines EpCaObj.prototype methods calling the page objects 'Ocx'
        /// and 'DJAx' from EpClientObj, plus 'iWebOA'. Both branches emit the same calls. They
        /// differ only in whether results are also written into page fields.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder strClientJS = new StringBuilder();
            // With a custom layout the functions only return values. Otherwise they also store
            // each result in an element whose id begins with the literal '[PID]' prefix, which
            // this class leaves as written.
            if (UseCustomLayOut)
            {
                strClientJS.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                // InitSCert and InitECert repeat the server-side selection in the browser: choose
                // type 1, then the 'MY' store filtered by the same issuer DN. The functions call
                // them before each read.
                strClientJS.AppendLine("function InitSCert(){$$('Ocx').SetCertChooseType(1);$$('Ocx').SetCertEx('MY','SC',  '', '', '', 'CN=HBCA, O=HuiBei Digital Certificate Authority Center CO.LTD, L=WUHAN, S=HUBEI, C=CN', '');} ");
                strClientJS.AppendLine("function InitECert(){$$('Ocx').SetCertChooseType(1);$$('Ocx').SetCertEx('MY','EC',  '', '', '', 'CN=HBCA, O=HuiBei Digital Certificate Authority Center CO.LTD, L=WUHAN, S=HUBEI, C=CN', '');} ");
                // The hex bytes of selector 7 are decoded from the first '2A' byte onward into
                // characters, split on '**', and two characters are taken from position 1 of each
                // part. For example, '30 2A 31 32 33' becomes '*123' and yields '12'.
                strClientJS.AppendLine("EpCaObj.prototype.GetProjectID = function () {try{InitSCert();var result=$$('Ocx').GetCertInfo('SC',7,'2.4.16.11.7.1');var OidBytes=result.split(' ');var bStart=false;var val='';for(var i=0;i<OidBytes.length;i++){if(!bStart&&(OidBytes[i]=='2A')){bStart=true}if(bStart){var temp=parseInt(OidBytes[i],16);val+=String.fromCharCode(temp)}}var allID=val.split('**');var IDS=new Array(3);for(var i=0;i<allID.length;i++){IDS[i]=allID[i].substring(1,3)}return IDS; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

                strClientJS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ InitSCert(); return $$('Ocx').GetCertInfo('SC', 2, '');}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                strClientJS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ InitSCert(); return $$('Ocx').GetCertInfo('SC', 9, '')}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                strClientJS.AppendLine("EpCaObj.prototype.SignCert = function () {try{ InitSCert(); return $$('Ocx').GetCertInfo('SC', 8, '');}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                strClientJS.AppendLine("EpCaObj.prototype.EncCert = function () {try{ InitECert(); return $$('Ocx').GetCertInfo('EC', 8, '');}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                strClientJS.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ return $$('DJAx').GetValue('GET_KEY_SERIALNUMBER');}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

                strClientJS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                // JavaScript string replace changes only the first match, so a date like
                // '2020年01月02日' becomes '2020-01-02'.
                strClientJS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ InitSCert(); return $$('Ocx').GetCertInfo('SC', 6, '').replace('年', '-').replace('月', '-').replace('日', '');}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

                strClientJS.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ return $$('DJAx').GetValueEx('GET_SEAL_PREDEFBMP',xh,'gif',0,'');}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                strClientJS.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ InitSCert(); return $$('Ocx').attachsignstr('', OrgData);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                strClientJS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('Ocx').VerifyAttachedSign(SinInfo)=='0';}catch(ex){ThrowEx('数据验签出现异常!');}}");
                strClientJS.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ InitECert(); return $$('Ocx').EncryptEnvelopStr('',OrgData); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
                // A non-zero DecryptEnvelop code is thrown as an Error, so the catch message can
                // report it through ex.description.
                strClientJS.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{var i=$$('Ocx').DecryptEnvelop(JiaMiData);if(i==0){return $$('Ocx').GetData();}else{throw(new Error(-1,i))}}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                strClientJS.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'CN = HBCA O = HuiBei Digital Certificate Authority Center CO.LTD  L = WUHAN S = HUBEI C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");


                // Checks the PIN through the separate 'iWebOA' object, which EpClientObj does not
                // emit; the page must provide it.
                strClientJS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(4, pwd, 'HHUK JDZY CSP V3.0');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            }
            else
            {
                strClientJS.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                strClientJS.AppendLine("function InitSCert(){$$('Ocx').SetCertChooseType(1);$$('Ocx').SetCertEx('MY','SC',  '', '', '', 'CN=HBCA, O=HuiBei Digital Certificate Authority Center CO.LTD, L=WUHAN, S=HUBEI, C=CN', '');} ");
                strClientJS.AppendLine("function InitECert(){$$('Ocx').SetCertChooseType(1);$$('Ocx').SetCertEx('MY','EC',  '', '', '', 'CN=HBCA, O=HuiBei Digital Certificate Authority Center CO.LTD, L=WUHAN, S=HUBEI, C=CN', '');} ");
                strClientJS.AppendLine("EpCaObj.prototype.GetProjectID = function () {try{InitSCert();var result=$$('Ocx').GetCertInfo('SC',7,'2.4.16.11.7.1');var OidBytes=result.split(' ');var bStart=false;var val='';for(var i=0;i<OidBytes.length;i++){if(!bStart&&(OidBytes[i]=='2A')){bStart=true}if(bStart){var temp=parseInt(OidBytes[i],16);val+=String.fromCharCode(temp)}}var allID=val.split('**');var IDS=new Array(3);for(var i=0;i<allID.length;i++){IDS[i]=allID[i].substring(1,3)}return IDS; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

                // Same call as the custom-layout version, with the result also copied into the
                // '[PID]SN' field before it is returned.
                strClientJS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ InitSCert(); var rtn = $$('Ocx').GetCertInfo('SC', 2, '');$$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                strClientJS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ InitSCert(); var rtn = $$('Ocx').GetCertInfo('SC', 9, '');$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                strClientJS.AppendLine("EpCaObj.prototype.SignCert = function () {try{ InitSCert(); var rtn = $$('Ocx').GetCertInfo('SC', 8, '');$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                strClientJS.AppendLine("EpCaObj.prototype.EncCert = function () {try{ InitECert(); var rtn = $$('Ocx').GetCertInfo('EC', 8, '');$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                strClientJS.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn =$$('DJAx').GetValue('GET_KEY_SERIALNUMBER');$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

                strClientJS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('[PID]CK').value='';return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                strClientJS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ InitSCert(); var rtn = $$('Ocx').GetCertInfo('SC', 6, '').replace('年', '-').replace('月', '-').replace('日', '');$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

                strClientJS.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var rtn = $$('DJAx').GetValueEx('GET_SEAL_PREDEFBMP',xh,'gif',0,'');$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                // The original text is stored in '[PID]OrgData' before signing and the signature
                // in '[PID]DS' after it, so both can be posted together.
                strClientJS.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData;InitSCert(); var rtn = $$('Ocx').attachsignstr('', OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                strClientJS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('Ocx').VerifyAttachedSign(SinInfo)=='0';}catch(ex){ThrowEx('数据验签出现异常!');}}");
                strClientJS.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ InitECert(); return $$('Ocx').EncryptEnvelopStr('',OrgData); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
                strClientJS.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{var i=$$('Ocx').DecryptEnvelop(JiaMiData);if(i==0){return $$('Ocx').GetData();}else{throw(new Error(-1,i))}}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                strClientJS.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'CN = HBCA O = HuiBei Digital Certificate Authority Center CO.LTD  L = WUHAN S = HUBEI C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                strClientJS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(4, pwd, 'HHUK JDZY CSP V3.0');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            }
            
            return strClientJS;
        }
        /// <summary>
        /// Returns an empty builder; this CA adds no extra script for this hook.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder strClientJS4JS = new StringBuilder();

            return strClientJS4JS;
        }
        /// <summary>
        /// Emits zero-size ActiveX objects whose ids 'Ocx' and 'DJAx' are the names the EpClientJS
        /// script looks up, so both must be on the page before that script runs.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder strClientObj = new StringBuilder();
            strClientObj.AppendLine("<object classid='clsid:707C7D52-85A8-4584-8954-573EFCE77488' width='0' height='0' id='Ocx'></object>");
            strClientObj.AppendLine("<object classid='clsid:FF1FE7A0-0578-4FEE-A34E-FB21B277D561' height='0' width='0' id='DJAx'></object>");
            return strClientObj;
        }
        public override string EpClientAxdName()
        {
            return "";
        }
        /// <summary>
        /// Fixed value reported to the framework; it does not vary with the inserted key.
        /// </summary>
        public override string ZhengShuType()
        {
            return "2";
        }
        /// <summary>
        /// Returns 2 whatever password is passed; the browser-side CheckPin is the one that
        /// actually calls the key.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            return 2;
        }

        public override int GetCerType() { return 1; }
        /// <summary>
        /// Fixed base64 sample entries keyed by the labels for original text, public-key
        /// certificate and signature value.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>(){
                {"数据原文", "MQ=="},
                { "数据公钥", "MIID1jCCAz+gAwIBAgIQSL8wP1V88kVq275DYENxmzANBgkqhkiG9w0BAQUFADB5MQswCQYDVQQGEwJDTjEOMAwGA1UECAwFSFVCRUkxDjAMBgNVBAcMBVdVSEFOMTswOQYDVQQKDDJIdWlCZWkgRGlnaXRhbCBDZXJ0aWZpY2F0ZSBBdXRob3JpdHkgQ2VudGVyIENPLkxURDENMAsGA1UEAwwESEJDQTAeFw0xNzA2MDYwODEzMDdaFw0xODA2MDYwODEzMDdaMFwxCzAJBgNVBAYTAkNOMQ8wDQYDVQQIDAbmuZbljJcxDzANBgNVBAcMBuatpuaxiTErMCkGA1UEAwwi5paw54K55rWL6K+V5LqR5bmz5Y+w77yI5Y2O6Jm577yJMzCBnzANBgkqhkiG9w0BAQEFAAOBjQAwgYkCgYEAqVAiOGHojef+xWZ97TVmr81QdROriNup76z7J7+BgczVvzPdUDXDLECAuayYHo1wmyzy5SkRz2cLAxE57WPgl9oSzy+Pjbw8nWmHx5OYh9UPhGphJjbo9wKUSlFr01N0iD+QU1A+R5rJZeViKMGtV4c/7KfYhtrzA17W03ki2wECAwEAAaOCAXowggF2MB8GA1UdIwQYMBaAFFt6x6jV3alaHcJPyZOgFeRrksQ7MAwGA1UdEwQFMAMBAQAwEAYFVBALBwEEBwwFKjIyQiowgfAGA1UdHwSB6DCB5TA2oDSgMqQwMC4xCzAJBgNVBAYTAkNOMRAwDgYDVQQLDAdBREQxQ1JMMQ0wCwYDVQQDDARjcmw5MDGgL6AthitodHRwOi8vd3d3LmhiY2Eub3JnLmNuL2NybF9yc2ExMDI0L2NybDkuY3JsMHigdqB0hnJsZGFwOi8vMjIxLjIzMi4yMjQuNzQ6MTM4OS9DTj1jcmw5LE9VPUFERDFDUkwsQz1DTj9jZXJ0aWZpY2F0ZVJldm9jYXRpb25MaXN0P2Jhc2U/b2JqZWN0Y2xhc3M9Y1JMRGlzdHJpYnV0aW9uUG9pbnQwFAYFKlYLBwMECxMJMDAwMDAwMDAzMAsGA1UdDwQEAwIGwDAdBgNVHQ4EFgQUHXvNKAyXrx2l5CLn/HhLcOAPFjAwDQYJKoZIhvcNAQEFBQADgYEAhCmv6u9r/o5BUtYu8I1V5S1QSZKGzSVNyZW/bZ15ZmfQJa4MKSVWEh9WBV6um4o9fWEMilHxf+xG+gzHJpSWANQRt6cR45lAl7mzcs6QsqesKnVNhbhybbUVZqv7uAsJ9gjixdKZr5H8+sd4zywXPZCsQVuFYF6sWGeNFlX0j98=" },
                { "数据签名值", "MIIFagYJKoZIhvcNAQcCoIIFWzCCBVcCAQExCTAHBgUrDgMCGjATBgkqhkiG9w0BBwGgBgQETVE9PaCCA9owggPWMIIDP6ADAgECAhBIvzA/VXzyRWrbvkNgQ3GbMA0GCSqGSIb3DQEBBQUAMHkxCzAJBgNVBAYTAkNOMQ4wDAYDVQQIDAVIVUJFSTEOMAwGA1UEBwwFV1VIQU4xOzA5BgNVBAoMMkh1aUJlaSBEaWdpdGFsIENlcnRpZmljYXRlIEF1dGhvcml0eSBDZW50ZXIgQ08uTFREMQ0wCwYDVQQDDARIQkNBMB4XDTE3MDYwNjA4MTMwN1oXDTE4MDYwNjA4MTMwN1owXDELMAkGA1UEBhMCQ04xDzANBgNVBAgMBua5luWMlzEPMA0GA1UEBwwG5q2m5rGJMSswKQYDVQQDDCLmlrDngrnmtYvor5XkupHlubPlj7DvvIjljY7ombnvvIkzMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCpUCI4YeiN5/7FZn3tNWavzVB1E6uI26nvrPsnv4GBzNW/M91QNcMsQIC5rJgejXCbLPLlKRHPZwsDETntY+CX2hLPL4+NvDydaYfHk5iH1Q+EamEmNuj3ApRKUWvTU3SIP5BTUD5Hmsll5WIowa1Xhz/sp9iG2vMDXtbTeSLbAQIDAQABo4IBejCCAXYwHwYDVR0jBBgwFoAUW3rHqNXdqVodwk/Jk6AV5GuSxDswDAYDVR0TBAUwAwEBADAQBgVUEAsHAQQHDAUqMjJCKjCB8AYDVR0fBIHoMIHlMDagNKAypDAwLjELMAkGA1UEBhMCQ04xEDAOBgNVBAsMB0FERDFDUkwxDTALBgNVBAMMBGNybDkwMaAvoC2GK2h0dHA6Ly93d3cuaGJjYS5vcmcuY24vY3JsX3JzYTEwMjQvY3JsOS5jcmwweKB2oHSGcmxkYXA6Ly8yMjEuMjMyLjIyNC43NDoxMzg5L0NOPWNybDksT1U9QUREMUNSTCxDPUNOP2NlcnRpZmljYXRlUmV2b2NhdGlvbkxpc3Q/YmFzZT9vYmplY3RjbGFzcz1jUkxEaXN0cmlidXRpb25Qb2ludDAUBgUqVgsHAwQLEwkwMDAwMDAwMDMwCwYDVR0PBAQDAgbAMB0GA1UdDgQWBBQde80oDJevHaXkIuf8eEtw4A8WMDANBgkqhkiG9w0BAQUFAAOBgQCEKa/q72v+jkFS1i7wjVXlLVBJkobNJU3Jlb9tnXlmZ9AlrgwpJVYSH1YFXq6bij19YQyKUfF/7Eb6DMcmlJYA1BG3pxHjmUCXubNyzpCyp6wqdU2FuHJttRVmq/u4Cwn2COLF0pmvkfz6x3jPLBc9kKxBW4VgXqxYZ40WVfSP3zGCAVIwggFOAgEBMIGNMHkxCzAJBgNVBAYTAkNOMQ4wDAYDVQQIDAVIVUJFSTEOMAwGA1UEBwwFV1VIQU4xOzA5BgNVBAoMMkh1aUJlaSBEaWdpdGFsIENlcnRpZmljYXRlIEF1dGhvcml0eSBDZW50ZXIgQ08uTFREMQ0wCwYDVQQDDARIQkNBAhBIvzA/VXzyRWrbvkNgQ3GbMAkGBSsOAwIaBQAwDQYJKoZIhvcNAQEBBQAEgYCf5HC8Jk7+76XUmtbYKGgCXr0dSkxPWpekgCUEx81nv8wHdfXVTq9zrHt5Gt+33HHLLHRcXMLeJK02N5oJapBgPTFgWYLsOv3+/wEcrERPIKvHh2s05mQstyd4LozmR9Bxghf8FpWyY6rqQq59rTpBjnCUN5WkOaQt1+qcQoC13KEcMBoGADEWBBSyVmxVXUjVr7VHKNEOkuaylCeUpQ==" }
            };
        }
    }
}
