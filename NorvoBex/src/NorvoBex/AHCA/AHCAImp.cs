/*
 * Wraps a COM signing control behind the CommonCA operations: reading certificate fields, signing,
 * verifying, and envelope encryption and decryption. CAInit creates the control from a fixed CLSID
 * and keeps it in signx, which every other call reaches by late-bound InvokeMember. Each
 * certificate read follows the same order: InitDialogMode sets the issuer filter,
 * SetSelectCertMode picks mode 0 or 1, selectcert runs, and GetCurrentUsedCertInfo returns the
 * field for a numeric index. EpClientObj and EpClientJS emit the browser-side counterpart: object
 * tags and script that drive the same control by element id.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace NorvoBex.AHCA
{
    /// <summary>
    /// Implements CommonCA for CA type 22. Every certificate and crypto operation is a string-named
    /// call on the signx object, so a misspelt member name only fails at run time.
    /// </summary>
    [System.Obsolete("作废，具体咨询CA组")]
    class AHCAImp : CommonCA
    {
        /// <summary>
        /// Returned unchanged by GetProgID. CAInit does not use these and creates the control from
        /// a CLSID instead.
        /// </summary>
        private string[] ProgIDS = new string[] {  "Foxit.FoxitReaderSDKCtrl.3", "SIGNX.SignXCtrl.1" };

        /// <summary>
        /// Null until CAInit succeeds and again after CAClose. Every method below calls members on
        /// it by name and depends on CAInit having run first.
        /// </summary>
        object signx = null;

        public override int CAType()
        {
            return 22;
        }
        public override int CAInit(int CAType)
        {

            try
            {
                // If the control cannot be created, the exception is logged and 0 is returned. A
                // return of 1 means signx is ready for the other methods.
                Type signxType = Type.GetTypeFromCLSID(new Guid("7AA0F60A-7F84-4233-9B84-15E0A9D6DCF1"));
                signx = Activator.CreateInstance(signxType);
                return 1;
            }
            catch (Exception e)
            {
                ShowLog("AHCA驱动初始化异常：" + e.Message + Environment.NewLine + "AHCA错误堆栈为：" + e.StackTrace);
                return 0;
            }

        }
        public override string[] GetProgID()
        {
            return  ProgIDS;
        }
        public override void CAClose()
        {
            // After this, any method that touches signx hits a null reference inside its own try
            // block and returns "" or "0". Calling InitDialogMode directly would throw to the
            // caller instead.
            signx = null;
        }

        /// <summary>
        /// Ignores all three arguments. The try block only returns 1, so the catch path does not
        /// run.
        /// </summary>
        public override int CertInit(int CertType,string szSignCert,string szEncCert)
        {
            try
            {
                return 1;
            }
            catch (Exception e)
            {
                ShowLog("AHCA证书初始化异常：" + e.Message + Environment.NewLine + "AHCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Sets the issuer filter and dialog mode that selectcert uses. It has no try block, so its
        /// exceptions reach the calling method's catch, which logs them and returns that method's
        /// failure value.
        /// </summary>
        public void InitDialogMode()
        {
            string certIssuer = "AHCARSA";
            string certIssuer2 = "AHCA";

            signx.GetType().InvokeMember("SetSelectCertIssuerCN", BindingFlags.InvokeMethod, null, signx, new object[] { certIssuer });
            // Enumerates the "MY" store under the first issuer filter. The result is compared as a
            // string: "0" keeps the AHCARSA filter, and any other result, such as "-1", switches
            // to the AHCA filter.
            string re = signx.GetType().InvokeMember("startEnumCert", BindingFlags.InvokeMethod, null, signx, new object[] { "MY" }).ToString();
            if(!re.Equals("0"))
            {
                signx.GetType().InvokeMember("SetSelectCertIssuerCN", BindingFlags.InvokeMethod, null, signx, new object[] { certIssuer2}); 
            }
            // Set last, after the issuer filter is settled, so it applies to whichever filter is
            // in force.
            signx.GetType().InvokeMember("SetSelectCertDialogMode", BindingFlags.InvokeMethod, null, signx, new object[] { 1 });
        }

        public override string GetCertSN()
        {
            try
            {
                InitDialogMode();
                // Mode 0 is used here and in GetCertUnitName, GetCertConext and SignData. Mode 1
                // is used in GetCertValidDate, GetCertEncrypt and the key branch of GetEncryptSK.
                // The mode must be set before selectcert runs.
                signx.GetType().InvokeMember("SetSelectCertMode", BindingFlags.InvokeMethod, null, signx, new object[] { 0 });
                signx.GetType().InvokeMember("selectcert", BindingFlags.InvokeMethod, null, signx, new object[] { });
                // The return value of selectcert is not checked here. The field is read from
                // whatever certificate the control currently holds, and its string form is
                // returned.
                return signx.GetType().InvokeMember("GetCurrentUsedCertInfo", BindingFlags.InvokeMethod, null, signx, new object[] { 4 }).ToString();
            }
            catch (Exception e)
            {
                ShowLog("AHCA证书获取序列号异常：" + e.Message + Environment.NewLine + "AHCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                InitDialogMode();
                signx.GetType().InvokeMember("SetSelectCertMode", BindingFlags.InvokeMethod, null, signx, new object[] { 0 });
                signx.GetType().InvokeMember("selectcert", BindingFlags.InvokeMethod, null, signx, new object[] { });
                string name = signx.GetType().InvokeMember("GetCurrentUsedCertInfo", BindingFlags.InvokeMethod, null, signx, new object[] { 8 }).ToString();
                // Strips a trailing six-digit block from the unit name. For example, "Acme123456"
                // has length 10, its last six characters "123456" parse, and "Acme" is returned. A
                // name of exactly six characters is never trimmed.
                if (name.Length > 6)
                {
                    string addrtype = name.Substring(name.Length - 6, 6);
                    int temp = 0;
                    // int.TryParse with default styles also accepts a leading sign and surrounding
                    // whitespace. So a tail such as "-12345" is stripped as well.
                    if (int.TryParse(addrtype, out temp))
                    {
                        name = name.Substring(0, name.Length - 6);
                    }
                }
                return  name;
            }
            catch (Exception e)
            {
                ShowLog("AHCA证书获取单位名称异常：" + e.Message + Environment.NewLine + "AHCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        public override string GetCertValidDate()
        {
            try
            {
                InitDialogMode();
                // Reads index 6 after selecting in mode 1, not mode 0 as GetCertSN does, so it
                // takes the date from the mode-1 certificate.
                signx.GetType().InvokeMember("SetSelectCertMode", BindingFlags.InvokeMethod, null, signx, new object[] { 1 });
                signx.GetType().InvokeMember("selectcert", BindingFlags.InvokeMethod, null, signx, new object[] { });
                return signx.GetType().InvokeMember("GetCurrentUsedCertInfo", BindingFlags.InvokeMethod, null, signx, new object[] { 6 }).ToString();
            }
            catch (Exception e)
            {
                ShowLog("AHCA证书获取证书有效期异常：" + e.Message + Environment.NewLine + "AHCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // Returns a fixed issuer string whatever WhichDN asks for. The Bfjg function
                // emitted by EpClientJS returns the same text.
                return "CN = AHCA OU = AHCA O = AHCA S = 安徽 C = CN";
            }
            catch (Exception e)
            {
                ShowLog("AHCA证书获取证书颁发者异常：" + e.Message + Environment.NewLine + "AHCA错误堆栈为：" + e.StackTrace);
                return "";
            }
            


        }
        public override string GetCertConext()
        {
            try
            {
                InitDialogMode();
                signx.GetType().InvokeMember("SetSelectCertMode", BindingFlags.InvokeMethod, null, signx, new object[] { 0 });
                signx.GetType().InvokeMember("selectcert", BindingFlags.InvokeMethod, null, signx, new object[] { });
                // Reads index 9 under mode 0. GetCertEncrypt reads the same index under mode 1, so
                // only the selection mode decides which certificate's content comes back.
                return signx.GetType().InvokeMember("GetCurrentUsedCertInfo", BindingFlags.InvokeMethod, null, signx, new object[] { 9 }).ToString();
            }
            catch (Exception e)
            {
                ShowLog("AHCA证书获取签名证书公钥异常：" + e.Message + Environment.NewLine + "AHCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string SignData(string strData, short nDigest)
        {
            try
            {
                InitDialogMode();
                signx.GetType().InvokeMember("SetSelectCertMode", BindingFlags.InvokeMethod, null, signx, new object[] { 0 });
                // Unlike the read methods, the return value of selectcert is checked here.
                object value = signx.GetType().InvokeMember("selectcert", BindingFlags.InvokeMethod, null, signx, new object[] { });
                string signvalue = "";
                // The && short-circuits, so sign runs only when selection returned 0. The result
                // is fetched only when sign also returns 0; any other code from either call leaves
                // the empty string.
                if (Convert.ToInt32(value) == 0 && Convert.ToInt32(signx.GetType().InvokeMember("sign", BindingFlags.InvokeMethod, null, signx, new object[] { strData, 1 })) == 0)
                {
                    signvalue = signx.GetType().InvokeMember("GetSignResult", BindingFlags.InvokeMethod, null, signx, new object[] { }).ToString();
                }
                return signvalue;
            }
            catch (Exception e)
            {
                // The log entry includes the original text that was to be signed.
                ShowLog("AHCA签名异常：" + e.Message + Environment.NewLine + "AHCA错误堆栈为：" + e.StackTrace + "签名原文：" + strData);
                return "";
            }
            
        }
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // The control takes data, signature, then certificate, which is not the order of
                // this method's parameters. A return of 0 maps to "1". Any other code or exception
                // maps to "0". No certificate selection is done here.
                if (Convert.ToInt32(signx.GetType().InvokeMember("VerifySign", BindingFlags.InvokeMethod, null, signx, new object[] { strOrgData, StrDs, strCer, 1, 0 })) == 0)
                {
                    return "1";
                }
                return "0";
            }
            catch (Exception e)
            {
                ShowLog("AHCA验签异常：" + e.Message + Environment.NewLine + "AHCA错误堆栈为：" + e.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// Finds the interop assembly in the web bin folder when an HTTP context exists, otherwise
        /// in the desktop startup folder. It then returns the named verify class from it.
        /// </summary>
        private Type GetDynCAType()
        {
            string strAppPath = "";
            if (System.Web.HttpContext.Current != null)
            {
                // 扩展安徽CA,当前上下文是web
                strAppPath = System.Web.HttpContext.Current.Server.MapPath("~\\bin");

            }
            else
            {
                // 扩展安徽CA,当前上下文不是web
                strAppPath = Application.StartupPath;
            }

            Assembly assembly = null;
            try{
                // Any load failure is turned into an AlvorioCAException whose message names the
                // missing file.
                assembly = Assembly.LoadFile(strAppPath + "\\Interop.SVS_SOFT_COMLib.dll");
            }
            catch{
                throw new AlvorioCAException(0,"CA模块文件[Interop.SVS_SOFT_COMLib.dll]丢失，请参照《招投标驱动部署文档》部署。",null);
            }
                
            // GetType returns null rather than throwing when the name is absent. That case is
            // turned into its own exception.
            Type caType = assembly.GetType("SVS_SOFT_COMLib.SvsVerifyClass");
            if (caType == null)
            {
                throw new AlvorioCAException(0, "CA模块丢失，请检查。", null);
            }

            return caType;
        }

        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // Returns "0" for any input without calling the control.
            return "0";
        }

        public override string GetCertEncrypt()
        {
            try
            {
                InitDialogMode();
                signx.GetType().InvokeMember("SetSelectCertMode", BindingFlags.InvokeMethod, null, signx, new object[] { 1 });
                signx.GetType().InvokeMember("selectcert", BindingFlags.InvokeMethod, null, signx, new object[] { });
                return signx.GetType().InvokeMember("GetCurrentUsedCertInfo", BindingFlags.InvokeMethod, null, signx, new object[] { 9 }).ToString();
            }
            catch (Exception e)
            {
                ShowLog("AHCA证书获取加密证书公钥异常：" + e.Message + Environment.NewLine + "AHCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// An existing file at strCertPath selects soft-certificate encryption. Otherwise the
        /// certificate is taken from the key through the mode-1 selection. Both branches seal
        /// strData with the control and read the envelope back.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string encryValue = "";
            if (File.Exists(strCertPath))
            {
                ShowLog("\tAHCA使用软证书加密");
                // ReadAllText sits outside the try block, so a read failure reaches the caller.
                // Only the PEM header and footer text is removed; the base64 body and its line
                // breaks are passed as they are.
                string certContent = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                try
                {
                    if (Convert.ToInt32(signx.GetType().InvokeMember("SealEnvelope", BindingFlags.InvokeMethod, null, signx, new object[] { strData, certContent, "1" })) == 0)
                    {
                        encryValue = signx.GetType().InvokeMember("GetSealEnvelopeData", BindingFlags.InvokeMethod, null, signx, new object[] { }).ToString();
                    }
                }
                catch (Exception e)
                {
                    ShowLog("AHCA证书公钥加密异常：" + e.Message + Environment.NewLine + "AHCA错误堆栈为：" + e.StackTrace);
                    
                    return "";
                }
            }
            else
            {
                ShowLog("\tAHCA使用CA锁加密");
                try
                {
                    InitDialogMode();
                    signx.GetType().InvokeMember("SetSelectCertMode", BindingFlags.InvokeMethod, null, signx, new object[] { 1 });
                    signx.GetType().InvokeMember("selectcert", BindingFlags.InvokeMethod, null, signx, new object[] { });
                    object value = signx.GetType().InvokeMember("GetCurrentUsedCertInfo", BindingFlags.InvokeMethod, null, signx, new object[] { 9 });
                    // An empty certificate string skips sealing, so the method returns "" without
                    // calling SealEnvelope.
                    if (value.ToString() != "" && Convert.ToInt32(signx.GetType().InvokeMember("SealEnvelope", BindingFlags.InvokeMethod, null, signx, new object[] { strData, value, "1" })) == 0)
                    {
                        encryValue = signx.GetType().InvokeMember("GetSealEnvelopeData", BindingFlags.InvokeMethod, null, signx, new object[] { }).ToString();
                    }
                }
                catch (Exception e)
                {
                    ShowLog("AHCA读Key加密异常：" + e.Message + Environment.NewLine + "AHCA错误堆栈为：" + e.StackTrace);
                    return "";
                }
            }
            // encryValue is already a string, so ToString leaves it unchanged.
            string rtn = encryValue.ToString();
            if (rtn.Length > 0)
            {
                // Drops the last character of any non-empty result. For example, a five-character
                // envelope comes back as its first four characters. An empty result stays empty.
                rtn = rtn.Substring(0, rtn.Length - 1);
            }
            return rtn;
        }

        public override string GetDecryptSK(string strData)
        {
            string encryValue = "";
            try
            {
                // Only a return code of 0 leads to reading the envelope data with index 0. Any
                // other code returns "".
                if (Convert.ToInt32(signx.GetType().InvokeMember("OpenEnvelope", BindingFlags.InvokeMethod, null, signx, new object[] { strData })) == 0)
                {
                    encryValue = signx.GetType().InvokeMember("GetEnvelopeData", BindingFlags.InvokeMethod, null, signx, new object[] { 0 }).ToString();
                }
                return encryValue.ToString();
            }
            catch (Exception e)
            {
                ShowLog("AHCA数据解密异常：" + e.Message + Environment.NewLine + "AHCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
         /// <summary>
         /// Builds script that repeats the C# steps in the browser against the elements 'signx' and
         /// 'Ax' written by EpClientObj. Each function writes its result into an element whose id
         /// starts with the [PID] text and ends in a field suffix.
         /// </summary>
         public override StringBuilder EpClientJS()
        {
            StringBuilder argScript = new StringBuilder();
            argScript.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // This script version tries the AHCA filter first and falls back to AHCARSA, the
            // reverse of the C# InitDialogMode.
            argScript.AppendLine("function InitDialogMode(){try{var certIssuer='AHCA';var certIssuer2='AHCARSA';$$('signx').SetSelectCertIssuerCN(certIssuer);var re=$$('signx').startEnumCert('MY');if(re!=0){$$('signx').SetSelectCertIssuerCN(certIssuer2)}$$('signx').SetSelectCertDialogMode(1);}catch(ex){ThrowEx('初始化证书选择模式失败！');}}");
            argScript.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);$$('signx').selectcert();var rtn =$$('signx').GetCurrentUsedCertInfo(4); $$('[PID]SN').value = rtn ;return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            argScript.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);$$('signx').selectcert();var name=$$('signx').GetCurrentUsedCertInfo(8);if(name.length>6){if(!isNaN(name.substring(name.length-6,name.length))){name=name.substring(0,name.length-6)}};var rtn= name; $$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            argScript.AppendLine("EpCaObj.prototype.SignCert = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);$$('signx').selectcert();var rtn = $$('signx').GetCurrentUsedCertInfo(9); $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            argScript.AppendLine("EpCaObj.prototype.EncCert = function(){try{ InitDialogMode();$$('signx').SetSelectCertMode(1);$$('signx').selectcert();var rtn= $$('signx').GetCurrentUsedCertInfo(9);$$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
            // DeviceNum and QianZhangInfo read from the second control, 'Ax', not from 'signx'.
            argScript.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn= $$('Ax').ReadSerial(4); $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            argScript.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('[PID]CK').value='';return '';}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            argScript.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn= $$('Ax').ReadSealInfo();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            argScript.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(1);$$('signx').selectcert();var rtn= $$('signx').GetCurrentUsedCertInfo(6); $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // Sets dialog mode 1 but does not call InitDialogMode, so no issuer filter is applied
            // before selection. Failures show an alert and return nothing.
            argScript.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData;$$('signx').SetSelectCertDialogMode(1);$$('signx').SetSelectCertMode(0);if(0==$$('signx').selectcert()){if(0==$$('signx').sign(OrgData,1)){var rtn = document.getElementById('signx').GetSignResult();$$('[PID]DS').value=rtn; return rtn;}else{alert('签名失败！')}}else{alert('签名失败！')} }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
            argScript.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return $$('signx').VerifySign(OrgData,SinInfo,SingCerInfo,'1','0')==0;}catch(ex){ThrowEx('数据验签出现异常!');}}");
            // Encrypt also skips InitDialogMode and seals with the mode-1 certificate content.
            // Unlike the C# GetEncryptSK, it does not trim the last character.
            argScript.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ $$('signx').SetSelectCertDialogMode(1);$$('signx').SetSelectCertMode(1);$$('signx').SelectCert();var info=$$('signx').GetCurrentUsedCertInfo(9);if(''!=info){if(0==$$('signx').SealEnvelope(OrgData,info,'1')){return $$('signx').GetSealEnvelopeData()}else{alert('加密失败!')}}else{alert('加密失败!');} }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            // A nonzero OpenEnvelope code is thrown as an Error, so the catch message reports that
            // code through ex.description.
            argScript.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{var rtn=$$('signx').OpenEnvelope(JiaMiData);if(0==rtn){return $$('signx').GetEnvelopeData(0)}else{throw(new Error(-1,rtn));}}catch(ex){ThrowEx('解密过程出现异常，错误码:'+ex.description)}}");
            argScript.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            argScript.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'CN = AHCA OU = AHCA O = AHCA S = 安徽 C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            return argScript;
        }
        public override StringBuilder EpClientObj()
        {
            StringBuilder argHtml = new StringBuilder();
            // Zero-size object tags whose ids 'signx' and 'Ax' are the names the script looks up.
            // The first CLSID is the same one CAInit uses.
            argHtml.AppendLine("<object classid='clsid:7AA0F60A-7F84-4233-9B84-15E0A9D6DCF1' width='0' height='0' id='signx' ></object>");
            argHtml.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='Ax'  ></object>");
            return argHtml;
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

        /// <summary>
        /// Returns 2 without examining strPwd.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            return 2;
        }

        public override int GetCerType()
        {
            return 1;
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // Three fixed entries, keyed by original data, certificate and signature value. They
            // match the three inputs that DataVerify passes to VerifySign.
            return new Dictionary<string, string>() { { "数据原文", "MQ==" }, { "数据公钥", "MIIE+DCCA+CgAwIBAgIIaQkApAAF7TgwDQYJKoZIhvcNAQEFBQAwYjELMAkGA1UEBhMCQ04xDzANBgNVBAgMBuWuieW+vTESMBAGA1UEBwwJ5ZCI6IKl5biCMQ0wCwYDVQQKDARBSENBMQ0wCwYDVQQLDARBSENBMRAwDgYDVQQDDAdBSENBUlNBMB4XDTE2MDkxMjE2MDAwMFoXDTE3MDkyODE1NTk1OVowajELMAkGA1UEBhMCQ04xDzANBgNVBAgMBuWuieW+vTEPMA0GA1UEBwwG5ZCI6IKlMQ0wCwYDVQQKDARhaGNhMQ0wCwYDVQQLDARhaGNhMRswGQYDVQQDDBJhaGNhdGVzdDIwMTYwOTEzLTQwgZ8wDQYJKoZIhvcNAQEBBQADgY0AMIGJAoGBAKtOqDM8m9vgNAmpbUzBj+TLDqYSOexWWeX/2ddWEB48fTuP73o5FMT//ZNAU33UDkaGNZSWlX1V0MCNwhmHo06tQpr0a+jtJhgAnEjNPZ3L1yL1t5yOqQnrDKOZ+Zzs0Dl3KEJtQYI8Va3qmnstwHuNlkNOXuJ0JP9nJ9E66yYlAgMBAAGjggIsMIICKDAMBgNVHRMEBTADAQEAMBMGA1UdJQQMMAoGCCsGAQUFBwMCMAsGA1UdDwQEAwIAwDARBglghkgBhvhCAQEEBAMCAIAwHwYDVR0jBBgwFoAU/eQyp/UIyCEkkzOfLko7u1rxZ9swgcsGA1UdHwSBwzCBwDCBvaCBuqCBt4aBj2xkYXA6Ly8yMjAuMTc4LjEwMi4zMDozODkvQ049QUhDQVJTQSxDTj1BSENBUlNBLCBPVT1DUkxEaXN0cmlidXRlUG9pbnRzLCBvPWFoY2E/Y2VydGlmaWNhdGVSZXZvY2F0aW9uTGlzdD9iYXNlP29iamVjdGNsYXNzPWNSTERpc3RyaWJ1dGlvblBvaW50hiNodHRwOi8vd3d3LmFoZWNhLmNuL2NybC9BSENBUlNBLmNybDCB1AYIKwYBBQUHAQEEgccwgcQwgY0GCCsGAQUFBzAChoGAbGRhcDovLzIyMC4xNzguMTAyLjMwOjM4OS9DTj1BSENBUlNBLENOPUFIQ0FSU0EsIE9VPWNBQ2VydGlmaWNhdGVzLCBvPWFoY2E/Y0FDZXJ0aWZpY2F0ZT9iYXNlP29iamVjdENsYXNzPWNlcnRpZmljYXRpb25BdXRob3JpdHkwMgYIKwYBBQUHMAKGJmh0dHA6Ly93d3cuYWhlY2EuY24vY2FjZXJ0L0FIQ0FSU0EuY2VyMB0GA1UdDgQWBBS16n6MchmnHbuI89ZY7GbgAyWcxTANBgkqhkiG9w0BAQUFAAOCAQEAlsDKI5tqxzgkkrd+Tr25yzOY9sN3uM7CbuRN40FtKKGNu4NaD9GSBhB8sJ2AabIu6AfnqgTEpNiw6C/JRywWS2uVU4ajJLtSf7VKa2m1YvfQAI/hjr7YTjap5xHZ3VPFZXrHXb09zd/0TYLrJSRDJKrqMn+Q7oAnKBc4R+C31G+mBpRwnrAhmEYzFC9ZAD7QqhgR1XEqtIGXVFwVqWgF/KlwsieBFrMs4YTe5H1O/KDmZ1bZGCyW2UZsylZQU2ZUWqtQ77LIPkoRQWslsTRvZBXnT8Z4lHHZGfCKRm0lbCWLY+TDYsZ4E/UwuBoYtjwX++1XyswrlM2qqwAPTOJqqg==" }, { "数据签名值", "eP4KMfuqF6FwyLKayqn39okgpqWuHLQUe3EUk2duCAO+qu6EwIpeC9AeM905g+z4w8oTaq8AMku4b64juOdSbw7JFo4g0aYj5/+wVoj31JFBxuZbviiRHiaBw0l9QZDgK+75pLAAz+mqYJxd0Tto4i4V5ZifoEUQcTG8EtE9glY=" } };
        }
    }
}
