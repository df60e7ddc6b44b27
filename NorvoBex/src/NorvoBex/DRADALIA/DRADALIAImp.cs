/*
 * Drives a certificate component through late-bound COM calls and exposes it through the CommonCA
 * overrides, both in server-side C# and as generated browser JavaScript. CAInit creates the COM
 * object from a fixed CLSID. The certificate getters and SignData then pick a certificate id from
 * the component's user list, call SOF_Login with it, and export the signing or exchange
 * certificate into cached fields on first use. Verification, encryption and decryption pass those
 * cached values, or values from the caller, back to the component. Every CommonCA override that
 * reaches a component catches exceptions, writes a log entry and returns an empty string or a
 * status code. EpClientObj and EpClientJS emit page markup and script that repeat the same steps
 * in the browser against an object element with id xtxsync.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using AxIWEBOALib;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
namespace NorvoBex.DRADALIA
{
    class DRADALIAImp : CommonCA
    {
        /// <summary>
        /// Late-bound COM object that every call reaches through reflection InvokeMember. It is
        /// null until CAInit, DataVerifyOnServer or GetDeviceNum creates it, and null again after
        /// CAClose. A call made while it is null throws NullReferenceException, which the public
        /// overrides catch and turn into an empty or failure result.
        /// </summary>
        private object XTXAPP = null;
        /// <summary>
        /// Cached signing certificate text from SOF_ExportUserCert. The empty string means it has
        /// not been exported yet, so the getters call InitSignCer only on their first use. CAClose
        /// does not reset this field.
        /// </summary>
        string signCert = "";
        /// <summary>
        /// Cached exchange certificate with the same empty-means-not-loaded rule. InitEncCer fills
        /// it, and GetCertEncrypt and the token branch of GetEncryptSK read it.
        /// </summary>
        string encCert = "";
         /// <summary>
         /// Id chosen by the most recent GetCertID run. SignData and GetDecryptSK reuse it when it
         /// is non-empty and so skip the scan and login, while InitSignCer and InitEncCer rescan
         /// every time they run.
         /// </summary>
         string certId = "";
        string[] ProgIDS = { "BJCASecCOM.BJCASecCOMV2.1" };
        public override int CAType()
        {
            return 328;
        }
        /// <summary>
        /// Returns 1 once the COM instance exists and 0 after logging a failure.
        /// Type.GetTypeFromCLSID yields a type even for an unregistered CLSID, so a missing
        /// registration surfaces as an exception from CreateInstance. No certificate is read here;
        /// that work happens lazily in the getters.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                Type type = Type.GetTypeFromCLSID(new Guid("3F367B74-92D9-4C5E-AB93-234F8A91D5E6"));
                XTXAPP = System.Activator.CreateInstance(type);
                return 1;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "PMCA驱动初始化异常：" + e.Message + Environment.NewLine + "PMCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Drops only the COM reference. The cached certificates and certId remain, so
        /// GetCertConext and GetCertEncrypt keep returning the earlier values while calls that
        /// reach the component fail until it is recreated.
        /// </summary>
        public override void CAClose()
        {
            XTXAPP = null;
            
        }

        /// <summary>
        /// Scans the SOF_GetUserList text, a run of entries shaped name||id with each entry ended
        /// by &amp;&amp;&amp;. Each entry overwrites the certId field, and the scan stops at the
        /// entry named 移动证书 or when no terminator is left. SOF_Login is then called with the id and
        /// a fixed second argument. Example:
        /// "A||k1&amp;&amp;&amp;移动证书||k2&amp;&amp;&amp;B||k3&amp;&amp;&amp;" stops at the second
        /// entry and returns k2; with no such name, the last entry's id wins.
        /// </summary>
        public string GetCertID()
        {
            string strUserList = XTXAPP.GetType().InvokeMember("SOF_GetUserList", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, null).ToString();
            string temp;
            while (true)
            {
                int i = strUserList.IndexOf("&&&");
                // IndexOf gives -1 when no terminator remains and 0 when the text starts with &&&,
                // and both end the scan. An empty list therefore leaves certId at its previous
                // value, and SOF_Login still runs with it.
                if (i <= 0)
                {
                    break;
                }
                string strOneUser = strUserList.Substring(0, i);
                // If an entry has no ||, IndexOf returns -1 and Substring throws
                // ArgumentOutOfRangeException. The exception propagates to the handler of the
                // calling override.
                temp = strOneUser.Substring(0, strOneUser.IndexOf("||"));
                // The id starts just after the two-character separator. For "A||k1", posId is 1 +
                // 2 = 3 and the id is "k1".
                int posId = strOneUser.IndexOf("||") + "||".Length;

                certId = strOneUser.Substring(posId, strOneUser.Length - posId);
                int len = strUserList.Length;
                int j = i + 3;//3是"&&&".Length
                // Drops the consumed entry and its terminator. For example, with i = 5 the
                // remainder starts at index 8.
                strUserList = strUserList.Substring(j, len - j);
                // The name test runs after certId is assigned, so the id kept is the one from the
                // matching entry.
                if (temp == "移动证书")
                {
                    break;
                }
            }
            XTXAPP.GetType().InvokeMember("SOF_Login", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new object[] { certId, "<BASE64_APPID_PLACEHOLDER>" });
            return certId;
        }

        /// <summary>
        /// Re-runs the full scan and login, then exports the signing certificate for the resulting
        /// id. Exceptions are not caught here and reach whichever getter called this method.
        /// </summary>
        public void InitSignCer()
        {
            GetCertID();
            signCert = XTXAPP.GetType().InvokeMember("SOF_ExportUserCert", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new object[] { certId }).ToString();
        }

        /// <summary>
        /// Follows the same sequence as InitSignCer, but fills encCert from
        /// SOF_ExportExChangeUserCert.
        /// </summary>
        public void InitEncCer()
        {
            GetCertID();
            encCert = XTXAPP.GetType().InvokeMember("SOF_ExportExChangeUserCert", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new object[] { certId }).ToString();
        }


        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                return 1;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "PMCA证书初始化异常：" + e.Message + Environment.NewLine + "PMCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN()
        {
            try
            {
                
                // Lazy load shared by all the signCert getters. Whichever getter runs first pays
                // for the scan, the login and the export; later getters query the cached text
                // only.
                if(signCert == "")
                {
                    InitSignCer();
                }
                string sn = XTXAPP.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new object[] { signCert, 2/*固定传2 sn序列号 */ }).ToString();
                return sn;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "PMCA证书获取序列号异常：" + e.Message + Environment.NewLine + "PMCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        public override string GetCertUnitName()
        {
            try
            {
                if (signCert == "")
                {
                    InitSignCer();
                }
                // Same query path as GetCertSN, asking SOF_GetCertInfo for item 17 and returning
                // the text unchanged.
                string cn = XTXAPP.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new object[] { signCert, 17 }).ToString();
                return cn;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "PMCA证书获取单位名称异常：" + e.Message + Environment.NewLine + "PMCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        public override string GetCertValidDate()
        {
            try
            {
                if (signCert == "")
                {
                    InitSignCer();
                }
                string yxq = XTXAPP.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new object[] { signCert, 12 }).ToString();
                // Item 12 is expected to be at least 14 digits in year, month, day, hour, minute,
                // second order. They are cut at offsets 0, 4, 6, 8, 10 and 12 and rejoined as
                // YYYY-MM-DD hh:mm:ss for Convert.ToDateTime. A shorter or non-numeric value
                // throws, and the handler returns "".
                DateTime date = Convert.ToDateTime(yxq.Substring(0, 4) + "-" + yxq.Substring(4, 2) + "-" + yxq.Substring(6, 2) + " " + yxq.Substring(8, 2) + ":" + yxq.Substring(10, 2) + ":" + yxq.Substring(12, 2));
                // The returned text uses the current culture's default DateTime format, not the
                // component's digit layout.
                return date.ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "PMCA证书获取证书有效期异常：" + e.Message + Environment.NewLine + "PMCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Exports the signing certificate if needed, then returns item 34 from SOF_GetCertInfo.
        /// Any failure is logged and yields "".
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                if (signCert == "")
                {
                    InitSignCer();
                }
                string issuer = XTXAPP.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new object[] { signCert, 34 }).ToString();
                return issuer;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "PMCA证书获取证书颁发者异常：" + e.Message + Environment.NewLine + "PMCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string GetCertSubject()
        {
            return "";
        }

        /// <summary>
        /// Returns the cached signing certificate text itself, exporting it first when the cache is
        /// empty.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                if(signCert == "")
                {
                    InitSignCer();
                }               
                return signCert;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "PMCA证书获取签名证书公钥异常：" + e.Message + Environment.NewLine + "PMCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Signs strData with the current certId, running the scan and login only when certId is
        /// still empty. It returns the component's signature text, or "" after logging a failure
        /// whose entry includes the original data.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            
            try
            {
                string result;
                if (certId == "")
                {
                    certId = GetCertID();
                }
                result = XTXAPP.GetType().InvokeMember("SOF_SignData", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new object[] { certId, strData }).ToString();
                return result;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "PMCA签名异常：" + e.Message + Environment.NewLine + "PMCA错误堆栈为：" + e.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// Verifies StrDs over strOrgData against the caller's certificate strCer and uses no
        /// cached certificate. The component's result is stringified and parsed by
        /// Convert.ToBoolean, so only True or False text (any case) parses. Anything else throws
        /// and is reported as "0". The result is "1" for a valid signature and "0" otherwise.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                bool result;
                result = Convert.ToBoolean(XTXAPP.GetType().InvokeMember("SOF_VerifySignedData", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new object[] { strCer, strOrgData, StrDs }).ToString());

                if (result)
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
                WriteLog(LogLevel.Error, "PMCA验签异常：" + e.Message + Environment.NewLine + "PMCA错误堆栈为：" + e.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// Same verification with inverted codes: "0" means the signature verified, and "1" means
        /// it failed or an error occurred. Callers cannot share result handling with DataVerify. It
        /// creates the COM object itself when it is null, so it also works before CAInit or after
        /// CAClose.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                if(XTXAPP == null)
                {
                    Type type = Type.GetTypeFromCLSID(new Guid("3F367B74-92D9-4C5E-AB93-234F8A91D5E6"));
                    XTXAPP = System.Activator.CreateInstance(type);
                }
                bool result;
                result = Convert.ToBoolean(XTXAPP.GetType().InvokeMember("SOF_VerifySignedData", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new object[] { Cer, OrgDate, Ds }).ToString());

                if (result)
                {
                    return "0";
                }
                else
                {
                    return "1";
                }
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "PMCA服务器验签异常：" + e.Message + Environment.NewLine + "PMCA错误堆栈为：" + e.StackTrace);
                return "1";
            }
        }

        /// <summary>
        /// Returns the cached exchange certificate, exporting it from the token on the first call.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                if (encCert == "")
                {
                    InitEncCer();
                }
                return encCert;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "PMCA证书获取加密证书公钥异常：" + e.Message + Environment.NewLine + "PMCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Encrypts strData with a public certificate. If strCertPath names an existing file, the
        /// certificate comes from that file; a null or missing path falls through to the exchange
        /// certificate read from the token. Each encrypt call has its own handler returning "", and
        /// the outer handler covers file reading and InitEncCer.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            try
            {
                if (File.Exists(strCertPath))
                {
                    ShowLog("\t使用软证书加密");
                    // Removes the BEGIN and END CERTIFICATE markers so only the base64 body
                    // reaches SOF_PubKeyEncrypt. Removing "\r\n" first and then lone "\r" and "\n"
                    // strips Windows, classic Mac and Unix line endings alike.
                    string strCertSK = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                    strCertSK = strCertSK.Replace("\r", "");
                    strCertSK = strCertSK.Replace("\n", "");
                    try
                    {
                        return XTXAPP.GetType().InvokeMember("SOF_PubKeyEncrypt", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new object[] { strCertSK, strData }).ToString();
                    }
                    catch (Exception e)
                    {
                        WriteLog(LogLevel.Error, "PMCA证书公钥加密异常：" + e.Message + Environment.NewLine + "YWZCA错误堆栈为：" + e.StackTrace);
                        return "";
                    }
                }
                ShowLog("\tPMCA使用CA锁加密");
                if (encCert == "")
                {
                    InitEncCer();
                }
                string encrypted;
                try
                {
                    encrypted = XTXAPP.GetType().InvokeMember("SOF_PubKeyEncrypt", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new object[] { encCert, strData }).ToString();

                    return encrypted;
                }
                catch (Exception e)
                {
                    WriteLog(LogLevel.Error, "DRADALIA CA加密异常：" + e.Message + Environment.NewLine + "YWZCA错误堆栈为：" + e.StackTrace);
                    return "";
                }
            }
            catch(Exception e)
            {
                WriteLog(LogLevel.Error, "PMCA读Key加密异常：" + e.Message + Environment.NewLine + "PMCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Decrypts with the private key behind the current certId, resolving the id first when it
        /// is empty.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                string result = "";
                // All the work sits inside this inner try, and its handler returns "" without
                // writing a log entry, so a failed decryption leaves no trace in the log.
                try
                {
                    if(certId == "")
                    {
                        certId = GetCertID();
                    }
                    result = XTXAPP.GetType().InvokeMember("SOF_PriKeyDecrypt", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new object[] { certId, strData }).ToString();
                    return result;
                }
                catch (Exception)
                {
                    return "";
                }
               
            }
            catch(Exception e)
            {
                WriteLog(LogLevel.Error, "PMCA数据解密异常：" + e.Message + Environment.NewLine + "PMCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds the browser-side script. The first line declares page-level certId, signCert and
        /// encCert, which every generated function reads and fills, mirroring the C# fields. Calls
        /// go to the element with id xtxsync emitted by EpClientObj. The [PID] token is written
        /// verbatim into the element ids the generated methods fill.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder strJs = new StringBuilder();
            strJs.AppendLine("var certId = '';var signCert = ''; var encCert = '';");
            // date2str replaces runs of M, d, h, m or s with the matching value. A doubled letter
            // is zero-padded to two digits, while a single letter keeps the bare number: for
            // March, MM gives 03 and M gives 3. A run of y keeps that many trailing digits of the
            // year.
            strJs.AppendLine("function date2str(x,y) {var z = {M:x.getMonth()+1,d:x.getDate(),h:x.getHours(),m:x.getMinutes(),s:x.getSeconds()}; y = y.replace(/(M+|d+|h+|m+|s+)/g,function(v) {return ((v.length>1?\"0\":\"\")+eval('z.'+v.slice(-1))).slice(-2)});return y.replace(/(y+)/g,function(v) {return x.getFullYear().toString().slice(-v.length)});}");
            // The client GetCertID uses the same scan as the C# method (+2 is the length of ||)
            // but makes no login call, and it stores the id in the page-level certId.
            strJs.AppendLine("function GetCertID() {try{ var strUserList= $$('xtxsync').SOF_GetUserList(); var strCertID =''; while (true) { var i = strUserList.indexOf(\"&&&\"); if (i <= 0 ) { break; } var strOneUser = strUserList.substring(0, i); var strName = strOneUser.substring(0, strOneUser.indexOf(\"||\")); strCertID = strOneUser.substring(strOneUser.indexOf(\"||\") + 2, strOneUser.length); var len = strUserList.length; strUserList = strUserList.substring(i + 3, len); if(strName == '移动证书'){ break; }} certId=strCertID;return strCertID;}catch(ex){ThrowEx('读取锁信息出错！');}}");
            strJs.AppendLine("EpCaObj.prototype.InitClientCert = function () { return true;}");
            strJs.AppendLine("function InitSignCer(){ try{  if(certId == '')GetCertID(); signCert = $$('xtxsync').SOF_ExportUserCert(certId); }catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
            strJs.AppendLine("function InitEncCer(){ try{if(certId == '')GetCertID(); encCert = $$('xtxsync').SOF_ExportExChangeUserCert(certId); }catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");
            strJs.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ if(signCert == '')InitSignCer(); var rtn = $$('xtxsync').SOF_GetCertInfo(signCert, 2); $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            strJs.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ if(signCert == '')InitSignCer(); var rtn = $$('xtxsync').SOF_GetCertInfo(signCert, 17); $$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            strJs.AppendLine("EpCaObj.prototype.SignCert = function () { try{ if(signCert == '')InitSignCer(); $$('[PID]PublicKey').value=signCert; return signCert;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            strJs.AppendLine("EpCaObj.prototype.EncCert = function () { try{ if(encCert == '')InitEncCer(); $$('[PID]EPublicKey').value=encCert; return encCert; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // Device number is the text after the first "/" in certId, taken only when that slash
            // is past index 0. For example, "K1/D9" gives "D9".
            strJs.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ if(certId == '')GetCertID();var rtn ='';var rtn1= certId;var i =rtn1.indexOf('/');if(i>0){rtn = rtn1.substring(i+1,rtn1.length)};$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            strJs.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ if(encCert == '')InitEncCer(); var rtn = $$('xtxsync').SOF_GetCertInfo(encCert, 62); $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            // Builds a Date from the same 14-digit layout as the server, subtracting 1 from the
            // month because JavaScript months are zero-based, then formats it with Chinese unit
            // labels through date2str.
            strJs.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ if(signCert == '')InitSignCer(); var rtn = $$('xtxsync').SOF_GetCertInfo(signCert, 12); var date = new Date(rtn.substr(0,4), rtn.substr(4,2)-1, rtn.substr(6,2), rtn.substr(8,2), rtn.substr(10,2), rtn.substr(12,2)); var rtnnew = date2str(date, \"yyyy年MM月dd日 hh时mm分ss秒\"); $$('[PID]YXQ').value=rtnnew; return rtnnew;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // First tries BWS_GetStampPic. If that throws, the fallback takes the device part of
            // certId, calls EnumESeal, evaluates the returned text and uses the first element's
            // PicData. Errors raised inside the fallback are not caught here.
            strJs.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ var rtn = '1 - 公章@@@' + BWS_GetStampPic('', ''); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ if(signCert == '')InitSignCer(); var certsn ='';var certsn1= certId;var i =certsn1.indexOf('/');if(i>0){certsn = certsn1.substring(i+1,certsn1.length)};var result = $$('xtxsync').EnumESeal(certsn);var rtn = '1 - 公章@@@' + eval(result)[0].PicData; $$('[PID]QZ').value=rtn; return rtn;}}");
            // Checks signCert rather than certId. When certId is empty, InitSignCer calls
            // GetCertID first, so the id is set before SOF_SignData runs.
            strJs.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ if(signCert == '')InitSignCer(); $$('[PID]OrgData').value=OrgData; var rtn = $$('xtxsync').SOF_SignData(certId, OrgData); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            strJs.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ return $$('xtxsync').SOF_VerifySignedData(SingCerInfo, OrgData, SinInfo);}catch(ex){ThrowEx('数据验签出现异常!');}}");
            strJs.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ if(encCert == '')InitEncCer(); var rtn = $$('xtxsync').SOF_PubKeyEncrypt(encCert, OrgData); return rtn; }catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            // GetCertID runs outside this try, but its own handler reports failures through
            // ThrowEx.
            strJs.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {if(certId == '')GetCertID(); try{ var rtn = $$('xtxsync').SOF_PriKeyDecrypt(certId, JiaMiData); return rtn;} catch(ex){ThrowEx('解密过程出现异常');}}");
            // The client PIN check returns 1 without reaching any component; server-side PIN
            // checking goes through CheckUserPin.
            strJs.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1; }catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            strJs.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ if(signCert == '')InitSignCer(); var rtn = $$('xtxsync').SOF_GetCertInfo(signCert, 34);  return rtn;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            strJs.AppendLine("EpCaObj.prototype.ClientOrganizationID = function () { try{ if(signCert == '')InitSignCer(); var rtn = $$('xtxsync').SOF_GetCertInfo(signCert, 57); return rtn;}catch(ex){ThrowEx('读取证书社会统一信用代码出现异常，请检查锁是否插好!');}}");
            return strJs;
        }

        /// <summary>
        /// Emits a 0 by 0 object element with the same CLSID as CAInit and id xtxsync, which the
        /// generated script targets, plus script tags under the application root. The trailing "/"
        /// is trimmed before one is appended, so both "/" and "/app" become "/" and "/app/".
        /// HttpContext.Current is null outside a request, and this method does not catch the
        /// resulting exception.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder strObj = new StringBuilder();
            strObj.AppendLine("<object classid='clsid:3F367B74-92D9-4C5E-AB93-234F8A91D5E6' height='0' width='0' id='xtxsync' ></object>");
            string strAPP = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
            strObj.AppendLine("<script type=\"text/javascript\" src=\"" + strAPP + "JavaScript/BJCAWebSign.js\"></script>");
            strObj.AppendLine("<script type=\"text/javascript\" src=\"" + strAPP + "JavaScript/clientSealSync.js\"></script>");
            strObj.AppendLine("<script type=\"text/javascript\" src=\"" + strAPP + "JavaScript/config.js\"></script>");
            strObj.AppendLine("<script type=\"text/javascript\" src=\"" + strAPP + "JavaScript/DragSeal.js\"></script>");
            strObj.AppendLine("<script type=\"text/javascript\" src=\"" + strAPP + "JavaScript/PopMenu.js\"></script>");
            return strObj;
        }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder strJS4JS = new StringBuilder();
            return strJS4JS;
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
        /// Always replaces XTXAPP with a fresh instance (the existing comment gives the reason)
        /// before scanning. GetCertID still overwrites the certId field and logs in, even though a
        /// local certId shadows it here. The result is the text after the first "/", or "" when
        /// there is none. Unlike the client DeviceNum, a leading "/" still yields the remainder
        /// here.
        /// </summary>
        public override string GetDeviceNum()
        {
            try
            {
                string deviceNum = "";
                Type type = Type.GetTypeFromCLSID(new Guid("3F367B74-92D9-4C5E-AB93-234F8A91D5E6"));
                XTXAPP = System.Activator.CreateInstance(type);//驱动加载一次后，移动盾会辨认，不然会报GetContainerExW是第一条索引时出现错误91C4
                string certId = GetCertID();
                if (certId.Contains("/"))
                {
                    deviceNum = certId.Substring(certId.IndexOf("/") + 1, certId.Length - certId.IndexOf("/") - 1);
                }               
                return deviceNum;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "PMCA驱动获取硬件介质号异常：" + e.Message + Environment.NewLine + "PMCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        public override int CheckUserPin(string strPwd)
        {
            try
            {
                // Hosts the AxDocEdit ActiveX control on a Form that is never displayed. The
                // BeginInit and EndInit calls around Controls.Add let the control create its
                // ActiveX instance before CheckUserPin is invoked on it.
                object HwoaObj = new AxIWEBOALib.AxDocEdit();
                // create an instance of a form
                Form frm = new Form();

                // initialize the ActiveX control
                ((System.ComponentModel.ISupportInitialize)(HwoaObj)).BeginInit();
                frm.Controls.Add((AxIWEBOALib.AxDocEdit)HwoaObj);
                ((System.ComponentModel.ISupportInitialize)(HwoaObj)).EndInit();
                int result = Convert.ToInt32(((AxIWEBOALib.AxDocEdit)(HwoaObj)).CheckUserPin(11, strPwd, ""));
                // Three-state result: 1 when the control reports 1, 0 for any other value, and 2
                // when any step throws.
                if (result == 1)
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
                WriteLog(LogLevel.Error, "PMCA驱动密码校验失败：" + e.Message + Environment.NewLine + "PMCA错误堆栈为：" + e.StackTrace);
                return 2;
            }
        }

        public override bool NeedRootCheck()
        {
            return false;
        }

        public override int GetCerType()
        {
            return 1;
        }
        public override string CheckCert()
        {
            try
            {
                return "1";
            }
            catch (System.Exception)
            {
                return "0";
            }
        }
        /// <summary>
        /// 为封装服务类提供签章数据
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            string strOrgData = "MQ=="; //原文为1
            string strCer = "MIID3zCCA4SgAwIBAgIUTB2wCPiVCKggmZLGb0WoH93wZu8wDAYIKoEcz1UBg3UFADCBgzELMAkGA1UEBhMCQ04xQDA+BgNVBAoMN1NpY2h1YW4gRGlnaXRhbCBDZXJ0aWZpY2F0ZSBBdXRob3JpdHkgTWFuYWdlbWVudCBDZW50ZXIxHzAdBgNVBAsMFlNNMiBDZXJ0aWZpY2F0ZSBTeXN0ZW0xETAPBgNVBAMMCFNDRUdCIENBMB4XDTE4MDQxMDA5MzcyMFoXDTE5MDQxMDA5MzcyMFowggEFMQswCQYDVQQGEwJDTjFAMD4GA1UECgw3U2ljaHVhbiBEaWdpdGFsIENlcnRpZmljYXRlIEF1dGhvcml0eSBNYW5hZ2VtZW50IENlbnRlcjEVMBMGA1UECwwMU0NFR0IgQ0EgU00yMRAwDgYDVQQLDAdQTjpTQ0NBMRswGQYDVQQLDBJJRDM6T3JnYW5pemF0aW9uYWwxDzANBgNVBAsMBk5PLjM6MTEgMB4GA1UECwwXTk8uMTozMTUxMDQwMTIzNDU2NzA5NlExGzAZBgNVBAQMEjMxNTEwNDAxMjM0NTY3MDk2UTEeMBwGA1UEAwwV5LyB5LiaMDk25rWL6K+V6K+B5LmmMFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEjH/8YpCE5Ml5WS1qDphmKLRDY8lD94oejNeSDVs4olVOywrNoQRLWNH0WBU/Q3cPzS0n2XWLWbmeX2VNiphsnaOCAU0wggFJMAkGA1UdEwQCMAAwCwYDVR0PBAQDAgbAMEkGCCsGAQUFBwEBBD0wOzA5BggrBgEFBQcwAoYtaHR0cDovL3RvcGNhLnNjY2EuY29tLmNuL2NhY2VydC9zY2VnYl9zbTIuY3J0MGUGA1UdHwReMFwwWqBYoFaGVGh0dHA6Ly90b3BjYS5zY2NhLmNvbS5jbi9wdWJsaWMvaXRydXNjcmw/Q0E9NzRFRDk0M0Y1QjY4QTlFNEREQUFFQzQ0RTI3MEFDN0MyNzYwNTZGQzAfBgNVHSMEGDAWgBRjCRy3YI0WOn3f5PrAVYjMI9x9uzAdBgNVHQ4EFgQUW63faSiDFLklci9MJaiFrzpsuW0wPQYDVR0gBDYwNDAyBgYqgRyG8AYwKDAmBggrBgEFBQcCARYaaHR0cDovL3d3dy5zY2NhLmNvbS5jbi9jcHMwDAYIKoEcz1UBg3UFAANHADBEAiBte+BkXDxFo2mM2YdD3MeLYMnID5tUm/Mmd5V1vkwtOAIgVIT03kfWYIgoIkA5+J9Q5XHQZGn5aC4x0pX1NzjwNDI=";
            string strDS = "AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAADROjDwC2hRa9s6GpeUkx2sR5pEwlUhCsPk1wCsvWZo1gAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAPJ+dOBb4Hjo3+mxVDPa0VEmVnRxRaF0lmnP/LQf5K8U=";
            // Each call returns a new dictionary with three fixed entries holding the original
            // data, the certificate and the signature value. None of these entries are read from
            // the token or the component.
            Dictionary<string, string> Dic = new Dictionary<string, string>();
            Dic.Add("数据原文", strOrgData);
            Dic.Add("数据公钥", strCer);
            Dic.Add("数据签名值", strDS);
            return Dic;
        }
    }
}
