/*
 * Wraps a COM crypto agent, created from a fixed CLSID, and forwards certificate queries, signing,
 * verification, encryption, decryption, PIN checks and device-number reads to it through
 * late-bound InvokeMember calls. It also builds the HTML object tags, script includes and
 * JavaScript that make the same GGZY_ calls inside the browser page. CAInit must run first to
 * create the agent. CertInit then caches the signing and encryption certificate strings in fields
 * that the later info, encryption and check methods read. Most failures are logged and turned into
 * a neutral value such as "", 0 or a fixed code rather than thrown. CAClose drops the agent, and
 * only the two device-number methods recreate it on demand.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Web;
using System.Configuration;
using System.Collections.Generic;

namespace NorvoBex.BELMEREN
{
    /// <summary>
    /// Every call to the agent goes through reflection on the runtime COM object, so method names
    /// and argument order here must match what the agent exposes exactly; a mismatch only shows up
    /// as an exception at run time, which the catch blocks log.
    /// </summary>
    class BELMERENCAImp : CommonCA
    {
        /// <summary>
        /// GetProgID returns this two-element array as is, so both entries are empty strings.
        /// </summary>
        private string[] ProgIDS = new string[2] { "", "" };

        /// <summary>
        /// Holds the issuer value that CheckCert compares against. Only CertInit sets it, and only
        /// from a non-empty szSignCert, so while it stays "" the issuer comparison in CheckCert is
        /// skipped and the check passes.
        /// </summary>
        private string GJIssuer = "";

        private string Istrue1 = "";
        /// <summary>
        /// 识别类型初始化对象
        /// </summary>
        private object CryptoAgent;

        private bool Istrue;
        /// <summary>
        /// Filled by CertInit from GGZY_GetCert(0) and passed to every GGZY_GetCertInfo query, so
        /// those queries depend on CertInit having succeeded first; it stays "" until then.
        /// </summary>
        private string SignCert = "";
        /// <summary>
        /// Filled by CertInit from GGZY_GetCert(1); GetCertEncrypt returns it and the key-based
        /// branch of GetEncryptSK encrypts with it.
        /// </summary>
        private string EncryCert = "";
        public override int CAType()
        {
            // Fixed type number for this implementation; the parameter-less overload does not
            // depend on any state.
            return 395;
        }
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Creates the agent from its CLSID and returns 1, or logs and returns 0 if resolving or
        /// instantiating the COM class throws. The CAType argument does not change what is created.
        /// Every later agent call needs this to have succeeded.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                Type cryptoAgentType = Type.GetTypeFromCLSID(new Guid("B88433D2-D471-4449-87E7-661E5603E303"));
                CryptoAgent = Activator.CreateInstance(cryptoAgentType);
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("BELMERENCA驱动初始化异常：" + ex.Message + Environment.NewLine + "BELMERENCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        public override void CAClose()
        {
            // After this, agent calls in the other methods hit a null reference inside their try
            // blocks, so they log and return their failure value. GetDeviceNum and
            // GetDeviceNumWithLic are the exceptions: they create a new agent.
            CryptoAgent = null;
        }
        /// <summary>
        /// Needs CAInit first, because CryptoAgent must be set. A null or empty szSignCert is only
        /// logged, and GJIssuer keeps its earlier value.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            if (!string.IsNullOrEmpty(szSignCert))
            {
                this.GJIssuer = szSignCert;
            }
            else
            {
                ComFunction.ShowLog("szSignCert参数为空或异常，请检查:" + szSignCert);
            }
            try
            {
                // Index 0 reads the signing certificate and index 1 the encryption certificate,
                // the same indexes the generated InitClientCert script uses. If the first call
                // succeeds and the second throws, SignCert is already updated while EncryCert
                // keeps its old value, and the method returns 0.
                SignCert = (string)CryptoAgent.GetType().InvokeMember("GGZY_GetCert", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { 0 });
                EncryCert = (string)CryptoAgent.GetType().InvokeMember("GGZY_GetCert", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { 1 });
                return 1;
            }
            catch (Exception ex)
            {

                ShowLog("BELMERENCA证书初始化异常：" + ex.Message + Environment.NewLine + "BELMERENCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        public override string GetCertSN()
        {
            try
            {
                // Queries the cached signing certificate with info code 2, the same code the
                // client script sends as '0x00000002' in ClientSignCertSN; int.Parse("2") simply
                // yields 2. Any failure, including a non-string result in the cast, returns "".
                var Data = CryptoAgent.GetType().InvokeMember("GGZY_GetCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { SignCert, int.Parse("2") });
                return (string)Data;
            }
            catch (Exception ex)
            {
                ShowLog("BELMERENCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "BELMERENCA错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }
        public override string GetCertUnitName()
        {
            try
            {

                // Info code 146 is the decimal form of the '0x00000092' used by ClientSignCertCN
                // in the generated script, so server and browser read the same field.
                var Data = CryptoAgent.GetType().InvokeMember("GGZY_GetCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { SignCert, int.Parse("146") });
                return (string)Data;
            }
            catch (Exception ex)
            {
                ShowLog("BELMERENCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "BELMERENCA错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }
        public override string GetCertValidDate()
        {
            try
            {
                // Info code 54 equals the script's '0x00000036' in CertYouXiaoQi.
                var Data = CryptoAgent.GetType().InvokeMember("GGZY_GetCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new Object[] { SignCert, int.Parse("54") });

                return (string)Data;
            }
            catch (Exception ex)
            {
                ShowLog("BELMERENCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "BELMERENCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // Info code 5 is the same '0x00000005' used by the script's Bfjg and CheckCert.
                // The result therefore does not vary with WhichDN, and it is the value CheckCert
                // compares with GJIssuer.
                var Data = CryptoAgent.GetType().InvokeMember("GGZY_GetCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new Object[] { SignCert, int.Parse("5") });
                return (string)Data;
            }
            catch (Exception ex)
            {
                ShowLog("BELMERENCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "BELMERENCA错误堆栈为：" + ex.StackTrace);
                return "";
            }


        }

        public override string GetCertConext()
        {
            try
            {
                // Returns the signing certificate string cached by CertInit, or "" if CertInit has
                // not run or its first GGZY_GetCert call failed.
                return SignCert;
            }
            catch (Exception ex)
            {
                ShowLog("BELMERENCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "BELMERENCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // Only strData reaches the agent, so nDigest does not influence the signature. On
                // failure the log includes the text that was being signed, and the method returns
                // "".
                var Data = CryptoAgent.GetType().InvokeMember("GGZY_SignData", BindingFlags.InvokeMethod, null, CryptoAgent, new Object[] { strData });
                return (string)Data;
            }
            catch (Exception ex)
            {
                ShowLog("BELMERENCA签名异常：" + ex.Message + Environment.NewLine + "BELMERENCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }

        }
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // The agent takes certificate, original data and signature in that order, which
                // differs from this method's parameter order. A true result maps to "1". A false
                // result or any exception, including a non-bool result failing the cast, maps to
                // "0".
                var Data = CryptoAgent.GetType().InvokeMember("GGZY_VerifySignData", BindingFlags.InvokeMethod, null, CryptoAgent, new Object[] { strCer, strOrgData, StrDs });

                if ((bool)Data)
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
                ShowLog("BELMERENCA验签异常：" + ex.Message + Environment.NewLine + "BELMERENCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try { 
                // This is the same agent call as DataVerify, but the mapping is reversed: a true
                // result returns "0", while a false result or an exception returns "1". Callers of
                // each method rely on its own mapping.
                var Data = CryptoAgent.GetType().InvokeMember("GGZY_VerifySignData", BindingFlags.InvokeMethod, null, CryptoAgent, new Object[] { Cer, OrgDate, Ds });
                if ((bool)Data)
                {
                    return "0";
                }
                else
                {
                    return "1";
                }
            }
            catch (Exception ex)
            {
                ShowLog("BELMERENCA服务器验签异常：" + ex.Message + Environment.NewLine + "BELMERENCA错误堆栈为：" + ex.StackTrace + "验签原文：" + OrgDate + "验签签名证书公钥：" + Cer + "验签签名值：" + Ds);
                return "1";
            }
        }
        public override string GetCertEncrypt()
        {
            try
            {
                // Returns the encryption certificate cached by CertInit, or "" before it has been
                // read.
                return EncryCert;
            }
            catch (Exception ex)
            {
                ShowLog("BELMERENCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "BELMERENCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Chooses between two paths. If strCertPath names an existing file, that certificate file
        /// is used. Otherwise, including when the path is null or empty because File.Exists is
        /// false then, the encryption certificate read from the key by CertInit is used. Both paths
        /// log which one ran and return "" on agent failure.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            var sst = "";
            if (System.IO.File.Exists(strCertPath))
            {
                // Strips the PEM armour so only the base64 body is passed. For example,
                // "-----BEGIN CERTIFICATE-----\r\nMIIB\r\nAAA=\r\n-----END CERTIFICATE-----"
                // becomes "MIIBAAA=" after this line and the two CR/LF removals below.
                var Cert = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                Cert = Cert.Replace("\r", "");
                Cert = Cert.Replace("\n", "");
                try
                {
                    ShowLog("BELMERENCA软证书加密");
                    // The file-based path calls GGZY_EncryptDataByCert with the data first and the
                    // stripped certificate second.
                    sst = (string)CryptoAgent.GetType().InvokeMember("GGZY_EncryptDataByCert", BindingFlags.InvokeMethod, null, CryptoAgent, new Object[] { strData, Cert });
                }
                catch (Exception ex)
                {
                    ShowLog("BELMERENCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "BELMERENCA错误堆栈为：" + ex.StackTrace);
                    sst = "";
                }
            }
            else
            {
                try
                {
                    ShowLog("BELMERENCA使用CA锁加密");
                    // The key-based path calls GGZY_EncryptData with EncryCert, so it needs a
                    // successful CertInit; with EncryCert still "" the agent receives an empty
                    // certificate.
                    sst = (string)CryptoAgent.GetType().InvokeMember("GGZY_EncryptData", BindingFlags.InvokeMethod, null, CryptoAgent, new Object[] { strData, EncryCert });
                }
                catch (Exception ex)
                {
                    ShowLog("BELMERENCA读Key加密异常：" + ex.Message + Environment.NewLine + "BELMERENCA错误堆栈为：" + ex.StackTrace);
                    sst = "";
                }
            }
            return sst;
        }
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Passes the ciphertext to GGZY_DecryptData as its only argument and returns the
                // agent's string, or "" after logging on any failure.
                var Result = CryptoAgent.GetType().InvokeMember("GGZY_DecryptData", BindingFlags.InvokeMethod, null, CryptoAgent, new Object[] { strData });
                return (string)Result;
            }
            catch (Exception ex)
            {
                ShowLog("BELMERENCA数据解密异常：" + ex.Message + Environment.NewLine + "BELMERENCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds the browser-side API as JavaScript text. The two global variables are filled by
        /// InitClientCert, and most other EpCaObj methods read them, so the page must call
        /// InitClientCert first. Several methods also copy their result into page elements whose
        /// ids begin with the literal text [PID].
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder res = new StringBuilder();
            // ConfigurationManager returns null for a missing key, and string concatenation turns
            // null into an empty string, so the script's PZIssuer becomes '' and its issuer check
            // passes.
            String BJCAIssuer = ConfigurationManager.AppSettings["BJCAIssuer"];

            res.AppendLine("var SignCert = '';var EncryCert = '';");
            // Uses indexes 0 and 1 to fill SignCert and EncryCert, matching CertInit on the
            // server; any exception is reported to the user through ThrowEx.
            res.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ SignCert=GGZY_lib.GGZY_GetCert(0); EncryCert=GGZY_lib.GGZY_GetCert(1); return true;  }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            res.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = GGZY_lib.GGZY_GetCertInfo(SignCert, '0x00000002'); $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            res.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = GGZY_lib.GGZY_GetCertInfo(SignCert, '0x00000092'); $$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            res.AppendLine("EpCaObj.prototype.SignCert = function () {try{var rtn = SignCert;$$('[PID]PublicKey').value=rtn;return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            res.AppendLine("EpCaObj.prototype.EncCert = function () {try{var rtn = EncryCert;$$('[PID]EPublicKey').value=rtn;return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            res.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var rtn= GGZY_lib.GGZY_GetKeySN();$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            res.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{var rtn = GGZY_lib.GGZY_GetCertInfo(SignCert, '0x00000037'); $$('[PID]CK').value=rtn;return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

            // This is a global function rather than an EpCaObj method. It expects createCapability
            // and KG_HARD to exist in the page, waits on kg_hard.promise, and then resolves the
            // returned promise with the result of kg_hard.SignPictrue.
            res.AppendLine("function SignPictrue() {var capability = createCapability();var kg_hard = new KG_HARD();Promise.all([kg_hard.promise]).then(function(){return kg_hard.SignPictrue();}).then(function(data){capability.resolve(data);});return capability.promise; }");

            res.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = GGZY_lib.GGZY_GetCertInfo(SignCert, '0x00000036');$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // Reads through the element with id ReaderSDK1, which is one of the object tags
            // emitted by EpClientObj.
            res.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ rtn = $$('ReaderSDK1').ReadSealsDataEjy();$$('[PID]QZ').value=rtn;return rtn;}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            res.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{$$('[PID]OrgData').value=OrgData; var rtn = GGZY_lib.GGZY_SignData(OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

            // Passes certificate, original data and signature in the same order as the server-side
            // GGZY_VerifySignData calls, and returns the library's result unchanged.
            res.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return GGZY_lib.GGZY_VerifySignData(SingCerInfo, OrgData, SinInfo);}catch(ex){ThrowEx('数据验签出现异常!');}}");
            res.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return GGZY_lib.GGZY_EncryptData(OrgData,EncryCert);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");

            res.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return GGZY_lib.GGZY_DecryptData(JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            res.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return GGZY_lib.GGZY_GetCertInfo(SignCert, '0x00000005');}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            res.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return GGZY_lib.GGZY_VerifyPin(pwd);}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            // The configured issuer is written into the script as a quoted literal and compared
            // with info code 0x05. The script returns a JSON string whose code is '0' on a
            // mismatch and '1' otherwise, as a string, whereas the server CheckCert emits a
            // numeric code.
            res.AppendLine("EpCaObj.prototype.CheckCert = function () { try{ var PZIssuer = '" + BJCAIssuer + "'; var Issuer = GGZY_lib.GGZY_GetCertInfo(SignCert, '0x00000005');if(PZIssuer !=null && PZIssuer !=undefined && PZIssuer != '' && Issuer != PZIssuer){return  JSON.stringify({ code: '0', errormsg: '证书校验异常，请检查！' });} else {return  JSON.stringify({ code: '1', errormsg: '' });}}catch(ex){ThrowEx('证书校验异常!');}}");


            return res;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder res = new StringBuilder();
            // Emits four zero-size ActiveX objects. The last one uses the same CLSID that CAInit
            // instantiates on the server, and the ReaderSDK1 id is the one QianZhangInfo reads.
            res.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='CFAx' ></object>");
            res.AppendLine("<object classid='clsid:111F41A3-6D87-406C-941E-0275B5BFEBB9' height='0' width='0' id='CryptoAgent'></object>");
            res.AppendLine("<object classid='clsid:CD45D1E6-F79E-4517-9E44-949FECEED966' height='0' width='0' id='ReaderSDK1'></object>");
            res.AppendLine("<object classid='clsid:B88433D2-D471-4449-87E7-661E5603E303' height='0' width='0' id='ggzypki'></object>");
            return res;
        }
        public override string EpClientAxdName()
        {
            // Returns an empty name.
            return "";
        }




        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder res = new StringBuilder();
            // TrimEnd('/') keeps the URLs single-slashed. For an application at the site root,
            // ApplicationPath "/" becomes "", giving "/JavaScript/base64.js"; for "/app" the
            // result is "/app/JavaScript/base64.js". This requires a live HttpContext, meaning it
            // must be called while an ASP.NET request is being handled.
            string appPath = HttpContext.Current.Request.ApplicationPath.TrimEnd('/');
            res.AppendLine("<script type=\"text/javascript\" src=\"" + appPath + "/JavaScript/base64.js\"></script>");
            res.AppendLine("<script type=\"text/javascript\" src=\"" + appPath + "/JavaScript/GGZY_PKI_Lib.js\"></script>");
            res.AppendLine("<script type=\"text/javascript\" src=\"" + appPath + "/JavaScript/jquery.jsonp.js\"></script>");
            res.AppendLine("<script type=\"text/javascript\" src=\"" + appPath + "/JavaScript/jquery-1.11.3.min.js\"></script>");
            return res;
        }

        public override string ZhengShuType()
        {
            // Fixed certificate-type string.
            return "2";
        }
        /// <summary>
        /// Uses three results so callers can tell a wrong PIN from a failed call: 1 when the agent
        /// accepts the PIN, 0 when it rejects it, and 2 when the call or the bool cast throws.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            try
            {
                var vpin1 = CryptoAgent.GetType().InvokeMember("GGZY_VerifyPin", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strPwd });
                if ((bool)vpin1)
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
                ShowLog("BELMERENCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "BELMERENCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
        }

        /// <summary>
        /// Creates the agent if it is missing, so this works before CAInit or after CAClose. It
        /// calls GGZY_GetKeySN with no arguments, logs the number it read, and returns "" on any
        /// failure. The lic argument does not take part in the call.
        /// </summary>
        public override string GetDeviceNumWithLic(string lic)
        {
            try
            {

                if (CryptoAgent == null)
                {
                    Type cryptoAgentType = Type.GetTypeFromCLSID(new Guid("B88433D2-D471-4449-87E7-661E5603E303"));
                    CryptoAgent = Activator.CreateInstance(cryptoAgentType);
                }

                var vpin1 = (string)CryptoAgent.GetType().InvokeMember("GGZY_GetKeySN", BindingFlags.InvokeMethod, null, CryptoAgent, null);
                ComFunction.ShowLog("GetDeviceNumWithLic方法获取介质号：" + vpin1);
                return vpin1;
            }
            catch (Exception ex)
            {
                ShowLog("BELMERENCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "BELMERENCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Behaves like GetDeviceNumWithLic, including creating the agent on demand, but after
        /// logging it rethrows the exception instead of returning "", so callers must handle the
        /// failure themselves.
        /// </summary>
        public override string GetDeviceNum()
        {
            try
            {

                if (CryptoAgent == null)
                {
                    Type cryptoAgentType = Type.GetTypeFromCLSID(new Guid("B88433D2-D471-4449-87E7-661E5603E303"));
                    CryptoAgent = Activator.CreateInstance(cryptoAgentType);
                }
                var vpin1 = (string)CryptoAgent.GetType().InvokeMember("GGZY_GetKeySN", BindingFlags.InvokeMethod, null, CryptoAgent, null);
                ComFunction.ShowLog("GetDeviceNum方法获取介质号：" + vpin1);
                return vpin1;
            }
            catch (Exception ex)
            {
                ShowLog("读取硬件介质号异常：" + ex.Message + Environment.NewLine + "错误堆栈为：" + ex.StackTrace);
                throw ex;
            }
        }
        /// <summary>
        /// 证书校验
        /// </summary>
        /// <returns></returns>
        public override string CheckCert()
        {
            try
            {
                string returnStr = "";
                // The issuer comparison runs only when GJIssuer is non-empty. Because GetCertDN
                // returns "" on failure, a failed read against a non-empty GJIssuer also yields
                // code 0. For example, GJIssuer "X" with GetCertDN returning "Y" gives {"code": 0
                // ,...}, while GJIssuer "" always gives code 1.
                if (!string.IsNullOrEmpty(GJIssuer)&& GetCertDN("") != GJIssuer)
                {
                    returnStr = "{\"code\": 0 ,\"errormsg\": \"证书校验异常，请检查！\"}";
                }
                else
                {
                    returnStr = "{\"code\": 1 ,\"errormsg\": \"\"}";
                }
                return returnStr;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "证书校验异常：" + ex.Message + Environment.NewLine + "证书校验异常：" + ex.StackTrace);
                // An exception during the check is logged at error level and still reported as
                // code 1.
                return "{\"code\": 1 ,\"errormsg\": \"\"}";
            }
        }

        public override int GetCerType()
        {
            // Fixed certificate-type number.
            return 1;
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // Returns a new dictionary on each call, holding fixed base64 strings under the keys
            // for original data, public key and signature value; nothing is read from the key or
            // the agent.
            return new Dictionary<string, string>() {
                { "数据原文" , "MQ==" },
                { "数据公钥" , "MIIDTTCCAvGgAwIBAgIIMwAAAwQUdEcwDAYIKoEcz1UBg3UFADBcMQswCQYDVQQGEwJDTjEwMC4GA1UECgwnQ2hpbmEgRmluYW5jaWFsIENlcnRpZmljYXRpb24gQXV0aG9yaXR5MRswGQYDVQQDDBJDRkNBIEFDUyBTTTIgT0NBMzMwHhcNMjAwNTI3MDgyOTA4WhcNMjEwNTI3MDgyOTA4WjB+MQswCQYDVQQGEwJDTjEXMBUGA1UECgwOQ0ZDQSBBQ1MgT0NBMzMxDTALBgNVBAsMBENOQUYxFTATBgNVBAsMDEluZGl2aWR1YWwtMjEwMC4GA1UEAwwnQ05BRkDmtYvor5XlvKDlha1AMDUzMDEwMTE5NjQwNzIzNzQxN0AxMFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEGUgymIbSEfY5LkJibSPRQEpJaza24Ry5eKvUhFpHHUqjGSdxoj8khKKCRsAVDo7zmTt8N8+bD6dhkwUjszYDPaOCAXcwggFzMGwGCCsGAQUFBwEBBGAwXjAoBggrBgEFBQcwAYYcaHR0cDovL29jc3AuY2ZjYS5jb20uY24vb2NzcDAyBggrBgEFBQcwAoYmaHR0cDovL2NybC5jZmNhLmNvbS5jbi9vY2EzMy9vY2EzMy5jZXIwHwYDVR0jBBgwFoAUEdAoIZ70cln+ZAjpndukaYQScbwwDAYDVR0TAQH/BAIwADBIBgNVHSAEQTA/MD0GCGCBHIbvKgEEMDEwLwYIKwYBBQUHAgEWI2h0dHA6Ly93d3cuY2ZjYS5jb20uY24vdXMvdXMtMTQuaHRtMDwGA1UdHwQ1MDMwMaAvoC2GK2h0dHA6Ly9jcmwuY2ZjYS5jb20uY24vb2NhMzMvU00yL2NybDEzNi5jcmwwDgYDVR0PAQH/BAQDAgbAMB0GA1UdDgQWBBTcFgkfIN4uir2cYSgd/qteCIxrrzAdBgNVHSUEFjAUBggrBgEFBQcDAgYIKwYBBQUHAwQwDAYIKoEcz1UBg3UFAANIADBFAiAqo0nwbSF1FeFciivS0DAnFHQY/p0e3Lsahe6TeiSe8QIhALNQj1ifYjmhm1ei3zvx0lWB6dSQmcUi9Nq0aj+RqDhL" },
                { "数据签名值" , "MIIEawYKKoEcz1UGAQQCAqCCBFswggRXAgEBMQ4wDAYIKoEcz1UBgxEFADAUBgoqgRzPVQYBBAIBoAYEBE1RPT2gggNRMIIDTTCCAvGgAwIBAgIIMwAAAwQUdEcwDAYIKoEcz1UBg3UFADBcMQswCQYDVQQGEwJDTjEwMC4GA1UECgwnQ2hpbmEgRmluYW5jaWFsIENlcnRpZmljYXRpb24gQXV0aG9yaXR5MRswGQYDVQQDDBJDRkNBIEFDUyBTTTIgT0NBMzMwHhcNMjAwNTI3MDgyOTA4WhcNMjEwNTI3MDgyOTA4WjB+MQswCQYDVQQGEwJDTjEXMBUGA1UECgwOQ0ZDQSBBQ1MgT0NBMzMxDTALBgNVBAsMBENOQUYxFTATBgNVBAsMDEluZGl2aWR1YWwtMjEwMC4GA1UEAwwnQ05BRkDmtYvor5XlvKDlha1AMDUzMDEwMTE5NjQwNzIzNzQxN0AxMFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEGUgymIbSEfY5LkJibSPRQEpJaza24Ry5eKvUhFpHHUqjGSdxoj8khKKCRsAVDo7zmTt8N8+bD6dhkwUjszYDPaOCAXcwggFzMGwGCCsGAQUFBwEBBGAwXjAoBggrBgEFBQcwAYYcaHR0cDovL29jc3AuY2ZjYS5jb20uY24vb2NzcDAyBggrBgEFBQcwAoYmaHR0cDovL2NybC5jZmNhLmNvbS5jbi9vY2EzMy9vY2EzMy5jZXIwHwYDVR0jBBgwFoAUEdAoIZ70cln+ZAjpndukaYQScbwwDAYDVR0TAQH/BAIwADBIBgNVHSAEQTA/MD0GCGCBHIbvKgEEMDEwLwYIKwYBBQUHAgEWI2h0dHA6Ly93d3cuY2ZjYS5jb20uY24vdXMvdXMtMTQuaHRtMDwGA1UdHwQ1MDMwMaAvoC2GK2h0dHA6Ly9jcmwuY2ZjYS5jb20uY24vb2NhMzMvU00yL2NybDEzNi5jcmwwDgYDVR0PAQH/BAQDAgbAMB0GA1UdDgQWBBTcFgkfIN4uir2cYSgd/qteCIxrrzAdBgNVHSUEFjAUBggrBgEFBQcDAgYIKwYBBQUHAwQwDAYIKoEcz1UBg3UFAANIADBFAiAqo0nwbSF1FeFciivS0DAnFHQY/p0e3Lsahe6TeiSe8QIhALNQj1ifYjmhm1ei3zvx0lWB6dSQmcUi9Nq0aj+RqDhLMYHWMIHTAgEBMGgwXDELMAkGA1UEBhMCQ04xMDAuBgNVBAoMJ0NoaW5hIEZpbmFuY2lhbCBDZXJ0aWZpY2F0aW9uIEF1dGhvcml0eTEbMBkGA1UEAwwSQ0ZDQSBBQ1MgU00yIE9DQTMzAggzAAADBBR0RzAMBggqgRzPVQGDEQUAMA0GCSqBHM9VAYItAQUABEcwRQIgbSE2ekdeoGSyUIInWlitlFYU9T9q47NdphZTBSRIESkCIQChOu9XTO02tB4MqMFEXkDUtVDP6h7ovbqS0K+BjW1YQw==" }
            };
        }

        public override bool NeedRootCheck()
        {
            // Always reports that no root check is needed.
            return false;
        }
    }
}
