/*
 * Produces the browser-side pieces for a USB-key certificate integration: HTML object tags for two
 * ActiveX controls, and JavaScript that adds methods to EpCaObj.prototype which call those
 * controls by element id. The script methods share the GDCACom control's login state. Signing,
 * verifying, encryption and decryption each call LoginPwd(0) first, which re-initialises the
 * device and asks for a PIN only when the control reports it is not logged in. Server verification
 * comes unchanged from LANLEDORImp, and the other overrides return fixed values.
 */
using System;
using System.Text;
using NorvoBex.LANLEDOR;
namespace NorvoBex.GZSCCA
{
    /// <summary>
    /// 广州CA
    /// </summary>
    [Obsolete("作废，具体咨询CA组", false)]
    class GZSCCAImp : LANLEDORImp
    {


        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // Verification on the server behaves exactly as in LANLEDORImp.
            return base.DataVerifyOnServer(OrgDate, Cer, Ds);
        }


        public override StringBuilder EpClientJS()
        {
            StringBuilder jsCode = new StringBuilder();
            // Any exception from the control, for example when it is not loaded, becomes a message
            // asking for IE and a working driver.
            jsCode.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return this.Login(0); }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            string url = "";
            // Outside a web request HttpContext.Current is null, so url stays empty and LoginPwd
            // opens its dialog with an empty address.
            if (System.Web.HttpContext.Current != null) 
            { 
                // TrimEnd avoids a double slash when ApplicationPath is "/". The millisecond value
                // only varies the query string, giving for example
                // .../pages/pwd.htm?id=347&Title=...
                url = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id=" + DateTime.Now.Millisecond.ToString() + "&Title=输入口令&Info=请输入设备的用户口令:";
            }
            // Login re-initialises only when GDCA_isLogin(2) is nonzero or type is 1. It
            // finalises, reads the device type (a negative type reports a missing key and returns
            // false), sets that type and initialises. A nonzero GetError then finalises and
            // returns false; otherwise it returns true.
            jsCode.AppendLine("EpCaObj.prototype.Login = function (type) {if($$('GDCACom').GDCA_isLogin(2)!=0 || type==1){$$('GDCACom').GDCA_Finalize();var KeyType=$$('GDCACom').GDCA_GetDevicType();if(KeyType<0){ThrowEx('请检查锁是否插好!');return false}var ret=$$('GDCACom').GDCA_SetDeviceType(KeyType);ret=$$('GDCACom').GDCA_Initialize();if($$('GDCACom').GetError()!=0){$$('GDCACom').GDCA_Finalize();return false}}return true;}");
            // Same steps as Login, then the PIN is read from a modal dialog; GDCA_Login(2,pin)
            // returning 0 means success, and any other value finalises the control and reports a
            // wrong password.
            jsCode.AppendLine("EpCaObj.prototype.LoginPwd = function (type) {if($$('GDCACom').GDCA_isLogin(2)!=0 || type==1){$$('GDCACom').GDCA_Finalize();var KeyType=$$('GDCACom').GDCA_GetDevicType();if(KeyType<0){ThrowEx('请检查锁是否插好!');return false}var ret=$$('GDCACom').GDCA_SetDeviceType(KeyType);ret=$$('GDCACom').GDCA_Initialize();if($$('GDCACom').GetError()!=0){$$('GDCACom').GDCA_Finalize();return false} var pin=window.showModalDialog('" + url + "', null, 'dialogHeight:50px;dialogWidth:100px;edge:raised;center:Yes;help:No;unadorned:no;status:no;resizable:no;center:yes');if($$('GDCACom').GDCA_Login(2,pin)==0)return true;else{$$('GDCACom').GDCA_Finalize();ThrowEx('密码错误!');return false;} }return true;}");
            // Each reader writes its result into an element whose id contains the [PID] token
            // before returning it; this method leaves that token unreplaced.
            jsCode.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ var rtn = $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), 3); $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            jsCode.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ var rtn = $$('GDCACom').GDCA_GetInfoByOID($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), 1,'2.5.4.3',0); $$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            jsCode.AppendLine("EpCaObj.prototype.SignCert = function () { try{ var rtn = $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7);$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
            jsCode.AppendLine("EpCaObj.prototype.EncCert = function () { try{ var rtn = $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8);$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            jsCode.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('Ax').GetKeyID();$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            jsCode.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var rtn = $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 8);$$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            jsCode.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = $$('Ax').GetSignImage(3);$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            // Characters 14 to 22 of certificate info item 6 are split 5, 2 and the rest with
            // dashes; a slice "ABCDEFGHI" becomes "ABCDE-FG-HI".
            jsCode.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var endTime = $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 6).substring(14, 23);var rtn = endTime.substring(0, 5) + '-' + endTime.substring(5, 7) + '-' + endTime.substring(7);$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // LoginPwd runs outside the try block, so its own error message is not replaced by the
            // signing one. The data is Base64-encoded before PKCS#7 signing with the signing
            // certificate.
            jsCode.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {this.LoginPwd(0); try{ $$('[PID]OrgData').value=OrgData;var rtn = $$('GDCACom').GDCA_Pkcs7Sign('LAB_USERCERT_SIG', 4, $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), $$('GDCACom').GDCA_Base64Encode(OrgData));$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Succeeds only when the Base64-decoded content from GDCA_Pkcs7Verify equals OrgData
            // exactly.
            jsCode.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {this.LoginPwd(0); try{ return ($$('GDCACom').GDCA_Base64Decode($$('GDCACom').GDCA_Pkcs7Verify(SingCerInfo, SinInfo)) == OrgData);}catch(ex) { ThrowEx('验证签名失败！');}}");
            jsCode.AppendLine("EpCaObj.prototype.Encrypt = function(OrgData) {try {this.LoginPwd(0); return $$('GDCACom').GDCA_SealPkcs7Envelope($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 101, $$('GDCACom').GDCA_Base64Encode(OrgData)); } catch (ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            jsCode.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData) {try {this.LoginPwd(0); return $$('GDCACom').GDCA_OpenPkcs7Envelope('LAB_USERCERT_ENC', 5, JiaMiData); } catch (ex) { ThrowEx('解密出现异常，请检查锁是否插好!'); }}");
            // A constant, not read from the device.
            jsCode.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'C=CN S=Guangdong L=Guangzhou O=GDCA Certificate Authority OU=Guangdong Certificate Authority CN=GDCA Guangdong Certificate Authority';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            jsCode.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(18, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            return jsCode;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder html = new StringBuilder();
            // Both controls are zero-sized; GDCACom and Ax are the ids the script looks up.
            html.AppendLine("<object classid='clsid:2B1D668B-A0D5-492F-8430-04E663D095FB' height='0' width='0' id='GDCACom'></object>");
            html.AppendLine("<object classid='clsid:43082EBE-9478-445E-BF83-2727A10738D3' width='0' height='0' id='Ax' ></object>");
            return html;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return "2";
        }

        public override int CheckUserPin(string strPwd)
        {
            // Always 2; strPwd is not examined.
            return 2;
        }
    }
}
