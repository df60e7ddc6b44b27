/*
 * Builds the browser side of a certificate security control: a JavaScript block that adds
 * certificate, signing, encryption and PIN methods to EpCaObj.prototype, and the hidden ActiveX
 * object tags that this script drives by id. EpClientJS fills the script with server values: the
 * issuer filter from GetIssuer, a PIN-dialog URL and a license key. EpClientObj emits the
 * CertificateCollectionX, DeCryptOCX and OcxToChen elements that the script looks up through $$.
 * On the page, InitClientCert must run first, because most generated methods read the SignCer and
 * EncCer globals it fills. The other overrides return fixed values for this control type.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Configuration;


namespace NorvoBex.XSBZBDCA
{
    /// <summary>
    /// 前端JS安全控件实现—新拓保证宝数字证书安全控件业务类
    /// </summary>
    internal class JS_XSBZBDCAImp : CommonCA
    {
        /// <summary>
        /// Both entries are empty strings. GetProgID returns this same array instance, not a copy.
        /// </summary>
        private string[] ProgIDS = { "", "" };

        /// <summary>
        /// 返回CA的类型
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            // Fixed type code for this control; it does not depend on configuration or request
            // state.
            return 240;
        }

        /// <summary>
        /// 返回所有CA的ProgID
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// 生成客户端封装JS代码-新拓保证宝数字证书
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            string strPwd = "";
            // The issuer text goes into InitSignCer, InitEncCer and both ReInit functions as the
            // CF_Issuer_Contains filter, so only certificates whose issuer contains it are loaded.
            string strIssuer = GetIssuer();
            if (HttpContext.Current != null)
            {
                // With an ApplicationPath of "/app/" this gives "/app/pages/pwd.htm?id=347". A
                // root path "/" trims to "", giving "/pages/pwd.htm?id=347". The id is the current
                // millisecond (0–999). Without an HTTP context the URL stays empty.
                strPwd = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id=" + System.DateTime.Now.Millisecond.ToString();
            }
            string key = ConfigurationManager.AppSettings["XSBZBDCALicenseKey"];
            // A missing or empty app setting falls back to a fixed literal. Either way, the key is
            // written verbatim into the page script used by DeviceNum and QianZhangInfo.
            if (string.IsNullOrEmpty(key))
            {
                key = "YOUR_XSBZBDCA_LICENSE_KEY";
            }

            // Page-wide state shared by every generated method. SignCer and EncCer hold the loaded
            // certificates, strPin caches the PIN between calls, and tempCertSN remembers the last
            // signing-certificate serial.
            sb.AppendLine("var SignCer=null; var EncCer=null;var strPin='';var tempCertSN='';");
            // Standard Base64 decoder that returns one character per decoded byte. Input whose
            // length is not a multiple of 4, or that contains characters outside the alphabet,
            // yields ''. Example: "TWE=" gives indexes 19,22,4,64, so chr1=(19<<2)|(22>>4)=77 'M'
            // and chr2=(6<<4)|(4>>2)=97 'a'. The '=' (index 64) suppresses the third character, so
            // the result is "Ma".
            sb.AppendLine("function decode64(input){ var keyStr = \"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=\"; var output = ''; var chr1, chr2, chr3 = ''; var enc1, enc2, enc3, enc4 = ''; var i = 0; if (input.length % 4 != 0) { return ''; } var base64test = /[^A-Za-z0-9\\+\\/\\=]/g; if (base64test.exec(input)) { return '';} do { enc1 = keyStr.indexOf(input.charAt(i++)); enc2 = keyStr.indexOf(input.charAt(i++)); enc3 = keyStr.indexOf(input.charAt(i++)); enc4 = keyStr.indexOf(input.charAt(i++)); chr1 = (enc1 << 2) | (enc2 >> 4); chr2 = ((enc2 & 15) << 4) | (enc3 >> 2); chr3 = ((enc3 & 3) << 6) | enc4;  output = output + String.fromCharCode(chr1);  if (enc3 != 64) { output += String.fromCharCode(chr2); } if (enc4 != 64) { output += String.fromCharCode(chr3); } chr1 = chr2 = chr3 = '';enc1 = enc2 = enc3 = enc4 = ''; } while (i < input.length); return output;}");
            // Loads the signing certificate with key-usage filter 0x20. Load returning 1 takes the
            // first match; any other result opens a selection dialog. If nothing loaded, or the
            // chosen issuer lacks the fixed issuer substring, ReInitSignCer retries with a second
            // provider module.
            sb.AppendLine("function InitSignCer(){ try{$$('CertificateCollectionX').CryptoInterface = '3';$$('CertificateCollectionX').ProviderModuleName = 'SKF_APP_XS.dll'; $$('CertificateCollectionX').Quiet = 1; $$('CertificateCollectionX').CF_Issuer_Contains = '" + strIssuer + "';$$('CertificateCollectionX').CF_KeyUsage = 0x20; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);} else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}if(rtn==0||SignCer.Issuer.indexOf('CFCA')<0)ReInitSignCer();}catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
            // Same sequence as InitSignCer, but for the encryption certificate with key-usage
            // filter 0x10. Its fallback is ReInitEncCer.
            sb.AppendLine("function InitEncCer(){ try{ $$('CertificateCollectionX').CryptoInterface = '3';$$('CertificateCollectionX').ProviderModuleName = 'SKF_APP_XS.dll'; $$('CertificateCollectionX').Quiet = 1; $$('CertificateCollectionX').CF_Issuer_Contains = '" + strIssuer + "';$$('CertificateCollectionX').CF_KeyUsage = 0x10; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}if(rtn==0||EncCer.Issuer.indexOf('CFCA')<0)ReInitEncCer();}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");
            // Retry path with a different provider module. It has no issuer check and no try/catch
            // of its own, so errors surface in the caller's catch.
            sb.AppendLine("function ReInitSignCer(){ $$('CertificateCollectionX').ProviderModuleName = 'SCCA_SCCD_GT.dll';$$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3;$$('CertificateCollectionX').CF_KeyUsage = 0x20; $$('CertificateCollectionX').CF_Issuer_Contains = '" + strIssuer + "'; var rtn = $$('CertificateCollectionX').Load();if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);}else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}}");
            sb.AppendLine("function ReInitEncCer(){  $$('CertificateCollectionX').ProviderModuleName = 'SCCA_SCCD_GT.dll';$$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3;$$('CertificateCollectionX').CF_KeyUsage = 0x10; $$('CertificateCollectionX').CF_Issuer_Contains = '" + strIssuer + "'; var rtn = $$('CertificateCollectionX').Load();if(rtn == 1){ EncCer  = $$('CertificateCollectionX').GetAt(0);}else{  EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}}");

            #region 始化客户端证书ActiveX控件
            // Clears the cached PIN whenever the signing-certificate serial differs from the one
            // seen last time. This stops a PIN entered for one certificate from being reused for
            // another. The encryption certificate is loaded after the serial check.
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{  InitSignCer();var rtnSN=SignCer.SerialNumber;if(tempCertSN==''||tempCertSN!=rtnSN) strPin = '';tempCertSN=rtnSN; InitEncCer(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            #endregion

            #region 获取签名证书序列号
            // Reads the already-loaded SignCer. If InitClientCert has not run, SignCer is null and
            // the catch reports the error.
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{  var rtn = SignCer.SerialNumber;$$('[PID]SN').value=rtn;return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            #endregion

            #region 获取签名证书持有者信息
            // The regex strips a trailing "(digits)" and an optional "_digits" from the friendly
            // name. For example, "Name(123)_2" becomes "Name". Names without such a suffix pass
            // through unchanged.
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{var rtn = SignCer.FriendlyName; rtn = rtn.replace(/(.+)(\\(\\d+\\))(_\\d+)?/g,'$1');$$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            #endregion

            #region 获取签名证书
            // Returns the signing certificate content and also stores it in the PublicKey field.
            sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{  var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            #endregion

            #region 获取加密证书
            // Same as SignCert, but for the encryption certificate stored in EncCer.
            sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{  var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            #endregion

            #region 获取设备唯一标识符
            // The license key is registered with OcxToChen before the serial read. A failure in
            // that registration is swallowed by the inner catch, so only the ReadSerial call can
            // trigger the error message.
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var licensekey = '" + key + "';try{$$('OcxToChen').XSAddAboutLicense(licensekey);}catch(e){} var QZInfo =$$('OcxToChen').ReadSerial(4); $$('[PID]DeviceNum').value=QZInfo; return QZInfo;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            #endregion

            #region 获取使用者密钥标识符
            // The key identifier is read from the encryption certificate, not the signing one.
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{  var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            #endregion

            #region 获取有效期
            // The expiry value comes from the signing certificate and is written unchanged into
            // the YXQ field.
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            #endregion

            #region 系统通用签章接口元素扩展信息
            // Repeats the license registration used by DeviceNum, ignoring its failure, then reads
            // the seal information.
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ try{$$('OcxToChen').XSAddAboutLicense('" + key + "');}catch(e){}var rtn = $$('OcxToChen').ReadSealInfo(); $$('[PID]QZ').value=rtn; return rtn; }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            #endregion

            #region 数据签名
            // Prompts for a PIN through the modal dialog only when none is cached. A VerifyUserPin
            // result of 1 clears the cache, alerts and returns ''. An empty signature leads to a
            // check of LastError, where the two listed codes produce password alerts. The DS field
            // is written even when the signature is empty.
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{$$('[PID]OrgData').value=OrgData;var url='" + strPwd + "'; if(strPin==''||strPin == undefined){ strPin=window.showModalDialog(url,null,'dialogHeight=60px;dialogWidth=80px;resizable:yes');} if(strPin!=undefined){var setres = $$('CertificateCollectionX').VerifyUserPin(strPin);if(setres == 1&&strPin!=undefined) {strPin='';alert('密码错误');return '';}}var rtn = SignCer.PKCS1String(OrgData);if(rtn==''){var msg = SignCer.LastError;if(msg==167772184){alert('密码错误!');}if(msg==167772185){alert('密码已锁死!');}} $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名异常，请安装最新版驱动程序后再次进行相关操作!');}}");
            #endregion

            #region 数据验签
            // The verification uses a certificate built from the certificate content passed in,
            // not the signing certificate held in SignCer; an empty argument returns false.
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ if(SingCerInfo==''||SinInfo=='') return false; return $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo).PKCS1Verify(SinInfo, OrgData)== 0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
            #endregion

            #region 加密
            // Calls InitEncCer before sealing, so the encryption certificate is reloaded on every
            // call. No PIN is requested here.
            sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{InitEncCer();return EncCer.EnvSeal(OrgData); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            #endregion

            #region 解密
            // Empty input returns '' before any device access. The PIN flow is the same as in
            // SignData. A successful EnvOpen result is passed through decode64. When EnvOpen
            // returns nothing, LastError alerts are shown and decryption falls back to
            // DeCryptOCX.GetDeCryptSK.
            sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData){try{ if(JiaMiData =='') return '';var rtn = '';InitEncCer();var url='" + strPwd + "'; if(strPin==''||strPin == undefined){ strPin=window.showModalDialog(url,null,'dialogHeight=60px;dialogWidth=80px;resizable:yes');} if(strPin!=undefined){var setres = $$('CertificateCollectionX').VerifyUserPin(strPin);if(setres == 1&&strPin!=undefined) {strPin='';alert('密码错误');return '';}}rtn = EncCer.EnvOpen(JiaMiData); if(rtn){rtn = decode64(rtn); return rtn;}else{var msg = EncCer.LastError;if(msg==167772184){alert('密码错误!');}if(msg==167772185){alert('密码已锁死!');}return $$('DeCryptOCX').GetDeCryptSK(JiaMiData);}} catch(ex){ThrowEx('解密异常，请安装最新版驱动程序后再次进行相关操作！');}}");
            #endregion

            #region 证书颁发者
            // Returns the signing certificate issuer; it writes no form field.
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return SignCer.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            #endregion

            #region 密码检查
            // Return codes: 2 for an empty password (checked before any device call), 1 when
            // VerifyUserPin returns 0, which also caches the PIN for later SignData and Decrypt
            // calls, and 0 otherwise, which clears the cache.
            sb.AppendLine(@"EpCaObj.prototype.CheckPin = function (pwd) { if(pwd==''){return 2;}try{ rtn = $$('CertificateCollectionX').VerifyUserPin(pwd);if(rtn==0){strPin = pwd;return 1;}else{ strPin = '';return 0;}}catch(ex){ThrowEx('密码缓存异常，请安装最新版驱动程序后再次进行相关操作!');}}");
            #endregion

            // The script references EpCaObj, $$ and ThrowEx without defining them, so it must be
            // placed on a page that provides them.
            return sb;
        }

        /// <summary>
        /// 生成客户端的Object对象-新拓保证宝数字证书
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {

            // Zero-size ActiveX hosts whose ids must match the names the script in EpClientJS
            // passes to $$.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<object classid='clsid:68210AC9-5DD1-45E1-AAC8-631FCB554570' width='0' height='0' id='CertificateCollectionX'></object>");
            sb.AppendLine("<object classid='clsid:701E42AC-2274-4703-8CE4-68D74C61315C' height='0' width='0' id='DeCryptOCX'></object>");
            sb.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='OcxToChen'></object>");
            return sb;
        }

        /// <summary>
        /// 生成客户端外部CA-JS库
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            // This control needs no external JavaScript library, so the builder is empty.
            return new StringBuilder();
        }

        /// <summary>
        /// 客户端外部CAAxd文件名称
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            // Empty name: this control uses no .axd handler.
            return "";
        }

        /// <summary>
        /// 根据P10请求证书返回的错误号 如果该证书格式为p7b 返回1  如果该证书格式为证书链 返回2
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            // Per the summary, "2" means the certificate returned for a P10 request is a
            // certificate chain.
            return "2";
        }

        /// <summary>
        /// 取得证书格式  0. base64 pub key 1. p7b 2. 证书链
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            // Per the summary, 1 means the p7b format.
            return 1;
        }

        /// <summary>
        /// Ignores the password and returns 2 for every input.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            return 2;
        }

        /// <summary>
        /// Builds a new dictionary on each call, holding fixed Base64 values for original data, a
        /// certificate and a signature. Callers may change their copy without affecting later
        /// calls.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>()
            {
                { "数据原文", "MQ==" },
                { "数据公钥", "MIIEFzCCAv+gAwIBAgIFEWgpZiAwDQYJKoZIhvcNAQEFBQAwITELMAkGA1UEBhMCQ04xEjAQBgNVBAoTCUNGQ0EgT0NBMTAeFw0xODA0MjQwMjUyMDVaFw0yMzA0MjQwMjUyMDVaMIGCMQswCQYDVQQGEwJjbjESMBAGA1UEChMJQ0ZDQSBPQ0ExMRQwEgYDVQQLEwtzaGFyZXN1bnNtMjEOMAwGA1UECxMFVW5pdHMxOTA3BgNVBAMMMDA0MUBOMTIzNDU2Nzg5MDEyMzQ1Njc4QOa1i+ivleWNleS9jeS6jEAwMDAwMDA0NTCCASIwDQYJKoZIhvcNAQEBBQADggEPADCCAQoCggEBAM0QB2/aEsw+K97XDC2w/qdHw8WoomPP+X3VP1u/GiTaW7FRt12h6Bp0Yg0ans+UDvaAFDCM9CwgOmLMUGiQE6A8TLor4wHEwimfD+Gg/U97ZJ6VIeC4VX01L8tItOOheLvZbgdhbhqwdI+1ikp8HYHNEdHBwrNsSQESQ5BbjUgRSoqAepih31+kQmZ0Lucc7Z65SjKaA4ZE82PW9StVbzhP3/2F3mzeYyPFsmGnpTtODzbUgrN1ssKnO0cYJHF6AQ2eFD0+tfEt0HE0getrXHy5CRZh2Vf7nZHArEWJpSXCtS+AhbUIM9v5kvp+FTkag6GA96jVlFZR0WsKlbm6wQECAwEAAaOB8zCB8DAfBgNVHSMEGDAWgBTR2+mIguXdGo9MqgCMvnzyqxv22TBIBgNVHSAEQTA/MD0GCGCBHIbvKgEBMDEwLwYIKwYBBQUHAgEWI2h0dHA6Ly93d3cuY2ZjYS5jb20uY24vdXMvdXMtMTQuaHRtMDgGA1UdHwQxMC8wLaAroCmGJ2h0dHA6Ly9jcmwuY2ZjYS5jb20uY24vUlNBL2NybDE0NDA3LmNybDALBgNVHQ8EBAMCA8gwHQYDVR0OBBYEFCv6bzLp8FW5vLNdoFS/YhKwcPTAMB0GA1UdJQQWMBQGCCsGAQUFBwMCBggrBgEFBQcDBDANBgkqhkiG9w0BAQUFAAOCAQEAPAsN3eomrLuyfZdF6+DlC0ZZQmPas1HG97lOINzXigTtGDPv3vIBi6/xYu6AJfQBqJ1lu4NwZ8LinjK5qpfWiMAarAFdeNCToRic6j9hNc+qPFDC4YttVsb+Nno19Bj8ifcFx++d7po+HpycXRpN253rpKDYqI/w1Tu10/taaIus5BavFyTWGJwh2e4sXQqg0SYuiSIvo7tT6H2Xs/ZtRD+lmaM/4XUBXXTbtnkrH4WbxhadGqYgvi6lN0dOPf0eA2VIRLNeo9C9WJUuzCFoJZMG9mz70VnAYRQL/zO4+FpdQRiQZrUQ31xb9sFaLPZN2aO4jZ2mEwwtx3Xuwo/tow==" },
                { "数据签名值", "pcD70/Qce0PYaJWtmhosFu0kt3STD8LLeo5Rw8R+Ap59sKYJpDD2Qi0fK0+atrm6Es7G90BrtSUvNT/BfRH0LxxH+J07VdiIFvf4rRbW0+95+saYH2GS2GXqxKmOyBvyT+CBLj+wv4UGfZvuPam3IPbyrNkC0Q683NAu3nQ9rw2fV9EPkQA1v7V4+ebNuozzgUYyGNfTF1p/WjCjVLuKL5634GG2UtdkNrbAvCKDaiehyij7YYA+SzII6b7KrNaRgcsE/OzUCHBgSiXAIydT7hH6LKilaG7hyaOPwMR+l4Wwgtu95SO8SGrBAuk8EtMz50icVnBVNLn/DguW6YnpMw==" }
            };
        }
    }
}
