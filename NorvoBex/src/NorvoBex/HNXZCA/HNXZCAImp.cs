/*
 * Supplies the browser-side code for one certificate device type on top of the BRAREREN
 * implementation. It emits the ActiveX object tags, a generated JavaScript block that attaches
 * certificate, signing, envelope, seal and PIN methods to EpCaObj.prototype, and fixed answers
 * plus sample signature data. EpClientObj creates the objects by id, and EpClientJS's script
 * reaches them through $$ with those same ids, so both outputs must end up in the same page.
 * UseCustomLayOut picks one of two script variants. Both define the same helpers, and the default
 * variant also copies each value it reads into page elements whose ids start with [PID].
 */
using NorvoBex;
using System.Collections.Generic;

namespace NorvoBex.HNXZCA
{
    /// <summary>
    /// Reuses the BRAREREN base and overrides only the device type, the emitted script and controls,
    /// and the sample data.
    /// </summary>
    class HNXZCAImp : BRAREREN.BRARERENImp
    {
        /// <summary>
        /// Identifies this implementation by casting the HNXZCA member of AlvorioCAType.EpCATypes
        /// to int.
        /// </summary>
        public override int CAType()
        {
            return (int)AlvorioCAType.EpCATypes.HNXZCA;
        }
        /// <summary>
        /// Builds the script line by line. Every helper and prototype method lives in a single
        /// string, so a change to shared behaviour has to be made in both branches below.
        /// </summary>
        public override System.Text.StringBuilder EpClientJS()
        {
            System.Text.StringBuilder js= new System.Text.StringBuilder();

			//自定义排版
			if (UseCustomLayOut)
			{
				// These globals are set only through XINANinit. It overwrites a value only when
				// the argument is non-null and non-empty, so a call such as
				// XINANinit('XACA','','') changes ks_provider and leaves ks_alg at 0 and ks_path
				// at its default.
				js.AppendLine("var ks_provider = ''; var ks_path = 'C:\\\\CONT\\\\?'; var ks_hash_alg = 0;var ks_alg = 0;  ");
				js.AppendLine("function XINANinit(p_provider, p_alg, p_path){if(p_provider != null && p_provider != ''){ ks_provider = p_provider;} if(p_alg != null && p_alg != ''){ks_alg = p_alg;}  if(p_path != null && p_path != ''){ks_path = p_path;}}");

				// The helpers select the 'XACA' provider before every device call. If that
				// selection returns nonzero, they alert the device's last error message and return
				// an empty string. An error after the actual call is alerted too, but whatever the
				// call returned is still passed back.
				js.AppendLine("function GetCert(type) { var result ='';var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,''); if(lRet!=0) { alert($$('TCSafeTool').KS_GetLastErrorMsg()); return result;} result = $$('TCSafeTool').KS_GetCert(type); if($$('TCSafeTool').KS_GetLastErrorCode() != 0){alert($$('TCSafeTool').KS_GetLastErrorMsg());} return result; }");
				js.AppendLine("function GetCertInfo(cert, item){ var result = ''; var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,''); if(lRet!=0) { alert($$('TCSafeTool').KS_GetLastErrorMsg()); return result;} result = $$('TCSafeTool').KS_GetCertInfo(cert, item); if($$('TCSafeTool').KS_GetLastErrorCode() != 0){ alert($$('TCSafeTool').KS_GetLastErrorMsg()); } return result;}");
				js.AppendLine("function XASignData(indata, hashAlg){ var result = ''; var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,''); if(lRet!=0) { alert($$('TCSafeTool').KS_GetLastErrorMsg()); return result;} result = $$('TCSafeTool').KS_SignData(indata, hashAlg); if($$('TCSafeTool').KS_GetLastErrorCode() != 0){ alert($$('TCSafeTool').KS_GetLastErrorMsg()); } return result; }");
				// Returns the device's raw verification code rather than a boolean. VerifyData
				// turns it into true only when it equals 0.
				js.AppendLine("function XAVerifySignData(indata, signdata, cert, hashAlg){var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,'');var lRet = $$('TCSafeTool').KS_VerifySignData(indata, signdata, cert, hashAlg); return lRet; }");
				

				// Performs no device check and always reports success. The catch branch is only
				// reached if the try block itself throws.
				js.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
				// The serial-number and subject readers both fetch the type-2 certificate and
				// differ only in the item code passed to GetCertInfo.
				js.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ XINANinit('XACA','',''); var signCert = GetCert(2); return GetCertInfo(signCert, 2);}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
				js.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ XINANinit('XACA','',''); var signCert = GetCert(2); return GetCertInfo(signCert, 15);}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

				js.AppendLine("EpCaObj.prototype.SignCert = function () {try{ XINANinit('XACA','','');return GetCert(2); }catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
				js.AppendLine("EpCaObj.prototype.EncCert = function () {try{ XINANinit('XACA','','');return GetCert(1); }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");

				// Selects the provider directly instead of going through XINANinit, because this
				// call needs no certificate.
				js.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ $$('TCSafeTool').KS_SetProv('XACA', 0,''); return $$('TCSafeTool').KS_GetAllDeviceSerialNumber(); }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

				// Always yields an empty string. No device call is made.
				js.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{return '';  }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

				// Reads the seal through the KG_HADR_FACE object rather than TCSafeTool.
				js.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ return $$('KG_HADR_FACE').ReadSignature(); }catch(ex){ThrowEx('读取签章信息出现异常!');}}");

				// Keeps the first six characters of item 12, prefixes '20' and inserts dashes
				// after the fourth and sixth characters. For example, '123456…' becomes '20123456'
				// and then '2012-34-56'. A result shorter than six characters gives a shorter,
				// malformed string.
				js.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ XINANinit('XACA','',''); var signCert = GetCert(2); var rtn = GetCertInfo(signCert, 12).substring(0,6); var ret1= '20'+ rtn; var ret2=ret1.substring(0,4)+'-'+ret1.substring(4,6)+'-'+ret1.substring(6,8); return ret2; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

				// Passes the index straight to ReadSealInfo, where -1 selects every seal.
				js.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return ReadSealInfo(xh); }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");

				// Signs with hash algorithm 0 through XASignData. Any provider or device error
				// surfaces as an alert and an empty return value, not as an exception.
				js.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ XINANinit('XACA','',''); return XASignData(OrgData, 0); }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
				js.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ XINANinit('XACA','',''); return XAVerifySignData(OrgData, SinInfo, SingCerInfo, 0)== 0;}catch(ex){ThrowEx('数据验签出现异常!');}}");
				// Seals the data in an envelope addressed to the type-1 certificate read from the
				// device. The result is whatever KS_MakeEnvelope returns.
				js.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ XINANinit('XACA','','');var bstrBase64Cert = GetCert(1); return $$('TCSafeTool').KS_MakeEnvelope(OrgData, bstrBase64Cert);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
				// An empty envelope result is treated as failure: it raises an alert and returns
				// ''. An exception instead reports ex.description through ThrowEx.
				js.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ $$('TCSafeTool').KS_SetProv('XACA', 0,''); var jiedata = $$('TCSafeTool').KS_OpenEnvelope(JiaMiData); if(jiedata==''){alert('解密失败！！！'); return '';} else return jiedata; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
				js.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ XINANinit('XACA','',''); var signCert = GetCert(2); return GetCertInfo(signCert, 20);}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
				// If the iWebOA check returns 2, that value is returned as is. If it returns 1,
				// the PIN is still sent to the device, but 1 is returned whatever the device
				// answers. For any other value, the result depends only on KS_CheckPIN: 0 maps to
				// 1 and anything else maps to 0.
				js.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ var ret=$$('iWebOA').CheckUserPin(21, pwd, '');if(ret == 2) return ret; else if(ret==1){ $$('TCSafeTool').KS_SetProv('XACA', 0,''); $$('TCSafeTool').KS_CheckPIN(pwd);return ret; }else{ $$('TCSafeTool').KS_SetProv('XACA', 0,'');var temp = $$('TCSafeTool').KS_CheckPIN(pwd);if(temp == 0){return 1;}else{return 0;} }}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
				                         
				// Works only when LoadSignature(true) returns a falsy value. For each seal it
				// drops the first 65 characters of ImgValue, decodes the rest keyed by
				// SerialNumber, and re-encodes it with the given alphabet. With xh = -1 it covers
				// all seals; otherwise it covers only the zero-based index xh. Entries take the
				// form 'n-name@@@data|||' with a one-based n. The final three characters are
				// trimmed, and the function returns '' unless the text built is longer than 10
				// characters.
				js.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
			}
			else
			{
				// The default layout repeats the same globals and helpers as the custom branch.
				js.AppendLine("var ks_provider = ''; var ks_path = 'C:\\\\CONT\\\\?'; var ks_hash_alg = 0;var ks_alg = 0;  ");
				js.AppendLine("function XINANinit(p_provider, p_alg, p_path){if(p_provider != null && p_provider != ''){ ks_provider = p_provider;} if(p_alg != null && p_alg != ''){ks_alg = p_alg;}  if(p_path != null && p_path != ''){ks_path = p_path;}}");

				js.AppendLine("function GetCert(type) { var result ='';var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,''); if(lRet!=0) { alert($$('TCSafeTool').KS_GetLastErrorMsg()); return result;} result = $$('TCSafeTool').KS_GetCert(type); if($$('TCSafeTool').KS_GetLastErrorCode() != 0){alert($$('TCSafeTool').KS_GetLastErrorMsg());} return result; }");
				js.AppendLine("function GetCertInfo(cert, item){ var result = ''; var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,''); if(lRet!=0) { alert($$('TCSafeTool').KS_GetLastErrorMsg()); return result;} result = $$('TCSafeTool').KS_GetCertInfo(cert, item); if($$('TCSafeTool').KS_GetLastErrorCode() != 0){ alert($$('TCSafeTool').KS_GetLastErrorMsg()); } return result;}");
				js.AppendLine("function XASignData(indata, hashAlg){ var result = ''; var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,''); if(lRet!=0) { alert($$('TCSafeTool').KS_GetLastErrorMsg()); return result;} result = $$('TCSafeTool').KS_SignData(indata, hashAlg); if($$('TCSafeTool').KS_GetLastErrorCode() != 0){ alert($$('TCSafeTool').KS_GetLastErrorMsg()); } return result; }");
				js.AppendLine("function XAVerifySignData(indata, signdata, cert, hashAlg){var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,'');var lRet = $$('TCSafeTool').KS_VerifySignData(indata, signdata, cert, hashAlg); return lRet; }");
				js.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
				// Unlike the custom branch, the reader methods from here on store their result in
				// the matching [PID] element before returning it.
				js.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ XINANinit('XACA','',''); var signCert = GetCert(2); var rtn = GetCertInfo(signCert, 2);$$('[PID]SN').value=rtn;return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
				js.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ XINANinit('XACA','',''); var signCert = GetCert(2); var rtn = GetCertInfo(signCert, 15);$$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

				js.AppendLine("EpCaObj.prototype.SignCert = function () {try{ XINANinit('XACA','','');var rtn = GetCert(2); $$('[PID]PublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
				js.AppendLine("EpCaObj.prototype.EncCert = function () {try{ XINANinit('XACA','','');var rtn = GetCert(1); $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");

				js.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ $$('TCSafeTool').KS_SetProv('XACA', 0,''); var rtn = $$('TCSafeTool').KS_GetAllDeviceSerialNumber(); $$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

				// Clears the [PID]CK element and returns an empty string.
				js.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('[PID]CK').value='';return ''; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

				js.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = $$('KG_HADR_FACE').ReadSignature(); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常!');}}");

				js.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ XINANinit('XACA','',''); var signCert = GetCert(2); var rtn = GetCertInfo(signCert, 12).substring(0,6); var ret1= '20'+ rtn; var ret2=ret1.substring(0,4)+'-'+ret1.substring(4,6)+'-'+ret1.substring(6,8); $$('[PID]YXQ').value=ret2; return ret2;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

				js.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return ReadSealInfo(xh); }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");

				// Writes the input to [PID]OrgData before signing and the signature to [PID]DS
				// afterwards. The input is therefore recorded even when signing fails.
				js.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; XINANinit('XACA','',''); var rtn = XASignData(OrgData, 0); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
				// Verification, encryption, decryption, the issuer reader and the PIN check are
				// the same as in the custom branch and write no page elements.
				js.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ XINANinit('XACA','',''); return XAVerifySignData(OrgData, SinInfo, SingCerInfo, 0)== 0;}catch(ex){ThrowEx('数据验签出现异常!');}}");
				js.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ XINANinit('XACA','','');var bstrBase64Cert = GetCert(1); return $$('TCSafeTool').KS_MakeEnvelope(OrgData, bstrBase64Cert);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
				js.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ $$('TCSafeTool').KS_SetProv('XACA', 0,''); var jiedata = $$('TCSafeTool').KS_OpenEnvelope(JiaMiData); if(jiedata==''){alert('解密失败！！！'); return '';} else return jiedata; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
				js.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ XINANinit('XACA','',''); var signCert = GetCert(2); return GetCertInfo(signCert, 20);}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
				js.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ var ret=$$('iWebOA').CheckUserPin(21, pwd, '');if(ret == 2) return ret; else if(ret==1){ $$('TCSafeTool').KS_SetProv('XACA', 0,''); $$('TCSafeTool').KS_CheckPIN(pwd);return ret; }else{ $$('TCSafeTool').KS_SetProv('XACA', 0,'');var temp = $$('TCSafeTool').KS_CheckPIN(pwd);if(temp == 0){return 1;}else{return 0;} }}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
				                         
				// The seal reader is the same as in the custom branch. ReadQianZhangInfo needs it
				// to be defined in the generated script.
				js.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
			}
			// The caller receives the builder unconverted, so it can append more script before it
			// is rendered.
			return js;
        }
        /// <summary>
        /// Emits three zero-size object tags whose ids are exactly the names the generated script
        /// passes to $$. Renaming an id here breaks every script call that uses it.
        /// </summary>
        public override System.Text.StringBuilder EpClientObj()
        {
            System.Text.StringBuilder html = new System.Text.StringBuilder();
            html.AppendLine("<object classid='clsid:17F8D3CF-857C-4D7C-9355-7A2398930B6A' height='0' width='0' id='TCSafeTool'></object>");
            html.AppendLine("<object classid='clsid:E5C44C76-610A-4C1F-9083-6CE933E3DC1D' width='0' height='0' id='pObj' ></object>");
			html.AppendLine("<object classid='clsid:101718EA-1CBC-41F4-9198-3E365FF77EA8' width='0' height='0' id='KG_HADR_FACE'></object>");

            return html;
        }
        /// <summary>
        /// This type provides no extra script for this hook.
        /// </summary>
        public override System.Text.StringBuilder EpClientJS4JS() {
			return new System.Text.StringBuilder();
		}
        /// <summary>
        /// No axd name is supplied for this device type.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }
        /// <summary>
        /// Returns the fixed certificate type code "2".
        /// </summary>
        public override string ZhengShuType()
        {
            return "2";
        }
        /// <summary>
        /// Ignores the password and always returns 2. The real PIN check happens in the client
        /// script's CheckPin.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            return 2;
        }
        /// <summary>
        /// Returns the fixed value 1 for every call.
        /// </summary>
        public override int GetCerType()
        {
            return 1;
        }       
        /// <summary>
        /// Returns three sample entries, keyed by Chinese labels: the original data, a base64
        /// certificate and a signature value. Each call builds a new dictionary, so callers can
        /// modify it without affecting later calls.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>()
            { {"数据原文","MQ=="},
                {
                    "数据公钥",
                    "MIIC3zCCAoOgAwIBAgIEALAkajAMBggqgRzPVQGDdQUAMIGKMQswCQYDVQQGEwJDTjEOMAwGA1UECAwFSGVOYW4xEjAQBgNVBAcMCVpoZW5nWmhvdTE3MDUGA1UECgwuSGVOYW4gUHJvdmluY2UgSW5mb3JtYXRpb24gRGV2ZWxvcG1lbnQgQ28uIEx0ZDEPMA0GA1UECwwGSE5YQUNBMQ0wCwYDVQQDDARYQUNBMB4XDTE3MDgyOTA4MDEyNloXDTE4MDgyOTA4MDEyNlowgYcxCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnmsrPljZfnnIExEjAQBgNVBAcMCemDkeW3nuW4gjEVMBMGA1UECgwM5rWL6K+V5bqU55SoMRwwGgYDVQQLDBPmtYvor5XkvIHkuJrms5XkuroxMRswGQYDVQQDDBI0MTE0MjMxOTg4MDIxNjAwMDEwWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAQR7FirroyeQ6l57Fr9OjRldT4iqYWmGKz7XmYIYFr7l4F6+eAWgbB0cdE1GWJ0RVgVqf/TPJLs5b0NlW9+Gl74Oo4HVMIHSMB0GA1UdJQQWMBQGCCsGAQUFBwMCBggrBgEFBQcDATAfBgNVHSMEGDAWgBRs8004Sr8JshO2b6a8S1ySOIFaWzA3BgNVHR8EMDAuMCygKqAohiZodHRwOi8vY3JsLmhueGFjYS5jb20vY3JsL3hhY2Ffc20yLmNybDAgBggqgRzQFAQBAQQUExI0MTE0MjMxOTg4MDIxNjAwMDEwCwYDVR0PBAQDAgbAMB0GA1UdDgQWBBSWRDVYQFe0cLw20i8PF59C9I+ejjAJBgNVHRMEAjAAMAwGCCqBHM9VAYN1BQADSAAwRQIgbmyA7JKfhPvfG/xYP2oerzJvaN9k7sK4gZ2ISaHSrxoCIQD8IvgzjYBjnxCXOvvQyO00siAMKnJ6d3iUFOFi2hZYgA=="
                },
                {
                    "数据签名值",
                    "MEQCIHV2uYuhvQq0bpYli2iMqdyCpT9stH2Znuvt3oDo+0eHAiBkrWeCHVml9kE/0peDQCqyv0kXrLKpd1C1w1RQa0hC7w=="
                }
            };
        }
    }
}
