/*
 * Supplies the certificate settings and browser-side script for one certificate type by overriding
 * members of TELTAVOImp. The issuer string comes from configuration or a built-in default. It is
 * GB2312-encoded, base64-encoded and embedded in generated JavaScript as an issuer filter. That
 * script fills the globals SignCer and EncCer through two ActiveX objects, and EpClientObj emits
 * their markup with matching ids, so the page needs both outputs. The generated EpCaObj methods
 * then read certificate fields, sign, verify, encrypt and decrypt, writing results into page
 * fields named with the [PID] token.
 */
using System;
using System.Configuration;
using System.Text;

namespace NorvoBex.CYNOLIX
{
    /// <summary>
    /// Contains only overrides; everything else comes from TELTAVOImp.
    /// </summary>
    class CYNOLIXImp : NorvoBex.TELTAVO.TELTAVOImp
    {
        /// <summary>
        /// 证书类型编码
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            return 259;
        }

        /// <summary>
        /// 证书颁发者信息
        /// </summary>
        /// <returns></returns>
        public override string GetIssuer()
        {
            // A missing key gives null and an empty value gives ""; both fall back to the built-in
            // issuer, so configuration can replace the default but never clear it.
            string Issuer = ConfigurationManager.AppSettings["CYNOLIXIssuer"];
            if (string.IsNullOrEmpty(Issuer))
            {
                Issuer = "C = CN, S = 江苏, L = 南京, O = 江苏省电子政务数字证书, CN = 江苏省电子政务证书认证中心";
            }
            return Issuer;
        }

        /// <summary>
        /// Emits one script function per line; EpCaObj, ThrowEx and $$ are used but not defined
        /// here, so they must already exist on the page.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            string Issuer = GetIssuer();
            // Base64 text contains no quote characters, so the Chinese issuer cannot break the
            // single-quoted script literals it is spliced into.
            byte[] bArr = Encoding.GetEncoding("GB2312").GetBytes(Issuer);
            string str = Convert.ToBase64String(bArr, 0, bArr.Length);
            // Globals shared by every generated function; SignCer stays null until InitSignCer
            // runs, so any method using it throws into its catch until InitClientCert has been
            // called.
            sb.AppendLine(@"var SignCer=null; var EncCer=null;var Encrycrtx='';");
            // Base64 decoder used by Decrypt; input whose length is not a multiple of 4, or that
            // has characters outside the alphabet, yields ''. Each 4-character group gives up to 3
            // characters and '=' (index 64) drops the last ones, so an 8-character input ending in
            // '==' yields 4 characters.
            sb.AppendLine(@"function decode64(input){var keyStr=""ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/="";var output="""";var chr1,chr2,chr3="""";var enc1,enc2,enc3,enc4="""";var i=0;if(input.length%4!=0){return'';}var base64test=/[^A-Za-z0-9\+\/\=]/g;if(base64test.exec(input)){return'';}do{enc1=keyStr.indexOf(input.charAt(i++));enc2=keyStr.indexOf(input.charAt(i++));enc3=keyStr.indexOf(input.charAt(i++));enc4=keyStr.indexOf(input.charAt(i++));chr1=(enc1<<2)|(enc2>>4);chr2=((enc2&15)<<4)|(enc3>>2);chr3=((enc3&3)<<6)|enc4;output=output+String.fromCharCode(chr1);if(enc3!=64){output+=String.fromCharCode(chr2);}if(enc4!=64){output+=String.fromCharCode(chr3);}chr1=chr2=chr3='';enc1=enc2=enc3=enc4='';}while(i<input.length);return output;}");
            // Filters by issuer substring and key usage 0x20; a Load result of 1 takes the first
            // match silently, and any other result opens the selection dialog.
            sb.AppendLine(@"function InitSignCer(){ try{$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll';$$('CertificateCollectionX').CryptoInterface = 3;$$('CertificateCollectionX').Quiet = 1; $$('CertificateCollectionX').CF_KeyUsage = 0x20; $$('CertificateCollectionX').CF_Issuer_Contains = '" + str + @"';var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);}else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}}catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
            // Same as the signing loader except for key usage 0x10 and the target EncCer.
            sb.AppendLine(@"function InitEncCer(){try{ $$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll';$$('CertificateCollectionX').CryptoInterface = 3;$$('CertificateCollectionX').Quiet = 1; $$('CertificateCollectionX').CF_KeyUsage = 0x10; $$('CertificateCollectionX').CF_Issuer_Contains = '" + str + @"';var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);}else{ EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");
            // Success depends only on SignCer; a missing encryption certificate still returns
            // true.
            sb.AppendLine(@"EpCaObj.prototype.InitClientCert = function (){try{InitSignCer();InitEncCer();if (SignCer) return true; else return false; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            sb.AppendLine(@"EpCaObj.prototype.ClientSignCertSN = function (){try{  var rtn = SignCer.SerialNumber;$$('[PID]SN').value=rtn;return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // Strips a trailing counter in ASCII or full-width parentheses with an optional _n
            // suffix, e.g. "Name(2)_1" becomes "Name".
            sb.AppendLine(@"EpCaObj.prototype.ClientSignCertCN = function () { try { var rtn = SignCer.FriendlyName; rtn = rtn.replace(/(.+)(\(\d+\))(_\d+)?/g, '$1'); rtn = rtn.replace(/(.+)(\（\d+\）)(_\d+)?/g, '$1'); $$('[PID]CN').value = rtn; return rtn;} catch (ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine(@"EpCaObj.prototype.SignCert = function () {try{  var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            sb.AppendLine(@"EpCaObj.prototype.EncCert = function () {try{  var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine(@"EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('DeviceAx').Alvorio_GetDevSN(0);$$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            // Reads the key identifier from the encryption certificate, not the signing one.
            sb.AppendLine(@"EpCaObj.prototype.CertSubjectKeyID = function () {try{var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine(@"EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine(@"EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var rtn = ''; $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            // The original text is written to the page before signing, so it stays there even if
            // signing throws.
            sb.AppendLine(@"EpCaObj.prototype.SignData = function (OrgData) {try{$$('[PID]OrgData').value = OrgData; var rtn = SignCer.PKCS1String(OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // An empty certificate or signature returns false without touching the control;
            // otherwise a PKCS1Verify result of 0 counts as valid.
            sb.AppendLine(@"EpCaObj.prototype.VerifyData = function (OrgData,SingCerInfo,SinInfo) {try{if(SingCerInfo==''||SinInfo=='') return false; return $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo).PKCS1Verify(SinInfo,OrgData)==0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
            sb.AppendLine(@"EpCaObj.prototype.Encrypt = function (OrgData) {try{ return EncCer.EnvSeal(OrgData); }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            // Reloads the encryption certificate on every call; a non-empty EnvOpen result is
            // passed through decode64, an empty one is returned as ''.
            sb.AppendLine(@"EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ if(JiaMiData=='') return '';var rtn = '';InitEncCer();rtn = EncCer.EnvOpen(JiaMiData); if(rtn!=''){rtn = decode64(rtn); return rtn;}return rtn;}catch(ex){ThrowEx('解密过程出现异常');}}");
            sb.AppendLine(@"EpCaObj.prototype.CheckPin = function(pwd){  try{ return $$('iWebOA').CheckUserPin(28,pwd,''); }catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            sb.AppendLine(@"EpCaObj.prototype.Bfjg = function () { try{ return SignCer.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            return sb;
        }


        /// <summary>
        /// 客户端JS控件组件对象描述
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // Zero-size objects; the ids CertificateCollectionX and DeviceAx must match the names
            // the generated script looks up.
            sb.AppendLine(@"<object classid='clsid:68210AC9-5DD1-45E1-AAC8-631FCB55456F' width='0' height='0' id='CertificateCollectionX'></object>");
            sb.AppendLine(@"<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");
            return sb;
        }

        /// <summary>
        /// The empty builder means this type adds no script to that output.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        /// <summary>
        /// 客户端IE控件组件AXD文件名
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// 证书类型
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            // Returned as text and separate from the numeric code given by CAType.
            return "2";
        }
    }
}
