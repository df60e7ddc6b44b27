/*
 * Builds the browser-side script and markup for one certificate provider by overriding hooks of
 * the base class. EpClientJS emits helper functions and EpCaObj prototype methods, picking one of
 * two nearly identical script sets by UseCustomLayOut. The non-custom set also copies each result
 * into page elements whose ids start with the [PID] token. Script functions that use TCSafeTool
 * first select the 'XACA' provider with KS_SetProv, so the object tags from EpClientObj must be on
 * the page before any EpCaObj method runs. The remaining overrides return fixed values.
 */
using System.Text;
using log4net;

namespace NorvoBex.HNZMDCA
{
    /// <summary>
    /// Takes every other hook from BRARERENImp and replaces only the members below.
    /// </summary>
    class HNZMDCAImp : NorvoBex.BRAREREN.BRARERENImp
    {
        public override int CAType()
        {
            // Casts the ProviderType.HN_ZMD enum value to the int this hook returns.
            return (int)ProviderType.HN_ZMD;
        }
        public override System.Text.StringBuilder EpClientJS()
        {
            System.Text.StringBuilder s_js = new System.Text.StringBuilder();
            // UseCustomLayOut is a base-class member. When it is true the EpCaObj methods only
            // return their values; otherwise they also write them into [PID]-prefixed page fields.
            if (UseCustomLayOut)
            {
                // The C# literal "C:\\\\CONT\\\\?" becomes the script text C:\\CONT\\? and
                // therefore the script string C:\CONT\?. XINANinit overwrites these variables only
                // for non-null, non-empty arguments, so XINANinit('XACA','','') leaves ks_alg and
                // ks_path unchanged.
                s_js.AppendLine("var ks_provider = ''; var ks_path = 'C:\\\\CONT\\\\?'; var ks_hash_alg = 0;var ks_alg = 0;  ");
                s_js.AppendLine("function XINANinit(p_provider, p_alg, p_path){if(p_provider != null && p_provider != ''){ ks_provider = p_provider;} if(p_alg != null && p_alg != ''){ks_alg = p_alg;}  if(p_path != null && p_path != ''){ks_path = p_path;}}");
                // If KS_SetProv returns non-zero, GetCert shows the last error message and returns
                // ''. If the fetch itself sets an error code, it shows the message but still
                // returns whatever KS_GetCert produced. GetCertInfo and XASignData below follow
                // the same pattern.
                s_js.AppendLine("function GetCert(type) { var result ='';var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,''); if(lRet!=0) { alert($$('TCSafeTool').KS_GetLastErrorMsg()); return result;} result = $$('TCSafeTool').KS_GetCert(type); if($$('TCSafeTool').KS_GetLastErrorCode() != 0){alert($$('TCSafeTool').KS_GetLastErrorMsg());} return result; }");
                s_js.AppendLine("function GetCertInfo(cert, item){ var result = ''; var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,''); if(lRet!=0) { alert($$('TCSafeTool').KS_GetLastErrorMsg()); return result;} result = $$('TCSafeTool').KS_GetCertInfo(cert, item); if($$('TCSafeTool').KS_GetLastErrorCode() != 0){ alert($$('TCSafeTool').KS_GetLastErrorMsg()); } return result;}");
                s_js.AppendLine("function XASignData(indata, hashAlg){ var result = ''; var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,''); if(lRet!=0) { alert($$('TCSafeTool').KS_GetLastErrorMsg()); return result;} result = $$('TCSafeTool').KS_SignData(indata, hashAlg); if($$('TCSafeTool').KS_GetLastErrorCode() != 0){ alert($$('TCSafeTool').KS_GetLastErrorMsg()); } return result; }");
                // Returns the code from KS_VerifySignData unchanged. VerifyData treats only 0 as a
                // valid signature.
                s_js.AppendLine("function XAVerifySignData(indata, signdata, cert, hashAlg){var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,'');var lRet = $$('TCSafeTool').KS_VerifySignData(indata, signdata, cert, hashAlg); return lRet; }");
                s_js.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                // Reads the type 2 certificate and returns item 2 of its info. The CN, Bfjg and
                // CertYouXiaoQi methods use the same certificate with items 15, 20 and 12.
                s_js.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ XINANinit('XACA','',''); var signCert = GetCert(2); return GetCertInfo(signCert, 2);}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                s_js.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ XINANinit('XACA','',''); var signCert = GetCert(2); return GetCertInfo(signCert, 15);}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                s_js.AppendLine("EpCaObj.prototype.SignCert = function () {try{ XINANinit('XACA','','');return GetCert(2); }catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                s_js.AppendLine("EpCaObj.prototype.EncCert = function () {try{ XINANinit('XACA','','');return GetCert(1); }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                s_js.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ $$('TCSafeTool').KS_SetProv('XACA', 0,''); return $$('TCSafeTool').KS_GetAllDeviceSerialNumber(); }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                // Always yields an empty string, with no device call.
                s_js.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{return '';  }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                s_js.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ return ReadSealInfo(-1); }catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                // Keeps the first six characters of info item 12, prefixes '20' and inserts
                // dashes. For example, '251231...' becomes '20251231' and then '2025-12-31'.
                s_js.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ XINANinit('XACA','',''); var signCert = GetCert(2); var rtn = GetCertInfo(signCert, 12).substring(0,6); var ret1= '20'+ rtn; var ret2=ret1.substring(0,4)+'-'+ret1.substring(4,6)+'-'+ret1.substring(6,8); return ret2; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                s_js.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return ReadSealInfo(xh); }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                s_js.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ XINANinit('XACA','',''); return XASignData(OrgData, 0); }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                // The caller passes (data, certificate, signature), but XAVerifySignData takes
                // (data, signature, certificate), so the last two arguments are swapped here on
                // purpose. The result is true only when the returned code is 0.
                s_js.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ XINANinit('XACA','',''); return XAVerifySignData(OrgData, SinInfo, SingCerInfo, 0)== 0;}catch(ex){ThrowEx('数据验签出现异常!');}}");
                // Builds an envelope for OrgData with the type 1 certificate read from the device.
                // Decrypt opens it with KS_OpenEnvelope.
                s_js.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ XINANinit('XACA','','');var bstrBase64Cert = GetCert(1); return $$('TCSafeTool').KS_MakeEnvelope(OrgData, bstrBase64Cert);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                // An empty result from KS_OpenEnvelope shows an alert and returns ''. Exceptions
                // are rethrown through ThrowEx with ex.description appended.
                s_js.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ $$('TCSafeTool').KS_SetProv('XACA', 0,''); var jiedata = $$('TCSafeTool').KS_OpenEnvelope(JiaMiData); if(jiedata==''){alert('解密失败！！！'); return '';} else return jiedata; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                s_js.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ XINANinit('XACA','',''); var signCert = GetCert(2); return GetCertInfo(signCert, 20);}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                // Asks iWebOA.CheckUserPin first. In both branches it then selects the provider
                // and stores pwd as the 'defaultpin' parameter, so later TCSafeTool calls can use
                // it.
                s_js.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ var ret=$$('iWebOA').CheckUserPin(21, pwd, '');if(ret==1){ $$('TCSafeTool').KS_SetProv('XACA', 0,''); $$('TCSafeTool').KS_SetParam('defaultpin', pwd);return ret; }else{ $$('TCSafeTool').KS_SetProv('XACA', 0,''); $$('TCSafeTool').KS_SetParam('defaultpin', pwd);return 1; }}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
                // An xh of -1 collects every seal; any other value keeps only index xh. Each entry
                // is "(i+1)-SignName@@@data|||". The data is ImgValue minus its first 65
                // characters, decoded with SerialNumber and re-encoded with the given alphabet.
                // The trailing "|||" is cut only when the total is longer than 10 characters. For
                // example, the 10-character string "1-A@@@X|||" yields ''. The function also
                // yields '' when LoadSignature(true) is truthy.
                s_js.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
            }
            else
            {
                // The helper functions repeat the custom branch exactly. Only the EpCaObj methods
                // that follow add writes to page fields.
                s_js.AppendLine("var ks_provider = ''; var ks_path = 'C:\\\\CONT\\\\?'; var ks_hash_alg = 0;var ks_alg = 0;  ");
                s_js.AppendLine("function XINANinit(p_provider, p_alg, p_path){if(p_provider != null && p_provider != ''){ ks_provider = p_provider;} if(p_alg != null && p_alg != ''){ks_alg = p_alg;}  if(p_path != null && p_path != ''){ks_path = p_path;}}");
                s_js.AppendLine("function GetCert(type) { var result ='';var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,''); if(lRet!=0) { alert($$('TCSafeTool').KS_GetLastErrorMsg()); return result;} result = $$('TCSafeTool').KS_GetCert(type); if($$('TCSafeTool').KS_GetLastErrorCode() != 0){alert($$('TCSafeTool').KS_GetLastErrorMsg());} return result; }");
                s_js.AppendLine("function GetCertInfo(cert, item){ var result = ''; var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,''); if(lRet!=0) { alert($$('TCSafeTool').KS_GetLastErrorMsg()); return result;} result = $$('TCSafeTool').KS_GetCertInfo(cert, item); if($$('TCSafeTool').KS_GetLastErrorCode() != 0){ alert($$('TCSafeTool').KS_GetLastErrorMsg()); } return result;}");
                s_js.AppendLine("function XASignData(indata, hashAlg){ var result = ''; var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,''); if(lRet!=0) { alert($$('TCSafeTool').KS_GetLastErrorMsg()); return result;} result = $$('TCSafeTool').KS_SignData(indata, hashAlg); if($$('TCSafeTool').KS_GetLastErrorCode() != 0){ alert($$('TCSafeTool').KS_GetLastErrorMsg()); } return result; }");
                s_js.AppendLine("function XAVerifySignData(indata, signdata, cert, hashAlg){var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,'');var lRet = $$('TCSafeTool').KS_VerifySignData(indata, signdata, cert, hashAlg); return lRet; }");
                s_js.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                // Stores the serial number in [PID]SN before returning it. The CN, PublicKey,
                // EPublicKey, DeviceNum, CK, QZ and YXQ methods below mirror this with their own
                // fields.
                s_js.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ XINANinit('XACA','',''); var signCert = GetCert(2); var rtn = GetCertInfo(signCert, 2);$$('[PID]SN').value=rtn;return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                s_js.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ XINANinit('XACA','',''); var signCert = GetCert(2); var rtn = GetCertInfo(signCert, 15);$$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                s_js.AppendLine("EpCaObj.prototype.SignCert = function () {try{ XINANinit('XACA','','');var rtn = GetCert(2); $$('[PID]PublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                s_js.AppendLine("EpCaObj.prototype.EncCert = function () {try{ XINANinit('XACA','','');var rtn = GetCert(1); $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                s_js.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ $$('TCSafeTool').KS_SetProv('XACA', 0,''); var rtn = $$('TCSafeTool').KS_GetAllDeviceSerialNumber(); $$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                s_js.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('[PID]CK').value='';return ''; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                // Unlike QianZhangInfo, ReadQianZhangInfo below stores nothing in a page field.
                s_js.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = ReadSealInfo(-1); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                s_js.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ XINANinit('XACA','',''); var signCert = GetCert(2); var rtn = GetCertInfo(signCert, 12).substring(0,6); var ret1= '20'+ rtn; var ret2=ret1.substring(0,4)+'-'+ret1.substring(4,6)+'-'+ret1.substring(6,8); $$('[PID]YXQ').value=ret2; return ret2;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                s_js.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return ReadSealInfo(xh); }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // Records the input in [PID]OrgData before signing and the signature in [PID]DS
                // afterwards. If signing fails, [PID]OrgData still holds the new input.
                s_js.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; XINANinit('XACA','',''); var rtn = XASignData(OrgData, 0); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                s_js.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ XINANinit('XACA','',''); return XAVerifySignData(OrgData, SinInfo, SingCerInfo, 0)== 0;}catch(ex){ThrowEx('数据验签出现异常!');}}");
                s_js.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ XINANinit('XACA','','');var bstrBase64Cert = GetCert(1); return $$('TCSafeTool').KS_MakeEnvelope(OrgData, bstrBase64Cert);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                s_js.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ $$('TCSafeTool').KS_SetProv('XACA', 0,''); var jiedata = $$('TCSafeTool').KS_OpenEnvelope(JiaMiData); if(jiedata==''){alert('解密失败！！！'); return '';} else return jiedata; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                s_js.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ XINANinit('XACA','',''); var signCert = GetCert(2); return GetCertInfo(signCert, 20);}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                s_js.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ var ret=$$('iWebOA').CheckUserPin(21, pwd, '');if(ret==1){ $$('TCSafeTool').KS_SetProv('XACA', 0,''); $$('TCSafeTool').KS_SetParam('defaultpin', pwd);return ret; }else{ $$('TCSafeTool').KS_SetProv('XACA', 0,''); $$('TCSafeTool').KS_SetParam('defaultpin', pwd);return 1; }}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
                s_js.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
            }
            // The caller receives the builder itself, not a string, and can append to it.
            return s_js;
        }
        public override System.Text.StringBuilder EpClientObj()
        {
            System.Text.StringBuilder s_js = new System.Text.StringBuilder();
            // The ids TCSafeTool and pObj must match the $$('TCSafeTool') and $$('pObj') lookups
            // in EpClientJS. The zero width and height keep both objects invisible.
            s_js.AppendLine("<object classid='clsid:17F8D3CF-857C-4D7C-9355-7A2398930B6A' height='0' width='0' id='TCSafeTool'></object>");
            s_js.AppendLine("<object classid='clsid:E5C44C76-610A-4C1F-9083-6CE933E3DC1D' width='0' height='0' id='pObj' ></object>");
            return s_js;
        }

        public override System.Text.StringBuilder EpClientJS4JS()
        {
            // Returns a new, empty builder, so this provider adds no script through this hook.
            return new System.Text.StringBuilder();
        }
        public override string EpClientAxdName()
        {
            // An empty name means this provider supplies no name through this hook.
            return "";
        }
        /// <summary>
        /// 证书类型
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            // Returns the fixed code "2" as a string.
            return "2";
        }

        /// <summary>
        /// Ignores strPwd and returns the constant 2 without contacting any device.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            //返回获取pin码的错误次数
            return 2;
        }
    }
}
