/*
 * Builds the browser-side pieces of a smart-card certificate integration by overriding JSCAImp
 * members. EpClientJS returns JavaScript that attaches methods to EpCaObj.prototype, and
 * EpClientObj returns zero-sized object tags. Each script method finds a plugin through $$ by id
 * and reads its result back from a property such as CertInfo, B64Signature or B64SessionKey. The
 * page needs the object tags for the ids the script uses, and the methods share the ReadInfo
 * object's CertType and SelCertAlways settings, so one call's settings can carry over into the
 * next. The remaining overrides return fixed values.
 */
using System.Text;
namespace NorvoBex.QUAVILIN
{
    /// <summary>
    /// Subclass of JSCAImp whose overrides change only the client script, the object markup and a
    /// few fixed answers.
    /// </summary>
    class QUAVILINImp:NorvoBex.JSCA.JSCAImp
    {
        #region  自定义函数

        /// <summary>
        /// Fixed type code for this implementation; the shown code does not explain what 99
        /// selects.
        /// </summary>
        public override int CAType()
        {
            return 99;
        }

        /// <summary>
        /// Both branches emit the same set of prototype methods. With UseCustomLayOut false, most
        /// getters also copy their result into an input whose id contains the literal token [PID].
        /// SignData also copies its input there.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder js = new StringBuilder();

            // In this branch every method only returns its value, so the page needs no [PID]
            // inputs.
            if (UseCustomLayOut)
            {
                js.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ $$('ReadInfo').Debug_ = 0;return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");

                // CertType is set before gtGetCertInfo because ReadInfo is shared and keeps
                // whatever the previous call left there.
                js.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('ReadInfo').CertType = 1;$$('ReadInfo').gtGetCertInfo(7);return $$('ReadInfo').CertInfo; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");

                // Picks the subject name by marker. For "CN=x, O=Foo, OU=Bar,
                // OID.2.5.4.45=entCert2" it takes the text between the last "O=" and the last ",
                // OU=", giving "Foo". Without either marker it returns the third '@'-separated
                // field.
                js.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ $$('ReadInfo').CertType = 1;$$('ReadInfo').gtGetCertInfo(1);var fname = $$('ReadInfo').CertInfo; if(fname.lastIndexOf('OID.2.5.4.45=entCert2') > 0){ return fname.substring(fname.lastIndexOf('O=') + 2, fname.lastIndexOf(', OU='));} else if (fname.lastIndexOf('OID.2.5.4.45=userCert2') > 0){ return fname.substring(fname.lastIndexOf('G=') + 2, fname.lastIndexOf(', CN=')); }else { return fname.split('@')[2]; }}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

                js.AppendLine("EpCaObj.prototype.SignCert = function () {try{ $$('ReadInfo').CertType = 1; $$('ReadInfo').gtGetCertInfo(8);return $$('ReadInfo').CertInfo; }catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");

                // Sets SelCertAlways and CertType 0 on ReadInfo, and both stay set for later
                // ReadInfo calls.
                js.AppendLine("EpCaObj.prototype.EncCert = function () {try{ $$('ReadInfo').SelCertAlways = 1;$$('ReadInfo').CertType = 0;$$('ReadInfo').gtGetCertInfo(8);return $$('ReadInfo').CertInfo;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");

                js.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ return $$('pExt').WebGetKeySn();}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

                js.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('ReadInfo').CertType = 0;$$('ReadInfo').gtGetCertSubjectIdentifier();return $$('ReadInfo').CertInfo;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

                // Passes -1 so ReadSealInfo collects every seal rather than one index.
                js.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ return ReadSealInfo(-1);}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");

                // Does not set CertType, so it reads with the last value left on ReadInfo. It
                // keeps the text before the first space, and returns "" when there is no space,
                // because substring(0,-1) is treated as substring(0,0).
                js.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ $$('ReadInfo').gtGetCertInfo(5);var dt = $$('ReadInfo').CertInfo; return dt.substring(0,dt.indexOf(' '));}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

                js.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('JSAx').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");

                // gtPKCS1 signals success with 0. Any other code yields an empty string instead of
                // an exception.
                js.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('JSsign').Debug_ = 0;var b = $$('JSsign').gtPKCS1(OrgData, 1);if (b == 0) {return $$('JSsign').B64Signature;}else {return '';}}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

                // Returns true only when gtVerifySignatrue returns 0. Only an exception thrown by
                // the plugin reaches ThrowEx.
                js.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{$$('JSverify').Debug_ = 0; return ($$('JSverify').gtVerifySignatrue(OrgData, SingCerInfo, SinInfo, 1) == 0);}catch(ex){ThrowEx('数据验签出现异常!');}}");

                // The input and the result pass through the same B64SessionKey property, so it
                // must be written before gtEncryptSessionKey runs.
                js.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{$$('JsEnDecrypt').Debug_ = 0; $$('JsEnDecrypt').B64SessionKey = OrgData;if ($$('JsEnDecrypt').gtEncryptSessionKey() == 0) {return $$('JsEnDecrypt').B64SessionKey;}else {ThrowEx('加密失败！');}}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");

                // A nonzero plugin code is thrown as the Error's second argument, which the catch
                // reads as ex.description and appends to the message.
                js.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{$$('JsEnDecrypt').Debug_=0;$$('JsEnDecrypt').B64SessionKey=JiaMiData;var rtn=$$('JsEnDecrypt').gtDecryptSessionKey();if(rtn==0){return $$('JsEnDecrypt').B64SessionKey}else{throw(new Error(-1,rtn));}}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");

                // Returns a constant issuer string without touching the device.
                js.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'CN = JSCA_CA OU = JSCA O = 江苏省电子商务证书认证中心有限责任公司 C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");

                // Has no try, so plugin errors reach the caller. For entCert2 subjects it takes
                // the text after "OID.2.5.4.1=" (12 characters) up to the next comma. Otherwise
                // the first temp is overwritten and the text after "OID.2.5.4.1111=" (15
                // characters) is used instead. With no following comma the result is "".
                js.AppendLine("EpCaObj.prototype.ClientOrganizationID = function () { $$('ReadInfo').Debug_ = 0; $$('ReadInfo').CertType = 1; $$('ReadInfo').gtGetCertInfo(1); var frame = $$('ReadInfo').CertInfo; var start = frame.indexOf('entCert2'); var temp; var code;if(start > 0){ start = frame.indexOf(\"OID.2.5.4.1=\"); temp = frame.substring(start + 12, frame.length); code = temp.substring(0, temp.indexOf(\",\"));} else { start = frame.indexOf(\"OID.2.5.4.1=\");temp = frame.substring(start + 12, frame.length);start = frame.indexOf(\"OID.2.5.4.1111=\"); temp = frame.substring(start + 15, frame.length);code = temp.substring(0, temp.indexOf(\",\")); } return code;}");

                // Runs only when LoadSignature(true) is falsy. xh -1 takes every seal, while any
                // other value takes only that zero-based index. Each entry is
                // "n-SignName@@@image|||", where the image loses its first 65 characters, is
                // decoded with the seal's SerialNumber and is re-encoded. Two seals A and B give
                // "1-A@@@img1|||2-B@@@img2". The trailing "|||" is dropped, and a result of 10
                // characters or fewer becomes "".
                js.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");

                // Delegates to the iWebOA plugin with the fixed first argument 29 and an empty
                // third argument.
                js.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(29, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            }
            else
            {
                js.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ $$('ReadInfo').Debug_ = 0;return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");

                // Same read as the custom-layout version, plus a copy into the [PID]SN input.
                js.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('ReadInfo').CertType = 1;$$('ReadInfo').gtGetCertInfo(7);var rtn = $$('ReadInfo').CertInfo; $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");

                // rtn is declared with var in each branch, and function scoping makes it visible
                // at the copy into [PID]CN.
                js.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ $$('ReadInfo').CertType = 1;$$('ReadInfo').gtGetCertInfo(1);var fname = $$('ReadInfo').CertInfo; if(fname.lastIndexOf('OID.2.5.4.45=entCert2') > 0){ var rtn=fname.substring(fname.lastIndexOf('O=') + 2, fname.lastIndexOf(', OU='));} else if (fname.lastIndexOf('OID.2.5.4.45=userCert2') > 0){ var rtn = fname.substring(fname.lastIndexOf('G=') + 2, fname.lastIndexOf(', CN=')); }else { var rtn = fname.split('@')[2];} $$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

                // Reads the certificate after setting CertType 1 and stores it in [PID]PublicKey.
                js.AppendLine("EpCaObj.prototype.SignCert = function () {try{ $$('ReadInfo').CertType = 1; $$('ReadInfo').gtGetCertInfo(8);var rtn = $$('ReadInfo').CertInfo; $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

                js.AppendLine("EpCaObj.prototype.EncCert = function () {try{ $$('ReadInfo').SelCertAlways = 1;$$('ReadInfo').CertType = 0;$$('ReadInfo').gtGetCertInfo(8);var rtn = $$('ReadInfo').CertInfo; $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");

                js.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var rtn = $$('pExt').WebGetKeySn(); $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

                js.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('ReadInfo').CertType = 0;$$('ReadInfo').gtGetCertSubjectIdentifier();var rtn = $$('ReadInfo').CertInfo; $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

                // The joined seal string, possibly empty, is also stored in [PID]QZ.
                js.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = ReadSealInfo(-1); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");

                js.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ $$('ReadInfo').gtGetCertInfo(5);var dt = $$('ReadInfo').CertInfo; var rtn=dt.substring(0,dt.indexOf(' ')); $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

                js.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('JSAx').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");

                // Unlike the custom-layout version, this one does not reset Debug_. It writes
                // OrgData to [PID]OrgData before signing, and writes an empty string to [PID]DS on
                // failure.
                js.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; var b = $$('JSsign').gtPKCS1(OrgData, 1); var rtn=''; if (b == 0) { rtn=$$('JSsign').B64Signature; $$('[PID]DS').value=rtn; return rtn; }else {$$('[PID]DS').value=rtn; return rtn;}}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

                js.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{$$('JSverify').Debug_ = 0; return ($$('JSverify').gtVerifySignatrue(OrgData, SingCerInfo, SinInfo, 1) == 0);}catch(ex){ThrowEx('数据验签出现异常!');}}");

                js.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{$$('JsEnDecrypt').Debug_ = 0; $$('JsEnDecrypt').B64SessionKey = OrgData;if ($$('JsEnDecrypt').gtEncryptSessionKey() == 0) {return $$('JsEnDecrypt').B64SessionKey;}else {ThrowEx('加密失败！');}}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");

                js.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{$$('JsEnDecrypt').Debug_=0;$$('JsEnDecrypt').B64SessionKey=JiaMiData;var rtn=$$('JsEnDecrypt').gtDecryptSessionKey();if(rtn==0){return $$('JsEnDecrypt').B64SessionKey}else{throw(new Error(-1,rtn));}}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");

                js.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'CN = JSCA_CA OU = JSCA O = 江苏省电子商务证书认证中心有限责任公司 C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");

                js.AppendLine("EpCaObj.prototype.ClientOrganizationID = function () { $$('ReadInfo').Debug_ = 0; $$('ReadInfo').CertType = 1; $$('ReadInfo').gtGetCertInfo(1); var frame = $$('ReadInfo').CertInfo; var start = frame.indexOf('entCert2'); var temp; var code;if(start > 0){ start = frame.indexOf(\"OID.2.5.4.1=\"); temp = frame.substring(start + 12, frame.length); code = temp.substring(0, temp.indexOf(\",\"));} else { start = frame.indexOf(\"OID.2.5.4.1=\");temp = frame.substring(start + 12, frame.length);start = frame.indexOf(\"OID.2.5.4.1111=\"); temp = frame.substring(start + 15, frame.length);code = temp.substring(0, temp.indexOf(\",\")); } return code;}");

                // Identical to the custom-layout ReadSealInfo. Both QianZhangInfo variants depend
                // on this global function being emitted in the same script.
                js.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");

                js.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(29, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            }

            // The caller receives the builder unclosed and can append further script to it.
            return js;
        }

        /// <summary>
        /// Each tag's id is the name the generated script passes to $$, so an id changed here must
        /// also be changed in EpClientJS.
        /// </summary>
        public override StringBuilder EpClientObj()
        {

            StringBuilder r = new StringBuilder();
            r.AppendLine("<object classid='clsid:13BAEB81-CE23-40EE-911A-04550079D820' height='0' width='0' id='JSsign' ></object>");

            r.AppendLine("<object classid='clsid:DB61A0CF-C62F-454F-AA74-9235C8A08EDB' height='0' width='0' id='JSverify' ></object>");

            r.AppendLine("<object classid='clsid:F11BC838-0D56-47F4-8984-99325F03B6BB' height='0' width='0' id='JsEnDecrypt' ></object>");

            r.AppendLine("<object classid='clsid:5CFC9864-E612-41D0-B564-F7872562F5D7' height='0' width='0' id='ReadInfo' ></object>");

            r.AppendLine("<object classid='clsid:E5C44C76-610A-4C1F-9083-6CE933E3DC1D' width='0' height='0' id='pObj' ></object>");

            r.AppendLine("<object classid='clsid:C044E18E-417C-441C-8156-91D9F5544E02' width='0' height='0' id='pExt'></object>");

            return r;
        }
        /// <summary>
        /// An empty name is returned for this implementation.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }
        /// <summary>
        /// Returned as the string "2", not a number.
        /// </summary>
        public override string ZhengShuType()
        {
            return "2";
        }
        #endregion
        /// <summary>
        /// Returns 2 for any strPwd without calling a device. The script's CheckPin is what goes to
        /// the plugin.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            return 2;
        }
        /// <summary>
        /// Builds a new dictionary on each call. It holds three fixed Base64 entries whose Chinese
        /// keys label original data, public key and signature value.
        /// </summary>
        public override System.Collections.Generic.Dictionary<string, string> T_SignInfo()
        {
            var dic = new System.Collections.Generic.Dictionary<string, string>();
            // Dictionary.Add throws on a repeated key, so each label may appear only once.
            dic.Add("数据原文", "MQ==");
            dic.Add("数据公钥", "MIID6DCCA1GgAwIBAgIIIBcGIAMRU5MwDQYJKoZIhvcNAQEFBQAwgY4xDTALBgNVBAYeBABDAE4xDzANBgNVBAgeBmxfgs93ATEPMA0GA1UEBx4GU1dOrF4CMS8wLQYDVQQKHiZsX4LPdwF1NVtQVUZSoYvBTmaLpIvBTi1fw2cJllCNI077UWxT");
            dic.Add("数据签名值", "q40qC0lJL+0H+bmadGANio8T+wl6hTL4qj2E9HtOk0u4+6dCep1C7AnFrFgyyjJKEO2oeKW4ndogtXH6WHsEznhwR4b08YFhU9IQON0KK7ctVY+1DuSknpCyM0DF2wDyEZYNlFzihdCM24mG95rKlGStX5Xazr27o+rSd9vUYyA=");
            return dic;
        }
    }
}
