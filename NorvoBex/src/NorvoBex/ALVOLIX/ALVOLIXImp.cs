/*
 * Implements a CommonCA provider by driving a certificate COM component through late-bound
 * InvokeMember calls, alongside a separate helper that forwards certificate checks and CA-info
 * sharing to two web service proxies. CAInit must run first, because it creates the COM object
 * that every certificate method then uses. Most of those methods begin by calling GetCertID, which
 * parses the device's user list once and caches the container ID for later calls. Most COM
 * failures are caught, logged and turned into "", "0", "1" or 2 rather than thrown; GetDeviceNum
 * is the exception and rethrows. The class also emits HTML object tags and a JavaScript block so
 * the browser page can make the same COM calls on the client, with fallbacks to other controls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.IO;

namespace NorvoBex.ALVOLIX
{
    /// <summary>
    /// Thin wrapper over two generated web service proxies. Calls are forwarded unchanged and
    /// results come back as the proxy's own types. Nothing is caught, so any exception raised by a
    /// proxy call reaches the caller.
    /// </summary>
    class ZALVETOCertInfo
    {
        /// <summary>
        /// Proxy for the certificate validity check; created once per instance and reused by every
        /// checkCert call.
        /// </summary>
        private RJSCheckService.ICheckCertValidServiceService checkcert;
        /// <summary>
        /// Proxy for CA-info sharing and submission, shared by shareUserCaInfo, addUserInformation
        /// and addUserInformationByJson.
        /// </summary>
        private RJSUserService.IUserCaInfoServiceService sharecert;

        /// <summary>
        /// Both proxies get a Timeout of 5000, so each call is bounded by that limit instead of the
        /// proxy's default.
        /// </summary>
        public ZALVETOCertInfo()
        {
            checkcert = new RJSCheckService.ICheckCertValidServiceService();
            checkcert.Timeout = 5000;
            sharecert = new RJSUserService.IUserCaInfoServiceService();
            sharecert.Timeout = 5000;
        }

        /// <summary>
        /// 验证证书有效性（可携带证书信息，即使未注册也能验证成功，作为已注册用户信息）
        /// <param> platformCode </param>证书人统一平台编码(用户编码+用户类型），注：个人+8  非个人+1
        /// <param> certSN </param>证书序列号
        /// <param> source </param>证书验证来源，0-UKEY证书 1-P12证书
        /// <param> certInfo </param>证书信息，最大长度2000
        /// </summary>
        public RJSCheckService.checkResult checkCert(string platformCode, string certSN, string source, string certInfo)
        {
            // Arguments go to the service exactly as given, so limits such as the certInfo length
            // are the caller's responsibility.
            return checkcert.checkCert(platformCode, certSN, source, certInfo);
        }

        /// <summary>
        /// 跨平台人员CA信息共享（通过WebService存取redis）
        /// </summary>
        /// <param name="certNum">证书编号</param> 即参数 platformCode ，用户证书统一编号(用户编码+用户类型），注：个人+8  非个人+1
        /// <param name="snKey">证书Key</param>证书序列号
        /// <param name="platformCode">平台标识</param>平台方标识，由接能力部委方分配，标识具体哪个平台的数据？
        /// <returns>返回共享结果{0：共享失败，1：共享成功}</returns>
        public RJSUserService.userCaInfoShareReturn shareUserCaInfo(string certNum, string snKey, string platformCode)
        {
            return sharecert.shareUserCaInfo(certNum, snKey, platformCode);
        }

        /// <summary>
        /// 第三方投递用户CA信息
        /// </summary>
        /// <param name="userCaInfoBean"> 第三方投递用户CA信息类</param>
        /// <returns>成功：success，失败：error</returns>
        public string addUserInformation(RJSUserService.userCaInfoBean userCaInfo)
        {
            // The bean is passed as-is, and the success or error string comes back from the
            // service unchanged.
            return sharecert.addUserInformation(userCaInfo);
        }

        /// <summary>
        /// 第三方投递用户CA信息，信息格式是json形式
        /// </summary>
        /// <param name="userCaInfoBean"> 第三方投递用户CA信息类</param>
        /// <returns>成功：success，失败：error</returns>
        public string addUserInformationByJson(string infoJsonStr)
        {
            // The JSON string is not parsed or validated locally before it is sent.
            return sharecert.addUserInformationByJson(infoJsonStr);
        }
    }

    /// <summary>
    /// CommonCA implementation with two sides. Its server-side methods call the COM object in
    /// oSeccom by member name, and its client-side methods produce markup and script for the same
    /// controls in the browser.
    /// </summary>
    class ALVOLIXImp : CommonCA
    {
        /// <summary>
        /// Returned directly by GetProgID; the array itself is handed out, so a caller that changes
        /// it changes what later calls see.
        /// </summary>
        private string[] ProgIDS = new string[] { "HWPOSTIL.HWPostilCtrl.1", "BJCASecCOM.BJCASecCOMV2.1" };

        /// <summary>
        /// Cached container ID from GetCertID; empty means it has not been read yet. It is written
        /// only when the parse succeeds, and CAClose does not reset it, so a later session on the
        /// same instance reuses the old value.
        /// </summary>
        private String CertID = "";

        /// <summary>
        /// COM object created by CAInit. It is null before that and after CAClose, and then every
        /// method using it hits a NullReferenceException inside its try and returns its failure
        /// value.
        /// </summary>
        private object oSeccom = null;

        /// <summary>
        /// Second COM object, used only by DataVerifyOnServer, which creates it on first use;
        /// CAClose clears it so it is recreated next time.
        /// </summary>
        private object oSeccom4Net = null;

        public ALVOLIXImp()
            : base()
        {

        }
        /// <summary>
        /// Fixed provider type code; it does not depend on the device or on CAInit.
        /// </summary>
        public override int CAType()
        {
            return 61;
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Creates oSeccom from a fixed CLSID and returns 1. If the class is not registered,
        /// CreateInstance throws, the error is logged with its stack trace, and 0 is returned. The
        /// CAType argument is not read, and calling this again replaces the existing object.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                Type t = Type.GetTypeFromCLSID(new Guid("3F367B74-92D9-4C5E-AB93-234F8A91D5E6"));
                oSeccom = Activator.CreateInstance(t);

                return 1;
            }
            catch (Exception er)
            {
                ShowLog("ALVOLIX驱动初始化异常：" + er.Message + System.Environment.NewLine + "ALVOLIX错误堆栈为：" + er.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Only the references are cleared; no release call is made on the COM objects, so their
        /// cleanup is left to the runtime.
        /// </summary>
        public override void CAClose()
        {
            oSeccom = null;
            oSeccom4Net = null;
        }

        /// <summary>
        /// Does no work: nothing in the try can throw, so it always returns 1 and both certificate
        /// arguments are ignored.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {

                return 1;
            }
            catch (Exception er)
            {
                ShowLog("ALVOLIX证书初始化异常：" + er.Message + System.Environment.NewLine + "ALVOLIX错误堆栈为：" + er.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Returns the container ID, reading it from the device only while the cache is empty. The
        /// text before the first "&amp;&amp;&amp;" is taken, and the ID is whatever follows the
        /// first "||" in it. For example, "NameA||ID1&amp;&amp;&amp;NameB||ID2&amp;&amp;&amp;"
        /// gives "ID1".
        /// </summary>
        public string GetCertID()
        {
            ShowLog("准备获取：GetCertID");
            try
            {
                if (string.IsNullOrEmpty(CertID))
                {
                    string strContainerName1 = oSeccom.GetType().InvokeMember("SOF_GetUserList",
                    BindingFlags.InvokeMethod, null, oSeccom, new object[] { }).ToString();
                    ShowLog("strContainerName1：" + strContainerName1);
                    // With no "&&&" the index is -1 and Substring throws; the catch then returns
                    // "" and nothing is cached.
                    int nLastIndex = strContainerName1.IndexOf("&&&");
                    string strContainerName = strContainerName1.Substring(0, nLastIndex);
                    // The start is the "||" index plus 2, and the length is the rest of the
                    // string. If "||" is missing, IndexOf gives -1, so the start becomes 1 and the
                    // length becomes the total minus 1; the result is the text without its first
                    // character.
                    CertID = strContainerName.Substring(strContainerName.IndexOf("||") + 2, strContainerName.Length - strContainerName.IndexOf("||") - 2);
                }
                return CertID;
            }
            catch (Exception er)
            {
                ShowLog("出错了：" + er.Message);
                return "";
            }
        }


        /// <summary>
        /// Exports the signing certificate of the current container and asks SOF_GetCertInfo for
        /// item 2 of it; an empty export is logged and gives "".
        /// </summary>
        public override string GetCertSN()//获取证书序列号
        {
            try
            {
                object strCert = oSeccom.GetType().InvokeMember("SOF_ExportUserCert",
                    BindingFlags.InvokeMethod, null, oSeccom, new object[] { GetCertID() });
                // A null export would make ToString throw, which is caught below and also yields
                // "".
                if (strCert.ToString() == "")
                {
                    ShowLog("获取证书信息错误！");
                    return "";
                }

                return oSeccom.GetType().InvokeMember("SOF_GetCertInfo",
                    BindingFlags.InvokeMethod, null, oSeccom, new object[] { strCert, 2 }).ToString();
            }
            catch (Exception er)
            {
                ShowLog("ALVOLIX证书获取序列号异常：" + er.Message + System.Environment.NewLine + "ALVOLIX错误堆栈为：" + er.StackTrace);
                return "";
            }
        }
        /// <summary> 通过IssuerDN 获得签名证书使用者 </summary>
        public override string GetCertUnitName()//获取证书DN
        {
            // Same export-then-query sequence as GetCertSN but with item 17; each call exports the
            // certificate again instead of reusing an earlier export.
            try
            {
                object strCert = oSeccom.GetType().InvokeMember("SOF_ExportUserCert",
                    BindingFlags.InvokeMethod, null, oSeccom, new object[] { GetCertID() });
                if (strCert.ToString() == "")
                {
                    ShowLog("获取证书信息错误！");
                    return "";
                }

                return oSeccom.GetType().InvokeMember("SOF_GetCertInfo",
                    BindingFlags.InvokeMethod, null, oSeccom, new object[] { strCert, 17 }).ToString();
            }
            catch (Exception er)
            {
                ShowLog("ALVOLIX证书获取单位名称异常：" + er.Message + System.Environment.NewLine + "ALVOLIX错误堆栈为：" + er.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            // Exports the certificate, reads item 12, then reformats the first eight characters of
            // the result.
            try
            {
                object strCert = oSeccom.GetType().InvokeMember("SOF_ExportUserCert",
                    BindingFlags.InvokeMethod, null, oSeccom, new object[] { GetCertID() });
                if (strCert.ToString() == "")
                {
                    ShowLog("获取证书信息错误！");
                    return "";
                }
                object rtn = oSeccom.GetType().InvokeMember("SOF_GetCertInfo",
                    BindingFlags.InvokeMethod, null, oSeccom, new object[] { strCert, 12 }); //返回证书有效期          

                // The value is read at fixed positions: characters 0-3, 4-5 and 6-7, joined with
                // hyphens, so "12345678xyz" becomes "1234-56-78". A result shorter than eight
                // characters, or a null result, throws and the method returns "".
                string year = rtn.ToString().Substring(0, 4); //年
                string month = rtn.ToString().Substring(4, 2); //月
                string day = rtn.ToString().Substring(6, 2); //日
                return year + "-" + month + "-" + day;
            }
            catch (Exception er)
            {
                ShowLog("ALVOLIX证书获取证书有效期异常：" + er.Message + System.Environment.NewLine + "ALVOLIX错误堆栈为：" + er.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns a fixed distinguished-name string whatever WhichDN holds, without touching the
        /// COM object; nothing in the try can fail.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                return "CN = BJCA,OU = BJCA,O = BJCA,C = CN";
            }
            catch (Exception er)
            {
                ShowLog("ALVOLIX证书获取证书颁发者异常：" + er.Message + System.Environment.NewLine + "ALVOLIX错误堆栈为：" + er.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the exported signing certificate as text. Unlike GetCertSN, an empty export is
        /// passed through as "" with no log line.
        /// </summary>
        public override string GetCertConext()//获取签名证书
        {
            try
            {
                return oSeccom.GetType().InvokeMember("SOF_ExportUserCert",
                    BindingFlags.InvokeMethod, null, oSeccom, new object[] { GetCertID() }).ToString();
            }
            catch (Exception er)
            {
                ShowLog("ALVOLIX证书获取签名证书公钥异常：" + er.Message + System.Environment.NewLine + "ALVOLIX错误堆栈为：" + er.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Signs strData with the current container's key through SOF_SignData. nDigest is not
        /// passed to the COM call, so the digest is whatever the component applies. On failure the
        /// log line includes the original data.
        /// </summary>
        public override string SignData(string strData, short nDigest)//签名函数
        {
            try
            {
                return oSeccom.GetType().InvokeMember("SOF_SignData", BindingFlags.InvokeMethod, null, oSeccom, new object[] {
                    GetCertID(), strData }).ToString();
            }
            catch (Exception er)
            {
                ShowLog("ALVOLIX签名异常：" + er.Message + System.Environment.NewLine + "ALVOLIX错误堆栈为：" + er.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// Verifies through oSeccom with arguments in the order certificate, original data,
        /// signature. The COM result goes through Convert.ToBoolean: true gives "1"; false, a
        /// conversion failure or any COM error gives "0". strAddress, intPort, intSerVerify and
        /// nDigest are not used.
        /// </summary>
        public override string DataVerify(String strOrgData, String strCer, String StrDs, short nDigest,
                                                  String strAddress, short intPort, short intSerVerify)
        {
            try
            {
                if (Convert.ToBoolean(
                        oSeccom.GetType().InvokeMember("SOF_VerifySignedData", BindingFlags.InvokeMethod,
                            null, oSeccom, new object[] { strCer, strOrgData, StrDs })))
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception er)
            {
                ShowLog("ALVOLIX验签异常：" + er.Message + System.Environment.NewLine + "ALVOLIX错误堆栈为：" + er.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// Unlike DataVerify, this goes through a second COM object and errors go to WriteLog, not
        /// ShowLog. Only a result of "0" is a good signature ("0"); any other result, a null result
        /// or an exception returns "1".
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // The second COM object is created on the first call and kept for later calls until
            // CAClose. It takes its arguments in the order certificate, original data, signature.
            try
            {
                object rtn;
                if (oSeccom4Net == null)
                {
                    Type t = Type.GetTypeFromCLSID(new Guid("DA4B155C-F991-46C8-896D-2305B364CAA7"));
                    oSeccom4Net = Activator.CreateInstance(t);
                }
                rtn = oSeccom4Net.GetType().InvokeMember("VerifySignedDataAndCert", BindingFlags.InvokeMethod, null, oSeccom4Net
                            , new object[] { Cer, OrgDate, Ds });
                // The comparison is on ToString, so a numeric 0 and the string "0" are treated
                // alike.
                if (rtn != null && rtn.ToString() == "0")
                {
                    return "0";
                }
                return "1";
            }
            catch (Exception er)
            {
                WriteLog(CABase.LogLevel.Error, "ALVOLIX服务器验签异常：" + er.Message + System.Environment.NewLine + "ALVOLIX错误堆栈为：" + er.StackTrace);
                return "1";
            }
        }

        /// <summary>
        /// Exports the exchange certificate of the current container as text; an empty export and a
        /// failed export both come back as "".
        /// </summary>
        public override string GetCertEncrypt()//获取加密证书
        {
            try
            {
                return oSeccom.GetType().InvokeMember("SOF_ExportExChangeUserCert",
                    BindingFlags.InvokeMethod, null, oSeccom, new object[] { GetCertID() }).ToString();
            }
            catch (Exception er)
            {
                ShowLog("ALVOLIX证书获取加密证书公钥异常：" + er.Message + System.Environment.NewLine + "ALVOLIX错误堆栈为：" + er.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Encrypts strData with a certificate: a PEM file at strCertPath if one exists, otherwise
        /// the exchange certificate exported from the device. In either branch a failed COM call is
        /// logged and gives "".
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)//加密数据
        {
            string fsArray,rtn;

            //1.用加密证书库加密
            if (File.Exists(strCertPath))
            {
                ShowLog("\tALVOLIX使用软证书加密");
                // Strips the PEM header and footer, then every CR and LF, leaving only the Base64
                // body to pass where the device branch passes an exported certificate. File.Exists
                // returns false for a null or empty path, so those cases take the device branch.
                // The file read sits outside the try, so an I/O error here reaches the caller.
                fsArray = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                fsArray = fsArray.Replace("\r", "");
                fsArray = fsArray.Replace("\n", "");
                try
                {
                    rtn = oSeccom.GetType().InvokeMember("SOF_EncryptData",
                        BindingFlags.InvokeMethod, null, oSeccom, new object[] { fsArray, strData }).ToString();
                }
                catch (Exception er)
                {
                    ShowLog("ALVOLIX证书公钥加密异常：" + er.Message + System.Environment.NewLine + "ALVOLIX错误堆栈为：" + er.StackTrace);
                    rtn = "";
                }
            }
            //2.从Key中取加密证书公钥加密
            else
            {
                ShowLog("\tALVOLIX使用CA锁加密");
                try
                {
                    // The exported exchange certificate is handed to SOF_EncryptData as the
                    // returned object, without first converting it to a string.
                    object EnCertID = oSeccom.GetType().InvokeMember("SOF_ExportExChangeUserCert",
                        BindingFlags.InvokeMethod, null, oSeccom, new object[] { GetCertID() });
                    rtn = oSeccom.GetType().InvokeMember("SOF_EncryptData",
                        BindingFlags.InvokeMethod, null, oSeccom, new object[] { EnCertID, strData }).ToString();
                }
                catch (Exception er)
                {
                    ShowLog("ALVOLIX读Key加密异常：" + er.Message + System.Environment.NewLine + "ALVOLIX错误堆栈为：" + er.StackTrace);
                    rtn = "";
                }
            }
            return rtn;
        }

        /// <summary>
        /// Decrypts with the current container's key. A COM failure is logged and returns "", the
        /// same value an empty decryption result would give.
        /// </summary>
        public override string GetDecryptSK(string strData)//解密数据
        {
            try
            {
                return oSeccom.GetType().InvokeMember("SOF_DecryptData",
                    BindingFlags.InvokeMethod, null, oSeccom, new object[] { GetCertID(), strData }).ToString();
            }
            catch (Exception er)
            {
                ShowLog("ALVOLIX数据解密异常：" + er.Message + System.Environment.NewLine + "ALVOLIX错误堆栈为：" + er.StackTrace);

                return "";
            }
        }

        /// <summary>
        /// Builds the client-side script. It defines a page-level GetCertID and adds methods to
        /// EpCaObj.prototype that look up page objects by id with $$; most of them write their
        /// result into a field named with the [PID] prefix before returning it.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder strJS = new StringBuilder();
            // Page-level globals shared by the functions below.
            strJS.AppendLine("var CertID = '';var EnCertID = '';");
            // Same parse as the server GetCertID but without caching: the ID is read from the
            // device on every call, and any failure raises the lock error through ThrowEx.
            strJS.AppendLine("function GetCertID() {try{var strContainerName1=$$('oSeccom').SOF_GetUserList();var i=strContainerName1.indexOf('&&&');var strOption=strContainerName1.substring(0,i);return strContainerName=strOption.substring(strOption.indexOf('||')+2,strOption.length);}catch(ex){ThrowEx('读取锁信息出错！');}}");
            strJS.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // When the primary control returns an empty or null serial, the compatibility control
            // BFFileCryptOCX is asked instead; GetCAType is called on it before each such read.
            strJS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var strCert=$$('oSeccom').SOF_ExportUserCert(GetCertID());var rtn=$$('oSeccom').SOF_GetCertInfo(strCert,2);if(rtn=='' || rtn==null){$$('BFFileCryptOCX').GetCAType(); rtn = $$('BFFileCryptOCX').GetCertID();}$$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var strCert=$$('oSeccom').SOF_ExportUserCert(GetCertID());var rtn=$$('oSeccom').SOF_GetCertInfo(strCert, 17);if(rtn=='' || rtn==null){$$('BFFileCryptOCX').GetCAType(); rtn = $$('BFFileCryptOCX').GetCertName();}$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.SignCert = function () {try{var rtn= $$('oSeccom').SOF_ExportUserCert(GetCertID());if(rtn=='' || rtn==null){$$('BFFileCryptOCX').GetCAType(); rtn = $$('BFFileCryptOCX').GetCertConext();}$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            // Unlike the signing-certificate reader, the encryption-certificate reader has no
            // fallback control.
            strJS.AppendLine("EpCaObj.prototype.EncCert = function(){try{var rtn= $$('oSeccom').SOF_ExportExChangeUserCert(GetCertID());$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
            // Tries BFFileCryptOCX first and swallows its errors. If that gave nothing, it falls
            // back to the DJAx control's key serial number.
            strJS.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = '';try{$$('BFFileCryptOCX').GetCAType();rtn = $$('BFFileCryptOCX').GetSerialNumber2();}catch(ex){ }if(rtn=='' || rtn==null){rtn= $$('DJAx').GetValue('GET_KEY_SERIALNUMBER');}$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('[PID]CK').value='';return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            // xh is passed through to GetValueEx unchanged, and the result is stored in the QZ
            // field.
            strJS.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var rtn= $$('DJAx').GetValueEx('GET_SEAL_PREDEFBMP',xh,'gif',0,'');$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{var strCert=$$('oSeccom').SOF_ExportUserCert(GetCertID()); var rtn= $$('oSeccom').SOF_GetCertInfo(strCert, 12);if(rtn=='' || rtn==null){$$('BFFileCryptOCX').GetCAType(); rtn = $$('BFFileCryptOCX').GetCertValidityDate();}$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData;var rtn= $$('oSeccom').SOF_SignData(GetCertID(),OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
            // Client verification is true only when the component's result compares equal to '1';
            // any other value gives false.
            strJS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return $$('oSeccom').SOF_VerifySignedData(SingCerInfo, OrgData, SinInfo) == '1';}catch(ex){ThrowEx('数据验签出现异常!');}}");
            strJS.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{var certContent = $$('oSeccom').SOF_ExportExChangeUserCert(GetCertID());return $$('oSeccom').SOF_EncryptData(certContent,OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            // An empty decryption shows an alert, and the function then returns undefined instead
            // of a string.
            strJS.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ var rtn = $$('oSeccom').SOF_DecryptData(GetCertID(),JiaMiData); if(rtn=='') {alert('解密失败！！！');} else return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
            // Returns the same fixed issuer string as the server GetCertDN.
            strJS.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'CN = BJCA,OU = BJCA,O = BJCA,C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // First tries the iWebOA control with the same arguments as the server CheckUserPin.
            // Only when that does not return 1 does it fall back to BFCALogInKey, whose 1 or 0
            // becomes the result.
            strJS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ var rtn = $$('iWebOA').CheckUserPin(11, pwd, '');if(rtn!=1){rtn = BFCALogInKey(pwd)} return rtn;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            // The timestamp helpers on this and the next lines have no try/catch, so control
            // errors propagate to the page; VerifyTime counts '0' as success.
            strJS.AppendLine("EpCaObj.prototype.TimeRequest = function (OrgData) { return $$('TT').CreateTSRequest(OrgData, 0);}");
            strJS.AppendLine("EpCaObj.prototype.CreateTime = function (OrgData) { return $$('TT').CreateTS(OrgData);}");
            strJS.AppendLine("EpCaObj.prototype.VerifyTime = function (OrgData,OrgData1) { return $$('TT').VerifyTS(OrgData,OrgData1)=='0';}");
            strJS.AppendLine("EpCaObj.prototype.analysisTime = function (OrgData) { return $$('TT').GetTSInfo(OrgData,1);}");
            strJS.AppendLine("EpCaObj.prototype.analysisOrgData = function (OrgData) { return $$('TT').GetTSInfo(OrgData,2);}");
            strJS.AppendLine("EpCaObj.prototype.CAType = function (OrgData) {return $$('BFFileCryptOCX').GetCAType();}");
            // Certificate type 1 yields the organisation code, type 2 the personal card ID, and
            // any other type an empty string.
            strJS.AppendLine("EpCaObj.prototype.ClientOrganizationID = function (OrgData) {$$('BFFileCryptOCX').GetCAType(); var CardId = '';var nCertType =  $$('BFFileCryptOCX').GetCertType();if (nCertType == 1){CardId = $$('BFFileCryptOCX').GetCompanyOrgCode();} else if (nCertType == 2){CardId = $$('BFFileCryptOCX').GetPersonCardID();}return CardId;}");
            strJS.AppendLine("EpCaObj.prototype.CertType = function (OrgData) {$$('BFFileCryptOCX').GetCAType(); return $$('BFFileCryptOCX').GetCertType();}");
            // Logs in according to the device family from GetCAType. Type 1 uses BFFileCryptOCX
            // directly, and type 2 goes through the mToken HTTP helpers, counting a return of 0 as
            // success. Type 3 lists certificate names with argument 1 (or 0 if that list is
            // empty), keeps the device of the last name, and opens its container with the PIN.
            // Returns 1 on success, otherwise 0.
            strJS.AppendLine("function BFCALogInKey(usePin) { var bj = 0;var type = $$('BFFileCryptOCX').GetCAType();if(type == 1){ bj = $$('BFFileCryptOCX').LogInKey(usePin);}else if(type == 2){var LMdeviceName = mToken_EnumDevice();if(LMdeviceName){var rtn = mToken_Login(LMdeviceName, usePin);if (rtn == 0) {bj = 1;}}}else if(type == 3){$$('CryTool').CloseDevice();var CertList = $$('zbFunc').GetCertNameArray(1);var CertArray = CertList.toArray();if(CertArray.length==0){CertList = $$('zbFunc').GetCertNameArray(0);CertArray = CertList.toArray();}var deviceName;for(var i = 0; i < CertArray.length ; i++) {var CertDev = {};certName = CertArray[i];deviceName=$$('zbFunc').GetDevNameByCertName(certName);}var containerName = '/'+deviceName+'/ECCASM2/ECCASM2CONTAINER';$$('CryTool').OpenDevice(0, containerName, 0, usePin);if ($$('CryTool').ErrCode == 0){bj = 1;}}return bj;}");
            // AjaxIO sends a synchronous form-encoded POST of 'json=' plus the JSON text to a
            // local service, reusing one XMLHttpRequest. It switches to the HTTPS endpoint when
            // the page itself is served over HTTPS.
            strJS.AppendLine("var _url = 'http://127.0.0.1:51235/alpha';var _xmlhttp ;function AjaxIO(json) {if(_xmlhttp == null) {if (window.XMLHttpRequest) {_xmlhttp = new XMLHttpRequest();} else {_xmlhttp = new ActiveXObject('Microsoft.XMLHTTP');}}if('https:' == document.location.protocol){_url = 'https://127.0.0.1:51245/alpha';}_xmlhttp.open('POST', _url, false);_xmlhttp.setRequestHeader('Content-type', 'application/x-www-form-urlencoded');_xmlhttp.send('json=' + json);}");
            // The reply is read only when readyState is 4 and status is 200, and its body is
            // evaluated as a JavaScript object literal; otherwise the function returns null.
            strJS.AppendLine("function GetHttpResult() {if(_xmlhttp.readyState == 4 && _xmlhttp.status == 200) {var obj = eval('(' + _xmlhttp.responseText + ')');return obj; }else{return null;}}");
            // The mToken helpers share a return convention: -3 when the request throws, -2 (or
            // null for EnumDevice) when no result came back, and otherwise the rtn or array field
            // of the reply.
            strJS.AppendLine("function mToken_LoadLibrary(windows, linux, mac){var json = '{\"function\":\"SOF_LoadLibrary\", \"winDllName\":\"' + windows + '\", \"linuxSOName\":\"' + linux + '\", \"macDylibName\":\"' + mac + '\"}';try{AjaxIO(json);}catch (e){return -3;}var ret = GetHttpResult();if(ret){return ret.rtn;}return -2;};");
            strJS.AppendLine("function mToken_EnumDevice(){var json = '{\"function\":\"SOF_EnumDevice\"}';try{AjaxIO(json);}catch (e){return -3;}var ret = GetHttpResult();if(ret) {return ret.array;}return null;};");
            strJS.AppendLine("function mToken_Login(curDevName, PassWd){var json = '{\"function\":\"SOF_Login\", \"deviceName\":\"'+ curDevName +'\", \"passWd\":\"'+ PassWd +'\"}';try{AjaxIO(json);}catch (e){return -3;}var ret = GetHttpResult();if(ret) {return ret.rtn;}return -2;\t};");
            return strJS;
        }

        /// <summary>
        /// Emits hidden zero-size object tags whose ids are the names the script looks up; oSeccom
        /// uses the same CLSID that CAInit instantiates on the server.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder strJS = new StringBuilder();
            strJS.AppendLine("<object classid='clsid:FF1FE7A0-0578-4FEE-A34E-FB21B277D561' height='0' width='0' id='DJAx'></object>");
            strJS.AppendLine("<object classid='clsid:3F367B74-92D9-4C5E-AB93-234F8A91D5E6' height='0' width='0' id='oSeccom'></object>");
            strJS.AppendLine("<object classid='clsid:9EB69914-8BCD-49F0-A3BB-F1A33B41FD79' height='0' width='0' id='TT'></object>");
            strJS.AppendLine("<object classid='clsid:D04E234F-65F7-4EE1-A66F-6690493F198E' height='0' width='0' id='BFFileCryptOCX'></object>");//兼容控件
            strJS.AppendLine("<object classid='clsid:3C474273-7F8B-4690-8C34-855C4528658D' height='0' width='0' id='CryTool'></object>");//兼容控件
            strJS.AppendLine("<object classid='clsid:99AF5D6C-C943-42C8-92D9-0CC8512B33F9' height='0' width='0' id='zbFunc'></object>");//兼容控件
            return strJS;
        }
        /// <summary>
        /// Returns an empty name; nothing else in this class reads it.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// No separate script is produced for this entry point; an empty builder is returned on
        /// each call.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        /// <summary>
        /// Fixed value, independent of the device.
        /// </summary>
        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// Server-side decryption is not performed; the input is ignored and "" is returned.
        /// </summary>
        public override string DecryptDataOnServer(string strdata)
        {
            return "";
        }
        /// <summary> 判断用户私钥密码是否正确；返回1正确,返回0错误,返回2校验异常</summary>
        public override int CheckUserPin(string strPwd)
        {
            // Hosts the PIN ActiveX control on a new form that is never shown, so it can go
            // through BeginInit and EndInit before use. It then calls the control's CheckUserPin
            // with 11, the password and an empty string.
            try
            {
                AxIWEBOALib.AxDocEdit axiWebOA1 = new AxIWEBOALib.AxDocEdit();
                System.Windows.Forms.Form frm = new System.Windows.Forms.Form();
                ((System.ComponentModel.ISupportInitialize)(axiWebOA1)).BeginInit();
                frm.Controls.Add(axiWebOA1);
                ((System.ComponentModel.ISupportInitialize)(axiWebOA1)).EndInit();
                if (axiWebOA1.CheckUserPin(11, strPwd, "") == 1)
                {
                    return 1;
                }
                else return 0;
            }
            catch (Exception er)
            {
                WriteLog(CABase.LogLevel.Error, "ALVOLIX驱动密码校验失败：" + er.Message + System.Environment.NewLine + "ALVOLIX错误堆栈为：" + er.StackTrace);
                return 2;
            }
        }

        /// <summary> 得到PIN1控件获得的设备唯一标识符</summary>
        public override string GetDeviceNum()
        {
            // Declared outside the try so the finally block can close the form and dispose the
            // control even when initialisation fails.
            AxHWPOSTILLib.AxHWPostil hWPostil = null;
            System.Windows.Forms.Form frm = null;
            try
            {
                hWPostil = new AxHWPOSTILLib.AxHWPostil();

                ((System.ComponentModel.ISupportInitialize)(hWPostil)).BeginInit();
                frm = new System.Windows.Forms.Form();
                frm.Controls.Add(hWPostil);
                ((System.ComponentModel.ISupportInitialize)(hWPostil)).EndInit();
                // A null serial is turned into "" below, so callers get a string whenever no
                // exception occurs.
                string rtninfo_getsn = hWPostil.GetValue("GET_KEY_SERIALNUMBER");
                hWPostil.Dispose();
                if (rtninfo_getsn == null) rtninfo_getsn = "";
                return rtninfo_getsn;
            }
            catch (Exception er)
            {
                WriteLog(CABase.LogLevel.Error, "ALVOLIX读取硬件介质号异常：" + er.Message + System.Environment.NewLine + "ALVOLIX错误堆栈为：" + er.StackTrace);
                // Unlike the other methods this one rethrows after logging, so callers must handle
                // hardware read failures themselves.
                throw er;
            }
            finally
            {
                if (frm != null)
                    frm.Close();
                if (hWPostil != null)
                    hWPostil.Dispose();
            }
        }
        //读CA类型 1 软证书，2 某东指掌锁，3 BJCA指掌锁
        public override int GetCerType()
        {
            // Always returns 1; the device is not queried.
            return 1;
        }


        /// <summary>
        /// Returns a new dictionary of fixed Base64 sample values on each call, keyed by Chinese
        /// labels for the original data, the certificate and the signature value; none of them is
        /// read from the device.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>() { 
            { "数据原文", "MQ==" }, 
            { "数据公钥", "MIIFujCCBKKgAwIBAgIKLDAAAAAAAABe0TANBgkqhkiG9w0BAQUFADBSMQswCQYDVQQGEwJDTjENMAsGA1UECgwEQkpDQTEYMBYGA1UECwwPUHVibGljIFRydXN0IENBMRowGAYDVQQDDBFQdWJsaWMgVHJ1c3QgQ0EtMTAeFw0xNTA0MjExNjAwMDBaFw0xNjA3MjIxNTU5NTlaMFcxCzAJBgNVBAYTAkNOMR8wHQYDVQQKDBbmtYvmlbDnlKjmipXmoIfljZXkvY1DMScwJQYDVQQDDB7mtYvmlbDnlKjmipXmoIfljZXkvY1DKOa1i+ivlSkwgZ8wDQYJKoZIhvcNAQEBBQADgY0AMIGJAoGBAKLxVtCp77xeHgEsTT5aFBhqzl9pPQkYezffzAw/iW11bIc3SKJCkkUsh8/uQB6Y8cWLd27a9FaOWusDZCf2Mw1L6FZjd18znQbl/r5LToQD2SNenVzPy3BGDv9Lq+5/q+DmB7eF+aqhDLgA2NLghV/j52e5aHKkSO7dt7mdE8/9AgMBAAGjggMPMIIDCzAfBgNVHSMEGDAWgBSsO+yvDKNQDu+vr7RPbDvb0VfSiTAdBgNVHQ4EFgQUBZ9B/sjI0fQjmZ8Y4DzSmGnyPswwCwYDVR0PBAQDAgbAMIGtBgNVHR8EgaUwgaIwbKBqoGikZjBkMQswCQYDVQQGEwJDTjENMAsGA1UECgwEQkpDQTEYMBYGA1UECwwPUHVibGljIFRydXN0IENBMRowGAYDVQQDDBFQdWJsaWMgVHJ1c3QgQ0EtMTEQMA4GA1UEAxMHY2EzY3JsMTAyoDCgLoYsaHR0cDovL2xkYXAuYmpjYS5vcmcuY24vY3JsL3B0Y2EvY2EzY3JsMS5jcmwwCQYDVR0TBAIwADARBglghkgBhvhCAQEEBAMCAP8wGwYIKlaGSAGBMAEEDzk5OTAwMDEwMDA1NDg2NTAkBghghkgBhvhEAgQYSkrmtYvmlbDnlKjmipXmoIfljZXkvY1DMCEGBSpWCwcJBBhKSua1i+aVsOeUqOaKleagh+WNleS9jUMwJQYGKlYLBwEIBBsxQ0BKSua1i+aVsOeUqOaKleagh+WNleS9jUMwgecGA1UdIASB3zCB3DA1BgkqgRwBxTiBFQEwKDAmBggrBgEFBQcCARYaaHR0cDovL3d3dy5iamNhLm9yZy5jbi9jcHMwNQYJKoEcAcU4gRUCMCgwJgYIKwYBBQUHAgEWGmh0dHA6Ly93d3cuYmpjYS5vcmcuY24vY3BzMDUGCSqBHAHFOIEVAzAoMCYGCCsGAQUFBwIBFhpodHRwOi8vd3d3LmJqY2Eub3JnLmNuL2NwczA1BgkqgRwBxTiBFQQwKDAmBggrBgEFBQcCARYaaHR0cDovL3d3dy5iamNhLm9yZy5jbi9jcHMwYgYIKwYBBQUHAQEEVjBUMCgGCCsGAQUFBzABhhxPQ1NQOi8vb2NzcC5iamNhLm9yZy5jbjo5MDEyMCgGCCsGAQUFBzAChhxodHRwOi8vY3JsLmJqY2Eub3JnL2NhaXNzdWVyMBMGCiqBHIbvMgIBAR4EBQwDNTM2MA0GCSqGSIb3DQEBBQUAA4IBAQCRMBYJSSzsiTPnJ1AqoTRciq6G5iAhGjj7AHeNPcqLp2fyuQCdvtG0+nbisGGnBvkSK4K8dFPTUhArR0i8YlX9L5LqjlyKLLN0S+AUdRhhxboJVqsCcVKeCh/S3O7n8+TxS9/OvDVLNcKXX/LFARGJ+afFWmOZTVKsNCVgi88Zv/yfgvPmtj8qxCXfckM8ckYaXjY+QQXmX/ewezPAcTKaDfum/4HGj71FmtrUS2cmqJ8Ga+F6zhn7W36dFYq/KbCgCV3x0wVEy7Lu+JvsQUkTQVHSPPEo9IpNSdZaIYE4WDpC+yyhqRALrDKZDvC2ojGSgWCsTzhT5nvj6oG25mCs" }, 
            { "数据签名值", "lSldFyNXEdKED19VroM51OV7lcJLU9OKEcG6TaKUAYVLBnBE33MJ1YyG6Pt7nOUAYqd/A6qc8/tdktMkbhMbwXlLMxf4xkFjejw8SSOIrxGi5vS17L7UqojcbTgdLHc3TbZSJMekWhfRuat9yarP0HFoZ3sOLHtIwnPzARsJzCs=" } 
            };
        }
    }
}
