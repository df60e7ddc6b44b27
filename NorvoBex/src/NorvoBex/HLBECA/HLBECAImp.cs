/*
 * Plugs one certificate provider into the ALVOLIXImp base by overriding its hooks. On the server,
 * a COM object is created the first time a signature check runs and is then reused for the
 * object's lifetime. For the browser, the class produces script that wires EpCaObj prototype
 * methods to two embedded controls, and markup that embeds those controls under the ids the script
 * looks up. The script only works if the markup from EpClientObj is on the same page, because
 * every generated function reaches the controls through $$('oSeccom') or $$('DJAx').
 */
using System;
using System.Text;
using NorvoBex.ALVOLIX;
using static NorvoBex.CABase;
using System.Reflection;
using System.Runtime.InteropServices;

namespace NorvoBex.HLBECA
{
    /// <summary>
    /// Inherits from ALVOLIXImp and overrides only the type code, server verification, the client
    /// script and markup, and the PIN check.
    /// </summary>
    [Obsolete("作废，具体咨询CA组")]
    class HLBECAImp : ALVOLIXImp
    {
        /// <summary>
        /// Holds the COM instance created lazily by DataVerifyOnServer. It stays null until the
        /// first verification call, then later calls on this object reuse it.
        /// </summary>
        private object oSeccom4Net = null;



        /// <summary>
        /// Returns the fixed code 135 whatever the object's state.
        /// </summary>
        public override int CAType()
        {
            return 135;
        }

       



        /// <summary>
        /// Returns "0" only when the COM method's result is non-null and its string form is exactly
        /// "0". A null result, any other value, or any exception, including failure to create the
        /// COM object, yields "1". Note that the COM call receives the arguments in the order
        /// certificate, original data, signature, not in this method's parameter order.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Creation happens only once because the field is checked for null first. If
                // creation throws, the field stays null and the next call tries again.
                if (oSeccom4Net == null)
                {
                    Type seccom4NetType = Type.GetTypeFromCLSID(new Guid("DA4B155C-F991-46C8-896D-2305B364CAA7"));
                    oSeccom4Net = Activator.CreateInstance(seccom4NetType);
                }

                object objRet = oSeccom4Net.GetType().InvokeMember("VerifySignedDataAndCert", BindingFlags.InvokeMethod, null, oSeccom4Net, new object[] { Cer, OrgDate, Ds });

                if (objRet != null && objRet.ToString() == "0")
                    return "0";
                else
                    return "1";
            }
            catch (Exception ex)
            {
                // Errors are logged with message and stack trace rather than rethrown, so callers
                // see only the "1" result.
                WriteLog(LogLevel.Error, "HLBECA服务器验签异常：" + ex.Message + Environment.NewLine + "HLBECA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }




        /// <summary>
        /// Both branches emit the same set of functions. In the custom-layout branch they only
        /// return values. In the other branch, most of them also copy the value into page fields
        /// whose ids begin with the literal [PID] token. VerifyData, Encrypt, Decrypt, Bfjg and
        /// CheckPin behave identically in both branches.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder StrBud = new StringBuilder();

            if (this.UseCustomLayOut)
            {
                StrBud.AppendLine("var CertID = '';var EnCertID = '';");
                // GetCertID keeps the text before the first '&&&', then returns what follows the
                // first '||' in it. For example, "a||b&&&c" gives "a||b", then the substring from
                // index 1+2=3 gives "b".
                StrBud.AppendLine("function GetCertID() {try{var strContainerName1=$$('oSeccom').SOF_GetUserList();var i=strContainerName1.indexOf('&&&');var strOption=strContainerName1.substring(0,i);return strContainerName=strOption.substring(strOption.indexOf('||')+2,strOption.length);}catch(ex){ThrowEx('读取锁信息出错！');}}");
                StrBud.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                // Info item 2 is read from the exported signing certificate. An empty certificate
                // only raises an alert, and the lookup still runs.
                StrBud.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var strCert=$$('oSeccom').SOF_ExportUserCert(GetCertID());if(strCert==''){alert('获取用户证书错误！')}return $$('oSeccom').SOF_GetCertInfo(strCert,2);}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                StrBud.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var strCert=$$('oSeccom').SOF_ExportUserCert(GetCertID()); return $$('oSeccom').SOF_GetCertInfo(strCert, 17)}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                StrBud.AppendLine("EpCaObj.prototype.SignCert = function () {try{return $$('oSeccom').SOF_ExportUserCert(GetCertID());}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                StrBud.AppendLine("EpCaObj.prototype.EncCert = function(){try{return $$('oSeccom').SOF_ExportExChangeUserCert(GetCertID());}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
                StrBud.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ return $$('DJAx').GetValue('GET_KEY_SERIALNUMBER');}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                // Always returns an empty string and does not query any control.
                StrBud.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                StrBud.AppendLine("EpCaObj.prototype.QianZhangInfo =function (xh) {try{ return $$('DJAx').GetValueEx('GET_SEAL_PREDEFBMP',0,'gif',0,'')}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                // Info item 12 is cut into its first eight characters and joined with dashes. For
                // example, "ABCDEFGH" becomes "ABCD-EF-GH". A shorter value gives shorter or empty
                // parts instead of throwing.
                StrBud.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{var strCert=$$('oSeccom').SOF_ExportUserCert(GetCertID()); var vardate =$$('oSeccom').SOF_GetCertInfo(strCert, 12);var year = vardate.substring(0,4);var month = vardate.substring(4,6);var date =vardate.substring(6,8);return year+'-'+month+'-'+date;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                StrBud.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ return $$('oSeccom').SOF_SignData(GetCertID(),OrgData);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");

                // Returns true only when the control answers the string '1'.
                StrBud.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return $$('oSeccom').SOF_VerifySignedData(SingCerInfo, OrgData, SinInfo) == '1';}catch(ex){ThrowEx('数据验签出现异常!');}}");
                // Encryption uses the exchange certificate of the current container, not the
                // signing certificate.
                StrBud.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{var certContent = $$('oSeccom').SOF_ExportExChangeUserCert(GetCertID());return $$('oSeccom').SOF_EncryptData(certContent,OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                // An empty decryption result is passed back as ''. Exceptions report
                // ex.description.
                StrBud.AppendLine(@"EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ var rtn = $$('oSeccom').SOF_DecryptData(GetCertID(),JiaMiData); if(rtn=='') { return '';} else return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");

                // Returns a fixed issuer string without touching the device.
                StrBud.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'CN = BJCA,OU = BJCA,O = BJCA,C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                // Delegates to an element with id 'iWebOA'. The markup from EpClientObj does not
                // create that element, so it has to exist on the page some other way.
                StrBud.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(11, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            }
            else
            {
                StrBud.AppendLine("var CertID = '';var EnCertID = '';");
                StrBud.AppendLine("function GetCertID() {try{var strContainerName1=$$('oSeccom').SOF_GetUserList();var i=strContainerName1.indexOf('&&&');var strOption=strContainerName1.substring(0,i);return strContainerName=strOption.substring(strOption.indexOf('||')+2,strOption.length);}catch(ex){ThrowEx('读取锁信息出错！');}}");
                StrBud.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                // Same lookup as the custom-layout version, with the result also copied into the
                // [PID]SN field before it is returned.
                StrBud.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var strCert=$$('oSeccom').SOF_ExportUserCert(GetCertID());if(strCert==''){alert('获取用户证书错误！')}var rtn=$$('oSeccom').SOF_GetCertInfo(strCert,2);$$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                StrBud.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var strCert=$$('oSeccom').SOF_ExportUserCert(GetCertID());var rtn=$$('oSeccom').SOF_GetCertInfo(strCert, 17);$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                StrBud.AppendLine("EpCaObj.prototype.SignCert = function () {try{var rtn= $$('oSeccom').SOF_ExportUserCert(GetCertID());$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                StrBud.AppendLine("EpCaObj.prototype.EncCert = function(){try{var rtn= $$('oSeccom').SOF_ExportExChangeUserCert(GetCertID());$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
                StrBud.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn= $$('DJAx').GetValue('GET_KEY_SERIALNUMBER');$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                StrBud.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('[PID]CK').value='';return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                StrBud.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var rtn= $$('DJAx').GetValueEx('GET_SEAL_PREDEFBMP',0,'gif',0,'');$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                StrBud.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var strCert=$$('oSeccom').SOF_ExportUserCert(GetCertID()); var vardate =$$('oSeccom').SOF_GetCertInfo(strCert, 12);var year = vardate.substring(0,4);var month = vardate.substring(4,6);var date =vardate.substring(6,8); var rtn = year+'-'+month+'-'+date; $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // The original data is written to [PID]OrgData before signing, so that field is
                // filled even if signing then throws.
                StrBud.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData;var rtn= $$('oSeccom').SOF_SignData(GetCertID(),OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                StrBud.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return $$('oSeccom').SOF_VerifySignedData(SingCerInfo, OrgData, SinInfo) == '1';}catch(ex){ThrowEx('数据验签出现异常!');}}");
                StrBud.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{var certContent = $$('oSeccom').SOF_ExportExChangeUserCert(GetCertID());return $$('oSeccom').SOF_EncryptData(certContent,OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                StrBud.AppendLine(@"EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ var rtn = $$('oSeccom').SOF_DecryptData(GetCertID(),JiaMiData); if(rtn=='') { return '';} else return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                StrBud.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'CN = BJCA,OU = BJCA,O = BJCA,C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                StrBud.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(11, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            }

            return StrBud;
        }

        /// <summary>
        /// Emits two zero-size object tags. Their ids, DJAx and oSeccom, are the names the script
        /// from EpClientJS passes to $$.
        /// </summary>
        public override StringBuilder EpClientObj()
        {

            StringBuilder StrBud = new StringBuilder();
            StrBud.AppendLine("<object classid='clsid:FF1FE7A0-0578-4FEE-A34E-FB21B277D561' height='0' width='0' id='DJAx'></object>");
            StrBud.AppendLine("<object classid='clsid:3F367B74-92D9-4C5E-AB93-234F8A91D5E6' height='0' width='0' id='oSeccom'></object>");
            return StrBud;
        }
        /// <summary>
        /// Ignores the supplied PIN and always returns 2.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            return 2;
        }
    }
}
