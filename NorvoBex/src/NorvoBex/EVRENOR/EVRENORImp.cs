/*
 * Drives a COM security control through late-bound reflection calls to read the user's
 * certificates from a hardware key and to sign, verify, encrypt and decrypt. It also emits the
 * browser-side object tags and script that perform the same operations on the client. CAInit must
 * run first: it creates the control in oSeccom and clears the cached container ID. Most device
 * calls then resolve CertID lazily through GetCertID, which parses the first entry of the
 * control's user list and keeps it until the next CAInit. Each method catches and logs its own
 * failures, and the fallback value it returns varies by method (usually an empty string or "0").
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Configuration;
using NorvoBex.DRADALIA;

namespace NorvoBex.EVRENOR
{
    /// <summary>
    /// 基于BJCA控件的证书操作
    /// </summary>
    class EVRENORImp : CommonCA
    {
        /// <summary>
        /// Cached container identifier of the key's first user entry; empty means not resolved yet.
        /// CAInit clears it and GetCertID fills it, so later calls that need a container reuse the
        /// same one until CAInit runs again.
        /// </summary>
        string CertID = "";
        /// <summary>
        /// The single ProgID handed out by GetProgID; callers receive this same array instance, not
        /// a copy.
        /// </summary>
        private string[] ProgIDS = { "BJCASecCOM.BJCASecCOMV2.1" };
        public override int CAType()
        {
            return 266;
        }
        /// <summary>
        /// 获取驱动ID
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        //打开设备
        private object oSeccom;
        /// <summary>
        /// The CAType argument is not consulted. If the class for that CLSID is not registered,
        /// CreateInstance throws, and the exception is caught, logged and reported as 0. Success
        /// returns 1 and leaves oSeccom ready for every other device call in this class.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                Type typeone = Type.GetTypeFromCLSID(new Guid("3F367B74-92D9-4C5E-AB93-234F8A91D5E6"));
                oSeccom = Activator.CreateInstance(typeone);
                // Clearing the cache makes the next container lookup re-read the user list from
                // the freshly created control instead of reusing an identifier from an earlier
                // session.
                CertID = "";
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("EVRENOR驱动初始化异常：" + ex.Message + Environment.NewLine + "EVRENOR错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 解除设备初始化
        /// </summary>
        public override void CAClose()
        {
            // Only drops the control reference; CertID keeps its value. Until CAInit runs again,
            // methods that call through oSeccom hit a null reference inside their try blocks and
            // return their failure values.
            oSeccom = null;
        }

        /// <summary>
        /// 驱动证书初始化
        /// </summary>
        /// <param name="CertType">证书类型:1CAS2CERT;2AVWEB</param>
        /// <param name="szSignCert">签名证书Base64编码</param>
        /// <param name="szEncCert">加密证书Base64编码</param>
        /// <returns></returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            // Returns 1 for any certificate type and input without calling the device; containers
            // are resolved later through GetCertID.
            try
            {
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("EVRENOR证书初始化异常：" + ex.Message + Environment.NewLine + "EVRENOR错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }


        /// <summary>
        /// 获取证书容器ID
        /// </summary>
        /// <returns></returns>
        public string GetCertID()
        {
            // Public but not an override. The other methods call it whenever CertID is empty, and
            // GetEncryptSK and GetDeviceNum call it directly; its return value is also what gets
            // stored as the cache.
            ShowLog("准备获取：GetCertID");
            try
            {
                // Only the first call after CAInit, or a call after a failed lookup, queries the
                // control; later calls return the cached value.
                if (string.IsNullOrEmpty(CertID))
                {
                    //用IndexOf进行字符串查找
                    string strContainerName1 = oSeccom.GetType().InvokeMember("SOF_GetUserList", System.Reflection.BindingFlags.InvokeMethod, null, oSeccom, new object[] { }).ToString();
                    ShowLog("strContainerName1：" + strContainerName1);
                    // The user list is parsed as entries ending in "&&&", each with "||" before
                    // the container name. For "name||C1&&&name2||C2&&&" the prefix up to the first
                    // "&&&" is "name||C1" and the text after "||" is "C1", so only the first entry
                    // is ever used. With no "&&&", IndexOf gives -1, Substring throws, and the
                    // catch returns "" while CertID stays empty.
                    int i = strContainerName1.IndexOf("&&&");
                    string strOption = strContainerName1.Substring(0, i);
                    // The second argument is the length of the text remaining after "||". If "||"
                    // is absent, IndexOf is -1, so the start becomes 1 and the length becomes
                    // Length-1: "abc" yields "bc" rather than an error.
                    string strContainerName = strOption.Substring(strOption.IndexOf("||") + 2, strOption.Length - strOption.IndexOf("||") - 2);
                    CertID = strContainerName;
                }
                return CertID;
            }
            catch (Exception ex)
            {
                // A null user list also ends up here, because calling ToString on null throws.
                ShowLog("出错了：" + ex.Message);
                return "";
            }
        }

        /// <summary>
        /// 签名证书序列号
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                // If the lookup fails, CertID remains empty and the export below is asked for an
                // empty container name; its result then decides what is returned.
                if (string.IsNullOrEmpty(CertID)) { CertID = GetCertID(); }
                // Exports the signing certificate of the cached container. An empty export is
                // logged and returned as "", and the info query is skipped.
                object result = oSeccom.GetType().InvokeMember("SOF_ExportUserCert", System.Reflection.BindingFlags.InvokeMethod, null, oSeccom, new object[] { CertID });
                if (result.ToString() == "")
                {
                    ShowLog("获取证书信息错误！");
                    return "";
                }
                else
                {
                    // Whatever the control returns for selector 2 on the exported certificate is
                    // handed back unchanged as the serial number.
                    return oSeccom.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, oSeccom, new object[] { result, 2 }).ToString();
                }
            }
            catch (Exception ex)
            {
                ShowLog("EVRENOR证书获取序列号异常：" + ex.Message + Environment.NewLine + "EVRENOR错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// 签名证书单位名称
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                if (string.IsNullOrEmpty(CertID)) { CertID = GetCertID(); }
                // Same export-then-query sequence as GetCertSN; only the selector passed to the
                // info call differs.
                object result = oSeccom.GetType().InvokeMember("SOF_ExportUserCert", System.Reflection.BindingFlags.InvokeMethod, null, oSeccom, new object[] { CertID });
                if (result.ToString() == "")
                {
                    ShowLog("获取证书信息错误！");
                    return "";
                }
                else
                {
                    // The text returned for selector 17 is passed through unchanged as the unit
                    // name.
                    return oSeccom.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, oSeccom, new object[] { result, 17 }).ToString();
                }
            }
            catch (Exception ex)
            {
                ShowLog("EVRENOR证书获取单位名称异常：" + ex.Message + Environment.NewLine + "EVRENOR错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 签名证书有效期
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                if (string.IsNullOrEmpty(CertID)) { CertID = GetCertID(); }
                object result = oSeccom.GetType().InvokeMember("SOF_ExportUserCert", System.Reflection.BindingFlags.InvokeMethod, null, oSeccom, new object[] { CertID });
                if (result.ToString() == "")
                {
                    ShowLog("获取证书信息错误！");
                    return "";
                }
                else
                {
                    // The text returned for selector 12 is cut into its first eight characters as
                    // year, month and day, so "YYYYMMDDhhmmss" becomes "YYYY-MM-DD". Text shorter
                    // than eight characters, or a null result, throws, and the catch returns "".
                    var validDate = oSeccom.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, oSeccom, new object[] { result, 12 });
                    string year = validDate.ToString().Substring(0, 4);
                    string month = validDate.ToString().Substring(4, 2);
                    string date = validDate.ToString().Substring(6, 2);
                    //对结果进行格式调整
                    string rtn = year + "-" + month + "-" + date;
                    return rtn;
                }
            }
            catch (Exception ex)
            {
                ShowLog("EVRENOR证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "EVRENOR错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 颁发者
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // The issuer is a fixed string for any WhichDN value; nothing is read from the
                // device.
                return "CN = BJCA,OU = BJCA,O = BJCA,C = CN";
            }
            catch (Exception ex)
            {
                ShowLog("EVRENOR证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "EVRENOR错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 签名证书公钥
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                if (string.IsNullOrEmpty(CertID)) { CertID = GetCertID(); }
                var result = oSeccom.GetType().InvokeMember("SOF_ExportUserCert", System.Reflection.BindingFlags.InvokeMethod, null, oSeccom, new object[] { CertID });
                // The exported signing certificate text is returned as is. Unlike GetCertSN, an
                // empty export is not logged and simply comes back as "".
                return result.ToString();

            }
            catch (Exception ex)
            {
                ShowLog("EVRENOR证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "EVRENOR错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 签名
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nDigest"></param>
        /// <returns></returns>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                if (string.IsNullOrEmpty(CertID)) { CertID = GetCertID(); }

                // Signs strData with the container's key. Only the container and the data are
                // passed, so nDigest does not reach the control. On failure the log entry includes
                // the original data.
                object result = oSeccom.GetType().InvokeMember("SOF_SignData", System.Reflection.BindingFlags.InvokeMethod, null, oSeccom, new object[] { CertID, strData });

                return result.ToString();
            }
            catch (Exception ex)
            {
                ShowLog("EVRENOR签名异常：" + ex.Message + Environment.NewLine + "EVRENOR错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// 验签
        /// </summary>
        /// <param name="strOrgData"></param>
        /// <param name="strCer"></param>
        /// <param name="StrDs"></param>
        /// <param name="nDigest"></param>
        /// <param name="strAddress"></param>
        /// <param name="intPort"></param>
        /// <param name="intSerVerify"></param>
        /// <returns></returns>
        public override string DataVerify(String strOrgData, String strCer, String StrDs, short nDigest, String strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Only the certificate, original data and signature are passed, in that order,
                // which differs from the order of this method's parameters. The control's result
                // is converted to bool and mapped to "1" or "0".
                bool result = System.Convert.ToBoolean(oSeccom.GetType().InvokeMember("SOF_VerifySignedData", System.Reflection.BindingFlags.InvokeMethod, null, oSeccom, new object[] { strCer, strOrgData, StrDs }));

                if (result == true) return "1";
                else return "0";
            }
            catch (Exception ex)
            {
                ShowLog("EVRENOR验签异常：" + ex.Message + Environment.NewLine + "EVRENOR错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                // Any failure, including a result that Convert.ToBoolean cannot interpret, is
                // reported as not verified.
                return "0";
            }
        }
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                System.Collections.Specialized.NameValueCollection appsetting = ConfigurationManager.AppSettings;
                // Server verification runs only when the CAVerifyPath setting is exactly "CHECK",
                // compared case-sensitively. A missing or different value returns "0" without
                // creating the engine.
                if (appsetting["CAVerifyPath"] != null && "CHECK".Equals(appsetting["CAVerifyPath"]))
                {
                    BJCA_SVS_CLIENTCOMLib.BJCASVSEngine oEngine = new BJCA_SVS_CLIENTCOMLib.BJCASVSEngineClass();
                    // The engine gets certificate, original data and signature. A return of 0 maps
                    // to "0", and any other value maps to "1".
                    if (oEngine.VerifySignedData(Cer, OrgDate, Ds) == 0)//验签
                    {
                        return "0";
                    }
                    else
                    {
                        return "1";
                    }
                }

                return "0";
            }
            catch (Exception ex)
            {
                // Logged through WriteLog at error level rather than through ShowLog as the other
                // methods do.
                WriteLog(CABase.LogLevel.Error, "EVRENOR服务器验签异常：" + ex.Message + Environment.NewLine + "EVRENOR错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }


        /// <summary>
        /// 加密证书公钥
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                if (string.IsNullOrEmpty(CertID)) { CertID = GetCertID(); }
                // Exports the exchange certificate of the same cached container rather than the
                // signing certificate used by GetCertConext.
                object result = oSeccom.GetType().InvokeMember("SOF_ExportExChangeUserCert", System.Reflection.BindingFlags.InvokeMethod, null, oSeccom, new object[] { CertID });
                return result.ToString();
            }
            catch (Exception ex)
            {
                ShowLog("EVRENOR证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "EVRENOR错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取加密私钥
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string result;
            // An existing file at strCertPath selects the file branch. A missing file, or a null
            // or empty path (for which File.Exists returns false), selects the device branch.
            if (File.Exists(strCertPath))
            {
                //使用证书对业务数据加密
                ShowLog("\tEVRENOR使用软证书加密");
                // Removes the PEM header and footer plus all CR and LF characters, so the control
                // receives the base64 body as one line.
                string tempCa = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                tempCa = tempCa.Replace("\r", "");
                tempCa = tempCa.Replace("\n", "");
                try
                {
                    // Each branch catches its own exceptions, so a failed encryption returns "". A
                    // read error from ReadAllText happens before this try block and propagates to
                    // the caller.
                    result = oSeccom.GetType().InvokeMember("SOF_EncryptData", System.Reflection.BindingFlags.InvokeMethod, null, oSeccom, new object[] { tempCa, strData }).ToString();
                }
                catch (Exception ex)
                {                     
                    ShowLog("EVRENOR证书公钥加密异常：" + ex.Message + Environment.NewLine + "EVRENOR错误堆栈为：" + ex.StackTrace);
                    result = "";
                }
            }
            else
            {
                //使用CA锁对业务数据加密
                ShowLog("\tEVRENOR使用CA锁加密");
                try
                {
                    // Encrypts with the key's own exchange certificate. GetCertID returns the
                    // cached container or looks it up; if the lookup fails, the export is asked
                    // for an empty container name.
                    var svrCert = oSeccom.GetType().InvokeMember("SOF_ExportExChangeUserCert", System.Reflection.BindingFlags.InvokeMethod, null, oSeccom, new object[] { GetCertID() });
                    result = oSeccom.GetType().InvokeMember("SOF_EncryptData", System.Reflection.BindingFlags.InvokeMethod, null, oSeccom, new object[] { svrCert, strData }).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("EVRENOR读Key加密异常：" + ex.Message + Environment.NewLine + "EVRENOR错误堆栈为：" + ex.StackTrace);
                    result = "";
                }
            }
            return result;
        }

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                if (string.IsNullOrEmpty(CertID)) { CertID = GetCertID(); }

                // Unlike GetEncryptSK there is no file-based branch: decryption always goes
                // through the cached container on the device.
                object exportSignCertResult = oSeccom.GetType().InvokeMember("SOF_DecryptData", System.Reflection.BindingFlags.InvokeMethod, null, oSeccom, new object[] { CertID, strData });

                return exportSignCertResult.ToString();
            }
            catch (Exception ex)
            {
                ShowLog("EVRENOR数据解密异常：" + ex.Message + Environment.NewLine + "EVRENOR错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// 获取自定义该驱动的js方法
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // Builds browser script that repeats the server-side flow on the client. It declares a
            // page-level CertID cache and a GetCertID with the same "&&&" and "||" parsing, plus
            // EpCaObj prototype methods that reach the control through $$('oSeccom'), the element
            // id emitted by EpClientObj.
            StringBuilder jsFun = new StringBuilder();
            // The license key comes from the ZGYCCLicenseKey setting, falls back to a fixed
            // constant when that setting is empty or missing, and is spliced into QianZhangInfo
            // inside single quotes.
            string outsiteToolCheckWebSrv = ConfigurationManager.AppSettings["ZGYCCLicenseKey"];
            if (string.IsNullOrEmpty(outsiteToolCheckWebSrv)) outsiteToolCheckWebSrv = "YOUR_SEAL_LICENSE_KEY";
            // Results are also written into elements whose ids start with the literal [PID] text.
            // Script-side DeviceNum takes the text after '/' only when the slash is past index 0,
            // whereas GetDeviceNum on the server also accepts a leading '/'.
            jsFun.AppendLine("var CertID = '';");
            //读取锁信息
            jsFun.AppendLine("function GetCertID() {try{var strContainerName1=$$('oSeccom').SOF_GetUserList();var i=strContainerName1.indexOf('&&&');var strOption=strContainerName1.substring(0,i); strContainerName=strOption.substring(strOption.indexOf('||')+2,strOption.length);CertID =strContainerName;return CertID;}catch(ex){ThrowEx('读取锁信息出错！');}}");

            //完成驱动初始化
            jsFun.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ CertID ='';return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            //签名证书SN信息
            jsFun.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{if(CertID=='') GetCertID(); var strCert=$$('oSeccom').SOF_ExportUserCert(CertID);if(strCert==''){alert('获取用户证书错误！')}var rtn=$$('oSeccom').SOF_GetCertInfo(strCert,2);$$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            //签名证书CN信息
            jsFun.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ if(CertID=='') GetCertID();var strCert=$$('oSeccom').SOF_ExportUserCert(CertID);var rtn=$$('oSeccom').SOF_GetCertInfo(strCert, 17);$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            //签名证书公钥
            jsFun.AppendLine("EpCaObj.prototype.SignCert = function () {try{if(CertID=='') GetCertID();var rtn= $$('oSeccom').SOF_ExportUserCert(CertID);$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            //加密证书公钥
            jsFun.AppendLine("EpCaObj.prototype.EncCert = function(){try{if(CertID=='') GetCertID();var rtn= $$('oSeccom').SOF_ExportExChangeUserCert(GetCertID());$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
            //锁的唯一标志
            jsFun.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ if(CertID=='') GetCertID();var rtn ='';var rtn1= CertID;var i =rtn1.indexOf('/');if(i>0){rtn = rtn1.substring(i+1,rtn1.length)};$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            //证书颁发者的唯一标识符
            jsFun.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('[PID]CK').value='';return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            //签章信息
            jsFun.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{var licensekey = '" + outsiteToolCheckWebSrv + "';if(licensekey!='null' && licensekey!='') $$('CFAx').XSAddAboutLicense(licensekey); var rtn= $$('CFAx').ReadSealInfo();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            //签名有效期
            jsFun.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{if(CertID=='') GetCertID();var strCert=$$('oSeccom').SOF_ExportUserCert(CertID); var vardate= $$('oSeccom').SOF_GetCertInfo(strCert, 12);var year = vardate.substring(0,4);var month = vardate.substring(4,6);var date =vardate.substring(6,8);var rtn =year+'-'+month+'-'+date;$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            //签名
            jsFun.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{if(CertID=='') GetCertID(); $$('[PID]OrgData').value=OrgData;var rtn= $$('oSeccom').SOF_SignData(CertID,OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
            //验签
            jsFun.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{if(CertID=='') GetCertID();return $$('oSeccom').SOF_VerifySignedData(SingCerInfo, OrgData, SinInfo) == '1';}catch(ex){ThrowEx('数据验签出现异常!');}}");
            //加密
            jsFun.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{if(CertID=='') GetCertID();var certContent = $$('oSeccom').SOF_ExportExChangeUserCert(CertID);return $$('oSeccom').SOF_EncryptData(certContent,OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            //解密
            jsFun.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{GetCertID(); var rtn = $$('oSeccom').SOF_DecryptData(CertID,JiaMiData);return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
            //证书颁发者信息
            jsFun.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'CN = BJCA,OU = BJCA,O = BJCA,C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            //密码缓存
            jsFun.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(11, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            // Script-side VerifyData counts success only when the control's result equals '1'.
            // Decrypt calls GetCertID before every decryption, and Bfjg returns the same fixed
            // issuer string as GetCertDN.
            return jsFun;
        }

        /// <summary>
        /// 获取用户需要添加的对象标记
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder jsFun = new StringBuilder();
            // The ids are what the generated script depends on. 'oSeccom' uses the same CLSID that
            // CAInit activates on the server, and 'CFAx' serves QianZhangInfo; both tags are
            // zero-sized.
            jsFun.AppendLine("<object classid='clsid:3F367B74-92D9-4C5E-AB93-234F8A91D5E6' height='0' width='0' id='oSeccom'></object>");
            jsFun.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='CFAx' ></object>");
            return jsFun;

        }

        public override string EpClientAxdName() { return ""; }

        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        /// <summary>
        /// 证书操作类型
        /// </summary>
        /// <returns>0全部 1签名证书 2加密证书</returns>
        public override string ZhengShuType()
        {
            // Returns "2", which on the doc comment's scale means the encryption certificate.
            return "2";

        }

        #region 接口重载
        /// <summary>
        /// 不用解密
        /// </summary>
        /// <param name="strdata"></param>
        /// <returns></returns>
        public override string DecryptDataOnServer(string strdata)
        {
            // Returns "" for any input; no decryption happens on the server.
            return "";
        }

        //验证密码
        public override int CheckUserPin(string strPwd)
        {
            try
            {
                // Hosts the PIN-check ActiveX wrapper in a new Form, with the Add wrapped in
                // BeginInit and EndInit as the Windows Forms designer does, before CheckUserPin is
                // called on it.
                AxIWEBOALib.AxDocEdit axdocEdit11 = new AxIWEBOALib.AxDocEdit(); //CA卡控件
                System.Windows.Forms.Form form1 = new System.Windows.Forms.Form();
                ((System.ComponentModel.ISupportInitialize)(axdocEdit11)).BeginInit();
                form1.Controls.Add(axdocEdit11);
                ((System.ComponentModel.ISupportInitialize)(axdocEdit11)).EndInit();
                // Only a return of exactly 1 counts as a correct PIN. The method therefore returns
                // 1 when the PIN is accepted, 0 when it is rejected, and 2 when creating or
                // calling the control throws.
                if (axdocEdit11.CheckUserPin(11, strPwd, "") == 1)
                {
                    return 1;
                }
                else
                { return 0; }
            }
            catch (Exception ex)
            {
                ShowLog("EVRENOR驱动密码校验失败：" + ex.Message + Environment.NewLine + "EVRENOR错误堆栈为：" + ex.StackTrace);
                return 2;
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
                string result = "";
                // Recreates the control the same way CAInit does but leaves CertID untouched, so a
                // container cached earlier is reused instead of being read again.
                Type typeone = Type.GetTypeFromCLSID(new Guid("3F367B74-92D9-4C5E-AB93-234F8A91D5E6"));
                oSeccom = Activator.CreateInstance(typeone);

                string getcertid = GetCertID();
                // Returns the text after the first '/', so "ABC/123" gives "123". Without a '/'
                // the result is "", and a failed lookup also ends as "" because GetCertID returns
                // "".
                if (getcertid.Contains("/"))
                {
                    result = getcertid.Substring(getcertid.IndexOf("/") + 1, getcertid.Length - getcertid.IndexOf("/") - 1);
                }
                return result;
            }
            catch (Exception ex)
            {
                ShowLog("EVRENOR驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "EVRENOR错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// 证书类型
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            // Constant certificate type reported by this implementation.
            return 1;
        }

        /// <summary>
        /// 获取证书信息
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Builds a new dictionary on every call with three fixed base64 values, keyed as
            // original data, public certificate and signature value. Nothing is read from the
            // device, and because the keys are distinct, Dictionary.Add does not throw.
            Dictionary<string, string> dicResult = new Dictionary<string, string>();
            dicResult.Add("数据原文", "MQ==");
            dicResult.Add("数据公钥", "MIIEMTCCA9agAwIBAgIKGhAAAAAAAAqOmDAKBggqgRzPVQGDdTBEMQswCQYDVQQGEwJDTjENMAsGA1UECgwEQkpDQTENMAsGA1UECwwEQkpDQTEXMBUGA1UEAwwOQmVpamluZyBTTTIgQ0EwHhcNMjAxMTA5MTYwMDAwWhcNMjEwNTEwMTU1OTU5WjBiMREwDwYDVQQpDAgzMjA1ODItMTEfMB0GA1UEAwwW5rWL6K+V55So5oub5qCH5Luj55CGQTEfMB0GA1UECgwW5rWL6K+V55So5oub5qCH5Luj55CGQTELMAkGA1UEBgwCQ04wWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAAR5fql7a26M8m+oeVqrObEKcQpVJmSif0YAAw4Hp+Wf0lP2MztYibv/OiGcWNkSkQAPRQRcev/gZ7ihHOtCHx7zo4ICkDCCAowwHwYDVR0jBBgwFoAUH+bP1I/FIiqXSimKFecWyZI0xLYwHQYDVR0OBBYEFM062Dv7Sv1u5JsSFH7AWcSd/UKXMAsGA1UdDwQEAwIGwDCBogYDVR0fBIGaMIGXMGCgXqBcpFowWDELMAkGA1UEBhMCQ04xDTALBgNVBAoMBEJKQ0ExDTALBgNVBAsMBEJKQ0ExFzAVBgNVBAMMDkJlaWppbmcgU00yIENBMRIwEAYDVQQDEwljYTIxY3JsMjgwM6AxoC+GLWh0dHA6Ly8xMTEuMjA3LjE3Ny4xODk6ODAwMy9jcmwvY2EyMWNybDI4LmNybDAaBgoqgRyG7zICAQEBBAwMCkpKMzIwNTgyLTEwYAYIKwYBBQUHAQEEVDBSMCMGCCsGAQUFBzABhhdPQ1NQOi8vb2NzcC5iamNhLm9yZy5jbjArBggrBgEFBQcwAoYfaHR0cDovL2NybC5iamNhLm9yZy5jbi9jYWlzc3VlcjBABgNVHSAEOTA3MDUGCSqBHIbvMgICATAoMCYGCCsGAQUFBwIBFhpodHRwOi8vd3d3LmJqY2Eub3JnLmNuL2NwczARBglghkgBhvhCAQEEBAMCAP8wGAYKKoEchu8yAgEBCAQKDAgzMjA1ODItMTAaBgoqgRyG7zICAQICBAwMCkpKMzIwNTgyLTEwHwYKKoEchu8yAgEBDgQRDA85OTgwMDAxMDAzMjI1MzYwGgYKKoEchu8yAgEBBAQMDApKSjMyMDU4Mi0xMCQGCiqBHIbvMgIBARcEFgwUMTBAMjE1MDA5SkowMzIwNTgyLTEwFgYIKoEc0BQEAQQECgwIMzIwNTgyLTEwFAYKKoEchu8yAgEBHgQGDAQxMDUwMAoGCCqBHM9VAYN1A0kAMEYCIQDfNGMSA/PWFAt9cRRYO73mkqHB8cqZ2FPgoy4AKVLugQIhAJMM5jZThYsMLtV1qjxxBsjWdl/aMgdla1q1ERtVASn8");
            dicResult.Add("数据签名值", "MEUCIQCNdqo2F7PVi6bvMLrLSW7BJ1gl/8/H7Qz4ejaX+QEwHgIgJdSQWjJvPPHG9PP+0+l0WwQos+3zOWzXjO2RxTBqso0=");
            return dicResult;
        }

        #endregion
    }
}
