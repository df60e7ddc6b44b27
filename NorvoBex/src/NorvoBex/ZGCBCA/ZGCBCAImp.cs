/*
 * Drives a certificate key through a late-bound COM object created from a fixed CLSID, and also
 * emits the browser script and object markup that do the same work on the client page. Server-side
 * methods cover signing, local verification, encryption, decryption and certificate field reads.
 * CAInit must run first so that oSeccom exists. Most reads then fill CertID lazily through
 * GetCertID, which parses the device's user list, and they reuse that value until CAInit clears
 * it. Every operation catches its exceptions, logs them, and returns "", "0" or a numeric code
 * instead of throwing. Server-side verification uses a separate engine, which a config setting
 * switches on.
 */
namespace NorvoBex.ZGCBCA
{
    using Alvorio.Ebpu.Api;
    using NorvoBex;
    using log4net;
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Text;

    internal class ZGCBCAImp : CommonCA
    {
        /// <summary>
        /// Cached container identifier parsed from the device's user list. An empty value means it
        /// has not been read yet, so the next lazy lookup calls GetCertID again.
        /// </summary>
        private string CertID = "";
        /// <summary>
        /// Late-bound COM instance that every SOF_ call goes through with InvokeMember. CAInit and
        /// GetDeviceNum set it and CAClose clears it. While it is null, those calls throw and end
        /// in their method's catch block.
        /// </summary>
        private object oSeccom;
        private string[] ProgIDS = new string[] { "BJCASecCOM.BJCASecCOMV2.1" };

        /// <summary>
        /// Creates the COM object from its CLSID and clears any cached CertID, so the next read
        /// picks up whichever key is present now. Returns 1 on success. Returns 0 and logs when the
        /// class is not registered or cannot be created.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                Type seccomType = Type.GetTypeFromCLSID(new Guid("3F367B74-92D9-4C5E-AB93-234F8A91D5E6"));
                this.oSeccom = Activator.CreateInstance(seccomType);
                this.CertID = "";
                return 1;
            }
            catch (Exception exception)
            {
                this.ShowLog("ZGCBCA驱动初始化异常：" + exception.Message + Environment.NewLine + "ZGCBCA错误堆栈为：" + exception.StackTrace);
                return 0;
            }
        }

        public override void CAClose()
        {
            // Only drops the reference. Later calls that dereference oSeccom throw and fall into
            // their catch handlers until CAInit runs again.
            this.oSeccom = null;
        }

        public override int CAType()
        {
            return 0x16b;
        }

        public override string EpClientAxdName() => 
            "";

        /// <summary>
        /// Builds the client script that mirrors this class in the browser through an xtxsync
        /// object. A page-level CertID is filled by a GetCertID function that parses
        /// SOF_GetUserList the same way the server method does. Each EpCaObj method fetches that ID
        /// when it is empty, calls the matching SOF_ function, and writes the result into an
        /// element whose ID starts with the '[PID]' token.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("var CertID = '';");
            builder.AppendLine("function GetCertID() {try{var strContainerName1=xtxsync.SOF_GetUserList();var i=strContainerName1.indexOf('&&&');var strOption=strContainerName1.substring(0,i); strContainerName=strOption.substring(strOption.indexOf('||')+2,strOption.length);CertID =strContainerName;return CertID;}catch(ex){ThrowEx('读取锁信息出错！');}}");
            builder.AppendLine("EpCaObj.prototype.InitClientCert = function() { GetCertID(); try{if(CertID=='')return false;return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            builder.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{var rtn ='';if(CertID=='') GetCertID(); var strCert=xtxsync.SOF_ExportUserCert(CertID);if(strCert!=''){rtn=xtxsync.SOF_GetCertInfo(strCert,2);}$$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            builder.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ if(CertID=='') GetCertID();var strCert=xtxsync.SOF_ExportUserCert(CertID);var rtn=xtxsync.SOF_GetCertInfo(strCert, 17);$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            // The OU value depends on the issuer text from info code 34. One region string selects
            // info code 15 and the other selects an OID lookup. Any other issuer gives ''.
            builder.AppendLine("EpCaObj.prototype.ClientSignCertOU = function () {try{ var rtn= '';if(CertID=='') GetCertID();var strCert=xtxsync.SOF_ExportUserCert(CertID);var dn = xtxsync.SOF_GetCertInfo(strCert, 34);if(dn.indexOf('ShanXi')!=-1){rtn=xtxsync.SOF_GetCertInfo(strCert, 15);}if(dn.indexOf('Beijing')!=-1){rtn = xtxsync.SOF_GetCertInfoByOid(strCert,'1.2.156.10260.4.1.1');}return rtn; }catch(ex){ThrowEx('读取使用者OU项信息出现异常，请检查锁是否插好!');}}");
            builder.AppendLine("EpCaObj.prototype.SignCert = function () {try{if(CertID=='') GetCertID();var rtn= xtxsync.SOF_ExportUserCert(CertID);$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            builder.AppendLine("EpCaObj.prototype.EncCert = function(){try{if(CertID=='') GetCertID();var rtn= xtxsync.SOF_ExportExChangeUserCert(GetCertID());$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
            builder.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ if(CertID=='') GetCertID();var rtn ='';var rtn1= CertID;var i =rtn1.indexOf('/');if(i>0){rtn = rtn1.substring(i+1,rtn1.length)};$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            builder.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{if(CertID=='') GetCertID();var strCert=xtxsync.SOF_ExportUserCert(CertID);var rtn=xtxsync.SOF_GetCertInfo(strCert, 62); $$('[PID]CK').value=rtn;return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            builder.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var rtn ='';$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            // Takes the first eight characters of info code 12 as year, month and day and joins
            // them with hyphens, the same way GetCertValidDate does on the server.
            builder.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{if(CertID=='') GetCertID();var strCert=xtxsync.SOF_ExportUserCert(CertID); var vardate=xtxsync.SOF_GetCertInfo(strCert, 12);var year = vardate.substring(0,4);var month = vardate.substring(4,6);var date =vardate.substring(6,8);var rtn =year+'-'+month+'-'+date;$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            builder.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{if(CertID=='') GetCertID(); $$('[PID]OrgData').value=OrgData;var rtn= xtxsync.SOF_SignData(CertID,OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
            builder.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{if(CertID=='') GetCertID();return xtxsync.SOF_VerifySignedData(SingCerInfo, OrgData, SinInfo) == '1';}catch(ex){ThrowEx('数据验签出现异常!');}}");
            builder.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{if(CertID=='') GetCertID();var certContent = xtxsync.SOF_ExportExChangeUserCert(CertID);return xtxsync.SOF_EncryptData(certContent,OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            // Unlike the other methods, Decrypt calls GetCertID every time, so it re-reads the
            // device list on each call.
            builder.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{GetCertID(); var rtn = xtxsync.SOF_DecryptData(CertID,JiaMiData);return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
            builder.AppendLine("EpCaObj.prototype.Bfjg = function () { try{  if(CertID=='') GetCertID();var strCert=xtxsync.SOF_ExportUserCert(CertID);var rtn=xtxsync.SOF_GetCertInfo(strCert, 34);return rtn;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // Maps a truthy SOF_Login result to 1 and anything else to 0.
            builder.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ if(CertID=='') GetCertID();  var rtn = false;  rtn = xtxsync.SOF_Login(CertID, pwd); if(rtn)return 1; else return 0;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            return builder;
        }

        /// <summary>
        /// Emits the tag that loads xtxsync.js from the application's JavaScript folder.
        /// TrimEnd('/') stops a root path of "/" from producing "//JavaScript". It reads
        /// HttpContext.Current, so it needs a live web request.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("<script type=\"text/javascript\" src=\"" + System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/JavaScript/xtxsync.js\"></script>");
            return builder;
        }

        /// <summary>
        /// Zero-size object tag that creates the same CLSID as CAInit inside the page, with the
        /// element id oSeccom.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("<object classid='clsid:3F367B74-92D9-4C5E-AB93-234F8A91D5E6' height='0' width='0' id='oSeccom'></object>");
            return builder;
        }

        public override string ZhengShuType() => 
            "2";

        /// <summary>
        /// Ignores all three arguments and returns 1. Nothing in the try can throw, so the logging
        /// branch is not reached.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                return 1;
            }
            catch (Exception exception)
            {
                this.ShowLog("ZGCBCA证书初始化异常：" + exception.Message + Environment.NewLine + "ZGCBCA错误堆栈为：" + exception.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Checks the PIN through a DocEdit ActiveX control rather than through oSeccom. Returns 1
        /// on a match and 0 on a mismatch. Returns 2 when the control cannot be created or the call
        /// throws, which is the same value ZEROCAImp returns for every PIN.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            try
            {
                // The control is parented to a throwaway form between BeginInit and EndInit before
                // CheckUserPin is called on it, with the fixed first argument 11 and an empty
                // third argument.
                AxIWEBOALib.AxDocEdit edit = new AxIWEBOALib.AxDocEdit();
                System.Windows.Forms.Form control = new System.Windows.Forms.Form();
                edit.BeginInit();
                control.Controls.Add(edit);
                edit.EndInit();
                if (edit.CheckUserPin(11, strPwd, "") == 1)
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception exception)
            {
                this.ShowLog("ZGCBCA驱动密码校验失败：" + exception.Message + Environment.NewLine + "ZGCBCA错误堆栈为：" + exception.StackTrace);
                return 2;
            }
        }

        /// <summary>
        /// Verifies locally with SOF_VerifySignedData, passing the certificate, the original data
        /// and the signature in that order. The digest, address, port and server-verify arguments
        /// are unused. The returned value goes through Convert.ToBoolean to give "1" or "0". Any
        /// exception, including a null oSeccom, also yields "0" and logs all three inputs.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                if (Convert.ToBoolean(this.oSeccom.GetType().InvokeMember("SOF_VerifySignedData", BindingFlags.InvokeMethod, null, this.oSeccom, new object[] { strCer, strOrgData, StrDs })))
                {
                    return "1";
                }
                return "0";
            }
            catch (Exception exception)
            {
                this.ShowLog("ZGCBCA验签异常：" + exception.Message + Environment.NewLine + "ZGCBCA错误堆栈为：" + exception.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// Verifies only when the appSettings key CAVerifyPath equals exactly "CHECK", compared
        /// case-sensitively. A missing key or any other value returns "0" without verifying. Each
        /// call creates a new engine, where a result of 0 gives "0" and any other result gives "1".
        /// Errors go to WriteLog at Error level rather than ShowLog.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                if ((ConfigurationManager.AppSettings["CAVerifyPath"] == null) || !"CHECK".Equals(ConfigurationManager.AppSettings["CAVerifyPath"]))
                {
                    return "0";
                }
                BJCA_SVS_CLIENTCOMLib.BJCASVSEngineClass class2 = new BJCA_SVS_CLIENTCOMLib.BJCASVSEngineClass();
                if (class2.VerifySignedData(Cer, OrgDate, Ds) == 0)
                {
                    return "0";
                }
                return "1";
            }
            catch (Exception exception)
            {
                base.WriteLog(CABase.LogLevel.Error, "ZGCBCA服务器验签异常：" + exception.Message + Environment.NewLine + "ZGCBCA错误堆栈为：" + exception.StackTrace);
                return "0";
            }
        }

        /// <summary>
        /// Returns "" for any input.
        /// </summary>
        public override string DecryptDataOnServer(string strdata) => 
            "";

        /// <summary>
        /// Returns the signing certificate exported for the cached container, or "" on any failure.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                // Lazy lookup repeated by the readers below. If GetCertID fails it returns "",
                // which leaves CertID empty so the next call tries again.
                if (string.IsNullOrEmpty(this.CertID))
                {
                    this.CertID = this.GetCertID();
                }
                return this.oSeccom.GetType().InvokeMember("SOF_ExportUserCert", BindingFlags.InvokeMethod, null, this.oSeccom, new object[] { this.CertID }).ToString();
            }
            catch (Exception exception)
            {
                this.ShowLog("ZGCBCA证书获取签名证书公钥异常：" + exception.Message + Environment.NewLine + "ZGCBCA错误堆栈为：" + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Exports the signing certificate and logs and returns "" if it is empty. Otherwise it
        /// passes the exported value to SOF_GetCertInfo with code 0x22 (34), the same code the
        /// client script's Bfjg uses.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                if (string.IsNullOrEmpty(this.CertID))
                {
                    this.CertID = this.GetCertID();
                }
                object p = this.oSeccom.GetType().InvokeMember("SOF_ExportUserCert", BindingFlags.InvokeMethod, null, this.oSeccom, new object[] { this.CertID });
                if (p.ToString() == "")
                {
                    this.ShowLog("获取证书信息错误！");
                    return "";
                }
                return this.oSeccom.GetType().InvokeMember("SOF_GetCertInfo", BindingFlags.InvokeMethod, null, this.oSeccom, new object[] { p, 0x22 }).ToString();
            }
            catch (Exception exception)
            {
                this.ShowLog("ZGCBCA证书获取证书颁发者异常：" + exception.Message + Environment.NewLine + "ZGCBCA错误堆栈为：" + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Same lazy lookup as GetCertConext, but exports the exchange certificate with
        /// SOF_ExportExChangeUserCert instead of the signing one.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                if (string.IsNullOrEmpty(this.CertID))
                {
                    this.CertID = this.GetCertID();
                }
                return this.oSeccom.GetType().InvokeMember("SOF_ExportExChangeUserCert", BindingFlags.InvokeMethod, null, this.oSeccom, new object[] { this.CertID }).ToString();
            }
            catch (Exception exception)
            {
                this.ShowLog("ZGCBCA证书获取加密证书公钥异常：" + exception.Message + Environment.NewLine + "ZGCBCA错误堆栈为：" + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Parses SOF_GetUserList by taking the first entry before "&amp;&amp;&amp;" and the text
        /// after that entry's first "||". Example: "X||ABC/123&amp;&amp;&amp;..." gives first entry
        /// "X||ABC/123", "||" at index 1, start 3, length 10-1-2=7, so "ABC/123". The result is
        /// cached in CertID. It logs the raw list on each lookup.
        /// </summary>
        public string GetCertID()
        {
            this.ShowLog("准备获取：GetCertID");
            try
            {
                if (string.IsNullOrEmpty(this.CertID))
                {
                    string source = this.oSeccom.GetType().InvokeMember("SOF_GetUserList", BindingFlags.InvokeMethod, null, this.oSeccom, new object[0]).ToString();
                    this.ShowLog("strContainerName1：" + source);
                    // Without "&&&", IndexOf returns -1 and Substring throws, so "" is returned.
                    // Without "||", the start becomes 1 and the length becomes len-1, so the
                    // result is the entry minus its first character.
                    int index = source.IndexOf("&&&");
                    string firstEntry = source.Substring(0, index);
                    this.CertID = firstEntry.Substring(firstEntry.IndexOf("||") + 2, (firstEntry.Length - firstEntry.IndexOf("||")) - 2);
                }
                return this.CertID;
            }
            catch (Exception exception)
            {
                this.ShowLog("出错了：" + exception.Message);
                return "";
            }
        }

        /// <summary>
        /// Same export-then-query flow as GetCertDN, with code 0x3e (62), the code the client's
        /// CertSubjectKeyID uses.
        /// </summary>
        public override string GetCertSKID()
        {
            try
            {
                if (string.IsNullOrEmpty(this.CertID))
                {
                    this.CertID = this.GetCertID();
                }
                object p = this.oSeccom.GetType().InvokeMember("SOF_ExportUserCert", BindingFlags.InvokeMethod, null, this.oSeccom, new object[] { this.CertID });
                if (p.ToString() == "")
                {
                    this.ShowLog("获取证书信息错误！");
                    return "";
                }
                return this.oSeccom.GetType().InvokeMember("SOF_GetCertInfo", BindingFlags.InvokeMethod, null, this.oSeccom, new object[] { p, 0x3e }).ToString();
            }
            catch (Exception exception)
            {
                this.ShowLog("ZGCBCA证书获取加密证书使用者秘钥标识符异常：" + exception.Message + Environment.NewLine + "ZGCBCA错误堆栈为：" + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Same flow with code 2, matching the client's ClientSignCertSN.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                if (string.IsNullOrEmpty(this.CertID))
                {
                    this.CertID = this.GetCertID();
                }
                object p = this.oSeccom.GetType().InvokeMember("SOF_ExportUserCert", BindingFlags.InvokeMethod, null, this.oSeccom, new object[] { this.CertID });
                if (p.ToString() == "")
                {
                    this.ShowLog("获取证书信息错误！");
                    return "";
                }
                return this.oSeccom.GetType().InvokeMember("SOF_GetCertInfo", BindingFlags.InvokeMethod, null, this.oSeccom, new object[] { p, 2 }).ToString();
            }
            catch (Exception exception)
            {
                this.ShowLog("ZGCBCA证书获取序列号异常：" + exception.Message + Environment.NewLine + "ZGCBCA错误堆栈为：" + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Same flow with code 0x11 (17), matching the client's ClientSignCertCN.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                if (string.IsNullOrEmpty(this.CertID))
                {
                    this.CertID = this.GetCertID();
                }
                object p = this.oSeccom.GetType().InvokeMember("SOF_ExportUserCert", BindingFlags.InvokeMethod, null, this.oSeccom, new object[] { this.CertID });
                if (p.ToString() == "")
                {
                    this.ShowLog("获取证书信息错误！");
                    return "";
                }
                return this.oSeccom.GetType().InvokeMember("SOF_GetCertInfo", BindingFlags.InvokeMethod, null, this.oSeccom, new object[] { p, 0x11 }).ToString();
            }
            catch (Exception exception)
            {
                this.ShowLog("ZGCBCA证书获取单位名称异常：" + exception.Message + Environment.NewLine + "ZGCBCA错误堆栈为：" + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Reads info code 12 and rebuilds its first eight characters as year-month-day, so a value
        /// that starts "yyyyMMdd" becomes "yyyy-MM-dd". A value shorter than eight characters makes
        /// Substring throw, which yields "".
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                if (string.IsNullOrEmpty(this.CertID))
                {
                    this.CertID = this.GetCertID();
                }
                object p = this.oSeccom.GetType().InvokeMember("SOF_ExportUserCert", BindingFlags.InvokeMethod, null, this.oSeccom, new object[] { this.CertID });
                if (p.ToString() == "")
                {
                    this.ShowLog("获取证书信息错误！");
                    return "";
                }
                object validDate = this.oSeccom.GetType().InvokeMember("SOF_GetCertInfo", BindingFlags.InvokeMethod, null, this.oSeccom, new object[] { p, 12 });
                string year = validDate.ToString().Substring(0, 4);
                string month = validDate.ToString().Substring(4, 2);
                string day = validDate.ToString().Substring(6, 2);
                return (((year + "-") + month) + "-") + day;
            }
            catch (Exception exception)
            {
                this.ShowLog("ZGCBCA证书获取证书有效期异常：" + exception.Message + Environment.NewLine + "ZGCBCA错误堆栈为：" + exception.StackTrace);
                return "";
            }
        }

        public override int GetCerType() => 
            1;

        /// <summary>
        /// Decrypts with SOF_DecryptData using the cached container and the given data, and returns
        /// the result string. Returns "" on failure.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                if (string.IsNullOrEmpty(this.CertID))
                {
                    this.CertID = this.GetCertID();
                }
                return this.oSeccom.GetType().InvokeMember("SOF_DecryptData", BindingFlags.InvokeMethod, null, this.oSeccom, new object[] { this.CertID, strData }).ToString();
            }
            catch (Exception exception)
            {
                this.ShowLog("ZGCBCA数据解密异常：" + exception.Message + Environment.NewLine + "ZGCBCA错误堆栈为：" + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Creates a fresh COM instance that replaces whatever CAInit made, so it works without
        /// CAInit. It keeps the cached CertID, so a previously read ID is reused rather than read
        /// again. Returns the text after the first "/": "ABC/123" gives start 4, length 7-3-1=3, so
        /// "123". An ID without "/" or any failure gives "".
        /// </summary>
        public override string GetDeviceNum()
        {
            string deviceNum = "";
            try
            {
                Type seccomType = Type.GetTypeFromCLSID(new Guid("3F367B74-92D9-4C5E-AB93-234F8A91D5E6"));
                this.oSeccom = Activator.CreateInstance(seccomType);
                string userCertId = this.GetCertID();
                if (userCertId.Contains("/"))
                {
                    deviceNum = userCertId.Substring(userCertId.IndexOf("/") + 1, (userCertId.Length - userCertId.IndexOf("/")) - 1);
                }
            }
            catch (Exception exception)
            {
                this.ShowLog("ZGCBCA驱动获取硬件介质号异常：" + exception.Message + Environment.NewLine + "ZGCBCA错误堆栈为：" + exception.StackTrace);
            }
            return deviceNum;
        }

        public override string[] GetProgID() => 
            this.ProgIDS;

        public override bool NeedRootCheck() => 
            false;

        /// <summary>
        /// Signs with SOF_SignData using the cached container and the data, and ignores nDigest.
        /// Returns "" on failure and logs the original data.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                if (string.IsNullOrEmpty(this.CertID))
                {
                    this.CertID = this.GetCertID();
                }
                return this.oSeccom.GetType().InvokeMember("SOF_SignData", BindingFlags.InvokeMethod, null, this.oSeccom, new object[] { this.CertID, strData }).ToString();
            }
            catch (Exception exception)
            {
                this.ShowLog("ZGCBCA签名异常：" + exception.Message + Environment.NewLine + "ZGCBCA错误堆栈为：" + exception.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// Takes one of two encryption paths. If strCertPath names an existing file, that file's
        /// certificate is the recipient. Otherwise it encrypts to the key's exchange certificate.
        /// The file is read outside any try, so a read error after the Exists check propagates to
        /// the caller. Encryption errors on either path return "".
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string str;
            if (System.IO.File.Exists(strCertPath))
            {
                this.ShowLog("\tZGCBCA使用软证书加密");
                string certFileText = System.IO.File.ReadAllText(strCertPath);
                // Removes the PEM BEGIN and END marker lines, then removes every CR and LF. This
                // leaves one continuous base64 body, which SOF_EncryptData takes as the
                // certificate.
                str = certFileText.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                str = str.Replace("\r", "");
                str = str.Replace("\n", "");
                try
                {
                    str = this.oSeccom.GetType().InvokeMember("SOF_EncryptData", BindingFlags.InvokeMethod, null, this.oSeccom, new object[] { str, strData }).ToString();
                }
                catch (Exception exception)
                {
                    this.ShowLog("ZGCBCA证书公钥加密异常：" + exception.Message + Environment.NewLine + "ZGCBCA错误堆栈为：" + exception.StackTrace);
                    str = "";
                }
                return str;
            }
            this.ShowLog("\tZGCBCA使用CA锁加密");
            try
            {
                // Calls GetCertID directly, which reuses the cached ID when one is set. The
                // exported certificate object goes straight into SOF_EncryptData.
                object p = this.oSeccom.GetType().InvokeMember("SOF_ExportExChangeUserCert", BindingFlags.InvokeMethod, null, this.oSeccom, new object[] { this.GetCertID() });
                str = this.oSeccom.GetType().InvokeMember("SOF_EncryptData", BindingFlags.InvokeMethod, null, this.oSeccom, new object[] { p, strData }).ToString();
            }
            catch (Exception exception2)
            {
                this.ShowLog("ZGCBCA读Key加密异常：" + exception2.Message + Environment.NewLine + "ZGCBCA错误堆栈为：" + exception2.StackTrace);
                str = "";
            }
            return str;
        }

        /// <summary>
        /// Builds a new dictionary on each call with three fixed base64 values, labelled original
        /// data, certificate and signature value.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo() => 
            new Dictionary<string, string> { 
                { 
                    "数据原文",
                    "MQ=="
                },
                { 
                    "数据公钥",
                    "MIIEbzCCBBSgAwIBAgIKGhAAAAAAHp3lFDAKBggqgRzPVQGDdTBEMQswCQYDVQQGEwJDTjENMAsGA1UECgwEQkpDQTENMAsGA1UECwwEQkpDQTEXMBUGA1UEAwwOQmVpamluZyBTTTIgQ0EwHhcNMjMwNTMxMTYwMDAwWhcNMjQwOTAxMTU1OTU5WjBeMQswCQYDVQQGEwJDTjEYMBYGA1UECgwP5rWL6K+V5LyB5Lia5LiAMRgwFgYDVQQDDA/mtYvor5XkvIHkuJrkuIAxGzAZBgNVBCkMEjk5OTk5OTk5OTkxMTExMTExMTBZMBMGByqGSM49AgEGCCqBHM9VAYItA0IABCfL+WVZVhZfTr+uVDasVLGanwS2/DwTd9wRqd/8VDEcsrpAT3Gg9nJNOnTALug5mLkMYW+erW6mRlJz1bIPXsSjggLSMIICzjAfBgNVHSMEGDAWgBQf5s/Uj8UiKpdKKYoV5xbJkjTEtjAdBgNVHQ4EFgQU/jQg3PLL70GP3vzuH6XlpRblwxYwDgYDVR0PAQH/BAQDAgbAMIGjBgNVHR8EgZswgZgwYKBeoFykWjBYMQswCQYDVQQGEwJDTjENMAsGA1UECgwEQkpDQTENMAsGA1UECwwEQkpDQTEXMBUGA1UEAwwOQmVpamluZyBTTTIgQ0ExEjAQBgNVBAMTCWNhMjFjcmwzMDA0oDKgMIYuaHR0cDovL3Rlc3QuYmpjYS5vcmcuY246ODAwMy9jcmwvY2EyMWNybDMwLmNybDAkBgoqgRyG7zICAQEBBBYMFEpKOTk5OTk5OTk5OTExMTExMTExMGAGCCsGAQUFBwEBBFQwUjAjBggrBgEFBQcwAYYXT0NTUDovL29jc3AuYmpjYS5vcmcuY24wKwYIKwYBBQUHMAKGH2h0dHA6Ly9jcmwuYmpjYS5vcmcuY24vY2Fpc3N1ZXIwQAYDVR0gBDkwNzA1BgkqgRyG7zICAgEwKDAmBggrBgEFBQcCARYaaHR0cDovL3d3dy5iamNhLm9yZy5jbi9jcHMwEQYJYIZIAYb4QgEBBAQDAgD/MCIGCiqBHIbvMgIBAQgEFAwSOTk5OTk5OTk5OTExMTExMTExMCQGCiqBHIbvMgIBAgIEFgwUSko5OTk5OTk5OTk5MTExMTExMTEwHwYKKoEchu8yAgEBDgQRDA85OTgwMDAxMDA5MDI4NzMwJAYKKoEchu8yAgEBBAQWDBRKSjk5OTk5OTk5OTkxMTExMTExMTAtBgoqgRyG7zICAQEXBB8MHTFAMjE1MDA5SkowOTk5OTk5OTk5OTExMTExMTExMCAGCCqBHNAUBAEEBBQMEjk5OTk5OTk5OTkxMTExMTExMTAXBgoqgRyG7zICAQEeBAkMBzEwMDc1MTEwCgYIKoEcz1UBg3UDSQAwRgIhAJxooIKvDFpXQ5DFDYKHDTPKQoEDc1PptuBUS4bYMZjZAiEAgg6TbmPYirrqy/1V0RXUtFmho8c4mBTud4jDHkO0iyM="
                },
                { 
                    "数据签名值",
                    "MEUCIAWPh2YJ6a/sn4yHrwdIFHdnHXoTkZlVuNCr9v/D6vQKAiEAnHpdgi6D2XWHF35iMT05K1/49Puq8wNNd6RFyH25n2Y="
                }
             };
    }
}
