/*
 * Supplies the CA-specific pieces that the JSCAImp base works with: a fixed type code, a
 * certificate type string, a fixed PIN-check result, and the browser-side markup and script for
 * the card-reader controls. EpClientObj emits hidden ActiveX object tags with ids such as
 * ReadInfo, JSsign, JSverify, JsEnDecrypt and JSAx. EpClientJS emits JavaScript that adds methods
 * to EpCaObj.prototype, and each method finds one of those controls by id through $$ and calls it.
 * Every generated method wraps its call in try/catch and reports failures through ThrowEx with a
 * message for the user. The base flag UseCustomLayOut chooses between two variants of that script.
 */
using System.Text;
using NorvoBex.JSCA;
namespace NorvoBex.JSCQCA
{
    /// <summary>
    /// 江苏常青CA
    /// </summary>
    class JSCQCAImp :JSCAImp
    {
        /// <summary>
        /// Returns the constant 73 whatever the instance state.
        /// </summary>
        public override int CAType()
        {
            return 73;
        }


        /// <summary>
        /// Both branches define the same prototype methods in the same order. The non-custom branch
        /// also copies each read result into a page element whose id is the literal '[PID]'
        /// followed by a suffix, then returns it.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder jsCode = new StringBuilder();
            if (base.UseCustomLayOut)
            {
                // Touching Debug_ is enough to probe the control: if ReadInfo is absent or not
                // scriptable the access throws and the catch reports it, so true only means the
                // control answered.
                jsCode.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ $$('ReadInfo').Debug_ = 0;return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                // ReadInfo is one shared control, so each method sets CertType itself before
                // gtGetCertInfo rather than relying on an earlier call: 1 on the
                // signing-certificate reads, 0 on the encryption-certificate and key-identifier
                // reads.
                jsCode.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('ReadInfo').CertType = 1;$$('ReadInfo').gtGetCertInfo(7);return $$('ReadInfo').CertInfo; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                // Example: 'O=Foo, OU=Dept, OID.2.5.4.45=entCert2' gives lastIndexOf('O=') 0 and
                // lastIndexOf(', OU=') 6, so substring(2,6) is 'Foo'. The '> 0' test ignores a
                // marker at index 0. Strings with neither marker fall back to the third '@' field,
                // e.g. 'a@b@Name' gives 'Name'.
                jsCode.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ $$('ReadInfo').CertType = 1;$$('ReadInfo').gtGetCertInfo(1);var fname = $$('ReadInfo').CertInfo; if(fname.lastIndexOf('OID.2.5.4.45=entCert2') > 0){ return fname.substring(fname.lastIndexOf('O=') + 2, fname.lastIndexOf(', OU='));} else if (fname.lastIndexOf('OID.2.5.4.45=userCert2') > 0){ return fname.substring(fname.lastIndexOf('G=') + 2, fname.lastIndexOf(', CN=')); }else { return fname.split('@')[2]; }}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                jsCode.AppendLine("EpCaObj.prototype.SignCert = function () {try{ $$('ReadInfo').CertType = 1; $$('ReadInfo').gtGetCertInfo(8);return $$('ReadInfo').CertInfo; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                jsCode.AppendLine("EpCaObj.prototype.EncCert = function () {try{ $$('ReadInfo').SelCertAlways = 1;$$('ReadInfo').CertType = 0;$$('ReadInfo').gtGetCertInfo(8);return $$('ReadInfo').CertInfo;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                jsCode.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ return $$('JSKeySerial').gtKeySerial();}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                jsCode.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('ReadInfo').CertType = 0;$$('ReadInfo').gtGetCertSubjectIdentifier();return $$('ReadInfo').CertInfo;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                jsCode.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ return $$('JSAx').ReadSealInfo();}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                jsCode.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('JSAx').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // No CertType is set here, so the read uses whatever type the previous ReadInfo
                // call left. The text before the first space is kept, so 'D T' gives 'D'; with no
                // space, indexOf is -1 and substring(0,-1) yields an empty string.
                jsCode.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ $$('ReadInfo').gtGetCertInfo(5);var dt = $$('ReadInfo').CertInfo; return dt.substring(0,dt.indexOf(' '));}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // gtPKCS1 mode 1 signs the given string and mode 2 (SignFile) signs a file path. A
                // non-zero code returns '' instead of throwing, so callers must test for an empty
                // result.
                jsCode.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ var b = $$('JSsign').gtPKCS1(OrgData, 1);if (b == 0) {return $$('JSsign').B64Signature;}else {return '';}}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                // gtVerifySignatrue uses the same mode numbers, and only a return of 0 counts as a
                // valid signature.
                jsCode.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{$$('JSverify').Debug_ = 0; return ($$('JSverify').gtVerifySignatrue(OrgData, SingCerInfo, SinInfo, 1) == 0);}catch(ex){ThrowEx('数据验签出现异常!');}}");
                jsCode.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ var b = $$('JSsign').gtPKCS1(FilePath, 2);if (b == 0) {return $$('JSsign').B64Signature;}else {return '';}}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                jsCode.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {try{$$('JSverify').Debug_ = 0; return ($$('JSverify').gtVerifySignatrue(FilePath, SingCerInfo, SinInfo, 2) == 0);}catch(ex){ThrowEx('文件验签出现异常!');}}");
                // The same B64SessionKey property carries the input in and the result out, so it
                // must be written before gtEncryptSessionKey and read only after it returns 0.
                jsCode.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{$$('JsEnDecrypt').Debug_ = 0; $$('JsEnDecrypt').B64SessionKey = OrgData;if ($$('JsEnDecrypt').gtEncryptSessionKey() == 0) {return $$('JsEnDecrypt').B64SessionKey;}else {ThrowEx('加密失败！');}}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                // In IE's JScript, new Error(number, description) sets description, so a non-zero
                // return code rtn ends up in the message passed to ThrowEx.
                jsCode.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{$$('JsEnDecrypt').Debug_=0;$$('JsEnDecrypt').B64SessionKey=JiaMiData;var rtn=$$('JsEnDecrypt').gtDecryptSessionKey();if(rtn==0){return $$('JsEnDecrypt').B64SessionKey}else{throw(new Error(-1,rtn));}}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                // The issuer text is a fixed literal and is not read from the key.
                jsCode.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'CN = JSCA_CA OU = JSCA O = 江苏省电子商务证书认证中心有限责任公司 C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                // Passes the constant 17 and an empty third argument to CheckUserPin as written,
                // and returns its result unchanged.
                jsCode.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(17, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            }
            else
            {
                jsCode.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ $$('ReadInfo').Debug_ = 0;return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                // Same read as the custom branch, but the serial is also stored in the [PID]SN
                // element before it is returned.
                jsCode.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('ReadInfo').CertType = 1;$$('ReadInfo').gtGetCertInfo(7);var rtn = $$('ReadInfo').CertInfo;$$('[PID]SN').value = rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                // rtn is declared with var in each branch. JavaScript hoists var to function
                // scope, so the assignment to [PID]CN after the if/else sees whichever branch ran.
                jsCode.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ $$('ReadInfo').CertType = 1;$$('ReadInfo').gtGetCertInfo(1);var fname = $$('ReadInfo').CertInfo; if(fname.lastIndexOf('OID.2.5.4.45=entCert2') > 0){ var rtn=fname.substring(fname.lastIndexOf('O=') + 2, fname.lastIndexOf(', OU='));} else if (fname.lastIndexOf('OID.2.5.4.45=userCert2') > 0){ var rtn = fname.substring(fname.lastIndexOf('G=') + 2, fname.lastIndexOf(', CN=')); }else { var rtn = fname.split('@')[2];} $$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                jsCode.AppendLine("EpCaObj.prototype.SignCert = function () {try{ $$('ReadInfo').CertType = 1; $$('ReadInfo').gtGetCertInfo(8);var rtn = $$('ReadInfo').CertInfo;$$('[PID]PublicKey').value=rtn;return rtn;  }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                jsCode.AppendLine("EpCaObj.prototype.EncCert = function () {try{ $$('ReadInfo').SelCertAlways = 1;$$('ReadInfo').CertType = 0;$$('ReadInfo').gtGetCertInfo(8);var rtn = $$('ReadInfo').CertInfo; $$('[PID]EPublicKey').value=rtn; return rtn ; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                jsCode.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('JSKeySerial').gtKeySerial(); $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                jsCode.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('ReadInfo').CertType = 0;$$('ReadInfo').gtGetCertSubjectIdentifier();var rtn = $$('ReadInfo').CertInfo;$$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                jsCode.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = $$('JSAx').ReadSealInfo();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                // In both branches, ReadQianZhangInfo and the methods after it do not copy results
                // into page elements, except SignData.
                jsCode.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('JSAx').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                jsCode.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ $$('ReadInfo').gtGetCertInfo(5);var dt = $$('ReadInfo').CertInfo; var rtn = dt.substring(0,dt.indexOf(' '));$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // The input goes into [PID]OrgData before signing, and [PID]DS receives the
                // signature or '' on failure, so both elements are overwritten even when signing
                // fails.
                jsCode.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; var b = $$('JSsign').gtPKCS1(OrgData, 1);var rtn = ''; if (b == 0) {rtn = $$('JSsign').B64Signature;}else {rtn = '';} $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                jsCode.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{$$('JSverify').Debug_ = 0; return ($$('JSverify').gtVerifySignatrue(OrgData, SingCerInfo, SinInfo, 1) == 0);}catch(ex){ThrowEx('数据验签出现异常!');}}");
                jsCode.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ var b = $$('JSsign').gtPKCS1(FilePath, 2);if (b == 0) {return $$('JSsign').B64Signature;}else {return '';}}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                jsCode.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {try{$$('JSverify').Debug_ = 0; return ($$('JSverify').gtVerifySignatrue(FilePath, SingCerInfo, SinInfo, 2) == 0);}catch(ex){ThrowEx('文件验签出现异常!');}}");
                jsCode.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{$$('JsEnDecrypt').Debug_ = 0; $$('JsEnDecrypt').B64SessionKey = OrgData;if ($$('JsEnDecrypt').gtEncryptSessionKey() == 0) {return $$('JsEnDecrypt').B64SessionKey;}else {ThrowEx('加密失败！');}}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                jsCode.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{$$('JsEnDecrypt').Debug_=0;$$('JsEnDecrypt').B64SessionKey=JiaMiData;var rtn=$$('JsEnDecrypt').gtDecryptSessionKey();if(rtn==0){return $$('JsEnDecrypt').B64SessionKey}else{throw(new Error(-1,rtn));}}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                jsCode.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'CN = JSCA_CA OU = JSCA O = 江苏省电子商务证书认证中心有限责任公司 C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                jsCode.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(17, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            }

            // The caller receives the builder, so it can append more script or render it.
            return jsCode;
        }

        /// <summary>
        /// The ids in these tags are the names the generated script passes to $$. Renaming an id
        /// here requires the same change in EpClientJS. Zero width and height keep the controls
        /// invisible.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder script = new StringBuilder();
            script.AppendLine("<object classid='clsid:13BAEB81-CE23-40EE-911A-04550079D820' height='0' width='0' id='JSsign' ></object>");
            script.AppendLine("<object classid='clsid:DB61A0CF-C62F-454F-AA74-9235C8A08EDB' height='0' width='0' id='JSverify' ></object>");
            script.AppendLine("<object classid='clsid:F11BC838-0D56-47F4-8984-99325F03B6BB' height='0' width='0' id='JsEnDecrypt' ></object>");
            script.AppendLine("<object classid='clsid:5CFC9864-E612-41D0-B564-F7872562F5D7' height='0' width='0' id='ReadInfo' ></object>");
            script.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='JSAx' ></object>");
            return script;
        }

        /// <summary>
        /// Returns an empty name as written.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// Returns an empty builder, so this implementation contributes no extra script here.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        /// <summary>
        /// The value is returned as the string "2", not as a number.
        /// </summary>
        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// strPwd is ignored, and the method always returns 2 without checking anything.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            return 2;
        }
    }
}
