/*
 * Generates the client-side pieces a web page needs to drive a USB key through two ActiveX
 * controls. EpClientObj emits the object tags with ids 'GDCACom' and 'Ax', and EpClientJS emits
 * JavaScript that adds methods to EpCaObj.prototype, which reach those controls by id through $$.
 * The script methods share one device session: InitClientCert opens it without a PIN, and the
 * sign, verify, encrypt and decrypt methods first call LoginPwd, which reopens the session and
 * asks for a PIN when it is not logged in. The server-side overrides either pass straight to the
 * base class or return fixed strings.
 */
using System;
using System.Text;
using System.Web;

namespace NorvoBex.GZSCCA
{
    /// <summary>
    /// 客户端
    /// </summary>
    internal class GZSCCACAImp : LANLEDOR.LANLEDORImp
    {
        /// <summary>
        /// Passes all three arguments unchanged to LANLEDORImp, so server-side verification here
        /// behaves exactly as in the base class.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            return base.DataVerifyOnServer(OrgDate, Cer, Ds);
        }

        /// <summary>
        /// Builds the script as one AppendLine per prototype method. Both UseCustomLayOut branches
        /// define the same methods in the same order; the second branch also copies each value it
        /// reads or produces into page elements whose ids begin with the literal text '[PID]'. It
        /// reads HttpContext.Current, so it must run inside an HTTP request, or the property chain
        /// throws NullReferenceException.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            // pwdPage is set in both branches before it is spliced into LoginPwd inside single
            // quotes, so the application path must contain no single quote. TrimEnd('/') stops a
            // doubled slash: an application path of '/' gives '/pages/pwd.htm?...', and '/app'
            // gives '/app/pages/pwd.htm?...'. DateTime.Now.Millisecond adds an id from 0 to 999,
            // so the dialog URL changes between renders.
            string pwdPage = "";
            //弹出对话框    
            if (UseCustomLayOut)
            {
                //初始化证书操作
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () {return this.Login(0);}");
                //登录类型1强制重新登录
                pwdPage = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id=" + DateTime.Now.Millisecond + "&Title=输入口令&Info=请输入设备的用户口令:";
                // Login reopens the device only if GDCA_isLogin(2) is non-zero or type is 1. It
                // finalizes the old session and reads the device type, returning false if the type
                // is negative. It then sets the type and initializes, and finalizes again and
                // returns false if GetError is non-zero. It never calls GDCA_Login, so a true
                // result says nothing about the PIN.
                sb.AppendLine("EpCaObj.prototype.Login = function (type) {if($$('GDCACom').GDCA_isLogin(2)!=0 || type==1){$$('GDCACom').GDCA_Finalize();var KeyType=$$('GDCACom').GDCA_GetDevicType();if(KeyType<0){ThrowEx('请检查锁是否插好!');return false}var ret=$$('GDCACom').GDCA_SetDeviceType(KeyType);ret=$$('GDCACom').GDCA_Initialize();if($$('GDCACom').GetError()!=0){$$('GDCACom').GDCA_Finalize();return false}}return true;}");
                // LoginPwd runs the same sequence as Login, then shows the pwdPage modal dialog
                // and passes the entered PIN to GDCA_Login(2, pin). A zero result returns true;
                // any other result finalizes the device and reports a wrong password. When type is
                // 0 and GDCA_isLogin(2) returns 0, it returns true at once with no prompt.
                sb.AppendLine("EpCaObj.prototype.LoginPwd = function (type) {if($$('GDCACom').GDCA_isLogin(2)!=0 || type==1){$$('GDCACom').GDCA_Finalize();var KeyType=$$('GDCACom').GDCA_GetDevicType();if(KeyType<0){ThrowEx('请检查锁是否插好!');return false}var ret=$$('GDCACom').GDCA_SetDeviceType(KeyType);ret=$$('GDCACom').GDCA_Initialize();if($$('GDCACom').GetError()!=0){$$('GDCACom').GDCA_Finalize();return false} var pin=window.showModalDialog('" + pwdPage + "', null, 'dialogHeight:50px;dialogWidth:100px;edge:raised;center:Yes;help:No;unadorned:no;status:no;resizable:no;center:yes');if($$('GDCACom').GDCA_Login(2,pin)==0)return true;else{$$('GDCACom').GDCA_Finalize();ThrowEx('密码错误!');return false;} }return true;}");
                //读取证书序列号
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ return $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), 3); }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                //读取证书主题
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ return $$('GDCACom').GDCA_GetInfoByOID($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), 1,'2.5.4.3',0); }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                //读取证书公钥
                sb.AppendLine("EpCaObj.prototype.SignCert = function () { try{ return $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7);}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                //读取加密证书公钥
                sb.AppendLine("EpCaObj.prototype.EncCert = function () { try{ return $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8);}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                //读取锁的唯一标识符
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{return $$('Ax').GetKeyID();}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                //读取证书机构密钥标识符 证书使用者密钥标识符
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ return $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 8);}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                //读取证书签章信息
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ return $$('Ax').GetSignImage(3);}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                //读取证书有效期
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var endTime = $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 6).substring(14, 23);return endTime.substring(0, 5) + '-' + endTime.substring(5, 7) + '-' + endTime.substring(7);}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

                //数字签名方法
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {this.LoginPwd(0); try{ return  $$('GDCACom').GDCA_Pkcs7Sign('LAB_USERCERT_SIG', 4, $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), $$('GDCACom').GDCA_Base64Encode(OrgData));}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                //验证解密签名方法
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {this.LoginPwd(0); try{ return ($$('GDCACom').GDCA_Base64Decode($$('GDCACom').GDCA_Pkcs7Verify(SingCerInfo, SinInfo)) == OrgData);}catch(ex) { ThrowEx('验证签名失败！');}}");
                //文件签名方法
                sb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {this.LoginPwd(0); try{return this.SignData($$('iWebOA').HashFile(FilePath));}catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                //文件验签方法
                sb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {this.LoginPwd(0); try{ return ($$('GDCACom').GDCA_Base64Decode($$('GDCACom').GDCA_Pkcs7Verify(SingCerInfo, SinInfo)) == $$('iWebOA').HashFile(FilePath)); }catch(ex){ThrowEx('文件验签出现异常!');}}");
                //数据加密方法
                sb.AppendLine("EpCaObj.prototype.Encrypt = function(OrgData) {try {this.LoginPwd(0); return $$('GDCACom').GDCA_SealPkcs7Envelope($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 101, $$('GDCACom').GDCA_Base64Encode(OrgData)); } catch (ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
                //数据解密方法
                sb.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData) {try {this.LoginPwd(0); return $$('GDCACom').GDCA_OpenPkcs7Envelope('LAB_USERCERT_ENC', 5, JiaMiData); } catch (ex) { ThrowEx('解密出现异常，请检查锁是否插好!'); }}");
                //获取颁发机构
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () {return 'C=CN S=Guangdong L=Guangzhou O=GDCA Certificate Authority OU=Guangdong Certificate Authority CN=GDCA Guangdong Certificate Authority';}");
                // CheckPin goes to the 'iWebOA' control rather than 'GDCACom' and has no
                // try/catch, so an exception from the control reaches the caller. Bfjg, just
                // above, returns the same fixed issuer text whatever key is inserted.
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {return $$('iWebOA').CheckUserPin(18, pwd, '');}");
                // The custom-layout script writes to no page fields, so callers get each value
                // only through the return value.
                return sb;
            }
            else
            {
                //初始化证书操作
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () {return this.Login(0);}");

                //登录类型1强制重新登录
                pwdPage = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id=" + DateTime.Now.Millisecond + "&Title=输入口令&Info=请输入设备的用户口令:";
                // Login and LoginPwd in this branch are identical to the custom-layout versions
                // above, so any change to the device sequence has to be made in both places.
                sb.AppendLine("EpCaObj.prototype.Login = function (type) {if($$('GDCACom').GDCA_isLogin(2)!=0 || type==1){$$('GDCACom').GDCA_Finalize();var KeyType=$$('GDCACom').GDCA_GetDevicType();if(KeyType<0){ThrowEx('请检查锁是否插好!');return false}var ret=$$('GDCACom').GDCA_SetDeviceType(KeyType);ret=$$('GDCACom').GDCA_Initialize();if($$('GDCACom').GetError()!=0){$$('GDCACom').GDCA_Finalize();return false}}return true;}");
                // SignData, VerifyData, SignFile and VerifyFile call LoginPwd(0) before their try
                // block, while Encrypt and Decrypt call it inside theirs; all of them go on
                // whatever it returns. SignFile signs the string HashFile returns, not the file,
                // and goes through SignData, so LoginPwd runs twice. VerifyFile compares the
                // decoded PKCS#7 content with a fresh HashFile result, and VerifyData compares it
                // with OrgData, both by plain string equality.
                sb.AppendLine("EpCaObj.prototype.LoginPwd = function (type) {if($$('GDCACom').GDCA_isLogin(2)!=0 || type==1){$$('GDCACom').GDCA_Finalize();var KeyType=$$('GDCACom').GDCA_GetDevicType();if(KeyType<0){ThrowEx('请检查锁是否插好!');return false}var ret=$$('GDCACom').GDCA_SetDeviceType(KeyType);ret=$$('GDCACom').GDCA_Initialize();if($$('GDCACom').GetError()!=0){$$('GDCACom').GDCA_Finalize();return false} var pin=window.showModalDialog('" + pwdPage + "', null, 'dialogHeight:50px;dialogWidth:100px;edge:raised;center:Yes;help:No;unadorned:no;status:no;resizable:no;center:yes');if($$('GDCACom').GDCA_Login(2,pin)==0)return true;else{$$('GDCACom').GDCA_Finalize();ThrowEx('密码错误!');return false;} }return true;}");
                //读取证书序列号
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ var rtn = $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), 3); $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                //读取证书主题
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ var rtn = $$('GDCACom').GDCA_GetInfoByOID($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), 1,'2.5.4.3',0); $$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                //读取证书公钥
                sb.AppendLine("EpCaObj.prototype.SignCert = function () { try{ var rtn = $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7);$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                //读取加密证书公钥
                sb.AppendLine("EpCaObj.prototype.EncCert = function () { try{ var rtn = $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8);$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                //读取锁的唯一标识符
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('Ax').GetKeyID();$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                //读取证书机构密钥标识符 证书使用者密钥标识符
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var rtn = $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 8);$$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                //读取证书签章信息
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = $$('Ax').GetSignImage(3);$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                //读取证书有效期
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var endTime = $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 6).substring(14, 23);var rtn = endTime.substring(0, 5) + '-' + endTime.substring(5, 7) + '-' + endTime.substring(7);$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                //数字签名方法
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {this.LoginPwd(0); try{ $$('[PID]OrgData').value=OrgData;var rtn = $$('GDCACom').GDCA_Pkcs7Sign('LAB_USERCERT_SIG', 4, $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), $$('GDCACom').GDCA_Base64Encode(OrgData));$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                //验证解密签名方法
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {this.LoginPwd(0); try{ return ($$('GDCACom').GDCA_Base64Decode($$('GDCACom').GDCA_Pkcs7Verify(SingCerInfo, SinInfo)) == OrgData);}catch(ex) { ThrowEx('验证签名失败！');}}");
                //文件签名方法
                sb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {this.LoginPwd(0); try{return this.SignData($$('iWebOA').HashFile(FilePath));}catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                //文件验签方法
                sb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {this.LoginPwd(0); try{ return ($$('GDCACom').GDCA_Base64Decode($$('GDCACom').GDCA_Pkcs7Verify(SingCerInfo, SinInfo)) == $$('iWebOA').HashFile(FilePath)); }catch(ex){ThrowEx('文件验签出现异常!');}}");
                //数据加密方法
                sb.AppendLine("EpCaObj.prototype.Encrypt = function(OrgData) {try {this.LoginPwd(0); return $$('GDCACom').GDCA_SealPkcs7Envelope($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 101, $$('GDCACom').GDCA_Base64Encode(OrgData)); } catch (ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
                //数据解密方法
                sb.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData) {try {this.LoginPwd(0); return $$('GDCACom').GDCA_OpenPkcs7Envelope('LAB_USERCERT_ENC', 5, JiaMiData); } catch (ex) { ThrowEx('解密出现异常，请检查锁是否插好!'); }}");
                //获取颁发机构
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () {return 'C=CN S=Guangdong L=Guangzhou O=GDCA Certificate Authority OU=Guangdong Certificate Authority CN=GDCA Guangdong Certificate Authority';}");
                // CertYouXiaoQi, above, reads item 6 of the encryption certificate's info, keeps
                // characters 14 to 22, and joins them 5-2-2 with dashes: a slice 'ABCDEFGHI' gives
                // 'ABCDE-FG-HI'. CertSubjectKeyID also reads the encryption certificate, while the
                // serial number and CN come from the signing certificate.
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {return $$('iWebOA').CheckUserPin(18, pwd, '');}");
                // Both branches return the bare script lines; no script tags are added here.
                return sb;
            }
        }

        /// <summary>
        /// Emits two zero-size object tags whose ids 'GDCACom' and 'Ax' are the names the
        /// EpClientJS script looks up with $$. Both outputs must therefore go on the same page, and
        /// these ids must stay in step with the script.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            var sb = new StringBuilder();
            sb.AppendLine("<object classid='clsid:2B1D668B-A0D5-492F-8430-04E663D095FB' height='0' width='0' id='GDCACom'></object>");
            sb.AppendLine("<object classid='clsid:43082EBE-9478-445E-BF83-2727A10738D3' width='0' height='0' id='Ax' ></object>");
            return sb;
        }

        /// <summary>
        /// Returns a new, empty builder on every call.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            return sb;
        }

        /// <summary>
        /// Returns an empty name regardless of state.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// Returns the constant "2" on every call.
        /// </summary>
        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// Returns an empty string; no server certificate is read.
        /// </summary>
        public override string GetServerCer()
        {
            return "";
        }

        /// <summary>
        /// Returns an empty string whatever the arguments. Unlike DataVerifyOnServer, it does not
        /// fall back to the base class.
        /// </summary>
        public override string DataVerifyOnServer2(string OrgDate, string Cer, string Ds)
        {
            return "";
        }

        /// <summary>
        /// Returns an empty string for any data and digest value; nothing is signed.
        /// </summary>
        public override string SignDataOnServer(string strData, short nDigest)
        {
            return "";
        }

        /// <summary>
        /// Returns an empty string for any length, including zero or negative values.
        /// </summary>
        public override string GetRandomData(int length)
        {
            return "";
        }
    }
}
