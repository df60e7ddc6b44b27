/*
 * Verifies signatures on the server and generates the browser-side script for one
 * certificate-authority integration, by overriding members of the base CA implementation.
 * DataVerifyOnServer reads its settings from the application configuration and calls a service
 * client. It first checks a detached signature over the original text. If that check returns
 * non-zero, it checks the signature again as a self-contained signed message, and it reports "0"
 * for pass and "1" for fail. EpClientObj emits two hidden ActiveX tags with ids GMCom and CFAx,
 * which the script from EpClientJS calls. That script keeps login state in page-level variables
 * shared by every EpCaObj method.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;

namespace NorvoBex.GDHYNCA
{
    /// <summary>
    /// Overrides the type code, server verification, client markup and script, and the sample
    /// signature values; every other member comes from SZZCCAImp.
    /// </summary>
    class GDHYNCAImp : NorvoBex.SZZCCA.SZZCCAImp
    {
        /// <summary>
        /// Returns the fixed type code 255; nothing here reads it from configuration.
        /// </summary>
        public override int CAType()
        {
            return 255;
        }

        /// <summary>
        /// Returns the string "0" when either verification path succeeds and "1" otherwise,
        /// including when the service call throws, so callers compare strings rather than a bool.
        /// Only OrgDate is converted, into bytes; Cer and Ds go to the service as given.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // Any of the three settings may be missing; the two ids then fall back to fixed
            // defaults, and the URL to the one built into the service client.
            string appid = System.Configuration.ConfigurationManager.AppSettings["GDCAappID"];
            string operid = System.Configuration.ConfigurationManager.AppSettings["GDCAoperID"];
            string verifyUrl = System.Configuration.ConfigurationManager.AppSettings["GDCAVerifyURL"];
            // Only a missing appID is logged, so a server running with the fallback id shows up in
            // the info log.
            if (string.IsNullOrEmpty(appid))
            {
                WriteLog(LogLevel.Info, "当前服务器未配置appID，使用的为测试参数");
                appid = "GDCATest";
            }
            if (string.IsNullOrEmpty(operid))
            {
                operid = "VerifyData";
            }
            try
            {
                // A new client and request are built on every call, so no connection state is kept
                // between verifications.
                NorvoBex.GDCAGMService.GMService server = new NorvoBex.GDCAGMService.GMService();
                NorvoBex.GDCAGMService.VerifySDReq req = new NorvoBex.GDCAGMService.VerifySDReq();
                if (!string.IsNullOrEmpty(verifyUrl))
                {
                    server.Url = verifyUrl;
                }
                req.appID = appid;
                req.operID = operid;
                // On .NET Framework, Encoding.Default is the machine's ANSI code page, so the
                // bytes checked depend on the server's locale. Text signed in another encoding on
                // the client will not match.
                req.orgData = Encoding.Default.GetBytes(OrgDate);
                req.signerCert = Cer;
                req.signedData = Ds;
                // The detached check sends the original bytes, the signer certificate and the
                // signature; a result of 0 means success.
                NorvoBex.GDCAGMService.VerifySDResp rsp = server.VerifySignedData(req);
                // A non-zero result is not final. The same signature is sent again to the
                // signed-message check, this time with only Ds and no original text or
                // certificate.
                if (rsp.result != 0)
                {
                    WriteLog(LogLevel.Info, "GDHYCA服务器P1验签异常失败：" + rsp.result);

                    //检查p7
                    NorvoBex.GDCAGMService.VerifySMReq reqp7 = new NorvoBex.GDCAGMService.VerifySMReq();
                    reqp7.appID = appid;
                    reqp7.operID = operid;
                    reqp7.signedData = Ds;
                    NorvoBex.GDCAGMService.VerifySMResp rspp7 = server.VerifySignedMessage(reqp7);
                    // The method reports "1" only when both checks return non-zero; both result
                    // codes are written to the info log first.
                    if (rspp7.result != 0)
                    {
                        WriteLog(LogLevel.Info, "GDHYCA服务器P7验签异常失败：" + rspp7.result);
                        return "1";
                    }
                }
                // Reached when either the detached check or the signed-message check returned 0.
                return "0";
            }
            catch (Exception ex)
            {
                // Any exception, from configuration, network or service, is logged with its stack
                // trace and turned into a failure result instead of propagating.
                WriteLog(LogLevel.Error, "GDHYCA服务器验签异常：" + ex.Message + Environment.NewLine + "GDHYCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }

        /// <summary>
        /// Builds the browser script in one StringBuilder. The script assigns methods to
        /// EpCaObj.prototype and looks up elements with $$, so both must exist on the page that
        /// runs it; [PID] is written literally into the field ids.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder js = new StringBuilder();
            // Without a current HTTP context the URL stays empty, so the PIN dialog opened by
            // sz_login has no page to load.
            string strPwdUrl = "";
            if (HttpContext.Current != null)
            {
                // Example: application path "/app/" and current millisecond 42 give
                // "/app/pages/pwd.htm?id=42"; the id moves between 0 and 999 with the clock.
                strPwdUrl = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id=" + DateTime.Now.Millisecond.ToString();
            }
            // These variables hold the exported signing and encryption certificates, the cached
            // PIN, and the selected container with its display name, all shared by the generated
            // functions.
            js.AppendLine("var sigcert = '';var enccert='';var tempPin='';var tempCertSN='';var uinfocontainer='';var uinfocn='';");
            // sz_login configures the GMCom control, reads the user list and selects a container.
            // With type 1 it also logs in, opening the PIN dialog only when no PIN is cached. Any
            // error code or exception makes it return false instead of throwing.
            js.AppendLine("function sz_login(type) {try{var rv = $$('GMCom').SOF_Config(11,1048576);if(rv!=0){throw($$('GMCom').SOF_GetLastError());}var sUserList = $$('GMCom').SOF_GetUserList();if($$('GMCom').SOF_GetLastError()!=0){throw($$('GMCom').SOF_GetLastError());}sofGetUserList(sUserList);if(type==1){if(tempPin==''||tempPin==undefined) tempPin=window.showModalDialog('" + strPwdUrl + "', null, 'dialogHeight:50px;dialogWidth:100px;edge:raised;center:Yes;help:No;unadorned:no;status:no;resizable:no;center:yes');$$('GMCom').SOF_Login(uinfocontainer,tempPin);if($$('GMCom').SOF_GetLastError()!=0)return false;}return true;}catch(e){return false;}}");
            // Uses only the first '&&&'-separated entry, split on '||' into name and container.
            // Because && binds tighter than ||, the cached PIN is cleared when the container
            // changes, or when a stored name differs from the new one. An empty list leaves the
            // previous container in place.
            js.AppendLine("function sofGetUserList(sUserList){var uinfo_list = []; var list1 = sUserList.split('&&&');var uinfo = {};if(list1[0].length > 0){var list2 = list1[0].split('||');if(uinfocn!=''&&list2[0]!=uinfocn||uinfocontainer!=list2[1]) tempPin='';uinfocn=list2[0];uinfocontainer = list2[1];uinfo_list.push(uinfo);} }");
            // Fills sigcert from the selected container. ClientSignCertSN, ClientSignCertCN,
            // CertYouXiaoQi and Bfjg read sigcert directly, so they need it filled first.
            js.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{  sz_login(0);sigcert= $$('GMCom').SOF_ExportUserCert(uinfocontainer);return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            js.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('GMCom').SOF_GetCertInfo(sigcert,2); $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = $$('GMCom').SOF_GetCertInfo(sigcert,50);$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            // Exports only when sigcert is empty, so it reuses the certificate already loaded by
            // InitClientCert.
            js.AppendLine("EpCaObj.prototype.SignCert = function () {try{ if(sigcert=='')sigcert = $$('GMCom').SOF_ExportUserCert(uinfocontainer);var rtn = sigcert; $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名信息出现异常，请检查锁是否插好!');}}");
            // EncCert and Encrypt call sz_login(0) themselves when no container is selected.
            // EncCert stores the exchange certificate in enccert, which CertSubjectKeyID reads.
            js.AppendLine("EpCaObj.prototype.EncCert = function () {try{ if(uinfocontainer=='')sz_login(0);var rtn= $$('GMCom').SOF_ExportExChangeUserCert(uinfocontainer);enccert=rtn;$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = '';if(uinfocontainer=='')sz_login(0);if(uinfocontainer!='') rtn= $$('GMCom').SOF_GetDeviceInfo(uinfocontainer,520);$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            // The regex removes every colon, but the plain string replace removes only the first
            // space.
            js.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var rtn= $$('GMCom').SOF_GetCertInfo(enccert,18).replace(/:/g,'');rtn = rtn.replace(' ','');$$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ var rtn = $$('CFAx').ReadSealInfo(); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            // Keeps the text that follows 'notafter', skipping nine characters: the eight letters
            // plus one separator. If 'notafter' is absent, indexOf gives -1, substring(8) runs,
            // and nearly the whole text is kept.
            js.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn= $$('GMCom').SOF_GetCertInfo(sigcert,6);var strlen = rtn.length;var rtnindex = rtn.indexOf('notafter');rtn = rtn.substring(rtnindex+9).replace(' ','');$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // Writes the original text to the OrgData field and the signature to the DS field, so
            // a posted form carries the pair a server-side check needs; sz_login(1) may prompt for
            // the PIN.
            js.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{$$('[PID]OrgData').value=OrgData;sz_login(1);var rtn= $$('GMCom').SOF_SignData(uinfocontainer, OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return  $$('GMCom').SOF_VerifySignedData(SingCerInfo,OrgData,SinInfo);}catch(ex){ThrowEx('数据验签出现异常!');}}");
            js.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{if(uinfocontainer=='')sz_login(0);if(!enccert)enccert=$$('GMCom').SOF_ExportExChangeUserCert(uinfocontainer); return $$('GMCom').SOF_EncryptData(enccert,OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            // Returns an empty string without calling the control when login fails.
            js.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{if(!sz_login(1))return '';return $$('GMCom').SOF_DecryptData(uinfocontainer,JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            js.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return $$('GMCom').SOF_GetCertInfo(sigcert,34);}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // Returns 2 for an empty password, 1 when login succeeds with it, and 0 otherwise. On
            // failure it clears the cached PIN so the next sz_login(1) prompts again.
            js.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { if(pwd=='') return 2;try{tempPin=pwd;var res=sz_login4checkpin(1);if(!res){tempPin='';return 0;}else return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            // Follows the same steps as sz_login but always logs in with the cached PIN and never
            // opens the dialog.
            js.AppendLine("function sz_login4checkpin(type) {try{var rv = $$('GMCom').SOF_Config(11,1048576);if(rv!=0){throw($$('GMCom').SOF_GetLastError());}var sUserList = $$('GMCom').SOF_GetUserList();if($$('GMCom').SOF_GetLastError()!=0){throw($$('GMCom').SOF_GetLastError());}sofGetUserList4checkpin(sUserList);$$('GMCom').SOF_Login(uinfocontainer,tempPin);if($$('GMCom').SOF_GetLastError()!=0)return false;return true;}catch(e){return false;}}");
            // Unlike sofGetUserList it never clears tempPin, so the PIN just set by CheckPin
            // survives the container lookup.
            js.AppendLine("function sofGetUserList4checkpin(sUserList){var uinfo_list = []; var list1 = sUserList.split('&&&');var uinfo = {};if(list1[0].length > 0){var list2 = list1[0].split('||');uinfocontainer = list2[1];uinfo_list.push(uinfo);} }");
            js.AppendLine("EpCaObj.prototype.GetFingerprintHash = function (sInData) {try{return $$('GMCom').SOF_Ext_HashData(2, sInData, '','');}catch(ex){return '';} }");
            // With no argument it falls back to SignCert, which also writes the PublicKey field;
            // any error yields an empty string rather than ThrowEx.
            js.AppendLine("EpCaObj.prototype.GetCertDerPublickey = function (sInData) {try{if(sInData)certBase64=sInData;else{certBase64=this.SignCert();} return $$('GMCom').SOF_GetCertInfo(certBase64, 8);}catch(ex){return '';} }");
            return js;
        }

        /// <summary>
        /// Both objects are zero-sized and add nothing visible; their ids must match the
        /// $$('GMCom') and $$('CFAx') lookups in EpClientJS.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder html = new StringBuilder();
            html.AppendLine("<object classid='clsid:BFEAA574-D032-49EE-BAB4-D09D0D511D52' height='0' width='0' id='GMCom' ></object>");
            html.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='CFAx'  ></object>");
            return html;
        }

        /// <summary>
        /// Returns an empty string; no separate control name is given for this implementation.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// Returns an empty builder, so this path adds no script.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder js = new StringBuilder();
            return js;
        }

        /// <summary>
        /// Returns the certificate type code "2" as a string.
        /// </summary>
        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// Returns sample values for a signature check: an original text, a certificate and a
        /// signature, all in Base64. A new dictionary is built on every call, so a caller may
        /// change it without affecting later calls.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("数据原文", "MQ==");
            dic.Add("数据公钥", "MIIESDCCAzCgAwIBAgIPBwACIBkSJBEAAAAXNEdkMA0GCSqGSIb3DQEBCwUAMGIxCzAJBgNVBAYTAkNOMTkwNwYDVQQKDDBHbG9iYWwgRGlnaXRhbCBDeWJlcnNlY3VyaXR5IEF1dGhvcml0eSBDby4sIEx0ZC4xGDAWBgNVBAMMD0dEQ0EgUHVibGljIENBMTAeFw0xOTEyMjMxNjAwMDBaFw0yMDEyMjMxNjAwMDBaMIGuMQ0wCwYDVQQGHgQAQwBOMQ8wDQYDVQQIHgZef04cdwExDzANBgNVBAceBoCHXoZeAjErMCkGA1UECh4ibUuL1YCHXoZRbFFxjURukE6kZhNOLV/DZzpnhIvBTmYAMTEhMB8GA1UECx4YgIdehlFsUXGNRG6QTqRmE04tX8OYeXbuMSswKQYDVQQDHiJtS4vVgIdehlFsUXGNRG6QTqRmE04tX8NnOmeEi8FOZgAxMIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAhjIJxaWgcz1E2kcOKEYOxBXXlp52eDzaNDFM8NZWrlaSVmqIzntHz+4U4bZcIanV1V5QnBbRccfz0Z5I1jwwl3A9M0d1sNxZnzrOYgg1DJRGICtER4Eszl9Ml9fuzs7jHWBQYEuYuR73rqlEy6go50RNzeMOn3fniUa5E2I9Os12yvdsGvZJ3XP0HWS85UdktLvNlFOVKAuC2iNSQmdMN+rroyizaUeNWGKlCbRd0+e1Ch5g774QRZ67qcjG+94vFn1Td7YiAm4UJQcfkmfFO+AYdQtAwoYUa9e8IBbq5TgGrXp7sw7ni+ItbdltVCfxuqvCr1Rkyj4dG7D/orkZsQIDAQABo4GtMIGqMB8GA1UdIwQYMBaAFJVNEx9rIZEJbxYSimW8C1YLEWvIMB0GA1UdDgQWBBRQGjc03mIJIA/pIu4VKm+BAMY+jDALBgNVHQ8EBAMCBsAwFgYFKlYLBwMEDRMLMjAxOTEyMjQwMDEwJAYGKlYLB4F/BBoMGNXYx+y5q7my18rUtL270tfW0NDEz+7EvzAdBgUqVhUBAwQUDBIwMDcwMjIwMTkxMjI0NzA4MDAwDQYJKoZIhvcNAQELBQADggEBANh7VrsI1FZsCyDugts3owMHQpt4bqpsqebEm4ng7Wik6Uqqae7DhwOW9kTZDLyriK30h1Et8G6bBTqQ46VNE5LcdiIWcCMRhINHGTqCA4PcY44KZiZsWD8zpiP4sWlPuw3+Mqtw1TZ0oakU9B70ns3HSkLklX0bAqUrmPlQLkwucRGGiGSIVFMv5RawxctYUrAfe2sVB1UyAUh9sGkJ9UuOTPmfU32RgSNVUT8k6oXtJbDShLKWO8cFMnn8g3xfn2n9qY29xczMkod20+Y2GD1kHoUppao8eivgSezxVtLBY5vWFNsOzjkRj+99Aq46xmF3Hfg/XRyemAvwTJz7IM8=");
            dic.Add("数据签名值", "VyzQVasRBnsaqa0eEvNvhjAVD9GT94RiRQ9Pbk2K31CFcwsPhD2WX7zoCvLX8AFYWlM1TAdLRnFtohxx/IxxjzEY6KJL73nxvxwNwsXh8QOXlVHFkAgCOTi09UWLHuCXBsR1pG3FBpAQmlSN2PN0iINyYpwUGKeTWvtDgGEfL6WWupjrf3u2JOxilY+nhlnDKuBji5jR2bUqgLsw7xUZaKCF+iz+LG2yAeznAO+3OEJsGpUUrVO0CMq3x/7U5MmjBkW/S3jdR0ugySRKP4hQkBXJ8xYiqdmT1d/iC2QfUghWtQkdz9QShWwzO1gBPI+e/f1ZkmPB18VyYFGAT8hGWg==");
            return dic;
        }

        /// <summary>
        /// 此方法用来区分此根证书是否为所需要的根证书
        /// </summary>
        /// <returns></returns>
        public override bool NeedRootCheck()
        {
            // Returning false switches off the root-certificate check described in the summary.
            return false;
        }
    }
}
